/*
 * Builds an Excel workbook with four sheets of unlinked records: parcels with no hydrant link,
 * uses whose hydrant link is missing, hydrants with no parcel and hydrants with no use. GenerarXls
 * drives the whole job. It creates the file name and document, then for each sheet adds the sheet,
 * runs a query method that replaces the shared rsQuery list, and runs a fill method that reads
 * that list. So each query must run right before its own fill. Header labels are loaded once in
 * the constructor, and the method returns the bare file name rather than the full path.
 */
using System;
using System.Collections;

namespace QUAVALIO
{
	public class ExcelHidrantesUsosParcelasHuerfanos : CapaNegocioBase
	{
                private static readonly log4net.ILog _logger =
                        log4net.LogManager.GetLogger("ExcelHidrantesUsosParcelasHuerfanos");

		/// <summary>
		/// Header labels read from the XML document in the constructor; each sheet writes only the
		/// ones its columns need.
		/// </summary>
		private string CabHidrante;
		private string CabMunicipio;
		private string CabProvincia;
		private string CabPoligono;
		private string CabParcela;
		private string CabSubParcela;
		private string CabSupCatastral;
		private string CabSupRiego;
		private string CabSupPrecario;
		private string CabTipoUso;
		private string CabSupAgr;
		private string CabSupPre;
		private string CabSupGa;
		private string CabSupInd;
		private string CabSupUrb;

        /// <summary>
        /// nameFileXls is the bare name handed back to the caller, while file_xls is the full
        /// temporary path given to the Excel helper.
        /// </summary>
        private string nameFileXls;
		private string file_xls;
        private UtilidadesExcel xls_document;
        private IFormatProvider cultura;

        /// <summary>
        /// Holds the rows of the most recent query, one Hashtable per row keyed by the aliases
        /// listed in that query's campos string; every query method overwrites it.
        /// </summary>
        private ArrayList rsQuery;

		public ExcelHidrantesUsosParcelasHuerfanos()
		{
                         /*Cargamos la cultura es-ES. El true es para usar la configuración del usuario*/
             cultura = new System.Globalization.CultureInfo("es-ES", true);

                        // Every GetCadenaXml call below takes these same two values, so all
                        // headers come from one document and differ only by key.
                        string file="es";
			string nombreDoc="ExcelHidrantesUsosParcelasHuerfanos.xml";

			this.CabHidrante = Utilidades.GetCadenaXml(nombreDoc,file,"CabHidrante");
			this.CabProvincia = Utilidades.GetCadenaXml(nombreDoc,file,"CabProvincia");
			this.CabMunicipio = Utilidades.GetCadenaXml(nombreDoc,file,"CabMunicipio");
			this.CabPoligono = Utilidades.GetCadenaXml(nombreDoc,file,"CabPoligono");
			this.CabParcela = Utilidades.GetCadenaXml(nombreDoc,file,"CabParcela");
			this.CabSubParcela = Utilidades.GetCadenaXml(nombreDoc,file,"CabSubParcela");
			this.CabSupCatastral = Utilidades.GetCadenaXml(nombreDoc,file,"CabSupCatastral");
			this.CabSupRiego = Utilidades.GetCadenaXml(nombreDoc,file,"CabSupRiego");
			this.CabSupPrecario = Utilidades.GetCadenaXml(nombreDoc,file,"CabSupPrecario");
			this.CabTipoUso = Utilidades.GetCadenaXml(nombreDoc,file,"CabTipoUso");
			this.CabSupAgr = Utilidades.GetCadenaXml(nombreDoc,file,"CabSupAgr");
			this.CabSupPre = Utilidades.GetCadenaXml(nombreDoc,file,"CabSupPre");
			this.CabSupGa = Utilidades.GetCadenaXml(nombreDoc,file,"CabSupGa");
			this.CabSupInd = Utilidades.GetCadenaXml(nombreDoc,file,"CabSupInd");
			this.CabSupUrb = Utilidades.GetCadenaXml(nombreDoc,file,"CabSupUrb");
		}

