/*
 * Loads, validates and stores one request row of the "peticion" table and its linked usage rows in
 * "rel_peticion_uso", through the database helper and error list inherited from PeticionGeneral.
 * Loading clears the object, checks that the id exists, reads exactly one row and parses it into
 * fields, which also loads the management unit. Saving either updates or inserts, and each path
 * opens a new database transaction whose number is kept in A_numTransaccion. Later selects, usage
 * saves and the consumption sum reuse that number until the caller commits or cancels it with
 * EjecutaTransaccion or CancelaTransaccion. Failures return false and leave a code in err.
 */
using System;
using System.Data.OleDb;
using System.Globalization;
using System.Collections;
using System.Runtime.Serialization;
namespace QUAVALIO {
	[Serializable]
	public class Peticion: PeticionGeneral, ISerializable {
		/// <summary>
		/// SeleccionarFila accepts a result only when it has exactly this many rows, so zero or
		/// duplicate rows for an id both count as failure.
		/// </summary>
		private const int filas_seleccionadas=1;
		/// <summary>
		/// Created only in the constructor; CleanPeticion empties it in place, so GetUnidadGestion
		/// always hands out this same instance.
		/// </summary>
		private UnidadGestion A_obj_unidadGestion;
		/// <summary>
		/// Starts without a value; GetFechaPeticion reads .Value, so it throws until a date is
		/// loaded or set.
		/// </summary>
		private Nullable<DateTime> A_fechaPeticion= new Nullable<DateTime>();
		/// <summary>
		/// Set by Actualizar, Insertar or SetNumTransaccion; while it holds a value, ConsultaBD
		/// runs its select inside that transaction instead of directly.
		/// </summary>
		private Nullable<int> A_numTransaccion= new Nullable<int>();
		/// <summary>
		/// Filled by CalcularFechas and serialized as "nuevaFecha"; nothing here clears it, so
		/// repeated calls keep appending.
		/// </summary>
		private System.Collections.ArrayList A_lista = new System.Collections.ArrayList();
		
		public  Peticion():base() {
			A_obj_unidadGestion= new UnidadGestion();
		}
		
		/// <summary>
		/// Clears state first, so any failure leaves an empty object. Codes: 3 for a null id, 2
		/// when no row exists, 1 when the row cannot be read into fields. Existe and ConsultaBD
		/// each query, so the row is read twice.
		/// </summary>
		public bool LoadPeticion(Nullable<int> id) {
			CleanPeticion();
			if(id!=null) {
				if(Existe(id)==true) {
					ArrayList lista_query = ConsultaBD(id);
					if(SeleccionarFila(lista_query)==true) {
						return true;
					}
					else {
						err.SetCodigo("Peticion-LoadPeticion-int?-1");
						return false;
					}
				}
				else {
					err.SetCodigo("Peticion-LoadPeticion-int?-2");
					return false;
				}
			}
			else {
				err.SetCodigo("Peticion-LoadPeticion-int?-3");
				return false;
			}
		}
		
		/// <summary>
		/// Fills fields straight from a caller's hashtable without touching the database; parse
		/// exceptions from EscribirAtributos are not caught here, unlike in SeleccionarFila.
		/// </summary>
		public bool LoadPeticion(Hashtable hash_valores) {
			this.CleanPeticion();
			if(EscribirAtributos(hash_valores)==true) {
				return true;
			} else {
				err.SetCodigo("Peticion-LoadPeticion-Hashtable-1");
				return false;
			}
		}
		
