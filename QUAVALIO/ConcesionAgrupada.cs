/*
 * Holds one grouped concession record (request date, usage dates and hours, and flow) and fills it
 * either from the "concesion" table by grouped id or from a hashtable of column values. The id
 * path clears the object, queries once to check that rows exist, queries again, and then needs
 * exactly one row to parse into the fields. Failures are reported by setting a code on the
 * inherited err object and returning false. The getters read .Value, so they need a successful
 * load or setter call first. Serialization writes every field plus err.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using QUAVALIO;
using log4net;


namespace QUAVALIO
{
	[Serializable] 
	public class ConcesionAgrupada : CapaNegocioBase, ISerializable
	{
		// Fields
		private static readonly log4net.ILog _logger = LogManager.GetLogger("ConcesionAgrupada");
		/// <summary>
		/// This is the exact row count SeleccionarFila requires; zero rows or several rows make the
		/// load fail.
		/// </summary>
		private const int filas_seleccionadas = 1;
		private Nullable<Int32> A_idAgrupada = null;
		private Nullable<DateTime> A_fechaPeticion = null;
		private Nullable<DateTime> A_fechaInicioUso = null;
		private Nullable<DateTime> A_horaInicioUso = null;
		private Nullable<DateTime> A_fechaFinUso = null;
		private Nullable<DateTime> A_horaFinUso = null;
		private Nullable<Double> A_caudal = null;

		public ConcesionAgrupada() : base(){}

		public string GetFechaPeticion()
		{
			// .Value throws InvalidOperationException when the date is unset, for example before
			// any load.
			return this.A_fechaPeticion.Value.ToShortDateString();
		}

		public bool SetFechaPeticion(Nullable<DateTime> fechaPeticion)
		{
			this.A_fechaPeticion = fechaPeticion;
			return true;
		}

		public string GetFechaInicioUso()
		{
			return this.A_fechaInicioUso.Value.ToShortDateString();
		}

		public bool SetFechaInicioUso(Nullable<DateTime> fechaInicioUso)
		{
			this.A_fechaInicioUso = fechaInicioUso;
			return true;
		}

		public string GetFechaFinUso()
		{
			return this.A_fechaFinUso.Value.ToShortDateString();
		}

		public bool SetFechaFinUso(Nullable<DateTime> fechaFinUso)
		{
			this.A_fechaFinUso = fechaFinUso;
			return true;
		}

		public DateTime GetDateTimeHoraInicioUso()
		{
			return this.A_horaInicioUso.Value;
		}

		public DateTime GetDateTimeHoraFinUso()
		{
			return this.A_horaFinUso.Value;
		}

		public TimeSpan GetHoraInicioUso()
		{
			// Only the time of day is kept; a stored 01/01/1900 08:30 yields 08:30:00.
			return this.A_horaInicioUso.Value.TimeOfDay;
		}

		public bool SetHoraInicioUso(Nullable<DateTime> horaInicioUso)
		{
			this.A_horaInicioUso = horaInicioUso;
			return true;
		}

		public TimeSpan GetHoraFinUso()
		{
			return this.A_horaFinUso.Value.TimeOfDay;
		}

		public bool SetHoraFinUso(Nullable<DateTime> horaFinUso)
		{
			this.A_horaFinUso = horaFinUso;
			return true;
		}

		public Nullable<Double> GetCaudal()
		{
			return this.A_caudal;
		}

		public bool SetCaudal(Nullable<Double> caudal) 
		{
			this.A_caudal = caudal;
			return true;
		}

		/// <summary>
		/// Each failure sets its own code: -3 for a null id, -2 when the query returns no rows, -1
		/// when the row count isn't one or reading the row throws.
		/// </summary>
		public bool LoadConcesion(Nullable<Int32> idAgrupada)
		{
			CleanConcesion();
			_logger.Info("LoadConcesion ya he limpiado el objeto");
			if (idAgrupada != null) 
			{
				_logger.Info("id distinto de null");
				// Existe runs its own ConsultaBD, so the table is queried twice and database
				// errors from both runs are appended to err.
				if (Existe(idAgrupada))
				{
					_logger.Info("he pasado el existe");
					ArrayList a = this.ConsultaBD(idAgrupada);
					_logger.Info("Segundo consultabd");
					if (SeleccionarFila(a))
					{
                        _logger.Info("bien selecionar fila");
						return true;
					}
					else
					{
						_logger.Debug("Error ConcesionAgrupada-LoadConcesion-int?-1");
						err.SetCodigo("ConcesionAgrupada-LoadConcesion-int?-1");
						return false;
					}
				}
				else
				{
					_logger.Debug("Error ConcesionAgrupada-LoadConcesion-int?-2");
					err.SetCodigo("ConcesionAgrupada-LoadConcesion-int?-2");
					return false;
				}
			}
			else
			{
				_logger.Debug("Error ConcesionAgrupada-LoadConcesion-int?-3");
				err.SetCodigo("ConcesionAgrupada-LoadConcesion-int?-3");
				return false;
			}
		}

		private bool Existe(Nullable<Int32> idAgrupada)
		{
			ArrayList a = this.ConsultaBD(idAgrupada);
			if (a.Count > 0)
				return true;
			else 
				return false;
		}

		public bool LoadConcesion(Hashtable hash_valores)
		{
			// Unlike the id path, this path does not catch exceptions from EscribirAtributos, so a
			// missing key or an unparsable value throws to the caller.
			CleanConcesion();
			if (this.EscribirAtributos(hash_valores))
			{
				return true;
			}
			else
			{
				err.SetCodigo("ConcesionAgrupada-LoadConcesion-Hashtable-1");
				return false;
			}
		}

		private bool SeleccionarFila(ArrayList lista_query)
		{
			try
			{
				_logger.Debug("Registro "+lista_query.Count+" filas_seleccionadas "+ filas_seleccionadas);
				if (lista_query.Count == filas_seleccionadas)
				{	
					// The catch below turns any failure into false, whether from the cast, a
					// missing column or a parse.
					Hashtable hash_valores = (Hashtable) Utilidades.LeerArray(lista_query);
					if(EscribirAtributos(hash_valores))
					{
						return true;
					}
					return false;
				}
				else return false;
			}
			catch
			{
				return false;
			}
		}

		private bool EscribirAtributos(Hashtable hash_valores)
		{
			_logger.Debug("Entro en EscribirAtributos");
			this.A_idAgrupada = Int32.Parse(hash_valores["idagrupada"].ToString());
			// An empty caudal_concedido leaves A_caudal null, because the caller has just cleared
			// it, so GetCaudal returns null.
			if(hash_valores["caudal_concedido"].ToString().Length>0){
						this.A_caudal = Double.Parse(hash_valores["caudal_concedido"].ToString());
			} //en caso de que no de caudal no debemos meter el parseo
			// Every key must be present, because a missing key returns null and ToString then
			// throws. DateTime.Parse uses the current culture.
			A_horaInicioUso = DateTime.Parse(hash_valores["hora_inicio_uso"].ToString());
			A_horaFinUso = DateTime.Parse(hash_valores["hora_fin_uso"].ToString());
			A_fechaInicioUso = DateTime.Parse(hash_valores["fecha_inicio_uso"].ToString());
			A_fechaFinUso = DateTime.Parse(hash_valores["fecha_fin_uso"].ToString());
			A_fechaPeticion = DateTime.Parse(hash_valores["fecha"].ToString());
			_logger.Debug("Salgo de Escribir Atributos");
			return true;
		}

		private ArrayList ConsultaBD(Nullable<Int32> idAgrupada)
		{
			ArrayList query = new ArrayList();
			this.Seleccionar();
			// The id is concatenated into the where text. LoadConcesion rejects a null id before
			// this point, since it would leave the condition empty.
			database.SetWhere("idagrupada = "+ idAgrupada);
			_logger.Debug("ejecuta la consulta load sin transaccion");
			query = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			return query;
		}

		private void Seleccionar()
		{
			database.SetSelect("idagrupada, fecha, hora_inicio_uso, hora_fin_uso, fecha_inicio_uso, fecha_fin_uso,caudal_concedido");
			database.SetFrom("concesion","","");
			// Grouping by every selected column merges identical rows, so duplicates with the same
			// values count as one row in SeleccionarFila.
			database.SetGroupBy("idagrupada, fecha, hora_inicio_uso, hora_fin_uso, fecha_inicio_uso, fecha_fin_uso,caudal_concedido");
		}

		/// <summary>
		/// Also clears err, so error codes from an earlier load do not carry over into the next
		/// result.
		/// </summary>
		public void CleanConcesion()
		{
			this.A_caudal = null;
			this.A_fechaFinUso = null;
			this.A_fechaInicioUso = null;
			this.A_horaFinUso = null;
			this.A_horaInicioUso = null;
			this.A_idAgrupada = null;
			err.Clean();
		}

        /// <summary>
        /// Nothing is read from info, so a deserialized instance starts with every field null.
        /// </summary>
        protected ConcesionAgrupada(SerializationInfo info, StreamingContext context)
        {}


        /// <summary>
        /// Nullable fields are stored as they are under these names, along with the err object.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)         
		{
			info.AddValue("IdAgrupada", A_idAgrupada);
            info.AddValue("FechaPeticion", A_fechaPeticion);
			info.AddValue("FechaFinUso", A_fechaFinUso);
			info.AddValue("FechaInicioUso", A_fechaInicioUso);
			info.AddValue("HoraFinUso", A_horaFinUso);
			info.AddValue("HoraInicioUso", A_horaInicioUso);
			info.AddValue("Caudal", A_caudal);
			info.AddValue("Error", err);  

		}
	}
}
