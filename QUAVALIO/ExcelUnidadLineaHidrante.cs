/*
 * Builds a spreadsheet that lists each management unit, hydraulic line and hydrant with the users
 * linked to it, their flow and surface figures, and optionally their meter readings. GenerarXls
 * runs the steps in order. GenerarNombreExcel creates the workbook object and a timestamped name,
 * one of two query methods loads rows into rsQuery, and the matching fill method writes a heading
 * row and one row per record before the file is saved. The detailed path lists every active use
 * with its plot data, while the grouped path sums agricultural and precarious surface per hydrant
 * and user. Column headings come from an XML resource read once in the constructor, and
 * recuperarWhereTipoUsuario picks the user role that links users to uses in both queries.
 */
using System;
using System.Collections;
using System.Xml.Xsl;
using System.Xml.XPath;
using log4net;

namespace QUAVALIO
{
	///<summary>
	///
	///Current Class : <B>ExcelUnidadLineaHidrante</B>
	///Description   : Clase para crear un xls de unidad, linea hidraulica e hidrante
	///Date          : Sept/2010
	///
	///</summary>
	///
	public class ExcelUnidadLineaHidrante: CapaNegocioBase
	{
		private static readonly ILog _logger = LogManager.GetLogger("ExcelUnidadLineaHidrante");
		/// <summary>
		/// Column headings, each read in the constructor from ExcelUnidadLineaHidrante.xml under
		/// the key that matches the field name; the fill methods write them into the heading row.
		/// </summary>
		private string CabUnidad;
		private string CabLinea;
		private string CabHidrante;
		private string CabUsuario;
		private string CabMunicipio;
		private string CabPoligono;
		private string CabParcela;
		private string CabSubParcela;
		private string CabSupCatastral;
		private string CabSupRiego;
		private string CabSupPrecario;
		private string CabCodCatastralMunicipio;
		private string CabIdCatastro;
		private string CabTipoUso;
		private string CabSupAgr;
		private string CabSupPre;
		private string CabContadorActivo;
		private string CabFechaBaja;
		private string CabNumLectura;
		private string CabLecturaContador;
		private string CabSuperficie;
		private string CabSupGa;
		private string CabSupInd;
		private string CabSupUrb;
		/// <summary>
		/// nameFileXls is the bare file name that GenerarXls returns, while file_xls is that name
		/// prefixed with the temporary folder path and is the full path given to the workbook.
		/// </summary>
		private string nameFileXls;
		private string file_xls;
		/// <summary>
		/// Created anew by GenerarNombreExcel for each report, so that method has to run before any
		/// AddSheet, AddCellData or SaveExcelFile call.
		/// </summary>
		private UtilidadesExcel xls_document;
		private IFormatProvider cultura;
		/// <summary>
		/// Rows from the last query, each a Hashtable keyed by column alias; set by recuperarDatos
		/// or recuperarDatosAgrupados and read by the matching fill method.
		/// </summary>
		private ArrayList rsQuery;

		public ExcelUnidadLineaHidrante()
		{
			// Language and culture are fixed to Spanish, so headings are always loaded for "es"
			// whatever the caller's locale.
			string idioma = "es";
			cultura = new System.Globalization.CultureInfo("es-ES", true);
			string xmlFichero= "ExcelUnidadLineaHidrante.xml";
			// En el constructor incializamos Cabeceras
			this.CabUnidad = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabUnidad");
			this.CabLinea = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabLinea");
			this.CabHidrante = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabHidrante");
			this.CabUsuario = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabUsuario");
			this.CabMunicipio = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabMunicipio");
			this.CabPoligono = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabPoligono");
			this.CabParcela = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabParcela");
			this.CabSubParcela = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabSubParcela");
			this.CabSupCatastral= Utilidades.GetCadenaXml(xmlFichero,idioma,"CabSupCatastral");
			this.CabSupRiego = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabSupRiego");
			this.CabSupPrecario = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabSupPrecario");
			this.CabCodCatastralMunicipio = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabCodCatastralMunicipio");
			this.CabIdCatastro = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabIdCatastro");
			this.CabTipoUso = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabTipoUso");
			this.CabSupAgr = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabSupAgr");
			this.CabSupPre = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabSupPre");
			this.CabContadorActivo = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabContadorActivo");
			this.CabFechaBaja = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabFechaBaja");
			this.CabNumLectura = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabNumLectura");
			this.CabLecturaContador = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabLecturaContador");
			this.CabSuperficie = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabSuperficie");
			this.CabSupGa = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabSupGa");
			this.CabSupInd = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabSupInd");
			this.CabSupUrb = Utilidades.GetCadenaXml(xmlFichero,idioma,"CabSupUrb");

		}

