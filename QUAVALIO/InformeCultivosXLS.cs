using System;
using System.Collections;
using System.Globalization;

using System.Collections.Generic;

/*
 * Clase para el listado de cultivos
 * 
 * */


namespace QUAVALIO
{
    public class InformeCultivosXLS : CapaNegocioBase
    {

        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("InformeCultivosXLS");

        private string CabTitulo;
        private string CabTituloTotalizado;
        private IFormatProvider cultura = new CultureInfo("es-ES", true);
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
        private string CabUnidadNombre;
        private string CabPrecario;
        private string CabTipo;
        private string nombreComunidad = "";
        private string CabNombreMunicipio;
        private string CabParaje;
        private string CabCodigoMunicipio;
        private string CabPoligono;
        private string CabParcela;
        private string CabSubParcela;
        private string CabCultivo;

        private string tipoUsuario = "";
        private string idLinea = "";
        private string idUsuario = "";
        private int idUnidadGestion = -1;
        private UtilidadesExcel xls_document;
        private string nameFileXls, file_xls;

        private Hashtable datosusuariocultivo;
        private Dictionary<string, ObjCultivosSuperficie> datosCultivosTotales;

        private Dictionary<string, Dictionary<string, ObjCultivosSuperficie>> datosCultivosUsuarioAgrupado;

        /// <summary>
        /// Header texts come from InformeCultivos.xml in Spanish only. The community is loaded once
        /// here, and its name keeps a leading space so it can be appended straight after a label.
        /// </summary>
        public InformeCultivosXLS()
            : base()
        {
            string fileXml = "InformeCultivos.xml";
            string lang = "es";
            CabTitulo = Utilidades.GetCadenaXml(fileXml, lang, "CabTitulo");
            CabTituloTotalizado = Utilidades.GetCadenaXml(fileXml, lang, "CabTituloTotalizado");
            CabComunidad = Utilidades.GetCadenaXml(fileXml, lang, "CabComunidad");
            CabNombre = Utilidades.GetCadenaXml(fileXml, lang, "CabNombre");
            CabApellidos = Utilidades.GetCadenaXml(fileXml, lang, "CabApellidos");
            CabSupCatastral = Utilidades.GetCadenaXml(fileXml, lang, "CabSupCatastral");
            CabSupRiego = Utilidades.GetCadenaXml(fileXml, lang, "CabSupRiego");
            CabSupPrecario = Utilidades.GetCadenaXml(fileXml, lang, "CabSupPrecario");
            CabSuperficie = Utilidades.GetCadenaXml(fileXml, lang, "CabSuperficie");
            CabNombreMunicipio = Utilidades.GetCadenaXml(fileXml, lang, "CabNombreMunicipio");
            CabParaje = Utilidades.GetCadenaXml(fileXml, lang, "CabParaje");
            CabCodigoMunicipio = Utilidades.GetCadenaXml(fileXml, lang, "CabCodigoMunicipio");
            CabPoligono = Utilidades.GetCadenaXml(fileXml, lang, "CabPoligono");
            CabParcela = Utilidades.GetCadenaXml(fileXml, lang, "CabParcela");
            CabSubParcela = Utilidades.GetCadenaXml(fileXml, lang, "CabSubParcela");
            CabPrecario = Utilidades.GetCadenaXml(fileXml, lang, "CabPrecario");
            CabHidrante = Utilidades.GetCadenaXml(fileXml, lang, "CabHidrante");
            CabCultivo = Utilidades.GetCadenaXml(fileXml, lang, "CabCultivo");
            CabTipo = Utilidades.GetCadenaXml(fileXml, lang, "CabTipo");
            CabUnidadGestion = Utilidades.GetCadenaXml(fileXml, lang, "CabUnidadGestion");
            CabUnidadNombre = Utilidades.GetCadenaXml(fileXml, lang, "CabUnidadNombre");

            Comunidad com = new Comunidad();
            com.LoadComunidad();
            nombreComunidad = " " + com.GetNombre();

        }

        /// <summary>
        /// Builds the output name from the report prefix plus a ddMMyyyy_HHmmss stamp, so
        /// "CultivosNH" becomes "CultivosNH" + stamp + ".xlsx"; two reports of the same kind made
        /// within the same second get the same name. The full path sits in the temporary folder,
        /// but only the bare name is returned to the caller.
        /// </summary>
        private void GenerarNombreExcel(string informe)
        {
            nameFileXls = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx";
            file_xls = Utilidades.GetPathTmp() + nameFileXls;
            _logger.Info("Ya genero el nombre y antes de generar documento xls " + file_xls);

            // A new workbook is created on every call, so each public Generar method must call
            // this before AddSheet and the cell writes.
            xls_document = new UtilidadesExcel();
            xls_document.SetNameFileXls(file_xls);

            _logger.Info("inicializado documento excel");
        }

        public string GenerarTotalizadoXLS()
        {
            return "";
        }

        /// <summary>
        /// Writes one row per agricultural crop use returned for the type "Agrícola". The sheet is
        /// saved before the file name is returned, so the caller gets a finished file.
        /// </summary>
        public string GenerarNHXLS()
        {
            _logger.Debug("GenerarXls NHXLS");

            GenerarNombreExcel("CultivosNH");

            xls_document.AddSheet("Agricola");
            _logger.Debug("Recuperar Datos con el query");
            UsoCultivoAgricola [] lstUsoCultivoAgricola = recuperarDatosListadoNH();

            _logger.Debug("Rellenar Xls");
            RellenarNHXls(lstUsoCultivoAgricola);

            _logger.Debug("Cerrar Xls");
            xls_document.SaveExcelFile();
            _logger.Debug("Devolver nombre de fichero");
            return nameFileXls;
        }

        /// <summary>
        /// Fills the grouped report. tipoUsuario must be set before the query, because the query
        /// builder picks the user join and the filter column from it. The query must run before the
        /// grouping, and the grouping before the writing, since each step reads the field the
        /// previous one filled.
        /// </summary>
        public string GenerarPorUsuarioXLSAgrupado(string tipoUsuario, string idUsuario, string agrupadoPor, string idUnidad)
        {
            _logger.Debug("GenerarXls Superficie Comunidad");

            GenerarNombreExcel("CultivosAgrupadoPorUsuario");

            xls_document.AddSheet("UsuarioCultivos");
            _logger.Debug("Recuperar Datos");
            this.tipoUsuario = tipoUsuario;
            // As the PDF does: "-1" or empty lists every user and every unit.
            this.idUsuario = idUsuario.Equals("-1") ? "" : idUsuario;
            if (idUnidad.Length > 0 && !idUnidad.Equals("-1"))
                this.idUnidadGestion = int.Parse(idUnidad);

            _logger.Debug("Recuperar Datos con el query");
            recuperarDatosListadoPorUsuarioAgrupado(agrupadoPor);
            _logger.Debug("Generar la tabla hash para hacer el calculo agrupado");
            recuperarCultivosAgrupadoEnTablaHash(agrupadoPor);

            _logger.Debug("Rellenar Xls");
            RellenarXls(agrupadoPor);

            _logger.Debug("Cerrar Xls");
            xls_document.SaveExcelFile();
            _logger.Debug("Devolver nombre de fichero");
            return nameFileXls;
        }

