/*
 * Maps one row of the gasto_aplicacion_parcela table onto an object and writes it back. The row
 * holds a spending total, a parcel, a special-expense id and an optional invoice. Loading runs
 * Existe, which selects by id and keeps the rows in rs_query; SeleccionarFila and
 * EscribirAtributos then copy one row into the fields and load the linked Parcela.
 * SaveGastoAplicacionParcela updates when an id is set and inserts otherwise, either at once or
 * queued into the numbered transaction given to SetNumTransaccion, which EjecutaTransaccion or
 * CancelaTransaccion later commits or drops. SaveAllParcelas queues one insert-from-select
 * covering many parcels, and failures surface as false plus a code on the inherited err object.
 */
using System;
using System.Collections;
using log4net;
using log4net.Config;

namespace QUAVALIO
{
	[Serializable] public class GastoAplicacionParcela : CapaNegocioBase, System.Runtime.Serialization.ISerializable
	{
		
		//Constantes
		private const int filas_seleccionadas = 1;
		private static readonly ILog _logger = LogManager.GetLogger("GastoAplicacionParcela");
		/// <summary>
		/// Linked parcel, created in the constructor so it is never null; its id is what gets
		/// written to id_parcela, so saving checks it rather than a separate field.
		/// </summary>
		private Parcela A_obj_parcela;
		/// <summary>
		/// Static, so InitParameters fills these once from the XML file and every instance shares
		/// them.
		/// </summary>
		private static int? A_totalGasto_tamanyo = null;
		private static int? A_totalGasto_pDecimal = null;
		private double? A_totalGasto = null;

		/// <summary>
		/// Null means the row is not stored yet: SaveGastoAplicacionParcela inserts in that case
		/// and Insertar fills it with the returned value.
		/// </summary>
		private int? A_id = null;
		private int? A_idGastoEspecialParcela = null;
		private int? A_idFactura = null;
		/// <summary>
		/// When set, Actualizar, Insertar and SaveAllParcelas add their statement to this
		/// transaction instead of running it immediately.
		/// </summary>
		private int? A_numTransaccion = null;

		/// <summary>
		/// Static guard, so only the first instance in the process reads the configuration file.
		/// </summary>
		private static bool check_init = false;


		
		public GastoAplicacionParcela() 
			{
			this.A_obj_parcela = new Parcela();
			InitParameters();
		}

		private void InitParameters() {
			string nombre_fich = "GastoAplicacion_conf.xml";
			if(!check_init) {
				A_totalGasto_tamanyo = Utilidades.GetVariableXml(nombre_fich, "totalGasto","tamanyo");
				A_totalGasto_pDecimal = Utilidades.GetVariableXml(nombre_fich, "totalGasto","parteDecimal");
				check_init = true;
			}
		}
		
		/// <summary>
		/// Clears the object first, so a failed load leaves it empty; code -3 means a null id, -2
		/// no row found, -1 the row could not be copied.
		/// </summary>
		public bool LoadGastoAplicacionParcela(int? id) {
			this.CleanGastoAplicacionParcela();
			if(id != null) {
				if(this.Existe(id)) {
					// Reads the rows Existe just stored in rs_query, so the order of these two
					// calls matters.
					if(this.SeleccionarFila(this.rs_query)) {
						return true;
					} else {
						err.SetCodigo("GastoAplicacionParcela-LoadGastoAplicacionParcela-int?-1");
						return false;
					}
				} else {
					err.SetCodigo("GastoAplicacionParcela-LoadGastoAplicacionParcela-int?-2");
					return false;
				}
			} else {
				err.SetCodigo("GastoAplicacionParcela-LoadGastoAplicacionParcela-int?-3");
				return false;
			}
		}
		
		/// <summary>
		/// Expects the same keys as the select columns; unlike the id overload, exceptions from
		/// EscribirAtributos are not caught here and reach the caller.
		/// </summary>
		public bool LoadGastoAplicacionParcela(Hashtable hash_valores) {
			this.CleanGastoAplicacionParcela();
			if(this.EscribirAtributos(hash_valores)) {
				return true;
			} else {
				err.SetCodigo("GastoAplicacionParcela-LoadGastoAplicacionParcela-1");
				return false;
			}
		}

		private bool SeleccionarFila(ArrayList lista_query) {
			try {
				Hashtable hash_valores;
				if(lista_query.Count == filas_seleccionadas) {
					hash_valores = Utilidades.LeerArray(lista_query);
					if(this.EscribirAtributos(hash_valores)) {
						return true;
					} else {
						return false;
					}
				} else {
					return false;
				}
			} catch {
				return false;
			}
		}

		private bool EscribirAtributos(Hashtable hash_valores) {
			int? idParcela = null;
			
			// The id is required: a missing key makes ToString run on null and throw, whereas the
			// other columns may be empty strings.
			this.A_id = Int32.Parse(hash_valores["id"].ToString());
			
			// An empty string stands for a database NULL; the field then keeps the null set by
			// CleanGastoAplicacionParcela.
			if(hash_valores["total_gasto"].ToString().Length > 0) {
				this.A_totalGasto = Double.Parse(hash_valores["total_gasto"].ToString());
			}
			
			if(hash_valores["id_gasto_especial_parcela"].ToString().Length > 0) {
				this.A_idGastoEspecialParcela = Int32.Parse(hash_valores["id_gasto_especial_parcela"].ToString());
			}

			if (hash_valores["id_parcela"].ToString().Length > 0){
				idParcela = Int32.Parse(hash_valores["id_parcela"].ToString());
				// GetParcela later reports whether this load gave the parcel an id.
				A_obj_parcela.LoadParcela(idParcela);
			}

			if(hash_valores["id_factura"].ToString().Length > 0) {
				this.A_idFactura = Int32.Parse(hash_valores["id_factura"].ToString());
			}
			
			return true;
		}
		
		public int? GetId() {
			return this.A_id;
		}
		public double? GetTotalGasto() {
			return this.A_totalGasto;
		}
		public int? GetIdGastoEspecialParcela() {
			return this.A_idGastoEspecialParcela;
		}
		public int? GetIdFactura() {
			return this.A_idFactura;
		}
		
		public int? GetNumTransaccion() {
			return this.A_numTransaccion;
		}
		
		/// <summary>
		/// Returns null and sets a code when the parcel was never loaded or the load found nothing.
		/// </summary>
		public Parcela GetParcela() {
			if (this.A_obj_parcela.GetId() != null) {
				return this.A_obj_parcela;
			} else {
				err.SetCodigo("GastoAplicacionParcela-GetParcela-1");
				return null;
			}
		}
		
		/// <summary>
		/// Needs total, parcel id and special-expense id; the invoice is optional. Example: A_id
		/// null leads to Insertar, while A_id 7 with no row 7 in the table fails with code -2.
		/// </summary>
		public bool SaveGastoAplicacionParcela() {
			_logger.Info("Entro en SaveGastoAplicacionParcela");
			int? id_parcela = this.A_obj_parcela.GetId();
			_logger.Debug("Asignado identificador de parcela");
			if((this.A_totalGasto != null) && (id_parcela != null )
			   && this.A_idGastoEspecialParcela != null) {
				_logger.Debug("comprobado que tengo parametros para grabar");
				if(this.A_id != null) {
					_logger.Debug("Ya existe el uso es una actualizacion");
					// Besides checking, this reruns the select and overwrites rs_query.
					if(this.Existe(this.A_id)) {
						_logger.Debug("Antes de llamar a actualizar");
						if(this.Actualizar()) {
							return true;
						} else {
							_logger.Debug("Falla en actualizar");
							err.SetCodigo("GastoAplicacionParcela-SaveGastoAplicacionParcela-1");
							return false;
						}
					} else {
						_logger.Debug("Falla en la comprobacion de si existe");
						err.SetCodigo("GastoAplicacionParcela-SaveGastoAplicacionParcela-2");
						return false;
					}
				} else {
					_logger.Debug("Hay que insertar uso porque no existe");
					if(this.Insertar()) {
						_logger.Debug("Sale bien al insercion");
						return true;
					} else {
						_logger.Debug("ha fallado la insercion");
						err.SetCodigo("GastoAplicacionParcela-SaveGastoAplicacionParcela-3");
						return false;
					}
				}
			} else {
				_logger.Debug("falla la comprobacion base " + this.A_totalGasto.HasValue + "--" + id_parcela.HasValue + "--" + this.A_idGastoEspecialParcela.HasValue);
				err.SetCodigo("GastoAplicacionParcela-SaveGastoAplicacionParcela-4");
				return false;
			}
		}

		private bool Actualizar() {
			int? id_parcela= this.A_obj_parcela.GetId();

			this.database.SetUpdate("gasto_aplicacion_parcela");

			// Builds the SET clause by hand; each id goes through Utilidades.ComprobarClaveAjena
			// and the total through DoubleToNumeric before being concatenated.
			string cadena_modificaciones = "total_gasto = " + this.database.DoubleToNumeric(this.A_totalGasto) + 
											", id_parcela = " + Utilidades.ComprobarClaveAjena(id_parcela);
			cadena_modificaciones +=", id_gasto_especial_parcela = " + 	Utilidades.ComprobarClaveAjena(this.A_idGastoEspecialParcela);	
			cadena_modificaciones  +=", id_factura = " + 	Utilidades.ComprobarClaveAjena(this.A_idFactura);
			this.database.SetModificaciones(cadena_modificaciones);
			
			this.database.SetWhere("id = " + this.A_id);
			object num;
			// Both paths treat -1 from the database layer as failure and copy its error list into
			// err.
			if (A_numTransaccion != null){
				_logger.Debug("Entro en transaccion para ejecutar el update");
				// ToString then int.Parse turns the nullable number into a plain int for the
				// database call.
				num = this.database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
				if(Int32.Parse(num.ToString()) == -1) {
					this.err.AddListaErrores(this.database.GetError().GetLista());
					return false;
				}
			}else{
				_logger.Debug("NO ENTRO EN TRANSACCION PARA EJECUTAR EL UPDATE");
				if(this.database.EjecutaUpdate()==-1) {
					this.err.AddListaErrores(this.database.GetError().GetLista());
					return false;
				}
			}		
			_logger.Debug("Ejecutada bien la actualizacion");
			return true;
		}

		private bool Insertar() {
			_logger.Info("Entro en insertar");
			int? id_parcela = this.A_obj_parcela.GetId();
			_logger.Debug("preparando el insert");
			this.database.SetInsert("gasto_aplicacion_parcela");
			
			// The column order here must match the order of the values built just below.
			this.database.SetInsertCampos("total_gasto, id_parcela, id_gasto_especial_parcela, id_factura");
			
			string cadena_valores = this.database.DoubleToNumeric(this.A_totalGasto) + "," + Utilidades.ComprobarClaveAjena(id_parcela);
			cadena_valores += "," + Utilidades.ComprobarClaveAjena(this.A_idGastoEspecialParcela);
			cadena_valores += "," + Utilidades.ComprobarClaveAjena(this.A_idFactura);
			this.database.SetInsertValores(cadena_valores);
			_logger.Debug("Insert preparado");
			if(this.A_numTransaccion != null) {
				_logger.Debug("Entro para añadir la transaccion");
				object num_query = this.database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
				// In transaction mode A_id takes whatever AddQueryToTransaccion returns, so it is
				// compared with -1 below the same way as an executed insert.
				this.A_id = Int32.Parse(num_query.ToString());
			} else {
				_logger.Debug("Antes de ejecutar insert");
			  	this.A_id = this.database.EjecutaInsert();
			}
			// On failure the id goes back to null, so a later save attempts an insert again rather
			// than an update.
			if(A_id==-1){
				this.err.AddListaErrores(this.database.GetError().GetLista());
				this.A_id = null;
				return false;
			} else return true;
		}

		
		/// <summary>
		/// Runs immediately even when A_numTransaccion is set; on success the object is cleared so
		/// it no longer refers to the deleted row.
		/// </summary>
		public bool DeleteGastoAplicacionParcela() {
			if(this.Existe(this.A_id)) {
				this.database.SetDelete("gasto_aplicacion_parcela");
				this.database.SetWhere("id = " + this.A_id);
				if(this.database.EjecutaDelete()==-1) {
					this.err.AddListaErrores(this.database.GetError().GetLista());
					err.SetCodigo("GastoAplicacionParcela-DeleteGastoAplicacionParcela-1");
					return false;
				} else {
					this.CleanGastoAplicacionParcela();
					return true;
				}
			} else {
				err.SetCodigo("GastoAplicacionParcela-DeleteGastoAplicacionParcela-2");
				return false;
			}
		}
		
		/// <summary>
		/// A null argument stores 0 instead of null, so the total check in
		/// SaveGastoAplicacionParcela then passes; both branches return true.
		/// </summary>
		public bool SetTotalGasto(double? totalGasto) {
			_logger.Info("Entro en totalGasto");
			if (totalGasto != null){
				_logger.Debug("el valor que se ha pasado es "+totalGasto.Value.ToString());
				this.A_totalGasto = totalGasto;
				_logger.Debug("Asignado total Gasto");
				return true;
			}else{
				this.A_totalGasto = 0;
				return true;
			}
		}
		
		/// <summary>
		/// The parcel's own loader decides success; the previous parcel contents are replaced by
		/// whatever LoadParcela leaves.
		/// </summary>
		public bool SetParcela(int? idParcela) {
			
			if (this.A_obj_parcela.LoadParcela(idParcela)){
				return true;
			} else {
				this.err.SetCodigo("GastoAplicacionParcela-SetParcela-1");
				return false;
			}
		}
		
		public bool SetId(int? id) {
			this.A_id = id;
			return true;
		}
	
		public bool SetIdGastoEspecialParcela(int? idGastoEspecialParcela) {
			this.A_idGastoEspecialParcela = idGastoEspecialParcela;
			return true;
		}
		
		/// <summary>
		/// Rejects null, unlike SetIdGastoEspecialParcela, so an invoice link can be set here but
		/// not removed.
		/// </summary>
		public bool SetIdFactura(int? idFactura) {
			if(idFactura != null) {
				this.A_idFactura = idFactura;
				return true;
			} else {
				err.SetCodigo("GastoAplicacionParcela-SetFactura-1");
				return false;
			}
		}
		
		public bool SetNumTransaccion(int? numTransaccion) {
			this.A_numTransaccion = numTransaccion;
			return true;
		}
		
		
		/// <summary>
		/// Side effect: leaves the fetched rows in rs_query for SeleccionarFila.
		/// </summary>
		private bool Existe(int? id) {
			this.rs_query = this.ConsultaBD(id);
			if(this.rs_query.Count > 0) return true;
			return false;
		}
		
		private ArrayList ConsultaBD(int? id) {
			
			// SetSelect and SetFrom must be set before the WHERE clause so the database object
			// builds a complete query.
			this.Seleccionar();
			
			this.database.SetWhere("id = "+id);
			
			ArrayList consulta = this.database.EjecutaSelect();
			// Database errors are merged into err on every call, not only when the select returns
			// nothing.
			this.err.AddListaErrores(this.database.GetError().GetLista());
			return consulta;
		}
		
		
		private void Seleccionar() {
			this.database.SetSelect("id, total_gasto, id_factura, id_parcela, id_gasto_especial_parcela");
			this.database.SetFrom("gasto_aplicacion_parcela","","");
		}
		
		/// <summary>
		/// A_numTransaccion is not reset, so a later save still goes into the same transaction.
		/// </summary>
		public void CleanGastoAplicacionParcela() {
			
			this.A_id = null;
			this.A_idGastoEspecialParcela = null;
			this.A_totalGasto = null;
			this.A_idFactura = null;
			this.A_obj_parcela.CleanParcela();
			this.err.Clean();
			
		}


/*Fragmentos de codigo para serializar y deserializar objetos.
 * En la cabecera hay que añadir System.Runtime.Serialization.ISerializable*/
		protected GastoAplicacionParcela(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
		}
		
		/// <summary>
		/// Besides the row fields, stores the parcel's cadastral id and its owner id as text
		/// instead of the whole Parcela.
		/// </summary>
		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
			info.AddValue("Id",this.A_id);
			info.AddValue("TotalGasto",this.A_totalGasto);
			info.AddValue("IdGastoEspecialParcela",this.A_idGastoEspecialParcela);
			info.AddValue("IdFactura",this.A_idFactura);
			info.AddValue("IdCatastro",this.A_obj_parcela.GetIdCatastro());
			info.AddValue("Usuario", this.A_obj_parcela.GetIdUsuarioPropietario().ToString());
			info.AddValue("Error", this.err);
		
		}
/*Fragmento para la serializacion y deserializacion*/

