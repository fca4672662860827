/*
 * Builds a three-sheet spreadsheet report of parcel areas summed by irrigation type, municipality
 * and crop, and returns the generated file name. GenerarXls drives the process: it creates a
 * time-stamped workbook, then for each sheet adds the sheet, runs one grouped query whose rows
 * land in the shared rsQuery list, and writes a header row plus one row per result before moving
 * on. Each query overwrites rsQuery, so each fill method must run right after its own query and
 * before the next one. Crop ids are turned into names through NecesidadesHidricasManager, and
 * header labels come from an XML strings file loaded in the constructor.
 */
using System;
using System.Collections;
using log4net;
using QUAVALIO;

namespace QUAVALIO
{
    public class ExcelINE : CapaNegocioBase
    {
        #region Properties

        /// <summary>
        /// Static, so it is shared by every instance; it only records progress messages through the
        /// report steps.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("ExcelINE");

        /// <summary>
        /// Spanish (es-ES) culture built with user overrides allowed. The double.Parse calls below
        /// don't receive it, so they parse with the thread's current culture.
        /// </summary>
        IFormatProvider cultura;

        /// <summary>
        /// Result rows of the most recent query, each a Hashtable keyed by column name or alias.
        /// Every recuperarDatos method replaces it, and the matching Rellenar method reads it.
        /// </summary>
        ArrayList rsQuery;

        #region Cabeceras XLS
        /// <summary>
        /// Header labels, each read from the XML strings file under a key equal to the field name.
        /// </summary>
        string CabIdCatastro;
        string CabApellidos;
        string CabNombre;
        string CabSupCatastral;
        string CabSupRiego;
        string CabSupPrecario;
        string CabSuperficie;
        string CabTipoRiego;
        string CabCultivoAgr;
        string CabCultivoPre;
        string CabPrecario;
        string CabNombreMunicipio;
        string CabParaje;
        string CabCodigoMunicipio;
        string CabPoligono;
        string CabParcela;
        string CabSubParcela;
        string CabIdPropietario;
        string CabApellidosUsuarioAgua;
        string CabApellidosUsuarioGastos;
        string CabApellidosUsuarioArrendatario;
        string CabNombreUsuarioAgua;
        string CabNombreUsuarioGastos;
        string CabNombreUsuarioArrendatario;
        #endregion

        /// <summary>
        /// Workbook being built. GenerarNombreExcel creates it fresh, so every GenerarXls call
        /// starts a new file.
        /// </summary>
        private UtilidadesExcel xls_document;
        /// <summary>
        /// File name only (report prefix, timestamp, .xlsx); this is the value GenerarXls returns.
        /// </summary>
        string nameFileXls;
        /// <summary>
        /// Full path: the temporary directory from Utilidades.GetPathTmp followed by nameFileXls.
        /// It is handed to the workbook as its save target.
        /// </summary>
        string file_xls;

        #endregion

