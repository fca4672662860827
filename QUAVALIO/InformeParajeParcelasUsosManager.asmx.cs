/*
 * Exposes one SOAP-attributed remoting method that passes a user id and user type to a new
 * InformeParajeParcelasUsos and returns the string its GenerarPdf produces.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

namespace QUAVALIO {
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:InformeParajeParcelasUsosManager")]
	public class InformeParajeParcelasUsosManager : System.MarshalByRefObject {
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:InformeParajeParcelasUsosManager/GenerarPdf")]
		public String GenerarPdf(string idUsuario, string tipoUsuario) {
			// A fresh instance is created for each call, so this class keeps no state between
			// requests.
			InformeParajeParcelasUsos informeParajeParcelasUsos = new InformeParajeParcelasUsos();
			return informeParajeParcelasUsos.GenerarPdf(idUsuario, tipoUsuario);
		}
	}
}
