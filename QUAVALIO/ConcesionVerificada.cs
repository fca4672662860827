using System;
using System.Collections;

namespace QUAVALIO
{
    [Serializable()]
	public class ConcesionVerificada : PeticionGeneral, System.Runtime.Serialization.ISerializable
	{
		private Nullable<int> A_numTransaccion=null;
		private Concesion A_obj_concesion;
		private const int filas_seleccionadas = 1;
		private Nullable<int> A_idFactura=null;
		private String Cadena_No;
		private String Cadena_Si;
		//Constructor de la clase
		public ConcesionVerificada()
		{
			// The yes and no labels for the billed status are read once from Concesion_conf.xml
			// when the object is built.
			Cadena_No = Utilidades.GetCadenaXml("Concesion_conf.xml", "no", "denominacion");
			Cadena_Si = Utilidades.GetCadenaXml("Concesion_conf.xml", "si", "denominacion");

			A_obj_concesion = new Concesion();
		}
		
		//--------------------------------------
		//METODOS PÚBLICOS
		//--------------------------------------
		
		//Metodo para rellenar una instancia del objeto seleccionandolo de la
		//base de datos por el id_concesion
		//IN: el id de la concesion
		//OUT: devuelve true si se ejecutó correctamente la consulta y se
		//rellenaron los atributos. False si alguna de las operaciones falla
		public bool LoadConcesionVerificada(Nullable<int> id)
		{
			//Limpiamos todos los campos
			CleanConcesionVerificada();
			// A null id fails before any query is run.
			if (id!=null)
			{
				if (Existe(id))
				{
					ArrayList lista_query=ConsultaBD(id);
					if (SeleccionarFila(lista_query))
					{
						return true;
					}
					else
					{
						err.SetCodigo("ConcesionVerificada-LoadConcesionVerificada-int?-1");
						return false;
					}
				}
				else
				{
					err.SetCodigo("ConcesionVerificada-LoadConcesionVerificada-int?-2");
					return false;
				}
			}
			else
			{
				err.SetCodigo("ConcesionVerificada-LoadConcesionVerificada-int?-3");
				return false;
			}
		}

		
		//Metod para rellenar una instancia del objeto con valores pasados por parámetro
		//y no seleccionados de la base de datos.
		//IN: una tabla hash con todos los campos del objeto y sus valores
		//OUT: True si todo correcto, false si ha habido algún error.
		public bool LoadConcesionVerificada(Hashtable hash_valores)
		{
			CleanConcesionVerificada();
			if (EscribirAtributos(hash_valores))
			{
				return true;
			}
			else
			{
				err.SetCodigo("ConcesionVerificada-LoadConcesionVerificada-Hashtable-1");
				return false;
			}
		}
		
		//Metodo para guardar uno nuevo o actualizar existente
		public bool SaveConcesionVerificada()
		{
			Nullable<int> ultimoId=null;
			Nullable<int> id_concesion = A_obj_concesion.GetId();
			// All hours, dates, flow and total are required. Observations and the concession may
			// be missing, and a missing concession goes through ComprobarClaveAjena.
			if (A_caudal!=null && A_consumoTotal!=null && A_fechaFinUso!=null && A_fechaInicioUso!=null && A_horaFinUso!=null && A_horaInicioUso!=null && A_caudal!=null)
			{
				if (A_id!=null)
				{
					// An id that no longer exists in the table is an error, not a new insert.
					if (Existe(A_id))
					{//Actualizar
						ultimoId=A_id;
						if (Actualizar())
						{
							return true;
						}
						else
						{
							err.SetCodigo("ConcesionVerificada-SaveConcesionVerificada-1");
							return false;
						}
					}
					else
					{
						err.SetCodigo("ConcesionVerificada-SaveConcesionVerificada-2");
						return false;
					}
				}
				else
				{//Insertar
					if (Insertar())
					{
						return true;
					}
					else
					{
						err.SetCodigo("ConcesionVerificada-SaveConcesionVerificada-3");
						return false;
					}
				}
			}
			else
			{
				err.SetCodigo("ConcesionVerificada-SaveConcesionVerificada-4");
				return false;
			}
		}
		
