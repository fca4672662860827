/*
 * Exposes hydrant-point operations as SOAP methods on a remotable object: create, update and
 * delete, lists, meters, usages, meter readings and consumption, and an XML export. Single-record
 * work goes through a PuntoHidrante entity, and lists go through ListaPuntoHidrante. Other queries
 * set SELECT, FROM and WHERE text on CapaNegocioBase.database and get back rows as Hashtables
 * keyed by column name. Many methods return object, so a caller gets either the result or the
 * GetError() of whichever object failed. The only shared state is four static usage-type names,
 * loaded by the first constructed instance and compared against uso.tipo in GetSuperficieUso.
 */
using System;
using System.Collections;
using System.Globalization;
using QUAVALIO;
using System.Runtime.Remoting.Metadata;
using log4net;


namespace QUAVALIO {
	/// <summary>
	/// Every public method here carries a SoapMethod action built from this same namespace plus its
	/// own name. Deriving from MarshalByRefObject means remoting clients call an instance through a
	/// proxy rather than receiving a serialized copy.
	/// </summary>
	[SoapType(XmlNamespace="uri:PuntoHidranteManager")]
	public class PuntoHidranteManager : System.MarshalByRefObject 
	{

		/// <summary>
		/// Loads the usage-type names only for the first instance. Later instances see check_init
		/// set and skip the four file reads.
		/// </summary>
		public PuntoHidranteManager()
			{
				// The flag is static, so the check and the load are shared by all instances in the
				// process, not tracked per object.
				if(!check_init) {
					SetNombresTiposUsos();
				}
            }

		/// <summary>
		/// Reads one display name per usage type, each from its own configuration XML file and
		/// always using the tipo/denominacion pair. GetSuperficieUso compares a row's uso.tipo
		/// against these names to choose which table holds the surface for that usage.
		/// </summary>
		private static void SetNombresTiposUsos() {

			tipo_uso_agricola = Utilidades.GetCadenaXml("UsoAgricola_conf.xml",  "tipo", "denominacion");			
			tipo_uso_ganadero = Utilidades.GetCadenaXml("UsoGanadero_conf.xml",  "tipo", "denominacion");
			tipo_uso_industrial = Utilidades.GetCadenaXml("UsoIndustrial_conf.xml",  "tipo", "denominacion");
			tipo_uso_urbano = Utilidades.GetCadenaXml("UsoUrbano_conf.xml",  "tipo", "denominacion");
	  
			// Set only after all four reads finish. If any read throws, the flag stays false and
			// the next constructor tries the whole load again.
			check_init = true;
		}
		
		/// <summary>
		/// One log4net logger, shared by every instance, under this fixed name.
		/// </summary>
		static ILog _logger = LogManager.GetLogger("PuntoHidranteManager");

		/// <summary>
		/// These keep their initial values until the first constructor replaces them with the names
		/// read from configuration.
		/// </summary>
		static string tipo_uso_agricola="";
		static string tipo_uso_ganadero="";
		static string tipo_uso_industrial="";
		static string tipo_uso_urbano="";
		/// <summary>
		/// Stays false until SetNombresTiposUsos completes.
		/// </summary>
		static bool check_init = false;

		///insert PuntoHidrante
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/SavePuntoHidrante")]
		public object SavePuntoHidrante(double caudal,bool contador,string descripcion,
			int idSecundarioToma,bool limitadorCaudal, string Nombre,string NombreTelecontrol, 
			double presionMaxima,double presionNominal,bool reguladorPresion,string tipoHidrante,
			string tipoLectura, string HoraInicio,string HoraFin) 
		{
			// Logs entry and every incoming argument at debug level before any validation, so
			// rejected input still appears in the log.
			_logger.Debug("Entro en SavePuntoHidrante");
			_logger.Debug("Parametros caudal "+caudal+" contador "+contador+" descripcion "+descripcion+" idSecundarioToma "+idSecundarioToma);
			_logger.Debug("Parametros limitadorCaudal "+limitadorCaudal+" Nombre "+Nombre+" NombreTelecontrol "+NombreTelecontrol+" presionMaxima "+presionMaxima);
			_logger.Debug("Parametros presionNominal "+presionNominal+" reguladorPresion "+reguladorPresion+" tipoHidrante "+tipoHidrante+" tipoLectura "+tipoLectura);
			_logger.Debug("HoraInicio "+HoraInicio+" HoraFin "+HoraFin);
			//typed object with values
			PuntoHidrante target= new PuntoHidrante();
			// Each setter returns a bool. Because && short-circuits, the first setter that returns
			// false stops the chain, and later fields are never assigned. For example, if
			// SetPresionMaxima returns false, SetPresionNominal through SetHoraFin are not called
			// and control falls to the error return. Unlike UpdatePuntoHidrante, this chain also
			// sets the intake link from idSecundarioToma.
			if (
				(target.SetCaudalMaximo(caudal))
				&& (target.SetContador(contador))
				&& (target.SetDescripcion(descripcion))
				&& (target.SetSecundarioToma(idSecundarioToma))
				&& (target.SetLimitadorCaudal(limitadorCaudal))
				&& (target.SetPresionMaxima(presionMaxima))
				&& (target.SetPresionNominal(presionNominal))
				&& (target.SetReguladorPresion(reguladorPresion))
				&& (target.SetTipoHidrante(tipoHidrante))
				&& (target.SetTipoLectura(tipoLectura))
				&& (target.SetNombre(Nombre))
				&& (target.SetNombreTelecontrol(NombreTelecontrol))
				&& (target.SetHoraInicio(HoraInicio))
				&& (target.SetHoraFin(HoraFin)))
			{
				// Reached only after all fourteen setters have returned true.
				_logger.Debug("Comprobados los parametros Procedo a grabar PuntoHidrante");
				// On a successful save, the populated entity itself goes back to the caller. A
				// failed save falls through to the error return, just like a rejected setter.
				if (target.SavePuntoHidrante())
				{
					_logger.Debug("Grabacion correcta de PuntoHidrante");
					return target;
				}
			}
			// Reached when any setter or the save returned false. The object from
			// target.GetError() is returned in place of the entity, which is why the return type
			// is object.
			_logger.Debug("ERROR AL GRABAR PuntoHidrante");
			//devolvemos el objeto con el error
			return target.GetError();
			
		}

		///update PuntoHidrante
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/UpdatePuntoHidrante")]
		public object UpdatePuntoHidrante(int id,double caudal,bool contador,string descripcion,bool limitadorCaudal, 
			string Nombre,string NombreTelecontrol,double presionMaxima,double presionNominal,bool reguladorPresion,string tipoHidrante,
			string tipoLectura,string HoraInicio, string HoraFin) 
		{
			// Updates in place: the stored record is loaded first, so the intake link, which has
			// no parameter here, keeps its stored value.
			_logger.Info("Dentro de UpdatePuntoHidrante");
			// The entity is created before the load so that GetError can be returned at the end,
			// even when no record with this id exists.
			PuntoHidrante target=new PuntoHidrante();
			_logger.Debug("Antes Cargar Punto Hidrante id "+id.ToString());
			// When the load returns false, no setter or save is attempted, and control goes
			// straight to the final error return.
			if (target.LoadPuntoHidrante(id)) {
				_logger.Debug("Hidrante Cargado");
				// The same validation chain as SavePuntoHidrante without SetSecundarioToma.
				// Thirteen setters run in this order, and the first false ends the chain.
				if ((target.SetCaudalMaximo(caudal))
					&& (target.SetContador(contador))
					&& (target.SetDescripcion(descripcion))
					&& (target.SetLimitadorCaudal(limitadorCaudal))
					&& (target.SetPresionMaxima(presionMaxima))
					&& (target.SetPresionNominal(presionNominal))
					&& (target.SetReguladorPresion(reguladorPresion))
					&& (target.SetTipoHidrante(tipoHidrante))
					&& (target.SetTipoLectura(tipoLectura))
					&& (target.SetNombre(Nombre))
					&& (target.SetNombreTelecontrol(NombreTelecontrol))
					&& (target.SetHoraInicio(HoraInicio))
					&& (target.SetHoraFin(HoraFin))) {
					_logger.Debug("Todos los parametros cumplen las especificaciones vamos a grabar");
					
					// The hydrant is saved before any intake work starts. A later failure on the
					// intake side does not undo this save.
					if (target.SavePuntoHidrante()) {
						_logger.Debug("Actualizado correctamente el hidrante");
						// Si estuviera relacionado con un secundario toma hay que actualizar también este
						SecundarioToma _target=new SecundarioToma();
						_logger.Debug("Comprobar si hay secundarioToma asociado");
						// A null id means no linked intake, so the hydrant is the only record to
						// update.
						if (target.GetSecundarioToma()!=null){
							_logger.Debug("si hay secundario Toma Asociado, voy a cargar el elemento");
							// The intake is loaded by the id stored on the hydrant, not by a
							// parameter.
							if (_target.LoadSecundarioToma(target.GetSecundarioToma())) {
								// The intake receives the same name, telecontrol name, maximum
								// flow, pressures and three flags as the hydrant. Its description
								// is set from the Nombre argument.
								_logger.Debug("Voy a actualizar secundario toma y linea");
								//recargados todos los valores actualizamos
								if ((_target.SetNombre(Nombre))
									&& (_target.SetNombreTelecontrol(NombreTelecontrol))
									&& (_target.SetCaudalMaximo(caudal))
									&& (_target.SetPresionMaxima(presionMaxima))
									&& (_target.SetPresionNominal(presionNominal))
									&& (_target.SetContador(contador))
									&& (_target.SetLimitadorCaudal(limitadorCaudal))
									&& (_target.SetReguladorPresion(reguladorPresion))
									&& (_target.SetDescripcion(Nombre))) {
									// The hydrant entity is returned only when the intake save
									// also succeeds. Otherwise the intake's error object goes
									// back, while the hydrant changes stay saved.
									if (_target.SaveSecundarioToma()) {
										_logger.Debug("Actualizado correctamente secundario toma");
										return target;
									}
									//devolvemos el objeto con el error
									return _target.GetError();
								}
							} else {
								// No intake with that id: the hydrant was all there was to update
								return target;
							}
						} else {
							// An existing hydrant with no intake link counts as a full success.
							_logger.Debug("No hay asociado Secundario Toma en hidrante existente");
							return target;
						}
					
					}
				}
			} 
			// Reached from four places: a failed load, a rejected hydrant setter, a failed hydrant
			// save, or a rejected intake setter.
			_logger.Debug("No pasa el primer if");
			//devolvemos el objeto con el error
			return target.GetError();
		}

