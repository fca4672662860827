/*
 * Exposes SOAP-callable remote operations for loading, saving, updating and deleting
 * GastoAplicacionUsuario records, plus a bulk update that applies one quantity, price and total to
 * several ids. Load, save, update and delete each build a fresh GastoAplicacionUsuario per call
 * and leave validation and persistence to that entity. Load, save and update return either the
 * entity or whatever its GetError() gives, so callers must check the type of the result. The bulk
 * update bypasses the entity and builds its update through CapaNegocioBase's database helper. No
 * state is kept between calls apart from the static logger.
 */
using System;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Xml.Serialization;
using log4net;

namespace QUAVALIO
{
    [System.Runtime.Remoting.Metadata.SoapType(XmlNamespace = "uri:GastoAplicacionUsuarioManager")]
    public class GastoAplicacionUsuarioManager : MarshalByRefObject
    {
        /// <summary>
        /// Used only by the bulk partial update.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("GastoAplicacionUsuarioManager");

        public GastoAplicacionUsuarioManager()
        {
        }

        [SoapMethod(SoapAction = "uri:GastoAplicacionUsuarioManager/LoadGastoAplicacionUsuario")]
        public object LoadGastoAplicacionUsuario(int? id)
        {
            GastoAplicacionUsuario gastoAplicacionUsuario = new GastoAplicacionUsuario();
            if (gastoAplicacionUsuario.LoadGastoAplicacionUsuario(id))
            {
                return gastoAplicacionUsuario;
            }
            else
                return gastoAplicacionUsuario.GetError();
        }

        [SoapMethod(SoapAction = "uri:GastoAplicacionUsuarioManager/SaveGastoAplicacionUsuario")]
        public object SaveGastoAplicacionUsuario(double? cantidad, double? precio, double? total, string concepto, int? idUsuario, int? idGastoEspecialUsuario)
        {
            GastoAplicacionUsuario gastoAplicacionUsuario = new GastoAplicacionUsuario();
            // The && chain stops at the first setter that returns false, so later fields stay
            // unset and GetError reports that setter's failure.
            if (gastoAplicacionUsuario.SetCantidad(cantidad) && gastoAplicacionUsuario.SetPrecio(precio) && 
                gastoAplicacionUsuario.SetTotal(total) && gastoAplicacionUsuario.SetConcepto(concepto) && 
                gastoAplicacionUsuario.SetUsuario(idUsuario) && gastoAplicacionUsuario.SetIdGastoEspecialUsuario(idGastoEspecialUsuario))
            {
                // If the save fails, control falls through to the shared GetError return below.
                if (gastoAplicacionUsuario.SaveGastoAplicacionUsuario())
                {
                    return gastoAplicacionUsuario;
                }
            }
            // Si llegamos aquí es que ha ocurrido un error
            return gastoAplicacionUsuario.GetError();
        }

        [SoapMethod(SoapAction = "uri:GastoAplicacionUsuarioManager/UpdateGastoAplicacionUsuario")]
        public object UpdateGastoAplicacionUsuario(int? id, double? cantidad, double? precio, double? total, string concepto, int? idUsuario, int? idGastoEspecialUsuario)
        {
            GastoAplicacionUsuario gastoAplicacionUsuario = new GastoAplicacionUsuario();
            // This differs from SaveGastoAplicacionUsuario only in calling SetId before the same
            // setters and the same save call.
            if (gastoAplicacionUsuario.SetId(id) && gastoAplicacionUsuario.SetCantidad(cantidad) && 
                gastoAplicacionUsuario.SetPrecio(precio) && gastoAplicacionUsuario.SetTotal(total) && 
                gastoAplicacionUsuario.SetConcepto(concepto) && gastoAplicacionUsuario.SetUsuario(idUsuario) && 
                gastoAplicacionUsuario.SetIdGastoEspecialUsuario(idGastoEspecialUsuario))
            {
                if (gastoAplicacionUsuario.SaveGastoAplicacionUsuario())
                {
                    return gastoAplicacionUsuario;
                }
            }
            // Si llegamos aquí es que ha ocurrido un error
            return gastoAplicacionUsuario.GetError();
        }

        /// <summary>
        /// Returns false both when the record cannot be loaded and when the delete fails, with no
        /// error detail for the caller.
        /// </summary>
        [SoapMethod(SoapAction = "uri:GastoAplicacionUsuarioManager/DeleteGastoAplicacionUsuario")]
        public bool DeleteGastoAplicacionUsuario(int? id)
        {
            GastoAplicacionUsuario gastoAplicacionUsuario = new GastoAplicacionUsuario();
            if (gastoAplicacionUsuario.LoadGastoAplicacionUsuario(id))
            {
                return gastoAplicacionUsuario.DeleteGastoAplicacionUsuario();
            }
            else // No existe gastoAplicacionUsuario
            {
                return false;
            }
        }

        [SoapMethod(SoapAction = "uri:GastoAplicacionUsuarioManager/UpdatePartialGastoAplicacionUsuario")]
        public bool UpdatePartialGastoAplicacionUsuario(String ids, double cantidad, double precio, double total)
        {
            _logger.Info("Entro en UpdatePartialGastoAplicacionUsuario");
            string[] s;
            string where;
            string temp;
            int i;

            // For example, "3;7" gives " id = 3 OR id = 7". Any token that is not an integer,
            // including the empty token left by a trailing ";", returns false before any update is
            // run.
            s = ids.Split(';');
            where = "";
            temp = "";
            for (i = 0; i < s.Length; i++)
            {
                int idValor;
                // Only parsed integers reach the where text, never the raw tokens.
                if (!int.TryParse(s[i], out idValor))
                {
                    return false;
                }
                where += temp + " id = " + idValor;
                // The separator is set after the first condition so " OR" appears only between
                // conditions.
                temp = " OR";
            }

            CapaNegocioBase cnb = new CapaNegocioBase();
            // The same three values are written to every row that matches, each formatted for SQL
            // by DoubleToNumeric.
            string modificaciones = "cantidad = " + cnb.database.DoubleToNumeric(cantidad) 
                                  + ", precio = " + cnb.database.DoubleToNumeric(precio) 
                                  + ", total = " + cnb.database.DoubleToNumeric(total);
            // Realizamos el update
            cnb.database.SetUpdate("gasto_aplicacion_usuario");
            cnb.database.SetModificaciones(modificaciones);
            cnb.database.SetWhere(where);
            // Only -1 counts as failure, so an update that matches zero rows still returns true.
            if (cnb.database.EjecutaUpdate() == -1)
            {
                return false;
            }
            return true;
        }
    }
}
