using System;
using System.Collections;

namespace QUAVALIO {
	[Serializable()]
	public class Finca: CapaNegocioBase, System.Runtime.Serialization.ISerializable {
		//variables globales para asegurar un solo acceso al XML
		private static int? A_nombre_tamanyo = null;
		private static bool check_init = false;

		/**
		 * Filas que son seleccionadas con Select
		 */
		private const int filas_seleccionadas = 1;
		
		//atributo de la clase
		private int? A_id = null;
		private string A_nombre = "";

		//Constructor de la clase
		public Finca() {
			InitParameters();
		}//constructor sin parametros

		private void InitParameters() {
			string archivo_configuracion = "Finca_conf.xml";
			if (!check_init) {
				A_nombre_tamanyo = Utilidades.GetVariableXml(archivo_configuracion, "nombre", "tamanyo");
				check_init = true;
			}			
		}//InitParameters

		/**
		 * LoadFinca trae al objeto una fila de la tabla especificada por la clave
		 * 
		 * @param id de la Finca a buscar
		 * @returns boolean Si la Finca con esa clave existe en la base de datos.
		 */
		public bool LoadFinca(int? id) {
			CleanFinca(); //Empezamos a cargar la tabla, limpiamos el referente

			//recibimos resultados en un arrayList sin crear objeto DataTable
			ArrayList lista_query;
				
			if (id != null) {
				if (Existe(id)) {
					lista_query = ConsultaBD(id);
					if (SeleccionarFila(lista_query)) { //si la seleccion es correcta devolvemos true
						return true;
					} else {
						err.SetCodigo("Finca-LoadFinca-int?-1");
						return false;
					}
				} else {
					err.SetCodigo("Finca-LoadFinca-int?-2");
					return false;
				}
			} else {
				err.SetCodigo("Finca-LoadFinca-int?-3");
				return false;
			}
		}//LoadFinca

		/**
		 * LoadFinca trae al objeto una fila de la tabla especificada
		 * compara en minusculas la descripcion del nodo con el parametro
		 * 
		 * @param nombre nombre de la Finca a buscar
		 * @returns boolean Si la Finca con esa descripcion existe en la base de datos.
		 */
		public bool LoadFinca(string nombre) {
			CleanFinca(); //Empezamos a cargar la tabla, limpiamos el referente

			//recibimos resultados en un arrayList sin crear objeto DataTable
			ArrayList lista_query;
			if (Existe(nombre)) {
				lista_query = ConsultaBD(nombre);
				if (SeleccionarFila(lista_query)) {//si la seleccion es correcta devolvemos true
					return true;
				} else {
					err.SetCodigo("Finca-LoadFinca-string-1");
					return false;
				}
			} else {
				err.SetCodigo("Finca-LoadFinca-string-2");
				return false;
			}
		}//LoadFinca(nombre)
		
		/**
		 * LoadFinca trae al objeto una fila de la tabla especificada
		 * 
		 * @param hash_valores Hashtable para cargar los datos
		 * Keys necesarias en el Hashtable:
		 *  -id	entero definido como object
		 *  -nombre	string
		 * @returns boolean Si la Finca con esa descripcion existe en la base de datos.
		 */
		public bool LoadFinca(Hashtable hash_valores) {
			CleanFinca(); //Empezamos a cargar la tabla, limpiamos el referente
			
			if(EscribirAtributos(hash_valores)) {//cargamos datos
				//true si NO ha habido problemas en la escritura
				return true;
			} else {
				err.SetCodigo("Finca-LoadFinca-Hashtable-1");
				return false;
			}
		}//LoadFinca(hashtable)

