/*
 * Persists a monthly crop-use record that carries an agricultural crop-use id on top of the fields
 * it inherits, reading and writing rows of rel_uso_cultivo_mes_nh through the inherited database
 * helper. Save chooses between insert and update depending on whether the record id A_Id is set,
 * and a successful insert writes the new id back into A_Id. Every operation reports failure by
 * returning false and putting a code or the database's error list into the shared err object. The
 * object can also be serialized, with the base fields, the error object and the crop-use id stored
 * under named keys.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using log4net;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace QUAVALIO 
{	
	/// <summary>
	/// The class implements ISerializable, so the protected constructor and GetObjectData must use
	/// the same key names for each value.
	/// </summary>
	[Serializable] 
	public class RelUsoCultivoAgricolaMesNH : RelUsoCultivoMesNH, ISerializable 
	{
		/////////////////////////////////////////////////////////////////////
		#region VARIABLES PRIVADAS INEFICIENTES
		/////////////////////////////////////////////////////////////////////
		
		private  Nullable<int> A_Id_UsoCultivoAgricola = null;
		

		
		#endregion	          
		
		/////////////////////////////////////////////////////////////////////
		#region CONSTRUCTOR PARA SERIALIZAR
		/////////////////////////////////////////////////////////////////////
		
		protected RelUsoCultivoAgricolaMesNH(System.Runtime.Serialization.SerializationInfo info, 
		  System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{ 
			// Reads back the values that GetObjectData stored under "Error" and
			// "IdUsoCultivoAgricola"; renaming a key on only one side breaks deserialization.
			err = (Error)info.GetValue("Error", typeof(Error));
			A_Id_UsoCultivoAgricola = (Nullable<int>)info.GetValue("IdUsoCultivoAgricola", typeof(Nullable<int>));
		}
	 
		[SecurityPermission(SecurityAction.Demand, 
        SerializationFormatter=true)]   
        public override void GetObjectData(SerializationInfo info, 
		  StreamingContext context)
		{
			// The base fields are written first, and then this class adds its own two values to
			// the same SerializationInfo.
			base.GetObjectData(info, context);
			
			info.AddValue("Error", err);
			
			info.AddValue("IdUsoCultivoAgricola", A_Id_UsoCultivoAgricola);
			
		}
		
		#endregion
		/////////////////////////////////////////////////////////////////////
		#region CONSTRUCTOR
		/////////////////////////////////////////////////////////////////////
		
		
		public RelUsoCultivoAgricolaMesNH() : base() 
		{
		}
		
		/////////////////////////////////////////////////////////////////////
		#endregion
		/////////////////////////////////////////////////////////////////////
		
		/////////////////////////////////////////////////////////////////////
		#region PUBLIC
		/////////////////////////////////////////////////////////////////////
		
		public bool SetUsoCultivoAgricola(Nullable<int> id)
		{
			// Accepts null, and Save will then refuse to write the record.
			A_Id_UsoCultivoAgricola = id;	
			return true;
		}		
		
		public Nullable<int> GetUsoCultivoAgricola()
		{
			// Returns a fresh nullable holding the same value, or records an error code and
			// returns null when no id is set.
			if(A_Id_UsoCultivoAgricola != null)
				return new Nullable<int>(A_Id_UsoCultivoAgricola.Value);
			else
			{
				err.SetCodigo("A_Id_UsoCultivoAgricola-GetUsoCultivoAgricola-1");
				return null;	
			}
		}	
		
				
		/// <summary>
		/// For example, with a crop-use id of 5 and A_Id null, this inserts; if the insert returns
		/// 42, A_Id becomes 42 and the next call updates WHERE id = 42.
		/// </summary>
		public bool SaveRelUsoCultivoAgricolaMesNH()
		{
			// -> Comprobamos que los campos necesarios estan completos
			if(A_Id_UsoCultivoAgricola != null)
			{
				// -> Si no tiene Id comprobamos si tiene que insertar
				if(A_Id == null)
				{
					if(!InsertRelUsoCultivoAgricolaMesNH())
						return false;
					else
						return true;
				}
				else // -> Si tiene ID modificamos
					return UpdateRelUsoCultivoAgricolaMesNH();
			}
			else
			{
				// A missing crop-use id blocks both insert and update.
				err.SetCodigo("UsoCultivoAgricola-SaveUsoCultivoAgricola-1");
				return false;	
			}
				
		}		
		
		public bool UpdateRelUsoCultivoAgricolaMesNH ()
		{
  		 	// Without a record id there is no row to target, so this returns false and records no
  		 	// error code.
  		 	if(A_Id != null)  
			{ 
				database.SetInsertCampos("id_uso_cultivo, id_mes_nh, precipitacion, etc, nhn, nhb, fecha_nh");
			   	database.SetUpdate("rel_uso_cultivo_mes_nh");
			   	
			   	
				// Builds the SET clause from the inherited field values, with nullable ids passed
				// through ComprobarNulo and the float fields through ConvertirFloatDB.
				database.SetModificaciones(
				 "id_uso_cultivo = " + Utilidades.ComprobarNulo(A_Id_UsoCultivoAgricola) +", "+                               
				 "id_mes_nh = " + Utilidades.ComprobarNulo(A_Id_Mes_NH) +", "+
                 "precipitacion = " + Utilidades.ConvertirFloatDB(A_precipitacion) +", "+
                 "etc = " + Utilidades.ConvertirFloatDB(A_etc) +", "+
                 "nhn = " + Utilidades.ConvertirFloatDB(A_nhn) +", "+ 
                 "nhb = " + Utilidades.ConvertirFloatDB(A_nhb));
				 
				database.SetWhere("id = "+A_Id);	
						
				// A result of -1 means the update failed, and the database's error list is copied
				// into err.
				if(database.EjecutaUpdate() == -1 )
			   	{
			   		err.AddListaErrores(database.GetError().GetLista());
			   		return false;
			   	}
			   	else
   					return true;
			}
   			else
   			{
    			return false;
   			}  
		}		
		/////////////////////////////////////////////////////////////////////
		#endregion
		/////////////////////////////////////////////////////////////////////
		
		/////////////////////////////////////////////////////////////////////
		#region SELECT
		/////////////////////////////////////////////////////////////////////
		
		public bool LoadRelUsoCultivoAgricolaMesNHByWhere(string where)
		{
			// These column names are the keys that the Hashtable overload and
			// LoadRelUsoCultivoMesNH read.
			database.SetSelect("id, id_uso_cultivo, id_mes_nh, precipitacion, etc, nhn, nhb");
			database.SetFrom("rel_uso_cultivo_mes_nh", "", "");
			database.SetWhere(where);
			
			rs_query = database.EjecutaSelect();
			// Zero rows counts as a failure, and whatever errors the database holds are copied.
			if(rs_query.Count > 0)
			{
				// LeerArray turns the result set into one Hashtable of column values, which fills
				// both this class's field and the base fields.
				LoadRelUsoCultivoAgricolaMesNH(Utilidades.LeerArray(rs_query));
   				return true;
			}
			else
			{
				err.AddListaErrores(database.GetError().GetLista());
				return false;	
			}
		}		
		
		
		public bool LoadRelUsoCultivoAgricolaMesNH(Nullable<int> id)
		{
			// A null id loads nothing and records an error code.
			if(id != null)
				return LoadRelUsoCultivoAgricolaMesNHByWhere("id = "+id);
			else
			{
				err.SetCodigo("RelUsoCultivoAgricolaMesNH-LoadRelUsoCultivoAgricolaMesNHByWhere-1");
				return false;	
			}
		}	
		
		public bool LoadRelUsoCultivoAgricolaMesNH(Hashtable datos)
		{		
			A_Id_UsoCultivoAgricola = null;
			// The entry must be a boxed int, because a null or missing id_uso_cultivo makes this
			// cast throw.
			A_Id_UsoCultivoAgricola = (int)datos["id_uso_cultivo"];
			
			// The base class loads the remaining shared columns from the same row data.
			LoadRelUsoCultivoMesNH(datos);
		
			return true;
		}
		
		/////////////////////////////////////////////////////////////////////
		#endregion
		/////////////////////////////////////////////////////////////////////		
		/////////////////////////////////////////////////////////////////////
		#region COMPROBADORES
		/////////////////////////////////////////////////////////////////////
			
		private bool ExisteRelUsoCultivoAgricolaMesNHByWhere(string where)
		{
			database.SetSelect("id");
			database.SetFrom("rel_uso_cultivo_mes_nh", "", "");
			database.SetWhere(where);
			
			// Only whether any row matched matters here, so only the id column is selected.
			bool b = Utilidades.TieneElementos(database.EjecutaSelect());
			
			// The database's errors are copied even when the query succeeds.
			err.AddListaErrores(database.GetError().GetLista());
			return b;
			
		}
		
		private bool ExisteRelUsoCultivoAgricolaMesNH(Nullable<int> id)
		{
			// A null id is reported as not existing without running a query.
			if(id != null)
				return ExisteRelUsoCultivoAgricolaMesNHByWhere("id = "+id);
			else
				return false;
		}
		/////////////////////////////////////////////////////////////////////
		#endregion
		/////////////////////////////////////////////////////////////////////
		/////////////////////////////////////////////////////////////////////
		#region INSERT
		/////////////////////////////////////////////////////////////////////
			
		
		private bool InsertRelUsoCultivoAgricolaMesNH()
		{
			database.SetInsert("rel_uso_cultivo_mes_nh");
			database.SetInsertCampos("id_uso_cultivo, id_mes_nh, precipitacion, etc, nhn, nhb");
			database.SetInsertValores(
				Utilidades.ComprobarNulo(A_Id_UsoCultivoAgricola) + "," +
	            Utilidades.ComprobarNulo(A_Id_Mes_NH) + ", " +
				Utilidades.ConvertirFloatDB(A_precipitacion) + ", " +
				Utilidades.ConvertirFloatDB(A_etc)+ ", " +
				Utilidades.ConvertirFloatDB(A_nhn) + ", " +
				Utilidades.ConvertirFloatDB(A_nhb));
			
			// EjecutaInsert returns the new row id, or -1 on failure.
			A_Id = database.EjecutaInsert();
				
			if(A_Id == -1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				// A_Id is reset to null so that a later Save tries the insert again instead of
				// updating id -1.
				A_Id = null;
   				return false;
			}
			else
				return true;
		}

		/////////////////////////////////////////////////////////////////////
		#endregion
		/////////////////////////////////////////////////////////////////////
		/////////////////////////////////////////////////////////////////////
		#region DELETE
		/////////////////////////////////////////////////////////////////////
			
		public bool DeleteRelUsoCultivoAgricolaMesNH()
		{
   			// Deleting checks first that a row with the current A_Id exists, so a missing or null
   			// id sets an error code instead of running a DELETE.
   			if(ExisteRelUsoCultivoAgricolaMesNH(A_Id))
			{
				database.SetDelete("rel_uso_cultivo_mes_nh");
				database.SetWhere("id = "+A_Id);
		
				if(database.EjecutaDelete() == -1)
				{
   					err.AddListaErrores(database.GetError().GetLista());
					return false;
				}
		
			return true;
   			}
   			else
			{
				err.SetCodigo("RelUsoCultivoAgricolaMesNH-DeleteRelUsoCultivoAgricolaMesNH-1");
   				return false;
			}
		}
		
		/// <summary>
		/// Deletes by the given id with no existence check and leaves this object's A_Id unchanged.
		/// </summary>
		public bool DeleteRelUsoCultivoAgricolaMesNH(int id)
		{
			database.SetDelete("rel_uso_cultivo_mes_nh");
			database.SetWhere("id = "+id);
	
			if(database.EjecutaDelete() == -1)
			{
   				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
	
		return true;
		}
		
		/////////////////////////////////////////////////////////////////////
		#endregion		
		/////////////////////////////////////////////////////////////////////
				
	    private static readonly ILog _logger =	LogManager.GetLogger("RelUsoCultivoAgricolaMesNH");
	    
	    }
	
}
