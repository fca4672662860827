using System;
using System.Collections;
using System.Collections.Generic;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace QUAVALIO
{
    /// <summary>
    /// Derives from CapaNegocioBase. The database member that runs every query in this class is not
    /// declared here, so its connection and its way of returning rows come from that base.
    /// </summary>
    public class InformeConcesion : CapaNegocioBase
    {
        /// <summary>
        /// Static and shared by all instances. Every Info and Debug trace in this class goes to the
        /// logger registered under this name, including row counts and the ids met while grouping.
        /// </summary>
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("InformeConcesion");

        // Información Extracto Riego general
        private string name_file = "";

        /// <summary>
        /// Community name, loaded once in the constructor and stored with a leading space. It is
        /// passed as the second argument of every page header and is used nowhere else.
        /// </summary>
        private string nombreComunidad = "";

        // Información recuperada de la base de datos
        private ArrayList rsQuery;
        /// <summary>
        /// rsQuery holds the rows of the last main query, each cast to a Hashtable and read by the
        /// column aliases of that query. rsQueryCupos holds one row per user from
        /// recuperarDatosCupo and is filled only when infoAdicional is "cupo". writeInfoCupo reads
        /// it, so it must be loaded before any user block is written.
        /// </summary>
        private ArrayList rsQueryCupos;

        // Configuración general para el pdf paginas
        private string CabPagadorAgua;
        /// <summary>
        /// Caption printed before each user's name. The writers receive CabPagadorAgua for
        /// tipo_usuario "agua", CabArrendatario for "arrendatario" and this gastos label for any
        /// other value, the same split cadenaUsuario uses to pick the foreign key column.
        /// </summary>
        private string CabPagadorGastos;
        private string CabArrendatario;
        private string CabFechaInicio;
        private string CabFechaFin;
        /// <summary>
        /// CabCaudalMetros and CabCaudalLitros head the two flow columns of the concession tables.
        /// Depending on verCaudal one of them can be swapped for an empty heading while its column
        /// stays in place.
        /// </summary>
        private string CabCaudalMetros;
        private string CabCaudalLitros;
        private string CabConsumoTotal;
        private string CabHoras;
        private string CabLinea;
        private string CabParcela;
        /// <summary>
        /// CabTotal starts the totals row of the six-column totalized tables written by
        /// writeTotalesParcelaResumen. CabTotalLinea labels the consumption total that
        /// writeTotalConsumoConcesion appends to each concession table.
        /// </summary>
        private string CabTotal;
        private string CabTotalLinea;
        /// <summary>
        /// CabUG and CabLinea label the two cells of each line header (management unit name and
        /// hydraulic line name). CabParcela and CabSuperficie label the parcela header, and
        /// CabSuperficie also heads the surface column and the crop surface cell.
        /// </summary>
        private string CabUG;
        private string CabSuperficie;
        /// <summary>
        /// Report titles. The header receives one of these four, followed by the start and end
        /// dates, and which one is used depends only on which public method runs.
        /// </summary>
        private string CabListadoParcelasConcesiones;
        private string CabListadoParcelasTotalizado;
        private string CabExtractoRiego;
        private string CabExtractoRiegoTotalizado;
        /// <summary>
        /// CabM3HaRiego and CabM3ha head the fourth and fifth columns of the totalized tables.
        /// CabRiegos and CabCultivo head the irrigation count column and the crop column of the
        /// same tables.
        /// </summary>
        private string CabM3HaRiego;
        private string CabM3ha;
        private string CabRiegos;
        private string CabCultivo;
        /// <summary>
        /// Titles printed above the two side-by-side quota boxes that writeInfoCupo builds: the
        /// totals box on the left and the per-hectare box on the right.
        /// </summary>
        private string cabInfoCupoTotalizado;
        private string cabInfoCupoHa;

        // Información generación pdf generales
        private string file_pdf;
        /// <summary>
        /// Wrapper around the iTextSharp document, replaced at the start of each public method.
        /// Every integer table id used in this class comes from its CrearTabla and is passed back
        /// to it to add cells, set widths, fetch or close that table.
        /// </summary>
        private Pdf pdf_documento;

        /// <summary>
        /// Footer object created only by the two line reports. RellenarLineaConcesionesPDF and
        /// RellenarLineaTotalizadoPDF call setIdentifier on it at each user, so they need it
        /// assigned first. The parcela reports neither create nor read it.
        /// </summary>
        private PiePaginaInforme pie;

        // Información para localizacion
        private IFormatProvider cultura;

        //Datos de la línea
        private Dictionary<int, Object> datosLineaConcesiones;
        /// <summary>
        /// Trees built by AgruparDatosEnLineaConcesiones and AgruparDatosEnLineaTotalizado and
        /// walked by the matching RellenarLinea writer. User id maps to line id, which maps to a
        /// crop text. Below that, the concessions tree keeps a CultivosConcesiones with its surface
        /// and its concessions by id. The totalized tree instead keeps a Hashtable of surface,
        /// irrigation count, consumption and the names to print.
        /// </summary>
        private Dictionary<int, Object> datosLineaTotalizado;

        /// <summary>
        /// Constructor de informe extracto de riego parcela concesiones
        /// </summary>
        public InformeConcesion()
        {
            // Every label is read from this resource file for the language code es, once per
            // instance. The report methods never re-read them, so a label change in the file is
            // only seen by instances created afterwards.
            string ext = "InformeExtractoRiego.xml";
            string ideom = "es";
            // Spanish culture with user overrides allowed. It is used by every ToString format in
            // the writers, so 1234.5 formatted with "#,0.00" prints as 1.234,50, with a dot for
            // thousands and a comma for decimals.
            this.cultura = new System.Globalization.CultureInfo("es-ES", true);

            CabListadoParcelasConcesiones = Utilidades.GetCadenaXml(ext, ideom, "CabListadoParcelasConcesiones");

            CabListadoParcelasTotalizado = Utilidades.GetCadenaXml(ext, ideom, "CabListadoParcelasTotalizado");

            CabExtractoRiego = Utilidades.GetCadenaXml(ext, ideom, "CabExtractoRiego");

            CabExtractoRiegoTotalizado = Utilidades.GetCadenaXml(ext, ideom, "CabExtractoRiegoTotalizado");

            CabPagadorAgua = Utilidades.GetCadenaXml(ext, ideom, "CabPagadorAgua");

            CabPagadorGastos = Utilidades.GetCadenaXml(ext, ideom, "CabPagadorGastos");

            CabArrendatario = Utilidades.GetCadenaXml(ext, ideom, "CabArrendatario");

            CabFechaInicio = Utilidades.GetCadenaXml(ext, ideom, "CabFechaInicio");

            CabFechaFin = Utilidades.GetCadenaXml(ext, ideom, "CabFechaFin");

            CabCaudalMetros = Utilidades.GetCadenaXml(ext, ideom, "CabCaudalMetros");

            CabCaudalLitros = Utilidades.GetCadenaXml(ext, ideom, "CabCaudalLitros");

            CabHoras = Utilidades.GetCadenaXml(ext, ideom, "CabHoras");

            CabConsumoTotal = Utilidades.GetCadenaXml(ext, ideom, "CabConsumoTotal");

            CabTotalLinea = Utilidades.GetCadenaXml(ext, ideom, "CabTotalLinea");

            CabTotal = Utilidades.GetCadenaXml(ext, ideom, "CabTotal");

            CabLinea = Utilidades.GetCadenaXml(ext, ideom, "CabLinea");

            CabHoras = Utilidades.GetCadenaXml(ext, ideom, "CabHoras");

            CabUG = Utilidades.GetCadenaXml(ext, ideom, "CabUG");

            CabParcela = Utilidades.GetCadenaXml(ext, ideom, "CabParcela");

            CabSuperficie = Utilidades.GetCadenaXml(ext, ideom, "CabSuperficie");

            CabM3HaRiego = Utilidades.GetCadenaXml(ext, ideom, "CabM3HaRiego");

            CabM3ha = Utilidades.GetCadenaXml(ext, ideom, "CabM3ha");

            CabRiegos = Utilidades.GetCadenaXml(ext, ideom, "CabRiegos");

            CabCultivo = Utilidades.GetCadenaXml(ext, ideom, "CabCultivo");

            cabInfoCupoTotalizado = Utilidades.GetCadenaXml(ext, ideom, "cabInfoCupoTotalizado");

            cabInfoCupoHa = Utilidades.GetCadenaXml(ext, ideom, "cabInfoCupoHa");

            // The community record is loaded once per instance. Only its name is used, and only as
            // the second line of data passed to each header.
            Comunidad comunidad = new Comunidad();
            comunidad.LoadComunidad();
            nombreComunidad = " " + comunidad.GetNombre();
        }
        
        /// <summary>
        /// Método que genera el nombre de un pdf unico
        /// </summary>
        private void GenerarNombrePdf( string informe )
        {
            // The prefix is followed by a timestamp with day, month, four-digit year, an
            // underscore, then 24-hour hours, minutes and seconds. Two reports with the same
            // prefix started within the same second therefore get the same name.
            name_file = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
            // file_pdf is the full path inside the temporary folder returned by GetPathTmp.
            // name_file, without the folder, is what the public methods return to their callers.
            file_pdf = Utilidades.GetPathTmp() + name_file;
            _logger.Info("Ya genero el nombre y antes de generar documento pdf " + file_pdf);
            // CrearPdf is called on pdf_documento, so each public method assigns a new Pdf before
            // calling this. With no Pdf assigned the call would throw NullReferenceException. With
            // an old one it would reuse the previous report's object.
            pdf_documento.CrearPdf(file_pdf);
            _logger.Info("Documento pdf creado en pdf_documento");
        }

        /// <summary>
        /// Método que gestiona y llama a los metodos necesarios para generar el PDF del informe extracto de riego para parcelas concesiones.
        /// </summary>
        /// <returns>Nombre del PDF generado, null en el caso de que ocurra algún error</returns>
        public string GenerarExtractoRiegoParcelaConcesionesPDF(string tipo_usuario, string fechaInicio, string fechaFin, string infoAdicional, Int32 cupoVal, bool incSinConsumo, string verCaudal, string whereUsuarios)
        {
            // This local culture hides the field of the same name. Both dates are parsed in
            // Spanish day/month/year order. NoCurrentDateDefault makes a string holding only a
            // time parse to year 1 instead of to today.
            System.Globalization.CultureInfo cultura = new System.Globalization.CultureInfo("es-ES", true);
            // An empty or unparseable date throws FormatException here, before any PDF file is
            // created. It also means the retrieval methods receive non-empty date strings whenever
            // they are called from this path.
            DateTime fecInicio = DateTime.Parse(fechaInicio, cultura, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            DateTime fecFin = DateTime.Parse(fechaFin, cultura, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            // A fresh document object per report. Table ids and the header of any earlier report
            // on this instance belong to the replaced object and are not used again.
            pdf_documento = new Pdf();

            // 1) Crear el nombre del PDF
            GenerarNombrePdf("InformeExtractoRiegoParcelaConcesiones");

            // 3) Recuperar todos los datos por parcela
            RecuperarDatosParcelaConcesiones(tipo_usuario, fechaInicio, fechaFin, whereUsuarios, incSinConsumo);
            // Only the exact value "cupo" triggers the quota query here and the quota blocks in
            // the writer. Any other value, including a different letter case, skips both, and
            // rsQueryCupos keeps whatever an earlier call left in it.
            _logger.Debug("Información Adicional " + infoAdicional);
            if (infoAdicional == "cupo")
            {
                // Uses the same dates and user filter as the main query, so writeInfoCupo can find
                // each printed user. A user with zero surface is excluded by that query's HAVING
                // clause and gets no quota block.
                recuperarDatosCupo(tipo_usuario, fechaInicio, fechaFin, whereUsuarios);
            }


            // 4) Construimos todos los metodos necesarios para la cabecera y el pie del pdf
            CabeceraInforme cabecera = new CabeceraInforme();
            // Title text plus both parsed dates. ToShortDateString formats them with the thread's
            // current culture, not with the Spanish culture passed as the last argument, so the
            // date format in the title follows the server settings.
            cabecera.GenerateCabecera(CabListadoParcelasConcesiones + " " + fecInicio.ToShortDateString() + " - " + fecFin.ToShortDateString(),nombreComunidad, cultura);
            
            // setCabeceraTabla prepares the header content, and SetHeaderFooter then hands that
            // object to the document.
            cabecera.setCabeceraTabla();
            // The header is registered before AbrirPdf, so it is in place when the document opens
            // and its first page starts.
            pdf_documento.SetHeaderFooter(cabecera);

            //5) pintamos la cabecera
            _logger.Debug("Abrir pdf");
            // After opening, the writer is chosen by tipo_usuario. "agua" gets CabPagadorAgua,
            // "arrendatario" gets CabArrendatario, and any other value gets CabPagadorGastos. This
            // mirrors the join column that the retrieval used for the same value.
            pdf_documento.AbrirPdf();


            // 6) Recuperamos los datos del fichero
            if( tipo_usuario.Equals("agua"))
                RellenarParcelaConcesionesPDF(CabPagadorAgua, verCaudal, infoAdicional, cupoVal);
            else if (tipo_usuario.Equals("arrendatario"))
                RellenarParcelaConcesionesPDF(CabArrendatario, verCaudal, infoAdicional, cupoVal);
            else
                RellenarParcelaConcesionesPDF(CabPagadorGastos, verCaudal, infoAdicional, cupoVal);

            // 7) Terminamos el pdf
            pdf_documento.CerrarPdf();

            // 8) Devolvemos el nombre del pdf
            return name_file;
        }

        /// <summary>
        /// Método que gestiona y llama a los metodos necesarios para generar el PDF del informe extracto de riego para parcelas totalizado.
        /// </summary>
        /// <returns>Nombre del PDF generado, null en el caso de que ocurra algún error</returns>
        public string GenerarExtractoRiegoParcelaTotalizadoPDF(string tipo_usuario, string fechaInicio, string fechaFin, string infoAdicional, Int32 cupoVal, bool incSinConsumo, string whereUsuarios)
        {
            // Same date parsing as the concessions variant. The dates only feed the title and the
            // SQL filters; the rows themselves carry no date in this report.
            System.Globalization.CultureInfo cultura = new System.Globalization.CultureInfo("es-ES", true);
            DateTime fecInicio = DateTime.Parse(fechaInicio, cultura, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            DateTime fecFin = DateTime.Parse(fechaFin, cultura, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            // New document per report, created before the name is generated because
            // GenerarNombrePdf calls CrearPdf on it.
            pdf_documento = new Pdf();

            // 1) Crear el nombre del PDF
            GenerarNombrePdf("InformeExtractoRiegoParcelaTotalizado");

            // 3) Recuperar todos los datos por parcela
            RecuperarDatosParcelaTotalizado(tipo_usuario, fechaInicio, fechaFin, whereUsuarios, incSinConsumo);
            // The totalized query already returns summed consumption and an irrigation count per
            // uso, so no grouping step is needed and the writer reads rsQuery directly.
            _logger.Debug("Información Adicional " + infoAdicional);
            if (infoAdicional == "cupo")
            {
                recuperarDatosCupo(tipo_usuario, fechaInicio, fechaFin, whereUsuarios);
            }

            // 4) Construimos todos los metodos necesarios para la cabecera y el pie del pdf
            CabeceraInforme cabecera = new CabeceraInforme();
            // Title built from CabListadoParcelasTotalizado. Unlike the line reports, no footer is
            // registered here, so the writer never touches pie.
            cabecera.GenerateCabecera(CabListadoParcelasTotalizado + " " + fecInicio.ToShortDateString() + " - " + fecFin.ToShortDateString(),nombreComunidad, cultura);
            
            cabecera.setCabeceraTabla();

            pdf_documento.SetHeaderFooter(cabecera);

            //5) pintamos la cabecera
            _logger.Debug("Abrir pdf");
            // Once the document is open, RellenarParcelaTotalizadoPDF writes one block per user
            // and starts a new page between users.
            pdf_documento.AbrirPdf();

            // 6) Recuperamos los datos del fichero
            if (tipo_usuario.Equals("agua"))
                RellenarParcelaTotalizadoPDF(CabPagadorAgua, infoAdicional, cupoVal);
            else if (tipo_usuario.Equals("arrendatario"))
                RellenarParcelaTotalizadoPDF(CabArrendatario, infoAdicional, cupoVal);
            else
                RellenarParcelaTotalizadoPDF(CabPagadorGastos, infoAdicional, cupoVal);
            
            // 7) Terminamos el pdf
            pdf_documento.CerrarPdf();

            // 8) Devolvemos el nombre del pdf
            return name_file;
        }

        /// <summary>
        /// Método que gestiona y llama a los metodos necesarios para generar el PDF del informe extracto de riego para linea concesiones.
        /// </summary>
        /// <returns>Nombre del PDF generado, null en el caso de que ocurra algún error</returns>
        public string GenerarExtractoRiegoLineaConcesionesPDF(string tipo_usuario, string fechaInicio, string fechaFin, string infoAdicional, Int32 cupoVal, bool incSinConsumo, string verCaudal, string whereUsuarios)
        {
            // Same date parsing as the parcela reports. The main query is the one shared with the
            // parcela concessions report; only the grouping and the writer differ.
            System.Globalization.CultureInfo cultura = new System.Globalization.CultureInfo("es-ES", true);
            DateTime fecInicio = DateTime.Parse(fechaInicio, cultura, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            DateTime fecFin = DateTime.Parse(fechaFin, cultura, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            // New document per report, needed before GenerarNombrePdf because that method calls
            // CrearPdf on it.
            pdf_documento = new Pdf();

            // 1) Crear el nombre del PDF
            GenerarNombrePdf("ExtractoRiego");

            // 3) Recuperar todos los datos por parcela
            RecuperarDatosParcelaConcesiones(tipo_usuario, fechaInicio, fechaFin, whereUsuarios, incSinConsumo);

            // 4) Agrupamos los datos y los tenemos preparados para enviar al PDF
            AgruparDatosEnLineaConcesiones();

            // By this point rsQuery has been folded into datosLineaConcesiones.
            // RellenarLineaConcesionesPDF reads that tree instead of the raw rows, while the quota
            // query stays independent of it.
            _logger.Debug("Información Adicional " + infoAdicional);
            if (infoAdicional == "cupo")
            {
                recuperarDatosCupo(tipo_usuario, fechaInicio, fechaFin, whereUsuarios);
            }


            // 5) Construimos todos los metodos necesarios para la cabecera y el pie del pdf
            CabeceraInforme cabecera = new CabeceraInforme();
            // Title built from CabExtractoRiego followed by the two dates in the current culture's
            // short format.
            cabecera.GenerateCabecera( CabExtractoRiego + " " + fecInicio.ToShortDateString() + " - " + fecFin.ToShortDateString(),nombreComunidad, cultura);
            
            cabecera.setCabeceraTabla();
            
            pdf_documento.SetHeaderFooter(cabecera);
            // The footer exists only for the line reports. It is created and registered before
            // AbrirPdf, and RellenarLineaConcesionesPDF later sets its identifier at each user.
            pie = new PiePaginaInforme();
            // Registered through the same call as the header, so the document gets both the header
            // and this footer.
            pdf_documento.SetHeaderFooter(pie);
            pie.setPageNumberRange( true ); // esta a true, para que se pinten las x de y paginas que lleva el informe

            //5) pintamos la cabecera
            _logger.Debug("Abrir pdf");
            // The document opens with header and footer registered. The writer is then chosen by
            // tipo_usuario exactly as in the parcela reports: "agua", "arrendatario", or the
            // gastos caption for anything else.
            pdf_documento.AbrirPdf();

            _logger.Debug("RellenarLineaConcesionesPDF Información Adicional " + infoAdicional);

            // 6) Recuperamos los datos del fichero
            if( tipo_usuario.Equals("agua"))
                RellenarLineaConcesionesPDF(CabPagadorAgua, verCaudal, infoAdicional, cupoVal);
            else if (tipo_usuario.Equals("arrendatario"))
                RellenarLineaConcesionesPDF(CabArrendatario, verCaudal, infoAdicional, cupoVal);
            else
                RellenarLineaConcesionesPDF(CabPagadorGastos, verCaudal, infoAdicional, cupoVal);

            // 7) Terminamos el pdf
            pdf_documento.CerrarPdf();

            // 8) Devolvemos el nombre del pdf
            return name_file;
        }

        /// <summary>
        /// Método que gestiona y llama a los metodos necesarios para generar el PDF del informe extracto de riego para linea totalizado.
        /// </summary>
        /// <returns>Nombre del PDF generado, null en el caso de que ocurra algún error</returns>
        public string GenerarExtractoRiegoLineaTotalizadoPDF(string tipo_usuario, string fechaInicio, string fechaFin, string infoAdicional, Int32 cupoVal, bool incSinConsumo, string whereUsuarios)
        {
            // Same date parsing as the other reports. The parsed dates feed only the title; the
            // retrieval methods parse the strings again on their own.
            System.Globalization.CultureInfo cultura = new System.Globalization.CultureInfo("es-ES", true);
            DateTime fecInicio = DateTime.Parse(fechaInicio, cultura, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            DateTime fecFin = DateTime.Parse(fechaFin, cultura, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            // New document created before naming, as GenerarNombrePdf requires.
            pdf_documento = new Pdf();

            // 1) Crear el nombre del PDF
            GenerarNombrePdf("ExtractoRiegoTotalizado");

            // 3) Recuperar todos los datos por parcela
            RecuperarDatosParcelaConcesiones(tipo_usuario, fechaInicio, fechaFin, whereUsuarios, incSinConsumo);

            // 4) Agrupamos los datos y los tenemos preparados para enviar al PDF
            AgruparDatosEnLineaTotalizado();

            // The raw rows come from RecuperarDatosParcelaConcesiones, not
            // RecuperarDatosParcelaTotalizado, because AgruparDatosEnLineaTotalizado reads
            // idconcesion, consumo_total and lineahidraulica, which only that query returns.
            // incSinConsumo therefore decides whether usos without concessions in the range also
            // appear in this report.
            _logger.Debug("Información Adicional " + infoAdicional);
            if (infoAdicional == "cupo")
            {
                recuperarDatosCupo(tipo_usuario, fechaInicio, fechaFin, whereUsuarios);
            }

            // 5) Construimos todos los metodos necesarios para la cabecera y el pie del pdf
            CabeceraInforme cabecera = new CabeceraInforme();
            // Title built from CabExtractoRiegoTotalizado followed by the two dates.
            cabecera.GenerateCabecera(CabExtractoRiegoTotalizado + " " + fecInicio.ToShortDateString() + " - " + fecFin.ToShortDateString(),nombreComunidad, cultura);
            
            cabecera.setCabeceraTabla();

            pdf_documento.SetHeaderFooter(cabecera);
            // Footer created and registered as in the line concessions report;
            // RellenarLineaTotalizadoPDF updates its identifier per user.
            pie = new PiePaginaInforme();
            pdf_documento.SetHeaderFooter(pie);
            pie.setPageNumberRange( true ); // esta a true, para que se pinten las x de y paginas que lleva el informe

            //5) pintamos la cabecera
            _logger.Debug("Abrir pdf");
            // The document opens, and the writer gets the caption for the requested user role.
            pdf_documento.AbrirPdf();

            // 6) Recuperamos los datos del fichero
            if (tipo_usuario.Equals("agua"))
                RellenarLineaTotalizadoPDF(CabPagadorAgua, infoAdicional, cupoVal);
            else if (tipo_usuario.Equals("arrendatario"))
                RellenarLineaTotalizadoPDF(CabArrendatario, infoAdicional, cupoVal);
            else
                RellenarLineaTotalizadoPDF(CabPagadorGastos, infoAdicional, cupoVal);

            // 7) Terminamos el pdf
            pdf_documento.CerrarPdf();

            // 8) Devolvemos el nombre del pdf
            return name_file;
        }

        /// <summary>
        /// Returns the SQL join condition tying uso to usuario through the column for the requested
        /// role: id_usuario_arrendatario for "arrendatario", id_usuario_agua for "agua", and
        /// id_usuario_gastos for any other value, including null. The text starts with a space and
        /// is spliced into queries by recuperarDatosCupo and RecuperarDatosParcelaTotalizado.
        /// </summary>
        private string cadenaUsuario(string tipo_usuario)
        {
            string whereUsuario = "";
            if (tipo_usuario == "arrendatario")
            {
                whereUsuario = " uso.id_usuario_arrendatario = usuario.id";
            }
            else if (tipo_usuario == "agua")
            {
                _logger.Info("usuario agua");
                whereUsuario = " uso.id_usuario_agua = usuario.id";
            }
            else
            {
                _logger.Info("no tengo where usuario");
                whereUsuario = " uso.id_usuario_gastos = usuario.id";
            }
            return whereUsuario;
        }

        /// <summary>
        /// Builds one query with three CTEs that returns, per user, the total surface, the
        /// concession consumption in the range and the meter consumption in the range, and stores
        /// the result in rsQueryCupos for writeInfoCupo.
        /// </summary>
        private void recuperarDatosCupo(string tipo_usuario, string fechaInicio, string fechaFin, string filtroUsuarios)
        {
            _logger.Info("Entro recuperarDatosCupo");
            IFormatProvider cultura = new System.Globalization.CultureInfo("es-ES", true);
            string fromBuscar = "";
            string whereBuscar = "";

            // Two different date filters. fromBuscar keeps concessions whose fecha_inicio_uso
            // falls between the dates, both ends included. whereBuscar keeps meter records whose
            // own period lies entirely inside them. Both begin with AND so they can follow an
            // existing condition, and the dates are written as short date strings of the current
            // culture inside SQL quotes.
            if (fechaInicio.ToString().Length > 0 && fechaFin.ToString().Length > 0)
            {
                DateTime fecInicio = DateTime.Parse(fechaInicio, cultura, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
                DateTime fecFin = DateTime.Parse(fechaFin, cultura, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
                fromBuscar = fromBuscar + " AND fecha_inicio_uso >='" + fecInicio.ToShortDateString() + "' AND fecha_inicio_uso <= '" + fecFin.ToShortDateString() + "'";
                whereBuscar = whereBuscar + " AND fecha_inicio >='" + fecInicio.ToShortDateString() + "' AND fecha_fin <= '" + fecFin.ToShortDateString() + "'";
            }

            // superficie_usuario sums, per user, the uso_agricola surface of usos that have an
            // uso_activo row. The LEFT JOIN keeps usos without an agricultural row, but their null
            // surface adds nothing to the sum.
            string cadenaQuery = "WITH superficie_usuario AS(SELECT usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.agua_cupo_mas, usuario.agua_cupo_menos,";
            cadenaQuery+= " sum(uso_agricola.superficie) as superficie";
            cadenaQuery+= " FROM usuario,  uso INNER JOIN uso_activo ON uso.id = uso_activo.id_uso LEFT JOIN uso_agricola ON uso.id = uso_agricola.id_uso";
            cadenaQuery += " WHERE " + this.cadenaUsuario(tipo_usuario);
            // filtroUsuarios is pasted in parentheses into each of the three CTEs, so it must be a
            // condition over usuario columns that is valid in all three FROM clauses.
            if (filtroUsuarios.Length > 0)
            {
                cadenaQuery += " AND ("+filtroUsuarios+")";
            }
            cadenaQuery+= " GROUP BY usuario.id";
            // HAVING drops users whose summed surface is zero or null. Every returned user
            // therefore has a positive surface, which keeps the per-hectare divisions in
            // writeInfoCupo off a zero divisor. A user without surface gets no quota block at all.
            cadenaQuery += " HAVING sum(uso_agricola.superficie) > 0 ";
            cadenaQuery += " ORDER BY usuario.apellido1, usuario.apellido2, usuario.nombre),";
            // consumo_concesiones sums, per user, rel_concesion_uso.consumo_total over Agrícola
            // and Precario usos whose concession starts inside the range.
            cadenaQuery += " consumo_concesiones AS (SELECT usuario.id, sum(rel_concesion_uso.consumo_total) as consumo_concesion FROM uso INNER JOIN (rel_concesion_uso INNER JOIN concesion ON rel_concesion_uso.id_concesion = concesion.id ) ON uso.id = rel_concesion_uso.id_uso";
            cadenaQuery += " INNER JOIN usuario ON "+this.cadenaUsuario(tipo_usuario);
            cadenaQuery += " WHERE (uso.tipo='Agrícola' OR uso.tipo='Precario') "+fromBuscar;
            if (filtroUsuarios.Length > 0)
            {
                cadenaQuery += " AND (" + filtroUsuarios + ")";
            }
            cadenaQuery += " GROUP BY usuario.id),";
            // consumo_contador sums, per user, the meter volumes for the same two uso types whose
            // reading period lies inside the range.
            cadenaQuery += " consumo_contador AS (SELECT usuario.id, sum(consumo_uso_contador.volumen_consumo) as consumo_contadores FROM uso INNER JOIN consumo_uso_contador ON uso.id = consumo_uso_contador.id_uso";
            cadenaQuery += " INNER JOIN usuario ON " + this.cadenaUsuario(tipo_usuario);
            cadenaQuery += " WHERE (uso.tipo='Agrícola' OR uso.tipo='Precario') " + whereBuscar;
            if (filtroUsuarios.Length > 0)
            {
                cadenaQuery += " AND (" + filtroUsuarios + ")";
            }
            cadenaQuery += " GROUP BY usuario.id)";
            // The final select LEFT JOINs both consumption CTEs onto the surface CTE, so a user
            // without concessions or meter readings gets 0 through COALESCE. Both consumptions are
            // rounded to whole cubic metres, which is what lets writeInfoCupo parse them as
            // integers; 1234.6 becomes 1235.
            cadenaQuery+= " SELECT superficie_usuario.id, superficie_usuario.apellido1, superficie_usuario.apellido2, superficie_usuario.nombre, superficie_usuario.agua_cupo_mas, superficie_usuario.agua_cupo_menos,";
            cadenaQuery += " superficie_usuario.superficie, ROUND(COALESCE(consumo_concesiones.consumo_concesion,consumo_concesiones.consumo_concesion,0),0) as consumo_peticiones,";
            cadenaQuery += " ROUND(COALESCE(consumo_contador.consumo_contadores,consumo_contador.consumo_contadores,0),0) as consumo_contadores";
            cadenaQuery += " FROM superficie_usuario LEFT JOIN consumo_concesiones ON superficie_usuario.id = consumo_concesiones.id LEFT JOIN consumo_contador ON superficie_usuario.id = consumo_contador.id";
            cadenaQuery += " ORDER BY superficie_usuario.apellido1, superficie_usuario.apellido2, superficie_usuario.nombre";

            // Names the aliases of the final select, in order. EjecutaSelect receives them
            // alongside the SQL text, and writeInfoCupo reads rows by exactly these names.
            string CamposBuscar = "id, apellido1, apellido2, nombre, agua_cupo_mas, agua_cupo_menos, superficie, consumo_peticiones, consumo_contadores";
            rsQueryCupos = database.EjecutaSelect(cadenaQuery, CamposBuscar);
        }

         /// <summary>
        /// Método que recupera todos los datos de usuario, parcela, concesion... que han pedido concesion
        /// </summary>
        private void RecuperarDatosParcelaConcesiones(string tipo_usuario, string fechaInicio, string fechaFin, string filtroUsuarios, bool incSinConsumo)
        {
            // Fills rsQuery with one row per uso and concession. Each row carries user, management
            // unit, line, parcela, surfaces, uso type, and the concession's start and end dates,
            // flow, days and hours of use and consumption. RellenarParcelaConcesionesPDF and both
            // line groupings read these aliases, so renaming one breaks those lookups.
            _logger.Info("Entro en RecuperarDatosParcelaConcesiones");
            //Todos los datos que queremos recuperar
            IFormatProvider cultura = new System.Globalization.CultureInfo("es-ES", true);
            string dondeBuscar = "";
            string campoBuscar;
            
            // Column list for the mode without incSinConsumo. The incSinConsumo branch replaces
            // this variable with a complete WITH query, so this text is only used by the query
            // builder in the other branch.
            campoBuscar= "distinct usuario.id as idusuario, usuario.apellido1, usuario.apellido2, usuario.nombre, unidad_gestion.id as idunidad, unidad_gestion.nombre as unidadgestion, linea_hidraulica.id as idlinea,";
            campoBuscar+="linea_hidraulica.nombre as lineahidraulica, parcela.id as idparcela, parcela.id_catastro, (parcela.sup_riego+parcela.sup_precario) as supparcela, uso_precario.superficie as superficiepre, uso_agricola.superficie as superficieagr, uso.id as iduso, uso.tipo, rel_concesion_uso.consumo_total,";
            campoBuscar+=" concesion.id as idconcesion, concesion.fecha_inicio_uso, concesion.fecha_fin_uso, concesion.caudal_concedido, rel_concesion_uso.dias_uso, rel_concesion_uso.horas_uso";
            string whereUsuario = "";
            string whereConcesion = "";
            string whereExtra = "";


            // The same role-to-column choice as cadenaUsuario, built inline: arrendatario, agua,
            // and gastos for any other value.
            if (tipo_usuario == "arrendatario")
            {
                whereUsuario = " uso.id_usuario_arrendatario = usuario.id";
            }
            else if (tipo_usuario == "agua")
            {
                _logger.Info("usuario agua");
                whereUsuario = " uso.id_usuario_agua = usuario.id";
            }
            else
            {
                _logger.Info("no tengo where usuario");
                whereUsuario = " uso.id_usuario_gastos = usuario.id";
            }

            // Concession filter on the start date only, both ends included. A concession starting
            // on the end date is kept, and one starting the following day is not. The public
            // callers parse both dates before calling, so on their paths this block always runs.
            if (fechaInicio.ToString().Length > 0 && fechaFin.ToString().Length > 0)
            {
                DateTime fecInicio = DateTime.Parse(fechaInicio, cultura, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
                DateTime fecFin = DateTime.Parse(fechaFin, cultura, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
                whereConcesion = whereConcesion + " fecha_inicio_uso >='" + fecInicio.ToShortDateString() + "' AND fecha_inicio_uso <= '" + fecFin.ToShortDateString() + "'";
            }

            // With incSinConsumo, every uso of the user role is listed and its concessions in the
            // range are left-joined onto it, so usos with no consumption still appear with empty
            // concession columns. Without it, only usos that have a concession in the range
            // appear.
            if (incSinConsumo)
            {
                campoBuscar = "WITH usos as (";
                campoBuscar+=" SELECT distinct usuario.id as idusuario, usuario.apellido1, usuario.apellido2, usuario.nombre, unidad_gestion.id as idunidad, unidad_gestion.nombre as unidadgestion, linea_hidraulica.id as idlinea,";
                campoBuscar+=" linea_hidraulica.nombre as lineahidraulica, parcela.id as idparcela, parcela.id_catastro, (parcela.sup_riego+parcela.sup_precario) as supparcela, uso_precario.superficie as superficiepre,";
                campoBuscar+=" uso_agricola.superficie as superficieagr, uso.id as iduso, uso.tipo";
                // usos CTE: each uso with its user in the requested role, its agricultural and
                // precario surfaces and the parcela's combined riego and precario surface.
                // DISTINCT removes duplicates produced by the joins.
                campoBuscar+=" FROM uso left join uso_agricola on uso.id = uso_agricola.id_uso left join uso_precario on uso.id = uso_precario.id_uso left join usuario ON" + whereUsuario;
                // The hydraulic chain runs uso, rel_hidrante_parcela, punto_hidrante,
                // secundario_toma, secundario_linea, linea_hidraulica, unidad_gestion, all as LEFT
                // JOINs. A uso without a complete path keeps an empty idlinea, and the writers and
                // groupings skip such rows by checking the length of idlinea.
                campoBuscar+=" LEFT JOIN (rel_hidrante_parcela LEFT JOIN (punto_hidrante LEFT JOIN (secundario_toma LEFT JOIN (secundario_linea LEFT JOIN (linea_hidraulica LEFT JOIN unidad_gestion";
                campoBuscar+=" ON linea_hidraulica.id_unidad_gestion = unidad_gestion.id) ON secundario_linea.id_linea_hidraulica = linea_hidraulica.id) ON secundario_toma.id_secundario_linea = secundario_linea.id)";
                campoBuscar+=" ON punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea) ON rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id) ON uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela";
                // The parcela join is INNER, so usos without a parcela never reach the report.
                campoBuscar+=" INNER JOIN parcela ON uso.id_parcela = parcela.id";
                campoBuscar+=" ORDER BY usuario.apellido1, usuario.apellido2, usuario.nombre, unidad_gestion.nombre, linea_hidraulica.nombre, parcela.id_catastro";
                // concesiones CTE: each uso's concessions whose start falls in the range, with
                // flow, days, hours and the uso's consumption.
                campoBuscar+=" ), concesiones as (";
                campoBuscar+=" SELECT distinct uso.id as iduso, rel_concesion_uso.consumo_total, concesion.id as idconcesion, concesion.fecha_inicio_uso, concesion.fecha_fin_uso,";
                campoBuscar+=" concesion.caudal_concedido, rel_concesion_uso.dias_uso, rel_concesion_uso.horas_uso";
                campoBuscar += " FROM uso INNER JOIN (rel_concesion_uso INNER JOIN concesion ON rel_concesion_uso.id_concesion = concesion.id) ON uso.id = rel_concesion_uso.id_uso";
                campoBuscar+=" WHERE " + whereConcesion;
                campoBuscar+=" ORDER BY fecha_inicio_uso desc,fecha_fin_uso desc";
                campoBuscar+=" )";
                // Left-joining the concessions onto the uso list means a uso with two concessions
                // in the range gives two rows, and a uso with none gives one row with empty
                // concession columns. This is why the readers test fecha_inicio_uso and
                // idconcesion for an empty string before parsing them.
                campoBuscar+=" SELECT distinct usos.idusuario,usos.apellido1,usos.apellido2,usos.nombre, usos.idunidad,usos.unidadgestion, usos.idlinea,usos.lineahidraulica, usos.idparcela, usos.id_catastro, usos.supparcela,";
                campoBuscar+=" usos.superficiepre, usos.superficieagr, usos.iduso, usos.tipo, concesiones.consumo_total, concesiones.idconcesion, concesiones.fecha_inicio_uso, concesiones.fecha_fin_uso,";
                campoBuscar+=" concesiones.caudal_concedido, concesiones.dias_uso, concesiones.horas_uso";
                campoBuscar += " FROM usos left join concesiones on usos.iduso = concesiones.iduso";

                if (filtroUsuarios.Length > 0)
                {
                    // The outer query only sees CTE columns, so references to usuario.id in the
                    // filter are rewritten to usos.idusuario. For example, usuario.id IN (3, 8)
                    // becomes usos.idusuario IN (3, 8). No other column name in the filter is
                    // rewritten.
                    string cadenaI = filtroUsuarios.Replace("usuario.id", "usos.idusuario");
                    campoBuscar += " WHERE " + cadenaI;
                }

                // Rows are ordered by user name, management unit, line name, concession id and
                // parcela catastro id, with the newest concession dates first.
                // RellenarParcelaConcesionesPDF relies on the rows of one user and line being
                // adjacent.
                campoBuscar += " ORDER BY apellido1, apellido2, nombre, unidadgestion, lineahidraulica, idconcesion, id_catastro, fecha_inicio_uso desc, fecha_fin_uso desc;";
                // The final column names, which EjecutaSelect receives alongside the query and
                // which the writers use to read each row.
                string camposQuery = "idusuario, apellido1, apellido2, nombre, idunidad, unidadgestion, idlinea, lineahidraulica, idparcela,id_catastro,supparcela,";
                camposQuery += "superficiepre, superficieagr, iduso, tipo, consumo_total, idconcesion, fecha_inicio_uso, fecha_fin_uso,caudal_concedido, dias_uso, horas_uso";

                rsQuery = database.EjecutaSelect(campoBuscar, camposQuery);
            }
            else
            {
                // Without incSinConsumo, the tables are listed comma-separated and the join
                // conditions go into the WHERE clause. Every link of the chain must match, so each
                // returned uso has a hydraulic line and at least one concession in the range.
                dondeBuscar = "concesion, rel_concesion_uso, uso left join uso_agricola on uso.id = uso_agricola.id_uso left join uso_precario on uso.id = uso_precario.id_uso, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea,";
                dondeBuscar+="linea_hidraulica, usuario, parcela, unidad_gestion";
                // whereUsuario picks the user role. The hydraulic conditions that follow match the
                // LEFT JOIN chain of the other branch, but as inner conditions.
                whereExtra = " concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND "+whereUsuario+" AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND uso.id_parcela = parcela.id AND";
                whereExtra+=" punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante AND secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND secundario_linea.id = secundario_toma.id_secundario_linea AND";
                whereExtra += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND" + whereConcesion;
                // The filter goes in unchanged here because usuario is a table of this FROM
                // clause.
                if (filtroUsuarios.Length > 0)
                {
                    whereExtra += " AND (" + filtroUsuarios + ")";
                }

                // Same ordering as the incSinConsumo query, written with table-qualified names.
                string orderBy = "usuario.apellido1, usuario.apellido2, usuario.nombre, unidad_gestion.nombre, linea_hidraulica.nombre, concesion.id, parcela.id_catastro, fecha_inicio_uso desc,fecha_fin_uso desc";

                // The query builder is given the select, from, where and order parts before the
                // parameterless EjecutaSelect runs them and returns the rows.
                database.SetSelect(campoBuscar);
                database.SetFrom(dondeBuscar,"","");
                database.SetWhere(whereExtra);
                database.SetOrderBy(orderBy);

                rsQuery = database.EjecutaSelect();
            }
            
        }

        /// <summary>
        /// Método que genera el PDF de la parcela concesiones
        /// </summary>
        private void RellenarParcelaConcesionesPDF(string cabUsuario, string verCaudal, string infoAdicional, Int32 cupoVal)
        {
            // Walks rsQuery once, in query order. It writes a block per user with nested header
            // tables for line, parcela and uso, then a six-column table of concession rows per
            // uso, closed by a consumption total. The idTabla variables hold the id of the table
            // being filled, and the id*Actual variables hold the ids from the previous row, which
            // decide when a new header is needed.
            int idTablaUsuario = 0;
            int idTablaLinea = 0;
            int idTablaParcela = 0;
            int idTablaCultivo = 0;
            int idTablaTotal = 0;

            int idUsuarioActual = 0;
            int idLineaActual = 0;
            int idParcelaActual = 0;
            int idUsoActual = 0;

            // Consumption summed over the rows of the currently open six-column table. It is reset
            // to 0 every time that table is closed with its total.
            double totalConsumoPorTabla = 0;

            float[] anchoColumnas;
            ArrayList dataRow;
            Hashtable registro;

            _logger.Info("Datos actuales recuperados " + rsQuery.Count);
            for (int i = 0; i < rsQuery.Count; i++)
            {
                registro = (Hashtable)rsQuery[i];
                string tipoUso = registro["tipo"].ToString();
                // Only Agrícola and Precario usos with a hydraulic line are written. Rows from the
                // incSinConsumo query whose uso has no line path have an empty idlinea and are
                // skipped entirely, including for user changes.
                if ((tipoUso.Equals("Agrícola") || tipoUso.Equals("Precario")) && registro["idlinea"].ToString().Length > 0)
                {
                    int idUsuario = int.Parse(registro["idusuario"].ToString());
                    // A new user resets the line, parcela and uso markers, so those headers are
                    // printed again even when the next user happens to share ids with the previous
                    // one.
                    if (idUsuario != idUsuarioActual)
                    {
                        //hemos cambiado de usuario, ponemos a 0 tablas usadas
                        idLineaActual = 0;
                        idParcelaActual = 0;
                        idUsoActual = 0;

                        // For every user after the first: close the previous user's open table
                        // with its total, print that user's quota block when requested, and start
                        // a new page. The first user writes on the page already open.
                        if (idUsuarioActual != 0)
                        {
                            if (idTablaTotal > 0) {
                                writeTotalConsumoConcesion(idTablaTotal, totalConsumoPorTabla);
                                pdf_documento.CerrarTabla(idTablaTotal);
                                idTablaTotal=0;
                                totalConsumoPorTabla = 0;
                            }

                            _logger.Debug("RellenarParcelaConcesionesPDF Información Adicional " + infoAdicional);

                            //Pintamos información del cupo
                            if (infoAdicional.Equals("cupo"))
                            {
                                _logger.Debug("Llamo a escribir cupo " + idUsuarioActual);
                                writeInfoCupo(idUsuarioActual, cupoVal);
                            }
                            // The font goes back to medium after the new page, because
                            // writeInfoCupo switches to the large font.
                            pdf_documento.NuevaPagina();
                            pdf_documento.SetTamanyoFuenteMedia();
                        }


                        // The user id is stored before the header is drawn, so later comparisons
                        // in this iteration already see the new user.
                        idUsuarioActual = idUsuario;
                        //creamos la tabla de usuario
                        
                        idTablaUsuario = pdf_documento.CrearTabla(1);

                        //Pintamos el nombre del usuario
                        string nombreUsuario = registro["apellido1"].ToString() + " " + registro["apellido2"].ToString() + " " + registro["nombre"].ToString();
                        dataRow = new ArrayList();
                        // A single grey cell holding the role caption followed by apellido1,
                        // apellido2 and nombre joined with spaces.
                        dataRow.Add(pdf_documento.CrearDatosCelda(cabUsuario + " ", nombreUsuario));
                        pdf_documento.SetColorCelda("gris");
                        pdf_documento.CrearCeldasSinBorde(idTablaUsuario, dataRow);
                        pdf_documento.CerrarTabla(idTablaUsuario);
                    }
                    //comprobamos que la linea ha cambiado
                    int idLinea = int.Parse(registro["idlinea"].ToString());
                    // A change of line closes the open concession table with its total before
                    // printing the unit and line header. The parcela and uso markers reset so
                    // their headers follow.
                    if (idLinea != idLineaActual)
                    {
                        idParcelaActual = 0;
                        idUsoActual = 0;
                        if (idTablaTotal > 0)
                        {
                            writeTotalConsumoConcesion(idTablaTotal, totalConsumoPorTabla);
                            pdf_documento.CerrarTabla(idTablaTotal);
                            idTablaTotal = 0;
                            totalConsumoPorTabla = 0;
                        }

                        idLineaActual = idLinea;
                        //creamos la tabla de línea
                        idTablaLinea = pdf_documento.CrearTabla(2);
                        // Relative widths 30 and 70 for the label and value columns of the line,
                        // parcela and uso header tables.
                        anchoColumnas = new float[2] { 30, 70 };
                        pdf_documento.setAnchoDeColumnasTabla(idTablaLinea, anchoColumnas);
                        //Pintamos las cabeceras y la información de la línea
                        pdf_documento.SetColorCelda("gris");
                        dataRow = new ArrayList();
                        dataRow.Add(pdf_documento.CrearDatosCelda(CabUG+ " ", registro["unidadgestion"].ToString()));
                        dataRow.Add(pdf_documento.CrearDatosCelda(CabLinea + " ", registro["lineahidraulica"].ToString()));
                        pdf_documento.CrearCeldasSinBorde(idTablaLinea, dataRow);
                        pdf_documento.CerrarTabla(idTablaLinea);
                        // Background reset to white so the parcela and uso tables that follow are
                        // not grey.
                        pdf_documento.SetColorCelda("blanco");
                    }
                    //comprobamos que la parcela ha cambiado
                    int idParcela = int.Parse(registro["idparcela"].ToString());
                    // Headers depend only on the previous row. If a parcela's rows are not
                    // adjacent in the query order, its header is printed once for each run of
                    // rows.
                    if (idParcela != idParcelaActual)
                    {
                        idUsoActual = 0;
                        if (idTablaTotal > 0)
                        {
                            writeTotalConsumoConcesion(idTablaTotal, totalConsumoPorTabla);
                            pdf_documento.CerrarTabla(idTablaTotal);
                            idTablaTotal = 0;
                            totalConsumoPorTabla = 0;
                        }

                        idParcelaActual = idParcela;
                        //creamos la tabla de parcela
                        idTablaParcela = pdf_documento.CrearTabla(2);
                        anchoColumnas = new float[2] { 30, 70 };
                        pdf_documento.setAnchoDeColumnasTabla(idTablaParcela, anchoColumnas);
                        //Pintamos las cabeceras y la información de la parcela
                        double supParcela = double.Parse(registro["supparcela"].ToString());
                        // supparcela is the sum of the parcela's riego and precario surfaces as
                        // computed in SQL, shown with four decimals, so 1.5 prints as 1,5000.
                        dataRow = new ArrayList();
                        dataRow.Add(pdf_documento.CrearDatosCelda(CabParcela + " ", registro["id_catastro"].ToString()));
                        dataRow.Add(pdf_documento.CrearDatosCelda(CabSuperficie + " ", supParcela.ToString("#,0.0000", cultura)));
                        pdf_documento.CrearCeldasSinBorde(idTablaParcela, dataRow);
                        pdf_documento.CerrarTabla(idTablaParcela);
                    }

                    //comprobamos que el uso ha cambiado
                    int idUso = int.Parse(registro["iduso"].ToString());
                    // A new uso closes the previous concession table with its total, then prints
                    // the crop line and opens a new six-column table for this uso.
                    if (idUso != idUsoActual)
                    {
                        if (idTablaTotal > 0)
                        {
                            writeTotalConsumoConcesion(idTablaTotal, totalConsumoPorTabla);
                            pdf_documento.CerrarTabla(idTablaTotal);
                            idTablaTotal = 0;
                            totalConsumoPorTabla = 0;
                        }

                        idUsoActual = idUso;
                        //creamos la tabla del uso
                        idTablaCultivo = pdf_documento.CrearTabla(2);
                        anchoColumnas = new float[2] { 30, 70 };
                        pdf_documento.setAnchoDeColumnasTabla(idTablaCultivo, anchoColumnas);
                        //Pintamos Información del cultivo
                        double superficie = 0;
                        //suponemos que usamos la superficie exacta que se detalla en uso agrícola
                        if (registro["tipo"].ToString().Equals("Precario"))
                        {
                            // Precario usos take their surface from uso_precario and all other
                            // types from uso_agricola. double.Parse throws if the chosen value
                            // comes back as an empty string.
                            superficie = double.Parse(registro["superficiepre"].ToString());
                        }
                        else
                        {
                            superficie = double.Parse(registro["superficieagr"].ToString());
                        }

                        UsoCultivoManager cultivos = new UsoCultivoManager();
                        // The crop text for the uso comes from UsoCultivoManager and is printed in
                        // the first cell, with the uso's own surface beside it.
                        string stringCultivos = cultivos.GetStringCultivosUso(idUso.ToString(), registro["tipo"].ToString());

                        dataRow = new ArrayList();
                        dataRow.Add(pdf_documento.CrearDatosCelda(stringCultivos, ""));
                        dataRow.Add(pdf_documento.CrearDatosCelda(CabSuperficie + " ", superficie.ToString("#,0.0000", cultura)));
                        // The uso table is closed with a bottom border, separating it from the
                        // concession rows that follow.
                        pdf_documento.UltimasCeldasBordeAbajo(idTablaCultivo, dataRow);
                        pdf_documento.CerrarTabla(idTablaCultivo);


                        //Creamos la tabla de recogida de datos para cada uso
                        //Tenemos que pintar:
                        //FechaInicio/Caudal (lts)/Caudal (m3)/Horas/Consumo
                        idTablaTotal = pdf_documento.CrearTabla(6);
                        // Six columns: an empty indent under the crop column, start date, flow in
                        // litres, flow in cubic metres per day, hours and consumption.
                        anchoColumnas = new float[6] { 30, 17, 12, 15, 11, 16 };
                        pdf_documento.setAnchoDeColumnasTabla(idTablaTotal, anchoColumnas);

                        string campoCaudalLitros ="";
                        string campoCaudalMetros = "";
                        if (verCaudal == "todos"){
                            campoCaudalLitros = CabCaudalLitros;
                            campoCaudalMetros = CabCaudalMetros;}
                        else if (verCaudal == "m3x24h"){
                            campoCaudalMetros = CabCaudalMetros;}
                        else if (verCaudal == "lxs"){
                            campoCaudalLitros = CabCaudalLitros;
                        }else{
                            campoCaudalLitros = CabCaudalLitros;
                            campoCaudalMetros = CabCaudalMetros;}

                        // The new table starts its own total from 0.
                        totalConsumoPorTabla = 0;
                        dataRow = new ArrayList();
                        dataRow.Add(pdf_documento.CrearDatosCelda(""));
                        dataRow.Add(pdf_documento.CrearDatosCelda((CabFechaInicio), ""));
                        dataRow.Add(pdf_documento.CrearDatosCelda((campoCaudalLitros), ""));
                        dataRow.Add(pdf_documento.CrearDatosCelda((campoCaudalMetros), ""));
                        dataRow.Add(pdf_documento.CrearDatosCelda(CabHoras, ""));
                        dataRow.Add(pdf_documento.CrearDatosCelda((CabConsumoTotal), ""));
                        pdf_documento.CrearCeldasSinBorde(idTablaTotal, dataRow);

                    }

                    //Rellenamos los datos de la tabla idUsoActual
                    string fechaInicio = "";
                    string caudalLitros = "";
                    string caudalMetros = "";
                    double horas = 0;
                    double consumo = 0;
                    // Rows without a concession, which only the incSinConsumo query produces,
                    // print a blank date and blank flows with zero hours and zero consumption,
                    // adding nothing to the table total.
                    if (registro["fecha_inicio_uso"].ToString().Length > 0)
                    {
                        // DateTime.Parse with no culture reads the database value's text in the
                        // thread's current culture, and the date is shown in that culture's short
                        // format.
                        fechaInicio = DateTime.Parse(registro["fecha_inicio_uso"].ToString()).ToShortDateString();
                        // caudal_concedido times 1000 fills the litres column, and times 24*3600
                        // (the seconds in a day) fills the daily cubic-metre column. A value of
                        // 0.02 gives 20,00 and 1.728.
                        double lts = (double.Parse(registro["caudal_concedido"].ToString()) * 1000);
                        double mts = (double.Parse(registro["caudal_concedido"].ToString()) * 24 * 3600);

                        // Same verCaudal choice as the headings, so each value lands under a
                        // heading that is shown.
                        if (verCaudal == "todos")
                        {
                            caudalLitros = lts.ToString("#,0.00", cultura);
                            caudalMetros = mts.ToString("#,0", cultura);
                        }
                        else if (verCaudal == "m3x24h"){
                            caudalMetros = mts.ToString("#,0", cultura);
                        }
                        else if (verCaudal == "lxs"){
                            caudalLitros = lts.ToString("#,0.00", cultura);
                        }else{
                            caudalLitros = lts.ToString("#,0.00", cultura);
                            caudalMetros = mts.ToString("#,0", cultura);}

                        // Hours are days of use times 24 plus the extra hours. 2 days and 5 hours
                        // give 53.
                        horas = (int.Parse(registro["dias_uso"].ToString()) * 24 + double.Parse(registro["horas_uso"].ToString()));
                        consumo = double.Parse(registro["consumo_total"].ToString());
                    }
                    // Every written row, with or without a concession, adds its consumption to the
                    // open table's total.
                    totalConsumoPorTabla += consumo;
                    dataRow = new ArrayList();
                    dataRow.Add(pdf_documento.CrearDatosCelda(""));
                    dataRow.Add(pdf_documento.CrearDatosCelda(fechaInicio));
                    dataRow.Add(pdf_documento.CrearDatosCelda(caudalLitros));
                    dataRow.Add(pdf_documento.CrearDatosCelda(caudalMetros));
                    dataRow.Add(pdf_documento.CrearDatosCelda(horas));
                    dataRow.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0.00", cultura)));
                    pdf_documento.CrearCeldasSinBorde(idTablaTotal, dataRow);
                    
                }
            }
            // After the loop, the last open table still needs its total and the last user needs a
            // quota block. If no row passed the filter, nothing was opened and both are skipped.
            if (idTablaTotal > 0)
            {
                //Pintamos la última tabla
                writeTotalConsumoConcesion(idTablaTotal, totalConsumoPorTabla);
                pdf_documento.CerrarTabla(idTablaTotal);
                

                _logger.Debug("RellenarParcelaConcesionesPDF Información Adicional " + infoAdicional);

                //Pintamos información del cupo
                if (infoAdicional.Equals("cupo"))
                {
                    _logger.Debug("Llamo a escribir cupo " + idUsuarioActual);
                    writeInfoCupo(idUsuarioActual, cupoVal);
                }
                pdf_documento.SetTamanyoFuenteMedia();
            }

        }

        /// <summary>
        /// Finds the user's row in rsQueryCupos and writes a three-column outer table (widths 40,
        /// 20, 40). It holds a totals box on the left and a per-hectare box on the right, each
        /// under its title, with an empty middle column. If the user is absent nothing is drawn,
        /// but the large font stays set until the caller resets it.
        /// </summary>
        private void writeInfoCupo(int idUsuario, Int32 cupoVal)
        {
            
                Hashtable registro = new Hashtable();
                int idTablaCupo = 0;
                ArrayList dataRow = new ArrayList();
                pdf_documento.SetTamanyoFuenteGrande();
                _logger.Debug("Entro en info cupo " + rsQueryCupos.Count.ToString());
                // Linear scan. The quota query groups by user, so there is at most one match, and
                // the loop stops at it.
                for (int i = 0; i < rsQueryCupos.Count; i++)
                {
                    registro = (Hashtable)rsQueryCupos[i];
                    int user = Convert.ToInt32(registro["id"].ToString());
                    if (user == idUsuario)
                    {
                        _logger.Debug("Encuentro usuario ");
                        //Creamos una tabla de 3 columnas 40 - 20 - 40

                        idTablaCupo = pdf_documento.CrearTabla(3);
                        float[] anchoColumnas = new float[3] { 40, 20, 40 };
                        // The figures computed next: consumption is concessions plus meters (9000
                        // + 1200 = 10200 m3). The quota is surface times cupoVal truncated to an
                        // integer (2.5 ha at 6000 gives 15000). Available is quota minus
                        // consumption (4800, negative when the user used more). The net transfer
                        // is agua_cupo_mas minus agua_cupo_menos (1000 - 0 = 1000), and
                        // totalTraspasos adds it to the available amount (5800).
                        pdf_documento.setAnchoDeColumnasTabla(idTablaCupo, anchoColumnas);

                        //Recuperamos el consumo del total de los datos de la consulta
                        int consumoTotal = Convert.ToInt32(registro["consumo_peticiones"].ToString()) + Convert.ToInt32(registro["consumo_contadores"].ToString());

                        //Recuperamos la superficie del total de los datos de la consulta
                        float totSuperficie = Convert.ToSingle(registro["superficie"].ToString());

                        //Recuperamos el cupo de información del parametro(en Hectareas)
                        int cupoTotal = (int)(totSuperficie * cupoVal);

                        //Recuperamos la diferencia por Cupo Disponible
                        int diferencia = cupoTotal - consumoTotal;

                        //Recuperamos el dato de la tabla de los traspasos
                        int superficieTraspaso = Convert.ToInt32(registro["agua_cupo_mas"].ToString()) - Convert.ToInt32(registro["agua_cupo_menos"].ToString());

                        //Recuperamos el dato por de superficie hectarea traspasada
                        int totalTraspasos = diferencia + superficieTraspaso;


                        //Creamos la tabla de 1 columna con fondo de letra blanco -- Título
                        int idTablaCupoTotalizado = pdf_documento.CrearTabla(1);
                        // Each title sits in a one-column table, which is later nested into the
                        // outer table rather than added to the page directly.
                        dataRow = new ArrayList();
                        dataRow.Add(pdf_documento.CrearDatosCelda(cabInfoCupoTotalizado, ""));
                        pdf_documento.CrearCeldasSinBorde(idTablaCupoTotalizado, dataRow);

                        //Creamos una tabla de 2 columnas -- Totalizado
                        int idTablaCupoTD = pdf_documento.CrearTabla(2);
                        // Totals box rows: consumption, surface, a blank spacer, quota, then the
                        // grey available row. PrimerasCeldas opens the box and
                        // CeldasAbajoLateralExterior closes it, so whichever row comes last must
                        // use the closing call.
                        dataRow = new ArrayList();
                        dataRow.Add(pdf_documento.CrearDatosCelda("Consumo ", ""));
                        dataRow.Add(pdf_documento.CrearDatosCelda(consumoTotal.ToString("#,0", cultura) + " m3"));
                        pdf_documento.PrimerasCeldas(idTablaCupoTD, dataRow);

                        dataRow = new ArrayList();
                        dataRow.Add(pdf_documento.CrearDatosCelda("Superficie ", ""));
                        dataRow.Add(pdf_documento.CrearDatosCelda(totSuperficie.ToString("#,0.0000", cultura) + " ha"));
                        pdf_documento.CeldasBordeLateralExterior(idTablaCupoTD, dataRow);

                        dataRow = new ArrayList();
                        dataRow.Add(pdf_documento.CrearDatosCelda(" ", ""));
                        dataRow.Add(pdf_documento.CrearDatosCelda(" "));
                        pdf_documento.CeldasBordeLateralExterior(idTablaCupoTD, dataRow);

                        dataRow = new ArrayList();
                        dataRow.Add(pdf_documento.CrearDatosCelda("Cupo ", ""));
                        dataRow.Add(pdf_documento.CrearDatosCelda(cupoTotal.ToString("#,0", cultura) + " m3"));
                        pdf_documento.CeldasBordeLateralExterior(idTablaCupoTD, dataRow);

                        dataRow = new ArrayList();
                        pdf_documento.SetColorCelda("gris");
                        dataRow.Add(pdf_documento.CrearDatosCelda("Disponible ", ""));
                        dataRow.Add(pdf_documento.CrearDatosCelda(diferencia.ToString("#,0", cultura) + " m3"));
                        // With a nonzero transfer, the available row becomes a middle row and two
                        // more rows follow: transfers and the resulting difference, which closes
                        // the box. With zero transfer, the available row itself closes the box.
                        if (superficieTraspaso != 0)
                        {
                            pdf_documento.CeldasBordeLateralExterior(idTablaCupoTD, dataRow);

                            dataRow = new ArrayList();
                            pdf_documento.SetColorCelda("blanco");
                            dataRow.Add(pdf_documento.CrearDatosCelda("Traspasos ", ""));
                            dataRow.Add(pdf_documento.CrearDatosCelda(superficieTraspaso.ToString("#,0", cultura) + " m3"));
                            pdf_documento.CeldasBordeLateralExterior(idTablaCupoTD, dataRow);

                            dataRow = new ArrayList();
                            dataRow.Add(pdf_documento.CrearDatosCelda("Diferencia ", ""));
                            dataRow.Add(pdf_documento.CrearDatosCelda(totalTraspasos.ToString("#,0", cultura) + " m3"));
                            pdf_documento.CeldasAbajoLateralExterior(idTablaCupoTD, dataRow);
                        }
                        else
                            pdf_documento.CeldasAbajoLateralExterior(idTablaCupoTD, dataRow);

                        //Creamos la tabla de una columna con fondo de letra blanco -- Título
                        int idTablaCupoTituloHectareas = pdf_documento.CrearTabla(1);
                        // The colour is set back to white before the second title, since the grey
                        // set for the available row would otherwise carry over.
                        dataRow = new ArrayList();
                        pdf_documento.SetColorCelda("blanco");
                        dataRow.Add(pdf_documento.CrearDatosCelda(cabInfoCupoHa, ""));
                        pdf_documento.CrearCeldasSinBorde(idTablaCupoTituloHectareas, dataRow);

                        //Creamos una tabla de 2 columnas -- por hectárea
                        int idTablaCupoHa = pdf_documento.CrearTabla(2);
                        // Per-hectare figures divide by the float surface and truncate: 10200 /
                        // 2.5 gives 4080 consumed, 6000 - 4080 gives 1920 available, 1000 / 2.5
                        // gives 400 of transfers, and 1920 + 400 gives a 2320 difference.
                        int consumoHa = (int)(consumoTotal / totSuperficie);
                        int disponibleHa = cupoVal - consumoHa;
                        // Because the per-hectare transfer is truncated, a small transfer can
                        // appear in the totals box but not here. 1 m3 over 2.5 ha gives 0, so the
                        // per-hectare box omits its transfer rows.
                        int traspasosHa = (int)(superficieTraspaso / totSuperficie);
                        int totalContableHa = disponibleHa + traspasosHa;
                        dataRow = new ArrayList();
                        pdf_documento.SetColorCelda("blanco");
                        dataRow.Add(pdf_documento.CrearDatosCelda("Consumo ", ""));
                        // The first row of the per-hectare box repeats the total consumption in m3
                        // before the per-hectare lines.
                        dataRow.Add(pdf_documento.CrearDatosCelda(consumoTotal.ToString("#,0", cultura) + " m3"));
                        pdf_documento.PrimerasCeldas(idTablaCupoHa, dataRow);
                        dataRow = new ArrayList();
                        dataRow.Add(pdf_documento.CrearDatosCelda("Superficie ", ""));
                        dataRow.Add(pdf_documento.CrearDatosCelda(totSuperficie.ToString("#,0.0000", cultura) + " ha"));
                        pdf_documento.CeldasBordeLateralExterior(idTablaCupoHa, dataRow);
                        dataRow = new ArrayList();
                        dataRow.Add(pdf_documento.CrearDatosCelda("Consumido ", ""));
                        dataRow.Add(pdf_documento.CrearDatosCelda(consumoHa.ToString("#,0", cultura) + " m3/ha"));
                        pdf_documento.CeldasBordeLateralExterior(idTablaCupoHa, dataRow);
                        dataRow = new ArrayList();
                        dataRow.Add(pdf_documento.CrearDatosCelda("Cupo ", ""));
                        dataRow.Add(pdf_documento.CrearDatosCelda(cupoVal.ToString("#,0", cultura) + " m3/ha"));
                        pdf_documento.CeldasBordeLateralExterior(idTablaCupoHa, dataRow);
                        dataRow = new ArrayList();
                        pdf_documento.SetColorCelda("gris");
                        dataRow.Add(pdf_documento.CrearDatosCelda("Disponible ", ""));
                        dataRow.Add(pdf_documento.CrearDatosCelda(disponibleHa.ToString("#,0", cultura) + " m3/ha"));
                        // Same closing rule as the totals box: the available row closes the box
                        // unless the truncated per-hectare transfer is nonzero.
                        if (traspasosHa != 0)
                        {
                            pdf_documento.CeldasBordeLateralExterior(idTablaCupoHa, dataRow);
                            dataRow = new ArrayList();
                            pdf_documento.SetColorCelda("blanco");
                            dataRow.Add(pdf_documento.CrearDatosCelda("Traspasos ", ""));
                            dataRow.Add(pdf_documento.CrearDatosCelda(traspasosHa.ToString("#,0", cultura) + " m3/ha"));
                            pdf_documento.CeldasBordeLateralExterior(idTablaCupoHa, dataRow);
                            dataRow = new ArrayList();
                            dataRow.Add(pdf_documento.CrearDatosCelda("Diferencia ", ""));
                            dataRow.Add(pdf_documento.CrearDatosCelda(totalContableHa.ToString("#,0", cultura) + " m3/ha"));
                            pdf_documento.CeldasAbajoLateralExterior(idTablaCupoHa, dataRow);
                        }
                        else
                            pdf_documento.CeldasAbajoLateralExterior(idTablaCupoHa, dataRow);

                        //Juntamos las tablas una al lado de la otra
                        dataRow = new ArrayList();
                        pdf_documento.SetColorCelda("blanco");
                        // The outer table gets two rows. The first holds the two titles with a
                        // blank middle cell, the second holds the two boxes. GetTabla hands each
                        // inner table over as cell content.
                        dataRow.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(idTablaCupoTotalizado)));
                        dataRow.Add(pdf_documento.CrearDatosCelda(" "));
                        dataRow.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(idTablaCupoTituloHectareas)));
                        pdf_documento.CrearCeldasSinBorde(idTablaCupo, dataRow);

                        dataRow = new ArrayList();
                        dataRow.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(idTablaCupoTD)));
                        dataRow.Add(pdf_documento.CrearDatosCelda(" "));
                        dataRow.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(idTablaCupoHa)));
                        pdf_documento.CrearCeldasSinBorde(idTablaCupo, dataRow);
                        _logger.Debug("He escrito datos");
                        // Once the outer table is closed, the colour goes back to white, so the
                        // caller's next table does not start grey.
                        pdf_documento.CerrarTabla(idTablaCupo);

                        pdf_documento.SetColorCelda("blanco");
                        break;
                    }
                }

        }

        /// <summary>
        /// Overwrites the third cell of the first row of an existing table with the surface,
        /// formatted with four decimals in the normal font, then closes the table. The table must
        /// still be open and have at least three cells in row 0.
        /// </summary>
        private void writeTotalCultivo(int idTabla, double sup)
        {
            PdfPTable tabla;

            PdfPCell dato1 = new PdfPCell(new Phrase(new Chunk(sup.ToString("#,0.0000", cultura), this.pdf_documento.GetFontNormal())));

            tabla = pdf_documento.GetTabla(idTabla);
            tabla.GetRow(0).GetCells()[2] = dato1;

            pdf_documento.CerrarTabla(idTabla);
        }

        /// <summary>
        /// Appends a total row to an open six-column concession table. The label and the figure sit
        /// in a nested two-column table, so they line up under the last columns instead of filling
        /// six separate cells.
        /// </summary>
        private void writeTotalConsumoConcesion(int idTabla, double total)
        { 
            //Creamos una tabla analoga a la primera de 6 columnas, para juntarlas y formar una sola tabla.
            int idTablaSegundaFila = pdf_documento.CrearTabla(2);
            
            // The last four columns of the six-column table have widths 12, 15, 11 and 16. A
            // nested table at 38 (12 + 15 + 11) and 16 puts the label under the flow and hours
            // columns and the number under the consumption column.
            float[] anchoColumnas = new float[]{38,16};
            pdf_documento.setAnchoDeColumnasTabla(idTablaSegundaFila, anchoColumnas);

            ArrayList dataRow;

            // Grey row with CabTotalLinea and the total with two decimals, so 10200 prints as
            // 10.200,00.
            pdf_documento.SetColorCelda("gris");
            dataRow = new ArrayList();
            dataRow.Add(pdf_documento.CrearDatosCelda((CabTotalLinea), ""));
            
            dataRow.Add(pdf_documento.CrearDatosCelda(total.ToString("#,0.00", cultura)));

            pdf_documento.CrearCeldasSinBorde(idTablaSegundaFila, dataRow);
            pdf_documento.SetColorCelda("blanco");

            dataRow = new ArrayList();
            dataRow.Add(pdf_documento.CrearDatosCelda(""));
            dataRow.Add(pdf_documento.CrearDatosCelda(""));
            // Two empty cells cover the indent and date columns. The nested table goes in the
            // third cell with 4 as the last argument, matching the four columns left, so the row
            // covers all six.
            dataRow.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(idTablaSegundaFila),"", 4));

            // The row goes into the caller's table, which each caller closes right after this
            // returns.
            pdf_documento.CrearCeldasSinBorde(idTabla, dataRow);
            pdf_documento.SetColorCelda("blanco");

        }

        /// <summary>
        /// Método que recupera todos los datos de usuario, parcela, concesion... que han pedido concesion
        /// </summary>
        private void RecuperarDatosParcelaTotalizado(string tipo_usuario, string fechaInicio, string fechaFin, string filtroUsuarios,bool incSinconsumo)
        {
            // Fills rsQuery with one row per uso, already summed: the consumption of its
            // concessions in the range and the number of distinct concessions, plus user, line,
            // parcela and surfaces. RellenarParcelaTotalizadoPDF writes these rows directly
            // without grouping.
            _logger.Info("Entro en RecuperarDatosParcelaConcesiones");

            //Todos los datos que queremos recuperar
            IFormatProvider cultura = new System.Globalization.CultureInfo("es-ES", true);
            string whereConcesion = "";
            string campoBuscar;

            // The role join condition comes from cadenaUsuario, so the same three roles apply as
            // in the other queries.
            string whereUsuario = cadenaUsuario(tipo_usuario);

            if (fechaInicio.ToString().Length > 0 && fechaFin.ToString().Length > 0)
            {
                DateTime fecInicio = DateTime.Parse(fechaInicio, cultura, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
                DateTime fecFin = DateTime.Parse(fechaFin, cultura, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
                // Start-date filter qualified with the table name, because concesion appears in
                // both CTEs and in the riegos subquery.
                whereConcesion = whereConcesion + " concesion.fecha_inicio_uso >='" + fecInicio.ToShortDateString() + "' AND concesion.fecha_inicio_uso <= '" + fecFin.ToShortDateString() + "'";
            }

            // superficieconsumo: concessions are left-joined, so a uso's consumption is summed by
            // the GROUP BY. A uso with no concession keeps a null consumption, which the writer
            // reads as 0.
            campoBuscar = "WITH superficieconsumo as( SELECT distinct usuario.id as idusuario,usuario.apellido1, usuario.apellido2, usuario.nombre, linea_hidraulica.id as idlinea, linea_hidraulica.nombre as linea, uso_agricola.superficie as superficieagr,";
            campoBuscar+=" uso_precario.superficie as superficiepre, parcela.id as idparcela, parcela.id_catastro, uso.id as iduso, uso.tipo, sum(rel_concesion_uso.consumo_total) as consumo, unidad_gestion.nombre as unidadgestion,";
            campoBuscar+=" (parcela.sup_riego + parcela.sup_precario) as supparcela FROM";
            campoBuscar+=" uso left join uso_agricola on uso.id = uso_agricola.id_uso left join uso_precario on uso.id = uso_precario.id_uso left join";
            campoBuscar += " (rel_concesion_uso left join concesion on concesion.id=rel_concesion_uso.id_concesion ) on rel_concesion_uso.id_uso = uso.id,";
            campoBuscar+=" parcela, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica, usuario";
            campoBuscar+=" WHERE";
            campoBuscar+=" uso.id_parcela = parcela.id AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
            campoBuscar += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND";
            // The comma-joined tables and these conditions require a full hydraulic chain and one
            // of the two uso types. The final parentheses accept rows with no concession or with a
            // concession starting inside the range.
            campoBuscar += " unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND " + whereUsuario + " AND (uso.tipo = 'Agrícola' OR uso.tipo ='Precario') AND (concesion.id is null OR ("+whereConcesion;
            campoBuscar += "))";
            // The user filter is pasted in unchanged, since usuario is one of this CTE's tables.
            if (filtroUsuarios.Length > 0)
            {
                campoBuscar += " AND (" + filtroUsuarios + ")";
            }
            campoBuscar+=" GROUP BY uso.id, usuario.id, linea_hidraulica.id, linea_hidraulica.nombre, parcela.id, parcela.id_catastro, unidad_gestion.nombre, ";
            campoBuscar += "parcela.sup_riego, parcela.sup_precario, uso.tipo, uso_precario.superficie, uso_agricola.superficie ORDER BY parcela.id_catastro";

            campoBuscar += "),";
            //Subquery para recuperar el numero de riegos
            campoBuscar+=" riegos AS ( SELECT count(id) as numriegos, id_catastro, iduso FROM (";
            // riegos counts the distinct concession ids per catastro and uso within the range. The
            // inner GROUP BY removes duplicates produced by the joins, so each concession counts
            // once: a uso with concessions 11, 14 and 20 starting in the range gets numriegos 3.
            campoBuscar+=" SELECT distinct concesion.id, parcela.id_catastro, uso.id as iduso FROM";
            campoBuscar += " concesion, rel_concesion_uso, uso left join uso_agricola on uso_agricola.id_uso = uso.id left join uso_precario on uso_precario.id_uso = uso.id, parcela, rel_hidrante_parcela, punto_hidrante,";
            campoBuscar+=" secundario_toma, secundario_linea, unidad_gestion, linea_hidraulica WHERE";
            campoBuscar+=" concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND parcela.id = uso.id_parcela AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
            campoBuscar+=" rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND";
            campoBuscar+=" secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND " + whereConcesion;
            campoBuscar+=" GROUP BY concesion.id, uso.id, parcela.id_catastro order by parcela.id_catastro,uso.id ) as concesiones";
            campoBuscar+=" GROUP BY id_catastro, iduso ORDER BY id_catastro, iduso )";
            // The final select left-joins riegos by uso, so usos without concessions in the range
            // get an empty numriegos, which the writer turns into 0. Rows are ordered by user name
            // and then catastro id.
            campoBuscar += " select distinct superficieconsumo.idusuario, superficieconsumo.apellido1, superficieconsumo.apellido2, superficieconsumo.nombre, superficieconsumo.idlinea, superficieconsumo.linea, superficieconsumo.iduso,";
            campoBuscar+=" superficieconsumo.superficieagr, superficieconsumo.superficiepre, superficieconsumo.idparcela, superficieconsumo.id_catastro, superficieconsumo.consumo, riegos.numriegos, superficieconsumo.unidadgestion,";
            campoBuscar+=" superficieconsumo.supparcela, superficieconsumo.tipo FROM";
            campoBuscar+=" superficieconsumo LEFT JOIN riegos ON superficieconsumo.iduso = riegos.iduso";
            campoBuscar += " ORDER BY superficieconsumo.apellido1, superficieconsumo.apellido2, superficieconsumo.nombre, superficieconsumo.id_catastro";


            // The names under which RellenarParcelaTotalizadoPDF reads each row; linea and consumo
            // here differ from the aliases used by the concessions query.
            string camposQuery = "idusuario, apellido1, apellido2, nombre, idlinea, linea, iduso, superficieagr, superficiepre, idparcela, id_catastro, consumo, numriegos, unidadgestion, supparcela, tipo";
            
            rsQuery = database.EjecutaSelect(campoBuscar, camposQuery);

        }

        /// <summary>
        /// Método que genera el PDF de la parcela concesiones
        /// </summary>
        private void RellenarParcelaTotalizadoPDF(string cabUsuario, string infoAdicional, Int32 cupoVal)
        {
            // Walks rsQuery in order, like RellenarParcelaConcesionesPDF, but each uso gets one
            // data row: crop, surface, irrigation count, two per-hectare ratios and consumption.
            // Whenever the open table is closed, a totals row is written first through
            // writeTotalesParcelaResumen.
            int idTablaUsuario = 0;
            int idTablaLinea = 0;
            int idTablaParcela = 0;
            int idTablaTotal = 0;

            int idUsuarioActual = 0;
            int idLineaActual = 0;
            int idParcelaActual = 0;
            int idUsoActual = 0;

            // Running sums for the totals row. The two ratio totals add up each row's ratio; they
            // are not recomputed from the summed consumption and surface.
            double totalConsumoPorTabla = 0;
            double totalSuperfPorTabla = 0;
            int totalRiegosPorTabla = 0;
            double totalM3HaPorTablaRiego = 0;
            double totalM3ha = 0;

            float[] anchoColumnas;
            ArrayList dataRow;
            Hashtable registro;

            _logger.Info("Datos actuales recuperados " + rsQuery.Count);
            for (int i = 0; i < rsQuery.Count; i++)
            {
                registro = (Hashtable)rsQuery[i];
                string tipoUso = registro["tipo"].ToString();
                // Only the uso type is checked here, because the totalized query already requires
                // a full hydraulic chain, so every row has a line.
                if (tipoUso.Equals("Agrícola") || tipoUso.Equals("Precario") )
                {
                    int idUsuario = int.Parse(registro["idusuario"].ToString());
                    if (idUsuario != idUsuarioActual)
                    {
                        //hemos cambiado de usuario, ponemos a 0 tablas usadas
                        idLineaActual = 0;
                        idParcelaActual = 0;
                        idUsoActual = 0;

                        //Cerramos la tabla si hay
                        if (idTablaTotal > 0)
                        {
                            // A user change closes the open table with its totals and resets all
                            // five sums before anything of the new user is written.
                            writeTotalesParcelaResumen(idTablaTotal, totalConsumoPorTabla,
                                                          totalSuperfPorTabla,
                                                          totalRiegosPorTabla,
                                                          totalM3HaPorTablaRiego,
                                                          totalM3ha);
                            pdf_documento.CerrarTabla(idTablaTotal);
                            idTablaTotal = 0;
                            totalConsumoPorTabla = 0;
                            totalSuperfPorTabla = 0;
                            totalRiegosPorTabla = 0;
                            totalM3HaPorTablaRiego = 0;
                            totalM3ha = 0;
                        }

                        //Pintamos información del cupo
                        if (idUsuarioActual != 0)
                        {
                            _logger.Debug("RellenarParcelaConcesionesPDF Información Adicional " + infoAdicional);
                            
                            //Pintamos información del cupo
                            if (infoAdicional.Equals("cupo"))
                            {
                                _logger.Debug("Llamo a escribir cupo " + idUsuarioActual);
                                writeInfoCupo(idUsuarioActual, cupoVal);
                            }
                            // For each user after the first, the previous user's quota block is
                            // written when requested, followed by a new page and the medium font.
                            pdf_documento.NuevaPagina();
                            pdf_documento.SetTamanyoFuenteMedia();
                        }


                        idUsuarioActual = idUsuario;
                        //creamos la tabla de usuario
                        idTablaUsuario = pdf_documento.CrearTabla(1);

                        //Pintamos el nombre del usuario
                        
                        string nombreUsuario = registro["apellido1"].ToString() + " " + registro["apellido2"].ToString() + " " + registro["nombre"].ToString();
                        dataRow = new ArrayList();
                        // Unlike the concessions variant, no colour is set here, so the user cell
                        // uses whatever background the document last had.
                        dataRow.Add(pdf_documento.CrearDatosCelda(cabUsuario + " ", nombreUsuario));
                        pdf_documento.CrearCeldasSinBorde(idTablaUsuario, dataRow);
                        pdf_documento.CerrarTabla(idTablaUsuario);
                    }
                    //comprobamos que la linea ha cambiado
                    int idLinea = int.Parse(registro["idlinea"].ToString());
                    // A line change closes the open table with its totals, then writes the unit
                    // and line header read from this row's unidadgestion and linea columns.
                    if (idLinea != idLineaActual)
                    {
                        idParcelaActual = 0;
                        idUsoActual = 0;

                        if (idTablaTotal > 0)
                        {
                            writeTotalesParcelaResumen(idTablaTotal, totalConsumoPorTabla,
                                                          totalSuperfPorTabla,
                                                          totalRiegosPorTabla,
                                                          totalM3HaPorTablaRiego,
                                                          totalM3ha);
                            pdf_documento.CerrarTabla(idTablaTotal);
                            idTablaTotal = 0;
                            totalConsumoPorTabla = 0;
                            totalSuperfPorTabla = 0;
                            totalRiegosPorTabla = 0;
                            totalM3HaPorTablaRiego = 0;
                            totalM3ha = 0;
                        }


                        idLineaActual = idLinea;
                        //creamos la tabla de línea
                        idTablaLinea = pdf_documento.CrearTabla(2);
                        anchoColumnas = new float[2] { 30, 70 };
                        pdf_documento.setAnchoDeColumnasTabla(idTablaLinea, anchoColumnas);
                        //Pintamos las cabeceras y la información de la línea
                        dataRow = new ArrayList();
                        dataRow.Add(pdf_documento.CrearDatosCelda(CabUG + " ", registro["unidadgestion"].ToString()));
                        dataRow.Add(pdf_documento.CrearDatosCelda(CabLinea + " ", registro["linea"].ToString()));
                        pdf_documento.CrearCeldasSinBorde(idTablaLinea, dataRow);

                        pdf_documento.CerrarTabla(idTablaLinea);
                    }
                    //comprobamos que la parcela ha cambiado
                    int idParcela = int.Parse(registro["idparcela"].ToString());
                    // A parcela change closes the open table, then prints the catastro id and the
                    // parcela surface.
                    if (idParcela != idParcelaActual)
                    {
                        idUsoActual = 0;

                        if (idTablaTotal > 0)
                        {
                            writeTotalesParcelaResumen(idTablaTotal, totalConsumoPorTabla,
                                                          totalSuperfPorTabla,
                                                          totalRiegosPorTabla,
                                                          totalM3HaPorTablaRiego,
                                                          totalM3ha);
                            pdf_documento.CerrarTabla(idTablaTotal);
                            idTablaTotal = 0;
                            totalConsumoPorTabla = 0;
                            totalSuperfPorTabla = 0;
                            totalRiegosPorTabla = 0;
                            totalM3HaPorTablaRiego = 0;
                            totalM3ha = 0;
                        }

                        idParcelaActual = idParcela;
                        //creamos la tabla de parcela
                        idTablaParcela = pdf_documento.CrearTabla(2);
                        anchoColumnas = new float[2] { 30, 70 };
                        pdf_documento.setAnchoDeColumnasTabla(idTablaParcela, anchoColumnas);
                        //Pintamos las cabeceras y la información de la parcela
                        double supParcela = double.Parse(registro["supparcela"].ToString());
                        // The parcela surface is the riego plus precario sum from SQL, shown with
                        // four decimals.
                        dataRow = new ArrayList();
                        dataRow.Add(pdf_documento.CrearDatosCelda(CabParcela + " ", registro["id_catastro"].ToString()));
                        dataRow.Add(pdf_documento.CrearDatosCelda(CabSuperficie + " ", supParcela.ToString("#,0.0000", cultura)));
                        pdf_documento.CrearCeldasSinBorde(idTablaParcela, dataRow);
                        pdf_documento.CerrarTabla(idTablaParcela);
                    }
                    //comprobamos que el uso ha cambiado
                    int idUso = int.Parse(registro["iduso"].ToString());
                    // superficie and stringCultivos start at 0 and empty. They are filled only
                    // inside the branch that opens a new table for a changed uso, and the data row
                    // below uses whatever they hold.
                    double superficie = 0;
                    string stringCultivos="";
                    if (idUso != idUsoActual)
                    {
                        if (idTablaTotal > 0)
                        {
                            writeTotalesParcelaResumen(idTablaTotal, totalConsumoPorTabla,
                                                          totalSuperfPorTabla,
                                                          totalRiegosPorTabla,
                                                          totalM3HaPorTablaRiego,
                                                          totalM3ha);
                            pdf_documento.CerrarTabla(idTablaTotal);
                            idTablaTotal = 0;
                            totalConsumoPorTabla = 0;
                            totalSuperfPorTabla = 0;
                            totalRiegosPorTabla = 0;
                            totalM3HaPorTablaRiego = 0;
                            totalM3ha = 0;
                        }

                        //Creamos la tabla del uso
                        //Información del cultivo
                        //suponemos que usamos la superficie exacta que se detalla en uso agrícola

                        if(registro["tipo"].ToString().Equals("Precario"))
                        {
                            // Precario usos read the precario surface and all others the
                            // agricultural one, as in the concessions writer.
                            superficie = double.Parse(registro["superficiepre"].ToString());
                        }
                        else 
                        {
                            superficie = double.Parse(registro["superficieagr"].ToString());
                        }

                        UsoCultivoManager cultivos = new UsoCultivoManager();
                        stringCultivos = cultivos.GetStringCultivosUso(idUso.ToString(), registro["tipo"].ToString());
                        //Creamos la tabla de recogida de datos para cada uso
                        //Tenemos que pintar:
                        //Cultivo/Superficie/Nº Riegos/m3/ha/riego/m3/ha/Consumo Total
                        idTablaTotal = pdf_documento.CrearTabla(6);
                        // The same six relative widths as the concession tables, so both report
                        // kinds share a layout.
                        anchoColumnas = new float[6] { 30, 17, 12, 15, 11, 16 };
                        pdf_documento.setAnchoDeColumnasTabla(idTablaTotal, anchoColumnas);

                        
                        totalConsumoPorTabla = 0;
                        totalSuperfPorTabla = 0;
                        totalRiegosPorTabla = 0;
                        totalM3HaPorTablaRiego = 0;
                        totalM3ha = 0;
                        dataRow = new ArrayList();
                        dataRow.Add(pdf_documento.CrearDatosCelda(CabCultivo, ""));
                        dataRow.Add(pdf_documento.CrearDatosCelda(CabSuperficie, ""));
                        dataRow.Add(pdf_documento.CrearDatosCelda(CabRiegos, ""));
                        dataRow.Add(pdf_documento.CrearDatosCelda(CabM3HaRiego, ""));
                        dataRow.Add(pdf_documento.CrearDatosCelda(CabM3ha, ""));
                        dataRow.Add(pdf_documento.CrearDatosCelda(CabConsumoTotal, ""));
                        // The heading row is drawn with a bottom border, so the data rows sit
                        // beneath a rule.
                        pdf_documento.UltimasCeldasBordeAbajo(idTablaTotal, dataRow);

                    }
                    //Rellenamos los datos de la tabla idUsoActual
                    double consumo = 0;
                    int numRiegos = 0;
                    double m3HaRiego = 0;
                    double m3Ha = 0;
                    // An empty consumption or irrigation count, from a uso without concessions in
                    // the range, is read as 0.
                    if (registro["consumo"].ToString().Length > 0)
                        consumo = double.Parse(registro["consumo"].ToString());
                    if (registro["numriegos"].ToString().Length > 0)
                        numRiegos = int.Parse(registro["numriegos"].ToString());
                    // m3HaRiego is consumption per hectare, and m3Ha is that figure divided by the
                    // number of irrigations when there is at least one. 3000 m3 over 1.5 ha gives
                    // 2000, and with 4 irrigations 500. The row prints m3Ha under CabM3HaRiego and
                    // m3HaRiego under CabM3ha.
                    m3HaRiego = consumo / superficie;
                    if (numRiegos > 0)
                        m3Ha = m3HaRiego / numRiegos;


                    // Every row adds into the open table's sums, including the per-row ratios.
                    totalConsumoPorTabla += consumo;
                    totalSuperfPorTabla += superficie;
                    totalRiegosPorTabla += numRiegos;
                    totalM3HaPorTablaRiego += m3Ha;
                    totalM3ha += m3HaRiego;


                    dataRow = new ArrayList();
                    dataRow.Add(pdf_documento.CrearDatosCelda(stringCultivos));
                    dataRow.Add(pdf_documento.CrearDatosCelda(superficie.ToString("#,0.0000", cultura)));
                    dataRow.Add(pdf_documento.CrearDatosCelda(numRiegos.ToString("#,0", cultura)));
                    dataRow.Add(pdf_documento.CrearDatosCelda(m3Ha.ToString("#,0.00", cultura)));
                    dataRow.Add(pdf_documento.CrearDatosCelda(m3HaRiego.ToString("#,0.00", cultura)));
                    dataRow.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0.00", cultura)));
                    pdf_documento.CrearCeldasSinBorde(idTablaTotal, dataRow);
                }
            }
            // After the loop the last table gets its totals row and the last user gets a quota
            // block. If no row passed the filter, both are skipped.
            if (idTablaTotal > 0)
            {
                //Pintamos la última tabla
                writeTotalesParcelaResumen(idTablaTotal, totalConsumoPorTabla,
                                                          totalSuperfPorTabla,
                                                          totalRiegosPorTabla,
                                                          totalM3HaPorTablaRiego,
                                                          totalM3ha);
                pdf_documento.CerrarTabla(idTablaTotal);

                _logger.Debug("RellenarParcelaConcesionesPDF Información Adicional " + infoAdicional);

                //Pintamos información del cupo
                if (infoAdicional.Equals("cupo"))
                {
                    _logger.Debug("Llamo a escribir cupo " + idUsuarioActual);
                    writeInfoCupo(idUsuarioActual, cupoVal);
                }
                pdf_documento.SetTamanyoFuenteMedia();
            }

        }

        /// <summary>
        /// Appends the totals row to an open six-column table: CabTotal, summed surface, summed
        /// irrigations, the two summed ratios in the order of their parameters, and summed
        /// consumption. PrimerasCeldasBordeArriba draws it under a top border. Both callers pass
        /// the per-irrigation sum fourth and the per-hectare sum fifth, matching their data
        /// columns.
        /// </summary>
        private void writeTotalesParcelaResumen(int idTabla, double consumoTotal, double superficieTotal, int riegosTotal, double m3HaRiegoTotal, double m3HaTotal)
        {
            ArrayList dataRow = new ArrayList();
            dataRow.Add(pdf_documento.CrearDatosCelda(CabTotal, ""));
            dataRow.Add(pdf_documento.CrearDatosCelda(superficieTotal.ToString("#,0.0000", cultura)));
            dataRow.Add(pdf_documento.CrearDatosCelda(riegosTotal.ToString("#,0", cultura)));
            dataRow.Add(pdf_documento.CrearDatosCelda(m3HaRiegoTotal.ToString("#,0.00", cultura)));
            dataRow.Add(pdf_documento.CrearDatosCelda(m3HaTotal.ToString("#,0.00", cultura)));
            dataRow.Add(pdf_documento.CrearDatosCelda(consumoTotal.ToString("#,0.00", cultura)));
            pdf_documento.PrimerasCeldasBordeArriba(idTabla, dataRow);
        }

        /// <summary>
        /// Método que agrupa todos los datos de la consulta en línea.concesión.cultivos
        /// </summary>
        private void AgruparDatosEnLineaConcesiones()
        {
            // Folds rsQuery into datosLineaConcesiones, merging usos of the same user and line
            // that share a crop text. Their surfaces add into one CultivosConcesiones, and rows
            // for the same concession id add surface, hours and consumption into one entry. The
            // three branches (new user, new line, existing line) repeat the same surface,
            // concession parsing and insertion steps.
            int idUsuario = 0;
            int idLinea = 0;

            //Creamos todo el árbol de datos necesarios
            datosLineaConcesiones = new Dictionary<int, object>();

            Hashtable registro;
            Dictionary<int, Object> hashLinea = new Dictionary<int, Object>();
            // CultivosConcesiones is used through its sup and concesiones members; these two
            // variables point at the current user's line level and crop level.
            Dictionary<string, CultivosConcesiones> hashUso = new Dictionary<string, CultivosConcesiones>();
            Dictionary<int, Object> concesiones;
            Hashtable datosConcesion;
            // Usos whose surface has already been counted. The list is shared across all users, so
            // a uso adds its surface to its crop only on its first row, even when it has several
            // concessions.
            List<int> listaUsos = new List<int>();
            _logger.Debug("AgruparDatosEnLineaConcesiones");

            string tipoUso = "";
            for (int i = 0; i < rsQuery.Count; i++)
            {
                registro = (Hashtable)rsQuery[i];
                tipoUso = registro["tipo"].ToString();
                _logger.Debug("Antes del if " + registro["idlinea"].ToString().Length);
                // The same filter as the parcela writer: only Agrícola and Precario usos with a
                // hydraulic line enter the tree.
                if ((tipoUso.Equals("Agrícola") || tipoUso.Equals("Precario") ) && registro["idlinea"].ToString().Length > 0)
                {

                    idUsuario = Convert.ToInt32(registro["idusuario"].ToString());
                    idLinea = Convert.ToInt32(registro["idlinea"].ToString());

                    _logger.Debug("Empiezo bucle " + idUsuario + " " + idLinea);

                    if (datosLineaConcesiones.ContainsKey(idUsuario))
                    {
                        
                        //El usuario ya existe en la tabla, tenemos que ver si ya tenemos la línea o hay que crearla
                        hashLinea = (Dictionary<int, Object>)datosLineaConcesiones[idUsuario];
                        // The user already exists; check whether this line has been seen for that
                        // user.
                        if (hashLinea.ContainsKey(idLinea))
                        {
                            //Si entra, significa que ya hay una línea creada para este usuario
                            hashUso = (Dictionary<string, CultivosConcesiones>)hashLinea[idLinea];
                            
                            int idUso = int.Parse(registro["iduso"].ToString());
                            UsoCultivoManager cultivos = new UsoCultivoManager();
                            string stringCultivos = cultivos.GetStringCultivosUso(idUso.ToString(), registro["tipo"].ToString());

                            // The crop text, not the uso id, is the key, so two usos of the same
                            // line with identical crop text share one entry and one table in the
                            // report.
                            if (hashUso.ContainsKey(stringCultivos))
                            {
                                _logger.Debug("Cultivo Existe " + stringCultivos);
                                concesiones = hashUso[stringCultivos].concesiones;

                                int idConcesion = 0;
                                // Rows without a concession keep id 0, so all concession-less usos
                                // of one crop share a single entry keyed 0.
                                if (registro["idconcesion"].ToString().Length > 0)
                                {
                                    idConcesion =  int.Parse(registro["idconcesion"].ToString());
                                }


                                 double superficie = 0;

                                 if(tipoUso.Equals("Agrícola"))
                                 {
                                    superficie = double.Parse(registro["superficieagr"].ToString());
                                 }
                                 else
                                 {
                                    superficie = double.Parse(registro["superficiepre"].ToString());
                                 }

                                 // Example: uso 12 with 1.5 ha and two concessions gives two rows.
                                 // The first adds 1.5 to the crop surface, the second finds 12 in
                                 // listaUsos and adds nothing, while each concession entry still
                                 // records 1.5.
                                 if(!listaUsos.Contains(idUso))
                                 {
                                    hashUso[stringCultivos].sup += superficie;
                                    listaUsos.Add(idUso);
                                 }

                                //recuperamos los datos de la concesion
                                System.Nullable<DateTime> fecha = null;
                                // fecha stays null for concession-less rows, and
                                // RellenarLineaConcesionesPDF prints a blank date in that case.
                                double caudalLitros = 0;
                                double caudalMetros = 0;
                                double horas = 0;
                                double consumo = 0;

                                if (registro["fecha_inicio_uso"].ToString().Length > 0)
                                {
                                    fecha = DateTime.Parse(registro["fecha_inicio_uso"].ToString());
                                    // Flows are converted here, times 1000 for litres and times
                                    // 86400 for the daily cubic metres, so the writer only formats
                                    // them.
                                    caudalLitros = (double.Parse(registro["caudal_concedido"].ToString()) * 1000);
                                    caudalMetros = (double.Parse(registro["caudal_concedido"].ToString()) * 24 * 3600);
                                    horas += (int.Parse(registro["dias_uso"].ToString()) * 24 + double.Parse(registro["horas_uso"].ToString()));
                                    consumo += double.Parse(registro["consumo_total"].ToString());
                                }

                                // For a concession already listed under this crop, the date and
                                // flows of the first row are kept, and only surface, hours and
                                // consumption accumulate.
                                if (concesiones.ContainsKey(idConcesion))
                                {
                                    _logger.Debug("Concesion Existe " + idConcesion + " sup " + superficie);
                                    //La concesion ya existe, le añadimos la cantidad de superficie que le falta
                                    datosConcesion = (Hashtable)concesiones[idConcesion];
                                    double sup = (double)datosConcesion["superficie"];
                                    datosConcesion["superficie"] = sup + superficie;
                                    double curhoras = (double)datosConcesion["horas"];
                                    datosConcesion["horas"] = curhoras + horas;
                                    double consumoActual = (double)datosConcesion["consumo"];
                                    datosConcesion["consumo"] = consumoActual + consumo;

                                }
                                else
                                {
                                    //La concesion no existe, tenemos que añadirla y añadirle al cultivo 
                                    //la superficie que tiene este uso
                                    _logger.Debug("Añadir Concesion " + idConcesion + " sup " + superficie);
                                    // New concession entry. Names, unit and line are copied into
                                    // it because the writer reads the user and line headers from
                                    // the first concession it meets.
                                    datosConcesion = new Hashtable();
                                    concesiones.Add(idConcesion, datosConcesion);
                                    datosConcesion.Add("superficie", superficie);
                                    datosConcesion.Add("fecha", fecha);
                                    datosConcesion.Add("caudalLitros", caudalLitros);
                                    datosConcesion.Add("caudalMetros", caudalMetros);
                                    datosConcesion.Add("horas", horas);
                                    datosConcesion.Add("consumo", consumo);
                                    datosConcesion.Add("apellido1", registro["apellido1"].ToString());
                                    datosConcesion.Add("apellido2", registro["apellido2"].ToString());
                                    datosConcesion.Add("nombre", registro["nombre"].ToString());
                                    datosConcesion.Add("unidadgestion", registro["unidadgestion"].ToString());
                                    datosConcesion.Add("linea", registro["lineahidraulica"].ToString());
                                }

                            }
                            else 
                            {
                                
                                    //El uso no existe, lo añadimos al árbol y lo creamos
                                    _logger.Debug("Añadir Cultivo " + stringCultivos);
                                    // First uso with this crop text on this line: the crop is
                                    // added with surface 0, and the uso's surface is then counted
                                    // once through listaUsos.
                                    CultivosConcesiones cultivoConcesiones = new CultivosConcesiones();
                                    cultivoConcesiones.sup = 0;
                                    cultivoConcesiones.concesiones = new Dictionary<int, Object>();
                                    concesiones = cultivoConcesiones.concesiones;
                                    hashUso.Add(stringCultivos, cultivoConcesiones);

                                    double superficie = 0;

                                    if (tipoUso.Equals("Agrícola"))
                                    {
                                        superficie = double.Parse(registro["superficieagr"].ToString());
                                    }
                                    else
                                    {
                                        superficie = double.Parse(registro["superficiepre"].ToString());
                                    }

                                    if (!listaUsos.Contains(idUso))
                                    {
                                        cultivoConcesiones.sup += superficie;
                                        listaUsos.Add(idUso);
                                    }

                                    //recuperamos los datos de la concesion
                                    System.Nullable<DateTime> fecha = null;
                                    double caudalLitros = 0;
                                    double caudalMetros = 0;
                                    double horas = 0;
                                    double consumo = 0;

                                    if (registro["fecha_inicio_uso"].ToString().Length > 0)
                                    {
                                        fecha = DateTime.Parse(registro["fecha_inicio_uso"].ToString());
                                        caudalLitros = (double.Parse(registro["caudal_concedido"].ToString()) * 1000);
                                        caudalMetros = (double.Parse(registro["caudal_concedido"].ToString()) * 24 * 3600);
                                        horas += (int.Parse(registro["dias_uso"].ToString()) * 24 + double.Parse(registro["horas_uso"].ToString()));
                                        consumo += double.Parse(registro["consumo_total"].ToString());
                                    }

                                    int idConcesion = 0;
                                    if (registro["idconcesion"].ToString().Length > 0)
                                    {
                                        idConcesion = int.Parse(registro["idconcesion"].ToString());
                                    }
                                    datosConcesion = new Hashtable();
                                    _logger.Debug("Añadir Concesion Nuevo Cultivo " + idConcesion + " sup " + superficie);
                                    concesiones.Add(idConcesion, datosConcesion);
                                    datosConcesion.Add("superficie", superficie);
                                    datosConcesion.Add("fecha", fecha);
                                    datosConcesion.Add("caudalLitros", caudalLitros);
                                    datosConcesion.Add("caudalMetros", caudalMetros);
                                    datosConcesion.Add("horas", horas);
                                    datosConcesion.Add("consumo", consumo);
                                    datosConcesion.Add("apellido1", registro["apellido1"].ToString());
                                    datosConcesion.Add("apellido2", registro["apellido2"].ToString());
                                    datosConcesion.Add("nombre", registro["nombre"].ToString());
                                    datosConcesion.Add("unidadgestion", registro["unidadgestion"].ToString());
                                    datosConcesion.Add("linea", registro["lineahidraulica"].ToString());

                            }
                        }
                        else 
                        {
                            _logger.Debug("Añadir Linea");
                            //creamos un hash uso nuevo
                            hashUso = new Dictionary<string, CultivosConcesiones>();
                            // New line for an existing user: the crop dictionary is linked into
                            // the line first, then the first crop and its first concession are
                            // added.
                            CultivosConcesiones cultivoConcesiones = new CultivosConcesiones();
                            cultivoConcesiones.sup = 0;
                            cultivoConcesiones.concesiones = new Dictionary<int, Object>();
                            hashLinea.Add(idLinea, hashUso);
                            //recuperamos el cultivo
                            int idUso = int.Parse(registro["iduso"].ToString());
                            UsoCultivoManager cultivos = new UsoCultivoManager();
                            string stringCultivos = cultivos.GetStringCultivosUso(idUso.ToString(), registro["tipo"].ToString());

                            concesiones = cultivoConcesiones.concesiones;
                            hashUso.Add(stringCultivos, cultivoConcesiones);

                                    double superficie = 0;

                                    if (tipoUso.Equals("Agrícola"))
                                    {
                                        superficie = double.Parse(registro["superficieagr"].ToString());
                                    }
                                    else
                                    {
                                        superficie = double.Parse(registro["superficiepre"].ToString());
                                    }

                                    // The same once-per-uso rule applies here. A uso already
                                    // counted under another line keeps this new crop's surface at
                                    // 0.
                                    if (!listaUsos.Contains(idUso))
                                    {
                                        cultivoConcesiones.sup += superficie;
                                        listaUsos.Add(idUso);
                                    }

                                    //recuperamos los datos de la concesion
                                    System.Nullable<DateTime> fecha = null;
                                    double caudalLitros = 0;
                                    double caudalMetros = 0;
                                    double horas = 0;
                                    double consumo = 0;

                                    if (registro["fecha_inicio_uso"].ToString().Length > 0)
                                    {
                                        fecha = DateTime.Parse(registro["fecha_inicio_uso"].ToString());
                                        caudalLitros = (double.Parse(registro["caudal_concedido"].ToString()) * 1000);
                                        caudalMetros = (double.Parse(registro["caudal_concedido"].ToString()) * 24 * 3600);
                                        horas += (int.Parse(registro["dias_uso"].ToString()) * 24 + double.Parse(registro["horas_uso"].ToString()));
                                        consumo += double.Parse(registro["consumo_total"].ToString());
                                    }

                                    int idConcesion = 0;
                                    if (registro["idconcesion"].ToString().Length > 0)
                                    {
                                        idConcesion = int.Parse(registro["idconcesion"].ToString());
                                    }
                                    
                                    datosConcesion = new Hashtable();
                                    concesiones.Add(idConcesion, datosConcesion);
                                    datosConcesion.Add("superficie", superficie);
                                    datosConcesion.Add("fecha", fecha);
                                    datosConcesion.Add("caudalLitros", caudalLitros);
                                    datosConcesion.Add("caudalMetros", caudalMetros);
                                    datosConcesion.Add("horas", horas);
                                    datosConcesion.Add("consumo", consumo);
                                    datosConcesion.Add("apellido1", registro["apellido1"].ToString());
                                    datosConcesion.Add("apellido2", registro["apellido2"].ToString());
                                    datosConcesion.Add("nombre", registro["nombre"].ToString());
                                    datosConcesion.Add("unidadgestion", registro["unidadgestion"].ToString());
                                    datosConcesion.Add("linea", registro["lineahidraulica"].ToString());

                        }
                    }
                    else
                    {
                        _logger.Debug("No existe usuario en el hashtable 1 nivel");
                        // First row of a user: all levels are built at once. The else-if on
                        // tipoUso would leave surface 0 for other types, but the filter at the top
                        // admits only these two.
                        hashLinea = new Dictionary<int, Object>();
                        //El usuario no existe todavía en nuestra estructura de datos, por lo tanto tenemos que añadir todos
                        datosLineaConcesiones.Add(idUsuario,hashLinea);
                        hashUso = new Dictionary<string, CultivosConcesiones>();
                        CultivosConcesiones cultivoConcesiones = new CultivosConcesiones();
                        cultivoConcesiones.sup = 0;
                        cultivoConcesiones.concesiones = new Dictionary<int, Object>();
                        hashLinea.Add(idLinea, hashUso);
                        tipoUso = registro["tipo"].ToString();
                        int idUso = int.Parse(registro["iduso"].ToString());
                        UsoCultivoManager cultivos = new UsoCultivoManager();
                        string stringCultivos = cultivos.GetStringCultivosUso(idUso.ToString(), registro["tipo"].ToString());
                        _logger.Debug("Recuperados cultivos uso");
                        concesiones = cultivoConcesiones.concesiones;
                        hashUso.Add(stringCultivos, cultivoConcesiones);
                        _logger.Debug("Antes recuperar superficie");
                        double superficie = 0;

                        if (tipoUso.Equals("Agrícola"))
                        {
                            superficie = double.Parse(registro["superficieagr"].ToString());
                        }
                        else if (tipoUso.Equals("Precario"))
                        {
                            superficie = double.Parse(registro["superficiepre"].ToString());
                        }

                        // The uso's surface is added to the new crop unless this uso was already
                        // counted earlier in the walk.
                        if (!listaUsos.Contains(idUso))
                        {
                            cultivoConcesiones.sup += superficie;
                            listaUsos.Add(idUso);
                        }

                        _logger.Debug("antes recuperar datos");
                       
                        //recuperamos los datos de la concesion
                        System.Nullable<DateTime> fecha = null;
                        double caudalLitros = 0;
                        double caudalMetros = 0;
                        double horas = 0;
                        double consumo = 0;

                        if (registro["fecha_inicio_uso"].ToString().Length > 0)
                        {
                            fecha = DateTime.Parse(registro["fecha_inicio_uso"].ToString());
                            caudalLitros = (double.Parse(registro["caudal_concedido"].ToString()) * 1000);
                            caudalMetros = (double.Parse(registro["caudal_concedido"].ToString()) * 24 * 3600);
                            horas += (int.Parse(registro["dias_uso"].ToString()) * 24 + double.Parse(registro["horas_uso"].ToString()));
                            consumo += double.Parse(registro["consumo_total"].ToString());
                        }

                        _logger.Debug("antes recuperar idconcesion");
                        // A missing concession id keeps 0, matching the key used in the other
                        // branches.
                        int idConcesion = 0;
                        if (registro["idconcesion"].ToString().Length > 0)
                        {
                            idConcesion = int.Parse(registro["idconcesion"].ToString());
                        }
                        _logger.Debug("antes generar hastable con datos concesion");
                        datosConcesion = new Hashtable();
                        concesiones.Add(idConcesion, datosConcesion);
                        datosConcesion.Add("superficie", superficie);
                        datosConcesion.Add("fecha", fecha);
                        datosConcesion.Add("caudalLitros", caudalLitros);
                        datosConcesion.Add("caudalMetros", caudalMetros);
                        datosConcesion.Add("horas", horas);
                        datosConcesion.Add("consumo", consumo);

                       _logger.Debug("A mitad de rellenar datos concesion");
                        datosConcesion.Add("apellido1", registro["apellido1"].ToString());
                        datosConcesion.Add("apellido2", registro["apellido2"].ToString());
                        datosConcesion.Add("nombre", registro["nombre"].ToString());
                        datosConcesion.Add("unidadgestion", registro["unidadgestion"].ToString());
                        datosConcesion.Add("linea", registro["lineahidraulica"].ToString());
                         _logger.Debug("rellenados los datos de la concesion");
                    }
                }
            }
        }

        /// <summary>
        /// Método que genera el PDF de la linea concesiones
        /// </summary>
        private void RellenarLineaConcesionesPDF(string cabUsuario, string verCaudal, string infoAdicional, Int32 cupoVal)
        {
            // Walks the concessions tree in dictionary enumeration order. For each user it writes
            // a name header, after writing the previous user's quota block and a new page. Each
            // line gets a unit and line header, and each crop a crop/surface table and a
            // six-column table of concession rows. Flags record which headers were already printed
            // for the current user, line and crop.
            int idTablaUsuario = 0;
            int idTablaLinea = 0;
            int idTablaCultivo = 0;
            int idTablaTotal = 0;

            bool idUsuarioIngresado = false;
            bool idLineaIngresado = false;
            bool idUsoIngresado = false;
            bool idCabIngresado = false;
            bool idflagCupo=false;


            // consumoTotalLinea is reset only when a total is written, which happens on a line or
            // user change and at the end. The figure therefore covers every crop of a line rather
            // than a single crop table.
            double consumo = 0;
            double consumoTotalLinea = 0;
            double supTotalCultivo=0;


            float[] anchoColumnas;
            Hashtable registro;
            ArrayList dataRow;

            // idCupo remembers the user whose quota block is pending until the next user starts or
            // the walk ends.
            int idCupo = 0;

            _logger.Info("Datos actuales recuperados " + datosLineaConcesiones.Count);

            foreach(KeyValuePair<int, Object> hashUsuario in datosLineaConcesiones)
            {
               //Si estamos en otro usuario.. seteamos las variables
               idUsuarioIngresado = false;
                   //creamos la tabla de usuario
               _logger.Debug("Encontrado usuario en datosLineaConcesiones con id " + hashUsuario.Key);

               
               foreach(KeyValuePair<int, Object> hashLinea in (Dictionary<int, Object>)hashUsuario.Value)
               {
                   idLineaIngresado = false;
                   _logger.Debug("Encontrado linea en datosLineaConcesiones con id " + hashLinea.Key);
                   foreach(KeyValuePair<string, CultivosConcesiones> hashUso in (Dictionary<string, CultivosConcesiones>)hashLinea.Value)
                   {
                       idUsoIngresado = false;
                       idCabIngresado = false;
                       _logger.Debug("Encontrado cultivo en datosLineaConcesiones con nombre " + hashUso.Key);
                       foreach(KeyValuePair<int, Object> cons in hashUso.Value.concesiones)
                       {
                           registro = (Hashtable)cons.Value;
                           _logger.Debug("Encontrada concesion en datosLineaConcesiones con id " + cons.Key);
                           // The crop's summed surface, taken from the CultivosConcesiones that
                           // holds this concession.
                           supTotalCultivo=hashUso.Value.sup;


                           //Mientras hayamos ingresado un nuevo usuario seteamos
                           if (!idUsuarioIngresado)
                           {
                               // When a new user starts, the previous user's last concession table
                               // is closed with its line total first.
                               if(idTablaTotal>0){
                                   writeTotalConsumoConcesion(idTablaTotal, consumoTotalLinea);
                                   pdf_documento.CerrarTabla(idTablaTotal);
                                   idTablaTotal = 0;
                                   consumoTotalLinea = 0.0;                                   
                               }
                               // idflagCupo is false only before the first user, so the first user
                               // writes on the page already open and no quota block precedes it.
                               if (idflagCupo)
                               {
                                   
                                   _logger.Debug("RellenarLineaConcesionesPDF Información Adicional " + infoAdicional);

                                   //Pintamos información del cupo
                                   if (infoAdicional.Equals("cupo"))
                                   {
                                       _logger.Debug("Llamo a escribir cupo " + idCupo.ToString());                                
                                       writeInfoCupo(idCupo, cupoVal);
                                   }
                                   pdf_documento.NuevaPagina();
                                   pdf_documento.SetTamanyoFuenteMedia();
                               }
                               
                               // The footer is told which user the following pages belong to
                               // before that user's header is written.
                               pie.setIdentifier(hashUsuario.Key);
                               idTablaUsuario = pdf_documento.CrearTabla(1);
                               idCupo = hashUsuario.Key;

                               //Pintamos el nombre del usuario
                               string nombreUsuario = registro["apellido1"].ToString() + " " + registro["apellido2"].ToString() + " " + registro["nombre"].ToString();
                               // The names come from the first concession entry of the user's
                               // first line and crop, where the grouping copied them.
                               pdf_documento.SetColorCelda("gris");
                               dataRow = new ArrayList();
                               dataRow.Add(pdf_documento.CrearDatosCelda(cabUsuario+" ", nombreUsuario));
                               
                               pdf_documento.CrearCeldasSinBorde(idTablaUsuario, dataRow);
                               pdf_documento.CerrarTabla(idTablaUsuario);
                               pdf_documento.SetColorCelda("blanco");
                               idUsuarioIngresado = true;
                               idflagCupo = true;
                           }
                           
                           //comprobamos que la linea ha cambiado
                           if(!idLineaIngresado)
                           {
                               
                                // A line change inside the same user also closes the open table
                                // with the running total before the line header is printed.
                                if (idTablaTotal > 0)
                                {
                                    writeTotalConsumoConcesion(idTablaTotal, consumoTotalLinea);
                                    pdf_documento.CerrarTabla(idTablaTotal);
                                    idTablaTotal = 0;
                                    consumoTotalLinea = 0;
                                }

                               
                               idTablaLinea = pdf_documento.CrearTabla(2);
                               anchoColumnas = new float[2] { 30, 70 };
                               pdf_documento.setAnchoDeColumnasTabla(idTablaLinea, anchoColumnas);
                               
                               //Pintamos las cabeceras y la información de la línea
                              
                               pdf_documento.SetColorCelda("gris");
                               dataRow = new ArrayList();
                               dataRow.Add(pdf_documento.CrearDatosCelda(CabUG+ " ", registro["unidadgestion"].ToString()));
                               dataRow.Add(pdf_documento.CrearDatosCelda( CabLinea + " ", registro["linea"].ToString()));
                               pdf_documento.CrearCeldasSinBorde(idTablaLinea, dataRow);
                               pdf_documento.CerrarTabla(idTablaLinea);
                               pdf_documento.SetColorCelda("blanco");
                               idLineaIngresado = true;

                               
                           }

                           //Tabla del cultivo con su superficie
                           if (!idUsoIngresado)
                           {
                               // A crop change closes the previous crop's concession table without
                               // a total. The total appears only at the end of the line's last
                               // crop table, so crops with 300 and 200 on one line give a single
                               // total of 500 under the second.
                               if (idTablaTotal>0)
                               {
                                   pdf_documento.CerrarTabla(idTablaTotal);
                                   idTablaTotal = 0;
                               }
                               // Two-column crop table: a heading row with "Cultivo" and the
                               // surface label, then the crop text and its summed surface, closed
                               // with a bottom border.
                               idTablaCultivo = pdf_documento.CrearTabla(2);
                               dataRow = new ArrayList();
                                dataRow.Add(pdf_documento.CrearDatosCelda("Cultivo",""));
                                dataRow.Add(pdf_documento.CrearDatosCelda(CabSuperficie + " ",""));
                                pdf_documento.CrearCeldasSinBorde(idTablaCultivo,dataRow);
                                dataRow = new ArrayList();
                                dataRow.Add(pdf_documento.CrearDatosCelda(hashUso.Key.ToString()));
                                dataRow.Add(pdf_documento.CrearDatosCelda(supTotalCultivo.ToString("#,0.0000", cultura)));
                                pdf_documento.UltimasCeldasBordeAbajo(idTablaCultivo,dataRow);
                                pdf_documento.CerrarTabla(idTablaCultivo);
                                idUsoIngresado = true;
                           }

                           // idCabIngresado is reset per crop, so each crop gets its own
                           // concession table and heading row.
                           if (!idCabIngresado)
                           {
                                idTablaTotal = pdf_documento.CrearTabla(6);
                                anchoColumnas = new float[6] { 30, 17, 12, 15, 11, 16 };
                                pdf_documento.setAnchoDeColumnasTabla(idTablaTotal, anchoColumnas);

                                
                                string campoCaudalLitros ="";
                                string campoCaudalMetros ="";

                                
                                // Same choice of flow headings as the parcela writer. Hidden
                                // headings stay as empty cells so the six columns keep their
                                // widths.
                                switch (verCaudal)
                                {
                                    case "todos":
                                        campoCaudalLitros = CabCaudalLitros;
                                        campoCaudalMetros = CabCaudalMetros;
                                        break;
                                    case "m3x24h":
                                        campoCaudalMetros = CabCaudalMetros;
                                        break;
                                    case "lxs":
                                        campoCaudalLitros = CabCaudalLitros;
                                        break;
                                    default:
                                        campoCaudalLitros = CabCaudalLitros;
                                        campoCaudalMetros = CabCaudalMetros;
                                        break;
                                }

                                consumo = 0;
                                dataRow = new ArrayList();
                                dataRow.Add(pdf_documento.CrearDatosCelda(""));
                                dataRow.Add(pdf_documento.CrearDatosCelda((CabFechaInicio), ""));
                                dataRow.Add(pdf_documento.CrearDatosCelda((campoCaudalLitros), ""));
                                dataRow.Add(pdf_documento.CrearDatosCelda((campoCaudalMetros), ""));
                                dataRow.Add(pdf_documento.CrearDatosCelda((CabHoras), ""));
                                dataRow.Add(pdf_documento.CrearDatosCelda((CabConsumoTotal), ""));
                                // Heading cells drawn with a bottom border only, separating them
                                // from the concession rows.
                                pdf_documento.CrearCeldasBordesAbajoSoloDatos(idTablaTotal,dataRow);
                                idCabIngresado = true;
                           }

                           //Ahora pintamos los datos de la concesion por usuario/linea/cultivo
                           //FechaInicio/Caudal (lts)/Caudal (m3)/Horas/Consumo
                           string fechaInicio="";
                           
                           // A null fecha, from a concession-less row, prints an empty date.
                           // Otherwise the stored date is turned back into text and reparsed in
                           // the current culture before formatting.
                           if (registro["fecha"] != null)
                           {
                               fechaInicio = DateTime.Parse(registro["fecha"].ToString()).ToShortDateString();
                           }

                           string caudalLitros = "";
                           string caudalMetros = "";

                           // Flows were already converted during grouping, so only the verCaudal
                           // choice and formatting remain.
                           double lts = double.Parse(registro["caudalLitros"].ToString());
                           double mts = double.Parse(registro["caudalMetros"].ToString());

                           switch (verCaudal)
                           {
                               case "todos":
                                   caudalLitros = lts.ToString("#,0.00", cultura);
                                   caudalMetros = mts.ToString("#,0", cultura);
                                   break;
                               case "m3x24h":
                                   caudalMetros = mts.ToString("#,0", cultura);
                                   break;
                               case "lxs":
                                   caudalLitros = lts.ToString("#,0.00", cultura);
                                   break;
                               default:
                                   caudalLitros = lts.ToString("#,0.00", cultura);
                                   caudalMetros = mts.ToString("#,0", cultura);
                                   break;
                           }


                           // Hours and consumption are the sums the grouping collected for this
                           // concession under this crop.
                           double horas = double.Parse(registro["horas"].ToString());
                           consumo = double.Parse(registro["consumo"].ToString());
                           consumoTotalLinea+=consumo;                           

                           dataRow = new ArrayList();
                           dataRow.Add(pdf_documento.CrearDatosCelda(""));
                           dataRow.Add(pdf_documento.CrearDatosCelda(fechaInicio));
                           dataRow.Add(pdf_documento.CrearDatosCelda(caudalLitros));
                           dataRow.Add(pdf_documento.CrearDatosCelda(caudalMetros));
                           dataRow.Add(pdf_documento.CrearDatosCelda(horas));
                           dataRow.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0.00",cultura)));
                           pdf_documento.CrearCeldasSinBorde(idTablaTotal, dataRow);
                        }


                   }
               }
            }
            // At the end the last table gets its line total. The last user's quota block is
            // written only when a user was started, and the font goes back to medium.
            if (idTablaTotal > 0)
            {
                //Pintamos la última tabla
                writeTotalConsumoConcesion(idTablaTotal, consumoTotalLinea);
                pdf_documento.CerrarTabla(idTablaTotal);

                //Pintamos información del cupo
                if (infoAdicional.Equals("cupo") && idCupo>0)
                {
                    writeInfoCupo(idCupo, cupoVal);
                }
                pdf_documento.SetTamanyoFuenteMedia();
            }
        }


        /// <summary>
        /// Método que agrupa todos los datos de la consulta en línea,cultivos
        /// </summary>
        private void AgruparDatosEnLineaTotalizado()
        {
            // Folds rsQuery into datosLineaTotalizado: one Hashtable per user, line and crop text,
            // holding summed surface, consumption and an irrigation count. An irrigation is a
            // distinct concession counted once per crop text. listaConcesiones maps each
            // concession id to the crop texts it has already been counted for, and it is reset at
            // each new user.
            int idUsuario = 0;
            int idLinea = 0;
            // Usos whose surface has already been included. The set is kept across users, so each
            // uso's surface is counted at most once.
            HashSet<int> listaUsos = new HashSet<int>();
            Hashtable listaConcesiones = new Hashtable();
            Hashtable registroListaConcesiones = new Hashtable();

            //Creamos todo el árbol de datos necesarios
            datosLineaTotalizado = new Dictionary<int, object>();

            Hashtable registro;
            Dictionary<int, Object> hashLinea = new Dictionary<int, Object>();
            Dictionary<string, Object> hashCultivo = new Dictionary<string, Object>();
            Hashtable datosCultivo;
            _logger.Debug("AgruparDatosEnLineaTotalizado");

            string tipo = "";
            for (int i = 0; i < rsQuery.Count; i++)
            {
                registro = (Hashtable)rsQuery[i];
                tipo = (string)registro["tipo"].ToString();

                // Same filter as the concessions grouping: only Agrícola and Precario usos with a
                // line.
                if ((tipo.Equals("Agrícola") || tipo.Equals("Precario") ) && registro["idlinea"].ToString().Length > 0)
                {
                    idUsuario = Convert.ToInt32(registro["idusuario"].ToString());
                    idLinea = Convert.ToInt32(registro["idlinea"].ToString());
                    _logger.Debug("Empiezo bucle " + idUsuario + " " + idLinea);

                    if (datosLineaTotalizado.ContainsKey(idUsuario))
                    {

                        //El usuario ya existe en la tabla, tenemos que ver si ya tenemos la línea o hay que crearla
                        hashLinea = (Dictionary<int, Object>)datosLineaTotalizado[idUsuario];
                        if (hashLinea.ContainsKey(idLinea))
                        {
                            _logger.Debug("Existe Linea " + idLinea);
                            //Si entra, significa que ya hay una línea creada para este usuario
                            hashCultivo = (Dictionary<string, Object>)hashLinea[idLinea];

                            int idUso = int.Parse(registro["iduso"].ToString());
                            UsoCultivoManager cultivos = new UsoCultivoManager();
                            string stringCultivos = cultivos.GetStringCultivosUso(idUso.ToString(), registro["tipo"].ToString());

                            // An existing crop under this user and line: the row's surface,
                            // consumption and irrigation are merged into it.
                            if (hashCultivo.ContainsKey(stringCultivos))
                            {
                                _logger.Debug("Existe cultivo " + stringCultivos);

                                datosCultivo = (Hashtable)hashCultivo[stringCultivos];

                                int idConcesion = 0;
                                int riegos = 0;

                                // A row with a concession counts as one irrigation unless that
                                // concession was already counted for this crop. Concession 40 on
                                // usos 12 and 13, both with the same crop text, gives riegos 1
                                // after both rows, while both usos' surfaces and consumptions add
                                // up.
                                if (registro["idconcesion"].ToString().Length > 0)
                                {
                                    idConcesion = int.Parse(registro["idconcesion"].ToString());
                                    _logger.Debug("Recupero idConcesion " + idConcesion);
                                    riegos = 1;
                                }


                                double superficie = 0;

                                if (tipo.Equals("Agrícola"))
                                {
                                    superficie = double.Parse(registro["superficieagr"].ToString());
                                }
                                else
                                {
                                    superficie = double.Parse(registro["superficiepre"].ToString());
                                }

                                double consumo = 0;

                                // An empty consumption, from a concession-less row, adds 0.
                                if (registro["consumo_total"].ToString().Length > 0)
                                {
                                    consumo = double.Parse(registro["consumo_total"].ToString());
                                }

                                _logger.Debug("Comprobar si existe la concesion con el  idConcesion " + idConcesion);

                                if (listaConcesiones.ContainsKey(idConcesion))
                                {
                                    _logger.Debug("Concesion Existe " + idConcesion);

                                    registroListaConcesiones = (Hashtable)listaConcesiones[idConcesion];
                                    // The concession is known for this user. If it was already
                                    // counted for this crop text the row adds no irrigation;
                                    // otherwise the crop text is recorded and the irrigation
                                    // counts.
                                    if (registroListaConcesiones.ContainsKey(stringCultivos))
                                    {
                                        _logger.Debug("Cultivo Existe " + stringCultivos);
                                        riegos = 0;
                                    }
                                    else
                                    {
                                        _logger.Debug("NO EXISTE Cultivo LO AÑADO " + stringCultivos);
                                        registroListaConcesiones.Add(stringCultivos, true);
                                    }

                                }
                                else
                                {
                                    //no existe la concesion porlo tan to la añado para que no la sume indefinidamente
                                    registroListaConcesiones = new Hashtable();
                                    registroListaConcesiones.Add(stringCultivos, true);
                                    listaConcesiones.Add(idConcesion, registroListaConcesiones);
                                    _logger.Debug("NO existe Concesion la anyado para que no la sume indefinidamente " + idConcesion);
                                }

                                _logger.Debug("Sumando los datos al cultivo existente");
                                double sup = (double)datosCultivo["superficie"];
                                // The surface is added only on the first row of each uso, so a uso
                                // with several concessions does not multiply its surface.
                                if (!listaUsos.Contains(idUso))
                                {
                                    _logger.Debug("3.-Añado IdUso a la lista de usos y sumo la superficie " + idUso);
                                    datosCultivo["superficie"] = sup + superficie;
                                    listaUsos.Add(idUso);

                                }
                                // The irrigation count and consumption always accumulate, with the
                                // irrigation adjusted by the check against listaConcesiones.
                                int numRiegos = (int)datosCultivo["riegos"];
                                _logger.Debug("Numero de riegos actual " + numRiegos + " numero riegos a sumar " + riegos);
                                datosCultivo["riegos"] = numRiegos + riegos;
                                double consumoActual = (double)datosCultivo["consumo"];
                                datosCultivo["consumo"] = consumoActual + consumo;
                            }
                            else
                            {
                                _logger.Debug("NO Existe cultivo " + stringCultivos);
                                
                                //recuperamos los datos de la concesion
                                int idConcesion = 0;
                                int riegos = 0;

                                if (registro["idconcesion"].ToString().Length > 0)
                                {
                                    idConcesion = int.Parse(registro["idconcesion"].ToString());
                                    _logger.Debug("Recupero idConcesion " + idConcesion);
                                    riegos = 1;
                                }


                                double superficie = 0;

                                if (tipo.Equals("Agrícola"))
                                {
                                    superficie = double.Parse(registro["superficieagr"].ToString());
                                }
                                else
                                {
                                    superficie = double.Parse(registro["superficiepre"].ToString());
                                }

                                double consumo = 0;

                                if (registro["consumo_total"].ToString().Length > 0)
                                {
                                    consumo = double.Parse(registro["consumo_total"].ToString());
                                }

                                _logger.Debug("Añadir Concesion " + idConcesion);                                
                                // New crop under an existing line. Its surface is the row's own,
                                // and the uso is marked as counted.
                                datosCultivo = new Hashtable();
                                hashCultivo.Add(stringCultivos, datosCultivo);
                                datosCultivo.Add("superficie", superficie);
                                if (!listaUsos.Contains(idUso))
                                {
                                    _logger.Debug("2.- Añado IdUso en la lista de usos" + idUso);
                                    listaUsos.Add(idUso);
                                }
                                datosCultivo.Add("riegos", riegos);
                                datosCultivo.Add("consumo", consumo);
                                datosCultivo.Add("apellido1", registro["apellido1"].ToString());
                                datosCultivo.Add("apellido2", registro["apellido2"].ToString());
                                datosCultivo.Add("nombre", registro["nombre"].ToString());
                                datosCultivo.Add("unidadgestion", registro["unidadgestion"].ToString());
                                datosCultivo.Add("linea", registro["lineahidraulica"].ToString());
                                _logger.Debug("Numero riegos asignado primera vez cultivo " + riegos);
                                _logger.Debug("Comprobando si existe Concesion " + idConcesion);

                                // The concession is registered against the new crop text so later
                                // rows of the same concession and crop do not count it again.
                                if (listaConcesiones.ContainsKey(idConcesion))
                                {
                                    registroListaConcesiones = (Hashtable)listaConcesiones[idConcesion];
                                    if (!registroListaConcesiones.ContainsKey(stringCultivos))
                                    {
                                        registroListaConcesiones.Add(stringCultivos, true);
                                    }

                                }
                                else
                                {
                                    _logger.Debug("NO existe Concesion " + idConcesion);
                                    registroListaConcesiones = new Hashtable();
                                    registroListaConcesiones.Add(stringCultivos, true);
                                    listaConcesiones.Add(idConcesion, registroListaConcesiones);
                                }

                            }
                        }
                        else
                        {
                            _logger.Debug("Añadir Linea");
                            //creamos un hash uso nuevo
                            hashCultivo = new Dictionary<string, Object>();
                            // New line for an existing user: a crop dictionary is linked in, and
                            // the first crop starts from this row.
                            hashLinea.Add(idLinea, hashCultivo);
                            //recuperamos el cultivo
                            int idUso = int.Parse(registro["iduso"].ToString());
                            UsoCultivoManager cultivos = new UsoCultivoManager();
                            string stringCultivos = cultivos.GetStringCultivosUso(idUso.ToString(), registro["tipo"].ToString());

                            //recuperamos los datos de la concesion
                            double superficie = 0;
                            if (tipo.Equals("Agrícola"))
                            {
                                superficie = double.Parse(registro["superficieagr"].ToString());
                            }
                            else
                            {
                                superficie = double.Parse(registro["superficiepre"].ToString());
                            }


                            int riegos = 0;
                            int idConcesion = 0;

                            double consumo = 0;
                            // In this branch and the new-user branch, consumption is read only
                            // when the row has a concession, while the two crop branches test
                            // consumo_total itself. Both leave 0 for concession-less rows.
                            if (registro["idconcesion"].ToString().Length > 0)
                            {
                                consumo = double.Parse(registro["consumo_total"].ToString());
                                idConcesion = int.Parse(registro["idconcesion"].ToString());
                                riegos = 1;
                            }

                            datosCultivo = new Hashtable();
                            hashCultivo.Add(stringCultivos, datosCultivo);
                            datosCultivo.Add("superficie", superficie);
                            if (!listaUsos.Contains(idUso))
                            {
                                listaUsos.Add(idUso);
                            }
                            datosCultivo.Add("riegos", riegos);
                            datosCultivo.Add("consumo", consumo);
                            datosCultivo.Add("apellido1", registro["apellido1"].ToString());
                            datosCultivo.Add("apellido2", registro["apellido2"].ToString());
                            datosCultivo.Add("nombre", registro["nombre"].ToString());
                            datosCultivo.Add("unidadgestion", registro["unidadgestion"].ToString());
                            datosCultivo.Add("linea", registro["lineahidraulica"].ToString());

                            // The concession is registered against this crop text so later rows of
                            // the same concession add no further irrigation to it.
                            if (listaConcesiones.ContainsKey(idConcesion))
                            {
                                registroListaConcesiones = (Hashtable)listaConcesiones[idConcesion];
                                if (!registroListaConcesiones.ContainsKey(stringCultivos))
                                {
                                    registroListaConcesiones.Add(stringCultivos, true);
                                }

                            }
                            else
                            {
                                registroListaConcesiones = new Hashtable();
                                registroListaConcesiones.Add(stringCultivos, true);
                                listaConcesiones.Add(idConcesion, registroListaConcesiones);
                            }
                        }
                    }
                    else
                    {
                        _logger.Debug("No existe usuario en el hashtable 1 nivel");
                        // A new user resets listaConcesiones, so a concession already counted for
                        // another user's crop counts again for this one.
                        listaConcesiones = new Hashtable();
                        registroListaConcesiones = new Hashtable();
                        hashLinea = new Dictionary<int, Object>();
                        //El usuario no existe todavía en nuestra estructura de datos, por lo tanto tenemos que añadir todos
                        datosLineaTotalizado.Add(idUsuario, hashLinea);
                        // All levels of a new user are built from this first row.
                        hashCultivo = new Dictionary<string, Object>();
                        hashLinea.Add(idLinea, hashCultivo);
                        tipo = registro["tipo"].ToString();
                        int idUso = int.Parse(registro["iduso"].ToString());
                        UsoCultivoManager cultivos = new UsoCultivoManager();
                        string stringCultivos = cultivos.GetStringCultivosUso(idUso.ToString(), registro["tipo"].ToString());
                        _logger.Debug("Recuperados cultivos uso");
                        _logger.Debug("Antes recuperar superficie");

                        //recuperamos los datos de la concesion
                        double superficie = 0;
                        if (tipo.Equals("Agrícola"))
                        {
                            superficie = double.Parse(registro["superficieagr"].ToString());
                        }
                        else if (tipo.Equals("Precario"))
                        {
                            superficie = double.Parse(registro["superficiepre"].ToString());
                        }
                        _logger.Debug("antes recuperar datos");

                        int riegos = 0;
                        int idConcesion = 0;

                        double consumo = 0;
                        if (registro["idconcesion"].ToString().Length > 0)
                        {
                            consumo = double.Parse(registro["consumo_total"].ToString());
                            idConcesion = int.Parse(registro["idconcesion"].ToString());
                            riegos = 1;
                        }
                        _logger.Debug("antes generar hastable con datos concesion");
                        datosCultivo = new Hashtable();
                        hashCultivo.Add(stringCultivos, datosCultivo);
                        datosCultivo.Add("superficie", superficie);
                        if (!listaUsos.Contains(idUso))
                        {
                            _logger.Debug("Añado IdUso a la lista de usos " + idUso);
                            listaUsos.Add(idUso);
                        }
                        datosCultivo.Add("riegos", riegos);
                        datosCultivo.Add("consumo", consumo);
                        datosCultivo.Add("apellido1", registro["apellido1"].ToString());
                        datosCultivo.Add("apellido2", registro["apellido2"].ToString());
                        datosCultivo.Add("nombre", registro["nombre"].ToString());
                        datosCultivo.Add("unidadgestion", registro["unidadgestion"].ToString());
                        datosCultivo.Add("linea", registro["lineahidraulica"].ToString());
                        _logger.Debug("rellenados los datos de la concesion");

                        // The first row's concession, id 0 when there is none, is registered
                        // against its crop text.
                        registroListaConcesiones = new Hashtable();
                        registroListaConcesiones.Add(stringCultivos, true);
                        listaConcesiones.Add(idConcesion, registroListaConcesiones);
                    }
                }   
            }
        }

        /// <summary>
        /// Método que genera el PDF de la linea totalizado
        /// </summary>
        private void RellenarLineaTotalizadoPDF(string cabUsuario, string infoAdicional, Int32 cupoVal)
        {
            // Walks the totalized tree. Each user gets a name header, each line a unit and line
            // header and one six-column table, and each crop one data row. The table's totals row
            // is written when the line or user changes and at the end.
            int idTablaUsuario = 0;
            int idTablaLinea = 0;
            int idTablaTotal = 0;

            bool idUsuarioIngresado = false;
            bool idLineaIngresado = false;
            bool cabIngresado = false;
            bool idflagCupo = false;

            // Running sums for the open table's totals row. The ratio sums add each crop's ratios
            // rather than dividing the summed figures.
            double consumoTotal = 0;
            double supTotal = 0;
            int riegosTotal = 0;
            double m3HaTotal = 0;
            double m3HaRiegoTotal = 0;


            float[] anchoColumnas;

            Hashtable cultivo;

            // idCupo remembers the user whose quota block is still pending.
            int idCupo = 0;
            _logger.Info("Datos actuales recuperados " + datosLineaTotalizado.Count);

            foreach (KeyValuePair<int, Object> hashUsuario in datosLineaTotalizado)
            {
                //Si estamos en otro usuario.. seteamos las variables
                idUsuarioIngresado = false;
                //creamos la tabla de usuario
                _logger.Debug("Encontrado usuario en datosLineaConcesiones con id " + hashUsuario.Key);

                foreach (KeyValuePair<int, Object> hashLinea in (Dictionary<int, Object>)hashUsuario.Value)
                {
                    idLineaIngresado = false;
                    // cabIngresado is reset per line, so all crops of a line share one table and
                    // one totals row, unlike the concessions variant.
                    cabIngresado = false;
                    _logger.Debug("Encontrado linea en datosLineaConcesiones con id " + hashLinea.Key);
                    foreach (KeyValuePair<string, Object> hashCultivo in (Dictionary<string, Object>)hashLinea.Value)
                    {
                        _logger.Debug("Encontrado cultivo en datosLineaConcesiones con nombre " + hashCultivo.Key);

                        cultivo = (Hashtable)hashCultivo.Value;
                        
                        //Mientras hayamos ingresado un nuevo usuario seteamos
                        if (!idUsuarioIngresado)
                        {
                             if(idTablaTotal>0){
                                // The argument order puts m3HaTotal (per irrigation) fourth and
                                // m3HaRiegoTotal (per hectare) fifth, matching the data columns
                                // written for each crop.
                                writeTotalesParcelaResumen(idTablaTotal, consumoTotal, supTotal, riegosTotal, m3HaTotal, m3HaRiegoTotal);
                                pdf_documento.CerrarTabla(idTablaTotal);
                                idTablaTotal = 0;
                                consumoTotal = 0;
                                supTotal = 0;
                                riegosTotal = 0;
                                m3HaTotal = 0;
                                m3HaRiegoTotal = 0;
                            }

                            // For every user after the first, the previous user's quota block is
                            // written when requested, followed by a new page and the medium font.
                            if(idflagCupo)
                            {
                                if (infoAdicional.Equals("cupo"))
                                {
                                    _logger.Debug("Llamo a escribir cupo " + idCupo.ToString());
                                    writeInfoCupo(idCupo, cupoVal);
                                }
                                pdf_documento.NuevaPagina();
                                pdf_documento.SetTamanyoFuenteMedia();
                            }

                            // The footer is given the user id before the header of that user is
                            // written.
                            pie.setIdentifier(hashUsuario.Key);
                            idTablaUsuario = pdf_documento.CrearTabla(1);
                            idCupo = hashUsuario.Key;
                          

                            //Pintamos el nombre del usuario
                            string nombreUsuario = cultivo["apellido1"].ToString() + " " + cultivo["apellido2"].ToString() + " " + cultivo["nombre"].ToString();
                            // The names come from the first crop entry of the user's first line,
                            // where the grouping copied them.
                            ArrayList dataRow = new ArrayList();
                            pdf_documento.SetColorCelda("gris");
                            dataRow.Add(pdf_documento.CrearDatosCelda(cabUsuario + " ", nombreUsuario));
                            
                            pdf_documento.CrearCeldasSinBorde(idTablaUsuario, dataRow);
                            pdf_documento.CerrarTabla(idTablaUsuario);
                            pdf_documento.SetColorCelda("blanco");
                            idUsuarioIngresado = true;
                            idflagCupo = true;
                        }

                        //comprobamos que la linea ha cambiado
                        if (!idLineaIngresado)
                        {
                            // A line change closes the previous line's table with its totals
                            // before the new line header.
                            if (idTablaTotal > 0)
                            {
                                writeTotalesParcelaResumen(idTablaTotal, consumoTotal, supTotal, riegosTotal, m3HaTotal, m3HaRiegoTotal);
                                pdf_documento.CerrarTabla(idTablaTotal);
                                idTablaTotal = 0;
                                consumoTotal = 0;
                                supTotal = 0;
                                riegosTotal = 0;
                                m3HaTotal = 0;
                                m3HaRiegoTotal = 0;
                            }
                            
                            idTablaLinea = pdf_documento.CrearTabla(2);
                            anchoColumnas = new float[2] { 30, 70 };
                            pdf_documento.setAnchoDeColumnasTabla(idTablaLinea, anchoColumnas);

                            //Pintamos las cabeceras y la información de la línea
                            ArrayList dataRow = new ArrayList();
                            pdf_documento.SetColorCelda("gris");
                            dataRow.Add(pdf_documento.CrearDatosCelda(CabUG + " ", cultivo["unidadgestion"].ToString()));
                            dataRow.Add(pdf_documento.CrearDatosCelda(CabLinea + " ", cultivo["linea"].ToString()));
                            pdf_documento.CrearCeldasSinBorde(idTablaLinea, dataRow);
                            pdf_documento.CerrarTabla(idTablaLinea);
                            pdf_documento.SetColorCelda("blanco");
                            idLineaIngresado = true;

                        }


                        if (!cabIngresado)
                        {
                            //creamos la tabla del uso
                            //Creamos la tabla de recogida de datos para cada uso
                            //Tenemos que pintar:
                            //Cultivo/Superficie/Nº Riegos/m3/ha/riego/m3/ha/Consumo Total
                            idTablaTotal = pdf_documento.CrearTabla(6);
                            anchoColumnas = new float[6] { 30, 17, 12, 15, 11, 16 };
                            pdf_documento.setAnchoDeColumnasTabla(idTablaTotal, anchoColumnas);

                            // The sums restart with each new table, which is opened once per line.
                            consumoTotal = 0;
                            supTotal = 0;
                            riegosTotal = 0;
                            m3HaTotal = 0;
                            m3HaRiegoTotal = 0;
                            ArrayList dataRow = new ArrayList();
                            dataRow.Add(pdf_documento.CrearDatosCelda(CabCultivo, ""));
                            dataRow.Add(pdf_documento.CrearDatosCelda(CabSuperficie, ""));
                            dataRow.Add(pdf_documento.CrearDatosCelda(CabRiegos, ""));
                            dataRow.Add(pdf_documento.CrearDatosCelda(CabM3HaRiego, ""));
                            dataRow.Add(pdf_documento.CrearDatosCelda(CabM3ha, ""));
                            dataRow.Add(pdf_documento.CrearDatosCelda(CabConsumoTotal, ""));
                            pdf_documento.UltimasCeldasBordeAbajo(idTablaTotal, dataRow);
                            cabIngresado = true;

                        }

                        // The crop's summed surface, consumption and irrigation count, with empty
                        // values read as 0.
                        double superficie = double.Parse(cultivo["superficie"].ToString());
                        int riegos = 0;
                        double consumo = 0;
                        double m3ha = 0;
                        double m3harigo = 0;
                        if (cultivo["consumo"].ToString().Length > 0)
                            consumo = double.Parse(cultivo["consumo"].ToString());
                        if (cultivo["riegos"].ToString().Length > 0)
                            riegos = int.Parse(cultivo["riegos"].ToString());

                        // m3harigo is consumption per hectare and m3ha that figure per irrigation.
                        // 2.0 ha with 5000 m3 and 2 irrigations give 2500 and 1250. With no
                        // irrigations m3ha stays 0.
                        m3harigo = consumo/ superficie;
                        if (riegos > 0)
                            m3ha = m3harigo / riegos;

                        consumoTotal += consumo;
                        supTotal += superficie;
                        riegosTotal += riegos;
                        m3HaTotal += m3ha;
                        m3HaRiegoTotal += m3harigo;

                        // One row per crop: crop text, surface, irrigations, the per-irrigation
                        // ratio, the per-hectare ratio and consumption.
                        ArrayList dataRow2 = new ArrayList();
                        _logger.Debug("Meto los datos en la tabla " + hashCultivo.Key);
                        dataRow2.Add(pdf_documento.CrearDatosCelda(hashCultivo.Key.ToString()));
                        dataRow2.Add(pdf_documento.CrearDatosCelda(superficie.ToString("#,0.0000", cultura)));
                        dataRow2.Add(pdf_documento.CrearDatosCelda(riegos.ToString("#,0", cultura)));
                        dataRow2.Add(pdf_documento.CrearDatosCelda(m3ha.ToString("#,0.00", cultura)));
                        dataRow2.Add(pdf_documento.CrearDatosCelda(m3harigo.ToString("#,0.00", cultura)));
                        dataRow2.Add(pdf_documento.CrearDatosCelda(consumo.ToString("#,0.00", cultura)));
                        pdf_documento.CrearCeldasSinBorde(idTablaTotal, dataRow2);
                    }
                }
            }
            // At the end the last table gets its totals row and the last user's quota block when
            // requested. If the tree is empty, nothing is written and the font is left unchanged.
            if (idTablaTotal > 0)
            {
                //Pintamos la última tabla
                writeTotalesParcelaResumen(idTablaTotal, consumoTotal, supTotal, riegosTotal, m3HaTotal, m3HaRiegoTotal);

                pdf_documento.CerrarTabla(idTablaTotal);

                //Pintamos información del cupo
                if (infoAdicional.Equals("cupo"))
                {
                    _logger.Debug("Llamo a escribir cupo " + idCupo.ToString());
                    writeInfoCupo(idCupo, cupoVal);
                }
                pdf_documento.SetTamanyoFuenteMedia();
            }
        }

    }
}