		public bool SaveAllParcelas(int idGastoEspecialParcela, int? numTransaccion, double? precioGasto, string aplicacionDerrama) {
			// Converts the price into its database text form; a null precioGasto throws here,
			// because Value is read before any check.
			string precio_gasto = Utilidades.ConvertirFloatDB(precioGasto.Value);
			string select = "";
			// For "hectarea" each parcel with positive area is charged area times price, e.g.
			// sup_riego 2.5 plus sup_precario 0.5 at price 10 gives 30; any other value gives
			// every parcel the flat price.
			if(aplicacionDerrama.Equals("hectarea")){
                 select  = "select distinct parcela.id,(parcela.sup_riego + parcela.sup_precario)*"+ precio_gasto + ","+idGastoEspecialParcela.ToString();
                                                
                 select += " from parcela";
                 select += " where (parcela.sup_riego + parcela.sup_precario) > 0";


			 	// The bulk insert is only ever queued, never executed here, so numTransaccion must
			 	// hold a value or int.Parse below throws on its empty text.
			 	this.A_numTransaccion = numTransaccion;
			 	this.database.SetInsert("gasto_aplicacion_parcela");		
			 	
			 	// The column order matches the select list above: parcel id, computed total,
			 	// special-expense id.
			 	this.database.SetInsertCampos("id_parcela,total_gasto,id_gasto_especial_parcela");
			 	
			 	this.database.SetInsertSelect(select);
			 	object num_query = this.database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
			 	int num = int.Parse(num_query.ToString());
			 	if(num == -1) {
				 this.err.AddListaErrores(this.database.GetError().GetLista());
				 return false;
			 	}
			 	 
			}else{
				// Without the area filter, every parcel gets a row, including parcels with zero
				// area.
				select = "select distinct parcela.id," + precio_gasto + "," + idGastoEspecialParcela.ToString();
				select += " from parcela";
				
				this.A_numTransaccion = numTransaccion;
				this.database.SetInsert("gasto_aplicacion_parcela");		
			 	
			 	this.database.SetInsertCampos("id_parcela,total_gasto,id_gasto_especial_parcela");
			 	
			 	this.database.SetInsertSelect(select);
			 	object num_query = this.database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
			 	int num = int.Parse(num_query.ToString());
			 	if(num == -1) {
				 this.err.AddListaErrores(this.database.GetError().GetLista());
				 return false;
			 }
				
				
				
			}
		 	return true;
			
			
		}
		/// <summary>
		/// Commits everything queued under this number; CancelaTransaccion below discards it
		/// instead.
		/// </summary>
		public bool EjecutaTransaccion(int? numTransaccion) {
			return this.database.EjecutaTransaccion(int.Parse(numTransaccion.ToString()));
		}

