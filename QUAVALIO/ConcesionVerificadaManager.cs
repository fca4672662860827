/*
 * Exposes SOAP-attributed, remotable operations for loading, saving, updating, deleting and
 * listing verified concessions and their uses. Each public method creates a new
 * ConcesionVerificada or list object, loads or fills it, and passes the work to it. It returns the
 * entity, a boolean, or the object's error value. Date and time strings are parsed with the es-ES
 * culture before being set. The filtering methods build FROM and WHERE clauses as SQL text, with
 * numeric ids normalised by ValorNumerico. Transactional calls share a caller-supplied transaction
 * number: uses are saved under it, then EjecutaTransaccion or CancelaTransaccion is called with
 * that number, as VerificarBloqueConcesiones does for a whole block.
 */
using System;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using QUAVALIO;
using System.Globalization;


namespace QUAVALIO
{
	/// <summary>
	/// The class has no fields, so each remote call is independent of earlier ones. As a
	/// MarshalByRefObject, remote callers reach it through a proxy.
	/// </summary>
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:ConcesionVerificadaManager")]
	public class ConcesionVerificadaManager: MarshalByRefObject
	{
		/// <summary>
		/// Constructor de la clase ConcesionVerificadaManager.
		/// </summary>
		public ConcesionVerificadaManager()
		{

		}

		/// <summary>
		/// Permite cargar uan concesion.
		/// </summary>
		[SoapMethod(SoapAction="uri:ConcesionVerificadaManager/LoadConcesionVerificada")]
		public Object LoadConcesionVerificada(int? id)
		{
			// The return type is Object because the method returns either the loaded entity or
			// whatever GetError yields when loading fails, so callers must test the runtime type.
			ConcesionVerificada concesionVerificada = new ConcesionVerificada();
			if (concesionVerificada.LoadConcesionVerificada(id)){
				return concesionVerificada;
			}else{
				return concesionVerificada.GetError();
			}
		}
		
