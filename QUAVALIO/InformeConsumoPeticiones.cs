using log4net;
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;

namespace QUAVALIO
{
    public class InformeConsumoPeticiones: CapaNegocioBase

	{
        private static readonly ILog _logger = LogManager.GetLogger("InformeConsumoPeticiones");
        private string idioma;
        private string file_xls;
        private string nameFileXls;
        private string file_pdf;
        private Pdf pdf_documento;
        private string nameFilePdf;
        private UtilidadesExcel xls_document;

        private DateTime fechaInicio;
        private DateTime fechaFin;
        private ArrayList rsQuery;

        private string CabTitulo = "";
        private string CabHidrante = "";
        private string CabLecturaInicial = "";
        private string CabFecha = "";
        private string CabLecturaFinal = "";
        private string CabSuperficie = "";
        private string CabTipoUso = "";
        private string CabCultivo = "";
        private string CabM3Ha = "";
        private string CabConsumo = "";

        private string file_xml = "InformeConsumoPeticiones.xml";

        IFormatProvider cultura;

        private Dictionary<string, ObjCultivos> datosCultivosPorUnidadTotales;
        private Dictionary<string, ObjCultivos> datosCultivosPorLineaTotales;
        private ObjCultivos datosCultivosGlobalTotales;

        private string nombreComunidad = "";

		/// <summary>
		/// The culture is fixed to es-ES for parsing input dates and formatting PDF numbers. The
		/// community name gets a leading space so that it can be appended directly to the header
		/// title.
		/// </summary>
		public InformeConsumoPeticiones()
		{
            cultura = new CultureInfo("es-ES", true);
            idioma = "es";
            Comunidad c = new Comunidad();
            c.LoadComunidad();
            nombreComunidad = " " + c.GetNombre();

        }

        /// <summary>
        /// Loads the localized column labels and writes them to row 1 of the current sheet. The
        /// date label appears twice, once after each reading. Data rows must follow the same
        /// ten-column order.
        /// </summary>
        private void SetCabecerasHidranteConsumo()
        {
            CabHidrante = Utilidades.GetCadenaXml(file_xml, idioma, "CabHidrante");
            CabLecturaInicial = Utilidades.GetCadenaXml(file_xml, idioma, "CabLecturaInicial");
            CabFecha = Utilidades.GetCadenaXml(file_xml, idioma, "CabFecha");
            CabLecturaFinal = Utilidades.GetCadenaXml(file_xml, idioma, "CabLecturaFinal");
            CabTipoUso = Utilidades.GetCadenaXml(file_xml, idioma, "CabTipoUso");
            CabConsumo = Utilidades.GetCadenaXml(file_xml, idioma, "CabConsumo");
            CabSuperficie = Utilidades.GetCadenaXml(file_xml, idioma, "CabSuperficie");
            CabCultivo = Utilidades.GetCadenaXml(file_xml, idioma, "CabCultivo");
            CabM3Ha = Utilidades.GetCadenaXml(file_xml, idioma, "CabM3ha");

            int row = 1;
            int col = 0;

            xls_document.AddCellData(col++, row, CabHidrante, true);
            xls_document.AddCellData(col++, row, CabTipoUso, true);
            xls_document.AddCellData(col++, row, CabCultivo, true);
            xls_document.AddCellData(col++, row, CabSuperficie, true);
            xls_document.AddCellData(col++, row, CabLecturaInicial, true);
            xls_document.AddCellData(col++, row, CabFecha, true);
            xls_document.AddCellData(col++, row, CabLecturaFinal, true);
            xls_document.AddCellData(col++, row, CabFecha, true);
            xls_document.AddCellData(col++, row, CabConsumo, true);
            xls_document.AddCellData(col++, row, CabM3Ha, true);
        }

        /// <summary>
        /// Always loads the labels. It writes them to row 1 of the current sheet only when isXls is
        /// true, because the PDF builds its own header rows.
        /// </summary>
        private void SetCabecerasCultivoTotales(bool isXls)
        {
            CabTitulo = Utilidades.GetCadenaXml(file_xml, idioma, "CabTituloCultivoTotales");

            CabCultivo = Utilidades.GetCadenaXml(file_xml, idioma, "CabCultivo");
            CabSuperficie = Utilidades.GetCadenaXml(file_xml, idioma, "CabSuperficie");
            CabM3Ha = Utilidades.GetCadenaXml(file_xml, idioma, "CabM3ha");
            CabConsumo = Utilidades.GetCadenaXml(file_xml, idioma, "CabConsumo");


            if (isXls)
            {
                int row = 1;
                int col = 0;
                xls_document.AddCellData(col++, row, CabCultivo, true);
                xls_document.AddCellData(col++, row, CabSuperficie, true);
                xls_document.AddCellData(col++, row, CabConsumo, true);
                xls_document.AddCellData(col++, row, CabM3Ha, true);
            }
        }

        #region Generación de informes
        /// <summary>
        /// The name carries a timestamp to the second. Two reports of the same kind started within
        /// the same second get the same path.
        /// </summary>
        private void GenerarNombreExcel(string informe)
        {
            nameFileXls = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx";

            file_xls = Utilidades.GetPathTmp() + nameFileXls;

            _logger.Info("Ya genero el nombre y antes de generar documento xls " + file_xls); 

            xls_document = new UtilidadesExcel();
            xls_document.SetNameFileXls(file_xls);

            _logger.Info("inicializado documento excel");
        }

        private void GenerarNombrePdf(string informe)
        {
            nameFilePdf = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";

            file_pdf = Utilidades.GetPathTmp() + nameFilePdf;

            _logger.Info("Ya genero el nombre y antes de generar documento pdf " + file_pdf); 
            pdf_documento = new Pdf();
            pdf_documento.CrearPdf(file_pdf);

            _logger.Info("Documento pdf creado en pdf_documento");
        }

        public string GenerarHidranteConsumoCultivos(string fechaInicio, string fechaFin, int idUnidadGestion, string orden)
        {
            AsignarFechas(fechaInicio, fechaFin);

            GenerarNombreExcel("InformeHidranteConsumoCultivos");

            _logger.Debug("Recuperar Datos");
            recuperarDatosListadoHidranteConsumoCultivos(idUnidadGestion, orden);

            _logger.Debug("Rellenar Xls");
            RellenarHidranteConsumoCultivosXls();

            _logger.Debug("Cerrar Xls");
            xls_document.SaveExcelFile();

            _logger.Debug("Devolver nombre de fichero");
            return nameFileXls;
        }

