/*
 * Builds three PDF reports of water requests into temporary files and returns each file's path.
 * The constructor reads every Cab* label from InformeVale.xml and creates the one Pdf object that
 * all three methods drive in the same order: CrearPdf or CrearPdfHorizontal, AbrirPdf, tables
 * filled from ArrayLists of cells and closed with CerrarTabla, then CerrarPdf. Report data comes
 * from loaders such as Comunidad, UsuarioManager and PeticionManager. The lookup failures the code
 * checks are reported only through error codes set on the inherited err object, and the path is
 * returned on every exit. Because the Pdf object is a field, one instance builds one document at a
 * time.
 */
using System;
using System.Collections;
using System.Globalization;
using QUAVALIO;

namespace QUAVALIO
{
    public class InformeVale : CapaNegocioBase
    {
        /// <summary>
        /// Label texts for the report cells, one per key of the same name in InformeVale.xml; they
        /// are assigned only in the constructor and only read afterwards.
        /// </summary>
        string CabVale;
        string CabComunidad;
        string CabDireccion;
        string CabPoblacion;
        string CabCP;
        string CabNif;
        string CabProvincia;
        string CabRegante;
        string CabFechaPeticion;
        string CabDatosRegante;
        string CabPeticionLinea;
        string CabFechaInicio;
        string CabHoraInicio;
        string CabFechaFin;
        string CabHoraFin;
        string CabCaudal;
        string CabCaudal2;
        string CabConsumoTotal;
        string CabUsos;
        string CabParcela;
        string CabTipoUso;
        string CabCultivo;
        string CabConsumoUso;
        string CabFechaAguaPedida;
        string CabLinea;
        string CabPuntoHidrante;
        string CabDia;
        string CabHoras;
        string CabCaudalMax;
        string CabListado;
        string CabPagadorAgua;
        string CabUG;

        /// <summary>
        /// PDF writer shared by all generator methods; each call starts a new file on this same
        /// object with CrearPdf or CrearPdfHorizontal, so overlapping calls on one InformeVale
        /// would write into the same writer.
        /// </summary>
        Pdf pdf_documento;

        public InformeVale()
        {
            string ficheroXml = "InformeVale.xml";
            // Every label is requested with the fixed language code "es", whatever the caller;
            // switching language means changing this value.
            string idioma = "es";
            CabVale = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabVale");
            CabComunidad = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabComunidad");
            CabNif = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabNif");
            CabDireccion = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabDireccion");
            CabPoblacion = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabPoblacion");
            CabCP = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabCP");
            CabProvincia = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabProvincia");
            CabDatosRegante = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabDatosRegante");
            CabRegante = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabRegante");
            CabFechaPeticion = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabFechaPeticion");
            CabPeticionLinea = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabPeticionLinea");
            CabFechaInicio = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabFechaInicio");
            CabHoraInicio = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabHoraInicio");
            CabFechaFin = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabFechaFin");
            CabHoraFin = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabHoraFin");
            CabCaudal = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabCaudal");
            CabCaudal2 = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabCaudal2");
            CabConsumoTotal = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabConsumoTotal");
            CabUsos = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabUsos");
            CabParcela = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabParcela");
            CabTipoUso = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabTipoUso");
            CabCultivo = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabCultivo");
            CabConsumoUso = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabConsumoUso");
            CabFechaAguaPedida = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabFechaAguaPedida");
            CabLinea = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabLinea");
            CabPuntoHidrante = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabPuntoHidrante");
            CabDia = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabDia");
            CabHoras = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabHoras");
            CabCaudalMax = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabCaudalMax");
            CabListado = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabListado");
            CabPagadorAgua = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabPagadorAgua");
            CabUG = Utilidades.GetCadenaXml(ficheroXml, idioma, "CabUG");
            pdf_documento = new Pdf();

        }

