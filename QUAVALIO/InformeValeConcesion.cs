/*
 * Builds PDF reports of water concessions from a database query. Each public entry point
 * (GenerarPdf for a filtered concession listing, GenerarValesAgrupadosPdf for a range of voucher
 * numbers) follows the same sequence: create a fresh Pdf, name and create the file, run a query
 * that stores its rows in rsQuery, attach the page header, open the document, write one table from
 * rsQuery, close it and return the file name. The constructor loads the Spanish column labels and
 * the community name once, and the table writers read them later. The fields pdf_documento,
 * rsQuery and name_file are shared between the steps, so the query must run before the matching
 * fill method reads rsQuery.
 */
using System;
using System.Collections;
using System.Globalization;

using log4net;

using QUAVALIO;

using iTextSharp.text.pdf;

namespace QUAVALIO
{
    /// <summary>
    /// Holds per-report state in instance fields, so one instance should build one report at a
    /// time; a second call on the same instance replaces pdf_documento, rsQuery and name_file.
    /// </summary>
    public class InformeValeConcesion : CapaNegocioBase
    {
        private static readonly ILog _logger = LogManager.GetLogger("InformeConcesiones");
        
        /// <summary>
        /// Result of the last query: each element is a Hashtable keyed by column name or alias (for
        /// example "apellido1", "linea", "hidrante"), read back by the two fill methods.
        /// </summary>
        ArrayList rsQuery;
        /// <summary>
        /// The Cab* fields hold column and title labels read in the constructor from
        /// InformeVale.xml for language "es"; they are only read afterwards.
        /// </summary>
        private String CabFechaPeticion;
        private String CabFechaInicio;
        private String CabHoraInicio;
        private String CabFechaFin;
        private String CabHoraFin;
        private String CabCaudal;
        private String CabCaudal2;
        private String CabConsumoTotal;
        private String CabFechaAguaPedida;
        private String CabLinea;
        private String CabPuntoHidrante;
        private String CabDia;
        private String CabHoras;
        private String CabCaudalMax;
        private String CabListadoConcesion;
        private String CabPagadorAgua;
        private String CabUG;
        /// <summary>
        /// File name without directory, set by GenerarNombrePdf and returned to the caller.
        /// </summary>
        private string name_file = "";
        private String nombreComunidad = "";

        /// <summary>
        /// Full path of the output file: the temporary directory from Utilidades.GetPathTmp()
        /// followed by name_file.
        /// </summary>
        private string file_pdf;
        private Pdf pdf_documento;
        private IFormatProvider cultura;
       
        public InformeValeConcesion()
        {
            //constructor: recuperamos las cabeceras del xml         
            string FicheroXML = "InformeVale.xml";
            string Idioma = "es";
            // The second argument true lets user overrides of the es-ES settings apply.
            cultura = new CultureInfo("es-ES", true);
            CabFechaPeticion = Utilidades.GetCadenaXml(FicheroXML, Idioma, "CabFechaPeticion");
            CabFechaInicio = Utilidades.GetCadenaXml(FicheroXML, Idioma, "CabFechaInicio");
            CabHoraInicio = Utilidades.GetCadenaXml(FicheroXML, Idioma, "CabHoraInicio");
            CabFechaFin = Utilidades.GetCadenaXml(FicheroXML, Idioma, "CabFechaFin");
            CabHoraFin = Utilidades.GetCadenaXml(FicheroXML, Idioma, "CabHoraFin");
            CabCaudal = Utilidades.GetCadenaXml(FicheroXML, Idioma, "CabCaudal");
            CabCaudal2 = Utilidades.GetCadenaXml(FicheroXML, Idioma, "CabCaudal2");
            CabConsumoTotal = Utilidades.GetCadenaXml(FicheroXML, Idioma, "CabConsumoTotal");
            CabFechaAguaPedida = Utilidades.GetCadenaXml(FicheroXML, Idioma, "CabFechaAguaPedida");
            CabLinea = Utilidades.GetCadenaXml(FicheroXML, Idioma, "CabLinea");
            CabPuntoHidrante = Utilidades.GetCadenaXml(FicheroXML, Idioma, "CabPuntoHidrante");
            CabDia = Utilidades.GetCadenaXml(FicheroXML, Idioma, "CabDia");
            CabHoras = Utilidades.GetCadenaXml(FicheroXML, Idioma, "CabHoras");
            CabCaudalMax = Utilidades.GetCadenaXml(FicheroXML, Idioma, "CabCaudalMax");
            CabListadoConcesion = Utilidades.GetCadenaXml(FicheroXML, Idioma, "CabListadoConcesion");
            CabPagadorAgua = Utilidades.GetCadenaXml(FicheroXML, Idioma, "CabPagadorAgua");
            CabUG = Utilidades.GetCadenaXml(FicheroXML, Idioma, "CabUG");

            //comunidad
            Comunidad comunidad = new Comunidad();
            comunidad.LoadComunidad();

            // The community name is stored with a leading space and passed unchanged as the second
            // argument of every report header.
            this.nombreComunidad = " " + comunidad.GetNombre();

        }

