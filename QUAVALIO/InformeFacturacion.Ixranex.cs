using System;
using System.Collections;
using log4net;
using System.Collections.Generic;

namespace QUAVALIO
{
    public partial class InformeFacturacion:CapaNegocioBase
    {
        private static readonly ILog _logger = LogManager.GetLogger("InformeFacturacion");

        public string GenerarPdfFacturasIxranex(string facturacion, string fechaInicio, string fechaFin,string fechaEmision, int idFacturacion, bool logotipo, bool impreso, bool grafico, bool sinSaltoDetalles, bool peticionesParcela, bool peticionesHidrante, bool contadores, bool gastosUsos, bool gastosUsuarios, bool gastosConsumo, bool gastosHaRiego, bool gastosParcelas, string opContentDetalle, bool incRteFacturas, int orden, string listaUsuarios)    
        {
            //generamos un nombre para el pdf que se ha de generar
            nameFilePdf = "Facturas" + System.DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";


            //Ruta para guardar el pdf igual que en el resto de informes
            filePdf = Utilidades.GetPathTmp() + nameFilePdf;

            //Crear PDF
            pdf_documento.CrearPdf(filePdf);
            Comunidad obj_comunidad = new Comunidad();
            obj_comunidad.LoadComunidad();

            //Recuperar la lista de facturas del idFacturacion
            FacturacionManager facturacionM = new FacturacionManager();
            // The chosen string is passed as the ordering for the invoice query. Zero, negative or
            // unknown values of orden fall back to invoice number.
            string strOrden = "factura.numero";
            if (orden > 0)
            {
                switch (orden)
                {
                    case 1: strOrden = "factura.numero"; break;
                    case 2: strOrden = "usuario"; break;
                    case 3: strOrden = "id_contable"; break;
                    case 4: strOrden = "codigo_usuario"; break;
                    case 5: strOrden = "municipio.nombre,usuario"; break;
                    default: strOrden = "factura.numero"; break;
                };
            }

			ArrayList al_facturas;
            // A non-empty listaUsuarios limits the run to the selected users. A null listaUsuarios
            // throws on Length.
            if (listaUsuarios.Length > 0)
            {
                al_facturas = facturacionM.GetFacturasByFacturacionAndSelUsers(idFacturacion, strOrden, listaUsuarios);
            }
            else
            {
                al_facturas = facturacionM.GetFacturasByFacturacion(idFacturacion, strOrden);
            }

            //recuperar la opción de contenido de la factura
            this.IncluirDetallePeticionesParcela = peticionesParcela;
            this.IncluirDetallePeticionesHidrante = peticionesHidrante;
            this.IncluirDetalleContadores = contadores;
            this.IncluirDetalleGastosUsos = gastosUsos;
            this.IncluirDetalleGastosUsuario = gastosUsuarios;
            this.IncluirDetalleGastosConsumo = gastosConsumo;
            this.IncluirDetalleGastosHaRiego = gastosHaRiego;
            this.IncluirDetalleGastosParcela = gastosParcelas;
            this.SinSaltoDetalles = sinSaltoDetalles;
            this.ConLogotipo = logotipo;
            this.PapelImpreso = impreso;
            this.OpcionContenidoDetalle = opContentDetalle;


            //Crear los managers de detalle de la facturación
            FacturacionConsumoManager facturacionC = new FacturacionConsumoManager();
            FacturacionGastoUsuarioManager facturacionGU = new FacturacionGastoUsuarioManager();
            FacturacionGastoUsoManager facturacionGUs = new FacturacionGastoUsoManager();
            // These lists are loaded once for the whole billing run and stored on the instance,
            // where the summary and detail methods can use them for every invoice.
            this.listaGastosEspecialesUsosFacturacion = facturacionGUs.GetGastosEspecialesFacturacionBySel(idFacturacion, "");
            FacturacionGastoParcelaManager facturacionGP = new FacturacionGastoParcelaManager();
            this.listaGastosEspecialesParcelaFacturacion = facturacionGP.GetGastosEspecialesParcelaFacturacion(idFacturacion);
            FacturacionGastoDerramaManager facturacionGD = new FacturacionGastoDerramaManager();
            FacturacionGastoHaRiegoManager facturacionGHa = new FacturacionGastoHaRiegoManager();
            //Recorrer la lista de facturas
            IEnumerator ienum = al_facturas.GetEnumerator();
            Hashtable datosFactura;
            int numeroFactura = 1;

            //Crear el documento PDF
            pdf_documento.AbrirPdf();

            // The loop counts invoices rather than testing MoveNext, so the enumerator is advanced
            // exactly al_facturas.Count times. An empty list skips the loop and still produces a
            // closed, empty document.
            while (numeroFactura <= al_facturas.Count)
            {
                ienum.MoveNext();
                datosFactura = (Hashtable)ienum.Current;
                // Rows with an empty id_usuario are skipped without a page, but numeroFactura is
                // still incremented below so the loop ends. Every int.Parse of id_usuario further
                // down depends on this check.
                if (datosFactura["id_usuario"].ToString().Length > 0)
                {
                    //recuperar el id de la factura
                    _logger.Debug("recuperar Identificador de la factura");
                    int id_fac = int.Parse(datosFactura["id_factura"].ToString());

                    //generar cabecera de la factura
                    pdf_documento.NuevaPagina();
                    pdf_documento.SetTamanyoFuenteGrande();

                    cabeceraComunidadFactura(obj_comunidad);

                    //datos usuario + numero de factura + fecha emisión + lectura inicio + lectura fin
                    this.rellenardatosFacturaIxranex(datosFactura, datosFactura, obj_comunidad, incRteFacturas);

                    //Hoja Resumen de la factura
                    this.cabeceraHojaResumen();

                    //imrpimir importe aforo genrado en las consultas por acequias
                    double importeAforado=0;
                    double importeContadores=0;
                    double importeTotalAforado=0;

                    //generar detalle de la factura
                    _logger.Debug("Antes de llamar a GenerarDetalleAcequia");
                    // The returned amounts decide which detail sections are printed further down.
                    // Each summary section draws its own table before returning its amount.
                    importeAforado = this.GenerarResumenAcequiasIxranex(int.Parse(datosFactura["id_usuario"].ToString()), fechaInicio,
                        fechaFin, id_fac);
                    importeContadores=this.GenerarResumenContadores(int.Parse(datosFactura["id_usuario"].ToString()), fechaInicio,
                        fechaFin, id_fac);

                    importeTotalAforado = importeAforado + importeContadores;

                    //Generar Detalle Gastos Usuario
                    double importeGastosUsuario = 0;
                    double importeGastosUso = 0;
                    double importeGastosConsumo = 0;
                    double importeGastosHaRiego = 0;
                    double importeGastosParcela = 0;
                    double importeTotalGastos = 0;
                    // The false flag is passed through to GenerarResumenGastosUsuario, whose
                    // meaning is defined there.
                    importeGastosUsuario = this.GenerarResumenGastosUsuario(facturacionGU, idFacturacion, int.Parse(datosFactura["id_usuario"].ToString()), false);
                    importeGastosUso = this.GenerarResumenGastosUsos(facturacionGUs, idFacturacion, int.Parse(datosFactura["id_usuario"].ToString()));
                    importeGastosParcela = this.GenerarResumenGastosParcelas(facturacionGP, idFacturacion, int.Parse(datosFactura["id_usuario"].ToString()));
                    //Añadidos gastos T.consumo = Importe_derrama_consumo
                    ArrayList AlGastosDerrama = facturacionGD.GetGastosAplicacionPorGastoDerramaConsumo(idFacturacion, int.Parse(datosFactura["id_usuario"].ToString()));
                    importeGastosConsumo = this.GenerarResumenGastosDerramaConsumo(AlGastosDerrama, idFacturacion, int.Parse(datosFactura["id_usuario"].ToString()));
                    importeGastosHaRiego = this.GenerarResumenGastosHaRiego(facturacionGHa, idFacturacion, int.Parse(datosFactura["id_usuario"].ToString()));
                    // importeGastosParcela is computed above but is not part of this sum. The
                    // total is not used for the printed totals, which come from the invoice row
                    // below.
                    importeTotalGastos = importeGastosUsuario + importeGastosUso + importeGastosConsumo + importeGastosHaRiego;

                    //datos total de la factura
                    this.datosTotalFactura(double.Parse(datosFactura["importe_consumo"].ToString()), double.Parse(datosFactura["importe_gasto"].ToString()), double.Parse(datosFactura["total_factura"].ToString()),
                        double.Parse(datosFactura["iva"].ToString()), int.Parse(datosFactura["porcentaje"].ToString()));

                    // INICIO Generar Gráfico de visualización de consumos de agua
                    if (grafico)
                    {
                        GraficoFactura graf;

                        _logger.Debug("ANTES de generar gráfico");

                        graf = new GraficoFactura();

                        string dirgrafico = "";

                        dirgrafico = graf.CreateChart(fechaInicio, fechaFin, int.Parse(datosFactura["id_usuario"].ToString()), id_fac);

                        _logger.Debug("DESPUES de generar gráfico");

                        // An empty path from CreateChart means no chart was produced, and the
                        // invoice is printed without one.
                        if (dirgrafico.Length > 0) this.IncluirGraficoEnFactura(dirgrafico);
                    }
                    // FIN Incluir Gráfico de Consumos

                    //Recuperar bancos del usuario para la factura
                    bool electronica = Convert.ToBoolean(datosFactura["electronica"].ToString());
                    this.GenerarResumenBancosIxranex(facturacionM, int.Parse(datosFactura["id_usuario"].ToString()), datosFactura["fecha_vencimiento"].ToString(), electronica);

                    //incluir el texto libre en la factura
                    this.escribirTxtLibre();

                    //Generar el detalle de la factura

                    //Las siguiente línea solo valida si importeAforado es mayor de 0 y ha de existir al menos un concepto para implicarlo
                    if (importeAforado > 0 && (this.IncluirDetallePeticionesParcela || this.IncluirDetallePeticionesHidrante))
                    {
                        // SaltoPaginaHojaResumenDetalle is an instance field that is never reset
                        // inside this loop. Once any invoice has set it, later invoices do not get
                        // this page break. The same check repeats before each detail section, so
                        // at most one break is inserted.
                        if (this.SaltoPaginaHojaResumenDetalle == false && this.SinSaltoDetalles == true)
                        {
                            pdf_documento.NuevaPagina();
                            this.SaltoPaginaHojaResumenDetalle = true;
                        }

                        if (this.IncluirDetallePeticionesParcela == true)
                        {
                            //recuperar las fecha de inicio y de fin del consumo de las concesiones
                            ArrayList al_fechas = facturacionC.GetFechasAsignacionConsumosPeticiones(id_fac);
                            _logger.Debug(importeAforado + " hay consumo acequias " + al_fechas.Count.ToString());

                            // When no concession dates exist, the parcel detail is silently left
                            // out even though there is an aforo amount.
                            if (al_fechas.Count > 0)
                            {
                                //recuperamos las fecha de inicio i fin
                                Hashtable ht;
                                ht = (Hashtable)al_fechas[0];
                                // These are parsed and reformatted as short dates, so the stored
                                // value must be parseable by DateTime.Parse under the current
                                // culture.
                                string inicio = DateTime.Parse(ht["min_concesion_fecha_inicio_uso"].ToString()).ToShortDateString();
                                string fin = DateTime.Parse(ht["max_concesion_fecha_fin_uso"].ToString()).ToShortDateString();

                                //incluimos la fecha en la factura
                                string aux_fecha = "Periodo de " + inicio + " hasta " + fin;
                                _logger.Debug("periodo recuperado " + inicio + "--" + fin);

                                //generar el detalle
                                this.GenerarDetalleSimpleConcesiones(facturacionC, int.Parse(datosFactura["id_usuario"].ToString()), id_fac, inicio, fin, 0, aux_fecha);
                            }
                        }

                        if (this.IncluirDetallePeticionesHidrante == true)
                        {
                            //recuperar las fecha de inicio y de fin del consumo de las concesiones
                            ArrayList al_fechas = facturacionC.GetFechasAsignacionConsumosPeticiones(id_fac);
                            _logger.Debug(importeAforado + " hay consumo acequias " + al_fechas.Count.ToString());

                            if (al_fechas.Count > 0)
                            {
                                //recuperamos las fecha de inicio i fin
                                Hashtable ht;
                                ht = (Hashtable)al_fechas[0];
                                // Unlike the parcel branch above, these dates are passed as the
                                // raw ToString of the stored value rather than as a short date, so
                                // the printed period and the arguments follow the value's own
                                // formatting.
                                string inicio = ht["min_concesion_fecha_inicio_uso"].ToString();
                                string fin = ht["max_concesion_fecha_fin_uso"].ToString();
                                //incluimos la fecha en la factura
                                string aux_fecha = "Periodo de " + inicio + " hasta " + fin;
                                _logger.Debug("periodo recuperado " + inicio + "--" + fin);

                                //generar el detalle
                                this.GenerarDetalleSimpleConcesionesHidrante(facturacionC, int.Parse(datosFactura["id_usuario"].ToString()), id_fac, inicio, fin, 0, aux_fecha);
                            }
                        }
                    }

                    //Las siguiente línea solo valida si importeContadores es mayor de 0 y ha de existir al menos un concepto para implicarlo
                    if ( importeContadores > 0 && this.IncluirDetalleContadores == true)
                    {
                        if (this.SaltoPaginaHojaResumenDetalle == false && this.SinSaltoDetalles == true)
                        {
                            pdf_documento.NuevaPagina();
                            this.SaltoPaginaHojaResumenDetalle = true;
                        }

                        //recuperar las fecha de inicio y de fin del consumo de las contadores
                        ArrayList al_fechas = facturacionC.GetFechasAsignacionConsumosContadoresUsos(id_fac);
                        _logger.Debug(importeContadores + " hay consumo contadores " + al_fechas.Count.ToString());

                        if (al_fechas.Count > 0)
                        {
                            //recuperamos las fecha de inicio i fin
                            Hashtable ht;
                            ht = (Hashtable)al_fechas[0];
                            // These are raw strings as stored, not reformatted with
                            // ToShortDateString, and are passed on as they are to the meter detail
                            // generators.
                            string inicio = ht["min_fecha_inicio"].ToString();
                            string fin = ht["max_fecha_fin"].ToString();
                            //incluimos la fecha en la factura
                            string aux_fecha = "Periodo de " + inicio + " hasta " + fin;
                            _logger.Debug("periodo recuperado " + inicio + "--" + fin);
                            
                            // Any value other than exactly "normal", including a different case,
                            // selects the complete detail. A null OpcionContenidoDetalle throws
                            // here.
                            if (this.OpcionContenidoDetalle.Equals("normal"))
                            {
                                //generar el detalle
                                this.GenerarDetalleSimpleContadores(facturacionC, int.Parse(datosFactura["id_usuario"].ToString()), inicio, fin, 0, aux_fecha, id_fac);
                            }
                            else
                            {
                                //generar el detalle
                                this.GenerarDetalleCompletoContadores(facturacionC, int.Parse(datosFactura["id_usuario"].ToString()), inicio, fin, 0, aux_fecha, "",id_fac);
                                
                            }
                        }

                    }

                    //Las siguiente línea solo valida si importeGastosUso es mayor de 0 y ha de existir al menos un concepto para implicarlo
                    if (importeGastosUso > 0 && this.IncluirDetalleGastosUsos == true)
                    {
                        _logger.Debug("hay gastos de usos generando detalle");
                        if (this.SaltoPaginaHojaResumenDetalle == false && this.SinSaltoDetalles == true)
                        {
                            pdf_documento.NuevaPagina();
                            this.SaltoPaginaHojaResumenDetalle = true;
                        }

                        if (this.OpcionContenidoDetalle.Equals("normal"))
                        {
                            //generar el detalle, en este caso de la suma de gastos de usos
                            this.GenerarDetalleCompletoGastosUsos(facturacionGUs, idFacturacion, int.Parse(datosFactura["id_usuario"].ToString()));
                        }
                        else
                        {
                            //generar el detalle, en este caso de la suma de gastos de usos
                            this.GenerarDetalleCompletoGastosUsos(facturacionGUs, idFacturacion, int.Parse(datosFactura["id_usuario"].ToString()));
                        }
                    }

                    //Las siguiente línea solo valida si importeGastosParcela es mayor de 0 y ha de existir al menos un concepto para implicarlo
                    if (importeGastosParcela > 0 && this.IncluirDetalleGastosParcela == true)
                    {
                        _logger.Debug("hay gastos de parcelas generando detalle");
                        if (this.SaltoPaginaHojaResumenDetalle == false && this.SinSaltoDetalles == true)
                        {
                            pdf_documento.NuevaPagina();
                            this.SaltoPaginaHojaResumenDetalle = true;
                        }

                        if (this.OpcionContenidoDetalle.Equals("normal"))
                        {
                            //generar el detalle, en este caso de la suma de gastos de parcelas
                            this.GenerarDetalleSimpleGastosParcelas(facturacionGP, idFacturacion, int.Parse(datosFactura["id_usuario"].ToString()));
                        }
                        else
                        {
                            //generar el detalle, en este caso de la suma de gastos de parcelas
                            this.GenerarDetalleCompletoGastosParcelas(facturacionGP, idFacturacion, int.Parse(datosFactura["id_usuario"].ToString()));
                        }
                    }

                    //Las siguiente línea solo valida si importeGastosUsuario es mayor de 0 y ha de existir al menos un concepto para implicarlo
                    if (importeGastosUsuario > 0 && this.IncluirDetalleGastosUsuario == true)
                    {
                        _logger.Debug("Gastos de usuario existentes generando detalle");

                        if (this.SaltoPaginaHojaResumenDetalle == false && this.SinSaltoDetalles == true)
                        {
                            pdf_documento.NuevaPagina();
                            this.SaltoPaginaHojaResumenDetalle = true;
                        }

                        //generar el detalle, en este caso de la suma de los gastos de usuario
                        this.GenerarResumenGastosUsuario(facturacionGU, idFacturacion, int.Parse(datosFactura["id_usuario"].ToString()), true);
                    }

                    //Las siguiente línea solo valida si importeGastosConsumo es mayor o igual que 0 y ha de existir al menos un concepto para implicarlo
                    if (importeGastosConsumo >= 0 && this.IncluirDetalleGastosConsumo == true)
                    {
                        _logger.Debug("Gastos de Consumo existentes generando detalle");

                        if (this.SaltoPaginaHojaResumenDetalle == false && this.SinSaltoDetalles == true)
                        {
                            pdf_documento.NuevaPagina();
                            this.SaltoPaginaHojaResumenDetalle = true;
                        }


                        //generar el detalle, en este caso de derrama de la suma de gastos de consumo
                        string vbuc_grupogasto = "";
                        int Ng = 0;
                        while (Ng < AlGastosDerrama.Count)
                        {
                            Hashtable hFiltroGasto = (Hashtable)AlGastosDerrama[Ng];
                            _logger.Debug("Bucle creando el detalle de contadores para el gasto " + hFiltroGasto["nombre"].ToString());
                            string inicio = hFiltroGasto["fecha_inicio"].ToString();
                            string fin = hFiltroGasto["fecha_fin"].ToString();
                            string nombre = hFiltroGasto["nombre"].ToString();

                            string tipo_consumo = hFiltroGasto["tipo_consumo"].ToString();
                            string filtrounidades = hFiltroGasto["filtrounidades"].ToString();

                            // cont carries the position of the derrama entry into the detail
                            // generators, which receive it in the same argument where the fixed
                            // detail sections pass 0.
                            int cont = Ng;
                            //Evitamos duplicidad de gastos que contengan param hayrestitucionconsumonegativo positivos y negativos
                            if (!nombre.Equals(vbuc_grupogasto))
                            {
                                vbuc_grupogasto = nombre;
                                if (tipo_consumo.Equals("peticion") || tipo_consumo.Equals("todos"))
                                {
                                    //generar el detalle
                                    this.GenerarDetalleSimpleConcesiones(facturacionC, int.Parse(datosFactura["id_usuario"].ToString()), id_fac, inicio, fin, cont, nombre);
                                }

                                if (tipo_consumo.Equals("contador") || tipo_consumo.Equals("todos"))
                                {
                                    //generar el detalle
                                    if (this.OpcionContenidoDetalle.Equals("normal"))
                                    {
                                        this.GenerarDetalleSimpleContadores(facturacionC, int.Parse(datosFactura["id_usuario"].ToString()), inicio, fin, cont, nombre, 0);
                                    }
                                    else
                                    {
                                        this.GenerarDetalleCompletoContadores(facturacionC, int.Parse(datosFactura["id_usuario"].ToString()), inicio, fin, cont, nombre, filtrounidades, 0);
                                    }
                                }
                            }
                            Ng++;
                        }
                        
                    }

                    //Las siguiente línea solo valida si importeGastosHaRiego es mayor o igual que 0 y ha de existir al menos un concepto para implicarlo
                    if (importeGastosHaRiego >= 0 && this.IncluirDetalleGastosHaRiego == true)
                    {
                        _logger.Debug("hay gastos de ha/riego generando detalle");
                        if (this.SaltoPaginaHojaResumenDetalle == false && this.SinSaltoDetalles == true)
                        {
                            pdf_documento.NuevaPagina();
                            this.SaltoPaginaHojaResumenDetalle = true;
                        }
                        //generar el detalle, en este caso del calculo por ha
                        this.GenerarDetalleSimpleGastosHaRiego(facturacionGHa, idFacturacion, int.Parse(datosFactura["id_usuario"].ToString()));
                    }
                }
                numeroFactura++;
                
            }
            //Finalizar el documento
            pdf_documento.CerrarPdf();
            return nameFilePdf;
        }

