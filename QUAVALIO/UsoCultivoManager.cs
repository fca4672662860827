/*
 * Exposes, through .NET Remoting with SOAP metadata, read, save, update and delete operations for
 * the cultivos attached to agricola or precario usos and for their monthly NH figures. Each entry
 * point that takes a tipo string works on the precario tables when it equals "Precario" and on the
 * agricola ones otherwise. The list methods build a filter string, hand it with an ordering to
 * ListaUsoCultivo or ListaRelUsoCultivoMesNH, run the select, and return either the loaded array
 * or the object from GetError. The single-record methods load, change and save entity objects in
 * the same way. The private helpers turn caller text into values placed inside those filter
 * strings.
 */
using System;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using log4net;
using QUAVALIO;

namespace QUAVALIO 
{
	/// <summary>
	/// Deriving from MarshalByRefObject makes remote callers reach this instance through a proxy
	/// rather than a serialized copy. The SoapType and SoapMethod attributes set the XML namespace
	/// and the SOAPAction value each method answers to.
	/// </summary>
	[SoapType(XmlNamespace="uri:UsoCultivoManager")]
	public class UsoCultivoManager : MarshalByRefObject
	{
		private static readonly ILog _logger = LogManager.GetLogger("UsoCultivoManager");
		
		public UsoCultivoManager()
		{}
		
		/// <summary>
		/// Dado el identificador de un uso, devuelve una lista en una cadena
		/// donde los cultivos estan separados por el caracter |
		/// </summary>
		/// <param name="id_uso">Identificador del uso</param>
		/// <param name="tipo">Tipo de cultivo (agricola o precario)</param>
		[SoapMethod(SoapAction="uri:UsoCultivoManager/GetStringCultivosUso")]
		public string GetStringCultivosUso(string id_uso, string tipo)
		{
			_logger.Info("Entro en GetListaCultivosUso");
			
			String cadena = "";
			String divisor = "";
			
			// Reads the array that GetLista loads for the same uso and tipo.
			UsoCultivo[] cultivos = (UsoCultivo[])GetLista(id_uso,tipo);
			// The divisor starts empty and becomes " | " after the first name, so there is no
			// leading separator: names A, B, C give "A | B | C".
			for (int i=0; i<cultivos.Length; i++)
			{
				cadena+=divisor+cultivos[i].GetNombreCultivo();
				divisor=" | ";
			}
			
			return cadena;
		}
		
