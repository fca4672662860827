using System;
using System.Collections;
using log4net;

namespace QUAVALIO
{
    /// <summary>
    /// Business object for one row of secundario_linea, an element placed on a hydraulic line.
    /// Every database call goes through the shared database object and copies its errors into err,
    /// so a caller learns why a call failed by reading err after a false or null return.
    /// </summary>
    [Serializable]
    public class SecundarioLinea : CapaNegocioBase, System.Runtime.Serialization.ISerializable
    {
        private static readonly ILog _logger = LogManager.GetLogger("SecundarioLinea");
        /// <summary>
        /// The row count a lookup must return to be loaded. A query that finds zero rows or several
        /// rows is rejected by SeleccionarFila.
        /// </summary>
        private const int filas_seleccionadas = 1;
        // Elementos de la clase
        //Id desde la BD
        protected int? A_Id = null;
        //Nombre para que se reconozca dentro de la aplicacion
        protected string A_Nombre = "";
        /// <summary>
        /// Maximum name length read from the configuration file. It is static, so every instance
        /// shares it. While it is null, SetNombre accepts names of any length.
        /// </summary>
        private static int? A_Nombre_tamanyo = null;

        //Orden Dentro de la Rama
        protected int? A_OrdenLinea;

        //Atributo para almacenar el id de LineaHidraulica
        private int? A_idLineaHidraulica = null;

        // el tipo de elemento si servicios basicos secundario etc
        protected ElementoSecundario A_obj_ElementoSecundario = new ElementoSecundario();
        // material de la tuberia como puvc, amianto, etc eso es un catalogo
        protected MaterialElementoRed A_obj_MaterialElementoRed = new MaterialElementoRed();

        //Instancia de la clase CambiarOrden
        private CambiarOrden A_obj_cambiarOrden;

        // Funciones de la clase
        public SecundarioLinea()
        {
            // The ordering helper must exist before CambiarPosiciones runs, so it is created here
            // and not when first needed.
            A_obj_cambiarOrden = new CambiarOrden();
            InitParameters();
        }

        private void InitParameters()
        {
            // The configuration is read only once per process. The static check_init flag stops
            // later instances from reading the file again.
            string xmlFile = "SecundarioLinea_conf.xml";
            if (!check_init)
            {
                A_Nombre_tamanyo = Utilidades.GetVariableXml(xmlFile, "Nombre", "tamanyo");
                check_init = true;
            }
        }
        /// <summary>
        /// This flag is static and is never reset. A change to the configuration file takes effect
        /// only after a restart.
        /// </summary>
        private static bool check_init = false;

        // escapa las comillas simples de un texto que se pega en una consulta
        private static string EscaparTexto(string texto)
        {
            // Doubles single quotes so a value can sit inside a quoted SQL literal. A null value
            // stays null.
            return texto == null ? null : texto.Replace("'", "''");
        }
        //----------------------------------
        //	METODOS PARA LOS ATRIBUTOS
        //----------------------------------
        /// <summary>
        /// SetId = asigna el identificador
        /// </summary>
        /// <param name="p_Id"> Tipo entero Identificador </param>
        /// <returns> bool </returns>
        public bool SetId(int? p_Id)
        {
            A_Id = p_Id;
            return true;
        }

        /// <summary>
        /// GetId = devuelve el identificador
        /// </summary>
        /// <returns> Tipo entero Identificador </returns>
        public int? GetId()
        {
            return A_Id;
        }

        public bool SetNombre(string p_Nombre)
        {
            _logger.Debug("Entro en SetNombre string parametro");
            _logger.Debug("Parametro p_Nombre " + p_Nombre);
            // When the limit is null, comparing against it gives false, so the HasValue test is
            // the branch that accepts the name. A null p_Nombre throws here before either test
            // runs.
            if (p_Nombre.Length <= A_Nombre_tamanyo || !A_Nombre_tamanyo.HasValue)
            {
                _logger.Debug("Asignado perfectamente el nombre");
                A_Nombre = p_Nombre;
                return true;
            }
            else
            {
                _logger.Debug("Error el nombre no cumple los requisitos");
                err.SetCodigo("SecundarioLinea-SetNombre-1");
                return false;
            }
        }

        public string GetNombre()
        {
            return A_Nombre;
        }

