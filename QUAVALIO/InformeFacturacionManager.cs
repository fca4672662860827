/*
 * Exposes invoice reporting over .NET Remoting with SOAP metadata: each public method builds a
 * fresh report or spreadsheet worker and returns that worker's String result unchanged. Invoice
 * PDFs go to InformeFacturacion, annual invoice PDFs to InformeFacturacionAnual, summary listings
 * to InformeListadosFacturacion, and spreadsheets to ExcelFacturacion or ExcelAnual. Receipts go
 * to Recibo. The manager keeps no fields, so no state carries from one remote call to the next,
 * and no call order is required. The only per-call setup is in the email variant, which must name
 * the PDF before generating it.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Metadata;
using QUAVALIO;

namespace QUAVALIO
{
    /// <summary>
    /// Deriving from MarshalByRefObject means remote clients hold a proxy and every call runs in
    /// the hosting domain rather than on a copy. The SoapType and SoapMethod attributes fix the XML
    /// namespace and SOAPAction values that SOAP clients must send, so renaming them breaks
    /// existing callers.
    /// </summary>
    [SoapType(XmlNamespace = "uri:InformeFacturacionManager")]
    public class InformeFacturacionManager : MarshalByRefObject
    {
        /// <summary>
        /// Forwards all 26 arguments to InformeFacturacion.GenerarPdfFacturas in the same
        /// positional order. Most are Booleans, so the compiler cannot catch two swapped flags. Any
        /// reorder here or in the callee must be mirrored in both places and in the email variant
        /// below.
        /// </summary>
        [SoapMethod(SoapAction = "uri:InformeFacturacionManager/GenerarPdfFacturas")]
        public String GenerarPdfFacturas(String facturacion,
                                       String fechaInicio,
                                       String fechaFin,
                                       String fechaEmision,
                                       Int32 idFacturacion,
                                       Boolean logotipo,
                                       Boolean impreso,
                                       Boolean grafico,
                                       Boolean sinSaltoDetalles,
                                       Boolean peticionesParcela,
                                       Boolean peticionesHidrante,
                                       Boolean contadores,
                                       Boolean gastosUsos,
                                       Boolean gastosUsuarios,
                                       Boolean gastosConsumo,
                                       Boolean gastosHaRiego,
                                       Boolean gastosParcela,
                                       String opContentDetalle,
                                       Boolean incRteFacturas,
                                       Boolean incCodDIR3,
                                       Boolean incCodUser,
                                       Int32 orden,
                                       String listaUsuarios,
                                       String listaGastosUsos,
                                       Boolean dobleCara,
                                       Boolean parajeParcelaContadores)
        {
            // A new instance per call keeps each request's options and output isolated, because
            // the manager itself holds nothing.
            InformeFacturacion informeFacturacion = new InformeFacturacion();
            // The returned String is passed back to the remote caller as is, with no checking or
            // wrapping.
            return informeFacturacion.GenerarPdfFacturas(facturacion,
                                                         fechaInicio,
                                                         fechaFin,
                                                         fechaEmision,
                                                         idFacturacion,
                                                         logotipo,
                                                         impreso,
                                                         grafico,
                                                         sinSaltoDetalles,
                                                         peticionesParcela,
                                                         peticionesHidrante,
                                                         contadores,
                                                         gastosUsos,
                                                         gastosUsuarios,
                                                         gastosConsumo,
                                                         gastosHaRiego,
                                                         gastosParcela,
                                                         opContentDetalle,
                                                         incRteFacturas,
                                                         incCodDIR3,
                                                         incCodUser,
                                                         orden,
                                                         listaUsuarios,
                                                         listaGastosUsos,
                                                         dobleCara,
                                                         parajeParcelaContadores);
        }

        /// <summary>
        /// Takes the same leading 25 parameters as GenerarPdfFacturas, but its last parameter is
        /// customNamePDF instead of parajeParcelaContadores. That option therefore cannot be turned
        /// on through this endpoint.
        /// </summary>
        [SoapMethod(SoapAction = "uri:InformeFacturacionManager/GenerarPdfFacturaEmail")]
        public String GenerarPdfFacturaEmail(String facturacion,
                                         String fechaInicio,
                                         String fechaFin,
                                         String fechaEmision,
                                         Int32 idFacturacion,
                                         Boolean logotipo,
                                         Boolean impreso,
                                         Boolean grafico,
                                         Boolean sinSaltoDetalles,
                                         Boolean peticionesParcela,
                                         Boolean peticionesHidrante,
                                         Boolean contadores,
                                         Boolean gastosUsos,
                                         Boolean gastosUsuarios,
                                         Boolean gastosConsumo,
                                         Boolean gastosHaRiego,
                                         Boolean gastosParcela,
                                         String opContentDetalle,
                                         Boolean incRteFacturas,
                                         Boolean incCodDIR3,
                                         Boolean incCodUser,
                                         Int32 orden,
                                         String listaUsuarios,
                                         String listaGastosUsos,
                                         Boolean dobleCara,
                                         String customNamePDF)
        {
            // The custom name is stored on this particular instance, so the same object must be
            // used for the generation call that follows.
            InformeFacturacion informeFacturacion = new InformeFacturacion();
            // Must run before GenerarPdfFacturas so the name is already set when the PDF is
            // produced. Calling it afterwards, or on another instance, would have no effect on
            // this output.
            informeFacturacion.SetCustomNamePDF(customNamePDF);

            // The final argument is fixed at false, in the position where GenerarPdfFacturas
            // forwards parajeParcelaContadores. Every other argument keeps the same order as in
            // the plain invoice endpoint.
            return informeFacturacion.GenerarPdfFacturas(facturacion,
                                                         fechaInicio,
                                                         fechaFin,
                                                         fechaEmision,
                                                         idFacturacion,
                                                         logotipo,
                                                         impreso,
                                                         grafico,
                                                         sinSaltoDetalles,
                                                         peticionesParcela,
                                                         peticionesHidrante,
                                                         contadores,
                                                         gastosUsos,
                                                         gastosUsuarios,
                                                         gastosConsumo,
                                                         gastosHaRiego,
                                                         gastosParcela,
                                                         opContentDetalle,
                                                         incRteFacturas,
                                                         incCodDIR3,
                                                         incCodUser,
                                                         orden,
                                                         listaUsuarios,
                                                         listaGastosUsos,
                                                         dobleCara,
                                                         false);
        }

        /// <summary>
        /// Unlike the PDF endpoints, idFacturacion arrives here as a String and is handed to
        /// ExcelFacturacion without parsing.
        /// </summary>
        [SoapMethod(SoapAction = "uri:InformeFacturacionManager/GenerarExcel")]
        public String GenerarExcel(String tipo, String idFacturacion)
        {
            // A new ExcelFacturacion is created for each request, and its GenerarXls result is
            // returned directly.
            ExcelFacturacion excelRecibos = new ExcelFacturacion();
            return excelRecibos.GenerarXls(tipo, idFacturacion);
        }

        /// <summary>
        /// All seven arguments go to Recibo.GenerarPdf in declaration order. The where text,
        /// numprimerrecibo and the two date strings are forwarded untouched, so any validation or
        /// formatting is left to Recibo.
        /// </summary>
        [SoapMethod(SoapAction = "uri:InformeFacturacionManager/GenerarRecibo")]
        public String GenerarRecibo(String tipo, String idFacturacion, String where, Int32 numprimerrecibo, String fExpedicion, String fVencimiento, String opConcepto)
        {
            // A fresh Recibo per call means receipt settings from one request cannot leak into
            // another.
            Recibo recibo = new Recibo();
            return recibo.GenerarPdf(tipo, idFacturacion, where, numprimerrecibo, fExpedicion, fVencimiento, opConcepto);
        }

        /// <summary>
        /// The four listing endpoints that follow share one pattern. Each takes only the numeric
        /// billing id, creates its own InformeListadosFacturacion, and calls the report method of
        /// the same name.
        /// </summary>
        [SoapMethod(SoapAction = "uri:InformeFacturacionManager/GenerarPdfListadoFacturas")]
        public String GenerarPdfListadoFacturas(Int32 idFacturacion)
        {
            // The worker is not reused across the listing endpoints, so requests for different
            // listings never share an instance.
            InformeListadosFacturacion informeListados = new InformeListadosFacturacion();
            return informeListados.GenerarPdfListadoFacturas(idFacturacion);
        }

        /// <summary>
        /// Forwards idFacturacion to the totals report and returns its String result without
        /// changes.
        /// </summary>
        [SoapMethod(SoapAction = "uri:InformeFacturacionManager/GenerarPdfTotalesFacturacion")]
        public String GenerarPdfTotalesFacturacion(Int32 idFacturacion)
        {
            InformeListadosFacturacion informeListados = new InformeListadosFacturacion();
            return informeListados.GenerarPdfTotalesFacturacion(idFacturacion);
        }

        /// <summary>
        /// Forwards idFacturacion to the special-expense report for uses with users and returns its
        /// result as is.
        /// </summary>
        [SoapMethod(SoapAction = "uri:InformeFacturacionManager/GenerarPdfGastosEspecialesUsosConUsuarios")]
        public String GenerarPdfGastosEspecialesUsosConUsuarios(Int32 idFacturacion)
        {
            InformeListadosFacturacion informeListados = new InformeListadosFacturacion();
            return informeListados.GenerarPdfGastosEspecialesUsosConUsuarios(idFacturacion);
        }

        /// <summary>
        /// Forwards idFacturacion to the special-expense report for users and returns its result as
        /// is.
        /// </summary>
        [SoapMethod(SoapAction = "uri:InformeFacturacionManager/GenerarPdfGastosEspecialesUsuarios")]
        public String GenerarPdfGastosEspecialesUsuarios(Int32 idFacturacion)
        {
            InformeListadosFacturacion informeListados = new InformeListadosFacturacion();
            return informeListados.GenerarPdfGastosEspecialesUsuarios(idFacturacion);
        }

        /// <summary>
        /// Forwards idFacturacion to the special-expense report for consumption and returns its
        /// result as is.
        /// </summary>
        [SoapMethod(SoapAction = "uri:InformeFacturacionManager/GenerarPdfGastosEspecialesConsumo")]
        public String GenerarPdfGastosEspecialesConsumo(Int32 idFacturacion)
        {
            InformeListadosFacturacion informeListados = new InformeListadosFacturacion();
            return informeListados.GenerarPdfGastosEspecialesConsumo(idFacturacion);
        }

        /// <summary>
        /// Takes no parameters, so whatever scope the annual spreadsheet covers is decided entirely
        /// inside ExcelAnual.GenerarXls.
        /// </summary>
        [SoapMethod(SoapAction = "uri:InformeFacturacionManager/GenerarExcelAnual")]
        public string GenerarExcelAnual()
        {
            // A new ExcelAnual is built for each call, and its result is returned unchanged.
            ExcelAnual excelAnual = new ExcelAnual();
            return excelAnual.GenerarXls();
        }

        /// <summary>
        /// This is the annual counterpart of GenerarPdfFacturas. It has no billing text, dates,
        /// idFacturacion, incCodDIR3, incCodUser or parajeParcelaContadores, so it exposes only 18
        /// of the 26 options.
        /// </summary>
        [SoapMethod(SoapAction = "uri:InformeFacturacionManager/GenerarPDFFacturasAnual")]
        public String GenerarPDFFacturasAnual(Boolean logotipo,
                                       Boolean impreso,
                                       Boolean grafico,
                                       Boolean sinSaltoDetalles,
                                       Boolean peticionesParcela,
                                       Boolean peticionesHidrante,
                                       Boolean contadores,
                                       Boolean gastosUsos,
                                       Boolean gastosUsuarios,
                                       Boolean gastosConsumo,
                                       Boolean gastosHaRiego,
                                       Boolean gastosParcela,
                                       String opContentDetalle,
                                       Boolean incRteFacturas,
                                       Int32 orden,
                                       String listaUsuarios,
                                       String listaGastosUsos,
                                       Boolean dobleCara)
        {
            // Delegates to InformeFacturacionAnual rather than InformeFacturacion. The remaining
            // flags are forwarded in their declared order, so they must stay aligned with that
            // class's signature.
            InformeFacturacionAnual informeFacturacion = new InformeFacturacionAnual();
            return informeFacturacion.GenerarPdfFacturas(logotipo,
                                                         impreso,
                                                         grafico,
                                                         sinSaltoDetalles,
                                                         peticionesParcela,
                                                         peticionesHidrante,
                                                         contadores,
                                                         gastosUsos,
                                                         gastosUsuarios,
                                                         gastosConsumo,
                                                         gastosHaRiego,
                                                         gastosParcela,
                                                         opContentDetalle,
                                                         incRteFacturas,
                                                         orden,
                                                         listaUsuarios,
                                                         listaGastosUsos,
                                                         dobleCara);
        }
    }

}
