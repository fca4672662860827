/*
 * Builds five PDF reports for one billing run, identified by its integer id: an invoice list, a
 * totals summary and three listings of special charges. Every public Generar method runs the same
 * steps in the same order: load the community, create a timestamped file in the temp folder,
 * register header and footer, open the document, run a query method, run the matching Rellenar
 * method, close the document and return the file name. Each query method leaves its results in
 * fields (rsQuery, or for the totals report several lists and running totals), and its Rellenar
 * method reads them. Amounts are formatted with the es-ES culture held in cultura.
 */
using System;
using System.Collections;
using System.Globalization;
using log4net;
using log4net.Config;

namespace QUAVALIO
{
    /// <summary>
    /// Gets the database query builder used throughout (SetSelect, SetFrom, SetWhere, SetOrderBy,
    /// EjecutaSelect) from CapaNegocioBase. One instance keeps a single Pdf object and a set of
    /// result fields, and every report it generates reuses them.
    /// </summary>
    public class InformeListadosFacturacion : CapaNegocioBase
    {
        #region Variables locales de la clase

		/// <summary>
		/// Logs the progress of PDF creation under the logger name InformeListadosFacturacion.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("InformeListadosFacturacion");

        /// <summary>
        /// Spanish culture passed to every numeric ToString here. With it, "#,0.00" turns 1234.5
        /// into "1.234,50" and "#,0" turns 1500 into "1.500". Dates are formatted with
        /// ToShortDateString, which uses the thread's current culture rather than this field.
        /// </summary>
        private IFormatProvider cultura;
        /// <summary>
        /// Rows of the most recent query, each a Hashtable keyed by column name. Every recuperar
        /// method overwrites it. recuperarDatosListado reassigns it several times in the totals
        /// branch, so after that branch it holds only the rows of the last query it ran.
        /// </summary>
        private ArrayList rsQuery;

        /// <summary>
        /// Created once in the constructor and shared by every report this instance produces. Each
        /// public method points it at a new file through CrearPdf before drawing anything.
        /// </summary>
        private Pdf pdf_documento;
        /// <summary>
        /// Full path of the current PDF: the temp folder from Utilidades.GetPathTmp followed by
        /// nameFilePDF.
        /// </summary>
        private String file_pdf;
        /// <summary>
        /// Bare file name without a folder, which the public methods return to the caller.
        /// </summary>
        private String nameFilePDF;

        /// <summary>
        /// Assigned and loaded at the start of each public method. Cabecera reads its name for the
        /// page header, so it must be set before Cabecera runs.
        /// </summary>
        private Comunidad obj_comunidad;

        /// <summary>
        /// Column and row labels, read from the XML resource file in the constructor and printed as
        /// table headings.
        /// </summary>
        private String CabFacturacion;
        private String CabComunidad;
        private String CabNombreFacturacion;
        private String CabFechaInicio;
        private String CabFechaFin;
        private String CabEmision;
        private String CabNumFactura;
        private String CabUsuario;
        private String CabImporteConsumo;
        private String CabImporteGastos;
        private String CabTotalFactura;
        private String CabTotal;

        /// <summary>
        /// Billing name and dates for the totals report header, already formatted as short date
        /// strings. Only the totals branch of recuperarDatosListado assigns them, and only
        /// RellenarPdfTotales reads them.
        /// </summary>
        private String NombreFacturacion;
        private String fechaInicio;
        private String fechaFin;
        private String fechaEmision;

        /// <summary>
        /// Row lists for the five sections of the totals report. Each holds objDatosListadoTotales
        /// objects whose texto, consumo, precio and euros are already formatted strings, so
        /// RellenarPdfTotales prints them without further conversion.
        /// </summary>
        private ArrayList peticiones;
        private ArrayList contadores;
        private ArrayList gastosUsos;
        private ArrayList gastosUsuarios;
        private ArrayList gastosConsumo;

        private String CabPeticionesAgricolasTotales;
        private String CabPeticionesOtrosTotales;
        private String CabContadoresAgricolasTotales;
        private String CabContadoresOtrosTotales;
        private String CabTotalConsumo;
        private String CabGastosUsosTotales;
        private String CabTotalGastosUsos;
        private String CabGastosUsuarioTotales;
        private String CabTotalGastosUsuario;
        private String CabGastosConsumoTotales;
        private String CabTotalGastosConsumo;

        /// <summary>
        /// Running sums for the totals report. recuperarDatosListado zeroes each group before
        /// summing its section, so a second report on the same instance does not add onto the
        /// first. TotalConsumo adds TotalPeticiones and TotalContadores, and Consumo adds
        /// ConsumoPeticiones and ConsumoContadores.
        /// </summary>
        private double TotalPeticiones = 0;
        private double ConsumoPeticiones = 0;
        private double TotalContadores = 0;
        private double ConsumoContadores = 0;
        private double TotalConsumo = 0;
        private double Consumo = 0;
        private double TotalGastosUsuarios = 0;
        private double TotalGastosUsos = 0;
        /// <summary>
        /// TotalGastosConsumo sums euros for the consumption-proportional charges, while
        /// TotalConsumoGastos sums the consumption quantity those charges were applied to. Both are
        /// printed in that section's total row.
        /// </summary>
        private double TotalGastosConsumo = 0;
        private double TotalConsumoGastos = 0;

        /// <summary>
        /// Labels for the per-user and per-expense subtotal rows and for the IVA column of the
        /// invoice list.
        /// </summary>
        private String CabTotalUsuario;
        private String CabTotalGasto;
        private String CabIva;

        private String CabConcepto;
        private String CabCantidad;
        private String CabPrecio;
        private String CabNombreGasto;
        private String CabSuperficie;
        private String CabSupUds;
        private String CabTipoUso;




        #endregion Variables locales de la clase

        #region Constructores
        /// <summary>
        /// Loads every label once, so building the object reads the resource file about thirty
        /// times but each later report reads none.
        /// </summary>
        public InformeListadosFacturacion()
        {
            // All labels come from this resource file in its Spanish entries.
            String nameFileXml = "InformeListadosFacturacion.xml";
            String langRecursosXml = "es";

            // The second argument lets the current user's overridden regional settings apply when
            // the user's culture is also es-ES.
            cultura = new CultureInfo("es-ES", true);

            pdf_documento = new Pdf();

            // Each call looks up one key in the XML file for the chosen language. The field gets
            // whatever GetCadenaXml returns for that key.
            CabFacturacion = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabFacturacion");
            CabComunidad = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabComunidad");
            CabNombreFacturacion = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabNombreFacturacion");
            CabFechaInicio = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabFechaInicio");
            CabFechaFin = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabFechaFin");
            CabEmision = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabEmision");
            CabNumFactura = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabNumFactura");
            CabUsuario = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabUsuario");
            CabImporteConsumo = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabImporteConsumo");
            CabImporteGastos = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabImporteGastos");
            CabTotalFactura = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabTotalFactura");
            CabTotal = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabTotal");
            CabIva = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabIva");
            CabPeticionesAgricolasTotales = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabPeticionesAgricolasTotales");
            CabPeticionesOtrosTotales = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabPeticionesOtrosTotales");
            CabContadoresAgricolasTotales = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabContadoresAgricolasTotales");
            CabContadoresOtrosTotales = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabContadoresOtrosTotales");
            CabTotalConsumo = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabTotalConsumo");
            CabGastosUsosTotales = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabGastosUsosTotales");
            CabTotalGastosUsos = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabTotalGastosUsos");
            CabGastosUsuarioTotales = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabGastosUsuarioTotales");
            CabTotalGastosUsuario = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabTotalGastosUsuario");
            CabGastosConsumoTotales = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabGastosConsumoTotales");
            CabTotalGastosConsumo = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabTotalGastosConsumo");

            CabConcepto = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabConcepto");
            CabCantidad = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabCantidad");
            CabPrecio = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabPrecio");

            CabTotalUsuario = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabTotalUsuario");
            CabTotalGasto = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabTotalGasto");

            CabNombreGasto = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabNombreGasto");
            CabSuperficie = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabSuperficie");
            // The field name differs from its resource key: CabSupUds is loaded from the key
            // CabSupUnidad.
            CabSupUds = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabSupUnidad");
            CabTipoUso = Utilidades.GetCadenaXml(nameFileXml, langRecursosXml, "CabTipoUso");
        }
        #endregion Constructores

        #region Métodos auxiliares

        /// <summary>
        /// Builds the file name from the report prefix plus the current local time as
        /// ddMMyyyy_HHmmss, then creates the file so the header, footer and content can be attached
        /// to it.
        /// </summary>
        private void GenerarNombrePdf(String informe)
        {
            // For the prefix ListadoFacturasFacturacion the name is that prefix, then eight date
            // digits, an underscore, six time digits and ".pdf". Time resolution is one second.
            nameFilePDF = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
            file_pdf = Utilidades.GetPathTmp() + nameFilePDF;

			_logger.Info("Ya genero el nombre y antes de generar documento pdf " + file_pdf);
			
            // Must run before Cabecera, PiePagina and AbrirPdf, which all act on the document this
            // call creates.
            pdf_documento.CrearPdf(file_pdf);
			
			_logger.Info("Documento pdf creado en pdf_documento");

        }

        /// <summary>
        /// Builds the page header from the report title with the billing's name appended and the
        /// community name. Runs its own small query for that name.
        /// </summary>
        private void Cabecera(String informe, int idFacturacion)
        {
            CabeceraInforme cabecera = new CabeceraInforme();

            String select = "facturacion.id,facturacion.nombre,facturacion.fecha_emision, facturacion.fecha_inicio,facturacion.fecha_fin";
            String from = "facturacion";
            // idFacturacion is an int, so the clause holds only digits, for example
            // "facturacion.id = 42".
            String where = "facturacion.id = " + idFacturacion.ToString();

            database.SetSelect(select);
            database.SetFrom(from);
            database.SetWhere(where);
            // This local rsQuery hides the field of the same name, so the header lookup does not
            // disturb the rows the report later reads from the field.
            ArrayList rsQuery = database.EjecutaSelect();

            // If no billing has this id, the ArrayList indexer throws ArgumentOutOfRangeException
            // here, after the PDF file has been created but before it is opened.
            Hashtable row = (Hashtable)rsQuery[0];
            String namef = row["nombre"].ToString();

            // For the title "Listado Facturas Facturación" and a billing named "Riego" the header
            // text becomes "Listado Facturas Facturación Riego".
            informe = informe + " " + namef;

            // The header is built without a date and also receives the table heading set-up before
            // being attached to the document.
            cabecera.GenerateCabeceraSinFecha(informe, obj_comunidad.GetNombre(), cultura);
            cabecera.setCabeceraTabla();

            pdf_documento.SetHeaderFooter(cabecera);
        }

        /// <summary>
        /// Attaches a footer whose text is the report title, without the billing name that Cabecera
        /// appends.
        /// </summary>
        private void PiePagina(String informe)
        {
            PiePaginaInforme pie_pagina = new PiePaginaInforme();
            
            pie_pagina.setFooter(informe);
            pdf_documento.SetHeaderFooter(pie_pagina);
        }
        #endregion Métodos auxiliares


