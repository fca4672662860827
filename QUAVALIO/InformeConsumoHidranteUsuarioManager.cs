/*
 * Exposes a SOAP-attributed remoting entry point that parses two date strings and hands them, with
 * the user arguments, to InformeConsumoHidranteUsuario for PDF generation, returning its string
 * result unchanged.
 */
using QUAVALIO;
using System;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
    [SoapType(XmlNamespace = "uri:InformeConsumoHidranteUsuarioManager")]
    public class InformeConsumoHidranteUsuarioManager : MarshalByRefObject
    {
        [SoapMethod(SoapAction = "uri:InformeConsumoHidranteUsuarioManager/GenerarPdf")]
        public string GenerarPdf(string usuario, string tipo_usuario, string strFechaInicio, string strFechaFin)
        {
            var informeObj = new InformeConsumoHidranteUsuario();
            // DateTime.Parse reads the text with the current culture and throws on null or
            // unparsable input, so a bad date fails before any report object does work.
            var fechaInicio = DateTime.Parse(strFechaInicio);
            var fechaFin = DateTime.Parse(strFechaFin);
            return informeObj.GenerarPdf(usuario, tipo_usuario, fechaInicio, fechaFin);
        }
    }
}
