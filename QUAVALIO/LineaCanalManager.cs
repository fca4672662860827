using System;
using System.Runtime.Remoting.Metadata;
using System.Xml.Serialization;

namespace QUAVALIO
{
    [System.Runtime.Remoting.Metadata.SoapType(XmlNamespace = "uri:LineaCanalManager")]
    public partial class LineaCanalManager : MarshalByRefObject
    {
		private LineaCanal linea;

        /// <summary>
        /// The class derives from MarshalByRefObject, so remote clients hold a proxy and every call
        /// runs on this server-side instance. Values set in one call are still there in the next
        /// call made through the same proxy.
        /// </summary>
        public LineaCanalManager()
            : base()
        {
            // Each manager owns exactly one segment object for its whole life, so every later call
            // reads or changes that same segment. A client must load a segment, or set its fields,
            // before reading or saving it.
            linea = new LineaCanal();
        }

        #region Métodos de las clases padres.
        /// <summary>
        /// Función GetError()
        /// Descripción: Devuelve el error.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/GetError")]
        public Error GetError()
        {
            // The returned Error describes the last failure recorded by the segment, so check it
            // after any setter or database call that returns false.
            return linea.GetError();
        }

        /// <summary>
        /// función SetID
        /// Asigna señal identificativa Id al nodo dentro de la red.
        /// </summary>
        /// <param name="id">entero que será el Id del nodo dentro de la red</param>
        /// <returns>devuelve si se ha asignado correctamente</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/SetId")]
        public bool SetId(int? id)
        {
            return linea.SetId(id);
        }

        /// <summary>
        /// función GetID
        /// Devuelve el Id del nueod dentro de la red.
        /// </summary>
        /// <returns>Devuelve el id del nodo</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/GetId")]
        public string GetId()
        {
            // The id is returned as a string, so a segment with no id can still be sent to the
            // client, which must parse the text back into a number itself.
            return Utilidades.NuloToString(linea.GetId());
        }

        /// <summary>
        /// función SetDescripcion
        /// Asigna un texto de descripcion al nodo, donde se resume o detalla características del
        /// mismo que no figuraran como sus atributos.
        /// </summary>
        /// <param name="p_Descripcion">Texto de descripción del nodo</param>
        /// <returns>Devuelve si se ha asignado correctamente</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/SetDescripcion")]
        public bool SetDescripcion(string p_Descripcion)
        {
            return linea.SetDescripcion(p_Descripcion);
        }

        /// <summary>
        /// función GetDescripcion
        /// Función que obtiene la descripción asignada al nodo
        /// </summary>
        /// <returns>devuelve una cadena de caracteres con la descripción del nodo, o null si no se ha buelto a establecer.</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/GetDescripcion")]
        public string GetDescripcion()
        {
            return linea.GetDescripcion();
        }

        /// <summary>
        /// función SetNombre
        /// Asigna un nombre al nodo, el cual será único en la red
        /// </summary>
        /// <param name="p_Nombre">Nombre del nodo</param>
        /// <returns>Dvuelve si se ha asignado correctamente</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/SetNombre")]
        public bool SetNombre(string p_Nombre)
        {
            return linea.SetNombre(p_Nombre);
        }

        /// <summary>
        /// función GetNombre
        /// Función que obtiene el nombre del nodo
        /// </summary>
        /// <returns>Devuelve una cadena de caracteres con el nombre, o null si no se ha legido previamente desde la BBDD.</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/GetNombre")]
        public string GetNombre()
        {
            return linea.GetNombre();
        }
        /// <summary>
        /// función SetTipoLinea
        /// Asigna un tipo de línea al nodo. Podrá ser de tuberia o de canal.
        /// </summary>
        /// <param name="p_TipoLinea">cadema de caracteres con el tipo de línea. Podrá ser TUBERIA o CANAL.</param>
        /// <returns>Devuelve si se ha asignado correctamente.</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/SetTipoLinea")]
        public bool SetTipoLinea(string p_TipoLinea)
        {
            // The type is passed on as given, and the segment decides which text values it
            // accepts.
            return linea.SetTipoLinea(p_TipoLinea);
        }

        /// <summary>
        /// función GetTipoLinea
        /// Función que obtiene el tipo de linea
        /// </summary>
        /// <returns>Devuelve la cadena de caracteres con el tipo de línea, o null si no se ha leido previamente desde la BBDD.</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/GetTipoLinea")]
        public string GetTipoLinea()
        {
            return linea.GetTipoLinea();
        }

        /// <summary>
        /// función SetLongitud
        /// Función que asigna una longitud al nodo.
        /// </summary>
        /// <param name="p_Longitud">Longitud de la línea medida en metros</param>
        /// <returns>Devuelve si se ha establecido correctamente</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/SetLongitud")]
        public bool SetLongitud(int? p_Longitud)
        {
            return linea.SetLongitud(p_Longitud);
        }

        /// <summary>
        /// función GetLongitud
        /// Función que devuelve la longitud del nodo 
        /// </summary>
        /// <returns>Longitud del nodo, o null si no se ha establecido previamente o leido de la BBDD</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/GetLongitud")]
        public string GetLongitud()
        {
            // Length is set as a nullable int but comes back as a string. A caller that stores 250
            // gets text back and must convert it before doing arithmetic.
            return Utilidades.NuloToString(linea.GetLongitud());
        }

