/*
 * Exposes one crop-type record to remote SOAP callers by forwarding each call to a single
 * TipoCultivo object that the constructor creates. Because the class derives from
 * MarshalByRefObject, callers work through a proxy, and that one TipoCultivo holds state between
 * calls. Values set or loaded by one call are the ones that later getters and saves act on.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Lifetime;

namespace QUAVALIO
{
	[SoapType(XmlNamespace = "uri:TipoCultivoManager")]
	public partial class TipoCultivoManager : MarshalByRefObject
	{
		/// <summary>
		/// Shared by all methods, so a CleanTipoCultivo call resets what later getters and
		/// SaveTipoCultivo see.
		/// </summary>
		private TipoCultivo tipo;
		[SoapMethod(SoapAction = "uri:TipoCultivoManager/GetError")]
		public Error GetError()
		{
			return this.tipo.GetError();
		}

		[SoapMethod(SoapAction = "uri:TipoCultivoManager/SetId")]
		public bool SetId(int? id)
		{
			return this.tipo.SetId(id);		
		}

		[SoapMethod(SoapAction = "uri:TipoCultivoManager/GetId")]
		public string GetId()
		{
			// NuloToString turns the id returned by GetId into a string before it is sent back to
			// the caller.
			return Utilidades.NuloToString(tipo.GetId());		
		}

		[SoapMethod(SoapAction = "uri:TipoCultivoManager/SetDescripcion")]
		public bool SetDescripcion(string p_Descripcion)
		{
			return this.tipo.SetDescripcion(p_Descripcion);		
		}

		[SoapMethod(SoapAction = "uri:TipoCultivoManager/GetDescripcion")]
		public string GetDescripcion()
		{
			return tipo.GetDescripcion();		
		}

		[SoapMethod(SoapAction = "uri:TipoCultivoManager/SetNombre")]
		public bool SetNombre(string p_Nombre)
		{
			return this.tipo.SetNombre(p_Nombre);		
		}

		[SoapMethod(SoapAction = "uri:TipoCultivoManager/GetNombre")]
		public string GetNombre()
		{
			return tipo.GetNombre();	
		}

		public TipoCultivoManager()
		{
			this.tipo = new TipoCultivo();
		}
		[SoapMethod(SoapAction = "uri:TipoCultivoManager/SaveTipoCultivo")]
		public bool SaveTipoCultivo()
		{
			return tipo.SaveTipoCultivo();
		}

		[SoapMethod(SoapAction = "uri:TipoCultivoManager/LoadTipoCultivoByNombre")]
		public bool LoadTipoCultivoByNombre(string nombre)
		{			
			// The string argument selects the name overload of LoadTipoCultivo.
			return this.tipo.LoadTipoCultivo(nombre);
		}
		[SoapMethod(SoapAction = "uri:TipoCultivoManager/LoadTipoCultivoById")]
		public bool LoadTipoCultivoById(int? id)
		{			
			// The int? argument selects the id overload, so this method and
			// LoadTipoCultivoByNombre reach different loaders.
			return this.tipo.LoadTipoCultivo(id);
		}
		[SoapMethod(SoapAction = "uri:TipoCultivoManager/CleanTipoCultivo")]
		public void CleanTipoCultivo()
		{
			tipo.CleanTipoCultivo();
		}		
	}
}