        public bool SetElementoSecundario(string tipo_elemento)
        {
            _logger.Debug("Entro en SetElementoSecundario string parametro");
            _logger.Debug("Parametro tipoElemento " + tipo_elemento);

            // The sub-object loads itself from the catalogue. If the load fails, this instance
            // keeps whatever that object holds after the failed load.
            if (A_obj_ElementoSecundario.LoadElementoSecundario(tipo_elemento))
            {
                _logger.Debug("Recuperado perfectamente el tipo de Elemento secundario");
                return true;
            }
            else
            {
                _logger.Debug("Error al recuperar el tipo de Elemento secundario");
                err.SetCodigo("SecundarioLinea-SetElementoSecundario-string-1");
                return false;
            }

        }
        //Metodo que solo permite asignar como valor int para recuperar el id
        //de ElementoSecundario
        public bool SetElementoSecundario(int? idElementoSecundario)
        {
            _logger.Debug("Entro en SetElementoSecundario int parametro");
            _logger.Debug("Parametro tipoElemento " + idElementoSecundario.ToString());

            if (A_obj_ElementoSecundario.LoadElementoSecundario(idElementoSecundario))
            {
                _logger.Debug("Recuperado perfectamente el tipo de Elemento secundario");
                return true;
            }
            else
            {
                _logger.Debug("Error al recuperar el tipo de Elemento secundario");
                err.SetCodigo("SecundarioLinea-SetElementoSecundario-int?-1");
                return false;
            }

        }

        public ElementoSecundario GetElementoSecundario()
        {
            // Returns null, not an empty object, until a catalogue entry with an id has been
            // loaded.
            if (A_obj_ElementoSecundario.GetId().HasValue)
            {
                return A_obj_ElementoSecundario;
            }
            else
            {
                err.SetCodigo("SecundarioLinea-GetElementoSecundario-1");
                return null;
            }
        }

        public bool SetLineaHidraulica(int? idLineaHidraulica)
        {
            _logger.Debug("Entro en SetLineaHidraulica int parametro");
            _logger.Debug("Parametro idLineaHidraulica " + idLineaHidraulica.ToString());
            database.SetSelect("id");
            database.SetFrom("linea_hidraulica");
            // The check requires exactly one matching line. The id is stored only after the line
            // is confirmed to exist in linea_hidraulica.
            database.SetWhere("id = " + idLineaHidraulica);

            _logger.Debug("Asignado Select para recuperar el elemento");
            ArrayList lista = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            _logger.Debug("Ejecutado Select para recuperar el elemento");
            if (lista.Count == 1)
            {
                _logger.Debug("Existe linea hidraulica se asigna el Id");
                A_idLineaHidraulica = idLineaHidraulica;
                return true;

            }
            else
            {
                _logger.Debug("Error al recuperar la linea hidraulica");
                err.SetCodigo("SecundarioLinea-SetLineaHidraulica-1");
                return false;
            }
        }

        public int? GetLineaHidraulica()
        {
            return A_idLineaHidraulica;
        }

        public bool SetMaterialElementoRed(int? id_material)
        {
            _logger.Debug("Entro en SetMaterialElementoRed int parametro");
            _logger.Debug("Parametro id_material " + id_material.ToString());
            if (A_obj_MaterialElementoRed.LoadMaterialElementoRed(id_material))
            {
                _logger.Debug("Recuperado perfectamente el material elemento red");
                return true;
            }
            else
            {
                _logger.Debug("Error al recuperar el material elemento red");
                err.SetCodigo("SecundarioLinea-SetMaterialElementoRed-1");
                return false;
            }
        }

        public MaterialElementoRed GetMaterialElementoRed()
        {
            // Returns null while no material has been loaded.
            if (A_obj_MaterialElementoRed.GetId().HasValue)
            {
                return A_obj_MaterialElementoRed;
            }
            else
            {
                err.SetCodigo("SecundarioLinea-GetMaterialElementoRed-1");
                return null;
            }
        }

        public int? GetOrdenLinea()
        {
            return A_OrdenLinea;
        }