		/// <summary>
		/// Recuperar los cultivos de un uso con fecha de siembra o nula.
		/// Además comprueba que el cultivo siembra en esa época del año
		/// </summary>
		/// <param name="id_uso">Identificador del uso</param>
		/// <param name="tipo">Tipo de cultivo (agricola o precario)</param>
		/// <param name="yearIni">Año de inicio del periodo</param>
		/// <param name="yearFin">Año de fin del periodo</param>
		/// <param name="fechaSiembra">Fecha de la que se toman el día y el mes</param>
		[SoapMethod(SoapAction="uri:UsoCultivoManager/GetListaByYear")]
		public Object GetListaByYear(string id_uso, string tipo, int yearIni, int yearFin, DateTime fechaSiembra)
		{
			_logger.Info("Entro en GetLista");
			ListaUsoCultivo lista;
			String where;
			String orderBy;
			// diaMes holds "dd-mm-", and each bound below appends a year to it, so both ends of
			// the range share the day and month of fechaSiembra. For example, day 5 and month 3
			// give "05-03-".
			String diaMes = createStringDiaYMes(fechaSiembra);
			
			// When both years are equal, the start moves back one year so the range still spans
			// twelve months. With both set to Y, it runs from that day and month of Y-1 to the
			// same day and month of Y.
			if(yearIni == yearFin) yearIni--;
			
			_logger.Debug("He creado ListaUsoCultivo");
			// Only the exact, case-sensitive text "Precario" selects the precario branch; any
			// other value takes the agricola branch, and a null tipo throws here.
			if(tipo.Equals("Precario"))
			{
				// The condition extends the list's default filter from GetWhere. It keeps rows of
				// this uso whose fecha_siembra is null or falls inside the range, and, for
				// id_cultivo 7 only, rows whose fecha_siembra falls on or before the end bound
				// with no lower limit.
				lista = new ListaUsoCultivo(true);
				where = lista.GetWhere();
				where = where + " AND id_uso_precario = "+SqlEntero(id_uso) + " " +
					"AND (uso_cultivo_precario.fecha_siembra is null OR" +
								" (uso_cultivo_precario.fecha_siembra >= '" + diaMes + yearIni.ToString() + "'" +
								" AND uso_cultivo_precario.fecha_siembra <= '" + diaMes + yearFin.ToString() + "')" +
								" OR (uso_cultivo_precario.fecha_siembra <= '"+ diaMes+yearFin.ToString()+"'" +
									" AND uso_cultivo_precario.id_cultivo = 7))";
				// Ordering by fecha_siembra and then id_cultivo gives a fixed sequence for rows
				// that share a date.
				orderBy = " uso_cultivo_precario.fecha_siembra, uso_cultivo_precario.id_cultivo";
				lista.SetWhere(where);
				lista.SetOrderBy(orderBy);
				_logger.Debug("Asigno el where con el identificador del uso "+id_uso);
				// On a failed select the caller receives the error object instead of an array, so
				// the Object result must be type-checked.
				if(lista.EjecutaSelect())
				{
					_logger.Debug("Select Ejecutado correctamente");
					UsoCultivoPrecario[] uso=lista.LoadUsoCultivoPrecario();
					_logger.Debug("Devuelvo los cultivos");
					return (Object)uso;
				}
				else
				{
					_logger.Debug("Devuelvo error en GetLista");
					return lista.GetError();
				}
			}
			else
			{
				// Same filter as the precario branch, written against the uso_cultivo table and
				// the id_uso_agricola column.
				lista = new ListaUsoCultivo(false);
				where = lista.GetWhere();
				where = where + " AND id_uso_agricola = "+SqlEntero(id_uso)
					+ " AND (uso_cultivo.fecha_siembra is null OR (uso_cultivo.fecha_siembra >= '"+diaMes + yearIni.ToString() + "'"
										+ " AND uso_cultivo.fecha_siembra <= '"+diaMes + yearFin.ToString()+"')"
					+ " OR (uso_cultivo.fecha_siembra <= '"+ diaMes + yearFin.ToString() +"'"
										+" AND uso_cultivo.id_cultivo = 7 ))";
				orderBy = " uso_cultivo.fecha_siembra, uso_cultivo.id_cultivo";				
				lista.SetWhere(where);
				lista.SetOrderBy(orderBy);
				_logger.Debug("Asigno el where con el identificador del uso "+id_uso);
			if(lista.EjecutaSelect())
				{
					_logger.Debug("Select Ejecutado correctamente");
					UsoCultivo[] uso=lista.LoadUsoCultivo();
					_logger.Debug("Devuelvo los cultivos");
					return (Object)uso;
				}
				else
				{
					_logger.Debug("Devuelvo error en GetLista");
					return lista.GetError();
				}
				
				
			}
		}
		
		/// <summary>
		/// Recuperar la lista de los usos precarios o agricolas segun el tipo seleccionado
		/// </summary>
		/// <param name="tipo">Tipo de uso (agricola o precario)</param>
		/// <returns>La lista de usos</returns>
		[SoapMethod(SoapAction="uri:UsoCultivoManager/GetListaByTipo")]
		public Object GetListaByTipo(string tipo)
		{
			_logger.Info("Entro en GetListaByTipo");
			ListaUsoCultivo lista;
			
			int year = DateTime.Now.Year - 1;
			
			_logger.Debug("He creado ListaUsoCultivo");
			if(tipo.Equals("Precario"))	
			{
				lista = new ListaUsoCultivo(true);
				// No condition is added, so only the list's default filter applies and the rows
				// come back ordered by fecha_siembra.
				lista.SetOrderBy("fecha_siembra");
				if(lista.EjecutaSelect())
				{
					_logger.Debug("Select Ejecutado correctamente");
					UsoCultivoPrecario[] uso=lista.LoadUsoCultivoPrecario();
					_logger.Debug("Devuelvo los cultivos");
					return (Object)uso;
				}
				else
				{
					_logger.Debug("Devuelvo error en GetLista");
					return lista.GetError();
				}
			}
			else
			{
				_logger.Debug("Else del uso agricola");
				lista = new ListaUsoCultivo(false);
				lista.SetOrderBy("fecha_siembra");
				_logger.Debug("Ejecuto select recuperar cultivos");
				if(lista.EjecutaSelect())
				{
					_logger.Debug("Select Ejecutado correctamente");
					UsoCultivo[] uso=lista.LoadUsoCultivo();
					_logger.Debug("Devuelvo los cultivos");
					return (Object)uso;
				}
				else
				{
					_logger.Debug("Devuelvo error en GetLista");
					return lista.GetError();
				}
			}
		}

