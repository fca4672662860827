/*
 * Exposes report generation as SOAP methods on a remotable object. Each method creates a new
 * report builder, passes its string arguments through unchanged, and returns the string that
 * builder produces. Apart from a static logger, no state is kept between calls, so the methods can
 * be called in any order. PDF or spreadsheet output is chosen by separate methods, except for the
 * community surface report, which takes a format argument.
 */
using System;
using log4net;
using log4net.Config;
using log4net.Util;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
    /// <summary>
    /// Deriving from MarshalByRefObject makes remote clients call through a proxy while the work
    /// runs where the object is hosted; SoapType sets the XML namespace used for the type in SOAP
    /// messages.
    /// </summary>
    [SoapType(XmlNamespace = "uri:InformeParcelasManager")]
    public class InformeParcelasManager : MarshalByRefObject
    {
        /// <summary>
        /// Each SoapAction joins the type's namespace with the method name, so renaming a method
        /// without updating its action string breaks that pattern.
        /// </summary>
        [SoapMethod(SoapAction = "uri:InformeParcelasManager/ResumenParcelasPdf")]
        public string ResumenParcelasPdf(string where)
        {
            ResumenParcelas resumen = new ResumenParcelas();
            return resumen.GenerarPdf(where);
        }

        [SoapMethod(SoapAction = "uri:InformeParcelasManager/SuperficieComunidad")]
        public string SuperficieComunidad(string agrupadoPor, string tipoInforme)
        {
            SuperficieComunidad superficie = new SuperficieComunidad();
            // string.Equals is ordinal and case-sensitive, so only the exact value "pdf" gives
            // PDF, while "PDF", an empty string or any other value yields the spreadsheet; a null
            // tipoInforme throws NullReferenceException after the builder is created but before
            // any report is generated.
            if (tipoInforme.Equals("pdf"))
            {
                return superficie.GenerarPdf(agrupadoPor);
            }
            else
            {
                return superficie.GenerarXls(agrupadoPor);
            }
        }

        [SoapMethod(SoapAction = "uri:InformeParcelasManager/GenerarPdf")]
        public string GenerarPdf(string idUsuario, string tipoUsuario)
        {
            // The argument order here is idUsuario then tipoUsuario, the reverse of the other
            // per-user methods, so it must stay as it is when forwarding.
            return new InformeParajeParcelasUsos().GenerarPdf(idUsuario, tipoUsuario);
        }

        [SoapMethod(SoapAction = "uri:InformeParcelasManager/CultivosPorUsuario")]
        public string CultivosPorUsuario(string tipoUsuario, string idUsuario, string agrupadoPor, string idUnidad)
        {
            InformeCultivos informeCultivo = new InformeCultivos();
            // All four arguments are forwarded in the same order they arrive.
            return informeCultivo.GenerarPorUsuarioPdfOrdenadoPor(tipoUsuario, idUsuario, agrupadoPor, idUnidad);
        }

        [SoapMethod(SoapAction = "uri:InformeParcelasManager/CultivosPorUsuarioAgrupadoXLS")]
        public string CultivosPorUsuarioAgrupadoXLS(string tipoUsuario, string idUsuario, string agrupadoPor, string idUnidad)
        {
            InformeCultivosXLS informeCultivo = new InformeCultivosXLS();
            return informeCultivo.GenerarPorUsuarioXLSAgrupado(tipoUsuario, idUsuario, agrupadoPor, idUnidad);
        }

        [SoapMethod(SoapAction="uri:InformeParcelasManager/CultivosTotalizado")]
        public string CultivosTotalizado(string agrupadoPor)
        {
            InformeCultivos informeCultivo = new InformeCultivos();
            return informeCultivo.GenerarTotalizadoPdf(agrupadoPor);
        }

        [SoapMethod(SoapAction="uri:InformeParcelasManager/CultivosReducido")]
        public string CultivosReducido(string tipoUsuario, string idUsuario, string idLineaHidraulica, 
            string opNumCultivos, string fecha)
        {
            InformeCultivos informeCultivo = new InformeCultivos();
            // The reduced report forwards all five arguments, including fecha, as plain strings
            // with no parsing here.
            return informeCultivo.GenerarPorUsuarioPdf(tipoUsuario, idUsuario, idLineaHidraulica, opNumCultivos, fecha);
        }

        [SoapMethod(SoapAction = "uri:InformeParcelasManager/CultivosReducidoXLS")]
        public string CultivosReducidoXLS(string tipoUsuario, string idUsuario, string idLineaHidraulica,
            string opNumCultivos, string fecha)
        {
            InformeCultivos informeCultivo = new InformeCultivos();
            // The spreadsheet version of the reduced report uses InformeCultivos, not
            // InformeCultivosXLS, with the same five arguments in the same order as the PDF
            // version.
            return informeCultivo.GenerarPorUsuarioXLS(tipoUsuario, idUsuario, idLineaHidraulica, opNumCultivos, fecha);
        }

        [SoapMethod(SoapAction = "uri:InformeParcelasManager/GenerarParcelasParajesPdf")]
        public string GenerarParcelasParajesPdf(string where)
        {
            InformeParcelasParajes parajes = new InformeParcelasParajes();
            return parajes.GenerarPDF(where);
        }

        [SoapMethod(SoapAction = "uri:InformeParcelasManager/GenerarXlsParcelasINE")]
        public string GenerarXlsParcelasINE()
        {

            ExcelINE excel = new ExcelINE();
            return excel.GenerarXls();

        }

        [SoapMethod(SoapAction = "uri:InformeParcelasManager/GenerarXlsParcelas")]
        public string GenerarXlsParcelas(string incTipoUsuario, bool incTipoRiego, string where)
        {

            ExcelParcelas excel = new ExcelParcelas();
            // incTipoRiego is the only bool parameter in this class; the other arguments are
            // passed on as strings.
            return excel.GenerarXls(incTipoUsuario, incTipoRiego, where);

        }

        [SoapMethod(SoapAction = "uri:InformeParcelasManager/GenerarXlsParcelasSIGNoAdor")]
        public string GenerarXlsParcelasSIGNoAdor(string listaParcelas)
        {
            // The raw list is logged at debug level before the export, and string concatenation
            // turns a null list into an empty suffix rather than throwing.
            _logger.Debug("GenerarXlsParcelasSIGNoAdor " + listaParcelas);

            ExcelParcelas excel = new ExcelParcelas();
            return excel.GenerarXlsSIGNoAdor(listaParcelas);

        }


        [SoapMethod(SoapAction = "uri:InformeParcelasManager/GenerarXlsUsosInactivos")]
        public string GenerarXlsUsosInactivos()
        {

            ExcelUsosInactivos excel = new ExcelUsosInactivos();
            return excel.GenerarXls();

        }

        [SoapMethod(SoapAction = "uri:InformeParcelasManager/GenerarPropietariosParcelasPdf")]
        public string GenerarPropietariosParcelasPdf(string AgruparPor, string where)
        {

            InformePropietariosParcelas ipp = new InformePropietariosParcelas();
            return ipp.GenerarPDF(AgruparPor, where);

        }

        [SoapMethod(SoapAction = "uri:InformeParcelasManager/GenerarNHXLS")]
        public string GenerarNHXLS()
        {
            // This export takes no arguments and reuses the grouped-spreadsheet builder class.
            InformeCultivosXLS informeCultivos = new InformeCultivosXLS();
            return informeCultivos.GenerarNHXLS();
        }
                    

        /// <summary>
        /// A single static logger with a fixed name is shared by all instances, including every
        /// proxy-served call.
        /// </summary>
        static readonly ILog _logger = LogManager.GetLogger("InformeParcelasManager");
        
    }
}
