/*
 * Builds a per-user report of irrigated surface by hydraulic line and hydrant, written either as
 * an xlsx sheet or as a PDF in the temporary folder. Both public entry points follow the same
 * path: create the named output file, load rows into rsQuery through recuperarDatosListado, then
 * walk those rows in one fill method. That method opens a new header block whenever the user id
 * changes and closes each block with a total of agricultural surface. Labels and the community
 * name are loaded once in the constructor. Each entry point returns only the generated file name,
 * not its full path.
 */
using log4net;
using System;
using System.Collections;
using System.Globalization;

namespace QUAVALIO
{
    public class HasUsuarioLineaDemanda : CapaNegocioBase
    {
        /// <summary>
        /// Spanish culture used for PDF numbers, so 1234.5 with "#,0.0000" prints as 1.234,5000.
        /// </summary>
        private IFormatProvider cultura;
        /// <summary>
        /// Result rows of the last query, one Hashtable per row keyed by column name.
        /// recuperarDatosListado sets it and RellenarXls and RellenarPdf read it, so it must be
        /// loaded before either fill method runs.
        /// </summary>
        private ArrayList rsQuery;
        /// <summary>
        /// Report labels, each read in the constructor from HasUsuarioLinea.xml for language "es".
        /// </summary>
        private string CabTitulo;
        private string CabComunidad;
        private string CabApellidos;
        private string CabNombre;
        private string CabSupRiego;
        private string CabSupPrecario;
        private string CabIdUsuario;
        private string CabUsuario;
        private String CabCodUsuario;
        private String CabSuperficie;
        private String CabRiego;
        private String CabLinea;
        private String CabHas;
        private String CabHidrante;

        private String CabCampanya;
        private String CabFecha;
        private String CabTotal;
        private string CabDemanda;


        /// <summary>
        /// PDF writer built in the constructor. GenerarNombrePdf creates its file, and GenerarPdf
        /// then opens, fills and closes it.
        /// </summary>
        private Pdf pdf_documento;
        private string file_pdf;
        private string nameFilePdf;

        /// <summary>
        /// Excel writer, replaced by a new instance on every GenerarNombreExcel call. Cells are
        /// only written to disk by SaveExcelFile.
        /// </summary>
        private UtilidadesExcel xls_document;
        private string nameFileXls;
        private string file_xls;


        private Comunidad obj_comunidad;
        /// <summary>
        /// Community name with one leading space, used as the first cell of each xls user block.
        /// The PDF calls GetNombre directly and gets no space.
        /// </summary>
        private String nombreComunidad = "";

        private static readonly ILog _logger = LogManager.GetLogger("HasUsuarioLineaDemanda");

        /// <summary>
        /// Loads every label and the community once, so an instance keeps these values for its
        /// whole life and can produce several reports.
        /// </summary>
        public HasUsuarioLineaDemanda()
        {
            String nameFile = "HasUsuarioLinea.xml";
            cultura = new CultureInfo("es-ES", true);

            string idioma = "es";

            this.CabTitulo = "Expediente de Usuario";
            this.CabComunidad = Utilidades.GetCadenaXml(nameFile, idioma, "CabComunidad");
            this.CabTitulo = Utilidades.GetCadenaXml(nameFile, idioma, "CabTitulo");;
            this.CabNombre = Utilidades.GetCadenaXml(nameFile, idioma, "CabNombre"); ;
            this.CabApellidos = Utilidades.GetCadenaXml(nameFile, idioma, "CabApellidos");
            this.CabSupRiego = Utilidades.GetCadenaXml(nameFile, idioma, "CabSupRiego");
            this.CabSupPrecario = Utilidades.GetCadenaXml(nameFile, idioma, "CabSupPrecario");
            this.CabIdUsuario = Utilidades.GetCadenaXml(nameFile, idioma, "CabIdUsuario");
            this.CabUsuario = Utilidades.GetCadenaXml(nameFile, idioma, "CabUsuario");
            this.CabCodUsuario = Utilidades.GetCadenaXml(nameFile, idioma, "CabCodUsuario");
            this.CabSuperficie = Utilidades.GetCadenaXml(nameFile, idioma, "CabSuperficie");
            this.CabRiego = Utilidades.GetCadenaXml(nameFile, idioma, "CabRiego");
            this.CabHidrante = Utilidades.GetCadenaXml(nameFile, idioma, "CabHidrante");
            this.CabLinea = Utilidades.GetCadenaXml(nameFile, idioma, "CabLinea");
            this.CabHas = Utilidades.GetCadenaXml(nameFile, idioma, "CabHas");

            this.CabCampanya = Utilidades.GetCadenaXml(nameFile, idioma, "CabCampanya");
            this.CabFecha = Utilidades.GetCadenaXml(nameFile, idioma, "CabFecha");
            this.CabTotal = Utilidades.GetCadenaXml(nameFile, idioma, "CabTotal");
            this.CabDemanda = Utilidades.GetCadenaXml(nameFile, idioma, "CabDemanda");


            this.pdf_documento = new Pdf();

            this.obj_comunidad = new Comunidad();
            this.obj_comunidad.LoadComunidad();
            // Adding a char to a string gives a string, so the result is the name preceded by a
            // single space.
            this.nombreComunidad = ' ' + obj_comunidad.GetNombre();
        }