		/// <summary>
		/// Recuperar la lista de elementos de nh mensuales dado 
		/// un identificador de uso de cultivo
		/// </summary>
		/// <param name="id_uso_cultivo">Identificador del uso de cultivo a recuperar</param>
		/// <param name="tipo">Tipo de cultivo (agricola o precario)</param>
		/// <returns>La lista de los datos de nh mensuales</returns>
		[SoapMethod(SoapAction="uri:UsoCultivoManager/GetListaMesNH")]
		public Object GetListaMesNH(int id_uso_cultivo, string tipo)
		{
			_logger.Debug("He creado ListaResUsoCultivoMesNH");
			ListaRelUsoCultivoMesNH lista;
			if(tipo.Equals("Precario"))	
			{
				lista = new ListaRelUsoCultivoMesNH(true);
				// id_uso_cultivo is an int, so concatenating it yields only digits and needs no
				// helper; rows come back ordered by id_mes_nh.
				lista.SetWhere("id_uso_cultivo_precario = "+id_uso_cultivo);
				lista.SetOrderBy("id_mes_nh");
				if(lista.EjecutaSelect())
				{
					_logger.Debug("Select Ejecutado correctamente");
					RelUsoCultivoPrecarioMesNH[] uso=lista.LoadRelUsoCultivoPrecarioMesNH();
					_logger.Debug("Devuelvo los cultivos");
					return (Object)uso;
				}
				else
				{
					_logger.Debug("Devuelvo error en GetLista");
					return lista.GetError();
				}
			}
			else
			{
				_logger.Debug("Else del uso agricola");
				lista = new ListaRelUsoCultivoMesNH(false);
				lista.SetWhere("id_uso_cultivo = "+id_uso_cultivo);
				lista.SetOrderBy("id_mes_nh");
				_logger.Debug("Ejecuto select recuperar cultivos");
				if(lista.EjecutaSelect())
				{
					_logger.Debug("Select Ejecutado correctamente");
					RelUsoCultivoAgricolaMesNH[] uso=lista.LoadRelUsoCultivoMesNH();
					_logger.Debug("Devuelvo los cultivos");
					return (Object)uso;
				}
				else
				{
					_logger.Debug("Devuelvo error en GetLista");
					return lista.GetError();
				}
			}
		}
		
		
		
