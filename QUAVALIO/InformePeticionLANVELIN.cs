/*
 * Builds a PDF report, for one revision date, of the water quantity requested per intake and a
 * grand total. It has two entry points. GenerarPdfConLinea has six columns and fills its rows from
 * three SQL aggregations grouped by hydraulic line. GenerarPdf has five columns and fills its rows
 * from CadorManager requests. Both follow the same order: create the named file, load the header
 * labels, build and register the page header, open the document, fill the data table, add a totals
 * table, close, and return the file name. DiaVolumenHeaderFooter adds the stored header table to
 * the document at the start of every page.
 */
using System;
using System.Collections;

using iTextSharp.text.pdf;
using log4net;



namespace QUAVALIO {
	/*
     * Clase para generar el informe
	 */
	public class InformePeticionLANVELIN : CapaNegocioBase {
		
    	/// <summary>
    	/// Community name, stored with a leading space; GenerarCabecera passes it together with the
    	/// community label.
    	/// </summary>
    	String nombreComunidad 						= "";
    	String nombreInforme 						= "";

    	/// <summary>
    	/// Language code used in every label lookup in InformePeticionLANVELIN.xml; the constructor
    	/// sets it to "es".
    	/// </summary>
    	String idioma;
		ArrayList cabeceraInforme;
		ArrayList cabecerasDatos;
		
		/// <summary>
		/// The es-ES culture formats every date in the report with "d" and every quantity with
		/// "#,0".
		/// </summary>
		IFormatProvider 			cultura;

		/// <summary>
		/// Full path the PDF is written to; filename_pdf holds only the file name, which the public
		/// methods return.
		/// </summary>
		private string 				file_pdf;
		private String 				filename_pdf 								= "";
		private string 				TextoNota;

		/// <summary>
		/// A single Pdf wrapper, created in the constructor and reused by each generation call; the
		/// table ids returned by CrearTabla refer to this object.
		/// </summary>
		Pdf 						pdf_documento;
				
		//Constructor de la clase
		//Aquí estará la cultura, el idioma y el nombre de la comunidad
		public InformePeticionLANVELIN() {
			// el formato español para numeros
			cultura = new System.Globalization.CultureInfo("es-ES", true);
			idioma = "es";
			
			nombreInforme = "InformePeticionLANVELIN";	
			pdf_documento = new Pdf();	
			
			Comunidad comunidad = new Comunidad();
			comunidad.LoadComunidad();
			nombreComunidad = " " + comunidad.GetNombre();			
		}
		
		//Cabecera del informe
		private void SetCabeceraInforme(bool conLinea) {
			
    		String nombreXML = "InformePeticionLANVELIN.xml";
    	
			cabeceraInforme = new ArrayList();
			cabecerasDatos = new ArrayList();
			
			cabeceraInforme.Add(Utilidades.GetCadenaXml(nombreXML, idioma, "CabTitulo"));
			cabeceraInforme.Add(Utilidades.GetCadenaXml(nombreXML, idioma, "CabComunidad"));
			
			cabecerasDatos.Add(Utilidades.GetCadenaXml(nombreXML, idioma, "CabFechaPeticion"));
			
			cabecerasDatos.Add(Utilidades.GetCadenaXml(nombreXML, idioma, "CabToma"));
			cabecerasDatos.Add(Utilidades.GetCadenaXml(nombreXML, idioma, "CabDenominacion"));
			if(conLinea) 
				cabecerasDatos.Add(Utilidades.GetCadenaXml(nombreXML, idioma, "CabLinea"));
			cabecerasDatos.Add(Utilidades.GetCadenaXml(nombreXML, idioma, "CabTipoUso"));
			cabecerasDatos.Add(Utilidades.GetCadenaXml(nombreXML, idioma, "CabCantidad"));
			TextoNota 	= Utilidades.GetCadenaXml(nombreXML, idioma, "TextoNota");
		}
		