        #region Métodos públicos
	
		 /// <summary>
		 /// Lists every invoice of the billing with consumption, special charges, optional IVA and
		 /// total, followed by a totals row. Returns only the file name, not the temp path.
		 /// </summary>
		 public String GenerarPdfListadoFacturas(int idFacturacion)
        {
			String tipo = "facturas";

			// Loaded here rather than in the constructor, so each report reads the community data
			// again.
			obj_comunidad = new Comunidad();
            obj_comunidad.LoadComunidad();

			_logger.Debug("GenerarPdf Recibo de Usuario");
			
            GenerarNombrePdf("ListadoFacturasFacturacion");
			
			_logger.Debug("Cabecera");
            // Header and footer are attached before AbrirPdf, and the content is drawn only after
            // it. The other four public methods keep the same order.
            Cabecera("Listado Facturas Facturación", idFacturacion);
			
			_logger.Debug("Pie Pagina");
			PiePagina("Listado Facturas Facturación");
			
			_logger.Debug("Abrir pdf");
            pdf_documento.AbrirPdf();
			
			_logger.Debug("Recuperar Datos");
			// The string "facturas" selects the invoice branch of recuperarDatosListado, which
			// leaves one row per invoice in rsQuery for RellenarPdfFacturas.
			recuperarDatosListado(idFacturacion, tipo);
			
			_logger.Debug("Rellenar Pdf");
            RellenarPdfFacturas();

			_logger.Debug("Cerrar Pdf");						
            pdf_documento.CerrarPdf();
			
			_logger.Debug("Devolver nombre de fichero");
            // The caller receives just the name; the file itself stays in the folder from
            // Utilidades.GetPathTmp.
            return nameFilePDF;
        }

        /// <summary>
        /// Produces the per-section summary of a billing: water by request type, meter consumption,
        /// the three kinds of special charges and a grand total.
        /// </summary>
        public String GenerarPdfTotalesFacturacion(int idFacturacion)
        {
            String tipo = "totales";

            obj_comunidad = new Comunidad();
            obj_comunidad.LoadComunidad();

            _logger.Debug("GenerarPdf Recibo de Usuario");

            GenerarNombrePdf("ListadoTotalesFacturacion");

            _logger.Debug("Cabecera");
            Cabecera("Listado Totales Facturación", idFacturacion);

            _logger.Debug("Pie Pagina");
            PiePagina("Listado Totales Facturación");

            _logger.Debug("Abrir pdf");
            pdf_documento.AbrirPdf();

            _logger.Debug("Recuperar Datos");
            // "totales" takes the non-invoice branch, which fills the five section lists and the
            // running-total fields instead of leaving rows in rsQuery.
            recuperarDatosListado(idFacturacion, tipo);

            _logger.Debug("Rellenar Pdf");
            // Reads only the fields recuperarDatosListado just set, so it depends on that call
            // finishing first.
            RellenarPdfTotales();

            _logger.Debug("Cerrar Pdf");
            pdf_documento.CerrarPdf();

            _logger.Debug("Devolver nombre de fichero");
            return nameFilePDF;
        }

        /// <summary>
        /// Lists the per-use special charges grouped by user: one block per user with expense, use
        /// type, area, price and amount, then a grand total.
        /// </summary>
        public String GenerarPdfGastosEspecialesUsosConUsuarios(int idFacturacion)
        {
            obj_comunidad = new Comunidad();
            obj_comunidad.LoadComunidad();

            _logger.Debug("GenerarPdf Recibo de Usuario");

            GenerarNombrePdf("ListadoGastosEspecialesUsosFacturacion");

            _logger.Debug("Cabecera");
            Cabecera("Listado de Usos de Gastos Especiales", idFacturacion);

            _logger.Debug("Pie Pagina");
            PiePagina("Listado de Usos de Gastos Especiales");

            _logger.Debug("Abrir pdf");
            pdf_documento.AbrirPdf();

            _logger.Debug("Recuperar Datos");
            // Leaves a UNION of rows for five kinds of use in rsQuery, sorted by user name, which
            // the fill method groups by user id.
            recuperarDatosGastosEspecialesUsosConUsuarios(idFacturacion);

            _logger.Debug("Rellenar Pdf");
            RellenarPdfGastosEspecialesUsosConUsuarios();

            _logger.Debug("Cerrar Pdf");
            pdf_documento.CerrarPdf();

            _logger.Debug("Devolver nombre de fichero");
            return nameFilePDF;
        }

        /// <summary>
        /// Lists the per-user special charges grouped by expense, with a new page for each expense
        /// after the first.
        /// </summary>
        public String GenerarPdfGastosEspecialesUsuarios(int idFacturacion)
        {
            obj_comunidad = new Comunidad();
            obj_comunidad.LoadComunidad();

            _logger.Debug("GenerarPdf Gastos Especiales Usuarios");

            GenerarNombrePdf("ListadoGastosEspecialesUsuariosFacturacion");
            _logger.Debug("Cabecera");
            Cabecera("Listado de Usos de Gastos Especiales de Usuarios", idFacturacion);
            _logger.Debug("Pie Pagina");
            PiePagina("Listado de Usos de Gastos Especiales de Usuarios");
            _logger.Debug("Abrir pdf");
            pdf_documento.AbrirPdf();
            _logger.Debug("Recuperar Datos");
            // One row per charge application, sorted by expense name and then by user name.
            recuperarDatosGastosEspecialesUsuarios(idFacturacion);
            _logger.Debug("Rellenar Pdf");
            RellenarPdfGastosEspecialesUsuarios();
            _logger.Debug("Cerrar Pdf");
            pdf_documento.CerrarPdf();
            _logger.Debug("Devolver nombre de fichero");
            return nameFilePDF;
        }

        /// <summary>
        /// Lists the consumption-proportional special charges grouped by expense, with a new page
        /// for each expense after the first.
        /// </summary>
        public String GenerarPdfGastosEspecialesConsumo(int idFacturacion)
        {
            obj_comunidad = new Comunidad();
            obj_comunidad.LoadComunidad();

            _logger.Debug("GenerarPdf Gastos Especiales Consumo");

            GenerarNombrePdf("ListadoGastosEspecialesConsumoFacturacion");
            _logger.Debug("Cabecera");
            Cabecera("Listado de Usos de Gastos Especiales de Consumo", idFacturacion);
            _logger.Debug("Pie Pagina");
            PiePagina("Listado de Usos de Gastos Especiales de Consumo");
            _logger.Debug("Abrir pdf");
            pdf_documento.AbrirPdf();
            _logger.Debug("Recuperar Datos");
            // One row per application with the consumption, price and price type of its bracket.
            recuperarDatosGastosEspecialesConsumo(idFacturacion);
            _logger.Debug("Rellenar Pdf");
            RellenarPdfGastosEspecialesConsumo();
            _logger.Debug("Cerrar Pdf");
            pdf_documento.CerrarPdf();
            _logger.Debug("Devolver nombre de fichero");
            return nameFilePDF;
        }

        #endregion Métodos públicos


        #region Métodos privados

