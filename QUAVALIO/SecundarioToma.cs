/*
 * Loads, edits, saves and deletes one intake record: a secundario_toma row keyed by the id of its
 * secundario_linea base row, plus in-memory lists of intake meters and hydrant points. Size,
 * decimal and range limits are read once from SecundarioToma_conf.xml into static fields that
 * every instance shares, and the setters check values against them. Loading goes Clean → base load
 * → query → EscribirAtributos, which also pulls the meters and hydrants from the database. Saving
 * writes the base row first, then this row, then the children. The shared database builder has its
 * select, from and where set again before each query, so these steps must run one after another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using log4net;

namespace QUAVALIO
{
	[System.Serializable()]
	public class SecundarioToma : SecundarioLinea, System.Runtime.Serialization.ISerializable
	{
		/// <summary>
		/// Exact number of rows SeleccionarFila accepts; a query by primary id returning zero or
		/// several rows is treated as a data integrity failure.
		/// </summary>
		private const int filas_seleccionadas = 1;

		/// <summary>
		/// Hydrant points owned by this intake. EscribirAtributos fills it from the database,
		/// AddPuntoHidrante appends to it, and InsertarPuntosHidrantes saves its entries under
		/// A_Id.
		/// </summary>
		private ArrayList ListaPuntosHidrantes = new ArrayList();
		/// <summary>
		/// Holds indexes into ListaPuntosHidrantes, not objects, for the hydrants whose save failed
		/// in the last InsertarPuntosHidrantes pass. It is cleared at the start of each pass.
		/// </summary>
		private ArrayList ListaPuntosHidrantesFallados = new ArrayList();
		/// <summary>
		/// Meters of this intake, in load or add order. GetContadores copies it into an array, and
		/// InsertarContadores saves only the entries flagged active.
		/// </summary>
		private ArrayList ListaContadores = new ArrayList();
		/// <summary>
		/// Indexes into ListaContadores of the active meters whose save failed in the last
		/// InsertarContadores pass.
		/// </summary>
		private ArrayList ListaContadoresFallados = new ArrayList();

		private static readonly ILog _logger = log4net.LogManager.GetLogger("SecundarioToma");
		
		/* descripcion */
		private static int? A_descripcion_tamanyo = null;
		/// <summary>
		/// Maximum length for the description string, shared by all instances. It is filled once by
		/// InitParameters, and SetDescripcion rejects every value while it is null.
		/// </summary>
		private string A_nombreTelecontrol = "";
		
		/* nombre_telecontrol */
		private static int? A_nombreTelecontrol_tamanyo = null;
		/// <summary>
		/// Maximum length for the telecontrol name. SetNombreTelecontrol rejects any name while
		/// this is still null.
		/// </summary>
		private string A_FormaCalculo = "";
		
		/* FormaCalculo */
		private static int? A_FormaCalculo_tamanyo = null;
		/// <summary>
		/// Maximum length for the calculation mode. Unlike the other sizes, a null value here lets
		/// SetFormaCalculo accept any length.
		/// </summary>
		private double? A_caudalMaximo = null;
		
		/* caudal_maximo */
		private static int? A_caudalMaximo_pDecimal = null;
		/// <summary>
		/// Decimal digits and total size passed to Utilidades.ComprobarFormatoNumerico when
		/// SetCaudalMaximo validates a value.
		/// </summary>
		private static int? A_caudalMaximo_tamanyo = null;
		/// <summary>
		/// Lower bound is inclusive and upper bound is exclusive for SetCaudalMaximo. If either
		/// bound is null, the lifted comparison is false and every non-null value is rejected.
		/// </summary>
		private static int? A_caudalMaximo_rInferior = null;
		private static int? A_caudalMaximo_rSuperior = null;
		private double? A_presionMaxima = null;
		
		/* presion_maxima */
		private static int? A_presionMaxima_pDecimal = null;
		/// <summary>
		/// Size, decimals and half-open range used by SetPresionMaxima, following the same rules as
		/// the caudal_maximo limits.
		/// </summary>
		private static int? A_presionMaxima_tamanyo = null;
		private static int? A_presionMaxima_rInferior = null;
		private static int? A_presionMaxima_rSuperior = null;
		private double? A_presionNominal = null;
		
		/* presion_nominal */
		private static int? A_presionNominal_pDecimal = null;
		/// <summary>
		/// Size, decimals and half-open range used by SetPresionNominal, following the same rules
		/// as the caudal_maximo limits.
		/// </summary>
		private static int? A_presionNominal_tamanyo = null;
		private static int? A_presionNominal_rInferior = null;
		private static int? A_presionNominal_rSuperior = null;
		/// <summary>
		/// These three flags go into the SQL text through bool.ToString, so they appear as True or
		/// False in the generated statements.
		/// </summary>
		private bool A_contador = false;
		
		private bool A_limitadorCaudal = false;
		
		private bool A_reguladorPresion = false;
		
		private string A_descripcion = "";

		/// <summary>
		/// Static guard so the XML limits are read only by the first instance constructed. Later
		/// instances reuse the same static values and only reload the base denomination.
		/// </summary>
		private static bool check_init = false;

		public SecundarioToma() {
			// Runs on every construction, so each new object reloads the base denomination from
			// the XML file even after the limits are cached.
			InitParameters();
		}

		/**
		 * Inicializacion de los parametros obtenidos de la base de datos 
		 */

		private void InitParameters() {
			// The denomination is set on every call, but the block below reads the fifteen limits
			// only once per process, because check_init stays true after the first run.
			string strFich = "SecundarioToma_conf.xml";
			base.SetElementoSecundario(Utilidades.GetCadenaXml(strFich,"elemento_secundario","denominacion"));
			if(!check_init) {
				A_nombreTelecontrol_tamanyo = Utilidades.GetVariableXml(strFich,"nombre_telecontrol","tamanyo");
				A_descripcion_tamanyo = Utilidades.GetVariableXml(strFich,"descripcion","tamanyo");
				A_FormaCalculo_tamanyo = Utilidades.GetVariableXml(strFich,"forma_calculo","tamanyo");
				A_caudalMaximo_tamanyo = Utilidades.GetVariableXml(strFich,"caudal_maximo","tamanyo");
				A_caudalMaximo_pDecimal = Utilidades.GetVariableXml(strFich,"caudal_maximo","parteDecimal");
				A_caudalMaximo_rInferior = Utilidades.GetVariableXml(strFich,"caudal_maximo","rangoInferior");
				A_caudalMaximo_rSuperior = Utilidades.GetVariableXml(strFich,"caudal_maximo","rangoSuperior");
				A_presionMaxima_tamanyo = Utilidades.GetVariableXml(strFich,"presion_maxima","tamanyo");
				A_presionMaxima_pDecimal = Utilidades.GetVariableXml(strFich,"presion_maxima","parteDecimal");
				A_presionMaxima_rInferior = Utilidades.GetVariableXml(strFich,"presion_maxima","rangoInferior");
				A_presionMaxima_rSuperior = Utilidades.GetVariableXml(strFich,"presion_maxima","rangoSuperior");
				A_presionNominal_tamanyo = Utilidades.GetVariableXml(strFich,"presion_nominal","tamanyo");
				A_presionNominal_pDecimal = Utilidades.GetVariableXml(strFich,"presion_nominal","parteDecimal");
				A_presionNominal_rInferior = Utilidades.GetVariableXml(strFich,"presion_nominal","rangoInferior");
				A_presionNominal_rSuperior = Utilidades.GetVariableXml(strFich,"presion_nominal","rangoSuperior");
				check_init = true;
			}
		}
		
		/*
		 * Cargar el elemento secundario toma con una id determinada de la base de datos.
		 * Comprobar si existe.
		 * @param int? : id elemento
		 * @return bool: true correcta, false fallo 
		 */
		public bool LoadSecundarioToma(int? id)
		{
			// Order matters here: Clean empties the child lists and the error list first, so a
			// reused object does not keep meters or hydrants from an earlier load.
			_logger.Debug("Entro en LoadSecundarioToma " );
			CleanSecundarioToma();	
			_logger.Debug("Limpio el elemento por si ya tiene datos" );
		
			ArrayList ms;

			if(id!=null) {
				_logger.Debug("Parametro id tiene valor " +id.Value.ToString() );
				// The base row must load before this row is read. A null id returns code 4, a base
				// failure code 1, a missing row code 3, and a row that cannot be written code 2.
				if(!(base.LoadSecundarioLinea(id))) {
					_logger.Debug("NO se ha podido cargar Secundario Linea " ); 
					err.SetCodigo("SecundarioToma-LoadSecundarioToma-int?-1");
					return false;
				}else {
					_logger.Debug("Bien cargado Secundario Linea " ); 
					// Existe runs the same query as ConsultaBD, so an existing row is selected
					// twice. The second result is the one passed to SeleccionarFila.
					if(Existe(id)) {
						_logger.Debug("Existe en BD secundario toma con ese id " +id.Value.ToString() ); 
						ms = ConsultaBD(id); 
						_logger.Debug("Recuperado los datos de secundario toma con ese id " +id.Value.ToString() ); 
						if(SeleccionarFila(ms)) {
							_logger.Debug("Escribo los atributos en el objeto " ); 
							return true;
						}else {
							_logger.Debug("ERROR al escribir los atributos en el objeto " ); 
							err.SetCodigo("SecundarioToma-LoadSecundarioToma-int?-2");
							return false;
						}
					}else {
						_logger.Debug("ERROR al cargar secundatio toma, no existe id " +id.Value.ToString() ); 
						err.SetCodigo("SecundarioToma-LoadSecundarioToma-int?-3");
						return false;
					}
				}
			}else {
				_logger.Debug("PARAMETRO id no tiene valor es null " ); 
				err.SetCodigo("SecundarioToma-LoadSecundarioToma-int?-4");
				return false;
			}
		}

		/*
		 * Cargar el elemento secundario toma con un nombre determinado de la base de datos.
		 * Comprobar si existe.
		 * @param string: nombre del elemento
		 * @return bool: true correcta, false fallo 
		 */
		public bool LoadSecundarioToma(string nombre) {
			// Same flow as the id overload, but the key comes from the name. It relies on
			// base.LoadSecundarioLinea(nombre) to set A_Id, which the next steps then use to find
			// this row. An empty name returns code 4 without touching the database.
			CleanSecundarioToma();	
		
			ArrayList ms;

			if(nombre!="") {
				if(!(base.LoadSecundarioLinea(nombre))) {
					err.SetCodigo("SecundarioToma-LoadSecundarioToma-int?-1");
					return false;
				}else {
					if(Existe(A_Id)) {
						ms = ConsultaBD(A_Id); 
						if(SeleccionarFila(ms)) {
							return true;
						}else {
							err.SetCodigo("SecundarioToma-LoadSecundarioToma-int?-2");
							return false;
						}
					}else {
						err.SetCodigo("SecundarioToma-LoadSecundarioToma-int?-3");
						return false;
					}
				}
			}else {
				err.SetCodigo("SecundarioToma-LoadSecundarioToma-int?-4");
				return false;
			}
		}

		/// <summary>
		/// Fills the object straight from a column-name-to-value table with no existence check in
		/// secundario_toma. EscribirAtributos still queries the database for the meters and
		/// hydrants of the id in the table.
		/// </summary>
		public bool LoadSecundarioToma(Hashtable hash_valores)
		{
			CleanSecundarioToma();	
		
			if(EscribirAtributos(hash_valores)) {
				return true;
			}else {
				err.SetCodigo("SecundarioToma-LoadSecundarioToma-Hashtable-1");
				return false;	
			}
		}

		/// <summary>
		/// Succeeds only if the query returned exactly one row and EscribirAtributos parsed it. Any
		/// exception, such as a missing column key or a bad number, is swallowed and reported as
		/// false.
		/// </summary>
		private bool SeleccionarFila(ArrayList lista_query)
		{
			try {
				/* +-------------------------------------------------------------+
				 * | Comprobar que la lista_query tiene un unico registro        |
				 * |                                                             |
				 * | En una primera iteracion obtendremos el contenido de la     |
				 * | primera fila (iteracion). Escribiremos los atributos en el  |
				 * | objeto.                                                     |
				 * |                                                             |
				 * | No hay segunda iteracion debido a que el id que consultamos |
				 * | es principal.                                               |
				 * +-------------------------------------------------------------+
				 */
				if(lista_query.Count == SecundarioToma.filas_seleccionadas) {
					// The Hashtable for the single row, keyed by column name, as EscribirAtributos
					// expects.
					Hashtable iterator = Utilidades.LeerArray(lista_query);
					/* +----------------------------------+
					 * | Escribir los campos en variables |
					 * +----------------------------------+
					 */
					
					if(EscribirAtributos(iterator)) {
						return true;
					}
					return false;
				}
				/* 
				 * Error de integridad de datos.
				 * No existe elemento con dicho control u existe mas de una entidad 
				 */
				return false;
			}
			catch{ return false; }
			
		}

		private bool EscribirAtributos(Hashtable hash_valores) {
			// Every key read below must be present in the table, because ToString on a missing
			// entry throws. Under SeleccionarFila that throw turns into a false result.
			A_Id = int.Parse(hash_valores["id_secundario_linea"].ToString());
			
			if(hash_valores["nombre_telecontrol"].ToString().Length>0) {
				A_nombreTelecontrol = hash_valores["nombre_telecontrol"].ToString();
			}else {
				A_nombreTelecontrol = "";
			}
			// An empty forma_calculo defaults to "Superficie". For example, a row with
			// forma_calculo "" loads as "Superficie", which is also one of the three values
			// SetFormaCalculo accepts.
			if(hash_valores["forma_calculo"].ToString().Length>0) {
				A_FormaCalculo = hash_valores["forma_calculo"].ToString();
			}else {
				A_FormaCalculo = "Superficie";
			}
			// Empty numeric columns leave the field as it was. After CleanSecundarioToma that
			// means null, so an empty caudal_maximo stays null rather than 0.
			if(hash_valores["caudal_maximo"].ToString().Length>0) {
				A_caudalMaximo = double.Parse(hash_valores["caudal_maximo"].ToString());
			}
			if(hash_valores["presion_nominal"].ToString().Length>0) {
				A_presionNominal = double.Parse(hash_valores["presion_nominal"].ToString());
			}
			if(hash_valores["presion_maxima"].ToString().Length>0) {
				A_presionMaxima = double.Parse(hash_valores["presion_maxima"].ToString());
			}
			// Empty boolean columns become false. Non-empty text must parse with bool.Parse, for
			// example "True" or "false", or the call throws.
			if(hash_valores["contador"].ToString().Length>0) {
				A_contador = bool.Parse(hash_valores["contador"].ToString());
			}else {
				A_contador = false;
			}
			if(hash_valores["limitador_caudal"].ToString().Length>0) {
				A_limitadorCaudal = bool.Parse(hash_valores["limitador_caudal"].ToString());
			}else {
				A_limitadorCaudal = false;
			}
			if(hash_valores["regulador_presion"].ToString().Length>0) {
				A_reguladorPresion = bool.Parse(hash_valores["regulador_presion"].ToString());
			}else {
				A_reguladorPresion = false;
			}
			A_descripcion = hash_valores["descripcion"].ToString();

			/* Contadores */
			ListaContadorToma contadores = new ListaContadorToma();
			// Meters are linked by id_toma, while hydrants below are linked by id_secundario_toma,
			// both compared with this intake's A_Id.
			contadores.SetWhere("id_toma = "+A_Id);
			contadores.EjecutaSelect();
			// Errors from the shared database object are copied into err, but loading goes on and
			// the method still returns true.
			err.AddListaErrores(this.database.GetError().GetLista());	
			ContadorToma[] _ContadorToma = contadores.LoadContadorToma();

			// Appends rather than replaces, so calling this twice without a Clean would add each
			// meter twice.
			if(_ContadorToma!=null) {
				for(int i=0;i<_ContadorToma.Length;i++) {
					ListaContadores.Add(_ContadorToma[i]);
				}
			}
			
			/* Puntos Hidrantes */
			ListaPuntoHidrante puntohidrantes = new ListaPuntoHidrante();
			puntohidrantes.SetWhere("id_secundario_toma = "+A_Id);
			puntohidrantes.EjecutaSelect();
			err.AddListaErrores(this.database.GetError().GetLista());	
			PuntoHidrante[] _PuntoHidrante = puntohidrantes.LoadPuntosHidrantes();
			if(_PuntoHidrante!=null) {
				for(int i=0;i<_PuntoHidrante.Length;i++) {
					// GenerarListas runs on every loaded hydrant before it is added, so the
					// hydrant's own lists are ready for the consumption and reading calculations
					// later in this class.
					_PuntoHidrante[i].GenerarListas();
					ListaPuntosHidrantes.Add(_PuntoHidrante[i]);
				}
			}
			return true;
		}
		
		public string GetNombreTelecontrol()
		{
			return A_nombreTelecontrol;
		}
		
		public string GetFormaCalculo()
		{
			return A_FormaCalculo;
		}

		public bool SetFormaCalculo(string forma_calculo)
		{
			_logger.Debug("Entro en SetFormaCalculo string parametro" );
			_logger.Debug("Parametro forma_calculo "+forma_calculo );
			// Accepts only the three listed modes, matched exactly by case and accent, and only if
			// they fit the configured size. For example, "cultivo" in lower case is rejected with
			// code SetFormaCalculo-1.
			if(	(forma_calculo.Length<= A_FormaCalculo_tamanyo || A_FormaCalculo_tamanyo == null) &&						
				(forma_calculo == "Superficie" || forma_calculo == "Cultivo" || forma_calculo == "Necesidades Hídricas")) {
				_logger.Debug("Cumple perfectamente las restricciones" );
				A_FormaCalculo = forma_calculo;
				return true;
			}else {
				_logger.Debug("NO Cumple las restricciones" );
				err.SetCodigo("SecundarioToma-SetFormaCalculo-1");
				return false;
			}
		}

		/*
		 * Introducir en la BD el elemento
		 * El id de secundarioElemento es incremental
		 */
		public bool SaveSecundarioToma()
		{
			_logger.Debug("Entro en SaveSecundarioToma NO TIENE parametros" );
			
			// A non-null A_Id takes the update path, which requires the row to already exist. A
			// null A_Id takes the insert path.
			if(A_Id!=null) {
				_logger.Debug("Existe el elemento, actualizacion"  );
				if(Existe(A_Id)) {
					_logger.Debug("Compruebo que existe en la base de datos" );
					// The base row is saved before this row in both paths, so a failure here stops
					// the method before secundario_toma is touched.
					if(base.SaveSecundarioLinea()) {
						_logger.Debug("Actualizo la tabla secundario Linea" );
						if(Actualizar()) {
							_logger.Debug("Actualizacion de la tabla secundario Linea correcta" );
							// If either save pass fails, both passes run again before code 6 is
							// reported. The failure lists then hold the indexes from that final
							// pass.
							if(!(InsertarPuntosHidrantes() && InsertarContadores()))	 {
								_logger.Debug("Comprobado si se insertan hidrantes o contadores" );
								InsertarPuntosHidrantes();
								_logger.Debug("Ejecutada funcion InsertarPuntosHidrantes" );
								InsertarContadores();
								_logger.Debug("Ejecutada funcion InsertarContadores" );
								_logger.Debug("Errores en la insercion"  );
								err.SetCodigo("SecundarioToma-SaveSecundarioToma-6");
								return false;
							}else {
								_logger.Debug("Actualizado bien los datos" );
								return true;
							}
						}else {									
							err.SetCodigo("SecundarioToma-SaveSecundarioToma-1");
							_logger.Debug("NO SE HAN Actualizado bien los datos" );
							return false;
						}
					}else {
						err.SetCodigo("SecundarioToma-SaveSecundarioToma-2");
						_logger.Debug("NO SE HA Actualizado bien secundario_linea");
						return false;
					}
				}else {
					err.SetCodigo("SecundarioToma-SaveSecundarioToma-3");
					return false;
				}	
			}else {
				// insertar
				_logger.Debug("Es un elemento Nuevo");
				// Insertar writes A_Id as the key value, so A_Id must hold the new id once the
				// base save has returned.
				if(base.SaveSecundarioLinea()) {
					_logger.Debug("Ha ido bien grabar los datos en la tabla secundario_linea " );
					if(Insertar()) {
						_logger.Debug("Ha ido bien grabar los datos en la tabla secundario_toma " );
						// Because of the short-circuit, meters are not saved at all when a hydrant
						// save fails. Code 7 covers either case.
						if(!InsertarPuntosHidrantes() || !InsertarContadores()) { 
							_logger.Debug("Error en insertar hidrantes o contadores " ); 
							err.SetCodigo("SecundarioToma-SaveSecundarioToma-7");
							return false;
						}else {
							_logger.Debug("Correcta la insercion en la tabla Secundario_Toma "); 
							return true;
						}
					}else {
						err.SetCodigo("SecundarioToma-SaveSecundarioToma-4");
						_logger.Debug("HA FALLADO la insercion en la tabla secundario_toma " ); 
						return false;
					}
				}else {
					err.SetCodigo("SecundarioToma-SaveSecundarioToma-5");
					_logger.Debug("HA FALLADO la insercion en la tabla secundario_linea " ); 
					return false;
				}
			}
		}

		/**
		 * Actualizar los parametros
		 */
		private bool Actualizar() {
			_logger.Debug("Entro en Actualizar NO HAY parametros" );
			// Builds a single UPDATE of every column. Strings go through ComprobarNulo, and the
			// nullable doubles go through DoubleToNumeric, so null values are rendered by those
			// helpers.
			database.SetUpdate("secundario_toma");
			string modificaciones;
			modificaciones = "nombre_telecontrol = " + Utilidades.ComprobarNulo(A_nombreTelecontrol);
			modificaciones+=", descripcion = " + Utilidades.ComprobarNulo(A_descripcion);
			modificaciones+=", presion_maxima = " + database.DoubleToNumeric(A_presionMaxima);
			modificaciones+=", presion_nominal = " + database.DoubleToNumeric(A_presionNominal);
			modificaciones+=", caudal_maximo = " + database.DoubleToNumeric(A_caudalMaximo);
			modificaciones+=", contador = " + A_contador;
			modificaciones+=", limitador_caudal = " + A_limitadorCaudal;
			modificaciones+=", regulador_presion = " + A_reguladorPresion;
			modificaciones+=", forma_calculo = " + Utilidades.ComprobarNulo(A_FormaCalculo);
			_logger.Debug("ASIGNADO VALORES PARA ACTUALIZAR LOS VALORES EN la tabla secundario_toma " +modificaciones );
			database.SetModificaciones(modificaciones);
			// Updates only the row whose key equals A_Id. The id column itself is never modified.
			database.SetWhere("id_secundario_linea = "+A_Id);
			_logger.Debug("ACTUALIZAMOS LA FILA CON EL IDENTIFICADOR id_secundario_linea = "+A_Id.ToString() );
			
			// A return value of -1 from EjecutaUpdate is the only failure signal. The database
			// errors are then copied into err.
			if(database.EjecutaUpdate() == -1) {
				_logger.Debug("ERROR AL ACTUALIZAR la tabla secundario_toma");
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}else {
				_logger.Debug("Actualizacion correcta en la tabla secundario_toma");
				return true;
			}
		}

		private bool Insertar() {
			_logger.Debug("Entro en Insertar NO HAY parametros" );
			database.SetInsert("secundario_toma");
			// The column list and the value list below must stay in the same order. For example,
			// presion_maxima comes before caudal_maximo in both.
			string insertCampos="id_secundario_linea, nombre_telecontrol, forma_calculo";
			insertCampos +=", descripcion, presion_maxima, caudal_maximo, presion_nominal";
			insertCampos +=", contador, limitador_caudal, regulador_presion ";
			
			database.SetInsertCampos(insertCampos);

			_logger.Debug("ASIGNADO SELECT PARA INSERTAR LOS VALORES EN la tabla secundario_toma " +insertCampos);
			string insertValue;
			insertValue = A_Id + "," + Utilidades.ComprobarNulo(A_nombreTelecontrol) +
									", "+ Utilidades.ComprobarNulo(A_FormaCalculo);
			insertValue +=	"," + Utilidades.ComprobarNulo(A_descripcion) +
									","+database.DoubleToNumeric(A_presionMaxima) ;
			insertValue +=	"," + database.DoubleToNumeric(A_caudalMaximo) +
									","+database.DoubleToNumeric(A_presionNominal);
			// The three flags are appended in the same order as the last three column names:
			// contador, limitador_caudal, regulador_presion.
			insertValue +=	","+A_contador+","+A_limitadorCaudal+","+A_reguladorPresion;

			_logger.Debug("ASIGNADO VALORES PARA INSERTAR LOS VALORES EN la tabla secundario_toma " +insertValue);
			database.SetInsertValores(insertValue);
			_logger.Debug("ANTES DE EJECUTAR INSERT en la tabla secundario_toma");
			if(database.EjecutaInsert() == -1) {
				err.AddListaErrores(database.GetError().GetLista());
				_logger.Debug("ERROR EJECUTAR INSERT en la tabla secundario_toma");
				return false;
			}else {
				_logger.Debug("OK EJECUTAR INSERT en la tabla secundario_toma");
				return true;
			}
		}

		private bool InsertarPuntosHidrantes() {
			PuntoHidrante p;
			// Each hydrant is pointed at this intake's A_Id before saving, so hydrants added with
			// AddPuntoHidrante get linked here. A failure is recorded by index and the loop keeps
			// going.
			ListaPuntosHidrantesFallados.Clear();
			for(int i=0;i<ListaPuntosHidrantes.Count;i++) {
				p = (PuntoHidrante)ListaPuntosHidrantes[i];
				p.SetSecundarioToma(A_Id);
				if(!p.SavePuntoHidrante()) {
					ListaPuntosHidrantesFallados.Add(i);
				}
			}
			if(ListaPuntosHidrantesFallados.Count > 0) {
				return false;
			}
			return true;
		}

		private bool InsertarContadores() {
			ContadorToma c;
			// Inactive meters are skipped and never saved, even if they were changed in memory.
			// Only active meters can add indexes to the failure list.
			ListaContadoresFallados.Clear();
			for(int i=0;i<ListaContadores.Count;i++) {
				c = (ContadorToma)ListaContadores[i];
				c.SetSecundarioToma(A_Id);
				if(c.GetActivo()) {
					if(!c.SaveContadorToma()) {
						ListaContadoresFallados.Add(i);
					}
				}
			}
			if(ListaContadoresFallados.Count > 0) {
				return false;
			}
			return true;
		}
		
		public string GetDescripcion()
		{
			return A_descripcion;
		}
		
		public bool GetContador()
		{
			return A_contador;
		}
		
		public bool GetLimitadorCaudal()
		{
			return A_limitadorCaudal;
		}
		
		public bool GetReguladorPresion()
		{
			return A_reguladorPresion;
		}
		
		public double? GetCaudalMaximo()
		{
			return A_caudalMaximo;
		}
		
		public double? GetPresionNominal()
		{
			return A_presionNominal;
		}
		
		public double? GetPresionMaxima()
		{
			return A_presionMaxima;
		}

		/// <summary>
		/// Returns the live list, not a copy, so a later save pass will clear what the caller is
		/// holding.
		/// </summary>
		public ArrayList GetContadoresFallados() {
			return ListaContadoresFallados;
		}
		
		public ArrayList GetPuntosHidrantesFallados() {
			return ListaPuntosHidrantesFallados;
		}
                
        /**
         * Eliminar toma.
         */
        public bool DeleteSecundarioToma()
		{
			// Deletion is refused, with code 3, while the intake still has hydrants or its row is
			// missing. Hydrants must be removed first.
			_logger.Info("Entro en Delete Secundario Toma" );
			_logger.Debug("Numero de Hidrantes asociados "+ListaPuntosHidrantes.Count); 
			
			if(Existe(A_Id)
				&& ListaPuntosHidrantes.Count == 0) {
				
				_logger.Debug("Entro en if de borrado antes de borrr contadores toma "+ListaContadores.Count); 
				// Each meter is deleted and the results are not checked, so the child row delete
				// below runs even if a meter delete failed.
				ContadorToma[] _ContadorToma = new ContadorToma[ListaContadores.Count];
				for(int i=0;i<ListaContadores.Count;i++) {
					_ContadorToma[i] = (ContadorToma)ListaContadores[i];
					_logger.Debug("Borrar contador toma "+i); 
					_ContadorToma[i].DeleteContadorToma();
				}
				
				// This row is deleted before the base row, so a failure here leaves the base row
				// untouched, with code 2.
				database.SetDelete("secundario_toma");
				database.SetWhere("id_secundario_linea = "+A_Id);
				if(database.EjecutaDelete() == -1) {
					err.AddListaErrores(database.GetError().GetLista());
					err.SetCodigo("SecundarioToma-DeleteSecundarioToma-2");
					return false;
				}
				
                //Eliminar Secundario Linea
                _logger.Debug("Antes de borrar Secundario Linea ");
                if(!base.DeleteSecundarioLinea()) {
					_logger.Debug("Error al borrar Secundario Toma 1"); 
					err.SetCodigo("SecundarioToma-DeleteSecundarioToma-1");
					return false;
				}else {
					// After a full delete the object is cleared, emptying the lists and resetting
					// the nullable values and the base state.
					CleanSecundarioToma();
					return true;
				}
			}else {
				_logger.Debug("Error al borrar Secundario Toma 3"); 
				err.SetCodigo("SecundarioToma-DeleteSecundarioToma-3");
				return false;
			}
		}

		public bool SetDescripcion(string descripcion)
		{
			_logger.Debug("Entro en SetDescripcion string parametro" );
			_logger.Debug("Parametro descripcion "+descripcion );
			// A null configured size makes the lifted comparison false, so every description is
			// rejected until the limit has been loaded.
			if(	descripcion.Length<= A_descripcion_tamanyo &&
								A_descripcion_tamanyo != null) {
				_logger.Debug("Cumple restricciones de los parametros" );
				A_descripcion = descripcion;
				return true;
			}else {
				_logger.Debug("NO Cumple las restricciones" );	
								err.SetCodigo("SecundarioToma-SetDescripcion-1");
				return false;
			}
		}

		public bool SetContador(bool contador)
		{
			_logger.Debug("Entro en SetContador bool parametro" );
			_logger.Debug("Parametro contador "+contador.ToString() );
			A_contador = contador;
			return true;
		}

		/*
		 * Almacenar si se ha instalado limitador de caudal
		 * @param bool : limitadorCaudal
		 * @return bool: true
		 */
		public bool SetLimitadorCaudal(bool limitadorCaudal)
		{
			_logger.Debug("Entro en SetLimitadorCaudal bool parametro" );
			_logger.Debug("Parametro limitadorCaudal "+limitadorCaudal.ToString() );
			A_limitadorCaudal = limitadorCaudal;
			return true;
		}
		
		/*
		 * Almacenar si se ha instalado regulador de presion
		 * @param bool : reguladorPresion
		 * @return bool: true
		 */
		public bool SetReguladorPresion(bool reguladorPresion)
		{
			_logger.Debug("Entro en SetReguladorPresion bool parametro" );
			_logger.Debug("Parametro reguladorPresion "+reguladorPresion.ToString() );
			A_reguladorPresion = reguladorPresion;
			return true;
		}
		
		/// <summary>
		/// A null argument returns true but leaves the stored value unchanged, so this setter
		/// cannot clear the value. Non-null values must pass the format check first, which gives
		/// code 2, and then the half-open range, which gives code 1.
		/// </summary>
		public bool SetPresionNominal(double? presionNominal)
		{
			_logger.Debug("Entro en SetPresionNominal double parametro" );
			_logger.Debug("Parametro presionNominal "+presionNominal.ToString() );
			if(presionNominal != null) {
				_logger.Debug("rango inferior "+A_presionNominal_rInferior.ToString()+
												" rango superior "+A_presionNominal_rSuperior +" valor a asignar "+presionNominal.ToString() );
				if(Utilidades.ComprobarFormatoNumerico(presionNominal,A_presionNominal_tamanyo,A_presionNominal_pDecimal)) {
					// Range example: with a lower bound of 0 and an upper bound of 10, a value of
					// 10 fails the strict upper check, while 9.5 passes if its format fits.
					if(	presionNominal >= A_presionNominal_rInferior &&
										A_presionNominal_rInferior != null &&
						presionNominal < A_presionNominal_rSuperior &&
										A_presionNominal_rSuperior != null) {
											_logger.Debug("Cumple las restricciones de los parametros" );
											A_presionNominal = presionNominal;
											return true;
					}
					else {
						_logger.Debug("NO Cumple las restricciones" );
						err.SetCodigo("SecundarioToma-SetPresionNominal-1");
						return false;
					}
				}else {
					_logger.Debug("NO Cumple Formato numerico correcto");
					err.SetCodigo("SecundarioToma-SetPresionNominal-2");
					return false;
				}
			}else {
				_logger.Debug("EL presionNominal ES NULO");
				return true;
			}
		}

		/// <summary>
		/// Same rules as SetPresionNominal: null keeps the old value and returns true, the format
		/// is checked before the range, and the range includes its lower bound but not its upper
		/// bound.
		/// </summary>
		public bool SetPresionMaxima(double? presionMaxima)
		{
			_logger.Debug("Entro en SetPresionMaxima double parametro" );
			_logger.Debug("Parametro presionMaxima "+presionMaxima.ToString() );
			if(presionMaxima != null) {
				if(Utilidades.ComprobarFormatoNumerico(presionMaxima,A_presionMaxima_tamanyo,A_presionMaxima_pDecimal)) {
					_logger.Debug("rango inferior "+A_presionMaxima_rInferior.ToString()+
													" rango superior "+A_presionMaxima_rSuperior +" valor a asignar "+presionMaxima.ToString() );
					if(presionMaxima >= A_presionMaxima_rInferior &&
										A_presionMaxima_rInferior != null &&
										presionMaxima < A_presionMaxima_rSuperior &&
																A_presionMaxima_rSuperior != null) {
											_logger.Debug("Cumple las restricciones de los parametros" );
											A_presionMaxima = presionMaxima;
											return true;
					}else {
						_logger.Debug("NO Cumple las restricciones" );
											err.SetCodigo("SecundarioToma-SetPresionMaxima-1");
						return false;
					}
				}else {
						_logger.Debug("NO Cumple Formato numerico correcto");
					err.SetCodigo("SecundarioToma-SetPresionMaxima-2");
					return false;
				}
			}else {
				_logger.Debug("EL presionMaxima ES NULO");
				return true;
			}
		}

		/// <summary>
		/// Same rules as the pressure setters, applied with the caudal_maximo limits.
		/// </summary>
		public bool SetCaudalMaximo(double? caudalMaximo)
		{
			_logger.Debug("Entro en SetCaudalMaximo double parametro" );
			_logger.Debug("Parametro caudalMaximo "+caudalMaximo.ToString() );
			if(caudalMaximo != null) {
				if(Utilidades.ComprobarFormatoNumerico(caudalMaximo,A_caudalMaximo_tamanyo,A_caudalMaximo_pDecimal)) {
					_logger.Debug("rango inferior "+A_caudalMaximo_rInferior.ToString()+
													" rango superior "+A_caudalMaximo_rSuperior +" valor a asignar "+caudalMaximo.ToString() );
					if(	caudalMaximo >= A_caudalMaximo_rInferior &&
										A_caudalMaximo_rInferior != null &&
										caudalMaximo < A_caudalMaximo_rSuperior &&
																A_caudalMaximo_rSuperior != null) {
											_logger.Debug("Cumple las restricciones de los parametros" );
							A_caudalMaximo = caudalMaximo;
							return true;
					}else {
						_logger.Debug("NO Cumple las restricciones" );
											err.SetCodigo("SecundarioToma-SetCaudalMaximo-1");
						return false;
					}
				}else {
										_logger.Debug("NO Cumple Formato numerico correcto" );
										err.SetCodigo("SecundarioToma-SetCaudalMaximo-2");
					return false;
				}
			}else {
				_logger.Debug("EL CAUDAL ES NULO" );
				return true;
			}
		}

		public bool SetNombreTelecontrol(string nombreTelecontrol)
		{
			_logger.Debug("Entro en SetNombreTelecontrol string parametro "+nombreTelecontrol );
			// The name must fit the configured size, and a null size rejects every name.
			if(	nombreTelecontrol.Length<= A_nombreTelecontrol_tamanyo &&
								A_nombreTelecontrol_tamanyo != null) {
				_logger.Debug("Cumple perfectamente las restricciones");
				A_nombreTelecontrol = nombreTelecontrol;
				return true;
			}else {
				_logger.Debug("NO Cumple las restricciones");	
								err.SetCodigo("SecundarioToma-SetNombreTelecontrol-1");
				return false;
			}
		}

		/// <summary>
		/// Counts the rows from a full select on this key, so any result of one or more rows counts
		/// as existing.
		/// </summary>
		private bool Existe(int? id) {
			ArrayList ms = ConsultaBD(id); if(ms.Count > 0) return true; else return false;
		}

		private ArrayList ConsultaBD(int? id) {
			// Seleccionar must run before SetWhere because the database builder is shared, so each
			// query resets select and from first.
			Seleccionar(); database.SetWhere("id_secundario_linea = "+id);
			ArrayList lst = database.EjecutaSelect();
			err.AddListaErrores(this.database.GetError().GetLista());
			return lst;
		}

		private void Seleccionar() {
			// These column names are the keys EscribirAtributos reads from each row, so adding a
			// key there also needs a column here.
			string campos = "id_secundario_linea, nombre_telecontrol, forma_calculo, caudal_maximo, contador,";
			campos += " descripcion, limitador_caudal, presion_maxima,  presion_nominal, regulador_presion";
			database.SetSelect(campos);
			database.SetFrom("secundario_toma","","");
		}

		/// <summary>
		/// Clears all four lists and the three nullable values, then the base state and err. The
		/// strings and flags keep their old values until the next EscribirAtributos or setter call.
		/// </summary>
		public void CleanSecundarioToma() {
			ListaContadores.Clear();
			ListaContadoresFallados.Clear();
			ListaPuntosHidrantes.Clear();
			ListaPuntosHidrantesFallados.Clear();
			A_caudalMaximo = null;
			A_presionNominal = null;
			A_presionMaxima = null;
			base.CleanSecundarioLinea();
			this.err.Clean();	
		}

		#region ISerializable Members
		protected SecundarioToma(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
        }

        override public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
			// Writes the base fields first, then this class's values. Meters and hydrants are
			// stored as arrays copied from the lists, and the failure lists are stored as they
			// are.
			base.GetObjectData(info,context);
			info.AddValue("IdSecundarioToma",A_Id);
			info.AddValue("FormaCalculo",A_FormaCalculo);
			info.AddValue("NombreTelecontrol",A_nombreTelecontrol);
			info.AddValue("Descripcion",A_descripcion);
			info.AddValue("CaudalMaximo",A_caudalMaximo);
			info.AddValue("PresionMaxima",A_presionMaxima);
			info.AddValue("PresionNominal",A_presionNominal);
            info.AddValue("Contador", A_contador);
			info.AddValue("ReguladorPresion",A_reguladorPresion);
			info.AddValue("LimitadorCaudal",A_limitadorCaudal);
			info.AddValue("ArrayContadores",this.GetContadores());
			info.AddValue("ContadorFallados",ListaContadoresFallados);
			info.AddValue("PuntosHidrantes",this.GetPuntosHidrantes());
			info.AddValue("PuntosHidrantesFallados",ListaPuntosHidrantesFallados);
        }
        #endregion
        
        // Calcular las diferencias teoricas
        private bool SetLecturaCalculada(PuntoHidrante ph,double? dif_lecturas,
															DateTime fecha_inicial,
															DateTime fecha_final)
		{
			
			// A null difference formats as an empty string and is treated as 0.
			if(dif_lecturas.ToString().Length==0){
				dif_lecturas=0;
			}
			// Por si el valor es menos que la unidad
			if(dif_lecturas%1.0  > 0.5){
				dif_lecturas+=1;
			}								
			
			// Without an active meter nothing is written and false is returned. Otherwise a new
			// reading dated fecha_final equals the reading at fecha_inicial plus the difference,
			// or the difference alone if there is no earlier reading.
			ContadorPuntoHidrante c = ph.GetContadorActivo();
			if(c != null) {
				LecturaPuntoHidrante l_ant = c.GetLectura(fecha_inicial);
				LecturaPuntoHidrante l_sig = c.AddLectura();
				l_sig.SetFecha(fecha_final);
				if(l_ant != null) {
					// For example, a previous reading of 1200 plus a difference of 35 saves a
					// reading of 1235 dated fecha_final.
					l_sig.SetLecturaContador((int)(l_ant.GetLecturaContador()+dif_lecturas));
				}else {
					l_sig.SetLecturaContador((int)(0+dif_lecturas));
				}
				return l_sig.SaveLecturaPuntoHidrante();
			}else {
				return false;
			}
		}
        
		/* apartado Funciones Set */
		public bool SetLecturasVituales(DateTime fecha_inicial,DateTime fecha_final,string tipo)
		{
			/* +--------------------------------------+
			 * | Obtener diferencia entre los dos     |
			 * | contadores a partir de lectura actual|
			 * | para obtener la diferenica teorica   |
			 * +--------------------------------------+
			 */
			long? dif_lecturas = GetDiferenciaLecturasContadoresReales(fecha_inicial,fecha_final);
			// The sum of the real hydrant meter differences is needed. A missing reading or a
			// hydrant without an active meter stops the method with code 3.
			if(dif_lecturas == null) {
				err.SetCodigo("SecundarioToma-SetLecturasVitualesBySuperficie-3");
				return false;
			}

			/* +------------------------------+
			 * | Inicializar hashlist         |
			 * |------------------------------+
			 * | Lista de id ph con superficie| Lista de id ph con cultivos  |
			 * +------------------------------+------------------------------+
			 */
			
			long? dif_contadores = GetConsumo(fecha_inicial,fecha_final)-dif_lecturas;

			Hashtable hSuperficies = new Hashtable();
			Hashtable hCultivos = new Hashtable();
			Hashtable hNecesidadesHidricas = new Hashtable();
			
			double? suma_superficies = 0.0;
			double? suma_cultivos = 0.0;
			double? suma_nececesidades_hidricas = 0.0;
			
			// Only hydrants without a meter flag are handled. Those with no livestock, industrial
			// or urban use get a reading built from dif_lecturas straight away, and the rest are
			// gathered for proportional sharing.
			PuntoHidrante[] php = this.GetPuntosHidrantesConContador(false);
			foreach(PuntoHidrante ph in php) {
				if(!this.GetUsoNoAgricola("uso_ganadero",ph.GetId()) &&
					!this.GetUsoNoAgricola("uso_industrial",ph.GetId()) &&
					!this.GetUsoNoAgricola("uso_urbano",ph.GetId())) {
					if(!SetLecturaCalculada(ph,dif_lecturas,fecha_inicial,fecha_final)) {
						return false;
					}
				}else {
					// Each gathered hydrant's weight is its agricultural surface in Superficie
					// mode, or its summed net water needs at fecha_final in Cultivo mode. The
					// weights are also summed, for use as the divisor below.
					if(tipo == "Superficie") {
						double? sup = this.GetSuperficieUsoAgricola(ph.GetId());
						hSuperficies.Add(ph.GetId(),sup);
						suma_superficies += sup;
					}else if(tipo == "Cultivo") {
						double? nhn = this.GetNecesidadesHidricasUsos(ph,fecha_final);
						hCultivos.Add(ph.GetId(),nhn);
						suma_cultivos += nhn;
					}
				}

			}
			// Sharing only happens if the summed weights are nonzero and the remainder is both
			// non-null and nonzero. Otherwise code 1 is set and false is returned.
			if(suma_superficies+suma_cultivos!=0.0 && suma_superficies!=null && dif_contadores!=0 && dif_contadores!=null) {
				foreach(PuntoHidrante ph in php) {
					double valor_por_hectarea = 1;
					
					// Hydrants handled directly in the first loop have no weight entry and are
					// skipped here.
					if(!hSuperficies.ContainsKey(ph.GetId()) && !hCultivos.ContainsKey(ph.GetId())) {
						continue;
					}
					if(tipo == "Superficie") {
						// Share is weight divided by the summed weights, times the remainder. For
						// example, surfaces of 2 and 3 hectares with a remainder of 180 give 72
						// and 108.
						valor_por_hectarea = 
							double.Parse(hSuperficies[ph.GetId()].ToString()) / suma_superficies.Value;

						hNecesidadesHidricas.Add(ph.GetId(),
								valor_por_hectarea * dif_contadores);
					}else if(tipo == "Cultivo") {
						valor_por_hectarea = 
							double.Parse(hCultivos[ph.GetId()].ToString()) / suma_cultivos.Value;
						hNecesidadesHidricas.Add(ph.GetId(),
								valor_por_hectarea * dif_contadores);
					}
					
					// The stored share is boxed as a double, so the as-cast yields it as a double?
					// for the reading calculation.
					SetLecturaCalculada(ph,hNecesidadesHidricas[ph.GetId()] as double?,fecha_inicial,fecha_final);
				}
				return true;
			}else {
				err.SetCodigo("SecundarioToma-SetLecturasVitualesBySuperficie-1");
				return false;
			}

		}
		
		/// <summary>
		/// Adds up the surface of every agricultural use joined to the hydrant, skipping empty
		/// values. A hydrant with no such use gives 0.
		/// </summary>
		private double? GetSuperficieUsoAgricola(int? ph)
		{
			double? superficie = 0;

			this.database.SetSelect("uso_agricola.superficie");
			this.database.SetFrom("uso, uso_agricola", "","");
			this.database.SetWhere("uso.id_punto_hidrante = "+ ph +
									" and uso.id = uso_agricola.id_uso");

			IEnumerator lista_consulta = this.database.EjecutaSelect().GetEnumerator();
			err.AddListaErrores(this.database.GetError().GetLista());
			while (lista_consulta.MoveNext()) {
				Hashtable restemp =	(Hashtable)lista_consulta.Current;
				if(restemp["superficie"].ToString().Length>0) {
					superficie+= double.Parse(restemp["superficie"].ToString());
				}
			}
			return superficie;
		}

		// Necesidades hídricas netas de los cultivos de los usos del hidrante, sembrados en la campaña de la fecha
		private double? GetNecesidadesHidricasUsos(PuntoHidrante ph,DateTime fecha)
		{
			double? nhn = 0;
			this.database.SetSelect("uso.id");
			this.database.SetFrom("uso", "","");
			this.database.SetWhere("uso.id_punto_hidrante = "+ ph.GetId());
			IEnumerator lista_consulta = this.database.EjecutaSelect().GetEnumerator();
			err.AddListaErrores(this.database.GetError().GetLista());
			while (lista_consulta.MoveNext()) {
				Hashtable restemp =	(Hashtable)lista_consulta.Current;
				nhn += ph.GetNecesidadesHidricasUso(int.Parse(restemp["id"].ToString()),fecha);
			}
			return nhn;
		}

		/// <summary>
		/// True if at least one use of the hydrant has a row in the named table. Table names such
		/// as uso_ganadero are joined into the SQL as given.
		/// </summary>
		private bool GetUsoNoAgricola(string tabla,int? ph)
		{
			this.database.SetSelect("uso.id");
			this.database.SetFrom("uso, "+tabla, "","");
			this.database.SetWhere("uso.id_punto_hidrante = "+ ph +
									" and uso.id = "+tabla+".id_uso");
			
			IEnumerator ie = this.database.EjecutaSelect().GetEnumerator();
			if(ie.MoveNext()) {
				return true;
			}else {
				return false;
			}
		}

		/// <summary>
		/// Adds up the equivalent hectares of the hydrant's uses in the named table. The result
		/// column comes back under the key table name plus "_hect_equiparadas".
		/// </summary>
		private int? GetSuperficieUsoNoAgricola(string tabla,int? ph)
		{
			int? superficie = 0;
			this.database.SetSelect(tabla+".hect_equiparadas");
			this.database.SetFrom("uso, "+tabla, "","");
			this.database.SetWhere("uso.id_punto_hidrante = "+ ph +
									" and uso.id = "+tabla+".id_uso");
			IEnumerator lista_consulta = this.database.EjecutaSelect().GetEnumerator();
			err.AddListaErrores(this.database.GetError().GetLista());
			while (lista_consulta.MoveNext()) {
				Hashtable restemp =	(Hashtable)lista_consulta.Current;
				if(restemp[tabla+"_hect_equiparadas"].ToString().Length>0) {
					superficie+= int.Parse(restemp[tabla+"_hect_equiparadas"].ToString());
				}
			}
			return superficie;
		}

		/// <summary>
		/// Only hydrants whose meter flag is true are summed, using each active meter's reading at
		/// the two dates. For example, two hydrants going 100→130 and 50→70 give 50.
		/// </summary>
		private long? GetDiferenciaLecturasContadoresReales(DateTime fecha_inicial,DateTime fecha_final)
		{
			long? diff = 0;
			PuntoHidrante[] padre = this.GetPuntosHidrantesConContador(true);
			for(int i=0;i< padre.Length;i++) {
				PuntoHidrante hijo = padre[i];
				ContadorPuntoHidrante contador = hijo.GetContadorActivo(); 
				if(contador!=null) {
					LecturaPuntoHidrante lph1 = contador.GetLectura(fecha_inicial);
					LecturaPuntoHidrante lph2 = contador.GetLectura(fecha_final);
					// One missing reading makes the whole result null, so a partial sum is never
					// returned.
					if(lph1!=null && lph2!=null) {
						diff += lph2.GetLecturaContador() - lph1.GetLecturaContador();
					}else {
						err.SetCodigo("SecundarioToma-GetConsumoContadoresReales-1");
						return null;
					}
				}else {
					err.SetCodigo("SecundarioToma-GetConsumoContadoresReales-2");
					return null;
				}
			}
			return diff;
		}

		// Cambio de contador
		public bool CambioContador(int? lectura_final,int? lectura_inicial)
		{
			// Requires an active meter, since the old one is used straight away. It is given an
			// end date and a final reading, and an incident is logged against it.
			ContadorToma ctant = this.GetContadorActivo();
			ctant.SetFechaBaja(System.DateTime.Now);
			ctant.SaveContadorToma();
			LecturaToma l = ctant.AddLectura();
			l.SetLecturaContador(lectura_final);
			l.SetContadorToma(ctant.GetId());
			l.SetFecha(System.DateTime.Now);
			l.SaveLecturaToma();
			IncidenciaContadorToma icontador = ctant.AddIncidencia();
			icontador.SetFecha(System.DateTime.Now);
			icontador.SetNombre("Baja del Contador "+this.GetId());
			icontador.SetDescripcion("Baja del Contador "+this.GetId());
			icontador.SetContadorToma(ctant.GetId());
			icontador.SaveIncidenciaContadorToma();

			// The replacement meter is added to the list, marked active, installed now, saved, and
			// then gets a first reading of lectura_inicial. The method returns true without
			// checking any save result.
			ContadorToma ctnuevo = this.AddContador();
			ctnuevo.SetFechaInstalacion(System.DateTime.Now);
			ctnuevo.SetSecundarioToma(A_Id);
			ctnuevo.SetActivo(true);
			ctnuevo.SaveContadorToma();
			LecturaToma lt = ctnuevo.AddLectura();
			lt.SetLecturaContador(lectura_inicial);
			// The new meter's id is read after its save, because the starting reading is linked to
			// that id.
			lt.SetContadorToma(ctnuevo.GetId());
			lt.SetFecha(System.DateTime.Now);
			lt.SaveLecturaToma();
			return true;
		}

		public bool SetConsumosBySuperficie(DateTime fecha_inicial,DateTime fecha_final)
		{
			// For each hydrant, hwhere collects use ids and haux collects the matching measure at
			// the same index. Agricultural uses supply surface, while livestock, industrial and
			// urban uses supply equivalent hectares. suma is their total.
			double? suma = 0.0;
			ArrayList hwhere = new ArrayList();
			ArrayList haux = new ArrayList();
			
			PuntoHidrante[] php = this.GetPuntosHidrantes();
			foreach(PuntoHidrante ph in php) {
				
				// The lists and the total are reset for each hydrant so that uses of one hydrant
				// are never shared with the next.
				hwhere.Clear();
				haux.Clear();
				suma = 0;
				
				UsoAgricola[] a_ua = ph.GetUsosAgricolas();
				if(a_ua!=null) {
					foreach(UsoAgricola uagri in a_ua) {
						hwhere.Add(uagri.GetId());
						double? superficie = uagri.GetSuperficie();
						haux.Add(superficie);
						suma += superficie;
					}
				}

				UsoGanadero[] a_ug = ph.GetUsosGanaderos();
				if(a_ug!=null) {
					foreach(UsoGanadero ugan in a_ug) {
						hwhere.Add(ugan.GetId());
						double? superficie = ugan.GetHectareasEquiparadas();
						haux.Add(superficie);
						suma += superficie;
					}
				}
				
				UsoIndustrial[] a_ui = ph.GetUsosIndustriales();
				if(a_ui!=null) {
					foreach(UsoIndustrial uind in a_ui) {
						hwhere.Add(uind.GetId());
						double? superficie = uind.GetHectareasEquiparadas();
						haux.Add(superficie);
						suma += superficie;
					}
				}
				
				UsoUrbano[] a_uu = ph.GetUsosUrbanos();
				if(a_uu!=null) {
					foreach(UsoUrbano uurb in a_uu) {
						hwhere.Add(uurb.GetId());
						double? superficie = uurb.GetHectareasEquiparadas();
						haux.Add(superficie);
						suma += superficie;
					}
				}
				
				// The first hydrant that cannot be shared stops the loop, but hydrants handled
				// before it keep their saved consumptions.
				if(!RepartirConsumo(ph, hwhere, haux, suma, fecha_inicial, fecha_final)) {
					return false;
				}
			} // PuntoHidrante
			return true;
		}
		
		// Reparte entre los usos hwhere del hidrante el consumo de su contador activo entre las dos fechas, a cada uno
		// en proporción a su medida en haux (suma: la suma de las medidas).
		private bool RepartirConsumo(PuntoHidrante ph, ArrayList hwhere, ArrayList haux, double? suma, DateTime fecha_inicial, DateTime fecha_final)
		{
				// The hydrant needs an active meter (code 2) with readings at both dates (code 1).
				// The meter consumption is then stored on the end reading, and each use record is
				// linked to it.
				ContadorPuntoHidrante contador = ph.GetContadorActivo();
				if(contador!=null) {
					LecturaPuntoHidrante l_ini = contador.GetLectura(fecha_inicial);
					LecturaPuntoHidrante l_fin = contador.GetLectura(fecha_final);
					if(l_ini!=null && l_fin!=null) {
						long? consumo_total = l_fin.GetLecturaContador()-l_ini.GetLecturaContador();
						l_fin.SetConsumo(l_ini,consumo_total);
						
						for(int i=0;i<hwhere.Count;i++) {
							ConsumoUsoContador cuser = new ConsumoUsoContador();
							cuser.SetUso(int.Parse(hwhere[i].ToString()));
							cuser.SetFechaInicial(fecha_inicial);
							cuser.SetFechaFinal(fecha_final);
							// Each use gets total consumption times its measure divided by the
							// summed measures, rounded to two places. For example, 120 with
							// measures of 1 and 2 gives 40 and 80.
							double? suma_double = 	double.Parse(consumo_total.ToString())*
													(double.Parse(haux[i].ToString())/double.Parse(suma.ToString()));
							cuser.SetVolumenConsumo(Math.Round(suma_double.Value,2));
							cuser.SetConsumoUso(l_fin.GetConsumo().GetId());
							cuser.SaveConsumoUsoContador();
						}
						
					}else {
						err.SetCodigo("SecundarioToma-SetConsumos-1");
						return false;
					}
				}else {
					err.SetCodigo("SecundarioToma-SetConsumos-2");
					return false;
				}
			return true;
		}
		

		/// <summary>
		/// Stores each metered hydrant's consumption between the two dates on its end reading.
		/// Hydrants without an active meter are skipped, and a missing reading returns false, with
		/// no error code set.
		/// </summary>
		public bool SetConsumosAutomatico(DateTime fecha_inicial,DateTime fecha_final)
		{
			foreach(PuntoHidrante ph in this.GetPuntosHidrantes()) {
				ContadorPuntoHidrante contador = ph.GetContadorActivo();
				if(contador != null) {
					LecturaPuntoHidrante l_ini = contador.GetLectura(fecha_inicial);
					LecturaPuntoHidrante l_fin = contador.GetLectura(fecha_final);
					if(l_ini!=null && l_fin!=null) {
						long? consumo_hidrante = l_fin.GetLecturaContador()-l_ini.GetLecturaContador();
						l_fin.SetConsumo(l_ini,consumo_hidrante);
					}else {
						return false;
					}
				}
			}
			return true;
		}
		public bool SetConsumosByCultivos(DateTime fecha_inicial,DateTime fecha_final)
		{
			foreach(PuntoHidrante ph in this.GetPuntosHidrantes()) {
				ArrayList hwhere = new ArrayList();
				ArrayList haux = new ArrayList();
				// The hydrant fills hwhere and haux with use ids and their net water needs, and
				// returns the total. If uses exist but their needs add up to zero, the method
				// stops with code 3 before any division happens.
				double suma = ph.GetNecesidadesHidricasUsos(fecha_final, hwhere, haux);
				if(hwhere.Count > 0 && suma == 0) {
					err.SetCodigo("SecundarioToma-SetConsumos-3");
					return false;
				}
				if(!RepartirConsumo(ph, hwhere, haux, suma, fecha_inicial, fecha_final)) {
					return false;
				}
			}
			return true;
		}
		

		#region Funciones Set Lecturas Virtuales
		public bool SetLecturasVitualesBySuperficie(DateTime fecha_inicial,DateTime fecha_final)
		{
			return SetLecturasVituales(fecha_inicial,fecha_final,"Superficie");
		}

		public bool SetLecturasVitualesByCultivo(DateTime fecha_inicial,DateTime fecha_final)
		{
			return SetLecturasVituales(fecha_inicial,fecha_final,"Cultivo");
		}
		#endregion
		#region Funciones Set Consumo en el Uso
		
		/// <summary>
		/// Adds up the consumption of every record for this use whose start and end dates match the
		/// given dates exactly.
		/// </summary>
		private int GetConsumoUso(Uso uso,DateTime fecha_inicial,DateTime fecha_final)
		{
			int? csm = 0;
			ListaConsumoUsoContador l_cuc = new ListaConsumoUsoContador();
			l_cuc.SetWhere("id_uso = " + uso.GetId() +
					" and fecha_inicio = " + Utilidades.DateTimeToDB(fecha_inicial) +
					" and fecha_fin = " + Utilidades.DateTimeToDB(fecha_final));
			l_cuc.EjecutaSelect();
			
			ConsumoUsoContador[] a_ms_cuc = l_cuc.LoadConsumoUsoContador();
			foreach(ConsumoUsoContador cs_cuc in a_ms_cuc) {
				csm += cs_cuc.GetConsumoUso();
			}
			
			return csm.Value;
		}
		
		/// <summary>
		/// Total recorded consumption of the hydrant's livestock, industrial and urban uses over
		/// the given dates.
		/// </summary>
		private int GetConsumosUsosNoAgricolas(PuntoHidrante ph,DateTime fecha_inicial, DateTime fecha_final)
		{
			int aggr = 0;
			
			UsoGanadero[] lug = ph.GetUsosGanaderos();
			foreach(UsoGanadero ug in lug) {
				aggr += GetConsumoUso(ug,fecha_inicial,fecha_final);
			}
			UsoIndustrial[] lui = ph.GetUsosIndustriales();
			foreach(UsoIndustrial ui in lui) {
				aggr += GetConsumoUso(ui,fecha_inicial,fecha_final);
			}
			UsoUrbano[] luu = ph.GetUsosUrbanos();
			foreach(UsoUrbano uu in luu) {
				aggr += GetConsumoUso(uu,fecha_inicial,fecha_final);
			}

			return aggr;
		}
		#endregion
		#region Funciones Get
			#region Funciones Get Lectura
		
		private int? GetLectura(int? id_contador,DateTime fecha)
		{
			// Takes the highest reading recorded at or before the date, not the latest one by
			// date. With no readings the aggregate column comes back empty and null is returned.
			this.database.SetSelect("max(lectura_contador)");
			this.database.SetFrom("lectura_toma", "","");
			
			this.database.SetWhere("id_contador_toma = " + id_contador +
						" and fecha_lectura <= " + Utilidades.DateTimeToDB(fecha));
						
			Hashtable lista_consulta = Utilidades.LeerArray(this.database.EjecutaSelect());
			this.err.AddListaErrores(this.database.GetError().GetLista());
			if(lista_consulta["max_lectura_contador"].ToString().Length>0) {
				return int.Parse(lista_consulta["max_lectura_contador"].ToString());
			}else {
				return null;
			}
		}
			#endregion
			
		
		/// <summary>
		/// The active intake meter's increase between the two dates. For example, highest readings
		/// of 800 and 1300 give 500. If there is no active meter or no reading at either date, the
		/// result is null.
		/// </summary>
		public int? GetConsumo(DateTime fecha_inicial,DateTime fecha_final)
		{
			ContadorToma ctoma = this.GetContadorActivo();
			if(ctoma != null) {
				int? lect_ini = GetLectura(ctoma.GetId(),fecha_inicial);
				int? lect_fin = GetLectura(ctoma.GetId(),fecha_final);
				if(lect_ini!=null && lect_fin!=null) {
					return lect_fin-lect_ini;
				}else {
					return null;
				}
			}else {
				return null;
			}
		}

		public ContadorToma[] GetContadores()
		{
			ContadorToma[] contadores = new ContadorToma[ListaContadores.Count];
			for(int i=0;i<ListaContadores.Count;i++) {
				contadores[i] = (ContadorToma)ListaContadores[i];
			}
			return contadores;
		}
		
		/// <summary>
		/// Deletes the first meter in the list with a matching id from the database, removes it
		/// from the list, and returns true. If no id matches, it returns false.
		/// </summary>
		public bool DeleteContador(int? id)
		{
			for(int i=0;i<ListaContadores.Count;i++) {
				ContadorToma ct =(ContadorToma)ListaContadores[i];
				if(ct.GetId() ==id) {
					ct.DeleteContadorToma();
					ListaContadores.RemoveAt(i);
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// The new meter exists only in memory until SaveSecundarioToma or its own save runs, and
		/// only active meters are saved by InsertarContadores.
		/// </summary>
		public ContadorToma AddContador()
		{
			int pos = ListaContadores.Add(new ContadorToma());
			return (ContadorToma)ListaContadores[pos];
		}
		
		public ContadorToma GetContadorActivo()
		{
			// Queries the database each time instead of reading the in-memory list, so meters
			// added but not saved are not seen. If several are active, the first row returned is
			// used.
			ListaContadorToma l_ct = new ListaContadorToma();
			l_ct.SetWhere("id_toma = "+this.A_Id+" and activo = true ");
			l_ct.EjecutaSelect();
			err.AddListaErrores(this.database.GetError().GetLista());
			ContadorToma[] l = l_ct.LoadContadorToma();
			if(l.Length > 0) {
				return l[0];
			}else {
				err.SetCodigo("SecundarioToma-GetContadorActivo");
				return null;
			}
		}
		
		#endregion
        
	#region Funciones PuntoHidrante
	/// <summary>
	/// The new hydrant is linked to this intake and saved by the next SaveSecundarioToma.
	/// </summary>
	public PuntoHidrante AddPuntoHidrante()
	{
		int pos = ListaPuntosHidrantes.Add(new PuntoHidrante());
		return (PuntoHidrante)ListaPuntosHidrantes[pos];
	}
	public PuntoHidrante[] GetPuntosHidrantes()
	{
		PuntoHidrante[] php = new PuntoHidrante[ListaPuntosHidrantes.Count];
		for(int i=0;i<ListaPuntosHidrantes.Count;i++) {
			php[i]=(PuntoHidrante)ListaPuntosHidrantes[i];
		}
		return php;
	}

	/// <summary>
	/// Two passes: matching hydrants are packed into a full-size buffer, then copied into an array
	/// of the exact count. For example, 5 hydrants with 2 matches give a 2-element array in list
	/// order.
	/// </summary>
	public PuntoHidrante[] GetPuntosHidrantesConContador(bool contador_activo)
	{
		PuntoHidrante[] p = new PuntoHidrante[ListaPuntosHidrantes.Count];
		int j = 0;
		for(int i=0;i< ListaPuntosHidrantes.Count;i++) {
			PuntoHidrante ph = (PuntoHidrante)ListaPuntosHidrantes[i];
			if(ph.GetContador()==contador_activo) {
				p[j]=ph;
				j++;
			}
		}
		PuntoHidrante[] ph_ = new PuntoHidrante[j];
		for(int i=0;i<j;i++) {
			ph_[i]=p[i];
		}
		return ph_;
	}
	#endregion
    }
}
