using System.Collections;
using System;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	/// <summary>
	/// Clase que modela el elemento secundario de una Ventosa.
	/// </summary>
	[Serializable()]
	public class SecundarioVentosa:SecundarioGeneral, ISerializable
	{
		/// <summary>
		/// Number of rows a lookup by primary key must return to count as a valid load.
		/// </summary>
		private const int filas_seleccionadas=1;

		/// <summary>
		/// Constructor. Inicializa los atributos de la clase.
		/// </summary>
		public SecundarioVentosa()
		{
			InitParameters();
		}

		/// <summary>
		/// Inicializa los atributos de la clase.
		/// </summary>
		private void InitParameters()
		{
			string nombre="SecundarioVentosa_conf.xml";

			this.SetElementoSecundario(Utilidades.GetCadenaXml(nombre,
				"elemento_secundario","denominacion"));
		}

		/// <summary>
		/// Método que carga en memoria los datos de un SecundarioVentosa asociado 
		/// a un identificador determinado.
		/// </summary>
		/// <param name="id">identificador del SecundarioVentosa (clave primaria 
		/// incluso en la herencia no múltiple)</param>
		/// <returns>valor booleano indicando si la carga ha tenido éxito o no</returns>
		public bool LoadSecundarioVentosa(int? id)
		{
			// Previous values and errors are cleared first, so a failed load never leaves data
			// from an earlier record.
			CleanSecundarioVentosa();

			if (id == null)
			{
				err.SetCodigo("SecundarioVentosa-LoadSecundarioVentosa-int?-1");
				return false;
			}
			else
			{
				// The parent line record must load before this table is read; its failure is
				// reported as error 2 without querying secundario_ventosa.
				if (!this.LoadSecundarioLinea(id))
				{
					err.SetCodigo("SecundarioVentosa-LoadSecundarioVentosa-int?-2");
					return false;
				}
				if (!Existe(id))
				{
					err.SetCodigo("SecundarioVentosa-LoadSecundarioVentosa-int?-3");
					return false;
				}
				ArrayList query_ventosa = ConsultaBD(id);
				if (SeleccionarFila(query_ventosa)) return true;
				else
				{
					err.SetCodigo("SecundarioVentosa-LoadSecundarioVentosa-int?-4");
					return false;
				}
			}
		}

		/// <summary>
		/// Método que carga en memoria los datos procedentes de una hashtable.
		/// Sobrecarga el método definido en la clase abstracta.
		/// </summary>
		/// <param name="hash_valores">Hashtable con los pares (atributo -> valor a 
		/// cargar en memoria)</param>
		/// <returns>valor booleano indicando si la carga ha tenido éxito o no</returns>
		public bool LoadSecundarioVentosa(Hashtable hash_valores)
		{
			// Clearing also empties err, so only the errors from this load remain.
			CleanSecundarioVentosa();
			
			if (EscribirAtributos(hash_valores)) return true;
			else
			{
				err.SetCodigo("SecundarioVentosa-LoadSecundarioVentosa-Hashtable-1");
				return false;
			}
		}

		/// <summary>
		/// Método auxiliar que copia los datos de un ArrayList a una Hashtable.
		/// </summary>
		/// <param name="lista_query">ArrayList que almacena los datos consultados 
		/// de un registro</param>
		/// <returns>valor booleano indicando si el acceso a la BD tuvo éxito o no
		/// </returns>
		private bool SeleccionarFila(ArrayList lista_query)
		{
			try
			{
				// Exactly one row must come back; both an empty result and duplicate rows for the
				// same id count as a failed load.
				if (lista_query.Count != filas_seleccionadas) return false;
				Hashtable hash_aux = Utilidades.LeerArray(lista_query);
				if (EscribirAtributos(hash_aux))
				{
					return true;
				}
				else return false;
			}
			catch  
			{
				return false;
			}
		}

		/// <summary>
		/// Método auxiliar para actualizar todos los atributos de la clase en función
		/// de unos valores dados.
		/// </summary>
		/// <param name="hash_valores">Hashtable con los pares (atributo -> valor)</param>
		/// <returns>valor booleano indicando si la escritura ha tenido éxito o no</returns>
		private bool EscribirAtributos(Hashtable hash_valores)
		{
			// Any missing key, null value or non-numeric id throws here; the load paths rely on
			// SeleccionarFila's catch, while the Hashtable overload lets the exception reach the
			// caller.
			this.A_Id = int.Parse(hash_valores["id_secundario_linea"].ToString());
			this.A_descripcion = hash_valores["descripcion"].ToString();

			return true;
		}

		/// <summary>
		/// Método que almacena en la base de datos los datos del objeto SecundarioVentosa.
		/// </summary>
		/// <returns>valor booleano indicando si el almacenamiento ha tenido éxito
		/// o no</returns>
		public bool SaveSecundarioVentosa()
		{
			if (A_Id != null)
			{
				// An object with an id is only updated, never inserted; an id with no existing row
				// is reported as error 3 rather than created.
				if (Existe(A_Id))
				{
					// The parent line record is saved first so its state is current before this
					// table is touched; a failure here leaves secundario_ventosa unchanged.
					if (!this.SaveSecundarioLinea())
					{
						err.SetCodigo("SecundarioVentosa-SaveSecundarioVentosa-1");
						return false;
					}
					if (Actualizar()) return true;
					else
					{
						err.SetCodigo("SecundarioVentosa-SaveSecundarioVentosa-2");
						return false;
					}
				}
				else
				{
					err.SetCodigo("SecundarioVentosa-SaveSecundarioVentosa-3");
					return false;
				}
			}
			else
			{
				// With no id, the parent line is saved first; Insertar then uses A_Id, which is
				// expected to have been set by that save.
				if (this.SaveSecundarioLinea())
				{
					if (Insertar()) return true;
					else
					{
						err.SetCodigo("SecundarioVentosa-SaveSecundarioVentosa-4");
						return false;
					}
				}
				else
				{
					err.SetCodigo("SecundarioVentosa-SaveSecundarioVentosa-5");
					return false;
				}
			}
		}

		/// <summary>
		/// Método auxiliar que duplica las comillas simples de un texto para 
		/// incluirlo como literal en una sentencia SQL.
		/// </summary>
		/// <param name="texto">texto a escapar</param>
		/// <returns>texto escapado</returns>
		private static string EscaparCadena(string texto)
		{
			if (texto == null) return null;
			// Doubling single quotes keeps a text such as O'Brien from ending the SQL literal
			// early: it becomes 'O''Brien'. A null value stays null and is concatenated as an
			// empty text.
			return texto.Replace("'", "''");
		}

		/// <summary>
		/// Método auxiliar para actualizar los datos almacenados en la base de datos 
		/// en función de los datos contenidos en memoria.
		/// </summary>
		/// <returns>valor booleano indicando si se ha producido alguna modificación 
		/// en la base de datos</returns>
		private bool Actualizar()
		{
			database.SetUpdate("secundario_ventosa");
				
			string consulta;
			
			consulta = "descripcion = '" + EscaparCadena(A_descripcion) + "'";
				
			database.SetModificaciones(consulta);
			// The id goes into the filter unquoted because it is an integer.
			database.SetWhere("id_secundario_linea = " + A_Id);
				
			// Only -1 is treated as failure; a result of zero affected rows still returns true.
			if (database.EjecutaUpdate()==-1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
			else return true;
		}

		/// <summary>
		/// Método auxiliar para almacenar en la base de datos los datos contenidos en 
		/// memoria.
		/// </summary>
		/// <returns>valor booleano indicando si se ha producido alguna modificación en la 
		/// base de datos</returns>
		private bool Insertar()
		{
			database.SetInsert("secundario_ventosa");

			// Le paso los campos no automáticos

			string campos;
			
			campos = "id_secundario_linea, descripcion";
						
			database.SetInsertCampos(campos);
			
			// Le paso los valores correspondientes
			
			string valores;
			
			valores = this.A_Id + 
					  ",'" + EscaparCadena(this.A_descripcion) + "'";

			Console.WriteLine("valores: " + valores);
			
			database.SetInsertValores(valores);
				
			if (database.EjecutaInsert()==-1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
			else return true;
		}

		/// <summary>
		/// Método que borra la instancia actualmente cargada del gestor de la base
		/// de datos.
		/// </summary>
		/// <returns>valor booleano indicando si el borrado ha tenido éxito o no</returns>
		public bool DeleteSecundarioVentosa()
		{
			// The secundario_ventosa row is deleted before the parent line record, so the parent
			// is never removed while its child row still points at it.
			if (Existe(this.A_Id))
			{
				// Nos guardamos la secundario_ventosa a borrar.

				ArrayList query_secundario_ventosa=ConsultaBD(this.A_Id);

				// Borro en secundario_ventosa
  
				database.SetDelete("secundario_ventosa");
				database.SetWhere("id_secundario_linea = " + A_Id);

				if (database.EjecutaDelete()==-1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					err.SetCodigo("SecundarioVentosa-DeleteSecundarioVentosa-2");
					return false;
				}
				
				// If the parent delete fails, the child row has already been removed and the
				// object keeps its loaded values.
				if (!this.DeleteSecundarioLinea())
				{
					err.SetCodigo("SecundarioVentosa-DeleteSecundarioVentosa-1");
					return false;
				}

				CleanSecundarioVentosa();
				return true;
			}
			else
			{
				err.SetCodigo("SecundarioVentosa-DeleteSecundarioVentosa-3");
				return false;
			}
		}

		/// <summary>
		/// Método auxiliar que averigua si existe la fila correspondiente en la base de datos.
		/// </summary>
		/// <param name="id">Identificador del registro correspondiente</param>
		/// <returns>valor booleano indicando si el registro correspondiente existe o no 
		/// en la base de datos</returns>
		private bool Existe(int? id)
		{
			ArrayList v;
			
			v=this.ConsultaBD(id);
			// Any number of rows counts as existing, while loading requires exactly one.
			if (v.Count>0) return true;
			else return false;	
		}

		/// <summary>
		/// Método auxiliar que devuelve el conjunto de filas correspondientes a la 
		/// consulta en curso.
		/// </summary>
		/// <param name="id">identificador del registro a consultar</param>
		/// <returns>ArrayList cuyo elemento i-ésimo es la fila i-ésima de la consulta
		/// </returns>
		private ArrayList ConsultaBD(int? id)
		{
			this.Seleccionar();
			database.SetWhere("id_secundario_linea = " + id);
			ArrayList lista = database.EjecutaSelect();
			// Database errors are appended to err even when the select succeeds with no rows, so
			// callers check the row count rather than the error list.
			err.AddListaErrores(database.GetError().GetLista());
			return lista;
		}

		/// <summary>
		/// Método auxiliar que selecciona los campos concretos del SecundarioVentosa en la 
		/// base de datos.
		/// </summary>
		private void Seleccionar()
		{
			string campos;
			
			campos = "id_secundario_linea, descripcion";

			database.SetSelect(campos);
			
			database.SetFrom("secundario_ventosa", "", "");	
		}

		/// <summary>
		/// Método que elimina la instanciación en memoria de una clase SecundarioVentosa.
		/// </summary>
		public void CleanSecundarioVentosa()
		{
			// Both parent levels are cleared as well, because this object's id and data span the
			// general and line records.
			this.CleanSecundarioGeneral();
			this.CleanSecundarioLinea();
			err.Clean();
		}

		/// <summary>
		/// Constructor de serialización para respaldar las propiedades de la clase 
		/// Serialization.
		/// </summary>
		/// <param name="info">información de la serialización</param>
		/// <param name="context">contexto de la serialización</param>
		protected SecundarioVentosa(SerializationInfo info, StreamingContext context) 
		{
		}

		/// <summary>
		/// Método necesario para poder serializar la clase.
		/// </summary>
		/// <param name="info">información de la serialización</param>
		/// <param name="context">contexto de la serialización</param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The parent data is written first and the description is added under the name
			// Descripcion.
			base.GetObjectData(info, context);	

			info.AddValue("Descripcion", this.A_descripcion);
		}
	}
}
