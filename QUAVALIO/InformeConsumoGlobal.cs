/*
 * Produces water-consumption reports for a date range as PDF or Excel, at three levels of detail:
 * per unit (unidad_gestion), per hydraulic line within a unit, and per hydrant within a unit. Each
 * public Generar method parses the two dates into fields, names and prepares the output document,
 * loads the localized labels, and runs one SQL query per use (Agricola, Precario, Ganadero,
 * Industrial, Urbano) into five shared result lists. The line and hydrant reports then regroup
 * those lists by unit id in UnificarDatosLinea before rendering. The unit report renders the five
 * lists directly. Rows are written with derived ratios (consumption per surface, and that per
 * riego), use subtotals and a grand total. Everything travels through instance fields, so each
 * call overwrites the previous call's dates, documents and results, and every fill step must run
 * after its data fetch and, for PDF, after the document is opened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using log4net;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace QUAVALIO
{
	/// <summary>
	/// The database object used by the three recuperarDatos methods is not declared in this class,
	/// so it comes from CapaNegocioBase. Every report call rewrites the fields below, so one
	/// instance cannot run two reports at the same time without them overwriting each other.
	/// </summary>
	public class InformeConsumoGlobal : CapaNegocioBase{
		/// <summary>
		/// Language code passed with file_xml to every Utilidades.GetCadenaXml lookup; the
		/// constructor fixes it to "es", and nothing else changes it, so all labels come from that
		/// language's entries.
		/// </summary>
		private String idioma;
		
		/// <summary>
		/// Resource file read by every label lookup in this class; the keys passed alongside it are
		/// the Cab... names, with the one casing exception noted in the header loaders.
		/// </summary>
		private String file_xml = "InformeConsumoGlobal.xml";
		
		/// <summary>
		/// The Generar methods log each stage (fetch, regroup, fill, close) at Debug level and the
		/// file naming at Info level, so the last message written shows which stage a failing
		/// report reached.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("InformeConsumoGlobal");
		
		// Path y nombre archivo pdf 
		String file_pdf;
		/// <summary>
		/// Bare PDF file name returned to the caller by the PDF Generar methods; file_pdf holds the
		/// same name joined to the temporary directory, and only that full path is handed to the
		/// Pdf wrapper.
		/// </summary>
		String name_file= "";
		// Creación del documento y guardado de las propiedades en el pdf
		Pdf pdf_documento;
		
		
		// Path y nombre archivo xls 
		String file_xls;
		/// <summary>
		/// Bare Excel file name returned by the XLS Generar methods, with file_xls as its full path
		/// under the temporary directory; both are rebuilt on every call.
		/// </summary>
		String nameFileXls;
		// Creación del documento xls
		UtilidadesExcel xls_document;
		
		
		//Fecha 
		private DateTime fechaInicio;
		/// <summary>
		/// Both dates are set by AsignarFechas at the start of every Generar call and read later by
		/// the SQL builders and the PDF titles, so any new report path must assign them before
		/// either of those runs.
		/// </summary>
		private DateTime fechaFin;
		/// <summary>
		/// Localized label strings. The constructor loads only the use labels, CabTotal,
		/// CabTotalListado and CabComunidad; the rest stay empty until the GetCabeceras method of
		/// the chosen report runs, so a fill method reached without it would print empty labels.
		/// </summary>
		private string CabUnidad = "";
		private string CabLinea = "";
		private string CabFechaInicio = "";
		private string CabFechaFin = "";
		private string CabSuperficie = "";
		private string CabRiegos = "";
		private string CabM3HaRiego = "";
		private string CabM3Ha = "";
		private string CabConsumo = "";
		private string CabUsoAgricola = "";
		private string CabUsoPrecario = "";
		private string CabUsoGanadero = "";
		private string CabUsoIndustrial = "";
		private string CabUsoUrbano = "";
		private string CabTotal = "";
		private string CabTotalListado = "";
		/// <summary>
		/// Loaded only by GetCabecerasConsumoGlobalHidrante; the hydrant fill methods put it where
		/// the line methods put CabLinea.
		/// </summary>
		private string CabHidrante = "";
		/// <summary>
		/// Loaded by the line and hydrant label loaders; the unit report has no hours column and
		/// leaves it empty.
		/// </summary>
		private string CabHoras = "";
		/// <summary>
		/// Report titles, one per level; each is loaded only by its own label loader and used only
		/// in that report's PDF page header.
		/// </summary>
		private string CabTituloConsumoGlobalUnidad = "";
		private string CabTituloConsumoGlobalLinea = "";
		private string CabTituloConsumoGlobalHidrante = "";
		private string CabTituloFecha = "";
		private string CabY = "";
		
		
		/// <summary>
		/// One result list per use, each an ArrayList whose items the fill code casts to Hashtable
		/// and reads by the column names given in the matching fieldlist. They start null and every
		/// recuperarDatos method replaces all five, so they always hold the shape of the last query
		/// run, which differs between the unit, line and hydrant reports.
		/// </summary>
		private ArrayList rsQueryAgricola = null;
		private ArrayList rsQueryPrecario = null;
		private ArrayList rsQueryGanadero = null;
		private ArrayList rsQueryIndustrial = null;
		private ArrayList rsQueryUrbano = null;
		/// <summary>
		/// Filled by UnificarDatosLinea: unit id mapped to a dictionary from use name ("Agrícola",
		/// "Precario", "Ganadero", "Industrial", "Urbano") to that use's rows for the unit. The use
		/// name is also the section title printed in the line and hydrant PDFs.
		/// </summary>
		private Dictionary<int, Dictionary<string, ArrayList>> rsUnificado = null;
		
		
		//Cultura
		private IFormatProvider cultura;
		private string CabComunidad = "";
		/// <summary>
		/// Community name with a leading space, set once by the constructor and passed as the
		/// second argument to every CabeceraInforme.GenerateCabecera call.
		/// </summary>
		private string nombreComunidad = "";
		/// <summary>
		/// Fixes the format culture to es-ES (the true argument is CultureInfo's useUserOverride
		/// flag) and the language to "es", loads the labels shared by all reports and reads the
		/// community name once. A change to the community name after construction only shows up in
		/// reports from a new instance.
		/// </summary>
		public InformeConsumoGlobal(){
			cultura = new System.Globalization.CultureInfo("es-ES", true);
			idioma = "es";
			CabComunidad = Utilidades.GetCadenaXml(file_xml, idioma, "CabComunidad");
			
			// Use labels are loaded here rather than in the per-report loaders because only the
			// unit PDF prints them, as the title row of each use section; the line and hydrant
			// PDFs print the dictionary key instead.
			CabUsoAgricola = Utilidades.GetCadenaXml(file_xml, idioma, "CabUsoAgricola");
			CabUsoPrecario = Utilidades.GetCadenaXml(file_xml, idioma, "CabUsoPrecario");
			CabUsoGanadero = Utilidades.GetCadenaXml(file_xml, idioma, "CabUsoGanadero");
			CabUsoIndustrial = Utilidades.GetCadenaXml(file_xml, idioma, "CabUsoIndustrial");
			CabUsoUrbano = Utilidades.GetCadenaXml(file_xml, idioma, "CabUsoUrbano");

			// CabTotal labels each use subtotal row and CabTotalListado labels the final
			// grand-total row; every PDF report ends with a CabTotalListado row.
			CabTotal = Utilidades.GetCadenaXml(file_xml, idioma, "CabTotal");
			CabTotalListado = Utilidades.GetCadenaXml(file_xml, idioma, "CabTotalListado");
			
			// LoadComunidad must run before GetNombre, which reads the loaded community; the
			// result is stored with a space in front.
			Comunidad comunidad = new Comunidad();
			comunidad.LoadComunidad();
			nombreComunidad = " " + comunidad.GetNombre();
		}
		
		/// <summary>
		/// Parses both strings with the es-ES culture, so numeric dates are read day first, then
		/// month. NoCurrentDateDefault makes a string holding only a time take the date part of
		/// DateTime.MinValue instead of today. Text that does not parse throws FormatException;
		/// since every Generar method calls this first, no file is named or created in that case.
		/// The order of the two dates is not checked here.
		/// </summary>
		private void AsignarFechas(String fechaInicio, String fechaFin){
			// The parsed values keep a time part only if the text had one; the queries later write
			// just the short date, so any time part never reaches the SQL.
			this.fechaInicio = DateTime.Parse(fechaInicio, this.cultura, DateTimeStyles.NoCurrentDateDefault);
			this.fechaFin = DateTime.Parse(fechaFin, this.cultura, DateTimeStyles.NoCurrentDateDefault);
		}
		
		#region ConsumoGlobalUnidad
		/// <summary>
		/// Loads the title and column labels for the unit report. CabM3Ha is read from the key
		/// "CabM3ha" with a lower-case h, unlike the field name, and the line and hydrant loaders
		/// use that same key, so a renamed resource entry must keep that spelling.
		/// </summary>
		private void GetCabecerasConsumoGlobalUnidad(){
			CabTituloConsumoGlobalUnidad = Utilidades.GetCadenaXml(file_xml, idioma, "CabTituloConsumoGlobalUnidad");
			CabTituloFecha = Utilidades.GetCadenaXml(file_xml, idioma, "CabTituloFecha");
			CabY = Utilidades.GetCadenaXml(file_xml, idioma, "CabY");
			CabUnidad = Utilidades.GetCadenaXml(file_xml, idioma, "CabUnidad");
			CabLinea = Utilidades.GetCadenaXml(file_xml, idioma, "CabLinea");
			CabFechaInicio = Utilidades.GetCadenaXml(file_xml, idioma, "CabFechaInicio");
			CabFechaFin = Utilidades.GetCadenaXml(file_xml, idioma, "CabFechaFin");
			CabSuperficie = Utilidades.GetCadenaXml(file_xml, idioma, "CabSuperficie");
			CabRiegos = Utilidades.GetCadenaXml(file_xml, idioma, "CabRiegos");
			CabM3HaRiego = Utilidades.GetCadenaXml(file_xml, idioma, "CabM3HaRiego");
			// Key spelled "CabM3ha" on purpose of matching the resource entry; the other keys
			// match their field names exactly.
			CabM3Ha = Utilidades.GetCadenaXml(file_xml, idioma, "CabM3ha");
			CabConsumo = Utilidades.GetCadenaXml(file_xml, idioma, "CabConsumo");
			
		}
		
		/// <summary>
		/// Builds name_file as the report prefix, a timestamp in "ddMMyyyy_HHmmss" form (8 date
		/// digits, an underscore, 6 time digits) and ".pdf", then joins it to
		/// Utilidades.GetPathTmp() and has pdf_documento create the file. Two calls with the same
		/// prefix within the same second produce the same name. pdf_documento must already be a
		/// fresh Pdf, which each PDF Generar method creates just before calling this.
		/// </summary>
		private void GenerarNombrePdf(string informe){
			// Generación del nombre del fichero
			name_file = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
			// Plain string concatenation, so the value from GetPathTmp has to end with a directory
			// separator for the file to land inside that directory.
			file_pdf = Utilidades.GetPathTmp() + name_file;
			_logger.Info("Ya genero el nombre y antes de generar documento pdf " + file_pdf);
			// The file is created here, before the labels are loaded or any data is fetched, so a
			// query failure later in the call can leave a created but unfinished PDF in the
			// temporary directory.
			pdf_documento.CrearPdf(file_pdf);
			_logger.Info("Documento pdf creado en pdf_documento");
		}
		
		/// <summary>
		/// Same naming scheme with ".xlsx". Unlike the PDF path it creates its own UtilidadesExcel
		/// here and only hands it the target path; the XLS Generar methods call SaveExcelFile at
		/// the very end.
		/// </summary>
		private void GenerarNombreExcel(string informe){
			// Generación del nombre del fichero
			nameFileXls = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx";
			// Same concatenation rule as the PDF path: GetPathTmp's value must end with a
			// separator.
			file_xls = Utilidades.GetPathTmp() + nameFileXls;
			_logger.Info("Ya genero el nombre y antes de generar documento xls " + file_xls);
			// A new workbook object per call, so sheets added by an earlier report on this
			// instance are not carried over.
			xls_document = new UtilidadesExcel();
			xls_document.SetNameFileXls(file_xls);
			_logger.Info("inicializado documento excel");
		}
		
		/// <summary>
		/// Returns only the file name, not the full path; the file is in the temporary directory
		/// joined in GenerarNombreExcel. Labels must be loaded and the data fetched before
		/// RellenarConsumoGlobalUnidadXls, which writes the labels as its first column and reads
		/// the five result lists.
		/// </summary>
		public String GenerarConsumoGlobalUnidadXLS(String fechaInicio, String fechaFin){
			AsignarFechas(fechaInicio, fechaFin);
			pdf_documento = new Pdf();
			GenerarNombreExcel("InformeConsumoGlobalUnidad");
			// Must precede the fill, which writes CabUnidad, CabSuperficie and the other column
			// labels loaded here.
			GetCabecerasConsumoGlobalUnidad();
			
			_logger.Debug("Recuperar Datos");
			recuperarDatosListadoConsumoGlobalUnidad();
			
			_logger.Debug("Rellenar XLS");
			// Reads the five lists set by the fetch just above; called on a fresh instance without
			// that fetch, the first .Count would meet a null list.
			RellenarConsumoGlobalUnidadXls();
			
			_logger.Debug("Cerrar Xls");
			// The workbook is written to file_xls only at this step; an exception in the fill
			// leaves no Excel file behind.
			xls_document.SaveExcelFile();
			
			_logger.Debug("Devolver nombre de fichero");
			// Returns nameFileXls, the bare name, which the caller pairs with the temporary
			// directory to locate the file.
			return nameFileXls;
		}
		
		/// <summary>
		/// Keeps a fixed order: create the file, load labels, build and attach the page header,
		/// fetch data, open the document, fill it, close it. The page header text depends on the
		/// labels, so it cannot be built before GetCabecerasConsumoGlobalUnidad, and the fill
		/// writes into the document opened by AbrirPdf, so it has to follow it.
		/// </summary>
		public String GenerarConsumoGlobalUnidadPDF(String fechaInicio, String fechaFin){
			AsignarFechas(fechaInicio, fechaFin);
			pdf_documento = new Pdf();
			GenerarNombrePdf("InformeConsumoGlobalUnidad");
			GetCabecerasConsumoGlobalUnidad();
			
			// A new header object per report; its text is built from the title label, the date
			// caption and both dates.
			CabeceraInforme cabecera = new CabeceraInforme();
			// ToShortDateString uses the current thread culture, not the es-ES cultura used for
			// parsing, so the dates in the title follow the server's short date pattern; cultura
			// is passed separately to the header.
			cabecera.GenerateCabecera(CabTituloConsumoGlobalUnidad + " " + CabTituloFecha + " " + this.fechaInicio.ToShortDateString() + " " + this.fechaFin.ToShortDateString(), nombreComunidad, this.cultura);
			cabecera.setCabeceraTabla();
			
			// Se procede a renderizar la cabecera
			
			pdf_documento.SetHeaderFooter(cabecera);
			
			_logger.Debug("Recuperar Datos");
			recuperarDatosListadoConsumoGlobalUnidad();
			
			_logger.Debug("Abrir pdf");
			// The data is fetched before the document is opened, so a failing query stops the call
			// with the file created but never opened or closed.
			pdf_documento.AbrirPdf();
			
			_logger.Debug("Rellenar Xls");
			// Builds the whole single-table body from the five result lists.
			RellenarConsumoGlobalUnidadPDF();
			
			_logger.Debug("Cerrar Pdf");
			// Closing finishes the file; name_file, not the full path, is returned.
			pdf_documento.CerrarPdf();
			return name_file;
		}
		
		/// <summary>
		/// Writes one sheet named "Consumo Global". Column 1 holds the six labels in rows 0 to 5,
		/// and every row of the five lists becomes its own column, with all five uses written back
		/// to back: there are no use titles, subtotals or grand totals in this workbook, unlike the
		/// PDF version.
		/// </summary>
		private void RellenarConsumoGlobalUnidadXls(){
			int x =0;
			int y =0;
			
			x =1;
			y = 0;
			// AddCellData receives y first and x second; y is stepped through the six metrics of
			// one column and x moves one column to the right per step.
			xls_document.AddSheet("Consumo Global");
			// The fourth argument is true for the label column and false for data cells.
			xls_document.AddCellData(y++, x, CabUnidad, true);
			xls_document.AddCellData(y++, x, CabSuperficie, true);
			xls_document.AddCellData(y++, x, CabRiegos, true);
			xls_document.AddCellData(y++, x, CabM3HaRiego, true);
			xls_document.AddCellData(y++, x, CabM3Ha, true);
			xls_document.AddCellData(y++, x, CabConsumo, true);
			
			// Working variables reused by all five loops; each loop overwrites them for every row,
			// so nothing carries over between rows.
			Hashtable registroLista;
			int riegos = 0;
			double consumom3ha_riego = 0;
			double consumom3ha = 0;
			long consumo = 0;
			double superficie = 0;
			string nombreUnidad = "";
			// Agricola rows come first, in the query's order by unit name, followed by the other
			// four uses in fixed order.
			for(int i=0; i<rsQueryAgricola.Count; i++){
				registroLista = (Hashtable)rsQueryAgricola[i];
				nombreUnidad = registroLista["nombre"].ToString();
				// consumo is rounded before the ratios are taken, so the ratios use the rounded
				// figure. Math.Round without a mode rounds halves to even: 2500.5 becomes 2500 and
				// 2501.5 becomes 2502.
				consumo = (long)Math.Round(double.Parse(registroLista["consumo"].ToString()), 0);
				riegos = int.Parse(registroLista["numriegos"].ToString());
				superficie = double.Parse(registroLista["superficie"].ToString());
				// long divided by double gives a double. Example: consumo 2500 over superficie
				// 12.5 gives 200. A superficie of 0 gives Infinity (or NaN when consumo is also 0)
				// rather than an exception.
				consumom3ha = consumo / superficie;
				// Per-riego figure from the per-surface one: 200 with numriegos 4 gives 50.
				// numriegos is parsed as int here, so a value with a decimal part throws
				// FormatException.
				consumom3ha_riego = consumom3ha / riegos;
				
				// x advances once before the row's cells and once after, so with labels in column
				// 1 the rows land in columns 2, 4, 6 and so on, with one empty column after each
				// row.
				x++;
				y = 0;
				// The six cells go to rows 0 to 5 in the same order as the labels in column 1;
				// reordering one list without the other misaligns labels and values.
				xls_document.AddCellData(y++, x, nombreUnidad, false);
				xls_document.AddCellData(y++, x, superficie, false, "#,##0.0000");
				xls_document.AddCellData(y++, x, riegos, false, "#,0");
				xls_document.AddCellData(y++, x, consumom3ha_riego, false, "#,0.00");
				xls_document.AddCellData(y++, x, consumom3ha, false, "#,0.00");
				xls_document.AddCellData(y++, x, (double)consumo, false, "#,0");
				// After this second step x points at the empty column; the next row's first x++
				// skips over it.
				x++;
				y = 0;
				
			}
			// Precario rows continue from the current x, so their columns follow straight after
			// the Agricola ones with nothing marking where one use ends.
			for(int i=0; i<rsQueryPrecario.Count; i++){
				registroLista = (Hashtable)rsQueryPrecario[i];
				nombreUnidad = registroLista["nombre"].ToString();
				consumo = (long)Math.Round(double.Parse(registroLista["consumo"].ToString()), 0);
				riegos = int.Parse(registroLista["numriegos"].ToString());
				superficie = double.Parse(registroLista["superficie"].ToString());
				consumom3ha = consumo / superficie;
				consumom3ha_riego = consumom3ha / riegos;
				
				x++;
				y = 0;
				xls_document.AddCellData(y++, x, nombreUnidad, false);
				xls_document.AddCellData(y++, x, superficie, false, "#,##0.0000");
				xls_document.AddCellData(y++, x, riegos, false, "#,0");
				xls_document.AddCellData(y++, x, consumom3ha_riego, false, "#,0.00");
				xls_document.AddCellData(y++, x, consumom3ha, false, "#,0.00");
				xls_document.AddCellData(y++, x, (double)consumo, false, "#,0");
				x++;
				y = 0;
				
			}
			// Ganadero rows: the superficie here is the hect_equiparadas value the query returns
			// under the superficie name, written in the same surface row as the other uses.
			for(int i=0; i<rsQueryGanadero.Count; i++){
				registroLista = (Hashtable)rsQueryGanadero[i];
				nombreUnidad = registroLista["nombre"].ToString();
				consumo = (long)Math.Round(double.Parse(registroLista["consumo"].ToString()), 0);
				riegos = int.Parse(registroLista["numriegos"].ToString());
				superficie = double.Parse(registroLista["superficie"].ToString());
				consumom3ha = consumo / superficie;
				consumom3ha_riego = consumom3ha / riegos;
				
				x++;
				y = 0;
				xls_document.AddCellData(y++, x, nombreUnidad, false);
				xls_document.AddCellData(y++, x, superficie, false, "#,##0.0000");
				xls_document.AddCellData(y++, x, riegos, false, "#,0");
				xls_document.AddCellData(y++, x, consumom3ha_riego, false, "#,0.00");
				xls_document.AddCellData(y++, x, consumom3ha, false, "#,0.00");
				xls_document.AddCellData(y++, x, (double)consumo, false, "#,0");
				x++;
				y = 0;
				
			}
			// Industrial rows, same steps; their superficie also comes from hect_equiparadas.
			for(int i=0; i<rsQueryIndustrial.Count; i++){
				registroLista = (Hashtable)rsQueryIndustrial[i];
				nombreUnidad = registroLista["nombre"].ToString();
				consumo = (long)Math.Round(double.Parse(registroLista["consumo"].ToString()), 0);
				riegos = int.Parse(registroLista["numriegos"].ToString());
				superficie = double.Parse(registroLista["superficie"].ToString());
				consumom3ha = consumo / superficie;
				consumom3ha_riego = consumom3ha / riegos;
				
				x++;
				y = 0;
				xls_document.AddCellData(y++, x, nombreUnidad, false);
				xls_document.AddCellData(y++, x, superficie, false, "#,##0.0000");
				xls_document.AddCellData(y++, x, riegos, false, "#,0");
				xls_document.AddCellData(y++, x, consumom3ha_riego, false, "#,0.00");
				xls_document.AddCellData(y++, x, consumom3ha, false, "#,0.00");
				xls_document.AddCellData(y++, x, (double)consumo, false, "#,0");
				x++;
				y = 0;
				
			}
			// Urbano rows close the sheet; with N rows across all five uses the last data column
			// is 2N.
			for(int i=0; i<rsQueryUrbano.Count; i++){
				registroLista = (Hashtable)rsQueryUrbano[i];
				nombreUnidad = registroLista["nombre"].ToString();
				consumo = (long)Math.Round(double.Parse(registroLista["consumo"].ToString()), 0);
				riegos = int.Parse(registroLista["numriegos"].ToString());
				superficie = double.Parse(registroLista["superficie"].ToString());
				consumom3ha = consumo / superficie;
				consumom3ha_riego = consumom3ha / riegos;
				
				x++;
				y = 0;
				xls_document.AddCellData(y++, x, nombreUnidad, false);
				xls_document.AddCellData(y++, x, superficie, false, "#,##0.0000");
				xls_document.AddCellData(y++, x, riegos, false, "#,0");
				xls_document.AddCellData(y++, x, consumom3ha_riego, false, "#,0.00");
				xls_document.AddCellData(y++, x, consumom3ha, false, "#,0.00");
				xls_document.AddCellData(y++, x, (double)consumo, false, "#,0");
				x++;
				y = 0;
				
			}
			
		}
		
		/// <summary>
		/// Builds one six-column table: a header row, then for each use in fixed order a title row,
		/// one row per unit and a subtotal row, with a blank spacer row between uses, and finally a
		/// spacer and a grand-total row. Subtotals weight riegos by surface instead of averaging
		/// per-row figures, as traced at the Agricola totals.
		/// </summary>
		private void RellenarConsumoGlobalUnidadPDF(){
			// CrearTabla returns an integer handle that every later call for this table passes
			// back.
			int newTable = pdf_documento.CrearTabla(6);
			// Relative widths for the six columns; the array length has to match the count given
			// to CrearTabla and the six cells added to every row.
			float[] widths = new float[]{22f, 15f, 8f, 10f, 10f, 12f};
			pdf_documento.setAnchoDeColumnasTabla(newTable, widths);
			ArrayList filaCelda = new ArrayList();
			// Header cells use the two-argument CrearDatosCelda form, as do title and total cells,
			// while unit rows use the one-argument form.
			filaCelda.Add(pdf_documento.CrearDatosCelda(CabUnidad, ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(CabSuperficie, ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(CabRiegos, ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(CabM3HaRiego, ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(CabM3Ha, ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(CabConsumo, ""));
			// The column header row goes through UltimasCeldasBordeAbajo, the unit rows and title
			// rows through CrearCeldasSinBorde, and each subtotal through
			// PrimerasCeldasBordeArriba.
			pdf_documento.UltimasCeldasBordeAbajo(newTable, filaCelda);
			
			filaCelda = new ArrayList();
			// Use title row: the label in the first cell and five empty cells so the row fills all
			// six columns.
			filaCelda.Add(pdf_documento.CrearDatosCelda(CabUsoAgricola, ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			// Every row added to this table carries exactly six cells; a shorter row would leave
			// the table's column count unmet.
			pdf_documento.CrearCeldasSinBorde(newTable, filaCelda);
			
			Hashtable registroLista;
			
			// Grand total over all five uses, kept as a long sum of the rounded per-row consumo
			// values.
			long consumototal = 0;
			
			// Per-use totals of rounded consumption, also long, so they add exactly and print with
			// no decimals.
			long consumo_Agricola = 0;
			long consumo_Precario = 0;
			long consumo_Ganadero = 0;
			long consumo_Industrial = 0;
			long consumo_Urbano = 0;
			
			// Per-use surface totals; they are the denominators for the subtotal ratios and their
			// sum is the grand-total surface.
			double superficie_Agricola = 0;
			double superficie_Precario = 0;
			double superficie_Ganadero = 0;
			double superficie_Industrial = 0;
			double superficie_Urbano = 0;
			
			// Not counts: each adds superficie times riegos per row, so dividing by the use's
			// surface later gives a surface-weighted average number of riegos.
			double riegos_Agricola = 0;
			double riegos_Precario = 0;
			double riegos_Ganadero = 0;
			double riegos_Industrial = 0;
			double riegos_Urbano = 0;
			
			// riegos is a double in this method, which the weighted sums and the "#,0" format both
			// accept.
			double riegos = 0;
			double consumom3ha_riego = 0;
			double consumom3ha = 0;
			long consumo = 0;
			double superficie = 0;
			string nombreUnidad = "";
			
			//******************
			//Uso Agricola
			//******************
			for(int i=0; i<rsQueryAgricola.Count; i++){
				registroLista = (Hashtable)rsQueryAgricola[i];
				nombreUnidad = registroLista["nombre"].ToString();
				consumo = (long)Math.Round(double.Parse(registroLista["consumo"].ToString()), 0);
				// Only this Agricola pass parses numriegos with double.Parse; the four other
				// passes use int.Parse, which throws on text with a decimal part. In both cases
				// the value ends up in the double riegos.
				riegos = double.Parse(registroLista["numriegos"].ToString());
				superficie = double.Parse(registroLista["superficie"].ToString());
				consumom3ha = consumo / superficie;
				consumom3ha_riego = consumom3ha / riegos;
				
				// Each row feeds both the running grand total and the use's own total.
				consumototal += consumo;
				consumo_Agricola += consumo;
				superficie_Agricola += superficie;
				// Weighted sum: a 10 surface row with 2 riegos adds 20.
				riegos_Agricola += superficie * riegos;
				
				// Unit row: name, surface with four decimals, riegos as a whole number, the two
				// ratios with two decimals and consumption with none, all formatted with es-ES, so
				// 12345.5 prints as 12.345,50.
				filaCelda = new ArrayList();
				filaCelda.Add(pdf_documento.CrearDatosCelda(nombreUnidad));
				filaCelda.Add(pdf_documento.CrearDatosCelda(superficie.ToString("#,0.0000", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(riegos.ToString("#,0", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(consumom3ha_riego.ToString("#,0.00", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(consumom3ha.ToString("#,0.00", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0", cultura)));
				pdf_documento.CrearCeldasSinBorde(newTable, filaCelda);
			}
			
			// Subtotal ratios start at 0 and stay 0 unless the guards below allow the division.
			double totalConsumoM3Ha_R = 0;
			double totalConsumoM3Ha = 0;
			double totalConsumoM3HaRiego = 0;
			// Example with two units, 10 surface / 2 riegos / 1000 and 30 surface / 4 riegos /
			// 6000: surface 40, weighted riegos (20 + 120) / 40 = 3.5, per surface 7000 / 40 =
			// 175. With no Agricola rows the surface is 0 and the totals stay 0 instead of
			// dividing by zero.
			if(superficie_Agricola > 0){
				totalConsumoM3Ha_R = riegos_Agricola / superficie_Agricola;
				totalConsumoM3Ha = consumo_Agricola / superficie_Agricola;
			}
			// Continuing the example: 175 / 3.5 = 50 per surface per riego. Computing it from the
			// weighted totals rather than averaging the rows' own figures makes larger units count
			// for more.
			if(totalConsumoM3Ha_R > 0){
				totalConsumoM3HaRiego = totalConsumoM3Ha / totalConsumoM3Ha_R;
			}
			// The subtotal's riegos cell is the weighted average with two decimals, 3.5 in the
			// example, while the unit rows show whole counts.
			filaCelda = new ArrayList();
			filaCelda.Add(pdf_documento.CrearDatosCelda(CabTotal, ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(superficie_Agricola.ToString("#,0.0000", cultura), ""));
			// Same "#,0.00" pattern as the ratios, so the average keeps two decimals in es-ES
			// form, such as 3,50.
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoM3Ha_R.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoM3HaRiego.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoM3Ha.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(consumo_Agricola.ToString("#,0", cultura), ""));
			// Subtotal row closes the Agricola section; the spacer below starts the Precario one.
			pdf_documento.PrimerasCeldasBordeArriba(newTable, filaCelda);
			
			//******************
			//Uso Precario
			//******************
			filaCelda = new ArrayList();
			// Spacer row: a single-space first cell and five empty cells, giving a blank line
			// between sections.
			filaCelda.Add(pdf_documento.CrearDatosCelda(" "));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			pdf_documento.CrearCeldasSinBorde(newTable, filaCelda);
			
			filaCelda = new ArrayList();
			filaCelda.Add(pdf_documento.CrearDatosCelda(CabUsoPrecario, ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			pdf_documento.CrearCeldasSinBorde(newTable, filaCelda);
			
			// Precario rows, same per-row steps; consumototal keeps growing across uses while
			// consumo_Precario starts from zero.
			for(int i=0; i<rsQueryPrecario.Count; i++){
				registroLista = (Hashtable)rsQueryPrecario[i];
				nombreUnidad = registroLista["nombre"].ToString();
				consumo = (long)Math.Round(double.Parse(registroLista["consumo"].ToString()), 0);
				// int.Parse here: a numriegos value such as "2.0" throws FormatException in this
				// pass, though the Agricola pass would accept it.
				riegos = int.Parse(registroLista["numriegos"].ToString());
				superficie = double.Parse(registroLista["superficie"].ToString());
				consumom3ha = consumo / superficie;
				consumom3ha_riego = consumom3ha / riegos;
				
				consumototal += consumo;
				consumo_Precario += consumo;

				superficie_Precario += superficie;
				riegos_Precario += superficie * riegos;
				filaCelda = new ArrayList();
				filaCelda.Add(pdf_documento.CrearDatosCelda(nombreUnidad));
				filaCelda.Add(pdf_documento.CrearDatosCelda(superficie.ToString("#,0.0000", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(riegos.ToString("#,0", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(consumom3ha_riego.ToString("#,0.00", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(consumom3ha.ToString("#,0.00", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0", cultura)));
				pdf_documento.CrearCeldasSinBorde(newTable, filaCelda);
			}
			
			// The three subtotal ratios are reset before each use, so a use with no rows prints
			// zeros rather than the previous use's figures.
			totalConsumoM3Ha_R = 0;
			totalConsumoM3Ha = 0;
			totalConsumoM3HaRiego = 0;
			// Same surface guard as Agricola: no Precario rows means a zero surface and zero
			// subtotals.
			if(superficie_Precario > 0){
				totalConsumoM3Ha_R = riegos_Precario / superficie_Precario;
				totalConsumoM3Ha = consumo_Precario / superficie_Precario;
			}
			if(totalConsumoM3Ha_R > 0){
				totalConsumoM3HaRiego = totalConsumoM3Ha / totalConsumoM3Ha_R;
			}
			filaCelda = new ArrayList();
			filaCelda.Add(pdf_documento.CrearDatosCelda(CabTotal, ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(superficie_Precario.ToString("#,0.0000", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoM3Ha_R.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoM3HaRiego.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoM3Ha.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(consumo_Precario.ToString("#,0", cultura), ""));
			pdf_documento.PrimerasCeldasBordeArriba(newTable, filaCelda);
			
			
			
			//******************
			//Uso Ganadero
			//******************
			filaCelda = new ArrayList();
			// Spacer and title rows for Ganadero, built the same way as the Precario ones.
			filaCelda.Add(pdf_documento.CrearDatosCelda(" "));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			pdf_documento.CrearCeldasSinBorde(newTable, filaCelda);
			
			filaCelda = new ArrayList();
			filaCelda.Add(pdf_documento.CrearDatosCelda(CabUsoGanadero, ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			pdf_documento.CrearCeldasSinBorde(newTable, filaCelda);
			// Ganadero rows; the surface is the hect_equiparadas value from the query, and it adds
			// to the grand-total surface like any other.
			for(int i=0; i<rsQueryGanadero.Count; i++){
				registroLista = (Hashtable)rsQueryGanadero[i];
				nombreUnidad = registroLista["nombre"].ToString();
				consumo = (long)Math.Round(double.Parse(registroLista["consumo"].ToString()), 0);
				// int.Parse again, so this section also requires whole-number numriegos text.
				riegos = int.Parse(registroLista["numriegos"].ToString());
				superficie = double.Parse(registroLista["superficie"].ToString());
				consumom3ha = consumo / superficie;
				consumom3ha_riego = consumom3ha / riegos;
				
				consumototal += consumo;
				consumo_Ganadero += consumo;

				superficie_Ganadero += superficie;
				riegos_Ganadero += superficie * riegos;
				
				filaCelda = new ArrayList();
				filaCelda.Add(pdf_documento.CrearDatosCelda(nombreUnidad));
				filaCelda.Add(pdf_documento.CrearDatosCelda(superficie.ToString("#,0.0000", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(riegos.ToString("#,0", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(consumom3ha_riego.ToString("#,0.00", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(consumom3ha.ToString("#,0.00", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0", cultura)));
				pdf_documento.CrearCeldasSinBorde(newTable, filaCelda);
			}
			
			// Reset so the Ganadero subtotal uses only Ganadero accumulators.
			totalConsumoM3Ha_R = 0;
			totalConsumoM3Ha = 0;
			totalConsumoM3HaRiego = 0;
			if(superficie_Ganadero > 0){
				totalConsumoM3Ha_R = riegos_Ganadero / superficie_Ganadero;
				totalConsumoM3Ha = consumo_Ganadero / superficie_Ganadero;
			}
			if(totalConsumoM3Ha_R > 0){
				totalConsumoM3HaRiego = totalConsumoM3Ha / totalConsumoM3Ha_R;
			}
			filaCelda = new ArrayList();
			filaCelda.Add(pdf_documento.CrearDatosCelda(CabTotal, ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(superficie_Ganadero.ToString("#,0.0000", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoM3Ha_R.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoM3HaRiego.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoM3Ha.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(consumo_Ganadero.ToString("#,0", cultura), ""));
			pdf_documento.PrimerasCeldasBordeArriba(newTable, filaCelda);
			
			//******************
			//Uso Industrial
			//******************
			filaCelda = new ArrayList();
			filaCelda.Add(pdf_documento.CrearDatosCelda(" "));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			pdf_documento.CrearCeldasSinBorde(newTable, filaCelda);
			
			filaCelda = new ArrayList();
			filaCelda.Add(pdf_documento.CrearDatosCelda(CabUsoIndustrial, ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			pdf_documento.CrearCeldasSinBorde(newTable, filaCelda);
			// Industrial rows, same steps; surface again from hect_equiparadas.
			for(int i=0; i<rsQueryIndustrial.Count; i++){
				registroLista = (Hashtable)rsQueryIndustrial[i];
				nombreUnidad = registroLista["nombre"].ToString();
				consumo = (long)Math.Round(double.Parse(registroLista["consumo"].ToString()), 0);
				riegos = int.Parse(registroLista["numriegos"].ToString());
				superficie = double.Parse(registroLista["superficie"].ToString());
				consumom3ha = consumo / superficie;
				consumom3ha_riego = consumom3ha / riegos;
				
				consumototal += consumo;
				consumo_Industrial += consumo;

				superficie_Industrial += superficie;
				riegos_Industrial += superficie * riegos;
				
				filaCelda = new ArrayList();
				filaCelda.Add(pdf_documento.CrearDatosCelda(nombreUnidad));
				filaCelda.Add(pdf_documento.CrearDatosCelda(superficie.ToString("#,0.0000", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(riegos.ToString("#,0", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(consumom3ha_riego.ToString("#,0.00", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(consumom3ha.ToString("#,0.00", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0", cultura)));
				pdf_documento.CrearCeldasSinBorde(newTable, filaCelda);
			}
			
			totalConsumoM3Ha_R = 0;
			totalConsumoM3Ha = 0;
			totalConsumoM3HaRiego = 0;
			// An Industrial section with no rows still prints its title, a zero subtotal and the
			// spacer.
			if(superficie_Industrial > 0){
				totalConsumoM3Ha_R = riegos_Industrial / superficie_Industrial;
				totalConsumoM3Ha = consumo_Industrial / superficie_Industrial;
			}
			if(totalConsumoM3Ha_R > 0){
				totalConsumoM3HaRiego = totalConsumoM3Ha / totalConsumoM3Ha_R;
			}
			filaCelda = new ArrayList();
			filaCelda.Add(pdf_documento.CrearDatosCelda(CabTotal, ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(superficie_Industrial.ToString("#,0.0000", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoM3Ha_R.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoM3HaRiego.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoM3Ha.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(consumo_Industrial.ToString("#,0", cultura), ""));
			pdf_documento.PrimerasCeldasBordeArriba(newTable, filaCelda);
			
			
			//******************
			//Uso Urbano
			//******************
			filaCelda = new ArrayList();
			filaCelda.Add(pdf_documento.CrearDatosCelda(" "));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			pdf_documento.CrearCeldasSinBorde(newTable, filaCelda);
			
			filaCelda = new ArrayList();
			filaCelda.Add(pdf_documento.CrearDatosCelda(CabUsoUrbano, ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			pdf_documento.CrearCeldasSinBorde(newTable, filaCelda);
			
			// Urbano rows, the last use section.
			for(int i=0; i<rsQueryUrbano.Count; i++){
				registroLista = (Hashtable)rsQueryUrbano[i];
				nombreUnidad = registroLista["nombre"].ToString();
				consumo = (long)Math.Round(double.Parse(registroLista["consumo"].ToString()), 0);
				riegos = int.Parse(registroLista["numriegos"].ToString());
				superficie = double.Parse(registroLista["superficie"].ToString());
				consumom3ha = consumo / superficie;
				consumom3ha_riego = consumom3ha / riegos;
				
				consumototal += consumo;
				consumo_Urbano += consumo;

				superficie_Urbano += superficie;
				riegos_Urbano += superficie * riegos;
				
				filaCelda = new ArrayList();
				filaCelda.Add(pdf_documento.CrearDatosCelda(nombreUnidad));
				filaCelda.Add(pdf_documento.CrearDatosCelda(superficie.ToString("#,0.0000", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(riegos.ToString("#,0", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(consumom3ha_riego.ToString("#,0.00", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(consumom3ha.ToString("#,0.00", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0", cultura)));
				pdf_documento.CrearCeldasSinBorde(newTable, filaCelda);
			}
			
			// Last subtotal reset; the grand totals below reuse these variables.
			totalConsumoM3Ha_R = 0;
			totalConsumoM3Ha = 0;
			totalConsumoM3HaRiego = 0;
			if(superficie_Urbano > 0){
				totalConsumoM3Ha_R = riegos_Urbano / superficie_Urbano;
				totalConsumoM3Ha = consumo_Urbano / superficie_Urbano;
			}
			if(totalConsumoM3Ha_R > 0){
				totalConsumoM3HaRiego = totalConsumoM3Ha / totalConsumoM3Ha_R;
			}
			filaCelda = new ArrayList();
			filaCelda.Add(pdf_documento.CrearDatosCelda(CabTotal, ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(superficie_Urbano.ToString("#,0.0000", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoM3Ha_R.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoM3HaRiego.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoM3Ha.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(consumo_Urbano.ToString("#,0", cultura), ""));
			pdf_documento.PrimerasCeldasBordeArriba(newTable, filaCelda);
			
			//******************
			//Totales
			//******************
			filaCelda = new ArrayList();
			filaCelda.Add(pdf_documento.CrearDatosCelda(" "));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			pdf_documento.CrearCeldasSinBorde(newTable, filaCelda);
			
			// Grand totals come from the summed accumulators, not from averaging the five subtotal
			// rows, so each use counts by its surface. Example: Agricola 40 surface averaging 3.5
			// riegos plus Ganadero 10 surface averaging 1 riego gives (140 + 10) / 50 = 3.0.
			double superficieListado = superficie_Agricola + superficie_Precario + superficie_Ganadero + superficie_Industrial + superficie_Urbano;
			totalConsumoM3Ha_R = 0;
			totalConsumoM3Ha = 0;
			if(superficieListado > 0){
				// The five weighted riegos sums divided by the total surface; when every list is
				// empty the surface guard leaves all grand ratios at 0.
				totalConsumoM3Ha_R = (riegos_Agricola + riegos_Precario + riegos_Ganadero + riegos_Industrial + riegos_Urbano) / superficieListado;
				totalConsumoM3Ha = consumototal / superficieListado;
			}
			
			// Computed from the two grand figures, as in each subtotal: consumption per surface
			// divided by average riegos.
			totalConsumoM3HaRiego = 0;
			if(totalConsumoM3Ha_R > 0){
				totalConsumoM3HaRiego = totalConsumoM3Ha / totalConsumoM3Ha_R;
			}
			// Grand-total row, labelled with CabTotalListado.
			filaCelda = new ArrayList();
			filaCelda.Add(pdf_documento.CrearDatosCelda(CabTotalListado, ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(superficieListado.ToString("#,0.0000", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoM3Ha_R.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoM3HaRiego.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoM3Ha.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(consumototal.ToString("#,0", cultura), ""));
			// Unlike the subtotals, this row goes through CrearCeldasSinBorde.
			pdf_documento.CrearCeldasSinBorde(newTable, filaCelda);
			// Closes the table after the last row; nothing is drawn into it afterwards.
			pdf_documento.CerrarTabla(newTable, 1);

		}
		
		/// <summary>
		/// Runs five queries of identical shape, differing only in the use table joined and, for
		/// Ganadero, Industrial and Urbano, in reading hect_equiparadas as the surface. Each query
		/// builds three CTEs over the same join chain and date filter and joins them on the unit
		/// id, returning one row per unit with superficie, nombre, consumo and numriegos. The date
		/// filter keeps concessions whose usage period overlaps the requested range.
		/// </summary>
		private void recuperarDatosListadoConsumoGlobalUnidad()
		{
			// Each use overwrites selectQuery and fieldlist in full before its EjecutaSelect call,
			// so the five queries share nothing but these variables.
			string selectQuery = "";
			string fieldlist = "";
			
					
			//******************
			//Uso Agricola
			//******************
			selectQuery = "WITH superficieconsumo AS (SELECT SUM(sup.superficie) as superficie , nombre, idunidad FROM (";
			// superficieconsumo: the inner DISTINCT keeps one row per use and unit, so a use
			// reached through several concessions or hydrant-parcel links adds its surface once
			// before SUM groups by unit.
			selectQuery += " SELECT distinct uso_agricola.id_uso, uso_agricola.superficie, unidad_gestion.nombre, unidad_gestion.id as idunidad";
			// Join chain: concession, concession-use link, use, use subtype, hydrant-parcel link,
			// hydrant point, secondary intake, secondary line, hydraulic line and unit. These
			// comma joins with WHERE conditions are inner joins, so a use lacking any link is left
			// out of every figure.
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_agricola, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_agricola.id_uso AND";
			// uso.id_punto_hidrante is matched against rel_hidrante_parcela.idhidranteparcela, not
			// against punto_hidrante directly; the hydrant point is reached through that link
			// table.
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			// The secondary intake is matched through id_secundario_linea on both sides, which
			// then links straight to secondary_linea.id.
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			// Dates are inserted as text in the current thread culture's short date format and
			// cast with ::date, so the database must read that text in the same day and month
			// order. OVERLAPS treats each pair as a half-open period and takes the earlier value
			// of a pair as its start, so a concession ending exactly on the range's first day does
			// not match, while one starting before the range and running into it does.
			selectQuery += " (concesion.fecha_inicio_uso,concesion.fecha_fin_uso) OVERLAPS('" + fechaInicio.ToShortDateString() + "'::date,'" + fechaFin.ToShortDateString() + "'::date)";
			selectQuery += " ) as sup";
			// Grouping by unit id as well as name keeps two units with the same name apart.
			selectQuery += " GROUP BY idunidad, nombre ORDER BY nombre),";
			
			// consumo: sums rel_concesion_uso.consumo_total over the joined rows of each unit,
			// under the same joins and date filter as the surface CTE.
			selectQuery += " consumo AS ( SELECT distinct  sum(rel_concesion_uso.consumo_total) as consumo, unidad_gestion.nombre, unidad_gestion.id as idunidad";
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_agricola, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_agricola.id_uso AND";
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " (concesion.fecha_inicio_uso,concesion.fecha_fin_uso) OVERLAPS('" + fechaInicio.ToShortDateString() + "'::date,'" + fechaFin.ToShortDateString() + "'::date)";
			// Grouped by unit id and name, the same key as the surface CTE, so the final join
			// lines them up one to one.
			selectQuery += " GROUP BY idunidad,unidad_gestion.nombre";
			selectQuery += " ORDER BY unidad_gestion.nombre),";
			
			// riegos: the inner query yields one row per concession and unit, and the outer
			// count(id) turns that into numriegos, the number of distinct concessions per unit. A
			// concession whose uses reach two units counts once in each.
			selectQuery += " riegos AS (SELECT count(id) as numriegos, nombre, idunidad	FROM (SELECT distinct concesion.id, unidad_gestion.nombre, unidad_gestion.id as idunidad FROM";
			selectQuery += " concesion, rel_concesion_uso, uso, uso_agricola, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_agricola.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " (concesion.fecha_inicio_uso,concesion.fecha_fin_uso) OVERLAPS('" + fechaInicio.ToShortDateString() + "'::date,'" + fechaFin.ToShortDateString() + "'::date)";
			// Inner grouping by concession id is what makes the count distinct per concession
			// rather than per use.
			selectQuery += " GROUP BY concesion.id, unidad_gestion.id, unidad_gestion.nombre ORDER BY unidad_gestion.nombre,unidad_gestion.id) as concesiones";
			// Outer grouping by unit produces one numriegos per unit.
			selectQuery += " GROUP BY idunidad, nombre ORDER BY nombre)";
			
			// Output columns match the fieldlist below one for one; the fill code reads them by
			// these names.
			selectQuery += " SELECT superficieconsumo.superficie, superficieconsumo.nombre, consumo.consumo, riegos.numriegos";
			selectQuery += " FROM superficieconsumo INNER JOIN riegos ON superficieconsumo.idunidad = riegos.idunidad";
			// Both joins are inner on idunidad; the three CTEs share joins and filter, so each
			// unit found by one is found by the others. Rows come out ordered by unit name, which
			// becomes the row order in both unit outputs.
			selectQuery += " INNER JOIN consumo ON superficieconsumo.idunidad = consumo.idunidad";
			selectQuery += " ORDER BY nombre";
			
			// The keys the fill code reads from each row (superficie, nombre, consumo, numriegos)
			// are the names listed here.
			fieldlist = "superficie, nombre, consumo, numriegos";
			
			// Result for Agricola; each later block overwrites only its own list.
			rsQueryAgricola = database.EjecutaSelect(selectQuery, fieldlist);
			
			//******************
			//Uso Precario
			//******************
			selectQuery = "WITH superficieconsumo AS (SELECT SUM(sup.superficie) as superficie , nombre, idunidad FROM (";
			// Same query with uso_precario instead of uso_agricola; the Precario surface is read
			// straight from its superficie column.
			selectQuery += " SELECT distinct uso_precario.id_uso, uso_precario.superficie, unidad_gestion.nombre, unidad_gestion.id as idunidad";
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_precario, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_precario.id_uso AND";
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " (concesion.fecha_inicio_uso,concesion.fecha_fin_uso) OVERLAPS('" + fechaInicio.ToShortDateString() + "'::date,'" + fechaFin.ToShortDateString() + "'::date)";
			selectQuery += " ) as sup";
			selectQuery += " GROUP BY idunidad, nombre ORDER BY nombre),";
			
			selectQuery += " consumo AS ( SELECT distinct  sum(rel_concesion_uso.consumo_total) as consumo, unidad_gestion.nombre, unidad_gestion.id as idunidad";
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_precario, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_precario.id_uso AND";
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " (concesion.fecha_inicio_uso,concesion.fecha_fin_uso) OVERLAPS('" + fechaInicio.ToShortDateString() + "'::date,'" + fechaFin.ToShortDateString() + "'::date)";
			selectQuery += " GROUP BY idunidad,unidad_gestion.nombre";
			selectQuery += " ORDER BY unidad_gestion.nombre),";
			
			selectQuery += " riegos AS (SELECT count(id) as numriegos, nombre, idunidad	FROM (SELECT distinct concesion.id, unidad_gestion.nombre, unidad_gestion.id as idunidad FROM";
			selectQuery += " concesion, rel_concesion_uso, uso, uso_precario, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_precario.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " (concesion.fecha_inicio_uso,concesion.fecha_fin_uso) OVERLAPS('" + fechaInicio.ToShortDateString() + "'::date,'" + fechaFin.ToShortDateString() + "'::date)";
			selectQuery += " GROUP BY concesion.id, unidad_gestion.id, unidad_gestion.nombre ORDER BY unidad_gestion.nombre,unidad_gestion.id) as concesiones";
			selectQuery += " GROUP BY idunidad, nombre ORDER BY nombre)";
			
			selectQuery += " SELECT superficieconsumo.superficie, superficieconsumo.nombre, consumo.consumo, riegos.numriegos";
			selectQuery += " FROM superficieconsumo INNER JOIN riegos ON superficieconsumo.idunidad = riegos.idunidad";
			selectQuery += " INNER JOIN consumo ON superficieconsumo.idunidad = consumo.idunidad";
			selectQuery += " ORDER BY nombre";
			
			fieldlist = "superficie, nombre, consumo, numriegos";
			
			// Precario result, consumed by both unit fill methods after Agricola.
			rsQueryPrecario = database.EjecutaSelect(selectQuery, fieldlist);
			
			//******************
			//Uso Ganadero
			//******************
			selectQuery = "WITH superficieconsumo AS (SELECT SUM(sup.superficie) as superficie , nombre, idunidad FROM (";
			// For Ganadero the surface is uso_ganadero.hect_equiparadas aliased as superficie, so
			// downstream code treats it like the other uses' surface.
			selectQuery += " SELECT distinct uso_ganadero.id_uso, uso_ganadero.hect_equiparadas as superficie, unidad_gestion.nombre, unidad_gestion.id as idunidad";
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_ganadero, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_ganadero.id_uso AND";
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " (concesion.fecha_inicio_uso,concesion.fecha_fin_uso) OVERLAPS('" + fechaInicio.ToShortDateString() + "'::date,'" + fechaFin.ToShortDateString() + "'::date)";
			selectQuery += " ) as sup";
			selectQuery += " GROUP BY idunidad, nombre ORDER BY nombre),";
			
			selectQuery += " consumo AS ( SELECT distinct  sum(rel_concesion_uso.consumo_total) as consumo, unidad_gestion.nombre, unidad_gestion.id as idunidad";
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_ganadero, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_ganadero.id_uso AND";
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " (concesion.fecha_inicio_uso,concesion.fecha_fin_uso) OVERLAPS('" + fechaInicio.ToShortDateString() + "'::date,'" + fechaFin.ToShortDateString() + "'::date)";
			selectQuery += " GROUP BY idunidad,unidad_gestion.nombre";
			selectQuery += " ORDER BY unidad_gestion.nombre),";
			
			selectQuery += " riegos AS (SELECT count(id) as numriegos, nombre, idunidad	FROM (SELECT distinct concesion.id, unidad_gestion.nombre, unidad_gestion.id as idunidad FROM";
			selectQuery += " concesion, rel_concesion_uso, uso, uso_ganadero, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_ganadero.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " (concesion.fecha_inicio_uso,concesion.fecha_fin_uso) OVERLAPS('" + fechaInicio.ToShortDateString() + "'::date,'" + fechaFin.ToShortDateString() + "'::date)";
			selectQuery += " GROUP BY concesion.id, unidad_gestion.id, unidad_gestion.nombre ORDER BY unidad_gestion.nombre,unidad_gestion.id) as concesiones";
			selectQuery += " GROUP BY idunidad, nombre ORDER BY nombre)";
			
			selectQuery += " SELECT superficieconsumo.superficie, superficieconsumo.nombre, consumo.consumo, riegos.numriegos";
			selectQuery += " FROM superficieconsumo INNER JOIN riegos ON superficieconsumo.idunidad = riegos.idunidad";
			selectQuery += " INNER JOIN consumo ON superficieconsumo.idunidad = consumo.idunidad";
			selectQuery += " ORDER BY nombre";
			
			fieldlist = "superficie, nombre, consumo, numriegos";
			
			// Ganadero result list.
			rsQueryGanadero = database.EjecutaSelect(selectQuery, fieldlist);
			
			//******************
			//Uso Industrial
			//******************
			selectQuery = "WITH superficieconsumo AS (SELECT SUM(sup.superficie) as superficie , nombre, idunidad FROM (";
			// Industrial also reads hect_equiparadas as superficie; the rest of the query is
			// unchanged.
			selectQuery += " SELECT distinct uso_industrial.id_uso, uso_industrial.hect_equiparadas as superficie, unidad_gestion.nombre, unidad_gestion.id as idunidad";
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_industrial, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_industrial.id_uso AND";
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " (concesion.fecha_inicio_uso,concesion.fecha_fin_uso) OVERLAPS('" + fechaInicio.ToShortDateString() + "'::date,'" + fechaFin.ToShortDateString() + "'::date)";
			selectQuery += " ) as sup";
			selectQuery += " GROUP BY idunidad, nombre ORDER BY nombre),";
			
			selectQuery += " consumo AS ( SELECT distinct  sum(rel_concesion_uso.consumo_total) as consumo, unidad_gestion.nombre, unidad_gestion.id as idunidad";
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_industrial, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_industrial.id_uso AND";
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " (concesion.fecha_inicio_uso,concesion.fecha_fin_uso) OVERLAPS('" + fechaInicio.ToShortDateString() + "'::date,'" + fechaFin.ToShortDateString() + "'::date)";
			selectQuery += " GROUP BY idunidad,unidad_gestion.nombre";
			selectQuery += " ORDER BY unidad_gestion.nombre),";
			
			selectQuery += " riegos AS (SELECT count(id) as numriegos, nombre, idunidad	FROM (SELECT distinct concesion.id, unidad_gestion.nombre, unidad_gestion.id as idunidad FROM";
			selectQuery += " concesion, rel_concesion_uso, uso, uso_industrial, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_industrial.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " (concesion.fecha_inicio_uso,concesion.fecha_fin_uso) OVERLAPS('" + fechaInicio.ToShortDateString() + "'::date,'" + fechaFin.ToShortDateString() + "'::date)";
			selectQuery += " GROUP BY concesion.id, unidad_gestion.id, unidad_gestion.nombre ORDER BY unidad_gestion.nombre,unidad_gestion.id) as concesiones";
			selectQuery += " GROUP BY idunidad, nombre ORDER BY nombre)";
			
			selectQuery += " SELECT superficieconsumo.superficie, superficieconsumo.nombre, consumo.consumo, riegos.numriegos";
			selectQuery += " FROM superficieconsumo INNER JOIN riegos ON superficieconsumo.idunidad = riegos.idunidad";
			selectQuery += " INNER JOIN consumo ON superficieconsumo.idunidad = consumo.idunidad";
			selectQuery += " ORDER BY nombre";
			
			fieldlist = "superficie, nombre, consumo, numriegos";
			
			// Industrial result list.
			rsQueryIndustrial = database.EjecutaSelect(selectQuery, fieldlist);
			
			//******************
			//Uso Urbano
			//******************
			selectQuery = "WITH superficieconsumo AS (SELECT SUM(sup.superficie) as superficie , nombre, idunidad FROM (";
			// Urbano, again with hect_equiparadas as superficie.
			selectQuery += " SELECT distinct uso_urbano.id_uso, uso_urbano.hect_equiparadas as superficie, unidad_gestion.nombre, unidad_gestion.id as idunidad";
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_urbano, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_urbano.id_uso AND";
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " (concesion.fecha_inicio_uso,concesion.fecha_fin_uso) OVERLAPS('" + fechaInicio.ToShortDateString() + "'::date,'" + fechaFin.ToShortDateString() + "'::date)";
			selectQuery += " ) as sup";
			selectQuery += " GROUP BY idunidad, nombre ORDER BY nombre),";
			
			selectQuery += " consumo AS ( SELECT distinct  sum(rel_concesion_uso.consumo_total) as consumo, unidad_gestion.nombre, unidad_gestion.id as idunidad";
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_urbano, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_urbano.id_uso AND";
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " (concesion.fecha_inicio_uso,concesion.fecha_fin_uso) OVERLAPS('" + fechaInicio.ToShortDateString() + "'::date,'" + fechaFin.ToShortDateString() + "'::date)";
			selectQuery += " GROUP BY idunidad,unidad_gestion.nombre";
			selectQuery += " ORDER BY unidad_gestion.nombre),";
			
			selectQuery += " riegos AS (SELECT count(id) as numriegos, nombre, idunidad	FROM (SELECT distinct concesion.id, unidad_gestion.nombre, unidad_gestion.id as idunidad FROM";
			selectQuery += " concesion, rel_concesion_uso, uso, uso_urbano, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_urbano.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " (concesion.fecha_inicio_uso,concesion.fecha_fin_uso) OVERLAPS('" + fechaInicio.ToShortDateString() + "'::date,'" + fechaFin.ToShortDateString() + "'::date)";
			selectQuery += " GROUP BY concesion.id, unidad_gestion.id, unidad_gestion.nombre ORDER BY unidad_gestion.nombre,unidad_gestion.id) as concesiones";
			selectQuery += " GROUP BY idunidad, nombre ORDER BY nombre)";
			
			selectQuery += " SELECT superficieconsumo.superficie, superficieconsumo.nombre, consumo.consumo, riegos.numriegos";
			selectQuery += " FROM superficieconsumo INNER JOIN riegos ON superficieconsumo.idunidad = riegos.idunidad";
			selectQuery += " INNER JOIN consumo ON superficieconsumo.idunidad = consumo.idunidad";
			selectQuery += " ORDER BY nombre";
			
			fieldlist = "superficie, nombre, consumo, numriegos";
			
			// Urbano result; all five lists are now set for the fill step.
			rsQueryUrbano = database.EjecutaSelect(selectQuery, fieldlist);
		}
		#endregion
		
		#region ConsumoGlobalLinea
		
		
		/// <summary>
		/// Same steps as the unit Excel report plus UnificarDatosLinea between fetch and fill,
		/// because the line fill methods read rsUnificado rather than the five lists.
		/// </summary>
		public String GenerarConsumoGlobalLineaXLS(String fechaInicio, String fechaFin){
			
			AsignarFechas(fechaInicio, fechaFin);
			pdf_documento = new Pdf();
			GenerarNombreExcel("InformeConsumoGlobalLinea");
			GetCabecerasConsumoGlobalLinea();
			
			_logger.Debug("Recuperar Datos");
			recuperarDatosListadoConsumoGlobalLinea();
			
			_logger.Debug("Clasificar Datos por UnidadGestion");
			// Regrouping has to follow the fetch: it reads the idunidad field that only the line
			// and hydrant queries return.
			UnificarDatosLinea();
			
			_logger.Debug("Rellenar XLS");
			// Writes one sheet per unit from rsUnificado.
			RellenarConsumoGlobalLineaXls();
			
			_logger.Debug("Cerrar Xls");
			xls_document.SaveExcelFile();
			
			_logger.Debug("Devolver nombre de fichero");
			return nameFileXls;
		}

		/// <summary>
		/// Same order as the unit PDF (create file, labels, header, fetch, open, fill, close), with
		/// the regrouping step inserted before the document is opened.
		/// </summary>
		public String GenerarConsumoGlobalLineaPDF(String fechaInicio, String fechaFin){
			AsignarFechas(fechaInicio, fechaFin);
			pdf_documento = new Pdf();
			GenerarNombrePdf("InformeConsumoGlobalLinea");
			GetCabecerasConsumoGlobalLinea();
			
			CabeceraInforme cabecera = new CabeceraInforme();
			// Title built like the unit report's, with the line title and dates in the current
			// thread culture's short format.
			cabecera.GenerateCabecera(CabTituloConsumoGlobalLinea + " " + CabTituloFecha + " " + this.fechaInicio.ToShortDateString() + " " + this.fechaFin.ToShortDateString(), nombreComunidad, this.cultura);
			cabecera.setCabeceraTabla();
			
			// Se procede a renderizar la cabecera
			
			pdf_documento.SetHeaderFooter(cabecera);
			
			_logger.Debug("Recuperar Datos");
			recuperarDatosListadoConsumoGlobalLinea();
			
			_logger.Debug("Clasificar Datos por UnidadGestion");
			// Leaves rsUnificado keyed by unit id for the fill step.
			UnificarDatosLinea();
			
			_logger.Debug("Abrir pdf");
			// Opened only after the data is fetched and grouped.
			pdf_documento.AbrirPdf();
			
			_logger.Debug("Rellenar Xls");
			RellenarConsumoGlobalLineaPDF();
			
			_logger.Debug("Cerrar Pdf");
			pdf_documento.CerrarPdf();
			return name_file;
		}
		
		/// <summary>
		/// Loads the line report's labels, including CabHoras for the hours column; CabM3Ha again
		/// comes from the "CabM3ha" key.
		/// </summary>
		private void GetCabecerasConsumoGlobalLinea(){
			CabTituloConsumoGlobalLinea = Utilidades.GetCadenaXml(file_xml, idioma, "CabTituloConsumoGlobalLinea");
			CabTituloFecha = Utilidades.GetCadenaXml(file_xml, idioma, "CabTituloFecha");
			CabY = Utilidades.GetCadenaXml(file_xml, idioma, "CabY");
			CabUnidad = Utilidades.GetCadenaXml(file_xml, idioma, "CabUnidad");
			CabLinea = Utilidades.GetCadenaXml(file_xml, idioma, "CabLinea");
			CabFechaInicio = Utilidades.GetCadenaXml(file_xml, idioma, "CabFechaInicio");
			CabFechaFin = Utilidades.GetCadenaXml(file_xml, idioma, "CabFechaFin");
			CabSuperficie = Utilidades.GetCadenaXml(file_xml, idioma, "CabSuperficie");
			CabRiegos = Utilidades.GetCadenaXml(file_xml, idioma, "CabRiegos");
			CabM3HaRiego = Utilidades.GetCadenaXml(file_xml, idioma, "CabM3HaRiego");
			CabM3Ha = Utilidades.GetCadenaXml(file_xml, idioma, "CabM3ha");
			CabConsumo = Utilidades.GetCadenaXml(file_xml, idioma, "CabConsumo");
			// CabHoras feeds the Excel header; the line PDF writes its hours header as literal
			// text instead.
			CabHoras = Utilidades.GetCadenaXml(file_xml, idioma, "CabHoras");
		}
		
		/// <summary>
		/// Same three-CTE pattern as the unit query, grouped by unit and hydraulic line, with two
		/// differences: the filter keeps only concessions whose fecha_inicio_uso falls inside the
		/// range, inclusive at both ends, rather than any overlap, and the riegos CTE also returns
		/// hours of use. Rows carry idunidad so UnificarDatosLinea can regroup them.
		/// </summary>
		private void recuperarDatosListadoConsumoGlobalLinea()
		{
			string selectQuery = "";
			string fieldlist = "";
			
					
			//******************
			//Uso Agricola
			//******************
			selectQuery = "WITH superficieconsumo AS (SELECT SUM(sup.superficie) as superficie , nombre, idunidad, linea, idlinea FROM (";
			// The DISTINCT now includes the line id and name, so a use's surface is counted once
			// per unit and line.
			selectQuery += " SELECT distinct uso_agricola.id_uso, uso_agricola.superficie, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea";
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_agricola, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_agricola.id_uso AND";
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			// Compares fecha_inicio_uso with text literals in the current thread culture's short
			// date form, which the database must read in that order. An end date earlier than the
			// start date matches nothing here, while the unit query's OVERLAPS would still accept
			// the pair.
			selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
			selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre) as sup";
			// Surface summed per unit and line; the line id keeps two lines with the same name
			// apart.
			selectQuery += " GROUP BY idunidad, nombre, linea, idlinea ORDER BY nombre, linea),";
			
			// Consumption summed per unit and line over the joined rows.
			selectQuery += " consumo AS ( SELECT distinct  sum(rel_concesion_uso.consumo_total) as consumo, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea";
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_agricola, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_agricola.id_uso AND";
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
			// Grouping includes the line id, so each line gets its own consumption figure.
			selectQuery += " GROUP BY idunidad,unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre";
			selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre),";
			
			// horas_uso adds the summed hours to the summed days times 24. Example: rows with 3
			// hours and 1 day and with 5 hours and 0 days give (3 + 5) + (1 + 0) × 24 = 32.
			// Because horas_uso and dias_uso are part of the DISTINCT, numriegos counts distinct
			// combinations of concession, hours and days on the line.
			selectQuery += " riegos AS (SELECT count(id) as numriegos, nombre, idunidad, linea, idlinea, (sum(horas_uso) + sum(dias_uso*24)) as horas_uso FROM (SELECT distinct concesion.id, unidad_gestion.nombre, unidad_gestion.id as idunidad,linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, rel_concesion_uso.horas_uso as horas_uso, rel_concesion_uso.dias_uso as dias_uso FROM";
			selectQuery += " concesion, rel_concesion_uso, uso, uso_agricola, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_agricola.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
			// Grouping by hours and days as well as concession keeps one row per distinct
			// combination of those values.
			selectQuery += " GROUP BY concesion.id, unidad_gestion.id, unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre, rel_concesion_uso.horas_uso, rel_concesion_uso.dias_uso ORDER BY unidad_gestion.nombre,linea_hidraulica.nombre) as concesiones";
			selectQuery += " GROUP BY idunidad, nombre, idlinea, linea ORDER BY nombre,linea)";
			
			// Returns idunidad and linea besides the unit fields; UnificarDatosLinea needs
			// idunidad and the fill methods print linea.
			selectQuery += " SELECT superficieconsumo.superficie, superficieconsumo.idunidad, superficieconsumo.nombre, superficieconsumo.linea, consumo.consumo, riegos.numriegos, riegos.horas_uso";
			// Joined on idlinea alone: each line belongs to one unit through
			// linea_hidraulica.id_unidad_gestion, so the line id identifies the row.
			selectQuery += " FROM superficieconsumo INNER JOIN riegos ON superficieconsumo.idlinea = riegos.idlinea";
			selectQuery += " INNER JOIN consumo ON superficieconsumo.idlinea = consumo.idlinea";
			selectQuery += " ORDER BY nombre,linea";
			
			// Adds idunidad, linea and horas_uso to the unit report's fields; the line fill code
			// reads all of them except idunidad, which only the regrouping uses.
			fieldlist = "superficie, idunidad, nombre, linea, consumo, numriegos, horas_uso";
			
			// Agricola rows ordered by unit name and then line name; UnificarDatosLinea keeps that
			// order within each unit.
			rsQueryAgricola = database.EjecutaSelect(selectQuery, fieldlist);
			
			//******************
			//Uso Precario
			//******************
			selectQuery = "WITH superficieconsumo AS (SELECT SUM(sup.superficie) as superficie , nombre, idunidad, linea, idlinea FROM (";
			// Precario version of the line query; surface read from uso_precario.superficie.
			selectQuery += " SELECT distinct uso_precario.id_uso, uso_precario.superficie, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea";
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_precario, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_precario.id_uso AND";
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
			selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre) as sup";
			selectQuery += " GROUP BY idunidad, nombre, linea, idlinea ORDER BY nombre, linea),";
			
			selectQuery += " consumo AS ( SELECT distinct  sum(rel_concesion_uso.consumo_total) as consumo, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea";
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_precario, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_precario.id_uso AND";
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
			selectQuery += " GROUP BY idunidad,unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre";
			selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre),";
			
			selectQuery += " riegos AS (SELECT count(id) as numriegos, nombre, idunidad, linea, idlinea, (sum(horas_uso) + sum(dias_uso*24)) as horas_uso FROM (SELECT distinct concesion.id, unidad_gestion.nombre, unidad_gestion.id as idunidad,linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, rel_concesion_uso.horas_uso as horas_uso, rel_concesion_uso.dias_uso as dias_uso FROM";
			selectQuery += " concesion, rel_concesion_uso, uso, uso_precario, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_precario.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
			selectQuery += " GROUP BY concesion.id, unidad_gestion.id, unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre, rel_concesion_uso.horas_uso, rel_concesion_uso.dias_uso ORDER BY unidad_gestion.nombre,linea_hidraulica.nombre) as concesiones";
			selectQuery += " GROUP BY idunidad, nombre, idlinea, linea ORDER BY nombre,linea)";
			
			selectQuery += " SELECT superficieconsumo.superficie, superficieconsumo.idunidad, superficieconsumo.nombre, superficieconsumo.linea, consumo.consumo, riegos.numriegos, riegos.horas_uso";
			selectQuery += " FROM superficieconsumo INNER JOIN riegos ON superficieconsumo.idlinea = riegos.idlinea";
			selectQuery += " INNER JOIN consumo ON superficieconsumo.idlinea = consumo.idlinea";
			selectQuery += " ORDER BY nombre,linea";
			
			fieldlist = "superficie, idunidad, nombre, linea, consumo, numriegos, horas_uso";
			
			rsQueryPrecario = database.EjecutaSelect(selectQuery, fieldlist);
			
			//******************
			//Uso Ganadero
			//******************
			selectQuery = "WITH superficieconsumo AS (SELECT SUM(sup.superficie) as superficie , nombre, idunidad, linea, idlinea FROM (";
			// Ganadero version, surface from hect_equiparadas.
			selectQuery += " SELECT distinct uso_ganadero.id_uso, uso_ganadero.hect_equiparadas as superficie, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea";
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_ganadero, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_ganadero.id_uso AND";
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
			selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre) as sup";
			selectQuery += " GROUP BY idunidad, nombre, linea, idlinea ORDER BY nombre, linea),";
			
			selectQuery += " consumo AS ( SELECT distinct  sum(rel_concesion_uso.consumo_total) as consumo, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea";
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_ganadero, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_ganadero.id_uso AND";
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
			selectQuery += " GROUP BY idunidad,unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre";
			selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre),";
			
			selectQuery += " riegos AS (SELECT count(id) as numriegos, nombre, idunidad, linea, idlinea, (sum(horas_uso) + sum(dias_uso*24)) as horas_uso FROM (SELECT distinct concesion.id, unidad_gestion.nombre, unidad_gestion.id as idunidad,linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, rel_concesion_uso.horas_uso as horas_uso, rel_concesion_uso.dias_uso as dias_uso FROM";
			selectQuery += " concesion, rel_concesion_uso, uso, uso_ganadero, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_ganadero.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
			selectQuery += " GROUP BY concesion.id, unidad_gestion.id, unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre, rel_concesion_uso.horas_uso, rel_concesion_uso.dias_uso ORDER BY unidad_gestion.nombre,linea_hidraulica.nombre) as concesiones";
			selectQuery += " GROUP BY idunidad, nombre, idlinea, linea ORDER BY nombre,linea)";
			
			selectQuery += " SELECT superficieconsumo.superficie, superficieconsumo.idunidad, superficieconsumo.nombre, superficieconsumo.linea, consumo.consumo, riegos.numriegos, riegos.horas_uso";
			selectQuery += " FROM superficieconsumo INNER JOIN riegos ON superficieconsumo.idlinea = riegos.idlinea";
			selectQuery += " INNER JOIN consumo ON superficieconsumo.idlinea = consumo.idlinea";
			selectQuery += " ORDER BY nombre,linea";
			
			fieldlist = "superficie, idunidad, nombre, linea, consumo, numriegos, horas_uso";
			
			rsQueryGanadero = database.EjecutaSelect(selectQuery, fieldlist);
			
			//******************
			//Uso Industrial
			//******************
			selectQuery = "WITH superficieconsumo AS (SELECT SUM(sup.superficie) as superficie , nombre, idunidad, linea, idlinea FROM (";
			// Industrial version, surface from hect_equiparadas.
			selectQuery += " SELECT distinct uso_industrial.id_uso, uso_industrial.hect_equiparadas as superficie, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea";
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_industrial, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_industrial.id_uso AND";
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
			selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre) as sup";
			selectQuery += " GROUP BY idunidad, nombre, linea, idlinea ORDER BY nombre, linea),";
			
			selectQuery += " consumo AS ( SELECT distinct  sum(rel_concesion_uso.consumo_total) as consumo, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea";
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_industrial, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_industrial.id_uso AND";
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
			selectQuery += " GROUP BY idunidad,unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre";
			selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre),";
			
			selectQuery += " riegos AS (SELECT count(id) as numriegos, nombre, idunidad, linea, idlinea, (sum(horas_uso) + sum(dias_uso*24)) as horas_uso FROM (SELECT distinct concesion.id, unidad_gestion.nombre, unidad_gestion.id as idunidad,linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, rel_concesion_uso.horas_uso as horas_uso, rel_concesion_uso.dias_uso as dias_uso FROM";
			selectQuery += " concesion, rel_concesion_uso, uso, uso_industrial, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_industrial.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
			selectQuery += " GROUP BY concesion.id, unidad_gestion.id, unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre, rel_concesion_uso.horas_uso, rel_concesion_uso.dias_uso ORDER BY unidad_gestion.nombre,linea_hidraulica.nombre) as concesiones";
			selectQuery += " GROUP BY idunidad, nombre, idlinea, linea ORDER BY nombre,linea)";
			
			selectQuery += " SELECT superficieconsumo.superficie, superficieconsumo.idunidad, superficieconsumo.nombre, superficieconsumo.linea, consumo.consumo, riegos.numriegos, riegos.horas_uso";
			selectQuery += " FROM superficieconsumo INNER JOIN riegos ON superficieconsumo.idlinea = riegos.idlinea";
			selectQuery += " INNER JOIN consumo ON superficieconsumo.idlinea = consumo.idlinea";
			selectQuery += " ORDER BY nombre,linea";
			
			fieldlist = "superficie, idunidad, nombre, linea, consumo, numriegos, horas_uso";
			
			rsQueryIndustrial = database.EjecutaSelect(selectQuery, fieldlist);
			
			//******************
			//Uso Urbano
			//******************
			selectQuery = "WITH superficieconsumo AS (SELECT SUM(sup.superficie) as superficie , nombre, idunidad, linea, idlinea FROM (";
			// Urbano version, surface from hect_equiparadas; the last of the five line queries.
			selectQuery += " SELECT distinct uso_urbano.id_uso, uso_urbano.hect_equiparadas as superficie, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea";
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_urbano, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_urbano.id_uso AND";
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
			selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre) as sup";
			selectQuery += " GROUP BY idunidad, nombre, linea, idlinea ORDER BY nombre, linea),";
			
			selectQuery += " consumo AS ( SELECT distinct  sum(rel_concesion_uso.consumo_total) as consumo, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea";
			selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_urbano, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_urbano.id_uso AND";
			selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
			selectQuery += " GROUP BY idunidad,unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre";
			selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre),";
			
			selectQuery += " riegos AS (SELECT count(id) as numriegos, nombre, idunidad, linea, idlinea, (sum(horas_uso) + sum(dias_uso*24)) as horas_uso FROM (SELECT distinct concesion.id, unidad_gestion.nombre, unidad_gestion.id as idunidad,linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, rel_concesion_uso.horas_uso as horas_uso, rel_concesion_uso.dias_uso as dias_uso FROM";
			selectQuery += " concesion, rel_concesion_uso, uso, uso_urbano, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
			selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_urbano.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND";
			selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
			selectQuery += " GROUP BY concesion.id, unidad_gestion.id, unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre, rel_concesion_uso.horas_uso, rel_concesion_uso.dias_uso ORDER BY unidad_gestion.nombre,linea_hidraulica.nombre) as concesiones";
			selectQuery += " GROUP BY idunidad, nombre, idlinea, linea ORDER BY nombre,linea)";
			
			selectQuery += " SELECT superficieconsumo.superficie, superficieconsumo.idunidad, superficieconsumo.nombre, superficieconsumo.linea, consumo.consumo, riegos.numriegos, riegos.horas_uso";
			selectQuery += " FROM superficieconsumo INNER JOIN riegos ON superficieconsumo.idlinea = riegos.idlinea";
			selectQuery += " INNER JOIN consumo ON superficieconsumo.idlinea = consumo.idlinea";
			selectQuery += " ORDER BY nombre,linea";
			
			fieldlist = "superficie, idunidad, nombre, linea, consumo, numriegos, horas_uso";
			
			rsQueryUrbano = database.EjecutaSelect(selectQuery, fieldlist);
		}
		
		/// <summary>
		/// Regroups the five result lists by idunidad into rsUnificado, keeping each use's rows in
		/// query order. The uses are visited in fixed order, so within a unit their keys are added
		/// as Agrícola, Precario, Ganadero, Industrial, Urbano, skipping any use with no rows
		/// there. Used by both the line and hydrant reports, whose rows both carry idunidad; every
		/// use list it creates starts with a row, so none is ever empty.
		/// </summary>
		private void UnificarDatosLinea(){
			int unidadgestion = 0;
			// A new dictionary per call, so the grouping from a previous report on this instance
			// is dropped.
			rsUnificado = new Dictionary<int, Dictionary<string, ArrayList>>();
			Hashtable registroLista;
			// Reassigned for every row below, so this first instance only serves as an initial
			// value.
			Dictionary<string, ArrayList> datosIdUnidad = new Dictionary<string, ArrayList>();
			for(int i=0; i<rsQueryAgricola.Count; i++){
				registroLista = (Hashtable)rsQueryAgricola[i];
				// int.Parse on the idunidad text; a value that is not a whole number throws
				// FormatException and stops the report.
				unidadgestion = int.Parse(registroLista["idunidad"].ToString());
				// In this first pass a known unit can only have been added by this same loop, so
				// its "Agrícola" list already exists and the direct index below cannot miss.
				if(rsUnificado.ContainsKey(unidadgestion)){
					//la unidad ya existe, toca añadir el registro al tipo de riego
					datosIdUnidad = rsUnificado[unidadgestion];
					// Adds the row to the list stored in rsUnificado itself, so no write-back to
					// the dictionary is needed.
					ArrayList registros = datosIdUnidad["Agrícola"];
					registros.Add(registroLista);
				}else{
					// First row seen for this unit: a new use map holding a one-row list.
					datosIdUnidad = new Dictionary<string, ArrayList>();
					ArrayList registros = new ArrayList();
					registros.Add(registroLista);
					datosIdUnidad.Add("Agrícola", registros);
					// Add is safe here because the ContainsKey check above ruled out a duplicate
					// unit key.
					rsUnificado.Add(unidadgestion, datosIdUnidad);
				}
				
			}
			// From here on a unit may already exist from an earlier use without this use's key,
			// hence the extra ContainsKey check before appending.
			for(int i=0; i<rsQueryPrecario.Count; i++){
				registroLista = (Hashtable)rsQueryPrecario[i];
				unidadgestion = int.Parse(registroLista["idunidad"].ToString());
				// A unit with no Agricola rows first appears at this pass and gets only a
				// "Precario" key.
				if(rsUnificado.ContainsKey(unidadgestion)){
					//la unidad ya existe, toca añadir el registro al tipo de riego
					datosIdUnidad = rsUnificado[unidadgestion];
					// Appends to an existing Precario list, or starts one for a unit first created
					// by the Agricola pass.
					if(datosIdUnidad.ContainsKey("Precario")){
						ArrayList registros = datosIdUnidad["Precario"];
						registros.Add(registroLista);
					}else{
						ArrayList registros = new ArrayList();
						registros.Add(registroLista);
						datosIdUnidad.Add("Precario", registros);
					}
				}else{
					// Unit first seen here: its map starts with the Precario key.
					datosIdUnidad = new Dictionary<string, ArrayList>();
					ArrayList registros = new ArrayList();
					registros.Add(registroLista);
					datosIdUnidad.Add("Precario", registros);
					rsUnificado.Add(unidadgestion, datosIdUnidad);
				}
				
			}
			// Same three cases for Ganadero: known unit with the key, known unit without it, new
			// unit.
			for(int i=0; i<rsQueryGanadero.Count; i++){
				registroLista = (Hashtable)rsQueryGanadero[i];
				unidadgestion = int.Parse(registroLista["idunidad"].ToString());
				if(rsUnificado.ContainsKey(unidadgestion)){
					//la unidad ya existe, toca añadir el registro al tipo de riego
					datosIdUnidad = rsUnificado[unidadgestion];
					if(datosIdUnidad.ContainsKey("Ganadero")){
						ArrayList registros = datosIdUnidad["Ganadero"];
						registros.Add(registroLista);
					}else{
						ArrayList registros = new ArrayList();
						registros.Add(registroLista);
						datosIdUnidad.Add("Ganadero", registros);
					}
				}else{
					datosIdUnidad = new Dictionary<string, ArrayList>();
					ArrayList registros = new ArrayList();
					registros.Add(registroLista);
					datosIdUnidad.Add("Ganadero", registros);
					rsUnificado.Add(unidadgestion, datosIdUnidad);
				}
				
			}
			// Same pattern for Industrial.
			for(int i=0; i<rsQueryIndustrial.Count; i++){
				registroLista = (Hashtable)rsQueryIndustrial[i];
				unidadgestion = int.Parse(registroLista["idunidad"].ToString());
				if(rsUnificado.ContainsKey(unidadgestion)){
					//la unidad ya existe, toca añadir el registro al tipo de riego
					datosIdUnidad = rsUnificado[unidadgestion];
					if(datosIdUnidad.ContainsKey("Industrial")){
						ArrayList registros = datosIdUnidad["Industrial"];
						registros.Add(registroLista);
					}else{
						ArrayList registros = new ArrayList();
						registros.Add(registroLista);
						datosIdUnidad.Add("Industrial", registros);
					}
				}else{
					datosIdUnidad = new Dictionary<string, ArrayList>();
					ArrayList registros = new ArrayList();
					registros.Add(registroLista);
					datosIdUnidad.Add("Industrial", registros);
					rsUnificado.Add(unidadgestion, datosIdUnidad);
				}
				
			}
			// Same pattern for Urbano, the last key any unit can receive.
			for(int i=0; i<rsQueryUrbano.Count; i++){
				registroLista = (Hashtable)rsQueryUrbano[i];
				unidadgestion = int.Parse(registroLista["idunidad"].ToString());
				if(rsUnificado.ContainsKey(unidadgestion)){
					//la unidad ya existe, toca añadir el registro al tipo de riego
					datosIdUnidad = rsUnificado[unidadgestion];
					if(datosIdUnidad.ContainsKey("Urbano")){
						ArrayList registros = datosIdUnidad["Urbano"];
						registros.Add(registroLista);
					}else{
						ArrayList registros = new ArrayList();
						registros.Add(registroLista);
						datosIdUnidad.Add("Urbano", registros);
					}
				}else{
					datosIdUnidad = new Dictionary<string, ArrayList>();
					ArrayList registros = new ArrayList();
					registros.Add(registroLista);
					datosIdUnidad.Add("Urbano", registros);
					rsUnificado.Add(unidadgestion, datosIdUnidad);
				}
				
			}
		}

		
		/// <summary>
		/// Walks rsUnificado: for each unit, a one-cell grey table with the unit name, then for
		/// each of its uses a seven-column table with a title row, a header row, one row per line
		/// and a subtotal row; a final table holds the grand total. Despite their names,
		/// consumoAgricola, superficieAgricola and riegosAgricola are per-use subtotals reset for
		/// every use, whatever the use.
		/// </summary>
		private void RellenarConsumoGlobalLineaPDF(){
			// Table handles start at -1 and are replaced by CrearTabla before any row is added.
			int TablaDatos = -1; 
			int TablaNombres = -1;
			ArrayList filaCelda = new ArrayList();
			Hashtable registroLista;
			// Grand totals across every unit and use, filled row by row and used only after both
			// loops.
			long consumototal = 0;
			double superficietotal = 0;
			double riegostotal = 0;
			double riegosuso = 0;
			double horasuso = 0;
			double horastotal = 0;
			
			
			
			// Per-use subtotals, cleared at the start of each use.
			double consumoAgricola = 0;
			double superficieAgricola = 0;
			double riegosAgricola = 0;
			double consumom3ha_riego = 0;
			double consumom3ha = 0;
			long consumo = 0;
			double superficie = 0;
			double horas = 0;
			int riegos = 0;
			string nombreLinea = "";
			
			float[] widths;
			
			// Set from the dictionary key on each unit; the rendering itself uses the name from
			// the first row instead.
			int unidadgestion = 0;
			string unidadname = "";
			// pintado marks that the current unit's name table has been drawn; paginaNueva becomes
			// true after the first unit, so every later unit starts on a new page and the first
			// does not.
			bool pintado = false;
			bool paginaNueva = false;
			Dictionary<string,ArrayList> valor_2;
			string valor_2_key;
			ArrayList valor_2_value;
			// Units come out in rsUnificado's enumeration order and uses in their per-unit map's
			// order; nothing here sorts them again.
			foreach(KeyValuePair<int, Dictionary<string,ArrayList>> dupla in rsUnificado){
				unidadgestion = dupla.Key;
				valor_2 = dupla.Value;
				pintado = false;
				// Set by the previous unit's name table, so the page break falls between units,
				// never before the first.
				if(paginaNueva){
					pdf_documento.NuevaPagina();
				}
				
				// Each use of the unit gets its own table, opened on its first row and closed
				// after its subtotal.
				foreach(KeyValuePair<string,ArrayList> valor in valor_2){
					valor_2_key = valor.Key;
					valor_2_value = valor.Value;
					// Subtotals restart at zero for every use, while the grand totals keep
					// accumulating.
					consumoAgricola = 0;
					horasuso = 0;
					superficieAgricola = 0;
					riegosAgricola = 0;
					
					// Lists are never empty, so the i == 0 branch below always creates the table
					// before the first data row.
					for(int i=0; i<valor_2_value.Count; i++){
						registroLista = (Hashtable)valor_2_value[i];
						// The unit name comes from the first row met, which exists because every
						// use list has at least one row.
						if(!pintado){
							unidadname = registroLista["nombre"].ToString();
							TablaNombres = pdf_documento.CrearTabla(1);
							// Cell colour is state held by pdf_documento: grey is set for the name
							// table, so the data table setup and every data row set white again.
							pdf_documento.SetColorCelda("gris");
							filaCelda = new ArrayList();
							filaCelda.Add(pdf_documento.CrearDatosCelda(unidadname, ""));
							pdf_documento.CrearCeldasSinBorde(TablaNombres, filaCelda);
							pdf_documento.CerrarTabla(TablaNombres);
							// From now on the rest of this unit's uses skip the name table.
							pintado = true;
							paginaNueva = true;
						}
						// First row of a use: open its table and write its title row and column
						// headers.
						if(i == 0){
							// Seven columns, one more than the unit report, for the hours figure.
							TablaDatos = pdf_documento.CrearTabla(7);
							
							pdf_documento.SetColorCelda("blanco");
							// Seven relative widths, one per column; the width array, the column
							// count and the cells per row have to agree.
							widths = new float[]{25f, 15f, 10f, 10f, 12f, 12f, 14f};
							pdf_documento.setAnchoDeColumnasTabla(TablaDatos, widths);
							filaCelda = new ArrayList();
							// The title is the dictionary key, such as "Agrícola", not one of the
							// Cab use labels.
							filaCelda.Add(pdf_documento.CrearDatosCelda(valor_2_key, ""));
							filaCelda.Add(pdf_documento.CrearDatosCelda(""));
							filaCelda.Add(pdf_documento.CrearDatosCelda(""));
							filaCelda.Add(pdf_documento.CrearDatosCelda(""));
							filaCelda.Add(pdf_documento.CrearDatosCelda(""));
							filaCelda.Add(pdf_documento.CrearDatosCelda(""));
							filaCelda.Add(pdf_documento.CrearDatosCelda(""));
							pdf_documento.CrearCeldasSinBorde(TablaDatos, filaCelda);
							
							filaCelda = new ArrayList();
							// First header is CabLinea; the hydrant version puts CabHidrante here.
							filaCelda.Add(pdf_documento.CrearDatosCelda(CabLinea, ""));
							filaCelda.Add(pdf_documento.CrearDatosCelda(CabSuperficie, ""));
							filaCelda.Add(pdf_documento.CrearDatosCelda(CabRiegos, ""));
							// This header is the literal text "Horas", not CabHoras, so changing
							// that label in the resource file does not reach this table.
							filaCelda.Add(pdf_documento.CrearDatosCelda("Horas", ""));
							filaCelda.Add(pdf_documento.CrearDatosCelda(CabM3HaRiego, ""));
							filaCelda.Add(pdf_documento.CrearDatosCelda(CabM3Ha, ""));
							filaCelda.Add(pdf_documento.CrearDatosCelda(CabConsumo, ""));
							pdf_documento.UltimasCeldasBordeAbajo(TablaDatos, filaCelda);
						}
						nombreLinea = registroLista["linea"].ToString();
						// Rounded with banker's rounding before the ratios, as in the unit report.
						consumo = (long)Math.Round(double.Parse(registroLista["consumo"].ToString()), 0);
						// Hours as computed by the query: summed hours plus summed days times 24.
						horas = double.Parse(registroLista["horas_uso"].ToString());
						riegos = int.Parse(registroLista["numriegos"].ToString());
						superficie = double.Parse(registroLista["superficie"].ToString());
						// Per-line ratios: consumo 900 over superficie 4.5 gives 200, and with
						// numriegos 4 that is 50 per riego; a zero surface or riego count gives
						// Infinity or NaN, not an exception.
						consumom3ha = consumo / superficie;
						consumom3ha_riego = consumom3ha / riegos;
						//Totales
						consumototal += consumo;
						horastotal += horas;
						superficietotal += superficie;
						// Both the grand total and the use subtotal weight riegos by surface, as
						// in the unit report.
						riegostotal += superficie * riegos;
						//Subtotales
						consumoAgricola += consumo;
						horasuso += horas;
						superficieAgricola += superficie;
						// Weighted sum for the use subtotal: a 5 surface line with 2 riegos adds
						// 10.
						riegosAgricola += superficie * riegos;
						
						// White is set again for every row, since the colour is shared state on
						// pdf_documento.
						pdf_documento.SetColorCelda("blanco");
						filaCelda = new ArrayList();
						filaCelda.Add(pdf_documento.CrearDatosCelda(nombreLinea));
						filaCelda.Add(pdf_documento.CrearDatosCelda(superficie.ToString("#,0.0000", cultura)));
						filaCelda.Add(pdf_documento.CrearDatosCelda(riegos.ToString("#,0", cultura)));
						filaCelda.Add(pdf_documento.CrearDatosCelda(horas.ToString("#,0.00", cultura)));
						filaCelda.Add(pdf_documento.CrearDatosCelda(consumom3ha_riego.ToString("#,0.00", cultura)));
						filaCelda.Add(pdf_documento.CrearDatosCelda(consumom3ha.ToString("#,0.00", cultura)));
						filaCelda.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0", cultura)));
						pdf_documento.CrearCeldasSinBorde(TablaDatos, filaCelda);
					}
					
					// Surface-weighted average riegos for the use. Example: lines of 5 surface
					// with 2 riegos and 15 surface with 3 riegos give (10 + 45) / 20 = 2.75. A
					// zero surface subtotal makes these divisions NaN (0/0) or Infinity rather
					// than throwing.
					riegosuso = riegosAgricola / superficieAgricola;
					double consumoM3HaUso = consumoAgricola / superficieAgricola;
					// Stays 0 unless the consumption per surface is positive.
					double totalConsumoAgricolaM3HA = 0;
					// With 2.75 average riegos and 300 per surface, the per-riego subtotal is 300
					// / 2.75 ≈ 109.09.
					if(consumoM3HaUso > 0){ totalConsumoAgricolaM3HA = consumoM3HaUso / riegosuso; }
					filaCelda = new ArrayList();
					filaCelda.Add(pdf_documento.CrearDatosCelda(CabTotal, ""));
					filaCelda.Add(pdf_documento.CrearDatosCelda(superficieAgricola.ToString("#,0.0000", cultura), ""));
					// The subtotal's average riegos uses "#,0", so 2.75 prints as 3, while the
					// grand total row keeps two decimals.
					filaCelda.Add(pdf_documento.CrearDatosCelda(riegosuso.ToString("#,0", cultura), ""));
					filaCelda.Add(pdf_documento.CrearDatosCelda(horasuso.ToString("#,0.00", cultura), ""));
					filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoAgricolaM3HA.ToString("#,0.00", cultura), ""));
					filaCelda.Add(pdf_documento.CrearDatosCelda(consumoM3HaUso.ToString("#,0.00", cultura), ""));
					filaCelda.Add(pdf_documento.CrearDatosCelda(consumoAgricola.ToString("#,0", cultura), ""));
					// Subtotal row, then the table is closed so the next use starts a fresh table.
					pdf_documento.PrimerasCeldasBordeArriba(TablaDatos, filaCelda);
					// The table must be closed before the next use or unit calls CrearTabla again.
					pdf_documento.CerrarTabla(TablaDatos);
				}
			}
			
			// riegostotal is reused: from here it holds the surface-weighted average, not the
			// weighted sum. With no units at all both divisions are 0/0, giving NaN.
			riegostotal = riegostotal / superficietotal;
			// consumototal is a long, so this is a double division; with no rows it yields NaN.
			double consumoM3HaTotal = consumototal / superficietotal;
			double totalConsumototalM3HA = 0;
			// NaN > 0 is false, so with no data the per-riego grand total stays 0.
			if(riegostotal > 0){
				totalConsumototalM3HA = consumoM3HaTotal / riegostotal;
			}
			
			// A separate seven-column table for the grand total, drawn after the last unit's
			// tables without a page break.
			TablaDatos = pdf_documento.CrearTabla(7);
							
			pdf_documento.SetColorCelda("blanco");
			widths = new float[]{25f, 15f, 10f, 10f, 12f, 12f, 14f};
			pdf_documento.setAnchoDeColumnasTabla(TablaDatos, widths);
			filaCelda = new ArrayList();
			// Spacer row separating the grand total from the last use subtotal.
			filaCelda.Add(pdf_documento.CrearDatosCelda(" "));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(""));
			pdf_documento.CrearCeldasSinBorde(TablaDatos, filaCelda);
			
			filaCelda = new ArrayList();
			// Grand-total row labelled CabTotalListado; riegos here keeps two decimals, unlike the
			// use subtotals.
			filaCelda.Add(pdf_documento.CrearDatosCelda(CabTotalListado, ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(superficietotal.ToString("#,0.0000", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(riegostotal.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(horastotal.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumototalM3HA.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(consumoM3HaTotal.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(consumototal.ToString("#,0", cultura), ""));
			pdf_documento.PrimerasCeldasBordeArriba(TablaDatos, filaCelda);
			
			
			
			// Closes the final table; CerrarPdf in the caller finishes the document.
			pdf_documento.CerrarTabla(TablaDatos);
			
		}
		
		/// <summary>
		/// This writes one sheet per management unit, named after the unit. On each sheet, every
		/// use gets its own label column to the right of the previous use's columns, and each
		/// pipeline takes a further column to the right.
		/// </summary>
		private void RellenarConsumoGlobalLineaXls(){
			// x is the column cursor on the current sheet and returns to 0 whenever a new sheet
			// starts; y steps through the seven rows of one column.
			int x =0;
			int y =0;
			
			Hashtable registroLista;
			int riegos = 0;
			double consumom3ha_riego = 0;
			double consumom3ha = 0;
			long consumo = 0;
			double superficie = 0;
			double horas = 0;
			
			// Reset for every unit, so each unit's first row opens a new sheet.
			bool pintado = false;
			string nombreLinea = "";
			string nombreUnidad = "";
			int unidadgestion = 0;
			Dictionary<string,ArrayList> valor_2;
			string valor_2_key;
			ArrayList valor_2_value;
			// Units come out in rsUnificado's enumeration order, each on its own sheet.
			foreach(KeyValuePair<int, Dictionary<string,ArrayList>> dupla in rsUnificado){
				unidadgestion = dupla.Key;
				valor_2 = dupla.Value;
				// No Excel subtotals or grand totals are built; only per-line columns are written.
				pintado = false;
				
				foreach(KeyValuePair<string,ArrayList> valor in valor_2){
					valor_2_key = valor.Key;
					valor_2_value = valor.Value;

					for(int i=0; i<valor_2_value.Count; i++){
						registroLista = (Hashtable)valor_2_value[i];
						// The sheet name is the unit name read from the first row, so two units
						// with the same name would ask AddSheet for the same sheet name twice.
						if(!pintado){
							nombreUnidad = registroLista["nombre"].ToString();
							// Each new sheet is added and then written to by the AddCellData calls
							// that follow.
							xls_document.AddSheet(nombreUnidad);
							pintado = true;
							// Starting at 0 makes the first label column of the sheet column 1.
							x = 0;
						}
			
						// Each use places its label column after the columns already written by
						// the previous use on that sheet.
						if(i == 0){
							// Trace for one unit with two Agricola lines and one Ganadero line:
							// labels in column 1, lines in 2 and 4 (x ends at 5), Ganadero labels
							// in 6, its line in 7.
							x++;
							y = 0;
							xls_document.AddCellData(y++, x, CabLinea, true);
							xls_document.AddCellData(y++, x, CabSuperficie, true);
							xls_document.AddCellData(y++, x, CabRiegos, true);
							xls_document.AddCellData(y++, x, CabHoras, true);
							xls_document.AddCellData(y++, x, CabM3HaRiego, true);
							xls_document.AddCellData(y++, x, CabM3Ha, true);
							xls_document.AddCellData(y++, x, CabConsumo, true);
						}
						
						// Line name, consumption and the other fields are read from the row
						// exactly as in the line PDF.
						nombreLinea = registroLista["linea"].ToString();
						consumo = (long)Math.Round(double.Parse(registroLista["consumo"].ToString()), 0);
						// Hours are written as given by the query, with two decimals.
						horas = double.Parse(registroLista["horas_uso"].ToString());
						riegos = int.Parse(registroLista["numriegos"].ToString());
						superficie = double.Parse(registroLista["superficie"].ToString());
						// Same per-line ratios as the PDF; a zero surface or riego count writes
						// Infinity or NaN into the cell value.
						consumom3ha = consumo / superficie;
						consumom3ha_riego = consumom3ha / riegos;
						
						// Two x steps per line, as in the unit workbook: one before the cells and
						// one after, leaving an empty column after each line.
						x++;
						y = 0;
						xls_document.AddCellData(y++, x, nombreLinea, false);
						xls_document.AddCellData(y++, x, superficie, false, "#,##0.0000");
						xls_document.AddCellData(y++, x, riegos, false, "#,0");
						xls_document.AddCellData(y++, x, horas, false, "#,0.00");
						xls_document.AddCellData(y++, x, consumom3ha_riego, false, "#,0.00");
						xls_document.AddCellData(y++, x, consumom3ha, false, "#,0.00");
						xls_document.AddCellData(y++, x, (double)consumo, false, "#,0");
						x++;
						y = 0;
					}
				}
			}
		}
		
		#endregion
		
		#region ConsumoGlobalHidrante
/// <summary>
/// Same flow as the line PDF with the hydrant query; the hydrant rows also go through
/// UnificarDatosLinea, since they carry idunidad too.
/// </summary>
public String GenerarConsumoGlobalHidrantePDF(String fechaInicio, String fechaFin){
	AsignarFechas(fechaInicio, fechaFin);
	pdf_documento = new Pdf();
	GenerarNombrePdf("InformeConsumoGlobalHidrante");
	// Loads CabHidrante instead of CabLinea, plus CabHoras, before the header is built.
	GetCabecerasConsumoGlobalHidrante();
	
	CabeceraInforme cabecera = new CabeceraInforme();
	// Title from the hydrant report's own title label with the same date caption and short-date
	// format.
	cabecera.GenerateCabecera(CabTituloConsumoGlobalHidrante + " " + CabTituloFecha + " " + this.fechaInicio.ToShortDateString() + " " + this.fechaFin.ToShortDateString(), nombreComunidad, this.cultura);
	cabecera.setCabeceraTabla();
	
	// Se procede a renderizar la cabecera
	
	pdf_documento.SetHeaderFooter(cabecera);
	
	_logger.Debug("Recuperar Datos");
	recuperarDatosListadoConsumoGlobalHidrante();
	
	_logger.Debug("Clasificar Datos por UnidadGestion");
	// The regrouping works unchanged on hydrant rows because it reads only idunidad.
	UnificarDatosLinea();
		
	_logger.Debug("Abrir pdf");
	pdf_documento.AbrirPdf();
	
	_logger.Debug("Rellenar Xls");
	RellenarConsumoGlobalHidrantePDF();
	
	_logger.Debug("Cerrar Pdf");
	pdf_documento.CerrarPdf();
	return name_file;
}

/// <summary>
/// Excel counterpart of the hydrant report, with the same fetch, regroup, fill and save order as
/// the line workbook.
/// </summary>
public String GenerarConsumoGlobalHidranteXLS(String fechaInicio, String fechaFin){
	
	AsignarFechas(fechaInicio, fechaFin);
	pdf_documento = new Pdf();
	GenerarNombreExcel("InformeConsumoGlobalHidrante");
	GetCabecerasConsumoGlobalHidrante();
	
	_logger.Debug("Recuperar Datos");
	recuperarDatosListadoConsumoGlobalHidrante();
	
	_logger.Debug("Clasificar Datos por UnidadGestion");
	// Regroup before the fill, which reads only rsUnificado.
	UnificarDatosLinea();
	
	_logger.Debug("Rellenar XLS");
	RellenarConsumoGlobalHidranteXls();
	
	_logger.Debug("Cerrar Xls");
	xls_document.SaveExcelFile();
	
	_logger.Debug("Devolver nombre de fichero");
	return nameFileXls;
}

/// <summary>
/// Like the line loader but loading CabHidrante in place of CabLinea; CabM3Ha still comes from the
/// "CabM3ha" key.
/// </summary>
private void GetCabecerasConsumoGlobalHidrante(){
	CabTituloConsumoGlobalHidrante = Utilidades.GetCadenaXml(file_xml, idioma, "CabTituloConsumoGlobalHidrante");
	CabTituloFecha = Utilidades.GetCadenaXml(file_xml, idioma, "CabTituloFecha");
	CabY = Utilidades.GetCadenaXml(file_xml, idioma, "CabY");
	CabUnidad = Utilidades.GetCadenaXml(file_xml, idioma, "CabUnidad");
	// Header for the first column of the hydrant tables and sheets.
	CabHidrante = Utilidades.GetCadenaXml(file_xml, idioma, "CabHidrante");
	CabFechaInicio = Utilidades.GetCadenaXml(file_xml, idioma, "CabFechaInicio");
	CabFechaFin = Utilidades.GetCadenaXml(file_xml, idioma, "CabFechaFin");
	CabSuperficie = Utilidades.GetCadenaXml(file_xml, idioma, "CabSuperficie");
	CabRiegos = Utilidades.GetCadenaXml(file_xml, idioma, "CabRiegos");
	CabM3HaRiego = Utilidades.GetCadenaXml(file_xml, idioma, "CabM3HaRiego");
	CabM3Ha = Utilidades.GetCadenaXml(file_xml, idioma, "CabM3ha");
	CabConsumo = Utilidades.GetCadenaXml(file_xml, idioma, "CabConsumo");
	CabHoras = Utilidades.GetCadenaXml(file_xml, idioma, "CabHoras");
}

/// <summary>
/// The line query taken one level lower: every CTE is grouped by unit, line and hydrant, and the
/// final joins use the hydrant id. The date filter is the same inclusive start-date range as the
/// line report, not the unit report's overlap test.
/// </summary>
private void recuperarDatosListadoConsumoGlobalHidrante()
{
	string selectQuery = "";
	string fieldlist = "";
	
			
	//******************
	//Uso Agricola
	//******************
	selectQuery = "WITH superficieconsumo AS (SELECT SUM(sup.superficie) as superficie , nombre, idunidad, linea, idlinea,hidrante, idhidrante FROM (";
	// The DISTINCT includes the hydrant id and name, so a use's surface counts once per hydrant.
	selectQuery += " SELECT distinct uso_agricola.id_uso, uso_agricola.superficie, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, punto_hidrante.nombre as hidrante, punto_hidrante.id as idhidrante";
	selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_agricola, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
	selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_agricola.id_uso AND";
	selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
	selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
	selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
	selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
	// Same start-date filter as the line report; an inverted range returns no rows.
	selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
	selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre, punto_hidrante.nombre) as sup";
	selectQuery += " GROUP BY idunidad, nombre, linea, idlinea, hidrante, idhidrante ORDER BY nombre, linea, hidrante),";
	
	selectQuery += " consumo AS ( SELECT distinct  sum(rel_concesion_uso.consumo_total) as consumo, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, punto_hidrante.nombre as hidrante, punto_hidrante.id as idhidrante";
	selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_agricola, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
	selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_agricola.id_uso AND";
	selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
	selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
	selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
	selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
	selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
	selectQuery += " GROUP BY idunidad,unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre, punto_hidrante.nombre, punto_hidrante.id";
	selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre, punto_hidrante.nombre),";
	
	// Same hours formula as the line query (summed hours plus summed days times 24), now per
	// hydrant; numriegos counts distinct concession, hours and days combinations per hydrant.
	selectQuery += " riegos AS (SELECT count(id) as numriegos, nombre, idunidad, linea, idlinea, hidrante, idhidrante, (sum(horas_uso) + sum(dias_uso*24)) as horas_uso FROM (SELECT distinct concesion.id, unidad_gestion.nombre, unidad_gestion.id as idunidad,linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, rel_concesion_uso.horas_uso as horas_uso, rel_concesion_uso.dias_uso as dias_uso, punto_hidrante.nombre as hidrante, punto_hidrante.id as idhidrante FROM";
	selectQuery += " concesion, rel_concesion_uso, uso, uso_agricola, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
	selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_agricola.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
	selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND";
	selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
	selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
	// Grouping carries the hydrant id and name alongside the line fields.
	selectQuery += " GROUP BY concesion.id, unidad_gestion.id, unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre, punto_hidrante.nombre, punto_hidrante.id, rel_concesion_uso.horas_uso, rel_concesion_uso.dias_uso ORDER BY unidad_gestion.nombre,linea_hidraulica.nombre, punto_hidrante.nombre) as concesiones";
	selectQuery += " GROUP BY idunidad, nombre, idlinea, linea, hidrante, idhidrante ORDER BY nombre, linea, hidrante)";
	
	// Returns linea as well as hidrante, but the hydrant fill methods print only hidrante;
	// ordering by unit, line and hydrant name keeps hydrants of the same line next to each other.
	selectQuery += " SELECT superficieconsumo.superficie, superficieconsumo.idunidad, superficieconsumo.nombre, superficieconsumo.linea, superficieconsumo.hidrante, consumo.consumo, riegos.numriegos, riegos.horas_uso";
	// Joined on idhidrante alone, which identifies the row since a hydrant point reaches a single
	// line and unit through the join chain.
	selectQuery += " FROM superficieconsumo INNER JOIN riegos ON superficieconsumo.idhidrante = riegos.idhidrante";
	selectQuery += " INNER JOIN consumo ON superficieconsumo.idhidrante = consumo.idhidrante";
	selectQuery += " ORDER BY nombre,linea, hidrante";
	
	// Adds hidrante to the line report's fields; UnificarDatosLinea reads idunidad, the fill
	// methods the rest.
	fieldlist = "superficie, idunidad, nombre, linea, hidrante, consumo, numriegos, horas_uso";
	
	rsQueryAgricola = database.EjecutaSelect(selectQuery, fieldlist);
	
	//******************
	//Uso Precario
	//******************
	selectQuery = "WITH superficieconsumo AS (SELECT SUM(sup.superficie) as superficie , nombre, idunidad, linea, idlinea, hidrante, idhidrante FROM (";
	// Precario version of the hydrant query; surface from uso_precario.superficie.
	selectQuery += " SELECT distinct uso_precario.id_uso, uso_precario.superficie, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, punto_hidrante.nombre as hidrante, punto_hidrante.id as idhidrante";
	selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_precario, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
	selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_precario.id_uso AND";
	selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
	selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
	selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
	selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
	selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
	selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre, punto_hidrante.nombre) as sup";
	selectQuery += " GROUP BY idunidad, nombre, linea, idlinea, hidrante, idhidrante ORDER BY nombre, linea, hidrante),";
	
	selectQuery += " consumo AS ( SELECT distinct  sum(rel_concesion_uso.consumo_total) as consumo, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, punto_hidrante.nombre as hidrante, punto_hidrante.id as idhidrante";
	selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_precario, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
	selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_precario.id_uso AND";
	selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
	selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
	selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
	selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
	selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
	selectQuery += " GROUP BY idunidad,unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre, punto_hidrante.nombre, punto_hidrante.id";
	selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre, punto_hidrante.nombre),";
	
	selectQuery += " riegos AS (SELECT count(id) as numriegos, nombre, idunidad, linea, idlinea, hidrante, idhidrante, (sum(horas_uso) + sum(dias_uso*24)) as horas_uso FROM (SELECT distinct concesion.id, unidad_gestion.nombre, unidad_gestion.id as idunidad,linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, rel_concesion_uso.horas_uso as horas_uso, rel_concesion_uso.dias_uso as dias_uso, punto_hidrante.nombre as hidrante, punto_hidrante.id as idhidrante FROM";
	selectQuery += " concesion, rel_concesion_uso, uso, uso_precario, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
	selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_precario.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
	selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND";
	selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
	selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
	selectQuery += " GROUP BY concesion.id, unidad_gestion.id, unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre, punto_hidrante.nombre, punto_hidrante.id, rel_concesion_uso.horas_uso, rel_concesion_uso.dias_uso ORDER BY unidad_gestion.nombre,linea_hidraulica.nombre, punto_hidrante.nombre) as concesiones";
	selectQuery += " GROUP BY idunidad, nombre, idlinea, linea, hidrante, idhidrante ORDER BY nombre, linea, hidrante)";
	
	selectQuery += " SELECT superficieconsumo.superficie, superficieconsumo.idunidad, superficieconsumo.nombre, superficieconsumo.linea, superficieconsumo.hidrante, consumo.consumo, riegos.numriegos, riegos.horas_uso";
	selectQuery += " FROM superficieconsumo INNER JOIN riegos ON superficieconsumo.idhidrante = riegos.idhidrante";
	selectQuery += " INNER JOIN consumo ON superficieconsumo.idhidrante = consumo.idhidrante";
	selectQuery += " ORDER BY nombre,linea, hidrante";
	
	fieldlist = "superficie, idunidad, nombre, linea, hidrante, consumo, numriegos, horas_uso";
	
	rsQueryPrecario = database.EjecutaSelect(selectQuery, fieldlist);
	
	//******************
	//Uso Ganadero
	//******************
	selectQuery = "WITH superficieconsumo AS (SELECT SUM(sup.superficie) as superficie , nombre, idunidad, linea, idlinea, hidrante, idhidrante FROM (";
	// Ganadero version, surface from hect_equiparadas.
	selectQuery += " SELECT distinct uso_ganadero.id_uso, uso_ganadero.hect_equiparadas as superficie, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, punto_hidrante.nombre as hidrante, punto_hidrante.id as idhidrante";
	selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_ganadero, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
	selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_ganadero.id_uso AND";
	selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
	selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
	selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
	selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
	selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
	selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre, punto_hidrante.nombre) as sup";
	selectQuery += " GROUP BY idunidad, nombre, linea, idlinea, hidrante, idhidrante ORDER BY nombre, linea, hidrante),";
	
	selectQuery += " consumo AS ( SELECT distinct  sum(rel_concesion_uso.consumo_total) as consumo, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, punto_hidrante.nombre as hidrante, punto_hidrante.id as idhidrante";
	selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_ganadero, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
	selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_ganadero.id_uso AND";
	selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
	selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
	selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
	selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
	selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
	selectQuery += " GROUP BY idunidad,unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre, punto_hidrante.nombre, punto_hidrante.id";
	selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre, punto_hidrante.nombre),";
	
	selectQuery += " riegos AS (SELECT count(id) as numriegos, nombre, idunidad, linea, idlinea, hidrante, idhidrante, (sum(horas_uso) + sum(dias_uso*24)) as horas_uso FROM (SELECT distinct concesion.id, unidad_gestion.nombre, unidad_gestion.id as idunidad,linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, rel_concesion_uso.horas_uso as horas_uso, rel_concesion_uso.dias_uso as dias_uso, punto_hidrante.nombre as hidrante, punto_hidrante.id as idhidrante FROM";
	selectQuery += " concesion, rel_concesion_uso, uso, uso_ganadero, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
	selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_ganadero.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
	selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND";
	selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
	selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
	selectQuery += " GROUP BY concesion.id, unidad_gestion.id, unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre, punto_hidrante.nombre, punto_hidrante.id, rel_concesion_uso.horas_uso, rel_concesion_uso.dias_uso ORDER BY unidad_gestion.nombre,linea_hidraulica.nombre, punto_hidrante.nombre) as concesiones";
	selectQuery += " GROUP BY idunidad, nombre, idlinea, linea, hidrante, idhidrante ORDER BY nombre, linea, hidrante)";

	selectQuery += " SELECT superficieconsumo.superficie, superficieconsumo.idunidad, superficieconsumo.nombre, superficieconsumo.linea, superficieconsumo.hidrante, consumo.consumo, riegos.numriegos, riegos.horas_uso";
	selectQuery += " FROM superficieconsumo INNER JOIN riegos ON superficieconsumo.idhidrante = riegos.idhidrante";
	selectQuery += " INNER JOIN consumo ON superficieconsumo.idhidrante = consumo.idhidrante";
	selectQuery += " ORDER BY nombre, linea, hidrante";
	
	fieldlist = "superficie, idunidad, nombre, linea, hidrante, consumo, numriegos, horas_uso";
	
	rsQueryGanadero = database.EjecutaSelect(selectQuery, fieldlist);
	
	//******************
	//Uso Industrial
	//******************
	selectQuery = "WITH superficieconsumo AS (SELECT SUM(sup.superficie) as superficie , nombre, idunidad, linea, idlinea, hidrante, idhidrante FROM (";
	// Industrial version, surface from hect_equiparadas.
	selectQuery += " SELECT distinct uso_industrial.id_uso, uso_industrial.hect_equiparadas as superficie, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, punto_hidrante.nombre as hidrante, punto_hidrante.id as idhidrante";
	selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_industrial, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
	selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_industrial.id_uso AND";
	selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
	selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
	selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
	selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
	selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
	selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre, punto_hidrante.nombre) as sup";
	selectQuery += " GROUP BY idunidad, nombre, linea, idlinea, hidrante, idhidrante ORDER BY nombre, linea, hidrante),";
	
	selectQuery += " consumo AS ( SELECT distinct  sum(rel_concesion_uso.consumo_total) as consumo, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, punto_hidrante.nombre as hidrante, punto_hidrante.id as idhidrante";
	selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_industrial, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
	selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_industrial.id_uso AND";
	selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
	selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
	selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
	selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
	selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
	selectQuery += " GROUP BY idunidad,unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre, punto_hidrante.nombre, punto_hidrante.id";
	selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre, punto_hidrante.nombre),";
	
	selectQuery += " riegos AS (SELECT count(id) as numriegos, nombre, idunidad, linea, idlinea, hidrante, idhidrante, (sum(horas_uso) + sum(dias_uso*24)) as horas_uso FROM (SELECT distinct concesion.id, unidad_gestion.nombre, unidad_gestion.id as idunidad,linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, rel_concesion_uso.horas_uso as horas_uso, rel_concesion_uso.dias_uso as dias_uso, punto_hidrante.nombre as hidrante, punto_hidrante.id as idhidrante FROM";
	selectQuery += " concesion, rel_concesion_uso, uso, uso_industrial, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
	selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_industrial.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
	selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND";
	selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
	selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
	selectQuery += " GROUP BY concesion.id, unidad_gestion.id, unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre, punto_hidrante.nombre, punto_hidrante.id, rel_concesion_uso.horas_uso, rel_concesion_uso.dias_uso ORDER BY unidad_gestion.nombre,linea_hidraulica.nombre, punto_hidrante.nombre) as concesiones";
	selectQuery += " GROUP BY idunidad, nombre, idlinea, linea, hidrante, idhidrante ORDER BY nombre, linea, hidrante)";

	selectQuery += " SELECT superficieconsumo.superficie, superficieconsumo.idunidad, superficieconsumo.nombre, superficieconsumo.linea, superficieconsumo.hidrante, consumo.consumo, riegos.numriegos, riegos.horas_uso";
	selectQuery += " FROM superficieconsumo INNER JOIN riegos ON superficieconsumo.idhidrante = riegos.idhidrante";
	selectQuery += " INNER JOIN consumo ON superficieconsumo.idhidrante = consumo.idhidrante";
	selectQuery += " ORDER BY nombre, linea, hidrante";
	
	fieldlist = "superficie, idunidad, nombre, linea, hidrante, consumo, numriegos, horas_uso";
	
	rsQueryIndustrial = database.EjecutaSelect(selectQuery, fieldlist);
	
	//******************
	//Uso Urbano
	//******************
	selectQuery = "WITH superficieconsumo AS (SELECT SUM(sup.superficie) as superficie , nombre, idunidad, linea, idlinea, hidrante, idhidrante FROM (";
	// Urbano version, surface from hect_equiparadas; last of the five hydrant queries.
	selectQuery += " SELECT distinct uso_urbano.id_uso, uso_urbano.hect_equiparadas as superficie, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, punto_hidrante.nombre as hidrante, punto_hidrante.id as idhidrante";
	selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_urbano, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
	selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_urbano.id_uso AND";
	selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
	selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
	selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
	selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
	selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
	selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre, punto_hidrante.nombre) as sup";
	selectQuery += " GROUP BY idunidad, nombre, linea, idlinea, hidrante, idhidrante ORDER BY nombre, linea, hidrante),";
	
	selectQuery += " consumo AS ( SELECT distinct  sum(rel_concesion_uso.consumo_total) as consumo, unidad_gestion.nombre, unidad_gestion.id as idunidad, linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, punto_hidrante.nombre as hidrante, punto_hidrante.id as idhidrante";
	selectQuery += " FROM concesion, rel_concesion_uso, uso, uso_urbano, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
	selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_urbano.id_uso AND";
	selectQuery += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
	selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
	selectQuery += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
	selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
	selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
	selectQuery += " GROUP BY idunidad,unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre, punto_hidrante.nombre, punto_hidrante.id";
	selectQuery += " ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre, punto_hidrante.nombre),";
	
	selectQuery += " riegos AS (SELECT count(id) as numriegos, nombre, idunidad, linea, idlinea, hidrante, idhidrante, (sum(horas_uso) + sum(dias_uso*24)) as horas_uso FROM (SELECT distinct concesion.id, unidad_gestion.nombre, unidad_gestion.id as idunidad,linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea, rel_concesion_uso.horas_uso as horas_uso, rel_concesion_uso.dias_uso as dias_uso, punto_hidrante.nombre as hidrante, punto_hidrante.id as idhidrante FROM";
	selectQuery += " concesion, rel_concesion_uso, uso, uso_urbano, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica";
	selectQuery += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_urbano.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
	selectQuery += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND";
	selectQuery += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
	selectQuery += " concesion.fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso<='" + fechaFin.ToShortDateString() + "'";
	selectQuery += " GROUP BY concesion.id, unidad_gestion.id, unidad_gestion.nombre,linea_hidraulica.id, linea_hidraulica.nombre, punto_hidrante.nombre, punto_hidrante.id, rel_concesion_uso.horas_uso, rel_concesion_uso.dias_uso ORDER BY unidad_gestion.nombre,linea_hidraulica.nombre, punto_hidrante.nombre) as concesiones";
	selectQuery += " GROUP BY idunidad, nombre, idlinea, linea, hidrante, idhidrante ORDER BY nombre, linea, hidrante)";
	
	selectQuery += " SELECT superficieconsumo.superficie, superficieconsumo.idunidad, superficieconsumo.nombre, superficieconsumo.linea, superficieconsumo.hidrante, consumo.consumo, riegos.numriegos, riegos.horas_uso";
	selectQuery += " FROM superficieconsumo INNER JOIN riegos ON superficieconsumo.idhidrante = riegos.idhidrante";
	selectQuery += " INNER JOIN consumo ON superficieconsumo.idhidrante = consumo.idhidrante";
	selectQuery += " ORDER BY nombre,linea, hidrante";
	
	fieldlist = "superficie, idunidad, nombre, linea, hidrante, consumo, numriegos, horas_uso";
	
	rsQueryUrbano = database.EjecutaSelect(selectQuery, fieldlist);
}

/// <summary>
/// Same layout and arithmetic as the line PDF, with CabHidrante and CabHoras as the first and
/// fourth headers and the hidrante field naming each row. nombreLinea in this method holds the
/// hydrant name.
/// </summary>
private void RellenarConsumoGlobalHidrantePDF(){
	int TablaDatos = -1; 
	int TablaNombres = -1;
	ArrayList filaCelda = new ArrayList();
	Hashtable registroLista;
	long consumototal = 0;
	double superficietotal = 0;
	double riegostotal = 0;
	double riegosuso = 0;
	double horasuso = 0;
	double horastotal = 0;
	
	
	
	double consumoAgricola = 0;
	double superficieAgricola = 0;
	double riegosAgricola = 0;
	double consumom3ha_riego = 0;
	double consumom3ha = 0;
	long consumo = 0;
	double superficie = 0;
	double horas = 0;
	int riegos = 0;
	string nombreLinea = "";
	
	float[] widths;
	
	int unidadgestion = 0;
	string unidadname = "";
	bool pintado = false;
	bool paginaNueva = false;
	Dictionary<string,ArrayList> valor_2;
	string valor_2_key;
	ArrayList valor_2_value;
	// Units in rsUnificado's enumeration order; each unit after the first starts on a new page
	// through paginaNueva.
	foreach(KeyValuePair<int, Dictionary<string,ArrayList>> dupla in rsUnificado){
		unidadgestion = dupla.Key;
		valor_2 = dupla.Value;
		pintado = false;
		if(paginaNueva){
			pdf_documento.NuevaPagina();
		}
		
		foreach(KeyValuePair<string,ArrayList> valor in valor_2){
			valor_2_key = valor.Key;
			valor_2_value = valor.Value;
			consumoAgricola = 0;
			horasuso = 0;
			superficieAgricola = 0;
			riegosAgricola = 0;
			
			for(int i=0; i<valor_2_value.Count; i++){
				registroLista = (Hashtable)valor_2_value[i];
				// Grey one-cell name table drawn once per unit from its first row.
				if(!pintado){
					unidadname = registroLista["nombre"].ToString();
					TablaNombres = pdf_documento.CrearTabla(1);
					pdf_documento.SetColorCelda("gris");
					filaCelda = new ArrayList();
					filaCelda.Add(pdf_documento.CrearDatosCelda(unidadname, ""));
					pdf_documento.CrearCeldasSinBorde(TablaNombres, filaCelda);
					pdf_documento.CerrarTabla(TablaNombres);
					pintado = true;
					paginaNueva = true;
				}
				// One seven-column table per use of the unit, opened on the use's first row.
				if(i == 0){
					TablaDatos = pdf_documento.CrearTabla(7);
					
					pdf_documento.SetColorCelda("blanco");
					widths = new float[]{25f, 15f, 10f, 10f, 12f, 12f, 14f};
					pdf_documento.setAnchoDeColumnasTabla(TablaDatos, widths);
					filaCelda = new ArrayList();
					filaCelda.Add(pdf_documento.CrearDatosCelda(valor_2_key, ""));
					filaCelda.Add(pdf_documento.CrearDatosCelda(""));
					filaCelda.Add(pdf_documento.CrearDatosCelda(""));
					filaCelda.Add(pdf_documento.CrearDatosCelda(""));
					filaCelda.Add(pdf_documento.CrearDatosCelda(""));
					filaCelda.Add(pdf_documento.CrearDatosCelda(""));
					filaCelda.Add(pdf_documento.CrearDatosCelda(""));
					pdf_documento.CrearCeldasSinBorde(TablaDatos, filaCelda);
					
					filaCelda = new ArrayList();
					// Header cells come from labels here, including CabHoras, unlike the line
					// PDF's literal hours header.
					filaCelda.Add(pdf_documento.CrearDatosCelda(CabHidrante, ""));
					filaCelda.Add(pdf_documento.CrearDatosCelda(CabSuperficie, ""));
					filaCelda.Add(pdf_documento.CrearDatosCelda(CabRiegos, ""));
					filaCelda.Add(pdf_documento.CrearDatosCelda(CabHoras, ""));
					filaCelda.Add(pdf_documento.CrearDatosCelda(CabM3HaRiego, ""));
					filaCelda.Add(pdf_documento.CrearDatosCelda(CabM3Ha, ""));
					filaCelda.Add(pdf_documento.CrearDatosCelda(CabConsumo, ""));
					pdf_documento.UltimasCeldasBordeAbajo(TablaDatos, filaCelda);
				}
				// Each row is named by its hydrant; the line it belongs to is not printed.
				nombreLinea = registroLista["hidrante"].ToString();
				consumo = (long)Math.Round(double.Parse(registroLista["consumo"].ToString()), 0);
				// Hours per hydrant as returned by the query.
				horas = double.Parse(registroLista["horas_uso"].ToString());
				riegos = int.Parse(registroLista["numriegos"].ToString());
				superficie = double.Parse(registroLista["superficie"].ToString());
				// Same ratio rules as the line report: rounded consumo over surface, then over
				// riegos.
				consumom3ha = consumo / superficie;
				consumom3ha_riego = consumom3ha / riegos;
				//Totales
				consumototal += consumo;
				horastotal += horas;
				superficietotal += superficie;
				riegostotal += superficie * riegos;
				//Subtotales
				consumoAgricola += consumo;
				horasuso += horas;
				superficieAgricola += superficie;
				riegosAgricola += superficie * riegos;
				
				pdf_documento.SetColorCelda("blanco");
				filaCelda = new ArrayList();
				filaCelda.Add(pdf_documento.CrearDatosCelda(nombreLinea));
				filaCelda.Add(pdf_documento.CrearDatosCelda(superficie.ToString("#,0.0000", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(riegos.ToString("#,0", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(horas.ToString("#,0.00", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(consumom3ha_riego.ToString("#,0.00", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(consumom3ha.ToString("#,0.00", cultura)));
				filaCelda.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0", cultura)));
				pdf_documento.CrearCeldasSinBorde(TablaDatos, filaCelda);
			}
			
			// Use subtotal: surface-weighted average riegos and consumption per surface, with NaN
			// or Infinity when the surface subtotal is 0.
			riegosuso = riegosAgricola / superficieAgricola;
			double consumoM3HaUso = consumoAgricola / superficieAgricola;
			double totalConsumoAgricolaM3HA = 0;
			// The per-riego subtotal is computed only when consumption per surface is positive.
			if(consumoM3HaUso > 0){ totalConsumoAgricolaM3HA = consumoM3HaUso / riegosuso; }
			filaCelda = new ArrayList();
			filaCelda.Add(pdf_documento.CrearDatosCelda(CabTotal, ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(superficieAgricola.ToString("#,0.0000", cultura), ""));
			// Subtotal average riegos printed rounded to a whole number, as in the line PDF.
			filaCelda.Add(pdf_documento.CrearDatosCelda(riegosuso.ToString("#,0", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(horasuso.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumoAgricolaM3HA.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(consumoM3HaUso.ToString("#,0.00", cultura), ""));
			filaCelda.Add(pdf_documento.CrearDatosCelda(consumoAgricola.ToString("#,0", cultura), ""));
			pdf_documento.PrimerasCeldasBordeArriba(TablaDatos, filaCelda);
			pdf_documento.CerrarTabla(TablaDatos);
		}
	}
	
	// Grand totals reuse riegostotal as the weighted average; with no rows at all these give NaN
	// and the per-riego total stays 0.
	riegostotal = riegostotal / superficietotal;
	double consumoM3HaTotal = consumototal / superficietotal;
	double totalConsumototalM3HA = 0;
	if(riegostotal > 0){
		totalConsumototalM3HA = consumoM3HaTotal / riegostotal;
	}
	
	// Grand-total table added after the last unit without a page break.
	TablaDatos = pdf_documento.CrearTabla(7);
					
	pdf_documento.SetColorCelda("blanco");
	widths = new float[]{25f, 15f, 10f, 10f, 12f, 12f, 14f};
	pdf_documento.setAnchoDeColumnasTabla(TablaDatos, widths);
	filaCelda = new ArrayList();
	filaCelda.Add(pdf_documento.CrearDatosCelda(" "));
	filaCelda.Add(pdf_documento.CrearDatosCelda(""));
	filaCelda.Add(pdf_documento.CrearDatosCelda(""));
	filaCelda.Add(pdf_documento.CrearDatosCelda(""));
	filaCelda.Add(pdf_documento.CrearDatosCelda(""));
	filaCelda.Add(pdf_documento.CrearDatosCelda(""));
	filaCelda.Add(pdf_documento.CrearDatosCelda(""));
	pdf_documento.CrearCeldasSinBorde(TablaDatos, filaCelda);
	
	filaCelda = new ArrayList();
	// Final row labelled CabTotalListado, riegos with two decimals.
	filaCelda.Add(pdf_documento.CrearDatosCelda(CabTotalListado, ""));
	filaCelda.Add(pdf_documento.CrearDatosCelda(superficietotal.ToString("#,0.0000", cultura), ""));
	filaCelda.Add(pdf_documento.CrearDatosCelda(riegostotal.ToString("#,0.00", cultura), ""));
	filaCelda.Add(pdf_documento.CrearDatosCelda(horastotal.ToString("#,0.00", cultura), ""));
	filaCelda.Add(pdf_documento.CrearDatosCelda(totalConsumototalM3HA.ToString("#,0.00", cultura), ""));
	filaCelda.Add(pdf_documento.CrearDatosCelda(consumoM3HaTotal.ToString("#,0.00", cultura), ""));
	filaCelda.Add(pdf_documento.CrearDatosCelda(consumototal.ToString("#,0", cultura), ""));
	pdf_documento.PrimerasCeldasBordeArriba(TablaDatos, filaCelda);
	
	
	
	pdf_documento.CerrarTabla(TablaDatos);
	
}

/// <summary>
/// Same sheet layout as the line workbook: a sheet per unit name, a label column per use, and a
/// column per hydrant with one empty column after each.
/// </summary>
private void RellenarConsumoGlobalHidranteXls(){
	int x =0;
	int y =0;
	
	Hashtable registroLista;
	int riegos = 0;
	double consumom3ha_riego = 0;
	double consumom3ha = 0;
	long consumo = 0;
	double superficie = 0;
	double horas = 0;
	
	bool pintado = false;
	string nombreLinea = "";
	string nombreUnidad = "";
	int unidadgestion = 0;
	Dictionary<string,ArrayList> valor_2;
	string valor_2_key;
	ArrayList valor_2_value;
	foreach(KeyValuePair<int, Dictionary<string,ArrayList>> dupla in rsUnificado){
		unidadgestion = dupla.Key;
		valor_2 = dupla.Value;
		pintado = false;
		
		foreach(KeyValuePair<string,ArrayList> valor in valor_2){
			valor_2_key = valor.Key;
			valor_2_value = valor.Value;

			// Use lists are never empty, so the first row of each use always writes that use's
			// label column.
			for(int i=0; i<valor_2_value.Count; i++){
				registroLista = (Hashtable)valor_2_value[i];
				// The first row of a unit opens its sheet and puts x back at 0.
				if(!pintado){
					nombreUnidad = registroLista["nombre"].ToString();
					xls_document.AddSheet(nombreUnidad);
					pintado = true;
					x = 0;
				}
	
				// Label column for this use, placed one column after the previous use's last empty
				// column.
				if(i == 0){
					x++;
					y = 0;
					xls_document.AddCellData(y++, x, CabHidrante, true);
					xls_document.AddCellData(y++, x, CabSuperficie, true);
					xls_document.AddCellData(y++, x, CabRiegos, true);
					xls_document.AddCellData(y++, x, CabHoras, true);
					xls_document.AddCellData(y++, x, CabM3HaRiego, true);
					xls_document.AddCellData(y++, x, CabM3Ha, true);
					xls_document.AddCellData(y++, x, CabConsumo, true);
				}
				
				// Hydrant name goes in the first row of its column, where the line workbook puts
				// the line name.
				nombreLinea = registroLista["hidrante"].ToString();
				consumo = (long)Math.Round(double.Parse(registroLista["consumo"].ToString()), 0);
				horas = double.Parse(registroLista["horas_uso"].ToString());
				riegos = int.Parse(registroLista["numriegos"].ToString());
				superficie = double.Parse(registroLista["superficie"].ToString());
				consumom3ha = consumo / superficie;
				consumom3ha_riego = consumom3ha / riegos;
				
				// Two x steps per hydrant, as in the other workbooks.
				x++;
				y = 0;
				xls_document.AddCellData(y++, x, nombreLinea, false);
				xls_document.AddCellData(y++, x, superficie, false, "#,##0.0000");
				xls_document.AddCellData(y++, x, riegos, false, "#,0");
				xls_document.AddCellData(y++, x, horas, false, "#,0.00");
				xls_document.AddCellData(y++, x, consumom3ha_riego, false, "#,0.00");
				xls_document.AddCellData(y++, x, consumom3ha, false, "#,0.00");
				xls_document.AddCellData(y++, x, (double)consumo, false, "#,0");
				x++;
				y = 0;
			}
		}
	}
}
		
		
		#endregion
	}
}
