/*
 * Builds a per-user water quota report, either as an Excel workbook or as a PDF.
 * recuperarDatosCupo runs one SQL query per group and stores the rows in its own field. For each
 * user the query works out irrigated surface, consumption from concessions and meters, transfers,
 * the quota (surface times a per-hectare figure) and the volume still available. It then keeps
 * only users above the quota, near it, below a warning limit, or all of them. The fill methods
 * read those fields and write one row per user, dividing volumes by surface to show m3 per
 * hectare. The queries must therefore run, and the output document must be created, before any
 * fill method is called.
 */
using System;
using System.Collections;
using log4net;
using System.Globalization;



namespace QUAVALIO{
/// <summary>
/// Query results live in instance fields between retrieval and filling, and each new query call
/// overwrites the field it targets.
/// </summary>
public class InformeCuposUsuarios : CapaNegocioBase {

		private static readonly ILog _logger = LogManager.GetLogger("InformeCuposUsuarios");

		/// <summary>
		/// Users whose total consumption exceeds their quota; filled when recuperarDatosCupo gets
		/// "porEncima" and read by both fill methods.
		/// </summary>
		ArrayList rsQueryCuposPorEncima;
		/// <summary>
		/// Users whose total consumption lies between the warning limit and the quota, both ends
		/// included; filled with "proximoA".
		/// </summary>
		ArrayList rsQueryCuposProximo;
		/// <summary>
		/// Users whose total consumption is below the warning limit; filled with "enCupo".
		/// </summary>
		ArrayList rsQueryCupos;
		ArrayList rsQueryTodos;	
		
		/// <summary>
		/// Column headers and titles, all read in the constructor from one XML label file in
		/// Spanish; they are display text only and do not change any query.
		/// </summary>
		private string CabListadoCupos;
		private string CabPagadorAgua;
		private string CabPagadorGastos;
		private string CabArrendatario;

		private string CabTituloPorEncima;
		private string CabTituloProximo;
		private string CabTituloCupo;

		private string CabSuperficie;
		private string CabM3ha;
		private string CabConsumo;
		private string CabTraspasos;
		private string CabDisponible;
		private string CabConsumoM3ha;
		private string CabTraspasosM3ha;
		private string CabAumentoM3ha;		
		private string CabDisminucionM3ha;
		private string CabDisponibleM3ha;
		private string CabCupo;
		private string CabCupoM3ha;

		private string CabPeriodo;
		private string CabUsuario;
	
		
		/// <summary>
		/// File name handed back to the caller, without the temporary directory; file_pdf holds the
		/// full path.
		/// </summary>
		private String  name_file ="";
		private String  file_pdf;
		/// <summary>
		/// Community name with a leading space, loaded once in the constructor and passed to the
		/// PDF page header.
		/// </summary>
		private String nombreComunidad="";
		/// <summary>
		/// Replaced by a new Pdf at the start of each public report method; GenerarNombrePdf calls
		/// CrearPdf on it, so it must already be assigned.
		/// </summary>
		private Pdf pdf_documento;

		//*******************XLS
		UtilidadesExcel xls_document;
		/// <summary>
		/// Same split as for the PDF: nameFileXls is returned to the caller, file_xls is the full
		/// path given to the workbook.
		/// </summary>
		private String  nameFileXls;
		private String  file_xls;

		IFormatProvider cultura;


		/// <summary>
		/// Loads every label from the XML file and the community name, so each report built later
		/// by this instance reuses them without reading them again.
		/// </summary>
		public InformeCuposUsuarios(){
			
			string nombreFicheroXml = "InformeExtractoRiego.xml";
		    string idioma = "es";
		    cultura = new CultureInfo("es-ES", true);
			
			CabListadoCupos = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabListadoCupos");

			CabTituloPorEncima = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabTituloPorEncima");
			CabTituloProximo = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabTituloProximo");
			CabTituloCupo = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabTituloCupo");
			
			CabPagadorAgua = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabPagadorAgua");
			CabPagadorGastos = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabPagadorGastos");
			CabArrendatario = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabArrendatario");
			
			CabSuperficie = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabSuperficie");
			CabM3ha = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabM3ha");
			CabConsumo = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabConsumo");
			CabTraspasos = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabTraspasos");
			CabDisponible = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabDisponible");
			CabConsumoM3ha = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabConsumoM3ha");
			CabTraspasosM3ha = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabTraspasosM3ha");
			CabDisponibleM3ha = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabDisponibleM3ha");
			CabCupo = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabCupo");
			CabCupoM3ha = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabCupoM3ha");
			CabAumentoM3ha = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabAumentoM3ha");
			CabDisminucionM3ha = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabDisminucionM3ha");
			
			CabPeriodo = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabPeriodo");
			CabUsuario = Utilidades.GetCadenaXml(nombreFicheroXml,idioma,"CabUsuario");
			
			Comunidad com = new Comunidad();
			com.LoadComunidad();
			nombreComunidad = " "+com.GetNombre();
		}
		
		/*****************XLS***************/
		private void GenerarNombreExcel(string informe)
		{
		   // Time-stamped to the second with the pattern ddMMyyyy_HHmmss, so two reports of the
		   // same kind requested within the same second get the same name.
		   nameFileXls = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx"; 	
		    file_xls    = Utilidades.GetPathTmp() + nameFileXls;
		    _logger.Info("Ya genero el nombre y antes de generar documento xls "+file_xls);
			// The workbook object is created here, so this must run before RellenarInformeCuposXLS
			// and SaveExcelFile.
			xls_document = new UtilidadesExcel();
			xls_document.SetNameFileXls(file_xls);
		    _logger.Info("inicializado documento excel");	 
		}

