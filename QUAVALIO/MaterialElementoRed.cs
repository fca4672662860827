/*
 * Represents one row of the material_elemento_red table, with an id, a name and a description, and
 * reads and writes it through the inherited database helper while collecting problems in the
 * inherited err object. The first instance built reads the length limits and a denomination text
 * from MaterialElementoRed_conf.xml into static fields, and every later instance reuses them. The
 * setters check lengths against those limits, SaveMaterialElementoRed inserts or updates depending
 * on whether an id is set, and each Load overload ends by filling the fields through the Hashtable
 * overload.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	[Serializable]
	public class MaterialElementoRed : CapaNegocioBase ,ISerializable
	{
		/// <summary>
		/// Static, so all instances share these values, and they stay null until InitParameters has
		/// run once.
		/// </summary>
		private static int? A_Descripcion_Tamanyo;
		private static int? A_Nombre_Tamanyo;
		private static String A_MaterialElementoRed_Denominacion;
		private static bool check_init = false;

		// Atributos
		private int? A_Id = null;
		private String A_Descripcion = "";
		private String A_Nombre = "";


		/// <summary>
		/// Reads the configuration only while check_init is false and then sets it, so the XML file
		/// is read once per process, not on every construction.
		/// </summary>
		private void InitParameters ()
		{
			if (!check_init)
			{
				String nombre = "MaterialElementoRed_conf.xml";
				A_Descripcion_Tamanyo = Utilidades.GetVariableXml(nombre, "Descripcion", "tamanyo");
				A_Nombre_Tamanyo = Utilidades.GetVariableXml(nombre, "Nombre", "tamanyo");
				A_MaterialElementoRed_Denominacion = Utilidades.GetCadenaXml(nombre, "MaterialElementoRed", "denominacion");
				check_init = true;
			}
		}


  		public MaterialElementoRed()
		{
			InitParameters();
		}

		public bool SetId(int? id)
		{
			A_Id = id;
			return true;
		}

		public int? GetId()
		{
			return A_Id;
		}

		public bool SetDescripcion(String p_Descripcion)
		{
			// The limit is an int?, so if the configuration gave no value the comparison is false
			// and every description is rejected. With a limit of 50, a 60-character text returns
			// false and sets the error code. A null argument throws when its Length is read.
			if (p_Descripcion.Length <= A_Descripcion_Tamanyo)
			{
				A_Descripcion = p_Descripcion;
				return true;
			}
			else
			{
				err.SetCodigo("MaterialElementoRed-SetDescripcion-1");
				return false;
			}
		}

		public String GetDescripcion()
		{
			return A_Descripcion;
		}

		public bool SetNombre(String p_Nombre)
		{
			if (p_Nombre.Length <= A_Nombre_Tamanyo)
			{
				A_Nombre = p_Nombre;
				return true;
			}
			else
			{
				err.SetCodigo("MaterialElementoRed-SetNombre-1");
				return false;
			}
		}

		public String GetNombre()
		{
			return A_Nombre;
		}

		protected MaterialElementoRed (SerializationInfo info, StreamingContext context)
		{
		}

		/// <summary>
		/// Writes the three fields and the error object under fixed keys.
		/// </summary>
		public virtual void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Id", A_Id);
			info.AddValue("Descripcion", A_Descripcion);
			info.AddValue("Nombre", A_Nombre);
			info.AddValue("Error", err);
		}



		/// <summary>
		/// Runs a select on the shared database object and reports only whether any row came back.
		/// Database errors are appended to err, not returned.
		/// </summary>
		private bool ExisteMaterialElementoRedByWhere(String where)
		{

			database.SetSelect("id, descripcion, nombre");
			database.SetFrom("material_elemento_red", "", "");
			database.SetWhere(where);
			bool existe = Utilidades.TieneElementos(database.EjecutaSelect());
			err.AddListaErrores(database.GetError().GetLista());
			return existe;

		}

		private bool ExisteMaterialElementoRed(int? id)
		{
			if (id != null)
			{
				return ExisteMaterialElementoRedByWhere("id = '" + id + "'");
			}
			else return false;
		}

		private bool ExisteMaterialElementoRed(String nombre)
		{
			return ExisteMaterialElementoRedByWhere(Utilidades.GenerarWhereMayMin(nombre, "nombre"));
		}



		/// <summary>
		/// A name is required. A null id means a new row: the key returned by the insert becomes
		/// A_Id, and a result of -1 puts A_Id back to null so a later call inserts again. A set id
		/// updates only a row that still exists.
		/// </summary>
		public bool SaveMaterialElementoRed()
		{
			if (A_Nombre.Length > 0)
			{
				if (A_Id == null)
				{
					database.SetInsert("material_elemento_red");
					database.SetInsertCampos("nombre, descripcion");
					database.SetInsertValores(Utilidades.ComprobarNulo(A_Nombre) + "," + Utilidades.ComprobarNulo(A_Descripcion));
					A_Id = database.EjecutaInsert();
					if (A_Id == -1)
					{
						err.AddListaErrores(database.GetError().GetLista());
						A_Id = null;
						return false;
					}
				}
				else
				{
					if (ExisteMaterialElementoRed(A_Id))
					{
						database.SetUpdate("material_elemento_red");
						database.SetModificaciones("nombre = " + Utilidades.ComprobarNulo(A_Nombre) + ", descripcion = " + Utilidades.ComprobarNulo(A_Descripcion));
						database.SetWhere("id = " + A_Id);
						if (database.EjecutaUpdate() == -1)
						{
							err.AddListaErrores(database.GetError().GetLista());
							return false;
						}
					}
					else
					{
						err.SetCodigo("MaterialElementoRed-SaveMaterialElementoRed-2");
						return false;
					}
				}
				return true;
			}
			else
			{
				err.SetCodigo("MaterialElementoRed-SaveMaterialElementoRed-1");
				return false;
			}
		}




		/// <summary>
		/// Loads the row through the Hashtable overload and returns true even when the select
		/// reported errors, which are only appended to err.
		/// </summary>
		private bool LoadMaterialElementoRedByWhere(String where)
		{
			database.SetSelect("id, nombre, descripcion");
			database.SetFrom("material_elemento_red", "", "");
			database.SetWhere(where);
			LoadMaterialElementoRed(Utilidades.LeerArray(database.EjecutaSelect()));
			err.AddListaErrores(database.GetError().GetLista());
			return true;
		}

		public bool LoadMaterialElementoRed(int? id)
		{
			if (id != null)
			{
				if (ExisteMaterialElementoRed(id))
				{
					return LoadMaterialElementoRedByWhere("id = " + id.ToString());
				}
				else
				{
					// When no row has the id, looks for rows whose nombre is the configured
					// denomination wrapped in angle brackets. A_Id is set only when exactly one
					// such row exists, and the other fields are left unloaded.
					database.SetSelect("id");
					database.SetFrom("material_elemento_red", "", "");
					database.SetWhere("nombre like'<" + A_MaterialElementoRed_Denominacion + ">'");
					Hashtable datos;
					ArrayList count = database.EjecutaSelect();
					err.AddListaErrores(database.GetError().GetLista());
					datos = Utilidades.LeerArray(count);
					if (count.Count == 1)
					{
						A_Id = int.Parse(datos["id"].ToString());
						return true;
					}
					else
					{
						err.SetCodigo("MaterialElementoRed-LoadMaterialElementoRed-1");
						return false;
					}
				}
			}
			else
			{
				err.SetCodigo("MaterialElementoRed-LoadMaterialElementoRed-int?-2");
				return false;
			}
		}

		public bool LoadMaterialElementoRed(String nombre)
		{
			if (ExisteMaterialElementoRed(nombre))
			{
				return LoadMaterialElementoRedByWhere(Utilidades.GenerarWhereMayMin(nombre, "nombre"));
			}
			else
			{
				err.SetCodigo("MaterialElementoRed-LoadMaterialElementoRed-string-1");
				return false;
			}
		}

		/// <summary>
		/// Clears all fields and errors first, then expects the keys id, descripcion and nombre,
		/// with id castable to int?.
		/// </summary>
		public bool LoadMaterialElementoRed(Hashtable datos)
		{
			CleanMaterialElementoRed();
			A_Id = (int?)datos["id"];
			A_Descripcion = datos["descripcion"].ToString();
			A_Nombre = datos["nombre"].ToString();
			return true;
		}


		public bool DeleteMaterialElementoRed()
		{
			// A null A_Id fails the existence check, so nothing is deleted and an error code is
			// set. A successful delete clears the object, including its errors.
			if (ExisteMaterialElementoRed(A_Id))
			{
				database.SetDelete("material_elemento_red");
				database.SetWhere("id = " + A_Id);
				if (database.EjecutaDelete() == -1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					return false;
				}
				else
				{
					CleanMaterialElementoRed();
					return true;
				}
			}
			else
			{
				err.SetCodigo("MaterialElementoRed-DeleteMaterialElementoRed-1");
				return false;
			}
		}

		/// <summary>
		/// Restores the values the fields have after construction and empties the error list.
		/// </summary>
		public void CleanMaterialElementoRed()
		{
			A_Id = null;
			A_Descripcion = "";
			A_Nombre = "";
			err.Clean();
		}
	}
}
