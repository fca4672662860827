using System;
using System.Collections;
using System.Runtime.Serialization;
using log4net;

namespace QUAVALIO
{
	/// <summary>
	/// Almacena un consumo de la tabla "consumo_total_lecturas_contador"
	/// </summary>
	[Serializable()]
	public class ConsumoTotal : CapaNegocioBase, ISerializable
	{
		/// <summary>
		/// A null id marks a record not yet stored: SaveConsumoTotal inserts instead of updating
		/// when it is null, and DeleteConsumoTotal refuses to run.
		/// </summary>
		private int? A_Id = null;
		private long? A_ConsumoTotal = null;
		private DateTime? A_Fecha_Inicio = null;
		private DateTime? A_Fecha_Fin = null;

		public ConsumoTotal() : base()
		{
		}

		/// <summary>
		/// A null argument leaves the current id unchanged, sets an error code and returns false.
		/// </summary>
		public bool SetId(int? p_id)
		{
			if (p_id != null)
			{
				A_Id = p_id;
				return true;
			}
			err.SetCodigo("ConsumoTotal-SetId-1");
			return false;
		}

		public int? GetId()
		{
			return (A_Id);
		}

		public bool SetConsumo(long? p_consumo)
		{
			if (p_consumo != null)
			{
				A_ConsumoTotal = p_consumo;
				return true;
			}
			err.SetCodigo("ConsumoTotal-SetConsumo-1");
			return false;
		}

		public long? GetConsumo()
		{
			return (A_ConsumoTotal);
		}
		
		/// <summary>
		/// Only the calendar day is kept, so a value at 14:30 on some day is stored as midnight of
		/// that day. A null argument returns false without setting an error code, unlike SetId.
		/// </summary>
		public bool SetFechaInicio(DateTime? p_Fecha)
		{
			if(p_Fecha!=null)
			{
				A_Fecha_Inicio = new DateTime(p_Fecha.Value.Year, p_Fecha.Value.Month, p_Fecha.Value.Day, 0, 0, 0);
				return true;
			}
			return false;
		}

		public DateTime? GetFechaInicio()
		{
			return A_Fecha_Inicio;
		}
		
		/// <summary>
		/// Truncates to midnight like SetFechaInicio; null returns false and leaves the end date
		/// unchanged.
		/// </summary>
		public bool SetFechaFin(DateTime? p_Fecha)
		{
			if(p_Fecha!=null)
			{
				A_Fecha_Fin = new DateTime(p_Fecha.Value.Year, p_Fecha.Value.Month, p_Fecha.Value.Day, 0, 0, 0);
				return true;
			}
			return false;
		}

		public DateTime? GetFechaFin()
		{
			return A_Fecha_Fin;
		}

		/// <summary>
		/// Existence is checked first (with the id quoted), so a null or unknown id fails with an
		/// error code before any load is attempted.
		/// </summary>
		public bool LoadConsumoTotal(int? p_id)
		{
			if (ExisteConsumoTotal(p_id))
			{
				return LoadConsumoTotalByWhere ("id = "+p_id);
			}
			err.SetCodigo("ConsumoTotal-LoadConsumoTotal-1");
			return false;
		}
		/// <summary>
		/// Carga el objeto consumoTotal con el consumo de una lectura 
		/// </summary>
		/// <param name="idLectura"></param>
		/// <returns>devuelve true si ha encontrado el consumoTotal de la lectura</returns>
		public bool LoadConsumoTotalByLectura(int idLectura)
		{
			// The existence check stores its result set in rs_query, and the load below reads that
			// same set, so the check must run first and no second query is made.
			_logger.Info("Entro en LoadConsumoTotalByLectura");
			if (ExisteConsumoTotalByLectura(idLectura))
			{
				_logger.Debug("Si existe consumoTotal para la lectura");
				LoadConsumoTotal(Utilidades.LeerArray(rs_query));
				_logger.Debug("Cargado los datos de LoadConsumoTotal");
				return true;
			}
			_logger.Debug("No existe consumo para esa lectura");
			err.SetCodigo("ConsumoTotal-LoadConsumoTotalByLectura-1");
			return false;
		}

		/// <summary>
		/// Returns true even when the query fails; database errors are only appended to err, so
		/// callers must inspect err to detect failure.
		/// </summary>
		public bool LoadConsumoTotalByWhere(string where)
		{
			database.SetSelect("id, consumo_total, fecha_inicio, fecha_fin");
			database.SetFrom("consumo_total_lecturas_contador", "", "");
			database.SetWhere(where);
			LoadConsumoTotal(Utilidades.LeerArray(database.EjecutaSelect()));
			err.AddListaErrores(database.GetError().GetLista());
			return true;
		}

		/// <summary>
		/// Clearing first means a column with empty text leaves its field null instead of keeping a
		/// value from an earlier load. The id has no emptiness check and must be present and
		/// numeric.
		/// </summary>
		public bool LoadConsumoTotal(Hashtable datos)
		{
			CleanConsumoTotal();
			A_Id = int.Parse(datos["id"].ToString());
			if (datos["consumo_total"].ToString().Length > 0)
			{
				A_ConsumoTotal = long.Parse(datos["consumo_total"].ToString());
			}
			if (datos["fecha_inicio"].ToString().Length > 0)
			{
				A_Fecha_Inicio = DateTime.Parse(datos["fecha_inicio"].ToString());
			}
			if (datos["fecha_fin"].ToString().Length > 0)
			{
				A_Fecha_Fin = DateTime.Parse(datos["fecha_fin"].ToString());
			}

			return true;
		}