        private void GenerarNombrePdf(String informe)
        {
            // The name is the report prefix followed by the current local time as day, month,
            // four-digit year, an underscore, then 24-hour hours, minutes and seconds, so two
            // reports with the same prefix started within the same second get the same name.
            name_file = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";

            file_pdf = Utilidades.GetPathTmp() + name_file;
            _logger.Info("Ya genero el nombre y antes de generar documento pdf " + file_pdf);
            // Uses pdf_documento, so callers must assign a new Pdf before calling this method, as
            // both public methods do.
            pdf_documento.CrearPdfHorizontal(file_pdf);
            _logger.Info("Documento pdf creado en pdf_documento");
            
        }

        /// <summary>
        /// Builds the SELECT for the concession listing from optional filters and stores the rows
        /// in rsQuery. Each filter becomes a fragment starting with " AND " and stays empty when
        /// its input is an empty string, so a blank filter simply adds no condition; the inputs are
        /// read with .Length, so they must not be null. incListado also controls whether the
        /// hydrant name is selected.
        /// </summary>
        private void RecuperarDatosConcesiones(string tipo_usuario, string id_usuario, string id_ug, string id_linea,
            string id_municipio, string poligono, string
        parcela, string subparcela, string tipo_uso, string tipo_fecha, string fecha, string id_punto_hidrante, string fechaFin,
            string horaInicio, string horaFin, int facturadas, int paginaweb, string incListado)
        {
            _logger.Info("Entro en GetListaByParameters");
            string donde_usuario = "";
            string donde_ug = "";
            string donde_linea = "";
            string donde_fecha = "";
            string donde_municipio = "";
            string donde_poligono = "";
            string donde_parcela = "";
            string donde_subparcela = "";
            string donde_tipo_uso = "";
            string donde_hidrante = "";
            // Newest start date first, then by surname and first name; the fill method writes rows
            // in this order.
            string ord = "concesion.fecha_inicio_uso desc, usuario.apellido1 , usuario.apellido2, usuario.nombre";
            // DISTINCT is needed because the join chain through parcels and hydrants can return
            // the same concession more than once.
            string select = "distinct concesion.id, concesion.caudal_concedido, concesion.hora_inicio_uso, concesion.hora_fin_uso, concesion.fecha ";
            select += ", concesion.fecha_inicio_uso, concesion.fecha_fin_uso, concesion.consumo_concedido, concesion.numero_vale, concesion.observaciones, concesion.servicio_riego";
            select += ",concesion.id_gasto_ha_riego, concesion.id_factura, usuario.apellido1, usuario.apellido2, usuario.nombre, linea_hidraulica.nombre as linea";
            // The hydrant alias is added only for "hidrante", which is the only case in which
            // RellenarPDF reads row["hidrante"]; the "linea" alias is always selected.
            if (incListado.Equals("hidrante"))
            {
                select += ",punto_hidrante.nombre as hidrante";
            }
            // This local culture hides the field of the same name; dates typed as text are parsed
            // in day/month/year order.
            IFormatProvider cultura = new CultureInfo("es-ES", true);
            //Si tienen valo entonces es porque el usuario que ha elegido es un arrendatario en caso contrario seria agua o es un 
            //usuario de gastos
            if (tipo_usuario == "usuario_arrendatario")
            {
                // With an id the query keeps only that tenant's uses; without one it still joins
                // usuario to the tenant of each use, so the report names the tenant.
                if (id_usuario.Length > 0)
                    donde_usuario = " AND uso.id_usuario_arrendatario = " + NumeroSql(id_usuario) + " AND uso.id_usuario_arrendatario = usuario.id";
                else
                    donde_usuario = " AND uso.id_usuario_arrendatario = usuario.id";
            }
            else
            {
                // Same pattern as the tenant case, but joining usuario through the water-user
                // column of uso.
                if (tipo_usuario == "usuario_agua")
                {
                    _logger.Info("usuario agua");
                    if (id_usuario.Length > 0)
                        donde_usuario = " AND uso.id_usuario_agua = " + NumeroSql(id_usuario) + " AND uso.id_usuario_agua = usuario.id";
                    else
                        donde_usuario = " AND uso.id_usuario_agua = usuario.id";
                }
                else
                {
                    // For any other tipo_usuario no condition links usuario to uso.
                    _logger.Info("no tengo where usuario");
                    donde_usuario = "";
                }
            }

            //Ya tenemos el uso y por lo tanto el usuario que hemos elegido
            //El siguiente en importancia seria la ug
            if (id_ug.Length > 0)
            {
                // Ids pass through NumeroSql, which throws unless the text is an integer, so only
                // digits and an optional minus sign reach the query.
                donde_ug += " AND linea_hidraulica.id_unidad_gestion = " + NumeroSql(id_ug);
            }
            //Despues elegimos la linea por la que se puede o no llegar a una parcela
            if (id_linea.Length > 0)
            {
                donde_linea += " AND secundario_linea.id_linea_hidraulica = " + NumeroSql(id_linea);
            }
            //El municipio suele ser siempre obligatorio
            if (id_municipio.Length > 0)
            {
                donde_municipio = " AND parcela.id_municipio = " + NumeroSql(id_municipio);
            }
            //Aunque no se si sera obligatorio, el poligono parcela y subparcela tambien el tipo Uso no deberia ser obligatorio
            if (tipo_uso.Length > 0)
            {
                // Text filters are quoted and have single quotes doubled by TextoSql.
                donde_tipo_uso = " AND uso.tipo = '" + TextoSql(tipo_uso) + "'";
            }

            if (poligono.Length > 0)
            {
                // Polygon codes are left-padded with zeros to three characters, for example "7"
                // becomes "007"; a value longer than three characters gives a negative count and
                // the string constructor throws.
                donde_poligono = " AND parcela.poligono = '" + new string('0', 3 - poligono.Length) + TextoSql(poligono) + "'";
            }

            if (parcela.Length > 0)
            {
                // Parcel numbers are padded to five characters, so "345" becomes "00345"; more
                // than five characters throws as above.
                donde_parcela = " AND parcela.parcela = '" + new string('0', 5 - parcela.Length) + TextoSql(parcela) + "'";

            }

            if (subparcela.Length > 0)
            {
                // Subparcels are padded to four characters, so "12" becomes "0012".
                donde_subparcela = " AND parcela.subparcela = '" + new string('0', 4 - subparcela.Length) + TextoSql(subparcela) + "'";
            }
            // By default the date filters compare against the use period; tipo_fecha
            // "fecha_peticion" makes both ends compare against the request date concesion.fecha
            // instead.
            string donde_fecha1_c = "fecha_inicio_uso";
            string donde_fecha2_c = "fecha_fin_uso";
            if (tipo_fecha.Length > 0)
            {
                if (tipo_fecha.Equals("fecha_peticion"))
                {
                    donde_fecha1_c = "fecha";
                    donde_fecha2_c = "fecha";
                }
            }
            //Si vienen las dos, sera la consulta de fecha mayor que una y menor que dos, 
            //En caso contrario, lo dejamos igual y que siga funcioanndo la consulta
            if (fecha.ToString().Length > 0 && fechaFin.ToString().Length>0)
            {
                // NoCurrentDateDefault makes text that holds only a time take the date 1/1/0001
                // instead of today; a text that is not a valid es-ES date throws FormatException.
                DateTime fecha_inicio = DateTime.Parse(fecha, cultura, DateTimeStyles.NoCurrentDateDefault);
                DateTime fecha_fin = DateTime.Parse(fechaFin, cultura, DateTimeStyles.NoCurrentDateDefault);

                if (horaInicio.Length > 0 && horaFin.Length > 0)
                {
                    // Only the time part of these two values is used later.
                    DateTime hora_I = DateTime.Parse(horaInicio, cultura, DateTimeStyles.NoCurrentDateDefault);
                    DateTime hora_F = DateTime.Parse(horaFin, cultura, DateTimeStyles.NoCurrentDateDefault);
                    // With hours given, the period always uses the use-start and use-end columns
                    // plus their hours, regardless of tipo_fecha. SQL OVERLAPS is true when each
                    // period starts before the other ends.
                    donde_fecha += " AND (fecha_inicio_uso + hora_inicio_uso,fecha_fin_uso + hora_fin_uso) OVERLAPS";
                    // ToShortDateString and ToShortTimeString format with the current thread
                    // culture, and the '::timestamp' casts have the database read that text.
                    donde_fecha += " ('" + fecha_inicio.ToShortDateString() + " " + hora_I.ToShortTimeString()+ "'::timestamp,'" + fecha_fin.ToShortDateString() + " " + hora_F.ToShortTimeString()+ "'::timestamp)";

                }
                else
                {
                    // Without hours the chosen columns (use period or request date) are compared
                    // as whole dates.
                    donde_fecha += " AND (" + donde_fecha1_c + "," + donde_fecha2_c+") OVERLAPS";
                    donde_fecha += " ('" + fecha_inicio.ToShortDateString() + "'::date,'" + fecha_fin.ToShortDateString() + "'::date)";

                }
            }
            else
            {
                if (fecha.ToString().Length > 0)
                {
                    DateTime fecha_inicio = DateTime.Parse(fecha, cultura, DateTimeStyles.NoCurrentDateDefault);
                    // Only a start date gives a lower bound on the first column, written through
                    // Utilidades.DateTimeToDB.
                    donde_fecha += " AND " + donde_fecha1_c + " >= " + Utilidades.DateTimeToDB(fecha_inicio);
                }

                if (fechaFin.ToString().Length > 0)
                {
                    // Only an end date gives an upper bound on the second column.
                    DateTime fecha_fin = DateTime.Parse(fechaFin, cultura, DateTimeStyles.NoCurrentDateDefault);
                    if (fechaFin.Length > 0)
                    {
                        donde_fecha += " AND " + donde_fecha2_c + " <= " + Utilidades.DateTimeToDB(fecha_fin);
                    }
                }
            }
            if (id_punto_hidrante.Length > 0)
            {
                // Applies to the hydrant reached through rel_hidrante_parcela in the join chain.
                donde_hidrante += " AND punto_hidrante.id = " + NumeroSql(id_punto_hidrante);
            }

            //Facturadas
            string donde_facturadas = "";
            // facturadas is three-way: 1 keeps concessions with an invoice id above zero, 0 keeps
            // those with no invoice, and any other value such as 2 adds no filter.
            if (facturadas == 1)
            {
                donde_facturadas = " AND concesion.id_factura > 0";
            }

            if (facturadas == 0)
            {
                donde_facturadas = " AND concesion.id_factura is null";
            }

            //paginaweb
            string donde_paginaweb = "";
            // paginaweb works the same way on voucher numbers that start with 'I': 1 keeps them, 0
            // excludes them, other values add no filter. Under SQL NULL rules a null numero_vale
            // matches neither 1 nor 0.
            if (paginaweb == 1)
            {
                donde_paginaweb = " AND numero_vale like 'I%'";
            }

            if (paginaweb == 0)
            {
                donde_paginaweb = " AND  not(numero_vale like 'I%')";
            }
            //fin where
            string from_c = "concesion, rel_concesion_uso, uso, usuario, parcela, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica";
            
            // Fixed join chain: concession to its uses, use to parcel, use to hydrant-parcel link,
            // to hydrant, to secondary intake, to secondary line, to hydraulic line. A concession
            // with no complete path along it does not appear.
            string donde_c = "concesion.id = rel_concesion_uso.id_concesion";
            donde_c += " AND rel_concesion_uso.id_uso = uso.id";
            donde_c += " AND uso.id_parcela = parcela.id";
            donde_c += " AND uso.id_punto_hidrante=rel_hidrante_parcela.idhidranteparcela";
            donde_c += " AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
            donde_c += " AND punto_hidrante.id_secundario_toma= secundario_toma.id_secundario_linea";
            donde_c += " AND secundario_toma.id_secundario_linea =secundario_linea.id";
            donde_c += " AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id";

            // The fixed joins come first, and every optional fragment starts with " AND ", so the
            // fragments can be joined in any order.
            string donde = donde_c + donde_usuario + donde_ug + donde_linea + donde_fecha + donde_hidrante +
                donde_facturadas + donde_paginaweb + donde_municipio + donde_poligono + donde_parcela
                + donde_subparcela + donde_tipo_uso;

            string from = from_c;
            database.SetFrom(from,"","");
            // donde always contains the join conditions, so this check is always true.
            if (donde.Length > 0)
            {
                database.SetWhere(donde);
            }
            database.SetSelect(select);
            database.SetOrderBy(ord);
            
            // Replaces any previous result; RellenarPDF reads it next.
            rsQuery = database.EjecutaSelect();
        }

