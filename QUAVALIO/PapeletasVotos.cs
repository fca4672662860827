/*
 * Produces a PDF of voting ballots, one page per user of the community, with one section for the
 * user and three ballots. The constructor loads the text labels from an XML resource, creates the
 * Pdf writer and reads the community name. GenerarPdf then runs four steps in a fixed order: it
 * names and creates the file, opens it, runs the query and draws each record. rsQuery is the state
 * shared between the query step and the drawing step. The caller gets back only the bare file
 * name; the file itself is written in the temporary folder.
 */
namespace QUAVALIO{
    using System;
    using System.Collections;
    
    public class PapeletasVotos: CapaNegocioBase{
        
        private System.IFormatProvider cultura = null;
        /// <summary>
        /// Rows from recuperarDatosListado, one Hashtable per user, keyed by column name. It stays
        /// null until that method runs, so RellenarPdf must not be called before it.
        /// </summary>
        private ArrayList rsQuery = null;
        /// <summary>
        /// The Cab* labels are read once in the constructor and reused on every page, so changing
        /// the XML only takes effect for new instances.
        /// </summary>
        private String CabTitulo;
        private String CabUsuario;
        private String CabFecha;
        private String CabHectareas;
        private String CabVotos;
        private String CabFirmaUsuario;
        private String CabFirmaAutorizado;
        private String CabPapereta;
        private String CabSi;
        private String CabNo;
        private String CabBlanco;
        private String CabValidacion;
    
        /// <summary>
        /// The writer is created in the constructor and reused through create, open, fill and
        /// close. Tables are referred to by the integer ids that CrearTabla returns.
        /// </summary>
        private Pdf pdf_documento;
        /// <summary>
        /// Full path in the temporary folder. nameFilePdf holds only the name, and that is what
        /// GenerarPdf returns.
        /// </summary>
        private String file_pdf;
        private String nameFilePdf;

        /// <summary>
        /// Set in the constructor with a leading space, so the header shows the title, the two
        /// spaces added in RellenarPdf, then this space: three spaces before the name.
        /// </summary>
        private String nombreComunidad = "";

        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("PapeletasVotos");


	    /// <summary>
	    /// Does I/O on construction: twelve label lookups in PapeletasVotos.xml and a community
	    /// load. A failure in either surfaces from new PapeletasVotos().
	    /// </summary>
	    public PapeletasVotos() {
            String ficheroXML = "PapeletasVotos.xml";
            this.cultura = new System.Globalization.CultureInfo("es-ES", true);

            // The language is fixed, so every label lookup uses the "es" entries of the XML file.
            String cadena_idioma = "es";
	        this.CabTitulo = Utilidades.GetCadenaXml( ficheroXML, cadena_idioma, "CabTitulo" );
            this.CabUsuario = Utilidades.GetCadenaXml( ficheroXML, cadena_idioma, "CabUsuario" );
            this.CabFecha = Utilidades.GetCadenaXml( ficheroXML, cadena_idioma, "CabFecha" );
            this.CabHectareas = Utilidades.GetCadenaXml( ficheroXML, cadena_idioma, "CabHectareas" );
            this.CabVotos = Utilidades.GetCadenaXml( ficheroXML, cadena_idioma, "CabVotos" );
            this.CabFirmaUsuario = Utilidades.GetCadenaXml( ficheroXML, cadena_idioma, "CabFirmaUsuario" );
            this.CabFirmaAutorizado = Utilidades.GetCadenaXml( ficheroXML, cadena_idioma, "CabFirmaAutorizado" );
            this.CabPapereta = Utilidades.GetCadenaXml( ficheroXML, cadena_idioma, "CabPapereta" );
            this.CabSi = Utilidades.GetCadenaXml( ficheroXML, cadena_idioma, "CabSi" );
            this.CabNo = Utilidades.GetCadenaXml( ficheroXML, cadena_idioma, "CabNo" );
            this.CabBlanco = Utilidades.GetCadenaXml( ficheroXML, cadena_idioma, "CabBlanco" );
            this.CabValidacion = Utilidades.GetCadenaXml( ficheroXML, cadena_idioma, "CabValidacion" );
 	     
	        this.pdf_documento = new Pdf();

            Comunidad comunidadClass = new Comunidad();
            comunidadClass.LoadComunidad();
            // GetNombre is read right after LoadComunidad, so the name is fixed for the whole life
            // of this instance.
            this.nombreComunidad = " " + comunidadClass.GetNombre();
      }
        