		/// <summary>
		/// Joins the prefix, a ddMMyyyy_HHmmss timestamp and .xlsx, then starts a new workbook
		/// bound to the full temporary path. The timestamp resolves only to the second, so two
		/// reports with the same prefix made in the same second get the same name.
		/// </summary>
		private void GenerarNombreExcel(string informe)
		{
			nameFileXls=informe+System.DateTime.Now.ToString("ddMMyyyy_HHmmss")+".xlsx";
			this.file_xls=Utilidades.GetPathTmp()+nameFileXls;

			_logger.Info("Ya genero el nombre y antes de generar documento xls " + file_xls);

			xls_document = new UtilidadesExcel();

			xls_document.SetNameFileXls(file_xls);

			_logger.Info("Documento pdf creado en pdf_documento");
		}

		/// <summary>
		/// Produces the report and returns only the file name, not the path, so callers must
		/// combine it with the temporary folder to reach the file. A NivelInfo of exactly "uso"
		/// selects the per-use detail, and any other value selects the grouped summary. A null
		/// NivelInfo throws at the Equals call.
		/// </summary>
		public  string GenerarXls (bool incluirLecturas, string tipoUsuario, string NivelInfo)
		{
			_logger.Debug("GenerarXls ExcelUnidadLineaHidrante");
			// Must come first because it creates xls_document, which the AddSheet call below
			// dereferences.
			GenerarNombreExcel("ExcelUnidadLineaHidrante");

			xls_document.AddSheet("UnidadLineaHidrante");

			_logger.Debug("Recuperar Datos");

			// Each query method is paired with its own fill method because they share the column
			// aliases stored in the rsQuery rows; the detailed fill reads keys such as
			// supcatastral that the grouped query never selects.
			if(NivelInfo.Equals("uso"))
			{
				this.recuperarDatos(incluirLecturas, tipoUsuario);

				_logger.Debug("Rellenar Xls");
				this.RellenarXls(incluirLecturas);
			}
			else
			{
				this.recuperarDatosAgrupados(incluirLecturas, tipoUsuario);

				this.RellenarXlsAgrupado(incluirLecturas);
			}
			_logger.Debug("Cerrar Xls");
			// Runs only after every row is written. A parse exception in a fill method propagates
			// out of GenerarXls, and this save is skipped.
			xls_document.SaveExcelFile();

			_logger.Debug("Devolver nombre de fichero");
			return nameFileXls;
		}

