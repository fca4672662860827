/*
 * Builds a PDF listing of parcels grouped by management unit, hydraulic line and owner, with area
 * subtotals at each level. The constructor prepares the es-ES culture, the title, an empty Pdf and
 * the community name. GenerarPdf then names and creates the file, attaches the header, opens the
 * document, runs the query into rsQuery, writes the rows through RellenarPdf, closes the document
 * and returns its path. RellenarPdf reads rsQuery, so recuperarDatosListado must run first, and
 * both depend on the earlier steps having created and opened the Pdf. Every header, row table and
 * subtotal is written through the shared pdf_documento field.
 */
using System;
using System.Collections;
using System.Globalization;
using log4net;


namespace QUAVALIO
{
   /// <summary>
   /// Clase que genera el pdf con el listado de parcelas agrupadas por unidad de gestion, linea hidraulica y propietario
   /// </summary>
   public class InformeUnidadLineaPropietarioParcelas : CapaNegocioBase
   {

      /// <summary>
      /// Logger named after the class. RellenarPdf writes debug lines for each row and each table
      /// it builds, and GenerarNombrePdf writes info lines.
      /// </summary>
      private static readonly ILog _logger = log4net.LogManager.GetLogger("InformeUnidadLineaPropietarioParcelas");

      /// <summary>
      /// titulo para la cabecera del documento
      /// </summary>
      private string CabTitulo;

      /// <summary>
      /// Spanish culture used to format every area figure, so 1234.5 prints as 1.234,5000 with the
      /// #,0.0000 pattern. It is also passed to the report header.
      /// </summary>
      private IFormatProvider cultura;

      private Pdf pdf_documento;//todo el documento
      /// <summary>
      /// Result rows of recuperarDatosListado, each a Hashtable keyed by the column aliases of the
      /// select, such as idunidad, linea or supriego. RellenarPdf walks it in order.
      /// </summary>
      private ArrayList rsQuery;

      private double suma_sup_catastral = 0;
      private double suma_sup_riego = 0;
      private double suma_sup_precario = 0;
      private string nombreUnidadActual =  "";
      /// <summary>
      /// Community name with a leading space, loaded once in the constructor and shown in the page
      /// header.
      /// </summary>
      private string nombreComunidad =  "";
      /// <summary>
      /// Copy of the saltoPagina argument given to GenerarPdf.
      /// </summary>
      private Boolean saltoPaginaUnidad = false;

      /// <summary>
      /// Full path of the PDF. GenerarNombrePdf sets it and GenerarPdf returns it.
      /// </summary>
      private string file_pdf ="";


      /// <summary>
      /// CONSTRUCTOR
      /// </summary>
      public InformeUnidadLineaPropietarioParcelas()
         : base()
      {
         // The true argument lets user overrides of the machine's Spanish settings apply to the
         // number format.
         cultura = new CultureInfo("es-ES", true);
         string sLang = "es";
         CabTitulo = "Informe Unidad Linea Propietarios Parcelas";
         pdf_documento = new Pdf();

         // The community is read from the database when the object is built, not when the report
         // runs.
         Comunidad objComunidad = new Comunidad();
         objComunidad.LoadComunidad();
         nombreComunidad =  " "  + objComunidad.GetNombre(); 

      }

      /// <summary>
      /// Builds the output path from the temporary folder, the given prefix and the current time,
      /// then creates the Pdf at that path. GenerarPdf calls it before it sets the header and opens
      /// the document.
      /// </summary>
      private void GenerarNombrePdf(string informe)
      {
         Random r = new Random();
         int microsegundos = r.Next();
         // The time stamp is day, month, four-digit year, an underscore and 24-hour time to the
         // second, followed by .pdf.
         file_pdf = Utilidades.GetPathTmp() + informe + System.DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
         _logger.Info("Ya genero el nombre y antes de generar documento pdf " + file_pdf);

         pdf_documento.CrearPdf(file_pdf);
         _logger.Info("Documento pdf creado en pdf_documento");

      }

