using System;
using log4net;

namespace QUAVALIO
{
    public class ConstructorLista
    {

        private AccesoDB db;
        public Error GetError()
        {
            return err;
        }
        private Error err = new Error();
        private System.Collections.ArrayList A_lista_query = new System.Collections.ArrayList();
        private System.String A_cadenaSelect = "";
        private System.String A_cadenaWhere = "";

        private System.String A_nombreClase = "";
        private System.String A_nombreMetodo = "";
        private System.String A_nombreLibreria = "";

        private System.Type[] A_tipoParametro = null;
        private static readonly ILog _logger = LogManager.GetLogger("ConstructorLista");

        /// <summary>
        /// Constructor de la clase ConstructorLista. 
        /// Establece los valores por defecto.
        /// </summary>
        public ConstructorLista()
        {
            // Queries go to the default database until ConexionBD chooses another one.
            Configuracion parametros = Configuracion.Instance;
            db = parametros.conexion();
            // Every row method called by GetLista must accept this single Hashtable parameter,
            // which carries one row.
            A_tipoParametro = new System.Type[1];
            A_tipoParametro[0] = typeof(System.Collections.Hashtable);
        }

        public System.Collections.ArrayList GetArrayListQuery()
        {
            return A_lista_query;
        }

        /// <summary>
        /// Método que permite realizar una conexion a la base de datos indicada,
        /// instanciando la clase ConstructorBD.
        ///     REQUIERE un paramebro de entrada 
        ///          (en caso que se quiera conectar y recuperar información de una base de datos
        ///          diferente a la que nos conectamos por defecto)
        /// </summary>
		/// <param name="baseDatos">Indica a qué base de datos, de las posibles, se quiere conectar</param>

        public void ConexionBD(System.String baseDatos)
        {
            Configuracion parametros = Configuracion.Instance;
            // This replaces the connection object, and select, from, where, group, order and
            // having are kept on that object. Call it before the other setters, or their values
            // stay on the old connection.
            db = parametros.conexion(baseDatos);
        }

        /// <summary>
        /// Método que devuelve un Array con elementos
        /// a partir del nombre de la clase que debe instanciarse.
        /// </summary>
        /// <returns>Devuelve un objeto con todos las instancias
        /// de la clase recuperadas con las consultas a la base de datos.</returns>
        public System.Object[] GetLista()
        {

            _logger.Info("Constructor Lista Entro en Get Lista");


            // The plugin folder sits beside the folder holding this assembly. For
            // "C:\app\bin\X.dll" the last backslash ends "bin" and the one before it ends "app",
            // so the path becomes "C:\app\Librerias\".
            string ruta = System.Reflection.Assembly.GetExecutingAssembly().Location;

            int posicion = ruta.LastIndexOf(System.IO.Path.DirectorySeparatorChar);

            int position2 = ruta.LastIndexOf(System.IO.Path.DirectorySeparatorChar, posicion - 1);

            string rutaRaiz = ruta.Substring(0, position2);

            System.String nombreProcedencia;

            nombreProcedencia = rutaRaiz + @"\Librerias\" ;

            
            _logger.Info("Constructor Lista Antes Cargar Assembly");

            // SetLibreria must be called first, because the file name is appended straight onto
            // the plugin folder path.
            System.Reflection.Assembly elAssembly = System.Reflection.Assembly.LoadFrom(nombreProcedencia + A_nombreLibreria); // instancio el assembly

            _logger.Info("Constructor Lista asignando el tipo");

            // The class named in SetClase is looked up only inside the QUAVALIO namespace of the
            // loaded library.
            System.Type elTipo = elAssembly.GetType("QUAVALIO." + A_nombreClase);  // me da el tipo

            _logger.Info("Constructor Lista preparando el metodo a llamar");

            // The method must be public, non-static and take exactly one Hashtable, the signature
            // fixed in the constructor. Anything it returns is discarded.
            System.Reflection.MethodInfo elMetodo = elTipo.GetMethod(A_nombreMetodo, 
                    System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, 
                    null, 
                    System.Reflection.CallingConventions.Any, 
                    A_tipoParametro, 
                    null
                );   // obtengo el metodo

            System.Object instancia;

            // One argument array is reused for every row. Each call gets the current row because
            // the slot is overwritten before Invoke.
            System.Object[] parametros = new System.Object[1];

            _logger.Info("Constructor Lista recorriendo los datos recuperados");

            System.Collections.IEnumerator myEnumerator = A_lista_query.GetEnumerator();


            // The result array has one slot per row returned by the last EjecutaSelect, so with no
            // query run or no rows it comes back empty.
            System.Object[] lista_resultados = new System.Object[A_lista_query.Count];
            int i = 0;
            while (myEnumerator.MoveNext())
            {
                // A failing row is logged and skipped. Its slot stays null, and the index still
                // advances so later objects keep the position of their row.
                try
                {
                   
                    _logger.Info("Constructor Lista Entro en el bucle de recorrer los datos");
                    parametros[0] = (System.Collections.Hashtable)myEnumerator.Current;
                    _logger.Info("Constructor Lista lista_parametro " + parametros[0].ToString());

                    _logger.Info("Constructor Lista Creo instancia del metodo");
                    // A new object is built for every row. Passing true lets a non-public
                    // parameterless constructor be used.
                    instancia = System.Activator.CreateInstance(elTipo, true);

                    _logger.Info("Constructor Lista llamo al metodo");
                    elMetodo.Invoke(instancia, parametros);

                    _logger.Info("Constructor Lista Alamceno resultados");
                      // The object is stored only after its method has run without throwing.
                      lista_resultados[i] = instancia;
                }
                catch (Exception e)
                {
                    _logger.Error("Error al recuperar lista ", e);
                }
                i++;
            }

            _logger.Info("Constructor Lista Devuelvo los resultados");


            return lista_resultados;

        }

