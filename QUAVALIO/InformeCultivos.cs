using System;
using System.Collections;
using System.Globalization;
using log4net;
using System.Collections.Generic;

namespace QUAVALIO {
    public class InformeCultivos : CapaNegocioBase {
        private static readonly ILog _logger = LogManager.GetLogger("InformeCultivos");

        private string CabTitulo;
        private string CabTituloTotalizado;
        private IFormatProvider cultura;
        private ArrayList rsQuery;
        private string CabComunidad;
        private string CabApellidos;
        private string CabNombre;
        private string CabSupCatastral;
        private string CabSupRiego;
        private string CabSupPrecario;
        private string CabSuperficie;
        private string CabHidrante;
        private string CabUnidadGestion;
        private string CabLinea;
        private string CabUnidadNombre;
        private string CabPrecario;
        private string CabTipo;
        private string CabNombreMunicipio;
        private string CabParaje;
        private string CabCodigoMunicipio;
        private string CabPoligono;
        private string CabParcela;
        private string CabSubParcela;
        private string CabCultivo;
        private string CabTituloAgrupado;
        private string nombreComunidad = "";
        private string tipoUsuario = "";
        private string idLinea = "";
        private string idUsuario = "";
        private int idUnidadGestion = -1;
        private Pdf pdf_documento;
        private string file_pdf;
        private string nameFilePdf;
        private UtilidadesExcel xls_document;
        private string nameFileXls;
        private string file_xls;
        private Hashtable datosusuariocultivo;
        private Dictionary<string, ObjCultivosSuperficie> datosCultivosTotales;
        private Dictionary<string, Dictionary<string, ObjCultivosSuperficie>> datosCultivosUsuarioAgrupado;
        private bool sinCultivos = false;
        /// <summary>
        /// Every label comes from InformeCultivos.xml for "es", and the community name is loaded
        /// once here, so building an instance needs both available.
        /// </summary>
        public InformeCultivos()
            : base() {
            string cultivoXml = "InformeCultivos.xml";
            // es-ES formats every surface with "." for thousands and "," for decimals.
            cultura = new CultureInfo("es-ES", true);
            string idioma = "es";
            CabTitulo = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabTitulo");
            CabTituloTotalizado = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabTituloTotalizado");
            CabComunidad = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabComunidad");
            CabNombre = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabNombre");
            CabApellidos = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabApellidos");
            CabSupCatastral = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabSupCatastral");
            CabSupRiego = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabSupRiego");
            CabSupPrecario = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabSupPrecario");
            CabSuperficie = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabSuperficie");
            CabNombreMunicipio = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabNombreMunicipio");
            CabParaje = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabParaje");
            CabCodigoMunicipio = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabCodigoMunicipio");
            CabPoligono = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabPoligono");
            CabParcela = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabParcela");
            CabSubParcela = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabSubParcela");
            CabPrecario = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabPrecario");
            CabHidrante = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabHidrante");
            CabCultivo = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabCultivo");
            CabTipo = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabTipo");
            CabUnidadGestion = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabUnidadGestion");
            CabLinea = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabLinea");
            CabUnidadNombre = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabUnidadNombre");
            CabTituloAgrupado = Utilidades.GetCadenaXml(cultivoXml, idioma, "CabTituloAgrupado");


            Comunidad comunidad = new Comunidad();
            comunidad.LoadComunidad();
            // The leading space separates the name from whatever the header puts before it.
            nombreComunidad = " " + comunidad.GetNombre();
        }

        /// <summary>
        /// Genera el nombre del fichero Excel
        /// </summary>
        /// <param name="informe"></param>
        private void GenerarNombreExcel(string informe) {
            // Same naming as the PDF, with ".xlsx". The returned name has no folder; the file
            // itself is written under Utilidades.GetPathTmp().
            nameFileXls = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx";
            file_xls = Utilidades.GetPathTmp() + nameFileXls;
            _logger.Info("Ya genero el nombre y antes de generar documento xls " + file_xls);
            xls_document = new UtilidadesExcel();
            xls_document.SetNameFileXls(file_xls);
            _logger.Info("inicializado documento excel");
        }

        /// <summary>
        /// Esta función no esta implementada
        /// </summary>
        /// <returns></returns>
        public String GenerarTotalizadoXls() {
            return "";
        }

        /// <summary>
        /// Totals report: load rows, group and sum them, then print them. The three steps must run
        /// in this order, since each uses the previous step's field (rsQuery, then
        /// datosCultivosTotales).
        /// </summary>
        public String GenerarTotalizadoPdf(string agrupadoPor) {
            _logger.Debug("GenerarPdf Cultivos Totalizado");
            pdf_documento = new Pdf();
            // GenerarNombrePdf calls CrearPdfHorizontal on pdf_documento, so the Pdf must be
            // created first.
            GenerarNombrePdf("CultivosTotalizado");
            _logger.Debug("Cabecera");
            CabeceraInforme cabinforme = new CabeceraInforme();
            // Params: Titulo, Comunidad usuario, objeto formateador moneda signo.
            cabinforme.GenerateCabecera(CabTituloTotalizado, nombreComunidad, cultura);
            cabinforme.setCabeceraTabla();
            // The header is attached before AbrirPdf, which every PDF path here keeps.
            pdf_documento.SetHeaderFooter(cabinforme);
            _logger.Debug("Abrir pdf");
            pdf_documento.AbrirPdf();
            _logger.Debug("Recuperar Datos Totalizado");
            recuperarDatosTotalizado();
            _logger.Debug("Recuperar Datos Totalizado En tabla Hash");
            recuperarCultivosTotalizadoEnTablaHash(agrupadoPor);
            _logger.Debug("Rellenar Pdf Totalizado");
            RellenarTotalizadoEnPdf();
            _logger.Debug("Cerrar Pdf");
            pdf_documento.CerrarPdf();
            _logger.Debug("Devolver nombre de fichero");
            return nameFilePdf;
        }

        /// <summary>
        /// Excel version of GenerarPorUsuarioPdf with the same filters. idUsuario and idLinea are
        /// only stored when not "-1" or empty. Otherwise any value left by an earlier call on this
        /// instance stays in force.
        /// </summary>
        public String GenerarPorUsuarioXLS(string tipoUsuario, string idUsuario, string idLinea, string opNumCultivos, string fecha) {
            _logger.Debug("GenerarPdf Cultivos Por Usuario filtro idUsuario y idLinea");
            GenerarNombreExcel("UsuarioCultivos");
            xls_document.AddSheet("UsuarioCultivos");
            _logger.Debug("Recuperar Datos");
            this.tipoUsuario = tipoUsuario;
            if (!idUsuario.Equals("-1") && (idUsuario.Length > 0))
            {
                this.idUsuario = idUsuario;
            }
            if (!idLinea.Equals("-1") && (idLinea.Length > 0))
            {
                this.idLinea = idLinea;
            }
            // Only "sinCultivos" blanks the crop column. The same value is passed on to the query,
            // where only "apartirde" filters by date.
            if (opNumCultivos.Equals("sinCultivos"))
            {
                sinCultivos = true;
            }
            // "parajes" matches neither "paraje" nor "linea", so the sheet's rows are ordered by
            // hydrant name within each user.
            recuperarDatosListadoPorUsuario("parajes", opNumCultivos,fecha);
            _logger.Debug("Rellenar Xls");
            RellenarXls();
            _logger.Debug("Cerrar Xls");
            xls_document.SaveExcelFile();
            _logger.Debug("Devolver nombre de fichero");
            return nameFileXls;
        }

        /// <summary>
        /// Writes a header at row 1 and one spreadsheet row per rsQuery row, starting at row 2.
        /// Unlike the PDF, uses with several crops appear on several rows, each with its own crop
        /// name and the full surface repeated.
        /// </summary>
        private void RellenarXls() {
            int rowIndex = 1;
            _logger.Debug("Cabeceras");
            xls_document.AddCellData(0, rowIndex, CabParaje, true);
            xls_document.AddCellData(1, rowIndex, CabNombreMunicipio, true);
            xls_document.AddCellData(2, rowIndex, CabPoligono, true);
            xls_document.AddCellData(3, rowIndex, CabParcela, true);
            xls_document.AddCellData(4, rowIndex, CabSubParcela, true);
            xls_document.AddCellData(5, rowIndex, CabApellidos + 
                " " + CabNombre, true);
            xls_document.AddCellData(6, rowIndex, CabHidrante, true);
            xls_document.AddCellData(7, rowIndex, CabTipo, true);
            xls_document.AddCellData(8, rowIndex, CabSuperficie, true);
            xls_document.AddCellData(9, rowIndex, CabCultivo, true);
            rowIndex++;

            _logger.Debug("Antes bucle");
            Hashtable miFilaBD;
            for (int i = 0; i < this.rsQuery.Count; i++) {
                miFilaBD = (Hashtable)this.rsQuery[i];
                string tipouso = miFilaBD["tipo"].ToString();
                string paraje = miFilaBD["paraje"].ToString();
                string muni_parcela = miFilaBD["muni_parcela"].ToString();
                string poligono = miFilaBD["poligono"].ToString();
                string parcela = miFilaBD["parcela"].ToString();
                string subparcela = miFilaBD["subparcela"].ToString();
                string usuario = miFilaBD["apellido1"].ToString() + " " + miFilaBD["apellido2"].ToString()
                                                    + " " + miFilaBD["nombre"].ToString();
                string hidrante = miFilaBD["hidrante"].ToString();
                string cultivo = "";
                double superficie = 0;
                // Only exactly "Precario" reads the tenant columns. Every other tipo is read as
                // agricultural.
                if (tipouso.Equals("Precario")) {
                    if (miFilaBD["usoprecariosup"].ToString().Length > 0) {
                        // An empty surface means a NULL from the left join and is written as 0.
                        superficie = double.Parse(miFilaBD["usoprecariosup"].ToString());
                    }
                    else {
                        superficie = 0;
                    }
                    // With sinCultivos the crop column stays empty. No crop lookup is made.
                    if (!sinCultivos) {
                        if (miFilaBD["idcultivoprecario"].ToString().Length > 0) {
                            NecesidadesHidricasManager managerNecesidades = new NecesidadesHidricasManager();
                            string nombreCultivo = managerNecesidades.GetNombreCultivo(int.Parse(miFilaBD["idcultivoprecario"].ToString()));
                            cultivo += nombreCultivo;
                        }
                        else {
                            cultivo = cultivo ?? "";
                        }
                    }
                }
                else {
                    if (miFilaBD["usoagricolasup"].ToString().Length > 0) {
                        superficie = double.Parse(miFilaBD["usoagricolasup"].ToString());
                    }
                    else {
                        superficie = 0;
                    }
                    if (!sinCultivos) {
                        if (miFilaBD["idcultivoagricola"].ToString().Length > 0) {
                            NecesidadesHidricasManager managerNecesidades = new NecesidadesHidricasManager();
                            string nombreCultivo = managerNecesidades.GetNombreCultivo(int.Parse(miFilaBD["idcultivoagricola"].ToString()));
                            cultivo += nombreCultivo;
                        }
                        else {
                            cultivo = cultivo ?? "";
                        }
                    }
                }
                xls_document.AddCellData(0, rowIndex, paraje, false);
                xls_document.AddCellData(1, rowIndex, muni_parcela, false);
                xls_document.AddCellData(2, rowIndex, poligono, false);
                xls_document.AddCellData(3, rowIndex, parcela, false);
                xls_document.AddCellData(4, rowIndex, subparcela, false);
                xls_document.AddCellData(5, rowIndex, usuario, false);
                xls_document.AddCellData(6, rowIndex, hidrante, false);
                xls_document.AddCellData(7, rowIndex, tipouso, false);
                // Stored as a number with format "#,0.0000", so the sheet keeps it numeric instead
                // of text.
                xls_document.AddCellData(8, rowIndex, superficie, false, "#,0.0000");
                xls_document.AddCellData(9, rowIndex, cultivo, false);
                rowIndex++;
            }
        }

        /// <summary>
        ///  Genera el nombre del fichero
        /// </summary>
        /// <param name="informe"></param>
        private void GenerarNombrePdf(string informe) {
            // Timestamped to the second, for example "UsuarioCultivos05032024_143015.pdf". Two
            // reports of the same kind in the same second get the same path.
            nameFilePdf = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
            file_pdf = Utilidades.GetPathTmp() + nameFilePdf;
            _logger.Info("Ya genero el nombre y antes de generar documento pdf " + file_pdf);
            pdf_documento.CrearPdfHorizontal(file_pdf);
            _logger.Info("Documento pdf creado en pdf_documento");
        }

        /// <summary>
        /// "paraje", "hidrante" and "linea" select the grouped listings. Any other value prints the
        /// per-crop layout.
        /// </summary>
        public String GenerarPorUsuarioPdfOrdenadoPor(string tipoUsuario, string idUsuario, string agrupadoPor, string idUnidad) {
            _logger.Debug("GenerarPdf Cultivos Por Usuario");
            pdf_documento = new Pdf();
            GenerarNombrePdf("UsuarioCultivos");
            _logger.Debug("Cabecera");
            CabeceraInforme cabinforme = new CabeceraInforme();
            // Params: Titulo, Comunidad usuario, objeto formateador moneda signo.
            cabinforme.GenerateCabecera(CabTitulo, nombreComunidad, cultura);
            cabinforme.setCabeceraTabla();
            pdf_documento.SetHeaderFooter(cabinforme);
            _logger.Debug("Abrir pdf");
            pdf_documento.AbrirPdf();
            _logger.Debug("Recuperar Datos");
            this.tipoUsuario = tipoUsuario;
            // "-1" or an empty idUsuario clears the field, so all users of the chosen type are
            // listed.
            if (idUsuario.Equals("-1") || idUsuario.Length == 0)
            {
                this.idUsuario = "";
            }
            else
            {
                this.idUsuario = idUsuario;
            }
            // A unit id that is not numeric throws FormatException. "-1" or empty leaves the
            // previous value, which is -1 on a new instance.
            if(idUnidad.Length > 0 && (!idUnidad.Equals("-1")))
            {
                this.idUnidadGestion = int.Parse(idUnidad);
            }
            if (agrupadoPor.Equals("paraje") || agrupadoPor.Equals("hidrante") || agrupadoPor.Equals("linea"))
            {
                recuperarDatosListadoPorUsuario(agrupadoPor, "todos", "");
                _logger.Debug("Rellenar Pdf");
                if (agrupadoPor.Equals("paraje"))
                {
                    RellenarPorUsuarioParajePdf();
                }
                else {
                    if (agrupadoPor.Equals("linea")) 
                    {
                        RellenarPorUsuarioLineaPdf();
                    }
                    else
                    {
                        RellenarPorUsuarioHidrantePdf();
                    }
                }
            }
            else
            {
                recuperarDatosListadoPorUsuarioCultivo();
                _logger.Debug("Rellenar Pdf");
                RellenarPorUsuarioCultivoPdf();
            }
            _logger.Debug("Cerrar Pdf");
            pdf_documento.CerrarPdf();
            _logger.Debug("Devolver nombre de fichero");
            return nameFilePdf;
        }