        /// <summary>
        /// Portrait voucher: a community header, the user's data, then one block per request with
        /// its dates, flows and total volume and a table of its uses. The path is built before any
        /// data is read and returned on every exit, so a caller must check err to tell a full
        /// document from a partial one; an empty id_usuario yields only the community header and
        /// code InformeVale-GenerarPdf-2.
        /// </summary>
        public string GenerarPdf( string tipo_usuario, string id_usuario, string id_ug, string id_linea, string id_municipio, string id_parcela, string id_uso, string tipo_fecha, string fecha )
        {
            // Abrimos un pdf con un nuevo filename.
            Random r = new Random(Guid.NewGuid().GetHashCode());
            // The seed comes from a fresh Guid rather than the clock; Next returns a non-negative
            // int, so a draw of 48213 names the file TmpInformeVale48213.pdf inside the temp
            // folder.
            int i_random = r.Next();
            string temp = Utilidades.GetPathTmp() + "TmpInformeVale" + i_random + ".pdf";
            pdf_documento.CrearPdf(temp);
            pdf_documento.AbrirPdf();

            // The title table stays open and is closed together with the community and user tables
            // once all header cells are written, on each exit path of the user branch and in the
            // else branch.
            int Tabala1 = pdf_documento.CrearTabla(1);

            ArrayList celdas = new ArrayList();
            Comunidad comunidad = new Comunidad();
            // LoadComunidad takes no key, so the header always describes the community it loads,
            // independent of the request filters.
            comunidad.LoadComunidad();
            celdas.Add(pdf_documento.CrearDatosCelda(CabVale, "",2));
            pdf_documento.UltimasCeldasBordeAbajo(Tabala1, celdas);

            Municipio municipio = new Municipio();
            // The municipality is loaded by the community's municipality name only to reach its
            // province for the last header cell.
            municipio.LoadMunicipio( comunidad.GetMunicipio().GetNombre() );

            // Six label/value cells in a six-column table make one header row; name and NIF are
            // upper-cased, the other values are printed as returned.
            int Tabala2 = pdf_documento.CrearTabla(6);
            ArrayList celdas2 = new ArrayList();
            celdas2.Add(pdf_documento.CrearDatosCelda(CabComunidad, comunidad.GetNombre().ToUpper()));
            celdas2.Add(pdf_documento.CrearDatosCelda(CabNif, comunidad.GetNif().ToUpper()));
            celdas2.Add(pdf_documento.CrearDatosCelda(CabDireccion, comunidad.GetDomicilio()));
            celdas2.Add(pdf_documento.CrearDatosCelda(CabPoblacion, comunidad.GetMunicipio().GetNombre()));
            celdas2.Add(pdf_documento.CrearDatosCelda(CabCP, comunidad.GetCodigoPostal().GetCodigo()));
            celdas2.Add(pdf_documento.CrearDatosCelda(CabProvincia, municipio.GetProvincia().GetNombre()));

            pdf_documento.CrearCeldasSinBorde(Tabala2, celdas2);

            // An empty id_usuario skips the requests and ends in the else branch with code -2; a
            // non-empty value must be numeric, since int.Parse below throws FormatException
            // otherwise.
            if (id_usuario.ToString().Length > 0)
            {
                //parte comun parcela_username
                int TabalaParcela = pdf_documento.CrearTabla(2);
                ArrayList celdasParcela = new ArrayList();
                celdasParcela.Add(pdf_documento.CrearDatosCelda(CabDatosRegante, "",2));
                pdf_documento.UltimasCeldasBordeAbajo(TabalaParcela, celdasParcela);


                UsuarioManager usrM = new UsuarioManager();
                object usr_obj = usrM.LoadUsuarioById(int.Parse(id_usuario));
                // A failed lookup is detected by comparing the runtime type name of the returned
                // object against "QUAVALIO.Error". If that class is renamed or moved to another
                // namespace, this check stops matching and the cast to Usuario below throws.
                if (usr_obj.GetType().ToString() == "QUAVALIO.Error")
                {
                    // The file is still closed and its path returned, holding only the community
                    // header and the user-data title.
                    err.SetCodigo("InformeVale-GenerarPdf-1");
                    pdf_documento.CerrarTabla(Tabala1);
                    pdf_documento.CerrarTabla(Tabala2);
                    pdf_documento.CerrarTabla(TabalaParcela);
                    pdf_documento.CerrarPdf();

                    return temp;
                }
                // String concatenation treats a null part as empty, so a missing second surname
                // leaves a trailing space, e.g. "Ana Gil " rather than "Ana Gil Sanz".
                string nombre = "" + ((Usuario)usr_obj).GetNombre() + ' ' + ((Usuario)usr_obj).GetApellido1() + ' ' + ((Usuario)usr_obj).GetApellido2();

                ArrayList celdasParcela2 = new ArrayList();
                celdasParcela2.Add(pdf_documento.CrearDatosCelda(CabRegante, nombre));
                // This cell prints the fecha argument exactly as passed, not a date read from any
                // request.
                celdasParcela2.Add(pdf_documento.CrearDatosCelda(CabFechaPeticion,fecha));

                pdf_documento.UltimasCeldasBordeAbajo(TabalaParcela, celdasParcela2);

                // The header tables are closed here, before any request table is created, which is
                // why the null-list exit below only closes the document.
                pdf_documento.CerrarTabla(Tabala1);
                pdf_documento.CerrarTabla(Tabala2);
                pdf_documento.CerrarTabla(TabalaParcela);

                //obtengo las peticiones
                PeticionManager petM = new PeticionManager();
                // The nine filters are forwarded unchanged; null counts as failure with code -2,
                // while an empty array gives a document with the header alone and no error code.
                Peticion[] peticiones = petM.GetListaByParameters(tipo_usuario, id_usuario, id_ug, id_linea, id_municipio, id_parcela, id_uso, tipo_fecha, fecha);
                if (peticiones == null)
                {
                    // Code -2 is also what the no-user branch sets, so the code alone does not
                    // distinguish the two cases.
                    err.SetCodigo("InformeVale-GenerarPdf-2");
                    pdf_documento.CerrarPdf();
                    return temp;
                }
                for (int i = 0; i < peticiones.Length; i++)
                {
                    // Each request gets four tables: a one-column title, an eight-column data row,
                    // a seven-column Usos label row and a seven-column uses table whose rows are
                    // appended in the loop below.
                    int Tabla1 = pdf_documento.CrearTabla(1);
                    int Tabla2 = pdf_documento.CrearTabla(8);
                    int Tabla3 = pdf_documento.CrearTabla(7);
                    int Tabla4 = pdf_documento.CrearTabla(7);
                    ArrayList array = new ArrayList();
                    array.Add(pdf_documento.CrearDatosCelda(CabPeticionLinea, ""));
                    pdf_documento.UltimasCeldasBordeAbajo(Tabla1, array);
                    pdf_documento.CerrarTabla(Tabla1);

                    ArrayList array2 = new ArrayList();
                    // An empty label with spaces as value occupies the first column, so the seven
                    // data cells fill columns two to eight of this row.
                    array2.Add(pdf_documento.CrearDatosCelda("", "     "));
                    array2.Add(pdf_documento.CrearDatosCelda(CabFechaInicio, peticiones[i].GetFechaInicioUso()));
                    array2.Add(pdf_documento.CrearDatosCelda(CabHoraInicio, peticiones[i].GetHoraInicioUso()));
                    array2.Add(pdf_documento.CrearDatosCelda(CabFechaFin, peticiones[i].GetFechaFinUso()));
                    array2.Add(pdf_documento.CrearDatosCelda(CabHoraFin, peticiones[i].GetHoraFinUso()));

                    // Nullable arithmetic keeps a missing flow as null in both results instead of
                    // throwing; the flow is multiplied by 24 × 3600 = 86,400, the seconds in a
                    // day, and separately by 1000, so a flow of 0.5 gives 43,200 and 500.
                    double? caudal = peticiones[i].GetCaudal() * 24 ;
                    double? caudal1 = caudal * 3600;
                    double? caudal2 = peticiones[i].GetCaudal() * 1000; ;


                    array2.Add(pdf_documento.CrearDatosCelda(CabCaudal, caudal1));
                    array2.Add(pdf_documento.CrearDatosCelda(CabCaudal2, caudal2));
                    // This is the request's own stored total; the code does not add up the per-use
                    // volumes listed below.
                    array2.Add(pdf_documento.CrearDatosCelda(CabConsumoTotal, peticiones[i].GetConsumoTotal()));
                    pdf_documento.CrearCeldasSinBorde(Tabla2, array2);
                    pdf_documento.CerrarTabla(Tabla2);

                    // One seven-cell row with the Usos label in the second column and padding
                    // elsewhere.
                    ArrayList array3 = new ArrayList();
                    array3.Add(pdf_documento.CrearDatosCelda("", "     "));
                    array3.Add(pdf_documento.CrearDatosCelda(CabUsos, ""));
                    array3.Add(pdf_documento.CrearDatosCelda("", "     "));
                    array3.Add(pdf_documento.CrearDatosCelda("", "     "));
                    array3.Add(pdf_documento.CrearDatosCelda("", "     "));
                    array3.Add(pdf_documento.CrearDatosCelda("", "     "));
                    array3.Add(pdf_documento.CrearDatosCelda("", "     "));
                    pdf_documento.CrearCeldasSinBorde(Tabla3, array3);
                    pdf_documento.CerrarTabla(Tabla3);

                    // Column headings for the uses table; Tabla4 stays open so each use row below
                    // is appended to it, and it is closed only after the loop.
                    ArrayList array4 = new ArrayList();
                    array4.Add(pdf_documento.CrearDatosCelda("", "     "));
                    array4.Add(pdf_documento.CrearDatosCelda(CabParcela, ""));
                    array4.Add(pdf_documento.CrearDatosCelda(CabTipoUso, ""));
                    array4.Add(pdf_documento.CrearDatosCelda(CabCultivo, ""));
                    array4.Add(pdf_documento.CrearDatosCelda(CabConsumoUso, ""));
                    array4.Add(pdf_documento.CrearDatosCelda("", "     "));
                    array4.Add(pdf_documento.CrearDatosCelda("", "     "));
                    pdf_documento.CrearCeldasSinBorde(Tabla4, array4);
                    int? Parcelaid;
                    //coger los usos de la peticion -->
                    int contador = 0;
                    int? id = 0;
                    // Reading id.Value throws InvalidOperationException if the request has no id.
                    id = peticiones[i].GetId();
                    RelPeticionUso[] rpua = petM.GetUsosPorPeticion(id.Value);
                    // One row per request-use link in the order GetUsosPorPeticion returns them; a
                    // request with no uses keeps only the heading row.
                    while (contador < rpua.Length)
                    {
                        Parcelaid = rpua[contador].GetUso().GetParcela();
                        Parcela parcela = new Parcela();
                        // Each row loads its parcel by the use's parcel id just to print its
                        // parcel value.
                        parcela.LoadParcela(Parcelaid);
                        ArrayList array5 = new ArrayList();
                        array5.Add(pdf_documento.CrearDatosCelda("", "     "));
                        array5.Add(pdf_documento.CrearDatosCelda(parcela.GetParcela()));
                        array5.Add(pdf_documento.CrearDatosCelda(rpua[contador].GetUso().GetTipo()));
                        // The crop text is built from the use id, passed as a string, and the use
                        // type; a new UsoCultivoManager is created for every row.
                        array5.Add(pdf_documento.CrearDatosCelda(new UsoCultivoManager().GetStringCultivosUso(rpua[contador].GetUso().GetId().ToString(), rpua[contador].GetUso().GetTipo())));
                        // The volume comes from the request-use link, not from the use itself.
                        array5.Add(pdf_documento.CrearDatosCelda(rpua[contador].GetConsumoTotal()));
                        array5.Add(pdf_documento.CrearDatosCelda("", "     "));
                        array5.Add(pdf_documento.CrearDatosCelda("", "     "));
                        pdf_documento.CrearCeldasSinBorde(Tabla4, array5);
                        contador++;
                    }
                    pdf_documento.CerrarTabla(Tabla4);
                }
                pdf_documento.CerrarPdf();
            }
            else
            {
                    // Without a user no requests are queried: the header tables are closed, the
                    // document holds only the community header, and code -2 is set.
                    pdf_documento.CerrarTabla(Tabala1);
                    pdf_documento.CerrarTabla(Tabala2);
                    pdf_documento.CerrarPdf();
                err.SetCodigo("InformeVale-GenerarPdf-2");
            }

            return temp;
            
        }

