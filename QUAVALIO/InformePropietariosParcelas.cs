/*
 * Builds a report of land parcels grouped by owner, by hydraulic line or by sector, written to a
 * PDF or an Excel file in the temporary folder. GenerarPDF and GenerarXls each create the output
 * file, call recuperarDatosListado to load rsQuery, and then fill and close the document. The file
 * name is returned without its folder. In the PDF, each group gets a grey header table whose total
 * cells are placeholders until writeTotalGrupo fills them once the group's last row has been read.
 * This relies on the query's ORDER BY keeping each group's rows together, because a group ends
 * whenever a row's id differs from the previous row's.
 */
using System;
using System.Collections;
using System.Globalization;
using QUAVALIO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using log4net;

namespace QUAVALIO
{	// namespace
	/// <summary>
	/// Inherits the database accessor used by recuperarDatosListado from CapaNegocioBase.
	/// </summary>
	public class InformePropietariosParcelas:CapaNegocioBase
	{
		private static readonly ILog _logger = LogManager.GetLogger("InformePropietariosParcelas");
		
		
		/// <summary>
		/// Spanish culture used for every number in the PDF, so 12345.5 with "#,0.0000" prints as
		/// "12.345,5000".
		/// </summary>
		private IFormatProvider cultura;
		/// <summary>
		/// Rows from the last query, each a Hashtable keyed by the column aliases chosen in
		/// recuperarDatosListado; RellenarPdf only reads them.
		/// </summary>
		private ArrayList rsQuery;

		/// <summary>
		/// Starts with a leading space, set in the constructor, so it can follow other text
		/// directly in the page header.
		/// </summary>
		string nombreComunidad = "";
		/// <summary>
		/// Picks the switch branch in RellenarPdf. It is only overwritten for "linea" or "sector",
		/// so on a reused instance it keeps the value from an earlier call.
		/// </summary>
		string campoAgrupar = "idUsuario";
		/// <summary>
		/// The constructor replaces this default with the text read from the XML file.
		/// </summary>
		private string CabTitulo = "Expediente de Usuario";
		private string CabComunidad;
		private string CabApellidos;
		private string CabNombre;
		
		private string CabPropietario;
		
		private string CabSupCatastral;
		private string CabSupRiego;
		private string CabSupPrecario;

		private string CabNombreMunicipio;
		private string CabNombreParaje;
		private string CabPoligono;
		private string CabParcela;
		private string CabSubparcela;
		private string CabNumParcelas;
		
		/// <summary>
		/// Created once in the constructor and reused by every GenerarPDF call on this instance.
		/// </summary>
		private Pdf pdf_documento = null;
		private String file_pdf = null;
		private String nameFilePdf;