		/// <summary>
		/// Generar informe de los cupos en formato XLS
		/// </summary>
		/// <returns>Nombre del fichero</returns>
		public String GenerarInformeCuposXLS(string tipo_usuario,

											string fechaInicio, 
												string fechaFin, 
												int cupo, 
												int porcentaje, 
												string orden, 
												string filtroUsuarios, bool OpExcel){
			
			CultureInfo cultura = new CultureInfo("es-ES", true); 
			
	    	pdf_documento = new Pdf();

			// Runs the group queries, writes them into a new workbook and saves it, returning only
			// the file name. With OpExcel false three sheets are written (above, near and within
			// quota); with true a single sheet lists every user. filtroUsuarios must not be null,
			// since its Length is read.
			GenerarNombreExcel("InformeCuposExcel");
			// The queries run here must match what RellenarInformeCuposXLS reads for the same
			// OpExcel value: the three group lists for false, rsQueryTodos for true.
			if (!OpExcel)
			{
				recuperarDatosCupo(tipo_usuario, fechaInicio, fechaFin, cupo, porcentaje, orden, "porEncima", filtroUsuarios);
				recuperarDatosCupo(tipo_usuario, fechaInicio, fechaFin, cupo, porcentaje, orden, "proximoA", filtroUsuarios);
				recuperarDatosCupo(tipo_usuario, fechaInicio, fechaFin, cupo, porcentaje, orden, "enCupo", filtroUsuarios);
			}
			else
			{
				recuperarDatosCupo(tipo_usuario, fechaInicio, fechaFin, cupo, porcentaje, orden, "todos", filtroUsuarios);
			}
			_logger.Debug("Rellenar Xls");
			// tipo_usuario here only picks the first column header; the SQL join was already
			// chosen by cadenaUsuario. Any unrecognised value gets the water payer header.
			switch(tipo_usuario)
			{
				case "agua": 
				{
					RellenarInformeCuposXLS(this.CabPagadorAgua,OpExcel);
				}
				break;
				case "arrendatario":
				{
					RellenarInformeCuposXLS(this.CabArrendatario,OpExcel);
				}
				break;
				case "gastos":
				{
					RellenarInformeCuposXLS(this.CabPagadorGastos,OpExcel);
				}
				break;
				default:
				{//Por defecto pagador del agua
					RellenarInformeCuposXLS(CabPagadorAgua,OpExcel);
				}
				break;
			}
				_logger.Debug("Cerrar Xls");
				xls_document.SaveExcelFile();
				_logger.Debug("Devolver nombre de fichero");
		   return nameFileXls;
		}
		
