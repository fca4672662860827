using System;
using System.Collections;
using System.Globalization;
using iTextSharp.text;
using iTextSharp.text.pdf;
using log4net;

namespace QUAVALIO
{
	public class SuperficieComunidad : CapaNegocioBase
	{
		private static readonly ILog _logger = LogManager.GetLogger("SuperficieComunidad");
		private string CabTitulo;
		private IFormatProvider cultura;
		private ArrayList rsQuery;
		private string nombreComunidad = "";
		private string CabComunidad;
		private string CabNumParcelas;
		private string CabSupCatastral;
		private string CabSupRiego;
		private string CabSupPrecario;
		private string CabNombreMunicipio;
		private string CabParaje;
		private string CabCodigoMunicipio;
		private string CabPoligono;
		private string CabSector;
		private string CabUnidad;
		private string CabLinea;
		private Pdf pdf_documento;
		private string file_pdf;
		private string nameFilePdf;
		private UtilidadesExcel xls_document;
		private string nameFileXls;
		private string file_xls;

		//constructor de la clase, para iniciar las cabeceras del informe y el nombre de la comunidad
		public SuperficieComunidad()
		{
			string informe = "InformeSuperficieComunidad.xml";
			// The es-ES culture is used only to format numbers for the PDF. Double.Parse and
			// Int32.Parse below run under the thread's current culture, not this one.
			cultura = new CultureInfo("es-ES", true);
			string idi = "es";

			CabTitulo = "Superficie Comunidad";
			CabComunidad = Utilidades.GetCadenaXml(informe, idi, "CabComunidad");
			CabNumParcelas = Utilidades.GetCadenaXml(informe, idi, "CabNumParcelas");
			CabSupCatastral = Utilidades.GetCadenaXml(informe, idi, "CabSupCatastral");
			CabSupRiego = Utilidades.GetCadenaXml(informe, idi, "CabSupRiego");
			CabSupPrecario = Utilidades.GetCadenaXml(informe, idi, "CabSupPrecario");
			CabNombreMunicipio = Utilidades.GetCadenaXml(informe, idi, "CabNombreMunicipio");
			CabParaje = Utilidades.GetCadenaXml(informe, idi, "CabParaje");
			CabCodigoMunicipio = Utilidades.GetCadenaXml(informe, idi, "CabCodigoMunicipio");
			CabPoligono = Utilidades.GetCadenaXml(informe, idi, "CabPoligono");
			CabSector = Utilidades.GetCadenaXml(informe, idi, "CabSector");
			CabUnidad = Utilidades.GetCadenaXml(informe, idi, "CabUnidad");
			CabLinea = Utilidades.GetCadenaXml(informe, idi, "CabLinea");

			Comunidad comunidad = new Comunidad();
			comunidad.LoadComunidad();
			// The leading space separates the community name from the title in the PDF header
			// built by GenerateCabecera.
			nombreComunidad = " " + comunidad.GetNombre();
		}

		//Funciòn auxiliar para generar el nombre del pdf y arrancar el pdf
		private void GenerarNombrePdf(string informe)
		{
			// The timestamp has one-second resolution, so two reports of the same kind started
			// within the same second get the same file name in the temporary folder.
			nameFilePdf = informe + System.DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
			file_pdf = Utilidades.GetPathTmp() + nameFilePdf;
			_logger.Info("Ya genero el nombre y antes de generar documento pdf " + file_pdf);
			// This needs pdf_documento to exist already, so GenerarPdf must create it before
			// calling here.
			pdf_documento.CrearPdfHorizontal(file_pdf);
			_logger.Info("Documento pdf creado en pdf_documento");
		}


		//Funciòn auxiliar para generar el nombre del excel e inicializar el excel
		private void GenerarNombreExcel(string informe)
		{
			nameFileXls = informe + System.DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx";
			file_xls = Utilidades.GetPathTmp() + nameFileXls;
			_logger.Info("Ya genero el nombre y antes de generar documento xls " + file_xls);
			xls_document = new UtilidadesExcel();
			xls_document.SetNameFileXls(file_xls);
			_logger.Info("inicializado documento excel");
		}