		///delete PuntoHidrante
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/DeletePuntoHidrante")]
		public bool DeletePuntoHidrante(int id) 
		{
			// Loading first means an unknown id returns false without any delete being issued.
			PuntoHidrante target=new PuntoHidrante();
			if (target.LoadPuntoHidrante(id))
			{
				// The result of the entity's own delete is returned as is.
				return target.DeletePuntoHidrante();
			}
			else
			{
				// A missing record and a failed delete look the same to the caller.
				return false;
			}
		}

		/// <summary>
		/// A pass-through to ListaPuntoHidrante. The ArrayList it builds is returned unchanged,
		/// typed as object.
		/// </summary>
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetListaByConectadoUsos")]
		public object GetListaByConectadoUsos() {

			// lista desplegable con los Puntos Hidrantes que no están conectados a un Punto Toma			
			ListaPuntoHidrante lista_punto_hidrante = new ListaPuntoHidrante();
			ArrayList lphl = lista_punto_hidrante.LoadPuntosHidrantesDesplegableByConectadosUsos();
			
			return lphl;
		}


		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetListaWithConsumoContador")]
		public object GetListaWithConsumoContador(string fechaInicio,string fechaFin) {

			IFormatProvider culture = new CultureInfo("es-ES", true);	

			// Both date strings are converted by the shared helper, using the es-ES culture name.
			DateTime fechaFin2 = Utilidades.String2DateTime("es-ES",fechaFin);
			DateTime fechaInicio2 = Utilidades.String2DateTime("es-ES",fechaInicio);


			// The joins run from hydrant to its meter, to the meter's readings, to the link table,
			// to a consumption period, and to the per-use consumption of that period.
			string from_list = " punto_hidrante, contador_punto_hidrante, lectura_punto_hidrante, lecturas_punto_hidrante_consumo_total_lecturas, consumo_total_lecturas_contador, consumo_uso_contador";
			
			// The WHERE clause carries the join conditions that tie each table in the FROM list to
			// the next.
			string where_list = " punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante AND lecturas_punto_hidrante_consumo_total_lecturas.id_lectura = lectura_punto_hidrante.id AND";
			where_list += " consumo_total_lecturas_contador.id = lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura AND consumo_total_lecturas_contador.id = consumo_uso_contador.id_consumo_total_lecturas_contador AND";
			where_list += " contador_punto_hidrante.id = lectura_punto_hidrante.id_contador_punto_hidrante AND";
			// PostgreSQL's OVERLAPS takes the earlier value of each pair as the start. The period
			// therefore spans the two dates whichever is written first. ToShortDateString formats
			// each date in the current thread culture before the ::date cast.
			where_list += " (consumo_total_lecturas_contador.fecha_inicio, consumo_total_lecturas_contador.fecha_fin) OVERLAPS "+" ('"+fechaFin2.ToShortDateString()+"'::date,'"+fechaInicio2.ToShortDateString()+"'::date) AND";
			// Keeps only per-use consumption rows that have no invoice attached yet.
			where_list += " consumo_uso_contador.id_factura is null";
			ListaPuntoHidrante lista_punto_hidrante = new ListaPuntoHidrante();
			// This is the same three-argument SetFrom call used throughout, with the table list
			// first and two empty strings after it.
			lista_punto_hidrante.SetFrom(from_list,"","");
			lista_punto_hidrante.SetWhere(where_list);
			// The select's bool result decides between the entity array and the list's error
			// object.
			if(lista_punto_hidrante.EjecutaSelect()) {
				// Builds PuntoHidrante entities from the rows the select just produced, so this
				// must come after EjecutaSelect.
				PuntoHidrante[] vph = lista_punto_hidrante.LoadPuntosHidrantes();
				return vph;
			}else{
				return lista_punto_hidrante.GetError();
				
			}
		}



		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetListaWithConsumoConcesiones")]
		public object GetListaWithConsumoConcesiones(string fechaInicio,string fechaFin) {

			IFormatProvider culture = new CultureInfo("es-ES", true);

			DateTime fechaFin2 = Utilidades.String2DateTime("es-ES",fechaFin);
			DateTime fechaInicio2 = Utilidades.String2DateTime("es-ES",fechaInicio);

			// The joins run from hydrant to parcel relation, to use, to the concession link, and
			// to the concession.
			string from_list = " punto_hidrante, rel_hidrante_parcela, uso, rel_concesion_uso, concesion";
			
			// A use is tied to a hydrant through rel_hidrante_parcela.idhidranteparcela, not
			// directly through the hydrant id.
			string where_list = " punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante AND";
			where_list += " rel_concesion_uso.id_concesion = concesion.id AND uso.id = rel_concesion_uso.id_uso AND";
			// The concession's use period must overlap the requested span. As above, OVERLAPS
			// treats the earlier date of each pair as its start.
			where_list += " (concesion.fecha_inicio_uso, concesion.fecha_fin_uso) OVERLAPS "+" ('"+fechaInicio2.ToShortDateString()+"'::date,'"+fechaFin2.ToShortDateString()+"'::date)";
			// Keeps only concession links that are not yet invoiced.
			where_list += " AND rel_concesion_uso.id_factura is null";
			ListaPuntoHidrante lista_punto_hidrante = new ListaPuntoHidrante();
			lista_punto_hidrante.SetFrom(from_list,"","");
			lista_punto_hidrante.SetWhere(where_list);
			if (lista_punto_hidrante.EjecutaSelect()){
				PuntoHidrante[] vph = lista_punto_hidrante.LoadPuntosHidrantes();
				return vph;
			} else {				
				return lista_punto_hidrante.GetError();
			}
		}

		/// <summary>
		/// Like GetListaByConectadoUsos, but the loader also receives the user id and user type, in
		/// that order.
		/// </summary>
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetListaByConectadoUsosByUser")]
		public object GetListaByConectadoUsosByUser(string tipoUsuario,int idUsuario) {

			// lista desplegable con los Puntos Hidrantes que no están conectados a un Punto Toma y están asociados al usuario conectado
			ListaPuntoHidrante lista_punto_hidrante = new ListaPuntoHidrante();
			ArrayList lphl = lista_punto_hidrante.LoadPuntosHidrantesDesplegableByConectadosUsosUsuarioTipo(idUsuario,tipoUsuario);

			return lphl;
		}


		/// <summary>
		/// The loader receives user id, user type and line id, in that order.
		/// </summary>
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetListaByLineaUsuario")]
		public object GetListaByLineaUsuario(int idUsuario,string tipo, int idLinea) {

			// lista desplegable con los Puntos Hidrantes que no están conectados a un Punto Toma de la linea y está asociados al usuario conectado
			ListaPuntoHidrante lista_punto_hidrante = new ListaPuntoHidrante();
			ArrayList lphl = lista_punto_hidrante.LoadPuntosHidrantesDesplegableByUsuarioTipoLinea(idUsuario,tipo,idLinea);

			return lphl;
		}

		/// <summary>
		/// Delegates to the line-filtered dropdown loader and returns its ArrayList.
		/// </summary>
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetListaByLinea")]
		public object GetListaByLinea(int idLinea){

			// lista desplegable con los Puntos Hidrantes que no están conectados a un Punto Toma de la linea
			ListaPuntoHidrante lista_punto_hidrante = new ListaPuntoHidrante();
			ArrayList lphl = lista_punto_hidrante.LoadPuntosHidrantesDesplegableByLinea(idLinea);

			return lphl;
		}

		/// <summary>
		/// Passes the caller's filter text unchanged to the general dropdown loader.
		/// </summary>
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetListaByWhere")]
		public object GetListaByWhere(string where){
			ListaPuntoHidrante lista_punto_hidrante = new ListaPuntoHidrante();
			ArrayList lphl = lista_punto_hidrante.LoadPuntosHidrantesDesplegable(where);
			return lphl;		

		}
				
		/// <summary>
		/// Same as GetListaByWhere, but uses the loader for the parcel-relation dropdown.
		/// </summary>
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetListaRelParcelaByWhere")]
		public object GetListaRelParcelaByWhere(string where){
			ListaPuntoHidrante lista_punto_hidrante = new ListaPuntoHidrante();
			ArrayList lphl = lista_punto_hidrante.LoadPuntosHidrantesDesplegableRelParcela(where);
			return lphl;		

		}
		
