/*
 * A remotable facade over one LineaAltaPresion object. Each public method carries a SOAP action in
 * the uri:LineaAltaPresionManager namespace and passes its arguments straight to the method of the
 * same name on that object. Because the class extends MarshalByRefObject, remote callers reach the
 * manager by reference, so all calls made through one manager act on the same line object. Numeric
 * getters send their results through Utilidades.NuloToString and return strings, while text,
 * object and array getters return the inner values unchanged. The methods cover the line's
 * attributes, database storage and parent/child links between lines.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:LineaAltaPresionManager")] 
	public partial class LineaAltaPresionManager : System.MarshalByRefObject
	{
		/// <summary>
		/// The single wrapped line. It is created in the constructor and never reassigned in this
		/// class, so every method of a manager works on the same object for the manager's whole
		/// lifetime.
		/// </summary>
		private LineaAltaPresion linea;
        public LineaAltaPresionManager()
        {
            // Creating the line here means no method of this class can reach a null field,
            // whichever method a remote caller invokes first.
            linea = new LineaAltaPresion();
        }
        #region LineaHidraulica
        /// <summary>
        /// Returns the inner line's Error object as it is, with no conversion to a string.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/GetError")]
        public Error GetError()
        {
            return linea.GetError();
        }
        #endregion

        #region LineaAltaPresion

        #region GET

        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/GetPresionNominal")]
        public string GetPresionNominal()
        {
            // The nullable numeric result is turned into a string for the SOAP reply by
            // Utilidades.NuloToString. How a missing value is written out is decided there, not
            // here.
            return Utilidades.NuloToString(linea.GetPresionNominal());
        }

        #endregion GET

        #region SET

        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/SetPresionNominal")]
        public bool SetPresionNominal(double? p_PresionNominal)
        {
            // The manager adds no checks of its own, so a null pressure reaches the inner setter.
            // The bool it returns is passed back unchanged.
            return linea.SetPresionNominal(p_PresionNominal);
        }



        #endregion SET

        #endregion LineaAltaPresion

        #region LineaHidraulica

        #region GET
        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/SetId")]
        public bool SetId(int? id)
        {
            return linea.SetId(id);
        }
        /// <summary>
        /// Converted the same way as the other numeric getters, so the caller receives the id as
        /// text rather than as an int?.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/GetId")]
        public string GetId()
        {
            return Utilidades.NuloToString(linea.GetId());
        }

        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/SetDescripcion")]
        public bool SetDescripcion(string p_Descripcion)
        {
            return linea.SetDescripcion(p_Descripcion);
        }
        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/GetDescripcion")]
        public string GetDescripcion()
        {
            // Text getters skip NuloToString and return the inner string directly.
            return linea.GetDescripcion();
        }

        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/SetNombre")]
        public bool SetNombre(string p_Nombre)
        {
            return linea.SetNombre(p_Nombre);
        }
        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/GetNombre")]
        public string GetNombre()
        {
            return linea.GetNombre();
        }

        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/SetTipoLinea")]
        public bool SetTipoLinea(string p_TipoLinea)
        {
            return linea.SetTipoLinea(p_TipoLinea);
        }
        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/GetTipoLinea")]
        public string GetTipoLinea()
        {
            return linea.GetTipoLinea();
        }

        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/SetLongitud")]
        public bool SetLongitud(int? p_Longitud)
        {
            // Length is taken as an int?, while capacity and diameter below are double?.
            return linea.SetLongitud(p_Longitud);
        }

        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/GetLongitud")]
        public string GetLongitud()
        {
            return Utilidades.NuloToString(linea.GetLongitud());
        }

        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/SetPosXNodo")]
        public bool SetPosXNodo(int? p_posx)
        {
            return linea.SetPosXNodo(p_posx);
        }

        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/GetPosXNodo")]
        public string GetPosXNodo()
        {
            return Utilidades.NuloToString(linea.GetPosXNodo());
        }

        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/SetPosYNodo")]
        public bool SetPosYNodo(int? p_posy)
        {
            return linea.SetPosYNodo(p_posy);
        }

        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/GetPosYNodo")]
        public string GetPosYNodo()
        {
            return Utilidades.NuloToString(linea.GetPosYNodo());
        }

        /// <summary>
        /// The material is set by a numeric int? value, but the getter below returns the whole
        /// MaterialElementoRed object built by the inner line.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/SetMaterialElementoRed")]
        public bool SetMaterialElementoRed(int? p_material)
        {
            return linea.SetMaterialElementoRed(p_material);
        }

        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/GetMaterialElementoRed")]
        public MaterialElementoRed GetMaterialElementoRed()
        {
            return linea.GetMaterialElementoRed();
        }
        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/SetUnidadGestion")]
        public bool SetUnidadGestion(int? p_UnidadGestion)
        {
            return linea.SetUnidadGestion(p_UnidadGestion);
        }



        #endregion GET

        #region SET
        #endregion SET

        #endregion LineaHidraulica

        #region LineaTuberia

        #region GET

        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/GetCapacidad")]
        public string GetCapacidad()
        {
            // Capacity follows the same nullable-to-string conversion as the other numeric
            // getters.
            return Utilidades.NuloToString(linea.GetCapacidad());
        }




        #endregion GET

        #region SET
        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/SetCapacidad")]
        public bool SetCapacidad(double? p_Capacidad)
        {
            return linea.SetCapacidad(p_Capacidad);
        }
        #endregion SET
        #endregion LineaTuberia


        #region Tuberia
        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/GetDiametro")]
        public string GetDiametro()
        {
            // Diameter is returned as text through NuloToString, like the other numeric getters.
            return Utilidades.NuloToString(linea.GetDiametro());
        }

        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/SetDiametro")]
        public bool SetDiametro(double? p_diametro)
        {
            return linea.SetDiametro(p_diametro);
        }
        #endregion Tuberia

        #region BBDD
        /// <summary>
        /// Takes no arguments, so it works from whatever values earlier setter calls left on the
        /// shared line object and returns the inner result.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/SaveLineaAltaPresion")]
        public bool SaveLineaAltaPresion()
        {
            return linea.SaveLineaAltaPresion();
        }

        /// <summary>
        /// The id to load is passed in directly rather than read from an earlier SetId call.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/LoadLineaAltaPresion")]
        public bool LoadLineaAltaPresion(int? p_id)
        {
            return linea.LoadLineaAltaPresion(p_id);
        }

        /// <summary>
        /// Like the save, this takes no id and acts on the current line object.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/DeleteLineaAltaPresion")]
        public bool DeleteLineaAltaPresion()
        {
            return linea.DeleteLineaAltaPresion();
        }
        #endregion BBDD

        #region EstructuraArbol
        /// <summary>
        /// The parent/child methods identify the other line by its nullable id and return the inner
        /// bool result unchanged.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/DeletePadre")]
        public bool DeletePadre(int? id_papa)
        {
            return linea.DeletePadre(id_papa);
        }

        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/DeleteHijo")]
        public bool DeleteHijo(int? id_hijo)
        {
            return linea.DeleteHijo(id_hijo);
        }

        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/SetPadre")]
        public bool SetPadre(int? id_papa)
        {
            return linea.SetPadre(id_papa);
        }

        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/SetHijo")]
        public bool SetHijo(int? id_hijo)
        {
            return linea.SetHijo(id_hijo);
        }

        /// <summary>
        /// Arrays of LineaHidraulica are passed back exactly as the inner line builds them.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/GetPadres")]
        public LineaHidraulica[] GetPadres()
        {
            return linea.GetPadres();
        }
        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/GetCaminoRaiz")]
        public LineaHidraulica[] GetCaminoRaiz()
        {
            return linea.GetCaminoRaiz();
        }
        /// <summary>
        /// Unlike the array-returning tree methods, this returns a single LineaHidraulica.
        /// </summary>
        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/GetMyNodoRaiz")]
        public LineaHidraulica GetMyNodoRaiz()
        {
            return linea.GetMyNodoRaiz();
        }
        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/GetHijos")]
        public LineaHidraulica[] GetHijos()
        {
            return linea.GetHijos();
        }
        [SoapMethod(SoapAction = "uri:LineaAltaPresionManager/GetRaices")]
        public LineaHidraulica[] GetRaices()
        {
            return linea.GetRaices();
        }

      

        #endregion EstructuraArbol

    }

}
