/*
 * Exposes one LineaToma object to remote clients over .NET Remoting with SOAP formatting. Each
 * public method forwards to the object held in the linea field and returns its result unchanged,
 * except the Id, Longitud, PosXNodo and PosYNodo getters, which return text produced by
 * Utilidades.NuloToString. Because the class derives from MarshalByRefObject, a remote caller
 * holds a proxy, and its calls run against the same server-side instance, so values set in one
 * call stay in linea for the next. A client sets values through the Set methods and then calls
 * SaveLineaToma on that same instance, or loads, deletes and reads related lines through it.
 */
using System;
using System.Data.OleDb;

using QUAVALIO;

namespace QUAVALIO
{
	 [System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:LineaTomaManager")]
	public partial class LineaTomaManager:System.MarshalByRefObject
	{            
		/// <summary>
		/// The wrapped object that holds this manager's state; every exposed method reads or
		/// changes it, so its values persist across calls made through the same proxy.
		/// </summary>
		private LineaToma linea;
            /// <summary>
            /// Creates a fresh LineaToma for each manager, so each manager starts with its own
            /// object; editing an existing record on a new instance goes through LoadLineaToma.
            /// </summary>
            public LineaTomaManager()
	      {
		    linea=new LineaToma();
	      }
	      
		/// <summary>
		/// SoapMethod sets the SOAPAction value for this call; every method here uses
		/// uri:LineaTomaManager/ followed by its own name, matching the XmlNamespace given on the
		/// class.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/GetError")]
		public Error GetError()
	      {
		  	return this.linea.GetError();
	      }
		
		/// <summary>
		/// The nullable id lets callers pass no value; the bool returned is whatever
		/// LineaToma.SetId reports, and no check is added here.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/SetId")]
	      public bool  SetId(Nullable<int>  id)
	      {
				 return this.linea.SetId(id);
	      }
		
		/// <summary>
		/// Returns the id as text rather than int?, so the SOAP reply carries a string; the
		/// conversion, including the null case, is left to Utilidades.NuloToString.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/GetId")]
	      public string  GetId()
	      {
				return Utilidades.NuloToString(this.linea.GetId());
	      }	
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/SetDescripcion")]
	      public bool SetDescripcion(string p_Descripcion)
	      {
				return this.linea.SetDescripcion(p_Descripcion);
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/GetDescripcion")]
	      public string  GetDescripcion()
	      {
				return this.linea.GetDescripcion();
	      }	
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/SetNombre")]
	      public bool  SetNombre(string p_Nombre)
	      {
		      	return this.linea.SetNombre(p_Nombre);
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/GetNombre")]
	      public string  GetNombre()
	      {
				return this.linea.GetNombre();
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/SetTipoLinea")]
	      public bool SetTipoLinea(string p_TipoLinea)
	      {
				return this.linea.SetTipoLinea(p_TipoLinea);
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/GetTipoLinea")]
	      public string  GetTipoLinea()
	      {
				return (this.linea.GetTipoLinea());
	      }
		
		/// <summary>
		/// Follows the same int? in, string out pattern as SetId and GetId, shared with the
		/// PosXNodo and PosYNodo pairs below.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/SetLongitud")]
	      public bool  SetLongitud(Nullable<int>  p_Longitud)
	      {
				return this.linea.SetLongitud(p_Longitud);
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/GetLongitud")]
	      public string GetLongitud()
	      {
				return Utilidades.NuloToString(this.linea.GetLongitud());
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/SetPosXNodo")]
	      public bool  SetPosXNodo(Nullable<int>  p_posx)
	      {
				return this.linea.SetPosXNodo(p_posx);
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/GetPosXNodo")]
	      public string  GetPosXNodo()
	      {
				return Utilidades.NuloToString(this.linea.GetPosXNodo());
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/SetPosYNodo")]
	      public bool  SetPosYNodo(Nullable<int>  p_posy)
	      {
				return this.linea.SetPosYNodo(p_posy);
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/GetPosYNodo")]
	      public string  GetPosYNodo()
	      {
				return Utilidades.NuloToString(this.linea.GetPosYNodo());
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/GetElementoRed")]
	      public ElementoRed GetElementoRed()
	      {
		      	return this.linea.GetElementoRed();
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/SetMaterialElementoRed")]
	      public bool SetMaterialElementoRed(Nullable<int> p_material)
	      {
				return this.linea.SetMaterialElementoRed(p_material);
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/GetMaterialElementoRed")]
	      public MaterialElementoRed GetMaterialElementoRed()
	      {
				return this.linea.GetMaterialElementoRed();
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/SetUnidadGestion")]
		 public bool SetUnidadGestion(Nullable<int> p_UnidadGestion)
	      {
		      	return this.linea.SetUnidadGestion(p_UnidadGestion);

	      }

		 /// <summary>
		 /// Unlike the other numeric getters, this one returns int? directly instead of a string,
		 /// so callers must handle a null value themselves.
		 /// </summary>
		 [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/GetUnidadGestion")]
		 public int? GetUnidadGestion()
	      {
				return this.linea.GetUnidadGestion();
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/GetClaveTomaAgricola")]
	        public string GetClaveTomaAgricola()
	      {
				return this.linea.GetClaveTomaAgricola();
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/SetClaveTomaAgricola")]
	      public bool SetClaveTomaAgricola(string p_ClaveTomaAgricola)
	      {
		  		return(this.linea.SetClaveTomaAgricola(p_ClaveTomaAgricola));
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/GetClaveTomaIndustrial")]
		public string GetClaveTomaIndustrial()
	      {
		  		return(this.linea.GetClaveTomaIndustrial());
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/SetClaveTomaIndustrial")]
	      public bool SetClaveTomaIndustrial(string p_ClaveTomaIndustrial)
	      {
		  		return(this.linea.SetClaveTomaIndustrial(p_ClaveTomaIndustrial));
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/SetDenominacion")]
		 public bool SetDenominacion(string p_Denominacion)
	      {
		      	return this.linea.SetDenominacion(p_Denominacion);

	      }

		 [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/GetDenominacion")]
		 public string GetDenominacion()
	      {
				return this.linea.GetDenominacion();
	      }

		 /// <summary>
		 /// Persists whatever the Set calls stored in linea; it must be called on the same manager
		 /// instance that received those calls, since the values live only in that object.
		 /// </summary>
		 [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/SaveLineaToma")]
	      public bool  SaveLineaToma()
	      {
				return this.linea.SaveLineaToma();
	      }
		
		/// <summary>
		/// Takes the id as an argument instead of using the one passed to SetId; the bool comes
		/// straight from LineaToma.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/LoadLineaToma")]
	      public bool  LoadLineaToma(Nullable<int> p_id)
	      {
				return this.linea.LoadLineaToma(p_id);
	      }			
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/DeleteLineaToma")]
	      public bool DeleteLineaToma()
	      {
				return this.linea.DeleteLineaToma();
	      }
		
		/// <summary>
		/// The Padre and Hijo methods pass a related line's id to LineaToma, which handles the
		/// link; nothing here checks that the id exists or differs from this line's own id.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/DeletePadre")]
	      public bool DeletePadre(Nullable<int> id_papa)
	      {
			return this.linea.DeletePadre(id_papa);
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/DeleteHijo")]
	      public bool DeleteHijo(Nullable<int> id_hijo)
	      {
				return this.linea.DeleteHijo(id_hijo);
	      }

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/SetPadre")]
	      public bool SetPadre(Nullable<int> id_papa)
	      {
			return this.linea.SetPadre(id_papa);
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/SetHijo")]
	      public bool SetHijo(Nullable<int> id_hijo)
	      {
				return this.linea.SetHijo(id_hijo);
	      }

		/// <summary>
		/// GetPadres, GetCaminoRaiz, GetHijos and GetRaices forward the LineaHidraulica arrays
		/// built by LineaToma unchanged; this class adds no filtering or ordering.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/GetPadres")]
	      public LineaHidraulica[] GetPadres()
	      {
				return this.linea.GetPadres();
	      }
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/GetCaminoRaiz")]
	      public LineaHidraulica[]  GetCaminoRaiz()
	      {
				return this.linea.GetCaminoRaiz();
	      }
		
		/// <summary>
		/// Returns a single LineaHidraulica rather than an array, taken straight from
		/// LineaToma.GetMyNodoRaiz.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/GetMyNodoRaiz")]
	      public LineaHidraulica GetMyNodoRaiz()
	      {
				return this.linea.GetMyNodoRaiz();
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/GetHijos")]
	      public LineaHidraulica[]  GetHijos()
	      {
				return this.linea.GetHijos();
	      }
		
		/// <summary>
		/// Like every method here, it has no try/catch, so an exception thrown inside LineaToma
		/// reaches the remote caller through the remoting channel.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaTomaManager/GetRaices")]
	      public LineaHidraulica[]  GetRaices()
	      {
				return this.linea.GetRaices();
	      }
	}//fin de LineaTomaManager.
}
