/*
 * Gives ElementoSecundario its field access and its persistence in the elemento_secundario table,
 * through the inherited database and err objects. The description and type setters check length
 * against limits that are read once from a configuration file. Loading by id or by type first runs
 * a separate existence query, then fills the fields through the Hashtable overload. Saving inserts
 * when the id is null and updates otherwise, and deleting clears the instance on success. Failures
 * set an error code or append the database layer's errors to err, and return false.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	/// <summary>
	/// Implementación de ElementoSecundario
	/// Clase de acceso a las tablas del esquema elemento_secundario
	/// </summary>
	public partial class ElementoSecundario : CapaNegocioBase, ISerializable
	{
		#region Inicialización de parámetros

		/// <summary>
		/// Inicialización de los parámetros a partir de ficheros de conf.
		/// </summary>
		private void InitParameters()
		{
			//archivos
			string locfich = "ElementoSecundario_conf.xml";

			// check_init is static, so the limits are read once for all instances, and later edits
			// to the file are not picked up.
			if(!check_init){
				A_descripcion_tamanyo = Utilidades.GetVariableXml(locfich,"Descripcion","tamanyo");
				A_tipo_tamanyo = Utilidades.GetVariableXml(locfich,"Tipo","tamanyo");
				check_init=true;
			}
		}

		#endregion

		#region Setters y Getters

		public bool SetDescripcion(string p_Descripcion)
		{
			// If the limit is null, the comparison with the null int? is false, so every value is
			// rejected. For example, with a limit of 50 a 50-character string is accepted and a
			// 51-character one is not; a null argument throws on Length.
			if(p_Descripcion.Length <= A_descripcion_tamanyo && A_descripcion_tamanyo != null){
				A_descripcion = p_Descripcion;
				return true;
			}else{
				err.SetCodigo("ElementoSecundario-SetDescripcion-1");
				return false;
			}
		}

		public string GetDescripcion()
		{
			return A_descripcion;
		}
		
		public string GetTipo()
		{
			return A_tipo;
		}

		public bool SetTipo(string p_Tipo)
		{
			// Same length rule as SetDescripcion, using the type limit.
			if(p_Tipo.Length <= A_tipo_tamanyo && A_tipo_tamanyo != null){
				A_tipo = p_Tipo;
				return true;
			}else{
				err.SetCodigo("ElementoSecundario-SetTipo-1");
				return false;
			}
		}
		
		public int? GetId()
		{
			return A_id;
		}

		/// <summary>
		/// No check is made here; leaving the id null makes SaveElementoSecundario insert a new row
		/// instead of updating.
		/// </summary>
		public bool SetId(int? p_id)
		{
			A_id = p_id;
			return true;
		}

		#endregion

		#region Métodos privados

		/// <summary>
		/// Doubles single quotes so the value can sit inside a quoted SQL literal; null is returned
		/// unchanged.
		/// </summary>
		private static string Escapar(string valor){
			return valor == null ? valor : valor.Replace("'", "''");
		}

		private bool ExisteElementoSecundarioByWhere(string where){
			database.SetSelect("id");
			database.SetFrom("elemento_secundario","","");
			database.SetWhere(where);
			bool salida = Utilidades.TieneElementos(database.EjecutaSelect());
			err.AddListaErrores(database.GetError().GetLista());
			return salida;
		}
		private bool ExisteElementoSecundario(int? id){
			return ExisteElementoSecundarioByWhere("id = "+id);
		}
		private bool ExisteElementoSecundario(string tipo){
			return ExisteElementoSecundarioByWhere("tipo = '"+Escapar(tipo)+"'");
		}

		#endregion

		#region Métodos de acceso a la capa de datos

		public bool LoadElementoSecundario(int? id){

			if(this.ExisteElementoSecundario(id)){
				database.SetSelect("id, tipo, descripcion");
				database.SetFrom("elemento_secundario","","");
				database.SetWhere("id="+id);
				// Because the existence query ran first, a missing row gives the -1 error code
				// instead of an attempt to read an empty result.
				bool salida = this.LoadElementoSecundario(Utilidades.LeerArray(database.EjecutaSelect()));
				err.AddListaErrores(database.GetError().GetLista());
				return salida;
			}else{
				err.SetCodigo("ElementoSecundario-LoadElementoSecundario-int?-1");
				return false;
			}
		}
		
		public bool LoadElementoSecundario(string tipo){

			if(this.ExisteElementoSecundario(tipo)){
				database.SetSelect("id, tipo, descripcion");
				database.SetFrom("elemento_secundario","","");
				database.SetWhere("tipo='"+Escapar(tipo)+"'");
				bool salida = this.LoadElementoSecundario(Utilidades.LeerArray(database.EjecutaSelect()));
				err.AddListaErrores(database.GetError().GetLista());
				return salida;
			}else{
				err.SetCodigo("ElementoSecundario-LoadElementoSecundario-string-1");
				return false;
			}
		}

		public void CleanElementoSecundario()
		{
			A_id = null;
			A_descripcion="";
			A_tipo="";
			err.Clean();
		}

		/// <summary>
		/// Clears all fields and err first, so earlier errors are discarded; it throws if a key is
		/// missing or id is not an integer.
		/// </summary>
		public bool LoadElementoSecundario(Hashtable datos)
		{	
			this.CleanElementoSecundario();
			A_id = int.Parse(datos["id"].ToString());
			A_descripcion = datos["descripcion"].ToString();
			A_tipo = datos["tipo"].ToString();
			return true;
		}

		public bool SaveElementoSecundario(){
			// An empty tipo is rejected with code -2 before any database access.
			if(A_tipo.Length > 0){
				if(A_id == null){
					database.SetInsert("elemento_secundario");
					database.SetInsertCampos("tipo, descripcion");
					// tipo is passed through ComprobarNulo, while descripcion is wrapped in quotes
					// here directly.
					database.SetInsertValores(Utilidades.ComprobarNulo(Escapar(A_tipo))+",'"+Escapar(A_descripcion)+"'");
					A_id = database.EjecutaInsert();
					// On a failed insert the id goes back to null, so a later save inserts again
					// instead of trying an update.
					if(A_id == -1){
						A_id = null;
						err.AddListaErrores(database.GetError().GetLista());
						return false;
					}
				}else{
					// An update requires the row to still exist; otherwise code -1 is set and
					// nothing is written.
					if(ExisteElementoSecundario(A_id)){
						database.SetUpdate("elemento_secundario");
						database.SetModificaciones("descripcion = '"+Escapar(A_descripcion)+"', tipo = '"+Escapar(A_tipo)+"'");
						database.SetWhere("id = "+A_id);
						if(database.EjecutaUpdate() == -1){
							err.AddListaErrores(database.GetError().GetLista());
							return false;
						}					
					}else{
						err.SetCodigo("ElementoSecundario-SaveElementoSecundario-1");
						return false;
					}
				}
				return true;
			}else{
				err.SetCodigo("ElementoSecundario-SaveElementoSecundario-2");
				return false;
			}

		}

		/// <summary>
		/// Método que borra la Tupla del elemento secundario de la BD.
		/// 
		/// Precondición: el Id tiene que existir.
		/// Postcondición: se elimina la Tupla y se limpian los parámetros.
		/// </summary>
		/// <returns>true si se ha borrado correctamente y false en casos de error</returns>
		public bool DeleteElementoSecundario()
		{
			if(ExisteElementoSecundario(A_id)){
				database.SetDelete("elemento_secundario");
				database.SetWhere("id = "+A_id);
				if(database.EjecutaDelete() == -1){ 
					err.AddListaErrores(database.GetError().GetLista());
					return false;
				}else{
					// Clearing also empties err, leaving the instance ready for reuse as a new
					// element.
					this.CleanElementoSecundario();
					return true;
				}
			}else{
					err.SetCodigo("ElementoSecundario-DeleteElementoSecundario-1");
					return false;
			}
		}
		#endregion
	}
}
