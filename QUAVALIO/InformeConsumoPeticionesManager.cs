/*
 * Exposes consumption-report generation to remote callers: the class derives from
 * MarshalByRefObject and carries SOAP type and action attributes, so clients call it through .NET
 * Remoting. Each of its three methods builds a new InformeConsumoPeticiones object and passes its
 * arguments through unchanged, returning that object's string result. No instance state is kept,
 * so calls need no particular order and share nothing but the static logger.
 */
using System;
using QUAVALIO;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;



namespace QUAVALIO
{
	//**************************************************************************************
	//**************************************************************************************
	// Definidor del Manager
	//**************************************************************************************
	//**************************************************************************************
	[SoapType(XmlNamespace="uri:InformeConsumoPeticionesManager")]
	public class InformeConsumoPeticionesManager : MarshalByRefObject
	{
		/// <summary>
		/// Static, so every instance writes through one logger under the name
		/// "InformeConsumoPeticionesManager".
		/// </summary>
		static log4net.ILog _logger = log4net.LogManager.GetLogger("InformeConsumoPeticionesManager");

		//**************************************************************************************
		//**************************************************************************************
		[SoapMethod(SoapAction="uri:InformeConsumoPeticionesManager/InformeExcelHidranteConsumoCultivos")]
		public string InformeExcelHidranteConsumoCultivos(string fechaInicio, string fechaFin, Int32 unidadGestion, string orden)
		{
			// A generator is created for this call alone and the four arguments reach it
			// unchanged, so checking dates, unit and order is left entirely to
			// GenerarHidranteConsumoCultivos.
			return new QUAVALIO.InformeConsumoPeticiones().GenerarHidranteConsumoCultivos(fechaInicio,fechaFin,unidadGestion,orden);
			
		}

		//**************************************************************************************
		//**************************************************************************************
		[SoapMethod(SoapAction="uri:InformeConsumoPeticionesManager/InformeExcelConsumoCultivosTotales")]
		public string InformeExcelConsumoCultivosTotales(string fechaInicio, string fechaFin, Int32 unidadGestion, string orden, string tipoListado)
		{
			// A fresh generator per request keeps any state it holds from leaking between remote
			// calls.
			QUAVALIO.InformeConsumoPeticiones m_InformeConsumoPeticiones = new QUAVALIO.InformeConsumoPeticiones();

			return m_InformeConsumoPeticiones.GenerarConsumoCultivosTotales(fechaInicio,fechaFin,unidadGestion,orden,tipoListado);
		}

		//**************************************************************************************
		//**************************************************************************************
		[SoapMethod(SoapAction="uri:InformeConsumoPeticionesManager/InformeExcelConsumoCultivosTotalesPDF")]
		public string InformeExcelConsumoCultivosTotalesPDF(string fechaInicio, string fechaFin, Int32 unidadGestion, string orden, string tipoListado)
		{
			QUAVALIO.InformeConsumoPeticiones m_InformeConsumoPeticiones = new QUAVALIO.InformeConsumoPeticiones();

			// Takes the same five arguments as InformeExcelConsumoCultivosTotales and differs only
			// in calling the PDF generator method.
			return m_InformeConsumoPeticiones.GenerarConsumoCultivosTotalesPDF(fechaInicio,fechaFin,unidadGestion,orden,tipoListado);
		}
	}
	
}
