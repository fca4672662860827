/*
 * Builds a report of irrigated and precarious hectares per user and hydraulic line, as an Excel
 * sheet or a PDF file in the temporary folder, and returns the generated file name. Both public
 * entry points follow the same order: create the output document, call recuperarDatosListado to
 * fill rsQuery with one Hashtable per user-and-line group, walk rsQuery in the matching Rellenar
 * method, then save or close the document. The constructor loads the header labels and the
 * community, so both are ready before any report is built. The user role string picks both the
 * column label and which user link the query joins on.
 */
using System;
using System.Collections;
using System.Globalization;
using iTextSharp.text;
using log4net;
using System.Diagnostics;

namespace QUAVALIO
{
    /// <summary>
    /// Clase HasUsuarioLinea para listado de hectáreas de usuario por línea
    /// </summary>
    public class HasUsuarioLinea : CapaNegocioBase
    {
        private static readonly ILog _logger = LogManager.GetLogger("HasUsuarioLinea");
        /// <summary>
        /// Spanish culture used only to format areas in the PDF cells; with the "#,0.0000" pattern
        /// 1234.5 prints as "1.234,5000".
        /// </summary>
        private IFormatProvider cultura;
        /// <summary>
        /// Rows of the last query, one Hashtable per group; it stays null until
        /// recuperarDatosListado runs, so both Rellenar methods depend on it being called first.
        /// </summary>
        private ArrayList rsQuery;

        //labels cabecera
        string CabTitulo;
        /// <summary>
        /// Header labels are filled from HasUsuarioLinea.xml in the constructor for the language
        /// "es".
        /// </summary>
        string CabComunidad;
        string CabApellidos;
        string CabNombre;
        string CabSupRiego;
        string CabSupPrecario;
        string CabIdUsuario;
        string CabUsuario;
        string CabDireccion;
        string CabTelefono;
        string CabPoblacion;
        string CabCultivo;
        string CabSuperficie;
        string CabRiego;
        string CabCaudal;
        string CabHoras;
        string CabLinea;
        string CabHas;
        string CabCampanya;

        //pdf
        private Pdf pdf_documento;
        /// <summary>
        /// Full path of the PDF being written, while nameFilePdf holds only the file name that
        /// GenerarPdf returns.
        /// </summary>
        private string file_pdf;
        private string nameFilePdf;

        //excell
        UtilidadesExcel xls_document;
        /// <summary>
        /// Only the file name is returned to the caller; file_xls is the full path the workbook is
        /// saved to.
        /// </summary>
        string nameFileXls;
        string file_xls;

        /// <summary>
        /// Set in the constructor to the community name with a leading space before it, and passed
        /// as text to the PDF header.
        /// </summary>
        string nombreComunidad = "";
        Comunidad obj_comunidad;