		/// <summary>
		/// Writes the grouped layout: six fixed columns, plus the four reading columns 6 to 9 when
		/// incluirLecturas is set, matching the extra fields that recuperarDatosAgrupados selects
		/// in that case.
		/// </summary>
		private void RellenarXlsAgrupado(bool incluirLecturas)
		{
			// Headings go in row 1 and data starts in row 2; heading cells pass true as the fourth
			// argument and data cells pass false.
			int fila=1;

			_logger.Debug("Cabeceras");
			xls_document.AddCellData(0, fila,CabUnidad , true);
			xls_document.AddCellData(1, fila,CabLinea , true);
			xls_document.AddCellData(2, fila,CabHidrante , true);
			xls_document.AddCellData(3, fila,"l/s" , true);
			xls_document.AddCellData(4, fila,CabUsuario , true);
			xls_document.AddCellData(5, fila,CabSuperficie , true);
			if(incluirLecturas)
			{
				xls_document.AddCellData(6, fila,CabContadorActivo , true);
				xls_document.AddCellData(7, fila,CabFechaBaja , true);
				xls_document.AddCellData(8, fila,CabNumLectura , true);
				xls_document.AddCellData(9, fila,CabLecturaContador , true);
			}
			fila ++;

			Hashtable dr;
			string unidad, linea, hidrante, usuario;
			double superficie, caudal;
			bool activo;
			int numLectura;
			long lecturaCont;
			DateTime fechaBaja;

			_logger.Debug("Antes bucle");
			for(int cont=0;cont<rsQuery.Count;cont++)
			{
				dr = (Hashtable) rsQuery[cont];

				unidad = dr["unidad"].ToString();
				linea = dr["linea"].ToString();
				hidrante = dr["hidrante"].ToString();
				// The full name is first surname, second surname and forename joined by single
				// spaces, so an empty second surname leaves two adjacent spaces between the other
				// parts.
				usuario = dr["apellido1"].ToString()+" "+dr["apellido2"].ToString()+" "+dr["nombreusuario"].ToString();
				superficie = 0;
				// The query already coalesces the summed surface to 0, and this check also turns
				// an empty string into 0 instead of letting double.Parse throw.
				if(dr["superficie"].ToString().Length > 0)
					superficie = double.Parse(dr["superficie"].ToString());
				// The stored caudal_maximo is scaled by 1000 for the column headed l/s; for
				// example, 0.025 becomes 25 and is shown as 25.00 by the "#,0.00" format.
				caudal = double.Parse(dr["caudal_maximo"].ToString())*1000;

				xls_document.AddCellData(0, fila,unidad , false);
				xls_document.AddCellData(1, fila, linea , false);
				xls_document.AddCellData(2, fila,hidrante , false);
				xls_document.AddCellData(3, fila, caudal , false, "#,0.00");
				xls_document.AddCellData(4, fila,usuario , false );
				xls_document.AddCellData(5, fila, superficie , false, "#,0.0000");

				if(incluirLecturas)
				{
					// These fields exist only when the query included readings, so they are read
					// only inside this branch. Boolean.Parse accepts True or False in any letter
					// case and throws on any other text.
					activo = Boolean.Parse(dr["activo"].ToString()); 
					numLectura = int.Parse(dr["numero_lectura"].ToString());
					lecturaCont = long.Parse(dr["lectura_contador"].ToString());
					xls_document.AddCellData(6, fila, activo.ToString() , false );

					// A meter with no drop date leaves its date cell unwritten, while the reading
					// number and value in columns 8 and 9 are still filled.
					if (dr["fecha_baja"].ToString().Length > 0)
					{
						fechaBaja = DateTime.Parse(dr["fecha_baja"].ToString());
						xls_document.AddCellData(7, fila, fechaBaja.ToShortDateString() ,false );
					}

					// Readings use the "#,0" format, so they show as whole numbers with thousands
					// separators, for example 12345 as 12,345.
					xls_document.AddCellData(8, fila, numLectura, false , "#,0" );
					xls_document.AddCellData(9, fila, (double) lecturaCont, false, "#,0" );
				}

				fila ++;
			}
		}

