/*
 * Exposes one counter line to remote callers as a SOAP service: it extends MarshalByRefObject and
 * tags every method with a SoapAction. Each manager holds a single LineaContador and every method
 * forwards to it, so values set by one call stay on that object for later calls on the same
 * manager. Setters and the save, load and delete calls pass their Boolean result straight back.
 * Nullable integer getters are turned into strings through Utilidades.NuloToString. The parent,
 * child and root queries return LineaHidraulica objects or arrays unchanged.
 */
using System;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

namespace QUAVALIO
{
	[SoapType(XmlNamespace="uri:LineaContadorManager")]
	public partial class LineaContadorManager:System.MarshalByRefObject 
	{
		/// <summary>
		/// The one object that every method delegates to; the manager keeps no other state.
		/// </summary>
		private LineaContador linea;
		/// <summary>
		/// Each new manager starts from its own new LineaContador, so nothing set or loaded through
		/// another manager carries over.
		/// </summary>
		public LineaContadorManager()
		{
			linea = new LineaContador();
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/GetError")]
		public Error GetError()
		{			
			// Returns the wrapped object's Error as is, with no conversion to a string.
			return linea.GetError ();		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/SetId")]
		public Boolean SetId(int? id)
		{			
			// The identifier goes in as int? here, but GetId hands it back as a String.
			return linea.SetId(id);		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/GetId")]
		public String GetId()
		{			
			// Converting through NuloToString gives the SOAP result a String type rather than
			// int?.
			return Utilidades .NuloToString(linea.GetId());		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/SetDescripcion")]
		public Boolean SetDescripcion(string p_Descripcion)
		{			
			return linea.SetDescripcion(p_Descripcion);		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/GetDescripcion")]
		public String GetDescripcion()
		{			
			// Text properties such as this one come back unchanged, without NuloToString.
			return linea.GetDescripcion();		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/SetNombre")]
		public Boolean SetNombre(string p_Nombre)
		{			
			return linea.SetNombre(p_Nombre);		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/GetNombre")]
		public String GetNombre()
		{			
			return linea.GetNombre();		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/SetTipoLinea")]
		public Boolean SetTipoLinea(string p_TipoLinea)
		{			
			return linea.SetTipoLinea(p_TipoLinea);		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/GetTipoLinea")]
		public String GetTipoLinea()
		{			
			return linea.GetTipoLinea();		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/SetLongitud")]
		public Boolean SetLongitud(int? p_Longitud)
		{			
			return linea.SetLongitud(p_Longitud);		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/GetLongitud")]
		public String GetLongitud()
		{			
			// Length, like the node positions below, follows the same pattern: int? in through the
			// setter, String out through NuloToString.
			return Utilidades.NuloToString(linea.GetLongitud());		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/SetPosXNodo")]
		public Boolean SetPosXNodo(int? p_posx)
		{			
			return linea.SetPosXNodo(p_posx);		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/GetPosXNodo")]
		public String GetPosXNodo()
		{			
			return Utilidades.NuloToString(linea.GetPosXNodo());		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/SetPosYNodo")]
		public Boolean SetPosYNodo(int? p_posy)
		{			
			return linea.SetPosYNodo(p_posy);		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/GetPosYNodo")]
		public String GetPosYNodo()
		{			
			return Utilidades.NuloToString(linea.GetPosYNodo());		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/SetMaterialElementoRed")]
		public Boolean SetMaterialElementoRed(int? p_material)
		{			
			return linea.SetMaterialElementoRed(p_material);		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/GetMaterialElementoRed")]
		public MaterialElementoRed GetMaterialElementoRed()
		{			
			// The setter takes an int?, but this getter returns the MaterialElementoRed object
			// itself rather than a number.
			return linea.GetMaterialElementoRed();		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/SetUnidadGestion")]
		public Boolean  SetUnidadGestion (int? p_UnidadGestion)
		{			
			return linea.SetUnidadGestion (p_UnidadGestion);		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/SaveLineaContador")]
		public Boolean SaveLineaContador()
		{			
			// Acts on whatever state the earlier setters or a load left on the wrapped object.
			return linea.SaveLineaContador();		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/LoadLineaContador")]
		public Boolean LoadLineaContador(int? p_id)
		{
			// Receives its identifier as a parameter and does not go through SetId first.
			return linea.LoadLineaContador(p_id);		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/DeleteLineaContador")]
		public Boolean DeleteLineaContador()
		{			
			return linea.DeleteLineaContador();		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/DeletePadre")]
		public Boolean DeletePadre(int? id_papa)
		{			
			// Parent and child links are passed by integer id, while the queries below return
			// LineaHidraulica objects.
			return linea.DeletePadre(id_papa);		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/DeleteHijo")]
		public Boolean DeleteHijo(int? id_hijo)
		{			
			return linea.DeleteHijo(id_hijo);		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/SetPadre")]
		public Boolean SetPadre(int? id_papa)
		{			
			return linea.SetPadre(id_papa);		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/SetHijo")]
		public Boolean SetHijo(int? id_hijo)
		{			
			return linea.SetHijo(id_hijo);		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/GetPadres")]
		public LineaHidraulica[] GetPadres()
		{			
			return linea.GetPadres();		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/GetCaminoRaiz")]
		public LineaHidraulica[] GetCaminoRaiz()
		{			
			// Returns an array, like GetPadres, GetHijos and GetRaices, while GetMyNodoRaiz
			// returns a single LineaHidraulica.
			return linea.GetCaminoRaiz();		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/GetMyNodoRaiz")]
		public LineaHidraulica GetMyNodoRaiz()
		{			
			return linea.GetMyNodoRaiz();		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/GetHijos")]
		public LineaHidraulica[] GetHijos()
		{			
			return linea.GetHijos();		
		}
		[SoapMethod(SoapAction="uri:LineaContadorManager/GetRaices")]
		public LineaHidraulica[] GetRaices()
		{			
			return linea.GetRaices();		
		}
	}
}
