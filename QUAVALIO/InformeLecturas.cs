/*
 * Builds an Excel workbook of hydrant meter readings and returns the workbook's file name.
 * ExportarLecturasXls runs a fixed sequence of steps. First, GenerarNombreExcel creates the
 * workbook object and its temp path. Next, recuperarDatosListado builds and runs one SQL query
 * into rsQuery. Then RellenarLecturasContadorXls walks those rows, writing sheets, headers and
 * cells, and SaveExcelFile writes the file. Mode "ultima" gives one row per hydrant with its
 * highest reading, plus optional surface, crop, user and route columns; any other mode lays all of
 * a hydrant's readings across one row as date/reading pairs.
 */
using System;
using System.Globalization;
using QUAVALIO;
using System.Collections;

using log4net;


namespace QUAVALIO
{
    /// <summary>
    /// Each step sets state (workbook, file name, query rows) that the next step reads, so an
    /// instance holds one export at a time and its private methods depend on being called in the
    /// order ExportarLecturasXls uses.
    /// </summary>
    public class InformeLecturas: CapaNegocioBase
    {
        // Cultura utilizada en el informe
        IFormatProvider cultura = new CultureInfo("es-ES", true);

        /// <summary>
        /// One Hashtable per result row, keyed by column name or alias; recuperarDatosListado fills
        /// it and RellenarLecturasContadorXls reads it in order, so the fill step needs the query
        /// step first.
        /// </summary>
        ArrayList rsQuery;

        String CabHidrante;
        String CabLecturaActual;
        String CabFecha;
        String CabLectura;
        String CabCultivos;
        String CabSuperficie;
        private static readonly ILog _logger =LogManager.GetLogger("InformeLecturas");
        /// <summary>
        /// Only these six captions come from InformeLecturas.xml, always with the "es" language
        /// key; the surface, crop, user and route captions are literal strings in fillCabecera.
        /// </summary>
        public InformeLecturas()
        {
            String nomDoc  = "InformeLecturas.xml";
            String tipoIdioma = "es";
            CabHidrante = Utilidades.GetCadenaXml(nomDoc,tipoIdioma,"CabHidrante");
            CabLecturaActual = Utilidades.GetCadenaXml(nomDoc,tipoIdioma,"CabLecturaActual");
            CabFecha = Utilidades.GetCadenaXml(nomDoc,tipoIdioma,"CabFecha");
            CabLectura = Utilidades.GetCadenaXml(nomDoc,tipoIdioma,"CabLectura");
            CabCultivos = Utilidades.GetCadenaXml(nomDoc,tipoIdioma,"CabCultivos");
            CabSuperficie = Utilidades.GetCadenaXml(nomDoc,tipoIdioma,"CabSuperficie");

        }

        /// <summary>
        /// Null until GenerarNombreExcel runs; the header and data methods write into it without
        /// checking.
        /// </summary>
        UtilidadesExcel xls_document;

        String nameFileXls;
        String file_xls;

        /// <summary>
        /// The name is the prefix plus day, month, four-digit year, an underscore, then hours,
        /// minutes and seconds, so two exports with the same prefix in the same second get the same
        /// file name.
        /// </summary>
        private void GenerarNombreExcel(string informe){
            nameFileXls = informe +
                              DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx";

            file_xls = Utilidades.GetPathTmp()+ nameFileXls;


            _logger.Info("Ya genero el nombre y antes de generar documento xls "+ file_xls);
            xls_document = new UtilidadesExcel();
            xls_document.SetNameFileXls(file_xls);
            _logger.Info("inicializado documento excel");

        }



        /// <summary>
        /// Any opExportar other than "ultima" selects the all-readings layout. separarHojas only
        /// matters together with usarRecorridos. The returned value is the bare file name; the full
        /// path stays in file_xls.
        /// </summary>
        public string ExportarLecturasXls(string opExportar, bool conCultivos, bool conSuperficie, bool usarRecorridos, bool separarHojas)
        {
            _logger.Debug("ExportarLecturasXls");

            GenerarNombreExcel("LecturasContador");
            _logger.Debug("Recuperar Datos");
            recuperarDatosListado(opExportar, conCultivos, conSuperficie, usarRecorridos);
            _logger.Debug("Rellenar Xls");
            RellenarLecturasContadorXls(opExportar, conCultivos, conSuperficie, usarRecorridos, separarHojas);
            _logger.Debug("Cerrar Xls");
            xls_document.SaveExcelFile();
            _logger.Debug("Devolver nombre de fichero");
            return nameFileXls;
        }