        /// <summary>
        /// Loads every header label from ExcelParcelas.xml for language "es". The culture and
        /// labels are set once here and reused by all three sheets.
        /// </summary>
        public ExcelINE()
        {
            string file = "ExcelParcelas.xml";
            cultura = new System.Globalization.CultureInfo("es-ES", true);
            string idioma = "es";

            CabNombre = Utilidades.GetCadenaXml(file, idioma, "CabNombre");
            CabApellidos = Utilidades.GetCadenaXml(file, idioma, "CabApellidos");
            CabSupCatastral = Utilidades.GetCadenaXml(file, idioma, "CabSupCatastral");
            CabSupRiego = Utilidades.GetCadenaXml(file, idioma, "CabSupRiego");
            CabSupPrecario = Utilidades.GetCadenaXml(file, idioma, "CabSupPrecario");
            CabSuperficie = Utilidades.GetCadenaXml(file, idioma, "CabSuperficie");
            CabNombreMunicipio = Utilidades.GetCadenaXml(file, idioma, "CabNombreMunicipio");
            CabParaje = Utilidades.GetCadenaXml(file, idioma, "CabParaje");
            CabCodigoMunicipio = Utilidades.GetCadenaXml(file, idioma, "CabCodigoMunicipio");
            CabPoligono = Utilidades.GetCadenaXml(file, idioma, "CabPoligono");
            CabParcela = Utilidades.GetCadenaXml(file, idioma, "CabParcela");
            CabSubParcela = Utilidades.GetCadenaXml(file, idioma, "CabSubParcela");
            CabPrecario = Utilidades.GetCadenaXml(file, idioma, "CabPrecario");
            CabIdPropietario = Utilidades.GetCadenaXml(file, idioma, "CabIdPropietario");
            CabApellidosUsuarioAgua = Utilidades.GetCadenaXml(file, idioma, "CabApellidosUsuarioAgua");
            CabApellidosUsuarioGastos = Utilidades.GetCadenaXml(file, idioma, "CabApellidosUsuarioGastos");
            CabApellidosUsuarioArrendatario = Utilidades.GetCadenaXml(file, idioma, "CabApellidosUsuarioArrendatario");
            CabNombreUsuarioAgua = Utilidades.GetCadenaXml(file, idioma, "CabNombreUsuarioAgua");
            CabNombreUsuarioGastos = Utilidades.GetCadenaXml(file, idioma, "CabNombreUsuarioGastos");
            CabNombreUsuarioArrendatario = Utilidades.GetCadenaXml(file, idioma, "CabNombreUsuarioArrendatario");
            CabIdCatastro = Utilidades.GetCadenaXml(file, idioma, "CabIdCatastro");
            CabTipoRiego = Utilidades.GetCadenaXml(file, idioma, "CabTipoRiego");
            CabCultivoAgr = Utilidades.GetCadenaXml(file, idioma, "CabCultivoAgr");
            CabCultivoPre = Utilidades.GetCadenaXml(file, idioma, "CabCultivoPre");
        }

        /// <summary>
        /// Builds the name from the report prefix and the current time to the second. For example,
        /// prefix ExcelINE gives ExcelINE, then the ddMMyyyy_HHmmss stamp, then .xlsx. It then
        /// opens a new workbook bound to the full temp path. Two reports started in the same second
        /// get the same name and path.
        /// </summary>
        private void GenerarNombreExcel(string informe)
        {
            //nombre componente del path
            this.nameFileXls = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx";
            //path completo
            this.file_xls = Utilidades.GetPathTmp() + nameFileXls;
            _logger.Info("Ya genero el nombre y antes de generar documento xls " + file_xls);

            xls_document = new UtilidadesExcel();
            xls_document.SetNameFileXls(file_xls);

            _logger.Info("inicializado documento excel");
        }

        /// <summary>
        /// Returns only the file name, not the full path; the file itself sits in the temporary
        /// directory. If a query or parse throws, the exception propagates and SaveExcelFile is
        /// never reached.
        /// </summary>
        public String GenerarXls()
        {
            _logger.Debug("GenerarXls ExcelINE");
            GenerarNombreExcel("ExcelINE");

            // Each sheet is added just before its query and its rows, keeping add, fetch and fill
            // together in this order.
            xls_document.AddSheet("Tipo Riego Municipio");
            _logger.Debug("Recuperar Datos Tipo Riego Municipio");
            recuperarDatosTipoRiegoMunicipio();
            _logger.Debug("Rellenar Xls Tipo Riego Municipio");
            RellenarXlsTipoRiegoMunicipio();

            _logger.Debug("Anyadir Hoja de tipos de riego y cultivo");
            xls_document.AddSheet("Tipo Riego Cultivo");
            _logger.Debug("Recuperar Datos Tipo Riego Cultivo");
            recuperarDatosTipoRiegoCultivo();
            _logger.Debug("Rellenar Xls Tipo Riego Cultivo");
            RellenarXlsTipoRiegoCultivo();

            _logger.Debug("Anyadir Hoja de tipos de riego, municipio y cultivo");
            xls_document.AddSheet("Tipo Riego Cultivo Municipios");
            _logger.Debug("Recuperar Datos Tipo Riego Cultivo Municipios");
            recuperarDatosTipoRiegoCultivoMunicipios();
            _logger.Debug("Rellenar Xls Tipo Riego Cultivo Municipios");
            RellenarXlsTipoRiegoCultivoMunicipios();

            _logger.Debug("Cerrar Xls");
            // The file is saved once, after all three sheets are filled.
            xls_document.SaveExcelFile();

            _logger.Debug("Devolver nombre de fichero");

            return this.nameFileXls;
        }

