/*
 * Exposes province lookup, creation, update and listing as SOAP-attributed remoting methods. Each
 * call builds its own Provincia or ListaProvincias, so calls share no state. The return type is
 * object, so callers must check whether they got the data object or its error object.
 */
using System;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
	[SoapType(XmlNamespace="uri:ProvinciaManager")]
	public class ProvinciaManager:System.MarshalByRefObject
	{
		public ProvinciaManager(){}
	   

		[SoapMethod(SoapAction="uri:ProvinciaManager/LoadProvinciaById")]
		public object LoadProvinciaById(int idProvincia)
		{		
			Provincia oProvincia=new Provincia();
			if (oProvincia.LoadProvincia(idProvincia))   
				return oProvincia;//recoge los datos
			else
				return oProvincia.GetError();// devuelve el formateador de errores

		}

		[SoapMethod(SoapAction="uri:ProvinciaManager/LoadProvinciaByNombre")]
		public object LoadProvinciaByNombre(string nombreProvincia)
		{		
			Provincia oProvincia=new Provincia();
			if (oProvincia.LoadProvincia(nombreProvincia))   
				return oProvincia;//recoge los datos
			else
				return oProvincia.GetError();// devuelve el formateador de errores

		}

		[SoapMethod(SoapAction="uri:ProvinciaManager/SaveProvincia")]
		public object SaveProvincia(string nombreProvincia,string codCatastral)
		{		
			Provincia oProvincia=new Provincia();
			oProvincia.SetNombre(nombreProvincia);
			oProvincia.SetCodCatastral(codCatastral);
			if (oProvincia.SaveProvincia())   
				return oProvincia;//recoge los datos
			else
				return oProvincia.GetError();// devuelve el formateador de errores
				
		}
		
		[SoapMethod(SoapAction="uri:ProvinciaManager/UpdateProvincia")]
		public object UpdateProvincia(Int32 id,string nombreProvincia,string codCatastral)
		{		
			Provincia oProvincia=new Provincia();
			// Both a failed load and a failed save reach the final return, so either failure
			// yields GetError from the same instance.
			if(oProvincia.LoadProvincia(id))
			{
				oProvincia.SetNombre(nombreProvincia);
				oProvincia.SetCodCatastral(codCatastral);
				if(oProvincia.SaveProvincia())
					return oProvincia;
			}
			return oProvincia.GetError();
		}
	
		[SoapMethod(SoapAction="uri:ProvinciaManager/GetLista")]
		public object GetLista()
		{		
			ListaProvincias oLP=new ListaProvincias();			
			// LoadProvincias runs only after EjecutaSelect succeeds, and its result is returned
			// unchanged.
			if(oLP.EjecutaSelect())
				return oLP.LoadProvincias();
			else
				return oLP.GetError();				
				
		}				

		

	}

}