        /// <summary>
        /// Row 1 holds the headers and data starts at row 2, because acumulaFila begins at 1. The
        /// second header is the raw agrupadoPor value, not a text from the XML file.
        /// </summary>
        private void RellenarXls(string agrupadoPor)
        {
            int acumulaFila = 1;

            //Cabecera
            _logger.Debug("Cabeceras");

            xls_document.AddCellData(0, acumulaFila, this.CabApellidos + " " + this.CabNombre, true);
            xls_document.AddCellData(1, acumulaFila, agrupadoPor, true);
            xls_document.AddCellData(2, acumulaFila, this.CabCultivo, true);
            xls_document.AddCellData(3, acumulaFila, this.CabSuperficie, true);

            acumulaFila++;
            _logger.Debug("Antes bucle");
            string nombreGrupo = "";
            string unidadKey = "";
            foreach (KeyValuePair<string, Dictionary<string, ObjCultivosSuperficie>> kpv in datosCultivosUsuarioAgrupado)
            {
                // The outer key is "surname1 surname2 name-idusuario". Only the text before the
                // first '-' is shown, while the id suffix keeps two users with the same name in
                // separate groups.
                nombreGrupo = kpv.Key.Split('-')[0];

                foreach (KeyValuePair<string, ObjCultivosSuperficie> kpUnidad in kpv.Value)
                {
                    unidadKey = kpUnidad.Key;
                    ObjCultivosSuperficie objUnidad = kpUnidad.Value;

                    // Each inner key is the joined crop list from recuperarCultivosUso, such as
                    // "Maíz | Trigo | ". A use with several crops therefore forms its own line and
                    // is not split across crops.
                    foreach (KeyValuePair<string, ObjSupCultivo> kp in objUnidad.datosCultivos)
                    {
                        ObjSupCultivo objSup = kp.Value;
                        string cultivoKey = kp.Key;
                        double superficie = objSup.superficie;

                        xls_document.AddCellData(0, acumulaFila, nombreGrupo, false);
                        xls_document.AddCellData(1, acumulaFila, unidadKey, false);
                        xls_document.AddCellData(2, acumulaFila, cultivoKey, false);
                        // The area is written as a number with four decimals, so the sheet can
                        // still add it up.
                        xls_document.AddCellData(3, acumulaFila, superficie, false, "#,0.0000");

                        acumulaFila++;

                    }
                }
            }
        }

        /// <summary>
        /// Columns run left to right as plot, area, crop, rainfall, Etc and NHn. Area keeps four
        /// decimals and the water figures two. An empty array leaves only the header row.
        /// </summary>
        private void RellenarNHXls(UsoCultivoAgricola [] lstUsoCultivoAgricola)
        {

            int acumulaFila = 1;

            //Cabecera
            _logger.Debug("Cabeceras");

            xls_document.AddCellData(0, acumulaFila, this.CabParcela, true);
            xls_document.AddCellData(1, acumulaFila, this.CabSuperficie, true);
            
            xls_document.AddCellData(2, acumulaFila, this.CabCultivo, true);
            xls_document.AddCellData(3, acumulaFila, "Precipitacion", true);
            xls_document.AddCellData(4, acumulaFila, "Etc", true);
            xls_document.AddCellData(5, acumulaFila, "NHn", true);

            acumulaFila++;
            
            
            for (int i = 0; i < lstUsoCultivoAgricola.Length; i++)
            {
                UsoCultivoAgricola obj = lstUsoCultivoAgricola[i];

                xls_document.AddCellData(0, acumulaFila, obj.GetIdCatastro(), false);
                xls_document.AddCellData(1, acumulaFila, obj.GetSuperficie(), false, "#,0.0000");

                xls_document.AddCellData(2, acumulaFila, obj.GetNombreCultivo(), false);
                xls_document.AddCellData(3, acumulaFila, obj.GetPrecipitacion(), false, "#,0.00");
                xls_document.AddCellData(4, acumulaFila, obj.GetEtc(),  false, "#,0.00");
                xls_document.AddCellData(5, acumulaFila, obj.GetNHn(), false, "#,0.00");
                
                acumulaFila++;
            }
        }
        
        
        /// <summary>
        /// Only walks the three-level table user -&gt; crop list -&gt; use and logs each key with a
        /// running counter. Nothing is written to any document here.
        /// </summary>
        private void recorrerUsuariCultivoPdf() {

            int indexUso = 0;
            foreach (DictionaryEntry Usuarios in datosusuariocultivo) 
            {
                _logger.Debug("Usuario key " + Usuarios.Key + " index " + indexUso);
                foreach(DictionaryEntry cultivos in (Hashtable)Usuarios.Value)
                {
                    _logger.Debug("cultivo key " + cultivos.Key + " index " + indexUso);
                    foreach(DictionaryEntry usos in (Hashtable)cultivos.Value)
                    {
                        _logger.Debug("uso key " + usos.Key + " index " + indexUso);
                        indexUso++;
                    }
                }
            }
        }