		/// <summary>
		/// Steps run in a fixed order: name the file and add the sheet, query, fill the cells, then
		/// save. The return value is only the file name; the folder comes from
		/// Utilidades.GetPathTmp.
		/// </summary>
		public string GenerarXls(string agrupadoPor)
		{
			_logger.Debug("GenerarXls Superficie Comunidad");
			GenerarNombreExcel("SuperficieComunidad");
			// The sheet is added before any AddCellData call, because the cells are written into
			// it.
			xls_document.AddSheet("SuperficieComunidad");

			//seteamos el tipo de informe y recuperamos los datos
			_logger.Debug("Recuperar Datos");
			recuperarDatosListado(agrupadoPor);

			//llamamos a rellenar el xls pasandole el tipo de agrupacion
			_logger.Debug("Rellenar Xls");
			RellenarXls(agrupadoPor);

			//cerrar xls
			_logger.Debug("Cerrar Xls");
			xls_document.SaveExcelFile();

			_logger.Debug("Devolver nombre de fichero");
			return nameFileXls;
		}

		/// <summary>
		/// The Pdf object is created fresh on each call, because GenerarNombrePdf and every later
		/// step write into it.
		/// </summary>
		public string GenerarPdf (string agrupadoPor)
		{
			pdf_documento = new Pdf();
			_logger.Debug("GenerarPdf Superficie Comunidad");
			GenerarNombrePdf("SuperficieComunidad");

			//generamos la cabecera pdf para generar el pdf de SuperficieComunidad
			_logger.Debug("Cabecera");
			CabeceraInforme oCab = new CabeceraInforme();
			oCab.GenerateCabecera (CabTitulo, nombreComunidad, cultura);
			oCab.setCabeceraTabla();
			// The header and footer are attached before AbrirPdf, so they are in place when the
			// document opens.
			pdf_documento.SetHeaderFooter(oCab);

			//abrir pdf
			_logger.Debug("Abrir pdf");
			pdf_documento.AbrirPdf();

			//seteamos el tipo de informe y recuperamos los datos
			_logger.Debug("Recuperar Datos");
			recuperarDatosListado(agrupadoPor);

			//rellenamos la tabla dinamica con los datos 
			_logger.Debug("Rellenar Pdf");
			RellenarPdf(agrupadoPor);

			//cerramos el documento
			_logger.Debug("Cerrar Pdf");
			pdf_documento.CerrarPdf();


			_logger.Debug("Devolver nombre de fichero");
			return nameFilePdf;
		}

