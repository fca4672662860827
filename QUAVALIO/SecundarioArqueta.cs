/*
 * Loads, saves and deletes one row of the secundario_arqueta table, keyed by id_secundario_linea
 * and holding a descripcion, and keeps it in step with the line record handled by
 * LoadSecundarioLinea, SaveSecundarioLinea and DeleteSecundarioLinea. Reads go through Existe and
 * ConsultaBD, and writes go through Insertar or Actualizar; each builds SQL text on the shared
 * database object. Every failure sets its own code on err and returns false. Saves write the line
 * record before this table's row, while deletes remove this table's row first.
 */
using System;
using System.Data.Common;
using System.Collections;

namespace QUAVALIO
{
	[Serializable]
	public class SecundarioArqueta:SecundarioGeneral, System.Runtime.Serialization.ISerializable
	{
		/// <summary>
		/// A lookup by id must return exactly this many rows, so zero rows or duplicate rows both
		/// make the load fail.
		/// </summary>
		private const int filas_seleccionadas=1;

		public SecundarioArqueta()
		{
			InitParameters();
		}
		private void InitParameters()
		{
			string fich_conf="SecundarioArqueta_conf.xml";
			SetElementoSecundario(Utilidades.GetCadenaXml(fich_conf,"elemento_secundario","denominacion"));
		}