		[SoapMethod(SoapAction="uri:UsoCultivoManager/GetLista")]
		public Object GetLista(string id_uso, string tipo)
		{
			_logger.Info("Entro en GetLista");
			ListaUsoCultivo lista;
			
			int year = DateTime.Now.Year - 1;
			
			_logger.Debug("He creado ListaUsoCultivo");
			String where;
			if(tipo.Equals("Precario"))	
			{
				// Only the uso id is appended to the default filter. Unlike GetListaByYear, no
				// date condition or ordering is set.
				lista = new ListaUsoCultivo(true);
				where = lista.GetWhere();
				where = where + " AND id_uso_precario = "+SqlEntero(id_uso);
				lista.SetWhere(where);
				_logger.Debug("Asigno el where con el identificador del uso "+id_uso);
				if(lista.EjecutaSelect())
				{
					_logger.Debug("Select Ejecutado correctamente");
					UsoCultivoPrecario[] uso=lista.LoadUsoCultivoPrecario();
					_logger.Debug("Devuelvo los cultivos");
					return (Object)uso;
				}
				else
				{
					_logger.Debug("Devuelvo error en GetLista");
					return lista.GetError();
				}
			}
			else
			{
				lista = new ListaUsoCultivo(false);
				where = lista.GetWhere();
				where = where + " AND id_uso_agricola = "+SqlEntero(id_uso);
				lista.SetWhere(where);
				_logger.Debug("Asigno el where con el identificador del uso "+id_uso);
				if(lista.EjecutaSelect())
				{
					_logger.Debug("Select Ejecutado correctamente");
					UsoCultivo[] uso=lista.LoadUsoCultivo();
					_logger.Debug("Devuelvo los cultivos");
					return (Object)uso;
				}
				else
				{
					_logger.Debug("Devuelvo error en GetLista");
					return lista.GetError();
				}
				
				
			}
		}
		
		
		[SoapMethod(SoapAction="uri:UsoCultivoManager/GetListaByFechaSiembra")]
		public Object GetListaByFechaSiembra(string id_uso, string tipo, string inicioSiembra)
		{
			_logger.Info("Entro en GetLista");
			ListaUsoCultivo lista;
			
			_logger.Debug("He creado ListaUsoCultivo");
			if(tipo.Equals("Precario"))	
			{
				lista = new ListaUsoCultivo(true);
				// SetWhere here replaces the filter outright instead of extending GetWhere's
				// default. It keeps rows with a null fecha_siembra or one greater than
				// inicioSiembra, which is placed as a quoted literal after SqlTexto doubles its
				// quotes.
				lista.SetWhere("id_uso_precario = "+SqlEntero(id_uso)
				               +" AND (uso_cultivo_precario.fecha_siembra is null OR uso_cultivo_precario.fecha_siembra > '"+SqlTexto(inicioSiembra)+"')");
				
				_logger.Debug("Asigno el where con el identificador del uso "+id_uso);
				if(lista.EjecutaSelect())
				{
					_logger.Debug("Select Ejecutado correctamente");
					UsoCultivoPrecario[] uso=lista.LoadUsoCultivoPrecario();
					_logger.Debug("Devuelvo los cultivos");
					return (Object)uso;
				}
				else
				{
					_logger.Debug("Devuelvo error en GetLista");
					return lista.GetError();
				}
			}
			else
			{
				lista = new ListaUsoCultivo(false);
				lista.SetWhere("id_uso_agricola = "+SqlEntero(id_uso)
				               +" AND (uso_cultivo.fecha_siembra is null OR uso_cultivo.fecha_siembra > '"+SqlTexto(inicioSiembra)+"')");
				
				_logger.Debug("Asigno el where con el identificador del uso "+id_uso);
				if(lista.EjecutaSelect())
				{
					_logger.Debug("Select Ejecutado correctamente");
					UsoCultivo[] uso=lista.LoadUsoCultivo();
					_logger.Debug("Devuelvo los cultivos");
					return (Object)uso;
				}
				else
				{
					_logger.Debug("Devuelvo error en GetLista");
					return lista.GetError();
				}
				
				
			}
		}
		
		
		
		[SoapMethod(SoapAction="uri:UsoCultivoManager/LoadUsoCultivoAgricola")]
		public Object LoadUsoCultivoAgricola(string id)
		{
			UsoCultivoAgricola uso = new UsoCultivoAgricola();
			// int.Parse throws on text that is not an integer, so a malformed id surfaces as an
			// exception rather than as an error object.
			if(uso.LoadUsoCultivoAgricola(new int?(int.Parse(id))))
				return (Object) uso;
			else
				return uso.GetError();
		}
		
		[SoapMethod(SoapAction="uri:UsoCultivoManager/LoadUsoCultivoPrecario")]
		public Object LoadUsoCultivoPrecario(string id)
		{
			UsoCultivoPrecario uso = new UsoCultivoPrecario();
			if(uso.LoadUsoCultivoPrecario(new int?(int.Parse(id))))
				return (Object) uso;
			else
				return uso.GetError();
		}
		