        /// <summary>
        /// función SetPosXNodo
        /// Función que asigna una posición X del nodo dentro de la red    
        /// </summary>
        /// <param name="p_posx">Posición X del nodo dentro de la red</param>
        /// <returns>Devuelve si se ha establecido correctamente.</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/SetPosXNodo")]
        public bool SetPosXNodo(int? p_posx)
        {
            return linea.SetPosXNodo(p_posx);
        }

        /// <summary>
        /// función GetPosXNodo
        /// Función que devuelve la posición X del nodo
        /// </summary>
        /// <returns>Posición X del nodo, o null si no se ha establecido previamente o leido de la BBDD</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/GetPosXNodo")]
        public string GetPosXNodo()
        {
            return Utilidades.NuloToString(linea.GetPosXNodo());
        }

        /// <summary>
        /// función SetPosYNodo
        /// Función que asigna una posición Y del nodo dentro de la red    
        /// </summary>
        /// <param name="p_posy">Posición Y del nodo dentro de la red</param>
        /// <returns>Devuelve si se ha establecido correctamente.</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/SetPosYNodo")]
        public bool SetPosYNodo(int? p_posy)
        {
            return linea.SetPosYNodo(p_posy);
        }

        /// <summary>
        /// función GetPosYNodo
        /// Función que devuelve la posición Y del nodo
        /// </summary>
        /// <returns>Posición Y del nodo, o null si no se ha establecido previamente o leido de la BBDD</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/GetPosYNodo")]
        public string GetPosYNodo()
        {
            return Utilidades.NuloToString(linea.GetPosYNodo());
        }

        /// <summary>
        /// función SetMaterialElementoRed
        /// Función que asigna el material del elemento de red al nodo.
        /// </summary>
        /// <param name="p_material">Id de la base de datos del material a asignar.</param>
        /// <returns>Devuelve si se ha asignado correctamente.</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/SetMaterialElementoRed")]
        public bool SetMaterialElementoRed(int? p_material)
        {
            return linea.SetMaterialElementoRed(p_material);
        }


        /// <summary>
        /// función GetMaterialElementoRed
        /// Función que lee el material del elemento de red del nodo
        /// </summary>
        /// <returns>Devuelve la clase que manipula los materiales del elemento de red.</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/GetMaterialElementoRed")]
        public MaterialElementoRed GetMaterialElementoRed()
        {
            // The material is returned as an object, unlike the setter, which takes the material's
            // database id.
            return linea.GetMaterialElementoRed();
        }


        /// <summary>
        /// función SetUnidadGestion
        /// Función que asigna la unidad a la que pertenece el nodo a gestionar.
        ///  </summary>
        /// <param name="p_UnidadGestion">Id de la unidad a gestionar.</param>
        /// <returns>Devuelve si se ha asignado correctamente.</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/SetUnidadGestion")]
        public bool SetUnidadGestion(int? p_UnidadGestion)
        {
            return linea.SetUnidadGestion(p_UnidadGestion);
        }

        #endregion

        #region Métodos de la clase Base.

    [SoapMethod(SoapAction = "uri:LineaCanalManager/GetBase")]
    public string GetBase()
    {
        // Numeric getters in this class pass the nullable value through Utilidades.NuloToString,
        // so the remote contract always returns a string whether or not a value has been set or
        // loaded.
        return Utilidades.NuloToString(linea.GetBase());     
    }

    [SoapMethod(SoapAction = "uri:LineaCanalManager/SetBase")]
    public bool SetBase(double? p_Base)
    {
        // Numeric setters pass the nullable argument straight through, so null reaches the segment
        // unchanged, and the boolean reply is the segment's own verdict.
        return linea.SetBase(p_Base);
    }

        #endregion

        #region Métodos de la clase Capacidad.

    [SoapMethod(SoapAction = "uri:LineaCanalManager/GetCapacidad")]
    public string GetCapacidad()
    {
        return Utilidades.NuloToString(linea.GetCapacidad());
    }

    [SoapMethod(SoapAction = "uri:LineaCanalManager/SetCapacidad")]
    public bool SetCapacidad(double? p_Capacidad)
    {
        return linea.SetCapacidad(p_Capacidad);
    }

        #endregion

        #region Métodos del Calado Máximo.

    [SoapMethod(SoapAction = "uri:LineaCanalManager/SetMaxCalado")]
    public bool SetMaxCalado(double? p_MaxCalado)
    {
        return linea.SetMaxCalado(p_MaxCalado);
    }

    [SoapMethod(SoapAction = "uri:LineaCanalManager/GetMaxCalado")]
    public string GetMaxCalado()
    {
        return Utilidades.NuloToString(linea.GetMaxCalado());
    }

        #endregion

        #region Métodos de la Pendiente.

    [SoapMethod(SoapAction = "uri:LineaCanalManager/SetPendiente")]
    public bool SetPendiente(double? p_Pendiente)
    {
        return linea.SetPendiente(p_Pendiente);
    }