        /// <summary>
        /// Draws the billing data table from the first row, then one line per invoice and a final
        /// totals line. Amounts are summed as they are drawn, so the totals always match the
        /// printed lines.
        /// </summary>
        private void RellenarPdfFacturas()
        {
            int tabla = 0;

            double subtotalConsumo = 0;
            double subtotalGasto = 0;
            double subtotalFactura = 0;

            double subtotalIva = 0;

            float[] widths;    

            Hashtable row;
            ArrayList titulo = new ArrayList();
            titulo.Add("izquierda");/** CONCEPTO **/
            titulo.Add("izquerda");/** CANTIDAD **/
            titulo.Add("izquerda");/** PRECIO **/
            titulo.Add("izquerda");/** TOTAL **/

            ArrayList row_header;
            double iva = 0;
            bool tieneIva = false;
           
            for (int i = 0; i < rsQuery.Count; i++)
            {
                row = (Hashtable)rsQuery[i];
                // IVA is rounded per invoice before it is printed and added to subtotalIva.
                iva = Math.Round(double.Parse(row["iva"].ToString()), 2);

                // The billing header and the invoice column headings are built only for the first
                // row. Every row of the join carries the same billing name, dates and coniva flag,
                // so the first is enough.
                if (i == 0)
                {
                    // coniva of the first row decides whether the invoice table gets an IVA column
                    // (six columns) or not (five).
                    tieneIva = bool.Parse(row["coniva"].ToString());

                    tabla = pdf_documento.CrearTabla(4);
                    // Relative widths 55/15/15/15 give the billing name most of the row and the
                    // three dates equal shares.
                    widths = new float[4] { 55, 15, 15, 15 };
                    pdf_documento.setAnchoDeColumnasTabla(tabla, widths);

                    row_header = new ArrayList();
                    row_header.Add(pdf_documento.CrearDatosCelda(CabNombreFacturacion, ""));
                    row_header.Add(pdf_documento.CrearDatosCelda(CabFechaInicio, ""));
                    row_header.Add(pdf_documento.CrearDatosCelda(CabFechaFin, ""));
                    row_header.Add(pdf_documento.CrearDatosCelda(CabEmision, ""));
                    pdf_documento.CrearCeldasSinBorde(tabla, row_header);

                    // The colour is chosen before the cells it should apply to: grey for the
                    // billing values, then back to white before the invoice table's headings.
                    pdf_documento.SetColorCelda("gris");

                    row_header = new ArrayList();
                    row_header.Add(pdf_documento.CrearDatosCelda(row["nombrefacturacion"].ToString()));
                    row_header.Add(pdf_documento.CrearDatosCelda(DateTime.Parse(row["fecha_inicio"].ToString()).ToShortDateString()));
                    row_header.Add(pdf_documento.CrearDatosCelda(DateTime.Parse(row["fecha_fin"].ToString()).ToShortDateString()));
                    row_header.Add(pdf_documento.CrearDatosCelda(DateTime.Parse(row["fecha_emision"].ToString()).ToShortDateString()));
                    pdf_documento.CrearCeldasSinBorde(tabla, row_header);

                    pdf_documento.CerrarTabla(tabla, 1);

                    if (tieneIva)
                    {
                        tabla = pdf_documento.CrearTabla(6);
                        // Widths add up to 100 in both layouts: 10+40+12.5×4 with IVA, 10+45+15×3
                        // without. The IVA layout takes its extra column from the user name.
                        widths = new float[6] { 10, 40, 12.5f, 12.5f, 12.5f, 12.5f };
                    }
                    else
                    {
                        tabla = pdf_documento.CrearTabla(5);
                        widths = new float[5] { 10, 45, 15, 15, 15 };
                    }

                    pdf_documento.setAnchoDeColumnasTabla(tabla, widths);
                    pdf_documento.SetColorCelda("blanco");

                    row_header = new ArrayList();
                    row_header.Add(pdf_documento.CrearDatosCelda(CabNumFactura, ""));
                    row_header.Add(pdf_documento.CrearDatosCelda(CabUsuario, ""));
                    row_header.Add(pdf_documento.CrearDatosCelda(CabImporteConsumo, ""));
                    row_header.Add(pdf_documento.CrearDatosCelda(CabImporteGastos, ""));
                    if (tieneIva)
                    {
                        row_header.Add(pdf_documento.CrearDatosCelda(CabIva, ""));
                    }
                    row_header.Add(pdf_documento.CrearDatosCelda(CabTotalFactura, ""));

                    // Headings get a bottom border; invoice rows below are drawn without borders.
                    pdf_documento.CrearCeldasBordesAbajo(tabla, row_header);
                }
          
                // row["nombre"] is the user's first name, because the query renames the billing's
                // nombre to nombrefacturacion. A missing surname prints as an empty segment
                // between spaces.
                String NombreUsuario = row["apellido1"] + " " + row["apellido2"] + " " + row["nombre"];
                // Each amount is rounded to two decimals before it is summed, so the subtotal
                // equals the sum of the printed values: 3.456 and 1.234 print as 3,46 and 1,23 and
                // add to 4,69.
                double GastosConsumo = Math.Round(double.Parse(row["importe_consumo"].ToString()), 2);
                double GastosEspeciales = Math.Round(double.Parse(row["importe_gasto"].ToString()), 2);
                double TotalFactura = Math.Round(double.Parse(row["total_factura"].ToString()), 2);

                subtotalConsumo += GastosConsumo;
                subtotalGasto += GastosEspeciales;
                subtotalFactura += TotalFactura;

                // subtotalIva collects IVA whether or not the IVA column is shown.
                subtotalIva += iva;

                row_header = new ArrayList();
                row_header.Add(pdf_documento.CrearDatosCelda(row["numero"].ToString()));
                row_header.Add(pdf_documento.CrearDatosCelda(NombreUsuario));
                row_header.Add(pdf_documento.CrearDatosCelda(GastosConsumo.ToString("#,0.00", cultura)));
                row_header.Add(pdf_documento.CrearDatosCelda(GastosEspeciales.ToString("#,0.00", cultura)));
                if (tieneIva)
                {
                    row_header.Add(pdf_documento.CrearDatosCelda(iva.ToString("#,0.00", cultura)));
                }
                row_header.Add(pdf_documento.CrearDatosCelda(TotalFactura.ToString("#,0.00", cultura)));

                pdf_documento.CrearCeldasSinBorde(tabla, row_header);
            }

            // Closes the single invoice table that all rows were added to.
            pdf_documento.CerrarTabla(tabla, 1);

            // The totals table decides its IVA column from subtotalIva > 0, not from tieneIva. Its
            // first column is 50 wide with IVA (10+40) and 55 without (10+45), so the total label
            // spans the number and user columns and the sums fall under their amount columns.
            if (subtotalIva > 0)
            {
                tabla = pdf_documento.CrearTabla(5);
                widths = new float[] { 50, 12.5f, 12.5f, 12.5f, 12.5f };
            }
            else
            {
                tabla = pdf_documento.CrearTabla(4);
                widths = new float[] { 55, 15, 15, 15 };
            }

            pdf_documento.setAnchoDeColumnasTabla(tabla, widths);

            // Totales
            row_header = new ArrayList();
            row_header.Add(pdf_documento.CrearDatosCelda(CabTotal));           
            row_header.Add(pdf_documento.CrearDatosCelda(subtotalConsumo.ToString("#,0.00", cultura)));
            row_header.Add(pdf_documento.CrearDatosCelda(subtotalGasto.ToString("#,0.00", cultura)));
            if(subtotalIva > 0)
            {
                row_header.Add(pdf_documento.CrearDatosCelda(subtotalIva.ToString("#,0.00", cultura)));
            }
            row_header.Add(pdf_documento.CrearDatosCelda(subtotalFactura.ToString("#,0.00", cultura)));

            // The totals row gets a top border to separate it from the invoice lines.
            pdf_documento.CeldasBordeArriba(tabla, row_header);

            pdf_documento.CerrarTabla(tabla);
            
        }

        /// <summary>
        /// Rows arrive sorted by user name. A new block starts each time the user id differs from
        /// the previous row's. Each block is a grey name bar, a five-column detail table, a
        /// subtotal row and a blank spacer row. A final table holds the grand total of all blocks.
        /// </summary>
        private void RellenarPdfGastosEspecialesUsosConUsuarios()
        {
            int tabla = 0;
            // 0 means no detail table is open. The close-previous-block step and the final close
            // are skipped while it stays 0.
            int tabla2 = 0;

            double subtotalGasto = 0;

            // 0 means no user has been seen yet, so the first row always opens a block.
            int idusuario = 0;
            double granTotal = 0;
            Hashtable row;
            ArrayList rowM;
            ArrayList titulo = new ArrayList();
            titulo.Add("izquierda");/** CANTIDAD **/
            titulo.Add("izquierda");/** PRECIO **/
            titulo.Add("derecha");/** PRECIO **/
            titulo.Add("derecha");/** TARIFA **/
            titulo.Add("derecha");/** TOTAL **/


            float[] widths;

            for (int i = 0; i < rsQuery.Count; i++)
            {

                row = (Hashtable)rsQuery[i];
                // The key is read in lower case as iduser.
                int iduser = int.Parse(row["iduser"].ToString());
               
                // A changed id closes the previous block and opens a new one. For ids 7, 7, 9 the
                // first row opens block 7, the second only adds a line, the third closes 7 and
                // opens 9, and the code after the loop closes 9.
                if (idusuario != iduser)
                {
                    idusuario = iduser;
                    if (tabla2 != 0)
                    {
                        rowM = new ArrayList();
                        rowM.Add(pdf_documento.CrearDatosCelda(CabTotalUsuario, ""));
                        rowM.Add(pdf_documento.CrearDatosCelda(""));
                        rowM.Add(pdf_documento.CrearDatosCelda(""));
                        rowM.Add(pdf_documento.CrearDatosCelda(""));
                        rowM.Add(pdf_documento.CrearDatosCelda(subtotalGasto.ToString("#,0.00", cultura)));
                        // The subtotal row has a top border only, with the label in the first
                        // column and the amount in the last.
                        pdf_documento.UnicasCeldasBordesArriba(tabla2, rowM);

                        
                        // A row of blank cells before closing leaves a gap between one user's
                        // block and the next user's name bar.
                        rowM = new ArrayList();
                        rowM.Add(pdf_documento.CrearDatosCelda(" "));
                        rowM.Add(pdf_documento.CrearDatosCelda(" "));
                        rowM.Add(pdf_documento.CrearDatosCelda(""));
                        rowM.Add(pdf_documento.CrearDatosCelda(" "));
                        rowM.Add(pdf_documento.CrearDatosCelda(" "));
                        pdf_documento.CrearCeldasSinBorde(tabla2, rowM);

                        pdf_documento.CerrarTabla(tabla2, 1);

                        // Reset only after the subtotal is printed, so the new user's rows start
                        // from zero while granTotal keeps running.
                        subtotalGasto = 0;
                    }                   
                  
                    // Surnames and first name are joined with spaces; the query renames the user's
                    // nombre to nombreuser so it does not clash with the expense nombre.
                    String NombreUsuario = row["apellido1"] + " " + row["apellido2"] + " " + row["nombreuser"];


                    // Two-column bar, 80/20, with the user's name in grey and an empty right cell.
                    tabla = pdf_documento.CrearTabla(2);

                    widths = new float[2] { 80, 20};
                    pdf_documento.setAnchoDeColumnasTabla(tabla, widths);

                    pdf_documento.SetColorCelda("gris");

                    rowM = new ArrayList();
                    rowM.Add(pdf_documento.CrearDatosCelda(NombreUsuario, ""));
                    rowM.Add(pdf_documento.CrearDatosCelda(""));
                    pdf_documento.CrearCeldasSinBorde(tabla, rowM);

                    pdf_documento.CerrarTabla(tabla);

                    // Detail widths 45+10+15+15+15 = 100, with columns for expense name, use type,
                    // area or equivalent units, price per hectare and amount.
                    tabla2 = pdf_documento.CrearTabla(5);

                    widths = new float[]{45,10,15, 15, 15};
                    pdf_documento.setAnchoDeColumnasTabla(tabla2, widths);
                    pdf_documento.SetAlignTabla(tabla2, titulo);

                    pdf_documento.SetColorCelda("blanco");

                    rowM = new ArrayList();
                    rowM.Add(pdf_documento.CrearDatosCelda(CabNombreGasto, ""));
                    rowM.Add(pdf_documento.CrearDatosCelda(CabTipoUso, ""));
                    rowM.Add(pdf_documento.CrearDatosCelda(CabSupUds, ""));
                    rowM.Add(pdf_documento.CrearDatosCelda(CabPrecio, ""));
                    rowM.Add(pdf_documento.CrearDatosCelda(CabTotal, ""));
                    pdf_documento.CrearCeldasBordesAbajo(tabla2, rowM);
                }

                // superficie is the summed area or equivalent hectares of the use, and totalgasto
                // is already rounded to two decimals by the query.
                double superficie = double.Parse(row["superficie"].ToString());
                double precio = double.Parse(row["precio_hectarea"].ToString());
                double gasto = double.Parse(row["totalgasto"].ToString());

                // The amount goes into both the user's subtotal and the report total. User A with
                // 10,00 and 5,50 and user B with 4,00 give subtotals 15,50 and 4,00 and a grand
                // total of 19,50.
                subtotalGasto += gasto;
                granTotal += gasto;

                rowM = new ArrayList();                
                rowM.Add(pdf_documento.CrearDatosCelda(row["nombre"].ToString()));
                rowM.Add(pdf_documento.CrearDatosCelda(row["tipo"].ToString()));
                // Area and price are shown with four decimals, the amount with two: 2.5 prints as
                // "2,5000".
                rowM.Add(pdf_documento.CrearDatosCelda(superficie.ToString("#,0.0000", cultura)));
                rowM.Add(pdf_documento.CrearDatosCelda(precio.ToString("#,0.0000", cultura)));
                rowM.Add(pdf_documento.CrearDatosCelda(gasto.ToString("#,0.00", cultura)));
                pdf_documento.CrearCeldasSinBorde(tabla2, rowM);
            }

            // The last block has no following user to trigger its close, so it is closed here.
            // With no rows at all tabla2 is still 0 and this is skipped.
            if (tabla2 != 0)
            {
                rowM = new ArrayList();
                rowM.Add(pdf_documento.CrearDatosCelda(CabTotalUsuario, ""));
                rowM.Add(pdf_documento.CrearDatosCelda(""));
                rowM.Add(pdf_documento.CrearDatosCelda(""));
                rowM.Add(pdf_documento.CrearDatosCelda(""));
                rowM.Add(pdf_documento.CrearDatosCelda(subtotalGasto.ToString("#,0.00", cultura)));
                pdf_documento.UnicasCeldasBordesArriba(tabla2, rowM);


                rowM = new ArrayList();
                rowM.Add(pdf_documento.CrearDatosCelda(" "));
                rowM.Add(pdf_documento.CrearDatosCelda(" "));
                rowM.Add(pdf_documento.CrearDatosCelda(" "));
                rowM.Add(pdf_documento.CrearDatosCelda(" "));
                rowM.Add(pdf_documento.CrearDatosCelda(" "));
                pdf_documento.CrearCeldasSinBorde(tabla2, rowM);

                pdf_documento.CerrarTabla(tabla2, 1);   
            }


            // The grand total is printed even when there were no rows, and then shows 0,00.
            tabla = pdf_documento.CrearTabla(4);

            widths = new float[] { 55, 15, 15, 15 };
            pdf_documento.setAnchoDeColumnasTabla(tabla, widths);
            pdf_documento.SetAlignTabla(tabla, titulo);

            pdf_documento.SetColorCelda("blanco");

            rowM = new ArrayList();            
            rowM.Add(pdf_documento.CrearDatosCelda(CabTotal, ""));
            rowM.Add(pdf_documento.CrearDatosCelda(""));
            rowM.Add(pdf_documento.CrearDatosCelda(""));
            rowM.Add(pdf_documento.CrearDatosCelda(granTotal.ToString("#,0.00", cultura), ""));
            pdf_documento.CrearCeldasSinBorde(tabla, rowM);

            pdf_documento.CerrarTabla(tabla);
        }