        /// <summary>
        /// The grouped variant. The three group values run recuperarDatosListadoPorUsuarioAgrupado,
        /// whose Rellenar methods write nothing, so the PDF then holds only the header and any unit
        /// filter table.
        /// </summary>
        public String GenerarPorUsuarioPdfAgrupadoPor(string tipoUsuario, string idUsuario, string agrupadoPor, string idUnidad) {
            _logger.Debug("GenerarPdf Cultivos Por Usuario Agrupado");
            pdf_documento = new Pdf();
            GenerarNombrePdf("UsuarioCultivosAgrupado");
            _logger.Debug("Cabecera");
            CabeceraInforme cabinforme = new CabeceraInforme();
            // Params: Titulo, Comunidad usuario, objeto formateador moneda signo.
            cabinforme.GenerateCabecera(CabTituloAgrupado, nombreComunidad, cultura);
            cabinforme.setCabeceraTabla();
            pdf_documento.SetHeaderFooter(cabinforme);
            _logger.Debug("Abrir pdf");
            pdf_documento.AbrirPdf();
            _logger.Debug("Recuperar Datos");
            this.tipoUsuario = tipoUsuario;
            if (idUsuario.Equals("-1") || idUsuario.Length == 0)
            {
                this.idUsuario = "";
            }
            else
            {
                this.idUsuario = idUsuario;
            }
            if(idUnidad.Length > 0 && (!idUnidad.Equals("-1")))
            {
                this.idUnidadGestion = int.Parse(idUnidad);
            }
            if (agrupadoPor.Equals("paraje") || agrupadoPor.Equals("hidrante") || agrupadoPor.Equals("linea"))
            {
                recuperarDatosListadoPorUsuarioAgrupado(agrupadoPor);
                _logger.Debug("Rellenar Pdf");
                if (agrupadoPor.Equals("paraje"))
                {
                    RellenarPorUsuarioAgrupadoParajePdf();
                }
                else {
                    if (agrupadoPor.Equals("linea"))
                    {
                        RellenarPorUsuarioAgrupadoLineaPdf();
                    }
                    else
                    {
                        RellenarPorUsuarioAgrupadoHidrantePdf();
                    }
                }
            }
            else
            {
                recuperarDatosListadoPorUsuarioCultivo();
                _logger.Debug("Rellenar Pdf");
                RellenarPorUsuarioCultivoPdf();
            }
            _logger.Debug("Cerrar Pdf");
            pdf_documento.CerrarPdf();
            _logger.Debug("Devolver nombre de fichero");
            return nameFilePdf;
        }

        /// <summary>
        /// Lists uses grouped by paraje, optionally filtered by user, line and sowing date.
        /// idUsuario and idLinea are only stored when set, so values from an earlier call on the
        /// same instance stay.
        /// </summary>
        public String GenerarPorUsuarioPdf(string tipoUsuario, string idUsuario, string idLinea, string opNumCultivos, string fecha) {
            _logger.Debug("GenerarPdf Cultivos Por Usuario filtro idUsuario y idLinea");
            pdf_documento = new Pdf();
            GenerarNombrePdf("UsuarioCultivos");
            _logger.Debug("Cabecera");
            CabeceraInforme cabinforme = new CabeceraInforme();
            // Params: Titulo, Comunidad usuario, objeto formateador moneda signo.
            cabinforme.GenerateCabecera(CabTitulo, nombreComunidad, cultura);
            cabinforme.setCabeceraTabla();
            pdf_documento.SetHeaderFooter(cabinforme);
            _logger.Debug("Abrir pdf");
            pdf_documento.AbrirPdf();
            _logger.Debug("Recuperar Datos");
            this.tipoUsuario = tipoUsuario;
            if (!idUsuario.Equals("-1") && (idUsuario.Length > 0))
            {
                this.idUsuario = idUsuario;
            }
            if (!idLinea.Equals("-1") && (idLinea.Length > 0))
            {
                this.idLinea = idLinea;
            }
            if (opNumCultivos.Equals("sinCultivos"))
            {
                sinCultivos = true;
            }
            // "parajes" sorts by hydrant name within each user. RellenarPorUsuarioParajePdf still
            // opens a new paraje table every time idparaje changes from one row to the next.
            recuperarDatosListadoPorUsuario("parajes", opNumCultivos, fecha);
            _logger.Debug("Rellenar Pdf");
            RellenarPorUsuarioParajePdf();
            _logger.Debug("Cerrar Pdf");
            pdf_documento.CerrarPdf();
            _logger.Debug("Devolver nombre de fichero");
            return nameFilePdf;
        }

        /// <summary>
        /// Walks the three levels of datosusuariocultivo only to log the keys. It draws nothing.
        /// </summary>
        private void recorrerUsuariCultivoPdf() {
            int dameColor = 0;
            foreach (DictionaryEntry UsuarioUso in datosusuariocultivo) {
                _logger.Debug("Usuario key " + UsuarioUso.Key + " index " + dameColor.ToString());
                foreach (DictionaryEntry CultivoUso in (Hashtable)UsuarioUso.Value) {
                    _logger.Debug("cultivo key " + CultivoUso.Key + " index " + dameColor.ToString());
                    foreach (DictionaryEntry UsoDatos in (Hashtable)CultivoUso.Value) {
                        _logger.Debug("uso key " + UsoDatos.Key + " index " + dameColor.ToString());
                        dameColor++;
                    }
                }
            }
        }
        /// <summary>
        /// Draws one block per user: a name table, then for each crop key a title, a table of its
        /// uses and a "Total Cultivo" line with the surface summed over those uses. For example,
        /// uses of 1.2500 and 0.7500 under "Maíz | " print a total of 2,0000 with the es-ES
        /// culture.
        /// </summary>
        private void RellenarPorUsuarioCultivoPdf() {
            int tabla1 = 0;
            int tabla2 = 0;
            int tabla3 = 0;
            int tabla4 = 0;
            double supconsumoCultivo = 0;
            ArrayList celdas;
            if (idUnidadGestion > 0) {
                crearCabeceraFiltroUnidad();
            }

            // Recuperar claves de hashtable usuarios y ordenar las claves para sacar los apellidos de forma ordenada en el Pdf
            ArrayList UsuariosDatos = new ArrayList(datosusuariocultivo.Keys);
            // Sorting the keys, which start with apellido1, gives surname order. Hashtable
            // enumeration order is otherwise arbitrary.
            UsuariosDatos.Sort();

            float[] Anchos;
            Hashtable UsuarioDatos;
            ArrayList CultivosUsuario, celdasCuerpo;
            Hashtable CultivosDatos, CultivoDatos;
            string[] Cultivos, Usos;
            Hashtable UsuarioUso, DatosUso;
            int[] Usoedis;
            Hashtable ParcelasUso;
            ArrayList Celdas, CeldasConsumo, arrayalignTabla;
            foreach (string Usuarios in UsuariosDatos) {
                // Recuperar los datos del usuario en objeto de datosusuariocultivo de nombre UsuarioDatos
                UsuarioDatos = (Hashtable)datosusuariocultivo[Usuarios];
                // Crear tabla con 2 columnas
                tabla1 = pdf_documento.CrearTabla(2);
                // Establecer la anchura de las columnas 2 columnas
                Anchos = new float[2] { 33f, 33f };
                pdf_documento.setAnchoDeColumnasTabla(tabla1, Anchos);
                // Crear la celda 1 de la tabla1 para la cabecera del Apellido
                ArrayList celdasCabecera = new ArrayList();
                celdasCabecera.Add(pdf_documento.CrearDatosCelda(CabApellidos, ""));
                celdasCabecera.Add(pdf_documento.CrearDatosCelda(CabNombre, ""));
                pdf_documento.CrearCeldasSinBorde(tabla1, celdasCabecera); //cabecera
                pdf_documento.SetColorCelda("gris");
                celdasCuerpo = new ArrayList();
                // Recuperar clave Hashtable Usuarios que son los cultivos
                CultivosDatos = (Hashtable)UsuarioDatos;
                Cultivos = new string[CultivosDatos.Keys.Count];
                CultivosDatos.Keys.CopyTo(Cultivos, 0);
                _logger.Debug("Usuario key " + Usuarios);
                // Cultivos[0] and Usoedis[0] need at least one crop and one use per user.
                // recuperarCultivosEnTablaHash always adds both along with the user. Which entry
                // comes first is arbitrary, but all of them hold the same user name.
                _logger.Debug("Clave inicial Cultivo " + Cultivos[0]);
                // Recuperar user_uso sin el key de cultivo, para ello se recupera la key de cultivo
                // para sacar la hashtable de user_uso
                UsuarioUso = (Hashtable)CultivosDatos[Cultivos[0]];
                Usoedis = new int[UsuarioUso.Keys.Count];
                // Use ids are stored as boxed int keys, so copying them into an int[] works. Any
                // other key type would throw InvalidCastException.
                UsuarioUso.Keys.CopyTo(Usoedis, 0);
                DatosUso = (Hashtable)UsuarioUso[Usoedis[0]];
                _logger.Debug("Clave inicial Uso " + Usoedis[0].ToString());
                celdasCuerpo.Add(pdf_documento.CrearDatosCelda(DatosUso["apellido1"].ToString() + " " + DatosUso["apellido2"].ToString()));
                celdasCuerpo.Add(pdf_documento.CrearDatosCelda(DatosUso["nombre"].ToString()));
                _logger.Debug("Recuperado el usuario");
                pdf_documento.CrearCeldasSinBorde(tabla1, celdasCuerpo); // cuerpo
                pdf_documento.CerrarTabla(tabla1, 1);
                ArrayList Cultivosconusoss = new ArrayList(CultivosDatos.Keys);
                // Crop sections are printed in the sorted order of their key strings, "sin
                // cultivo" included.
                Cultivosconusoss.Sort();
                foreach (string CultivosDato in Cultivosconusoss) {
                    CultivoDatos = (Hashtable)CultivosDatos[CultivosDato];
                    tabla2 = pdf_documento.CrearTabla(1);
                    Anchos = new float[1] { 50f };
                    pdf_documento.setAnchoDeColumnasTabla(tabla2, Anchos);
                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.SetTamanyoFuenteMedia();
                    Celdas = new ArrayList();
                    Celdas.Add(pdf_documento.CrearDatosCelda(CabCultivo, CultivosDato));
                    pdf_documento.CrearCeldasBordesAbajo(tabla2, Celdas);
                    pdf_documento.CerrarTabla(tabla2);
                    tabla3 = pdf_documento.CrearTabla(8);
                    Anchos = new float[8] { 18f, 10f, 10f, 10f, 10f, 18f, 10f, 10f};
                    pdf_documento.setAnchoDeColumnasTabla(tabla3, Anchos);
                    arrayalignTabla = new ArrayList();
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    _logger.Debug("Alineacion Tabla RellenarPdf");
                    pdf_documento.SetAlignTabla(tabla3, arrayalignTabla);
                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.SetTamanyoFuenteMedia();
                    celdasCuerpo = new ArrayList();
                    _logger.Debug("Celdas cabecera RellenarPdf");
                    celdasCuerpo.Add(pdf_documento.CrearDatosCelda(CabNombreMunicipio, ""));
                    celdasCuerpo.Add(pdf_documento.CrearDatosCelda(CabCodigoMunicipio, ""));
                    celdasCuerpo.Add(pdf_documento.CrearDatosCelda(CabPoligono, ""));
                    celdasCuerpo.Add(pdf_documento.CrearDatosCelda(CabParcela, ""));
                    celdasCuerpo.Add(pdf_documento.CrearDatosCelda(CabSubParcela, ""));
                    celdasCuerpo.Add(pdf_documento.CrearDatosCelda(CabHidrante, ""));
                    celdasCuerpo.Add(pdf_documento.CrearDatosCelda(CabTipo, ""));
                    celdasCuerpo.Add(pdf_documento.CrearDatosCelda(CabSuperficie, ""));
                    _logger.Debug("Creo celdas cabecera RellenarPdf");
                    pdf_documento.CrearCeldasBordesAbajo(tabla3, celdasCuerpo);
                    // foreach took its enumerator from the crop's table before the loop.
                    // Reassigning CultivoDatos to each use's field table does not change which
                    // entries are visited.
                    foreach (DictionaryEntry CultivoUso in CultivoDatos) {
                        CultivoDatos = (Hashtable)CultivoUso.Value;
                        celdasCuerpo = new ArrayList();
                        //Calculo del subtotal de consumo por cultivo
                        double dblsuperficie = double.Parse(CultivoDatos["superficie"].ToString());
                        supconsumoCultivo += dblsuperficie;

                        celdasCuerpo.Add(pdf_documento.CrearDatosCelda(CultivoDatos["muni_parcela"].ToString()));
                        celdasCuerpo.Add(pdf_documento.CrearDatosCelda(CultivoDatos["codigo_catastral"].ToString()));
                        celdasCuerpo.Add(pdf_documento.CrearDatosCelda(CultivoDatos["poligono"].ToString()));
                        celdasCuerpo.Add(pdf_documento.CrearDatosCelda(CultivoDatos["parcela"].ToString()));
                        celdasCuerpo.Add(pdf_documento.CrearDatosCelda(CultivoDatos["subparcela"].ToString()));
                        celdasCuerpo.Add(pdf_documento.CrearDatosCelda(CultivoDatos["hidrante"].ToString()));
                        celdasCuerpo.Add(pdf_documento.CrearDatosCelda(CultivoDatos["tipo"].ToString()));
                        // "#,0.0000" with es-ES gives dot thousands and comma decimals: 1234.5
                        // prints as "1.234,5000".
                        celdasCuerpo.Add(pdf_documento.CrearDatosCelda(dblsuperficie.ToString("#,0.0000", cultura)));
                        pdf_documento.CrearCeldasSinBorde(tabla3, celdasCuerpo); //cuerpo
                    }
                    pdf_documento.CerrarTabla(tabla3, 1);
                    tabla4 = pdf_documento.CrearTabla(1);
                    Anchos = new float[1] { 50f };
                    pdf_documento.setAnchoDeColumnasTabla(tabla4, Anchos);
                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.SetTamanyoFuenteMedia();
                    CeldasConsumo = new ArrayList();
                    CeldasConsumo.Add(pdf_documento.CrearDatosCelda("Total Cultivo ",supconsumoCultivo.ToString("#,0.0000", cultura)));
                    pdf_documento.CrearCeldasBordesAbajo(tabla4, CeldasConsumo);
                    pdf_documento.CerrarTabla(tabla4);
                    // Reset so each crop's total covers only its own uses.
                    supconsumoCultivo = 0;
                }
            }
        }