		[SoapMethod(SoapAction="uri:UsoCultivoManager/DeleteUsoCultivoAgricola")]
		public Object DeleteUsoCultivoAgricola(string id)
		{
			UsoCultivoAgricola uso = new UsoCultivoAgricola();
			// The record is loaded first, so a missing id returns the load error and no delete is
			// attempted. Otherwise the delete call's result is returned as is.
			if(uso.LoadUsoCultivoAgricola(new int?(int.Parse(id))))
			{
				return uso.DeleteUsoCultivoAgricola();
			}
			else
				return uso.GetError();
		}
		
		[SoapMethod(SoapAction="uri:UsoCultivoManager/DeleteUsoCultivoPrecario")]
		public Object DeleteUsoCultivoPrecario(string id)
		{
			UsoCultivoPrecario uso = new UsoCultivoPrecario();
			if(uso.LoadUsoCultivoPrecario(new int?(int.Parse(id))))
			{
				return uso.DeleteUsoCultivoPrecario();
			}
			else
				return uso.GetError();
		}
		
		[SoapMethod(SoapAction="uri:UsoCultivoManager/DeleteCultivosUsoAgricola")]
		public bool DeleteCultivosUsoAgricola(int idUso)
		{
			UsoCultivoAgricola uso = new UsoCultivoAgricola();
			
			// Nothing is loaded first. The entity only runs the delete of every cultivo linked to
			// uso idUso and returns its success flag.
			return uso.DeleteCultivosUsoAgricola(idUso);
		}
		
		[SoapMethod(SoapAction="uri:UsoCultivoManager/DeleteCultivosUsoPrecario")]
		public bool DeleteCultivosUsoPrecario(int idUso)
		{
			UsoCultivoPrecario uso = new UsoCultivoPrecario();
			
			return uso.DeleteCultivosUsoPrecario(idUso);
		}
		
		[SoapMethod(SoapAction="uri:UsoCultivoManager/UpdateUsoCultivoAgricola")]
		public Object UpdateUsoCultivoAgricola(string id, string idCultivo, string fechaSiembra)
		{
			// The es-ES culture makes DateTime.Parse read numeric dates day first, so "05/03" is
			// read as day 5 of month 3.
			IFormatProvider culture = new System.Globalization.CultureInfo("es-ES", true);
			_logger.Info("Entro en UpdateUsoCultivoAgricola");
			UsoCultivoAgricola uso = new UsoCultivoAgricola();
			_logger.Debug("Genero Nuevo UsoCultivoAgricola");
			// A fresh entity is filled from the arguments and saved; no existing row is loaded
			// beforehand.
			uso.SetUsoAgricola(new int?(int.Parse(id)));
			uso.SetIdCultivo(int.Parse(idCultivo));
			// An empty fechaSiembra leaves the date unset, and a null one throws on Length.
			// NoCurrentDateDefault makes a time-only string take day 1, month 1, year 1 instead of
			// today's date.
			if(fechaSiembra.Length >0)
			{
				DateTime fecha = DateTime.Parse(fechaSiembra,culture,System.Globalization.DateTimeStyles.NoCurrentDateDefault);
				uso.SetFechaSiembra(fecha);
			}
			_logger.Debug("Asignados los valores del cultivo y del uso");
			if(uso.SaveUsoCultivoAgricola())
			{
				_logger.Debug("Asignado el Cultivo en el uso lo devuelvo");
				return uso;
			}
			else
			{
				_logger.Debug("Error al guardar el uso");
				return uso.GetError();
			}
		}
		
