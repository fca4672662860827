/*
 * Holds a land use's description, water needs and equated hectares, checking the description
 * length and hectare format against limits read from an XML file. The limits are static, so the
 * first instance constructed loads them for every later one. A failed setter leaves its field
 * unchanged, records an error code on the inherited err object and returns false.
 */
using System;
using System.Collections.Generic;

namespace QUAVALIO
{
    public class UsoGeneral : Uso
    {
        /// <summary>
        /// These limits are shared by all instances and filled once from UsoGeneral_conf.xml.
        /// </summary>
        private static int? A_hectareasEquiparadas_tamanyo = null;
        private static int? A_hectareasEquiparadas_pDecimal = null;
        protected string A_descripcion = "";
        protected double? A_hectareasEquiparadas = null;
        protected int? A_necesidadesAgua = null;
        private static int? A_descripcion_tamanyo = null;
        /// <summary>
        /// Set after the first load so that later constructors skip rereading the XML.
        /// </summary>
        private static bool check_init = false;

        public UsoGeneral()
        {
            InitParameters();
        }

        private void InitParameters()
        {
            String ruta = "UsoGeneral_conf.xml";
            if (!check_init)
            {
                A_hectareasEquiparadas_tamanyo = QUAVALIO.Utilidades.GetVariableXml(ruta,
                    "hect_equiparadas", "tamanyo");
                A_hectareasEquiparadas_pDecimal = QUAVALIO.Utilidades.GetVariableXml(ruta,
                    "hect_equiparadas", "parteDecimal");
                A_descripcion_tamanyo = QUAVALIO.Utilidades.GetVariableXml(ruta,
                    "descripcion", "tamanyo");
                check_init = true;
            }
        }

        public string GetDescripcion()
        {
            return this.A_descripcion;
        }

        public int? GetNecesidadesAgua()
        {
            return this.A_necesidadesAgua;
        }

        public double? GetHectareasEquiparadas()
        {
            return this.A_hectareasEquiparadas;
        }

        public bool SetDescripcion(String descripcion)
        {
            // If no limit was loaded, HasValue is false, so every description is rejected. With a
            // limit of 50, a 50-character string passes and a 51-character one fails.
            if (descripcion.Length <=
                A_descripcion_tamanyo.GetValueOrDefault() && A_descripcion_tamanyo.HasValue)
            {
                this.A_descripcion = descripcion;
                return true;
            }
            else
            {
                this.err.SetCodigo("UsoGeneral-SetDescripcion-1");
                return false;
            }
        }

        /// <summary>
        /// Stores any value, including null, without checking it against the configuration.
        /// </summary>
        public bool SetNecesidadesAgua(int? necesidadesAgua)
        {
            this.A_necesidadesAgua = necesidadesAgua;
            return true;
        }

        public bool SetHectareasEquiparadas(double? hectareasEquiparadas)
        {
            // The value is stored only if it passes the check against the configured size and
            // decimal limits.
            if (QUAVALIO.Utilidades.ComprobarFormatoNumerico(hectareasEquiparadas,
                A_hectareasEquiparadas_tamanyo, A_hectareasEquiparadas_pDecimal))
            {
                this.A_hectareasEquiparadas = hectareasEquiparadas;
                return true;
            }
            else
            {
                this.err.SetCodigo("UsoGeneral-SetHectareasEquiparadas-1");
                return false;
            }
        }

        /// <summary>
        /// Restores the field initializers' defaults and clears any recorded error code.
        /// </summary>
        public void CleanUsoGeneral()
        {
            this.A_descripcion = "";
            this.A_hectareasEquiparadas = null;
            this.A_necesidadesAgua = null;

            this.err.Clean();
        }
    }
}