        /// <summary>
        /// Writes the irrigation-by-crop sheet: a header row at row index 1, then one row per query
        /// result from index 2. Column 1 holds the summed agricultural use area and column 2 the
        /// summed precarious use area, under the SupRiego and SupPrecario labels.
        /// </summary>
        private void RellenarXlsTipoRiegoCultivo() {
            int i = 1;
            _logger.Debug("Cabeceras");
            xls_document.AddCellData(0, i, this.CabSupCatastral, true);
            xls_document.AddCellData(1, i, this.CabSupRiego, true);
            xls_document.AddCellData(2, i, this.CabSupPrecario, true);
            xls_document.AddCellData(3, i, this.CabTipoRiego, true);
            xls_document.AddCellData(4, i, this.CabCultivoAgr, true);
            xls_document.AddCellData(5, i, this.CabCultivoPre, true);
            i++;
            _logger.Debug("Antes bucle");
            Hashtable htDatos;
            for (int j = 0; j < rsQuery.Count; j++)
            {
                htDatos = (Hashtable)rsQuery[j];
                // These defaults leave a cell at 0 or empty when the result has no crop or area
                // for that use.
                int id_cultivo_agr = 0;
                int id_cultivo_pre = 0;
                double sum_catastral = 0;
                double sum_agricola = 0;
                double sum_pre = 0;
                string cultivo_agr = "";
                string cultivo_pre = "";
                // Each use has three cases. If a crop id is present, the row gets the area and
                // crop name. If the id is empty but an area is present, it gets the area with an
                // empty name. If both are empty, it keeps 0 and empty. Example: an empty id with
                // area 12.5 writes 12.5 and a blank crop cell. In the first case the area must be
                // non-empty, because double.Parse throws on an empty string.
                if (htDatos["id_cultivo_agricola"].ToString().Length > 0)
                {
                    id_cultivo_agr = int.Parse(htDatos["id_cultivo_agricola"].ToString());
                    sum_agricola = sum_agricola = double.Parse(htDatos["sum_uso_agricola_superficie"].ToString());
                    // Each call creates its own lookup manager, so every row with a crop id costs
                    // one lookup per use.
                    cultivo_agr = recuperarNombreCultivo(id_cultivo_agr);
                }
                else if (htDatos["sum_uso_agricola_superficie"].ToString().Length > 0)
                {
                    sum_agricola = sum_agricola = double.Parse(htDatos["sum_uso_agricola_superficie"].ToString());
                }
                if (htDatos["id_cultivo_precario"].ToString().Length > 0)
                {
                    id_cultivo_pre = int.Parse(htDatos["id_cultivo_precario"].ToString());
                    sum_pre = double.Parse(htDatos["sum_uso_precario_superficie"].ToString());
                    cultivo_pre = recuperarNombreCultivo(id_cultivo_pre);
                }
                else if (htDatos["sum_uso_precario_superficie"].ToString().Length > 0)
                {
                    sum_pre = double.Parse(htDatos["sum_uso_precario_superficie"].ToString());
                }
                string tipo_riego = htDatos["riego"].ToString();
                // The cadastral sum is parsed unconditionally, so an empty value here throws
                // FormatException and stops the whole report.
                sum_catastral = double.Parse(htDatos["sum_parcela_sup_catastral"].ToString());

                // The format #,0.0000 groups thousands and keeps four decimals, so 1234.5 shows as
                // 1,234.5000 in a locale with comma grouping.
                xls_document.AddCellData(0, i, sum_catastral, false, "#,0.0000");
                xls_document.AddCellData(1, i, sum_agricola, false, "#,0.0000");
                xls_document.AddCellData(2, i, sum_pre, false, "#,0.0000");
                xls_document.AddCellData(3, i, tipo_riego, false);
                xls_document.AddCellData(4,i,cultivo_agr, false);
                xls_document.AddCellData(5, i, cultivo_pre, false);
                i++;
            }
        }