		/// <summary>
		/// Permite grabar los datos de una concesion verificada.
		/// </summary>
		[SoapMethod(SoapAction="uri:ConcesionVerificadaManager/SaveConcesionVerificada")]
		public Object SaveConcesionVerificada(double caudalConcedido, int consumoTotal, string horaInicioUso, string horaFinUso, string fechaInicioUso, string fechaFinUso, string observaciones, int idConcesion)
		{
			ConcesionVerificada concesionVerificada = new ConcesionVerificada();
			// es-ES parsing reads numeric dates in day/month/year order. With
			// NoCurrentDateDefault, a string holding only a time gets the date part 1/1/0001
			// instead of today. Parse throws on malformed or null input before any setter runs.
			IFormatProvider culture = new System.Globalization.CultureInfo("es-ES", true);
			DateTime HoraInicioUso = DateTime.Parse(horaInicioUso, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			DateTime HoraFinUso = DateTime.Parse(horaFinUso, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);	
			DateTime FechaFinUso = DateTime.Parse(fechaFinUso, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			DateTime FechaInicioUso = DateTime.Parse(fechaInicioUso, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			
			// The && chain short-circuits, so the first setter that returns false stops the
			// remaining setters and the save is skipped. The value returned below then comes from
			// GetError.
			Boolean resultado = ((concesionVerificada.SetCaudal(caudalConcedido) &&
			concesionVerificada.SetConsumoTotal(consumoTotal) &&
			concesionVerificada.SetHoraInicioUso(HoraInicioUso) &&
			concesionVerificada.SetHoraFinUso(HoraFinUso) &&
			concesionVerificada.SetFechaInicioUso(FechaInicioUso) &&
			concesionVerificada.SetFechaFinUso(FechaFinUso) &&
			concesionVerificada.SetFechaFinUso(FechaFinUso) &&
			concesionVerificada.SetObservaciones(observaciones)) && concesionVerificada.SetConcesion(idConcesion));

			// Saving happens only when every setter accepted its value. A failed save also falls
			// through to GetError.
			if (resultado){
				if (concesionVerificada.SaveConcesionVerificada()){
					return concesionVerificada;
				}					
			}
			return concesionVerificada.GetError();	
		}

		/// <summary>
		/// Permite grabar la relación entre concesión verificada y uso.
		/// </summary>
		[SoapMethod(SoapAction="uri:ConcesionVerificadaManager/SaveUsoPorConcesionVerificada")]
		public Boolean SaveUsoPorConcesionVerificada(int diasUso, double horasUso, double consumoTotal, int idUso, int idConcesionVerificada, int numTransaccion)
		{
			// The transaction number is set before loading, so the saved use is recorded under
			// that number until EjecutaTransaccion or CancelaTransaccion is called with it. The
			// result of the load is not examined; only the save result is returned.
			ConcesionVerificada concesion = new ConcesionVerificada();
			concesion.SetNumTransaccion(numTransaccion);
			concesion.LoadConcesionVerificada(idConcesionVerificada);
			return concesion.SaveUsoPorConcesionVerificada(diasUso, horasUso, consumoTotal, idUso, idConcesionVerificada);
		}
		
		/// <summary>
		/// Permite modificar la relación entre concesión verificada y uso.
		/// </summary>
		[SoapMethod(SoapAction="uri:ConcesionVerificadaManager/UpdateUsoPorConcesionVerificada")]
		public Boolean UpdateUsoPorConcesionVerificada(int? idRelConcesionVerificadaUso, int? diasUso, double? horasUso, double? consumoTotal, int? idUso, int? idConcesionVerificada, int? numTransaccion)
		{
			// Same sequence as the save variant, but with nullable arguments and the relation id,
			// which identifies the row to modify.
			ConcesionVerificada concesion = new ConcesionVerificada();
			concesion.SetNumTransaccion(numTransaccion);
			concesion.LoadConcesionVerificada(idConcesionVerificada);
			return concesion.UpdateUsoPorConcesionVerificada(idRelConcesionVerificadaUso, diasUso, horasUso, consumoTotal, idUso, idConcesionVerificada);
		}
		
		/// <summary>
		/// Permite grabar la relación entre concesión verificada y el último uso.
		/// </summary>
		[SoapMethod(SoapAction="uri:ConcesionVerificadaManager/SaveUltimoUsoPorConcesionVerificada")]
		public Boolean SaveUltimoUsoPorConcesionVerificada(int diasUso, double horasUso, double consumoTotal, int idUso, int idConcesionVerificada, int numTransaccion)
		{
			// Meant for the last use of a block. The save result is discarded, and the returned
			// value is only the outcome of the consumption check run over all uses saved for this
			// verified concession.
			ConcesionVerificada concesion = new ConcesionVerificada();
			concesion.SetNumTransaccion(numTransaccion);
			concesion.LoadConcesionVerificada(idConcesionVerificada);
			concesion.SaveUsoPorConcesionVerificada(diasUso, horasUso, consumoTotal, idUso, idConcesionVerificada);
			return concesion.ComprobarConsumoUsosPorConcesionVerificada(idConcesionVerificada);
		}
		
		/// <summary>
		/// Permite modificar un concesion verificada.
		/// </summary>
		[SoapMethod(SoapAction="uri:ConcesionVerificadaManager/UpdateConcesionVerificada")]
		public Object UpdateConcesionVerificada(int? id, double? caudalConcedido, int? consumoTotal, string horaInicioUso, string horaFinUso, string fechaInicioUso, string fechaFinUso, string observaciones, int? idConcesion, int? idFactura)
		{
			// Same flow as SaveConcesionVerificada, except that SetId is called first, so the
			// entity carries its existing id into SaveConcesionVerificada.
			ConcesionVerificada concesionVerificada = new ConcesionVerificada();
			IFormatProvider culture = new System.Globalization.CultureInfo("es-ES", true);
			DateTime HoraInicioUso = DateTime.Parse(horaInicioUso, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			DateTime HoraFinUso = DateTime.Parse(horaFinUso, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);	
			DateTime FechaFinUso = DateTime.Parse(fechaFinUso, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			DateTime FechaInicioUso = DateTime.Parse(fechaInicioUso, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			
			Boolean resultado = ((concesionVerificada.SetId(id) &&
			concesionVerificada.SetCaudal(caudalConcedido) &&
			concesionVerificada.SetConsumoTotal(consumoTotal) &&
			concesionVerificada.SetHoraInicioUso(HoraInicioUso) &&
			concesionVerificada.SetHoraFinUso(HoraFinUso) &&
			concesionVerificada.SetFechaInicioUso(FechaInicioUso) &&
			concesionVerificada.SetFechaFinUso(FechaFinUso) &&
			concesionVerificada.SetFechaFinUso(FechaFinUso) &&			
			concesionVerificada.SetObservaciones(observaciones)) && concesionVerificada.SetConcesion(idConcesion));
			
			if(resultado){
				if (concesionVerificada.SaveConcesionVerificada()){
					return concesionVerificada;
				}
			}
			return concesionVerificada.GetError();	
		}

		/// <summary>
		/// Permite borrar una concesion verificada.
		/// </summary>
		[SoapMethod(SoapAction="uri:ConcesionVerificadaManager/DeleteConcesionVerificada")]
		public Boolean DeleteConcesionVerificada(int? id)
		{
			// Deletion is attempted only after a successful load, so an id that does not load
			// returns false without touching storage.
			ConcesionVerificada concesionVerificada = new ConcesionVerificada();
			if(concesionVerificada.LoadConcesionVerificada(id)){
				return concesionVerificada.DeleteConcesionVerificada();
			} else{
			return false;
			}
		}
				
		/// <summary>
		/// Permite grabar en la base de datos la informacion transaccional.
		/// </summary>
		[SoapMethod(SoapAction="uri:ConcesionVerificadaManager/EjecutaTransaccion")]
		public Boolean EjecutaTransaccion(int idConcesionVerificada, int numTransaccion)
		{
			// Loads the verified concession first so the commit runs on an entity bound to that
			// id, then makes permanent the changes recorded under numTransaccion.
			ConcesionVerificada concesion = new ConcesionVerificada();
			concesion.LoadConcesionVerificada(idConcesionVerificada);
			return concesion.EjecutaTransaccion(numTransaccion);
		}
	
		/// <summary>
		/// Permite deshacer los cambios de informacion transaccional.
		/// </summary>
		[SoapMethod(SoapAction="uri:ConcesionVerificadaManager/CancelaTransaccion")]
		public Boolean CancelaTransaccion(int idConcesion, int numTransaccion)
		{
			// The id is passed to LoadConcesionVerificada, so it must be a verified-concession id,
			// as VerificarBloqueConcesiones supplies.
			ConcesionVerificada concesion = new ConcesionVerificada();
			concesion.LoadConcesionVerificada(idConcesion);
			return concesion.CancelaTransaccion(numTransaccion);
		}
		
		/// <summary>
		/// Permite recuperar la información de consumo de usos para la concesión verificada.
		/// </summary>
		[SoapMethod(SoapAction="uri:ConcesionVerificadaManager/GetUsosPorConcesionVerificada")]
		public RelConcesionVerificadaUso[] GetUsosPorConcesionVerificada(int id)
		{
			// Uses are read through the loaded entity, so an id that does not load yields whatever
			// GetUsosPorConcesionVerificada returns for an unloaded object.
			ConcesionVerificada concesion = new ConcesionVerificada();
			concesion.LoadConcesionVerificada(id);
			return concesion.GetUsosPorConcesionVerificada();
		}
		
		/// <summary>
		/// Devuelve la lista de objetos ConcesionVerificada que se encuentran en la base de datos.
		/// </summary>
		[SoapMethod(SoapAction="uri:ConcesionVerificadaManager/GetLista")]
		public ConcesionVerificada[] GetLista(string where)
		{
			ListaConcesionesVerificadas lista= new ListaConcesionesVerificadas();
			// An empty string leaves the list unfiltered; a non-empty one is handed over as raw
			// SQL condition text. A null where throws on Length.
			if(where.Length > 0){
				lista.SetWhere(where);
			}
			lista.EjecutaSelect();
			ConcesionVerificada[] concesiones = lista.LoadConcesionVerificada();
			return concesiones;
		}
		
				
		/// <summary>
		/// Devuelve la lista de concesiones aún no verificadas, filtradas por usuario y por rango de fechas.
		/// </summary>
		public Concesion[] GetBloqueConcesiones(string tipo_usuario, string id_usuario, string tipo_fecha, string fecha_inicial, string fecha_final)
		{
			// Each fragment begins with " AND " because it is appended after the fixed base
			// condition. For example, tipo_usuario "usuario_agua" with id_usuario "15" yields "...
			// AND rel_concesion_uso.id_uso = uso.id AND uso.id_usuario_agua = 15" and adds uso and
			// rel_concesion_uso to FROM.
			string where = "";
			string where_from = "";
			string tablafrom = "";
			
			IFormatProvider culture = new System.Globalization.CultureInfo("es-ES", true);
			
			if(id_usuario.Length >0){
				tablafrom=", uso, rel_concesion_uso";
				where=" AND rel_concesion_uso.id_concesion = concesion.id AND rel_concesion_uso.id_uso = uso.id AND ";
				if(tipo_usuario == "usuario_arrendatario"){
					where +="uso.id_usuario_arrendatario = "+ValorNumerico(id_usuario);
				}else{
					// Any tipo_usuario other than the two names tested here, including an empty
					// one, filters on id_usuario_gastos.
					if(tipo_usuario == "usuario_agua"){
						where +="uso.id_usuario_agua = "+ValorNumerico(id_usuario);
					}else{
						where +="uso.id_usuario_gastos = "+ValorNumerico(id_usuario);
					}
				}
			}
			
			if(tipo_fecha.Length > 0){
				DateTime fecha1 = DateTime.Parse(fecha_inicial, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
				DateTime fecha2 = DateTime.Parse(fecha_final, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
				
				// "fecha_generada" filters on concesion.fecha; any other non-empty tipo_fecha
				// filters on fecha_inicio_uso. Both bounds are inclusive. Both date strings must
				// parse whenever tipo_fecha is non-empty.
				if(tipo_fecha == "fecha_generada"){
					where_from += " AND concesion.fecha >= "+Utilidades.DateTimeToDB(fecha1);
					where_from += " AND concesion.fecha <= "+Utilidades.DateTimeToDB(fecha2);
				}else{
					where_from += " AND concesion.fecha_inicio_uso >= "+Utilidades.DateTimeToDB(fecha1);
					where_from += " AND concesion.fecha_inicio_uso <= "+Utilidades.DateTimeToDB(fecha2);
				}
			}
			
			// The base condition excludes every concession that already has a verified row, so a
			// concession verified once never appears in a later block.
			string where_f="concesion.id not in (Select id_concesion FROM concesion_verificada)";
			string from_f = "concesion";
			string where_total = where_f + where + where_from ;
			string from_total = from_f + tablafrom;
								
			ListaConcesiones lista= new ListaConcesiones();
			lista.SetFrom(from_total, "", "");
			lista.SetWhere(where_total);
			lista.EjecutaSelect();
			Concesion[] concesiones = lista.LoadConcesion();
			
			return concesiones;			
		}
		
		[SoapMethod(SoapAction="uri:ConcesionVerificadaManager/VerificarBloqueConcesiones")]
		public Boolean VerificarBloqueConcesiones(string tipo_usuario, string id_usuario, string tipo_fecha, string fecha_inicial, string fecha_final)
		{
			// For each pending concession: create its verified row, copy each use under the new
			// transaction number, check consumption after the last use, then commit or cancel. The
			// first failure stops the whole block, while concessions committed earlier stay
			// committed.
			Concesion[] conces = GetBloqueConcesiones(tipo_usuario, id_usuario, tipo_fecha, fecha_inicial, fecha_final);
			Concesion conces2_unitario;
			ConcesionVerificada concesion;
			
			// A null result from the query is treated as an empty block, in which case the method
			// returns true.
			foreach (Concesion item in conces ?? new Concesion[0]){
				conces2_unitario = item;
				concesion = new ConcesionVerificada();
				
				// On failure, false is returned before any use is written for this concession.
				if(!concesion.SaveConcesionVerificadaByIdConcesion(conces2_unitario.GetId().Value)){
					return false;
				}
				
				//actualizar usos
				Boolean salvadoUsos;
				
				// cont counts processed uses, so the consumption check runs once, on the final
				// use. With three uses, the check runs only when cont reaches 3. With no uses, the
				// loop body never runs and the transaction is committed without a check.
				int cont=0;
				conces2_unitario.LoadUsosPorConcesion();
				RelConcesionUso[] Usos = conces2_unitario.GetUsosPorConcesion();
				
				Boolean consumoIgual;
				
				foreach(RelConcesionUso usosUnitario in Usos){
					cont++;
					salvadoUsos=concesion.SaveUsoPorConcesionVerificadaByUsoConcesion(usosUnitario, concesion.GetId().Value);
					
					consumoIgual = true;
					if (cont == Usos.Length){
						consumoIgual = concesion.ComprobarConsumoUsosPorConcesionVerificada();
					}
					
					// A failed save or consumption mismatch cancels everything recorded under this
					// concession's transaction number, using the id and number the verified object
					// holds after SaveConcesionVerificadaByIdConcesion.
					if(! (salvadoUsos && consumoIgual)){
						CancelaTransaccion(concesion.GetId().Value, concesion.GetNumTransaccion().Value);
						return false;
					}
				}
				// The commit's boolean result is not examined; the loop moves on to the next
				// concession.
				EjecutaTransaccion(concesion.GetId().Value, concesion.GetNumTransaccion().Value);
			}
			
			return true;
		}
		
		/// <summary>
		/// Devuelve la lista de concesiones verificadas filtradas por usuario, unidad de gestión, línea, fecha y punto hidrante.
		/// </summary>
		[SoapMethod(SoapAction="uri:ConcesionVerificadaManager/GetListaByParameters")]
		public ConcesionVerificada[] GetListaByParameters(string tipo_usuario, string id_usuario, string id_ug, string id_linea, string id_municipio, string id_parcela, string id_uso, string tipo_fecha, string fecha, string id_punto_hidrante)
		{
			
			// Unlike GetBloqueConcesiones, these fragments carry no leading AND. They are joined
			// below, and " AND " is inserted only between non-empty parts.
			string where ="";
			string where_ug =""; string where_linea ="";
			string where_tipo_fecha ="";
			string where_punto_hidrante ="";
			string tablafrom="";
			string tablafrom1 ="", tablafrom2 ="", tablafrom5 ="";
			
			IFormatProvider culture = new System.Globalization.CultureInfo("es-ES", true);
			
			if(id_usuario.Length >0){
				tablafrom=", uso, rel_concesion_verificada_uso";
				where=" rel_concesion_verificada_uso.id_concesion_verificada = concesion_verificada.id AND rel_concesion_verificada_uso.id_uso = uso.id AND ";
				if(tipo_usuario == "usuario_arrendatario"){
					where +="uso.id_usuario_arrendatario = "+ValorNumerico(id_usuario);
				}else{
					if(tipo_usuario == "usuario_agua"){
						where +="uso.id_usuario_agua = "+ValorNumerico(id_usuario);
					}else{
						where +="uso.id_usuario_gastos = "+ValorNumerico(id_usuario);
					}
				}
			}
			
			// The unit filter adds concesion to FROM itself and uses a subquery over concession
			// uses, so it does not rely on the user filter's joins.
			if(id_ug.Length >0){
				tablafrom1=", concesion";
				// una concesión no tiene petición: su unidad es la de la línea del hidrante de sus usos
				where_ug +=" concesion_verificada.id_concesion = concesion.id AND concesion.id IN (SELECT rel_concesion_uso.id_concesion FROM rel_concesion_uso, uso, rel_hidrante_parcela, punto_hidrante, secundario_linea, linea_hidraulica WHERE rel_concesion_uso.id_uso = uso.id AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND linea_hidraulica.id_unidad_gestion = "+ValorNumerico(id_ug)+")";
			}
			
			// The line filter joins uso and rel_concesion_verificada_uso only when the user filter
			// has not already done so. It adds concesion only when the unit filter has not, so no
			// table appears twice in FROM.
			if(id_linea.Length >0){
				if(where.Length == 0){
					tablafrom2=", uso, rel_concesion_verificada_uso";
					where_linea=" rel_concesion_verificada_uso.id_concesion_verificada = concesion_verificada.id AND rel_concesion_verificada_uso.id_uso = uso.id AND";
				}
				if(id_ug.Length == 0){
					tablafrom2 +=", concesion";
				}
				tablafrom2 +=", rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica";
				where_linea +=" concesion_verificada.id_concesion = concesion.id AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND  punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND  secundario_linea.id_linea_hidraulica = "+ValorNumerico(id_linea);
			}
			
			// When both tipo_fecha and fecha are set, this block and the next both add conditions.
			// "fecha_generada" yields "fecha = X AND fecha = X"; other types yield
			// "fecha_inicio_uso = X AND fecha_inicio_uso >= X". A non-empty tipo_fecha with an
			// empty fecha makes Parse throw.
			if(tipo_fecha.Length > 0){
				DateTime fecha2 = DateTime.Parse(fecha, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
				if(tipo_fecha == "fecha_generada"){
					where_tipo_fecha += " concesion_verificada.fecha = "+Utilidades.DateTimeToDB(fecha2);
				}else{
					where_tipo_fecha += " concesion_verificada.fecha_inicio_uso = "+Utilidades.DateTimeToDB(fecha2);
				}
			}
			
			if(fecha.ToString().Length>0){
				DateTime fecha2 = DateTime.Parse(fecha, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
				
				if(tipo_fecha.Length>0){
					if(tipo_fecha == "fecha_generada"){
						where_tipo_fecha +=" AND concesion_verificada.fecha = "+Utilidades.DateTimeToDB(fecha2);
					}else{
						where_tipo_fecha +=" AND concesion_verificada.fecha_inicio_uso >= "+Utilidades.DateTimeToDB(fecha2);
					}
				}else{
					where_tipo_fecha +=" concesion_verificada.fecha_inicio_uso >= "+Utilidades.DateTimeToDB(fecha2);
				}
			}

			if(id_punto_hidrante.Length >0){
				// When a line filter is present, punto_hidrante is already joined, so only the
				// equality on its id is added.
				if(id_linea.Length >0){
					where_punto_hidrante +=" punto_hidrante.id = "+ValorNumerico(id_punto_hidrante);
				}else{
					tablafrom5=", rel_hidrante_parcela, punto_hidrante";
					if(where.Length == 0){
						tablafrom5 +=", uso, rel_concesion_verificada_uso";
						where_punto_hidrante +=" rel_concesion_verificada_uso.id_concesion_verificada = concesion_verificada.id AND rel_concesion_verificada_uso.id_uso = uso.id AND";
					}
					where_punto_hidrante +=" uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND  punto_hidrante.id = "+ValorNumerico(id_punto_hidrante);
				}
			}
			// Each part is appended only after an " AND " separator when both sides are non-empty.
			// For example, a user filter plus a date filter yields "<user part> AND
			// concesion_verificada.fecha = X", with no leading or dangling AND.
			string where_total = where;
			if(where_total.Length > 0 && where_ug.Length > 0){
				where_total += " AND ";
			}
			where_total += where_ug;
			if(where_total.Length > 0 && where_linea.Length > 0){
				where_total += " AND ";
			}
			where_total += where_linea;
			if(where_total.Length > 0 && where_tipo_fecha.Length > 0){
				where_total += " AND ";
			}
			where_total += where_tipo_fecha;
			if(where_total.Length > 0 && where_punto_hidrante.Length > 0){
				where_total += " AND ";
			}
			where_total += where_punto_hidrante;
			// Table order follows the fragments: the unit's concesion, then user joins, line
			// joins, and hydrant joins. The conditional blocks above keep each table from being
			// listed twice.
			string from_total = "concesion_verificada"+tablafrom1+tablafrom+tablafrom2+tablafrom5;
								
			ListaConcesionesVerificadas lista= new ListaConcesionesVerificadas();
			lista.SetFrom(from_total, "", "");
			lista.SetWhere(where_total);
			lista.EjecutaSelect();
			ConcesionVerificada[] concesiones = lista.LoadConcesionVerificada();
			
			return concesiones;			
		}

		/// <summary>
		/// Parses with integer style under the invariant culture, so surrounding whitespace and a
		/// leading sign are accepted: " 42" gives "42" and "-7" gives "-7". Non-numeric or
		/// out-of-range text gives the SQL literal NULL. A comparison "= NULL" matches no rows
		/// under standard SQL semantics.
		/// </summary>
		private static string ValorNumerico(string valor)
		{
			int numero;
			if(int.TryParse(valor, NumberStyles.Integer, CultureInfo.InvariantCulture, out numero)){
				return numero.ToString(CultureInfo.InvariantCulture);
			}
			return "NULL";
		}
	}
}