        /// <summary>
        /// Builds the crop totals as a PDF for the whole community ("global"), per management unit
        /// ("unidad") or per hydraulic line ("linea"), and returns the file name only, not the full
        /// temp path.
        /// </summary>
        public string GenerarConsumoCultivosTotalesPDF(string fechaInicio, string fechaFin, int idUnidadGestion, string orden, string tipoListado)
        {
            AsignarFechas(fechaInicio, fechaFin);

            GenerarNombrePdf("InformeCultivosTotalizadoPeticiones");

            _logger.Debug("Recuperar Datos");
            recuperarDatosListadoCultivosTotales(idUnidadGestion, orden, tipoListado);

            // The labels must be loaded before GenerarCabeceraPdf, because the page header reads
            // CabTitulo and every table repeats the column labels.
            SetCabecerasCultivoTotales(false);

            // The header and footer are registered before AbrirPdf so that they also apply to the
            // first page.
            GenerarCabeceraPdf();
            pdf_documento.AbrirPdf();

            _logger.Debug("Rellenar PDF " + tipoListado);
            // Any other tipoListado value still queries the data (grouped by unit), but the PDF
            // gets only the page header and no tables.
            switch (tipoListado)
            {
                case "global":
                    _logger.Debug("llamar a cultivos global pdf");
                    RellenarCultivosTotalizadoPdf();
                    break;
                case "unidad":
                    _logger.Debug("llamar a cultivos unidad pdf");
                    RellenarCultivosUnidadTotalizadoPdf();
                    break;
                case "linea":
                    RellenarCultivosLineaTotalizadoPdf();
                    break;
            } 

            _logger.Debug("Cerrar Xls");
            pdf_documento.CerrarPdf();

            _logger.Debug("Devolver nombre de fichero");
            return nameFilePdf;
        }

        private void GenerarCabeceraPdf()
        {
            _logger.Debug("Cabecera");
            CabeceraInforme cabecera = new CabeceraInforme();

            cabecera.GenerateCabecera(CabTitulo, nombreComunidad, cultura);
            cabecera.setCabeceraTabla();
            pdf_documento.SetHeaderFooter(cabecera);
        }

        /// <summary>
        /// Builds one table of crop rows, then a separate table for the community total. The total
        /// ratio is total consumption divided by total area, not the average of the row ratios.
        /// Example: 10 ha at 500 m³/ha plus 30 ha at 300 m³/ha gives 14000 / 40 = 350.
        /// </summary>
        private void RellenarCultivosTotalizadoPdf()
        {
            int row = 1;

            double supHidr = 0;
            double supCos = 0;
            double supHidrTotales = 0;
            double supCosTotales = 0;
            double ratio = 0;

            ArrayList datos = new ArrayList();

            datos = new ArrayList();

            int tabla = pdf_documento.CrearTabla(4);
            float[] widths = new float[] { 40f, 20f, 20f, 20f };
            pdf_documento.setAnchoDeColumnasTabla(tabla, widths);


            datos.Add(pdf_documento.CrearDatosCelda(CabCultivo, ""));
            datos.Add(pdf_documento.CrearDatosCelda(CabSuperficie, ""));
            datos.Add(pdf_documento.CrearDatosCelda(CabConsumo, ""));
            datos.Add(pdf_documento.CrearDatosCelda(CabM3Ha, ""));
            pdf_documento.CrearCeldasBordesAbajo(tabla, datos);
            row++;

            supHidr = 0;
            supCos = 0;
            foreach (KeyValuePair<string, ObjSupConsumo> supConsumoData in datosCultivosGlobalTotales.datosCultivos)
            {
                ObjSupConsumo supConsumo = supConsumoData.Value;
                string nombreCultivo = supConsumoData.Key;
                double superficie = supConsumo.superficie;
                supHidrTotales += superficie;
                supHidr += superficie;

                double consumo = supConsumo.consumo;
                supCos += consumo;
                supCosTotales += consumo;

                double consumoHa = 0;
                if (superficie > 0)
                {
                    consumoHa = consumo / superficie;
                }
                datos = new ArrayList();


                datos.Add(pdf_documento.CrearDatosCelda(nombreCultivo));
                // With es-ES, the value 1234.5 is shown as "1.234,5000".
                datos.Add(pdf_documento.CrearDatosCelda(superficie.ToString("#,0.0000", cultura)));
                datos.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0.00", cultura)));
                datos.Add(pdf_documento.CrearDatosCelda(consumoHa.ToString("#,0.00", cultura)));
                pdf_documento.CrearCeldasSinBorde(tabla, datos);
            }
            pdf_documento.CerrarTabla(tabla);

            datos = new ArrayList();

            tabla = pdf_documento.CrearTabla(4);
            float[] widths2 = new float[] { 40f, 20f, 20f, 20f };
            pdf_documento.setAnchoDeColumnasTabla(tabla, widths2);

            //Total
            if (supHidrTotales > 0)
            {
                ratio = supCosTotales / supHidrTotales;
            }

            datos = new ArrayList();
            datos.Add(pdf_documento.CrearDatosCelda("Total Comunidad"));
            datos.Add(pdf_documento.CrearDatosCelda(supHidrTotales.ToString("#,0.0000", cultura)));
            datos.Add(pdf_documento.CrearDatosCelda(supCosTotales.ToString("#,0.00", cultura)));
            datos.Add(pdf_documento.CrearDatosCelda(ratio.ToString("#,0.00", cultura)));
            pdf_documento.CrearCeldasSinBorde(tabla, datos);
            pdf_documento.CerrarTabla(tabla);
        }