		/// <summary>
		/// Writes a header row, then one row per user with seven columns: name, surface, total
		/// consumption, and consumption, increase, decrease and available volume, each per hectare.
		/// Surface cannot be zero here, because the query's HAVING clause keeps only users whose
		/// summed surface is above 0.
		/// </summary>
		private void RellenarInformeCuposXLS(string cabUsuario,bool OpExcel)
		{
			_logger.Info("Entro en RellenarInformeCuposXLS");
			// Row cursor: reset to 1 on each new sheet and advanced after every written row.
			int f=1;
			Hashtable fila;
			string usuario="";
			double superficie=0;
			int consumo=0;
			int consumom3ha=0;
			int traspaso=0;
			double disponiblem3ha = 0;
			double cupoha = 0;
			int traspaso_mas = 0;
			int traspaso_menos = 0;
			int consumot_mas = 0;
			int consumot_menos = 0;
			int consumot_disponiblem3ha = 0;
			//Primer grupo
			if (!OpExcel)
			{
				// First sheet title: the above-quota title in the three-sheet layout, or the
				// general listing title in the single-sheet layout.
				xls_document.AddSheet(this.CabTituloPorEncima);
			}
			else
			{
				xls_document.AddSheet(this.CabListadoCupos);
			}
			f=1;
			
			// Header cells are passed true and data cells false; the first header is the payer
			// type label chosen by the caller.
			xls_document.AddCellData(0,f,cabUsuario,true);
			xls_document.AddCellData(1,f,this.CabSuperficie,true);
					
			xls_document.AddCellData(2,f,this.CabConsumo,true);
			xls_document.AddCellData(3,f,this.CabConsumoM3ha,true);
			xls_document.AddCellData(4,f,this.CabAumentoM3ha,true);
			xls_document.AddCellData(5,f,this.CabDisminucionM3ha,true);
			xls_document.AddCellData(6,f,this.CabDisponibleM3ha,true);
				
			f++;
			if (!OpExcel)
			{			
				_logger.Debug("Voy a entrar en el bucle del 1er grupo");
				for(int i=0; i < rsQueryCuposPorEncima.Count; i++) {
						_logger.Debug("Recuperando datos del primer grupo");
						fila = (Hashtable)rsQueryCuposPorEncima[i];
					
						// Name shown surname first. A missing key yields an empty part, because
						// the Hashtable indexer returns null and string concatenation treats null
						// as empty.
						usuario = fila["apellido1"] + " " + fila["apellido2"] + " " +fila["nombre"];
						// Parsed with the current culture, as are the integer fields below; a NULL
						// surface cannot appear, because NULL fails the HAVING test.
						superficie = double.Parse(fila["superficie"].ToString());
						// Total consumption here is concession plus meter volume only; unlike the
						// query's consumototal, it leaves out transfers.
						consumo = int.Parse(fila["consumo_peticiones"].ToString()) + int.Parse(fila["consumo_contadores"].ToString());
						traspaso = int.Parse(fila["traspasos"].ToString());
						cupoha = double.Parse(fila["cupo"].ToString());
						disponiblem3ha = double.Parse(fila["disponible"].ToString());
						// Rounded to whole m3/ha with Math.Round's default, which takes halves to
						// the even neighbour: 5000 m3 over 2.5 ha gives 2000, and 2.5 would become
						// 2.
						consumom3ha = (int) Math.Round((consumo/superficie),0);
						traspaso_mas = int.Parse(fila["agua_cupo_mas"].ToString());						
						traspaso_menos = int.Parse(fila["agua_cupo_menos"].ToString());	
						// Transfers in and out per hectare, each rounded the same way: 1000 m3
						// over 2.5 ha gives 400.
						consumot_mas = (int) Math.Round((traspaso_mas/superficie),0);
						consumot_menos= (int) Math.Round((traspaso_menos/superficie),0);
						// The query's disponible is a total volume, so it is divided by surface
						// here; the query's own dispm3ha column is not read. 3000 m3 over 2.5 ha
						// gives 1200.
						consumot_disponiblem3ha =	(int) Math.Round((disponiblem3ha/superficie),0);
									
					    xls_document.AddCellData(0,f,usuario,false);
						// Surface keeps four decimals; every other number is shown whole, with
						// thousands grouping.
						xls_document.AddCellData(1,f,superficie,false,"#,0.0000");
						xls_document.AddCellData(2,f,consumo,false,"#,0");											
						xls_document.AddCellData(3,f,consumom3ha,false,"#,0");
						xls_document.AddCellData(4,f,consumot_mas,false,"#,0");
						xls_document.AddCellData(5,f,consumot_menos,false,"#,0");
						xls_document.AddCellData(6,f,consumot_disponiblem3ha,false,"#,0");
						f++;		
				}
				_logger.Debug("generar nueva hoja ");
				// Second sheet for users near the quota, with the same header and row layout as
				// the first.
				xls_document.AddSheet(this.CabTituloProximo);
				
				//primera fila
				f=1;
					xls_document.AddCellData(0,f,cabUsuario,true);
					xls_document.AddCellData(1,f,this.CabSuperficie,true);
							
					xls_document.AddCellData(2,f,this.CabConsumo,true);
					xls_document.AddCellData(3,f,this.CabConsumoM3ha,true);
					xls_document.AddCellData(4,f,this.CabAumentoM3ha,true);
					xls_document.AddCellData(5,f,this.CabDisminucionM3ha,true);
					xls_document.AddCellData(6,f,this.CabDisponibleM3ha,true);
				f++;
				//Segundo grupo
				for(int i=0; i < rsQueryCuposProximo.Count; i++) {
					fila = (Hashtable)rsQueryCuposProximo[i];
					
					usuario = fila["apellido1"] + " " + fila["apellido2"] + " " +fila["nombre"];
					superficie = double.Parse(fila["superficie"].ToString());
					consumo = int.Parse(fila["consumo_peticiones"].ToString()) + int.Parse(fila["consumo_contadores"].ToString());					
					traspaso = int.Parse(fila["traspasos"].ToString());
					cupoha = double.Parse(fila["cupo"].ToString());
					disponiblem3ha = double.Parse(fila["disponible"].ToString());					
					consumom3ha = (int) Math.Round((consumo/superficie),0);
			
					traspaso_mas = int.Parse(fila["agua_cupo_mas"].ToString());						
					traspaso_menos = int.Parse(fila["agua_cupo_menos"].ToString());	
					consumot_mas = (int) Math.Round((traspaso_mas/superficie),0);
					consumot_menos= (int) Math.Round((traspaso_menos/superficie),0);
					consumot_disponiblem3ha =	(int) Math.Round((disponiblem3ha/superficie),0);						
			    			
					xls_document.AddCellData(0,f,usuario,false);
					xls_document.AddCellData(1,f,superficie,false,"#,0.0000");
					xls_document.AddCellData(2,f,consumo,false,"#,0");											
					xls_document.AddCellData(3,f,consumom3ha,false,"#,0");
					xls_document.AddCellData(4,f,consumot_mas,false,"#,0");
					xls_document.AddCellData(5,f,consumot_menos,false,"#,0");
					xls_document.AddCellData(6,f,consumot_disponiblem3ha,false,"#,0");
					f++;		
				}
				_logger.Debug("generar nueva hoja ");
				// Third sheet for users below the warning limit, with the same layout again.
				xls_document.AddSheet(this.CabTituloCupo);
				
				//primera fila
					f=1;
					
					xls_document.AddCellData(0,f,cabUsuario,true);
					xls_document.AddCellData(1,f,this.CabSuperficie,true);
							
					xls_document.AddCellData(2,f,this.CabConsumo,true);
					xls_document.AddCellData(3,f,this.CabConsumoM3ha,true);
					xls_document.AddCellData(4,f,this.CabAumentoM3ha,true);
					xls_document.AddCellData(5,f,this.CabDisminucionM3ha,true);
					xls_document.AddCellData(6,f,this.CabDisponibleM3ha,true);
				f++;
				//Tercer grupo
				for(int i=0; i < rsQueryCupos.Count; i++) {
					
					fila = (Hashtable)rsQueryCupos[i];
					
					usuario = fila["apellido1"] + " " + fila["apellido2"] + " " +fila["nombre"];
					superficie = double.Parse(fila["superficie"].ToString());
					consumo = int.Parse(fila["consumo_peticiones"].ToString()) + int.Parse(fila["consumo_contadores"].ToString());
					traspaso = int.Parse(fila["traspasos"].ToString());
					cupoha = double.Parse(fila["cupo"].ToString());
					disponiblem3ha = double.Parse(fila["disponible"].ToString());
					consumom3ha = (int) Math.Round((consumo/superficie),0);
						
					traspaso_mas = int.Parse(fila["agua_cupo_mas"].ToString());						
					traspaso_menos = int.Parse(fila["agua_cupo_menos"].ToString());	
					consumot_mas = (int) Math.Round((traspaso_mas/superficie),0);
					consumot_menos= (int) Math.Round((traspaso_menos/superficie),0);
					consumot_disponiblem3ha =	(int) Math.Round((disponiblem3ha/superficie),0);
			
					
				    			
					xls_document.AddCellData(0,f,usuario,false);
					xls_document.AddCellData(1,f,superficie,false,"#,0.0000");
					xls_document.AddCellData(2,f,consumo,false,"#,0");											
					xls_document.AddCellData(3,f,consumom3ha,false,"#,0");
					xls_document.AddCellData(4,f,consumot_mas,false,"#,0");
					xls_document.AddCellData(5,f,consumot_menos,false,"#,0");
					xls_document.AddCellData(6,f,consumot_disponiblem3ha,false,"#,0");
					f++;		
				}
			}	
			else
			{
				_logger.Debug("Opcion de todos los usuarios en una hoja");
				// Single-sheet option: every user, in the order set by orden, under the header row
				// already written.
				for(int i=0; i < rsQueryTodos.Count; i++) {
						_logger.Debug("Recuperando datos del primer grupo");
						fila = (Hashtable)rsQueryTodos[i];
					
						usuario = fila["apellido1"] + " " + fila["apellido2"] + " " +fila["nombre"];
						superficie = double.Parse(fila["superficie"].ToString());
						consumo = int.Parse(fila["consumo_peticiones"].ToString()) + int.Parse(fila["consumo_contadores"].ToString());					
						traspaso = int.Parse(fila["traspasos"].ToString());
						cupoha = double.Parse(fila["cupo"].ToString());
						disponiblem3ha = double.Parse(fila["disponible"].ToString());					
						consumom3ha = (int) Math.Round((consumo/superficie),0);
						traspaso_mas = int.Parse(fila["agua_cupo_mas"].ToString());						
						traspaso_menos = int.Parse(fila["agua_cupo_menos"].ToString());	
						consumot_mas = (int) Math.Round((traspaso_mas/superficie),0);
						consumot_menos= (int) Math.Round((traspaso_menos/superficie),0);
						consumot_disponiblem3ha =	(int) Math.Round((disponiblem3ha/superficie),0);						
					
					    xls_document.AddCellData(0,f,usuario,false);
						xls_document.AddCellData(1,f,superficie,false,"#,0.0000");
						xls_document.AddCellData(2,f,consumo,false,"#,0");											
						xls_document.AddCellData(3,f,consumom3ha,false,"#,0");
						xls_document.AddCellData(4,f,consumot_mas,false,"#,0");
						xls_document.AddCellData(5,f,consumot_menos,false,"#,0");
						xls_document.AddCellData(6,f,consumot_disponiblem3ha,false,"#,0");
						f++;		
				}
			}
		}
		/*****************XLS***************/