        /// <summary>
        /// Names the file as the report name plus the current time in ddMMyyyy_HHmmss plus .pdf.
        /// Two calls within the same second therefore get the same name. Then creates the document
        /// with margins 16, 36, 16, 36, which must happen before AbrirPdf.
        /// </summary>
        private void GenerarNombrePdf(string informe)
        {
            this.nameFilePdf = informe + System.DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
            this.file_pdf = Utilidades.GetPathTmp() + nameFilePdf;
            _logger.Info("Ya genero el nombre y antes de generar documento pdf " + this.file_pdf);
            this.pdf_documento.CrearPdfConMargenes(file_pdf, 16, 36, 16, 36);
            _logger.Info("Documento pdf creado en pdf_documento");

        }


        /// <summary>
        /// Same naming scheme with .xlsx. It only sets the target path on a fresh UtilidadesExcel,
        /// and nothing reaches disk until SaveExcelFile.
        /// </summary>
        private void GenerarNombreExcel(string informe)
        {
            this.nameFileXls = informe + System.DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx";
            this.file_xls = Utilidades.GetPathTmp() + nameFileXls;
            _logger.Info("Ya genero el nombre y antes de generar documento xls " + this.file_xls);

            this.xls_document = new UtilidadesExcel();
            this.xls_document.SetNameFileXls(file_xls);
            _logger.Info("inicializado documento excel");
        }

        /// <summary>
        /// tipo_usuario picks which role links users to uses and parcels, and where is a
        /// semicolon-separated list of user ids, or empty for all users. The sheet must exist
        /// before RellenarXls writes cells, and saving comes last.
        /// </summary>
        public String GenerarXLS(string tipo_usuario, string where)
        {

            _logger.Debug("GenerarXLS Has Usuario Linea");

            this.GenerarNombreExcel("HasLineaUsuarioDemanda");
            string nom_desc = "";

            // Maps each of the four roles to a short display label; any other value leaves it
            // empty.
            switch (tipo_usuario)
            {
                case "propietario":
                    nom_desc = "Propietario";
                    break;
                case "usuario_arrendatario":
                    nom_desc = "Arrendatario";
                    break;
                case "usuario_agua":
                    nom_desc = "Pag. Agua";
                    break;
                case "usuario_gastos":
                    nom_desc = "Pag. Gastos";
                    break;
            }


            this.xls_document.AddSheet("Has Por Linea");

            _logger.Debug("Recuperar Datos");
            // The xls rows are ordered by user first and then by line name.
            string orderBy = "usuario.apellido1,usuario.apellido2,usuario.nombre,usuario.id,linea_hidraulica.nombre";
            // Putting usuario.id among the sort keys keeps each user's rows consecutive even when
            // two users share all name fields, which the block grouping in RellenarXls depends on.
            recuperarDatosListado(tipo_usuario, where, orderBy);

            _logger.Debug("Rellenar Xls");
            RellenarXls(nom_desc);

            _logger.Debug("Cerrar Xls");
            this.xls_document.SaveExcelFile();

            _logger.Debug("Devolver nombre de fichero");
            return this.nameFileXls;
        }