        // para recuperar el ultimo Orden en Linea de la tabla
        public int? GetUltimoOrdenLinea()
        {
            _logger.Debug("Entro en GetUltimoOrdenLinea NO PARAMETROS");
            // Works per hydraulic line, so A_idLineaHidraulica must be set first. The log call
            // below reads .Value and throws if the line is still null.
            database.SetSelect("max(orden_linea)");
            database.SetFrom("secundario_linea");
            database.SetWhere("id_linea_hidraulica = " + A_idLineaHidraulica);

            _logger.Debug("Query para recuperar ultimo orden en linea con Id " + A_idLineaHidraulica.Value.ToString());

            ArrayList datos = database.EjecutaSelect();

            err.AddListaErrores(database.GetError().GetLista());
            _logger.Debug("Ejecutado Query de ultimo Orden En Linea");
            Hashtable lista = Utilidades.LeerArray(datos);

            // max() over a line with no elements comes back as an empty value. The default of 0
            // then makes the first element of a line get order 1.
            int? ordenEnLinea = 0; // si es la primera asigna por defecto 
            _logger.Debug("Asignado por defecto Valor 0");
            //Comprobamos si es mayor
            if (lista["max_orden_linea"].ToString().Length > 0)
            {
                _logger.Debug("SECUNDARIO LINEA - Entro porque es mayor que 0");
                ordenEnLinea = int.Parse(lista["max_orden_linea"].ToString());
            }

            _logger.Debug("SECUNDARIO LINEA - Devuelvo el valor " + ordenEnLinea.Value.ToString());
            return ordenEnLinea;
        }

        /// <summary>
        /// Moves the element with id idposOriginal to position posCambiar on its own line and
        /// rewrites the order of every element on that line. It reads the line from the stored row,
        /// not from this instance.
        /// </summary>
        public bool CambiarPosiciones(int? idposOriginal, int? posCambiar)
        {
            //Seleccionar los datos del secundario linea
            ArrayList datosObjeto = SeleccionarDatosSecundario(idposOriginal);
            //captura de orden en Linea
            int? sec_posOriginal = A_obj_cambiarOrden.SeleccionarValorCampo(datosObjeto, "orden_linea");
            //Captura de idLineaHidraulica.
            int? sec_idLineaHidraulica = A_obj_cambiarOrden.SeleccionarValorCampo(datosObjeto, "id_linea_hidraulica");

            // Moving an element to the position it already holds returns success without writing
            // anything.
            if (sec_posOriginal.HasValue && posCambiar.HasValue && sec_posOriginal == posCambiar)
            {
                return true;
            }

            // An empty list means the element or its line was not found. In that case no order is
            // changed.
            ArrayList lista = GetElementosLineaHidraulica(sec_idLineaHidraulica);
            //Seleccionar los elementos estan en ese rango de la linea
            if (lista.Count > 0)
            {
                //Debemos poner el elemento a modificar a 0 para no tener problemas de igualdades.
                A_obj_cambiarOrden.AsignarOrdenHidrante(lista, 0, idposOriginal, "orden_linea");

                // A target below the current position means the element moves toward the start of
                // the line, so the others shift up. Otherwise they shift down.
                if (sec_posOriginal > posCambiar)
                {
                    A_obj_cambiarOrden.IncrementarOrdenElementosLista(sec_posOriginal, posCambiar, "orden_linea", lista);
                }
                else
                {
                    A_obj_cambiarOrden.DecrementarOrdenElementosLista(sec_posOriginal, posCambiar, "orden_linea", lista);
                }
                //asignar la posicion en la que se ha pulsado el icono al que se le han movido.
                A_obj_cambiarOrden.AsignarOrdenHidrante(lista, posCambiar, idposOriginal, "orden_linea");
                // The new order exists only in the list until this call writes it. If this call
                // fails, the database keeps its previous order.
                return ActualizarOrdenLinea(lista);

            }
            else
            {
                err.SetCodigo("SecundarioLinea-CambiarPosiciones-1");
                return false;
            }

        }

        // obtenemos los datos del SecundarioLinea a partir de su id
        private ArrayList SeleccionarDatosSecundario(int? idSecundarioLinea)
        {
            ArrayList lista_query = new ArrayList();
            database.SetSelect("id, orden_linea, id_linea_hidraulica");
            database.SetFrom("secundario_linea");
            database.SetWhere("id = " + idSecundarioLinea);
            lista_query = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return lista_query;
        }

        //para seleccionar los elementos de la linea hidraulica
        private ArrayList GetElementosLineaHidraulica(int? idLineaHidraulica)
        {
            ArrayList lista = new ArrayList();
            database.SetSelect("id, orden_linea");
            database.SetFrom("secundario_linea");
            database.SetWhere("id_linea_hidraulica = " + idLineaHidraulica);
            lista = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return lista;
        }