        /// <summary>
        /// Writes the concession table from rsQuery: a header row, one row per concession and a
        /// total row. Column count and widths depend on incListado.
        /// </summary>
        private void RellenarPDF(string incListado)
        {
            int tabla;
            float[] ancho_columna;
            //Creamos la tabla del informe
            if (incListado.Equals("ninguno"))
            {
                // "ninguno" gives eight columns with no hydrant or line column; any other value
                // gives nine, the second one for the hydrant or the line.
                tabla = pdf_documento.CrearTabla(8);
                ancho_columna = new float[] { 37.0F, 10.0F, 10.0F, 8.0F, 10.0F, 8.0F, 9.0F, 9.0F };
            }
            else
            {
                tabla = pdf_documento.CrearTabla(9);
                ancho_columna = new float[] { 22.0F, 15.0F, 10.0F, 10.0F, 8.0F, 10.0F, 8.0F, 9.0F, 9.0F };
            }



            pdf_documento.setAnchoDeColumnasTabla(tabla, ancho_columna);

            ArrayList rowElement = new ArrayList();
            //Creamos la cabecera de la tabla
            rowElement.Add(pdf_documento.CrearDatosCelda(CabPagadorAgua, ""));
            if (incListado.Equals("hidrante"))
            {
                rowElement.Add(pdf_documento.CrearDatosCelda(CabPuntoHidrante, ""));
            }
            else
            {
                if (incListado.Equals("linea"))
                {
                    rowElement.Add(pdf_documento.CrearDatosCelda(CabLinea, ""));
                }
            }
            rowElement.Add(pdf_documento.CrearDatosCelda(CabFechaPeticion, ""));
            rowElement.Add(pdf_documento.CrearDatosCelda(CabFechaInicio, ""));
            rowElement.Add(pdf_documento.CrearDatosCelda(CabHoraInicio, ""));
            rowElement.Add(pdf_documento.CrearDatosCelda(CabFechaFin, ""));
            rowElement.Add(pdf_documento.CrearDatosCelda(CabHoraFin, ""));
            rowElement.Add(pdf_documento.CrearDatosCelda("num Vale", ""));
            rowElement.Add(pdf_documento.CrearDatosCelda(CabConsumoTotal, ""));

            // The header, data and total rows go through three different Pdf methods, so a new
            // column must be added in all three places.
            pdf_documento.UltimasCeldasBordeAbajo(tabla, rowElement);

            Hashtable row;
            // A long is used so the sum of many integer consumptions does not overflow an int.
            long consumo_total = 0;
            //Ya tenemos la cabecera de la tabla creada, ahora recuperamos los datos haciendo el select
            for (int i = 0; i < rsQuery.Count; i++)
            {
                row = (Hashtable)rsQuery[i];

                // Displayed name is "apellido1 apellido2 nombre" separated by single spaces.
                String valor1 = row["apellido1"].ToString() + " " + row["apellido2"].ToString() + " " + row["nombre"].ToString();
                IFormatProvider cultura = new CultureInfo("es-ES", true);
                // Database values are read back through their text form with es-ES rules; the two
                // hour columns are parsed only to print their time part.
                DateTime fecha_peticion = DateTime.Parse(row["fecha"].ToString(), cultura);
                DateTime fecha_inicio = DateTime.Parse(row["fecha_inicio_uso"].ToString(), cultura);
                DateTime hora_inicio = DateTime.Parse(row["hora_inicio_uso"].ToString(), cultura);
                DateTime fecha_fin = DateTime.Parse(row["fecha_fin_uso"].ToString(), cultura);
                DateTime hora_fin = DateTime.Parse(row["hora_fin_uso"].ToString(), cultura);
                // consumo_concedido must be whole-number text; a value with a decimal part throws
                // FormatException.
                long consumo = long.Parse(row["consumo_concedido"].ToString());
                consumo_total += consumo;
                String n_vale = row["numero_vale"].ToString();

                rowElement = new ArrayList();
                rowElement.Add(pdf_documento.CrearDatosCelda(valor1));
                if (incListado.Equals("hidrante"))
                {
                    rowElement.Add(pdf_documento.CrearDatosCelda(row["hidrante"].ToString()));
                }
                else
                {
                    if (incListado.Equals("linea"))
                    {
                        rowElement.Add(pdf_documento.CrearDatosCelda(row["linea"].ToString()));
                    }
                }
                rowElement.Add(pdf_documento.CrearDatosCelda(fecha_peticion.ToShortDateString()));
                rowElement.Add(pdf_documento.CrearDatosCelda(fecha_inicio.ToShortDateString()));
                rowElement.Add(pdf_documento.CrearDatosCelda(hora_inicio.ToShortTimeString()));
                rowElement.Add(pdf_documento.CrearDatosCelda(fecha_fin.ToShortDateString()));
                rowElement.Add(pdf_documento.CrearDatosCelda(hora_fin.ToShortTimeString()));
                rowElement.Add(pdf_documento.CrearDatosCelda(n_vale));
                // "#,0" with es-ES uses '.' as the group separator, so 12345 prints as "12.345".
                rowElement.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0", cultura)));
                pdf_documento.CrearCeldasSinBorde(tabla, rowElement);
            }
            //Añadimos la última fila del total U.V
            rowElement = new ArrayList();

            // The total row must have as many cells as the table: "Total..." plus one blank for
            // the optional column, six blanks, then the sum, giving 8 or 9 cells.
            rowElement.Add(pdf_documento.CrearDatosCelda("Total...", ""));
            if (!incListado.Equals("ninguno"))
            {
                rowElement.Add(pdf_documento.CrearDatosCelda(""));
            }
            rowElement.Add(pdf_documento.CrearDatosCelda(""));
            rowElement.Add(pdf_documento.CrearDatosCelda(""));
            rowElement.Add(pdf_documento.CrearDatosCelda(""));
            rowElement.Add(pdf_documento.CrearDatosCelda(""));
            rowElement.Add(pdf_documento.CrearDatosCelda(""));
            rowElement.Add(pdf_documento.CrearDatosCelda(""));
            rowElement.Add(pdf_documento.CrearDatosCelda(consumo_total.ToString("#,0", cultura), ""));

            pdf_documento.PrimerasCeldasBordeArriba(tabla, rowElement);

            // Closes the table built above; the second argument is passed unchanged.
            pdf_documento.CerrarTabla(tabla,1);
        }