		///get single instance of PuntoHidrante
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/LoadPuntoHidrante")]
		public object LoadPuntoHidrante(int id) 
		{
			//typed object
			PuntoHidrante target=new PuntoHidrante();
			// Returns the loaded entity when the id exists. Otherwise it returns the entity's
			// error object.
			if (target.LoadPuntoHidrante(id))
			{
				//target passed by value
				return target;
			}
			else
			{
				//return error
				return target.GetError();
			}
		}

		///get single instance of PuntoHidrante
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/LoadPuntoHidranteByName")]
		public object LoadPuntoHidranteByName(string nombre) 
		{
			//typed object
			PuntoHidrante target=new PuntoHidrante();
			// Looks up by name instead of id, with the same entity-or-error result.
			if (target.LoadPuntoHidranteByName(nombre))
			{
				//target passed by value
				return target;
			}
			else
			{
				//return error
				return target.GetError();
			}
		}

		/// <summary>
		/// The relation is identified only by the parcel id and hydrant id pair.
		/// </summary>
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/SaveRelHidranteParcela")]
		public bool SaveRelHidranteParcela(int idparcela,int idpuntohidrante){
			PuntoHidranteParcela target=new PuntoHidranteParcela(); 
			target.SetIdParcela(idparcela);
			target.SetIdPuntoHidrante(idpuntohidrante);
			// The caller gets the relation's Save result directly.
			return target.Save();
		}

		/// <summary>
		/// Removes the relation identified by the same pair of ids that SaveRelHidranteParcela
		/// stores.
		/// </summary>
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/DeleteRelHidranteParcela")]
		public bool DeleteRelHidranteParcela(int idparcela,int idpuntohidrante){
			PuntoHidranteParcela target=new PuntoHidranteParcela();
			target.SetIdParcela(idparcela);
			target.SetIdPuntoHidrante(idpuntohidrante);
			return target.Delete();	
		}

		
		
		///get collection of PuntoHidrante
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetLista")]
		public PuntoHidrante[] GetLista() 
		{
			// No FROM or WHERE is set, so the list runs its default select.
			_logger.Info("En GetLista de Punto Hidrante");
			ListaPuntoHidrante list=new ListaPuntoHidrante();
			_logger.Info("Antes de ejecutar select");
			// The bool from EjecutaSelect is not used. The array comes from LoadPuntosHidrantes
			// either way.
			list.EjecutaSelect();
			_logger.Info("Select ejecutado");
			PuntoHidrante[] result=list.LoadPuntosHidrantes();
			_logger.Info("devuelvo vector Puntos Hidrante");
			return result;
		}


		
		/// <summary>
		/// Finds the hydrant that feeds a concession's uses, and returns a single entity or an
		/// error.
		/// </summary>
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetPuntoHidranteByConcesion")]
		public object GetPuntoHidranteByConcesion(int idConcesion) {
			
			// Several parcel relations or uses of one hydrant can all link to the same concession.
			// DISTINCT collapses those duplicate hydrant rows.
			string select = "distinct punto_hidrante.*";
			
			string from = "punto_hidrante, rel_hidrante_parcela, uso, rel_concesion_uso";
			
			// The joins run from hydrant to parcel relation, to use, to concession link, and end
			// by filtering on the concession id.
			string where = "rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
				
			where+= " AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante";	
			where += " AND uso.id = rel_concesion_uso.id_uso AND rel_concesion_uso.id_concesion = "+idConcesion.ToString();
			
			ListaPuntoHidrante lista_punto_hidrante = new ListaPuntoHidrante();
			lista_punto_hidrante.SetSelect(select);
			lista_punto_hidrante.SetFrom(from,"","");
			lista_punto_hidrante.SetWhere(where);
			if(lista_punto_hidrante.EjecutaSelect()) {
				PuntoHidrante[] vph = lista_punto_hidrante.LoadPuntosHidrantes();
				// Only the first hydrant in the result is returned.
				return vph[0];
			}else{
				return lista_punto_hidrante.GetError();
				
			}
		}


		/// <summary>
		/// Returns every use whose id_punto_hidrante column equals the given id.
		/// </summary>
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetUsos")]
		public Uso[] GetUsos(int idPuntoHidrante) {

			ListaUsos lista_usos = new ListaUsos();
			lista_usos.SetWhere("id_punto_hidrante = "+idPuntoHidrante);
			// The select's result is not checked before LoadUso reads the rows.
			lista_usos.EjecutaSelect();

			Uso[] result = lista_usos.LoadUso();
			return result;
		}

		//Manejo Contador
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/AddContador")]
		public bool AddContador(int idPuntoHidrante,int lecturaUno) {
			
			// Stays null unless the hydrant loads, in which case the hydrant creates the meter.
			ContadorPuntoHidrante target=null;
			PuntoHidrante hidrante = new PuntoHidrante();
			// With an unknown hydrant id, no meter is created and false is returned.
			if (hidrante.LoadPuntoHidrante(idPuntoHidrante)) {
				target=hidrante.AddContador();
				// A new meter is stamped with the current time as its installation date, tied to
				// this hydrant, and marked active before its first save.
				target.SetFechaInstalacion(System.DateTime.Now);
				target.SetPuntoHidrante(idPuntoHidrante);
				target.SetActivo(true);
				// The meter must be saved before the reading is written, because the reading is
				// keyed by the meter's id.
				if (target.SaveContadorPuntoHidrante()) {
					LecturaPuntoHidranteManager lectura_manager=new LecturaPuntoHidranteManager();
					// Records lecturaUno as the opening reading, dated today and passed as
					// strings. The cast to Contador is only there to call GetId. The reading
					// save's result does not affect the return value.
					lectura_manager.SaveLecturaPuntoHidrante (((Contador) target).GetId().Value, System.DateTime.Now.ToShortDateString(), lecturaUno.ToString());
					return true;
				}
			} 
			// Reached when the hydrant load or the meter save fails.
			return false;
		}

		/// <summary>
		/// Flips the hydrant's meter flag. For example, a stored true is saved as false.
		/// </summary>
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/ToggleFieldContador")]
		public bool ToggleFieldContador(int idPuntoHidrante) {
			_logger.Info("Manager ToggleFieldContador");
			PuntoHidrante target = new PuntoHidrante();;
			// Nothing is flipped for an unknown id, and the method returns false.
			if (target.LoadPuntoHidrante(idPuntoHidrante))
			{
				_logger.Info("Cargado Punto Hidrante");
				bool contador = target.GetContador();
				_logger.Info("Valor Actual del checkbox "+contador);
				// The bool returned by SetContador is not checked. The new value is logged through
				// the getter.
				target.SetContador(!contador);
				_logger.Info("Asignado nuevo valor "+target.GetContador());
				
				// The method returns true only when the save succeeds.
				if(target.SavePuntoHidrante()){	
					_logger.Info("Bien cambiado el toggle contador");
					return true;}
			}
			return false;
		}

		/// <summary>
		/// En caso de que el contador se haya roto 
		/// o haya que realizar un cambio
		/// </summary>
		/// <param  name="lectura_final"> 
		/// lectura que terminó el contador activo actual 
		/// </param>
		/// <param  name="lectura_inicial"> 
		/// lectura que comienza el nuevo contador 
		/// </param>
		/// <returns>
		/// si lo que se ha realizado es correcto
		/// </returns>
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/CambioContador")]
		public bool CambioContador(Nullable<int> lectura_final, Nullable<int> lectura_inicial){
			// Delegates entirely to a fresh, unloaded hydrant object. Only the two readings are
			// passed, with no hydrant id.
			PuntoHidrante hidrante = new PuntoHidrante();
			return hidrante.CambioContador(lectura_final,lectura_inicial);
			
		}

		[SoapMethod(SoapAction="uri:PuntoHidranteManager/DeleteContador")]
		public bool DeleteContador(int id) {
			// Deletes by meter id through a fresh, unloaded hydrant object.
			PuntoHidrante hidrante = new PuntoHidrante();
			return hidrante.DeleteContador(id);
		}

		[SoapMethod(SoapAction="uri:PuntoHidranteManager/DeleteContadores")]
		public bool DeleteContadores(int idPuntoHidrante) {
			_logger.Info("Manager DeleteContadores");
			PuntoHidrante hidrante = new PuntoHidrante();
			// The hydrant must load first, and an unknown id returns false.
			if (hidrante.LoadPuntoHidrante(idPuntoHidrante)) {
				_logger.Info("Manager Ejecutar PuntoHidrante.DeleteContadores");
				return hidrante.DeleteContadores();
			}
			return false;
		}

		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetContadores")]
		public ContadorPuntoHidrante[] GetContadores(int idPuntoHidrante) {
			PuntoHidrante hidrante = new PuntoHidrante();
			// The load result is not checked before the meter list is read.
			hidrante.LoadPuntoHidrante(idPuntoHidrante);
			// numeroContadores reads the hydrant's meters into its list
			hidrante.numeroContadores();
			// Keep numeroContadores before this call. Its count is discarded here.
			return hidrante.GetContadores();
		}
		
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/TieneContadores")]
		public bool TieneContadores(int idPuntoHidrante) {
			PuntoHidrante hidrante = new PuntoHidrante();
			hidrante.LoadPuntoHidrante(idPuntoHidrante);
			// With zero meters the method returns false, and with one or more it returns true.
			if (hidrante.numeroContadores() > 0) {
				return true;
			} else {
				return false;
			}
			
		}

		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetContadorActivo")]
		public ContadorPuntoHidrante GetContadorActivo(int idPuntoHidrante) {
			PuntoHidrante hidrante = new PuntoHidrante();
			// The load result is not checked. Whatever GetContadorActivo returns is passed back,
			// including a null.
			hidrante.LoadPuntoHidrante(idPuntoHidrante);
			return hidrante.GetContadorActivo();
		}