        //para recolocar los secundarios después de cambiar la posicion de un secundario.
        private bool ActualizarOrdenLinea(ArrayList lista_mismaLinea)
        {
            // Writes one UPDATE per element on the line. The first failure stops the loop, and
            // rows updated before it keep their new order, so the line can be left partly
            // renumbered.
            IEnumerator enumerador = lista_mismaLinea.GetEnumerator();
            Hashtable hash;
            for (int i = 0; i < lista_mismaLinea.Count; i++)
            {
                enumerador.MoveNext();
                hash = (Hashtable)enumerador.Current;
                database.SetUpdate("secundario_linea");
                database.SetModificaciones("orden_linea = " + int.Parse(hash["orden_linea"].ToString()));
                database.SetWhere("id = " + int.Parse(hash["id"].ToString()));
                if (database.EjecutaUpdate() == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    return false;
                }
            }
            return true;
        }

        public bool SetOrdenLinea()
        {
            _logger.Debug("Entro en SetOrdenLinea NO PARAMETROS");
            // Puts this element at the end of its line, one past the current maximum. For example,
            // with orders 1, 2 and 3 already used, it takes 4. It reads the database only and
            // writes nothing, so two elements prepared before either is saved get the same order.
            this.A_OrdenLinea = this.GetUltimoOrdenLinea() + 1;
            _logger.Debug("Recuperado y asignado OrdenEnLinea " + A_OrdenLinea.Value.ToString());
            return true;

        }

        // recuperamos el Id antes de cambiar la posicion
        // Este metodo modifica el valor del orden en el que quiero situar 
        // ese secundarioLinea
        // Ahora asignamos el Orden a traves de la lista 
        public bool SetOrdenLinea(int? posCambiar)
        {
            // A position can be changed only for an element already stored, because the move is
            // done on the database rows by id.
            if (A_Id != null)
            {
                if (CambiarPosiciones(A_Id, posCambiar))
                {
                    // The in-memory order is updated only after the database rows have been
                    // rewritten.
                    A_OrdenLinea = posCambiar;
                    return true;
                }
                else
                {
                    err.SetCodigo("SecundarioLinea-SetOrdenLinea-1");
                    return false;
                }

            }
            else
            {
                err.SetCodigo("SecundarioLinea-SetOrdenLinea-2");
                return false;
            }
        }

        // Comprueba si existe algun secundario linea que cumpla la condicion dada
        private bool ExisteSecundarioLineaByWhere(string where)
        {
            database.SetSelect("id");
            database.SetFrom("secundario_linea");
            database.SetWhere(where);

            // Only the presence of rows counts. The where text is pasted into the query as it is
            // given, so callers must escape any text they include.
            bool devuelvo = Utilidades.TieneElementos(database.EjecutaSelect());
            err.AddListaErrores(database.GetError().GetLista());

            return devuelvo;
        }

        // Comprueba si existe el secundario linea con el id dado
        private bool ExisteSecundarioLinea(int? id)
        {
            return ExisteSecundarioLineaByWhere("id = " + id);
        }