        /// <summary>
        /// Puts each management unit on its own page, with a unit title, the crop rows and a "Total
        /// Unidad" row. A community total table follows after the last unit. The running community
        /// totals are never reset inside the loop.
        /// </summary>
        private void RellenarCultivosUnidadTotalizadoPdf()
        {
            int row = 1;
            bool primeraPagina = true;
            string nombreUnidad = "";

            double supHidrTotal = 0;
            double supCosTotal = 0;
            double supHidrTotalComunidad = 0;
            double supCosTotalComunidad = 0;
            double ratioTotal = 0;
            double ratioTotalComunidad = 0;

            ArrayList datos = new ArrayList();

            foreach (KeyValuePair<string, ObjCultivos> unidadData in datosCultivosPorUnidadTotales)
            {
                // A new page is started before every unit except the first, so no blank page is
                // left at the end.
                if (!primeraPagina)
                {
                    pdf_documento.NuevaPagina();
                }

                nombreUnidad = unidadData.Key;

                datos = new ArrayList();
                int tabla = pdf_documento.CrearTabla(1);
                datos.Add(pdf_documento.CrearDatosCelda("Unidad Gestión ", nombreUnidad));
                pdf_documento.CrearCeldasSinBorde(tabla, datos);
                pdf_documento.CerrarTabla(tabla);

                datos = new ArrayList();
                tabla = pdf_documento.CrearTabla(4);
                float[] widths = new float[] { 40f, 20f, 20f, 20f };
                pdf_documento.setAnchoDeColumnasTabla(tabla, widths);

                datos.Add(pdf_documento.CrearDatosCelda(CabCultivo, ""));
                datos.Add(pdf_documento.CrearDatosCelda(CabSuperficie, ""));
                datos.Add(pdf_documento.CrearDatosCelda(CabConsumo, ""));
                datos.Add(pdf_documento.CrearDatosCelda(CabM3Ha, ""));
                pdf_documento.CrearCeldasBordesAbajo(tabla, datos);
                row++;

                ObjCultivos cultivos = unidadData.Value;
                supHidrTotal = 0;
                supCosTotal = 0;
                ratioTotal = 0;

                foreach (KeyValuePair<string, ObjSupConsumo> supConsumoData in cultivos.datosCultivos)
                {
                    ObjSupConsumo supConsumo = supConsumoData.Value;
                    string nombreCultivo = supConsumoData.Key;
                    double superficie = supConsumo.superficie;
                    supHidrTotal += superficie;
                    supHidrTotalComunidad += superficie;

                    double consumo = supConsumo.consumo;
                    supCosTotal += consumo;
                    supCosTotalComunidad += consumo;

                    double consumoHa = 0;
                    if (superficie > 0)
                    {
                        consumoHa = consumo / superficie;
                    }
                    datos = new ArrayList();

                    datos.Add(pdf_documento.CrearDatosCelda(nombreCultivo));
                    datos.Add(pdf_documento.CrearDatosCelda(superficie.ToString("#,0.0000", cultura)));
                    datos.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0.0000", cultura)));
                    datos.Add(pdf_documento.CrearDatosCelda(consumoHa.ToString("#,0.0000", cultura)));
                    pdf_documento.CrearCeldasSinBorde(tabla, datos);
                }

                //Total
                if (supHidrTotal > 0)
                {
                    ratioTotal = supCosTotal / supHidrTotal;
                }

                datos = new ArrayList();
                datos.Add(pdf_documento.CrearDatosCelda("Total Unidad"));
                datos.Add(pdf_documento.CrearDatosCelda(supHidrTotal.ToString("#,0.0000", cultura)));
                datos.Add(pdf_documento.CrearDatosCelda(supCosTotal.ToString("#,0.0000", cultura)));
                datos.Add(pdf_documento.CrearDatosCelda(ratioTotal.ToString("#,0.0000", cultura)));
                pdf_documento.PrimerasCeldasBordeArriba(tabla, datos);
                pdf_documento.CerrarTabla(tabla);

                primeraPagina = false;

            }

            datos = new ArrayList();

            int tablaTotal = pdf_documento.CrearTabla(4);
            float[] widths2 = new float[] { 40f, 20f, 20f, 20f };
            pdf_documento.setAnchoDeColumnasTabla(tablaTotal, widths2);

            //Total
            if (supHidrTotalComunidad > 0)
            {
                ratioTotalComunidad = supCosTotalComunidad / supHidrTotalComunidad;
            }

            datos = new ArrayList();
            datos.Add(pdf_documento.CrearDatosCelda("Total Comunidad"));
            datos.Add(pdf_documento.CrearDatosCelda(supHidrTotalComunidad.ToString("#,0.0000", cultura)));
            datos.Add(pdf_documento.CrearDatosCelda(supCosTotalComunidad.ToString("#,0.0000", cultura)));
            datos.Add(pdf_documento.CrearDatosCelda(ratioTotalComunidad.ToString("#,0.0000", cultura)));
            pdf_documento.CrearCeldasSinBorde(tablaTotal, datos);
            pdf_documento.CerrarTabla(tablaTotal);
        }


        /// <summary>
        /// Same layout as the unit report, grouped by hydraulic line.
        /// </summary>
        private void RellenarCultivosLineaTotalizadoPdf()
        {
            int row = 1;


            bool primeraPagina = true;
            string nombreLinea = "";

            double supHidrTotal = 0;
            double supCosTotal = 0;
            double supHidrTotalComunidad = 0;
            double supCosTotalComunidad = 0;
            double ratioTotal = 0;
            double ratioTotalComunidad = 0;

            ArrayList datos = new ArrayList();

            foreach (KeyValuePair<string, ObjCultivos> lineaData in datosCultivosPorLineaTotales)
            {
                if (!primeraPagina)
                {
                    pdf_documento.NuevaPagina();
                }

                nombreLinea = lineaData.Key;

                datos = new ArrayList();
                int tabla = pdf_documento.CrearTabla(1);
                datos.Add(pdf_documento.CrearDatosCelda("Línea Hidráulica ", nombreLinea));
                pdf_documento.CrearCeldasSinBorde(tabla, datos);
                pdf_documento.CerrarTabla(tabla);

                datos = new ArrayList();
                tabla = pdf_documento.CrearTabla(4);
                float[] widths = new float[] { 40f, 20f, 20f, 20f };
                pdf_documento.setAnchoDeColumnasTabla(tabla, widths);

                datos.Add(pdf_documento.CrearDatosCelda(CabCultivo, ""));
                datos.Add(pdf_documento.CrearDatosCelda(CabSuperficie, ""));
                datos.Add(pdf_documento.CrearDatosCelda(CabConsumo, ""));
                datos.Add(pdf_documento.CrearDatosCelda(CabM3Ha, ""));
                pdf_documento.CrearCeldasBordesAbajo(tabla, datos);
                row++;

                ObjCultivos cultivos = lineaData.Value;
                supHidrTotal = 0;
                supCosTotal = 0;
                ratioTotal = 0;

                foreach (KeyValuePair<string, ObjSupConsumo> supConsumoData in cultivos.datosCultivos)
                {
                    ObjSupConsumo supConsumo = supConsumoData.Value;
                    string nombreCultivo = supConsumoData.Key;
                    double superficie = supConsumo.superficie;
                    supHidrTotal += superficie;
                    supHidrTotalComunidad += superficie;

                    double consumo = supConsumo.consumo;
                    supCosTotal += consumo;
                    supCosTotalComunidad += consumo;

                    double consumoHa = 0;
                    if (superficie > 0)
                    {
                        consumoHa = consumo / superficie;
                    }
                    datos = new ArrayList();

                    datos.Add(pdf_documento.CrearDatosCelda(nombreCultivo));
                    datos.Add(pdf_documento.CrearDatosCelda(superficie.ToString("#,0.0000", cultura)));
                    datos.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0.0000", cultura)));
                    datos.Add(pdf_documento.CrearDatosCelda(consumoHa.ToString("#,0.0000", cultura)));
                    pdf_documento.CrearCeldasSinBorde(tabla, datos);
                }
                //Total
                if (supHidrTotal > 0)
                {
                    ratioTotal = supCosTotal / supHidrTotal;
                }

                datos = new ArrayList();
                datos.Add(pdf_documento.CrearDatosCelda("Total Línea Hidráulica"));
                datos.Add(pdf_documento.CrearDatosCelda(supHidrTotal.ToString("#,0.0000", cultura)));
                datos.Add(pdf_documento.CrearDatosCelda(supCosTotal.ToString("#,0.0000", cultura)));
                datos.Add(pdf_documento.CrearDatosCelda(ratioTotal.ToString("#,0.0000", cultura)));
                pdf_documento.PrimerasCeldasBordeArriba(tabla, datos);
                pdf_documento.CerrarTabla(tabla);

                primeraPagina = false;
            }

            datos = new ArrayList();

            int tablaTotal = pdf_documento.CrearTabla(4);
            float[] widths2 = new float[] { 40f, 20f, 20f, 20f };
            pdf_documento.setAnchoDeColumnasTabla(tablaTotal, widths2);

            //Total
            if (supHidrTotalComunidad > 0)
            {
                ratioTotalComunidad = supCosTotalComunidad / supHidrTotalComunidad;
            }

            datos = new ArrayList();
            datos.Add(pdf_documento.CrearDatosCelda("Total Comunidad"));
            datos.Add(pdf_documento.CrearDatosCelda(supHidrTotalComunidad.ToString("#,0.0000", cultura)));
            datos.Add(pdf_documento.CrearDatosCelda(supCosTotalComunidad.ToString("#,0.0000", cultura)));
            datos.Add(pdf_documento.CrearDatosCelda(ratioTotalComunidad.ToString("#,0.0000", cultura)));
            pdf_documento.CrearCeldasSinBorde(tablaTotal, datos);
            pdf_documento.CerrarTabla(tablaTotal);
        }

