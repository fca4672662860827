/*
 * Lays out the opening blocks of a water-billing invoice as a PDF: the community (issuer) header,
 * the client and invoice data, the bank-charge and due-date block or an electronic-invoice notice,
 * and an optional chart image. The constructor reads every caption once from an XML resource into
 * the Cab* fields and creates a single Pdf builder, pdf_documento. Each drawing method appends its
 * own tables to that builder. The order in which callers invoke cabeceraComunidadFactura,
 * rellenardatosFactura, GenerarResumenBancos and IncluirGraficoEnFactura is therefore the order of
 * the blocks in the document. Every block follows the same steps: create a table with a column
 * count, set its widths and alignments, build a list of cells for each row, set the cell colour,
 * emit the row, then close the table.
 */
using System;
using System.Collections;
using System.IO;
using log4net;

namespace QUAVALIO
{
    public partial class InformeFacturacion : CapaNegocioBase
    {
        /// <summary>
        /// Layout options, all false until changed. In the methods below, ConLogotipo decides the
        /// header layout, and IncluirCodDIR3 together with the client's administracion flag decides
        /// which client-data layout is drawn.
        /// </summary>
        private bool IncluirDetalleGastosHaRiego = false;
        private bool IncluirDetalleGastosConsumo = false;
        private bool IncluirDetalleGastosUsos = false;
        private bool IncluirDetalleGastosUsuario = false;
        private bool IncluirDetalleGastosParcela = false;
        private bool IncluirDetallePeticionesParcela = false;
        private bool IncluirDetallePeticionesHidrante = false;
        private bool IncluirDetalleContadores = false;
        private bool IncluirCodDIR3 = false;
        private bool IncluirParajeParcelaEnDetalleContadores = false;
        /// <summary>
        /// Starts as "normal". The other values this option may take are not read in the code
        /// below.
        /// </summary>
        private String OpcionContenidoDetalle = "normal";
        private bool SaltoPaginaHojaResumenDetalle = false;
        private bool SinSaltoDetalles = false;
        private bool ConLogotipo = false;
        private bool PapelImpreso = false;
        private bool DobleCara = false;
        /// <summary>
        /// Starts empty and is replaced only through SetCustomNamePDF.
        /// </summary>
        private string customNamePDF = "";

        /// <summary>
        /// Caption texts, filled once in the constructor and read by the drawing methods. None of
        /// them is changed after construction.
        /// </summary>
        private string CabFacturacion;
        private string CabComunidad;
        private string CabNombreFacturacion;
        private string CabFechaInicio;
        private string CabFechaFin;
        private string CabEmision;
        private string CabNumFactura;
        private string CabUsuario;
        private string CabImporteConsumo;
        private string CabImporteGastos;
        private string CabTotalFactura;
        private string CabHojaResumen;
        private string CabTitular;
        private string CabNif;
        private string CabDireccion;
        private string CabPoblacion;
        private string CabProvincia;
        private string CabTfno;
        private string CabDatosFactura;
        private string CabFechaEmision;
        private string CabFechaVencimiento;
        private string CabFechaSegundoVencimiento;
        private string CabPeriodo;
        private string CabCargoEnCuenta;
        private string CabNumeroCuenta;
        private string CabNombreBanco;
        private string CabSinCargoEnCuenta;
        private string CabFacturacionContadores;
        private string CabFacturacionAcequias;
        private string CabTipoUso;
        private string CabHa, CabConsumoM3Ha;
        private string CabImporteTotal;
        private string CabUsoAgricola, CabUsoGanadero, CabUsoIndustrial, CabUsoUrbano;
        private string CabGastosEspecialesUsuario;
        private string CabConcepto, CabCantidad, CabPrecio,CabPrecioAgua, CabTotal;
        private string CabTotalConsumo;
        private string CabTotalGasto;
        private string CabGastosEspecialesUsos;
        private string CabNombre, CabTipo, CabHaUsos;
        private string CabGastosEspecialesDerrama;
        private string CabTipoGasto;
        private string CabHasM3;
        private string CabLimiteInferior;
        private string CabLimiteSuperior;
        private string CabConsumo;
        private string CabGastosHaRiego;


        private string CabSuperficie;
        private string CabGastosParcela;
        private string tmpTxtLibre;
        private string CabLinea, CabHidrante;