        /// <summary>
        /// Inserts when there is no id and updates when there is one. Name, element type, line,
        /// material and order are all required. Set the line before calling SetOrdenLinea, which
        /// depends on it.
        /// </summary>
        public bool SaveSecundarioLinea()
        {
            _logger.Debug("Entro en SaveSecundarioLinea NO TIENE parametros");

            // variables de ayuda
            int? idelementoSecundario = A_obj_ElementoSecundario.GetId();
            int? idMaterialElementoRed = A_obj_MaterialElementoRed.GetId();

            _logger.Debug("Comprobar atributos que no pueden ser nulos ");
            _logger.Debug("NOMBRE " + A_Nombre +
                " IdelementoSecundario " + idelementoSecundario.ToString() +
                " IdLineaHidraulica " + A_idLineaHidraulica.ToString() +
                " idMaterialElementoRed " + idMaterialElementoRed.ToString() +
                " OrdenEnLinea " + A_OrdenLinea.ToString());

            /// comprobar los atributos obligatorios 
            if ((A_Nombre.Length > 0) && idelementoSecundario.HasValue && A_idLineaHidraulica.HasValue &&
                 idMaterialElementoRed.HasValue && A_OrdenLinea.HasValue)
            {

                _logger.Debug("Atributos correctos");
                /// Si es actualizacion
                if ((A_Id != null))
                {
                    _logger.Debug("Existe el elemento, actualizacion");
                    /// Si es un elemento ya existente en la BD
                    if (ExisteSecundarioLinea(A_Id))
                    {
                        _logger.Debug("Compruebo que existe en la base de datos");
                        /// Entonces actualizar
                        if (Actualizar())
                        {
                            _logger.Debug("Actualizado bien los datos");
                            return true;
                        }
                        else
                        {
                            err.SetCodigo("SecundarioLinea-SaveSecundarioLinea-1");
                            _logger.Debug("NO SE HAN Actualizado bien los datos");
                            return false;
                        }
                    }
                    else
                    {
                        err.SetCodigo("SecundarioLinea-SaveSecundarioLinea-2");
                        _logger.Debug("NO Existe ID, elemento en la BD");
                        return false;
                    }
                }
                /// Si el elemento no tiene id es nuevo y hay que insertarlo
                else
                {
                    _logger.Debug("Es un elemento Nuevo");

                    //comprobar que no existe mismo NOMBRE en la misma linea, pues es de ador1 y habra que actualizarlo.
                    //lo uqnico que hay que comprobar es mismo Nombre misma linea
                    _logger.Debug("Mismo nombre en misma linea es de Ador 1, habrá que actualizarlo a solo mismo nombre");
                    _logger.Debug("Tengo que buscar si existe el elemento mismo nombre en misma linea " +
                        "id_linea_hidraulica = " + this.A_idLineaHidraulica + " and nombre = '" +
                        this.A_Nombre + "'");

                    // The name must be unique only within the same hydraulic line, and this is
                    // checked only on insert. An update can still give two elements of one line
                    // the same name.
                    if (!ExisteSecundarioLineaByWhere("id_linea_hidraulica = " + this.A_idLineaHidraulica +
                        " and nombre = '" + EscaparTexto(this.A_Nombre) + "'"))
                    {
                        _logger.Debug("No hay elemento con el mismo nombre -- misma linea quitarlo es de ador1 --");
                        // efectuar la insercion del elemento en la tabla secundario_linea
                        if (Insertar())
                        {
                            _logger.Debug("ha ido bien la inserción");
                            return true;
                        }
                        else
                        {
                            err.SetCodigo("SecundarioLinea-SaveSecundarioLinea-3");
                            _logger.Debug("ha fallado la inserción");
                            return false;
                        }
                    }
                    else 
                    {
                        //error ya existe ese nombre
                        _logger.Debug("Ya exist elemento con el mismo nombre");
                        err.SetCodigo("SecundarioLinea-SaveSecundarioLinea-5");
                        return false;
                    }
                }
            }
            else
            {
                err.SetCodigo("SecundarioLinea-SaveSecundarioLinea-4");
                _logger.Debug("Atributos INCORRECTOS algún atributo está vacío");
                return (false);
            }
        }

        /// Actualiza un SecundarioLinea ya existente en la tabla SecundarioLinea
        private bool Actualizar()
        {
            _logger.Debug("Entro en Actualizar NO HAY parametros");

            // variables de ayuda
            int? idelementoSecundario = A_obj_ElementoSecundario.GetId();
            int? idMaterialElementoRed = A_obj_MaterialElementoRed.GetId();

            database.SetUpdate("secundario_linea");
            // The name is escaped because it is pasted into the SET clause. The numeric fields are
            // built from int values, so they need no quoting.
            string modificaciones = "nombre = '" + EscaparTexto(A_Nombre) + "', orden_linea = " + Utilidades.ComprobarNulo(A_OrdenLinea);

            modificaciones += ", id_elemento_secundario = " + Utilidades.ComprobarClaveAjena(idelementoSecundario);
            modificaciones += ", id_linea_hidraulica = " + Utilidades.ComprobarClaveAjena(A_idLineaHidraulica);
            modificaciones += ", id_material_elemento_red = " + Utilidades.ComprobarClaveAjena(idMaterialElementoRed);


            _logger.Debug("ASIGNADO VALORES PARA ACTUALIZAR LOS VALORES EN la tabla secundario_linea " + modificaciones);

            database.SetModificaciones(modificaciones);
            database.SetWhere("id = " + A_Id);
            _logger.Debug("ACTUALIZAMOS LA FILA CON EL IDENTIFICADOR id = " + A_Id.ToString());

            if (database.EjecutaUpdate() == -1)
            {
                _logger.Debug("ERROR AL ACTUALIZAR la tabla secundario_linea");
                err.AddListaErrores(database.GetError().GetLista());
                return (false);
            }
            else
            {
                _logger.Debug("Actualizacion correcta en la tabla secundario_linea");
                return (true);
            }
        }

