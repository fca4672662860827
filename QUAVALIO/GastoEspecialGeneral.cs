/*
 * Holds one general special-expense record (id, name, description, accounting account, transaction
 * number and billing id) with setters that check values before storing them. The maximum text
 * lengths come from an XML configuration file, read once into static fields by the first
 * constructor and then shared by every instance. Each setter returns true when it stores the
 * value; on rejection it returns false, keeps the previous value and records an error code on the
 * inherited err object.
 */
using System;
using System.Xml.XPath;
using System.Data.SqlClient;
using System.Security.Cryptography;

namespace QUAVALIO
{
    public class GastoEspecialGeneral : CapaNegocioBase
    {
        //Atributos de clase
        protected static Nullable<int> A_descripcion_tamanyo = null;    //varchar
        protected static Nullable<int> A_nombre_tamanyo = null;    //varchar
        protected static Nullable<int> A_cuentaContabilidad_tamanyo = null;    //varchar
        //Atributos
        protected String A_descripcion = "";    //varchar
        protected String A_nombre = "";    //varchar
        protected String A_cuentaContabilidad = "";    //varchar
        protected Nullable<int> A_id = null;    //int
        protected Nullable<int> A_numTransaccion = null;    //int
        protected Nullable<int> A_idFacturacion = null;    //int
        //Indice autonumerico
        protected Nullable<int> indice = null;
        //Flag de inicializacion de parametros
        private static Boolean check_init = false;
        //Metodos

        //Constructor
        public GastoEspecialGeneral()
        {
            InitParameters();
        }

        private void InitParameters()
        {
            String configFile = "GastoEspecialGeneral_conf.xml";
            // The flag is static, so only the first construction reads the file and later
            // instances reuse the loaded sizes.
            if (!check_init)
            {
                //tamanyos de los varchar
                A_nombre_tamanyo = Utilidades.GetVariableXml(configFile, "nombre", "tamanyo");
                A_descripcion_tamanyo = Utilidades.GetVariableXml(configFile, "descripcion", "tamanyo");
                A_cuentaContabilidad_tamanyo = Utilidades.GetVariableXml(configFile, "cuentaContabilidad", "tamanyo");

                // Set only after all three sizes have been read, so a failure while reading leaves
                // the next construction to try again.
                check_init = true;
            }
        }
        //Getters
        public Nullable<int> GetId() { return A_id; }
        public String GetCuentaContabilidad() { return A_cuentaContabilidad; }
        public String GetNombre() { return A_nombre; }
        public String GetDescripcion() { return A_descripcion; }
        public Nullable<int> GetNumTransaccion() { return A_numTransaccion; }
        public Nullable<int> GetIdFacturacion() { return A_idFacturacion; }

        //Setters
        public Boolean SetId(Nullable<int> id)
        {
            A_id = id;
            return true;
        }

        public Boolean SetNombre(String nombre)
        {
            // The comparison with a Nullable<int> is false when the size is null, so every name is
            // rejected if no size was configured; with a size of 50, a 50-character name is stored
            // and a 51-character one is not.
            if (nombre.Length <= A_nombre_tamanyo)
            {
                A_nombre = nombre;
                return true;
            }
            else
            {
                // The caller learns the reason only by reading err after getting false.
                err.SetCodigo("GastoEspecialGeneral-SetNombre-1");
                return false;
            }
        }

        public Boolean SetDescripcion(String descripcion)
        {
            if (descripcion.Length <= A_descripcion_tamanyo)
            {
                A_descripcion = descripcion;
                return true;
            }
            else
            {
                err.SetCodigo("GastoEspecialGeneral-SetDescripcion-1");
                return false;
            }
        }

        public Boolean SetCuentaContabilidad(String cuentaContabilidad)
        {
            if (cuentaContabilidad.Length <= A_cuentaContabilidad_tamanyo)
            {
                A_cuentaContabilidad = cuentaContabilidad;
                return true;
            }
            else
            {
                err.SetCodigo("GastoEspecialGeneral-SetCuentaContabilidad-1");
                return false;
            }
        }

        public Boolean SetNumTransaccion(Nullable<int> numTransaccion)
        {
            A_numTransaccion = numTransaccion;
            return true;
        }

        public Boolean SetIdFacturacion(int? idFacturacion)
        {
            // A null billing id is rejected rather than stored.
            if (idFacturacion.HasValue)
            {
                A_idFacturacion = idFacturacion;
                return true;
            }
            else
            {
                err.SetCodigo("GastoEspecialGeneral-SetFacturacion-1");
                return false;
            }
        }

        /// <summary>
        /// Resets the three text fields and the id and clears err, leaving numTransaccion and
        /// idFacturacion as they are.
        /// </summary>
        public void CleanGastoEspecialGeneral()
        {
            A_cuentaContabilidad = "";
            A_nombre = "";
            A_descripcion = "";
            A_id = null;
            err.Clean();
        }
    }
}