		/// <summary>
		/// Created anew by each GenerarNombreExcel call.
		/// </summary>
		private UtilidadesExcel xls_document = null;		
		private String nameFileXls;
		private String file_xls;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public InformePropietariosParcelas() : base()
		{
			// Every column and header label below is read from this file, in Spanish.
			string fichero_xml = "InformePropietariosParcelas.xml"; // Obligatorio
			cultura = new CultureInfo("es-ES", true);
			string idioma = "es";
			CabComunidad = Utilidades.GetCadenaXml(fichero_xml, idioma, "CabComunidad");
			CabTitulo = Utilidades.GetCadenaXml(fichero_xml, idioma, "CabTitulo");
			CabNombre = Utilidades.GetCadenaXml(fichero_xml, idioma, "CabNombre");
			CabApellidos = Utilidades.GetCadenaXml(fichero_xml, idioma, "CabApellidos");
			CabPropietario = Utilidades.GetCadenaXml(fichero_xml, idioma, "CabPropietario");
			CabSupCatastral = Utilidades.GetCadenaXml(fichero_xml, idioma, "CabSupCatastral");
			CabSupRiego = Utilidades.GetCadenaXml(fichero_xml, idioma, "CabSupRiego");
			CabSupPrecario = Utilidades.GetCadenaXml(fichero_xml, idioma, "CabSupPrecario");
			CabNombreMunicipio = Utilidades.GetCadenaXml(fichero_xml, idioma, "CabNombreMunicipio");
			CabNombreParaje = Utilidades.GetCadenaXml(fichero_xml, idioma, "CabNombreParaje");
			CabPoligono = Utilidades.GetCadenaXml(fichero_xml, idioma, "CabPoligono");
			CabParcela = Utilidades.GetCadenaXml(fichero_xml, idioma, "CabParcela");
			CabSubparcela = Utilidades.GetCadenaXml(fichero_xml, idioma, "CabSubparcela");
			CabNumParcelas = Utilidades.GetCadenaXml(fichero_xml, idioma, "CabNumParcelas");
			
			pdf_documento = new Pdf();
			
			// The community is loaded once, so its name stays fixed for this object's lifetime.
			Comunidad comunidadLoader = new Comunidad();
			comunidadLoader.LoadComunidad();
			nombreComunidad = " " + comunidadLoader.GetNombre();
		}

		
		/// <summary>
		/// Método que genera y abre el fichero y la cabecera del excel con el nombre del informe
		/// </summary>
		private void GenerarNombreExcel(String informe)
		{
			// The name is the report name plus the current time in ddMMyyyy_HHmmss, so files
			// created in the same second share a name.
			nameFileXls = informe +  DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx";
			file_xls = Utilidades.GetPathTmp() + nameFileXls;
			_logger.Info("Ya genero el nombre y antes de generar documento xls " + file_xls);
			
			xls_document = new UtilidadesExcel();
			xls_document.SetNameFileXls(file_xls);
			
			_logger.Info("inicializado documento excel");
		}

		/// <summary>
		/// Método que exporta los datos del informe en xls
		/// </summary>
		public string GenerarXls(string AgruparPor, string where)
		{
			_logger.Debug("GenerarXls InformePropietariosParcelas");
			
			// The sheet can only be added after GenerarNombreExcel has created xls_document.
			GenerarNombreExcel("InformePropietariosParcelas");
			xls_document.AddSheet("InformePropietariosParcelas");

            _logger.Debug("Recuperar Datos");
			// Data is loaded after the workbook exists, then written, then saved.
			recuperarDatosListado(AgruparPor, where);
						
			_logger.Debug("Rellenar Xls");
			RellenarXls();

			_logger.Debug("Cerrar Xls");
			xls_document.SaveExcelFile();
			
			_logger.Debug("Devolver nombre de fichero");
			
			// Only the file name is returned; the full path is in file_xls.
			return nameFileXls;
		}
		
		/// <summary>
		/// Método que genera el documento xls con los datos del informe
		/// </summary>
		private void RellenarXls()
		{
		}
		
		/// <summary>
		/// Método que genera y abre el fichero y la cabecera del pdf con el nombre del informe
		/// </summary>
		private void GenerarNombrePdf(String informe)
		{
			// Same naming pattern as the Excel file, with a .pdf extension.
			nameFilePdf = informe +  DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
			file_pdf = Utilidades.GetPathTmp() + nameFilePdf;
			_logger.Info("Ya genero el nombre y antes de generar documento pdf " + file_pdf);
			
			pdf_documento.CrearPdf(file_pdf);
			_logger.Info("Documento pdf creado en pdf_documento");
		}

		/// <summary>
		/// Método que exporta los datos del informe en pdf
		/// </summary>
		public string GenerarPDF(string AgruparPor, string where)
		{
			_logger.Debug("GenerarPdf InformePropietariosParcelas");
			
			// Creates the PDF file before the header, opening, data load, filling and closing that
			// follow, in that order.
			GenerarNombrePdf("InformePropietariosParcelas");

			_logger.Debug("Cabecera");
			CabeceraInforme CabApl = new CabeceraInforme();
            // The page header carries the title and community name; it is attached to the document
            // before AbrirPdf is called.
            CabApl.GenerateCabecera(CabTitulo, nombreComunidad, cultura);
			CabApl.setCabeceraTabla();

			pdf_documento.SetHeaderFooter(CabApl); //Ponemos metodos de cabecera y final
			
			_logger.Debug("Abrir pdf");
			pdf_documento.AbrirPdf();

			_logger.Debug("Recuperar Datos");
			recuperarDatosListado(AgruparPor, where);
						
			_logger.Debug("Rellenar Pdf");
			RellenarPdf();

			_logger.Debug("Cerrar Pdf");
			pdf_documento.CerrarPdf();

			_logger.Debug("Devolver nombre de fichero");
			
			// Only the file name is returned; the full path is in file_pdf.
			return nameFilePdf;
		}
		
