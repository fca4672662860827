/*
 * Publishes two report operations as SOAP methods for .NET Remoting. Because the class derives
 * from MarshalByRefObject, remote clients call it by reference and the work runs where the object
 * lives. Each operation builds its own InformeConsumoContador and returns the string that
 * generator produces.
 */
using System;
using log4net;
using System.Runtime.Remoting.Services;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO{
	[SoapType(XmlNamespace="uri:InformeConsumoContadorManager")]
	public class InformeConsumoContadorManager : MarshalByRefObject {
		private static readonly ILog _logger = LogManager.GetLogger("InformeConsumoContadorManager");
		
		[SoapMethod(SoapAction="uri:InformeConsumoContadorManager/InformeExcelHidranteConsumoCultivos")]
		public string InformeExcelHidranteConsumoCultivos(string fechaInicio, string fechaFin, int unidadGestion, string orden, bool UsuarioAgua, string fechaSiembra){
            // Each request gets its own generator instance rather than sharing one across remote
            // calls.
            InformeConsumoContador informes = new InformeConsumoContador();
            // The arguments pass through unchanged and in the same order.
            return informes.GenerarHidranteConsumoCultivos(fechaInicio, fechaFin, unidadGestion, orden, UsuarioAgua, fechaSiembra);				
		}
		[SoapMethod(SoapAction="uri:InformeConsumoContadorManager/InformeExcelConsumoCultivosTotales")]
		public string InformeExcelConsumoCultivosTotales(string fechaInicio, string fechaFin, int unidadGestion, string orden, string fechaSiembra){
            InformeConsumoContador informes = new InformeConsumoContador();
            // This totals variant has no UsuarioAgua flag, unlike the hydrant report.
            return informes.GenerarConsumoCultivosTotales(fechaInicio, fechaFin, unidadGestion, orden, fechaSiembra);				
		}	
	}
}
