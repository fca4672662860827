using System; 
using System.Collections; 
using System.Runtime.Serialization;
namespace QUAVALIO 
{ 
    /// <summary> 
    /// Implementation of class 'RelTipoRiegoParcela'. 
    ///  
    /// </summary> 
    [Serializable()] 
    public class RelTipoRiegoParcela : CapaNegocioBase, ISerializable 
    { 
		const int filas_seleccionadas = 1;

		//	Atributos de la tabla 'RelTipoRiegoParcela'
		protected int? A_id = null;
		protected int? A_IdParcela;
		protected TipoRiego A_obj_tipoRiego;

		/// <summary> 
		/// Contructor 
		/// </summary> 
		public RelTipoRiegoParcela() 
		{ 
			A_obj_tipoRiego = new TipoRiego();
		}

		/// <summary> 
		/// Dada una llave primaria (el campo id de la tabla 'rel_tipo_riego_parcela'), este método 
		/// cargará los valores correspondientes a la tabla rel_tipo_riego_parcela.
		/// </summary>
		/// <param name="id"> 
		/// Este parámetro es la llave primaria para la busqueda del registro dentro de la tabla
		/// 'RelTipoRiegoParcela'.
		/// </param>
		public bool LoadRelTipoRiegoParcela(int? id) 
		{ 
			// Clearing first means a failed load never leaves values or error codes from an
			// earlier record behind.
			CleanRelTipoRiegoParcela();
			if (id != null)
			{
				if(Existe(id))
				{
					// Existe has already run a query; this second query fetches the row that
					// SeleccionarFila reads.
					ArrayList lista_query = ConsultaBD(id);
					if (SeleccionarFila(lista_query))
						return true;
					else
						err.SetCodigo("RelTipoRiegoParcela-LoadRelTipoRiegoParcela-int?-1");
				}
				else
					err.SetCodigo("RelTipoRiegoParcela-LoadRelTipoRiegoParcela-int?-2");
			}
			else
				err.SetCodigo("RelTipoRiegoParcela-LoadRelTipoRiegoParcela-int?-3");
			return false;
		}


		/// <summary>
		/// Constructor used for deserialization.
		/// </summary>
		protected RelTipoRiegoParcela(SerializationInfo info, StreamingContext context) 
		{
		}

		/// <summary>
		/// Adds the object's data for serialization.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) 
		{
			info.AddValue("Id", A_id);
			info.AddValue("IdParcela", A_IdParcela);
			// The irrigation type is stored through GetRiego rather than as its id.
			info.AddValue("TipoRiego", A_obj_tipoRiego.GetRiego());
			info.AddValue("Error", err);
		}

        /// <summary>
        /// Este método cargará los valores correspondientes a la tabla rel_tipo_riego_parcela.
        /// </summary>
        /// <param name="hash_valores">
        /// Esta hash_valores será utilizar si se han estado modificando los campos. 
        /// </param>
        public bool LoadRelTipoRiegoParcela(Hashtable hash_valores) 
		{ 
			CleanRelTipoRiegoParcela();
			if(EscribirAtributos(hash_valores))
				return true;
			else
				err.SetCodigo("RelTipoRiegoParcela-LoadRelTipoRiegoParcela-Hashtable-1");
			return false;
		}
		
		private bool SeleccionarFila(ArrayList lista_query)
		{
			try
			{
				// filas_seleccionadas is 1, so the key must match exactly one row; zero rows or
				// several rows are both treated as failure.
				if(lista_query.Count == filas_seleccionadas)
				{
					Hashtable hash_valores = Utilidades.LeerArray(lista_query);
					if(EscribirAtributos(hash_valores))
					{
						return true;
					}
					return false;
				}
				return false;
			}
			catch
			{
				// Any exception thrown while reading the row or parsing its values is turned into
				// a false return here instead of reaching the caller.
				return false;
			}
		}


		/// <summary>
		/// Este método cargará los atributos dada una lista hash dada. 
		/// </summary>
		/// <param name="hash_valores"> 
		/// Esta hash_valores será utilizar si se han estado modificando los campos. 
		/// </param>
		private bool EscribirAtributos(Hashtable hash_valores)
		{
			int? parcela = null;
			int? tipoRiego = null;
			
			// Int32.Parse throws when 'id' is missing or not numeric. From SeleccionarFila that
			// exception is caught, but from LoadRelTipoRiegoParcela(Hashtable) it reaches the
			// caller.
			A_id = Int32.Parse(hash_valores["id"].ToString());
			// An empty value leaves the plot null, as set by CleanRelTipoRiegoParcela. For
			// example, "" keeps A_IdParcela null and "12" sets it to 12.
			if(hash_valores["id_parcela"].ToString().Length>0)
			{
				parcela = Int32.Parse(hash_valores["id_parcela"].ToString());
				A_IdParcela = parcela;
			}
			if(hash_valores["id_tipo_riego"].ToString().Length>0)
			{
				tipoRiego = Int32.Parse(hash_valores["id_tipo_riego"].ToString());
				// EscribirAtributos returns true whatever this load returns.
				A_obj_tipoRiego.LoadTipoRiego(tipoRiego);
			}

			return true;
		}

