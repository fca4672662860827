/*
 * Builds water-consumption reports for irrigation concessions. Each public report method runs one
 * grouped SQL query through the database object and stores the rows in rsQuery. It then writes
 * them to the temporary directory as a PDF, an Excel workbook or, in DiaVolumen only, an XML file,
 * and returns just the file name. The Set* methods must be called before a report method, because
 * incHidrante, saltopagina and tipoDocumento change the query, the layout and the format. The PDF
 * path needs this order: create the file, load the header texts, build the page header, open, fill
 * the rows, close. Hours and volumes come from calcularHoras, which clips each concession to the
 * window stored by AsignarFechas.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Xml.Linq;
using log4net;

namespace QUAVALIO{
	/*
		Clase InformeConsumo. Realizar informes de los listados sobre el uso de agua. 
		La presentacion en html y pdf. El informe pdf se genera con la libreria iTextSharp <www.itextpdf.com>
		Extiende de la clase CapaNegocioBase --> Lee de filesystem o de BBDD y escribe en los distintos medios.
		Ent:  Se llama a la clase con los datos necesarios para generar la salida objetivo
			  El resto de los datos son cargados desde la propia clase
		Sal: Se genera un fichero de salida que el llamador al metodo deberá guardar/tratar.
			Opcionalmente tambien se puede realizar el tratamiento aqui.
	 */
	
public class InformeConsumo:CapaNegocioBase {
	/// <summary>
	/// One log4net logger shared by all instances. Many steps log at Info level, including values
	/// for every row, so report runs are verbose at that level.
	/// </summary>
	private static readonly ILog _logger = LogManager.GetLogger("InformeConsumo");
	
	/// <summary>
	/// Created once in the constructor and reused by every PDF report of this instance.
	/// GenerarNombrePdf points it at a new file through CrearPdf before AbrirPdf is called.
	/// </summary>
	private Pdf pdf_documento;
	/// <summary>
	/// Null until GenerarNombreXLS creates it for an Excel report. AddCellData and SaveExcelFile
	/// must only run after that.
	/// </summary>
	private UtilidadesExcel xls_document;
	/// <summary>
	/// Language key passed with file_xml to Utilidades.GetCadenaXml to pick the header texts. The
	/// constructor sets it to "es" and nothing else in this class changes it.
	/// </summary>
	private string idioma;
	/// <summary>
	/// Report-level texts read by position: the header builders use fixed indexes ([0], [1], [3] or
	/// [0], [1], [2]), so the order of the Add calls in the SetCabeceras* methods must stay as it
	/// is.
	/// </summary>
	private ArrayList cabeceraInforme;
	/// <summary>
	/// Column titles, one per table column. The fill methods turn each one into a header cell, so
	/// their count must equal the column count passed to CrearTabla (7, 4 or 8).
	/// </summary>
	private ArrayList cabecerasDatos;
	/// <summary>
	/// Name of the text resource handed to Utilidades.GetCadenaXml. Each SetCabeceras* method and
	/// each Excel fill method overwrites it before reading texts.
	/// </summary>
	private string file_xml;
	/// <summary>
	/// Full output path (temporary directory plus name_file) for every format, not only PDF. The
	/// Excel and XML writers also write to this path.
	/// </summary>
	private string file_pdf;
	/// <summary>
	/// Report window, set by AsignarFechas from the caller's date and hour strings. calcularHoras
	/// clips each concession to it.
	/// </summary>
	private DateTime fechaInicio, fechaFin;
	/// <summary>
	/// Rows of the last query, one Hashtable per row, keyed by column alias such as "unidad",
	/// "idunidad", "caudal_concedido" or "sum_rel_concesion_uso_consumo_total". Every report call
	/// replaces it.
	/// </summary>
	private ArrayList rsQuery;
	/// <summary>
	/// es-ES culture, used to parse the caller's dates and to format consumption figures. Parse and
	/// format calls made without it use the thread's current culture.
	/// </summary>
	private IFormatProvider cultura;
	/// <summary>
	/// When true, the PDF fill starts a new table on a new page at each change of management unit
	/// and prints a total for each unit. When false, all rows share one table and the closing total
	/// covers them all.
	/// </summary>
	private bool saltopagina = true;
	/// <summary>
	/// When true, DiaVolumen adds the hydrant to its query and to its PDF columns. The Excel and
	/// XML outputs of that report do not read it.
	/// </summary>
	private bool incHidrante = false;
	/// <summary>
	/// name_file is the value the report methods return. nombreComunidad gets a leading space in
	/// the constructor so it can follow a label directly in the header.
	/// </summary>
	private string name_file = "", nombreComunidad = "";
	/// <summary>
	/// Readable window bounds built by AsignarFechas for the PDF header, in the form of a short
	/// date followed by " a las " and the caller's hour text.
	/// </summary>
	private string fechaInicioCab = "", fechaFinCab = "";
	/// <summary>
	/// "PDF" selects the PDF path and "XML" the XML path (DiaVolumen only); any other value selects
	/// the Excel path. The comparison is exact and case-sensitive.
	/// </summary>
	private string tipoDocumento = "PDF";
	private string pathUser = "";
	
		// constructor
		public InformeConsumo():base(){	
			// inicializar la cultura para darle formato a los datos
			cultura = new System.Globalization.CultureInfo("es-ES", true);
			// Inicializar el lenguaje a español
			idioma = "es";
			// Only the PDF writer is created here; the Excel writer is created for each report in
			// GenerarNombreXLS.
			pdf_documento = new Pdf();
			
			Comunidad comunidad = new Comunidad();
			comunidad.LoadComunidad();
			// The community name is loaded once per instance and reused in every PDF header built
			// afterwards.
			nombreComunidad = " "+comunidad.GetNombre();
		}
		
		/// <summary>
		/// Must be set before DiaVolumen is called, because the flag is read both while the query
		/// is built and while the PDF is laid out.
		/// </summary>
		public void SetIncHidrante(bool valor){
			incHidrante = valor;
		}
		
		/// <summary>
		/// Read only by the PDF fill methods used by DiaVolumen and HidranteVolumen.
		/// </summary>
		public void SetSaltoPagina(bool valor){
			saltopagina = valor;
		}
		
		/// <summary>
		/// Read by HidranteVolumen and DiaVolumen. HidranteVolumenUsuario always writes a PDF
		/// whatever this holds.
		/// </summary>
		public void SetTipoDocumento(string valor){
			tipoDocumento = valor;
		}
		
