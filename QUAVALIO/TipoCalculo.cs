/*
 * Keeps one row of the tipo_calculo table (id, name, description) in memory and reads and writes
 * it through the inherited database object. Length limits for name and description are read once
 * from TipoCalculo_conf.xml into static fields, and the setters check values against them.
 * Failures are recorded as codes in the inherited err object and reported by a false return;
 * nothing is thrown on purpose. Saving either inserts or updates, depending on the id and on
 * existence queries. Loading runs a select and fills the fields through the Hashtable overload.
 */
using System;
using System.Collections;

namespace QUAVALIO
{
	[Serializable]
	public class TipoCalculo : CapaNegocioBase, System.Runtime.Serialization.ISerializable
	{
		// Parámetros
		private int? A_Id = null;
		private string A_Descripcion = "";
		private string A_Nombre = "";
		
		// Tamaños
		private static int? A_Descripcion_Tamanyo = null;
		private static int? A_Nombre_Tamanyo = null;
		
		// Inicializar parámetros
		static bool check_init = false;
		/// <summary>
		/// check_init is static, so the XML file is read only on the first construction in the
		/// process and later instances reuse the sizes.
		/// </summary>
		private void InitParameters(){
			if (TipoCalculo.check_init == false){
				string archivoXml = "TipoCalculo_conf.xml";
				
				TipoCalculo.A_Descripcion_Tamanyo = Utilidades.GetVariableXml(archivoXml,"Descripcion","tamanyo");
				TipoCalculo.A_Nombre_Tamanyo = Utilidades.GetVariableXml(archivoXml,"Nombre","tamanyo");
				
				// Declaramos que todas las variables estáticas ya están inicializadas.
				TipoCalculo.check_init = true;
			}
		}
		
		
		// Constructor
		public TipoCalculo(){
			// This must run before any setter, because the setters compare against the static
			// sizes it fills.
			InitParameters();
			Configuracion conf = Configuracion.Instance;
			database = conf.conexion();
		}

		#region "Funciones Públicas"

		// Funciones Set
		public bool SetId(int? id){
			A_Id = id;
			return true;
		}
		
		public bool SetDescripcion (string p_Descripcion){
			// This is a lifted comparison, so if the XML gave no size the result is false and
			// every value is rejected. With a size of 50, a 50-character string passes and a
			// 51-character string fails.
			if (p_Descripcion.Length <= A_Descripcion_Tamanyo){
				A_Descripcion = p_Descripcion;
				return true;
			} else {
				err.SetCodigo("TipoCalculo-SetDescripcion-1");
				return false;
			}
		}
		
		public bool SetNombre (string p_Nombre){
			// Each call queries the database. A name already present in the table is refused, even
			// when it belongs to this same row.
			if (!(this.ExisteTipoCalculo(p_Nombre)) && p_Nombre.Length <= A_Nombre_Tamanyo){
				A_Nombre = p_Nombre;
				return true;
			} else {
				err.SetCodigo("TipoCalculo-SetNombre-1");
				return false;
			}
		}
		
		// Funciones Get
		public int? GetId(){
			return A_Id;
		}
		
		public string GetDescripcion(){
			return A_Descripcion;
		}
		
		public string GetNombre(){
			return A_Nombre;
		}

		// Funciones Básicas

		
		
		public bool SaveTipoCalculo(){
			// Guardamos los datos en la base de datos
			
			if (A_Nombre.Length == 0) {
				err.SetCodigo("TipoCalculo-SaveTipoCalculo-1");
				return false;
			} else {

				// With no id and an unused name, a row is inserted. With an id, the row is updated
				// only if that id exists. With no id and a taken name, ExisteTipoCalculo(null)
				// returns false, so the code ends in error -2.
				if (!(A_Id!=null) && !(this.ExisteTipoCalculo(A_Nombre))) {
				// Si no tiene ID y no existe un nombre similar, hacemos insert
					database.SetInsert("tipo_calculo");
					database.SetInsertCampos(
					"nombre, descripcion"
					);
					database.SetInsertValores(
					Utilidades.ComprobarNulo(A_Nombre)
					+ "," +
					Utilidades.ComprobarNulo(A_Descripcion)
					);
					A_Id = database.EjecutaInsert();
					
					// -1 marks a failed insert. Resetting the id to null keeps the next save on
					// the insert path.
					if (A_Id == -1) {
						err.AddListaErrores(database.GetError().GetLista());
						A_Id = null;
						return false;
					}
					
				} else if (this.ExisteTipoCalculo(A_Id)) {

					database.SetUpdate("tipo_calculo");
					
					database.SetModificaciones(
							"nombre = " + Utilidades.ComprobarNulo(A_Nombre)
						+ ", descripcion = " + Utilidades.ComprobarNulo(A_Descripcion)
										);
					database.SetWhere("id = " + A_Id );
					
					if (database.EjecutaUpdate() == -1) {
						err.AddListaErrores(database.GetError().GetLista());
						return false;
					}
					
				} else {
					// Si tiene Id y no existe ninguno con ese Id, lanza un error.
					err.SetCodigo("TipoCalculo-SaveTipoCalculo-2");
					return false;
				}
				return true;
			}
		}
		