        /// <summary>
        /// Builds user -&gt; group -&gt; crop list -&gt; summed area from rsQuery. The group is the
        /// management unit for "unidad", the hydraulic line for "linea", and the area name for any
        /// other value. Users are told apart by name plus id.
        /// </summary>
        private void recuperarCultivosAgrupadoEnTablaHash(string agrupadoPor)
        {
            datosCultivosUsuarioAgrupado = new Dictionary<string, Dictionary<string, ObjCultivosSuperficie>>();
            string nombreUnidad;
            int idusuario = 0;
            string nameUsuario = "";
            string nameOwnerUser = "";

            Dictionary<string, ObjCultivosSuperficie> datosCultivosToUnidad = new Dictionary<string, ObjCultivosSuperficie>();
            ObjCultivosSuperficie objCultivosUnidad = new ObjCultivosSuperficie();
            ObjSupCultivo objSupconsumo = new ObjSupCultivo();
            _logger.Debug("Antes de entrar a recorrer los datos");
            for (int index = 0; index < rsQuery.Count; index++)
            {
                _logger.Debug("inserto los datos en la tabla hash");
                Hashtable hsQuery = (Hashtable)rsQuery[index];
                // Convert.ToInt32 throws if idusuario is null or not numeric. This happens before
                // any grouping is done.
                idusuario = Convert.ToInt32(hsQuery["idusuario"].ToString());

                nameOwnerUser = hsQuery["apellido1"].ToString() + " " + hsQuery["apellido2"].ToString() + " " + hsQuery["nombre"].ToString();

                nameUsuario = nameOwnerUser + "-" + idusuario.ToString();
                if (datosCultivosUsuarioAgrupado.ContainsKey(nameUsuario))
                {
                    //Unidades de un usuario
                    datosCultivosToUnidad = datosCultivosUsuarioAgrupado[nameUsuario];

                    if (agrupadoPor.Equals("unidad"))
                    {
                        nombreUnidad = hsQuery["unidadgestion"].ToString();
                    }
                    else if (agrupadoPor.Equals("linea"))
                    {
                        nombreUnidad = hsQuery["linea"].ToString();
                    }
                    else
                    {
                        nombreUnidad = hsQuery["paraje"].ToString();
                    }
                    // int.Parse throws on an empty or non-numeric iduso, which stops the whole
                    // report.
                    int iduso = int.Parse(hsQuery["iduso"].ToString());
                    string tipouso = hsQuery["tipo"].ToString();

                    _logger.Debug("recuperados los valores base de unidad, iduso y tipouso");
                    _logger.Debug("Llamo a recuperar cultivos");
                    // Calls into the data layer once for every row, so the report's cost grows
                    // with the number of uses returned.
                    string cultivoUso = recuperarCultivosUso(iduso, tipouso);

                    if (cultivoUso.Length == 0) cultivoUso = "no cultivo";

                    _logger.Debug("Cultivos Recuperados");
                    _logger.Debug("Comprobar si existe la unidad");
                    if (datosCultivosToUnidad.ContainsKey(nombreUnidad))
                    {
                        _logger.Debug("Si existe recupero los datos del diccionario de la unidad");
                        objCultivosUnidad = datosCultivosToUnidad[nombreUnidad];

                        if (objCultivosUnidad.datosCultivos.ContainsKey(cultivoUso))
                        {
                            _logger.Debug("Contiene el cultivo " + cultivoUso);
                            objSupconsumo = objCultivosUnidad.datosCultivos[cultivoUso];

                            _logger.Debug("Recupero los datos del cultivo para sumar la superficie ");
                            // A "Precario" use takes its area from uso_precario and every other
                            // type from uso_agricola. An empty string from a missing join row adds
                            // nothing instead of failing. double.Parse follows the thread culture,
                            // so the decimal separator must match it.
                            if (tipouso.Equals("Precario"))
                            {
                                _logger.Debug("Suma superficie de Tipo de uso precario");
                                if (hsQuery["usoprecariosup"].ToString().Length > 0)
                                {
                                    // Adds to the stored ObjSupCultivo through its reference, so
                                    // the total in the dictionary grows without reinserting it.
                                    // For example, rows of 1.5 and 2.25 for the same user, group
                                    // and crop leave 3.75.
                                    objSupconsumo.superficie += double.Parse(hsQuery["usoprecariosup"].ToString());
                                }
                            }
                            else
                            {
                                if (hsQuery["usoagricolasup"].ToString().Length > 0)
                                {
                                    objSupconsumo.superficie += double.Parse(hsQuery["usoagricolasup"].ToString());
                                }
                            }
                        }
                        else
                        {
                            _logger.Debug("NO Contiene el cultivo " + cultivoUso);
                            objSupconsumo = new ObjSupCultivo();
                            if (tipouso.Equals("Precario"))
                            {
                                if (hsQuery["usoprecariosup"].ToString().Length > 0)
                                {
                                    objSupconsumo.superficie += double.Parse(hsQuery["usoprecariosup"].ToString());
                                }
                            }
                            else
                            {
                                if (hsQuery["usoagricolasup"].ToString().Length > 0)
                                {
                                    objSupconsumo.superficie += double.Parse(hsQuery["usoagricolasup"].ToString());
                                }
                            }
                            // The crop key was checked just above, so Add cannot find a duplicate
                            // here.
                            objCultivosUnidad.datosCultivos.Add(cultivoUso, objSupconsumo);
                        }
                    }
                    else
                    {
                        _logger.Debug("No existe la unidad hay que crear datos nuevos");
                        objCultivosUnidad = new ObjCultivosSuperficie();
                        objSupconsumo = new ObjSupCultivo();
                        _logger.Debug("Crear objetos new de cultivos y supconsumo");
                        if (tipouso.Equals("Precario"))
                        {
                            _logger.Debug("Entro en tipo uso precario");
                            if (hsQuery["usoprecariosup"].ToString().Length > 0)
                            {
                                objSupconsumo.superficie += double.Parse(hsQuery["usoprecariosup"].ToString());
                                _logger.Debug("Asigno la superficie");
                            }
                        }
                        else
                        {
                            if (hsQuery["usoagricolasup"].ToString().Length > 0)
                            {
                                objSupconsumo.superficie += double.Parse(hsQuery["usoagricolasup"].ToString());
                                _logger.Debug("Asigno la superficie");
                            }
                        }
                        _logger.Debug("Asigno datos del cultivo Dicionario");
                        objCultivosUnidad.datosCultivos.Add(cultivoUso, objSupconsumo);
                        _logger.Debug("Asigno datos a la unidad Dicionario");
                        // Adds to the user's dictionary, which is already stored under
                        // nameUsuario, so the new group appears under that user at once.
                        datosCultivosToUnidad.Add(nombreUnidad, objCultivosUnidad);
                    }
                }
                else
                {
                    //Crear un nuevo usuario
                    datosCultivosToUnidad = new Dictionary<string, ObjCultivosSuperficie>();
                    // The user's dictionary is registered before it is filled. The Adds below
                    // reach it through the shared reference.
                    datosCultivosUsuarioAgrupado.Add(nameUsuario, datosCultivosToUnidad);
                    objCultivosUnidad = new ObjCultivosSuperficie();
                    objSupconsumo = new ObjSupCultivo();

                    _logger.Debug("SIN - Crear objetos new de cultivos y supconsumo");
                    if (agrupadoPor.Equals("unidad"))
                    {
                        nombreUnidad = hsQuery["unidadgestion"].ToString();
                    }
                    else if (agrupadoPor.Equals("linea"))
                    {
                        nombreUnidad = hsQuery["linea"].ToString();
                    }
                    else
                    {
                        nombreUnidad = hsQuery["paraje"].ToString();
                    }
                    int iduso = int.Parse(hsQuery["iduso"].ToString());
                    string tipouso = hsQuery["tipo"].ToString();

                    _logger.Debug("SIN - recuperados los valores base de unidad, iduso y tipouso");
                    _logger.Debug("SIN - Llamo a recuperar cultivos");
                    string cultivoUso = recuperarCultivosUso(iduso, tipouso);

                    // This first row of a user starts the first group with a single crop entry,
                    // using the same area rule as the other branches.
                    if (tipouso.Equals("Precario"))
                    {
                        _logger.Debug("SIN - Entro en tipo uso precario");
                        if (hsQuery["usoprecariosup"].ToString().Length > 0)
                        {
                            objSupconsumo.superficie += double.Parse(hsQuery["usoprecariosup"].ToString());
                            _logger.Debug("Asigno la superficie");
                        }
                    }
                    else
                    {
                        _logger.Debug("SIN - Entro en tipo uso agricola");
                        if (hsQuery["usoagricolasup"].ToString().Length > 0)
                        {
                            objSupconsumo.superficie += double.Parse(hsQuery["usoagricolasup"].ToString());
                            _logger.Debug("Asigno la superficie");
                        }
                    }
                    _logger.Debug("SIN - Asigno datos del cultivo Dicionario");
                    objCultivosUnidad.datosCultivos.Add(cultivoUso, objSupconsumo);
                    _logger.Debug("SIN - Asigno datos a la unidad Dicionario");
                    datosCultivosToUnidad.Add(nombreUnidad, objCultivosUnidad);
                }

                
            }
        }

