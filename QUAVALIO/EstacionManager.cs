/*
 * Exposes station loading, saving and listing as SOAP remoting methods, each building its own
 * Estacion or ListaEstaciones to do the work. No station data is kept between calls, so load
 * methods report only success, while GetEstacion returns the loaded object.
 */
using System;
using QUAVALIO;

namespace QUAVALIO
{
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:EstacionManager")]
	public class EstacionManager : MarshalByRefObject
	{
		private static log4net.ILog _logger = log4net.LogManager.GetLogger("EstacionManager");

		public EstacionManager()
		{
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:EstacionManager/GetError")]
		public Error GetError()
		{
			// The error is read from a newly built instance, not from any object used by an
			// earlier call.
			CapaNegocioBase Estacion = new QUAVALIO.Estacion();
			return Estacion.GetError();
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:EstacionManager/LoadEstacionById")]
		public bool LoadEstacionById(int? valor)
		{
			Estacion est = new Estacion();

			// The second argument picks the field matched: "id" here, "codigo" in the next method.
			return est.LoadEstacion(valor, "id") ;
	
		}
	
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:EstacionManager/LoadEstacionByCodigo")]
		public bool LoadEstacionByCodigo(int? valor)
		{
			Estacion est = new Estacion();
	
			return est.LoadEstacion(valor, "codigo");
		}
	
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:EstacionManager/LoadEstacionByNombre")]
		public bool LoadEstacionByNombre(string nombre)
		{
			Estacion est = new Estacion();
			return est.LoadEstacion(nombre);

		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:EstacionManager/SaveEstacion")]
		public bool SaveEstacion(string nombre, int? codigo, double? latitud, double? longitud, double? elevacion)
		{
			Estacion est = new Estacion();
			// The && chain stops at the first setter returning false, so SaveEstacion runs only
			// when every value was accepted.
			return est.SetNombre(nombre) && est.SetCodigo(codigo) && est.SetLatitud(latitud) && est.SetLongitud(longitud) && est.SetElevacion(elevacion) && est.SaveEstacion();
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:EstacionManager/GetEstacion")]
		public object GetEstacion(int valor)
		{
			Estacion Est = new Estacion();

			// Returns either the Estacion or an Error, so callers must check the returned object's
			// type.
			if(Est.LoadEstacion(new Nullable<int>(valor), "codigo"))
				return (object) Est;
			else
				return Est.GetError();

		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:EstacionManager/GetLista")]
		public Estacion[] GetLista(string where)
		{
			ListaEstaciones Lista = new ListaEstaciones();
			Lista.SetWhere(where);
			// The filter is set before the select runs, and the select runs before LoadEstaciones
			// builds the array.
			Lista.EjecutaSelect();
			Estacion[] Ary = Lista.LoadEstaciones();
			return Ary;
			
		}			
	}
}