      /// <summary>
      /// Funcion que genera un pdf con los datos de las parcelas por unidad, linea y propietario
      /// </summary>
      /// <param name="saltoPagina">indica si se salta de pagina al cambiar de unidad</param>
      /// <param name="filtroUnidades">filtro de unidades</param>
      /// <returns>Ruta donde ha dejado el pdf creado</returns>
      public string GenerarPdf(Boolean saltoPagina, string filtroUnidades)
      {
         saltoPaginaUnidad = saltoPagina;
         GenerarNombrePdf("InformeUnidadLineaPropietarioParcela");

         // The header and footer object gets the title, community name and culture, plus the
         // column headings, and is attached to the Pdf before AbrirPdf opens it.
         CabeceraInforme pieMio = new CabeceraInforme();
         pieMio.GenerateCabecera(CabTitulo, nombreComunidad,cultura);
         pieMio.setCabeceraTabla();
         pdf_documento.SetHeaderFooter(pieMio);

         pdf_documento.AbrirPdf();
         //consulta para obtener los datos de las parcelas
         recuperarDatosListado();

         //generamos el listado con los datos de las parcelas por unidad, linea, propietario
         RellenarPdf();

         //doy por terminado el documento
         pdf_documento.CerrarPdf();


         // The path is returned after CerrarPdf, once the document is finished.
         return file_pdf;
      }


      /// <summary>
      /// Fills in the select, from, where and order parts on the inherited database helper and
      /// stores the rows in rsQuery. The where clause joins unit to line, secondary line, tap,
      /// hydrant point, hydrant-parcel link, parcel, municipality, province and owner, so only
      /// parcels reachable through that chain appear.
      /// </summary>
      private void recuperarDatosListado()
      {
         // These aliases are the keys RellenarPdf reads from each row Hashtable, so renaming one
         // needs the matching change there.
         string campos = "unidad_gestion.nombre as unidad ,unidad_gestion.id as idunidad,linea_hidraulica.id as idlinea, linea_hidraulica.nombre as linea, usuario.id as idusuario,";
         campos = campos + "usuario.apellido1 as apellido1,usuario.apellido2 as apellido2 ,usuario.nombre as nombreusuario, municipio.nombre as municipio, parcela.poligono as poligono,";
         campos = campos + "parcela.parcela as parcela,parcela.subparcela as subparcela, parcela.sup_catastral as supcatastral, parcela.sup_riego as supriego, parcela.sup_precario as supprecario,";
         campos = campos + "municipio.codigo_catastral as codcatastral, parcela.id_catastro as idcatastro";

         string tablas = " unidad_gestion, linea_hidraulica, secundario_linea, secundario_toma, punto_hidrante, rel_hidrante_parcela, parcela, municipio, provincia, usuario";

         string conditions = "unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
         conditions = conditions + " linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND";
         conditions = conditions + " secundario_linea.id = secundario_toma.id_secundario_linea AND";
         conditions = conditions + " secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND";
         conditions = conditions + " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
         conditions = conditions + " parcela.id = rel_hidrante_parcela.idparcela AND";
         conditions = conditions + " municipio.id = parcela.id_municipio AND";
         conditions = conditions + " municipio.id_provincia = provincia.id AND";
         conditions = conditions + " usuario.id = parcela.id_usuario_propietario";

         // Sorting by unit, line and owner names keeps each group's rows next to each other, and
         // the change detection in RellenarPdf depends on that. Within one owner, parcels follow
         // id_catastro.
         string order = "unidad_gestion.nombre, linea_hidraulica.nombre, usuario.apellido1, usuario.apellido2, usuario.nombre, parcela.id_catastro;";

         database.SetSelect(campos);
         database.SetFrom(tablas, "", "");
         database.SetWhere(conditions);
         database.SetOrderBy(order);
         rsQuery = database.EjecutaSelect();
      }