        /// <summary>
        /// Builds and runs the query for the grouped report. The user join depends on tipoUsuario:
        /// "propietario" uses the plot owner, "usuario_arrendatario" the tenant, "usuario_agua" the
        /// water user, and any other value the expense user. uso_activo is an inner join, so only
        /// active uses appear.
        /// </summary>
        private void recuperarDatosListadoPorUsuarioAgrupado(string agrupadoPor)
        {

            string select = "distinct usuario.id as idusuario, usuario.nombre, usuario.apellido1, usuario.apellido2, paraje.id as idparaje, paraje.nombre as paraje,";
            select += " uso.id as iduso, uso.tipo, uso_agricola.superficie as usoagricolasup, uso_precario.superficie as usoprecariosup, ";
            // No crop column: one row per use, so its area counts once (its crops are looked up
            // per use by recuperarCultivosUso).
            select += " punto_hidrante.id as idhidrante, punto_hidrante.nombre as hidrante,";
            select += " linea_hidraulica.nombre as linea, unidad_gestion.nombre as unidadgestion";

            string from = "";
            string whereUsuario = "";

            if (tipoUsuario.Equals("propietario"))
            {
                from += "parcela inner join usuario on parcela.id_usuario_propietario = usuario.id inner join paraje on parcela.id_paraje = paraje.id";
                from += " INNER JOIN (uso LEFT JOIN (uso_agricola ";
                from += " LEFT JOIN uso_cultivo on uso_cultivo.id_uso_agricola = uso_agricola.id_uso) on uso.id = uso_agricola.id_uso";
                from += " LEFT JOIN (uso_precario LEFT JOIN uso_cultivo_precario on uso_cultivo_precario.id_uso_precario = uso_precario.id_uso)";
                from += " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                // The chain runs use -> hydrant link -> hydrant -> secondary intake -> secondary
                // line -> hydraulic line -> management unit, and every step is a LEFT JOIN. A use
                // with no hydrant still appears, with empty hydrant, line and unit names.
                from += " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                from += " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                from += " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                from += " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                whereUsuario = "parcela.id_usuario_propietario = ";
            }
            else if (tipoUsuario.Equals("usuario_arrendatario"))
            {
                from += "parcela inner join paraje on parcela.id_paraje = paraje.id";
                from += " INNER JOIN (uso LEFT JOIN (uso_agricola ";
                from += " LEFT JOIN uso_cultivo on uso_cultivo.id_uso_agricola = uso_agricola.id_uso) on uso.id = uso_agricola.id_uso";
                from += " LEFT JOIN (uso_precario LEFT JOIN uso_cultivo_precario on uso_cultivo_precario.id_uso_precario = uso_precario.id_uso)";
                from += " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                from += " inner join usuario on uso.id_usuario_arrendatario = usuario.id";
                from += " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                from += " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                from += " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                from += " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                whereUsuario = "uso.id_usuario_arrendatario = ";
            }
            else if (tipoUsuario.Equals("usuario_agua"))
            {
                from += "parcela inner join paraje on parcela.id_paraje = paraje.id";
                from += " INNER JOIN (uso LEFT JOIN (uso_agricola ";
                from += " LEFT JOIN uso_cultivo on uso_cultivo.id_uso_agricola = uso_agricola.id_uso) on uso.id = uso_agricola.id_uso";
                from += " LEFT JOIN (uso_precario LEFT JOIN uso_cultivo_precario on uso_cultivo_precario.id_uso_precario = uso_precario.id_uso)";
                from += " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                from += " inner join usuario on uso.id_usuario_agua = usuario.id";
                from += " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                from += " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                from += " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                from += " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                whereUsuario = "uso.id_usuario_agua = ";
            }
            else
            {
                from += "parcela inner join paraje on parcela.id_paraje = paraje.id";
                from += " INNER JOIN (uso LEFT JOIN (uso_agricola ";
                from += " LEFT JOIN uso_cultivo on uso_cultivo.id_uso_agricola = uso_agricola.id_uso) on uso.id = uso_agricola.id_uso";
                from += " LEFT JOIN (uso_precario LEFT JOIN uso_cultivo_precario on uso_cultivo_precario.id_uso_precario = uso_precario.id_uso)";
                from += " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                from += " inner join usuario on uso.id_usuario_gastos = usuario.id";
                from += " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                from += " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                from += " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                from += " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                whereUsuario = "uso.id_usuario_gastos = ";
            }


            string where = "", sec_lin = "", unidad = "", usuario = "", fechaSiembra = "";
            DateTime fecha = DateTime.Now;
            // Keeps crops sown after 15 October of the previous year, or with no sowing date. A
            // run in any year N compares against '15-10-' plus N-1. The date is written as
            // day-month-year text, so the database must read it in that order.
            int anio = fecha.Year - 1;
            fechaSiembra = "(uso_cultivo.fecha_siembra is null or uso_cultivo.fecha_siembra > '15-10-" + anio.ToString() + "') AND (uso_cultivo_precario.fecha_siembra is null or uso_cultivo_precario.fecha_siembra > '15-10-" + anio.ToString() + "') AND ";

            // These filters are only added when those fields hold values.
            if (idUnidadGestion > 0)
            {
                unidad = " linea_hidraulica.id_unidad_gestion = " + idUnidadGestion + " AND ";
            }
            if (idLinea.Length > 0)
            {
                sec_lin = " secundario_linea.id_linea_hidraulica = " + idLinea + " AND ";
            }
            if (idUsuario.Length > 0)
            {
                // The id is joined straight into the SQL text, so it must be a plain number.
                usuario = whereUsuario + idUsuario + " AND ";
            }

            where = fechaSiembra + unidad + sec_lin + usuario + "(uso.tipo='Agrícola' OR uso.tipo='Precario')";

            // Sorting by user, then by the grouping column, then by use keeps each user's rows
            // together. The hydrant name is the default for "unidad" and for any other value.
            string parcCalc = "punto_hidrante.nombre,";

            if (agrupadoPor.Equals("paraje"))
            {
                parcCalc = "paraje.nombre,";
            }
            else if (agrupadoPor.Equals("linea"))
            {
                parcCalc = "linea_hidraulica.nombre,";
            }

            string orderby = " usuario.apellido1,usuario.apellido2, usuario.nombre," + parcCalc + "uso.id";

            database.SetSelect(select);
            database.SetFrom(from, "", "");
            database.SetWhere(where);
            database.SetOrderBy(orderby);
            rsQuery = database.EjecutaSelect();
        }