		public bool CancelaTransaccion(int? numTransaccion) {
			return this.database.CancelaTransaccion(int.Parse(numTransaccion.ToString()));
		}

		public ArrayList GetListaAplicacionParcelaConUsuario(int idGastoEspecialParcela){
			
			// Builds the owner's name from surname, second surname and first name; coalesce turns
			// a missing part into an empty string so one null does not blank the whole name.
			string select   = "gasto_aplicacion_parcela.id as id, parcela.id_catastro as idcatastro, (parcela.sup_riego+parcela.sup_precario) as superficie, (usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as usuario, gasto_aplicacion_parcela.total_gasto";
			string from     = " parcela, gasto_aplicacion_parcela, usuario";
			string where    = "parcela.id = gasto_aplicacion_parcela.id_parcela AND parcela.id_usuario_propietario = usuario.id AND gasto_aplicacion_parcela.id_gasto_especial_parcela= "+ idGastoEspecialParcela;
			// Sorted by owner and then cadastral id, so the rows of one owner come out together.
			string orderBy  = "usuario.apellido1, usuario.apellido2, usuario.nombre, parcela.id_catastro";
			
			database.SetSelect(select);
			database.SetFrom(from, "", "");
			database.SetWhere(where);
			database.SetOrderBy(orderBy);
			
			ArrayList consulta = database.EjecutaSelect(); 

			return consulta;

		}
		
	}//Fin clase
}//Fin namespace