        /// <summary>
        /// Entry point for the filtered concession listing. The steps must run in this order: the
        /// Pdf is created and named first because GenerarNombrePdf uses it, the query fills rsQuery
        /// before RellenarPDF reads it, and the header is attached before the document is opened.
        /// It returns only the file name; the file itself is in the temporary directory.
        /// </summary>
        public string GenerarPdf(string tipo_usuario, string id_usuario, string id_ug, string id_linea, string id_municipio, string poligono, string parcela, string subparcela, string tipo_uso,
            string tipo_fecha, string fecha, string id_punto_hidrante, string fechaFin, string horaInicio, string horaFin, int facturadas, int paginaweb, string incListado)
        {
            IFormatProvider cultura = new CultureInfo("es-ES", true);
            pdf_documento = new Pdf();
            GenerarNombrePdf("InformeConcesiones");
            //Recuperamos los datos necesarios de bd
            RecuperarDatosConcesiones(tipo_usuario, id_usuario, id_ug, id_linea, id_municipio, poligono, parcela, subparcela, tipo_uso,
                tipo_fecha, fecha, id_punto_hidrante, fechaFin, horaInicio, horaFin, facturadas, paginaweb, incListado);
            //Pie de página
            CabeceraInforme cabecera = new CabeceraInforme();
            // The report title is the CabListadoConcesion label and the subtitle is the community
            // name stored by the constructor.
            cabecera.GenerateCabecera(CabListadoConcesion, this.nombreComunidad, cultura);
            cabecera.setCabeceraTabla();
            pdf_documento.SetHeaderFooter(cabecera);
            //Creamos el documento para el informe
            _logger.Debug("Abrir pdf");
            pdf_documento.AbrirPdf();

            // The same incListado must be used as in the query, or RellenarPDF reads a "hidrante"
            // column that was never selected.
            RellenarPDF(incListado);

            pdf_documento.CerrarPdf();

            return this.name_file;
        }