		//funcion que se encarga de hacer el cálculo para rellenar el XLS
		private void RellenarXls (string agrupadoPor)
		{//=====================================CABECERA EXCEL=========================================
			//vamos con el bucle dinamico de la tabla, lo primero crear la lista que contiene solo las cabeceras
			int Fila = 1;
			// agrupadoPor is compared case-sensitively with Equals. A value outside the seven
			// known keys gets no label column, only columns 2 to 5.
			if (agrupadoPor.Equals("municipio"))
			{
				xls_document.AddCellData(0, Fila, CabNombreMunicipio, true);
			}
			if (agrupadoPor.Equals("paraje"))
			{
				xls_document.AddCellData(0, Fila, CabNombreMunicipio, true);
				xls_document.AddCellData(1, Fila, CabParaje, true);
			}
			if (agrupadoPor.Equals("poligono"))
			{
				xls_document.AddCellData(0, Fila, CabNombreMunicipio, true);
				xls_document.AddCellData(1, Fila, CabPoligono, true);
			}
			if (agrupadoPor.Equals("comunidad"))
			{
				xls_document.AddCellData(0, Fila, CabNombreMunicipio, true);
				xls_document.AddCellData(1, Fila, "Comunidad", true);
			}
			if (agrupadoPor.Equals("sector"))
			{
				xls_document.AddCellData(0, Fila, CabSector, true);
			}
			if (agrupadoPor.Equals("unidad"))
			{
				xls_document.AddCellData(0, Fila, CabUnidad, true);
			}
			if (agrupadoPor.Equals("linea"))
			{
				xls_document.AddCellData(0, Fila, CabLinea, true);
			}
			// Columns 2 to 5 are fixed whatever the grouping, so the label columns can use only 0
			// and 1.
			xls_document.AddCellData(2, Fila, CabNumParcelas, true);
			xls_document.AddCellData(3, Fila, CabSupCatastral, true);
			xls_document.AddCellData(4, Fila, CabSupRiego, true);
			xls_document.AddCellData(5, Fila, CabSupPrecario, true);
			Fila++;

			//=============================DATOS EXCEL=========================
			Hashtable rsRegistro;
			for (int i=0;i<rsQuery.Count;i++)
			{
				rsRegistro =(Hashtable)rsQuery[i];
				double sup_catastral = 0;
				double sup_riego = 0;
				double sup_precario = 0;
				// The unidad and linea queries select area sums from the uso_agricola and
				// uso_precario joins and have no catastral sum, so catastral stays 0 here.
				if (agrupadoPor.Equals("unidad") || agrupadoPor.Equals("linea"))
				{
					// These sums come from left joins and can be empty. An empty string is taken
					// as 0 rather than passed to Double.Parse, which would throw.
					sup_riego = (rsRegistro["sum_uso_agricola_superficie"].ToString().Length > 0) ?
						Double.Parse(rsRegistro["sum_uso_agricola_superficie"].ToString()) : 0;
					sup_precario = (rsRegistro["sum_uso_precario_superficie"].ToString().Length > 0) ?
						Double.Parse(rsRegistro["sum_uso_precario_superficie"].ToString()) : 0;
				}
				else
				{
					// Unlike the other sums, the catastral sum has no empty check. An empty value
					// throws a FormatException and stops the report.
					sup_catastral = Double.Parse(rsRegistro["sum_sup_catastral"].ToString());
					sup_riego = (rsRegistro["sum_sup_riego"].ToString().Length > 0) ?
						Double.Parse(rsRegistro["sum_sup_riego"].ToString()) : 0;
					sup_precario = (rsRegistro["sum_sup_precario"].ToString().Length > 0) ?
						Double.Parse(rsRegistro["sum_sup_precario"].ToString()) : 0;
				}
				// Every grouping selects count(parcela.id), so this column is always expected to
				// be present and numeric.
				int count_parcela_id = Int32.Parse(rsRegistro["count_parcela_id"].ToString());

				//variables auxiliares
				string nameMunicipio = "";
				string nameParaje = "";
				string namePoligono = "";
				string nameSector = "";
				string nameUnidad = "";
				string nameLinea = "";
				if (agrupadoPor.Equals("municipio"))
				{
					nameMunicipio = rsRegistro["municipio"].ToString();
					xls_document.AddCellData(0, Fila, nameMunicipio, false);
				}
				if (agrupadoPor.Equals("paraje"))
				{
					nameParaje = rsRegistro["paraje"].ToString();
					nameMunicipio = rsRegistro["municipio"].ToString();
					xls_document.AddCellData(0, Fila, nameMunicipio, false);
					xls_document.AddCellData(1, Fila, nameParaje, false);
				}
				if (agrupadoPor.Equals("poligono"))
				{
					namePoligono = rsRegistro["poligono"].ToString();
					nameMunicipio = rsRegistro["municipio"].ToString();
					xls_document.AddCellData(0, Fila, nameMunicipio, false);
					xls_document.AddCellData(1, Fila, namePoligono, false);
				}
				if (agrupadoPor.Equals("comunidad"))
				{
					//aki entraremos en caso de agrupar por todos
					xls_document.AddCellData(0, Fila, nameMunicipio, false);
					xls_document.AddCellData(1, Fila, " ", false);
				}
				if (agrupadoPor.Equals("sector"))
				{
					nameSector = rsRegistro["sector"].ToString();
					xls_document.AddCellData(0, Fila, nameSector, false);
				}
				if (agrupadoPor.Equals("unidad"))
				{
					nameUnidad = rsRegistro["unidad"].ToString();
					xls_document.AddCellData(0, Fila, nameUnidad, false);
				}
				if (agrupadoPor.Equals("linea"))
				{
					nameLinea = rsRegistro["linea"].ToString();
					xls_document.AddCellData(0, Fila, nameLinea, false);
				}
				// The "#,0" and "#,0.0000" strings are passed as cell number formats. The values
				// stay numeric in the sheet.
				xls_document.AddCellData(2, Fila, count_parcela_id, false, "#,0");
				// For unidad and linea, column 3 is left empty in Excel; the PDF writes "--"
				// instead.
				if(!agrupadoPor.Equals("unidad") && !agrupadoPor.Equals("linea"))
				{
					xls_document.AddCellData(3, Fila, sup_catastral, false, "#,0.0000");
				}

				xls_document.AddCellData(4, Fila, sup_riego, false, "#,0.0000");
				xls_document.AddCellData(5, Fila, sup_precario, false, "#,0.0000");
				Fila++;
			}
		}