        /// <summary>
        /// Construction reads the label XML and loads the community data, so creating an instance
        /// already performs file and data access.
        /// </summary>
        public HasUsuarioLinea() : base()
        {
            string fileXML = "HasUsuarioLinea.xml";
            cultura = new System.Globalization.CultureInfo("es-ES", true);
            string idioma = "es";

            //labels cabecera
            CabTitulo = "Expediente de Usuario";

            CabComunidad = Utilidades.GetCadenaXml(fileXML, idioma, "CabComunidad");
            // The value read here replaces the literal set just above, and it is the title
            // GenerarPdf combines with the role label in the header.
            CabTitulo = Utilidades.GetCadenaXml(fileXML, idioma, "CabTitulo");
            CabNombre = Utilidades.GetCadenaXml(fileXML, idioma, "CabNombre");
            CabApellidos = Utilidades.GetCadenaXml(fileXML, idioma, "CabApellidos");
            CabSupRiego = Utilidades.GetCadenaXml(fileXML, idioma, "CabSupRiego");
            CabSupPrecario = Utilidades.GetCadenaXml(fileXML, idioma, "CabSupPrecario");
            CabIdUsuario = Utilidades.GetCadenaXml(fileXML, idioma, "CabIdUsuario");
            CabUsuario = Utilidades.GetCadenaXml(fileXML, idioma, "CabUsuario");
            CabDireccion = Utilidades.GetCadenaXml(fileXML, idioma, "CabDireccion");
            CabTelefono = Utilidades.GetCadenaXml(fileXML, idioma, "CabTelefono");
            CabPoblacion = Utilidades.GetCadenaXml(fileXML, idioma, "CabPoblacion");
            CabCultivo = Utilidades.GetCadenaXml(fileXML, idioma, "CabCultivo");
            CabSuperficie = Utilidades.GetCadenaXml(fileXML, idioma, "CabSuperficie");
            CabRiego = Utilidades.GetCadenaXml(fileXML, idioma, "CabRiego");
            CabCaudal = Utilidades.GetCadenaXml(fileXML, idioma, "CabCaudal");
            CabHoras = Utilidades.GetCadenaXml(fileXML, idioma, "CabHoras");
            CabLinea = Utilidades.GetCadenaXml(fileXML, idioma, "CabLinea");
            CabHas = Utilidades.GetCadenaXml(fileXML, idioma, "CabHas");
            CabCampanya = Utilidades.GetCadenaXml(fileXML, idioma, "CabCampanya");

            // One Pdf instance serves the whole object; each GenerarNombrePdf call creates a new
            // file on it.
            pdf_documento = new Pdf();

            obj_comunidad = new Comunidad();
            // The community must be loaded before GetNombre and GetNif are read here and in
            // RellenarPdf.
            obj_comunidad.LoadComunidad();
            nombreComunidad = " " + obj_comunidad.GetNombre();

        }

        private void GenerarNombrePdf(string informe)
        {
            // The name is the report prefix plus day, month, year, hours, minutes and seconds, so
            // it has one-second resolution and two reports of the same kind started in the same
            // second get the same path.
            nameFilePdf = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
            file_pdf = Utilidades.GetPathTmp() + nameFilePdf;
            _logger.Info("Ya genero el nombre y antes de generar documento pdf " + file_pdf);
            // The file is created here with the four margin values, but content is only added
            // after AbrirPdf in GenerarPdf.
            pdf_documento.CrearPdfConMargenes(file_pdf, 16, 36, 16, 36);
            _logger.Info("Documento pdf creado en pdf_documento");
        }

        private void GenerarNombreExcel(string informe)
        {
            // Same naming pattern as the PDF with an .xlsx extension; nothing is written to disk
            // until SaveExcelFile.
            nameFileXls = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx";
            file_xls = Utilidades.GetPathTmp() + nameFileXls;
            _logger.Info("Ya genero el nombre y antes de generar documento xls " + file_xls);
            // A fresh workbook object is made on every call, so sheets from an earlier report are
            // not carried over.
            xls_document = new UtilidadesExcel();
            xls_document.SetNameFileXls(file_xls);
            _logger.Info("inicializado documento excel");
        }

        /// <summary>
        /// Método para generar la lista de usuarios en excell
        /// </summary>
        /// <returns>Devuelve el nombre del fichero</returns>
        public string GenerarXLS(string tipo_usuario, string where)
        {
            _logger.Debug("GenerarXLS Has Usuario Linea");
            this.GenerarNombreExcel("HasLineaUsuario");
            string tipoInforme = "";

            // The role key becomes the header of the name column; a key outside these four leaves
            // that header empty.
            switch (tipo_usuario)
            {
                case "propietario":
                    tipoInforme = "Propietario";
                    break;
                case "usuario_arrendatario":
                    tipoInforme = "Arrendatario";
                    break;
                case "usuario_agua":
                    tipoInforme = "Pag. Agua";
                    break;
                case "usuario_gastos":
                    tipoInforme = "Pag. Gastos";
                    break;
            }
            // The sheet has to exist before RellenarXls adds cells to it.
            xls_document.AddSheet("Has Por Linea");
            _logger.Debug("Recuperar Datos");

            // Excel rows are sorted by line first and then by surname and name, so all users of
            // one line sit together, unlike the PDF order.
            string OrderBy = "linea_hidraulica.nombre,usuario.apellido1,usuario.apellido2,usuario.nombre";
            recuperarDatosListado(tipo_usuario, where, OrderBy);

            _logger.Debug("Rellenar Xls");
            RellenarXls(tipoInforme);

            _logger.Debug("Cerrar Xls");
            // Saving writes the workbook to file_xls; the returned name is relative to the
            // temporary folder.
            xls_document.SaveExcelFile();

            _logger.Debug("Devolver nombre de fichero");
            return nameFileXls;
        }