		// se genera un nombre con la fecha y hora
		private void GenerarNombrePdf(string informe) {
			// The name is the report name followed by a day-month-year_hour-minute-second
			// timestamp and ".pdf". Calls made within the same second produce the same name.
			this.filename_pdf=informe + System.DateTime.Now.ToString("ddMMyyyy_HHmmss")+".pdf";
			file_pdf = Utilidades.GetPathTmp() + this.filename_pdf;
			_logger.Info("Ya genero el nombre y antes de generar documento pdf "+file_pdf);
			
			// The file is created here, before any header, footer or table is set up.
			pdf_documento.CrearPdf(file_pdf);
			_logger.Info("Documento pdf creado en pdf_documento");
		}
		
		//Genero la cabecera del informe
		private void GenerarCabecera() {
			// CABECERA DE TODO EL INFORME
			_logger.Info("Cabecera de todo el listado");
			// Two-column banner table, with the report title aligned left and the community label
			// and name aligned right.
			int id_tabla = pdf_documento.CrearTabla(2);
			ArrayList alignTabla = new ArrayList();
			_logger.Info("Asignar alineacion");
			alignTabla.Add("izquierda");
			alignTabla.Add("derecha");
			pdf_documento.SetAlignTabla(id_tabla, alignTabla);
			ArrayList celdaTabla = new ArrayList();
			string texto="";
			_logger.Info("Celda de la izquierda");
			texto =  cabeceraInforme[0].ToString();
			celdaTabla.Add(pdf_documento.CrearDatosCelda(texto));
			_logger.Info("Celda derecha");
			texto =  cabeceraInforme[1].ToString();
			celdaTabla.Add(pdf_documento.CrearDatosCelda(texto, nombreComunidad));
			// The cell colour is set before CrearCeldasSinBorde builds the cells.
			pdf_documento.SetColorCelda("blanco");
			
			pdf_documento.CrearCeldasSinBorde(id_tabla, celdaTabla);
			
			// The finished banner table is taken from the wrapper and given to the page event, so
			// it repeats on every page instead of appearing once in the body.
			PdfPTable tabla = pdf_documento.GetTabla(id_tabla);
			id_tabla = pdf_documento.CrearTabla(1);
			
			_logger.Info("Clase para cabecera del documento");
			DiaVolumenHeaderFooter cabezera=new DiaVolumenHeaderFooter();
			
			cabezera.setCabeceraTabla(tabla);
			_logger.Info("Asigno la cabecera al documento");
			// The header handler must be registered before AbrirPdf, so both public methods call
			// GenerarCabecera first.
			pdf_documento.SetHeaderFooter(cabezera);
		}
		