        private string filePdf;
        private string nameFilePdf;
        /// <summary>
        /// Spanish culture created in the constructor. The dates in the methods below are formatted
        /// with ToShortDateString and do not receive this provider.
        /// </summary>
        private IFormatProvider cultura;
        /// <summary>
        /// These lists start as null.
        /// </summary>
        ArrayList listaGastosEspecialesUsosFacturacion = null;
        ArrayList listaGastosEspecialesUsosFacturacionSel = null;
        ArrayList listaGastosEspecialesParcelaFacturacion = null;

        /// <summary>
        /// The one PDF builder shared by every drawing method. Its table handles, current font size
        /// and cell colour carry over from one call to the next.
        /// </summary>
        private Pdf pdf_documento;
        private PiePaginaInforme pie;
        private bool conIva = false;

        private Facturacion ObjFacturacion;

        public InformeFacturacion()
        {
            // Default caption file. It is replaced by the customised file whenever that file
            // exists, and the chosen file then supplies every caption below.
            String NameFileXML = "InformeFacturacion.xml";
            String pathXML = Utilidades.GetPathXML();
            // The file name is appended directly to GetPathXML's result, so the check only finds
            // the file if that path already ends with a directory separator.
            if (File.Exists(pathXML + "InformeFacturacionPersonalizado.xml"))
            {
                NameFileXML = "InformeFacturacionPersonalizado.xml";
            }
            // The language key is fixed, so every caption is read in Spanish whatever the culture
            // of the process.
            String lang = "es";
            cultura = new System.Globalization.CultureInfo("es-ES", true);
            // GetCadenaXml lookups take only file, language and key. The GetSetCadenaXml lookups
            // further down also pass a fourth argument with a default text.
            CabFacturacion = Utilidades.GetCadenaXml(NameFileXML, lang, "CabFacturacion");
            CabComunidad = Utilidades.GetCadenaXml(NameFileXML, lang, "CabComunidad");
            // The phone caption gets an empty default, so the header's phone row can start with
            // just a space.
            CabTfno = Utilidades.GetSetCadenaXml(NameFileXML, lang, "CabTfno", "");
            CabNombreFacturacion = Utilidades.GetCadenaXml(NameFileXML, lang, "CabNombreFacturacion");
            CabFechaInicio = Utilidades.GetCadenaXml(NameFileXML, lang, "CabFechaInicio");
            CabFechaFin = Utilidades.GetCadenaXml(NameFileXML, lang, "CabFechaFin");
            CabEmision = Utilidades.GetCadenaXml(NameFileXML, lang, "CabEmision");
            CabNumFactura = Utilidades.GetCadenaXml(NameFileXML, lang, "CabNumFactura");
            CabUsuario = Utilidades.GetCadenaXml(NameFileXML, lang, "CabUsuario");
            CabImporteConsumo = Utilidades.GetCadenaXml(NameFileXML, lang, "CabImporteConsumo");
            CabImporteGastos = Utilidades.GetCadenaXml(NameFileXML, lang, "CabImporteGastos");
            CabTotalFactura = Utilidades.GetCadenaXml(NameFileXML, lang, "CabTotalFactura");
            CabHojaResumen = Utilidades.GetCadenaXml(NameFileXML, lang, "CabHojaResumen");


            CabTitular = Utilidades.GetCadenaXml(NameFileXML, lang, "CabTitular");
            CabNif = Utilidades.GetCadenaXml(NameFileXML, lang, "CabNif");
            CabDireccion = Utilidades.GetCadenaXml(NameFileXML, lang, "CabDireccion");
            CabPoblacion = Utilidades.GetCadenaXml(NameFileXML, lang, "CabPoblacion");
            CabProvincia = Utilidades.GetCadenaXml(NameFileXML, lang, "CabProvincia");
            CabDatosFactura = Utilidades.GetCadenaXml(NameFileXML, lang, "CabDatosFactura");
            CabFechaEmision = Utilidades.GetCadenaXml(NameFileXML, lang, "CabFechaEmision");
            CabFechaVencimiento = Utilidades.GetCadenaXml(NameFileXML, lang, "CabFechaVencimiento");
            CabFechaSegundoVencimiento = Utilidades.GetCadenaXml(NameFileXML, lang, "CabFechaSegundoVencimiento");
            CabCargoEnCuenta = Utilidades.GetCadenaXml(NameFileXML, lang, "CabCargoEnCuenta");
            CabNombreBanco = Utilidades.GetCadenaXml(NameFileXML, lang, "CabNombreBanco");
            CabNumeroCuenta = Utilidades.GetCadenaXml(NameFileXML, lang, "CabNumeroCuenta");
            // Empty default. When the client has no bank, GenerarResumenBancos prints this caption
            // instead of the charge-to-account text.
            CabSinCargoEnCuenta = Utilidades.GetSetCadenaXml(NameFileXML, lang, "CabSinCargoEnCuenta", "");


            CabFacturacionContadores = Utilidades.GetCadenaXml(NameFileXML, lang, "CabFacturacionContadores");
            CabFacturacionAcequias = Utilidades.GetCadenaXml(NameFileXML, lang, "CabFacturacionAcequias");

            CabTipoUso = Utilidades.GetCadenaXml(NameFileXML, lang, "CabTipoUso");
            CabConsumo = Utilidades.GetCadenaXml(NameFileXML, lang, "CabConsumo");
            CabHa = Utilidades.GetCadenaXml(NameFileXML, lang, "CabHa");
            CabConsumoM3Ha = Utilidades.GetCadenaXml(NameFileXML, lang, "CabConsumoM3Ha");
            CabImporteTotal = Utilidades.GetCadenaXml(NameFileXML, lang, "CabImporteTotal");
            CabPrecioAgua = Utilidades.GetCadenaXml(NameFileXML, lang, "CabPrecioAgua");


            CabUsoAgricola = Utilidades.GetCadenaXml(NameFileXML, lang, "CabUsoAgricola");
            CabUsoGanadero = Utilidades.GetCadenaXml(NameFileXML, lang, "CabUsoGanadero");
            CabUsoIndustrial = Utilidades.GetCadenaXml(NameFileXML, lang, "CabUsoIndustrial");
            CabUsoUrbano = Utilidades.GetCadenaXml(NameFileXML, lang, "CabUsoUrbano");



            CabGastosEspecialesUsuario = Utilidades.GetCadenaXml(NameFileXML, lang, "CabGastosEspecialesUsuario");
            CabCantidad = Utilidades.GetCadenaXml(NameFileXML, lang, "CabCantidad");
            CabConcepto = Utilidades.GetCadenaXml(NameFileXML, lang, "CabConcepto");
            CabPrecio = Utilidades.GetCadenaXml(NameFileXML, lang, "CabPrecio");
            CabTotal = Utilidades.GetCadenaXml(NameFileXML, lang, "CabTotal");
            CabTotalConsumo = Utilidades.GetCadenaXml(NameFileXML, lang, "CabTotalConsumo");
            CabTotalGasto = Utilidades.GetCadenaXml(NameFileXML, lang, "CabTotalGasto");

            CabGastosEspecialesUsos = Utilidades.GetCadenaXml(NameFileXML, lang, "CabGastosEspecialesUsos");
            CabNombre = Utilidades.GetCadenaXml(NameFileXML, lang, "CabNombre");
            CabTipo = Utilidades.GetCadenaXml(NameFileXML, lang, "CabTipo");
            CabHaUsos = Utilidades.GetCadenaXml(NameFileXML, lang, "CabHaUsos");



            CabGastosEspecialesDerrama = Utilidades.GetCadenaXml(NameFileXML, lang, "CabGastosEspecialesDerrama");
            CabTipoGasto = Utilidades.GetCadenaXml(NameFileXML, lang, "CabTipoGasto");
            CabHasM3 = Utilidades.GetCadenaXml(NameFileXML, lang, "CabHasM3");
            CabLimiteInferior = Utilidades.GetCadenaXml(NameFileXML, lang, "CabLimiteInferior");
            CabLimiteSuperior = Utilidades.GetCadenaXml(NameFileXML, lang, "CabLimiteSuperior");
            // This key has no "Cab" prefix in the XML, unlike the captions around it.
            tmpTxtLibre = Utilidades.GetCadenaXml(NameFileXML, lang, "TxtLibre");

            // These captions pass a default text as the fourth argument, for example "Gastos
            // Ha/Riego" for CabGastosHaRiego and "Sup." for CabSuperficie.
            CabGastosHaRiego = Utilidades.GetSetCadenaXml(NameFileXML, lang, "CabGastosHaRiego", "Gastos Ha/Riego");

            CabSuperficie= Utilidades.GetSetCadenaXml(NameFileXML, lang, "CabSuperficie", "Sup.");
            CabGastosParcela = Utilidades.GetSetCadenaXml(NameFileXML, lang, "CabGastosParcela", "Gastos Parcela");

            CabLinea = Utilidades.GetSetCadenaXml(NameFileXML, lang, "CabLinea", "Línea Hid.");
            CabHidrante = Utilidades.GetSetCadenaXml(NameFileXML, lang, "CabHidrante", "Hidrante");

            CabPeriodo = Utilidades.GetSetCadenaXml(NameFileXML, lang, "CabPeriodo", "Fecha Facturación:");

            // The builder is created after all captions are loaded. Every drawing method writes
            // into it.
            this.pdf_documento = new Pdf();
        }

