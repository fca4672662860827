/*
 * Builds an irrigation Gantt-style report for a date and time window, as a PDF or an XLSX file in
 * the temporary folder, and returns its file name. GanttVolumen first parses the window into the
 * shared fields fechaInicio and fechaFin and into the header strings. It then runs a grouped query
 * joining management units, hydrants, users and concessions, and keeps the rows in rsQuery. Then
 * it either builds the texts, the running header and the PDF table, or fills a worksheet. Both
 * fill methods derive start and end hours per row and call calcularConsumo, which counts minutes
 * one by one while skipping hours outside the unit's service and the configured day without
 * irrigation.
 */
using System;
using log4net;
using log4net.Core;
using System.Collections;
using System.Runtime.Remoting;
using System.Globalization;

using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections.Generic;

using QUAVALIO;

namespace QUAVALIO
{
    public class InformeGantt : CapaNegocioBase
	{
        #region Miembros

        //Clases utilidad documento Pdf y Excel seleccionado
        private Pdf pdf_documento;
        /// <summary>
        /// Created anew by GenerarNombreXLS for each spreadsheet report and null until then, so
        /// RellenarDatosGanttVolumenXLS needs that call to have run first.
        /// </summary>
        private UtilidadesExcel xls_document;

        //Define texto a mostrar en pdf dependiendo del idioma
        private string idioma;

        //Array con los valores de las cebeceras
        private ArrayList cabeceraInforme;
        /// <summary>
        /// Seven column titles filled by SetCabecerasGanttVolumen and added, in this order, as the
        /// header row of every seven-column PDF table.
        /// </summary>
        private ArrayList cabecerasDatos;

        /// <summary>
        /// Name of the XML resource that Utilidades.GetCadenaXml reads localized texts from; both
        /// text-loading methods set it to the same file before reading.
        /// </summary>
        private String file_xml;

        //Documento a generar de nombre y su path
        private String file_pdf;

        //Variables Parámetros
        private DateTime fechaInicio;
        /// <summary>
        /// Together with fechaInicio, holds the report window as full date and time, set by
        /// AsignarFechas; the fill methods compare each concession's start and end against these
        /// two values.
        /// </summary>
        private DateTime fechaFin;

        //Array résultado de la consulta
        private ArrayList rsQuery;

        //Saltos de lineal
        private bool saltopagina = true;

        private bool incHidrante = false;

        /// <summary>
        /// File name only, without folder, returned by GanttVolumen; file_pdf holds the same name
        /// with the temporary folder prepended, for the XLSX case as well.
        /// </summary>
        private String name_file = "";
        private String nombreComunidad = "";
        /// <summary>
        /// Spanish culture used to parse the incoming date and hour strings and to format the short
        /// dates in the header; es-ES reads short dates day first.
        /// </summary>
        private IFormatProvider cultura = null;

        /// <summary>
        /// Header texts for the window start and end, built by AsignarFechas and shared by the PDF
        /// running header and the XLS title cell.
        /// </summary>
        private String fechaInicioCab = "";
        private String fechaFinCab = "";

        /// <summary>
        /// Maps the one-letter day codes accepted by GanttVolumen to DayOfWeek, whose int values
        /// run from 0 for Sunday to 6 for Saturday; for example "X" gives Wednesday, stored as 3.
        /// </summary>
        private Dictionary<String, DayOfWeek> diasSemana = new Dictionary<string, DayOfWeek>() { { "D", DayOfWeek.Sunday }, { "L", DayOfWeek.Monday }, { "M", DayOfWeek.Tuesday }, { "X", DayOfWeek.Wednesday }, { "J", DayOfWeek.Thursday }, { "V", DayOfWeek.Friday }, { "S", DayOfWeek.Saturday } };
        /// <summary>
        /// Weekday, as the int of DayOfWeek, on which no irrigation minutes are counted; 8 matches
        /// no DayOfWeek value and means no such day was chosen, which calcularHoras and
        /// calcularMinutos test before skipping.
        /// </summary>
        private int diaSinRiego = 8;
        /// <summary>
        /// Any value other than exactly "PDF", compared case-sensitively, makes GanttVolumen
        /// produce an XLSX file instead.
        /// </summary>
        private string tipoDocumento = "PDF";

        private string pathUser = "";

        private static readonly ILog _logger = LogManager.GetLogger("InformeGantt");
        #endregion

        #region Constructor
        //Constructor
        public InformeGantt()
		{   
            // The true argument lets user overrides of the es-ES settings apply to every parse and
            // format that uses this culture.
            cultura = new CultureInfo("es-ES", true);
            //Idioma del informe

            //Documento a generar
            idioma = "es";
            // Only the PDF helper is created here; the Excel helper is created per report in
            // GenerarNombreXLS.
            pdf_documento = new Pdf();
			Comunidad comunidad = new Comunidad();
			comunidad.LoadComunidad();
            // The community name is loaded once at construction and prefixed with a space so it
            // follows the community label directly in the right-hand header cell.
            nombreComunidad = " " + comunidad.GetNombre();
		}
		#endregion
		/*********************************************************************************/
		#region Set Methods
        public void SetIncHidrante(bool valor)
		{
            this.incHidrante = valor;
		}
        public void SetSaltoPagina(bool valor)
        {
            // For the PDF only: true, the default, starts a new page with a repeated column header
            // when the management unit changes; false adds a blank separator instead.
            saltopagina = valor;
        }
        public void SetTipoDocumento(string valor)
        {
            this.tipoDocumento = valor;
        }
        public void SetPathUser(string valor)
        {
            this.pathUser = valor;
        }
		#endregion
		/*********************************************************************************/
		#region Public Methods

