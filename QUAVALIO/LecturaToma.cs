/*
 * Keeps records of the lectura_toma table in step with the fields inherited from Lectura. The load
 * methods fill those fields from a Hashtable of column values. SaveLecturaToma inserts or updates
 * a record, and DeleteLecturaToma removes one. Each operation sets the select, from and where
 * parts of the shared database object in turn, then runs the query. Failures come back as a false
 * return, together with an error code or a copied database error list in err.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	[Serializable]
	public class LecturaToma : Lectura, ISerializable
	{
		/// <summary>
		/// Id of the contador_toma row that owns this reading. SaveLecturaToma needs it to read
		/// that row's activo flag and to limit its max queries to that counter.
		/// </summary>
		private System.Nullable<int> A_IdContador;
		
		/// <summary>
		/// Null is refused with an error code and the old value stays. Nothing checks the range
		/// here; SaveLecturaToma later requires a value above zero.
		/// </summary>
		public bool SetLecturaContador(System.Nullable<int> p_Lectura)
		{
			if(p_Lectura != null)
			{
				A_LecturaContador = p_Lectura;
				return true;
			}
			else
			{
				err.SetCodigo("LecturaToma-SetLectura-1");
				return false;
			}
		}
		public bool SetContadorToma(System.Nullable<int> p_IdContador)
		{
			if(p_IdContador != null)
			{
				A_IdContador = p_IdContador;
				return true;
			}
			else
			{
				err.SetCodigo("LecturaToma-SetContadorToma-1");
				return false;
			}
		}
		public System.Nullable<int> GetContadorToma()
		{
			return A_IdContador;
		}
		
		public LecturaToma() : base () { }
		
		public LecturaToma(SerializationInfo info, StreamingContext context) { }
		
		/// <summary>
		/// Writes each field under a fixed key, err included; the ContadorToma key holds
		/// A_IdContador.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info,StreamingContext context)
		{
			info.AddValue("LecturaContador",A_LecturaContador);
			info.AddValue("Fecha",A_Fecha);
			info.AddValue("NumeroLectura",A_NumeroLectura);
			info.AddValue("ContadorToma",A_IdContador);
			info.AddValue("Id",A_Id);
			info.AddValue("Error",err);
		}
		
		/// <summary>
		/// Existence is checked first, so a null or unknown id gives the error code instead of a
		/// load.
		/// </summary>
		public bool LoadLecturaToma(System.Nullable<int> id_lectura)
		{
			if (ExisteLecturaToma(id_lectura))
				return LoadLecturaTomaByWhere("id = "+id_lectura);
			else
			{
				err.SetCodigo("LecturaToma-LoadLecturaToma-1");
				return false;
			}	
		}
		/// <summary>
		/// Database errors are added to err but do not change the return value.
		/// </summary>
		public bool LoadLecturaTomaByWhere(string where)
		{
			database.SetSelect("fecha_lectura, id, id_contador_toma, lectura_contador, numero_lectura");
			database.SetFrom("lectura_toma","","");
			database.SetWhere(where);
			LoadLecturaToma(Utilidades.LeerArray(database.EjecutaSelect()));
			err.AddListaErrores(database.GetError().GetLista());
			return true;
		}

		/// <summary>
		/// Clearing first means that columns which are empty in the row leave their field null
		/// instead of an older value. For example, lectura_contador "" stays null and "125" becomes
		/// 125. The id column is parsed without that check.
		/// </summary>
		public bool LoadLecturaToma(Hashtable datos)
		{
			CleanLecturaToma();
			A_Id = Int32.Parse(datos["id"].ToString());
			if(datos["lectura_contador"].ToString().Length>0)
				A_LecturaContador = Int32.Parse(datos["lectura_contador"].ToString());
			if(datos["numero_lectura"].ToString().Length>0)
				A_NumeroLectura = Int32.Parse(datos["numero_lectura"].ToString());
			if(datos["fecha_lectura"].ToString().Length>0)
				A_Fecha = (DateTime)datos["fecha_lectura"];
			if(datos["id_contador_toma"].ToString().Length>0)
				A_IdContador = Int32.Parse(datos["id_contador_toma"].ToString());
			return true;
		}

		private bool ExisteLecturaTomaByWhere(string where)
		{
			database.SetSelect("id");
			database.SetFrom("lectura_toma","","");
			database.SetWhere(where);
			bool r = Utilidades.TieneElementos(database.EjecutaSelect());
			err.AddListaErrores(database.GetError().GetLista());
			return r;
		}
		
		private bool ExisteLecturaToma(System.Nullable<int> id)
		{
			if(id != null)
				return ExisteLecturaTomaByWhere("id = '"+id+"'");
			return false;
		}

		/// <summary>
		/// A save needs a positive reading, a counter id and a date. The counter must be active,
		/// and the reading must not be below the highest one stored for that counter. For example,
		/// with 500 stored, 480 fails with code -2, while 500 or more passes.
		/// </summary>
		public bool SaveLecturaToma()
		{
			
			// A null A_LecturaContador makes the lifted comparison false, so it fails here too.
			if(A_LecturaContador > 0 && A_IdContador != null && A_Fecha != null)
			{
				database.SetSelect("activo");
				database.SetFrom("contador_toma","","");
				database.SetWhere("id = "+A_IdContador);
				Hashtable h_activo = Utilidades.LeerArray(database.EjecutaSelect());
				err.AddListaErrores(database.GetError().GetLista());
				bool activo = (bool)h_activo["activo"];
				// Starts at 0, so with no earlier readings any positive reading passes the check
				// below.
				int? max_lectura_contador = 0;

				database.SetSelect("max(lectura_contador)");
				database.SetFrom("lectura_toma","","");
				database.SetWhere("id_contador_toma = "+A_IdContador);
				Hashtable h_max_contador = Utilidades.LeerArray(database.EjecutaSelect());
				err.AddListaErrores(database.GetError().GetLista());
				if(h_max_contador["max_lectura_contador"].ToString().Length>0)
					max_lectura_contador = int.Parse(h_max_contador["max_lectura_contador"].ToString());
				
				if(activo && max_lectura_contador <= A_LecturaContador)
				{
					if(A_Id == null)
					{

						database.SetSelect("max(numero_lectura)");
						database.SetFrom("lectura_toma","","");
						database.SetWhere("id_contador_toma = "+A_IdContador);
						Hashtable h_max = Utilidades.LeerArray(database.EjecutaSelect());
						err.AddListaErrores(database.GetError().GetLista());
						// The next number is the highest stored plus one, or 1 when none exist: a
						// maximum of 3 gives 4.
						A_NumeroLectura = 0;
						if(h_max["max_numero_lectura"].ToString().Length>0)
							A_NumeroLectura = int.Parse(h_max["max_numero_lectura"].ToString());

						A_NumeroLectura =A_NumeroLectura+1;
						
						database.SetInsert("lectura_toma");
						database.SetInsertCampos("fecha_lectura, id_contador_toma, lectura_contador, numero_lectura");
						database.SetInsertValores(
							Utilidades.DateTimeToDB(A_Fecha)
							+","+Utilidades.ComprobarClaveAjena(A_IdContador)
							+","+Utilidades.ComprobarNulo(A_LecturaContador)
							+","+Utilidades.ComprobarNulo(A_NumeroLectura));

						// A result of -1 sets A_Id back to null, so a later save tries an insert
						// again.
						A_Id = database.EjecutaInsert();
						if(A_Id==-1)
						{
							err.AddListaErrores(database.GetError().GetLista());
							A_Id=null;
							return false;
						}
					}
					else
					{
						database.SetUpdate("lectura_toma");
						// Updates keep A_NumeroLectura as loaded rather than renumbering.
						database.SetModificaciones(" fecha_lectura = "+Utilidades.DateTimeToDB(A_Fecha)
						+", id_contador_toma = "+Utilidades.ComprobarClaveAjena(A_IdContador)
						+", lectura_contador = "+Utilidades.ComprobarNulo(A_LecturaContador)
						+", numero_lectura = "+Utilidades.ComprobarNulo(A_NumeroLectura));
						database.SetWhere("id = "+A_Id);
						if(database.EjecutaUpdate()==-1)
						{
							err.AddListaErrores(database.GetError().GetLista());
							return false;
						}
					}
				}
				else
				{
					err.SetCodigo("LecturaToma-SaveLecturaToma-2");
					return false;
				}
				return true;

			}
			else
			{
				err.SetCodigo("LecturaToma-SaveLecturaToma-1");
				return false;
			}
			
		}

		/// <summary>
		/// err is left untouched.
		/// </summary>
		public void CleanLecturaToma()
		{
			A_Id = null;
			A_LecturaContador = null;
			A_NumeroLectura = null;
			A_Fecha = null;
			A_IdContador = null;
		}
		
		public bool DeleteLecturaToma()
		{
			if (A_Id != null && ExisteLecturaToma(A_Id)) 
			{
				database.SetDelete("lectura_toma");
				database.SetWhere("id = "+A_Id);
				if (database.EjecutaDelete()==-1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					return false;
				}
				// After deletion the fields are cleared, so a later save would insert a new
				// record.
				CleanLecturaToma();
				return true;
			}
			else
			{
				err.SetCodigo("LecturaToma-DeleteLecturaToma-1");
				return false;
			}
		}
	}
}