        /// <summary>
        /// Loads every active agricultural or "Precario" use with its unit and area names, with no
        /// user or date filter. Rows are ordered by type, area, unit and use.
        /// </summary>
        private void recuperarDatosTotalizado()
        {
            string select = "DISTINCT unidad_gestion.nombre as unidad, paraje.nombre as paraje, uso.id as iduso, uso.tipo,uso_agricola.superficie as superficieagr,uso_precario.superficie as superficiepre";
            string from = "uso left join uso_agricola on uso.id = uso_agricola.id_uso left join uso_precario on uso.id=uso_precario.id_uso inner join uso_activo on uso.id=uso_activo.id_uso inner join (parcela inner join paraje on parcela.id_paraje=paraje.id)";
            from += " on uso.id_parcela = parcela.id left join (rel_hidrante_parcela left join (punto_hidrante left join (secundario_toma left join (secundario_linea left join (linea_hidraulica left join";
            from += " unidad_gestion on unidad_gestion.id = linea_hidraulica.id_unidad_gestion) on linea_hidraulica.id = secundario_linea.id_linea_hidraulica)";
            from += " on secundario_linea.id = secundario_toma.id_secundario_linea) on secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma)";
            from += " on punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante)on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela";


            string where = "(uso.tipo = 'Agrícola' OR uso.tipo='Precario')";

            string orderby = "uso.tipo, paraje.nombre, unidad_gestion.nombre, uso.id";

            database.SetSelect(select);
            database.SetFrom(from, "", "");
            database.SetWhere(where);
            database.SetOrderBy(orderby);
            rsQuery = database.EjecutaSelect();
        }