        /// <summary>
        /// Lays out one block per user, going down the sheet with a single row counter. For the
        /// first user: community and code on row 1, date and full name on row 2, column labels on
        /// row 4, and data from row 5. With data on rows 5 and 6 the counter reaches 7, the footer
        /// goes on row 10, and the next user's header starts on row 13.
        /// </summary>
        private void RellenarXls(string tipoInforme)
        {
            // Row where the next cell goes. It only ever grows, so blocks never overlap.
            int contador_file = 1;
            Hashtable rs;
            // 0 means no previous user, so the first row opens a header without writing a footer
            // first.
            int i_user_prev = 0;
            int i_user = 0;
            double Total = 0;


            for (int i = 0; i < rsQuery.Count; i++)
            {
                rs = (Hashtable)rsQuery[i];
                i_user = Convert.ToInt32(rs["idusuario"].ToString());

                // Rows arrive grouped by user, so a change of idusuario marks where one block ends
                // and the next begins.
                if (i_user != i_user_prev)
                {
                    // Footer of the finished block three rows below its last data row, then three
                    // more rows of gap before the new header. Total is reset so each block sums
                    // only its own rows.
                    if (i_user_prev > 0)
                    {
                        contador_file = contador_file + 3;
                        this.xls_document.AddCellData(0, contador_file, CabFecha, false);
                        this.xls_document.AddCellData(2, contador_file, CabTotal, false);
                        this.xls_document.AddCellData(3, contador_file, Total, false, "#,0.0000");
                        Total = 0;
                        contador_file = contador_file + 3;

                    }

                    //RELLENO DE CABECERAS
                    _logger.Debug("Cabeceras");
                    this.xls_document.AddCellData(0, contador_file, nombreComunidad, true);

                    string usuario = rs["apellido1"].ToString() + " " + rs["apellido2"].ToString() + " " + rs["nombre"].ToString();
                    string cod_usuario = rs["codigo_usuario"].ToString();
                    this.xls_document.AddCellData(3, contador_file, cod_usuario, false);
                    contador_file++;


                    DateTime _fecha = DateTime.Now;
                    this.xls_document.AddCellData(0, contador_file, _fecha.ToShortDateString(), true);
                    this.xls_document.AddCellData(3, contador_file, usuario, false);

                    // Two increments leave one blank row between the name row and the column
                    // labels.
                    contador_file++;
                    contador_file++;



                    this.xls_document.AddCellData(0, contador_file, CabLinea, true);
                    this.xls_document.AddCellData(1, contador_file, CabHidrante, true);
                    this.xls_document.AddCellData(2, contador_file, CabDemanda, true);
                    this.xls_document.AddCellData(3, contador_file, CabSupRiego, true);
                    contador_file = contador_file + 1;
                }

                string desc_linea = rs["linea"].ToString();
                string desc_hidrante = rs["hidrante"].ToString();
                double sup_agricola = 0;
                double sup_precario = 0;

                // An empty value is not parsed and counts as 0. Only the agricultural surface is
                // added to the block total.
                if (rs["sum_uso_agricola_superficie"].ToString().Length > 0)
                {
                    sup_agricola = double.Parse(rs["sum_uso_agricola_superficie"].ToString());
                    Total = Total + sup_agricola;
                }
                if (rs["sum_uso_precario_superficie"].ToString().Length > 0)
                {
                    sup_precario = double.Parse(rs["sum_uso_precario_superficie"].ToString());

                }
                // Column 2, under the demand label, is left empty in data rows. The surface goes
                // to column 3 as a number with a cell format, not as formatted text.
                this.xls_document.AddCellData(0, contador_file, desc_linea, false);
                this.xls_document.AddCellData(1, contador_file, desc_hidrante, false);
                this.xls_document.AddCellData(3, contador_file, sup_agricola, false, "#,0.0000");

                i_user_prev = i_user;
                contador_file++;

            }
            // Writes the last block's footer, using literal labels rather than CabFecha and
            // CabTotal. With no rows at all it still runs: the counter goes from 1 to 4 and a
            // total of 0 is written there.
            contador_file = contador_file + 3;
            this.xls_document.AddCellData(0, contador_file, "Data:", false);
            this.xls_document.AddCellData(2, contador_file, "Total:", false);
            this.xls_document.AddCellData(3, contador_file, Total, false, "#,0.0000");
        }