        /// <summary>
        /// Cargar los datos referentes a las columnas del informe
        /// </summary>
        private void SetCabecerasGanttVolumen()
        {
            //Fichero Xml a cargar segun el modelo
            file_xml = "InformeConsumoDiaVolumen.xml";
            //Array de cabeceras
            cabeceraInforme = new ArrayList();

            // Both lists are rebuilt on each call, so entries never accumulate across reports made
            // with the same instance.
            cabecerasDatos = new ArrayList();
            _logger.Debug("Recuperando datos del xml " + file_xml + " -- " + idioma);

            string cabTitulo = Utilidades.GetCadenaXml(file_xml, idioma, "CabTitulo");

            _logger.Debug("Cadena Recuperada " + cabTitulo);

            // Position matters: GenerarCabeceraGanttVolumen reads index 0 as the title, 1 as the
            // text placed before the date range and 3 as the community label.
            cabeceraInforme.Add(cabTitulo);
            cabeceraInforme.Add(Utilidades.GetCadenaXml(file_xml, idioma, "CabTituloFecha"));
            cabeceraInforme.Add(Utilidades.GetCadenaXml(file_xml, idioma, "CabY"));
            cabeceraInforme.Add(Utilidades.GetCadenaXml(file_xml, idioma, "CabComunidad"));

            // These seven entries must stay in the order of the seven cells added per row in
            // RellenarDatosGanttVolumen and of its seven column widths.
            cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml, idioma, "CabHidrante"));
            cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml, idioma, "CabUsuario"));
            cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml, idioma, "CabHoraInicioG"));
            cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml, idioma, "CabHoraFinG"));
            cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml, idioma, "Cabls"));
            cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml, idioma, "CabHoras"));
            cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml, idioma, "CabDiaFin"));
        }

        /// <summary>
        /// Dates and hours arrive as strings parsed with cultura; diaSinRiegoConf is "ninguno" or a
        /// key of diasSemana; filtroUnidades is empty or a SQL boolean condition and must not be
        /// null, since its Length is read.
        /// </summary>
        public string GanttVolumen(String tipoUsuario, String fechaInicio, String horaInicio, String fechaFin, String horaFin, String diaSinRiegoConf, String filtroUnidades)
        {
            // Runs first because the fechaInicio and fechaFin fields and the header strings it
            // sets are read by every later step.
            AsignarFechas(fechaInicio, horaInicio, fechaFin, horaFin);

            if (!diaSinRiegoConf.Equals("ninguno"))
            {
                // A code that is not a key of diasSemana throws KeyNotFoundException before any
                // query runs.
                this.diaSinRiego = (int)diasSemana[diaSinRiegoConf];
            }
            _logger.Debug("Asigno las horas y fechas con el formato adecuado");
            // With NoCurrentDateDefault an hour-only string gets the minimum DateTime date rather
            // than today, so only the time of day of the two hour values is used below.
            DateTime horaInicioDate = DateTime.Parse(horaInicio, cultura, DateTimeStyles.NoCurrentDateDefault);
            DateTime horaFinDate = DateTime.Parse(horaFin, cultura, DateTimeStyles.NoCurrentDateDefault);
            DateTime fechaFinDate = DateTime.Parse(fechaFin, cultura, DateTimeStyles.NoCurrentDateDefault);
            DateTime fechaInicioDate = DateTime.Parse(fechaInicio, cultura, DateTimeStyles.NoCurrentDateDefault);
            #region Consulta SQL
            string selectConsulta = " DISTINCT grafo_red.id_compuesta::integer,unidad_gestion.nombre as unidad, unidad_gestion.horas_servicio, unidad_gestion.hora_comienzo, unidad_gestion.hora_fin as ughora_fin,  linea_hidraulica.nombre as linea,";
            // The hidrante column is the part of punto_hidrante.nombre before the first match of
            // the pattern; ORDER BY refers to this alias.
            selectConsulta += " substring(punto_hidrante.nombre from 1 for (position(substring(punto_hidrante.nombre from '(-0.:..|-1.:..)') in punto_hidrante.nombre)-1)) as hidrante, punto_hidrante.descripcion,";
            selectConsulta += " punto_hidrante.hora_inicio as phora_inicio, punto_hidrante.hora_fin as phora_fin, concesion.nofestivo, concesion.riego_todo_dia,";
            selectConsulta += " usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser, unidad_gestion.id as idunidad, concesion.id, concesion.fecha_fin_uso,";
            selectConsulta += " concesion.fecha_inicio_uso, concesion.hora_fin_uso, concesion.hora_inicio_uso,";
            // The summed columns come back under keys such as sum_rel_concesion_uso_consumo_total,
            // which is how the fill methods read them.
            selectConsulta += " concesion.caudal_concedido, sum(rel_concesion_uso.horas_uso),";
            selectConsulta += " sum(rel_concesion_uso.dias_uso), sum(rel_concesion_uso.consumo_total)";

            string tablasConsulta = " unidad_gestion, linea_hidraulica, grafo_red, secundario_linea, secundario_toma, punto_hidrante,";
            tablasConsulta += " rel_hidrante_parcela, uso, usuario, rel_concesion_uso, concesion";

            string condicionesConsulta = " linea_hidraulica.id_unidad_gestion = unidad_gestion.id";
            condicionesConsulta += " AND linea_hidraulica.id = grafo_red.inferior";
            condicionesConsulta += " AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id";
            condicionesConsulta += " AND secundario_linea.id = secundario_toma.id_secundario_linea";
            condicionesConsulta += " AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea";
            condicionesConsulta += " AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
            condicionesConsulta += " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela";
            // "agua" links each use to its water user; any other value links it to the tenant, so
            // the same concession can list a different person.
            if (tipoUsuario == "agua")
			{
				condicionesConsulta += " AND usuario.id = uso.id_usuario_agua";
			}
			else
			{
				condicionesConsulta += " AND usuario.id = uso.id_usuario_arrendatario";
			}
			condicionesConsulta += " AND rel_concesion_uso.id_uso = uso.id";
			condicionesConsulta += " AND rel_concesion_uso.id_concesion = concesion.id";
            // The parentheses keep any OR inside the filter from escaping the chain of AND
            // conditions.
            if (filtroUnidades.Length > 0) condicionesConsulta += " AND (" + filtroUnidades + ")";
			// Keeps concessions whose period, start date plus start hour to end date plus end
			// hour, overlaps the window; the window literal uses the short date and time patterns
			// of the current thread culture, not cultura.
			condicionesConsulta += " AND (fecha_inicio_uso + hora_inicio_uso,fecha_fin_uso + hora_fin_uso) OVERLAPS";
			condicionesConsulta += " ('" + fechaInicioDate.ToShortDateString() + " " + horaInicioDate.ToShortTimeString() + "'::timestamp,'" + fechaFinDate.ToShortDateString() + " " + horaFinDate.ToShortTimeString() + "'::timestamp)";

            // Every non-aggregated selected column is grouped, so each row is one concession of
            // one user at one hydrant with its uses summed.
            string agrupacionConsulta = " unidad_gestion.nombre,linea_hidraulica.nombre,usuario.apellido1, usuario.apellido2, usuario.nombre";
            agrupacionConsulta += " ,punto_hidrante.nombre,punto_hidrante.descripcion";
            agrupacionConsulta += " ,unidad_gestion.id, concesion.id, concesion.fecha_fin_uso,concesion.fecha_inicio_uso, concesion.hora_fin_uso, concesion.hora_inicio_uso,concesion.caudal_concedido,punto_hidrante.hora_inicio, punto_hidrante.hora_fin, concesion.nofestivo, concesion.riego_todo_dia, grafo_red.id_compuesta::integer";

            // Rows come ordered by id_compuesta first and unit name second; the fill methods open
            // a new group whenever idunidad differs from the previous row's.
            string ordenConsulta = " grafo_red.id_compuesta::integer,unidad_gestion.nombre, linea_hidraulica.nombre, hidrante, usuario.apellido1, usuario.apellido2, usuario.nombre";
            #endregion
            database.SetSelect(selectConsulta);
            database.SetFrom(tablasConsulta, "", "");
            database.SetWhere(condicionesConsulta);
            database.SetGroupBy(agrupacionConsulta);
            database.SetOrderBy(ordenConsulta);
            // The result is a list of Hashtable rows keyed by column name or alias, which both
            // fill methods read by position.
            rsQuery = database.EjecutaSelect();
            // PDF order: create the file, load texts, build and register the running header, open
            // the document, add the table, close; the header is handed over before AbrirPdf and
            // before any row is written.
            if (tipoDocumento.Equals("PDF"))
            {
                GenerarNombrePdf("InformeGanttVolumen");
                SetCabecerasGanttVolumen();
                GenerarCabeceraGanttVolumen();
                pdf_documento.AbrirPdf();
                RellenarDatosGanttVolumen();
                _logger.Info("Documento pdf cerrado");
                pdf_documento.CerrarPdf();
            }
            else
            {
                // The XLS path needs no text lists or running header; its title and column names
                // are written as cells inside RellenarDatosGanttVolumenXLS.
                GenerarNombreXLS("InformeGanttVolumen");
                RellenarDatosGanttVolumenXLS();
                _logger.Debug("Cerrar Xls");
                xls_document.SaveExcelFile();
            }
			return name_file;
		}
        #endregion

        #region Miembros Privados
        
            private void GenerarNombreXLS(String informe)
            {
                // The name is the report key plus local time down to the second and .xlsx, so two
                // reports of the same kind made within one second share a name.
                name_file = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx";
                file_pdf = Utilidades.GetPathTmp() + name_file;
                _logger.Info("Ya genero el nombre y antes de generar documento XLS " + file_pdf);
                xls_document = new UtilidadesExcel();
                //Asignar el nombre del documento
                xls_document.SetNameFileXls(file_pdf);
                _logger.Info("inicializado documento excel");
                //Crear una worksheet
                xls_document.AddSheet(informe);
            }

            //Nombre fichero documento a generar y establecerlo
            private void GenerarNombrePdf(String informe)
            {
                // Same naming scheme with a .pdf extension; CrearPdf here must precede AbrirPdf in
                // GanttVolumen.
                name_file = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
                file_pdf = Utilidades.GetPathTmp() + name_file;
                _logger.Info("Ya genero el nombre y antes de generar documento pdf " + file_pdf);
                pdf_documento.CrearPdf(file_pdf);
                _logger.Info("Documento pdf creado en pdf_documento");
            }

            private void GenerarNombreXML()
            {
                // A fixed name, so every call points at the same file in the temporary folder.
                name_file = "turnoriego.xml";
                file_pdf = Utilidades.GetPathTmp() + name_file;
            }

            private void GenerarCabeceraGanttVolumen()
            {
                _logger.Info("Cabecera de todo el listado");

                // CrearTabla returns an integer handle; the variable is reused for the second
                // table only after GetTabla has fetched the first one.
                int tabla = pdf_documento.CrearTabla(2);

                ArrayList columnas = new ArrayList();
                _logger.Info("Asignar alineacion");
                // One alignment per column: title on the left, community on the right.
                columnas.Add("izquierda");
                columnas.Add("derecha");

                //Alineacion de las celdas de la tabla
                pdf_documento.SetAlignTabla(tabla, columnas);

                //Array con las columnas
                ArrayList celdasFila = new ArrayList();

                        String txtCelda = "";

                        //Titulo
                        _logger.Info("Celda de la izquierda");
                txtCelda = cabeceraInforme[0].ToString();
                        celdasFila.Add(pdf_documento.CrearDatosCelda(txtCelda));


                        _logger.Info("Celda derecha");
                
                        // Index 3 is the community label, paired with the community name loaded in
                        // the constructor.
                        txtCelda = cabeceraInforme[3].ToString();
                        celdasFila.Add(pdf_documento.CrearDatosCelda(txtCelda, nombreComunidad));

                        //Se asigna el color blanco a todas la celdas si no se especifica uno 
                        pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tabla, celdasFila);
                // Taken now, before tabla is overwritten by the next CrearTabla call.
                PdfPTable cabecera = pdf_documento.GetTabla(tabla);
                tabla = pdf_documento.CrearTabla(1);



                //Array con las columnas
                celdasFila = new ArrayList();
                
                txtCelda = "";

                //Titulo
                txtCelda = cabeceraInforme[1].ToString();
                // The date range uses fechaInicioCab and fechaFinCab, so AsignarFechas must have
                // run before this.
                celdasFila.Add(pdf_documento.CrearDatosCelda(txtCelda, " desde " + fechaInicioCab + " hasta " + fechaFinCab));

                //Se asigna el color blanco a todas la celdas si no se especifica uno 
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tabla, celdasFila);

                PdfPTable cabecera2 = pdf_documento.GetTabla(tabla);
                _logger.Info("Clase para cabecera del documento");
                GanttVolumenHeaderFooter headerFooter = new GanttVolumenHeaderFooter();
                //Asignar la cabecera y pie de pagina que se mostrara por pagina
                
                headerFooter.setCabeceraTabla(cabecera);
                // Both tables go to the same header object in this order: title row first, date
                // range second.
                headerFooter.setCabeceraTabla(cabecera2);
                _logger.Info("Asigno la cabecera al documento");
                pdf_documento.SetHeaderFooter(headerFooter);
            }

            /// <summary>
            /// Utilizado para la propuesta de turnos de riego y su modificacion por parte del comuner
            /// </summary>
            private void RellenarDatosGanttVolumenXLS()
            {
                
                // Row 1 holds the title, row 3 the column names and data starts on row 4; col
                // restarts at 0 for every data row.
                int row = 1;
                int col = 0;

                file_xml = "InformeConsumoDiaVolumen.xml";

                String titulo = Utilidades.GetCadenaXml(file_xml, idioma, "CabTitulo") + " desde " + fechaInicioCab + " hasta " + fechaFinCab;

                xls_document.AddCellData(col,row, titulo,true);

                row = row + 2;
                xls_document.AddCellData(col++, row, Utilidades.GetCadenaXml(file_xml, idioma, "CabHidrante"), true);
                xls_document.AddCellData(col++, row, Utilidades.GetCadenaXml(file_xml, idioma, "CabUsuario"), true);
                xls_document.AddCellData(col++, row, Utilidades.GetCadenaXml(file_xml, idioma, "CabHoraInicioG"), true);
                xls_document.AddCellData(col++, row, Utilidades.GetCadenaXml(file_xml, idioma, "CabHoraFinG"), true);
                xls_document.AddCellData(col++, row, Utilidades.GetCadenaXml(file_xml, idioma, "Cabls"), true);
                xls_document.AddCellData(col++, row, Utilidades.GetCadenaXml(file_xml, idioma, "CabHoras"), true);
                // Unlike the PDF, hours and minutes get separate numeric columns, giving eight
                // columns instead of seven.
                xls_document.AddCellData(col++, row, Utilidades.GetCadenaXml(file_xml, idioma, "CabMinutos"), true);
                xls_document.AddCellData(col++, row, Utilidades.GetCadenaXml(file_xml, idioma, "CabDiaFin"), true);
                
                
                Hashtable reg;
                int reg_index = 1;
                _logger.Info("Antes de recorrer registros " + rsQuery.Count.ToString());
                int unidadReg = 0;
                int unidadId = 0;
                // Running total of consumption for the current management unit, reset whenever the
                // unit changes.
                long consumoTotal = 0;
                ArrayList datosCelda;

                String nombreUsuario;
                double caudalSegundo;
                String[] fechaInicioUso;
                String[] horaInicioUso;
                DateTime inicioConcesion;

                String[] fechaUFinUso;
                String[] horaUFinUso;
                DateTime finConcesion;

                String tipoHidrante;
                String[] cadenaWc;

                String horaHidranteInicio;
                String horaHidranteFin;
                String horaUsuarioInicio;
                String horaUsuarioFin;

                int resInicioFinConsesion;
                int horaServicio;

                String[] fechaTHoraInicio;
                DateTime fechaTInicioServicioG;

                int resHoraFinHidrante;

                String horaFinServicioString;

                long[] horasMinutosConsumo;

                int caudalM3Dia;
                int caudalLitrosSeg;

                String strMinutosConsumo;
                long consumoTotalConc;

                bool consumoNoFestivo;

                String horaInicioServicioString;
                int resHoraInicio;

                String horaFinalConcesion;

                row++;
                // Walks the rows in query order; reg_index starts at 1, hence the -1 when indexing
                // rsQuery.
                while (reg_index <= rsQuery.Count)
                {
                    col = 0;
                    reg = (Hashtable) rsQuery[reg_index - 1];

                        // idunidad drives the grouping by management unit further down.
                        unidadId = Convert.ToInt32(reg["idunidad"].ToString());
                        _logger.Debug("antes de generar array list para los datos idUnidad " + unidadId.ToString());
                        nombreUsuario = reg["apellido1"].ToString() + " ";
                        nombreUsuario += reg["apellido2"].ToString() + " ";
                        nombreUsuario += reg["nombreuser"].ToString() + " ";

                        //Calculamos minutos de consumo por caudal
                        caudalSegundo = 0;
                        _logger.Info("Datos a convertir " + reg["caudal_concedido"].ToString() + " - " + reg["sum_rel_concesion_uso_dias_uso"].ToString() + " -" +reg["sum_rel_concesion_uso_horas_uso"].ToString());
                        caudalSegundo = Convert.ToDouble(reg["caudal_concedido"].ToString());
                        _logger.Info("Caudal mseg"  + caudalSegundo.ToString());
                        // The concession start is rebuilt from the text before the first space of
                        // the date column and the second space-separated piece of the hour column,
                        // so that text must contain a space; DateTime.Parse here uses the current
                        // thread culture.
                        fechaInicioUso = reg["fecha_inicio_uso"].ToString().Split(' ');
                        horaInicioUso = reg["hora_inicio_uso"].ToString().Split(' ');

                        inicioConcesion = DateTime.Parse(fechaInicioUso[0] + " " + horaInicioUso[1]);

                        fechaUFinUso = reg["fecha_fin_uso"].ToString().Split(' ');
                        horaUFinUso = reg["hora_fin_uso"].ToString().Split(' ');

                        finConcesion = DateTime.Parse(fechaUFinUso[0] + " " + horaUFinUso[1]);

                        tipoHidrante = reg["descripcion"].ToString();
                        cadenaWc = tipoHidrante.Split('-');

                        horaHidranteInicio = reg["phora_inicio"].ToString();
                        horaHidranteFin = reg["phora_fin"].ToString();

                        horaUsuarioInicio = horaHidranteInicio;
                        horaUsuarioFin = horaHidranteFin;
                        // If the concession starts at or after the window start, its own start
                        // time replaces the hydrant's start hour; otherwise the hydrant's hour is
                        // shown.
                        resInicioFinConsesion = DateTime.Compare(inicioConcesion, this.fechaInicio);
                        if (resInicioFinConsesion >= 0)
                        {
                            horaUsuarioInicio = inicioConcesion.ToShortTimeString();
                        }

                        horaServicio = int.Parse(reg["horas_servicio"].ToString());

                        // The start hour text must split on ':' into at least hour and minute; for
                        // "08:30" the counting start below becomes the window's first day at
                        // 08:30.
                        fechaTHoraInicio = horaUsuarioInicio.Split(':');

                        // Counting starts on the date of the window start, not on the concession's
                        // own start date, at the chosen start hour.
                        fechaTInicioServicioG = new DateTime(fechaInicio.Year, fechaInicio.Month, fechaInicio.Day, int.Parse(fechaTHoraInicio[0]), int.Parse(fechaTHoraInicio[1]), 0);
                        // An all-day concession counts 24 service hours, which turns off the
                        // service-hour skipping in calcularHoras and calcularMinutos, and shows
                        // "--" as its end hour.
                        if (bool.Parse(reg["riego_todo_dia"].ToString())) {
                            horaServicio = 24;
                            horaUsuarioFin = "--";
                        }

                        // Checked after the all-day case, so a concession ending before the window
                        // end shows its own end time even when it had been marked "--".
                        resHoraFinHidrante = DateTime.Compare(finConcesion, this.fechaFin);
                        if (resHoraFinHidrante < 0) {
                            horaUsuarioFin = finConcesion.ToShortTimeString();
                        }
                        
                        // The service end used for skipping is the unit's end hour, replaced by
                        // the user's end hour when one is known; in the "--" case horaServicio is
                        // 24, so the start hour put there must only parse, not limit.
                        horaFinServicioString = reg["ughora_fin"].ToString();
                        if (!horaUsuarioFin.Equals("--"))
                        {
                            horaFinServicioString = horaUsuarioFin;
                        }
                        else
                        {
                            if (horaServicio == 24)
                            {
                                horaFinServicioString = horaUsuarioInicio;
                            }

                        }

                        // When nofestivo is false and a day without irrigation is configured, that
                        // weekday is skipped while counting.
                        consumoNoFestivo = bool.Parse(reg["nofestivo"].ToString());
                        //Calculamos las horas y minutos de riego
                        horasMinutosConsumo = calcularConsumo(caudalSegundo, fechaTInicioServicioG, finConcesion, false, horaServicio, consumoNoFestivo, horaFinServicioString);

                        _logger.Info("Antes de celdas calculadas");

                        //Caudal m3 segundo a m3 dia
                        caudalM3Dia = Convert.ToInt32(Math.Round(caudalSegundo * 86400, 0));
                        _logger.Info("caudal " + caudalM3Dia);
                        // caudal_concedido is in m³/s; times 1000 and rounded it gives litres per
                        // second, so 0.015 becomes 15. The m³ per day value above would be 1296
                        // for that flow and is only logged.
                        caudalLitrosSeg = Convert.ToInt32(Math.Round(caudalSegundo * 1000, 0));
                        _logger.Info("caudal litros " + caudalLitrosSeg);
                        _logger.Info("horas " + horasMinutosConsumo[0].ToString());
                        _logger.Info("minutos " + horasMinutosConsumo[1].ToString());
                        strMinutosConsumo = Convert.ToString(horasMinutosConsumo[0]) + "h " + Convert.ToString(horasMinutosConsumo[1]) + "m";
                        // Summed consumption rounded to the nearest whole number; Double.Parse
                        // uses the current thread culture.
                        consumoTotalConc = (long)Math.Round(Double.Parse(reg["sum_rel_concesion_uso_consumo_total"].ToString()));

                        //Comprobación para salto de página
                        if (unidadReg != 0 && unidadReg != unidadId)
                        {
                            // On a change of unit after the first row, one empty spreadsheet row
                            // separates the groups; unidadReg equal to 0 stands for no row seen
                            // yet.
                            row++;
                            unidadReg = unidadId;
                            consumoTotal = 0;
                        }

                        if (unidadReg == 0)
                        {
                            // The first row only records its unit, so no separator appears before
                            // the first group.
                            unidadReg = unidadId;
                        }

                        consumoTotal = consumoTotal + consumoTotalConc;

                        horaInicioServicioString = horaHidranteInicio;
                        // Only when the concession starts and ends at the same instant does its
                        // start time replace the hydrant start hour in the last column.
                        resHoraInicio = DateTime.Compare(inicioConcesion, finConcesion);
                        if (resHoraInicio == 0)
                        {
                            horaInicioServicioString = inicioConcesion.ToShortTimeString();
                        }

                        horaFinalConcesion = finConcesion.ToShortTimeString();
                        datosCelda = new ArrayList();
                        _logger.Info("Antes de crear celdas datos");
                        _logger.Info("Antes de crear celdas datos");
                        xls_document.AddCellData(col++,row,reg["hidrante"].ToString(),false);
                        xls_document.AddCellData(col++, row, nombreUsuario, false);

                        xls_document.AddCellData(col++, row, horaUsuarioInicio, false);
                        xls_document.AddCellData(col++, row, horaUsuarioFin, false);
                        xls_document.AddCellData(col++, row, caudalLitrosSeg, false, "#,0");

                        xls_document.AddCellData(col++, row, (double)horasMinutosConsumo[0], false, "#,0");
                        xls_document.AddCellData(col++, row, (double)horasMinutosConsumo[1], false, "#,0");

                        // Last column: the concession's end date, then the start hour and the
                        // concession's end time, as in a date followed by "08:00 - 20:00".
                        xls_document.AddCellData(col++, row,  finConcesion.ToShortDateString() + " " + horaInicioServicioString + " - " + horaFinalConcesion, false);

                        reg_index++;
                        row++;
                }

                _logger.Info("fin de bucle datos");

                
		    }

            private void RellenarDatosGanttVolumen()
            {
                

                //Crear tabla
                int tabla = -1;
               
                    // Seven columns, matching the seven texts in cabecerasDatos and the seven
                    // relative widths below, which add up to 98.
                    tabla = pdf_documento.CrearTabla(7);
                    //Tamaño de las columnas
                    float[] widths = new float[] { 17f, 29f, 9f, 9f, 6f, 9f, 19f };
                    pdf_documento.setAnchoDeColumnasTabla(tabla, widths);

                    //Titulos columnas
                    pdf_documento.SetTamanyoFuenteGrande();
                    ArrayList celdasFila = new ArrayList();
                    _logger.Info("Antes de celdas cabeceras");
                    foreach (String celdaC in cabecerasDatos)
                    {
                        _logger.Info("Recorro cabecera y asigno celda " + celdaC);
                        celdasFila.Add(pdf_documento.CrearDatosCelda(celdaC));
                    }
                    pdf_documento.SetColorCelda("blanco");
                    _logger.Info("Antes de celdas CrearCeldasSinBorde");

            // The header row list celdasFila is kept and added again to every new table opened
            // after a page break.
            pdf_documento.CeldasBordeAbajo(tabla, celdasFila);

                
                

                Hashtable reg;
                int reg_index = 1;
                _logger.Info("Antes de recorrer registros " + rsQuery.Count.ToString());
                int unidadReg = 0;
                int unidadId = 0;
                long consumoTotal = 0;
                ArrayList datosCelda;

                String nombreUsuario;
                double caudalSegundo;
                String[] fechaInicioUso;
                String[] horaInicioUso;
                DateTime inicioConcesion;

                String[] fechaUFinUso;
                String[] horaUFinUso;
                DateTime finConcesion;

                String tipoHidrante;
                String[] cadenaWc;

                String horaHidranteInicio;
                String horaHidranteFin;
                String horaUsuarioInicio;
                String horaUsuarioFin;

                int resInicioFinConsesion;
                int horaServicio;

                String[] fechaTHoraInicio;
                DateTime fechaTInicioServicioG;

                int resHoraFinHidrante;

                String horaFinServicioString;

                long[] horasMinutosConsumo;

                int caudalM3Dia;
                int caudalLitrosSeg;

                String strMinutosConsumo;
                long consumoTotalConc;

                bool consumoNoFestivo;

                String horaInicioServicioString;
                int resHoraInicio;

                String horaFinalConcesion;

                // Same per-row derivations as the spreadsheet version; an empty result leaves the
                // table with only its header row.
                while (reg_index <= rsQuery.Count)
                {
                    reg = (Hashtable)rsQuery[reg_index - 1];

                    unidadId = Convert.ToInt32(reg["idunidad"].ToString());
                    _logger.Debug("antes de generar array list para los datos idUnidad " + unidadId.ToString());
                    nombreUsuario = reg["apellido1"].ToString() + " ";
                    nombreUsuario += reg["apellido2"].ToString() + " ";
                    nombreUsuario += reg["nombreuser"].ToString() + " ";

                    //Calculamos minutos de consumo por caudal
                    caudalSegundo = 0;
                    _logger.Info("Datos a convertir " + reg["caudal_concedido"].ToString() + " - " + reg["sum_rel_concesion_uso_dias_uso"].ToString() + " -" + reg["sum_rel_concesion_uso_horas_uso"].ToString());
                    caudalSegundo = Convert.ToDouble(reg["caudal_concedido"].ToString());
                    _logger.Info("Caudal mseg" + caudalSegundo.ToString());
                    fechaInicioUso = reg["fecha_inicio_uso"].ToString().Split(' ');
                    horaInicioUso = reg["hora_inicio_uso"].ToString().Split(' ');

                    inicioConcesion = DateTime.Parse(fechaInicioUso[0] + " " + horaInicioUso[1]);

                    fechaUFinUso = reg["fecha_fin_uso"].ToString().Split(' ');
                    horaUFinUso = reg["hora_fin_uso"].ToString().Split(' ');

                    finConcesion = DateTime.Parse(fechaUFinUso[0] + " " + horaUFinUso[1]);

                    tipoHidrante = reg["descripcion"].ToString();
                    cadenaWc = tipoHidrante.Split('-');

                    horaHidranteInicio = reg["phora_inicio"].ToString();
                    horaHidranteFin = reg["phora_fin"].ToString();

                    horaUsuarioInicio = horaHidranteInicio;
                    horaUsuarioFin = horaHidranteFin;
                    resInicioFinConsesion = DateTime.Compare(inicioConcesion, this.fechaInicio);
                    if (resInicioFinConsesion >= 0)
                    {
                        horaUsuarioInicio = inicioConcesion.ToShortTimeString();
                    }

                    horaServicio = int.Parse(reg["horas_servicio"].ToString());

                    fechaTHoraInicio = horaUsuarioInicio.Split(':');

                    // As in the spreadsheet version, counting starts on the window's first day at
                    // the chosen start hour.
                    fechaTInicioServicioG = new DateTime(fechaInicio.Year, fechaInicio.Month, fechaInicio.Day, int.Parse(fechaTHoraInicio[0]), int.Parse(fechaTHoraInicio[1]), 0);
                    if (Boolean.Parse(reg["riego_todo_dia"].ToString()))
                    {
                        horaServicio = 24;
                        horaUsuarioFin = "--";
                    }

                    resHoraFinHidrante = DateTime.Compare(finConcesion, this.fechaFin);
                    if (resHoraFinHidrante < 0)
                    {
                        horaUsuarioFin = finConcesion.ToShortTimeString();
                    }

                    horaFinServicioString = reg["ughora_fin"].ToString();
                    if (!horaUsuarioFin.Equals("--"))
                    {
                        horaFinServicioString = horaUsuarioFin;
                    }
                    else
                    {
                        if (horaServicio == 24)
                        {
                            horaFinServicioString = horaUsuarioInicio;
                        }

                    }
                    consumoNoFestivo = Boolean.Parse(reg["nofestivo"].ToString());
                    //Calculamos las horas y minutos de riego
                    horasMinutosConsumo = calcularConsumo(caudalSegundo, fechaTInicioServicioG, finConcesion, false, horaServicio, consumoNoFestivo, horaFinServicioString);

                    _logger.Info("Antes de celdas calculadas");

                    //Caudal m3 segundo a m3 dia
                    caudalM3Dia = Convert.ToInt32(Math.Round(caudalSegundo * 86400, 0));
                    _logger.Info("caudal " + caudalM3Dia);
                    caudalLitrosSeg = Convert.ToInt32(Math.Round(caudalSegundo * 1000, 0));
                    _logger.Info("caudal litros " + caudalLitrosSeg);
                    _logger.Info("horas " + horasMinutosConsumo[0].ToString());
                    _logger.Info("minutos " + horasMinutosConsumo[1].ToString());
                    strMinutosConsumo = Convert.ToString(horasMinutosConsumo[0]) + "h " + Convert.ToString(horasMinutosConsumo[1]) + "m";
                    consumoTotalConc = (long)Math.Round(Double.Parse(reg["sum_rel_concesion_uso_consumo_total"].ToString()));

                    //Comprobación para salto de página
                    if (unidadReg != 0 && unidadReg != unidadId)
                    {
                        // With page breaks on, the current table is closed, a new page started and
                        // a fresh seven-column table opened with the same widths and header row.
                        if (saltopagina)
                        {
                            pdf_documento.SetTamanyoFuenteGrande();
                            pdf_documento.CerrarTabla(tabla, 1);
                            pdf_documento.NuevaPagina();

                            //Crear tabla
                                
                                tabla = pdf_documento.CrearTabla(7);
                                
                                //Tamaño de las columnas
                                pdf_documento.setAnchoDeColumnasTabla(tabla, widths);

                            

                            pdf_documento.CeldasBordeAbajo(tabla, celdasFila);
                        }
                        else
                        {
                            datosCelda = new ArrayList();
                            // Without page breaks, a blank cell built with 7 as its third argument
                            // separates the units inside the same table.
                            datosCelda.Add(pdf_documento.CrearDatosCelda(" ", " ", 7));
                            pdf_documento.CrearCeldasSinBorde(tabla, datosCelda);
                        }

                        unidadReg = unidadId;
                        consumoTotal = 0;
                    }

                    if (unidadReg == 0)
                    {
                        unidadReg = unidadId;
                    }


                    consumoTotal = consumoTotal + consumoTotalConc;

                    horaInicioServicioString = horaHidranteInicio;
                    resHoraInicio = DateTime.Compare(inicioConcesion, finConcesion);
                    if (resHoraInicio == 0)
                    {
                        horaInicioServicioString = inicioConcesion.ToShortTimeString();
                    }

                    horaFinalConcesion = finConcesion.ToShortTimeString();
                    datosCelda = new ArrayList();
                    _logger.Info("Antes de crear celdas datos");
                    pdf_documento.SetTamanyoFuenteGrande();
                    datosCelda.Add(pdf_documento.CrearDatosCelda(reg["hidrante"].ToString()));
                    datosCelda.Add(pdf_documento.CrearDatosCelda(nombreUsuario));

                    datosCelda.Add(pdf_documento.CrearDatosCelda(horaUsuarioInicio));
                    datosCelda.Add(pdf_documento.CrearDatosCelda(horaUsuarioFin));
                    // Flow in l/s with thousands grouping from "#,0"; hours and minutes share the
                    // next cell, as in "5h 30m".
                    datosCelda.Add(pdf_documento.CrearDatosCelda(caudalLitrosSeg.ToString("#,0")));

                    datosCelda.Add(pdf_documento.CrearDatosCelda(strMinutosConsumo));

                    datosCelda.Add(pdf_documento.CrearDatosCelda(finConcesion.ToShortDateString() + " " + horaInicioServicioString + " - " + horaFinalConcesion));
                    
                    reg_index++;
                    // The row's cells are added once all seven are built, in the order of the
                    // column titles.
                    pdf_documento.CrearCeldasSinBorde(tabla, datosCelda);
                }


                _logger.Info("fin de bucle datos");

                // Closes the last open table; after page breaks this is the table opened for the
                // final unit.
                pdf_documento.CerrarTabla(tabla, 1);
            }

        /// <summary>
        /// Parses date plus " " plus hour with cultura into fechaInicio and fechaFin and builds
        /// both header strings; an unparseable string throws FormatException and stops the report
        /// before the query.
        /// </summary>
        private void AsignarFechas(String fechaInicio, String horaInicio, String fechaFin, String horaFin)
        {
            //Parseamos la fecha sin la hora
            DateTime fechaInicioDate = DateTime.Parse(fechaInicio, cultura, DateTimeStyles.NoCurrentDateDefault);
            DateTime fechaFinDate = DateTime.Parse(fechaFin, cultura, DateTimeStyles.NoCurrentDateDefault);
            DateTime horaInicioDate = DateTime.Parse(horaInicio, cultura, DateTimeStyles.NoCurrentDateDefault);
            DateTime horaFinDate = DateTime.Parse(horaFin, cultura, DateTimeStyles.NoCurrentDateDefault);
            //Asignamos las fechas por defecto con la fecha
            this.fechaInicio = DateTime.Parse(fechaInicio+" "+horaInicio, cultura, DateTimeStyles.NoCurrentDateDefault);
            this.fechaFin = DateTime.Parse(fechaFin + " " + horaFin, cultura, DateTimeStyles.NoCurrentDateDefault);
            //Asignamos dato para las cabeceras de Informe
            fechaInicioCab = fechaInicioDate.ToString("d",cultura) + " a las " + horaInicio;
            // The "d" format with es-ES gives the short day-first date, followed by " a las " and
            // the hour text exactly as received.
            fechaFinCab = fechaFinDate.ToString("d", cultura) + " a las " + horaFin;
        }

        /// <summary>
        /// A flow of exactly 15 l/s counts as 1200 m³ a day; any other flow as l/s divided by 3
        /// times 250. For 20 l/s this gives 1667 m³ a day, and 12 hours give 1667 × 12 / 24 = 833
        /// with integer division.
        /// </summary>
        private long calcularConsumoRedondeado(double caudalm3seg, DateTime inicioConcesion, DateTime finConcesion, long horasConcesion)
        {
            long consume = 0;
            //Cálculos de consumo para ajustarlo a las marcas de agua
            double caudalMSeg = caudalm3seg * 1000;

            long consumoDia = Convert.ToInt64(caudalm3seg * 86400);
            _logger.Info("Calculado el consumoDia");
            //Empezamos ajuste de caudal != 15 l/s en el consumo
            //Colocamos que es 250 litros ya que no nos interesa la media, coger la parte entera
            _logger.Info("Entro en ajustar caudal para el consumo");

            if (caudalMSeg != 15)
            {
                //Se calcula el caudal en m3
                consumoDia = Convert.ToInt64(caudalMSeg / 3 * 250);
            }
            else
            {
                consumoDia = 1200;
                //Si se esta regando con 15 l/s el consumo es 1200 m3 al dia
            }

            //Calculo del consumo según el caudal m3
            consume = Convert.ToInt64(consumoDia * horasConcesion / 24);

            return consume;
        }

        /// <summary>
        /// Returns whole hours, leftover minutes and a volume. Both counts walk the same interval
        /// with the same skipping rules, so together they give the total counted minutes, e.g. 330
        /// minutes give 5 and 30; the volume uses the whole hours only.
        /// </summary>
        private long[] calcularConsumo(double caudalm3seg, DateTime inicioConcesion, DateTime finConcesion, bool ajustarCaudal, int horasServicio, bool noFestivo, String ugHoraFin)
        {
            long[] consumoCalculado = new long[3];
            // ugHoraFin only supplies the hour and minute at which service ends; with
            // NoCurrentDateDefault its date part plays no role.
            DateTime ugHoraFinD = DateTime.Parse(ugHoraFin,cultura,DateTimeStyles.NoCurrentDateDefault);
            long horasConcesion = calcularHoras(inicioConcesion, finConcesion, horasServicio, noFestivo, ugHoraFinD);
            long minutosObjeto = calcularMinutos(inicioConcesion, finConcesion, horasServicio, noFestivo, ugHoraFinD);
            //Cálculos de consumo para ajustarlo a las marcas de agua
            double caudalMSeg = caudalm3seg * 1000;
            //Primero calculamos el consumo día
            long consumoDia = Convert.ToInt64(caudalm3seg * 86400);
            _logger.Info("Calculado el consumoDia");
            //Comprobamos si ajustamos el caudal segundo a 15 l/s para el cálculo de consumo
            if (ajustarCaudal)
            {
                //Empezamos ajuste de caudal != 15 l/s en el consumo
                //Colocamos que es 250 litros ya que no nos interesa la media, coger la parte entera
                _logger.Info("Entro en ajustar caudal para el consumo");
                // Both fill methods pass false, so there the daily volume is simply the flow times
                // 86400 seconds.
                consumoDia = Convert.ToInt64((caudalMSeg) / 3  * 250);
            }
            //Asignamos el calculado a los horas y minutos de consumo
            consumoCalculado[0] = horasConcesion;
            consumoCalculado[1] = minutosObjeto;
            //Calculo del consumo según el caudal m3
            consumoCalculado[2] = Convert.ToInt64(consumoDia * horasConcesion / 24);

            return consumoCalculado;
        }

        /// <summary>
        /// Milliseconds since the Unix epoch of the value's UTC form, rounded to the nearest;
        /// ToUniversalTime treats a value of unspecified kind as local time.
        /// </summary>
        private long GetTime(DateTime valueDate)
        {
            long time = 0;
            DateTime origin = new DateTime(1970, 1, 1);
            time = (long)((valueDate.ToUniversalTime() - origin).TotalMilliseconds + 0.5);
            return time;
        }

        private long calcularHoras (DateTime dateIni, DateTime dateEnd, int horasServicio, bool noFestivo, DateTime horafinservicio)
        {
            _logger.Debug("Hora de fin de servicio unidad de gestion " + horafinservicio.Hour.ToString() + ":" + horafinservicio.Minute.ToString());
            bool zonaHorariaOk = true;
            int diffHoras = 0;
            // Offsets in minutes at start and end; they differ when the interval crosses a change
            // of local offset, e.g. +1 h and +2 h give 60 and 120.
            int difIniZona = new DateTimeOffset(dateIni).Offset.Hours*60;
            int difFinZona = new DateTimeOffset(dateEnd).Offset.Hours * 60;
            _logger.Debug("Time Zone offset INI " + new DateTimeOffset(dateIni).Offset.Hours.ToString() + " " + difIniZona.ToString());
            _logger.Debug("Time Zone offset END " + new DateTimeOffset(dateEnd).Offset.Hours.ToString() + " " + difFinZona.ToString());
            if (difIniZona != difFinZona)
            {
                // The difference, 60 in that example, is added to the minute count after the loop.
                diffHoras = difFinZona - difIniZona;
                _logger.Debug("Diferencia zona " + diffHoras.ToString());
                zonaHorariaOk = false;
            }
            long gmtIni = GetTime(dateIni);
            long gmtEnd = GetTime(dateEnd);

            // For a unit serving 16 hours this is 960, leaving minutosRestaHoras = 1440 - 960 =
            // 480 minutes of each day outside service.
            int horasAMinutos = horasServicio*60;
            int milisegundosAhoras = 60000;
            int horaAminutos = 1440;
            int minutosRestaHoras = 1440 - horasAMinutos;
            int minutosSuma = 0;
            int objetoMinutos = 0;
            int j = 0;

            // Each step counts one minute; the UTC milliseconds and the local DateTime move
            // together, so clock checks use local time while the loop end uses elapsed time. An
            // end at or before the start counts nothing.
            while (gmtIni < gmtEnd)
            {
                gmtIni = gmtIni + milisegundosAhoras;
                dateIni = dateIni.AddMinutes(1);
                objetoMinutos++;
                _logger.Debug("Total Minutos " + objetoMinutos + " Fecha Ini " + dateIni.ToShortDateString() + " Fecha Fin " + dateEnd.ToShortDateString());
                // Skipping only applies when the unit serves fewer than 24 hours, so an all-day
                // concession counts every minute.
                if (horasAMinutos < horaAminutos)
                {
                    // Once the clock passes the service end minute within its hour, the
                    // off-service minutes are jumped; with service ending at 22:00 and 480 minutes
                    // off, the step reaching 22:01 is counted and the walk resumes at 06:01.
                    if (dateIni.Hour == horafinservicio.Hour && dateIni.Minute > horafinservicio.Minute)
                    {
                        gmtIni = gmtIni + minutosRestaHoras * milisegundosAhoras;
                        dateIni = dateIni.AddMinutes(minutosRestaHoras);
                        minutosSuma++;
                    }
                    else
                    {
                        // The rest-day check only runs in steps that did not just jump; a minute
                        // falling on that weekday is counted and then a full 1440 minutes are
                        // jumped, resuming at the same clock time next day.
                        if (!noFestivo && diaSinRiego != 8)
                        {
                            _logger.Debug("Dia sin riego se cumple");
                            int diao = (int)dateIni.DayOfWeek;
                            _logger.Debug("Dia Act " + diao.ToString());
                            if(diao == diaSinRiego)
                            {
                                _logger.Debug("Entro en condicion coincide el dia ");
                                gmtIni = gmtIni + horaAminutos * milisegundosAhoras;
                                dateIni = dateIni.AddMinutes(horaAminutos);
                            }
                        }
                    }
                }
            }
            
            if (!zonaHorariaOk)
            {
                objetoMinutos = objetoMinutos + diffHoras;
            }
            _logger.Debug("Total minutos final " + objetoMinutos.ToString());
            // Integer division already drops the remainder, so 330 minutes give h = 5;
            // calcularMinutos returns the leftover minutes.
            long h = (long)Math.Floor((double)(objetoMinutos / 60));
            long m = (long)Math.Floor((double)(objetoMinutos % 60));
            _logger.Debug("Total Horas " + h);

            return h;
        }

        /// <summary>
        /// Repeats the walk of calcularHoras with the same skipping rules and returns only the
        /// minutes beyond whole hours, 30 for 330 counted minutes.
        /// </summary>
        private long calcularMinutos(DateTime dateIni, DateTime dateEnd, int horasServicio, bool noFestivo, DateTime horafinservicio)
        {
            bool zonaHorariaOk = true;
            int diffMinutos = 0;
            int difIniZona = new DateTimeOffset(dateIni).Offset.Hours / 60;
            int difFinZona = new DateTimeOffset(dateEnd).Offset.Hours / 60;
            if (difIniZona != difFinZona)
            {
                diffMinutos = difIniZona - difFinZona;
                zonaHorariaOk = false;
            }

            long gmtIni = GetTime(dateIni);
            long gmtEnd = GetTime(dateEnd);

            int horasAMinutos = horasServicio * 60;
            int milisegundosAhoras = 60000;
            int horaAminutos = 1440;
            int minutosRestaHoras = 1440 - horasAMinutos;
            int minutosSuma = 0;
            int objetoMinutos = 0;
            int j = 0;
            while (gmtIni < gmtEnd)
            {
                gmtIni = gmtIni + milisegundosAhoras;
                dateIni = dateIni.AddMinutes(1);
                objetoMinutos++;
                if (horasAMinutos < horaAminutos)
                {
                    if (dateIni.Hour == horafinservicio.Hour && dateIni.Minute > horafinservicio.Minute)
                    {
                        gmtIni = gmtIni + minutosRestaHoras * milisegundosAhoras;
                        dateIni = dateIni.AddMinutes(minutosRestaHoras);
                        minutosSuma++;
                    }
                    else
                    {
                        if (!noFestivo && diaSinRiego != 8)
                        {
                            int diao = (int)dateIni.DayOfWeek;
                            if (diao == diaSinRiego)
                            {
                                gmtIni = gmtIni + horaAminutos * milisegundosAhoras;
                                dateIni = dateIni.AddMinutes(horaAminutos);
                            }
                        }
                    }
                }
            }

            if (!zonaHorariaOk)
            {
                objetoMinutos = objetoMinutos + diffMinutos;
            }
            long h = (long)Math.Floor((double)(objetoMinutos / 60));
            long m = (long)Math.Floor((double)(objetoMinutos % 60));

            return m;
        }

        #endregion
    }
    }
