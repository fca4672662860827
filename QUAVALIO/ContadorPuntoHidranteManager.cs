/*
 * Exposes hydrant-point meter operations as SOAP methods over .NET Remoting: creating, updating,
 * swapping and deleting meters, adding and reading their readings and incidents, and listing
 * meters by intake, line, management unit, user or hydrant. Each call builds its own
 * ContadorPuntoHidrante, list object or CapaNegocioBase, so nothing is shared between calls but
 * the static logger. In SaveContadorPuntoHidrante and UpdateContadorPuntoHidrante, setters are
 * chained and the entity's save runs only when every setter succeeds. Methods typed Object return
 * the entity or array on success and a GetError() result on failure, so callers must test the
 * runtime type. Date parameters arrive as strings and are parsed here with the es-ES culture.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Globalization;

namespace QUAVALIO
{ 
	/// <summary>
	/// SoapType puts the type in the uri:ContadorPuntoHidranteManager XML namespace. Deriving from
	/// MarshalByRefObject makes remote callers reach this instance through a proxy rather than a
	/// serialized copy.
	/// </summary>
	[SoapType(XmlNamespace="uri:ContadorPuntoHidranteManager")]
	public class ContadorPuntoHidranteManager : MarshalByRefObject
	{	
		/// <summary>
		/// One logger for all instances, named after the class. It only traces calls; no method's
		/// result depends on it.
		/// </summary>
		private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("ContadorPuntoHidranteManager");

		public ContadorPuntoHidranteManager ()
		{
		}
		
		/// <summary>
		/// Returns the entity when LoadContadorPuntoHidrante reports success, and otherwise that
		/// same entity's GetError() result. The id is passed through unchanged, null included.
		/// </summary>
		[SoapMethod(SoapAction = "uri:ContadorPuntoHidranteManager/LoadContadorPuntoHidrante")]
		public Object LoadContadorPuntoHidrante(int? id){
			ContadorPuntoHidrante contadorPuntoHidrante=new  ContadorPuntoHidrante();
			
			if(contadorPuntoHidrante.LoadContadorPuntoHidrante(id))	return contadorPuntoHidrante;
			return contadorPuntoHidrante.GetError();
		}
		
		[SoapMethod(SoapAction = "uri:ContadorPuntoHidranteManager/SaveContadorPuntoHidrante")]
		public Object SaveContadorPuntoHidrante(
			string fechaInstalacion,
			int idPuntoHidrante,
			bool activo
		)
        {
			ContadorPuntoHidrante contadorPuntoHidrante=new  ContadorPuntoHidrante();
			// es-ES reads numeric dates day first, so "05/03" is the fifth of March, not May 3.
			// NoCurrentDateDefault gives a time-only string the date 1 January 0001 instead of
			// today. A string DateTime.Parse can't read throws FormatException before any setter
			// runs.
			IFormatProvider culture = new CultureInfo("es-ES", true);
			DateTime fechaInstalacionT=DateTime.Parse(fechaInstalacion, culture,System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			// The && chain stops at the first setter that returns false, so later setters don't
			// run and nothing is saved.
			bool operacionOK =
					contadorPuntoHidrante.SetPuntoHidrante(idPuntoHidrante) &&
					contadorPuntoHidrante.SetFechaInstalacion(fechaInstalacionT) &&
					contadorPuntoHidrante.SetActivo(activo);
			// The save is reached only when every setter succeeded. If the save itself fails, its
			// error is returned through the same GetError() call as a setter failure.
			if (operacionOK)
			{
				operacionOK = contadorPuntoHidrante.SaveContadorPuntoHidrante();
				if (operacionOK)
				{
					return contadorPuntoHidrante;
				}
			}
			return contadorPuntoHidrante.GetError();
		}
		
		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/UpdateContadorPuntoHidrante")]
		public Object UpdateContadorPuntoHidrante(
						int id,
						string fechaBaja,
						string fechaInstalacion,
						int idPuntoHidrante,
						bool activo
					)
		{
			ContadorPuntoHidrante contadorPuntoHidrante=new  ContadorPuntoHidrante();
			IFormatProvider culture = new CultureInfo("es-ES", true);
			// An empty fechaBaja means no removal date: fechaBajaT stays null and the || below
			// skips SetFechaBaja entirely. fechaBaja must not be null, because .Length is read
			// first.
			DateTime? fechaBajaT=fechaBaja.Length>0?DateTime.Parse(fechaBaja, culture,System.Globalization.DateTimeStyles.NoCurrentDateDefault):(DateTime?)null;
			DateTime fechaInstalacionT=DateTime.Parse(fechaInstalacion, culture,System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			// SetId comes first, so the entity carries the existing record's id when
			// SaveContadorPuntoHidrante runs. Apart from that and the optional removal date, the
			// steps match the create path.
			bool operacionOK =
					contadorPuntoHidrante.SetId(id) &&
					contadorPuntoHidrante.SetPuntoHidrante (idPuntoHidrante) &&
					contadorPuntoHidrante.SetFechaInstalacion(fechaInstalacionT) &&
					(fechaBajaT==null || contadorPuntoHidrante.SetFechaBaja (fechaBajaT)) &&
					contadorPuntoHidrante.SetActivo(activo);

			if(operacionOK)
			{
				operacionOK = contadorPuntoHidrante.SaveContadorPuntoHidrante();
				if(operacionOK)
				{
					return contadorPuntoHidrante;
				}
			}

			return contadorPuntoHidrante.GetError();
		}
		
		/// <summary>
		/// Swaps the meter on a hydrant in dependent steps. It loads the old meter idContador,
		/// gives it fechaBaja as removal date, marks it inactive and saves it. It then creates a
		/// new active meter on idHidrante, installed on that same date, and saves it. Finally it
		/// records primeraLectura as the new meter's reading dated fechaBaja. It returns false at
		/// the first step that fails. Each save stands on its own, so a failure after the old
		/// meter's save leaves that meter deactivated without a new meter or reading.
		/// </summary>
		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/CambiarContadorPuntoHidrante")]
		public bool CambiarContadorPuntoHidrante(int idContador, int idHidrante, string fechaBaja, int primeraLectura)
		{
			_logger.Info("Entro en CambiarContadorPuntoHidrante con valores " + idContador + " " + idHidrante + " " + fechaBaja + " " + primeraLectura);
			IFormatProvider culture = new CultureInfo("es-ES", true);
			// Parsed once and reused, so the old meter's removal date and the new meter's
			// installation date are the same instant.
			DateTime fechaBajaT = DateTime.Parse(fechaBaja, culture,System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			ContadorPuntoHidrante contador = new ContadorPuntoHidrante();
			if(contador.LoadContadorPuntoHidrante(idContador))
			{
				_logger.Debug("Se ha cargado el contador");
				if(contador.SetFechaBaja(fechaBajaT))
				{
					_logger.Debug("Asignada Fecha de Baja del contador");
					contador.SetActivo(false);
					if(contador.SaveContadorPuntoHidrante())
					{
						_logger.Debug("contador dado de baja");
						ContadorPuntoHidrante contadornuevo = new ContadorPuntoHidrante();
						// idHidrante is used as given; it is not compared with the hydrant of the
						// old meter.
						contadornuevo.SetPuntoHidrante(idHidrante);
						contadornuevo.SetFechaInstalacion(fechaBajaT);
						contadornuevo.SetActivo(true);
						_logger.Debug("Asignados valores al nuevo contador");
						if(contadornuevo.SaveContadorPuntoHidrante())
						{
							_logger.Debug("bien grabado el contador de Alta");
							LecturaPuntoHidranteManager lpm = new LecturaPuntoHidranteManager();
							// GetId is read only after the new meter's save succeeded. The reading
							// goes through LecturaPuntoHidranteManager with the raw fechaBaja
							// string and primeraLectura as text, so 1234 is sent as "1234".
							LecturaPuntoHidrante lectura = (LecturaPuntoHidrante)lpm.SaveLecturaPuntoHidrante((int)contadornuevo.GetId(),fechaBaja,primeraLectura.ToString());
							// Success is judged by the returned reading's error list. Any entry
							// makes the whole swap report false, even though both meters are
							// already saved.
							if(lectura.GetError().GetLista().Count>0)
							{
								_logger.Debug("error al grabar lectura");
								return false;

							}
							_logger.Info("Se ha cambiado correctamente de contador");
							return true;
						}
						else
						{
							_logger.Debug("no se ha podido dar de alta el contador nuevo");
							return false;
						}
					}
					else
					{
						_logger.Debug("no se ha podido dar de baja el contador");
						return false;
					}
				}
				else
				{
					_logger.Debug("error al asignar fecha de baja");
					return false;
				}
				
			}
			else
			{
				_logger.Debug("No existe el contador a dar de baja");
				return false;
			}
		}
		
		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/DeleteContadorPuntoHidrante")]
		public bool DeleteContadorPuntoHidrante(int id)
		{
			ContadorPuntoHidrante contadorPuntoHidrante=new  ContadorPuntoHidrante();
			// Loading first means DeleteContadorPuntoHidrante only runs on an entity filled from
			// storage. An id that doesn't load returns false with no delete.
			if(contadorPuntoHidrante.LoadContadorPuntoHidrante(id))
			{
				
				return contadorPuntoHidrante.DeleteContadorPuntoHidrante();
			}
			else
			{	
				return false;
			}
		}
		
		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/DeleteContadorByPuntoHidrante")]
		public bool DeleteContadorByPuntoHidrante(int idPuntoHidrante)
		{
			ContadorPuntoHidrante contadorPuntoHidrante=new  ContadorPuntoHidrante();
			// The lookup is by hydrant, not by meter id: LoadContadorPuntoHidranteActivo fills the
			// entity from idPuntoHidrante, and only that one loaded meter is deleted.
			if(contadorPuntoHidrante.LoadContadorPuntoHidranteActivo(idPuntoHidrante))
			{
				
				return contadorPuntoHidrante.DeleteContadorPuntoHidrante();
			}
			else
			{	
				return false;
			}
		}
		
		[SoapMethod(SoapAction = "uri:ContadorPuntoHidranteManager/GetLista")]
		public ContadorPuntoHidrante[] GetLista(string where)
		{
			ListaContadorPuntoHidrante lista=new ListaContadorPuntoHidrante();
			// where is raw SQL filter text. An empty string leaves the list unfiltered, and where
			// must not be null because .Length is read.
			if(where.Length>0)
			{
				lista.SetWhere(where);
			}
			
			lista.EjecutaSelect();
			ContadorPuntoHidrante[] res=lista.LoadContadorPuntoHidrante();
			return res;
		}
		
		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/GetLecturasContadorPuntoHidrante")]
		public LecturaPuntoHidrante[] GetLecturasContadorPuntoHidrante(int idContadorPuntoHidrante)
		{
			ListaLecturaPuntoHidrante lista=new ListaLecturaPuntoHidrante();

			// Readings of one meter, ordered by fecha_lectura ascending, which is the SQL default.
			lista.SetWhere("id_contador_punto_hidrante = "+idContadorPuntoHidrante);
			lista.SetOrderBy("fecha_lectura");
			lista.EjecutaSelect();
			LecturaPuntoHidrante[] res=lista.LoadLecturaPuntoHidrante();
			return res;
		}
		
		[SoapMethod(SoapAction = "uri:ContadorPuntoHidranteManager/GetLecturasContadorActivoPuntoHidrante")]
		public LecturaPuntoHidrante[] GetLecturasContadorActivoPuntoHidrante(int idPuntoHidrante)
		{
			ListaLecturaPuntoHidrante lista=new ListaLecturaPuntoHidrante();
			// Joins readings to their meter and the meter to its hydrant. The filter keeps
			// readings of meters on idPuntoHidrante whose activo is true, oldest first.
			lista.SetFrom("lectura_punto_hidrante,contador_punto_hidrante,punto_hidrante", "", "");
			lista.SetWhere("lectura_punto_hidrante.id_contador_punto_hidrante = contador_punto_hidrante.id AND contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id AND id_punto_hidrante = " + idPuntoHidrante + " AND activo = true");
			lista.SetOrderBy("fecha_lectura");
			lista.EjecutaSelect();
			LecturaPuntoHidrante[] res=lista.LoadLecturaPuntoHidrante();
			return res;
		}
		
		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/GetIncidenciasContadorPuntoHidrante")]
		public IncidenciaContadorPuntoHidrante[] GetIncidenciasContadorPuntoHidrante(int? idContadorPuntoHidrante)
		{
			ListaIncidenciaContadorPuntoHidrante lista=new ListaIncidenciaContadorPuntoHidrante();
			
			lista.SetWhere("id_contador_punto_hidrante = "+idContadorPuntoHidrante);
			lista.EjecutaSelect();
			IncidenciaContadorPuntoHidrante[] res=lista.LoadIncidenciaContadorPuntoHidrante();
			return res;
		}

		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/AddIncidencia")]
		public IncidenciaContadorPuntoHidrante AddIncidencia(
					int? idContadorPuntoHidrante
				)
		{
			ContadorPuntoHidrante contadorPuntoHidrante=new  ContadorPuntoHidrante();
			// The meter is loaded so that AddIncidencia runs on it; the new incident comes back
			// from the entity.
			contadorPuntoHidrante.LoadContadorPuntoHidrante(idContadorPuntoHidrante);

			return contadorPuntoHidrante.AddIncidencia();
		}
		
		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/DeleteIncidencia")]
		public bool DeleteIncidencia(int? idContadorPuntoHidrante, int? idIncidencia)
		{
			ContadorPuntoHidrante contadorPuntoHidrante=new  ContadorPuntoHidrante();
			// Loads the meter, then lets the entity delete the incident idIncidencia and report
			// the outcome.
			contadorPuntoHidrante.LoadContadorPuntoHidrante(idContadorPuntoHidrante);
			
			return contadorPuntoHidrante.DeleteIncidencia(idIncidencia);
		}
		
		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/DeleteLectura")]
		public bool DeleteLectura(int? idContadorPuntoHidrante, int? idLectura)
		{
			ContadorPuntoHidrante contadorPuntoHidrante=new  ContadorPuntoHidrante();
			// Same pattern as DeleteIncidencia, applied to the reading idLectura.
			contadorPuntoHidrante.LoadContadorPuntoHidrante(idContadorPuntoHidrante);
			
			return contadorPuntoHidrante.DeleteLectura(idLectura);
		}
		
		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/GetIncidencias")]
		public IncidenciaContadorPuntoHidrante[] GetIncidencias(int? idContadorPuntoHidrante)
		{
			ContadorPuntoHidrante contadorPuntoHidrante=new  ContadorPuntoHidrante();
			contadorPuntoHidrante.LoadContadorPuntoHidrante(idContadorPuntoHidrante);
			return contadorPuntoHidrante.GetIncidencias();
		}

		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/GetLectura")]
		public LecturaPuntoHidrante GetLectura(string fecha, int? idContadorPuntoHidrante)
		{
			ContadorPuntoHidrante contadorPuntoHidrante=new  ContadorPuntoHidrante();
			IFormatProvider culture = new CultureInfo("es-ES", true);
			// The date is parsed before the meter loads, so a bad date throws before any load.
			DateTime fechaT = DateTime.Parse(fecha, culture,System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			contadorPuntoHidrante.LoadContadorPuntoHidrante(idContadorPuntoHidrante);
			return contadorPuntoHidrante.GetLectura(fechaT);
		}
		
		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/GetLecturaAnterior")]
		public LecturaPuntoHidrante GetLecturaAnterior(string fecha, int? idContadorPuntoHidrante)
		{
			ContadorPuntoHidrante contadorPuntoHidrante=new  ContadorPuntoHidrante();
			IFormatProvider culture = new CultureInfo("es-ES", true);
			DateTime fechaT = DateTime.Parse(fecha, culture,System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			// For fecha "10/03", the lookup below asks for the ninth of March. AddDays(-1) keeps
			// the time of day and crosses month ends, so "01/03" asks for the last day of
			// February.
			contadorPuntoHidrante.LoadContadorPuntoHidrante(idContadorPuntoHidrante);
			// The latest reading dated before fecha: GetLectura of the day before.
			return contadorPuntoHidrante.GetLectura(fechaT.AddDays(-1));
		}

		[SoapMethod(SoapAction = "uri:ContadorPuntoHidranteManager/GetListaByToma")]
		public Object GetListaByToma(string id_toma)
		{
			ListaContadorPuntoHidrante lista = new ListaContadorPuntoHidrante();
			long idToma;
			// long.TryParse rejects empty, null or non-numeric input, and that case returns the
			// list's GetError() without any query. Only the parsed number reaches the WHERE text,
			// so "42" gives id_secundario_toma = 42.
			if (!long.TryParse(id_toma, out idToma))
			{
				return lista.GetError();
			}
			lista.SetFrom("contador_punto_hidrante, punto_hidrante", "", "");
			// Keeps active meters joined to hydrants on the given intake.
			lista.SetWhere("contador_punto_hidrante.activo = true AND punto_hidrante.id_secundario_toma = " + idToma + " AND contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id ");
			if (lista.EjecutaSelect())
			{
				ContadorPuntoHidrante[] res = lista.LoadContadorPuntoHidrante();
				return res;
			}
			else
			{
				return lista.GetError();
			}
		}

		[SoapMethod(SoapAction = "uri:ContadorPuntoHidranteManager/GetContadoresRealesByToma")]
		public Object GetContadoresRealesByToma(string id_toma)
		{
			ListaContadorPuntoHidrante lista = new ListaContadorPuntoHidrante();
			long idToma;
			if (!long.TryParse(id_toma, out idToma))
			{
				return lista.GetError();
			}
			lista.SetFrom("contador_punto_hidrante, punto_hidrante", "", "");
			// Same as GetListaByToma plus punto_hidrante.contador = true, so only hydrants whose
			// contador column is true are kept.
			lista.SetWhere("punto_hidrante.contador = true AND contador_punto_hidrante.activo = true AND punto_hidrante.id_secundario_toma = " + idToma + " AND contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id ");
			if (lista.EjecutaSelect())
			{
				ContadorPuntoHidrante[] res = lista.LoadContadorPuntoHidrante();
				return res;
			}
			else
			{
				return lista.GetError();
			}
		}
		
		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/GetContadoresNivelUno")]
		public Object GetContadoresNivelUno()
		{
			_logger.Info("Entro en GetContadoresByUnidadGestion");
			ListaContadorPuntoHidrante lista = new ListaContadorPuntoHidrante();
			_logger.Info("Antes de construir query");
			// Joins meter to hydrant, hydrant to secundario_toma, then secundario_linea,
			// linea_hidraulica and unidad_gestion. It keeps active meters on contador hydrants
			// whose management unit has niveles_contadores = 1.
			lista.SetFrom("contador_punto_hidrante, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, unidad_gestion", "", "");
			string where = "punto_hidrante.contador = true AND contador_punto_hidrante.activo = true";
			where += " AND contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea";
			where += " AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id";
			where += " AND linea_hidraulica.id_unidad_gestion = unidad_gestion.id ";
			where += " AND unidad_gestion.niveles_contadores = 1";
			lista.SetWhere(where);
			if (lista.EjecutaSelect())
			{
				ContadorPuntoHidrante[] res = lista.LoadContadorPuntoHidrante();
				return res;
			}
			else
			{
				return lista.GetError();
			}
		}

		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/GetContadoresByUnidadGestion")]
		public Object GetContadoresByUnidadGestion(int idUnidadGestion)
		{
			_logger.Info("Entro en GetContadoresByUnidadGestion");
			ListaContadorPuntoHidrante lista = new ListaContadorPuntoHidrante();
			_logger.Info("Antes de construir query");
			// The same join chain as GetContadoresNivelUno, stopping at linea_hidraulica. The unit
			// is chosen by idUnidadGestion rather than by niveles_contadores.
			lista.SetFrom("contador_punto_hidrante, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica", "", "");
			string where = "punto_hidrante.contador = true AND contador_punto_hidrante.activo = true";
			where += " AND contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea";
			where += " AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id";
			where += " AND linea_hidraulica.id_unidad_gestion = " + idUnidadGestion;
			lista.SetWhere(where);
			if (lista.EjecutaSelect())
			{
				ContadorPuntoHidrante[] res = lista.LoadContadorPuntoHidrante();
				return res;
			}
			else
			{
				return lista.GetError();
			}
		}

		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/GetContadoresSinRecorrido")]
		public Object GetContadoresSinRecorrido()
		{
			_logger.Info("Entro en GetContadoresSinRecorrido");
			ListaContadorPuntoHidrante lista = new ListaContadorPuntoHidrante();
			_logger.Info("Antes de construir query");
			// The LEFT JOIN keeps every hydrant. When a hydrant has no rel_recorrido_hidrante row,
			// that row's id is null, so the "id is null" test keeps active meters whose hydrant
			// has no such link. An inner join would drop exactly those rows.
			lista.SetFrom("contador_punto_hidrante, punto_hidrante left join rel_recorrido_hidrante ON punto_hidrante.id = rel_recorrido_hidrante.id_pto_hidrante", "", "");
			string where = "contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id AND contador_punto_hidrante.activo = true AND rel_recorrido_hidrante.id is null";
			lista.SetWhere(where);
			if (lista.EjecutaSelect())
			{
				ContadorPuntoHidrante[] res = lista.LoadContadorPuntoHidrante();
				return res;
			}
			else
			{
				return lista.GetError();
			}
		}

		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/GetContadoresByLinea")]
		public Object GetContadoresByLinea(int idLinea)
		{
			_logger.Info("Entro en GetContadoresByLinea");
			ListaContadorPuntoHidrante lista = new ListaContadorPuntoHidrante();
			_logger.Info("Antes de construir query");
			// One level shorter than GetContadoresByUnidadGestion: it filters on
			// secundario_linea.id_linea_hidraulica directly.
			lista.SetFrom("contador_punto_hidrante, punto_hidrante, secundario_toma, secundario_linea", "", "");
			string where = "punto_hidrante.contador = true AND contador_punto_hidrante.activo = true";
			where += " AND contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea";
			where += " AND secundario_toma.id_secundario_linea = secundario_linea.id";
			where += " AND secundario_linea.id_linea_hidraulica = " + idLinea;
			lista.SetWhere(where);
			if (lista.EjecutaSelect())
			{
				ContadorPuntoHidrante[] res = lista.LoadContadorPuntoHidrante();
				return res;
			}
			else
			{
				return lista.GetError();
			}
		}


		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/GetContadoresByUsuario")]
		public Object GetContadoresByUsuario(int idUsuario, string tipo)
		{
			_logger.Info("Entro en GetContadoresByUsuario");
			ListaContadorPuntoHidrante lista = new ListaContadorPuntoHidrante();
			_logger.Info("Antes de construir query");
			// Joins meter to hydrant, hydrant to rel_hidrante_parcela, that to uso through
			// id_punto_hidrante, and uso to uso_activo. The inner join on uso_activo keeps only
			// uses that have a uso_activo row.
			lista.SetFrom("contador_punto_hidrante, punto_hidrante, rel_hidrante_parcela, uso, uso_activo", "", "");
			string where = "punto_hidrante.contador = true AND contador_punto_hidrante.activo = true";
			where += " AND contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id AND punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante";
			where += " AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante AND uso.id = uso_activo.id_uso";
			// tipo picks the uso column matched against idUsuario. "usuario_arrendatario" and
			// "usuario_gastos" pick their own columns, and any other value falls back to
			// id_usuario_agua, so tipo "x" with 7 yields uso.id_usuario_agua=7. tipo must be
			// non-null, since Equals is called on it.
			string wusuario = "uso.id_usuario_agua=";
			if (tipo.Equals("usuario_arrendatario")) wusuario = "uso.id_usuario_arrendatario=";
			else if (tipo.Equals("usuario_gastos")) wusuario = "uso.id_usuario_gastos=";
			where += " AND " + wusuario + idUsuario;
			lista.SetWhere(where);
			if (lista.EjecutaSelect())
			{
				ContadorPuntoHidrante[] res = lista.LoadContadorPuntoHidrante();
				return res;
			}
			else
			{
				return lista.GetError();
			}
		}

		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/GetContadoresByPuntoHidrante")]
		public Object GetContadoresByPuntoHidrante(int idPuntoHidrante)
		{
			_logger.Info("Entro en GetContadoresByPuntoHidrante");
			ListaContadorPuntoHidrante lista = new ListaContadorPuntoHidrante();
			_logger.Info("Antes de construir query");
			lista.SetFrom("contador_punto_hidrante, punto_hidrante", "", "");
			// No activo filter here, so past meters are included, newest installation first.
			string where = "punto_hidrante.contador = true ";
			where += " AND contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id ";
			where += " AND punto_hidrante.id = " + idPuntoHidrante;
			lista.SetWhere(where);
			lista.SetOrderBy("contador_punto_hidrante.fecha_instalacion desc");
			if (lista.EjecutaSelect())
			{
				ContadorPuntoHidrante[] res = lista.LoadContadorPuntoHidrante();
				return res;
			}
			else
			{
				return lista.GetError();
			}
		}

		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/GetNumeroContadoresByPuntoHidrante")]
		public int GetNumeroContadoresByPuntoHidrante(int idPuntoHidrante)
		{
			_logger.Info("Entro en GetNumeroContadoresByPuntoHidrante");
			CapaNegocioBase cnb = new CapaNegocioBase();
			_logger.Info("Antes de construir query");
			// A raw count query through the database layer. The count comes back under the key
			// read below, so editing the select text means editing that key as well.
			cnb.database.SetSelect("count(contador_punto_hidrante.id)");
			cnb.database.SetFrom("contador_punto_hidrante, punto_hidrante", "", "");
			cnb.database.SetWhere("punto_hidrante.contador = true AND contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id AND  punto_hidrante.id =" + idPuntoHidrante);
			ArrayList araySel = cnb.database.EjecutaSelect();
			// No rows yields 0. Otherwise LeerArray turns the result into a Hashtable and the
			// count text is parsed to int.
			if (araySel.Count > 0)
			{
				Hashtable hash = Utilidades.LeerArray(araySel);
				return Int32.Parse(hash["count_contador_punto_hidrante_id"].ToString());

			}
			return 0;

		}

		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/GetNumeroLecturasContadorActivoByPuntoHidrante")]
		public int GetNumeroLecturasContadorActivoByPuntoHidrante(int idPuntoHidrante)
		{
			CapaNegocioBase cnb = new CapaNegocioBase();
			_logger.Info("Antes de construir query");
			// Counts readings of meters on the hydrant whose activo is true, using the same join
			// as GetLecturasContadorActivoPuntoHidrante.
			cnb.database.SetSelect("count(lectura_punto_hidrante.id)");
			cnb.database.SetFrom("lectura_punto_hidrante,contador_punto_hidrante, punto_hidrante", "", "");
			cnb.database.SetWhere("lectura_punto_hidrante.id_contador_punto_hidrante = contador_punto_hidrante.id AND contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id AND id_punto_hidrante = " + idPuntoHidrante + " AND activo = true");
			ArrayList araySel = cnb.database.EjecutaSelect();
			if (araySel.Count > 0)
			{
				Hashtable hash = Utilidades.LeerArray(araySel);
				return Int32.Parse(hash["count_lectura_punto_hidrante_id"].ToString());

			}
			return 0;

		}

		[SoapMethod (SoapAction = "uri:ContadorPuntoHidranteManager/GetContadoresNoActivosByPuntoHidrante")]
		public Object GetContadorActivoByPuntoHidrante(int idPuntoHidrante)
		{
			_logger.Info("Entro en GetContadoresByPuntoHidrante");
			ListaContadorPuntoHidrante lista = new ListaContadorPuntoHidrante();
			_logger.Info("Antes de construir query");
			lista.SetFrom("contador_punto_hidrante, punto_hidrante", "", "");
			// Unlike GetContadoresByPuntoHidrante, this keeps only activo meters and has no ORDER
			// BY. The result is still an array, which may be empty or hold more than one entry.
			string where = "punto_hidrante.contador = true AND contador_punto_hidrante.activo = true";
			where += " AND contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id ";
			where += " AND punto_hidrante.id = " + idPuntoHidrante;
			lista.SetWhere(where);
			if (lista.EjecutaSelect())
			{
				ContadorPuntoHidrante[] res = lista.LoadContadorPuntoHidrante();
				return res;
			}
			else
			{
				return lista.GetError();
			}
		}
	
		[SoapMethod(SoapAction = "uri:ContadorPuntoHidranteManager/AddLectura")]
		public Object AddLectura(
			string id_contador,
			string lectura
		)
		{
			ContadorPuntoHidrante contadorPuntoHidrante=new  ContadorPuntoHidrante();
			// int.Parse throws FormatException on a non-numeric id_contador. An id that doesn't
			// load returns GetError() with nothing changed.
			if (contadorPuntoHidrante.LoadContadorPuntoHidrante(int.Parse(id_contador)))
			{
				// Today's reading, when GetLecturaHoy finds one, is overwritten. Otherwise a new
				// reading is added and stamped DateTime.Now.
				LecturaPuntoHidrante lecturaPuntoHidrante = contadorPuntoHidrante.GetLecturaHoy();
				if(lecturaPuntoHidrante==null)
				{
					lecturaPuntoHidrante=contadorPuntoHidrante.AddLectura();
					lecturaPuntoHidrante.SetFecha(DateTime.Now);
				}
				
				// An empty lectura leaves the reading's value as it is, so the call only creates
				// or touches today's reading.
				if(lectura.Length>0)
				{
					lecturaPuntoHidrante.SetLecturaContador(int.Parse(lectura));
				}
				// Only the meter is saved here. The reading is returned after that save and gets
				// no save of its own in this method.
				if (contadorPuntoHidrante.SaveContadorPuntoHidrante())
				{
					return lecturaPuntoHidrante;
				}
			}
			return contadorPuntoHidrante.GetError();
		}
		
		/// <summary>
		/// Same flow as the two-argument AddLectura, but with a date given by the caller and parsed
		/// es-ES after the meter loads.
		/// </summary>
		[SoapMethod(SoapAction = "uri:ContadorPuntoHidranteManager/AddLectura")]
		public Object AddLectura(
			string id_contador,
			string lectura,
			string fechaNuevaLectura
		)
		{
			ContadorPuntoHidrante contadorPuntoHidrante=new  ContadorPuntoHidrante();
			if (contadorPuntoHidrante.LoadContadorPuntoHidrante(int.Parse(id_contador)))
			{
				IFormatProvider culture = new CultureInfo("es-ES", true);
				DateTime fechaNuevaLecturaT = DateTime.Parse(fechaNuevaLectura, culture,System.Globalization.DateTimeStyles.NoCurrentDateDefault);
				// The reading of that date is corrected; without one, a new reading is dated fechaNuevaLectura.
				LecturaPuntoHidrante lecturaPuntoHidrante = contadorPuntoHidrante.GetLectura(fechaNuevaLecturaT);
				// Only calendar days are compared. A reading found at 09:30 on the same day is
				// reused, but one from an earlier day (the 10th when the 15th is asked) leads to a
				// new reading dated the 15th. GetFecha() is read with .Value, so a found reading
				// must carry a date.
				if(lecturaPuntoHidrante==null || lecturaPuntoHidrante.GetFecha().Value.Date!=fechaNuevaLecturaT.Date)
				{
					lecturaPuntoHidrante=contadorPuntoHidrante.AddLectura();
					lecturaPuntoHidrante.SetFecha(fechaNuevaLecturaT);
				}
				
				if(lectura.Length>0)
				{
					lecturaPuntoHidrante.SetLecturaContador(int.Parse(lectura));
				}
				if (contadorPuntoHidrante.SaveContadorPuntoHidrante())
				{
					return lecturaPuntoHidrante;
				}
			}
			return contadorPuntoHidrante.GetError();
		}
		
	}
}
