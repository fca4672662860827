/*
 * Builds a PDF report of parcel uses grouped by paraje, optionally limited to one user, and
 * returns the path of the temporary file it wrote. The constructor reads every caption from an XML
 * string file in Spanish and creates the Pdf writer the class uses throughout. GenerarPdf walks
 * every paraje and its parcels and asks CompruebaUsuarioUso which uses to keep. Each kept use
 * becomes a seven-cell row through GetFilaUsoParcela, which also adds the use's area into
 * per-paraje and overall totals held in fields. After each paraje, CrearTablaUsos prints one table
 * per use kind, and a closing summary prints the overall count and totals.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

namespace QUAVALIO
{
	/// <summary>
	/// Counters and totals live in instance fields shared by GenerarPdf and GetFilaUsoParcela, so
	/// the helpers give correct figures only when called in the order GenerarPdf uses.
	/// </summary>
	public class InformeParajeParcelasUsos:CapaNegocioBase
	{
		#region Campos de clase
		/// <summary>
		/// Captions stay empty until the constructor fills them from the XML file.
		/// </summary>
		private string CabTituloPrincipal = "";
		private string CabTitulo = "";
		private string CabComunidad = "";
		private string CabParaje = "";
		private string CabNumParcela = "";
		private string CabSupUsoTitulo = "";
		private string CabCodigoMunicicipio = "";
		private string CabUsuario = "";
		private string CabPoligono = "";
		private string CabParcela = "";
		private string CabSubparcela = "";
		private string CabSupCat = "";
		private string CabSupUso = "";
		private string CabUsoAgricola = "";
		private string CabUsoGanadero = "";
		private string CabUsoIndustrial = "";
		private string CabUsoUrbano = "";
		private string CabTextoUso = "";
		private string CabResumen = "";
		private string CabNParajes = "";
		private string CabNUsos = "";
		private string CabSupUsos = "";
		private string CabSupUsoAgricola = "";
		private string CabSupUsoIndustrial = "";
		private string CabSupUsoGanadero = "";
		private string CabSupUsoUrbano = "";
		private string CabTituloFecha = "";
		private string CabHa = "";
		
		/// <summary>
		/// Single writer for the whole report: tables are opened, filled and closed on it in
		/// sequence between AbrirPdf and CerrarPdf.
		/// </summary>
		private Pdf					pdf_documento;
		/// <summary>
		/// Per-paraje area totals, zeroed at the start of each paraje and printed in that paraje's
		/// header and table titles.
		/// </summary>
		private double SupUsosAgricolasParaje = 0;
		private double	SupUsosGanaderosParaje = 0;
		private double	SupUsosIndustrialesParaje = 0;
		private	double		SupUsosUrbanosParaje = 0;
		/// <summary>
		/// Overall area totals across all parajes, read only by the closing summary.
		/// </summary>
		private	double		SupUsosAgricolas = 0;
		private	double		SupUsosGanaderos = 0;
		private	double		SupUsosIndustriales = 0;
		private	double		SupUsosUrbanos = 0;
		/// <summary>
		/// NumParcelasParaje counts parcels in the current paraje that gave at least one row;
		/// NumUsos counts rows over the whole report.
		/// </summary>
		private int NumParcelasParaje = 0;
		private int NumUsos = 0;
		#endregion
		
		#region Constructores de clase
		public InformeParajeParcelasUsos()
		{
			// All captions come from this one file and the fixed language code, so every report is
			// labelled in Spanish.
			string fichero_xml = "InformeParajeParcelasUsos.xml";
			string lang = "es";
			CabTituloPrincipal		= Utilidades.GetCadenaXml(fichero_xml,lang,"CabTituloPrincipal");
			CabTitulo				= Utilidades.GetCadenaXml(fichero_xml,lang,"CabTitulo");
			CabComunidad			= Utilidades.GetCadenaXml(fichero_xml,lang,"CabComunidad");
			CabParaje				= Utilidades.GetCadenaXml(fichero_xml,lang,"CabParaje");
			CabNumParcela			= Utilidades.GetCadenaXml(fichero_xml,lang,"CabNumParcela");
			CabSupUsoTitulo			= Utilidades.GetCadenaXml(fichero_xml,lang,"CabSupUsoTitulo");		
			CabCodigoMunicicipio	= Utilidades.GetCadenaXml(fichero_xml,lang,"CabCodigoMunicipio");
			CabUsuario				= Utilidades.GetCadenaXml(fichero_xml,lang,"CabUsuario");
			CabPoligono				= Utilidades.GetCadenaXml(fichero_xml,lang,"CabPoligono");
			CabParcela				= Utilidades.GetCadenaXml(fichero_xml,lang,"CabParcela");
			CabSubparcela			= Utilidades.GetCadenaXml(fichero_xml,lang,"CabSubparcela");
			CabSupCat				= Utilidades.GetCadenaXml(fichero_xml,lang,"CabSubCat");
			CabSupUso				= Utilidades.GetCadenaXml(fichero_xml,lang,"CabSubUso");
			CabUsoAgricola			= Utilidades.GetCadenaXml(fichero_xml,lang,"CabUsoAgricola");
			CabUsoGanadero			= Utilidades.GetCadenaXml(fichero_xml,lang,"CabUsoGanadero");
			CabUsoIndustrial		= Utilidades.GetCadenaXml(fichero_xml,lang,"CabUsoIndustrial");
			CabUsoUrbano			= Utilidades.GetCadenaXml(fichero_xml,lang,"CabUsoUrbano");
			CabTextoUso				= Utilidades.GetCadenaXml(fichero_xml,lang,"CabTextoUso");
			CabResumen				= Utilidades.GetCadenaXml(fichero_xml,lang,"CabResumen");
			CabNParajes				= Utilidades.GetCadenaXml(fichero_xml,lang,"CabNParajes");
			CabNUsos				= Utilidades.GetCadenaXml(fichero_xml,lang,"CabNUsos");
			CabSupUsos				= Utilidades.GetCadenaXml(fichero_xml,lang,"CabSupUsos");
			CabSupUsoAgricola		= Utilidades.GetCadenaXml(fichero_xml,lang,"CabSupUsoAgricola");
			CabSupUsoIndustrial		= Utilidades.GetCadenaXml(fichero_xml,lang,"CabSupUsoIndustrial");
			CabSupUsoGanadero		= Utilidades.GetCadenaXml(fichero_xml,lang,"CabSupUsoGanadero");
			CabSupUsoUrbano			= Utilidades.GetCadenaXml(fichero_xml,lang,"CabSupUsoUrbano");
			CabTituloFecha			= Utilidades.GetCadenaXml(fichero_xml,lang,"CabTituloFecha");
			CabHa					= Utilidades.GetCadenaXml(fichero_xml,lang,"CabHa");
			pdf_documento		= new Pdf();
		}
		#endregion
		
		/// <summary>
		/// Decides whether a use belongs in the report for the requested user. It returns true when
		/// no user is given, false for an unknown tipo_usuario with a user given, and otherwise
		/// compares the matching user on the use.
		/// </summary>
		private bool CompruebaUsuarioUso(Uso uso, string tipo_usuario, string id_usuario)
		{
			bool incluir = false;
			// An empty id_usuario means no filter: every use is included whatever tipo_usuario
			// says.
			if (id_usuario.Length == 0)
			{
				incluir = true;
			}else	
				switch (tipo_usuario)
				{
					// Usuario propietario
					case "propietario":
						// Every use passes here because the owner filter is applied per parcel in
						// GenerarPdf, before the uses are looked at.
						incluir = true;
						break;
					case "agua":
						// The comparison is on text, so id 42 matches "42" but not "042" or " 42".
						if (uso.GetUsuarioAgua().GetId().ToString() == id_usuario)
						{
							incluir = true;
						}
						break;
					case "arrendatario":
						if (uso.GetUsuarioArrendatario().GetId().ToString() == id_usuario)
						{
							incluir = true;
						}
						break;
					case "gastos":
						if (uso.GetUsuarioGastos().GetId().ToString() == id_usuario)
						{
							incluir = true;
						}
						break;
				}
			return incluir;
		}
		/// <summary>
		/// Formats a name as "Apellido1 Apellido2, Nombre", used for the user cell of each row.
		/// </summary>
		private string GetApellidosNombre(Usuario usuario)
		{
			return usuario.GetApellido1() + " " + usuario.GetApellido2() + ", " +
					usuario.GetNombre();
		}
		
		/// <summary>
		/// The owner is taken from the parcel, while the water, tenant and expenses users come from
		/// the use itself. An unrecognised tipo_usuario gives an empty cell.
		/// </summary>
		private string GetUsuarioUsoParcela(Uso uso, Parcela parcela, string tipo_usuario)
		{
			switch(tipo_usuario)
			{
				case "propietario":
					return GetApellidosNombre(parcela.GetUsuarioPropietario());
				case "agua":
					return GetApellidosNombre(uso.GetUsuarioAgua());
				case "arrendatario":
					return GetApellidosNombre(uso.GetUsuarioArrendatario());
				case "gastos":
					return GetApellidosNombre(uso.GetUsuarioGastos());
			}
			return "";
		}
		
		/// <summary>
		/// Builds one report row and, as a side effect, adds the use's area into the per-paraje and
		/// overall totals for its kind.
		/// </summary>
		private ArrayList GetFilaUsoParcela(Parcela parcela, Uso uso, string tipo_usuario, string tipo_uso)
		{
			double sup_uso = 0;
			// NumUsos goes up once per use row. NumParcelasParaje is counted once per parcel in
			// GenerarPdf, which uses NumParcelasParaje > 0 to decide whether the area is printed at all.
			NumUsos++;
			ArrayList array_row = new ArrayList();
			Municipio municipio = new Municipio();
			municipio.LoadMunicipio(parcela.GetMunicipio());
			// Row cells by index: 0 municipality code and name, 1 user, 2 polygon, 3 parcel, 4
			// subparcel, 5 cadastral area, 6 use area. CrearTablaUsos reads them in that order.
			array_row.Add(municipio.GetCodCatastral() +" "+ municipio.GetNombre());
			array_row.Add(GetUsuarioUsoParcela(uso,parcela,tipo_usuario));
			array_row.Add(parcela.GetPoligono());
			array_row.Add(parcela.GetParcela());
			array_row.Add(parcela.GetSubparcela());
			array_row.Add(parcela.GetSupCatastral());
			
			// tipo_uso must match the runtime type of uso, or the cast throws. An unknown tipo_uso
			// leaves sup_uso at 0 but still returns and counts the row.
			switch (tipo_uso)
			{
				case "agricola":
					// Agricultural uses contribute their real area, the other kinds their
					// equivalent hectares. Reading Value throws if the nullable value is empty.
					sup_uso = ((UsoAgricola)uso).GetSuperficie().Value;
					SupUsosAgricolasParaje = SupUsosAgricolasParaje + sup_uso;
					SupUsosAgricolas = SupUsosAgricolas + sup_uso;
					break;
				case "ganadero":
					sup_uso = ((UsoGanadero)uso).GetHectareasEquiparadas().Value;
					SupUsosGanaderosParaje = SupUsosGanaderosParaje + sup_uso;
					SupUsosGanaderos = SupUsosGanaderos + sup_uso;
					break;
				case "industrial":
					sup_uso = ((UsoIndustrial)uso).GetHectareasEquiparadas().Value;
					SupUsosIndustrialesParaje = SupUsosIndustrialesParaje + sup_uso;
					SupUsosIndustriales = SupUsosIndustriales + sup_uso;
					break;
				case "urbano":
					sup_uso = ((UsoUrbano)uso).GetHectareasEquiparadas().Value;
					SupUsosUrbanosParaje = SupUsosUrbanosParaje + sup_uso;
					SupUsosUrbanos = SupUsosUrbanos + sup_uso;
					break;
			}
			array_row.Add(sup_uso);
			return array_row;
		}
		
		/// <summary>
		/// Prints one use kind: a one-column title row with the caption and total, then a
		/// seven-column table with a header and one line per row. An empty list prints nothing, not
		/// even the title.
		/// </summary>
		private void CrearTablaUsos(ArrayList array_usos, string CabUso, string Sup)
		{
			if (array_usos.Count > 0)
			{
				int tabla = pdf_documento.CrearTabla(1);
				ArrayList array_datos = new ArrayList();
				// Sup is already formatted text, so a total of 2.5 shows as "2.5" plus the hectare
				// caption, with the decimal separator taken from the current culture.
				array_datos.Add(pdf_documento.CrearDatosCelda(CabUso,Sup + " " + CabHa));
				pdf_documento.CrearCeldasSinBorde(tabla,array_datos);
				pdf_documento.CerrarTabla(tabla);
		
				// Seven columns to match the seven cells GetFilaUsoParcela builds. Three header
				// labels here are literal strings rather than XML captions.
				tabla = pdf_documento.CrearTabla(7);
				array_datos = new ArrayList();
		
				array_datos.Add(pdf_documento.CrearDatosCelda("Codigo Municipio",""));
				array_datos.Add(pdf_documento.CrearDatosCelda(CabUsuario,""));
				array_datos.Add(pdf_documento.CrearDatosCelda(CabPoligono,""));
				array_datos.Add(pdf_documento.CrearDatosCelda(CabParcela,""));
				array_datos.Add(pdf_documento.CrearDatosCelda(CabSubparcela,""));
				array_datos.Add(pdf_documento.CrearDatosCelda("Sup. Cat",""));
				array_datos.Add(pdf_documento.CrearDatosCelda("Sup Uso",""));
				pdf_documento.CrearCeldasSinBorde(tabla,array_datos);
		
				for (int pos = 0 ; pos < array_usos.Count ; pos++)
				{
					ArrayList uso = (ArrayList)array_usos[pos];
					array_datos = new ArrayList();
					array_datos.Add(pdf_documento.CrearDatosCelda(uso[0]));
					array_datos.Add(pdf_documento.CrearDatosCelda(uso[1]));
					array_datos.Add(pdf_documento.CrearDatosCelda(uso[2]));
					array_datos.Add(pdf_documento.CrearDatosCelda(uso[3]));
					array_datos.Add(pdf_documento.CrearDatosCelda(uso[4]));
					array_datos.Add(pdf_documento.CrearDatosCelda(uso[5]));
					array_datos.Add(pdf_documento.CrearDatosCelda(uso[6]));
					pdf_documento.CrearCeldasSinBorde(tabla,array_datos);
				}
				pdf_documento.CerrarTabla(tabla);
			}
		}
		
		/// <summary>
		/// Writes the whole report and returns the path of the new PDF. An empty id_usuario reports
		/// every use; otherwise tipo_usuario selects which user on the parcel or use must match.
		/// </summary>
		public string GenerarPdf(string id_usuario, string tipo_usuario)
		{
			System.Random aleatorio = new System.Random(Guid.NewGuid().GetHashCode());
			// A random number, seeded apart for each call, keeps concurrent reports from sharing a
			// file name.
			int random = aleatorio.Next();
			// The file goes to the temporary folder with a random number in its name, and the
			// caller receives this path.
			string path_salida = Utilidades.GetPathTmp() + "TmpParajeParcelasUso" + random + ".pdf";
			pdf_documento.CrearPdf(path_salida);
			pdf_documento.AbrirPdf();
			
			Comunidad comunidad = new Comunidad();
			comunidad.LoadComunidad();
			
			int tabla_cabezera = pdf_documento.CrearTabla(3);
			ArrayList array_datos_cabezera = new ArrayList();
			array_datos_cabezera.Add(pdf_documento.CrearDatosCelda("",CabTituloPrincipal, 4));
			pdf_documento.CrearCeldasSinBorde(tabla_cabezera,array_datos_cabezera);
			pdf_documento.CerrarTabla(tabla_cabezera);
			
			// Coger todos los parajes
			ListaParajes lista_parajes = new ListaParajes();
			// Loads every paraje with no filter. Each paraje then triggers its own parcel query.
			lista_parajes.SetFrom("paraje","","");
			lista_parajes.EjecutaSelect();
			Paraje[] parajes = lista_parajes.LoadParajes();
			
			// Tabla de usuarios
			ArrayList array_usos_agricolas = new ArrayList();
			ArrayList array_usos_ganaderos = new ArrayList();
			ArrayList array_usos_industriales = new ArrayList();
			ArrayList array_usos_urbanos = new ArrayList();
			bool comprue;
			// NumUsos is zeroed per call so the summary counts only this report's rows.
			NumUsos = 0;
			foreach (Paraje paraje in parajes)
			{
				// Per-paraje counters restart here, so the header printed below reflects this
				// paraje alone.
				NumParcelasParaje = 0;
				SupUsosAgricolasParaje = 0;
				SupUsosGanaderosParaje = 0;
				SupUsosIndustrialesParaje = 0;
				SupUsosUrbanosParaje = 0;
				ListaParcelas lista_parcelas = new ListaParcelas();
				lista_parcelas.SetFrom("parcela","","");
				// The filter is built by concatenating the paraje id into the WHERE text.
				lista_parcelas.SetWhere("id_paraje = " + paraje.GetId());
				lista_parcelas.EjecutaSelect();
				Parcela[] parcelas = lista_parcelas.LoadParcelas();
				if (parcelas == null) continue; // a place without parcels (the list gives null)
				// Fresh lists per paraje, so each paraje's tables hold only its own rows.
				array_usos_agricolas = new ArrayList();
				array_usos_industriales = new ArrayList();
				array_usos_ganaderos = new ArrayList();
				array_usos_urbanos = new ArrayList();
				foreach (Parcela parcela in parcelas)
				{
					// Called on each parcel before its use lists are read.
					parcela.GenerarUsos();
					// Taking NumUsos before the uses are processed lets the check below tell
					// whether this parcel added any row. The condition that follows skips a parcel
					// only when a user id is given, tipo_usuario is "propietario" and the parcel's
					// owner id differs. For example, id "7" with owner 9 is skipped, while the
					// same id with tipo "agua" is not.
					int usos_antes = NumUsos;
					// Si se ha pedido informe de propietario y este no es el de la parcela se salta la parcela
					if(!(id_usuario.Length != 0 && tipo_usuario == "propietario" &&
						(tipo_usuario != "propietario" ||
						parcela.GetUsuarioPropietario().GetId().ToString() != id_usuario))
						)
					{
						// Tabla de usos agricolas
						foreach(UsoAgricola uso in parcela.GetUsosAgricolas())
						{
							// Uses are collected in the order agricultural, industrial, livestock,
							// urban, but each goes to its own list, so this order does not affect
							// the printed order.
							comprue = CompruebaUsuarioUso(uso, tipo_usuario, id_usuario);
							if (comprue)
							{
								array_usos_agricolas.Add(GetFilaUsoParcela(parcela, uso, tipo_usuario,"agricola"));
							}
						}
						// Tabla de usos industriales
						foreach(UsoIndustrial uso in parcela.GetUsosIndustriales())
						{
							comprue = CompruebaUsuarioUso(uso, tipo_usuario, id_usuario);
							if (comprue)
							{
								array_usos_industriales.Add(GetFilaUsoParcela(parcela, uso, tipo_usuario,"industrial"));
							}
						}
						// Tabla de usos ganaderos
						foreach(UsoGanadero uso in parcela.GetUsosGanaderos())
						{
							comprue = CompruebaUsuarioUso(uso, tipo_usuario, id_usuario);
							if (comprue)
							{
								array_usos_ganaderos.Add(GetFilaUsoParcela(parcela, uso, tipo_usuario,"ganadero"));
							}
						}
						// Tabla de usos urbanos
						foreach(UsoUrbano uso in parcela.GetUsosUrbanos())
						{
							comprue = CompruebaUsuarioUso(uso, tipo_usuario, id_usuario);
							if (comprue)
							{
								array_usos_urbanos.Add(GetFilaUsoParcela(parcela, uso, tipo_usuario,"urbano"));
							}
						}
					}
					// A parcel counts once however many rows it added: NumUsos going from 5 to 7
					// adds 1 to NumParcelasParaje, while a parcel with no kept use adds nothing.
					if (NumUsos > usos_antes)
					{
						NumParcelasParaje ++;
					}
				}
				
				// Si existen parcelas para este paraje
				if (NumParcelasParaje > 0)
				{
				
					// A paraje is printed only if some parcel gave a row. Parajes with no parcels
					// or no matching uses leave no trace in the PDF.
					tabla_cabezera = pdf_documento.CrearTabla(2);
					array_datos_cabezera = new ArrayList();
					array_datos_cabezera.Add(pdf_documento.CrearDatosCelda(CabTitulo,""));
					array_datos_cabezera.Add(pdf_documento.CrearDatosCelda(CabComunidad,comunidad.GetNombre()));
					pdf_documento.CrearCeldasSinBorde(tabla_cabezera,array_datos_cabezera);
					pdf_documento.CerrarTabla(tabla_cabezera);
		
		
					tabla_cabezera = pdf_documento.CrearTabla(3);
					array_datos_cabezera = new ArrayList();
					array_datos_cabezera.Add(pdf_documento.CrearDatosCelda(CabParaje, paraje.GetNombre()));
					array_datos_cabezera.Add(pdf_documento.CrearDatosCelda(CabNumParcela, NumParcelasParaje));
					// The header area is the sum of the four per-paraje totals. For example, 2.5
					// agricultural plus 1.5 urban gives 4, followed by the hectare caption.
					array_datos_cabezera.Add(pdf_documento.CrearDatosCelda(CabSupUsoTitulo, SupUsosAgricolasParaje + SupUsosGanaderosParaje + SupUsosIndustrialesParaje + SupUsosUrbanosParaje + " " + CabHa));
					pdf_documento.CrearCeldasSinBorde(tabla_cabezera,array_datos_cabezera);
					pdf_documento.CerrarTabla(tabla_cabezera);
					
					
					// Tables print in the order agricultural, livestock, industrial, urban. Each
					// title uses that kind's per-paraje total.
					CrearTablaUsos(array_usos_agricolas, CabUsoAgricola, SupUsosAgricolasParaje.ToString());
					CrearTablaUsos(array_usos_ganaderos, CabUsoGanadero, SupUsosGanaderosParaje.ToString());
					CrearTablaUsos(array_usos_industriales, CabUsoIndustrial, SupUsosIndustrialesParaje.ToString());
					CrearTablaUsos(array_usos_urbanos, CabUsoUrbano, SupUsosUrbanosParaje.ToString());
					// Each printed paraje ends with a page break, so the summary starts on a new
					// page after the last one.
					pdf_documento.NuevaPagina();
				}
			}
			
			// Four-column summary: a heading row, then four rows, each pairing a caption with its
			// value.
			int tabla_footer = pdf_documento.CrearTabla(4);
			ArrayList array_datos_footer = new ArrayList();
			array_datos_footer.Add(pdf_documento.CrearDatosCelda(CabResumen, "",4));
			pdf_documento.CrearCeldasSinBorde(tabla_footer,array_datos_footer);
			
			array_datos_footer = new ArrayList();
			array_datos_footer.Add(pdf_documento.CrearDatosCelda(CabNParajes, ""));
			array_datos_footer.Add(pdf_documento.CrearDatosCelda("", ""));
			array_datos_footer.Add(pdf_documento.CrearDatosCelda(CabSupUsoIndustrial, ""));
			array_datos_footer.Add(pdf_documento.CrearDatosCelda(SupUsosIndustriales, ""));
			pdf_documento.CrearCeldasSinBorde(tabla_footer,array_datos_footer);
		
			array_datos_footer = new ArrayList();
			array_datos_footer.Add(pdf_documento.CrearDatosCelda(CabNUsos, ""));
			array_datos_footer.Add(pdf_documento.CrearDatosCelda(NumUsos, ""));
			array_datos_footer.Add(pdf_documento.CrearDatosCelda(CabSupUsoGanadero, ""));
			array_datos_footer.Add(pdf_documento.CrearDatosCelda(SupUsosGanaderos, ""));
			pdf_documento.CrearCeldasSinBorde(tabla_footer,array_datos_footer);
		
			array_datos_footer = new ArrayList();
			array_datos_footer.Add(pdf_documento.CrearDatosCelda(CabSupUsos, ""));
			// Total area is the sum of the four overall kind totals collected by
			// GetFilaUsoParcela.
			array_datos_footer.Add(pdf_documento.CrearDatosCelda(SupUsosAgricolas + SupUsosGanaderos + SupUsosIndustriales + SupUsosUrbanos, ""));
			array_datos_footer.Add(pdf_documento.CrearDatosCelda(CabSupUsoUrbano, ""));
			array_datos_footer.Add(pdf_documento.CrearDatosCelda(SupUsosUrbanos, ""));
			pdf_documento.CrearCeldasSinBorde(tabla_footer,array_datos_footer);
		
			array_datos_footer = new ArrayList();
			array_datos_footer.Add(pdf_documento.CrearDatosCelda(CabSupUsoAgricola, ""));
			array_datos_footer.Add(pdf_documento.CrearDatosCelda(SupUsosAgricolas, ""));
			array_datos_footer.Add(pdf_documento.CrearDatosCelda("", ""));
			array_datos_footer.Add(pdf_documento.CrearDatosCelda("", ""));
			pdf_documento.CrearCeldasSinBorde(tabla_footer,array_datos_footer);
		
			pdf_documento.CerrarTabla(tabla_footer);
			
			// The file is closed before its path is returned, so the caller gets a finished
			// document.
			pdf_documento.CerrarPdf();
			
			return path_salida;
		}
	}
}