        /// <summary>
        /// Prints the selected management unit's name above the listing. The unit is loaded by id,
        /// so idUnidadGestion must already be set.
        /// </summary>
        private void crearCabeceraFiltroUnidad() {
            UnidadGestion unidad = new UnidadGestion();
            unidad.LoadUnidadGestion(this.idUnidadGestion);
            int tabla = pdf_documento.CrearTabla(1);
            ArrayList celdas = new ArrayList();
            celdas.Add(pdf_documento.CrearDatosCelda(CabUnidadGestion, unidad.GetNombre()));
            pdf_documento.CrearCeldasSinBorde(tabla, celdas);
            pdf_documento.CerrarTabla(tabla);
        }
        /// <summary>
        /// Prints one two-column table per group with each crop key and surface, a "Total Parcial"
        /// for the group, and a final "Total Listado". Groups 3.75 and 1.25 give a grand total of
        /// 5.0000. Each surface is added to both running sums once, so the grand total equals the
        /// sum of the partial totals.
        /// </summary>
        private void RellenarTotalizadoEnPdf() {
            int tabla1 = 0;
            int tabla2 = 0;
            string nombreUnidad = "";
            float[] Anchos;
            double dblsubtotal = 0;
            double dbltotal = 0;
            ObjSupCultivo cL;
            ArrayList celdas;
            ObjCultivosSuperficie cU;
            ArrayList celdasUnidad;
            ArrayList celdasCultivo;
            ArrayList arrayalignTabla;
            foreach (KeyValuePair<string, ObjCultivosSuperficie> dtNombreUnidad in this.datosCultivosTotales) {
                nombreUnidad = dtNombreUnidad.Key;
                tabla1 = pdf_documento.CrearTabla(1);
                celdasUnidad = new ArrayList();
                celdasUnidad.Add(pdf_documento.CrearDatosCelda(nombreUnidad));
                pdf_documento.CrearCeldasBordesAbajo(tabla1, celdasUnidad);
                pdf_documento.CerrarTabla(tabla1);
                dblsubtotal = 0;
                cU = dtNombreUnidad.Value;
                tabla2 = pdf_documento.CrearTabla(2);
                Anchos = new float[2] { 75f, 25f };
                pdf_documento.setAnchoDeColumnasTabla(tabla2, Anchos);
                arrayalignTabla = new ArrayList();
                arrayalignTabla.Add("izquierda");
                arrayalignTabla.Add("derecha");
                _logger.Debug("Alineacion Tabla RellenarPdf");
                pdf_documento.SetAlignTabla(tabla2, arrayalignTabla);
                foreach (KeyValuePair<string, ObjSupCultivo> dtnombrecultivo in cU.datosCultivos) {
                    cL = dtnombrecultivo.Value;
                    string nombrecultivo = dtnombrecultivo.Key;
                    double dblsuperficie = cL.superficie;
                    dbltotal += dblsuperficie;
                    dblsubtotal += dblsuperficie;
                    celdasCultivo = new ArrayList();
                    celdasCultivo.Add(pdf_documento.CrearDatosCelda(nombrecultivo));
                    celdasCultivo.Add(pdf_documento.CrearDatosCelda(dblsuperficie.ToString("#,0.0000", cultura)));
                    pdf_documento.CrearCeldasSinBorde(tabla2, celdasCultivo); //cuerpo
                }
                celdas = new ArrayList();
                celdas.Add(pdf_documento.CrearDatosCelda("Total Parcial", ""));
                celdas.Add(pdf_documento.CrearDatosCelda(dblsubtotal.ToString("#,0.0000", cultura)));
                pdf_documento.PrimerasCeldasBordeArriba(tabla2, celdas);
                pdf_documento.CerrarTabla(tabla2);
            }
            tabla2 = pdf_documento.CrearTabla(2);
            Anchos = new float[2] { 75f, 25f };
            pdf_documento.setAnchoDeColumnasTabla(tabla2, Anchos);
            arrayalignTabla = new ArrayList();
            arrayalignTabla.Add("izquierda");
            arrayalignTabla.Add("derecha");
            _logger.Debug("Alineacion Tabla RellenarPdf");
            pdf_documento.SetAlignTabla(tabla2, arrayalignTabla);
            celdas = new ArrayList();
            celdas.Add(pdf_documento.CrearDatosCelda("Total Listado", ""));
            celdas.Add(pdf_documento.CrearDatosCelda(dbltotal.ToString("#,0.0000", cultura)));
            pdf_documento.UnicasCeldasBordesArribaAbajo(tabla2, celdas);
            pdf_documento.CerrarTabla(tabla2);
        }


        /// <summary>
        /// Called for agrupadoPor "paraje" in the grouped report. It writes nothing.
        /// </summary>
        private void RellenarPorUsuarioAgrupadoParajePdf() {
            
        }

        private void RellenarPorUsuarioAgrupadoHidrantePdf() {
        }

        private void RellenarPorUsuarioAgrupadoLineaPdf() {
        }

