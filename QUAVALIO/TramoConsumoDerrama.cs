using System;
using System.Collections;

namespace QUAVALIO
{

	[Serializable()]
	public class TramoConsumoDerrama : CapaNegocioBase, System.Runtime.Serialization.ISerializable {

		private const int filas_seleccionadas = 1;

		/// <summary>
		/// Declaración de Atributos de la clase
		/// </summary>
	
		private ArrayList listaGastosAplicacionConsumo = new ArrayList();
		private	int? A_id = null;
		private string A_tipoPrecio = "";
		private string A_tipoGasto = "";
		private int? A_idGastoEspecialConsumo = null;
		private int? A_limiteInferior = null;
		private int? A_limiteSuperior = null;
		private double? A_precio = null;
		private int? A_numTransaccion = null;

		//atributos configurables

		private static int? A_tipoPrecio_tamanyo = null;
		private static int? A_tipoGasto_tamanyo = null;
		private static string A_tipoPrecio_check = "";
		private static string A_tipoGasto_check = "";
		private static int? A_precio_tamanyo = null;
		private static int? A_precio_pDecimal = null;
		private static bool check_init = false;
		
		/// <summary>
		/// Constructora de la clase TramoConsumoDerrama
		/// la asignación de los parámetros configurables se
		/// realiza únicamente la primera vez que se llama
		/// a esta constructora
		/// </summary>
		public TramoConsumoDerrama() 
		{
		    this.InitParameters();    
		} 
		
		private void InitParameters()
		{
			string conf = "TramoConsumoDerrama_conf.xml";

			// The configuration file is read only once per process; every later instance shares
			// these static limits and check lists, so changes to the file take effect only after a
			// restart.
			if (!check_init) {
				A_tipoPrecio_tamanyo = Utilidades.GetVariableXml(conf,"tipo_precio", "tamanyo");
				A_tipoGasto_tamanyo = Utilidades.GetVariableXml(conf,"tipo_gasto", "tamanyo");
				A_precio_tamanyo  = Utilidades.GetVariableXml(conf, "precio", "tamanyo");
				A_precio_pDecimal = Utilidades.GetVariableXml(conf, "precio", "parteDecimal");
				A_tipoPrecio_check = Utilidades.GetCadenaXml(conf,"tipo_precio", "check");
				A_tipoGasto_check = Utilidades.GetCadenaXml(conf,"tipo_gasto", "check");
				check_init = true;
			}
		}
		
		/// <summary>
		/// Carga en memoria todos los valores de un tramo consumo derrama
		/// </summary>
		/// <param name="id">Id. tramo consumo derrama</param>
		/// <returns>True -> éxito, false-> error</returns>
		public bool LoadTramoConsumoDerrama(int? id) {

			//borramos lo anterior

			this.CleanTramoConsumoDerrama();

			if (id != null) {

				if (this.Existe(id)) {

					ArrayList arrayAux = this.ConsultaBD(id);
				
					if (this.SeleccionarFila(arrayAux)) {
						return true;
					} else {
						this.err.SetCodigo("TramoConsumoDerrama-LoadTramoConsumoDerrama-int?-1");
						return false;	
					}
				} else {
					this.err.SetCodigo("TramoConsumoDerrama-LoadTramoConsumoDerrama-int?-2");
					return false;
				}
			} else {
				this.err.SetCodigo("TramoConsumoDerrama-LoadTramoConsumoDerrama-int?-3");
				return false;
			}

		}

		/// <summary>
		/// Carga en memoria los datos del tramo consumo derrama procedentes de un
		/// Hashtable
		/// </summary>
		public bool LoadTramoConsumoDerrama(Hashtable hash_valores) {

			//borramos lo anterior

			this.CleanTramoConsumoDerrama();

			if (this.EscribirAtributos(hash_valores)){
				return true;
			} else {
				this.err.SetCodigo("TramoConsumoDerrama-LoadTramoConsumoDerrama-1");
				return false;
			}
		}

		private bool SeleccionarFila (ArrayList lista_query) {

			try {
				// Exactly one row is required; zero or several rows for the id count as a load
				// failure.
				if (lista_query.Count == filas_seleccionadas) {

					Hashtable resultados = Utilidades.LeerArray (lista_query);

					if (this.EscribirAtributos(resultados)) {
						return true;
					} else return false;
					
				} else return false;			
		
			} catch {
				return false;
			}
		}