		/// <summary>
		/// The name is the report prefix, then the date and time as day, month, year, underscore,
		/// hour, minute, second, then .xlsx. Two calls in the same second would therefore produce
		/// the same name.
		/// </summary>
		private void GenerarNombreExcel(string informe) {
			this.nameFileXls = informe+System.DateTime.Now.ToString("ddMMyyyy_HHmmss")+".xlsx";
			// The temporary directory path and the name are joined directly, so the result depends
			// on GetPathTmp ending in a separator.
			this.file_xls = Utilidades.GetPathTmp() + this.nameFileXls;

			_logger.Info("Ya genero el nombre y antes de generar documento xls " + this.file_xls);
			// A new helper is created on every call, and GenerarXls needs it to exist before its
			// first AddSheet.
			this.xls_document = new UtilidadesExcel();
			this.xls_document.SetNameFileXls(this.file_xls);
			_logger.Info("Documento pdf creado en pdf_documento");
		}

		/// <summary>
		/// Fill methods address cells only by column and row index and start again at row 1 each
		/// time, so each one depends on the sheet added just before it.
		/// </summary>
		public string GenerarXls()
		{
            _logger.Debug("GenerarXls ExcelHidrantesUsosParcelasHuerfanos");

            GenerarNombreExcel("ExcelHidrantesUsosParcelasHuerfanos");

            xls_document.AddSheet("Parcelas Sin Hidrante");

            recuperarDatosParcelas();

            RellenarXlsParcelas();
 
            xls_document.AddSheet("Usos Sin Hidrante");

            recuperarDatosUsos();

            RellenarXlsUsos();
 
            xls_document.AddSheet("Hidrantes Sin Parcela");

            recuperarDatosHidrantesSinParcela();

            // The same fill method serves both hydrant sheets because both hydrant queries return
            // only the hidrante column.
            RellenarXlsHidrantesSinParcelaOUso();
 
            xls_document.AddSheet("Hidrantes Sin Uso");

            recuperarDatosHidrantesSinUso();

            RellenarXlsHidrantesSinParcelaOUso();
 

			_logger.Debug("Cerrar Xls");
            // The workbook is saved here, once, after all four sheets are filled; an exception in
            // any step before this stops the file from being saved.
            xls_document.SaveExcelFile();

			_logger.Debug("Devolver nombre de fichero");

    		return this.nameFileXls;
		}

        private void RellenarXlsParcelas()
        {
            // Headers go at row index 1 and data starts at row index 2; columns are numbered from
            // 0 in the same order as the query fields.
            int fila = 1;
			_logger.Debug("Cabeceras");
            xls_document.AddCellData(0, fila, this.CabProvincia, true);
            xls_document.AddCellData(1, fila, this.CabMunicipio, true);
	   	    xls_document.AddCellData(2, fila, this.CabPoligono, true);
            xls_document.AddCellData(3, fila, this.CabParcela, true);
            xls_document.AddCellData(4, fila, this.CabSubParcela, true);
            xls_document.AddCellData(5, fila, this.CabSupCatastral, true);
            xls_document.AddCellData(6, fila, this.CabSupRiego, true);
            xls_document.AddCellData(7, fila, this.CabSupPrecario, true);


			fila++;

			_logger.Debug("Antes bucle");
			Hashtable tuplaResultado;

            for (int indice = 0; indice < this.rsQuery.Count; indice++)
            {
				tuplaResultado = (Hashtable)this.rsQuery[indice];

            	// Indexing a key the query did not return yields null, and calling ToString on it
            	// throws, so these keys must match campos exactly.
            	string municipio = tuplaResultado["municipio"].ToString();
            	string provincia = tuplaResultado["provincia"].ToString();
    	    	string poligono = tuplaResultado["poligono"].ToString();
    	    	string parcela = tuplaResultado["parcela"].ToString();
    	    	string subparcela = tuplaResultado["subparcela"].ToString();
				// Double.Parse uses the thread's current culture and throws FormatException on
				// text it cannot read, which aborts the whole workbook.
				double sup_catastral = Double.Parse(tuplaResultado["sup_catastral"].ToString());
				double sup_riego = Double.Parse(tuplaResultado["sup_riego"].ToString());
				double sup_precario = Double.Parse(tuplaResultado["sup_precario"].ToString());

		        xls_document.AddCellData(0, fila, provincia, false);
			    xls_document.AddCellData(1, fila, municipio, false);
		  	    xls_document.AddCellData(2, fila, poligono, false);
	       		xls_document.AddCellData(3, fila, parcela, false);
        		xls_document.AddCellData(4, fila, subparcela, false);
		        // The format shows a thousands separator and four decimals. For example, 1234.5 is
		        // shown with the grouping separator as 1,234.5000.
		        xls_document.AddCellData(5, fila, sup_catastral, false, "#,0.0000");
			    xls_document.AddCellData(6, fila, sup_riego, false, "#,0.0000");
			    xls_document.AddCellData(7, fila, sup_precario, false, "#,0.0000");

			    fila++;
			}
		}