		/// <summary>
		/// Produces the six-column report for the date string fechaRevision. DateTime.Parse throws
		/// on a string it cannot parse. Returns only the file name; the file itself is in
		/// Utilidades.GetPathTmp().
		/// </summary>
		public string GenerarPdfConLinea(string fechaRevision) {
			// Genero el nombre
			GenerarNombrePdf(nombreInforme);
			// asigno la cabecera
			SetCabeceraInforme(true);
			// la genero
			GenerarCabecera();
			
			//Ahora asigno al PIE el texto de la nota que aparece
			ArrayList lista;
			// Unlike GenerarPdf, this report also registers a page footer carrying the TextoNota
			// label.
			PiePaginaInforme piePagina = new PiePaginaInforme();
			piePagina.setFooter(TextoNota);
			pdf_documento.SetHeaderFooter(piePagina);
			pdf_documento.AbrirPdf();

			// Rellenar informe con datos BBDD
			int id_tabla_cabPetiLinea = pdf_documento.CrearTabla(6);

			// Relative widths for the six columns, summing to 100; they must stay in step with the
			// column count passed to CrearTabla.
			float[] anchoColPetiLinea = {15, 20, 25, 20, 10, 10};

			pdf_documento.setAnchoDeColumnasTabla(id_tabla_cabPetiLinea, anchoColPetiLinea);

			// The header row takes cabecerasDatos[0..5], so SetCabeceraInforme(true) must have run
			// first; with false, index 5 would not exist.
			ArrayList celdaLinea = new ArrayList();
			// Cabecera de la tabla
			celdaLinea.Add(pdf_documento.CrearDatosCelda(cabecerasDatos[0], ""));
			celdaLinea.Add(pdf_documento.CrearDatosCelda(cabecerasDatos[1], ""));
			celdaLinea.Add(pdf_documento.CrearDatosCelda(cabecerasDatos[2], ""));
			celdaLinea.Add(pdf_documento.CrearDatosCelda(cabecerasDatos[3], ""));
			celdaLinea.Add(pdf_documento.CrearDatosCelda(cabecerasDatos[4], ""));
			celdaLinea.Add(pdf_documento.CrearDatosCelda(cabecerasDatos[5], ""));
			
			// Adds the header row with a bottom border, separating it from the borderless data
			// rows.
			pdf_documento.UltimasCeldasBordeAbajo(id_tabla_cabPetiLinea, celdaLinea);
			Double total = 0;

			// RellenarFilasconLinea reads the sum under the key
			// sum_rel_concesion_uso_consumo_total, so this expression and that key must be kept in
			// step.
			String campos="sum(rel_concesion_uso.consumo_total), linea_hidraulica.id as id, linea_hidraulica.nombre as nombre, concesion.fecha_inicio_uso as fecha";
			String groupBy = "linea_hidraulica.id, linea_hidraulica.nombre, concesion.fecha_inicio_uso";
			String orderBy = "linea_hidraulica.nombre";
			String tablas = " uso_agricola, uso, rel_concesion_uso, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, concesion";
			// The joins chain use, hydrant-parcel, hydrant point, secondary intake, secondary line
			// and hydraulic line. Only concessions whose start date equals the revision date are
			// kept. The uso_agricola join limits this first query to agricultural uses.
			String where = " uso_agricola.id_uso = uso.id AND";
			where += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			where += " rel_concesion_uso.id_uso = uso.id AND";
			where += " rel_concesion_uso.id_concesion = concesion.id AND";
			where += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
			where += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			where += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			where += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND";
			where += " concesion.fecha_inicio_uso =" + Utilidades.DateTimeToDB(DateTime.Parse(fechaRevision));
			
			_logger.Info("antes de ejecutar el query de lineas de las concesiones");

			// Each query sets the select, from, where, group by and order by again before
			// EjecutaSelect, so the three queries share the one database object.
			database.SetSelect(campos);
			database.SetFrom(tablas,"","");
			database.SetWhere(where);
			database.SetGroupBy(groupBy);
			database.SetOrderBy(orderBy);
			lista = database.EjecutaSelect();
			
			_logger.Info("Antes de llamar a RellenarFilasConLinea");
		
			// The total adds up the per-row sums returned for each use type; this is the figure
			// shown in the totals table.
			total += RellenarFilasconLinea(lista, fechaRevision, id_tabla_cabPetiLinea, "Agrícola");
			
			// Vuelvo a rellenar pero en este caso cojo los usos que no son agricola
			tablas = " uso, rel_concesion_uso, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, concesion";
			where = "uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			where += " rel_concesion_uso.id_uso = uso.id AND";
			where += " rel_concesion_uso.id_concesion = concesion.id AND";
			where += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
			where += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			where += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			where += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND";
			where += " concesion.fecha_inicio_uso =" + Utilidades.DateTimeToDB(DateTime.Parse(fechaRevision));
			// para uso ganadero e industrial
			where += " AND (uso.tipo='Ganadero' OR uso.tipo='Industrial')";
			
			// This second query drops the uso_agricola join and filters on uso.tipo Ganadero or
			// Industrial; the rows of both types are labelled "Industrial" when added.
			database.SetSelect(campos);
			database.SetFrom(tablas,"","");
			database.SetWhere(where);
			database.SetGroupBy(groupBy);
			database.SetOrderBy(orderBy);
			lista = database.EjecutaSelect();
			
			_logger.Info("Antes de llamar a RellenarFilasConLinea Industrial");
		
			total += RellenarFilasconLinea(lista, fechaRevision, id_tabla_cabPetiLinea, "Industrial");		
			
			// Ahora con urbano
			campos="sum(rel_concesion_uso.consumo_total), linea_hidraulica.id as id, linea_hidraulica.nombre as nombre, concesion.fecha_inicio_uso as fecha";
			// Urban rows also carry the urban intake key and name, which RellenarFilasconLinea
			// shows in place of a Cador lookup.
			campos=campos+",uso_urbano.clave_toma_urbana as clave_toma_urbana, uso_urbano.nombre_toma_urbana as nombre_toma_urbana";
			
			tablas = " uso_urbano, uso, rel_concesion_uso, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, concesion";
			where = " uso_urbano.id_uso = uso.id AND";
			where += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
			where += " rel_concesion_uso.id_uso = uso.id AND";
			where += " rel_concesion_uso.id_concesion = concesion.id AND";
			where += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
			where += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			where += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
			where += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND";
			where += " concesion.fecha_inicio_uso =" + Utilidades.DateTimeToDB(DateTime.Parse(fechaRevision));
			// Adding the two urban intake columns to the grouping gives one row per line and urban
			// intake, not one row per line.
			groupBy = "linea_hidraulica.id, linea_hidraulica.nombre, concesion.fecha_inicio_uso,uso_urbano.clave_toma_urbana, uso_urbano.nombre_toma_urbana";
			
			database.SetSelect(campos);
			database.SetFrom(tablas,"","");
			database.SetWhere(where);
			database.SetGroupBy(groupBy);
			database.SetOrderBy(orderBy);
			lista = database.EjecutaSelect();
			
			_logger.Info("Antes de llamar a RellenarFilasConLinea Uso Urbano");
		
			total += RellenarFilasconLinea(lista, fechaRevision, id_tabla_cabPetiLinea, "Urbano");		
			
			_logger.Info("Vuelvo de RellenarFilasconLinea");
			// Closes the data table before the separate totals table is started.
			pdf_documento.CerrarTabla(id_tabla_cabPetiLinea,1);
			// Four-column totals row: two empty cells, then the label and the formatted total, so
			// the figure lines up to the right.
			int id_tabla_totalPedido = pdf_documento.CrearTabla(4);
			
			ArrayList celdaPedido = new ArrayList();
			for(int i=0;i<2;i++) {
				celdaPedido.Add(pdf_documento.CrearDatosCelda("",""));
			}
			celdaPedido.Add(pdf_documento.CrearDatosCelda("Cantidad Total pedida a la CHE"));

			// With es-ES and "#,0", 1234567.6 is shown as "1.234.568": rounded, with a dot as the
			// thousands separator.
			celdaPedido.Add(pdf_documento.CrearDatosCelda(total.ToString("#,0",cultura)));
			
			pdf_documento.CrearCeldasSinBorde(id_tabla_totalPedido, celdaPedido);
			
			pdf_documento.CerrarTabla(id_tabla_totalPedido);
			pdf_documento.CerrarPdf();
			
			return filename_pdf;		
		}
		