        /// <summary>
        /// Same joins as the grouped query, plus municipality and plot fields. Here a group by
        /// clause is also set from agrupadoPor.
        /// </summary>
        private void recuperarDatosListadoPorUsuario(string agrupadoPor)
        {

            string select = "distinct parcela.id as idparcela, parcela.id_catastro, parcela.poligono, parcela.parcela, parcela.subparcela ,";
            select += " usuario.id as idusuario, usuario.nombre, usuario.apellido1, usuario.apellido2, paraje.id as idparaje, paraje.nombre as paraje, municipio.nombre as muni_parcela,";
            select += " uso.id as iduso, uso.tipo, uso_agricola.superficie as usoagricolasup, uso_precario.superficie as usoprecariosup, ";
            select += " uso_cultivo.id_cultivo as idcultivoagricola, uso_cultivo_precario.id_cultivo as idcultivoprecario, municipio.codigo_catastral, punto_hidrante.id as idhidrante, punto_hidrante.nombre as hidrante, unidad_gestion.nombre as unidadgestion,linea_hidraulica.nombre as linea";

            string from = "";
            string whereUsuario = "";

            if (tipoUsuario.Equals("propietario"))
            {
                from += "parcela inner join usuario on parcela.id_usuario_propietario = usuario.id inner join paraje on parcela.id_paraje = paraje.id";
                from += " inner join municipio on parcela.id_municipio = municipio.id INNER JOIN (uso LEFT JOIN (uso_agricola ";
                from += " LEFT JOIN uso_cultivo on uso_cultivo.id_uso_agricola = uso_agricola.id_uso) on uso.id = uso_agricola.id_uso";
                from += " LEFT JOIN (uso_precario LEFT JOIN uso_cultivo_precario on uso_cultivo_precario.id_uso_precario = uso_precario.id_uso)";
                from += " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                from += " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                from += " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                from += " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                from += " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                whereUsuario = "parcela.id_usuario_propietario = ";
            }
            else if (tipoUsuario.Equals("usuario_arrendatario"))
            {
                from += "parcela inner join paraje on parcela.id_paraje = paraje.id";
                from += " inner join municipio on parcela.id_municipio = municipio.id INNER JOIN (uso LEFT JOIN (uso_agricola ";
                from += " LEFT JOIN uso_cultivo on uso_cultivo.id_uso_agricola = uso_agricola.id_uso) on uso.id = uso_agricola.id_uso";
                from += " LEFT JOIN (uso_precario LEFT JOIN uso_cultivo_precario on uso_cultivo_precario.id_uso_precario = uso_precario.id_uso)";
                from += " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                from += " inner join usuario on uso.id_usuario_arrendatario = usuario.id";
                from += " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                from += " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                from += " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                from += " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                whereUsuario = "uso.id_usuario_arrendatario = ";
            }
            else if (tipoUsuario.Equals("usuario_agua"))
            {
                from += "parcela inner join paraje on parcela.id_paraje = paraje.id";
                from += " inner join municipio on parcela.id_municipio = municipio.id INNER JOIN (uso LEFT JOIN (uso_agricola ";
                from += " LEFT JOIN uso_cultivo on uso_cultivo.id_uso_agricola = uso_agricola.id_uso) on uso.id = uso_agricola.id_uso";
                from += " LEFT JOIN (uso_precario LEFT JOIN uso_cultivo_precario on uso_cultivo_precario.id_uso_precario = uso_precario.id_uso)";
                from += " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                from += " inner join usuario on uso.id_usuario_agua = usuario.id";
                from += " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                from += " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                from += " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                from += " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                whereUsuario = "uso.id_usuario_agua = ";
            }
            else
            {
                from += "parcela inner join paraje on parcela.id_paraje = paraje.id";
                from += " inner join municipio on parcela.id_municipio = municipio.id INNER JOIN (uso LEFT JOIN (uso_agricola ";
                from += " LEFT JOIN uso_cultivo on uso_cultivo.id_uso_agricola = uso_agricola.id_uso) on uso.id = uso_agricola.id_uso";
                from += " LEFT JOIN (uso_precario LEFT JOIN uso_cultivo_precario on uso_cultivo_precario.id_uso_precario = uso_precario.id_uso)";
                from += " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                from += " inner join usuario on uso.id_usuario_gastos = usuario.id";
                from += " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                from += " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                from += " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                from += " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                whereUsuario = "uso.id_usuario_gastos = ";
            }


            string where = "", sec_lin = "", unidad = "", usuario = "", fechaSiembra = "";
            DateTime fecha = DateTime.Now;
            int anio = fecha.Year - 1;
            fechaSiembra = "(uso_cultivo.fecha_siembra is null or uso_cultivo.fecha_siembra > '15-10-" + anio.ToString() + "') AND (uso_cultivo_precario.fecha_siembra is null or uso_cultivo_precario.fecha_siembra > '15-10-" + anio.ToString() + "') AND ";

            if (idUnidadGestion > 0)
            {
                unidad = " linea_hidraulica.id_unidad_gestion = " + idUnidadGestion + " AND ";
            }
            if (idLinea.Length > 0)
            {
                sec_lin = " secundario_linea.id_linea_hidraulica = " + idLinea + " AND ";
            }
            if (idUsuario.Length > 0)
            {
                usuario = whereUsuario + idUsuario + " AND ";
            }

            where = fechaSiembra + unidad + sec_lin + usuario + "(uso.tipo='Agrícola' OR uso.tipo='Precario')";

            string parcCalc = "punto_hidrante.nombre,";
            string groupBy = "";

            if (agrupadoPor.Equals("paraje"))
            {
                parcCalc = "paraje.nombre,";
                groupBy = "paraje.nombre";
            }
            if (agrupadoPor.Equals("linea"))
            {
                parcCalc = "linea_hidraulica.nombre,";
                groupBy = "linea_hidraulica.nombre";
            }
            if (agrupadoPor.Equals("unidad"))
            {
                parcCalc = "unidad.nombre,";
                groupBy = "unidad.nombre";
            }
            if (agrupadoPor.Equals("hidrante"))
            {
                parcCalc = "punto_hidrante.nombre,";
                groupBy = "punto_hidrante.nombre";
            }


            string orderby = " usuario.apellido1,usuario.apellido2, usuario.nombre," + parcCalc + " municipio.nombre, parcela.poligono, parcela.parcela, parcela.subparcela, uso.id";

            database.SetSelect(select);
            database.SetFrom(from, "", "");
            database.SetWhere(where);
            database.SetOrderBy(orderby);
            if (groupBy.Length > 0)
            {
                database.SetGroupBy(groupBy);
            }
            rsQuery = database.EjecutaSelect();
        }

        /// <summary>
        /// This query has no sowing-date filter and no crop joins. The crops are looked up
        /// afterwards for each use in recuperarCultivosEnTablaHash.
        /// </summary>
        private void recuperarDatosListadoPorUsuarioCultivo()
        {

            string select = "distinct parcela.id as idparcela, parcela.id_catastro, parcela.poligono, parcela.parcela, parcela.subparcela ,";
            select += " usuario.id as idusuario, usuario.nombre, usuario.apellido1, usuario.apellido2, paraje.id as idparaje, paraje.nombre as paraje, municipio.nombre as muni_parcela,";
            select += " uso.id as iduso, uso.tipo, uso_agricola.superficie as usoagricolasup, uso_precario.superficie as usoprecariosup, ";
            select += " municipio.codigo_catastral, punto_hidrante.nombre as hidrante, unidad_gestion.nombre as unidadgestion";

            string from = "";
            string whereUsuario = "";

            if (tipoUsuario.Equals("propietario"))
            {
                from += "parcela inner join usuario on parcela.id_usuario_propietario = usuario.id inner join paraje on parcela.id_paraje = paraje.id";
                from += " inner join municipio on parcela.id_municipio = municipio.id INNER JOIN (uso LEFT JOIN uso_agricola ";
                from += " on uso.id = uso_agricola.id_uso";
                from += " LEFT JOIN uso_precario ";
                from += " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                from += " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                from += " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                from += " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                from += " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                whereUsuario = "parcela.id_usuario_propietario = ";
            }
            else if (tipoUsuario.Equals("usuario_arrendatario"))
            {
                from += "parcela inner join paraje on parcela.id_paraje = paraje.id";
                from += " inner join municipio on parcela.id_municipio = municipio.id INNER JOIN (uso LEFT JOIN uso_agricola ";
                from += " on uso.id = uso_agricola.id_uso";
                from += " LEFT JOIN uso_precario ";
                from += " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                from += " inner join usuario on uso.id_usuario_arrendatario = usuario.id";
                from += " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                from += " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                from += " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                from += " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                whereUsuario = "uso.id_usuario_arrendatario = ";
            }
            else if (tipoUsuario.Equals("usuario_agua"))
            {
                from += "parcela inner join paraje on parcela.id_paraje = paraje.id";
                from += " inner join municipio on parcela.id_municipio = municipio.id INNER JOIN (uso LEFT JOIN uso_agricola ";
                from += " on uso.id = uso_agricola.id_uso";
                from += " LEFT JOIN uso_precario";
                from += " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                from += " inner join usuario on uso.id_usuario_agua = usuario.id";
                from += " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                from += " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                from += " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                from += " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                whereUsuario = "uso.id_usuario_agua = ";
            }
            else
            {
                from += "parcela inner join paraje on parcela.id_paraje = paraje.id";
                from += " inner join municipio on parcela.id_municipio = municipio.id INNER JOIN (uso LEFT JOIN uso_agricola ";
                from += " on uso.id = uso_agricola.id_uso";
                from += " LEFT JOIN uso_precario";
                from += " on uso.id = uso_precario.id_uso INNER JOIN uso_activo on uso.id = uso_activo.id_uso";
                from += " inner join usuario on uso.id_usuario_gastos = usuario.id";
                from += " LEFT JOIN rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion on linea_hidraulica.id_unidad_gestion = unidad_gestion.id )";
                from += " on secundario_linea.id_linea_hidraulica = linea_hidraulica.id ) on secundario_toma.id_secundario_linea = secundario_linea.id ) ";
                from += " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ) on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                from += " on uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela) on uso.id_parcela = parcela.id";
                whereUsuario = "uso.id_usuario_gastos = ";
            }