        private void recuperarDatosParcelas()
        {
			// Columns are aliased so the result keys are municipio and provincia rather than two
			// columns both called nombre.
			string strSQL = "SELECT municipio.nombre as municipio, provincia.nombre as provincia, parcela.poligono, parcela.parcela, parcela.subparcela, parcela.sup_catastral, parcela.sup_riego, parcela.sup_precario";

			// The LEFT JOIN together with the IS NULL test below keeps only parcels with no row in
			// rel_hidrante_parcela. The INNER JOINs drop any parcel whose municipality or province
			// is missing.
			string from = " FROM parcela LEFT JOIN rel_hidrante_parcela ON parcela.id = rel_hidrante_parcela.idparcela "
						+ "INNER JOIN municipio ON municipio.id = parcela.id_municipio "
						+ "INNER JOIN provincia ON provincia.id = municipio.id_provincia";
			
			string where = " WHERE rel_hidrante_parcela.idparcela is null";

			// Rows are sorted by municipality before province, although the sheet shows province
			// in the first column.
			string orderby = " ORDER BY municipio.nombre, provincia.nombre, parcela.poligono, parcela.parcela, parcela.subparcela";

			// campos lists the result columns for EjecutaSelect and gives the keys
			// RellenarXlsParcelas reads from each row.
			string campos="municipio, provincia, poligono, parcela, subparcela, sup_catastral, sup_riego, sup_precario";

			string strQuery = strSQL + from + where + orderby;

            rsQuery = this.database.EjecutaSelect(strQuery, campos);
        }

        private void RellenarXlsUsos()
        {
            int fila = 1;
			_logger.Debug("Cabeceras");
            xls_document.AddCellData(0, fila, this.CabProvincia, true);
            xls_document.AddCellData(1, fila, this.CabMunicipio, true);
	   	    xls_document.AddCellData(2, fila, this.CabPoligono, true);
            xls_document.AddCellData(3, fila, this.CabParcela, true);
            xls_document.AddCellData(4, fila, this.CabSubParcela, true);
            xls_document.AddCellData(5, fila, this.CabSupCatastral, true);
            xls_document.AddCellData(6, fila, this.CabSupRiego, true);
            xls_document.AddCellData(7, fila, this.CabSupPrecario, true);
            xls_document.AddCellData(8, fila, this.CabTipoUso, true);

			fila++;

			_logger.Debug("Antes bucle");
			Hashtable tuplaResultado;

            for (int indice = 0; indice < this.rsQuery.Count; indice++)
            {
				tuplaResultado = (Hashtable)this.rsQuery[indice];

            	string municipio = tuplaResultado["municipio"].ToString();
            	string provincia = tuplaResultado["provincia"].ToString();
    	    	string poligono = tuplaResultado["poligono"].ToString();
    	    	string parcela = tuplaResultado["parcela"].ToString();
    	    	string subparcela = tuplaResultado["subparcela"].ToString();
    	    	// Uses appear once per row, so a parcel with several unlinked uses fills several
    	    	// rows with the same parcel data.
    	    	string tipoUso = tuplaResultado["tipo"].ToString();
				double sup_catastral = Double.Parse(tuplaResultado["sup_catastral"].ToString());
				double sup_riego = Double.Parse(tuplaResultado["sup_riego"].ToString());
				double sup_precario = Double.Parse(tuplaResultado["sup_precario"].ToString());

		        xls_document.AddCellData(0, fila, provincia, false);
			    xls_document.AddCellData(1, fila, municipio, false);
		  	    xls_document.AddCellData(2, fila, poligono, false);
	       		xls_document.AddCellData(3, fila, parcela, false);
        		xls_document.AddCellData(4, fila, subparcela, false);
		        xls_document.AddCellData(5, fila, sup_catastral, false, "#,0.0000");
			    xls_document.AddCellData(6, fila, sup_riego, false, "#,0.0000");
			    xls_document.AddCellData(7, fila, sup_precario, false, "#,0.0000");
			    xls_document.AddCellData(8, fila, tipoUso, false, "#,0.0000");

			    fila++;
			}
		}

