/*
 * Exposes three report-generation operations through .NET Remoting with SOAP metadata. Each method
 * creates a new generator object, forwards its arguments unchanged and returns the generator's
 * string result, so calls share no state.
 */
using System;
using QUAVALIO;
using System.Runtime.Remoting.Services;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting;

namespace QUAVALIO
{

    /// <summary>
    /// Deriving from MarshalByRefObject makes remote clients call this object through a proxy, so
    /// the methods run in the hosting process.
    /// </summary>
    [SoapType(XmlNamespace="uri:InformesRedHidraulicaManager")]
    public class InformesRedHidraulicaManager : MarshalByRefObject
        {

        [SoapMethod(SoapAction="uri:InformesRedHidraulicaManager/UnidadLineaPropietarioParcelasPdf")]
        public string UnidadLineaPropietarioParcelasPdf(
            bool   saltoPaginaUnidad,
            string Unidades
        )
        {
            // A new generator per call keeps one request's state out of the next.
            InformeUnidadLineaPropietarioParcelas informe = new InformeUnidadLineaPropietarioParcelas();
            return informe.GenerarPdf(
                saltoPaginaUnidad,
                Unidades
            );
        }


        [SoapMethod(SoapAction="uri:InformesRedHidraulicaManager/UnidadLineaHidranteXls")]
        public string UnidadLineaHidranteXls(
            bool   IncluirLecturas,
            string TipoUsuario,
            string NivelInfo
        )
        {
            ExcelUnidadLineaHidrante excel = new ExcelUnidadLineaHidrante();
            // The three arguments go through in the same order they were received.
            return excel.GenerarXls(
                IncluirLecturas,
                TipoUsuario,
                NivelInfo
            );
        }


        [SoapMethod(SoapAction="uri:InformesRedHidraulicaManager/ExcelHidrantesUsosParcelasHuerfanosXls")]
        public string ExcelHidrantesUsosParcelasHuerfanosXls()
        {
            ExcelHidrantesUsosParcelasHuerfanos excel = new ExcelHidrantesUsosParcelasHuerfanos();
            // This report takes no caller input; its contents depend only on what the generator
            // reads itself.
            return excel.GenerarXls();
        }
    }
}
