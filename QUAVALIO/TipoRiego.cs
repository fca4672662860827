using System;
using System.Collections;
using System.Runtime.Serialization;

// biblioteca de acceso a BD

// biblioteca de DataConfiguration

namespace QUAVALIO{
    #region Herencia
    [System.SerializableAttribute()]
    #endregion
    public class TipoRiego : CapaNegocioBase, ISerializable {

        #region Variables Globales

        // quita el warning, ya que filas_seleccionadas está declarada
        // para uso futuro
        #pragma warning disable 0219, 0414

        // número de filas que se pueden recuperar de la base de datos
        private const int filas_seleccionadas = 1;

          

        #region Propiedades Privadas

        private int? A_id = null;
        private string A_riego = "";
        private string A_descripcion = "";

        // Variables de configuración - Propiedades
        #region Configuración - Propiedades
        private static int? A_riego_tamanyo = null;
        private static int? A_descripcion_tamanyo = null;


        #endregion

        private static bool check_init = false;
        #endregion
        #endregion
        #region Constructores
        public TipoRiego(){
            this.InitParameters();
        }
        #endregion

        #region Privados

        /// <summary>
        /// The limits are static, so the configuration file is read only by the first instance, and
        /// later edits to it are not seen while the process runs.
        /// </summary>
        private void InitParameters() {
            // cargar todos los parametros de configuracion del fichero correspondiente
            string file = "TipoRiego_conf.xml";

            // check_init is set only after both reads, so if a read throws, the next constructor
            // tries again.
            if (!check_init) {
                // cargar todos los parametros de configuración del fichero
                A_riego_tamanyo = Utilidades.GetVariableXml(file, "riego", "tamanyo");    
                A_descripcion_tamanyo = Utilidades.GetVariableXml(file, "descripcion", "tamanyo");    
                check_init = true;
            }
        }


        // escribe los atributos de un TipoRiego leidos de la lista de consulta
        private bool SeleccionarFila(ArrayList lista_query) {
            try{
                // Exactly one row is required. Zero rows, or several rows matching the same name,
                // give false rather than the first match.
                if (lista_query.Count == filas_seleccionadas) {
                    var fila = Utilidades.LeerArray(lista_query);
                    if (EscribirAtributos(fila)) {
                        return true;
                    }

                    return false;
                }

                return false;
            } catch {
                return false;
            }
        }      

        // Le pasa una Hashtable con los valores  
        private bool EscribirAtributos(Hashtable hash_valores) {
            // A missing key or a non-numeric id throws. SeleccionarFila catches this, but
            // LoadTipoRiego(Hashtable) does not.
            A_id = int.Parse(hash_valores["id"].ToString());
            A_riego = hash_valores["riego"].ToString();
            A_descripcion = hash_valores["descripcion"].ToString();
            return true;
        }

        // duplica las comillas simples para poder usar el texto en una sentencia sql
        private static string EscaparTexto(string valor) {
            // Null passes through unchanged. Example: O'Brien becomes O''Brien, so the quote stays
            // inside the SQL literal.
            return valor == null ? valor : valor.Replace("'", "''");
        }