		/// <summary> 
		/// Accesor para el atributo 'GetId' 
		/// </summary> 
		/// <returns> 
		/// int? 
		/// </returns> 
		public int? GetId() 
		{ 
			return A_id; 
		} 


		/// <summary> 
		/// Accesor para el atributo 'GetParcela' 
		/// </summary> 
		/// <returns> 
		/// int? 
		/// </returns> 
		public int? GetParcela() 
		{ 
			return A_IdParcela; 
		} 



		/// <summary> 
		/// Accesor para el atributo 'GetTipoRiego' 
		/// </summary> 
		/// <returns>
		/// Objeto de tipo 'TipoRiego'
		/// </returns> 
		public TipoRiego GetTipoRiego() 
		{
			// Returns null and records an error code when no irrigation type is loaded, so callers
			// must check for null.
			if(A_obj_tipoRiego.GetId()!=null)
				return A_obj_tipoRiego;
			else
				err.SetCodigo("RelTipoRiegoParcela-GetTipoRiego-1");
			return null;
		} 

		/// <summary>
		/// Este método guardará todos los cambios realizados en los datos del registro.
		/// </summary>
		public bool SaveRelTipoRiegoParcela()
		{
			int? parcela = A_IdParcela;
			int? tipoRiego = A_obj_tipoRiego.GetId();
			// Both keys must be set before anything is written; otherwise the error code ends in
			// -4.
			if (parcela != null && tipoRiego != null)
			{
				// A null id means a new record, so it is inserted. A non-null id must still exist
				// in the table; if it does not, the error code ends in -2 and no insert is made.
				if (A_id != null)
				{
					if(Existe(A_id))
					{
						if(Actualizar())
							return true;
						else
							err.SetCodigo("RelTipoRiegoParcela-SaveRelTipoRiegoParcela-1");
					}
					else
						err.SetCodigo("RelTipoRiegoParcela-SaveRelTipoRiegoParcela-2");
				}
				else
				{
					if(Insertar())
						return true;
					else
						err.SetCodigo("RelTipoRiegoParcela-SaveRelTipoRiegoParcela-3");
				}
			}
			else
				err.SetCodigo("RelTipoRiegoParcela-SaveRelTipoRiegoParcela-4");
			return false;
		}
		/// <summary>
		/// Este método actualizará el registro.
		/// </summary>
		private bool Actualizar()
		{
			int? parcela = A_IdParcela;
			int? tipoRiego = A_obj_tipoRiego.GetId();

			database.SetUpdate("rel_tipo_riego_parcela");
			// SaveRelTipoRiegoParcela only calls this when both values are non-null, so the text
			// is, for example, "id_parcela = 5, id_tipo_riego = 2".
			string modificaciones = "id_parcela = "+parcela+", id_tipo_riego = "+tipoRiego;
			database.SetModificaciones(modificaciones);
			database.SetWhere("id = "+A_id);
			if(database.EjecutaUpdate()!= -1)
				return true;
			else
			{
				err.AddListaErrores(database.GetError().GetLista());
			}
			return false;
		}
		/// <summary>
		/// Este método insertará el registro.
		/// </summary>
		private bool Insertar()
		{
			int? parcela = A_IdParcela;
			int? tipoRiego = A_obj_tipoRiego.GetId();

			database.SetInsert("rel_tipo_riego_parcela");
			string campos = "id_parcela, id_tipo_riego";
			database.SetInsertCampos(campos);
			// With plot 5 and type 2 the values text is "5,2".
			string valores = parcela + "," + tipoRiego;
			database.SetInsertValores(valores);
			// The value returned by the insert becomes the record's id.
			A_id = database.EjecutaInsert();
			if (A_id!=-1 || A_id == null)
			{
				return true;
			}
			// Resetting the id means a later save tries an insert again instead of an update.
			A_id = null;
			err.AddListaErrores(database.GetError().GetLista());
			return false;
		}
		/// <summary>
		/// Este método elimina el registro de la tabla 'RelTipoRiegoParcela'.
		/// </summary>
		public bool DeleteRelTipoRiegoParcela() 
		{
			if (Existe(A_id))
			{
				ArrayList lista_query = ConsultaBD(A_id);
				database.SetDelete("rel_tipo_riego_parcela");
				database.SetWhere("id = "+A_id);

				if (database.EjecutaDelete()!=-1)
				{
					// After the row is removed, the fields are cleared so the object no longer
					// points at it.
					CleanRelTipoRiegoParcela();
					return true;
				}
				else 
				{
					err.AddListaErrores(database.GetError().GetLista());
					err.SetCodigo("RelTipoRiegoParcela-DeleteRelTipoRiegoParcela-1");
					return false;
				}
			}
			else
				err.SetCodigo("RelTipoRiegoParcela-DeleteRelTipoRiegoParcela-2");
			return false;
		} 
		