		/// <summary>
		/// All four AddUso methods share one pattern. A new, empty usage object is handed to the
		/// hydrant after a load whose result is not checked. The hydrant's bool becomes the answer.
		/// </summary>
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/AddUsoAgricola")]
		public bool AddUsoAgricola(int? idPuntoHidrante) {
			// Created with no values set here. Whatever the hydrant's AddUsoAgricola does with it
			// decides the result.
			UsoAgricola target = new UsoAgricola();
			PuntoHidrante hidrante = new PuntoHidrante();
			hidrante.LoadPuntoHidrante(idPuntoHidrante);
			return hidrante.AddUsoAgricola(target);
		}

		[SoapMethod(SoapAction="uri:PuntoHidranteManager/AddUsoGanadero")]
		public bool AddUsoGanadero(int? idPuntoHidrante) {
			// Same pattern as AddUsoAgricola, using the livestock usage type.
			UsoGanadero target = new UsoGanadero();
			PuntoHidrante hidrante = new PuntoHidrante();
			hidrante.LoadPuntoHidrante(idPuntoHidrante);
			return hidrante.AddUsoGanadero(target);
		}

		[SoapMethod(SoapAction="uri:PuntoHidranteManager/AddUsoIndustrial")]
		public bool AddUsoIndustrial(int? idPuntoHidrante) {
			// Same pattern, using the industrial usage type.
			UsoIndustrial target = new UsoIndustrial();
			PuntoHidrante hidrante = new PuntoHidrante();
			hidrante.LoadPuntoHidrante(idPuntoHidrante);
			return hidrante.AddUsoIndustrial(target);
		}

		[SoapMethod(SoapAction="uri:PuntoHidranteManager/AddUsoUrbano")]
		public bool AddUsoUrbano(int? idPuntoHidrante) {
			// Same pattern, using the urban usage type.
			UsoUrbano target = new UsoUrbano();
			PuntoHidrante hidrante = new PuntoHidrante();
			hidrante.LoadPuntoHidrante(idPuntoHidrante);
			return hidrante.AddUsoUrbano(target);
		}

		//saca la tabla de usos agrícolas del hidrante solicitado mediante el id del hidrante
		// OJO para obtener los usos del tipo uso, usar la funcion ya implementada en el objeto hidrante GetUso
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetUsosAgricolas")]
		public UsoAgricola[] GetUsosAgricolas(int? idPuntoHidrante) {
			// All four GetUsos* methods call load, then GenerarListas, then the typed getter.
			// GenerarListas has to run before the getter reads the per-type lists.
			PuntoHidrante hidrante = new PuntoHidrante();
			hidrante.LoadPuntoHidrante(idPuntoHidrante);
			// Fills the hydrant's per-type usage lists that the getter below returns.
			hidrante.GenerarListas();
			return hidrante.GetUsosAgricolas();
		}
		
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetUsosGanaderos")]
		public UsoGanadero[] GetUsosGanaderos(int? idPuntoHidrante) {
			// Same order as GetUsosAgricolas, returning the livestock list.
			PuntoHidrante hidrante = new PuntoHidrante();
			hidrante.LoadPuntoHidrante(idPuntoHidrante);
			hidrante.GenerarListas();
			return hidrante.GetUsosGanaderos();
		}
		
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetUsosIndustriales")]
		public UsoIndustrial[] GetUsosIndustriales(int? idPuntoHidrante) {
			// Same order, returning the industrial list.
			PuntoHidrante hidrante = new PuntoHidrante();
			hidrante.LoadPuntoHidrante(idPuntoHidrante);
			hidrante.GenerarListas();
			return hidrante.GetUsosIndustriales();
		}
		
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetUsosUrbanos")]
		public UsoUrbano[] GetUsosUrbanos(int? idPuntoHidrante) {
			// Same order, returning the urban list.
			PuntoHidrante hidrante = new PuntoHidrante();
			hidrante.LoadPuntoHidrante(idPuntoHidrante);
			hidrante.GenerarListas();
			return hidrante.GetUsosUrbanos();
		}

		

		//instanciando uno solo le indicamos la posicion para cambiar las dos
		public bool CambiarPosiciones(int? idposOriginal,int? posCambiar){
			// Carries no SoapMethod attribute. The swap is delegated to a fresh hydrant object
			// that receives both positions.
			PuntoHidrante hidrantecarga = new PuntoHidrante();
			return hidrantecarga.CambiarPosiciones(idposOriginal,posCambiar);
		}

		// Método que devuelve las lecturas y consumos realizados.
		// Recibe la fecha del fecha picker que será utilizada para obtener las lecturas
		// desde esa fecha hasta la anterior o la inicial en caso  comprar en facturacion
		// Recibe un entero si es 0 no hay linea si no será utilizado para facturación
		// Recibe un idUsuario en caso de ser el usuario el conectado o -1 en caso de 
		// estar viendo la lista de usuarios en facturación

		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetLecturasConsumos")]
		public object GetLecturasConsumos(string Fecha, int idLinea, int idPuntoHidrante, int idUsuario, string tipoUsuario) {
			// Builds one row per hydrant that has an active meter. Each row holds the hydrant's
			// name and id, the start and end readings with their dates, and the consumption
			// between them. Optional filters narrow the hydrants by line, by hydrant and by user.
			// The result is null when the hydrant array is null.
			_logger.Info("Entro en GetLecturasConsumos");
			ArrayList ListaLecturas = new ArrayList();

			// DateTime.Parse reads Fecha using the current thread culture and throws
			// FormatException for text it cannot parse.
			DateTime Fecha_Lectura = DateTime.Parse(Fecha);
			
			_logger.Debug("Recupero la fecha pasada por parametro "+Fecha_Lectura.ToShortDateString());
			
			ListaLecturas.Clear();
			string from = "contador_punto_hidrante, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, rel_hidrante_parcela, uso ";
			// Requires both the meter flag on the hydrant and an active meter row. Hydrants
			// without a meter never appear.
			string where = "punto_hidrante.contador = true AND contador_punto_hidrante.activo = true";
			where = where+" AND contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea";
			where = where+" AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id" ;
			where = where +" AND punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante";
			
			// Only positive ids add a filter. For example, idLinea 0 leaves every line in, while
			// idLinea 3 appends the condition linea_hidraulica.id = 3.
			if (idLinea>0) where=where + " AND linea_hidraulica.id = "+idLinea.ToString();
			if (idPuntoHidrante>0) where = where + " AND punto_hidrante.id = "+idPuntoHidrante.ToString();
			// When idUsuario is positive, tipoUsuario must not be null, because Equals is called
			// on it.
			if (idUsuario >0){
				// The user type picks which column of uso holds the user. Any type other than the
				// two named ones falls back to id_usuario_gastos.
				if (tipoUsuario.Equals("usuario_agua")) {
					where=where+ " AND uso.id_usuario_agua = "+idUsuario.ToString();
				} else if (tipoUsuario.Equals("usuario_arrendatario")) {
					where=where+ " AND uso.id_usuario_arrendatario = "+idUsuario.ToString();
				} else {
					where=where+ " AND uso.id_usuario_gastos = "+idUsuario.ToString();
				}
			}
			
			
			ListaPuntoHidrante ListaPuntos = new ListaPuntoHidrante();
			ListaPuntos.SetFrom(from,"","");
			ListaPuntos.SetWhere(where);
			// Rows come back ordered by the name column, so the output list follows the same
			// order.
			ListaPuntos.SetOrderBy("nombre");
			