    [SoapMethod(SoapAction = "uri:LineaCanalManager/GetPendiente")]
    public string GetPendiente()
    {
        return Utilidades.NuloToString(linea.GetPendiente());
    }

        #endregion

        #region Métodos del Talud.
        
    [SoapMethod(SoapAction = "uri:LineaCanalManager/SetTalud")]
    public bool SetTalud(double? p_Talud)
    {
        return linea.SetTalud(p_Talud);
    }

    [SoapMethod(SoapAction = "uri:LineaCanalManager/GetTalud")]
    public string GetTalud()
    {
        return Utilidades.NuloToString(linea.GetTalud());
    }

        #endregion


        #region Acceso a la BBDD.
        /// <summary>
        /// función SaveLineaCanal
        /// Función que guarda la información del nodo en la BBDD.
        /// </summary>
        /// <returns>Devuelve si el nodo se ha guardado correctamente.</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/SaveLineaCanal")]
        public bool SaveLineaCanal()
        {
            // Saving writes whatever values this manager's segment currently holds, so all setters
            // intended for the record must be called before this one.
            return linea.SaveLineaCanal();
        }

        /// <summary>
        /// función LoadLineaCanal
        /// Función que carga los datos del nodo desde la BBDD.
        /// </summary>
        /// <param name="p_id">Id del nodo a cargar desde la BBDD.</param>
        /// <returns>Devuelve si el nodo se ha cargado correctamente.</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/LoadLineaCanal")]
        public bool LoadLineaCanal(int? p_id)
        {
            // Loading replaces the fields held by this manager's segment. Unsaved values set
            // earlier through the same proxy are subject to whatever the segment does when it
            // loads.
            return linea.LoadLineaCanal(p_id);
        }

        /// <summary>
        /// función DeleteLineaCanal
        /// Función que elemina nodo de la BBDD
        /// </summary>
        /// <returns>Devuelve si el nodo se ha borrado correctamente</returns>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/DeleteLineaCanal")]
        public bool DeleteLineaCanal()
        {
            // Deleting acts on the segment currently held, which means a prior load or a set id
            // decides which record is removed.
            return linea.DeleteLineaCanal();
        }
        /// <summary>
        /// Función DeletePadre
        /// Description: Elimina el vínculo entre dos nodos.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/DeletePadre")]
        public bool DeletePadre(int? id_papa)
        {
            // The argument is the id of the other segment, and the link removed is the one between
            // that segment and the held one.
            return linea.DeletePadre(id_papa);
        }
        /// <summary>
        /// Función DeleteHijo
        /// Description: Elimina el vínculo entre dos nodos.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/DeleteHijo")]
        public bool DeleteHijo(int? id_hijo)
        {
            return linea.DeleteHijo(id_hijo);
        }
        /// <summary>
        /// Función SetPadre
        /// Description: Establece el vínculo entre dos nodos.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/SetPadre")]
        public bool SetPadre(int? id_papa)
        {
            // The parent and child links all take the other segment's id as a nullable int and
            // leave the decision on null or unknown ids to the segment.
            return linea.SetPadre(id_papa);
        }

        /// <summary>
        /// Función SetHijo
        /// Description: Establece el vínculo entre dos nodos.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/SetHijo")]
        public bool SetHijo(int? id_hijo)
        {
            return linea.SetHijo(id_hijo);
        }


        #endregion

        #region Navegación por la red.
        /// <summary>
        /// Función GetPadres
        /// Description: Devuelve los nodos padre del nodo en cuestión.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/GetPadres")]
        public LineaHidraulica[] GetPadres()
        {
            // The navigation calls return LineaHidraulica arrays rather than canal-specific
            // objects, so related segments may be of any line type.
            return linea.GetPadres();
        }
        /// <summary>
        /// Función GetCaminoRaiz
        /// Description: Devuelve el camino hasta la raíz desde el nodo.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/GetCaminoRaiz")]
        public LineaHidraulica[] GetCaminoRaiz()
        {
            // The path is built by the segment from its stored parent links, so it reflects the
            // links as they stand at the moment of the call.
            return linea.GetCaminoRaiz();
        }
        /// <summary>
        /// Función GetMyNodoRaiz
        /// Description: Devuelve el nodo raíz del nodo en cuestión.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/GetMyNodoRaiz")]
        public LineaHidraulica GetMyNodoRaiz()
        {
            // A single root is returned here, while the other call returns an array of roots for
            // the whole space the segment belongs to.
            return linea.GetMyNodoRaiz();
        }
        /// <summary>
        /// Función GetHijos
        /// Description: Devuelve los nodos hijo del nodo en cuestión.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/GetHijos")]
        public LineaHidraulica[] GetHijos()
        {
            return linea.GetHijos();
        }

        /// <summary>
        /// Función GetRaices
        /// Description: Devuelve los nodos raíz del espacio en los que se encuentra el nodo en cuestión.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaCanalManager/GetRaices")]
        public LineaHidraulica[] GetRaices()
        {
            return linea.GetRaices();
        }
        #endregion
}
}