        /// <summary>
        /// Builds the name from the report prefix and the current local time, for example prefix,
        /// then ddMMyyyy, an underscore and HHmmss, then ".pdf". Two calls within the same second
        /// get the same name.
        /// </summary>
        private void GenerarNombrePdf(String informe) {
            this.nameFilePdf = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf"; 
            this.file_pdf = Utilidades.GetPathTmp()+ this.nameFilePdf;
            _logger.Info("Ya genero el nombre y antes de generar documento pdf "+file_pdf);
            // The file is created here, but AbrirPdf in GenerarPdf must still be called before any
            // table is added.
            this.pdf_documento.CrearPdf(this.file_pdf);
            _logger.Info("Documento pdf creado en pdf_documento");
        }
        
        /// <summary>
        /// The order matters: the file must exist before it is opened, and rsQuery must be filled
        /// before RellenarPdf reads rsQuery.Count. If any step throws, CerrarPdf is not reached.
        /// </summary>
        public String GenerarPdf() {

            _logger.Debug("GenerarPdf Papeletas Votos");
            this.GenerarNombrePdf("PapeletasVotos");
            _logger.Debug("Abrir pdf");
            this.pdf_documento.AbrirPdf();
            _logger.Debug("Recuperar Datos");
            this.recuperarDatosListado();
            _logger.Debug("Rellenar Pdf");
            this.RellenarPdf();
            _logger.Debug("Cerrar Pdf");
            this.pdf_documento.CerrarPdf();
            _logger.Debug("Devolver nombre de fichero");
            // Returns the bare file name, not file_pdf, so the caller has to join it with the
            // temporary path itself.
            return nameFilePdf;
        }