		/// <summary>
		/// The transaction number is copied from the source relation, so this row joins that
		/// relation's transaction.
		/// </summary>
		public bool SaveUsoPorConcesionVerificadaByUsoConcesion(RelConcesionUso relConcesionUso ,int id_concesion_verificada)
		{
			RelConcesionVerificadaUso relConcesionVerificada = new RelConcesionVerificadaUso();

			relConcesionVerificada.SetConsumoTotal(relConcesionUso.GetConsumoTotal());
			relConcesionVerificada.SetDiasUso(relConcesionUso.GetDiasUso());
			relConcesionVerificada.SetHorasUso(relConcesionUso.GetHorasUso());
			relConcesionVerificada.SetUso(relConcesionUso.GetUso().GetId());
			relConcesionVerificada.SetConcesionVerificada(id_concesion_verificada);
			relConcesionVerificada.SetNumTransaccion(relConcesionUso.GetNumTransaccion());
			return relConcesionVerificada.SaveRelConcesionVerificadaUso();
		}
		
		public Nullable<int> GetNumTransaccion ()
		{
			return A_numTransaccion;
		}
	
		//METODOS LISTA USOS
		
		//Metodo para rellenar los usos referidos a una concesion.
		private bool LoadUsosPorConcesionVerificada()
		{
			try
			{
				ListaRelConcesionesVerificadasUso lista = new ListaRelConcesionesVerificadasUso();
				lista.SetWhere("id_concesion_verificada = " + A_id);	
				lista.EjecutaSelect();
				// Errors from the shared database object are appended to err.
				err.AddListaErrores(database.GetError().GetLista());
				RelConcesionVerificadaUso[] relConcesionVerificadaUso = lista.LoadRelConcesionVerificadaUso();


				for (int i=0; i<relConcesionVerificadaUso.Length;i++)
				{
					// Uses are appended to listaUsos without clearing it first.
					listaUsos.Add(relConcesionVerificadaUso[i]);
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		//Obtener los usos que están almacenados en el arraylist.
		public RelConcesionVerificadaUso[] GetUsosPorConcesionVerificada()
		{
			RelConcesionVerificadaUso[] relConcesionVerificadaUso = new RelConcesionVerificadaUso[listaUsos.Count];
			for (int i=0; i<listaUsos.Count; i++)
			{
				relConcesionVerificadaUso[i] = (RelConcesionVerificadaUso)listaUsos[i];
			}
			return relConcesionVerificadaUso;
		}

		public RelConcesionVerificadaUso AddUsoPorConcesionVerificada()
		{
			int pos=listaUsos.Add(new RelConcesionVerificadaUso());
			return (RelConcesionVerificadaUso)listaUsos[pos];
		}
		
		//Metodo para guardar un nuevo uso
		public bool SaveUsoPorConcesionVerificada(Nullable<int> diasUso, Nullable<double> horasUso, Nullable<double> consumoTotal, Nullable<int> idUso, Nullable<int> idConcesionVerificada)
		{
			RelConcesionVerificadaUso relConcesionVerificada = new RelConcesionVerificadaUso();

			relConcesionVerificada.SetConsumoTotal(consumoTotal);
			relConcesionVerificada.SetDiasUso(diasUso);
			relConcesionVerificada.SetHorasUso(horasUso);
			relConcesionVerificada.SetUso(idUso);
			relConcesionVerificada.SetConcesionVerificada(idConcesionVerificada);
			// New uses join this object's current transaction, which is null if nothing has been
			// saved yet.
			relConcesionVerificada.SetNumTransaccion(A_numTransaccion);
			return relConcesionVerificada.SaveRelConcesionVerificadaUso();
		}

		//Metodo para actualizar un uso
		public bool UpdateUsoPorConcesionVerificada(Nullable<int> idRelConcesionVerificadaUso, Nullable<int> diasUso, Nullable<double> horasUso, Nullable<double> consumoTotal, Nullable<int> idUso, Nullable<int> idConcesionVerificada)
		{
			RelConcesionVerificadaUso relConcesionVerificada = new RelConcesionVerificadaUso();
			relConcesionVerificada.SetId(idRelConcesionVerificadaUso);
			relConcesionVerificada.SetConsumoTotal(consumoTotal);
			relConcesionVerificada.SetDiasUso(diasUso);
			relConcesionVerificada.SetHorasUso(horasUso);
			relConcesionVerificada.SetUso(idUso);
			relConcesionVerificada.SetConcesionVerificada(idConcesionVerificada);
			relConcesionVerificada.SetNumTransaccion(A_numTransaccion);
			return relConcesionVerificada.SaveRelConcesionVerificadaUso();
		}

		//Metodo para insertar una lista de usos completa
		//IN: todos los usos con los datos a insertar cargados
		//OUT: true si insertados correctamente en la base de datos y la suma de
		//consumos no supera el total. False en otro caso.
		public bool InsertarListaUsos(Nullable<int> idConcesionVerificada)
		{
			Nullable<int> ultimoId= null;
			for (int i=0;i<listaUsos.Count;i++)
			{
				((RelConcesionVerificadaUso) listaUsos[i]).SetConcesionVerificada(idConcesionVerificada);
				if (!((RelConcesionVerificadaUso) listaUsos[i]).SaveRelConcesionVerificadaUso())
				{
					// indice counts the uses already saved, so EliminarListaUsos deletes exactly
					// those. Failing at use i leaves uses 0 to i-1 to remove.
					indice=i;
					return false;
				}
				else
				{
					ultimoId=((RelConcesionVerificadaUso) listaUsos[i]).GetId();
					((RelConcesionVerificadaUso) listaUsos[i]).SetId(ultimoId);
					todosConsumos=todosConsumos+((RelConcesionVerificadaUso) listaUsos[i]).GetConsumoTotal();
				}
			}
			// Example: partial uses of 30 and 50 against a total of 100 give 80 and pass. Uses of
			// 60 and 50 give 110 and fail, even though both rows are already saved.
			if (todosConsumos<=base.GetConsumoTotal())
			{
				return true;

			}
			else
			{
				// When the sum is too large every use was saved, so indice covers the whole list.
				indice=listaUsos.Count;
				return false;
			}
		}
		
		//Metodo para eliminar la lista de usos
		private bool EliminarListaUsos()
		{
			// Only the first indice uses are deleted, so indice must be set by a failed
			// InsertarListaUsos first.
			for (int i=0;i<indice;i++)
			{
				Nullable<int> ultimoId=((RelConcesionVerificadaUso) listaUsos[i]).GetId();
				((RelConcesionVerificadaUso) listaUsos[i]).SetId(ultimoId);
				if(!((RelConcesionVerificadaUso) listaUsos[i]).DeleteRelConcesionVerificadaUso())
				{
					return false;
				}
			}
			return true;
		}

		private bool Actualizar()
		{
			Nullable<int> id_concesion = A_obj_concesion.GetId();
			database.SetUpdate("concesion_verificada");
			// Hours and dates are written with ToShortTimeString and ToShortDateString, so the
			// text depends on the current culture. Observations have their quotes doubled by
			// EscaparCadena.
			String modi = "caudal_consumido = "+database.DoubleToNumeric(A_caudal)+", hora_inicio_uso = '"+A_horaInicioUso.Value.ToShortTimeString()+"', hora_fin_uso = '"+A_horaFinUso.Value.ToShortTimeString()+"', observaciones = '"+EscaparCadena(A_observaciones)+"', id_concesion = "+Utilidades.ComprobarClaveAjena(id_concesion)+", fecha_inicio_uso = '"+A_fechaInicioUso.Value.ToShortDateString()+"', fecha_fin_uso = '"+A_fechaFinUso.Value.ToShortDateString()+"', consumo_total = "+A_consumoTotal;
			database.SetModificaciones(modi);
			database.SetWhere("id = "+A_id);
			// AddTransaccion opens a new transaction on every call, so each save gets its own
			// number.
			A_numTransaccion=database.AddTransaccion();
			// Nothing is committed here. The query only joins the transaction in A_numTransaccion,
			// and the caller must finish it with EjecutaTransaccion or CancelaTransaccion.
			Object id=database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
			if (int.Parse(id.ToString())==-1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
			else
			{
				return true;
			}
		}

		private bool Insertar()
		{
			Nullable<int> id_concesion = A_obj_concesion.GetId();					
			database.SetInsert("concesion_verificada");
			database.SetInsertCampos("caudal_consumido, hora_inicio_uso, hora_fin_uso, id_concesion, fecha_inicio_uso, fecha_fin_uso, consumo_total, observaciones");
			// Column order must match the field list above, and observaciones comes last.
			String valores = database.DoubleToNumeric(A_caudal) +",'"+A_horaInicioUso.Value.ToShortTimeString()+ "','"+A_horaFinUso.Value.ToShortTimeString()+"',"+Utilidades.ComprobarClaveAjena(id_concesion)+ ",'"+A_fechaInicioUso.Value.ToShortDateString()+"','"+A_fechaFinUso.Value.ToShortDateString()+"',"+A_consumoTotal+ ", '"+EscaparCadena(A_observaciones)+"'";
			// The transaction number is kept in A_numTransaccion so the linked uses can be saved
			// and checked inside the same transaction.
			A_numTransaccion=database.AddTransaccion();
			database.SetInsertValores(valores);
			Object id=database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
			// -1 means the insert failed. A_id goes back to null so a later save inserts again
			// instead of looking for a row to update.
			A_id = int.Parse(id.ToString());
			if(A_id==-1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				A_id=null;
				return false;
			}
			else
			{
				return true;
			}
		}

		private bool InsertarListaUsos()
		{
			Nullable<int> ultimoId= null;
			for (int i=0;i<listaUsos.Count;i++)
			{
				((RelConcesionVerificadaUso) listaUsos[i]).SetConcesionVerificada(A_id);
				if (!((RelConcesionVerificadaUso) listaUsos[i]).SaveRelConcesionVerificadaUso())
				{
					indice=i;
					return false;
				}
				else
				{
					ultimoId=((RelConcesionVerificadaUso) listaUsos[i]).GetId();
					((RelConcesionVerificadaUso) listaUsos[i]).SetId(ultimoId);
					todosConsumos=todosConsumos+((RelConcesionVerificadaUso) listaUsos[i]).GetConsumoTotal();
				}
			}
			if (todosConsumos<=base.GetConsumoTotal())
			{
				return true;

			}
			else
			{
				indice=listaUsos.Count;
				return false;
			}
		}
		
		//Metodo para borrar un campo seleccionandolo por el id_concesion
		public bool DeleteConcesionVerificada()
		{
			if (Existe(A_id))
			{
				ArrayList lista = ConsultaBD(A_id);
				database.SetDelete("concesion_verificada");
				database.SetWhere("id = "+A_id);
				if (database.EjecutaDelete() == -1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					err.SetCodigo("ConcesionVerificada-DeleteConcesionVerificada-1");
					return false;
				}
				else
				{
					// After a successful delete the fields and accumulated errors are cleared, so
					// A_id is no longer valid.
					CleanConcesionVerificada();
					return true;
				}
				
			}
			else
			{
				err.SetCodigo("ConcesionVerificada-DeleteConcesionVerificada-2");
				return false;
			}
		}
		
		public bool EjecutaTransaccion(Nullable<int> numTransaccion)
		{
			return database.EjecutaTransaccion(int.Parse(numTransaccion.ToString()));
		}

		
		//Método para comprobar que la suma de todos los consumos parciales no
		//supera el consumo total introducido
		//IN: Consumo total de la concesion y los consumos parciales reflejados
		//OUT: True si la suma de los parciales no supera el consumo total.
		//False en otro caso.
		public bool ComprobarConsumoUsosPorConcesionVerificada()
		{
			Nullable<int> idConcesionVerificada = A_id;
			return ComprobarConsumoUsosPorConcesionVerificada(idConcesionVerificada);
		}
		public bool ComprobarConsumoUsosPorConcesionVerificada(Nullable<int> idConcesionVerificada)
		{
			Nullable<double> consumoAcumulado = 0;
			ArrayList lista = new ArrayList();
			database.SetSelect("id, id_concesion_verificada, id_uso, dias_uso, horas_uso, consumo_total");
			database.SetFrom("rel_concesion_verificada_uso","","");
			database.SetWhere("id_concesion_verificada = "+ idConcesionVerificada);
			// The select runs inside the open transaction so it sees uses not yet committed.
			// A_numTransaccion must be set, because a null gives an empty string and int.Parse
			// throws.
			object tabla = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
			lista=(ArrayList) tabla;
			IEnumerator enumerador = lista.GetEnumerator();
			Hashtable tabla_hash;
			// The loop walks the enumerator once per row. An empty list leaves the sum at 0, which
			// always passes when the total is not negative.
			for (int i=1; i<=lista.Count;i++)
			{
				enumerador.MoveNext();
				tabla_hash = (Hashtable) enumerador.Current;
				// Every row must have a numeric consumo_total, or double.Parse throws.
				consumoAcumulado=consumoAcumulado+double.Parse(tabla_hash["consumo_total"].ToString());
			}
			if (consumoAcumulado<=base.GetConsumoTotal())
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public bool SetConcesion(Nullable<int> idConcesion)
		{
			if (A_obj_concesion.LoadConcesion(idConcesion))
			{
				return true;
			}
			else
			{
				err.SetCodigo("ConcesionVerificada-SetConcesion-1");
				return false;
			}
		}
		public bool SetNumTransaccion(Nullable<int> numTransaccion)
		{
			A_numTransaccion=numTransaccion;
			return true;
		}

		//--------------------------------------
		//METODOS PRIVADOS
		//--------------------------------------

		//Metodo privado para rellenar los atributos a partir de la fila recuperada.
		//IN: el arrayList devuelto por la consulta
		//OUT: True si había una única fila y se rellenaron los atributos
		private bool SeleccionarFila(ArrayList lista_query)
		{
			try
			{
				// Loading succeeds only when exactly one row matches the id.
				if (lista_query.Count==filas_seleccionadas)
				{
					Hashtable fila=Utilidades.LeerArray(lista_query);
					if (EscribirAtributos(fila))
					{
						return true;
					}
					return false;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		//Metodo privado para escribir los atributos a partir de una tabla hash
		//IN: una tabla hash con los campos y sus valores
		//OUT: True si todo correcto, false si no se pudieron cargar los usos
		private bool EscribirAtributos(Hashtable hash_valores)
		{
			Nullable<int> id_concesion=null;
			// id and the four date and hour fields are required. DateTime.Parse throws on empty
			// text, and the Hashtable overload does not catch it.
			A_id=int.Parse(hash_valores["id"].ToString());
			if (hash_valores["caudal_consumido"].ToString().Length>0)
			{
				A_caudal=double.Parse(hash_valores["caudal_consumido"].ToString());
			}
			if (hash_valores["consumo_total"].ToString().Length>0)
			{
				// consumo_total is parsed as an integer, so text with decimals throws.
				A_consumoTotal=int.Parse(hash_valores["consumo_total"].ToString());
			}
			A_horaInicioUso=DateTime.Parse(hash_valores["hora_inicio_uso"].ToString());
			A_horaFinUso=DateTime.Parse(hash_valores["hora_fin_uso"].ToString());
			A_fechaInicioUso=DateTime.Parse(hash_valores["fecha_inicio_uso"].ToString());
			A_fechaFinUso=DateTime.Parse(hash_valores["fecha_fin_uso"].ToString());
			A_observaciones=hash_valores["observaciones"].ToString();
			// The concession is loaded only when id_concesion is present, and its result is not
			// checked.
			if (hash_valores["id_concesion"].ToString().Length>0)
			{
				id_concesion=int.Parse(hash_valores["id_concesion"].ToString());
				A_obj_concesion.LoadConcesion(id_concesion);
			}
			if (hash_valores["id_factura"].ToString().Length>0)
			{
				A_idFactura=int.Parse(hash_valores["id_factura"].ToString());
			}
			// The linked uses are loaded last because the query needs A_id.
			if (LoadUsosPorConcesionVerificada())
			{
				return true;
			}
			else
			{
				err.SetCodigo("ConcesionVerificada-EscribirAtributos-1");
				return false;
			}
		}
		
		//Metodo privado para saber si un objeto existe.
		//IN: el id_concesion de nuestra clase
		//OUT: True si existe y false si no existe
		private bool Existe(Nullable<int> id)
		{
			ArrayList lista= ConsultaBD(id);
			if (lista.Count>0) return true; else return false;
		}
		
		//Método privado para rellenar los atributos del objeto haciendo una consulta a la base de datos.
		//IN: el id del peticion que queremos seleccionar
		//OUT: un arrayList con la fila recuperada
		private ArrayList ConsultaBD(Nullable<int> id)
		{
			ArrayList lista=new ArrayList();
			Seleccionar();
			database.SetWhere("id = "+id);
			// Inside a transaction the read goes through it, so rows inserted but not committed
			// are found by Existe and LoadConcesionVerificada.
			if (A_numTransaccion!=null)
			{
				object tabla=database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));			
				lista=(ArrayList)tabla;
			}
			else
			{
				lista=database.EjecutaSelect();
			}
			// Database errors are collected even when the query succeeds, so err can hold entries
			// after a true result.
			err.AddListaErrores(database.GetError().GetLista());
			return lista;
		}
		
		//Metodo para añadir los campos de la clase a la SELECT
		private void Seleccionar()
		{
			//La select con el from
			database.SetSelect("id, hora_inicio_uso, hora_fin_uso, fecha_inicio_uso, fecha_fin_uso,consumo_total, caudal_consumido, id_concesion, observaciones, id_factura");
			database.SetFrom("concesion_verificada","","");
		}

		//Metodo para escapar las comillas de un texto que va dentro de la sentencia SQL
		private static String EscaparCadena(String valor)
		{
			// A null value stays null. When it is concatenated into the SQL it becomes empty text
			// between the quotes.
			return (valor == null) ? null : valor.Replace("'", "''");
		}
		
		//Método para limpiar los atributos de la instancia además de la del padre
		public void CleanConcesionVerificada()
		{
			// The linked concession, the inherited fields and the errors are all cleared.
			// listaUsos is not touched here.
			A_obj_concesion.CleanConcesion();
			CleanPeticionGeneral();
			//Limpiamos los errores acumulados
			err.Clean();
		}

		protected ConcesionVerificada(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
		}

		public Nullable<int> GetIdFactura() {
			return A_idFactura;
		}

		public Concesion GetConcesion() {
			// It returns null with an error code when no concession has been loaded.
			if (A_obj_concesion.GetId() != null) {
				return (this.A_obj_concesion);
			}
			else {
				err.SetCodigo("ConcesionVerificada-GetConcesion-1");
				return null;
			}
		}

		public bool SaveConcesionVerificadaByIdConcesion(int id) {
			if (SetConcesion(id)) {
				// All fields are copied from the concession just loaded before saving. If loading
				// fails, nothing is saved.
				SetCaudal(this.A_obj_concesion.GetCaudal());
				SetConsumoTotal(this.A_obj_concesion.GetConsumoTotal());
				SetHoraInicioUso(this.A_obj_concesion.GetDateTimeHoraInicioUso());
				SetHoraFinUso(this.A_obj_concesion.GetDateTimeHoraFinUso());
				SetFechaInicioUso(DateTime.Parse(this.A_obj_concesion.GetFechaInicioUso()));
				SetFechaFinUso(DateTime.Parse(this.A_obj_concesion.GetFechaFinUso()));
				SetFechaFinUso(DateTime.Parse(this.A_obj_concesion.GetFechaFinUso()));
				SetObservaciones(this.A_obj_concesion.GetObservaciones());

				if (SaveConcesionVerificada()) {
					return (true);
				}
			}

			return (false);
		}
		
		public bool CancelaTransaccion(Nullable<int> numTransaccion)
		{
			return database.CancelaTransaccion(int.Parse(numTransaccion.ToString()));
		}

		private String GetNombreUsuario(String tipo) {

			database.SetSelect("usuario.nombre, usuario.apellido1, usuario.apellido2");
			database.SetFrom("concesion_verificada, rel_concesion_verificada_uso, uso, usuario", "", "");
			String id_usuario = "uso.id_usuario_arrendatario";
			// Any tipo other than "agua" selects the tenant user.
			if (tipo == "agua") {
				id_usuario = "uso.id_usuario_agua";
			}
			database.SetWhere("rel_concesion_verificada_uso.id_concesion_verificada = concesion_verificada.id AND uso.id = rel_concesion_verificada_uso.id_uso AND " + id_usuario + " = usuario.id AND concesion_verificada.id = "+this.A_id);

			// Only the first matching row is used, giving "apellido1 apellido2, nombre". With no
			// linked use the result is an empty string.
			ArrayList datos = database.EjecutaSelect();

			if (datos.Count > 0) {
				Hashtable fila = Utilidades.LeerArray(datos);
				return(fila["apellido1"] + " " + fila["apellido2"] + ", " + fila["nombre"]);
			}
			else {
				return ("");
			}
		}


		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
			base.GetObjectData(info, context);

			// Only the concession id and the transaction number are stored here, not the objects
			// themselves.
			info.AddValue("Concesion", this.A_obj_concesion.GetId());
			info.AddValue("Transaccion", A_numTransaccion);
					

			// Facturado gets Cadena_Si or Cadena_No plus 0 to 9 trailing spaces, a count drawn
			// from a Random seeded with the current millisecond. Two records serialized in the
			// same millisecond get the same count, and anything comparing this value must trim it
			// first.
			Random rnd = new Random(System.DateTime.Now.Millisecond);
			int aux = rnd.Next()%10;
			String espacios = "";
			int i=0;
			while (i<aux) {
				espacios+=" ";
				i++;
			}

			// For example, with A_idFactura set and aux = 3, the value is Cadena_Si followed by
			// three spaces.
			info.AddValue("Facturado", (A_idFactura!=null)?(Cadena_Si+espacios):Cadena_No+espacios);
			info.AddValue("IdFactura", A_idFactura);
			// Each user name is fetched with its own query outside any transaction when the object
			// is serialized.
			info.AddValue("UsuarioAgua", GetNombreUsuario("agua"));
			info.AddValue("UsuarioArrendatario", GetNombreUsuario("arrendatario"));
			// A concession has no request row: its management unit is found as Concesion does it.
			info.AddValue("UnidadGestion", ((UnidadGestion)new UnidadGestionManager().GetUnidadByConcesion((int)this.A_obj_concesion.GetId())).GetNombre());
		}

	}
}