		private void GenerarNombrePdf(string informe)
		    {    	   		    
		    // Same naming scheme as the workbook. CrearPdf is called on the existing
		    // pdf_documento, which the caller must have created.
		    name_file = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf"; 	
		    file_pdf    = Utilidades.GetPathTmp() + name_file;
		    _logger.Info("Ya genero el nombre y antes de generar documento pdf "+file_pdf);
		    pdf_documento.CrearPdf(file_pdf);
		    _logger.Info("Documento pdf creado en pdf_documento");	    	    
		    }	    	    
		
		/// <summary>
		/// Builds the PDF with the three groups, each starting on its own page, and returns the
		/// file name without its directory. Order matters: create the document, run the queries,
		/// attach the page header, open, write the tables, close.
		/// </summary>
		public String GenerarInformeCuposPDF(string tipo_usuario,									
											string fechaInicio, 
											string fechaFin, 
											int cupo, 
											int porcentaje, 
											string orden, 
											string filtroUsuarios){
			
			
			CultureInfo cultura = new CultureInfo("es-ES", true); 
			
	    	pdf_documento = new Pdf();

			GenerarNombrePdf("InformeCupos");

			// All three group lists must be filled before RellenarInformeCuposPDF reads them;
			// rsQueryTodos plays no part in the PDF.
			recuperarDatosCupo(tipo_usuario, fechaInicio, fechaFin, cupo, porcentaje, orden, "porEncima", filtroUsuarios);
			recuperarDatosCupo(tipo_usuario, fechaInicio, fechaFin, cupo, porcentaje, orden, "proximoA", filtroUsuarios);
			recuperarDatosCupo(tipo_usuario, fechaInicio, fechaFin, cupo, porcentaje, orden, "enCupo", filtroUsuarios);
			
			// The page header carries the listing title and the community name, and is attached
			// before AbrirPdf is called.
			CabeceraInforme cabecera = new CabeceraInforme();
			cabecera.GenerateCabecera(CabListadoCupos, nombreComunidad, cultura);
			cabecera.setCabeceraTabla();		
			pdf_documento.SetHeaderFooter(cabecera);
			
		    _logger.Debug("Abrir pdf");
			pdf_documento.AbrirPdf();
			
			// As in the Excel path, this only picks the first-column header; unknown values get
			// the water payer header.
			switch(tipo_usuario)
			{
				case "agua": 
				{
					RellenarInformeCuposPDF(CabPagadorAgua, cupo, fechaInicio, fechaFin);
				}
				break;
				case "arrendatario":
				{
					RellenarInformeCuposPDF(CabArrendatario, cupo, fechaInicio, fechaFin);
				}
				break;
				case "gastos":
				{
					RellenarInformeCuposPDF(CabPagadorGastos, cupo, fechaInicio, fechaFin);
				}
				break;
				default:
				{//Por defecto pagador del agua
					RellenarInformeCuposPDF(CabPagadorAgua, cupo, fechaInicio, fechaFin);
				}
				break;
			}
			
			// All content is written between AbrirPdf and this call, and the name is returned only
			// after it.
			pdf_documento.CerrarPdf();
		
		   return name_file;
		}
		