        /// <summary>
        /// For each row it draws a header, the user name, a date, hectares and votes row, and a
        /// signature block. It then adds three ballots, each with a header, a date and votes row,
        /// and Si, No and Blanco boxes. Every table is built the same way: CrearTabla with a column
        /// count, then widths and alignment, then rows through CrearCeldasSinBorde, then
        /// CerrarTabla with the id.
        /// </summary>
        private void RellenarPdf() {
            int idusuario = 0;
            int idtabla = 0;
            int idcolumnas = 0;
            int idfirmas = 0;
            int idpapereta = 0;
			int idsi = 0;
			int idno = 0;
			int idblanco = 0;
			
            // Taken once, before the loop, so every page and ballot in one PDF shows the same
            // date.
            DateTime fecha = DateTime.Now;

            float[] anchos = null;
            Hashtable usuarioRec = null;
            ArrayList listaAux = new ArrayList();
            ArrayList datosAux = new ArrayList();
            ArrayList listaTablas = new ArrayList();

            // With no rows the loop never runs, and the PDF is closed with no content drawn.
            for (int i=0; i < rsQuery.Count; i++) {

				// The first record uses the page that AbrirPdf opened. Each later record starts a
				// new page, so there is one page per user.
				if (i > 0) {
					this.pdf_documento.NuevaPagina();
				}

                datosAux = new ArrayList();
                listaAux = new ArrayList();

                // A one-column table for the header. Its two " " rows act as vertical spacing
                // before the user data.
                idtabla = this.pdf_documento.CrearTabla(1);
                listaAux.Add("izquierda");
                this.pdf_documento.SetTamanyoFuenteMedia();
                this.pdf_documento.SetAlignTabla(idtabla, listaAux);
                datosAux.Add(this.pdf_documento.CrearDatosCelda(this.CabTitulo + "  " + this.nombreComunidad));
                this.pdf_documento.CrearCeldasSinBorde( idtabla, datosAux );

                datosAux = new ArrayList();
                datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                this.pdf_documento.CrearCeldasSinBorde( idtabla, datosAux );
                
                datosAux = new ArrayList();
                datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                this.pdf_documento.CrearCeldasSinBorde( idtabla, datosAux );

                this.pdf_documento.CerrarTabla(idtabla);
                idtabla = 0;

                // The cast relies on EjecutaSelect returning Hashtable rows. The keys read below
                // must match the column aliases or names that the query returns.
                usuarioRec = (Hashtable) this.rsQuery[i];

                // Calling ToString on a missing key or a null value throws, so every user row
                // needs idusuario, both surnames, nombre, the hectare sum and votos.
                idusuario = Convert.ToInt32(usuarioRec["idusuario"].ToString());
                // The name is built as "<apellido1> <apellido2> <nombre>", with single spaces
                // between the parts.
                String nombreCompleto = usuarioRec["apellido1"].ToString() + " " + usuarioRec["apellido2"].ToString() +
                    " " + usuarioRec["nombre"].ToString();

                // The value is converted to text and then parsed with the current thread culture,
                // so the decimal separator must match that culture. The hectare figure is shown
                // without any rounding format.
                Double parcelas = Convert.ToDouble(usuarioRec["sum_parcela_sup_catastral"].ToString());
                Double votos = Convert.ToDouble(usuarioRec["votos"].ToString());

                datosAux = new ArrayList();
                        listaAux = new ArrayList();
                        // Relative widths: the label takes 20 and the name takes 80.
                        anchos = new float[2] { 20.0F, 80.0F };

                        idtabla = this.pdf_documento.CrearTabla( 2 );
                        listaAux.Add("izquierda"); listaAux.Add("izquierda");
                        // The widths are set before the rows are added, and the array length
                        // equals the column count given to CrearTabla.
                        this.pdf_documento.setAnchoDeColumnasTabla( idtabla, anchos );
                        this.pdf_documento.SetAlignTabla(idtabla, listaAux);
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(this.CabUsuario, ""));
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(nombreCompleto));
                        this.pdf_documento.CrearCeldasSinBorde( idtabla, datosAux );

                        datosAux = new ArrayList();
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                        this.pdf_documento.CrearCeldasSinBorde( idtabla, datosAux );

                        this.pdf_documento.CerrarTabla(idtabla);
                        idtabla = 0;

                datosAux = new ArrayList();
                        listaAux = new ArrayList();
                        // The six columns hold label and value pairs for date, hectares and votes,
                        // at widths 20/10, 20/10 and 20/20.
                        anchos = new float[6] { 20.0F, 10.0F, 20.0F, 10.0F, 20.0F, 20.0F };