            string where = "", sec_lin = "", unidad = "", usuario = "";

            if (idUnidadGestion > 0)
            {
                unidad = " linea_hidraulica.id_unidad_gestion = " + idUnidadGestion + " AND ";
            }
            if (idLinea.Length > 0)
            {
                sec_lin = " secundario_linea.id_linea_hidraulica = " + idLinea + " AND ";
            }
            if (idUsuario.Length > 0)
            {
                usuario = whereUsuario + idUsuario + " AND ";
            }

            where = unidad + sec_lin + usuario + "(uso.tipo='Agrícola' OR uso.tipo='Precario')";

            string orderby = " usuario.apellido1,usuario.apellido2, usuario.nombre, uso.id, paraje.nombre, municipio.nombre, parcela.poligono, parcela.parcela, parcela.subparcela, uso.id";

            database.SetSelect(select);
            database.SetFrom(from, "", "");
            database.SetWhere(where);
            database.SetOrderBy(orderby);
            rsQuery = database.EjecutaSelect();

            // Fills datosusuariocultivo straight from the rsQuery this method has just loaded.
            recuperarCultivosEnTablaHash();


        }

        private UsoCultivoAgricola[] recuperarDatosListadoNH()
        {
            UsoCultivoManager managerU = new UsoCultivoManager();
            UsoCultivoAgricola[] lstUsoCultivoAgricola =  (UsoCultivoAgricola[])managerU.GetListaByTipo("Agrícola");
            return lstUsoCultivoAgricola;
        }

