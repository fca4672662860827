/*
 * Represents one row of the gasto_especial table (a special expense). It can be loaded by id, by
 * name, or from a hashtable of column values, then saved, deleted and serialized. Loading goes
 * through Existe, which stores the query result in the shared rs_query field, and then
 * SeleccionarFila, which needs exactly one row and hands it to EscribirAtributos. Saving updates
 * an existing id or inserts when there is none; while A_numTransaccion is set, the statement is
 * queued on that transaction instead of run. Per-use charges are the hectare price times the
 * surface of a use, and that surface comes from a use-specific class chosen by comparing the use's
 * type with denominations read from XML configuration. The configuration is read once into static
 * fields on first construction.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO{
	[Serializable]
	public class GastoEspecial : GastoEspecialGeneral, ISerializable{
		private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(nameof(GastoEspecial));

		// Atributos de clase de configuracion
		private static int? A_tipoPagador_tamanyo = null;
		private static int? A_aplicacionDerrama_tamanyo = null;
		/// <summary>
		/// Comma-separated list of the values SetTipoPagador accepts.
		/// </summary>
		private static string A_tipoPagador_check = "";

		/// <summary>
		/// Denomination of each use type, read from its own configuration file; GetSuperficieUso
		/// compares Uso.GetTipo against these strings.
		/// </summary>
		private static string A_usoAgricola = "";
		private static string A_usoIndustrial = "";
		private static string A_usoGanadero = "";
		private static string A_usoUrbano = "";
		private static string A_usoPrecario = "";

		private static int? A_precioHectarea_tamanyo = null;
		private static int? A_precioHectarea_pDecimal = null;

		/// <summary>
		/// Static guard, so the configuration files are read only by the first constructor call for
		/// the type.
		/// </summary>
		private static bool check_init = false;			

		// Atributos de instancia o de clase
		private const int filas_seleccionadas = 1;

		private string A_aplicacionDerrama = "";
		private string A_tipoPagador = "";
		private double? A_precioHectarea = null;
		
		/// <summary>
		/// Set either by EscribirAtributos when the row has an id_facturacion, or lazily by
		/// GetObjectData.
		/// </summary>
		private Facturacion A_obj_facturacion;

		/// <summary>
		/// A single Uso object reused by every GetSuperficieUso call, which reloads it each time.
		/// </summary>
		private Uso A_obj_uso; // Gasto especial tiene un solo Uso

		/// <summary>
		/// Holds GastoAplicacion objects; LoadGastoAplicacionPorEspecial refills it,
		/// InsertarListaGastosAplicacion saves its entries, and EliminarListaGastosAplicacion
		/// deletes the first indice of them.
		/// </summary>
		private ArrayList listaGastosAplicacion = new ArrayList();
		
		// Constructor de la clase 
		public GastoEspecial() : base() {
			// Created here because GetSuperficieUso calls LoadUso on it without creating it.
			A_obj_uso = new Uso(); // inicializamos un uso
			InitParameters();
		}
		// Confuguración de parametros de la clase
		private void InitParameters(){
			string file_conf = "GastoEspecial_conf.xml";

			if (!check_init) {
				A_tipoPagador_tamanyo = Utilidades.GetVariableXml (file_conf, "tipoPagador", "tamanyo");
				A_aplicacionDerrama_tamanyo = Utilidades.GetVariableXml (file_conf, "aplicacionDerrama", "tamanyo");
				A_precioHectarea_tamanyo = Utilidades.GetVariableXml (file_conf, "precioHectarea", "tamanyo");
				A_precioHectarea_pDecimal = Utilidades.GetVariableXml (file_conf, "precioHectarea", "parteDecimal");
				A_tipoPagador_check = Utilidades.GetCadenaXml (file_conf, "tipoPagador", "check");

				A_usoAgricola = Utilidades.GetCadenaXml ("UsoAgricola_conf.xml", "tipo", "denominacion");
				A_usoPrecario = Utilidades.GetCadenaXml ("UsoPrecario_conf.xml", "tipo", "denominacion");
				A_usoIndustrial = Utilidades.GetCadenaXml ("UsoIndustrial_conf.xml", "tipo", "denominacion");
				A_usoGanadero = Utilidades.GetCadenaXml ("UsoGanadero_conf.xml", "tipo", "denominacion");
				A_usoUrbano = Utilidades.GetCadenaXml ("UsoUrbano_conf.xml", "tipo", "denominacion");

				check_init = true;
			}
		}

		// Métodos de la clase
		public bool LoadGastoEspecial(int? id){
			// Clears first so a failed lookup does not leave the previous expense's values in
			// place.
			this.CleanGastoEspecial ();
			if (id != null) {
				// Existe fills rs_query, which SeleccionarFila then consumes. Error codes: -1 for
				// a row count other than one or a parse failure, -2 for no row, -3 for a null id.
				if (Existe (id)) {
					if (SeleccionarFila (rs_query)) {
						return true;	
					} else {
						err.SetCodigo ("GastoEspecial-LoadGastoEspecial-int?-1");
						return false;	
					}
				} else {
					err.SetCodigo ("GastoEspecial-LoadGastoEspecial-int?-2");
					return false;
				}
			} else {
				err.SetCodigo ("GastoEspecial-LoadGastoEspecial-int?-3");
				return false;
			}

		}

		public bool LoadGastoEspecial(string nombre) {
			this.CleanGastoEspecial ();
			// Same sequence as the id overload, but the row is selected by name through
			// GenerarWhereMayMin.
			if (Existe (nombre)) {
				if (SeleccionarFila (rs_query)) {
					return true;	
				} else {
					err.SetCodigo ("GastoEspecial-LoadGastoEspecial-string-1");
					return false;	
				}
			} else {
				err.SetCodigo ("GastoEspecial-LoadGastoEspecial-string-2");
				return false;
			}
		}

		public bool LoadGastoEspecial(Hashtable hash_valores){
			CleanGastoEspecial ();
			// There is no try/catch here, so a missing key or an unparsable number in hash_valores
			// throws out of this method.
			if (EscribirAtributos (hash_valores)) {
				return true;
			} else {
				err.SetCodigo ("GastoEspecial-LoadGastoEspecial-1");
				return false;
			}
		}

		private bool SeleccionarFila(ArrayList lista_query){
			try{
				// Zero or several rows are both rejected, so a name matching more than one row
				// cannot be loaded.
				if (lista_query.Count == filas_seleccionadas) {
					Hashtable hash_valores = new Hashtable ();
					// Turns the single row into the hashtable that EscribirAtributos reads by
					// column name.
					hash_valores = Utilidades.LeerArray (lista_query);
					if (EscribirAtributos (hash_valores)) {					
						return true;					
					} else {
						return false;
					}
				} else {
					return false;
				}
			} catch{
				return false; 
			}			
		}

		/// <summary>
		/// Keys other than precio_hectarea and id_facturacion must be present: calling ToString on
		/// a missing entry throws. For those two keys, an empty string leaves the field as it was,
		/// which is null after CleanGastoEspecial.
		/// </summary>
		private bool EscribirAtributos(Hashtable hash_valores){
			A_id = int.Parse (hash_valores ["id"].ToString ());
			A_cuentaContabilidad = hash_valores ["cuenta_contabilidad"].ToString ();
			A_descripcion = hash_valores ["descripcion"].ToString ();
			A_nombre = hash_valores ["nombre"].ToString ();
			A_aplicacionDerrama = hash_valores ["aplicacion_derrama"].ToString ();
			A_tipoPagador = hash_valores ["tipo_pagador"].ToString ();

			if (hash_valores ["precio_hectarea"].ToString ().Length > 0) {
				// double.Parse without a culture argument uses the current culture, so the decimal
				// separator the stored text needs depends on the machine's settings.
				A_precioHectarea = double.Parse (hash_valores ["precio_hectarea"].ToString ());
			}
			
			if (hash_valores ["id_facturacion"].ToString ().Length > 0) {
				A_idFacturacion = int.Parse (hash_valores ["id_facturacion"].ToString ());
			}

			// Loads the billing object as soon as the row is read; the result of LoadFacturacion
			// is not checked.
			if(hash_valores["id_facturacion"].ToString().Length > 0){
				int id_facturacion = int.Parse (hash_valores ["id_facturacion"].ToString ());
				A_obj_facturacion = new Facturacion ();
				A_obj_facturacion.LoadFacturacion (id_facturacion);
			}

			return true;
		}	

		// Métodos Getters GastoEspecial
		public string GetAplicacionDerrama(){
			return this.A_aplicacionDerrama;
		}

		public string GetTipoPagador(){
			return this.A_tipoPagador;
		}

		public double? GetPrecioHectarea(){
			return this.A_precioHectarea;
		}	

		/// <summary>
		/// Replaces listaGastosAplicacion with the stored applications of this expense; a failed query
		/// returns false and the caller gets an empty array.
		/// </summary>
		private bool LoadGastoAplicacionPorEspecial(){
			try{
				ListaGastosAplicacion lst_gastos_aplicacion = new ListaGastosAplicacion ();

				// Filters the application list by this expense's id, so A_id must be loaded before
				// calling.
				lst_gastos_aplicacion.SetWhere ("id_gasto_especial = " + this.A_id);
				lst_gastos_aplicacion.EjecutaSelect ();

				this.err.AddListaErrores(this.database.GetError().GetLista());
			
				GastoAplicacion[] gastos_aplicacion = lst_gastos_aplicacion.LoadGastoAplicacion();

				// The list is cleared only after the query has run, so an exception earlier leaves
				// the previous contents.
				this.listaGastosAplicacion.Clear ();

				if (gastos_aplicacion != null) {
					for (int i = 0; i < gastos_aplicacion.Length; i++) {
						this.listaGastosAplicacion.Add (gastos_aplicacion [i]);
					}
				}
				return true;
			}
			catch{
				return false;
			}
		}

		/// <summary>
		/// Copies the untyped list into a typed array. When loading fails, the caller gets an empty
		/// array and no error code is set.
		/// </summary>
		public GastoAplicacion[] GetGastosAplicacionPorEspecial(){
			GastoAplicacion[] gastos_aplicacion;

			if (!LoadGastoAplicacionPorEspecial ()) {
				gastos_aplicacion = new GastoAplicacion[0];
			} else {
				gastos_aplicacion = new GastoAplicacion[listaGastosAplicacion.Count];
				for (int i = 0; i < listaGastosAplicacion.Count; i++) {
					gastos_aplicacion [i] = (GastoAplicacion)listaGastosAplicacion [i];
				}
			}
			return gastos_aplicacion;
		}

		// Guardar un único uso en un gasto especial
		public bool SaveGastoAplicacion(bool casoEspecial, int? idUso, int? idGastoEspecial){			
			_logger.Info("Entro en SaveGastoAplicacion");
			GastoAplicacion obj_gastoAplicacion = new GastoAplicacion ();
			_logger.Debug("Gasto Aplicacion creado");
			
			obj_gastoAplicacion.SetCasoEspecial (casoEspecial);
			_logger.Debug("Asignado caso especial");
			
			double? superficieUso = GetSuperficieUso (idUso);
			_logger.Debug("recuperado superficie uso"+superficieUso.Value+"precio hectarea "+ this.A_precioHectarea);

			// Example: a price of 30.5 per hectare on a use of 2 hectares gives a total of 61. A
			// use of unknown type has surface 0, so its total is 0.
			double? totalGasto = this.A_precioHectarea.Value * superficieUso.Value;
			obj_gastoAplicacion.SetTotalGasto(totalGasto);		
			_logger.Debug("Asignado Total Gasto");
			
			obj_gastoAplicacion.SetUso(idUso);
			_logger.Debug("Asignado iduso");
			obj_gastoAplicacion.SetIdGastoEspecial(idGastoEspecial);
			_logger.Debug("Asignado idGAstoEspecial");
			_logger.Debug("Llamo a grabar SaveGastoAplicacion");

			return obj_gastoAplicacion.SaveGastoAplicacion();
		}

		/// <summary>
		/// Creates all use applications for the expense inside one transaction. The queued
		/// statements are executed together, or cancelled if queuing fails.
		/// </summary>
		public bool SaveAllUsos(bool casoEspecial, int idGastoEspecial){
			bool saveGastoEspecial;
		
			GastoAplicacion obj_gastoAplicacion = new GastoAplicacion ();
			// Reuses an open transaction, so these writes join the statements already queued on
			// it. A_numTransaccion keeps its number after either outcome below.
			if(!A_numTransaccion.HasValue){
				this.A_numTransaccion = this.database.AddTransaccion();
			}

			saveGastoEspecial = obj_gastoAplicacion.SaveAllUsos (casoEspecial, idGastoEspecial, this.A_numTransaccion, this.A_precioHectarea);

			if (saveGastoEspecial) {
				if (obj_gastoAplicacion.EjecutaTransaccion (this.A_numTransaccion)) {
					return true;			
				} else {
					return false;
				}
			} else {
				obj_gastoAplicacion.CancelaTransaccion (this.A_numTransaccion);
				return false;
			}
		}

		public bool RefreshUsos(int idGastoEspecial){
			GastoAplicacion obj_gastoAplicacion = new GastoAplicacion ();

			// Recalculation of the existing applications is delegated to GastoAplicacion, using
			// the current hectare price.
			bool refactorUsos = obj_gastoAplicacion.RefreshUsos(idGastoEspecial,this.A_precioHectarea);

			return refactorUsos;
		}
    
		// Actualizar un único uso en un gasto especial
		public bool UpdateGastoAplicacionPorEspecial(int? idGastoAplicacion, bool casoEspecial, int? idUso, int? idGastoEspecial){			
			GastoAplicacion obj_gastoAplicacion = new GastoAplicacion ();			
			obj_gastoAplicacion.LoadGastoAplicacion(idGastoAplicacion);
			obj_gastoAplicacion.SetId(idGastoAplicacion);
			obj_gastoAplicacion.SetCasoEspecial (casoEspecial);
			// Unlike SaveGastoAplicacion, this uses lifted nullable arithmetic: a null price gives
			// a null total instead of throwing.
			obj_gastoAplicacion.SetTotalGasto(this.A_precioHectarea * GetSuperficieUso(idUso));
			obj_gastoAplicacion.SetUso(idUso);
			obj_gastoAplicacion.SetIdGastoEspecial(idGastoEspecial);
			obj_gastoAplicacion.SetNumTransaccion(this.A_numTransaccion);

			return obj_gastoAplicacion.SaveGastoAplicacion();
		}

		/// <summary>
		/// Saves every listed application under this expense's id, recomputing each total from the
		/// use's surface. It stops at the first failure and records that position in indice.
		/// Example: with three entries where the third fails, indice becomes 2, and
		/// EliminarListaGastosAplicacion deletes the first two.
		/// </summary>
		public bool InsertarListaGastosAplicacion(){
			int? id_ga_aux = null;
			int? id_uso_aux = null;
			for (int i = 0; i < listaGastosAplicacion.Count; i++) {				
				((GastoAplicacion)listaGastosAplicacion [i]).SetIdGastoEspecial (this.A_id);
				((GastoAplicacion)listaGastosAplicacion [i]).SetId (((GastoAplicacion)listaGastosAplicacion [i]).GetId ());
				((GastoAplicacion)listaGastosAplicacion [i]).SetCasoEspecial (((GastoAplicacion)listaGastosAplicacion [i]).GetCasoEspecial ());

				// The surface is looked up through the id of the use already attached to the
				// application.
				id_uso_aux = ((GastoAplicacion)listaGastosAplicacion [i]).GetUso ().GetId ();
				((GastoAplicacion)listaGastosAplicacion [i]).
						SetTotalGasto (GetSuperficieUso (id_uso_aux) * 
									   this.A_precioHectarea
									   );
				
				if (!((GastoAplicacion)listaGastosAplicacion [i]).SaveGastoAplicacion ()) {
					this.indice = i;					
					return false;
				} else {
					id_ga_aux = ((GastoAplicacion)listaGastosAplicacion [i]).GetId ();
					((GastoAplicacion)listaGastosAplicacion [i]).SetId (id_ga_aux);
				}				
			}
			return true;
		}

		/// <summary>
		/// Deletes the entries saved before the failure recorded in indice, and stops at the first
		/// delete that fails.
		/// </summary>
		private bool EliminarListaGastosAplicacion(){

			int? id_ga_aux = null;
			for (int i = 0; i < this.indice; i++) {
				id_ga_aux = ((GastoAplicacion)listaGastosAplicacion [i]).GetId ();
				((GastoAplicacion)listaGastosAplicacion [i]).SetId (id_ga_aux);

				if (!((GastoAplicacion)listaGastosAplicacion [i]).DeleteGastoAplicacion ()) {
					return false;
				} 
			}
			return true;
		}

		// Metodos Privados
		private double? GetSuperficieUso(int? idUso){
			A_obj_uso.LoadUso (idUso); // Cargamos un uso

			if (A_obj_uso.GetTipo () == A_usoAgricola) {
				UsoAgricola obj_usoAgricola = new UsoAgricola();
				obj_usoAgricola.LoadUsoAgricola(idUso); // recogemos los datos de uso agrario y calculamos la superficie
				return obj_usoAgricola.GetSuperficie();
			} else if (A_obj_uso.GetTipo () == A_usoPrecario) {
				UsoPrecario obj_usoPrecario = new UsoPrecario();
				obj_usoPrecario.LoadUsoPrecario(idUso); // recogemos los datos de uso precario y calculamos la superficie
				return obj_usoPrecario.GetSuperficie();
			} else if (A_obj_uso.GetTipo () == A_usoGanadero) {
				UsoGanadero obj_ganadero = new UsoGanadero ();
				obj_ganadero.LoadUsoGanadero (idUso); // recogemos los datos de uso ganadero y calculamos la superficie
				return obj_ganadero.GetHectareasEquiparadas ();
			} else if (A_obj_uso.GetTipo () == A_usoIndustrial) {
				UsoIndustrial obj_industrial = new UsoIndustrial ();
				obj_industrial.LoadUsoIndustrial (idUso); // recogemos los datos de uso industrial y calculamos la superficie
				return obj_industrial.GetHectareasEquiparadas ();
			} else if (A_obj_uso.GetTipo () == A_usoUrbano) {
				UsoUrbano obj_urbano = new UsoUrbano ();
				obj_urbano.LoadUsoUrbano (idUso); // recogemos los datos de uso urbano y calculamos la superficie
				return obj_urbano.GetHectareasEquiparadas ();
			} else {	
				// An unmatched type yields 0, so any charge computed from it is 0 rather than an
				// error.
				return 0;
			}
		}

		// Actualizar un gasto especial
		public bool SaveGastoEspecial(){
			// A set id whose row no longer exists gives error -2; no insert is attempted in that
			// case.
			if (A_id != null) {
				// Existe also overwrites rs_query as a side effect.
				if (Existe (A_id)) {
					if (Actualizar ()) {
						return true;			
					} else {
						err.SetCodigo ("GastoEspecial-SaveGastoEspecial-1");
						return false;
					}
				} else {
					err.SetCodigo ("GastoEspecial-SaveGastoEspecial-2");
					return false;
				}
			} else { // si no existe lo hace insert
				if (Insertar ()) {
					return true;
				} else {
					err.SetCodigo ("GastoEspecial-SaveGastoEspecial-3");
					return false;
				}
			}
		}
    
		/// <summary>
		/// The delete runs immediately, even when A_numTransaccion is set, and it clears the object
		/// only when it succeeds.
		/// </summary>
		public bool DeleteGastoEspecial(){
			if (Existe (A_id)) {
				// Realizar Delete por bases de datos
				this.database.SetDelete ("gasto_especial");
				this.database.SetWhere ("id = " + A_id);
				// EjecutaDelete reports failure as -1; any other value counts as success.
				if (this.database.EjecutaDelete () != -1) {
					CleanGastoEspecial ();
					return true;				
				} else {
					this.err.AddListaErrores (this.database.GetError ().GetLista ());
					this.err.SetCodigo ("GastoEspecial-DeleteGastoEspecial-1");
					return false;
				}
			} else {
				err.SetCodigo ("GastoEspecial-DeleteGastoEspecial-2");
				return false;
			}
		}

		public bool EjecutaTransaccion(int? numTransaccion){
			// The value goes through ToString, so a null numTransaccion becomes an empty string
			// and int.Parse throws a FormatException.
			return this.database.EjecutaTransaccion (int.Parse (numTransaccion.ToString ()));
		}
		// Setter de la clase GastoEspecial
		public bool SetAplicacionDerrama(string aplicacionDerrama){		
			// The limit is a nullable int, and a lifted comparison with null is false, so every
			// value is rejected until the configuration is loaded. A null argument throws.
			if (aplicacionDerrama.Length <= A_aplicacionDerrama_tamanyo) {
				A_aplicacionDerrama = aplicacionDerrama;
				return true;
			}else{
				err.SetCodigo ("GastoEspecial-SetAplicacionDerrama-1");
				return false;
			}
		}

		public bool SetTipoPagador(string tipoPagador){
			// The match is exact and case-sensitive, with no trimming. With a check list "X, Y",
			// the second accepted value would be " Y" with a leading space.
			string[] tipoPagador_check = A_tipoPagador_check.Split(',');
			
			for (int i = 0; i < tipoPagador_check.Length; i++) {
				if (tipoPagador_check [i] == tipoPagador && tipoPagador.Length <= A_tipoPagador_tamanyo) {
					A_tipoPagador = tipoPagador;
					return true;
				}
			}

			err.SetCodigo ("GastoEspecial-SetTipoPagador-1");
			return false;
		}

		public bool SetPrecioHectarea(double? precioHectarea){
			// Validated against the total size and decimal-part length read from the
			// configuration. Null is passed on to ComprobarFormatoNumerico as-is.
			if (Utilidades.ComprobarFormatoNumerico (precioHectarea, A_precioHectarea_tamanyo, A_precioHectarea_pDecimal)) {
				A_precioHectarea = precioHectarea;
				return true;
			} else {
				err.SetCodigo ("GastoEspecial-SetPrecioHectarea-1");
				return false;
			}
		}

		// metodos de consulta
		private bool Existe(int? id){
			// The result is kept in rs_query so the Load methods can read the row without querying
			// again.
			rs_query = ConsultaBD (id);
			if (rs_query.Count > 0) {
				return true;
			} else {
				return false;
			}
		}

		private bool Existe(string nombre){
			rs_query = ConsultaBD (nombre);
			if (rs_query.Count > 0) {
				return true;
			} else {
				return false;
			}
		}
	
		private void Seleccionar(){
			// Selects exactly the columns that EscribirAtributos reads by name.
			database.SetSelect ("id, nombre, descripcion, cuenta_contabilidad, id_facturacion, aplicacion_derrama, precio_hectarea, tipo_pagador");
			database.SetFrom("gasto_especial","","");
		}

		private ArrayList ConsultaBD(int? id){
			Seleccionar ();
			database.SetWhere ("id = " + Utilidades.ComprobarNulo (id));
			ArrayList lista_query = database.EjecutaSelect ();
			// Database errors are appended to err even when the query returned rows.
			err.AddListaErrores (database.GetError ().GetLista ());
			return lista_query;
		}

		private ArrayList ConsultaBD(string nombre){
			Seleccionar ();
			database.SetWhere (Utilidades.GenerarWhereMayMin (nombre, "nombre"));
			ArrayList lista_query = database.EjecutaSelect ();
			err.AddListaErrores (database.GetError ().GetLista ());
			return lista_query;
		}

		// Con numero de transaccion la orden se encola en ella y se aplica al ejecutarla.
		private bool Actualizar(){
			database.SetUpdate ("gasto_especial");
			string modificaciones = "nombre = " + Utilidades.ComprobarNulo (A_nombre) + ", descripcion = " + Utilidades.ComprobarNulo (A_descripcion);
			modificaciones += ", cuenta_contabilidad = " + Utilidades.ComprobarNulo (A_cuentaContabilidad) + ", id_facturacion = " + Utilidades.ComprobarClaveAjena (A_idFacturacion);
			modificaciones += ", aplicacion_derrama = " + Utilidades.ComprobarNulo (A_aplicacionDerrama) + ", precio_hectarea = " + database.DoubleToNumeric (A_precioHectarea);
			modificaciones += ", tipo_pagador = " + Utilidades.ComprobarNulo (A_tipoPagador);
			database.SetModificaciones (modificaciones);
			database.SetWhere ("id = " + A_id);
			int resultado;
			// A value of -1 from either path is treated as failure.
			if (A_numTransaccion != null) {
				resultado = int.Parse (database.AddQueryToTransaccion (A_numTransaccion.Value).ToString ());
			} else {
				resultado = database.EjecutaUpdate ();
			}
			if (resultado == -1) {
				err.AddListaErrores (database.GetError ().GetLista ());
				return false;
			}
			return true;
		}

		/// <summary>
		/// The id column is not inserted; A_id takes whatever the insert call returns. On -1 it is
		/// reset to null, so a later SaveGastoEspecial tries to insert again.
		/// </summary>
		private bool Insertar(){
			database.SetInsert ("gasto_especial");
			database.SetInsertCampos ("nombre, descripcion, cuenta_contabilidad, id_facturacion, aplicacion_derrama, precio_hectarea, tipo_pagador");
			string valores = Utilidades.ComprobarNulo (A_nombre) + ", " + Utilidades.ComprobarNulo (A_descripcion) + ", " + Utilidades.ComprobarNulo (A_cuentaContabilidad);
			valores += ", " + Utilidades.ComprobarClaveAjena (A_idFacturacion) + ", " + Utilidades.ComprobarNulo (A_aplicacionDerrama);
			valores += ", " + database.DoubleToNumeric (A_precioHectarea) + ", " + Utilidades.ComprobarNulo (A_tipoPagador);
			database.SetInsertValores (valores);
			if (A_numTransaccion != null) {
				A_id = int.Parse (database.AddQueryToTransaccion (A_numTransaccion.Value).ToString ());
			} else {
				A_id = database.EjecutaInsert ();
			}
			if (A_id == -1) {
				err.AddListaErrores (database.GetError ().GetLista ());
				A_id = null;
				return false;
			}
			return true;
		}

		// Aplica el gasto a los usos activos de las parcelas dadas ("12,7,..."), a precio por hectarea.
		public bool SaveGastoAplicacionByParcela(string arrayIdParcelas){
			GastoAplicacion obj_gastoAplicacion = new GastoAplicacion ();
			// The helper's errors are copied into err whether or not it succeeded.
			bool resultado = obj_gastoAplicacion.SaveUsosByParcelas (this.A_id, this.A_precioHectarea, arrayIdParcelas);
			err.AddListaErrores (obj_gastoAplicacion.GetError ().GetLista ());
			return resultado;
		}

		/// <summary>
		/// Resets this class's fields and then the base fields; listaGastosAplicacion and indice
		/// are left untouched.
		/// </summary>
		public void CleanGastoEspecial(){
			A_aplicacionDerrama = "";
			A_tipoPagador = "";
			A_precioHectarea = null;
			A_obj_facturacion = null;
			CleanGastoEspecialGeneral ();
		}

		protected GastoEspecial (SerializationInfo info, StreamingContext context){
				
		}

		/// <summary>
		/// Writes the fields under fixed names. Billing is stored by name, loaded on demand when
		/// only its id is known, and an empty string is stored when there is no id.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context){

			info.AddValue ("Id", this.A_id);
			info.AddValue ("CuentaContabilidad", this.A_cuentaContabilidad);
			info.AddValue ("Descripcion", this.A_descripcion);
			info.AddValue ("Nombre", this.A_nombre);
			info.AddValue ("AplicacionDerrama", this.A_aplicacionDerrama);
			info.AddValue ("PrecioHectarea", this.A_precioHectarea);
			info.AddValue ("TipoPagador", this.A_tipoPagador);
			info.AddValue ("Transaccion", this.A_numTransaccion);
			string nombre_facturacion = "";
			if (this.A_idFacturacion != null) {
				if (object.ReferenceEquals (null, this.A_obj_facturacion)) {
					this.A_obj_facturacion = new Facturacion ();
					this.A_obj_facturacion.LoadFacturacion (this.A_idFacturacion.Value);
				}
				nombre_facturacion = this.A_obj_facturacion.GetNombre ();
			}

			info.AddValue ("Facturacion", nombre_facturacion);
			info.AddValue ("Error", this.err);						
		}
	}
}
