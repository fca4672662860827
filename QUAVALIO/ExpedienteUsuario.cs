/*
 * Builds a PDF "Expediente de Usuario" report. The constructor loads the column labels and the
 * community name. GenerarPdf then names the file, attaches the page header and opens the document.
 * Next, recuperarDatosListado runs one grouped SQL query into rsQuery, and RellenarPdf walks those
 * rows to write one section per user before the document is closed. That order matters because
 * RellenarPdf reads rsQuery, which is only filled by the query step. GenerarBancos and
 * GenerarParcelas are separate table builders that write into the same pdf_documento and return
 * the table id, or -1 when there is nothing to list.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using System.Globalization;
using iTextSharp.text;
using iTextSharp.text.pdf;
using log4net;

using QUAVALIO;

namespace QUAVALIO
	{
	/// <summary>
	/// Summary description for ExpedienteUsuario.
	/// </summary>

	public class ExpedienteUsuario : CapaNegocioBase
		{
		/// <summary>
		/// Report title; the constructor sets it as a fixed literal rather than reading it from the
		/// XML labels, and GenerarPdf appends a suffix for the user type.
		/// </summary>
		private string CabTitulo;
		/// <summary>
		/// Spanish (es-ES) culture used in every number format, so "#,0.0000" renders 12345.5 as
		/// "12.345,5000".
		/// </summary>
		IFormatProvider cultura;
		/// <summary>
		/// Query result rows, each a Hashtable keyed by column alias; filled by
		/// recuperarDatosListado and read in order by RellenarPdf.
		/// </summary>
		private ArrayList rsQuery;
		/// <summary>
		/// Holds the community name with a leading space, so it can be passed straight into the
		/// page header.
		/// </summary>
		private string nombreComunidad="";
		private string CabComunidad;
		private string CabExpediente;
		private string CabApellidos;
		private string CabNombre; 
		private string CabNumParcelas;
		private string CabSupCatastral1; 
		private string CabSupRiego1; 
		private string CabSupPrecario1;
		private string CabPrecario;
		private string CabDomicilio;
		private string CabTelefono;
		private string CabSegundoTelefono;
		private string CabPoblacion;
		private string CabCP;
		private string CabProvincia;
		private string CabVotos;
		private string CabIdContable;
		private string CabCodigoUsuario;
		private string CabNIF; 
		private string CabNombreMunicipio;
		private string CabParaje;
		private string CabCodigoMunicipio;
		private string CabPoligono;
		private string CabParcela;
		private string CabSubParcela; 
		private string CabSupCatastral2; 
		private string CabSupRiego2;
		private string CabSupPrecario2;
		private string CabCuentas;
		private string CabEntidad;
		private string CabCCC;
		private string CabArrendatario;
		private string CabPagadorAgua; 
		private string CabPagadorGastos;
		/// <summary>
		/// Running count and area totals for the last GenerarParcelas call; that method resets them
		/// to zero at the start of each call.
		/// </summary>
		private int cuenta_parcelas=0;
		private double suma_sup_catastral=0;
		private double suma_sup_riego=0;
		/// <summary>
		/// Cache of the last municipality looked up in GenerarParcelas, so consecutive parcels in
		/// the same municipality skip the extra load; being fields, they persist between calls.
		/// </summary>
		private string ultimoNombreMunicipio="";
		private int? ultimoIdMunicipio=0;
		private string utlimoCodCatastral="";		
		/// <summary>
		/// Full path of the generated file, while nameFilePdf is the bare file name that GenerarPdf
		/// returns.
		/// </summary>
		private string file_pdf;
		private string nameFilePdf;

		/// <summary>
		/// The single PDF writer all methods of an instance draw into; tables are addressed by the
		/// integer ids its CrearTabla returns.
		/// </summary>
		private Pdf pdf_documento;		
		
		///Creates log audit.
		private static readonly ILog _logger = LogManager.GetLogger("ExpedienteUsuario");		
        
		public ExpedienteUsuario ()
			{

			// Every label below comes from this XML file under the "es" language key, so changing
			// a heading means editing that file, not this code.
			string fichero_xml = "InformeUsuario.xml";
			cultura = new CultureInfo("es-ES",true); 
			
			string idioma="es";
 
			//título cabecera
			CabTitulo = "Expediente de Usuario"; 
			
			//cabecera datos de usuario
			CabComunidad = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabComunidad");
			
			CabExpediente = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabExpediente");
			
			CabNombre = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabNombre");
			CabApellidos = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabApellidos");
			CabNumParcelas = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabNumParcelas");
			CabSupCatastral1 = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabSupCatastral1");
			CabSupRiego1 = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabSupRiego1");
			CabSupPrecario1 = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabSupPrecario1");
			
			CabNombreMunicipio = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabNombreMunicipio");
			CabParaje = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabParaje");
			CabCodigoMunicipio = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabCodigoMunicipio");
			CabPoligono = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabPoligono");
			CabParcela = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabParcela");
			CabSubParcela = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabSubParcela");
			CabPrecario = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabPrecario");

			CabDomicilio = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabDomicilio");
			CabTelefono = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabTelefono");
			CabSegundoTelefono = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabSegundoTelefono");
			CabPoblacion = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabPoblacion");
			CabCP = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabCP");
			CabProvincia = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabProvincia");
			CabVotos = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabVotos");
			CabIdContable = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabIdContable");
			CabCodigoUsuario = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabCodigoUsuario");
			CabNIF = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabNIF");
			
			CabNombreMunicipio = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabNombreMunicipio");
			CabParaje = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabParaje");
			CabCodigoMunicipio = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabCodigoMunicipio");
			CabPoligono = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabPoligono");
			CabParcela = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabParcela");
			CabSubParcela = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabSubParcela");
			CabSupCatastral2 = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabSupCatastral2");
			CabSupRiego2 = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabSupRiego2");
			CabSupPrecario2 = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabSupPrecario2");
			
			CabCuentas = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabCuentas");
			CabEntidad = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabEntidad");
			CabCCC = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabCCC");
			CabArrendatario = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabArrendatario");
			CabPagadorAgua = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabPagadorAgua");
			CabPagadorGastos = Utilidades.GetCadenaXml(fichero_xml,idioma,"CabPagadorGastos");

			// The document object is created here, but the file itself is only created later, in
			// GenerarNombrePdf.
			pdf_documento = new Pdf();

			// The community record is loaded once per instance, and its name is used in the header
			// of every page.
			Comunidad comunidad = new Comunidad();
			comunidad.LoadComunidad();
			nombreComunidad = " " + comunidad.GetNombre();
			}
		
		/// <summary>
		/// Writes a 4-column bank-account table for the accounts matched by the given WHERE text,
		/// returning its table id, or -1 when no account matches (in that case no table is
		/// created).
		/// </summary>
		public int GenerarBancos(string sql)
			{
			ListaBancosUsuario bancosUsuario = new ListaBancosUsuario();
			bancosUsuario.SetWhere(sql);
			bancosUsuario.EjecutaSelect();
			BancoUsuario[] array_banco_usuario = bancosUsuario.LoadBancosUsuario();

			if(array_banco_usuario!=null && array_banco_usuario.Length>0)
				{
				// Cell colour is a setting of pdf_documento, so it must be set before the cells
				// are created.
				pdf_documento.SetColorCelda("blanco"); 
				int idTabla = pdf_documento.CrearTabla(4);
			
				ArrayList rowCabBanco = new ArrayList();
				// Heading cell spanning all 4 columns.
				rowCabBanco.Add(pdf_documento.CrearDatosCelda(CabCuentas, "",4));
				pdf_documento.CrearCeldasSinBorde(idTabla, rowCabBanco);
			
				foreach(BancoUsuario itemBancoUsuario in array_banco_usuario)
					{
					ArrayList  rowBanco = new ArrayList();
					rowBanco.Add(pdf_documento.CrearDatosCelda(CabEntidad, itemBancoUsuario.GetBanco().GetNombre(),2));
					// The two cells span 2 columns each. The account is bank entity, branch, then
					// check digits joined directly to the account number, so "2100", "0001", "12",
					// "0123456789" prints "2100 0001 120123456789".
					rowBanco.Add(pdf_documento.CrearDatosCelda(CabCCC, itemBancoUsuario.GetBanco().GetEntidad()+" "+itemBancoUsuario.GetSucursal()+" "+itemBancoUsuario.GetDigitoControl()+itemBancoUsuario.GetCuentaCorriente(),2));
					pdf_documento.UnicasCeldas(idTabla, rowBanco);
					}
				
				return idTabla;
				}
			else 
				return -1;
			}
		
		//devolvemos el id de la la tabla parcelas
		
		public int GenerarParcelas(string from, string sql,string order)
			{
			// Writes an 8-column parcel table from the given FROM, WHERE and ORDER BY texts and
			// returns its id. The header row is written even when no parcel is found, and in that
			// case the method returns -1.
			ListaParcelas Parcelas = new ListaParcelas();
			Parcelas.SetFrom(from,"","");
			Parcelas.SetWhere(sql);
			Parcelas.SetOrderBy(order);
			Parcelas.EjecutaSelect();
			Parcela[] array_parcelas = Parcelas.LoadParcelas();

			int idTabla = pdf_documento.CrearTabla(8); //8 son los campos que tiene la tabla parcela = nombreMunicipio;jaraje;CodigoMunicipio,Poligono,Parcela,Subparcela,SupCatastral,SupRiego			
			
			ArrayList AlignRowCabParcela = new ArrayList();
			AlignRowCabParcela.Add("izquierda");
			AlignRowCabParcela.Add("izquierda");
			AlignRowCabParcela.Add("centro");
			AlignRowCabParcela.Add("centro");
			AlignRowCabParcela.Add("centro");
			AlignRowCabParcela.Add("centro");
			AlignRowCabParcela.Add("centro");
			AlignRowCabParcela.Add("centro");
			// One alignment per column: the two name columns are left-aligned and the six code and
			// area columns are centred.
			pdf_documento.SetAlignTabla(idTabla,AlignRowCabParcela);

			pdf_documento.SetColorCelda("blanco");
			
			ArrayList rowCabParcelas = new ArrayList();
			rowCabParcelas.Add(pdf_documento.CrearDatosCelda(CabNombreMunicipio,""));
			rowCabParcelas.Add(pdf_documento.CrearDatosCelda(CabParaje,""));
			rowCabParcelas.Add(pdf_documento.CrearDatosCelda(CabCodigoMunicipio,""));
			rowCabParcelas.Add(pdf_documento.CrearDatosCelda(CabPoligono,""));
			rowCabParcelas.Add(pdf_documento.CrearDatosCelda(CabParcela,""));
			rowCabParcelas.Add(pdf_documento.CrearDatosCelda(CabSubParcela,""));
			rowCabParcelas.Add(pdf_documento.CrearDatosCelda(CabSupCatastral2,""));
			rowCabParcelas.Add(pdf_documento.CrearDatosCelda(CabSupRiego2,""));
			
			pdf_documento.CrearCeldasSinBorde(idTabla, rowCabParcelas);

			// Totals are reset on every call, so after a call they reflect only that call's
			// parcels.
			cuenta_parcelas=0;
			suma_sup_catastral=0;
			suma_sup_riego=0;
			
			if(array_parcelas!=null && array_parcelas.Length > 0)
				{
				foreach(Parcela itemParcela in array_parcelas)
					{
					cuenta_parcelas++;
					ArrayList row = new ArrayList();

					// The municipality is reloaded only when the id differs from the previous
					// parcel's, so ordering parcels by municipality keeps lookups to one per
					// municipality.
					if(ultimoIdMunicipio!=itemParcela.GetMunicipio())
						{
						Municipio itemMunicipio = new Municipio();
						itemMunicipio.LoadMunicipio(itemParcela.GetMunicipio());
						this.ultimoIdMunicipio = itemParcela.GetMunicipio();
						this.ultimoNombreMunicipio = itemMunicipio.GetNombre();
						this.utlimoCodCatastral = itemMunicipio.GetCodCatastral();
						}
					row.Add(pdf_documento.CrearDatosCelda(this.ultimoNombreMunicipio));
					row.Add(pdf_documento.CrearDatosCelda(itemParcela.GetParaje()));
					row.Add(pdf_documento.CrearDatosCelda(this.utlimoCodCatastral)); 
					row.Add(pdf_documento.CrearDatosCelda(itemParcela.GetPoligono()));
					row.Add(pdf_documento.CrearDatosCelda(itemParcela.GetParcela()));
					row.Add(pdf_documento.CrearDatosCelda(itemParcela.GetSubparcela()));
					
					// Both areas are added to the running totals before their cells are created,
					// so the totals always match the rows written.
					suma_sup_catastral=suma_sup_catastral+(double)itemParcela.GetSupCatastral();
					row.Add(pdf_documento.CrearDatosCelda(itemParcela.GetSupCatastral()));
					suma_sup_riego=suma_sup_riego+(double)itemParcela.GetSupRiego();
					row.Add(pdf_documento.CrearDatosCelda(itemParcela.GetSupRiego()));
					
 					// Borders frame the data block: the first row gets a top border and the last a
 					// bottom border; a single parcel gets both, and middle rows get none.
 					if (cuenta_parcelas==1)
						{
						if (array_parcelas.Length==1)
							pdf_documento.UnicasCeldasBordesArribaAbajo(idTabla,row);
						else
							pdf_documento.PrimerasCeldasBordeArriba(idTabla,row);
						}
					else
						{
						if (array_parcelas.Length==cuenta_parcelas)
							pdf_documento.UltimasCeldasBordeAbajo(idTabla,row);
						else
							pdf_documento.CrearCeldasSinBorde(idTabla, row);							
						}
					}
				return idTabla;
				}
			else 
				return -1;
			}


		/// <summary>
		/// The name is the report prefix plus a timestamp in day, month, year, hour, minute, second
		/// order, so names differ only at one-second resolution. The file is created in the
		/// temporary folder from Utilidades.
		/// </summary>
		private void GenerarNombrePdf(string informe)
			{
			//Generamos nombre de pdf, fichero, escribimos cabetcera y cerramos documento pdf
			nameFilePdf=informe+System.DateTime.Now.ToString("ddMMyyyy_HHmmss")+".pdf";
			file_pdf = Utilidades.GetPathTmp()+nameFilePdf;
			_logger.Info("Ya genero el nombre y antes de generar documento pdf "+file_pdf);
			pdf_documento.CrearPdf(file_pdf);
			_logger.Info("Documento pdf creado en pdf_documento");
			}		

		/// <summary>
		/// Generates the whole report and returns only the file name; the caller must combine it
		/// with the temporary path to reach the file.
		/// </summary>
		public String GenerarPdf(string tipo_usuario,bool usos,bool banco,bool incpropietario,string where, int idSector)
			{
			_logger.Debug("GenerarPdf Expediente de Usuario");
			GenerarNombrePdf("ExpedienteUsuario");
			_logger.Debug("Cabecera");

			CabeceraInforme pagina=new CabeceraInforme();
			string ex="";
		
			// An unrecognised tipo_usuario leaves the suffix empty. It also matches no case in
			// recuperarDatosListado, so no user-to-parcel condition is added.
			switch (tipo_usuario) 
				{
				case "propietario":
					ex=" Propietario";
					break;
				case "usuario_arrendatario":
					ex=" Arrendatario";
					break;
				case "usuario_agua":
					ex=" Pag. Agua";
					break;
				case "usuario_gastos":
					ex=" Pag. Gastos";
					break;
				}
			
			pagina.GenerateCabecera(CabTitulo+ex ,nombreComunidad,cultura);	
			pagina.setCabeceraTabla();	//segundaCabecera

			// The header is attached before AbrirPdf, and the data step runs only after the
			// document is open.
			pdf_documento.SetHeaderFooter(pagina);	
			
			_logger.Debug("Abrir pdf");
			pdf_documento.AbrirPdf();

			_logger.Debug("Recuperar Datos");
			recuperarDatosListado(usos, tipo_usuario, incpropietario, where, idSector);
			_logger.Debug("Rellenar Pdf");
			RellenarPdf(usos, banco, incpropietario, tipo_usuario);	
			_logger.Debug("Cerrar Pdf");
			pdf_documento.CerrarPdf();
			_logger.Debug("Devolver nombre de fichero");
			return nameFilePdf;
			}
		
		
		/// <summary>
		/// Fills in the totals for the user just finished. Row 1 of the user table is the grey data
		/// row, which RellenarPdf wrote with zero placeholders in columns 2 to 5. Those cells are
		/// swapped for count, catastral, irrigation and precarious totals, and then the table is
		/// closed.
		/// </summary>
		private void writeTotalUsuario(int idTablaUsuario, int idTablaBanco, bool banco, int numParcelas, double supCatastral, double supRegable, double supPrecario)
			{
			PdfPTable expUsuario = pdf_documento.GetTabla(idTablaUsuario);

			_logger.Debug("cambiando el Array List valorTotalSupCatastral "+expUsuario.GetRow(0).GetCells()[3].ToString());
			
			// Count uses a whole-number format, so 1234 parcels prints "1.234"; the areas below
			// keep four decimals.
			PdfPCell valorTotalNumParcelas = new PdfPCell(new Phrase( new Chunk( numParcelas.ToString("#,0",cultura), pdf_documento.GetFontNormal())));	
			valorTotalNumParcelas.Border = 0;
			valorTotalNumParcelas.BackgroundColor = new BaseColor(220,220,220);
			
			PdfPCell valorTotalSupCatastral = new PdfPCell(new Phrase( new Chunk( supCatastral.ToString("#,0.0000",cultura), pdf_documento.GetFontNormal())));	
			valorTotalSupCatastral.Border = 0;
			valorTotalSupCatastral.BackgroundColor = new BaseColor(220,220,220);
			
			PdfPCell valorTotalSupRiego = new PdfPCell(new Phrase( new Chunk(supRegable.ToString("#,0.0000",cultura), pdf_documento.GetFontNormal())));	
			valorTotalSupRiego.Border = 0;
			valorTotalSupRiego.BackgroundColor = new BaseColor(220,220,220);
			
			PdfPCell valorTotalSupPrecario = new PdfPCell(new Phrase( new Chunk(supPrecario.ToString("#,0.0000",cultura), pdf_documento.GetFontNormal())));	
			valorTotalSupPrecario.Border = 0;
			valorTotalSupPrecario.BackgroundColor = new BaseColor(220,220,220);
			
			// Columns 0 and 1 (surnames and name) are left as written; only the placeholder cells
			// are replaced.
			expUsuario.GetRow(1).GetCells()[2] = valorTotalNumParcelas;
			expUsuario.GetRow(1).GetCells()[3] = valorTotalSupCatastral;
			expUsuario.GetRow(1).GetCells()[4] = valorTotalSupRiego;
			expUsuario.GetRow(1).GetCells()[5] = valorTotalSupPrecario;
			
			pdf_documento.CerrarTabla(idTablaUsuario);
			// The bank table exists only when banco was requested, so it is closed only then.
			if (banco) pdf_documento.CerrarTabla(idTablaBanco);
			}
				
				
		/// <summary>
		/// Walks rsQuery as a control break on idusuario. Each change of user finishes the previous
		/// section (totals, parcel table, note) and starts a new one with a header table, an
		/// optional bank table and a parcel table. Within a user, rows for the same parcel repeat
		/// once per use (and per account), so the parcel row is written once while use areas keep
		/// accumulating.
		/// </summary>
		private void RellenarPdf(bool usos, bool banco, bool incpropietario, string tipo_usuario)
			{
			// idUsuarioProcesado 0 means no user has been started yet, which the code relies on to
			// tell the first user apart.
			int idUsuario=0;
			int idUsuarioProcesado=0;
			int idTablaUsuario=0;
			int idParcelaActual=0;
			int idParcelaProcesada=0;
			int idTablaBanco=0;
			int idPropietarioProcesado=0;
			int idTablaIncorporarPropietario=0;
			// False until the current user's header tables have been written; reset on each change
			// of user.
			bool primerRegistroRello=false;
			int idPropietario=0;
			double supParcelaCatastral=0, supParcelaRiego=0, supParcelaPrecario=0;
			int numParcelas=0;
			string cuentaUsuario="";
			float[] widths;
			// Footer note added after every user section when the report is not for owners.
			string notaPrecario="Nota: La Superficie de Riego es la que nos consta en la comunidad de regantes como superficie en propiedad";
			
			ArrayList row = new ArrayList();
			
			for (int posicion=0;posicion<rsQuery.Count;posicion++)
				{
				Hashtable row_rsQuery = (Hashtable)rsQuery[posicion];
				idUsuario = System.Convert.ToInt32(row_rsQuery["idusuario"].ToString());
				idParcelaActual = System.Convert.ToInt32(row_rsQuery["idparcela"].ToString());
				// The row's account as text; the user's first row fixes the reference account that
				// later rows are compared with.
				string cuentaFila = row_rsQuery["iban"].ToString()+" "+row_rsQuery["id_banco"].ToString()+" "+row_rsQuery["sucursal"].ToString()+" "+row_rsQuery["digito_control"].ToString()+" "+row_rsQuery["cuenta_corriente"].ToString();
				if (incpropietario) 
					{
					idPropietario = System.Convert.ToInt32(row_rsQuery["idpropietario"].ToString());
					}
				

				// Reached only from the second user onward, so the first row never triggers a
				// finish step.
				if(idUsuarioProcesado != 0 && idUsuario != idUsuarioProcesado) //es el segundo usuario o posterior
					{
					writeTotalUsuario(idTablaUsuario, idTablaBanco, banco, numParcelas, supParcelaCatastral, supParcelaRiego, supParcelaPrecario);
					// The parcel table is closed with an extra argument of 1, unlike the other
					// tables.
					pdf_documento.CerrarTabla(idTablaIncorporarPropietario,1);
					if (!tipo_usuario.Equals("propietario"))
						{
						int notaPrecarioTabla;
						notaPrecarioTabla=pdf_documento.CrearTabla(1);
						ArrayList row_notaPrecario = new ArrayList();
						row_notaPrecario.Add(pdf_documento.CrearDatosCelda(" ",""));
						pdf_documento.CrearCeldasSinBorde(notaPrecarioTabla, row_notaPrecario);
						row_notaPrecario = new ArrayList();
						row_notaPrecario.Add(pdf_documento.CrearDatosCelda(" ",""));
						pdf_documento.CrearCeldasSinBorde(notaPrecarioTabla, row_notaPrecario);
						row_notaPrecario = new ArrayList();
						row_notaPrecario.Add(pdf_documento.CrearDatosCelda(notaPrecario,""));
						pdf_documento.CrearCeldasSinBorde(notaPrecarioTabla, row_notaPrecario);
						pdf_documento.CerrarTabla(notaPrecarioTabla);
						}
					// Resetting these restarts parcel detection, header creation and totals for
					// the new user.
					idTablaUsuario=0;
					idParcelaProcesada=0;
					primerRegistroRello=false;
					idUsuarioProcesado=idUsuario;
					numParcelas=0;
					supParcelaCatastral=0;
					supParcelaRiego=0;
					supParcelaPrecario=0;
					idPropietarioProcesado=0;
					}
				
				// The header is built only on a user's first row.
				if(!primerRegistroRello)
					{
					//esto es para que no el primer usuario no cree una pagina nueva
					if (idUsuarioProcesado!=0)
						pdf_documento.NuevaPagina();
					
					// User header table: a label row, then a grey data row whose last four cells
					// are zero placeholders that writeTotalUsuario later replaces. The widths are
					// relative column weights.
					idTablaUsuario = pdf_documento.CrearTabla(6);
					widths = new float[]{33f, 23f, 14f, 10f, 10f, 10f};
					pdf_documento.setAnchoDeColumnasTabla(idTablaUsuario, widths);
				
					ArrayList rowCabUsuario = new ArrayList();
					rowCabUsuario.Add(pdf_documento.CrearDatosCelda(CabApellidos,""));
					rowCabUsuario.Add(pdf_documento.CrearDatosCelda(CabNombre,""));
					rowCabUsuario.Add(pdf_documento.CrearDatosCelda(CabNumParcelas, "")); 	
					rowCabUsuario.Add(pdf_documento.CrearDatosCelda(CabSupCatastral1,""));
					rowCabUsuario.Add(pdf_documento.CrearDatosCelda(CabSupRiego1,""));
					rowCabUsuario.Add(pdf_documento.CrearDatosCelda(CabSupPrecario1,""));
					pdf_documento.CrearCeldasSinBorde(idTablaUsuario, rowCabUsuario);
	
					pdf_documento.SetColorCelda("gris");
					ArrayList columnasRow = new ArrayList();
					columnasRow.Add(pdf_documento.CrearDatosCelda(row_rsQuery["apellido1"].ToString()+ " "+row_rsQuery["apellido2"].ToString()));
					columnasRow.Add(pdf_documento.CrearDatosCelda(row_rsQuery["nombre"].ToString()));
					row = pdf_documento.CrearDatosCelda(0);
					columnasRow.Add(pdf_documento.CrearDatosCelda(0));
					columnasRow.Add(row);
					columnasRow.Add(pdf_documento.CrearDatosCelda(0));
					columnasRow.Add(pdf_documento.CrearDatosCelda(0));
					pdf_documento.CrearCeldasSinBorde(idTablaUsuario, columnasRow);
					
					pdf_documento.SetColorCelda("blanco");
	
					ArrayList rowDatosUser1 = new ArrayList();
					// Three contact rows with different edge borders (top, sides, bottom), so
					// together they form one framed block.
					rowDatosUser1.Add(pdf_documento.CrearDatosCelda(CabDomicilio,row_rsQuery["calle_numero"].ToString(),2));
					rowDatosUser1.Add(pdf_documento.CrearDatosCelda(CabTelefono,row_rsQuery["telefono"].ToString(),2));
					rowDatosUser1.Add(pdf_documento.CrearDatosCelda(CabCP,row_rsQuery["codigo_postal"].ToString(),2));
					pdf_documento.CeldasArribaLateralExterior(idTablaUsuario, rowDatosUser1);
				
					ArrayList rowDatosUser2 = new ArrayList();
					rowDatosUser2.Add(pdf_documento.CrearDatosCelda(CabPoblacion,row_rsQuery["muni_user"].ToString(),2));
					rowDatosUser2.Add(pdf_documento.CrearDatosCelda(CabSegundoTelefono, row_rsQuery["segundo_telefono"].ToString(),2));
					rowDatosUser2.Add(pdf_documento.CrearDatosCelda(CabVotos, row_rsQuery["votos"].ToString(),2));
					pdf_documento.CeldasBordeLateralExterior(idTablaUsuario, rowDatosUser2);
				
					ArrayList rowDatosUser3 = new ArrayList();
					rowDatosUser3.Add(pdf_documento.CrearDatosCelda(CabProvincia,row_rsQuery["prov_user"].ToString()));
					rowDatosUser3.Add(pdf_documento.CrearDatosCelda(CabIdContable,row_rsQuery["id_contable"].ToString()));
					rowDatosUser3.Add(pdf_documento.CrearDatosCelda(CabCodigoUsuario,row_rsQuery["codigo_usuario"].ToString(),2));
					rowDatosUser3.Add(pdf_documento.CrearDatosCelda(CabNIF,row_rsQuery["nif"].ToString(),2));
					pdf_documento.CeldasAbajoLateralExterior(idTablaUsuario, rowDatosUser3);

				
					primerRegistroRello=true;
					// The first row's account becomes the reference, so the bank table and the
					// parcel rows both use that one account only.
					cuentaUsuario = cuentaFila;

					if(banco) //los bancos
						{
						// One-column table holding the heading and one line with the bank name and
						// the full account.
						idTablaBanco=pdf_documento.CrearTabla(1);
						
						ArrayList rowCabBanco = new ArrayList();
						rowCabBanco.Add(pdf_documento.CrearDatosCelda(CabCuentas, ""));
						pdf_documento.CrearCeldasSinBorde(idTablaBanco, rowCabBanco);

						string cuenta = row_rsQuery["iban"].ToString()+" "+row_rsQuery["id_banco"].ToString()+" "+row_rsQuery["sucursal"].ToString();
						cuenta = cuenta + " "+row_rsQuery["digito_control"].ToString()+" "+row_rsQuery["cuenta_corriente"].ToString();
						string nombre = row_rsQuery["nombrebanco"].ToString()+"  ";
						ArrayList  rowBanco = new ArrayList();
						rowBanco.Add(pdf_documento.CrearDatosCelda(nombre ,cuenta));
						pdf_documento.UnicasCeldas(idTablaBanco, rowBanco);
						}					
					
					idUsuarioProcesado = idUsuario;

					//la tabla que incorpora las parcelas de cada propietario
					idTablaIncorporarPropietario = pdf_documento.CrearTabla(6);
					widths = new float[]{26f, 22f, 20f, 12f, 11f, 10f};
					pdf_documento.setAnchoDeColumnasTabla(idTablaIncorporarPropietario,widths);
				
					ArrayList AlignRowCabParcela = new ArrayList();
					AlignRowCabParcela.Add("izquierda");
					AlignRowCabParcela.Add("izquierda");
					AlignRowCabParcela.Add("izquierda");
					AlignRowCabParcela.Add("centro");
					AlignRowCabParcela.Add("centro");
					AlignRowCabParcela.Add("centro");
					pdf_documento.SetAlignTabla(idTablaIncorporarPropietario,AlignRowCabParcela);
				
					pdf_documento.SetColorCelda("blanco");
					pdf_documento.SetTamanyoFuenteMedia();
				
					ArrayList rowCabParcelas = new ArrayList();
					rowCabParcelas.Add(pdf_documento.CrearDatosCelda(CabNombreMunicipio,""));
					rowCabParcelas.Add(pdf_documento.CrearDatosCelda(CabParaje,""));
					rowCabParcelas.Add(pdf_documento.CrearDatosCelda(CabParcela,""));
					rowCabParcelas.Add(pdf_documento.CrearDatosCelda(CabSupCatastral2,""));
					rowCabParcelas.Add(pdf_documento.CrearDatosCelda(CabSupRiego2,""));
					rowCabParcelas.Add(pdf_documento.CrearDatosCelda(CabSupPrecario2,""));
					
					pdf_documento.CrearCeldasBordesAbajo(idTablaIncorporarPropietario, rowCabParcelas);
					}	

				// Rows repeated for another account of the same member are not added again.
				if (cuentaFila != cuentaUsuario)
					continue;

				// A new parcel id means this is the parcel's first row; otherwise it is another
				// use row for a parcel already written.
				if(idParcelaActual != idParcelaProcesada)
					{
					double supCatastral=System.Double.Parse(row_rsQuery["sup_catastral"].ToString());
					double supRiego=0;
					double supPrecario=0;

					supRiego = System.Double.Parse(row_rsQuery["sup_riego"].ToString());
					supPrecario = System.Double.Parse(row_rsQuery["sup_precario"].ToString());
					
					// Catastral area and the count grow once per parcel.
					supParcelaCatastral=supParcelaCatastral+(double)supCatastral;
					numParcelas++;
	
					// Owners' irrigation and precarious totals come from the parcel's own columns.
					// For other user types they come only from use rows of type "Agrícola" or
					// "Precario" when usos is off, and from the use block below when it is on.
					if (tipo_usuario.Equals("propietario"))
						{
						supParcelaRiego=supParcelaRiego+(double)supRiego;
						supParcelaPrecario=supParcelaPrecario+(double)supPrecario;
						}
					else
						{
						if (!usos)
							{
							string tipoUso = row_rsQuery["tipouso"].ToString();
							double superficieUso=0;
							
							switch(tipoUso)
								{
								case "Agrícola":
									superficieUso = System.Double.Parse(row_rsQuery["sum_uso_agricola_superficie"].ToString());
									if (!tipo_usuario.Equals("propietario"))
										{
										supParcelaRiego=supParcelaRiego+(double)superficieUso;
										}
									break;
								case "Precario":
									superficieUso = System.Double.Parse(row_rsQuery["sum_uso_precario_superficie"].ToString());
									if (!tipo_usuario.Equals("propietario"))
										{
										supParcelaPrecario=supParcelaPrecario+(double)superficieUso;
										}
									break;
								}
							}
						}
					// Needs incpropietario, whose ORDER BY sorts by owner name before parcel, so
					// each owner's parcels follow a single sub-heading row spanning 6 columns.
					if (incpropietario && idPropietario!=idPropietarioProcesado)
						{
						idPropietarioProcesado = idPropietario;
						string nombrePropietario = row_rsQuery["ape1propietario"]+" "+row_rsQuery["ape2propietario"]+" "+row_rsQuery["nompropietario"];
						ArrayList propietario = new ArrayList();
						propietario.Add(pdf_documento.CrearDatosCelda(nombrePropietario,"",6));
						pdf_documento.CrearCeldasBordesAbajo(idTablaIncorporarPropietario,propietario);
						}
	
					// Cadastral id joins municipality code, polygon, parcel and subparcel with
					// dashes, so "30", "5", "120", "a" gives "30-5-120-a".
					string idCatastro =	row_rsQuery["codigo_catastral"].ToString()+"-"+row_rsQuery["poligono"].ToString()+"-"+row_rsQuery["parcela"].ToString()+"-"+row_rsQuery["subparcela"].ToString();
					pdf_documento.SetTamanyoFuenteMedia();
					ArrayList rowTablaIncorporarPropietario = new ArrayList();
					rowTablaIncorporarPropietario.Add(pdf_documento.CrearDatosCelda(row_rsQuery["muni_parcela"].ToString()));
					rowTablaIncorporarPropietario.Add(pdf_documento.CrearDatosCelda(row_rsQuery["paraje"].ToString()));
					rowTablaIncorporarPropietario.Add(pdf_documento.CrearDatosCelda(idCatastro));
					rowTablaIncorporarPropietario.Add(pdf_documento.CrearDatosCelda(supCatastral.ToString("#,0.0000",cultura)));
					rowTablaIncorporarPropietario.Add(pdf_documento.CrearDatosCelda(supRiego.ToString("#,0.0000",cultura)));
					rowTablaIncorporarPropietario.Add(pdf_documento.CrearDatosCelda(supPrecario.ToString("#,0.0000",cultura)));
				
					_logger.Debug("fin escribir parcela");
					pdf_documento.CrearCeldasSinBorde(idTablaIncorporarPropietario, rowTablaIncorporarPropietario);
					idParcelaProcesada = idParcelaActual;
					}
				else
					{ //como nos puede dar el caso que tenga más de un uso lo que cogemos.

					// A repeated row for an already written parcel only adds its use area to the
					// totals, and only when usos is off.
					if (!usos)
						{
						string tipoUso = row_rsQuery["tipouso"].ToString();
						double superficieUso=0;
								
						switch(tipoUso)
							{
							case "Agrícola":
								superficieUso = System.Double.Parse(row_rsQuery["sum_uso_agricola_superficie"].ToString());
								if (!tipo_usuario.Equals("propietario"))
									{
									supParcelaRiego=supParcelaRiego+(double)superficieUso;
									}
								break;
							case "Precario":
								superficieUso = System.Double.Parse(row_rsQuery["sum_uso_precario_superficie"].ToString());
								if (!tipo_usuario.Equals("propietario"))
									{
									supParcelaPrecario=supParcelaPrecario+(double)superficieUso;
									}
								break;
							}
						}
					}
					
				
				
		
				// When usos is on, this runs for every row of the current parcel, including the
				// first one just written. It adds a detail block showing the use type and area,
				// plus the tenant, water payer and expense payer, followed by a blank spacer row.
				if (usos && (idParcelaProcesada == idParcelaActual))
					{
						string tipoUso = row_rsQuery["tipouso"].ToString();
						double superficieUso=0;
								
						// Only "Agrícola" and "Precario" areas feed the totals; livestock,
						// industrial and urban show equivalent hectares but are not summed. Any
						// other type prints an area of 0.
						switch(tipoUso)
							{
							case "Agrícola":
								superficieUso = System.Double.Parse(row_rsQuery["sum_uso_agricola_superficie"].ToString());
								if (!tipo_usuario.Equals("propietario"))
									{
									supParcelaRiego=supParcelaRiego+(double)superficieUso;
									}
								break;
							case "Ganadero":
								superficieUso = System.Double.Parse(row_rsQuery["sum_uso_ganadero_hect_equiparadas"].ToString());
								break;
							case "Industrial":
								superficieUso = System.Double.Parse(row_rsQuery["sum_uso_industrial_hect_equiparadas"].ToString());
								break;
							case "Urbano":
								superficieUso = System.Double.Parse(row_rsQuery["sum_uso_urbano_hect_equiparadas"].ToString());
								break;
							case "Precario":
								superficieUso = System.Double.Parse(row_rsQuery["sum_uso_precario_superficie"].ToString());
								if (!tipo_usuario.Equals("propietario"))
									{
									supParcelaPrecario=supParcelaPrecario+(double)superficieUso;
									}
								break;							
							}
					string nombreUserArrendatario = row_rsQuery["userarrendatario_apellido1"].ToString()+
																							" "+row_rsQuery["userarrendatario_apellido2"].ToString()+
																							" "+row_rsQuery["userarrendatario_nombre"].ToString();
					
					string nombreUserAgua = row_rsQuery["useragua_apellido1"].ToString()+" "+row_rsQuery["useragua_apellido2"].ToString()+
																		" "+row_rsQuery["useragua_nombre"].ToString();
					
					string nombreUserGastos = row_rsQuery["usergastos_apellido1"].ToString()+" "+row_rsQuery["usergastos_apellido2"].ToString()+
																		" "+row_rsQuery["usergastos_nombre"].ToString();

					// Labels and names are stacked with line breaks, so each of the three roles
					// lines up with its name in the cell beside it.
					string cabeceraArrendatarioPagador = CabArrendatario+" \n"+CabPagadorAgua+" \n"+CabPagadorGastos;
					string Arrendatario_PagadorAguaGastos = nombreUserArrendatario+"\n"+nombreUserAgua+"\n"+nombreUserGastos;

					ArrayList rowTablaIncorporarPropietario = new ArrayList();
					rowTablaIncorporarPropietario.Add(pdf_documento.CrearDatosCelda(tipoUso+" ",superficieUso.ToString("#,0.0000",cultura),1,true));
					rowTablaIncorporarPropietario.Add(pdf_documento.CrearDatosCelda(cabeceraArrendatarioPagador, "",1,true));
					rowTablaIncorporarPropietario.Add(pdf_documento.CrearDatosCelda("", Arrendatario_PagadorAguaGastos,4,false));
					
					pdf_documento.PrimerasCeldasBordeArriba(idTablaIncorporarPropietario,rowTablaIncorporarPropietario);
					
					rowTablaIncorporarPropietario = new ArrayList();
					
					rowTablaIncorporarPropietario.Add(pdf_documento.CrearDatosCelda(" ","",7,false));
					
					pdf_documento.CrearCeldasSinBorde(idTablaIncorporarPropietario, rowTablaIncorporarPropietario);
					}
				}
			
			_logger.Debug("llamo a escribir usuario");	
			// With no rows nothing was written, so there is no user to finish, and the document
			// stays empty apart from its header.
			if (rsQuery.Count == 0)
				return;
			// The last user's section is finished here, because inside the loop a user is only
			// finished when the next one starts.
			writeTotalUsuario(idTablaUsuario, idTablaBanco, banco, numParcelas, supParcelaCatastral, supParcelaRiego, supParcelaPrecario);
			
			pdf_documento.CerrarTabla(idTablaIncorporarPropietario,1);
			if (!tipo_usuario.Equals("propietario"))
				{
				int notaPrecarioTabla;
				notaPrecarioTabla=pdf_documento.CrearTabla(1);
				ArrayList row_notaPrecario = new ArrayList();
				row_notaPrecario.Add(pdf_documento.CrearDatosCelda(" ",""));
				pdf_documento.CrearCeldasSinBorde(notaPrecarioTabla, row_notaPrecario);
				row_notaPrecario = new ArrayList();
				row_notaPrecario.Add(pdf_documento.CrearDatosCelda(" ",""));
				pdf_documento.CrearCeldasSinBorde(notaPrecarioTabla, row_notaPrecario);
				row_notaPrecario = new ArrayList();
				row_notaPrecario.Add(pdf_documento.CrearDatosCelda(notaPrecario,""));
				pdf_documento.CrearCeldasSinBorde(notaPrecarioTabla, row_notaPrecario);
				pdf_documento.CerrarTabla(notaPrecarioTabla);
				}
			}

		/// <summary>
		/// Builds and runs one SELECT through the inherited database object and stores the rows in
		/// rsQuery. Users are outer-joined to their active bank accounts, and parcels to their
		/// uses. Use areas are summed per user, parcel, account and use type, and per individual
		/// use when usos is on.
		/// </summary>
		private void recuperarDatosListado(bool usos, string tipo_usuario, bool incpropietario, string where, int idSector)
			{
			string sqlSelect;
			string groupBy;
			string orderBy;
			
			
			// *********************************************************
			// ******* sqlselect SELECT del SQL *****************************
			// sin usos	
			sqlSelect = "distinct usuario.id as idusuario, usuario.apellido1, usuario.apellido2, usuario.nombre,usuario.calle_numero,usuario.telefono,usuario.segundo_telefono,";
			// These columns are read by key in RellenarPdf through their aliases, so renaming an
			// alias means changing the matching key there.
			sqlSelect += " usuario.codigo_postal,usuario.votos,usuario.id_contable,usuario.codigo_usuario,usuario.nif, municipio_usuario.nombre as muni_user, provincia_usuario.nombre as prov_user,";
			sqlSelect += " municipio.codigo_catastral, municipio.nombre as muni_parcela, parcela.id as idparcela, parcela.id_catastro, parcela.poligono, parcela.parcela, parcela.subparcela, parcela.precario, parcela.sup_catastral, parcela.sup_riego,";
			sqlSelect += " parcela.sup_precario, provincia.nombre as prov_parcela, paraje.nombre as paraje, banco.nombre as nombrebanco, banco_usuario.id_banco, banco_usuario.sucursal, banco_usuario.iban,";
			sqlSelect += " banco_usuario.digito_control, banco_usuario.cuenta_corriente";
			if (incpropietario)
				{
				sqlSelect += ", propietario.id as idpropietario, propietario.apellido1 as ape1propietario, propietario.apellido2 as ape2propietario, propietario.nombre as nompropietario";
				}
			
			if (usos)
				{
				sqlSelect += ",uso.id as iduso";
				}
		
			//Estos campos se añaden siempre;
			sqlSelect += ",uso.id_parcela as id_parcela_uso, uso.tipo as tipouso,";
			// The sums are per group, so several uses of the same type on one parcel collapse into
			// one area when uso.id is not grouped.
			sqlSelect += "sum(uso_agricola.superficie), sum(uso_ganadero.hect_equiparadas), sum(uso_urbano.hect_equiparadas),";
			sqlSelect += "sum(uso_industrial.hect_equiparadas), sum(uso_precario.superficie), usuario_agua.apellido1 as useragua_apellido1, usuario_agua.apellido2 as useragua_apellido2,";
			sqlSelect += "usuario_agua.nombre as useragua_nombre, usuario_gastos.apellido1 as usergastos_apellido1, usuario_gastos.apellido2 as usergastos_apellido2,";
			sqlSelect += "usuario_gastos.nombre as usergastos_nombre,usuario_arrendatario.apellido1 as userarrendatario_apellido1,";
			sqlSelect += "usuario_arrendatario.apellido2 as userarrendatario_apellido2, usuario_arrendatario.nombre as userarrendatario_nombre";

			//Se comprueba el tipo de Usuario al que se le realiza el informe. AND
			string usoTablas="usuario left join (banco_usuario inner join banco_usuario_activo on banco_usuario.id = banco_usuario_activo.id_banco_usuario inner join banco on banco_usuario.id_banco = banco.id)";
			usoTablas += " on usuario.id = banco_usuario.id_usuario, paraje, municipio, municipio as municipio_usuario, provincia, provincia as provincia_usuario,";
			// The RIGHT JOIN keeps parcels that have no use at all, with every uso column null.
			usoTablas += " uso right join parcela on parcela.id = uso.id_parcela";
			usoTablas += " left join uso_agricola on uso.id = uso_agricola.id_uso left join uso_precario on uso.id = uso_precario.id_uso left join uso_ganadero on uso.id = uso_ganadero.id_uso";
			usoTablas += " left join uso_urbano on uso.id=uso_urbano.id_uso left join uso_industrial on uso.id = uso_industrial.id_uso";
			usoTablas += " left join usuario as usuario_agua on uso.id_usuario_agua = usuario_agua.id";
			usoTablas += " left join usuario as usuario_gastos on uso.id_usuario_gastos = usuario_gastos.id";
			usoTablas += " left join usuario as usuario_arrendatario on uso.id_usuario_arrendatario = usuario_arrendatario.id";
			//Para sacar solo los usos activos
			usoTablas += " left join uso_activo on uso.id = uso_activo.id_uso";
		
			if (incpropietario)
				{
				// The owner is added as a comma-joined table and tied to the parcel in the WHERE
				// clause below.
				usoTablas += " , usuario as propietario";
				}
		
			// The comma-joined tables are linked here; dropping any of these conditions would
			// multiply rows across whole tables.
			string condiciones = "usuario.id_municipio = municipio_usuario.id AND municipio_usuario.id_provincia = provincia_usuario.id AND parcela.id_paraje = paraje.id AND parcela.id_municipio = municipio.id AND municipio.id_provincia = provincia.id";
			
			// Sector 0 or below means no sector filter.
			if (idSector>0)
				{
				condiciones+=" AND parcela.id_sector = "+idSector;
				}

			// Every non-aggregated selected column must appear here, so a column added to the
			// SELECT must be added here too.
			groupBy = "usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre,usuario.calle_numero,usuario.telefono,usuario.segundo_telefono, usuario.codigo_postal,usuario.votos,usuario.id_contable,usuario.codigo_usuario,usuario.nif";
			groupBy +=",municipio_usuario.nombre, provincia_usuario.nombre, municipio.codigo_catastral, municipio.nombre,parcela.id, parcela.id_catastro, parcela.poligono, parcela.parcela, parcela.subparcela, parcela.precario, parcela.sup_catastral";
			groupBy +=",parcela.sup_riego, parcela.sup_precario, provincia.nombre, paraje.nombre, banco.nombre,banco_usuario.id_banco, banco_usuario.sucursal, banco_usuario.iban, banco_usuario.digito_control, banco_usuario.cuenta_corriente";
			groupBy +=",uso.id_parcela, uso.tipo, usuario_agua.apellido1, usuario_agua.apellido2, usuario_agua.nombre , usuario_gastos.apellido1 , usuario_gastos.apellido2, usuario_gastos.nombre ,usuario_arrendatario.apellido1";
			groupBy += ",usuario_arrendatario.apellido2,usuario_arrendatario.nombre";
			if (usos)
				{
				groupBy +=",uso.id";
				}
		
			if (incpropietario)
				{
				groupBy +=", propietario.id, propietario.apellido1, propietario.apellido2, propietario.nombre";
				}
		
			// Decides how a user is linked to a parcel: as owner through the parcel, or through a
			// role on one of its uses. Without usos, the use must also be active.
			switch (tipo_usuario) 
				{
				case "propietario":		
					condiciones+=" AND usuario.id = parcela.id_usuario_propietario";
					break;
				case "usuario_arrendatario":		
					if (!usos) 
						{
						condiciones+= " AND parcela.id = uso.id_parcela AND uso.id = uso_activo.id_uso AND uso.id_usuario_arrendatario = usuario.id";
						}
					else 
						{
						condiciones+= " AND uso.id_usuario_arrendatario = usuario.id";
						}
					break;
				case "usuario_agua":		
					if (!usos) condiciones+= " AND parcela.id = uso.id_parcela AND uso.id = uso_activo.id_uso AND uso.id_usuario_agua = usuario.id";
					else condiciones+= " AND uso.id_usuario_agua = usuario.id";
					break;
				case "usuario_gastos":		
					if (!usos) condiciones+= " AND parcela.id = uso.id_parcela AND uso.id = uso_activo.id_uso AND uso.id_usuario_gastos = usuario.id";
					else condiciones+= " AND uso.id_usuario_gastos = usuario.id";
					break;
				}
		
			if (incpropietario)
				{
				condiciones+=" AND propietario.id = parcela.id_usuario_propietario";
				}
		
			// A list of user ids separated by semicolons, joined with OR. "12; 40" becomes " AND (
			// usuario.id = 12 OR usuario.id = 40)". A piece that does not parse becomes
			// "usuario.id = 0".
			if (where.Length>0)
				{
				string []array_where;
				string condicionIdusuarios = " ";
				array_where = where.Split(';');
	
				condiciones +=" AND (";
				foreach (string valor in array_where)
					{
					long idValor;
					// Each id goes through long.TryParse and is written as a number, so raw text
					// from where never reaches the SQL.
					long.TryParse(valor.Trim(), out idValor);
					condiciones = condiciones + condicionIdusuarios + "usuario.id = "+idValor ;
					condicionIdusuarios = " OR ";
					}
				condiciones +=")";
				}
				
			// Keeps rows whose use is active, plus parcels with no use at all.
			condiciones+=" AND (NOT(uso_activo.id_uso is null) OR (uso.id is null))";
			//esta condiciones es para escoger los usos activos.
			
			orderBy= "usuario.apellido1, usuario.apellido2, usuario.nombre, parcela.id_catastro";
			// RellenarPdf starts a new section whenever idusuario changes between consecutive
			// rows, so this ordering is what keeps a user's rows together. With owners included,
			// it also groups a user's parcels by owner.
			if (incpropietario)
				{
				orderBy= "usuario.apellido1, usuario.apellido2, usuario.nombre, propietario.apellido1, propietario.apellido2, propietario.nombre, parcela.id_catastro";
				}
			database.SetSelect(sqlSelect);
			database.SetFrom(usoTablas,"","");
			database.SetWhere(condiciones);
			database.SetGroupBy(groupBy);
			database.SetOrderBy(orderBy);
			rsQuery = database.EjecutaSelect();
			}
		}
	}