        /// <summary>
        /// Order matters: GenerarNombrePdf creates the document, AbrirPdf must come before any
        /// table is added, and CerrarPdf finishes the file after filling.
        /// </summary>
        public String GenerarPdf(string tipo_usuario, string where)
        {
            _logger.Debug("GenerarPdf Has Usuario Linea");
            this.GenerarNombrePdf("HasUsuarioLineaDemanda");

            _logger.Debug("Cabecera");


            _logger.Debug("Abrir pdf");
            this.pdf_documento.AbrirPdf();


            _logger.Debug("Recuperar Datos");
            // Unlike the xls order, usuario.id is not a sort key here, so only the name columns
            // keep one user's rows together.
            string orderBy = "usuario.apellido1, usuario.apellido2, usuario.nombre, linea_hidraulica.nombre";
            recuperarDatosListado(tipo_usuario, where, orderBy);

            _logger.Debug("Rellenar Pdf");
            this.RellenarPdf();

            _logger.Debug("Cerrar Pdf");
            this.pdf_documento.CerrarPdf();

            _logger.Debug("Devolver nombre de fichero");
            return this.nameFilePdf;
        }

        /// <summary>
        /// For each user it writes a header table, then a four-column data table that stays open
        /// while that user's rows are added. On the next user change, or after the last row, it
        /// appends spacing and a total row and closes the table. Every user after the first starts
        /// on a new page. With no rows, only the community name and date are written.
        /// </summary>
        private void RellenarPdf()
        {
            float[] anchotabla;

            Hashtable rs;
            int i_user_prev = 0;
            int i_user = 0;
            int tabla;
            // Handle of the current user's data table. It is shared across loop iterations and is
            // closed only at the next user change or after the loop.
            int tablaFiltros = 0;
            ArrayList row;
            ArrayList aligns;
            double Total = 0;

            this.pdf_documento.SetTamanyoFuenteGrande();



            for (int i = 0; i < rsQuery.Count; i++)
            {
                rs = (Hashtable)rsQuery[i];
                i_user = Convert.ToInt32(rs["idusuario"].ToString());

                if (i_user != i_user_prev)
                {
                    if (i_user_prev > 0)
                    {
                        // Four blank borderless rows of spacing before the footer.
                        for (int j = 0; j < 4; j++)
                        {
                            row = new ArrayList();
                            row.Add(this.pdf_documento.CrearDatosCelda(" "));
                            row.Add(this.pdf_documento.CrearDatosCelda(" "));
                            row.Add(this.pdf_documento.CrearDatosCelda(" "));
                            row.Add(this.pdf_documento.CrearDatosCelda(" "));
                            pdf_documento.SetColorCelda("blanco");
                            this.pdf_documento.CrearCeldasSinBorde(tablaFiltros, row);
                        }

                        row = new ArrayList();
                        row.Add(this.pdf_documento.CrearDatosCelda(CabFecha + ":"));
                        row.Add(this.pdf_documento.CrearDatosCelda(" "));
                        row.Add(this.pdf_documento.CrearDatosCelda(" "));
                        // The total is formatted with the Spanish culture, so 1234.5 shows as
                        // 1.234,5000.
                        row.Add(this.pdf_documento.CrearDatosCelda(CabTotal + ": " + Total.ToString("#,0.0000", cultura)));
                        pdf_documento.SetColorCelda("blanco");
                        this.pdf_documento.CrearCeldasSinBorde(tablaFiltros, row);

                        this.pdf_documento.CerrarTabla(tablaFiltros);

                        Total = 0;
                        // Closing the table before the page break keeps the next user's header at
                        // the top of a fresh page.
                        this.pdf_documento.NuevaPagina();

                    }
                    // Two-column outer table, half width each. Community data goes on the left and
                    // user data on the right.
                    tabla = this.pdf_documento.CrearTabla(2);
                    anchotabla = new float[] { 50, 50 };
                    this.pdf_documento.setAnchoDeColumnasTabla(tabla, anchotabla);
                    aligns = new ArrayList();
                    aligns.Add("izquierda");
                    aligns.Add("izquierda");
                    this.pdf_documento.SetAlignTabla(tabla, aligns);


                    // Inner one-column table holding the community name and today's date.
                    int tablaComunidad = this.pdf_documento.CrearTabla(1);
                    anchotabla = new float[] { 100 };
                    this.pdf_documento.setAnchoDeColumnasTabla(tablaComunidad, anchotabla);
                    aligns.Add("izquierda");
                    this.pdf_documento.SetAlignTabla(tablaComunidad, aligns);

                    ArrayList cabecera = new ArrayList();
                    cabecera.Add(this.pdf_documento.CrearDatosCelda(obj_comunidad.GetNombre()));
                    this.pdf_documento.SetColorCelda("blanco");
                    this.pdf_documento.SetTamanyoFuente(9);
                    pdf_documento.CrearCeldasSinBorde(tablaComunidad, cabecera);


                    DateTime _fecha = DateTime.Now;
                    cabecera = new ArrayList();
                    cabecera.Add(this.pdf_documento.CrearDatosCelda(_fecha.ToShortDateString()));
                    this.pdf_documento.SetColorCelda("blanco");
                    pdf_documento.CrearCeldasSinBorde(tablaComunidad, cabecera);


                    // Inner one-column table holding the user code and full name.
                    int tablaUser = this.pdf_documento.CrearTabla(1);
                    anchotabla = new float[] { 100 };
                    this.pdf_documento.setAnchoDeColumnasTabla(tablaUser, anchotabla);
                    aligns.Add("izquierda");
                    ArrayList fila = new ArrayList();
                    fila.Add(this.pdf_documento.CrearDatosCelda(rs["codigo_usuario"].ToString()));
                    this.pdf_documento.SetColorCelda("blanco");
                    pdf_documento.CrearCeldasSinBorde(tablaUser, fila);


                    fila = new ArrayList();
                    fila.Add(this.pdf_documento.CrearDatosCelda(rs["apellido1"].ToString() + " " + rs["apellido2"].ToString() + " " + rs["nombre"].ToString()));
                    this.pdf_documento.SetColorCelda("blanco");
                    pdf_documento.CrearCeldasSinBorde(tablaUser, fila);


                    fila = new ArrayList();
                    // Each inner table becomes a single cell of the outer row, so both must be
                    // filled before this row is built. The outer table is closed right after.
                    fila.Add(this.pdf_documento.CrearDatosCelda(this.pdf_documento.GetTabla(tablaComunidad)));
                    fila.Add(this.pdf_documento.CrearDatosCelda(this.pdf_documento.GetTabla(tablaUser)));

                    pdf_documento.CrearCeldasSinBorde(tabla, fila);
                    this.pdf_documento.CerrarTabla(tabla);

                    //FIN CABECERAS

                    i_user_prev = i_user;


                    // Data table columns for line, hydrant, demand and surface, with widths
                    // summing to 100.
                    tablaFiltros = this.pdf_documento.CrearTabla(4);
                    anchotabla = new float[] { 25, 25, 30, 20 };
                    this.pdf_documento.setAnchoDeColumnasTabla(tablaFiltros, anchotabla);
                    aligns = new ArrayList();
                    aligns.Add("izquierda");
                    aligns.Add("izquierda");
                    aligns.Add("izquierda");
                    aligns.Add("izquierda");
                    this.pdf_documento.SetAlignTabla(tablaFiltros, aligns);

                    row = new ArrayList();

                    row.Add(this.pdf_documento.CrearDatosCelda(CabLinea, " "));
                    row.Add(this.pdf_documento.CrearDatosCelda(CabHidrante, " "));
                    row.Add(this.pdf_documento.CrearDatosCelda(CabDemanda, " "));
                    row.Add(this.pdf_documento.CrearDatosCelda(CabSupRiego, " "));

                    pdf_documento.SetColorCelda("blanco");
                    // Label row drawn with bottom borders only, like the data rows that follow.
                    this.pdf_documento.CrearCeldasBordesAbajo(tablaFiltros, row);
                }



                string desc_linea = rs["linea"].ToString();
                string desc_hidrante = rs["hidrante"].ToString();
                double sup_agricola = 0;
                double sup_precario = 0;

                if (rs["sum_uso_agricola_superficie"].ToString().Length > 0)
                {
                    sup_agricola = double.Parse(rs["sum_uso_agricola_superficie"].ToString());
                    Total = Total + sup_agricola;
                }
                if (rs["sum_uso_precario_superficie"].ToString().Length > 0)
                {
                    sup_precario = double.Parse(rs["sum_uso_precario_superficie"].ToString());

                }



                row = new ArrayList();

                row.Add(this.pdf_documento.CrearDatosCelda(desc_linea));
                row.Add(this.pdf_documento.CrearDatosCelda(desc_hidrante));
                // The demand column is left blank in every data row.
                row.Add(this.pdf_documento.CrearDatosCelda(" "));
                row.Add(this.pdf_documento.CrearDatosCelda(sup_agricola.ToString("#,0.0000", cultura)));


                pdf_documento.SetColorCelda("blanco");
                this.pdf_documento.CrearCeldasBordesAbajo(tablaFiltros, row);

            }

            //Fin rcorrer rsQuery
            if (rsQuery.Count > 0)
            {
                for (int j = 0; j < 4; j++)
                {
                    row = new ArrayList();
                    row.Add(this.pdf_documento.CrearDatosCelda(" "));
                    row.Add(this.pdf_documento.CrearDatosCelda(" "));
                    row.Add(this.pdf_documento.CrearDatosCelda(" "));
                    row.Add(this.pdf_documento.CrearDatosCelda(" "));
                    pdf_documento.SetColorCelda("blanco");
                    this.pdf_documento.CrearCeldasSinBorde(tablaFiltros, row);
                }

                row = new ArrayList();
                row.Add(this.pdf_documento.CrearDatosCelda(CabFecha + ": "));
                row.Add(this.pdf_documento.CrearDatosCelda(" "));
                row.Add(this.pdf_documento.CrearDatosCelda(" "));
                row.Add(this.pdf_documento.CrearDatosCelda(CabTotal + ": " + Total.ToString("#,0.0000", cultura)));
                pdf_documento.SetColorCelda("blanco");
                this.pdf_documento.CrearCeldasSinBorde(tablaFiltros, row);

                this.pdf_documento.CerrarTabla(tablaFiltros);
            }
            else
            {
                // Empty result: only a one-column table with community name and date, and no user
                // block or total.
                tabla = this.pdf_documento.CrearTabla(1);
                anchotabla = new float[] { 100 };
                this.pdf_documento.setAnchoDeColumnasTabla(tabla, anchotabla);
                aligns = new ArrayList();
                aligns.Add("izquierda");
                aligns.Add("izquierda");
                this.pdf_documento.SetAlignTabla(tabla, aligns);



                ArrayList cabecera = new ArrayList();
                cabecera.Add(this.pdf_documento.CrearDatosCelda(obj_comunidad.GetNombre()));
                this.pdf_documento.SetColorCelda("blanco");
                this.pdf_documento.SetTamanyoFuente(9);
                pdf_documento.CrearCeldasSinBorde(tabla, cabecera);


                DateTime _fecha = DateTime.Now;
                cabecera = new ArrayList();
                cabecera.Add(this.pdf_documento.CrearDatosCelda(_fecha.ToShortDateString()));
                this.pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tabla, cabecera);

                this.pdf_documento.CerrarTabla(tabla);
            }



        }