        /// <summary>
        /// Same header and user block as GenerarPdf, but the fecha cell is labelled as the date
        /// water is requested and the requests form one ten-column listing with a final volume
        /// total. Rows come from GetListaByParameters2 as Hashtables read by the key names used
        /// below; a missing key returns null from the indexer and the following ToString throws
        /// NullReferenceException.
        /// </summary>
        public string GenerarPdfFechaPeticion(string tipo_usuario, string id_usuario, string id_ug, string id_linea, string id_municipio, string id_parcela, string id_uso, string tipo_fecha, string fecha)
        {
            // cul is used only for weekday names; DateTime.Parse, ToShortDateString and
            // ToShortTimeString below use the thread's current culture.
            CultureInfo cul = new CultureInfo("es-ES", true);
            double caudal_linea = 0.0;
            double caudal_unidad = 0.0;
            // This is nullable so that adding a null request volume makes the whole total null
            // instead of throwing.
            double? consumo_total = 0.0;
            Random r = new Random(Guid.NewGuid().GetHashCode());
            int i_random = r.Next();
            string temp = Utilidades.GetPathTmp() + "TmpInformeVale" + i_random + ".pdf";
            pdf_documento.CrearPdf(temp);
            pdf_documento.AbrirPdf();

            int Tabala1 = pdf_documento.CrearTabla(1);
             
            ArrayList celdas = new ArrayList();
            Comunidad comunidad = new Comunidad();
            comunidad.LoadComunidad();
            celdas.Add(pdf_documento.CrearDatosCelda(CabVale, "", 2));
            pdf_documento.UltimasCeldasBordeAbajo(Tabala1, celdas);

            Municipio municipio = new Municipio();
            municipio.LoadMunicipio(comunidad.GetMunicipio().GetNombre());

            int Tabala2 = pdf_documento.CrearTabla(6);
            ArrayList celdas2 = new ArrayList();
            celdas2.Add(pdf_documento.CrearDatosCelda(CabComunidad, comunidad.GetNombre().ToUpper()));
            celdas2.Add(pdf_documento.CrearDatosCelda(CabNif, comunidad.GetNif().ToUpper()));
            celdas2.Add(pdf_documento.CrearDatosCelda(CabDireccion, comunidad.GetDomicilio()));
            celdas2.Add(pdf_documento.CrearDatosCelda(CabPoblacion, comunidad.GetMunicipio().GetNombre()));
            celdas2.Add(pdf_documento.CrearDatosCelda(CabCP, comunidad.GetCodigoPostal().GetCodigo()));
            celdas2.Add(pdf_documento.CrearDatosCelda(CabProvincia, municipio.GetProvincia().GetNombre()));

            pdf_documento.CrearCeldasSinBorde(Tabala2, celdas2);

            if (id_usuario.ToString().Length > 0)
            {
                //parte comun parcela_username
                int TabalaParcela = pdf_documento.CrearTabla(2);
                ArrayList celdasParcela = new ArrayList();
                celdasParcela.Add(pdf_documento.CrearDatosCelda(CabDatosRegante, "",2));
                pdf_documento.UltimasCeldasBordeAbajo(TabalaParcela, celdasParcela);


                UsuarioManager usrM = new UsuarioManager();
                object usr_obj = usrM.LoadUsuarioById(int.Parse(id_usuario));
                // Same error-object check as in GenerarPdf; on a match only the header and
                // user-data title are written, and code -1 is set.
                if (usr_obj.GetType().ToString() == "QUAVALIO.Error")
                {
                    err.SetCodigo("InformeVale-GenerarPdf-1");
                    pdf_documento.CerrarTabla(Tabala1);
                    pdf_documento.CerrarTabla(Tabala2);
                    pdf_documento.CerrarTabla(TabalaParcela);
                    pdf_documento.CerrarPdf();

                    return temp;
                }
                string nombre = "" + ((Usuario)usr_obj).GetNombre() + ' ' + ((Usuario)usr_obj).GetApellido1() + ' ' + ((Usuario)usr_obj).GetApellido2();

                ArrayList celdasParcela2 = new ArrayList();
                celdasParcela2.Add(pdf_documento.CrearDatosCelda(CabRegante, nombre));
                celdasParcela2.Add(pdf_documento.CrearDatosCelda(CabFechaAguaPedida, fecha));

                pdf_documento.UltimasCeldasBordeAbajo(TabalaParcela, celdasParcela2);

                pdf_documento.CerrarTabla(Tabala1);
                pdf_documento.CerrarTabla(Tabala2);
                pdf_documento.CerrarTabla(TabalaParcela);

                //obtengo las peticiones
                PeticionManager petM = new PeticionManager();
                // The result is typed as object; null is the only failure checked, and any other
                // value is cast to ArrayList below, which throws InvalidCastException if it is not
                // one.
                object peticiones = petM.GetListaByParameters2(tipo_usuario, id_usuario, id_ug, id_linea, id_municipio, id_parcela, id_uso, tipo_fecha, fecha);
                if (peticiones == null)
                {
                    err.SetCodigo("InformeVale-GenerarPdf-2");
                    pdf_documento.CerrarPdf();
                    return temp;
                }

                // Ten headings matching the ten cells each data row and the totals row add, so a
                // new column means changing the CrearTabla counts and all three cell lists
                // together.
                int Tabla1 = pdf_documento.CrearTabla(10);
                ArrayList array = new ArrayList();
                array.Add(pdf_documento.CrearDatosCelda(CabLinea, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabPuntoHidrante, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabDia, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabFechaInicio, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabDia, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabFechaFin, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabCaudal, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabCaudal2, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabHoras, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabCaudalMax, ""));
                pdf_documento.UltimasCeldasBordeAbajo(Tabla1, array);
                pdf_documento.CerrarTabla(Tabla1);

                // The enumerator moves once per index, so i only counts iterations; the two stay
                // in step because the list is not changed inside the loop.
                IEnumerator enm = ((ArrayList)peticiones).GetEnumerator();
                for (int i=0; i<((ArrayList)peticiones).Count; i++)
                {
                    enm.MoveNext();
                    Hashtable peticion = (Hashtable)enm.Current;

                    int Tabla2 = pdf_documento.CrearTabla(10);

                    UnidadGestion ug_aux = new UnidadGestion();
                    // The management unit is loaded per row only for its service hours and maximum
                    // flow, the last two cells.
                    ug_aux.LoadUnidadGestion(int.Parse(peticion["id_unidad_gestion"].ToString()));

                    ArrayList array2 = new ArrayList();
                    // Without a line filter each row shows its own line from the nombre key; with
                    // one, the filtered line is loaded again on every row and the same name
                    // repeated.
                    if (id_linea.ToString().Length == 0)
                    {
                        array2.Add(pdf_documento.CrearDatosCelda(peticion["nombre"].ToString()));
                    }
                    else
                    {
                        LineaHidraulica linea_aux = new LineaHidraulica();
                        linea_aux.LoadLineaHidraulica(int.Parse(id_linea));
                        array2.Add(pdf_documento.CrearDatosCelda(linea_aux.GetNombre()));
                    }
                    
                    array2.Add(pdf_documento.CrearDatosCelda(peticion["punto_hidrante_nombre"].ToString()));
                    // The es-ES weekday name cut to three letters, e.g. a Monday start prints
                    // "lun" and a Wednesday "mié".
                    array2.Add(pdf_documento.CrearDatosCelda(cul.DateTimeFormat.GetDayName(DateTime.Parse(peticion["fecha_inicio_uso"].ToString()).DayOfWeek).Substring(0, 3)));
                    // Date and time come from separate fields: the date part of fecha_inicio_uso
                    // and the time of hora_inicio_uso, joined by a space.
                    array2.Add(pdf_documento.CrearDatosCelda(DateTime.Parse(peticion["fecha_inicio_uso"].ToString()).Date.ToShortDateString() + ' ' + DateTime.Parse(peticion["hora_inicio_uso"].ToString()).ToShortTimeString()));
                    array2.Add(pdf_documento.CrearDatosCelda(cul.DateTimeFormat.GetDayName(DateTime.Parse(peticion["fecha_fin_uso"].ToString()).DayOfWeek).Substring(0, 3)));
                    array2.Add(pdf_documento.CrearDatosCelda(DateTime.Parse(peticion["fecha_fin_uso"].ToString()).ToShortDateString() + ' ' + DateTime.Parse(peticion["hora_fin_uso"].ToString()).ToShortTimeString()));
                    // Same scaling as GenerarPdf, but on plain doubles parsed from the row text,
                    // so an empty caudal text throws FormatException; a flow of 0.5 still gives
                    // 43,200 and 500.
                    caudal_linea = double.Parse(peticion["caudal"].ToString())*24*3600;
                    caudal_unidad = double.Parse(peticion["caudal"].ToString()) * 1000;
                    array2.Add(pdf_documento.CrearDatosCelda(caudal_linea));
                    array2.Add(pdf_documento.CrearDatosCelda(caudal_unidad));
                    array2.Add(pdf_documento.CrearDatosCelda(ug_aux.GetHorasServicio()));
                    array2.Add(pdf_documento.CrearDatosCelda(ug_aux.GetCaudalMax()));

                    // The running total adds each row's request volume.
                    Peticion pet_aux = new Peticion();
                    // The total volume is read from the Peticion reloaded by the row's id, not
                    // from the row Hashtable.
                    pet_aux.LoadPeticion(int.Parse(peticion["id"].ToString()));
                    consumo_total = consumo_total + pet_aux.GetConsumoTotal();

                    pdf_documento.CrearCeldasSinBorde(Tabla2, array2);
                    pdf_documento.CerrarTabla(Tabla2);
                }

                // Totals row: eight empty cells push the fixed label and the sum into the last two
                // of the ten columns; rows of 120 and 80 give 200, and an empty list prints 0.
                int Tabla3 = pdf_documento.CrearTabla(10);
                ArrayList array3 = new ArrayList();
                for (int i = 0; i < 8; i++)
                {
                    array3.Add(pdf_documento.CrearDatosCelda("", ""));
                }
                array3.Add(pdf_documento.CrearDatosCelda("Consumo Total (m3)"));
                array3.Add(pdf_documento.CrearDatosCelda(consumo_total));
                pdf_documento.CrearCeldasSinBorde(Tabla3, array3);
                pdf_documento.CerrarTabla(Tabla3); 
                        
                                    
                pdf_documento.CerrarPdf();
            }
            else
            {
                pdf_documento.CerrarTabla(Tabala1);
                pdf_documento.CerrarTabla(Tabala2);
                pdf_documento.CerrarPdf();
                err.SetCodigo("InformeVale-GenerarPdf-2");
            }

            return temp;
        }