      /// <summary>
      /// Walks rsQuery once as a three-level control break. Each row's unit, line and owner ids are
      /// compared with the previous ones. For the levels that ended, it closes the open parcel
      /// table and prints subtotals; for the levels that start, it prints headers. It then adds the
      /// parcel row and adds its areas to all three levels. For rows (U1,L1,P1), (U1,L1,P2),
      /// (U1,L2,P2), (U2,L3,P3): row two prints an owner subtotal, row three owner and line
      /// subtotals, and row four owner, line and unit subtotals.
      /// </summary>
      private void RellenarPdf()
      {
         int idUnidad = 0;
         // A value of 0 in the Antigua variables means there is no previous row for that level, so
         // no break is taken. A real id of 0 is therefore never detected as a change.
         int idUnidadAntigua = 0;
         int idLinea = 0;
         int idLineaAntigua = 0;
         int idUsuario = 0;
         int idUsuarioAntiguo = 0;
         double sup_catastral_unidad = 0;
         double sup_catastral_linea = 0;
         double sup_catastral_usuario = 0;
         double sup_riego_unidad = 0;
         double sup_riego_linea = 0;
         double sup_riego_usuario = 0;
         double sup_precario_unidad = 0;
         double sup_precario_linea = 0;
         double sup_precario_usuario = 0;


         // Each flag is true once the header of the current unit, line or owner has been printed.
         // A break resets the flag of its own level and of every level below it.
         Boolean cabeceraUnidad = false;
         Boolean cabeceraLinea = false;
         Boolean cabeceraUsuario = false;
         int idTablaCabeceraUnidad;
         int idTablaCabeceraLinea;
         int idTablaCabeceraUsuario;
         // Id of the open six-column parcel table, or 0 when none is open. Each break closes it
         // and sets it to 0, so the next row opens a fresh table under the new headers.
         int idTablaParcela = 0;
         string datosUnidad = "";
         string datosLinea = "";
         float[] fTamanio_columna;
         Hashtable objFila;
         ArrayList datosTablaUnidad = new ArrayList();
         ArrayList datosTablaLinea = new ArrayList();
         ArrayList datosTablaUsuario = new ArrayList();
         ArrayList datosTablaParcela = new ArrayList();

         for (int i = 0; i < rsQuery.Count; i++)
         {
            // Each row is a Hashtable keyed by the select aliases.
            objFila = (Hashtable)rsQuery[i];
            idUnidad = Convert.ToInt32(objFila["idunidad"].ToString());
            _logger.Debug("antes de generar array list para los datos idUnidad " + idUnidad.ToString() + " -- " + idUnidadAntigua.ToString());
            idLinea = Convert.ToInt32(objFila["idlinea"].ToString());
            _logger.Debug("antes de generar array list para los datos idlinea " + idLinea.ToString() + " -- " + idLineaAntigua.ToString());
            idUsuario = Convert.ToInt32(objFila["idusuario"].ToString());
            _logger.Debug("antes de generar array list para los datos idusuario " + idUsuario.ToString() + " -- " + idUsuarioAntiguo.ToString());

            //Compruebo si hay cambio de unidad y no se ha creado, estamos en el primer caso
            if (idUnidadAntigua != 0 && idUnidadAntigua != idUnidad)
            {
               // Unit change: the else-if chain makes this the only branch taken. It ends the
               // owner, line and unit together, prints their three subtotals from the innermost
               // level out, and zeroes all nine accumulators.
               pdf_documento.CerrarTabla(idTablaParcela);
               idTablaParcela = 0;
               generarTablaSup("Superficies Propietario: ", sup_catastral_usuario, sup_riego_usuario, sup_precario_usuario);
               generarTablaSup("Superficies Linea: ", sup_catastral_linea, sup_riego_linea, sup_precario_linea);
               generarTablaSup("Superficies Unidad: ", sup_catastral_unidad, sup_riego_unidad, sup_precario_unidad);

               cabeceraUnidad = false;
               cabeceraLinea = false;
               cabeceraUsuario = false;

               idUnidadAntigua = idUnidad;
               // The previous line and owner ids go back to 0, so the checks below are skipped for
               // this row; the end of the loop sets them to this row's values.
               idLineaAntigua = 0;
               idUsuarioAntiguo = 0;
               sup_catastral_unidad = 0;
               sup_riego_unidad = 0;
               sup_precario_unidad = 0;
               sup_catastral_linea = 0;
               sup_riego_linea = 0;
               sup_precario_linea = 0;
               sup_catastral_usuario = 0;
               sup_riego_usuario = 0;
               sup_precario_usuario = 0;
            }
            else if (idLineaAntigua != 0 && idLineaAntigua != idLinea)
            {
               // Line change within the same unit: it ends the owner and line groups and keeps the
               // unit totals running.
               pdf_documento.CerrarTabla(idTablaParcela);
               idTablaParcela = 0;
               generarTablaSup("Superficies Propietario: ", sup_catastral_usuario, sup_riego_usuario, sup_precario_usuario);
               generarTablaSup("Superficies Linea: ", sup_catastral_linea, sup_riego_linea, sup_precario_linea);

               cabeceraLinea = false;
               cabeceraUsuario = false;

               idLineaAntigua = idLinea;
               idUsuarioAntiguo = 0;
               sup_catastral_linea = 0;
               sup_riego_linea = 0;
               sup_precario_linea = 0;
               sup_catastral_usuario = 0;
               sup_riego_usuario = 0;
               sup_precario_usuario = 0;
            }
            else if (idUsuarioAntiguo != 0 && idUsuarioAntiguo != idUsuario)
            {
               // Owner change within the same line: only the owner subtotal is printed and reset.
               pdf_documento.CerrarTabla(idTablaParcela);
               idTablaParcela = 0;
               generarTablaSup("Superficies Propietario: ", sup_catastral_usuario, sup_riego_usuario, sup_precario_usuario);

               cabeceraUsuario = false;

               idUsuarioAntiguo = idUsuario;
               sup_catastral_usuario = 0;
               sup_riego_usuario = 0;
               sup_precario_usuario = 0;
            }

            //si no se ha creado nunca la unidad
            if (!cabeceraUnidad)
            {
               _logger.Debug("Creo tabla unidad");
               // The unit header is a one-column table closed right away, so it stands alone above
               // the line header.
               idTablaCabeceraUnidad = pdf_documento.CrearTabla(1);
               datosTablaUnidad = new ArrayList();
               datosTablaUnidad.Add(pdf_documento.CrearDatosCelda("Unidad: ", objFila["unidad"].ToString()));
               pdf_documento.SetColorCelda("gris");
               pdf_documento.CrearCeldasSinBorde(idTablaCabeceraUnidad, datosTablaUnidad);

               pdf_documento.CerrarTabla(idTablaCabeceraUnidad);
               cabeceraUnidad = true;
            }

            if (cabeceraUnidad == true  && cabeceraLinea != true)
            {
               _logger.Debug("Creo tabla linea");
               // The line header uses a 5/95 split with an empty first cell, which indents the
               // line name one step under the unit.
               idTablaCabeceraLinea = pdf_documento.CrearTabla(2);
               fTamanio_columna = new float[2];
               fTamanio_columna[0] = 5; fTamanio_columna[1] = 95;
               pdf_documento.setAnchoDeColumnasTabla(idTablaCabeceraLinea, fTamanio_columna);

               datosTablaLinea = new ArrayList();
               datosTablaLinea.Add(pdf_documento.CrearDatosCelda(""));
               datosTablaLinea.Add(pdf_documento.CrearDatosCelda("Línea Hidraulica: ", objFila["linea"].ToString()));
               pdf_documento.SetColorCelda("blanco");
               pdf_documento.CrearCeldasSinBorde(idTablaCabeceraLinea, datosTablaLinea);

               pdf_documento.CerrarTabla(idTablaCabeceraLinea);
               cabeceraLinea = true;
            }

            if (cabeceraUnidad == true && cabeceraLinea == true && cabeceraUsuario != true)
            {
               _logger.Debug("Creo tabla usuario");
               // The owner header indents further with a 10/90 split. The owner is shown as first
               // surname, second surname and name, matching the sort order.
               idTablaCabeceraUsuario = pdf_documento.CrearTabla(2);
               fTamanio_columna = new float[2];
               fTamanio_columna[0] = 10; fTamanio_columna[1] = 90;
               pdf_documento.setAnchoDeColumnasTabla(idTablaCabeceraUsuario, fTamanio_columna);

               datosTablaUsuario = new ArrayList();
               string usuario = objFila["apellido1"].ToString() + " " + objFila["apellido2"].ToString() + " " + objFila["nombreusuario"].ToString();

               datosTablaUsuario.Add(pdf_documento.CrearDatosCelda(""));
               datosTablaUsuario.Add(pdf_documento.CrearDatosCelda("Propietario: ", usuario));
               pdf_documento.SetColorCelda("gris");
               pdf_documento.CrearCeldasSinBorde(idTablaCabeceraUsuario, datosTablaUsuario);

               pdf_documento.CerrarTabla(idTablaCabeceraUsuario);
               _logger.Debug("Cierro tabla usuario");
               cabeceraUsuario = true;
            }

            _logger.Debug("Creo tabla parcela");
            // The table stays open across the rows of one owner, so only the first row after a
            // break creates it.
            if (idTablaParcela == 0)
            {
               // The widths 15, 29, 20, 12, 12 and 12 add up to 100. The first column stays empty
               // as an indent, followed by municipality, cadastral reference and the three areas.
               idTablaParcela = pdf_documento.CrearTabla(6);
               fTamanio_columna = new float[] { 15, 29, 20, 12, 12, 12 };
               pdf_documento.setAnchoDeColumnasTabla(idTablaParcela, fTamanio_columna);
            }

            datosTablaParcela = new ArrayList();

            // These values are parsed without a format provider, so the thread's current culture
            // decides which decimal separator is accepted.
            double supCata = double.Parse(objFila["supcatastral"].ToString());
            double supRiego = double.Parse(objFila["supriego"].ToString());
            double supPrecario = double.Parse(objFila["supprecario"].ToString());

            string municipio = objFila["municipio"].ToString();
            // The reference joins the municipality cadastral code, polygon, parcel and subparcel
            // with hyphens; for example, 12, 5, 34 and a give 12-5-34-a.
            string refCat = objFila["codcatastral"].ToString()
                            + "-" + objFila["poligono"].ToString()
                            + "-" + objFila["parcela"].ToString()
                            + "-" + objFila["subparcela"].ToString();
            // #,0.0000 in es-ES gives dot thousands separators, a comma decimal and four decimals:
            // 0.5 becomes 0,5000 and 12345.6789 becomes 12.345,6789.
            string strSupCata = double.Parse(objFila["supcatastral"].ToString()).ToString("#,0.0000", cultura);
            string strSupRiego = double.Parse(objFila["supriego"].ToString()).ToString("#,0.0000", cultura);
            string strSupPrecario = double.Parse(objFila["supprecario"].ToString()).ToString("#,0.0000", cultura);

            // Each parcel is added to the unit, line and owner totals at once, so each subtotal
            // printed at a break covers exactly the rows since that level last started.
            sup_catastral_unidad = sup_catastral_unidad + supCata;
            sup_catastral_linea = sup_catastral_linea + supCata;
            sup_catastral_usuario = sup_catastral_usuario + supCata;
            sup_riego_unidad = sup_riego_unidad + supRiego;
            sup_riego_linea = sup_riego_linea + supRiego;
            sup_riego_usuario = sup_riego_usuario + supRiego;
            sup_precario_unidad = sup_precario_unidad + supPrecario;
            sup_precario_linea = sup_precario_linea + supPrecario;
            sup_precario_usuario = sup_precario_usuario + supPrecario;

            datosTablaParcela.Add(pdf_documento.CrearDatosCelda(""));
            datosTablaParcela.Add(pdf_documento.CrearDatosCelda(municipio));
            datosTablaParcela.Add(pdf_documento.CrearDatosCelda(refCat));
            datosTablaParcela.Add(pdf_documento.CrearDatosCelda(strSupCata));
            datosTablaParcela.Add(pdf_documento.CrearDatosCelda(strSupRiego));
            datosTablaParcela.Add(pdf_documento.CrearDatosCelda(strSupPrecario));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(idTablaParcela, datosTablaParcela);

            // On the first row, and on the first row after a unit or line break, the previous ids
            // are 0. They take the current values here, after the comparisons above have been
            // skipped.
            if (idUnidadAntigua == 0)
               idUnidadAntigua = idUnidad;
            if (idLineaAntigua == 0)
               idLineaAntigua = idLinea;
            if (idUsuarioAntiguo == 0)
               idUsuarioAntiguo = idUsuario;
         }

         // Closes the last group of each level after the loop. With an empty rsQuery the loop
         // never runs, this call receives idTablaParcela as 0, and the three subtotals print as
         // 0,0000.
         pdf_documento.CerrarTabla(idTablaParcela);
         generarTablaSup("Superficies Propietario: ", sup_catastral_usuario, sup_riego_usuario, sup_precario_usuario);
         generarTablaSup("Superficies Linea: ", sup_catastral_linea, sup_riego_linea, sup_precario_linea);
         generarTablaSup("Superficies Unidad: ", sup_catastral_unidad, sup_riego_unidad, sup_precario_unidad);

      }