		/// <summary>
		/// Writes the per-use layout: twenty fixed columns running from unit to urban equivalent
		/// surface, with readings at 20 to 23 when requested. Heading and data column indices must
		/// stay aligned when a column is added or moved.
		/// </summary>
		private void RellenarXls(bool incluirLecturas)
		{
			int fila=1;

			_logger.Debug("Cabeceras");
			xls_document.AddCellData(0, fila,CabUnidad , true);
			xls_document.AddCellData(1, fila,CabLinea , true);
			xls_document.AddCellData(2, fila,CabHidrante , true);
			xls_document.AddCellData(3, fila,"l/s" , true);
			xls_document.AddCellData(4, fila,CabUsuario , true);
			xls_document.AddCellData(5, fila,CabMunicipio , true);
			xls_document.AddCellData(6, fila,CabCodCatastralMunicipio , true);
			xls_document.AddCellData(7, fila,CabPoligono , true);
			xls_document.AddCellData(8, fila,CabParcela , true);
			xls_document.AddCellData(9, fila,CabSubParcela , true);
			xls_document.AddCellData(10, fila,CabSupCatastral , true);
			xls_document.AddCellData(11, fila,CabSupRiego , true);
			xls_document.AddCellData(12, fila,CabSupPrecario , true);
			xls_document.AddCellData(13, fila,CabIdCatastro , true);
			xls_document.AddCellData(14, fila,CabTipoUso , true);
			xls_document.AddCellData(15, fila,CabSupAgr , true);
			xls_document.AddCellData(16, fila,CabSupPre , true);
			xls_document.AddCellData(17, fila,CabSupGa , true);
			xls_document.AddCellData(18, fila,CabSupInd , true);
			xls_document.AddCellData(19, fila,CabSupUrb , true);
			if(incluirLecturas)
			{
				xls_document.AddCellData(20, fila,CabContadorActivo , true);
				xls_document.AddCellData(21, fila,CabFechaBaja , true);
				xls_document.AddCellData(22, fila,CabNumLectura , true);
				xls_document.AddCellData(23, fila,CabLecturaContador , true);
			}
			fila ++;

			Hashtable dr;
			string unidad, linea, hidrante, usuario;
			string municipio, codCatastral, idCatastral, tipo;
			string poligono, parcela, subparcela;
			double supCatastral, supRiego, supPrecario, caudal;
			double supAgr, supPre, supGa, supInd, supUrb;
			bool activo;
			int numLectura;
			long lecturaCont;
			DateTime fechaBaja;

			_logger.Debug("Antes bucle");
			for(int cont=0;cont<rsQuery.Count;cont++)
			{
				dr = (Hashtable) rsQuery[cont];

				unidad = dr["unidad"].ToString();
				linea = dr["linea"].ToString();
				hidrante = dr["hidrante"].ToString();
				// Built the same way as in the grouped layout, from both surnames and the forename
				// separated by spaces.
				usuario = dr["apellido1"].ToString()+" "+dr["apellido2"].ToString()+" "+dr["nombreusuario"].ToString();
				municipio = dr["municipio"].ToString();
				codCatastral = dr["codcatastral"].ToString();
				poligono = dr["poligono"].ToString();
				parcela = dr["parcela"].ToString();
				subparcela = dr["subparcela"].ToString();
				// The three plot surfaces and the flow are parsed with no empty check, so an empty
				// value here throws FormatException and stops the whole report.
				supCatastral = double.Parse(dr["supcatastral"].ToString());
				supRiego = double.Parse(dr["supriego"].ToString());
				supPrecario = double.Parse(dr["supprecario"].ToString());
				caudal = double.Parse(dr["caudal_maximo"].ToString())*1000;
				idCatastral = dr["idcatastro"].ToString();
				tipo = dr["tipo"].ToString();

				// The five use-type surfaces come from left joins, so a row usually has values in
				// only some of them. Each starts at 0 and is parsed only when its text is
				// non-empty, so a use with only an agricultural record shows 0 in the other four
				// columns.
				supAgr = 0;
				supPre = 0;
				supGa = 0;
				supInd = 0;
				supUrb = 0;
				if(dr["supagr"].ToString().Length > 0)
					supAgr = double.Parse(dr["supagr"].ToString());
				if(dr["suppre"].ToString().Length > 0)
					supPre = double.Parse(dr["suppre"].ToString());
				if(dr["supga"].ToString().Length > 0)
					supGa = double.Parse(dr["supga"].ToString());
				if(dr["supind"].ToString().Length > 0)
					supInd = double.Parse(dr["supind"].ToString());
				if(dr["supurb"].ToString().Length > 0)
					supUrb = double.Parse(dr["supurb"].ToString());

				xls_document.AddCellData(0, fila,unidad , false);
				xls_document.AddCellData(1, fila, linea , false);
				xls_document.AddCellData(2, fila,hidrante , false);
				xls_document.AddCellData(3, fila, caudal , false, "#,0.00");
				xls_document.AddCellData(4, fila,usuario , false );
				xls_document.AddCellData(5, fila, municipio , false );
				xls_document.AddCellData(6, fila,codCatastral , false );
				xls_document.AddCellData(7, fila, poligono , false );
				xls_document.AddCellData(8, fila,parcela , false );
				xls_document.AddCellData(9, fila,subparcela , false );
				xls_document.AddCellData(10, fila,supCatastral , false, "#,0.0000" );
				xls_document.AddCellData(11, fila, supRiego , false, "#,0.0000" );
				xls_document.AddCellData(12, fila,supPrecario , false, "#,0.0000" );
				xls_document.AddCellData(13, fila,idCatastral , false );
				xls_document.AddCellData(14, fila,tipo , false );
				xls_document.AddCellData(15, fila,supAgr , false, "#,0.0000" );
				xls_document.AddCellData(16, fila, supPre , false, "#,0.0000" );
				xls_document.AddCellData(17, fila, supGa , false, "#,0.0000");
				xls_document.AddCellData(18, fila, supInd , false, "#,0.0000");
				xls_document.AddCellData(19, fila, supUrb , false, "#,0.0000");

				if(incluirLecturas)
				{
					// As in the grouped layout, these columns are read only when readings were
					// selected, and a missing drop date leaves column 21 unwritten.
					activo = Boolean.Parse(dr["activo"].ToString()); 
					numLectura = int.Parse(dr["numero_lectura"].ToString());
					lecturaCont = long.Parse(dr["lectura_contador"].ToString());
					xls_document.AddCellData(20, fila, activo.ToString() , false );

					if (dr["fecha_baja"].ToString().Length > 0)
					{
						fechaBaja = DateTime.Parse(dr["fecha_baja"].ToString());
						xls_document.AddCellData(21, fila, fechaBaja.ToShortDateString() ,false );
					}

					xls_document.AddCellData(22, fila, numLectura , false , "#,0" );
					xls_document.AddCellData(23, fila, (double) lecturaCont, false, "#,0" );
				}

				fila ++;
			}
		}