		private bool SeleccionarFila(ArrayList lista_query) {
			try {
				if (lista_query.Count == filas_seleccionadas) { //si nos traemos mas de 1 fila da error
					Hashtable tabla_hash;
					//cojemos la fila en un hash cuyas keys son nombres de columnas
					tabla_hash = Utilidades.LeerArray(lista_query);
					if (EscribirAtributos(tabla_hash)) {//cargamos datos
						//true si NO ha habido problemas en la escritura
						return true;
					} else {
						return false;//Error en cargar el objeto, no centraliza el error
					}
				} else {
					return false; //Error en consulta	
				}
			} catch {
				return(false);//No estamos centralizando los errores
			}
		}//SeleccionarFila

		private bool EscribirAtributos(Hashtable hash_valores) {
			A_id = int.Parse(hash_valores["id"].ToString());
			A_nombre = hash_valores["nombre"].ToString();
			return(true); //formato de conexion correcto
		}//EscribirAtributos

		/**
		 * Metodos GET devuelven atributos de la clase
		 *  
		 */

		public int? GetId() {
			return A_id;
		}//GetId
		public string GetNombre() {
			return A_nombre;
		}//GetNombre
		
		/**
		 * SaveFinca guarda en la instancia de Finca actual en la base de datos
		 * 
		 * @eturns boolean Que devuelve true si la instancia se ha guardado.
		 */
		public bool SaveFinca() {
			if (A_nombre.Length > 0) {//nombre obligatorio
				if (A_id != null) {//Ya existe un id
					if (Existe(A_id)) {//existe en la BD y lo guarda
						if (Actualizar()) {
							return true;
						} else {
							err.SetCodigo("Finca-SaveFinca-1");
							return false;
						}
					} else {
						err.SetCodigo("Finca-SaveFinca-2");
						return false;
					}
				} else { //Si no existe el id inserta
					if (Insertar()) {
						return true;
					} else {
						err.SetCodigo("Finca-SaveFinca-3");
						return false;
					}
				}
			} else {
				err.SetCodigo("Finca-SaveFinca-4");
				return false;
			}			
		}//SaveFinca

		/**
		 * Actualiza guarda la instancia Finca en una tabla existente en la BD
		 * 
		 * @returns boolean Las instancias de Finca se han guardado correctamente.
		 */
		private bool Actualizar() {
			//Construimos el query de actualizacion
			database.SetUpdate("finca");
			
			string modificaciones = "nombre = '" + A_nombre.Replace("'", "''") + "'";
			//campos a modificar
			database.SetModificaciones(modificaciones);

			//campos en la clausula WHERE
			database.SetWhere("id = " + A_id);
			
			if (database.EjecutaUpdate() == -1) {
				//acumulacion de errores de la actualizacion
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			} else {
				return true;
			}
		}//Actualizar

		/**
		 * Insertar guarda la instancia Finca en una tabla existente en la BD
		 * 
		 * @returns boolean Las instancias de Finca se han guardado correctamente.
		 */
		private bool Insertar() {
			//Construimos el query de insercion
			database.SetInsert("finca");
			
			string campos = "nombre";
			//campos a insertar
			database.SetInsertCampos(campos);

			string valores = "'" + A_nombre.Replace("'", "''") + "'";
			//valores a insertar
			database.SetInsertValores(valores);
			
			int id_insertado = database.EjecutaInsert();
			if (id_insertado == -1) {
				//acumulacion de errores de la insercion
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			} else {
				//recuperamos el id asignado en la insercion
				A_id = id_insertado;
				return true;
			}
		}//Insertar

		/**
		 * Elimina la fila con los datos de Finca
		 *
		 * @returns boolean Si la Finca se ha eliminado.
		 * de la BD
		 */
		public bool DeleteFinca() {
			ArrayList lista_query;
			if (Existe(A_id)) {
				lista_query = ConsultaBD(A_id);

				//	quitamos la referencia al uso a eliminar			
				database.SetUpdate("uso");

				//campos a modificar
				database.SetModificaciones("id_finca = null");

				//campos en la clausula WHERE
				database.SetWhere("id_finca = " + A_id);

				//operacion de actualizacion SENCILLA
				//No hacemos caso de errores ya que no nos importa
				database.EjecutaUpdate();

				err.AddListaErrores(database.GetError().GetLista());
				
				//Construimos el query de eliminacion
				database.SetDelete("finca");

				//campos en la clausula WHERE
				database.SetWhere("id = " + A_id);

				if (database.EjecutaDelete() == -1) {
					err.AddListaErrores(database.GetError().GetLista());
					err.SetCodigo("Finca-DeleteFinca-1");
					return false;
				} else {
					CleanFinca();//normalizamos todos los valores
					return true;
				}
			} else {
				err.SetCodigo("Finca-DeleteFinca-2");
				return false;
			}
		}//DeleteFinca

