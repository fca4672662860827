/*
 * Keeps one weather-station record (id, name, code, latitude, longitude, elevation) in memory and
 * moves it to and from the estacion table. Each LoadEstacion overload first clears the fields,
 * then looks up rows through Existe and ConsultaBD, which leave the result in rs_query, and
 * SeleccionarFila copies a single matching row into the fields through EscribirAtributos.
 * SaveEstacion chooses between Actualizar and Insertar depending on whether an id is set. Setters
 * check lengths and numeric formats against limits read once from Estacion_conf.xml into static
 * fields. Failures return false and record a code or the database's error list in err.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using QUAVALIO;
using log4net;


namespace QUAVALIO
{
    /// <summary>
    /// Business object for one station, serializable through GetObjectData and built on
    /// CapaNegocioBase, which supplies database, err and rs_query.
    /// </summary>
    [Serializable]
    public class Estacion : CapaNegocioBase, ISerializable
    {
        private static readonly ILog _logger =
            LogManager.GetLogger("Estacion");

        /// <summary>
        /// Constructor de estacion
        /// </summary>

        public Estacion()
        {
            // Every construction calls this, but the XML file is only read by the first instance,
            // because the limits are static.
            InitParameters();
        }
        #region Funciones privadas.
        private void InitParameters()
        {
            string fichero = "Estacion_conf.xml";

            // check_init is static, so the limits are shared by all instances and read once per
            // process. Changing Estacion_conf.xml later has no effect until restart.
            if (!check_init)
            {
                A_nombre_tamanyo = Utilidades.GetVariableXml(fichero, "nombre", "tamanyo");
                A_latitud_tamanyo = Utilidades.GetVariableXml(fichero, "latitud", "tamanyo");
                A_latitud_pDecimal = Utilidades.GetVariableXml(fichero, "latitud", "parteDecimal");
                A_longitud_tamanyo = Utilidades.GetVariableXml(fichero, "longitud", "tamanyo");
                A_longitud_pDecimal = Utilidades.GetVariableXml(fichero, "longitud", "parteDecimal");
                A_elevacion_tamanyo = Utilidades.GetVariableXml(fichero, "elevacion", "tamanyo");
                A_elevacion_pDecimal = Utilidades.GetVariableXml(fichero, "elevacion", "parteDecimal");

                check_init = true;
            }
        }
        /// <summary>
        /// Carga una estacion a partir de su codigo
        /// </summary>
        /// <param name="valor"></param>
        /// <returns></returns>
        public bool LoadEstacion(Nullable<int> valor)
        {
            CleanEstacion();

            if (valor != null)
            {
                // vector_campos[1] is "codigo", so this overload looks the station up by its code,
                // not by its id.
                if (Existe(valor, vector_campos[1]))
                {
                    // Existe has just filled rs_query, and SeleccionarFila accepts it only if it
                    // holds exactly one row.
                    if (SeleccionarFila(rs_query) == true) return true;
                    else
                        err.SetCodigo("Estacion-LoadEstacion-int?-string-1");
                }
                else
                    err.SetCodigo("Estacion-LoadEstacion-int?-string-2");
            }
            else
                err.SetCodigo("Estacion-LoadEstacion-int?-string-3");

            return false;
        }

        /// <summary>
        /// Same as the overload above, but the caller picks the column. Only "id" or "codigo" match
        /// in ConsultaBD; any other name gives an empty result, so this returns false with code -2.
        /// </summary>
        public bool LoadEstacion(Nullable<int> valor, String campo)
        {
            CleanEstacion();
            if (valor != null)
            {
                if (Existe(valor, campo))
                {
                    if (SeleccionarFila(rs_query) == true) return true;
                    else
                        err.SetCodigo("Estacion-LoadEstacion-int?-string-1");
                }
                else
                    err.SetCodigo("Estacion-LoadEstacion-int?-string-2");
            }
            else
                err.SetCodigo("Estacion-LoadEstacion-int?-string-3");

            return false;
        }


        /// <summary>
        /// Carga una estacion a partir de su nombre
        /// </summary>
        /// <param name="nombre"></param>
        /// <returns></returns>
        public bool LoadEstacion(String nombre)
        {
            CleanEstacion();
            // The name lookup goes through ConsultaBD(string), which, unlike the numeric lookup,
            // also copies database errors into err.
            if (Existe(nombre))
            {
                if (SeleccionarFila(rs_query) == true) return true;
                else
                    err.SetCodigo("Estacion-LoadEstacion-string-1");
            }
            else
                err.SetCodigo("Estacion-LoadEstacion-string-2");

            return false;
        }
        /// <summary>
        /// Para cargar una estacion, a partir de unos valores dados
        /// </summary>
        /// <param name="hash_valores"></param>
        /// <returns></returns>
        public bool LoadEstacion(Hashtable hash_valores)
        {
            CleanEstacion();
            // Values are taken as given, with no length or format checks from the setters.
            // EscribirAtributos has no try/catch here, so a missing key or an unparsable id throws
            // to the caller instead of returning false.
            if (EscribirAtributos(hash_valores) == true)
            {
                return true;
            }
            else
                err.SetCodigo("Estacion-LoadEstacion-Hashtable-1");

            return false;
        }
        /// <summary>
        /// Selecciona la fila devuelta por la consulta
        /// </summary>
        /// <param name="lista_query"></param>
        /// <returns></returns>
        private bool SeleccionarFila(ArrayList lista_query)
        {
            try
            {
                // filas_seleccionadas is 1, so zero rows and two or more rows are both rejected.
                // For example, a name shared by two stations fails here even though Existe
                // returned true.
                if (lista_query.Count == filas_seleccionadas)
                {
                    Hashtable hash_valores = Utilidades.LeerArray(lista_query);

                    if (EscribirAtributos(hash_valores) == true)
                    {
                        return true;
                    }

                    return false;
                }
                return false;
            }
            catch
            {
                // Parse errors or missing keys in EscribirAtributos end up here as a plain false,
                // with no error code recorded.
                return false;
            }
        }
        /// <summary>
        /// Operacion interna
        /// </summary>
        /// <param name="hash_valores"></param>
        /// <returns></returns>
        private bool EscribirAtributos(Hashtable hash_valores)
        {
            // id and nombre are required: a missing key throws on ToString, and a non-numeric id
            // throws in int.Parse.
            A_id = int.Parse(hash_valores["id"].ToString());
            A_nombre = hash_valores["nombre"].ToString();

            // An empty string means the column was empty, and the field is left as CleanEstacion
            // set it (null). For example, codigo "" leaves A_codigo null, while "17" sets it to
            // 17.
            if (hash_valores["codigo"].ToString().Length > 0)
                A_codigo = int.Parse(hash_valores["codigo"].ToString());

            if (hash_valores["elevacion"].ToString().Length > 0)
                A_elevacion = double.Parse(hash_valores["elevacion"].ToString());

            if (hash_valores["latitud"].ToString().Length > 0)
                A_latitud = double.Parse(hash_valores["latitud"].ToString());

            if (hash_valores["longitud"].ToString().Length > 0)
                A_longitud = double.Parse(hash_valores["longitud"].ToString());

            return true;
        }
        /// <summary>
        /// Doubles single quotes so the name can sit inside a quoted SQL literal, e.g. L'Aquila
        /// becomes L''Aquila. Null stays null, which concatenates as an empty string.
        /// </summary>
        private static string EscaparTexto(string texto)
        {
            return texto == null ? null : texto.Replace("'", "''");
        }
        #endregion Funciones privadas.
        #region Funciones de acceso.
        /// <summary>
        /// Operacion de la capa de nogocio de estacion
        /// </summary>
        /// <returns></returns>
        public Nullable<int> GetId() { return A_id; }
        public string GetNombre() { return A_nombre; }
        public Nullable<int> GetCodigo() { return A_codigo; }
        public Nullable<double> GetLongitud() { return A_longitud; }
        public Nullable<double> GetLatitud() { return A_latitud; }
        public Nullable<double> GetElevacion() { return A_elevacion; }
        /// <summary>
        /// Guarda los datos en la BD.
        /// </summary>
        /// <returns></returns>
        public bool SaveEstacion()
        {
            // All three coordinates must be set before saving. Nombre and codigo are not checked,
            // and a null codigo is written as NULL.
            if (A_elevacion != null && A_latitud != null && A_longitud != null)
            {
                // A set id means update, and the row must already exist. An id with no matching
                // row fails with code -2 rather than falling back to an insert.
                if (A_id != null)
                {
                    if (Existe(A_id, vector_campos[0]))/// la estacion ya existe.
                    {
                        if (Actualizar() == true)
                        {
                            return true;
                        }
                        else
                            err.SetCodigo("Estacion-SaveEstacion-1");
                    }
                    else
                        err.SetCodigo("Estacion-SaveEstacion-2");
                }
                else
                {
                    // Insertar does not read back the new id, so A_id stays null after a
                    // successful insert.
                    if (Insertar() == true)
                    {
                        return true;
                    }
                    else
                    {
                        err.SetCodigo("Estacion-SaveEstacion-3");
                    }
                }
            }
            else
                err.SetCodigo("Estacion-SaveEstacion-4");

            return false;
        }
        /// <summary>
        /// Operaciones internas.
        /// </summary>
        /// <returns></returns>
        private bool Actualizar()
        {
            database.SetUpdate("estacion");
            // Builds the SET clause by hand. nombre is escaped and quoted, codigo goes through
            // ComprobarNulo so a null becomes NULL, and the coordinates are formatted by the
            // database layer. predefinido_en_ador is forced to false on every update.
            string modificaciones = "nombre = '" + EscaparTexto(A_nombre) + "'," +
                               "codigo = " + Utilidades.ComprobarNulo(A_codigo) + "," +
                               "latitud = " + database.DoubleToNumeric(A_latitud) +
                               ", longitud = " + database.DoubleToNumeric(A_longitud) +
                               ", elevacion = " + database.DoubleToNumeric(A_elevacion) +
                               ", predefinido_en_ador = false";

            database.SetModificaciones(modificaciones);
            // A_id was checked non-null by SaveEstacion, so this always targets a single id.
            database.SetWhere("id = " + A_id);

            // EjecutaUpdate signals failure with -1. Any other count counts as success, including
            // 0 rows.
            if (database.EjecutaUpdate() != -1)
            {
                return true;
            }
            // The database layer's error list is appended to err so the caller sees why the
            // statement failed.
            err.AddListaErrores(database.GetError().GetLista());
            return false;
        }
        /// <summary>
        /// Inserta la estacion en la BD.
        /// </summary>
        /// <returns></returns>
        private bool Insertar()
        {
            database.SetInsert("estacion");
            // The column order here must match the order of values built below. id is not listed
            // and is left to the database.
            database.SetInsertCampos("nombre, codigo, latitud, longitud, elevacion, predefinido_en_ador");
            string valores = "'" + EscaparTexto(A_nombre) + "', " + Utilidades.ComprobarNulo(A_codigo) + ", " + database.DoubleToNumeric(A_latitud)
                + ", " + database.DoubleToNumeric(A_longitud) + ", " + database.DoubleToNumeric(A_elevacion);
            // New stations are always stored with predefinido_en_ador false, matching Actualizar.
            valores += ", false";
            database.SetInsertValores(valores);
            if (database.EjecutaInsert() != -1)
            {
                return true;
            }

            err.AddListaErrores(database.GetError().GetLista());
            return false;
        }
        /// <summary>
        /// Setters
        /// </summary>
        public bool SetId(Nullable<int> id)
        {
            // No validation is done, and any id, including null, is accepted. Setting null makes
            // the next SaveEstacion insert instead of update.
            this.A_id = id;
            return true;
        }

        public bool SetNombre(string nombre)
        {
            // If the limit was not read from XML, A_nombre_tamanyo is null and the lifted
            // comparison is false, so every name is rejected. With a limit of 50, a 51-character
            // name fails here. A null nombre throws on Length.
            if (nombre.Length <= A_nombre_tamanyo)
            {
                this.A_nombre = nombre;
                return true;
            }
            else
                err.SetCodigo("Estacion-SetNombre-1");
            return false;
        }
        public bool SetCodigo(Nullable<int> codigo)
        {
            this.A_codigo = codigo;
            return true;
        }
        public bool SetLatitud(Nullable<double> latitud)
        {
            // Whether the value fits is decided by Utilidades.ComprobarFormatoNumerico, using the
            // total size and decimal digits read from the XML. On rejection the old latitude is
            // kept.
            if (Utilidades.ComprobarFormatoNumerico(latitud, A_latitud_tamanyo, A_latitud_pDecimal))
            {
                this.A_latitud = latitud;
                return true;
            }
            else
                err.SetCodigo("Estacion-SetLatitud-1");

            return false;
        }
        public bool SetLongitud(Nullable<double> longitud)
        {
            // Same check as latitude, using the longitude limits.
            if (Utilidades.ComprobarFormatoNumerico(longitud, A_longitud_tamanyo, A_longitud_pDecimal))
            {

                this.A_longitud = longitud;
                return true;
            }
            else
                err.SetCodigo("Estacion-SetLongitud-1");
            return false;
        }
        public bool SetElevacion(Nullable<double> elevacion)
        {
            // Same check again, using the elevation limits.
            if (Utilidades.ComprobarFormatoNumerico(elevacion, A_elevacion_tamanyo, A_elevacion_pDecimal))
            {
                this.A_elevacion = elevacion;
                return true;
            }
            else
                err.SetCodigo("Estacion-SetElevacion-1");
            return false;
        }
        #endregion Funciones de acceso.
        #region Acceso BD
        private bool Existe(Nullable<int> valor, String campo)
        {
            // pre: v_campos[0]: id, "v_campos[1]:codigo
            rs_query = ConsultaBD(valor, campo);

            // Existe only reports whether any row came back. The row count itself is checked later
            // by SeleccionarFila through rs_query.
            if (rs_query.Count > 0)
                return true;
            return false;
        }
        private bool Existe(String nombre)
        {
            // Overwrites rs_query, which the calling LoadEstacion reads right after.
            rs_query = ConsultaBD(nombre);

            if (rs_query.Count > 0)
                return true;
            return false;
        }
        private ArrayList ConsultaBD(Nullable<int> valor, String campo)
        {
            ArrayList lista = new ArrayList();
            bool valido = false;

            // SELECT and FROM must be set before SetWhere. The where clause is only set, and the
            // query only run, for a known column.
            Seleccionar();

            // Matching compares strings with ==, so the column name must be exactly "id" or
            // "codigo".
            if (campo == vector_campos[0])
            {
                // valor is an int, so it is concatenated without quotes. A null valor is excluded
                // by LoadEstacion before reaching here.
                database.SetWhere("id = " + valor);
                valido = true;
            }
            else
                if (campo == vector_campos[1])
                {
                    database.SetWhere("codigo = " + valor);
                    valido = true;
                }
                else
                    valido = false;

            if (valido == true)
            {
                lista = database.EjecutaSelect();
            }

            return lista;
        }
        private ArrayList ConsultaBD(String nombre)
        {
            ArrayList lista = new ArrayList();

            // The where clause on column nombre is built by Utilidades.GenerarWhereMayMin from the
            // raw name.
            string where = Utilidades.GenerarWhereMayMin(nombre, "nombre");

            Seleccionar();
            database.SetWhere(where);
            lista = database.EjecutaSelect();
            // Errors are copied even when the select succeeds, so err may receive an empty list.
            err.AddListaErrores(database.GetError().GetLista());

            return lista;
        }
        private void Seleccionar()
        {

            // The selected columns are the keys EscribirAtributos later reads from the hashtable,
            // so this list and that method must change together.
            database.SetSelect("id, codigo, nombre, latitud, longitud, elevacion");
            database.SetFrom("estacion", "", "");
        }
        #endregion Accseo BD
        #region CleanEstacion
        /// <summary>
        /// Limpia un objeto de tipo estacion de forma publica
        /// </summary>
        public void CleanEstacion()
        {
            // Resets to the same values as the field initializers. nombre becomes an empty string,
            // not null.
            A_id = null;
            A_nombre = "";
            A_codigo = null;
            A_latitud = null;
            A_longitud = null;
            A_elevacion = null;
        }
        #endregion CleanEstacion
        #region Serializacion
        // Important: This constructor needs to be present, but it can be empty:
        protected Estacion(SerializationInfo info, StreamingContext context)
        {
        }

        // Important: This function needs to be present: 
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes the six record fields plus err under fixed names. Any code reading the stream
            // must use these exact keys.
            info.AddValue("Codigo", A_codigo);
            info.AddValue("Elevacion", A_elevacion);
            info.AddValue("Latitud", A_latitud);
            info.AddValue("Longitud", A_longitud);
            info.AddValue("Id", A_id);
            info.AddValue("Nombre", A_nombre);

            info.AddValue("Error", err);
        }

        #endregion Serializacion
        #region Atributos propios

        /// <summary>
        /// Limits shared by all instances and filled once by InitParameters. Null until then, and a
        /// null limit makes SetNombre reject every name.
        /// </summary>
        static private Nullable<int> A_nombre_tamanyo = null;
        static private Nullable<int> A_latitud_tamanyo = null;
        static private Nullable<int> A_latitud_pDecimal = null;
        static private Nullable<int> A_longitud_tamanyo = null;
        static private Nullable<int> A_longitud_pDecimal = null;
        static private Nullable<int> A_elevacion_tamanyo = null;
        static private Nullable<int> A_elevacion_pDecimal = null;
        static private bool check_init = false;

        /// <summary>
        /// Solo nos interesa una fila
        /// </summary>
        private const int filas_seleccionadas = 1;
        /// <summary>
        /// Index 0 names the id column and index 1 the codigo column. ConsultaBD and the
        /// LoadEstacion and SaveEstacion calls depend on this order.
        /// </summary>
        private string[] vector_campos = { "id", "codigo" };
        /// <summary>
        /// A null id marks a record that SaveEstacion will insert rather than update.
        /// </summary>
        private Nullable<int> A_id = null;
        private Nullable<int> A_codigo = null;
        private String A_nombre = "";
        /// <summary>
        /// All three coordinates must be non-null before SaveEstacion will write anything.
        /// </summary>
        private Nullable<double> A_latitud = null;
        private Nullable<double> A_longitud = null;
        private Nullable<double> A_elevacion = null;

        #endregion Atributos propios
    }
}
