/*
 * Exposes a remotable SOAP call that parses two date strings and hands them, with the user type,
 * to InformeConsumoHidranteUsuario for PDF generation, returning its string result.
 */
using System;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
    [SoapType(XmlNamespace = "uri:InformeConsumoHidranteUsuarioManager")]
    public class ConsumoHidranteUsuarioManager : MarshalByRefObject
    {
        [SoapMethod(SoapAction = "uri:InformeConsumoHidranteUsuarioManager/GenerarPdf")]
        public string GenerarPdf(string tipo_usuario, string strFechaInicio, string strFechaFin)
        {
            InformeConsumoHidranteUsuario informeConsumoHidranteUsuario = new InformeConsumoHidranteUsuario();

            // DateTime.Parse follows the current culture and throws FormatException on unparseable
            // text; nothing catches it here, so callers receive the exception.
            DateTime fechaInicio = DateTime.Parse(strFechaInicio);
            DateTime fechaFin = DateTime.Parse(strFechaFin);

            return informeConsumoHidranteUsuario.GenerarPdf("", tipo_usuario, fechaInicio, fechaFin);
        }
    }
}