			_logger.Debug("Recupero la lista de Puntos Hidrantes con el Objeto ListaPuntoHidrante");
			// The select's bool is not checked. A null array from the loader is handled below.
			ListaPuntos.EjecutaSelect();
			PuntoHidrante[] LH = ListaPuntos.LoadPuntosHidrantes();
			_logger.Debug("Ya tengo el vector de Puntos Hidrantes");
			if(LH != null){
				foreach(PuntoHidrante hidrante in LH) {
					_logger.Debug("Dentro de Bucle recorriendo el vector de Puntos Hidrantes");
					
					// A hydrant whose active-meter lookup returns null is skipped and produces no
					// row.
					ContadorPuntoHidrante contador = hidrante.GetContadorActivo();
					_logger.Debug("Recupero el contador Activo del hidrante "+hidrante.GetNombre());
					
					if (contador != null) {
						_logger.Debug("Tengo el contador Activo del Hidrante");
						// A fresh table is created per hydrant. It is added to the output only if
						// both readings qualify.
						Hashtable LecturaesTMP = new Hashtable();

			
						// Two readings are taken for the given date. The unassigned reading is the
						// end point and the assigned reading is the start point.
						LecturaPuntoHidrante LecturaFinal = (LecturaPuntoHidrante) contador.GetLecturaSinAsignar(Fecha_Lectura);
						
						_logger.Debug("Lectura Final sin Asignar recuperada ");
						LecturaPuntoHidrante LecturaInicial = (LecturaPuntoHidrante) contador.GetLecturaAsignada(Fecha_Lectura);
						_logger.Debug("Lectura inicial recuperada");
					
						// Both readings must exist, or the hydrant produces no row.
						if(!(LecturaFinal == null || LecturaInicial == null)) { 

							// When both lookups return the same reading, there is no interval to
							// measure, so the hydrant is skipped.
							if(LecturaInicial.GetId()!=LecturaFinal.GetId()) {

								_logger.Debug("Recupero las lecturas inical y final y son distintas ");


								_logger.Debug("Fecha Lect Ini "+LecturaInicial.GetFecha().Value.ToShortDateString()+"--"+LecturaInicial.GetLecturaContador());
								_logger.Debug("Fecha Lect Fin "+LecturaFinal.GetFecha().Value.ToShortDateString()+"--"+LecturaFinal.GetLecturaContador());
								_logger.Debug("Compruebo que son distintas lecturas");
								_logger.Debug("Recupero los datos y los meto en un ArrayList");
								LecturaesTMP.Add("PuntoHidrante", hidrante.GetNombre());
								LecturaesTMP.Add("IdPuntoHidrante", hidrante.GetId());
								LecturaesTMP.Add("FechaIni", LecturaInicial.GetFecha().Value);
								LecturaesTMP.Add("LecturaInicial", LecturaInicial.GetLecturaContador());
								LecturaesTMP.Add("FechaFin", LecturaFinal.GetFecha().Value);
								LecturaesTMP.Add("LecturaFinal", LecturaFinal.GetLecturaContador());
								// Consumption is the final reading minus the initial one, parsed
								// back from the stored values. For example, 1200 then 1350 gives
								// 150. Both values must render as integers for int.Parse.
								LecturaesTMP.Add("Consumo" , int.Parse(LecturaesTMP["LecturaFinal"].ToString()) - int.Parse(LecturaesTMP["LecturaInicial"].ToString()));

								_logger.Debug("Lo añado al Array List");
								ListaLecturas.Add(LecturaesTMP);
							}
						}
					}
				}
				// The count covers only hydrants whose readings qualified, not every hydrant
				// selected.
				_logger.Info("Devuelvo la lista de lecturas con "+ListaLecturas.Count );
				return ListaLecturas;
			}else {
				return null;
			}
		}

		
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/SetConsumosBySuperficie")]
		public bool SetConsumosBySuperficie(string id_punto_hidrante, string fecha) {
			// The hydrant id arrives as text. int.Parse throws FormatException if it is not
			// numeric.
			PuntoHidrante punto_hidrante = new PuntoHidrante();
			// The date is parsed with the current culture, before the hydrant is loaded.
			DateTime fecha_lectura = DateTime.Parse(fecha);
			punto_hidrante.LoadPuntoHidrante(int.Parse(id_punto_hidrante));
	
			// The load result is not checked. The hydrant computes the surface-based consumption
			// from the parsed date.
			return punto_hidrante.SetConsumosBySuperficie(fecha_lectura);
		}

		/// <summary>
		/// Unlike the string-based siblings, this takes numeric ids. It returns the hydrant's int
		/// result unchanged.
		/// </summary>
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/SetConsumoByUso")]
		public int SetConsumoByUso(int id_punto_hidrante,int id_uso,string fecha,double consumo, int id_consumo_total_lecturas) {
			PuntoHidrante punto_hidrante = new PuntoHidrante();
			DateTime fecha_lectura = DateTime.Parse(fecha);
			punto_hidrante.LoadPuntoHidrante(id_punto_hidrante);
			// Passes the date, use, consumption amount and consumption-period id, in that order.
			return punto_hidrante.SetConsumosByUso(fecha_lectura,id_uso,consumo,id_consumo_total_lecturas);
		}

		[SoapMethod(SoapAction="uri:PuntoHidranteManager/SetConsumosByCultivo")]
		public bool SetConsumosByCultivo(string id_punto_hidrante, string fecha) {
			
			PuntoHidrante punto_hidrante = new PuntoHidrante();
			// Follows the same parse, load and delegate order as SetConsumosBySuperficie, but
			// distributes consumption by crop.
			DateTime fecha_lectura = DateTime.Parse(fecha);
			punto_hidrante.LoadPuntoHidrante(int.Parse(id_punto_hidrante));
	
			return punto_hidrante.SetConsumosByCultivo(fecha_lectura);
		}

		[SoapMethod(SoapAction="uri:PuntoHidranteManager/SetConsumosAutomatico")]
		public bool SetConsumosAutomatico(string id_punto_hidrante, string fecha) {
			_logger.Info("Entro en SetConsumosAutomatico del Manager");
			PuntoHidrante punto_hidrante = new PuntoHidrante();
			_logger.Debug("Fecha pasada por parametro ");
			// Parses the date before loading, so a bad date fails before any database read.
			DateTime fecha_lectura = DateTime.Parse(fecha);
			_logger.Debug("llamo a Cargar el Hidrante");
			punto_hidrante.LoadPuntoHidrante(int.Parse(id_punto_hidrante));
			_logger.Debug("Llamo a SetConsumosAutomatico del hidrante");
			// The load result is not checked before the automatic distribution runs.
			return punto_hidrante.SetConsumosAutomatico(fecha_lectura);
		}	
		
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetIdMaterialSecundarioHidrante")]
		public object GetIdMaterialSecundarioHidrante(int idPuntoHidrante) {
			// Reads one column, the material id of the secondary line that feeds this hydrant
			// through its intake.
			CapaNegocioBase mConexionBBDD=new CapaNegocioBase();
			// seleccionamos id_material_elemento_red
			mConexionBBDD.database.SetSelect("id_material_elemento_red");
			// damos dirección de la consulta, pasamos dos from para respetar la estructura del método y pasamos una cadena vacía como último parámetro
			mConexionBBDD.database.SetFrom("punto_hidrante, secundario_toma, secundario_linea","","");
			// damos una condición a la consulta
			mConexionBBDD.database.SetWhere("punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND punto_hidrante.id ="+idPuntoHidrante);
			// ejecutamos la consulta, el resultado es un arrayList
			ArrayList result = mConexionBBDD.database.EjecutaSelect();
			// An empty result is treated as failure and returns the database layer's error object.
			// Otherwise the rows are read as a Hashtable keyed by column name.
			if(result.Count > 0) {
				Hashtable idMaterial = (Hashtable)Utilidades.LeerArray(result);		
				return idMaterial["id_material_elemento_red"];
			} else {
				return mConexionBBDD.database.GetError();
			}

		}
		

		[SoapMethod(SoapAction="uri:PuntoHidranteManager/CambiarMaterialSecundarioHidrante")]
		public bool CambiarMaterialSecundarioHidrante(int idPuntoHidrante, int idMaterialNuevo) {
			
			// The WHERE clause ties the updated secondary_linea through secundario_toma to this
			// one hydrant, so only the line feeding it is changed.
			string where= "secundario_linea.id = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND punto_hidrante.id = "+idPuntoHidrante;
			string from = "secundario_toma, punto_hidrante";
				
			CapaNegocioBase mConexionBBDD=new CapaNegocioBase();
			// Uses the update form of the same query builder: the target table, then the SET text,
			// then FROM and WHERE.
			mConexionBBDD.database.SetUpdate("secundario_linea");
			mConexionBBDD.database.SetModificaciones("id_material_elemento_red = "+idMaterialNuevo);
			mConexionBBDD.database.SetFrom(from);
			mConexionBBDD.database.SetWhere(where);
			// Only -1 counts as failure. Every other return value is reported as success.
			if (mConexionBBDD.database.EjecutaUpdate()==-1) { 
				_logger.Debug("Error despues de ejecutar update");
				return false;
			} else {
				_logger.Debug("Update correcto");
				return true;
			}

		}

		/// <summary>
		/// Resolves the hydraulic line id of the line feeding a hydrant, given as text.
		/// </summary>
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetIdLineaHidraulica")]
		public object GetIdLineaHidraulica(string id_punto_hidrante) {
			CapaNegocioBase mConexionBBDD=new CapaNegocioBase();
			int idHidrante;
			// Non-numeric input becomes the literal NULL. In SQL, id = NULL is never true, so no
			// row matches and the error object is returned. For example, "12" gives id = 12, while
			// "x" gives id = NULL.
			string idFiltro = int.TryParse(id_punto_hidrante, out idHidrante) ? idHidrante.ToString() : "NULL";
			// seleccionamos id_linea_hidraulica
			mConexionBBDD.database.SetSelect("id_linea_hidraulica");
			// damos dirección de la consulta, pasamos dos from para respetar la estructura del método y pasamos una cadena vacía como último parámetro
			mConexionBBDD.database.SetFrom("punto_hidrante, secundario_toma, secundario_linea","","");
			// damos una condición a la consulta
			mConexionBBDD.database.SetWhere("punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND punto_hidrante.id ="+idFiltro);
			// ejecutamos la consulta, el resultado es un arrayList
			ArrayList result = mConexionBBDD.database.EjecutaSelect();
			// As in GetIdMaterialSecundarioHidrante, no row means the database error object is
			// returned.
			if(result.Count > 0) {
				Hashtable idLineaHidraulica = (Hashtable)Utilidades.LeerArray(result);		
				return idLineaHidraulica["id_linea_hidraulica"];
			} else {
				return mConexionBBDD.database.GetError();
			}

		
		}

