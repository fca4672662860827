/*
 * Builds direct-debit remittance files for one billing run and, beside them, PDF and Excel
 * listings of the users charged and of the users with no active bank account. Callers set options
 * through the setters and then call one of two entry methods. GenerateNorma19Varios writes one
 * file per active non-principal community account plus one for the principal account.
 * GenerateNorma19Uno writes a single file for a given account. Each writer selects users with SQL
 * built here, loads each invoice and active user bank, and emits fixed-width records or an ISO
 * 20022 document. The PDF and Excel objects live in fields, so CrearPdf and CrearExcel must run
 * before any writer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using log4net;
using log4net.Config;
using System.Xml.Serialization;
using QUAVALIO.Pain008;

namespace QUAVALIO
{
	/// <summary>
	/// Genera los ficheros de adeudos Norma 19 y los listados de usuarios de una facturacion.
	/// </summary>
	public class Norma19 : CapaNegocioBase
	{
		/// <summary>
		/// Logger named "Norma19". Every generation step writes Debug or Info messages through it.
		/// No exception is caught in this class, so the last message logged shows how far a failed
		/// run got.
		/// </summary>
		private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("Norma19");
		
		/// <summary>
		/// Billing run whose invoices are charged. Every SQL filter and every Factura.LoadFactura
		/// call uses it, and both entry methods load A_facturacion from it, so SetFacturacion must
		/// be called before generating.
		/// </summary>
		private int A_idFacturacion = 0;
		/// <summary>
		/// Requested collection date. The older text format prints it as DDMMYY and the newer one
		/// as YYYYMMDD. The XML writer sets it as ReqdColltnDt on each payment block. If it is
		/// never set, it holds DateTime.MinValue.
		/// </summary>
		private DateTime A_fechaCargo;
        /// <summary>
        /// Selects the writer. Only the exact, case-sensitive value "NOSEPA" chooses the older text
        /// format. Any other value goes to the SEPA branch, where A_Formato then picks XML or the
        /// newer text format.
        /// </summary>
        private string A_tipo = "SEPA";
        /// <summary>
        /// Only the exact value "detalle" turns on per-line detail (consumption lines and special
        /// expenses). Any other value, including this default, puts the billing name and invoice
        /// number in the concept instead.
        /// </summary>
        private string A_detalle = "refFactura";

        /// <summary>
        /// Loaded at the start of each entry method. Its name feeds the concept text and the title
        /// row of every PDF table. The writers and GenerarCabeceraPdf therefore must not run before
        /// an entry method has set it.
        /// </summary>
        private Facturacion A_facturacion;

        /// <summary>
        /// Spanish culture that each file writer assigns before formatting. With it, "#0.00" uses a
        /// comma as the decimal separator, which the Split(',') calls depend on.
        /// GenerarPdfUsuariosSinBanco and recuperarDetalleReciboConsumoConcesiones also format with
        /// it. While it is still null, ToString falls back to the thread's current culture.
        /// </summary>
        private System.IFormatProvider cultura;
		/// <summary>
		/// Folder for every generated file. Names are joined to it with a backslash.
		/// </summary>
		private string pathUser="";

        /// <summary>
        /// Leading part of each debit identifier. The user's bank code is appended and the result
        /// is left-padded with zeros to 12 characters. If prefix plus code is longer than 12,
        /// PadLeft leaves it unchanged and every later fixed-width field shifts.
        /// </summary>
        private string prefijo = "XYZ";

        /// <summary>
        /// Written unchanged into each SEPA individual text record, and used as the category
        /// purpose of every XML payment block.
        /// </summary>
        private string A_codigo_operacion = "TRAD";

        // Importe de los gastos de devolucion del recibo
        private double A_devolucion = 0.0;

        // Indicar si quieren bic o no
        private Boolean A_bic = false;

        // Esquema de adeudo (core o cor1)
        private string A_esquema = "cor1";

        // Indicar si quieren añadir Recurrentes
        private Boolean A_Recurrentes = false;

        // Indicar el formato del archivo generado
        private string A_Formato = "xml";

        /// <summary>
        /// Always true here. User lists for one bank, and for users without a bank, are sorted by
        /// surnames and name before invoice number. The principal-account list is sorted by invoice
        /// number only.
        /// </summary>
        private bool ordenListadoAlfabetico = true;

        /// <summary>
        /// Split-payment flags. With the first set, each debit is half the invoice rounded to
        /// cents. With only the second set, the debit is the total minus that rounded half, so the
        /// two halves add back to the invoice. The first flag wins when both are set. For a total
        /// of 25.00, each half is 12.50.
        /// </summary>
        private bool A_PrimerVencimiento = false;
        private bool A_SegundoVencimiento = false;

        /// <summary>
        /// Creditor suffix placed after the NIF in every flat record and inside the creditor
        /// identifier. Both entry methods replace it with the account's own suffix as soon as they
        /// reach an account.
        /// </summary>
        private string A_sufijo = "000";

        /// <summary>
        /// Optional hyphen-separated user ids, such as "4-17", that restrict the bank-based user
        /// queries to those ids. An empty string applies no restriction.
        /// </summary>
        private string listaUsuarios = "";

        // Nombre de los ficheros pdf que generamos listado de usuarios a los que
        // le han generado el fichero para pasar por banco.
        private string A_File_Name_Norma = "listado_norma_19";
        /// <summary>
        /// Base names, without extension, of the listings for users with and without a bank. The
        /// ".pdf" and ".xls" endings are added where the files are created.
        /// </summary>
        private string A_File_Name_Not_Norma = "listado_sin_banco";

        /// <summary>
        /// Set by CrearPdf. pdf_con_banco stays open across several accounts in
        /// GenerateNorma19Varios. A null value is how the entry methods tell that the shared
        /// listing has not been started yet.
        /// </summary>
        private Pdf pdf_con_banco = null;
        private Pdf pdf_sin_banco = null;

        /// <summary>
        /// Set by CrearExcel or CrearExcelVarios. Each writer adds rows to whichever workbook is
        /// current and saves it at the end. In GenerateNorma19Varios a new workbook replaces the
        /// previous one for every account.
        /// </summary>
        private UtilidadesExcel xls_con_banco = null;
        private UtilidadesExcel xls_sin_banco = null;


        // --------------------------------------------------------------
		public Norma19()
		{
		}

        // --------------------------------------------------------------
        public void SetPrefijo(string prefijo)
        {
            this.prefijo = prefijo;
        }

        // --------------------------------------------------------------
        public void SetPathUser(string pathUser)
        {
			// The output folder is taken from Utilidades.GetPathTmp().
			this.pathUser = Utilidades.GetPathTmp();            
        }

        // --------------------------------------------------------------
        public void SetSufijo(string sufijo)
        {
            // Replaced by the account's suffix once an entry method reaches an account, so a value
            // set here only matters for code that runs before that point.
            this.A_sufijo = sufijo;
        }

        // --------------------------------------------------------------
        public void SetCodigoOperacion(string codigo_operacion)
        {
            this.A_codigo_operacion = codigo_operacion;
        }

        // --------------------------------------------------------------
        public void SetFechaCargo(DateTime fecha)
        {
            this.A_fechaCargo = fecha;
        }

        // --------------------------------------------------------------
        public void SetFacturacion(int idFacturacion)
        {
            this.A_idFacturacion = idFacturacion;
        }   
 
        // --------------------------------------------------------------
        public void SetTipo(string tipo)
        {
            this.A_tipo = tipo;
        }

        // --------------------------------------------------------------
        public void SetDetalle(string detalle)
        {
            this.A_detalle = detalle;
        }

        // --------------------------------------------------------------
        public void SetDevolucion(double devolucion)
        {
            this.A_devolucion = devolucion;
        }

        // --------------------------------------------------------------
        public void SetBIC(Boolean bic)
        {
            this.A_bic = bic;
        }

        // --------------------------------------------------------------
        public void SetEsquema(string esquema)
        {
            // Only the lower-case value "cor1" selects the COR1 variant: "19154" in the text file
            // and "COR1" in XML. Any other value gives "19143" or "CORE".
            this.A_esquema = esquema;
        }

        // --------------------------------------------------------------
        public void SetListaUsuarios(string lista)
        {
            this.listaUsuarios = lista;
        }

        // --------------------------------------------------------------
        public void SetRecurrentes(Boolean valor)
        {
            // When true, debits follow the stored mandate and are sequenced FRST or RCUR through
            // EmitidoPrimerRecibo. When false, every debit is OOFF and gets a freshly generated
            // mandate reference.
            this.A_Recurrentes = valor;
        }

        // --------------------------------------------------------------
        public void SetFormato(String valor)
        {
            // Consulted only in the SEPA branch. Exactly "xml" selects the ISO 20022 writer; any
            // other value writes the SEPA text format.
            this.A_Formato = valor;
        }

        // --------------------------------------------------------------
        public void SetPrimerVencimiento(Boolean valor)
        {
            this.A_PrimerVencimiento = valor;
        }

        // --------------------------------------------------------------
        public void SetSegundoVencimiento(Boolean valor)
        {
            this.A_SegundoVencimiento = valor;
        }

      
        //---------------------------------------
        public string GenerateNorma19Varios()
        {
            // Comma-separated names of the files created, relative to pathUser. separador stays
            // empty until the first name is added, so the list never starts with a comma.
            string listaEnlacesFicherosGenerados = "";
            string separador = "";

            // Recuperar el objeto facturacion con el idFacturacion seteado
            A_facturacion = new Facturacion();
            // The billing run is loaded once here. Its name is used by every writer and by the PDF
            // headers.
            A_facturacion.LoadFacturacion(A_idFacturacion);

            // One pass per active non-principal community account. Users are matched on the
            // account's bank entity code, so each file covers the users whose active bank has that
            // entity.
            BancoComunidad[] listaCuentas = this.GetListaBancosActivosNoPrincipal();

            foreach (BancoComunidad cuenta in listaCuentas)
            {
                // Recuperar los usuarios asociados a ese banco_comunidad
                Usuario[] listaUsuarios = this.GetListaUsuariosFacturacionBanco(cuenta.GetBanco().GetEntidad());
                // A null list, from a failed query or from no rows, becomes an empty array so the
                // Length test below simply skips the account.
                if (listaUsuarios == null) listaUsuarios = new Usuario[0];


                _logger.Debug("Numero de usuarios de banco " +
                    cuenta.GetBanco().GetEntidad() + " -- " +
                    listaUsuarios.Length.ToString());

                // Asignar el nuevo sufijo para el banco
                this.A_sufijo = cuenta.GetSufijo();


           
                // Accounts with no matching users produce no file and no PDF page.
                if (listaUsuarios.Length > 0)
                {
                    _logger.Debug("Entro para generar la norma 19");

                    // Si el pdf aun no se ha generado lo generamos
                    if (ReferenceEquals(pdf_con_banco, null))
                    {
                        _logger.Debug("Genero el pdf para listado de usuarios");
                        // The first account with users opens the shared PDF and adds its name to
                        // the result once. Later accounts start a new page in that same PDF.
                        // Either way, an Excel workbook named after the entity is created for the
                        // account, and its name is not added to the returned list.
                        this.CrearPdf(true);
                        _logger.Debug("Entro a generar el primer excel que no es principal");
                        this.CrearExcelVarios(true, cuenta.GetBanco().GetEntidad());

                        listaEnlacesFicherosGenerados += separador + this.A_File_Name_Norma + ".pdf";
                        separador = ",";
                    }
                    else
                    {
                        pdf_con_banco.NuevaPagina();

                        _logger.Debug("Mando a generar otro excel con el nombre distinto porque hay mas de uno que no es principal");
                        this.CrearExcelVarios(true, cuenta.GetBanco().GetEntidad());
                    }

                    // Output names are the account's bank entity code followed by ".dat" for
                    // either text writer or ".xml" for the XML writer.
                    if (this.A_tipo.Equals("NOSEPA"))
                    {
                        _logger.Debug("Llamo a fichero NOSEPA de la norma 19");
                        this.CrearFicheroNorma19NOSEPA(cuenta.GetBanco().GetEntidad() + ".dat", cuenta, listaUsuarios);
                        listaEnlacesFicherosGenerados += separador + cuenta.GetBanco().GetEntidad() + ".dat";
                        separador = ",";
                    }
                    else
                    {
                        if (this.A_Formato.Equals("xml"))
                        {
                            this.CrearFicheroNorma19SEPAISO20022XML(cuenta.GetBanco().GetEntidad() + ".xml", cuenta, listaUsuarios);
                            listaEnlacesFicherosGenerados += separador + cuenta.GetBanco().GetEntidad() + ".xml";
                            separador = ",";
                        }
                        else
                        {
                            this.CrearFicheroNorma19SEPA(cuenta.GetBanco().GetEntidad() + ".dat", cuenta, listaUsuarios);
                            listaEnlacesFicherosGenerados += separador + cuenta.GetBanco().GetEntidad() + ".dat";
                            separador = ",";
                        }
                    }
                }
            }

            // Generar para banco Principal
            BancoComunidad cuentaPrincipal = this.GetBancoPrincipal();
            // If no single active principal account exists, GetBancoPrincipal returns null and
            // no user is listed for it.
            Usuario[] listaUsuariosPrincipal = cuentaPrincipal == null ? new Usuario[0] : this.GetListaUsuariosFacturacionBancoPrincipalYOtros(cuentaPrincipal.GetBanco().GetEntidad());
            if (listaUsuariosPrincipal == null) listaUsuariosPrincipal = new Usuario[0];

            _logger.Debug("Numero de usuarios de banco Principal " +
                (cuentaPrincipal == null ? "" : cuentaPrincipal.GetBanco().GetEntidad()) + " Y Otros -- " +
                listaUsuariosPrincipal.Length.ToString());

            // Asignar el nuevo sufijo para el banco
            if (cuentaPrincipal != null) this.A_sufijo = cuentaPrincipal.GetSufijo();

            // Same steps as the loop above, applied to the principal account. cuentaPrincipal is
            // non-null inside this branch, because a null account produced an empty list.
            if (listaUsuariosPrincipal.Length > 0)
            {
                // Si el pdf aun no se ha generado lo generamos
                if (ReferenceEquals(pdf_con_banco, null))
                {
                    _logger.Debug("Genero el pdf para listado de usuarios");
                    this.CrearPdf(true);
                    _logger.Debug("Generar excel primero del banco principal");
                    this.CrearExcelVarios(true, cuentaPrincipal.GetBanco().GetEntidad());
                    listaEnlacesFicherosGenerados += separador + this.A_File_Name_Norma + ".pdf";
                    separador = ",";
                }
                else
                {
                    pdf_con_banco.NuevaPagina();
                    _logger.Debug("Generar excel segundo del banco principal porque ya existe un pdf");
                    this.CrearExcelVarios(true, cuentaPrincipal.GetBanco().GetEntidad());
                }

                if (this.A_tipo.Equals("NOSEPA"))
                {
                    this.CrearFicheroNorma19NOSEPA(cuentaPrincipal.GetBanco().GetEntidad() + ".dat", cuentaPrincipal, listaUsuariosPrincipal);
                    listaEnlacesFicherosGenerados += separador + cuentaPrincipal.GetBanco().GetEntidad() + ".dat";
                    separador = ",";
                }
                else
                {
                    if (this.A_Formato.Equals("xml"))
                    {
                        this.CrearFicheroNorma19SEPAISO20022XML(cuentaPrincipal.GetBanco().GetEntidad() + ".xml", cuentaPrincipal, listaUsuariosPrincipal);
                        listaEnlacesFicherosGenerados += separador + cuentaPrincipal.GetBanco().GetEntidad() + ".xml";
                        separador = ",";
                    }
                    else
                    {
                        this.CrearFicheroNorma19SEPA(cuentaPrincipal.GetBanco().GetEntidad() + ".dat", cuentaPrincipal, listaUsuariosPrincipal);
                        listaEnlacesFicherosGenerados += separador + cuentaPrincipal.GetBanco().GetEntidad() + ".dat";
                        separador = ",";
                    }
                }
            }


            // Cerrar el pdf en caso de haberse abierto el fichero ya que habria usuarios 
            // con banco y finalmente cerramos
            if (! object.ReferenceEquals (pdf_con_banco, null)) {
                // Closed only after every account is done, since each account added its table to
                // this one document.
                pdf_con_banco.CerrarPdf();
            }


            // Generar el pdf para los usuarios sin banco
            if (GenerarPdfUsuariosSinBanco())
            {
                // GenerarPdfUsuariosSinBanco writes listado_sin_banco.pdf and
                // listado_sin_banco.xls. Only the PDF name is returned, and it is written
                // literally here rather than built from A_File_Name_Not_Norma.
                listaEnlacesFicherosGenerados += separador + "listado_sin_banco.pdf";
                separador = ",";   
            }


            // Example: one non-principal account E1 with users, a principal E2 with users, XML
            // format, and some users without a bank give
            // "listado_norma_19.pdf,E1.xml,E2.xml,listado_sin_banco.pdf".
            return listaEnlacesFicherosGenerados;
        }
        //---------------------------------------
        public string GenerateNorma19Uno(int idBancoComunidad)
        {
            string listaEnlacesFicherosGenerados = "";
            string separador = "";

            // Recuperar el objeto facturacion con el idFacturacion seteado
            A_facturacion = new Facturacion();
            // Unlike GenerateNorma19Varios, the account is loaded by id and the user query is
            // given an empty entity. Every user with an active bank and a positive invoice in this
            // run therefore goes into the one file, whatever their bank.
            A_facturacion.LoadFacturacion(A_idFacturacion);
            _logger.Debug("Nombre de Facturación " + A_facturacion.GetNombre());

            _logger.Debug("Entro en GenerateNorma19Uno con idBancoComunidad " + idBancoComunidad.ToString() );
            BancoComunidad cuenta = new BancoComunidad();
            cuenta.LoadBancoComunidad(idBancoComunidad);
            _logger.Debug("Recuperado BancoComunidad " + cuenta.GetBanco().GetEntidad() );            

            // Recuperar los usuarios asociados a ese banco_comunidad
            Usuario[] listaUsuarios = this.GetListaUsuariosFacturacionBanco("");
            if (listaUsuarios == null) listaUsuarios = new Usuario[0];
                 

            _logger.Debug("Numero de usuarios de banco " + 
                cuenta.GetBanco().GetEntidad() + " -- " +
                listaUsuarios.Length.ToString());

            // Asignar el nuevo sufijo para el banco
            this.A_sufijo = cuenta.GetSufijo();

            // Si hay usuarios con recibo sepa generar el fichero
            if (listaUsuarios.Length > 0)
            {
                _logger.Debug("Entro para generar la norma 19");

                // Si el pdf aun no se ha generado lo generamos
                if (ReferenceEquals(pdf_con_banco, null))
                {
                    _logger.Debug("Genero el pdf para listado de usuarios");
                    // Here CrearExcel(true) names the workbook listado_norma_19.xls rather than
                    // naming it after the entity.
                    this.CrearPdf(true);
                    this.CrearExcel(true);

                    listaEnlacesFicherosGenerados += separador + A_File_Name_Norma + ".pdf";
                    separador = ",";
                }

                _logger.Debug("Antes de mirar si es sepa o no sepa");
                // Default output name. Only the XML branch changes it, because both text writers
                // write recn19.dat.
                string nombreFichero = "recn19.dat";


                if (this.A_tipo.Equals("NOSEPA"))
                {
                    _logger.Debug("Llamo a fichero NOSEPA de la norma 19");
                    this.CrearFicheroNorma19NOSEPA("recn19.dat", cuenta, listaUsuarios);
                }
                else
                {
                    if (this.A_Formato.Equals("xml"))
                    {
                        this.CrearFicheroNorma19SEPAISO20022XML("recn19.xml", cuenta, listaUsuarios);
                        nombreFichero = "recn19.xml";
                    }
                    else
                    {
                        this.CrearFicheroNorma19SEPA("recn19.dat", cuenta, listaUsuarios);
                    }
                }

                // When there are users, exactly one file name is appended here, whichever writer
                // ran.
                listaEnlacesFicherosGenerados += separador + nombreFichero;
                    separador = ",";
                

                 _logger.Debug("Cerrar pdf del listado de usuarios");
                 // The PDF is closed inside the users branch. With no users it is never created,
                 // and so it is not closed either.
                 this.pdf_con_banco.CerrarPdf();
                
            }

            // Generar el pdf para los usuarios sin banco
            if (GenerarPdfUsuariosSinBanco())
            {    
                listaEnlacesFicherosGenerados += separador + "listado_sin_banco.pdf";
                separador = ",";                      
            }

            return listaEnlacesFicherosGenerados;
           }

        // --------------------------------------------------------------
        private Boolean GenerarPdfUsuariosSinBanco()
        {
            // Lists users who have a positive invoice in this run and no active bank account,
            // writing both listado_sin_banco files. Returns true only when at least one such user
            // exists. A null list, from a failed query or no rows, is treated like an empty one.
            Usuario[] listaUsuarios = this.GetListaUsuariosSinBanco();

            // Excel row counter. Row 1 holds the header from GenerarCabeceraExcel, so data starts
            // at row 2. idTablaPdf below is a separate value: the PDF table id.
            int idPdfTabla = 2;

            Boolean generadoSinBanco = false;

            if (!ReferenceEquals(listaUsuarios, null))
            {
                if (listaUsuarios.Length > 0)
                {                    
                    _logger.Debug("Entro para crear EL PDF USUARIOS SIN BANCO ");             
 
                    // Generar pdf para ese listado:
                    this.CrearPdf(false);
                    this.CrearExcel(false);

                    int idTablaPdf = this.GenerarCabeceraPdf(false, "");
                    this.GenerarCabeceraExcel(false);

                    double acu = 0.0;

                    foreach (Usuario user in listaUsuarios)
                    {
                        string titular = user.GetApellido1() + " "
                                         + user.GetApellido2() + " "
                                         + user.GetNombre();

                        _logger.Debug("Recupero la Factura del usuario");

                        Factura fact = new Factura();
                        fact.LoadFactura(user.GetId().Value, A_idFacturacion);

                        // In this listing the return fee A_devolucion is added to each invoice
                        // total and to the sum. The full invoice is listed, because the
                        // split-payment flags are not applied here.
                        double dTotalFact = fact.GetTotalFactura().Value + A_devolucion;

                        // Formatear el importe para el String
                        string strTotalFact = dTotalFact.ToString("#,0.00", this.cultura);

                        acu = acu + dTotalFact;

                        // The account column shows "--", since these users have no bank.
                        AddFilaPdf(false, idTablaPdf, titular,
                            user.GetNif(), fact.GetNumero().ToString(),
                            "--", strTotalFact);


                        AddFilaXls(false, idPdfTabla, titular,
                            user.GetNif(), fact.GetNumero().ToString(),
                            "--", strTotalFact);

                        idPdfTabla++;
                    }
                    // Formatear el importe para el String
                    string acuTotal = acu.ToString("#,0.00", this.cultura);

                    // The total row spans all five columns. CerrarTabla then closes the table with
                    // argument 2 before the PDF is closed, and the workbook is saved last.
                    AddLastRow(false, idTablaPdf, acuTotal);
                    
                    pdf_sin_banco.CerrarTabla(idTablaPdf, 2);
                    pdf_sin_banco.CerrarPdf();

                    xls_sin_banco.SaveExcelFile();

                    generadoSinBanco = true;
                }
                else
                {
                    _logger.Debug("NO HAY USUARIOS ");
                };
            }    
            else
            {
                _logger.Debug("ES NULO NO HAY USUARIOS");              
            };

            return generadoSinBanco;
        }

        // --------------------------------------------------------------
        private void CrearFicheroNorma19NOSEPA(string nombre, BancoComunidad bancoComunidad, Usuario[] listaUsuarios)
        {
            // Writes the older fixed-width text file in ISO-8859-15. It contains a 5180 presenter
            // header, a 5380 creditor header, one 5680 record per user, optional 56nn detail
            // records, and the 5880 and 5980 total records. The same pass adds a PDF row and an
            // Excel row per user, then closes the account's PDF table and saves the workbook. It
            // needs pdf_con_banco and xls_con_banco to exist already.
            _logger.Debug("Entro en metodo Norma 19 NOSEPA");       

            StreamWriter sw;
            string cadena;
            string cadenaBancoComun;
            string cadenaBancoUsuario;
            string cadenaSerieTotalUsers;
            string cadenaTotalCorriente;

            // The Spanish culture formats "#0.00" as "1234,50", which is later split on the comma
            // into whole and cent parts for the fixed-width amount fields.
            cultura = new System.Globalization.CultureInfo("es-ES", true);

            // The false argument overwrites any existing file of that name instead of appending to
            // it.
            sw = new StreamWriter(pathUser + "\\" + nombre, false, Encoding.GetEncoding("iso-8859-15"));
            
             // Generar pdf del recibo para este banco
            int idTablaPdf = this.GenerarCabeceraPdf(true, bancoComunidad.GetBanco().GetNombre());
            this.GenerarCabeceraExcel(true);


           
            Comunidad comunidad = bancoComunidad.GetComunidad();

            FacturacionGastoUsoManager gastoUsoManager = new FacturacionGastoUsoManager();
            // Per-usage special expenses of this run, each a Hashtable with at least "id" and
            // "tipo_pagador". They are read once here and checked against every user in the detail
            // branch.
            ArrayList gastosUsoList = gastoUsoManager.GetGastosEspecialesFacturacionBySel(A_idFacturacion, string.Empty);

            string referenciaOrdenanza = A_facturacion.GetNombre();
            // Every 40-character text field is cut to 40 or padded with spaces to exactly 40, so
            // record positions do not shift.
            if (referenciaOrdenanza.Length > 40)
            {
                referenciaOrdenanza = referenciaOrdenanza.Substring(0, 40);
            }
            else
            {
                referenciaOrdenanza = referenciaOrdenanza + (new String(' ', (40 - referenciaOrdenanza.Length)));
            }


            // Preparar datos cadena inical:


            DateTime fechaActual = DateTime.Now;
            // Day and month are left-padded to two digits, so day 7 becomes "07". The year keeps
            // only its last two digits, giving six-digit DDMMYY dates for both the creation date
            // and the charge date.
            _logger.Debug("Preparando datos para las cadenas iniciales");

            // Dia de 2 digitos
            string strDia = (fechaActual.Day.ToString().Length == 1 ?
                "0" + fechaActual.Day.ToString() : fechaActual.Day.ToString());
            // Mes de 2 digitos
            string strMes = (fechaActual.Month.ToString().Length == 1 ?
                "0" + fechaActual.Month.ToString() : fechaActual.Month.ToString());
            // Año de 2 digittos
            string strAno = fechaActual.Year.ToString().Substring(2, 2);

            


            // Dia de 2 digitos
            string strDiaCargo = (A_fechaCargo.Day.ToString().Length == 1 ?
                "0" + A_fechaCargo.Day.ToString() : A_fechaCargo.Day.ToString());
            // Mes de 2 digitos
            string strMesCargo = (A_fechaCargo.Month.ToString().Length == 1 ?
                "0" + A_fechaCargo.Month.ToString() : A_fechaCargo.Month.ToString());
            // Año de 2 digittos
            string strAnoCargo = A_fechaCargo.Year.ToString().Substring(2, 2);


            // Enviar como nombre de presentador la comunidad la entidad
            string nombrePresentador = comunidad.GetNombre();

            if (nombrePresentador.Length > 40)
            {
                nombrePresentador = nombrePresentador.Substring(0, 40);
            }
            else
            {
                nombrePresentador = nombrePresentador + (new String(' ', (40 - nombrePresentador.Length)));
            }
            // Both headers concatenate fixed-width pieces: NIF, suffix, creation date, the
            // 40-character presenter name, and the creditor's entity and branch. The 5380 header
            // also adds the charge date, the check digits and the account number. Widths come only
            // from the values themselves, so an NIF or suffix of unexpected length shifts every
            // later position.
            _logger.Debug("Construyo las cadenas iniciales");

            // Cadena 5180
            cadena = "5180" + comunidad.GetNif() + A_sufijo + strDia + strMes + strAno + (new String(' ', 6))
                        + nombrePresentador + (new String(' ', 20)) + bancoComunidad.GetBanco().GetEntidad()
                        + bancoComunidad.GetSucursal() + (new String(' ', 66));


            // Cadena 5380
            cadenaBancoComun = "5380" + comunidad.GetNif() + A_sufijo + strDia + strMes + strAno
                              + strDiaCargo + strMesCargo + strAnoCargo + nombrePresentador
                              + bancoComunidad.GetBanco().GetEntidad() + bancoComunidad.GetSucursal()
                              + bancoComunidad.GetDigitoControl() + bancoComunidad.GetCuentaCorriente()
                              + (new String(' ', 8)) + "01" + (new String(' ', 64));

           
            _logger.Debug("Escribo las cadenas iniciales");

            // convertToISO maps the text to Windows-1252 before the ISO-8859-15 writer encodes it.
            // Characters outside Windows-1252 already become '?' in that first step.
            sw.WriteLine(this.convertToISO(cadena));
            sw.WriteLine(this.convertToISO(cadenaBancoComun));

            // acuCantidadGeneral sums the debited amounts for the totals. contDetalles counts
            // users, one per 5680 record. contTotalSepa counts those plus every detail record and
            // feeds the record count when detail is on.
            double acuCantidadGeneral = 0.0;
            int contDetalles = 0;
            int contTotalSepa = 0;

            // Variable de control para identicar los recibos

            string ultimoIdentifica = "";

            // Excel data row; it starts at 2 because row 1 is the header.
            int numLinea = 2;


            _logger.Debug("Comienzo el Bucle de recorrer los usuarios");

            foreach (Usuario user in listaUsuarios)
            {
                string titular = user.GetApellido1() + " " + user.GetApellido2();

                titular = titular + " " + user.GetNombre();

                // The holder name is "surname1 surname2 name", cut or padded to 40 characters.
                if (titular.Length > 40)
                {
                    titular = titular.Substring(0, 40);
                }
                else
                {
                    titular = titular + (new String(' ', (40 - titular.Length)));
                }

                _logger.Debug("Recupero la Factura del usuario");

                Factura fact = new Factura();
                fact.LoadFactura(user.GetId().Value, A_idFacturacion);

                // In this writer A_devolucion is not added to the debited amount. Only the XML
                // writer and the listing of users without a bank add it.
                double cantidadReferencia = fact.GetTotalFactura().Value;
                double cantidad = cantidadReferencia;

                //---------------------------- 
                if (this.A_PrimerVencimiento == true)
                {
                    cantidad = Math.Round(cantidadReferencia / 2, 2, MidpointRounding.ToEven);
                }
                else
                {
                    if (this.A_SegundoVencimiento == true)
                    {
                        double primerVencimiento =
                            Math.Round(cantidadReferencia / 2, 2, MidpointRounding.ToEven);
                        cantidad = cantidadReferencia - primerVencimiento;
                    }
                }
                //--------------------------

                string cantidadStr = cantidad.ToString("#0.00", this.cultura);
                // Example: cantidad 1234.5 formats as "1234,50" and splits into "1234" and "50",
                // so the record gets "00001234" and "50". The second format, "1.234,50", is used
                // only for the PDF and Excel listings.
                String[] partesCantidad = cantidadStr.Split(new Char[] { ',' });

                cantidadStr = cantidad.ToString("#,0.00", this.cultura);

                _logger.Debug("Preparadas las cadenas de importes");

                // Sumar la cantidad a total global
                acuCantidadGeneral = acuCantidadGeneral + cantidad;

                _logger.Debug("Recupero el banco del usuario");

                // Recuperar el banco de este usuario
                BancoUsuario banco = this.GetBancoUsuario(user.GetId().Value);

                // Debit identifier: the prefix plus the user's bank code, left-padded with zeros
                // to 12 characters. For example, "XYZ" and "123" give "000000XYZ123".
                ultimoIdentifica = this.prefijo;

                if (! ReferenceEquals (banco, null)) {
                    ultimoIdentifica = ultimoIdentifica + banco.GetCodigoNorma19();
                }
                
                ultimoIdentifica = ultimoIdentifica.PadLeft(12, '0');


                string cadenaConceptoUser = referenciaOrdenanza + "FACT NUM " + fact.GetNumero();
                if (cadenaConceptoUser.Length > 40)
                {
                    cadenaConceptoUser = cadenaConceptoUser.Substring(0, 40);
                }
                else
                {
                    cadenaConceptoUser = cadenaConceptoUser + (new String(' ', (40 - cadenaConceptoUser.Length)));
                }               


                contDetalles++;
                contTotalSepa++;

                _logger.Debug("Preparo Cadena Individual usuario");

                // In the 5680 record, 8 whole-euro digits and 2 cent digits allow up to
                // 99999999.99. An amount with more whole digits makes the record longer, since
                // PadLeft never truncates.
                cadena = "5680"                               // Literal constante
					+ comunidad.GetNif()                // NIF de la comunidad
					+ A_sufijo                              // Sufijo
					+ ultimoIdentifica		    // Identificador de adeudo
					+ titular                               // Titular del adeudo
					+ banco.GetBanco().GetEntidad()         // Entidad del deudor
					+ banco.GetSucursal()                   // Sucursal del deudor
					+ banco.GetDigitoControl()              // Dígito de control de la cuenta del deudor
					+ banco.GetCuentaCorriente()            // Cuenta o libreta del deudor
					+ partesCantidad [0].PadLeft (8, '0')   // Importe del recibo
					+ partesCantidad [1].PadLeft (2, '0')   // Decimales importe
					+ (new String (' ', 16))                // Reservado (brancos)
					+ cadenaConceptoUser                    // Concepto del adeudo
					+ (new String (' ', 8));                // Reservado (brancos)


                sw.WriteLine(this.convertToISO(cadena));
           

                // Generar el pdf para el usuario actual con su factura y cuenta
                cadenaBancoUsuario = banco.GetIban() + " "
                  + banco.GetBanco().GetEntidad() + " "
                  + banco.GetSucursal() + " "
                  + banco.GetDigitoControl() + " "
                  + banco.GetCuentaCorriente();

                // The PDF and Excel rows show the same holder, NIF and invoice number. They also
                // show the account text, with spaces between IBAN prefix, entity, branch, check
                // digits and account, and the amount with thousands separators.
                this.AddFilaPdf(true, idTablaPdf, titular,
                        user.GetNif(), fact.GetNumero().ToString(),
                        cadenaBancoUsuario, cantidadStr);

                this.AddFilaXls(true, numLinea, titular,
                        user.GetNif(), fact.GetNumero().ToString(),
                        cadenaBancoUsuario, cantidadStr);

                numLinea++;


                // Detail records follow their 5680 record. Their code is "56" plus a counter
                // starting at 81, so they read 5681, 5682 and so on. One counter runs across the
                // consumption lines and the expense lines of the same user.
                if (this.A_detalle.Equals ("detalle"))
                {
                    int numSecuencial = 81;

                    // Mirar tambien si las tiene en alguna factura anterior de esta comunidad y que no se
                    // mandaron a cobrar
                    FacturacionConcesiones[] listDetailsAccequias = this.recuperateDetailsAcequia(fact.GetId().Value);

                    if (listDetailsAccequias != null)
                    {

                        for (int e = 0; e < listDetailsAccequias.Length; e++)
                        {
                            FacturacionConcesiones facturaAcequia = listDetailsAccequias[e];

                            double consumo = facturaAcequia.GetConsumo();
                            double precio = facturaAcequia.GetPrecio();
                            double importe = facturaAcequia.GetImporte();
                            string concepto = consumo.ToString("#,0.00", this.cultura) +
                                              " m3 a " +
                                              precio.ToString("#,0.00000", this.cultura) +
                                              " Euros Total " +
                                              importe.ToString("#,0.00", this.cultura) + " ";
                            concepto = concepto.PadRight(120, ' ');

                            string cadenaAcequia = "";

                            cadenaAcequia = "56"                         //Literal constante
                                            + Convert.ToString(numSecuencial) //Número secuencial del Individual
                                            + comunidad.GetNif()  //NIF de la comunidad
                                            + A_sufijo                        //Sufijo
                                            + ultimoIdentifica                //Nº identificador del adeudo
                                            + concepto                        //Concepto del adeudo
                                            + (new String(' ', 14));         //Reservado (blancos)

                            sw.WriteLine(convertToISO(cadenaAcequia));


                            contTotalSepa++;
                            numSecuencial++;
                        }
                    }
                    //--------------
                    // Gastos de uso:
                    for (int e = 0; e < gastosUsoList.Count; e++)
                    {
                        _logger.Debug("Recupero los datos del gasto especial de usos ");

                        // For each special expense, the manager is asked whether it applies to
                        // this user. The result holds the description at index 0, the affected
                        // quantity at 2, the price at 3 and the user's total at 4. Description,
                        // quantity (4 decimals) and price (2 decimals) go into the record text.
                        Hashtable hashGastoEspecial = (Hashtable)gastosUsoList[e];
                        int idGastoEspecial = int.Parse(hashGastoEspecial["id"].ToString());
                        string tipoPagador = hashGastoEspecial["tipo_pagador"].ToString();

                        _logger.Debug("Gasto especial " + idGastoEspecial.ToString());
                        // Comprobar si el usuario esta aplicado en este gasto 
                        ArrayList listaGastosUsoAplicado = gastoUsoManager.GetGastoEspecialUsoAplicadoUsuarioFacturacion(A_idFacturacion,
                                                                                    idGastoEspecial,
                                                                                    tipoPagador,
                                                                                    user.GetId().Value);

                        _logger.Debug("Recuperado el total del gasto especial para ese usuario y facturacion");

                        if (listaGastosUsoAplicado.Count > 0)
                        {
                            // double.Parse reads these values with the thread's current culture,
                            // so the stored text must be in a form that culture accepts.
                            double targetAfecta = Math.Round(double.Parse(listaGastosUsoAplicado[2].ToString()), 4);
                            double precioUso = Math.Round(double.Parse(listaGastosUsoAplicado[3].ToString()), 2);
                            double totalGastoUsuario = Math.Round(double.Parse(listaGastosUsoAplicado[4].ToString()), 2);

                            _logger.Debug("Sup " + targetAfecta.ToString() + 
                                " precio " + precioUso.ToString() +
                                " total " + totalGastoUsuario.ToString());

                            string cadenaDetalleGasto = listaGastosUsoAplicado[0].ToString();
                            cadenaDetalleGasto = cadenaDetalleGasto + " " + targetAfecta.ToString ("#,0.0000", this.cultura);
                            cadenaDetalleGasto = cadenaDetalleGasto + " " + precioUso.ToString ("#,0.00", this.cultura);

                            cadenaDetalleGasto = cadenaDetalleGasto.PadRight(120, ' ');

                            string cadenaUsos = "";

                            cadenaUsos = "56"                               //Literal constante
                                            + Convert.ToString(numSecuencial) //Número secuencial del Individual
                                            + comunidad.GetNif()  //NIF de la comunidad
                                            + A_sufijo                        //Sufijo
                                            + ultimoIdentifica                //Nº identificador del adeudo
                                            + cadenaDetalleGasto              //Concepto del adeudo
                                            + (new String(' ', 14));         //Reservado (blancos)


                            sw.WriteLine(convertToISO(cadenaUsos));


                            contTotalSepa++;
                            numSecuencial++;
                        }
                    }
                }
            }

            // Formatear el importe para el String
            string acuTotal = acuCantidadGeneral.ToString("#0.00", this.cultura);
            // The totals are split in the same way as each amount. The sum adds unrounded doubles,
            // so the formatted total rounds the sum rather than each addend.
            String[] partesAcuCantidad = acuTotal.Split(new Char[] { ',' });

            acuTotal = acuCantidadGeneral.ToString("#,0.00", this.cultura);

            // Cadena Final Totales 5880
            int numTotalRegistros = listaUsuarios.Length + 2;


            // Record count for 5880. Without detail it is users plus the 2 headers. With detail it
            // is contTotalSepa plus 2. The 5980 count adds 2 more for the two total records.
            // Example: 3 users without detail give 5 in 5880 and 7 in 5980.
            int numLineaAdicional = numTotalRegistros;
            if (A_detalle.Equals("detalle"))
            {
                numLineaAdicional = contTotalSepa + 2;
            }

            cadenaTotalCorriente = "5880"                         // Literal constante
									 + comunidad.GetNif()  // NIF de la comunidad
									 + A_sufijo                    // Sufijo
									 + (new String (' ', 72))      // Reservado (brancos)
									 + partesAcuCantidad [0].PadLeft (8, '0')   // Importe remesa
									 + partesAcuCantidad [1].PadLeft (2, '0')   // Decimales importe
									 + (new String (' ', 6))                    // Reservado (brancos)
									 + Convert.ToString (contDetalles).PadLeft (10, '0')    // Num total adeudos
									 + Convert.ToString (numLineaAdicional).PadLeft (10, '0')// Num total registros
									 + (new String (' ', 38));                  // Reservado (brancos)

            // Cadena Final Totales Adicionales 5980
            numLineaAdicional = numLineaAdicional + 2;
            // The 5980 record repeats the remittance amount and the debit count; the "0001" in it
            // is a fixed value.
            cadenaSerieTotalUsers = "5980"   // Literal constante 
										+ comunidad.GetNif()  //NIF de la comunidad
										+ A_sufijo                  // Sufijo
										+ (new String (' ', 52))    // Reservado (blancos)
										+ "0001"                    // Cod frances lo mantenemos en estatico
										+ (new String (' ', 16))    // Reservado (blancos)
										+ partesAcuCantidad [0].PadLeft (8, '0')   // Importe remesa
										+ partesAcuCantidad [1].PadLeft (2, '0')   // Decimales importe
										+ (new String (' ', 6))                    // Reservado (blancos)
										+ contDetalles.ToString ().PadLeft (10, '0')    // Número tot adeudos
										+ numLineaAdicional.ToString ().PadLeft (10, '0') // Número tot reg
										+ (new String (' ', 38));                  // Reservado (blancos)


            _logger.Debug("Escribo las ultimas lineas del fichero");

            sw.WriteLine(this.convertToISO(cadenaTotalCorriente));
            sw.WriteLine(this.convertToISO(cadenaSerieTotalUsers));

            _logger.Debug("Cierro los ficheros");

            // The text file is closed before the PDF total row is added. CerrarTabla closes only
            // this account's table; the PDF itself stays open for further accounts.
            sw.Close();

            AddLastRow(true, idTablaPdf, acuTotal);

            // Cerrar tabla del pdf
            pdf_con_banco.CerrarTabla(idTablaPdf, 2);

            // Guardar el archivo xls
            xls_con_banco.SaveExcelFile();            
        }

        //----------------------------------
        // Convertir texto a Windows-1252.
        //----------------------------------
        private string convertToISO(string strToConvert)
        {
            // Round trip through bytes: the string is encoded as UTF-8, converted to Windows-1252
            // and decoded again. The result therefore holds only characters Windows-1252 can
            // represent; any other character becomes the '?' replacement.
            Encoding windows = Encoding.GetEncoding("Windows-1252");
            Encoding utf8 = Encoding.UTF8;
            byte[] toConvert = utf8.GetBytes(strToConvert);
            byte[] converted = Encoding.Convert(utf8, windows, toConvert);

            string convertedString = windows.GetString(converted);

            return convertedString;

        }

        // --------------------------------------------------------------
        private void CrearFicheroNorma19SEPA(string nombre, BancoComunidad bancoComunidad, Usuario[] listaUsuarios)
        {
            // Writes the newer fixed-width SEPA text file in Windows-1252. It holds an 01
            // presenter record, an 02 creditor record, one 03 record per user, and the 04, 05 and
            // 99 total records. The amount, mandate and sequence type are set per user.
            // First-receipt state is read and saved through EmitidoPrimerRecibo. PDF and Excel
            // rows are added as in the other writers.
            _logger.Debug("Entro en metodo Norma 19 SEPA");

            StreamWriter sw;
            string cadena;
            string cadenaBancoUsuario;
            string cadenaRecurrentes;
            string cadenaDescripcion;
            string cadenaBic;
            string cadenaAcumulado;
            string cadenaAcumuladoBis;
            string cadenaAcumuladoTer;

            cultura = new System.Globalization.CultureInfo("es-ES", true);

            sw = new StreamWriter(this.pathUser + "\\" + nombre, false, Encoding.GetEncoding("Windows-1252"));

            // Generar pdf del recibo para este banco
            int idTablaPdf = this.GenerarCabeceraPdf(true, bancoComunidad.GetBanco().GetNombre());
            this.GenerarCabeceraExcel(true);            

            Comunidad comunidad = bancoComunidad.GetComunidad();
        
            FacturacionGastoUsoManager gastoUsoManager = new FacturacionGastoUsoManager();
            // The same special expenses as in the other writers. Here each entry must also carry
            // an "aplicacion_derrama" key, which is read for every expense.
            ArrayList gastosUsoList = gastoUsoManager.GetGastosEspecialesFacturacionBySel(this.A_idFacturacion,string.Empty);
        
            // The billing name is cut or padded to 40 characters, as in the older format.
            string referenciaOrdenanza = this.A_facturacion.GetNombre();
            if (referenciaOrdenanza.Length > 40)
            {
                referenciaOrdenanza = referenciaOrdenanza.Substring(0, 40);
            }
            else {
                referenciaOrdenanza = referenciaOrdenanza + (new String(' ', (40 - referenciaOrdenanza.Length)));
            } 

            // Preparar datos cadena inical:
            DateTime fechaActual = DateTime.Now;
            // Here years keep four digits, and the time of day is added with milliseconds padded
            // to five digits: 42 ms gets 3 zeros, giving "00042". All values come from one
            // DateTime.Now read, so they are the same for every record of the file.
            _logger.Debug("Preparando datos para las cadenas iniciales");

            // Dia de 2 digitos
            string strDia = (fechaActual.Day.ToString().Length == 1 ? 
                "0" + fechaActual.Day.ToString() : fechaActual.Day.ToString());
            // Mes de 2 digitos
            string strMes = (fechaActual.Month.ToString().Length == 1 ? 
                "0" + fechaActual.Month.ToString() : fechaActual.Month.ToString());
            // Año de 4 digittos
            string strAno = fechaActual.Year.ToString();

            // Dia de 2 digitos
            string strDiaCargo = (A_fechaCargo.Day.ToString().Length == 1 ? 
                "0" + A_fechaCargo.Day.ToString() : A_fechaCargo.Day.ToString());
            // Mes de 2 digitos
            string strMesCargo = (A_fechaCargo.Month.ToString().Length == 1 ? 
                "0" + A_fechaCargo.Month.ToString() : A_fechaCargo.Month.ToString());
            // Año de 4 digittos
            string strAnoCargo = A_fechaCargo.Year.ToString();

            // Hora 2 digitos
            string strHora = (fechaActual.Hour.ToString().Length == 1 ?
                "0" + fechaActual.Hour.ToString() : fechaActual.Hour.ToString());
            // Minutos 2 digitos
            string strMinutos = (fechaActual.Minute.ToString().Length == 1 ?
                "0" + fechaActual.Minute.ToString() : fechaActual.Minute.ToString());
            // Segundos 2 digitos
            string strSegundos = (fechaActual.Second.ToString().Length == 1 ?
                "0" + fechaActual.Second.ToString() : fechaActual.Second.ToString());
            int NumceroNececsita = 5 - fechaActual.Millisecond.ToString().Length;
            string strMilisegundos = new String ('0', NumceroNececsita) + fechaActual.Millisecond.ToString();

            // Scheme code for the text file: "cor1" selects "19154", and any other value gives
            // "19143".
            string tipoUsuario = "19143";
            if (this.A_esquema.Equals("cor1")) tipoUsuario = "19154";

            // Creditor identifier: "ES", the value Utilidades.CalcularDC97 returns for the NIF
            // with "ES", the suffix, and the NIF, space-padded to 35. If the identifier is longer
            // than 35 characters, the String constructor gets a negative count and throws
            // ArgumentOutOfRangeException.
            string identificadorPresentador = "ES"
                + Utilidades.CalcularDC97(comunidad.GetNif(), "ES")
                + A_sufijo
                + comunidad.GetNif();
            identificadorPresentador = identificadorPresentador + (new String(' ', (35 - identificadorPresentador.Length)));

            // Enviar como nombre de presentador la comunidad la entidad
            string nombrePresentador = comunidad.GetNombre();
            
            // The presenter name takes 70 characters, cut or padded.
            if (nombrePresentador.Length > 70)
            {
                nombrePresentador = nombrePresentador.Substring(0, 70);
            }
            else
            {
                nombrePresentador = nombrePresentador + (new String(' ', (70 - nombrePresentador.Length)));
            }

            // Guid         
            string idFichero = Guid.NewGuid().ToString("N").Substring(0, 13);
           
            // The 01 record carries scheme code, "001", creditor identifier, presenter name and
            // file date. It then holds a file reference made of "PRE", date, time to milliseconds
            // and 13 hex characters of a new GUID, followed by the creditor entity and branch and
            // 434 blanks of filler.
            _logger.Debug("Construyo las cadenas iniciales");  
            // Cadena 01
            cadena = "01"
            + tipoUsuario
            + "001"
            + identificadorPresentador
            + nombrePresentador
            + strAno + strMes + strDia     // Fecha del fichero
            + "PRE"                        // Identificador del fichero
            + strAno + strMes + strDia
            + strHora + strMinutos + strSegundos + strMilisegundos       // Hora actual hasta milisegundos
            + idFichero
            + bancoComunidad.GetBanco().GetEntidad()
            + bancoComunidad.GetSucursal()
            + (new String(' ', 434));

            // Cadena 02
            cadenaBancoUsuario = "02"
            + tipoUsuario
            + "002"
            + identificadorPresentador
            + strAnoCargo + strMesCargo + strDiaCargo
            + nombrePresentador
            + (new String(' ', 50))
            + (new String(' ', 50))
            + (new String(' ', 40))
            + (new String(' ', 2))
            + bancoComunidad.GetIban()
            + bancoComunidad.GetBanco().GetEntidad()
            + bancoComunidad.GetSucursal()
            + bancoComunidad.GetDigitoControl()
            + bancoComunidad.GetCuentaCorriente()
            + (new String(' ', 10))
            + (new String(' ', 301));

            // The 02 record adds the charge date as YYYYMMDD, the presenter name and blank address
            // fields. It then gives the creditor account as IBAN prefix, entity, branch, check
            // digits and account number.
            _logger.Debug("Escribo las cadenas iniciales");

            sw.WriteLine(this.convertToISO(cadena));
            sw.WriteLine(this.convertToISO(cadenaBancoUsuario));

            // In this writer contTotalSepa counts only 03 records, one per user, since the format
            // has no separate detail records.
            double acuCantidadGeneral = 0.0;
            
            int contTotalSepa = 0;
            int numLinea = 2;

            // Variable de control para identicar los recibos
            Boolean primerRecibo = false;

            string ultimoIdentifica = "";
            // The mandate signature date starts as today in YYYYMMDD form. In recurrent mode each
            // user replaces it with their bank's mandate date, so no user inherits the previous
            // user's value.
            string fechafirmaMandato = strAno + strMes + strDia;

            _logger.Debug("Comienzo el Bucle de recorrer los usuarios");

            foreach (Usuario user in listaUsuarios)
            {
                string titular = user.GetApellido1() + " " + user.GetApellido2();

                titular = titular + " " + user.GetNombre();

                if (titular.Length > 70)
                {
                    titular = titular.Substring(0, 70);
                }
                else
                {
                    titular = titular + (new String(' ', (70 - titular.Length)));
                }

                _logger.Debug("Recupero la Factura del usuario");

                Factura fact = new Factura();
                fact.LoadFactura(user.GetId().Value, A_idFacturacion);

                double cantidadReferencia = fact.GetTotalFactura().Value;
                double cantidad = cantidadReferencia;

                //---------------------------- 
                if (this.A_PrimerVencimiento == true)
                {
                    cantidad = Math.Round(cantidadReferencia / 2, 2, MidpointRounding.ToEven);

                }
                else
                {
                    if (this.A_SegundoVencimiento == true)
                    {
                        double primerVencimiento =
                            Math.Round(cantidadReferencia / 2, 2, MidpointRounding.ToEven);

                        cantidad = cantidadReferencia - primerVencimiento;
                    }
                }
                //--------------------------


                string cantidadStr = cantidad.ToString("#0.00", this.cultura);                
                String[] partesCantidad = cantidadStr.Split(new Char[] { ',' });

                cantidadStr = cantidad.ToString("#,0.00", this.cultura);

                _logger.Debug("Preparadas las cadenas de importes");

                // Sumar la cantidad a total global
                acuCantidadGeneral = acuCantidadGeneral + cantidad;
                _logger.Debug("Recupero el banco del usuario");

                // Recuperar el banco de este usuario
                BancoUsuario banco = this.GetBancoUsuario(user.GetId().Value);

                // Mirar si a ese usuario ya se le emitio el primer recibo en esta cuenta.
                EmitidoPrimerRecibo emitidoPrimerRecibo = new EmitidoPrimerRecibo();
                // True when a first receipt has already been saved for this user bank and this
                // community account. It decides between FRST and RCUR below.
                Boolean existePrimerRecibo = emitidoPrimerRecibo.LoadEmitidoPrimerRecibo(banco.GetId(), bancoComunidad.GetId());

                ultimoIdentifica = this.prefijo;


                if (! ReferenceEquals (banco, null)) {
                    ultimoIdentifica = ultimoIdentifica + banco.GetCodigoNorma19();
                }
                
                // The mandate reference is always exactly 35 characters in the 03 record.
                cadenaRecurrentes = "";

                // Por defecto ponemos NO RECURRENTE:
                string recurrenteStr = "OOFF";                      

                // Hora 2 digitos
                strHora = (fechaActual.Hour.ToString().Length == 1 ?
                                "0" + fechaActual.Hour.ToString() : fechaActual.Hour.ToString());
                // Minutos 2 digitos    
                strMinutos = (fechaActual.Minute.ToString().Length == 1 ?
                                "0" + fechaActual.Minute.ToString() : fechaActual.Minute.ToString());
                // Segundos 2 digitos
                strSegundos = (fechaActual.Second.ToString().Length == 1 ?
                                "0" + fechaActual.Second.ToString() : fechaActual.Second.ToString());
                // In recurrent mode the sequence is FRST the first time a user bank is charged
                // from this account, and RCUR afterwards. The mandate reference is the stored SEPA
                // mandate followed by the community account number, padded to 35. Otherwise the
                // debit stays OOFF and gets a generated reference.
                if (this.A_Recurrentes == true)
                {
                    if (existePrimerRecibo == true)
                    {
                        recurrenteStr = "RCUR";
                        primerRecibo = false;
                    }
                    else
                    {
                        recurrenteStr = "FRST";
                        primerRecibo = true;
                    }                 

                    // Tomar como fecha de firma del mandato la del mandato en el banco
                    fechafirmaMandato = string.Format("{0:yyyyMMdd}", banco.GetFechaFirmaMandato());

                    string refMandatoTemp = banco.GetMandatoSEPA() + bancoComunidad.GetCuentaCorriente();

                    cadenaRecurrentes = refMandatoTemp + (new String(' ', (35 - refMandatoTemp.Length)));
                }
                else
                {

                    // The one-off mandate reference is "MA", then the value CalcularDC97 returns
                    // for "MA" + identifier + date + time, then the identifier, date and time
                    // again. Hex characters of a new GUID then fill it to exactly 35. Substring
                    // throws if the base is already longer than 35.
                    string cadenaPrimeraParte = "MA"
                        + ultimoIdentifica
                        + strAno + strMes + strDia
                        + strHora + strMinutos + strSegundos;

                    cadenaRecurrentes =
                        "MA"
                        + Utilidades.CalcularDC97(cadenaPrimeraParte, "MA")
                        + ultimoIdentifica
                        + strAno + strMes + strDia
                        + strHora + strMinutos + strSegundos;


                    cadenaRecurrentes = cadenaRecurrentes + System.Guid.NewGuid().ToString("N").Substring(0, 35 - cadenaRecurrentes.Length);
                 }




                
                 // Padding to 12 happens after the mandate reference is built. The mandate
                 // therefore uses the raw prefix plus code, while the debit reference below uses
                 // the 12-character form.
                 ultimoIdentifica = ultimoIdentifica.PadLeft (12, '0');

                string cadenaPrimeraParteIdentifica =
                      "AD"
                    + ultimoIdentifica
                    + strAno + strMes + strDia
                    + strHora + strMinutos + strSegundos;

                // The debit reference is built like the one-off mandate but with "AD", then filled
                // with GUID hex to 35. The time fields are fixed for the whole file, so the GUID
                // suffix is what makes references differ between users.
                string cadenaIdentificaUser =
                      "AD"     //Literal constante
                    + Utilidades.CalcularDC97(cadenaPrimeraParteIdentifica, "AD")
                    + ultimoIdentifica
                    + strAno + strMes + strDia
                    + strHora + strMinutos + strSegundos;
                cadenaIdentificaUser = cadenaIdentificaUser + System.Guid.NewGuid().ToString("N").Substring(0, 35 - cadenaIdentificaUser.Length);


                cadenaDescripcion = "";

                    // recuperar los gastos de usuario asociados a ese user y esa facturacion:

                if (A_detalle.Equals("detalle"))
                {
                    // Mirar tambien si las tiene en alguna factura anterior de esta comunidad y que no se
                    // mandaron a cobrar
                    FacturacionConcesiones[] listDetailsAccequias = this.recuperateDetailsAcequia(fact.GetId().Value);
                    // In detail mode the concept gathers the consumption lines and, for each
                    // special expense that applies, "description quantity price". Otherwise the
                    // concept is the 40-character billing name, "FACT NUM" and the invoice number.
                    cadenaDescripcion = cadenaDescripcion + recuperarDetalleReciboConsumoConcesiones(listDetailsAccequias);


                    //--------------
                    // Gastos de uso:
                    for (int e = 0; e < gastosUsoList.Count; e++)
                    {
                        _logger.Debug("Recupero los datos del gasto especial de usos ");

                        Hashtable hashGastoEspecial = (Hashtable)gastosUsoList[e];
                        int idGastoEspecial = int.Parse(hashGastoEspecial["id"].ToString());
                        string tipoPagador = hashGastoEspecial["tipo_pagador"].ToString();

                        string tipoSuperficie = "Sup ";
                        string aplicacionDerrama = hashGastoEspecial["aplicacion_derrama"].ToString();
                        if (aplicacionDerrama.Equals("unidad"))
                        {
                            tipoSuperficie = "Uds ";
                        }

                        _logger.Debug("Gasto especial " + idGastoEspecial.ToString());
                        // Comprobar si el usuario esta aplicado en este gasto 
                        ArrayList listaGastosUsoAplicado =
                        gastoUsoManager.GetGastoEspecialUsoAplicadoUsuarioFacturacion(A_idFacturacion,
                                                                                    idGastoEspecial,
                                                                                    tipoPagador,
                                                                                    user.GetId().Value);

                        _logger.Debug("Recuperado el total del gasto especial para ese usuario y facturacion");

                        if (listaGastosUsoAplicado.Count > 0)
                        {
                            double targetAfecta = Math.Round(double.Parse(listaGastosUsoAplicado[2].ToString()), 4);
                            double precioUso = Math.Round(double.Parse(listaGastosUsoAplicado[3].ToString()), 2);
                            double totalGastoUsuario = Math.Round(double.Parse(listaGastosUsoAplicado[4].ToString()), 2);

                            _logger.Debug(tipoSuperficie + targetAfecta.ToString() +
                                " precio " + precioUso.ToString() +
                                " total " + totalGastoUsuario.ToString());


                            string cadenaTargetAfecta = listaGastosUsoAplicado[0].ToString();
                            cadenaTargetAfecta = cadenaTargetAfecta + " " + targetAfecta.ToString("#,0.0000", this.cultura);
                            cadenaTargetAfecta = cadenaTargetAfecta + " " + precioUso.ToString("#,0.00", this.cultura) + " ";


                            cadenaDescripcion += cadenaTargetAfecta;
                        }
                    }
                }
                else
                {
                    cadenaDescripcion = cadenaDescripcion + referenciaOrdenanza + "FACT NUM " + fact.GetNumero();
                }

                // Here the return fee appears only in the text, as in "Gastos Devolucion Recibo
                // 3,50 €". It is not added to the debited amount in this writer.
                if (this.A_devolucion > 0.0)
                {
                    cadenaDescripcion = cadenaDescripcion + "Gastos Devolucion Recibo " + 
                        this.A_devolucion.ToString ("#0.00", this.cultura) + " €";
                }

                // The concept is cut or padded to its 140-character field; anything beyond 140 is
                // dropped.
                if (cadenaDescripcion.Length > 140)
                {
                    cadenaDescripcion = cadenaDescripcion.Substring(0, 140);
                }
                else
                {

                    cadenaDescripcion = cadenaDescripcion + (new String(' ', (140 - cadenaDescripcion.Length)));
                }


                // The BIC field is 11 characters. It is blank unless A_bic is set. A BIC under 8
                // characters is also sent blank, and an 8-character one is padded to 11. One
                // longer than 11 makes the padding count negative, and the constructor throws.
                cadenaBic = new String (' ', 11);
                if (this.A_bic == true) {                    
                    cadenaBic = banco.GetBanco().GetBic();

                    if (cadenaBic.Length < 8)
                        cadenaBic = new String(' ', 11);
                    else
                        cadenaBic = cadenaBic + (new String(' ', (11 - cadenaBic.Length)));
                }


                // Fila siguiente
              
                contTotalSepa++;

                // The 03 record's amount uses 9 whole digits and 2 cents, so 1234.5 gives
                // "000001234" and "50". The holder takes 70 characters. The debtor account is
                // written as IBAN prefix, entity, branch, check digits and account, followed by
                // the 140-character concept.
                _logger.Debug("Preparo Cadena Individual usuario");

                // Cadena 03
                cadena = "03"
                + tipoUsuario
                + "003"
                + cadenaIdentificaUser
                + cadenaRecurrentes
                + recurrenteStr
                + this.A_codigo_operacion
                + partesCantidad[0].PadLeft(9, '0')      // Importe del recibo
                + partesCantidad[1].PadLeft(2, '0')      // Decimales importe
                + fechafirmaMandato
                + cadenaBic
                + titular
                + (new String(' ', 214))
                + "A"
                + banco.GetIban()
                + banco.GetBanco().GetEntidad()
                + banco.GetSucursal()
                + banco.GetDigitoControl()
                + banco.GetCuentaCorriente()
                + (new String(' ', 10))
                + (new String(' ', 4))
                + cadenaDescripcion
                + (new String(' ', 19));

                sw.WriteLine(this.convertToISO(cadena));

                // Generar el pdf para el usuario actual con su factura y cuenta
                cadenaBancoUsuario = banco.GetIban() + " "
                  + banco.GetBanco().GetEntidad() + " "
                  + banco.GetSucursal() + " "
                  + banco.GetDigitoControl() + " "
                  + banco.GetCuentaCorriente();

                this.AddFilaPdf(true, idTablaPdf, titular,
                        user.GetNif(), fact.GetNumero().ToString(),
                        cadenaBancoUsuario, cantidadStr);

                this.AddFilaXls(true, numLinea, titular,
                        user.GetNif(), fact.GetNumero().ToString(),
                        cadenaBancoUsuario, cantidadStr);                                  

                numLinea++;

                // Si es recurrente y es usuario con Primer recibo grabar el usuario y la comunidad
                // para que el proximo este enviando el rcur correcto.
                if (this.A_Recurrentes && (primerRecibo == true)) {
                    // Saved right after the user's 03 line, so the next file for this account
                    // sends RCUR for this user bank. primerRecibo is reset so the value cannot
                    // carry over to the next user.
                    EmitidoPrimerRecibo tempEmitido = new EmitidoPrimerRecibo();
                    tempEmitido.SetIdBancoUsuario(banco.GetId());
                    tempEmitido.SetIdBancoComunidad(bancoComunidad.GetId());
                    _logger.Debug ("Grabo PRIMER RECIBO");
                    tempEmitido.Save ();
                    primerRecibo = false;
                }
                else
                {
                    _logger.Debug ("NO es PRIMER RECIBO");
                }
                
               
            }

            // Formatear el importe para el String
            string acuTotal = acuCantidadGeneral.ToString("#0.00", this.cultura);
            String[] partesAcuCantidad = acuTotal.Split(new Char[] { ',' });

            acuTotal = acuCantidadGeneral.ToString("#,0.00", this.cultura);

            // Cadena Final Totales

            int numTotalRegistros = contTotalSepa + 2;

            // Totals: 04 counts the 03 records plus the two headers, 05 adds one for the 04
            // record, and 99 adds two more for 05 and itself. With 3 users they read 5, 6 and 8.
            // Amounts here use 15 whole digits.
            cadenaAcumulado = "04"
            + identificadorPresentador
            + strAnoCargo + strMesCargo + strDiaCargo
            + partesAcuCantidad[0].PadLeft (15, '0')      // Importe remesa
            + partesAcuCantidad[1].PadLeft(2, '0')              // Decimales importe 
            + Convert.ToString(contTotalSepa).PadLeft(8, '0')    // Num total adeudos
            + Convert.ToString(numTotalRegistros).PadLeft(10, '0')   // Num total registros
            + (new String(' ', 520));

            numTotalRegistros++;

            
            cadenaAcumuladoBis = "05"
            + identificadorPresentador
            + partesAcuCantidad[0].PadLeft(15, '0')      // Importe remesa
            + partesAcuCantidad[1].PadLeft ( 2, '0')        // Decimales importe 
                                                      // Total Registros sumar el de arriba.
            + Convert.ToString(contTotalSepa).PadLeft ( 8, '0')    // Num total adeudos 
            + Convert.ToString(numTotalRegistros).PadLeft(10, '0')            // Registros
          


            + (new String(' ', 528));


              numTotalRegistros = numTotalRegistros + 2;


            cadenaAcumuladoTer = "99"
            + partesAcuCantidad[0].PadLeft(15, '0')      // Importe remesa
            + partesAcuCantidad[1].PadLeft(2, '0')              // Decimales importe 
            
           
            + Convert.ToString(contTotalSepa).PadLeft(8, '0')    // Num total adeudos 
            + Convert.ToString(numTotalRegistros).PadLeft(10, '0')            // Registros

            + (new String(' ', 563));


            _logger.Debug("Escribo las ultimas lineas del fichero");

            sw.WriteLine(this.convertToISO(cadenaAcumulado));
            sw.WriteLine(this.convertToISO(cadenaAcumuladoBis));
            sw.WriteLine(this.convertToISO(cadenaAcumuladoTer));

            _logger.Debug("Cierro los ficheros");

            // The file is closed before the listing's total row, the same ending as in the older
            // writer.
            sw.Close();

            AddLastRow(true, idTablaPdf, acuTotal);

            // Cerrar tabla del pdf
            pdf_con_banco.CerrarTabla(idTablaPdf, 2);

            // Guardar el archivo xls
            xls_con_banco.SaveExcelFile();
        }

        //ficheroXml
        // --------------------------------------------------------------
        private void CrearFicheroNorma19SEPAISO20022XML(string nombre, BancoComunidad bancoComunidad, Usuario[] listaUsuarios)
        {
            // Builds an ISO 20022 customer direct-debit initiation Document and serializes it with
            // XmlSerializer. Three payment blocks (FRST, RCUR and OOFF) share the creditor data.
            // Each user's transaction goes into one of them, and only blocks that received
            // transactions are written. PDF and Excel rows are added per user, as in the text
            // writers.
            _logger.Debug("Entro en metodo Norma 19 SEPA ISO20022XML");

            cultura = new System.Globalization.CultureInfo("es-ES", true);

            string nameFile = nombre;

            string nameWithPath = this.pathUser + "\\" + nameFile;
            Document docSEPADebt = new Document();

            // Generar pdf del recibo para este banco
            int idTablaPdf = this.GenerarCabeceraPdf(true, bancoComunidad.GetBanco().GetNombre());
            this.GenerarCabeceraExcel(true);

            string cadenaBancoUsuario;
            string cadenaRecurrentes;

            string cadenaDescripcion;


            Comunidad comunidad = bancoComunidad.GetComunidad();

            FacturacionGastoUsoManager gastoUsoManager = new FacturacionGastoUsoManager();
            ArrayList gastosUsoList = gastoUsoManager.GetGastosEspecialesFacturacionBySel(this.A_idFacturacion, string.Empty);

            FacturacionGastoUsuarioManager gastoUsuarioManager = new FacturacionGastoUsuarioManager();
            // Per-user application expenses of this run. Each entry is a Hashtable with an "id",
            // and in detail mode the user's application-expense concepts are appended to the
            // remittance text.
            ArrayList aplicacionGastosList = gastoUsuarioManager.GetGastosEspecialesFacturacion(this.A_idFacturacion);

            string referenciaOrdenanza = this.A_facturacion.GetNombre();
            // Unlike the text writers, XML text fields are only cut, never padded.
            if (referenciaOrdenanza.Length > 40)
            {
                referenciaOrdenanza = referenciaOrdenanza.Substring(0, 40);
            }


            // These values are XML-escaped by hand and then handed to XmlSerializer, which escapes
            // again, so "&" ends up as "&amp;amp;" in the file.
            referenciaOrdenanza = replaceCharacterNoValid (referenciaOrdenanza);


             // Preparar datos cadena inical:
            DateTime fechaActual = DateTime.Now;
            _logger.Debug("Preparando datos para las cadenas iniciales");

            // Dia de 2 digitos
            string strDia = (fechaActual.Day.ToString().Length == 1 ?
                "0" + fechaActual.Day.ToString() : fechaActual.Day.ToString());
            // Mes de 2 digitos
            string strMes = (fechaActual.Month.ToString().Length == 1 ?
                "0" + fechaActual.Month.ToString() : fechaActual.Month.ToString());
            // Año de 4 digittos
            string strAno = fechaActual.Year.ToString();

            // Dia de 2 digitos
            string strDiaCargo = (A_fechaCargo.Day.ToString().Length == 1 ?
                "0" + A_fechaCargo.Day.ToString() : A_fechaCargo.Day.ToString());
            // Mes de 2 digitos
            string strMesCargo = (A_fechaCargo.Month.ToString().Length == 1 ?
                "0" + A_fechaCargo.Month.ToString() : A_fechaCargo.Month.ToString());
            // Año de 4 digittos
            string strAnoCargo = A_fechaCargo.Year.ToString();

            // Hora 2 digitos
            string strHora = (fechaActual.Hour.ToString().Length == 1 ?
                "0" + fechaActual.Hour.ToString() : fechaActual.Hour.ToString());
            // Minutos 2 digitos
            string strMinutos = (fechaActual.Minute.ToString().Length == 1 ?
                "0" + fechaActual.Minute.ToString() : fechaActual.Minute.ToString());
            // Segundos 2 digitos
            string strSegundos = (fechaActual.Second.ToString().Length == 1 ?
                "0" + fechaActual.Second.ToString() : fechaActual.Second.ToString());
            int NumceroNececsita = 5 - fechaActual.Millisecond.ToString().Length;
            string strMilisegundos = new String('0', NumceroNececsita) + fechaActual.Millisecond.ToString();

            string tipoUsuario = "CORE";
            if (this.A_esquema.Equals("cor1")) tipoUsuario = "COR1";

            // The same creditor identifier as in the SEPA text writer, but without padding to 35.
            string identificadorPresentador = "ES"
                + Utilidades.CalcularDC97(comunidad.GetNif(), "ES")
                + A_sufijo
                + comunidad.GetNif();
            _logger.Debug("Despues DC97");
			
            // Enviar como nombre de presentador la comunidad la entidad
            _logger.Debug("Asignar nombrePres");			
            string nombrePresentador = comunidad.GetNombre();

            if (nombrePresentador.Length > 70)
            {
                nombrePresentador = nombrePresentador.Substring(0, 70);
            }

            nombrePresentador = replaceCharacterNoValid(nombrePresentador);

            // Direccion del acreedor:  Comunidad de Propietarios
            _logger.Debug("Datos Direccion");
            // The creditor address line is the domicile followed by the municipality name, cut to
            // 70 and escaped.
            string dirDeudor = comunidad.GetDomicilio() + " " + comunidad.GetMunicipio().GetNombre();

            if (dirDeudor.Length > 70)
            {
                dirDeudor = dirDeudor.Substring(0, 70);
            }    
            
            dirDeudor = replaceCharacterNoValid(dirDeudor);
                                  
            // Guid   
            _logger.Debug("Guid idFichero");            
            string idFichero = Guid.NewGuid().ToString("N").Substring(0, 13);

            // Generar fichero:
            string msgId =
                strAno + strMes + strDia +
                strHora + strMinutos + strSegundos +
                strMilisegundos + idFichero;

             // The message id is date, time, five-digit milliseconds and 13 GUID hex characters.
             _logger.Debug("inicio header");
            
            // Inicio Seccion Cabecera
            GroupHeader39 groupHeader = new GroupHeader39();
            groupHeader.MsgId = msgId;
            groupHeader.CreDtTm = DateTime.Now;
            // NbOfTxs counts every user passed in, whichever payment block takes each one.
            groupHeader.NbOfTxs = listaUsuarios.Length.ToString();

            _logger.Debug("Inicio parte iniciadora");
            //-------------------------
            // Parte Iniciadora
            groupHeader.InitgPty = new PartyIdentification32();
            groupHeader.InitgPty.Nm = nombrePresentador;

            _logger.Debug("Identificador Presentador");
                      
            // Identificador del presentador
            groupHeader.InitgPty.Id = new Party6Choice();


            // The initiating party is identified by the creditor identifier, given as an
            // organisation's "other" identification.
            OrganisationIdentification4 organisationCompanyId =
                new OrganisationIdentification4();

                GenericOrganisationIdentification1 generalOrganisationId =
                    new GenericOrganisationIdentification1();

                generalOrganisationId.Id = identificadorPresentador;

            organisationCompanyId.Othr = new GenericOrganisationIdentification1[] { generalOrganisationId };

            groupHeader.InitgPty.Id.Item = organisationCompanyId;


            // Fin Parte Iniciadora
            //-------------------------



            
            _logger.Debug("Informacion del pago");
             // Seccion De Pago(Payment Information)
             // Hay tres PaymentInformation -> FirstPayment Recurring Ooff
             PaymentInstructionInformation4 firstPayment = new PaymentInstructionInformation4();
             PaymentInstructionInformation4 rcurPayment = new PaymentInstructionInformation4();
            PaymentInstructionInformation4 oofPayment = new PaymentInstructionInformation4 ();

            // Ref de cada pago mediante guid
            _logger.Debug("Guid distintos tipos de recibos");
            // idPagoOOFF below reuses the RCUR GUID, so it equals idPagoRCUR. A file holds either
            // the OOFF block or the FRST and RCUR blocks, never both, because A_Recurrentes
            // decides which lists receive transactions.
            string sGuid = Guid.NewGuid().ToString("N").Substring(0, 13);
            string idPagoFRST = strAno + strMes + strDia +
                strHora + strMinutos + strSegundos +
                strMilisegundos + sGuid;



            sGuid = Guid.NewGuid().ToString("N").Substring(0, 13);
            string idPagoRCUR = strAno + strMes + strDia +
                strHora + strMinutos + strSegundos +
                strMilisegundos + sGuid;



            string idPagoOOFF = strAno + strMes + strDia +
                strHora + strMinutos + strSegundos +
                strMilisegundos + sGuid;

            _logger.Debug("Recibos FRST");

            // Recibos tipo frst
            firstPayment.PmtInfId = idPagoFRST;
            firstPayment.PmtMtd = PaymentMethod2Code.DD;
            



            // Payment type: SEPA service level, local instrument CORE or COR1 from A_esquema,
            // sequence FRST, and A_codigo_operacion as category purpose. SeqTpSpecified must be
            // true, or XmlSerializer omits the enum element.
            firstPayment.PmtTpInf = new PaymentTypeInformation20();
            firstPayment.PmtTpInf.SvcLvl = new ServiceLevel8Choice();
            firstPayment.PmtTpInf.SvcLvl.Item = "SEPA";

            firstPayment.PmtTpInf.LclInstrm = new LocalInstrument2Choice();
            firstPayment.PmtTpInf.LclInstrm.Item = tipoUsuario;
            
            // Fixed Frsta
            firstPayment.PmtTpInf.SeqTp = SequenceType1Code.FRST;
            firstPayment.PmtTpInf.SeqTpSpecified = true;



            firstPayment.PmtTpInf.CtgyPurp = new CategoryPurpose1Choice();
            firstPayment.PmtTpInf.CtgyPurp.Item = this.A_codigo_operacion;


           
            
            
            // Fecha cargo del adeudo
            firstPayment.ReqdColltnDt = A_fechaCargo;



            // ACREEDOR
            // Banco del Acreedor:

            
            firstPayment.CdtrAgt = new BranchAndFinancialInstitutionIdentification4();
            firstPayment.CdtrAgt.FinInstnId = new FinancialInstitutionIdentification7 ();
            // The creditor agent BIC is the community bank's BIC when A_bic is set; otherwise it
            // is "NOTPROVIDED".
            if (this.A_bic)
            {
                firstPayment.CdtrAgt.FinInstnId.BIC = bancoComunidad.GetBanco().GetBic();
            }
            else
            {
                firstPayment.CdtrAgt.FinInstnId.BIC = "NOTPROVIDED";
            }

            // Charges are shared at service level. ChrgBrSpecified tells XmlSerializer to write
            // the element.
            firstPayment.ChrgBr = ChargeBearerType1Code.SLEV;
            firstPayment.ChrgBrSpecified = true;
            
           
            
            // Identificador del acreedor:
           
                firstPayment.CdtrSchmeId = new PartyIdentification32 ();
                firstPayment.CdtrSchmeId.Id = new Party6Choice();

               
                // Creditor scheme id: the creditor identifier under a private identification whose
                // proprietary scheme name is "SEPA".
                PersonIdentification5 organisationCompanyDocuId =
                    new PersonIdentification5();


               GenericPersonIdentification1 generalPersonIdDocuId =
                    new GenericPersonIdentification1();

                generalPersonIdDocuId.Id = identificadorPresentador;

                generalPersonIdDocuId.SchmeNm = new PersonIdentificationSchemeName1Choice ();
                generalPersonIdDocuId.SchmeNm.Item = "SEPA";
                generalPersonIdDocuId.SchmeNm.ItemElementName = ItemChoiceType1.Prtry;

                organisationCompanyDocuId.Othr = new GenericPersonIdentification1[] { generalPersonIdDocuId };

                firstPayment.CdtrSchmeId.Id.Item = organisationCompanyDocuId;
           

                // The RCUR block repeats the FRST setup, with sequence RCUR and its own payment
                // information id.
                _logger.Debug("Recibos RCUR");
            // fin recibos firts

            // Recibos tipo rcur
            rcurPayment.PmtInfId = idPagoRCUR;
            rcurPayment.PmtMtd = PaymentMethod2Code.DD;
            
            
            rcurPayment.PmtTpInf = new PaymentTypeInformation20();
            rcurPayment.PmtTpInf.SvcLvl = new ServiceLevel8Choice();
            rcurPayment.PmtTpInf.SvcLvl.Item = "SEPA";

            rcurPayment.PmtTpInf.LclInstrm = new LocalInstrument2Choice();
            rcurPayment.PmtTpInf.LclInstrm.Item = tipoUsuario;

            // Rcur
            rcurPayment.PmtTpInf.SeqTp = SequenceType1Code.RCUR;
            rcurPayment.PmtTpInf.SeqTpSpecified = true;

            rcurPayment.PmtTpInf.CtgyPurp = new CategoryPurpose1Choice();
            rcurPayment.PmtTpInf.CtgyPurp.Item = A_codigo_operacion;
           

            // Fecha cargo del adeudo
            rcurPayment.ReqdColltnDt = A_fechaCargo; 

            // ACREEDOR
           
            // Banco del Acreedor:
            rcurPayment.CdtrAgt = new BranchAndFinancialInstitutionIdentification4();
            
            rcurPayment.CdtrAgt.FinInstnId = new FinancialInstitutionIdentification7();
            if (this.A_bic)
            { 
                rcurPayment.CdtrAgt.FinInstnId.BIC = bancoComunidad.GetBanco().GetBic();
            }
            else {
                rcurPayment.CdtrAgt.FinInstnId.BIC = "NOTPROVIDED";
            }
           

            rcurPayment.ChrgBr = ChargeBearerType1Code.SLEV; 
            rcurPayment.ChrgBrSpecified = true;
            // Identificador del acreedor (parte 1)
           
                rcurPayment.CdtrSchmeId = new PartyIdentification32();
                rcurPayment.CdtrSchmeId.Id = new Party6Choice();


                PersonIdentification5 organisationCompanyIdRcur =
                    new PersonIdentification5();

               GenericPersonIdentification1 generalPersonIdIdRcur =
                    new GenericPersonIdentification1();

                generalPersonIdIdRcur.Id = identificadorPresentador;

                generalPersonIdIdRcur.SchmeNm = new PersonIdentificationSchemeName1Choice();
                generalPersonIdIdRcur.SchmeNm.Item = "SEPA";
                generalPersonIdIdRcur.SchmeNm.ItemElementName = ItemChoiceType1.Prtry;

                organisationCompanyIdRcur.Othr = new GenericPersonIdentification1[] { generalPersonIdIdRcur };

                rcurPayment.CdtrSchmeId.Id.Item = organisationCompanyIdRcur;
            
            // fin recibos rcur

            // Recibos tipo off
            _logger.Debug("Recibos FRST");
            
            // The OOFF block repeats the same setup with sequence OOFF.
            oofPayment.PmtInfId = idPagoOOFF;
            oofPayment.PmtMtd = PaymentMethod2Code.DD;
            oofPayment.PmtTpInf = new PaymentTypeInformation20();
            oofPayment.PmtTpInf.SvcLvl = new ServiceLevel8Choice();
            oofPayment.PmtTpInf.SvcLvl.Item = "SEPA";

            oofPayment.PmtTpInf.LclInstrm = new LocalInstrument2Choice();
            oofPayment.PmtTpInf.LclInstrm.Item = tipoUsuario;

            // FIxed ooff
            oofPayment.PmtTpInf.SeqTp = SequenceType1Code.OOFF;
            oofPayment.PmtTpInf.SeqTpSpecified = true;

            // Tipo de operacion
            oofPayment.PmtTpInf.CtgyPurp = new CategoryPurpose1Choice();
            oofPayment.PmtTpInf.CtgyPurp.Item = A_codigo_operacion;
           

            // Fecha cargo del adeudo
            oofPayment.ReqdColltnDt = A_fechaCargo; 

            // ACREEDOR
            
            // Datos del Banco del Acreedor     
            oofPayment.CdtrAgt = new BranchAndFinancialInstitutionIdentification4();
            oofPayment.CdtrAgt.FinInstnId = new FinancialInstitutionIdentification7();
            if (this.A_bic)
            {
                oofPayment.CdtrAgt.FinInstnId.BIC = bancoComunidad.GetBanco().GetBic();
            }
            else
            {
                oofPayment.CdtrAgt.FinInstnId.BIC = "NOTPROVIDED";
            }

            oofPayment.ChrgBr = ChargeBearerType1Code.SLEV;
            oofPayment.ChrgBrSpecified = true;
            // Identificador del acreedor (parte 1)
            
                oofPayment.CdtrSchmeId = new PartyIdentification32();
                oofPayment.CdtrSchmeId.Id = new Party6Choice();


                PersonIdentification5 organisationCompanyIdOof =
                    new PersonIdentification5();


                GenericPersonIdentification1 generalPersonIdIdOof =
                    new GenericPersonIdentification1();

                generalPersonIdIdOof.Id = identificadorPresentador;

                generalPersonIdIdOof.SchmeNm = new PersonIdentificationSchemeName1Choice();
                generalPersonIdIdOof.SchmeNm.Item = "SEPA";
                generalPersonIdIdOof.SchmeNm.ItemElementName = ItemChoiceType1.Prtry;

                organisationCompanyIdOof.Othr = new GenericPersonIdentification1[] { generalPersonIdIdOof };

                oofPayment.CdtrSchmeId.Id.Item = organisationCompanyIdOof;
            
            // Fin recibos tipo off

            _logger.Debug("Segunda parte recibos");
            // Cuenta del acreedor:  Comunidad de Propietarios
            cadenaBancoUsuario = bancoComunidad.GetIban()
                  + bancoComunidad.GetBanco().GetEntidad()
                  + bancoComunidad.GetSucursal()
                  + bancoComunidad.GetDigitoControl()
                  + bancoComunidad.GetCuentaCorriente();




             // Añadir acreedor a pago recibo 1
            firstPayment.Cdtr = new PartyIdentification32();
            // Creditor name and one address line with country ES are repeated identically in all
            // three blocks; the account currency is EUR.
            firstPayment.Cdtr.Nm = nombrePresentador;

            firstPayment.Cdtr.PstlAdr = new PostalAddress6();
            // Codigo pais 2 letras ISO 3166-1 alpha-2
            // ES España
            firstPayment.Cdtr.PstlAdr.Ctry = "ES";
            firstPayment.Cdtr.PstlAdr.AdrLine = new string[] { dirDeudor };




                      
            firstPayment.CdtrAcct = new CashAccount16();           
                    firstPayment.CdtrAcct.Id =
                        new AccountIdentification4Choice();

                    firstPayment.CdtrAcct.Id.Item = cadenaBancoUsuario;

                  // Moneda con la que se efectua la transaccion siempre euros.
                  firstPayment.CdtrAcct.Ccy = "EUR";
            
            firstPayment.ChrgBr = ChargeBearerType1Code.SLEV;

            _logger.Debug("Segunda parte bis recibos");
             // Añadir acreedor a pago recibo 2 
            rcurPayment.Cdtr = new PartyIdentification32();
            rcurPayment.Cdtr.Nm = nombrePresentador;

            rcurPayment.Cdtr.PstlAdr = new PostalAddress6();
            // Codigo pais 2 letras ISO 3166-1 alpha-2
            // ES España
            rcurPayment.Cdtr.PstlAdr.Ctry = "ES";
            rcurPayment.Cdtr.PstlAdr.AdrLine = new string[] { dirDeudor };


            
            rcurPayment.CdtrAcct = new CashAccount16();                
                    rcurPayment.CdtrAcct.Id = new AccountIdentification4Choice ();
                                      
                    rcurPayment.CdtrAcct.Id.Item = cadenaBancoUsuario;
                    // Moneda con la que se efectua la transaccion siempre euros.
                    rcurPayment.CdtrAcct.Ccy = "EUR";

            rcurPayment.ChrgBr = ChargeBearerType1Code.SLEV;

            _logger.Debug("Segunda parte OOFF recibos");
             // Añadir acreedor a pago recibo 3 
            oofPayment.Cdtr = new PartyIdentification32();
            oofPayment.Cdtr.Nm = nombrePresentador;
            
            oofPayment.Cdtr.PstlAdr = new PostalAddress6();
            // Codigo pais 2 letras ISO 3166-1 alpha-2
            // ES España
            oofPayment.Cdtr.PstlAdr.Ctry = "ES";
            oofPayment.Cdtr.PstlAdr.AdrLine = new string[] { dirDeudor };


            oofPayment.CdtrAcct = new CashAccount16();

                oofPayment.CdtrAcct.Id = new AccountIdentification4Choice ();
                oofPayment.CdtrAcct.Id.Item = cadenaBancoUsuario;
                // Moneda con la que se efectua la transaccion siempre euros.
                oofPayment.CdtrAcct.Ccy = "EUR";

            oofPayment.ChrgBr = ChargeBearerType1Code.SLEV;

            _logger.Debug("Escribo las cadenas iniciales");

            double acuCantidadGeneral = 0.0;
            
            int contTotalSepa = 0;

            // Variable de control para identicar los recibos

            
            string ultimoIdentifica = "";


            int numLinea = 2;
            // Mandate signature date starts as today and is replaced by the bank's mandate date
            // for each user in recurrent mode.
            DateTime fechafirmaMandato = fechaActual;
            Boolean primerRecibo = false;

            // Transaction buckets, one per payment block. When not recurrent, every transaction
            // goes to OOFF. When recurrent, each goes to FRST or RCUR according to the
            // first-receipt state.
            List<DirectDebitTransactionInformation9> dataOofflist = new List<DirectDebitTransactionInformation9>();
            List<DirectDebitTransactionInformation9> dataRcurlist = new List<DirectDebitTransactionInformation9>();
            List<DirectDebitTransactionInformation9> dataPrimerReciboList = new List<DirectDebitTransactionInformation9>();


            _logger.Debug("Comienzo el Bucle de recorrer los usuarios");

            foreach (Usuario user in listaUsuarios)
            {
                DirectDebitTransactionInformation9 directDebitTransactionInformation = new DirectDebitTransactionInformation9 ();

                string titular = user.GetApellido1() + " " + user.GetApellido2();
                titular = titular + " " + user.GetNombre();


                if (titular.Length > 70)
                {
                    titular = titular.Substring(0, 70);
                }

                // The holder is cut to 70 characters and then XML-escaped, so escaping can
                // lengthen it again.
                titular = replaceCharacterNoValid(titular);

                _logger.Debug("Recupero la Factura del usuario");

                Factura fact = new Factura();
                fact.LoadFactura(user.GetId().Value, A_idFacturacion);

                double cantidadReferencia = fact.GetTotalFactura().Value;
                double cantidad = cantidadReferencia;
                //---------------------------- 
                if (this.A_PrimerVencimiento == true)
                {
                    cantidad = Math.Round(cantidadReferencia / 2, 2, MidpointRounding.ToEven);

                }
                else
                {
                    if (this.A_SegundoVencimiento == true)
                    {
                        double primerVencimiento =
                            Math.Round(cantidadReferencia / 2, 2, MidpointRounding.ToEven);

                        cantidad = cantidadReferencia - primerVencimiento;
                    }
                }
                //--------------------------

                // Vamos a sumar la devolucion
                cantidad = cantidad + this.A_devolucion;

                string cantidadStr = cantidad.ToString("#,0.00", this.cultura);

                _logger.Debug("Preparadas las cadenas de importes");

                // Sumar la cantidad a total global
                acuCantidadGeneral = acuCantidadGeneral + cantidad;


                _logger.Debug("Recupero el banco del usuario");

                // Recuperar el banco de este usuario
                BancoUsuario banco = this.GetBancoUsuario(user.GetId().Value);

                // Mirar si a ese usuario ya se le emitio el primer recibo en esta cuenta.
                EmitidoPrimerRecibo emitidoPrimerRecibo = new EmitidoPrimerRecibo();
                Boolean existePrimerRecibo = emitidoPrimerRecibo.LoadEmitidoPrimerRecibo(banco.GetId(), bancoComunidad.GetId());

                ultimoIdentifica = this.prefijo;


                if (!ReferenceEquals(banco, null))
                {
                    ultimoIdentifica = ultimoIdentifica + banco.GetCodigoNorma19();
                
                }
        

                cadenaRecurrentes = "";

                // Hora 2 digitos
                strHora = (fechaActual.Hour.ToString().Length == 1 ?
                                "0" + fechaActual.Hour.ToString() : fechaActual.Hour.ToString());
                // Minutos 2 digitos    
                strMinutos = (fechaActual.Minute.ToString().Length == 1 ?
                                "0" + fechaActual.Minute.ToString() : fechaActual.Minute.ToString());
                // Segundos 2 digitos
                strSegundos = (fechaActual.Second.ToString().Length == 1 ?
                                "0" + fechaActual.Second.ToString() : fechaActual.Second.ToString());
                if (this.A_Recurrentes == true)
                {
                    if (existePrimerRecibo == true)
                    {
                        primerRecibo = false;

                    }
                    else
                    {
                        primerRecibo = true;
                    }


                    // Tomar como fecha de firma del mandato la del mandato en el banco
                    fechafirmaMandato = banco.GetFechaFirmaMandato();


                    string refMandatoTemp = banco.GetMandatoSEPA() + bancoComunidad.GetCuentaCorriente();

                    cadenaRecurrentes = refMandatoTemp + (new String(' ', (35 - refMandatoTemp.Length)));


                }
		else
                {                    
                    string cadenaPrimeraParte = "MA"
                        + ultimoIdentifica
                        + strAno + strMes + strDia
                        + strHora + strMinutos + strSegundos;

                    cadenaRecurrentes =
                        "MA"
                        + Utilidades.CalcularDC97(cadenaPrimeraParte, "MA")
                        + ultimoIdentifica
                        + strAno + strMes + strDia
                        + strHora + strMinutos + strSegundos;


                    cadenaRecurrentes = cadenaRecurrentes + System.Guid.NewGuid().ToString("N").Substring(0, 35 - cadenaRecurrentes.Length);
                }



                
                ultimoIdentifica = ultimoIdentifica.PadLeft(12, '0');

                string cadenaPrimeraParteIdentifica =
                      "AD"
                    + ultimoIdentifica
                    + strAno + strMes + strDia
                    + strHora + strMinutos + strSegundos;

                string cadenaIdentificaUser =
                      "AD"     //Literal constante
                    + Utilidades.CalcularDC97(cadenaPrimeraParteIdentifica, "AD")
                    + ultimoIdentifica
                    + strAno + strMes + strDia
                    + strHora + strMinutos + strSegundos;
                cadenaIdentificaUser = cadenaIdentificaUser + System.Guid.NewGuid().ToString("N").Substring(0, 35 - cadenaIdentificaUser.Length);





                _logger.Debug("Payment IdentificationUser1");
                directDebitTransactionInformation.PmtId = new PaymentIdentification1();
                // InstrId and EndToEndId both hold the same generated 35-character debit
                // reference.
                directDebitTransactionInformation.PmtId.InstrId = cadenaIdentificaUser;
                directDebitTransactionInformation.PmtId.EndToEndId = cadenaIdentificaUser;


                _logger.Debug("ActiveOrHistoricCurrencyAndAmount");
                directDebitTransactionInformation.InstdAmt = new ActiveOrHistoricCurrencyAndAmount();
                directDebitTransactionInformation.InstdAmt.Ccy = "EUR";
                directDebitTransactionInformation.InstdAmt.Value = (decimal) cantidad;


                _logger.Debug("DirectDebitTransaction6");
                directDebitTransactionInformation.DrctDbtTx = new DirectDebitTransaction6();

                _logger.Debug("MandateRelatedInformation6");
                directDebitTransactionInformation.DrctDbtTx.MndtRltdInf = new MandateRelatedInformation6();

                directDebitTransactionInformation.DrctDbtTx.MndtRltdInf.MndtId = cadenaRecurrentes;

                // Mandate id, signature date and amendment indicator (false). The Specified flags
                // make XmlSerializer write the date and the indicator.
                directDebitTransactionInformation.DrctDbtTx.MndtRltdInf.DtOfSgntr = fechafirmaMandato;
                directDebitTransactionInformation.DrctDbtTx.MndtRltdInf.DtOfSgntrSpecified = true;

                directDebitTransactionInformation.DrctDbtTx.MndtRltdInf.AmdmntInd = false;
                directDebitTransactionInformation.DrctDbtTx.MndtRltdInf.AmdmntIndSpecified = true;

                // Tomar el iban del deudor
                cadenaBancoUsuario = banco.GetIban()
                      + banco.GetBanco().GetEntidad()
                      + banco.GetSucursal()
                      + banco.GetDigitoControl()
                      + banco.GetCuentaCorriente();


                _logger.Debug("BranchAndFinancialInstitutionIdentification4");            
                directDebitTransactionInformation.DbtrAgt = new BranchAndFinancialInstitutionIdentification4();
                
                    
                    directDebitTransactionInformation.DbtrAgt.FinInstnId =   new FinancialInstitutionIdentification7(   );
                // The debtor agent BIC comes from the user's bank when A_bic is set; otherwise it
                // is "NOTPROVIDED".
                if (this.A_bic)
                {
                    _logger.Debug ("BIC " + banco.GetBanco().GetBic());

                    directDebitTransactionInformation.DbtrAgt.FinInstnId.BIC = banco.GetBanco().GetBic();
                }
                else
                {
                    directDebitTransactionInformation.DbtrAgt.FinInstnId.BIC = "NOTPROVIDED";
                }
                

                // Nombre del deudor
                _logger.Debug("PartyIdentification32");
                directDebitTransactionInformation.Dbtr = new PartyIdentification32();
            
                directDebitTransactionInformation.Dbtr.Nm = titular;
            
                // Seteo de IBAN
                _logger.Debug("CashAccount16");
                directDebitTransactionInformation.DbtrAcct = new CashAccount16();

                directDebitTransactionInformation.DbtrAcct.Ccy = "EUR";


                _logger.Debug("AccountIdentification4Choice");
                directDebitTransactionInformation.DbtrAcct.Id = new AccountIdentification4Choice();

                // The debtor account id is the user bank's joined account text, with no spaces.
                directDebitTransactionInformation.DbtrAcct.Id.Item = cadenaBancoUsuario;
                                    

                cadenaDescripcion = "";

                // recuperar los gastos de usuario asociados a ese user y esa facturacion:

                if (A_detalle.Equals("detalle"))
                {
                    // Mirar tambien si las tiene en alguna factura anterior de esta comunidad y que no se
                    // mandaron a cobrar
                    FacturacionConcesiones[] listDetailsAccequias = this.recuperateDetailsAcequia(fact.GetId().Value);
                    // In detail mode, consumption text is added after the label "Consumo Agua "
                    // only when there is some. Special expenses follow, then the user's
                    // application-expense concepts.
                    string detalleReciboAcequia = recuperarDetalleReciboConsumoConcesiones(listDetailsAccequias);

                    if (detalleReciboAcequia.Length > 0)
                    {
                        cadenaDescripcion = cadenaDescripcion + "Consumo Agua " + detalleReciboAcequia;
                    }
                    //--------------
                    // Gastos de uso:
                    for (int e = 0; e < gastosUsoList.Count; e++)
                    {
                        _logger.Debug("Recupero los datos del gasto especial de usos ");

                        Hashtable hashGastoEspecial = (Hashtable)gastosUsoList[e];
                        int idGastoEspecial = int.Parse(hashGastoEspecial["id"].ToString());
                        string tipoPagador = hashGastoEspecial["tipo_pagador"].ToString();

                        string tipoSuperficie = "Sup ";
                        string aplicacionDerrama = hashGastoEspecial["aplicacion_derrama"].ToString();
                        if (aplicacionDerrama.Equals("unidad"))
                        {
                            tipoSuperficie = "Uds ";
                        }

                        _logger.Debug("Gasto especial " + idGastoEspecial.ToString());
                        // Comprobar si el usuario esta aplicado en este gasto 
                        ArrayList listaGastosUsoAplicado =
                        gastoUsoManager.GetGastoEspecialUsoAplicadoUsuarioFacturacion(A_idFacturacion,
                                                                                    idGastoEspecial,
                                                                                    tipoPagador,
                                                                                    user.GetId().Value);

                        _logger.Debug("Recuperado el total del gasto especial para ese usuario y facturacion");

                        if (listaGastosUsoAplicado.Count > 0)
                        {
                            double targetAfecta = Math.Round(double.Parse(listaGastosUsoAplicado[2].ToString()), 4);
                            double precioUso = Math.Round(double.Parse(listaGastosUsoAplicado[3].ToString()), 2);
                            double totalGastoUsuario = Math.Round(double.Parse(listaGastosUsoAplicado[4].ToString()), 2);

                            _logger.Debug(tipoSuperficie + targetAfecta.ToString() +
                                " precio " + precioUso.ToString() +
                                " total " + totalGastoUsuario.ToString());



                            string cadenaTargetAfecta = listaGastosUsoAplicado[0].ToString();
                            cadenaTargetAfecta = cadenaTargetAfecta + " " + targetAfecta.ToString("#,0.0000", this.cultura);
                            cadenaTargetAfecta = cadenaTargetAfecta + " " + precioUso.ToString("#,0.00", this.cultura) + " ";

                            cadenaDescripcion += cadenaTargetAfecta;


                        }
                    }
                    //-------------------------
                    // Gastos de aplicacion:
                    for (int e = 0; e < aplicacionGastosList.Count; e++)
                    {
                        _logger.Debug("Recupero los datos del gasto especial de usos ");

                        Hashtable hashGastoEspecial = (Hashtable)aplicacionGastosList[e];
                        int idGastoEspecial = int.Parse(hashGastoEspecial["id"].ToString());

                        _logger.Debug("Gasto especial Usuario" + idGastoEspecial.ToString());


                        // Comprobar si el usuario esta aplicado en este gasto 


                        ArrayList listaAplicacionGastoUsuario = gastoUsuarioManager.GetGastosAplicacionPorGastoEspecialUsuario(A_idFacturacion, user.GetId().Value);

                        _logger.Debug("Recuperado el total del gasto especial para ese usuario y facturacion");

                        if (listaAplicacionGastoUsuario.Count > 0)
                        {
                            // Rellenar el concepto con los gastos de aplicacion si existen:
                            for (int g = 0; g < listaAplicacionGastoUsuario.Count; g++)
                            {
                                Hashtable hashGastoEspecialUsuario = (Hashtable)listaAplicacionGastoUsuario[g];

                                _logger.Debug("Antes de recuperar el detalle del gasto especial de usuario");
                                string descripcion = hashGastoEspecialUsuario["gasto_aplicacion_usuario_concepto"].ToString();
                                _logger.Debug("Recuperado el detalle a escribir del gasto especial de usuario " + descripcion);
                                cadenaDescripcion = cadenaDescripcion + descripcion;

                            }
                        }
                    }
                }

                else
                {
                    // Without detail, the concept is the billing name, " FACT NUM " and the
                    // invoice number; this writer puts a space before FACT.
                    cadenaDescripcion = cadenaDescripcion + referenciaOrdenanza + " FACT NUM " + fact.GetNumero();
                }
                if (this.A_devolucion > 0.0)
                {
                    cadenaDescripcion = cadenaDescripcion + "Gastos Devolucion Recibo " + this.A_devolucion.ToString("#0.00", this.cultura) + " €";
                }


                // The concept is cut to 140 first and escaped afterwards, so '&' and the other
                // escaped characters make the final text longer than 140.
                if (cadenaDescripcion.Length > 140)
                {
                    cadenaDescripcion = cadenaDescripcion.Substring(0, 140);
                }
                cadenaDescripcion = replaceCharacterNoValid(cadenaDescripcion);

                _logger.Debug("RemittanceInformation10");    
                directDebitTransactionInformation.RmtInf = new RemittanceInformation5 ();
                // The remittance text is sent as a single unstructured line.
                directDebitTransactionInformation.RmtInf.Ustrd = new string [] { cadenaDescripcion  };


                // Fila siguiente

                if (this.A_Recurrentes)
                {
                    // Rcur y Recibosde la primera vez
                    if (primerRecibo == true)
                    {
			 dataPrimerReciboList.Add (directDebitTransactionInformation);
                    }
                    else
                    {
			dataRcurlist.Add (directDebitTransactionInformation);
                    }


                }
                else
                {
                    dataOofflist.Add (directDebitTransactionInformation);
                }



                contTotalSepa++;

                _logger.Debug("Preparo Cadena Individual usuario");

                // Generar el pdf para el usuario actual con su factura y cuenta
                cadenaBancoUsuario = banco.GetIban() + " "
                  + banco.GetBanco().GetEntidad() + " "
                  + banco.GetSucursal() + " "
                  + banco.GetDigitoControl() + " "
                  + banco.GetCuentaCorriente();

               
                this.AddFilaPdf(true, idTablaPdf, titular,
                        user.GetNif(), fact.GetNumero().ToString(),
                        cadenaBancoUsuario, cantidadStr);

                this.AddFilaXls(true, numLinea, titular,
                        user.GetNif(), fact.GetNumero().ToString(),
                        cadenaBancoUsuario, cantidadStr);

                numLinea++;


                // Si es recurrente y es usuario con Primer recibo grabar el usuario y la comunidad
                // para que el proximo este enviando el rcur correcto.
                if (this.A_Recurrentes && (primerRecibo == true))
                {
                    EmitidoPrimerRecibo tempEmitido = new EmitidoPrimerRecibo();
                    tempEmitido.SetIdBancoUsuario(banco.GetId());
                    tempEmitido.SetIdBancoComunidad(bancoComunidad.GetId());
                    _logger.Debug ("Grabo PRIMER RECIBO");
                    tempEmitido.Save ();
                    primerRecibo = false;
                }
                else
                {
                    _logger.Debug ("NO es PRIMER RECIBO");
                }
                
               
            }





            // Redondear el importe total a 2 decimales
            _logger.Debug ("Antes Asigno CtrlSum REDONDEAR A 2 DECIMALES " + acuCantidadGeneral.ToString());
            // CtrlSum is the running sum rounded once to cents, away from zero at midpoints.
            acuCantidadGeneral = Math.Round (acuCantidadGeneral, 2, MidpointRounding.AwayFromZero);

            _logger.Debug("Asigno CtrlSum " + acuCantidadGeneral.ToString());
            groupHeader.CtrlSum = (decimal)acuCantidadGeneral;
            groupHeader.CtrlSumSpecified = true;

             _logger.Debug("CustomerDirectDebitInitiationV02");            

             docSEPADebt.CstmrDrctDbtInitn = new CustomerDirectDebitInitiationV02 ();
             docSEPADebt.CstmrDrctDbtInitn.GrpHdr = groupHeader;

             // Blocks are added in the order FRST, RCUR, OOFF, and only when they hold
             // transactions. With no users, PmtInf is an empty array.
             List <PaymentInstructionInformation4> listaPagos = new List <PaymentInstructionInformation4> ();

            // If recurrentes and First to array
         
               if (dataPrimerReciboList.Count > 0) {
                  _logger.Debug("First To array");
                  firstPayment.DrctDbtTxInf = dataPrimerReciboList.ToArray ();

                  listaPagos.Add (firstPayment);
               }

            
            // If recurrentes and Rcur to array
            if (dataRcurlist.Count > 0)
            {
                _logger.Debug("Rcur to array");
                rcurPayment.DrctDbtTxInf = dataRcurlist.ToArray();

                listaPagos.Add(rcurPayment);
            }
            

            // If Not recurrentes and OOFF to array
            
                if (dataOofflist.Count > 0)
                {
                    _logger.Debug("OOFF to array");
                    oofPayment.DrctDbtTxInf = dataOofflist.ToArray();

                    listaPagos.Add(oofPayment);
                }
            
            
            _logger.Debug("Recibox xml to array");
            docSEPADebt.CstmrDrctDbtInitn.PmtInf = listaPagos.ToArray ();

            // Formatear el importe para el String
            string acuTotal = acuCantidadGeneral.ToString("#,0.00", this.cultura);

            _logger.Debug("Escribo las ultimas lineas del fichero");

            _logger.Debug("Cierro los ficheros");

            _logger.Debug("Serializando fichero");
            // XmlSerializer writes the whole Document graph to the file. FileMode.Create replaces
            // any existing file, and the stream is closed right after.
            XmlSerializer serializer = new XmlSerializer(typeof(Document));
            FileStream fs = new FileStream(nameWithPath, FileMode.Create);
            serializer.Serialize(fs, docSEPADebt);
            fs.Close();


            _logger.Debug ("Asignar Ultima Fila");
            AddLastRow(true, idTablaPdf, acuTotal);

            _logger.Debug ("Cerrar tabla del pdf");
            // Cerrar tabla del pdf
            pdf_con_banco.CerrarTabla(idTablaPdf, 2);

            _logger.Debug ("antes de llamar a grabar excel");

            // Guardar el archivo xls
            xls_con_banco.SaveExcelFile();
            _logger.Debug ("Salgo del metodo 10sepaiso20022xml");
        }

        // --------------------------------------------------------------
        private BancoUsuario GetBancoUsuario(int idUsuario) 
        {                         
            // Joins the user's bank rows to the banks and to the active-account table, so only an
            // active account is returned. When several are active, the first row loaded is used. A
            // failed select gives null.
            string from = "banco_usuario, banco, banco_usuario_activo";            
            string where = "banco_usuario.id_banco = banco.id";
            where = where + " and banco_usuario_activo.id_banco_usuario = banco_usuario.id ";
            where = where + " and banco_usuario.id_usuario = " + idUsuario.ToString();

            ListaBancosUsuario lista = new ListaBancosUsuario();

            lista.SetFrom(from);
            lista.SetWhere(where);

            // Recuperar los datos del nuevo
            if (lista.EjecutaSelect() == true)
            {
                BancoUsuario[] datos = lista.LoadBancosUsuario();
                return datos[0];
            }
            else
            {
                return null;
            }            
        }  
           

        // --------------------------------------------------------------
        /// <summary>
        /// Se recuperan los usuarios de todos los bancoUsuario del banco principal mas los de otros bancos
        /// </summary>
        private Usuario[] GetListaUsuariosFacturacionBancoPrincipalYOtros(string idBanco)
        {
            // The principal account's users: those with an active account at the principal entity,
            // plus those whose active account's bank is used by no active non-principal community
            // account. Only invoices of this run with a positive total count. Quotes in idBanco
            // are doubled for the SQL literal, and the optional user list narrows the result
            // further.
            string cadenaSelect =
               "distinct usuario.id, usuario.codigo_usuario, usuario.id_contable, usuario.nif, usuario.nombre, usuario.apellido1, " +
               "usuario.apellido2, usuario.calle_numero, usuario.telefono, usuario.segundo_telefono, usuario.id_municipio, " +
               "usuario.codigo_postal, usuario.votos, usuario.votos_equiparados, usuario.votos_riego, usuario.email, " +
                "factura.numero";

            string from = "banco_usuario,banco_usuario_activo, usuario, factura";

            string where = " banco_usuario.id_usuario = usuario.id AND ";
            where = where + " banco_usuario_activo.id_banco_usuario = banco_usuario.id AND";
            where = where + " usuario.id = factura.id_usuario AND";
            where = where + " factura.total_factura > 0 AND";
            where = where + " factura.id_facturacion =" + this.A_idFacturacion.ToString();
            where = where + " AND (banco_usuario.id_banco = '" + idBanco.Replace("'", "''") + "'";
            where = where + " OR banco_usuario.id_banco not in (select banco_comunidad.id_banco from banco_comunidad, banco_comunidad_activo where banco_comunidad.id = banco_comunidad_activo.id_banco_comunidad AND banco_comunidad.principal = false))";



            // Example: listaUsuarios "4-17" gives " AND ( usuario.id = 4 OR usuario.id = 17)". A
            // piece that does not parse becomes 0 through TryParse.
            string whereListaUsuarios = "";

            // Si se seleccionaron usuarios concretos 
            if (this.listaUsuarios.Length > 0)
            {
                String[] nums = listaUsuarios.Split(new Char[] { '-' });
                whereListaUsuarios = " AND (";


                string adicional = "";
                for (int i = 0; i < nums.Length; i++)
                {
                    int idUsuarioLista;
                    int.TryParse(nums[i], out idUsuarioLista);
                    whereListaUsuarios = whereListaUsuarios + adicional + " usuario.id = " + idUsuarioLista.ToString();
                    adicional = " OR";
                }
                whereListaUsuarios = whereListaUsuarios + ")";
            }

            // Ordered by invoice number only; ordenListadoAlfabetico is not consulted here.
            string order = "factura.numero";          
            
            // Recuperar los datos del nuevo
         	Usuario[] datos = this.GetListaUsuarios(cadenaSelect, from, where + whereListaUsuarios, order);

            
                return datos;           
        }

        // --------------------------------------------------------------
        private Usuario[] GetListaUsuariosFacturacionBanco(string idBanco)
        {
            // Users with an active bank account and a positive invoice in this run, optionally
            // narrowed to one bank entity and to the selected ids. An empty idBanco leaves the
            // bank unfiltered, which GenerateNorma19Uno uses. Quotes in idBanco are doubled for
            // the SQL literal.
            string cadenaSelect = 
                "distinct usuario.id, usuario.codigo_usuario, usuario.id_contable, usuario.nif, usuario.nombre, usuario.apellido1, " +
                "usuario.apellido2, usuario.calle_numero, usuario.telefono, usuario.segundo_telefono, usuario.id_municipio, " +
                "usuario.codigo_postal, usuario.votos, usuario.votos_equiparados, usuario.votos_riego, usuario.email, " +                
                 "factura.numero";

            string from = "banco_usuario,banco_usuario_activo, usuario, factura";

            string where = " banco_usuario.id_usuario = usuario.id AND ";
            where = where + " banco_usuario_activo.id_banco_usuario = banco_usuario.id AND";    
            where = where + " usuario.id = factura.id_usuario AND";
            where = where + " factura.total_factura > 0 AND";
            where = where + " factura.id_facturacion =" + this.A_idFacturacion.ToString();

            string whereListaUsuarios = "";
           
            // Si se seleccionaron usuarios concretos 
            if (this.listaUsuarios.Length > 0)
            {
                String[] nums = listaUsuarios.Split(new Char[] { '-' });
                whereListaUsuarios = " AND (";


                string adicional = "";
                for (int i = 0; i < nums.Length; i++)
                {
                    int idUsuarioLista;
                    int.TryParse(nums[i], out idUsuarioLista);
                    whereListaUsuarios = whereListaUsuarios + adicional + " usuario.id = " + idUsuarioLista.ToString();
                    adicional = " OR";
                }
                whereListaUsuarios = whereListaUsuarios + ")";
            }

            string order = "";

            // With alphabetical order on, the ORDER BY reads "usuario.apellido1,
            // usuario.apellido2, usuario.nombre, factura.numero".
            if (this.ordenListadoAlfabetico == true)
            {
                order = order + " usuario.apellido1, usuario.apellido2, usuario.nombre,";
            }
            
            order = order + " factura.numero";

            

            // Solo si se indica el banco
            if (idBanco.Length > 0)
                where = where + " AND banco_usuario.id_banco = '" + idBanco.Replace("'", "''") + "'";

                // Recuperar los datos del nuevo
                Usuario[] datos = this.GetListaUsuarios(cadenaSelect, from, where + whereListaUsuarios, order);


            return datos;           
        }

        //--------------------------
       /// <summary>
       /// Usuarios que no tienen ningun banco_usuario asociado.
       /// </summary>
        private Usuario[] GetListaUsuariosSinBanco()
        {
            // Users with a positive invoice in this run and no active bank account at all. The
            // user-id selection in listaUsuarios is not applied here.
            string cadenaSelect =
                "distinct usuario.id, usuario.codigo_usuario, usuario.id_contable, usuario.nif, usuario.nombre, usuario.apellido1, " +
                "usuario.apellido2, usuario.calle_numero, usuario.telefono, usuario.segundo_telefono, usuario.id_municipio, " +
                "usuario.codigo_postal, usuario.votos, usuario.votos_equiparados, usuario.votos_riego, usuario.email, " +
                 "factura.numero";

            string from = "usuario, factura";

            string where = " usuario.id = factura.id_usuario AND ";
            where = where + " factura.id_facturacion =" + this.A_idFacturacion.ToString() + " AND ";
            where = where + " factura.total_factura > 0 AND ";
            where = where + " usuario.id not in (SELECT usuario.id FROM banco_usuario, banco_usuario_activo, usuario WHERE banco_usuario.id_usuario = usuario.id AND banco_usuario.id = banco_usuario_activo.id_banco_usuario)";


            string order = "";

            if (this.ordenListadoAlfabetico == true)
            {
                order = order + " usuario.apellido1, usuario.apellido2, usuario.nombre,";
            }
           
            order = order + " factura.numero";

    
            // Recuperar los datos del nuevo
            Usuario[] datos = this.GetListaUsuarios(cadenaSelect, from, where , order);

            if (!ReferenceEquals(datos, null))
            {
                _logger.Debug("LONGITUD DEL VECTOR DE USUARIOS " + datos.Length.ToString());               
             }
             else
            {
                _logger.Debug("VECTOR DE USUARIOS ES NULL ");               
            }

            return datos;
        }

        //--------------------------
        private Usuario[] GetListaUsuarios(string cadenaSelect, string from, string where, string order)
        {          
            // Runs the select through ListaUsuarios. It returns null both when the select fails
            // and when it finds no rows, so callers test for null rather than for an empty array.
            ListaUsuarios lista = new ListaUsuarios();
            lista.SetSelect(cadenaSelect);
            lista.SetFrom(from);
            lista.SetWhere(where);
            lista.SetOrderBy(order);

            // Recuperar los datos del nuevo
            if (lista.EjecutaSelect() == true)
            {
                _logger.Debug("Mirar cuantos elementos devuelve el ejecuta select de la lista de usuarios  " + lista.GetArrayListQuery().Count.ToString());
                if (lista.GetArrayListQuery().Count > 0) 
                {
                    Usuario[] datos = lista.LoadUsuarios();
                    return datos;
                } 
                else 
                {
                    _logger.Debug("SE ASIGNA A NULL EL VECTOR USUARIOS");
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        //--------------------------
        /// <summary>
        ///  Recuperar los bancos_comunidad no principales que estan activos.
        /// </summary>
        /// <returns></returns>
        private BancoComunidad[] GetListaBancosActivosNoPrincipal()
        {
            // Active community accounts that are not marked principal.
            string from = "banco_comunidad, banco_comunidad_activo";

            string where = " banco_comunidad.id = banco_comunidad_activo.id_banco_comunidad AND banco_comunidad.principal = false";


            BancoComunidad[] datos = this.GetListaBancosComunidad(from, where);

            return datos;
        }

        /// <summary>
        /// Recuperar el banco que este como principal
        /// </summary>
        /// <returns></returns>
        private BancoComunidad GetBancoPrincipal()
        {
            string from = "banco_comunidad, banco_comunidad_activo";

            string where = " banco_comunidad.id = banco_comunidad_activo.id_banco_comunidad AND banco_comunidad.principal = true";


            BancoComunidad[] datos = this.GetListaBancosComunidad(from, where);

            // Returns null unless exactly one active principal account exists, so zero principals
            // and several principals both mean no principal file.
            if (datos.Length == 1)
            {
                return datos[0];
            }else{
                return null;
            }
        }



        //--------------------------
        private BancoComunidad[] GetListaBancosComunidad(string from, string where)
        {           
            // Returns an empty array when the select fails, so callers can loop over the result
            // without a null check.
            ListaBancosComunidad lista = new ListaBancosComunidad();
            lista.SetFrom(from);
            lista.SetWhere(where);

            // Recuperar los datos del nuevo
            if (lista.EjecutaSelect() == true)
            {
                BancoComunidad[] datos = lista.LoadBancosComunidad();
                return datos;
            }
            else
            {
                BancoComunidad[] datos = new BancoComunidad[0];
                return datos;
            }
        }

//--------------------------------


        private void CrearExcel ( Boolean banco ) {
            // Crear el excel
            
            if (banco == true) {
                // Workbook for users with a bank, with the fixed name listado_norma_19.xls and one
                // sheet; the one for users without a bank gets listado_sin_banco.xls.
                this.xls_con_banco = new UtilidadesExcel();
                this.xls_con_banco.SetNameFileXls(this.pathUser + "\\" + this.A_File_Name_Norma + ".xls");
                this.xls_con_banco.AddSheet("UsuariosConRecibo");
            }
            else
            {     
                this.xls_sin_banco = new UtilidadesExcel();
                this.xls_sin_banco.SetNameFileXls(this.pathUser + "\\" + this.A_File_Name_Not_Norma + ".xls");
                this.xls_sin_banco.AddSheet("UsuariosSinRecibo");
            }


        }

        //--------------------------
        private void CrearExcelVarios(Boolean banco, string nombre)
        {
            if (banco == true)
            {
                _logger.Debug("CrearExcelVarios antes de llamar a UtilidadesExcel " + nombre);
                // Per-account workbook named after the given entity code: "E1" gives E1.xls with
                // sheet "UsuariosConRecibo-E1". Each call replaces xls_con_banco, so the previous
                // workbook must already be saved.
                this.xls_con_banco = new UtilidadesExcel();
                _logger.Debug("CrearExcelVarios antes de llamar a UtilidadesExcel antes set name file");
                this.xls_con_banco.SetNameFileXls(this.pathUser + "\\" + nombre + ".xls");
                _logger.Debug("Antes add sheet");
                this.xls_con_banco.AddSheet("UsuariosConRecibo-" + nombre);
            }
            else
            {
                this.xls_sin_banco = new UtilidadesExcel();
                this.xls_sin_banco.SetNameFileXls(this.pathUser + "\\" + this.A_File_Name_Not_Norma + ".xls");
                this.xls_sin_banco.AddSheet("UsuariosSinRecibo");
            }


        }

        //--------------------------
		private void CrearPdf ( Boolean banco ) {
			// Generar pdf para este listado:

            if (banco == true)
            {
                // Creates and opens the PDF under pathUser. pdf_con_banco uses
                // listado_norma_19.pdf and pdf_sin_banco uses listado_sin_banco.pdf.
                this.pdf_con_banco = new Pdf();

                this.pdf_con_banco.CrearPdf(this.pathUser + "\\" + A_File_Name_Norma + ".pdf");
                this.pdf_con_banco.AbrirPdf();
            }
            else {
                this.pdf_sin_banco = new Pdf();

                this.pdf_sin_banco.CrearPdf(this.pathUser + "\\" + A_File_Name_Not_Norma + ".pdf");
                this.pdf_sin_banco.AbrirPdf();
            }
        }

        //--------------------------
        private void GenerarCabeceraExcel ( Boolean banco ) {
            // The header goes in row 1, columns 0 to 4; the writers start data rows at 2.
            int fila = 1;

            if (banco == true)
            {
                this.xls_con_banco.AddCellData ( 0, fila, "Usuario", true);		
                this.xls_con_banco.AddCellData ( 1, fila, "Nif", true);		
                this.xls_con_banco.AddCellData ( 2, fila, "N Factura", true);		            						
                this.xls_con_banco.AddCellData ( 3, fila, "CCC", true);					
                this.xls_con_banco.AddCellData ( 4, fila, "Importe", true);	           												
		    }
            else
            {
                this.xls_sin_banco.AddCellData(0, fila, "Usuario", true);
                this.xls_sin_banco.AddCellData(1, fila, "Nif", true);
                this.xls_sin_banco.AddCellData(2, fila, "N Factura", true);
                this.xls_sin_banco.AddCellData(3, fila, "---", true);
                this.xls_sin_banco.AddCellData(4, fila, "Importe", true);	
            }
		
        }

        // --------------------------------------------------------------
        private void AddFilaXls(Boolean banco, int fila, string titular, string nifUser, string numFact, string cadenaBancoUsuario, string importeStrUser)
        {
            _logger.Info("Antes de crear celdas datos");

            if (banco == true)
            {
                this.xls_con_banco.AddCellData(0, fila, titular, false);
                this.xls_con_banco.AddCellData(1, fila, nifUser, false);
                // Cells 2 and 4 get the number formats "#,##0" and "#,##0.00", while their values
                // arrive as already formatted strings.
                this.xls_con_banco.AddCellData(2, fila, numFact, false, "#,##0");
                this.xls_con_banco.AddCellData(3, fila, cadenaBancoUsuario, false);
                this.xls_con_banco.AddCellData(4, fila, importeStrUser, false, "#,##0.00");
            }
            else
            {
                this.xls_sin_banco.AddCellData(0, fila, titular, false);
                this.xls_sin_banco.AddCellData(1, fila, nifUser, false);
                this.xls_sin_banco.AddCellData(2, fila, numFact, false, "#,##0");
                this.xls_sin_banco.AddCellData(3, fila, cadenaBancoUsuario, false);
                this.xls_sin_banco.AddCellData(4, fila, importeStrUser, false, "#,##0.00");
            }

        }

        //--------------------------
        private int GenerarCabeceraPdf ( Boolean banco, string nombreBanco ) {
            int id_tabla = 0;
		
		    float[] columnWidths;
		    ArrayList cellData = new ArrayList ();
		

 
            if (banco == true) {
		
                // Five-column table. The widths 36, 11, 11, 25 and 12 are relative sizes, and only
                // the amount column is right-aligned.
                id_tabla = this.pdf_con_banco.CrearTabla (5);		
                columnWidths = new float[] {36f,11, 11, 25, 12};
                this.pdf_con_banco.setAnchoDeColumnasTabla ( id_tabla, columnWidths);		

            _logger.Info("Antes de celdas cabeceras para el listado del pdf");

            System.Collections.ArrayList alineacionTabla = new System.Collections.ArrayList();

            _logger.Info("Asignar alineacion");
            alineacionTabla.Add("izquierda");
            alineacionTabla.Add("izquierda");
            alineacionTabla.Add("izquierda");
            alineacionTabla.Add("izquierda");
            alineacionTabla.Add("derecha");

            this.pdf_con_banco.SetAlignTabla(id_tabla, alineacionTabla);






                    // Header de la tabla
                    // Primera Fila
                        cellData.Add(this.pdf_con_banco.CrearDatosCelda("Recibos que se pasan por el banco " , nombreBanco, 2));
                        // The title row spans 2 + 3 columns: bank name, then billing name, which
                        // needs A_facturacion loaded. The returned id is what AddFilaPdf,
                        // AddLastRow and CerrarTabla expect.
                        cellData.Add(this.pdf_con_banco.CrearDatosCelda("Fact. ", A_facturacion.GetNombre(), 3));
                        this.pdf_con_banco.CrearCeldasSinBorde(id_tabla, cellData);


                        //inicio segunda fila
                        cellData = new ArrayList();
                        cellData.Add(this.pdf_con_banco.CrearDatosCelda("Usuario", ""));
                        cellData.Add(this.pdf_con_banco.CrearDatosCelda("Nif", ""));
                        cellData.Add(this.pdf_con_banco.CrearDatosCelda("N Factura", ""));
                        cellData.Add(this.pdf_con_banco.CrearDatosCelda("CCC", ""));
                        cellData.Add(this.pdf_con_banco.CrearDatosCelda("Importe", ""));

                        this.pdf_con_banco.SetColorCelda("blanco");
                        _logger.Info("Antes de celdas CrearCeldasSinBorde");
                        this.pdf_con_banco.CeldasBordeAbajo(id_tabla, cellData);
  

            } else
            {
                // The same layout for users without a bank, with slightly different widths and no
                // bank name in the title.
                id_tabla = this.pdf_sin_banco.CrearTabla(5);
                columnWidths = new float[] { 35f, 10, 10, 28, 12 };
                this.pdf_sin_banco.setAnchoDeColumnasTabla(id_tabla, columnWidths);



                _logger.Info("Antes de celdas cabeceras para el listado del pdf");

                System.Collections.ArrayList alineacionTabla = new System.Collections.ArrayList();

                _logger.Info("Asignar alineacion");
                alineacionTabla.Add("izquierda");
                alineacionTabla.Add("izquierda");
                alineacionTabla.Add("izquierda");
                alineacionTabla.Add("izquierda");
                alineacionTabla.Add("derecha");

                this.pdf_sin_banco.SetAlignTabla(id_tabla, alineacionTabla);


                // Header de la tabla
                // Primera Fila
                        _logger.Info("Texto Cabecera");                     
                        cellData.Add(this.pdf_sin_banco.CrearDatosCelda("Usuarios de la comunidad sin cuenta bancaria ", "", 2));
                        _logger.Info("Nombre FActuracion");                     
                        cellData.Add(this.pdf_sin_banco.CrearDatosCelda("Fact. ", A_facturacion.GetNombre(), 3));

                        
                        this.pdf_sin_banco.CrearCeldasSinBorde(id_tabla, cellData);


                        _logger.Info("Texto Tabla");                     
                        //inicio segunda fila
                        cellData = new ArrayList();
                        cellData.Add(this.pdf_sin_banco.CrearDatosCelda("Usuario"));
                        cellData.Add(this.pdf_sin_banco.CrearDatosCelda("Nif"));
                        cellData.Add(this.pdf_sin_banco.CrearDatosCelda("Num Factura"));
                        cellData.Add(this.pdf_sin_banco.CrearDatosCelda("CCC"));
                        cellData.Add(this.pdf_sin_banco.CrearDatosCelda("Importe"));

                        this.pdf_sin_banco.SetColorCelda("blanco");
                        _logger.Info("Antes de celdas CrearCeldasSinBorde");              
                        this.pdf_sin_banco.CeldasBordeAbajo(id_tabla, cellData);
                }

                _logger.Info("Fin funcion");

                return id_tabla;
        }

        //--------------------------
        private void AddFilaPdf ( Boolean banco, int id_tabla, string titular, string nifUser, string numFact, string cadenaBancoUsuario, string importeStrUser ) {		
		    // Builds one row of five bottom-bordered cells in the table given by id_tabla, using
		    // whichever PDF banco selects.
		    ArrayList cellData = new ArrayList ();

            _logger.Info("Antes de crear celdas datos");

            if (banco == true)
            {
                cellData.Add(this.pdf_con_banco.CrearDatosCelda(titular));
                cellData.Add(this.pdf_con_banco.CrearDatosCelda(nifUser));
                cellData.Add(this.pdf_con_banco.CrearDatosCelda(numFact));
                cellData.Add(this.pdf_con_banco.CrearDatosCelda(cadenaBancoUsuario));
                cellData.Add(this.pdf_con_banco.CrearDatosCelda(importeStrUser));

                this.pdf_con_banco.CeldasBordeAbajo(id_tabla, cellData);
            }
            else
            {
                cellData.Add(this.pdf_sin_banco.CrearDatosCelda(titular));
                cellData.Add(this.pdf_sin_banco.CrearDatosCelda(nifUser));
                cellData.Add(this.pdf_sin_banco.CrearDatosCelda(numFact));
                cellData.Add(this.pdf_sin_banco.CrearDatosCelda(cadenaBancoUsuario));
                cellData.Add(this.pdf_sin_banco.CrearDatosCelda(importeStrUser));

                this.pdf_sin_banco.CeldasBordeAbajo(id_tabla, cellData);

            }

        }

        //--------------------------
        private void AddLastRow(Boolean banco, int id_tabla, string total)
        {
            ArrayList cellData = new ArrayList();

            
            if (banco == true)
            {


                cellData = new ArrayList();
                // A single cell spanning all five columns, such as "Total: 1.234,50", drawn with a
                // top border.
                cellData.Add(this.pdf_con_banco.CrearDatosCelda("Total: ", total, 5));

                this.pdf_con_banco.PrimerasCeldasBordeArriba(id_tabla, cellData);
            }
            else
            {

                cellData = new ArrayList();
                cellData.Add(this.pdf_sin_banco.CrearDatosCelda("Total: ", total, 5));

                this.pdf_sin_banco.PrimerasCeldasBordeArriba(id_tabla, cellData);
            }

        }

        private string replaceCharacterNoValid(string cadena)
        {
            string aCambiar = "";

            // '&' is replaced first, so the entities added afterwards keep their own '&'. º and ª
            // are removed. Example: "A&B" becomes "A&amp;B".
            aCambiar = cadena.Replace("&", "&amp;");
            aCambiar = aCambiar.Replace("<", "&lt;");
            aCambiar = aCambiar.Replace(">", "&gt;");
            aCambiar = aCambiar.Replace("\"", "&quot;");
            aCambiar = aCambiar.Replace("'", "&apos;");
            aCambiar = aCambiar.Replace("º", "");
            aCambiar = aCambiar.Replace("ª", "");

            return aCambiar;
        }

        //--------------------------
        private FacturacionConcesiones[] recuperateDetailsAcequia(int idFacturaActual)
        {
            ListaFacturacionConcesiones lista = new ListaFacturacionConcesiones();
            // Consumption lines of one invoice, ordered by tipo_uso. Callers treat a null result
            // as no lines.
            lista.SetWhere("id_factura = " + idFacturaActual);
            lista.SetOrderBy("tipo_uso");
            lista.EjecutaSelect();

            FacturacionConcesiones[] datos = lista.LoadFacturacionConcesiones();
            return datos;
        }

        private string recuperarDetalleReciboConsumoConcesiones(FacturacionConcesiones[] lstDetailsAcequia)
        {
            // Concatenates one "consumo m3 a precio Euros Total importe " piece per line,
            // formatted with this.cultura. A null array gives an empty string, which the XML
            // writer uses to leave out the "Consumo Agua " label.
            string Cadena = "";
            if (lstDetailsAcequia != null)
            {

                for (int e = 0; e < lstDetailsAcequia.Length; e++)
                {
                    FacturacionConcesiones facturaAcequia = lstDetailsAcequia[e];

                    double consumo = facturaAcequia.GetConsumo();
                    double precio = facturaAcequia.GetPrecio();
                    double importe = facturaAcequia.GetImporte();
                    Cadena = Cadena + consumo.ToString("#,0.00", this.cultura) +
                        " m3 a " +
                        precio.ToString("#,0.00000", this.cultura) +
                        " Euros Total " +
                        importe.ToString("#,0.00", this.cultura) + " ";
                };
            }
            return Cadena;
        }
	}
}