        /// <summary>
        /// Stores the name as given, with no checks. An empty string leaves the field at its
        /// initial value.
        /// </summary>
        public void SetCustomNamePDF(String value)
        {
            customNamePDF = value;
        }

        /// <summary>
        /// Adds a one-column, left-aligned, borderless table holding the image at the given path,
        /// scaled to 25 percent.
        /// </summary>
        private void IncluirGraficoEnFactura(String nameFileChart)
        {
            int pTablaCab = pdf_documento.CrearTabla(1);
            ArrayList alignTabla = new ArrayList();
            alignTabla.Add("izquierda");
            pdf_documento.SetAlignTabla(pTablaCab, alignTabla);
            ArrayList myArrayList = new ArrayList();
            _logger.Debug("El nombre del fichero es " + nameFileChart);
            // iTextSharp loads the image from the path here. A missing or unreadable file throws
            // before the table is closed.
            iTextSharp.text.Image png = iTextSharp.text.Image.GetInstance(nameFileChart);

            png.ScalePercent(25f);
            myArrayList.Add(pdf_documento.CrearDatosCelda(png));
            pdf_documento.CrearCeldasSinBorde(pTablaCab, myArrayList);

            pdf_documento.CerrarTabla(pTablaCab);
        }

        /// <summary>
        /// For paper invoices, writes two tables: the charge line with the bank name, then a row
        /// with the first and second due dates. For electronic invoices it writes only a fixed
        /// notice. When it returns at all, it returns true.
        /// </summary>
        public bool GenerarResumenBancos(FacturacionManager facturacionM,
            int idUsuario, String Vencimiento, bool electronica, String SegundoVencimiento)
        {

            if (!electronica)
            {
                // Bank rows for the user. Only the first row's "nombre" entry is printed.
                ArrayList arr = facturacionM.GetBancoByUsuarioFactura(idUsuario);
                String tmpCargoCuenta = "";
                String tmpNombrebanco = "";
                String traduccioniban = "";
                // A single space rather than an empty string, so the second due-date cell still
                // has label text when there is no second due date.
                String traduccionSegundoVencimiento = " ";
                System.DateTime fechaVencimiento;
                String vencimiento ="";
                String SegundoVencimientoIncluido = "";
                // Parsed only on the paper path. An unparsable or empty string throws
                // FormatException, and null throws ArgumentNullException.
                fechaVencimiento = System.DateTime.Parse(Vencimiento);

                vencimiento = fechaVencimiento.ToShortDateString();
                // An empty string skips the second date: the cell then shows " " as label and " "
                // plus an empty date. A null value throws on Length.
                if (SegundoVencimiento.Length > 0)
                {
                    SegundoVencimientoIncluido = System.DateTime.Parse(SegundoVencimiento).ToShortDateString();
                    traduccionSegundoVencimiento = CabFechaSegundoVencimiento;
                }

                // With at least one bank row, the first row prints the charge caption and then the
                // bank caption followed by the bank name, for example CabNombreBanco plus " " plus
                // the name.
                if (arr.Count > 0)
                {
                    System.Collections.Hashtable tmpDatos = null;
                    tmpDatos = (System.Collections.Hashtable)arr[0];

                    tmpCargoCuenta = this.CabCargoEnCuenta;
                    tmpNombrebanco = tmpDatos["nombre"].ToString();
                    traduccioniban = CabNombreBanco;

                }
                else
                {
                    // With no bank rows, the bank label and name stay empty, so the second row of
                    // the table holds only a single space.
                    tmpCargoCuenta =  this.CabSinCargoEnCuenta;
                }


                // One-column, left-aligned table. Its first row is the charge text and its second
                // row is the bank label and name.
                int pTablaCab = pdf_documento.CrearTabla(1);
                ArrayList alignTabla = new ArrayList();
                alignTabla.Add("izquierda");
                pdf_documento.SetAlignTabla(pTablaCab, alignTabla);
                ArrayList myArrayList = new ArrayList();
                myArrayList.Add(pdf_documento.CrearDatosCelda(tmpCargoCuenta, ""));
                // The cell colour is set right before each row is emitted, the same pattern every
                // block in this class follows.
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(pTablaCab, myArrayList);

                myArrayList = new ArrayList();
                myArrayList.Add(pdf_documento.CrearDatosCelda(traduccioniban, " " + tmpNombrebanco));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(pTablaCab, myArrayList);


                pdf_documento.CerrarTabla(pTablaCab);

                // Two-column table that puts the first due date and the optional second due date
                // side by side on one row.
                int pTablaCab1 = pdf_documento.CrearTabla(2);

                alignTabla = new ArrayList();
                alignTabla.Add("izquierda");
                alignTabla.Add("izquierda");


                pdf_documento.SetAlignTabla(pTablaCab1, alignTabla);
                myArrayList = new ArrayList();
                myArrayList.Add(pdf_documento.CrearDatosCelda(CabFechaVencimiento, " " + vencimiento));
                myArrayList.Add(pdf_documento.CrearDatosCelda(traduccionSegundoVencimiento, " " + SegundoVencimientoIncluido));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(pTablaCab1, myArrayList);


                pdf_documento.CerrarTabla(pTablaCab1);

            }
            else
            {
                // The electronic path needs no bank lookup and parses no dates, so Vencimiento and
                // SegundoVencimiento are never read on this path.
                int pTablaCab = pdf_documento.CrearTabla(1);
                String electro = "FACTURA ELECTRÓNICA (representación pdf sin validez de factura electrónica)";

                ArrayList alignTabla = new ArrayList();
                alignTabla.Add("izquierda");
                pdf_documento.SetAlignTabla(pTablaCab, alignTabla);
                ArrayList myArrayList = new ArrayList();
                myArrayList.Add(pdf_documento.CrearDatosCelda(electro, ""));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(pTablaCab, myArrayList);
                pdf_documento.CerrarTabla(pTablaCab);

            }



            return true;
        }

