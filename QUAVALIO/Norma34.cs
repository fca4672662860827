/*
 * Produces Norma 34 transfer-order files that pay back users whose invoices in one billing run
 * have a negative total, plus a PDF listing of those payments. Callers set the billing id, the
 * issue and charge dates, the type, the format and the output path through the setters, then call
 * GenerateNorma34Varios to write one file per active community bank account, or GenerateNorma34Uno
 * to write a single file for one given account. Each account's users come from SQL filters, and
 * each user's invoice total is negated into a positive amount that goes into fixed-width NOSEPA
 * records, fixed-width SEPA records, or an ISO 20022 pain.001 XML document. All writers share the
 * pdf_con_banco field: the generator creates it, each writer adds one table with a header, one row
 * per user and a total row, and the generator closes it. The generators return the comma-separated
 * names of the files written, or "false" when no user qualifies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using QUAVALIO.Pain001;
using log4net;


namespace QUAVALIO
{

	public class Norma34 : CapaNegocioBase
	{
        private static readonly ILog _logger = LogManager.GetLogger("Norma34");

		/// <summary>
		/// Charge date. NOSEPA writes it as ddMMyy, SEPA .dat as yyyyMMdd, and the XML writer uses
		/// its date part as the requested execution date.
		/// </summary>
		private DateTime A_fechaCargo;
		/// <summary>
		/// Issue date. It gives the date fields of the fixed-width headers, and in the XML writer
		/// it also gives the date of every identifier plus the time part of the message and payment
		/// ids.
		/// </summary>
		private DateTime A_fechaEmision;
		/// <summary>
		/// Loaded again by each generator from A_idFacturacion before any writer runs, so the
		/// writers can read its name.
		/// </summary>
		private Facturacion A_facturacion;
		/// <summary>
		/// Billing run id. It filters the invoices in the user queries (factura.id_facturacion) and
		/// loads each user's invoice, so it must be set before a generator is called.
		/// </summary>
		private int A_idFacturacion = 0;
		/// <summary>
		/// "NOSEPA" selects the older layout with four records per order. Any other value takes the
		/// SEPA path, where A_Formato then chooses between XML and .dat.
		/// </summary>
		private string A_tipo = "SEPA";
		/// <summary>
		/// Suffix appended to the community NIF in the SEPA outputs. Each generator overwrites it
		/// with the account's GetSufijo() before calling a writer, so the writers see the suffix of
		/// the account being processed.
		/// </summary>
		private string A_sufijo = "000";
		/// <summary>
		/// Output directory. Every file is written as pathUser + "\\" + name, so it stays empty
		/// until SetPathUser is called.
		/// </summary>
		private string pathUser = "";
		/// <summary>
		/// Leading part of the 12-character payee reference in NOSEPA records; the user's Norma 19
		/// code follows it.
		/// </summary>
		private string prefijo = "XYZ";

		/// <summary>
		/// Shared PDF document. It is null until CrearPdf runs, and GenerarCabeceraPdf, AddFilaPdf,
		/// AddLastRow and CerrarTabla all dereference it, so a writer can only run after the PDF
		/// exists.
		/// </summary>
		private Pdf pdf_con_banco = null;
		
		/// <summary>
		/// "xml" chooses the ISO 20022 writer. Any other value, with a type other than "NOSEPA",
		/// chooses the fixed-width SEPA .dat writer.
		/// </summary>
		private string A_Formato = "xml";

		/// <summary>
		/// File name that CrearPdf uses; the generators add the same literal text to the list they
		/// return.
		/// </summary>
		private string A_File_Name_Norma = "listado_norma_34.pdf";

		public Norma34()
		{

		}
		public void SetPrefijo(string prefijo)
		{
			this.prefijo = prefijo;
		}
		/// <summary>
		/// The output directory always comes from Utilidades.GetPathTmp(); the value passed in is
		/// not stored.
		/// </summary>
		public void SetPathUser(string pathUser)
		{
			this.pathUser = Utilidades.GetPathTmp();
		}
		public void SetSufijo(string sufijo)
		{
			this.A_sufijo = sufijo;
		}
		public void SetFechaEmision(DateTime fecha)
		{
			this.A_fechaEmision = fecha;
		}
		public void SetFechaCargo(DateTime fecha)
		{
			this.A_fechaCargo = fecha;
		}
		/// <summary>
		/// Stores only the id. The Facturacion object itself is loaded inside each generator.
		/// </summary>
		public void SetFacturacion(int idFacturacion)
		{
			this.A_idFacturacion = idFacturacion;
		}
		public void SetTipo(string tipo)
		{
			this.A_tipo = tipo;
		}
		public void SetFormato(string valor)
		{
			A_Formato = valor;
		}
		/// <summary>
		/// Writes one file for each active non-principal community account that has users to pay,
		/// then one for the principal account. All listings share one PDF, and each account after
		/// the first starts on a new page. With the XML format and two accounts whose entity codes
		/// are A and B, the result is "listado_norma_34.pdf,A.xml,B.xml"; with no users anywhere it
		/// is "false".
		/// </summary>
		public string GenerateNorma34Varios()
		{
			// Becomes true once any account has users, and decides at the end between returning
			// the file list and returning "false".
			bool imprime = false;
			string nombres_ficheros = "";
			// Empty before the first name and "," afterwards, so the returned list never starts
			// with a comma.
			string separador = "";
			A_facturacion = new Facturacion();
			A_facturacion.LoadFacturacion(A_idFacturacion);
			BancoComunidad[] listaBancos = GetListaBancosActivosNoPrincipal();
			foreach (BancoComunidad bancoComunidad in listaBancos)
			{
				// Only users whose active account is at this account's entity code are selected;
				// users of other banks are left for the principal account below.
				Usuario[] listaUsuarios = GetListaUsuariosFacturacionBanco(bancoComunidad.GetBanco().GetEntidad());
                _logger.Debug("Numero de usuarios de banco " + bancoComunidad.GetBanco().GetEntidad() + " -- " + listaUsuarios.Length.ToString());
				if (listaUsuarios.Length > 0)
				{
					imprime = true;
					// The first account with users creates the PDF and its name is listed once.
					// Later accounts only add a page, so each bank's table starts on its own page.
					if (pdf_con_banco == null)
					{
						CrearPdf(true);
						nombres_ficheros = nombres_ficheros + separador + "listado_norma_34.pdf";
					    separador = ",";
					}
					else
					{
						pdf_con_banco.NuevaPagina();
					}
					if (A_tipo.Equals("NOSEPA"))
					{
                        _logger.Debug("Llamo a fichero NOSEPA de la norma 34");
						// The suffix is set before the writer runs because the SEPA writers read
						// A_sufijo when they build their identifiers.
						SetSufijo(bancoComunidad.GetSufijo());
						// The output file is named after the bank entity code with a .dat or .xml
						// extension.
						CrearFicheroNorma34NOSEPA(bancoComunidad.GetBanco().GetEntidad() + ".dat", bancoComunidad, listaUsuarios);
						nombres_ficheros = nombres_ficheros + separador + bancoComunidad.GetBanco().GetEntidad() + ".dat";
					    separador = ",";
                    }
					else
					{
						SetSufijo(bancoComunidad.GetSufijo());
						if (A_Formato.Equals("xml"))
						{
							CrearFicheroNorma34SEPAISO20022XML(bancoComunidad.GetBanco().GetEntidad() + ".xml", bancoComunidad, listaUsuarios);
							nombres_ficheros = nombres_ficheros + separador + bancoComunidad.GetBanco().GetEntidad() + ".xml";
					        separador = ",";
						}
						else
						{
							CrearFicheroNorma34SEPA(bancoComunidad.GetBanco().GetEntidad() + ".dat", bancoComunidad, listaUsuarios);
							nombres_ficheros = nombres_ficheros + separador + bancoComunidad.GetBanco().GetEntidad() + ".dat";
					        separador = ",";
						}
						
					}
				}
			}
			// Null unless exactly one active principal account exists.
			BancoComunidad bancoPrincipal = GetBancoPrincipal();
			// A missing principal gives an empty list, so the block below, which dereferences
			// bancoPrincipal, is skipped.
			Usuario[] listaUsuariosPagadorPrincipal = bancoPrincipal == null ? new Usuario[0] : GetListaUsuariosFacturacionBancoPrincipalYOtros(bancoPrincipal.GetBanco().GetEntidad());
            _logger.Debug("Numero de usuarios de banco Principal " + (bancoPrincipal == null ? "" : bancoPrincipal.GetBanco().GetEntidad()) + " Y Otros -- " + listaUsuariosPagadorPrincipal.Length.ToString());
			if (listaUsuariosPagadorPrincipal.Length > 0)
			{
				imprime = true;
				if (pdf_con_banco == null)
				{
					_logger.Debug("Genero el pdf para listado de usuarios");
					CrearPdf(true);
					nombres_ficheros = nombres_ficheros + separador + "listado_norma_34.pdf";
				    separador = ",";
				}
				else
				{
					pdf_con_banco.NuevaPagina();
				}
				if (A_tipo.Equals("NOSEPA"))
				{
					SetSufijo(bancoPrincipal.GetSufijo());
					CrearFicheroNorma34NOSEPA(bancoPrincipal.GetBanco().GetEntidad() + ".dat", bancoPrincipal, listaUsuariosPagadorPrincipal);

					nombres_ficheros = nombres_ficheros + separador + bancoPrincipal.GetBanco().GetEntidad() + ".dat";
				    separador = ",";
                }
				else
				{
					SetSufijo(bancoPrincipal.GetSufijo());
					if (A_Formato.Equals("xml"))
					{
						CrearFicheroNorma34SEPAISO20022XML(bancoPrincipal.GetBanco().GetEntidad() + ".xml", bancoPrincipal, listaUsuariosPagadorPrincipal);
						nombres_ficheros = nombres_ficheros + separador + bancoPrincipal.GetBanco().GetEntidad() + ".xml";
					    separador = ",";
					}
					else
					{
						CrearFicheroNorma34SEPA(bancoPrincipal.GetBanco().GetEntidad() + ".dat", bancoPrincipal, listaUsuariosPagadorPrincipal);
						nombres_ficheros = nombres_ficheros + separador + bancoPrincipal.GetBanco().GetEntidad() + ".dat";
					    separador = ",";
					}
				}
			}

			// Closed once, after all accounts have been written. It is still null when no account
			// had users.
			if (pdf_con_banco != null)
				pdf_con_banco.CerrarPdf();

			if (imprime)
				return nombres_ficheros;
			else
				return "false";

		} //fin de generar norma34

		/// <summary>
		/// Loads the given community account and pays every user with a negative invoice in the
		/// billing run through it, whatever bank the user has. The output goes into one file named
		/// recn34.dat or recn34.xml, with its own PDF. The method returns
		/// "listado_norma_34.pdf,recn34.xml" or similar, or "false" when no user qualifies.
		/// </summary>
		public string GenerateNorma34Uno(int idBancoComunidad)
		{
			bool imprime = false;
			string nombres_ficheros = "";
			string separador = "";
			A_facturacion = new Facturacion();
			A_facturacion.LoadFacturacion(A_idFacturacion);
            _logger.Debug("Entro en GenerateNorma34Uno con idBancoComunidad " + idBancoComunidad);
			BancoComunidad bancoComunidad = new BancoComunidad();
			bancoComunidad.LoadBancoComunidad(idBancoComunidad);
            _logger.Debug("Recuperado BancoComunidad " + bancoComunidad.GetBanco().GetEntidad());
			// An empty string turns off the bank filter, so users of every bank are included.
			Usuario[] listaUsuarios = GetListaUsuariosFacturacionBanco("");
            _logger.Debug("Numero de usuarios de banco " + bancoComunidad.GetBanco().GetEntidad() + " -- " + listaUsuarios.Length.ToString());
			if (listaUsuarios.Length > 0)
			{
				imprime = true;
				CrearPdf(true);
				nombres_ficheros = nombres_ficheros + separador + "listado_norma_34.pdf";
			    separador = ",";
				if (A_tipo.Equals("NOSEPA"))
				{
                    _logger.Debug("Llamo a fichero NOSEPA de la norma 34");
					SetSufijo(bancoComunidad.GetSufijo());
					CrearFicheroNorma34NOSEPA("recn34.dat", bancoComunidad, listaUsuarios);
					nombres_ficheros = nombres_ficheros + separador + "recn34.dat";
				    separador = ",";
                }
				else
				{
					if (A_Formato.Equals("xml"))
					{
						SetSufijo(bancoComunidad.GetSufijo());
						CrearFicheroNorma34SEPAISO20022XML("recn34.xml", bancoComunidad, listaUsuarios);
						nombres_ficheros = nombres_ficheros + separador + "recn34.xml";
					    separador = ",";
					}
					else
					{
						SetSufijo(bancoComunidad.GetSufijo());
						CrearFicheroNorma34SEPA("recn34.dat", bancoComunidad, listaUsuarios);
						nombres_ficheros = nombres_ficheros + separador + "recn34.dat";
					    separador = ",";
					}
					
				}
				// Closed inside the branch because the PDF is only created when there are users.
				pdf_con_banco.CerrarPdf();
			}
			if (imprime)
				return nombres_ficheros;
			else
				return "false";

		} //fin de generar norma34
		
				
		/// <summary>
		/// Writes the NOSEPA file in this layout: four 0356 header records (001 to 004), four 0656
		/// records per user (010, 011, 012, 014) and one 0856 trailer. Each user also gets a row in
		/// the shared PDF table.
		/// </summary>
		private void CrearFicheroNorma34NOSEPA(string nombre, BancoComunidad bancoComunidad, Usuario[] listaUsuarios)
		{
            _logger.Debug("Entro en metodo Norma 34 NOSEPA");
			// es-ES formatting makes "#0.00" use a comma as the decimal separator, and the
			// Split(',') calls below rely on it to separate euros from cents.
			IFormatProvider provider = new System.Globalization.CultureInfo("es-ES", true);
			// Overwrites any existing file and writes ISO-8859-1 text.
			StreamWriter ficheroNorma34 = new StreamWriter(pathUser + "\\" + nombre, false, Encoding.GetEncoding("iso-8859-1"));
			// Adds this bank's table header to the shared PDF, so CrearPdf must already have run.
			int id_tabla = GenerarCabeceraPdf(true, bancoComunidad.GetBanco().GetNombre());
			//cadenas iniciales

			Comunidad comunidad = bancoComunidad.GetComunidad();
			string cadena1;
			string cadena2;
			string cadena3;
			string cadena4;
			string nifComunidad = comunidad.GetNif();
			// Left-pads the NIF with spaces to 10 characters. A NIF longer than 10 makes the count
			// negative, and the string constructor then throws.
			nifComunidad = new string(' ', 10 - nifComunidad.Length) + nifComunidad;
			string nombreFactura = A_facturacion.GetNombre();
			DateTime fechaEmision = A_fechaEmision;
            _logger.Debug("Preparando datos para las cadenas iniciales");
			// Day and month are zero-padded to two digits (5 gives "05"), and the year keeps only
			// its last two digits.
			string diaEmisionStr = fechaEmision.Day.ToString().Length == 1 ? "0" + fechaEmision.Day : fechaEmision.Day.ToString();
			string mesEmisionStr = fechaEmision.Month.ToString().Length == 1 ? "0" + fechaEmision.Month : fechaEmision.Month.ToString();
			string anyoEmisionStr = fechaEmision.Year.ToString().Substring(2, 2);
			string diaCargoStr = A_fechaCargo.Day.ToString().Length == 1 ? "0" + A_fechaCargo.Day : A_fechaCargo.Day.ToString();
			string mesCargoStr = A_fechaCargo.Month.ToString().Length == 1 ? "0" + A_fechaCargo.Month : A_fechaCargo.Month.ToString();
			string anyoCargoStr = A_fechaCargo.Year.ToString().Substring(2, 2);
			string nombreComunidad = comunidad.GetNombre();
			// The name is cut or space-padded to exactly 36 characters so that the record keeps
			// its fixed width. The address and town below get the same treatment.
			if (nombreComunidad.Length > 36)
			{
				nombreComunidad = nombreComunidad.Substring(0, 36);
			}
			else
			{
				nombreComunidad = nombreComunidad + new string(' ', 36 - nombreComunidad.Length);
			}

            _logger.Debug("Construyo las cadenas iniciales");
			// Record 001 holds the issue date and charge date as ddMMyy, followed by the community
			// account's entity, branch, account number, a "1", three blanks and the check digits.
			cadena1 = "0356" + nifComunidad + "000" + new string(' ', 9) + "001" + diaEmisionStr + mesEmisionStr + anyoEmisionStr + diaCargoStr + mesCargoStr + anyoCargoStr +
			bancoComunidad.GetBanco().GetEntidad() + bancoComunidad.GetSucursal() + bancoComunidad.GetCuentaCorriente() + "1" + new string(' ', 3) + bancoComunidad.GetDigitoControl();
			// Records 002, 003 and 004 carry the 36-character name, address and town, each
			// followed by 5 blanks.
			cadena2 = "0356" + nifComunidad + "000" + new string(' ', 9) + "002" + nombreComunidad + new string(' ', 5);
			string domicilioComunidad = comunidad.GetDomicilio();
			if (domicilioComunidad.Length > 36)
			{
				domicilioComunidad = domicilioComunidad.Substring(0, 36);
			}
			else
			{
				domicilioComunidad = domicilioComunidad + new string(' ', 36 - domicilioComunidad.Length);
			}
			cadena3 = "0356" + nifComunidad + "000" + new string(' ', 9) + "003" + domicilioComunidad + new string(' ', 5);
			string municipioComunidad = comunidad.GetMunicipio().GetNombre();
			if (municipioComunidad.Length > 36)
			{
				municipioComunidad = municipioComunidad.Substring(0, 36);
			}
			else
			{
				municipioComunidad = municipioComunidad + new string(' ', 36 - municipioComunidad.Length);
			}
			cadena4 = "0356" + nifComunidad + "000" + new string(' ', 9) + "004" + municipioComunidad + new string(' ', 5);

			//fin cadenas iniciales
            _logger.Debug("Escribo las cadenas iniciales");
			ficheroNorma34.WriteLine(cadena1);
			ficheroNorma34.WriteLine(cadena2);
			ficheroNorma34.WriteLine(cadena3);
			ficheroNorma34.WriteLine(cadena4);

			// Running total and order count for the trailer record.
			double importe_TOTAL_A_ABONAR = 0;
			int numOrdenes = 0;
			//Recorremos la lista de usuarios
            _logger.Debug("Comienzo el Bucle de recorrer los usuarios");
			foreach (Usuario usuario in listaUsuarios)
			{
				//Recuperamos el total de su factura y sacamos los dos decimales para casacar el importe
                _logger.Debug("Recupero la Factura del usuario");
				Factura factura = new Factura();
				factura.LoadFactura(usuario.GetId().Value, A_idFacturacion);
				// The users were selected with a negative invoice total, so negating gives a
				// positive refund: a total of -123.4 becomes 123.4.
				double importe = -1 * factura.GetTotalFactura().Value;
				// 123.4 formats as "123,40" here and splits into "123" and "40". The display form
				// "#,0.00" below gives "1.234,50" for 1234.5.
				string importeStr = importe.ToString("#0.00", provider);
				string[] importes = importeStr.Split(',');
				importeStr = importe.ToString("#,0.00", provider);
                _logger.Debug("Preparadas las cadenas de importes");
				//Sumado al total de emision de pago
				importe_TOTAL_A_ABONAR += importe;
                _logger.Debug("Recupero el banco del usuario");

                BancoUsuario bancoUsuario = GetBancoUsuario(usuario.GetId().Value);
                // The reference is prefijo followed by the user's Norma 19 code, cut or
                // space-padded to 12 characters: "XYZ" plus "4567" gives "XYZ4567" and five
                // spaces.
                string cadenaBancoUsuario = prefijo;
                if (bancoUsuario != null)
                {
                    cadenaBancoUsuario += bancoUsuario.GetCodigoNorma19();
                }
                if (cadenaBancoUsuario.Length > 12)
                {
                    cadenaBancoUsuario = cadenaBancoUsuario.Substring(0, 12);
                }
                else
                {
                    cadenaBancoUsuario = cadenaBancoUsuario + new string(' ', 12 - cadenaBancoUsuario.Length);
                }
				//Creamos la cadena principal de la transferencia
                _logger.Debug("Preparo Cadena Individual usuario");
				// Record 010 holds the amount as 10 integer digits and 2 cents digits, so "123"
				// and "40" become "0000000123" and "40". PadLeft never truncates, so a longer
				// value widens the record.
				string cadena10 = "0656" + nifComunidad + cadenaBancoUsuario + "010" + importes[0].PadLeft(10, '0') + importes[1].PadLeft(2, '0') + bancoUsuario.GetBanco().GetEntidad() + bancoUsuario.GetSucursal() + bancoUsuario.GetCuentaCorriente() + "11" + new string(' ', 2) + bancoUsuario.GetDigitoControl();
				string nombreUsuario = usuario.GetApellido1() + " " + usuario.GetApellido2() + " " + usuario.GetNombre();
				if (nombreUsuario.Length > 36)
				{
					nombreUsuario = nombreUsuario.Substring(0, 36);
				}
				else
				{
					nombreUsuario = nombreUsuario + new string(' ', 36 - nombreUsuario.Length);
				}
				// Record 011 carries the user's name, and record 012 carries a "." followed by
				// blanks.
				string cadena11 = "0656" + nifComunidad + cadenaBancoUsuario + "011" + nombreUsuario + new string(' ', 7);
				string cadena12 = "0656" + nifComunidad + cadenaBancoUsuario + "012." + new string(' ', 35) + new string(' ', 7);
				// Record 014 carries the postal code followed by the town, cut or padded to 36
				// characters.
				string cadena14 = usuario.GetCodigoPostal() + usuario.GetMunicipio().GetNombre();
				if (cadena14.Length > 36)
				{
					cadena14 = cadena14.Substring(0, 36);
				}
				else
				{
					cadena14 = cadena14 + new string(' ', 36 - cadena14.Length);
				}
				string cadena29 = "0656" + nifComunidad + cadenaBancoUsuario + "014" + cadena14 + new string(' ', 7);

				numOrdenes++;

				ficheroNorma34.WriteLine(cadena10);
				ficheroNorma34.WriteLine(cadena11);
				ficheroNorma34.WriteLine(cadena12);
				ficheroNorma34.WriteLine(cadena29);

				//Añadimos la fila asociada
				string cadenaBanco = bancoUsuario.GetIban() + " " + bancoUsuario.GetBanco().GetEntidad() + " " + bancoUsuario.GetSucursal() + " " + bancoUsuario.GetDigitoControl() + " " + bancoUsuario.GetCuentaCorriente();
				// The PDF row shows the padded name and the display-format amount.
				AddFilaPdf(true, id_tabla, nombreUsuario, usuario.GetNif(), factura.GetNumero().ToString(), cadenaBanco, importeStr);
			}


			//Fin de recorrer usuarios
			//Ultimos registros
			string ImporteTotalaAbonarStr = importe_TOTAL_A_ABONAR.ToString("#0.00", provider);
			string[] ImportesTotales = ImporteTotalaAbonarStr.Split(',');
			string ImporteTotalStr = importe_TOTAL_A_ABONAR.ToString("#,0.00", provider);
			// The count is 4 headers, plus 4 records per order, plus the trailer: 3 orders give 4
			// + 3 + 9 + 1 = 17.
			long numRegistros = 4 + numOrdenes + (numOrdenes * 3) + 1;
			// The trailer holds the total as 10 + 2 digits, the order count as 8 digits and the
			// record count as 10 digits.
			string fin_ficher = "0856" + nifComunidad + new string(' ', 15) + ImportesTotales[0].PadLeft(10, '0') + ImportesTotales[1].PadLeft(2, '0') + numOrdenes.ToString().PadLeft(8, '0') + numRegistros.ToString().PadLeft(10, '0') + new string(' ', 13);

            _logger.Debug("Escribo las ultimas lineas del fichero");
			ficheroNorma34.WriteLine(fin_ficher);

			//Cerramos los ficheros
            _logger.Debug("Cierro los ficheros");
			// The file is closed before the PDF total row is added and the table is closed.
			ficheroNorma34.Close();
			AddLastRow(true, id_tabla, ImporteTotalStr);
			pdf_con_banco.CerrarTabla(id_tabla, 2);
		}

		/// <summary>
		/// Builds a pain.001 credit-transfer document: a group header, one payment block debiting
		/// the community account, and one transaction per user. It serializes the document to XML
		/// and adds the same rows to the PDF.
		/// </summary>
		private void CrearFicheroNorma34SEPAISO20022XML(string nombre, BancoComunidad bancoComunidad, Usuario[] listaUsuarios)
		{
            _logger.Debug("Entro en metodo Norma 34 SEPA ISO XML 20022");
			IFormatProvider provider = new System.Globalization.CultureInfo("es-ES", true);
			string nombreFichero = nombre;
			string path = pathUser + "\\" + nombreFichero;

			// Root object of the Pain001 types; it is filled in step by step and serialized at the
			// end.
			Document SepaMessage = new Document();

			//creamos el fichero
			//pdf
			int id_tabla = GenerarCabeceraPdf(true, bancoComunidad.GetBanco().GetNombre());
			//fin pdf

			Comunidad comunidad = bancoComunidad.GetComunidad();
            //Creacion de DIR con CEE y CIF 
            string CEE = "ES"; 

			string DIR = CEE;
			DIR = DIR + Utilidades.CalcularDC97(comunidad.GetNif(), CEE) + A_sufijo + comunidad.GetNif();
            _logger.Debug("Despues DC97");

			// NIF plus suffix. It identifies the community both as initiating party and as debtor.
			string CIF = comunidad.GetNif() + A_sufijo;


			//cadenas iniciales
			string nombreFactura = A_facturacion.GetNombre();
			if (nombreFactura.Length > 140)
			{
				nombreFactura = nombreFactura.Substring(0, 140);
			}
			else
			{
				nombreFactura = nombreFactura + new string(' ', 140 - nombreFactura.Length);
			}
			nombreFactura = Utilidades.replaceCharacterNoValidISO20022XML(nombreFactura);
			DateTime fechaEmision = A_fechaEmision;
            _logger.Debug("Preparando datos para las cadenas iniciales");
			string diaEmisionStr = fechaEmision.Day.ToString().Length == 1 ? "0" + fechaEmision.Day : fechaEmision.Day.ToString();
			string mesEmisionStr = fechaEmision.Month.ToString().Length == 1 ? "0" + fechaEmision.Month : fechaEmision.Month.ToString();
			string anyoEmisionStr = fechaEmision.Year.ToString();
			string horaEmisionStr = fechaEmision.Hour.ToString().Length == 1 ? "0" + fechaEmision.Hour : fechaEmision.Hour.ToString();
			string minEmisionStr = fechaEmision.Minute.ToString().Length == 1 ? "0" + fechaEmision.Minute : fechaEmision.Minute.ToString();
			string segEmisionStr = fechaEmision.Second.ToString().Length == 1 ? "0" + fechaEmision.Second : fechaEmision.Second.ToString();
			// Milliseconds are zero-padded to 5 digits: 7 gives "00007" and 250 gives "00250".
			int num_zero = 5 - fechaEmision.Millisecond.ToString().Length;
			string milEmisionStr = new string('0', num_zero) + fechaEmision.Millisecond.ToString();
			string diaCargoStr = A_fechaCargo.Day.ToString().Length == 1 ? "0" + A_fechaCargo.Day : A_fechaCargo.Day.ToString();
			string mesCargoStr = A_fechaCargo.Month.ToString().Length == 1 ? "0" + A_fechaCargo.Month : A_fechaCargo.Month.ToString();
			string anyoCargoStr = A_fechaCargo.Year.ToString();
			string nombreComunidad = comunidad.GetNombre();
			if (nombreComunidad.Length > 70)
			{
				nombreComunidad = nombreComunidad.Substring(0, 70);
			}
			else
			{
				nombreComunidad = nombreComunidad + new string(' ', 70 - nombreComunidad.Length);
			}

            _logger.Debug("Guid idFichero");
			// The "N" format has no hyphens, so this takes the first 13 hex characters of a new
			// GUID.
			string idFichero = System.Guid.NewGuid().ToString("N").Substring(0, 13); //Obligario tener hasta 35 caracteres
			// The MsgId is 8 date digits, 6 time digits, 5 millisecond digits and 13 GUID
			// characters, 32 characters in total, which fits the 35-character limit.
			string MsgId = anyoEmisionStr + mesEmisionStr + diaEmisionStr + horaEmisionStr + minEmisionStr + segEmisionStr + milEmisionStr + idFichero;

            _logger.Debug("inicio header");
            //Group header
            GroupHeader32 GrpHdr = new GroupHeader32();

            GrpHdr.MsgId = MsgId;
            // The creation time is the moment of generation, not the issue date.
            GrpHdr.CreDtTm = DateTime.Now;
            // Counts the users passed in, which matches the one transaction the loop adds per
            // user.
            GrpHdr.NbOfTxs = listaUsuarios.Length.ToString();
            //InitgPty
            _logger.Debug("Inicio parte iniciadora");
            GrpHdr.InitgPty = new PartyIdentification32();
            // Uses the 70-character name, trailing spaces included.
            GrpHdr.InitgPty.Nm = nombreComunidad;
            _logger.Debug("Identificador Presentador");
            //Identificacion del presentador CIF
            Party6Choice PartyChoice = new Party6Choice();
            OrganisationIdentification4 OrganisationIdentification = new OrganisationIdentification4();
            GenericOrganisationIdentification1 GenericOrganisationIdentification = new GenericOrganisationIdentification1();

            GenericOrganisationIdentification.Id = CIF;

            OrganisationIdentification.Othr = new GenericOrganisationIdentification1[1];
            OrganisationIdentification.Othr[0] = GenericOrganisationIdentification;


            PartyChoice.Item = OrganisationIdentification;
            // The same PartyChoice instance is reused as the debtor id below, so both elements
            // serialize the same organisation id.
            GrpHdr.InitgPty.Id = PartyChoice;

            _logger.Debug("Informacion del pago");
            //Payment Information
            PaymentInstructionInformation3 PmtInf = new PaymentInstructionInformation3();

            _logger.Debug("Guid de identificacion de la transferencia");
            //GUID DE IDENTIFICACIDO DE LA TRANSFERENCIA
            string idTrans = System.Guid.NewGuid().ToString("N").Substring(0, 13); //Obligario tener hasta 35 caracteres
            // Same layout as MsgId but with its own GUID, so the two ids differ.
            string idFicheroTrans = anyoEmisionStr + mesEmisionStr + diaEmisionStr + horaEmisionStr + minEmisionStr + segEmisionStr + milEmisionStr + idTrans;

            PmtInf.PmtInfId = idFicheroTrans;
            // Transfer method with batch booking requested.
            PmtInf.PmtMtd = PaymentMethod3Code.TRF;
            PmtInf.BtchBookg = true;
            PmtInf.NbOfTxs = listaUsuarios.Length.ToString();
            PmtInf.PmtTpInf = new PaymentTypeInformation19();
            PmtInf.PmtTpInf.SvcLvl = new ServiceLevel8Choice();
            PmtInf.PmtTpInf.SvcLvl.Item = "SEPA";
            // Rebuilt from the zero-padded strings; the result is the date part of A_fechaCargo.
            PmtInf.ReqdExctnDt = new DateTime(Convert.ToInt32(anyoCargoStr), Convert.ToInt32(mesCargoStr), Convert.ToInt32(diaCargoStr));
            //Comunidad
            PmtInf.Dbtr = new PartyIdentification32();
            PmtInf.Dbtr.Nm = nombreComunidad;
            PmtInf.Dbtr.PstlAdr = new PostalAddress6();
            // Postal code and country, followed by three address lines: street, town and province.
            PmtInf.Dbtr.PstlAdr.PstCd = comunidad.GetCodigoPostal().GetCodigo();
            PmtInf.Dbtr.PstlAdr.Ctry = CEE;
            string[] domicilio = new String[3];
            domicilio[0] = comunidad.GetDomicilio();
            domicilio[1] = comunidad.GetMunicipio().GetNombre();
            domicilio[2] = comunidad.GetMunicipio().GetProvincia().GetNombre();
            PmtInf.Dbtr.PstlAdr.AdrLine = domicilio;
            PmtInf.Dbtr.Id = PartyChoice;

            CashAccount16 DbtrAcct = new CashAccount16();
            DbtrAcct.Id = new AccountIdentification4Choice();
            // Joins GetIban() with the entity, branch, check digits and account number, with no
            // separators.
            DbtrAcct.Id.Item = bancoComunidad.GetIban() + bancoComunidad.GetBanco().GetEntidad() + bancoComunidad.GetSucursal() + bancoComunidad.GetDigitoControl() + bancoComunidad.GetCuentaCorriente();
            PmtInf.DbtrAcct = DbtrAcct;


            BranchAndFinancialInstitutionIdentification4 DbtrAgt = new BranchAndFinancialInstitutionIdentification4();

            DbtrAgt.FinInstnId = new FinancialInstitutionIdentification7();
            // No BIC is supplied; the literal "NOTPROVIDED" is sent instead.
            DbtrAgt.FinInstnId.BIC = "NOTPROVIDED";

            PmtInf.DbtrAgt = DbtrAgt;

            // Charges follow the service level (SLEV).
            PmtInf.ChrgBr = ChargeBearerType1Code.SLEV;

            List<CreditTransferTransactionInformation10> lista_CreditTransferTransactionInformation = new List<CreditTransferTransactionInformation10>();
            //Fin Payment Information

            //Recorremos la lista de usuarios
            _logger.Debug("Comienzo el Bucle de recorrer los usuarios");
            int numeroOrdenes = 0;
            double totalAbonar = 0;
            foreach (Usuario usuario in listaUsuarios)
            {
                //Recuperamos el total de su factura y sacamos los dos decimales para casacar el importe
                _logger.Debug("Recupero la Factura del usuario");
                Factura factura = new Factura();
                factura.LoadFactura(usuario.GetId().Value, A_idFacturacion);
                double importe = -1 * factura.GetTotalFactura().Value;
                DateTime FechaActual = DateTime.Now;

                horaEmisionStr = FechaActual.Hour.ToString().Length == 1 ? "0" + FechaActual.Hour : FechaActual.Hour.ToString();
                minEmisionStr = FechaActual.Minute.ToString().Length == 1 ? "0" + FechaActual.Minute : FechaActual.Minute.ToString();
                segEmisionStr = FechaActual.Second.ToString().Length == 1 ? "0" + FechaActual.Second : FechaActual.Second.ToString();
                num_zero = 5 - FechaActual.Millisecond.ToString().Length;
                milEmisionStr = new string('0', num_zero) + FechaActual.Millisecond.ToString();
                // The date comes from the issue date and the time from now, 19 characters in all.
                string EndToEndId = anyoEmisionStr + mesEmisionStr + diaEmisionStr + horaEmisionStr + minEmisionStr + segEmisionStr + milEmisionStr;

                // The GUID fills the remaining 35 - 19 = 16 characters, so the id is exactly 35
                // long.
                string EndToEndId2 = System.Guid.NewGuid().ToString("N").Substring(0, 35 - EndToEndId.Length) + EndToEndId; //Obligario tener hasta 35 caracteres

                CreditTransferTransactionInformation10 CdtTrfTxInf = new CreditTransferTransactionInformation10();
                CdtTrfTxInf.PmtId = new PaymentIdentification1();
                // InstrId and EndToEndId carry the same value.
                CdtTrfTxInf.PmtId.InstrId = EndToEndId2;
                CdtTrfTxInf.PmtId.EndToEndId = EndToEndId2;
                ActiveOrHistoricCurrencyAndAmount Amt = new ActiveOrHistoricCurrencyAndAmount();
                Amt.Ccy = "EUR";
                // The double amount is converted to decimal for serialization.
                Amt.Value = (decimal)importe;
                CdtTrfTxInf.Amt = new AmountType3Choice();
                CdtTrfTxInf.Amt.Item = Amt;
                BranchAndFinancialInstitutionIdentification4 CdtrAgt = new BranchAndFinancialInstitutionIdentification4();
                CdtrAgt.FinInstnId = new FinancialInstitutionIdentification7();
                CdtrAgt.FinInstnId.BIC = "NOTPROVIDED";

                CdtTrfTxInf.CdtrAgt = CdtrAgt;
                CdtTrfTxInf.Cdtr = new PartyIdentification32();
                // Surnames and name are joined without spaces here, unlike in the PDF row.
                CdtTrfTxInf.Cdtr.Nm = usuario.GetApellido1() + usuario.GetApellido2() + usuario.GetNombre();
                BancoUsuario bancoUsuario = GetBancoUsuario(usuario.GetId().Value);
                CdtTrfTxInf.CdtrAcct = new CashAccount16();
                CdtTrfTxInf.CdtrAcct.Id = new AccountIdentification4Choice();
                // Built the same way as the debtor account, from the user's active account.
                CdtTrfTxInf.CdtrAcct.Id.Item = bancoUsuario.GetIban() + bancoUsuario.GetBanco().GetEntidad() + bancoUsuario.GetSucursal() + bancoUsuario.GetDigitoControl() + bancoUsuario.GetCuentaCorriente();

                CdtTrfTxInf.RmtInf = new RemittanceInformation5();
                CdtTrfTxInf.RmtInf.Ustrd = new string[1];
                // The remittance text carries the invoice number.
                CdtTrfTxInf.RmtInf.Ustrd[0] = "Abono Factura numero " + factura.GetNumero();

                ////Agrego
                numeroOrdenes++;
                totalAbonar += importe;

                lista_CreditTransferTransactionInformation.Add(CdtTrfTxInf);

                string cadenaUsuario = usuario.GetApellido1() + " " + usuario.GetApellido2() + " " + usuario.GetNombre();
                string importeStr = importe.ToString("#0.00", provider);
                string cadenaBanco = bancoUsuario.GetIban() + " " + bancoUsuario.GetBanco().GetEntidad() + " " + bancoUsuario.GetSucursal() + " " + bancoUsuario.GetDigitoControl() + " " + bancoUsuario.GetCuentaCorriente();
                AddFilaPdf(true, id_tabla, cadenaUsuario, usuario.GetNif(), factura.GetNumero().ToString(), cadenaBanco, importeStr);
            }

            // The transaction array is only set when at least one transaction exists.
            if (lista_CreditTransferTransactionInformation.Count > 0)
            {
                PmtInf.CdtTrfTxInf = lista_CreditTransferTransactionInformation.ToArray();
            }
            // Header and payment block get the same control sum, taken from the running total.
            PmtInf.CtrlSum = (decimal)totalAbonar;

            GrpHdr.CtrlSum = (decimal)totalAbonar;

            SepaMessage.CstmrCdtTrfInitn = new CustomerCreditTransferInitiationV03();

            SepaMessage.CstmrCdtTrfInitn.GrpHdr = GrpHdr;
            PaymentInstructionInformation3[] CurrentPmtInf = { PmtInf };

            SepaMessage.CstmrCdtTrfInitn.PmtInf = CurrentPmtInf;
            //Fin de recorrer usuarios

            //Serializamos
            _logger.Debug("Serializando fichero");
            // FileMode.Create overwrites any earlier file at the same path.
            XmlSerializer NewSerializer = new XmlSerializer(typeof(Document));

            //Fichero de salida
            FileStream fs = new FileStream(path, FileMode.Create);
            //Serializamos
            NewSerializer.Serialize(fs, SepaMessage);

            //Cerramos los ficheros
            fs.Close();

            //Ultimos registros
            string ImporteTotalaAbonarStr = totalAbonar.ToString("#,0.00", provider);

            AddLastRow(true, id_tabla, ImporteTotalaAbonarStr);

            pdf_con_banco.CerrarTabla(id_tabla, 2);
        }

        /// <summary>
        /// Writes the SEPA fixed-width file: record 01 for the ordering party, record 02 for the
        /// SCT header, one 03 record per user, then the 04 and 99 totals. Each user also gets a row
        /// in the PDF.
        /// </summary>
        private void CrearFicheroNorma34SEPA(string nombre, BancoComunidad bancoComunidad, Usuario[] listaUsuarios)
		{
            _logger.Debug("Entro en metodo Norma 34 SEPA");
			IFormatProvider provider = new System.Globalization.CultureInfo("es-ES", true);
			StreamWriter ficheroNorma34 = new StreamWriter(pathUser + "\\" + nombre, false, Encoding.GetEncoding("iso-8859-1"));
			//pdf
			int id_tabla = GenerarCabeceraPdf(true, bancoComunidad.GetBanco().GetNombre());
			//fin pdf
			//cadenas iniciales

			Comunidad comunidad = bancoComunidad.GetComunidad();
			string cadena1;
			string cadena2;
			string nifComunidad = comunidad.GetNif();
			// Left-pads the NIF with spaces to 9 characters.
			nifComunidad = new string(' ', 9 - nifComunidad.Length) + nifComunidad;
			string nombreFactura = A_facturacion.GetNombre();
			if (nombreFactura.Length > 140)
			{
				nombreFactura = nombreFactura.Substring(0, 140);
			}
			else
			{
				nombreFactura = nombreFactura + new string(' ', 140 - nombreFactura.Length);
			}
			DateTime fechaEmision = A_fechaEmision;
            _logger.Debug("Preparando datos para las cadenas iniciales");
			string diaEmisionStr = fechaEmision.Day.ToString().Length == 1 ? "0" + fechaEmision.Day : fechaEmision.Day.ToString();
			string mesEmisionStr = fechaEmision.Month.ToString().Length == 1 ? "0" + fechaEmision.Month : fechaEmision.Month.ToString();
			string anyoEmisionStr = fechaEmision.Year.ToString();
			string diaCargoStr = A_fechaCargo.Day.ToString().Length == 1 ? "0" + A_fechaCargo.Day : A_fechaCargo.Day.ToString();
			string mesCargoStr = A_fechaCargo.Month.ToString().Length == 1 ? "0" + A_fechaCargo.Month : A_fechaCargo.Month.ToString();
			string anyoCargoStr = A_fechaCargo.Year.ToString();
			string nombreComunidad = comunidad.GetNombre();
			if (nombreComunidad.Length > 70)
			{
				nombreComunidad = nombreComunidad.Substring(0, 70);
			}
			else
			{
				nombreComunidad = nombreComunidad + new string(' ', 70 - nombreComunidad.Length);
			}
			string codigoIdentificacionAdeudo = "1";

            _logger.Debug("Construyo las cadenas iniciales");
			// Record 01 holds NIF plus suffix, the issue and charge dates as yyyyMMdd, "A", the
			// full community account, the 70-character name, blank address fields and "ES".
			cadena1 = "01ORD34145001" + nifComunidad + A_sufijo + anyoEmisionStr + mesEmisionStr + diaEmisionStr + anyoCargoStr + mesCargoStr + diaCargoStr + "A" + bancoComunidad.GetIban() + //34
			bancoComunidad.GetBanco().GetEntidad() + bancoComunidad.GetSucursal() + bancoComunidad.GetDigitoControl() + bancoComunidad.GetCuentaCorriente() + new string(' ', 10) + codigoIdentificacionAdeudo + nombreComunidad + new string(' ', 50) + new string(' ', 50) + new string(' ', 40) + "ES" + new string(' ', 311);
			// Record 02 holds NIF plus suffix followed by 578 blanks.
			cadena2 = "02SCT34145" + nifComunidad + A_sufijo + new string(' ', 578);


			//fin cadenas iniciales
            _logger.Debug("Escribo las cadenas iniciales");
			ficheroNorma34.WriteLine(cadena1);
			ficheroNorma34.WriteLine(cadena2);

			double importe_TOTAL_A_ABONAR = 0;
			int numOrdenes = 0;
			//Recorremos la lista de usuarios
            _logger.Debug("Comienzo el Bucle de recorrer los usuarios");
			foreach (Usuario usuario in listaUsuarios)
			{
				//Recuperamos el total de su factura y sacamos los dos decimales para casacar el importe
                _logger.Debug("Recupero la Factura del usuario");
				Factura factura = new Factura();
				factura.LoadFactura(usuario.GetId().Value, A_idFacturacion);
				// Negated for the same reason as in the NOSEPA writer: selected totals are below
				// zero.
				double importe = -1 * factura.GetTotalFactura().Value;
				string importeStr = importe.ToString("#0.00", provider);
				string[] importes = importeStr.Split(',');
				importeStr = importe.ToString("#,0.00", provider);
                _logger.Debug("Preparadas las cadenas de importes");
				//Sumado al total de emision de pago
				importe_TOTAL_A_ABONAR += importe;
                _logger.Debug("Recupero el banco del usuario");

                BancoUsuario bancoUsuario = GetBancoUsuario(usuario.GetId().Value);
                string cadenaBancoUsuario = prefijo;
                if (bancoUsuario != null)
                {
                    cadenaBancoUsuario += bancoUsuario.GetCodigoNorma19();
                }
                if (cadenaBancoUsuario.Length > 12)
                {
                    cadenaBancoUsuario = cadenaBancoUsuario.Substring(0, 12);
                }
                else
                {
                    cadenaBancoUsuario = cadenaBancoUsuario + new string(' ', 12 - cadenaBancoUsuario.Length);
                }

				string nombreUsuario = usuario.GetApellido1() + " " + usuario.GetApellido2() + " " + usuario.GetNombre();
				// Here the name is cut or padded to 70 characters instead of 36.
				if (nombreUsuario.Length > 70)
				{
					nombreUsuario = nombreUsuario.Substring(0, 70);
				}
				else
				{
					nombreUsuario = nombreUsuario + new string(' ', 70 - nombreUsuario.Length);
				}

				// Record 03 holds the user account, the amount as 9 + 2 digits ("123" and "40"
				// become "000000123" and "40"), the 70-character name and the 140-character
				// billing name.
				string cadena3 = "03SCT34145002" + new string(' ', 35) + "A" + bancoUsuario.GetIban() + //109
				bancoUsuario.GetBanco().GetEntidad() + bancoUsuario.GetSucursal() + bancoUsuario.GetDigitoControl() + bancoUsuario.GetCuentaCorriente() + new string(' ', 10) + importes[0].PadLeft(9, '0') + importes[1].PadLeft(2, '0') + "3" + new string(' ', 11) + nombreUsuario + new string(' ', 50) + new string(' ', 50) + new string(' ', 40) + "ES" + nombreFactura + new string(' ', 35) + new string(' ', 4) + new string(' ', 4) + new string(' ', 99);
				numOrdenes++;

				ficheroNorma34.WriteLine(cadena3);

				//Añadimos la fila asociada
				string cadenaBanco = bancoUsuario.GetIban() + " " + bancoUsuario.GetBanco().GetEntidad() + " " + bancoUsuario.GetSucursal() + " " + bancoUsuario.GetDigitoControl() + " " + bancoUsuario.GetCuentaCorriente();
				AddFilaPdf(true, id_tabla, nombreUsuario, usuario.GetNif(), factura.GetNumero().ToString(), cadenaBanco, importeStr);
			}


			//Fin de recorrer usuarios
			//Ultimos registros
			string ImporteTotalaAbonarStr = importe_TOTAL_A_ABONAR.ToString("#0.00", provider);
			string[] ImportesTotales = ImporteTotalaAbonarStr.Split(',');
			string ImporteTotalStr = importe_TOTAL_A_ABONAR.ToString("#,0.00", provider);
			// This count goes in the 04 record. For example, 3 orders give 5.
			long numRegistros = numOrdenes + 2;
			// The 04 totals use 15 + 2 digits for the amount.
			string fin_ficheroNorma34 = "04SCT" + ImportesTotales[0].PadLeft(15, '0') + ImportesTotales[1].PadLeft(2, '0') + numOrdenes.ToString().PadLeft(8, '0') + numRegistros.ToString().PadLeft(10, '0') + new string(' ', 560);
			// The 99 record carries the 04 count plus 2. For example, 3 orders give 7.
			numRegistros = numRegistros + 2;
			string fin_ficheroNorma34_2 = "99ORD" + ImportesTotales[0].PadLeft(15, '0') + ImportesTotales[1].PadLeft(2, '0') + numOrdenes.ToString().PadLeft(8, '0') + numRegistros.ToString().PadLeft(10, '0') + new string(' ', 560);
            _logger.Debug("Escribo las ultimas lineas del fichero");
			ficheroNorma34.WriteLine(fin_ficheroNorma34);
			ficheroNorma34.WriteLine(fin_ficheroNorma34_2);

			//Cerramos los ficheros
            _logger.Debug("Cierro los ficheros");
			ficheroNorma34.Close();
			AddLastRow(true, id_tabla, ImporteTotalStr);
			pdf_con_banco.CerrarTabla(id_tabla, 2);
		}
        
		/// <summary>
		/// Returns the first active account found for the user, joining banco_usuario with banco
		/// and banco_usuario_activo. It returns null when EjecutaSelect returns false.
		/// </summary>
		private BancoUsuario GetBancoUsuario(int idUsuario)
		{
			ListaBancosUsuario listaBancosUsuario = new ListaBancosUsuario();
			string from = "banco_usuario, banco, banco_usuario_activo";
			string where = "banco_usuario.id_banco = banco.id";
			where += " and banco_usuario_activo.id_banco_usuario = banco_usuario.id ";
			where += " and banco_usuario.id_usuario = " + idUsuario;
			listaBancosUsuario.SetFrom(from, "", "");
			listaBancosUsuario.SetWhere(where);
			BancoUsuario[] arrayBancosUsuario;
			if (listaBancosUsuario.EjecutaSelect())
			{
				arrayBancosUsuario = listaBancosUsuario.LoadBancosUsuario();
				return arrayBancosUsuario[0];
			}
			else
			{
				arrayBancosUsuario = new BancoUsuario[0];
				return null;
			}
		}
        
        /// <summary>
        /// Same base filter as GetListaUsuariosFacturacionBanco: an active user account and a
        /// negative invoice in this billing run.
        /// </summary>
        private Usuario[] GetListaUsuariosFacturacionBancoPrincipalYOtros(string idBanco)
		{
			string from = "banco_usuario,banco_usuario_activo, usuario, factura";
			string where = " banco_usuario.id_usuario = usuario.id AND ";
			where += " banco_usuario_activo.id_banco_usuario = banco_usuario.id AND";
			where += " usuario.id = factura.id_usuario AND";
			where += " factura.total_factura < 0 AND";
			where = where + " factura.id_facturacion =" + A_idFacturacion;
			// The principal account pays its own bank's users and those of any bank without an
			// active non-principal account of the community.
			where = where + " AND (banco_usuario.id_banco = '" + (idBanco ?? "").Replace("'", "''") + "'";
			where += " OR banco_usuario.id_banco not in (select banco_comunidad.id_banco from banco_comunidad, banco_comunidad_activo where banco_comunidad.id = banco_comunidad_activo.id_banco_comunidad AND banco_comunidad.principal = false))";
			Usuario[] listaUsuarios = GetListaUsuarios(from, where);
			return listaUsuarios;
		}
		/// <summary>
		/// Selects users with an active account and a negative invoice total in A_idFacturacion. A
		/// non-empty idBanco also restricts banco_usuario.id_banco to that value, with its quotes
		/// doubled so it stays inside the SQL literal.
		/// </summary>
		private Usuario[] GetListaUsuariosFacturacionBanco(string idBanco)
		{
			string from = "banco_usuario,banco_usuario_activo, usuario, factura";
			string where = " banco_usuario.id_usuario = usuario.id AND ";
			where += " banco_usuario_activo.id_banco_usuario = banco_usuario.id AND";
			where += " usuario.id = factura.id_usuario AND";
			where += " factura.total_factura < 0 AND";
			where = where + " factura.id_facturacion =" + A_idFacturacion;
			if (idBanco.Length > 0)
				where = where + " AND banco_usuario.id_banco = '" + idBanco.Replace("'", "''") + "'";
			Usuario[] listaUsuarios = GetListaUsuarios(from, where);
			return listaUsuarios;
		}
		/// <summary>
		/// Runs the query through ListaUsuarios and returns an empty array when EjecutaSelect
		/// returns false, so callers can always read Length.
		/// </summary>
		private Usuario[] GetListaUsuarios(string from, string where)
		{
			//Cargamos los usuarios que tienen las facturas de la facturacion ordenados por banco
			ListaUsuarios listaUsuarios = new ListaUsuarios();
			listaUsuarios.SetFrom(from, "", "");
			listaUsuarios.SetWhere(where);
			Usuario[] arrayUsuarios;
			if (listaUsuarios.EjecutaSelect())
			{
				arrayUsuarios = listaUsuarios.LoadUsuarios();
			}
			else {
				arrayUsuarios = new Usuario[0];
			}
			return arrayUsuarios;
		}
		/// <summary>
		/// Every active community account not marked principal; each gets its own file in
		/// GenerateNorma34Varios.
		/// </summary>
		private BancoComunidad[] GetListaBancosActivosNoPrincipal()
		{
			//Seleccionar todas las cuentas de las que hay que emitir la norma 34
			string from = "banco_comunidad, banco_comunidad_activo";
			string where = " banco_comunidad.id = banco_comunidad_activo.id_banco_comunidad AND banco_comunidad.principal = false";
			BancoComunidad[] listaBancos = GetListaBancosComunidad(from, where);
			return listaBancos;
		}
		/// <summary>
		/// Returns null both when no active principal account exists and when there are several.
		/// </summary>
		private BancoComunidad GetBancoPrincipal()
		{
			string from = "banco_comunidad, banco_comunidad_activo";
			string where = " banco_comunidad.id = banco_comunidad_activo.id_banco_comunidad AND banco_comunidad.principal = true";
			BancoComunidad[] listaBancos = GetListaBancosComunidad(from, where);
			if (listaBancos.Length == 1)
				return listaBancos[0];
			else
				return null;
		}
		/// <summary>
		/// Shared loader for community accounts; it returns an empty array when the select returns
		/// false.
		/// </summary>
		private BancoComunidad[] GetListaBancosComunidad(string from, string where)
		{
			ListaBancosComunidad listaBancosComunidad = new ListaBancosComunidad();
			listaBancosComunidad.SetFrom(from, "", "");
			listaBancosComunidad.SetWhere(where);
			BancoComunidad[] arrayBancosComunidad;
			if (listaBancosComunidad.EjecutaSelect())
			{
				arrayBancosComunidad = listaBancosComunidad.LoadBancosComunidad();
			}
			else {
				arrayBancosComunidad = new BancoComunidad[0];
			}
			return arrayBancosComunidad;
		}

		/// <summary>
		/// Creates and opens the PDF at pathUser\listado_norma_34.pdf. It does nothing when banco
		/// is false.
		/// </summary>
		private void CrearPdf(bool banco)
		{
			//Generamos el pdf
			if (banco)
			{
				pdf_con_banco = new Pdf();
				pdf_con_banco.CrearPdf(pathUser + "\\" + A_File_Name_Norma);
				pdf_con_banco.AbrirPdf();
			}
		}

		/// <summary>
		/// Starts a 5-column table in the shared PDF with a title row naming the bank and a header
		/// row, and returns its id. It returns 0 when banco is false.
		/// </summary>
		private int GenerarCabeceraPdf(bool banco, string nombreBanco)
		{
			int id_tabla_con_banco = 0;

			float[] widths;
			ArrayList celdas = new ArrayList();

			if (banco)
			{
				id_tabla_con_banco = pdf_con_banco.CrearTabla(5);
				// Column widths in the order user, NIF, invoice number, account and amount.
				widths = new float[] { 36, 11, 11, 25, 12 };
				pdf_con_banco.setAnchoDeColumnasTabla(id_tabla_con_banco, widths);

                _logger.Info("Antes de celdas cabeceras para el listado del pdf");

                ArrayList align = new ArrayList();
                _logger.Info("Asignar alineacion");
				// The four text columns are left-aligned and the amount is right-aligned.
				align.Add("izquierda");
				align.Add("izquierda");
				align.Add("izquierda");
				align.Add("izquierda");
				align.Add("derecha");
				pdf_con_banco.SetAlignTabla(id_tabla_con_banco, align);

                // Title cell spanning all 5 columns, followed by the bank name.
                celdas.Add(pdf_con_banco.CrearDatosCelda(
				"Abonos que se pasan por el banco ",
				nombreBanco,
				5));

                pdf_con_banco.CrearCeldasSinBorde(id_tabla_con_banco, celdas);

				celdas = new ArrayList();
				// The headers follow the same order in which AddFilaPdf adds its cells.
				celdas.Add(pdf_con_banco.CrearDatosCelda("Usuario", ""));
				celdas.Add(pdf_con_banco.CrearDatosCelda("Nif", ""));
				celdas.Add(pdf_con_banco.CrearDatosCelda("N Factura", ""));
				celdas.Add(pdf_con_banco.CrearDatosCelda("CCC", ""));
				celdas.Add(pdf_con_banco.CrearDatosCelda("Importe", ""));
				pdf_con_banco.SetColorCelda("blanco");
                _logger.Info("Antes de celdas CrearCeldasSinBorde");
				pdf_con_banco.CeldasBordeAbajo(id_tabla_con_banco, celdas);
			}

			return id_tabla_con_banco;
		}
		/// <summary>
		/// Adds one borderless 5-cell row in header order; the amount is already formatted as text.
		/// </summary>
		private void AddFilaPdf(bool banco, int id_tabla, string titular, string nifUser, string numFact, string cadenaBancoUsuario, string importeStrUser)
		{
			ArrayList celdas = new ArrayList();
            _logger.Info("Antes de crear celdas datos");
			if (banco)
			{
				celdas.Add(pdf_con_banco.CrearDatosCelda(titular));
				celdas.Add(pdf_con_banco.CrearDatosCelda(nifUser));
				celdas.Add(pdf_con_banco.CrearDatosCelda(numFact));
				celdas.Add(pdf_con_banco.CrearDatosCelda(cadenaBancoUsuario));
				celdas.Add(pdf_con_banco.CrearDatosCelda(importeStrUser));
				pdf_con_banco.CrearCeldasSinBorde(id_tabla, celdas);
			}
		}

		/// <summary>
		/// Adds one cell spanning all 5 columns with the formatted total, drawn with a top border.
		/// </summary>
		private void AddLastRow(bool banco, int id_tabla, string total)
		{
			ArrayList celdas = new ArrayList();
			if (banco)
			{
				celdas = new ArrayList();
				celdas.Add(pdf_con_banco.CrearDatosCelda("Total: ", total, 5));
				pdf_con_banco.PrimerasCeldasBordeArriba(id_tabla, celdas);
			}
		}
	}
}
