/*
 * Represents one row of the operacion table, holding its id and text, and loads itself through the
 * database object and error list inherited from CapaNegocioBase. Each public LoadOperacion
 * overload first runs an existence query that stores its rows in the shared rs_query field. It
 * then passes those rows to the Hashtable overload, so the query must come before the read.
 * Serialization writes the id, text and error object under fixed keys.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
#region Class Operacion

	[Serializable]
	public class Operacion:CapaNegocioBase, ISerializable
	{
		public bool SetId(long? id)
		{
			A_Id=id;
			return true;
		}
		
		public long? GetId()
		{
			return A_Id;
		}
		
		public bool SetOperacion(string p_Operacion)
		{
			A_Operacion=p_Operacion;
			return true;
		}
		
		public string GetOperacion()
		{
			return A_Operacion;
		}

	
//Variables
		
		private long? A_Id=null;
		private string A_Operacion="";
		
//Constructores

		
		public Operacion()
		{
		}
//Constructor de serializacion	
		protected Operacion (SerializationInfo info, StreamingContext context)
		{
			
		}
//Serializacion

		public virtual void GetObjectData(SerializationInfo info,StreamingContext context)
		{
			info.AddValue("Id", A_Id);
			// The text is stored under the key Operador, so any reader must use that name.
			info.AddValue("Operador", A_Operacion);
			info.AddValue("Error", err);
		}


//Metodos	
		
		private bool ExisteOperacionByWhere(string where)
		{
			database.SetSelect("id, operacion");
			database.SetFrom("operacion","","");
			database.SetWhere(where);
			rs_query=database.EjecutaSelect();
			// The rows stay in rs_query so the public loaders can read them right after this
			// check.
			bool exito=Utilidades.TieneElementos(rs_query);
			err.AddListaErrores(database.GetError().GetLista());
			return exito;
		}

		private bool ExisteOperacion(string operacion)
		{
			return ExisteOperacionByWhere(Utilidades.GenerarWhereMayMin(operacion,"operacion"));		
		}
		
		private bool ExisteOperacion(long? id)
		{
			// A null id returns false without touching the database.
			return id!=null?ExisteOperacionByWhere("id = '"+id +"'"):false;
		}
		
		private bool LoadOperacionByWhere(string where)
		{
			database.SetSelect("id, operacion");
			database.SetFrom("operacion","","");
			database.SetWhere(where);
			LoadOperacion(Utilidades.LeerArray(database.EjecutaSelect()));
			err.AddListaErrores(database.GetError().GetLista());
			return true;
		}

		public bool LoadOperacion(string tipo)
		{
			if(ExisteOperacion(tipo))
			{
				// Reads rs_query as ExisteOperacion left it; on success the Hashtable overload
				// clears err, dropping any errors gathered during the query.
				return LoadOperacion(Utilidades.LeerArray(rs_query));
			}
			else
			{
				err.SetCodigo("Operacion-LoadOperacion-string-1");
				return false;
			}
		}
		
		public bool LoadOperacion(long? id)
		{
			if(id != null) {
			
		          if(ExisteOperacion(id))
		          {
				return LoadOperacion(Utilidades.LeerArray(rs_query));
		          }
		          else
		          {
		      		err.SetCodigo("Operacion-Operacion-int?-1");
		      		return false;
		          }
			} 
			else {
				// This code marks a null id, apart from the code for an id with no matching row.
				err.SetCodigo("Operacion-LoadOperacion-int?-2");
				return false;                
			}
		}
		
		private bool Existe(long? id)
		{
			// Also overwrites rs_query with this query's rows.
			rs_query=ConsultaBD(id);
			if(rs_query.Count>0)
				return true;

			return false;
		}
		
		private void Seleccionar()
		{
			database.SetSelect("id, operacion");
			database.SetFrom("operacion","","");
		}
		
		private ArrayList ConsultaBD(long? id)
		{
			Seleccionar();
			database.SetWhere("id = "+id);
			ArrayList rs=database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			return rs;
		}
		
		
		public bool LoadOperacion(Hashtable datos)
		{
			// Fields and err are reset before parsing, so a parse exception leaves the object
			// empty.
			CleanOperacion();
			// The id is parsed as int, so the value in datos must fit that range.
			A_Id=int.Parse(datos["id"].ToString());
			A_Operacion=datos["operacion"].ToString();
			return true;
		}
		
		public void CleanOperacion()
		{
			A_Id=null;
			A_Operacion="";
			err.Clean();
		}
	}

#endregion
}
