/*
 * Exposes one LineaAforador record to remote SOAP clients over .NET Remoting, where each public
 * method forwards to a single wrapped instance created in the constructor. Because the class
 * derives from MarshalByRefObject, clients call the server-side object through a proxy, and all
 * state set by one call stays in that instance for later calls. Setters, Load, Save and Delete all
 * act on that same object, so values set before SaveLineaAforador or read after LoadLineaAforador
 * go through it. Nullable numeric getters return strings built by Utilidades.NuloToString, and the
 * tree-navigation methods return LineaHidraulica objects or arrays.
 */
using System;
using System.Web;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Serialization.Formatters.Soap;
//.Net Reflection

using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
	[SoapType( XmlNamespace = "uri:LineaAforadorManager" )] 
	public partial class LineaAforadorManager : System.MarshalByRefObject
	{
		/// <summary>
		/// The only state of the manager; every method reads or changes this one instance.
		/// </summary>
		private LineaAforador linea;
		/// <summary>
		/// Builds the wrapped line at once, so no method needs a null check on the field.
		/// </summary>
		public LineaAforadorManager()
		{
			linea   = new LineaAforador();
		}


		/// <summary>
		/// Every method carries a SoapAction of the form uri:LineaAforadorManager/&lt;method
		/// name&gt;; a method added here should follow the same pattern.
		/// </summary>
		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/GetError")] 
		public QUAVALIO.Error GetError()
		{
		    // The cast to LineaHidraulica makes the call bind at compile time to the member as
		    // declared on LineaHidraulica; the calls made without it bind to LineaAforador's own
		    // members.
		    return( ((LineaHidraulica)linea).GetError());
		}

		//Atributos
		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/SetId")]  
		public bool SetId(System.Nullable<int> id)
		{
		    // The id is a nullable int, so a SOAP client may send no value; the bool result from
		    // the line is passed back unchanged.
		    return( ((LineaHidraulica)linea).SetId(id));
		}

		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/GetId")]  
		public string GetId()
		{
		     // The nullable id is turned into a string by Utilidades.NuloToString, so the client
		     // always receives a string instead of a nullable int.
		     return( Utilidades.NuloToString( ((LineaHidraulica)linea).GetId()) );
		}
		
		//Atributos
		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/SetDescripcion")]  
		public bool SetDescripcion(string p_Descripcion)
		{
		    return( ((LineaHidraulica)linea).SetDescripcion(p_Descripcion));
		}

		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/GetDescripcion")]  
		public string GetDescripcion()
		{
		    return( ((LineaHidraulica)linea).GetDescripcion());
		}
		
		//Atributos
		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/SetNombre")]  
		public bool SetNombre(string p_Nombre)
		{
		    return( ((LineaHidraulica)linea).SetNombre(p_Nombre));
		}


		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/GetNombre")]  
		public string GetNombre()
		{
		    return( ((LineaHidraulica)linea).GetNombre());
		}
		
		//Atributos
		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/SetTipoLinea")]  
		public bool SetTipoLinea(string p_TipoLinea)
		{
		    return( ((LineaHidraulica)linea).SetTipoLinea(p_TipoLinea));
		}


		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/GetTipoLinea")]  
		public string GetTipoLinea()
		{
		    return( ((LineaHidraulica)linea).GetTipoLinea());
		}
		
		//Atributos
		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/SetLongitud")]  
		public bool SetLongitud(System.Nullable<int> p_Longitud)
		{
		    return( ((LineaHidraulica)linea).SetLongitud(p_Longitud));
		}


		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/GetLongitud")]  
		public string GetLongitud()
		{
		    // Length, like the id, is sent back as a string made by Utilidades.NuloToString rather
		    // than as an int.
		    return( Utilidades.NuloToString(((LineaHidraulica)linea).GetLongitud()));
		}
		
		
		//Atributos
		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/SetPosXNodo")]  
		public bool SetPosXNodo(System.Nullable<int> p_posx)
		{
		    return( ((LineaHidraulica)linea).SetPosXNodo(p_posx));
		}


		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/GetPosXNodo")]  
		public string GetPosXNodo()
		{
		    // Node X and Y positions follow the same nullable-int-in, string-out pattern as the id
		    // and the length.
		    return(Utilidades.NuloToString( ((LineaHidraulica)linea).GetPosXNodo()));
		}
		
		
		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/SetPosYNodo")] 
		public bool SetPosYNodo(System.Nullable<int> p_posy)
		{
		    return( ((LineaHidraulica)linea).SetPosYNodo(p_posy));
		}


		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/GetPosYNodo")]  
		public string GetPosYNodo()
		{
		    return(Utilidades.NuloToString( ((LineaHidraulica)linea).GetPosYNodo()));
		}
		
		
		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/SetMaterialElementoRed")] 
		public bool SetMaterialElementoRed(System.Nullable<int> p_material)
		{
		    return( ((LineaHidraulica)linea).SetMaterialElementoRed(p_material));
		}


		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/GetMaterialElementoRed")]  
		public QUAVALIO.MaterialElementoRed GetMaterialElementoRed(  )
		{
		    // Returns the material object itself rather than the nullable int given to
		    // SetMaterialElementoRed.
		    return( ((LineaHidraulica)linea).GetMaterialElementoRed());
		}
		

		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/SetUnidadGestion")] 
		public bool SetUnidadGestion(System.Nullable<int> p_UnidadGestion)
		{
		    // Forwarded like the other setters; the manager exposes no matching getter.
		    return( ((LineaHidraulica)linea).SetUnidadGestion(p_UnidadGestion));
		}
		
		
		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/GetCapacidad")]  
		public String GetCapacidad(  )
		{
		    // Capacity is a nullable double, and Utilidades.NuloToString turns it into the string
		    // the client receives.
		    return( Utilidades.NuloToString(linea.GetCapacidad()) );
		}

		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/SetCapacidad")]  
		public bool SetCapacidad(System.Nullable<double> p_Capacidad)
		{
		    // Capacity and type are set and read through LineaAforador directly, without the
		    // LineaHidraulica cast.
		    return( linea.SetCapacidad(p_Capacidad));
		}

		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/GetTipo")] 
		public String GetTipo(  )
		{
		    return( linea.GetTipo());
		}

		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/SetTipo")]  
		public bool SetTipo(String p_tipo)
		{
		    return( linea.SetTipo(p_tipo));
		}

		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/SaveLineaAforador")] 
		public bool SaveLineaAforador()
		{
		    // Acts on whatever values the setters have stored in the wrapped line; the bool result
		    // is returned to the client unchanged.
		    return( linea.SaveLineaAforador());
		}


		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/LoadLineaAforador")] 
		public bool LoadLineaAforador(System.Nullable<int> p_id)
		{
		    // Loads by id into the same instance, so the getters called afterwards read the loaded
		    // values.
		    return( linea.LoadLineaAforador(p_id)); 
		}


		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/DeleteLineaAforador")]  
		public bool DeleteLineaAforador()
		{
		    // Acts on the currently held line, so the id it uses is the one set by SetId or
		    // LoadLineaAforador.
		    return( linea.DeleteLineaAforador());
		}

		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/DeletePadre")]  
		public bool DeletePadre(System.Nullable<int> id_papa)
		{
		    // Parent and child links are given by the nullable id of the other line; these four
		    // calls go through the LineaHidraulica view.
		    return( ((LineaHidraulica)linea).DeletePadre(id_papa));
		}

		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/DeleteHijo")]  
		public bool DeleteHijo(System.Nullable<int> id_hijo)
		{
		    return( ((LineaHidraulica)linea).DeleteHijo(id_hijo));
		}

		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/SetPadre")]  
		public bool SetPadre(System.Nullable<int> id_papa)
		{
		    return( ((LineaHidraulica)linea).SetPadre(id_papa));
		}

		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/SetHijo")]  
		public bool SetHijo(System.Nullable<int> id_hijo)
		{
		    return( ((LineaHidraulica)linea).SetHijo(id_hijo));
		}

		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/GetPadres")] 
		public LineaHidraulica[] GetPadres()
		{
		    // Parents, children, roots and the path to the root come back as LineaHidraulica
		    // values, which the SOAP formatter serializes for the client.
		    return( ((LineaHidraulica)linea).GetPadres());
		}

		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/GetCaminoRaiz")]  
		public LineaHidraulica[] GetCaminoRaiz()
		{
		    // Returns the chain of lines between this line and its root as an array.
		    return( ((LineaHidraulica)linea).GetCaminoRaiz());
		}

		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/GetMyNodoRaiz")]  
		public LineaHidraulica GetMyNodoRaiz()
		{
		    return (((LineaHidraulica)linea).GetMyNodoRaiz());
		}

		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/GetHijos")] 
		public LineaHidraulica[] GetHijos()
		{
		    return( ((LineaHidraulica)linea).GetHijos());
		}

		[ System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:LineaAforadorManager/GetRaices")] 
		public LineaHidraulica[] GetRaices()
		{
		    // Like the other tree queries, this one forwards with no arguments, so the result
		    // depends only on the wrapped line.
		    return( ((LineaHidraulica)linea).GetRaices());
		}
	}

}