        private void recuperarDatosUsos()
        {
			string strSQL = "SELECT municipio.nombre as municipio, provincia.nombre as provincia, parcela.poligono, parcela.parcela, parcela.subparcela, parcela.sup_catastral, parcela.sup_riego, parcela.sup_precario, uso.tipo";

			// Each use is inner-joined to its parcel and left-joined to the relation whose
			// idhidranteparcela equals the use's id_punto_hidrante. With the IS NULL test, a use
			// is kept when no such relation exists. A use with a NULL id_punto_hidrante is also
			// kept, since NULL never matches in a join.
			string from = " FROM parcela INNER JOIN (uso LEFT JOIN rel_hidrante_parcela "
						+ "ON uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) ON parcela.id = uso.id_parcela "
						+ "INNER JOIN municipio ON municipio.id = parcela.id_municipio INNER JOIN provincia ON provincia.id = municipio.id_provincia";
			
			string where = " WHERE rel_hidrante_parcela.idhidranteparcela is null";

			string orderby = " ORDER BY municipio.nombre, provincia.nombre, parcela.poligono, parcela.parcela, parcela.subparcela";

			// The extra key tipo must match what RellenarXlsUsos reads for column 8.
			string campos="municipio, provincia, poligono, parcela, subparcela, sup_catastral, sup_riego, sup_precario, tipo";

			string strQuery = strSQL + from + where + orderby;

            rsQuery = this.database.EjecutaSelect(strQuery, campos);
        }

        private void RellenarXlsHidrantesSinParcelaOUso()
        {
            int fila = 1;
			_logger.Debug("Cabeceras");
            // These sheets have a single column holding the hydrant name.
            xls_document.AddCellData(0, fila, this.CabHidrante, true);


			fila++;

			_logger.Debug("Antes bucle");
			Hashtable tuplaResultado;

            for (int indice = 0; indice < this.rsQuery.Count; indice++)
            {
				tuplaResultado = (Hashtable)this.rsQuery[indice];

            	string hidrante = tuplaResultado["hidrante"].ToString();

		        xls_document.AddCellData(0, fila, hidrante, false);

			    fila++;
			}
		}

        private void recuperarDatosHidrantesSinParcela()
        {
			string strSQL = "SELECT punto_hidrante.nombre as hidrante";

			// With the IS NULL test, a hydrant is kept when it has no relation row at all, or when
			// one of its relation rows has a NULL idparcela.
			string from = " FROM punto_hidrante LEFT JOIN rel_hidrante_parcela ON punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante";
			
			string where = " WHERE rel_hidrante_parcela.idparcela is null";
						
			string orderby = " ORDER BY punto_hidrante.nombre";

			string campos="hidrante";

			string strQuery = strSQL + from + where + orderby;

            rsQuery = this.database.EjecutaSelect(strQuery, campos);
        }

        private void recuperarDatosHidrantesSinUso()
        {
			string strSQL = "SELECT punto_hidrante.nombre as hidrante";

			// Relations are left-joined to their uses first, and that result is then left-joined
			// to the hydrants. A hydrant with no relation therefore also has a NULL uso and is
			// listed.
			string from = " FROM punto_hidrante LEFT JOIN (rel_hidrante_parcela "
						+ "LEFT JOIN uso ON rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante ) "
						+ "ON punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante";

			// A hydrant is listed once for each of its relations that has no use. One with two
			// such relations appears twice, even if another of its relations has a use.
			string where = " WHERE uso.id is null";
			
			string orderby = " ORDER BY punto_hidrante.nombre";

			string campos="hidrante";

			string strQuery = strSQL + from + where + orderby;

            rsQuery = this.database.EjecutaSelect(strQuery, campos);
        }
    }
}
