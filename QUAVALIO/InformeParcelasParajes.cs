/*
 * Builds a report of land parcels grouped by "paraje" and writes it to a timestamped file in the
 * temporary folder, as a PDF or as a spreadsheet. The constructor loads the column labels from an
 * XML resource and the community name for the page header. Each public Generar method creates the
 * output file, calls recuperarDatosListado to fill rsQuery from a join of users, parcels,
 * municipalities and parajes, then writes the rows and closes the file. The order matters: rsQuery
 * is shared state, so the query must run before the rows are rendered, and only the bare file name
 * is returned to the caller.
 */
using System;
using System.Collections;
using System.Globalization;
using QUAVALIO;
using log4net;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace QUAVALIO 
{
	////<summary>
    ////	<c>InformeParcelasParajes</c>
	////</summary>
	public class InformeParcelasParajes : CapaNegocioBase 
    {  

        private static readonly ILog _logger = LogManager.GetLogger("InformeParcelasParajes");
        /// <summary>
        /// Culture used by RellenarPdf to format surfaces: with "#,0.0000", 12345.5 becomes
        /// "12.345,5000".
        /// </summary>
        private IFormatProvider cultura;
        /// <summary>
        /// Rows from the last query, each a Hashtable keyed by the column aliases in
        /// recuperarDatosListado; it stays null until a Generar method has run the query.
        /// </summary>
        private ArrayList rsQuery;
        /// <summary>
        /// Header labels; all but CabTitulo's initial value come from InformeParcelasParajes.xml
        /// for language "es".
        /// </summary>
        private string CabTitulo;
        private string CabComunidad;
        private string CabApellidos;
        private string CabNombre;
        private string CabSupCatastral;
        private string CabSupRiego;
        private string CabSupPrecario;
        private string CabNombreMunicipio;
        private string CabNombreParaje;
        private string CabPoligono;
        private string CabParcela;
        private string CabSubparcela;

        /// <summary>
        /// Created once in the constructor; every GenerarPDF call points it at a new file through
        /// CrearPdf.
        /// </summary>
        private Pdf pdf_documento;
        private string file_pdf;
        private string nameFilePdf;

        private UtilidadesExcel xls_document;
        private string nameFileXls;
        private string file_xls;

        /// <summary>
        /// Filled in the constructor with a leading space and passed to the page header next to the
        /// title.
        /// </summary>
        private string nombreComunidad = "";

        public InformeParcelasParajes()
        {
            string file = "InformeParcelasParajes.xml";
            cultura = new CultureInfo("es-ES", true);
			string idioma = "es";
			CabTitulo = "Expediente de Usuario";
            CabComunidad = Utilidades.GetCadenaXml(file, idioma, "CabComunidad");
            CabTitulo = Utilidades.GetCadenaXml(file, idioma, "CabTitulo");
            CabNombre = Utilidades.GetCadenaXml(file, idioma, "CabNombre");
            CabApellidos = Utilidades.GetCadenaXml(file, idioma, "CabApellidos");
            CabSupCatastral = Utilidades.GetCadenaXml(file, idioma, "CabSupCatastral");
            CabSupRiego = Utilidades.GetCadenaXml(file, idioma, "CabSupRiego");
            CabSupPrecario = Utilidades.GetCadenaXml(file, idioma, "CabSupPrecario");
            CabNombreMunicipio = Utilidades.GetCadenaXml(file, idioma, "CabNombreMunicipio");
            CabNombreParaje = Utilidades.GetCadenaXml(file, idioma, "CabNombreParaje");
            CabPoligono = Utilidades.GetCadenaXml(file, idioma, "CabPoligono");
            CabParcela = Utilidades.GetCadenaXml(file, idioma, "CabParcela");
            CabSubparcela = Utilidades.GetCadenaXml(file, idioma, "CabSubparcela");
            pdf_documento = new Pdf();

            Comunidad comunidad = new Comunidad();
            comunidad.LoadComunidad();
            nombreComunidad = " " + comunidad.GetNombre();
		}

        private void GenerarNombreExcel(string informe)
        {
            // The name is the report name plus day, month, year, an underscore and the 24-hour
            // time to the second, so two calls in the same second get the same name.
            nameFileXls = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx";
            file_xls = Utilidades.GetPathTmp() + nameFileXls;
            _logger.Info("Ya genero el nombre y antes de generar documento xls " + file_xls);
            xls_document = new UtilidadesExcel();
            xls_document.SetNameFileXls(file_xls);
            _logger.Info("inicializado documento excel");
        }

        /// <summary>
        /// Returns only the file name; the full path is the temporary folder from
        /// Utilidades.GetPathTmp plus this name.
        /// </summary>
        public string GenerarXls(string where)
        {
            _logger.Debug("GenerarXls InformeParcelasParajes");
            GenerarNombreExcel("InformeParcelasParajes");

            xls_document.AddSheet("InformeParcelasParajes");

            _logger.Debug("Recuperar Datos");
            recuperarDatosListado(where);
            _logger.Debug("Rellenar Xls");
            RellenarXls();
            _logger.Debug("Cerrar Xls");
            xls_document.SaveExcelFile();
            
            _logger.Debug("Devolver nombre de fichero");
            return (nameFileXls);
        }

        private void RellenarXls()
        {
        }

        private void GenerarNombrePdf(string informe)
        {
            nameFilePdf = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
            file_pdf = Utilidades.GetPathTmp() + nameFilePdf;
            _logger.Info("Ya genero el nombre y antes de generar documento pdf " + file_pdf);
            pdf_documento.CrearPdf(file_pdf);
            _logger.Info("Documento pdf creado en pdf_documento");
        }

        /// <summary>
        /// Steps run in a fixed order: create the file, attach the header, open, query, write rows,
        /// close; rows are written only between AbrirPdf and CerrarPdf.
        /// </summary>
        public string GenerarPDF(string where)
        {
            _logger.Debug("GenerarPdf InformeParcelasParajes");
            GenerarNombrePdf("InformeParcelasParajes");

            _logger.Debug("Cabecera");
            // The header carries the title, the community name and the culture, plus the table
            // header set up by setCabeceraTabla.
            CabeceraInforme hfi = new CabeceraInforme();
            hfi.GenerateCabecera(CabTitulo, nombreComunidad, cultura);
            hfi.setCabeceraTabla();
            pdf_documento.SetHeaderFooter(hfi); 

            _logger.Debug("Abrir pdf");
            pdf_documento.AbrirPdf();
            _logger.Debug("Recuperar Datos");
            recuperarDatosListado(where);
            _logger.Debug("Rellenar Pdf");
            RellenarPdf();
            _logger.Debug("Cerrar Pdf");
            pdf_documento.CerrarPdf();
            
            _logger.Debug("Devolver nombre de fichero");
            return (nameFilePdf);
        }

        /// <summary>
        /// Walks rsQuery in order and starts a new section each time idparaje changes: a grey
        /// one-cell table with the paraje name, then an 8-column table whose first row holds the
        /// labels. This only groups correctly because the query orders rows by paraje name.
        /// </summary>
        private void RellenarPdf()
        {
            int idJunta = 0;
            // Zero stands for "no paraje yet", so the first row's paraje is always treated as a
            // change unless its id is 0.
            int idJuntaEnCurso = 0;
            int tabla = 0;
            int tabla2 = 0;
            bool pintarCabecera = true;

            float[] widthsP = null;
            ArrayList align = new ArrayList();
            Hashtable ht;
            ArrayList ar = new ArrayList();
            ArrayList ar2 = new ArrayList();

            pdf_documento.SetTamanyoFuenteMedia();

            for (int i = 0; i < rsQuery.Count; i++)
            {
                ht = (Hashtable)(rsQuery[i]);

                //Cabecera por paraje
                idJunta = Convert.ToInt32(ht["idparaje"].ToString());
                if (idJunta != idJuntaEnCurso)
                {
                    // Only from the second paraje on: the open table of the previous paraje is
                    // closed and a page break is added, so each paraje starts on its own page.
                    if (idJuntaEnCurso != 0)
                    {//Cerrar la taba anterior y saltar de página
                        pdf_documento.CerrarTabla(tabla, 1);
                        pdf_documento.NuevaPagina();
                        pintarCabecera = true;
                    }

                    idJuntaEnCurso = idJunta;

                    ar2 = new ArrayList();
                    tabla2 = pdf_documento.CrearTabla(1);
                    ar2.Add(pdf_documento.CrearDatosCelda(ht["paraje"].ToString(), ""));

                    pdf_documento.SetColorCelda("gris");
                    pdf_documento.CrearCeldasSinBorde(tabla2, ar2);
                    pdf_documento.CerrarTabla(tabla2);
                }
                if (pintarCabecera)
                {//Anchos que quiero formatear
                    pintarCabecera = false;
                    // Relative widths adding up to 100: 30 for the name, 18 for the municipality,
                    // 8 and 8 for polygon and parcel, 9 each for subparcel and the three surfaces.
                    widthsP = new float[] { 30f, 18f, 8f, 8f, 9f, 9f, 9f, 9f };

                    tabla = pdf_documento.CrearTabla(8);

                    align.Add("izquierda");
                    align.Add("izquierda");
                    align.Add("centro");
                    align.Add("centro");
                    align.Add("centro");
                    align.Add("centro");
                    align.Add("centro");
                    align.Add("centro");

                    pdf_documento.setAnchoDeColumnasTabla(tabla, widthsP);
                    pdf_documento.SetAlignTabla(tabla, align);

                    ar = new ArrayList();
                    pdf_documento.SetColorCelda("blanco");
                    // Label row, built in the same column order as the data cells below.
                    ar.Add(pdf_documento.CrearDatosCelda(CabApellidos + " " + CabNombre, ""));
                    ar.Add(pdf_documento.CrearDatosCelda(CabNombreMunicipio, ""));
                    ar.Add(pdf_documento.CrearDatosCelda(CabPoligono, ""));
                    ar.Add(pdf_documento.CrearDatosCelda(CabParcela, ""));
                    ar.Add(pdf_documento.CrearDatosCelda(CabSubparcela, ""));
                    ar.Add(pdf_documento.CrearDatosCelda(CabSupCatastral, ""));
                    ar.Add(pdf_documento.CrearDatosCelda(CabSupRiego, ""));
                    ar.Add(pdf_documento.CrearDatosCelda(CabSupPrecario, ""));
                    pdf_documento.CrearCeldasSinBorde(tabla, ar);
                }

                ar = new ArrayList();
                string nombrecompleto;

                // Full name as first surname, second surname and given name, separated by spaces.
                nombrecompleto = ht["apellido1"].ToString() + " " + ht["apellido2"].ToString() + " " + ht["nombre"].ToString();

                ar.Add(pdf_documento.CrearDatosCelda(nombrecompleto));
                ar.Add(pdf_documento.CrearDatosCelda(ht["municipio"].ToString()));
                ar.Add(pdf_documento.CrearDatosCelda(ht["poligono"].ToString()));
                ar.Add(pdf_documento.CrearDatosCelda(ht["parcela"].ToString()));
                ar.Add(pdf_documento.CrearDatosCelda(ht["subparcela"].ToString()));

                // Values are read with the current culture and written with the es-ES culture in
                // cultura.
                double sup_catastral = double.Parse(ht["sup_catastral"].ToString());
                double sup_riego = double.Parse(ht["sup_riego"].ToString());
                double sup_precario = double.Parse(ht["sup_precario"].ToString());

                // Each surface shows four decimals, e.g. 0.5 becomes "0,5000".
                ar.Add(pdf_documento.CrearDatosCelda(sup_catastral.ToString("#,0.0000", cultura)));
                ar.Add(pdf_documento.CrearDatosCelda(sup_riego.ToString("#,0.0000", cultura)));
                ar.Add(pdf_documento.CrearDatosCelda(sup_precario.ToString("#,0.0000", cultura)));


                pdf_documento.CrearCeldasBordesAbajo(tabla, ar);
                
            }
            // Closes the last paraje's table, which the loop never closes because no later paraje
            // follows it.
            pdf_documento.CerrarTabla(tabla, 1);
            
        }

        /// <summary>
        /// Builds the query in parts for the database helper; the joins go in the WHERE clause, so
        /// only parcels with a matching user, municipality and paraje are returned.
        /// </summary>
        private void recuperarDatosListado(string where)
        {
               string campos = "usuario.id as idusuario, usuario.apellido1, usuario.apellido2, usuario.nombre,";
               campos += " parcela.poligono, parcela.parcela, parcela.subparcela, parcela.sup_catastral, parcela.sup_riego, parcela.sup_precario,";
               campos += " municipio.nombre as municipio, paraje.nombre as paraje, paraje.id as idparaje";
               string tablas = "usuario, parcela, municipio, paraje";
               string joins = " usuario.id = parcela.id_usuario_propietario AND parcela.id_municipio = municipio.id AND parcela.id_paraje = paraje.id ";
               // Sorting by paraje name first keeps each paraje's rows together for RellenarPdf,
               // then by surname and name inside it.
               string orderby = "paraje.nombre, usuario.apellido1, usuario.apellido2, usuario.nombre";

                // An empty string selects every owner. Otherwise it is a semicolon list of user
                // ids; entries that do not parse as integers are skipped, so "12; 7;x" adds " AND
                // ( usuario.id = 12 OR usuario.id = 7)".
                if (where.Length > 0)
                {
                    string[] splstring = where.Split(';');
                    string and = " ";
                    joins += " AND (";
                    foreach (string usuarios in splstring)
                    {
                        long idUsuario;
                        // Only values parsed as long go into the SQL text, written back with the
                        // invariant culture.
                        if (!long.TryParse(usuarios.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out idUsuario))
                            continue;
                        joins += and + "usuario.id = " + idUsuario.ToString(CultureInfo.InvariantCulture);
                        and = " OR ";
                    }
                    joins += ")";
                }
                database.SetSelect(campos);
                database.SetFrom(tablas, "", "");
                database.SetWhere(joins);
                database.SetOrderBy(orderby);
                // Replaces any earlier result, so each Generar call renders only its own query.
                rsQuery = database.EjecutaSelect();
        }
    }
}