		public void SetPathUser(string valor){
			pathUser = valor;
		}
		
		
		/// <summary>
		/// Loads the DiaVolumen PDF texts: four report-level texts and seven column titles. The
		/// title order matches the cell order that RellenarDatosDiaVolumen writes for the current
		/// incHidrante value.
		/// </summary>
		private void SetCabecerasDiaVolumen(){
			// inicializar el array con las cabeceras con los textos del informe
			file_xml = "InformeConsumoDiaVolumen.xml";
			// New lists on every call, so texts from an earlier report on this instance never
			// carry over.
			cabeceraInforme=new ArrayList();
			cabecerasDatos=new ArrayList();
			_logger.Debug("Recuperando datos del xml "+file_xml+" -- "+idioma);
			// asignar la cabecera del informe
			string t = Utilidades.GetCadenaXml(file_xml,idioma,"CabTitulo");
			_logger.Debug("Cadena Recuperada "+t);
			cabeceraInforme.Add(t);			
			cabeceraInforme.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabTituloFecha"));			
			cabeceraInforme.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabY"));			
			cabeceraInforme.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabComunidad"));
			
			// establecer los nombres de las cabeceras de las columnas de los datos
			
			if(incHidrante){
				// Hydrant layout: hydrant, start day and end day take the place of unit, line and
				// daily volume. It keeps seven titles to match the 7-column table.
				cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabHidrante"));			
				cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabUsuario"));
				cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabDiaInicio"));
				cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabDiaFin"));
				cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"Cabls"));
				cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabHoras"));
				cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabConsumo"));
			}else{		
				// Default layout. The Excel writer uses this same order when it writes its own
				// title row.
				cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabUnidad"));
				cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabLinea"));
				cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabUsuario"));
				cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabM324h"));
				cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"Cabls"));
				cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabHoras"));
				cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabConsumo"));
			}
		}
		
		/// <summary>
		/// The same four report-level texts, read from a different resource. The four column titles
		/// match the 4-column table and the cell order (unit, user, hydrant, consumption) used by
		/// RellenarDatosHidranteVolumen.
		/// </summary>
		private void SetCabecerasHidranteVolumen(){
			// inicializar el array con las cabeceras con los textos del informe
			file_xml = "InformeConsumoAspersionVolumen.xml";
			cabeceraInforme=new ArrayList();
			cabecerasDatos=new ArrayList();
			_logger.Debug("Recuperando datos del xml "+file_xml+" -- "+idioma);
			// asignar la cabecera del informe
			string t = Utilidades.GetCadenaXml(file_xml,idioma,"CabTitulo");
			_logger.Debug("Cadena Recuperada "+t);
			cabeceraInforme.Add(t);			
			cabeceraInforme.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabTituloFecha"));			
			cabeceraInforme.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabY"));			
			cabeceraInforme.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabComunidad"));

			// establecer los nombres de las cabeceras de las columnas de los datos
			cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabUnidad"));
			cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabUsuario"));
			cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabHidrante"));
			cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabConsumo"));
		}

		
		/// <summary>
		/// Reads the DiaVolumen resource but with another report-level layout. Index 0 is the
		/// concession-date label, 1 the user-filter label and 2 the community label, and
		/// GenerarCabeceraDiaVolumenUsuario reads them at exactly these positions.
		/// </summary>
		private void SetCabecerasHidranteVolumenUsuario(){
			// inicializar el array con las cabeceras con los textos del informe
			file_xml = "InformeConsumoDiaVolumen.xml";
			cabeceraInforme=new ArrayList();
			cabecerasDatos=new ArrayList();
			_logger.Debug("Recuperando datos del xml "+file_xml+" -- "+idioma);
			// asignar la cabecera del informe
			cabeceraInforme.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabAguaConcedida"));			
			cabeceraInforme.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabUsuario"));			
			cabeceraInforme.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabComunidad"));
			// establecer los nombres de las cabeceras de las columnas de los datos
			cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabHidrante"));
			// With the hydrant title above, these give eight titles in the cell order of
			// RellenarDatosHidranteVolumenUsuario: hydrant, start date, start hour, end date, end
			// hour, hours, flow, consumption.
			cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabDiaInicio"));
			cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabHoraInicio"));
			cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabDiaFin"));
			cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabHoraFin"));
			cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabHoras"));
			cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"Cabls"));
			cabecerasDatos.Add(Utilidades.GetCadenaXml(file_xml,idioma,"CabConsumo"));

		}
		
		/* @param tipoUsuario - - atributo comunero, etc de agua
		 * @param fechaInicio - fecha inicio,
		 * @param fechaFin
		 * @param filtroUnidades - filtro con el criterio de las unidades de gestion
		 */
		public string HidranteVolumen(string tipoUsuario, string fechaInicio, string horaInicio, string fechaFin, string horaFin, string filtroUnidades, string orden){
			
			// AsignarFechas runs first because it stores fechaInicio and fechaFin, which
			// calcularHoras later uses to clip each row. It also throws a FormatException on
			// unparsable input before any query is sent.
			AsignarFechas(fechaInicio, horaInicio, fechaFin, horaFin);
			
			_logger.Debug("Asigno las horas y fechas con el formato adecuado");
			// With NoCurrentDateDefault, a string holding only a time is parsed onto day 1 of
			// month 1 of year 1 rather than onto today. Below, only the time part of the hour
			// values and the date part of the date values are used.
			DateTime horaIniConv = DateTime.Parse(horaInicio,cultura, DateTimeStyles.NoCurrentDateDefault);
			DateTime horaFinConv = DateTime.Parse(horaFin,cultura, DateTimeStyles.NoCurrentDateDefault);
			DateTime FinConv = DateTime.Parse(fechaFin,cultura, DateTimeStyles.NoCurrentDateDefault);
			DateTime IniConv = DateTime.Parse(fechaInicio,cultura, DateTimeStyles.NoCurrentDateDefault);
			
			// DISTINCT together with GROUP BY gives one row per distinct combination of the
			// grouped columns, with the three sums taken over the linked rel_concesion_uso rows.
			// The aliases become the Hashtable keys the fill methods read.
			string campos =" DISTINCT unidad_gestion.nombre as unidad, punto_hidrante.nombre as hidrante,";
			campos += " usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser, unidad_gestion.id as idunidad, concesion.id, concesion.fecha_fin_uso,"; 
			campos +=" concesion.fecha_inicio_uso, concesion.hora_fin_uso, concesion.hora_inicio_uso,";
			campos +=" concesion.caudal_concedido, sum(rel_concesion_uso.horas_uso),";
			campos +=" sum(rel_concesion_uso.dias_uso), sum(rel_concesion_uso.consumo_total)";
			string tablas = " unidad_gestion, linea_hidraulica, secundario_linea, secundario_toma, punto_hidrante,"; 
			tablas +=" rel_hidrante_parcela, uso, usuario, rel_concesion_uso, concesion"; 
			// Joins written as WHERE equalities. They link unidad_gestion through
			// linea_hidraulica, secundario_linea, secundario_toma, punto_hidrante,
			// rel_hidrante_parcela and uso to usuario, and link uso through rel_concesion_uso to
			// concesion.
			string cond = " linea_hidraulica.id_unidad_gestion = unidad_gestion.id";
			cond +=" AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id"; 
			cond +=" AND secundario_linea.id = secundario_toma.id_secundario_linea"; 
			cond +=" AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea"; 
			cond +=" AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
			cond +=" AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela"; 
			cond +=" AND usuario.id = uso.id_usuario_agua"; 
			cond +=" AND rel_concesion_uso.id_uso = uso.id"; 			
			cond +=" AND rel_concesion_uso.id_concesion = concesion.id";
			// filtroUnidades is inserted verbatim inside parentheses, so it must be a complete SQL
			// boolean expression over these tables. An empty string adds no filter, and a null one
			// throws on Length.
			if(filtroUnidades.Length > 0)
				cond = cond+" AND ("+filtroUnidades+")";
			// Keeps only concessions whose start-to-end timestamps intersect the report window,
			// using the SQL OVERLAPS operator. For example, a concession that starts before the
			// window and ends inside it is kept.
			cond +=" AND (fecha_inicio_uso + hora_inicio_uso,fecha_fin_uso + hora_fin_uso) OVERLAPS"; 
			// The literals come from ToShortDateString and ToShortTimeString, which use the
			// thread's current culture rather than cultura. The database must therefore accept
			// that format when it casts the text to timestamp.
			cond = cond+" ('"+IniConv.ToShortDateString()+" "+horaIniConv.ToShortTimeString()+"'::timestamp,'";
			cond = cond+FinConv.ToShortDateString()+" "+horaFinConv.ToShortTimeString()+"'::timestamp)";
			
			string group, order;
			// Every selected column that is not aggregated is listed here, so a column added to
			// campos must also be added to this list.
			group =" unidad_gestion.nombre,punto_hidrante.nombre,usuario.apellido1, usuario.apellido2, usuario.nombre" ;
			group +=" ,unidad_gestion.id, concesion.id, concesion.fecha_fin_uso,concesion.fecha_inicio_uso, concesion.hora_fin_uso, concesion.hora_inicio_uso, concesion.caudal_concedido";
			
			order = " unidad_gestion.nombre,";
			// Any orden value other than exactly "hidrante" sorts by user first. In both cases the
			// unit name stays the first sort key, which keeps each unit's rows together for the
			// per-unit totals in the PDF.
			if (orden.Equals("hidrante")) {
				order += "punto_hidrante.nombre, usuario.apellido1, usuario.apellido2, usuario.nombre";	
			} else {
				order += "usuario.apellido1, usuario.apellido2, usuario.nombre, punto_hidrante.nombre";
			}
			
			// The query parts are handed to the database object and run together by EjecutaSelect,
			// whose result replaces rsQuery.
			database.SetSelect(campos);
			database.SetFrom(tablas, "", "");
			database.SetWhere(cond);
			database.SetGroupBy(group);
			database.SetOrderBy(order);
			
			rsQuery = database.EjecutaSelect();
			
			// CrearPdf (inside GenerarNombrePdf) must come first. The header texts must be loaded
			// before the page header is built, because that builder reads cabeceraInforme. The
			// header is attached before AbrirPdf, and the rows are written before CerrarPdf.
			if( tipoDocumento.Equals("PDF")){
				GenerarNombrePdf("InformeHidranteVolumen");
				SetCabecerasHidranteVolumen();		
				// Reuses the DiaVolumen header builder, which reads indexes 0, 1 and 3;
				// SetCabecerasHidranteVolumen fills those indexes in the same order.
				GenerarCabeceraDiaVolumen();
				pdf_documento.AbrirPdf();
				RellenarDatosHidranteVolumen();
				_logger.Info("Documento pdf cerrado");
				pdf_documento.CerrarPdf();		
				
			}else{
				// The Excel path skips the header texts and the page header.
				// RellenarDatosHidranteVolumenXLS writes its own title row, and SaveExcelFile then
				// writes the workbook to file_pdf.
				GenerarNombreXLS("InformeHidranteVolumen");
				RellenarDatosHidranteVolumenXLS();
				_logger.Debug("Cerrar Xls");
				xls_document.SaveExcelFile();
			}
			
			// Only the bare file name is returned, not the full path held in file_pdf.
			return name_file;
		}
		
		/* @param tipoUsuario - - atributo comunero, etc de agua
		 * @param fechaInicio - fecha inicio,
		 * @param fechaFin
		 * @param filtroUnidades - filtro con el criterio de las unidades de gestion
		 */
		public string DiaVolumen( string tipoUsuario, string fechaInicio, string horaInicio, string fechaFin, string horaFin, string filtroUnidades){
			
			// Same flow as HidranteVolumen, with three differences: it groups and orders by unit
			// and hydraulic line, it adds the hydrant column only when incHidrante is set, and it
			// can also produce XML.
			AsignarFechas(fechaInicio, horaInicio, fechaFin, horaFin);
		
			_logger.Debug("Asigno las horas y fechas con el formato adecuado");
			DateTime horaIniConv = DateTime.Parse(horaInicio,cultura, DateTimeStyles.NoCurrentDateDefault);
			DateTime horaFinConv = DateTime.Parse(horaFin,cultura, DateTimeStyles.NoCurrentDateDefault);
			DateTime FinConv = DateTime.Parse(fechaFin,cultura, DateTimeStyles.NoCurrentDateDefault);
			DateTime IniConv = DateTime.Parse(fechaInicio,cultura, DateTimeStyles.NoCurrentDateDefault);
			
			// The unidad and linea aliases are read by every output of this report. The hidrante
			// alias exists only when incHidrante is true, which is also the only case in which the
			// PDF fill reads it.
			string campos =" DISTINCT unidad_gestion.nombre as unidad, linea_hidraulica.nombre as linea,";
			if(incHidrante){
				campos +=" punto_hidrante.nombre as hidrante,";
			}
			campos +=" usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser, unidad_gestion.id as idunidad, concesion.id, concesion.fecha_fin_uso,"; 
			campos +=" concesion.fecha_inicio_uso, concesion.hora_fin_uso, concesion.hora_inicio_uso,";
			campos +=" concesion.caudal_concedido, sum(rel_concesion_uso.horas_uso),";
			campos +=" sum(rel_concesion_uso.dias_uso), sum(rel_concesion_uso.consumo_total)";
			string tablas = " unidad_gestion, linea_hidraulica, secundario_linea, secundario_toma, punto_hidrante,"; 
			tablas +=" rel_hidrante_parcela, uso, usuario, rel_concesion_uso, concesion"; 
			string cond = " linea_hidraulica.id_unidad_gestion = unidad_gestion.id";
			cond +=" AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id"; 
			cond +=" AND secundario_linea.id = secundario_toma.id_secundario_linea"; 
			cond +=" AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea"; 
			cond +=" AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
			cond +=" AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela"; 
			cond +=" AND usuario.id = uso.id_usuario_agua"; 
			cond +=" AND rel_concesion_uso.id_uso = uso.id"; 			
			cond +=" AND rel_concesion_uso.id_concesion = concesion.id";
			if(filtroUnidades.Length > 0)
				cond = cond+" AND ("+filtroUnidades+")";
			cond +=" AND (fecha_inicio_uso + hora_inicio_uso,fecha_fin_uso + hora_fin_uso) OVERLAPS"; 
			cond = cond+" ('"+IniConv.ToShortDateString()+" "+horaIniConv.ToShortTimeString()+"'::timestamp,'";
			cond = cond+FinConv.ToShortDateString()+" "+horaFinConv.ToShortTimeString()+"'::timestamp)";
			
			string group, order;
			group =" unidad_gestion.nombre,linea_hidraulica.nombre,usuario.apellido1, usuario.apellido2, usuario.nombre" ;
			// The hydrant name must appear in GROUP BY whenever it is selected, because it is not
			// aggregated.
			if(incHidrante){
				group +=" ,punto_hidrante.nombre";
			}
			group +=" ,unidad_gestion.id, concesion.id, concesion.fecha_fin_uso,concesion.fecha_inicio_uso, concesion.hora_fin_uso, concesion.hora_inicio_uso,concesion.caudal_concedido";
			
			// The order is fixed here; unlike HidranteVolumen, this report has no option to sort
			// by hydrant.
			order = " unidad_gestion.nombre, linea_hidraulica.nombre, usuario.apellido1, usuario.apellido2, usuario.nombre";
			
			database.SetSelect(campos);
			database.SetFrom(tablas, "", "");
			database.SetWhere(cond);
			database.SetGroupBy(group);
			database.SetOrderBy(order);
				
			
			rsQuery = database.EjecutaSelect();
			
			if( tipoDocumento.Equals("PDF")){
				GenerarNombrePdf("InformeDiaVolumen");
				SetCabecerasDiaVolumen();		
				GenerarCabeceraDiaVolumen();
				pdf_documento.AbrirPdf();
				RellenarDatosDiaVolumen();
				_logger.Info("Documento pdf cerrado");
				pdf_documento.CerrarPdf();				
			}else{
				// The XML path creates neither a workbook nor a PDF; RellenarDatosDiaVolumenXML
				// writes directly to file_pdf.
				if( tipoDocumento.Equals("XML")){
					GenerarNombreXML();
					RellenarDatosDiaVolumenXML();
				} else {
					GenerarNombreXLS("InformeDiaVolumen");
					RellenarDatosDiaVolumenXLS();
					_logger.Debug("Cerrar Xls");
					xls_document.SaveExcelFile();
				}
			}
			return name_file;
			
		}
		
		/// <summary>
		/// The workbook name is the report name, a local timestamp in ddMMyyyy_HHmmss form and
		/// ".xlsx". Two reports of the same kind started within the same second get the same name.
		/// </summary>
		private void GenerarNombreXLS(string informe){
			// cargar el nombre del fichero y la ruta
			name_file = informe+System.DateTime.Now.ToString("ddMMyyyy_HHmmss")+".xlsx";
			// The temporary directory string is joined to the name by plain concatenation, so it
			// has to end with a path separator.
			file_pdf = Utilidades.GetPathTmp()+name_file;
			_logger.Info("Ya genero el nombre y antes de generar documento XLS "+file_pdf);
			// A new workbook object for each report, holding one sheet named after the report. The
			// Excel fill methods write into that sheet.
			xls_document = new UtilidadesExcel();
			xls_document.SetNameFileXls(file_pdf);
			_logger.Info("inicializado documento excel");
			xls_document.AddSheet(informe);
		}
		
		/// <summary>
		/// Uses the same naming scheme as GenerarNombreXLS, with ".pdf" at the end.
		/// </summary>
		private void GenerarNombrePdf(string informe){
			// cargar el nombre del fichero y la ruta
			name_file = informe+System.DateTime.Now.ToString("ddMMyyyy_HHmmss")+".pdf";
			file_pdf = Utilidades.GetPathTmp()+name_file;
			_logger.Info("Ya genero el nombre y antes de generar documento pdf "+file_pdf);
			// Crear el documento de pdf de salida
			pdf_documento.CrearPdf(file_pdf);
			_logger.Info("Documento pdf creado en pdf_documento");
			
		}
		
		/// <summary>
		/// The XML name is fixed, so each XML report replaces the previous file at that path.
		/// </summary>
		private void GenerarNombreXML(){
			// cargar el nombre del fichero y la ruta
			name_file = "turnoriego.xml";
			file_pdf = Utilidades.GetPathTmp()+name_file;
			
		}
		
		/// <summary>
		/// Builds two borderless tables and attaches them through a DiaVolumenHeaderFooter before
		/// the document is opened. The first holds the title (index 0) on the left and the
		/// community label (index 3) with the community name on the right. The second holds the
		/// date label (index 1) with the window from fechaInicioCab and fechaFinCab, so
		/// AsignarFechas must already have run.
		/// </summary>
		private void GenerarCabeceraDiaVolumen(){	
				
				_logger.Info("Cabecera de todo el listado");	
				// CrearTabla returns an integer handle, and GetTabla later fetches the built
				// PdfPTable for that same handle.
				int cabeceraTabla = pdf_documento.CrearTabla(2);
				ArrayList alineaciones = new ArrayList();
				_logger.Info("Asignar alineacion");
				alineaciones.Add("izquierda");
				alineaciones.Add("derecha");
				pdf_documento.SetAlignTabla(cabeceraTabla,alineaciones);
				ArrayList datosRows= new ArrayList();
				string texto="";
				
				// crear celda la izquierda con el texto definitivo
				// y preparar el array con los datos

				_logger.Info("Celda de la izquierda");
				
				texto=cabeceraInforme[0].ToString();
				datosRows.Add(pdf_documento.CrearDatosCelda 
				                         (texto));
				_logger.Info("Celda derecha");
				
				texto=cabeceraInforme[3].ToString();
				datosRows.Add(pdf_documento.CrearDatosCelda 
				                         (texto,nombreComunidad));
				pdf_documento.SetColorCelda("blanco");
				// crear la cabecera de la tabla
				pdf_documento.CrearCeldasSinBorde(cabeceraTabla,datosRows);
				iTextSharp.text.pdf.PdfPTable tabla1 = pdf_documento.GetTabla(cabeceraTabla);
				
				// crear celda la derecha con el texto definitivo
				// y preparar el array con los datos
				cabeceraTabla = pdf_documento.CrearTabla(1);
				datosRows= new ArrayList();
				texto="";
				// renovacion
				texto=cabeceraInforme[1].ToString();
				// The value text becomes " desde " plus the start bound and " hasta " plus the end
				// bound, each of which already contains " a las " and the hour.
				datosRows.Add(pdf_documento.CrearDatosCelda 
				                         (texto," desde "+fechaInicioCab+" hasta "+fechaFinCab));
				pdf_documento.SetColorCelda("blanco");
				// crear la cabecera de la tabla
				pdf_documento.CrearCeldasSinBorde(cabeceraTabla,datosRows);
				
				iTextSharp.text.pdf.PdfPTable tabla2 = pdf_documento.GetTabla(cabeceraTabla);
				
				_logger.Info("Clase para cabecera del documento");
                // Both tables are passed in order: first the title and community table, then the
                // date-range table.
                DiaVolumenHeaderFooter cabecera = new DiaVolumenHeaderFooter();
                // escribir la cabecera de la tabla
                cabecera.setCabeceraTabla(tabla1);
				cabecera.setCabeceraTabla(tabla2);
				_logger.Info("Asigno la cabecera al documento");
				pdf_documento.SetHeaderFooter(cabecera);

		}
		
		/// <summary>
		/// Header for the per-user report. One table holds the community row and the
		/// concession-date row, and a second table holds the user name and an optional unit name.
		/// The date comes from the caller already formatted.
		/// </summary>
		private void GenerarCabeceraDiaVolumenUsuario(int idusuario, int idunidad, string fecha){	
				
				_logger.Info("Cabecera de todo el listado");	
				int cabeceraTabla = pdf_documento.CrearTabla(1);
				ArrayList alineaciones = new ArrayList();
				_logger.Info("Asignar alineacion");
				alineaciones.Add("izquierda");
				alineaciones.Add("derecha");
				pdf_documento.SetAlignTabla(cabeceraTabla,alineaciones);
				ArrayList datosRows= new ArrayList();
				string texto="";
				
				// crear celda la izquierda con el texto definitivo
				// y preparar el array con los datos
				texto=cabeceraInforme[2].ToString();
				datosRows.Add(pdf_documento.CrearDatosCelda 
				                         (texto,nombreComunidad));
				// crear la cabecera de la tabla
				pdf_documento.CrearCeldasSinBorde(cabeceraTabla,datosRows);
				
				// crear la estructura de cabecera
				datosRows= new ArrayList();
				texto=cabeceraInforme[0].ToString();
				datosRows.Add(pdf_documento.CrearDatosCelda 
				                         (texto,fecha));
				pdf_documento.SetColorCelda("blanco");
				// crear la cabecera de la tabla
				pdf_documento.CrearCeldasSinBorde(cabeceraTabla,datosRows);
				iTextSharp.text.pdf.PdfPTable tabla1 = pdf_documento.GetTabla(cabeceraTabla);
								
				cabeceraTabla = pdf_documento.CrearTabla(1);
				datosRows= new ArrayList();
				texto="";
				string filtroUser = "";
				// A zero or negative idusuario, or one that LoadUsuario does not find, leaves the
				// user text empty. A found user is shown as first surname, second surname, name.
				if(idusuario > 0){
					Usuario user = new Usuario();
					if(user.LoadUsuario(idusuario,"id")){
						filtroUser = user.GetApellido1()+" "+user.GetApellido2()+" "+ user.GetNombre();
					}
				}
				string filtroUnidad = "";
				// The unit follows the same rule. The joining text " y Unidad de Gestión " is
				// fixed and is not read from the text resource, so it does not follow idioma.
				if(idunidad > 0){
					UnidadGestion unidad = new UnidadGestion();
					if(unidad.LoadUnidadGestion(idunidad)){
						filtroUnidad = " y Unidad de Gestión "+unidad.GetNombre();
					}
				}
				_logger.Info("Celda Izquierda Filtro");	
				texto=cabeceraInforme[1].ToString();
				datosRows.Add(pdf_documento.CrearDatosCelda 
				                         (texto,filtroUser+filtroUnidad));
				pdf_documento.SetColorCelda("blanco");
				_logger.Info("Crear las celdas de la segunda tabla");
				// crear la cabecera de la tabla
				pdf_documento.CrearCeldasSinBorde(cabeceraTabla,datosRows);
				iTextSharp.text.pdf.PdfPTable tabla2 = pdf_documento.GetTabla(cabeceraTabla);
				
				_logger.Info("Clase para cabecera del documento");
                DiaVolumenHeaderFooter cabecera = new DiaVolumenHeaderFooter();
                // escribir la cabecera de la tabla
                cabecera.setCabeceraTabla(tabla1);
				cabecera.setCabeceraTabla(tabla2);
				_logger.Info("Asigno la cabecera al documento");
				pdf_documento.SetHeaderFooter(cabecera);
				
		}
		
		/**
		 * Generar el documento xml con los datos de los riegos
		 * */
		private void RellenarDatosDiaVolumenXML(){
			
			// Writes one peticion element per query row under a turnos root and saves the document
			// to file_pdf. Hours and volume come from calcularConsumo without adjustment, as in
			// the PDF and Excel versions of this report.
			int i = 0;
			Hashtable datoRow;
			// The declaration states version 1.0, UTF-8 and standalone yes; XDocument.Save writes
			// it at the top of the file.
			XDocument xdoc = new XDocument(new XDeclaration("1.0","utf-8","yes"));
			XElement lista = new XElement("turnos");
			xdoc.Add(lista);
			
			while(i < rsQuery.Count){
				
				// asignar los datos de la fila
				datoRow = (Hashtable)rsQuery[i];
				
 				// dar formato a las columnas necesarias
 				string unidad = datoRow["unidad"].ToString();
 				string linea = datoRow["linea"].ToString();
				
				// Here the user is written as surname, surname, comma, name, unlike the PDF and
				// Excel outputs, which use no comma.
				string usuario = datoRow["apellido1"].ToString()+" ";
				usuario = usuario + datoRow["apellido2"].ToString() +", "; 
				usuario = usuario + datoRow["nombreuser"].ToString() +" ";
				
				double caudal = 0;
				caudal = System.Convert.ToDouble(datoRow["caudal_concedido"].ToString());
				_logger.Info("Caudal mseg"+caudal);
				// Each value's string form is split on spaces, keeping the date part of the start
				// date and the time part of the start hour. Index 1 needs at least one space in
				// the hour's string, or an IndexOutOfRangeException is thrown.
				string[] fechaini = datoRow["fecha_inicio_uso"].ToString().Split(' ');
				string[] horaini = datoRow["hora_inicio_uso"].ToString().Split(' ');
				DateTime initime = DateTime.Parse(fechaini[0] +" "+ horaini[1]);
				string[] fechafin = datoRow["fecha_fin_uso"].ToString().Split(' ');
				string[] horafin = datoRow["hora_fin_uso"].ToString().Split(' ');
				DateTime fintime = DateTime.Parse(fechafin[0] +" "+ horafin[1]);
				
				// Returns the clipped hours at index 0 and the volume at index 1; see
				// calcularConsumo.
				long[] objetores = calcularConsumo(caudal, initime, fintime, false);
				
				_logger.Info("Antes de celdas calculadas");
				// Daily volume at the granted flow, using 86400 seconds per day; for example, 0.02
				// m3/s gives 1728. Math.Round sends halves to the even neighbour.
				int caudalmetros3 = System.Convert.ToInt32(Math.Round(caudal*86400,0));
				_logger.Info("caudal "+caudalmetros3);
				// Flow in litres per second; for example, 0.02 m3/s gives 20.
				int caudallitros = System.Convert.ToInt32(Math.Round(caudal*1000,0));
				_logger.Info("caudal litros "+caudallitros);
				String horas = System.Convert.ToString(objetores[0]);
				long consumo = objetores[1];				
				
				// The fecha element holds the concession's end date. The numbers use "#,0" with
				// the current culture's group separator.
				XElement peticion = new XElement("peticion",
				                                 new XElement("Unidad" , unidad),
				                                 new XElement("nombrelinea" , linea),
				                                 new XElement("regante" , usuario),
				                                 new XElement("fecha" , fechafin[0]),
				                                 new XElement("caudalmetros" , caudalmetros3.ToString("#,0")),
				                                 new XElement("caudallitros" , caudallitros.ToString("#,0")),
				                                 new XElement("totalhoras" , horas),
				                                 new XElement("consumo" , consumo.ToString("#,0")));
				lista.Add(peticion);				
				i++;
			}
			
			// Save replaces any existing file at the fixed XML path.
			xdoc.Save(file_pdf);
			
		}
		
		/**
		 * Generar el documento excel con los datos de los riegos
		 * */
		private void RellenarDatosDiaVolumenXLS(){
			
			// Titles go in row 1 and data starts in row 2, with columns counted from 0. The seven
			// titles are read here directly rather than from cabecerasDatos, and they always use
			// the layout without the hydrant.
			int  rowCell = 1;
			int  columCell = 0;
			file_xml = "InformeConsumoDiaVolumen.xml";
			
			xls_document.AddCellData(columCell++, rowCell, Utilidades.GetCadenaXml(file_xml,idioma,"CabUnidad"), true);
			xls_document.AddCellData(columCell++, rowCell, Utilidades.GetCadenaXml(file_xml,idioma,"CabLinea"), true);
			xls_document.AddCellData(columCell++, rowCell, Utilidades.GetCadenaXml(file_xml,idioma,"CabUsuario"), true);
			xls_document.AddCellData(columCell++, rowCell, Utilidades.GetCadenaXml(file_xml,idioma,"CabM324h"), true);
			xls_document.AddCellData(columCell++, rowCell, Utilidades.GetCadenaXml(file_xml,idioma,"Cabls"), true);
			xls_document.AddCellData(columCell++, rowCell, Utilidades.GetCadenaXml(file_xml,idioma,"CabHoras"), true);
			xls_document.AddCellData(columCell++, rowCell, Utilidades.GetCadenaXml(file_xml,idioma,"CabConsumo"), true);

			
			Hashtable datoRow;
			// Each row repeats the DiaVolumen calculation. Numbers are written as numeric cells
			// with the "#,0" format rather than as text.
			for(int a=0; a < rsQuery.Count; a++){			
				
				// asignar los datos de la fila
				columCell = 0;
				rowCell++;
				
				datoRow = (Hashtable)rsQuery[a];
				
 				// dar formato a las columnas necesarias
				
				string usuario = datoRow["apellido1"].ToString()+" ";
				usuario = usuario + datoRow["apellido2"].ToString() +" "; 
				usuario = usuario + datoRow["nombreuser"].ToString() +" ";
				
				double caudal = 0;
				
				// This log line also reads the summed day and hour aliases, so a row must contain
				// those keys or ToString on the missing value throws here.
				_logger.Info("Datos a convertir "+datoRow["caudal_concedido"].ToString()+" - "+datoRow["sum_rel_concesion_uso_dias_uso"].ToString()+" -"+datoRow["sum_rel_concesion_uso_horas_uso"].ToString());				
				caudal = System.Convert.ToDouble(datoRow["caudal_concedido"].ToString());
				_logger.Info("Caudal mseg"+caudal);
				string[] fechaini = datoRow["fecha_inicio_uso"].ToString().Split(' ');
				string[] horaini = datoRow["hora_inicio_uso"].ToString().Split(' ');
				DateTime initime = DateTime.Parse(fechaini[0] +" "+ horaini[1]);
				string[] fechafin = datoRow["fecha_fin_uso"].ToString().Split(' ');
				string[] horafin = datoRow["hora_fin_uso"].ToString().Split(' ');
				DateTime fintime = DateTime.Parse(fechafin[0] +" "+ horafin[1]);
				
				long[] objetores = calcularConsumo(caudal, initime, fintime, false);
				
				_logger.Info("Antes de celdas calculadas");
				int caudalmetros3 = System.Convert.ToInt32(Math.Round(caudal*86400,0));
				_logger.Info("caudal "+caudalmetros3);
				int caudallitros = System.Convert.ToInt32(Math.Round(caudal*1000,0));
				_logger.Info("caudal litros "+caudallitros);
				String horas = System.Convert.ToString(objetores[0]);
				long consumo = objetores[1];	
				
				_logger.Info("Antes de crear celdas datos");			
				xls_document.AddCellData(columCell++, rowCell,datoRow["unidad"].ToString(),false);
				xls_document.AddCellData(columCell++, rowCell,datoRow["linea"].ToString(),false);
				xls_document.AddCellData(columCell++, rowCell,usuario,false);
				xls_document.AddCellData(columCell++, rowCell,caudalmetros3,false,"#,0");
				xls_document.AddCellData(columCell++, rowCell,caudallitros,false,"#,0");
				// The hour count is converted back from its string into a number so it can go into
				// a numeric cell.
				xls_document.AddCellData(columCell++, rowCell,(double)long.Parse(horas),false,"#,0");
				xls_document.AddCellData(columCell++, rowCell,(double)consumo,false,"#,0");
			}
		}
		
		/**
		 * Generar el documento pdf con los datos de los riegos
		 * */
		private void RellenarDatosDiaVolumen(){
			
			// Builds the 7-column data table. The header cells come from cabecerasDatos with a
			// bottom border. One row follows per query row, with unit subtotals and page breaks
			// when saltopagina is set, and a total row closes the table.
			int cabeceraTabla = -1;
			float[] alineaciones;
			if(incHidrante){
				cabeceraTabla = pdf_documento.CrearTabla(7);
				// Relative column widths; both sets add up to 100 (11+35+12+12+8+8+14 and
				// 14+19+29+10+6+6+16). The hydrant layout gives the user name more room.
				alineaciones = new float[]{11,35,12,12,8,8,14};
			}else{				
				cabeceraTabla = pdf_documento.CrearTabla(7);
				alineaciones = new float[]{14, 19,29,10,6,6,16};
			}
			pdf_documento.setAnchoDeColumnasTabla(cabeceraTabla, alineaciones);
			// After the header loop, datosRows holds the header cells. It is reused to repeat the
			// column header in each new table after a page break, so it is not reassigned until
			// the loop ends.
			ArrayList datosRows= new ArrayList();
			_logger.Info("Antes de celdas cabeceras");
			
			// asignar la cabecera de la tabla con los nombres de las columnas
			foreach(string cabecera in cabecerasDatos){
				_logger.Info("Recorro cabecera y asigno celda "+cabecera);
				datosRows.Add(pdf_documento.CrearDatosCelda(cabecera));
			}
			pdf_documento.SetColorCelda("blanco");
			_logger.Info("Antes de celdas CrearCeldasSinBorde");
			// crear la cabecera de la tabla
			pdf_documento.CeldasBordeAbajo(cabeceraTabla,datosRows);
		
				
			Hashtable datoRow;
			int  i = 1;
			_logger.Info("Antes de recorrer registros "+rsQuery.Count.ToString());
			// An unidadAct of 0 means no unit has been seen yet, so the logic assumes unit ids are
			// non-zero. totalUnidad adds up consumption since the last break.
			int unidadAct = 0;
			int idunidadConsulta = 0;
			long totalUnidad = 0;
			// i runs from 1 to Count and row i-1 is read. An empty result skips the loop, leaving
			// only the header and a total of 0.
			while(i <= rsQuery.Count){			
				
				// asignar los datos de la fila
				datoRow = (Hashtable)rsQuery[i-1];
				idunidadConsulta = System.Convert.ToInt32(datoRow["idunidad"].ToString());
				
				_logger.Debug("antes de generar array list para los datos idUnidad "+idunidadConsulta.ToString());
 				// dar formato a las columnas necesarias
				
				string usuario = datoRow["apellido1"].ToString()+" ";
				usuario = usuario + datoRow["apellido2"].ToString() +" "; 
				usuario = usuario + datoRow["nombreuser"].ToString() +" ";
				
				double caudal = 0;
				
				_logger.Info("Datos a convertir "+datoRow["caudal_concedido"].ToString()+" - "+datoRow["sum_rel_concesion_uso_dias_uso"].ToString()+" -"+datoRow["sum_rel_concesion_uso_horas_uso"].ToString());
				
				caudal = System.Convert.ToDouble(datoRow["caudal_concedido"].ToString());
				_logger.Info("Caudal mseg"+caudal);
				string[] fechaini = datoRow["fecha_inicio_uso"].ToString().Split(' ');
				string[] horaini = datoRow["hora_inicio_uso"].ToString().Split(' ');
				DateTime initime = DateTime.Parse(fechaini[0] +" "+ horaini[1]);
				string[] fechafin = datoRow["fecha_fin_uso"].ToString().Split(' ');
				string[] horafin = datoRow["hora_fin_uso"].ToString().Split(' ');
				DateTime fintime = DateTime.Parse(fechafin[0] +" "+ horafin[1]);
				
				long[] objetores = calcularConsumo(caudal, initime, fintime, false);
				
				_logger.Info("Antes de celdas calculadas");
				int caudalmetros3 = System.Convert.ToInt32(Math.Round(caudal*86400,0));
				_logger.Info("caudal "+caudalmetros3);
				int caudallitros = System.Convert.ToInt32(Math.Round(caudal*1000,0));
				_logger.Info("caudal litros "+caudallitros);
				String horas = System.Convert.ToString(objetores[0]);
				long consumo = objetores[1];

				// Añadir el resumen total
				if(saltopagina && unidadAct != 0 && unidadAct != idunidadConsulta){
					ArrayList datosRows2= new ArrayList();
					datosRows2.Add(pdf_documento.CrearDatosCelda( 
				                             "Total Consumo Unidad: ",
				                             totalUnidad.ToString("#,0",cultura),7));
					// The subtotal is a single cell whose last argument equals the table's column
					// count. It is added with a top border before the table is closed.
					pdf_documento.PrimerasCeldasBordeArriba(cabeceraTabla,datosRows2);
					pdf_documento.CerrarTabla(cabeceraTabla,1);
					pdf_documento.NuevaPagina();
					cabeceraTabla = pdf_documento.CrearTabla(7);
					pdf_documento.setAnchoDeColumnasTabla(cabeceraTabla,alineaciones);
					pdf_documento.CeldasBordeAbajo(cabeceraTabla,datosRows);
					unidadAct = idunidadConsulta;
					totalUnidad = 0;
				}
				
				// Only the first row sets the unit here. Later changes are handled in the break
				// block above, or ignored when saltopagina is false, so the total then spans all
				// units.
				if(unidadAct == 0){
					unidadAct = idunidadConsulta;
				}
				
				totalUnidad = totalUnidad + consumo;
				
				ArrayList datosFila= new ArrayList();
				
				_logger.Info("Antes de crear celdas datos");
				// The cell order must match the titles from SetCabecerasDiaVolumen. The hydrant
				// layout shows start and end as dd/MM/yyyy HH:mm in place of unit, line and daily
				// volume.
				if(incHidrante){
					datosFila.Add(pdf_documento.CrearDatosCelda(datoRow["hidrante"].ToString()));
					datosFila.Add(pdf_documento.CrearDatosCelda(usuario));
					datosFila.Add(pdf_documento.CrearDatosCelda(String.Format("{0:dd/MM/yyyy HH:mm}",initime)));
					datosFila.Add(pdf_documento.CrearDatosCelda(String.Format("{0:dd/MM/yyyy HH:mm}",fintime)));			
					datosFila.Add(pdf_documento.CrearDatosCelda(caudallitros.ToString("#,0")));
					datosFila.Add(pdf_documento.CrearDatosCelda(horas));
					// Consumption is formatted with cultura, so es-ES grouping applies (12345
					// becomes "12.345"), while the flow values use the current culture.
					datosFila.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0",cultura)));
				}else{
					datosFila.Add(pdf_documento.CrearDatosCelda(datoRow["unidad"].ToString()));
					datosFila.Add(pdf_documento.CrearDatosCelda(datoRow["linea"].ToString()));
					datosFila.Add(pdf_documento.CrearDatosCelda(usuario));
					datosFila.Add(pdf_documento.CrearDatosCelda(caudalmetros3.ToString("#,0")));
					datosFila.Add(pdf_documento.CrearDatosCelda(caudallitros.ToString("#,0")));
					datosFila.Add(pdf_documento.CrearDatosCelda(horas));
					datosFila.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0",cultura)));
				}
				i++;
				pdf_documento.CrearCeldasSinBorde(cabeceraTabla,datosFila);
			}
			_logger.Info("fin de bucle datos");
			
			// añadir el resumen total
			datosRows= new ArrayList();
			// Without page breaks the label leaves out "Unidad: ", because the total then covers
			// every row. After the loop, totalUnidad holds either the last unit's subtotal or the
			// grand total.
			string texto="Total Consumo ";
			if(saltopagina) texto += "Unidad: ";
			datosRows.Add(pdf_documento.CrearDatosCelda(
			                                            texto,totalUnidad.ToString("#,0",cultura),7));
			pdf_documento.CrearCeldasSinBorde(cabeceraTabla,datosRows);
			pdf_documento.CerrarTabla(cabeceraTabla,1);
		}
		
		/**
		 * Generar el documento excel con los datos de los riegos
		 * */
		private void RellenarDatosHidranteVolumenXLS(){
			
						
			// Four columns: unit, user, hydrant and the rounded consumption from
			// calcularConsumoRedondeado. Titles go in row 1 and data starts in row 2.
			int  rowCell = 1;
			int  columCell = 0;
			file_xml = "InformeConsumoAspersionVolumen.xml";
			
			xls_document.AddCellData(columCell++, rowCell, Utilidades.GetCadenaXml(file_xml,idioma,"CabUnidad"), true);
			xls_document.AddCellData(columCell++, rowCell, Utilidades.GetCadenaXml(file_xml,idioma,"CabUsuario"), true);
			xls_document.AddCellData(columCell++, rowCell, Utilidades.GetCadenaXml(file_xml,idioma,"CabHidrante"), true);
			xls_document.AddCellData(columCell++, rowCell, Utilidades.GetCadenaXml(file_xml,idioma,"CabConsumo"), true);
			
			Hashtable datoRow;
			for(int a=0; a < rsQuery.Count; a++){			
				// asignar los datos de la fila
				columCell = 0;
				rowCell++;
				datoRow = (Hashtable)rsQuery[a];			
 				// dar formato a las columnas necesarias
				string usuario = datoRow["apellido1"].ToString()+" ";
				usuario = usuario + datoRow["apellido2"].ToString() +" "; 
				usuario = usuario + datoRow["nombreuser"].ToString() +" ";
				
				double caudal = 0;
				
				_logger.Info("Datos a convertir "+datoRow["caudal_concedido"].ToString()+" - "+datoRow["sum_rel_concesion_uso_dias_uso"].ToString()+" -"+datoRow["sum_rel_concesion_uso_horas_uso"].ToString());				
				caudal = System.Convert.ToDouble(datoRow["caudal_concedido"].ToString());
				_logger.Info("Caudal mseg"+caudal);
				string[] fechaini = datoRow["fecha_inicio_uso"].ToString().Split(' ');
				string[] horaini = datoRow["hora_inicio_uso"].ToString().Split(' ');
				DateTime initime = DateTime.Parse(fechaini[0] +" "+ horaini[1]);
				string[] fechafin = datoRow["fecha_fin_uso"].ToString().Split(' ');
				string[] horafin = datoRow["hora_fin_uso"].ToString().Split(' ');
				DateTime fintime = DateTime.Parse(fechafin[0] +" "+ horafin[1]);
				
				// The clipped hours are computed first and passed in, because the rounded volume
				// is derived from this hour count alone.
				long objetohoras = calcularHoras( initime,  fintime);
				_logger.Debug("Consumo total "+datoRow["sum_rel_concesion_uso_consumo_total"].ToString());
				// Para el concesionario usar siempre el caudal fijo
				long consumo = calcularConsumoRedondeado( caudal, initime,  fintime,objetohoras);
				
				_logger.Info("Antes de crear celdas datos");
				
				xls_document.AddCellData(columCell++, rowCell,datoRow["unidad"].ToString(),false);
				xls_document.AddCellData(columCell++, rowCell,usuario,false);
				xls_document.AddCellData(columCell++, rowCell,datoRow["hidrante"].ToString(),false);
				xls_document.AddCellData(columCell++, rowCell,(double)consumo,false,"#,0");
			}
		}

		
		/**
		 * Generar el documento pdf con los datos de los riegos
		 * */
		private void RellenarDatosHidranteVolumen(){
			
						
			// Same structure as RellenarDatosDiaVolumen, with a 4-column table whose widths add up
			// to 100 (15+40+25+20). Consumption comes from calcularConsumoRedondeado, and the
			// subtotal cell's last argument is 4.
			int cabeceraTabla = pdf_documento.CrearTabla(4);
			float[] alineaciones = new float[]{15,40,25,20};
			pdf_documento.setAnchoDeColumnasTabla(cabeceraTabla, alineaciones);
			ArrayList datosRows= new ArrayList();
			_logger.Info("Antes de celdas cabeceras");
			
			// asignar la cabecera de la tabla con los nombres de las columnas
			foreach(string cabecera in cabecerasDatos){
				_logger.Info("Recorro cabecera y asigno celda "+cabecera);
				datosRows.Add(pdf_documento.CrearDatosCelda(cabecera));
			}
			pdf_documento.SetColorCelda("blanco");
			_logger.Info("Antes de celdas CrearCeldasSinBorde");
			// crear la cabecera de la tabla
			pdf_documento.CeldasBordeAbajo(cabeceraTabla,datosRows);
		
				
			Hashtable datoRow;
			int  i = 1;
			_logger.Info("Antes de recorrer registros "+rsQuery.Count.ToString());
			int unidadAct = 0;			
			int idunidadConsulta = 0;
			long totalUnidad = 0;
			while(i <= rsQuery.Count){
				
				// asignar los datos de la fila
				datoRow = (Hashtable)rsQuery[i-1];
				idunidadConsulta = System.Convert.ToInt32(datoRow["idunidad"].ToString());
				
				_logger.Debug("antes de generar array list para los datos idUnidad "+idunidadConsulta.ToString());
 				// dar formato a las columnas necesarias
 				
				string usuario = datoRow["apellido1"].ToString()+" ";
				usuario = usuario + datoRow["apellido2"].ToString() +" "; 
				usuario = usuario + datoRow["nombreuser"].ToString() +" ";
				
				double caudal = 0;
				
				_logger.Info("Datos a convertir "+datoRow["caudal_concedido"].ToString()+" - "+datoRow["sum_rel_concesion_uso_dias_uso"].ToString()+" -"+datoRow["sum_rel_concesion_uso_horas_uso"].ToString());
				
				caudal = System.Convert.ToDouble(datoRow["caudal_concedido"].ToString());
				_logger.Info("Caudal mseg"+caudal);
				string[] fechaini = datoRow["fecha_inicio_uso"].ToString().Split(' ');
				string[] horaini = datoRow["hora_inicio_uso"].ToString().Split(' ');
				DateTime initime = DateTime.Parse(fechaini[0] +" "+ horaini[1]);
				string[] fechafin = datoRow["fecha_fin_uso"].ToString().Split(' ');
				string[] horafin = datoRow["hora_fin_uso"].ToString().Split(' ');
				DateTime fintime = DateTime.Parse(fechafin[0] +" "+ horafin[1]);
				
				// Hours are clipped to the report window and then converted with the adjusted
				// daily flow. For example, 20 l/s over 48 h gives 1667*48/24 = 3334.
				long objetohoras = calcularHoras( initime,  fintime);
				
				_logger.Debug("Consumo total "+datoRow["sum_rel_concesion_uso_consumo_total"].ToString());
				// Para el concesionario usar siempre el caudal fijo
				long consumo = calcularConsumoRedondeado( caudal, initime,  fintime,objetohoras);
				
				// Añadir el resumen total
				if(saltopagina && unidadAct != 0 && unidadAct != idunidadConsulta){
					_logger.Info("Creando Array para Total consumo unidad");
					ArrayList datosRows2= new ArrayList();
					datosRows2.Add(pdf_documento.CrearDatosCelda( 
				                             "Total Consumo Unidad: ",
				                             totalUnidad.ToString("#,0",cultura),4));
					pdf_documento.PrimerasCeldasBordeArriba(cabeceraTabla,datosRows2);
					pdf_documento.CerrarTabla(cabeceraTabla,1);
					_logger.Info("Genero nueva pagina para otra unidad");
					pdf_documento.NuevaPagina();
					cabeceraTabla = pdf_documento.CrearTabla(4);
					pdf_documento.setAnchoDeColumnasTabla(cabeceraTabla,alineaciones);
					// The saved header cells in datosRows repeat the column titles at the top of
					// the new page's table.
					pdf_documento.CeldasBordeAbajo(cabeceraTabla,datosRows);
					unidadAct = idunidadConsulta;
					totalUnidad = 0;
				}
				if(unidadAct == 0){
					unidadAct = idunidadConsulta;
				}
				totalUnidad = totalUnidad + consumo;
				ArrayList datosFila= new ArrayList();
				
				
				_logger.Info("Antes de crear celdas datos");
				datosFila.Add(pdf_documento.CrearDatosCelda(datoRow["unidad"].ToString()));
				datosFila.Add(pdf_documento.CrearDatosCelda(usuario));
				datosFila.Add(pdf_documento.CrearDatosCelda(datoRow["hidrante"].ToString()));
				datosFila.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0",cultura)));
				i++;
				pdf_documento.CrearCeldasSinBorde(cabeceraTabla,datosFila);
			}
			_logger.Info("fin de bucle datos");
			// añadir el resumen total
			datosRows= new ArrayList();
			string texto="Total Consumo ";
			if(saltopagina) texto += "Unidad: ";
			_logger.Info("Añadiendo Total consumo unidad final");
			datosRows.Add(pdf_documento.CrearDatosCelda(
			                                            texto,totalUnidad.ToString("#,0",cultura),4));
			pdf_documento.CrearCeldasSinBorde(cabeceraTabla,datosRows);
			pdf_documento.CerrarTabla(cabeceraTabla,1);
			_logger.Info("Tabla cerrada con el total añadido");
		}

		/**
		 * Generar el documento pdf con los datos de los riegos
		 * */
		private void RellenarDatosHidranteVolumenUsuario(){

			// Eight columns, with widths adding up to 100 (22+12+10+12+10+12+8+14). Unlike the
			// other PDF fills, it takes consumption straight from the summed consumo_total, shows
			// summed days and hours, and has no unit breaks. The grand total goes in a separate
			// right-aligned one-column table after the data table is closed.
			int cabeceraTabla = pdf_documento.CrearTabla(8);
			float[] alineaciones = new float[]{22,12,10,12,10,12,8,14};
			pdf_documento.setAnchoDeColumnasTabla(cabeceraTabla, alineaciones);
			ArrayList datosRows= new ArrayList();
			_logger.Info("Antes de celdas cabeceras");
			
			// asignar la cabecera de la tabla con los nombres de las columnas
			foreach(string cabecera in cabecerasDatos){
				_logger.Info("Recorro cabecera y asigno celda "+cabecera);
				datosRows.Add(pdf_documento.CrearDatosCelda(cabecera));
			}
			pdf_documento.SetColorCelda("blanco");
			_logger.Info("Antes de celdas CrearCeldasSinBorde");
			// crear la cabecera de la tabla
			pdf_documento.CeldasBordeAbajo(cabeceraTabla,datosRows);
		
				
			Hashtable datoRow;
			int  i = 1;
			_logger.Info("Antes de recorrer registros "+rsQuery.Count.ToString());
			long totalConsumo = 0;
			
			while(i <= rsQuery.Count){
				
				// asignar los datos de la fila
				datoRow = (Hashtable)rsQuery[i-1];
				
 				// dar formato a las columnas necesarias
				double caudal = 0;
				
				_logger.Info("Datos a convertir "+datoRow["caudal_concedido"].ToString()+" - "+datoRow["sum_rel_concesion_uso_dias_uso"].ToString()+" -"+datoRow["sum_rel_concesion_uso_horas_uso"].ToString());
				
				caudal = System.Convert.ToDouble(datoRow["caudal_concedido"].ToString());
				_logger.Info("Caudal mseg"+caudal);
				// The summed days and hours are combined into total hours below; for example, 2
				// days and 5 hours give 2*24+5 = 53.
				double diascon = System.Convert.ToDouble(datoRow["sum_rel_concesion_uso_dias_uso"].ToString());
				_logger.Info("Caudal diascon "+diascon);
				double horascon = System.Convert.ToDouble(datoRow["sum_rel_concesion_uso_horas_uso"].ToString());
				_logger.Info("Caudal horasCon "+horascon);
				string[] fechaini = datoRow["fecha_inicio_uso"].ToString().Split(' ');
				string[] horaini = datoRow["hora_inicio_uso"].ToString().Split(' ');
				DateTime initime = DateTime.Parse(fechaini[0] +" "+ horaini[1]);
				string[] fechafin = datoRow["fecha_fin_uso"].ToString().Split(' ');
				string[] horafin = datoRow["hora_fin_uso"].ToString().Split(' ');
				DateTime fintime = DateTime.Parse(fechafin[0] +" "+ horafin[1]);
				
				long objetohoras = calcularHoras( initime,  fintime);
				
				// The summed consumption is parsed as a double and cast to long, which drops any
				// fraction (1234.9 becomes 1234).
				_logger.Debug("Consumo total "+datoRow["sum_rel_concesion_uso_consumo_total"].ToString());
				// Para el concesionario usar siempre el caudal fijo
				long consumo = (long)System.Convert.ToDouble(datoRow["sum_rel_concesion_uso_consumo_total"].ToString());

				// The flow in litres is converted without a format string, so its digits and
				// decimal separator come from the default double conversion under the current
				// culture.
				string caudalLitros = System.Convert.ToString(caudal*1000);
				_logger.Info("caudal litros "+caudalLitros);
				String horas = System.Convert.ToString(diascon*24+horascon);

				ArrayList datosRows2= new ArrayList();
				_logger.Info("Antes de crear celdas datos");
				
				datosRows2.Add(pdf_documento.CrearDatosCelda(datoRow["hidrante"].ToString()));
				// Dates and hours are parsed again from their full string forms and shown with the
				// current culture's short date and short time patterns.
				datosRows2.Add(pdf_documento.CrearDatosCelda(Convert.ToString(DateTime.Parse(datoRow["fecha_inicio_uso"].ToString()).ToShortDateString())));
				datosRows2.Add(pdf_documento.CrearDatosCelda(Convert.ToString(DateTime.Parse(datoRow["hora_inicio_uso"].ToString()).ToShortTimeString())));
				datosRows2.Add(pdf_documento.CrearDatosCelda(Convert.ToString(DateTime.Parse(datoRow["fecha_fin_uso"].ToString()).ToShortDateString())));
				datosRows2.Add(pdf_documento.CrearDatosCelda(Convert.ToString(DateTime.Parse(datoRow["hora_fin_uso"].ToString()).ToShortTimeString())));
				datosRows2.Add(pdf_documento.CrearDatosCelda(horas));
				datosRows2.Add(pdf_documento.CrearDatosCelda(caudalLitros));
				datosRows2.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0",cultura)));
				totalConsumo = totalConsumo + consumo;
				i++;
				pdf_documento.CrearCeldasSinBorde(cabeceraTabla,datosRows2);
			}
			// The data table is closed first, so the total sits in its own table below it.
			pdf_documento.CerrarTabla(cabeceraTabla,1);
			
			_logger.Info("fin de bucle datos");
			
			// añadir el resumen total
			datosRows= new ArrayList();
			cabeceraTabla = pdf_documento.CrearTabla(1);
			ArrayList alineaciones2 = new ArrayList();
			_logger.Info("Asignar alineacion");
			alineaciones2.Add("derecha");
			pdf_documento.SetAlignTabla(cabeceraTabla,alineaciones2);

			string texto="Total Consumo ";
			_logger.Info("Añadiendo Total consumo unidad final");
			datosRows.Add(pdf_documento.CrearDatosCelda(
			                                            texto,totalConsumo.ToString("#,0",cultura)));
			pdf_documento.PrimerasCeldasBordeArriba(cabeceraTabla,datosRows);
			pdf_documento.CerrarTabla(cabeceraTabla);
			_logger.Info("Tabla cerrada con el total añadido");
		}

		
		// para cargar los datos para buscar y generar en las tablas
		private void AsignarFechas(string fechaInicio, string horaInicio, string fechaFin, string horaFin){
			// Calcular las fichas de inicio y fin
			DateTime fechaIni = DateTime.Parse(fechaInicio,cultura, DateTimeStyles.NoCurrentDateDefault);
			// Each part is parsed separately, so a malformed value throws a FormatException here.
			// The method then stores the combined date-and-hour timestamps as the report window
			// and builds the header texts; for example, hour "08:00" gives the es-ES short date
			// followed by " a las 08:00".
			DateTime fechaFn = DateTime.Parse(fechaFin,cultura, DateTimeStyles.NoCurrentDateDefault);
			DateTime horaIni = DateTime.Parse(horaInicio,cultura, DateTimeStyles.NoCurrentDateDefault);
			DateTime horaFn = DateTime.Parse(horaFin,cultura, DateTimeStyles.NoCurrentDateDefault);
			
			// These two fields are what calcularHoras compares against. The header strings keep
			// the caller's hour text unchanged.
			this.fechaInicio = DateTime.Parse(fechaInicio+ " "+horaInicio,cultura, DateTimeStyles.NoCurrentDateDefault);
			this.fechaFin = DateTime.Parse(fechaFin+ " "+horaFin,cultura, DateTimeStyles.NoCurrentDateDefault);
			fechaInicioCab = fechaIni.ToString("d",cultura)+" a las "+horaInicio;
			fechaFinCab = fechaFn.ToString("d",cultura)+" a las "+horaFin;
		}
		
		/* Calcular el consumo de agua en una concesion
		 * @param caudalm3seg - caudal concedido en m3 seg
		 * @param inicioConcesion - fecha inicio de concesion
		 * @param finConcesion - fecha fin de concesion
		 * @param horasConcesion - número de horas de concesion
		 */		
		private long calcularConsumoRedondeado(double caudalm3seg, DateTime inicioConcesion, DateTime finConcesion, long horasConcesion){
			// Works out volume from an adjusted daily flow. Any flow other than exactly 15 l/s
			// uses (litres/3)*250 m3 per day, so 20 l/s gives 1666.67, rounded to 1667. A flow of
			// exactly 15 l/s uses 1200. The value first computed from 86400 seconds is replaced in
			// both branches.
			long consumo = 0;
			// Calcular consumo
			
			double caudallitrosseg = caudalm3seg * 1000;
			long caudalm3dia = System.Convert.ToInt64(caudalm3seg * 86400);
			_logger.Info("Calculado el consumoDia");
			
			// ajustar el caudal para el ejercicio 2009-10 y 2010-11
			// debido a que es un sistema mixto. Lo normal es ajustarlo a las horas
			_logger.Info("Entro en ajustar caudal para el consumo");
			// Exact floating-point equality on litres per second, so only a flow that converts to
			// exactly 15 takes the fixed branch.
			if(caudallitrosseg != 15)
				caudalm3dia = System.Convert.ToInt64((caudallitrosseg/3) * 250);
			else{
				// Ajuste para que los 15 (871,5)y 15.1(872,08) no aparezcan como iguales y
				// ajustar el consumo al total del año
				caudalm3dia = 1200;
			}

			// caudalm3dia*horasConcesion is long arithmetic, so dividing by 24 truncates:
			// 1667*48/24 = 3334 and 1000*5/24 = 208 rather than 208.33. Convert.ToInt64 then has
			// nothing left to round.
			consumo = System.Convert.ToInt64((caudalm3dia * horasConcesion) / 24);
			
			return consumo;
		}
		
		/* Calcular el consumo de agua en una concesion
		 * @param caudalm3seg - caudal concedido en m3 seg
		 * @param inicioConcesion - fecha inicio de concesion
		 * @param finConcesion - fecha fin de concesion
		 * @param ajustarCaudal - ajustar el caudal diario para el consumo
		 */		
		private long[] calcularConsumo(double caudalm3seg, DateTime inicioConcesion, DateTime finConcesion, bool ajustarCaudal){
			// Returns the clipped hours at index 0 and the volume at index 1. The volume is daily
			// flow times hours divided by 24, with integer truncation; for example, 0.015 m3/s
			// gives 1296 m3 per day and 1296*30/24 = 1620 over 30 h. Every call in this class
			// passes ajustarCaudal as false.
			long[] objeto = new long[2];
			// Calcular Horas de concesion dentro del periodo del informe
			long horasConcesion = calcularHoras(inicioConcesion, finConcesion);
			// Calcular consumo
			
			double caudallitrosseg = caudalm3seg * 1000;
			// Convert.ToInt64 rounds to the nearest whole number, sending halves to the even
			// neighbour.
			long caudalm3dia = System.Convert.ToInt64(caudalm3seg * 86400);
			_logger.Info("Calculado el consumoDia");
			
			// ajustar el caudal para el ejercicio 2009-10 y 2010-11
			// debido a que es un sistema mixto. Lo normal es ajustarlo a las horas
			
			if(ajustarCaudal){
				_logger.Info("Entro en ajustar caudal para el consumo");
				// With adjustment, the daily flow becomes (litres/3)*250, the same formula as
				// calcularConsumoRedondeado but without its special 15 l/s case.
				caudalm3dia = System.Convert.ToInt64((caudallitrosseg/3) * 250);
			}

			objeto[0] = horasConcesion;
			objeto[1] = System.Convert.ToInt64((caudalm3dia * horasConcesion) / 24);
			
			return objeto;
		}
		
		/* Calcular el número de horas de concesion teniendo
		 * en cuenta las fechas de inicio y fin del informe
		 * @param inicioConcesion - fecha inicio de concesion
		 * @param finConcesion - fecha fin de concesion
		 */		
		private long calcularHoras(DateTime inicioConcesion, DateTime finConcesion){
			// Calcular Horas de concesion dentro del periodo del informe
			long[] objeto = new long[2];
			// Clips the concession to the report window by taking the later of the two starts and
			// the earlier of the two ends; for example, a 10:00–20:00 concession in a 12:00–18:00
			// window gives 6 hours. Convert.ToInt64 rounds halves to even (2.5 h gives 2), and the
			// result is negative when the two ranges do not meet.
			int comprIni = DateTime.Compare(inicioConcesion,fechaInicio);
			int comprFin = DateTime.Compare(finConcesion,fechaFin);
			DateTime inicioCal = fechaInicio;
			DateTime finCal = fechaFin;
			// Ties count as inside: a concession that starts exactly at the window start, or ends
			// exactly at its end, keeps its own bound.
			if(comprIni >= 0)
				inicioCal=inicioConcesion;
			if(comprFin <= 0)
				finCal=finConcesion;
			
			TimeSpan diferencia = finCal.Subtract(inicioCal);
			long horasConcesion = System.Convert.ToInt64(diferencia.TotalHours);
			
			return horasConcesion;
		}

		/// <summary>
		/// Per-user PDF report for a single date. It filters concessions on their fecha column
		/// equal to the given date instead of a time window, picks the user through either the
		/// water-user or the tenant link, and always writes a PDF whatever tipoDocumento holds.
		/// </summary>
		public string HidranteVolumenUsuario (string tipoUsuario, string fecha, string filtroUnidades, string filtroUsuario, int idusuario, int idunidad){
			
			_logger.Debug("Asigno las horas y fechas con el formato adecuado");
			DateTime fechaConv = DateTime.Parse(fecha,cultura, DateTimeStyles.NoCurrentDateDefault);
	
			
			string campos =" DISTINCT unidad_gestion.nombre as unidad, punto_hidrante.nombre as hidrante,";
			campos += " usuario.apellido1, usuario.apellido2, usuario.nombre as nombreuser, unidad_gestion.id as idunidad, concesion.id, concesion.fecha,"; 
			campos +=" concesion.fecha_fin_uso,";
			campos +=" concesion.fecha_inicio_uso, concesion.hora_fin_uso, concesion.hora_inicio_uso,";
			campos +=" concesion.caudal_concedido, sum(rel_concesion_uso.horas_uso),";
			campos +=" sum(rel_concesion_uso.dias_uso), sum(rel_concesion_uso.consumo_total)";
			string tablas = " unidad_gestion, linea_hidraulica, secundario_linea, secundario_toma, punto_hidrante,"; 
			tablas +=" rel_hidrante_parcela, uso, usuario, rel_concesion_uso, concesion"; 
			string cond = " linea_hidraulica.id_unidad_gestion = unidad_gestion.id";
			cond +=" AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id"; 
			cond +=" AND secundario_linea.id = secundario_toma.id_secundario_linea"; 
			cond +=" AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea"; 
			cond +=" AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
			cond +=" AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela"; 
			// Only the exact value "usuario_agua" joins on id_usuario_agua; any other tipoUsuario
			// joins on id_usuario_arrendatario.
			if(tipoUsuario.Equals("usuario_agua")){
				cond +=" AND usuario.id = uso.id_usuario_agua"; 
			}else{
				cond +=" AND usuario.id = uso.id_usuario_arrendatario"; 
			}
			cond +=" AND rel_concesion_uso.id_uso = uso.id"; 			
			cond +=" AND rel_concesion_uso.id_concesion = concesion.id";
			if(filtroUnidades.Length > 0)
				cond = cond+" AND ("+filtroUnidades+")";
			
			// filtroUsuario is inserted verbatim, like filtroUnidades; an empty string means no
			// user filter.
			if(filtroUsuario.Length > 0){
				cond = cond+" AND ("+filtroUsuario+")";
			}
			// The date literal uses the current culture's short date pattern, so the database must
			// accept that format.
			cond = cond +" AND fecha = '"+fechaConv.ToShortDateString()+"'";
			
			
			
			string group, order;
			group =" unidad_gestion.nombre,punto_hidrante.nombre,usuario.apellido1, usuario.apellido2, usuario.nombre" ;
			group +=" ,unidad_gestion.id, concesion.id, concesion.fecha_fin_uso,concesion.fecha_inicio_uso, concesion.hora_fin_uso, concesion.hora_inicio_uso, concesion.caudal_concedido";
			
			order = " unidad_gestion.nombre, usuario.apellido1, usuario.apellido2, usuario.nombre";
			
			database.SetSelect(campos);
			database.SetFrom(tablas, "", "");
			database.SetWhere(cond);
			database.SetGroupBy(group);
			database.SetOrderBy(order);
				
			
			rsQuery = database.EjecutaSelect();
			
			GenerarNombrePdf("InformeHidranteVolumenUsuario");
			SetCabecerasHidranteVolumenUsuario();		
			// idusuario and idunidad only feed the header text; the rows themselves are filtered
			// by filtroUsuario and filtroUnidades.
			GenerarCabeceraDiaVolumenUsuario(idusuario, idunidad, fechaConv.ToShortDateString());
			pdf_documento.AbrirPdf();
			RellenarDatosHidranteVolumenUsuario();
			_logger.Info("Documento pdf cerrado");
			pdf_documento.CerrarPdf();
			
			return name_file;
		}
	}
}