		//funcion que se encarga de hacer el cálculo para rellenar el PDF
		private void RellenarPdf (string agrupadoPor)
		{//=============================CABECERA PDF=========================
			//el modo de representar un informe dinámico en PDF es crear la tabla y ponerle la cabecera
			//genericamente, en este caso siempre son las mismas columnas. Luego, iremos generando una a una las filas
			//que conforman el resto de la tabla.
			int tabla = 0;
			double TotSupCatastral = 0;
			double TotSupRiego = 0;
			double TotSupPrecario = 0;
			int TotNumParcelas = 0;
			_logger.Debug("Creo Tabla RellenarPdf");
			// The column count is fixed at 6 for every grouping. Each header and data row must add
			// exactly six cells: two label cells, then count, catastral, irrigated and
			// provisional-use area.
			tabla = pdf_documento.CrearTabla (6); //siempre hay 6 columnas 
			// The relative widths add up to 100. The first two columns hold the labels; the last
			// four hold numbers.
			float[] anchoCols = new float[]{32,20,12,12,12,12};
			pdf_documento.setAnchoDeColumnasTabla (tabla, anchoCols);

			//vamos con el bucle dinamico de la tabla, lo primero crear la lista que contiene solo las cabeceras
			Hashtable datosParcela;
			ArrayList celdas = new ArrayList();
			ArrayList alignCol = new ArrayList();
			alignCol.Add ("izquierda");
			alignCol.Add ("izquierda");
			alignCol.Add ("derecha");
			alignCol.Add ("derecha");
			alignCol.Add ("derecha");
			alignCol.Add ("derecha");
			_logger.Debug("Alineacion Tabla RellenarPdf");
			pdf_documento.SetAlignTabla (tabla, alignCol);

			// Colour and font size are set on the document before the cells are created, so they
			// apply to the cells made after this point.
			pdf_documento.SetColorCelda ("blanco");
			pdf_documento.SetTamanyoFuenteMedia();
			ArrayList celdascab = new ArrayList();
			_logger.Debug("Celdas cabecera RellenarPdf");
			if (agrupadoPor.Equals ("comunidad"))
			{
				celdascab.Add (pdf_documento.CrearDatosCelda (CabNombreMunicipio, ""));
				celdascab.Add (pdf_documento.CrearDatosCelda ("Comunidad", ""));
			} 
			if (agrupadoPor.Equals ("municipio"))
			{
				celdascab.Add (pdf_documento.CrearDatosCelda (CabNombreMunicipio, ""));
				// A single-label grouping still adds a blank second cell, to keep the six-cell row
				// shape.
				celdascab.Add (pdf_documento.CrearDatosCelda (" ", ""));
			} 
			if (agrupadoPor.Equals ("paraje"))
			{
				celdascab.Add (pdf_documento.CrearDatosCelda (CabNombreMunicipio, ""));
				celdascab.Add (pdf_documento.CrearDatosCelda (CabParaje, ""));
			} 
			if (agrupadoPor.Equals ("poligono"))
			{
				celdascab.Add (pdf_documento.CrearDatosCelda (CabNombreMunicipio, ""));
				celdascab.Add (pdf_documento.CrearDatosCelda (CabPoligono, ""));
			} 
			if (agrupadoPor.Equals ("sector"))
			{
				celdascab.Add (pdf_documento.CrearDatosCelda (CabSector, ""));
				celdascab.Add (pdf_documento.CrearDatosCelda (" ", ""));
			}
			if (agrupadoPor.Equals ("unidad"))
			{
				celdascab.Add (pdf_documento.CrearDatosCelda (CabUnidad, ""));
				celdascab.Add (pdf_documento.CrearDatosCelda (" ", ""));
			}
			if (agrupadoPor.Equals ("linea"))
			{
				celdascab.Add (pdf_documento.CrearDatosCelda (CabLinea, ""));
				celdascab.Add (pdf_documento.CrearDatosCelda (" ", ""));
			}
			celdascab.Add (pdf_documento.CrearDatosCelda (CabNumParcelas, ""));
			celdascab.Add (pdf_documento.CrearDatosCelda (CabSupCatastral, ""));
			celdascab.Add (pdf_documento.CrearDatosCelda (CabSupRiego, ""));
			celdascab.Add (pdf_documento.CrearDatosCelda (CabSupPrecario, ""));
			_logger.Debug("Creo celdas cabecera RellenarPdf");
			pdf_documento.CrearCeldasBordesAbajo (tabla, celdascab);

			_logger.Debug("Antes bucle valores RellenarPdf");
			for (int i=0;i<rsQuery.Count;i++)
			{
				datosParcela =(Hashtable)rsQuery[i];
				_logger.Debug("Recuperada fila " + i.ToString() +  " RellenarPdf");
				double sup_catastral = 0;
				double sup_riego = 0;
				double sup_precario = 0;
				// The parsing mirrors RellenarXls: empty sums become 0, and an empty catastral sum
				// throws.
				if (agrupadoPor.Equals("unidad") || agrupadoPor.Equals("linea"))
				{
					sup_riego = (datosParcela["sum_uso_agricola_superficie"].ToString().Length > 0) ?
					Double.Parse (datosParcela["sum_uso_agricola_superficie"].ToString()) : 0;
					sup_precario = (datosParcela["sum_uso_precario_superficie"].ToString().Length > 0) ?
					Double.Parse (datosParcela["sum_uso_precario_superficie"].ToString()) : 0;
				}
				else
				{
					sup_catastral = Double.Parse (datosParcela["sum_sup_catastral"].ToString());
					sup_riego = (datosParcela["sum_sup_riego"].ToString().Length > 0) ?
						Double.Parse (datosParcela["sum_sup_riego"].ToString()) : 0;
					sup_precario = (datosParcela["sum_sup_precario"].ToString().Length > 0) ?
						Double.Parse (datosParcela["sum_sup_precario"].ToString()) : 0;
				}
				int count_parcela_id = Int32.Parse (datosParcela["count_parcela_id"].ToString());
				// The totals are added up while the rows are written, because the totals table is
				// built only after the data table is closed. For unidad and linea, catastral adds
				// only zeros and is shown as "--".
				TotSupCatastral = TotSupCatastral + sup_catastral;
				TotSupRiego = TotSupRiego + sup_riego;
				TotSupPrecario = TotSupPrecario + sup_precario;
				TotNumParcelas = TotNumParcelas + count_parcela_id;

				// The font size is set again for each row before that row's cells are created.
				pdf_documento.SetTamanyoFuenteMedia();
				_logger.Debug("Antes celdas datos RellenarPdf");
				celdas = new ArrayList();
				if (agrupadoPor.Equals ("comunidad"))
				{
					celdas.Add (pdf_documento.CrearDatosCelda (datosParcela["municipio"].ToString (), ""));
					celdas.Add (pdf_documento.CrearDatosCelda ("Comunidad", ""));
				} 
				if (agrupadoPor.Equals ("municipio"))
				{
					celdas.Add (pdf_documento.CrearDatosCelda (datosParcela["municipio"].ToString (), ""));
					celdas.Add (pdf_documento.CrearDatosCelda (" ", ""));
				} 
				if (agrupadoPor.Equals ("paraje"))
				{
					celdas.Add (pdf_documento.CrearDatosCelda (datosParcela["municipio"].ToString (), ""));
					celdas.Add (pdf_documento.CrearDatosCelda (datosParcela["paraje"].ToString (), ""));
				} 
				if (agrupadoPor.Equals ("poligono"))
				{
					celdas.Add (pdf_documento.CrearDatosCelda (datosParcela["municipio"].ToString (), ""));
					celdas.Add (pdf_documento.CrearDatosCelda (datosParcela["poligono"].ToString (), ""));
				} 
				if (agrupadoPor.Equals ("sector"))
				{
					celdas.Add (pdf_documento.CrearDatosCelda (datosParcela["sector"].ToString (), ""));
					celdas.Add (pdf_documento.CrearDatosCelda (" ", ""));
				}
				if (agrupadoPor.Equals ("unidad"))
				{
					celdas.Add (pdf_documento.CrearDatosCelda (datosParcela["unidad"].ToString (), ""));
					celdas.Add (pdf_documento.CrearDatosCelda (" ", ""));
				}
				if (agrupadoPor.Equals ("linea"))
				{
					celdas.Add (pdf_documento.CrearDatosCelda (datosParcela["linea"].ToString (), ""));
					celdas.Add (pdf_documento.CrearDatosCelda (" ", ""));
				}
				// The count is formatted with the es-ES culture: 12345 becomes "12.345", and an
				// area of 1234.5 becomes "1.234,5000".
				celdas.Add (pdf_documento.CrearDatosCelda (count_parcela_id.ToString("#,0",cultura)));
				if(!agrupadoPor.Equals("unidad") && !agrupadoPor.Equals("linea"))
				{
					celdas.Add (pdf_documento.CrearDatosCelda (sup_catastral.ToString("#,0.0000", cultura)));
				}
				else
				{
					celdas.Add (pdf_documento.CrearDatosCelda ("--"));
				}
				celdas.Add (pdf_documento.CrearDatosCelda (sup_riego.ToString("#,0.0000", cultura)));
				celdas.Add (pdf_documento.CrearDatosCelda (sup_precario.ToString("#,0.0000", cultura)));
				_logger.Debug("Crear celda Datos sin Borde RellenarPdf");
				pdf_documento.CrearCeldasSinBorde (tabla, celdas);
			}
			//cerramos la tabla para poderla insertar en el pdf
			_logger.Debug("Cerrando Tabla RellenarPdf");
			// The data table is closed and written before the totals table is created. Each table
			// is addressed by the integer handle CrearTabla returns.
			pdf_documento.CerrarTabla (tabla, 1);

			//vamos con los totales
			int tabla2 = 0;
			tabla2 = pdf_documento.CrearTabla (6); //siempre hay 6 columnas 
			// The totals table reuses the same widths so its columns line up with the data table.
			pdf_documento.setAnchoDeColumnasTabla (tabla2, anchoCols);
			celdas = new ArrayList();
			// A row of six blank cells acts as a spacer between the data and the totals.
			celdas.Add (pdf_documento.CrearDatosCelda (" "));
			celdas.Add (pdf_documento.CrearDatosCelda (" "));
			celdas.Add (pdf_documento.CrearDatosCelda (" "));
			celdas.Add (pdf_documento.CrearDatosCelda (" "));
			celdas.Add (pdf_documento.CrearDatosCelda (" "));
			celdas.Add (pdf_documento.CrearDatosCelda (" "));

			pdf_documento.CrearCeldasSinBorde (tabla2, celdas);
			//aplicamos la alineacion de las filas anterior
			pdf_documento.SetAlignTabla (tabla2, alignCol);

			celdas = new ArrayList();
			celdas.Add (pdf_documento.CrearDatosCelda ("Totales ", ""));
			celdas.Add (pdf_documento.CrearDatosCelda (" "));
			// Unlike the row counts, the total count uses no group separator, because ToString
			// here gets no format or culture.
			celdas.Add (pdf_documento.CrearDatosCelda (TotNumParcelas.ToString()));
			if(!agrupadoPor.Equals("unidad") && !agrupadoPor.Equals("linea"))
			{
				celdas.Add (pdf_documento.CrearDatosCelda (TotSupCatastral.ToString("#,0.0000", cultura)));
			}
			else
			{
				celdas.Add (pdf_documento.CrearDatosCelda ("--"));
			}
			celdas.Add (pdf_documento.CrearDatosCelda (TotSupRiego.ToString("#,0.0000", cultura)));
			celdas.Add (pdf_documento.CrearDatosCelda (TotSupPrecario.ToString("#,0.0000", cultura)));

			pdf_documento.CrearCeldasSinBorde (tabla2, celdas);
			//cerramos la tabla de totales
			pdf_documento.CerrarTabla (tabla2);
		}