        /// <summary>
        /// Builds the crop totals as an Excel workbook, with one sheet for the community or one
        /// sheet per unit or line. Any other tipoListado produces a workbook with no sheets
        /// written.
        /// </summary>
        public string GenerarConsumoCultivosTotales(string fechaInicio, string fechaFin, int idUnidadGestion, string orden, string tipoListado)
        {
            AsignarFechas(fechaInicio, fechaFin);

            GenerarNombreExcel("InformeCultivosTotalizadoPeticiones");

            _logger.Debug("Recuperar Datos");
            recuperarDatosListadoCultivosTotales(idUnidadGestion, orden, tipoListado);

            _logger.Debug("Rellenar Xls");

            switch (tipoListado)
            {
                case "global":
                    _logger.Debug("llamar a cultivos global pdf");
                    RellenarCultivosTotalizadoXls();
                    break;
                case "unidad":
                    _logger.Debug("llamar a cultivos unidad pdf");
                    RellenarCultivosUnidadTotalizadoXls();
                    break;
                case "linea":
                    RellenarCultivosLineaTotalizadoXls();
                    break;
            } 

            _logger.Debug("Cerrar Xls");
            xls_document.SaveExcelFile();

            _logger.Debug("Devolver nombre de fichero");
            return nameFileXls;
        }

        private void RellenarCultivosTotalizadoXls()
        {
            int row = 1;
            int col = 0;

            row = 1;
            col = 0;
            xls_document.AddSheet("Global");

            SetCabecerasCultivoTotales(true);
            row++;
            col = 0;

            foreach (KeyValuePair<string, ObjSupConsumo> supConsumoData in datosCultivosGlobalTotales.datosCultivos)
            {
                ObjSupConsumo supConsumo = supConsumoData.Value;
                string nombreCultivo = supConsumoData.Key;
                double superficie = supConsumo.superficie;
                double consumo = supConsumo.consumo;
                double consumoHa = 0;
                if (superficie > 0)
                {
                    consumoHa = consumo / superficie;
                }

                xls_document.AddCellData(col++, row, nombreCultivo, false);
                xls_document.AddCellData(col++, row, superficie, false, "#,##0.0000");
                xls_document.AddCellData(col++, row, consumo, false, "#,##0.00");
                xls_document.AddCellData(col++, row, consumoHa, false, "#,##0.00");
                col = 0; row++;

            }
        }

        /// <summary>
        /// The sheet name is the unit name. Each sheet restarts at row 1 with headers, and crop
        /// rows follow from row 2.
        /// </summary>
        private void RellenarCultivosUnidadTotalizadoXls()
        {
            int row = 1;
            int col = 0;

            string nombreUnidad = "";
            foreach (KeyValuePair<string, ObjCultivos> unidadData in datosCultivosPorUnidadTotales)
            {
                row = 1;
                col = 0;
                nombreUnidad = unidadData.Key;
                xls_document.AddSheet(nombreUnidad);

                SetCabecerasCultivoTotales(true);
                row++;
                col = 0;

                ObjCultivos cultivos = unidadData.Value;
                foreach (KeyValuePair<string, ObjSupConsumo> supConsumoData in cultivos.datosCultivos)
                {
                    ObjSupConsumo supConsumo = supConsumoData.Value;
                    string nombreCultivo = supConsumoData.Key;
                    double superficie = supConsumo.superficie;
                    double consumo = supConsumo.consumo;
                    double consumoHa = 0;
                    if (superficie > 0)
                    {
                        consumoHa = consumo / superficie;
                    }

                    xls_document.AddCellData(col++, row, nombreCultivo, false);
                    xls_document.AddCellData(col++, row, superficie, false, "#,##0.0000");
                    xls_document.AddCellData(col++, row, consumo, false, "#,##0.00");
                    xls_document.AddCellData(col++, row, consumoHa, false, "#,##0.00");
                    col = 0; row++;

                }
            }
        }

        private void RellenarCultivosLineaTotalizadoXls()
        {
            int row = 1;
            int col = 0;

            string nombreLinea = "";
            foreach (KeyValuePair<string, ObjCultivos> lineaData in datosCultivosPorLineaTotales)
            {
                row = 1;
                col = 0;
                nombreLinea = lineaData.Key;
                xls_document.AddSheet(nombreLinea);

                SetCabecerasCultivoTotales(true);
                row++;
                col = 0;

                ObjCultivos cultivos = lineaData.Value;
                foreach (KeyValuePair<string, ObjSupConsumo> supConsumoData in cultivos.datosCultivos)
                {
                    ObjSupConsumo supConsumo = supConsumoData.Value;
                    string nombreCultivo = supConsumoData.Key;
                    double superficie = supConsumo.superficie;
                    double consumo = supConsumo.consumo;
                    double consumoHa = 0;
                    if (superficie > 0)
                    {
                        consumoHa = consumo / superficie;
                    }

                    xls_document.AddCellData(col++, row, nombreCultivo, false);
                    xls_document.AddCellData(col++, row, superficie, false, "#,##0.0000");
                    xls_document.AddCellData(col++, row, consumo, false, "#,##0.00");
                    xls_document.AddCellData(col++, row, consumoHa, false, "#,##0.00");
                    col = 0; row++;

                }
            }
        }

        #endregion

        #region Recuperar datos