		/// <summary>
		/// Lee atributos
		/// </summary>
		private bool EscribirAtributos (Hashtable hash_valores) {

			// id, tipo_precio, tipo_gasto, precio and both limits must be present in the table; a
			// missing key throws here, and that is caught only when the call comes through
			// SeleccionarFila. Optional numeric fields stay null when they arrive as empty text.
			A_id = int.Parse(hash_valores["id"].ToString());
			A_tipoPrecio = hash_valores["tipo_precio"].ToString();
			A_tipoGasto = hash_valores["tipo_gasto"].ToString();

			if (hash_valores["precio"].ToString().Length > 0)
				A_precio = double.Parse(hash_valores["precio"].ToString());

			if (hash_valores["limite_inferior"].ToString().Length > 0)
				A_limiteInferior = int.Parse(hash_valores["limite_inferior"].ToString());

			if (hash_valores["limite_superior"].ToString().Length > 0)
				A_limiteSuperior = int.Parse(hash_valores["limite_superior"].ToString());

			if (hash_valores["id_gasto_especial_consumo"].ToString().Length > 0)
				A_idGastoEspecialConsumo = int.Parse(hash_valores["id_gasto_especial_consumo"].ToString());

			// The related expense lines are loaded with the id just read, so A_id must be set
			// before this call.
			if (!this.LoadGastoAplicacionConsumoPorEspecial()) return false;

			return true;
		}

		private bool LoadGastoAplicacionConsumoPorEspecial() {

			try {
				ListaGastosAplicacionConsumo lista = new ListaGastosAplicacionConsumo();
				// The filter is built from A_id; when it is null the condition ends after "=".
				lista.SetWhere("id_tramo_consumo_derrama = "+A_id);
				lista.EjecutaSelect();
				// Database errors are added to the error list, but the method still returns true,
				// so a failed select simply leaves the list empty.
				this.err.AddListaErrores(this.database.GetError().GetLista());

				GastoAplicacionConsumo[] listaGastos = lista.LoadGastoAplicacionConsumo();
				if ( listaGastos != null) {
					for (int x = 0; x < listaGastos.Length; x++) {
						this.listaGastosAplicacionConsumo.Add(listaGastos[x]);
					}
				}
				return true;
			} catch {
				return false;
			}
		}

		/// <summary>
		/// Devuelve la lista de gastosAplicacionConsumo coincidentes con el Tramo consumo derrama
		/// en memoria
		/// </summary>
		/// <returns>Array de gastosAplicacionConsumo</returns>
		public GastoAplicacionConsumo[] GetGastosAplicacionConsumoPorEspecial() 
		{
			// The result is a new array, so changing its length does not affect the internal list;
			// the GastoAplicacionConsumo elements themselves are the same objects.
			GastoAplicacionConsumo[] gastos = new GastoAplicacionConsumo[this.listaGastosAplicacionConsumo.Count];
			for (int x = 0; x < this.listaGastosAplicacionConsumo.Count; x++) {
				gastos[x] = (GastoAplicacionConsumo)this.listaGastosAplicacionConsumo[x];
			}
			return gastos;
		}

		/*                                */
		/*    METODOS DE CONSULTA         */
		/*                                */
		
		/// <summary>
		/// Devuelve el id de tramo consumo derrama
		/// </summary>
		/// <returns>Id. tramo consumo derrama</returns>
		public int? GetId() 
		{
			return this.A_id;
		}
		
		/// <summary>
		/// Devuelve el tipo de precio
		/// </summary>
		/// <returns>tipo precio</returns>
		public string GetTipoPrecio() { 			
			return this.A_tipoPrecio;
		}
		
		/// <summary>
		/// Devuelve el tipo de gasto
		/// </summary>
		/// <returns>tipo gasto</returns>
		public string GetTipoGasto() { 			
			return this.A_tipoGasto;
		}
		
		/// <summary>
		/// Devuelve el precio
		/// </summary>
		/// <returns>precio</returns>
		public double? GetPrecio() { 			
			return this.A_precio;
		}
  