      /// <summary>
      /// Prints one subtotal row as its own five-column table: an empty indent, the label, and the
      /// three areas in the same es-ES format. The second width, 49, equals 29 plus 20 from the
      /// parcel table, so the figures line up under the parcel area columns.
      /// </summary>
      private void generarTablaSup(string texto, double sup1, double sup2, double sup3)
      {
         string strSuma_sup_catastral = sup1.ToString("#,0.0000", cultura);
         string strSuma_sup_riego = sup2.ToString("#,0.0000", cultura);
         string strSuma_sup_precario = sup3.ToString("#,0.0000", cultura);

         int idTablaTotalUnidad = pdf_documento.CrearTabla(5);

         float[] fTamanio_columna = new float[] { 15, 49, 12, 12, 12 };
         pdf_documento.setAnchoDeColumnasTabla(idTablaTotalUnidad, fTamanio_columna);

         ArrayList datosTablaTotalUnidad = new ArrayList();
         datosTablaTotalUnidad.Add(pdf_documento.CrearDatosCelda(""));
         // Two-argument cell as in the headers, with the label and an empty value.
         datosTablaTotalUnidad.Add(pdf_documento.CrearDatosCelda(texto, ""));
         datosTablaTotalUnidad.Add(pdf_documento.CrearDatosCelda(strSuma_sup_catastral));
         datosTablaTotalUnidad.Add(pdf_documento.CrearDatosCelda(strSuma_sup_riego));
         datosTablaTotalUnidad.Add(pdf_documento.CrearDatosCelda(strSuma_sup_precario));
         pdf_documento.SetColorCelda("blanco");
         pdf_documento.CrearCeldasSinBorde(idTablaTotalUnidad, datosTablaTotalUnidad);
         pdf_documento.CerrarTabla(idTablaTotalUnidad);
      }
   }
}
