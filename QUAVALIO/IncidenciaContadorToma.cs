//----------------------------------------------------
// Fichero:  IncidenciaContadorToma.cs
// Capa:	 NegocioBase
//----------------------------------------------------

using System; 
using System.Collections; 
using QUAVALIO; 
using System.Runtime.Serialization;

namespace QUAVALIO
{
	/// <summary>
	/// Keeps one row of the incidencia_contador_toma table in memory: the inherited id,
	/// descripcion, nombre and fecha fields plus the counter id held here. Loading by id first runs
	/// an existence query, then builds a select whose result becomes a Hashtable that fills the
	/// fields. Saving inserts when the id is null and updates by id otherwise, and deleting clears
	/// the fields afterwards. Each access sets select, from and where on the shared database object
	/// before executing, and database errors are gathered into err.
	/// </summary>
	[Serializable]
	public class IncidenciaContadorToma : Incidencia, ISerializable  
	{
		#region Datos miembro
		// Campos de la tabla 
		private int? A_IdContador;
		#endregion

		/// <summary>
		/// A null value is rejected with an error code and leaves the stored counter id unchanged;
		/// Save needs it to be non-null.
		/// </summary>
		public bool SetContadorToma(int? p_IdContador)
		{
			if(p_IdContador != null)
			{
				A_IdContador = p_IdContador;
				return true;
			}
			else { err.SetCodigo("IncidenciaContadorToma-SetContadorToma-1"); return false; }
		}

		/// <summary>
		/// A null result always comes with an error code added to err.
		/// </summary>
		public int? GetContadorToma()
		{
			if(A_IdContador != null)
			{	
				return A_IdContador;
			}
			else
			{
				err.SetCodigo("IncidenciaContadorToma-GetContadorToma-1");
				return null;
			}
		}
			
		/// <summary>
		/// The row is loaded only when the existence query finds this id; otherwise an error code
		/// is set and nothing is loaded.
		/// </summary>
		public bool LoadIncidenciaContadorToma(int? id_Incidencia) 
		{
			if(ExisteIncidenciaContadorToma(id_Incidencia))
			{
				return LoadIncidenciaContadorTomaByWhere("id = " + id_Incidencia);
			}
			else { err.SetCodigo("IncidenciaContadorToma-LoadIncidenciaContadorToma-1"); return false; }
		}
		
		/// <summary>
		/// The where text goes into the query as given, and Utilidades.LeerArray turns the result
		/// into the Hashtable that the other overload reads.
		/// </summary>
		public bool LoadIncidenciaContadorTomaByWhere(string where)
		{
			database.SetSelect("descripcion, fecha, id, id_contador_toma, nombre");
			database.SetFrom("incidencia_contador_toma", "", "");
			database.SetWhere(where);			
			LoadIncidenciaContadorToma(Utilidades.LeerArray(database.EjecutaSelect()));
			err.AddListaErrores(database.GetError().GetLista());
			return true;
		}
		
		public bool LoadIncidenciaContadorToma(Hashtable datos) 
		{
			// Clearing first means an empty fecha or id_contador_toma column leaves that field
			// null instead of keeping an earlier value; this also clears err.
			CleanIncidenciaContadorToma();
			A_Id = int.Parse(datos["id"].ToString());
			A_Descripcion = (string)datos["descripcion"].ToString();
			A_Nombre = (string)datos["nombre"].ToString();
			// An empty fecha text is treated as no date.
			if(datos["fecha"].ToString().Length > 0)
			{
				A_Fecha = (DateTime)(datos["fecha"]);
			}
			if(datos["id_contador_toma"].ToString().Length > 0)
			{
				A_IdContador = int.Parse(datos["id_contador_toma"].ToString());
			}
			
			return true;
		}

		// Accesos
		private bool ExisteIncidenciaContadorTomaByWhere(string where)
		{
			database.SetSelect("id");
			database.SetFrom("incidencia_contador_toma", "", "");
			database.SetWhere(where);			
			bool Existe = Utilidades.TieneElementos(database.EjecutaSelect());
			err.AddListaErrores(database.GetError().GetLista());
			
			return Existe;
		}
		private bool ExisteIncidenciaContadorToma(int? id)
		{
			// A null id returns false without running a query.
			if(id != null) return ExisteIncidenciaContadorTomaByWhere("id = '"+id+"'"); else return false;
		}

		public void CleanIncidenciaContadorToma() 
		{
			A_Id = null;
			A_Descripcion = "";
			A_Nombre = "";
			A_Fecha = null;
			A_IdContador = null;
			err.Clean();
		}
		
		public bool DeleteIncidenciaContadorToma() 
		{
			if(A_Id != null && ExisteIncidenciaContadorToma(A_Id))
			{
				database.SetDelete("incidencia_contador_toma");
				database.SetWhere("id = " + A_Id);						
				if(database.EjecutaDelete() == -1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					return false;
				}
				// Once the delete succeeds the fields are reset, so a later Save on this object
				// would insert a new row.
				CleanIncidenciaContadorToma();
				return true;
			}
			else { err.SetCodigo("IncidenciaContadorToma-DeleteIncidenciaContadorToma-1"); return false; }
		}

		public bool SaveIncidenciaContadorToma() 
		{
			// All four data fields must be set; the id is not required because it decides between
			// insert and update.
			if(A_Descripcion.Length > 0 && A_Nombre.Length > 0 && A_Fecha != null && A_IdContador != null)
			{
				// A null id means the row was never stored, so it is inserted and takes the id
				// returned by EjecutaInsert.
				if(A_Id == null)			
				{
					database.SetInsert("incidencia_contador_toma");
					database.SetInsertCampos("descripcion, fecha, id_contador_toma,nombre");
					database.SetInsertValores(Utilidades.ComprobarNulo(A_Descripcion) + "," + Utilidades.DateTimeToDB(A_Fecha) + "," + Utilidades.ComprobarClaveAjena(A_IdContador) + "," + Utilidades.ComprobarNulo(A_Nombre));
					A_Id = database.EjecutaInsert();					
					// -1 signals a failed insert; the id is set back to null so a retry inserts
					// again instead of updating id -1.
					if(A_Id == -1)
					{
						err.AddListaErrores(database.GetError().GetLista());
						A_Id = null;
						return false;
					}
				}
				else
				{
					database.SetUpdate("incidencia_contador_toma");
					database.SetModificaciones("descripcion = " + Utilidades.ComprobarNulo(A_Descripcion) + ", fecha = " + Utilidades.DateTimeToDB(A_Fecha) + ", id_contador_toma = " + Utilidades.ComprobarClaveAjena(A_IdContador) + ", nombre = " + Utilidades.ComprobarNulo(A_Nombre));
					database.SetWhere("id = " + this.A_Id);						
					if(database.EjecutaUpdate() == -1)
					{
						err.AddListaErrores(database.GetError().GetLista());
						return false;
					}
				}
				return true;
			}
			else { err.SetCodigo("IncidenciaContadorToma-SaveContadorToma-1"); return false; }
		}

		public IncidenciaContadorToma()
		{
			InitParameters();
		}

		protected IncidenciaContadorToma(SerializationInfo info, StreamingContext context)
		{
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
	    {
				// The id and err are written too, under the names given here.
				info.AddValue("Descripcion", A_Descripcion);
				info.AddValue("Fecha", A_Fecha);
				info.AddValue("Nombre", A_Nombre);
				info.AddValue("ContadorToma", A_IdContador);
				info.AddValue("Id", A_Id);
				info.AddValue("Error", err);
	    }
	}
}