		/// <summary>
		/// Este método escribirá en el atributo 'id' de la clase.
		/// </summary>
		/// <param name="id">
		/// Esta variable será el valor que se tomará de parámetro para escribir en el atributo
		/// de la clase 'id'
		/// </param>
		public bool SetId(int? id)
		{
			// No existence check is made here; SaveRelTipoRiegoParcela checks before updating.
			A_id = id;
			return true;
		}
		/// <summary>
		/// Este método escribirá en el atributo 'Parcela' de la clase.
		/// </summary>
		/// <param name="idParcela">
		/// Esta variable será el valor que se tomará de parámetro para escribir en el atributo
		/// de la clase 'Parcela'
		/// </param>
		public bool SetParcela(int? idParcela)
		{
			A_IdParcela = idParcela;
			return true;
		}
		/// <summary>
		/// Este método cargará el atributo 'TipoRiego' de la clase.
		/// </summary>
		/// <param name="idTipoRiego">
		/// Esta variable será el identificador del tipo de riego que se cargará en el atributo
		/// de la clase 'TipoRiego'
		/// </param>
		public bool SetTipoRiego(int? idTipoRiego)
		{
			// Records an error code whenever LoadTipoRiego returns false.
			if(A_obj_tipoRiego.LoadTipoRiego(idTipoRiego))
				return true;
			else
				err.SetCodigo("RelTipoRiegoParcela-SetTipoRiego-int?-1");
			return false;
		}

		public bool SetTipoRiego(string riego)
		{
			if(A_obj_tipoRiego.LoadTipoRiego(riego))
				return true;
			else
				err.SetCodigo("RelTipoRiegoParcela-SetTipoRiego-string-1");
			return false;
		}
		/// <summary> 
		/// Este método consultará en la base de datos para verificar si existe el registro con los datos del 
		/// atributo 'Id' 
		/// </summary>
		/// <param name="id">
		/// Esta variable será el valor que se tomará de parámetro para consultar el registro en la base de datos
		/// </param>
		/// <returns> 
		/// bool 
		/// </returns> 
		private bool Existe(int? id) 
		{
			ArrayList lista_query = ConsultaBD(id);
			// Any number of returned rows above zero counts as existing.
			if(lista_query.Count > 0)
				return true;
			else
				return false;
		} 
		/// <summary>
		/// Esta función permite realizar una consulta a la base de datos sobre todos los atributos de la tabla
		/// utilizando como condicionante su llave primaria 'id'
		/// </summary>
		/// <param name="id">
		/// Corresponde a la llave primaria de la tabla 
		/// </param>
		/// <returns>
		/// Devuelve en un ArrayList el resultado de la consulta.
		/// </returns>
		private ArrayList ConsultaBD(int? id)
		{
			// Select and from must be set before the where on the shared database object so the
			// query is built in full.
			Seleccionar();
			database.SetWhere("id = "+id);
			ArrayList lista_query = database.EjecutaSelect();
			// The database's error list is appended to err after every query, whether or not it
			// succeeded.
			err.AddListaErrores(database.GetError().GetLista());
			return lista_query;
		}
		/// <summary>
		/// Este método ejecuta un select de todos los atributos de la tabla.
		/// </summary>
		private void Seleccionar()
		{
			string campos = "id, id_parcela, id_tipo_riego";
			database.SetSelect(campos);
			database.SetFrom("rel_tipo_riego_parcela","","");
		}

        /// <summary>
        /// Esta función se utiliza para limpiar atributos de la clase
        /// </summary>
		public void CleanRelTipoRiegoParcela()
		{
			A_id = null;
			A_IdParcela = null;
			A_obj_tipoRiego.CleanTipoRiego();
			// The error list is cleared along with the attributes.
			err.Clean();
		}
    } 
} 