		[SoapMethod(SoapAction="uri:PuntoHidranteManager/CambiarLineaHidrante")]
		public bool CambiarLineaHidrante(int idPuntoHidrante, int idLineaNueva) {
			
			// Same join as CambiarMaterialSecundarioHidrante, but this sets the secondary line's
			// hydraulic line instead of its material.
			string where= "secundario_linea.id = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND punto_hidrante.id = "+idPuntoHidrante;
			string from = "secundario_toma, punto_hidrante";
				
			CapaNegocioBase mConexionBBDD=new CapaNegocioBase();
			mConexionBBDD.database.SetUpdate("secundario_linea");
			mConexionBBDD.database.SetModificaciones("id_linea_hidraulica = "+idLineaNueva);
			mConexionBBDD.database.SetFrom(from);
			mConexionBBDD.database.SetWhere(where);
			// Only -1 is a failure, so an update that touches no row still returns true.
			if (mConexionBBDD.database.EjecutaUpdate()==-1) { 
				_logger.Debug("Error despues de ejecutar update");
				return false;
			} else {
				_logger.Debug("Update correcto");
				return true;
			}

		}

		
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetIdUnidadGestion")]
		public object GetIdUnidadGestion(string id_punto_hidrante) {
			// The line lookup can return either an id or an error object. Both are handled by the
			// try below.
			object idLineaHidraulica =  GetIdLineaHidraulica(id_punto_hidrante);
			try{
				CapaNegocioBase mConexionBBDD=new CapaNegocioBase();
				// seleccionamos id_unidad_gestion
				mConexionBBDD.database.SetSelect("id_unidad_gestion");
				// damos dirección de la consulta, pasamos dos from para respetar la estructura del método y pasamos una cadena vacía como último parámetro
				mConexionBBDD.database.SetFrom("linea_hidraulica","","");
				// damos una condición a la consulta
				mConexionBBDD.database.SetWhere("id ="+int.Parse(idLineaHidraulica.ToString()));
				// ejecutamos la consulta, el resultado es un arrayList
				ArrayList result = mConexionBBDD.database.EjecutaSelect();
				if(result.Count > 0) {
					Hashtable idUnidadGestion = (Hashtable)Utilidades.LeerArray(result);		
					return idUnidadGestion["id_unidad_gestion"];
				} else {
					return mConexionBBDD.database.GetError();
				}
			} catch {
				// Any exception inside the try sends back the line lookup's own result. That is
				// usually its error object.
				return idLineaHidraulica;
			}
		}
		

		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetUsosByHidrante")]
		public object GetUsosByHidrante(int id_punto_hidrante) {
			CapaNegocioBase mConexionBBDD=new CapaNegocioBase();
			// The LEFT JOINs keep uses of every type. superficie is null for a use with no
			// uso_agricola row.
			mConexionBBDD.database.SetSelect("uso.id as uso_id, uso_agricola.superficie as superficie,parcela.poligono as poligono, parcela.parcela as parcela, parcela.subparcela as subparcela, municipio.nombre as nombre_municipio, usuario.nombre as nombre_usuario, uso.tipo as tipo, parcela.id_catastro");
			string from = "uso LEFT JOIN uso_agricola ON uso.id = uso_agricola.id_uso LEFT JOIN uso_ganadero ON uso.id = uso_ganadero.id_uso LEFT JOIN uso_industrial ON uso.id = uso_industrial.id_uso LEFT JOIN uso_urbano ON uso.id = uso_urbano.id_uso,rel_hidrante_parcela, punto_hidrante, parcela, municipio, usuario";
			mConexionBBDD.database.SetFrom(from,"","");
			// The inner joins require a parcel, a municipality and a water user. A use missing any
			// of these is left out.
			mConexionBBDD.database.SetWhere("punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante and rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante and parcela.id = uso.id_parcela and municipio.id = parcela.id_municipio and usuario.id = uso.id_usuario_agua and punto_hidrante.id ="+id_punto_hidrante);
			ArrayList result = mConexionBBDD.database.EjecutaSelect();
			// The raw rows go back as Hashtables keyed by the aliases in the select.
			return result;
		}

		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetDatosAsignacionManualHidrante")]
		public ArrayList GetDatosAsignacionManualHidrante(int id_punto_hidrante){
			CapaNegocioBase mConexionBBDD=new CapaNegocioBase();
			// Aggregates all readings of all meters of the hydrant. For example, readings 100, 250
			// and 400 give maximo 400, minimo 100 and consumo 300.
			string select = "distinct punto_hidrante.id, secundario_linea.nombre as secundario_linea_nombre, punto_hidrante.nombre as punto_hidrante_nombre, (max(lectura_punto_hidrante.lectura_contador)) as maximo, (min(lectura_punto_hidrante.lectura_contador)) as minimo, (max(lectura_punto_hidrante.lectura_contador) - min(lectura_punto_hidrante.lectura_contador)) as consumo";
			mConexionBBDD.database.SetSelect(select);
			string from = "linea_hidraulica, secundario_linea, secundario_toma, punto_hidrante, contador_punto_hidrante, lectura_punto_hidrante";
			mConexionBBDD.database.SetFrom(from,"","");
			// The GROUP BY clause is appended to the WHERE text, so it must stay at the end of
			// that string.
			string where = "linea_hidraulica.id = secundario_linea.id_linea_hidraulica and secundario_toma.id_secundario_linea = secundario_linea.id and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea and contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id and lectura_punto_hidrante.id_contador_punto_hidrante = contador_punto_hidrante.id and punto_hidrante.id = "+id_punto_hidrante+" group by punto_hidrante.id, secundario_linea.nombre, punto_hidrante.nombre";
			mConexionBBDD.database.SetWhere(where);
			ArrayList result = mConexionBBDD.database.EjecutaSelect();
			return result;
		}

		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetIdLecturasPuntoHidrante")]
		public ArrayList GetIdLecturasPuntoHidrante(int id_punto_hidrante){
			CapaNegocioBase mConexionBBDD=new CapaNegocioBase();
			// Adds the reading id to the select and the grouping, so each reading forms its own
			// group. For example, a reading of 250 gives maximo 250, minimo 250 and consumo 0 for
			// that row.
			string select = "distinct punto_hidrante.id, secundario_linea.nombre as secundario_linea_nombre, punto_hidrante.nombre as punto_hidrante_nombre, (max(lectura_punto_hidrante.lectura_contador)) as maximo, (min(lectura_punto_hidrante.lectura_contador)) as minimo, (max(lectura_punto_hidrante.lectura_contador) - min(lectura_punto_hidrante.lectura_contador)) as consumo,lectura_punto_hidrante.id as id_lectura_punto_hidrante";
			mConexionBBDD.database.SetSelect(select);
			string from = "linea_hidraulica, secundario_linea, secundario_toma, punto_hidrante, contador_punto_hidrante, lectura_punto_hidrante";
			mConexionBBDD.database.SetFrom(from,"","");
			string where = "linea_hidraulica.id = secundario_linea.id_linea_hidraulica and secundario_toma.id_secundario_linea = secundario_linea.id and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea and contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id and lectura_punto_hidrante.id_contador_punto_hidrante = contador_punto_hidrante.id and punto_hidrante.id = "+id_punto_hidrante+" group by punto_hidrante.id, secundario_linea.nombre, punto_hidrante.nombre, lectura_punto_hidrante.id";
			mConexionBBDD.database.SetWhere(where);
			ArrayList result = mConexionBBDD.database.EjecutaSelect();
			return result;
		}

		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetHidrantesByCambioContador")]
		public object GetHidrantesByCambioContador () {
			// Returns the id and name of each hydrant that has an active meter, once each because
			// of DISTINCT.
			string select = "distinct punto_hidrante.id, punto_hidrante.nombre";
			ListaPuntoHidrante lista_puntos = new ListaPuntoHidrante();
			lista_puntos.SetSelect(select);
			string from = "punto_hidrante,contador_punto_hidrante";
			lista_puntos.SetFrom(from,"","");
			string where = "contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id and contador_punto_hidrante.activo = true";
			lista_puntos.SetWhere(where);
			if (lista_puntos.EjecutaSelect()) {
				// GetListaArray returns the selected rows as they are, not PuntoHidrante entities.
				ArrayList puntos = lista_puntos.GetListaArray();
				return puntos;
			} else {
				return lista_puntos.GetError();
			}

		}

		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetLecturasConsumosUsosPuntoHidrante")]
		public ArrayList GetLecturasConsumosUsosPuntoHidrante(int id_punto_hidrante) {
			CapaNegocioBase mConexionBBDD=new CapaNegocioBase();
			// The outer select aggregates over one row per reading. It gives the first and last
			// dates and readings, and their difference as consumo. For example, readings of 100
			// and then 400 give 300. min() over the names picks the single line and hydrant name
			// shared by all rows.
			string select = "min(fecha_lectura), max(fecha_lectura), min(lectura_contador), max(lectura_contador),(max(lectura_contador) - min(lectura_contador)) as consumo, min(nombre_linea), min(punto_hidrante_nombre)";
			// The FROM text opens a subquery that the WHERE text closes with ") as resul". The two
			// strings only form valid SQL together.
			string from = " ( select punto_hidrante.id, secundario_linea.nombre as secundario_linea_nombre, punto_hidrante.nombre as punto_hidrante_nombre, lectura_punto_hidrante.lectura_contador as lectura_contador,lectura_punto_hidrante.id as id_lectura_punto_hidrante,lectura_punto_hidrante.fecha_lectura as fecha_lectura,\tlinea_hidraulica.nombre as nombre_linea";
			from += " from linea_hidraulica, secundario_linea, secundario_toma, punto_hidrante, contador_punto_hidrante, lectura_punto_hidrante";
			// The inner grouping includes the reading id, so the subquery yields one row per
			// reading for the outer aggregate.
			string where = "linea_hidraulica.id = secundario_linea.id_linea_hidraulica and secundario_toma.id_secundario_linea = secundario_linea.id and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea and contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id and lectura_punto_hidrante.id_contador_punto_hidrante = contador_punto_hidrante.id and punto_hidrante.id = "+id_punto_hidrante+" group by punto_hidrante.id, secundario_linea.nombre, punto_hidrante.nombre, lectura_punto_hidrante.id, lectura_punto_hidrante.lectura_contador, lectura_punto_hidrante.fecha_lectura, linea_hidraulica.nombre";
			where+= " ) as resul";
			mConexionBBDD.database.SetSelect(select);
			mConexionBBDD.database.SetFrom(from,"","");
			mConexionBBDD.database.SetWhere(where);
			// The new list is replaced by the list that EjecutaSelect returns.
			ArrayList result = new ArrayList();
			result = mConexionBBDD.database.EjecutaSelect();
			
			return result;
		}

      
		
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetLecturasConsumosUsosLinea")]
		public ArrayList GetLecturasConsumosUsosLinea(int idLineaHidraulica){

			// Builds per-hydrant reading aggregates for every hydrant on a hydraulic line.
			LineaHidraulicaManager linea = new LineaHidraulicaManager();
			ArrayList puntos_linea = new ArrayList();
			// Each element is expected to be a Hashtable with an "id" key, which is read below.
			puntos_linea = linea.GetPuntosHidrantes2(idLineaHidraulica);
			IEnumerator numeroPuntos = puntos_linea.GetEnumerator();
			Hashtable puntoLinea;
			int iterator=1;
			ArrayList LecturasConsumosLinea = new ArrayList();
			// The counter bounds the enumerator to the list's Count, with one MoveNext per pass.
			// For example, 3 hydrants give 3 passes.
			while(iterator <= puntos_linea.Count) {
				numeroPuntos.MoveNext();
				puntoLinea = (Hashtable)numeroPuntos.Current;
				int id_punto_hidrante = int.Parse(puntoLinea["id"].ToString());
				// Each hydrant contributes the rows of its own aggregate query. AddRange flattens
				// them into one list.
				LecturasConsumosLinea.AddRange(GetLecturasConsumosUsosPuntoHidrante(id_punto_hidrante));
				iterator++;
			}
			return LecturasConsumosLinea;
		}