		/// <summary>
		/// Fills the group header table created in RellenarPdf. Cells 1 to 4 of its first row,
		/// created there as placeholders, are replaced by labelled totals on a grey background, and
		/// then the table is passed to CerrarTabla.
		/// </summary>
		private void writeTotalGrupo(int idTablaUsuario, int numParcelas, double supCatastral, double supRegable, double supPrecario)
		{
			PdfPTable table = pdf_documento.GetTabla(idTablaUsuario);
            _logger.Debug("cambiando el Array List valorTotalSupCatastral " + table.GetRow(0).GetCells()[3].ToString());
						
			Phrase p = new Phrase();
			p.Add(new Chunk(CabNumParcelas + " ", pdf_documento.GetFontNormalBold()));
			// Parcel counts use "#,0" with no decimals; the surface totals below use four
			// decimals.
			p.Add(new Chunk(numParcelas.ToString("#,0", cultura), pdf_documento.GetFontNormal()));
			PdfPCell cell5 = new PdfPCell(p);
			cell5.Border = 0;
			cell5.BackgroundColor = new BaseColor(220, 220, 220);
			
			p = new Phrase();
			p.Add(new Chunk(CabSupCatastral + " ", pdf_documento.GetFontNormalBold()));
			p.Add(new Chunk(supCatastral.ToString("#,0.0000", cultura), pdf_documento.GetFontNormal()));
			PdfPCell cell6 = new PdfPCell(p);
			cell6.Border = 0;
			cell6.BackgroundColor = new BaseColor(220, 220, 220);
			
			p = new Phrase();
			p.Add(new Chunk(CabSupRiego + " ", pdf_documento.GetFontNormalBold()));
			p.Add(new Chunk(supRegable.ToString("#,0.0000", cultura), pdf_documento.GetFontNormal()));
			PdfPCell cell7 = new PdfPCell(p);
			cell7.Border = 0;
			cell7.BackgroundColor = new BaseColor(220, 220, 220);
			
			p = new Phrase();
			p.Add(new Chunk(CabSupPrecario + " ", pdf_documento.GetFontNormalBold()));
			p.Add(new Chunk(supPrecario.ToString("#,0.0000", cultura), pdf_documento.GetFontNormal()));
			PdfPCell cell8 = new PdfPCell(p);
			cell8.Border = 0;
			cell8.BackgroundColor = new BaseColor(220, 220, 220);
						
			// Cell 0 keeps the group title written when the table was created.
			table.GetRow(0).GetCells()[1] = cell5;
			table.GetRow(0).GetCells()[2] = cell6;
			table.GetRow(0).GetCells()[3] = cell7;
			table.GetRow(0).GetCells()[4] = cell8;
			
			pdf_documento.CerrarTabla(idTablaUsuario);
		}
		