		/// <summary>
		/// Devuelve el limiteInferior
		/// </summary>
		/// <returns>limiteInferior</returns>
		public int? GetLimiteInferior() { 			
			return this.A_limiteInferior;
		}
		
		/// <summary>
		/// Devuelve el limiteSuperior
		/// </summary>
		/// <returns>limiteSuperior</returns>
		public int? GetLimiteSuperior() 
		{
			return this.A_limiteSuperior;
		}
		
		/// <summary>
		/// Devuelve el id del gasto especial consumo
		/// </summary>
		/// <returns>id gasto especial consumo</returns>
		public int? GetGastoEspecialConsumo() 
		{
			return this.A_idGastoEspecialConsumo;
		}
		
		/// <summary>
		/// Devuelve el numero de transaccion
		/// </summary>
		/// <returns>numero de transaccion</returns>
		public int? GetNumTransaccion() 
		{
			return this.A_numTransaccion;
		}
		
		/// <summary>
		/// Devuelve los posibles valores modo del tipo precio
		/// </summary>
		/// <returns>valores modo tipo precio</returns>
		public string GetTipoPrecioCheck() {
			
			return A_tipoPrecio_check;
		}
		
		
		/// <summary>
		/// Devuelve los posibles valores modo del tipo gasto
		/// </summary>
		/// <returns>valores modo tipo gasto</returns>
		public string GetTipoGastoCheck() {
			
			return A_tipoGasto_check;
		}

		
		/*                                */
		/*    METODOS DE ACTUALIZACION    */
		/*           DE BBDD              */
		/*                                */
		
		/// <summary>
		/// Guarda los cambios en el tramo consumo derrama realizados en la aplicación a la base de datos
		/// si el id de id tramo consumo derrama no existe en la base de datos,
		/// se inserta una nueva fila
		/// </summary>
		/// <returns>True -> éxito, False -> fracaso</returns>
		public bool SaveTramoConsumoDerrama() {
			
			// A null id means a new tier, which is inserted. An id that is not in the table is an
			// error and is never inserted, so SetId cannot be used to create a row with a chosen
			// id.
			if (this.A_id != null) {
				if (this.Existe(this.A_id)) {
					if (this.Actualizar()) {
						return true;
					} else {
						this.err.SetCodigo("TramoConsumoDerrama-SaveTramoConsumoDerrama-1");
						return false;
					}
				} else {
					this.err.SetCodigo("TramoConsumoDerrama-SaveTramoConsumoDerrama-2");
					return false;
				}
			} else {
				if (this.Insertar()) {
					return true;
				} else {
					this.err.SetCodigo("TramoConsumoDerrama-SaveTramoConsumoDerrama-3");
					return false;
				}
			}
		}
		
