using System;
using System.Runtime.Remoting.Metadata;


namespace QUAVALIO
{
	[SoapType(XmlNamespace = "uri:SecundarioArquetaManager")]
	public partial class SecundarioArquetaManager : MarshalByRefObject
	{
		/// <summary>
		/// Every method forwards to this one instance, so whatever it holds between calls stays
		/// tied to this manager; because the class derives from MarshalByRefObject, remote callers
		/// reach this object through a proxy rather than a copy.
		/// </summary>
		private SecundarioArqueta secArqueta;
		#region Constructors
		public SecundarioArquetaManager()
		{
			// Created here so that every method can call it without a null check.
			secArqueta = new SecundarioArqueta(); 
		}
		#endregion
		
		#region CapaNegocioBase methods 		
		[SoapMethod(SoapAction = "uri:SecundarioArquetaManager/GetError")]
		public Error GetError ()
		{
			return secArqueta.GetError();
		}

		[SoapMethod(SoapAction = "uri:SecundarioArquetaManager/GetDescripcion")]
		public string GetDescripcion()
		{
			return secArqueta.GetDescripcion();
		}
		
		[SoapMethod(SoapAction = "uri:SecundarioArquetaManager/SetDescripcion")]
		public bool SetDescripcion(string descripcion)
		{
			return secArqueta.SetDescripcion(descripcion);
		}
		#endregion

		#region SecundarioArqueta methods
		[SoapMethod(SoapAction = "uri:SecundarioArquetaManager/SaveSecundarioArqueta")]
		public bool SaveSecundarioArqueta()
		{
			// The bool result comes straight from SecundarioArqueta, unchanged.
			return secArqueta.SaveSecundarioArqueta();
		}
		
		[SoapMethod(SoapAction = "uri:SecundarioArquetaManager/LoadSecundarioArqueta")]
		public bool LoadSecundarioArqueta (Nullable<int> id)
		{
			// A null id is passed through as is, so SecundarioArqueta decides how it is handled.
			return secArqueta.LoadSecundarioArqueta(id);
		}

		[SoapMethod(SoapAction = "uri:SecundarioArquetaManager/DeleteSecundarioArqueta")]
		public bool DeleteSecundarioArqueta ()
		{
			return secArqueta.DeleteSecundarioArqueta();
		}
		#endregion
    }
}