		/// <summary>
		/// Método que rellena el documento pdf con los datos del informe
		/// </summary>
		private void RellenarPdf()
		{
			// selectId is -1 until the first row, so the first group never writes totals for a
			// group before it.
			int id = -1, selectId = -1, idTabla = 0, idTabla2 = 0, numParcelas = 0;
			// firstTime requests a new 8-column detail table with column headings; it is set again
			// after each group change.
			bool firstTime = true, firstPage = true;
			
			double valorTotalSupCatastral = 0, valorTotalSupRiego = 0, valorTotalSupPrecario = 0;
			
			float[] anchoColumnas;
			
			Hashtable registro;
			
			ArrayList alineaciones = new ArrayList();   // alineaciones de la tabla
			ArrayList datosTabla = new ArrayList();	    // datos a escribir
			
			pdf_documento.SetTamanyoFuenteMedia();
			
			String header1 = "";
			String header2 = "";
			String header3 = "";
			
			bool isLinea = false;
			
			// Example with ids 5, 5, 7: row one opens group 5 and its tables; row two only adds a
			// row; row three writes totals for 5 (2 parcels), closes both tables and opens group
			// 7.
			for (int j = 0; j < rsQuery.Count; j++)
			{
				registro = (Hashtable)rsQuery[j];
				
				// For each grouping, header1 titles the group table, header2 fills the first
				// detail column and header3 labels that column.
				switch (campoAgrupar)
		        {
		            case "idusuario":
		            	id = Convert.ToInt32(registro["idusuario"].ToString());
		            	firstPage = true;
		            	
		            	header1 = registro["apellido1"].ToString() + " " + registro["apellido2"].ToString() + " " + registro["nombre"].ToString();
						header2 = registro["municipio"].ToString();
						header3 = CabNombreMunicipio;
		            	break;
		            	
		            case "idlinea":
		            	// The value is empty when the left-join chain in the query found no line;
		            	// such rows get id 0 and a fixed title.
		            	if(registro["idlinea"].ToString().Length > 0)
		            	{
			            	id = Convert.ToInt32(registro["idlinea"].ToString());
			            	
			            	header1 = registro["linea"].ToString();
		            	}
		            	else
		            	{
		            		id = 0;
			            	header1 = "NO CONECTADO LINEA";
		            	}
						
						// Grouping by line or sector starts every group after the first on a new
						// page; grouping by user does not.
						firstPage = false;
		            	header2 = registro["apellido1"].ToString() + " " + registro["apellido2"].ToString() + " " + registro["nombre"].ToString();
						header3 = CabPropietario;
		            	break;
		            
		            case "idsector":
		            	id = Convert.ToInt32(registro["idsector"].ToString());
		            	firstPage = false;
		            	
		            	header1 = registro["sector"].ToString();
		            	header2 = registro["apellido1"].ToString() + " " + registro["apellido2"].ToString() + " " + registro["nombre"].ToString();
						header3 = CabPropietario;
		            	break;
		            
		            // Any other value, including the initial "idUsuario", groups by owner just
		            // like the "idusuario" case.
		            default:
		            	id = Convert.ToInt32(registro["idusuario"].ToString());
		            	firstPage = true;
		            	
		            	header1 = registro["apellido1"].ToString() + " " + registro["apellido2"].ToString() + " " + registro["nombre"].ToString();
						header2 = registro["municipio"].ToString();
						header3 = CabNombreMunicipio;
		            	break;
		        }
				
				// isLinea is never set to true here, so group tables and totals are always
				// written.
				if(!isLinea)
				{// Si no es un informe pot linea, montamos las cabeceras con los respectivos totales
					// The previous group is finished only when the id changes, so a group split by
					// the ordering would appear twice with separate totals.
					if((id != selectId) && (selectId != -1))
					{
						writeTotalGrupo(idTabla, numParcelas, valorTotalSupCatastral, valorTotalSupRiego, valorTotalSupPrecario);
						pdf_documento.CerrarTabla(idTabla2, 1);
	
						if(!firstPage)
							pdf_documento.NuevaPagina();
	
						firstTime = true;
					}
	
					if (id != selectId)
					{
						selectId = id;
						
						numParcelas = 0;
						valorTotalSupCatastral = 0;
						valorTotalSupRiego = 0;
						valorTotalSupPrecario = 0;
						
						datosTabla = new ArrayList();
						// The four cells after the title are placeholders that writeTotalGrupo
						// overwrites once the group's totals are known.
						idTabla = pdf_documento.CrearTabla(5);
						
						anchoColumnas = new float[] { 36f, 10f, 18f, 18f, 18f };
						
						pdf_documento.setAnchoDeColumnasTabla(idTabla, anchoColumnas);
						
						datosTabla.Add(pdf_documento.CrearDatosCelda(header1, ""));
						datosTabla.Add(pdf_documento.CrearDatosCelda(0));
						datosTabla.Add(pdf_documento.CrearDatosCelda(0));
						datosTabla.Add(pdf_documento.CrearDatosCelda(0));
						datosTabla.Add(pdf_documento.CrearDatosCelda(0));
						
						pdf_documento.SetColorCelda("gris");
						pdf_documento.CrearCeldasSinBorde(idTabla, datosTabla);
					}
				}
				
				// Runs on the first row and after each group change, so each group has its own
				// detail table with headings.
				if(firstTime)
				{
					firstTime = false;
					
					// The eight widths match the eight heading and data cells added per row.
					anchoColumnas = new float[] {30f, 18f, 8f, 8f, 9f, 9f, 9f, 9f};
					
					idTabla2 = pdf_documento.CrearTabla(8);

					alineaciones.Add("izquierda");
					alineaciones.Add("izquierda");
					alineaciones.Add("centro");
					alineaciones.Add("centro");
					alineaciones.Add("centro");
					alineaciones.Add("centro");
					alineaciones.Add("centro");
					alineaciones.Add("centro");
					
					pdf_documento.setAnchoDeColumnasTabla(idTabla2, anchoColumnas);
					
					pdf_documento.SetAlignTabla(idTabla2, alineaciones);
					datosTabla = new ArrayList();
					
					pdf_documento.SetColorCelda("blanco");
					
					datosTabla.Add(pdf_documento.CrearDatosCelda(header3, ""));
					
					datosTabla.Add(pdf_documento.CrearDatosCelda(CabNombreParaje, ""));

					datosTabla.Add(pdf_documento.CrearDatosCelda(CabPoligono, ""));
					datosTabla.Add(pdf_documento.CrearDatosCelda(CabParcela, ""));
					datosTabla.Add(pdf_documento.CrearDatosCelda(CabSubparcela, ""));

					datosTabla.Add(pdf_documento.CrearDatosCelda(CabSupCatastral, ""));
					datosTabla.Add(pdf_documento.CrearDatosCelda(CabSupRiego, ""));
					datosTabla.Add(pdf_documento.CrearDatosCelda(CabSupPrecario, ""));
					
					pdf_documento.CrearCeldasSinBorde(idTabla2, datosTabla);
				}
				
				// One detail row per record: the header2 value, place, polygon, parcel, subparcel
				// and three surfaces.
				datosTabla = new ArrayList();
				
				datosTabla.Add(pdf_documento.CrearDatosCelda(header2));
				
				datosTabla.Add(pdf_documento.CrearDatosCelda(registro["paraje"].ToString()));
				
				datosTabla.Add(pdf_documento.CrearDatosCelda(registro["poligono"].ToString()));
				datosTabla.Add(pdf_documento.CrearDatosCelda(registro["parcela"].ToString()));
				datosTabla.Add(pdf_documento.CrearDatosCelda(registro["subparcela"].ToString()));
				
				// double.Parse uses the current thread culture, not cultura, to read the surface
				// values.
				double auxDoubleCatastral = double.Parse(registro["sup_catastral"].ToString());
				double auxDoubleRiego = double.Parse(registro["sup_riego"].ToString());
				double auxDoubleSecano = double.Parse(registro["sup_precario"].ToString());

				// Every row counts as one parcel, and its surfaces are added to the running totals
				// of the current group.
				numParcelas++;
				
				valorTotalSupCatastral += auxDoubleCatastral;
				valorTotalSupRiego += auxDoubleRiego;
				valorTotalSupPrecario += auxDoubleSecano;
				
				datosTabla.Add(pdf_documento.CrearDatosCelda(auxDoubleCatastral.ToString("#,0.0000",cultura)));
				datosTabla.Add(pdf_documento.CrearDatosCelda(auxDoubleRiego.ToString("#,0.0000",cultura)));
				datosTabla.Add(pdf_documento.CrearDatosCelda(auxDoubleSecano.ToString("#,0.0000",cultura)));

				pdf_documento.CrearCeldasSinBorde(idTabla2, datosTabla);
			}
			
			// Closes the last group, whose totals are otherwise never written; skipped when the
			// query returned no rows.
			if(!isLinea && selectId != -1)
			{
				writeTotalGrupo(idTabla, numParcelas, valorTotalSupCatastral, valorTotalSupRiego, valorTotalSupPrecario);
				pdf_documento.CerrarTabla(idTabla2, 1);
			}
		}
		