        /// <summary>
        /// Fills the header table of an invoice: titular, NIF and address, number, issue date, and
        /// optionally the sender block. The same hashtable is passed for both the invoice and the
        /// customer data.
        /// </summary>
        public void rellenardatosFacturaIxranex(Hashtable datosFactura, Hashtable datosCliente, Comunidad obj_comunidad, bool incRteFacturas)
        {
            int numCT = pdf_documento.CrearTabla(1);
            //poner nombre del documento FACTURA a la izquierda en la misma línea que la cabecera
            ArrayList Datos = new ArrayList();
            // The title cell is drawn in a one-column table of its own before the two-column
            // customer table.
            Datos.Add(pdf_documento.CrearDatosCelda(this.CabDatosFactura, ""));  

            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(numCT, Datos);
            pdf_documento.CerrarTabla(numCT);

            //datos de facturación del cliente
            int numTablaUser = pdf_documento.CrearTabla(2);
            // The widths add up to 100, so they read as percentages split between the label column
            // and the address column.
            float[] widths = new float[] { 52.0f, 48.0f };
            pdf_documento.setAnchoDeColumnasTabla(numTablaUser, widths);
            ArrayList dato = new ArrayList();
            dato.Add("izquierda");
            dato.Add("izquierda");
            pdf_documento.SetAlignTabla(numTablaUser, dato);

            Datos = new ArrayList();
            Datos.Add(pdf_documento.CrearDatosCelda(this.CabTitular + " ", datosCliente["usuario"].ToString()));
            Datos.Add(pdf_documento.CrearDatosCelda(datosCliente["usuario"].ToString()));

            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(numTablaUser, Datos);
            Datos = new ArrayList();
            Datos.Add(pdf_documento.CrearDatosCelda(this.CabNif + " ", datosCliente["nif"].ToString()));
            Datos.Add(pdf_documento.CrearDatosCelda(datosCliente["calle_numero"].ToString()));

            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(numTablaUser, Datos);

            // The period dates are parsed but not printed in this method. The parse still throws
            // if either value is not a valid date.
            DateTime dateInicioP = DateTime.Parse(datosFactura["fecha_inicio"].ToString());
            DateTime dateFinP = DateTime.Parse(datosFactura["fecha_fin"].ToString());
            DateTime dateEmision = DateTime.Parse(datosFactura["fecha_emision"].ToString());
            //datos para la direccion del cliente
            string direccion = datosCliente["codigo_postal"].ToString() + " " + datosCliente["nombre_municipio"].ToString() + " " + datosCliente["nombre_provincia"].ToString();
			
            //numero de factura
            Datos = new ArrayList();
            Datos.Add(pdf_documento.CrearDatosCelda(this.CabNumFactura + " ", datosFactura["numero"].ToString()));
            Datos.Add(pdf_documento.CrearDatosCelda(direccion));

            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(numTablaUser, Datos);


            //Fecha Emisión
            Datos = new ArrayList();
            Datos.Add(pdf_documento.CrearDatosCelda(this.CabFechaEmision + " ", dateEmision.ToShortDateString()));
            // The sender block is built as a nested one-column table and placed in the right-hand
            // cell beside the issue date, so that the row keeps two cells.
            if (incRteFacturas)
            {
                // A 7-point font is used for the nested sender block. SetTamanyoFuenteGrande below
                // restores the large font before the outer row is written.
                pdf_documento.SetTamanyoFuente(7);

                int numTablaEmpresa = pdf_documento.CrearTabla(1);
                widths = new float[] { 48.0f };
                pdf_documento.setAnchoDeColumnasTabla(numTablaEmpresa, widths);

                ArrayList DatosEmpresa = new ArrayList();
                DatosEmpresa.Add(pdf_documento.CrearDatosCelda("Rte: ", obj_comunidad.GetNombre()));
                
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(numTablaEmpresa, DatosEmpresa);
                string dir_empresa = obj_comunidad.GetDomicilio() + " - " + obj_comunidad.GetCodigoPostal().GetCodigo()
                    + " " + obj_comunidad.GetMunicipio().GetNombre() + " - " + obj_comunidad.GetMunicipio().GetProvincia().GetNombre();
                DatosEmpresa = new ArrayList();
                DatosEmpresa.Add(pdf_documento.CrearDatosCelda(dir_empresa));

                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(numTablaEmpresa, DatosEmpresa);
                pdf_documento.SetTamanyoFuenteGrande();
                Datos.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(numTablaEmpresa)));
            }
            else
            {
                // This placeholder keeps the issue-date row at two cells when no sender block is
                // included.
                Datos.Add(pdf_documento.CrearDatosCelda(" "));
            }


            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(numTablaUser, Datos);

