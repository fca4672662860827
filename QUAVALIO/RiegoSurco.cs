using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	/// <summary>
	/// Los surcos son canales abiertos que conducen el agua a la parcela y que cubren una cierta extensión pudiendo, incluso, formar parte de redes de riego. Son muy utilizados en regadíos tradicionales y presentan una gran variabilidad en cuanto a caudal y distribución.
	/// </summary>
	[System.Serializable]
	public class RiegoSurco : RelTipoRiegoParcela, System.Runtime.Serialization.ISerializable
	{
		#region Variables globales
		private const int filas_seleccionadas = 1;
		private int? A_eficiencia = null;
		private int? A_longMediaSurco = null;
		private bool A_escorrentia = false;
		private double? A_espEntreSurcos = null;
		private double? A_pendSurco = null;
		#endregion

		#region Constructores
		/// <summary>
		/// Constructor sin parametros.Realiza la inicialización de las variables y carga los atributos de la clase desde el fichero RiegoSurco_conf.xml
		/// </summary>
		public RiegoSurco()
			:
			base()
		{
			InitParameters();
			return;
		}


		private void InitParameters()
		{
			String ficheroConf = "RiegoSurco_conf.xml";
			// The ranges are static and loaded once per process, guarded by check_init; edits to
			// RiegoSurco_conf.xml are not picked up until restart. check_init is set only after
			// all reads, so a concurrent first construction may read the file twice.
			if (check_init == false)
			{
				//condiciones para pendiente del surco
				A_pendSurco_tamanyo = Utilidades.GetVariableXml(ficheroConf, "pend_surco", "tamanyo");
				A_pendSurco_pDecimal = Utilidades.GetVariableXml(ficheroConf, "pend_surco", "parteDecimal");
				A_pendSurco_rInferior = Utilidades.GetVariableXml(ficheroConf, "pend_surco", "rangoInferior");
				A_pendSurco_rSuperior = Utilidades.GetVariableXml(ficheroConf, "pend_surco", "rangoSuperior");

				//condiciones para espacio entre surcos
				A_espEntreSurcos_tamanyo = Utilidades.GetVariableXml(ficheroConf, "esp_entre_surcos", "tamanyo");
				A_espEntreSurcos_pDecimal = Utilidades.GetVariableXml(ficheroConf, "esp_entre_surcos", "parteDecimal");
				A_espEntreSurcos_rInferior = Utilidades.GetVariableXml(ficheroConf, "esp_entre_surcos", "rangoInferior");
				A_espEntreSurcos_rSuperior = Utilidades.GetVariableXml(ficheroConf, "esp_entre_surcos", "rangoSuperior");

				//condiciones para la eficiencia
				A_eficiencia_rInferior = Utilidades.GetVariableXml(ficheroConf, "eficiencia", "rangoInferior");
				A_eficiencia_rSuperior = Utilidades.GetVariableXml(ficheroConf, "eficiencia", "rangoSuperior");

				//condiciones para la longitud media del surco
				A_longMediaSurco_rInferior = Utilidades.GetVariableXml(ficheroConf, "long_media_surco", "rangoInferior");
				A_longMediaSurco_rSuperior = Utilidades.GetVariableXml(ficheroConf, "long_media_surco", "rangoSuperior");

				check_init = true;
			}
			// The irrigation-type name is set on every construction, outside the check_init guard,
			// because it is per-instance state held in the base class.
			SetTipoRiego(Utilidades.GetCadenaXml(ficheroConf, "tipo_riego", "denominacion"));
			return;
		}


		/// <summary>
		/// Método que carga los valores de la clase a partir de la id de RiegoSurco pasada como argumento.
		/// </summary>
		/// <param name="id">Id de RiegoSurco desde el que se desean extraer los datos.</param>
		public bool LoadRiegoSurco(int? id)
		{
			this.CleanRiegoSurco();

			ArrayList lista_query;

			if (id != null)
			{
				// The base row is loaded first; if it is missing, the riego_surco row is never
				// queried.
				if (this.LoadRelTipoRiegoParcela(id) == false)
				{
					this.err.SetCodigo("RiegoSurco-LoadRiegoSurco-int?-1");
					return false;
				}
				// Existe and ConsultaBD each run the same SELECT, so a successful load queries
				// riego_surco twice.
				if (Existe(id))
				{
					lista_query = this.ConsultaBD(id);
					if (SeleccionarFila(lista_query))
					{
						return true;
					}
					else
					{
						this.err.SetCodigo("RiegoSurco-LoadRiegoSurco-int?-2");
						return false;
					}
				}
				else
				{
					this.err.SetCodigo("RiegoSurco-LoadRiegoSurco-int?-3");
					return false;
				}
			}
			else
			{
				this.err.SetCodigo("RiegoSurco-LoadRiegoSurco-int?-4");
				return false;
			}
		}

		/// <summary>
		/// Método que carga los valores de la clase a partir de la Hashtable pasada como argumento.
		/// </summary>
		/// <param name="hash_valores">Hashtable con los datos de la clase RiegoSurco.</param>
		public bool LoadRiegoSurco(
			Hashtable hash_valores)
		{
			this.CleanRiegoSurco();

			if (this.EscribirAtributos(hash_valores))
			{
				return true;
			}
			else
			{
				this.err.SetCodigo("RiegoSurco-LoadRiegoSurco-Hashtable-1");
				return false;
			}
		}


		private bool SeleccionarFila(ArrayList lista_query)
		{
			try
			{
				// Exactly one row is required; zero or several rows for the id are treated as a
				// failure. Any exception while reading the row is also swallowed and reported as
				// false.
				if (lista_query.Count == RiegoSurco.filas_seleccionadas)
				{
					Hashtable hash_valores = Utilidades.LeerArray(lista_query);

					if (this.EscribirAtributos(hash_valores))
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
					return false;
				}
			}
			catch
			{
				return false;
			}
		}

		private bool EscribirAtributos(Hashtable hash_valores)
		{
			// An empty string leaves the field as it was (null after CleanRiegoSurco). The key
			// must be present, since a missing key gives null and ToString throws.
			if (hash_valores["eficiencia"].ToString().Length > 0)
			{
				this.A_eficiencia = int.Parse(hash_valores["eficiencia"].ToString());
			}
			if (hash_valores["long_media_surco"].ToString().Length > 0)
			{
				this.A_longMediaSurco = int.Parse(hash_valores["long_media_surco"].ToString());
			}
			// escorrentia has no empty-value check; bool.Parse throws on an empty string or on
			// anything other than "True" or "False" (case-insensitive).
			this.A_escorrentia = bool.Parse(hash_valores["escorrentia"].ToString());
			if (hash_valores["esp_entre_surcos"].ToString().Length > 0)
			{
				// double.Parse uses the current culture, so the decimal separator in the stored
				// text must match it.
				this.A_espEntreSurcos = double.Parse(hash_valores["esp_entre_surcos"].ToString());
			}
			if (hash_valores["pend_surco"].ToString().Length > 0)
			{
				this.A_pendSurco = double.Parse(hash_valores["pend_surco"].ToString());
			}

			return true;
		}

		#endregion

		#region Métodos GET
		/// <summary>
		/// Método que devuelve la eficiencia de riego de los surcos
		/// </summary>
		/// <returns>Eficiencia de riego</returns>
		public int? GetEficiencia()
		{
			return this.A_eficiencia;
		}


		/// <summary>
		/// Método que devuelve la longitud media de los surcos.
		/// </summary>
		/// <returns>Longitud media del surco</returns>
		public int? GetLongMediaSurco()
		{
			return this.A_longMediaSurco;
		}


		/// <summary>
		/// Método que devuelve si se admite escorrentia.
		/// </summary>
		/// <returns>Valor booleano de la variable sobre si hay escorrentia o no.</returns>
		public bool GetEscorrentia()
		{
			return this.A_escorrentia;
		}


		/// <summary>
		/// Método que devuelve la separación entre surcos en metros.
		/// </summary>
		/// <returns>Separación entre surcos</returns>
		public double? GetEspEntreSurcos()
		{
			return this.A_espEntreSurcos;
		}


		/// <summary>
		/// Método que devuelve la pendiente del surco en tanto por uno.
		/// </summary>
		/// <returns>Pendiente del Surco.</returns>
		public double? GetPendSurco()
		{
			return this.A_pendSurco;
		}


		#endregion

		#region Métodos INSERT, DELETE, UPDATE de la BD
		/// <summary>
		/// Método que guarda en la BD los atributos actuales d ela clase si está correctamente identificada.
		/// </summary>
		public bool SaveRiegoSurco()
		{
			if (this.A_id != null)
			{
				// An update requires the id to already exist in riego_surco; an id that is set but
				// absent is an error and is never inserted.
				if (this.Existe(this.A_id))
				{
					// The base record is saved before this table in both branches; if the
					// riego_surco write then fails, the base write is not undone.
					if (this.SaveRelTipoRiegoParcela())
					{
						if (this.Actualizar())
						{
							return true;
						}
						else
						{
							this.err.SetCodigo("RiegoSurco-SaveRiegoSurco-1");
							return false;
						}
					}
					else
					{
						this.err.SetCodigo("RiegoSurco-SaveRiegoSurco-2");
						return false;
					}
				}
				else
				{
					this.err.SetCodigo("RiegoSurco-SaveRiegoSurco-3");
					return false;
				}
			}
			else
			{
				// With no id, the base save must assign A_id, because Insertar writes A_id as the
				// key of the new riego_surco row.
				if (this.SaveRelTipoRiegoParcela())
				{
					if (Insertar())
					{
						return true;
					}
					else
					{
						this.err.SetCodigo("RiegoSurco-SaveRiegoSurco-4");
						return false;
					}
				}
				else
				{
					this.err.SetCodigo("RiegoSurco-SaveRiegoSurco-5");
					return false;
				}
			}
		}


		private bool Actualizar()
		{
			this.database.SetUpdate("riego_surco");
			String mods = "eficiencia = " + Utilidades.ComprobarNulo(this.A_eficiencia) + ", long_media_surco = " + Utilidades.ComprobarNulo(this.A_longMediaSurco);
			// The bool is concatenated through its ToString, giving "True" or "False" in the SQL
			// text.
			mods = mods + ", escorrentia = " + this.A_escorrentia;
			mods = mods + ", esp_entre_surcos = " + this.database.DoubleToNumeric(this.A_espEntreSurcos);
			mods = mods + ", pend_surco = " + this.database.DoubleToNumeric(this.A_pendSurco);
			this.database.SetModificaciones(mods);
			this.database.SetWhere("id = " + this.A_id);
			// Only -1 counts as failure, so an update that matches zero rows still returns true.
			if (this.database.EjecutaUpdate() != -1)
			{
				return true;
			}
			else 
			{
				this.err.AddListaErrores(this.database.GetError().GetLista());
				return false;
			}
		}

		private bool Insertar()
		{
			this.database.SetInsert("riego_surco");
			String insert_campos = "id, eficiencia, long_media_surco, escorrentia, esp_entre_surcos, pend_surco";
			this.database.SetInsertCampos(insert_campos);
			// The value order must match insert_campos above: id, eficiencia, long_media_surco,
			// escorrentia, esp_entre_surcos, pend_surco.
			String datos_insert = Utilidades.ComprobarNulo(this.A_id) + "," + Utilidades.ComprobarNulo(this.A_eficiencia);
			datos_insert = datos_insert + ", " + Utilidades.ComprobarNulo(this.A_longMediaSurco) + "," + this.A_escorrentia;
			datos_insert = datos_insert + ", " + this.database.DoubleToNumeric(this.A_espEntreSurcos) + "," + this.database.DoubleToNumeric(this.A_pendSurco);
			this.database.SetInsertValores(datos_insert);

			if (this.database.EjecutaInsert() != -1)
			{
				return true;
			}
			else
			{
				this.err.AddListaErrores(this.database.GetError().GetLista());
				return false;
			}
		}

		/// <summary>
		/// Método que borra de la BD el RiegoSurco identificado con el valor de la id de la clase.
		/// </summary>
		public bool DeleteRiegoSurco()
		{
			ArrayList lista_query;

			if (Existe(this.A_id))
			{
				// This result is not used afterwards; the query only adds database errors to err.
				lista_query = this.ConsultaBD(this.A_id);

				// The riego_surco row is deleted before the base row. If the base delete fails,
				// the surco row is already gone.
				this.database.SetDelete("riego_surco");
				this.database.SetWhere("id = " + this.A_id);
				if (this.database.EjecutaDelete() == -1)
				{
					this.err.AddListaErrores(this.database.GetError().GetLista());
					this.err.SetCodigo("RiegoSurco-DeleteRiegoSurco-2");
					return false;
				}

				if (!base.DeleteRelTipoRiegoParcela())
				{
					this.err.SetCodigo("RiegoSurco-DeleteRiegoSurco-1");
					return false;
				}

				// CleanRiegoSurco resets only the surco fields and err; A_id and the base fields
				// are left as they were.
				this.CleanRiegoSurco();
				return true;
			}
			else
			{
				this.err.SetCodigo("RiegoSurco-DeleteRiegoSurco-3");
				return false;
			}

		}


		#endregion

		#region Métodos SET

		/// <summary>
		/// Método que establece la pendiente del surco en tanto por uno
		/// </summary>
		/// <param name="pendSurco">Pendiente del surco de riego en tanto por uno.</param>
		public bool SetPendSurco(double? pendSurco)
		{
			if (Utilidades.ComprobarFormatoNumerico((double?)pendSurco, A_pendSurco_tamanyo, A_pendSurco_pDecimal))
			{
				// The format check runs first and the range check second; each failure sets its
				// own error code (-2 for format, -1 for range). A null argument fails the range
				// comparison whatever the format check returns.
				if (pendSurco >= A_pendSurco_rInferior && pendSurco <= A_pendSurco_rSuperior)
				{
					this.A_pendSurco = pendSurco;
					return true;
				}
				else
				{
					this.err.SetCodigo("RiegoSurco-SetPendSurco-1");
					return false;
				}
			}
			else
			{
				this.err.SetCodigo("RiegoSurco-SetPendSurco-2");
				return false;
			}
		}

		/// <summary>
		/// Método que establece la separación entre surcos de riego en mtrs.
		/// </summary>
		/// <param name="espEntreSurcos">Separación entre surcos de riego en metros.</param>
		public bool SetEspEntreSurcos(double? espEntreSurcos)
		{
			if (Utilidades.ComprobarFormatoNumerico((double?)espEntreSurcos, A_espEntreSurcos_tamanyo, A_espEntreSurcos_pDecimal))
			{
				if (espEntreSurcos >= A_espEntreSurcos_rInferior && espEntreSurcos <= A_espEntreSurcos_rSuperior)
				{
					this.A_espEntreSurcos = espEntreSurcos;
					return true;
				}
				else
				{
					this.err.SetCodigo("RiegoSurco-SetEspEntreSurcos-1");
					return false;
				}
			}
			else
			{
				this.err.SetCodigo("RiegoSurco-SetEspEntreSurcos-2");
				return false;
			}
		}

		/// <summary>
		/// Método que establece la eficiencia del riego por surcos.
		/// </summary>
		/// <param name="eficiencia">Eficiencia de riego de la mitad de los casos.</param>
		public bool SetEficiencia(int? eficiencia)
		{
			// Lifted comparisons on int? are false when either side is null, so a null eficiencia,
			// or a bound missing from the configuration, always fails here and sets the error
			// code.
			if (eficiencia >= A_eficiencia_rInferior && eficiencia <= A_eficiencia_rSuperior)
			{
				this.A_eficiencia = eficiencia;
				return true;
			}
			else
			{
				this.err.SetCodigo("RiegoSurco-SetEficiencia-1");
				return false;
			}
		}

		/// <summary>
		/// Método que establece la longitud de los surcos.
		/// </summary>
		/// <param name="longMediaSurco">Valor en metros de la longitud de los surcos.</param>
		public bool SetLongMediaSurco(int? longMediaSurco)
		{
			// As with eficiencia, a null length or a missing bound makes the comparison false and
			// the value is rejected, so these setters can never clear the field to null.
			if (longMediaSurco >= A_longMediaSurco_rInferior && longMediaSurco <= A_longMediaSurco_rSuperior)
			{
				this.A_longMediaSurco = longMediaSurco;
				return true;
			}
			else
			{
				this.err.SetCodigo("RiegoSurco-SetLongMediaSurco-1");
				return false;
			}
		}

		/// <summary>
		/// Método que establece si se admite escorrentia en el riego por surcos o no.
		/// </summary>
		/// <param name="escorrentia">Valor booleano de si se admite escorrentia</param>
		public bool SetEscorrentia(bool escorrentia)
		{
			this.A_escorrentia = escorrentia;
			return true;
		}


		#endregion

		#region Métodos privados
		private bool Existe(int? id)
		{
			ArrayList lista_query = this.ConsultaBD(id);
			// Any error in the query is still appended to err; an empty result is returned as
			// "does not exist".
			if (lista_query.Count > 0)
				return true;
			else
				return false;
		}

		private ArrayList ConsultaBD(int? id)
		{
			this.Seleccionar();
			this.database.SetWhere("id = " + id);
			ArrayList lista_query = this.database.EjecutaSelect();
			// Database errors accumulate in err on every query, including those made only for
			// existence checks.
			this.err.AddListaErrores(this.database.GetError().GetLista());
			return lista_query;
		}

		private void Seleccionar()
		{
			String datos_select = "id, eficiencia, escorrentia, long_media_surco, esp_entre_surcos, pend_surco";
			this.database.SetSelect(datos_select);
			this.database.SetFrom("riego_surco", "", "");

			return;
		}



		/// <summary>
		/// Método que limpia todos los atributos que dependen de la clase RiegoSurco
		/// </summary>
		public void CleanRiegoSurco()
		{
			this.A_eficiencia = null;
			this.A_longMediaSurco = null;
			// escorrentia is a non-nullable bool, so "cleared" means false, indistinguishable from
			// an explicit false.
			this.A_escorrentia = false;
			this.A_espEntreSurcos = null;
			this.A_pendSurco = null;

			// This also clears errors set by the base class, because err is shared with it.
			this.err.Clean();
			return;
		}


		#endregion

		#region Serializable
		/// <summary>
		/// This constructor restores the id and the surco fields; it does not run InitParameters.
		/// </summary>
		protected RiegoSurco(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			this.A_id = (int?)info.GetValue("Id", typeof(object));
			this.A_eficiencia = (int?)info.GetValue("Eficiencia", typeof(object));
			this.A_escorrentia = info.GetBoolean("Escorrentia");
			this.A_longMediaSurco = (int?)info.GetValue("LongMediaSurco", typeof(object));
			this.A_pendSurco = (double?)info.GetValue("PendSurco", typeof(object));
			this.A_espEntreSurcos = (double?)info.GetValue("EspEntreSurcos", typeof(object));
		}

		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("Id", this.A_id);
			info.AddValue("Eficiencia", this.A_eficiencia);
			info.AddValue("Escorrentia", this.A_escorrentia);
			info.AddValue("LongMediaSurco", this.A_longMediaSurco);
			info.AddValue("PendSurco", this.A_pendSurco);
			info.AddValue("EspEntreSurcos", this.A_espEntreSurcos);
			info.AddValue("Parcela", this.A_IdParcela);
			info.AddValue("TipoRiego", this.A_obj_tipoRiego);
			info.AddValue("Error", this.err);

			return;
		}

		#endregion

		#region Validación de datos
		private static int? A_pendSurco_tamanyo = null;
		private static int? A_pendSurco_pDecimal = null;
		private static int? A_pendSurco_rInferior = null;
		private static int? A_pendSurco_rSuperior = null;
		private static int? A_espEntreSurcos_tamanyo = null;
		private static int? A_espEntreSurcos_pDecimal = null;
		private static int? A_espEntreSurcos_rInferior = null;
		private static int? A_espEntreSurcos_rSuperior = null;
		private static int? A_eficiencia_rInferior = null;
		private static int? A_eficiencia_rSuperior = null;
		private static int? A_longMediaSurco_rInferior = null;
		private static int? A_longMediaSurco_rSuperior = null;

		/// <summary>
		/// Shared by all instances; the static ranges stay null until the first constructor runs.
		/// </summary>
		private static bool check_init = false;
		#endregion

	}
}