        /// <summary>
        /// Writes the listing ordered by user and paraje from rsQuery in a single pass. Rows come
        /// sorted by user, group field and use, with one row per crop of a use. A table row's eight
        /// data cells are held in celdasCuerpoParaje and written only when the next use, paraje or
        /// user starts, or at the end. That is because the ninth cell, the crop list, is complete
        /// only once all rows of the use have been seen.
        /// </summary>
        private void RellenarPorUsuarioParajePdf() {
            int tablaCabecera = 0;
            int tablaUsuario = 0;
            int tablaParaje = 0;
            bool pintarUsuario = false;
            bool usuarioRecorridoEnTabla = false;
            // User ids are compared against 0 as "no user yet", so a real user id of 0 would not
            // trigger the page break or the flush for the first change.
            int idUsuarioActual = 0;
            int idUsuarioTabla = 0;
            int idParajeTabla = 0;
            int idParaje = 0;
            int idUsoTabla = 0;
            int idUso = 0;
            ArrayList celdasCuerpoParaje = new ArrayList();
            ArrayList celdasUnidadGestion;
            String cultivos = "";

            if (idUnidadGestion > 0){
                crearCabeceraFiltroUnidad();
            }
            float[] Anchos;
            Hashtable miFilaBD;
            for (int i = 0; i < this.rsQuery.Count; i++) {
                miFilaBD = (Hashtable)this.rsQuery[i];
                idUsuarioActual = System.Convert.ToInt32(miFilaBD["idusuario"].ToString());
                idParaje = System.Convert.ToInt32(miFilaBD["idparaje"].ToString());
                idUso = System.Convert.ToInt32(miFilaBD["iduso"].ToString());
                // On a user change, the pending row is finished with its crops and the paraje
                // table is closed before the next user's header is drawn.
                if (idUsuarioTabla != 0) {
                    if (idUsuarioActual != idUsuarioTabla) {
                        celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(cultivos));
                        pdf_documento.CrearCeldasBordesAbajo(tablaParaje, celdasCuerpoParaje);
                        pdf_documento.CerrarTabla(tablaParaje, 1);
                        tablaUsuario = 0;
                        pintarUsuario = false;
                        idUsuarioTabla = idUsuarioActual;
                        cultivos = "";
                    }
                }
                if (!pintarUsuario) {
                    // Every user after the first starts on a new page. The first user goes on the
                    // page that already holds the unit filter header, if any.
                    if( idUsuarioTabla != 0) pdf_documento.NuevaPagina();
                    tablaUsuario = pdf_documento.CrearTabla(2);
                    Anchos = new float[2] { 33f, 23f };
                    pdf_documento.setAnchoDeColumnasTabla(tablaUsuario, Anchos);
                    ArrayList celdasCabecera = new ArrayList();
                    celdasCabecera.Add(pdf_documento.CrearDatosCelda(CabApellidos, ""));
                    celdasCabecera.Add(pdf_documento.CrearDatosCelda(CabNombre, ""));
                    pdf_documento.CrearCeldasSinBorde(tablaUsuario, celdasCabecera); //cabecera
                    pdf_documento.SetColorCelda("gris");
                    celdasCuerpoParaje = new ArrayList();
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["apellido1"].ToString() + " " + miFilaBD["apellido2"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["nombre"].ToString()));
                    pdf_documento.CrearCeldasSinBorde(tablaUsuario, celdasCuerpoParaje); // cuerpo
                    pdf_documento.CerrarTabla(tablaUsuario, 1);
                    pintarUsuario = true;
                    idUsuarioTabla = idUsuarioActual;
                    tablaCabecera = pdf_documento.CrearTabla(1);
                    Anchos = new float[1] { 50f };
                    pdf_documento.setAnchoDeColumnasTabla(tablaCabecera, Anchos);
                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.SetTamanyoFuenteMedia();
                    celdasUnidadGestion = new ArrayList();
                    celdasUnidadGestion.Add(pdf_documento.CrearDatosCelda(CabParaje, miFilaBD["paraje"].ToString()));
                    pdf_documento.CrearCeldasBordesAbajo(tablaCabecera, celdasUnidadGestion);
                    pdf_documento.CerrarTabla(tablaCabecera);
                    // Set here so that the paraje check just below sees no change for the first
                    // row of a user.
                    idParajeTabla = idParaje;
                    tablaParaje = pdf_documento.CrearTabla(9);
                    Anchos = new float[9] { 18f, 6f, 6f, 6f, 6f, 18f, 6f, 6f, 28f};
                    pdf_documento.setAnchoDeColumnasTabla(tablaParaje, Anchos);
                    var arrayalignTabla = new ArrayList();
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    _logger.Debug("Alineacion Tabla RellenarPdf");
                    pdf_documento.SetAlignTabla(tablaParaje, arrayalignTabla);
                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.SetTamanyoFuenteMedia();
                    celdasCuerpoParaje = new ArrayList();
                    _logger.Debug("Celdas cabecera RellenarPdf");
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabNombreMunicipio, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabCodigoMunicipio, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabPoligono, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabParcela, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabSubParcela, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabHidrante, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabTipo, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabSuperficie, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabCultivo, ""));
                    _logger.Debug("Creo celdas cabecera RellenarPdf");
                    pdf_documento.CrearCeldasBordesAbajo(tablaParaje, celdasCuerpoParaje);
                    celdasCuerpoParaje = new ArrayList();
                    // False means the open table has only its header row and nothing pending. The
                    // next use change then must not write an empty crop cell.
                    usuarioRecorridoEnTabla = false;
                }
                // Imprimir cabecera de paraje
                if (idParaje != idParajeTabla)
                {
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(cultivos));
                    pdf_documento.CrearCeldasBordesAbajo(tablaParaje, celdasCuerpoParaje);
                    pdf_documento.CerrarTabla(tablaParaje, 1);
                    cultivos = "";
                    idParajeTabla = idParaje;
                    tablaCabecera = pdf_documento.CrearTabla(1);
                    Anchos = new float[1] { 50f };
                    pdf_documento.setAnchoDeColumnasTabla(tablaCabecera, Anchos);
                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.SetTamanyoFuenteMedia();
                    celdasUnidadGestion = new ArrayList();
                    celdasUnidadGestion.Add(pdf_documento.CrearDatosCelda(" ", " "));
                    pdf_documento.CrearCeldasSinBorde(tablaCabecera, celdasUnidadGestion);
                    celdasUnidadGestion = new ArrayList();
                    celdasUnidadGestion.Add(pdf_documento.CrearDatosCelda(CabParaje, miFilaBD["paraje"].ToString()));
                    pdf_documento.CrearCeldasBordesAbajo(tablaCabecera, celdasUnidadGestion);
                    pdf_documento.CerrarTabla(tablaCabecera);
                    idParajeTabla = idParaje;
                    tablaParaje = pdf_documento.CrearTabla(9);
                    Anchos = new float[9] { 18f, 6f, 6f, 6f, 6f, 18f, 6f, 6f, 28f};
                    pdf_documento.setAnchoDeColumnasTabla(tablaParaje, Anchos);
                    var arrayalignTabla = new ArrayList();
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    _logger.Debug("Alineacion Tabla RellenarPdf");
                    pdf_documento.SetAlignTabla(tablaParaje, arrayalignTabla);
                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.SetTamanyoFuenteMedia();
                    celdasCuerpoParaje = new ArrayList();
                    _logger.Debug("Celdas cabecera RellenarPdf");
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabNombreMunicipio, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabCodigoMunicipio, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabPoligono, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabParcela, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabSubParcela, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabHidrante, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabTipo, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabSuperficie, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabCultivo, ""));
                    _logger.Debug("Creo celdas cabecera RellenarPdf");
                    pdf_documento.CrearCeldasBordesAbajo(tablaParaje, celdasCuerpoParaje);
                    celdasCuerpoParaje = new ArrayList();
                    usuarioRecorridoEnTabla = false;
                }
                // Analisis de linea de cabecera por tipo de uso
                if (idUso != idUsoTabla) {
                    if (tablaParaje != 0 && usuarioRecorridoEnTabla) {
                        _logger.Debug("Finalizando tabla metiendo al celda de cultivos");
                        celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(cultivos));
                        pdf_documento.CrearCeldasBordesAbajo(tablaParaje, celdasCuerpoParaje);
                    }
                    idUsoTabla = idUso;
                    usuarioRecorridoEnTabla = true;
                    // The surface is taken only from the first row of a use. Later rows of the
                    // same use add crop names but never add surface, so a use with three crops
                    // still shows its surface once.
                    double datoSupconsumoCultivo = 0;
                    cultivos = "";
                    // Crear los cultivos de uso y rellenar los datos de muestra de uso            
                    if (miFilaBD["tipo"].ToString().Equals("Agrícola"))
                    {
                        _logger.Debug("superficie Agricola " + miFilaBD["usoagricolasup"].ToString());
                        if (miFilaBD["usoagricolasup"].ToString().Length > 0)
                        {
                            datoSupconsumoCultivo = double.Parse(miFilaBD["usoagricolasup"].ToString());
                        }
                        // With sinCultivos set, the crop cell stays empty but the row and surface
                        // are still written.
                        if (!sinCultivos) {
                            if (miFilaBD["idcultivoagricola"].ToString().Length > 0)
                            {
                                NecesidadesHidricasManager managerNecesidades = new NecesidadesHidricasManager();
                                string nombreCultivo = managerNecesidades.GetNombreCultivo(int.Parse(miFilaBD["idcultivoagricola"].ToString()));
                                cultivos = cultivos + nombreCultivo;
                            }
                            else
                            {
                                cultivos = cultivos ?? "";
                            }
                        }
                    }
                    else
                    {
                        _logger.Debug("superficie Precario " + miFilaBD["usoprecariosup"].ToString());
                        if (miFilaBD["usoprecariosup"].ToString().Length > 0)
                        {
                            datoSupconsumoCultivo = double.Parse(miFilaBD["usoprecariosup"].ToString());
                        }
                        if (!sinCultivos)
                        {
                            if (miFilaBD["idcultivoprecario"].ToString().Length > 0)
                            {
                                NecesidadesHidricasManager managerNecesidades = new NecesidadesHidricasManager();
                                string nombreCultivo = managerNecesidades.GetNombreCultivo(int.Parse(miFilaBD["idcultivoprecario"].ToString()));
                                cultivos = cultivos + nombreCultivo;
                            }
                            else
                            {
                                cultivos = cultivos ?? "";
                            }
                        }
                    }
                    // Rellenar los datos de fila de uso
                    _logger.Debug("rellenar todos los datos menos los cutlivos");
                    celdasCuerpoParaje = new ArrayList();
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["muni_parcela"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["codigo_catastral"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["poligono"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["parcela"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["subparcela"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["hidrante"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["tipo"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(datoSupconsumoCultivo.ToString("#,0.0000", cultura)));
                }
                else
                {
                    _logger.Debug("es el mismo uso recuperando solo cultivo");
                    // Crear los cultivos de uso y rellenar los datos de muestra de uso            
                    if (miFilaBD["tipo"].ToString().Equals("Agrícola"))
                    {
                        if (!sinCultivos)
                        {
                            if (miFilaBD["idcultivoagricola"].ToString().Length > 0)
                            {
                                NecesidadesHidricasManager managerNecesidades = new NecesidadesHidricasManager();
                                string nombreCultivo = managerNecesidades.GetNombreCultivo(int.Parse(miFilaBD["idcultivoagricola"].ToString()));
                                // Later crops of the same use are joined with " - ". Three crops
                                // show as "Maíz - Trigo - Cebada".
                                cultivos = cultivos + " - " + nombreCultivo;
                            }
                            else
                            {
                                // A row with no crop id leaves the accumulated list unchanged.
                                cultivos = cultivos ?? "";
                            }
                        }
                    }
                    else
                    {
                        if (!sinCultivos)
                        {
                            if (miFilaBD["idcultivoprecario"].ToString().Length > 0)
                            {
                                NecesidadesHidricasManager managerNecesidades = new NecesidadesHidricasManager();
                                string nombreCultivo = managerNecesidades.GetNombreCultivo(int.Parse(miFilaBD["idcultivoprecario"].ToString()));
                                cultivos = cultivos + " - " + nombreCultivo;
                            }
                            else
                            {
                                cultivos = cultivos ?? "";
                            }
                        }
                    }
                }
            }
            // Writes the last pending row. If rsQuery is empty, this writes one cell into
            // tablaParaje, which is still 0.
            celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(cultivos));
            pdf_documento.CrearCeldasBordesAbajo(tablaParaje, celdasCuerpoParaje);
            _logger.Debug("Cerrando Tabla RellenarPdf");
            // Every table handle is closed again at the end. tablaUsuario and tablaCabecera were
            // already closed when created, so whatever CerrarTabla does with a closed or zero
            // handle applies here.
            pdf_documento.CerrarTabla(tablaUsuario, 1);
            pdf_documento.CerrarTabla(tablaCabecera);
            pdf_documento.CerrarTabla(tablaParaje, 1);
        }

        /// <summary>
        /// Same pass as RellenarPorUsuarioParajePdf, but groups by hydrant. The paraje moves into
        /// the sixth column. These branches always look up crop names, whatever sinCultivos holds.
        /// </summary>
        private void RellenarPorUsuarioHidrantePdf() {
            int tablaCabecera = 0;
            int tablaUsuario = 0;
            int tablaParaje = 0;
            bool pintarUsuario = false;
            bool usuarioRecorridoEnTabla = false;
            int idUsuarioActual = 0;
            int idUsuarioTabla = 0;
            int idParajeTabla = 0;
            int idParaje = 0;
            int idUsoTabla = 0;
            int idUso = 0;
            ArrayList celdasCuerpoParaje = new ArrayList();
            ArrayList celdasUnidadGestion;
            String cultivos = "";

            if (idUnidadGestion > 0)
            {
                crearCabeceraFiltroUnidad();
            }
            float[] Anchos;
            Hashtable miFilaBD;
            for (int i = 0; i < this.rsQuery.Count; i++)
            {
                miFilaBD = (Hashtable)this.rsQuery[i];
                idUsuarioActual = System.Convert.ToInt32(miFilaBD["idusuario"].ToString());
                // A use with no hydrant has an empty idhidrante. It is given 0, and all
                // hydrant-less uses of a user share one group.
                if (miFilaBD["idhidrante"].ToString().Length > 0)
                {
                    idParaje = System.Convert.ToInt32(miFilaBD["idhidrante"].ToString());
                }
                else {
                    idParaje = 0;
                }
                idUso = System.Convert.ToInt32(miFilaBD["iduso"].ToString());
                if (idUsuarioTabla != 0)
                {
                    if (idUsuarioActual != idUsuarioTabla)
                    {
                        celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(cultivos));
                        pdf_documento.CrearCeldasBordesAbajo(tablaParaje, celdasCuerpoParaje);
                        pdf_documento.CerrarTabla(tablaParaje, 1);
                        tablaUsuario = 0;
                        pintarUsuario = false;
                        idUsuarioTabla = idUsuarioActual;
                        cultivos = "";
                    }
                }
                if (!pintarUsuario)
                {
                    if (idUsuarioTabla != 0) pdf_documento.NuevaPagina();
                    tablaUsuario = pdf_documento.CrearTabla(2);
                    Anchos = new float[2] { 33f, 23f };
                    pdf_documento.setAnchoDeColumnasTabla(tablaUsuario, Anchos);
                    ArrayList celdasCabecera = new ArrayList();
                    celdasCabecera.Add(pdf_documento.CrearDatosCelda(CabApellidos, ""));
                    celdasCabecera.Add(pdf_documento.CrearDatosCelda(CabNombre, ""));
                    pdf_documento.CrearCeldasSinBorde(tablaUsuario, celdasCabecera); //cabecera
                    pdf_documento.SetColorCelda("gris");
                    celdasCuerpoParaje = new ArrayList();
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["apellido1"].ToString() + " " + miFilaBD["apellido2"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["nombre"].ToString()));
                    pdf_documento.CrearCeldasSinBorde(tablaUsuario, celdasCuerpoParaje); // cuerpo
                    pdf_documento.CerrarTabla(tablaUsuario, 1);
                    pintarUsuario = true;
                    idUsuarioTabla = idUsuarioActual;
                    tablaCabecera = pdf_documento.CrearTabla(1);
                    Anchos = new float[1] { 50f };
                    pdf_documento.setAnchoDeColumnasTabla(tablaCabecera, Anchos);
                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.SetTamanyoFuenteMedia();
                    celdasUnidadGestion = new ArrayList();
                    celdasUnidadGestion.Add(pdf_documento.CrearDatosCelda(CabHidrante, miFilaBD["hidrante"].ToString()));
                    pdf_documento.CrearCeldasBordesAbajo(tablaCabecera, celdasUnidadGestion);
                    pdf_documento.CerrarTabla(tablaCabecera);
                    idParajeTabla = idParaje;
                    tablaParaje = pdf_documento.CrearTabla(9);
                    Anchos = new float[9] { 18f, 6f, 6f, 6f, 6f, 18f, 6f, 6f, 28f };
                    pdf_documento.setAnchoDeColumnasTabla(tablaParaje, Anchos);
                    var arrayalignTabla = new ArrayList();
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    _logger.Debug("Alineacion Tabla RellenarPdf");
                    pdf_documento.SetAlignTabla(tablaParaje, arrayalignTabla);
                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.SetTamanyoFuenteMedia();
                    celdasCuerpoParaje = new ArrayList();
                    _logger.Debug("Celdas cabecera RellenarPdf");
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabNombreMunicipio, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabCodigoMunicipio, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabPoligono, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabParcela, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabSubParcela, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabParaje, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabTipo, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabSuperficie, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabCultivo, ""));
                    _logger.Debug("Creo celdas cabecera RellenarPdf");
                    pdf_documento.CrearCeldasBordesAbajo(tablaParaje, celdasCuerpoParaje);
                    celdasCuerpoParaje = new ArrayList();
                    usuarioRecorridoEnTabla = false;
                }
                // Imprimir cabecera de hidrante
                if (idParaje != idParajeTabla)
                {
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(cultivos));
                    pdf_documento.CrearCeldasBordesAbajo(tablaParaje, celdasCuerpoParaje);
                    pdf_documento.CerrarTabla(tablaParaje, 1);
                    cultivos = "";
                    idParajeTabla = idParaje;
                    tablaCabecera = pdf_documento.CrearTabla(1);
                    Anchos = new float[1] { 50f };
                    pdf_documento.setAnchoDeColumnasTabla(tablaCabecera, Anchos);
                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.SetTamanyoFuenteMedia();
                    celdasUnidadGestion = new ArrayList();
                    celdasUnidadGestion.Add(pdf_documento.CrearDatosCelda(" ", " "));
                    pdf_documento.CrearCeldasSinBorde(tablaCabecera, celdasUnidadGestion);
                    celdasUnidadGestion = new ArrayList();
                    celdasUnidadGestion.Add(pdf_documento.CrearDatosCelda(CabHidrante, miFilaBD["hidrante"].ToString()));
                    pdf_documento.CrearCeldasBordesAbajo(tablaCabecera, celdasUnidadGestion);
                    pdf_documento.CerrarTabla(tablaCabecera);
                    idParajeTabla = idParaje;
                    tablaParaje = pdf_documento.CrearTabla(9);
                    Anchos = new float[9] { 18f, 6f, 6f, 6f, 6f, 18f, 6f, 6f, 28f };
                    pdf_documento.setAnchoDeColumnasTabla(tablaParaje, Anchos);
                    var arrayalignTabla = new ArrayList();
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    _logger.Debug("Alineacion Tabla RellenarPdf");
                    pdf_documento.SetAlignTabla(tablaParaje, arrayalignTabla);
                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.SetTamanyoFuenteMedia();
                    celdasCuerpoParaje = new ArrayList();
                    _logger.Debug("Celdas cabecera RellenarPdf");
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabNombreMunicipio, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabCodigoMunicipio, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabPoligono, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabParcela, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabSubParcela, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabParaje, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabTipo, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabSuperficie, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabCultivo, ""));
                    _logger.Debug("Creo celdas cabecera RellenarPdf");
                    pdf_documento.CrearCeldasBordesAbajo(tablaParaje, celdasCuerpoParaje);
                    celdasCuerpoParaje = new ArrayList();
                    usuarioRecorridoEnTabla = false;
                }
                // Analisis de linea de cabecera por tipo de uso
                if (idUso != idUsoTabla)
                {
                    if (tablaParaje != 0 && usuarioRecorridoEnTabla)
                    {
                        _logger.Debug("Finalizando tabla metiendo al celda de cultivos");
                        celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(cultivos));
                        pdf_documento.CrearCeldasBordesAbajo(tablaParaje, celdasCuerpoParaje);
                    }
                    idUsoTabla = idUso;
                    usuarioRecorridoEnTabla = true;
                    double datoSupconsumoCultivo = 0;
                    cultivos = "";
                    // Crear los cultivos de uso y rellenar los datos de muestra de uso            
                    if (miFilaBD["tipo"].ToString().Equals("Agrícola"))
                    {
                        _logger.Debug("superficie Agricola " + miFilaBD["usoagricolasup"].ToString());
                        if (miFilaBD["usoagricolasup"].ToString().Length > 0)
                        {
                            datoSupconsumoCultivo = double.Parse(miFilaBD["usoagricolasup"].ToString());
                        }
                        if (miFilaBD["idcultivoagricola"].ToString().Length > 0)
                        {
                            NecesidadesHidricasManager managerNecesidades = new NecesidadesHidricasManager();
                            string nombreCultivo = managerNecesidades.GetNombreCultivo(int.Parse(miFilaBD["idcultivoagricola"].ToString()));
                            cultivos = cultivos + nombreCultivo;
                        }
                        else
                        {
                            cultivos = cultivos ?? "";
                        }
                        
                    }
                    else
                    {
                        _logger.Debug("superficie Precario " + miFilaBD["usoprecariosup"].ToString());
                        if (miFilaBD["usoprecariosup"].ToString().Length > 0)
                        {
                            datoSupconsumoCultivo = double.Parse(miFilaBD["usoprecariosup"].ToString());
                        }
                        if (miFilaBD["idcultivoprecario"].ToString().Length > 0)
                        {
                            NecesidadesHidricasManager managerNecesidades = new NecesidadesHidricasManager();
                            string nombreCultivo = managerNecesidades.GetNombreCultivo(int.Parse(miFilaBD["idcultivoprecario"].ToString()));
                            cultivos = cultivos + nombreCultivo;
                        }
                        else
                        {
                            cultivos = cultivos ?? "";
                        }
                    }
                    // Rellenar los datos de fila de uso
                    _logger.Debug("rellenar todos los datos menos los cutlivos");
                    celdasCuerpoParaje = new ArrayList();
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["muni_parcela"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["codigo_catastral"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["poligono"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["parcela"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["subparcela"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["paraje"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["tipo"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(datoSupconsumoCultivo.ToString("#,0.0000", cultura)));
                }
                else
                {
                    _logger.Debug("es el mismo uso recuperando solo cultivo");
                    // Crear los cultivos de uso y rellenar los datos de muestra de uso            
                    if (miFilaBD["tipo"].ToString().Equals("Agrícola"))
                    {
                        if (miFilaBD["idcultivoagricola"].ToString().Length > 0)
                        {
                            NecesidadesHidricasManager managerNecesidades = new NecesidadesHidricasManager();
                            string nombreCultivo = managerNecesidades.GetNombreCultivo(int.Parse(miFilaBD["idcultivoagricola"].ToString()));
                            cultivos = cultivos + " - " + nombreCultivo;
                        }
                        else
                        {
                            cultivos = cultivos ?? "";
                        }
                    }
                    else
                    {
                        if (miFilaBD["idcultivoprecario"].ToString().Length > 0)
                        {
                            NecesidadesHidricasManager managerNecesidades = new NecesidadesHidricasManager();
                            string nombreCultivo = managerNecesidades.GetNombreCultivo(int.Parse(miFilaBD["idcultivoprecario"].ToString()));
                            cultivos = cultivos + " - " + nombreCultivo;
                        }
                        else
                        {
                            cultivos = cultivos ?? "";
                        }
                    }
                }
            }
            celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(cultivos));
            pdf_documento.CrearCeldasBordesAbajo(tablaParaje, celdasCuerpoParaje);
            _logger.Debug("Cerrando Tabla RellenarPdf");
            pdf_documento.CerrarTabla(tablaUsuario, 1);
            pdf_documento.CerrarTabla(tablaCabecera);
            pdf_documento.CerrarTabla(tablaParaje, 1);
        }

        /// <summary>
        /// Same pass as RellenarPorUsuarioParajePdf, but groups by hydraulic line name. Names are
        /// compared as strings, so two lines with the same name are treated as one group.
        /// </summary>
        private void RellenarPorUsuarioLineaPdf() {
            int tablaCabecera = 0;
            int tablaUsuario = 0;
            int tablaParaje = 0;
            bool pintarUsuario = false;
            bool usuarioRecorridoEnTabla = false;
            int idUsuarioActual = 0;
            int idUsuarioTabla = 0;
            string idParajeTabla = "";
            string idParaje = "";
            int idUsoTabla = 0;
            int idUso = 0;
            ArrayList celdasCuerpoParaje = new ArrayList();
            ArrayList celdasUnidadGestion;
            String cultivos = "";

            if (idUnidadGestion > 0)
            {
                crearCabeceraFiltroUnidad();
            }
            float[] Anchos;
            Hashtable miFilaBD;
            for (int i = 0; i < this.rsQuery.Count; i++)
            {
                miFilaBD = (Hashtable)this.rsQuery[i];
                idUsuarioActual = System.Convert.ToInt32(miFilaBD["idusuario"].ToString());
                // An empty line name maps to "", the same as the initial idParajeTabla. A user
                // whose first rows have no line does not trigger the change check.
                if (miFilaBD["linea"].ToString().Length > 0)
                {
                    idParaje = miFilaBD["linea"].ToString();
                }
                else
                {
                    idParaje = "";
                }
                idUso = System.Convert.ToInt32(miFilaBD["iduso"].ToString());
                if (idUsuarioTabla != 0)
                {
                    if (idUsuarioActual != idUsuarioTabla)
                    {
                        celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(cultivos));
                        pdf_documento.CrearCeldasBordesAbajo(tablaParaje, celdasCuerpoParaje);
                        pdf_documento.CerrarTabla(tablaParaje, 1);
                        tablaUsuario = 0;
                        pintarUsuario = false;
                        idUsuarioTabla = idUsuarioActual;
                        cultivos = "";
                    }
                }
                if (!pintarUsuario)
                {
                    if (idUsuarioTabla != 0) pdf_documento.NuevaPagina();
                    tablaUsuario = pdf_documento.CrearTabla(2);
                    Anchos = new float[2] { 33f, 23f };
                    pdf_documento.setAnchoDeColumnasTabla(tablaUsuario, Anchos);
                    ArrayList celdasCabecera = new ArrayList();
                    celdasCabecera.Add(pdf_documento.CrearDatosCelda(CabApellidos, ""));
                    celdasCabecera.Add(pdf_documento.CrearDatosCelda(CabNombre, ""));
                    pdf_documento.CrearCeldasSinBorde(tablaUsuario, celdasCabecera); //cabecera
                    pdf_documento.SetColorCelda("gris");
                    celdasCuerpoParaje = new ArrayList();
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["apellido1"].ToString() + " " + miFilaBD["apellido2"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["nombre"].ToString()));
                    pdf_documento.CrearCeldasSinBorde(tablaUsuario, celdasCuerpoParaje); // cuerpo
                    pdf_documento.CerrarTabla(tablaUsuario, 1);
                    pintarUsuario = true;
                    idUsuarioTabla = idUsuarioActual;
                    tablaCabecera = pdf_documento.CrearTabla(1);
                    Anchos = new float[1] { 50f };
                    pdf_documento.setAnchoDeColumnasTabla(tablaCabecera, Anchos);
                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.SetTamanyoFuenteMedia();
                    celdasUnidadGestion = new ArrayList();
                    celdasUnidadGestion.Add(pdf_documento.CrearDatosCelda(CabLinea, miFilaBD["linea"].ToString()));
                    pdf_documento.CrearCeldasBordesAbajo(tablaCabecera, celdasUnidadGestion);
                    pdf_documento.CerrarTabla(tablaCabecera);
                    idParajeTabla = idParaje;
                    tablaParaje = pdf_documento.CrearTabla(9);
                    Anchos = new float[9] { 18f, 6f, 6f, 6f, 6f, 18f, 6f, 6f, 28f };
                    pdf_documento.setAnchoDeColumnasTabla(tablaParaje, Anchos);
                    var arrayalignTabla = new ArrayList();
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    _logger.Debug("Alineacion Tabla RellenarPdf");
                    pdf_documento.SetAlignTabla(tablaParaje, arrayalignTabla);
                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.SetTamanyoFuenteMedia();
                    celdasCuerpoParaje = new ArrayList();
                    _logger.Debug("Celdas cabecera RellenarPdf");
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabNombreMunicipio, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabCodigoMunicipio, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabPoligono, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabParcela, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabSubParcela, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabParaje, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabTipo, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabSuperficie, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabCultivo, ""));
                    _logger.Debug("Creo celdas cabecera RellenarPdf");
                    pdf_documento.CrearCeldasBordesAbajo(tablaParaje, celdasCuerpoParaje);
                    celdasCuerpoParaje = new ArrayList();
                    usuarioRecorridoEnTabla = false;
                }
                // Imprimir cabecera de linea
                if (idParaje != idParajeTabla)
                {
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(cultivos));
                    pdf_documento.CrearCeldasBordesAbajo(tablaParaje, celdasCuerpoParaje);
                    pdf_documento.CerrarTabla(tablaParaje, 1);
                    cultivos = "";
                    idParajeTabla = idParaje;
                    tablaCabecera = pdf_documento.CrearTabla(1);
                    Anchos = new float[1] { 50f };
                    pdf_documento.setAnchoDeColumnasTabla(tablaCabecera, Anchos);
                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.SetTamanyoFuenteMedia();
                    celdasUnidadGestion = new ArrayList();
                    celdasUnidadGestion.Add(pdf_documento.CrearDatosCelda(" ", " "));
                    pdf_documento.CrearCeldasSinBorde(tablaCabecera, celdasUnidadGestion);
                    celdasUnidadGestion = new ArrayList();
                    celdasUnidadGestion.Add(pdf_documento.CrearDatosCelda(CabLinea, miFilaBD["linea"].ToString()));
                    pdf_documento.CrearCeldasBordesAbajo(tablaCabecera, celdasUnidadGestion);
                    pdf_documento.CerrarTabla(tablaCabecera);
                    idParajeTabla = idParaje;
                    tablaParaje = pdf_documento.CrearTabla(9);
                    Anchos = new float[9] { 18f, 6f, 6f, 6f, 6f, 18f, 6f, 6f, 28f };
                    pdf_documento.setAnchoDeColumnasTabla(tablaParaje, Anchos);
                    var arrayalignTabla = new ArrayList();
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    arrayalignTabla.Add("izquierda");
                    _logger.Debug("Alineacion Tabla RellenarPdf");
                    pdf_documento.SetAlignTabla(tablaParaje, arrayalignTabla);
                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.SetTamanyoFuenteMedia();
                    celdasCuerpoParaje = new ArrayList();
                    _logger.Debug("Celdas cabecera RellenarPdf");
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabNombreMunicipio, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabCodigoMunicipio, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabPoligono, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabParcela, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabSubParcela, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabParaje, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabTipo, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabSuperficie, ""));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(CabCultivo, ""));
                    _logger.Debug("Creo celdas cabecera RellenarPdf");
                    pdf_documento.CrearCeldasBordesAbajo(tablaParaje, celdasCuerpoParaje);
                    celdasCuerpoParaje = new ArrayList();
                    usuarioRecorridoEnTabla = false;
                }
                // Analisis de linea de cabecera por tipo de uso
                if (idUso != idUsoTabla)
                {
                    if (tablaParaje != 0 && usuarioRecorridoEnTabla)
                    {
                        _logger.Debug("Finalizando tabla metiendo al celda de cultivos");
                        celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(cultivos));
                        pdf_documento.CrearCeldasBordesAbajo(tablaParaje, celdasCuerpoParaje);
                    }
                    idUsoTabla = idUso;
                    usuarioRecorridoEnTabla = true;
                    double datoSupconsumoCultivo = 0;
                    cultivos = "";
                    // Crear los cultivos de uso y rellenar los datos de muestra de uso            
                    if (miFilaBD["tipo"].ToString().Equals("Agrícola"))
                    {
                        _logger.Debug("superficie Agricola " + miFilaBD["usoagricolasup"].ToString());
                        if (miFilaBD["usoagricolasup"].ToString().Length > 0)
                        {
                            datoSupconsumoCultivo = double.Parse(miFilaBD["usoagricolasup"].ToString());
                        }
                        if (miFilaBD["idcultivoagricola"].ToString().Length > 0)
                        {
                            NecesidadesHidricasManager managerNecesidades = new NecesidadesHidricasManager();
                            string nombreCultivo = managerNecesidades.GetNombreCultivo(int.Parse(miFilaBD["idcultivoagricola"].ToString()));
                            cultivos = cultivos + nombreCultivo;
                        }
                        else
                        {
                            cultivos = cultivos ?? "";
                        }
                    }
                    else
                    {
                        _logger.Debug("superficie Precario " + miFilaBD["usoprecariosup"].ToString());
                        if (miFilaBD["usoprecariosup"].ToString().Length > 0)
                        {
                            datoSupconsumoCultivo = double.Parse(miFilaBD["usoprecariosup"].ToString());
                        }
                        if (miFilaBD["idcultivoprecario"].ToString().Length > 0)
                        {
                            NecesidadesHidricasManager managerNecesidades = new NecesidadesHidricasManager();
                            string nombreCultivo = managerNecesidades.GetNombreCultivo(int.Parse(miFilaBD["idcultivoprecario"].ToString()));
                            cultivos = cultivos + nombreCultivo;
                        }
                        else
                        {
                            cultivos = cultivos ?? "";
                        }
                    }
                    // Rellenar los datos de fila de uso
                    _logger.Debug("rellenar todos los datos menos los cutlivos");
                    celdasCuerpoParaje = new ArrayList();
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["muni_parcela"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["codigo_catastral"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["poligono"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["parcela"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["subparcela"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["paraje"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(miFilaBD["tipo"].ToString()));
                    celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(datoSupconsumoCultivo.ToString("#,0.0000", cultura)));
                }
                else
                {
                    _logger.Debug("es el mismo uso recuperando solo cultivo");
                    // Crear los cultivos de uso y rellenar los datos de muestra de uso            
                    if (miFilaBD["tipo"].ToString().Equals("Agrícola"))
                    {
                        if (miFilaBD["idcultivoagricola"].ToString().Length > 0)
                        {
                            NecesidadesHidricasManager managerNecesidades = new NecesidadesHidricasManager();
                            string nombreCultivo = managerNecesidades.GetNombreCultivo(int.Parse(miFilaBD["idcultivoagricola"].ToString()));
                            cultivos = cultivos + " - " + nombreCultivo;
                        }
                        else
                        {
                            cultivos = cultivos ?? "";
                        }
                    }
                    else
                    {
                        if (miFilaBD["idcultivoprecario"].ToString().Length > 0)
                        {
                            NecesidadesHidricasManager managerNecesidades = new NecesidadesHidricasManager();
                            string nombreCultivo = managerNecesidades.GetNombreCultivo(int.Parse(miFilaBD["idcultivoprecario"].ToString()));
                            cultivos = cultivos + " - " + nombreCultivo;
                        }
                        else
                        {
                            cultivos = cultivos ?? "";
                        }
                    }
                }
            }
            celdasCuerpoParaje.Add(pdf_documento.CrearDatosCelda(cultivos));
            pdf_documento.CrearCeldasBordesAbajo(tablaParaje, celdasCuerpoParaje);
            _logger.Debug("Cerrando Tabla RellenarPdf");
            pdf_documento.CerrarTabla(tablaUsuario, 1);
            pdf_documento.CerrarTabla(tablaCabecera);
            pdf_documento.CerrarTabla(tablaParaje, 1);
        }

        /// <summary>
        /// Reads every active agricultural or tenant use with its paraje, line and unit for the
        /// totals report. DISTINCT over these columns keeps one row per use unless the use reaches
        /// more than one line or unit through the hydrant joins. In that case its surface is
        /// counted once for each such row.
        /// </summary>
        private void recuperarDatosTotalizado() {
            string select = "DISTINCT unidad_gestion.nombre as unidad, linea_hidraulica.nombre as linea, paraje.nombre as paraje, uso.id as iduso, uso.tipo,uso_agricola.superficie as superficieagr,uso_precario.superficie as superficiepre";
            // Inner joins on uso_activo and parcela/paraje drop inactive uses and uses without a
            // paraje. Everything on the hydrant-to-unit side is left joined, so uses with no
            // hydrant stay in with null line and unit.
            string from = "uso left join uso_agricola on uso.id = uso_agricola.id_uso left join uso_precario on uso.id=uso_precario.id_uso inner join uso_activo on uso.id=uso_activo.id_uso inner join (parcela inner join paraje on parcela.id_paraje=paraje.id)";
            from += " on uso.id_parcela = parcela.id left join (rel_hidrante_parcela left join (punto_hidrante left join (secundario_toma left join (secundario_linea left join (linea_hidraulica left join";
            from += " unidad_gestion on unidad_gestion.id = linea_hidraulica.id_unidad_gestion) on linea_hidraulica.id = secundario_linea.id_linea_hidraulica)";
            from += " on secundario_linea.id = secundario_toma.id_secundario_linea) on secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma)";
            from += " on punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante)on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela";
            string where = "(uso.tipo = 'Agrícola' OR uso.tipo='Precario')";
            // Ordering by uso.tipo first means agricultural and tenant uses are read in separate
            // runs. Groups are created in the first order their name is met.
            string orderBy = "uso.tipo, paraje.nombre, linea_hidraulica.nombre, unidad_gestion.nombre, uso.id";
            database.SetSelect(select);
            database.SetFrom(from, "", "");
            database.SetWhere(where);
            database.SetOrderBy(orderBy);
            rsQuery = database.EjecutaSelect();
        }

        /// <summary>
        /// Fills rsQuery with one row per use and crop, for the paraje, hydrant and line PDFs and
        /// for the Excel sheet. A use with several crops yields several rows that differ only in
        /// the crop id. The renderers rely on those rows being next to each other, which the
        /// trailing uso.id in the ORDER BY ensures within each parcel.
        /// </summary>
        private void recuperarDatosListadoPorUsuario(string agrupadoPor, string opNumCultivos, string fecha) {
            string select = "distinct parcela.id as idparcela, parcela.id_catastro, parcela.poligono, parcela.parcela, parcela.subparcela ,";
            select = select + " usuario.id as idusuario, usuario.nombre, usuario.apellido1, usuario.apellido2, paraje.id as idparaje, paraje.nombre as paraje, municipio.nombre as muni_parcela,";
            select = select + " uso.id as iduso, uso.tipo, uso_agricola.superficie as usoagricolasup, uso_precario.superficie as usoprecariosup, ";
            select = select + " uso_cultivo.id_cultivo as idcultivoagricola, uso_cultivo_precario.id_cultivo as idcultivoprecario, municipio.codigo_catastral, punto_hidrante.id as idhidrante, punto_hidrante.nombre as hidrante,";
            select = select + " linea_hidraulica.nombre as linea, unidad_gestion.nombre as unidadgestion";
            string from = "";
            string where = "";
            // tipoUsuario picks which user column links the use to the person: "propietario" uses
            // the parcel owner, "usuario_arrendatario" the tenant and "usuario_agua" the water
            // user. Any other value, including an empty string, uses uso.id_usuario_gastos.
            if (tipoUsuario.Equals("propietario"))
            {
                from = "parcela inner join usuario on parcela.id_usuario_propietario = usuario.id inner join paraje on parcela.id_paraje = paraje.id";
                from = from + " inner join municipio on parcela.id_municipio = municipio.id INNER JOIN (uso LEFT JOIN (uso_agricola ";
                from = from + " LEFT JOIN uso_cultivo on uso_cultivo.id_uso_agricola = uso_agricola.id_uso) on uso.id = uso_agricola.id_uso";
                from = from + " LEFT JOIN (uso_precario LEFT JOIN uso_cultivo_precario on uso_cultivo_precario.id_uso_precario = uso_precario.id_uso)";
                from = from + " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                from = from + " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                from = from + " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                from = from + " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                from = from + " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                where = "parcela.id_usuario_propietario = ";
            }
            else
            {
                if (tipoUsuario.Equals("usuario_arrendatario"))
                {
                    from = "parcela inner join paraje on parcela.id_paraje = paraje.id";
                    from = from + " inner join municipio on parcela.id_municipio = municipio.id INNER JOIN (uso LEFT JOIN (uso_agricola ";
                    from = from + " LEFT JOIN uso_cultivo on uso_cultivo.id_uso_agricola = uso_agricola.id_uso) on uso.id = uso_agricola.id_uso";
                    from = from + " LEFT JOIN (uso_precario LEFT JOIN uso_cultivo_precario on uso_cultivo_precario.id_uso_precario = uso_precario.id_uso)";
                    from = from + " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                    from = from + " inner join usuario on uso.id_usuario_arrendatario = usuario.id";
                    from = from + " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                    from = from + " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                    from = from + " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                    from = from + " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                    where = "uso.id_usuario_arrendatario = ";
                }
                else
                {
                    if (this.tipoUsuario.Equals("usuario_agua"))
                    {
                        from = "parcela inner join paraje on parcela.id_paraje = paraje.id";
                        from = from + " inner join municipio on parcela.id_municipio = municipio.id INNER JOIN (uso LEFT JOIN (uso_agricola ";
                        from = from + " LEFT JOIN uso_cultivo on uso_cultivo.id_uso_agricola = uso_agricola.id_uso) on uso.id = uso_agricola.id_uso";
                        from = from + " LEFT JOIN (uso_precario LEFT JOIN uso_cultivo_precario on uso_cultivo_precario.id_uso_precario = uso_precario.id_uso)";
                        from = from + " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                        from = from + " inner join usuario on uso.id_usuario_agua = usuario.id";
                        from = from + " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                        from = from + " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                        from = from + " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                        from = from + " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                        where = "uso.id_usuario_agua = ";
                    }
                    else
                    {
                        from = "parcela inner join paraje on parcela.id_paraje = paraje.id";
                        from = from + " inner join municipio on parcela.id_municipio = municipio.id INNER JOIN (uso LEFT JOIN (uso_agricola ";
                        from = from + " LEFT JOIN uso_cultivo on uso_cultivo.id_uso_agricola = uso_agricola.id_uso) on uso.id = uso_agricola.id_uso";
                        from = from + " LEFT JOIN (uso_precario LEFT JOIN uso_cultivo_precario on uso_cultivo_precario.id_uso_precario = uso_precario.id_uso)";
                        from = from + " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                        from = from + " inner join usuario on uso.id_usuario_gastos = usuario.id";
                        from = from + " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                        from = from + " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                        from = from + " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                        from = from + " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                        where = "uso.id_usuario_gastos = ";
                    }
                }
            }
            string and = "";
            string where_sin_cultivos = "";
            DateTime fechaActual = DateTime.Now;
            // Default sowing cut-off is 15 October of last year. Run during 2024, it gives
            // "15-10-2023".
            int anyh = fechaActual.Year - 1;
            // This parse uses the current thread culture. A day-first culture is needed to read
            // "15-10-yyyy" as 15 October; under a month-first culture it throws FormatException,
            // since 15 is not a month.
            DateTime fechaElegida = DateTime.Parse("15-10-" + anyh);
            if (fecha.Length > 0) {
                // A supplied fecha is read as a Spanish date such as "01/03/2024" for 1 March. Any
                // text that does not parse throws here.
                fechaElegida = DateTime.Parse(fecha, new CultureInfo("es-ES", true), DateTimeStyles.NoCurrentDateDefault);
            }
            if (opNumCultivos.Equals("apartirde"))
            {
                // The date goes into the SQL as the current culture's short date text, so the
                // database must read that format the same way. A use passes if either its
                // agricultural or its tenant crop was sown on or after the cut-off.
                where_sin_cultivos = " (uso_cultivo.fecha_siembra >= '" + fechaElegida.ToShortDateString() + "'" +
                    "  OR uso_cultivo_precario.fecha_siembra >= '" + fechaElegida.ToShortDateString() + "') AND ";
            }
            string filtroLnia = "";
            string filtroUnGsti = "";
            string filtroUsuario = "";

            // idUnidadGestion is -1 until a positive id is parsed, and only positive ids filter.
            if (idUnidadGestion > 0) {
                filtroUnGsti = " linea_hidraulica.id_unidad_gestion = " + idUnidadGestion + " AND ";
            }
            if (idLinea.Length > 0)
            {
                // int.Parse means idLinea must be numeric. It also keeps the value inserted into
                // the SQL purely digits, and any other text throws FormatException.
                filtroLnia = " secundario_linea.id_linea_hidraulica = " + int.Parse(idLinea) + " AND ";
            }
            if (idUsuario.Length > 0)
            {
                filtroUsuario = where + int.Parse(idUsuario) + " AND ";
            }

            // Every optional filter ends in " AND ", and the closing use-type condition is always
            // present. The WHERE clause therefore never ends with a dangling AND; for example with
            // a line 7 filter: " secundario_linea.id_linea_hidraulica = 7 AND (uso.tipo='Agrícola'
            // OR uso.tipo='Precario')".
            and = where_sin_cultivos + filtroUnGsti + filtroLnia + filtroUsuario + "(uso.tipo='Agrícola' OR uso.tipo='Precario')";
            // Only "paraje" and "linea" change the sort. Every other value, including "parajes"
            // and "hidrante", sorts by hydrant name.
            string campoAgrupado = "punto_hidrante.nombre,";
            if (agrupadoPor.Equals("paraje"))
            {
                campoAgrupado = "paraje.nombre,";
            }
            else
            {
                if (agrupadoPor.Equals("linea"))
                {
                    campoAgrupado = "linea_hidraulica.nombre,";
                }
            }
            // Rows arrive by user, then group field, then parcel location, then use. The PDF
            // renderers start a new user block or group table exactly where these values change,
            // so this order must match the grouping they compare.
            string ordenacion = " usuario.apellido1,usuario.apellido2, usuario.nombre," + campoAgrupado + " municipio.nombre, parcela.poligono, parcela.parcela, parcela.subparcela, uso.id";
            database.SetSelect(select);
            database.SetFrom(from, "", "");
            database.SetWhere(and);
            database.SetOrderBy(ordenacion);
            rsQuery = database.EjecutaSelect();
        }

        /// <summary>
        /// Same joins as recuperarDatosListadoPorUsuario but without municipio or parcel columns,
        /// for the grouped report. It uses a fixed sowing filter instead of the opNumCultivos
        /// choice.
        /// </summary>
        private void recuperarDatosListadoPorUsuarioAgrupado(string agrupadoPor) {
            string select = "distinct usuario.id as idusuario, usuario.nombre, usuario.apellido1, usuario.apellido2, paraje.id as idparaje, paraje.nombre as paraje,";
            select = select + " uso.id as iduso, uso.tipo, uso_agricola.superficie as usoagricolasup, uso_precario.superficie as usoprecariosup, ";
            select = select + " uso_cultivo.id_cultivo as idcultivoagricola, uso_cultivo_precario.id_cultivo as idcultivoprecario, punto_hidrante.id as idhidrante, punto_hidrante.nombre as hidrante,";
            select = select + " linea_hidraulica.nombre as linea, unidad_gestion.nombre as unidadgestion";
            string from = "";
            string where = "";
            if (tipoUsuario.Equals("propietario"))
            {
                from = "parcela inner join usuario on parcela.id_usuario_propietario = usuario.id inner join paraje on parcela.id_paraje = paraje.id";
                from = from + " INNER JOIN (uso LEFT JOIN (uso_agricola ";
                from = from + " LEFT JOIN uso_cultivo on uso_cultivo.id_uso_agricola = uso_agricola.id_uso) on uso.id = uso_agricola.id_uso";
                from = from + " LEFT JOIN (uso_precario LEFT JOIN uso_cultivo_precario on uso_cultivo_precario.id_uso_precario = uso_precario.id_uso)";
                from = from + " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                from = from + " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                from = from + " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                from = from + " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                from = from + " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                where = "parcela.id_usuario_propietario = ";
            }
            else
            {
                if (tipoUsuario.Equals("usuario_arrendatario"))
                {
                    from = "parcela inner join paraje on parcela.id_paraje = paraje.id";
                    from = from + " INNER JOIN (uso LEFT JOIN (uso_agricola ";
                    from = from + " LEFT JOIN uso_cultivo on uso_cultivo.id_uso_agricola = uso_agricola.id_uso) on uso.id = uso_agricola.id_uso";
                    from = from + " LEFT JOIN (uso_precario LEFT JOIN uso_cultivo_precario on uso_cultivo_precario.id_uso_precario = uso_precario.id_uso)";
                    from = from + " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                    from = from + " inner join usuario on uso.id_usuario_arrendatario = usuario.id";
                    from = from + " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                    from = from + " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                    from = from + " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                    from = from + " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                    where = "uso.id_usuario_arrendatario = ";
                }
                else
                {
                    if (this.tipoUsuario.Equals("usuario_agua"))
                    {
                        from = "parcela inner join paraje on parcela.id_paraje = paraje.id";
                        from = from + " INNER JOIN (uso LEFT JOIN (uso_agricola ";
                        from = from + " LEFT JOIN uso_cultivo on uso_cultivo.id_uso_agricola = uso_agricola.id_uso) on uso.id = uso_agricola.id_uso";
                        from = from + " LEFT JOIN (uso_precario LEFT JOIN uso_cultivo_precario on uso_cultivo_precario.id_uso_precario = uso_precario.id_uso)";
                        from = from + " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                        from = from + " inner join usuario on uso.id_usuario_agua = usuario.id";
                        from = from + " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                        from = from + " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                        from = from + " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                        from = from + " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                        where = "uso.id_usuario_agua = ";
                    }
                    else
                    {
                        from = "parcela inner join paraje on parcela.id_paraje = paraje.id";
                        from = from + " INNER JOIN (uso LEFT JOIN (uso_agricola ";
                        from = from + " LEFT JOIN uso_cultivo on uso_cultivo.id_uso_agricola = uso_agricola.id_uso) on uso.id = uso_agricola.id_uso";
                        from = from + " LEFT JOIN (uso_precario LEFT JOIN uso_cultivo_precario on uso_cultivo_precario.id_uso_precario = uso_precario.id_uso)";
                        from = from + " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                        from = from + " inner join usuario on uso.id_usuario_gastos = usuario.id";
                        from = from + " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                        from = from + " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                        from = from + " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                        from = from + " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                        where = "uso.id_usuario_gastos = ";
                    }
                }
            }
            string and = "";
            string filtroLnia = "";
            string filtroUnGsti = "";
            string filtroUsuario = "";
            string where_sin_cultivos = "";
            DateTime fechaActual = DateTime.Now;
            int anyh = fechaActual.Year - 1;
            // Keeps uses whose crop has no sowing date or was sown after 15 October of last year.
            // Each side (agricultural, provisional) is tested on its own: the side a use lacks is
            // null from its left join and passes. The date is written as "15-10-yyyy" text, which
            // the database has to read as day-month-year.
            where_sin_cultivos = "(uso_cultivo.fecha_siembra is null or uso_cultivo.fecha_siembra > '15-10-" + anyh.ToString() +
                "') AND (uso_cultivo_precario.fecha_siembra is null or uso_cultivo_precario.fecha_siembra > '15-10-" +
                anyh.ToString() + "') AND ";
            if (idUnidadGestion > 0) {
                filtroUnGsti = " linea_hidraulica.id_unidad_gestion = " + idUnidadGestion + " AND ";
            }
            if (idLinea.Length > 0)
            {
                filtroLnia = " secundario_linea.id_linea_hidraulica = " + int.Parse(idLinea) + " AND ";
            }
            if (idUsuario.Length > 0)
            {
                filtroUsuario = where + int.Parse(idUsuario) + " AND ";
            }

            and = where_sin_cultivos + filtroUnGsti + filtroLnia + filtroUsuario + "(uso.tipo='Agrícola' OR uso.tipo='Precario')";
            string campoAgrupado = "punto_hidrante.nombre,";
            if (agrupadoPor.Equals("paraje"))
            {
                campoAgrupado = "paraje.nombre,";
            }
            else
            {
                if (agrupadoPor.Equals("linea"))
                {
                    campoAgrupado = "linea_hidraulica.nombre,";
                }
            }
            // Grouping is by user, then group field, then use. No parcel ordering is applied.
            string ordenacion = " usuario.apellido1,usuario.apellido2, usuario.nombre," + campoAgrupado + " uso.id";
            database.SetSelect(select);
            database.SetFrom(from, "", "");
            database.SetWhere(and);
            database.SetOrderBy(ordenacion);
            rsQuery = database.EjecutaSelect();
        }

        /// <summary>
        /// Loads uses without the crop tables, so each use comes once per parcel row, then builds
        /// datosusuariocultivo. Crop names are fetched per use later through recuperarCultivosUso.
        /// </summary>
        private void recuperarDatosListadoPorUsuarioCultivo() {
            string select = "distinct parcela.id as idparcela, parcela.id_catastro, parcela.poligono, parcela.parcela, parcela.subparcela ,";
            select = select + " usuario.id as idusuario, usuario.nombre, usuario.apellido1, usuario.apellido2, paraje.id as idparaje, paraje.nombre as paraje, municipio.nombre as muni_parcela,";
            select = select + " uso.id as iduso, uso.tipo, uso_agricola.superficie as usoagricolasup, uso_precario.superficie as usoprecariosup, ";
            select = select + " municipio.codigo_catastral, punto_hidrante.nombre as hidrante, unidad_gestion.nombre as unidadgestion";
            string from = "";
            string where = "";
            if (tipoUsuario.Equals("propietario"))
            {
                from = "parcela inner join usuario on parcela.id_usuario_propietario = usuario.id inner join paraje on parcela.id_paraje = paraje.id";
                from = from + " inner join municipio on parcela.id_municipio = municipio.id INNER JOIN (uso LEFT JOIN uso_agricola ";
                from = from + " on uso.id = uso_agricola.id_uso";
                from = from + " LEFT JOIN uso_precario ";
                from = from + " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                from = from + " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                from = from + " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                from = from + " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                from = from + " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                where = "parcela.id_usuario_propietario = ";
            }
            else
            {
                if (tipoUsuario.Equals("usuario_arrendatario"))
                {
                    from = "parcela inner join paraje on parcela.id_paraje = paraje.id";
                    from = from + " inner join municipio on parcela.id_municipio = municipio.id INNER JOIN (uso LEFT JOIN uso_agricola ";
                    from = from + " on uso.id = uso_agricola.id_uso";
                    from = from + " LEFT JOIN uso_precario ";
                    from = from + " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                    from = from + " inner join usuario on uso.id_usuario_arrendatario = usuario.id";
                    from = from + " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                    from = from + " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                    from = from + " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                    from = from + " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                    where = "uso.id_usuario_arrendatario = ";
                }
                else
                {
                    if (this.tipoUsuario.Equals("usuario_agua"))
                    {
                        from = "parcela inner join paraje on parcela.id_paraje = paraje.id";
                        from = from + " inner join municipio on parcela.id_municipio = municipio.id INNER JOIN (uso LEFT JOIN uso_agricola ";
                        from = from + " on uso.id = uso_agricola.id_uso";
                        from = from + " LEFT JOIN uso_precario";
                        from = from + " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                        from = from + " inner join usuario on uso.id_usuario_agua = usuario.id";
                        from = from + " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                        from = from + " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                        from = from + " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                        from = from + " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                        where = "uso.id_usuario_agua = ";
                    }
                    else
                    {
                        from = "parcela inner join paraje on parcela.id_paraje = paraje.id";
                        from = from + " inner join municipio on parcela.id_municipio = municipio.id INNER JOIN (uso LEFT JOIN uso_agricola ";
                        from = from + " on uso.id = uso_agricola.id_uso";
                        from = from + " LEFT JOIN uso_precario";
                        from = from + " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                        from = from + " inner join usuario on uso.id_usuario_gastos = usuario.id";
                        from = from + " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                        from = from + " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                        from = from + " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                        from = from + " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                        where = "uso.id_usuario_gastos = ";
                    }
                }
            }
            string and = "";
            string filtroLnia = "";
            string filtroUnGsti = "";
            string filtroUsuario = "";
            if (idUnidadGestion > 0) {
                filtroUnGsti = " linea_hidraulica.id_unidad_gestion = " + idUnidadGestion + " AND ";
            }
            if (idLinea.Length > 0)
            {
                filtroLnia = " secundario_linea.id_linea_hidraulica = " + int.Parse(idLinea) + " AND ";
            }
            if (idUsuario.Length > 0)
            {
                filtroUsuario = where + int.Parse(idUsuario) + " AND ";
            }

            // Unlike the other listing queries, there is no sowing-date filter here. Every active
            // agricultural or tenant use of the selected users is included.
            and = filtroUnGsti + filtroLnia + filtroUsuario + "(uso.tipo='Agrícola' OR uso.tipo='Precario')";
            string ordenacion = " usuario.apellido1,usuario.apellido2, usuario.nombre, uso.id, paraje.nombre, municipio.nombre, parcela.poligono, parcela.parcela, parcela.subparcela, uso.id";
            database.SetSelect(select);
            database.SetFrom(from, "", "");
            database.SetWhere(and);
            database.SetOrderBy(ordenacion);
            rsQuery = database.EjecutaSelect();
            // Must run after rsQuery is set. It replaces datosusuariocultivo on each call.
            recuperarCultivosEnTablaHash();
        }

        /// <summary>
        /// Fills datosCultivosUsuarioAgrupado as user key ("apellido1 apellido2 nombre-id"), then
        /// group (unit, line or paraje), then crop key, then summed surface. The grouping values
        /// follow the same rule as recuperarCultivosTotalizadoEnTablaHash.
        /// </summary>
        private void recuperarCultivosAgrupadoEnTablaHash(string agrupadoPor) {
            Hashtable miFilaBD;
            int idUsuario = 0;
            string dameClaveUsuario = "";
            string nombreUsuario = "";
            datosCultivosUsuarioAgrupado = new Dictionary<string, Dictionary<string, ObjCultivosSuperficie>>();
            string unidad;
            Dictionary<string, ObjCultivosSuperficie> datosusu = new Dictionary<string, ObjCultivosSuperficie>();
            ObjCultivosSuperficie cult = new ObjCultivosSuperficie();
            ObjSupCultivo sup = new ObjSupCultivo();
            _logger.Debug("Antes de entrar a recorrer los datos");
            for (int i = 0; i < this.rsQuery.Count; i++) {
                _logger.Debug("inserto los datos en la tabla hash");
                miFilaBD = (Hashtable)this.rsQuery[i];
                idUsuario = System.Convert.ToInt32(miFilaBD["idusuario"].ToString());
                nombreUsuario = miFilaBD["apellido1"].ToString() + " " + miFilaBD["apellido2"].ToString()
                    + " " + miFilaBD["nombre"].ToString();
                dameClaveUsuario = nombreUsuario + "-" + idUsuario.ToString();
                if (datosCultivosUsuarioAgrupado.ContainsKey(dameClaveUsuario)) {
                    datosusu = datosCultivosUsuarioAgrupado[dameClaveUsuario];
                    if (agrupadoPor.Equals("unidad")) {
                        // The column name "unidad" must exist in rsQuery for this branch.
                        // recuperarDatosListadoPorUsuarioAgrupado selects it as "unidadgestion",
                        // so the indexer would return null there and ToString would throw.
                        unidad = miFilaBD["unidad"].ToString();
                    }
                    else {
                        if (agrupadoPor.Equals("linea"))
                        {
                            unidad = miFilaBD["linea"].ToString();
                        }
                        else
                        {
                            unidad = miFilaBD["paraje"].ToString();
                        }
                    }
                    int idUso = int.Parse(miFilaBD["iduso"].ToString());
                    string tipoUso = miFilaBD["tipo"].ToString();
                    _logger.Debug("recuperados los valores base de unidad, iduso y tipouso");
                    _logger.Debug("Llamo a recuperar cultivos");
                    string dameClaveonjCultivos = recuperarCultivosUso(idUso, tipoUso);
                    if(dameClaveonjCultivos.Length == 0)
                    {
                        dameClaveonjCultivos = "no cultivo";
                    }
                    _logger.Debug("Cultivos Recuperados");
                    _logger.Debug("Comprobar si existe la unidad");
                    if (datosusu.ContainsKey(unidad))
                    {
                        _logger.Debug("Si existe recupero los datos del diccionario de la unidad");
                        // cult and sup are references to the stored objects, so adding to
                        // sup.superficie updates the dictionary in place.
                        cult = datosusu[unidad];
                        if (cult.datosCultivos.ContainsKey(dameClaveonjCultivos))
                        {
                            _logger.Debug("Contiene el cultivo " + dameClaveonjCultivos);
                            sup = cult.datosCultivos[dameClaveonjCultivos];
                            _logger.Debug("Recupero los datos del cultivo para sumar la superficie ");
                            if (tipoUso.Equals("Precario"))
                            {
                                _logger.Debug("Suma superficie de Tipo de uso precario");
                                if (miFilaBD["usoprecariosup"].ToString().Length > 0)
                                {
                                    sup.superficie = sup.superficie + double.Parse(miFilaBD["usoprecariosup"].ToString());
                                }
                            }
                            else
                            {
                                if (miFilaBD["usoagricolasup"].ToString().Length > 0)
                                {
                                    sup.superficie = sup.superficie + double.Parse(miFilaBD["usoagricolasup"].ToString());
                                }
                            }
                        }
                        else
                        {
                            _logger.Debug("NO Contiene el cultivo " + dameClaveonjCultivos);
                            sup = new ObjSupCultivo();
                            if (tipoUso.Equals("Precario"))
                            {
                                if (miFilaBD["usoprecariosup"].ToString().Length > 0)
                                {
                                    sup.superficie = sup.superficie + double.Parse(miFilaBD["usoprecariosup"].ToString());
                                }
                            }
                            else
                            {
                                if (miFilaBD["usoagricolasup"].ToString().Length > 0)
                                {
                                    sup.superficie = sup.superficie + double.Parse(miFilaBD["usoagricolasup"].ToString());
                                }
                            }
                            cult.datosCultivos.Add(dameClaveonjCultivos, sup);
                        }
                    }
                    else
                    {
                        _logger.Debug("No existe la unidad hay que crear datos nuevos");
                        cult = new ObjCultivosSuperficie();
                        sup = new ObjSupCultivo();
                        _logger.Debug("Crear objetos new de cultivos y supconsumo");
                        if (tipoUso.Equals("Precario"))
                        {
                            _logger.Debug("Entro en tipo uso precario");
                            if (miFilaBD["usoprecariosup"].ToString().Length > 0)
                            {
                                sup.superficie = sup.superficie + double.Parse(miFilaBD["usoprecariosup"].ToString());
                                _logger.Debug("Asigno la superficie");
                            }
                        }
                        else
                        {
                            if (miFilaBD["usoagricolasup"].ToString().Length > 0)
                            {
                                sup.superficie = sup.superficie + double.Parse(miFilaBD["usoagricolasup"].ToString());
                                _logger.Debug("Asigno la superficie");
                            }
                        }
                        _logger.Debug("Asigno datos del cultivo Dicionario");
                        cult.datosCultivos.Add(dameClaveonjCultivos, sup);
                        _logger.Debug("Asigno datos a la unidad Dicionario");
                        // A new group for a user already present. Dictionary.Add would throw if
                        // unidad were already there, but this branch only runs when ContainsKey
                        // was false.
                        datosusu.Add(unidad, cult);
                    }
                }
                else
                {
                    datosusu = new Dictionary<string, ObjCultivosSuperficie>();
                    // The user is registered before any of its data is filled in, so later rows
                    // for the same user take the ContainsKey branch.
                    datosCultivosUsuarioAgrupado.Add(dameClaveUsuario, datosusu);
                    cult = new ObjCultivosSuperficie();
                    sup = new ObjSupCultivo();
                    _logger.Debug("SIN - Crear objetos new de cultivos y supconsumo");
                    if (agrupadoPor.Equals("unidad"))
                    {
                        unidad = miFilaBD["unidad"].ToString();
                    }
                    else
                    {
                        if (agrupadoPor.Equals("linea"))
                        {
                            unidad = miFilaBD["linea"].ToString();
                        }
                        else
                        {
                            unidad = miFilaBD["paraje"].ToString();
                        }
                    }
                    int idUso = int.Parse(miFilaBD["iduso"].ToString());
                    string tipoUso = miFilaBD["tipo"].ToString();
                    _logger.Debug("SIN - recuperados los valores base de unidad, iduso y tipouso");
                    _logger.Debug("SIN - Llamo a recuperar cultivos");
                    // This first-row path has no "no cultivo" replacement. The key comes straight
                    // from recuperarCultivosUso.
                    string dameClaveonjCultivos = recuperarCultivosUso(idUso, tipoUso);
                    if (tipoUso.Equals("Precario"))
                    {
                        _logger.Debug("SIN - Entro en tipo uso precario");
                        if (miFilaBD["usoprecariosup"].ToString().Length > 0)
                        {
                            sup.superficie = sup.superficie + double.Parse(miFilaBD["usoprecariosup"].ToString());
                            _logger.Debug("Asigno la superficie");
                        }
                    }
                    else
                    {
                        _logger.Debug("SIN - Entro en tipo uso agricola");
                        if (miFilaBD["usoagricolasup"].ToString().Length > 0)
                        {
                            sup.superficie = sup.superficie + double.Parse(miFilaBD["usoagricolasup"].ToString());
                            _logger.Debug("Asigno la superficie");
                        }
                    }
                    _logger.Debug("SIN - Asigno datos del cultivo Dicionario");
                    cult.datosCultivos.Add(dameClaveonjCultivos, sup);
                    _logger.Debug("SIN - Asigno datos a la unidad Dicionario");
                    datosusu.Add(unidad, cult);
                }
            }
        }

        /// <summary>
        /// Builds the tree for the per-crop PDF: user key, then crop key, then use id, then a table
        /// of that use's display fields. The user key is "apellido1 apellido2 nombre id", for
        /// example "Pérez Gil Ana 42", so sorting the keys later sorts users by surname. The id at
        /// the end keeps two users with the same name apart.
        /// </summary>
        private void recuperarCultivosEnTablaHash() {
            int idUsuario = 0;
            int idUso = 0;
            this.datosusuariocultivo = new Hashtable();
            Hashtable miFilaBD;
            Hashtable cultivosPorUsuarioUso = new Hashtable();
            Hashtable usuarioPorCultivoYUso = new Hashtable();
            Hashtable datosporusuariousocultivo = new Hashtable();
            String dameclavecultivo = "";
            string tipouso = "";
            string nombreUsuario = "";
            string dameclaveUsuario = "";
            for (int i = 0; i < this.rsQuery.Count; i++) {
                miFilaBD = (Hashtable)this.rsQuery[i];
                idUsuario = System.Convert.ToInt32(miFilaBD["idusuario"].ToString());
                nombreUsuario = miFilaBD["apellido1"].ToString() + " " + miFilaBD["apellido2"].ToString()
                    + " " + miFilaBD["nombre"].ToString();
                // The separator here is a space. recuperarCultivosAgrupadoEnTablaHash uses "-"
                // instead, so keys from the two trees are not interchangeable.
                dameclaveUsuario = nombreUsuario + " " + idUsuario.ToString();
                idUso = System.Convert.ToInt32(miFilaBD["iduso"].ToString());

                // Comprobar si ya esta insertado el usuario en el hash sino crear todos los objetos
                if (datosusuariocultivo.ContainsKey(dameclaveUsuario)) {

                    // Recuperar hashtable del cultivo y el uso del usuario
                    cultivosPorUsuarioUso = (Hashtable)datosusuariocultivo[dameclaveUsuario];
                    // Definir tipo de uso
                    tipouso = miFilaBD["tipo"].ToString();
                    // Recuperar el string con los cultivos del uso
                    dameclavecultivo = recuperarCultivosUso(idUso, tipouso);
                    // Comprobar si el cultivo ya esta recuperado si no crear dato
                    if (cultivosPorUsuarioUso.ContainsKey(dameclavecultivo)) {
                        usuarioPorCultivoYUso = (Hashtable)cultivosPorUsuarioUso[dameclavecultivo];
                    }
                    else {
                        usuarioPorCultivoYUso = new Hashtable();
                        cultivosPorUsuarioUso.Add(dameclavecultivo, usuarioPorCultivoYUso);
                    }
                    // Crear key de tipo uso
                    datosporusuariousocultivo = new Hashtable();
                    // Hashtable.Add throws ArgumentException if the same use id is added twice
                    // under one crop key. Each use must therefore reach this point only once per
                    // user and crop string.
                    usuarioPorCultivoYUso.Add(idUso, datosporusuariousocultivo);
                    tipouso = miFilaBD["tipo"].ToString();

                    // Recuperar datos del usuario
                    datosporusuariousocultivo.Add("apellido1", miFilaBD["apellido1"].ToString());
                    datosporusuariousocultivo.Add("apellido2", miFilaBD["apellido2"].ToString());
                    datosporusuariousocultivo.Add("nombre", miFilaBD["nombre"].ToString());
                    datosporusuariousocultivo.Add("muni_parcela", miFilaBD["muni_parcela"].ToString());
                    datosporusuariousocultivo.Add("paraje", miFilaBD["paraje"].ToString());
                    datosporusuariousocultivo.Add("tipo", tipouso);
                    datosporusuariousocultivo.Add("hidrante", miFilaBD["hidrante"].ToString());
                    datosporusuariousocultivo.Add("id_catastro", miFilaBD["id_catastro"].ToString());
                    datosporusuariousocultivo.Add("codigo_catastral", miFilaBD["codigo_catastral"].ToString());
                    datosporusuariousocultivo.Add("iduso", miFilaBD["iduso"].ToString());
                    datosporusuariousocultivo.Add("poligono", miFilaBD["poligono"].ToString());
                    datosporusuariousocultivo.Add("parcela", miFilaBD["parcela"].ToString());
                    datosporusuariousocultivo.Add("subparcela", miFilaBD["subparcela"].ToString());
                    if (tipouso.Equals("Agrícola")) {
                        if (!datosporusuariousocultivo.ContainsKey("superficie"))
                            datosporusuariousocultivo.Add("superficie", miFilaBD["usoagricolasup"].ToString());
                    }
                    else {
                        if (!datosporusuariousocultivo.ContainsKey("superficie"))
                            datosporusuariousocultivo.Add("superficie", miFilaBD["usoprecariosup"].ToString());
                    }
                }
                else {
                    // Definir tipo de uso
                    tipouso = miFilaBD["tipo"].ToString();
                    // Recuperar el string con los cultivos del uso
                    dameclavecultivo = recuperarCultivosUso(idUso, tipouso);
                    // Crear todos los datos
                    cultivosPorUsuarioUso = new Hashtable();
                    // Hashtable de datosusuariocultivo se crea de nuevo apunta a la nueva clave del usuario

                    datosusuariocultivo.Add(dameclaveUsuario, cultivosPorUsuarioUso);
                    usuarioPorCultivoYUso = new Hashtable();
                    cultivosPorUsuarioUso.Add(dameclavecultivo, usuarioPorCultivoYUso);
                    // Crear key de tipo uso
                    datosporusuariousocultivo = new Hashtable();
                    // This is the first use stored for a new user. RellenarPorUsuarioCultivoPdf
                    // reads the user's name from the first crop and first use it finds, so every
                    // user entry must hold at least one use.
                    usuarioPorCultivoYUso.Add(idUso, datosporusuariousocultivo);
                    tipouso = miFilaBD["tipo"].ToString();

                    // Recuperar datos del usuario
                    datosporusuariousocultivo.Add("apellido1", miFilaBD["apellido1"].ToString());
                    datosporusuariousocultivo.Add("apellido2", miFilaBD["apellido2"].ToString());
                    datosporusuariousocultivo.Add("nombre", miFilaBD["nombre"].ToString());
                    datosporusuariousocultivo.Add("muni_parcela", miFilaBD["muni_parcela"].ToString());
                    datosporusuariousocultivo.Add("paraje", miFilaBD["paraje"].ToString());
                    datosporusuariousocultivo.Add("tipo", tipouso);
                    datosporusuariousocultivo.Add("hidrante", miFilaBD["hidrante"].ToString());
                    datosporusuariousocultivo.Add("id_catastro", miFilaBD["id_catastro"].ToString());
                    datosporusuariousocultivo.Add("codigo_catastral", miFilaBD["codigo_catastral"].ToString());
                    datosporusuariousocultivo.Add("iduso", miFilaBD["iduso"].ToString());
                    datosporusuariousocultivo.Add("poligono", miFilaBD["poligono"].ToString());
                    datosporusuariousocultivo.Add("parcela", miFilaBD["parcela"].ToString());
                    datosporusuariousocultivo.Add("subparcela", miFilaBD["subparcela"].ToString());
                    if (tipouso.Equals("Agrícola")) {
                        if (!datosporusuariousocultivo.ContainsKey("superficie"))
                            datosporusuariousocultivo.Add("superficie", miFilaBD["usoagricolasup"].ToString());
                    }
                    else {
                        if (!datosporusuariousocultivo.ContainsKey("superficie"))
                            datosporusuariousocultivo.Add("superficie", miFilaBD["usoprecariosup"].ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Funcion que delvuelve una cadena con todos los cultivos del uso en cuestion
        /// </summary>
        /// <param name="idUso">ID del uso del que se solicitan los cultivos</param>
        /// <param name="tipoUso">Tipo de uso del que se solicitan los cultivos</param>
        /// <returns>Cadena con los cultivos contenidos en el uso</returns>
        private string recuperarCultivosUso(int idUso, string tipoUso) {
            UsoCultivoManager usoCultivo = new UsoCultivoManager();
            string dameclavecultivo = "";
            // Any tipo other than "Precario" is read as an agricultural use. The queries only
            // return "Agrícola" or "Precario" rows.
            if (tipoUso.Equals("Precario")) {
                _logger.Debug("Recupero cultivos de uso precario");
                // The cast assumes GetLista returns UsoCultivoPrecario[] for "Precario". Any other
                // array type throws InvalidCastException here.
                UsoCultivoPrecario[] getCultivo = (UsoCultivoPrecario[])usoCultivo.GetLista(idUso.ToString(), tipoUso);
                _logger.Debug("Recorrer los cultivos");
                for (int i = 0; i < getCultivo.Length; i++) {
                    _logger.Debug("Recupero nombre del cultivo");
                    dameclavecultivo = dameclavecultivo + getCultivo[i].GetNombreCultivo() + " | ";
                }
            }
            else {
                _logger.Debug("Recupero cultivos de uso agricola");
                UsoCultivoAgricola[] getCultivo = (UsoCultivoAgricola[])usoCultivo.GetLista(idUso.ToString(), tipoUso);
                _logger.Debug("Recorrer los cultivos");
                for (int i = 0; i < getCultivo.Length; i++) {
                    _logger.Debug("Recupero nombre del cultivo");
                    dameclavecultivo = dameclavecultivo + getCultivo[i].GetNombreCultivo() + " | ";
                }
            }
            _logger.Debug("Devolver los cultivos de uso " + dameclavecultivo);
            // With no crops the key becomes "sin cultivo", so every crop-less use is grouped and
            // summed under that single label.
            if (dameclavecultivo.Equals(""))
            {
                _logger.Debug("Sin cultivo idUso " + idUso.ToString());
                dameclavecultivo = "sin cultivo";
            }
            return dameclavecultivo;
        }

        /// <summary>
        /// Sums surface per group and crop key into datosCultivosTotales. agrupadoPor "unidad"
        /// groups by management unit and "linea" by hydraulic line; any other value groups by
        /// paraje. For example, two agricultural uses of 1.5 and 2.25 in the same line with key
        /// "Maíz | " give one entry of 3.75 under that line.
        /// </summary>
        private void recuperarCultivosTotalizadoEnTablaHash(string agrupadoPor)
        {
            datosCultivosTotales = new Dictionary<string, ObjCultivosSuperficie>();
            _logger.Debug("Antes de entrar a recorrer los datos");
            Hashtable miFilaBD;
            for (int i = 0; i < this.rsQuery.Count; i++) {
                _logger.Debug("inserto los datos en la tabla hash");
                miFilaBD = (Hashtable)this.rsQuery[i];
                // Columns come from recuperarDatosTotalizado's aliases: "unidad", "linea",
                // "paraje", "superficieagr", "superficiepre". A use with no line or unit gives an
                // empty string from ToString, and all such uses are grouped under "".
                string unidad;
                if (agrupadoPor.Equals("unidad"))
                {
                    unidad = miFilaBD["unidad"].ToString();
                }
                else {
                    if (agrupadoPor.Equals("linea"))
                    {
                        unidad = miFilaBD["linea"].ToString();
                    }
                    else
                    {
                        unidad = miFilaBD["paraje"].ToString();
                    }
                }
                int idUso = int.Parse(miFilaBD["iduso"].ToString());
                string tipoUso = miFilaBD["tipo"].ToString();
                _logger.Debug("recuperados los valores base de unidad, iduso y tipouso");
                _logger.Debug("Llamo a recuperar cultivos");
                string dameClaveonjCultivos = recuperarCultivosUso(idUso, tipoUso);
                // recuperarCultivosUso already replaces an empty result with "sin cultivo".
                if (dameClaveonjCultivos.Length == 0)
                {
                    dameClaveonjCultivos = "no cultivo";
                }
                _logger.Debug("Cultivos Recuperados");
                _logger.Debug("Comprobar si existe la unidad");
                if (datosCultivosTotales.ContainsKey(unidad))
                {
                    _logger.Debug("Si existe recupero los datos del diccionario de la unidad");
                    ObjCultivosSuperficie cult = datosCultivosTotales[unidad];
                    if (cult.datosCultivos.ContainsKey(dameClaveonjCultivos))
                    {
                        ObjSupCultivo sup = cult.datosCultivos[dameClaveonjCultivos];
                        if (tipoUso.Equals("Precario"))
                        {
                            // An empty surface field means the column was NULL from the left join.
                            // It adds nothing, and the crop key is still registered with 0.
                            if (miFilaBD["superficiepre"].ToString().Length > 0)
                            {
                                // double.Parse here uses the current thread culture, so the
                                // decimal separator the database text uses must match it.
                                sup.superficie = sup.superficie + double.Parse(miFilaBD["superficiepre"].ToString());
                            }
                        }
                        else
                        {
                            if (miFilaBD["superficieagr"].ToString().Length > 0)
                            {
                                sup.superficie = sup.superficie + double.Parse(miFilaBD["superficieagr"].ToString());
                            }
                        }
                    }
                    else
                    {
                        ObjSupCultivo sup = new ObjSupCultivo();
                        if (tipoUso.Equals("Precario"))
                        {
                            if (miFilaBD["superficiepre"].ToString().Length > 0)
                            {
                                sup.superficie = sup.superficie + double.Parse(miFilaBD["superficiepre"].ToString());
                            }
                        }
                        else
                        {
                            if (miFilaBD["superficieagr"].ToString().Length > 0)
                            {
                                sup.superficie = sup.superficie + double.Parse(miFilaBD["superficieagr"].ToString());
                            }
                        }
                        // The new crop is added to the ObjCultivosSuperficie already in the dictionary, so
                        // the change shows through datosCultivosTotales without storing it again.
                        cult.datosCultivos.Add(dameClaveonjCultivos, sup);
                    }
                }
                else
                {
                    _logger.Debug("No existe la unidad hay que crear datos nuevos");
                    ObjCultivosSuperficie cult = new ObjCultivosSuperficie();
                    ObjSupCultivo sup = new ObjSupCultivo();
                    _logger.Debug("Crear objetos new de cultivos y supconsumo");
                    if (tipoUso.Equals("Precario"))
                    {
                        _logger.Debug("Entro en tipo uso precario");
                        if (miFilaBD["superficiepre"].ToString().Length > 0)
                        {
                            sup.superficie = sup.superficie + double.Parse(miFilaBD["superficiepre"].ToString());
                            _logger.Debug("Asigno la superficie");
                        }
                    }
                    else
                    {
                        if (miFilaBD["superficieagr"].ToString().Length > 0)
                        {
                            sup.superficie = sup.superficie + double.Parse(miFilaBD["superficieagr"].ToString());
                            _logger.Debug("Asigno la superficie");
                        }
                    }
                    _logger.Debug("Asigno datos del cultivo Dicionario");
                    cult.datosCultivos.Add(dameClaveonjCultivos, sup);
                    _logger.Debug("Asigno datos a la unidad Dicionario");
                    datosCultivosTotales.Add(unidad, cult);
                }
                

            }
        }


    }
}
