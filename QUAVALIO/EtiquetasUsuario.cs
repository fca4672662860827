using System;
using System.Collections;
using System.Globalization;
using QUAVALIO;
using log4net;
namespace QUAVALIO
{
	public class EtiquetasUsuario : CapaNegocioBase
	{
		/// <summary>
		/// Spanish culture object built in the constructor; nothing shown here reads it.
		/// </summary>
		private IFormatProvider cultura;
		/// <summary>
		/// Rows from the last query, each a Hashtable keyed by column alias. recuperarDatosListado
		/// fills it and RellenarPdf reads it, so the query must run before the PDF is filled.
		/// </summary>
		private ArrayList rsQuery;
		private Pdf pdf_documento;
		/// <summary>
		/// Full path of the PDF in the temp folder. nameFilePDF holds only the file name, and that
		/// name is what GenerarPdf returns.
		/// </summary>
		private string file_pdf;
		private string nameFilePDF;
		private static readonly ILog _logger = LogManager.GetLogger("EtiquetasUsuario");

		#region CONSTRUCTORES
		public EtiquetasUsuario()
		{
			this.cultura = new CultureInfo("es-ES", true);
			pdf_documento = new Pdf();
		}
		#endregion

		#region MÉTODOS PRIVADOS
		private void GenerarNombrePdf(string informe)
		{
			// A timestamp down to the second keeps successive reports from sharing a name, e.g.
			// EtiquetasUsuario31012024_142305.pdf.
			this.nameFilePDF = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf";
			this.file_pdf = Utilidades.GetPathTmp() + this.nameFilePDF;
			_logger.Info("Ya genero el nombre y antes de generar documento pdf " + this.file_pdf);
			this.pdf_documento.CrearPdfConMargenes(this.file_pdf, 0f, 0f, 5f / 3.53f, 5f / 3.53f);
			_logger.Info("Documento pdf creado en pdf_documento");
		}

		/// <param name="tipo_usuario">puede ser "propietario","arrendatario","agua" o "gastos"</param>
		/// <param name="size">puede ser 105,70 o 35</param>
		public string GenerarPdf(string tipo_usuario, string size, bool hojaCompletaUsuario, string opMunicipio, int idMunicipio, string where)
		{
			_logger.Debug("GenerarPdf Etiquetas de Usuario");
			// The document must be created, then opened, before any table is added and closed only
			// after filling, so this order of calls matters.
			this.GenerarNombrePdf("EtiquetasUsuario");
			_logger.Debug("Cabecera");
			_logger.Debug("Abrir pdf");
			this.pdf_documento.AbrirPdf();
			_logger.Debug("Recuperar Datos");
			if (!opMunicipio.Equals("todos"))
			{
				where = "";
			}
			this.recuperarDatosListado(tipo_usuario, opMunicipio, idMunicipio, where);
			_logger.Debug("Rellenar Pdf");
			this.RellenarPdf(size, hojaCompletaUsuario);
			_logger.Debug("Cerrar Pdf");
			this.pdf_documento.CerrarPdf();
			_logger.Debug("Devolver nombre de fichero");
			return this.nameFilePDF;
		}
		/// <param name="size">puede ser 105,70 o 35</param>
		private void RellenarPdf(string size, bool hojaCompleta)
		{
			// numEtiquetas is how many times each user is repeated: once, or a whole sheet when
			// hojaCompleta is set. numEtiquetasTabla is the number of labels per row.
			int tabla = 0;
			int numEtiquetas = 1;
			int numEtiquetasTabla = 2;
			float[] ancho_columnas_Tabla;
			Hashtable rsAux;
			ArrayList datosCelda = new ArrayList();
			ArrayList alineacionColumnas = new ArrayList();
			alineacionColumnas.Add("izquierda");
			alineacionColumnas.Add("izquerda");
			// Size "105" gives two columns and 16 copies per full sheet. Any other size value
			// gives three columns and 24 copies.
			if (size.Equals("105"))
			{
				tabla = this.pdf_documento.CrearTabla(2);
				ancho_columnas_Tabla = new float[2] { 50f, 50f };
				this.pdf_documento.setAnchoDeColumnasTabla(tabla, ancho_columnas_Tabla);
				if (hojaCompleta)
					numEtiquetas = 16;
			}
			else
			{
				tabla = this.pdf_documento.CrearTabla(3);
				ancho_columnas_Tabla = new float[3] { 33.3333F, 33.3333F, 33.3333F };
				this.pdf_documento.setAnchoDeColumnasTabla(tabla, ancho_columnas_Tabla);
				alineacionColumnas.Add("izquerda");
				numEtiquetasTabla = 3;
				if (hojaCompleta)
					numEtiquetas = 24;
			}
			this.pdf_documento.setAltoCeldaDefectoTabla(tabla, 370f / 3.53f);
			this.pdf_documento.SetAlignTabla(tabla, alineacionColumnas);
			this.pdf_documento.SetLeftPaddingCell(100f / 3.53f);
			int elemento = 0;
			for (int index = 0; index < rsQuery.Count; index++)
			{
				rsAux = (Hashtable)this.rsQuery[index];
				_logger.Debug("Valor index " + index.ToString() + " Valor elemento " + elemento.ToString());
				for (int indexInt = 0; indexInt < numEtiquetas; indexInt++)
				{
					_logger.Debug("Valor index " + index.ToString() + " Valor elemento " + elemento.ToString() + " Valor indexInt " + indexInt.ToString());
					// The buffered row is written only when the next label begins a new row. This
					// means the last row is never written inside the loop and is left for the
					// final call below.
					if (elemento > 0 && elemento % numEtiquetasTabla == 0)
					{
						this.pdf_documento.CrearCeldasSinBorde(tabla,datosCelda);
						datosCelda = new ArrayList();
					}

					string nombre = rsAux["apellido1"].ToString() + " " + rsAux["apellido2"].ToString() + " " + rsAux["nombre"].ToString() + "\n";
					string direccion = rsAux["calle_numero"].ToString() + "\n";
					string municipio = rsAux["codigo_postal"].ToString() + " " + rsAux["muni_user"].ToString() +
							" " + "(" + rsAux["prov_user"].ToString() + ")" + "\n";
					// The leading blank lines push the name, street and
					// postcode/municipality/province block down inside the label cell.
					string usuario = "\n\n\n" + nombre + direccion + municipio;
					datosCelda.Add(pdf_documento.CrearDatosCelda(usuario));
					elemento++;
				}
			}
			// añadimos confeti
			int resto = elemento % numEtiquetasTabla;
			_logger.Debug("VALOR DE RESTO " + resto.ToString());
			if (resto != 0)
			{
				for (int index = 0; index < numEtiquetasTabla - resto; index++)
				{
					datosCelda.Add(pdf_documento.CrearDatosCelda(" "));
				}
			}
			//añadimos lo que nos quede en un buffer a la tabla
			this.pdf_documento.CrearCeldasSinBorde(tabla, datosCelda);
			this.pdf_documento.CerrarTabla(tabla);
		}

