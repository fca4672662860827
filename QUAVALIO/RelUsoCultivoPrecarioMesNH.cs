using System;
using System.Collections;
using log4net;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	/// <summary>
	/// Clase para REL_USO_CULTIVO_PRECARIO_MES_NH (Relacion entre usos de cultivo Precario y estado de humedad )
	/// </summary>
	
	[Serializable]
	public class RelUsoCultivoPrecarioMesNH: RelUsoCultivoMesNH, ISerializable
	{
		private static readonly ILog _logger = LogManager.GetLogger("RelUsoCultivoPrecarioMesNH");

		private int? A_Id_UsoCultivoPrecario = null;

		/// <summary>
		/// Constructor por defecto
		/// </summary>
		public RelUsoCultivoPrecarioMesNH()
		{
		}

		/// <summary>
		/// Constructor de serializacion
		/// </summary>
		protected RelUsoCultivoPrecarioMesNH(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			err = (Error)info.GetValue("Error", typeof(Error));
			A_Id_UsoCultivoPrecario = (int?)info.GetValue("IdUsoCultivoPrecario", typeof(int?));
		}

		/// <summary>
		/// Funcion que serializa los datos del objeto
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The base class data is written first, then this class's error and rainfed crop use
			// id.
			base.GetObjectData(info, context);
			info.AddValue("Error", err);
			info.AddValue("IdUsoCultivoPrecario", A_Id_UsoCultivoPrecario);
		}

		///<summary>
		/// Funcion que inserta en A_Id_UsoCultivoPrecario , id_uso_cultivo_precario
		/// </summary>
		/// <param name="id"> id_uso_cultivo_precario </param>
		/// <returns> bool </returns>
			public bool SetUsoCultivoPrecario(int? id)
			{
				A_Id_UsoCultivoPrecario = id;	
				return true;
			}
			/// <summary>
			/// Funcion que devuelve id_uso_cultivo_precario
			/// </summary>
			/// <returns> int </returns>
			public int? GetUsoCultivoPrecario()
			{
				if (A_Id_UsoCultivoPrecario != null)
				{
					return ( A_Id_UsoCultivoPrecario);
				}
				else
				{
				// A missing id records an error code and returns null rather than throwing.
				err.SetCodigo("A_Id_UsoCultivoPrecario-GetUsoCultivoPrecario-1");
				return null;
				}
			}
			/// <summary>
			/// Funcion que guarda el RelUsoCultivo en base de datos 
			/// o Inserta o actualiza.
			/// </summary>
			/// <returns> bool </returns>	
			public bool SaveRelUsoCultivoPrecarioMesNH()
			{
				// The rainfed crop use id must be set before saving, or nothing is written and an
				// error code is recorded.
				if (A_Id_UsoCultivoPrecario != null)
				{
					// A null A_Id means the row was never stored, so it is inserted; otherwise the
					// existing row is updated.
					if (A_Id == null)
					{
						if (InsertRelUsoCultivoPrecarioMesNH() == true)
						{
							return true;
						}
						else
						{
							return false;
						}
					}
					else
					{
						return UpdateRelUsoCultivoPrecarioMesNH(); 
					}
				}
				else
				{
					err.SetCodigo("UsoCultivoPrecario-SaveUsoCultivoPrecario-1");
					return false;
				}
			}

			/// <summary>
			/// Funcion que actualiza en base de datos los datos del objeto
			/// </summary>
			/// <returns> bool </returns>	
			public bool UpdateRelUsoCultivoPrecarioMesNH()
			{
				if (A_Id != null)
				{				
	
					database.SetInsertCampos("id_uso_cultivo, id_mes_nh, precipitacion, etc, nhn, nhb, fecha_nh");
					database.SetUpdate("rel_uso_cultivo_precario_mes_nh");

					database.SetModificaciones("id_uso_cultivo_precario = " +(Utilidades.ComprobarNulo(A_Id_UsoCultivoPrecario)) + ",id_mes_nh = "+Utilidades.ComprobarNulo(A_Id_Mes_NH) + ",precipitacion = "+Utilidades.ConvertirFloatDB(A_precipitacion) + ", etc = "
												+ Utilidades.ConvertirFloatDB(A_etc) + ", nhn = "+ Utilidades.ConvertirFloatDB(A_nhn) + ", nhb = "+ Utilidades.ConvertirFloatDB(A_nhb));


					// Only the row with this object's own id is changed.
					database.SetWhere("id = " + A_Id);

					// EjecutaUpdate returns -1 on failure; the database error list is copied into
					// err before returning false.
					if (database.EjecutaUpdate() == -1)
					{
						err.AddListaErrores(this.database.GetError().GetLista());
						return false;
					}
					
					return true;

				}
				else
				{
					return false;
				}
				
			}

			/// <summary>
			/// Funcion que carga el objeto desde base de datos segun una condicion
			/// </summary>
			/// <param name="where"> condicion </param>
			/// <returns> bool </returns>
			public bool LoadRelUsoCultivoPrecarioMesNHByWhere(string where)
			{
				database.SetSelect("id, id_uso_cultivo_precario, id_mes_nh, precipitacion, etc, nhn, nhb");
				database.SetFrom("rel_uso_cultivo_precario_mes_nh", "", "");
				database.SetWhere(where);

				// The loaded row is handed to the Hashtable overload, which also fills the base
				// class fields; with no row (or a failed query) nothing is loaded and false is
				// returned, as in RelUsoCultivoAgricolaMesNH.
				ArrayList filas = database.EjecutaSelect();
				err.AddListaErrores(database.GetError().GetLista());
				if (filas.Count == 0) return false;
				LoadRelUsoCultivoPrecarioMesNH(Utilidades.LeerArray(filas));
				return true;
			}

			/// <summary>
			/// Funcion que carga el objeto desde base de datos segun su id
			/// </summary>
			/// <param name="id"> id </param>
			/// <returns> bool </returns>
			public bool LoadRelUsoCultivoPrecarioMesNH(int? id)
			{
				if (id != null)
				{
					// The id is placed directly into the condition, so ids 5 and null give "id =
					// 5" and the error branch.
					return LoadRelUsoCultivoPrecarioMesNHByWhere("id = " + id);
				}
				else
				{
					err.SetCodigo("RelUsoCultivoAgricolaMesNH-LoadRelUsoCultivoAgricolaMesNHByWhere-1");
					return false;
				}
			}

			/// <summary>
			/// Funcion que carga el objeto a partir de una tabla de datos
			/// </summary>
			/// <param name="datos"> datos </param>
			/// <returns> bool </returns>
			public bool LoadRelUsoCultivoPrecarioMesNH(Hashtable datos)
			{
				A_Id_UsoCultivoPrecario = null;
				// The cast takes the integer under "id_uso_cultivo_precario"; a missing key or null
				// value leaves the field null.
				A_Id_UsoCultivoPrecario = (int?)datos["id_uso_cultivo_precario"];
				base.LoadRelUsoCultivoMesNH(datos);
				return true;
			}

			/// <summary>
			/// Funcion que comprueba si existe en base de datos segun una condicion
			/// </summary>
			/// <param name="where"> condicion </param>
			/// <returns> bool </returns>
			private bool ExisteRelUsoCultivoPrecarioMesNHByWhere(string where)
			{
				database.SetSelect("id");
				database.SetFrom("rel_uso_cultivo_precario_mes_nh", "", "");
				database.SetWhere(where);

				// A failed query also gives false, so "not found" and "error" can only be told
				// apart through err.
				bool existe = Utilidades.TieneElementos(database.EjecutaSelect());
				err.AddListaErrores(database.GetError().GetLista());
				return existe;
			}

			/// <summary>
			/// Funcion que comprueba si existe en base de datos segun su id
			/// </summary>
			/// <param name="id"> id </param>
			/// <returns> bool </returns>
			private bool ExisteRelUsoCultivoPrecarioMesNH(int? id)
			{
				if (id != null)
				{
					return ExisteRelUsoCultivoPrecarioMesNHByWhere("id = " + id);
				}
				else
				{
					// A null id counts as not existing, so deleting an unsaved object takes the
					// error branch.
					return false;
				}
			}

			/// <summary>
			/// Funcion que inserta en base de datos los datos del objeto
			/// </summary>
			/// <returns> bool </returns>
			private bool InsertRelUsoCultivoPrecarioMesNH()
			{
				database.SetInsert("rel_uso_cultivo_precario_mes_nh");
				database.SetInsertCampos("id_uso_cultivo_precario, id_mes_nh, precipitacion, etc, nhn, nhb");

				database.SetInsertValores(Utilidades.ComprobarNulo(A_Id_UsoCultivoPrecario) + "," + Utilidades.ComprobarNulo(A_Id_Mes_NH) + ", " + Utilidades.ConvertirFloatDB(A_precipitacion) + ", "
											+ Utilidades.ConvertirFloatDB(A_etc) + ", " + Utilidades.ConvertirFloatDB(A_nhn) + ", " + Utilidades.ConvertirFloatDB(A_nhb));

				// EjecutaInsert returns the new row id, or -1 when the insert fails.
				A_Id = database.EjecutaInsert();

				if (A_Id == -1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					// The -1 goes back to null so that a later SaveRelUsoCultivoPrecarioMesNH
					// tries the insert again instead of updating a row with id -1.
					A_Id = null;
					return false;
				}

				return true;
			}

			/// <summary>
			/// Funcion que borra de base de datos el objeto
			/// </summary>
			/// <returns> bool </returns>
			public bool DeleteRelUsoCultivoPrecarioMesNH()
			{
				// The existence check lets a missing or unsaved record report its own error code
				// instead of running a delete that matches nothing.
				if (ExisteRelUsoCultivoPrecarioMesNH(A_Id))
				{
					database.SetDelete("rel_uso_cultivo_precario_mes_nh");
					database.SetWhere("id = " + A_Id);

					if (database.EjecutaDelete() == -1)
					{
						err.AddListaErrores(database.GetError().GetLista());
						return false;
					}

					return true;
				}
				else
				{
					err.SetCodigo("RelUsoCultivoPrecarioMesNH-DeleteRelUsoCultivoPrecarioMesNH-1");
					return false;
				}
			}

			/// <summary>
			/// Funcion que borra de base de datos el registro con el id indicado
			/// </summary>
			/// <param name="id"> id </param>
			/// <returns> bool </returns>
			public bool DeleteRelUsoCultivoPrecarioMesNH(int id)
			{
				// This overload does no existence check, so deleting an id with no row still
				// returns true unless EjecutaDelete returns -1.
				database.SetDelete("rel_uso_cultivo_precario_mes_nh");
				database.SetWhere("id = " + id);

				if (database.EjecutaDelete() == -1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					return false;
				}

				return true;
			}


	}
}