        // efectua una insercion en la tabla secundario_linea
        private bool Insertar()
        {
            _logger.Debug("Entro en Insertar NO HAY parametros");

            // variables de ayuda
            int? idelementoSecundario = A_obj_ElementoSecundario.GetId();
            int? idMaterialElementoRed = A_obj_MaterialElementoRed.GetId();

            database.SetInsert("secundario_linea");
            string camposInsertar = "nombre, orden_linea, id_elemento_secundario, id_linea_hidraulica, id_material_elemento_red ";
            database.SetInsertCampos(camposInsertar);
            _logger.Debug("ASIGNADO SELECT PARA INSERTAR LOS VALORES EN la tabla secundario_linea " + camposInsertar);

            // The order is pasted directly into the values. SaveSecundarioLinea has already
            // ensured it is not null.
            string valoresInsertar = "'" + EscaparTexto(A_Nombre) + "'," + A_OrdenLinea + ",";
            valoresInsertar = valoresInsertar + Utilidades.ComprobarClaveAjena(idelementoSecundario);
            valoresInsertar += "," + Utilidades.ComprobarClaveAjena(A_idLineaHidraulica);
            valoresInsertar += "," + Utilidades.ComprobarClaveAjena(idMaterialElementoRed);

            _logger.Debug("ASIGNADO VALORES PARA INSERTAR LOS VALORES EN la tabla secundario_linea " + valoresInsertar);

            database.SetInsertValores(valoresInsertar);

            _logger.Debug("ANTES DE EJECUTAR INSERT en la tabla secundario_linea");
            // The new id comes from the insert. -1 marks a failure, and a null result is treated
            // as success.
            A_Id = database.EjecutaInsert();
            if (A_Id == -1 && A_Id != null)
            {
                _logger.Debug("ERROR EJECUTAR INSERT en la tabla secundario_linea");
                err.AddListaErrores(database.GetError().GetLista());
                A_Id = null;
                return false;
            }
            else
            {
                _logger.Debug("OK EJECUTAR INSERT en la tabla secundario_linea");
                return true;
            }
        }

        //----------------------------------
        //	CARGAR EL SECUNDARIOLINEA
        //----------------------------------
        /// <summary>
        /// LoadSecundarioLinea
        /// 
        /// Metodo que carga en la propia instancia los datos de la tabla secundario_linea
        /// 
        /// </summary>
        /// <param name="id"> identificador de la tabla secundario linea de la base de datos </param>
        /// <returns> true si la carga es correcta y false en caso contrario </returns>
        public bool LoadSecundarioLinea(int? id)
        {
            _logger.Debug("Entro en LoadSecundarioLinea ");
            // Cleaning also clears err, so error codes set before any Load call are lost. The line
            // id is not cleared here and can carry over from an earlier element.
            CleanSecundarioLinea();
            _logger.Debug("Limpio el elemento por si ya tiene datos");
            ArrayList lista_query;

            if (id != null)
            {
                _logger.Debug("Parametro id tiene valor " + id.Value.ToString());
                ///	Comprobar que existe el secundario linea
                if (ExisteSecundarioLinea(id))
                {
                    _logger.Debug("Existe en BD secundario linea con ese id " + id.Value.ToString());
                    ///	Recuperar datos del Secundario linea
                    lista_query = ConsultaBD(id);
                    _logger.Debug("Recuperar datos de BD secundario linea con ese id " + id.Value.ToString());
                    ///	Leer datos del id y guardarlos como atributos
                    if (SeleccionarFila(lista_query))
                    {
                        _logger.Debug("Bien asignados los atributos de secundario linea");
                        return (true);
                    }
                    else
                    {
                        _logger.Debug("Error al cargar los atributos de secundario linea");
                        err.SetCodigo("SecundarioLinea-LoadSecundarioLinea-int?-1");
                        return (false);
                    }
                }
                else
                {
                    _logger.Debug("NO Existe en BD secundario linea con ese id " + id.Value.ToString());
                    err.SetCodigo("SecundarioLinea-LoadSecundarioLinea-int?-2");
                    return (false);
                }
            }
            else
            {
                _logger.Debug("PARAMETRO ID no tien valor es nulo");
                err.SetCodigo("SecundarioLinea-LoadSecundarioLinea-int?-3");
                return (false);
            }
        }

