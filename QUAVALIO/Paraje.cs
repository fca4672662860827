/*
 * Represents a named record in a "paraje" database table, using the inherited database and err
 * objects. It keeps an id and a name, checks rows for existence by id or name, and loads rows into
 * the object. SaveParaje inserts a row when there is no id and updates the row when there is one.
 * A name-length limit is read from Paraje_conf.xml on first construction and shared by all
 * instances. Failures record error codes or database errors in err rather than throwing.
 */
using System;
using System.Runtime.Serialization;
using System.Collections;

namespace QUAVALIO
{
	[Serializable()]
	public class Paraje: CapaNegocioBase, ISerializable
	{
		/// <summary>
		/// Maximum name length, read at most once per process because check_init guards the read.
		/// </summary>
		private static int? A_Nombre_tamanyo=null;
		private static bool check_init=false;
		private void InitParameters(){
			if(!check_init){
				A_Nombre_tamanyo=Utilidades.GetVariableXml("Paraje_conf.xml","Nombre","tamanyo");
				check_init=true;
			}
		}
	
		private int? A_Id=null;
		private string A_Nombre="";
		
		protected Paraje(SerializationInfo info, StreamingContext context){}
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context){
	    info.AddValue("Id",A_Id);
			info.AddValue("Nombre",A_Nombre);
			info.AddValue("Error",err);
		}
		public bool SetId(int? id){
			A_Id=id;
			return true;
		}
		public int? GetId(){
			return A_Id;
		}
		public bool SetNombre(string p_Nombre){
			// A lifted comparison with a null limit is false, so every name is rejected if no
			// limit was read; a name exactly as long as the limit is accepted.
			if(p_Nombre.Length<=A_Nombre_tamanyo){
				A_Nombre=p_Nombre;
				return true;
			}
			else{
				err.SetCodigo("Paraje-SetNombre-1");
				return false;
			}
		}
		public string GetNombre(){
			return A_Nombre;
		}
		public Paraje(){
		  InitParameters();
	  }

		/// <summary>
		/// Shared existence check: it selects from paraje with the given condition, copies database
		/// errors into err, and reports whether any row came back.
		/// </summary>
		private bool ExisteParajeByWhere(string where){
			database.SetSelect("id, nombre");
			database.SetFrom("paraje","","");
			database.SetWhere(where);
			ArrayList res=database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			return Utilidades.TieneElementos(res);
		}
		private bool ExisteParaje(string nombre){
			string where=Utilidades.GenerarWhereMayMin(nombre,"nombre");
			return ExisteParajeByWhere(where);
		}
		private bool ExisteParaje(int? id){
			if(id!=null){
				return ExisteParajeByWhere("id = '"+id+"'");
			}
			else{
				err.SetCodigo("Paraje-ExisteParaje-int?-1");
				return false;
			}
		}

		public bool SaveParaje(){
			// An existing name blocks both insert and update, so saving a loaded record with its
			// name unchanged sets Paraje-SaveParaje-1.
			if(A_Nombre.Length>0 && !ExisteParaje(A_Nombre)){
				if(A_Id==null){
					database.SetInsert("paraje");
					database.SetInsertCampos("nombre");
					database.SetInsertValores(Utilidades.ComprobarNulo(A_Nombre));
					// The value returned by the insert becomes the new id, and -1 marks a failed
					// insert.
					A_Id=database.EjecutaInsert();
					if(A_Id!=-1){
						return true;
					}
					else{
						err.AddListaErrores(database.GetError().GetLista());
						return false;
					}
				}
				else{
					// An update requires that a row with this id already exists.
					if(ExisteParaje(A_Id)){
						database.SetUpdate("paraje");
						database.SetModificaciones("nombre = "+Utilidades.ComprobarNulo(A_Nombre));
						database.SetWhere("id = "+A_Id);
						if(database.EjecutaUpdate()!=-1)
							return true;
						else{
							err.AddListaErrores(database.GetError().GetLista());
							return false;
						}
					}
					else{
						err.SetCodigo("Paraje-SaveParaje-2");
						return false;
					}
				}
			}
			else{
				err.SetCodigo("Paraje-SaveParaje-1");
				return false;
			}
		}
		private void LoadParajeByWhere(string where){
			database.SetSelect("id, nombre");
			database.SetFrom("paraje","","");
			database.SetWhere(where);
			ArrayList res=database.EjecutaSelect();
      // LeerArray's result goes to LoadParaje(Hashtable), which resets the object before copying
      // id and nombre.
      LoadParaje(Utilidades.LeerArray(res));
		}
		public bool LoadParaje(string nombre){
			// The existence check runs first, so a missing row sets an error code and the fields
			// are left unchanged.
			if(ExisteParaje(nombre)){
				LoadParajeByWhere(Utilidades.GenerarWhereMayMin(nombre,"nombre"));
        return true;
			}
			else{
				err.SetCodigo("Paraje-LoadParaje-string-1");
				return false;
			}
		}
		public bool LoadParaje(int? id){
			if(ExisteParaje(id)){
				LoadParajeByWhere("id = "+id);
				return true;
			}
			else{
				err.SetCodigo("Paraje-LoadParaje-int?-1");
				return false;
			}
		}
		/// <summary>
		/// Expects the keys "id" and "nombre"; CleanParaje also clears earlier errors.
		/// </summary>
		public bool LoadParaje(Hashtable datos){
			CleanParaje();
			A_Id=(int?)datos["id"];
			A_Nombre=datos["nombre"].ToString();
			return true;
		}
		public void CleanParaje(){
			err.Clean();
			A_Id=null;
			A_Nombre="";
		}
	}
}