		/*
		 * Rellena la tabla con una fila por cada línea hidráulica consultada
		 * (toma, denominación, línea, tipo de uso y cantidad) y devuelve
		 * la suma de las cantidades.
		 */
		private double RellenarFilasconLinea(ArrayList rsQueryLineas, String fechaRevision, int id_tabla_cabPetiLinea, String tipoUso) {

			int i=0;
			Double total = 0;
			Hashtable infoFila;
			
			String cod_toma = "";
			String denominacion = "";
			_logger.Info("Entro en RellenarFilasConLinea "+rsQueryLineas.Count);
			// Each element is cast to a Hashtable keyed by column alias, so the query aliases id
			// and nombre must stay as they are.
			while(i<rsQueryLineas.Count) {
				infoFila = (Hashtable) rsQueryLineas[i];
				ArrayList celdaLinea = new ArrayList();
				// The tipoUso string decides where the intake code comes from: "Urbano" reads it
				// from the row, and any other value makes one CadorUtilidades lookup per row.
				if(tipoUso.Equals("Urbano") ) {
					cod_toma =infoFila["clave_toma_urbana"].ToString();
					denominacion = infoFila["nombre_toma_urbana"].ToString();
				} else {
					CadorUtilidades cadorUtil = new CadorUtilidades();
					_logger.Info("Antes de recuperar toma cador para linea "+infoFila["id"].ToString());
					// The line id is converted through its string form; a null id would throw
					// here.
					Cador cadorInfo = cadorUtil.GetTomaLinea(Convert.ToInt32(infoFila["id"].ToString()), tipoUso);
					_logger.Info("Ya he vuelto de toma Cador "+cadorInfo.GetToma() );
					cod_toma = cadorInfo.GetToma();
					denominacion= cadorInfo.GetDenominacion();
				}
				Double hm3 = Convert.ToDouble(infoFila["sum_rel_concesion_uso_consumo_total"].ToString());

				celdaLinea.Add(pdf_documento.CrearDatosCelda(DateTime.Parse(fechaRevision).ToString("d",cultura)));
				celdaLinea.Add(pdf_documento.CrearDatosCelda(cod_toma));
				celdaLinea.Add(pdf_documento.CrearDatosCelda(denominacion));
				// The fourth cell is the hydraulic line name, matching the CabLinea column that
				// SetCabeceraInforme(true) inserted at index 3.
				celdaLinea.Add(pdf_documento.CrearDatosCelda(infoFila["nombre"].ToString()));
				celdaLinea.Add(pdf_documento.CrearDatosCelda(tipoUso));				
				celdaLinea.Add(pdf_documento.CrearDatosCelda(hm3.ToString("#,0",cultura)));
				total += hm3;
				
				_logger.Info("rellenada la fila " + i);
				pdf_documento.CrearCeldasSinBorde(id_tabla_cabPetiLinea, celdaLinea);
				
				_logger.Info("Creadas las celdas de la fila");
				i++;
			}
			return total;
		}