        /// <summary>
        /// Writes a title row, then a two-column table at 52/48 width. The left column holds the
        /// invoice data: holder, tax id, period, number and issue date. The right column holds
        /// either the FACe unit codes or the postal address.
        /// </summary>
        public void rellenardatosFactura(Hashtable datosFactura, Hashtable datosCliente,
            Comunidad obj_comunidad, bool incRteFacturas, bool incCodUser)
        {
            int pTablaCab = pdf_documento.CrearTabla(1);
            ArrayList myArrayList = new ArrayList();
            myArrayList.Add(pdf_documento.CrearDatosCelda(CabDatosFactura, ""));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(pTablaCab, myArrayList);
            pdf_documento.CerrarTabla(pTablaCab);
            pTablaCab = pdf_documento.CrearTabla(2);
            float[] anchoDeColumnasDatosTitular = { 52f, 48f };
            pdf_documento.setAnchoDeColumnasTabla(pTablaCab, anchoDeColumnasDatosTitular);
            ArrayList alignDatosTitular = new ArrayList();


            alignDatosTitular.Add("izquierda");
            alignDatosTitular.Add("izquierda");



            pdf_documento.SetAlignTabla(pTablaCab, alignDatosTitular);

            // The stored value must convert with Convert.ToBoolean ("true" or "false", any case).
            // Any other text throws FormatException, and a missing key throws on ToString.
            bool administracion = Convert.ToBoolean(datosCliente["administracion"].ToString());

            // The FACe layout is used only when the DIR3 option is on and the client is an
            // administration. Otherwise the address layout is used.
            if (this.IncluirCodDIR3 && administracion)
            {
                int id_usuario = Convert.ToInt32(datosCliente["id_usuario"].ToString());
                Usuario obj_u;

                obj_u = new Usuario();
                // The user is reloaded together with FACe data. The processing unit, accounting
                // office and managing body codes all come from this object.
                obj_u = (Usuario)new UsuarioManager().LoadUsuarioByIdWithFACe(id_usuario);
                UsuarioFACe obj_uface_UTR;
                UsuarioFACe obj_uface_OC;
                UsuarioFACe obj_uface_OG;

                obj_uface_UTR = obj_u.GetUnidadTramitadora();

                // Each row pairs one invoice field on the left with one FACe code or a description
                // on the right.
                myArrayList = new ArrayList();
                myArrayList.Add(pdf_documento.CrearDatosCelda(CabTitular + " ", datosCliente["usuario"].ToString()));
                myArrayList.Add(pdf_documento.CrearDatosCelda("Unidad Tramitadora ", obj_uface_UTR.GetCodigo()));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(pTablaCab, myArrayList);

                myArrayList = new ArrayList();
                String nifAdministracion = datosCliente["nif"].ToString();
                // When requested, the user code is appended to the tax id with a dash. For
                // example, tax id "X" and code "7" print as "X - 7".
                if (incCodUser)
                {
                    nifAdministracion += " - " + datosCliente["codigo_usuario"].ToString();
                }
                myArrayList.Add(pdf_documento.CrearDatosCelda(CabNif + " ", nifAdministracion));
                myArrayList.Add(pdf_documento.CrearDatosCelda("Descripción ", datosCliente["usuario"].ToString()));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(pTablaCab, myArrayList);

                obj_uface_OC = obj_u.GetOficinaContable();

                myArrayList = new ArrayList();
                // The period is both dates in short-date form joined by " - ". Either date failing
                // to parse throws.
                myArrayList.Add(pdf_documento.CrearDatosCelda(CabPeriodo + " ", (System.DateTime.Parse(datosFactura["fecha_inicio"].ToString()).ToShortDateString()) + " - " + ((System.DateTime.Parse(datosFactura["fecha_fin"].ToString()).ToShortDateString()))));
                myArrayList.Add(pdf_documento.CrearDatosCelda("Oficina Contable ", obj_uface_OC.GetCodigo()));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(pTablaCab, myArrayList);

                myArrayList = new ArrayList();
                myArrayList.Add(pdf_documento.CrearDatosCelda(CabNumFactura + " ", datosFactura["numero"].ToString()));
                myArrayList.Add(pdf_documento.CrearDatosCelda("Descripcion ", datosCliente["usuario"].ToString()));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(pTablaCab, myArrayList);

                obj_uface_OG = obj_u.GetOrganoGestor();

                myArrayList = new ArrayList();
                myArrayList.Add(pdf_documento.CrearDatosCelda(CabFechaEmision + " ", System.DateTime.Parse(datosFactura["fecha_emision"].ToString()).ToShortDateString()));
                myArrayList.Add(pdf_documento.CrearDatosCelda("Organo Gestor ", obj_uface_OG.GetCodigo()));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(pTablaCab, myArrayList);

                // The last FACe row has an empty left cell so that the right column can show one
                // more description.
                myArrayList = new ArrayList();
                myArrayList.Add(pdf_documento.CrearDatosCelda(" "));
                myArrayList.Add(pdf_documento.CrearDatosCelda("Descripcion ", datosCliente["usuario"].ToString()));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(pTablaCab, myArrayList);
            }
            else
            {



                // Address layout: the right column shows the client name, then the street, then
                // the postcode, town and province.
                myArrayList = new ArrayList();
                myArrayList.Add(pdf_documento.CrearDatosCelda(CabTitular + " ", datosCliente["usuario"].ToString()));
                myArrayList.Add(pdf_documento.CrearDatosCelda(datosCliente["usuario"].ToString()));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(pTablaCab, myArrayList);

                myArrayList = new ArrayList();
                String nif = datosCliente["nif"].ToString();
                if (incCodUser)
                {
                    // Same rule as the FACe branch: the user code is appended after " - " only
                    // when incCodUser is true.
                    nif += " - " + datosCliente["codigo_usuario"].ToString();
                }
         

                myArrayList.Add(pdf_documento.CrearDatosCelda(CabNif + " ", nif));
                myArrayList.Add(pdf_documento.CrearDatosCelda(datosCliente["calle_numero"].ToString()));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(pTablaCab, myArrayList);


                myArrayList = new ArrayList();
                // Postcode, town and province are joined with single spaces. For example, "46001",
                // "Valencia", "Valencia" gives "46001 Valencia Valencia".
                String direccion = datosCliente["codigo_postal"].ToString()
                                          + " " + datosCliente["nombre_municipio"].ToString()
                                          + " " + datosCliente["nombre_provincia"].ToString();
                myArrayList.Add(pdf_documento.CrearDatosCelda(CabPeriodo + " ", (System.DateTime.Parse(datosFactura["fecha_inicio"].ToString()).ToShortDateString()) + " - " + ((System.DateTime.Parse(datosFactura["fecha_fin"].ToString()).ToShortDateString()))));
                myArrayList.Add(pdf_documento.CrearDatosCelda(direccion));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(pTablaCab, myArrayList);


                myArrayList = new ArrayList();
                myArrayList.Add(pdf_documento.CrearDatosCelda(CabNumFactura + " ", datosFactura["numero"].ToString()));
                // Blank right cell so the row has exactly two cells for the two-column table.
                myArrayList.Add(pdf_documento.CrearDatosCelda(" "));
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(pTablaCab, myArrayList);


                myArrayList = new ArrayList();
                myArrayList.Add(pdf_documento.CrearDatosCelda(CabFechaEmision + " ", System.DateTime.Parse(datosFactura["fecha_emision"].ToString()).ToShortDateString()));
                // When sender data is requested, a nested one-column table becomes the right cell
                // of the issue-date row. Its cells are built at font size 7, and the larger font
                // is restored before the parent row is emitted.
                if (incRteFacturas)
                {
                    this.pdf_documento.SetTamanyoFuente(7);
                    int pTablaDatosEmisor = this.pdf_documento.CrearTabla(1);

                    float[] anchoDeColumnasDatosEmisor = { 48f };
                    pdf_documento.setAnchoDeColumnasTabla(pTablaDatosEmisor, anchoDeColumnasDatosEmisor);

                    ArrayList listaEmisor = new ArrayList();

                    listaEmisor.Add(pdf_documento.CrearDatosCelda("Rte: ", obj_comunidad.GetNombre()));
                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.CrearCeldasSinBorde(pTablaDatosEmisor, listaEmisor);
                    // Sender address in the form domicile, " - ", postcode and town, " - ",
                    // province.
                    String datosemisor = obj_comunidad.GetDomicilio() + " - " +
                        obj_comunidad.GetCodigoPostal().GetCodigo() + " " +
                        obj_comunidad.GetMunicipio().GetNombre() + " - " + 
                        obj_comunidad.GetMunicipio().GetProvincia().GetNombre();
                    listaEmisor = new ArrayList();
                    listaEmisor.Add(pdf_documento.CrearDatosCelda(datosemisor));
                    pdf_documento.SetColorCelda("blanco");
                    pdf_documento.CrearCeldasSinBorde(pTablaDatosEmisor, listaEmisor);
                    this.pdf_documento.SetTamanyoFuenteGrande();

                    // The nested table goes into the parent row through GetTabla, the same way
                    // cabeceraComunidadFactura embeds its issuer table.
                    myArrayList.Add(pdf_documento.CrearDatosCelda(this.pdf_documento.GetTabla(pTablaDatosEmisor)));

                }
                else
                {
                    myArrayList.Add(pdf_documento.CrearDatosCelda(" "));
                }
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.CrearCeldasSinBorde(pTablaCab, myArrayList);
            }

            // A trailing blank two-cell row, shared by both layouts, is added before the table is
            // closed.
            myArrayList = new ArrayList();
            myArrayList.Add(pdf_documento.CrearDatosCelda(" "));
            myArrayList.Add(pdf_documento.CrearDatosCelda(" "));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(pTablaCab, myArrayList);

            pdf_documento.CerrarTabla(pTablaCab);

        }


