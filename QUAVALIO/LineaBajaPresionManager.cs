/*
 * Exposes one LineaBajaPresion object to remote callers. Each public method forwards to the
 * matching method on the wrapped instance and returns its result. Getters for nullable numeric
 * properties pass through Utilidades.NuloToString, so those values cross the boundary as strings.
 * All calls on one manager instance share the same wrapped object. So Set calls,
 * LoadLineaBajaPresion, SaveLineaBajaPresion and DeleteLineaBajaPresion all act on whatever state
 * earlier calls on that instance left behind.
 */
using System;

namespace QUAVALIO
{
	[System.Runtime.Remoting.Metadata.SoapTypeAttribute(XmlNamespace="uri:LineaBajaPresionManager")]
	public partial class LineaBajaPresionManager : System.MarshalByRefObject
	{
		/// <summary>
		/// The single wrapped object that every method forwards to; it is assigned once in the
		/// constructor and never replaced.
		/// </summary>
		private LineaBajaPresion linea;
		/// <summary>
		/// Creates the wrapped object up front so no forwarding method has to check it for null.
		/// </summary>
		public LineaBajaPresionManager()
		{
			linea = new QUAVALIO.LineaBajaPresion();			
		}

		/// <summary>
		/// Each SoapAction is the class namespace URI plus the method name, so renaming a method
		/// without updating its attribute breaks the pairing clients rely on.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/GetError")]		
		public Error GetError()
		{
			// Returns the wrapped object's Error as is, so callers can inspect it after a setter,
			// load, save or delete reports false.
			return linea.GetError();
		}

		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/SetId")]	
		public bool SetId(Nullable<int> id)
		{
			// The nullable id is passed through unchanged, so a null reaches the wrapped object
			// and is handled there.
			return linea.SetId(id);
		}

		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/GetId")]	
		public string GetId()
		{
			// The wrapped getter's value goes through Utilidades.NuloToString, so the remote
			// caller gets a string instead of a Nullable.
			return Utilidades.NuloToString(linea.GetId());
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/SetDescripcion")]
		public bool SetDescripcion(string p_Descripcion)
		{
			return linea.SetDescripcion(p_Descripcion);
		}

		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/GetDescripcion")]
		public string GetDescripcion()
		{
			return linea.GetDescripcion();
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/SetNombre")]
		public bool SetNombre(string p_Nombre)
		{
			return linea.SetNombre(p_Nombre);
		}

		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/GetNombre")]
		public string GetNombre()
		{
			return linea.GetNombre();
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/SetTipoLinea")]
		public bool SetTipoLinea(string p_TipoLinea)
		{
			return linea.SetTipoLinea(p_TipoLinea);
		}

		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/GetTipoLinea")]
		public string GetTipoLinea()
		{
			return linea.GetTipoLinea();
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/SetLongitud")]	
		public bool SetLongitud(Nullable<int> p_Longitud)
		{
			// Length is accepted as a nullable int, while the matching getter returns it as a
			// string.
			return linea.SetLongitud(p_Longitud);
		}

		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/GetLongitud")]	
		public string GetLongitud()
		{
			return Utilidades.NuloToString(linea.GetLongitud());
		}
				
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/SetPosXNodo")]	
		public bool SetPosXNodo(Nullable<int> p_posx)
		{
			return linea.SetPosXNodo(p_posx);
		}

		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/GetPosXNodo")]	
		public string GetPosXNodo()
		{
			return Utilidades.NuloToString(linea.GetPosXNodo());
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/SetPosYNodo")]	
		public bool SetPosYNodo(Nullable<int> p_posy)
		{
			return linea.SetPosYNodo(p_posy);
		}

		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/GetPosYNodo")]	
		public string GetPosYNodo()
		{
			return Utilidades.NuloToString(linea.GetPosYNodo());
		}

		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/SetMaterialElementoRed")]	
		public bool SetMaterialElementoRed(Nullable<int> p_material)
		{
			// The material is set by a nullable integer, but GetMaterialElementoRed returns a
			// MaterialElementoRed object, so the two calls do not mirror each other.
			return linea.SetMaterialElementoRed(p_material);
		}

		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/GetMaterialElementoRed")]	
		public MaterialElementoRed GetMaterialElementoRed()
		{
			return linea.GetMaterialElementoRed();
		}			
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/SetUnidadGestion")]	
		public bool SetUnidadGestion(Nullable<int> p_UnidadGestion)
		{
			// Only a setter is exposed for this value; no getter for it appears in this class.
			return linea.SetUnidadGestion(p_UnidadGestion);
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/GetCapacidad")]
		public string GetCapacidad()
		{
			// Capacity is stored as a nullable double but leaves through NuloToString as text; the
			// same applies to GetDiametro and GetPendiente.
			return Utilidades.NuloToString(linea.GetCapacidad());
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/SetCapacidad")]
		public bool SetCapacidad(Nullable<double> p_Capacidad)
		{
			return linea.SetCapacidad(p_Capacidad);
		}

		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/GetDiametro")]
		public string GetDiametro()
		{
			return Utilidades.NuloToString(linea.GetDiametro());
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/SetDiametro")]		
		public bool SetDiametro(Nullable<double> p_diametro)
		{
			return linea.SetDiametro(p_diametro);
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/SaveLineaBajaPresion")]	
		public bool SaveLineaBajaPresion()
		{
			// Saves whatever the earlier Set calls or a load left in the wrapped object; the bool
			// comes straight from it.
			return linea.SaveLineaBajaPresion();
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/GetPendiente")]	
		public string GetPendiente()
		{
			return Utilidades.NuloToString(linea.GetPendiente());
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/SetPendiente")]	
		public bool SetPendiente(Nullable<double> p_Pendiente)
		{
			return linea.SetPendiente(p_Pendiente);
		}		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/LoadLineaBajaPresion")]	
		public bool LoadLineaBajaPresion(Nullable<int> p_id)
		{
			// Loads into the same wrapped object the other methods use, so values set earlier on
			// this instance may be replaced.
			return linea.LoadLineaBajaPresion(p_id);
		}

		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/DeleteLineaBajaPresion")]	
		public bool DeleteLineaBajaPresion()
		{
			// Takes no id and acts on the wrapped object's current state, so it depends on an
			// earlier load or SetId on this instance.
			return linea.DeleteLineaBajaPresion();
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/DeletePadre")]	
		public bool DeletePadre(Nullable<int> id_papa)
		{
			// Parent and child links are added and removed by id through these four methods, each
			// returning the wrapped object's bool.
			return linea.DeletePadre(id_papa);
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/DeleteHijo")]	
		public bool DeleteHijo(Nullable<int> id_hijo)
		{
			return linea.DeleteHijo(id_hijo);
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/SetPadre")]	
		public bool SetPadre(Nullable<int> id_papa)
		{
			return linea.SetPadre(id_papa);
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/SetHijo")]	
		public bool SetHijo(Nullable<int> id_hijo)
		{
			return linea.SetHijo(id_hijo);
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/GetPadres")]	
		public LineaHidraulica[] GetPadres()
		{
			// The GetPadres, GetCaminoRaiz, GetHijos and GetRaices methods return LineaHidraulica
			// arrays, and GetMyNodoRaiz returns a single one, all passed back unchanged from the
			// wrapped object.
			return linea.GetPadres();
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/GetCaminoRaiz")]	
		public LineaHidraulica[] GetCaminoRaiz()
		{
			// Forwards to GetCaminoRaiz on the wrapped object; this class builds no path of its
			// own.
			return linea.GetCaminoRaiz();
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/GetMyNodoRaiz")]	
		public LineaHidraulica GetMyNodoRaiz()
		{
			return linea.GetMyNodoRaiz();
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/GetHijos")]	
		public LineaHidraulica[] GetHijos()
		{
			return linea.GetHijos();
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethodAttribute(SoapAction="uri:LineaBajaPresionManager/GetRaices")]	
		public LineaHidraulica[] GetRaices()
		{
			// Like the other relationship queries, this forwards with no arguments and relies on
			// the wrapped object's current state.
			return linea.GetRaices();
		}
				
	}
}