		[SoapMethod(SoapAction="uri:UsoCultivoManager/UpdateUsoCultivoPrecario")]
		public Object UpdateUsoCultivoPrecario(string id, string idCultivo, string fechaSiembra)
		{
			// Mirrors UpdateUsoCultivoAgricola on the precario entity, with the same day-first
			// parsing and empty-date rule.
			IFormatProvider culture = new System.Globalization.CultureInfo("es-ES", true);
			_logger.Info("Entro en UpdateUsoCultivoPrecario");
			UsoCultivoPrecario uso = new UsoCultivoPrecario();
			_logger.Debug("Genero Nuevo UsoCultivoPrecario");
			uso.SetUsoPrecario(new int?(int.Parse(id)));
			uso.SetIdCultivo(int.Parse(idCultivo));
			if(fechaSiembra.Length >0)
			{
				DateTime fecha = DateTime.Parse(fechaSiembra,culture,System.Globalization.DateTimeStyles.NoCurrentDateDefault);
				uso.SetFechaSiembra(fecha);
			}
			_logger.Debug("Asignados los valores del cultivo y del uso");
			if(uso.SaveUsoCultivoPrecario())
			{
				_logger.Debug("Asignado el Cultivo en el uso lo devuelvo");
				return uso;
			}
			else
			{
				_logger.Debug("Error al guardar el uso");
				return uso.GetError();
			}
		}
		
		/// <summary>
		/// The SOAP action is named UpdateUsoCultivoAgricolaMesNH while the method is
		/// SaveUsoCultivoAgricolaMesNH; remote clients call it by the action name.
		/// </summary>
		[SoapMethod(SoapAction="uri:UsoCultivoManager/UpdateUsoCultivoAgricolaMesNH")]
		public bool SaveUsoCultivoAgricolaMesNH(int id_uso_cultivo, int id_mes,double precipitacion, double etc, double nhn, double nhb)
		{
			_logger.Info("Entro en SaveUsoCultivoAgricolaMesNH");
			RelUsoCultivoAgricolaMesNH resultadoNH = new RelUsoCultivoAgricolaMesNH();
			_logger.Debug("Genero Nuevo SaveUsoCultivoAgricolaMesNH");
			String where = "id_uso_cultivo = "+id_uso_cultivo 
						+ " AND id_mes_nh = "+id_mes;
			// Looking up the row for this uso cultivo and month first lets one call cover both
			// cases. When no row is found, the keys are set on the blank object. In both cases the
			// four values are then overwritten before saving.
			if(!resultadoNH.LoadRelUsoCultivoAgricolaMesNHByWhere(where))
			{
				// Los datos mensuales de nh no existen
				_logger.Debug("NO existen datos mensuales de nh se actualiza");
				resultadoNH.SetIdMesNH(id_mes);
				resultadoNH.SetUsoCultivoAgricola(new int?(id_uso_cultivo));
			}
			resultadoNH.SetPrecipitacion(precipitacion);
			resultadoNH.SetEtc(etc);
			resultadoNH.SetNHn(nhn);
			resultadoNH.SetNHb(nhb);
			_logger.Debug("Guardar los datos mensuales");
			return resultadoNH.SaveRelUsoCultivoAgricolaMesNH();
		}
		
		[SoapMethod(SoapAction="uri:UsoCultivoManager/SaveUsoCultivoPrecarioMesNH")]
		public bool SaveUsoCultivoPrecarioMesNH(int id_uso_cultivo, int id_mes, double precipitacion, double etc, double nhn, double nhb)
		{
			_logger.Info("Entro en SaveUsoCultivoPrecarioMesNH");
			RelUsoCultivoPrecarioMesNH resultadoNH = new RelUsoCultivoPrecarioMesNH();
			_logger.Debug("Genero Nuevo SaveUsoCultivoPrecarioMesNH");
			// Same lookup-then-save flow as the agricola version, keyed on id_uso_cultivo_precario
			// and id_mes_nh.
			String where = "id_uso_cultivo_precario = "+id_uso_cultivo 
						+ " AND id_mes_nh = "+id_mes;
			if(!resultadoNH.LoadRelUsoCultivoPrecarioMesNHByWhere(where))
			{
				// Los datos mensuales de nh no existen
				_logger.Debug("NO existen datos mensuales de nh se actualiza");
				resultadoNH.SetIdMesNH(id_mes);
				resultadoNH.SetUsoCultivoPrecario(new int?(id_uso_cultivo));
			}
			resultadoNH.SetPrecipitacion(precipitacion);
			resultadoNH.SetEtc(etc);
			resultadoNH.SetNHn(nhn);
			resultadoNH.SetNHb(nhb);
			_logger.Debug("Guardar los datos mensuales");
			return resultadoNH.SaveRelUsoCultivoPrecarioMesNH();
		}
		