        /// <summary>
        /// Draws the issuer header: a two-column table at 50/50 width whose cells are the logo and
        /// a nested issuer table, or the issuer table and an empty cell. The row is emitted through
        /// CeldasBordeAbajo instead of the borderless rows used elsewhere.
        /// </summary>
        public void cabeceraComunidadFactura(Comunidad objComunidad)
        {

            int pTablaCab = pdf_documento.CrearTabla(2);
            float[] anchoDeColumnas = { 50f, 50f };
            pdf_documento.setAnchoDeColumnasTabla(pTablaCab, anchoDeColumnas);
            ArrayList alignTabla = new ArrayList();
            alignTabla.Add("izquierda");
            alignTabla.Add("derecha");
            pdf_documento.SetAlignTabla(pTablaCab, alignTabla);
            // Nested one-column table with the community's name, tax id, address, town line and
            // phone/email line. It is drawn inside the header table.
            int pTablaDatosEmisor = pdf_documento.CrearTabla(1);
            float[] anchoDeColumnasDatosEmisor = { 50f };
            pdf_documento.setAnchoDeColumnasTabla(pTablaDatosEmisor, anchoDeColumnasDatosEmisor);
            alignTabla = new ArrayList();
            // With the logo, the issuer text sits in the right-hand cell and is aligned right.
            // Without the logo it fills the left cell and is aligned left.
            if (ConLogotipo)
            {
                alignTabla.Add("derecha");
            }
            else
            {
                alignTabla.Add("izquierda");
            }


            pdf_documento.SetAlignTabla(pTablaDatosEmisor, alignTabla);
            ArrayList myArrayList = new ArrayList();




            myArrayList.Add(pdf_documento.CrearDatosCelda(objComunidad.GetNombre()));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(pTablaDatosEmisor, myArrayList);
            myArrayList = new ArrayList();
            myArrayList.Add(pdf_documento.CrearDatosCelda("C.I.F. " + objComunidad.GetNif()));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(pTablaDatosEmisor, myArrayList);
            myArrayList = new ArrayList();
            myArrayList.Add(pdf_documento.CrearDatosCelda(objComunidad.GetDomicilio()));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(pTablaDatosEmisor, myArrayList);
            myArrayList = new ArrayList();
            // Town line: postcode code, municipality name and province name joined by spaces.
            myArrayList.Add(pdf_documento.CrearDatosCelda(objComunidad.GetCodigoPostal().GetCodigo() + " " +
                objComunidad.GetMunicipio().GetNombre() + " " +
                objComunidad.GetMunicipio().GetProvincia().GetNombre()));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(pTablaDatosEmisor, myArrayList);

            myArrayList = new ArrayList();
            // The phone caption, whose default is empty, is followed by the phone and the email
            // joined with " - ".
            myArrayList.Add(pdf_documento.CrearDatosCelda(CabTfno + " ", objComunidad.GetTelefono() + " - " + objComunidad.GetEmail()));
            pdf_documento.SetColorCelda("blanco");
            pdf_documento.CrearCeldasSinBorde(pTablaDatosEmisor, myArrayList);

            if (ConLogotipo)
            {
                myArrayList = new ArrayList();
                // The logo path is built from the server path plus a fixed file under upload, and
                // the image is scaled to 50 percent. A missing image throws here.
                iTextSharp.text.Image png = iTextSharp.text.Image.GetInstance(Utilidades.GetPathServer() + "\\upload\\logoinformes.jpg");
                png.ScalePercent(50f);
                
               
                myArrayList.Add(pdf_documento.CrearDatosCelda(png));
              
                myArrayList.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(pTablaDatosEmisor)));
            }
            else
            {
                myArrayList = new ArrayList();
                
                // Without the logo, the issuer table takes the left cell and an empty cell
                // completes the two-column row.
                myArrayList.Add(pdf_documento.CrearDatosCelda(pdf_documento.GetTabla(pTablaDatosEmisor)));
                myArrayList.Add(pdf_documento.CrearDatosCelda(""));
            }
            pdf_documento.CeldasBordeAbajo(pTablaCab, myArrayList);


            pdf_documento.CerrarTabla(pTablaCab);
        }


    }
}
