/*
 * Maps one row of the rel_cultivo_variedad table, which pairs a Cultivo with a Variedad and
 * carries a description and a bd_cultivos flag. Loading by id runs Existe, then ConsultaBD, then
 * SeleccionarFila, which fills the fields through EscribirAtributos; loading from a Hashtable
 * skips the query and calls EscribirAtributos directly. Saving turns the fields into SQL text
 * through the inherited database object and runs an update or an insert. Failures usually return
 * false and record a code or the database's error list on the inherited err object.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	[Serializable()]
	public class RelCultivoVariedad : CapaNegocioBase, ISerializable
	{
		/// <summary>
		/// SeleccionarFila accepts a query result only when it holds exactly this many rows, so
		/// both zero rows and two rows fail.
		/// </summary>
		private const int filas_seleccionadas = 1;

		/// <summary>
		/// Stays null until a load or SetId; SaveRelCultivoVariedad inserts when it is null and
		/// updates when it is not.
		/// </summary>
		private int? A_id = null;
		private bool A_bdCultivos = false;
		private string A_descripcion = "";

		/// <summary>
		/// The linked objects are never replaced, only loaded or cleared; an empty one reports a
		/// null GetId, which the getters and Save check.
		/// </summary>
		private Variedad A_obj_variedad = new Variedad();
		private Cultivo A_obj_cultivo = new Cultivo();

		// Constructor
		public RelCultivoVariedad()
		{
			
		}
		/// <summary>
		/// Clears first, so a failed load leaves an empty object. Error suffix -3 means null id, -2
		/// no matching row, -1 wrong row count or a value that failed to parse.
		/// </summary>
		public bool LoadRelCultivoVariedad(int? id)
		{
			CleanRelCultivoVariedad();

			if (id != null)
			{
				if (Existe(id))
				{
					ArrayList lista_query = ConsultaBD(id);

					if (SeleccionarFila(lista_query))
					{
						return true;
					}
					else
					{
						err.SetCodigo("RelCultivoVariedad-LoadRelCultivoVariedad-int?-1");
						return false;
					}
				}
				else
				{
					err.SetCodigo("RelCultivoVariedad-LoadRelCultivoVariedad-int?-2");
					return false;
				}
			}
			else
			{
				err.SetCodigo("RelCultivoVariedad-LoadRelCultivoVariedad-int?-3");
				return false;
			}
		}
		/// <summary>
		/// The table needs the keys id, descripcion, bd_cultivos, id_cultivo and id_variedad;
		/// nothing here catches parse errors, so they reach the caller.
		/// </summary>
		public bool LoadRelCultivoVariedad(Hashtable hash_valores)
		{
			CleanRelCultivoVariedad();

			if (EscribirAtributos(hash_valores))
			{
				return true;
			}
			else
			{
				err.SetCodigo("RelCultivoVariedad-LoadRelCultivoVariedad-Hashtable-1");
				return false;
			}
		}
		private bool SeleccionarFila(ArrayList lista_query)
		{
			// Any exception from LeerArray or EscribirAtributos, such as a missing key or an
			// unparsable value, becomes a plain false.
			try
			{
				if (lista_query.Count == filas_seleccionadas)
				{
					Hashtable hash_valores = Utilidades.LeerArray(lista_query);

					if (EscribirAtributos(hash_valores))
					{
						return true;
					}
					return false;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Returns true whenever it gets to the end; bad input shows up only as exceptions. For
		/// example, bd_cultivos "True" parses, but "1" throws a FormatException.
		/// </summary>
		private bool EscribirAtributos(Hashtable hash_valores)
		{
			int? id_cultivo = null;
			int? id_variedad = null;

			A_id       = Int32.Parse(hash_valores["id"].ToString());
            A_descripcion = hash_valores["descripcion"].ToString();
			A_bdCultivos  = bool.Parse(hash_valores["bd_cultivos"].ToString());

			// Cultivo
			if (hash_valores["id_cultivo"].ToString().Length > 0)
			{
				// An empty id_cultivo leaves the cleared Cultivo in place, so GetCultivo later
				// returns null; the result of LoadCultivo is not checked.
				id_cultivo   = Int32.Parse(hash_valores["id_cultivo"].ToString());
				A_obj_cultivo.LoadCultivo(id_cultivo);
			}

			// Variedad
			if (hash_valores["id_variedad"].ToString().Length > 0)
			{
				id_variedad   = Int32.Parse(hash_valores["id_variedad"].ToString());
				A_obj_variedad.LoadVariedad(id_variedad);
			}

			return true;
		}
		public int? GetId()
		{
			return A_id;
		}
		public string GetDescripcion()
		{
			return A_descripcion;
		}
		public bool GetBdCultivos()
		{
			return A_bdCultivos;
		}
		/// <summary>
		/// Returns null, not the empty object, when no cultivo is loaded.
		/// </summary>
		public Cultivo GetCultivo()
		{
			if (A_obj_cultivo.GetId() != null)
			{
				return A_obj_cultivo;
			}
			else
			{
				err.SetCodigo("RelCultivoVariedad-GetCultivo-1");
				return null;
			}
		}
		public Variedad GetVariedad()
		{
			if (A_obj_variedad.GetId() != null)
			{
				return A_obj_variedad;
			}
			else
			{
				err.SetCodigo("RelCultivoVariedad-GetVariedad-1");
				return null;
			}

		}
        /// <summary>
        /// An id that is set but has no row fails with -4's sibling -2 rather than falling back to
        /// an insert; both linked ids must be loaded first.
        /// </summary>
        public bool SaveRelCultivoVariedad()
		{
			int? id_cultivo  = A_obj_cultivo.GetId();
			int? id_variedad = A_obj_variedad.GetId();

			if (((A_bdCultivos.ToString().Length > 0) && (id_cultivo != null) && (id_variedad != null)))
			{
				if (A_id != null)
				{
					if (Existe(A_id))
					{
						if (Actualizar())
						{
							// Ejecutamos
							return true;
						}
						else
						{
							err.SetCodigo("RelCultivoVariedad-SaveRelCultivoVariedad-1");
							return false;
						}
					}
					else
					{
						err.SetCodigo("RelCultivoVariedad-SaveRelCultivoVariedad-2");
						return false;
					}
				}
				else
				{
					if (Insertar())
					{
						// Ejecutamos
						return true;
					}
					else
					{
						err.SetCodigo("RelCultivoVariedad-SaveRelCultivoVariedad-3");
						return false;
					}
				}
			}
			else
			{
				err.SetCodigo("RelCultivoVariedad-SaveRelCultivoVariedad-4");
				return false;
			}
		}
		private bool Actualizar()
		{
			int? id_cultivo  = A_obj_cultivo.GetId();
			int? id_variedad = A_obj_variedad.GetId();


			// Primer paso: Modificamos la tabla rel_cultivo_variedad
				
			database.SetUpdate("rel_cultivo_variedad");
			// Booleans are concatenated as True or False, and the description is quoted after its
			// quotes are doubled.
			string modificaciones = "descripcion = '" + EscaparTexto(A_descripcion) + "', bd_cultivos = " + A_bdCultivos;
			modificaciones = modificaciones + ", id_cultivo = " + id_cultivo + ", id_variedad = " + id_variedad;
			// Every update resets id_kc to null.
			modificaciones += ", id_kc = null";
			database.SetModificaciones (modificaciones);

			database.SetWhere("id = " + A_id);
			if (database.EjecutaUpdate() != -1)
			{
				return true;
			}
			else
			{
				err.AddListaErrores(database.GetError().GetLista());

				return false;
			}
		}
		/// <summary>
		/// The new row's id is not read back, so this method leaves A_id unchanged.
		/// </summary>
		private bool Insertar()
		{
			int? id_cultivo  = A_obj_cultivo.GetId();
			int? id_variedad = A_obj_variedad.GetId();

			// Primer paso: Insertamos en la BD
				
			database.SetInsert("rel_cultivo_variedad");
			string campos = "id_cultivo, id_variedad, descripcion, bd_cultivos, id_kc";
			database.SetInsertCampos(campos);
			// Column order here must match the campos list above.
			string valores = id_cultivo + "," + id_variedad + ",'" + EscaparTexto(A_descripcion) + "', " + A_bdCultivos + ", null";
			database.SetInsertValores(valores);

			if (database.EjecutaInsert() != -1)
			{
				err.AddListaErrores(database.GetError().GetLista());

				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Clears the object only after a successful delete; on failure the fields keep the deleted
		/// row's data.
		/// </summary>
		public bool DeleteRelCultivoVariedad()
		{
			if (Existe(A_id))
			{
				ArrayList lista_query = ConsultaBD(A_id);

				database.SetDelete("rel_cultivo_variedad");
				database.SetWhere("id = " + A_id);
				if (database.EjecutaDelete() != -1)
				{
					CleanRelCultivoVariedad();
					return true;
				}
				else
				{
					err.AddListaErrores(database.GetError().GetLista());
					err.SetCodigo("RelCultivoVariedad-DeleteRelCultivoVariedad-1");
					return false;
				}
			}
			else
			{
				err.SetCodigo("RelCultivoVariedad-DeleteRelCultivoVariedad-2");
				return false;
			}
		}
		/// <summary>
		/// Setters store values without checking them; SetId only changes which row Save targets.
		/// </summary>
		public bool SetId(int? id)
		{
			A_id   = id;
			return true;
		}
		public bool SetDescripcion(string descripcion)
		{
			A_descripcion = descripcion;
			return true;
		}
		public bool SetBdCultivos(bool bdCultivos)
		{
			A_bdCultivos = bdCultivos;
			return true;
		}
		/// <summary>
		/// Loads the Cultivo from the database by id, so an unknown id returns false.
		/// </summary>
		public bool SetCultivo(int? idCultivo)
		{
			if (A_obj_cultivo.LoadCultivo(idCultivo))
			{
				return true;
			}
			else
			{
				err.SetCodigo("RelCultivoVariedad-SetCultivo-1");
				return false;
			}
		}
		public bool SetVariedad(int? idVariedad)
		{
			if (A_obj_variedad.LoadVariedad(idVariedad))
			{
				return true;
			}
			else
			{
				err.SetCodigo("RelCultivoVariedad-SetVariedad-1");
				return false;
			}
		}

		/// <summary>
		/// Runs the full select and treats any returned row as existence.
		/// </summary>
		private bool Existe(int? id)
		{
			ArrayList lista_existe = ConsultaBD(id);
		
			if (lista_existe.Count > 0)		
				return true;		
			else		
				return false;	
		}

		/// <summary>
		/// Appends the database's error list after each select, even when rows were found.
		/// </summary>
		private ArrayList ConsultaBD(int? id)
		{
			Seleccionar();
			database.SetWhere("id = " + id);
			ArrayList lista_query = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());

			return lista_query;
		}
		private void Seleccionar()
		{
			// id_kc is selected but never read by EscribirAtributos.
			string campos_select = "id, id_cultivo, id_variedad, descripcion, id_kc, bd_cultivos";
			database.SetSelect(campos_select);
			database.SetFrom("rel_cultivo_variedad", "", "");
		}
        public void CleanRelCultivoVariedad()
		{
			A_id   = null;
			A_bdCultivos = false;
			A_descripcion = "";

			A_obj_cultivo.CleanCultivo();
			A_obj_variedad.CleanVariedad();
		}

		/// <summary>
		/// Doubles each single quote so the text can sit inside a quoted SQL literal: d'or becomes
		/// d''or. Null becomes an empty string.
		/// </summary>
		private static string EscaparTexto(string texto)
		{
			if (texto == null)
			{
				return "";
			}
			return texto.Replace("'", "''");
		}

        
		/// <summary>
		/// Serializacion de las propiedades del objeto en memoria, utilizando el mecanismo
		/// de serializacion de .Net
		/// </summary>
		/// <param name="info">Informacion a serializar por referencia</param>
		/// <param name="context">Propiedades adicionales por referencia</param>
		protected RelCultivoVariedad( SerializationInfo info,
			StreamingContext context )
		{			
		}

		/// <summary>
		/// Implementacion de lo que solo puede hacer el objeto en DotNet Framework.
		/// Propiedades por referencia como parametros
		/// </summary>
		/// <param name="info">Informacion a serializar por referencia</param>
		/// <param name="context">Propiedades adicionales por referencia</param>
		public virtual void GetObjectData( SerializationInfo info,
			StreamingContext context ) 
		{
			// id_kc is not part of the serialized state.
			info.AddValue( "Id", A_id );
			info.AddValue( "Descripcion", A_descripcion );
			info.AddValue( "BdCultivos", A_bdCultivos );
			
			info.AddValue( "Cultivo", A_obj_cultivo );
			info.AddValue( "Variedad", A_obj_variedad );
			info.AddValue( "Error", err );
		}
	}
}