        /// <summary>
        /// Loads one row per use and sums consumption for the period, then groups those rows by
        /// crop according to tipoListado. The first SELECT takes uses with no concession, or with a
        /// concession that falls wholly inside the period. The second SELECT adds uses whose
        /// concession runs past either end of the period, with their consumption forced to 0.
        /// </summary>
        private void recuperarDatosListadoCultivosTotales(int idUnidadGestion, string orden, string tipoListado)
        {
            string query = "";
            
            query = query + "SELECT unidad_gestion.nombre as unidad, linea_hidraulica.nombre as linea, uso.tipo as tipouso, uso.id as iduso, uso_agricola.superficie as supagricola, uso_precario.superficie as supprecario, coalesce(sum(rel_concesion_uso.consumo_total),0) as consumo,uso.fecha_baja";
            query = query + " FROM uso left join uso_agricola on uso.id = uso_agricola.id_uso left join uso_precario on uso.id = uso_precario.id_uso left join (rel_hidrante_parcela left join (punto_hidrante left join ";
            query = query + " (secundario_toma left join (secundario_linea left join ( linea_hidraulica left join unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id ) ";
            query = query + " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea )";
            query = query + " on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id ) on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela left join (rel_concesion_uso left join concesion on rel_concesion_uso.id_concesion = concesion.id) on rel_concesion_uso.id_uso = uso.id";
            query = query + " WHERE (concesion.id is null OR (";

            // The dates are inserted as text through ToShortDateString, which follows the current
            // thread culture, so the database must read dates in that same format.
            query = query + " concesion.fecha_inicio_uso >= '" + fechaInicio.ToShortDateString() + "' AND";
            query = query + " concesion.fecha_fin_uso <= '" + fechaFin.ToShortDateString() + "'))";
            // A value of 0 or below means all management units.
            if (idUnidadGestion > 0)
            {
                query = query + " AND unidad_gestion.id = " + idUnidadGestion;
            }
            query = query + " group by uso.id, unidad_gestion.nombre,linea_hidraulica.nombre, uso.tipo, uso_agricola.superficie, uso_precario.superficie";

            query = query + " UNION SELECT unidad_gestion.nombre as unidad, linea_hidraulica.nombre as linea, uso.tipo as tipouso, uso.id as iduso, uso_agricola.superficie as supagricola, uso_precario.superficie as supprecario, 0 as consumo,uso.fecha_baja";
            query = query + " FROM uso left join uso_agricola on uso.id = uso_agricola.id_uso left join uso_precario on uso.id = uso_precario.id_uso left join (rel_hidrante_parcela left join (punto_hidrante left join ";
            query = query + " (secundario_toma left join (secundario_linea left join ( linea_hidraulica left join unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id ) ";
            query = query + " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea )";
            query = query + " on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id ) on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela left join (rel_concesion_uso left join concesion on rel_concesion_uso.id_concesion = concesion.id) on rel_concesion_uso.id_uso = uso.id";
            query = query + " WHERE";

            query = query + " (concesion.fecha_inicio_uso < '" + fechaInicio.ToShortDateString() + "' OR concesion.fecha_fin_uso > '" + fechaFin.ToShortDateString() + "')";
            if (idUnidadGestion > 0)
            {
                query = query + " AND unidad_gestion.id = " + idUnidadGestion;
            }
            query = query + " group by uso.id, unidad_gestion.nombre,linea_hidraulica.nombre, uso.tipo, uso_agricola.superficie, uso_precario.superficie";
            // Rows come out ordered by unit, line and use, so all rows for one use sit next to
            // each other, the one with the use's consumption first (a use in both SELECTs also has
            // a row of 0). The classify methods rely on this when they compare against the previous
            // use.
            query = query + " order by unidad, linea,iduso, tipouso, consumo desc";

            string strOrden = "unidad, linea, tipouso, iduso, supagricola, supprecario, consumo, fecha_baja";

            rsQuery = database.EjecutaSelect(query, strOrden);


            switch (tipoListado)
            {
                case "global":
                    clasificarCultivosGlobal();
                    break;
                case "unidad":
                    clasificarCultivosPorUnidad();
                    break;
                case "linea":
                    clasificarCultivosPorLinea();
                    break;
                // An unknown tipoListado is grouped by unit.
                default:
                    clasificarCultivosPorUnidad();
                    break;
            } 
        }


        /// <summary>
        /// Totals area and consumption by crop combination across the whole community. A use can
        /// appear in more than one row (for example, once from each SELECT). Its area is counted
        /// only on its first row, and only if it has no fecha_baja. Consumption is added from every
        /// row. Example: use 7 has rows with 1200 and 0 m³ and an area of 3 ha, giving 3 ha and
        /// 1200 m³.
        /// </summary>
        private void clasificarCultivosGlobal()
        {
            datosCultivosGlobalTotales = new ObjCultivos();
            Hashtable siLinea = new Hashtable();
            bool isUso = true;
            int idusoAnterior = 0;

            _logger.Debug("Antes de entrar a recorrer los datos");
            for (int i = 0; i < rsQuery.Count; i++)
            {
                _logger.Debug("inserto los datos en la tabla hash");
                siLinea = (Hashtable)rsQuery[i];
                int iduso = int.Parse(siLinea["iduso"].ToString());
                string strtipouso = siLinea["tipouso"].ToString();


                isUso = true;
                // A use with any fecha_baja adds no area but still adds its consumption.
                if (siLinea["fecha_baja"].ToString().Length > 0)
                {
                    isUso = false;
                }
                

                _logger.Debug("recuperados los valores base de unidad, iduso y tipouso");
                _logger.Debug("Llamo a recuperar cultivos del uso " + iduso);
                string strCultivos = recuperarCultivosUso(iduso, strtipouso);
                // Uses without crops are grouped under the fixed key "no cultivo".
                if (strCultivos.Length == 0)
                {
                    strCultivos = "no cultivo";
                }
                _logger.Debug("Cultivos Recuperados");

                ObjSupConsumo supCos;

                if (datosCultivosGlobalTotales.datosCultivos.ContainsKey(strCultivos))
                {
                    supCos = datosCultivosGlobalTotales.datosCultivos[strCultivos];
                    // idusoAnterior holds the use from the previous row, so area is added once per
                    // run of rows for the same use.
                    if (isUso && idusoAnterior != iduso)
                    {
                        if (strtipouso.Equals("Precario"))
                        {

                            if (siLinea["supprecario"].ToString().Length > 0)
                            {
                                supCos.superficie += double.Parse(siLinea["supprecario"].ToString());
                            }
                        }
                        else
                        {
                            if (siLinea["supagricola"].ToString().Length > 0)
                            {
                                supCos.superficie += double.Parse(siLinea["supagricola"].ToString());
                            }

                        }
                    }
                    if (siLinea["consumo"].ToString().Length > 0)
                    {
                        supCos.consumo += double.Parse(siLinea["consumo"].ToString());
                    }
                }
                else
                {
                    supCos = new ObjSupConsumo();

                    if (isUso && idusoAnterior != iduso)
                    {
                        if (strtipouso.Equals("Precario"))
                        {

                            if (siLinea["supprecario"].ToString().Length > 0)
                            {
                                supCos.superficie += double.Parse(siLinea["supprecario"].ToString());
                            }
                        }
                        else
                        {
                            if (siLinea["supagricola"].ToString().Length > 0)
                            {
                                supCos.superficie += double.Parse(siLinea["supagricola"].ToString());
                            }

                        }
                    }
                    if (siLinea["consumo"].ToString().Length > 0)
                    {
                        supCos.consumo += double.Parse(siLinea["consumo"].ToString());
                    }

                    datosCultivosGlobalTotales.datosCultivos.Add(strCultivos, supCos);

                }
                // This updates on every row, unlike the unit and line versions, which update only
                // when the use changes.
                idusoAnterior = iduso;
            }
        }