        /// <summary>
        /// Draws the billing header, then one table per section, each followed by its total row,
        /// and finally the grand total. All values come from fields and lists that
        /// recuperarDatosListado filled in its totals branch.
        /// </summary>
        private void RellenarPdfTotales()
        {
            int tabla = 0;

            ArrayList row_content;
            double total;
            int i;

            float[] widths;

            ArrayList titulo = new ArrayList();
            titulo.Add("izquierda");/** CONCEPTO **/
            titulo.Add("derecha");/** Consumo **/
            titulo.Add("derecha");/** PRECIO **/
            titulo.Add("derecha");/** TOTAL **/

            // Header table of billing name and three dates, using values already formatted as
            // strings by the query method.
            tabla = pdf_documento.CrearTabla(4);

            widths = new float[] { 55, 15, 15, 15 };
            pdf_documento.setAnchoDeColumnasTabla(tabla, widths);

            row_content = new ArrayList();
            row_content.Add(pdf_documento.CrearDatosCelda(CabNombreFacturacion, ""));
            row_content.Add(pdf_documento.CrearDatosCelda(CabFechaInicio, ""));
            row_content.Add(pdf_documento.CrearDatosCelda(CabFechaFin, ""));
            row_content.Add(pdf_documento.CrearDatosCelda(CabEmision, ""));
            pdf_documento.CrearCeldasSinBorde(tabla, row_content);

            pdf_documento.SetColorCelda("gris");

            row_content = new ArrayList();            
            row_content.Add(pdf_documento.CrearDatosCelda(NombreFacturacion));
            row_content.Add(pdf_documento.CrearDatosCelda(fechaInicio));
            row_content.Add(pdf_documento.CrearDatosCelda(fechaFin));
            row_content.Add(pdf_documento.CrearDatosCelda(fechaEmision));
            pdf_documento.CrearCeldasSinBorde(tabla, row_content);

            pdf_documento.CerrarTabla(tabla, 1);

            pdf_documento.SetColorCelda("blanco");

            // The column headings Concepto, Cantidad, Precio and Total appear once, above the
            // request section. Later sections reuse the same four columns and widths without
            // repeating them.
            tabla = pdf_documento.CrearTabla(4);

            widths = new float[] { 55, 15, 15, 15 };
            pdf_documento.setAnchoDeColumnasTabla(tabla, widths);
            pdf_documento.SetAlignTabla(tabla, titulo);

            row_content = new ArrayList();            
            row_content.Add(pdf_documento.CrearDatosCelda(CabConcepto, ""));
            row_content.Add(pdf_documento.CrearDatosCelda(CabCantidad, ""));
            row_content.Add(pdf_documento.CrearDatosCelda(CabPrecio, ""));
            row_content.Add(pdf_documento.CrearDatosCelda(CabTotal, ""));
            pdf_documento.CrearCeldasBordesAbajo(tabla, row_content);

            // Each section list holds at least one entry, because the query method adds a zero or
            // dash row when its query returns nothing.
            for (i = 0; i < peticiones.Count; i++)
            {
                objDatosListadoTotales objeto = (objDatosListadoTotales)peticiones[i];
                

                row_content = new ArrayList();                
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.texto));
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.consumo));
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.precio));
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.euros));
                pdf_documento.CrearCeldasSinBorde(tabla, row_content);
            }

            row_content = new ArrayList();            
            row_content.Add(pdf_documento.CrearDatosCelda(CabTotal));


            // The quantity is formatted with no decimals, so 300.6 prints as "301".
            row_content.Add(pdf_documento.CrearDatosCelda(ConsumoPeticiones.ToString("#,0", cultura)));
            row_content.Add(pdf_documento.CrearDatosCelda(""));
            row_content.Add(pdf_documento.CrearDatosCelda(TotalPeticiones.ToString("#,0.00", cultura)));
            pdf_documento.UnicasCeldasBordesArribaAbajo(tabla, row_content);


            pdf_documento.CerrarTabla(tabla);
  
            // Meter readings get their own table with the same widths and alignment, so the
            // columns line up with the request section above.
            tabla = pdf_documento.CrearTabla(4);

            widths = new float[] { 55, 15, 15, 15 };
            pdf_documento.setAnchoDeColumnasTabla(tabla, widths);
            pdf_documento.SetAlignTabla(tabla, titulo);

            for (i = 0; i < contadores.Count; i++)
            {
                objDatosListadoTotales objeto = (objDatosListadoTotales)contadores[i];
               
                row_content = new ArrayList();                
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.texto));
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.consumo));
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.precio));
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.euros));
                pdf_documento.CrearCeldasSinBorde(tabla, row_content);
            }

            row_content = new ArrayList();            
            row_content.Add(pdf_documento.CrearDatosCelda(CabTotal));


            row_content.Add(pdf_documento.CrearDatosCelda(ConsumoContadores.ToString("#,0", cultura)));
            row_content.Add(pdf_documento.CrearDatosCelda(""));
            row_content.Add(pdf_documento.CrearDatosCelda(TotalContadores.ToString("#,0.00", cultura)));
            pdf_documento.UnicasCeldasBordesArribaAbajo(tabla, row_content);

            //Total Consumo
            row_content = new ArrayList();            
            // This total row covers water as a whole. With requests at 300 units and 30,00 and
            // meters at 200 units and 24,00, it shows 500 and 54,00.
            row_content.Add(pdf_documento.CrearDatosCelda(CabTotal));


            row_content.Add(pdf_documento.CrearDatosCelda(Consumo.ToString("#,0", cultura)));
            row_content.Add(pdf_documento.CrearDatosCelda(""));
            row_content.Add(pdf_documento.CrearDatosCelda(TotalConsumo.ToString("#,0.00", cultura)));
            pdf_documento.CrearCeldasBordesAbajo(tabla, row_content);

            pdf_documento.CerrarTabla(tabla);

            // Per-use special charges: amounts only, since the query method sets consumo and
            // precio to "--".
            tabla = pdf_documento.CrearTabla(4);

            widths = new float[] { 55, 15, 15, 15 };
            pdf_documento.setAnchoDeColumnasTabla(tabla, widths);
            pdf_documento.SetAlignTabla(tabla, titulo);

            for (i = 0; i < gastosUsos.Count; i++)
            {
                objDatosListadoTotales objeto = (objDatosListadoTotales)gastosUsos[i];
                
                row_content = new ArrayList();                
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.texto));
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.consumo));
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.precio));
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.euros));
                pdf_documento.CrearCeldasSinBorde(tabla, row_content);
            }
            //Total Gastos Usos
            row_content = new ArrayList();            
            row_content.Add(pdf_documento.CrearDatosCelda(CabTotal));


            row_content.Add(pdf_documento.CrearDatosCelda(""));
            row_content.Add(pdf_documento.CrearDatosCelda(""));
            row_content.Add(pdf_documento.CrearDatosCelda(TotalGastosUsos.ToString("#,0.00", cultura)));
            pdf_documento.UnicasCeldasBordesArribaAbajo(tabla, row_content);

            pdf_documento.CerrarTabla(tabla);

            // Per-user special charges, built the same way as the per-use section.
            tabla = pdf_documento.CrearTabla(4);

            widths = new float[] { 55, 15, 15, 15 };
            pdf_documento.setAnchoDeColumnasTabla(tabla, widths);
            pdf_documento.SetAlignTabla(tabla, titulo);

            for (i = 0; i < gastosUsuarios.Count; i++)
            {
                objDatosListadoTotales objeto = (objDatosListadoTotales)gastosUsuarios[i];
                
                row_content = new ArrayList();                
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.texto));
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.consumo));
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.precio));
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.euros));
                pdf_documento.CrearCeldasSinBorde(tabla, row_content);
            }
            //Total Gastos Usuarios
            row_content = new ArrayList();            
            row_content.Add(pdf_documento.CrearDatosCelda(CabTotal));


            row_content.Add(pdf_documento.CrearDatosCelda(""));
            row_content.Add(pdf_documento.CrearDatosCelda(""));
            row_content.Add(pdf_documento.CrearDatosCelda(TotalGastosUsuarios.ToString("#,0.00", cultura)));
            pdf_documento.UnicasCeldasBordesArribaAbajo(tabla, row_content);

            pdf_documento.CerrarTabla(tabla);

            // Consumption-proportional charges. Here consumo and precio are filled, and precio
            // carries the price type after the number.
            tabla = pdf_documento.CrearTabla(4);

            widths = new float[] { 55, 15, 15, 15 };
            pdf_documento.setAnchoDeColumnasTabla(tabla, widths);
            pdf_documento.SetAlignTabla(tabla, titulo);

            for (i = 0; i < gastosConsumo.Count; i++)
            {
                objDatosListadoTotales objeto = (objDatosListadoTotales)gastosConsumo[i];
                
                row_content = new ArrayList();                
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.texto));
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.consumo));
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.precio));
                row_content.Add(pdf_documento.CrearDatosCelda(objeto.euros));
                pdf_documento.CrearCeldasSinBorde(tabla, row_content);
            }
            //Total Gastos Consumo
            row_content = new ArrayList();            
            row_content.Add(pdf_documento.CrearDatosCelda(CabTotal));


            // The quantity total here uses two decimals, while the per-line quantities of this
            // section use none.
            row_content.Add(pdf_documento.CrearDatosCelda(TotalConsumoGastos.ToString("#,0.00", cultura)));
            row_content.Add(pdf_documento.CrearDatosCelda(""));
            row_content.Add(pdf_documento.CrearDatosCelda(TotalGastosConsumo.ToString("#,0.00", cultura)));
            pdf_documento.UnicasCeldasBordesArribaAbajo(tabla, row_content);

            pdf_documento.CerrarTabla(tabla);

            tabla = pdf_documento.CrearTabla(4);

            widths = new float[] { 55, 15, 15, 15 };
            pdf_documento.setAnchoDeColumnasTabla(tabla, widths);
            pdf_documento.SetAlignTabla(tabla, titulo);

            // The grand total adds water and the three charge kinds: 54,00 + 50,00 + 20,00 + 10,00
            // gives 134,00.
            total = TotalConsumo + TotalGastosUsos + TotalGastosUsuarios + TotalGastosConsumo;

            row_content = new ArrayList();            
            row_content.Add(pdf_documento.CrearDatosCelda(CabTotal));


            row_content.Add(pdf_documento.CrearDatosCelda(""));
            row_content.Add(pdf_documento.CrearDatosCelda(""));
            row_content.Add(pdf_documento.CrearDatosCelda(total.ToString("#,0.00", cultura)));
            pdf_documento.CrearCeldasBordesAbajo(tabla, row_content);

            pdf_documento.CerrarTabla(tabla);
        }

        /// <summary>
        /// Groups rows by the special charge's id (the "id" column is gasto_especial_usuario.id),
        /// printing the charge's name as a grey bar above a table of user, concept, quantity, price
        /// and amount. Every new charge after the first starts on a new page.
        /// </summary>
        private void RellenarPdfGastosEspecialesUsuarios()
        {

            int tabla = 0;
            int tabla2 = 0;

            double subtotalGasto = 0;
            double granTotal = 0;

            int idusuario = 0;
            Hashtable row;
            ArrayList rowM;

            float[] widths;

            ArrayList titulo = new ArrayList();
            titulo.Add("izquierda");/** CANTIDAD **/
            titulo.Add("izquierda");/** PRECIO **/
            titulo.Add("derecha");/** PRECIO **/
            titulo.Add("derecha");/** TARIFA **/
            titulo.Add("derecha");/** TOTAL **/
            
            for (int i = 0; i < rsQuery.Count; i++)
            {
                row = (Hashtable)rsQuery[i];
                // Despite the variable's name, this is the charge id, so a block covers one
                // special charge for all its users.
                int iduser = int.Parse(row["id"].ToString());
               
                if (idusuario != iduser)
                {
                    idusuario = iduser;

                    // A non-zero tabla2 means a previous charge's table is open and must get its
                    // subtotal and spacer before the new bar.
                    if (tabla2 != 0)
                    {                     
                        //Saco subtotales
                        rowM = new ArrayList();
                        rowM.Add(pdf_documento.CrearDatosCelda(CabTotalGasto, ""));
                        rowM.Add(pdf_documento.CrearDatosCelda(""));
                        rowM.Add(pdf_documento.CrearDatosCelda(""));
                        rowM.Add(pdf_documento.CrearDatosCelda(""));
                        rowM.Add(pdf_documento.CrearDatosCelda(subtotalGasto.ToString("#,0.00", cultura)));
                        pdf_documento.UnicasCeldasBordesArriba(tabla2, rowM);


                        rowM = new ArrayList();
                        rowM.Add(pdf_documento.CrearDatosCelda(" "));
                        rowM.Add(pdf_documento.CrearDatosCelda(" "));
                        rowM.Add(pdf_documento.CrearDatosCelda(" "));
                        rowM.Add(pdf_documento.CrearDatosCelda(" "));
                        rowM.Add(pdf_documento.CrearDatosCelda(""));
                        pdf_documento.CrearCeldasSinBorde(tabla2, rowM);

                        pdf_documento.CerrarTabla(tabla2, 1);
                        // The page break comes after closing the previous table, so each following
                        // charge's name bar starts at the top of a page.
                        pdf_documento.NuevaPagina();

                        subtotalGasto = 0;
                    }

                    // row["nombre"] is the charge's name here, since the user's first name comes
                    // back as nombreuser.
                    String nombreFacturacion = row["nombre"].ToString();
                    tabla = pdf_documento.CrearTabla(2);

                    widths = new float[2] { 80, 20 };
                    pdf_documento.setAnchoDeColumnasTabla(tabla, widths);

                    pdf_documento.SetColorCelda("gris");

                    rowM = new ArrayList();
                    rowM.Add(pdf_documento.CrearDatosCelda(nombreFacturacion, ""));
                    rowM.Add(pdf_documento.CrearDatosCelda(""));
                    pdf_documento.CrearCeldasSinBorde(tabla, rowM);

                    pdf_documento.CerrarTabla(tabla);

                    tabla2 = pdf_documento.CrearTabla(5);

                    // Widths 40+25+10+15+10 = 100: user and concept take most of the row.
                    widths = new float[] { 40, 25, 10, 15, 10 };
                    pdf_documento.setAnchoDeColumnasTabla(tabla2, widths);
                    pdf_documento.SetAlignTabla(tabla2, titulo);

                    pdf_documento.SetColorCelda("blanco");

                    rowM = new ArrayList();
                    rowM.Add(pdf_documento.CrearDatosCelda(CabUsuario, ""));
                    rowM.Add(pdf_documento.CrearDatosCelda(CabConcepto, ""));
                    rowM.Add(pdf_documento.CrearDatosCelda(CabCantidad, ""));
                    rowM.Add(pdf_documento.CrearDatosCelda(CabPrecio, ""));
                    rowM.Add(pdf_documento.CrearDatosCelda(CabTotal, ""));
                    pdf_documento.CrearCeldasBordesAbajo(tabla2, rowM);
                }

                // Each row is a single application, not a sum, so the printed amount is the stored
                // total of that application.
                double cantidad = double.Parse(row["cantidad"].ToString());
                double precio = double.Parse(row["precio"].ToString());
                double gasto = double.Parse(row["total"].ToString());

                subtotalGasto += gasto;
                granTotal += gasto;

                // Built with ToString on each part, so every one of the three columns must be
                // present in the row or the call throws.
                String usuario = row["apellido1"].ToString() + " " + row["apellido2"].ToString() + " " + row["nombreuser"].ToString();

                rowM = new ArrayList();
                rowM.Add(pdf_documento.CrearDatosCelda(usuario));
                rowM.Add(pdf_documento.CrearDatosCelda(row["concepto"].ToString()));
                rowM.Add(pdf_documento.CrearDatosCelda(cantidad.ToString("#,0.0000", cultura)));
                // The unit price keeps five decimals, so 0.123456 prints as "0,12346".
                rowM.Add(pdf_documento.CrearDatosCelda(precio.ToString("#,0.00000", cultura)));
                rowM.Add(pdf_documento.CrearDatosCelda(gasto.ToString("#,0.00", cultura)));
                pdf_documento.CrearCeldasSinBorde(tabla2, rowM);
            }

            // Closes the last charge's table, which no later id change closed. No page break
            // follows it, so the grand total stays on the same page.
            if (tabla2 != 0)
            {
                //Saco subtotales
                rowM = new ArrayList();
                rowM.Add(pdf_documento.CrearDatosCelda(CabTotalGasto, ""));
                rowM.Add(pdf_documento.CrearDatosCelda(""));
                rowM.Add(pdf_documento.CrearDatosCelda(""));
                rowM.Add(pdf_documento.CrearDatosCelda(""));
                rowM.Add(pdf_documento.CrearDatosCelda(subtotalGasto.ToString("#,0.00", cultura)));
                pdf_documento.UnicasCeldasBordesArriba(tabla2, rowM);


                rowM = new ArrayList();
                rowM.Add(pdf_documento.CrearDatosCelda(" "));
                rowM.Add(pdf_documento.CrearDatosCelda(" "));
                rowM.Add(pdf_documento.CrearDatosCelda(" "));
                rowM.Add(pdf_documento.CrearDatosCelda(" "));
                rowM.Add(pdf_documento.CrearDatosCelda(" "));
                pdf_documento.CrearCeldasSinBorde(tabla2, rowM);

                pdf_documento.CerrarTabla(tabla2, 1);
            }

            // The grand-total table has four columns; its total sits in the last one.
            tabla = pdf_documento.CrearTabla(4);

            widths = new float[] { 65, 15, 15, 10 };
            pdf_documento.setAnchoDeColumnasTabla(tabla, widths);
            pdf_documento.SetAlignTabla(tabla, titulo);

            pdf_documento.SetColorCelda("blanco");

            rowM = new ArrayList();
            rowM.Add(pdf_documento.CrearDatosCelda(CabTotal, ""));
            rowM.Add(pdf_documento.CrearDatosCelda(""));
            rowM.Add(pdf_documento.CrearDatosCelda(""));
            rowM.Add(pdf_documento.CrearDatosCelda(granTotal.ToString("#,0.00", cultura), ""));
            pdf_documento.CrearCeldasSinBorde(tabla, rowM);

            pdf_documento.CerrarTabla(tabla);
        }

        /// <summary>
        /// Same block layout and paging as the per-user charges, but the quantity is the applied
        /// consumption and the price shows its bracket's price type after the number.
        /// </summary>
        private void RellenarPdfGastosEspecialesConsumo()
        {
            int tabla = 0;
            int tabla2 = 0;

            double subtotalGasto = 0;
            double granTotal = 0;

            int idusuario = 0;
            Hashtable row;
            ArrayList rowM;

            float[] widths;

            ArrayList titulo = new ArrayList();
            titulo.Add("izquierda");/** CANTIDAD **/
            titulo.Add("izquierda");/** PRECIO **/
            titulo.Add("derecha");/** PRECIO **/
            titulo.Add("derecha");/** TARIFA **/
            titulo.Add("derecha");/** TOTAL **/

            for (int i = 0; i < rsQuery.Count; i++)
            {
                row = (Hashtable)rsQuery[i];
                // Groups by gasto_especial_consumo.id; rows are sorted by charge name and then by
                // user.
                int iduser = int.Parse(row["id"].ToString());
               
                if (idusuario != iduser)
                {
                    idusuario = iduser;

                    if (tabla2 != 0)
                    {
                        //Saco subtotales
                        rowM = new ArrayList();
                        rowM.Add(pdf_documento.CrearDatosCelda(CabTotalGasto, ""));
                        rowM.Add(pdf_documento.CrearDatosCelda(""));
                        rowM.Add(pdf_documento.CrearDatosCelda(""));
                        rowM.Add(pdf_documento.CrearDatosCelda(""));
                        rowM.Add(pdf_documento.CrearDatosCelda(subtotalGasto.ToString("#,0.00", cultura)));
                        pdf_documento.UnicasCeldasBordesArriba(tabla2, rowM);


                        rowM = new ArrayList();
                        rowM.Add(pdf_documento.CrearDatosCelda(" "));
                        rowM.Add(pdf_documento.CrearDatosCelda(" "));
                        rowM.Add(pdf_documento.CrearDatosCelda(" "));
                        rowM.Add(pdf_documento.CrearDatosCelda(" "));
                        rowM.Add(pdf_documento.CrearDatosCelda(" "));
                        pdf_documento.CrearCeldasSinBorde(tabla2, rowM);

                        pdf_documento.CerrarTabla(tabla2, 1);
                        pdf_documento.NuevaPagina();

                        subtotalGasto = 0;
                    }

                    String nombreFacturacion = row["nombre"].ToString();
                    tabla = pdf_documento.CrearTabla(2);

                    widths = new float[2] { 80, 20 };
                    pdf_documento.setAnchoDeColumnasTabla(tabla, widths);

                    pdf_documento.SetColorCelda("gris");

                    rowM = new ArrayList();
                    rowM.Add(pdf_documento.CrearDatosCelda(nombreFacturacion, ""));
                    rowM.Add(pdf_documento.CrearDatosCelda(""));
                    pdf_documento.CrearCeldasSinBorde(tabla, rowM);

                    pdf_documento.CerrarTabla(tabla);

                    tabla2 = pdf_documento.CrearTabla(5);

                    widths = new float[] { 40, 25, 10, 15, 10 };
                    pdf_documento.setAnchoDeColumnasTabla(tabla2, widths);
                    pdf_documento.SetAlignTabla(tabla2, titulo);

                    pdf_documento.SetColorCelda("blanco");

                    rowM = new ArrayList();
                    rowM.Add(pdf_documento.CrearDatosCelda(CabUsuario, ""));
                    rowM.Add(pdf_documento.CrearDatosCelda(CabConcepto, ""));
                    rowM.Add(pdf_documento.CrearDatosCelda(CabCantidad, ""));
                    rowM.Add(pdf_documento.CrearDatosCelda(CabPrecio, ""));
                    rowM.Add(pdf_documento.CrearDatosCelda(CabTotal, ""));
                    pdf_documento.CrearCeldasBordesAbajo(tabla2, rowM);
                }

                // cantidad comes from the consumption recorded on the application, not from a
                // quantity column.
                double cantidad = double.Parse(row["consumo"].ToString());
                double precio = double.Parse(row["precio"].ToString());
                double gasto = double.Parse(row["total"].ToString());

                subtotalGasto += gasto;
                granTotal += gasto;

                String usuario = row["apellido1"].ToString() + " " + row["apellido2"].ToString() + " " + row["nombreuser"].ToString();

                rowM = new ArrayList();
                rowM.Add(pdf_documento.CrearDatosCelda(usuario));
                rowM.Add(pdf_documento.CrearDatosCelda(row["concepto"].ToString()));
                rowM.Add(pdf_documento.CrearDatosCelda(cantidad.ToString("#,0.0000", cultura)));
                // The price type is appended as text, for example "0,05000" followed by a space
                // and the type string.
                rowM.Add(pdf_documento.CrearDatosCelda(precio.ToString("#,0.00000", cultura) + " " + row["tipo_precio"].ToString()));
                rowM.Add(pdf_documento.CrearDatosCelda(gasto.ToString("#,0.00", cultura)));
                pdf_documento.CrearCeldasSinBorde(tabla2, rowM);
            }

            if (tabla2 != 0)
            {
                //Saco subtotales
                rowM = new ArrayList();
                rowM.Add(pdf_documento.CrearDatosCelda(CabTotalGasto, ""));
                rowM.Add(pdf_documento.CrearDatosCelda(""));
                rowM.Add(pdf_documento.CrearDatosCelda(""));
                rowM.Add(pdf_documento.CrearDatosCelda(""));
                rowM.Add(pdf_documento.CrearDatosCelda(subtotalGasto.ToString("#,0.00", cultura)));
                pdf_documento.UnicasCeldasBordesArriba(tabla2, rowM);


                rowM = new ArrayList();
                rowM.Add(pdf_documento.CrearDatosCelda(" "));
                rowM.Add(pdf_documento.CrearDatosCelda(" "));
                rowM.Add(pdf_documento.CrearDatosCelda(" "));
                rowM.Add(pdf_documento.CrearDatosCelda(" "));
                rowM.Add(pdf_documento.CrearDatosCelda(" "));
                pdf_documento.CrearCeldasSinBorde(tabla2, rowM);

                pdf_documento.CerrarTabla(tabla2, 1);
            }

            tabla = pdf_documento.CrearTabla(4);

            widths = new float[] { 50, 15, 15, 10 };
            pdf_documento.setAnchoDeColumnasTabla(tabla, widths);
            pdf_documento.SetAlignTabla(tabla, titulo);

            pdf_documento.SetColorCelda("blanco");

            rowM = new ArrayList();
            rowM.Add(pdf_documento.CrearDatosCelda(CabTotal, ""));
            rowM.Add(pdf_documento.CrearDatosCelda(""));
            rowM.Add(pdf_documento.CrearDatosCelda(""));
            rowM.Add(pdf_documento.CrearDatosCelda(granTotal.ToString("#,0.00", cultura), ""));
            pdf_documento.CrearCeldasSinBorde(tabla, rowM);

            pdf_documento.CerrarTabla(tabla);
        }

        /// <summary>
        /// Loads data for either the invoice list or the totals summary. Only the exact string
        /// "facturas" selects the invoice query; any other value, such as "totales", runs the
        /// totals branch.
        /// </summary>
        private void recuperarDatosListado(int idFacturacion, String tipo)
        {
            String select = "";
            String from = "";
            String where = "";
            String orderby = "";
            String groupby = "";
            if (tipo.Equals("facturas"))
            {
                // The billing's nombre is renamed nombrefacturacion, so row["nombre"] in the
                // results refers to the user's first name.
                select = "facturacion.id,facturacion.nombre as nombrefacturacion,factura.total_factura,factura.numero,factura.importe_gasto, factura.importe_consumo, usuario.apellido1,usuario.apellido2, usuario.nombre, usuario.nif";
                select += ",facturacion.fecha_emision, facturacion.fecha_inicio,facturacion.fecha_fin, factura.iva, factura.porcentaje, facturacion.coniva";
                from = "facturacion, factura, usuario";
                where = "facturacion.id = factura.id_facturacion AND factura.id_usuario = usuario.id AND facturacion.id = " + idFacturacion.ToString();
                // Invoices are listed in order of their number.
                orderby = "factura.numero";

                database.SetSelect(select);
                database.SetFrom(from);
                database.SetWhere(where);
                database.SetOrderBy(orderby);
                rsQuery = database.EjecutaSelect();
            }
            else
            {
                // First fetches the billing's name and dates for the totals header. rsQuery is
                // then reused for the section queries.
                select = "facturacion.id,facturacion.nombre,facturacion.fecha_emision, facturacion.fecha_inicio,facturacion.fecha_fin";
                from = "facturacion";
                where = "facturacion.id = " + idFacturacion.ToString();

                database.SetSelect(select);
                database.SetFrom(from);
                database.SetWhere(where);
                rsQuery = database.EjecutaSelect();

                // With no matching billing the header fields keep whatever they held before, which
                // is null on a fresh instance.
                if (rsQuery.Count > 0)
                {
                    Hashtable row = (Hashtable)rsQuery[0];

                    NombreFacturacion = row["nombre"].ToString();
                    fechaInicio = DateTime.Parse(row["fecha_inicio"].ToString()).ToShortDateString();
                    fechaFin = DateTime.Parse(row["fecha_fin"].ToString()).ToShortDateString(); ;
                    fechaEmision = DateTime.Parse(row["fecha_emision"].ToString()).ToShortDateString();
                }

                // The inner query sums, per invoice, the total consumption of each use type priced
                // at its water type's price. The outer query adds those per-invoice sums across
                // the billing. A type matched by two different prices gives one outer row for each
                // price.
                select = "WITH concesionesfacturas as (";
                select += " SELECT facturacion.id as idfacturacion, factura.id as idfactura, uso.tipo, sum(rel_concesion_uso.consumo_total) as sumatotalconsumo, precio_agua.precio, precio_agua.tipo_uso";
                select += " FROM facturacion,factura,concesion,rel_concesion_uso,uso,rel_hidrante_parcela,punto_hidrante,secundario_toma,secundario_linea,linea_hidraulica,unidad_gestion,tipo_agua,precio_agua,rel_concesion_factura";
                select += " WHERE facturacion.id = factura.id_facturacion AND";
                select += " factura.id = rel_concesion_factura.id_factura AND";
                select += " concesion.id = rel_concesion_uso.id_concesion AND";
                select += " rel_concesion_uso.id_uso = uso.id AND";
                select += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
                select += " punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante AND";
                select += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
                select += " secundario_linea.id = secundario_toma.id_secundario_linea AND";
                select += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND";
                select += " unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
                select += " unidad_gestion.id_tipo_agua = tipo_agua.id AND";
                select += " precio_agua.id_tipo_agua = tipo_agua.id AND";
                select += " rel_concesion_factura.id = rel_concesion_uso.id_factura";
                select += " AND facturacion.id = " + idFacturacion.ToString();
                // Links a use to its price only where the use type equals the price's tipo_uso, in
                // addition to matching the water type through the hydraulic chain.
                select += " AND uso.tipo = precio_agua.tipo_uso";
                select += " GROUP BY facturacion.id, factura.id, uso.tipo, precio_agua.precio, precio_agua.tipo_uso)";
                select += " SELECT concesionesfacturas.idfacturacion, concesionesfacturas.tipo, sum(sumatotalconsumo) as sumatotalconsumofacturacionuso, concesionesfacturas.precio, concesionesfacturas.tipo_uso";
                select += " FROM concesionesfacturas GROUP BY concesionesfacturas.idfacturacion, concesionesfacturas.tipo, concesionesfacturas.precio, concesionesfacturas.tipo_uso";
                // Rows come out ordered by use type, so the report lists the request types
                // alphabetically.
                select += " ORDER BY concesionesfacturas.tipo";

                // This second argument lists the statement's result columns in the same order as
                // its SELECT list; keep the two in step when changing the query.
                orderby = "idfacturacion, tipo, sumatotalconsumofacturacionuso, precio, tipo_uso";
                rsQuery = database.EjecutaSelect(select, orderby);
                
                // Reset before summing, so the request and consumption totals hold only this
                // billing's figures.
                peticiones = new ArrayList();
                TotalConsumo = 0;
                TotalPeticiones = 0;
                Consumo = 0;
                ConsumoPeticiones = 0;
                if (rsQuery.Count > 0)
                {
                    
                    for (int i = 0; i < rsQuery.Count; i++)
                    {
                        Hashtable row = (Hashtable)rsQuery[i];

                        objDatosListadoTotales objeto = new objDatosListadoTotales();

                        objeto.texto = "Peticiones " + row["tipo"].ToString();
                        double consulta2 = double.Parse(row["sumatotalconsumofacturacionuso"].ToString());
                        double precio2 = double.Parse(row["precio"].ToString());
                        // The amount is computed here as quantity times price rather than by the
                        // database: 300 units at 0,10000 give 30,00.
                        double euros2 = consulta2 * precio2;

                        objeto.consumo = consulta2.ToString("#,0", cultura);
                        objeto.precio = precio2.ToString("#,0.00000", cultura);
                        objeto.euros = euros2.ToString("#,0.00", cultura);
                        TotalPeticiones += euros2;
                        // Requests feed both their own totals and the combined water totals that
                        // the meter section adds to next.
                        TotalConsumo += euros2;
                        ConsumoPeticiones += consulta2;
                        Consumo += consulta2;

                        peticiones.Add(objeto);
                    }

                }
                else
                {
                    // With no request rows, one zero line is still added, so the section prints a
                    // line instead of an empty table.
                    objDatosListadoTotales objeto = new objDatosListadoTotales();
                    objeto.texto = "Peticiones ";
                    objeto.consumo = "0";
                    objeto.precio = "0,00000";
                    objeto.euros = "0,00";

                    peticiones.Add(objeto);
                }
                //-------------------------------------------------------------------------------------------
                select = "WITH contadorfacturas as (";
                // Meter consumption already carries its use type and price in
                // rel_consumo_contador_factura, so it needs no join to the price tables. The inner
                // query sums per invoice, and the outer query sums per use type and price across
                // the billing.
                select += " SELECT facturacion.id as idfacturacion, factura.id as idfactura, rel_consumo_contador_factura.tipo_uso,";
                select += "  sum(rel_consumo_contador_factura.consumo) as sumatotalconsumo, rel_consumo_contador_factura.precio_agua";
                select += " FROM facturacion,factura, rel_consumo_contador_factura";
                select += " WHERE facturacion.id = factura.id_facturacion AND";
                select += " factura.id = rel_consumo_contador_factura.id_factura";
                select += " AND facturacion.id = " + idFacturacion.ToString();
                select += " GROUP BY facturacion.id, factura.id, rel_consumo_contador_factura.tipo_uso, rel_consumo_contador_factura.precio_agua)";
                select += " SELECT contadorfacturas.idfacturacion, contadorfacturas.tipo_uso, sum(sumatotalconsumo) as sumatotalconsumofacturacionuso, contadorfacturas.precio_agua";
                select += " FROM contadorfacturas GROUP BY contadorfacturas.idfacturacion, contadorfacturas.tipo_uso, contadorfacturas.precio_agua";

                // Only the meter totals are reset here; TotalConsumo and Consumo continue from the
                // request section so they cover both.
                contadores = new ArrayList();
                ConsumoContadores = 0;
                TotalContadores = 0;
                orderby = "idfacturacion, tipo_uso, sumatotalconsumofacturacionuso, precio_agua";
                rsQuery = database.EjecutaSelect(select, orderby);
                if (rsQuery.Count > 0)
                {
                    for (int i = 0; i < rsQuery.Count; i++)
                    {
                        Hashtable row = (Hashtable)rsQuery[i];

                        objDatosListadoTotales objeto = new objDatosListadoTotales();

                        objeto.texto = "Contadores " + row["tipo_uso"].ToString();
                        double consulta2 = double.Parse(row["sumatotalconsumofacturacionuso"].ToString());
                        double precio2 = double.Parse(row["precio_agua"].ToString());
                        // Computed the same way as requests: 200 units at 0,12000 give 24,00.
                        double euros2 = consulta2 * precio2;

                        objeto.consumo = consulta2.ToString("#,0", cultura);
                        objeto.precio = precio2.ToString("#,0.00000", cultura);
                        objeto.euros = euros2.ToString("#,0.00", cultura);
                        TotalContadores += euros2;
                        TotalConsumo += euros2;
                        ConsumoContadores += consulta2;                        
                        Consumo += consulta2;
                        contadores.Add(objeto);
                    }
                }
                else
                {
                    // Placeholder line when the billing has no meter consumption.
                    objDatosListadoTotales objeto = new objDatosListadoTotales();
                    objeto.texto = "Contadores ";
                    objeto.consumo = "0";
                    objeto.euros = "0,00";
                    objeto.precio = "0.00";
                    contadores.Add(objeto);
                }

                //------------------------------------------------------------------            
                select = "WITH gastosespeciales as (";
                // Each invoice's applications of a charge are summed and rounded to two decimals
                // before the invoices are added together. Three applications of 0.333 on one
                // invoice give 1.00, and two such invoices give 2.00.
                select += " SELECT facturacion.id as idfacturacion, gasto_especial.nombre as nombre, factura.id as idfactura, round(sum(gasto_aplicacion.total_gasto),2) as sumtotalgastoporfactura";
                select += " FROM facturacion, factura, gasto_especial, gasto_aplicacion";
                select += " WHERE facturacion.id = gasto_especial.id_facturacion AND gasto_especial.id = gasto_aplicacion.id_gasto_especial AND gasto_aplicacion.id_factura = factura.id AND ";
                select += " facturacion.id = " + idFacturacion.ToString();
                select += " GROUP BY facturacion.id, factura.id, gasto_especial.nombre)";
                select += " SELECT gastosespeciales.idfacturacion, gastosespeciales.nombre, sum(sumtotalgastoporfactura) as sum_gasto_aplicacion_total_gasto";
                select += " FROM gastosespeciales GROUP BY gastosespeciales.idfacturacion,gastosespeciales.nombre";

                // The charge amount comes straight from the query; consumo and precio do not apply
                // to these charges and are printed as "--".
                gastosUsos = new ArrayList();
                TotalGastosUsos = 0;
                // The column list again matches the outer SELECT: idfacturacion, nombre and the
                // summed total.
                rsQuery = database.EjecutaSelect(select, "idfacturacion,nombre,sum_gasto_aplicacion_total_gasto");
                if (rsQuery.Count > 0)
                {
                    for (int i = 0; i < rsQuery.Count; i++)
                    {
                        Hashtable row = (Hashtable)rsQuery[i];

                        objDatosListadoTotales objeto = new objDatosListadoTotales();

                        objeto.texto = row["nombre"].ToString();
                        double euros2 = double.Parse(row["sum_gasto_aplicacion_total_gasto"].ToString());                        

                        objeto.consumo = "--";
                        objeto.precio = "--";
                        objeto.euros = euros2.ToString("#,0.00", cultura);
                        TotalGastosUsos += euros2;
                        
                        gastosUsos.Add(objeto);
                    }
                }
                else
                {
                    // Placeholder line shown when the billing has no per-use special charges; it
                    // uses "-" for the amount.
                    objDatosListadoTotales objeto = new objDatosListadoTotales();
                    objeto.texto = "Gastos Epeciales Usos ";
                    objeto.consumo = "-";
                    objeto.euros = "-";
                    objeto.precio = "0,00";
                    gastosUsos.Add(objeto);
                }
                //------------------------------------------------------------------------------
                select = "WITH gastosespecialesusuario as (";
                // Same per-invoice rounding and outer sum as the per-use charges, but over the
                // per-user charge tables and their total column.
                select += " SELECT facturacion.id as idfacturacion, gasto_especial_usuario.nombre as nombre, factura.id as idfactura, round(sum(gasto_aplicacion_usuario.total),2) as sumtotalgastoporfactura";
                select += " FROM facturacion, factura, gasto_especial_usuario, gasto_aplicacion_usuario";
                select += " WHERE facturacion.id = gasto_especial_usuario.id_facturacion AND gasto_especial_usuario.id = gasto_aplicacion_usuario.id_gasto_especial_usuario AND gasto_aplicacion_usuario.id_factura = factura.id";
                select += " AND facturacion.id = " + idFacturacion.ToString();
                select += " GROUP BY facturacion.id, factura.id, gasto_especial_usuario.nombre)";
                select += " SELECT gastosespecialesusuario.idfacturacion, gastosespecialesusuario.nombre, sum(sumtotalgastoporfactura) as sum_gasto_aplicacion_usuario_total";
                select += " FROM gastosespecialesusuario GROUP BY gastosespecialesusuario.idfacturacion,gastosespecialesusuario.nombre";


                // Reset before summing, so only this billing's per-user charges count.
                gastosUsuarios = new ArrayList();
                TotalGastosUsuarios = 0;
                rsQuery = database.EjecutaSelect(select, "idfacturacion,nombre,sum_gasto_aplicacion_usuario_total");
                if (rsQuery.Count > 0)
                {
                    for (int i = 0; i < rsQuery.Count; i++)
                    {
                        Hashtable row = (Hashtable)rsQuery[i];

                        objDatosListadoTotales objeto = new objDatosListadoTotales();

                        objeto.texto = row["nombre"].ToString();
                        double euros2 = double.Parse(row["sum_gasto_aplicacion_usuario_total"].ToString());

                        objeto.consumo = "--";
                        objeto.precio = "--";
                        objeto.euros = euros2.ToString("#,0.00", cultura);
                        TotalGastosUsuarios += euros2;

                        gastosUsuarios.Add(objeto);
                    }
                }
                else
                {
                    // Placeholder line when no per-user charges were applied in this billing.
                    objDatosListadoTotales objeto = new objDatosListadoTotales();
                    objeto.texto = "Gastos Epeciales Usuarios ";
                    objeto.consumo = "-";
                    objeto.euros = "-";
                    objeto.precio = "0,00";
                    gastosUsuarios.Add(objeto);
                }

                //------------------------------------------------------------------

                select = "facturacion.id,gasto_especial_consumo.nombre,sum(gasto_aplicacion_consumo.total),sum(gasto_aplicacion_consumo.consumo),tramo_consumo_derrama.precio,tramo_consumo_derrama.tipo_precio";
                from = "facturacion, gasto_especial_consumo, gasto_aplicacion_consumo, tramo_consumo_derrama";
                where = "facturacion.id = gasto_especial_consumo.id_facturacion AND ";
                where += "gasto_especial_consumo.id = tramo_consumo_derrama.id_gasto_especial_consumo AND ";
                where += "gasto_aplicacion_consumo.id_tramo_consumo_derrama = tramo_consumo_derrama.id AND ";
                where += "facturacion.id = " + idFacturacion.ToString();
                // Groups by charge name and by bracket price and price type, so a charge with
                // several brackets yields one line per bracket.
                groupby = "facturacion.id, gasto_especial_consumo.nombre, tramo_consumo_derrama.precio, tramo_consumo_derrama.tipo_precio";
                orderby = "gasto_especial_consumo.nombre";       

                gastosConsumo = new ArrayList();
                TotalGastosConsumo = 0;
                TotalConsumoGastos = 0;

                // Built with the query builder instead of full SQL text; the group-by and order-by
                // are set explicitly for this query.
                database.SetSelect(select);
                database.SetFrom(from);
                database.SetWhere(where);
                database.SetGroupBy(groupby);
                database.SetOrderBy(orderby);
                rsQuery = database.EjecutaSelect();
                if (rsQuery.Count > 0)
                {
                    for (int i = 0; i < rsQuery.Count; i++)
                    {
                        Hashtable row = (Hashtable)rsQuery[i];

                        objDatosListadoTotales objeto = new objDatosListadoTotales();

                        objeto.texto = row["nombre"].ToString();
                        // The two sum columns have no alias, and these keys are the names under
                        // which the rows return them. Renaming them in the SELECT means changing
                        // the keys here as well.
                        double consulta2 = double.Parse(row["sum_gasto_aplicacion_consumo_consumo"].ToString());
                        double precio = double.Parse(row["precio"].ToString());
                        double euros2 = double.Parse(row["sum_gasto_aplicacion_consumo_total"].ToString());

                        objeto.consumo = consulta2.ToString("#,0", cultura);
                        // The bracket price is shown with two decimals, followed by its price
                        // type.
                        objeto.precio = precio.ToString("#,0.00", cultura) + " " + row["tipo_precio"].ToString();
                        objeto.euros = euros2.ToString("#,0.00", cultura);
                        // The consumed quantity and the charged amount are summed separately for
                        // the section's total row.
                        TotalConsumoGastos += consulta2;
                        TotalGastosConsumo += euros2;
                        gastosConsumo.Add(objeto);
                    }
                }
                else
                {
                    // Placeholder line when the billing has no consumption-proportional charges.
                    objDatosListadoTotales objeto = new objDatosListadoTotales();
                    objeto.texto = "Gastos Epeciales Proporcionales Consumo ";
                    objeto.consumo = "-";
                    objeto.euros = "-";
                    objeto.precio = "0,00";
                    gastosConsumo.Add(objeto);
                }

            }
        }

        /// <summary>
        /// Combines five queries, one for each kind of use: agricultural and precario by surface
        /// area, livestock, urban and industrial by equivalent hectares. Each is grouped by charge,
        /// user and use type, so a row holds one user's total for one charge and use type.
        /// </summary>
        private void recuperarDatosGastosEspecialesUsosConUsuarios(int idFacturacion)
        {
            // usuario.nombre becomes nombreuser and usuario.id becomes idUser, so they do not
            // clash with the charge's id and nombre in the row's Hashtable.
            String select = "SELECT gasto_especial.id, gasto_especial.nombre, usuario.id as idUser, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser,";
            select += " gasto_especial.precio_hectarea, uso.tipo, round(sum(gasto_aplicacion.total_gasto),2) as totalgasto, sum(uso_agricola.superficie) as superficie";
            select += " FROM facturacion, factura, gasto_especial, gasto_aplicacion, uso, uso_agricola, usuario";
            select += " WHERE facturacion.id = factura.id_facturacion AND factura.id = gasto_aplicacion.id_factura AND factura.id_usuario = usuario.id AND";
            select += " gasto_aplicacion.id_gasto_especial = gasto_especial.id AND gasto_aplicacion.id_uso = uso.id AND uso.id = uso_agricola.id_uso AND facturacion.id = " + idFacturacion.ToString();
            select += " GROUP BY gasto_especial.id,gasto_especial.nombre,usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre,uso.tipo,gasto_especial.precio_hectarea";
            // UNION (not UNION ALL) merges identical rows coming from different branches into one.
            select += " UNION";
            select += " SELECT gasto_especial.id, gasto_especial.nombre, usuario.id as idUser, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser,";
            select += " gasto_especial.precio_hectarea, uso.tipo, round(sum(gasto_aplicacion.total_gasto),2) as totalgasto, sum(uso_ganadero.hect_equiparadas) as superficie";
            select += " FROM facturacion, factura, gasto_especial, gasto_aplicacion, uso, uso_ganadero, usuario";
            select += " WHERE facturacion.id = factura.id_facturacion AND factura.id = gasto_aplicacion.id_factura AND factura.id_usuario = usuario.id AND";
            select += " gasto_aplicacion.id_gasto_especial = gasto_especial.id AND gasto_aplicacion.id_uso = uso.id AND uso.id = uso_ganadero.id_uso AND facturacion.id = " + idFacturacion.ToString();
            select += " GROUP BY gasto_especial.id,gasto_especial.nombre,usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre,uso.tipo,gasto_especial.precio_hectarea";
            select += " UNION";
            select += " SELECT gasto_especial.id, gasto_especial.nombre, usuario.id as idUser, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser,";
            select += " gasto_especial.precio_hectarea, uso.tipo, round(sum(gasto_aplicacion.total_gasto),2) as totalgasto, sum(uso_urbano.hect_equiparadas) as superficie";
            select += " FROM facturacion, factura, gasto_especial, gasto_aplicacion, uso, uso_urbano, usuario";
            select += " WHERE facturacion.id = factura.id_facturacion AND factura.id = gasto_aplicacion.id_factura AND factura.id_usuario = usuario.id AND";
            select += " gasto_aplicacion.id_gasto_especial = gasto_especial.id AND gasto_aplicacion.id_uso = uso.id AND uso.id = uso_urbano.id_uso AND facturacion.id = " + idFacturacion.ToString();
            select += " GROUP BY gasto_especial.id,gasto_especial.nombre,usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre,uso.tipo,gasto_especial.precio_hectarea";
            select += " UNION SELECT gasto_especial.id, gasto_especial.nombre, usuario.id as idUser, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser,";
            select += " gasto_especial.precio_hectarea, uso.tipo, round(sum(gasto_aplicacion.total_gasto),2) as totalgasto, sum(uso_industrial.hect_equiparadas) as superficie";
            select += " FROM facturacion, factura, gasto_especial, gasto_aplicacion, uso, uso_industrial, usuario";
            select += " WHERE facturacion.id = factura.id_facturacion AND factura.id = gasto_aplicacion.id_factura AND factura.id_usuario = usuario.id AND";
            select += " gasto_aplicacion.id_gasto_especial = gasto_especial.id AND gasto_aplicacion.id_uso = uso.id AND uso.id = uso_industrial.id_uso AND facturacion.id = " + idFacturacion.ToString();
            select += " GROUP BY gasto_especial.id,gasto_especial.nombre, usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre,uso.tipo,gasto_especial.precio_hectarea";
            select += " UNION";
            select += " SELECT gasto_especial.id, gasto_especial.nombre, usuario.id as idUser, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser,";
            select += " gasto_especial.precio_hectarea, uso.tipo, round(sum(gasto_aplicacion.total_gasto),2) as totalgasto, sum(uso_precario.superficie) as superficie";
            select += " FROM facturacion, factura, gasto_especial, gasto_aplicacion, uso, uso_precario, usuario";
            select += " WHERE facturacion.id = factura.id_facturacion AND factura.id = gasto_aplicacion.id_factura AND factura.id_usuario = usuario.id AND";
            select += " gasto_aplicacion.id_gasto_especial = gasto_especial.id AND gasto_aplicacion.id_uso = uso.id AND uso.id = uso_precario.id_uso AND facturacion.id = " + idFacturacion.ToString();
            select += " GROUP BY gasto_especial.id,gasto_especial.nombre,usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre,uso.tipo,gasto_especial.precio_hectarea";
            // Sorted by the user's names, then charge name and use type. The fill method opens a
            // new user block whenever the user id differs from the previous row's.
            select += " ORDER BY apellido1, apellido2, nombreuser, nombre, tipo";


            // Names the ten result columns in SELECT order for the two-argument EjecutaSelect.
            String orderby = "id, nombre, idUser, apellido1, apellido2, nombreuser, precio_hectarea, tipo, totalgasto, superficie";
            rsQuery = database.EjecutaSelect(select, orderby);
        }

        /// <summary>
        /// Fetches every application of a per-user special charge in the billing, one row each,
        /// with the user's names and the charge's concept, quantity, price and total.
        /// </summary>
        private void recuperarDatosGastosEspecialesUsuarios(int idFacturacion)
        {
            String select = "";
            String from = "";
            String where = "";
            String orderby = "";

            select = "gasto_especial_usuario.id, gasto_especial_usuario.nombre, gasto_aplicacion_usuario.concepto, gasto_aplicacion_usuario.cantidad, gasto_aplicacion_usuario.precio,";
            // The user's first name is renamed nombreuser so that nombre stays the charge's name,
            // which the fill method prints as the block title.
            select += "gasto_aplicacion_usuario.total, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser";
            from = "facturacion, gasto_especial_usuario, gasto_aplicacion_usuario, usuario";
            where = "facturacion.id = gasto_especial_usuario.id_facturacion AND ";
            where += "gasto_especial_usuario.id = gasto_aplicacion_usuario.id_gasto_especial_usuario AND ";
            where += "gasto_aplicacion_usuario.id_usuario = usuario.id AND ";
            where += "facturacion.id = " + idFacturacion.ToString();
            // Sorting by charge name first keeps each charge's rows together for the fill method's
            // id check, with users in name order within it.
            orderby = "gasto_especial_usuario.nombre, usuario.apellido1, usuario.apellido2, usuario.nombre";

            database.SetSelect(select);
            database.SetFrom(from);
            database.SetWhere(where);
            database.SetOrderBy(orderby);
            rsQuery = database.EjecutaSelect();
        }

        /// <summary>
        /// Fetches every application of a consumption-proportional charge in the billing, joined to
        /// its bracket for price and price type and to the user.
        /// </summary>
        private void recuperarDatosGastosEspecialesConsumo(int idFacturacion)
        {
            String select = "";
            String from = "";
            String where = "";
            String orderby = "";

            select = "gasto_especial_consumo.id, gasto_especial_consumo.nombre, usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser, tramo_consumo_derrama.precio,";
            // The bracket's tipo_precio is printed after the price, and
            // gasto_aplicacion_consumo.consumo is the quantity column of the report.
            select += "tramo_consumo_derrama.tipo_precio, gasto_aplicacion_consumo.consumo, gasto_aplicacion_consumo.total, gasto_aplicacion_consumo.concepto";
            from = "facturacion, usuario, gasto_especial_consumo, tramo_consumo_derrama, gasto_aplicacion_consumo";
            where = "facturacion.id = gasto_especial_consumo.id_facturacion AND ";
            where += "tramo_consumo_derrama.id_gasto_especial_consumo = gasto_especial_consumo.id AND ";
            where += "tramo_consumo_derrama.id = gasto_aplicacion_consumo.id_tramo_consumo_derrama AND ";
            where += "gasto_aplicacion_consumo.id_usuario = usuario.id AND ";
            where += "facturacion.id = " + idFacturacion.ToString();
            // Sorted by charge name and then by user, matching the grouping by charge id in
            // RellenarPdfGastosEspecialesConsumo.
            orderby = "gasto_especial_consumo.nombre, usuario.apellido1, usuario.apellido2, usuario.nombre";

            database.SetSelect(select);
            database.SetFrom(from);
            database.SetWhere(where);
            database.SetOrderBy(orderby);
            rsQuery = database.EjecutaSelect();
        }
        #endregion Métodos privados
    }
}