		/// <summary>
		/// Actualiza los campos de la tabla tramo consumo derrama
		/// </summary>
		/// <returns>True -> éxito, False -> fracaso</returns>
		private bool Actualizar () { 
			
			this.database.SetUpdate ("tramo_consumo_derrama");
			// The text fields are quoted with their single quotes doubled. The numbers go in
			// through the helper functions, which also write a null value for an empty field.
			string set = "tipo_precio = '" + EscaparComillas(this.A_tipoPrecio) + "', tipo_gasto = '" + EscaparComillas(this.A_tipoGasto)+"'";
			set = set+", precio = " + this.database.DoubleToNumeric(this.A_precio) + ", limite_inferior = " + Utilidades.ComprobarNulo(this.A_limiteInferior);		
			set = set+", limite_superior = " + Utilidades.ComprobarNulo(this.A_limiteSuperior);		
			set = set+", id_gasto_especial_consumo = " + Utilidades.ComprobarClaveAjena(this.A_idGastoEspecialConsumo);		
			this.database.SetModificaciones(set);
			this.database.SetWhere ("id = " + this.A_id);

			// With a transaction number the update is queued in that transaction instead of being
			// run at once; the result -1 is the only failure signal checked.
			if (this.A_numTransaccion != null) {
				object res = this.database.AddQueryToTransaccion (int.Parse(this.A_numTransaccion.ToString()));
				if (int.Parse(res.ToString()) == -1) {
					this.err.AddListaErrores(this.database.GetError().GetLista());
					return false;	
				}
			} else {
				if (this.database.EjecutaUpdate() == -1) 
				{
					this.err.AddListaErrores(this.database.GetError().GetLista());
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Inserta una nueva fila con los campos de los atributos en la Tabla
		/// tramo consumo derrama
		/// </summary>
		/// <returns>True -> éxito, false -> fracaso</returns>
		private bool Insertar () 
		{
			 this.database.SetInsert ("tramo_consumo_derrama");
			 this.database.SetInsertCampos ("tipo_precio, tipo_gasto, limite_inferior, limite_superior, precio, id_gasto_especial_consumo");
			 // The order of the values must match the column list in SetInsertCampos: the limits
			 // come before precio here, unlike the UPDATE.
			 string valor = "'" + EscaparComillas(this.A_tipoPrecio) + "','" + EscaparComillas(this.A_tipoGasto) + "', " +  Utilidades.ComprobarNulo(this.A_limiteInferior);
			 valor = valor + "," +  Utilidades.ComprobarNulo(this.A_limiteSuperior)+"," +  this.database.DoubleToNumeric(this.A_precio);
			 valor = valor + "," +  Utilidades.ComprobarClaveAjena(this.A_idGastoEspecialConsumo);
			 this.database.SetInsertValores (valor);

			 if (this.A_numTransaccion != null) {
				object res = this.database.AddQueryToTransaccion (int.Parse(this.A_numTransaccion.ToString()));
				// Inside a transaction the value returned by AddQueryToTransaccion is taken as the
				// new id, so that call must return the inserted id, or -1 on failure, for the
				// check below to work.
				this.A_id = int.Parse(res.ToString());
			 } else {
				this.A_id = this.database.EjecutaInsert();
			 }
			 // On failure the id is set back to null, so that a later SaveTramoConsumoDerrama
			 // tries an insert again instead of an update on a row that does not exist.
			 if (this.A_id == -1) {
				this.err.AddListaErrores(this.database.GetError().GetLista());
				this.A_id = null;
				return false;
			 }
			 return true;
		}
		
		/// <summary>
		/// Elimina el tramo consumo derrama actual de la base de datos
		/// </summary>
		/// <returns>True -> éxito, False -> fracaso</returns>
		public bool DeleteTramoConsumoDerrama() {
			
			 // With a transaction number the delete is queued in that transaction instead of being
			 // run at once, as in Actualizar.
			 if (this.Existe(this.A_id)) {
			 
				ArrayList auxiliar = this.ConsultaBD(this.A_id);
		
				this.database.SetDelete ("tramo_consumo_derrama");
				this.database.SetWhere ("id = " + this.A_id);
				
				bool fallo;
				if (this.A_numTransaccion != null) {
					object res = this.database.AddQueryToTransaccion (int.Parse(this.A_numTransaccion.ToString()));
					fallo = int.Parse(res.ToString()) == -1;
				} else {
					fallo = this.database.EjecutaDelete() == -1;
				}
				
				if (fallo)
				{
					this.err.AddListaErrores(this.database.GetError().GetLista());
					this.err.SetCodigo("TramoConsumoDerrama-DeleteTramoConsumoDerrama-1");
					return false;
				} else {
					// After a successful delete the fields are cleared, but A_id and
					// A_numTransaccion are left unchanged, so a later Save finds no row and fails
					// with code -2.
					this.CleanTramoConsumoDerrama();
					return true;
				}
			} else {
				this.err.SetCodigo("TramoConsumoDerrama-DeleteTramoConsumoDerrama-2");
				return false;
			}					 
		}
		
		/*                            */
		/* METODOS QUE ASIGNAN VALORES */
		/* A ATRIBUTOS                */
		/*                            */
		
		/// <summary>
		/// Asigna el id del gasto especial consumo
		/// </summary>
		/// <param name="idGastoEspecialConsumo">id gasto especial consumo</param>
		/// <returns>True -> éxito, False -> fracaso</returns>
		public bool SetGastoEspecialConsumo(int? idGastoEspecialConsumo) {
			A_idGastoEspecialConsumo = idGastoEspecialConsumo;
			return true;
		}
		
		/// <summary>
		/// Asigna el id del tramo consumo derrama
		/// </summary>
		/// <param name="id">Id. tramo consumo derrama</param>
		/// <returns>True -> éxito, False -> fracaso</returns>
		public bool SetId(int? id) {
			A_id = id;
			return true;
		}
   
		/// <summary>
		/// Asigna el tipo precio consumo
		/// </summary>
		/// <param name="tipoPrecio">tipo_precio</param>
		/// <returns>True -> éxito, False -> fracaso</returns>
		public bool SetTipoPrecio (string tipoPrecio) {
			
			// A_tipoPrecio_check holds the accepted values as one comma-separated string from the
			// configuration file; the value must equal one entry exactly, case and spaces
			// included, and also fit the configured length. With "fijo,variable" and a limit of 8,
			// "fijo" is accepted, while "Fijo" and "fijo " are rejected and leave the previous
			// value in place.
			string[] nombres_check = A_tipoPrecio_check.Split(',');
			
			for (int x = 0; x < nombres_check.Length; x++) {
				if (nombres_check[x] == tipoPrecio && tipoPrecio.Length <= A_tipoPrecio_tamanyo) {
					this.A_tipoPrecio = tipoPrecio;
					return true;
				}
			}
			this.err.SetCodigo("TramoConsumoDerrama-SetTipoPrecio-1");
			return false;			
		} 

		/// <summary>
		/// Asigna el tipo de gasto consumo
		/// </summary>
		/// <param name="tipoGasto">tipo_gasto</param>
		/// <returns>True -> éxito, False -> fracaso</returns>
		public bool SetTipoGasto (string tipoGasto) {
			
			// Same rule as SetTipoPrecio, against the comma-separated list and the length read for
			// tipo_gasto; a rejected value keeps the old one and sets the error code.
			string[] nombres_check = A_tipoGasto_check.Split(',');
			
			for (int x = 0; x < nombres_check.Length; x++) {
				if (nombres_check[x] == tipoGasto && tipoGasto.Length <= A_tipoGasto_tamanyo) {
					this.A_tipoGasto = tipoGasto;
					return true;
				}
			}
			this.err.SetCodigo("TramoConsumoDerrama-SetTipoGasto-1");
			return false;			
		} 
		
		
		/// <summary>
		/// Asigna el precio
		/// </summary>
		/// <param name="precio">precio</param>
		/// <returns>True -> éxito, False -> fracaso</returns>
		public bool SetPrecio (double? precio) {

			// The price must fit the total and decimal digits read from the configuration file.
			if (Utilidades.ComprobarFormatoNumerico(precio, A_precio_tamanyo, A_precio_pDecimal)) {
				this.A_precio = precio;
				return true;
			} else {
				this.err.SetCodigo("TramoConsumoDerrama-SetPrecio-1");
				return false;
			}
		} 
			
		/// <summary>
		/// Asigna el limite inferior
		/// </summary>
		/// <param name="limiteInferior">limiteInferior</param>
		/// <returns>True -> éxito, False -> fracaso</returns>
		public bool SetLimiteInferior (int? limiteInferior) {
			// Null is rejected, so a limit cannot be cleared through this setter; only
			// CleanTramoConsumoDerrama sets it back to null.
			if (limiteInferior != null) {
				this.A_limiteInferior = limiteInferior;
				return true;
			} else {
				this.err.SetCodigo("TramoConsumoDerrama-SetLimiteInferior-1");
				return false;
			}
		} 
		
		/// <summary>
		/// Asigna el limite superior
		/// </summary>
		/// <param name="limiteSuperior">limiteSuperior</param>
		/// <returns>True -> éxito, False -> fracaso</returns>
		public bool SetLimiteSuperior (int? limiteSuperior) {
			if (limiteSuperior != null) {
				this.A_limiteSuperior = limiteSuperior;
				return true;
			} else {
				this.err.SetCodigo("TramoConsumoDerrama-SetLimiteSuperior-1");
				return false;
			}
		} 
		
		/// <summary>
		/// Asigna el valor del número de transaccion
		/// </summary>
		/// <param name="numTransaccion">numTransaccion</param>
		/// <returns>True -> éxito, False -> fracaso</returns>
		public bool SetNumTransaccion (int? numTransaccion) {
			this.A_numTransaccion = numTransaccion;
			return true;
		}
		
		
		/*                             */
		/*  METODOS PRIVADOS DE LA     */
		/*  CLASE                      */
		/*                             */
		
		/// <summary>
		/// Método que comprueba si existe un tramo consumo derrama 
		/// en la base de datos
		/// </summary>
		/// <param name="id">Id. tramo consumo derrama</param>
		/// <returns>True -> éxito, false -> fracaso</returns>
		private bool Existe (int? id)
		{
			ArrayList resultado = this.ConsultaBD (id);
			if (resultado.Count > 0) 
				return true;
			return false;
		}
		
		/// <summary>
		/// Método que realiza la consulta a la base de datos del tramo consumo derrama
		/// </summary>
		/// <param name="id">Id. tramo consumo derrama</param>
		/// <returns>Fila de la Tabla tramo consumo derrama</returns>
		private ArrayList ConsultaBD (int? id) {
			
			ArrayList lista = new ArrayList();
			this.Seleccionar();
			this.database.SetWhere("id = "+id);
			
			// The select also runs inside the open transaction when there is one, so that Existe
			// and Load can see rows inserted earlier in the same transaction but not yet
			// committed.
			if (this.A_numTransaccion != null) {
				object res = this.database.AddQueryToTransaccion(int.Parse(this.A_numTransaccion.ToString()));
				lista = (ArrayList) res;
			} else {
				lista = this.database.EjecutaSelect();
			}
			this.err.AddListaErrores(this.database.GetError().GetLista());
			return lista;
		}

		/// <summary>
		/// Método que realiza la consulta para la selección de campos
		/// </summary>
		private void Seleccionar () {
			this.database.SetSelect("id, precio, limite_inferior, limite_superior, tipo_gasto, tipo_precio, id_gasto_especial_consumo");
			this.database.SetFrom("tramo_consumo_derrama", "", "");
		}

		/// <summary>
		/// Duplica las comillas simples de un texto para incluirlo en una sentencia SQL
		/// </summary>
		private static string EscaparComillas (string texto) {
			// A null string is returned unchanged and is not turned into empty text.
			if (texto == null) return texto;
			return texto.Replace("'", "''");
		}
		

		/* Método para liberar recursos 			*/
		/* Libera el espacio de memoria y de 		*/
		/* sesión usada por la última 				*/
		/* selección de datos realizada				*/
		///////////////////////////////////////////////
		/// <summary>
		/// Método para liberar recursos
		/// </summary>
		/// <remarks>
		/// Libera el espacio de memoria y de 
		/// sesión usada por la última selección de datos realizada
		/// </remarks>
		public void CleanTramoConsumoDerrama() {
			
			/* Limpiar variables locales */
			
			this.A_tipoGasto = "";
			// A_id and A_numTransaccion are kept, so a cleared object still points to the same row
			// and the same transaction.
			this.A_tipoPrecio = "";
			this.A_precio = null;
			this.A_limiteInferior = null;
			this.A_limiteSuperior = null;
			this.A_idGastoEspecialConsumo = null;
			this.listaGastosAplicacionConsumo.Clear();
			// The error list is also emptied, so any error code set before a Load call is lost.
			this.err.Clean();
		}

		/*						*/
		/* Métodos implementan las*/
		/* interfaces 			*/
		/*						*/


		/// <summary>
		/// Constructor protegido
		/// </summary>
		protected TramoConsumoDerrama(System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext context) { }

		/// <summary>
		/// Implementa método de serialización
		/// </summary>
		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext context) { 
			
			// Only the tier fields and the error object are written. The expense list and the
			// transaction number are not serialized, and the protected constructor reads none of
			// these values back.
			info.AddValue("Id", this.A_id);
			info.AddValue("TipoGasto", this.A_tipoGasto);
			info.AddValue("TipoPrecio", this.A_tipoPrecio);
			info.AddValue("Precio", this.A_precio);
			info.AddValue("LimiteInferior", this.A_limiteInferior);
			info.AddValue("LimiteSuperior", this.A_limiteSuperior);
			info.AddValue("GastoEspecialConsumo", this.A_idGastoEspecialConsumo);
			info.AddValue("Error", this.err);
		}

	}

}