        /// <summary>
		/// Método que recibe un id de punto hidrante y devuelve una lista de los usos que 
		/// pertenecen a ese punto hidrante.
		/// </summary>
		/// <param name="id_punto_hidrante"> <c>id_punto_hidrante</c>  </param>
		/// <returns>
		/// lista de usos
		/// </returns>
	
   [SoapMethod(SoapAction="uri:PuntoHidranteManager/GetLecturasUsosByPuntoHidrante")]
   public ArrayList GetLecturasUsosByPuntoHidrante(int id_punto_hidrante) { 
		ArrayList Lista = new ArrayList();
		
			CapaNegocioBase mConexionBBDD=new CapaNegocioBase();
			// In PostgreSQL, concatenating with a NULL part gives NULL. A user with no second
			// surname therefore gets a null usuario value.
			string select = "uso.tipo, usuario.apellido1 || ' ' || usuario.apellido2 || ' ' || usuario.nombre as usuario, parcela.poligono || '-' || parcela.parcela || '-' || parcela.subparcela as datos_parcela, municipio.nombre ";
			string from = "uso, usuario, parcela, municipio, rel_hidrante_parcela";
			// The municipality is joined through the user's municipality, not the parcel's. The
			// hydrant is reached through the parcel relation.
			string where = "uso.id_usuario_agua = usuario.id "+" and uso.id_parcela = parcela.id "+" and usuario.id_municipio = municipio.id "+" and id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela and rel_hidrante_parcela.idpuntohidrante = "+id_punto_hidrante;
			mConexionBBDD.database.SetSelect(select);
			mConexionBBDD.database.SetFrom(from,"","");
			mConexionBBDD.database.SetWhere(where);
			// The database layer's list replaces the empty list created above.
			Lista = mConexionBBDD.database.EjecutaSelect();
		return Lista;
		}



		/// <summary>
		/// Método que recibe un id de uso y lo añade a la relación uso_hidrante
		/// </summary>
		/// <returns>
		/// bool Operacion correcta o fallida
		/// </returns>
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/AddUsoHidrante")]
		public bool AddUsoHidrante(int idUso, int idPuntoHidrante){
			// Links a use to a hydrant. The hydrant and the use must both load, or the method
			// returns false.
			PuntoHidrante hidrante = new PuntoHidrante();
			if (hidrante.LoadPuntoHidrante(idPuntoHidrante)) {
				Uso uso = new Uso();
				if (uso.LoadUso(idUso)) {
					// Stores the loaded hydrant's id on the use, then the use's save result is
					// returned.
					uso.SetPuntoHidrante(hidrante.GetId());
					return uso.SaveUso();
				}
			} return false;


		}

		/// <summary>
		/// Método que recibe un id de uso y elimina la tupla de uso_hidrante correspondiente
		/// </summary>
		/// <returns>
		/// bool Operación correcta o fallida
		/// </returns>
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/DeleteUsoHidrante")]
		public object DeleteUsoHidrante (int idUso) {
			// Returns true on success and the use's error object otherwise, hence the object
			// return type.
			Uso uso = new Uso();
			if (uso.LoadUso(idUso)) {
				// Setting null detaches the use from any hydrant. The change is persisted by the
				// save below.
				uso.SetPuntoHidrante(null);
				if (uso.SaveUso()) {
					return true;
				}
			}
			// Reached when the load or the save fails. In both cases the use's own error object is
			// returned.
			return uso.GetError();

		}

		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetUsosWithParcelasSinAsignar")]
		public Hashtable[] GetUsosWithParcelasSinAsignar() {
			Hashtable[] Lista = new Hashtable[0];
			CapaNegocioBase mConexionBBDD=new CapaNegocioBase();
			// Selects unassigned uses, meaning those with no hydrant, together with their parcel
			// identifiers and the municipality and province codes.
			mConexionBBDD.database.SetSelect("uso.id, uso.tipo, parcela.parcela, parcela.poligono, parcela.subparcela, municipio.codigo_catastral, provincia.codigo_catastral as cod");
			mConexionBBDD.database.SetFrom("uso, parcela,  municipio, provincia","","");
			mConexionBBDD.database.SetWhere("uso.id_punto_hidrante is null and provincia.id = municipio.id_provincia AND uso.id_parcela = parcela.id and municipio.id = parcela.id_municipio ");
			mConexionBBDD.database.SetOrderBy("uso.id");
			ArrayList resultado = mConexionBBDD.database.EjecutaSelect();
			// The array is sized to the row count, so no rows give an empty array.
			Hashtable[] usos = new Hashtable[resultado.Count];
			Hashtable uso;
			for (int i=0;i<resultado.Count;i++){
				uso = (Hashtable)resultado[i];
				// Adds a superficie key to each row, with one extra query per row. For example, 50
				// rows run 50 more queries.
				uso["superficie"] = GetSuperficieUso(uso["id"].ToString(),uso["tipo"].ToString());
				usos[i]=uso;
			}
			return usos;
		}

		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetLecturasConsumosUsosByUso")]
		public ArrayList GetLecturasConsumosUsosByUso(int idUso){
			CapaNegocioBase mConexionBBDD=new CapaNegocioBase();
			// Aggregates the readings tied to consumption periods that have a row for this use.
			// There is one row per hydrant and line name pair, with consumo as the maximum minus
			// the minimum reading.
			string select = "(min(lectura_punto_hidrante.fecha_lectura)) as min_fecha_lectura, (max(lectura_punto_hidrante.fecha_lectura)) as max_fecha_lectura,  (min(lectura_punto_hidrante.lectura_contador)) as min_lectura_contador, (max(lectura_punto_hidrante.lectura_contador)) as max_lectura_contador,  (max(lectura_punto_hidrante.lectura_contador) - min(lectura_punto_hidrante.lectura_contador)) as consumo,  linea_hidraulica.nombre as min_nombre_linea, punto_hidrante.nombre as min_punto_hidrante_nombre ";
			string from = "consumo_uso_contador, consumo_total_lecturas_contador, lectura_punto_hidrante, contador_punto_hidrante,  punto_hidrante, linea_hidraulica, secundario_linea, secundario_toma";
			// The chain runs from the use's consumption, to the period, to the reading, meter and
			// hydrant, and then through intake and secondary line to the hydraulic line.
			string where = "consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id  and lectura_punto_hidrante.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id  and contador_punto_hidrante.id = lectura_punto_hidrante.id_contador_punto_hidrante  and punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante  and linea_hidraulica.id = secundario_linea.id_linea_hidraulica  and secundario_toma.id_secundario_linea = secundario_linea.id  and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea  and consumo_uso_contador.id_uso = "+idUso;
			where +=" group by punto_hidrante.nombre, linea_hidraulica.nombre ";
			mConexionBBDD.database.SetSelect(select);
			mConexionBBDD.database.SetFrom(from,"","");
			mConexionBBDD.database.SetWhere(where);
			ArrayList result = new ArrayList();
			result = mConexionBBDD.database.EjecutaSelect();
			
			return result;
		}

		
		/// <summary>
		/// Returns the surface of one use as text, chosen by its type. Agricultural uses read
		/// superficie, and the other three read hect_equiparadas. A type matching none of the
		/// loaded names returns an empty string.
		/// </summary>
		private string GetSuperficieUso(string id, string tipo){
			CapaNegocioBase mConexionBBDD = new CapaNegocioBase();
			// String == compares values. tipo must equal the configured name exactly, with the
			// same case and spacing.
			if(tipo == tipo_uso_agricola) {
				mConexionBBDD.database.SetSelect("uso_agricola.superficie ");
				mConexionBBDD.database.SetFrom("uso_agricola","","");
				mConexionBBDD.database.SetWhere("uso_agricola.id_uso = "+id);
				ArrayList result = mConexionBBDD.database.EjecutaSelect();
				// Each branch reads the first row. At least one row must exist for the use id, or
				// the index throws.
				Hashtable superficie = (Hashtable)result[0];
				return superficie["superficie"].ToString();


			} else if (tipo == tipo_uso_ganadero) {
				// Livestock uses read hect_equiparadas from their own table.
				mConexionBBDD.database.SetSelect("uso_ganadero.hect_equiparadas ");
				mConexionBBDD.database.SetFrom("uso_ganadero","","");
				mConexionBBDD.database.SetWhere("uso_ganadero.id_uso = "+id);
				ArrayList result = mConexionBBDD.database.EjecutaSelect();
				Hashtable superficie = (Hashtable)result[0];
				return superficie["hect_equiparadas"].ToString();

			} else if (tipo == tipo_uso_industrial) {
				// Industrial uses read the same column from uso_industrial.
				mConexionBBDD.database.SetSelect("uso_industrial.hect_equiparadas ");
				mConexionBBDD.database.SetFrom("uso_industrial","","");
				mConexionBBDD.database.SetWhere("uso_industrial.id_uso = "+id);
				ArrayList result = mConexionBBDD.database.EjecutaSelect();
				Hashtable superficie = (Hashtable)result[0];
				return superficie["hect_equiparadas"].ToString();

			} else if (tipo == tipo_uso_urbano) {
				// Urban uses read the same column from uso_urbano.
				mConexionBBDD.database.SetSelect("uso_urbano.hect_equiparadas ");
				mConexionBBDD.database.SetFrom("uso_urbano","","");
				mConexionBBDD.database.SetWhere("uso_urbano.id_uso = "+id);
				ArrayList result = mConexionBBDD.database.EjecutaSelect();
				Hashtable superficie = (Hashtable)result[0];
				return superficie["hect_equiparadas"].ToString();
			} else {
				return "";
			}
		}