        /// <summary>
        /// Entry point for the voucher-range report; it follows the same sequence as GenerarPdf
        /// with its own query and table. The title is the literal "InformeValesAgrupados", not an
        /// XML label.
        /// </summary>
        public string GenerarValesAgrupadosPdf(string valeuno, string valedos, string tipousuario)
        {
            IFormatProvider cultura = new CultureInfo("es-ES", true);
            pdf_documento = new Pdf();
            GenerarNombrePdf("InformeValesAgrupados");
            //Recuperamos los datos necesarios de bd
            RecuperarDatosValesAgrupados(valeuno, valedos, tipousuario);
            //Pie de página
            CabeceraInforme cabecera = new CabeceraInforme();
            cabecera.GenerateCabecera("InformeValesAgrupados", this.nombreComunidad, cultura);
            cabecera.setCabeceraTabla();
            pdf_documento.SetHeaderFooter(cabecera);
            //Creamos el documento para el informe
            _logger.Debug("Abrir pdf");
            pdf_documento.AbrirPdf();

            RellenarValesAgrupadosPDF();

            pdf_documento.CerrarPdf();

            return this.name_file;
        }
        //consideramos que se tratan de usuarios de agua o de arrendatario
        private void RecuperarDatosValesAgrupados(string valeuno, string valedos, string tipo_usuario)
        {

            string donde_usuario = "";
            string from_c = "usuario,uso,rel_concesion_uso,concesion";
            // Rows with an empty or null voucher number are excluded. The string ends with " AND "
            // so the range condition can be appended directly.
            string donde_c = "concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND concesion.numero_vale <> '' AND not concesion.numero_vale is null AND ";
            // Highest voucher number first; RellenarValesAgrupadosPDF keeps this order.
            string ord = "concesion.numero_vale desc, concesion.fecha_inicio_uso desc, usuario.apellido1 , usuario.apellido2, usuario.nombre";
            string select = "distinct concesion.id, concesion.caudal_concedido, concesion.hora_inicio_uso, concesion.hora_fin_uso, concesion.fecha ";
            select += ", concesion.fecha_inicio_uso, concesion.fecha_fin_uso, concesion.consumo_concedido, concesion.numero_vale, concesion.observaciones, concesion.servicio_riego";
            select += ",concesion.id_gasto_ha_riego, concesion.id_factura, usuario.apellido1, usuario.apellido2, usuario.nombre";
            IFormatProvider cultura = new CultureInfo("es-ES", true);
            
            //Si tienen valo entonces es porque el usuario que ha elegido es un arrendatario en caso contrario seria agua o es un 
            //usuario de gastos
            if (tipo_usuario == "usuario_arrendatario")
            {
                donde_usuario = " AND uso.id_usuario_arrendatario = usuario.id";
                
            }
            else
            {
                if (tipo_usuario == "usuario_agua")
                {
                    _logger.Info("usuario agua");
                    donde_usuario = " AND uso.id_usuario_agua = usuario.id";
                }
                else
                {
                    // Any value other than the tenant and water types joins usuario through the
                    // expenses user column.
                    donde_usuario = " AND uso.id_usuario_gastos = usuario.id";
                }
            }

            // The range compares text, not numbers, so the range "I1" to "I2" also includes "I10"
            // and "I199".
            donde_c = donde_c + " concesion.numero_vale >='" + TextoSql(valeuno) + "' AND concesion.numero_vale <='" + TextoSql(valedos) + "'" + donde_usuario;

            string from = from_c;
            database.SetFrom(from, "", "");
            // donde_c is never empty here, so the WHERE clause is always set.
            if (donde_c.Length > 0)
            {
                database.SetWhere(donde_c);
            }
            database.SetSelect(select);
            database.SetOrderBy(ord);

            rsQuery = database.EjecutaSelect();
        }