        /// <summary>
        /// Uses the same layout and parsing as the crop sheet, with the municipality name inserted
        /// as column 4. The two crop-name columns shift to 5 and 6.
        /// </summary>
        private void RellenarXlsTipoRiegoCultivoMunicipios()
        {
            int i = 1;
            _logger.Debug("Cabeceras");
            xls_document.AddCellData(0, i, this.CabSupCatastral, true);
            xls_document.AddCellData(1, i, this.CabSupRiego, true);
            xls_document.AddCellData(2, i, this.CabSupPrecario, true);
            xls_document.AddCellData(3, i, this.CabTipoRiego, true);
            xls_document.AddCellData(4, i, this.CabNombreMunicipio, true);
            xls_document.AddCellData(5, i, this.CabCultivoAgr, true);
            xls_document.AddCellData(6, i, this.CabCultivoPre, true);
            i++;
            _logger.Debug("Antes bucle");
            Hashtable htDatos;
            for (int j = 0; j < rsQuery.Count; j++)
            {
                htDatos = (Hashtable)rsQuery[j];
                int id_cultivo_agr = 0;
                int id_cultivo_pre = 0;
                double sum_catastral = 0;
                double sum_agricola = 0;
                double sum_pre = 0;
                string cultivo_agr = "";
                string cultivo_pre = "";
                // Same three cases per use as in RellenarXlsTipoRiegoCultivo; the area must be
                // non-empty whenever the crop id is.
                if (htDatos["id_cultivo_agricola"].ToString().Length > 0)
                {
                    id_cultivo_agr = int.Parse(htDatos["id_cultivo_agricola"].ToString());
                    sum_agricola = sum_agricola = double.Parse(htDatos["sum_uso_agricola_superficie"].ToString());
                    cultivo_agr = recuperarNombreCultivo(id_cultivo_agr);
                }
                else if (htDatos["sum_uso_agricola_superficie"].ToString().Length > 0)
                {
                    sum_agricola = sum_agricola = double.Parse(htDatos["sum_uso_agricola_superficie"].ToString());
                }
                if (htDatos["id_cultivo_precario"].ToString().Length > 0)
                {
                    id_cultivo_pre = int.Parse(htDatos["id_cultivo_precario"].ToString());
                    sum_pre = double.Parse(htDatos["sum_uso_precario_superficie"].ToString());
                    cultivo_pre = recuperarNombreCultivo(id_cultivo_pre);
                }
                else if (htDatos["sum_uso_precario_superficie"].ToString().Length > 0)
                {
                    sum_pre = double.Parse(htDatos["sum_uso_precario_superficie"].ToString());
                }
                string tipo_riego = htDatos["riego"].ToString();
                // municipio is the alias given to municipio.nombre in the query.
                string municipio = htDatos["municipio"].ToString();
                sum_catastral = double.Parse(htDatos["sum_parcela_sup_catastral"].ToString());

                xls_document.AddCellData(0, i, sum_catastral, false, "#,0.0000");
                xls_document.AddCellData(1, i, sum_agricola, false, "#,0.0000");
                xls_document.AddCellData(2, i, sum_pre, false, "#,0.0000");
                xls_document.AddCellData(3, i, tipo_riego, false);
                xls_document.AddCellData(4, i, municipio, false);
                xls_document.AddCellData(5, i, cultivo_agr, false);
                xls_document.AddCellData(6, i, cultivo_pre, false);
                i++;
            }
        }