        /// <summary>
        /// Método que realiza la construcción de la cadena de texto
        /// que se inclurá dentro de la consulta a la base de datos.
        /// </summary>
        /// <param name="cadenaSelect">Conjunto de campos de la tabla para realizar la selección de los mismos</param>
        /// <returns>True si se mete dentro de una estructura de datos con éxito, false de lo contrario</returns>
        public System.Boolean SetSelect(System.String cadenaSelect)
        {
            try
            {
                // The selection is remembered here only if the connection accepted it, and false
                // means it did not.
                db.SetSelect(cadenaSelect);
                A_cadenaSelect = cadenaSelect;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Método que realiza la construcción de la cadena de texto
        /// que se inclurá dentro de la consulta a la base de datos.
        /// </summary>
        /// <param name="cadenaFrom">Inicializada en constructor ConstructorBD
        /// con el valor de la variable Base de datos</param>
        /// <param name="cadenaJoin">Posibles valores de la Join;
        /// Left, Right, Cross, Natural y full (para mysql no está implementada)</param>
		/// <param name="cadenaCampo">Nombre del campo para realizar la conexión</param>
        /// <returns>True si se mete dentro de una estructura de datos con éxito, false de lo contrario</returns>
        public System.Boolean SetFrom(System.String cadenaFrom, System.String cadenaJoin, System.String cadenaCampo)
        {
            try
            {
                // Any exception from the connection turns into false, so callers must check the
                // result.
                db.SetFrom(cadenaFrom, cadenaJoin, cadenaCampo);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public System.Boolean SetFrom(System.String cadenaFrom)
        {
            try
            {
                db.SetFrom(cadenaFrom);
                return true;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Método que realiza la construcción de la cadena de texto
        /// que se inclurá dentro de la consulta a la base de datos.
        /// </summary>
        /// <param name="cadenaWhere">Es la posible condición en caso que la queramos incluir</param>
        /// <returns>True si se mete dentro de una estructura de datos con éxito, false de lo contrario</returns>
        public System.Boolean SetWhere(System.String cadenaWhere)
        {
            try
            {
                // GetWhere returns only the last condition the connection accepted, because a
                // rejected one never reaches the field.
                db.SetWhere(cadenaWhere);
                A_cadenaWhere = cadenaWhere;
                   return true;
            }
            catch
            {
                return false;
            }
        }

        public System.String GetWhere()
        {
            return A_cadenaWhere;
        }

        /// <summary>
        /// Método que se ocupa de realizar la query a la base de datos.
        /// Realiza el Select con las distintas instrucciones que se han ido 
        /// recibiendo con anterioridad.
        /// </summary>
        /// <returns>True si se ha podido realizar la query correctamente, false si no.</returns>
        public System.Boolean EjecutaSelect()
        {
            try
            {
                _logger.Debug("Entro en Ejecuta Select de constructor lista");
                // The previous result list is replaced, not extended, so GetLista uses only the
                // rows of the most recent query.
                A_lista_query = db.EjecutaSelect();
                // Errors the connection reported are added to this object's error list, which
                // keeps growing across runs. The method still returns true when the connection
                // reported errors. False means only that an exception was thrown.
                err.AddListaErrores(db.GetError().GetLista());
                   return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Método que recibe un dato para incluirlo en la variable miembro.
        /// El dato recibido se inclurá en el campo correspondiente de la query a realizar
        /// con el constructor de la query.
        /// </summary>
        /// <param name="nombreClase">Es el nombre de la clase que añadiremos a la cadena de la consulta</param>
        /// <returns>True si se incluye correctamente en el campo de la variable miembro.</returns>
        public System.Boolean SetClase(System.String nombreClase)
        {
            // Nothing is checked here. A wrong name shows up only when GetLista runs.
            A_nombreClase = nombreClase;

                return true;
        }

        /// <summary>
        /// Método que recibe un dato para incluirlo en la variable miembro.
        /// El dato recibido se inclurá en el campo correspondiente de la query a realizar
        /// con el constructor de la query.
        /// </summary>
        /// <param name="nombreMetodo">Es el nombre de la metodo que añadiremos a la cadena de la consulta</param>
        /// <returns>True si se incluye correctamente en el campo de la variable miembro.</returns>
        public System.Boolean SetMetodo(System.String nombreMetodo)
        {
            A_nombreMetodo = nombreMetodo;
                 return true;
        }

        /// <summary>
        /// Método que recibe un dato para incluirlo en la variable miembro.
        /// El dato recibido se inclurá en el campo correspondiente de la query a realizar
        /// con el constructor de la query.
        /// </summary>
        /// <param name="nombreLibreria">Es el nombre de la libreria que añadiremos a la cadena de la consulta</param>
        /// <returns>True si se incluye correctamente en el campo de la variable miembro.</returns>
        public System.Boolean SetLibreria(System.String nombreLibreria)
        {
            A_nombreLibreria = nombreLibreria;
           return true;
        }

        /// <summary>
        /// Método que recibe un dato para formar la parte correspondiente de la query.
        /// </summary>
        /// <param name="group">Campo para indicar que campo es por el que queremos agrupar. 
        /// Si no se le dice nada agruparála query por la primaryKey de la tabla</param>
        /// <returns>No retorna dato</returns>
        public void SetGroupBy(System.String group)
        {
            // Unlike the other setters, this one lets exceptions from the connection reach the
            // caller.
            db.SetGroupBy(group);
        }

        /// <summary>
        /// Método que recibe un dato para formar la parte correspondiente de la query.
        /// </summary>
        /// <param name="order">Campo para indicar que campo es por el que queremos ordenar</param>
        /// <returns>No retorna dato</returns>
       public void SetOrderBy(System.String order)
        {
            db.SetOrderBy(order);
        }
       
        /// <summary>
        /// Método que recibe un dato para formar la parte correspondiente de la query.
        /// </summary>
        /// <param name="having">Hace una selección sobre la salida del group by de acuerdo con la condición.</param>
        /// <returns>No retorna dato</returns>
       public void SetHaving(System.String having)
       {
           db.SetHaving(having);
       }
    }
}