        /// <summary>
        /// Writes the captions in row 1, with the hydrant column at 0. For example, "ultima" with
        /// surface and routes gives Sup Agr at 3 and Sup Pre at 4, Regante at 5, Recorridos at 6
        /// and Orden at 7. This matches the column order RellenarLecturasContadorXls uses for data.
        /// </summary>
        private void fillCabecera(string opExportar, bool conCultivos, bool conSuperficie, bool usarRecorridos) {
            int fila = 1;
            int columna = 0;
            xls_document.AddCellData(0, fila, CabHidrante, true);
            if (opExportar.Equals("ultima"))
            {
                xls_document.AddCellData(1, fila, CabLecturaActual, true);
                xls_document.AddCellData(2, fila, CabLectura, true);
                columna = 3;

                if (conSuperficie)
                {
                    xls_document.AddCellData(columna++, fila, "Sup Agr", true);
                    xls_document.AddCellData(columna++, fila, "Sup Pre", true);
                }
                if (conCultivos)
                {
                    xls_document.AddCellData(columna++, fila, "Cult Agr", true);
                    xls_document.AddCellData(columna++, fila, "Cult Pre", true);
                }
                if (conSuperficie || conCultivos)
                {
                    xls_document.AddCellData(columna++, fila, "Regante", true);
                }
                if (usarRecorridos)
                {
                    xls_document.AddCellData(columna++, fila, "Recorridos", true);
                    // No increment here because this is the last column; the data writer likewise
                    // writes the order number without advancing.
                    xls_document.AddCellData(columna, fila, "Orden", true);
                }
            }
            else {
                // Twelve date/reading caption pairs: dates in odd columns 1 to 23, readings in
                // even columns 2 to 24.
                columna = 1;
                for (int i = 0; i < 12; i++) {
                    xls_document.AddCellData(columna, fila, CabFecha, true);
                    columna++;
                    xls_document.AddCellData(columna, fila, CabLectura, true);
                    columna++;

                }
            }
        }

