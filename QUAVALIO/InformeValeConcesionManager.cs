/*
 * Exposes two PDF report calls over .NET Remoting with SOAP action metadata. Each call builds a
 * new InformeValeConcesion and returns its string result. Because the class derives from
 * MarshalByRefObject, remote callers get a proxy and the work runs where the object lives.
 */
using System;
using System.Web;
using System.Runtime.Remoting.Metadata;
using System.Data.Sql;
using System.Data.SqlClient;


namespace QUAVALIO
{
	[SoapType(XmlNamespace="uri:InformeValeConcesionManager")]
	public class InformeValeConcesionManager : MarshalByRefObject
	{
		public InformeValeConcesionManager() {}

		/// <summary>
		/// All eighteen arguments are passed on in the same order, and nothing is checked here
		/// first.
		/// </summary>
		[SoapMethod(SoapAction = "uri:InformeValeConcesionManager/GenerarPdf")]
		public string GenerarPdf(string tipo_usuario, string id_usuario, string id_ug, string id_linea, string id_municipio, string poligono, string parcela, string subparcela, string tipo_uso, string tipo_fecha, string fecha, string id_punto_hidrante, string fechaFin, string horaInicio, string horaFin, int facturadas, int paginaweb, string incListado) {
			// A new instance per call means no report state carries over between requests.
			InformeValeConcesion rep = new InformeValeConcesion();
			return rep.GenerarPdf(tipo_usuario, id_usuario, id_ug, id_linea, id_municipio, poligono, parcela, subparcela, tipo_uso, tipo_fecha, fecha, id_punto_hidrante, fechaFin, horaInicio, horaFin, facturadas, paginaweb, incListado);
		}

		[SoapMethod(SoapAction = "uri:InformeValeConcesionManager/InformeValesAgrupadosPDF")]
		public string InformeValesAgrupadosPDF(string valeuno, string valedos, string tipousuario) {
			InformeValeConcesion rep = new InformeValeConcesion();
			// The SOAP action name differs from the method it forwards to,
			// GenerarValesAgrupadosPdf.
			return rep.GenerarValesAgrupadosPdf(valeuno, valedos, tipousuario);
		}
	}
}