        /// <summary>
        /// Groups by hydraulic line name and then by crop combination. Only the first row of each
        /// use is processed, for both area and consumption. Any later rows of the same use are
        /// skipped.
        /// </summary>
        private void clasificarCultivosPorLinea()
        {
            datosCultivosPorLineaTotales = new Dictionary<string, ObjCultivos>();
            Hashtable siLinea = new Hashtable();
            bool isUso = true;
            int idusoAnterior = 0;

            _logger.Debug("Antes de entrar a recorrer los datos");
            for (int i = 0; i < rsQuery.Count; i++)
            {
                _logger.Debug("inserto los datos en la tabla hash");
                siLinea = (Hashtable)rsQuery[i];
                string nombreLinea = siLinea["linea"].ToString();
                int iduso = int.Parse(siLinea["iduso"].ToString());
                string strtipouso = siLinea["tipouso"].ToString();
                // This relies on the query ordering rows by use within each line.
                if (idusoAnterior != iduso)
                {
                    idusoAnterior = iduso;

                    isUso = true;
                    if (siLinea["fecha_baja"].ToString().Length > 0)
                    {
                        isUso = false;
                    }

                    _logger.Debug("recuperados los valores base de unidad, iduso y tipouso");
                    _logger.Debug("Llamo a recuperar cultivos");
                    string strCultivos = recuperarCultivosUso(iduso, strtipouso);
                    if (strCultivos.Length == 0)
                    {
                        strCultivos = "no cultivo";
                    }
                    _logger.Debug("Cultivos Recuperados");
                    _logger.Debug("Comprobar si existe la nombreLinea");
                    ObjCultivos cultivosLinea;

                    ObjSupConsumo supCos;

                    if (datosCultivosPorLineaTotales.ContainsKey(nombreLinea))
                    {
                        _logger.Debug("Si existe recupero los datos del diccionario de la unidad");
                        cultivosLinea = datosCultivosPorLineaTotales[nombreLinea];
                        if (cultivosLinea.datosCultivos.ContainsKey(strCultivos))
                        {
                            supCos = cultivosLinea.datosCultivos[strCultivos];
                            if (isUso)
                            {
                                if (strtipouso.Equals("Precario"))
                                {

                                    if (siLinea["supprecario"].ToString().Length > 0)
                                    {
                                        supCos.superficie += double.Parse(siLinea["supprecario"].ToString());
                                    }
                                }
                                else
                                {
                                    if (siLinea["supagricola"].ToString().Length > 0)
                                    {
                                        supCos.superficie += double.Parse(siLinea["supagricola"].ToString());
                                    }

                                }
                            }
                            if (siLinea["consumo"].ToString().Length > 0)
                            {
                                supCos.consumo += double.Parse(siLinea["consumo"].ToString());
                            }
                        }
                        else
                        {
                            supCos = new ObjSupConsumo();

                            if (isUso)
                            {
                                if (strtipouso.Equals("Precario"))
                                {

                                    if (siLinea["supprecario"].ToString().Length > 0)
                                    {
                                        supCos.superficie += double.Parse(siLinea["supprecario"].ToString());
                                    }
                                }
                                else
                                {
                                    if (siLinea["supagricola"].ToString().Length > 0)
                                    {
                                        supCos.superficie += double.Parse(siLinea["supagricola"].ToString());
                                    }

                                }
                            }
                            if (siLinea["consumo"].ToString().Length > 0)
                            {
                                supCos.consumo += double.Parse(siLinea["consumo"].ToString());
                            }

                            cultivosLinea.datosCultivos.Add(strCultivos, supCos);

                        }
                    }
                    else
                    {

                        _logger.Debug("No existe la unidad hay que crear datos nuevos");
                        cultivosLinea = new ObjCultivos();
                        supCos = new ObjSupConsumo();

                        _logger.Debug("Crear objetos new de cultivos y supconsumo");

                        if (isUso)
                        {
                            if (strtipouso.Equals("Precario"))
                            {
                                _logger.Debug("Entro en tipo uso precario");
                                if (siLinea["supprecario"].ToString().Length > 0)
                                {
                                    supCos.superficie += double.Parse(siLinea["supprecario"].ToString());
                                    _logger.Debug("Asigno la superficie");
                                }
                            }
                            else
                            {
                                if (siLinea["supagricola"].ToString().Length > 0)
                                {
                                    supCos.superficie += double.Parse(siLinea["supagricola"].ToString());
                                    _logger.Debug("Asigno la superficie");
                                }

                            }
                        }

                        _logger.Debug("Entro en tipo uso agricola");
                        if (siLinea["consumo"].ToString().Length > 0)
                        {
                            supCos.consumo += double.Parse(siLinea["consumo"].ToString());
                            _logger.Debug("Asigno el consumo");
                        }

                        _logger.Debug("Asigno datos del cultivo Dicionario");
                        cultivosLinea.datosCultivos.Add(strCultivos, supCos);

                        _logger.Debug("Asigno datos a la unidad Dicionario");
                        datosCultivosPorLineaTotales.Add(nombreLinea, cultivosLinea);

                    }
                }

            }
        }