		/// <summary>
		/// Produces the five-column report, with no line column and no footer note. Its rows come
		/// from request records instead of SQL aggregates.
		/// </summary>
		public string GenerarPdf(string fechaRevision) {
			// Genero el nombre
			GenerarNombrePdf(nombreInforme);
			// asigno la cabecera
			SetCabeceraInforme(false);
			// la genero
			GenerarCabecera();
			// Only the header handler is registered before opening here, so these pages get no
			// TextoNota footer.
			pdf_documento.AbrirPdf();

			// Rellenar informe con las peticiones de toma
			int id_tabla_cabPetiLinea = pdf_documento.CrearTabla(5);

			// Relative widths for the five columns, summing to 100.
			float[] anchoColPetiLinea = {15, 20, 30, 20, 15};

			pdf_documento.setAnchoDeColumnasTabla(id_tabla_cabPetiLinea, anchoColPetiLinea);

			ArrayList celdaLinea = new ArrayList();
			// Cabecera de la tabla
			celdaLinea.Add(pdf_documento.CrearDatosCelda(cabecerasDatos[0], ""));
			celdaLinea.Add(pdf_documento.CrearDatosCelda(cabecerasDatos[1], ""));
			celdaLinea.Add(pdf_documento.CrearDatosCelda(cabecerasDatos[2], ""));
			celdaLinea.Add(pdf_documento.CrearDatosCelda(cabecerasDatos[3], ""));
			celdaLinea.Add(pdf_documento.CrearDatosCelda(cabecerasDatos[4], ""));

			pdf_documento.UltimasCeldasBordeAbajo(id_tabla_cabPetiLinea, celdaLinea);
			
			Double total = 0;
			CadorManager cadorMgr 	= new CadorManager();
			// The use types are queried in the order agricultural, urban, industrial. A null
			// result skips that type, and if the agricultural list is null the total starts at 0.
			Cador[] vListaPeticionToma = cadorMgr.GetPeticionesToma(fechaRevision, "Agrícola");
			if(vListaPeticionToma!=null)
				total = RellenarFilas(vListaPeticionToma, fechaRevision, id_tabla_cabPetiLinea);

			vListaPeticionToma = cadorMgr.GetPeticionesToma(fechaRevision, "Urbano");
			if(vListaPeticionToma!=null)
				total += RellenarFilas(vListaPeticionToma, fechaRevision, id_tabla_cabPetiLinea);

			vListaPeticionToma = cadorMgr.GetPeticionesToma(fechaRevision, "Industrial");
			if(vListaPeticionToma!=null)
			total += RellenarFilas(vListaPeticionToma, fechaRevision, id_tabla_cabPetiLinea);

			pdf_documento.CerrarTabla(id_tabla_cabPetiLinea,1);
			int id_tabla_totalPedido = pdf_documento.CrearTabla(4);
			
			ArrayList celdaPedido = new ArrayList();
			for(int i=0;i<2;i++) {
				celdaPedido.Add(pdf_documento.CrearDatosCelda("",""));
			}
			celdaPedido.Add(pdf_documento.CrearDatosCelda("Cantidad Total pedida a la CHE"));

			celdaPedido.Add(pdf_documento.CrearDatosCelda(total.ToString("#,0",cultura)));
			
			pdf_documento.CrearCeldasSinBorde(id_tabla_totalPedido, celdaPedido);
			
			pdf_documento.CerrarTabla(id_tabla_totalPedido);
			pdf_documento.CerrarPdf();
			
			return filename_pdf;
		}
		