        /// <summary>
        /// Assumes records of the same hydrant arrive consecutively: a new sheet row starts only
        /// when nombre differs from the previous record. With crops, each further record of the
        /// same hydrant gets its own row instead.
        /// </summary>
        private void RellenarLecturasContadorXls(string opExportar, bool conCultivos, bool conSuperficie, bool usarRecorridos, Boolean separarHojas)
        {

            int fila = 1;
            int columnaDatos = 0;
            int count;
            string nombrecliente;
            string nombreanterior;

            int tipoUso;
            int tipoUsoAnterior;
            int indexUso;

            Hashtable htDatos;
            string sExtract;

            long nLectura;
            double dSuperficie;
            double dSuperficie2;

            string nombre;
            string nombreRecorrido;
            int orden;
            long lectura;
            DateTime dtFecha;
            string nombreRecorridoAnterior;
            // With per-route sheets, no sheet exists yet; the loop opens one, with its header,
            // each time the route name changes.
            if (separarHojas && usarRecorridos)
            {
                // No hacemos nada, ya veremos despues
            }
            else
            {
                xls_document.AddSheet("LecturasContador");
                fillCabecera(opExportar, conCultivos, conSuperficie, usarRecorridos);
            }

            // Data starts under the header row.
            fila = 2;
            nombrecliente = "";
            nombreanterior = "";
            tipoUso = 0;
            tipoUsoAnterior = 0;
            columnaDatos = 1;
            indexUso = 0;
            nombreRecorrido = "";
            nombreRecorridoAnterior = "";

            for (count = 0; count < rsQuery.Count; count++)
            {
                htDatos = (Hashtable)rsQuery[count];
                if (usarRecorridos && separarHojas)
                {
                    nombreRecorrido = htDatos["recorrido"].ToString();
                    // The first record always opens a sheet here. Clearing nombreanterior makes
                    // the first hydrant of the new sheet start at row 2 without the extra
                    // increment.
                    if (!nombreRecorridoAnterior.Equals(nombreRecorrido))
                    {
                        xls_document.AddSheet(nombreRecorrido);
                        fillCabecera(opExportar, conCultivos, conSuperficie, usarRecorridos);
                        fila = 2;
                        nombreanterior = "";
                        nombreRecorridoAnterior = nombreRecorrido;
                    }
                }
                nombrecliente = htDatos["nombre"].ToString();
                // indexUso counts records of the same hydrant and use; it is 1-based and is turned
                // into an index into that use's crop list.
                if (conCultivos)
                {
                    indexUso++;
                    // iduso is only read when crops are requested in the "ultima" mode, because
                    // only then does the query select it.
                    if (opExportar.Equals("ultima"))
                        tipoUso = int.Parse(htDatos["iduso"].ToString());
                }
                // New hydrant. The row advances only if a previous hydrant was written, so the
                // first one lands on row 2. indexUso is set to 1 regardless of the increment
                // above.
                if (!nombrecliente.Equals(nombreanterior))
                {
                    if (nombreanterior.Length > 0)
                        fila++;
                    xls_document.AddCellData(0, fila, nombrecliente, false);
                    columnaDatos = 1;
                    nombreanterior = nombrecliente;
                    indexUso = 1;
                    tipoUsoAnterior = tipoUso;
                }
                else
                {
                    // Same hydrant with crops: each record takes its own row. Trace: use 5 with
                    // two crops gives one record with indexUso 1 on row 2, then one with indexUso
                    // 2 on row 3, which asks for the second crop. A change of use restarts the
                    // count at 1.
                    if (conCultivos)
                    {
                        fila++;
                        if (tipoUso != tipoUsoAnterior)
                        {
                            tipoUsoAnterior = tipoUso;
                            indexUso = 1;
                        }
                    }

                }
                // The reading goes in column 1 and the optional columns start at 3, in the same
                // order as the header.
                if (opExportar.Equals("ultima"))
                {
                    // Ultima lectura del contador de los hidrantes del usuario.
                    nLectura = long.Parse(htDatos["max_lectura_punto_hidrante_lectura_contador"].ToString());
                    xls_document.AddCellData(1, fila, (double)nLectura, false, "#,##0");
                    columnaDatos = 3;
                    if (conSuperficie)
                    {
                        // An empty surface value leaves the cell blank, but the column still
                        // advances so the later columns stay aligned with the header.
                        if (htDatos["supagr"].ToString().Length > 0)
                        {
                            dSuperficie = double.Parse(htDatos["supagr"].ToString());
                            xls_document.AddCellData(columnaDatos, fila, dSuperficie, false, "#,##0.0000");
                        }
                        columnaDatos++;
                        if (htDatos["suppre"].ToString().Length > 0)
                        {
                            dSuperficie2 = double.Parse(htDatos["suppre"].ToString());
                            xls_document.AddCellData(columnaDatos, fila, dSuperficie2, false, "#,##0.0000");
                        }
                        columnaDatos++;
                    }
                    if (conCultivos)
                    {
                        sExtract = htDatos["tipo"].ToString();
                        string cultivoAgricola = "";
                        string cultivoPrecario = "";
                        // A use of type "Precario" fills the precario crop column; any other type
                        // fills the agricultural one, and the other column gets an empty string.
                        if (sExtract.Equals("Precario"))
                        {
                            cultivoPrecario = recuperarCultivosUso(tipoUso, sExtract, indexUso);
                        }
                        else
                        {
                            cultivoAgricola = recuperarCultivosUso(tipoUso, sExtract, indexUso);

                        }
                        xls_document.AddCellData(columnaDatos++, fila, cultivoAgricola, false);
                        xls_document.AddCellData(columnaDatos++, fila, cultivoPrecario, false);

                    }
                    if (conSuperficie || conCultivos)
                    {
                        // The user cell is both surnames and the first name, separated by spaces,
                        // taken from the aliases the crop or surface query adds.
                        nombre = htDatos["apellido1"].ToString()+" "+
                                    htDatos["apellido2"].ToString()+" "+
                                    htDatos["nombreusuario"].ToString();
                        xls_document.AddCellData(columnaDatos++, fila, nombre, false);
                    }
                    if (usarRecorridos)
                    {
                        nombreRecorrido = htDatos["recorrido"].ToString();
                        orden = int.Parse(htDatos["n_orden"].ToString());
                        xls_document.AddCellData(columnaDatos++, fila, nombreRecorrido, false);
                        xls_document.AddCellData(columnaDatos, fila, orden, false, "#,##0");
                    }
                }
                else
                {
                    // Todas las lecturas de los contadores de los hidrantes del usuario.
                    lectura = long.Parse(htDatos["lectura_contador"].ToString());
                    // Both the reading and the date are parsed with the current culture. The nth
                    // record of a hydrant goes to columns 2n-1 and 2n, with the date written as
                    // short-date text rather than as a date value.
                    dtFecha = DateTime.Parse(htDatos["fecha_lectura"].ToString());
                    _logger.Debug("escribir en fila y columna " + fila + " " + columnaDatos + " " + dtFecha.ToShortDateString());
                    xls_document.AddCellData(columnaDatos, fila, dtFecha.ToShortDateString(), false);
                    columnaDatos++;
                    _logger.Debug("escribir en fila y columna " + fila + " " + columnaDatos + " " + lectura);
                    xls_document.AddCellData(columnaDatos, fila, (double)lectura, false, "#,##0");
                    columnaDatos++;
                }

            }

        }
        /// <summary>
        /// Builds the SQL from string pieces and stores the rows in rsQuery. The base WHERE joins
        /// hydrant point, meter and reading and keeps only active meters. Each option appends
        /// fields, tables and join conditions that RellenarLecturasContadorXls then reads by alias.
        /// </summary>
        private void recuperarDatosListado(string opExportar, bool conCultivos, bool conSuperficie, bool usarRecorridos) {

            string select = "";
            string from = "";
            string where = "";
            string fieldsCultivos = "";
            string fieldsSupYcultivos = "";
            string fieldsSuperficies = "";
            string fieldsIdCultivos = "";
            string groupSuperficies = "";
            string groupCultivos = "";

            string whereJoin = "";
            string fromJoin = "";
            string orderby = "";
            string groupby = "";

            where = "punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante AND contador_punto_hidrante.id = lectura_punto_hidrante.id_contador_punto_hidrante";
            where = where + " AND contador_punto_hidrante.activo";

            // Crops need the user, the active use, and outer joins to the agricultural and
            // precario crop tables, so a use without crops still returns a row.
            if (conCultivos) {
                fieldsCultivos = ",usuario.apellido1, usuario.apellido2, usuario.nombre as nombreusuario, uso.tipo, uso.id as iduso";
                fieldsSupYcultivos = ",usuario.apellido1, usuario.apellido2, usuario.nombre,uso.tipo,uso.id";
                fieldsIdCultivos = ",uso_cultivo.id_cultivo as idcultivoagr, uso_cultivo_precario.id_cultivo as idcultivopre";
                groupCultivos = ",uso_cultivo.id_cultivo,uso_cultivo_precario.id_cultivo";
                fromJoin = ",rel_hidrante_parcela, usuario, uso_activo, uso left join (uso_agricola left join uso_cultivo on uso_agricola.id_uso = uso_cultivo.id_uso_agricola ) on uso.id=uso_agricola.id_uso";
                fromJoin += " left join (uso_precario left join uso_cultivo_precario on uso_precario.id_uso = uso_cultivo_precario.id_uso_precario ) on uso.id=uso_precario.id_uso";
                whereJoin = " AND punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante AND uso.id_usuario_agua = usuario.id AND uso.id = uso_activo.id_uso";

            }
            // The crop joins already include uso_agricola and uso_precario, so the surface joins
            // are added only when crops are off, to avoid joining the same tables twice.
            if (conSuperficie) {
                fieldsCultivos = ",usuario.apellido1, usuario.apellido2, usuario.nombre as nombreusuario, uso.tipo,uso.id as iduso";
                fieldsSupYcultivos = ",usuario.apellido1, usuario.apellido2, usuario.nombre,uso.tipo,uso.id";
                fieldsSuperficies = ",uso_agricola.superficie as supagr, uso_precario.superficie as suppre";
                groupSuperficies = ",uso_agricola.superficie,uso_precario.superficie";
                if (!conCultivos) {
                    fromJoin = ",rel_hidrante_parcela, usuario, uso_activo, uso left join uso_agricola on uso.id=uso_agricola.id_uso";
                    fromJoin += " left join uso_precario on uso.id=uso_precario.id_uso";
                    whereJoin = " AND punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante AND uso.id_usuario_agua = usuario.id AND uso.id = uso_activo.id_uso";
                }

            }
            // Takes the maximum reading per hydrant. With crops it groups by use too, giving one
            // record per hydrant and use (or per crop, through the crop id columns).
            if (opExportar.Equals("ultima")) {
                select = "punto_hidrante.nombre, max(lectura_punto_hidrante.lectura_contador)";
                from = "punto_hidrante, lectura_punto_hidrante, contador_punto_hidrante";
                orderby = " punto_hidrante.nombre";
                groupby = " punto_hidrante.nombre";
                if (conCultivos) {
                    groupby = " punto_hidrante.nombre, uso.id";
                }

                select = select + fieldsCultivos + fieldsSuperficies + fieldsIdCultivos;
                from = from + fromJoin;
                where = where + whereJoin;
                orderby = orderby + fieldsSupYcultivos + groupSuperficies + groupCultivos;
            }

            else {
                // Every reading is returned, with its date.
                select = "punto_hidrante.nombre, lectura_punto_hidrante.lectura_contador, lectura_punto_hidrante.fecha_lectura";
                from = "punto_hidrante, lectura_punto_hidrante, contador_punto_hidrante";
                groupby = " punto_hidrante.nombre, lectura_punto_hidrante.fecha_lectura";
            }
            // The route name and order are put first in the string later given to SetOrderBy. That
            // way a route's records come together for the per-route sheet logic, which opens a
            // sheet each time the route changes from the previous record.
            if (usarRecorridos) {
                select = select + ", recorrido.nombre as recorrido, rel_recorrido_hidrante.n_orden";
                from = from + ", rel_recorrido_hidrante, recorrido";
                where = where + " AND rel_recorrido_hidrante.id_pto_hidrante = punto_hidrante.id AND rel_recorrido_hidrante.id_recorrido = recorrido.id";

                // orderby is empty in the all-readings mode, so the route fields are added to it
                // only in "ultima".
                if (orderby.Length > 0) {
                    orderby = orderby + ",recorrido.nombre, rel_recorrido_hidrante.n_orden";
                }
                groupby = "recorrido.nombre, rel_recorrido_hidrante.n_orden,"+groupby;
            }
            // The groupby string is passed to SetOrderBy and the orderby string to SetGroupBy.
            // SetGroupBy is called only when orderby is non-empty, which happens only in "ultima".
            database.SetSelect(select);
            database.SetFrom(from, "","");
            database.SetWhere(where);
            database.SetOrderBy(groupby);
            if (orderby.Length > 0) {
                database.SetGroupBy(orderby);
            }
            rsQuery = database.EjecutaSelect();
        }


