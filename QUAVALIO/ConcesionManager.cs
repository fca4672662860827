/*
 * Serves concession records (water grants tied to uses, hydrants and users) through .NET Remoting
 * SOAP methods: loading, saving, copying, deleting, listing by filters, checking overlaps and
 * importing paid vouchers from an XML upload. Most methods build SQL text, hand it to
 * CapaNegocioBase, ListaConcesiones or ListaConcesionesAgrupadas, and map the rows back to
 * Concesion objects or plain lists. Writes that span several rows follow one fixed order: save the
 * concession, read its transaction number, save every use except the last with
 * SaveUsoPorConcesion, save the last with SaveUltimoUsoPorConcesion, then call EjecutaTransaccion,
 * or CancelaTransaccion on failure. No instance state is kept; the only shared member is the
 * static logger. Numeric filter values go through SqlNumero or SqlListaNumeros, and quoted text
 * goes through SqlTexto, before being spliced into SQL.
 */
using System;
using log4net;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using QUAVALIO;	



namespace QUAVALIO
{
    using System;

	using System.Collections;
	using System.Data;
	using log4net;

	/// <summary>
	/// Derives from MarshalByRefObject, so remote callers work through a proxy to one server-side
	/// instance, and the SOAP attributes set the namespace and actions the remoting layer
	/// publishes. Every method builds its own business objects, so calls share nothing but the
	/// logger.
	/// </summary>
	[System.Runtime.Remoting.Metadata.SoapType (XmlNamespace="uri:ConcesionManager")]
	public class ConcesionManager:MarshalByRefObject
	{
            /// <summary>
            /// Static and readonly, so every instance and every remote call writes to the same
            /// log4net logger, named ConcesionManager.
            /// </summary>
            private static readonly ILog _logger = LogManager.GetLogger("ConcesionManager");
		
		
		/// <summary>
		/// Constructor de la clase manejadora
		/// </summary>
		public ConcesionManager()
			{
			}


		/// <summary>
		/// Carga una concesión por su identificador
		/// </summary>
		/// <param name="id">Identificador de la concesión</param>
		/// <returns>La concesión cargada o el error producido</returns>
		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/LoadConcesion")]
		public System.Object LoadConcesion(int id)
		{
                    // The concession built here goes back to the caller on success. On failure its
                    // error object goes back instead, so callers must check the returned object's
                    // type before using it.
                    Concesion concesion = new Concesion();
                    if (concesion.LoadConcesion(id))
			return concesion;
                    return concesion.GetError();
		}

		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/GetSuperficieRegadaConcesiones")]
		public System.Array GetSuperficieRegadaConcesiones(string listaIdConcesiones)
		{
                    // Inner query takes DISTINCT rows of parcel plus agricultural and precarious
                    // surface, with missing surfaces counted as 0 by coalesce. If one parcel
                    // reaches the chosen concessions through two uses with equal surfaces, it
                    // counts once here.
                    String sql = "SELECT (SUM(agr) + sum(pre)) AS sumriego FROM (SELECT DISTINCT uso.id_parcela, coalesce(uso_agricola.superficie,0) AS agr, coalesce(uso_precario.superficie,0) AS pre";
                    sql = sql + " FROM rel_concesion_uso, uso left join uso_agricola ON uso.id = uso_agricola.id_uso left join uso_precario ON uso.id = uso_precario.id_uso";
                    // Only the numeric entries of listaIdConcesiones reach the IN list, so "3,x,5"
                    // becomes "3,5".
                    sql = sql + " WHERE rel_concesion_uso.id_uso = uso.id AND id_concesion in (" + SqlListaNumeros(listaIdConcesiones) + ") ORDER BY id_parcela) as sm";
                    String idcampo = "sumriego";

                    CapaNegocioBase concesionBase = new CapaNegocioBase();
                    // The second argument names the column that EjecutaSelect reads into each row
                    // Hashtable. The code then reads the total back under the key "sumriego".
                    ArrayList tabla = concesionBase.database.EjecutaSelect(sql, idcampo);
                    double rcpest = 0;
                    // The total is taken only when exactly one row comes back; any other count
                    // leaves it at 0.
                    if (tabla.Count == 1)
                    {
                        Hashtable resu = (Hashtable)tabla[0];
                        rcpest = Double.Parse(resu["sumriego"].ToString());
                    }


                    // Same sum, but DISTINCT is over concession and use id. The parcel counted
                    // once above counts twice here when reached through two different uses, for
                    // example 2.0 + 2.0 = 4.0 against 2.0 in the first total.
                    sql = " SELECT(SUM(agr) + sum(pre)) AS sumriego FROM (SELECT DISTINCT rel_concesion_uso.id_concesion, uso.id, coalesce(uso_agricola.superficie, 0) AS agr, coalesce(uso_precario.superficie, 0) AS pre";
                    sql = sql + " FROM rel_concesion_uso, uso left join uso_agricola ON uso.id = uso_agricola.id_uso left join uso_precario ON uso.id = uso_precario.id_uso";
                    sql = sql + " WHERE rel_concesion_uso.id_uso = uso.id AND id_concesion in (" + SqlListaNumeros(listaIdConcesiones) + ")) AS sm";
                    idcampo = "sumriego";
                    concesionBase = new CapaNegocioBase();
                    tabla = concesionBase.database.EjecutaSelect(sql, idcampo);
                    double riegototal = 0;
                    if (tabla.Count == 1)
                    {
                        Hashtable resu = (Hashtable)tabla[0];
                        riegototal = Double.Parse(resu["sumriego"].ToString());
                    }

                    // Position 0 holds the per-parcel total and position 1 holds the per-use
                    // total; callers read them by index.
                    double[] values = {rcpest,riegototal};
                    return values;

   		}

		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/GetIdAgrupado")]
		public int GetIdAgrupado()
		{
			// Only the aggregate expression is selected from the concession table; the result row
			// is read back under the key "max_concesion_idagrupada".
			String sql = "max(concesion.idagrupada)";
			String from = " concesion";
			// Starts at 1 so the first group gets id 1 when no row comes back.
			int id = 1;

			CapaNegocioBase a = new CapaNegocioBase();
			a.database.SetSelect(sql);
			a.database.SetFrom(from,"","");
			_logger.Info("Antes de Ejecutar select");
			ArrayList lista = a.database.EjecutaSelect();
			if (lista.Count > 0)
			{
				_logger.Debug("Entro en el IF");
				Hashtable tabla = Utilidades.LeerArray(lista);
				// The as int? conversion succeeds only for a boxed int. A null maximum, or a value
				// boxed as any other type, falls back to 0 and gives 1; a maximum of 7 gives 8.
				id = ((tabla["max_concesion_idagrupada"] as int?) ?? 0)+1;
				_logger.Debug("Devuelvo el Valor "+id.ToString());
			}
			return id;
		}

		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/GetListaByIdGroup")]
		public Concesion[] GetListaByIdGroup(int IdGroup)
		{
                        // Newest usage start first, then the user's surnames and first name.
                        String orderby="concesion.fecha_inicio_uso desc, usuario.apellido1 , usuario.apellido2, usuario.nombre";
			String selectFields = "distinct concesion.id, concesion.caudal_concedido, concesion.hora_inicio_uso, concesion.hora_fin_uso, concesion.fecha ";
			selectFields+= ", concesion.fecha_inicio_uso, concesion.fecha_fin_uso, concesion.consumo_concedido, concesion.numero_vale, concesion.observaciones, concesion.servicio_riego";
			// The CASE turns the invoice reference into a flag: a missing or zero id_factura
			// becomes false, anything else true, returned under the alias id_factura.
			selectFields+= ",concesion.id_gasto_ha_riego, (CASE COALESCE(rel_concesion_uso.id_factura,0) WHEN 0 THEN false ELSE true END) as id_factura, usuario.apellido1, usuario.apellido2, usuario.nombre as nombre, linea_hidraulica.nombre as linea";
			// Nine tables joined in the WHERE below, so a concession appears only if each use has
			// a hydrant, secondary line and hydraulic line chain. Concessions lacking any link
			// drop out.
			String from = "concesion,rel_concesion_uso, uso, usuario, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica";
			String where;
			where = "concesion.id = rel_concesion_uso.id_concesion";
			where+= " AND rel_concesion_uso.id_uso = uso.id";
			where+= " AND uso.id_punto_hidrante=rel_hidrante_parcela.idhidranteparcela";
			where+= " AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
			where+= " AND punto_hidrante.id_secundario_toma= secundario_toma.id_secundario_linea";
			where+= " AND secundario_toma.id_secundario_linea =secundario_linea.id";
			where+= " AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id";
			where+= " AND uso.id_usuario_agua = usuario.id";
			where = where + " AND idagrupada = " + IdGroup.ToString();

            // The list object carries FROM, WHERE, SELECT and ORDER BY pieces. EjecutaSelect must
            // run before LoadConcesion turns the rows into Concesion objects.
            ListaConcesiones listaconsumos = new ListaConcesiones();
            
			listaconsumos.SetFrom(from,"","");

			// The join conditions always make the WHERE text non-empty, so SetWhere is always
			// called here.
			if (where.Length>0)
			{
                    		listaconsumos.SetWhere(where);
			}

			listaconsumos.SetSelect(selectFields);
			listaconsumos.SetOrderBy(orderby);

			listaconsumos.EjecutaSelect();
			// The cast assumes LoadConcesion returns a Concesion array for this list type.
			Concesion[] lista = (Concesion[] )listaconsumos.LoadConcesion();

			return lista;	

   		}

		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/GetListaByGroups")]
		public ConcesionAgrupada[] GetListaByGroups(String tipo_fecha, String fechaInicio, String fechaFin)
		{		
			// es-ES is used only to parse the incoming date strings. The SQL literals below come
			// from ToShortDateString, which formats with the thread's current culture.
			IFormatProvider culture = new CultureInfo("es-ES", true);
			String campo_inicio = "fecha_inicio_uso";
			String campo_fin = "fecha_fin_uso";
			String where = "";
			// Base condition restricting results to concessions that belong to a group. Every
			// filter appended below starts with " AND" so it joins onto this text.
			String where_final= "not (idagrupada is null)";

			// With "fecha_peticion" both range ends test the request date column. Any other value,
			// including empty, tests the usage start and end columns.
			if (tipo_fecha.Length>0 && tipo_fecha.Equals("fecha_peticion"))
			{
				campo_inicio = "fecha";
				campo_fin = "fecha";
			}


			// When both dates are given, a period OVERLAPS test is used, so concessions partly
			// inside the range match. With only one date, a single open-ended comparison is added.
			if (fechaInicio.ToString().Length>0 && fechaFin.ToString().Length > 0)
			{
				// NoCurrentDateDefault keeps a time-only string from picking up today's date; an
				// unparsable string throws FormatException before any query runs.
				DateTime fecini = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
				DateTime fecfin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);

				where = where + " AND ("+campo_inicio+","+campo_fin+") OVERLAPS"; 
				where = where + " ('" + fecini.ToShortDateString() + "'::date,'" + fecfin.ToShortDateString() + "'::date)";
			}
			else 
			{
				if (fechaInicio.ToString().Length>0)
				{
					DateTime fecini = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
					where = where + " AND "+campo_inicio+" >= "+Utilidades.DateTimeToDB(fecini);
				}
				if (fechaFin.ToString().Length>0)
				{
					DateTime fecfin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
					where = where + " AND "+campo_fin+" <= "+Utilidades.DateTimeToDB(fecfin);
				}
			}
			
			// where_final always starts with the grouping condition, so its length check below
			// always passes and SetWhere is always called.
			where_final = where_final + where;
			ListaConcesionesAgrupadas listaconsumos = new ListaConcesionesAgrupadas();
			if (where_final.Length>0)
                	{
                    		listaconsumos.SetWhere(where_final);
                	}
			listaconsumos.EjecutaSelect();
			// Rows load as ConcesionAgrupada objects, the grouped counterpart of the plain list
			// used elsewhere.
			ConcesionAgrupada[] lista = (ConcesionAgrupada[] )listaconsumos.LoadConcesion();

			return lista;	

   		}


		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/UpdateAgrupada")]
		public bool UpdateAgrupada(int IdAgrupada, int IdConcesion)
		{
			// Both values are ints turned to text, so nothing but digits and a sign reaches the
			// SQL.
			String atributos_string = "idagrupada = " + IdAgrupada.ToString();
			String where = " id = "+ IdConcesion.ToString();

			CapaNegocioBase a = new CapaNegocioBase();
			a.database.SetUpdate("concesion");
			a.database.SetModificaciones(atributos_string);
			a.database.SetWhere(where);
			int numReg = a.database.EjecutaUpdate();

			// Only -1 counts as failure. An update that matched no row still returns true.
			if (numReg == -1)
			{
				return false;
			}
			else
			{
				return true;
			}
		}