		/// <summary>
		/// Pads day and month to two digits so that day 5 and month 11 give "05-11-", leaving
		/// GetListaByYear to append the year.
		/// </summary>
		private string createStringDiaYMes(DateTime fechaSiembra)
		{
			String dia = fechaSiembra.Day.ToString();
			String mes = fechaSiembra.Month.ToString();
			if(dia.Length==1)
			{
				dia = "0"+dia;
			}
			if(mes.Length==1)
			{
				mes = "0"+mes;
			}
			
			String diaYMes = dia+"-"+mes+"-";
			
			return diaYMes;
		}
		
		/// <summary>
		/// Text that int.TryParse accepts is rewritten as plain invariant digits, so " 42 " becomes
		/// "42". Anything else, including null, becomes the literal NULL, so the caller's raw text
		/// never enters the filter.
		/// </summary>
		private static string SqlEntero(string valor)
		{
			int numero;
			if(int.TryParse(valor, out numero))
				return numero.ToString(System.Globalization.CultureInfo.InvariantCulture);
			return "NULL";
		}
		
		/// <summary>
		/// Doubling each single quote keeps the value inside its quoted literal, so a'b becomes
		/// a''b; null gives an empty string.
		/// </summary>
		private static string SqlTexto(string valor)
		{
			if(valor == null)
				return "";
			return valor.Replace("'", "''");
		}
		
		/// <summary>
		/// Actualizar los cálculos de necesidades hidrícas de un cultivo agrícola
		/// </summary>
		[SoapMethod(SoapAction="uri:UsoCultivoManager/UpdateNHUsoCultivoAgricola")]
		public Object UpdateNHUsoCultivoAgricola(int id, double precipitacion, double etc, double nhn, double nhb)
		{
			IFormatProvider culture = new System.Globalization.CultureInfo("es-ES", true);
			_logger.Info("Entro en UpdateNHUsoCultivoAgricola");
			UsoCultivoAgricola uso = new UsoCultivoAgricola();
			// The fields are changed only after a successful load. A failed load and a failed
			// update both fall through to return the entity's error object.
			if(uso.LoadUsoCultivoAgricola(new int?(int.Parse(id.ToString()))))
			{
				uso.SetEtc(etc);
				uso.SetPrecipitacion(precipitacion);
				uso.SetNHn(nhn);
				uso.SetNHb(nhb);
				// FechaNH records when these NH figures were written, using the server's local
				// clock.
				uso.SetFechaNH(DateTime.Now);
				if(uso.UpdateNHUsoCultivoAgricola())
				{
					_logger.Debug("Asignado el Cultivo en el uso lo devuelvo");
					return uso;
				}
			}
			_logger.Debug("Error al guardar el uso");
			return uso.GetError();
		}
		
		/// <summary>
		/// Actualizar los datos de las necesidades hidricas de los cultivos
		/// sobre los usos precarios
		/// </summary>
		[SoapMethod(SoapAction="uri:UsoCultivoManager/UpdateNHUsoCultivoPrecario")]
		public Object UpdateNHUsoCultivoPrecario(int id, double precipitacion, double etc, double nhn, double nhb)
		{
			IFormatProvider culture = new System.Globalization.CultureInfo("es-ES", true);
			_logger.Info("Entro en UpdateNHUsoCultivoPrecario");
			UsoCultivoPrecario uso = new UsoCultivoPrecario();
			// Same load, set, time-stamp and update sequence as the agricola version, on the
			// precario entity.
			if(uso.LoadUsoCultivoPrecario(new int?(int.Parse(id.ToString()))))
			{
				uso.SetEtc(etc);
				uso.SetPrecipitacion(precipitacion);
				uso.SetNHn(nhn);
				uso.SetNHb(nhb);
				uso.SetFechaNH(DateTime.Now);
				if(uso.UpdateNHUsoCultivoPrecario())
				{
					_logger.Debug("Asignado el Cultivo en el uso lo devuelvo");
					return uso;
				}
			}
			_logger.Debug("Error al guardar el uso");
			return uso.GetError();
		}

	}
}