		//Métodos de gestión de SecundarioArqueta
		public bool LoadSecundarioArqueta(int? id)
		{
			// Clearing first means a failed load leaves no values or error codes from an earlier
			// one.
			CleanSecundarioArqueta();
			if (id==null)
			{
				err.SetCodigo("SecundarioArqueta-LoadSecundarioArqueta-int?-4");
				return false;
			}
			else
			{
				// The line record must load before this table is checked, so a missing line fails
				// with code 1 before any secundario_arqueta query runs.
				if (!LoadSecundarioLinea(id))
				{
					err.SetCodigo("SecundarioArqueta-LoadSecundarioArqueta-int?-1");
					return false;
				}
				else
				{
					if (Existe(id))
					{
						ArrayList consulta=ConsultaBD(id);
						if (SeleccionarFila(consulta))
							return true;
						else
						{
							err.SetCodigo("SecundarioArqueta-LoadSecundarioArqueta-int?-2");
							return false;
						}
					}
					else
					{
						err.SetCodigo("SecundarioArqueta-LoadSecundarioArqueta-int?-3");
						return false;
					}
				}
			}
		}
		public bool LoadSecundarioArqueta(Hashtable hash_valores)
		{
			CleanSecundarioArqueta();
			// There is no try/catch here, so a missing key or a non-numeric id throws to the
			// caller instead of returning false.
			if (EscribirAtributos(hash_valores))
				return true;
			else
			{
				err.SetCodigo("SecundarioArqueta-LoadSecundarioArqueta-Hashtable-1");
				return false;
			}
		}
		private bool SeleccionarFila(ArrayList lista_query)
		{
			try
			{
				if (lista_query.Count==filas_seleccionadas)
				{
					Hashtable hash_valores=Utilidades.LeerArray(lista_query);
					if (EscribirAtributos(hash_valores))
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
		private bool EscribirAtributos(Hashtable hash_valores)
		{
			// A Hashtable returns null for a missing key, so ToString throws; int.Parse also
			// throws on non-numeric text.
			A_Id=int.Parse(hash_valores["id_secundario_linea"].ToString());
			A_descripcion=hash_valores["descripcion"].ToString();
			return true;
		}

		public bool SaveSecundarioArqueta()
		{
			// A null id means a new record, so the branch inserts it. A set id must already exist,
			// so the branch updates it.
			if (A_Id!=null)
			{
				if (Existe(A_Id))
				{
					// The line record is saved first. If this table's write then fails, the line
					// record stays saved.
					if (SaveSecundarioLinea())
					{
						if (Actualizar())
							return true;
						else
						{
							err.SetCodigo("SecundarioArqueta-SaveSecundarioArqueta-1");
							return false;
						}
					}
					else
					{
						err.SetCodigo("SecundarioArqueta-SaveSecundarioArqueta-2");
						return false;
					}
				}
				else
				{
					err.SetCodigo("SecundarioArqueta-SaveSecundarioArqueta-3");
					return false;
				}
			}
			else
			{
				if (SaveSecundarioLinea())
				{
					if (Insertar())
						return true;
					else
					{
						err.SetCodigo("SecundarioArqueta-SaveSecundarioArqueta-4");
						return false;
					}
				}
				else
				{
					err.SetCodigo("SecundarioArqueta-SaveSecundarioArqueta-5");
					return false;
				}
			}
		}
		/// <summary>
		/// Doubles single quotes so the text fits inside a quoted SQL literal. For example, it's
		/// becomes it''s. A null input gives null, which the string concatenation turns into ''.
		/// </summary>
		private static string EscaparTexto(string texto)
		{
			if (texto==null) return null;
			return texto.Replace("'","''");
		}
		private bool Actualizar()
		{
			database.SetUpdate("secundario_arqueta");
			string modificaciones="descripcion = '"+EscaparTexto(A_descripcion)+"'";
			database.SetModificaciones(modificaciones);
			database.SetWhere("id_secundario_linea = "+A_Id);
			// A return value of -1 signals failure, and the database's error list is then copied
			// into err.
			if (database.EjecutaUpdate()==-1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
			return true;
		}
		private bool Insertar()
		{
			database.SetInsert("secundario_arqueta");
			string campos="id_secundario_linea, descripcion";
			database.SetInsertCampos(campos);
			string valores=A_Id+",'"+EscaparTexto(A_descripcion)+"'";
			database.SetInsertValores(valores);
			if (database.EjecutaInsert()==-1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
			return true; 
		}
		public bool DeleteSecundarioArqueta()
		{
			if (Existe(A_Id))
			{
				ArrayList consulta=ConsultaBD(A_Id);
				// This table's row is deleted before the line record, and the fields are cleared
				// only after both deletes succeed.
				database.SetDelete("secundario_arqueta");
				database.SetWhere("id_secundario_linea = "+A_Id);
				if (database.EjecutaDelete()==-1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					err.SetCodigo("SecundarioArqueta-DeleteSecundarioArqueta-2");
					return false;
				}
				else
				{
					if (!DeleteSecundarioLinea())
					{
						err.SetCodigo("SecundarioArqueta-DeleteSecundarioArqueta-1");
						return false;
					}
					else
					{
						CleanSecundarioArqueta();
						return true;
					}
				}
			}
			err.SetCodigo("SecundarioArqueta-DeleteSecundarioArqueta-3");
			return false;
		}

		//Métodos de acceso a la BBDD
		private bool Existe(int? id)
		{
			// Any row counts as existing. Only SeleccionarFila requires exactly one.
			ArrayList lista=ConsultaBD(id);
			if (lista.Count>0) return true;
			return false;
		}
		private ArrayList ConsultaBD(int? id)
		{
			Seleccionar();
			database.SetWhere("id_secundario_linea = "+id);
			ArrayList lista=database.EjecutaSelect();
			// Database errors are appended on every query, including successful ones.
			err.AddListaErrores(database.GetError().GetLista());
			return lista;
		}
		private void Seleccionar()
		{
			string campos="id_secundario_linea, descripcion";
			database.SetSelect(campos);
			database.SetFrom("secundario_arqueta","","");
		}

		//Métodos de inicialización
		public void CleanSecundarioArqueta()
		{
			// Clearing err last discards error codes left by the base class's clean-up steps.
			CleanSecundarioGeneral();
			CleanSecundarioLinea();
			err.Clean();
		}

		#region Serialización
		protected SecundarioArqueta(System.Runtime.Serialization.SerializationInfo info,System.Runtime.Serialization.StreamingContext context)
		{
		}
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) 
		{
			base.GetObjectData(info,context);
			// Base data is written first, and then only the description is added under the name
			// "Descripcion".
			info.AddValue("Descripcion",A_descripcion);
		}
		#endregion
	}
}