		/// <summary>
		/// Builds the query and stores the result in rsQuery; it also sets campoAgrupar, which
		/// RellenarPdf reads.
		/// </summary>
		private void recuperarDatosListado(string AgruparPor, string where)
		{
			// The aliases chosen here are the Hashtable keys read in RellenarPdf.
			string select = "distinct usuario.id as idusuario, usuario.apellido1, usuario.apellido2, usuario.nombre," 
				+ " parcela.poligono, parcela.parcela, parcela.subparcela, parcela.sup_catastral, parcela.sup_riego, parcela.sup_precario," 
				+ " municipio.nombre as municipio, paraje.nombre as paraje, paraje.id as idparaje, sector.nombre as sector, sector.id as idsector,"
				+ " linea_hidraulica.id as idlinea, linea_hidraulica.nombre as linea";
			
			// Parcels are left-joined down to the hydraulic line so that parcels without a hydrant
			// or line still appear, with empty line fields.
			string from = "usuario, municipio, paraje, sector, parcela left join (rel_hidrante_parcela left join (punto_hidrante left join (secundario_toma left join (secundario_linea left join linea_hidraulica" +
					" ON secundario_linea.id_linea_hidraulica = linea_hidraulica.id) ON secundario_toma.id_secundario_linea = secundario_linea.id) ON punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea)" +
					" ON rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id) ON parcela.id = rel_hidrante_parcela.idparcela";
			
			// Owner, municipality, place and sector are inner-joined, so a parcel missing any of
			// them is left out.
			string whereString = " usuario.id = parcela.id_usuario_propietario AND parcela.id_municipio = municipio.id AND parcela.id_paraje = paraje.id AND" +
					" parcela.id_sector = sector.id";
			
			// Within a group, rows are ordered by owner's surnames, name and place.
			string orderBy = "usuario.apellido1, usuario.apellido2, usuario.nombre, paraje.nombre";
			
        	/*decidimos si queremos agrupar por usuario, linea de conduccion o sector*/
        	if (AgruparPor.Equals("linea"))
        	{
        		campoAgrupar = "idlinea";
        		orderBy = "linea_hidraulica.nombre," + orderBy;
        	}
        	else if (AgruparPor.Equals("sector"))
        	{
        		campoAgrupar = "idsector";
				orderBy = "sector.nombre," + orderBy;
        	}
        	
        	// where is a semicolon-separated list of user ids; "3; 12;x" adds " AND ( usuario.id =
        	// 3 OR usuario.id = 12 OR usuario.id = NULL)".
        	if(where.Length > 0)
        	{
	        	string[] split = where.Split(';');
	        	
	        	string andOr = " ";
	        	
				whereString += " AND (";

				foreach(string idUsuario in split)
				{
					int idNumerico;
					// Each entry is parsed as an integer and written back as digits; anything else
					// becomes NULL, and a SQL comparison with NULL matches no row.
					string valorId = int.TryParse(idUsuario.Trim(), out idNumerico) ? idNumerico.ToString(CultureInfo.InvariantCulture) : "NULL";
					whereString = whereString + andOr + "usuario.id = " + valorId;
      	  			andOr = " OR ";
				}
				
				whereString += ")";
        	}
			
			database.SetSelect(select);
			database.SetFrom(from, "", "");
			database.SetWhere(whereString);
			database.SetOrderBy(orderBy);
			
			// Runs after select, from, where and order by have all been set on the shared database
			// object.
			rsQuery = database.EjecutaSelect();
		}
	}	// class
}	// namespace
