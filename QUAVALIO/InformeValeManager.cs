/*
 * Exposes three report-generating calls over .NET Remoting with SOAP action URIs. Each method
 * creates a fresh InformeVale, passes its nine string arguments through unchanged, and returns
 * that object's string result, so no state carries over between calls.
 */
using System;
using QUAVALIO;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
	/// <summary>
	/// Deriving from MarshalByRefObject makes remote clients call through a proxy, so the work runs
	/// in the hosting process.
	/// </summary>
	[ SoapType( XmlNamespace="uri:InformeValeManager" ) ]
	public class InformeValeManager : System.MarshalByRefObject
    {

        [SoapMethod(SoapAction = "uri:InformeValeManager/GenerarPdf")]
        public string GenerarPdf(string tipo_usuario, string id_usuario, string id_ug, string id_linea, string id_municipio, string id_parcela, string id_uso, string tipo_fecha, string fecha)
        {
           // A new instance per request keeps concurrent remote calls from sharing report state.
           InformeVale informeVale = new InformeVale();

            string pdf;
            pdf = informeVale.GenerarPdf(tipo_usuario, id_usuario, id_ug, id_linea, id_municipio, id_parcela, id_uso, tipo_fecha, fecha);

            return pdf;
        }
        /// <summary>
        /// Same arguments and flow as GenerarPdf; only the InformeVale method invoked differs.
        /// </summary>
        [SoapMethod(SoapAction = "uri:InformeValeManager/GenerarPdfFechaPeticion")]
        public string GenerarPdfFechaPeticion(string tipo_usuario, string id_usuario, string id_ug, string id_linea, string id_municipio, string id_parcela, string id_uso, string tipo_fecha, string fecha)
        {
            InformeVale informeVale = new InformeVale();

            string pdf;
            pdf = informeVale.GenerarPdfFechaPeticion(tipo_usuario, id_usuario, id_ug, id_linea, id_municipio, id_parcela, id_uso, tipo_fecha, fecha);

            return pdf;
        }

        [SoapMethod(SoapAction = "uri:InformeValeManager/GenerarPdfHorizontal")]
        public string GenerarPdfHorizontal(string tipo_usuario, string id_usuario, string id_ug, string id_linea, string id_municipio, string id_parcela, string id_uso, string tipo_fecha, string fecha)
        {
            InformeVale informeVale = new InformeVale();

            string pdf;
            // Arguments keep their order, so callers must match InformeVale's parameter sequence.
            pdf = informeVale.GenerarPdfHorizontal(tipo_usuario, id_usuario, id_ug, id_linea, id_municipio, id_parcela, id_uso, tipo_fecha, fecha);

            return pdf;
        }

    }
}
