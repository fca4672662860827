/*
 * Builds per-user land-surface and vote listings as Excel or PDF files in the temporary folder,
 * and returns only the bare file name. Each public Generar method runs in the same order: create
 * the output file object, fill the shared rsQuery field with one Hashtable per result row through
 * a recuperar method, write header and rows with the matching Rellenar method, then save or close
 * the file. Owners (propietario) are summed straight from their parcels. Every other user kind
 * goes through a WITH query that left-joins five per-use subtotals onto a per-user parcel total.
 * Labels are loaded once in the constructor from an XML resource.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections;
using System.Globalization;

namespace QUAVALIO
{

    /// <summary>
    /// Summary description for UsuariosSuperficies.
    /// </summary>

    public class UsuariosSuperficies: CapaNegocioBase
    {

        /// <summary>
        /// Shared by every instance; each step of the Generar methods is logged at Debug level and
        /// the generated paths at Info level.
        /// </summary>
        private static readonly log4net.ILog _logger
            = log4net.LogManager.GetLogger("UsuariosSuperficies");

        /// <summary>
        /// Fixed es-ES culture used for every number turned into text and passed to the PDF header,
        /// so 1234.5 formatted with "#,0.0000" becomes "1.234,5000".
        /// </summary>
        IFormatProvider cultura;

        /// <summary>
        /// Result rows of the last query, each a Hashtable keyed by column name or alias. The
        /// recuperar methods overwrite it and the Rellenar methods read it, and the public methods
        /// always fetch before they fill.
        /// </summary>
        ArrayList rsQuery;
        /// <summary>
        /// Column and title labels: all of them are read in the constructor from
        /// UsuariosSuperficies.xml for language "es".
        /// </summary>
        string CabTitulo;
        /// <summary>
        /// Community name with a leading space, set in the constructor and given to every PDF
        /// header as its second text.
        /// </summary>
        string nombreComunidad = "";
        string CabComunidad;
        string CabApellidos;
        string CabNombre;
        string CabSupCatastral;
        string CabSupRiego;
        string CabSupPrecario;

        string CabIdUsuario;
        string CabNIF;
        string CabNombreMunicipio;
        string CabNombreParaje;
        string CabPoligono;
        string CabCodigoUsuario;
        string CabVotosRiego;
        string CabVotosEquiparados;
        string CabVotos;
        string CabTituloVotos;
        string CabSupGanadero;
        string CabSupIndustrial;
        string CabSupUrbano;
        string CabDireccion;
        string CabPoblacion;
        string CabProvincia;
        string CabCP;
        string CabUnidadGestion;

        /// <summary>
        /// One PDF writer for the instance, created in the constructor; GenerarNombrePdf points it
        /// at a new file for each PDF report and the fill methods build their tables on it.
        /// </summary>
        Pdf pdf_documento;
        /// <summary>
        /// Full path, temporary folder plus nameFilePdf, handed to CrearPdf; callers only get
        /// nameFilePdf back.
        /// </summary>
        string file_pdf;
        string nameFilePdf; //solo el Nombre del fichero, sin path

        /// <summary>
        /// Unlike pdf_documento, this is replaced by a new UtilidadesExcel each time
        /// GenerarNombreExcel runs.
        /// </summary>
        UtilidadesExcel xls_document;
        string nameFileXls; //solo el Nombre del fichero, sin path
        string file_xls;

        /// <summary>
        /// Fixes the culture, loads every label and reads the community name, so the instance is
        /// ready for any of the four Generar methods; building it therefore reads both the XML
        /// resource and the community data.
        /// </summary>
        public UsuariosSuperficies()
        {
            string file = "UsuariosSuperficies.xml";
            cultura = new CultureInfo("es-ES", true);
            string idioma = "es";
            // Provisional value; the XML lookup below replaces it with the CabTitulo entry.
            this.CabTitulo = "Expediente de Usuario";

            CabComunidad = Utilidades.GetCadenaXml(file, idioma, "CabComunidad");
            CabTitulo = Utilidades.GetCadenaXml(file, idioma, "CabTitulo");
            CabNombre = Utilidades.GetCadenaXml(file, idioma, "CabNombre");
            CabApellidos = Utilidades.GetCadenaXml(file, idioma, "CabApellidos");
            CabSupCatastral = Utilidades.GetCadenaXml(file, idioma, "CabSupCatastral");
            CabSupRiego = Utilidades.GetCadenaXml(file, idioma, "CabSupRiego");
            CabSupPrecario = Utilidades.GetCadenaXml(file, idioma, "CabSupPrecario");
            CabSupGanadero = Utilidades.GetCadenaXml(file, idioma, "CabSupGanadero");
            CabSupIndustrial = Utilidades.GetCadenaXml(file, idioma, "CabSupIndustrial");
            CabSupUrbano = Utilidades.GetCadenaXml(file, idioma, "CabSupUrbano");
            CabNombreMunicipio = Utilidades.GetCadenaXml(file, idioma, "CabNombreMunicipio");
            CabNombreParaje = Utilidades.GetCadenaXml(file, idioma, "CabNombreParaje");
            CabPoligono = Utilidades.GetCadenaXml(file, idioma, "CabPoligono");

            CabIdUsuario = Utilidades.GetCadenaXml(file, idioma, "CabIdUsuario");
            CabNIF = Utilidades.GetCadenaXml(file, idioma, "CabNIF");
            CabCodigoUsuario = Utilidades.GetCadenaXml(file, idioma, "CabCodigoUsuario");
            CabVotosRiego = Utilidades.GetCadenaXml(file, idioma, "CabVotosRiego");
            CabVotosEquiparados = Utilidades.GetCadenaXml(file, idioma, "CabVotosEquiparados");
            CabVotos = Utilidades.GetCadenaXml(file, idioma, "CabVotos");
            CabTituloVotos = Utilidades.GetCadenaXml(file, idioma, "CabTituloVotos");
            CabUnidadGestion = Utilidades.GetCadenaXml(file, idioma, "CabUnidadGestion");

            CabDireccion = Utilidades.GetCadenaXml(file, idioma, "CabDireccion");
            CabPoblacion = Utilidades.GetCadenaXml(file, idioma, "CabPoblacion");
            CabProvincia = Utilidades.GetCadenaXml(file, idioma, "CabProvincia");
            // The XML key for the postal-code label is CabCodigoPostal, while the field is CabCP.
            CabCP = Utilidades.GetCadenaXml(file, idioma, "CabCodigoPostal");

            pdf_documento = new Pdf();
            // The community is loaded here only to get its name for the PDF headers.
            Comunidad comunidad = new Comunidad();
            comunidad.LoadComunidad();
            nombreComunidad = " " + comunidad.GetNombre();
        }

        /// <summary>
        /// The name is the report prefix, then the current time as day, month, year, an underscore
        /// and hours, minutes, seconds, then .xlsx; for example the prefix UsuariosSuperficies is
        /// followed by 8 digits, "_", 6 digits. Two calls in the same second produce the same name.
        /// A fresh UtilidadesExcel is bound to the full path, and later AddSheet and AddCellData
        /// calls write into it.
        /// </summary>
        private void GenerarNombreExcel(string informe)
        {
            nameFileXls = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx";
            file_xls = Utilidades.GetPathTmp() + nameFileXls;
            _logger.Info("Ya genero el nombre y antes de generar documento xls " + file_xls);
            xls_document = new UtilidadesExcel();
            xls_document.SetNameFileXls(file_xls);
            _logger.Info("inicializado documento excel");
        }

        /// <summary>
        /// tipo_usuario is "propietario" for owners; other values pick a uso link
        /// (usuario_arrendatario, usuario_agua, usuario_gastos). where is a ';'-separated list of
        /// user ids, or empty for all users. agrupadoPor adds grouping columns (municipio, paraje,
        /// poligono, unidad), or "comunidad" gives one row per user. The three flags add the
        /// accounting code, votes and address columns. An idSector above 0 limits parcels to that
        /// sector.
        /// </summary>
        public string GenerarXls(string tipo_usuario, string where, string agrupadoPor, bool codigoContable, bool votos, bool datosUsuario, int idSector)
        {
            _logger.Debug("GenerarXls Usuarios Superficies");

            // The sheet has to exist before RellenarXls writes its first cell.
            GenerarNombreExcel("UsuariosSuperficies");
            xls_document.AddSheet("UsuariosSuperficies");

            _logger.Debug("Recuperar Datos");
            // datosUsuario is passed to both the query and the fill, so the address keys read by
            // RellenarXls are present exactly when the flag asks for them.
            recuperarDatosListado(tipo_usuario, where, agrupadoPor, datosUsuario, idSector);
            _logger.Debug("Rellenar Xls");
            RellenarXls(tipo_usuario, agrupadoPor, codigoContable, votos, datosUsuario);

            _logger.Debug("Cerrar Xls");
            xls_document.SaveExcelFile();

            _logger.Debug("Devolver nombre de fichero");

            return nameFileXls;
        }


        /// <summary>
        /// Rellena los datos en el fichero xls segun la configuracion del mismo
        /// </summary>
        private void RellenarXls(string tipo_usuario, string agrupadoPor, bool codigoContable, bool votos, bool datosUsuario)
        {
            // The header goes in row 1 and data starts at row 2; this method never writes row 0.
            int r = 1; //fila
            Hashtable htQuery;
            int c;//columna
            string idusuario;
            // Positions of the optional columns, fixed while the header is written so that every
            // data row puts its values under the same labels; they stay 0 and are never used when
            // their flag is off.
            int columnaCodigoContable = 0;
            int columnaVotos = 0;
            int columnaDatosUsuario = 0;
            int columnaDatosUsuario1 = 0;
            int columnaDatosUsuario2 = 0;
            int columnaDatosUsuario3 = 0;
            //inserción de cabecera
            xls_document.AddCellData(0, r, this.CabIdUsuario, true);
            xls_document.AddCellData(1, r, this.CabApellidos + " " + this.CabNombre, true);
            xls_document.AddCellData(2, r, this.CabNIF, true);
            // c is the next free column; each layout block below sets it to the first column after
            // its fixed columns.
            c = 3;
            // Grouping headers: municipio, paraje and unidad take column 3, poligono takes 3
            // (municipio) and 4 (polígono), and comunidad adds none.
            if ((agrupadoPor).Equals("municipio"))
            {
                xls_document.AddCellData(3, r, this.CabNombreMunicipio, true);
                c = 4;
            }
            if ((agrupadoPor).Equals("paraje"))
            {
                xls_document.AddCellData(3, r, this.CabNombreParaje, true);
                c = 4;
            }
            if ((agrupadoPor).Equals("poligono"))
            {
                xls_document.AddCellData(3, r, this.CabNombreMunicipio, true);
                xls_document.AddCellData(4, r, this.CabPoligono, true);
                c = 5;
            }
            if ((agrupadoPor).Equals("unidad"))
            {
                xls_document.AddCellData(3, r, this.CabUnidadGestion, true);
                c = 4;
            }

            // Surface headers follow the grouping columns, starting at 3 for comunidad, 5 for
            // poligono and 4 otherwise. Owners get only catastral, riego and precario; other user
            // kinds also get ganadero, industrial and urbano. Example: poligono for a non-owner
            // puts surfaces in columns 5 to 10 and leaves c at 11.
            if ((agrupadoPor).Equals("comunidad"))
            {
                xls_document.AddCellData(3, r, this.CabSupCatastral, true);
                xls_document.AddCellData(4, r, this.CabSupRiego, true);
                xls_document.AddCellData(5, r, this.CabSupPrecario, true);
                if (!tipo_usuario.Equals("propietario"))
                {
                    xls_document.AddCellData(6, r, this.CabSupGanadero, true);
                    xls_document.AddCellData(7, r, this.CabSupIndustrial, true);
                    xls_document.AddCellData(8, r, this.CabSupUrbano, true);
                    c = 9;
                }
                else
                    c = 6;
            }
            else
            {
                if ((agrupadoPor).Equals("poligono"))
                {
                    xls_document.AddCellData(5, r, this.CabSupCatastral, true);
                    xls_document.AddCellData(6, r, this.CabSupRiego, true);
                    xls_document.AddCellData(7, r, this.CabSupPrecario, true);
                    if (!tipo_usuario.Equals("propietario"))
                    {
                        xls_document.AddCellData(8, r, this.CabSupGanadero, true);
                        xls_document.AddCellData(9, r, this.CabSupIndustrial, true);
                        xls_document.AddCellData(10, r, this.CabSupUrbano, true);
                        c = 11;
                    }
                    else
                        c = 8;
                }
                else
                {
                    // Reached by municipio, paraje and unidad, which have one grouping column, so
                    // surfaces start at column 4; example for an owner: 4, 5, 6 and c becomes 7.
                    xls_document.AddCellData(4, r, this.CabSupCatastral, true);
                    xls_document.AddCellData(5, r, this.CabSupRiego, true);
                    xls_document.AddCellData(6, r, this.CabSupPrecario, true);
                    if (!tipo_usuario.Equals("propietario"))
                    {
                        xls_document.AddCellData(7, r, this.CabSupGanadero, true);
                        xls_document.AddCellData(8, r, this.CabSupIndustrial, true);
                        xls_document.AddCellData(9, r, this.CabSupUrbano, true);
                        c = 10;
                    }
                    else
                        c = 7;
                }
            }
            // Optional columns take the next free positions in this order: accounting code, votes,
            // then the four address fields. Example: comunidad for an owner leaves c at 6, so with
            // every flag on the code is column 6, votes 7 and address 8 to 11; with only votos on,
            // votes take column 6.
            if (codigoContable)
            {
                columnaCodigoContable = c++;
                // This header and the votes header are literal text, not labels from the XML file.
                xls_document.AddCellData(columnaCodigoContable, r, "Cod Contable", true);
            }
            if (votos)
            {
                columnaVotos = c++;
                xls_document.AddCellData(columnaVotos, r, "votos", true);
            }

            // Address columns run street, postal code, town, province, the same order the data
            // loop reads calle_numero, codigo_postal, poblacion and provincia.
            if (datosUsuario)
            {
                columnaDatosUsuario = c++;
                columnaDatosUsuario1 = c++;
                columnaDatosUsuario2 = c++;
                columnaDatosUsuario3 = c++;
                xls_document.AddCellData(columnaDatosUsuario, r, this.CabDireccion, true);
                xls_document.AddCellData(columnaDatosUsuario1, r, this.CabCP, true);
                xls_document.AddCellData(columnaDatosUsuario2, r, this.CabPoblacion, true);
                xls_document.AddCellData(columnaDatosUsuario3, r, this.CabProvincia, true);
            }
            // Data rows start right below the header.
            r++;
            //insercion de datos
            for (int i = 0; i < rsQuery.Count; ++i)
            {
                // The keys read below must match the column names or aliases produced by whichever
                // query recuperarDatosListado chose for tipo_usuario.
                htQuery = ((Hashtable)rsQuery[i]);

                // A key missing from the Hashtable returns null, and calling ToString on it throws
                // NullReferenceException.
                idusuario = htQuery["idusuario"].ToString();

                // String concatenation treats null parts as empty, so a missing second surname
                // leaves only a double space.
                string nombreApellido = htQuery["apellido1"] + " " + htQuery["apellido2"] + " " + htQuery["nombre"];
                string nif = htQuery["nif"].ToString();
                // double.Parse reads the text with the thread's current culture and throws on
                // empty or non-numeric text; the non-owner query wraps each total in
                // coalesce(...,0), so those totals are never null.
                double sup_catastral = double.Parse(htQuery["sum_parcela_sup_catastral"].ToString());
                double sup_riego = double.Parse(htQuery["sum_parcela_sup_riego"].ToString());
                double sup_precario = double.Parse(htQuery["sum_parcela_sup_precario"].ToString());
                // Use surfaces stay 0 for owners, whose query has no such columns, and the owner
                // layout never writes them.
                double sup_ganadero = 0;
                double sup_industrial = 0;
                double sup_urbano = 0;
                if (!tipo_usuario.Equals("propietario"))
                {
                    sup_ganadero = double.Parse(htQuery["sum_parcela_sup_ganadero"].ToString());
                    sup_industrial = double.Parse(htQuery["sum_parcela_sup_industrial"].ToString());
                    sup_urbano = double.Parse(htQuery["sum_parcela_sup_urbano"].ToString());
                }
                // These locals only carry the grouping text into its cell; paraje is also reused
                // for the unidad value.
                string municipio = "";
                string paraje = "";
                string poligono = "";

                //asignacion de datos
                xls_document.AddCellData(0, r, idusuario, false);
                xls_document.AddCellData(1, r, nombreApellido, false);
                xls_document.AddCellData(2, r, nif, false);
                // Grouping values go in the same columns as their headers: 3 for municipio, paraje
                // and unidad, 3 and 4 for poligono.
                if ((agrupadoPor).Equals("municipio"))
                {
                    municipio = htQuery["municipio"].ToString();
                    xls_document.AddCellData(3, r, municipio, false);
                }
                if ((agrupadoPor).Equals("paraje"))
                {
                    paraje = htQuery["paraje"].ToString();
                    xls_document.AddCellData(3, r, paraje, false);
                }
                if ((agrupadoPor).Equals("poligono"))
                {
                    poligono = htQuery["poligono"].ToString();
                    municipio = htQuery["municipio"].ToString();
                    xls_document.AddCellData(3, r, municipio, false);
                    xls_document.AddCellData(4, r, poligono, false);
                }
                if ((agrupadoPor).Equals("unidad"))
                {
                    paraje = htQuery["unidad"].ToString();
                    xls_document.AddCellData(3, r, paraje, false);
                }



                // Surface cells mirror the header layout column for column. They are written as
                // numbers with the format "#,0.0000" rather than as text, so the sheet keeps
                // numeric values with four decimals shown.
                if ((agrupadoPor).Equals("comunidad"))
                {
                    xls_document.AddCellData(3, r, sup_catastral, false, "#,0.0000");
                    xls_document.AddCellData(4, r, sup_riego, false, "#,0.0000");
                    xls_document.AddCellData(5, r, sup_precario, false, "#,0.0000");
                    if (!tipo_usuario.Equals("propietario"))
                    {
                        xls_document.AddCellData(6, r, sup_ganadero, false, "#,0.0000");
                        xls_document.AddCellData(7, r, sup_industrial, false, "#,0.0000");
                        xls_document.AddCellData(8, r, sup_urbano, false, "#,0.0000");
                    }
                }
                else
                {
                    if ((agrupadoPor).Equals("poligono"))
                    {
                        xls_document.AddCellData(5, r, sup_catastral, false, "#,0.0000");
                        xls_document.AddCellData(6, r, sup_riego, false, "#,0.0000");
                        xls_document.AddCellData(7, r, sup_precario, false, "#,0.0000");
                        if (!tipo_usuario.Equals("propietario"))
                        {
                            xls_document.AddCellData(8, r, sup_ganadero, false, "#,0.0000");
                            xls_document.AddCellData(9, r, sup_industrial, false, "#,0.0000");
                            xls_document.AddCellData(10, r, sup_urbano, false, "#,0.0000");
                        }
                    }
                    else
                    {
                        xls_document.AddCellData(4, r, sup_catastral, false, "#,0.0000");
                        xls_document.AddCellData(5, r, sup_riego, false, "#,0.0000");
                        xls_document.AddCellData(6, r, sup_precario, false, "#,0.0000");
                        if (!tipo_usuario.Equals("propietario"))
                        {
                            xls_document.AddCellData(7, r, sup_ganadero, false, "#,0.0000");
                            xls_document.AddCellData(8, r, sup_industrial, false, "#,0.0000");
                            xls_document.AddCellData(9, r, sup_urbano, false, "#,0.0000");
                        }
                    }
                }
                // The optional cells use the indexes fixed while writing the header, so they land
                // under their labels whatever grouping was chosen.
                if (codigoContable)
                {
                    xls_document.AddCellData(columnaCodigoContable, r, htQuery["id_contable"].ToString(), false);
                }

                if (votos)
                {
                    // Votes are written as a number with four decimals here, while the PDF shows
                    // them as text with two.
                    double votosUsuario = double.Parse(htQuery["votos"].ToString());
                    xls_document.AddCellData(columnaVotos, r, votosUsuario, false, "#,0.0000");
                }
                if (datosUsuario)
                {
                    // These keys exist only because datosUsuario was also passed to the query,
                    // which then selects the address columns.
                    xls_document.AddCellData(columnaDatosUsuario, r, htQuery["calle_numero"].ToString(), false);
                    xls_document.AddCellData(columnaDatosUsuario1, r, htQuery["codigo_postal"].ToString(), false);
                    xls_document.AddCellData(columnaDatosUsuario2, r, htQuery["poblacion"].ToString(), false);
                    xls_document.AddCellData(columnaDatosUsuario3, r, htQuery["provincia"].ToString(), false);
                }
                r++;
            }
        }

        /// <summary>
        /// Same naming scheme as GenerarNombreExcel with a .pdf extension. It reuses the
        /// pdf_documento built in the constructor and calls CrearPdf on it; the Generar methods
        /// then register the header handler before AbrirPdf.
        /// </summary>
        private void GenerarNombrePdf(string informe)
        {
            nameFilePdf = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
            file_pdf = Utilidades.GetPathTmp() + nameFilePdf;
            _logger.Info("Ya genero el nombre y antes de generar documento pdf " + file_pdf);
            pdf_documento.CrearPdf(file_pdf);
            _logger.Info("Documento pdf creado en pdf_documento");
        }

        /// <summary>
        /// Takes the same filters as GenerarXls but has no address option: the fetch always gets
        /// datosUsuario false, and the table shows only catastral, riego and precario surfaces.
        /// </summary>
        public string GenerarPdf(string tipo_usuario, string where, string agrupadoPor, bool codigoContable, bool votos, int idSector)
        {
            _logger.Debug("GenerarPdf Usuarios Superficies");

            GenerarNombrePdf("UsuariosSuperficies");

            _logger.Debug("Cabecera");
            CabeceraInforme cabecera = new CabeceraInforme();
            string append_titulo = "";
            // Picks a title suffix by user kind; an unrecognised tipo_usuario leaves the bare
            // title. Example: usuario_agua gives CabTitulo followed by " Pag. Agua".
            switch (tipo_usuario)
            {
                case "propietario":
                    append_titulo = " Propietario";
                    break;
                case "usuario_arrendatario":
                    append_titulo = " Arrendatario";
                    break;
                case "usuario_agua":
                    append_titulo = " Pag. Agua";
                    break;
                case "usuario_gastos":
                    append_titulo = " Pag. Gastos";
                    break;
            }

            cabecera.GenerateCabecera(this.CabTitulo + append_titulo, nombreComunidad, cultura);
            cabecera.setCabeceraTabla();
            // The header object is registered as the iTextSharp page event handler before the
            // document is opened, so it is in place when the first page starts.
            pdf_documento.SetHeaderFooter((IPdfPageEvent)cabecera);
            _logger.Debug("Abrir pdf");

            pdf_documento.AbrirPdf();
            _logger.Debug("Recuperar Datos");
            // Data are fetched after the PDF has been opened; if the query throws, CerrarPdf is
            // not reached.
            recuperarDatosListado(tipo_usuario, where, agrupadoPor, false, idSector);
            _logger.Debug("Rellenar Pdf");
            this.RellenarPdf(agrupadoPor, codigoContable, votos);
            _logger.Debug("Cerrar Pdf");
            pdf_documento.CerrarPdf();
            _logger.Debug("Devolver nombre de fichero");
            return nameFilePdf;
        }
        /// <summary>
        /// Chooses the column count, widths and alignments from agrupadoPor and the two flags,
        /// writes a grey header row, then one white row per user. Each row must carry exactly as
        /// many cells as the table has columns. Example: a non-comunidad layout with both flags has
        /// name and NIF, two grouping cells, three surfaces, code and votes, which makes 9.
        /// </summary>
        private void RellenarPdf(string agrupadoPor, bool codigoContable, bool votos)
        {
            int idusuario = 0;
            int columnas = 0;
            float[] celdWidth;
            Hashtable htQuery;

            ArrayList propCeldAlign = new ArrayList();
            ArrayList propCeldaDatos = new ArrayList();

            // Every layout except comunidad reserves two grouping columns; groupings with a single
            // value fill the second one with a blank cell.
            if (!agrupadoPor.Equals("comunidad"))
            {
                if (codigoContable && votos)
                {
                    //horizontal                                        nombre, nif, municipio/paraje/poligono/unidad, poligono, riegos, precarios, ganaderos, industriales, urbanos, cod usuario, votos
                    celdWidth = new float[] { 28, 12, 13, 13, 9, 9, 9, 7, 7 };
                    // The widths array and the alignment list each get one entry per column, in
                    // column order: text columns are aligned left and numeric columns centred.
                    columnas = pdf_documento.CrearTabla(9);
                    propCeldAlign.Add("izquierda");
                    propCeldAlign.Add("izquierda");
                    propCeldAlign.Add("izquierda");
                    propCeldAlign.Add("izquierda");
                    propCeldAlign.Add("centro");
                    propCeldAlign.Add("centro");
                    propCeldAlign.Add("centro");
                    propCeldAlign.Add("centro");
                    propCeldAlign.Add("centro");
                }
                else
                    if (codigoContable || votos)
                {
                    //horizontal                                        nombre, nif, municipio/paraje/poligono/unidad, poligono, riegos, precarios, ganaderos, industriales, urbanos, cod usuario / votos
                    celdWidth = new float[] { 28, 12, 13, 13, 9, 9, 9, 7};
                    columnas = pdf_documento.CrearTabla(8);
                    propCeldAlign.Add("izquierda");
                    propCeldAlign.Add("izquierda");
                    propCeldAlign.Add("izquierda");
                    propCeldAlign.Add("izquierda");
                    propCeldAlign.Add("centro");
                    propCeldAlign.Add("centro");
                    propCeldAlign.Add("centro");
                    propCeldAlign.Add("centro");
                }
                else
                {
                    //horizontal                                        nombre, nif, municipio/paraje/poligono/unidad, poligono, riegos, precarios, ganaderos, industriales, urbanos
                    celdWidth = new float[] { 29, 13, 14, 14, 10, 10, 10 };
                    columnas = pdf_documento.CrearTabla(7);
                    propCeldAlign.Add("izquierda");
                    propCeldAlign.Add("izquierda");
                    propCeldAlign.Add("izquierda");
                    propCeldAlign.Add("izquierda");
                    propCeldAlign.Add("centro");
                    propCeldAlign.Add("centro");
                    propCeldAlign.Add("centro");
                }


            // Leading header labels for this layout; the optional code and votes headers are
            // appended after both branches so they always come last.
            propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabApellidos + " " + this.CabNombre, ""));
            propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabNIF, ""));
            if ((agrupadoPor).Equals("municipio"))
            {
                propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabNombreMunicipio, ""));
                // A single-space cell fills the unused second grouping column so the header keeps
                // the full column count.
                propCeldaDatos.Add(pdf_documento.CrearDatosCelda(" ", ""));
            }
            if ((agrupadoPor).Equals("paraje"))
            {
                propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabNombreParaje, ""));
                propCeldaDatos.Add(pdf_documento.CrearDatosCelda(" ", ""));
            }
            if ((agrupadoPor).Equals("poligono"))
            {
                propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabNombreMunicipio, ""));
                propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabPoligono, ""));
            }
            if ((agrupadoPor).Equals("unidad"))
            {
                propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabUnidadGestion, ""));
                propCeldaDatos.Add(pdf_documento.CrearDatosCelda(" ", ""));
            }
            propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabSupCatastral, ""));
            propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabSupRiego, ""));
            propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabSupPrecario, ""));
            }
            else
            {
            // The comunidad layout drops both grouping columns: 5 columns, plus one for each of
            // the two flags that is on, up to 7.
            if (codigoContable && votos)
                {
                    //horizontal                                        nombre, nif, riegos, precarios, ganaderos, industriales, urbanos, cod usuario, votos
                    celdWidth = new float[] { 35, 25, 10, 10, 10, 10, 8 };
                    columnas = pdf_documento.CrearTabla(7);
                    propCeldAlign.Add("izquierda");
                    propCeldAlign.Add("izquierda");
                    propCeldAlign.Add("centro");
                    propCeldAlign.Add("centro");
                    propCeldAlign.Add("centro");
                    propCeldAlign.Add("centro");
                    propCeldAlign.Add("centro");
                }
                else
                    if (codigoContable || votos)
                {
                    //horizontal                                        nombre, nif, riegos, precarios, ganaderos, industriales, urbanos, cod usuario / votos
                    celdWidth = new float[] { 35, 25, 10, 10, 10, 10};
                    columnas = pdf_documento.CrearTabla(6);
                    propCeldAlign.Add("izquierda");
                    propCeldAlign.Add("izquierda");
                    propCeldAlign.Add("centro");
                    propCeldAlign.Add("centro");
                    propCeldAlign.Add("centro");
                    propCeldAlign.Add("centro");
                }
                else
                {
                    //horizontal                                        nombre, nif, riegos, precarios, ganaderos, industriales, urbanos
                    celdWidth = new float[] { 40, 30, 10, 10, 10 };
                    columnas = pdf_documento.CrearTabla(5);
                    propCeldAlign.Add("izquierda");
                    propCeldAlign.Add("izquierda");
                    propCeldAlign.Add("centro");
                    propCeldAlign.Add("centro");
                    propCeldAlign.Add("centro");
                }


                propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabApellidos + " " + this.CabNombre, ""));
                propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabNIF, ""));
                propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabSupCatastral, ""));
                propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabSupRiego, ""));
                propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabSupPrecario, ""));
            }
            

            // The optional headers are added code first, then votes, the same order in which the
            // data cells are added below.
            if (codigoContable)
            {
                propCeldaDatos.Add(pdf_documento.CrearDatosCelda("Cod. Contable", ""));
            }
            if (votos)
            {
                propCeldaDatos.Add(pdf_documento.CrearDatosCelda("Votos", ""));
            }





            // Widths and alignment are applied before any cell is added; the header row gets a
            // grey background, and the font size is changed only after it, so it applies to the
            // data rows.
            pdf_documento.setAnchoDeColumnasTabla(columnas, celdWidth);
            pdf_documento.SetAlignTabla(columnas, propCeldAlign);

            pdf_documento.SetColorCelda("gris");
            pdf_documento.CeldasBordeAbajo(columnas, propCeldaDatos);
            pdf_documento.SetTamanyoFuenteMedia();

            // With an empty result the table has only the header row and is still closed.
            for (int i = 0; i < rsQuery.Count; ++i)
            {
                htQuery = ((Hashtable)rsQuery[i]);

                idusuario = Convert.ToInt32(htQuery["idusuario"]);

                // The colour is set back to white for every data row after the grey header.
                pdf_documento.SetColorCelda("blanco");
                ArrayList propCeldaDatosUsuario = new ArrayList();

                string nombreApellido = htQuery["apellido1"] + " " + htQuery["apellido2"] + " " + htQuery["nombre"];

                

                double sup_catastral = double.Parse(htQuery["sum_parcela_sup_catastral"].ToString());
                double sup_riego = double.Parse(htQuery["sum_parcela_sup_riego"].ToString());
                double sup_precario = double.Parse(htQuery["sum_parcela_sup_precario"].ToString());

                propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(nombreApellido));
                propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(htQuery["nif"].ToString()));
                if ((agrupadoPor).Equals("municipio"))
                {
                    propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(htQuery["municipio"].ToString()));
                    propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(" "));
                }
                if ((agrupadoPor).Equals("paraje"))
                {
                    propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(htQuery["paraje"].ToString()));
                    propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(" "));
                }
                if ((agrupadoPor).Equals("poligono"))
                {
                    propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(htQuery["municipio"].ToString()));
                    propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(htQuery["poligono"].ToString()));
                }
                if ((agrupadoPor).Equals("unidad"))
                {
                    propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(htQuery["unidad"].ToString()));
                    propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(" "));
                }
                // Surfaces become text with es-ES separators and four decimals: 1234.5 becomes
                // "1.234,5000".
                propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(sup_catastral.ToString("#,0.0000", cultura)));
                propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(sup_riego.ToString("#,0.0000", cultura)));
                propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(sup_precario.ToString("#,0.0000", cultura)));

                if (codigoContable)
                {
                    propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(htQuery["id_contable"].ToString()));
                }
                if (votos)
                {
                    double votosUsuario = double.Parse(htQuery["votos"].ToString());
                    // Votes get two decimals in the PDF: 1234.5 becomes "1.234,50".
                    propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(votosUsuario.ToString("#,0.00", cultura)));
                }

                // All cells of one user are handed over together as one table row.
                pdf_documento.CrearCeldasSinBorde(columnas, propCeldaDatosUsuario);
            }
            pdf_documento.CerrarTabla(columnas, 1);
        }


        /// <summary>
        /// Takes no filters: the vote list covers every user who owns at least one parcel, one row
        /// per user.
        /// </summary>
        public string GenerarVotosXls()
        {
            _logger.Debug("GenerarXls Usuarios Superficies");

            GenerarNombreExcel("VotosUsuarios");
            xls_document.AddSheet("Votos");

            _logger.Debug("Recuperar Datos");
            recuperarDatosListadoVotos();
            _logger.Debug("Rellenar Xls");
            RellenarVotosXls();

            _logger.Debug("Cerrar Xls");
            xls_document.SaveExcelFile();

            _logger.Debug("Devolver nombre de fichero");

            return nameFileXls;
        }


        /// <summary>
        /// Rellena los datos en el fichero xls segun la configuracion del mismo
        /// </summary>
        private void RellenarVotosXls()
        {
            // Same row layout as RellenarXls, with the header in row 1 and data from row 2;
            // SetBorder(true) is called before the first cell is written.
            int r = 1; //fila
            xls_document.SetBorder(true);

            //inserción de cabecera
            xls_document.AddCellData(0, r, this.CabCodigoUsuario, true);
            xls_document.AddCellData(1, r, this.CabApellidos + " " + this.CabNombre, true);
            xls_document.AddCellData(2, r, this.CabNIF, true);
            xls_document.AddCellData(3, r, this.CabSupCatastral, true);
            xls_document.AddCellData(4, r, this.CabSupRiego, true);
            xls_document.AddCellData(5, r, this.CabSupPrecario, true);
            xls_document.AddCellData(6, r, this.CabVotosRiego, true);
            xls_document.AddCellData(7, r, this.CabVotosEquiparados, true);
            xls_document.AddCellData(8, r, this.CabVotos, true);
            r++;
            //insercion de datos
            Hashtable htQuery;
            for (int i = 0; i < rsQuery.Count; ++i)
            {
                htQuery = ((Hashtable)rsQuery[i]);

                // This report identifies users by codigo_usuario instead of the internal id used
                // in the surfaces report.
                string codigo_usuario = htQuery["codigo_usuario"].ToString();

                string nombreApellido = htQuery["apellido1"] + " " + htQuery["apellido2"] + " " + htQuery["nombre"];
                string nif = htQuery["nif"].ToString();

                double sup_catastral = double.Parse(htQuery["sum_parcela_sup_catastral"].ToString());
                double sup_riego = double.Parse(htQuery["sum_parcela_sup_riego"].ToString());
                double sup_precario = double.Parse(htQuery["sum_parcela_sup_precario"].ToString());

                double votos_riego = double.Parse(htQuery["votos_riego"].ToString());
                double votos_equiparados = double.Parse(htQuery["votos_equiparados"].ToString());
                double votos = double.Parse(htQuery["votos"].ToString());

                // Unlike RellenarXls, every number is written as es-ES text rather than as a
                // numeric cell, so 12.5 becomes "12,5000" for surfaces and "12,50" for votes. The
                // first three cells pass true, as the header cells do.
                xls_document.AddCellData(0, r, codigo_usuario, true);
                xls_document.AddCellData(1, r, nombreApellido, true);
                xls_document.AddCellData(2, r, nif, true);
                xls_document.AddCellData(3, r, sup_catastral.ToString("#,0.0000", cultura), false);
                xls_document.AddCellData(4, r, sup_riego.ToString("#,0.0000", cultura), false);
                xls_document.AddCellData(5, r, sup_precario.ToString("#,0.0000", cultura), false);
                xls_document.AddCellData(6, r, votos_riego.ToString("#,0.00", cultura), false);
                xls_document.AddCellData(7, r, votos_equiparados.ToString("#,0.00", cultura), false);
                xls_document.AddCellData(8, r, votos.ToString("#,0.00", cultura), false);

                r++;
            }
        }

         /// <summary>
         /// Same open, fetch, fill and close order as GenerarPdf, with the votes title from the XML
         /// file and no filters.
         /// </summary>
         public string GenerarVotosPdf()
        {
            _logger.Debug("GenerarPdf Usuarios Votos");

            GenerarNombrePdf("VotosUsuarios");

            _logger.Debug("Cabecera");
            CabeceraInforme cabecera = new CabeceraInforme();
            cabecera.GenerateCabecera(this.CabTituloVotos, nombreComunidad, cultura);
            cabecera.setCabeceraTabla();
            pdf_documento.SetHeaderFooter((IPdfPageEvent)cabecera);
            _logger.Debug("Abrir pdf");

            pdf_documento.AbrirPdf();
            _logger.Debug("Recuperar Datos");
            recuperarDatosListadoVotos();
            _logger.Debug("Rellenar Pdf");
            this.RellenarVotosPdf();
            _logger.Debug("Cerrar Pdf");
            pdf_documento.CerrarPdf();
            _logger.Debug("Devolver nombre de fichero");
            return nameFilePdf;
        }
        private void RellenarVotosPdf()
        {
            int idusuario = 0;
            int columnas = 0;
            float[] celdWidth;
            Hashtable htQuery;

            ArrayList propCeldAlign = new ArrayList();
            ArrayList propCeldaDatos = new ArrayList();

            //horizontal                                        codigo usuario, nombre, nif, riegos, precarios, votos riego, votos equiparados, total de votos
            celdWidth = new float[] { 8, 32, 12, 8,8,8,8,8,8 };

            // Fixed layout of nine columns: code, name, NIF, three surfaces and three vote
            // figures. The widths are 8, 32, 12 and six times 8, which adds up to 100.
            columnas = pdf_documento.CrearTabla(9);

            propCeldAlign.Add("izquierda");
            propCeldAlign.Add("izquierda");
            propCeldAlign.Add("izquierda");
            propCeldAlign.Add("centro");
            propCeldAlign.Add("centro");
            propCeldAlign.Add("centro");
            propCeldAlign.Add("centro");
            propCeldAlign.Add("centro");
            propCeldAlign.Add("centro");


            propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabCodigoUsuario, ""));
            propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabApellidos + " " + this.CabNombre, ""));
            propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabNIF, ""));
            propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabSupCatastral, ""));
            propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabSupRiego, ""));
            propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabSupPrecario, ""));
            propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabVotosRiego, ""));
            propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabVotosEquiparados, ""));
            propCeldaDatos.Add(pdf_documento.CrearDatosCelda(this.CabVotos, ""));

            pdf_documento.setAnchoDeColumnasTabla(columnas, celdWidth);
            pdf_documento.SetAlignTabla(columnas, propCeldAlign);
            pdf_documento.SetColorCelda("gris");
            // The header row is written with CeldasArribaLateralExterior, not with the
            // CeldasBordeAbajo used by the surfaces PDF.
            pdf_documento.CeldasArribaLateralExterior(columnas, propCeldaDatos);
            pdf_documento.SetTamanyoFuenteMedia();

            for (int i = 0; i < rsQuery.Count; ++i)
            {
                htQuery = ((Hashtable)rsQuery[i]);
                idusuario = Convert.ToInt32(htQuery["idusuario"]);

                pdf_documento.SetColorCelda("blanco");
                ArrayList propCeldaDatosUsuario = new ArrayList();

                //Datos de filtros
                string nombreApellido = htQuery["apellido1"] + " " + htQuery["apellido2"] + " " + htQuery["nombre"];

                double sup_catastral = double.Parse(htQuery["sum_parcela_sup_catastral"].ToString());
                double sup_riego = double.Parse(htQuery["sum_parcela_sup_riego"].ToString());
                double sup_precario = double.Parse(htQuery["sum_parcela_sup_precario"].ToString());
                double votos_riego = double.Parse(htQuery["votos_riego"].ToString());
                double votos_equiparados = double.Parse(htQuery["votos_equiparados"].ToString());
                double votos = double.Parse(htQuery["votos"].ToString());
                propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(htQuery["codigo_usuario"].ToString()));
                propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(nombreApellido));
                propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(htQuery["nif"].ToString()));
                propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(sup_catastral.ToString("#,0.0000", cultura)));
                propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(sup_riego.ToString("#,0.0000", cultura)));
                propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(sup_precario.ToString("#,0.0000", cultura)));
                propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(votos_riego.ToString("#,0.00", cultura)));
                propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(votos_equiparados.ToString("#,0.00", cultura)));
                propCeldaDatosUsuario.Add(pdf_documento.CrearDatosCelda(votos.ToString("#,0.00", cultura)));
                // Every row but the last is written with CrearCeldasArribaLateral and the last
                // with UnicasCeldas. With a single user only UnicasCeldas runs, and with none the
                // table holds only the header.
                if (i < rsQuery.Count - 1)
                    pdf_documento.CrearCeldasArribaLateral(columnas, propCeldaDatosUsuario); 
                else
                    pdf_documento.UnicasCeldas(columnas, propCeldaDatosUsuario);
            }
            pdf_documento.CerrarTabla(columnas, 1);
        }

        #region Metodos para recuperar datos
        /// <summary>
        /// Establece los datos de un propietario
        /// </summary>
        private void recuperarDatosListadoPropietario(string where, string agrupadoPor, bool datosUsuario, int idSector)
        {
            //Define los campos a seleccionar
            string select_datos = "usuario.id as idusuario, usuario.apellido1, usuario.apellido2, usuario.nombre,";
            // Owner query: one row per owner, and per grouping value if any, with catastral, riego
            // and precario summed over the parcels whose id_usuario_propietario is that user. The
            // pieces are passed to the database object's SetSelect, SetFrom, SetWhere, SetGroupBy
            // and SetOrderBy before EjecutaSelect runs them.
            select_datos += " usuario.nif, ";
            // These address columns depend on the municipio_usuario and provincia joins added
            // further down under the same flag, so the two blocks have to change together.
            if (datosUsuario)
            {
                select_datos += " usuario.calle_numero, usuario.codigo_postal, municipio_usuario.nombre as poblacion, provincia.nombre as provincia,";
            }
            select_datos += " sum(parcela.sup_catastral), sum(parcela.sup_riego),";
            select_datos += " sum(parcela.sup_precario), usuario.id_contable, usuario.votos";
          
            //Define las tablas de donde se sacaran los datos
            string from_datos = "usuario, parcela";

            string where_datos = "";
            // This join is the only condition without a leading AND; every condition added later
            // is appended as " AND ...".
            where_datos += " usuario.id = parcela.id_usuario_propietario";

            string groupById = "usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif";
            if (datosUsuario)
            {
                from_datos += ", municipio municipio_usuario, provincia";
                where_datos += " AND usuario.id_municipio = municipio_usuario.id AND municipio_usuario.id_provincia = provincia.id";
                groupById += ",usuario.calle_numero, usuario.codigo_postal, municipio_usuario.nombre, provincia.nombre";
            }
            //aplicacion de filtro de sector
            if (idSector > 0)
            {
                // A sector of 0 or less means no sector filter; the value is an int, so only a
                // number is appended to the SQL.
                where_datos += " AND parcela.id_sector = " + idSector;
            }
            // Rows are sorted by first surname, second surname and name, and then by the grouping
            // value when there is one.
            string orderByCampos = "usuario.apellido1, usuario.apellido2, usuario.nombre";
            // The address municipio is joined under its own alias when datosUsuario is true, so
            // grouping by municipio or polígono joins municipio separately for the plot.
            if ((agrupadoPor).Equals("municipio"))
            {
                groupById += ", municipio.nombre";
                select_datos += ", municipio.nombre as municipio";
                from_datos += ", municipio";
                where_datos += " AND parcela.id_municipio = municipio.id";
                orderByCampos += ",municipio.nombre";
            }
            if ((agrupadoPor).Equals("paraje"))
            {
                groupById += ", paraje.nombre";
                select_datos += ", paraje.nombre as paraje";
                from_datos += ", paraje";
                where_datos += " AND parcela.id_paraje = paraje.id";
                orderByCampos += ",paraje.nombre";
            }
            if ((agrupadoPor).Equals("poligono"))
            {
                groupById += ", municipio.nombre, parcela.poligono";
                select_datos += ", municipio.nombre as municipio, parcela.poligono";
                from_datos += ", municipio";
                where_datos += " AND parcela.id_municipio = municipio.id";
                orderByCampos += ", municipio.nombre, parcela.poligono";
            }
            if ((agrupadoPor).Equals("unidad"))
            {
                groupById += ", unidad_gestion.nombre";
                select_datos += ", unidad_gestion.nombre as unidad";
                // The management unit is reached from each parcel through its hydrant link,
                // hydrant point, secondary take, secondary line and hydraulic line; as these are
                // inner joins, parcels without that chain drop out of the result.
                from_datos += ", rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, unidad_gestion";
                where_datos += " AND parcela.id = rel_hidrante_parcela.idparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea";
                where_datos += " AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND linea_hidraulica.id_unidad_gestion = unidad_gestion.id";
                orderByCampos += ",unidad_gestion.nombre";
            }

            if (where.Length > 0)
            {
                // Each id is parsed with int.TryParse, which yields 0 on failure. Example:
                // "12;7;x" appends " AND ( usuario.id = 12 OR usuario.id = 7 OR usuario.id = 0)",
                // and a trailing ';' likewise adds "usuario.id = 0".
                string[] ids_usuarios = where.Split(';');
                string op = " ";
                where_datos += " AND (";
                foreach (string idu in ids_usuarios)
                {
                    int idValor;
                    int.TryParse(idu, out idValor);
                    where_datos += op + "usuario.id = " + idValor;
                    op = " OR ";
                }
                where_datos += ")";

            }

            database.SetSelect(select_datos);

            database.SetFrom(from_datos, "", "");

            database.SetWhere(where_datos);
            database.SetGroupBy(groupById);
            database.SetOrderBy(orderByCampos);

            rsQuery = database.EjecutaSelect();

        }

        /// <summary>
        /// Returns one complete SELECT that sums one use table per user, for the uso column chosen
        /// by tipo_usuario; recuperarDatosListadoNoPropietario uses it as a CTE. tipo picks the
        /// table and column: Precario gives uso_precario.superficie; Ganadero, Industrial and
        /// Urbano give hect_equiparadas of their own uso_ table; anything else, such as "Agrícola",
        /// gives uso_agricola.superficie. Only uses listed in uso_activo are counted.
        /// </summary>
        private string createSelectForWith(string tipo, string tipo_usuario, string where, string agrupadoPor, int idSector)
        {
            bool isfiltrado = false;
            string[] ids_usuarios = null;
            if (where.Length > 0)
            {
                ids_usuarios = where.Split(';');
                isfiltrado = true;
            }

            // These are the defaults, kept for any tipo not matched below.
            string taulaGeoper = "uso_agricola";
            string campgeoper = "superficie";
            if (tipo.Equals("Precario"))
            {
                taulaGeoper = "uso_precario";
                campgeoper = "superficie";
            }
            if (tipo.Equals("Ganadero"))
            {
                taulaGeoper = "uso_ganadero";
                campgeoper = "hect_equiparadas";
            }
            if (tipo.Equals("Industrial"))
            {
                taulaGeoper = "uso_industrial";
                campgeoper = "hect_equiparadas";
            }
            if (tipo.Equals("Urbano"))
            {
                taulaGeoper = "uso_urbano";
                campgeoper = "hect_equiparadas";
            }

            //Define los campos a seleccionar
            string qsupr3 = "SELECT usuario.id as idusuario, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif,";
            // Every variant aliases its sum as superficie, so the outer query reads all five CTEs
            // the same way.
            qsupr3 += " sum(" + taulaGeoper + "." + campgeoper + ") as superficie, usuario.id_contable, usuario.votos";
            //Define las tablas de donde se sacaran los datos
            string fsupr3 = " FROM usuario, parcela, uso, uso_activo, " + taulaGeoper;
            // The chain links parcel, use, active use and the use table; the link to usuario is
            // appended right after the trailing AND by the switch below.
            string wsupr3 = " WHERE parcela.id = uso.id_parcela AND uso.id = uso_activo.id_uso AND " + taulaGeoper + ".id_uso = uso.id AND";
            // The user link depends on the user kind: uso.id_usuario_arrendatario, id_usuario_agua
            // or id_usuario_gastos.
            switch (tipo_usuario)
            {
                case "usuario_arrendatario":
                    wsupr3 += "  uso.id_usuario_arrendatario = usuario.id";
                    break;
                case "usuario_agua":
                    wsupr3 += "  uso.id_usuario_agua = usuario.id";
                    break;
                case "usuario_gastos":
                    wsupr3 += "  uso.id_usuario_gastos = usuario.id";
                    break;
                default:
                    break;
            }
            //aplicacion de filtro de sector
            if (idSector > 0)
            {
                wsupr3 += " AND parcela.id_sector = " + idSector;
            }
            
            // isfiltrado is set only after the split, and Split on a non-empty string returns at
            // least one element, so the Length check is always true here.
            if (isfiltrado && ids_usuarios.Length > 0)
            {
                string op = " ";
                wsupr3 += " AND (";
                foreach (string idu in ids_usuarios)
                {
                    int idValor;
                    int.TryParse(idu, out idValor);
                    wsupr3 += op + "usuario.id = " + idValor;
                    op = " OR ";
                }
                wsupr3 += ")";

            }
            // Grouping columns are added to both GROUP BY and the select list, so each CTE row is
            // per user and grouping value; the outer LEFT JOINs match on both.
            string groupByComun = " GROUP BY usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif";
            string orderByComun = " ORDER BY usuario.apellido1, usuario.apellido2, usuario.nombre";
            if ((agrupadoPor).Equals("municipio"))
            {
                groupByComun += ", municipio.nombre";
                qsupr3 += ", municipio.nombre as municipio";
                fsupr3 += ", municipio";
                wsupr3 += " AND parcela.id_municipio = municipio.id";
                orderByComun += ",municipio.nombre";
            }
            if ((agrupadoPor).Equals("paraje"))
            {
                groupByComun += ", paraje.nombre";
                qsupr3 += ", paraje.nombre as paraje";
                fsupr3 += ", paraje";
                wsupr3 += " AND parcela.id_paraje = paraje.id";
                orderByComun += ",paraje.nombre";
            }
            if ((agrupadoPor).Equals("poligono"))
            {
                groupByComun += ", municipio.nombre, parcela.poligono";
                qsupr3 += ", municipio.nombre as municipio, parcela.poligono";
                fsupr3 += ", municipio";
                wsupr3 += " AND parcela.id_municipio = municipio.id";
                orderByComun += ", municipio.nombre, parcela.poligono";
            }
            if ((agrupadoPor).Equals("unidad"))
            {
                groupByComun += ", unidad_gestion.nombre";
                qsupr3 += ", unidad_gestion.nombre as unidad";
                fsupr3 += ", rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, unidad_gestion";
                // In this query the hydrant link goes through uso.id_punto_hidrante and
                // rel_hidrante_parcela.idhidranteparcela, while the owner query links the hydrant
                // relation by parcela.id.
                wsupr3 += " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea";
                wsupr3 += " AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND linea_hidraulica.id_unidad_gestion = unidad_gestion.id";
                orderByComun += ", unidad_gestion.nombre";
            }

            // The pieces are joined in SELECT, FROM, WHERE, GROUP BY, ORDER BY order; each piece
            // carries its own leading keyword and space.
            string queryComun = qsupr3 + fsupr3 + wsupr3 + groupByComun + orderByComun;
            return queryComun;
        }

        /// <summary>
        /// Builds the suppar CTE: per user linked through the chosen uso column, the catastral area
        /// of the parcels with an active use, plus name, NIF, accounting code, votes and,
        /// optionally, address. The inner SELECT DISTINCT p keeps one row per parcel and user, so a
        /// parcel with several active uses for the same user adds its area once.
        /// </summary>
        private string createQueryParcelasForWith(string tipo_usuario, string where, string agrupadoPor, bool datosUsuario, int idSector)
        {
            bool isfiltrado = false;
            string[] ids_usuarios = null;
            if (where.Length > 0)
            {
                ids_usuarios = where.Split(';');
                isfiltrado = true;
            }

            // id_usuario_agua is also the column used for any tipo_usuario not matched below.
            string usr = "id_usuario_agua";

            switch (tipo_usuario)
            {
                case "usuario_arrendatario":
                    usr = "id_usuario_arrendatario";
                    break;
                case "usuario_agua":
                    usr = "id_usuario_agua";
                    break;
                case "usuario_gastos":
                    usr = "id_usuario_gastos";
                    break;
                default:
                    break;
            }
            // The outer query sums p.sup_catastral into supparcela, which the final query reads as
            // sum_parcela_sup_catastral.
            string qry_parcelas_var = "SELECT p." + usr + " as idusuario, p.apellido1, p.apellido2, p.nombre, p.nif, p.id_contable, p.votos, sum(p.sup_catastral) as supparcela";
            string from_parcelas_var = " FROM parcela INNER JOIN ";

            string query_parcelas_var = " (SELECT distinct parcela.id, uso." + usr + ", usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif, usuario.id_contable, usuario.votos,";
            // WHERE 1=1 lets the sector and user filters below all start with AND.
            query_parcelas_var += " parcela.sup_catastral FROM parcela inner join (uso inner join uso_activo on uso.id = uso_activo.id_uso inner join usuario on uso." + usr + " = usuario.id) on parcela.id = uso.id_parcela WHERE 1=1";
            if (datosUsuario)
            {
                qry_parcelas_var += ",p.calle_numero, p.codigo_postal, p.poblacion, p.provincia";
                // With addresses the whole subquery is replaced by one that also joins municipio
                // and provincia and aliases their names as poblacion and provincia, matching the
                // p.poblacion and p.provincia read above.
                query_parcelas_var = " (SELECT distinct parcela.id, uso." + usr + ", usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif, usuario.id_contable, usuario.votos, usuario.calle_numero, usuario.codigo_postal, municipio.nombre as poblacion, provincia.nombre as provincia,";
                query_parcelas_var += " parcela.sup_catastral FROM parcela inner join (uso inner join uso_activo on uso.id = uso_activo.id_uso inner join (usuario inner join (municipio inner join provincia on municipio.id_provincia = provincia.id) on usuario.id_municipio = municipio.id) on uso." + usr + " = usuario.id) on parcela.id = uso.id_parcela WHERE 1=1";
            }
            //aplicacion de filtro de sector
            if (idSector > 0)
            {
                query_parcelas_var += " AND parcela.id_sector = " + idSector;
            }
            

            if (isfiltrado && ids_usuarios.Length > 0)
            {
                string op = " ";
                query_parcelas_var += " AND (";
                foreach (string idu in ids_usuarios)
                {
                    int idValor;
                    int.TryParse(idu, out idValor);
                    query_parcelas_var += op + " uso." + usr + " = " + idValor;
                    op = " OR ";
                }
                query_parcelas_var += ")";

            }
            // This closes the derived table p. The outer query joins parcela to p again by id, so
            // the grouping tables can be joined through parcela in the outer WHERE appended below.
            query_parcelas_var += ") p on parcela.id = p.id ";

            string groupByAggr_Var = " GROUP BY  p." + usr + ",p.apellido1, p.apellido2, p.nombre, p.nif, p.id_contable, p.votos";
            if (datosUsuario)
            {
                groupByAggr_Var += ",p.calle_numero, p.codigo_postal, p.poblacion, p.provincia";
            }
            if ((agrupadoPor).Equals("municipio"))
            {
                groupByAggr_Var += ", municipio.nombre";
                qry_parcelas_var += ", municipio.nombre as municipio";
                // For grouping, FROM becomes a comma list before the INNER JOIN and the grouping
                // condition becomes the outer WHERE. Example for municipio: "... FROM municipio,
                // parcela INNER JOIN (SELECT ...) p on parcela.id = p.id  WHERE
                // parcela.id_municipio = municipio.id GROUP BY ...".
                from_parcelas_var = " FROM municipio, parcela INNER JOIN ";
                query_parcelas_var += " WHERE parcela.id_municipio = municipio.id";
            }
            if ((agrupadoPor).Equals("paraje"))
            {
                groupByAggr_Var += ", paraje.nombre";
                qry_parcelas_var += ", paraje.nombre as paraje";
                from_parcelas_var = " FROM paraje, parcela INNER JOIN";
                query_parcelas_var += " WHERE parcela.id_paraje = paraje.id";
            }
            if ((agrupadoPor).Equals("poligono"))
            {
                groupByAggr_Var += ", municipio.nombre, parcela.poligono";
                qry_parcelas_var += ", municipio.nombre as municipio, parcela.poligono";
                from_parcelas_var = " FROM municipio, parcela INNER JOIN ";
                query_parcelas_var += " WHERE parcela.id_municipio = municipio.id";
            }
            if ((agrupadoPor).Equals("unidad"))
            {
                groupByAggr_Var += ", unidad_gestion.nombre";
                qry_parcelas_var += ", unidad_gestion.nombre as unidad";
                // For unidad the outer query also joins uso by parcel, then follows the same
                // hydrant chain as createSelectForWith to reach unidad_gestion.
                from_parcelas_var = " FROM uso, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, unidad_gestion, parcela INNER JOIN ";
                query_parcelas_var += " WHERE parcela.id = uso.id_parcela AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea";
                query_parcelas_var += " AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND linea_hidraulica.id_unidad_gestion = unidad_gestion.id";
            }
            // No ORDER BY is added here; the final query orders the rows.
            string queryComun = qry_parcelas_var + from_parcelas_var + query_parcelas_var + groupByAggr_Var;
            return queryComun;
        }
        /// <summary>
        /// Establece los datos de un no propietario
        /// </summary>
        private void recuperarDatosListadoNoPropietario(string tipo_usuario, string where, string agrupadoPor, bool datosUsuario, int idSector)
        {
            // Five per-use subtotals, all built with the same user link, user filter, sector
            // filter and grouping, so their rows can be matched to suppar by user and grouping
            // value.
            string qsupr3 = createSelectForWith("Agrícola", tipo_usuario, where, agrupadoPor, idSector);
            string qsupr4 = createSelectForWith("Precario", tipo_usuario, where, agrupadoPor, idSector);
            string qsupr5 = createSelectForWith("Ganadero", tipo_usuario, where, agrupadoPor, idSector);
            string qsupr6 = createSelectForWith("Industrial", tipo_usuario, where, agrupadoPor, idSector);
            string qsupr7 = createSelectForWith("Urbano", tipo_usuario, where, agrupadoPor, idSector);

            string qry_parcelas_var = createQueryParcelasForWith(tipo_usuario, where, agrupadoPor, datosUsuario, idSector);

            // The six queries become the CTEs supagr, suppre, supga, supind, supurb and suppar of
            // one WITH statement, and the final SELECT is appended to it below.
            string qsupr7p4 = "WITH supagr AS (" + qsupr3 + "), suppre AS (";
            qsupr7p4 += qsupr4 + "), supga AS (";
            qsupr7p4 += qsupr5 + "), supind AS (";
            qsupr7p4 += qsupr6 + "), supurb AS (";
            qsupr7p4 += qsupr7 + "),";
            qsupr7p4 += " suppar AS(";
            qsupr7p4 += qry_parcelas_var + ")";

            // suppar drives the result: every user with an active-use parcel gets a row, the LEFT
            // JOINs bring in each use total, and coalesce turns a missing one into 0. supagr feeds
            // sum_parcela_sup_riego. Example: a user with only agricultural uses gets riego from
            // supagr and 0 for precario, ganadero, industrial and urbano.
            string qsupr7p2 = " SELECT suppar.idusuario, suppar.apellido1, suppar.apellido2, suppar.nombre, suppar.nif, suppar.votos, suppar.id_contable,";
            if (datosUsuario)
            {
                qsupr7p2 += " suppar.calle_numero, suppar.codigo_postal, suppar.poblacion, suppar.provincia,";
            }
            qsupr7p2 += " coalesce(suppar.supparcela,0) as sum_parcela_sup_catastral,";
            qsupr7p2 += " coalesce(supagr.superficie,0) as sum_parcela_sup_riego, coalesce(suppre.superficie,0) as sum_parcela_sup_precario, coalesce(supga.superficie,0) as sum_parcela_sup_ganadero,";
            qsupr7p2 += " coalesce(supind.superficie,0) as sum_parcela_sup_industrial, coalesce(supurb.superficie,0) as sum_parcela_sup_urbano";

            // The join conditions are built as separate strings so the grouping blocks below can
            // extend each ON clause.
            string qsupr7p = " FROM suppar LEFT JOIN suppre on suppar.idusuario = suppre.idusuario ";
            string qsupr7p1 = " LEFT JOIN supagr on supagr.idusuario = suppar.idusuario";
            string qsupr7p5 = " LEFT JOIN supga on supga.idusuario = suppar.idusuario";
            string qsupr7p6 = " LEFT JOIN supind on supind.idusuario = suppar.idusuario";
            string qsupr7p7 = " LEFT JOIN supurb on supurb.idusuario = suppar.idusuario";

            string orderByAggr = " ORDER BY suppar.apellido1, suppar.apellido2, suppar.nombre";

            // This list mirrors the final SELECT column for column, including the optional address
            // and grouping columns, and is passed with the SQL to EjecutaSelect.
            string columnsOrder = "idusuario, apellido1, apellido2, nombre, nif, votos, id_contable,";
            if (datosUsuario)
            {
                columnsOrder += " calle_numero, codigo_postal, poblacion, provincia,";
            }
            columnsOrder += " sum_parcela_sup_catastral, sum_parcela_sup_riego, sum_parcela_sup_precario, sum_parcela_sup_ganadero,";
            columnsOrder += "sum_parcela_sup_industrial, sum_parcela_sup_urbano";
            // With a grouping, each LEFT JOIN also matches the grouping value, so a user's
            // ganadero total for one municipio lands only on that municipio's row, and the
            // grouping column is appended to the select list and to the ordering.
            if ((agrupadoPor).Equals("municipio"))
            {
                qsupr7p2 += ", suppar.municipio";
                qsupr7p += " AND suppar.municipio = suppre.municipio";
                qsupr7p1 += " AND supagr.municipio = suppar.municipio";
                qsupr7p5 += " AND supga.municipio = suppar.municipio";
                qsupr7p6 += " AND supind.municipio = suppar.municipio";
                qsupr7p7 += " AND supurb.municipio = suppar.municipio";
                orderByAggr += " , suppar.municipio";
                columnsOrder += ", municipio";
            }
            if ((agrupadoPor).Equals("paraje"))
            {
                qsupr7p2 += ", suppar.paraje";
                qsupr7p += " AND suppar.paraje = suppre.paraje";
                qsupr7p1 += " AND supagr.paraje = suppar.paraje";
                qsupr7p5 += " AND supga.paraje = suppar.paraje";
                qsupr7p6 += " AND supind.paraje = suppar.paraje";
                qsupr7p7 += " AND supurb.paraje = suppar.paraje";
                orderByAggr += " , suppar.paraje";
                columnsOrder += ", paraje";
            }
            if ((agrupadoPor).Equals("poligono"))
            {
                qsupr7p2 += ", suppar.municipio, suppar.poligono";
                qsupr7p += " AND suppar.municipio = suppre.municipio AND suppar.poligono = suppre.poligono ";
                qsupr7p1 += " AND supagr.municipio = suppar.municipio AND supagr.poligono = suppar.poligono ";
                qsupr7p5 += " AND supga.municipio = suppar.municipio AND supga.poligono = suppar.poligono ";
                qsupr7p6 += " AND supind.municipio = suppar.municipio AND supind.poligono = suppar.poligono ";
                qsupr7p7 += " AND supurb.municipio = suppar.municipio AND supurb.poligono = suppar.poligono ";
                orderByAggr += " , suppar.municipio, suppar.poligono";
                columnsOrder += ", municipio, poligono";
            }
            if ((agrupadoPor).Equals("unidad"))
            {
                qsupr7p2 += ", suppar.unidad";
                qsupr7p += " AND suppar.unidad = suppre.unidad ";
                qsupr7p1 += " AND supagr.unidad = suppar.unidad ";
                qsupr7p5 += " AND supga.unidad = suppar.unidad ";
                qsupr7p6 += " AND supind.unidad = suppar.unidad ";
                qsupr7p7 += " AND supurb.unidad = suppar.unidad ";
                orderByAggr += " , suppar.unidad";
                columnsOrder += ", unidad";
            }
            qsupr7p4 += qsupr7p2 + qsupr7p + qsupr7p1 + qsupr7p5 + qsupr7p6 + qsupr7p7 + orderByAggr;

            // The full statement is the WITH clause, then the SELECT with its joins, then ORDER
            // BY.
            rsQuery = database.EjecutaSelect(qsupr7p4, columnsOrder);

        }

        /// <summary>
        /// "propietario" goes to the owner query; any other value goes to the WITH-based query.
        /// </summary>
        private void recuperarDatosListado(string tipo_usuario, string where, string agrupadoPor, bool datosUsuario, int idSector)
        {
            if (tipo_usuario.Equals("propietario"))
            {
                this.recuperarDatosListadoPropietario(where, agrupadoPor, datosUsuario, idSector);
            }
            else
            {
                this.recuperarDatosListadoNoPropietario(tipo_usuario, where, agrupadoPor, datosUsuario, idSector);
            }

        }

        /// <summary>
        /// No filters and no grouping: one row per owner with their parcel sums and the
        /// votos_riego, votos_equiparados and votos fields stored on usuario. Because of the inner
        /// join, users without owned parcels do not appear.
        /// </summary>
        private void recuperarDatosListadoVotos()
        {
            //Define los campos a seleccionar
            string select_datos = "usuario.id as idusuario, usuario.apellido1, usuario.apellido2, usuario.nombre,";
            select_datos += " usuario.nif, usuario.codigo_usuario,";
            select_datos += " sum(parcela.sup_catastral), sum(parcela.sup_riego),";
            select_datos += " sum(parcela.sup_precario), usuario.votos_riego, usuario.votos_equiparados, usuario.votos ";
           

            //Define las tablas de donde se sacaran los datos
            string from_datos = "usuario, parcela";

            string where_datos = "";
            string groupById = "usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif";
            string orderByCampos = "usuario.apellido1, usuario.apellido2, usuario.nombre";

            // This is the only condition, so neither a sector nor a user filter applies to the
            // vote list.
            where_datos += " parcela.id_usuario_propietario = usuario.id";
           

            database.SetSelect(select_datos);

            database.SetFrom(from_datos, "", "");

            database.SetWhere(where_datos);
            database.SetGroupBy(groupById);
            database.SetOrderBy(orderByCampos);


            rsQuery = database.EjecutaSelect();

        }

        #endregion
    }
}