		//funcion para recuperar los datos que queremos mostrar en el informe de SuperficieComunidad
		private void recuperarDatosListado(string agrupadoPor)
		{
			//seteamos los datos para mostrar los datos que queremos mostrar
			string campos_select = "count(parcela.id), sum(sup_catastral), sum(sup_riego), sum(sup_precario)" ;
			// Every grouping starts from parcela joined to municipio; the other groupings extend
			// or replace these parts.
			string campos_from = "parcela inner join municipio on parcela.id_municipio = municipio.id";
			string campos_order = "municipio.nombre";
			string campos_group = "municipio.nombre";

			// The order and group clauses are stored on the database object and used later by
			// EjecutaSelect. They must be set before the call at the end of this method.
			if (agrupadoPor.Equals ("paraje")) {
				// Every selected non-aggregate column also appears in the group clause, which is
				// what allows it to sit next to the sums.
				campos_select = campos_select + ", parcela.id_paraje, paraje.nombre as paraje, municipio.nombre as municipio";
				campos_from = campos_from + " inner join paraje on parcela.id_paraje = paraje.id";
				campos_order = campos_order + ",paraje.nombre";
				campos_group = campos_group + ",parcela.id_paraje, paraje.nombre";
				database.SetOrderBy (campos_order);
				database.SetGroupBy (campos_group);
			} 
			// The municipio grouping keeps the base order and group on municipio.nombre and only
			// aliases the name column.
			if (agrupadoPor.Equals ("municipio")) {
				campos_select = campos_select + ", municipio.nombre as municipio";
				database.SetOrderBy (campos_order); //que lo guarde en el atributo para que lo pueda usar el ejecuta select
				database.SetGroupBy (campos_group); //que lo guarde en el atributo para que lo pueda usar el ejecuta select
			} 
			if (agrupadoPor.Equals ("poligono")) {
				campos_select = campos_select + ", parcela.poligono, municipio.nombre as municipio";
				campos_order = campos_order + ",parcela.poligono";
				campos_group = campos_group + ",parcela.poligono";
				database.SetOrderBy (campos_order); //que lo guarde en el atributo para que lo pueda usar el ejecuta select
				database.SetGroupBy (campos_group); //que lo guarde en el atributo para que lo pueda usar el ejecuta select
			} 
			// The comunidad grouping selects only the aliased municipality name and groups by
			// municipio.nombre, so it returns one row per municipality.
			if (agrupadoPor.Equals ("comunidad")) {
				campos_select = campos_select + ", municipio.nombre as municipio";
				database.SetOrderBy (campos_order); //que lo guarde en el atributo para que lo pueda usar el ejecuta select
				database.SetGroupBy (campos_group); //que lo guarde en el atributo para que lo pueda usar el ejecuta select
			}
			if (agrupadoPor.Equals ("sector")) {
				campos_select = campos_select + ", parcela.id_sector, sector.nombre as sector";
				campos_from = campos_from + " inner join sector on parcela.id_sector = sector.id";
				// Here the order and group are replaced rather than extended, so the municipality
				// no longer splits the rows.
				campos_order = "sector.nombre"; //sobreescribo la variable anterior
				campos_group = "parcela.id_sector,sector.nombre";
				database.SetOrderBy (campos_order); //que lo guarde en el atributo para que lo pueda usar el ejecuta select
				database.SetGroupBy (campos_group); //que lo guarde en el atributo para que lo pueda usar el ejecuta select
			}
			if (agrupadoPor.Equals ("unidad")) {
				// The select list is replaced, so the catastral, irrigated and provisional sums of
				// the other groupings are not available for this grouping.
				campos_select = "count(parcela.id), sum(uso_agricola.superficie), sum(uso_precario.superficie)" ;
				campos_select = campos_select + ", unidad_gestion.nombre as unidad, unidad_gestion.id as idunidad ";
				// Only uses present in uso_activo are counted. A parcel with several active uses
				// is counted once per use, so count(parcela.id) counts joined rows, not distinct
				// parcels.
				campos_from = campos_from + " inner join (uso inner join uso_activo on uso.id = uso_activo.id_uso left join uso_agricola on uso.id = uso_agricola.id_uso left join uso_precario on";
				campos_from = campos_from + " uso.id = uso_precario.id_uso inner join (rel_hidrante_parcela inner join (punto_hidrante inner join (secundario_toma inner join (secundario_linea inner join (linea_hidraulica";
				campos_from = campos_from + " inner join unidad_gestion ON linea_hidraulica.id_unidad_gestion = unidad_gestion.id ) ON secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) ON";
				campos_from = campos_from + " secundario_toma.id_secundario_linea = secundario_linea.id ) ON punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea) ON";
				campos_from = campos_from + " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id) ON uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) ON parcela.id = uso.id_parcela";
				campos_order = "unidad_gestion.nombre"; //sobreescribo la variable anterior
				// The id is grouped together with the name, so two units with the same name stay
				// as separate rows.
				campos_group = "unidad_gestion.id, unidad_gestion.nombre";
				database.SetOrderBy (campos_order); //que lo guarde en el atributo para que lo pueda usar el ejecuta select
				database.SetGroupBy (campos_group); //que lo guarde en el atributo para que lo pueda usar el ejecuta select
			}
			if (agrupadoPor.Equals ("linea")) {
				// This is the same join chain as for unidad, grouped by hydraulic line instead of
				// by management unit.
				campos_select = "count(parcela.id), sum(uso_agricola.superficie), sum(uso_precario.superficie)" ;
				campos_select = campos_select + ", linea_hidraulica.nombre as linea, linea_hidraulica.id as idlinea ";
				campos_from = campos_from + " inner join (uso inner join uso_activo on uso.id = uso_activo.id_uso left join uso_agricola on uso.id = uso_agricola.id_uso left join uso_precario on";
				campos_from = campos_from + " uso.id = uso_precario.id_uso inner join (rel_hidrante_parcela inner join (punto_hidrante inner join (secundario_toma inner join (secundario_linea inner join (linea_hidraulica";
				campos_from = campos_from + " inner join unidad_gestion ON linea_hidraulica.id_unidad_gestion = unidad_gestion.id ) ON secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) ON";
				campos_from = campos_from + " secundario_toma.id_secundario_linea = secundario_linea.id ) ON punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea) ON";
				campos_from = campos_from + " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id) ON uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) ON parcela.id = uso.id_parcela";
				campos_order = "linea_hidraulica.nombre"; //sobreescribo la variable anterior
				campos_group = "linea_hidraulica.id, linea_hidraulica.nombre";
				database.SetOrderBy (campos_order); //que lo guarde en el atributo para que lo pueda usar el ejecuta select
				database.SetGroupBy (campos_group); //que lo guarde en el atributo para que lo pueda usar el ejecuta select
			}
			database.SetSelect (campos_select);
			database.SetFrom (campos_from, "", "");
			// The result is kept in rsQuery for the fill methods. Each element is read back as a
			// Hashtable keyed by column name.
			rsQuery = database.EjecutaSelect ();

		}
	}
}