        /// <summary>
        /// Writes the irrigation-by-municipality sheet: a header at row index 1, then one row per
        /// pair of irrigation type and municipality. Unlike the crop sheets, the areas here are
        /// sums of the parcel's own sup_riego and sup_precario. All three are parsed
        /// unconditionally, so an empty value throws.
        /// </summary>
        private void RellenarXlsTipoRiegoMunicipio() {
            int i = 1;
            _logger.Debug("Cabeceras");
            xls_document.AddCellData(0, i, this.CabSupCatastral, true);
            xls_document.AddCellData(1, i, this.CabSupRiego, true);
            xls_document.AddCellData(2, i, this.CabSupPrecario, true);
            xls_document.AddCellData(3, i, this.CabTipoRiego, true);
            xls_document.AddCellData(4, i, this.CabNombreMunicipio, true);
            i++;
            _logger.Debug("Antes bucle");
            Hashtable htDatos;
            for (int j = 0; j < rsQuery.Count; j++)
            {
                htDatos = (Hashtable)rsQuery[j];
                string municipio = htDatos["municipio"].ToString();
                string tipo_riego = htDatos["riego"].ToString();
                double sum_catastral = 0;
                double sum_riego = 0;
                double sum_precario = 0;
                sum_catastral = double.Parse(htDatos["sum_parcela_sup_catastral"].ToString());
                sum_riego = double.Parse(htDatos["sum_parcela_sup_riego"].ToString());
                sum_precario = double.Parse(htDatos["sum_parcela_sup_precario"].ToString());

                xls_document.AddCellData(0, i, sum_catastral, false, "#,0.0000");
                xls_document.AddCellData(1, i, sum_riego, false, "#,0.0000");
                xls_document.AddCellData(2, i, sum_precario, false, "#,0.0000");
                xls_document.AddCellData(3, i, tipo_riego, false);
                xls_document.AddCellData(4, i, municipio, false, "#,0");
                i++;
            }
        }

        /// <summary>
        /// Groups every parcel by irrigation type and municipality. The inner join drops parcels
        /// without a matching municipality. The left join keeps parcels with no irrigation type,
        /// grouped under a null type. Rows are ordered by type name, then municipality.
        /// </summary>
        private void recuperarDatosTipoRiegoMunicipio()
        {
            string select = " sum(parcela.sup_catastral), sum(parcela.sup_riego), sum(parcela.sup_precario),";
            select += " rel_tipo_riego_parcela.id_tipo_riego, tipo_riego.riego, municipio.nombre as municipio";
            string from = "parcela inner join municipio on parcela.id_municipio = municipio.id left join (rel_tipo_riego_parcela left join tipo_riego on rel_tipo_riego_parcela.id_tipo_riego = tipo_riego.id) ON parcela.id = rel_tipo_riego_parcela.id_parcela";
            string where = "";
            string group_by = "rel_tipo_riego_parcela.id_tipo_riego, tipo_riego.riego, municipio.nombre";
            string order_by = "tipo_riego.riego, municipio.nombre";

            // All query parts are set on the shared database builder before EjecutaSelect, whose
            // rows replace rsQuery.
            database.SetSelect(select);
            database.SetFrom(from, "", "");
            database.SetWhere(where);
            database.SetGroupBy(group_by);
            database.SetOrderBy(order_by);
            this.rsQuery = database.EjecutaSelect();
        }