        /// <summary>
        /// Writes the header in row index 1 and one row per record after it, so N records end at
        /// row N+1; columns are line, user name, irrigated area and precarious area.
        /// </summary>
        private void RellenarXls(string tipoInforme)
        {
            int rw = 1;

            _logger.Debug("Cabeceras");
            //LINEA / HAS / USUARIO
            xls_document.AddCellData(0, rw, CabLinea, true);
            xls_document.AddCellData(1, rw, tipoInforme, true);
            xls_document.AddCellData(2, rw, CabSupRiego, true);
            xls_document.AddCellData(3, rw, CabSupPrecario, true);
            rw++;

            _logger.Debug("Antes bucle");
            Hashtable registro;
            for (int i = 0; i < rsQuery.Count; i++)
            {
                registro = (Hashtable)rsQuery[i];
                // Display name is first surname, second surname and name joined by spaces; each
                // key must be present in the row or ToString fails.
                string valTipoinforme = registro["apellido1"].ToString() + " " + registro["apellido2"].ToString() + " " + registro["nombre"].ToString();
                string valLinea = registro["linea"].ToString();
                double supRiego = 0;
                double supPrecario = 0;
                // An empty sum, which comes from groups with no matching uso_agricola rows after
                // the left join, is left as 0 instead of being parsed.
                if (registro["sum_uso_agricola_superficie"].ToString().Length > 0)
                {
                    supRiego = double.Parse(registro["sum_uso_agricola_superficie"].ToString());
                }

                if (registro["sum_uso_precario_superficie"].ToString().Length > 0)
                {
                    supPrecario = double.Parse(registro["sum_uso_precario_superficie"].ToString());
                }

                //rellenar cuadro
                xls_document.AddCellData(0, rw, valLinea, false);
                xls_document.AddCellData(1, rw, valTipoinforme, false);
                // Areas go in as numbers with a display format, so the cell keeps a numeric value
                // rather than formatted text.
                xls_document.AddCellData(2, rw, supRiego, false, "#,0.0000");
                xls_document.AddCellData(3, rw, supPrecario, false, "#,0.0000");

                rw++;
            }
        }

        /// <summary>
        /// Método para generar la lista de usuarios en pdf
        /// </summary>
        /// <returns>Devuelve el nombre del fichero</returns>
        public string GenerarPdf(string tipo_usuario, string where, bool pieNumRiegos, bool datosUsuario)
        {
            _logger.Debug("GenerarPdf Has Usuario Linea");
            this.GenerarNombrePdf("HasUsuarioLinea");
            _logger.Debug("Cabecera");
            CabeceraInforme cabecera = new CabeceraInforme();
            string tipoInforme = "";
            // The leading space separates the role from the title, giving CabTitulo plus "
            // Propietario" for owners.
            switch (tipo_usuario)
            {
                case "propietario":
                    tipoInforme = " Propietario";
                    break;
                case "usuario_arrendatario":
                    tipoInforme = " Arrendatario";
                    break;
                case "usuario_agua":
                    tipoInforme = " Pag. Agua";
                    break;
                case "usuario_gastos":
                    tipoInforme = " Pag. Gastos";
                    break;
            }

            // Header and footer are attached before AbrirPdf, and the data is fetched only after
            // the document is open.
            cabecera.GenerateCabecera(CabTitulo + tipoInforme, nombreComunidad, cultura);
            cabecera.setCabeceraTabla();
            pdf_documento.SetHeaderFooter(cabecera);

            _logger.Debug("Abrir pdf");
            pdf_documento.AbrirPdf();

            _logger.Debug("Recuperar Datos");
            // PDF rows are sorted by user first, so the pages for one user's lines come one after
            // another.
            string OrderBy = "usuario.apellido1,usuario.apellido2,usuario.nombre,linea_hidraulica.nombre";
            recuperarDatosListado(tipo_usuario, where, OrderBy);

            _logger.Debug("Rellenar Pdf");
            RellenarPdf(pieNumRiegos, datosUsuario);

            _logger.Debug("Cerrar Pdf");
            pdf_documento.CerrarPdf();

            _logger.Debug("Devolver nombre de fichero");
            return nameFilePdf;
        }