        /// <summary>
        /// Writes the voucher table: four columns (voucher, payer, start date, consumption) whose
        /// widths add up to 100, one row per concession, then a total row.
        /// </summary>
        private void RellenarValesAgrupadosPDF()
        {
           
            int tabla = pdf_documento.CrearTabla(4);
            float[] ancho_columna = new float[] { 15.0F,55.0F, 15.0F, 15.0F};

            pdf_documento.setAnchoDeColumnasTabla(tabla, ancho_columna);

            ArrayList rowElement = new ArrayList();
            //Creamos la cabecera de la tabla
            rowElement.Add(pdf_documento.CrearDatosCelda("Num Vale", ""));
            rowElement.Add(pdf_documento.CrearDatosCelda(CabPagadorAgua, ""));
            rowElement.Add(pdf_documento.CrearDatosCelda(CabFechaInicio, ""));
            rowElement.Add(pdf_documento.CrearDatosCelda(CabConsumoTotal, ""));

            pdf_documento.UltimasCeldasBordeAbajo(tabla, rowElement);

            Hashtable row;
            long consumo_total = 0;
            //Ya tenemos la cabecera de la tabla creada, ahora recuperamos los datos haciendo el select
            for (int i = 0; i < rsQuery.Count; i++)
            {
                row = (Hashtable)rsQuery[i];
               
                String valor1 = row["apellido1"].ToString() + " " + row["apellido2"].ToString() + " " + row["nombre"].ToString();
                IFormatProvider cultura = new CultureInfo("es-ES", true);
                
                // Only the start date is shown for each voucher.
                DateTime fecha_inicio = DateTime.Parse(row["fecha_inicio_uso"].ToString(), cultura);
                
                long consumo = long.Parse(row["consumo_concedido"].ToString());
                consumo_total += consumo;
                String n_vale = row["numero_vale"].ToString();

                rowElement = new ArrayList();
                rowElement.Add(pdf_documento.CrearDatosCelda(n_vale));
                rowElement.Add(pdf_documento.CrearDatosCelda(valor1));
                rowElement.Add(pdf_documento.CrearDatosCelda(fecha_inicio.ToShortDateString()));
                // Same es-ES grouping as the listing, so 1500 prints as "1.500".
                rowElement.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0", cultura)));
                pdf_documento.CrearCeldasSinBorde(tabla, rowElement);
            }
            //Añadimos la última fila del total U.V
            rowElement = new ArrayList();

            // Four cells to match the four columns: the label, two blanks and the summed
            // consumption.
            rowElement.Add(pdf_documento.CrearDatosCelda("Total...", ""));
            rowElement.Add(pdf_documento.CrearDatosCelda(""));
            rowElement.Add(pdf_documento.CrearDatosCelda(""));
            rowElement.Add(pdf_documento.CrearDatosCelda(consumo_total.ToString("#,0",cultura),""));
            
            pdf_documento.PrimerasCeldasBordeArriba(tabla, rowElement);

            pdf_documento.CerrarTabla(tabla, 1);
        }

        //Escapa las comillas de un valor de texto para la consulta
        private static string TextoSql(string valor)
        {
            // A null value is returned as null; when it is concatenated into the query it adds
            // nothing between the quotes.
            if (valor == null)
                return valor;
            // Doubling each quote keeps it inside the SQL string literal, for example "O'Neil"
            // becomes "O''Neil".
            return valor.Replace("'", "''");
        }

        //Comprueba que el identificador es un número entero antes de ponerlo en la consulta
        private static string NumeroSql(string valor)
        {
            // Surrounding spaces are trimmed, and NumberStyles.Integer also allows a leading sign,
            // so " +42 " gives "42". Text such as "4a" throws FormatException, a value outside the
            // long range throws OverflowException, and null throws when Trim is called.
            long numero = long.Parse(valor.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
            // Rewriting the value in the invariant culture leaves only digits and an optional
            // minus sign in the query text.
            return numero.ToString(CultureInfo.InvariantCulture);
        }
    }
}
