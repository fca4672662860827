/*
 * Writes the detail sections of a user's billing report into the shared pdf_documento: concession
 * consumption per plot and per hidrante, meter readings in a full and a simple layout, and applied
 * special charges per use. Each method gets an ArrayList of Hashtable records from a manager and
 * writes nothing when it is empty. Otherwise it writes a one-cell title table and then a detail
 * table, built in a fixed order: CrearTabla, column widths, alignments, header, rows, CerrarTabla.
 * Record fields are read through ToString and parsed, so a missing key or text that cannot be
 * parsed throws out of the method. Numbers are formatted with the class field cultura.
 */
using System;
using System.Collections;
using System.Globalization;
using QUAVALIO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using log4net;
using log4net.Core;
namespace QUAVALIO
{
    public partial class InformeFacturacion : CapaNegocioBase{

        /// <summary>
        /// Lists the user's concessions for the period and invoice, one row per record, with the
        /// granted flow converted to m3 per 24 h and consumption rounded to whole m3. indexBucle is
        /// the caller's group position: only group 0 forces a new page, and SinSaltoDetalles
        /// suppresses even that, so later groups continue on the current page. nombre only feeds
        /// the title text.
        /// </summary>
        public void GenerarDetalleSimpleConcesiones(FacturacionConsumoManager facturacionM, int idUsuario, int idFactura, string fechaInicio, string fechaFin, int indexBucle, string nombre)
        {
            // The dates go to the manager as the strings passed in, with the user and invoice ids.
            // An empty result skips the whole section, including the page break.
            System.Collections.ArrayList listaConsumos = facturacionM.GetConsumoConcesiones(fechaInicio, fechaFin, idUsuario, idFactura);
            if (listaConsumos.Count > 0)
            {

                System.Collections.Hashtable registro;
                float[] medidasTabla;

                // Si es el primer grupo de la factura se empieza en una pagina nueva
                if (indexBucle == 0 && !SinSaltoDetalles)
                    pdf_documento.NuevaPagina();

                // A separate one-column table carries the title so that it sits above the detail
                // table's header row. It is closed before the detail table is created.
                int tablaDetalleUso = pdf_documento.CrearTabla(1);
                System.Collections.ArrayList fila = new System.Collections.ArrayList();
                fila.Add(pdf_documento.CrearDatosCelda("Concesiones pertenecientes a " + nombre, ""));
                // Cell colour is set on pdf_documento before the cells are written, so this call
                // must come before CrearCeldasSinBorde. The header below sets it again before its
                // own row.
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaDetalleUso, fila);
                pdf_documento.CerrarTabla(tablaDetalleUso);

                // The width array and the alignment list must each have exactly eight entries, one
                // per column created here. Only the last two, numeric, columns are right-aligned.
                int tablaDetalle = pdf_documento.CrearTabla(8);
                medidasTabla = new float[] { 18f, 22f, 13f, 10f, 13f, 10f, 10f, 10f };
                pdf_documento.setAnchoDeColumnasTabla(tablaDetalle, medidasTabla);
                System.Collections.ArrayList vectorAlignTabla = new System.Collections.ArrayList();
                vectorAlignTabla.Add("izquierda");
                vectorAlignTabla.Add("izquierda");
                vectorAlignTabla.Add("izquierda");
                vectorAlignTabla.Add("izquierda");
                vectorAlignTabla.Add("izquierda");
                vectorAlignTabla.Add("izquierda");
                vectorAlignTabla.Add("derecha");
                vectorAlignTabla.Add("derecha");
                pdf_documento.SetAlignTabla(tablaDetalle, vectorAlignTabla);

                // The header row is written once, before the loop, with
                // UnicasCeldasBordesArribaAbajo, while data rows use CrearCeldasSinBorde.
                System.Collections.ArrayList cabecera48 = new System.Collections.ArrayList();
                cabecera48.Add(pdf_documento.CrearDatosCelda("Hidrante", ""));
                cabecera48.Add(pdf_documento.CrearDatosCelda("Parcela", ""));
                cabecera48.Add(pdf_documento.CrearDatosCelda("Fecha Inicio", ""));
                cabecera48.Add(pdf_documento.CrearDatosCelda("Hora Inicio", ""));
                cabecera48.Add(pdf_documento.CrearDatosCelda("Fecha Fin", ""));
                cabecera48.Add(pdf_documento.CrearDatosCelda("Hora Fin", ""));
                cabecera48.Add(pdf_documento.CrearDatosCelda("m3/24h", ""));
                cabecera48.Add(pdf_documento.CrearDatosCelda("Consumo m3", ""));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.UnicasCeldasBordesArribaAbajo(tablaDetalle, cabecera48);


                // Recorro las concesiones del usuario
                for (int x = 0; x < listaConsumos.Count; x++)
                {
                    // Each element is cast to Hashtable. A missing key yields null, and the
                    // following ToString call then throws and ends the method.
                    registro = (Hashtable)listaConsumos[x];
                    // Dates and hours come from separate fields and are parsed with the current
                    // culture. Date cells use ToShortDateString, while hour cells use invariant
                    // HH:mm, so a time parsed as 07:30 always prints as 07:30.
                    DateTime fechaInicioUso = DateTime.Parse(registro["fecha_inicio_uso"].ToString());
                    DateTime fechaFinUso = DateTime.Parse(registro["fecha_fin_uso"].ToString());
                    DateTime horaInicioUso = DateTime.Parse(registro["hora_inicio_uso"].ToString());
                    DateTime horaFinUso = DateTime.Parse(registro["hora_fin_uso"].ToString());
                    // Worked example: a granted flow of 0.0125 m3/s times 86400 gives 1080 m3/24h.
                    double caudalConcedido = double.Parse(registro["caudal_concedido"].ToString()) * 86400;
                    //en la consulta coge el m3/s del caudal concedido, hay que multiplicararlo por 86400
                    //m^3/s * 3600 [S/H] => m^3/H * 24 [h/día] =>Consumo m^3
                    long caudalConcedidoRedondeado = (long)Math.Round(caudalConcedido, 0, MidpointRounding.AwayFromZero);
                    // Math.Round without a mode rounds halves to even, so 2.5 becomes 2 and 3.5
                    // becomes 4. The flow above uses AwayFromZero instead.
                    double consumoTotal = Math.Round(double.Parse(registro["consumo_total"].ToString()), 0);
                    // The plot key joins four fields with hyphens; for example, codigo 12345,
                    // poligono 7, parcela 30 and subparcela 0 give 12345-7-30-0.
                    string codigoCatastral = registro["codigo_catastral"].ToString() + "-" + registro["poligono"].ToString() + "-" +
                        registro["parcela"].ToString() + "-" + registro["subparcela"].ToString();
                    string hidrantePropietario = registro["nombre"].ToString();

                    System.Collections.ArrayList rowTabla = new System.Collections.ArrayList();
                    rowTabla.Add(pdf_documento.CrearDatosCelda(hidrantePropietario));
                    rowTabla.Add(pdf_documento.CrearDatosCelda(codigoCatastral));
                    rowTabla.Add(pdf_documento.CrearDatosCelda(fechaInicioUso.ToShortDateString()));
                    rowTabla.Add(pdf_documento.CrearDatosCelda(horaInicioUso.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture)));
                    rowTabla.Add(pdf_documento.CrearDatosCelda(fechaFinUso.ToShortDateString()));
                    rowTabla.Add(pdf_documento.CrearDatosCelda(horaFinUso.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture)));
                    // The flow cell formats the unrounded double with #,0, which shows no decimals
                    // and uses the group separator of cultura. For example, 1080.4 displays as
                    // 1080 with the thousands separator of that culture.
                    rowTabla.Add(pdf_documento.CrearDatosCelda(caudalConcedido.ToString("#,0", cultura)));
                    rowTabla.Add(pdf_documento.CrearDatosCelda(consumoTotal.ToString("#,0", cultura)));
                    // Each record becomes one borderless row, and the table is closed only after
                    // the last record.
                    pdf_documento.CrearCeldasSinBorde(tablaDetalle, rowTabla);
                }
                pdf_documento.CerrarTabla(tablaDetalle);
            }
        }

        /// <summary>
        /// Follows the same steps as the per-plot concession listing, but per hidrante and line. It
        /// uses five columns, dates without hours, and consumption taken from consumo_concedido
        /// rounded to whole m3.
        /// </summary>
        public void GenerarDetalleSimpleConcesionesHidrante(FacturacionConsumoManager facturacionM, int idUsuario, int idFactura, string fechaInicio, string fechaFin, int indexBucle, string nombre)
        {
            // GetConsumoConcesionesHidrante takes the same arguments as the per-plot query. An
            // empty list writes nothing, not even the page break.
            System.Collections.ArrayList listaConsumos = facturacionM.GetConsumoConcesionesHidrante(fechaInicio, fechaFin, idUsuario, idFactura);
            if (listaConsumos.Count > 0)
            {

                System.Collections.Hashtable registro;
                float[] medidasTabla;

                // Si es el primer grupo de la factura se empieza en una pagina nueva
                if (indexBucle == 0 && !SinSaltoDetalles)
                    pdf_documento.NuevaPagina();

                int tablaDetalleUso = pdf_documento.CrearTabla(1);
                System.Collections.ArrayList fila = new System.Collections.ArrayList();
                fila.Add(pdf_documento.CrearDatosCelda("Concesiones pertenecientes a " + nombre, ""));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaDetalleUso, fila);
                pdf_documento.CerrarTabla(tablaDetalleUso);

                // Five widths and five alignments match the five header cells. Only the
                // consumption column is right-aligned.
                int tablaDetalle = pdf_documento.CrearTabla(5);
                medidasTabla = new float[] {23f, 22f, 15f, 15f, 15f };
                pdf_documento.setAnchoDeColumnasTabla(tablaDetalle, medidasTabla);
                System.Collections.ArrayList vectorAlignTabla = new System.Collections.ArrayList();
                vectorAlignTabla.Add("izquierda");
                vectorAlignTabla.Add("izquierda");
                vectorAlignTabla.Add("izquierda");
                vectorAlignTabla.Add("izquierda");
                vectorAlignTabla.Add("derecha");
                pdf_documento.SetAlignTabla(tablaDetalle, vectorAlignTabla);

                System.Collections.ArrayList cabecera48 = new System.Collections.ArrayList();
                cabecera48.Add(pdf_documento.CrearDatosCelda("Linea", ""));
                cabecera48.Add(pdf_documento.CrearDatosCelda("Hidrante", ""));
                cabecera48.Add(pdf_documento.CrearDatosCelda("Fecha Inicio", ""));
                cabecera48.Add(pdf_documento.CrearDatosCelda("Fecha Fin", ""));
                cabecera48.Add(pdf_documento.CrearDatosCelda("Consumo m3", ""));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.UnicasCeldasBordesArribaAbajo(tablaDetalle, cabecera48);


                // Recorro las concesiones por hidrante del usuario
                for (int x = 0; x < listaConsumos.Count; x++)
                {
                    registro = (Hashtable)listaConsumos[x];
                    // Only the dates are printed, so any time part of the parsed value is dropped
                    // by ToShortDateString.
                    DateTime fechaInicioUso = DateTime.Parse(registro["fecha_inicio_uso"].ToString());
                    DateTime fechaFinUso = DateTime.Parse(registro["fecha_fin_uso"].ToString());
                    // Halves round to even here too: 10.5 becomes 10 and 11.5 becomes 12.
                    double consumos = Math.Round(double.Parse(registro["consumo_concedido"].ToString()), 0);
                    string hidrantePropietario = registro["nombre"].ToString();
                    // nombrelinea fills the first column and nombre the second, matching the Linea
                    // and Hidrante headers.
                    string lineaUsuario = registro["nombrelinea"].ToString();

                    System.Collections.ArrayList rowTabla = new System.Collections.ArrayList();
                    rowTabla.Add(pdf_documento.CrearDatosCelda(lineaUsuario));
                    rowTabla.Add(pdf_documento.CrearDatosCelda(hidrantePropietario));
                    rowTabla.Add(pdf_documento.CrearDatosCelda(fechaInicioUso.ToShortDateString()));
                    rowTabla.Add(pdf_documento.CrearDatosCelda(fechaFinUso.ToShortDateString()));
                    rowTabla.Add(pdf_documento.CrearDatosCelda(consumos.ToString("#,0", cultura)));
                    pdf_documento.CrearCeldasSinBorde(tablaDetalle, rowTabla);
                }
                // This table is closed with the two-argument CerrarTabla overload, as the
                // special-charge tables are. The per-plot concession table uses the one-argument
                // form.
                pdf_documento.CerrarTabla(tablaDetalle, 1);
            }

        }

        /// <summary>
        /// Prints meter readings per use as a three-row block per record. The first row holds
        /// hidrante, plot, use and surface; the second, the start and end readings with their
        /// dates; the third, consumption, m3/ha and crops. idFactura 0 selects the query without an
        /// invoice; any other value goes to the WithFactura variant. filtrounidades is passed to
        /// the manager unchanged.
        /// </summary>
        public void GenerarDetalleCompletoContadores(FacturacionConsumoManager facturacionM, int idUsuario, string fechaInicio, string fechaFin, int indexBucle, string nombreGasto, string filtrounidades, int idFactura)
        {
            System.Collections.ArrayList listaConsumos;
            // Zero is the only value that drops the invoice from the query, so a negative id still
            // goes to the WithFactura call.
            if (idFactura == 0)
            {
                listaConsumos= facturacionM.GetConsumoAsignadoContadoresConSuperficie(fechaInicio, fechaFin, idUsuario, filtrounidades);
            }
            else {
                listaConsumos = facturacionM.GetConsumoAsignadoContadoresConSuperficieWithFactura(fechaInicio, fechaFin, idUsuario, filtrounidades, idFactura);
            }
            
            // These log lines run before the empty check, so the record count is logged even when
            // no section is written.
            _logger.Debug("Nombre detalle completo contadores " + nombreGasto+" fechas "+fechaInicio.ToString()+" /-/ "+fechaFin .ToString()+ " / idUsuario / " + idUsuario.ToString());
            _logger.Debug("Numero de registros " +listaConsumos.Count.ToString());
            
            if (listaConsumos.Count > 0)
            {

                System.Collections.Hashtable registro;
                float[] medidasTabla;

                // Si es el primer grupo de la factura se empieza en una pagina nueva
                if (indexBucle == 0 && !SinSaltoDetalles)
                    pdf_documento.NuevaPagina();

                int tablaDetalleUso = pdf_documento.CrearTabla(1);
                System.Collections.ArrayList fila = new System.Collections.ArrayList();
                // The title uses nombreGasto and the same wording as the simple meter detail.
                fila.Add(pdf_documento.CrearDatosCelda("Lecturas pertenecientes a " + nombreGasto, ""));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(tablaDetalleUso, fila);
                pdf_documento.CerrarTabla(tablaDetalleUso);

                // Four equal columns and no header row: each cell is built from a label string and
                // its value, so every record labels its own data.
                int tablaDetalle = pdf_documento.CrearTabla(4);
                medidasTabla = new float[] { 25f, 25f, 25f, 25f };
                pdf_documento.setAnchoDeColumnasTabla(tablaDetalle, medidasTabla);
                System.Collections.ArrayList vectorAlignTabla = new System.Collections.ArrayList();
                vectorAlignTabla.Add("izquierda");
                vectorAlignTabla.Add("izquierda");
                vectorAlignTabla.Add("izquierda");
                vectorAlignTabla.Add("izquierda");
                pdf_documento.SetAlignTabla(tablaDetalle, vectorAlignTabla);

                _logger.Debug("Antes de empezar a recorrer datos");

                // Recorro las lecturas de los contadores del usuario
                for (int x = 0; x < listaConsumos.Count; x++)
                {
                    _logger.Debug("Convierto a Hashtable");
                    registro = (Hashtable)listaConsumos[x];
                    _logger.Debug("recupero fechas");
                    // fechainicio and fechafin are parsed with the current culture and printed as
                    // short dates in the block's second row.
                    DateTime fechaInicioConsumo = DateTime.Parse(registro["fechainicio"].ToString());
                    DateTime fechaFinConsumo = DateTime.Parse(registro["fechafin"].ToString());
                    _logger.Debug("recupero lecturas");
                    // Readings are parsed as long, so the text must be a whole number. A decimal
                    // or empty value makes long.Parse throw.
                    long lecturaInicio = long.Parse(registro["lecturainicio"].ToString());
                    long lecturaFin = long.Parse(registro["lecturafin"].ToString());
                    _logger.Debug("recupero consumo");
                    // Consumption is parsed as a double and never rounded. It is printed with two
                    // decimals and also feeds the m3/ha figure.
                    double consumoRegistro = double.Parse(registro["consumo"].ToString());
                    _logger.Debug("recupero hidrante");
                    string hidrantePropietario = registro["nombre"].ToString();
                   

                    _logger.Debug("recupero fechas");
                    string id_catastro = registro["id_catastro"].ToString();
                    // superficie is parsed with the current culture and printed with four decimals
                    // in the block's first row.
                    double superficieParcelaUso = double.Parse(registro["superficie"].ToString());
                                

                    _logger.Debug("calculo m3ha");
                    double m3ha = 0;
                    string stringm3ha="";
                    // Dividing by a zero surface would give Infinity or NaN rather than an
                    // exception, so the m3/ha cell is left empty instead. Example: consumption
                    // 1500 over surface 2.5 gives 600, printed with two decimals.
                    if (superficieParcelaUso > 0)
                    {
                         m3ha = consumoRegistro / superficieParcelaUso;
                         stringm3ha = m3ha.ToString("#,0.00", cultura);
                    }
                    _logger.Debug("recupero tipo iduso");
                    string tipoUso = registro["tipo"].ToString();
                    // iduso must be integer text. It is turned back into a string for the crop
                    // lookup, together with the use type.
                    int idUso = int.Parse(registro["iduso"].ToString());

                    _logger.Debug("recupero cultivos");
                    string stringTotalCultivos = "";
                    // Crops are looked up only for these two exact spellings. Any other use type,
                    // including Agricola without the accent, leaves the Cultivo cell empty. A new
                    // UsoCultivoManager is created for each matching record.
                    if (tipoUso.Equals("Agrícola") || tipoUso.Equals("Precario"))
                    {
                        UsoCultivoManager uM = new UsoCultivoManager();
                        stringTotalCultivos = uM.GetStringCultivosUso(idUso.ToString(), tipoUso);
                    }

                    _logger.Debug("escribo primer fila");

                    System.Collections.ArrayList rowTabla = new System.Collections.ArrayList();
                    rowTabla.Add(pdf_documento.CrearDatosCelda("Hidrante: ", hidrantePropietario));
                    rowTabla.Add(pdf_documento.CrearDatosCelda("Parcela: ", id_catastro));
                    rowTabla.Add(pdf_documento.CrearDatosCelda("Uso: ", tipoUso));
                    rowTabla.Add(pdf_documento.CrearDatosCelda("Sup.: ", superficieParcelaUso.ToString("#,0.0000", cultura)));
                    // The first row of each block is written with PrimerasCeldasBordeArriba, and
                    // the two rows after it with CrearCeldasSinBorde. As a result, each three-row
                    // block starts with its own cell style.
                    pdf_documento.PrimerasCeldasBordeArriba(tablaDetalle, rowTabla);

                    _logger.Debug("escribo segunda fila");
                

                    rowTabla = new System.Collections.ArrayList();
                    rowTabla.Add(pdf_documento.CrearDatosCelda("Lect Inicial: ", lecturaInicio.ToString("#,0", cultura)));
                    rowTabla.Add(pdf_documento.CrearDatosCelda("Fecha: ", fechaInicioConsumo.ToShortDateString()));
                    rowTabla.Add(pdf_documento.CrearDatosCelda("Lect Final: ", lecturaFin.ToString("#,0", cultura)));
                    rowTabla.Add(pdf_documento.CrearDatosCelda("Fecha: ", fechaFinConsumo.ToShortDateString()));
                    pdf_documento.CrearCeldasSinBorde(tablaDetalle, rowTabla);

                    rowTabla = new System.Collections.ArrayList();
                    rowTabla.Add(pdf_documento.CrearDatosCelda("Consumo: ", consumoRegistro.ToString("#,0.00", cultura)));
                    rowTabla.Add(pdf_documento.CrearDatosCelda("m3/ha: ", stringm3ha));
                    rowTabla.Add(pdf_documento.CrearDatosCelda("Cultivo: ", stringTotalCultivos));
                    // A blank fourth cell pads the row to the table's four columns.
                    rowTabla.Add(pdf_documento.CrearDatosCelda(" "," "));
                    pdf_documento.CrearCeldasSinBorde(tablaDetalle, rowTabla);
                }
                pdf_documento.CerrarTabla(tablaDetalle);
            }

        }

        /// <summary>
        /// Prints one row per meter with its first and last reading, their dates and the total
        /// consumption. When a flag is set, each meter row is followed by rows naming every plot
        /// and paraje linked to that hidrante. The idFactura choice works as in the full meter
        /// detail: 0 queries without an invoice, any other value with it.
        /// </summary>
        public void GenerarDetalleSimpleContadores(FacturacionConsumoManager facturacionM, int idUsuario, string fechaInicio, string fechaFin, int indexBucle, string nombreGasto, int idFactura)
        {
            System.Collections.ArrayList listaConsumos;

            if (idFactura == 0)
            {
                listaConsumos = facturacionM.GetConsumoAsignadoContadores(fechaInicio, fechaFin, idUsuario);
            }
            else {
                listaConsumos = facturacionM.GetConsumoAsignadoContadoresWithFactura(fechaInicio, fechaFin, idUsuario,idFactura);
            }

            _logger.Debug("Nombre detalle simple contadores " + nombreGasto + " fechas " + fechaInicio.ToString() + " /-/ " + fechaFin.ToString() + " / idUsuario / " + idUsuario.ToString());
            _logger.Debug("Numero de registros " + listaConsumos.Count.ToString());

            
            // Despite the indentation below, everything down to the final CerrarTabla stays inside
            // this check, so an empty list writes no title, header or table.
            if (listaConsumos.Count > 0)
            {

                System.Collections.Hashtable registro;
                float[] medidasTabla;

                // Si es el primer grupo de la factura se empieza en una pagina nueva
                if (indexBucle == 0 && !SinSaltoDetalles)
                    pdf_documento.NuevaPagina(); 

            int tablaDetalleUso = pdf_documento.CrearTabla(1);
            System.Collections.ArrayList fila = new System.Collections.ArrayList();
            fila.Add(pdf_documento.CrearDatosCelda("Lecturas pertenecientes a " + nombreGasto, ""));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tablaDetalleUso, fila);
            pdf_documento.CerrarTabla(tablaDetalleUso);

            // Six widths and six alignments match the six header cells, and only Consumo is
            // right-aligned.
            int tablaDetalle = pdf_documento.CrearTabla(6);
            medidasTabla = new float[] { 30f,11f,17f,11f,17f, 14f};
            pdf_documento.setAnchoDeColumnasTabla(tablaDetalle, medidasTabla);
            System.Collections.ArrayList vectorAlignTabla = new System.Collections.ArrayList();
            vectorAlignTabla.Add("izquierda");
            vectorAlignTabla.Add("izquierda");
            vectorAlignTabla.Add("izquierda");
            vectorAlignTabla.Add("izquierda");
            vectorAlignTabla.Add("izquierda");
            vectorAlignTabla.Add("derecha");
            pdf_documento.SetAlignTabla(tablaDetalle, vectorAlignTabla);

            System.Collections.ArrayList cabecera48 = new System.Collections.ArrayList();
            cabecera48.Add(pdf_documento.CrearDatosCelda("Hidrante", ""));
            cabecera48.Add(pdf_documento.CrearDatosCelda("Fecha", ""));
            cabecera48.Add(pdf_documento.CrearDatosCelda("Primera Lectura", ""));
            cabecera48.Add(pdf_documento.CrearDatosCelda("Fecha", ""));
            cabecera48.Add(pdf_documento.CrearDatosCelda("Ultima Lectura", ""));
            cabecera48.Add(pdf_documento.CrearDatosCelda("Consumo", ""));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.UnicasCeldasBordesArribaAbajo(tablaDetalle, cabecera48);

            // Recorro las lecturas de los contadores del usuario
            for (int x = 0; x < listaConsumos.Count; x++)
            {
                registro = (Hashtable)listaConsumos[x];
                // Each record carries the minimum and maximum reading dates and counter values for
                // the period, under these field names.
                DateTime fechaInicio2 = DateTime.Parse(registro["min_lectura_punto_hidrante_fecha_lectura"].ToString());
                DateTime fechaFin2 = DateTime.Parse(registro["max_lectura_punto_hidrante_fecha_lectura"].ToString());
                long lecturaInicio = long.Parse(registro["min_lectura_punto_hidrante_lectura_contador"].ToString());
                long lecturaFin = long.Parse(registro["max_lectura_punto_hidrante_lectura_contador"].ToString());
                // consumo_total must be integer text because Int64.Parse rejects decimals. It is
                // printed as read; it is not derived from the two readings here.
                Int64 consumoContadores = Int64.Parse(registro["consumo_total"].ToString());
                string propietario = registro["nombre"].ToString();

                System.Collections.ArrayList rowTabla = new System.Collections.ArrayList();
                rowTabla.Add(pdf_documento.CrearDatosCelda(propietario));
                rowTabla.Add(pdf_documento.CrearDatosCelda(fechaInicio2.ToShortDateString()));
                rowTabla.Add(pdf_documento.CrearDatosCelda(lecturaInicio.ToString("#,0", cultura)));
                rowTabla.Add(pdf_documento.CrearDatosCelda(fechaFin2.ToShortDateString()));
                rowTabla.Add(pdf_documento.CrearDatosCelda(lecturaFin.ToString("#,0", cultura)));
                rowTabla.Add(pdf_documento.CrearDatosCelda(consumoContadores.ToString("#,0", cultura)));
                pdf_documento.CrearCeldasSinBorde(tablaDetalle, rowTabla);


                    

                // IncluirParajeParcelaEnDetalleContadores is a class-level switch. When it is on,
                // the plots are looked up by the same name that is printed in the meter row's
                // first column.
                if (IncluirParajeParcelaEnDetalleContadores)
                {
                    string keyHidrante = propietario;
                    ParcelaManager pManager = new ParcelaManager();

                    // An empty array adds no plot rows, and then no CrearCeldasBordesAbajo row
                    // follows that meter.
                    Parcela[] parcelas = pManager.GetListaByHidrante(keyHidrante);
                    for (int p = 0; p < parcelas.Length; p++)
                    {
                        Parcela parcelaRiego = parcelas[p];
                        string parajeParcela = parcelaRiego.GetNombreParaje();
                        // keyHidrante is reused: after the lookup it holds the printed plot key.
                        // GetIdCatastro must return at least five characters, or Substring throws.
                        // For example, 123456789 with poligono 4, parcela 12 and subparcela 0
                        // gives 12345-4-12-0.
                        keyHidrante = parcelaRiego.GetIdCatastro().Substring(0, 5) + "-" + parcelaRiego.GetPoligono() + "-" + parcelaRiego.GetParcela() + "-" + parcelaRiego.GetSubparcela();
                        rowTabla = new System.Collections.ArrayList();
                        // The row keeps the six-column layout: blank, label, key, label, paraje,
                        // blank.
                        rowTabla.Add(pdf_documento.CrearDatosCelda(""));
                        rowTabla.Add(pdf_documento.CrearDatosCelda("Parcela",""));
                        rowTabla.Add(pdf_documento.CrearDatosCelda(keyHidrante));
                        rowTabla.Add(pdf_documento.CrearDatosCelda("Paraje", ""));
                        rowTabla.Add(pdf_documento.CrearDatosCelda(parajeParcela));
                        rowTabla.Add(pdf_documento.CrearDatosCelda(""));
                        // Only the last plot row of a meter is written with
                        // CrearCeldasBordesAbajo, and earlier ones are written without a border.
                        if (p == parcelas.Length - 1)
                        {
                            pdf_documento.CrearCeldasBordesAbajo(tablaDetalle, rowTabla);
                        }
                        else
                        {
                            pdf_documento.CrearCeldasSinBorde(tablaDetalle, rowTabla);
                        }
                    }
                }
            }
            pdf_documento.CerrarTabla(tablaDetalle);
            }

        }

        /// <summary>
        /// Writes the applied special charges per use for one user and billing. For each selected
        /// charge it writes a title with the charge name and a seven-column table of paraje, plot,
        /// use, type, hectares, price and total. The charge list comes from the class field
        /// listaGastosEspecialesUsosFacturacionSel, not from a parameter, so it must be filled
        /// before this call.
        /// </summary>
        public void GenerarDetalleCompletoGastosUsos(FacturacionGastoUsoManager factGastoUsoM, int idFacturacion, int idUsuario)
        {
            _logger.Info("Entro en GenerarDetalleSimpleGastosUsos");
          
            float[] medidasTabla;   
            int tablaDetalleUso = 0;
            // primeraVez spans all charges and turns true after the overall heading, so the page
            // break and heading happen at most once per call.
            bool primeraVez = false;
            
            // An empty selection writes nothing but the log lines.
            if (listaGastosEspecialesUsosFacturacionSel.Count > 0) {
                
                _logger.Debug("Antes de entrar en bucle a Recorrer la lista de GAstos Especiales de la facturacion");
                                            
                // Charges are handled in list order, so their titled tables appear in that order
                // in the PDF.
                for (int z = 0; z < listaGastosEspecialesUsosFacturacionSel.Count; z++)
                {
                    _logger.Debug("Recupero los datos del gasto especial de usos ");

                    System.Collections.Hashtable registroGastosHash1 = (Hashtable)listaGastosEspecialesUsosFacturacionSel[z];

                    // Each selected charge must supply id, tipo_pagador and nombre. id and
                    // tipo_pagador, together with the billing and user ids, select the detail
                    // rows.
                    int idGastoEspecial = int.Parse(registroGastosHash1["id"].ToString());
                    string tipoPagador = registroGastosHash1["tipo_pagador"].ToString();
                    _logger.Debug("Gasto especial " + idGastoEspecial.ToString());
                    // The result is an ArrayList whose elements are ArrayLists of Hashtable
                    // records, or null. Each non-empty inner list gets its own title and table.
                    System.Collections.ArrayList listaGastosHidrantes = factGastoUsoM.GetDetalleGastoEspecialUsoAplicadoUsuarioFacturacion(idFacturacion, idGastoEspecial, tipoPagador, idUsuario);

                    _logger.Debug("Recuperado datos de detalle del gasto especial");

                    // Se recibieron datos para el gasto especial iterado
                    if (listaGastosHidrantes.Count > 0)
                    {
                        

                    
                        System.Collections.ArrayList row2;
                        System.Collections.ArrayList gastosAplicados = new System.Collections.ArrayList();
                        Hashtable recibosgasto = new Hashtable();
                        // Reset for each charge, so that the closing step after the loop only
                        // touches a table opened for this charge. -1 means no table is open yet.
                        tablaDetalleUso = -1;
                        _logger.Debug("El numero de gastos especiales en el array list es " + listaGastosHidrantes.Count.ToString());
                        // Recorro los gastos especiales aplicados al usuario
                        for (int ins = 0; ins < listaGastosHidrantes.Count; ins++)
                        {
                            // Null entries and empty inner lists are skipped without writing a
                            // title or table.
                            if (listaGastosHidrantes[ins] != null)
                            {
                                _logger.Debug("Hay datos de gasto especial entro para despues escribirlos en el pdf factura");

                                _logger.Debug("Hay datos distinto de null");
                                gastosAplicados = (System.Collections.ArrayList)listaGastosHidrantes[ins];

                                _logger.Debug("Convertido a ArrayList los datos de gastos especiales devueltos");

                                if (gastosAplicados.Count > 0)
                                {
                                    // Se cierra la tabla anterior de este gasto antes de abrir otra
                                    if (tablaDetalleUso > -1)
                                    {
                                        // Uses the same two-argument close as the final one after
                                        // the loop, but without the blank closing row.
                                        pdf_documento.CerrarTabla(tablaDetalleUso, 1);
                                    }

                                    if (primeraVez == false)
                                    {
                                        // SinSaltoDetalles suppresses only the page break; the
                                        // heading is still written.
                                        if (!SinSaltoDetalles) {
                                            pdf_documento.NuevaPagina();                                  
                                        }


                                        // Font size is set on pdf_documento before each table is
                                        // created. It is large for the overall heading and each
                                        // charge title, then small before the detail table, so
                                        // these calls must keep this order.
                                        pdf_documento.SetTamanyoFuenteGrande();

                                        // Creo la tabla de detalle de usos
                                        int tablaDetalleUso2 = pdf_documento.CrearTabla(1);
                                        System.Collections.ArrayList row1 = new System.Collections.ArrayList();

                                        row1 = new System.Collections.ArrayList();
                                        // The heading text is Detalle followed by the class field
                                        // CabGastosEspecialesUsos.
                                        row1.Add(pdf_documento.CrearDatosCelda("Detalle " + CabGastosEspecialesUsos, ""));
                                        pdf_documento.SetColorCelda("blanco");
                                        pdf_documento.CrearCeldasSinBorde(tablaDetalleUso2, row1);

                                        pdf_documento.CerrarTabla(tablaDetalleUso2);
                                        primeraVez = true;

                                    }

                                    _logger.Debug("Nombre desde aqui   ");
                                    pdf_documento.SetTamanyoFuenteGrande();
                                    int tablaTitulo = pdf_documento.CrearTabla(1);
                                    System.Collections.ArrayList row3 = new System.Collections.ArrayList();
                                    // The title cell pairs the label field CabNombre with the
                                    // charge's nombre entry, which is passed as the raw Hashtable
                                    // value.
                                    row3.Add(pdf_documento.CrearDatosCelda(CabNombre + " ", registroGastosHash1["nombre"]));
                            
                                    pdf_documento.CrearCeldasSinBorde(tablaTitulo, row3);

                                    pdf_documento.CerrarTabla(tablaTitulo);

                                    pdf_documento.SetTamanyoFuentePeque();

                                    _logger.Debug("Creo de nuevo la tabla detalle usuario por otro tipo de Gasto Especial ");
                                    // A new table is created for every non-empty inner list. The
                                    // previous one is closed before the next title, and the last
                                    // one created is closed after the loop.
                                    tablaDetalleUso = pdf_documento.CrearTabla(7);
                                    // Seven widths and seven alignments match the seven header
                                    // cells, with the last three numeric columns right-aligned.
                                    medidasTabla = new float[] { 17f, 22f, 11f, 11f, 12f, 11f, 13f };
                                    pdf_documento.setAnchoDeColumnasTabla(tablaDetalleUso, medidasTabla);
                                    System.Collections.ArrayList vectorAlignTabla = new System.Collections.ArrayList();
                                    vectorAlignTabla.Add("izquierda");
                                    vectorAlignTabla.Add("izquierda");
                                    vectorAlignTabla.Add("izquierda");
                                    vectorAlignTabla.Add("izquierda");
                                    vectorAlignTabla.Add("derecha");
                                    vectorAlignTabla.Add("derecha");
                                    vectorAlignTabla.Add("derecha");
                                    pdf_documento.SetAlignTabla(tablaDetalleUso, vectorAlignTabla);

                                    // Creo la cabecera de los usos
                                    row2 = new System.Collections.ArrayList();            
                                    // Paraje, Parcela and Uso are fixed text. The other headers
                                    // come from CabTipo, CabHaUsos, CabPrecio and CabTotal.
                                    row2.Add(pdf_documento.CrearDatosCelda("Paraje", ""));
                                    row2.Add(pdf_documento.CrearDatosCelda("Parcela", ""));
                                    row2.Add(pdf_documento.CrearDatosCelda("Uso", ""));
                                    row2.Add(pdf_documento.CrearDatosCelda(CabTipo, ""));
                                   
                                    row2.Add(pdf_documento.CrearDatosCelda(CabHaUsos, ""));
                                    row2.Add(pdf_documento.CrearDatosCelda(CabPrecio, ""));
                                    row2.Add(pdf_documento.CrearDatosCelda(CabTotal, ""));
                                    pdf_documento.UnicasCeldasBordesArribaAbajo(tablaDetalleUso, row2);


                                    // Recorremos la lista de datos del gasto especial por cada parcela
                                    for (int x = 0; x < gastosAplicados.Count; x++)
                                    {
                                        _logger.Debug("Recorro los valores conviertiendo a hashtable antes");

                                        // Each record must supply the derrama application type,
                                        // the four plot-key parts, the use type, the paraje, both
                                        // surface fields, the price per hectare and the total.
                                        recibosgasto = (Hashtable)gastosAplicados[x];
                                        string tipoGastoEspecial = recibosgasto["gasto_especial_aplicacion_derrama"].ToString();
                                        string codigoCatastralGasto = recibosgasto["codigo_catastral"].ToString() + "-" + recibosgasto["poligono"].ToString() + "-" + recibosgasto["parcela"].ToString() + "-" + recibosgasto["subparcela"].ToString();
                                        string tipoParcelaGasto = recibosgasto["tipo"].ToString();
                                        string paraje = recibosgasto["paraje"].ToString();

                                        _logger.Debug("Recuperados datos NO numericos");

                                        // Para usos agricolas se toma la superficie; para el resto las hectareas equiparadas
                                        double hectareas = 0;
                                        // Agricultural and precario uses take superficie, and
                                        // every other use takes hect_equiparadas; both are rounded
                                        // to four decimals. Agricola is accepted with and without
                                        // the accent here.
                                        if (tipoParcelaGasto.Equals("Agrícola") || tipoParcelaGasto.Equals("Agricola") || tipoParcelaGasto.Equals("Precario"))
                                        {
                                            hectareas = Math.Round(double.Parse(recibosgasto["superficie"].ToString()), 4);
                                        } else {
                                            hectareas = Math.Round(double.Parse(recibosgasto["hect_equiparadas"].ToString()), 4);//Hectareas equiparadas
                                        }

                                        // The price is rounded to two decimals but printed with
                                        // four, so 12.3456 prints as 12.3500 in cultura's format.
                                        // Halves round to even, since Math.Round is called without
                                        // a mode.
                                        double precioGastoHectarea = Math.Round(double.Parse(recibosgasto["gasto_especial_precio_hectarea"].ToString()), 2);
                                        // The total is read from the record rather than computed
                                        // from hectares times price, and it is printed with two
                                        // decimals.
                                        double totalGasto = Math.Round(double.Parse(recibosgasto["total_gasto"].ToString()), 2);
                                        _logger.Debug("Recuperados datos numericos");
                                      

                                        // Creamos la row para la tabla del subgasto
                                        row2 = new System.Collections.ArrayList();
                                        row2.Add(pdf_documento.CrearDatosCelda(paraje));
                                        row2.Add(pdf_documento.CrearDatosCelda(codigoCatastralGasto));
                                        row2.Add(pdf_documento.CrearDatosCelda(tipoParcelaGasto));
                                        row2.Add(pdf_documento.CrearDatosCelda(tipoGastoEspecial));
                                        row2.Add(pdf_documento.CrearDatosCelda(hectareas.ToString("#,0.0000", cultura)));
                                        row2.Add(pdf_documento.CrearDatosCelda(precioGastoHectarea.ToString("#,0.0000", cultura)));
                                        row2.Add(pdf_documento.CrearDatosCelda(totalGasto.ToString("#,0.00", cultura)));
                                        // Every row goes into the table opened for the inner list
                                        // it came from.
                                        pdf_documento.CrearCeldasSinBorde(tablaDetalleUso, row2);


                                        _logger.Debug("Celdas creadas en el pdf");
                                    }


                                }
                            }
                        }

                        // Si se ha creado la tabla meto la linea final para pintar el cierre
                        if (tablaDetalleUso > -1)
                        {
                            // Only the last table of the charge gets this row of seven blank cells
                            // before it is closed. Tables closed earlier inside the loop do not
                            // get it.
                            row2 = new System.Collections.ArrayList();
                            row2.Add(pdf_documento.CrearDatosCelda(" "));
                            row2.Add(pdf_documento.CrearDatosCelda(" "));
                            row2.Add(pdf_documento.CrearDatosCelda(" "));
                            row2.Add(pdf_documento.CrearDatosCelda(" "));
                            row2.Add(pdf_documento.CrearDatosCelda(" "));
                            row2.Add(pdf_documento.CrearDatosCelda(" "));
                            row2.Add(pdf_documento.CrearDatosCelda(" "));
                            pdf_documento.CrearCeldasSinBorde(tablaDetalleUso, row2);
                            pdf_documento.CerrarTabla(tablaDetalleUso, 1);
                        }
                    }

                }

            }

            _logger.Debug("Fin");
        }

    }
}