        // guarda los datos modificados o nuevos de tipo_riego en la BD
        private bool Actualizar() {
            database.SetUpdate("tipo_riego");
            string modificaciones = "riego = '" + EscaparTexto(A_riego) + "',descripcion = '" + EscaparTexto(A_descripcion) + "'";
            database.SetModificaciones(modificaciones);
            // A_id must be non-null here; SaveTipoRiego checks this before calling.
            database.SetWhere("id = " + A_id);
               
            if (database.EjecutaUpdate() == -1) {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
            return true;
        }

        // inserta un nuevo TipoRiego en la base de datos
        private bool Insertar() {
            database.SetInsert("tipo_riego");
            string campos = "riego, descripcion";
            database.SetInsertCampos(campos);
               
            string valores = "'"+EscaparTexto(A_riego)+"','"+EscaparTexto(A_descripcion)+"'";
            database.SetInsertValores(valores);
               
            // EjecutaInsert returns the new id, or -1 on failure.
            A_id = database.EjecutaInsert();  
            if (A_id == -1) {
                err.AddListaErrores(database.GetError().GetLista());
                // A_id goes back to null so a later save tries an insert again instead of an
                // update of row -1.
                A_id = null;
                return false;
            }
            return true;
        }
        
        // método que borra el TipoRiego, y borra todos los campos
        public bool DeleteTipoRiego() {
            // Only an id that currently exists is deleted; otherwise the code is set to 2.
            if (Existe(A_id)) {     
                ArrayList resultado_query = ConsultaBD(A_id);

                database.SetDelete("tipo_riego");
                database.SetWhere("id = "+A_id);
                   
                if (database.EjecutaDelete() == -1) { 
                    err.AddListaErrores(database.GetError().GetLista());
                    err.SetCodigo("TipoRiego-DeleteTipoRiego-1");
                    return false;
                }
                // After a successful delete the fields are cleared, so a later save inserts a new
                // row.
                CleanTipoRiego();
                return true;
            }
            err.SetCodigo("TipoRiego-DeleteTipoRiego-2");
            return false;
        }

        // Comprueba si existe un TipoRiego en la base de datos
        // y devuelve verdadero o falso
        private bool Existe(int? id) {
            ArrayList resultado_query = ConsultaBD(id);
            if (resultado_query.Count > 0) {
                return true;
            }
            return false;
        }

        // Comprueba si existe un TipoRiego en la base de datos
        // validando por riego y devuelve verdadero o falso
        private bool Existe(string valor) {
            ArrayList resultado_query = ConsultaBD(valor);
            return resultado_query.Count > 0;
        }

        // selecciona todos los campos de los registros que cumplen la condición
        // uso interno
        // devuelve un ArrayList con los registros encontrados
        // en la consulta
        private ArrayList ConsultaBDByWhere(string where) {
            // Select and from are rebuilt on the shared database object before each where, so each
            // query starts from this table's columns.
            Seleccionar();
                
            database.SetWhere(where);
            ArrayList retorno = database.EjecutaSelect();
            // Errors from the select are added even when rows come back; callers check the row
            // count, not err.
            err.AddListaErrores(database.GetError().GetLista());
            return retorno;
        }

        // selecciona todos los campos que se corresponden con la clave primaria
        // uso interno
        // devuelve un ArrayList con los registros encontrados
        // en la consulta
        private ArrayList ConsultaBD(int? id) {
            return ConsultaBDByWhere("id = " + id);
        }

        private ArrayList ConsultaBD(string valor) {
            string where = Utilidades.GenerarWhereMayMin(valor, "riego");
            return ConsultaBDByWhere(where);
        }

        // Sentencia sql para hacer todas las consultas necesarias
        // a la base de datos
        private void Seleccionar() {
            string campos = "id, riego, descripcion";
            database.SetSelect(campos);
            database.SetFrom("tipo_riego", "", "");
        }

        # endregion

        // limpia un TipoRiego y lo deja en blanco, por si se quiere
        // reutilizar el objeto
        public void CleanTipoRiego() {
            A_id = null;
            A_riego = "";
            A_descripcion = "";
        }
        #region Sobrecarga métodos de set/get

        // Carga todos los valores de un Tipo Riego basado en su id
        public bool LoadTipoRiego(int? id) {
            // Fields are cleared first, so on any failure the object is left blank rather than
            // holding the previous record.
            CleanTipoRiego();
            if (id != null) {
                // Existe and ConsultaBD each run the same query, so a load costs two selects.
                if (Existe(id)) {
                    ArrayList resultado_query = ConsultaBD(id);
                    if (SeleccionarFila(resultado_query)) {
                        return true;
                    }

                    err.SetCodigo("TipoRiego-LoadTipoRiego-int?-1");
                    return false;
                }

                err.SetCodigo("TipoRiego-LoadTipoRiego-int?-2");
                return false;
            }
            // Code 3 is a null id, code 2 is no row found, and code 1 is a row that could not be
            // read.
            err.SetCodigo("TipoRiego-LoadTipoRiego-int?-3");
            return false;
        }


        // Carga todos los valores de un Tipo Riego basado en su riego
        public bool LoadTipoRiego(string riego) {
            CleanTipoRiego();
            if (Existe(riego)) {
                ArrayList resultado_query = ConsultaBD(riego);
                if (SeleccionarFila(resultado_query)) {
                    return true;
                }
                    
                err.SetCodigo("TipoRiego-LoadTipoRiego-string-1");
                return false;
            }
            err.SetCodigo("TipoRiego-LoadTipoRiego-string-2");
            return false;
        }    

        // Escribe todos los datos de un TipoRiego de la hashtable en sus atributos
        public bool LoadTipoRiego(Hashtable hash_valores) {
            CleanTipoRiego();
            if (EscribirAtributos(hash_valores)) {
                return true;
            }

            err.SetCodigo("TipoRiego-LoadTipoRiego-Hashtable-1");
            return false;
        }

        #region GetAtributos
        public int? GetId() {
            return A_id;
        }
        public string GetRiego() {
            return A_riego;
        }
        public string GetDescripcion() {
            return A_descripcion;
        }
        #endregion

        #region Save
        // Guarda un TipoRiego en la base de datos
        // devuelve false si los parámetros son incorrectos,
        // o si no pasa la validación
        public bool SaveTipoRiego() {
            // An empty riego is never saved, new or existing (code 4).
            if (A_riego.Length > 0) {
                // El id es la clave primaria
                // comprobar si el TipoRiego ya existe en la base de datos
                // en ese caso hacemos un update
                // si no es así hacemos un insert
                if (A_id !=null) {
                    // An id that is set but not found is rejected with code 2. No row is inserted
                    // under a chosen id.
                    if (Existe(A_id)) {
                        if (Actualizar()) {
                            return true;
                        }

                        err.SetCodigo("TipoRiego-SaveTipoRiego-1");
                        return false;
                    }

                    err.SetCodigo("TipoRiego-SaveTipoRiego-2");
                    return false;
                }
                if (Insertar()) {
                    return true;
                }

                err.SetCodigo("TipoRiego-SaveTipoRiego-3");
                return false;
            }

            err.SetCodigo("TipoRiego-SaveTipoRiego-4");
            return false;
        }
        #endregion


        #region Sets de validación

        /// <summary>
        /// No check is made here; a later save updates the row with this id only if it exists.
        /// </summary>
        public bool SetId(int? id) {
            A_id = id;
            return true;
        }
        public bool SetRiego(string riego) {
            // If the limit was not found, A_riego_tamanyo is null and the lifted comparison is
            // false, so every value is rejected. A null argument throws instead of setting an
            // error code.
            if (riego.Length <= A_riego_tamanyo) {
                A_riego = riego;
                return true;
            }
              
            err.SetCodigo("TipoRiego-SetRiego-1");
            return false;

        }
        public bool SetDescripcion(string descripcion) {
            // Same rule as SetRiego: a null limit rejects every description, and a null argument
            // throws.
            if (descripcion.Length <= A_descripcion_tamanyo) {
                A_descripcion = descripcion;
                return true;
            }
              
            err.SetCodigo("TipoRiego-SetDescripcion-1");
            return false;

        }

        #endregion

        #endregion

        #region Serialización
        protected TipoRiego(SerializationInfo info, StreamingContext context) {
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("Id", A_id);
            info.AddValue("Riego", A_riego);
            info.AddValue("Descripcion", A_descripcion);
            // The error object is written with the fields, so whatever type err has must itself be
            // serializable.
            info.AddValue("Error", err);
        }
        #endregion
    }
}