        /// <summary>
        /// Sums areas per irrigation type and per pair of agricultural and precarious crop ids.
        /// Only parcels with a use listed in uso_activo are counted, because uso and uso_activo are
        /// inner-joined to the parcel. Agricultural and precarious data are left-joined, so either
        /// crop id may come back empty. RellenarXlsTipoRiegoCultivo reads the aliases
        /// id_cultivo_agricola and id_cultivo_precario as keys.
        /// </summary>
        private void recuperarDatosTipoRiegoCultivo()
        {
            string select = "sum(parcela.sup_catastral), sum(uso_agricola.superficie), sum(uso_precario.superficie), rel_tipo_riego_parcela.id_tipo_riego, tipo_riego.riego,";
            select += " uso_cultivo.id_cultivo as id_cultivo_agricola, uso_cultivo_precario.id_cultivo as id_cultivo_precario";
            string from = "parcela LEFT JOIN (rel_tipo_riego_parcela LEFT JOIN tipo_riego ON rel_tipo_riego_parcela.id_tipo_riego = tipo_riego.id)";
            from += " ON parcela.id = rel_tipo_riego_parcela.id_parcela";
            from += " INNER JOIN (uso LEFT JOIN (uso_agricola LEFT JOIN uso_cultivo ON uso_agricola.id_uso = uso_cultivo.id_uso_agricola) ON uso.id = uso_agricola.id_uso";
            from += " LEFT JOIN (uso_precario LEFT JOIN uso_cultivo_precario ON uso_precario.id_uso = uso_cultivo_precario.id_uso_precario )ON uso.id = uso_precario.id_uso";
            from += " INNER JOIN uso_activo ON uso.id = uso_activo.id_uso) ON parcela.id = uso.id_parcela";
            string where = "";
            string group_by = "rel_tipo_riego_parcela.id_tipo_riego, tipo_riego.riego, uso_cultivo.id_cultivo, uso_cultivo_precario.id_cultivo";
            // Sorts by the riego column name directly, then by the two crop ids.
            string order_by = "riego, uso_cultivo.id_cultivo, uso_cultivo_precario.id_cultivo";

            database.SetSelect(select);
            database.SetFrom(from, "", "");
            database.SetWhere(where);
            database.SetGroupBy(group_by);
            database.SetOrderBy(order_by);
            this.rsQuery = database.EjecutaSelect();
        }

        /// <summary>
        /// Uses the same joins and grouping as recuperarDatosTipoRiegoCultivo, with municipality
        /// added. It adds an inner join to municipio, selects municipio.nombre under the alias
        /// municipio, and splits the grouping and order further by municipality.
        /// </summary>
        private void recuperarDatosTipoRiegoCultivoMunicipios()
        {
            string select = "sum(parcela.sup_catastral), sum(uso_agricola.superficie), sum(uso_precario.superficie), rel_tipo_riego_parcela.id_tipo_riego, tipo_riego.riego,";
            select += " municipio.nombre as municipio, uso_cultivo.id_cultivo as id_cultivo_agricola, uso_cultivo_precario.id_cultivo as id_cultivo_precario";
            string from = "parcela LEFT JOIN (rel_tipo_riego_parcela LEFT JOIN tipo_riego ON rel_tipo_riego_parcela.id_tipo_riego = tipo_riego.id)";
            from += " ON parcela.id = rel_tipo_riego_parcela.id_parcela";
            from += " INNER JOIN (uso LEFT JOIN (uso_agricola LEFT JOIN uso_cultivo ON uso_agricola.id_uso = uso_cultivo.id_uso_agricola) ON uso.id = uso_agricola.id_uso";
            from += " LEFT JOIN (uso_precario LEFT JOIN uso_cultivo_precario ON uso_precario.id_uso = uso_cultivo_precario.id_uso_precario )ON uso.id = uso_precario.id_uso";
            from += " INNER JOIN uso_activo ON uso.id = uso_activo.id_uso) ON parcela.id = uso.id_parcela";
            from += " INNER JOIN municipio ON parcela.id_municipio = municipio.id";
            string where = "";
            string group_by = "rel_tipo_riego_parcela.id_tipo_riego, tipo_riego.riego, municipio.nombre, uso_cultivo.id_cultivo, uso_cultivo_precario.id_cultivo";
            string order_by = "riego, municipio.nombre, uso_cultivo.id_cultivo, uso_cultivo_precario.id_cultivo";

            database.SetSelect(select);
            database.SetFrom(from, "", "");
            database.SetWhere(where);
            database.SetGroupBy(group_by);
            database.SetOrderBy(order_by);
            this.rsQuery = database.EjecutaSelect();
        }

        /// <summary>
        /// Resolves a crop id to its name through a new NecesidadesHidricasManager on each call.
        /// Nothing is cached, so a repeated id is looked up again.
        /// </summary>
        private string recuperarNombreCultivo(int idCultivo)
        {
            NecesidadesHidricasManager necesidadesManager;
            necesidadesManager = new NecesidadesHidricasManager();
            string nombre = necesidadesManager.GetNombreCultivo(idCultivo);
            return nombre;
        }
    }
}