        /// <summary>
        /// Same grouping as by line, keyed on the management unit name. Only the first row of each
        /// use contributes area and consumption.
        /// </summary>
        private void clasificarCultivosPorUnidad()
        {
            datosCultivosPorUnidadTotales = new Dictionary<string, ObjCultivos>();
            //bucle para recorrer los datos y asignar los datos de cada tipo a cada unidad
            Hashtable siLinea = new Hashtable();
            bool isUso = true;
            int idusoAnterior = 0;

            _logger.Debug("Antes de entrar a recorrer los datos");
            for (int i = 0; i < rsQuery.Count; i++)
            {
                _logger.Debug("inserto los datos en la tabla hash");
                siLinea = (Hashtable)rsQuery[i];
                string nombreUnidad = siLinea["unidad"].ToString();
                int iduso = int.Parse(siLinea["iduso"].ToString());
                string strtipouso = siLinea["tipouso"].ToString();
                if (idusoAnterior != iduso)
                {

                    isUso = true;
                    if (siLinea["fecha_baja"].ToString().Length > 0)
                    {
                        isUso = false;
                    }

                    _logger.Debug("recuperados los valores base de unidad, iduso y tipouso");
                    _logger.Debug("Llamo a recuperar cultivos");
                    string strCultivos = recuperarCultivosUso(iduso, strtipouso);
                    if (strCultivos.Length == 0)
                    {
                        strCultivos = "no cultivo";
                    }
                    _logger.Debug("Cultivos Recuperados");
                    _logger.Debug("Comprobar si existe la unidad");
                    ObjCultivos cultivosUnidad;

                    ObjSupConsumo supCos;

                    if (datosCultivosPorUnidadTotales.ContainsKey(nombreUnidad))
                    {
                        _logger.Debug("Si existe recupero los datos del diccionario de la unidad");
                        cultivosUnidad = datosCultivosPorUnidadTotales[nombreUnidad];
                        if (cultivosUnidad.datosCultivos.ContainsKey(strCultivos))
                        {
                            supCos = cultivosUnidad.datosCultivos[strCultivos];
                            if (isUso)
                            {
                                if (strtipouso.Equals("Precario"))
                                {

                                    if (siLinea["supprecario"].ToString().Length > 0)
                                    {
                                        supCos.superficie += double.Parse(siLinea["supprecario"].ToString());
                                    }
                                }
                                else
                                {
                                    if (siLinea["supagricola"].ToString().Length > 0)
                                    {
                                        supCos.superficie += double.Parse(siLinea["supagricola"].ToString());
                                    }

                                }
                            }
                            if (siLinea["consumo"].ToString().Length > 0)
                            {
                                supCos.consumo += double.Parse(siLinea["consumo"].ToString());
                            }
                        }
                        else
                        {
                            supCos = new ObjSupConsumo();

                            if (isUso)
                            {
                                if (strtipouso.Equals("Precario"))
                                {

                                    if (siLinea["supprecario"].ToString().Length > 0)
                                    {
                                        supCos.superficie += double.Parse(siLinea["supprecario"].ToString());
                                    }
                                }
                                else
                                {
                                    if (siLinea["supagricola"].ToString().Length > 0)
                                    {
                                        supCos.superficie += double.Parse(siLinea["supagricola"].ToString());
                                    }

                                }
                            }
                            if (siLinea["consumo"].ToString().Length > 0)
                            {
                                supCos.consumo += double.Parse(siLinea["consumo"].ToString());
                            }

                            cultivosUnidad.datosCultivos.Add(strCultivos, supCos);

                        }
                    }
                    else
                    {

                        _logger.Debug("No existe la unidad hay que crear datos nuevos");
                        cultivosUnidad = new ObjCultivos();
                        supCos = new ObjSupConsumo();

                        _logger.Debug("Crear objetos new de cultivos y supconsumo");

                        if (isUso)
                        {
                            if (strtipouso.Equals("Precario"))
                            {
                                _logger.Debug("Entro en tipo uso precario");
                                if (siLinea["supprecario"].ToString().Length > 0)
                                {
                                    supCos.superficie += double.Parse(siLinea["supprecario"].ToString());
                                    _logger.Debug("Asigno la superficie");
                                }
                            }
                            else
                            {
                                if (siLinea["supagricola"].ToString().Length > 0)
                                {
                                    supCos.superficie += double.Parse(siLinea["supagricola"].ToString());
                                    _logger.Debug("Asigno la superficie");
                                }

                            }
                        }

                        _logger.Debug("Entro en tipo uso agricola");
                        if (siLinea["consumo"].ToString().Length > 0)
                        {
                            supCos.consumo += double.Parse(siLinea["consumo"].ToString());
                            _logger.Debug("Asigno el consumo");
                        }

                        _logger.Debug("Asigno datos del cultivo Dicionario");
                        cultivosUnidad.datosCultivos.Add(strCultivos, supCos);

                        _logger.Debug("Asigno datos a la unidad Dicionario");
                        datosCultivosPorUnidadTotales.Add(nombreUnidad, cultivosUnidad);

                    }

                    idusoAnterior = iduso;
                }

            }
        }


        /// <summary>
        /// Returns the use's crop names joined with a trailing space, for example "Olivo Vid ". The
        /// result serves as the grouping key, so the same crops in a different order produce a
        /// different key. An empty result means the use has no crops.
        /// </summary>
        private string recuperarCultivosUso(int idUso, string tipoUso)
        {
            UsoCultivoManager ucm = new UsoCultivoManager();
            string strCultivos = "";
            if (tipoUso.Equals("Precario"))
            {
                _logger.Debug("Recupero cultivos de uso precario");
                UsoCultivoPrecario[] cultivosPrecario = (UsoCultivoPrecario[])ucm.GetLista(idUso.ToString(), tipoUso);

                _logger.Debug("Recorrer los cultivos");
                for (int j = 0; j < cultivosPrecario.Length; j++)
                {
                    _logger.Debug("Recupero nombre del cultivo");
                    strCultivos = strCultivos + ((UsoCultivo)cultivosPrecario[j]).GetNombreCultivo() + " ";
                }
            }
            else
            {
                _logger.Debug("Recupero cultivos de uso agricola");
                UsoCultivoAgricola[] cultivosAgricola = (UsoCultivoAgricola[])ucm.GetLista(idUso.ToString(), tipoUso);

                _logger.Debug("Recorrer los cultivos");
                for (int j = 0; j < cultivosAgricola.Length; j++)
                {
                    _logger.Debug("Recupero nombre del cultivo");
                    strCultivos = strCultivos + ((UsoCultivo)cultivosAgricola[j]).GetNombreCultivo() + " ";
                }
            }
            _logger.Debug("Devolver los cultivos de uso");
            return strCultivos;
        }


