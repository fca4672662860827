using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	[Serializable()]
	// Nombre de la clase: SecundarioSifon
	// Hereda de la clase: SecundarioGeneral
	// Interface: ISerializable
	public class SecundarioSifon : SecundarioGeneral, ISerializable
	{
		#region constructor
		private const int filas_seleccionadas = 1;

		public SecundarioSifon()
		{
			/** Inicializa las variables del entorno compartidas por las clases que heredan de esta
			 * 
			 * */
			InitParameters();
		}

		/* ( 2 ) Inicializacion del entorno :  elemento_secundario
		 Este metodo inicializa las variables de entorno para cada componente
		 @return         (no hay)
		* */
		private void InitParameters()
		{
			/** esta clase solo inicializa las variables compartidas por las componentes
			 * */
			string n = "SecundarioSifon_conf.xml";
			SetElementoSecundario(Utilidades.GetCadenaXml(n, "elemento_secundario", "denominacion"));
		}
		#endregion
		#region publicos
		/* ( 3 ) Carga los atributos de este componente
		Carga los atributos de la base de datos o de otro origen de datos
		Este metodo es de acceso publico
		Devuelve un valor booleano en funcion del exito en la operacion
		@param id:      (int?) identificador del registro de la base de datos
		@return         (boolean) true=OK, false= !OK
		* */

		public bool LoadSecundarioSifon(int? id)
		{/** Obtiene los atributos propios y genericos de este componente secundario,
			desde la base de datos.
			Devuelve false si no encontro o si encontro mas de un componente en la BD.
			*/
			// limpiar los atributos de remoción 
			CleanSecundarioSifon();

			// si la clave es nulo return false
			if (id == null) { err.SetCodigo("SecundarioSifon-LoadSecundarioSifon-int?-4"); return false; }

			//  Cargar los atributos del padre
			if (!base.LoadSecundarioLinea(id)) { err.SetCodigo("SecundarioSifon-LoadSecundarioSifon-int?-1"); return false; }

			// The row is looked up twice, once to test existence and once to read it. Either query
			// can add errors to err even when it succeeds.
			if (Existe(id))
			{
				ArrayList arr = ConsultaBD(id);
				// Only exactly one matching row is accepted; zero or several rows give error code
				// 2.
				if (SeleccionarFila(arr)) return true;
				err.SetCodigo("SecundarioSifon-LoadSecundarioSifon-int?-2");
				return false;
			}
			err.SetCodigo("SecundarioSifon-LoadSecundarioSifon-int?-3");
			return false;
		}

		public bool LoadSecundarioSifon(Hashtable hash_valores)
		{
			// limpiar los atributos de remoción 
			CleanSecundarioSifon();

			try { if (EscribirAtributos(hash_valores)) return true; }
			catch { }

			err.SetCodigo("SecundarioSifon-LoadSecundarioSifon-Hashtable-1");
			return false;
		}

		private bool SeleccionarFila(ArrayList lista_query)
		{
			try
			{
				// Any row count other than one returns false without reading attributes.
				if (lista_query.Count == filas_seleccionadas)
				{
					Hashtable h = Utilidades.LeerArray(lista_query);
					if (EscribirAtributos(h))
						return true;
					return false;
				}
				return false;
			}
			catch { return false; }
		}

		private bool EscribirAtributos(Hashtable hash_valores)
		{
			// Both keys must be present and the id must parse as an integer. Otherwise this
			// throws, and the calling load methods catch it.
			A_Id = Int32.Parse(hash_valores["id_secundario_linea"].ToString());
			A_descripcion = hash_valores["descripcion"].ToString();
			return true;
		}



		/* ( 4 ) Guarda los atributos de este componente
		Guarda los atributos en la base de datos o de otro origen de datos
		Este metodo es de acceso publico
		Devuelve un valor booleano en funcion del exito en la operacion
		@param :        (no hay)
		@return         (boolean) true=OK, false= !OK
		* */
		public bool SaveSecundarioSifon()
		{
			// A null A_Id means a new record and goes to the insert path. A non-null id must
			// already exist in secundario_sifon, or the save fails with code 3 and nothing is
			// written.
			if (A_Id != null)
			{
				if (Existe(A_Id))
				{
					// The parent line record is saved before the siphon row. If it fails, the
					// siphon table is not touched.
					if (this.SaveSecundarioLinea())
					{
						if (this.Actualizar()) return true;
						err.SetCodigo("SecundarioSifon-SaveSecundarioSifon-1");
						return false;
					}
					err.SetCodigo("SecundarioSifon-SaveSecundarioSifon-2");
					return false;
				}
				err.SetCodigo("SecundarioSifon-SaveSecundarioSifon-3");
				return false;
			}
			else
			{	// Insertar el componente
				// On insert the parent line is saved first, and Insertar then writes A_Id as the
				// key of the new siphon row.
				if (this.SaveSecundarioLinea())
				{
					if (this.Insertar()) return true;
					err.SetCodigo("SecundarioSifon-SaveSecundarioSifon-4");
					return false;
				}
				err.SetCodigo("SecundarioSifon-SaveSecundarioSifon-5");
				return false;
			}
		}

		private bool Actualizar()
		{
			database.SetUpdate("secundario_sifon");
			// Single quotes are doubled and null is written as an empty string, so a'b is stored
			// as 'a''b'.
			string campos_cambiados = "descripcion = '" + (A_descripcion ?? "").Replace("'", "''") + "'";
			database.SetModificaciones(campos_cambiados);
			database.SetWhere("id_secundario_linea = " + A_Id);
			// A return of -1 signals failure, and the database errors are copied into err.
			if (database.EjecutaUpdate() == -1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
			return true;
		}

		private bool Insertar()
		{
			database.SetInsert("secundario_sifon");
			string campos = "id_secundario_linea, descripcion";
			database.SetInsertCampos(campos);
			string valores_campos = A_Id + ",'" + (A_descripcion ?? "").Replace("'", "''") + "'";
			database.SetInsertValores(valores_campos);
			if (database.EjecutaInsert() == -1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
			return true;
		}

		
		/* ( 5 ) Elimina el registro de este componente
		Elimina el registro de este componente de la base de datos
		o de otro origen de datos.				
		Este metodo es de acceso publico
		Devuelve un valor booleano en funcion del exito en la operacion
		@param :        (no hay)
		@return         (boolean) true=OK, false= !OK
		* */
		public bool DeleteSecundarioSifon()
		{
			if (Existe(A_Id))
			{
				ArrayList arr = ConsultaBD(A_Id);
				// The siphon row is deleted before its parent line. If the parent delete then
				// fails, the siphon row is already gone and code 1 is returned.
				database.SetDelete("secundario_sifon");
				database.SetWhere("id_secundario_linea = " + A_Id);
				if (database.EjecutaDelete() == -1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					err.SetCodigo("SecundarioSifon-DeleteSecundarioSifon-2");
					return false;
				}
				if (!DeleteSecundarioLinea())
				{
					err.SetCodigo("SecundarioSifon-DeleteSecundarioSifon-1");
					return false;
				}
				// Attributes are reset only after both deletes succeed.
				CleanSecundarioSifon();
				return true;
			}
			err.SetCodigo("SecundarioSifon-DeleteSecundarioSifon-3");
			return false;
		}

		#endregion
		#region privados
		/* ( 6 ) Comprobacion de existencia
		Comprueba que exista el componente consultado
		Este metodo es de acceso privado
		Devuelve un valor booleano en funcion del exito en la operacion
		@param:        (int :id) identificador del registro de la base de datos
		@return        (boolean) true=OK, false= !OK
		* */
		private bool Existe(int? id)
		{
			ArrayList cd = ConsultaBD(id);
			// Any row count above zero counts as existing, so duplicates also pass here.
			if (cd.Count > 0) return true;
			return false;
		}

		/* ( 7 ) Obtiene los datos de la base de datos
		Obtiene los datos de la base de datos o de otro origen de datos
		Este metodo es de acceso privado
		Devuelve una lista de valores, la lista puede ser vacia si no hay nada
		@param:        (int :id) identificador del registro de la base de datos
		@return        (list) la lista con los valores obtenidos
		* */
		private ArrayList ConsultaBD(int? id)
		{
			Seleccionar();
			//  condiciones del Where
			database.SetWhere("id_secundario_linea = " + id);
			ArrayList res = database.EjecutaSelect();
			// Database errors are appended on every query, not only on failure.
			err.AddListaErrores(database.GetError().GetLista());
			return res;
		}

		private void Seleccionar()
		{
			// esta clase selecciona los campos que estan declarados localmente
			string campos = "id_secundario_linea, descripcion";
			database.SetSelect(campos);
			database.SetFrom("secundario_sifon", "", "");
		}

		#endregion
		#region remocion de atributos
		// atributos de vuelta a cero
		public void CleanSecundarioSifon()
		{
			// atributos genericos de clase
			CleanSecundarioGeneral();
			// atributos del padre
			CleanSecundarioLinea();	

			// err is cleared last, after both parent resets, so codes from earlier calls do not
			// carry into the next load.
			err.Clean();
		}
		#endregion
		#region serializacion
		// Funciones de soporte para la serializacion de clase
		// Serializar sirve para pasar toda la informacion de la clase a memoria o disco
		// necesario para crear copias de los objetos

		/* ( 1 ) Constructor propio para serializacion y deserializacion
		Constructor de la clase usado en la deserializacion
		El acceso para este metodo es protected		
		@param :        info = donde se guardan los datos a grabar,
		@param          context = donde fluyen los datos
		@return          (nada)
		*/
		// Constructor propio para serializacion y deserializacion
		protected SecundarioSifon(SerializationInfo info, StreamingContext context)
		{ }

		/* ( 2 ) Datos de la clase a serializar
		Metodo que completa la serializacion de la clase con datos de la clase actual
		@param :        info = donde se guardan los datos a grabar,
		@param          context = donde fluyen los datos
		@return          (nada)
		*/
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// The key "Descripcion" must match the name used when reading the value back during
			// deserialization.
			info.AddValue("Descripcion", A_descripcion);
		}
		#endregion
	}
}