            // This blank two-cell row adds spacing below the customer block.
            Datos = new ArrayList();
            Datos.Add(pdf_documento.CrearDatosCelda(" "));
            Datos.Add(pdf_documento.CrearDatosCelda(" "));

            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(numTablaUser, Datos);

            //fin numero de factura

            pdf_documento.CerrarTabla(numTablaUser);
        }

        /// <summary>
        /// Prints the watering-channel summary table for one invoice and returns the sum of the
        /// concession amounts. The result is 0 when the invoice has no concession rows.
        /// </summary>
        public double GenerarResumenAcequiasIxranex(int idUsuario, string fechaInicio, string fechaFin, int idFacturaActual)
        {
            double importeTotalConsumo = 0;
            //recuperar las concesiones de la factura
            ListaFacturacionConcesiones listaCon=new ListaFacturacionConcesiones();
            // The invoice id is concatenated into the filter text. idFacturaActual is an int, so
            // only a number can end up in the filter.
            listaCon.SetWhere("id_factura = "+idFacturaActual);
            listaCon.SetOrderBy("tipo_uso");
            listaCon.EjecutaSelect();

            FacturacionConcesiones[] objsCon=new FacturacionConcesiones[0];
            objsCon = listaCon.LoadFacturacionConcesiones();

            //comprovar que el usuario a utilizado las accequias y que existen concesiones para generar el numero
            if (objsCon != null)
            {
                _logger.Debug("hago la cabecera");
                //generar la tabla Acequias
                int numTablaCon = pdf_documento.CrearTabla(1);
                ArrayList Datos = new ArrayList();
                Datos.Add(pdf_documento.CrearDatosCelda(this.CabFacturacionAcequias, ""));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(numTablaCon, Datos);
                pdf_documento.CerrarTabla(numTablaCon);

                _logger.Debug("Hago la cabecera de Concesiones");
                //generar un cuadro de información de las concesiones generadas en esta factura
                int numTablaInfo = pdf_documento.CrearTabla(4);
                float[] widths = new float[] { 30f, 25f, 23f, 22f };
                pdf_documento.setAnchoDeColumnasTabla(numTablaInfo, widths);
                ArrayList dato = new ArrayList();
                dato.Add("izquierda");
                dato.Add("izquierda");
                dato.Add("izquierda");
                dato.Add("derecha");
                pdf_documento.SetAlignTabla(numTablaInfo, dato);

                Datos = new ArrayList();
                Datos.Add(pdf_documento.CrearDatosCelda(this.CabTipoUso, ""));  
                Datos.Add(pdf_documento.CrearDatosCelda(this.CabConsumo, ""));
                Datos.Add(pdf_documento.CrearDatosCelda(this.CabPrecioAgua, ""));
                Datos.Add(pdf_documento.CrearDatosCelda(this.CabImporteTotal, ""));
                pdf_documento.UnicasCeldasBordesArribaAbajo(numTablaInfo, Datos);

                _logger.Debug("Antes de entrar en bucle a Recorrer la lista de Resumen Concesiones de la factura");
                //recorrer la lista de las concesiones y mostrar el detalle del resumen para esta factura
                for (int i = 0; i < objsCon.Length; i++)
                {
                    FacturacionConcesiones obj = objsCon[i];
                    Datos = new ArrayList();

                    //Como no hay datos de uso cultivo en las facturas se pone Riego
                    string m3ha = " -- ";
                    string haReg = " -- ";

                    double aux_m3ha = obj.GetM3Ha();
                    double aux_ha = obj.GetHaRegadas();
                    double precio = obj.GetPrecio();
                    _logger.Debug("Factura Tipo Uso " + obj.GetTipoUso() + " has_regadas " + aux_ha + " m3_ha " + aux_m3ha ); 
                    // m3ha and haReg are only formatted here and never printed. The row always
                    // shows the label "Riego".
                    if (aux_m3ha > 0 && aux_ha > 0)
                    {
                        //parte entera y parte decimal con comas
                        m3ha = aux_m3ha.ToString("#,0.00", cultura);
                        haReg = aux_ha.ToString("#,0.0000", cultura);
                    }
                    Datos.Add(pdf_documento.CrearDatosCelda("Riego"));
                    Datos.Add(pdf_documento.CrearDatosCelda(obj.GetConsumo().ToString("#,0", cultura)));
                    // The price uses five decimals while the amounts use two. For example, 0.0123
                    // becomes "0,01230" if cultura uses a decimal comma.
                    Datos.Add(pdf_documento.CrearDatosCelda(precio.ToString("#,0.00000",cultura)));
                    Datos.Add(pdf_documento.CrearDatosCelda(obj.GetImporte().ToString("#,0.00", cultura)));
                    pdf_documento.CrearCeldasSinBorde(numTablaInfo, Datos);
					_logger.Debug("Celdas creadas en el pdf");
                    //generar sumas parciales de importe Total
                    importeTotalConsumo = importeTotalConsumo + obj.GetImporte();
                    _logger.Debug("Sumas parciales de importe Consumo");
                }
                pdf_documento.CerrarTabla(numTablaInfo);
            }

            return importeTotalConsumo;
        }

        /// <summary>
        /// Prints the payment block. Non-electronic invoices show direct-debit or no-debit wording
        /// with the user's first bank. Electronic invoices show only a notice line. The method
        /// always returns true.
        /// </summary>
        public bool GenerarResumenBancosIxranex(FacturacionManager facturacionM, int idUsuario, string Vencimiento, bool electronica)
        {
            //busca los bancos del cliente
            if (!electronica)
            {
                ArrayList al_banco = facturacionM.GetBancoByUsuarioFactura(idUsuario);

                string cargo = "";
                string banco = "";
                string titular = "";
                string fechavto = this.CabFechaVencimiento;
                // Vencimiento must be a parseable date string. Otherwise this throws before any
                // part of the block is drawn.
                DateTime date = DateTime.Parse(Vencimiento);
                string vto = date.ToShortDateString();

                //si hay banco del cliente, separa el banco del resto de importes  
                if (al_banco.Count > 0)
                {
                    Hashtable banc = null;

                    banc = (Hashtable)al_banco[0];
                    cargo = this.CabCargoEnCuenta;
                    banco = banc["nombre"].ToString();
                    titular = this.CabNombreBanco;
                }
                else
                {
                    cargo = this.CabSinCargoEnCuenta;
                }

                //numero de columnas
                int numTablaBank = pdf_documento.CrearTabla(1);
                ArrayList alineacion = new ArrayList();
                alineacion.Add("izquierda");
                pdf_documento.SetAlignTabla(numTablaBank, alineacion);

                //Cargo en Cuenta xx
                ArrayList Datos = new ArrayList();
                Datos.Add(pdf_documento.CrearDatosCelda(cargo, ""));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(numTablaBank, Datos);

                //nombrebanco
                Datos = new ArrayList();
                Datos.Add(pdf_documento.CrearDatosCelda(titular, " " + banco));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(numTablaBank, Datos);

                //data limit
                Datos = new ArrayList();
                // The due-date label is followed by a fixed text, not by the value in vto, which
                // is computed above but not printed.
                Datos.Add(pdf_documento.CrearDatosCelda(fechavto, " Fecha Factura"));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(numTablaBank, Datos);

                //tancar tabla
                pdf_documento.CerrarTabla(numTablaBank);
            }
            else
            {
                //numero de columnas
                int numTablaBank = pdf_documento.CrearTabla(1);
                // This fixed notice line replaces both the bank data and the due date for
                // electronic invoices.
                string electro = "FACTURA ELECTRÓNICA (representación pdf sin validez de factura electrónica)";
                ArrayList alineacion = new ArrayList();
                alineacion.Add("izquierda");
                pdf_documento.SetAlignTabla(numTablaBank, alineacion);

                ArrayList Datos = new ArrayList();
                Datos.Add(pdf_documento.CrearDatosCelda(electro, ""));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(numTablaBank, Datos);
                pdf_documento.CerrarTabla(numTablaBank);
            }

            return true;

        }
    }
}