        /// <summary>
        /// Builds the query from fixed select, from, where and group by parts, adds the role
        /// condition and the optional user-id filter, then runs it and replaces rsQuery.
        /// </summary>
        private void recuperarDatosListado(string tipo_usuario, string where, String orderBy)
        {
            // Grouping by every other selected column yields one row per user, line and hydrant,
            // with the agricultural and precarious surfaces summed within that group.
            String _select = " unidad_gestion.nombre as unidad, linea_hidraulica.id, linea_hidraulica.nombre as linea, punto_hidrante.nombre as hidrante, usuario.id as idusuario, usuario.codigo_usuario,usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.calle_numero, usuario.telefono, usuario.segundo_telefono, sum(uso_agricola.superficie),";
            _select += " sum(uso_precario.superficie) ";

            String _from = " unidad_gestion, linea_hidraulica, secundario_linea, secundario_toma, punto_hidrante, rel_hidrante_parcela, parcela,";
            // Left joins keep uses that have no agricultural or precarious record. The inner join
            // on uso_activo limits the rows to uses that have an active entry.
            _from += " uso left join uso_agricola ON uso.id = uso_agricola.id_uso left join uso_precario ON uso.id = uso_precario.id_uso inner join uso_activo ON uso.id = uso_activo.id_uso, usuario";

            String _where = " unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND secundario_linea.id = secundario_toma.id_secundario_linea ";
            _where += " AND secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante AND";
            // Excludes hydrants whose contador flag is true. The clause ends in AND, so a role
            // condition must always be appended.
            _where += " parcela.id = uso.id_parcela AND punto_hidrante.contador = false AND";


            String _group_by = "unidad_gestion.nombre, linea_hidraulica.id, linea_hidraulica.nombre, punto_hidrante.nombre, usuario.apellido1, usuario.apellido2, usuario.id, usuario.nombre, usuario.calle_numero, usuario.telefono, usuario.segundo_telefono, usuario.codigo_usuario";

            String _orderBy = orderBy;

            // tipo_usuario must be one of these four values, because only they complete the
            // trailing AND of the base clause.
            switch (tipo_usuario)
            {
                case "propietario":
                    _where += " usuario.id = parcela.id_usuario_propietario";
                    break;
                case "usuario_arrendatario":
                    _where += " uso.id = uso_activo.id_uso AND uso.id_usuario_arrendatario = usuario.id";
                    break;
                case "usuario_agua":
                    _where += " uso.id = uso_activo.id_uso AND uso.id_usuario_agua = usuario.id";
                    break;
                case "usuario_gastos":
                    _where += " uso.id = uso_activo.id_uso AND uso.id_usuario_gastos = usuario.id";
                    break;
            }

            // Each piece is trimmed and parsed as a long, and non-numeric pieces are skipped, so
            // only parsed numbers are written into the SQL text. For example "12; 7;x" appends "
            // AND ( usuario.id = 12 OR usuario.id = 7)".
            if(where.Length > 0){
                 string[] array = where.Split(';');
                String sep = " ";                

                _where += " AND (";
                foreach (String uid in array)
                {
                    long id;
                    if (!long.TryParse(uid.Trim(), out id))
                        continue;
                    _where = _where + sep + "usuario.id = " + id;
                    sep = " OR ";

                }
                // sep is still a space only if no piece parsed, and then the group becomes "(
                // false)", which matches no rows.
                if (sep == " ")
                    _where += " false";
                _where += ")";
            }
            

            // All parts are set on the inherited database helper before EjecutaSelect runs them.
            database.SetSelect(_select);
            database.SetFrom(_from, "", "");
            database.SetWhere(_where);
            database.SetGroupBy(_group_by);
            database.SetOrderBy(_orderBy);
            this.rsQuery = database.EjecutaSelect();
        }
    }
}