		/**
		 * SetId actualiza la variable id del objeto y no llama a la base de datos
		 * @returns boolean siempre true
		 */
		public bool SetId(int? id){
			A_id = id;
			return(true);
		}//setId
		/**
		 * SetNombre actualiza la nombre de la instancia
		 * @returns boolean true si la nombre es más corta que el parámetro de XML
		 */
		public bool SetNombre(string nombre){
			if (nombre.Length <= A_nombre_tamanyo) {
				A_nombre = nombre;
				return (true);
			} else {
				err.SetCodigo("Finca-SetNombre-1");
				return false;
			}
		}//SetNombre
		
		/**
		 * Existe verifica que exista en la base de datos la instancia cuya clave es el parámetro
		 * 
		 * @param id Clave del objeto
		 * @return boolean Si existe el elemento devuelve verdadero, falso si la base de datos
		 * devuelve nulo o la conexion es incorrecta
		 */
		private bool Existe (int? id) {
			ArrayList array_resultado = ConsultaBD(id);
			if (array_resultado.Count > 0) return true;
			return false;		
		}//Existe
		private bool Existe (string nombre) {
			ArrayList array_resultado = ConsultaBD(nombre);
			if (array_resultado.Count > 0) return true;
			return false;			
		}//Existe

		/**
		 * ConsultaBD accede a la base de datos y selecciona un elemento 
		 * de la misma clave que el pasado como parámetro
		 * Se Utiliza principalmente para reducir codigo
		 * 
		 * @param id Clave del objeto
		 * @returns ArrayList con el resultado de la consulta
		 */
		private ArrayList ConsultaBD(int? id) {
			Seleccionar(); //preparamos la consulta
			//Clausula WHERE clave es la que viene como parámetro
			database.SetWhere("id = " + id.ToString());
			ArrayList result = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			return(result);
		}//ConsultaBD
		
		private ArrayList ConsultaBD(string nombre) {

			//creamos una clausula where comparando solo con minusculas
			string clausula_where = Utilidades.GenerarWhereMayMin(nombre, "nombre");

			//Construimos la consulta
			Seleccionar(); //preparamos la consulta

			//Clausula WHERE clave es la que viene como parámetro
			database.SetWhere(clausula_where);
			
			ArrayList result = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());	
			return(result);
		}//ConsultaBD

		/**
		 * Seleccionar construye la estructura select en la base de datos sobre la tabla finca
		 */
		private void Seleccionar() {
			
			//creamos un select con todos los campos
			string campos = "id, nombre";

			//construimos el query
			database.SetSelect(campos);
			database.SetFrom("finca", "","");
		}//Seleccionar

		/**
	     * Pone todos los componentes del objeto a null
	     */
		public void CleanFinca() {
			A_id = null;
			A_nombre = "";
		}//CleanFinca

		//Constructor necesario para serializar
		protected Finca(System.Runtime.Serialization.SerializationInfo info, 
		                	System.Runtime.Serialization.StreamingContext context) {
		}//Constructor Serializable

		//Metodo necesario para serializar, base.GetObjectData(info, context) puede ser olvidado si no hereda de nadie
		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, 
		                                  System.Runtime.Serialization.StreamingContext context) {
			info.AddValue("Id", A_id);
			info.AddValue("Nombre", A_nombre);
			info.AddValue("Error", err);
		}//GetObjectData

	}//Finca
}
