/*
 * Builds Excel workbooks of water-meter consumption for a date range, either one row per use and
 * hydrant or totals per crop. Each public Generar method first parses the dates into fields. It
 * then creates a timestamped .xlsx path and a fresh UtilidadesExcel, and runs a SQL query whose
 * rows land in rsQuery. The rows are written as one sheet per management unit, and the file is
 * saved. The fill steps read fields set by the earlier steps, so that order must be kept. Header
 * labels come from an XML resource keyed by language, and crop names are looked up per use through
 * UsoCultivoManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using log4net;

using QUAVALIO;


namespace QUAVALIO
{
    /// <summary>
    /// Report builder holding per-run state in fields. One instance runs one report at a time,
    /// since each Generar call overwrites the dates, the document and the query results.
    /// </summary>
    public class InformeConsumoContador : CapaNegocioBase
    {
        /// <summary>
        /// Localized header texts, filled from file_xml by the header methods just before each
        /// header row is written.
        /// </summary>
        private string CabHidrante = "";
        private string CabLecturaInicial = "";
        private string CabFecha = "";
        private string CabLecturaFinal = "";
        private string CabSuperficie = "";
        private string CabTipoUso = "";
        private string CabCultivo = "";
        private string CabM3Ha = "";
        private string CabConsumo = "";
        private string CabUsuarioAgua = "";

        private string idioma;
        /// <summary>
        /// Resource file passed with idioma and a key to Utilidades.GetCadenaXml to get each header
        /// label.
        /// </summary>
        private string file_xml = "InformeConsumoContador.xml";
        /// <summary>
        /// Full path of the workbook being written, while nameFileXls holds only the file name that
        /// the Generar methods return.
        /// </summary>
        private string file_xls;
        private string nameFileXls;
        /// <summary>
        /// Replaced on every GenerarNombreExcel call; the header and fill methods write their cells
        /// into it.
        /// </summary>
        private UtilidadesExcel xls_document;
        /// <summary>
        /// Set by AsignarFechas; the start and end bound the consumption records in both queries,
        /// and their years drive the crop lookup.
        /// </summary>
        DateTime fechaInicio;
        DateTime fechaFin;
        /// <summary>
        /// Only passed on to UsoCultivoManager.GetListaByYear when crops are looked up.
        /// </summary>
        DateTime fechaSiembra;
        /// <summary>
        /// Query result as an ArrayList of Hashtable rows, each keyed by the aliases listed in the
        /// names string given to EjecutaSelect.
        /// </summary>
        ArrayList rsQuery;
        /// <summary>
        /// es-ES culture, so dates parse day-first and numbers use a comma as decimal separator
        /// (text "12,5" gives 12.5).
        /// </summary>
        System.IFormatProvider cultura;
        /// <summary>
        /// Unit name mapped to crop text, which is mapped to summed surface and consumption;
        /// rebuilt by recuperarDatosListadoCultivosTotales.
        /// </summary>
        Dictionary<string, ObjCultivos> datosCultivosTotales;

        string nombreComunidad = "";

        private static readonly ILog _logger = LogManager.GetLogger("InformeConsumoContador");

        /// <summary>
        /// Fixes Spanish culture and language for all lookups and parsing, and loads the community
        /// record to keep its name with a leading space.
        /// </summary>
        public InformeConsumoContador()
        {
            cultura = new System.Globalization.CultureInfo("es-ES", true);
            this.idioma = "es";
            Comunidad comunidad = new Comunidad();
            comunidad.LoadComunidad();

            nombreComunidad = " " + comunidad.GetNombre();
        }

        /// <summary>
        /// Writes the header row in row 1 of the current sheet, columns 0 to 9, plus column 10 for
        /// the water user when usuarioAgua is true. The order must match the cells written per row
        /// in RellenarHidranteConsumoCultivosXls.
        /// </summary>
        private void SetCabecerasHidranteConsumo(bool usuarioAgua)
        {
            CabHidrante = Utilidades.GetCadenaXml(file_xml, idioma, "CabHidrante");
            CabLecturaInicial = Utilidades.GetCadenaXml(file_xml, idioma, "CabLecturaInicial");
            CabFecha = Utilidades.GetCadenaXml(file_xml, idioma, "CabFecha");
            CabLecturaFinal = Utilidades.GetCadenaXml(file_xml, idioma, "CabLecturaFinal");
            CabTipoUso = Utilidades.GetCadenaXml(file_xml, idioma, "CabTipoUso");
            CabConsumo = Utilidades.GetCadenaXml(file_xml, idioma, "CabConsumo");
            CabSuperficie = Utilidades.GetCadenaXml(file_xml, idioma, "CabSuperficie");
            CabCultivo = Utilidades.GetCadenaXml(file_xml, idioma, "CabCultivo");
            CabM3Ha = Utilidades.GetCadenaXml(file_xml, idioma, "CabM3ha");
            CabUsuarioAgua = Utilidades.GetCadenaXml(file_xml, idioma, "CabUsuarioAgua");
            // Headers sit in row 1; callers increment the row afterwards so data starts in row 2.
            int fila = 1;
            int col = 0;

            xls_document.AddCellData(col++, fila, CabHidrante, true);
            xls_document.AddCellData(col++, fila, CabTipoUso, true);
            xls_document.AddCellData(col++, fila, CabCultivo, true);
            xls_document.AddCellData(col++, fila, CabSuperficie, true);
            xls_document.AddCellData(col++, fila, CabLecturaInicial, true);
            xls_document.AddCellData(col++, fila, CabFecha, true);
            xls_document.AddCellData(col++, fila, CabLecturaFinal, true);
            // The same date label heads both date columns, the one after the initial reading and
            // the one after the final reading.
            xls_document.AddCellData(col++, fila, CabFecha, true);
            xls_document.AddCellData(col++, fila, CabConsumo, true);
            xls_document.AddCellData(col++, fila, CabM3Ha, true);
            // The extra column is added only when the filler will also append the user name,
            // keeping header and data widths equal.
            if (usuarioAgua)
            {
                xls_document.AddCellData(col++, fila, CabUsuarioAgua, true);
            }

        }

        /// <summary>
        /// Writes the four totals headers in row 1, columns 0 to 3, in the order
        /// RellenarCultivosTotalizadoXls fills them: crop, surface, consumption, m3/ha.
        /// </summary>
        private void SetCabecerasCultivoTotales()
        {
            //nomcultivo, superficie, consumo, m3/ha
            CabCultivo = Utilidades.GetCadenaXml(file_xml, idioma, "CabCultivo");
            CabSuperficie = Utilidades.GetCadenaXml(file_xml, idioma, "CabSuperficie");
            CabM3Ha = Utilidades.GetCadenaXml(file_xml, idioma, "CabM3ha");
            CabConsumo = Utilidades.GetCadenaXml(file_xml, idioma, "CabConsumo");
            int fila = 1;
            int col = 0;

            xls_document.AddCellData(col++, fila, CabCultivo, true);
            xls_document.AddCellData(col++, fila, CabSuperficie, true);
            xls_document.AddCellData(col++, fila, CabConsumo, true);
            xls_document.AddCellData(col++, fila, CabM3Ha, true);
        }

        // Metodo que obtiene la ruta del fichero excel que se va a generar y
        // Genera una instancia del objeto UtilidadesExcel para poder aniadir hojas y celdas despues
        private void GenerarNombreExcel(string informe)
        {
            // The timestamp has second resolution, e.g. prefix "InformeCultivosTotalizado" plus
            // "ddMMyyyy_HHmmss" plus ".xlsx". Two reports of the same kind started within one
            // second get the same name.
            nameFileXls = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx";
            // Joined by plain concatenation, with no separator added between the temp folder and
            // the file name.
            file_xls = Utilidades.GetPathTmp() + nameFileXls;
            _logger.Info("Ya genero el nombre y antes de generar documento xls " + file_xls);
            // A new document per report, so nothing from a previous run is carried into this
            // workbook.
            xls_document = new UtilidadesExcel();
            xls_document.SetNameFileXls(file_xls);
            _logger.Info("inicializado documento excel");
        }

        /// <summary>
        /// Produces the per-hydrant report and returns only the file name, not the full path. The
        /// start and end years bound the crop lookup for each row.
        /// </summary>
        public string GenerarHidranteConsumoCultivos(string fechaInicio, string fechaFin, int idUnidadGestion, string orden, bool usuarioAgua, string fechaSiembraParam)
        {
            // Cargo primero las fechas en el ámbito de la clase
            AsignarFechas(fechaInicio, fechaFin,fechaSiembraParam);
            GenerarNombreExcel("InformeHidranteConsumoCultivos");

            _logger.Debug("Recuperar Datos");
            recuperarDatosListadoHidranteConsumoCultivos(idUnidadGestion, orden);
            _logger.Debug("Rellenar Xls");
            RellenarHidranteConsumoCultivosXls(usuarioAgua, this.fechaInicio.Year, this.fechaFin.Year);
            _logger.Debug("Cerrar Xls");
            xls_document.SaveExcelFile();
            _logger.Debug("Devolver nombre de fichero");
            return nameFileXls;
        }

        /// <summary>
        /// Produces the per-crop totals report and returns only the file name.
        /// </summary>
        public string GenerarConsumoCultivosTotales(string fechaInicio, string fechaFin, int idUnidadGestion, string orden, string fechaSiembraParam)
        {
            // Cargo primero las fechas en el ámbito de la clase
            AsignarFechas(fechaInicio, fechaFin, fechaSiembraParam);
            GenerarNombreExcel("InformeCultivosTotalizado");

            _logger.Debug("Recuperar Datos");
            recuperarDatosListadoCultivosTotales(idUnidadGestion, orden);
            _logger.Debug("Rellenar Xls");
            RellenarCultivosTotalizadoXls();
            _logger.Debug("Cerrar Xls");
            xls_document.SaveExcelFile();
            _logger.Debug("Devolver nombre de fichero");
            return nameFileXls;
        }

        /// <summary>
        /// Writes one sheet per unit in datosCultivosTotales: the header row in row 1, then one row
        /// per crop key from row 2.
        /// </summary>
        private void RellenarCultivosTotalizadoXls()
        {
            int fila = 1;
            int col = 0;
            String unidad = "";

            // Recorrer los objetos para ir rellenando los datos
            foreach (KeyValuePair<string, ObjCultivos> entry in datosCultivosTotales)
            {
                //Inicializar valores para la nueva unidad
                fila = 1;
                col = 0;
                unidad = entry.Key;
                xls_document.AddSheet(unidad);
                
                // Called right after AddSheet so each unit's sheet starts with its own header row.
                SetCabecerasCultivoTotales();
                fila++;
                col = 0;

                ObjCultivos objcul = entry.Value;
                foreach (KeyValuePair<string, ObjSupConsumo> incul in objcul.datosCultivos)
                {
                    ObjSupConsumo objsc = incul.Value;
                    string nomCultivo = incul.Key;
                    double superficie = objsc.superficie;
                    double consumo = objsc.consumo;
                    // The ratio stays 0 when surface is 0, avoiding a division by zero. Example:
                    // surface 2.5 and consumption 1000 give 400.
                    double m3ha = 0;
                    if (superficie > 0)
                    {
                        m3ha = consumo / superficie;
                    }
                    

                    xls_document.AddCellData(col++, fila, nomCultivo, false);
                    // Surface, consumption and ratio use the same four-decimal number format as
                    // the per-hydrant report.
                    xls_document.AddCellData(col++, fila, superficie, false,"#,##0.0000");
                    xls_document.AddCellData(col++, fila, consumo, false, "#,##0.0000");
                    xls_document.AddCellData(col++, fila, m3ha, false, "#,##0.0000");

                    col = 0;
                    fila++;
                }
            }
        }

        /// <summary>
        /// Runs a query with one row per use and summed consumption for the date range. It then
        /// folds the rows into datosCultivosTotales, keyed by unit and then by the use's crop text,
        /// adding surfaces and consumption for uses that share a crop text.
        /// </summary>
        private void recuperarDatosListadoCultivosTotales(int idUnidadGestion, string orden)
        {
            string query = "";
            // Left joins keep uses with no agricultural or precarious surface row; the surface
            // that applies is chosen later by tipouso.
            query = "SELECT unidad_gestion.nombre as unidad, uso.tipo as tipouso, uso.id as iduso, uso_agricola.superficie as supagricola, uso_precario.superficie as supprecario, sum(consumo_uso_contador.volumen_consumo) as consumo";
            query += " FROM uso left join uso_agricola on uso.id = uso_agricola.id_uso left join uso_precario on uso.id = uso_precario.id_uso, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, unidad_gestion, rel_hidrante_parcela,";
            query += " consumo_uso_contador";
            query += " WHERE uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
            query += " secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND linea_hidraulica.id_unidad_gestion = unidad_gestion.id AND consumo_uso_contador.id_uso = uso.id AND";
            
            // Dates are turned into text with ToShortDateString under the current culture, and
            // that text is compared by the database as literals.
            query += " consumo_uso_contador.fecha_inicio >= '" + fechaInicio.ToShortDateString() + "' AND consumo_uso_contador.fecha_fin <= '" + fechaFin.ToShortDateString() + "' ";
            // A value of zero or less leaves out the unit filter, so every unit is reported.
            if (idUnidadGestion > 0)
            {
                query += " AND unidad_gestion.id = " + idUnidadGestion;
            }
            query += " group by uso.id, unidad_gestion.nombre, uso.tipo, uso_agricola.superficie, uso_precario.superficie";
            query += " order by uso.id, unidad_gestion.nombre, uso.tipo";
            string names = "unidad, tipouso, iduso, supagricola, supprecario, consumo";
            rsQuery = database.EjecutaSelect(query, names);


            // Tenemos que recoger las unidades resultantes y dentro de cada unidad los cultivos resultantes, el Diccionario de datos es el siguiente:
            // Unidad el primer key de los datos
            datosCultivosTotales = new Dictionary<string, ObjCultivos>();
            // Use ids whose surface has already been counted. When a use meets an existing crop
            // entry again, its surface is not added twice, while its consumption is still added.
            List<int> entrados = new List<int>();
            _logger.Debug("Antes de entrar a recorrer los datos");
            for (int i = 0;i < rsQuery.Count;i++)
            {
                _logger.Debug("inserto los datos en la tabla hash");
                Hashtable valores = (Hashtable)rsQuery[i];
                string unidad = valores["unidad"].ToString();
                int iduso = int.Parse(valores["iduso"].ToString());
                string tipouso = valores["tipouso"].ToString();
                _logger.Debug("recuperados los valores base de unidad, iduso y tipouso");
                _logger.Debug("Llamo a recuperar cultivos");
                // The crop key is every crop name followed by a space, e.g. "Maiz Trigo ". Uses
                // with the same names in the same order share one entry, and a different order
                // makes a separate entry.
                string cultivosUso = recuperarCultivosUso(iduso,tipouso,fechaInicio.Year,fechaFin.Year);
                // A use with no crops found in the range is grouped under "no cultivo".
                if (cultivosUso.Length == 0)
                {
                    // Si no tiene cultivo Asignado tenemos que ponerselo no cultivo, no abandonar
                    cultivosUso = "no cultivo";
                }
                _logger.Debug("Cultivos Recuperados");
                _logger.Debug("Comprobar si existe la unidad");
                if (datosCultivosTotales.ContainsKey(unidad))
                {
                    _logger.Debug("Si existe recupero los datos del diccionario de la unidad");
                    // Si existe el Key unidad comprobamos que exista el cultivo para esa unidad
                    ObjCultivos objCul = datosCultivosTotales[unidad];
                    if (objCul.datosCultivos.ContainsKey(cultivosUso))
                    {
                        //Si existe el cultivo en la unidad vamos añadiendo los datos que nos lleguen
                        ObjSupConsumo objConsultivo = objCul.datosCultivos[cultivosUso];
                        if (!entrados.Contains(iduso))
                        {
                            // Precarious uses take the precarious surface, and every other type
                            // takes the agricultural one. Empty text is skipped rather than
                            // parsed.
                            if (tipouso.Equals("Precario"))
                            {
                                if (valores["supprecario"].ToString().Length > 0)
                                {
                                    objConsultivo.superficie += double.Parse(valores["supprecario"].ToString());
                                }
                            }
                            else
                            {
                                if (valores["supagricola"].ToString().Length > 0)
                                {
                                    objConsultivo.superficie += double.Parse(valores["supagricola"].ToString());
                                }
                            }
                            entrados.Add(iduso);
                        }

                        // Consumption accumulates for every row. Example: uses 7 and 9 in one unit
                        // with crop "Maiz ", surfaces 2 and 3, consumption 500 and 700, give
                        // surface 5, consumption 1200 and 240 m3/ha.
                        if (valores["consumo"].ToString().Length > 0)
                        {
                            objConsultivo.consumo += double.Parse(valores["consumo"].ToString());
                        }
                    }
                    else
                    {
                        //Si no existe tenemos que crearle y le sumamos los datos
                        ObjSupConsumo objConsultivo = new ObjSupConsumo();
                        if (tipouso.Equals("Precario"))
                        {
                            if (valores["supprecario"].ToString().Length > 0)
                            {
                                objConsultivo.superficie += double.Parse(valores["supprecario"].ToString());
                            }
                        }
                        else
                        {
                            if (valores["supagricola"].ToString().Length > 0)
                            {
                                objConsultivo.superficie += double.Parse(valores["supagricola"].ToString());
                            }
                        }
                        if (valores["consumo"].ToString().Length > 0)
                        {
                            objConsultivo.consumo += double.Parse(valores["consumo"].ToString());
                        }
                        objCul.datosCultivos.Add(cultivosUso, objConsultivo);
                        entrados.Add(iduso);
                    }
                }
                else
                {
                    // First row for this unit: creates the unit's crop dictionary holding this
                    // use's crop as the first entry.
                    _logger.Debug("No existe la unidad hay que crear datos nuevos");
                    // Si no existe el Key unidad, creamos los objetos y asignamos datos
                    ObjCultivos objCultivo = new ObjCultivos();
                    ObjSupConsumo objConsultivo = new ObjSupConsumo();
                    _logger.Debug("Crear objetos new de cultivos y supconsumo");
                    if (tipouso.Equals("Precario"))
                    {
                        _logger.Debug("Entro en tipo uso precario");
                        if (valores["supprecario"].ToString().Length > 0)
                        {
                            objConsultivo.superficie += double.Parse(valores["supprecario"].ToString());
                            _logger.Debug("Asigno la superficie");
                        }
                    }
                    else {
                        if (valores["supagricola"].ToString().Length > 0)
                        {
                            objConsultivo.superficie += double.Parse(valores["supagricola"].ToString());
                            _logger.Debug("Asigno la superficie");
                        }
                    }
                    _logger.Debug("Entro en tipo uso agricola");
                    if (valores["consumo"].ToString().Length > 0)
                    {
                        objConsultivo.consumo += double.Parse(valores["consumo"].ToString());
                        _logger.Debug("Asigno el consumo");
                    }
                    _logger.Debug("Asigno datos del cultivo Dicionario");
                    objCultivo.datosCultivos.Add(cultivosUso, objConsultivo);
                    _logger.Debug("Asigno datos a la unidad Dicionario");
                    datosCultivosTotales.Add(unidad, objCultivo);
                    entrados.Add(iduso);
                }
            }
        }

        /// <summary>
        /// Loads a meter reading by id and returns its counter value, or -1 when the reading cannot
        /// be loaded. That -1 is then written into the spreadsheet as the reading.
        /// </summary>
        private long recuperarLectura(int idLectura)
        {
            // Wrapped as int? to match the parameter type of LoadLecturaPuntoHidrante.
            int? i = idLectura;
            long lecturaDevuelta = -1;
            LecturaPuntoHidrante lectura = new LecturaPuntoHidrante();
            if (lectura.LoadLecturaPuntoHidrante(i) == true)
            {
                return lectura.GetLecturaContador().Value;
            }
            else
                return lecturaDevuelta;
        }

        /// <summary>
        /// Returns the names of the use's crops for the given years, each followed by a space, or
        /// an empty string when none are found. The array returned by GetListaByYear is cast to the
        /// precarious or agricultural crop type according to tipoUso.
        /// </summary>
        private string recuperarCultivosUso(int idUso, string tipoUso, int yearIni, int yearFin)
        {
            UsoCultivoManager usoCultivoManager = new UsoCultivoManager();
            string cultivosRes = "";

            // Comprobar si es uso precario o agricola
            if (tipoUso.Equals("Precario"))
            {
                _logger.Debug("Recupero cultivos de uso precario");
                UsoCultivoPrecario[] cultivosPrecario = (UsoCultivoPrecario[])usoCultivoManager.GetListaByYear(idUso.ToString(), tipoUso, yearIni, yearFin,fechaSiembra);
                _logger.Debug("Recorrer los cultivos");
                for (int i = 0; i < cultivosPrecario.Length; i++)
                {
                    _logger.Debug("Recupero nombre del cultivo");
                    cultivosRes = cultivosRes + cultivosPrecario[i].GetNombreCultivo()+ " " ;
                }
            }
            else
            {
                _logger.Debug("Recupero cultivos de uso agricola");
                UsoCultivoAgricola[] cultivosAgricola = (UsoCultivoAgricola[])usoCultivoManager.GetListaByYear(idUso.ToString(), tipoUso, yearIni, yearFin,fechaSiembra);
                _logger.Debug("Recorrer los cultivos");
                for (int i = 0; i < cultivosAgricola.Length; i++)
                {
                    _logger.Debug("Recupero nombre del cultivo");
                    cultivosRes = cultivosRes + cultivosAgricola[i].GetNombreCultivo() + " ";
                }
            }
            _logger.Debug("Devolver los cultivos de uso");
            return cultivosRes;
        }

        /// <summary>
        /// The inner query yields one row per use, hydrant and consumption record. For each it
        /// takes the lowest and highest reading ids and dates as the initial and final readings.
        /// The outer query merges those per use and hydrant, keeping the earliest initial and
        /// latest final values and summing consumption.
        /// </summary>
        private void recuperarDatosListadoHidranteConsumoCultivos(int idUnidadGestion, string orden)
        {
            string query = "";
            //0 unidad 1 idHidrante 2 nom hidrante 3 id uso 4 tipo uso 5 sup_agricola_uso 6 sup_precario_uso 7 lectura inicial 8 Timestap lectura inicial 9 lectura final 10 timestamp lectura final 11 volumen consumo uso 12 apellido1 13 apellido2 14 nombre
            string names = "unidad, idhidrante, hidrante, iduso, tipouso, supagr, suppre, lecturainicial, fechainicial, lecturafinal, fechafinal, consumo, apellido1, apellido2, nombreusuario";
            string names2 = "unidad, hidrante, tipouso";
            // Only "consumo" changes the sort, placing consumption between unit and hydrant. Any
            // other value sorts by unit, hydrant and use type.
            if (orden.Equals("consumo"))
            {
                names2  = "unidad, consumo, hidrante, tipouso";
            }
            // The outer query regroups per uso and hydrant because the inner one is split by each
            // consumption period; summing here gives the total for the range.
            query = "SELECT unidad, idhidrante, hidrante, tipouso, iduso, supagricola as supagr, supprecario as suppre, min(lecturainicial) as lecturainicial, min(fechainicial) as fechainicial, max(lecturafinal) as lecturafinal, max(fechafinal) as fechafinal, sum(consumo) as consumo, apellido1, apellido2, nombreusuario";
            query += " FROM (SELECT unidad_gestion.nombre as unidad, punto_hidrante.id as idhidrante, punto_hidrante.nombre as hidrante, uso.id as iduso, uso.tipo as tipouso, uso_agricola.superficie as supagricola,";
            query += " uso_precario.superficie as supprecario, min(lectura_punto_hidrante.id) as lecturainicial, min(lectura_punto_hidrante.fecha_lectura) as fechainicial,";
            query += " max(lectura_punto_hidrante.id) as lecturafinal, max(lectura_punto_hidrante.fecha_lectura) as fechafinal, consumo_uso_contador.volumen_consumo as consumo,";
            query += " usuario.apellido1, usuario.apellido2, usuario.nombre as nombreusuario";
            query += " FROM uso left join uso_agricola on uso.id = uso_agricola.id_uso";
            query += " left join uso_precario on uso.id = uso_precario.id_uso";
            // Inner join, so uses without a water user do not appear in this report.
            query += " inner join usuario on uso.id_usuario_agua = usuario.id,";
            query += " punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, unidad_gestion, consumo_uso_contador, consumo_total_lecturas_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante,contador_punto_hidrante";
            query += " WHERE punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND";
            query += " linea_hidraulica.id_unidad_gestion = unidad_gestion.id AND consumo_uso_contador.id_uso = uso.id AND consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND";
            query += " lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura = consumo_total_lecturas_contador.id AND lectura_punto_hidrante.id = lecturas_punto_hidrante_consumo_total_lecturas.id_lectura AND";
            query += " lectura_punto_hidrante.id_contador_punto_hidrante = contador_punto_hidrante.id AND contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id AND";
            query += " consumo_uso_contador.fecha_inicio >= '" + fechaInicio.ToShortDateString() + "' AND";
            query += " consumo_uso_contador.fecha_fin <= '" + fechaFin.ToShortDateString() + "'";
            // Same rule as the totals query: zero or less reports every unit.
            if(idUnidadGestion > 0)
            {
                query += " AND unidad_gestion.id = " + idUnidadGestion;
            }
            query += " GROUP BY uso.id, punto_hidrante.id, punto_hidrante.nombre, uso.tipo, uso_agricola.superficie, uso_precario.superficie, consumo_uso_contador.id_consumo_total_lecturas_contador, consumo_uso_contador.volumen_consumo, unidad_gestion.nombre,  usuario.apellido1, usuario.apellido2, usuario.nombre";

            // The subquery is given the alias sbt so the outer query can regroup its rows.
            query += " order by unidad_gestion.nombre, punto_hidrante.nombre, uso.tipo ) as sbt";
            query += " GROUP BY iduso, idhidrante, hidrante, tipouso, supagricola, supprecario, unidad, apellido1, apellido2, nombreusuario";

            // Both sort options begin with unit, so the rows of each unit arrive together, which
            // the sheet switching in the filler depends on.
            query += " ORDER BY "+names2;
            rsQuery = database.EjecutaSelect(query, names);
        }

        /// <summary>
        /// Walks rsQuery in order and opens a new sheet with headers each time the unit changes.
        /// For each row it writes hydrant, use type, crops, surface, both readings with their
        /// dates, consumption, m3/ha and, optionally, the water user.
        /// </summary>
        private void RellenarHidranteConsumoCultivosXls(bool usuarioAgua, int yearIni, int yearFin)
        {
            int fila = 1;
            int col = 0;
            Hashtable valores;
            string unidad = "";
            for (int i = 0; i < rsQuery.Count; i++)
            {
                valores = (Hashtable)rsQuery[i];

                // An empty unit means no sheet has been opened yet, so the first row opens the
                // first sheet.
                if (unidad.Length == 0)
                {
                    unidad = valores["unidad"].ToString();
                    xls_document.AddSheet(unidad);
                    SetCabecerasHidranteConsumo(usuarioAgua);
                    fila++;
                }
                else
                {
                    // The unit changed, so a new sheet starts and the row resets to the header
                    // row.
                    if (unidad.Equals(valores["unidad"].ToString()) == false)
                    {
                        unidad = valores["unidad"].ToString();
                        xls_document.AddSheet(unidad);
                        fila = 1;
                        SetCabecerasHidranteConsumo(usuarioAgua);
                        col = 0;
                        fila++;
                    }
                }
                

                double supUso = 0;
                double consumo = 0;
                string tipouso = valores["tipouso"].ToString();
                int iduso = int.Parse(valores["iduso"].ToString());
                String cultivos = "";

                _logger.Debug("Tipo Uso " + tipouso);
                if (tipouso.Equals("Precario"))
                {
                    _logger.Debug(valores["suppre"].ToString());
                    if (valores["suppre"].ToString().Length > 0)
                    {
                        // Surfaces and consumption in this report are parsed with the es-ES
                        // culture, so a comma is read as the decimal separator.
                        supUso = double.Parse(valores["suppre"].ToString(),cultura);
                    }
                    cultivos = recuperarCultivosUso(iduso,tipouso,yearIni,yearFin);
                }
                else
                {
                    _logger.Debug(valores["supagr"].ToString());
                    if (valores["supagr"].ToString().Length > 0)
                    {
                        supUso = double.Parse(valores["supagr"].ToString(), cultura);
                    }
                    cultivos = recuperarCultivosUso(iduso,tipouso,yearIni,yearFin);
                }
                // These are reading ids from the min/max aggregates, not counter values;
                // recuperarLectura turns them into counter values.
                int idLecturaIni = int.Parse(valores["lecturainicial"].ToString());
                int idLecturaFin = int.Parse(valores["lecturafinal"].ToString());

                long lecturainicial = recuperarLectura(idLecturaIni);
                long lecturafinal = recuperarLectura(idLecturaFin);
                _logger.Debug(valores["consumo"].ToString());
                if (valores["consumo"].ToString().Length>0)
                {
                    consumo = double.Parse(valores["consumo"].ToString(), cultura);
                }
                double m3ha = 0;
                // Same guard as the totals report: no surface means a ratio of 0 instead of a
                // division by zero.
                if (supUso > 0)
                {
                    m3ha = consumo / supUso;
                }
                // Dates are parsed from the query text and rewritten as short-date strings, so
                // they go into the sheet as text cells.
                String fecha1 = DateTime.Parse(valores["fechainicial"].ToString()).ToShortDateString();
                String fecha2 = DateTime.Parse(valores["fechafinal"].ToString()).ToShortDateString();

                

                xls_document.AddCellData(col++, fila, valores["hidrante"].ToString(), false);
                xls_document.AddCellData(col++, fila, tipouso, false);
                xls_document.AddCellData(col++, fila, cultivos, false);
                xls_document.AddCellData(col++, fila, supUso, false,"#,##0.0000");
                // Counter readings are shown as whole numbers, while surface, consumption and
                // ratio keep four decimals.
                xls_document.AddCellData(col++, fila, (double)lecturainicial, false, "#,##0");
                xls_document.AddCellData(col++, fila, fecha1, false);
                xls_document.AddCellData(col++, fila, (double)lecturafinal, false, "#,##0");
                xls_document.AddCellData(col++, fila, fecha2, false);
                xls_document.AddCellData(col++, fila, consumo, false, "#,##0.0000");
                xls_document.AddCellData(col++, fila, m3ha, false, "#,##0.0000");

                if (usuarioAgua == true)
                {
                    // The name is built as first surname, second surname and given name, each
                    // separated by one space.
                    string nomuser = valores["apellido1"].ToString() + " " + valores["apellido2"].ToString()+ " " + valores["nombreusuario"].ToString();
                    xls_document.AddCellData(col++, fila, nomuser, false);
                }

                // The column returns to 0 so the next row starts at the hydrant column.
                col = 0;
                fila++;
            }
        }

        /// <summary>
        /// Parses all three dates day-first under es-ES, so all three must be valid or
        /// DateTime.Parse throws. NoCurrentDateDefault makes a time-only string take a default date
        /// instead of today's date.
        /// </summary>
        private void AsignarFechas(string fechaInicio, string fechaFin, string fechaSiembra)
        {
            this.fechaInicio = DateTime.Parse(fechaInicio, this.cultura, DateTimeStyles.NoCurrentDateDefault);
            this.fechaFin = DateTime.Parse(fechaFin, this.cultura, DateTimeStyles.NoCurrentDateDefault);
            this.fechaSiembra = DateTime.Parse(fechaSiembra, this.cultura, DateTimeStyles.NoCurrentDateDefault);
        }
    }



    // Clase Auxiliar para la generacion de los datos de cultivos e informes
    public class ObjCultivos
    {
        /// <summary>
        /// Crop text key mapped to its running surface and consumption totals within one unit.
        /// </summary>
        public Dictionary<string, ObjSupConsumo> datosCultivos = new Dictionary<string, ObjSupConsumo>();
    }

    /// <summary>
    /// Accumulator for one crop in one unit; both totals start at 0 and only grow by addition.
    /// </summary>
    public class ObjSupConsumo
    {
        public double superficie = 0;
        public double consumo = 0;
    }

}
