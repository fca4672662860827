/*
 * Exposes report generation as SOAP-described remoting calls; each method builds a new generator,
 * passes the caller's strings through unchanged and returns its string result.
 */
using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
	/// <summary>
	/// Deriving from MarshalByRefObject lets remote callers use an instance through a proxy rather
	/// than a serialized copy.
	/// </summary>
	[SoapType(XmlNamespace = "uri:InformePeticionLANVELINManager" )]	
	public class InformePeticionLANVELINManager : MarshalByRefObject
	{						
		[SoapMethod(SoapAction = "uri:InformePeticionLANVELINManager/GenerarPdf")]
		public string GenerarPdf(string  fechaRevision)
		{
			// A new generator per call means no state is kept between requests.
			InformePeticionLANVELIN ipc = new InformePeticionLANVELIN();
			return ipc.GenerarPdf(fechaRevision);
		}
		
		[SoapMethod(SoapAction = "uri:InformePeticionLANVELINManager/GenerarPdfConLinea")]
		public string GenerarPdfConLinea(string  fechaRevision)
		{
			InformePeticionLANVELIN ipc = new InformePeticionLANVELIN();
			return ipc.GenerarPdfConLinea(fechaRevision);
		}
		
		[SoapMethod(SoapAction = "uri:InformePeticionLANVELINManager/GenerarExcelGestorPeticiones")]
		public string GenerarExcelGestorPeticiones(string fecha, string fechaFin, string tipoUso, string toma)
		{
			ExcelCador ipc = new ExcelCador();
			return ipc.GenerarXls(fecha, fechaFin, tipoUso, toma);
		}
	}
}