		//
		// Exportar archivo xml con hidrantes para aplicación HidranteWebVales
		//
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetListaDesplegableAll")]
		public object GetListaDesplegableAll() {
			// Uses the same dropdown loader as GetListaByWhere, passing an empty filter string.
			ListaPuntoHidrante lista_punto_hidrante = new ListaPuntoHidrante();
			ArrayList lphl = lista_punto_hidrante.LoadPuntosHidrantesDesplegable("");
			return lphl;
		}
        
		// recibimos un id de parcela y nos devolvermos el vector de puntos hidrantes asociado a esa parcela
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/GetListaDesplegableByParcela")]
		public object GetListaDesplegableByParcela(int idParcela) {
			_logger.Info("Entro en GetListaDesplegableByParcela ");
			_logger.Debug("valor del parametro idParcela "+idParcela);
			ListaPuntoHidrante lista_punto_hidrante = new ListaPuntoHidrante();
			// Finds hydrants through the parcel relation by parcel id, not through uses.
			lista_punto_hidrante.SetFrom("punto_hidrante,rel_hidrante_parcela","","");
			lista_punto_hidrante.SetWhere("punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante and rel_hidrante_parcela.idparcela = "+idParcela);
			_logger.Debug("antes de ejecutar query, ya asignado from y where");
			if(lista_punto_hidrante.EjecutaSelect()) {
				_logger.Debug("Ejecuta bien el select ");
				PuntoHidrante[] hidrantes_parcela = lista_punto_hidrante.LoadPuntosHidrantes();
				// A null array is reported through the list's error object, just like a failed
				// select.
				if(hidrantes_parcela != null) {
					_logger.Info("Devuelve la lista de hidrantes de la parcela "+hidrantes_parcela.Length);
					return hidrantes_parcela;
				} else {
					_logger.Info("No hay hidrantes seleccionados en esa parcela");
					return lista_punto_hidrante.GetError();
				}
			} else {
				_logger.Info("Devuelve error en la lita de hidrantes de la parcela ");
				return lista_punto_hidrante.GetError();
			}

		}

		
		// método que recorre toda la lista de hidrantes
		// recoge el valor de la superficie y la suma de usuarios, el login del usuario
		// luego escribe en el archivo XML la información correspondiente
		[SoapMethod(SoapAction="uri:PuntoHidranteManager/ExportarHidrantesWebVales")]
		public string ExportarHidrantesWebVales() {
			// Collects, for each hydrant feeding uses of the two uso.tipo values named in the
			// filter, its name, id and maximum flow, plus per-user surface totals. The result is
			// serialized to an XML file, and only the file name is returned.
			_logger.Info("Entro en ExportarHidrantesWebVales");
			ListaHidrantesWebVales lista_hidrantes = new ListaHidrantesWebVales();
			
			ListaPuntoHidrante lista_punto_hidrante = new ListaPuntoHidrante();
			lista_punto_hidrante.SetFrom("punto_hidrante,rel_hidrante_parcela,uso","","");
			// Joins through the parcel relation to uses, filtered on two fixed uso.tipo values.
			lista_punto_hidrante.SetWhere("punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante AND rel_hidrante_parcela.idhidranteparcela =uso.id_punto_hidrante AND (uso.tipo = 'Agrícola' OR uso.tipo='Precario')");
			_logger.Debug("Recuperar Puntos Hidrantes");
			if(lista_punto_hidrante.EjecutaSelect()) {
				_logger.Debug("Ejecuta bien el select ");
				PuntoHidrante[] hidrantes_parcela = lista_punto_hidrante.LoadPuntosHidrantes();
				
				if(hidrantes_parcela != null) {
					_logger.Info("Recorrer la lista de hidrantes");
					
					for(int i=0;i<hidrantes_parcela.Length;i++) {
						
						// One export entry per hydrant. A null maximum flow becomes 0 through
						// GetValueOrDefault.
						hidrantevales hidrante = new QUAVALIO.hidrantevales();
						hidrante.nombre = hidrantes_parcela[i].GetNombre();
						hidrante.idpuntohidrante = hidrantes_parcela[i].GetId().Value;
						hidrante.caudal_max = hidrantes_parcela[i].GetCaudalMaximo().GetValueOrDefault();
						
						// Sums agricultural and precarious surface per user code. COALESCE turns a
						// missing sum into 0. For example, 2.5 agricultural and no precarious
						// gives 2.5.
						string select = "SELECT distinct usuario.codigo_usuario, COALESCE(Sum(uso_agricola.superficie), 0) + COALESCE(Sum(uso_precario.superficie), 0) AS superficie";
						string from = " FROM (rel_hidrante_parcela INNER JOIN (usuario INNER JOIN uso ON usuario.id = uso.id_usuario_agua) ON rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante) LEFT JOIN uso_agricola ON uso.id = uso_agricola.id_uso LEFT JOIN uso_precario ON uso.id = uso_precario.id_uso";
						string where = " WHERE rel_hidrante_parcela.idpuntohidrante="+hidrante.idpuntohidrante.ToString();
						string group_by = " GROUP BY usuario.codigo_usuario";
						string order_by = " ORDER BY codigo_usuario";
						// Lists the same two column names that the loop below reads back from each
						// row.
						string lastfield = " codigo_usuario, superficie" ;
						// A complete SQL statement, run through the two-argument EjecutaSelect
						// instead of the builder setters.
						string query = select+from+where+group_by+order_by;
						
						CapaNegocioBase mConexionBBDD=new CapaNegocioBase();
						_logger.Debug("Ejecutar query que recupera usuarios");
						ArrayList usuarios = mConexionBBDD.database.EjecutaSelect(query,lastfield);
						
						for(int j=0;j<usuarios.Count;j++) {
							Hashtable usuario = (Hashtable)usuarios[j];
							// Rows with an empty user code are skipped. The others must parse as
							// int for the code and as double, in the current culture, for the
							// surface.
							if(usuario["codigo_usuario"].ToString().Length > 0) {
								usuariohidrantevales usuariohidrante = new usuariohidrantevales();
								usuariohidrante.codigousuario = int.Parse(usuario["codigo_usuario"].ToString());
								usuariohidrante.superficie = double.Parse(usuario["superficie"].ToString());
								hidrante.usuarioshidrante.Add(usuariohidrante);
							}
						}
						// The hydrant is added even when no user rows qualified.
						lista_hidrantes.datos.Add(hidrante);
					}
					_logger.Debug("Recorridos todos los hidrantes");
				}
			}

			string archivoXml = "hidrantes.xml";
			// The file goes in the temporary folder returned by Utilidades.GetPathTmp, joined with
			// a backslash.
			string pathXml = Utilidades.GetPathTmp() + "\\" + archivoXml;
			// Runs even when the select failed or returned null. In that case the file holds
			// whatever lista_hidrantes contains.
			lista_hidrantes.GenerateXmlSerialization(pathXml);

			// Returns only the file name, not the full path.
			return archivoXml;
			

		}

	}
}
