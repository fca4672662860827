using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
    /// <summary>
    /// Municipality record: loads by id, by name or from a Hashtable, validates lengths against
    /// limits from Municipio_conf.xml, and inserts or updates the municipio table.
    /// </summary>
    [Serializable]
    public class Municipio : CapaNegocioBase, ISerializable
    {
        /// <summary>
        /// Number of rows a load must return to be accepted.
        /// </summary>
        private const int filas_seleccionadas = 1;

        private int? A_id = null;
        private string A_nombre = "";
        private string A_codCatastral = "";
        private int? A_id_provincia = null;

        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("Municipio");

        //Variables Comunes a todas CapasNegocio con esquema ids y nombres
        private static int? A_nombre_tamanyo = null;
        private static int? A_codCatastral_tamanyo = null;

        /// <summary>
        /// Shared by every instance, so the settings file is read only by the first Municipio built
        /// in the process. Later changes to the file are not seen until restart.
        /// </summary>
        static bool check_init = false;


        public Municipio()
        {
            // The length limits must be loaded before SetNombre or SetCodCatastral compare against
            // them.
            InitParameters();
        }

        private void InitParameters()
        {
            const string fich = "Municipio_conf.xml";
            if (!check_init)
            {
                A_nombre_tamanyo = Utilidades.GetVariableXml(fich, "nombre", "tamanyo");
                A_codCatastral_tamanyo = Utilidades.GetVariableXml(fich, "codigo_catastral", "tamanyo");

                check_init = true;
            }
        }

        /// <summary>
        /// Cargar la instancia Municipio desde la base de datos
        /// </summary>
        /// <param name="idMunicipio">
        /// id es el identificador numerico asignado para la propiedad Municipio, que hay en la base de datos
        /// </param>
        /// <returns>
        /// True => Existe el id y carga la instancia
        /// False => No existe el id o los valores son errorenos
        /// </returns>

        public bool LoadMunicipio(int idMunicipio)
        {
            _logger.Info("Entro en Cargar Municipio");

            //Limpiar por si acaso
            CleanMunicipio();
            _logger.Info("Limpiado el objeto Municipio");

            //Entra el argumento?
            _logger.Debug("Me han pasado parametro");

            //Existe en la capa de datos
            if (Existe(idMunicipio))
            {
                _logger.Debug("Existe el municipio");

                //Llamada a la recuperacion de los datos de la Municipio en la capa de datos
                _logger.Debug("Llamada a recuperar los datos el query");

                // Existe stored its query result in rs_query, and SeleccionarFila reads that list.
                // The lookup must run first or a stale result would be loaded.
                if (SeleccionarFila(this.rs_query))
                {
                    _logger.Debug("Todo perfecto");
                    return true;
                }
                else
                {
                    // Error 1 means the id exists but the row could not be written into the
                    // object.
                    _logger.Debug("Error Municipio-LoadMunicipio-int?-1");
                    this.err.SetCodigo("Municipio-LoadMunicipio-int?-1");
                    return false;
                }

            }//Si no es que no existe el id en la base de datos
            else
            {
                // Error 2 means no row matched the id.
                _logger.Debug("Error Municipio-LoadMunicipio-int?-2");
                this.err.SetCodigo("Municipio-LoadMunicipio-int?-2");
                return false;
            }

        }

        /// <summary>
        /// Cargar la instancia Municipio desde la base de datos
        /// </summary>
        /// <param name="idMunicipio">
        /// id es el identificador numerico asignado para la propiedad Municipio, que hay en la base de datos
        /// </param>
        /// <returns>
        /// True => Existe el id y carga la instancia
        /// False => No existe el id o los valores son errorenos
        /// </returns>
        public bool LoadMunicipio(int? idMunicipio)
        {
            _logger.Info("Entro en Cargar Municipio");

            //Limpiar por si acaso
            CleanMunicipio();
            _logger.Info("Limpiado el objeto Municipio");

            //Entra el argumento?
            if (idMunicipio != null)
            {
                _logger.Debug("Me han pasado parametro");

                //Existe en la capa de datos
                if (Existe(idMunicipio))
                {
                    _logger.Debug("Existe el municipio");

                    //Llamada a la recuperacion de los datos de la Municipio en la capa de datos
                    _logger.Debug("Llamada a recuperar los datos el query");
                    if (SeleccionarFila(this.rs_query))
                    {
                        _logger.Debug("Todo perfecto");
                        return true;
                    }
                    else
                    {
                        _logger.Debug("Error Municipio-LoadMunicipio-int?-1");
                        this.err.SetCodigo("Municipio-LoadMunicipio-int?-1");
                        return false;
                    }

                }//Si no es que no existe el id en la base de datos
                else
                {
                    _logger.Debug("Error Municipio-LoadMunicipio-int?-2");
                    this.err.SetCodigo("Municipio-LoadMunicipio-int?-2");
                    return false;
                }

            }//Si no es que no me han pasado nada
            else
            {
                // Error 3 means a null id was passed; no query is run.
                _logger.Debug("Error Municipio-LoadMunicipio-int?-3");
                this.err.SetCodigo("Municipio-LoadMunicipio-int?-3");
                return false;
            }
        }

        /// <summary>
        /// Cargar la instancia Municipio desde la base de datos
        /// </summary>
        /// <param name="nombreMunicipio">
        /// nombremunicipio es el nombre asignado para la propiedad Municipio, que hay en la base de datos
        /// </param>
        /// <returns>
        /// True => Existe el id y carga la instancia
        /// False => No existe el id o los valores son errorenos
        /// </returns>
        public bool LoadMunicipio(string nombreMunicipio)
        {
            //Limpiar el objeto
            CleanMunicipio();

            //Recuperar la id en la base de datos
            if (Existe(nombreMunicipio))
            {
                if (SeleccionarFila(this.rs_query)) return true;
                else
                {
                    this.err.SetCodigo("Municipio-LoadMunicipio-string-1");
                    return false;
                }

            }//Si no es que no existe el id en la base de datos
            else
            {
                this.err.SetCodigo("Municipio-LoadMunicipio-string-2");
                return false;
            }

        }

        /// <summary>
        /// PreCargar la instancia Municipio desde la Hashtable (salida de la base de datos)
        /// </summary>
        /// <param name="hash_valores">
        /// Hashtable con las propiedades de Municipio
        /// </param>
        /// <returns>
        /// True => Existe todos los campos para el Objeto, No garantiancs claves provancias
        /// False => Error en algún campo de la Hashtable
        /// </returns>
        public bool LoadMunicipio(Hashtable hash_valores)
        {
            // This overload does not clear the object first and has no try/catch. A missing key or
            // a non-numeric id throws to the caller, and fields set before the failure stay
            // changed.
            if (EscribirAtributos(hash_valores)) return true;
            else
            {
                this.err.SetCodigo("Municipio-LoadMunicipio-Hashtable-1");
                return false;
            }

        }

        /// <summary>
        /// Escribir la fila de consulta en la instancia del objeto
        /// </summary>
        /// <param name="lista_query">
        /// Lista de menos a mas con el resultado de la consulta
        /// </param>
        /// <returns>
        /// True => Existe todos los campos del objeto y existen las claves ajenas
        /// False => Error en algún campo del objeto
        /// </returns>
        private bool SeleccionarFila(ArrayList lista_query)
        {
            try
            {
                // Exactly one row is accepted. A name lookup that matches two municipalities fails
                // here even though Existe returned true.
                if (lista_query.Count == filas_seleccionadas)
                {
                    Hashtable hash_valores = Utilidades.LeerArray(lista_query);
                    if (EscribirAtributos(hash_valores)) return true;
                    else return false;

                }//Solo 1 fila seleccionada pertimito
                else return false;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Escribir la Hasheable en la instancia  del objeto
        /// </summary>
        /// <param name="hash_valores">
        /// Hash table con un unico valor por propiedad [Muy seguro]
        /// </param>
        /// <returns>
        /// True => Existe todos los campos del objeto y existen las claves ajenas
        /// False => Error en algún campo del objeto
        /// </returns>
        private bool EscribirAtributos(Hashtable hash_valores)
        {
            int? id_provincia = null;

            //Meter valor en los atributos del objeto
            A_id = int.Parse(hash_valores["id"].ToString());
            A_nombre = hash_valores["nombre"].ToString();
            A_codCatastral = hash_valores["codigo_catastral"].ToString();

            //Claves Ajenas son obligatorias, excepto en Anonimo
            //para quitar errores de alguna manera, paso del nombre y la referencia de claves ajenas
            if (hash_valores["id_provincia"].ToString().Length > 0)
            {
                id_provincia = int.Parse(hash_valores["id_provincia"].ToString());
                A_id_provincia = id_provincia;
            }

            return true;
        }

        /// <summary>
        /// Devuelve el valor para este campo de Municipio
        /// </summary>
        /// <returns>Valor para este campo de Municipio</returns>
        public int? GetId()
        {
            return A_id;
        }

        /// <summary>
        /// Devuelve el valor para este campo de Municipio
        /// </summary>
        /// <returns>Valor para este campo de Municipio</returns>
        public string GetNombre()
        {
            return A_nombre;
        }

        /// <summary>
        /// Devuelve el valor para este campo de Municipio
        /// </summary>
        /// <returns>Valor para este campo de Municipio</returns>
        public string GetCodCatastral()
        {
            return A_codCatastral;
        }

        /// <summary>
        /// Devuelve el objeto Provincia de esta instancia
        /// </summary>
        /// <returns>Objeto Provincia</returns>
        public Provincia GetProvincia()
        {
            //Cargar la instancia correspondiente
            if (A_id_provincia != null)
            {
                Provincia objProvincia = new Provincia();
                objProvincia.LoadProvincia(A_id_provincia);

                return objProvincia;
            }//Error en los atributos del objeto
            else
            {
                // Without a province id no Provincia is built, the caller gets null, and err holds
                // GetProvincia-1.
                this.err.SetCodigo("Municipio-GetProvincia-1");
                return null;
            }
        }

        /// <summary>
        /// Devuelve el valor para este campo de Municipio
        /// </summary>
        /// <returns>Valor para este campo de Municipio</returns>
        public int? GetIdProvincia()
        {
            return A_id_provincia;
        }

        /// <summary>
        /// Operacion Guardar el estado de la instancia del objeto, en la base de datos
        /// </summary>
        /// <returns>
        /// True => Los datos en los campos pasan las condiciones y los atributos de claves ajenas existen
        /// False => Error o insert o falla algún campo o no existe alguna clave ajena
        /// </returns>
        public bool SaveMunicipio()
        {
            _logger.Debug("Llego a SaveMunicipio");

            //Hay valores para la instancia?
            if (A_nombre.Length > 0 && A_codCatastral.Length > 0 && A_id_provincia != null)
            {
                _logger.Debug("Hay valores");

                //Hay id? [si no hay insert, si hay update]
                if (A_id != null)
                {
                    //Existe el id, si hay hacer el update
                    if (Existe(A_id))
                    {
                        if (Actualizar())
                        {
                            return true;
                        }
                        else
                        {
                            this.err.SetCodigo("Municipio-SaveMunicipio-1");
                            return false;
                        }

                    }//Si no es que el id no existe
                    else
                    {
                        this.err.SetCodigo("Municipio-SaveMunicipio-2");
                        return false;
                    }

                }//Si no es que no hay id hay que insertar
                else
                {
                    _logger.Debug("No hay id hay que insertar");

                    if (Insertar())
                    {
                        _logger.Debug("Insercion Correcta");
                        return true;
                    }
                    else
                    {
                        this.err.SetCodigo("Municipio-SaveMunicipio-3");
                        return false;
                    }
                }

            }//Hay fallos con algún campo, campo vacio o clave ajena no definida
            else
            {
                this.err.SetCodigo("Municipio-SaveMunicipio-4");
                return false;
            }
        }

        /// <summary>
        /// Actualizar los datos del objeto al registro identificado por su id en la base de datos
        /// </summary>
        /// <returns>
        /// True => Correcto
        /// False => Fallo
        /// </returns>
        /// <pdl>USO INTERNO NO HACER PRUEBAS</pdl>
        private bool Actualizar()
        {
            //id_provincia nullable nunca va a ser por defecto
            int? id_provincia = A_id_provincia;

            //Construir la consulta SQL
            database.SetUpdate("municipio");
            // Single quotes are doubled so they stay inside the SQL string literal; "L'Hospitalet"
            // is sent as 'L''Hospitalet'.
            string modificaciones =
            "nombre = '" + A_nombre.Replace("'", "''") + "'," +
            "codigo_catastral = '" + A_codCatastral.Replace("'", "''") + "', " +
            "id_provincia = " + Utilidades.ComprobarClaveAjena(A_id_provincia);

            database.SetModificaciones(modificaciones);
            database.SetWhere("id = " + A_id);

            //Ejecutar el SQL
            if (database.EjecutaUpdate() == -1)
            {
                this.err.AddListaErrores(database.GetError().GetLista());
                return false;
            }

            //Operacion Correcta
            return true;

        }

        /// <summary>
        /// Insertar los datos del objeto en la base de datos
        /// </summary>
        /// <returns>
        /// True => Correcto
        /// False => Fallo
        /// </returns>
        /// <pdl>USO INTERNO NO HACER PRUEBAS</pdl>
        private bool Insertar()
        {
            _logger.Debug("Entro en Insertar");

            int? id_provincia = A_id_provincia;

            //Construir la consulta SQL
            database.SetInsert("municipio");
            database.SetInsertCampos("nombre, codigo_catastral, id_provincia");

            string valores =
            "'" + A_nombre.Replace("'", "''") + "', " +
            "'" + A_codCatastral.Replace("'", "''") + "', " +
            Utilidades.ComprobarClaveAjena(A_id_provincia);

            _logger.Debug("Valores del insert " + valores);
            database.SetInsertValores(valores);

            _logger.Debug("Construido el insert, antes ejecutar insert");
            //Ejecutar el SQL, coger el nuevo id
            A_id = database.EjecutaInsert();
            _logger.Debug("Insert ejecutado " + A_id);

            //Existe algún error en la operacion Insert
            if (A_id == -1)
            {
                this.err.AddListaErrores(database.GetError().GetLista());
                // The id is reset to null on failure so the object still counts as new and the
                // next SaveMunicipio tries an insert again instead of an update of id -1.
                A_id = null;

                return false;
            }

            //Operacion Correcta
            return true;
        }

        /// <summary>
        /// Establece el valor para este campo en Municipio
        /// </summary>
        /// <returns>
        /// True => El valor se establece
        /// </returns>
        public bool SetId(int? idMunicipio)
        {
            //Escribir el valor en el atributo interno
            A_id = idMunicipio;
            // No check is made on the value; null marks the record as new for SaveMunicipio.
            return true;
        }

        public bool SetNombre(string nombre)
        {
            //Limitaciones
            if (nombre.Length <= A_nombre_tamanyo)
            {
                //Escribir el valor en el atributo interno
                A_nombre = nombre;
                return true;
            }
            else
            {
                this.err.SetCodigo("Municipio-SetNombre-1");
                return false;
            }
        }

        public bool SetCodCatastral(string codCatastral)
        {
            //Limitaciones
            if (codCatastral.Length <= A_codCatastral_tamanyo)
            {
                //Escribir el valor en el atributo interno
                A_codCatastral = codCatastral;
                return true;
            }
            else
            {
                this.err.SetCodigo("Municipio-SetCodCatastral-1");
                return false;
            }
        }

        //DESDE AQUI SON ELEMENTOS COMPLETOS

        /// <summary>
        /// Establece el valor para la clave ajena Provincia en Provincia
        /// </summary>
        /// <returns>
        /// True => El valor es correcto y lo establece
        /// False >= El valor no es correcto
        /// </returns>
        public bool SetProvincia(int? idProvincia)
        {
            // Only positive ids are accepted. Null, zero or negative values leave the current
            // province unchanged and set SetProvincia-1.
            if (idProvincia != null && idProvincia > 0)
            {
                A_id_provincia = idProvincia;
                return true;
            }
            else
            {
                this.err.SetCodigo("Municipio-SetProvincia-1");
                return false;
            }

        }

        /// <summary>
        /// Esta Registrado en Muncipio la id pasada
        /// </summary>
        /// <param name="idMunicipio">
        /// idMunicipio es el identificador numerico asignado para la propiedad Municipio, que hay en la base de datos
        /// </param>
        /// <returns>
        /// True => Existe
        /// False => No existe
        /// </returns>
        private bool Existe(int? idMunicipio)
        {
            rs_query = ConsultaBD(idMunicipio);
            // True for one or more rows, so the row count is checked again later by
            // SeleccionarFila.
            if (rs_query.Count > 0) return true;
            else return false;
        }

        /// <summary>
        /// Esta Registrado en Muncipio el nombre pasado
        /// </summary>
        /// <param name="nombreMunicipio">
        /// nombremunicipio es el nombre asignado para la propiedad Municipio, que hay en la base de datos
        /// </param>
        /// <returns>
        /// True => Existe
        /// False => No existe
        /// </returns>
        private bool Existe(string nombreMunicipio)
        {
            rs_query = ConsultaBD(nombreMunicipio);
            if (rs_query.Count > 0) return true;
            else return false;
        }

        /// <summary>
        /// Estableciendo la consulta de seleccion a la base de datos
        /// </summary>
        /// <param name="idMunicipio">
        /// idMunicipio es el identificador numerico asignado para la propiedad Municipio, que hay en la base de datos
        /// </param>
        /// <returns>
        /// ArrayList => Lista con string/campos respuesta del motor de base de datos
        /// </returns>
        /// <pdl>USO INTERNO NO HACER PRUEBAS</pdl>
        private ArrayList ConsultaBD(int? idMunicipio)
        {
            //Construir la consulta SQL
            Seleccionar();

            database.SetWhere("id = " + idMunicipio);

            ArrayList lista_query = database.EjecutaSelect();

            //Existe algún error en la operacion SELECT
            this.err.AddListaErrores(database.GetError().GetLista());

            return lista_query;
        }

        /// <summary>
        /// Estableciendo la consulta de seleccion a la base de datos
        /// </summary>
        /// <param name="nombreMunicipio">
        /// nombreMunicipio es el nombre asignado para la propiedad Municipio, que hay en la base de datos
        /// </param>
        /// <returns>
        /// ArrayList => Lista con string/campos respuesta del motor de base de datos
        /// </returns>
        /// <pdl>USO INTERNO NO HACER PRUEBAS</pdl>
        private ArrayList ConsultaBD(string nombreMunicipio)
        {
            //Construir la consulta SQL
            string where = Utilidades.GenerarWhereMayMin(nombreMunicipio, "nombre");
            Seleccionar();

            database.SetWhere(where);

            ArrayList lista_query = database.EjecutaSelect();

            //Existe algún error en la operacion SELECT
            this.err.AddListaErrores(database.GetError().GetLista());

            return lista_query;
        }

        private void Seleccionar()
        {
            //Select servira para todos
            database.SetSelect(
            "id, codigo_catastral, nombre, id_provincia");

            database.SetFrom("municipio", "", "");
        }

        /// <summary>
        /// Limpiar el objeto, dejando todos sus atributos por defecto
        /// </summary>
        /// <returns>
        ///     VOID -> No DEVUELVE NADA
        /// </returns>
        public void CleanMunicipio()
        {

            //Limpiar los valores actuales
            A_id = null;
            // Empty strings, not null, mark a missing value; SaveMunicipio tests Length and the
            // setters read Length.
            A_nombre = "";
            A_codCatastral = "";
            A_id_provincia = null;

        }

        //Constructor Serializating
        protected Municipio(SerializationInfo info, StreamingContext context)
        {
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These key names form the serialized layout. Renaming one changes what is written for
            // each record.
            info.AddValue("Id", A_id);
            info.AddValue("CodigoCatrastal", A_codCatastral);
            info.AddValue("Nombre", A_nombre);
            info.AddValue("Provincia", A_id_provincia);
            // The error object is serialized with the data.
            info.AddValue("Error", err);
        }

    }
}