		private void recuperarDatosListado(string tipo_usuario, string opMunicipio, int idMunicipio, string where)
		{
			// DISTINCT makes a user appear once even when several parcels or active uses match
			// them.
			string select = "distinct usuario.id as idusuario, usuario.apellido1, usuario.apellido2, usuario.nombre,usuario.calle_numero,";
			select += " usuario.codigo_postal, municipio_usuario.nombre as muni_user, provincia_usuario.nombre as prov_user";
			string from = "usuario, municipio, municipio as municipio_usuario, provincia, provincia as provincia_usuario, parcela";
			string whereString = " usuario.id_municipio = municipio_usuario.id";
			whereString += " AND municipio_usuario.id_provincia = provincia_usuario.id";
			whereString += " AND parcela.id_municipio = municipio.id";
			whereString += "\tAND municipio.id_provincia = provincia.id";
			// idMunicipio is an int, so concatenating it can only add a number to the SQL.
			if (opMunicipio.Equals("solo"))
			{
				whereString += " AND usuario.id_municipio = " + idMunicipio;
			}
			else if (opMunicipio.Equals("excluir"))
			{
				whereString += " AND usuario.id_municipio <> " + idMunicipio;
			}

			// Each tenant, water or expenses type joins the user through the matching uso column
			// and keeps only uses listed in uso_activo. Any other value adds no join for the user.
			switch (tipo_usuario)
			{
				case "propietario":
					whereString += " AND usuario.id = parcela.id_usuario_propietario";
					break;
				case "arrendatario":
					from += ",uso,uso_activo";
					whereString += " AND uso.id_usuario_arrendatario = usuario.id AND uso.id = uso_activo.id_uso AND parcela.id = uso.id_parcela";
					break;
				case "agua":
					from += ",uso,uso_activo";
					whereString += " AND uso.id_usuario_agua = usuario.id AND uso.id = uso_activo.id_uso AND parcela.id = uso.id_parcela";
					break;
				case "gastos":
					from += ",uso,uso_activo";
					whereString += " AND uso.id_usuario_gastos = usuario.id AND uso.id = uso_activo.id_uso AND parcela.id = uso.id_parcela";
					break;
				default:
					break;
			}
			// Builds an OR group of ids, for example "12; x;7" becomes " AND ( usuario.id = 12 OR
			// 1 = 0 OR usuario.id = 7)". A token that does not parse, including an empty one from
			// a trailing ";", becomes 1 = 0, which matches nothing.
			if (where.Length > 0)
			{
				string[] arrayUsuarios = where.Split(';');
				string str = " ";
				whereString += " AND (";
				foreach (string s_id_usuario in arrayUsuarios)
				{
					long id_usuario;
					if (long.TryParse(s_id_usuario.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id_usuario))
						whereString += str + "usuario.id = " + id_usuario.ToString(CultureInfo.InvariantCulture);
					else
						whereString += str + "1 = 0";
					str = " OR ";
				}
				whereString += ")";
			}
			string order_by = "usuario.apellido1, usuario.apellido2, usuario.nombre";

			// These calls go to the inherited database object; EjecutaSelect then runs the query
			// and its rows replace rsQuery.
			database.SetSelect(select);
			database.SetFrom(from, "", "");
			database.SetWhere(whereString);
			database.SetOrderBy(order_by);

			this.rsQuery = database.EjecutaSelect();
		}
		#endregion
	}
}