        /// <summary>
        /// Landscape listing with one row per request. With a user id, every row repeats that
        /// user's name. Without one, each row shows the first user linked to its request, or a
        /// blank cell if there is none. This method reads no community data, and a failed user
        /// lookup sets error code InformeVale-GenerarPdf-1.
        /// </summary>
        public string GenerarPdfHorizontal(string tipo_usuario, string id_usuario, string id_ug, string id_linea, string id_municipio, string id_parcela, string id_uso, string tipo_fecha, string fecha)
        {
            CultureInfo cul = new CultureInfo("es-ES", true);
            double caudal_linea = 0.0;
            double caudal_unidad = 0.0;
            Random r = new Random(Guid.NewGuid().GetHashCode());
            int i_random = r.Next();
            string temp = Utilidades.GetPathTmp() + "TmpInformeVale" + i_random + ".pdf";
            // Landscape page; after this the open, table and close sequence matches the other
            // reports.
            pdf_documento.CrearPdfHorizontal(temp);
            pdf_documento.AbrirPdf();

            int Tabala1 = pdf_documento.CrearTabla(1);
            ArrayList celdas2 = new ArrayList();
            celdas2.Add(pdf_documento.CrearDatosCelda(CabListado, "",2));
            pdf_documento.UltimasCeldasBordeAbajo(Tabala1, celdas2);

            if (id_usuario.ToString().Length > 0)
            {
                UsuarioManager usrM = new UsuarioManager();
                object usr_obj = usrM.LoadUsuarioById(int.Parse(id_usuario));
                // If LoadUsuarioById returns its error object, the error code is set and the
                // document is closed with only the title.
                if (usr_obj.GetType().ToString() == "QUAVALIO.Error")
                {
                    err.SetCodigo("InformeVale-GenerarPdf-1");
                    pdf_documento.CerrarTabla(Tabala1);
                    pdf_documento.CerrarPdf();
                    return temp;
                }
                // Built once and printed as the first cell of every row in this branch.
                string nombre = "" + ((Usuario)usr_obj).GetNombre() + ' ' + ((Usuario)usr_obj).GetApellido1() + ' ' + ((Usuario)usr_obj).GetApellido2();

                // This report has only the title table before the listing, so it is the only table
                // closed before the requests are queried.
                pdf_documento.CerrarTabla(Tabala1);

                //obtengo las peticiones
                PeticionManager petM = new PeticionManager();
                // A null list sets code -2 after the title; an empty array gives the title and the
                // column headings with no error code.
                Peticion[] peticiones = petM.GetListaByParameters(tipo_usuario, id_usuario, id_ug, id_linea, id_municipio, id_parcela, id_uso, tipo_fecha, fecha);
                if (peticiones == null)
                {
                    err.SetCodigo("InformeVale-GenerarPdf-2");
                    pdf_documento.CerrarPdf();
                    return temp;
                }

                // Ten headings; each data row below adds ten cells in the same order, starting
                // with the payer.
                int Tabla1 = pdf_documento.CrearTabla(10);
                ArrayList array = new ArrayList();
                array.Add(pdf_documento.CrearDatosCelda(CabPagadorAgua, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabUG, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabFechaPeticion, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabFechaInicio, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabHoraInicio, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabFechaFin, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabHoraFin, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabCaudal, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabCaudal2, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabConsumoTotal, ""));
                pdf_documento.UltimasCeldasBordeAbajo(Tabla1, array);
                pdf_documento.CerrarTabla(Tabla1);

                for (int i = 0; i < peticiones.Length; i++)
                {
                    int Tabla2 = pdf_documento.CrearTabla(10);
                    ArrayList array2 = new ArrayList();
                    array2.Add(pdf_documento.CrearDatosCelda(nombre));
                    array2.Add(pdf_documento.CrearDatosCelda(peticiones[i].GetUnidadGestion().GetNombre()));
                    array2.Add(pdf_documento.CrearDatosCelda(peticiones[i].GetFechaPeticion()));
                    array2.Add(pdf_documento.CrearDatosCelda(peticiones[i].GetFechaInicioUso()));
                    array2.Add(pdf_documento.CrearDatosCelda(peticiones[i].GetHoraInicioUso()));
                    array2.Add(pdf_documento.CrearDatosCelda(peticiones[i].GetFechaFinUso()));
                    array2.Add(pdf_documento.CrearDatosCelda(peticiones[i].GetHoraFinUso()));
                    // The flow goes through ToString and double.Parse under the current culture
                    // before scaling by 86,400 and by 1000; a null flow becomes an empty string
                    // and double.Parse throws FormatException.
                    caudal_linea = double.Parse(peticiones[i].GetCaudal().ToString()) * 24 * 3600;
                    caudal_unidad = double.Parse(peticiones[i].GetCaudal().ToString()) * 1000;
                    array2.Add(pdf_documento.CrearDatosCelda(caudal_linea));
                    array2.Add(pdf_documento.CrearDatosCelda(caudal_unidad));
                    array2.Add(pdf_documento.CrearDatosCelda(peticiones[i].GetConsumoTotal()));

                    pdf_documento.CrearCeldasSinBorde(Tabla2, array2);
                    pdf_documento.CerrarTabla(Tabla2);
                }

                pdf_documento.CerrarPdf();
            }
            else
            {
                pdf_documento.CerrarTabla(Tabala1);

                //obtengo las peticiones
                PeticionManager petM = new PeticionManager();
                // Same query and null handling as the user branch, with the empty id_usuario
                // passed through unchanged.
                Peticion[] peticiones = petM.GetListaByParameters(tipo_usuario, id_usuario, id_ug, id_linea, id_municipio, id_parcela, id_uso, tipo_fecha, fecha);
                if (peticiones == null)
                {
                    err.SetCodigo("InformeVale-GenerarPdf-2");
                    pdf_documento.CerrarPdf();
                    return temp;
                }

                int Tabla1 = pdf_documento.CrearTabla(10);
                ArrayList array = new ArrayList();
                array.Add(pdf_documento.CrearDatosCelda(CabPagadorAgua, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabUG, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabFechaPeticion, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabFechaInicio, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabHoraInicio, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabFechaFin, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabHoraFin, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabCaudal, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabCaudal2, ""));
                array.Add(pdf_documento.CrearDatosCelda(CabConsumoTotal, ""));
                pdf_documento.UltimasCeldasBordeAbajo(Tabla1, array);
                pdf_documento.CerrarTabla(Tabla1);

                for (int i = 0; i < peticiones.Length; i++)
                {
                    int Tabla2 = pdf_documento.CrearTabla(10);
                    ArrayList array2 = new ArrayList();
                    //obtengo los usuarios de la peticion
                    object usr_obj = petM.GetUsuarioByPeticion(int.Parse(peticiones[i].GetId().ToString()));
                    if (((ArrayList)usr_obj).Count > 0)
                    {
                        IEnumerator enm = ((ArrayList)usr_obj).GetEnumerator();
                        enm.MoveNext();
                        Hashtable usuario_h = (Hashtable)enm.Current;
                        // Reads the usuario key of the first entry only; a missing key makes
                        // ToString throw NullReferenceException.
                        array2.Add(pdf_documento.CrearDatosCelda(usuario_h["usuario"].ToString()));
                    }
                    else
                    {
                        array2.Add(pdf_documento.CrearDatosCelda(""));
                    }
                    // From here on the cells match the user branch, so both branches must change
                    // together to keep the ten columns aligned.
                    array2.Add(pdf_documento.CrearDatosCelda(peticiones[i].GetUnidadGestion().GetNombre()));
                    array2.Add(pdf_documento.CrearDatosCelda(peticiones[i].GetFechaPeticion()));
                    array2.Add(pdf_documento.CrearDatosCelda(peticiones[i].GetFechaInicioUso()));
                    array2.Add(pdf_documento.CrearDatosCelda(peticiones[i].GetHoraInicioUso()));
                    array2.Add(pdf_documento.CrearDatosCelda(peticiones[i].GetFechaFinUso()));
                    array2.Add(pdf_documento.CrearDatosCelda(peticiones[i].GetHoraFinUso()));
                    caudal_linea = double.Parse(peticiones[i].GetCaudal().ToString()) * 24 * 3600;
                    caudal_unidad = double.Parse(peticiones[i].GetCaudal().ToString()) * 1000;
                    array2.Add(pdf_documento.CrearDatosCelda(caudal_linea));
                    array2.Add(pdf_documento.CrearDatosCelda(caudal_unidad));
                    array2.Add(pdf_documento.CrearDatosCelda(peticiones[i].GetConsumoTotal()));

                    pdf_documento.CrearCeldasSinBorde(Tabla2, array2);
                    pdf_documento.CerrarTabla(Tabla2);
                }

                pdf_documento.CerrarPdf();
            }
            return temp;
        }
    }
}