		/// <summary>
		/// Builds the grouped query as one complete SQL string with its own keywords. resultado
		/// lists the same aliases, in SELECT order, that RellenarXlsAgrupado reads as Hashtable
		/// keys, so the two lists should be changed together.
		/// </summary>
		private void recuperarDatosAgrupados(bool incluirLecturas, string tipoUsuario)
		{
			// Consulta para sacar la unidad, la linea, el hidrante y la superficie sumando las hectareas
			string camposUnidades = "SELECT unidad_gestion.nombre as unidad, unidad_gestion.id as idunidad, linea_hidraulica.id as idlinea, linea_hidraulica.nombre as linea, punto_hidrante.nombre as hidrante, punto_hidrante.caudal_maximo,";
			camposUnidades += "usuario.id as idusuario, usuario.apellido1 as apellido1 ,usuario.apellido2 as apellido2 ,usuario.nombre as nombreusuario,";
			// COALESCE turns each empty sum into 0, so a group with 2.5 agricultural hectares and
			// no precarious records gives 2.5 + 0 = 2.5 instead of null.
			camposUnidades += "COALESCE(SUM(uso_agricola.superficie),0) + COALESCE(SUM(uso_precario.superficie),0) as superficie";
			string camposLecturas = ",contador_punto_hidrante.activo, contador_punto_hidrante.fecha_baja, lectura_punto_hidrante.numero_lectura, lectura_punto_hidrante.lectura_contador";
			// The inner join to uso_activo keeps only uses listed there, while the left joins keep
			// uses that have no agricultural or precarious record.
			string camposFrom = " FROM unidad_gestion, linea_hidraulica, secundario_linea, secundario_toma, punto_hidrante, rel_hidrante_parcela, parcela, municipio, provincia, usuario, uso inner join uso_activo on uso.id = uso_activo.id_uso left join uso_agricola on uso.id = uso_agricola.id_uso left join uso_precario on uso.id = uso_precario.id_uso";
			string fromLecturas = ",contador_punto_hidrante, lectura_punto_hidrante";
			string camposWhere =" WHERE unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			camposWhere += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND";
			camposWhere += " secundario_linea.id = secundario_toma.id_secundario_linea AND";
			camposWhere += " secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND";
			camposWhere += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
			camposWhere += " rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante AND";
			camposWhere += " parcela.id = uso.id_parcela AND";
			camposWhere += " municipio.id = parcela.id_municipio AND";
			camposWhere += " municipio.id_provincia = provincia.id AND";
			// Each fixed condition ends in AND so the role condition returned by
			// recuperarWhereTipoUsuario completes the clause. cpsLect starts with its own AND so
			// it can be appended after that condition.
			camposWhere += " " + this.recuperarWhereTipoUsuario(tipoUsuario);
			string cpsLect =" AND punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante AND contador_punto_hidrante.id = lectura_punto_hidrante.id_contador_punto_hidrante";  
			// Lists every non-aggregated selected column, since standard SQL rejects a grouped
			// query that selects a column missing from GROUP BY; a new selected column needs a
			// matching entry here.
			string camposGroupBy = " GROUP BY unidad_gestion.nombre, unidad_gestion.id, linea_hidraulica.id, linea_hidraulica.nombre, punto_hidrante.nombre, usuario.id, usuario.apellido1 ,usuario.apellido2, usuario.nombre, punto_hidrante.caudal_maximo";
			string camposGroupByLecturas = ",contador_punto_hidrante.activo, contador_punto_hidrante.fecha_baja, lectura_punto_hidrante.numero_lectura, lectura_punto_hidrante.lectura_contador";
			string camposOrderBy=" ORDER BY unidad_gestion.nombre, linea_hidraulica.nombre, punto_hidrante.nombre, usuario.apellido1, usuario.apellido2, usuario.nombre";
			string resultado = "unidad, idunidad, idlinea, linea, hidrante, caudal_maximo, idusuario, apellido1, apellido2, nombreusuario, superficie";
			string resLecturas = ",activo,fecha_baja,numero_lectura,lectura_contador";
			// With readings included, the reading columns join the grouping, so a hydrant and user
			// appear once for each distinct reading row.
			if(incluirLecturas)
			{
				camposUnidades+= camposLecturas;
				camposFrom+= fromLecturas;
				camposWhere += cpsLect;
				camposGroupBy+= camposGroupByLecturas;
				resultado += resLecturas;
			}

			// Clauses are concatenated in the order SQL requires: select list, FROM, WHERE, GROUP
			// BY, ORDER BY.
			string stringSeleccion = camposUnidades + camposFrom + camposWhere + camposGroupBy + camposOrderBy;

			rsQuery = database.EjecutaSelect(stringSeleccion,resultado);
		}