		/*
		 * Rellena la tabla con una fila por cada petición de toma
		 * (toma, denominación, tipo de uso y cantidad pedida) y devuelve
		 * la suma de las cantidades pedidas.
		 */
		private double RellenarFilas(Cador[] vLineaH, String fechaRevision, int id_tabla_cabPetiLinea) {

			int i=0;
			Double total = 0;
			
			// Adds one borderless row per request and returns the sum of the requested quantities;
			// an empty array adds no rows and returns 0.
			while(i<vLineaH.Length) {
				ArrayList celdaLinea = new ArrayList();

				celdaLinea.Add(pdf_documento.CrearDatosCelda(DateTime.Parse(fechaRevision).ToString("d",cultura)));
				celdaLinea.Add(pdf_documento.CrearDatosCelda(vLineaH[i].GetToma()));
				celdaLinea.Add(pdf_documento.CrearDatosCelda(vLineaH[i].GetDenominacion()));
				celdaLinea.Add(pdf_documento.CrearDatosCelda(vLineaH[i].GetTipoUso()));
				// The same quantity is both displayed with "#,0" and added unrounded to the total,
				// so the total can differ from the sum of the displayed values.
				celdaLinea.Add(pdf_documento.CrearDatosCelda(vLineaH[i].GetCantidadPedida().ToString("#,0",cultura)));
				total += vLineaH[i].GetCantidadPedida();
				
				pdf_documento.CrearCeldasSinBorde(id_tabla_cabPetiLinea, celdaLinea);
				
				i++;
			}
			return total;
		}

		// log4net
		private static readonly ILog _logger = LogManager.GetLogger("InformeConsumo");
	}
	
	//Cabecera del informe
	public class DiaVolumenHeaderFooter : PdfPageEventHelper {
		// log4net
		private static readonly ILog _logger = LogManager.GetLogger("PdfPageEventHelper");

        /// <summary>
        /// Tables stored for repetition. Each call to setCabeceraTabla adds another one, and all of
        /// them are printed on every page.
        /// </summary>
        ArrayList header = new ArrayList();

		public DiaVolumenHeaderFooter() : base(){
		}
		
		public void setCabeceraTabla(PdfPTable table) {
			_logger.Info("Asignada Tabla de cabecera tiene  Columnas");
			header.Add(table);
		}
		
		/// <summary>
		/// Called by iText at the start of each page; adding the stored tables here puts them at
		/// the top of every page before any body content.
		/// </summary>
		public override void OnStartPage(PdfWriter writer, iTextSharp.text.Document document) {
			_logger.Info("PdfPageEventHelper añadir la cabecera qut tiene una tabla ");
			foreach (PdfPTable cabecera in header) {
				document.Add(cabecera);
			}
		}
	}
}