        /// <summary>
        /// For each unit, hydrant and use, gets the earliest and latest meter reading, their dates
        /// and the summed consumption. Only consumption periods that lie wholly within the report
        /// range are included.
        /// </summary>
        private void recuperarDatosListadoHidranteConsumoCultivos(int idUnidadGestion, string orden)
        {
            string query = "";

            string strOrden = "unidad, hidrante, tipouso";

            // Any value of orden other than "consumo" sorts by hydrant name within each unit.
            if (orden.Equals("consumo"))
            {
                strOrden = "unidad, consumo, hidrante, tipouso";
            }

            query = query + "SELECT unidad, idhidrante, hidrante, tipouso, iduso, sum(supagricola) as supagr, sum(supprecario) as suppre, min(lecturainicial) as lecturainicial, min(fechainicial) as fechainicial, max(lecturafinal) as lecturafinal, max(fechafinal) as fechafinal, sum(consumo) as consumo";
            query = query + " FROM (\tSELECT unidad_gestion.nombre as unidad, punto_hidrante.id as idhidrante, punto_hidrante.nombre as hidrante, uso.id as iduso, uso.tipo as tipouso, uso_agricola.superficie as supagricola,";
            query = query + " uso_precario.superficie as supprecario, min(lectura_punto_hidrante.lectura_contador) as lecturainicial, min(lectura_punto_hidrante.fecha_lectura) as fechainicial,";
            query = query + " max(lectura_punto_hidrante.lectura_contador) as lecturafinal, max(lectura_punto_hidrante.fecha_lectura) as fechafinal, consumo_uso_contador.volumen_consumo as consumo";
            query = query + " FROM uso left join uso_agricola on uso.id = uso_agricola.id_uso";
            query = query + " left join uso_precario on uso.id = uso_precario.id_uso,";
            query = query + " punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, unidad_gestion, consumo_uso_contador, consumo_total_lecturas_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante,contador_punto_hidrante";
            query = query + " WHERE punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND";
            query = query + " linea_hidraulica.id_unidad_gestion = unidad_gestion.id AND consumo_uso_contador.id_uso = uso.id AND consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND";
            query = query + " lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura = consumo_total_lecturas_contador.id AND lectura_punto_hidrante.id = lecturas_punto_hidrante_consumo_total_lecturas.id_lectura AND";
            query = query + " lectura_punto_hidrante.id_contador_punto_hidrante = contador_punto_hidrante.id AND contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id AND";
            query = query + " consumo_uso_contador.fecha_inicio >= '" + fechaInicio.ToShortDateString() + "' AND";
            query = query + " consumo_uso_contador.fecha_fin <= '" + fechaFin.ToShortDateString() + "'";
            if (idUnidadGestion > 0)
            {
                query = query + " AND unidad_gestion.id = " + idUnidadGestion;
            }

            query = query + " GROUP BY unidad_gestion.nombre, punto_hidrante.id, punto_hidrante.nombre, uso.id, uso.tipo, uso_agricola.superficie, uso_precario.superficie, consumo_uso_contador.id_consumo_total_lecturas_contador, consumo_uso_contador.volumen_consumo";
            query = query + " order by unidad_gestion.nombre, punto_hidrante.nombre, uso.tipo ) as sbt"; 

            query = query + " GROUP BY unidad, idhidrante, hidrante, iduso, tipouso";
            
            query = query + " ORDER BY " + strOrden;

            string strOrden2 = "unidad, idhidrante, hidrante, iduso, tipouso, supagr, suppre, lecturainicial, fechainicial, lecturafinal, fechafinal, consumo";
            
            rsQuery = database.EjecutaSelect(query, strOrden2);
        }

        /// <summary>
        /// Writes one sheet per management unit, with headers on row 1 and data from row 2. A new
        /// sheet starts whenever the unit changes, so this depends on the query ordering by unit
        /// first.
        /// </summary>
        private void RellenarHidranteConsumoCultivosXls()
        {

            int row = 1;
            int col = 0;

            Hashtable siLinea = new Hashtable();
            string nombreUnidad = "";
            UsoCultivoManager ucm = new UsoCultivoManager();

            for (int i = 0; i < rsQuery.Count; i++)
            {
                siLinea = (Hashtable)rsQuery[i];

                // nombreUnidad starts empty, which marks the first row, and that row opens the
                // first sheet.
                if (nombreUnidad.Length == 0)
                {
                    nombreUnidad = siLinea["unidad"].ToString();
                    xls_document.AddSheet(nombreUnidad);
                    SetCabecerasHidranteConsumo();
                    row++;
                }
                else
                {
                    if (!nombreUnidad.Equals(siLinea["unidad"].ToString()))
                    {
                        nombreUnidad = siLinea["unidad"].ToString();
                        xls_document.AddSheet(nombreUnidad);
                        row = 1;
                        SetCabecerasHidranteConsumo();
                        col = 0;
                        row++;

                    }
                }

                double sup = 0;
                double consumo = 0;
                string tipoUso = siLinea["tipouso"].ToString();
                int idUso = int.Parse(siLinea["iduso"].ToString());
                string cultivos = "";
                
                _logger.Debug("Tipo Uso " + tipoUso);
                if (tipoUso.Equals("Precario"))
                {
                    _logger.Debug(siLinea["suppre"].ToString());
                    if (siLinea["suppre"].ToString().Length > 0)
                    {
                        // Values are parsed with es-ES, so a comma is read as the decimal
                        // separator.
                        sup = double.Parse(siLinea["suppre"].ToString(), cultura);
                    }
                    cultivos = ucm.GetStringCultivosUso(idUso.ToString(), tipoUso);
                }
                else
                {
                    _logger.Debug(siLinea["supagr"].ToString());
                    if (siLinea["supagr"].ToString().Length > 0)
                    {
                        sup = double.Parse(siLinea["supagr"].ToString(), cultura);
                    }
                    cultivos = ucm.GetStringCultivosUso(idUso.ToString(), tipoUso);
                }
                // int.Parse throws if a reading is empty or not an integer.
                int lecturainicial = int.Parse(siLinea["lecturainicial"].ToString());
                int lecturafinal = int.Parse(siLinea["lecturafinal"].ToString());
                _logger.Debug(siLinea["consumo"].ToString());
                if (siLinea["consumo"].ToString().Length > 0)
                {
                    consumo = double.Parse(siLinea["consumo"].ToString(), cultura);
                }
                // Consumption per hectare is left at 0 when the area is 0. Example: 1500 m³ over
                // 2.5 ha gives 600.
                double consumoM3s = 0;
                if (sup > 0)
                {
                    consumoM3s = consumo / sup;
                }
                string fechatini = DateTime.Parse(siLinea["fechainicial"].ToString()).ToShortDateString();
                string fechatfin = DateTime.Parse(siLinea["fechafinal"].ToString()).ToShortDateString();

                xls_document.AddCellData(col++, row, siLinea["hidrante"].ToString(), false);
                xls_document.AddCellData(col++, row, tipoUso, false);
                xls_document.AddCellData(col++, row, cultivos, false);
                xls_document.AddCellData(col++, row, sup, false, "#,##0.0000");
                xls_document.AddCellData(col++, row, lecturainicial, false, "#,##0");
                xls_document.AddCellData(col++, row, fechatini, false);
                xls_document.AddCellData(col++, row, lecturafinal, false, "#,##0");
                xls_document.AddCellData(col++, row, fechatfin, false);
                xls_document.AddCellData(col++, row, consumo, false, "#,##0.0000");
                xls_document.AddCellData(col++, row, consumoM3s, false, "#,##0.0000");
                
                col = 0; row++;

            }

        }

        #endregion


        #region aux

        /// <summary>
        /// Parses day-first es-ES date strings. NoCurrentDateDefault means that a time-only input
        /// does not take today's date. Unparseable input throws FormatException.
        /// </summary>
        private void AsignarFechas(string fechaInicio, string fechaFin)
        {
            DateTime ini = DateTime.Parse(fechaInicio, this.cultura, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            DateTime fin = DateTime.Parse(fechaFin, this.cultura, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            
            this.fechaInicio = DateTime.Parse(fechaInicio, this.cultura, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            this.fechaFin = DateTime.Parse(fechaFin, this.cultura, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
        }
        #endregion

   }
}