        /// <summary>
        /// Builds user -&gt; crop list -&gt; iduso -&gt; row fields. The user key here uses a space
        /// before the id, not the '-' used by the grouped report.
        /// </summary>
        private void recuperarCultivosEnTablaHash()
        {
            int idusuario = 0;
            int iduso = 0;
            datosusuariocultivo = new Hashtable();
            Hashtable usuar;
            Hashtable cultivo = new Hashtable();
            Hashtable datoscultivo = new Hashtable();
            Hashtable dato = new Hashtable();
            string cultivobd = "", tipo = "", apellido1 = "", apellido2 = "", nombreuser = "", usu_cul = "";

            for (int i = 0; i < rsQuery.Count; i++)
            {
                usuar = (Hashtable)rsQuery[i];
                idusuario = Convert.ToInt32(usuar["idusuario"].ToString());
                nombreuser = usuar["apellido1"].ToString() + " " + usuar["apellido2"].ToString() + " " + usuar["nombre"].ToString();
                usu_cul = nombreuser + " " + idusuario.ToString();
                iduso = Convert.ToInt32(usuar["iduso"].ToString());
                if (datosusuariocultivo.ContainsKey(usu_cul))
                {
                    cultivo = (Hashtable)datosusuariocultivo[usu_cul];
                    tipo = usuar["tipo"].ToString();
                    cultivobd = recuperarCultivosUso(iduso, tipo);
                    if (cultivo.ContainsKey(cultivobd))
                    {
                        datoscultivo = (Hashtable)cultivo[cultivobd];
                    }
                    else
                    {
                        datoscultivo = new Hashtable();
                        cultivo.Add(cultivobd, datoscultivo);
                    }

                    dato = new Hashtable();
                    // Hashtable.Add throws if the same iduso comes twice under one user and crop
                    // list, for example when the query returns two rows for one use.
                    datoscultivo.Add(iduso, dato);


                    tipo = usuar["tipo"].ToString();
                    dato.Add("apellido1", usuar["apellido1"].ToString());
                    dato.Add("apellido2", usuar["apellido2"].ToString());
                    dato.Add("nombre", usuar["nombre"].ToString());
                    dato.Add("muni_parcela", usuar["muni_parcela"].ToString());
                    dato.Add("paraje", usuar["paraje"].ToString());
                    dato.Add("tipo", tipo);
                    dato.Add("hidrante", usuar["hidrante"].ToString());
                    dato.Add("id_catastro", usuar["id_catastro"].ToString());
                    dato.Add("codigo_catastral", usuar["codigo_catastral"].ToString());
                    dato.Add("iduso", usuar["iduso"].ToString());
                    dato.Add("poligono", usuar["poligono"].ToString());
                    dato.Add("parcela", usuar["parcela"].ToString());
                    dato.Add("subparcela", usuar["subparcela"].ToString());

                    // Only exactly "Agrícola" takes the agricultural area. Every other type takes
                    // the "Precario" area.
                    if (tipo.Equals("Agrícola"))
                    {
                        if (!dato.ContainsKey("superficie"))
                            dato.Add("superficie", usuar["usoagricolasup"].ToString());
                    }
                    else
                    {
                        if (!dato.ContainsKey("superficie"))
                            dato.Add("superficie", usuar["usoprecariosup"].ToString());
                    }
                }
                else
                {
                    tipo = usuar["tipo"].ToString();
                    cultivobd = recuperarCultivosUso(iduso, tipo);
                    cultivo = new Hashtable();

                    datosusuariocultivo.Add(usu_cul, cultivo);
                    datoscultivo = new Hashtable();
                    cultivo.Add(cultivobd, datoscultivo);

                    dato = new Hashtable();
                    datoscultivo.Add(iduso, dato);
                    tipo = usuar["tipo"].ToString();
                    dato.Add("apellido1", usuar["apellido1"].ToString());
                    dato.Add("apellido2", usuar["apellido2"].ToString());
                    dato.Add("nombre", usuar["nombre"].ToString());
                    dato.Add("muni_parcela", usuar["muni_parcela"].ToString());
                    dato.Add("paraje", usuar["paraje"].ToString());
                    dato.Add("tipo", tipo);
                    dato.Add("hidrante", usuar["hidrante"].ToString());
                    dato.Add("id_catastro", usuar["id_catastro"].ToString());
                    dato.Add("codigo_catastral", usuar["codigo_catastral"].ToString());
                    dato.Add("iduso", usuar["iduso"].ToString());
                    dato.Add("poligono", usuar["poligono"].ToString());
                    dato.Add("parcela", usuar["parcela"].ToString());
                    dato.Add("subparcela", usuar["subparcela"].ToString());

                    if (tipo.Equals("Agrícola"))
                    {
                        if (!dato.ContainsKey("superficie"))
                            dato.Add("superficie", usuar["usoagricolasup"].ToString());
                    }
                    else
                    {
                        if (!dato.ContainsKey("superficie"))
                            dato.Add("superficie", usuar["usoprecariosup"].ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Returns the use's crop names, each followed by " | ", for example "Maíz | Trigo | ". A
        /// use with no crops gives "sin cultivo", so the result is never empty. The lookup type is
        /// passed through unchanged to the manager.
        /// </summary>
        private string recuperarCultivosUso(int idUso, string tipoUso)
        {
            UsoCultivoManager manUsoC = new UsoCultivoManager();
            string valor = "";
            if (tipoUso.Equals("Precario"))
            {
                _logger.Debug("Recupero cultivos de uso precario");
                UsoCultivoPrecario[] lstUsoPrecario = (UsoCultivoPrecario[])manUsoC.GetLista(idUso.ToString(), tipoUso);
                _logger.Debug("Recorrer los cultivos");
                for (int i = 0; i < lstUsoPrecario.Length; i++)
                {
                    _logger.Debug("Recupero nombre del cultivo");
                    valor += lstUsoPrecario[i].GetNombreCultivo() + " | ";
                }
            }
            else
            {
                _logger.Debug("Recupero cultivos de uso agricola");
                UsoCultivoAgricola[] lstUsoAgricola = (UsoCultivoAgricola[])manUsoC.GetLista(idUso.ToString(), tipoUso);
                _logger.Debug("Recorrer los cultivos");
                for (int i = 0; i < lstUsoAgricola.Length; i++)
                {
                    _logger.Debug("Recupero nombre del cultivo");
                    valor += lstUsoAgricola[i].GetNombreCultivo() + " | ";
                }
            }
            _logger.Debug("Devolver los cultivos de uso " + valor);
            if (valor.Equals(""))
            {
                _logger.Debug("Sin cultivo idUso " + idUso.ToString());
                valor = "sin cultivo";
            }
            return valor;
        }

        /// <summary>
        /// Same summing as the grouped report, but keyed only by unit ("unidad") or by area name
        /// (any other value), using the superficieagr and superficiepre columns from
        /// recuperarDatosTotalizado.
        /// </summary>
        private void recuperarCultivosTotalizadoEnTablaHash(string agrupadoPor)
        {
            string unidadKey;
            datosCultivosTotales = new Dictionary<string, ObjCultivosSuperficie>();
            _logger.Debug("Antes de entrar a recorrer los datos");
            for (int index = 0; index < rsQuery.Count; index++)
            {
                _logger.Debug("inserto los datos en la tabla hash");
                Hashtable hsQuery = (Hashtable)rsQuery[index];

                if (agrupadoPor.Equals("unidad"))
                {
                    unidadKey = hsQuery["unidad"].ToString();
                }
                else
                {
                    unidadKey = hsQuery["paraje"].ToString(); ;
                }
                int iduso = int.Parse(hsQuery["iduso"].ToString());
                string tipouso = hsQuery["tipo"].ToString();

                _logger.Debug("recuperados los valores base de unidad, iduso y tipouso");
                _logger.Debug("Llamo a recuperar cultivos");
                string cultivoUso = recuperarCultivosUso(iduso, tipouso);

                if (cultivoUso.Length == 0) cultivoUso = "no cultivo";

                _logger.Debug("Cultivos Recuperados");
                _logger.Debug("Comprobar si existe la unidad");
                if (datosCultivosTotales.ContainsKey(unidadKey))
                {
                    _logger.Debug("Si existe recupero los datos del diccionario de la unidad");
                    ObjCultivosSuperficie object_cultivos = datosCultivosTotales[unidadKey];

                    if (object_cultivos.datosCultivos.ContainsKey(cultivoUso))
                    {
                        ObjSupCultivo objSupconsumo = object_cultivos.datosCultivos[cultivoUso];
                        if (tipouso.Equals("Precario"))
                        {
                            if (hsQuery["superficiepre"].ToString().Length > 0)
                            {
                                objSupconsumo.superficie += double.Parse(hsQuery["superficiepre"].ToString());
                            }
                        }
                        else
                        {
                            if (hsQuery["superficieagr"].ToString().Length > 0)
                            {
                                objSupconsumo.superficie += double.Parse(hsQuery["superficieagr"].ToString());
                            }
                        }
                    }
                    else
                    {
                        ObjSupCultivo objSupconsumo = new ObjSupCultivo();
                        if (tipouso.Equals("Precario"))
                        {
                            if (hsQuery["superficiepre"].ToString().Length > 0)
                            {
                                objSupconsumo.superficie += double.Parse(hsQuery["superficiepre"].ToString());
                            }
                        }
                        else
                        {
                            if (hsQuery["superficieagr"].ToString().Length > 0)
                            {
                                objSupconsumo.superficie += double.Parse(hsQuery["superficieagr"].ToString());
                            }
                        }
                        object_cultivos.datosCultivos.Add(cultivoUso, objSupconsumo);
                    }
                }
                else
                {
                    _logger.Debug("No existe la unidad hay que crear datos nuevos");
                    ObjCultivosSuperficie object_cultivos = new ObjCultivosSuperficie();
                    ObjSupCultivo objSupconsumo = new ObjSupCultivo();
                    _logger.Debug("Crear objetos new de cultivos y supconsumo");
                    if (tipouso.Equals("Precario"))
                    {
                        _logger.Debug("Entro en tipo uso precario");
                        if (hsQuery["superficiepre"].ToString().Length > 0)
                        {
                            objSupconsumo.superficie += double.Parse(hsQuery["superficiepre"].ToString());
                            _logger.Debug("Asigno la superficie");
                        }
                    }
                    else
                    {
                        if (hsQuery["superficieagr"].ToString().Length > 0)
                        {
                            objSupconsumo.superficie += double.Parse(hsQuery["superficieagr"].ToString());
                            _logger.Debug("Asigno la superficie");
                        }
                    }
                    _logger.Debug("Asigno datos del cultivo Dicionario");
                    object_cultivos.datosCultivos.Add(cultivoUso, objSupconsumo);
                    _logger.Debug("Asigno datos a la unidad Dicionario");
                    // The first row of each unit creates that unit's entry. Later rows add to it
                    // through the branch above.
                    datosCultivosTotales.Add(unidadKey, object_cultivos);
                }

            }
        }
    }
}
