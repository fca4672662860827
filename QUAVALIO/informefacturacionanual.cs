/*
 * Writes batches of water-billing invoices into one PDF file. Each public generator creates a file
 * under the temporary path, loads the community record and fetches invoice rows. For every invoice
 * it writes a header, a client block, summary tables, totals, a bank or e-invoice note, free text
 * and optional detail pages. All output goes through the shared pdf_documento: CrearTabla returns
 * an integer handle that the later row calls receive until CerrarTabla. Labels are read once by
 * the constructor, and generators set the flag fields and gasto lists that the section methods
 * read.
 */
using System;
using System.Collections;
using log4net;
using iTextSharp.text.pdf;
using iTextSharp.text;

namespace QUAVALIO
{
	public class InformeFacturacionAnual : CapaNegocioBase
    {
		private static readonly ILog _logger = LogManager.GetLogger("InformeFacturacionAnual");

		/// <summary>
		/// Heading and label texts printed in the PDF. The constructor fills each one from the
		/// label XML using a key equal to the field name, and the section methods only read them.
		/// Adding a label therefore means adding both the field assignment in the constructor and
		/// the key in the XML files.
		/// </summary>
		private string CabFacturacion;
        private string CabComunidad;
        private string CabNombreFacturacion;
        private string CabFechaInicio;
        private string CabFechaFin;
        private string CabEmision;
        private string CabNumFactura;
        private string CabUsuario;
        private string CabImporteConsumo;
        private string CabImporteGastos;
        private string CabTotalFactura;
        private string CabHojaResumen;
        private string CabTitular;
        private string CabNif;
        private string CabDireccion;
        private string CabPoblacion;
        private string CabProvincia;
        private string CabTfno;
        private string CabDatosFactura;
        private string CabFechaEmision;
        private string CabFechaVencimiento;
        private string CabPeriodo;
        private string CabCargoEnCuenta;
        private string CabNumeroCuenta;
        private string CabNombreBanco;
        private string CabSinCargoEnCuenta;
        private string CabFacturacionContadores;
        private string CabFacturacionAcequias;
        private string CabTipoUso;
        private string CabHa;
        private string CabConsumoM3Ha;
        private string CabImporteTotal;
        private string CabUsoAgricola;
        private string CabUsoGanadero;
        private string CabUsoIndustrial;
        private string CabUsoUrbano;
        private string CabGastosEspecialesUsuario;
        private string CabConcepto;
        private string CabCantidad;
        private string CabPrecio;
        private string CabPrecioAgua;
        private string CabTotal;
        private string CabTotalConsumo;
        private string CabTotalGasto;
        private string CabGastosEspecialesUsos;
        private string CabNombre;
        private string CabTipo;
        private string CabHaUsos;
        private string CabGastosEspecialesDerrama;
        private string CabTipoGasto;
        private string CabHasM3;
        private string CabLimiteInferior;
        private string CabLimiteSuperior;
		private string CabConsumo;
		private string CabGastosHaRiego;
		private string CabSuperficie;
		private string CabGastosParcela;
		/// <summary>
		/// Free text read from the XML key TxtLibre. escribirTxtLibre prints it justified in small
		/// type right after the bank block of every invoice, in each generator that writes invoices
		/// here.
		/// </summary>
		string tmpTxtLibre;

        /// <summary>
        /// Column headings used only by the ha/riego detail table. Like CabGastosHaRiego, they are
        /// read through GetSetCadenaXml with a built-in default text as the fourth argument.
        /// </summary>
        private string CabLinea;
        private string CabHidrante;
        /// <summary>
        /// Full path of the output file: the temporary folder from Utilidades.GetPathTmp followed
        /// by nameFilePdf. Generators return only nameFilePdf, so a caller has to rebuild the path
        /// from the temporary folder to reach the file. Every generator call on the same instance
        /// overwrites both fields.
        /// </summary>
        private string filePdf = "";
        private string nameFilePdf = "";

        /// <summary>
        /// Spanish culture used by nearly every numeric format here. With es-ES, 12345.5 formatted
        /// as #,0.00 becomes 12.345,50, because the group separator is a period and the decimal
        /// separator a comma. Dates printed with ToShortDateString, and the amounts in
        /// datosTotalFactura, do not receive it and follow the thread's current culture instead.
        /// </summary>
        private IFormatProvider cultura = null;

        /// <summary>
        /// Detail switches, copied from the generator arguments before any invoice is written. A
        /// detail block is added only when its switch is set and its summary section returned a
        /// positive total. The consumo-derrama and ha/riego blocks test instead for a total of zero
        /// or more.
        /// </summary>
        private bool IncluirDetalleGastosHaRiego = false;
        private bool IncluirDetalleGastosConsumo = false;
        private bool IncluirDetalleGastosUsos = false;
        private bool IncluirDetalleGastosUsuario = false;
        private bool IncluirDetalleGastosParcela = false;
        private bool IncluirDetallePeticionesParcela = false;
        private bool IncluirDetallePeticionesHidrante = false;
        private bool IncluirDetalleContadores = false;
        /// <summary>
        /// Selects the layout of the detail tables. The exact text normal chooses the simple
        /// methods, and any other value chooses the complete ones. The test uses string.Equals, so
        /// it is case-sensitive.
        /// </summary>
        private string OpcionContenidoDetalle = "normal";
        /// <summary>
        /// Records that the single page break used when SinSaltoDetalles is set has already been
        /// made. The first detail block that makes that break sets it to true, and nothing in this
        /// class clears it again. Later invoices written by the same instance therefore do not get
        /// that extra break.
        /// </summary>
        private bool SaltoPaginaHojaResumenDetalle = false;
        /// <summary>
        /// When true, the detail methods skip their own page breaks, so details follow the summary
        /// in the same flow. The generators then break the page once before the first detail block,
        /// guarded by SaltoPaginaHojaResumenDetalle.
        /// </summary>
        private bool SinSaltoDetalles = false;
        /// <summary>
        /// Set per run from the logotipo argument. cabeceraComunidadCliente reads it to put the
        /// logo image in the left half of the header and to right-align the community data in the
        /// right half.
        /// </summary>
        private bool ConLogotipo = false;
        private bool PapelImpreso = false;
        /// <summary>
        /// Set from the dobleCara argument and read only in GenerarPdfFacturas. When true, a blank
        /// page is inserted whenever the footer reports an odd current page after an invoice,
        /// evening out the page count before the next invoice starts.
        /// </summary>
        private bool DobleCara = false;
        /// <summary>
        /// Gastos especiales de usos of the facturacion being written, loaded with an empty
        /// selection filter. The usos summary and both usos detail methods iterate over this list
        /// and query each gasto's amounts for one user at a time.
        /// </summary>
        private System.Collections.ArrayList listaGastosEspecialesUsosFacturacion;
		/// <summary>
		/// Same query, but with the selection string passed by the caller. The usos detail methods
		/// use only its Count, as a gate: with no selected gasto they write nothing, and when any
		/// gasto is selected they iterate the full list above.
		/// </summary>
		private System.Collections.ArrayList listaGastosEspecialesUsosFacturacionSel;
		/// <summary>
		/// Gastos especiales de parcela of the facturacion being written. The parcela summary and
		/// both parcela detail methods iterate over it and query each entry for one user.
		/// </summary>
		private System.Collections.ArrayList listaGastosEspecialesParcelaFacturacion;

		/// <summary>
		/// Single PDF writer shared by the whole instance. Table handles are plain integers from
		/// CrearTabla, and cell colour and font size are set on it just before rows are written.
		/// Section methods must therefore run one at a time, in document order, and must not be
		/// interleaved across tables.
		/// </summary>
		private Pdf pdf_documento;
		/// <summary>
		/// Footer object, created anew in GenerarPdfFacturas. That method gives it each invoice's
		/// id before the invoice content and reads its current page number for the double-sided
		/// padding.
		/// </summary>
		private PiePaginaInforme pie;

        /// <summary>
        /// Loads every label before any PDF work, so the section methods never read the XML
        /// themselves. Only the writer object is created at the end; no output file exists until a
        /// generator runs.
        /// </summary>
        public InformeFacturacionAnual() {

			// If InformeFacturacionPersonalizado.xml exists in the XML path, that file is read
			// instead of InformeFacturacion.xml for every key below. The two files are not merged
			// key by key.
			string xmlFile = "InformeFacturacion.xml";
			string path = Utilidades.GetPathXML();
			if (System.IO.File.Exists(path + "InformeFacturacionPersonalizado.xml"))
			{
				xmlFile = "InformeFacturacionPersonalizado.xml";
			}

			// All labels come from the es section of the chosen file. The Spanish culture used for
			// numbers is fixed here rather than taken from the thread.
			string identificador = "es";
			cultura = new System.Globalization.CultureInfo("es-ES", true);
			this.CabFacturacion = Utilidades.GetCadenaXml(xmlFile, identificador, "CabFacturacion");
			this.CabComunidad = Utilidades.GetCadenaXml(xmlFile, identificador, "CabComunidad");
            // CabTfno, CabSinCargoEnCuenta and the labels read near the end of the constructor go
            // through GetSetCadenaXml, which takes a fourth argument with a default text; for
            // these two the default is empty. All other labels use GetCadenaXml, which takes no
            // default.
            this.CabTfno = Utilidades.GetSetCadenaXml(xmlFile, identificador, "CabTfno", "");
			this.CabNombreFacturacion = Utilidades.GetCadenaXml(xmlFile, identificador, "CabNombreFacturacion");
			this.CabFechaInicio = Utilidades.GetCadenaXml(xmlFile, identificador, "CabFechaInicio");
			this.CabFechaFin = Utilidades.GetCadenaXml(xmlFile, identificador, "CabFechaFin");
			this.CabEmision = Utilidades.GetCadenaXml(xmlFile, identificador, "CabEmision");
			this.CabNumFactura = Utilidades.GetCadenaXml(xmlFile, identificador, "CabNumFactura");
			this.CabUsuario = Utilidades.GetCadenaXml(xmlFile, identificador, "CabUsuario");
			this.CabImporteConsumo = Utilidades.GetCadenaXml(xmlFile, identificador, "CabImporteConsumo");
			this.CabImporteGastos = Utilidades.GetCadenaXml(xmlFile, identificador, "CabImporteGastos");
			this.CabTotalFactura = Utilidades.GetCadenaXml(xmlFile, identificador, "CabTotalFactura");
			this.CabHojaResumen = Utilidades.GetCadenaXml(xmlFile, identificador, "CabHojaResumen");
			this.CabTitular = Utilidades.GetCadenaXml(xmlFile, identificador, "CabTitular");
			this.CabNif = Utilidades.GetCadenaXml(xmlFile, identificador, "CabNif");
			this.CabDireccion = Utilidades.GetCadenaXml(xmlFile, identificador, "CabDireccion");
			this.CabPoblacion = Utilidades.GetCadenaXml(xmlFile, identificador, "CabPoblacion");
			this.CabProvincia = Utilidades.GetCadenaXml(xmlFile, identificador, "CabProvincia");
			this.CabDatosFactura = Utilidades.GetCadenaXml(xmlFile, identificador, "CabDatosFactura");
			this.CabFechaEmision = Utilidades.GetCadenaXml(xmlFile, identificador, "CabFechaEmision");
			this.CabFechaVencimiento = Utilidades.GetCadenaXml(xmlFile, identificador, "CabFechaVencimiento");
            this.CabCargoEnCuenta = Utilidades.GetCadenaXml(xmlFile, identificador, "CabCargoEnCuenta");
            this.CabNombreBanco = Utilidades.GetCadenaXml(xmlFile, identificador, "CabNombreBanco");
            this.CabNumeroCuenta = Utilidades.GetCadenaXml(xmlFile, identificador, "CabNumeroCuenta");
            this.CabSinCargoEnCuenta = Utilidades.GetSetCadenaXml(xmlFile, identificador, "CabSinCargoEnCuenta", "");
            this.CabFacturacionContadores = Utilidades.GetCadenaXml(xmlFile, identificador, "CabFacturacionContadores");
			this.CabFacturacionAcequias = Utilidades.GetCadenaXml(xmlFile, identificador, "CabFacturacionAcequias");
			this.CabTipoUso = Utilidades.GetCadenaXml(xmlFile, identificador, "CabTipoUso");
			this.CabConsumo = Utilidades.GetCadenaXml(xmlFile, identificador, "CabConsumo");
			this.CabHa = Utilidades.GetCadenaXml(xmlFile, identificador, "CabHa");
			this.CabConsumoM3Ha = Utilidades.GetCadenaXml(xmlFile, identificador, "CabConsumoM3Ha");
			this.CabImporteTotal = Utilidades.GetCadenaXml(xmlFile, identificador, "CabImporteTotal");
			this.CabPrecioAgua = Utilidades.GetCadenaXml(xmlFile, identificador, "CabPrecioAgua");
			this.CabUsoAgricola = Utilidades.GetCadenaXml(xmlFile, identificador, "CabUsoAgricola");
			this.CabUsoGanadero = Utilidades.GetCadenaXml(xmlFile, identificador, "CabUsoGanadero");
			this.CabUsoIndustrial = Utilidades.GetCadenaXml(xmlFile, identificador, "CabUsoIndustrial");
			this.CabUsoUrbano = Utilidades.GetCadenaXml(xmlFile, identificador, "CabUsoUrbano");
			this.CabGastosEspecialesUsuario = Utilidades.GetCadenaXml(xmlFile, identificador, "CabGastosEspecialesUsuario");
			this.CabCantidad = Utilidades.GetCadenaXml(xmlFile, identificador, "CabCantidad");
			this.CabConcepto = Utilidades.GetCadenaXml(xmlFile, identificador, "CabConcepto");

			this.CabPrecio = Utilidades.GetCadenaXml(xmlFile, identificador, "CabPrecio");
			this.CabTotal = Utilidades.GetCadenaXml(xmlFile, identificador, "CabTotal");
			this.CabTotalConsumo = Utilidades.GetCadenaXml(xmlFile, identificador, "CabTotalConsumo");
			this.CabTotalGasto = Utilidades.GetCadenaXml(xmlFile, identificador, "CabTotalGasto");
			this.CabGastosEspecialesUsos = Utilidades.GetCadenaXml(xmlFile, identificador, "CabGastosEspecialesUsos");
			this.CabNombre = Utilidades.GetCadenaXml(xmlFile, identificador, "CabNombre");
			this.CabTipo = Utilidades.GetCadenaXml(xmlFile, identificador, "CabTipo");
			this.CabHaUsos = Utilidades.GetCadenaXml(xmlFile, identificador, "CabHaUsos");
			this.CabGastosEspecialesDerrama = Utilidades.GetCadenaXml(xmlFile, identificador, "CabGastosEspecialesDerrama");
			this.CabTipoGasto = Utilidades.GetCadenaXml(xmlFile, identificador, "CabTipoGasto");
			this.CabHasM3 = Utilidades.GetCadenaXml(xmlFile, identificador, "CabHasM3");
			this.CabLimiteInferior = Utilidades.GetCadenaXml(xmlFile, identificador, "CabLimiteInferior");
			this.CabLimiteSuperior = Utilidades.GetCadenaXml(xmlFile, identificador, "CabLimiteSuperior");
			this.tmpTxtLibre = Utilidades.GetCadenaXml(xmlFile, identificador, "TxtLibre");
			// The labels for the ha/riego, parcela and hydrant tables carry visible default texts.
			// For example, CabSuperficie defaults to Sup., and CabPeriodo defaults to the caption
			// that rellenardatosFactura prints before the invoice period.
			this.CabGastosHaRiego = Utilidades.GetSetCadenaXml(xmlFile, identificador, "CabGastosHaRiego", "Gastos Ha/Riego");
			this.CabSuperficie = Utilidades.GetSetCadenaXml(xmlFile, identificador, "CabSuperficie", "Sup.");
			this.CabGastosParcela = Utilidades.GetSetCadenaXml(xmlFile, identificador, "CabGastosParcela", "Gastos Parcela");
			this.CabLinea = Utilidades.GetSetCadenaXml(xmlFile, identificador, "CabLinea", "Línea Hid.");
			this.CabHidrante = Utilidades.GetSetCadenaXml(xmlFile, identificador, "CabHidrante", "Hidrante");
			this.CabPeriodo = Utilidades.GetSetCadenaXml(xmlFile, identificador, "CabPeriodo", "Fecha Facturación:");

			// Only the writer object is created here. Each generator later calls CrearPdf with its
			// own temporary path and then AbrirPdf before writing.
			pdf_documento = new Pdf();
        }

		/// <summary>
		/// Adds the consumption chart below the totals, as a one-column left-aligned table holding
		/// the image. The argument is the file path returned by GraficoFactura.CreateChart, and
		/// both callers skip this method when that path is empty.
		/// </summary>
		private void IncluirGraficoEnFactura(string nameFileChart){
			
			int tablaPrincipal = pdf_documento.CrearTabla(1);
			ArrayList alineamientoCabeceraCeldas = new ArrayList();
			alineamientoCabeceraCeldas.Add("izquierda");	
			pdf_documento.SetAlignTabla(tablaPrincipal, alineamientoCabeceraCeldas);
			ArrayList celdas = new ArrayList();

			_logger.Debug("El nombre del fichero es " + nameFileChart);

			iTextSharp.text.Image LogoII = iTextSharp.text.Image.GetInstance(nameFileChart);
			// The chart is scaled to 25 percent of its native size, half the scale used for the
			// logo in the header.
			LogoII.ScalePercent(25f);
			celdas.Add(pdf_documento.CrearDatosCelda(LogoII));

			pdf_documento.CrearCeldasSinBorde(tablaPrincipal, celdas);
            pdf_documento.CerrarTabla(tablaPrincipal);
        }

        /// <summary>
        /// Writes the payment block after the totals. For a paper invoice it prints three lines:
        /// the direct-debit title, the bank caption with the bank name, and the due date. For an
        /// electronic invoice it prints only a fixed notice that the PDF is not the legal
        /// electronic invoice. It always returns true, and neither caller uses the value.
        /// </summary>
        public bool GenerarResumenBancos(FacturacionManager facturacionM, int idUsuario, string Vencimiento, bool electronica)
        {
            if (!electronica) {
                ArrayList arrDatosBanco = facturacionM.GetBancoByUsuarioFactura(idUsuario);
                string tituloBanco = "", nombreBanco = "", cuentaBanco = "";
                string tituloVencimiento = CabFechaVencimiento;
                // The due date arrives as text and is parsed with the current culture, then
                // printed in short form. Text that DateTime.Parse cannot read throws
                // FormatException, and nothing in the generator catches it.
                DateTime vencimientoF = DateTime.Parse(Vencimiento);
                string vencimiento = vencimientoF.ToShortDateString();
                // Only the first bank row returned for the user is used. With no bank row, the
                // title switches to the no-direct-debit label and both bank fields stay empty, so
                // the second line prints just a single space.
                if (arrDatosBanco.Count > 0)
                {
                    Hashtable tmpDatosBanco = null;
                    tmpDatosBanco = (Hashtable)arrDatosBanco[0];
                    tituloBanco = CabCargoEnCuenta;
                    nombreBanco = tmpDatosBanco["nombre"].ToString();
                    // cuentaBanco holds the CabNombreBanco label, not an account number. It
                    // becomes the caption printed before the bank name on the second line.
                    cuentaBanco = CabNombreBanco;
                }
                else
                {
                    tituloBanco = CabSinCargoEnCuenta;
                }

                // The three lines are written as separate one-cell rows of one table. The colour
                // is set to blanco before every row, as everywhere else in this class.
                int tablaBancos = pdf_documento.CrearTabla(1);

                ArrayList alineamientoCabeceraCeldasBanco = new ArrayList();
                alineamientoCabeceraCeldasBanco.Add("izquierda");
                pdf_documento.SetAlignTabla(tablaBancos, alineamientoCabeceraCeldasBanco);

                ArrayList celdasBanco = new ArrayList();
                celdasBanco.Add(pdf_documento.CrearDatosCelda(tituloBanco, ""));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaBancos, celdasBanco);

                celdasBanco = new ArrayList();
                celdasBanco.Add(pdf_documento.CrearDatosCelda(cuentaBanco, " " + nombreBanco));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaBancos, celdasBanco);

                celdasBanco = new ArrayList();
                celdasBanco.Add(pdf_documento.CrearDatosCelda(tituloVencimiento, " " + vencimiento));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaBancos, celdasBanco);