		/// <summary>
		/// Builds the detailed query as separate fragments without the SELECT, FROM, WHERE or ORDER
		/// BY keywords and passes them to the inherited database object. It returns one row per
		/// active use joined to its hydrant, user and plot, with no aggregation.
		/// </summary>
		private void recuperarDatos(bool incluirLecturas, string tipoUsuario)
		{
			string camposUnidades = "unidad_gestion.nombre as unidad, unidad_gestion.id as idunidad, linea_hidraulica.id as idlinea, linea_hidraulica.nombre as linea, punto_hidrante.nombre as hidrante, punto_hidrante.caudal_maximo,";
			camposUnidades += "usuario.id as idusuario, usuario.apellido1 as apellido1 ,usuario.apellido2 as apellido2 ,usuario.nombre as nombreusuario, municipio.nombre as municipio, parcela.poligono as poligono,";
			camposUnidades += "parcela.parcela as parcela, parcela.subparcela as subparcela, parcela.sup_catastral as supcatastral, parcela.sup_riego as supriego, parcela.sup_precario as supprecario,";
			camposUnidades += "municipio.codigo_catastral as codcatastral, parcela.id_catastro as idcatastro, uso.tipo, uso_agricola.superficie as supagr, uso_precario.superficie as suppre,";
			// Livestock, industrial and urban uses supply their equivalent hectares under the
			// supga, supind and supurb aliases that RellenarXls reads.
			camposUnidades += "uso_ganadero.hect_equiparadas as supga, uso_industrial.hect_equiparadas as supind,uso_urbano.hect_equiparadas as supurb";
			string camposLecturas = ",contador_punto_hidrante.activo, contador_punto_hidrante.fecha_baja, lectura_punto_hidrante.numero_lectura, lectura_punto_hidrante.lectura_contador";
			string camposFrom = " unidad_gestion, linea_hidraulica, secundario_linea, secundario_toma, punto_hidrante, rel_hidrante_parcela, parcela, municipio, provincia, usuario, uso inner join uso_activo on uso.id = uso_activo.id_uso left join uso_agricola on uso.id = uso_agricola.id_uso left join uso_precario on uso.id = uso_precario.id_uso";
			// Left joins keep a use that has no livestock, industrial or urban record; RellenarXls
			// turns those empty values into 0.
			camposFrom += " left join uso_ganadero on uso.id = uso_ganadero.id_uso left join uso_industrial on uso.id = uso_industrial.id_uso left join uso_urbano on uso.id = uso_urbano.id_uso";
			string fromLecturas = ",contador_punto_hidrante, lectura_punto_hidrante";
			string camposWhere ="unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND";
			camposWhere += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND";
			camposWhere += " secundario_linea.id = secundario_toma.id_secundario_linea AND";
			camposWhere += " secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND";
			camposWhere += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
			camposWhere += " rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante AND";
			camposWhere += " parcela.id = uso.id_parcela AND";
			camposWhere += " municipio.id = parcela.id_municipio AND";
			camposWhere += " municipio.id_provincia = provincia.id AND";
			camposWhere += " " + this.recuperarWhereTipoUsuario(tipoUsuario);
			string cpsLect =" AND punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante AND contador_punto_hidrante.id = lectura_punto_hidrante.id_contador_punto_hidrante";  
			// The ordering ends with parcela.id_catastro, so plots under the same hydrant and user
			// are listed in cadastral id order.
			string camposOrderBy="unidad_gestion.nombre, linea_hidraulica.nombre, punto_hidrante.nombre, usuario.apellido1, usuario.apellido2, usuario.nombre, parcela.id_catastro";
			if(incluirLecturas)
			{
				camposUnidades+= camposLecturas;
				camposFrom+= fromLecturas;
				// Unlike the grouped query, no GROUP BY is needed here, so readings only add
				// columns and their join condition.
				camposWhere += cpsLect;
			}

			database.SetSelect(camposUnidades);
			database.SetFrom(camposFrom,"","");
			database.SetWhere(camposWhere);
			database.SetOrderBy(camposOrderBy);

			rsQuery = database.EjecutaSelect();
		}

		/// <summary>
		/// Maps the user role to the uso column that links a use to a user. "usuario_agua" and
		/// "usuario_gastos" select their own columns, and any other value falls back to the tenant
		/// column. A null tipoUsuario throws at the first Equals.
		/// </summary>
		private string recuperarWhereTipoUsuario(string tipoUsuario)
		{
			if (tipoUsuario.Equals("usuario_agua"))
			{
				return "usuario.id = uso.id_usuario_agua";
			}
			else if (tipoUsuario.Equals("usuario_gastos"))
			{
				return "usuario.id = uso.id_usuario_gastos";
			}
			else
				return "usuario.id = uso.id_usuario_arrendatario";
		}
	}
}
