/*
 * Builds one multi-invoice PDF for a billing run. It loads the community and the billing record,
 * fetches that run's invoice rows in the requested order, and writes each invoice into the same
 * document. Each invoice gets a summary sheet (header, consumption tables, expense tables, totals,
 * optional chart, bank receipts, free text), then optional detail sections and a page break. The
 * page-break and duplex state lives in instance fields that the helper methods also read, so these
 * fields must be set before the document is opened. The document is created, opened, filled and
 * closed in that order, and only the file name is returned.
 */
using System;
using System.Resources;
using System.Collections;
using System.Collections.Generic;

using log4net;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace QUAVALIO
{
    /// <summary>
    /// Descripción breve de InformeFacturacion.
    /// </summary>
    public partial class InformeFacturacion : CapaNegocioBase
    {
        /// <summary>
        /// Función que genera el PDF con las facturas del periodo indicado
        /// </summary>
        /// <param name="fechaInicio"></param>
        /// <param name="fechaFin"></param>
        /// <returns></returns>
        public string GenerarPdfFacturas(string facturacion,
                                         string fechaInicio,
                                         string fechaFin,
                                         string fechaEmision,
                                         int idFacturacion,
                                         bool logotipo,
                                         bool impreso,
                                         bool grafico,
                                         bool sinSaltoDetalles,
                                         bool peticionesParcela,
                                         bool peticionesHidrante,
                                         bool contadores,
                                         bool gastosUsos,
                                         bool gastosUsuarios,
                                         bool gastosConsumo,
                                         bool gastosHaRiego,
                                         bool gastosParcelas,
                                         string opContentDetalle,
                                         bool incRteFacturas,
                                         bool incCodDIR3,
                                         bool incCodUser,
                                         int orden,
                                         string listaUsuarios,
                                         string listaGastosUsos,
                                         bool dobleCara,
                                         bool parajeParcelaContadores)
        {
            // Doble Cara = > para generar la página en blanco necesaria
            this.DobleCara = dobleCara;

            // mi código de DIR3 para las facturas electrónicas
            this.IncluirCodDIR3 = incCodDIR3;

            // Este será el nombre del PDF que se generará
            if (this.customNamePDF.Length > 0)
            {
                // With a custom name the file becomes "Factura_" plus that name plus a timestamp
                // laid out as day, month, four-digit year, underscore, then 24-hour hours, minutes
                // and seconds, ending in ".pdf". Two runs within the same second therefore produce
                // the same name.
                this.nameFilePdf = "Factura_" + this.customNamePDF + System.DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
            }
            else
            {
                this.nameFilePdf = "Facturas" + System.DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
            }
            // filePdf keeps the full temporary path used to write the document, while nameFilePdf
            // (the bare name) is what the method returns to the caller.
            this.filePdf = Utilidades.GetPathTmp() + this.nameFilePdf;

            // con todas las propiedades inicializadas ya puedo generar el elemento PDF
            pdf_documento.CrearPdf(filePdf);

            // The footer object must be attached before AbrirPdf so that every page, including the
            // first, carries it; setIdentifier is updated later for each invoice.
            this.pie = new PiePaginaInforme();
            pdf_documento.SetHeaderFooter(pie);
            pie.setPageNumberRange(true);

            // LOS DATOS DE LA COMUNIDAD
            Comunidad comunidad = new Comunidad();
            // The community data is loaded once and reused for the header of every invoice in the
            // loop.
            comunidad.LoadComunidad();

            // LOS DATOS DE LA FACTURACION
            FacturacionManager managerFacturacion = new FacturacionManager();
            // The billing record is cast to Facturacion and kept in ObjFacturacion; its VAT
            // setting is copied into conIva so the table helpers can read it without reloading.
            this.ObjFacturacion = (Facturacion)managerFacturacion.LoadFacturacion(idFacturacion);
            _logger.Debug("Recuperado Objeto Facturacion " + this.ObjFacturacion.GetConIva());
            this.conIva = this.ObjFacturacion.GetConIva();
            // Maps orden to an ORDER BY expression. Zero, negatives and any value outside 1 to 5
            // keep invoice-number order. For example, orden = 5 sorts by municipality name and
            // then by user.
            string orderBy = "factura.numero";
            if (orden > 0)
            {
                switch (orden)
                {
                    case 1:
                        orderBy = "factura.numero";
                        break;
                    case 2:
                        orderBy = "usuario";
                        break;
                    case 3:
                        orderBy = "id_contable";
                        break;
                    case 4:
                        orderBy = "codigo_usuario";
                        break;
                    case 5:
                        orderBy = "municipio.nombre,usuario";
                        break;
                    default:
                        orderBy = "factura.numero";
                        break;
                }
            }
            ArrayList listaFacturaciones;
            // A non-empty listaUsuarios limits the run to those users; an empty string fetches
            // every invoice of the billing. Each element of the result is a Hashtable for one
            // invoice row.
            if (listaUsuarios.Length > 0)
            {
                listaFacturaciones = managerFacturacion.GetFacturasByFacturacionAndSelUsers(idFacturacion, orderBy, listaUsuarios);
            }
            else
            {
                listaFacturaciones = managerFacturacion.GetFacturasByFacturacion(idFacturacion, orderBy);
            }

            // These flags are copied into instance properties before the loop because the summary
            // and detail helpers read them rather than taking them as parameters.
            this.IncluirDetallePeticionesParcela = peticionesParcela;
            this.IncluirDetallePeticionesHidrante = peticionesHidrante;
            this.IncluirDetalleContadores = contadores;
            this.IncluirParajeParcelaEnDetalleContadores = parajeParcelaContadores;
            this.IncluirDetalleGastosUsos = gastosUsos;
            this.IncluirDetalleGastosUsuario = gastosUsuarios;
            this.IncluirDetalleGastosConsumo = gastosConsumo;
            this.IncluirDetalleGastosHaRiego = gastosHaRiego;
            this.IncluirDetalleGastosParcela = gastosParcelas;
            this.SinSaltoDetalles = sinSaltoDetalles;
            this.ConLogotipo = logotipo;
            this.PapelImpreso = impreso;
            this.OpcionContenidoDetalle = opContentDetalle;

            // Me creo los objetos manager de consumo y de gastos
            FacturacionConsumoManager manager = new FacturacionConsumoManager();
            // Me creo todos los managers de gastos de facturación
            FacturacionGastoUsuarioManager managerGastoUsuario = new FacturacionGastoUsuarioManager();

            FacturacionGastoUsoManager managerGastoUso = new FacturacionGastoUsoManager();
            // The same query runs twice: with an empty selection it gives all special use charges
            // of the billing, and with listaGastosUsos it gives only the selected ones. Both lists
            // are kept in fields for the use-charge helpers.
            this.listaGastosEspecialesUsosFacturacion = managerGastoUso.GetGastosEspecialesFacturacionBySel(idFacturacion, "");
            this.listaGastosEspecialesUsosFacturacionSel = managerGastoUso.GetGastosEspecialesFacturacionBySel(idFacturacion, listaGastosUsos);

            FacturacionGastoParcelaManager managerGastoParcela = new FacturacionGastoParcelaManager();
            // Parcel charges are fetched once for the whole billing and stored in a field, instead
            // of being queried again for each invoice.
            this.listaGastosEspecialesParcelaFacturacion = managerGastoParcela.GetGastosEspecialesParcelaFacturacion(idFacturacion);

            FacturacionGastoDerramaManager managerGastoDerramaConsumo = new FacturacionGastoDerramaManager();

            FacturacionGastoHaRiegoManager managerGastoHaRiego = new FacturacionGastoHaRiegoManager();

            // Bucle que recorre las facturas
            IEnumerator enumeradorFacturaciones = listaFacturaciones.GetEnumerator();
            // datosACambiar holds the current invoice row; valorContador counts rows from 1 and
            // doubles as the page identifier given to the footer.
            Hashtable datosACambiar;
            int valorContador = 1;
            // The PDF has to be opened after the header/footer is set and before any table is
            // written.
            pdf_documento.AbrirPdf();

            // The enumerator is advanced exactly once per pass, and the loop runs Count times, so
            // each row is visited once. For 3 rows the counter goes 1, 2, 3 and then stops at 4.
            while (valorContador <= listaFacturaciones.Count)
            {
                // me posiciono y recupero la factura actual
                enumeradorFacturaciones.MoveNext();
                datosACambiar = (Hashtable)enumeradorFacturaciones.Current;

                // A row without a user id writes no invoice content, but it still reaches the page
                // break and duplex logic after this block, so it can add pages.
                if (datosACambiar["id_usuario"].ToString().Length > 0)
                {
                    _logger.Debug("recuperar Identificador de la factura");
                    // recuperar el identificador de la factura
                    int idFactura = int.Parse(datosACambiar["id_factura"].ToString());

                    // GENERAR PDF
                    // Establecer la página actual, para generar el pie de página
                    this.pie.setIdentifier(valorContador);

                    // The row is expected to contain id_usuario, id_factura, importe_consumo,
                    // importe_gasto, total_factura, iva, porcentaje, electronica and both due
                    // dates; the parses in this block throw if any of them is missing or not
                    // numeric.
                    _logger.Debug("valor Contador " + valorContador.ToString() + " usuario " + datosACambiar["id_usuario"].ToString());
                    // Cabecera
                    pdf_documento.SetTamanyoFuenteGrande();
                    // The header and client block are written first, then the summary header row,
                    // and only after that the consumption tables, so the layout follows the order
                    // of these calls.
                    cabeceraComunidadFactura(comunidad);
                    rellenardatosFactura(datosACambiar, datosACambiar, comunidad, incRteFacturas, incCodUser);
                    // parte de cabecera de las tablas
                    cabeceraHojaResumen();

                    // CONSUMO
                    double totalAcequias = 0;
                    double totalContadores = 0;
                    // Ditch and meter totals are summed into the consumption total. They are also
                    // used later to decide whether consumption detail pages are written at all.
                    double totalConsumo = 0;

                    // Rellenar la información por tablas
                    _logger.Debug("Antes de llamar a GenerarDetalleAcequia");
                    // TABLA CONSUMO CIVIL ACEQUIAS
                    totalAcequias = GenerarResumenAcequias(int.Parse(datosACambiar["id_usuario"].ToString()), fechaInicio, fechaFin, idFactura);
                    // TABLA CONSUMO CIVIL CONTADORES Y ELEMENTOS ESPECIALES (USOS)

                    totalContadores = GenerarResumenContadores(int.Parse(datosACambiar["id_usuario"].ToString()), fechaInicio, fechaFin, idFactura);

                    // TABLA CONSUMO CIVIL
                    totalConsumo = totalAcequias + totalContadores;

                    // GASTOS
                    double totalGastosUsuario = 0;
                    double totalGastosUsos = 0;
                    double totalGastosDerramaConsumo = 0;
                    double totalGastosHaRiego = 0;
                    double totalGastosParcelas = 0;
                    // The per-table sums returned by the expense helpers only decide which detail
                    // sections appear later. The totals printed in the summary come from the
                    // invoice row itself (consumption, expenses, total, VAT and percentage), not
                    // from these sums.
                    double totalGastos = 0;

                    //TABLA DE GASTOS USOS
                    totalGastosUsos = GenerarResumenGastosUsos(managerGastoUso, idFacturacion, int.Parse(datosACambiar["id_usuario"].ToString()));

                    //TABLA DE GASTOS USUARIO
                    totalGastosUsuario = GenerarResumenGastosUsuario(managerGastoUsuario, idFacturacion, int.Parse(datosACambiar["id_usuario"].ToString()), false);

                    //TABLA DE GASTOS PARCELA
                    totalGastosParcelas = GenerarResumenGastosParcelas(managerGastoParcela, idFacturacion, int.Parse(datosACambiar["id_usuario"].ToString()));

                    // TABLA DE GASTOS DERRAMA (CONSUMO)
                    ArrayList listaGastos = managerGastoDerramaConsumo.GetGastosAplicacionPorGastoDerramaConsumo(idFacturacion, int.Parse(datosACambiar["id_usuario"].ToString()));
                    // listaGastos is kept in a local because the consumption-expense detail
                    // section further down loops over the same list instead of querying again.
                    totalGastosDerramaConsumo = GenerarResumenGastosDerramaConsumo(listaGastos, idFacturacion, int.Parse(datosACambiar["id_usuario"].ToString()));

                    // TABLA DE GASTOS HA RIEGO
                    totalGastosHaRiego = GenerarResumenGastosHaRiego(managerGastoHaRiego, idFacturacion, int.Parse(datosACambiar["id_usuario"].ToString()));

                    // TODOS LLOS GASTOS
                    totalGastos = totalGastosUsuario + totalGastosUsos + totalGastosDerramaConsumo + totalGastosHaRiego;

                    // RESUMEN DE TOTALES DE LA FACTURA
                    datosTotalFactura(double.Parse(datosACambiar["importe_consumo"].ToString()),
                                                          double.Parse(datosACambiar["importe_gasto"].ToString()),
                                                          double.Parse(datosACambiar["total_factura"].ToString()),
                                                          double.Parse(datosACambiar["iva"].ToString()),
                                                          int.Parse(datosACambiar["porcentaje"].ToString()));

                    // The chart is built per invoice only when requested. An empty path from
                    // CreateChart means no image, so nothing is inserted in that case.
                    if (grafico)
                    {
                        // Generar el gráfico
                        _logger.Debug("ANTES de generar gráfico");
                        GraficoFactura gf = new GraficoFactura();
                        string rutaGrafico = gf.CreateChart(fechaInicio, fechaFin, int.Parse(datosACambiar["id_usuario"].ToString()), idFactura);
                        _logger.Debug("DESPUES de generar gráfico");

                        // TABLA DE GRÁFICO DE EVOLUCIÓN DE CONSUMOS
                        if (rutaGrafico.Length > 0)
                        {
                            IncluirGraficoEnFactura(rutaGrafico);
                        }
                    }

                    // TABLA DE RECIBOS Y BANCOS
                    bool esElectronica = System.Convert.ToBoolean(datosACambiar["electronica"].ToString());
                    // The receipts and banks table receives both due dates and whether the invoice
                    // is electronic, read from the row as a boolean string.
                    GenerarResumenBancos(managerFacturacion,
                                        int.Parse(datosACambiar["id_usuario"].ToString()),
                                        datosACambiar["fecha_vencimiento"].ToString(),
                                        esElectronica,
                                        datosACambiar["fecha_segundo_vencimiento"].ToString());

                    // escribimos lo del txt_libre en el PDF
                    escribirTxtLibre();


                    //************* DETALLE (en otra hoja o no)
                    // CONSUMOS (ESPECIAL O NORMAL)
                    if (totalAcequias > 0 && (this.IncluirDetallePeticionesParcela || this.IncluirDetallePeticionesHidrante))
                    {
                        // Each detail section uses the same rule. When SinSaltoDetalles is true,
                        // the first section written for an invoice forces one new page and sets
                        // SaltoPaginaHojaResumenDetalle, so later sections of the same invoice
                        // continue on that page. The flag is reset at the end of each invoice.
                        if (this.SaltoPaginaHojaResumenDetalle == false && this.SinSaltoDetalles == true)
                        {
                            pdf_documento.NuevaPagina();
                            this.SaltoPaginaHojaResumenDetalle = true;
                        }

                        //Puede haber concesiones sin entradas
                        if (this.IncluirDetallePeticionesParcela)
                        {
                            // The query result is assumed to be a single aggregate row holding the
                            // earliest start and latest end of use across the invoice's
                            // concessions. With no rows the detail is skipped, since concessions
                            // may have no entries.
                            ArrayList fechasConcesiones = manager.GetFechasAsignacionConsumosPeticiones(idFactura);
                            _logger.Debug(totalAcequias + " hay consumo acequias " + fechasConcesiones.Count.ToString());
                            if (fechasConcesiones.Count > 0)
                            {

                                Hashtable fechas = (Hashtable)fechasConcesiones[0];
                                // Here the concession dates are reduced to short date strings
                                // before being passed on and used in the "Periodo de ... hasta
                                // ..." label.
                                string fechaInicioConAcequias = DateTime.Parse(fechas["min_concesion_fecha_inicio_uso"].ToString()).ToShortDateString();
                                string fechaFinConAcequias = DateTime.Parse(fechas["max_concesion_fecha_fin_uso"].ToString()).ToShortDateString();
                                string PeriodoConAcequias = "Periodo de " + fechaInicioConAcequias + " hasta " + fechaFinConAcequias;
                                _logger.Debug("periodo recuperado " + fechaInicioConAcequias + "--" + fechaFinConAcequias);
                                GenerarDetalleSimpleConcesiones(manager, int.Parse(datosACambiar["id_usuario"].ToString()), idFactura, fechaInicioConAcequias, fechaFinConAcequias, 0, PeriodoConAcequias);
                            }
                        }

                        //Puede haber hidrantes sin entradas
                        if (this.IncluirDetallePeticionesHidrante)
                        {
                            // The hydrant detail reads the same min/max row from the same query.
                            // Unlike the parcel branch, it passes the raw date strings without
                            // reformatting them.
                            ArrayList fechaHidrantes = manager.GetFechasAsignacionConsumosPeticiones(idFactura);
                            _logger.Debug(totalAcequias + " hay consumo acequias " + fechaHidrantes.Count.ToString());
                            if (fechaHidrantes.Count > 0)
                            {

                                Hashtable fechas = (Hashtable)fechaHidrantes[0];
                                string fechaInicioHidrantes = fechas["min_concesion_fecha_inicio_uso"].ToString();
                                string fechaFinHidrantes = fechas["max_concesion_fecha_fin_uso"].ToString();
                                string PeriodoHidrantes = "Periodo de " + fechaInicioHidrantes + " hasta " + fechaFinHidrantes;
                                _logger.Debug("periodo recuperado " + fechaInicioHidrantes + "--" + fechaFinHidrantes);
                                GenerarDetalleSimpleConcesionesHidrante(manager, int.Parse(datosACambiar["id_usuario"].ToString()), idFactura, fechaInicioHidrantes, fechaFinHidrantes, 0, PeriodoHidrantes);
                            }
                        }
                    }

                    // CONTADORES
                    if (totalContadores > 0 && this.IncluirDetalleContadores)
                    {
                        // Meter detail needs both a positive meter total and the meter flag. Its
                        // period comes from the min_fecha_inicio and max_fecha_fin of the first
                        // row returned for the invoice.
                        if (this.SaltoPaginaHojaResumenDetalle == false && this.SinSaltoDetalles == true)
                        {
                            pdf_documento.NuevaPagina();
                            this.SaltoPaginaHojaResumenDetalle = true;
                        }
                        // With no rows returned there is no period to show, so no meter detail is
                        // written even when the meter total is positive.
                        ArrayList fechasContadores = manager.GetFechasAsignacionConsumosContadoresUsos(idFactura);
                        _logger.Debug(totalContadores + " hay consumo contadores " + fechasContadores.Count.ToString());
                        if (fechasContadores.Count > 0)
                        {
                            Hashtable fechas = (Hashtable)fechasContadores[0];
                            string fechaInicioContadores = fechas["min_fecha_inicio"].ToString();
                            string fechaFinContadores = fechas["max_fecha_fin"].ToString();
                            string Periodo = "Periodo de " + fechaInicioContadores + " hasta " + fechaFinContadores;
                            _logger.Debug("periodo recuperado " + fechaInicioContadores + "--" + fechaFinContadores);
                            // "normal" chooses the simple meter listing. Any other value of
                            // OpcionContenidoDetalle chooses the complete listing, which also
                            // takes an empty unit filter.
                            if (this.OpcionContenidoDetalle.Equals("normal"))
                            {
                                GenerarDetalleSimpleContadores(manager, int.Parse(datosACambiar["id_usuario"].ToString()), fechaInicioContadores, fechaFinContadores, 0, Periodo, idFactura);
                            }
                            else
                            {
                                GenerarDetalleCompletoContadores(manager, int.Parse(datosACambiar["id_usuario"].ToString()), fechaInicioContadores, fechaFinContadores, 0, Periodo, "", idFactura);
                            }
                        }
                    }

                    // GASTOS DE USOS
                    if (totalGastosUsos > 0 && this.IncluirDetalleGastosUsos)
                    {
                        // Use-charge detail is written only when the summary sum for use charges
                        // is positive and the matching flag is set.
                        _logger.Debug("hay gastos de usos generando detalle");
                        if (this.SaltoPaginaHojaResumenDetalle == false && this.SinSaltoDetalles == true)
                        {
                            pdf_documento.NuevaPagina();
                            this.SaltoPaginaHojaResumenDetalle = true;
                        }
                        // Both branches of the content option call the same complete use-charge
                        // routine.
                        if (this.OpcionContenidoDetalle.Equals("normal"))
                        {
                            GenerarDetalleCompletoGastosUsos(managerGastoUso, idFacturacion, int.Parse(datosACambiar["id_usuario"].ToString()));
                        }
                        else
                        {
                            GenerarDetalleCompletoGastosUsos(managerGastoUso, idFacturacion, int.Parse(datosACambiar["id_usuario"].ToString()));
                        }
                    }

                    // GASTOS DE PARCELAS
                    if (totalGastosParcelas > 0 && this.IncluirDetalleGastosParcela)
                    {
                        _logger.Debug("hay gastos de parcelas generando detalle");
                        if (this.SaltoPaginaHojaResumenDetalle == false && this.SinSaltoDetalles == true)
                        {
                            pdf_documento.NuevaPagina();
                            this.SaltoPaginaHojaResumenDetalle = true;
                        }
                        // Parcel-charge detail follows the same "normal" versus other choice
                        // between the simple and the complete routine.
                        if (this.OpcionContenidoDetalle.Equals("normal"))
                        {
                            GenerarDetalleSimpleGastosParcelas(managerGastoParcela, idFacturacion, int.Parse(datosACambiar["id_usuario"].ToString()));
                        }
                        else
                        {
                            GenerarDetalleCompletoGastosParcelas(managerGastoParcela, idFacturacion, int.Parse(datosACambiar["id_usuario"].ToString()));
                        }
                    }

                    // GASTOS DE ADMINISTRATIVOS(USUARIO)
                    if (totalGastosUsuario > 0 && this.IncluirDetalleGastosUsuario)
                    {
                        // The administrative (user) charges use the same routine as the summary
                        // table; the final true argument makes it write the detail form instead.
                        _logger.Debug("Gastos de usuario existentes generando detalle");
                        if (this.SaltoPaginaHojaResumenDetalle == false && this.SinSaltoDetalles == true)
                        {
                            pdf_documento.NuevaPagina();
                            this.SaltoPaginaHojaResumenDetalle = true;
                        }
                        GenerarResumenGastosUsuario(managerGastoUsuario, idFacturacion, int.Parse(datosACambiar["id_usuario"].ToString()), true);
                    }


                    // GASTOS DE CONSUMO (GASTO SOBRE TIEMPO O ELEMENTO)
                    if (totalGastosDerramaConsumo >= 0 && this.IncluirDetalleGastosConsumo)
                    {
                        // This section depends on the flag and on the derrama total not being
                        // negative, so with the flag on it runs even when that total is zero. An
                        // empty listaGastos then writes nothing.
                        _logger.Debug("Gastos de Consumo existentes generando detalle");
                        if (this.SaltoPaginaHojaResumenDetalle == false && this.SinSaltoDetalles == true)
                        {
                            pdf_documento.NuevaPagina();
                            this.SaltoPaginaHojaResumenDetalle = true;
                        }
                        // bucle por si hubiera más de uno de estos
                        string gasto = "";
                        // Each entry of listaGastos supplies its own period, name, consumption
                        // type and unit filter, so each expense gets its own detail window.
                        for (int j = 0; j < listaGastos.Count; j++)
                        {
                            Hashtable datosGasto = (Hashtable)listaGastos[j];
                            _logger.Debug("Bucle creando el detalle de contadores para el gasto " + datosGasto["nombre"].ToString());
                            string fechaInicioGasto = datosGasto["fecha_inicio"].ToString();
                            string fechaFinGasto = datosGasto["fecha_fin"].ToString();
                            string GastoYaInformado = datosGasto["nombre"].ToString();
                            string TipoConsumo = datosGasto["tipo_consumo"].ToString();
                            string filtroElementos = datosGasto["filtrounidades"].ToString();

                            // k is the position in listaGastos and is passed on as the index
                            // argument of the detail routines.
                            int k = j;
                            // solo ejecutar si no es un gasto con la separación por concesiones o elementos
                            if (!GastoYaInformado.Equals(gasto))
                            {
                                gasto = GastoYaInformado;
                                // Only a row whose name differs from the previous one is rendered;
                                // gasto remembers just the last name. For names A, A, B the
                                // routines run for positions 0 and 2. For A, B, A they run three
                                // times.
                                if (TipoConsumo.Equals("peticion") || TipoConsumo.Equals("todos"))
                                {
                                    GenerarDetalleSimpleConcesiones(manager, int.Parse(datosACambiar["id_usuario"].ToString()), idFactura, fechaInicioGasto, fechaFinGasto, k, GastoYaInformado);
                                }
                                if (TipoConsumo.Equals("contador") || TipoConsumo.Equals("todos"))
                                {
                                    if (this.OpcionContenidoDetalle.Equals("normal"))
                                    {
                                        GenerarDetalleSimpleContadores(manager, int.Parse(datosACambiar["id_usuario"].ToString()), fechaInicioGasto, fechaFinGasto, k, GastoYaInformado, 0);
                                    }
                                    else
                                    {
                                        GenerarDetalleCompletoContadores(manager, int.Parse(datosACambiar["id_usuario"].ToString()), fechaInicioGasto, fechaFinGasto, k, GastoYaInformado, filtroElementos, 0);
                                    }
                                }
                            }
                        }

                    }

                    // GASTOS DE HECTÁREA
                    if (totalGastosHaRiego >= 0 && this.IncluirDetalleGastosHaRiego)
                    {
                        // Per-hectare irrigation detail runs whenever its flag is set and the
                        // total is not negative, so a zero total still gets a section.
                        _logger.Debug("hay gastos de ha/riego generando detalle");
                        if (this.SaltoPaginaHojaResumenDetalle == false && this.SinSaltoDetalles == true)
                        {
                            pdf_documento.NuevaPagina();
                            this.SaltoPaginaHojaResumenDetalle = true;
                        }
                        GenerarDetalleSimpleGastosHaRiego(managerGastoHaRiego, idFacturacion, int.Parse(datosACambiar["id_usuario"].ToString()));
                    }

                    // before next page
                    this.SaltoPaginaHojaResumenDetalle = false;
                }
                // Every row ends with a page break, so the next invoice starts on a fresh page
                // whether or not content was written.
                pdf_documento.NuevaPagina();
                // The page number is read from the footer right after the break and is used to
                // keep page parity in duplex mode.
                int valor2 = pie.getPageNumberActual();
                if (this.DobleCara == true)
                {
                    _logger.Debug("DOBLE CARA 2");
                    _logger.Debug("PAGINA REAL 5 " + pie.getPageNumberActual() + " valor Contador " + valorContador + " valor resto" + (valor2 % 2) + " pag Act " + valor2);
                    // When the reported page number is odd, a blank page and one more break are
                    // added. For example, 3 adds the blank page and 4 does not.
                    if (valor2 % 2 != 0)
                    {
                        _logger.Debug("PAGINA EN BLANCO " + pie.getPageNumberActual() + " valor Contador " + valorContador + " Página Siguiente " + valor2);
                        pdf_documento.NuevaPaginaBlanco();
                        pdf_documento.NuevaPagina();
                    }
                }
                // The counter drives both the loop condition and the footer identifier for the
                // next invoice.
                valorContador++;
            }
            // Closing finishes and writes the file at filePdf; nothing more can be added after
            // this call.
            pdf_documento.CerrarPdf();

            // Callers receive only the file name. The directory comes from Utilidades.GetPathTmp.
            return this.nameFilePdf;
        }

        /// <summary>
        /// Writes the summary sheet's title row: a six-column borderless table with five blank
        /// spacer cells and the summary caption in the last column.
        /// </summary>
        public void cabeceraHojaResumen()
        {
            // hacemos la tabla para la cabecera
            int tabla = pdf_documento.CrearTabla(6);

            // The five cells of spaces fill the first columns, so the caption lands in the sixth
            // and right-most column of the row.
            ArrayList celdas = new ArrayList();
            // construimos el array de celdas
            for (int i = 0; i < 5; i++)
            {
                celdas.Add(pdf_documento.CrearDatosCelda("      "));
            };
            // Referente al resumen de los gastos e ingresos que ha tenido la comunidad.
            celdas.Add(pdf_documento.CrearDatosCelda(this.CabHojaResumen, ""));
            // The color is set before the cells are created, so it applies to the row built by the
            // next CrearCeldasSinBorde call.
            pdf_documento.SetColorCelda("gris");
            pdf_documento.CrearCeldasSinBorde(tabla, celdas);

            // cerramos la tabla con los datos de la cabecera
            pdf_documento.CerrarTabla(tabla);
        }

        /// <summary>
        /// Builds and runs a fixed listing query with one row per user parcel charge of a single
        /// billing, and returns the rows from EjecutaSelect.
        /// </summary>
        private ArrayList recuperarDatosListadoRaldemex()
        {
            // The billing id and the two charge names are fixed literals that are concatenated
            // directly into the SQL text below.
            string idFacturacion = "677";
            string gastoanual = "CANON DEL VAL 2019";
            string pasoagua = "GASTO EXTRAORDINARIO Y URGENTE ROTURA TUBO QUEILES";

            // Subquery q1 joins invoice, user, location, bank, charge, parcel and hydraulic-line
            // tables to give one row for each charge applied to each parcel. The user's bank comes
            // through a left join, so users without an active bank still appear.
            string sql = "select q1.numero, q1.total_factura, q1.fecha_emision, q1.fecha_vencimiento, q1.id_usuario, q1.apellido1, q1.apellido2, q1.nombre, q1.nif, q1.calle_numero, q1.codigo_postal, q1.poblacion, q1.provincia, q1.banco, q1.idfactura,";
            sql = sql + " q1.total_gasto, q1.precio_hectarea, q1.poligono, q1.parcela, q1.subparcela, q1.paraje, q1.superficie, q2.costeriegos, q2.numriegos, q3.canonval,q3.precioval, q3.totalval";
            sql = sql + " from (SELECT factura.numero, factura.total_factura, facturacion.fecha_emision, facturacion.fecha_vencimiento, factura.id_usuario, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.nif, usuario.calle_numero, usuario.codigo_postal, municipio.nombre as poblacion, provincia.nombre as provincia,";
            sql = sql + " banco.nombre as banco, factura.id as idfactura, gasto_aplicacion.total_gasto, gasto_especial.precio_hectarea, parcela.poligono, parcela.parcela, parcela.subparcela, linea_hidraulica.nombre as paraje,";
            // idcatastro concatenates polígono, parcela and subparcela. Later it is matched
            // against the concept text of the user charges in q2.
            sql = sql + " parcela.poligono || parcela.parcela || parcela.subparcela as idcatastro, uso_agricola.superficie FROM facturacion, factura, usuario left join (banco_usuario inner join banco on banco_usuario.id_banco = banco.id inner join banco_usuario_activo on banco_usuario.id=banco_usuario_activo.id_banco_usuario ) on usuario.id=banco_usuario.id_usuario,";
            sql = sql + " provincia, municipio, gasto_aplicacion, gasto_especial, uso, parcela, paraje, uso_agricola, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea,linea_hidraulica";
            sql = sql + " WHERE facturacion.id = factura.id_facturacion AND factura.id_usuario = usuario.id AND factura.id = gasto_aplicacion.id_factura AND";
            sql = sql + " usuario.id_municipio = municipio.id AND municipio.id_provincia = provincia.id AND gasto_aplicacion.id_uso = uso.id AND gasto_aplicacion.id_gasto_especial = gasto_especial.id AND uso.id_parcela = parcela.id AND";
            sql = sql + " parcela.id_paraje = paraje.id AND uso.id = uso_agricola.id_uso";
            sql = sql + " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND";
            sql = sql + " secundario_linea.id = secundario_toma.id_secundario_linea AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica";
            // q1 leaves out both named charges and limits the rows to the fixed billing. Its inner
            // ORDER BY is superseded by the final ORDER BY of the outer query.
            sql = sql + " AND gasto_especial.nombre <> '" + gastoanual + "' AND gasto_especial.nombre <> '" + pasoagua + "' AND facturacion.id =  " + idFacturacion + " ORDER BY usuario.apellido1 ASC, usuario.apellido2 ASC, usuario.nombre ASC, parcela.poligono ASC, parcela.parcela ASC, parcela.subparcela ASC) as q1";
            // q2 left-joins user-level charges of the same billing by invoice and by catastral
            // concept. Its total is exposed as costeriegos and its price as numriegos, and both
            // are null when no match exists.
            sql = sql + " LEFT JOIN (SELECT gasto_aplicacion_usuario.id_factura, gasto_aplicacion_usuario.concepto, gasto_aplicacion_usuario.id_usuario, gasto_aplicacion_usuario.total as costeriegos, gasto_aplicacion_usuario.precio as numriegos";
            sql = sql + " FROM gasto_aplicacion_usuario INNER JOIN gasto_especial_usuario ON gasto_aplicacion_usuario.id_gasto_especial_usuario = gasto_especial_usuario.id WHERE gasto_especial_usuario.id_facturacion = " + idFacturacion + ") as q2 on (q1.idfactura = q2.id_factura and q1.idcatastro = q2.concepto) left join ";
            // q3 sums the charges of the excluded annual charge for each invoice and left-joins
            // them as canonval, precioval and totalval, so invoices without that charge get nulls.
            sql = sql + "(select gasto_especial.nombre as canonval, gasto_especial.precio_hectarea as precioval, gasto_aplicacion.id_factura as idfactura, sum(gasto_aplicacion.total_gasto) as totalval";
            sql = sql + " FROM gasto_especial inner join gasto_aplicacion on gasto_especial.id = gasto_aplicacion.id_gasto_especial WHERE gasto_especial.nombre = '" + gastoanual + "' group by gasto_aplicacion.id_factura, gasto_especial.nombre, gasto_especial.precio_hectarea";
            sql = sql + " ) as q3 ON (q3.idfactura = q1.idfactura)";
            sql = sql + " ORDER BY q1.apellido1, q1.apellido2, q1.nombre";

            // tipos names the result columns in the same order as the outer SELECT list and is
            // passed to EjecutaSelect together with the SQL; the two lists must be kept in step.
            string tipos = "numero, total_factura, fecha_emision, fecha_vencimiento, id_usuario, apellido1, apellido2, nombre, nif, calle_numero, codigo_postal, poblacion, provincia, banco, idfactura, total_gasto, precio_hectarea, poligono, parcela, subparcela, paraje, superficie, costeriegos, numriegos, canonval, precioval, totalval";

            // The result is returned as the ArrayList produced by EjecutaSelect.
            return (database.EjecutaSelect(sql, tipos));
        }

        /// <summary>
        /// Writes a two-column client and invoice block. It reads apellido1, apellido2, nombre,
        /// nif, calle_numero, codigo_postal, poblacion and provincia from datosCliente, and numero
        /// and fecha_emision from datosFactura.
        /// </summary>
        private void rellenardatosFacturaRaldemex(Hashtable datosFactura, Hashtable datosCliente)
        {
            // The widths 52 and 48 set the relative size of the two columns, and both columns are
            // left-aligned.
            int tabla = pdf_documento.CrearTabla(2);
            float[] anchos = { 52, 48 };
            pdf_documento.setAnchoDeColumnasTabla(tabla, anchos);
            ArrayList aligns = new ArrayList();
            aligns.Add("izquierda");
            aligns.Add("izquierda");
            pdf_documento.SetAlignTabla(tabla, aligns);
            ArrayList columnas = new ArrayList();
            // Referente a los datos de la factura.
            columnas.Add(pdf_documento.CrearDatosCelda(this.CabDatosFactura, ""));
            columnas.Add(pdf_documento.CrearDatosCelda(""));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tabla, columnas);

            // fila con el nombre - titular
            columnas = new ArrayList();

            String nomTitular;
            // The holder name is built as first surname, second surname and given name separated
            // by spaces. It is placed after the caption in the left cell and again on its own in
            // the right cell.
            nomTitular = datosCliente["apellido1"].ToString() + " " + datosCliente["apellido2"].ToString() + " " + datosCliente["nombre"].ToString();
            columnas.Add(pdf_documento.CrearDatosCelda(this.CabTitular + " ", nomTitular));
            columnas.Add(pdf_documento.CrearDatosCelda(nomTitular));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tabla, columnas);

            //fila con el nif - domicilio
            columnas = new ArrayList();
            columnas.Add(pdf_documento.CrearDatosCelda(this.CabNif + " ", datosCliente["nif"].ToString()));
            columnas.Add(pdf_documento.CrearDatosCelda(datosCliente["calle_numero"].ToString()));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tabla, columnas);

            //fila con la población - número de factura
            String poblacion;
            // Postal code, town and province are joined with runs of spaces into a single string
            // shown after "C.P. : " in the right column of the invoice-number row.
            poblacion = datosCliente["codigo_postal"].ToString() + "  " + datosCliente["poblacion"].ToString() + "   " + datosCliente["provincia"].ToString();
            columnas = new ArrayList();
            columnas.Add(pdf_documento.CrearDatosCelda(this.CabNumFactura + " ", datosFactura["numero"].ToString()));
            columnas.Add(pdf_documento.CrearDatosCelda("C.P. : ", poblacion));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tabla, columnas);

            //fila con la fecha de emision
            DateTime fecha = DateTime.Parse(datosFactura["fecha_emision"].ToString());
            // The emission date is parsed with the current culture and printed as a short date;
            // the right cell of this last row is a single space.
            columnas = new ArrayList();
            columnas.Add(pdf_documento.CrearDatosCelda(this.CabFechaEmision + " ", fecha.ToShortDateString()));
            columnas.Add(pdf_documento.CrearDatosCelda(" "));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(tabla, columnas);

            //Cerramos la tabla de cliente y datos de factura
            pdf_documento.CerrarTabla(tabla);
        }
    }
}