        public bool LoadSecundarioLinea(string nombre)
        {
            CleanSecundarioLinea();
            ArrayList lista_query;

            // Only the empty string is rejected. If the name matches rows on more than one line,
            // SeleccionarFila sees several rows and the load fails.
            if (nombre != "")
            {
                //Recuperar datos del Secundario linea
                lista_query = ConsultaBD(nombre);

                //Leer datos del id y guardarlos como atributos
                if (SeleccionarFila(lista_query))
                {
                    return (true);
                }
                else
                {
                    err.SetCodigo("SecundarioLinea-LoadSecundarioLinea-string?-1");
                    return (false);
                }
            }
            else
            {
                err.SetCodigo("SecundarioLinea-LoadSecundarioLinea-string?-3");
                return (false);
            }
        }

        public bool LoadSecundarioLinea(Hashtable hash_valores)
        {
            CleanSecundarioLinea();

            // Unlike loading from the database, a missing key or non-numeric value here throws to
            // the caller, because this path has no catch.
            if (EscribirAtributos(hash_valores))
            {
                return true;

            }
            else
            {
                err.SetCodigo("SecundarioLinea-LoadSecundarioLinea-Hashtable-1");
                return false;
            }
        }
        //----------------------------------
        //	METODOS PRIVADOS AUXILIARES
        //----------------------------------
        /// <summary>
        /// ConsultaBD
        /// 
        /// Metodo que devuelve el conjunto de datos de la tabla secundario_linea
        /// que obedecen al patron de busqueda efectuado con el parametro
        /// 
        /// </summary>
        /// <param name="id"> Codigo del identificador primario del secundario linea </param>
        /// <returns> ArrayList con los datos del secundario linea dado </returns>
        private ArrayList ConsultaBD(int? id)
        {
            Seleccionar();
            database.SetWhere("id = " + id);
            ArrayList lista = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return lista;
        }

        private ArrayList ConsultaBD(string nombre)
        {
            Seleccionar();
            database.SetWhere("nombre = '" + EscaparTexto(nombre) + "'");
            ArrayList lista = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return lista;
        }

        /// <summary>
        /// The SELECT and FROM parts are shared by both ConsultaBD overloads. EscribirAtributos
        /// reads these columns by name, so a column renamed here must also be renamed there.
        /// </summary>
        private void Seleccionar()
        {
            //we must asure that the order of elements change too  when you change the order
            //of elements in  this in this selec
            string campos = "id, nombre, orden_linea, " +
                            "id_elemento_secundario, id_linea_hidraulica, id_material_elemento_red ";

            database.SetSelect(campos);
            database.SetFrom("secundario_linea");
        }