		/// <summary>
		/// Returns one row per user without splitting them into groups. Columns match
		/// recuperarDatosCupo except limite, and there is no filtroUsuarios and no outer WHERE or
		/// ORDER BY. The rows go straight back to the caller and no field is set.
		/// </summary>
		public ArrayList getDatosCupo(string tipo_usuario,
											string fechaInicio, 
												string fechaFin, 
												int cupo){
			
			_logger.Info("Entro recuperarDatosCupo");
			IFormatProvider formato = new CultureInfo("es-ES", true); 
			string filtroConsumo1 = "";
			string filtroConsumo2 = "";
			
			// The period filter applies only when both dates are non-empty; if either is empty
			// there is no date filter at all.
			if (fechaInicio.ToString().Length>0 && fechaFin.ToString().Length>0){		
				DateTime fechaI;
				DateTime fechaF;
				// Dates are parsed as es-ES, so the day comes before the month.
				fechaI = DateTime.Parse (fechaInicio, formato, DateTimeStyles.NoCurrentDateDefault);
				fechaF = DateTime.Parse (fechaFin, formato, DateTimeStyles.NoCurrentDateDefault);
				
				// Dates go back into the SQL as text from ToShortDateString, which follows the
				// current culture, so the database must accept that format. Concessions count by
				// use start within the range; meter readings must start and end inside it.
				filtroConsumo1 = filtroConsumo1 +" AND fecha_inicio_uso >='"+fechaI.ToShortDateString()+"' AND fecha_inicio_uso <= '"+fechaF.ToShortDateString()+"'";
				filtroConsumo2 = filtroConsumo2 +" AND fecha_inicio >='"+fechaI.ToShortDateString()+"' AND fecha_fin <= '"+fechaF.ToShortDateString()+"'";
			}			
			
			// The WITH query is wrapped as subquery sbq so an outer query can filter and sort on
			// its computed aliases, which SQL does not allow in the WHERE of the SELECT that
			// defines them.
			String query = "SELECT * FROM (";
		    query = query + "WITH superficie_usuario AS(SELECT usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.agua_cupo_mas, usuario.agua_cupo_menos,";
		    query = query + "sum(uso_agricola.superficie) as superficie";
		    // Users are paired with uses through the condition from cadenaUsuario. Only uses in
		    // uso_activo count, and the LEFT JOIN lets a use without an agricultural row add a
		    // NULL surface.
		    query = query + " FROM usuario, uso INNER JOIN uso_activo ON uso.id = uso_activo.id_uso LEFT JOIN uso_agricola ON uso.id = uso_agricola.id_uso";
		    query = query + " WHERE " + cadenaUsuario(tipo_usuario);		   
		    query = query + " GROUP BY usuario.id";
		    // Drops users whose summed surface is not positive, which keeps every later division
		    // by surface away from zero.
		    query = query + " HAVING sum(uso_agricola.superficie) > 0 ";
		    query = query + " ORDER BY usuario.apellido1, usuario.apellido2, usuario.nombre),";		
		    // Concession consumption summed per user over Agrícola and Precario uses.
		    query = query + " consumo_concesiones AS (SELECT usuario.id, sum(rel_concesion_uso.consumo_total) as consumo_concesion FROM uso INNER JOIN (rel_concesion_uso INNER JOIN concesion ON rel_concesion_uso.id_concesion = concesion.id ) ON uso.id = rel_concesion_uso.id_uso";
		    query = query + " INNER JOIN usuario ON " + cadenaUsuario(tipo_usuario);		    
		    query = query + " WHERE (uso.tipo='Agrícola' OR uso.tipo='Precario') ";
		    query = query + filtroConsumo1;		    
		    query = query + " GROUP BY usuario.id),";
		    // Meter volume summed per user over the same use types.
		    query = query + " consumo_contador AS (SELECT usuario.id, sum(consumo_uso_contador.volumen_consumo) as consumo_contadores FROM uso INNER JOIN consumo_uso_contador ON uso.id = consumo_uso_contador.id_uso";
		    query = query + " INNER JOIN usuario ON " + cadenaUsuario(tipo_usuario);
		    query = query + " WHERE (uso.tipo='Agrícola' OR uso.tipo='Precario') ";
		    query = query + filtroConsumo2;
		    query = query + " GROUP BY usuario.id)";
		    query = query + " SELECT superficie_usuario.id, superficie_usuario.apellido1, superficie_usuario.apellido2, superficie_usuario.nombre, superficie_usuario.agua_cupo_mas, superficie_usuario.agua_cupo_menos,";
		    // A user with no concession or meter rows gets NULL from the LEFT JOIN; COALESCE turns
		    // that into 0 so the totals are still computed.
		    query = query + " superficie_usuario.superficie, ROUND(COALESCE(consumo_concesiones.consumo_concesion,consumo_concesiones.consumo_concesion,0),0) as consumo_peticiones,";
		    query = query + " ROUND(COALESCE(consumo_contador.consumo_contadores,consumo_contador.consumo_contadores,0),0) as consumo_contadores,";
		    // cupo is surface times the per-hectare quota passed in, rounded to two decimals: 2.5
		    // ha at 6000 gives 15000.
		    query = query + " ROUND((superficie_usuario.agua_cupo_mas + superficie_usuario.agua_cupo_menos),0) as traspasos,ROUND((superficie_usuario.superficie*" + cupo.ToString() + " ),2) as cupo,";
		    // consumototal = concession + meter + agua_cupo_mas + agua_cupo_menos, for example
		    // 8000 + 3000 + 1000 + 0 = 12000.
		    query = query + " ((ROUND(COALESCE(consumo_concesiones.consumo_concesion,consumo_concesiones.consumo_concesion,0),0) + ROUND(COALESCE(consumo_contador.consumo_contadores,consumo_contador.consumo_contadores,0),0)) + (superficie_usuario.agua_cupo_mas + superficie_usuario.agua_cupo_menos)) as consumototal,";
		    // disponible = cupo − consumototal, so 15000 − 12000 = 3000, and dispm3ha divides that
		    // by surface: 3000 / 2.5 = 1200. A user above quota gets a negative value.
		    query = query + " ROUND((superficie_usuario.superficie*" + cupo.ToString() + "),2) - ((ROUND(COALESCE(consumo_concesiones.consumo_concesion,consumo_concesiones.consumo_concesion,0),0) + ROUND(COALESCE(consumo_contador.consumo_contadores,consumo_contador.consumo_contadores,0),0)) ";
		    query = query + " + ROUND((superficie_usuario.agua_cupo_mas + superficie_usuario.agua_cupo_menos),0)) as disponible,";
		    query = query + " (ROUND((superficie_usuario.superficie*" + cupo.ToString() + "),2) - ((ROUND(COALESCE(consumo_concesiones.consumo_concesion,consumo_concesiones.consumo_concesion,0),0) + ROUND(COALESCE(consumo_contador.consumo_contadores,consumo_contador.consumo_contadores,0),0)) ";
		    query = query + " + ROUND((superficie_usuario.agua_cupo_mas + superficie_usuario.agua_cupo_menos),0)))/superficie_usuario.superficie as dispm3ha";		   
		    query = query + " FROM superficie_usuario LEFT JOIN consumo_concesiones ON superficie_usuario.id = consumo_concesiones.id LEFT JOIN consumo_contador ON superficie_usuario.id = consumo_contador.id";
		   	query = query + " ORDER BY superficie_usuario.apellido1, superficie_usuario.apellido2, superficie_usuario.nombre";
			query = query + " ) as sbq";
		    
			// Column names under which each row's values are read; the fill methods index the
			// Hashtable rows by these keys.
			string campos = "id, apellido1, apellido2, nombre, agua_cupo_mas, agua_cupo_menos, superficie, consumo_peticiones, consumo_contadores, traspasos, cupo, disponible, consumototal, dispm3ha";
			
			return database.EjecutaSelect(query, campos);
		}
		