		/// <summary>
		/// Utilidades.LeerArray turns the one-row list into a hashtable; any exception, including a
		/// parse failure while writing fields, becomes false.
		/// </summary>
		private bool SeleccionarFila(ArrayList lista_query) {
			try {
				if(lista_query.Count==filas_seleccionadas) {
					Hashtable valores = Utilidades.LeerArray(lista_query);
					if(EscribirAtributos(valores)==true) {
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
		
		/// <summary>
		/// Every key read here must be present, since a missing key makes ToString fail on null.
		/// Empty caudal, consumo_total or id_unidad_gestion leave those fields as they were; dates
		/// and times go through DateTime.Parse with the current culture, and the unit's load result
		/// is ignored.
		/// </summary>
		private bool EscribirAtributos(Hashtable hash_valores) {
			Nullable<int> id_aux = new Nullable<int>();
			A_id=int.Parse(hash_valores["id"].ToString());
			if(hash_valores["caudal"].ToString().Length > 0) {
				A_caudal= double.Parse(hash_valores["caudal"].ToString());
			}
			if(hash_valores["consumo_total"].ToString().Length >0) {
				A_consumoTotal= int.Parse(hash_valores["consumo_total"].ToString());
			}
			A_horaInicioUso= DateTime.Parse(hash_valores["hora_inicio_uso"].ToString());
			A_horaFinUso=DateTime.Parse(hash_valores["hora_fin_uso"].ToString());
			A_fechaInicioUso =DateTime.Parse(hash_valores["fecha_inicio_uso"].ToString());
			A_fechaFinUso = DateTime.Parse(hash_valores["fecha_fin_uso"].ToString());
			A_fechaPeticion= DateTime.Parse(hash_valores["fecha_peticion"].ToString());
			
			A_observaciones=hash_valores["observaciones"].ToString();
			if(hash_valores["id_unidad_gestion"].ToString().Length > 0) {
				id_aux = int.Parse(hash_valores["id_unidad_gestion"].ToString());
				A_obj_unidadGestion.LoadUnidadGestion(id_aux);
			}
			return true;
		}
		
		//rescata fecha petición como string
		public string GetFechaPeticion() {
			// Formats with the current culture's short date pattern.
			return A_fechaPeticion.Value.ToShortDateString();
		}
		
		//rescata unidad de gestion como objeto
		public UnidadGestion GetUnidadGestion() {
			// A null unit id means no unit was loaded, or its load failed.
			if(A_obj_unidadGestion.GetId() != null) {
				return A_obj_unidadGestion;
			} else {
				err.SetCodigo("Peticion-GetUnidadGestion-1");
				return null;
			}
		}
		
		//recupera número de transaccion
		public Nullable<int> GetNumTransaccion() {
			return A_numTransaccion;
		}
		
		/***************************RELACIÓN RELPETICIONUSO CON PETICIÓN********************/
		//rellenar arraylist de Relaciones de Petición con Uso
		public bool LoadUsosPorPeticion() {
			// Appends to listaUsos without clearing it, so a second call adds every relation
			// again. Database errors are copied into err, but only an exception gives false.
			try {
				ListaRelPeticionesUso ListaRelPeticionesUso = new ListaRelPeticionesUso();
				ListaRelPeticionesUso.SetWhere("id_peticion = " +A_id );
				ListaRelPeticionesUso.EjecutaSelect();
				
				//rescatamos errores
				err.AddListaErrores(database.GetError().GetLista());
				
				RelPeticionUso[] lista= ListaRelPeticionesUso.LoadRelPeticionUso();
				for(int i=0;i < lista.Length;i++) {
					listaUsos.Add(lista[i]);
				}
				return true;
			} catch {
				return false;
			}
		}
		
		//rescata usos de las peticiones
		public RelPeticionUso[] GetUsosPorPeticion() {
			RelPeticionUso[] lista_usos;
			// Loads from the database only when the list is empty, so relations already added
			// through AddUsoPorPeticion stop the load. The result is a new array over the same
			// objects.
			if(listaUsos.Count==0)
				LoadUsosPorPeticion();
			lista_usos=new RelPeticionUso[listaUsos.Count];
			for(int i=0;i<listaUsos.Count;i++) {
				lista_usos[i]=(RelPeticionUso)listaUsos[i];
			}
			return lista_usos;
		}
		
		//añadimos un nuevo objeto al arraylist
		public RelPeticionUso AddUsoPorPeticion() {
			// ArrayList.Add returns the new index, which is used to hand back the blank relation
			// for the caller to fill; InsertarListaUsos saves it later.
			int indice=listaUsos.Add(new RelPeticionUso());
			return (RelPeticionUso)listaUsos[indice];
		}
		
		//grabamos el objeto
		public bool SaveUsoPorPeticion(Nullable<int> diasUso, Nullable<double> horasUso, Nullable<double> consumoTotal, Nullable<int> idUso, Nullable<int> idPeticion) {
			// The relation carries A_numTransaccion, so it is saved under the same transaction
			// number as the request. That number only exists after SavePeticion.
			RelPeticionUso relPeticionUso=new RelPeticionUso();
			relPeticionUso.SetConsumoTotal(consumoTotal);
			relPeticionUso.SetDiasUso(diasUso);
			relPeticionUso.SetHorasUso(horasUso);
			relPeticionUso.SetUso(idUso);
			relPeticionUso.SetPeticion(idPeticion);
			relPeticionUso.SetNumTransaccion(A_numTransaccion);
			return relPeticionUso.SaveRelPeticionUso();
		}
		
		//grabamos el objeto
		public bool UpdateUsoPorPeticion(Nullable<int> idRelPeticionUso, Nullable<int> diasUso, Nullable<double> horasUso, Nullable<double> consumoTotal, Nullable<int> idUso, Nullable<int> idPeticion) {
			// Differs from SaveUsoPorPeticion only in setting the relation id before saving.
			RelPeticionUso relPeticionUso=new RelPeticionUso();
			relPeticionUso.SetId(idRelPeticionUso);
			relPeticionUso.SetConsumoTotal(consumoTotal);
			relPeticionUso.SetDiasUso(diasUso);
			relPeticionUso.SetHorasUso(horasUso);
			relPeticionUso.SetUso(idUso);
			relPeticionUso.SetPeticion(idPeticion);
			relPeticionUso.SetNumTransaccion(A_numTransaccion);
			bool correcto=relPeticionUso.SaveRelPeticionUso();
			return correcto;
		}
		
		public bool InsertarListaUsos(Nullable<int> idPeticion) {
			Nullable<int> id;
			for(int i=0;i<listaUsos.Count;i++) {
				((RelPeticionUso)listaUsos[i]).SetPeticion(idPeticion);
				if(((RelPeticionUso)listaUsos[i]).SaveRelPeticionUso()==false) {
					indice =i;

					return false;
				} else {
					id=((RelPeticionUso)listaUsos[i]).GetId();
					((RelPeticionUso)listaUsos[i]).SetId(id);
					todosConsumos=todosConsumos + ((RelPeticionUso)listaUsos[i]).GetConsumoTotal();
				}
			}
			if(this.todosConsumos<=GetConsumoTotal()) {
				return true;
			} else {
				indice=listaUsos.Count;
				return false;
			}
		}
		

		/// <summary>
		/// Deletes the first indice relations, which are the ones InsertarListaUsos saved before it
		/// stopped, and gives up at the first failed delete.
		/// </summary>
		private bool EliminarListaUsos() {
			for(int i=0;i<indice;i++) {
				Nullable<int> id=((RelPeticionUso)listaUsos[i]).GetId();
				((RelPeticionUso)listaUsos[i]).SetId(id);
				if(((RelPeticionUso)listaUsos[i]).DeleteRelPeticionUso()==false) {
					return false;
				}
			}
			return true;
		}

		//SAVE
		public bool SavePeticion() {
			Nullable<int> id = new Nullable<int>();
			Nullable<int> id_aux = A_obj_unidadGestion.GetId();
			if(A_caudal!=null && A_consumoTotal!=null && A_fechaFinUso!=null && A_fechaInicioUso!=null && A_fechaPeticion!=null && A_horaFinUso!=null && A_horaInicioUso!=null) {
				if(A_id!=null) {
					if(Existe(A_id)==true) {
						id=A_id;
						if(Actualizar()==true) {
							return true;
						} else {
							err.SetCodigo("Peticion-SavePeticion-1");
							return false;
						}
					} else {
						err.SetCodigo("Peticion-SavePeticion-2");
						return false;
					}
				} else {
					//INSERT
					if(Insertar()==true) {
						return true;
					} else {
						err.SetCodigo("Peticion-SavePeticion-3");
						return false;
					}
				}
			} else {
				err.SetCodigo("Peticion-SavePeticion-4");
				return false;
			}
		}
		
		//UPDATE
		private bool Actualizar() {
			// Times are written as short time strings and dates as short date strings of the
			// current culture, the unit id goes through Utilidades.ComprobarClaveAjena, and quotes
			// in observations are doubled.
			Nullable<int> id_aux = A_obj_unidadGestion.GetId();
			database.SetUpdate("peticion");
			database.SetModificaciones("caudal = " +
									   database.DoubleToNumeric(A_caudal)
									   +", hora_inicio_uso = '"+
									   A_horaInicioUso.Value.ToShortTimeString() +
									   "', hora_fin_uso = '"+
									   A_horaFinUso.Value.ToShortTimeString()+
									   "', fecha_peticion = '"+
									   A_fechaPeticion.Value.ToShortDateString()+
									   "', id_unidad_gestion = "+
									   Utilidades.ComprobarClaveAjena(id_aux) +
									   ", fecha_inicio_uso = '"+
									   A_fechaInicioUso.Value.ToShortDateString() +
									   "', fecha_fin_uso = '"+
									   A_fechaFinUso.Value.ToShortDateString() +
									   "', consumo_total = "+
									   A_consumoTotal+
									   ", observaciones = '"+
									   EscaparTexto(A_observaciones)+
									   "'");
			database.SetWhere("id = " +A_id);
			// Every save opens a fresh transaction and replaces any earlier number.
			A_numTransaccion=database.AddTransaccion();
			object ejecutaQuery=database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
			// A result of -1 from the helper signals failure, and its errors are copied into err.
			if(int.Parse(ejecutaQuery.ToString())==-1) {
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}else{
				return true;
			}
		}
		
		//INSERT
		private bool Insertar() {
			// The value order in campos must match the column order given to SetInsertCampos.
			Nullable<int> id= A_obj_unidadGestion.GetId();
			database.SetInsert("peticion");
			database.SetInsertCampos("caudal, hora_inicio_uso, hora_fin_uso, id_unidad_gestion, fecha_peticion, fecha_inicio_uso, fecha_fin_uso, consumo_total, observaciones");
			String campos=database.DoubleToNumeric(A_caudal)
						  +",'"+
						  A_horaInicioUso.Value.ToShortTimeString()+
						  "','"+
						  A_horaFinUso.Value.ToShortTimeString()+
						  "',"+
						  Utilidades.ComprobarClaveAjena(id)+
						  ",'"+
						  A_fechaPeticion.Value.ToShortDateString() +
						  "','"+
						  A_fechaInicioUso.Value.ToShortDateString()+
						  "','"+
						  A_fechaFinUso.Value.ToShortDateString()+
						  "',"+
						  A_consumoTotal;
			// A null observation comes back null from EscaparTexto, and string concatenation turns
			// it into an empty quoted value ''.
			campos= campos + ", '"+EscaparTexto(A_observaciones)+"'";
			A_numTransaccion= database.AddTransaccion();
			
			database.SetInsertValores(campos);
			object resultado= database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
			// The helper's result is taken as the new row id; -1 means failure, and the id is
			// reset to null so a later save inserts again.
			A_id=int.Parse(resultado.ToString());
			
			//comprobamos errores en la ejecución de la insercion
			if(A_id==-1) {
				//rescatamos errores
				err.AddListaErrores(database.GetError().GetLista());
				A_id=new Nullable<int>();
				return false;
			}
					
			return true;
		}
		
		//duplicamos las comillas simples de un texto para la consulta
		private static string EscaparTexto(string texto) {
			if(texto==null) {
				return null;
			}
			return texto.Replace("'", "''");
		}
		
		//DELETE
		public bool DeletePeticion() {
			// Runs the delete directly rather than in a transaction. Code 2 when the row does not
			// exist, code 1 when the delete fails; on success the fields are cleared.
			ArrayList lista;
			//comprobamos que existe el objeto a borrar
			if(Existe(A_id)==true) {
				//rescatamos la fila que vamos a borrar
				lista = ConsultaBD(A_id);

				//borramos la fila en la BD
				database.SetDelete("peticion");
				database.SetWhere("id = " + A_id);
				if(database.EjecutaDelete()==-1) {
					//rescatamos errores
					err.AddListaErrores(database.GetError().GetLista());
					err.SetCodigo("Peticion-DeletePeticion-1");
					return false;
				}

				//como se ha borrado podemos inicializar sus atributos
				CleanPeticion();
				return true;
			}else{
				err.SetCodigo("Peticion-DeletePeticion-2");
				return false;
			}
		}
		
		//EJECUTA TRANSACCION
		public bool EjecutaTransaccion(Nullable<int> numTransaccion) {
			// Needs a number; a null one gives an empty string, which int.Parse rejects.
			return database.EjecutaTransaccion(int.Parse(numTransaccion.ToString()));
		}

		//CANCELA TRANSACCION
		public bool CancelaTransaccion(Nullable<int> numTransaccion) {
			return database.CancelaTransaccion(int.Parse(numTransaccion.ToString()));
		}
		
		//calculamos consumo de usos por peticion
		public Double CalcularConsumoUsosPorPeticion (Nullable<int> idPeticion) {
			// Sums consumo_total over the relations of A_id inside the current transaction, so
			// A_numTransaccion must be set. Rows of 20 and 35.5 give 55.5; no rows give 0.
			Double suma=0;
			ArrayList lista= new ArrayList();
			database.SetSelect("id, id_peticion, id_uso, dias_uso, horas_uso, consumo_total");
			database.SetFrom("rel_peticion_uso", "", "");
			database.SetWhere("id_peticion = " + A_id);
			object resultado=database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
			lista=(ArrayList)resultado;
			IEnumerator enumera=lista.GetEnumerator();
			Hashtable hash_lista;
			// Reads exactly lista.Count items from the enumerator, in order.
			int j = 1;
			while(j <= lista.Count) {
				enumera.MoveNext();
				hash_lista=(Hashtable)enumera.Current;
				suma=suma + double.Parse(hash_lista["consumo_total"].ToString());
				j++;	
			}
			return suma;
		}
		
		public bool ComprobarConsumoUsosPorPeticion(Nullable<int> idPeticion) {
			Nullable<double> sumaPorPeticion= new Nullable<double>(0);
			sumaPorPeticion= new Nullable<double>(CalcularConsumoUsosPorPeticion(idPeticion));
			// True only when the sum is at most the request total and the total has a value; a
			// lifted comparison with null is false anyway.
			if(sumaPorPeticion<=GetConsumoTotal() && sumaPorPeticion != null && GetConsumoTotal()!=null) {
				return true;
			}else{
				
				return false;
			}
		}


		
		/*******************PARA RECUPERAR MÉTODOS DE LOS ATRIBUTOS**********************/
		public bool SetUnidadGestion(Nullable<int> idUnidadGestion) {
			// Returns false with a code when the unit cannot be loaded for that id.
			if(A_obj_unidadGestion.LoadUnidadGestion(idUnidadGestion)) {
				return true;
			} else {
				err.SetCodigo("Peticion-SetUnidadGestion-1");
				return false;
			}
		}

		public bool SetFechaPeticion(Nullable<DateTime> fechaPeticion) {
			A_fechaPeticion=fechaPeticion;
			return true;
		}
		
		public bool SetNumTransaccion(Nullable<int> numTransaccion) {
			A_numTransaccion=numTransaccion;
			return true;
		}
		/****************************************fin****************************************/
		
		//metodo que comprueba si existe un registro en la bd con un id determinado
		private bool Existe(Nullable<int> id) {
			// Existence means the select returned at least one row.
			ArrayList l = ConsultaBD(id);
			if(l.Count > 0)
				return true;
			else
				return false;
		}
		
		//metodo que consulta el registro de la bd con un id determinado
		private ArrayList ConsultaBD(Nullable<int> id) {
			ArrayList l = new ArrayList();
			
			// Seleccionar must run before SetWhere, since together they make up the select.
			Seleccionar();
			
			database.SetWhere("id = " + id);
			if(A_numTransaccion!=null) {
				object resultado=database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
				l = (ArrayList) resultado;			
			} else {
				l=database.EjecutaSelect();
			}
			//rescatamos errores
			err.AddListaErrores(database.GetError().GetLista());
			return l;
		}
		
		//metodo que prepara un select de todos los campos
		private void Seleccionar() {
			//preparamos la consulta
			database.SetSelect("id, fecha_peticion, hora_inicio_uso, hora_fin_uso, fecha_inicio_uso, fecha_fin_uso,consumo_total, caudal, id_unidad_gestion, observaciones");
			database.SetFrom("peticion", "", "");
		}
		
		/// <summary>
		/// err.Clean runs last, so it erases any code set earlier; LoadPeticion calls this first,
		/// which lets its own codes survive.
		/// </summary>
		public void CleanPeticion() {
			A_obj_unidadGestion.CleanUnidadGestion();
			CleanPeticionGeneral();
			this.err.Clean();
		}
		
		/// <summary>
		/// Reads nothing from info; field initializers still run, but A_obj_unidadGestion stays
		/// null.
		/// </summary>
		protected Peticion(SerializationInfo info, StreamingContext context) { }

		/// <summary>
		/// Joins request, relation, use and user. The tipo value "agua" selects id_usuario_agua and
		/// any other value selects id_usuario_arrendatario. The result reads "apellido1 apellido2,
		/// nombre", or an empty string when no row matches.
		/// </summary>
		private string GetNombreUsuario(string tipo){
			//seleccionamos los usuarios
				database.SetSelect("usuario.nombre, usuario.apellido1, usuario.apellido2");
				database.SetFrom("peticion, rel_peticion_uso, uso, usuario", "", "");
				string campo="uso.id_usuario_arrendatario";
				if(tipo.Equals("agua")){
					campo="uso.id_usuario_agua";
				}
				database.SetWhere("rel_peticion_uso.id_peticion = peticion.id AND uso.id = rel_peticion_uso.id_uso AND " +campo +" = usuario.id AND peticion.id = " +A_id);
				ArrayList lista=database.EjecutaSelect();
				if(lista.Count>0){
					Hashtable datos=new Hashtable();
					datos=Utilidades.LeerArray(lista);
					return datos["apellido1"]+" "+datos["apellido2"]+", "+datos["nombre"];
				}else{
					return "";
				}
		}
		
		/// <summary>
		/// Both user names are looked up by querying the database while the object is being
		/// serialized.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("FechaPeticion", this.A_fechaPeticion);
			info.AddValue("UnidadGestion", this.A_obj_unidadGestion.GetNombre());
			info.AddValue("IdUnidadGestion", this.A_obj_unidadGestion.GetId());
			info.AddValue("Transaccion", this.A_numTransaccion);
			info.AddValue("UsuarioAgua", this.GetNombreUsuario("agua"));
			info.AddValue("UsuarioArrendatario", this.GetNombreUsuario("arrendatario"));
			info.AddValue("nuevaFecha", this.A_lista);
		}
		/// <summary>
		/// Sets the held unit's id to 2 and returns that same unit object; the relation built here
		/// is not stored.
		/// </summary>
		public object Prueba(){
			RelPeticionUso p =new RelPeticionUso();
			p.SetPeticion(3);
			A_obj_unidadGestion	.SetId(2);
			return this.A_obj_unidadGestion;
		}
		public string CalcularFechas(String fechaIniDes, String fechaFinDes, double dias){
			// Both strings are parsed as es-ES dates (day before month), and the locals shadow the
			// field names, so the request's own dates are left unchanged.
			IFormatProvider culture = new System.Globalization.CultureInfo("es-ES", true);
			DateTime A_fechaInicioUso = DateTime.Parse(fechaIniDes, culture, DateTimeStyles.NoCurrentDateDefault);
			DateTime A_fechaFinUso = DateTime.Parse(fechaFinDes, culture, DateTimeStyles.NoCurrentDateDefault);
			string cadena="";
			// Loops while the start is not past the end, adding each date to A_lista and to the
			// returned comma-separated string, each followed by a comma. If dias is zero or
			// negative no date is added and an empty string is returned. Example: 01/03 to
			// 05/03 with dias 2 gives "01/03/…,03/03/…,05/03/…,". The inner check repeats the loop
			// condition.
			while(dias>0 && A_fechaInicioUso<=A_fechaFinUso) {
				if(A_fechaInicioUso<=A_fechaFinUso) {
					A_lista.Add(A_fechaInicioUso.ToShortDateString());
					cadena=cadena+A_fechaInicioUso.ToShortDateString() + ",";
					A_fechaInicioUso=A_fechaInicioUso.AddDays(dias);	
				}
			}
			return cadena;
		}
	}
}