		// Funciones Load
		
		// LoadTipoCalculoByWhere es una función auxiliar para cargar los elementos de la base de datos
		private bool LoadTipoCalculoByWhere(string where){
			database.SetSelect("id, nombre, descripcion");
			database.SetFrom("tipo_calculo", "", "");
			database.SetWhere(where);			
			// The Hashtable overload clears the object first, then the select errors are appended.
			// The method returns true even if the select failed.
			LoadTipoCalculo(Utilidades.LeerArray(database.EjecutaSelect()));
			err.AddListaErrores(database.GetError().GetLista());
			return true;
		}

		public bool LoadTipoCalculo(string nombre){
			if (ExisteTipoCalculo(nombre)){
				return LoadTipoCalculoByWhere(Utilidades.GenerarWhereMayMin(nombre,"nombre"));
			} else {
				err.SetCodigo("TipoCalculo-LoadTipoCalculo-string-1");
				return false;
			}
		}
			
		public bool LoadTipoCalculo(int? id){
			if (id != null){
				if (ExisteTipoCalculo(id)){
					return LoadTipoCalculoByWhere("id = " + id );
				} else {
					err.SetCodigo("TipoCalculo-LoadTipoCalculo-int?-1");
					return false;
				}
			} else {
				err.SetCodigo("TipoCalculo-LoadTipoCalculo-int?-2");
				return false;
			}
		}
		
		public bool LoadTipoCalculo(Hashtable datos){
			CleanTipoCalculo();
			// This expects "id" to hold an int or null and both text keys to be non-null;
			// otherwise the cast or ToString throws.
			A_Id = (int?) datos["id"];
			A_Descripcion = datos["descripcion"].ToString();
			A_Nombre = datos["nombre"].ToString();
			return true;
		}

		// Clean
		public void CleanTipoCalculo(){
			A_Id = null;
			A_Descripcion = "";
			A_Nombre = "";
			// Clearing err here also discards codes gathered just before a load, such as those
			// from its existence check.
			err.Clean();
		}
		#endregion
		
		#region "Funciones Privadas"
		
		private bool ExisteTipoCalculoByWhere(string where){
			database.SetSelect("id, descripcion, nombre");
			database.SetFrom("tipo_calculo", "", "");
			database.SetWhere(where);
			
			// Only whether the select returned any row matters; the selected columns are not read.
			bool existe = Utilidades.TieneElementos(database.EjecutaSelect());
			err.AddListaErrores( database.GetError().GetLista() );
			
			return existe;
		}
		
		private bool ExisteTipoCalculo(string nombre){
			return this.ExisteTipoCalculoByWhere(Utilidades.GenerarWhereMayMin(nombre,"nombre"));
		}
		
		private bool ExisteTipoCalculo(int? id){
			if ( id != null ){
				return this.ExisteTipoCalculoByWhere("id = '" + id + "'");
			} else {
				return false;
			}
		}
		#endregion
		
		// Constructores y Serializadores
		protected TipoCalculo(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context){
		}
		
		/// <summary>
		/// err is serialized alongside the three fields, under the key "Error".
		/// </summary>
		public virtual void GetObjectData (System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context){
			info.AddValue("Id",A_Id);
			info.AddValue("Descripcion",A_Descripcion);
			info.AddValue("Nombre",A_Nombre);
			info.AddValue("Error",err);
		}
		
		
	}
}