        /// <summary>
        /// Returns one crop name for a use, or an empty string if the use has no crops. A 1-based
        /// position past the end of the list falls back to the first crop, so a use can repeat its
        /// first crop name on later rows.
        /// </summary>
        private string recuperarCultivosUso(int idUso, string tipoUso, int indexUso) {
            UsoCultivoManager ucm = new UsoCultivoManager();
            string cultivos = "";
            // Converts the 1-based position kept by the caller to a 0-based array index.
            indexUso--;
            if (tipoUso.Equals("Precario"))
            {
                _logger.Debug("Recupero cultivos de uso precario");
                // A new UsoCultivoManager and a fresh list are fetched on every call, so crop
                // lookups happen once per record.
                UsoCultivoPrecario[] listaCultivosUsoPrec = (UsoCultivoPrecario[])(object)ucm.GetLista(idUso.ToString(), tipoUso);
                _logger.Debug("Recorrer los cultivos");
                if (indexUso < listaCultivosUsoPrec.Length)
                {
                    cultivos = listaCultivosUsoPrec[indexUso].GetNombreCultivo();
                }
                else
                {
                    if (listaCultivosUsoPrec.Length > 0)
                    {
                        cultivos = listaCultivosUsoPrec[0].GetNombreCultivo();
                    }
                }
            }
            else
            {
                _logger.Debug("Recupero cultivos de uso agricola");
                UsoCultivoAgricola[] listaCultivosUsoAgr = (UsoCultivoAgricola[])(object)ucm.GetLista(idUso.ToString(), tipoUso);
                _logger.Debug("Recorrer los cultivos");
                if (indexUso < listaCultivosUsoAgr.Length)
                {
                    cultivos = listaCultivosUsoAgr[indexUso].GetNombreCultivo();
                }
                else
                {
                    if (listaCultivosUsoAgr.Length > 0)
                    {
                        cultivos = listaCultivosUsoAgr[0].GetNombreCultivo();
                    }
                }
            }
            _logger.Debug("Devolver los cultivos de uso");
            return cultivos;
        }
    }
}