                        idcolumnas = this.pdf_documento.CrearTabla( 6 );
                        listaAux.Add("izquierda"); listaAux.Add("izquierda"); listaAux.Add("izquierda");
                        listaAux.Add("izquierda"); listaAux.Add("izquierda"); listaAux.Add("izquierda");
                        this.pdf_documento.setAnchoDeColumnasTabla( idcolumnas, anchos );
                        this.pdf_documento.SetAlignTabla(idcolumnas, listaAux);
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(this.CabFecha, ""));
                        // ToShortDateString follows the current culture, not the es-ES field.
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(fecha.ToShortDateString()));
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(this.CabHectareas, ""));
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(parcelas.ToString()));
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(this.CabVotos, ""));
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(votos.ToString()));
                        this.pdf_documento.CrearCeldasSinBorde( idcolumnas, datosAux );

                        datosAux = new ArrayList();
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                        this.pdf_documento.CrearCeldasSinBorde( idcolumnas, datosAux );

                        this.pdf_documento.CerrarTabla(idcolumnas);
                        idcolumnas = 0;

                datosAux = new ArrayList();
                        listaAux = new ArrayList();
                        // The signature block has two equal columns, one for the user's signature
                        // and one for the authorised signer.
                        anchos = new float[2] { 50.0F, 50.0F };

                        idfirmas = this.pdf_documento.CrearTabla( 2 );
                        listaAux.Add("izquierda"); listaAux.Add("izquierda");
                        this.pdf_documento.setAnchoDeColumnasTabla( idfirmas, anchos );
                        this.pdf_documento.SetAlignTabla(idfirmas, listaAux);
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(this.CabFirmaUsuario, ""));
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(this.CabFirmaAutorizado, ""));
                        this.pdf_documento.CrearCeldasSinBorde( idfirmas, datosAux );

                        // Four blank rows leave room to sign. The last row is then drawn with
                        // UltimasCeldasBordeAbajo, which ends the block.
                        for (int j = 0; j < 4; j++) {
                            datosAux = new ArrayList();
                            datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                            datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                            this.pdf_documento.CrearCeldasSinBorde( idfirmas, datosAux );
                        }

                        datosAux = new ArrayList();
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                        this.pdf_documento.UltimasCeldasBordeAbajo( idfirmas, datosAux );
                        this.pdf_documento.CerrarTabla(idfirmas);
                        idfirmas = 0;

                // Draws three ballots per user, numbered 1 to 3. Each repeats the header, shows
                // the date and the user's votes, and ends with a Si/No/Blanco table.
                for (int k = 1; k <= 3; k++) {
                    datosAux = new ArrayList();
                    listaAux = new ArrayList();

                    idtabla = this.pdf_documento.CrearTabla(1);
                    listaAux.Add("izquierda");
                    this.pdf_documento.SetAlignTabla(idtabla, listaAux);
                    datosAux.Add(this.pdf_documento.CrearDatosCelda(this.CabTitulo + "  " + this.nombreComunidad));
                    this.pdf_documento.CrearCeldasSinBorde( idtabla, datosAux );

                    datosAux = new ArrayList();
                    datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                    this.pdf_documento.CrearCeldasSinBorde( idtabla, datosAux );
                    
                    datosAux = new ArrayList();
                    datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                    this.pdf_documento.CrearCeldasSinBorde( idtabla, datosAux );

                    this.pdf_documento.CerrarTabla(idtabla);
                    idtabla = 0;
                        
                    datosAux = new ArrayList();
                        listaAux = new ArrayList();
                        anchos = new float[4] { 25.0F, 25.0F, 25.0F, 25.0F };

                        idcolumnas = this.pdf_documento.CrearTabla( 4 );
                        listaAux.Add("izquierda"); listaAux.Add("izquierda"); listaAux.Add("izquierda");
                        listaAux.Add("izquierda");
                        this.pdf_documento.setAnchoDeColumnasTabla( idcolumnas, anchos );
                        this.pdf_documento.SetAlignTabla(idcolumnas, listaAux);
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(this.CabFecha, ""));
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(fecha.ToShortDateString()));
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(this.CabVotos, ""));
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(votos.ToString()));
                        this.pdf_documento.CrearCeldasSinBorde( idcolumnas, datosAux );

                        this.pdf_documento.CerrarTabla(idcolumnas);
                        idcolumnas = 0;
 
                    datosAux = new ArrayList();
                        listaAux = new ArrayList();
                        // Three columns: a label column, a narrow column of 3 that holds the box,
                        // and the option text.
                        anchos = new float[3] { 50.0F, 3.0F, 45.0F };

                        idpapereta = this.pdf_documento.CrearTabla( 3 );
                        listaAux.Add("izquierda"); listaAux.Add("izquierda"); listaAux.Add("izquierda");
                        this.pdf_documento.setAnchoDeColumnasTabla( idpapereta, anchos );
                        this.pdf_documento.SetAlignTabla(idpapereta, listaAux);

                        // The ballot number k is added to the label, for example CabPapereta + "
                        // 2" for the second ballot.
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(this.CabPapereta + " " + k.ToString()));
                      
                        
                        // Each answer box is its own one-cell table, filled with a "  " cell and
                        // then placed through GetTabla as the middle cell of a ballot row. The
                        // same pattern repeats for No and Blanco.
                        idsi = this.pdf_documento.CrearTabla(1);
                        listaTablas = new ArrayList();
                        listaTablas.Add(this.pdf_documento.CrearDatosCelda("  "));
                        this.pdf_documento.UnicasCeldas(idsi, listaTablas);
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(this.pdf_documento.GetTabla(idsi)));
                        
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(this.CabSi));
                        this.pdf_documento.CrearCeldasSinBorde( idpapereta, datosAux );

                        datosAux = new ArrayList();
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                        
                        idno = this.pdf_documento.CrearTabla(1);
                        listaTablas = new ArrayList();
                        listaTablas.Add(this.pdf_documento.CrearDatosCelda("  "));
                        this.pdf_documento.UnicasCeldas(idno, listaTablas);
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(this.pdf_documento.GetTabla(idno)));
                        
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(this.CabNo));
                        this.pdf_documento.CrearCeldasSinBorde( idpapereta, datosAux );
 
                        datosAux = new ArrayList();
                        // In the third row, CabValidacion takes the place of the ballot label,
                        // beside the Blanco box.
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(this.CabValidacion));

                        idblanco = this.pdf_documento.CrearTabla(1);
                        listaTablas = new ArrayList();
                        listaTablas.Add(this.pdf_documento.CrearDatosCelda("  "));
                        this.pdf_documento.UnicasCeldas(idblanco, listaTablas);
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(this.pdf_documento.GetTabla(idblanco)));
                        
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(this.CabBlanco));
                        this.pdf_documento.CrearCeldasSinBorde( idpapereta, datosAux );

                        // Four blank three-column rows follow the options. The bottom-bordered row
                        // below then closes the ballot.
                        for (int j = 0; j < 4; j++) {
                            datosAux = new ArrayList();
                            datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                            datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                            datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                            this.pdf_documento.CrearCeldasSinBorde( idpapereta, datosAux );
                        }

                        datosAux = new ArrayList();
						datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                        datosAux.Add(this.pdf_documento.CrearDatosCelda(" "));
                        this.pdf_documento.UltimasCeldasBordeAbajo( idpapereta, datosAux );
                        this.pdf_documento.CerrarTabla(idpapereta);
                        idpapereta = 0;
                }
            }
        }
        
        /// <summary>
        /// Fills rsQuery through the inherited database query builder. Each clause is set as a
        /// separate string, and EjecutaSelect runs the query.
        /// </summary>
        private void recuperarDatosListado() {
            String sql_select = "usuario.id as idusuario, usuario.apellido1, usuario.apellido2, usuario.nombre,";
            sql_select += " usuario.nif, ";
            // The parcel surfaces are summed per user because of the GROUP BY below. RellenarPdf
            // reads the catastral sum under the key sum_parcela_sup_catastral.
            sql_select += " sum(parcela.sup_catastral), sum(parcela.sup_riego),";
            sql_select += " sum(parcela.sup_precario), usuario.id_contable, usuario.votos";
            String sql_from = "usuario, parcela";
            String sql_where = "";
            // The join condition in WHERE means that only users owning at least one parcel get a
            // row, and so a page.
            sql_where += " usuario.id = parcela.id_usuario_propietario";
            
			// The rows come out grouped per owner and sorted by first surname, second surname and
			// then name. This sets the page order in the PDF.
			String sql_groupBy = "usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif";
			String sql_orderBy = "usuario.apellido1, usuario.apellido2, usuario.nombre";
            
            this.database.SetSelect( sql_select );
                this.database.SetFrom( sql_from, "", "" );
            this.database.SetWhere(sql_where);
				this.database.SetGroupBy(sql_groupBy);
            this.database.SetOrderBy(sql_orderBy);
			
			// Replaces any earlier result, so repeated GenerarPdf calls on one instance each use
			// fresh data.
			this.rsQuery = this.database.EjecutaSelect();
		}
    }
}