		/// <summary>
		/// A consumption value is required. With an id, only consumo_total is updated and the
		/// stored dates stay as they are; without one, a row is inserted with the consumption and
		/// both dates.
		/// </summary>
		public bool SaveConsumoTotal()
		{
			if(A_ConsumoTotal!=null)
			{
				if (A_Id != null)
				{
					database.SetUpdate("consumo_total_lecturas_contador");
					database.SetModificaciones("consumo_total = "+Utilidades.ComprobarClaveAjena(A_ConsumoTotal));
					database.SetWhere("id = "+A_Id);
					if (database.EjecutaUpdate() == -1)
					{
						err.AddListaErrores(database.GetError().GetLista());
						return false;
					}
				}
				else
				{
					database.SetInsert("consumo_total_lecturas_contador");
					database.SetInsertCampos("consumo_total, fecha_inicio, fecha_fin");
					database.SetInsertValores("" + Utilidades.ComprobarClaveAjena(A_ConsumoTotal) + "," +
						Utilidades.DateTimeToDB(A_Fecha_Inicio)+ "," +
						Utilidades.DateTimeToDB(A_Fecha_Fin)+ "");
					// EjecutaInsert's return becomes the new id; on failure A_Id goes back to null
					// so a later save inserts again.
					A_Id = database.EjecutaInsert();
					if (A_Id == -1)
					{
						A_Id = null;
						err.AddListaErrores(database.GetError().GetLista());
						return false;
					}

				}
				return true;
			}
			err.SetCodigo("ConsumoTotal-SaveConsumoTotal-1");
			return false;
		}

	#region Plumbing
		protected ConsumoTotal(SerializationInfo info, StreamingContext context)
		{
		}

		/// <summary>
		/// Writes the id, consumption and error object under the keys Id, ConsumoTotal and Error.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Id",A_Id);
			info.AddValue("ConsumoTotal",A_ConsumoTotal);
			info.AddValue("Error",err);
		}
		
		/// <summary>
		/// Also empties err, so every LoadConsumoTotal(Hashtable) call starts with a fresh error
		/// list.
		/// </summary>
		public void CleanConsumoTotal()
		{
			A_Id = null;		
			A_ConsumoTotal = null;		
			A_Fecha_Inicio = null;
			A_Fecha_Fin = null;
			err.Clean();
		}
		#endregion

		private static readonly ILog _logger = LogManager.GetLogger("ConsumoTotal");
		/// <summary>
		/// Selects only the id column; any database errors are appended to err alongside the
		/// boolean result.
		/// </summary>
		private bool ExisteConsumoTotalByWhere(string where)
		{
			database.SetSelect("id");
			database.SetFrom("consumo_total_lecturas_contador", "", "");
			database.SetWhere(where);
			bool result = Utilidades.TieneElementos(database.EjecutaSelect());
			err.AddListaErrores(database.GetError().GetLista());
			return result;
		}

		private bool ExisteConsumoTotal(int? id)
		{
			if (id != null)
			{
				return ExisteConsumoTotalByWhere("id = '"+id+"'");
			}

			return false;
		}

		/// <summary>
		/// Comprueba si existe un consumoTotal para la lectura indicada
		/// </summary>
		/// <param name="idLectura"></param>
		/// <returns>true si existe un consumoTotal para la lectura indicada, false en caso contrario</returns>
		private bool ExisteConsumoTotalByLectura(int idLectura)
		{
			_logger.Info("Entro en ExisteConsumoTotalByLectura");
			database.SetSelect("consumo_total_lecturas_contador.*");
			// The link table ties a reading to a consumption: a row matches when its id_lectura
			// equals the reading's id and its id_consumo_total_lectura equals the consumption's
			// id.
			database.SetFrom("consumo_total_lecturas_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante", "", "");
			database.SetWhere("lectura_punto_hidrante.id = lecturas_punto_hidrante_consumo_total_lecturas.id_lectura "+
					"AND lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura "+
							"= consumo_total_lecturas_contador.id AND lectura_punto_hidrante.id = "+idLectura);
			_logger.Debug("Antes de ejecutar el select para ver si tiene elementos");
			// Kept in the rs_query field so that LoadConsumoTotalByLectura can load from these
			// rows.
			rs_query = database.EjecutaSelect();
			bool result = Utilidades.TieneElementos(rs_query);
			err.AddListaErrores(database.GetError().GetLista());
			_logger.Debug("result contiene si tiene elementos, valor "+result);
			return result;
		}

		/// <summary>
		/// On success the object is cleared, so a later SaveConsumoTotal (once a consumption is set
		/// again) inserts a new row. On failure all fields remain as they were.
		/// </summary>
		public bool DeleteConsumoTotal()
		{
			if (A_Id != null)
			{
				database.SetDelete("consumo_total_lecturas_contador");
				database.SetWhere("id = "+A_Id);
				if (database.EjecutaDelete() == -1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					return (false);
				}
				CleanConsumoTotal();
				return (true);

			}
			err.SetCodigo("ConsumoTotal-DeleteConsumoTotal-1");
			return false;
		}
	}
}