		/// <summary>
		/// Writes the PDF body: a summary line, then for each group a title table and a
		/// seven-column table. Each table has a bordered header and one borderless row per user.
		/// Values are derived exactly as in the Excel fill.
		/// </summary>
		private void RellenarInformeCuposPDF(string cabUsuario, int cupo, string fechaInicio, string fechaFin)
		{
			_logger.Info("Entro en RellenarInformeCuposPDF");
			int idtabla1 = 0;
			int idtabla2 = 0;
			int idxx = 0;
			float[] anchoColumnas;
			Hashtable fila;
			ArrayList datos;
			ArrayList datosCelda;
			string usuario="";
			double superficie=0;
			int consumo=0;
			int consumom3ha=0;
			int traspaso=0;
			double disponible = 0;
			double cupoha = 0;
			int traspaso_mas = 0;
			int traspaso_menos = 0;
			int consumot_mas = 0;
			int consumot_menos = 0;
			int consumot_disponiblem3ha = 0;
			
			IFormatProvider formato = new CultureInfo("es-ES", true); 
			DateTime fechaI;
			DateTime fechaF;
			// The period stays a single space when either date is empty, so nothing is printed
			// after its label.
			string periodo = " ";
			if (fechaInicio.Length>0 && fechaFin.Length>0){
				fechaI = DateTime.Parse (fechaInicio, formato, DateTimeStyles.NoCurrentDateDefault);
				fechaF = DateTime.Parse (fechaFin, formato, DateTimeStyles.NoCurrentDateDefault);
				// Shown through ToShortDateString, so the printed format follows the current
				// culture rather than es-ES.
				periodo = " " + fechaI.ToShortDateString() + " "+fechaF.ToShortDateString();
			}
			
			//Datos del usuario del pagador
			idtabla1 = pdf_documento.CrearTabla(3);
			anchoColumnas = new float[] {40f, 40f, 20f};
			datosCelda = new ArrayList();
			
			_logger.Debug("Cabecera de los datos 1er grupo");
			// Summary cells, each a label plus a value: payer type, period and the per-hectare
			// quota.
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabUsuario, " "+cabUsuario));
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabPeriodo, periodo));			
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabCupoM3ha, ": "+cupo));
			
			pdf_documento.CrearCeldasSinBorde(idxx, datosCelda);
			pdf_documento.CerrarTabla(idtabla2);
			
			//Titulo para el grupo 1 por encima del cupo..
			_logger.Debug("Crea la tabla del titulo del grupo");
			// One-column borderless table that holds only the group title.
			idtabla1 = pdf_documento.CrearTabla(1);
			datos = new ArrayList();
			datos.Add(pdf_documento.CrearDatosCelda(this.CabTituloPorEncima, ""));
			pdf_documento.CrearCeldasSinBorde(idtabla1, datos);
			pdf_documento.CerrarTabla(idtabla1);
			
			//Primer grupo
			_logger.Debug("Creo la tabla de los datos de cupo 1er grupo");
			idxx =0;
			idxx = pdf_documento.CrearTabla(7);
			// Relative widths of the seven columns, with the most room given to the name.
			anchoColumnas = new float[] {34f, 9f, 11f, 13f, 13f, 12f, 14f};			
			pdf_documento.setAnchoDeColumnasTabla(idxx, anchoColumnas);
			datosCelda = new ArrayList();			
			_logger.Debug("Cabecera de los datos 1er grupo");
			datosCelda.Add(pdf_documento.CrearDatosCelda(cabUsuario, ""));
			
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabSuperficie, ""));
					
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabConsumo, ""));
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabConsumoM3ha, ""));
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabAumentoM3ha, ""));
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabDisminucionM3ha, ""));
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabDisponibleM3ha, ""));
			
			// Header row drawn with a bottom border; the user rows below it are borderless.
			pdf_documento.UltimasCeldasBordeAbajo(idxx, datosCelda);
			_logger.Debug("Voy a entrar en el bucle del 1er grupo");
			for(int i=0; i < rsQueryCuposPorEncima.Count; i++) {
					_logger.Debug("Recuperando datos del primer grupo");
					fila = (Hashtable)rsQueryCuposPorEncima[i];
				
					usuario = fila["apellido1"] + " " + fila["apellido2"] + " " +fila["nombre"];
					superficie = double.Parse(fila["superficie"].ToString());
					// Same derivation as the Excel fill: consumption leaves out transfers, and
					// each per-hectare value is rounded to a whole number, halves to even.
					consumo = int.Parse(fila["consumo_peticiones"].ToString()) + int.Parse(fila["consumo_contadores"].ToString());					
					traspaso = int.Parse(fila["traspasos"].ToString());
					disponible = double.Parse(fila["disponible"].ToString());
					cupoha = double.Parse(fila["cupo"].ToString());
					
					consumom3ha = (int) Math.Round((consumo/superficie),0);
			
					traspaso_mas = int.Parse(fila["agua_cupo_mas"].ToString());						
					traspaso_menos = int.Parse(fila["agua_cupo_menos"].ToString());	
					consumot_mas = (int) Math.Round((traspaso_mas/superficie),0);
					consumot_menos= (int) Math.Round((traspaso_menos/superficie),0);
					// disponible is the total remaining volume from the query, turned into m3/ha
					// here.
					consumot_disponiblem3ha =	(int) Math.Round((disponible/superficie),0);
			
					datosCelda = new ArrayList();
					_logger.Debug("Creo las celdas de los datos del 1er grupo indice "+i);
					datosCelda.Add(pdf_documento.CrearDatosCelda(usuario));
					datosCelda.Add(pdf_documento.CrearDatosCelda(superficie));
					datosCelda.Add(pdf_documento.CrearDatosCelda(consumo));				
					datosCelda.Add(pdf_documento.CrearDatosCelda(consumom3ha));
					datosCelda.Add(pdf_documento.CrearDatosCelda(consumot_mas));
					datosCelda.Add(pdf_documento.CrearDatosCelda(consumot_menos));
					datosCelda.Add(pdf_documento.CrearDatosCelda(consumot_disponiblem3ha));
					_logger.Debug("Generar la fila de los datos del 1er grupo indice "+i);				
					pdf_documento.CrearCeldasSinBorde(idxx, datosCelda);
			}	
			_logger.Debug("Cierro la tabla ");
			pdf_documento.CerrarTabla(idxx, 1);
			
			// Each following group starts on a new page.
			pdf_documento.NuevaPagina();
			
			//Titulo para el grupo 2 proximo al cupo..
			idtabla1 = pdf_documento.CrearTabla(1);
			datos = new ArrayList();
			datos.Add(pdf_documento.CrearDatosCelda(this.CabTituloProximo, ""));
			pdf_documento.CrearCeldasSinBorde(idtabla1, datos);
			pdf_documento.CerrarTabla(idtabla1);
			
			//Segundo grupo
			idxx = pdf_documento.CrearTabla(7);
			anchoColumnas = new float[] {34f, 9f, 11f, 13f, 13f, 12f, 14f};			
			pdf_documento.setAnchoDeColumnasTabla(idxx, anchoColumnas);
			datosCelda = new ArrayList();			
			datosCelda.Add(pdf_documento.CrearDatosCelda(cabUsuario, ""));
			
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabSuperficie, ""));
					
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabConsumo, ""));
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabConsumoM3ha, ""));
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabAumentoM3ha, ""));
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabDisminucionM3ha, ""));
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabDisponibleM3ha, ""));
			
			pdf_documento.UltimasCeldasBordeAbajo(idxx, datosCelda);
			// Near-quota group, with the same layout as the first.
			for(int i=0; i < rsQueryCuposProximo.Count; i++) {
					fila = (Hashtable)rsQueryCuposProximo[i];
				
					usuario = fila["apellido1"] + " " + fila["apellido2"] + " " +fila["nombre"];
					superficie = double.Parse(fila["superficie"].ToString());
					consumo = int.Parse(fila["consumo_peticiones"].ToString()) + int.Parse(fila["consumo_contadores"].ToString());					
					traspaso = int.Parse(fila["traspasos"].ToString());
					disponible = double.Parse(fila["disponible"].ToString());
					cupoha = double.Parse(fila["cupo"].ToString());
					
					consumom3ha = (int) Math.Round((consumo/superficie),0);
			
					traspaso_mas = int.Parse(fila["agua_cupo_mas"].ToString());						
					traspaso_menos = int.Parse(fila["agua_cupo_menos"].ToString());	
					consumot_mas = (int) Math.Round((traspaso_mas/superficie),0);
					consumot_menos= (int) Math.Round((traspaso_menos/superficie),0);
					consumot_disponiblem3ha =	(int) Math.Round((disponible/superficie),0);
			
					datosCelda = new ArrayList();
					datosCelda.Add(pdf_documento.CrearDatosCelda(usuario));
					datosCelda.Add(pdf_documento.CrearDatosCelda(superficie));
					datosCelda.Add(pdf_documento.CrearDatosCelda(consumo));				
					datosCelda.Add(pdf_documento.CrearDatosCelda(consumom3ha));
					datosCelda.Add(pdf_documento.CrearDatosCelda(consumot_mas));
					datosCelda.Add(pdf_documento.CrearDatosCelda(consumot_menos));
					datosCelda.Add(pdf_documento.CrearDatosCelda(consumot_disponiblem3ha));
					pdf_documento.CrearCeldasSinBorde(idxx, datosCelda);
			}	
			pdf_documento.CerrarTabla(idxx, 1);
			
			pdf_documento.NuevaPagina();
			
			//Titulo para el grupo 3 dentro del cupo..
			idtabla1 = pdf_documento.CrearTabla(1);
			datos = new ArrayList();
			datos.Add(pdf_documento.CrearDatosCelda(this.CabTituloCupo, ""));
			pdf_documento.CrearCeldasSinBorde(idtabla1, datos);
			pdf_documento.CerrarTabla(idtabla1);
			
			//Tercer grupo
			idxx = pdf_documento.CrearTabla(7);
			anchoColumnas = new float[] {34f, 9f, 11f, 13f, 13f, 12f, 14f};			
			pdf_documento.setAnchoDeColumnasTabla(idxx, anchoColumnas);
			datosCelda = new ArrayList();			
			datosCelda.Add(pdf_documento.CrearDatosCelda(cabUsuario, ""));
			
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabSuperficie, ""));
					
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabConsumo, ""));
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabConsumoM3ha, ""));
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabAumentoM3ha, ""));
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabDisminucionM3ha, ""));
			datosCelda.Add(pdf_documento.CrearDatosCelda(this.CabDisponibleM3ha, ""));
			
			pdf_documento.UltimasCeldasBordeAbajo(idxx, datosCelda);
			// Below-limit group; its table is the last one written and no page break follows it.
			for(int i=0; i < rsQueryCupos.Count; i++) {
					fila = (Hashtable)rsQueryCupos[i];
				
					usuario = fila["apellido1"] + " " + fila["apellido2"] + " " +fila["nombre"];
					superficie = double.Parse(fila["superficie"].ToString());
					consumo = int.Parse(fila["consumo_peticiones"].ToString()) + int.Parse(fila["consumo_contadores"].ToString());					
					traspaso = int.Parse(fila["traspasos"].ToString());
					disponible = double.Parse(fila["disponible"].ToString());
					cupoha = double.Parse(fila["cupo"].ToString());
					
					consumom3ha = (int) Math.Round((consumo/superficie),0);
										
					traspaso_mas = int.Parse(fila["agua_cupo_mas"].ToString());						
					traspaso_menos = int.Parse(fila["agua_cupo_menos"].ToString());	
					consumot_mas = (int) Math.Round((traspaso_mas/superficie),0);
					consumot_menos= (int) Math.Round((traspaso_menos/superficie),0);
					consumot_disponiblem3ha =	(int) Math.Round((disponible/superficie),0);
			
					datosCelda = new ArrayList();
					datosCelda.Add(pdf_documento.CrearDatosCelda(usuario));
					datosCelda.Add(pdf_documento.CrearDatosCelda(superficie));
					datosCelda.Add(pdf_documento.CrearDatosCelda(consumo));				
					datosCelda.Add(pdf_documento.CrearDatosCelda(consumom3ha));
					datosCelda.Add(pdf_documento.CrearDatosCelda(consumot_mas));
					datosCelda.Add(pdf_documento.CrearDatosCelda(consumot_menos));
					datosCelda.Add(pdf_documento.CrearDatosCelda(consumot_disponiblem3ha));
					pdf_documento.CrearCeldasSinBorde(idxx, datosCelda);
			}	
			pdf_documento.CerrarTabla(idxx, 1);
		}

		/// <summary>
		/// Runs the per-user quota query for one group and stores the rows in the matching field.
		/// "porEncima", "proximoA" and "enCupo" each add a filter and pick a field; any other value
		/// returns every user into rsQueryTodos. orden "alfabetico" sorts by name, anything else by
		/// available m3/ha.
		/// </summary>
		private void recuperarDatosCupo(string tipo_usuario,
											string fechaInicio, 
												string fechaFin, 
												int cupo, 
												int porcentaje, 
												string orden,
												string rellenarEn, string filtroUsuarios){

			_logger.Info("Entro recuperarDatosCupo");
			IFormatProvider formato = new CultureInfo("es-ES", true); 
			string filtroConsumo1 = "";
			string filtroConsumo2 = "";
			// Warning factor: porcentaje 10 gives (100 − 10) / 100 = 0.90, so the near band begins
			// at 90 % of the quota.
			double limite = Math.Round((100-porcentaje)/100.0,2);
			if (fechaInicio.ToString().Length>0 && fechaFin.ToString().Length>0){		
				DateTime fechaI;
				DateTime fechaF;
				fechaI = DateTime.Parse (fechaInicio, formato, DateTimeStyles.NoCurrentDateDefault);
				fechaF = DateTime.Parse (fechaFin, formato, DateTimeStyles.NoCurrentDateDefault);
				
				filtroConsumo1 = filtroConsumo1 +" AND fecha_inicio_uso >='"+fechaI.ToShortDateString()+"' AND fecha_inicio_uso <= '"+fechaF.ToShortDateString()+"'";
				filtroConsumo2 = filtroConsumo2 +" AND fecha_inicio >='"+fechaI.ToShortDateString()+"' AND fecha_fin <= '"+fechaF.ToShortDateString()+"'";
			}			
			
			String query = "SELECT * FROM (";
		    query = query + "WITH superficie_usuario AS(SELECT usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.agua_cupo_mas, usuario.agua_cupo_menos,";
		    query = query + "sum(uso_agricola.superficie) as superficie";
		    query = query + " FROM usuario, uso INNER JOIN uso_activo ON uso.id = uso_activo.id_uso LEFT JOIN uso_agricola ON uso.id = uso_agricola.id_uso";
		    query = query + " WHERE " + cadenaUsuario(tipo_usuario);
			// filtroUsuarios is inserted as SQL text in parentheses in all three CTEs, so it must
			// be a condition that is valid in each, such as one on usuario or uso columns, and
			// must not be null.
			if (filtroUsuarios.Length>0)
			{
				query = query + " AND ("+filtroUsuarios+")";
			}
		    query = query + " GROUP BY usuario.id";
		    query = query + " HAVING sum(uso_agricola.superficie) > 0 ";
		    query = query + " ORDER BY usuario.apellido1, usuario.apellido2, usuario.nombre),";		
		    query = query + " consumo_concesiones AS (SELECT usuario.id, sum(rel_concesion_uso.consumo_total) as consumo_concesion FROM uso INNER JOIN (rel_concesion_uso INNER JOIN concesion ON rel_concesion_uso.id_concesion = concesion.id ) ON uso.id = rel_concesion_uso.id_uso";
		    query = query + " INNER JOIN usuario ON " + cadenaUsuario(tipo_usuario);
			query = query + " WHERE (uso.tipo='Agrícola' OR uso.tipo='Precario') ";
		    query = query + filtroConsumo1;
			if (filtroUsuarios.Length>0)
			{
				query = query + " AND ("+filtroUsuarios+")";
			}
		    query = query + " GROUP BY usuario.id),";
		    query = query + " consumo_contador AS (SELECT usuario.id, sum(consumo_uso_contador.volumen_consumo) as consumo_contadores FROM uso INNER JOIN consumo_uso_contador ON uso.id = consumo_uso_contador.id_uso";
		    query = query + " INNER JOIN usuario ON " + cadenaUsuario(tipo_usuario);
		    query = query + " WHERE (uso.tipo='Agrícola' OR uso.tipo='Precario') ";
		    query = query + filtroConsumo2;
			if (filtroUsuarios.Length>0)
			{
				query = query + " AND ("+filtroUsuarios+")";
			}
		    query = query + " GROUP BY usuario.id)";
		    query = query + " SELECT superficie_usuario.id, superficie_usuario.apellido1, superficie_usuario.apellido2, superficie_usuario.nombre, superficie_usuario.agua_cupo_mas, superficie_usuario.agua_cupo_menos,";
		    query = query + " superficie_usuario.superficie, ROUND(COALESCE(consumo_concesiones.consumo_concesion,consumo_concesiones.consumo_concesion,0),0) as consumo_peticiones,";
		    query = query + " ROUND(COALESCE(consumo_contador.consumo_contadores,consumo_contador.consumo_contadores,0),0) as consumo_contadores,";
		    query = query + " ROUND((superficie_usuario.agua_cupo_mas + superficie_usuario.agua_cupo_menos),0) as traspasos,ROUND((superficie_usuario.superficie*" + cupo.ToString() + " ),2) as cupo,";
		    // limite = surface × quota × factor, for example 2.5 × 6000 × 0.9 = 13500. Any comma
		    // in the factor's text becomes a dot, because double.ToString follows the current
		    // culture and a Spanish culture writes 0,9.
		    query = query + " (superficie_usuario.superficie*" + cupo.ToString() + " * " + limite.ToString().Replace(",",".") + ") as limite,";
		    query = query + " ((ROUND(COALESCE(consumo_concesiones.consumo_concesion,consumo_concesiones.consumo_concesion,0),0) + ROUND(COALESCE(consumo_contador.consumo_contadores,consumo_contador.consumo_contadores,0),0)) + (superficie_usuario.agua_cupo_mas + superficie_usuario.agua_cupo_menos)) as consumototal,";
		    query = query + " ROUND((superficie_usuario.superficie*" + cupo.ToString() + "),2) - ((ROUND(COALESCE(consumo_concesiones.consumo_concesion,consumo_concesiones.consumo_concesion,0),0) + ROUND(COALESCE(consumo_contador.consumo_contadores,consumo_contador.consumo_contadores,0),0)) ";
		    query = query + " + ROUND((superficie_usuario.agua_cupo_mas + superficie_usuario.agua_cupo_menos),0)) as disponible,";
		    query = query + " (ROUND((superficie_usuario.superficie*" + cupo.ToString() + "),2) - ((ROUND(COALESCE(consumo_concesiones.consumo_concesion,consumo_concesiones.consumo_concesion,0),0) + ROUND(COALESCE(consumo_contador.consumo_contadores,consumo_contador.consumo_contadores,0),0)) ";
		    query = query + " + ROUND((superficie_usuario.agua_cupo_mas + superficie_usuario.agua_cupo_menos),0)))/superficie_usuario.superficie as dispm3ha";
		   
		    query = query + " FROM superficie_usuario LEFT JOIN consumo_concesiones ON superficie_usuario.id = consumo_concesiones.id LEFT JOIN consumo_contador ON superficie_usuario.id = consumo_contador.id";
		   	query = query + " ORDER BY superficie_usuario.apellido1, superficie_usuario.apellido2, superficie_usuario.nombre";
			query = query + " ) as sbq";
		    
			// With cupo 15000 and limite 13500, a consumototal of 16000 is above quota, 14000 is
			// near (13500 ≤ x ≤ 15000) and 13000 is within.
			if (rellenarEn.Equals("porEncima")){
				query = query + " WHERE consumototal > cupo";
			}
			else if(rellenarEn.Equals("proximoA")){
				query = query + " WHERE consumototal >= limite AND consumototal <= cupo";
			}
			else if (rellenarEn.Equals("enCupo")){
				query = query + " WHERE consumototal < limite";
			}
			
			
			// Any value other than "alfabetico" sorts ascending by available m3/ha, so users with
			// the least left, or furthest over quota, come first.
			if (orden.Equals("alfabetico")){
				query = query + " ORDER BY apellido1, apellido2, nombre";
			}
			else{
				query = query + " ORDER BY dispm3ha";
			}
			
			string campos = "id, apellido1, apellido2, nombre, agua_cupo_mas, agua_cupo_menos, superficie, consumo_peticiones, consumo_contadores, traspasos, cupo, limite, disponible, consumototal, dispm3ha";
			if (rellenarEn.Equals("porEncima"))
			{				
				rsQueryCuposPorEncima = database.EjecutaSelect(query,campos);
			
			}
			else if(rellenarEn.Equals("proximoA")){
				rsQueryCuposProximo = database.EjecutaSelect(query,campos);
			
			}
			else if (rellenarEn.Equals("enCupo")){
				rsQueryCupos = database.EjecutaSelect(query,campos);
			
			}
			else
			{
				rsQueryTodos = database.EjecutaSelect(query,campos);
			}
		}
		/// <summary>
		/// Returns the condition that ties a use to its user: "arrendatario" uses the tenant
		/// column, "agua" the water payer column, and any other value, "gastos" included, the
		/// expenses payer column. The result is placed after WHERE or ON, so it must stay a bare
		/// condition.
		/// </summary>
		private string cadenaUsuario(string tipo_usuario){
			string retorno ="";
			if(tipo_usuario == "arrendatario"){
				retorno = " uso.id_usuario_arrendatario = usuario.id";
			}else if(tipo_usuario == "agua"){
				_logger.Info("usuario agua");
				retorno = " uso.id_usuario_agua = usuario.id";
			}else{
				_logger.Info("no tengo where usuario");
				retorno = "uso.id_usuario_gastos = usuario.id";
			}
			return retorno;
		}

	}
}