        /// <summary>
        /// Turns each row of rsQuery into one page: a top table with community data left and user
        /// data right, a second table with campaign year, unit and the line totals, an optional
        /// blank irrigation form, then a page break. The datosUsuario flag adds address and phone
        /// lines; pieNumRiegos adds the form.
        /// </summary>
        private void RellenarPdf(bool pieNumRiegos, bool datosUsuario)
        {
            float[] widths;
            Hashtable registro;
            for (int i = 0; i < rsQuery.Count; i++)
            {
                registro = (Hashtable)rsQuery[i];

                // Tables are handled through integer handles; the inner tables are filled first
                // and then placed as cells of the outer one through GetTabla.
                int tabla1 = pdf_documento.CrearTabla(2);
                widths = new float[] { 50, 50 };
                pdf_documento.setAnchoDeColumnasTabla(tabla1, widths);
                ArrayList aligns = new ArrayList();
                aligns.Add("izquierda");
                aligns.Add("izquierda");
                pdf_documento.SetAlignTabla(tabla1, aligns);

                //celda datos comunidad y datos usuario
                int tablaIzq = pdf_documento.CrearTabla(1);
                widths = new float[] { 100 };
                pdf_documento.setAnchoDeColumnasTabla(tablaIzq, widths);
                aligns.Add("izquierda");
                pdf_documento.SetAlignTabla(tablaIzq, aligns);

                //datos comunidad
                ArrayList celdas = new ArrayList();
                celdas.Add(pdf_documento.CrearDatosCelda(obj_comunidad.GetNombre()));
                pdf_documento.SetColorCelda("blanco");
                // Colour and font size are state on pdf_documento that apply to the cells created
                // after them; the size is set back to 9 here for every record, after the form of
                // the previous record may have raised it to 16.
                pdf_documento.SetTamanyoFuente(9);
                pdf_documento.CrearCeldasSinBorde(tablaIzq, celdas);

                celdas = new ArrayList();
                celdas.Add(pdf_documento.CrearDatosCelda("C.I.F. " + obj_comunidad.GetNif()));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaIzq, celdas);

                //datos usuario
                int tablaDer = pdf_documento.CrearTabla(1);
                widths = new float[] { 100 };
                pdf_documento.setAnchoDeColumnasTabla(tablaDer, widths);
                aligns.Add("izquierda");

                celdas = new ArrayList();
                celdas.Add(pdf_documento.CrearDatosCelda(registro["apellido1"].ToString() + " " + registro["apellido2"].ToString() + " " + registro["nombre"].ToString()));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaDer, celdas);
                if (datosUsuario)
                {
                    celdas = new ArrayList();
                    celdas.Add(pdf_documento.CrearDatosCelda(registro["calle_numero"].ToString()));
                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.CrearCeldasSinBorde(tablaDer, celdas);
                    celdas = new ArrayList();
                    // Both phone fields are joined with a space, so a missing second phone leaves
                    // a trailing space.
                    celdas.Add(pdf_documento.CrearDatosCelda(registro["telefono"].ToString() + " " + registro["segundo_telefono"].ToString()));
                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.CrearCeldasSinBorde(tablaDer, celdas);
                }
                celdas = new ArrayList();
                celdas.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(tablaIzq)));
                celdas.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(tablaDer)));
                // tabla1 is closed only after both nested tables are placed in its two cells.
                pdf_documento.CrearCeldasSinBorde(tabla1, celdas);

                pdf_documento.CerrarTabla(tabla1);

                int tabla2 = pdf_documento.CrearTabla(2);
                widths = new float[] { 50, 50 };
                pdf_documento.setAnchoDeColumnasTabla(tabla2, widths);
                aligns = new ArrayList();
                aligns.Add("izquierda");
                aligns.Add("izquierda");
                pdf_documento.SetAlignTabla(tabla2, aligns);

                //celda campanya
                int tablaCampanya = pdf_documento.CrearTabla(1);
                widths = new float[] { 100 };
                pdf_documento.setAnchoDeColumnasTabla(tablaCampanya, widths);
                aligns.Add("izquierda");
                pdf_documento.SetAlignTabla(tablaCampanya, aligns);

                //datos de fecha valor
                DateTime fechaCampanya = DateTime.Now;
                celdas = new ArrayList();
                celdas.Add(pdf_documento.CrearDatosCelda(CabCampanya + " " , fechaCampanya.Year.ToString()));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaCampanya, celdas);
                celdas = new ArrayList();
                // The unit name comes from unidad_gestion through the line the group belongs to.
                celdas.Add(pdf_documento.CrearDatosCelda(registro["unidad"].ToString(), " "));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaCampanya, celdas);

                //celda cabecera sintesis
                int tablaCabecera = pdf_documento.CrearTabla(3);
                widths = new float[] { 50, 25, 25 };
                pdf_documento.setAnchoDeColumnasTabla(tablaCabecera, widths);
                aligns.Add("izquierda");
                pdf_documento.SetAlignTabla(tablaCabecera, aligns);

                //valores cabecera
                celdas = new ArrayList();
                celdas.Add(pdf_documento.CrearDatosCelda(CabLinea, " "));
                celdas.Add(pdf_documento.CrearDatosCelda(CabSupRiego, " "));
                celdas.Add(pdf_documento.CrearDatosCelda(CabSupPrecario, " "));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasArribaLateral(tablaCabecera, celdas);

                //valores de totales de líneas
                double supRiego = 0;
                double supPrecario = 0;
                // Same rule as the Excel sheet: an empty sum stays 0.
                if (registro["sum_uso_agricola_superficie"].ToString().Length > 0)
                {
                    supRiego = double.Parse(registro["sum_uso_agricola_superficie"].ToString());
                }

                if (registro["sum_uso_precario_superficie"].ToString().Length > 0)
                {
                    supPrecario = double.Parse(registro["sum_uso_precario_superficie"].ToString());
                }

                celdas = new ArrayList();
                celdas.Add(pdf_documento.CrearDatosCelda(registro["linea"].ToString()));
                // Areas are formatted with the Spanish culture and four decimals, for example 0.5
                // as "0,5000".
                celdas.Add(pdf_documento.CrearDatosCelda(supRiego.ToString("#,0.0000", cultura)));
                celdas.Add(pdf_documento.CrearDatosCelda(supPrecario.ToString("#,0.0000", cultura)));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.UnicasCeldas(tablaCabecera, celdas);

                //rellenar la segunda tabla
                celdas = new ArrayList();
                celdas.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(tablaCampanya)));
                celdas.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(tablaCabecera)));
                pdf_documento.CrearCeldasSinBorde(tabla2, celdas);

                pdf_documento.CerrarTabla(tabla2);

                //PIE
                //checkbox num riegos sin datos
                if (pieNumRiegos)
                {
                    // Blank form of five columns whose widths add up to 100: a label column and
                    // four empty columns for handwriting.
                    int tabla3 = pdf_documento.CrearTabla(5);
                    widths = new float[] { 14, 21.5f, 21.5f, 21.5f, 21.5f };
                    pdf_documento.setAnchoDeColumnasTabla(tabla3, widths);
                    aligns.Add("izquierda");
                    pdf_documento.SetAlignTabla(tabla3, aligns);

                    //valores columna principal de cultivo
                    celdas = new ArrayList();

                    celdas.Add(pdf_documento.CrearDatosCelda(CabCultivo, " "));
                    celdas.Add(pdf_documento.CrearDatosCelda(" "));
                    celdas.Add(pdf_documento.CrearDatosCelda(" "));
                    celdas.Add(pdf_documento.CrearDatosCelda(" "));
                    celdas.Add(pdf_documento.CrearDatosCelda(" "));

                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.SetTamanyoFuente(16);
                    pdf_documento.CrearCeldasArribaLateral(tabla3, celdas);

                    //valores columna principal de superficie
                    celdas = new ArrayList();
                    celdas.Add(pdf_documento.CrearDatosCelda(CabSuperficie, " "));
                    celdas.Add(pdf_documento.CrearDatosCelda(" "));
                    celdas.Add(pdf_documento.CrearDatosCelda(" "));
                    celdas.Add(pdf_documento.CrearDatosCelda(" "));
                    celdas.Add(pdf_documento.CrearDatosCelda(" "));

                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.SetTamanyoFuente(16);
                    pdf_documento.UnicasCeldas(tabla3, celdas);

                    pdf_documento.CerrarTabla(tabla3, 1);

                    //10 riegos, una tabla por riego
                    for (int j = 0; j < 10; j++)
                    {
                        tabla3 = pdf_documento.CrearTabla(5);
                        widths = new float[] { 14, 21.5f, 21.5f, 21.5f, 21.5f };
                        pdf_documento.setAnchoDeColumnasTabla(tabla3, widths);
                        aligns.Add("izquierda");
                        pdf_documento.SetAlignTabla(tabla3, aligns);

                        celdas = new ArrayList();

                        celdas.Add(pdf_documento.CrearDatosCelda((j + 1).ToString() + " " + CabRiego, " "));
                        celdas.Add(pdf_documento.CrearDatosCelda(" "));
                        celdas.Add(pdf_documento.CrearDatosCelda(" "));
                        celdas.Add(pdf_documento.CrearDatosCelda(" "));
                        celdas.Add(pdf_documento.CrearDatosCelda(" "));
                        pdf_documento.SetColorCelda("blanco");
                        pdf_documento.SetTamanyoFuente(16);
                        pdf_documento.CrearCeldasArribaLateral(tabla3, celdas);

                        celdas = new ArrayList();
                        celdas.Add(pdf_documento.CrearDatosCelda(CabCaudal, " "));
                        celdas.Add(pdf_documento.CrearDatosCelda(" "));
                        celdas.Add(pdf_documento.CrearDatosCelda(" "));
                        celdas.Add(pdf_documento.CrearDatosCelda(" "));
                        celdas.Add(pdf_documento.CrearDatosCelda(" "));
                        pdf_documento.SetColorCelda("blanco");
                        pdf_documento.SetTamanyoFuente(16);
                        pdf_documento.CrearCeldasArribaLateral(tabla3, celdas);

                        celdas = new ArrayList();
                        celdas.Add(pdf_documento.CrearDatosCelda(CabHoras, " "));
                        celdas.Add(pdf_documento.CrearDatosCelda(" "));
                        celdas.Add(pdf_documento.CrearDatosCelda(" "));
                        celdas.Add(pdf_documento.CrearDatosCelda(" "));
                        celdas.Add(pdf_documento.CrearDatosCelda(" "));
                        pdf_documento.SetColorCelda("blanco");
                        pdf_documento.SetTamanyoFuente(16);
                        pdf_documento.UnicasCeldas(tabla3, celdas);

                        pdf_documento.CerrarTabla(tabla3, 1);
                    }
                }
                // A page break follows every record, including the last one.
                pdf_documento.NuevaPagina();
            }
        }


        /// <summary>
        /// Método para recuperar todos los datos de los listados
        /// </summary>
        private void recuperarDatosListado(string tipo_usuario, string where, string orderBy)
        {

            // Selects the grouping columns plus the sums of agricultural and precarious area; the
            // sums are read back under the sum_uso_agricola_superficie and
            // sum_uso_precario_superficie keys.
            string select = " unidad_gestion.nombre as unidad, linea_hidraulica.id, linea_hidraulica.nombre as linea, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.calle_numero, usuario.telefono, usuario.segundo_telefono, sum(uso_agricola.superficie),";
            select += " sum(uso_precario.superficie) ";
            string from = " unidad_gestion, linea_hidraulica, secundario_linea, secundario_toma, punto_hidrante, rel_hidrante_parcela, parcela,";
            // The left joins keep a uso with no agricultural or precarious row, giving an empty
            // sum; the inner join on uso_activo keeps only usos that have an active entry.
            from += " uso left join uso_agricola ON uso.id = uso_agricola.id_uso left join uso_precario ON uso.id = uso_precario.id_uso inner join uso_activo ON uso.id = uso_activo.id_uso, usuario";
            // The chain runs from management unit through line, secondary, outlet, hydrant and the
            // hydrant-parcel link to the uso and its parcel; the string ends in AND so the role
            // case can add the last condition.
            string joins = " unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND secundario_linea.id = secundario_toma.id_secundario_linea ";
            joins += " AND secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante AND";
            joins += " parcela.id = uso.id_parcela AND";

            // Grouping on every non-aggregated column yields one row per user and line, with the
            // areas summed over all matching usos.
            string groupby = "unidad_gestion.nombre, linea_hidraulica.id, linea_hidraulica.nombre, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.calle_numero, usuario.telefono, usuario.segundo_telefono";

            string orden = orderBy;

            switch (tipo_usuario)
            {
                // Owners are linked through the parcel, while the other roles are linked through
                // the user column of the uso itself.
                case "propietario":
                    joins += " usuario.id = parcela.id_usuario_propietario";
                    break;
                case "usuario_arrendatario":
                    joins += " uso.id = uso_activo.id_uso AND uso.id_usuario_arrendatario = usuario.id";
                    break;
                case "usuario_agua":
                    joins += " uso.id = uso_activo.id_uso AND uso.id_usuario_agua = usuario.id";
                    break;
                case "usuario_gastos":
                    joins += " uso.id = uso_activo.id_uso AND uso.id_usuario_gastos = usuario.id";
                    break;
            }
            // where must not be null; an empty string applies no user filter, otherwise it is a
            // semicolon-separated list of user ids.
            if (where.Length > 0)
            {
                string[] id_listado_string = where.Split(';');
                string coma = " ";
                joins += " AND (";
                foreach (string id in id_listado_string)
                {
                    long idUsuario;
                    // Each part is parsed as a whole number and written back in invariant form;
                    // anything else, including an empty part, becomes "1 = 0" and matches nothing.
                    // For "12;ab;7" the filter is " AND ( usuario.id = 12 OR 1 = 0 OR usuario.id =
                    // 7)".
                    string condicion = long.TryParse(id, NumberStyles.Integer, CultureInfo.InvariantCulture, out idUsuario)
                        ? "usuario.id = " + idUsuario.ToString(CultureInfo.InvariantCulture)
                        : "1 = 0";
                    joins = joins + coma + condicion;
                    coma = " OR ";
                }
                joins += ")";
            }

            // The query parts go to the database helper inherited from CapaNegocioBase, and the
            // result replaces rsQuery for the next Rellenar call.
            database.SetSelect(select);
            database.SetFrom(from, "", "");
            database.SetWhere(joins);
            database.SetGroupBy(groupby);
            database.SetOrderBy(orden);
            this.rsQuery = database.EjecutaSelect();
        }
    }
}
