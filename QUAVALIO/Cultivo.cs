/*
 * Keeps one crop record in memory. The name, stored description, PAC code and crop type id are
 * held alongside a sowing date, area, net water need, evapotranspiration and rainfall that exist
 * only in the object. Loading runs Existe, which selects from the cultivo table and leaves the
 * rows in rs_query, then SeleccionarFila, which accepts exactly one row and copies it through
 * EscribirAtributos. Saving updates when an id is set and inserts otherwise. Failures record a
 * code on err and copy the database's error list. Text setters check lengths read from a
 * configuration file into static fields.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
    //Define un cultivo
    [Serializable]
    public class Cultivo : CapaNegocioBase, ISerializable
    {
        /// <summary>
        /// SeleccionarFila accepts a query result only when it has exactly this many rows, so a
        /// name select that matches two rows counts as a failed load.
        /// </summary>
        const int filas_seleccionadas = 1;

        //Datos de un cultivo
        int? A_id = null;
        String A_nombre = "";
        DateTime? A_fechaSiembra = null;
        double A_superficie = 0.0;
        double A_nhn = 0.0;
        double A_etc = 0.0;
        double A_precipitacion = 0.0;
        /// <summary>
        /// The maximum lengths are static, so all instances share them, and each new Cultivo
        /// rereads the configuration and overwrites them for every instance.
        /// </summary>
        static int? A_nombre_tamanyo = null;
        //Datos del cultivo guardado en la tabla cultivo
        String A_descripcion = "";
        String A_idPac = "";
        /// <summary>
        /// This is read from the table, kept in memory and serialized, but neither Actualizar nor
        /// Insertar writes it back.
        /// </summary>
        int? A_idTipoCultivo = null;
        static int? A_descripcion_tamanyo = null;
        static int? A_idPac_tamanyo = null;

        //Constructores
        public Cultivo()
        {
            InitParameters();
        }

        /// <summary>
        /// This runs only from the public constructor; the serialization constructor skips it, so
        /// limits stay as last read, or null if never read.
        /// </summary>
        void InitParameters()
        {
            String nombre_fichero_conf = "Cultivo_conf.xml";
            A_nombre_tamanyo = Utilidades.GetVariableXml(nombre_fichero_conf, "nombre", "tamanyo");
            A_descripcion_tamanyo = Utilidades.GetVariableXml(nombre_fichero_conf, "descripcion", "tamanyo");
            A_idPac_tamanyo = Utilidades.GetVariableXml(nombre_fichero_conf, "idPac", "tamanyo");
        }

        //Consultas

        //Obtiene el Id de un cultivo
        public int? GetId()
        {
            return A_id;
        }

        //Obtiene el nombre de un cultivo
        public String GetNombre()
        {
            return A_nombre;
        }


        //Modificadores

        //Inicializa el Id de un cultivo
        public bool SetId(int? id)
        {
            A_id = id;
            return true;
        }

        //Inicializa el nombre de un cultivo
        public bool SetNombre(String nombre)
        {
            // With a null limit the lifted comparison is false, so every name is refused; a
            // 30-character name passes only if the limit is 30 or more. Unlike the other text
            // setters, a refusal records no error code.
            if (nombre.Length <= A_nombre_tamanyo)
            {
                A_nombre = nombre;
                return true;
            }
            else
                return false;
        }

        //Inicializa la fecha de un cultivo
        public bool SetFechaSiembra(DateTime fechaSiembra)
        {
            A_fechaSiembra = fechaSiembra;
            return true;
        }
        public String GetFechaSiembra()
        {
            // This formats with the current culture's short date pattern, and an unset date gives
            // an empty string rather than null.
            if (A_fechaSiembra != null)
                return ((DateTime)A_fechaSiembra).ToShortDateString();
            else
                return "";
        }

        //Inicializa la superficie de un cultivo
        public bool SetSuperficie(double superficie)
        {
            A_superficie = superficie;
            return true;
        }
        public double GetSuperficie()
        {
            return A_superficie;
        }

        //Inicializa la necesidad hídrica neta de un cultivo
        public bool SetNHn(double nhn)
        {
            A_nhn = nhn;
            return true;
        }
        public double GetNHn()
        {
            return A_nhn;
        }

        //Inicializa el etc de un cultivo
        public bool SetEtc(double etc)
        {
            A_etc = etc;
            return true;
        }
        public double GetEtc()
        {
            return A_etc;
        }
        public bool SetPrecipitacion(double precipitacion)
        {
            A_precipitacion = precipitacion;
            return true;
        }
        public double GetPrecipitacion()
        {
            return A_precipitacion;
        }

        //Limpia todos los datos
        public void CleanCultivo()
        {
            // Only the identity, the stored crop fields and the sowing date are cleared. Area, net water need,
            // evapotranspiration and rainfall keep their values.
            A_id = null;
            A_nombre = "";
            A_fechaSiembra = null;            
            A_descripcion = "";
            A_idPac = "";
            A_idTipoCultivo = null;
        }

        //Inicializa la descripcion de un cultivo
        public bool SetDescripcion(String descripcion)
        {
            // The same null-limit rule as SetNombre applies: without a configured size, any
            // description is refused and Cultivo-SetDescripcion-1 is recorded.
            if (descripcion.Length <= A_descripcion_tamanyo)
            {
                A_descripcion = descripcion;
                return true;
            }
            err.SetCodigo("Cultivo-SetDescripcion-1");
            return false;
        }

        //Inicializa el codigo PAC de un cultivo
        public bool SetIdPac(String idPac)
        {
            if (idPac.Length <= A_idPac_tamanyo)
            {
                A_idPac = idPac;
                return true;
            }
            err.SetCodigo("Cultivo-SetIdPac-1");
            return false;
        }

        /**** Base de datos (tabla cultivo) ****/
        public bool LoadCultivo(int? id)
        {
            // Clearing first means a failed load leaves the identity and stored fields empty
            // rather than holding the previous crop. The codes separate the cases: -3 for a null
            // id, -2 when no row has that id, and -1 when the row count is not one or the row
            // cannot be parsed.
            CleanCultivo();
            if (id != null)
            {
                if (Existe(id))
                {
                    if (SeleccionarFila(rs_query))
                        return true;
                    err.SetCodigo("Cultivo-LoadCultivo-int?-1");
                    return false;
                }
                err.SetCodigo("Cultivo-LoadCultivo-int?-2");
                return false;
            }
            err.SetCodigo("Cultivo-LoadCultivo-int?-3");
            return false;
        }

        public bool LoadCultivo(String nombre)
        {
            CleanCultivo();
            // Existe must run before SeleccionarFila, because it is what fills rs_query.
            if (Existe(nombre))
            {
                if (SeleccionarFila(rs_query))
                    return true;
                err.SetCodigo("Cultivo-LoadCultivo-string-1");
                return false;
            }
            err.SetCodigo("Cultivo-LoadCultivo-string-2");
            return false;
        }

        //Cargador de ListaCultivos (ConstructorLista), una fila por cultivo
        public bool LoadCultivo(Hashtable hash_valores)
        {
            CleanCultivo();
            // The hashtable goes straight to EscribirAtributos without SeleccionarFila's try. A
            // missing id, nombre, descripcion or id_pac key, or a non-numeric id, therefore throws
            // to the caller instead of returning false.
            if (EscribirAtributos(hash_valores))
                return true;
            err.SetCodigo("Cultivo-LoadCultivo-Hashtable-1");
            return false;
        }

        private bool SeleccionarFila(ArrayList lista_query)
        {
            try
            {
                // Any exception from reading the row or parsing its values becomes false here, and
                // the callers report that with their -1 code.
                if (lista_query.Count == filas_seleccionadas)
                    return EscribirAtributos(Utilidades.LeerArray(lista_query));
                return false;
            }
            catch
            {
                return false;
            }
        }

        private bool EscribirAtributos(Hashtable hash_valores)
        {
            A_id = Int32.Parse(hash_valores["id"].ToString());
            A_nombre = hash_valores["nombre"].ToString();
            A_descripcion = hash_valores["descripcion"].ToString();
            A_idPac = hash_valores["id_pac"].ToString();
            // The crop type is optional: a missing key or an empty value leaves it null as
            // CleanCultivo set it, while "7" becomes 7.
            if (hash_valores.ContainsKey("id_tipo_cultivo") && hash_valores["id_tipo_cultivo"].ToString().Length > 0)
                A_idTipoCultivo = Int32.Parse(hash_valores["id_tipo_cultivo"].ToString());
            return true;
        }

        public bool SaveCultivo()
        {
            // An empty name blocks saving with code -4 before any database call.
            if (A_nombre.Length > 0)
            {
                // When an id is set, the row must still exist; if it is gone, the save fails with
                // -2 instead of inserting a new row.
                if (A_id != null)
                {
                    if (Existe(A_id))
                    {
                        if (Actualizar())
                            return true;
                        err.SetCodigo("Cultivo-SaveCultivo-1");
                        return false;
                    }
                    err.SetCodigo("Cultivo-SaveCultivo-2");
                    return false;
                }
                if (Insertar())
                    return true;
                err.SetCodigo("Cultivo-SaveCultivo-3");
                return false;
            }
            err.SetCodigo("Cultivo-SaveCultivo-4");
            return false;
        }

        private bool Actualizar()
        {
            database.SetUpdate("cultivo");
            // Only nombre, descripcion and id_pac are written, so sowing date, area, water values
            // and crop type are not stored by this class.
            database.SetModificaciones("nombre = " + Utilidades.ComprobarNulo(A_nombre)
                + ", descripcion = " + Utilidades.ComprobarNulo(A_descripcion)
                + ", id_pac = " + Utilidades.ComprobarNulo(A_idPac));
            database.SetWhere("id = " + A_id);
            // A result of -1 means the update failed; the database error list is appended to err,
            // and SaveCultivo then adds its -1 code.
            if (database.EjecutaUpdate() == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
            return true;
        }

        private bool Insertar()
        {
            database.SetInsert("cultivo");
            database.SetInsertCampos("nombre, descripcion, id_pac");
            database.SetInsertValores(Utilidades.ComprobarNulo(A_nombre) + ", "
                + Utilidades.ComprobarNulo(A_descripcion) + ", " + Utilidades.ComprobarNulo(A_idPac));
            // EjecutaInsert's result becomes the new id, with -1 as its failure value. The id is
            // reset to null so that a later save inserts rather than looking up id -1.
            A_id = database.EjecutaInsert();
            if (A_id == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                A_id = null;
                return false;
            }
            return true;
        }

        public bool DeleteCultivo()
        {
            // Existe refreshes rs_query, replacing any rows left by an earlier load.
            if (Existe(A_id))
            {
                database.SetDelete("cultivo");
                database.SetWhere("id = " + A_id);
                if (database.EjecutaDelete() == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    err.SetCodigo("Cultivo-DeleteCultivo-1");
                    return false;
                }
                // After a successful delete the object no longer carries the removed id, so a
                // later SaveCultivo would insert a new row.
                CleanCultivo();
                return true;
            }
            err.SetCodigo("Cultivo-DeleteCultivo-2");
            return false;
        }

        public bool EjecutaTransaccion(int numTransaccion)
        {
            return database.EjecutaTransaccion(numTransaccion);
        }

        //Deja el resultado en rs_query para SeleccionarFila
        private bool Existe(int? id)
        {
            // The rows are stored in rs_query as a side effect, and LoadCultivo reads them right
            // after, so no other query may run between the two.
            rs_query = ConsultaBD(id);
            return rs_query.Count > 0;
        }

        private bool Existe(String nombre)
        {
            rs_query = ConsultaBD(nombre);
            return rs_query.Count > 0;
        }

        private ArrayList ConsultaBD(int? id)
        {
            Seleccionar();
            database.SetWhere("id = " + Utilidades.ComprobarNulo(id));
            ArrayList al = database.EjecutaSelect();
            // The database error list is appended after every select, even when rows came back.
            err.AddListaErrores(database.GetError().GetLista());
            return al;
        }

        private ArrayList ConsultaBD(String nombre)
        {
            Seleccionar();
            // The condition on the nombre column comes from Utilidades.GenerarWhereMayMin rather
            // than a plain equality built here.
            database.SetWhere(Utilidades.GenerarWhereMayMin(nombre, "nombre"));
            ArrayList al = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return al;
        }

        private void Seleccionar()
        {
            // These column names are the keys EscribirAtributos reads, so a change on either side
            // must be matched on the other.
            database.SetSelect("id, id_pac, nombre, descripcion, id_tipo_cultivo");
            database.SetFrom("cultivo", "", "");
        }

        /**** Serialización ****/
        protected Cultivo(SerializationInfo info, StreamingContext context)
        {
            //Valores por defecto
        }

        /// <summary>
        /// The date is written as a short date string or an empty string, and err is included. The
        /// serialization constructor reads none of these back, so a deserialized Cultivo holds only
        /// field defaults.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Id", A_id);
            info.AddValue("Nombre", A_nombre);
            if (A_fechaSiembra != null)
                info.AddValue("FechaSiembra", ((DateTime)A_fechaSiembra).ToShortDateString());
            else
                info.AddValue("FechaSiembra", "");
            info.AddValue("Superficie", A_superficie);
            info.AddValue("Precipitacion", A_precipitacion);
            info.AddValue("Etc", A_etc);
            info.AddValue("Nhn", A_nhn);
            info.AddValue("Descripcion", A_descripcion);
            info.AddValue("IdPac", A_idPac);
            info.AddValue("IdTipoCultivo", A_idTipoCultivo);
            info.AddValue("Error", err);
        }
    }
}