        //----------------------------------
        //	LIMPIAR EL SECUNDARIOLINEA
        //----------------------------------
        /// <summary>
        /// Limpiar el objeto dejandolo todo nulo
        /// </summary>
        public void CleanSecundarioLinea()
        {
            //clear the atributes
            A_Nombre = "";
            // The line id is left as it was. Only the attributes listed here are reset.
            A_Id = null;
            A_OrdenLinea = null;

            A_obj_MaterialElementoRed.CleanMaterialElementoRed();
            A_obj_ElementoSecundario.CleanElementoSecundario();

            err.Clean();
        }
        //----------------------------------
        //	GESTION DE CARGA DE BASE DE DATOS
        //----------------------------------
        /// <summary>
        /// SeleccionarFila
        /// 
        /// Metodo que marca una determinada fila de consulta
        /// Solo es valida si la lista de filas es de 1
        /// 
        /// </summary>
        /// <param name="lista_query"> Lista de la consulta</param>
        /// <returns> true si son correctas y false en caso contrario</returns>
        private bool SeleccionarFila(ArrayList lista_query)
        {
            // Any exception raised while reading the row, such as a bad number, becomes a plain
            // false return.
            try
            {
                //Comprobamos que ha recuperado una fila de la bd
                if (lista_query.Count == filas_seleccionadas)
                {
                    //Recuperamos de la posicion 0 una hashtable con los valores
                    Hashtable hash_valores = Utilidades.LeerArray(lista_query);
                    // escribir los atributos
                    if (EscribirAtributos(hash_valores))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// id, nombre and orden_linea must be present and numeric, or int.Parse throws. An empty
        /// foreign key leaves the matching sub-object cleared, or, for the line, leaves the
        /// previous value in place.
        /// </summary>
        private bool EscribirAtributos(Hashtable hash_valores)
        {
            // inicializar a nulos la clave ajena que posiblemente no contenga valor
            int? idMaterialElementoRed = null;
            int? idElementoSecundario = null;
            ///Debemos comprobar que los atributos que dependen de otras tablas no seam nulos.
            //Lo digo por los atributos: id_material_elemento_red y id_elemento_secundario y id_linea_hidraulica
            A_Id = int.Parse(hash_valores["id"].ToString());
            A_Nombre = hash_valores["nombre"].ToString();
            A_OrdenLinea = int.Parse(hash_valores["orden_linea"].ToString());

            if (hash_valores["id_elemento_secundario"].ToString().Length > 0)
            {
                idElementoSecundario = int.Parse(hash_valores["id_elemento_secundario"].ToString());
                // The result of the sub-load is ignored, so an unknown catalogue id still makes
                // this method return true.
                A_obj_ElementoSecundario.LoadElementoSecundario(idElementoSecundario);
            }
            if (hash_valores["id_linea_hidraulica"].ToString().Length > 0)
            {
                A_idLineaHidraulica = int.Parse(hash_valores["id_linea_hidraulica"].ToString());
            }

            if (hash_valores["id_material_elemento_red"].ToString().Length > 0)
            {
                idMaterialElementoRed = int.Parse(hash_valores["id_material_elemento_red"].ToString());
                A_obj_MaterialElementoRed.LoadMaterialElementoRed(idMaterialElementoRed);
            }

            return true;
        }

        //----------------------------------
        //	GESTION DE BORRADOS
        //----------------------------------
        /// <summary>
        /// DeleteSecundarioLinea
        /// 
        /// Metodo que borra un Secundario del sistema una vez comprobado que
        /// existe en la base de datos
        /// 
        /// </summary>
        /// <returns> bool true si el secundario linea ha sido borrado e false en caso contrario</returns>
        public bool DeleteSecundarioLinea()
        {
           
            _logger.Info("Entro en DeleteSecundarioLinea");

            // recuperar los datos a borrar
            if (ExisteSecundarioLinea(A_Id))
            {
                _logger.Debug("Existe SecundarioLinea " + A_Id);
                // Recuperar Informacion del Secundario linea
                ArrayList lista = ConsultaBD(A_Id);

                _logger.Debug("Antes de Borrar Secundario Linea");
                // Hacer borrado del SecundarioLinea
                database.SetDelete("secundario_linea");
                database.SetWhere("id = " + A_Id);

                if (database.EjecutaDelete() == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    _logger.Debug("Error al borrar Secundario Linea -1");
                    err.SetCodigo("SecundarioLinea-DeleteSecundarioLinea-1");
                    return false;
                }
                else
                {
                    // After a successful delete the instance is cleared, so its id no longer
                    // points to the removed row.
                    CleanSecundarioLinea();
                    _logger.Debug("Borrado correctamente Secundario Linea");
                    return true;
                }
            }
            else
            {
                _logger.Debug("Error al borrar Secundario Linea -3");
                err.SetCodigo("SecundarioLinea-DeleteSecundarioLinea-3");
                return false;
            }
        }

        // listar los secundarios de una determinada linea hidraulica
        // id : id de la linea hidraulica
        public ArrayList ListaSecundariosDeUnaLinea(int? id)
        {
            // Joins each element with its type so the list carries the tipo and descripcion
            // columns. Rows whose element type is empty do not match the join.
            string campos = "secundario_linea.id, secundario_linea.id_linea_hidraulica, secundario_linea.nombre,";
            campos += "secundario_linea.id_material_elemento_red, secundario_linea.orden_linea, elemento_secundario.tipo,";
            campos += "elemento_secundario.descripcion";

            database.SetSelect(campos);
            database.SetFrom("secundario_linea, elemento_secundario");

            if (id != null)
            {
                database.SetWhere("secundario_linea.id_elemento_secundario = elemento_secundario.id and id_linea_hidraulica =" + id);
            }
            else
            {
                database.SetWhere("secundario_linea.id_elemento_secundario = elemento_secundario.id");
            }

            ArrayList lista = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());

            return lista;

        }

        //Estos métodos son los necesarios para la serialización.
            #region Serialización
        protected SecundarioLinea(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
        }

        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            // Only these keys are written, and the sub-objects and err are stored as objects.
            // Those objects must be serializable for this to succeed.
            info.AddValue("Id", A_Id);
            info.AddValue("Nombre", A_Nombre);
            info.AddValue("OrdenLinea", A_OrdenLinea);
            info.AddValue("ElementoSecundario", A_obj_ElementoSecundario);
            info.AddValue("LineaHidraulica", A_idLineaHidraulica);
            info.AddValue("MaterialElementoRed", A_obj_MaterialElementoRed);
            info.AddValue("Error", err);
        }

        #endregion
    }
}
