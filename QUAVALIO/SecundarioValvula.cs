using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	[Serializable()]
	public class SecundarioValvula:SecundarioGeneral,ISerializable
	{
		//constante que indica el numero de filas seleccionadas en las consultas
		private const int filas_seleccionadas = 1;

		public SecundarioValvula()
		{
			InitParameters();
		}
		
		private void InitParameters()
		{
			string path_xml = "SecundarioValvula_conf.xml";
			SetElementoSecundario(Utilidades.GetCadenaXml(path_xml,
					"elemento_secundario","denominacion"));

		}

		//METODOS PUBLICOS

		/**
		 * Carga los valores de la columna con id id_secundario_linea=id en los atributos
		 * para este objeto secundariovalvula
		 */
		public bool LoadSecundarioValvula(Int32?id)
		{
			// Clearing first resets attributes and the error list, so a failed load never leaves
			// values from an earlier record.
			CleanSecundarioValvula();
			if(id!=null)
			{
				//carga la primera parte de secundarioValvula para obtener sus
				//atributos de elemento_secundario
				if(!LoadSecundarioLinea(id))
				{
					err.SetCodigo("SecundarioValvula-LoadSecundarioValvula-int?-1");
					return false;
				}

				// Existe runs its own SELECT, so a successful load queries the table twice.
				if(Existe(id))
				{
					//obtiene resultado de la query
					ArrayList lista_query=ConsultaBD(id);

					//escribe en los atributos un solo elemento_secundario_valvula (el seleccionado)
					if(SeleccionarFila(lista_query))
						return true;
					else

					{
						err.SetCodigo("SecundarioValvula-LoadSecundarioValvula-int?-2");
						return false;
					}
				}
				else
				{
					err.SetCodigo("SecundarioValvula-LoadSecundarioValvula-int?-3");
					return false;
				}
			}
			else
			{
				err.SetCodigo("SecundarioValvula-LoadSecundarioValvula-int?-4");
				return false;
			}
		}

		public bool LoadSecundarioValvula(Hashtable hash_valores)
		{
			CleanSecundarioValvula();
			if(EscribirAtributos(hash_valores))
				return true;
			else
			{
				err.SetCodigo("SecundarioValvula-LoadSecundarioValvula-Hashtable-1");
				return false;
			}
		}

		//escribe la tupla seleccionada en las variables de la clase secundario_valvula.
		//lista_query es un contenedor con todas las tuplas devueltas por la base de datos
		private bool SeleccionarFila(ArrayList lista_query)
		{
			try
			{
				//solo se acepta si la lista contiene exactamente una tupla
				if(lista_query.Count==filas_seleccionadas)
				{
					Hashtable hash_valores=Utilidades.LeerArray(lista_query);
					if(EscribirAtributos(hash_valores))
						return true;
					else
						return false;
				}
				else
					return false;
			}
			catch
			{
				return false;
			}
		}

		//Escribe en los atributos de esta clase los valores de
		//una hastable de SecundarioValvula
		private bool EscribirAtributos(Hashtable hash_valores)
		{
			// Int32.Parse throws if the key is missing or not numeric. Through SeleccionarFila the
			// exception is caught and becomes false; through the Hashtable overload it reaches the
			// caller.
			A_Id=Int32.Parse(hash_valores["id_secundario_linea"].ToString());
			A_descripcion=hash_valores["descripcion"].ToString();
			return true;
		}

		/**
		 * Guarda y hace un update de un SecundarioValvula que previamente se cargo 
		 * o que tiene su variable id=null por lo tanto hace un insert
		 * */
		public bool SaveSecundarioValvula()
		{
			// A null id means a new record and leads to an insert. A non-null id must already
			// exist in the table, otherwise error 3 is set.
			if(A_Id!=null)
			{
				if(Existe(A_Id))
				{
					//update de ElementoSecundarioLinea
					if(base.SaveSecundarioLinea())
					{
						if(Actualizar())
						{
							return true;
						}
						else
						{
							err.SetCodigo("SecundarioValvula-SaveSecundarioValvula-1");
							return false;
						}
					}
					else
					{
						err.SetCodigo("SecundarioValvula-SaveSecundarioValvula-2");
						return false;
					}
				}
				else
				{
					err.SetCodigo("SecundarioValvula-SaveSecundarioValvula-3");
					return false;
				}
			}
			else
			{
				//insert de ElementoSecundarioLinea
				if(base.SaveSecundarioLinea())
				{
					// Insertar writes A_Id as the key, so it runs only after the base save has
					// succeeded.
					if(Insertar())
					{
						return true;
					}
					else
					{
						err.SetCodigo("SecundarioValvula-SaveSecundarioValvula-4");
						return false;
					}
				}
				else
				{
					err.SetCodigo("SecundarioValvula-SaveSecundarioValvula-5");
					return false;
				}
			}
		}

		//escapa las comillas simples de un texto que se incluye en una sentencia SQL
		private static string Escapar(string texto)
		{
			// Doubles each single quote so the text stays inside its SQL literal, e.g. O'Brien
			// becomes O''Brien. Null is written as an empty string.
			return (texto ?? "").Replace("'", "''");
		}

		/**
		 * Actualiza la row con id = a la inicializada 
		 * al crear previamente el objeto SecundarioValvula
		 * */
		private bool Actualizar()
		{
			database.SetUpdate("secundario_valvula");
			string modificaciones=
				"descripcion = '" + Escapar(A_descripcion) +
				"'";  
			
			database.SetModificaciones(modificaciones);
			database.SetWhere("id_secundario_linea = " + A_Id);
			if(database.EjecutaUpdate()==-1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
			return true;
		}

		/**
		 * Hace un INSERT de este objeto SecundarioValvula usando los datos
		 * de sus atributos.
		 * */
		private bool Insertar()
		{
			database.SetInsert("secundario_valvula");
			string to_campos="id_secundario_linea, descripcion";
			database.SetInsertCampos(to_campos);
			string to_valores=A_Id+",'"+Escapar(A_descripcion)+"'" ;
			database.SetInsertValores(to_valores);
			if(database.EjecutaInsert()==-1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
			return true;
		}

		//borra la fila con id
		public bool DeleteSecundarioValvula()
		{
			if(Existe(A_Id))
			{
				ArrayList lista_query=ConsultaBD(A_Id);
				database.SetDelete("secundario_valvula");
				database.SetWhere("id_secundario_linea = " + A_Id);
				// The valve row is removed before the common line row. If DeleteSecundarioLinea
				// then fails, the valve row is already gone.
				if(database.EjecutaDelete()==-1)
				{
					err.AddListaErrores(database.GetError().GetLista());		
					err.SetCodigo("SecundarioValvula-DeleteSecundarioValvula-2");
					return false;
				}
				else
				{
					if(!DeleteSecundarioLinea())
					{
						err.SetCodigo("SecundarioValvula-DeleteSecundarioValvula-1");
						return false;
					}
					else
					{
						CleanSecundarioValvula();
						return true;
					}
				}
			}
			else
			{
				err.SetCodigo("SecundarioValvula-DeleteSecundarioValvula-3");
				return false;
			}
		}

		//COMPROBADORES

		//comprueba que exista la tupla id en la base de datos
		private bool Existe(Int32? id)
		{
			ArrayList lista_query=ConsultaBD(id);
			if(lista_query.Count >0) return true;
			else return false;
		}

		//hace una consulta en la base de datos y escribe en el array lista_query
		//las tuplas devueltas
		private ArrayList ConsultaBD(Int32? id)
		{
			Seleccionar();
			database.SetWhere("id_secundario_linea = "+ id);
			
			//obtiene resultado de la query
			ArrayList lista_query = database.EjecutaSelect();
			// Errors from the select are appended even when rows come back, so they build up
			// across calls until the next clean.
			err.AddListaErrores(database.GetError().GetLista());
			return lista_query;
		}

		//Cuerpo de la query select.
		private void Seleccionar()
		{
			string sql_coge
				="id_secundario_linea, descripcion";

			database.SetSelect(sql_coge);
			database.SetFrom("secundario_valvula","","");
		}

		//Limpia todos los atributos
		public void CleanSecundarioValvula()
		{
			CleanSecundarioGeneral();
			CleanSecundarioLinea();

			// Cleared here so codes from earlier operations do not carry over into the next one.
			err.Clean();
		}

		/////////////////////////////////////////////////
		/////NECESARIOS PARA LA SERIALIZACION
		/////////////////////////////////////////////////
		protected SecundarioValvula(SerializationInfo info, StreamingContext context)
		{
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Base fields are written first; the description is stored under the key
			// "Descripcion".
			base.GetObjectData(info,context);
            info.AddValue("Descripcion",A_descripcion);
		}
		/////////////////////////////////////////////////
	}

}