                pdf_documento.CerrarTabla(tablaBancos);
            }
            else {
                int tablaBancos = pdf_documento.CrearTabla(1);
                // The notice text is fixed in code rather than read from the label XML, so a
                // customised XML file does not change it. The due date is not printed for
                // electronic invoices.
                string textoEletronica = "FACTURA ELECTRÓNICA (representación pdf sin validez de factura electrónica)";
                ArrayList alineamientoCabeceraCeldasBanco = new ArrayList();
                alineamientoCabeceraCeldasBanco.Add("izquierda");
                pdf_documento.SetAlignTabla(tablaBancos, alineamientoCabeceraCeldasBanco);

                ArrayList celdasBanco = new ArrayList();
                celdasBanco.Add(pdf_documento.CrearDatosCelda(textoEletronica, ""));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaBancos, celdasBanco);

                pdf_documento.CerrarTabla(tablaBancos);
            }
            return true;
        }

        /// <summary>
        /// Writes the client block under the community header. A heading row comes first, then a
        /// two-column table with holder, NIF, billing period, invoice number and issue date on the
        /// left, and an address block on the right. In GenerarPdfFacturas both hashtables are the
        /// same invoice row, so every key read here must be a column of that row.
        /// </summary>
        public void rellenardatosFactura(Hashtable datosFactura, Hashtable datosCliente, Comunidad obj_comunidad, bool incRteFacturas)
        {
            int tablaCabecera = pdf_documento.CrearTabla(1);
            ArrayList celdas = new ArrayList();
            celdas.Add(pdf_documento.CrearDatosCelda(CabDatosFactura, ""));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tablaCabecera, celdas);
            pdf_documento.CerrarTabla(tablaCabecera);

            //Prepara Celdas datoscliente
            int tablaDatosCliente = pdf_documento.CrearTabla(2);
			// 52 and 48 are the relative widths of the left data column and the right address
			// column. The other two client-block methods use the same pair, so the blocks line up
			// across generators.
			float[] columnas = { 52f, 48f };
			pdf_documento.setAnchoDeColumnasTabla(tablaDatosCliente, columnas);

			ArrayList alineamientoDatosClienteCeldas = new ArrayList();
            alineamientoDatosClienteCeldas.Add("izquierda");	
            alineamientoDatosClienteCeldas.Add("izquierda");	
            pdf_documento.SetAlignTabla(tablaDatosCliente, alineamientoDatosClienteCeldas);

            celdas = new ArrayList();
            // The user name appears twice: after the holder label on the left, and as the first
            // line of the address block on the right. Street and number follow on the next row,
            // and postal code, town and province on the row after that.
            celdas.Add(pdf_documento.CrearDatosCelda(CabTitular + " ", datosCliente["usuario"].ToString()));
            celdas.Add(pdf_documento.CrearDatosCelda(datosCliente["usuario"].ToString()));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tablaDatosCliente, celdas);

            celdas = new ArrayList();
            celdas.Add(pdf_documento.CrearDatosCelda(CabNif + " ", datosCliente["nif"].ToString()));
            celdas.Add(pdf_documento.CrearDatosCelda(datosCliente["calle_numero"].ToString()));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tablaDatosCliente, celdas);

            // Start, end and issue dates are parsed with the current culture. Start and end are
            // printed as short dates joined by a spaced hyphen after CabPeriodo. The postal line
            // joins postal code, town name and province name with single spaces.
            DateTime fechaInicio = DateTime.Parse(datosFactura["fecha_inicio"].ToString());
            DateTime fechaFin = DateTime.Parse(datosFactura["fecha_fin"].ToString());
            DateTime fechaEmision = DateTime.Parse(datosFactura["fecha_emision"].ToString());
            string cpMunicipio = datosCliente["codigo_postal"].ToString() + " " + datosCliente["nombre_municipio"].ToString() + " " + datosCliente["nombre_provincia"].ToString();

            celdas = new ArrayList();
            celdas.Add(pdf_documento.CrearDatosCelda(CabPeriodo + " ", fechaInicio.ToShortDateString() + " - " + fechaFin.ToShortDateString()));
            celdas.Add(pdf_documento.CrearDatosCelda(cpMunicipio));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tablaDatosCliente, celdas);

            celdas = new ArrayList();
            celdas.Add(pdf_documento.CrearDatosCelda(CabNumFactura + " ", datosFactura["numero"].ToString()));
            // Every row passes exactly two cells, matching the two columns given to CrearTabla.
            // The right side of the invoice-number row is therefore filled with a single space.
            celdas.Add(pdf_documento.CrearDatosCelda(" "));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tablaDatosCliente, celdas);

            celdas = new ArrayList();
            celdas.Add(pdf_documento.CrearDatosCelda(CabFechaEmision + " ", fechaEmision.ToShortDateString()));

            // With incRteFacturas set, the right cell of the issue-date row holds a nested
            // one-column table in 7-point type. It contains a sender line with Rte: and the
            // community name, then the community's address, postal code, town and province.
            // Without it, the cell is a blank.
            if (incRteFacturas) {
                pdf_documento.SetTamanyoFuente(7);
                int tablaComunidad = pdf_documento.CrearTabla(1);
                float[] columnas2 = { 48f };
                pdf_documento.setAnchoDeColumnasTabla(tablaComunidad, columnas2);
                ArrayList celdasComunidad = new ArrayList();
                celdasComunidad.Add(pdf_documento.CrearDatosCelda("Rte: ", obj_comunidad.GetNombre()));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaComunidad, celdasComunidad);
                string cpMunicipioCom = obj_comunidad.GetDomicilio() + " - " + obj_comunidad.GetCodigoPostal().GetCodigo() + " " + obj_comunidad.GetMunicipio().GetNombre() + " - "
                                + obj_comunidad.GetMunicipio().GetProvincia().GetNombre();
                celdasComunidad = new ArrayList();
                celdasComunidad.Add(pdf_documento.CrearDatosCelda(cpMunicipioCom));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaComunidad, celdasComunidad);
                // The large font is restored before the nested table goes into the outer row, so
                // the issue-date row and later rows are not left at 7 points.
                pdf_documento.SetTamanyoFuenteGrande();
                celdas.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(tablaComunidad)));
             }
            else
                celdas.Add(pdf_documento.CrearDatosCelda(" "));

            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tablaDatosCliente, celdas);

            celdas = new ArrayList();
            // A closing row of two blank cells adds vertical space before the summary label that
            // follows.
            celdas.Add(pdf_documento.CrearDatosCelda(" "));
            celdas.Add(pdf_documento.CrearDatosCelda(" "));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tablaDatosCliente, celdas);
            pdf_documento.CerrarTabla(tablaDatosCliente);
		}

		/// <summary>
		/// Writes the top header of each invoice. It is a two-column table: one cell holds an inner
		/// one-column table with the community's name, CIF, address, postal line and phone with
		/// email, and the other holds either the logo or an empty cell.
		/// </summary>
		public void cabeceraComunidadCliente(Comunidad objComunidad)
        {
            int cabeceraFactura = pdf_documento.CrearTabla(2);
			float[] columnas = { 50f, 50f };
			pdf_documento.setAnchoDeColumnasTabla(cabeceraFactura, columnas);

			ArrayList alineamientoCabeceraCeldas = new ArrayList();
            alineamientoCabeceraCeldas.Add("izquierda");	
            alineamientoCabeceraCeldas.Add("derecha");	
            pdf_documento.SetAlignTabla(cabeceraFactura, alineamientoCabeceraCeldas);


            // The inner table is never closed with CerrarTabla. It is placed inside a cell of the
            // outer table through GetTabla further down.
            int datosComunidad = pdf_documento.CrearTabla(1);
			float[] columnas2 = { 50f };
			pdf_documento.setAnchoDeColumnasTabla(datosComunidad, columnas2);

			ArrayList alineamientoCeldas = new ArrayList();
            // With a logo, the community data sits in the right half and is right-aligned toward
            // the page edge. Without a logo, the data takes the left half, left-aligned, and the
            // right half stays empty.
            if(ConLogotipo == true) alineamientoCeldas.Add("derecha");
            else alineamientoCeldas.Add("izquierda");	
			pdf_documento.SetAlignTabla(datosComunidad, alineamientoCeldas);

			ArrayList celdas = new ArrayList();
            celdas.Add(pdf_documento.CrearDatosCelda(objComunidad.GetNombre()));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(datosComunidad, celdas);

            
            celdas = new ArrayList();
            celdas.Add(pdf_documento.CrearDatosCelda("C.I.F. " + objComunidad.GetNif()));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(datosComunidad, celdas);

            celdas = new ArrayList();
            celdas.Add(pdf_documento.CrearDatosCelda(objComunidad.GetDomicilio()));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(datosComunidad, celdas);

            celdas = new ArrayList();
            celdas.Add(pdf_documento.CrearDatosCelda(objComunidad.GetCodigoPostal().GetCodigo() + " " +
                                                     objComunidad.GetMunicipio().GetNombre() + " " +
                                                     objComunidad.GetMunicipio().GetProvincia().GetNombre()));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(datosComunidad, celdas);

            celdas = new ArrayList();
            // Phone and email share one line after the CabTfno label, joined by a spaced hyphen.
            celdas.Add(pdf_documento.CrearDatosCelda(CabTfno + " ", objComunidad.GetTelefono() + " - " + objComunidad.GetEmail()));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(datosComunidad, celdas);



            if (ConLogotipo == true) {
                celdas = new ArrayList();
                // The logo is loaded every time the header is written, from the fixed file
                // logoinformes.jpg in the upload folder under the server path, and scaled to half
                // size.
                iTextSharp.text.Image LogoII = iTextSharp.text.Image.GetInstance(Utilidades.GetPathServer() + "\\upload\\logoinformes.jpg");
                LogoII.ScalePercent(50f);

                celdas.Add(pdf_documento.CrearDatosCelda(LogoII));
                celdas.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(datosComunidad)));
            }
            else {
                celdas = new ArrayList();
                celdas.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(datosComunidad)));
                celdas.Add(pdf_documento.CrearDatosCelda(""));
            }

            // This is the only place in the class that writes rows with CeldasBordeAbajo; the
            // other single-row tables use borderless rows.
            pdf_documento.CeldasBordeAbajo(cabeceraFactura, celdas);

            pdf_documento.CerrarTabla(cabeceraFactura);
        }


		/// <summary>
		/// Lists the water requests of one user and invoice in the given date range. Each row shows
		/// hydrant, parcel code, start and end date and time, daily granted volume and consumption.
		/// Nothing at all is written, not even the title, when the query returns no rows.
		/// </summary>
		public void GenerarDetalleSimpleConcesiones(FacturacionConsumoManager facturacionM,
													int idUsuario,
													int idFactura,
													string fechaInicio,
													string fechaFin,
													int indexBucle,
													string nombre)
        {
            ArrayList listaConsumoConcesiones = facturacionM.GetConsumoConcesiones(fechaInicio, fechaFin, idUsuario, idFactura);
            if (listaConsumoConcesiones.Count > 0)
            {
                // Only the first detail of a series (indexBucle 0) starts a new page, and only
                // when SinSaltoDetalles is off. In the derrama loop, later gastos pass their loop
                // position and therefore follow on the same page.
                if (indexBucle == 0 && !SinSaltoDetalles) pdf_documento.NuevaPagina();
                Hashtable dettFacConsum;

                int tablaPrincipal = pdf_documento.CrearTabla(1);
                ArrayList celdas = new ArrayList();
                // nombre is either a period text built by the caller from the earliest and latest
                // request dates, or the derrama name in the derrama loop.
                celdas.Add(pdf_documento.CrearDatosCelda("Concesiones pertenecientes a " + nombre, ""));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaPrincipal, celdas);
                pdf_documento.CerrarTabla(tablaPrincipal);

                // Eight columns: six left-aligned text columns and the two volume columns
                // right-aligned, in the same order as the header cells below.
                int tablaConc = pdf_documento.CrearTabla(8);
				float[] columnas = { 18f, 22f, 13f, 10f, 13f, 10f, 10f, 10f };
				pdf_documento.setAnchoDeColumnasTabla(tablaConc, columnas);
				
				ArrayList alineamientoCabeceraCeldas = new ArrayList();
                alineamientoCabeceraCeldas.Add("izquierda");	
                alineamientoCabeceraCeldas.Add("izquierda");	
                alineamientoCabeceraCeldas.Add("izquierda");	
                alineamientoCabeceraCeldas.Add("izquierda");	
                alineamientoCabeceraCeldas.Add("izquierda");	
                alineamientoCabeceraCeldas.Add("izquierda");	
                alineamientoCabeceraCeldas.Add("derecha");	
                alineamientoCabeceraCeldas.Add("derecha");	
                pdf_documento.SetAlignTabla(tablaConc, alineamientoCabeceraCeldas);

                ArrayList celdasConc = new ArrayList();
                celdasConc.Add(pdf_documento.CrearDatosCelda("Hidrante", ""));
                celdasConc.Add(pdf_documento.CrearDatosCelda("Parcela", ""));
                celdasConc.Add(pdf_documento.CrearDatosCelda("Fecha Inicio", ""));
                celdasConc.Add(pdf_documento.CrearDatosCelda("Hora Inicio", ""));
                celdasConc.Add(pdf_documento.CrearDatosCelda("Fecha Fin", ""));
                celdasConc.Add(pdf_documento.CrearDatosCelda("Hora Fin", ""));
                celdasConc.Add(pdf_documento.CrearDatosCelda("m3/24h", ""));
                celdasConc.Add(pdf_documento.CrearDatosCelda("Consumo m3", ""));
                pdf_documento.SetColorCelda("blanco");
                // UnicasCeldasBordesArribaAbajo writes the column header row, as it does for every
                // header row of the data tables in this class; data rows use CrearCeldasSinBorde.
                pdf_documento.UnicasCeldasBordesArribaAbajo(tablaConc, celdasConc);
                for (int i = 0; i < listaConsumoConcesiones.Count; i++)
                {
                    dettFacConsum = (Hashtable)listaConsumoConcesiones[i];

                    DateTime fechaInicioR = DateTime.Parse(dettFacConsum["fecha_inicio_uso"].ToString());
                    DateTime fechaFinR = DateTime.Parse(dettFacConsum["fecha_fin_uso"].ToString());
                    DateTime horaInicioR = DateTime.Parse(dettFacConsum["hora_inicio_uso"].ToString());
                    DateTime horaFinR = DateTime.Parse(dettFacConsum["hora_fin_uso"].ToString());
                    // The granted flow is multiplied by 86400 (24 × 3600). A value of 0.5 gives
                    // 43200, which prints under the m3/24h header as 43.200 with the Spanish
                    // culture and the #,0 format.
                    double caudal_concedido = double.Parse(dettFacConsum["caudal_concedido"].ToString()) * 24 * 3600;
					long caudal_concedido_truncado = Convert.ToInt64(Math.Round(caudal_concedido, 0, MidpointRounding.AwayFromZero));
					// Consumption is rounded to whole units with Math.Round's default half-to-even
					// rule, so 1234.5 becomes 1234 while 1235.5 becomes 1236.
					double consumo_total = Math.Round(double.Parse(dettFacConsum["consumo_total"].ToString()), 0);

					// The parcel code joins codigo_catastral, poligono, parcela and subparcela
					// with hyphens. For example, 50123, 12, 345 and A give 50123-12-345-A. The
					// usos and parcela detail tables build the code the same way.
					string parcelaR = dettFacConsum["codigo_catastral"].ToString() + "-" + dettFacConsum["poligono"].ToString() + "-" + dettFacConsum["parcela"].ToString() + "-" + dettFacConsum["subparcela"].ToString();
                    string hidranteR = dettFacConsum["nombre"].ToString();
                    
                    celdasConc = new ArrayList();
                    celdasConc.Add(pdf_documento.CrearDatosCelda(hidranteR));
                    celdasConc.Add(pdf_documento.CrearDatosCelda(parcelaR));
                    celdasConc.Add(pdf_documento.CrearDatosCelda(fechaInicioR.ToShortDateString()));
                    // Times use HH:mm with InvariantCulture, so they always show 24-hour values
                    // such as 07:30, whatever the thread culture.
                    celdasConc.Add(pdf_documento.CrearDatosCelda(horaInicioR.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture)));
                    celdasConc.Add(pdf_documento.CrearDatosCelda(fechaFinR.ToShortDateString()));
                    celdasConc.Add(pdf_documento.CrearDatosCelda(horaFinR.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture)));
					celdasConc.Add(pdf_documento.CrearDatosCelda(caudal_concedido.ToString("#,0", cultura)));
					celdasConc.Add(pdf_documento.CrearDatosCelda(consumo_total.ToString("#,0", cultura)));
					pdf_documento.CrearCeldasSinBorde(tablaConc, celdasConc);
                }
                pdf_documento.CerrarTabla(tablaConc);
            }
        }

        /// <summary>
        /// Hydrant-level version of the request detail. It writes one row per line and hydrant with
        /// start and end dates and the granted consumption, in five columns, under the same title
        /// and page-break rules as the parcel version.
        /// </summary>
        public void GenerarDetalleSimpleConcesionesHidrante(FacturacionConsumoManager facturacionM,
                                                            int idUsuario,
                                                            int idFactura,
                                                            string fechaInicio,
                                                            string fechaFin,
                                                            int indexBucle,
                                                            string nombre) {
            // The date bounds go straight to the query. The generators pass them here as the
            // database text, without the short-date conversion used for the parcel version.
            ArrayList listaConsumoConcesiones = facturacionM.GetConsumoConcesionesHidrante(fechaInicio, fechaFin, idUsuario, idFactura);
            if (listaConsumoConcesiones.Count > 0)
            {
                if (indexBucle == 0 && !SinSaltoDetalles) pdf_documento.NuevaPagina();
                Hashtable dettFacConsum;

                int tablaPrincipal = pdf_documento.CrearTabla(1);
                ArrayList celdas = new ArrayList();
                celdas.Add(pdf_documento.CrearDatosCelda("Concesiones pertenecientes a " + nombre, ""));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaPrincipal, celdas);
                pdf_documento.CerrarTabla(tablaPrincipal);

                // Five columns: line, hydrant and the two dates left-aligned, and the consumption
                // right-aligned.
                int tablaConc = pdf_documento.CrearTabla(5);
				float[] columnas = { 23f, 22f, 15f, 15f, 15f };
				pdf_documento.setAnchoDeColumnasTabla(tablaConc, columnas);

				ArrayList alineamientoCabeceraCeldas = new ArrayList();
                alineamientoCabeceraCeldas.Add("izquierda");	
                alineamientoCabeceraCeldas.Add("izquierda");	
                alineamientoCabeceraCeldas.Add("izquierda");	
                alineamientoCabeceraCeldas.Add("izquierda");	
                alineamientoCabeceraCeldas.Add("derecha");	
                pdf_documento.SetAlignTabla(tablaConc, alineamientoCabeceraCeldas);

                ArrayList celdasConc = new ArrayList();
                celdasConc.Add(pdf_documento.CrearDatosCelda("Linea", ""));
                celdasConc.Add(pdf_documento.CrearDatosCelda("Hidrante", ""));
                celdasConc.Add(pdf_documento.CrearDatosCelda("Fecha Inicio", ""));
                celdasConc.Add(pdf_documento.CrearDatosCelda("Fecha Fin", ""));
                celdasConc.Add(pdf_documento.CrearDatosCelda("Consumo m3", ""));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.UnicasCeldasBordesArribaAbajo(tablaConc, celdasConc);
                for (int i = 0; i < listaConsumoConcesiones.Count; i++)
                {
                    dettFacConsum = (Hashtable)listaConsumoConcesiones[i];

                    DateTime fechaInicioR = DateTime.Parse(dettFacConsum["fecha_inicio_uso"].ToString());
                    DateTime fechaFinR = DateTime.Parse(dettFacConsum["fecha_fin_uso"].ToString());
                    // Granted consumption is rounded to whole units with the half-to-even rule
                    // before formatting, so 10.5 prints as 10 and 11.5 as 12.
                    double consumo_concedido = Math.Round(double.Parse(dettFacConsum["consumo_concedido"].ToString()),0);
                    string hidranteR = dettFacConsum["nombre"].ToString();
                    string lineaR = dettFacConsum["nombrelinea"].ToString();

                    celdasConc = new ArrayList();
                    celdasConc.Add(pdf_documento.CrearDatosCelda(lineaR));
                    celdasConc.Add(pdf_documento.CrearDatosCelda(hidranteR));
                    celdasConc.Add(pdf_documento.CrearDatosCelda(fechaInicioR.ToShortDateString()));
                    celdasConc.Add(pdf_documento.CrearDatosCelda(fechaFinR.ToShortDateString()));
                    celdasConc.Add(pdf_documento.CrearDatosCelda(consumo_concedido.ToString("#,0", cultura)));

                    pdf_documento.CrearCeldasSinBorde(tablaConc, celdasConc);
                }
				// This table is closed with the two-argument CerrarTabla, like the gastos detail
				// tables. The parcel request table and the meter tables use the one-argument form.
				pdf_documento.CerrarTabla(tablaConc,1);				
            }
        }

        /// <summary>
        /// Complete meter detail. For each assigned meter reading of the user it writes three
        /// four-cell rows: hydrant, parcel, use and area; start and end readings with their dates;
        /// and consumption, m3 per hectare and crops. filtrounidades is passed to the query
        /// unchanged.
        /// </summary>
        public void GenerarDetalleCompletoContadores(FacturacionConsumoManager facturacionM,
													int idUsuario,
                                                    string fechaInicio,
													string fechaFin,
													int indexBucle,
													string nombreGasto, string filtrounidades,int idFactura)
        {
            ArrayList listaConsumoContadores = null;
			// idFactura 0 selects the query that is not bound to an invoice; the derrama loop
			// passes 0. Any other value binds the query to that invoice, as in the meter detail
			// block.
			if (idFactura == 0) {
				listaConsumoContadores = facturacionM.GetConsumoAsignadoContadoresConSuperficie(fechaInicio, fechaFin, idUsuario, filtrounidades);
			} else {
				listaConsumoContadores = facturacionM.GetConsumoAsignadoContadoresConSuperficieWithFactura(fechaInicio, fechaFin, idUsuario, filtrounidades, idFactura);
			}

			_logger.Debug("Nombre detalle completo contadores " + nombreGasto + " fechas " + fechaInicio.ToString() + " /-/ " + fechaFin.ToString() + " / idUsuario / " + idUsuario.ToString());
			_logger.Debug("Numero de registros " + listaConsumoContadores.Count.ToString());
            if (listaConsumoContadores.Count > 0)
            {
                if (indexBucle == 0 && !SinSaltoDetalles) pdf_documento.NuevaPagina();
                Hashtable dettContadores;

                int tablaPrincipal = pdf_documento.CrearTabla(1);
                ArrayList celdas = new ArrayList();
                celdas.Add(pdf_documento.CrearDatosCelda("Lecturas pertenecientes a " + nombreGasto, ""));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaPrincipal, celdas);
                pdf_documento.CerrarTabla(tablaPrincipal);

                // All four columns are equal and left-aligned. Each cell carries its own caption,
                // such as Hidrante: or Consumo:, so no header row is written.
                int tablaConc = pdf_documento.CrearTabla(4);
				float[] columnas = { 25f, 25f, 25f, 25f };
				pdf_documento.setAnchoDeColumnasTabla(tablaConc, columnas);

				ArrayList alineamientoCabeceraCeldas = new ArrayList();
                alineamientoCabeceraCeldas.Add("izquierda");	
                alineamientoCabeceraCeldas.Add("izquierda");	
                alineamientoCabeceraCeldas.Add("izquierda");	
                alineamientoCabeceraCeldas.Add("izquierda");	
                pdf_documento.SetAlignTabla(tablaConc, alineamientoCabeceraCeldas);
                _logger.Debug("Antes de empezar a recorrer datos");
                for (int i = 0; i < listaConsumoContadores.Count; i++)
                {
					_logger.Debug("Convierto a Hashtable");
					dettContadores = (Hashtable)listaConsumoContadores[i];

					_logger.Debug("recupero fechas");
					DateTime fechaInicioR = DateTime.Parse(dettContadores["fechainicio"].ToString());
					DateTime fechaFinR = DateTime.Parse(dettContadores["fechafin"].ToString());

					_logger.Debug("recupero lecturas");
					// Readings are parsed as whole numbers and printed with group separators.
					// Consumption and area are parsed as doubles.
					long lecturaInicio = long.Parse(dettContadores["lecturainicio"].ToString());
					long lecturaFin = long.Parse(dettContadores["lecturafin"].ToString());

					_logger.Debug("recupero consumo");
					double consumo = double.Parse(dettContadores["consumo"].ToString());

					_logger.Debug("recupero hidrante");
					string hidrante = dettContadores["nombre"].ToString();

					_logger.Debug("recupero fechas");
					string parcela = dettContadores["id_catastro"].ToString();
					double superficie = double.Parse(dettContadores["superficie"].ToString());

					_logger.Debug("calculo m3ha");
					// m3/ha is left blank when the area is zero or negative, which avoids a
					// division by zero. For 1500 m3 on 2.5 ha it is 600, printed as 600,00.
					double m3Ha = 0;
					string m3Ha_string = "";
					if (superficie > 0) {
						m3Ha = consumo / superficie;
						m3Ha_string = m3Ha.ToString("#,0.00", cultura);
					}

					_logger.Debug("recupero tipo iduso");
					string tipo = dettContadores["tipo"].ToString();
					int iduso = int.Parse(dettContadores["iduso"].ToString());

					_logger.Debug("recupero cultivos");
					string cultivos = "";
					// Crops are looked up only for uses typed exactly Agrícola (with the accent)
					// or Precario, with a new UsoCultivoManager for each such row. Any other use
					// type leaves the crop cell empty.
					if (tipo.Equals("Agrícola") || tipo.Equals("Precario"))
					{
						UsoCultivoManager usocultivoM = new UsoCultivoManager();
						cultivos = usocultivoM.GetStringCultivosUso(iduso.ToString(), tipo);

					}

					_logger.Debug("escribo primer fila");
					ArrayList celdasConc = new ArrayList();
                    celdasConc.Add(pdf_documento.CrearDatosCelda("Hidrante: ", hidrante));
                    celdasConc.Add(pdf_documento.CrearDatosCelda("Parcela: ", parcela));
                    celdasConc.Add(pdf_documento.CrearDatosCelda("Uso: ", tipo));
					celdasConc.Add(pdf_documento.CrearDatosCelda("Sup.: ", superficie.ToString("#,0.0000", cultura)));

					// The first of the three rows is written with PrimerasCeldasBordeArriba and
					// the next two are borderless, marking where each reading record begins.
					pdf_documento.PrimerasCeldasBordeArriba(tablaConc, celdasConc);

					_logger.Debug("escribo segunda fila");
					celdasConc = new ArrayList();
                    celdasConc.Add(pdf_documento.CrearDatosCelda("Lect Inicial: ", lecturaInicio.ToString("#,0",cultura)));
                    celdasConc.Add(pdf_documento.CrearDatosCelda("Fecha: ", fechaInicioR.ToShortDateString()));
                    celdasConc.Add(pdf_documento.CrearDatosCelda("Lect Final: ", lecturaFin.ToString("#,0", cultura)));
                    celdasConc.Add(pdf_documento.CrearDatosCelda("Fecha: ", fechaFinR.ToShortDateString()));
                    pdf_documento.CrearCeldasSinBorde(tablaConc, celdasConc);


					celdasConc = new ArrayList();
                    celdasConc.Add(pdf_documento.CrearDatosCelda("Consumo: ", consumo.ToString("#,0.00", cultura)));
					celdasConc.Add(pdf_documento.CrearDatosCelda("m3/ha: ", m3Ha_string));
					celdasConc.Add(pdf_documento.CrearDatosCelda("Cultivo: ", cultivos));
					// A blank caption and value fill the fourth cell, so the row still has the
					// four cells the table expects.
					celdasConc.Add(pdf_documento.CrearDatosCelda(" ", " "));
                    pdf_documento.CrearCeldasSinBorde(tablaConc, celdasConc);
                }
                pdf_documento.CerrarTabla(tablaConc);
            }
        }

		/// <summary>
		/// Simple meter detail: one six-column row per hydrant with first reading date and value,
		/// last reading date and value, and consumption. As in the complete version, idFactura 0
		/// selects the query that is not bound to an invoice.
		/// </summary>
		public void GenerarDetalleSimpleContadores(FacturacionConsumoManager facturacionM,
													int idUsuario,
													string fechaInicio,
													string fechaFin,
													int indexBucle,
													string nombreGasto, int idFactura)
        {
            ArrayList listaConsumoContadores = null;
			if (idFactura == 0) {
				listaConsumoContadores = facturacionM.GetConsumoAsignadoContadores(fechaInicio, fechaFin, idUsuario);
			} else {
				listaConsumoContadores = facturacionM.GetConsumoAsignadoContadoresWithFactura(fechaInicio, fechaFin, idUsuario, idFactura);
			}

			_logger.Debug("Nombre detalle simple contadores " + nombreGasto + " fechas " + fechaInicio.ToString() + " /-/ " + fechaFin.ToString() + " / idUsuario / " + idUsuario.ToString());
			_logger.Debug("Numero de registros " + listaConsumoContadores.Count.ToString());
			if (listaConsumoContadores.Count > 0)
            {
                if (indexBucle == 0 && !SinSaltoDetalles) pdf_documento.NuevaPagina();
                Hashtable dettContadores;

                int tablaPrincipal = pdf_documento.CrearTabla(1);
                ArrayList celdas = new ArrayList();
                celdas.Add(pdf_documento.CrearDatosCelda("Lecturas pertenecientes a " + nombreGasto, ""));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaPrincipal, celdas);
                pdf_documento.CerrarTabla(tablaPrincipal);

                // The hydrant column takes 30 of the relative width and the five value columns 14
                // each. Only the consumption column is right-aligned.
                int tablaConc = pdf_documento.CrearTabla(6);
				float[] columnas = { 30f, 14f, 14f, 14f, 14f, 14f };
				pdf_documento.setAnchoDeColumnasTabla(tablaConc, columnas);

				ArrayList alineamientoCabeceraCeldas = new ArrayList();
                alineamientoCabeceraCeldas.Add("izquierda");	
                alineamientoCabeceraCeldas.Add("izquierda");	
                alineamientoCabeceraCeldas.Add("izquierda");	
                alineamientoCabeceraCeldas.Add("izquierda");	
                alineamientoCabeceraCeldas.Add("izquierda");	
                alineamientoCabeceraCeldas.Add("derecha");	
                pdf_documento.SetAlignTabla(tablaConc, alineamientoCabeceraCeldas);

                ArrayList celdasConc = new ArrayList();
                celdasConc.Add(pdf_documento.CrearDatosCelda("Hidrante", ""));
                celdasConc.Add(pdf_documento.CrearDatosCelda("Fecha", ""));
                celdasConc.Add(pdf_documento.CrearDatosCelda("Primera Lectura", ""));
                celdasConc.Add(pdf_documento.CrearDatosCelda("Fecha", ""));
                celdasConc.Add(pdf_documento.CrearDatosCelda("Ultima Lectura", ""));
                celdasConc.Add(pdf_documento.CrearDatosCelda("Consumo", ""));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.UnicasCeldasBordesArribaAbajo(tablaConc, celdasConc);
                for (int i = 0; i < listaConsumoContadores.Count; i++)
                {
                    dettContadores = (Hashtable)listaConsumoContadores[i];

                    // First and last readings come from the min and max reading columns of the
                    // query, and consumption comes from consumo_total. The row does not compute
                    // the difference of the readings itself.
                    DateTime fechaInicioR = DateTime.Parse(dettContadores["min_lectura_punto_hidrante_fecha_lectura"].ToString());
                    DateTime fechaFinR = DateTime.Parse(dettContadores["max_lectura_punto_hidrante_fecha_lectura"].ToString());
                    long lecturaInicio = long.Parse(dettContadores["min_lectura_punto_hidrante_lectura_contador"].ToString());
                    long lecturaFin    = long.Parse(dettContadores["max_lectura_punto_hidrante_lectura_contador"].ToString());
					long consumo       = long.Parse(dettContadores["consumo_total"].ToString());

                    string hidrante = dettContadores["nombre"].ToString();

					celdasConc = new ArrayList();
                    celdasConc.Add(pdf_documento.CrearDatosCelda(hidrante));
                    celdasConc.Add(pdf_documento.CrearDatosCelda(fechaInicioR.ToShortDateString()));
                    celdasConc.Add(pdf_documento.CrearDatosCelda(lecturaInicio.ToString("#,0", cultura)));
                    celdasConc.Add(pdf_documento.CrearDatosCelda(fechaFinR.ToShortDateString()));
                    celdasConc.Add(pdf_documento.CrearDatosCelda(lecturaFin.ToString("#,0", cultura)));
                    celdasConc.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0", cultura)));
					pdf_documento.CrearCeldasSinBorde(tablaConc, celdasConc);
                }
                pdf_documento.CerrarTabla(tablaConc);
            }
        }
        /// <summary>
        /// Complete usos detail. For each gasto especial that has data for the user, it writes a
        /// name heading and a seven-column table for each non-empty group returned by the query.
        /// The columns are place, parcel, use, derrama type, area, price and total. The overall
        /// heading and the page break come once, before the first gasto with data.
        /// </summary>
        public void GenerarDetalleCompletoGastosUsos(FacturacionGastoUsoManager factGastoUsoM, int idFacturacion, int idUsuario)
        {
			//En esta funcion generamos el dettale de gastos de usos agrupando por cada tipo de gasto especial configurado
			//Hay gastos especiales nivel usuario y grupo de pagador
			//Para cada uno recuperamos el detalle y generamos las tablas correspondientes añadiendo al pdf
            _logger.Info("Entro en GenerarDetalleSimpleGastosUsos");
			float[] columnas;
			bool primeraVez = false; 
			// The selected list only gates the whole section; the loop below walks the unfiltered
			// list.
			if (this.listaGastosEspecialesUsosFacturacionSel.Count > 0)
            {
                 _logger.Debug("Antes de entrar en bucle a Recorrer la lista de GAstos Especiales de la facturacion");
                for (int i = 0; i < this.listaGastosEspecialesUsosFacturacion.Count; i++)
                {
					_logger.Debug("Recupero los datos del gasto especial de usos ");
					Hashtable datosTmpGastoEspecial = (Hashtable)this.listaGastosEspecialesUsosFacturacion[i];
					// The gasto's id and tipo_pagador go to the detail query together with
					// facturacion and user, because gastos are applied either per user or per
					// payer group.
					int gastoEspecialId = int.Parse(datosTmpGastoEspecial["id"].ToString());
					string gastoEspecialTipopagador = datosTmpGastoEspecial["tipo_pagador"].ToString();

					_logger.Debug("Gasto especial "+gastoEspecialId.ToString());
					ArrayList datosGastosEspecialesUsuario = factGastoUsoM.GetDetalleGastoEspecialUsoAplicadoUsuarioFacturacion(idFacturacion, gastoEspecialId, gastoEspecialTipopagador, idUsuario);								
					_logger.Debug("Recuperado datos de detalle del gasto especial");
					if (datosGastosEspecialesUsuario.Count > 0) {

						if (!primeraVez) {
							//Escribimos la cabecera de todos los gastos especiales del pdf
							if (!SinSaltoDetalles) {
								pdf_documento.NuevaPagina();
							}

							// The large font is used for the section heading. The name headings
							// and rows below set their own sizes as they are written.
							this.pdf_documento.SetTamanyoFuenteGrande();
							int tableElement = this.pdf_documento.CrearTabla(1);
							ArrayList celdas = new ArrayList();
							celdas = new ArrayList();
							celdas.Add(this.pdf_documento.CrearDatosCelda("Detalle " + this.CabGastosEspecialesUsos,""));
							this.pdf_documento.SetColorCelda("blanco");
							pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
							pdf_documento.CerrarTabla(tableElement);
							primeraVez = true;
						}					
                    
						// -1 means no group table is open yet. It lets the group loop close the
						// previous group's table before starting a new one, and it lets the step
						// after the loop know whether there is a table to pad and close.
						int tablaGastosEspecialesUsuario = -1;
						ArrayList celdasGastosEspecialesUsuario = new ArrayList();
                        Hashtable valoresConsumoDeta = new Hashtable();                         					

						_logger.Debug("El numero de gastos especiales en el array list es "+datosGastosEspecialesUsuario.Count.ToString());
						for (int contGasto = 0; contGasto < datosGastosEspecialesUsuario.Count; contGasto++) {
							if (datosGastosEspecialesUsuario[contGasto] != null) {
								_logger.Debug("Hay datos de gasto especial entro para despues escribirlos en el pdf factura");

								_logger.Debug("Hay datos distinto de null");
								// Each element of the result is itself a list of row hashtables.
								// Null elements are skipped, and empty lists get neither a heading
								// nor a table.
								celdasGastosEspecialesUsuario = (ArrayList)datosGastosEspecialesUsuario[contGasto];
								_logger.Debug("Convertido a ArrayList los datos de gastos especiales devueltos");

								if (celdasGastosEspecialesUsuario.Count > 0)
								{				
									_logger.Debug("Nombre desde aqui   ");

									// The previous group's table is closed before the next heading
									// is written, so each group's heading sits directly above its
									// own table.
									if (tablaGastosEspecialesUsuario > -1) {
										pdf_documento.CerrarTabla(tablaGastosEspecialesUsuario,1);
									}

									pdf_documento.SetTamanyoFuenteGrande();
									int tableElement = this.pdf_documento.CrearTabla(1);
									ArrayList celdas = new ArrayList();
									celdas = new ArrayList();
									// The heading shows the gasto's nombre from the outer list.
									// When the query returns several groups for one gasto, the
									// same name is repeated above each group's table.
									celdas.Add(this.pdf_documento.CrearDatosCelda(CabNombre + " ", datosTmpGastoEspecial["nombre"]));	
									pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
									pdf_documento.CerrarTabla(tableElement);

									pdf_documento.SetTamanyoFuentePeque();

									_logger.Debug("Creo de nuevo la tabla detalle usuario por otro tipo de Gasto Especial ");
									tablaGastosEspecialesUsuario = pdf_documento.CrearTabla(7);
									// Relative widths of the seven columns; place and parcel take
									// the most room, and the three numeric columns are
									// right-aligned.
									columnas = new float[] { 17, 22, 11, 11, 12, 11, 13 };

									pdf_documento.setAnchoDeColumnasTabla(tablaGastosEspecialesUsuario, columnas);

									ArrayList alineamientoCabeceraCeldas = new ArrayList();
									alineamientoCabeceraCeldas.Add("izquierda");	
									alineamientoCabeceraCeldas.Add("izquierda");	
									alineamientoCabeceraCeldas.Add("izquierda");	
									alineamientoCabeceraCeldas.Add("izquierda");	
									alineamientoCabeceraCeldas.Add("derecha");	
									alineamientoCabeceraCeldas.Add("derecha");	
									alineamientoCabeceraCeldas.Add("derecha");	
									pdf_documento.SetAlignTabla(tablaGastosEspecialesUsuario, alineamientoCabeceraCeldas);

									ArrayList celdasUsos = new ArrayList();
									celdasUsos.Add(pdf_documento.CrearDatosCelda("Paraje", ""));
									celdasUsos.Add(pdf_documento.CrearDatosCelda("Parcela", ""));
									celdasUsos.Add(pdf_documento.CrearDatosCelda("Uso", ""));
									celdasUsos.Add(pdf_documento.CrearDatosCelda(this.CabTipo, ""));
									celdasUsos.Add(pdf_documento.CrearDatosCelda(this.CabHaUsos, ""));
									celdasUsos.Add(pdf_documento.CrearDatosCelda(this.CabPrecio, ""));
									celdasUsos.Add(pdf_documento.CrearDatosCelda(this.CabTotal, ""));
									pdf_documento.UnicasCeldasBordesArribaAbajo(tablaGastosEspecialesUsuario, celdasUsos);
								}
								

								for (int j = 0; j < celdasGastosEspecialesUsuario.Count; j++)
								{
										_logger.Debug("Recorro los valores conviertiendo a hashtable antes");
                                        valoresConsumoDeta = (Hashtable)celdasGastosEspecialesUsuario[j];
                                        // Each row hashtable carries the derrama name, the parcel
                                        // keys, the use type and the place name, as well as the
                                        // numeric area, price and total read below.
                                        string gastoEspecialNombre = valoresConsumoDeta["gasto_especial_aplicacion_derrama"].ToString();
                                        string parcelaR = valoresConsumoDeta["codigo_catastral"].ToString() + "-" + valoresConsumoDeta["poligono"].ToString() + "-" + valoresConsumoDeta["parcela"].ToString() + "-" + valoresConsumoDeta["subparcela"].ToString();
                                        string tipo = valoresConsumoDeta["tipo"].ToString();
                                        string paraje = valoresConsumoDeta["paraje"].ToString();

                                        _logger.Debug("Recuperados datos NO numericos");

                                        double supTotal = 0;
                                        // The area depends on the use type. Agrícola, Agricola or
                                        // Precario rows use the parcel area superficie, and all
                                        // other rows use the equivalent hectares hect_equiparadas.
                                        // Both are rounded to four decimals, so 1.23456 becomes
                                        // 1.2346.
                                        if (tipo.Equals("Agrícola") || tipo.Equals("Agricola") || tipo.Equals("Precario")) {
                                             supTotal = System.Math.Round(double.Parse(valoresConsumoDeta["superficie"].ToString()), 4);
                                        } else {
                                             supTotal = System.Math.Round(double.Parse(valoresConsumoDeta["hect_equiparadas"].ToString()), 4);
                                        }

                                        // The price per hectare is rounded to two decimals and
                                        // printed with four, so 12.3456 shows as 12,3500. The
                                        // simple usos detail rounds it to four decimals instead.
                                        double precioHectarea = System.Math.Round(double.Parse(valoresConsumoDeta["gasto_especial_precio_hectarea"].ToString()), 2);

                                        double totalGasto = System.Math.Round(double.Parse(valoresConsumoDeta["total_gasto"].ToString()), 2);
                                        
                                        _logger.Debug("Recuperados datos numericos");

				                        ArrayList celdas = new ArrayList();
										celdas.Add(pdf_documento.CrearDatosCelda(paraje));
										celdas.Add(pdf_documento.CrearDatosCelda(parcelaR));
										celdas.Add(pdf_documento.CrearDatosCelda(tipo));
										// The Tipo column shows the derrama name,
										// gasto_especial_aplicacion_derrama; the use type goes in
										// the Uso column before it.
										celdas.Add(pdf_documento.CrearDatosCelda(gastoEspecialNombre));							
										celdas.Add(pdf_documento.CrearDatosCelda(supTotal.ToString("#,0.0000",cultura)));
										celdas.Add(pdf_documento.CrearDatosCelda(precioHectarea.ToString("#,0.0000", cultura)));
										celdas.Add(pdf_documento.CrearDatosCelda(totalGasto.ToString("#,0.00", cultura)));
										pdf_documento.CrearCeldasSinBorde(tablaGastosEspecialesUsuario, celdas);
										_logger.Debug("Celdas creadas en el pdf");
								}
							}
						}
						// After all groups of one gasto, an all-blank seven-cell row is appended
						// and the last open table is closed. A gasto whose groups were all null or
						// empty leaves no table and gets neither step.
						if (tablaGastosEspecialesUsuario > -1) {
							ArrayList celdasVacias = new ArrayList();
							celdasVacias.Add(pdf_documento.CrearDatosCelda(" "));
							celdasVacias.Add(pdf_documento.CrearDatosCelda(" "));
							celdasVacias.Add(pdf_documento.CrearDatosCelda(" "));
							celdasVacias.Add(pdf_documento.CrearDatosCelda(" "));
							celdasVacias.Add(pdf_documento.CrearDatosCelda(" "));
							celdasVacias.Add(pdf_documento.CrearDatosCelda(" "));
							celdasVacias.Add(pdf_documento.CrearDatosCelda(" "));
							pdf_documento.CrearCeldasSinBorde(tablaGastosEspecialesUsuario, celdasVacias);
							pdf_documento.CerrarTabla(tablaGastosEspecialesUsuario,1);
						}


					}
                }               
            }
			_logger.Debug("Fin");
		}

		/// <summary>
		/// Simple usos detail. All gastos especiales share one eight-column table, with gasto name,
		/// derrama name, place, parcel, use, area, price per hectare and total on each row. The
		/// heading, page break and table are created when the first gasto with data is reached.
		/// </summary>
		public void GenerarDetalleSimpleGastosUsos(FacturacionGastoUsoManager factGastoUsoM, int idFacturacion, int idUsuario)
        {
			//En esta funcion generamos el dettale de gastos de usos agrupando por cada tipo de gasto especial configurado
			//Hay gastos especiales nivel usuario y grupo de pagador
			//Para cada uno recuperamos el detalle y generamos las tablas correspondientes añadiendo al pdf
            _logger.Info("Entro en GenerarDetalleSimpleGastosUsos");
			float[] columnas;
			int index = 0;
			bool primeraVez = false; 
			if (this.listaGastosEspecialesUsosFacturacionSel.Count > 0)
            {
                 _logger.Debug("Antes de entrar en bucle a Recorrer la lista de GAstos Especiales de la facturacion");
                for (int i = 0; i < this.listaGastosEspecialesUsosFacturacion.Count; i++)
                {
					_logger.Debug("Recupero los datos del gasto especial de usos ");
					Hashtable datosTmpGastoEspecial = (Hashtable)this.listaGastosEspecialesUsosFacturacion[i];
					int gastoEspecialId = int.Parse(datosTmpGastoEspecial["id"].ToString());
					string gastoEspecialTipopagador = datosTmpGastoEspecial["tipo_pagador"].ToString();

					_logger.Debug("Gasto especial "+gastoEspecialId.ToString());
					ArrayList datosGastosEspecialesUsuario = factGastoUsoM.GetDetalleGastoEspecialUsoAplicadoUsuarioFacturacion(idFacturacion, gastoEspecialId, gastoEspecialTipopagador, idUsuario);								
					_logger.Debug("Recuperado datos de detalle del gasto especial");
					  
					if (datosGastosEspecialesUsuario.Count > 0) {

						if (!primeraVez) {
							//Escribimos la cabecera de todos los gastos especiales del pdf
							if (!SinSaltoDetalles) {
								pdf_documento.NuevaPagina();
							}

							int tableElement = this.pdf_documento.CrearTabla(1);
							ArrayList celdas = new ArrayList();
							celdas = new ArrayList();
							celdas.Add(this.pdf_documento.CrearDatosCelda("Detalle " + this.CabGastosEspecialesUsos,""));
							this.pdf_documento.SetColorCelda("blanco");
							pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
							pdf_documento.CerrarTabla(tableElement);

					
							// The shared table's handle is kept in index and reused for every
							// later gasto, so the rows of all gastos end up in one table under one
							// header row.
							index = this.pdf_documento.CrearTabla(8);
							columnas = new float[] { 30, 7, 13, 18, 7, 8, 7, 9 };
							pdf_documento.setAnchoDeColumnasTabla(index, columnas);

							ArrayList alineamientoCabeceraCeldas = new ArrayList();
							alineamientoCabeceraCeldas.Add("izquierda");	
							alineamientoCabeceraCeldas.Add("izquierda");	
							alineamientoCabeceraCeldas.Add("izquierda");	
							alineamientoCabeceraCeldas.Add("izquierda");	
							alineamientoCabeceraCeldas.Add("izquierda");	
							alineamientoCabeceraCeldas.Add("derecha");	
							alineamientoCabeceraCeldas.Add("derecha");	
							alineamientoCabeceraCeldas.Add("derecha");	

							pdf_documento.SetAlignTabla(index, alineamientoCabeceraCeldas);

							ArrayList celdasUsosFactura = new ArrayList();
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(CabNombre,""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(CabTipo, ""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda("Paraje", ""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda("Parcela", ""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda("Uso", ""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(CabHaUsos, ""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(CabPrecio, ""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(CabTotal, ""));
							pdf_documento.UnicasCeldasBordesArribaAbajo(index, celdasUsosFactura);

							primeraVez = true;
						}
     
					
                        _logger.Debug("Hay datos de gasto especial entro para despues escribirlos en el pdf factura");
 
						ArrayList celdasConsumoDeta = new ArrayList();
						Hashtable valoresConsumoDeta = new Hashtable(); 
							
						_logger.Debug("El numero de gastos especiales en el array list es "+datosGastosEspecialesUsuario.Count.ToString());
						// The result is a list of row lists, as in the complete version. Null
						// entries and empty lists add no rows, and the shared table stays open for
						// the later gastos.
						for (int contGasto = 0; contGasto < datosGastosEspecialesUsuario.Count; contGasto++) {
							if (datosGastosEspecialesUsuario[contGasto] != null) {
								_logger.Debug("Hay datos distinto de null");
							
								celdasConsumoDeta = (ArrayList)datosGastosEspecialesUsuario[contGasto];
								_logger.Debug("Convertido a ArrayList los datos de gastos especiales devueltos");
							
								if (celdasConsumoDeta.Count > 0)
								{
									for (int j = 0; j < celdasConsumoDeta.Count; j++)
									{
										_logger.Debug("Recorro los valores conviertiendo a hashtable antes");
										valoresConsumoDeta = (Hashtable)celdasConsumoDeta[j];
										// Each row carries its gasto name from
										// gasto_especial_nombre, because this version has no
										// per-gasto heading to show it.
										string gastoEspecialNombre = valoresConsumoDeta["gasto_especial_nombre"].ToString();
                                        string gastoEspecialNombreDerrama=valoresConsumoDeta["gasto_especial_aplicacion_derrama"].ToString();
                                        string parcelaR = valoresConsumoDeta["codigo_catastral"].ToString() + "-" + valoresConsumoDeta["poligono"].ToString() + "-" + valoresConsumoDeta["parcela"].ToString() + "-" + valoresConsumoDeta["subparcela"].ToString();
                                        string tipo = valoresConsumoDeta["tipo"].ToString();
                                        string paraje = valoresConsumoDeta["paraje"].ToString();

										_logger.Debug("Recuperados datos NO numericos");

										double supTotal = 0;
										if (tipo.Equals("Agrícola") || tipo.Equals("Agricola") || tipo.Equals("Precario")) {
                                             supTotal = System.Math.Round(double.Parse(valoresConsumoDeta["superficie"].ToString()), 4);
                                        } else {
                                            supTotal = System.Math.Round(double.Parse(valoresConsumoDeta["hect_equiparadas"].ToString()), 4);
                                        }

										// The price keeps four decimals here, so 12.34567 shows as
										// 12,3457. Totals are rounded to two decimals, as
										// everywhere else.
										double precioHectarea = System.Math.Round(double.Parse(valoresConsumoDeta["gasto_especial_precio_hectarea"].ToString()),4);

                                        double totalGasto = System.Math.Round(double.Parse(valoresConsumoDeta["total_gasto"].ToString()), 2);
                                    
                                        _logger.Debug("Recuperados datos numericos");

				                        ArrayList celdas = new ArrayList();
										celdas.Add(pdf_documento.CrearDatosCelda(gastoEspecialNombre));
										celdas.Add(pdf_documento.CrearDatosCelda(gastoEspecialNombreDerrama));
										celdas.Add(pdf_documento.CrearDatosCelda(paraje));
										celdas.Add(pdf_documento.CrearDatosCelda(parcelaR));
										celdas.Add(pdf_documento.CrearDatosCelda(tipo));									
										celdas.Add(pdf_documento.CrearDatosCelda(supTotal.ToString("#,0.0000",cultura)));
										celdas.Add(pdf_documento.CrearDatosCelda(precioHectarea.ToString("#,0.0000", cultura)));
										celdas.Add(pdf_documento.CrearDatosCelda(totalGasto.ToString("#,0.00", cultura)));
										pdf_documento.CrearCeldasSinBorde(index, celdas);
										_logger.Debug("Celdas creadas en el pdf");
									}
								}
							}
						}
					}
                }
				// The shared table is closed once, after every gasto of the list has been
				// processed.
				pdf_documento.CerrarTabla(index,1);	
            }
			_logger.Debug("Fin");
		}

		/// <summary>
		/// Complete parcela detail. For each gasto especial de parcela with data for the user, it
		/// writes a name heading and a separate six-column table of town, place, parcel, area,
		/// price and total, ending with a blank row. The overall heading and the page break come
		/// once, before the first gasto with data.
		/// </summary>
		public void GenerarDetalleCompletoGastosParcelas(FacturacionGastoParcelaManager factGastoParcelaM, int idFacturacion, int idUsuario)
        {
			//En esta funcion generamos el dettale de gastos de parcelas agrupando por cada tipo de gasto especial configurado
			//Hay varios, ver Catalogo de Gastos Especiales
			//Para cada uno recuperamos el detalle y generamos las tablas correspondientes añadiendo al pdf
            _logger.Info("Entro en GenerarDetalleCompletoGastosParcelas");
			float[] columnas;
			int index = 0;
			bool primeraVez = false; 
			if (this.listaGastosEspecialesParcelaFacturacion.Count > 0)
            {
                 _logger.Debug("Antes de entrar en bucle a Recorrer la lista de GAstos Especiales Parcela de la facturacion");
                for (int i = 0; i < this.listaGastosEspecialesParcelaFacturacion.Count; i++)
                {
					_logger.Debug("Recupero los datos del gasto especial de parcelas ");
					Hashtable datosTmpGastoEspecial = (Hashtable)this.listaGastosEspecialesParcelaFacturacion[i];
					int gastoEspecialId = int.Parse(datosTmpGastoEspecial["id"].ToString());

					_logger.Debug("Gasto especial "+gastoEspecialId.ToString());
					// This query returns a flat list of row hashtables, one per parcel, unlike the
					// usos detail query, which returns lists of lists.
					ArrayList datosGastosEspecialesUsuario = factGastoParcelaM.GetDetalleGastoEspecialParcelaAplicadoUsuarioFacturacion(idFacturacion, gastoEspecialId, idUsuario);								
					_logger.Debug("Recuperado datos de detalle del gasto especial parcela");
					if (datosGastosEspecialesUsuario.Count > 0) {

						if (!primeraVez) {
							//Escribimos la cabecera de todos los gastos especiales del pdf
							if (!SinSaltoDetalles) {
								pdf_documento.NuevaPagina();
							}
							
							this.pdf_documento.SetTamanyoFuenteGrande();
							int tableElement = this.pdf_documento.CrearTabla(1);
							ArrayList celdas = new ArrayList();
							celdas = new ArrayList();
							celdas.Add(this.pdf_documento.CrearDatosCelda("Detalle " + this.CabGastosParcela,""));
							this.pdf_documento.SetColorCelda("blanco");
							pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
							pdf_documento.CerrarTabla(tableElement);

							primeraVez = true;
						}

						// Each gasto gets its name heading in large type, and the font then
						// switches to small for the table that follows.
						this.pdf_documento.SetTamanyoFuenteGrande();
						int tableElement2 = this.pdf_documento.CrearTabla(1);
						ArrayList celdas2 = new ArrayList();
						celdas2.Add(this.pdf_documento.CrearDatosCelda(this.CabNombre + " ", datosTmpGastoEspecial["nombre"]));	
						pdf_documento.CrearCeldasSinBorde(tableElement2, celdas2);
						pdf_documento.CerrarTabla(tableElement2);

						pdf_documento.SetTamanyoFuentePeque();
					
						index = this.pdf_documento.CrearTabla(6);
						columnas = new float[] { 17, 20, 22, 13, 12, 13 };
						
						pdf_documento.setAnchoDeColumnasTabla(index, columnas);

						ArrayList alineamientoCabeceraCeldas = new ArrayList();
						alineamientoCabeceraCeldas.Add("izquierda");	
						alineamientoCabeceraCeldas.Add("izquierda");	
						alineamientoCabeceraCeldas.Add("izquierda");	
						alineamientoCabeceraCeldas.Add("derecha");	
						alineamientoCabeceraCeldas.Add("derecha");	
						alineamientoCabeceraCeldas.Add("derecha");	
						pdf_documento.SetAlignTabla(index, alineamientoCabeceraCeldas);

						ArrayList celdasUsosFactura = new ArrayList();
						celdasUsosFactura.Add(pdf_documento.CrearDatosCelda("Municipio", ""));
						celdasUsosFactura.Add(pdf_documento.CrearDatosCelda("Paraje", ""));
						celdasUsosFactura.Add(pdf_documento.CrearDatosCelda("Parcela", ""));
						celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabSuperficie, ""));
						celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabPrecio, ""));
						celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabTotal, ""));
						pdf_documento.UnicasCeldasBordesArribaAbajo(index, celdasUsosFactura);

                        _logger.Debug("Hay datos de gasto especial entro para despues escribirlos en el pdf factura");
 
						ArrayList detalleParcela;
						ArrayList celdasDetalleGastoParcela = new ArrayList();
						Hashtable valoresDetalleParcela = new Hashtable(); 
							
						_logger.Debug("El numero de gastos especiales en el array list es "+datosGastosEspecialesUsuario.Count.ToString());
                        for (int cont0 = 0; cont0 < datosGastosEspecialesUsuario.Count; cont0++)
                        {
                            if (datosGastosEspecialesUsuario[cont0] != null)
                            {
                                _logger.Debug("Recorro los valores conviertiendo a hashtable antes");
                                valoresDetalleParcela = (Hashtable)datosGastosEspecialesUsuario[cont0];
                                string municipio = valoresDetalleParcela["municipio"].ToString();
                                string gastoEspecialNombre = valoresDetalleParcela["gasto_especial_aplicacion_derrama"].ToString();
                                string parcelaR = valoresDetalleParcela["codigo_catastral"].ToString() + "-" + valoresDetalleParcela["poligono"].ToString() + "-" + valoresDetalleParcela["parcela"].ToString() + "-" + valoresDetalleParcela["subparcela"].ToString();
                                string paraje = valoresDetalleParcela["paraje"].ToString();

                                _logger.Debug("Recuperados datos NO numericos");

                                double superfParcela = 0;
                                superfParcela = System.Math.Round(double.Parse(valoresDetalleParcela["superficie"].ToString()), 4);

                                // The price per hectare is rounded to two decimals and printed
                                // with four, so 3.456 shows as 3,4600; the area keeps four
                                // decimals.
                                double precioHectarea = System.Math.Round(double.Parse(valoresDetalleParcela["gasto_especial_precio_hectarea"].ToString()), 2);

                                double totalGasto = System.Math.Round(double.Parse(valoresDetalleParcela["total_gasto"].ToString()), 2);

                                _logger.Debug("Recuperados datos numericos");

                                detalleParcela = new ArrayList();
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(municipio));
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(paraje));
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(parcelaR));
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(superfParcela.ToString("#,0.0000", cultura)));
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(precioHectarea.ToString("#,0.0000", cultura)));
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(totalGasto.ToString("#,0.00", cultura)));
                                pdf_documento.CrearCeldasSinBorde(index, detalleParcela);
                                _logger.Debug("Celdas creadas en el pdf");

                            }
						}
						// An all-blank six-cell row separates this gasto's table from the next
						// heading before the table is closed.
						detalleParcela = new ArrayList();
						detalleParcela.Add(pdf_documento.CrearDatosCelda(" "));
						detalleParcela.Add(pdf_documento.CrearDatosCelda(" "));
						detalleParcela.Add(pdf_documento.CrearDatosCelda(" "));
						detalleParcela.Add(pdf_documento.CrearDatosCelda(" "));
						detalleParcela.Add(pdf_documento.CrearDatosCelda(" "));
						detalleParcela.Add(pdf_documento.CrearDatosCelda(" "));
						pdf_documento.CrearCeldasSinBorde(index, detalleParcela);


						pdf_documento.CerrarTabla(index,1);

					}

                }               
            }
			_logger.Debug("Fin");
		}


		/// <summary>
		/// Simple parcela detail: one six-column table for all gastos, with gasto name, place,
		/// parcel, area, price and total on each row. The heading, page break and table are created
		/// when the first gasto with data appears.
		/// </summary>
		public void GenerarDetalleSimpleGastosParcelas(FacturacionGastoParcelaManager factGastoParcelaM, int idFacturacion, int idUsuario)
        {
			//En esta funcion generamos el dettale de gastos de parcelas agrupando por cada tipo de gasto especial configurado
			//Hay varios, ver Catalogo de Gastos Especiales
			//Para cada uno recuperamos el detalle y generamos las tablas correspondientes añadiendo al pdf
            _logger.Info("Entro en GenerarDetalleSimpleGastosParcelas");
			float[] columnas;
			int index = 0;
			bool primeraVez = false; 
			if (this.listaGastosEspecialesParcelaFacturacion.Count > 0)
            {
                 _logger.Debug("Antes de entrar en bucle a Recorrer la lista de GAstos Especiales Parcela de la facturacion");
                for (int i = 0; i < this.listaGastosEspecialesParcelaFacturacion.Count; i++)
                {
					_logger.Debug("Recupero los datos del gasto especial de usos ");
					Hashtable datosTmpGastoEspecial = (Hashtable)this.listaGastosEspecialesParcelaFacturacion[i];
					int gastoEspecialId = int.Parse(datosTmpGastoEspecial["id"].ToString());

					_logger.Debug("Gasto especial "+gastoEspecialId.ToString());
					ArrayList datosGastosEspecialesUsuario = factGastoParcelaM.GetDetalleGastoEspecialParcelaAplicadoUsuarioFacturacion(idFacturacion, gastoEspecialId, idUsuario);								
					_logger.Debug("Recuperado datos de detalle del gasto especial parcela");
					if (datosGastosEspecialesUsuario.Count > 0) {

						if (!primeraVez) {
							//Escribimos la cabecera de todos los gastos especiales del pdf
							if (!SinSaltoDetalles) {
								pdf_documento.NuevaPagina();
							}
							
							int tableElement = this.pdf_documento.CrearTabla(1);
							ArrayList celdas = new ArrayList();
							celdas = new ArrayList();
							celdas.Add(this.pdf_documento.CrearDatosCelda("Detalle " + this.CabGastosParcela,""));
							this.pdf_documento.SetColorCelda("blanco");
							pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
							pdf_documento.CerrarTabla(tableElement);


							index = this.pdf_documento.CrearTabla(6);
							columnas = new float[] { 37, 14, 19,  10, 9,10 };
							pdf_documento.setAnchoDeColumnasTabla(index, columnas);

							ArrayList alineamientoCabeceraCeldas = new ArrayList();
							alineamientoCabeceraCeldas.Add("izquierda");	
							alineamientoCabeceraCeldas.Add("izquierda");	
							alineamientoCabeceraCeldas.Add("izquierda");	
							alineamientoCabeceraCeldas.Add("derecha");	
							alineamientoCabeceraCeldas.Add("derecha");	
							alineamientoCabeceraCeldas.Add("derecha");	

							pdf_documento.SetAlignTabla(index, alineamientoCabeceraCeldas);

							ArrayList celdasUsosFactura = new ArrayList();
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabNombre,""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda("Paraje", ""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda("Parcela", ""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabSuperficie, ""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabPrecio, ""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabTotal, ""));
							pdf_documento.UnicasCeldasBordesArribaAbajo(index, celdasUsosFactura);

							primeraVez = true;
						}

                        _logger.Debug("Hay datos de gasto especial entro para despues escribirlos en el pdf factura");
 
						ArrayList celdasDetalleGastoParcela = new ArrayList();
						Hashtable valoresDetalleParcela = new Hashtable(); 
							
						_logger.Debug("El numero de gastos especiales en el array list es "+datosGastosEspecialesUsuario.Count.ToString());
                        for (int cont0 = 0; cont0 < datosGastosEspecialesUsuario.Count; cont0++)
                        {
                            if (datosGastosEspecialesUsuario[cont0] != null)
                            {
                                _logger.Debug("Recorro los valores conviertiendo a hashtable antes");
                                valoresDetalleParcela = (Hashtable)datosGastosEspecialesUsuario[cont0];
                                string gastoEspecialNombre = valoresDetalleParcela["gasto_especial_nombre"].ToString();
                                string gastoEspecialNombreDerrama = valoresDetalleParcela["gasto_especial_aplicacion_derrama"].ToString();
                                string parcelaR = valoresDetalleParcela["codigo_catastral"].ToString() + "-" + valoresDetalleParcela["poligono"].ToString() + "-" + valoresDetalleParcela["parcela"].ToString() + "-" + valoresDetalleParcela["subparcela"].ToString();
                                string paraje = valoresDetalleParcela["paraje"].ToString();

                                _logger.Debug("Recuperados datos NO numericos");

                                double superfParcela = 0;
                                superfParcela = System.Math.Round(double.Parse(valoresDetalleParcela["superficie"].ToString()), 4);

                                // The price per hectare keeps four decimals here; for example,
                                // 3.45678 prints as 3,4568.
                                double precioHectarea = System.Math.Round(double.Parse(valoresDetalleParcela["gasto_especial_precio_hectarea"].ToString()), 4);

                                double totalGasto = System.Math.Round(double.Parse(valoresDetalleParcela["total_gasto"].ToString()), 2);

                                _logger.Debug("Recuperados datos numericos");

                                ArrayList detalleParcela = new ArrayList();
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(gastoEspecialNombre));
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(paraje));
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(parcelaR));
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(superfParcela.ToString("#,0.0000", cultura)));
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(precioHectarea.ToString("#,0.0000", cultura)));
                                detalleParcela.Add(pdf_documento.CrearDatosCelda(totalGasto.ToString("#,0.00", cultura)));
                                pdf_documento.CrearCeldasSinBorde(index, detalleParcela);
                                _logger.Debug("Celdas creadas en el pdf");

                            }
						}
					}

                }														
				// The table exists only if at least one gasto had rows, so it is closed only in
				// that case.
				if(primeraVez) {
					pdf_documento.CerrarTabla(index,1);
				}
            }
			_logger.Debug("Fin");
		}

		/// <summary>
		/// Ha/riego detail. For each ha/riego charge applied to the user in the facturacion, it
		/// fetches the water requests the charge was based on. It writes one row for each request,
		/// with charge name, start and end dates, hydraulic line, hydrant and area. The heading and
		/// the table are written only when the user has at least one application.
		/// </summary>
		public void GenerarDetalleSimpleGastosHaRiego(FacturacionGastoHaRiegoManager factGastoHaRiegoM, int idFacturacion, int idUsuario)
        {
            _logger.Info("Entro en GenerarDetalleSimpleGastosHaRiego");
			float[] columnas;
			int index = 0;
			ArrayList datosGasAplicacionHaRiego = factGastoHaRiegoM.GetGastosAplicacionPorGastoHaRiego(idFacturacion, idUsuario);

			if (datosGasAplicacionHaRiego.Count > 0)
			{

				// There is no indexBucle here, so the page break depends only on SinSaltoDetalles.
				if (!SinSaltoDetalles) {
					pdf_documento.NuevaPagina();
				}
				//Escribimos la cabecera de todos los gastos especiales del pdf
							
				int tableElement = this.pdf_documento.CrearTabla(1);
				ArrayList celdas = new ArrayList();
				celdas = new ArrayList();
				celdas.Add(this.pdf_documento.CrearDatosCelda("Detalle " + this.CabGastosHaRiego,""));
				this.pdf_documento.SetColorCelda("blanco");
				pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
				pdf_documento.CerrarTabla(tableElement);

								
				index = this.pdf_documento.CrearTabla(6);
				columnas = new float[] { 30, 13, 13, 18, 16, 10 };
				pdf_documento.setAnchoDeColumnasTabla(index, columnas);

				ArrayList alineamientoCabeceraCeldas = new ArrayList();
				alineamientoCabeceraCeldas.Add("izquierda");	
				alineamientoCabeceraCeldas.Add("izquierda");	
				alineamientoCabeceraCeldas.Add("izquierda");	
				alineamientoCabeceraCeldas.Add("izquierda");	
				alineamientoCabeceraCeldas.Add("izquierda");	
				alineamientoCabeceraCeldas.Add("derecha");	

				pdf_documento.SetAlignTabla(index, alineamientoCabeceraCeldas);

				ArrayList celdasUsosFactura = new ArrayList();
				
				celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabConcepto,""));
				celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabFechaInicio, ""));
				celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabFechaFin, ""));
				celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabLinea, ""));
				celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabHidrante, ""));
				celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabSuperficie, ""));

				pdf_documento.UnicasCeldasBordesArribaAbajo(index, celdasUsosFactura);

				_logger.Debug("Antes de entrar en bucle a Recorrer la lista de GAstos Especiales de la facturacion");
				for (int i = 0; i < datosGasAplicacionHaRiego.Count; i++)
				{
					_logger.Debug("Recupero los datos del gasto especial de usos ");
					Hashtable datosTmpGastoAplicacionHaRiego = (Hashtable)datosGasAplicacionHaRiego[i];
					int gasto_aplicacion_ha_riego_id = int.Parse(datosTmpGastoAplicacionHaRiego["gasto_aplicacion_ha_riego_id"].ToString());


					_logger.Debug("Gasto Aplicacion Ha Riego "+gasto_aplicacion_ha_riego_id.ToString());
					// The details are fetched by application id alone, because the outer query has
					// already restricted the applications to this facturacion and user.
					ArrayList datosDetalleGastoHaRiego = factGastoHaRiegoM.GetDetalleGastoHaRiegoUsuarioFacturacion(gasto_aplicacion_ha_riego_id);								
					_logger.Debug("Recuperado datos de detalle del gasto ha riego");

						if (datosDetalleGastoHaRiego.Count > 0)
						{

							_logger.Debug("Hay datos de concesiones del gasto ha/riego escribirlos en el pdf factura");
 
							Hashtable datosDetalleGastoAplicacion = new Hashtable();
							
							_logger.Debug("El numero de gastos especiales en el array list es "+datosDetalleGastoHaRiego.Count.ToString());
							for (int j = 0; j < datosDetalleGastoHaRiego.Count; j++) {
								if (datosDetalleGastoHaRiego[j] != null) {
									_logger.Debug("Hay datos distinto de null");
							
									datosDetalleGastoAplicacion = (Hashtable)datosDetalleGastoHaRiego[j];
									_logger.Debug("Convertido a HashTable los datos de las concesiones");


									// The charge name comes from the outer application row, so
									// every request row of one application repeats it.
									string gastoAppdtonombre = datosTmpGastoAplicacionHaRiego["gasto_especial_ha_riego_nombre"].ToString();

									DateTime gastoAppdtoFechaInicio = DateTime.Parse(datosDetalleGastoAplicacion["fecha_inicio_uso"].ToString());
									DateTime gastoAppdtoFechaFin    = DateTime.Parse(datosDetalleGastoAplicacion["fecha_fin_uso"].ToString());
									string gastoAppdtoLinea = datosDetalleGastoAplicacion["linea_hidraulica_nombre"].ToString(); 
									string gastoAppdtoHidrante = datosDetalleGastoAplicacion["hidrante"].ToString();
									// The area is parsed as a double and printed with four
									// decimals, without rounding beforehand.
									double gastoAppdtoSup = double.Parse(datosDetalleGastoAplicacion["superficie"].ToString()); 
									_logger.Debug("Recuperados datos concesiones");
						
									ArrayList celdasGastoAppdto = new ArrayList();
									celdasGastoAppdto.Add(pdf_documento.CrearDatosCelda(gastoAppdtonombre));
									celdasGastoAppdto.Add(pdf_documento.CrearDatosCelda(gastoAppdtoFechaInicio.ToShortDateString()));
									celdasGastoAppdto.Add(pdf_documento.CrearDatosCelda(gastoAppdtoFechaFin.ToShortDateString()));
									celdasGastoAppdto.Add(pdf_documento.CrearDatosCelda(gastoAppdtoLinea));
									celdasGastoAppdto.Add(pdf_documento.CrearDatosCelda(gastoAppdtoHidrante));
									celdasGastoAppdto.Add(pdf_documento.CrearDatosCelda(gastoAppdtoSup.ToString("#,0.0000", cultura)));
									pdf_documento.CrearCeldasSinBorde(index, celdasGastoAppdto);
									_logger.Debug("Celdas creadas en el pdf");
								}
							}
						}

					
				}
				pdf_documento.CerrarTabla(index,1);
			}
			_logger.Debug("Fin");
		}

		/// <summary>
		/// Reuses the user-charges summary with detalle set to true. That adds a page break when
		/// SinSaltoDetalles is off, prefixes the heading with Detalle and closes the table with the
		/// two-argument form. The returned total is not needed here.
		/// </summary>
		public void GenerarDetalleSimpleGastosUsuario(FacturacionGastoUsuarioManager factGastoUsuarioM, int idFacturacion, int idUsuario)
		{
			double resumenGastos =  GenerarResumenGastosUsuario(factGastoUsuarioM, idFacturacion, idUsuario, true);
		}

        /// <summary>
        /// Writes the consumption-derrama summary from rows the caller has already fetched, and
        /// returns the sum of their totals rounded to cents. With an empty list nothing is written
        /// and 0 is returned. The caller reuses the same list for the derrama detail loop.
        /// </summary>
        public double GenerarResumenGastosDerramaConsumo(System.Collections.ArrayList lista_query, int idFacturacion, int idUsuario)
        {
            double total = 0;
            if (lista_query.Count > 0)
            {
                _logger.Debug("Asigno la variable de incluir detalle de contadores debe dar algo error usuario " + idUsuario);

                float[] columnas;
                int tableElement = this.pdf_documento.CrearTabla(1);
                ArrayList celdas = new ArrayList();
                celdas.Add(this.pdf_documento.CrearDatosCelda(this.CabGastosEspecialesDerrama, ""));
                this.pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
                pdf_documento.CerrarTabla(tableElement);
                int index = 0;
                _logger.Debug("Hago la cabecera de Gastos de usos");
                index = this.pdf_documento.CrearTabla(8);
                // Eight columns: name, lower limit, upper limit, consumption, price, price unit,
                // hectares and total. Only name, consumption, price and total have header
                // captions; the other header cells are blank.
                columnas = new float[] { 40, 6, 7, 10, 7, 10, 10, 10 };
                pdf_documento.setAnchoDeColumnasTabla(index, columnas);

                ArrayList alineamientoCabeceraCeldas = new ArrayList();
                alineamientoCabeceraCeldas.Add("izquierda");
                alineamientoCabeceraCeldas.Add("izquierda");
                alineamientoCabeceraCeldas.Add("izquierda");
                alineamientoCabeceraCeldas.Add("izquierda");
                alineamientoCabeceraCeldas.Add("izquierda");
                alineamientoCabeceraCeldas.Add("izquierda");
                alineamientoCabeceraCeldas.Add("derecha");
                alineamientoCabeceraCeldas.Add("derecha");
                pdf_documento.SetAlignTabla(index, alineamientoCabeceraCeldas);

                ArrayList celdasGastosUsuario = new ArrayList();
                celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda(this.CabNombre, ""));
                celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda("", ""));
                celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda("", ""));
                celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda(this.CabConsumo, ""));
                celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda(this.CabPrecio, ""));
                celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda("", ""));
                celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda("", ""));
                celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda(this.CabTotal, ""));
                pdf_documento.UnicasCeldasBordesArribaAbajo(index, celdasGastosUsuario);

                Hashtable hashDerrama;

                // Consecutive tramos rows are numbered in order of arrival, and any non-tramos row
                // resets the counter to 1. For example, rows A tramos, A tramos, B fixed print as
                // A TRAMO 1, A TRAMO 2 and B. Two different tramos charges that follow each other
                // directly continue the same count.
                string nameTramo = "TRAMO ";
                int numTramo = 1;
                string memoriaMtsHa = "";


                for (int i = 0; i < lista_query.Count; i++)
                {
                    hashDerrama = (Hashtable)lista_query[i];

                    // Consumption is rounded to whole units with the half-to-even rule, price to
                    // four decimals and total to two. The rounded total is what gets summed, so
                    // the returned value equals the sum of the printed totals.
                    double consumo = Math.Round(double.Parse(hashDerrama["consumo"].ToString()),0);
                    double precio  = Math.Round(double.Parse(hashDerrama["precio"].ToString()), 4);
                    double totalGasto = Math.Round(double.Parse(hashDerrama["total"].ToString()), 2);

                    string limiteInf = "";
                    string limiteSup = "";
                    string supTotal = "";
                    string nombre = "";

                    // Tramos rows show their lower and upper limits as stored, and the hectares
                    // with an ha suffix, so 2.5 becomes 2,5000 ha. Other rows leave the limit
                    // cells empty.
                    if (hashDerrama["tipo_gasto"].ToString().Equals("tramos"))
                    {
                        limiteInf = hashDerrama["limite_inferior"].ToString();
                        limiteSup = hashDerrama["limite_superior"].ToString();

                        supTotal = double.Parse(hashDerrama["hectareas"].ToString()).ToString("#,0.0000", cultura) + " ha";

                        nombre = hashDerrama["nombre"].ToString() + " " + nameTramo + numTramo.ToString();
                        numTramo++;

                    }
                    else
                    {
                        nombre = hashDerrama["nombre"].ToString();
                        numTramo = 1;
                        // aPartirDe rows also show the hectares, and they set the /ha suffix
                        // appended to the consumption. The suffix variable is declared before the
                        // loop, so once set it stays on the consumption of every later row in this
                        // call.
                        if (hashDerrama["tipo_gasto"].ToString().Equals("aPartirDe"))
                        {
                            supTotal = double.Parse(hashDerrama["hectareas"].ToString()).ToString("#,0.0000", cultura) + " ha";
                            memoriaMtsHa = "/ha";
                        }
                    }

                    celdas = new ArrayList();
                    celdas.Add(pdf_documento.CrearDatosCelda(nombre));
                    celdas.Add(pdf_documento.CrearDatosCelda(limiteInf));
                    celdas.Add(pdf_documento.CrearDatosCelda(limiteSup));

                    celdas.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0",cultura) + memoriaMtsHa));
                    celdas.Add(pdf_documento.CrearDatosCelda(precio.ToString("#,0.0000", cultura)));
                    // The price unit is printed as stored, except euros/1000m3, which is shortened
                    // to the form with the euro sign.
                    string tipoGasto = hashDerrama["tipo_precio"].ToString();
                    if (tipoGasto.Equals("euros/1000m3")) tipoGasto = "€/1000m3";

                    celdas.Add(pdf_documento.CrearDatosCelda(tipoGasto));
                    celdas.Add(pdf_documento.CrearDatosCelda(supTotal));
                    celdas.Add(pdf_documento.CrearDatosCelda(totalGasto.ToString("#,0.00", cultura)));
                    pdf_documento.CrearCeldasSinBorde(index, celdas);

                    // The running total adds each row's total already rounded to two decimals.
                    total += totalGasto;
                }
                pdf_documento.CerrarTabla(index);
            }
            return total;
        }

		/// <summary>
		/// Writes the per-user charges table (concept, quantity, price, total) and returns the sum
		/// of the totals rounded to cents. When the user has no charges it writes nothing and
		/// returns 0. With detalle set to true it becomes the detail-page version used by
		/// GenerarDetalleSimpleGastosUsuario.
		/// </summary>
		public double GenerarResumenGastosUsuario(FacturacionGastoUsuarioManager factGastoUsuarioM, int idFacturacion, int idUsuario, bool detalle) {
			
			double total = 0;
            _logger.Info("Entro en GenerarDetalleUsuario");
			float[] columnas;
			int index = 0;
			ArrayList datosGastosEmision = factGastoUsuarioM.GetGastosAplicacionPorGastoEspecialUsuario(idFacturacion, idUsuario);
		
			if (datosGastosEmision.Count > 0)
			{
				// Only the detail version may start a new page; the summary version stays on the
				// invoice's summary page.
				if (detalle && !SinSaltoDetalles) pdf_documento.NuevaPagina();
				_logger.Debug("hago la cabecera");
				int tableElement = this.pdf_documento.CrearTabla(1);
				ArrayList celdas = new ArrayList();
				if(detalle) celdas.Add(this.pdf_documento.CrearDatosCelda("Detalle " + this.CabGastosEspecialesUsuario,""));
				else celdas.Add(this.pdf_documento.CrearDatosCelda(this.CabGastosEspecialesUsuario, ""));
				this.pdf_documento.SetColorCelda("blanco");
				pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
				pdf_documento.CerrarTabla(tableElement);


				_logger.Debug("Hago la cabecera de Gastos de Usuario");
				index = this.pdf_documento.CrearTabla(4);
				columnas = new float[] { 64, 12, 12, 12 };
				pdf_documento.setAnchoDeColumnasTabla(index, columnas);

				ArrayList alineamientoCabeceraCeldas = new ArrayList();
				alineamientoCabeceraCeldas.Add("izquierda");	
				alineamientoCabeceraCeldas.Add("izquierda");	
				alineamientoCabeceraCeldas.Add("izquierda");	
				alineamientoCabeceraCeldas.Add("derecha");	
				pdf_documento.SetAlignTabla(index, alineamientoCabeceraCeldas);

				ArrayList celdasGastosUsuario = new ArrayList();
				celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda(this.CabConcepto,""));
				celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda(this.CabCantidad, ""));
				celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda(this.CabPrecio, ""));
				celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda(this.CabTotal, ""));
				pdf_documento.UnicasCeldasBordesArribaAbajo(index, celdasGastosUsuario);

				Hashtable hashGastoEmision;

				for (int i = 0; i < datosGastosEmision.Count; i++)
				{
					hashGastoEmision = (Hashtable)datosGastosEmision[i];

					// Quantity keeps four decimals, price five and total two. For example, 12.5
					// units at 0.35 print as 12,5000 and 0,35000. The total is the stored total,
					// not quantity times price.
					double cantidadGasto =  Math.Round(double.Parse(hashGastoEmision["gasto_aplicacion_usuario_cantidad"].ToString()),4);
					double precioGasto =  Math.Round(double.Parse(hashGastoEmision["gasto_aplicacion_usuario_precio"].ToString()),5);
					double totalGasto =  Math.Round(double.Parse(hashGastoEmision["gasto_aplicacion_usuario_total"].ToString()),2);
					string memoriaPrecio = "--";
					string memoriaCantidad = "--";
					// A zero price or quantity prints as -- instead of a number, so a charge
					// stored with only a total shows -- in both cells.
					if (precioGasto != 0) {
						memoriaPrecio = precioGasto.ToString("#,0.00000", cultura);
					}
					if (cantidadGasto != 0) {
						memoriaCantidad = cantidadGasto.ToString("#,0.0000", cultura);
					}
					celdas = new ArrayList();
					celdas.Add(pdf_documento.CrearDatosCelda(hashGastoEmision["gasto_aplicacion_usuario_concepto"].ToString()));								
					celdas.Add(pdf_documento.CrearDatosCelda(memoriaCantidad));
					celdas.Add(pdf_documento.CrearDatosCelda(memoriaPrecio));
					celdas.Add(pdf_documento.CrearDatosCelda(totalGasto.ToString("#,0.00", cultura)));
					pdf_documento.CrearCeldasSinBorde(index, celdas);
					total = total + totalGasto;
				}
				// The detail version closes with the two-argument form, and the summary version
				// with the one-argument form used by the other summary tables.
				if(detalle) {
					pdf_documento.CerrarTabla(index,1);
				} else {
					pdf_documento.CerrarTabla(index);
				}
			}
			return total;		

		}

		/// <summary>
		/// Summary of ha/riego charges: one row per application with name, period, area, price and
		/// total. Returns the sum of the totals rounded to cents, or 0 with nothing written when
		/// the user has none.
		/// </summary>
		public double GenerarResumenGastosHaRiego(FacturacionGastoHaRiegoManager factGastoHaRiegoM, int idFacturacion, int idUsuario)
		{
			
			double total = 0;
            _logger.Info("Entro en GenerarDetalleUsuario");
			float[] columnas;
			int index = 0;
			ArrayList datosGasAplicacionHaRiego = factGastoHaRiegoM.GetGastosAplicacionPorGastoHaRiego(idFacturacion, idUsuario);
			
			if (datosGasAplicacionHaRiego.Count > 0)
			{
				_logger.Debug("hago la cabecera");
				int tableElement = this.pdf_documento.CrearTabla(1);
				ArrayList celdas = new ArrayList();
				celdas.Add(this.pdf_documento.CrearDatosCelda(this.CabGastosHaRiego, ""));
				this.pdf_documento.SetColorCelda("blanco");
				pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
				pdf_documento.CerrarTabla(tableElement);


				_logger.Debug("Hago la cabecera de Gastos de Ha/Riego");
				index = this.pdf_documento.CrearTabla(6);
				columnas = new float[] { 40, 12, 12, 12, 12, 12 };
				pdf_documento.setAnchoDeColumnasTabla(index, columnas);

				ArrayList alineamientoCabeceraCeldas = new ArrayList();
				alineamientoCabeceraCeldas.Add("izquierda");	
				alineamientoCabeceraCeldas.Add("izquierda");	
				alineamientoCabeceraCeldas.Add("izquierda");	
				alineamientoCabeceraCeldas.Add("izquierda");	
				alineamientoCabeceraCeldas.Add("izquierda");	
				alineamientoCabeceraCeldas.Add("derecha");	
				pdf_documento.SetAlignTabla(index, alineamientoCabeceraCeldas);

				ArrayList celdasGastosUsuario = new ArrayList();
				celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda(this.CabConcepto,""));
				celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda(this.CabFechaInicio, ""));
				celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda(this.CabFechaFin, ""));
				celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda(this.CabSuperficie, ""));
				celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda(this.CabPrecio, ""));
				celdasGastosUsuario.Add(pdf_documento.CrearDatosCelda(this.CabTotal, ""));
				pdf_documento.UnicasCeldasBordesArribaAbajo(index, celdasGastosUsuario);

				Hashtable hashGastoHaRiego;

				for (int i = 0; i < datosGasAplicacionHaRiego.Count; i++)
				{
					hashGastoHaRiego = (Hashtable)datosGasAplicacionHaRiego[i];

					// The area is rounded to two decimals and the price to five. Zero values print
					// as --, so 0 ha shows -- rather than 0,00.
					double superficie =  Math.Round(double.Parse(hashGastoHaRiego["gasto_aplicacion_ha_riego_superficie"].ToString()),2);
					double precio =  Math.Round(double.Parse(hashGastoHaRiego["gasto_especial_ha_riego_precio"].ToString()),5);
					double totalGasto =  Math.Round(double.Parse(hashGastoHaRiego["gasto_aplicacion_ha_riego_total"].ToString()),2);
					DateTime fechaInicio = DateTime.Parse(hashGastoHaRiego["gasto_especial_ha_riego_fecha_inicio"].ToString());
					DateTime fechaFin = DateTime.Parse(hashGastoHaRiego["gasto_especial_ha_riego_fecha_fin"].ToString());
					string memoriaPrecio = "--";
					string memoriaSuperficie = "--";
					if (precio != 0) {
						memoriaPrecio = precio.ToString("#,0.00000", cultura);
					}
					if (superficie != 0) {
						memoriaSuperficie = superficie.ToString("#,0.00", cultura);
					}
					celdas = new ArrayList();
					celdas.Add(pdf_documento.CrearDatosCelda(hashGastoHaRiego["gasto_especial_ha_riego_nombre"].ToString()));								
					celdas.Add(pdf_documento.CrearDatosCelda(fechaInicio.ToShortDateString()));
					celdas.Add(pdf_documento.CrearDatosCelda(fechaFin.ToShortDateString()));
					celdas.Add(pdf_documento.CrearDatosCelda(memoriaSuperficie));
					celdas.Add(pdf_documento.CrearDatosCelda(memoriaPrecio));
					celdas.Add(pdf_documento.CrearDatosCelda(totalGasto.ToString("#,0.00", cultura)));
					pdf_documento.CrearCeldasSinBorde(index, celdas);
					total = total + totalGasto;
				}
				
				pdf_documento.CerrarTabla(index);
			}
			return total;		

		}

		/// <summary>
		/// Summary of usos charges: one row per gasto especial with data for the user, giving name,
		/// type, hectares, quantity and total. Returns the sum of the rounded totals. The heading
		/// and the table are created on the first gasto with data.
		/// </summary>
		public double GenerarResumenGastosUsos(FacturacionGastoUsoManager factGastoUsoM, int idFacturacion, int idUsuario)
        {
			double total = 0;
			//En esta funcion generamos el dettale de gastos de usos agrupando por cada tipo de gasto especial configurado
			//Hay gastos especiales nivel usuario y grupo de pagador
			//Para cada uno recuperamos el detalle y generamos las tablas correspondientes añadiendo al pdf
            _logger.Info("Entro en GenerarDetalleUsos");
			float[] columnas;
			int index = 0;
			bool hayConcepto = false; 
			bool primeraVez = false; 
			if (this.listaGastosEspecialesUsosFacturacion.Count > 0)
            {
				int tableElement2 = 0;
                 _logger.Debug("Antes de entrar en bucle a Recorrer la lista de GAstos Especiales de la facturacion");
                for (int i = 0; i < this.listaGastosEspecialesUsosFacturacion.Count; i++)
                {
					_logger.Debug("Recupero los datos del gasto especial de usos ");
					Hashtable datosTmpGastoEspecial = (Hashtable)this.listaGastosEspecialesUsosFacturacion[i];
					int gastoEspecialId = int.Parse(datosTmpGastoEspecial["id"].ToString());
					string gastoEspecialTipopagador = datosTmpGastoEspecial["tipo_pagador"].ToString();

					_logger.Debug("Gasto especial "+gastoEspecialId.ToString());
					// This query returns one positional list for the gasto rather than rows.
					// Elements 0 and 1 are printed as text, and elements 2 to 4 are parsed as
					// numbers.
					ArrayList datosGastosEspecialesUsuario = factGastoUsoM.GetGastoEspecialUsoAplicadoUsuarioFacturacion(idFacturacion, gastoEspecialId, gastoEspecialTipopagador, idUsuario);								
					_logger.Debug("Recuperado el total del gasto especial para ese usuario y facturacion");
					if (datosGastosEspecialesUsuario.Count > 0) {
						hayConcepto = true;

						if (!primeraVez) {
							_logger.Debug("hago la cabecera");
							tableElement2 = this.pdf_documento.CrearTabla(1);
							ArrayList celdas = new ArrayList();
							celdas = new ArrayList();
							celdas.Add(this.pdf_documento.CrearDatosCelda(this.CabGastosEspecialesUsos,""));
							this.pdf_documento.SetColorCelda("blanco");
							pdf_documento.CrearCeldasSinBorde(tableElement2, celdas);

							_logger.Debug("Hago la cabecera de Gastos de usos");
							index = this.pdf_documento.CrearTabla(5);
							columnas = new float[] { 52, 11, 12, 12, 13 };
							pdf_documento.setAnchoDeColumnasTabla(index, columnas);

							ArrayList alineamientoCabeceraCeldas = new ArrayList();
							alineamientoCabeceraCeldas.Add("izquierda");	
							alineamientoCabeceraCeldas.Add("izquierda");	
							alineamientoCabeceraCeldas.Add("izquierda");	
							alineamientoCabeceraCeldas.Add("izquierda");	
							alineamientoCabeceraCeldas.Add("derecha");	
							pdf_documento.SetAlignTabla(index, alineamientoCabeceraCeldas);

							ArrayList celdasUsosFactura = new ArrayList();
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabNombre,""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabTipo, ""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabHaUsos, ""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabCantidad, ""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabTotal, ""));
							pdf_documento.UnicasCeldasBordesArribaAbajo(index, celdasUsosFactura);

							primeraVez = true;
						}

     
					
                        _logger.Debug("Hay datos de gasto especial entro para despues escribirlos en el pdf factura");
 
		                ArrayList celdasConsumoDeta = new ArrayList();
	                    _logger.Debug("Antes de recuperar los datos de valores double");

						// Element 2 is the area (four decimals), element 3 the value printed under
						// the quantity header (four decimals) and element 4 the total (two
						// decimals). The rounded total is the one added to the return value.
						double supTotal = Math.Round(double.Parse(datosGastosEspecialesUsuario[2].ToString()), 4);
	                    double precioHectarea = Math.Round(double.Parse(datosGastosEspecialesUsuario[3].ToString()), 4); ;
	                    double totalGasto = Math.Round(double.Parse(datosGastosEspecialesUsuario[4].ToString()), 2);

						_logger.Debug("Sup "+supTotal.ToString()+" precio "+precioHectarea.ToString()+" total "+totalGasto.ToString());
                        celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(datosGastosEspecialesUsuario[0].ToString()));
						celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(datosGastosEspecialesUsuario[1].ToString()));
						celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(supTotal.ToString("#,0.0000", cultura)));
						celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(precioHectarea.ToString("#,0.0000", cultura)));
                        celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(totalGasto.ToString("#,0.00", cultura)));
                        pdf_documento.CrearCeldasSinBorde(index, celdasConsumoDeta);
                        _logger.Debug("Celdas creadas en el pdf");
                        total = total + totalGasto;
                        _logger.Debug("Sumas parciales");								
						
					}
                }
				// Both tables stay open while rows are added and are closed only if some gasto had
				// data, the heading table first. With no data neither table was created, so
				// nothing is closed.
				if (hayConcepto) {
					pdf_documento.CerrarTabla(tableElement2);
					pdf_documento.CerrarTabla(index);	
					
				}
				
            }
			_logger.Debug("Fin");
			return total;

		}

		/// <summary>
		/// Summary of parcela charges: one row per gasto especial de parcela with data for the
		/// user, showing name, area, price and total, and returning the sum of the rounded totals.
		/// </summary>
		public double GenerarResumenGastosParcelas(FacturacionGastoParcelaManager factGastoParcelaM, int idFacturacion, int idUsuario)
        {
			
			double total = 0;
            //En esta funcion generamos el dettale de gastos de parcelas agrupando por cada tipo de gasto especial configurado
			//Hay varios, ver Catalogo de Gastos Especiales
			//Para cada uno recuperamos el detalle y generamos las tablas correspondientes añadiendo al pdf
            _logger.Info("Entro en GenerarDetalleParcelas");
			float[] columnas;
			int index = 0;
			int i2=0;
			bool hayConcepto = false; 
			bool primeraVez = false; 
			if (this.listaGastosEspecialesParcelaFacturacion.Count > 0)
            {
                _logger.Debug("Antes de entrar en bucle a Recorrer la lista de GAstos Especiales Parcela de la facturacion");
                for (int i = 0; i < this.listaGastosEspecialesParcelaFacturacion.Count; i++)
                {
					_logger.Debug("Recupero los datos del gasto especial de Parcelas ");
					Hashtable datosTmpGastoEspecial = (Hashtable)this.listaGastosEspecialesParcelaFacturacion[i];
					int gastoEspecialId = int.Parse(datosTmpGastoEspecial["id"].ToString());

					_logger.Debug("Gasto especial "+gastoEspecialId.ToString());
					ArrayList datosGastosEspecialesParcela = factGastoParcelaM.GetGastoEspecialParcelaAplicadoUsuarioFacturacion(idFacturacion, gastoEspecialId, idUsuario);								
					_logger.Debug("Recuperado el total del gasto especial parcela para ese usuario y facturacion");
					if (datosGastosEspecialesParcela.Count > 0) {
						if (!primeraVez) {
							_logger.Debug("hago la cabecera");
							i2 = this.pdf_documento.CrearTabla(1);
							ArrayList celdas = new ArrayList();
							celdas = new ArrayList();
							celdas.Add(this.pdf_documento.CrearDatosCelda(this.CabGastosParcela,""));
							this.pdf_documento.SetColorCelda("blanco");
							pdf_documento.CrearCeldasSinBorde(i2, celdas);

							_logger.Debug("Hago la cabecera de Gastos de Parcelas");
							index = this.pdf_documento.CrearTabla(4);
							columnas = new float[] { 57, 14, 14, 15 };
							pdf_documento.setAnchoDeColumnasTabla(index, columnas);

							ArrayList alineamientoCabeceraCeldas = new ArrayList();
							alineamientoCabeceraCeldas.Add("izquierda");	
							alineamientoCabeceraCeldas.Add("izquierda");	
							alineamientoCabeceraCeldas.Add("izquierda");	
							alineamientoCabeceraCeldas.Add("derecha");	
							pdf_documento.SetAlignTabla(index, alineamientoCabeceraCeldas);

							ArrayList celdasUsosFactura = new ArrayList();
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabNombre,""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabSuperficie, ""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabCantidad, ""));
							celdasUsosFactura.Add(pdf_documento.CrearDatosCelda(this.CabTotal, ""));
							pdf_documento.UnicasCeldasBordesArribaAbajo(index, celdasUsosFactura);

							primeraVez = true;
						}


                        _logger.Debug("Hay datos de gasto especial entro para despues escribirlos en el pdf factura");

                        ArrayList celdasConsumoDeta = new ArrayList();
                        Hashtable valoresDeta = new Hashtable(); 
	                    _logger.Debug("Antes de recuperar los datos de valores double");
	                    // Only the first row of the result is used. Its column names show that it
	                    // carries the summed area and the summed total of the gasto for this user.
	                    valoresDeta = (Hashtable)datosGastosEspecialesParcela[0];

	                    double supParcela = Math.Round(double.Parse(valoresDeta["sum_parcela_sup_riego_parcela_sup_precario"].ToString()), 4);
	                    double precioHectarea = Math.Round(double.Parse(valoresDeta["gasto_especial_precio_hectarea"].ToString()), 4);
	                    double totalGasto = Math.Round(double.Parse(valoresDeta["sum_gasto_aplicacion_parcela_total_gasto"].ToString()), 2);

						_logger.Debug("Sup "+supParcela.ToString()+" precio "+precioHectarea.ToString()+" total "+totalGasto.ToString());
                        celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(valoresDeta["gasto_especial_nombre"].ToString()));
						celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(supParcela.ToString("#,0.0000", cultura)));
						celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(precioHectarea.ToString("#,0.0000", cultura)));
                        celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(totalGasto.ToString("#,0.00", cultura)));
                        pdf_documento.CrearCeldasSinBorde(index, celdasConsumoDeta);
                        _logger.Debug("Celdas creadas en el pdf");
                        total = total + totalGasto;
                        _logger.Debug("Sumas parciales");								
						
					}
                }
				if (primeraVez) {
				pdf_documento.CerrarTabla(i2);
				pdf_documento.CerrarTabla(index);					
				}
            }
			_logger.Debug("Fin");
			return total;

		}

        /// <summary>
        /// Summary of metered consumption for one invoice. It reads the stored
        /// FacturacionContadores rows of the invoice, ordered by use type, and writes use,
        /// consumption, hectares, m3 per hectare, water price and amount for each. Returns the sum
        /// of the amounts, which the generators use to decide on the meter detail.
        /// </summary>
        public double GenerarResumenContadores(int idUsuario,
                                               string fechaInicio,
                                               string fechaFin,
                                               int idFacturaActual)
        {
            double total = 0;

			float[] columnas;

            ListaFacturacionContadores listaResFacturacionContadores = new ListaFacturacionContadores();
            // Rows are selected by the invoice id alone, and their order follows the tipo_uso
            // column.
            listaResFacturacionContadores.SetWhere("id_factura = " + idFacturaActual);
            listaResFacturacionContadores.SetOrderBy("tipo_uso");
            listaResFacturacionContadores.EjecutaSelect();
            FacturacionContadores[] facturacionContador;

            facturacionContador = new FacturacionContadores[0];
            // Only a null result skips the section. A non-null array with no elements still writes
            // the heading and the header row, and the method then returns 0.
            facturacionContador = listaResFacturacionContadores.LoadFacturacionContadores();

            if (facturacionContador != null)
            {

                _logger.Debug("hago la cabecera");
                int tableElement = this.pdf_documento.CrearTabla(1);
                ArrayList celdas = new ArrayList();
                celdas.Add(this.pdf_documento.CrearDatosCelda(this.CabFacturacionContadores,""));
                this.pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
                pdf_documento.CerrarTabla(tableElement);


                _logger.Debug("Hago la cabecera de Consumo Contadores");
                int index = this.pdf_documento.CrearTabla(6);
				columnas = new float[] { 20, 14, 15, 18, 17, 16 };
				pdf_documento.setAnchoDeColumnasTabla(index, columnas);

				ArrayList alineamientoCabeceraCeldas = new ArrayList();
                alineamientoCabeceraCeldas.Add("izquierda");
				alineamientoCabeceraCeldas.Add("izquierda");
				alineamientoCabeceraCeldas.Add("izquierda");
				alineamientoCabeceraCeldas.Add("izquierda");
				alineamientoCabeceraCeldas.Add("izquierda");
				alineamientoCabeceraCeldas.Add("derecha");
				pdf_documento.SetAlignTabla(index, alineamientoCabeceraCeldas);

                ArrayList celdasConsumoDeta = new ArrayList();
                celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(this.CabTipoUso,""));
                celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(this.CabConsumo, ""));
                celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(this.CabHa, ""));
                celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(this.CabConsumoM3Ha, ""));
                celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(this.CabPrecioAgua, ""));
                celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(this.CabImporteTotal, ""));
                pdf_documento.UnicasCeldasBordesArribaAbajo(index, celdasConsumoDeta);
                
                _logger.Debug("Antes de entrar en bucle a Recorrer la lista de Resumen Concesiones de la factura");
                for (int i = 0; i < facturacionContador.Length; i++)
                {
                    FacturacionContadores facturaResumenCon = facturacionContador[i];
                    ArrayList celdasResumenConsumo = new ArrayList();
					
					string memoriaHaRegadas = " -- ";
					string memoriaM3Ha = " -- ";


					double has_regadas = facturaResumenCon.GetHaRegadas();
					double m3_ha = facturaResumenCon.GetM3Ha();
					// The stored price is multiplied by 1000 for display, so 0.045 prints as 45,00
					// in the water-price column.
					double euros_contador = facturaResumenCon.GetPrecio() * 1000;


					// Hectares and m3 per hectare are shown only when both are positive; otherwise
					// both cells show --.
					if (m3_ha > 0 && has_regadas >0)
					{

						memoriaM3Ha = m3_ha.ToString("#,0.00",cultura);
						memoriaHaRegadas = has_regadas.ToString("#,0.0000",cultura);
					}

                    celdasResumenConsumo.Add(pdf_documento.CrearDatosCelda(facturaResumenCon.GetTipoUso()));
                    celdasResumenConsumo.Add(pdf_documento.CrearDatosCelda(facturaResumenCon.GetConsumo().ToString("#,0",cultura)));
                    celdasResumenConsumo.Add(pdf_documento.CrearDatosCelda(memoriaHaRegadas));
                    celdasResumenConsumo.Add(pdf_documento.CrearDatosCelda(memoriaM3Ha));
                    celdasResumenConsumo.Add(pdf_documento.CrearDatosCelda(euros_contador.ToString("#,0.00", cultura)));
                    celdasResumenConsumo.Add(pdf_documento.CrearDatosCelda(facturaResumenCon.GetImporte().ToString("#,0.00",cultura)));

					pdf_documento.CrearCeldasSinBorde(index, celdasResumenConsumo);
                    _logger.Debug("Celdas creadas en el pdf");
                    // The amount added to the total is GetImporte as stored, without rounding in
                    // this method.
                    total = total + facturaResumenCon.GetImporte();
                    _logger.Debug("Sumas parciales de importe Consumo");
                }
				pdf_documento.CerrarTabla(index);
            }
            return total;
        }

        /// <summary>
        /// Summary of request-based consumption for one invoice. It has the same layout as the
        /// meter summary but reads FacturacionConcesiones rows ordered by use type, and returns the
        /// sum of their amounts. The result decides whether the request details are added.
        /// </summary>
        public double GenerarResumenAcequias(int idUsuario,
                                               string fechaInicio,
                                               string fechaFin,
                                               int idFacturaActual)
        {
            double total = 0;

			float[] columnas;

            ListaFacturacionConcesiones listaResFacturacionCon = new ListaFacturacionConcesiones();
            listaResFacturacionCon.SetWhere("id_factura = " + idFacturaActual);
            listaResFacturacionCon.SetOrderBy("tipo_uso");
            listaResFacturacionCon.EjecutaSelect();
            FacturacionConcesiones[] facturacionConcesiones;

            facturacionConcesiones = new FacturacionConcesiones[0];
            facturacionConcesiones = listaResFacturacionCon.LoadFacturacionConcesiones();

            if (facturacionConcesiones != null)
            {

                _logger.Debug("hago la cabecera");
                int tableElement = this.pdf_documento.CrearTabla(1);
                ArrayList celdas = new ArrayList();
                celdas.Add(this.pdf_documento.CrearDatosCelda(this.CabFacturacionAcequias,""));
                this.pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
                pdf_documento.CerrarTabla(tableElement);


                _logger.Debug("Hago la cabecera de Concesiones");
                int index = this.pdf_documento.CrearTabla(6);
				columnas = new float[] { 20, 14, 15, 18,17, 16 };
				pdf_documento.setAnchoDeColumnasTabla(index, columnas);

				ArrayList alineamientoCabeceraCeldas = new ArrayList();
                alineamientoCabeceraCeldas.Add("izquierda");
				alineamientoCabeceraCeldas.Add("izquierda");
				alineamientoCabeceraCeldas.Add("izquierda");
				alineamientoCabeceraCeldas.Add("izquierda");
				alineamientoCabeceraCeldas.Add("izquierda");
				alineamientoCabeceraCeldas.Add("derecha");
				pdf_documento.SetAlignTabla(index, alineamientoCabeceraCeldas);

                ArrayList celdasConsumoDeta = new ArrayList();
                celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(this.CabTipoUso,""));
                celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(this.CabConsumo, ""));
                celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(this.CabHa, ""));
                celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(this.CabConsumoM3Ha, ""));
                celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(this.CabPrecioAgua, ""));
                celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(this.CabImporteTotal, ""));
                pdf_documento.UnicasCeldasBordesArribaAbajo(index, celdasConsumoDeta);
                
                _logger.Debug("Antes de entrar en bucle a Recorrer la lista de Resumen Concesiones de la factura");
                for (int i = 0; i < facturacionConcesiones.Length; i++)
                {
                    FacturacionConcesiones facturaResumenCon = facturacionConcesiones[i];
                    ArrayList celdasResumenConsumo = new ArrayList();
					
					string memoriaHaRegadas = " -- ";
					string memoriaM3Ha = " -- ";

					double m3_ha = facturaResumenCon.GetM3Ha(); 
					double has_regadas = facturaResumenCon.GetHaRegadas();
					// The price shown is the stored price times 1000, as in the meter summary, so
					// 0.03 prints as 30,00.
					double euros_acequia = facturaResumenCon.GetPrecio() * 1000;

					_logger.Debug("Factura Tipo Uso "+facturaResumenCon.GetTipoUso()+" has_regadas "+has_regadas.ToString()+" m3_ha "+m3_ha.ToString());
					if (m3_ha > 0 && has_regadas >0)
					{
						memoriaM3Ha = m3_ha.ToString("#,0.00",cultura);
						memoriaHaRegadas = has_regadas.ToString("#,0.0000",cultura);
					}





                    celdasResumenConsumo.Add(pdf_documento.CrearDatosCelda(facturaResumenCon.GetTipoUso()));
                    celdasResumenConsumo.Add(pdf_documento.CrearDatosCelda(facturaResumenCon.GetConsumo().ToString("#,0", cultura)));
                    celdasResumenConsumo.Add(pdf_documento.CrearDatosCelda(memoriaHaRegadas));
                    celdasResumenConsumo.Add(pdf_documento.CrearDatosCelda(memoriaM3Ha));
                    celdasResumenConsumo.Add(pdf_documento.CrearDatosCelda(euros_acequia.ToString("#,0.00", cultura)));
                    celdasResumenConsumo.Add(pdf_documento.CrearDatosCelda(facturaResumenCon.GetImporte().ToString("#,0.00", cultura)));
                    pdf_documento.CrearCeldasSinBorde(index, celdasResumenConsumo);
                    _logger.Debug("Celdas creadas en el pdf");
                    total = total + facturaResumenCon.GetImporte();
                    _logger.Debug("Sumas parciales de importe Consumo");
                }
				pdf_documento.CerrarTabla(index);
            }
            return total;
        }

		/// <summary>
		/// Writes the totals block: a consumption line and a charges line, each only when its
		/// amount is positive, then the invoice total, which is always printed. The amounts use
		/// #,0.00 without the Spanish culture, so they follow the thread culture. Each line has an
		/// empty left cell that pushes the text to the right column.
		/// </summary>
		public void datosTotalFactura(double importeConsumos, double importeGastos, double importeTotal)
         {
            int tableElement = this.pdf_documento.CrearTabla(2);
			float[] columnas = { 70f, 25f };
			pdf_documento.setAnchoDeColumnasTabla(tableElement, columnas);
			ArrayList alineamientoCabeceraCeldas = new ArrayList();
            alineamientoCabeceraCeldas.Add("izquierda");	
            alineamientoCabeceraCeldas.Add("derecha");	
            pdf_documento.SetAlignTabla(tableElement, alineamientoCabeceraCeldas);
            

			// A consumption amount of zero or less omits its line. With 0 and 120.5, only the
			// charges line and the total appear.
			if (importeConsumos > 0) {
				ArrayList celdasImportesFactura = new ArrayList();
				celdasImportesFactura.Add(this.pdf_documento.CrearDatosCelda(""));
                celdasImportesFactura.Add(this.pdf_documento.CrearDatosCelda(CabTotalConsumo, " " + importeConsumos.ToString("#,0.00")));
                this.pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tableElement, celdasImportesFactura);
				this.pdf_documento.CerrarTabla(tableElement);

				// After a line's table is closed, a new one with the same widths and alignment is
				// created for the following line.
				tableElement = this.pdf_documento.CrearTabla(2);
				this.pdf_documento.setAnchoDeColumnasTabla(tableElement, columnas);
				this.pdf_documento.SetAlignTabla(tableElement, alineamientoCabeceraCeldas);
			}

			if (importeGastos > 0) {
				ArrayList celdasImportesFactura = new ArrayList();
				celdasImportesFactura.Add(this.pdf_documento.CrearDatosCelda(""));
                celdasImportesFactura.Add(this.pdf_documento.CrearDatosCelda(CabTotalGasto, " " + importeGastos.ToString("#,0.00")));
                this.pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tableElement, celdasImportesFactura);
				this.pdf_documento.CerrarTabla(tableElement);

				tableElement = this.pdf_documento.CrearTabla(2);
				this.pdf_documento.setAnchoDeColumnasTabla(tableElement, columnas);
				this.pdf_documento.SetAlignTabla(tableElement, alineamientoCabeceraCeldas);
			}
			// The total line always gets a fresh table of its own, whichever of the lines above
			// were printed.
			tableElement = this.pdf_documento.CrearTabla(2);
			this.pdf_documento.setAnchoDeColumnasTabla(tableElement, columnas);
			this.pdf_documento.SetAlignTabla(tableElement, alineamientoCabeceraCeldas);

			ArrayList celdasImportesFactura2 = new ArrayList();
			celdasImportesFactura2.Add(this.pdf_documento.CrearDatosCelda(""));
            celdasImportesFactura2.Add(this.pdf_documento.CrearDatosCelda(CabTotalFactura, " " + importeTotal.ToString("#,0.00")));
            this.pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tableElement, celdasImportesFactura2);
			pdf_documento.CerrarTabla(tableElement);
            
        }


		/// <summary>
		/// Prints tmpTxtLibre in small justified type in a one-column table. It is called after the
		/// bank block of every invoice.
		/// </summary>
		public void escribirTxtLibre()
        {

			
			int tableElement = this.pdf_documento.CrearTabla(1);

			pdf_documento.SetTamanyoFuentePeque(); 

			ArrayList alineamientoCabeceraCeldas = new ArrayList();
			alineamientoCabeceraCeldas.Add("justificar");	
			pdf_documento.SetAlignTabla(tableElement, alineamientoCabeceraCeldas);

			ArrayList celdas = new ArrayList();
			celdas.Add(this.pdf_documento.CrearDatosCelda(this.tmpTxtLibre));
			this.pdf_documento.SetColorCelda("blanco");
			pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
			pdf_documento.CerrarTabla(tableElement);

		}

		/// <summary>
		/// Main generator. For each user id in listaUsuarios and each facturacion, it fetches that
		/// user's invoices, sets the run flags and gasto lists, and writes the invoices one after
		/// another into a new PDF, returning the file name. opContentDetalle selects simple or
		/// complete details, listaGastosUsos filters the selected usos list, and grafico adds a
		/// chart.
		/// </summary>
		public string GenerarPdfFacturas(bool logotipo,
		                              bool impreso,
		                              bool grafico,		                              
		                              bool sinSaltoDetalles,
		                              bool peticionesParcela,
		                              bool peticionesHidrante,
		                              bool contadores,
		                              bool gastosUsos,
		                              bool gastosUsuarios,
		                              bool gastosConsumo,
		                              bool gastosHaRiego,
									  bool gastosParcelas,
		                              string opContentDetalle,
                                      bool incRteFacturas,
                                      int orden,
                                      string listaUsuarios,
                                      string listaGastosUsos,
                                      bool dobleCara) {

            DobleCara = dobleCara;
             Random rnd = new Random();
        int val = rnd.Next();

            // The name is Facturas followed by day, month, year, hour, minute and second taken
            // from DateTime.Now.
            nameFilePdf =
                "Facturas" + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
            filePdf = Utilidades.GetPathTmp()+ nameFilePdf;
            pdf_documento.CrearPdf(filePdf);

            // The footer is attached to the writer before AbrirPdf, and page-number ranges are
            // enabled on it.
            pie = new PiePaginaInforme();
            pdf_documento.SetHeaderFooter(pie);
            pie.setPageNumberRange(true);

			// The community record is loaded once and reused for the header of every invoice and
			// for the optional sender block.
			Comunidad comunidadInfoF = new Comunidad();
			comunidadInfoF.LoadComunidad();

            FacturacionManager facturacionM = new FacturacionManager();

			// orden picks the invoice sort: 1 invoice number, 2 user, 3 accounting id, 4 user
			// code, 5 town name then user. Zero, negative and unknown values keep invoice-number
			// order.
			string orderby = "factura.numero";
			if (orden > 0) {
				switch (orden) {
					case 1:
						orderby = "factura.numero"; break;
					case 2:
						orderby = "usuario"; break;
					case 3:
						orderby = "id_contable"; break;
					case 4:
						orderby = "codigo_usuario"; break;
					case 5:
						orderby = "municipio.nombre,usuario"; break;
					default:
						orderby = "factura.numero"; break;
				}
			}

            String arrCampos = "id,fecha_emision,fecha_inicio, fecha_fin, nombre";
			// Every facturacion is read, oldest issue date first. arrCampos names the keys of each
			// returned row.
			String strSQL = "SELECT id, fecha_emision, fecha_inicio, fecha_fin, nombre FROM facturacion ORDER BY fecha_emision";
         ArrayList arrFacturacion = database.EjecutaSelect(strSQL, arrCampos);
			
			int idFacturacion = 0;
            Hashtable datosFacturacion;
            string tmpFechaInicioF = "";
            string tmpFechaFinF = "";

            // The document is opened once, after the footer is attached and before any invoice
            // content.
            pdf_documento.AbrirPdf();

					// An empty listaUsuarios writes no invoice at all. Otherwise the
					// comma-separated ids are used as given, spaces included. The loops run user
					// first, then facturacion, so each user's invoices stay together in
					// facturacion date order.
					if (listaUsuarios.Length > 0) {
						string[] clientes = listaUsuarios.Split(new Char[] { ',' });
						for(int k=0; k<clientes.Length; k++) {
							String usuarioB = clientes[k];
							for (int i = 0; i < arrFacturacion.Count; i++)
							{
								datosFacturacion = (Hashtable)arrFacturacion[i];

								idFacturacion = int.Parse(datosFacturacion["id"].ToString());

								tmpFechaInicioF = DateTime.Parse(datosFacturacion["fecha_inicio"].ToString()).ToShortDateString();
								tmpFechaFinF = DateTime.Parse(datosFacturacion["fecha_fin"].ToString()).ToShortDateString();

								ArrayList facturas = facturacionM.GetFacturasByFacturacionAndSelUsers(idFacturacion, orderby, usuarioB);
								
								// The flags get the same argument values on every pass; only the
								// gasto lists really change from one facturacion to the next.
								this.IncluirDetallePeticionesParcela = peticionesParcela;
								this.IncluirDetallePeticionesHidrante = peticionesHidrante;

								this.IncluirDetalleContadores = contadores;
								this.IncluirDetalleGastosUsos = gastosUsos;
								this.IncluirDetalleGastosUsuario = gastosUsuarios;
								this.IncluirDetalleGastosConsumo = gastosConsumo;
								this.IncluirDetalleGastosHaRiego = gastosHaRiego;
								this.IncluirDetalleGastosParcela = gastosParcelas;
								this.SinSaltoDetalles = sinSaltoDetalles;

								this.ConLogotipo = logotipo;
								this.PapelImpreso = impreso;
								this.OpcionContenidoDetalle = opContentDetalle;

								FacturacionConsumoManager facturacionConsumoM = new FacturacionConsumoManager();
								FacturacionGastoUsuarioManager factGastoUsuarioM = new FacturacionGastoUsuarioManager();
								FacturacionGastoUsoManager factGastoUsoM = new FacturacionGastoUsoManager();
								// The usos and parcela lists depend on idFacturacion, so they are
								// reloaded for each facturacion before its invoices are written.
								// The section methods read them from these fields.
								this.listaGastosEspecialesUsosFacturacion = factGastoUsoM.GetGastosEspecialesFacturacionBySel(idFacturacion, "");
								this.listaGastosEspecialesUsosFacturacionSel = factGastoUsoM.GetGastosEspecialesFacturacionBySel(idFacturacion, listaGastosUsos);

								FacturacionGastoParcelaManager factGastoParcelaM = new FacturacionGastoParcelaManager();
								this.listaGastosEspecialesParcelaFacturacion = factGastoParcelaM.GetGastosEspecialesParcelaFacturacion(idFacturacion);
								FacturacionGastoDerramaManager factGastoDerraM = new FacturacionGastoDerramaManager();
								FacturacionGastoHaRiegoManager factGastoHaRiegoM = new FacturacionGastoHaRiegoManager();
								

								IEnumerator e = facturas.GetEnumerator();

								Hashtable datosTmpFactura;
								// The enumerator is advanced once per pass, for Count passes, so
								// each invoice row is visited once in the query's order.
								for (int j = 1; j <= facturas.Count; j++) //Para recorrer los clientes
								{
									//Avanzamos en el iterador
									e.MoveNext();
									datosTmpFactura = (Hashtable)e.Current;

									// Rows with an empty user id get no content. The page break
									// and the double-sided padding after this block still run for
									// them.
									if (datosTmpFactura["id_usuario"].ToString().Length > 0)
									{
										_logger.Debug("recuperar Identificador de la factura");
										int idFacturaActual = int.Parse(datosTmpFactura["id_factura"].ToString());
										// The footer receives this invoice's id before any of the
										// invoice's content is written.
										pie.setIdentifier(idFacturaActual);

										this.pdf_documento.SetTamanyoFuenteGrande();

										// Order on the first page: community header, client block
										// and summary label; then the acequia, meter, usos, user,
										// parcela, derrama and ha/riego summaries; then totals,
										// optional chart, bank block and free text.
										cabeceraComunidadCliente(comunidadInfoF);
										// The same invoice row serves as both invoice data and
										// client data, so it must hold the client columns that
										// rellenardatosFactura reads.
										rellenardatosFactura(datosTmpFactura, datosTmpFactura, comunidadInfoF, incRteFacturas); //Datos del Cliente
										cabeceraHojaResumen();
										double resumenAcequias = 0;
										double resumenContadores = 0;
										double resumenConsumos = 0;

										_logger.Debug("Antes de llamar a GenerarDetalleAcequia");
										resumenAcequias = GenerarResumenAcequias(int.Parse(datosTmpFactura["id_usuario"].ToString()),
																				 tmpFechaInicioF,
																				 tmpFechaFinF,
																				 idFacturaActual);
										resumenContadores = GenerarResumenContadores(int.Parse(datosTmpFactura["id_usuario"].ToString()),
																					 tmpFechaInicioF,
																					 tmpFechaFinF,
																					 idFacturaActual);
										// These sums, and resumenGastos below, are not printed.
										// The totals block prints importe_consumo, importe_gasto
										// and total_factura from the invoice row, and each
										// section's return value only gates its detail pages.
										resumenConsumos = resumenAcequias + resumenContadores;

										double resumenGastosUsuario = 0;
										double resumenGastosUsos = 0;
										double resumenGastosParcelas = 0;

										double resumenGastosDerrama = 0;
										double resumenGastosHaRiego = 0;
										double resumenGastos = 0;

										resumenGastosUsos = GenerarResumenGastosUsos(factGastoUsoM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
										resumenGastosUsuario = GenerarResumenGastosUsuario(factGastoUsuarioM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()),false);
										resumenGastosParcelas = GenerarResumenGastosParcelas(factGastoParcelaM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
										// The derrama rows are fetched here instead of inside the
										// summary method because the derrama detail loop below
										// reuses the same list.
										ArrayList resumenGastosDerramaConsumo = factGastoDerraM.GetGastosAplicacionPorGastoDerramaConsumo(idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
										resumenGastosDerrama = GenerarResumenGastosDerramaConsumo(resumenGastosDerramaConsumo, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
										resumenGastosHaRiego = GenerarResumenGastosHaRiego(factGastoHaRiegoM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
										resumenGastos = resumenGastosUsuario + resumenGastosUsos + resumenGastosDerrama + resumenGastosHaRiego;
										datosTotalFactura(double.Parse(datosTmpFactura["importe_consumo"].ToString()), double.Parse(datosTmpFactura["importe_gasto"].ToString()), double.Parse(datosTmpFactura["total_factura"].ToString()));

										// The chart is built for the facturacion period, as
										// short-date text, and for this user and invoice. An empty
										// file name from CreateChart adds nothing.
										if (grafico)
										{
											_logger.Debug("ANTES de generar gráfico");
											GraficoFactura grafC = new GraficoFactura();
											string nameFileChart = grafC.CreateChart(tmpFechaInicioF, tmpFechaFinF, int.Parse(datosTmpFactura["id_usuario"].ToString()), idFacturaActual);
											_logger.Debug("DESPUES de generar gráfico");
											if (nameFileChart.Length > 0)
											{
												IncluirGraficoEnFactura(nameFileChart);
											}
										}
                                        // Convert.ToBoolean accepts True or False in any letter
                                        // case; any other text, such as 1, throws FormatException.
                                        bool electronica=Convert.ToBoolean(datosTmpFactura["electronica"].ToString());
                                        GenerarResumenBancos(facturacionM, int.Parse(datosTmpFactura["id_usuario"].ToString()), datosTmpFactura["fecha_vencimiento"].ToString(),electronica);
										escribirTxtLibre();

										// Detail pages follow in a fixed order: requests by parcel
										// and by hydrant, meters, usos, parcela, user charges,
										// derrama consumption and ha/riego charges. The request
										// details need a positive acequia total and at least one
										// of their two switches.
										if (resumenAcequias > 0 && (this.IncluirDetallePeticionesParcela || this.IncluirDetallePeticionesHidrante))
										{
											// With SinSaltoDetalles the detail methods do not
											// break pages themselves, so this single break
											// separates the summary from the first detail. The
											// flag keeps the break from repeating.
											if (!SaltoPaginaHojaResumenDetalle && SinSaltoDetalles)
											{
												pdf_documento.NuevaPagina();
												SaltoPaginaHojaResumenDetalle = true;
											}
											if (this.IncluirDetallePeticionesParcela)
											{
												// The detail period is the earliest start and the
												// latest end of the requests assigned to this
												// invoice, taken from the first row of the query.
												// Both bounds are reformatted as short dates here.
												ArrayList arrFechasAsignacionC1 = facturacionConsumoM.GetFechasAsignacionConsumosPeticiones(idFacturaActual);
												_logger.Debug(resumenAcequias + " hay consumo acequias " + arrFechasAsignacionC1.Count.ToString());
												if (arrFechasAsignacionC1.Count > 0)
												{
													Hashtable datosHT = (Hashtable)arrFechasAsignacionC1[0];
													string fechaInicio = DateTime.Parse(datosHT["min_concesion_fecha_inicio_uso"].ToString()).ToShortDateString();
													string fechaFin = DateTime.Parse(datosHT["max_concesion_fecha_fin_uso"].ToString()).ToShortDateString();
													string nombre = "Periodo de " + fechaInicio + " hasta " + fechaFin;
													_logger.Debug("periodo recuperado " + fechaInicio + "--" + fechaFin);
													GenerarDetalleSimpleConcesiones(facturacionConsumoM, int.Parse(datosTmpFactura["id_usuario"].ToString()), idFacturaActual, fechaInicio, fechaFin, 0, nombre);
												}
											}
											if (this.IncluirDetallePeticionesHidrante)
											{
												ArrayList arrFechasAsignacionC1 = facturacionConsumoM.GetFechasAsignacionConsumosPeticiones(idFacturaActual);
												_logger.Debug(resumenAcequias + " hay consumo acequias " + arrFechasAsignacionC1.Count.ToString());
												if (arrFechasAsignacionC1.Count > 0)
												{
													Hashtable datosHT = (Hashtable)arrFechasAsignacionC1[0];
													// Here the bounds are passed on as the database
													// text, without the short-date conversion used just
													// above.
													string fechaInicio = datosHT["min_concesion_fecha_inicio_uso"].ToString();
													string fechaFin = datosHT["max_concesion_fecha_fin_uso"].ToString();
													string nombre = "Periodo de " + fechaInicio + " hasta " + fechaFin;
													_logger.Debug("periodo recuperado " + fechaInicio + "--" + fechaFin);
													GenerarDetalleSimpleConcesionesHidrante(facturacionConsumoM, int.Parse(datosTmpFactura["id_usuario"].ToString()), idFacturaActual, fechaInicio, fechaFin, 0, nombre);
												}
											}
										}
										if (resumenContadores > 0 && this.IncluirDetalleContadores)
										{
											if (!SaltoPaginaHojaResumenDetalle && SinSaltoDetalles)
											{
												pdf_documento.NuevaPagina();
												SaltoPaginaHojaResumenDetalle = true;
											}

											// The meter detail period spans the earliest start and
											// the latest end of the meter consumption assigned to
											// the invoice. Both bounds stay as the database text.
											ArrayList arrFechasAsignacionC = facturacionConsumoM.GetFechasAsignacionConsumosContadoresUsos(idFacturaActual);

											_logger.Debug(resumenContadores + " hay consumo contadores " + arrFechasAsignacionC.Count.ToString());
											if (arrFechasAsignacionC.Count > 0)
											{
												Hashtable datosHT = (Hashtable)arrFechasAsignacionC[0];
												string fechaInicio = datosHT["min_fecha_inicio"].ToString();
												string fechaFin = datosHT["max_fecha_fin"].ToString();
												string nombre = "Periodo de " + fechaInicio + " hasta " + fechaFin;
												_logger.Debug("periodo recuperado " + fechaInicio + "--" + fechaFin);
												// normal writes the simple table bound to this
												// invoice. Any other option writes the complete one,
												// with an empty unit filter and the invoice id.
												if (this.OpcionContenidoDetalle.Equals("normal"))
												{
													GenerarDetalleSimpleContadores(facturacionConsumoM, int.Parse(datosTmpFactura["id_usuario"].ToString()), fechaInicio, fechaFin, 0, nombre, idFacturaActual);
												}
												else
												{
													GenerarDetalleCompletoContadores(facturacionConsumoM, int.Parse(datosTmpFactura["id_usuario"].ToString()), fechaInicio, fechaFin, 0, nombre, "", idFacturaActual);
												}

											}
										}
										// The usos details need a positive usos total. normal
										// selects one shared table, and any other option selects a
										// table for each gasto and group.
										if (resumenGastosUsos > 0 && this.IncluirDetalleGastosUsos)
										{
											_logger.Debug("hay gastos de usos generando detalle");
											if (!SaltoPaginaHojaResumenDetalle && SinSaltoDetalles)
											{
												pdf_documento.NuevaPagina();
												SaltoPaginaHojaResumenDetalle = true;
											}
											if (this.OpcionContenidoDetalle.Equals("normal"))
											{
												GenerarDetalleSimpleGastosUsos(factGastoUsoM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
											}
											else
											{
												GenerarDetalleCompletoGastosUsos(factGastoUsoM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
											}
										}



										// The parcela details need a positive parcela total. That
										// total is not part of resumenGastos, but it still gates
										// this block.
										if (resumenGastosParcelas > 0 && this.IncluirDetalleGastosParcela)
										{
											_logger.Debug("hay gastos de parcelas generando detalle");
											if (!SaltoPaginaHojaResumenDetalle && SinSaltoDetalles)
											{
												pdf_documento.NuevaPagina();
												SaltoPaginaHojaResumenDetalle = true;
											}
											if (this.OpcionContenidoDetalle.Equals("normal"))
											{
												GenerarDetalleSimpleGastosParcelas(factGastoParcelaM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
											}
											else
											{
												GenerarDetalleCompletoGastosParcelas(factGastoParcelaM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
											}
										}
										// The user-charge detail repeats the user summary table on
										// its own page, headed with Detalle.
										if (resumenGastosUsuario > 0 && this.IncluirDetalleGastosUsuario)
										{
											_logger.Debug("Gastos de usuario existentes generando detalle");
											if (!SaltoPaginaHojaResumenDetalle && SinSaltoDetalles)
											{
												pdf_documento.NuevaPagina();
												SaltoPaginaHojaResumenDetalle = true;
											}
											GenerarDetalleSimpleGastosUsuario(factGastoUsuarioM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
										}
										// This block runs whenever its switch is on and the
										// derrama total is not negative, so a user without derrama
										// rows may still trigger the single page break but gets an
										// empty loop.
										if (resumenGastosDerrama >= 0 && this.IncluirDetalleGastosConsumo)
										{
											_logger.Debug("Gastos de Consumo existentes generando detalle");
											if (!SaltoPaginaHojaResumenDetalle && SinSaltoDetalles)
											{
												pdf_documento.NuevaPagina();
												SaltoPaginaHojaResumenDetalle = true;
											}
											String auxDerrama = "";
											for (int d = 0; d < resumenGastosDerramaConsumo.Count; d++)
											{
												Hashtable datosDerrama = (Hashtable)resumenGastosDerramaConsumo[d];
												_logger.Debug("Bucle creando el detalle de contadores para el gasto " + datosDerrama["nombre"].ToString());
												string fechaInicio = datosDerrama["fecha_inicio"].ToString();
												string fechaFin = datosDerrama["fecha_fin"].ToString();
												string nombre = datosDerrama["nombre"].ToString();
												string tipoConsumo = datosDerrama["tipo_consumo"].ToString();
												string filtrounidades = datosDerrama["filtrounidades"].ToString();
												int indexBucle = d;

												// Details are written only when a row's name differs
												// from the previous row's. Rows named A, A, B, A
												// give details for A, B and A again, at loop
												// positions 0, 2 and 3, so only the first may start
												// a page.
												if (!nombre.Equals(auxDerrama)) {
													auxDerrama = nombre;
													if (tipoConsumo.Equals("peticion") ||tipoConsumo.Equals("todos")) GenerarDetalleSimpleConcesiones(facturacionConsumoM, int.Parse(datosTmpFactura["id_usuario"].ToString()), idFacturaActual, fechaInicio, fechaFin, indexBucle, nombre);
													if (tipoConsumo.Equals("contador") || tipoConsumo.Equals("todos"))
													{
														if (this.OpcionContenidoDetalle.Equals("normal")) {
															GenerarDetalleSimpleContadores(facturacionConsumoM, int.Parse(datosTmpFactura["id_usuario"].ToString()), fechaInicio, fechaFin, indexBucle, nombre, 0);
														} else {
															GenerarDetalleCompletoContadores(facturacionConsumoM, int.Parse(datosTmpFactura["id_usuario"].ToString()), fechaInicio, fechaFin, indexBucle, nombre, filtrounidades, 0);
														}														
													}
												}
											}
										}

										// Like the derrama block, this runs for any non-negative
										// total when its switch is on.
										// GenerarDetalleSimpleGastosHaRiego then writes nothing if
										// the user has no applications.
										if (resumenGastosHaRiego >= 0 && this.IncluirDetalleGastosHaRiego)
										{
											_logger.Debug("hay gastos de ha/riego generando detalle");
											if (!SaltoPaginaHojaResumenDetalle && SinSaltoDetalles)
											{
												pdf_documento.NuevaPagina();
												SaltoPaginaHojaResumenDetalle = true;
											}
											GenerarDetalleSimpleGastosHaRiego(factGastoHaRiegoM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
										}
									}
									// A page break follows every invoice row, including skipped
									// ones, so the next invoice starts on a fresh page.
									pdf_documento.NuevaPagina();
                                    
                                    //Ahora vamos a ver en que página estamos y si es impar, sacamos una página en blanco


                                    int paginaActual = pie.getPageNumberActual();
                                    // When the footer reports an odd current page after the break,
                                    // a blank page and one more break are added. If the page read
                                    // here is 3, padding runs; if it is 4, the next invoice
                                    // follows directly.
                                    if (DobleCara)
                                    {
                                        _logger.Debug("DOBLE CARA 2");
                                        _logger.Debug("PAGINA REAL 5 " + pie.getPageNumberActual().ToString() + " valor Contador " + j.ToString() + " valor resto" + (paginaActual % 2).ToString()+" pag Act "+paginaActual.ToString());
                                        if (paginaActual % 2 != 0)
                                        {
                                            _logger.Debug("PAGINA EN BLANCO " + pie.getPageNumberActual().ToString() + " valor Contador " + j.ToString() + " Página Siguiente " + paginaActual.ToString());
                                            pdf_documento.NuevaPaginaBlanco();
                                            pdf_documento.NuevaPagina();
                                        }
                                    }
								}
							}            
						}
					}
				// The document is closed once, after all users and facturaciones have been
				// processed, and the bare file name is returned.
				pdf_documento.CerrarPdf();
				return nameFilePdf;
        }

		/// <summary>
		/// Puts the summary label in the last of six columns, in grey, after five blank spacer
		/// cells, so the label sits at the right edge above the summary tables.
		/// </summary>
		public void cabeceraHojaResumen()
        {
			int tableElement = pdf_documento.CrearTabla(6);

			ArrayList celdas = new ArrayList();
			for (int i = 0; i < 5;i++ ) {
				celdas.Add(pdf_documento.CrearDatosCelda("      "));
			}

			celdas.Add(pdf_documento.CrearDatosCelda(this.CabHojaResumen, ""));
			pdf_documento.SetColorCelda("gris");
			pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
			pdf_documento.CerrarTabla(tableElement);
        }


		/// <summary>
		/// Builds the single query behind the grouped per-user generator. It returns one row per
		/// agricultural use of a parcel in a fixed facturacion, joined to user, town, province, the
		/// bank linked as active, applied gasto, parcel and hydraulic line, ordered by surnames,
		/// name and parcel. Left joins then add per-user irrigation charges and one named gasto
		/// summed per invoice.
		/// </summary>
		private ArrayList recuperarDatosListadoRaldemex() {
			string idF = "661";
			string nomGasEsp = "CANON DEL VAL 2017";
            String SQL = "select q1.numero, q1.total_factura, q1.fecha_emision, q1.fecha_vencimiento, q1.id_usuario, q1.apellido1, q1.apellido2, q1.nombre, q1.nif, q1.calle_numero, q1.codigo_postal, q1.poblacion, q1.provincia, q1.banco, q1.idfactura,";
            SQL = SQL + " q1.total_gasto, q1.precio_hectarea, q1.poligono, q1.parcela, q1.subparcela, q1.paraje, q1.superficie, q2.costeriegos, q2.numriegos, q3.canonval,q3.precioval, q3.totalval";
            SQL = SQL + " from (SELECT factura.numero, factura.total_factura, facturacion.fecha_emision, facturacion.fecha_vencimiento, factura.id_usuario, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif, usuario.calle_numero, usuario.codigo_postal, municipio.nombre as poblacion, provincia.nombre as provincia,";
            // The paraje column returned is the hydraulic line name. The paraje table is joined
            // only through parcela.id_paraje and contributes no column.
            SQL = SQL + " banco.nombre as banco, factura.id as idfactura, gasto_aplicacion.total_gasto, gasto_especial.precio_hectarea, parcela.poligono, parcela.parcela, parcela.subparcela, linea_hidraulica.nombre as paraje,";
            SQL = SQL + " parcela.poligono || parcela.parcela || parcela.subparcela as idcatastro, uso_agricola.superficie FROM facturacion, factura, usuario left join (banco_usuario inner join banco on banco_usuario.id_banco = banco.id inner join banco_usuario_activo on banco_usuario.id=banco_usuario_activo.id_banco_usuario ) on usuario.id=banco_usuario.id_usuario,";
            SQL = SQL + " provincia, municipio, gasto_aplicacion, gasto_especial, uso, parcela, paraje, uso_agricola, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea,linea_hidraulica";
            SQL = SQL + " WHERE facturacion.id = factura.id_facturacion AND factura.id_usuario = usuario.id AND factura.id = gasto_aplicacion.id_factura AND";
            SQL = SQL + " usuario.id_municipio = municipio.id AND municipio.id_provincia = provincia.id AND gasto_aplicacion.id_uso = uso.id AND gasto_aplicacion.id_gasto_especial = gasto_especial.id AND uso.id_parcela = parcela.id AND";
            SQL = SQL + " parcela.id_paraje = paraje.id AND uso.id = uso_agricola.id_uso";
            SQL = SQL + " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND";
            SQL = SQL + " secundario_linea.id = secundario_toma.id_secundario_linea AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica";
            // Rows of the one fixed gasto name are kept out of q1 and summed separately in q3, so
            // that gasto appears once per invoice instead of once per parcel.
            SQL = SQL + " AND gasto_especial.nombre <> '" + nomGasEsp + "' AND facturacion.id =  " + idF + " ORDER BY usuario.apellido1 ASC, usuario.apellido2 ASC, usuario.nombre ASC, parcela.poligono ASC, parcela.parcela ASC, parcela.subparcela ASC) as q1";
            // q2 matches a user-level charge to a parcel when its concepto equals poligono,
            // parcela and subparcela joined without separators (idcatastro). Its total is read as
            // costeriegos and its precio as numriegos.
            SQL = SQL + " LEFT JOIN (SELECT gasto_aplicacion_usuario.id_factura, gasto_aplicacion_usuario.concepto, gasto_aplicacion_usuario.id_usuario, gasto_aplicacion_usuario.total as costeriegos, gasto_aplicacion_usuario.precio as numriegos";
            SQL = SQL + " FROM gasto_aplicacion_usuario INNER JOIN gasto_especial_usuario ON gasto_aplicacion_usuario.id_gasto_especial_usuario = gasto_especial_usuario.id WHERE gasto_especial_usuario.id_facturacion = " + idF + ") as q2 on (q1.idfactura = q2.id_factura and q1.idcatastro = q2.concepto) left join (select gasto_especial.nombre as canonval, gasto_especial.precio_hectarea as precioval, gasto_aplicacion.id_factura as idfactura, sum(gasto_aplicacion.total_gasto) as totalval";
            SQL = SQL + " FROM gasto_especial inner join gasto_aplicacion on gasto_especial.id = gasto_aplicacion.id_gasto_especial WHERE gasto_especial.nombre = '"+nomGasEsp+"' group by gasto_aplicacion.id_factura, gasto_especial.nombre, gasto_especial.precio_hectarea";
            SQL = SQL + " ) as q3 ON (q3.idfactura = q1.idfactura)";         
            // CAMPOS lists the output columns in select order and gives the keys of each returned
            // hashtable, so it must match the select list above. The generator reads these keys by
            // name.
            String CAMPOS = "numero, total_factura, fecha_emision, fecha_vencimiento, id_usuario, apellido1, apellido2, nombre, nif, calle_numero, codigo_postal, poblacion, provincia, banco, idfactura, total_gasto, precio_hectarea, poligono, parcela, subparcela, paraje, superficie, costeriegos, numriegos, canonval, precioval, totalval";
            return database.EjecutaSelect(SQL, CAMPOS);
		}

		/// <summary>
		/// Client block for the grouped generator. It uses the same two columns and widths as
		/// rellenardatosFactura, with the heading as the first row of the same table. The name is
		/// built from surnames and given name, the postal line has a C.P. caption, and there is no
		/// period row or sender block.
		/// </summary>
		private void rellenardatosFacturaRaldemex(Hashtable datosFactura, Hashtable datosCliente) {
            int tableElement = this.pdf_documento.CrearTabla(2);
			float[] columnas = { 52f, 48f};
			pdf_documento.setAnchoDeColumnasTabla(tableElement, columnas);
			ArrayList alineamientoCabeceraCeldas = new ArrayList();
            alineamientoCabeceraCeldas.Add("izquierda");	
            alineamientoCabeceraCeldas.Add("izquierda");	
            pdf_documento.SetAlignTabla(tableElement, alineamientoCabeceraCeldas);

            ArrayList celdas = new ArrayList();
            celdas.Add(pdf_documento.CrearDatosCelda(this.CabDatosFactura, ""));
            celdas.Add(pdf_documento.CrearDatosCelda(""));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tableElement, celdas);

            celdas = new ArrayList();
			// The name order is first surname, second surname, then given name, separated by
			// spaces. It is printed after the holder label and again at the top of the right
			// column.
			string nomCliente = datosCliente["apellido1"].ToString() + " " + datosCliente["apellido2"].ToString() + " " + datosCliente["nombre"].ToString();
			celdas.Add(pdf_documento.CrearDatosCelda(this.CabTitular + " ", nomCliente));
            celdas.Add(pdf_documento.CrearDatosCelda(nomCliente));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
   
            celdas = new ArrayList();
            celdas.Add(pdf_documento.CrearDatosCelda(this.CabNif + " ", datosCliente["nif"].ToString()));
            celdas.Add(pdf_documento.CrearDatosCelda(datosCliente["calle_numero"].ToString()));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tableElement, celdas);

            string cpMunicipio = datosCliente["codigo_postal"].ToString() + "  " + datosCliente["poblacion"].ToString() + "   " + datosCliente["provincia"].ToString();

            celdas = new ArrayList();
			celdas.Add(pdf_documento.CrearDatosCelda(this.CabNumFactura + " ", datosFactura["numero"].ToString()));
            celdas.Add(pdf_documento.CrearDatosCelda("C.P. : ",cpMunicipio));

            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
            
              
            DateTime fechaEmision = DateTime.Parse(datosFactura["fecha_emision"].ToString());

            celdas = new ArrayList();
			celdas.Add(pdf_documento.CrearDatosCelda(this.CabFechaEmision + " ", fechaEmision.ToShortDateString()));
            celdas.Add(pdf_documento.CrearDatosCelda(" "));
            
                    
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
            pdf_documento.CerrarTabla(tableElement);
        }

		/// <summary>
		/// Writes one invoice per user from the fixed parcel listing query. Rows arrive sorted by
		/// user, and consecutive rows of one user become one invoice: a nine-column parcel table,
		/// totals rows, a usos summary, the accumulated irrigation cost, bank and due date, and
		/// free text. idFacturacion drives the usos gasto list and summary.
		/// </summary>
		public string GenerarPdfFacturasRaldemex(
		                              string facturacion,
		                              string fechaInicio,
		                              string fechaFin,
		                              string fechaEmision,
									  int idFacturacion,
		                              bool logotipo,
		                              bool impreso,
		                              bool grafico,		                              
		                              bool sinSaltoDetalles,
		                              bool peticionesParcela,
		                              bool peticionesHidrante,
		                              bool contadores,
		                              bool gastosUsos,
		                              bool gastosUsuarios,
		                              bool gastosConsumo,
		                              int orden) {

             Random rnd = new Random();
        int val = rnd.Next();
            nameFilePdf =
                "Facturas" + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
            filePdf = Utilidades.GetPathTmp()+ nameFilePdf;
            pdf_documento.CrearPdf(filePdf);
			Comunidad comunidadInfoF = new Comunidad();
			comunidadInfoF.LoadComunidad();

            FacturacionManager facturacionM = new FacturacionManager();
			FacturacionGastoUsoManager factGastoUsoM = new FacturacionGastoUsoManager();
			// Only the usos list is loaded, because GenerarResumenGastosUsos is the only
			// list-reading section method this generator calls.
			this.listaGastosEspecialesUsosFacturacion = factGastoUsoM.GetGastosEspecialesFacturacionBySel(idFacturacion, "");

			ArrayList facturas = recuperarDatosListadoRaldemex();
			
			IEnumerator e = facturas.GetEnumerator();
			Hashtable datosTmpFactura;
			// i counts rows from one for the loop, and nc is the previous row's user, 0 before the
			// first row. gastosAp tells whether the current user's header and table are already
			// written. The tmp fields accumulate per user and are reset at each user change.
			int i = 1;
			int idClienteAnt = 0;
			int nc = 0;
			bool gastosAp = false;
			int tableElementA = 0;
			double totalFact = 0;
			double tmpTotalEuros = 0;
			double tmpTotalEuros1 = 0;
			double tmpTotalEuros2 = 0;
			string concepto = "";
			double tmpSuperfInicial = 0;
			double tmpSuperfInicial2 = 0;
			int tmpTotalRiegos = 0;
			double tmpTotalRiegos1 = 0;
			string tmpDatBanco = "";
			// The due date starts from a fixed value in code. The first row of every user replaces
			// it from fecha_vencimiento before that user's bank block is written.
			System.DateTime fechaVencimiento = DateTime.Parse("26/10/2018");

            // The document is opened here, after CrearPdf. This generator attaches no footer, so
            // there is no page numbering or padding.
            pdf_documento.AbrirPdf();
			while (i <= facturas.Count)
			{
				//Avanzamos en el iterador
				e.MoveNext();
				datosTmpFactura = (Hashtable)e.Current;
				// idClienteAnt holds the current row's user, despite its name. Comparing it with
				// nc detects the boundary between two users.
				idClienteAnt = Convert.ToInt32(datosTmpFactura["id_usuario"].ToString());

				// A user change closes the previous user's invoice before this row is handled:
				// totals rows, summary heading, usos summary for user nc, irrigation total, bank
				// block, free text, then resets and a new page. The reset sets gastosAp to false,
				// so the header block below starts the new invoice, and this row is added to the
				// fresh totals.
				if (nc != 0 && idClienteAnt != nc) {
					ArrayList celdasConsumoDeta = new ArrayList();
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda("Total Parcelas ", ""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(tmpSuperfInicial.ToString("#,0.0000", cultura), ""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(tmpTotalEuros.ToString("#,0.00", cultura), ""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda("Total Riegos 2017 ", ""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(tmpTotalRiegos1.ToString("#,0.00", cultura), ""));
					// First closing row: total area, total gasto amount and accumulated irrigation
					// cost, placed in the columns of the nine-column parcel table.
					pdf_documento.UnicasCeldasBordesArriba( tableElementA, celdasConsumoDeta);
					
					celdasConsumoDeta = new ArrayList();
					// Second closing row: the separately summed gasto from q3, with its name, the
					// user's total area, its price per hectare and its invoice total.
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(concepto, ""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(tmpSuperfInicial.ToString("#,0.0000", cultura), ""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(tmpTotalEuros1.ToString("#,0.00", cultura), ""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(tmpTotalEuros2.ToString("#,0.00", cultura), ""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(""));
					pdf_documento.UnicasCeldasBordesArribaAbajo(tableElementA, celdasConsumoDeta);
					
					celdasConsumoDeta = new ArrayList();
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(""));
					// Third closing row: the invoice total from total_factura of the user's first
					// row, in the last two columns.
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda("Total Factura: ", ""));
					celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(totalFact.ToString("#,0.00", cultura), ""));
					pdf_documento.CrearCeldasSinBorde(tableElementA, celdasConsumoDeta);

					pdf_documento.CerrarTabla(tableElementA, 1);
					
					
					//Cabecera de Resumen
					int tableResumenCab = this.pdf_documento.CrearTabla(1);
					ArrayList celdasResCab = new ArrayList();				
					celdasResCab.Add(this.pdf_documento.CrearDatosCelda("Resumen", ""));
					pdf_documento.SetColorCelda("gris");
					pdf_documento.CrearCeldasSinBorde(tableResumenCab, celdasResCab);
					pdf_documento.CerrarTabla(tableResumenCab);
					
					//Gasto 2017 Resumen
					double resumenGastosUsos = GenerarResumenGastosUsos(factGastoUsoM, idFacturacion, nc);	
					//Total Euros
					int tableResumenTotalEur = this.pdf_documento.CrearTabla(3);
					// Right after the Resumen heading, the usos summary for user nc is written and
					// its return is not used. Then this three-column line repeats the accumulated
					// irrigation cost.
					float[] columnas5 = { 60f, 20f, 20f };
					pdf_documento.setAnchoDeColumnasTabla(tableResumenTotalEur, columnas5);
					ArrayList alineamientoCabeceraCeldas3 = new ArrayList();
					alineamientoCabeceraCeldas3.Add("izquierda");	
					alineamientoCabeceraCeldas3.Add("izquierda");	
					alineamientoCabeceraCeldas3.Add("derecha");	
					pdf_documento.SetAlignTabla(tableResumenTotalEur, alineamientoCabeceraCeldas3);
					ArrayList celdasImportesFactura = new ArrayList();
					celdasImportesFactura.Add(this.pdf_documento.CrearDatosCelda("TOTAL RIEGOS 2017 ", ""));
					celdasImportesFactura.Add(this.pdf_documento.CrearDatosCelda(""));
					celdasImportesFactura.Add(this.pdf_documento.CrearDatosCelda(tmpTotalRiegos1.ToString("#,0.00", cultura)));
                    pdf_documento.CrearCeldasSinBorde(tableResumenTotalEur, celdasImportesFactura);
					pdf_documento.CerrarTabla(tableResumenTotalEur);


					int tableResumenBank = this.pdf_documento.CrearTabla(1);
					alineamientoCabeceraCeldas3 = new ArrayList();
					alineamientoCabeceraCeldas3.Add("izquierda");	
					pdf_documento.SetAlignTabla(tableResumenBank, alineamientoCabeceraCeldas3);
					celdasImportesFactura = new ArrayList();
					// The bank block text is fixed in code. The bank name comes from the banco
					// column of the user's first row, and the due date from fecha_vencimiento.
					celdasImportesFactura.Add(this.pdf_documento.CrearDatosCelda("Se cargará en su cuenta de la Entidad Bancaria", ""));
                    this.pdf_documento.SetColorCelda("blanco");
                    pdf_documento.CrearCeldasSinBorde(tableResumenBank, celdasImportesFactura);
					celdasImportesFactura = new ArrayList();
					celdasImportesFactura.Add(this.pdf_documento.CrearDatosCelda("Entidad ", tmpDatBanco));
                    this.pdf_documento.SetColorCelda("blanco");
                    pdf_documento.CrearCeldasSinBorde(tableResumenBank, celdasImportesFactura);
					celdasImportesFactura = new ArrayList();
					celdasImportesFactura.Add(this.pdf_documento.CrearDatosCelda("Vencimiento ", fechaVencimiento.ToShortDateString()));
                    this.pdf_documento.SetColorCelda("blanco");
                    pdf_documento.CrearCeldasSinBorde(tableResumenBank, celdasImportesFactura);
					pdf_documento.CerrarTabla(tableResumenBank);
					
					// After the free text the accumulators are cleared and nc moves to the new
					// user. totalFact, concepto, tmpTotalEuros1 and tmpTotalEuros2 are not
					// cleared, because the header block reloads them from the new user's first
					// row.
					escribirTxtLibre();
					tableElementA = 0;
					gastosAp = false;		
					nc = idClienteAnt;
					tmpTotalEuros = 0;
					tmpTotalRiegos1 = 0;
					tmpSuperfInicial = 0;
					tmpSuperfInicial2 = 0;
					tmpTotalRiegos = 0;
					pdf_documento.NuevaPagina();
				}
				// Runs on the first row of each user. It loads the per-invoice values from that
				// row, writes the community header and client block, and creates the nine-column
				// parcel table with its header row.
				if (!gastosAp)
				{

					_logger.Debug("recuperar Identificador de la factura");
					int idFacturaActual = int.Parse(datosTmpFactura["idfactura"].ToString());
					// total_factura, precioval, totalval, canonval, banco and fecha_vencimiento
					// are read once per user, from the first row. The query repeats them on every
					// parcel row of the same invoice.
					totalFact = double.Parse(datosTmpFactura["total_factura"].ToString());
					tmpTotalEuros1 = double.Parse(datosTmpFactura["precioval"].ToString());
					tmpTotalEuros2 = double.Parse(datosTmpFactura["totalval"].ToString());
					concepto = datosTmpFactura["canonval"].ToString();
                    tmpDatBanco=datosTmpFactura["banco"].ToString();
                    fechaVencimiento = DateTime.Parse(datosTmpFactura["fecha_vencimiento"].ToString());
					this.pdf_documento.SetTamanyoFuenteGrande();
					cabeceraComunidadCliente(comunidadInfoF);
					rellenardatosFacturaRaldemex(datosTmpFactura, datosTmpFactura); 
					this.pdf_documento.SetColorCelda("blanco");
					//Cabecera de Datos particulares de cada riego
					tableElementA =  this.pdf_documento.CrearTabla(9);
					// Relative widths of the nine parcel columns. Place and the riego price text
					// take the most room, and all numeric columns are right-aligned.
					float[] columnas9 = { 23f, 5f, 6f, 10f, 10f, 10f, 10f, 14f, 12f };
					pdf_documento.setAnchoDeColumnasTabla(tableElementA, columnas9);
					ArrayList alineamientoCabeceraCeldas3 = new ArrayList();
					alineamientoCabeceraCeldas3.Add("izquierda");	
					alineamientoCabeceraCeldas3.Add("izquierda");	
					alineamientoCabeceraCeldas3.Add("izquierda");	
					alineamientoCabeceraCeldas3.Add("derecha");	
					alineamientoCabeceraCeldas3.Add("derecha");	
					alineamientoCabeceraCeldas3.Add("derecha");	
					alineamientoCabeceraCeldas3.Add("derecha");	
					alineamientoCabeceraCeldas3.Add("derecha");	
					alineamientoCabeceraCeldas3.Add("derecha");	
					pdf_documento.SetAlignTabla(tableElementA, alineamientoCabeceraCeldas3);

					//Texto explicativo
					ArrayList celdasInicioFactura =  new ArrayList();
					// The explanatory paragraph is a separate one-column table, created and closed
					// while the parcel table is still open, and printed in small type.
					int tableInicioTxt =  this.pdf_documento.CrearTabla(1);
					
                    pdf_documento.SetTamanyoFuentePeque(); 
					alineamientoCabeceraCeldas3 = new ArrayList();
					alineamientoCabeceraCeldas3.Add("izquierda");
					pdf_documento.SetAlignTabla(tableInicioTxt, alineamientoCabeceraCeldas3);
					celdasInicioFactura = new ArrayList();
                    celdasInicioFactura.Add(
                        this.pdf_documento.CrearDatosCelda(
                            "Detallamos la liquidación de los derechos de cahizamiento y otros conceptos del presente ejercicio, que podrán liquidar en la Caja Rural de Aragón (Bantierra) o Ibercaja, en periodo voluntario hasta el día del Vencimiento indicado en este documento SI NO ESTA DOMICILIADO"
                        ));
                         pdf_documento.SetColorCelda("blanco");
                    pdf_documento.CrearCeldasSinBorde(tableInicioTxt, celdasInicioFactura);
					pdf_documento.CerrarTabla(tableInicioTxt);
					
                    pdf_documento.SetTamanyoFuentePeque(); 
					ArrayList celdasInicio =  new ArrayList();
					celdasInicio.Add(this.pdf_documento.CrearDatosCelda("Paraje", ""));
					celdasInicio.Add(this.pdf_documento.CrearDatosCelda("Pol", ""));
					celdasInicio.Add(this.pdf_documento.CrearDatosCelda("Parc", ""));
					celdasInicio.Add(this.pdf_documento.CrearDatosCelda("Superficie", ""));
					celdasInicio.Add(this.pdf_documento.CrearDatosCelda("Precio €/ha", ""));
					celdasInicio.Add(this.pdf_documento.CrearDatosCelda("Importe €", ""));
					celdasInicio.Add(this.pdf_documento.CrearDatosCelda("Núm Riegos", ""));
					celdasInicio.Add(this.pdf_documento.CrearDatosCelda("Precio €/ha-riego", ""));
					celdasInicio.Add(this.pdf_documento.CrearDatosCelda("Imp. Riegos €", ""));
					// The parcel header row uses CrearCeldasBordesAbajo. Parcel rows are
					// borderless, and the closing rows use top and top-bottom borders.
					pdf_documento.CrearCeldasBordesAbajo(tableElementA, celdasInicio);
					gastosAp = true;				
				}
				// Every row, including a user's first, adds its area and gasto total to the user's
				// accumulators before it is printed.
				double tmpSuperf1 =  double.Parse(datosTmpFactura["superficie"].ToString());
				tmpSuperfInicial += (tmpSuperf1);
				double totalTmp1 = double.Parse(datosTmpFactura["precio_hectarea"].ToString());
				double tmpTotalEuros3 = double.Parse(datosTmpFactura["total_gasto"].ToString());
				tmpTotalEuros += (tmpTotalEuros3);
				int tmpNumRiegos1 = 0;
				double costeRiegos1 = 0;
				string gastoEspecial = "3";
				string tmpParaje1 = datosTmpFactura["paraje"].ToString();
				// Rows without a matching user-level irrigation charge have an empty numriegos and
				// show three blank riego cells. Matched rows add their irrigation count and cost.
				if (datosTmpFactura["numriegos"].ToString().Length > 0)
				{
					// numriegos arrives as decimal text. Convert.ToInt32 rounds half to even, so
					// 2.5 becomes 2 and 3.5 becomes 4.
					tmpNumRiegos1 = Convert.ToInt32(double.Parse(datosTmpFactura["numriegos"].ToString()));
					costeRiegos1 = double.Parse(datosTmpFactura["costeriegos"].ToString());
					tmpTotalRiegos += tmpNumRiegos1;
					tmpSuperfInicial2 += (tmpSuperf1);

					int tmpNumRiegos2 = 0;
					// The riego text depends on the place name. For the first three listed places
					// the first 3 irrigations are at 3€/ha and the rest at 5€/ha; for the next
					// three the threshold is 5. For example, 5 irrigations with a threshold of 3
					// give 3 a 3€/ha 2 a 5€/ha, and 2 give 2 a 3€/ha.
					switch (tmpParaje1)
					{
						case "GINETE":
							tmpNumRiegos2 = tmpNumRiegos1 - 3;
							if (tmpNumRiegos2 > 0)
							{
								gastoEspecial = "3 a 3€/ha " + tmpNumRiegos2.ToString() + " a 5€/ha";
							}
							else
							{
								gastoEspecial = tmpNumRiegos1.ToString()+" a 3€/ha";
							}												
							break;
						case "EN MEDIO":
							tmpNumRiegos2 = tmpNumRiegos1 - 3;
							if (tmpNumRiegos2 > 0)
							{
								gastoEspecial = "3 a 3€/ha " + tmpNumRiegos2.ToString() + " a 5€/ha";
							}
							else
							{
								gastoEspecial = tmpNumRiegos1.ToString() + " a 3€/ha";
							}
							break;
						case "OMBO":
							tmpNumRiegos2 = tmpNumRiegos1 - 3;
							if (tmpNumRiegos2 > 0)
							{
								gastoEspecial = "3 a 3€/ha " + tmpNumRiegos2.ToString() + " a 5€/ha";
							}
							else
							{
								gastoEspecial = tmpNumRiegos1.ToString() + " a 3€/ha";
							}
							break;
						case "SELCOS":
							tmpNumRiegos2 = tmpNumRiegos1 - 5;
							if (tmpNumRiegos2 > 0)
							{
								gastoEspecial = "5 a 3€/ha " + tmpNumRiegos2.ToString() + " a 5€/ha";
							}
							else
							{
								gastoEspecial = tmpNumRiegos1.ToString() + " a 3€/ha";
							}
							break;
						case "NUEVA":
							tmpNumRiegos2 = tmpNumRiegos1 - 5;
							if (tmpNumRiegos2 > 0)
							{
								gastoEspecial = "5 a 3€/ha " + tmpNumRiegos2.ToString() + " a 5€/ha";
							}
							else
							{
								gastoEspecial = tmpNumRiegos1.ToString() + " a 3€/ha";
							}
							break;
						case "NAVALLO":
							tmpNumRiegos2 = tmpNumRiegos1 - 5;
							if (tmpNumRiegos2 > 0)
							{
								gastoEspecial = "5 a 3€/ha " + tmpNumRiegos2.ToString() + " a 5€/ha";
							}
							else
							{
								gastoEspecial = tmpNumRiegos1.ToString() + " a 3€/ha";
							}
							break;	
						default:
							// Any place not listed prints 3€/ha whatever the count. The text only
							// describes the price; the amount printed is costeriegos from the
							// query.
							gastoEspecial = "3€/ha";
							break;
					}
				}
				// For unmatched rows costRiegos1 stays 0, so the irrigation total is unchanged by
				// them.
				tmpTotalRiegos1 += costeRiegos1;
				ArrayList celdasDetalleGastoparcela2 = new ArrayList();
				celdasDetalleGastoparcela2.Add(pdf_documento.CrearDatosCelda(datosTmpFactura["paraje"].ToString()));
				celdasDetalleGastoparcela2.Add(pdf_documento.CrearDatosCelda(datosTmpFactura["poligono"].ToString()));
				celdasDetalleGastoparcela2.Add(pdf_documento.CrearDatosCelda(datosTmpFactura["parcela"].ToString()));
				celdasDetalleGastoparcela2.Add(pdf_documento.CrearDatosCelda(tmpSuperf1.ToString("#,0.0000", cultura)));
				celdasDetalleGastoparcela2.Add(pdf_documento.CrearDatosCelda(totalTmp1.ToString("#,0.00", cultura)));
				celdasDetalleGastoparcela2.Add(pdf_documento.CrearDatosCelda(tmpTotalEuros3.ToString("#,0.00", cultura)));
				// Riego cells are filled only when the count is positive, so a matched charge with
				// 0 irrigations shows blanks while its cost is still added to the total.
				if (tmpNumRiegos1 > 0)
				{
					celdasDetalleGastoparcela2.Add(pdf_documento.CrearDatosCelda(tmpNumRiegos1.ToString()));
					celdasDetalleGastoparcela2.Add(pdf_documento.CrearDatosCelda(gastoEspecial));
					celdasDetalleGastoparcela2.Add(pdf_documento.CrearDatosCelda(costeRiegos1.ToString("#,0.00", cultura)));
				}
				else
				{
					celdasDetalleGastoparcela2.Add(pdf_documento.CrearDatosCelda(""));
					celdasDetalleGastoparcela2.Add(pdf_documento.CrearDatosCelda(""));
					celdasDetalleGastoparcela2.Add(pdf_documento.CrearDatosCelda(""));
				}
					
				pdf_documento.CrearCeldasSinBorde( tableElementA, celdasDetalleGastoparcela2);
				// nc takes this row's user, so the next row can detect a change of user.
				nc = idClienteAnt;
				i = i + 1;
			}
			// After the last row, the last user's invoice is closed with the same rows, summary
			// and bank block as inside the loop, because no later row triggers that closing.
			ArrayList celdasConsumoDeta3 = new ArrayList();
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda("Total Parcelas ", ""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(tmpSuperfInicial.ToString("#,0.0000", cultura), ""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(tmpTotalEuros.ToString("#,0.00", cultura), ""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda("Total Riegos 2017", ""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(tmpTotalRiegos1.ToString("#,0.00", cultura), ""));
			pdf_documento.UnicasCeldasBordesArriba( tableElementA, celdasConsumoDeta3);
					
			celdasConsumoDeta3 = new ArrayList();
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(concepto, ""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(tmpSuperfInicial.ToString("#,0.0000", cultura), ""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(tmpTotalEuros1.ToString("#,0.00", cultura), ""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(tmpTotalEuros2.ToString("#,0.00", cultura), ""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(""));
			pdf_documento.UnicasCeldasBordesArribaAbajo(tableElementA, celdasConsumoDeta3);
					
			celdasConsumoDeta3 = new ArrayList();
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda("Total Factura: ", ""));
			celdasConsumoDeta3.Add(pdf_documento.CrearDatosCelda(totalFact.ToString("#,0.00", cultura), ""));
			pdf_documento.CrearCeldasSinBorde(tableElementA, celdasConsumoDeta3);

			pdf_documento.CerrarTabla(tableElementA, 1);
					
			//Cabecera de Resumen
			int tableResumenCab2 = this.pdf_documento.CrearTabla(1);
			ArrayList celdasResCab2 = new ArrayList();				
			celdasResCab2.Add(this.pdf_documento.CrearDatosCelda("Resumen", ""));
			pdf_documento.SetColorCelda("gris");
			pdf_documento.CrearCeldasSinBorde(tableResumenCab2, celdasResCab2);
			pdf_documento.CerrarTabla(tableResumenCab2);
					
			//Gasto 2017 Resumen
			double resumenGastosUsos2 = GenerarResumenGastosUsos(factGastoUsoM, idFacturacion, nc);	
			//Total Euros
			int tableResumenTotalEur2 = this.pdf_documento.CrearTabla(3);
			// Same three-column irrigation total line as inside the loop, written for the last
			// user.
			float[] columnas6 = { 60f, 20f, 20f };
			pdf_documento.setAnchoDeColumnasTabla(tableResumenTotalEur2, columnas6);
			ArrayList alineamientoCabeceraCeldas4 = new ArrayList();
			alineamientoCabeceraCeldas4.Add("izquierda");	
			alineamientoCabeceraCeldas4.Add("izquierda");	
			alineamientoCabeceraCeldas4.Add("derecha");	
			pdf_documento.SetAlignTabla(tableResumenTotalEur2, alineamientoCabeceraCeldas4);
			ArrayList celdasImportesFactura2 = new ArrayList();
			celdasImportesFactura2.Add(this.pdf_documento.CrearDatosCelda("TOTAL RIEGOS 2017", ""));
			celdasImportesFactura2.Add(this.pdf_documento.CrearDatosCelda(""));
			celdasImportesFactura2.Add(this.pdf_documento.CrearDatosCelda(tmpTotalRiegos1.ToString("#,0.00", cultura)));
			pdf_documento.CrearCeldasSinBorde(tableResumenTotalEur2, celdasImportesFactura2);
			pdf_documento.CerrarTabla(tableResumenTotalEur2);
			
			int tableResumenBank2 = this.pdf_documento.CrearTabla(1);
			alineamientoCabeceraCeldas4 = new ArrayList();
			alineamientoCabeceraCeldas4.Add("izquierda");	
			pdf_documento.SetAlignTabla(tableResumenBank2, alineamientoCabeceraCeldas4);
			celdasImportesFactura2 = new ArrayList();
			celdasImportesFactura2.Add(this.pdf_documento.CrearDatosCelda("Se cargará en su cuenta de la Entidad Bancaria", ""));
			this.pdf_documento.SetColorCelda("blanco");
			pdf_documento.CrearCeldasSinBorde(tableResumenBank2, celdasImportesFactura2);
			celdasImportesFactura2 = new ArrayList();
			celdasImportesFactura2.Add(this.pdf_documento.CrearDatosCelda("Entidad ", tmpDatBanco));
			this.pdf_documento.SetColorCelda("blanco");
			pdf_documento.CrearCeldasSinBorde(tableResumenBank2, celdasImportesFactura2);
			celdasImportesFactura2 = new ArrayList();
			celdasImportesFactura2.Add(this.pdf_documento.CrearDatosCelda("Vencimiento ", fechaVencimiento.ToShortDateString()));
			this.pdf_documento.SetColorCelda("blanco");
			pdf_documento.CrearCeldasSinBorde(tableResumenBank2, celdasImportesFactura2);
			pdf_documento.CerrarTabla(tableResumenBank2);
					
			escribirTxtLibre();
			tableElementA = 0;
			gastosAp = false;		
			nc = idClienteAnt;
			tmpTotalEuros = 0;
			tmpTotalRiegos1 = 0;
			tmpSuperfInicial = 0;
			tmpSuperfInicial2 = 0;
			tmpTotalRiegos = 0;
					
			// Closes the document after the final invoice and returns the bare file name.
			pdf_documento.CerrarPdf();
			return nameFilePdf;
		}

        /// <summary>
        /// Single-facturacion generator. It fetches the invoices of idFacturacion, optionally
        /// limited to listaUsuarios, and writes each one with the same sections as
        /// GenerarPdfFacturas, but with its own client block, acequia summary and bank block. The
        /// period arguments go to the summaries and the chart. There is no footer or double-sided
        /// padding.
        /// </summary>
        public string GenerarPdfFacturasIxranex(string facturacion,
                                      string fechaInicio,
                                      string fechaFin,
                                      string fechaEmision,
                                      int idFacturacion,
                                      bool logotipo,
                                      bool impreso,
                                      bool grafico,
                                      bool sinSaltoDetalles,
                                      bool peticionesParcela,
                                      bool peticionesHidrante,
                                      bool contadores,
                                      bool gastosUsos,
                                      bool gastosUsuarios,
                                      bool gastosConsumo,
                                      bool gastosHaRiego,
                                      bool gastosParcelas,
                                      string opContentDetalle,
                                      bool incRteFacturas,
                                      int orden,
                                      string listaUsuarios) {

            Random rnd = new Random();
            int val = rnd.Next();

            nameFilePdf =
                "Facturas" + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
            filePdf = Utilidades.GetPathTmp() + nameFilePdf;
            pdf_documento.CrearPdf(filePdf);

            Comunidad comunidadInfoF = new Comunidad();
            comunidadInfoF.LoadComunidad();

            FacturacionManager facturacionM = new FacturacionManager();

            // Same sort choices as GenerarPdfFacturas: 1 invoice number, 2 user, 3 accounting id,
            // 4 user code, 5 town then user, and anything else invoice number.
            string orderby = "factura.numero";
            if (orden > 0) {
                switch (orden) {
                    case 1:
                        orderby = "factura.numero"; break;
                    case 2:
                        orderby = "usuario"; break;
                    case 3:
                        orderby = "id_contable"; break;
                    case 4:
                        orderby = "codigo_usuario"; break;
                    case 5:
                        orderby = "municipio.nombre,usuario"; break;
                    default:
                        orderby = "factura.numero"; break;
                }
            }

            // A non-empty listaUsuarios is passed whole to the selection query, unlike
            // GenerarPdfFacturas, which splits it and queries one user at a time. An empty one
            // selects every invoice of the facturacion.
            ArrayList facturas;
            if (listaUsuarios.Length > 0) {
                facturas = facturacionM.GetFacturasByFacturacionAndSelUsers(idFacturacion, orderby, listaUsuarios);
            } else {
                facturas = facturacionM.GetFacturasByFacturacion(idFacturacion, orderby);
            }

            {
                // The flags and lists are set once for the whole run, since only one facturacion
                // is processed.
                this.IncluirDetallePeticionesParcela = peticionesParcela;
                this.IncluirDetallePeticionesHidrante = peticionesHidrante;
                this.IncluirDetalleContadores = contadores;
                this.IncluirDetalleGastosUsos = gastosUsos;
                this.IncluirDetalleGastosUsuario = gastosUsuarios;
                this.IncluirDetalleGastosConsumo = gastosConsumo;
                this.IncluirDetalleGastosHaRiego = gastosHaRiego;
                this.IncluirDetalleGastosParcela = gastosParcelas;
                this.SinSaltoDetalles = sinSaltoDetalles;

                this.ConLogotipo = logotipo;
                this.PapelImpreso = impreso;
                this.OpcionContenidoDetalle = opContentDetalle;

                FacturacionConsumoManager facturacionConsumoM = new FacturacionConsumoManager();
                FacturacionGastoUsuarioManager factGastoUsuarioM = new FacturacionGastoUsuarioManager();
                FacturacionGastoUsoManager factGastoUsoM = new FacturacionGastoUsoManager();
                this.listaGastosEspecialesUsosFacturacion = factGastoUsoM.GetGastosEspecialesFacturacionBySel(idFacturacion, "");
                // The selected usos list is also loaded with an empty filter, so the usos detail
                // gate is open whenever the facturacion has any usos gasto.
                this.listaGastosEspecialesUsosFacturacionSel = factGastoUsoM.GetGastosEspecialesFacturacionBySel(idFacturacion, "");

                FacturacionGastoParcelaManager factGastoParcelaM = new FacturacionGastoParcelaManager();
                this.listaGastosEspecialesParcelaFacturacion = factGastoParcelaM.GetGastosEspecialesParcelaFacturacion(idFacturacion);
                FacturacionGastoDerramaManager factGastoDerraM = new FacturacionGastoDerramaManager();
                FacturacionGastoHaRiegoManager factGastoHaRiegoM = new FacturacionGastoHaRiegoManager();


                IEnumerator e = facturas.GetEnumerator();

                Hashtable datosTmpFactura;

                pdf_documento.AbrirPdf();

                for (int i = 1; i <= facturas.Count; i++)
                {
                    //Avanzamos en el iterador
                    e.MoveNext();
                    datosTmpFactura = (Hashtable)e.Current;

                    // Rows with an empty user id are skipped entirely, including the page break.
                    if (datosTmpFactura["id_usuario"].ToString().Length > 0)
                    {

                        _logger.Debug("recuperar Identificador de la factura");                        
                        int idFacturaActual = int.Parse(datosTmpFactura["id_factura"].ToString());

                        // Each invoice begins with a page break, instead of ending with one as in
                        // GenerarPdfFacturas.
                        pdf_documento.NuevaPagina();
                        this.pdf_documento.SetTamanyoFuenteGrande();
                        

                        cabeceraComunidadCliente(comunidadInfoF);
                        rellenardatosFacturaIxranex(datosTmpFactura, datosTmpFactura, comunidadInfoF, incRteFacturas); //Datos del Cliente
                        cabeceraHojaResumen();
                        double resumenAcequias = 0;
                        double resumenContadores = 0;
                        double resumenConsumos = 0;

                        _logger.Debug("Antes de llamar a GenerarDetalleAcequia");
                        // The acequia summary uses the four-column variant with the unscaled
                        // price. Meters, charges and totals use the shared methods.
                        resumenAcequias = GenerarResumenAcequiasIxranex(int.Parse(datosTmpFactura["id_usuario"].ToString()),
                                                                 fechaInicio,
                                                                 fechaFin,
                                                                 idFacturaActual);
                        resumenContadores = GenerarResumenContadores(int.Parse(datosTmpFactura["id_usuario"].ToString()),
                                                                     fechaInicio,
                                                                     fechaFin,
                                                                     idFacturaActual);
                        resumenConsumos = resumenAcequias + resumenContadores;

                        double resumenGastosUsuario = 0;
                        double resumenGastosUsos = 0;
                        double resumenGastosParcelas = 0;

                        double resumenGastosDerrama = 0;
                        double resumenGastosHaRiego = 0;
                        double resumenGastos = 0;

                        // User charges are summarised before usos charges here, the reverse of
                        // GenerarPdfFacturas, so the user table comes first on the page.
                        resumenGastosUsuario = GenerarResumenGastosUsuario(factGastoUsuarioM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()), false);
                        resumenGastosUsos = GenerarResumenGastosUsos(factGastoUsoM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
                        resumenGastosParcelas = GenerarResumenGastosParcelas(factGastoParcelaM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
                        ArrayList resumenGastosDerramaConsumo = factGastoDerraM.GetGastosAplicacionPorGastoDerramaConsumo(idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
                        resumenGastosDerrama = GenerarResumenGastosDerramaConsumo(resumenGastosDerramaConsumo, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
                        resumenGastosHaRiego = GenerarResumenGastosHaRiego(factGastoHaRiegoM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
                        resumenGastos = resumenGastosUsuario + resumenGastosUsos + resumenGastosDerrama + resumenGastosHaRiego;
                        datosTotalFactura(double.Parse(datosTmpFactura["importe_consumo"].ToString()), double.Parse(datosTmpFactura["importe_gasto"].ToString()), double.Parse(datosTmpFactura["total_factura"].ToString()));

                        if (grafico)
                        {
                            _logger.Debug("ANTES de generar gráfico");
                            GraficoFactura grafC = new GraficoFactura();
                            string nameFileChart = grafC.CreateChart(fechaInicio, fechaFin, int.Parse(datosTmpFactura["id_usuario"].ToString()), idFacturaActual);
                            _logger.Debug("DESPUES de generar gráfico");
                            if (nameFileChart.Length > 0)
                            {
                                IncluirGraficoEnFactura(nameFileChart);
                            }
                        }
                        bool electronica = Convert.ToBoolean(datosTmpFactura["electronica"].ToString());
                        // The bank variant prints a fixed text where the other one prints the due
                        // date.
                        GenerarResumenBancosIxranex(facturacionM, int.Parse(datosTmpFactura["id_usuario"].ToString()), datosTmpFactura["fecha_vencimiento"].ToString(), electronica);
                        escribirTxtLibre();

                        if (resumenAcequias > 0 && (this.IncluirDetallePeticionesParcela || this.IncluirDetallePeticionesHidrante))
                        {
                            if (!SaltoPaginaHojaResumenDetalle && SinSaltoDetalles)
                            {
                                pdf_documento.NuevaPagina();
                                SaltoPaginaHojaResumenDetalle = true;
                            }
                            if (this.IncluirDetallePeticionesParcela)
                            {
                                ArrayList arrFechasAsignacionC1 = facturacionConsumoM.GetFechasAsignacionConsumosPeticiones(idFacturaActual);
                                _logger.Debug(resumenAcequias + " hay consumo acequias " + arrFechasAsignacionC1.Count.ToString());
                                if (arrFechasAsignacionC1.Count > 0)
                                {
                                    Hashtable datosHT = (Hashtable)arrFechasAsignacionC1[0];
                                    string fechaInicioP = DateTime.Parse(datosHT["min_concesion_fecha_inicio_uso"].ToString()).ToShortDateString();
                                    string fechaFinP = DateTime.Parse(datosHT["max_concesion_fecha_fin_uso"].ToString()).ToShortDateString();
                                    string nombre = "Periodo de " + fechaInicioP + " hasta " + fechaFinP;
                                    _logger.Debug("periodo recuperado " + fechaInicioP + "--" + fechaFinP);
                                    GenerarDetalleSimpleConcesiones(facturacionConsumoM, int.Parse(datosTmpFactura["id_usuario"].ToString()), idFacturaActual, fechaInicioP, fechaFinP, 0, nombre);
                                }
                            }
                            if (this.IncluirDetallePeticionesHidrante)
                            {
                                ArrayList arrFechasAsignacionC1 = facturacionConsumoM.GetFechasAsignacionConsumosPeticiones(idFacturaActual);
                                _logger.Debug(resumenAcequias + " hay consumo acequias " + arrFechasAsignacionC1.Count.ToString());
                                if (arrFechasAsignacionC1.Count > 0)
                                {
                                    Hashtable datosHT = (Hashtable)arrFechasAsignacionC1[0];
                                    string fechaInicioH = datosHT["min_concesion_fecha_inicio_uso"].ToString();
                                    string fechaFinH = datosHT["max_concesion_fecha_fin_uso"].ToString();
                                    string nombre = "Periodo de " + fechaInicioH + " hasta " + fechaFinH;
                                    _logger.Debug("periodo recuperado " + fechaInicioH + "--" + fechaFinH);
                                    GenerarDetalleSimpleConcesionesHidrante(facturacionConsumoM, int.Parse(datosTmpFactura["id_usuario"].ToString()), idFacturaActual, fechaInicioH, fechaFinH, 0, nombre);
                                }
                            }
                        }
                        if (resumenContadores > 0 && this.IncluirDetalleContadores)
                        {
                            if (!SaltoPaginaHojaResumenDetalle && SinSaltoDetalles)
                            {
                                pdf_documento.NuevaPagina();
                                SaltoPaginaHojaResumenDetalle = true;
                            }

                            ArrayList arrFechasAsignacionC = facturacionConsumoM.GetFechasAsignacionConsumosContadoresUsos(idFacturaActual);

                            _logger.Debug(resumenContadores + " hay consumo contadores " + arrFechasAsignacionC.Count.ToString());
                            if (arrFechasAsignacionC.Count > 0)
                            {
                                Hashtable datosHT = (Hashtable)arrFechasAsignacionC[0];
                                string fechaInicioC = datosHT["min_fecha_inicio"].ToString();
                                string fechaFinC = datosHT["max_fecha_fin"].ToString();
                                string nombre = "Periodo de " + fechaInicioC + " hasta " + fechaFinC;
                                _logger.Debug("periodo recuperado " + fechaInicioC + "--" + fechaFinC);
                                if (this.OpcionContenidoDetalle.Equals("normal"))
                                {
                                    GenerarDetalleSimpleContadores(facturacionConsumoM, int.Parse(datosTmpFactura["id_usuario"].ToString()), fechaInicioC, fechaFinC, 0, nombre, idFacturaActual);
                                }
                                else
                                {                                    
                                    GenerarDetalleCompletoContadores(facturacionConsumoM, int.Parse(datosTmpFactura["id_usuario"].ToString()), fechaInicioC, fechaFinC, 0, nombre, "", idFacturaActual);
                                }

                            }
                        }
                        if (resumenGastosUsos > 0 && this.IncluirDetalleGastosUsos)
                        {
                            _logger.Debug("hay gastos de usos generando detalle");
                            if (!SaltoPaginaHojaResumenDetalle && SinSaltoDetalles)
                            {
                                pdf_documento.NuevaPagina();
                                SaltoPaginaHojaResumenDetalle = true;
                            }
                            if (this.OpcionContenidoDetalle.Equals("normal"))
                            {
                                GenerarDetalleSimpleGastosUsos(factGastoUsoM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
                            }
                            else
                            {
                                GenerarDetalleCompletoGastosUsos(factGastoUsoM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
                            }
                        }



                        if (resumenGastosParcelas > 0 && this.IncluirDetalleGastosParcela)
                        {
                            _logger.Debug("hay gastos de parcelas generando detalle");
                            if (!SaltoPaginaHojaResumenDetalle && SinSaltoDetalles)
                            {
                                pdf_documento.NuevaPagina();
                                SaltoPaginaHojaResumenDetalle = true;
                            }
                            if (this.OpcionContenidoDetalle.Equals("normal"))
                            {
                                GenerarDetalleSimpleGastosParcelas(factGastoParcelaM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
                            }
                            else
                            {
                                GenerarDetalleCompletoGastosParcelas(factGastoParcelaM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
                            }

                        }
                        if (resumenGastosUsuario > 0 && this.IncluirDetalleGastosUsuario)
                        {
                            _logger.Debug("Gastos de usuario existentes generando detalle");
                            if (!SaltoPaginaHojaResumenDetalle && SinSaltoDetalles)
                            {
                                pdf_documento.NuevaPagina();
                                SaltoPaginaHojaResumenDetalle = true;
                            }
                            GenerarDetalleSimpleGastosUsuario(factGastoUsuarioM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
                        }
                        // As in GenerarPdfFacturas, consecutive derrama rows with the same name
                        // produce details once, and only loop position 0 may start a page.
                        if (resumenGastosDerrama >= 0 && this.IncluirDetalleGastosConsumo)
                        {
                            _logger.Debug("Gastos de Consumo existentes generando detalle");
                            if (!SaltoPaginaHojaResumenDetalle && SinSaltoDetalles)
                            {
                                pdf_documento.NuevaPagina();
                                SaltoPaginaHojaResumenDetalle = true;
                            }
                            String auxDerrama = "";
                            for (int d = 0; d < resumenGastosDerramaConsumo.Count; d++)
                            {
                                Hashtable datosDerrama = (Hashtable)resumenGastosDerramaConsumo[d];
                                _logger.Debug("Bucle creando el detalle de contadores para el gasto " + datosDerrama["nombre"].ToString());
                                string fechaInicioD = datosDerrama["fecha_inicio"].ToString();
                                string fechaFinD = datosDerrama["fecha_fin"].ToString();
                                string nombre = datosDerrama["nombre"].ToString();
                                string tipoConsumo = datosDerrama["tipo_consumo"].ToString();
                                string filtrounidades = datosDerrama["filtrounidades"].ToString();
                                int indexBucle = d;

                                if (!nombre.Equals(auxDerrama))
                                {
                                    auxDerrama = nombre;
                                    if (tipoConsumo.Equals("peticion") || tipoConsumo.Equals("todos")) GenerarDetalleSimpleConcesiones(facturacionConsumoM, int.Parse(datosTmpFactura["id_usuario"].ToString()), idFacturaActual, fechaInicioD, fechaFinD, indexBucle, nombre);
                                    if (tipoConsumo.Equals("contador") || tipoConsumo.Equals("todos"))
                                    {
                                        if (this.OpcionContenidoDetalle.Equals("normal"))
                                        {
                                            GenerarDetalleSimpleContadores(facturacionConsumoM, int.Parse(datosTmpFactura["id_usuario"].ToString()), fechaInicioD, fechaFinD, indexBucle, nombre, 0);
                                        }
                                        else
                                        {
                                            GenerarDetalleCompletoContadores(facturacionConsumoM, int.Parse(datosTmpFactura["id_usuario"].ToString()), fechaInicioD, fechaFinD, indexBucle, nombre, filtrounidades, 0);
                                        }
                                    }
                                }
                            }
                        }

                        if (resumenGastosHaRiego >= 0 && this.IncluirDetalleGastosHaRiego)
                        {
                            _logger.Debug("hay gastos de ha/riego generando detalle");
                            if (!SaltoPaginaHojaResumenDetalle && SinSaltoDetalles)
                            {
                                pdf_documento.NuevaPagina();
                                SaltoPaginaHojaResumenDetalle = true;
                            }
                            GenerarDetalleSimpleGastosHaRiego(factGastoHaRiegoM, idFacturacion, int.Parse(datosTmpFactura["id_usuario"].ToString()));
                        }
                    }                    
                }
            }
            // The document is closed once, after all invoices, and the bare file name is returned.
            pdf_documento.CerrarPdf();
            return nameFilePdf;
        }


        /// <summary>
        /// Client block of the single-facturacion generator. It has the same layout as
        /// rellenardatosFactura, but with no period row. The invoice number is paired with the
        /// postal line on the right, and the issue-date row keeps the optional sender block.
        /// </summary>
        public void rellenardatosFacturaIxranex(Hashtable datosFactura, Hashtable datosCliente, Comunidad obj_comunidad, bool incRteFacturas) {
            int tableElement = this.pdf_documento.CrearTabla(1);
            ArrayList celdas = new ArrayList();
            celdas.Add(this.pdf_documento.CrearDatosCelda(this.CabDatosFactura, ""));
            this.pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
            pdf_documento.CerrarTabla(tableElement);

            //Prepara Celdas datoscliente
            int tableDatosCliente = this.pdf_documento.CrearTabla(2);
            float[] columnas = { 52f, 48f };
            pdf_documento.setAnchoDeColumnasTabla(tableDatosCliente, columnas);

            ArrayList alineamientoDatosClienteCeldas = new ArrayList();
            alineamientoDatosClienteCeldas.Add("izquierda");
            alineamientoDatosClienteCeldas.Add("izquierda");
            pdf_documento.SetAlignTabla(tableDatosCliente, alineamientoDatosClienteCeldas);

            celdas = new ArrayList();
            celdas.Add(this.pdf_documento.CrearDatosCelda(CabTitular + " ", datosCliente["usuario"].ToString()));
            celdas.Add(this.pdf_documento.CrearDatosCelda(datosCliente["usuario"].ToString()));
            this.pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tableDatosCliente, celdas);

            celdas = new ArrayList();
            celdas.Add(this.pdf_documento.CrearDatosCelda(CabNif + " ", datosCliente["nif"].ToString()));
            celdas.Add(this.pdf_documento.CrearDatosCelda(datosCliente["calle_numero"].ToString()));
            this.pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tableDatosCliente, celdas);

            // All three dates are parsed with the current culture, so the invoice row must carry
            // fecha_inicio and fecha_fin in a readable form even though only the issue date is
            // printed.
            DateTime fechaInicio = DateTime.Parse(datosFactura["fecha_inicio"].ToString());
            DateTime fechaFin = DateTime.Parse(datosFactura["fecha_fin"].ToString());
            DateTime fechaEmision = DateTime.Parse(datosFactura["fecha_emision"].ToString());
            string cpMunicipio = datosCliente["codigo_postal"].ToString() + " " + datosCliente["nombre_municipio"].ToString() + " " + datosCliente["nombre_provincia"].ToString();

            // Because there is no period row, the postal line moves up beside the invoice number,
            // and the right column stays three lines long.
            celdas = new ArrayList();
            celdas.Add(this.pdf_documento.CrearDatosCelda(CabNumFactura + " ", datosFactura["numero"].ToString()));
            celdas.Add(this.pdf_documento.CrearDatosCelda(cpMunicipio));
            this.pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tableDatosCliente, celdas);

            celdas = new ArrayList();
            celdas.Add(this.pdf_documento.CrearDatosCelda(CabFechaEmision + " ", fechaEmision.ToShortDateString()));

            if (incRteFacturas) {
                pdf_documento.SetTamanyoFuente(7);
                int tablaComunidad = pdf_documento.CrearTabla(1);
                float[] columnas2 = { 48f };
                pdf_documento.setAnchoDeColumnasTabla(tablaComunidad, columnas2);
                ArrayList celdasComunidad = new ArrayList();
                celdasComunidad.Add(pdf_documento.CrearDatosCelda("Rte: ", obj_comunidad.GetNombre()));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaComunidad, celdasComunidad);
                string cpMunicipioCom = obj_comunidad.GetDomicilio() + " - " + obj_comunidad.GetCodigoPostal().GetCodigo() + " " + obj_comunidad.GetMunicipio().GetNombre() + " - " + obj_comunidad.GetMunicipio().GetProvincia().GetNombre();
                celdasComunidad = new ArrayList();
                celdasComunidad.Add(pdf_documento.CrearDatosCelda(cpMunicipioCom));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaComunidad, celdasComunidad);
                pdf_documento.SetTamanyoFuenteGrande();
                celdas.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(tablaComunidad)));
            }
            else
                celdas.Add(this.pdf_documento.CrearDatosCelda(" "));

            this.pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tableDatosCliente, celdas);

            celdas = new ArrayList();
            celdas.Add(this.pdf_documento.CrearDatosCelda(" "));
            celdas.Add(this.pdf_documento.CrearDatosCelda(" "));
            this.pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tableDatosCliente, celdas);
            pdf_documento.CerrarTabla(tableDatosCliente);
        }

        /// <summary>
        /// Four-column acequia summary: use label, consumption, water price and amount. Returns the
        /// sum of the amounts. Rows are selected by invoice id and ordered by use type, as in
        /// GenerarResumenAcequias.
        /// </summary>
        public double GenerarResumenAcequiasIxranex(int idUsuario,
                                               string fechaInicio,
                                               string fechaFin,
                                               int idFacturaActual) {
            double total = 0;

            float[] columnas;

            ListaFacturacionConcesiones listaResFacturacionCon = new ListaFacturacionConcesiones();
            listaResFacturacionCon.SetWhere("id_factura = " + idFacturaActual);
            listaResFacturacionCon.SetOrderBy("tipo_uso");
            listaResFacturacionCon.EjecutaSelect();
            FacturacionConcesiones[] facturacionConcesiones;

            facturacionConcesiones = new FacturacionConcesiones[0];
            facturacionConcesiones = listaResFacturacionCon.LoadFacturacionConcesiones();

            if (facturacionConcesiones != null)
            {

                _logger.Debug("hago la cabecera");
                int tableElement = this.pdf_documento.CrearTabla(1);
                ArrayList celdas = new ArrayList();
                celdas.Add(this.pdf_documento.CrearDatosCelda(this.CabFacturacionAcequias, ""));
                this.pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tableElement, celdas);
                pdf_documento.CerrarTabla(tableElement);


                _logger.Debug("Hago la cabecera de Concesiones");
                // Relative widths 30, 25, 23 and 22; only the amount column is right-aligned.
                int index = this.pdf_documento.CrearTabla(4);
                columnas = new float[] { 30, 25, 23, 22 };
                pdf_documento.setAnchoDeColumnasTabla(index, columnas);

                ArrayList alineamientoCabeceraCeldas = new ArrayList();
                alineamientoCabeceraCeldas.Add("izquierda");
                alineamientoCabeceraCeldas.Add("izquierda");
                alineamientoCabeceraCeldas.Add("izquierda");
                alineamientoCabeceraCeldas.Add("derecha");
                pdf_documento.SetAlignTabla(index, alineamientoCabeceraCeldas);

                ArrayList celdasConsumoDeta = new ArrayList();
                celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(CabTipoUso, ""));
                celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(CabConsumo, ""));
                celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(CabPrecioAgua, ""));
                celdasConsumoDeta.Add(pdf_documento.CrearDatosCelda(CabImporteTotal, ""));
                pdf_documento.UnicasCeldasBordesArribaAbajo(index, celdasConsumoDeta);

                _logger.Debug("Antes de entrar en bucle a Recorrer la lista de Resumen Concesiones de la factura");
                for (int i = 0; i < facturacionConcesiones.Length; i++)
                {
                    FacturacionConcesiones facturaResumenCon = facturacionConcesiones[i];
                    ArrayList celdasResumenConsumo = new ArrayList();

                    string memoriaHaRegadas = " -- ";
                    string memoriaM3Ha = " -- ";

                    double m3_ha = facturaResumenCon.GetM3Ha();
                    double has_regadas = facturaResumenCon.GetHaRegadas();
                    // The price is printed as stored, with five decimals and without the ×1000
                    // used by GenerarResumenAcequias, so 0.04512 prints as 0,04512.
                    double euros_acequia = facturaResumenCon.GetPrecio();

                    _logger.Debug("Factura Tipo Uso " + facturaResumenCon.GetTipoUso() + " has_regadas " + has_regadas.ToString() + " m3_ha " + m3_ha.ToString());
                    if (m3_ha > 0 && has_regadas > 0)
                    {
                        memoriaM3Ha = m3_ha.ToString("#,0.00", cultura);
                        memoriaHaRegadas = has_regadas.ToString("#,0.0000", cultura);
                    }

                    // The use column always shows the fixed text Riego, whatever the stored use
                    // type, so rows of different types are listed under the same label.
                    celdasResumenConsumo.Add(pdf_documento.CrearDatosCelda("Riego"));
                    celdasResumenConsumo.Add(pdf_documento.CrearDatosCelda(facturaResumenCon.GetConsumo().ToString("#,0", cultura)));
                    celdasResumenConsumo.Add(pdf_documento.CrearDatosCelda(euros_acequia.ToString("#,0.00000", cultura)));
                    celdasResumenConsumo.Add(pdf_documento.CrearDatosCelda(facturaResumenCon.GetImporte().ToString("#,0.00", cultura)));
                    pdf_documento.CrearCeldasSinBorde(index, celdasResumenConsumo);
                    _logger.Debug("Celdas creadas en el pdf");
                    total = total + facturaResumenCon.GetImporte();
                    _logger.Debug("Sumas parciales de importe Consumo");
                }
                pdf_documento.CerrarTabla(index);
            }
            return total;
        }

        /// <summary>
        /// Bank block of the single-facturacion generator. It is identical to GenerarResumenBancos
        /// except for the third line.
        /// </summary>
        public bool GenerarResumenBancosIxranex(FacturacionManager facturacionM, int idUsuario, string Vencimiento, bool electronica)
        {
            if (!electronica) {
                ArrayList arrDatosBanco = facturacionM.GetBancoByUsuarioFactura(idUsuario);
                string tituloBanco = "", nombreBanco = "", cuentaBanco = "";
                string tituloVencimiento = CabFechaVencimiento;
                // The due date is still parsed, so a value DateTime.Parse cannot read throws here
                // even though the date is not printed.
                DateTime vencimientoF = DateTime.Parse(Vencimiento);
                string vencimiento = vencimientoF.ToShortDateString();
                if (arrDatosBanco.Count > 0)
                {
                    Hashtable tmpDatosBanco = null;
                    tmpDatosBanco = (Hashtable)arrDatosBanco[0];
                    tituloBanco = CabCargoEnCuenta;
                    nombreBanco = tmpDatosBanco["nombre"].ToString();
                    cuentaBanco = CabNombreBanco;
                }
                else
                { tituloBanco = CabSinCargoEnCuenta; }

                int tablaBancos = pdf_documento.CrearTabla(1);

                ArrayList alineamientoCabeceraCeldasBanco = new ArrayList();
                alineamientoCabeceraCeldasBanco.Add("izquierda");
                pdf_documento.SetAlignTabla(tablaBancos, alineamientoCabeceraCeldasBanco);

                ArrayList celdasBanco = new ArrayList();
                celdasBanco.Add(pdf_documento.CrearDatosCelda(tituloBanco, ""));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaBancos, celdasBanco);

                celdasBanco = new ArrayList();
                celdasBanco.Add(pdf_documento.CrearDatosCelda(cuentaBanco, " " + nombreBanco));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaBancos, celdasBanco);

                celdasBanco = new ArrayList();
                // The due-date label is followed by the fixed text Fecha Factura instead of the
                // parsed date.
                celdasBanco.Add(pdf_documento.CrearDatosCelda(tituloVencimiento, " Fecha Factura"));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaBancos, celdasBanco);


                pdf_documento.CerrarTabla(tablaBancos);
            }
            else {
                int tablaBancos = pdf_documento.CrearTabla(1);
                string textoEletronica = "FACTURA ELECTRÓNICA (representación pdf sin validez de factura electrónica)";
                ArrayList alineamientoCabeceraCeldasBanco = new ArrayList();
                alineamientoCabeceraCeldasBanco.Add("izquierda");
                pdf_documento.SetAlignTabla(tablaBancos, alineamientoCabeceraCeldasBanco);

                ArrayList celdasBanco = new ArrayList();
                celdasBanco.Add(pdf_documento.CrearDatosCelda(textoEletronica, ""));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaBancos, celdasBanco);

                pdf_documento.CerrarTabla(tablaBancos);
            }
            return true;
        }



    }
}