        	[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/SavePeticionToConcesion")]
		public bool SavePeticionToConcesion(Int32 idPeticion,String numeroVale)
		{
			// Turns a stored request into a concession and copies each of its uses, all under the
			// transaction number that the concession save produces.
			_logger.Info("Entro en SavePeticionToConcesion");
			Peticion peticion = new Peticion();
			_logger.Info("Cargando datos de la Peticion con ID "+idPeticion.ToString());

			// If the request cannot be loaded, nothing is written and the method falls through to
			// return false.
			if (peticion.LoadPeticion(idPeticion))
			{
				_logger.Info("Peticion Cargada Correctamente Grabando Concesion");
				// Reuses this class's SaveConcesion with the request's values. The hours are
				// passed as DateTime strings and parsed again there.
				Concesion concesion = (Concesion)this.SaveConcesion(peticion.GetCaudal().Value,peticion.GetConsumoTotal().Value,peticion.GetDateTimeHoraInicioUso().ToString(),peticion.GetDateTimeHoraFinUso().ToString(),peticion.GetFechaInicioUso(),peticion.GetFechaFinUso(),peticion.GetObservaciones(),peticion.GetFechaPeticion(),numeroVale,false);
				_logger.Info("Ejecutado Grabando Concesion " +Convert.ToString(concesion.GetId().Value));
				_logger.Info("Numero de Transaccion Generado al Grabar Concesion "+concesion.GetNumTransaccion().Value);
				ArrayList a = concesion.GetError().GetLista();
				if (a.Count > 0)
				{
					_logger.Info("Valor error? "+a[0].ToString());
				}

				// A concession without an id after the save means nothing further is written and
				// false is returned.
				if (concesion.GetId().HasValue)
				{
					_logger.Info("Recorrer Usos de la Peticion "+Convert.ToString(concesion.GetId().Value));
					RelPeticionUso[] listausos = peticion.GetUsosPorPeticion();

					int i;
					int numerousos = listausos.Length;
					int contador = 0;

					RelPeticionUso uso;
					_logger.Info("Numero de Usos "+numerousos.ToString());
					for(i=0;i<listausos.Length;i++) {
						uso = listausos[i];
						_logger.Info("Grabar el consumo repartido al uso " + Convert.ToString(uso.GetUso().GetId().Value));
						// contador tracks the loop position. Every use but the last goes through
						// SaveUsoPorConcesion; the last goes through SaveUltimoUsoPorConcesion,
						// which also checks the summed consumption. With three uses, positions 0
						// and 1 take the first branch and position 2 the second.
						if (contador < numerousos-1) {

						_logger.Info("Grabar uso para la concesion "+contador.ToString());
						// On the first failed save the method returns false at once, so later uses
						// stay unsaved and EjecutaTransaccion is not reached.
						if (!(SaveUsoPorConcesion(uso.GetDiasUso().Value, uso.GetHorasUso().Value, uso.GetConsumoTotal().Value, uso.GetUso().GetId().Value, concesion.GetId().Value, concesion.GetNumTransaccion().Value)))
						{
							return false;
						}

						} else {

						_logger.Info("Ultimo uso por grabar para la concesion");
						if (!(SaveUltimoUsoPorConcesion(uso.GetDiasUso().Value, uso.GetHorasUso().Value, uso.GetConsumoTotal().Value, uso.GetUso().GetId().Value, concesion.GetId().Value, concesion.GetNumTransaccion().Value)))
						{
							return false;
						}
						}

						contador++;
					}

					// Only a successful commit of the transaction returns true. With zero uses the
					// loop is skipped and the commit runs directly.
					if (EjecutaTransaccion(concesion.GetId().Value, concesion.GetNumTransaccion().Value))
						{
							return true;
						}
				}
			}
			// Reached when loading, saving or committing fails.
			return false;
		}




		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/SaveConcesionWithExtraParameters")]
		public System.Object SaveConcesionWithExtraParameters(Double caudalConcedido, Int32 consumoTotal, String horaInicioUso, String horaFinUso, String fechaInicioUso, String fechaFinUso, String observaciones, String fecha,String numeroVale,bool servicioRiego, bool noFestivo, bool riegoDiaCompleto)
		{
			_logger.Info("Entro en el Manager de SaveConcesion");
			Concesion concesion = new Concesion();
			_logger.Debug("Creada nueva Concesión");
			IFormatProvider culture = new CultureInfo("es-ES", true);
			_logger.Debug("cultura a español");
			_logger.Debug("Asigno las horas con el formato adecuado");
            
			// DateTimeOffset.Parse with es-ES reads the string, and .DateTime keeps its clock
			// value and drops the offset. An unparsable value throws before any setter runs.
			DateTime horaInicio = System.DateTimeOffset.Parse(horaInicioUso,culture).DateTime;
			DateTime horaFin = System.DateTimeOffset.Parse(horaFinUso,culture).DateTime;

			_logger.Debug("Asigno las fechas con el formato adecuado");

            DateTime fecFinUso = System.DateTimeOffset.Parse(fechaFinUso,culture).DateTime;
			DateTime fecInicioUso = System.DateTimeOffset.Parse(fechaInicioUso,culture).DateTime;
			DateTime fecha_ = System.DateTimeOffset.Parse(fecha,culture).DateTime;

			_logger.Debug("Preparando la inserción de Datos de Concesión");
			// The && chain stops at the first setter that returns false. The concession is then
			// not saved, and its error object, which holds the setter's complaint, is returned.
			if (concesion.SetCaudal(caudalConcedido) 
				&& concesion.SetConsumoTotal(consumoTotal)
				&& concesion.SetHoraInicioUso(horaInicio)
				&& concesion.SetHoraFinUso(horaFin)
				&& concesion.SetFechaInicioUso(fecInicioUso)
				&& concesion.SetFechaFinUso(fecFinUso)
				&& concesion.SetFechaFinUso(fecFinUso)
				&& concesion.SetObservaciones(observaciones)
				&& concesion.SetFechaPeticion (fecha_)
				&& concesion.SetNumeroVale (numeroVale)
				&& concesion.SetServicioRiego (servicioRiego)
				&& concesion.SetNoFestivo (noFestivo) 
				&& concesion.SetRiegoDiaCompleto (riegoDiaCompleto) )
			{
				_logger.Debug("Asignados y comprobados los datos de la Concesión");

				// Returns the saved concession, whose id and transaction number later use writes
				// need, or falls through to the error object.
				if (concesion.SaveConcesion())
				{
					_logger.Debug("Grabada correctamente la concesión");	
					return concesion;
				}
			}
			_logger.Debug("Error al grabar la concesión");
			// Callers tell success from failure by the returned type: Concesion or the error
			// object.
			return concesion.GetError();
   		}

        /// <summary>
        /// Same flow as SaveConcesionWithExtraParameters, without the holiday and whole-day flags,
        /// so those two setters are never called on this path.
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:ConcesionManager/SaveConcesion")]
        public System.Object SaveConcesion(Double caudalConcedido, Int32 consumoTotal, String horaInicioUso, String horaFinUso, String fechaInicioUso, String fechaFinUso, String observaciones, String fecha, String numeroVale, bool servicioRiego)
        {
            _logger.Info("Entro en el Manager de SaveConcesion");
            Concesion concesion = new Concesion();
            _logger.Debug("Creada nueva Concesión");
            IFormatProvider culture = new CultureInfo("es-ES", true);
            _logger.Debug("cultura a español");
            _logger.Debug("Asigno las horas con el formato adecuado");

            DateTime horaInicio = System.DateTimeOffset.Parse(horaInicioUso,culture).DateTime;
			DateTime horaFin = System.DateTimeOffset.Parse(horaFinUso,culture).DateTime;

            _logger.Debug("Asigno las fechas con el formato adecuado");

            DateTime fecFinUso = System.DateTimeOffset.Parse(fechaFinUso,culture).DateTime;
			DateTime fecInicioUso = System.DateTimeOffset.Parse(fechaInicioUso,culture).DateTime;
			DateTime fecha_ = System.DateTimeOffset.Parse(fecha,culture).DateTime;

            _logger.Debug("Preparando la inserción de Datos de Concesión");
            if (concesion.SetCaudal(caudalConcedido)
                && concesion.SetConsumoTotal(consumoTotal)
                && concesion.SetHoraInicioUso(horaInicio)
                && concesion.SetHoraFinUso(horaFin)
                && concesion.SetFechaInicioUso(fecInicioUso)
                && concesion.SetFechaFinUso(fecFinUso)
                && concesion.SetFechaFinUso(fecFinUso)
                && concesion.SetObservaciones(observaciones)
                && concesion.SetFechaPeticion(fecha_)
                && concesion.SetNumeroVale(numeroVale)
                && concesion.SetServicioRiego(servicioRiego))
            {
                _logger.Debug("Asignados y comprobados los datos de la Concesión");

                if (concesion.SaveConcesion())
                {
                    _logger.Debug("Grabada correctamente la concesión");
                    return concesion;
                }
            }
            _logger.Debug("Error al grabar la concesión");
            return concesion.GetError();
        }

		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/SaveUsoPorConcesion")]
 		public bool SaveUsoPorConcesion(Int32 diasUso, Double horasUso, Double consumoTotal,Int32 idUso, Int32 idConcesion,Int32 numTransaccion)
		{
			_logger.Info("Entro en SaveUsoPorConcesion");

            Concesion concesion = new Concesion();
			_logger.Debug("Asigno la transacción al objeto Concesión");
	    	// The transaction number is set before loading, so the use row is written under the
	    	// caller's transaction rather than a new one.
	    	concesion.SetNumTransaccion(numTransaccion);
			_logger.Debug("Cargo la concesión");
            // The load result is not checked; the save below runs on whatever the load left in the
            // object.
            concesion.LoadConcesion(idConcesion);
			_logger.Debug("Paso los datos al método del Objeto Concesion que graba los usos asignados de la concesion");
            // Used for every use except the last one of a concession. The last goes through
            // SaveUltimoUsoPorConcesion.
            return(concesion.SaveUsoPorConcesion(diasUso, horasUso, consumoTotal, idUso, idConcesion));
		}		

		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/SaveUltimoUsoPorConcesion")]
 		public bool SaveUltimoUsoPorConcesion(Int32 diasUso, Double horasUso, Double consumoTotal,Int32 idUso, Int32 idConcesion,Int32 numTransaccion)
		{
			// For the last use of a concession; callers in this class call it after all the other
			// uses are saved.
			_logger.Info("Entro en grabar ultimo uso por Concesion");
            Concesion concesion = new Concesion();
			_logger.Info("Añado Transaccion "+numTransaccion.ToString());
	    	concesion.SetNumTransaccion(numTransaccion);
			_logger.Info("Cargo concesion "+idConcesion.ToString());
            concesion.LoadConcesion(idConcesion);
			_logger.Info("Grabo uso por concesion en ultimo uso por concesion");
            // The save's own result is ignored here; success is judged only by the consumption
            // check that follows.
            concesion.SaveUsoPorConcesion(diasUso, horasUso, consumoTotal, idUso, idConcesion);
			_logger.Info("Antes de comprobar usos por concesion");
            // Returns the result of ComprobarConsumoUsosPorConcesion for the whole concession, run
            // once every use has been written.
            return(concesion.ComprobarConsumoUsosPorConcesion(idConcesion));
		}		
	
		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/UpdateUsoPorConcesion")]
 		public bool UpdateUsoPorConcesion(Int32 idRelConcesionUso, Int32 diasUso, Double horasUso, Double consumoTotal,Int32 idUso, Int32 idConcesion,Int32 numTransaccion)
		{
            // Update counterpart of SaveUsoPorConcesion: sets the transaction, loads the
            // concession, then changes one existing concession-use row by its id.
            Concesion concesion = new Concesion();
			concesion.SetNumTransaccion(numTransaccion);
            concesion.LoadConcesion(idConcesion);
            return(concesion.UpdateUsoPorConcesion(idRelConcesionUso, diasUso, horasUso, consumoTotal, idUso, idConcesion));
		}		

		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/UpdateUltimoUsoPorConcesion")]
 		public bool UpdateUltimoUsoPorConcesion(Int32 idRelConcesionUso, Int32 diasUso, Double horasUso, Double consumoTotal,Int32 idUso, Int32 idConcesion,Int32 numTransaccion)
		{
            Concesion concesion = new Concesion();
			concesion.SetNumTransaccion(numTransaccion);
	    	concesion.LoadConcesion(idConcesion);
            	// As in SaveUltimoUsoPorConcesion, the update result is dropped and the
            	// consumption check alone decides the return value.
            	concesion.UpdateUsoPorConcesion(idRelConcesionUso, diasUso, horasUso, consumoTotal, idUso, idConcesion);
            	return(concesion.ComprobarConsumoUsosPorConcesion(idConcesion));
		}		

		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/UpdateConcesion")]
		public System.Object UpdateConcesion(Int32 id, Double caudalConcedido, Int32 consumoTotal, String horaInicioUso, String horaFinUso, String fechaInicioUso, String fechaFinUso, String observaciones, String fecha,String numeroVale, bool servicioRiego)
		{

			Concesion concesion = new Concesion();
			concesion.LoadConcesion(id); // keeps the stored nofestivo and riego_todo_dia, which this method does not take
			IFormatProvider culture = new CultureInfo("es-ES", true);
			// Parsed with DateTime.Parse and NoCurrentDateDefault, not DateTimeOffset as in the
			// save methods, so time-only strings get the default date instead of today's.
			DateTime horaInicio = DateTime.Parse(horaInicioUso, culture, DateTimeStyles.NoCurrentDateDefault);
			DateTime horaFin = DateTime.Parse(horaFinUso, culture, DateTimeStyles.NoCurrentDateDefault);
			DateTime fecFinUso = DateTime.Parse(fechaFinUso, culture, DateTimeStyles.NoCurrentDateDefault);
			DateTime fecInicioUso = DateTime.Parse(fechaInicioUso, culture, DateTimeStyles.NoCurrentDateDefault);
			DateTime fecha_ = DateTime.Parse(fecha, culture, DateTimeStyles.NoCurrentDateDefault);

			// SetId comes first so the save that follows applies to the loaded record's id rather
			// than creating a new one.
			if (concesion.SetId(id)
				&& concesion.SetCaudal(caudalConcedido) 
				&& concesion.SetConsumoTotal(consumoTotal)
				&& concesion.SetHoraInicioUso(horaInicio)
				&& concesion.SetHoraFinUso(horaFin)
				&& concesion.SetFechaInicioUso(fecInicioUso)
				&& concesion.SetFechaFinUso(fecFinUso)
				&& concesion.SetFechaFinUso(fecFinUso)
				&& concesion.SetObservaciones(observaciones)
				&& concesion.SetFechaPeticion (fecha_)
				&& concesion.SetNumeroVale (numeroVale)
				&& concesion.SetServicioRiego (servicioRiego))
			{
					if (concesion.SaveConcesion())
					{
						return concesion;
					}
			}
			// Returned when a setter rejects a value or the save fails, just as in the save
			// methods.
			return concesion.GetError();
		}


		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/DeleteConcesion")]
		public bool DeleteConcesion(Int32 id)
		{
			Concesion concesion = new Concesion();
			
			// A concession that cannot be loaded is not deleted and gives false.
			if ( concesion.LoadConcesion(id) )
			{
				return concesion.DeleteConcesion();
			}
			else
			{
				return false;
			}
   		}


		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/DeleteConcesiones")]
		public bool DeleteConcesiones(String values)
		{
			_logger.Info("Entro en DeleteConcesiones");
            		_logger.Info("que llega a values "+ values.ToString());
			// Expects a comma-separated id list such as "4,9,12". Convert.ToInt32 throws
			// FormatException on an empty or non-numeric element, for example from a trailing
			// comma, and then nothing is deleted.
			String[] datos = values.Split(',');
			int[] id = new int[datos.Length];
			for (int index = 0; index < datos.Length; index++)
			{
				_logger.Debug("valor del elemento del indice pasado index " +index. ToString() + " valor "+datos[index]);
				id[index] = Convert.ToInt32(datos[index]);
			}
			Concesion item = new Concesion();
            
			// All ids go to one DeleteConcesiones call on a fresh Concesion, so the whole batch
			// succeeds or fails as one result.
			if (item.DeleteConcesiones(id))
			{
				return true;
			}
			else
			{
				return false;
			}
   		}

	[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/EjecutaTransaccion")]
		public bool EjecutaTransaccion(Int32 idConcesion,Int32 numTransaccion)
		{
            // Loads the concession so that EjecutaTransaccion runs with its data in place, then
            // commits the given transaction number.
            Concesion concesion = new Concesion();
	    concesion.LoadConcesion(idConcesion);
            return(concesion.EjecutaTransaccion(numTransaccion));
		}	

	[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/CancelaTransaccion")]
		public bool CancelaTransaccion(Int32 idConcesion,Int32 numTransaccion)
		{
            // Mirror of EjecutaTransaccion. ImportarValesWeb calls it when a use save or the
            // commit fails.
            Concesion concesion = new Concesion();
	    concesion.LoadConcesion(idConcesion);
            return(concesion.CancelaTransaccion(numTransaccion));
		}	

	[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/GetUsosPorConcesion")]
		public RelConcesionUso[] GetUsosPorConcesion(Int32 id)
		{
            // Both loads must run in this order: the concession first, then its use rows, before
            // GetUsosPorConcesion can return them.
            Concesion concesion = new Concesion();
	    concesion.LoadConcesion(id);
	    concesion.LoadUsosPorConcesion();
            return(concesion.GetUsosPorConcesion());
		}	
		
	[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/GetListaValesByUser")]
		public ArrayList GetListaValesByUser(String tipousuario)
		{
			   String fields = "distinct concesion.numero_vale";
			   String from = "usuario,uso,rel_concesion_uso,concesion";
			   String where = "concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND concesion.numero_vale <> '' AND not concesion.numero_vale is null AND ";
			   String where2 = "uso.id_usuario_agua = usuario.id";
			   // tipousuario picks the use column joined to the user: "usuario_arrendatario" and
			   // "usuario_gastos" pick their own columns, and any other value joins on
			   // id_usuario_agua.
			   if (tipousuario=="usuario_arrendatario") {
			         where2 = "uso.id_usuario_arrendatario = usuario.id";
			   } else if (tipousuario=="usuario_gastos") {
			         where2 = "uso.id_usuario_gastos = usuario.id";
			   }
			   where = where + where2;
			   
			   String orderby = "concesion.numero_vale DESC";
		
			   CapaNegocioBase a = new CapaNegocioBase();
			   a.database.SetSelect(fields);
			   a.database.SetFrom(from,"","");
			   a.database.SetWhere(where);
			   a.database.SetOrderBy(orderby);
			   
			   // DISTINCT keeps one entry per voucher number, ordered from highest to lowest as
			   // text. GetListaArray reshapes the raw rows before returning.
			   ArrayList lista = Utilidades.GetListaArray(a.database.EjecutaSelect());
			   return lista;
		}		

		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/GetListaValesUltimoByUser")]
		public ArrayList GetListaValesUltimoByUser(String tipousuario,String numeroVale)
		{
			   String fields = "distinct concesion.numero_vale";
			   String from = "usuario,uso,rel_concesion_uso,concesion";
			   
			   // Adds a lower bound on the voucher number with quotes doubled by SqlTexto. The
			   // comparison is on text, so "I9" sorts above "I100".
			   String where = "concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND concesion.numero_vale <> '' AND not concesion.numero_vale is null AND concesion.numero_vale >'"+SqlTexto(numeroVale)+"' AND ";
			   
			   String where2 = "uso.id_usuario_agua = usuario.id";
			   if (tipousuario=="usuario_arrendatario") {
			         where2 = "uso.id_usuario_arrendatario = usuario.id";
			   } else if (tipousuario=="usuario_gastos") {
			         where2 = "uso.id_usuario_gastos = usuario.id";
			   }
			   
			   where = where + where2;
			   
			   String orderby = "concesion.numero_vale DESC";
		
			   CapaNegocioBase a = new CapaNegocioBase();
			   a.database.SetSelect(fields);
			   a.database.SetFrom(from,"","");
			   a.database.SetWhere(where);
			   a.database.SetOrderBy(orderby);
			   
			   ArrayList lista = Utilidades.GetListaArray(a.database.EjecutaSelect());
			   return lista;
		}		
		
		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/GetLista")]
		public Concesion[] GetLista(String where)
		{
            ListaConcesiones listaconsumos = new ListaConcesiones();
			// The caller's text becomes the whole WHERE clause, and an empty string lists every
			// concession.
			if (where.Length>0)
            {
                listaconsumos.SetWhere(where);
            }
			listaconsumos.EjecutaSelect();
			Concesion[] lista = (Concesion[] )listaconsumos.LoadConcesion();

			return lista;	

   		}

	[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/GetListaByParameters")]
	public Concesion[] GetListaByParameters(String tipo_usuario,String id_usuario,String id_ug,String id_linea,String id_municipio,String id_parcela,String id_uso,String tipo_fecha,String fecha, String id_punto_hidrante, String fechaFin,String horaInicio,String horaFin,int facturadas,int paginaweb)
		{		
			_logger.Info("Entro en GetListaByParameters");

			String where_usuario="";
			String where_ug="";
			String where_linea="";
			String where_fecha="";
			String where_puntoHidrante="";
			String orderby="concesion.fecha_inicio_uso desc, usuario.apellido1 , usuario.apellido2, usuario.nombre";
			String selectFields = "distinct concesion.id, concesion.caudal_concedido, concesion.hora_inicio_uso, concesion.hora_fin_uso, concesion.fecha, concesion.nofestivo, concesion.riego_todo_dia ";
			selectFields+= ", concesion.fecha_inicio_uso, concesion.fecha_fin_uso, concesion.consumo_concedido, concesion.numero_vale, concesion.observaciones, concesion.servicio_riego";
			selectFields+= ",concesion.id_gasto_ha_riego, (CASE COALESCE(rel_concesion_uso.id_factura,0) WHEN 0 THEN false ELSE true END) as id_factura, usuario.id as idusuario, usuario.apellido1, usuario.apellido2, usuario.nombre as nombre, linea_hidraulica.nombre as linea";
			IFormatProvider culture = new CultureInfo("es-ES", true);

			// Only "usuario_arrendatario" and "usuario_agua" join the user table through a use
			// column. Any other value adds no user condition at all, leaving the usuario table
			// joined to no column.
			if (tipo_usuario == "usuario_arrendatario")
			{
		                if (id_usuario.Length > 0)
				   where_usuario = " AND uso.id_usuario_arrendatario = " + SqlNumero(id_usuario) + " AND uso.id_usuario_arrendatario = usuario.id";
		                else
					 where_usuario = " AND uso.id_usuario_arrendatario = usuario.id";
			}
			else if (tipo_usuario == "usuario_agua")
			{
			   _logger.Info("usuario agua");
		                if (id_usuario.Length > 0)
				   where_usuario = " AND uso.id_usuario_agua = " + SqlNumero(id_usuario) + " AND uso.id_usuario_agua = usuario.id";
		                else
					 where_usuario = " AND uso.id_usuario_agua = usuario.id";
			}
			else {
			   _logger.Info("no tengo where usuario");
			   where_usuario="";
			}	
			// Each optional filter is added only when its text is non-empty and starts with " AND"
			// so it can be concatenated after the fixed joins.
			if (id_ug.Length>0)
			{
   				where_ug = where_ug + " AND linea_hidraulica.id_unidad_gestion = " + SqlNumero(id_ug);
			}
			if (id_linea.Length>0)
			{
				where_linea = where_linea + " AND secundario_linea.id_linea_hidraulica = "+ SqlNumero(id_linea); 
			}
			String campo_inicio = "fecha_inicio_uso";
			String campo_fin = "fecha_fin_uso";


			// As in GetListaByGroups, "fecha_peticion" makes both range ends use the request date,
			// but that choice is ignored by the hour-based branch below.
			if (tipo_fecha.Length>0 && tipo_fecha.Equals("fecha_peticion"))
			{
				campo_inicio = "fecha";
				campo_fin = "fecha";
			}
                        where_fecha = "";

			// With both dates and both hours, the overlap test uses timestamps built from the
			// usage date plus hour columns. With both dates but missing hours, it uses dates on
			// the chosen columns. With one date, a single bound is added.
			if (fecha.ToString().Length > 0 && fechaFin.ToString().Length > 0)
			{
				DateTime fec = DateTime.Parse(fecha, culture, DateTimeStyles.NoCurrentDateDefault);
				DateTime fecfin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
				if (horaInicio.Length>0 && horaFin.Length>0)
				{
					DateTime horIni = DateTime.Parse(horaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
					DateTime horFin = DateTime.Parse(horaFin, culture, DateTimeStyles.NoCurrentDateDefault);
					where_fecha = where_fecha + " AND (fecha_inicio_uso + hora_inicio_uso,fecha_fin_uso + hora_fin_uso) OVERLAPS"; 
					where_fecha = where_fecha + " ('" + fec.ToShortDateString() + " " + horIni.ToShortTimeString() + "'::timestamp,'" + fecfin.ToShortDateString() + " " + horFin.ToShortTimeString() + "'::timestamp)";
				} 
				else 
				{
					where_fecha = where_fecha + " AND ("+campo_inicio+","+campo_fin+") OVERLAPS"; 
					where_fecha = where_fecha + " ('" + fec.ToShortDateString() + "'::date,'" + fecfin.ToShortDateString() + "'::date)";
				} 
			} else
				{  
					// A lone start date gives "column >= value" and a lone end date gives "column
					// <= value", both as literals from Utilidades.DateTimeToDB.
					if (fecha.ToString().Length > 0 )
				{	DateTime fecini = DateTime.Parse(fecha, culture, DateTimeStyles.NoCurrentDateDefault);
					where_fecha = where_fecha + " AND "+campo_inicio+" >= " + Utilidades.DateTimeToDB(fecini);
				}
				if (fechaFin.ToString().Length > 0)
				{
					DateTime fecfin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
					if (fechaFin.Length > 0) {
						where_fecha = where_fecha + " AND "+campo_fin+" <= " + Utilidades.DateTimeToDB(fecfin);
					}
				}
			}
			
		if (id_punto_hidrante.Length>0)
		{
			where_puntoHidrante = where_puntoHidrante + " AND punto_hidrante.id = "+SqlNumero(id_punto_hidrante);
		}
			
			String where_facturadas="";
			
			// facturadas 1 keeps invoiced rows, 0 keeps rows without an invoice, and any other
			// value, such as -1, applies no invoice filter.
			if (facturadas == 1)
			{
				where_facturadas=" AND rel_concesion_uso.id_factura > 0";
			}

			if (facturadas == 0)
			{
				where_facturadas=" AND rel_concesion_uso.id_factura is null";
			}
			
			String where_paginaweb= "";
			
			// paginaweb 1 keeps vouchers whose number starts with "I", 0 excludes them, and any
			// other value applies no filter.
			if (paginaweb == 1)
			{
				where_paginaweb=" AND numero_vale like 'I%'";
			}

			if (paginaweb == 0)
			{
				where_paginaweb=" AND  not(numero_vale like 'I%')";
			}

			String sqltablas = "concesion,rel_concesion_uso, uso, usuario, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica";
			String sqlwhere;
			sqlwhere = "concesion.id = rel_concesion_uso.id_concesion";
			sqlwhere+= " AND rel_concesion_uso.id_uso = uso.id";
			sqlwhere+= " AND uso.id_punto_hidrante=rel_hidrante_parcela.idhidranteparcela";
			sqlwhere+= " AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
			sqlwhere+= " AND punto_hidrante.id_secundario_toma= secundario_toma.id_secundario_linea";
			sqlwhere+= " AND secundario_toma.id_secundario_linea =secundario_linea.id";
			sqlwhere+= " AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id";
			// The optional pieces are appended in a fixed order after the join chain; each already
			// carries its leading " AND".
			sqlwhere = sqlwhere + where_usuario + where_ug + where_linea + where_fecha + where_puntoHidrante + where_facturadas + where_paginaweb;
			String sqlfrom = sqltablas;

            ListaConcesiones listaconsumos = new ListaConcesiones();
            
			listaconsumos.SetFrom(sqlfrom,"","");

			if (sqlwhere.Length>0)
			{
                    		listaconsumos.SetWhere(sqlwhere);
			}

			listaconsumos.SetSelect(selectFields);
			listaconsumos.SetOrderBy(orderby);

			listaconsumos.EjecutaSelect();
			// The fields selected include nofestivo and riego_todo_dia, which GetListaByGroupId
			// does not select.
			Concesion[] lista = (Concesion[] )listaconsumos.LoadConcesion();

			return lista;	

   		}

	
	/// <summary>
	/// Extends GetListaByParameters with municipality, cadastral polygon, parcel, subparcel and
	/// use-type filters, which need the extra parcela join added to the table list below.
	/// </summary>
	[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/GetListaByParametersExtend")]
	public Concesion[] GetListaByParametersExtend(String tipo_usuario,String id_usuario,String id_ug,String id_linea,String id_municipio,String poligono,String parcela,String subparcela,String tipo_uso,String tipo_fecha,String fecha, String id_punto_hidrante, String fechaFin,String horaInicio,String horaFin,int facturadas,int paginaweb)
		{		
			_logger.Info("Entro en GetListaByParametersExtend");

			String where_usuario="";
			String where_ug="";
			String where_linea="";
			String where_municipio="";
			String where_poligono="";
			String where_parcela="";
			String where_subparcela="";
			String where_tipo="";
			String where_fecha="";
			String where_puntoHidrante="";
			String orderby="concesion.fecha_inicio_uso desc, usuario.apellido1 , usuario.apellido2, usuario.nombre";
			String selectFields = "distinct concesion.id, concesion.caudal_concedido, concesion.hora_inicio_uso, concesion.hora_fin_uso, concesion.fecha, concesion.nofestivo, concesion.riego_todo_dia ";
			selectFields+= ", concesion.fecha_inicio_uso, concesion.fecha_fin_uso, concesion.consumo_concedido, concesion.numero_vale, concesion.observaciones, concesion.servicio_riego";
			selectFields+= ",concesion.id_gasto_ha_riego, (CASE COALESCE(rel_concesion_uso.id_factura,0) WHEN 0 THEN false ELSE true END) as id_factura, usuario.id as idusuario, usuario.apellido1, usuario.apellido2, usuario.nombre as nombre, linea_hidraulica.nombre as linea";

			IFormatProvider culture = new CultureInfo("es-ES", true);

			if (tipo_usuario == "usuario_arrendatario")
			{
		                if (id_usuario.Length > 0)
				   where_usuario = " AND uso.id_usuario_arrendatario = " + SqlNumero(id_usuario) + " AND uso.id_usuario_arrendatario = usuario.id";
		                else
					 where_usuario = " AND uso.id_usuario_arrendatario = usuario.id";
			}
			else if (tipo_usuario == "usuario_agua")
			{
			   _logger.Info("usuario agua");
		                if (id_usuario.Length > 0)
				   where_usuario = " AND uso.id_usuario_agua = " + SqlNumero(id_usuario) + " AND uso.id_usuario_agua = usuario.id";
		                else
					 where_usuario = " AND uso.id_usuario_agua = usuario.id";
			}
			else {
			   _logger.Info("no tengo where usuario");
			   where_usuario="";
			}	
			if (id_ug.Length>0)
			{
   				where_ug = where_ug + " AND linea_hidraulica.id_unidad_gestion = " + SqlNumero(id_ug);
			}
			if (id_linea.Length>0)
			{
				where_linea = where_linea + " AND secundario_linea.id_linea_hidraulica = "+ SqlNumero(id_linea); 
			}
			// Both the municipality and the cadastral filters rely on the parcela table, joined
			// through uso.id_parcela.
			if (id_municipio.Length>0)
			{
				where_municipio = " AND parcela.id_municipio = "+ SqlNumero(id_municipio); 
			}
			if (tipo_uso.Length>0)
			{
				// Use type is compared as quoted text after SqlTexto doubles any single quote.
				where_tipo =  " AND uso.tipo = '" + SqlTexto(tipo_uso) + "'";
			}			
			if (poligono.Length>0)
			{
				// Left-pads with zeros to three characters, so "7" becomes "007". Parcel pads to
				// five ("12" to "00012") and subparcel to four. An input longer than its width
				// gives a negative count, and the String constructor throws
				// ArgumentOutOfRangeException.
				where_poligono = " AND parcela.poligono = '" + new String('0',3-poligono.Length)+SqlTexto(poligono) + "'";
			}	
			if (parcela.Length>0)
			{
				where_parcela = " AND parcela.parcela = '" + new String('0',5-parcela.Length)+SqlTexto(parcela) + "'";
			}
			if (subparcela.Length>0)
			{
				where_subparcela = " AND parcela.subparcela = '" + new String('0',4-subparcela.Length)+SqlTexto(subparcela) + "'";
			}
			String campo_inicio = "fecha_inicio_uso";
			String campo_fin = "fecha_fin_uso";


			if (tipo_fecha.Length>0 && tipo_fecha.Equals("fecha_peticion"))
			{
				campo_inicio = "fecha";
				campo_fin = "fecha";
			}

                        where_fecha = "";

			if (fecha.ToString().Length > 0 && fechaFin.ToString().Length > 0)
			{
				DateTime fec = DateTime.Parse(fecha, culture, DateTimeStyles.NoCurrentDateDefault);
				DateTime fecfin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
				if (horaInicio.Length>0 && horaFin.Length>0)
				{
					DateTime horIni = DateTime.Parse(horaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
					DateTime horFin = DateTime.Parse(horaFin, culture, DateTimeStyles.NoCurrentDateDefault);
					where_fecha = where_fecha + " AND (fecha_inicio_uso + hora_inicio_uso,fecha_fin_uso + hora_fin_uso) OVERLAPS"; 
					where_fecha = where_fecha + " ('" + fec.ToShortDateString() + " " + horIni.ToShortTimeString() + "'::timestamp,'" + fecfin.ToShortDateString() + " " + horFin.ToShortTimeString() + "'::timestamp)";
				} 
				else 
				{
					where_fecha = where_fecha + " AND ("+campo_inicio+","+campo_fin+") OVERLAPS"; 
					where_fecha = where_fecha + " ('" + fec.ToShortDateString() + "'::date,'" + fecfin.ToShortDateString() + "'::date)";
				} 
			} else
				{  
					if (fecha.ToString().Length > 0 )
				{	DateTime fecini = DateTime.Parse(fecha, culture, DateTimeStyles.NoCurrentDateDefault);
					where_fecha = where_fecha + " AND "+campo_inicio+" >= " + Utilidades.DateTimeToDB(fecini);
				}
				if (fechaFin.ToString().Length > 0)
				{
					DateTime fecfin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
					if (fechaFin.Length > 0) {
						where_fecha = where_fecha + " AND "+campo_fin+" <= " + Utilidades.DateTimeToDB(fecfin);
					}
				}
			}
			if (id_punto_hidrante.Length>0)
			{
				where_puntoHidrante = where_puntoHidrante + " AND punto_hidrante.id = "+SqlNumero(id_punto_hidrante);
			}
			String where_facturadas="";
			
			if (facturadas == 1)
			{
				where_facturadas=" AND rel_concesion_uso.id_factura > 0";
			}

			if (facturadas == 0)
			{
				where_facturadas=" AND rel_concesion_uso.id_factura is null";
			}
			
			String where_paginaweb= "";
			
			if (paginaweb == 1)
			{
				where_paginaweb=" AND numero_vale like 'I%'";
			}

			if (paginaweb == 0)
			{
				where_paginaweb=" AND  not(numero_vale like 'I%')";
			}

			// Ten tables including parcela, so concessions whose use has no parcel row drop out of
			// this search but not of GetListaByParameters.
			String sqltablas = "concesion, rel_concesion_uso, uso, usuario, parcela, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica";
			String sqlwhere;
			sqlwhere = "concesion.id = rel_concesion_uso.id_concesion";
			sqlwhere+= " AND rel_concesion_uso.id_uso = uso.id";
			sqlwhere+= " AND uso.id_parcela = parcela.id";
			sqlwhere+= " AND uso.id_punto_hidrante=rel_hidrante_parcela.idhidranteparcela";
			sqlwhere+= " AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
			sqlwhere+= " AND punto_hidrante.id_secundario_toma= secundario_toma.id_secundario_linea";
			sqlwhere+= " AND secundario_toma.id_secundario_linea =secundario_linea.id";
			sqlwhere+= " AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id";
			// Same fixed filter order as the short version, with the parcel-based filters appended
			// last.
			sqlwhere = sqlwhere + where_usuario + where_ug + where_linea + where_fecha + where_puntoHidrante + where_facturadas + where_paginaweb + where_municipio + where_poligono +  where_parcela + where_subparcela + where_tipo;
			String sqlfrom = sqltablas;

            		ListaConcesiones listaconsumos = new ListaConcesiones();
            
			listaconsumos.SetFrom(sqlfrom,"","");

			if (sqlwhere.Length>0)
			{
                    		listaconsumos.SetWhere(sqlwhere);
			}

			listaconsumos.SetSelect(selectFields);
			listaconsumos.SetOrderBy(orderby);

			listaconsumos.EjecutaSelect();
			Concesion[] lista = (Concesion[] )listaconsumos.LoadConcesion();

			return lista;	

   		}
		
	[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/GetUsuarioByConcesion")]
	public System.Object GetUsuarioByConcesion(int idConcesion)
		{
		   CapaNegocioBase listUsuarios = new CapaNegocioBase();
		   // Each row gives the water user's id and a name made of first name and both surnames;
		   // in PostgreSQL a NULL part makes the whole concatenated name NULL.
		   listUsuarios.database.SetSelect("distinct uso.id_usuario_agua, usuario.nombre || ' ' || usuario.apellido1 || ' ' || usuario.apellido2 as usuario");
		   String from = "concesion, rel_concesion_uso, uso, usuario";
		   listUsuarios.database.SetFrom(from,"","");
		   String where = "concesion.id = rel_concesion_uso.id_concesion and rel_concesion_uso.id_uso = uso.id and uso.id_usuario_agua = usuario.id and concesion.id = "+ idConcesion;
		   listUsuarios.database.SetWhere(where);
		   ArrayList lista = listUsuarios.database.EjecutaSelect();
		   // Returns the raw row list from EjecutaSelect, one Hashtable per distinct user of the
		   // concession.
		   return lista;		
		}

	[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/GetHidranteByConcesion")]
	public System.Object GetHidranteByConcesion(int idConcesion)
		{
		   CapaNegocioBase listHidrantes = new CapaNegocioBase();
		   listHidrantes.database.SetSelect("distinct punto_hidrante.id");
		   String from = "concesion, rel_concesion_uso, uso, rel_hidrante_parcela, punto_hidrante";
		   listHidrantes.database.SetFrom(from,"","");
		   String where = "concesion.id = rel_concesion_uso.id_concesion and rel_concesion_uso.id_uso = uso.id and uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela and rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id and concesion.id = "+ idConcesion;
		   listHidrantes.database.SetWhere(where);
		   ArrayList lista = listHidrantes.database.EjecutaSelect();
		   // Only the first row's hydrant id is used, and the query has no ORDER BY, so which
		   // hydrant wins among several is not fixed. No rows leaves the id at 0.
		   int hidrante = 0;
		   if (lista.Count>0)
		   {
		   	Hashtable unica = (Hashtable)lista[0];
		   	hidrante = int.Parse(unica["id"].ToString());
		   }
		   // A PuntoHidrante is returned whether or not the load succeeds, so callers must check
		   // its contents.
		   PuntoHidrante p = new PuntoHidrante();
		   p.LoadPuntoHidrante(hidrante);
		   return p;			
		}

	[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/RepetirConcesionxDias")]
	public bool RepetirConcesionxDias(int idConcesion,int dias)
		{
			IFormatProvider culture = new CultureInfo("es-ES", true);
			RelConcesionUso[] listausos;
			Concesion concesion = new Concesion();
			
			// Copies a concession and its uses shifted by a number of days; each failed load falls
			// through to return false.
			if (concesion.LoadConcesion(idConcesion))
			{
				if (concesion.LoadUsosPorConcesion())
				{
					listausos = concesion.GetUsosPorConcesion();
					DateTime date1 = DateTime.Parse(concesion.GetFechaInicioUso(), culture, DateTimeStyles.NoCurrentDateDefault);
					DateTime date2 = DateTime.Parse(concesion.GetFechaFinUso(), culture, DateTimeStyles.NoCurrentDateDefault);
					// Both usage dates move by the same amount: dias 7 moves them a week later,
					// and a negative value moves them earlier.
					DateTime finale = date1.AddDays(dias);
					DateTime finale2 = date2.AddDays(dias);
					// Clearing the id makes SaveConcesion treat the object as a new record. The
					// request date is set to today, and flow, hours and other values stay as
					// loaded.
					concesion.SetId(null);
					concesion.SetFechaInicioUso(finale);
					concesion.SetFechaFinUso(finale2);
					concesion.SetFechaPeticion(DateTime.Today);

					if (concesion.SaveConcesion())
					{
						// The new concession's transaction number and id are read after the save
						// and used for every use copied below.
						Int32? idTransac = concesion.GetNumTransaccion();
						Int32? idConcesionSave = concesion.GetId();
	
						Int32? diasUso = 0;
						Double? horasUso = 0 ;
						Double? consumoTotal = 0 ;
						Int32? idUso = 0;
						int i = 0;
						for(i=0 ; i<listausos.Length;i++)
						{
							diasUso = listausos[i].GetDiasUso();
							horasUso = listausos[i].GetHorasUso();
							consumoTotal = listausos[i].GetConsumoTotal();
							idUso = listausos[i].GetUso().GetId();
							// The last use goes through this class's SaveUltimoUsoPorConcesion,
							// which also runs the consumption check. Earlier uses are saved
							// directly on the concession object holding the transaction.
							if (i==listausos.Length-1)
							{
								SaveUltimoUsoPorConcesion(diasUso.Value, horasUso.Value, consumoTotal.Value, idUso.Value, idConcesionSave.Value, idTransac.Value);
							}
							else
							{
					           			// The result of each use save is ignored; only the commit
					           			// below decides the return value.
					           			concesion.SaveUsoPorConcesion(diasUso, horasUso, consumoTotal, idUso, idConcesionSave);
							}
						}
						// Returns the commit result directly; no cancel is issued on failure here.
						if (EjecutaTransaccion(idConcesionSave.Value, idTransac.Value))
						{
							return true;
						}
						else
							return false;
					}
				}
			}
			return false;
		}
				
		
	[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/RepetirConcesion")]
	public System.Object RepetirConcesion(int idConcesion,int idPeticion,String fechaInicioUso, String fechaFinUso, int estadoObservaciones )
	{
		Concesion concesion = new Concesion();
		IFormatProvider culture = new CultureInfo("es-ES", true);
		DateTime fecFinUso = DateTime.Parse(fechaFinUso, culture, DateTimeStyles.NoCurrentDateDefault);
		DateTime fecInicioUso = DateTime.Parse(fechaInicioUso, culture, DateTimeStyles.NoCurrentDateDefault);
										
		if (concesion.LoadConcesion(idConcesion))
		{
			// Works like RepetirConcesionxDias but takes explicit new dates and copies only the
			// concession row, leaving its uses to RepetirUsosConcesion.
			concesion.SetId(null);
			concesion.SetFechaInicioUso(fecInicioUso);
			concesion.SetFechaFinUso(fecFinUso);
			concesion.SetFechaPeticion(DateTime.Today);
			// estadoObservaciones 0 clears the copied observations; any other value keeps the
			// original text.
			if (estadoObservaciones==0)
			{
				concesion.SetObservaciones("");
			}
 			// On success the returned concession carries the new id and transaction number that
 			// RepetirUsosConcesion needs, followed by EjecutaTransaccion.
 			if (concesion.SaveConcesion())
 			{
 				return concesion;
 			}

		}
		// Same return contract as the save methods: a Concesion on success, the error object
		// otherwise.
		return concesion.GetError();		
	}	
	/// <summary>
	/// Copies the uses of idConcesion onto idConcesionNueva under the given transaction without
	/// committing it, so the caller must call EjecutaTransaccion or CancelaTransaccion afterwards.
	/// </summary>
	[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/RepetirUsosConcesion")]
	public System.Object RepetirUsosConcesion(int idConcesion, int numTransaccion, int idConcesionNueva )
	{
		int? diasUso = 0;
		Double? horasUso = 0;
		Double? consumoTotal = 0;
		int? idUso = 0;
		Concesion concesion = new Concesion();

		if (concesion.LoadConcesion(idConcesion))
		{
			if (concesion.LoadUsosPorConcesion())
			{
				RelConcesionUso[] listausos = concesion.GetUsosPorConcesion();
				int i = 0;
				for(i=0 ; i<listausos.Length;i++)
				{
					diasUso = listausos[i].GetDiasUso();
					horasUso = listausos[i].GetHorasUso();
					consumoTotal = listausos[i].GetConsumoTotal();
					idUso = listausos[i].GetUso().GetId();
					// The last use goes through SaveUltimoUsoPorConcesion with its consumption
					// check; the others are saved on the loaded original, which carries the new
					// transaction number.
					if (i==listausos.Length-1)
					{
						SaveUltimoUsoPorConcesion(diasUso.Value, horasUso.Value, consumoTotal.Value, idUso.Value, idConcesionNueva, numTransaccion);
					}
					else
					{
						concesion.SetNumTransaccion(numTransaccion);
						concesion.SaveUsoPorConcesion(diasUso, horasUso, consumoTotal, idUso, idConcesionNueva);
					}
				}
				// Returns a boxed true once the loop ends, whatever the individual use saves
				// returned. With no uses, nothing is written and true is still returned.
				return true;
			}
		}
		return concesion.GetError();		
	}	
		
	/// <summary>
	/// Checks whether any concession on a hydrant overlaps the given period, using timestamps built
	/// from usage date plus hour on both sides.
	/// </summary>
	[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/ExisteConcesionHidrante")]
	public bool ExisteConcesionHidrante(int IdHidrante, String horaInicioUso, String horaFinUso, String fechaInicioUso, String fechaFinUso)
	{
			IFormatProvider culture = new CultureInfo("es-ES", true);
			_logger.Debug("cultura a español");
			_logger.Debug("Asigno las horas y fechas con el formato adecuado");
			DateTime horaInicio = DateTime.Parse(horaInicioUso, culture, DateTimeStyles.NoCurrentDateDefault);
			DateTime horaFin = DateTime.Parse(horaFinUso, culture, DateTimeStyles.NoCurrentDateDefault);
			DateTime fecFinUso = DateTime.Parse(fechaFinUso, culture, DateTimeStyles.NoCurrentDateDefault);
			DateTime fecInicioUso = DateTime.Parse(fechaInicioUso, culture, DateTimeStyles.NoCurrentDateDefault);
			
			String sqlfrom = "concesion, rel_concesion_uso, uso, rel_hidrante_parcela, punto_hidrante";
		        String sqlwhere = "concesion.id = rel_concesion_uso.id_concesion AND";
		        sqlwhere+= " rel_concesion_uso.id_uso = uso.id AND";
		        sqlwhere+= " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
		        sqlwhere+= " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
		        // IdHidrante is an int, so only its digits enter the SQL.
		        sqlwhere+= " punto_hidrante.id =" + IdHidrante.ToString() + " AND";
		        sqlwhere+= " (concesion.fecha_inicio_uso + concesion.hora_inicio_uso, concesion.fecha_fin_uso + concesion.hora_fin_uso) OVERLAPS";
		        sqlwhere = sqlwhere + " ('" + fecInicioUso.ToShortDateString() + " " + horaInicio.ToShortTimeString() + "'::timestamp,'" + fecFinUso.ToShortDateString() + " " + horaFin.ToShortTimeString() + "'::timestamp)";
		   
            		ListaConcesiones listaconsumos = new ListaConcesiones();
            
			listaconsumos.SetFrom(sqlfrom,"","");

		        listaconsumos.SetWhere(sqlwhere);
			
			listaconsumos.EjecutaSelect();
			Concesion[] lista = (Concesion[] )listaconsumos.LoadConcesion();

			// Any loaded row, even one, counts as a clash. A null list counts as none.
			if ( !(lista == null) && (lista.Length > 0) ) return true;
			else return false;
	}
	[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ConcesionManager/ExisteConcesionUsuario")]
	public bool ExisteConcesionUsuario(String arrayUsos, String horaInicioUso, String horaFinUso, String fechaInicioUso, String fechaFinUso)
	{
		// RemoveEmptyEntries skips empty pieces, so "5,,8," yields the two ids 5 and 8.
		String[] usos = arrayUsos.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
		IFormatProvider culture = new CultureInfo("es-ES", true);
		_logger.Debug("cultura a español");
		_logger.Debug("Usos "+arrayUsos);
		_logger.Debug("parametros "+ horaInicioUso + "-" + horaFinUso + "-" + fechaInicioUso + "-" + fechaFinUso);
		_logger.Debug("Asigno las horas y fechas con el formato adecuado");
		DateTime horaInicio = DateTime.Parse(horaInicioUso, culture, DateTimeStyles.NoCurrentDateDefault);
		DateTime horaFin = DateTime.Parse(horaFinUso, culture, DateTimeStyles.NoCurrentDateDefault);
		DateTime fecFinUso = DateTime.Parse(fechaFinUso, culture, DateTimeStyles.NoCurrentDateDefault);
		DateTime fecInicioUso = DateTime.Parse(fechaInicioUso, culture, DateTimeStyles.NoCurrentDateDefault);
		_logger.Debug("Asignodas las horas y fechas con el formato adecuado");
			
			String sqlfrom = "concesion, rel_concesion_uso";
		        String sqlwhere = "concesion.id = rel_concesion_uso.id_concesion AND";
		        sqlwhere+= "(";
		        String separator = "";
		        // Joins one equality per use id with OR inside parentheses: ids 5 and 8 give "(
		        // rel_concesion_uso.id_uso = 5 OR rel_concesion_uso.id_uso = 8)". A non-numeric id
		        // becomes "= NULL", which matches nothing.
		        foreach (string index in usos) {
		        	sqlwhere = sqlwhere + separator + " rel_concesion_uso.id_uso = " + SqlNumero(index);
		        	separator = " OR";
		        }
		        sqlwhere+= ") AND";
		        sqlwhere+= " (concesion.fecha_inicio_uso + concesion.hora_inicio_uso, concesion.fecha_fin_uso + concesion.hora_fin_uso) OVERLAPS";
		        // The period literals are built with ToShortDateString and ToShortTimeString, so
		        // their text follows the thread's current culture, and PostgreSQL must read that
		        // format as a timestamp.
		        sqlwhere = sqlwhere + " ('" + fecInicioUso.ToShortDateString() + " " + horaInicio.ToShortTimeString() + "'::timestamp,'" + fecFinUso.ToShortDateString() + " " + horaFin.ToShortTimeString() + "'::timestamp)";
		   
			_logger.Debug("Pido las concesiones "+sqlwhere);
            		ListaConcesiones listaconsumos = new ListaConcesiones();
            
			listaconsumos.SetFrom(sqlfrom,"","");

		        listaconsumos.SetWhere(sqlwhere);
			
			listaconsumos.EjecutaSelect();
			_logger.Debug("Ejecutado Select ");
			Concesion[] lista = (Concesion[] )listaconsumos.LoadConcesion();
			_logger.Debug("Comprobar resultado ");

			if ( !(lista == null) && (lista.Length > 0) ) return true;
			else return false;
	}
	/// <summary>
	/// Reads an uploaded voucher XML file and, for each paid voucher with no existing concession,
	/// creates a concession, splits its consumption over the user's uses at the named hydrant, and
	/// commits or cancels each voucher's transaction on its own. Returns a text summary.
	/// </summary>
	[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/ImportarValesWeb")]
	public string ImportarValesWeb(string filename)
	{
		System.Xml.Serialization.XmlSerializer reader = new System.Xml.Serialization.XmlSerializer(typeof(ValesXML));
		// The file name is appended directly to the upload path from Utilidades.GetPathUPLOAD.
		System.IO.StreamReader file = new System.IO.StreamReader(Utilidades.GetPathUPLOAD()+filename);
		ValesXML vales = new ValesXML();
		vales = (ValesXML)reader.Deserialize(file);
		String vales_nograbar ="";
		String vales_con_error ="";
		int total_grabados = 0;
		int vales_error = 0;
		int vales_ya_existen = 0;
		int vales_noPagados = 0;
		_logger.Debug("Cargados los vales vamos a ver los datos en el logger");
		
		// Each voucher lands in exactly one outcome: saved, not paid, already existing or error.
		// The counters feed the summary at the end.
		foreach (ValeXML v in vales.Items)
		{
			_logger.Debug("fecha "+v.fecha + " consumo " + v.tipo + " codigovale " + v.numero + " Hidrante " + v.nombre + " codigousuario " + v.codigousuario+ " pagado " + v.pagado);
			
			// Generar la concesión y repartir los usos
				if (v.pagado.Equals("1"))
				{
					Concesion c = new Concesion();
					// A voucher number that already has a concession is skipped and counted as
					// existing, so importing the same file again does not duplicate concessions.
					if (!c.LoadConcesionByVale(v.numero))
					{
						_logger.Debug("No existe concesion para el vale "+v.numero);
						// Buscar los usos que cumplen las condiciones del vale
						UsoManager usomanager = new UsoManager();
						// Fetches the uses for the hydrant name and water-user code. int.Parse
						// throws on a non-numeric user code, which ends the whole import.
						ArrayList usosPeticion = (ArrayList)usomanager.GetUsosPeticionByNombrePuntoHidranteAndCodigoUsuario(v.nombre,"usuario_agua",int.Parse(v.codigousuario));
						_logger.Debug("Numero de usos para el hidrante "+v.nombre+" y usuario "+v.codigousuario+" son "+ usosPeticion.Count);
						PuntoHidrante p = new PuntoHidrante();
						_logger.Debug("Recupero el pto hidrante");
						// A hydrant name that cannot be loaded counts the voucher as an error
						// without writing anything.
						if (p.LoadPuntoHidranteByName(v.nombre))
						{
						// Recuperamos la unidad de gestión para las horas de servicio
							_logger.Debug("Recupero la Unidad de Gestión");
							UnidadGestionManager gestionManager = new UnidadGestionManager();
							UnidadGestion unidad = (UnidadGestion)gestionManager.GetUnidadByPuntoHidrante(p.GetId().Value);
							
							// Grabamos la concesión
							_logger.Debug("Grabar la concesion Inicio");
							// The concession flow is the hydrant's maximum flow, and the voucher
							// type read as an int is the consumption granted.
							Double caudal = p.GetCaudalMaximo().Value;
							int tipo = int.Parse(v.tipo);
							String hini = unidad.GetHoraComienzo().Value.ToShortTimeString();
							String fecini = v.fecha;
							_logger.Debug("consumo vale "+tipo.ToString());
							String hfin="";
							String fecfin="";
							// In this branch the end hour comes from the unit's end time, and the
							// end date is the voucher date plus the unit's service hours, reduced
							// to a date.
							if (tipo == 8000 || tipo == 9000)	//si son 8000 o 9000 es servicio completo por ello sacamos horas directamente de la UG y fecha = fecini+n horas
							{
											hfin = unidad.GetHoraFin().Value.ToShortTimeString();
											// v.fecha is parsed here with the thread's current
											// culture, while SaveConcesion parses the same string
											// with es-ES.
											fecfin = (DateTime.Parse(v.fecha)).AddHours(unidad.GetHorasServicio().Value).ToShortDateString();
							}
							else
							{
									_logger.Debug("Paso a calcular horas CaudalConcesion "+caudal.ToString());	
									// Flow is scaled by 1000 and truncated to an int, so a flow
									// giving a value below 1 yields 0.
									int caudal_pto = (int)(caudal*1000);
									// Integer arithmetic: caudal_pto 30 gives (30/3)*250 = 2500.
									// For caudal_pto 2 the division truncates to 0, so the
									// fallback below computes (2*250)/3 = 166.
									int consumoDia = (caudal_pto/3)*250;
									if (consumoDia == 0)
									{
										consumoDia = (caudal_pto*250)/3;
									}
									// caudal_pto 0 leaves consumoDia at 0 in both forms. The
									// voucher is recorded as an error and skipped before any
									// division by zero.
									if (consumoDia == 0)
									{
										vales_nograbar = vales_nograbar + v.numero+"//";
										vales_error = vales_error + 1;
										continue;
									}
									_logger.Debug("ConsumoDia "+consumoDia.ToString());
									// Integer division truncates: tipo 5000 with consumoDia 2500
									// gives (5000*24)/2500 = 48 hours.
									int horas = (tipo*24)/consumoDia;
									_logger.Debug("Horas "+horas.ToString());
									DateTime fecha1 = DateTime.Parse(v.fecha);
									DateTime fecfin1 = fecha1.AddHours(horas);
									// The end hour is the unit's start hour plus the same hours,
									// so 08:00 plus 30 hours gives 14:00, while the end date moves
									// forward from the voucher date.
									DateTime fecfin2 = unidad.GetHoraComienzo().Value.AddHours(horas);
									fecfin = fecfin1.ToShortDateString();
									hfin = fecfin2.ToShortTimeString();
									_logger.Debug("Fecha fin "+fecfin+" Hora fin "+hfin);
							}
							String observaciones = "";
							String fecha_peticion = DateTime.Now.ToShortDateString();
							String numero_vale = v.numero;
							bool noFestivo = false;
								_logger.Debug("Grabar la concesion Llamada grabar");
	
							// The result is read with "as", so an error object from SaveConcesion
							// becomes null and is handled just below.
							Concesion concesion = this.SaveConcesion(caudal,tipo,hini,hfin,fecini,fecfin,observaciones,fecha_peticion,numero_vale,noFestivo) as Concesion;
							// A failed or id-less save counts as an error. No transaction is
							// cancelled here because no concession id is available.
							if (concesion == null || !concesion.GetId().HasValue)
							{
								vales_nograbar = vales_nograbar + v.numero+"//";
								vales_error = vales_error + 1;
								continue;
							}
							// Saca el reparto de cada uno y lo graba en todos salvo el último, que comprueba además el consumo total
							Dictionary<int,Dictionary<String,Object>> repartoUsos = this.RepartoSuperficie(tipo,usosPeticion,unidad);
							// The shares come back keyed by use id. With an empty share list,
							// repartoCorrecto starts false, so the transaction is cancelled below.
							int valoresReparto = repartoUsos.Count;
							int iteraciones = 0;
							bool repartoCorrecto = valoresReparto > 0;
							
							_logger.Debug("Paso a repartir la concesion en usos "+valoresReparto.ToString());
							foreach(KeyValuePair<int,Dictionary<String,Object>> idUso in repartoUsos)
							{
								Dictionary<String,Object> preparto = idUso.Value;
								iteraciones++;
								// iteraciones reaching the dictionary count marks the last entry,
								// which goes through SaveUltimoUsoPorConcesion; every earlier
								// entry goes through SaveUsoPorConcesion, matching the order used
								// in SavePeticionToConcesion.
								if (iteraciones == valoresReparto)
								{
									_logger.Debug("Reparto el ultimo uso "+preparto["idUso"].ToString());
									// The casts depend on RepartoSuperficie's types: "dias" stays
									// a boxed int 0, while "horas" and "consumo" are replaced by
									// doubles, so (int) and (double) unbox correctly.
									if (!SaveUltimoUsoPorConcesion((int)preparto["dias"],(double)preparto["horas"],(double)preparto["consumo"],(int)preparto["idUso"],concesion.GetId().Value,concesion.GetNumTransaccion().Value))
									{
										repartoCorrecto = false;
									}
								}
								else
								{
									_logger.Debug("Reparto uso "+preparto["idUso"].ToString());
									if (!SaveUsoPorConcesion((int)preparto["dias"],(double)preparto["horas"],(double)preparto["consumo"],(int)preparto["idUso"],concesion.GetId().Value,concesion.GetNumTransaccion().Value))
									{
										repartoCorrecto = false;
									}
								}
							}
							// Cerrar Transacción
							_logger.Debug("Cierro la transaccion");
							// Commits only if every use saved. Otherwise, or if the commit fails,
							// the concession's transaction is cancelled and the voucher counted as
							// an error.
							if (repartoCorrecto && this.EjecutaTransaccion(concesion.GetId().Value,concesion.GetNumTransaccion().Value))
							{
								total_grabados = total_grabados + 1;
							
								CadorManager cm = new CadorManager();
								// After a successful commit the new concession is handed to
								// CadorManager.addPeticionTomaCador.
								cm.addPeticionTomaCador(concesion.GetId().Value);
							}
							else
							{
								// Cancels with the same id and transaction number that the saves
								// used.
								this.CancelaTransaccion(concesion.GetId().Value,concesion.GetNumTransaccion().Value);
								vales_nograbar = vales_nograbar + v.numero+"//";
								vales_error = vales_error + 1;
							}
						} else {
							vales_nograbar = vales_nograbar + v.numero+"//";
							vales_error = vales_error + 1;
						}
					} else {
						_logger.Debug("Vale Existente");
						vales_ya_existen = vales_ya_existen + 1;
					}
				} else {
					// Only pagado equal to "1" is imported; unpaid voucher numbers are listed in
					// vales_con_error with "//" after each.
					vales_noPagados = vales_noPagados + 1;
					vales_con_error = vales_con_error + v.numero+"//";
				}
			
				
		}

		// The summary reports saved, unpaid with their numbers, error and existing counts, one per
		// line.
		String  respuesta = "Se han grabado bien "+total_grabados.ToString()+"\n";
		respuesta = respuesta + "Hay " + vales_noPagados.ToString() + " vales sin pagar que son " + vales_con_error+"\n";
		respuesta = respuesta + "Han dado error "+vales_error.ToString() + " vales \n";
		respuesta = respuesta + "Ya existen "+vales_ya_existen.ToString() + " vales";
		return respuesta;
	}
	
	/// <summary>
	/// Splits a voucher's consumption and the unit's service hours over the uses in proportion to
	/// each use's summed surface, rounded to two decimals, then puts any rounding difference on the
	/// first entry.
	/// </summary>
	private Dictionary<int,Dictionary<String,Object>> RepartoSuperficie(int consumoTotal,ArrayList arrayUsos,UnidadGestion unidad)
	{
		_logger.Debug("Entro en RepartoSuperficie");
		Double totalSuperficie = 0;
		Dictionary<int,Dictionary<String,Object>> dictUsos = new Dictionary<int,Dictionary<String,Object>>();
		_logger.Debug("Recorrer el array de Usos");
		// Each row must have numeric "id", "sup_ag", "sup_ga", "sup_in" and "sup_ur"; a missing or
		// non-numeric value throws.
		for (int i=0;i<arrayUsos.Count;i++)
		{
			Dictionary<String,Object> valoresUso = new Dictionary<String,Object>();
			Hashtable tablaUso = (Hashtable)arrayUsos[i];
			int idUso = int.Parse(tablaUso["id"].ToString());
			Double superficieAgricola = Double.Parse(tablaUso["sup_ag"].ToString());
			Double superficieGanado = Double.Parse(tablaUso["sup_ga"].ToString());
			Double superficieInd = Double.Parse(tablaUso["sup_in"].ToString());
			Double superficieUrb = Double.Parse(tablaUso["sup_ur"].ToString());
			_logger.Debug("Asignar superficies a repartir");
			// A use's share weight is the sum of its agricultural, livestock, industrial and urban
			// surfaces.
			Double superficie = superficieAgricola+superficieGanado+superficieInd+superficieUrb;
			totalSuperficie = totalSuperficie + superficie;
			valoresUso.Add("idUso",idUso);
			valoresUso.Add("superficie",superficie);
			// These start as boxed int 0. The second loop replaces "horas" and "consumo" with
			// doubles, and "dias" stays an int.
			valoresUso.Add("horas",0);
			valoresUso.Add("dias",0);
			valoresUso.Add("consumo",0);
			_logger.Debug("Agregar el uso al diccionario");
			// Dictionary.Add throws ArgumentException if the same use id appears twice in the
			// input.
			dictUsos.Add(idUso,valoresUso);
		}
		_logger.Debug("Iniciar el recorrido para repartir usos");
		Double totalConsumo = 0;
		Double totalHoras = 0;
		Dictionary<String,Object> valoresFinales = new Dictionary<String,Object>();
		bool ultima = false;
		foreach(KeyValuePair<int,Dictionary<String,Object>> idUso in dictUsos)
		{
			Dictionary<String,Object> valoresUso = idUso.Value;	
			// Guarda el primero para aplicarle los ajustes de redondeo
			if (!ultima)
			{
				// valoresFinales refers to the same inner dictionary as the first entry
				// enumerated, so the later adjustments change that entry in dictUsos.
				valoresFinales = valoresUso;
				ultima = true;
			}
			// Hago el reparto de las horas y sacar totales
			_logger.Debug("Repartir horas y consumo");
			// Hours share = service hours × surface / total, rounded to 2 decimals. With three
			// equal surfaces and 10 service hours, each gets 3.33.
			Double horasApuntar = Math.Round((unidad.GetHorasServicio().Value*(Double)valoresUso["superficie"])/totalSuperficie,2);
			totalHoras = totalHoras + horasApuntar;
			// Consumption is split the same way: 1000 over three equal surfaces gives 333.33 each,
			// totalling 999.99.
			Double consumoApuntar = Math.Round((consumoTotal*(Double)valoresUso["superficie"])/totalSuperficie,2);
			totalConsumo = totalConsumo + consumoApuntar;
			_logger.Debug("Asignar el reparto al uso");
			valoresUso["horas"] = horasApuntar;
			valoresUso["consumo"] = consumoApuntar;
		}
		
		// Empty when there were no uses; then nothing is adjusted and an empty dictionary is
		// returned.
		if (valoresFinales.Count > 0)
		{
			Double consumoTeorico = Double.Parse(consumoTotal.ToString());
			_logger.Debug("Hacer ajustes de consumo");
			// In the example, the difference 1000 − 999.99 = 0.01 goes to the first entry, making
			// its share 333.34 so the shares add up to the voucher consumption.
			if (totalConsumo != consumoTeorico)
			{
				Double ajuste = consumoTeorico - totalConsumo;
				valoresFinales["consumo"] = Math.Round((Double)valoresFinales["consumo"] + ajuste,2);
			}
			Double horasTeoricas = Double.Parse(unidad.GetHorasServicio().Value.ToString());
			_logger.Debug("Hacer ajustes de horas");
			// Hours are adjusted the same way: 10 − 9.99 = 0.01 brings the first entry to 3.34.
			if (totalHoras != horasTeoricas)
			{
				Double ajuste = horasTeoricas - totalHoras;
				valoresFinales["horas"] = Math.Round((Double)valoresFinales["horas"] + ajuste,2);
			}
		}
		_logger.Debug("Devolver los usos repartidos");
		return dictUsos;
	}

	/// <summary>
	/// Builds a per-user, per-concession watering extract for a date range, writes it as an XML
	/// file in the temp folder (with a quota section when cupo is positive) and returns only the
	/// file name.
	/// </summary>
	[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction="uri:ConcesionManager/ExportarExtractoRiegoWebXML")]
	public String ExportarExtractoRiegoWebXML(String tipo_usuario, String fecha_inicio, String fecha_fin,int cupo) {
		String where_usuario = "";
		// "arrendatario" joins users through the tenant column; "agua" and any other value join
		// through the water-user column.
		if (tipo_usuario == "arrendatario")
		{
		        where_usuario = " uso.id_usuario_arrendatario = usuario.id";
		}
		else if (tipo_usuario == "agua")
		{
		    _logger.Info("usuario agua");
		        where_usuario = " uso.id_usuario_agua = usuario.id";
		}
		else {
		   _logger.Info("no tengo where usuario");
		   where_usuario = " uso.id_usuario_agua = usuario.id";
		}
		IFormatProvider culture = new CultureInfo("es-ES", true);
		_logger.Debug("cultura a español");
		_logger.Debug("Asigno las horas y fechas con el formato adecuado");
		// Both dates must parse with es-ES, or FormatException ends the call before any query.
		DateTime fecFinUso = DateTime.Parse(fecha_fin, culture, DateTimeStyles.NoCurrentDateDefault);
		DateTime fecInicioUso = DateTime.Parse(fecha_inicio, culture, DateTimeStyles.NoCurrentDateDefault);
		String items = "SELECT usuario.id as idusuario,usuario.apellido1,usuario.apellido2,usuario.nombre,uso_cultivo.id_cultivo,unidad_gestion.nombre AS unidad,linea_hidraulica.id AS idlinea,linea_hidraulica.nombre AS nombrelinea,";
		items+= " sum(uso_agricola.superficie) as superficie,concesion.id as idconcesion, concesion.fecha, concesion.fecha_inicio_uso, concesion.fecha_fin_uso, concesion.hora_inicio_uso, concesion.hora_fin_uso,";
		items+= " sum(rel_concesion_uso.consumo_total) as consumo_concedido, sum(rel_concesion_uso.horas_uso) as horas, concesion.caudal_concedido";
		// The left join keeps uses with no concession, so every user with an agricultural use
		// appears even without concessions.
		items+= " FROM rel_hidrante_parcela,punto_hidrante,secundario_linea,linea_hidraulica,unidad_gestion,usuario,uso left join (rel_concesion_uso inner join concesion ON rel_concesion_uso.id_concesion = concesion.id) ON uso.id = rel_concesion_uso.id_uso";
		items+= " inner join (uso_agricola left join uso_cultivo on uso_agricola.id_uso = uso_cultivo.id_uso_agricola )on uso.id = uso_agricola.id_uso";
		items = items +  " WHERE " + where_usuario + " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
		items+= " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND linea_hidraulica.id_unidad_gestion = unidad_gestion.id";
		// The OR conditions let through rows whose concession lies in the range, before it, after
		// it or is missing. The range is applied in the loop below, which blanks out-of-range
		// concession fields but keeps the user row.
		items = items + " AND ((concesion.fecha_inicio_uso >= '"+fecInicioUso.ToShortDateString()+"' AND concesion.fecha_fin_uso <= '"+fecFinUso.ToShortDateString()+"' ) OR (concesion.fecha_inicio_uso is null)";
		items = items + " OR (concesion.fecha_inicio_uso < '" + fecInicioUso.ToShortDateString() + "') OR (concesion.fecha_fin_uso > '" + fecFinUso.ToShortDateString() +"'))";
		items+= " GROUP BY usuario.id, usuario.apellido1,usuario.apellido2,usuario.nombre, concesion.id, uso_cultivo.id_cultivo, unidad_gestion.nombre, linea_hidraulica.id, linea_hidraulica.nombre,";
		items+= " concesion.fecha, concesion.fecha_inicio_uso, concesion.fecha_fin_uso, concesion.hora_inicio_uso, concesion.hora_fin_uso, concesion.caudal_concedido";
		items+= " ORDER BY usuario.apellido1,usuario.apellido2,usuario.nombre";
		String campos =  "idusuario, apellido1, apellido2, nombre, id_cultivo, unidad, idlinea, nombrelinea, superficie, idconcesion, fecha, fecha_inicio_uso, fecha_fin_uso, hora_inicio_uso, hora_fin_uso, consumo_concedido, horas, caudal_concedido";
		CapaNegocioBase a = new CapaNegocioBase();
		// The second argument lists the column names EjecutaSelect reads from each row into its
		// Hashtable.
		ArrayList lista = a.database.EjecutaSelect(items,campos);
					
			List<concesion> resultado = new List<concesion>();
			// recorrer los ítems para ir ajustando los campos que queremos mostrar
			for (int i=0;i<lista.Count;i++)
			{
				Hashtable registro = (Hashtable)lista[i];
				concesion con = new concesion();
				// El if lo que hace es poner en blanco las que no entran en el rango pero necesitamos ver los usuarios
				if (registro["idconcesion"].ToString().Length > 0) {
					// A row with a concession id is checked against the range: it is kept only if
					// its start is not before the range start and its end is not after the range
					// end.
					DateTime fecinicon = DateTime.Parse(registro["fecha_inicio_uso"].ToString(), culture, DateTimeStyles.NoCurrentDateDefault);
					DateTime fecfincon = DateTime.Parse(registro["fecha_fin_uso"].ToString(), culture, DateTimeStyles.NoCurrentDateDefault);
					int fecdif = DateTime.Compare(fecinicon,fecInicioUso);
					int fecrestadif = DateTime.Compare(fecfincon,fecFinUso);
					if (!(fecdif < 0 || fecrestadif > 0))
					{
						con.Idconcesion = registro["idconcesion"].ToString();
						// Flow is scaled by 1000 and by 86400 as doubles, so a flow of 0.5 gives
						// l_s "500" and m3_24h "43200".
						con.l_s = ((double.Parse(registro["caudal_concedido"].ToString()))*1000).ToString();
						con.m3_24h = ((double.Parse(registro["caudal_concedido"].ToString()))*86400).ToString();
						DateTime fechaalta = DateTime.Parse(registro["fecha"].ToString(), culture, DateTimeStyles.NoCurrentDateDefault);
						DateTime horaini = DateTime.Parse(registro["hora_inicio_uso"].ToString(), culture, DateTimeStyles.NoCurrentDateDefault);
						DateTime horafin = DateTime.Parse(registro["hora_fin_uso"].ToString(), culture, DateTimeStyles.NoCurrentDateDefault);
						con.Fecha_concesion = fechaalta.ToShortDateString();
						con.Fechainiciouso = fecinicon.ToShortDateString();
						con.Fechafinuso = fecfincon.ToShortDateString();
						con.horainicio = horaini.ToShortTimeString();
						con.horafin = horafin.ToShortTimeString();
						con.consumo = registro["consumo_concedido"].ToString();
						con.horas = registro["horas"].ToString();
					}
					else
					{
						// Out-of-range concessions keep the user, line, crop, unit and surface
						// fields but show empty concession fields.
						con.Idconcesion = "";
						con.l_s = "";
						con.m3_24h = "";
						con.Fecha_concesion = "";
						con.Fechainiciouso = "";
						con.Fechafinuso = "";
						con.horainicio = "";
						con.horafin = "";
						con.consumo = "";
						con.horas = "";
					}
						
				}
				else
				{
						con.Idconcesion = "";
						con.l_s = "";
						con.m3_24h = "";
						con.Fecha_concesion = "";
						con.Fechainiciouso = "";
						con.Fechafinuso = "";
						con.horainicio = "";
						con.horafin = "";
						con.consumo = "";
						con.horas = "";
				}
				// Filled for every row whatever the range check decided.
				con.IdUsuario = registro["idusuario"].ToString();
				con.Usuario = registro["apellido1"].ToString() + " " + registro["apellido2"].ToString() + " " + registro["nombre"].ToString();
				con.Idlinea = registro["idlinea"].ToString();
				con.nombrelinea = registro["nombrelinea"].ToString();
				con.Cultivo = "";
				// An empty crop id leaves Cultivo empty; otherwise the crop name is looked up and
				// passed through a UTF-8 encode and decode before being stored.
				if (registro["id_cultivo"].ToString().Length > 0)
				{
					int id_cultivo = int.Parse(registro["id_cultivo"].ToString());
					NecesidadesHidricasManager necesidadesManager = new NecesidadesHidricasManager();
					byte[] nom_cult = System.Text.Encoding.UTF8.GetBytes(necesidadesManager.GetNombreCultivo(id_cultivo));
					con.Cultivo = System.Text.Encoding.UTF8.GetString(nom_cult);
				}
				con.nombre = registro["unidad"].ToString();
				con.superficie = registro["superficie"].ToString();
				resultado.Add(con);
			}
							
		// Without quota, the file is extractowebtotal.xml. With a positive cupo, both the name and
		// the path switch to extractowebcupo.xml.
		String nombre = "extractowebtotal.xml";
		String path = Utilidades.GetPathTmp()+"\\"+nombre;
		if (cupo > 0) {	//si hay cupo hacemos la interfaz con cupo, si no devolvemos solo la lista

			nombre = "extractowebcupo.xml";
			path = Utilidades.GetPathTmp()+"\\"+nombre;

			ListaConsumoTotalCuposWeb resultado_extractowebcupo = new ListaConsumoTotalCuposWeb();
			resultado_extractowebcupo.datos = resultado;

			// Passes the user join condition, not the user type, as the first argument, because
			// recuperarDatosCupoWEB splices it into its SQL.
			ArrayList cupo_total = recuperarDatosCupoWEB(where_usuario,fecha_inicio,fecha_fin);
			// recorrer los registros y generar usuarios con cupo
			for (int i=0;i<cupo_total.Count;i++)
			{
				Hashtable registro = (Hashtable)cupo_total[i];
				usuariocupo reg_cupo = new usuariocupo();
				reg_cupo.IdUsuario = registro["id"].ToString();
				reg_cupo.Superficie = registro["superficie"].ToString();
				double superf = double.Parse(registro["superficie"].ToString());
				// Consumption is the rounded concession total plus the rounded meter total, each 0
				// when the user has none.
				int consumido = int.Parse(registro["consumo_peticiones"].ToString()) + int.Parse(registro["consumo_contadores"].ToString());
				// Worked case: surface 2.5, peticiones 3000 and contadores 1000 give consumido
				// 4000 and consumption per surface round(4000/2.5) = 1600.
				int consu_vir = (int)Math.Round(consumido/superf,0);
				// Allowed total is surface × cupo truncated to an int: 2.5 × 2000 = 5000, leaving
				// 5000 − 4000 = 1000 available.
				int disponible_total = (int)(superf*(float)cupo);
				int disponible = disponible_total - consumido;
				// Per-surface remainder: cupo 2000 − 1600 = 400. It goes to Disponible, while the
				// total remainder goes to DisponibleTotal.
				int disponible_consumido = cupo - consu_vir;
				//se suman los traspasos obtenidos y se le restan lo que se han cedido a otro
				int traspasos = System.Convert.ToInt32(registro["agua_cupo_mas"].ToString()) - System.Convert.ToInt32(registro["agua_cupo_menos"].ToString());
				// Transfers are reported on their own and are not added to either remainder.
				reg_cupo.Consumo = consumido.ToString();
				reg_cupo.Consumido = consu_vir.ToString();
				reg_cupo.Disponible = disponible_consumido.ToString();
				reg_cupo.DisponibleTotal = disponible.ToString();
				reg_cupo.cupo = cupo.ToString();
				reg_cupo.traspasos = traspasos.ToString();
				resultado_extractowebcupo.datoscupo.Add(reg_cupo);
			}
			consumoCuposXML conswebcupo = new consumoCuposXML();
			conswebcupo.datos = resultado_extractowebcupo;
			// The quota variant serializes the list together with the quota rows through
			// consumoCuposXML to the quota path.
			conswebcupo.GenerateXmlSerialization(path);

		} else {
			ListaConsumoTotalWeb resultado_extractoweb = new ListaConsumoTotalWeb();
			resultado_extractoweb.datos = resultado;
			// The plain variant serializes only the concession list.
			resultado_extractoweb.GenerateXmlSerialization(path);
		}
		// Returns the bare file name; callers find the file in Utilidades.GetPathTmp().
		return nombre;
	}	
	/// <summary>
	/// Returns, per user, surface of active agricultural uses, quota transfers in and out, and
	/// rounded consumption from concessions and meters in the range. tipo_usuario must be a join
	/// condition such as " uso.id_usuario_agua = usuario.id".
	/// </summary>
	private ArrayList recuperarDatosCupoWEB(String tipo_usuario, String fechaInicio, String fechaFin)
	{
		_logger.Info("Entro recuperarDatosCupo");
		IFormatProvider culture = new CultureInfo("es-ES", true);
		String where_fecha_cons_contador = "";
		String where_fecha = "";
		// Without both dates, no date filter is applied to either consumption source.
		if (fechaInicio.ToString().Length > 0 && fechaFin.ToString().Length > 0)
		{
				DateTime fecinicio = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
				DateTime fecfin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
				
				where_fecha = where_fecha + " AND fecha_inicio_uso >='"+fecinicio.ToShortDateString()+"' AND fecha_inicio_uso <= '"+fecfin.ToShortDateString()+"'";
				// Concession consumption is filtered by usage start falling inside the range,
				// while meter readings must both start and end inside it.
				where_fecha_cons_contador = where_fecha_cons_contador + " AND fecha_inicio >='"+fecinicio.ToShortDateString()+"' AND fecha_fin <= '"+fecfin.ToShortDateString()+"'";
		}
		String items = "WITH superficie_usuario AS(SELECT usuario.id, usuario.apellido1, usuario.apellido2, usuario.nombre, usuario.agua_cupo_mas, usuario.agua_cupo_menos, sum(uso_agricola.superficie) as superficie";
		// Surface counts only uses that have a uso_activo row and an agricultural use row, summed
		// per user.
		items = items + " FROM usuario, uso_agricola, uso, uso_activo WHERE " + tipo_usuario + " AND uso.id = uso_activo.id_uso AND uso.id = uso_agricola.id_uso";
		items+= " GROUP BY usuario.id";
		items+= " ORDER BY usuario.apellido1, usuario.apellido2, usuario.nombre),";
		items+= " consumo_concesiones AS (SELECT usuario.id, sum(rel_concesion_uso.consumo_total) as consumo_concesion FROM uso INNER JOIN (rel_concesion_uso INNER JOIN concesion ON rel_concesion_uso.id_concesion = concesion.id ) ON uso.id = rel_concesion_uso.id_uso"; 
		// Both consumption sums count only uses whose tipo is 'Agrícola', each grouped by user id.
		items = items + " INNER JOIN usuario ON " + tipo_usuario + " WHERE uso.tipo='Agrícola'" + where_fecha;
		items+= " GROUP BY usuario.id),";
		items+= " consumo_contador AS (SELECT usuario.id, sum(consumo_uso_contador.volumen_consumo) as consumo_contadores FROM uso INNER JOIN consumo_uso_contador ON uso.id = consumo_uso_contador.id_uso";
		items = items + " INNER JOIN usuario ON " + tipo_usuario + " WHERE uso.tipo='Agrícola'" + where_fecha_cons_contador;
		items+= " GROUP BY usuario.id)";
		items+= " SELECT superficie_usuario.id, superficie_usuario.apellido1, superficie_usuario.apellido2, superficie_usuario.nombre, superficie_usuario.agua_cupo_mas, superficie_usuario.agua_cupo_menos,";
		// A user without concession or meter rows gets NULL from the left join, which COALESCE
		// turns into 0 before rounding to a whole number.
		items+= " superficie_usuario.superficie, ROUND(COALESCE(consumo_concesiones.consumo_concesion,consumo_concesiones.consumo_concesion,0),0) as consumo_peticiones,";
		items+= " ROUND(COALESCE(consumo_contador.consumo_contadores,consumo_contador.consumo_contadores,0),0) as consumo_contadores";
		// Left joins keep every user that has surface, even with no consumption; users without
		// surface are not returned.
		items+= " FROM superficie_usuario LEFT JOIN consumo_concesiones ON superficie_usuario.id = consumo_concesiones.id LEFT JOIN consumo_contador ON superficie_usuario.id = consumo_contador.id";
		items+= " ORDER BY superficie_usuario.apellido1, superficie_usuario.apellido2, superficie_usuario.nombre";
		String campos =  "id, apellido1, apellido2, nombre, agua_cupo_mas, agua_cupo_menos, superficie, consumo_peticiones, consumo_contadores";
		CapaNegocioBase a = new CapaNegocioBase();
		ArrayList lista = a.database.EjecutaSelect(items,campos);
		return lista;
	}

	/// <summary>
	/// Turns text into a SQL integer literal or the word NULL, so only digits and a sign reach the
	/// query.
	/// </summary>
	private static String SqlNumero(String valor)
	{
		long numero;
		// Invariant culture with NumberStyles.Integer accepts surrounding spaces and a leading
		// sign: " 12 " gives "12" and "-3" gives "-3", while "1.5", "abc" or null fail.
		if (long.TryParse(valor, NumberStyles.Integer, CultureInfo.InvariantCulture, out numero))
			return numero.ToString(CultureInfo.InvariantCulture);
		// NULL makes an equality filter match no row, so a bad id narrows a search to nothing
		// rather than dropping the filter.
		return "NULL";
	}

	/// <summary>
	/// Turns a comma-separated list into a clean SQL number list for IN clauses.
	/// </summary>
	private static String SqlListaNumeros(String valores)
	{
		// Null input gives an empty list.
		if (valores == null)
			return "";
		List<String> numeros = new List<String>();
		// Non-numeric pieces are dropped silently: "4, 7,x" gives "4,7", and an input with no
		// numbers gives "".
		foreach (String valor in valores.Split(','))
		{
			long numero;
			if (long.TryParse(valor, NumberStyles.Integer, CultureInfo.InvariantCulture, out numero))
				numeros.Add(numero.ToString(CultureInfo.InvariantCulture));
		}
		// Rebuilds the list with plain commas and no spaces.
		return String.Join(",", numeros.ToArray());
	}

	/// <summary>
	/// Prepares text for a single-quoted SQL literal; the caller supplies the surrounding quotes.
	/// </summary>
	private static String SqlTexto(String valor)
	{
		if (valor == null)
			return valor;
		// Each single quote is doubled, so a'b becomes a''b and stays inside the literal. A null
		// input is returned as null, which string concatenation treats as empty.
		return valor.Replace("'", "''");
	}
}
}
