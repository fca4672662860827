/*
 * Keeps one hydrant point in memory and moves it to and from the punto_hidrante table. Rows come
 * in through the Load methods and EscribirAtributos, and go back out through SavePuntoHidrante,
 * which picks Insertar or Actualizar. The setters check lengths, numeric formats and ranges
 * against static limits that the first constructor call reads from PuntoHidrante_conf.xml, so
 * every instance shares them. Around the point the class keeps lists of uses and meters, replaces
 * the active meter, moves the point within its route's order, and splits a meter's consumption
 * between the point's uses. All queries share the inherited database and err objects: each method
 * sets its own SELECT, FROM and WHERE before it executes, and database errors are appended to err.
 */
using System;
using System.Collections;
using log4net;
using System.Runtime.Serialization;
using QUAVALIO;
namespace QUAVALIO
{
	[Serializable]
	public class PuntoHidrante:CapaNegocioBase, ISerializable
	{
		/// <summary>
		/// Number of rows a query must return for SeleccionarFila to accept it; zero rows, or two
		/// or more, are rejected.
		/// </summary>
		private const int filas_seleccionadas = 1;
		
		private static readonly ILog _logger =
        LogManager.GetLogger("PuntoHidrante");
		/// <summary>
		/// Primary key of the row. Null means the point is not stored yet, and SavePuntoHidrante
		/// reads that as an insert; a non-null value is read as an update.
		/// </summary>
		private Nullable <int>	A_id = null;
		
		
		/// <summary>
		/// Meters of the point. GenerarListaContadores replaces this list's content with the
		/// database rows, while AddContador appends new, unsaved meters to it.
		/// </summary>
		private ArrayList ListaContadores = new ArrayList();
		/// <summary>
		/// The Fallados lists hold integer positions into the matching list, one for each item
		/// whose save returned false; the public getters hand out these same list objects, not
		/// copies.
		/// </summary>
		private ArrayList ListaContadoresFallados = new ArrayList();
		private ArrayList ListaUsoAgricola = new ArrayList();
		private ArrayList ListaUsoAgricolaFallados = new ArrayList();
		private ArrayList ListaUsoPrecario = new ArrayList();
		private ArrayList ListaUsoPrecarioFallados = new ArrayList();
		private ArrayList ListaUsoGanadero = new ArrayList();
		private ArrayList ListaUsoGanaderoFallados = new ArrayList();
		private ArrayList ListaUsoIndustrial = new ArrayList();
		private ArrayList ListaUsoIndustrialFallados = new ArrayList();
		private ArrayList ListaUsoUrbano = new ArrayList();
		private ArrayList ListaUsoUrbanoFallados = new ArrayList();
		/// <summary>
		/// Id read from id_secundario_toma. EscribirAtributos loads the SecundarioLinea with it to
		/// fill the line and material fields below, and SavePuntoHidrante refuses to save while it
		/// is null.
		/// </summary>
		private Nullable <int>	A_IdSecundarioToma;
		/// <summary>
		/// Route object, created in the constructor. SetRecorrido loads a route into this same
		/// object, so a null id inside it means the point has no route.
		/// </summary>
		private Recorrido	A_obj_recorrido;
		/// <summary>
		/// Helper that CambiarPosiciones uses to read and rewrite order values in lists of rows.
		/// </summary>
		private CambiarOrden	A_obj_cambiarOrden;
		private Nullable <double>	A_caudalMaximo = null;
		/// <summary>
		/// Static limits that InitParameters reads once and all instances share. A limit left null
		/// makes the lifted comparisons against it false, so a length check then refuses any text
		/// and a range check refuses any number.
		/// </summary>
		private static Nullable <int>	A_NombreTelecontrol_tamanyo = null;
		private static Nullable <int>	A_Nombre_tamanyo = null;
		private static Nullable <int>	A_descripcion_tamanyo = null;
		private static Nullable <int>	A_tipoHidrante_tamanyo = null;
		private static Nullable <int>	A_TipoLectura_tamanyo = null;
		private static Nullable <int>	A_caudalMaximo_tamanyo = null;
		private static Nullable <int>	A_caudalMaximo_pDecimal = null;
		private static Nullable <int>	A_caudalMaximo_rInferior = null;
		private static Nullable <int>	A_caudalMaximo_rSuperior = null;
		private static Nullable <int>	A_presionMaxima_tamanyo = null;
		private static Nullable <int>	A_presionMaxima_pDecimal = null;
		private static Nullable <int>	A_presionMaxima_rInferior = null;
		private static Nullable <int>	A_presionMaxima_rSuperior = null;
		private static Nullable <int>	A_presionNominal_tamanyo = null;
		private static Nullable <int>	A_presionNominal_pDecimal = null;
		private static Nullable <int>	A_presionNominal_rInferior = null;
		private static Nullable <int>	A_presionNominal_rSuperior = null;
		private Nullable <double>	A_presionMaxima = null;
		private Nullable <double>	A_presionNominal = null;
		private bool	A_contador = false;
		private bool	A_limitadorCaudal = false;
		private bool	A_reguladorPresion = false;
		private string	A_descripcion = "";
		private string	A_tipoHidrante = "";
		private string	A_TipoLectura = "";
		/// <summary>
		/// Hours are kept as text; SetHoraInicio and SetHoraFin accept at most five characters.
		/// </summary>
		private string	A_HoraInicio = "";
		private string	A_HoraFin = "";
		private Nullable <int>	A_OrdenHidrante = null;
		private string	A_NombreTelecontrol = "";
		private string	A_Nombre = "";
		private string	A_NombreLinea = "";
		private Nullable <int>	A_IdLinea;
		private Nullable <int>	A_IdMaterialSecundarioLinea;
		private string	A_MaterialSecundarioLinea;
		/// <summary>
		/// Set by InitParameters after the limits are read, so later constructions skip the XML
		/// reads.
		/// </summary>
		private static bool check_init = false;
		
		// DECLARACIÓN DE METODOS
		/// <summary>
		/// Obtener los usos precarios del punto
		/// </summary>
		/// <returns></returns>
		public UsoPrecario[] GetUsosPrecarios(){
			// Copies the list into a new typed array, so replacing or reordering array slots
			// doesn't touch the list, though the items are the same objects. An empty list gives
			// an empty array, not null.
			UsoPrecario[] usos = new UsoPrecario[ListaUsoPrecario.Count];
			for (int i=0;i < ListaUsoPrecario.Count; i++){
				usos[i]=(UsoPrecario) ListaUsoPrecario[i];
			}
			return usos;
		}
		/// <summary>
		/// Añadir un uso precario al punto
		/// </summary>
		/// <param name="uso"></param>
		/// <returns></returns>
		public bool AddUsoPrecario(UsoPrecario uso){
			// A null use is refused with false. Nothing checks for duplicates, so the same use can
			// be added twice.
			if (uso != null){
				ListaUsoPrecario.Add(uso);
				return true;
			}else{
				return  false;
			}
		}
		
		/// <summary>
		/// Obtener los usos Agrarios del punto
		/// </summary>
		/// <returns></returns>
		public UsoAgricola[] GetUsosAgricolas(){
			// Same copy as GetUsosPrecarios. The cast fails only if the list holds something other
			// than UsoAgricola, and neither AddUsoAgricola nor GenerarListas puts anything else
			// there.
			UsoAgricola[] usos = new UsoAgricola[ListaUsoAgricola.Count];
			for (int i=0;i < ListaUsoAgricola.Count; i++){
				usos[i]=(UsoAgricola) ListaUsoAgricola[i];
			}
			return usos;
		}
		/// <summary>
		/// Añadir un uso agricola al punto
		/// </summary>
		/// <param name="uso"></param>
		/// <returns></returns>
		public bool AddUsoAgricola(UsoAgricola uso){
			if (uso != null){
				ListaUsoAgricola.Add(uso);
				return true;
			}else{
				return  false;
			}
		}
		
		/// <summary>
		/// Obtener los usos agrícolas no guardados
		/// </summary>
		/// <returns></returns>
		public ArrayList GetUsosAgricolasFallados(){
			// Returns the live list of failed positions from the latest SaveUsosAgricolas; it
			// stays empty until that method runs.
			return ListaUsoAgricolaFallados;
		}
		/// <summary>
		/// Obtener los usos Ganaderos del punto
		/// </summary>
		/// <returns></returns>
		public UsoGanadero[] GetUsosGanaderos(){
			UsoGanadero[] usos = new UsoGanadero[ListaUsoGanadero.Count];
			for (int i=0;i < ListaUsoGanadero.Count; i++){
				usos[i]=(UsoGanadero) ListaUsoGanadero[i];
			}
			return usos;
		}
		/// <summary>
		/// Añadir un uso Ganadero al punto
		/// </summary>
		/// <param name="uso"></param>
		/// <returns></returns>
		public bool AddUsoGanadero(UsoGanadero uso){
			if (uso != null){
				ListaUsoGanadero.Add(uso);
				return true;
			}else{
				return  false;
			}
		}
		
		/// <summary>
		/// Obtener los usos Ganaderos no guardados
		/// </summary>
		/// <returns></returns>
		public ArrayList GetUsosGanaderosFallados(){
			return ListaUsoGanaderoFallados;
		}
		/// <summary>
		/// Obtener los usos Indsutriales del punto
		/// </summary>
		/// <returns></returns>
		public UsoIndustrial[] GetUsosIndustriales(){
			UsoIndustrial[] usos = new UsoIndustrial[ListaUsoIndustrial.Count];
			for (int i=0;i < ListaUsoIndustrial.Count; i++){
				usos[i]=(UsoIndustrial) ListaUsoIndustrial[i];
			}
			return usos;
		}
		/// <summary>
		/// Añadir un uso industrial al punto
		/// </summary>
		/// <param name="uso"></param>
		/// <returns></returns>
		public bool AddUsoIndustrial(UsoIndustrial uso){
			if (uso != null){
				ListaUsoIndustrial.Add(uso);
				return true;
			}else{
				return  false;
			}
		}
		
		/// <summary>
		/// Obtener los usos Industriales no guardados
		/// </summary>
		/// <returns></returns>
		public ArrayList GetUsosIndustrialesFallados(){
			return ListaUsoIndustrialFallados;
		}
		/// <summary>
		/// Obtener los usos Urbanos del punto
		/// </summary>
		/// <returns></returns>
		public UsoUrbano[] GetUsosUrbanos(){
			UsoUrbano[] usos = new UsoUrbano[ListaUsoUrbano.Count];
			for (int i=0;i < ListaUsoUrbano.Count; i++){
				usos[i]=(UsoUrbano) ListaUsoUrbano[i];
			}
			return usos;
		}
		/// <summary>
		/// Añadir un uso urbano al punto
		/// </summary>
		/// <param name="uso"></param>
		/// <returns></returns>
		public bool AddUsoUrbano(UsoUrbano uso){
			if (uso != null){
				ListaUsoUrbano.Add(uso);
				return true;
			}else{
				return  false;
			}
		}
		
		/// <summary>
		/// Obtener los usos Urbanos no guardados
		/// </summary>
		/// <returns></returns>
		public ArrayList GetUsosUrbanosFallados(){
			return ListaUsoUrbanoFallados;
		}
		/// <summary>
		/// Obtiene los contadores del punto hidrante
		/// </summary>
		/// <returns></returns>
		public ContadorPuntoHidrante[] GetContadores() {
			// Gives the meters currently in memory without reloading them, so it holds whatever
			// GenerarListaContadores or AddContador last left there.
			ContadorPuntoHidrante[] contadores = new ContadorPuntoHidrante[ListaContadores.Count];
			for(int i = 0; i < ListaContadores.Count; i++) {
				contadores[i] = (ContadorPuntoHidrante)ListaContadores[i];
			}
			return contadores;
		}
		
		/// <summary>
		/// Obtiene el contador activo del punto hidrante. Nunca debería ser nulo!!!!!!!!!
		/// </summary>
		/// <returns></returns>
		public ContadorPuntoHidrante GetContadorActivo() {
			
			// Builds a fresh meter and asks it to load the active meter of A_id from the database,
			// so the result doesn't depend on ListaContadores. If that load fails, the result is
			// null.
			_logger.Info ("Entro en GetContadorActivo");
			ContadorPuntoHidrante obj_contador = new ContadorPuntoHidrante();
			_logger.Info ("Recupero el contador activo "+A_id.ToString()+"--"+A_Nombre);
				
			if(obj_contador.LoadContadorPuntoHidranteActivo(A_id))
			{
				return obj_contador;
				
			}
			
			return null;
				

		}

		/// <summary>
		/// Cambia el contador actual por otro
		/// </summary>
		/// <param name="lectura_final"></param>
		/// <param name="lectura_inicial"></param>
		/// <returns></returns>
		public bool CambioContador(Nullable <int> lectura_final, Nullable <int> lectura_inicial ) 
		{

			// Recuperar el contador activo
			ContadorPuntoHidrante obj_contador = GetContadorActivo();
			// Without an active meter nothing is changed and the method returns false.
			if(obj_contador == null) return false;
			// The old meter is retired first by giving it today's end date and saving it. The
			// steps below then record its final reading and an incident on it before the new meter
			// is created.
			obj_contador.SetFechaBaja(DateTime.Now);
			obj_contador.SaveContadorPuntoHidrante();


			// CREAR Y GUARDAR NUEVA LECTURA
			LecturaPuntoHidrante lectura = obj_contador.AddLectura();
			// The final reading is the old meter's last value, tied to its id and dated now.
			lectura.SetLecturaContador(lectura_final);
			lectura.SetContador(obj_contador.GetId());
			lectura.SetFecha(DateTime.Now);
			lectura.SaveLecturaPuntoHidrante();


			// CREAR Y GUARDAR NUEVA INCIDENCIA
			IncidenciaContadorPuntoHidrante obj_incidencia = obj_contador.AddIncidencia();
			obj_incidencia.SetFecha(DateTime.Now);
			// The incident text carries this hydrant's id from GetId, not the meter's id.
			obj_incidencia.SetDescripcion("Baja del Contador "+GetId());
			obj_incidencia.SetNombre("Baja del Contador "+GetId());
			obj_incidencia.SetContadorPuntoHidrante(obj_contador.GetId());
			obj_incidencia.SaveIncidenciaContadorPuntoHidrante();


			// CREAR Y GUARDAR NUEVO CONTADOR
			ContadorPuntoHidrante obj_contador_nuevo = AddContador();
			obj_contador_nuevo.SetFechaInstalacion(DateTime.Now);
			obj_contador_nuevo.SetPuntoHidrante(A_id);
			obj_contador_nuevo.SetActivo(true);
			obj_contador_nuevo.SaveContadorPuntoHidrante();


			
			
			
			// CREAR Y GUARDAR NUEVA LECTURA
			LecturaPuntoHidrante lectura_nueva = obj_contador_nuevo.AddLectura();
			// The initial reading is the starting count of the new meter, and later consumption is
			// measured from it.
			lectura_nueva.SetLecturaContador(lectura_inicial);
			lectura_nueva.SetContador(obj_contador_nuevo.GetId());
			lectura_nueva.SetFecha(DateTime.Now);
			lectura_nueva.SaveLecturaPuntoHidrante();

			return true;		
		}
		
		/// <summary>
		/// Borra un contador del punto hidrante. Uso interno, NO USAR
		/// </summary>
		/// <returns></returns>
		public bool DeleteContador(Nullable<int> id) {
			// Searches the in-memory list only, so a meter that was never loaded into it returns
			// false even if it exists in the database. The first match is deleted from the
			// database and then removed from the list.
			for(int i = 0; i < ListaContadores.Count; i++) {
				ContadorPuntoHidrante p_contador = (ContadorPuntoHidrante)ListaContadores[i];
				// This is a nullable comparison: a null id matches the first meter whose id is
				// also null.
				if(p_contador.GetId() == id) {
					p_contador.DeleteContadorPuntoHidrante();
					ListaContadores.RemoveAt(i);
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Borra todos los contadores del punto hidrante
		/// </summary>
		/// <returns></returns>
		public bool DeleteContadores() {
			_logger.Info("DeleteContadores");
			// Reloads the meters from the database before deleting them, in place of the ones
			// already in the list.
			GenerarListaContadores();
			
			// The array follows the list positions while items are removed, and the decrement
			// after RemoveAt keeps i on the same slot. With three meters, i=0 deletes the first
			// one, the list shrinks to two, and i goes to -1 and back to 0 for the next one.
			ContadorPuntoHidrante[] p_contadores = new ContadorPuntoHidrante[ListaContadores.Count];
			for(int i = 0; i < ListaContadores.Count; i++) 
			{
				p_contadores[i] = (ContadorPuntoHidrante)ListaContadores[i];
				
				_logger.Info("borrando contador "+p_contadores[i].GetId().Value.ToString());
				// The first failed delete returns false at once, leaving that meter and the ones
				// after it in the list; meters already deleted stay deleted.
				if(!p_contadores[i].DeleteContadorPuntoHidrante())
				{	
				_logger.Error("/*****ERROR AL BORRAR CONTADOR");
					return false;
				}
				_logger.Info("CONTADOR BIEN BORRADO");
				ListaContadores.RemoveAt(i);
				i--;
				
				
				
			}
			return true;
		}
		
		/// <summary>
		/// Añade un contador a la lista de contadores. Uso interno, NO USAR
		/// </summary>
		/// <returns></returns>
		public ContadorPuntoHidrante AddContador() {
			// ArrayList.Add returns the new index, which is used to hand back that same new,
			// unsaved meter for the caller to fill and save.
			int posicion = ListaContadores.Add(new ContadorPuntoHidrante());
			return (ContadorPuntoHidrante)ListaContadores[posicion];
		}
		
		/// <summary>
		/// Devuelve el número de contadores relacionados con el punto hidrante
		/// </summary>
		/// <returns></returns>
		public int numeroContadores() {
			_logger.Info("Antes de generar lista de Contadores");
			// Each call reads the database rows again in place of the list's.
			GenerarListaContadores();
			return ListaContadores.Count;
		}

		/// <summary>
		/// Constructor por defecto
		/// </summary>
		public PuntoHidrante()
		{
			// The route and order helpers must exist before any load, because EscribirAtributos
			// and SetRecorrido load into A_obj_recorrido rather than create it.
			A_obj_cambiarOrden = new CambiarOrden();
			A_obj_recorrido = new Recorrido();
			InitParameters();
		}

		private void InitParameters() 
		{
			// Only the first constructor call reads the file; after that the static flag skips the
			// whole block. Each limit is looked up by two names in PuntoHidrante_conf.xml.
			string fic_xml = "PuntoHidrante_conf.xml";
			/************************NOMBRE TELECONTROL*********************/
			if (check_init == false) 
			{
				A_Nombre_tamanyo = Utilidades.GetVariableXml(fic_xml,"nombre","tamanyo");
				A_NombreTelecontrol_tamanyo = Utilidades.GetVariableXml(fic_xml,"nombre_telecontrol","tamanyo");
				/*********************DESCRIPCION******************************/
				A_descripcion_tamanyo = Utilidades.GetVariableXml(fic_xml,"descripcion","tamanyo");
				/*********************TIPOHIDRANTE******************************/
				A_tipoHidrante_tamanyo = Utilidades.GetVariableXml(fic_xml,"tipo_hidrante","tamanyo");
				A_TipoLectura_tamanyo = Utilidades.GetVariableXml(fic_xml,"tipo_lectura","tamanyo");
				

				/********************CAUDALMAXIMO****************************/
				A_caudalMaximo_tamanyo = Utilidades.GetVariableXml(fic_xml,"caudal_maximo","tamanyo");
				A_caudalMaximo_pDecimal = Utilidades.GetVariableXml(fic_xml,"caudal_maximo","parteDecimal");
				A_caudalMaximo_rInferior = Utilidades.GetVariableXml(fic_xml,"caudal_maximo","rangoInferior");
				A_caudalMaximo_rSuperior = Utilidades.GetVariableXml(fic_xml,"caudal_maximo","rangoSuperior");
				/********************PRESIONMAXIMA****************************/
				A_presionMaxima_tamanyo = Utilidades.GetVariableXml(fic_xml,"presion_maxima","tamanyo");
				A_presionMaxima_pDecimal = Utilidades.GetVariableXml(fic_xml,"presion_maxima","parteDecimal");
				A_presionMaxima_rInferior = Utilidades.GetVariableXml(fic_xml,"presion_maxima","rangoInferior");
				A_presionMaxima_rSuperior = Utilidades.GetVariableXml(fic_xml,"presion_maxima","rangoSuperior");
				/*********************PRESIONNOMINAL******************************/
				A_presionNominal_tamanyo = Utilidades.GetVariableXml(fic_xml,"presion_nominal","tamanyo");
				A_presionNominal_pDecimal = Utilidades.GetVariableXml(fic_xml,"presion_nominal","parteDecimal");
				A_presionNominal_rInferior = Utilidades.GetVariableXml(fic_xml,"presion_nominal","rangoInferior");
				A_presionNominal_rSuperior = Utilidades.GetVariableXml(fic_xml,"presion_nominal","rangoSuperior");

				// The flag is set only after every read has finished, so an exception in one read
				// leaves it false and the next constructor tries again.
				check_init = true;
				
						
			}
		}
		public bool LoadPuntoHidranteByUso(int id)
		{
			
			// Finds the point through rel_hidrante_parcela by matching the given id against
			// idhidranteparcela, the column the use queries compare to uso.id_punto_hidrante.
			// Unlike LoadPuntoHidrante(id), this method doesn't clear the fields first.
			database.SetSelect("punto_hidrante.*");
			database.SetFrom("punto_hidrante,rel_hidrante_parcela","","");
			database.SetWhere ("punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante and rel_hidrante_parcela.idhidranteparcela = " +id) ;
			
			ArrayList lista_query = new ArrayList();
			lista_query = database.EjecutaSelect();
			
			err.AddListaErrores(database.GetError().GetLista());
			
			// Exactly one linked row is needed; none, or more than one, fails with the same -1
			// code as LoadPuntoHidrante.
			if (this.SeleccionarFila(lista_query)) {
				return true;
			}
			else {
				err.SetCodigo("PuntoHidrante-LoadPuntoHidrante-int?-1");
				return false;
			}
		}
		
		public bool LoadPuntoHidranteByName(string nombre)
		{
			
			database.SetSelect("punto_hidrante.*");
			database.SetFrom("punto_hidrante","","");
			// The name is escaped for quotes before it goes into the condition, and success needs
			// exactly one point with that name.
			database.SetWhere ("punto_hidrante.nombre = '"+EscaparSql(nombre)+"'") ;
			
			ArrayList lista_query = new ArrayList();
			lista_query = database.EjecutaSelect();
			
			err.AddListaErrores(database.GetError().GetLista());
			
			if (this.SeleccionarFila(lista_query)) {
				return true;
			}
			else {
				err.SetCodigo("PuntoHidrante-LoadPuntoHidrante-int?-1");
				return false;
			}
		}
		/// <summary>
		/// Recupera un Punto Hidrante y su información
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public bool LoadPuntoHidrante(Nullable<int> id) 
		{
			// Because the fields are cleared first, a failed load leaves the object emptied, with
			// a null id.
			CleanPuntoHidrante();
			ArrayList lista_query = new ArrayList();

			// Error codes: -3 for a null id, -2 when no row has that id, and -1 when a row exists
			// but SeleccionarFila doesn't accept it.
			if(id != null) 
			{
				_logger.Info("Entro en Cargar Punto Hidrante con ID "+id.ToString());
				// Existe runs the id query once, and ConsultaBD runs it again to get the rows.
				if(Existe(id)) 
				{
					
					lista_query = this.ConsultaBD(id);
					if(this.SeleccionarFila(lista_query)) 
					{
						return true;
					}
					else 
					{
						err.SetCodigo("PuntoHidrante-LoadPuntoHidrante-int?-1");
						return false;
					}
				}
				else 
				{
					err.SetCodigo("PuntoHidrante-LoadPuntoHidrante-int?-2");
					return false;
				}
			}
			else 
			{
				err.SetCodigo("PuntoHidrante-LoadPuntoHidrante-int?-3");
				return false;
			}
		}
		/// <summary>
		/// Carga un punto hidrante a partir de una tabla de valores
		/// </summary>
		/// <param name="hash_valores"></param>
		/// <returns></returns>
		public bool LoadPuntoHidrante(Hashtable hash_valores) {
			// Uses the same field mapping as a database load, fed with the caller's table, whose
			// keys must match the column names that EscribirAtributos reads.
			CleanPuntoHidrante();
			// This call is not inside the try of SeleccionarFila, so a missing key or an
			// unparsable value throws to the caller instead of returning false.
			if(this.EscribirAtributos(hash_valores)) {
				return true;
			}
			else {
				err.SetCodigo("PuntoHidrante-LoadPuntoHidrante-Hashtable-1");
				return false;
			}
		}
		
		/// <summary>
		/// Función que comprueba si el resultado de una consulta tiene una única fila, en cuyo caso asigna los valores de dicha fila a las variables asociadas; en caso contrario retornará false
		/// </summary>
		/// <param name="lista_query"></param>
		private bool SeleccionarFila(ArrayList lista_query) 
		{
			try 
			{
				// Example: a query that returns two rows for the same name fails here without
				// touching any field.
				if(lista_query.Count == filas_seleccionadas) 
				{
					Hashtable hash_valores = Utilidades.LeerArray(lista_query);
					if(this.EscribirAtributos(hash_valores)) 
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
				// Any exception while the row is read or mapped, such as a missing column or a
				// value that Parse rejects, becomes false here.
				return false;
			}
		}
		/****************************UTILIDAD*******************************/
		/// <summary>
		/// Función que a partir de una hashtable inicializa los valores de las variables internas asociadas a dichos valores
		/// </summary>
		/// <param name="hash_valores"></param>
		private bool EscribirAtributos(Hashtable hash_valores) 
		{
			Nullable<int> idRecorrido = null;
			// The id is required: it is parsed without an emptiness check, so an empty value
			// throws.
			A_id = Int32.Parse(hash_valores["id"].ToString());
			// An empty route id passes null to SetRecorrido, which keeps the route object as it
			// was. A failed route load sets an error code but doesn't stop the mapping.
			if(hash_valores["id_recorrido"].ToString().Length > 0) 
			{
				idRecorrido = Int32.Parse(hash_valores["id_recorrido"].ToString());
			}
			SetRecorrido(idRecorrido);
			
			// A secondary line id pulls in two more loads: the SecundarioLinea for its line id and
			// material, and the LineaHidraulica for the line's name. If the secondary line doesn't
			// load, the line and material fields keep their earlier values.
			if(hash_valores["id_secundario_toma"].ToString().Length > 0) 
			{				
				A_IdSecundarioToma = Int32.Parse(hash_valores["id_secundario_toma"].ToString());
				
				_logger.Info("Cargar Secundario Linea con id "+A_IdSecundarioToma.ToString());
				
				SecundarioLinea st = new SecundarioLinea();
				
				if (st.LoadSecundarioLinea(A_IdSecundarioToma))
				{
					A_IdLinea = st.GetLineaHidraulica();
					_logger.Info("Cargar Linea Hidraulica con id "+A_IdLinea.ToString());
					LineaHidraulica lh = new LineaHidraulica();
					
					// The line name is set only when the line loads, while A_IdLinea is set either
					// way.
					if (lh.LoadLineaHidraulica(A_IdLinea))
					{
						_logger.Info("Existe la linea y su nombre es "+lh.GetNombre());
						A_NombreLinea = lh.GetNombre();
						
					}
					
					MaterialElementoRed material = st.GetMaterialElementoRed();
					
					if (material != null)
					{
						A_IdMaterialSecundarioLinea = material.GetId();
						A_MaterialSecundarioLinea = material.GetNombre();
					}
										
				}

			}
			

			// Empty numeric columns are skipped, so the field keeps its current value.
			// Double.Parse here reads the text with the current culture's decimal separator.
			if(hash_valores["caudal_maximo"].ToString().Length > 0) 
			{
				A_caudalMaximo = Double.Parse(hash_valores["caudal_maximo"].ToString());
			}
			

			
			if(hash_valores["presion_nominal"].ToString().Length > 0) 
			{
				A_presionNominal = Double.Parse(hash_valores["presion_nominal"].ToString());
			}
			

			
			if(hash_valores["presion_maxima"].ToString().Length > 0) 
			{
				A_presionMaxima = Double.Parse(hash_valores["presion_maxima"].ToString());
			}
			
			if(hash_valores["orden_hidrante"].ToString().Length > 0)
			{
				A_OrdenHidrante = Int32.Parse(hash_valores["orden_hidrante"].ToString());	
			}
			
			
			// The three flags have no emptiness check. bool.Parse accepts only true or false text,
			// in any case and with surrounding spaces, so an empty column throws.
			A_contador = bool.Parse(hash_valores["contador"].ToString());
			
			A_limitadorCaudal = bool.Parse(hash_valores["limitador_caudal"].ToString());
			
			A_reguladorPresion = bool.Parse(hash_valores["regulador_presion"].ToString());
			
			// Text columns are copied as they come, without the length limits that the setters
			// apply.
			A_TipoLectura = hash_valores["tipo_lectura"].ToString();
			
			A_tipoHidrante = hash_valores["tipo_hidrante"].ToString();
			
			A_descripcion = hash_valores["descripcion"].ToString();
			
			A_NombreTelecontrol = hash_valores["nombre_telecontrol"].ToString();
			
			A_Nombre = hash_valores["nombre"].ToString();
			
			// The hours are optional keys, so a table without them keeps the earlier hour text;
			// CleanPuntoHidrante doesn't reset the hours either.
			if (hash_valores.ContainsKey("hora_inicio"))
			{
				A_HoraInicio = hash_valores["hora_inicio"].ToString();
			}
			
			if (hash_valores.ContainsKey("hora_fin"))
			{
				A_HoraFin = hash_valores["hora_fin"].ToString();
			}
			
			
			_logger.Info("Fin de generar Listas");
			
			
			// The method has no other exit, so it returns true whenever it finishes; failures show
			// up only as exceptions.
			return true;
		}
		/****************************UTILIDAD*******************************/
		private void GenerarListaContadores() 
		{
			// Replaces the meter list rather than adding to it, using the rows whose
			// id_punto_hidrante equals A_id. The Clear also drops any unsaved meters added with
			// AddContador.
			ListaContadorPuntoHidrante lista = new ListaContadorPuntoHidrante();
			ListaContadores.Clear();
			lista.SetWhere("contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id AND id_punto_hidrante = "+A_id);
			
			lista.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			ContadorPuntoHidrante[] contador = lista.LoadContadorPuntoHidrante();
			if(contador != null)
				for(int i = 0; i < contador.Length; i++) 
				{
					ListaContadores.Add(contador[i]);
				}
		}
		
		/****************************UTILIDAD*******************************/
		public void GenerarListas() 
		{
			// Fills the five use lists with the active uses linked to this point. Each query joins
			// the use-type table to uso, uso_activo and rel_hidrante_parcela, so a use counts only
			// if it has a uso_activo row and its hydrant-parcel link points to A_id. The lists are
			// appended to without being cleared, so a second call adds each use again.
			ListaUsosAgricolas lista_agricolas = new ListaUsosAgricolas();
			lista_agricolas.SetSelect("uso_agricola.id_uso, uso_agricola.coef_amortizacion, uso_agricola.id_rel_tipo_riego_parcela, uso_agricola.superficie");
			lista_agricolas.SetFrom("uso_agricola,uso, uso_activo, rel_hidrante_parcela","","");
			string where7 = " uso.id = uso_agricola.id_uso AND uso.id = uso_activo.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = "+A_id;
			lista_agricolas.SetWhere(where7);
			lista_agricolas.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			// A null array from the loader means no rows and leaves the list unchanged.
			UsoAgricola[] usos_agricolas = lista_agricolas.LoadUsoAgricola();
			if(usos_agricolas != null)
				for(int i = 0; i < usos_agricolas.Length; i++) 
				{
					ListaUsoAgricola.Add(usos_agricolas[i]);
				}
			
			ListaUsosPrecarios lista_precarios = new ListaUsosPrecarios();
			// Precarious uses carry superficie like agricultural ones, and SetConsumosBySuperficie
			// reads it from both lists.
			lista_precarios.SetSelect("uso_precario.id_uso, uso_precario.coef_amortizacion, uso_precario.superficie");
			lista_precarios.SetFrom("uso_precario, uso, uso_activo, rel_hidrante_parcela","","");
			string where8 = " uso.id = uso_precario.id_uso AND uso.id = uso_activo.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = "+A_id;
			lista_precarios.SetWhere(where8);
			lista_precarios.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			UsoPrecario[] usos_precarios = lista_precarios.LoadUsoPrecario();
			if(usos_precarios != null)
				for(int i = 0; i < usos_precarios.Length; i++) 
				{
					ListaUsoPrecario.Add(usos_precarios[i]);
				}
			
			ListaUsosGanaderos lista_ganaderos = new ListaUsosGanaderos();
			// The livestock, industrial and urban queries load descripcion, hect_equiparadas and
			// nec_agua instead of superficie. None of the consumption methods here read these
			// three lists.
			lista_ganaderos.SetSelect("uso_ganadero.descripcion, uso_ganadero.hect_equiparadas, uso_ganadero.id_uso, uso_ganadero.nec_agua");
			lista_ganaderos.SetFrom("uso_ganadero,uso,uso_activo,rel_hidrante_parcela","","");
			string where9 = " uso.id = uso_ganadero.id_uso AND uso.id = uso_activo.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = "+A_id;
			lista_ganaderos.SetWhere(where9);
			lista_ganaderos.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			UsoGanadero[] usos_ganaderos = lista_ganaderos.LoadUsoGanadero();
			if(usos_ganaderos != null)
				for(int i = 0; i < usos_ganaderos.Length; i++) 
				{
					ListaUsoGanadero.Add(usos_ganaderos[i]);
				}
			
			ListaUsosIndustriales lista_industriales = new ListaUsosIndustriales();
			lista_industriales.SetSelect("uso_industrial.descripcion, uso_industrial.hect_equiparadas, uso_industrial.id_uso, uso_industrial.nec_agua");
			lista_industriales.SetFrom("uso_industrial,uso,uso_activo,rel_hidrante_parcela","","");
			string where10 = " uso.id = uso_industrial.id_uso AND uso.id = uso_activo.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = "+A_id;
			lista_industriales.SetWhere(where10);
			lista_industriales.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			UsoIndustrial[] usos_industriales = lista_industriales.LoadUsoIndustrial();
			if(usos_industriales != null)
				for(int i = 0; i < usos_industriales.Length; i++) 
				{
					ListaUsoIndustrial.Add(usos_industriales[i]);
				}
			
			ListaUsosUrbanos lista_urbanos = new ListaUsosUrbanos();
			lista_urbanos.SetSelect("uso_urbano.clave_toma_urbana, uso_urbano.nombre_toma_urbana, uso_urbano.descripcion, uso_urbano.hect_equiparadas, uso_urbano.id_uso, uso_urbano.nec_agua");
			lista_urbanos.SetFrom("uso_urbano,uso,uso_activo,rel_hidrante_parcela","","");
			string where11 = " uso.id = uso_urbano.id_uso AND uso.id = uso_activo.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = "+A_id;
			lista_urbanos.SetWhere(where11);
			lista_urbanos.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			UsoUrbano[] usos_urbanos = lista_urbanos.LoadUsoUrbano();
			if(usos_urbanos != null)
				for(int i = 0; i < usos_urbanos.Length; i++) 
				{
					ListaUsoUrbano.Add(usos_urbanos[i]);
				}
		}
		/// <summary>
		/// Devuelve el campo nombre
		/// </summary>
		/// <returns>string A_nombre</returns>
		public string GetNombre(){
			return this.A_Nombre;
		}
		
		public bool SetNombre(string p_Nombre)
		{
			_logger.Debug("Entro en SetNombre string parametro");
			_logger.Debug("Parametro p_Nombre "+ p_Nombre);
			// A null size limit makes this comparison false, so every name is refused. A name
			// exactly as long as the limit is accepted.
			if(p_Nombre.Length <= A_Nombre_tamanyo){
				_logger.Debug("Asignado perfectamente el nombre");
				A_Nombre = p_Nombre;
				return true;
			}else{
				_logger.Debug("Error el nombre no cumple los requisitos");
				err.SetCodigo("PuntoHidrante-SetNombre-1");
				return false;
			}
		}
		public string GetNombreTelecontrol()
		{
			return this.A_NombreTelecontrol;	
		}
		public bool SetNombreTelecontrol(string p_NombreTelecontrol)
		{
			_logger.Debug("Entro en SetNombreTelecontrol string parametro");
			_logger.Debug("Parametro p_NombreTelecontrol "+ p_NombreTelecontrol);
			if(p_NombreTelecontrol.Length <= A_NombreTelecontrol_tamanyo){
				_logger.Debug("Asignado perfectamente el NombreTelecontrol");
				A_NombreTelecontrol = p_NombreTelecontrol;
				return true;
			}else{
				err.SetCodigo("PuntoHidrante-SetNombreTelecontrol-1");
				_logger.Debug("Error el NombreTelecontrol no cumple los requisitos");
				return false;
				
			}
		}
		
		public string GetTipoLectura()
		{
			return A_TipoLectura;
		}
		
		public bool SetTipoLectura(string TipoLectura)
		{
			_logger.Info("Dentro SetTipoLectura "+ TipoLectura);
			
			// Two checks run in order: the length first (code -1), then the value must be exactly
			// manual or calculada, case-sensitive (code -2). For example, Manual fails with -2 if
			// it fits the length.
			if(TipoLectura.Length <= A_TipoLectura_tamanyo){
				_logger.Debug("tamaño TipoLectura correcto "+A_TipoLectura_tamanyo.ToString());
				if(TipoLectura == "manual" || TipoLectura == "calculada"){
					A_TipoLectura = TipoLectura;
					_logger.Info("Bien Asignado Tipo Lectura ");
					return true;
				}else{
					_logger.Debug("PuntoHidrante-SetTipoLectura-2");
					err.SetCodigo("PuntoHidrante-SetTipoLectura-2");
					return false;
				}
			}else{
				_logger.Debug("PuntoHidrante-SetTipoLectura-1");
				err.SetCodigo("PuntoHidrante-SetTipoLectura-1");
				return false;
			}
		}		
		
		
		
		
		
		/// <summary>
		/// Devuelve el campo clave primaria
		/// </summary>
		/// <returns>Nullable<int> A_id</returns>
		public Nullable<int> GetId()
		{
			return this.A_id;
		}
		/// <summary>
		/// Devuelve el campo tipo_hidrante
		/// </summary>
		/// <returns>string A_tipoHidrante</returns>
		public string GetTipoHidrante(){
			return this.A_tipoHidrante;
		}
		/// <summary>
		/// Devuelve el campo descripcion
		/// </summary>
		/// <returns>string A_descripcion</returns>
		public string GetDescripcion(){
			return this.A_descripcion;
		}
		
		/// <summary>
		/// Devuelve el campo de la hora de inicio
		/// </summary>
		/// <returns></returns>
		public string GetHoraInicio()
		{
			return A_HoraInicio;
		}
		/// <summary>
		/// Devuelve el campo de la hora de fin
		/// </summary>
		/// <returns></returns>
		public string GetHoraFin()
		{
			return A_HoraFin;
		}
		/// <summary>
		/// Devuelve el campo contador
		/// </summary>
		/// <returns>bool A_contador</returns>
		public bool GetContador(){
			return this.A_contador;
		}
		/// <summary>
		/// Devuelve el campo limitador
		/// </summary>
		/// <returns>bool A_limitadorCaudal</returns>
		public bool GetLimitadorCaudal(){
			return this.A_limitadorCaudal;
		}
		/// <summary>
		/// Devuelve el campo regulador
		/// </summary>
		/// <returns>bool A_regulador</returns>
		public bool GetReguladorPresion(){
			return this.A_reguladorPresion;
		}
		/// <summary>
		/// Devuelve el campo caudal_maximo
		/// </summary>
		/// <returns>double A_caudalMaximo</returns>
		public Nullable<double> GetCaudalMaximo(){
			return this.A_caudalMaximo;
		}
		/// <summary>
		/// Devuelve el campo presion_nominal
		/// </summary>
		/// <returns>double A_presionNominal</returns>
		public Nullable<double> GetPresionNominal(){
			return this.A_presionNominal;
		}
		/// <summary>
		/// Devuelve el campo presion_maxima
		/// </summary>
		/// <returns>double A_presionMaxima</returns>
		public Nullable<double> GetPresionMaxima(){
			return this.A_presionMaxima;
		}
		/// <summary>
		/// Devuelve el campo id_secundario_toma
		/// </summary>
		/// <returns>Nullable<int> A_IdSecundarioToma</returns>
		public Nullable<int> GetSecundarioToma(){
			_logger.Debug("Entro en GetSecundarioToma");
			// A null secondary line id returns null and also records code -1, so callers can tell
			// the missing value apart through err.
			if(A_IdSecundarioToma!=null){
				_logger.Debug("Hay valor de IdSecundarioToma "+A_IdSecundarioToma.ToString());
				return this.A_IdSecundarioToma;
			}else{
				err.SetCodigo("PuntoHidrante-GetSecundarioToma-1");
				_logger.Debug("PuntoHidrante-GetSecundarioToma-1");
				return null;
			}
		}
		/// <summary>
		/// Devuelve el campo orden_hidrante
		/// </summary>
		/// <returns>Nullable<int> A_OrdenHidrante</returns>
		public Nullable<int> GetOrdenHidrante(){
			return this.A_OrdenHidrante;
		}
		/// <summary>
		/// Devuelve el campo id_recorrido
		/// </summary>
		/// <returns>Recorrido A_obj_recorrido</returns>
		public Recorrido GetRecorrido(){
			
			// Without a route id the method returns null with code -1.
			if(A_obj_recorrido.GetId() != null) {
				return this.A_obj_recorrido;
			}
			
			else {
				err.SetCodigo("PuntoHidrante-GetRecorrido-1");
				return null;
			}
		}
		/// <summary>
		/// Guarda un Punto Hidrante
		/// </summary>
		/// <returns></returns>
		public bool SavePuntoHidrante()
		{
			
			_logger.Info("Dentro de SavePuntoHidrante");

			Nullable<int> idRecorrido = null;
			if(A_obj_recorrido != null) 
				idRecorrido = A_obj_recorrido.GetId();
				
				
			_logger.Debug("Comprobar atributos NOT NULL");
			// A secondary line id, a read type and a name are required before any write, otherwise
			// the code is -4. A set id means update, and a null id means insert.
			if(A_IdSecundarioToma!= null && A_TipoLectura.Length>0 
			    && A_Nombre.Length > 0)
			{	// comprobacion not null
				if(A_id!=null){
					_logger.Debug("Existe es una actualizacion");
					// An id that is set but has no row fails with -2; it doesn't fall back to an
					// insert.
					if(Existe(A_id)){
						_logger.Debug("Cargo de la base de datos");
						if(Actualizar()){
							_logger.Debug("Actualizados los datos");
							return true;
						}else{
							_logger.Debug("PuntoHidrante-SavePuntoHidrante-1");
							err.SetCodigo("PuntoHidrante-SavePuntoHidrante-1");
							return false;
						}
					}else{
						_logger.Debug("PuntoHidrante-SavePuntoHidrante-2");
						err.SetCodigo("PuntoHidrante-SavePuntoHidrante-2");
						return false;
					}
				}else{
					_logger.Debug("Es una Insercion");
					// On insert, another row with the same name under the same secondary line
					// blocks the save with -7. The same name under a different secondary line is
					// allowed.
					if(ExisteByWhere("nombre = '"+EscaparSql(A_Nombre)+"' and id_secundario_toma = "+A_IdSecundarioToma)==false)
					{
						_logger.Debug("Compruebo qeu tengo valores mínimos");
						if(Insertar()){
							_logger.Debug("Insercion realizada");
							return true;
						}else{
							_logger.Debug("PuntoHidrante-SavePuntoHidrante-3");
							err.SetCodigo("PuntoHidrante-SavePuntoHidrante-3");
							return false;
						}
					}else{
						_logger.Debug("PuntoHidrante-SavePuntoHidrante-7");
						err.SetCodigo("PuntoHidrante-SavePuntoHidrante-7");
						return false;
					}
				}
			}else{
				_logger.Debug("PuntoHidrante-SavePuntoHidrante-4");
				err.SetCodigo("PuntoHidrante-SavePuntoHidrante-4");
				return false;
			}
		}
		/// <summary>
		/// ACTUALIZAR EN BD
		/// </summary>
		/// <returns></returns>
		/// 
		private bool Actualizar()
		{
			_logger.Info("Dentro de Actualizar");
			
			Nullable<int> idRecorrido = null;
			if(A_obj_recorrido != null) 
				idRecorrido = A_obj_recorrido.GetId();

			// Rewrites every listed column of the row from the fields, so a value that was never
			// loaded or set goes to the database as its field default. The id is the only filter.
			database.SetUpdate("punto_hidrante");
			
			_logger.Debug("Asigno valores de la instruccion update");
			string a = "descripcion = "+ Utilidades.ComprobarNulo(A_descripcion)+
				   ", tipo_hidrante = "+Utilidades.ComprobarNulo(A_tipoHidrante);
			a+=", presion_maxima = "+database.DoubleToNumeric(A_presionMaxima)+
				", presion_nominal = "+database.DoubleToNumeric(A_presionNominal);
			a+=", caudal_maximo = "+database.DoubleToNumeric(A_caudalMaximo);
			// The booleans are concatenated as their C# text, True or False.
			a+=", contador = "+A_contador+
				", limitador_caudal = "+A_limitadorCaudal+
				", regulador_presion = "+A_reguladorPresion;
			a+=", id_secundario_toma = "+Utilidades.ComprobarClaveAjena(A_IdSecundarioToma);
			// id_recorrido comes from the loaded route object, and orden_hidrante is written as it
			// is held; moving the point within its route is done through SetOrdenHidrante.
			a+=", id_recorrido = "+Utilidades.ComprobarClaveAjena(idRecorrido)+", orden_hidrante = "+Utilidades.ComprobarClaveAjena(A_OrdenHidrante);
			
			a+=", tipo_lectura = "+Utilidades.ComprobarNulo(A_TipoLectura);
			a+=", nombre_telecontrol = "+Utilidades.ComprobarNulo(A_NombreTelecontrol);
			a+=", nombre = "+Utilidades.ComprobarNulo(A_Nombre);
			// Unlike the other text columns, the hours are quoted here with EscaparSql directly,
			// so empty hours are written as empty text.
			a+=", hora_inicio ='"+EscaparSql(A_HoraInicio)+"', hora_fin='"+EscaparSql(A_HoraFin)+"'";

			_logger.Debug("Set Mofificaciones");
			database.SetModificaciones(a);
			_logger.Debug("Set Where");
			database.SetWhere("id = "+A_id);
			_logger.Debug("EjecutaUpdate");
			// EjecutaUpdate returns -1 on failure, and any other value counts as success.
			if(database.EjecutaUpdate() == -1)
			{
				_logger.Debug("Error despues de ejecutar update");
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
			_logger.Debug("Update correcto");
			return true;
		}
		/// <summary>
		/// Gives each meter whatever A_id holds at that moment, which is null for a point not yet
		/// inserted. A failure doesn't stop the loop, so the remaining meters are still saved.
		/// </summary>
		private bool SaveContadores() {
			ListaContadoresFallados.Clear();
			for(int i = 0; i < ListaContadores.Count; i++) {
				ContadorPuntoHidrante p_contador = (ContadorPuntoHidrante)ListaContadores[i];
				p_contador.SetPuntoHidrante(A_id);
				if(!p_contador.SaveContadorPuntoHidrante()) {
					// The index in the list is stored, not the object, so callers read failures as
					// positions. The failure list is cleared at the start of each save, so it only
					// holds the failures of the latest save.
					ListaContadoresFallados.Add(i);
				}
			}
			if(ListaContadoresFallados.Count > 0) {
				return false;
			}
			else {
				return true;
			}
		}
		/// <summary>
		/// Works the same way as SaveContadores, for precarious uses.
		/// </summary>
		private bool SaveUsosPrecarios() {
			ListaUsoPrecarioFallados.Clear();
			for(int i = 0; i < ListaUsoPrecario.Count; i++) {
				UsoPrecario uso = (UsoPrecario)ListaUsoPrecario[i];
				uso.SetPuntoHidrante(A_id);
				if(!uso.SaveUsoPrecario()) {
					ListaUsoPrecarioFallados.Add(i);
				}
			}
			if(ListaUsoPrecarioFallados.Count > 0) {
				return false;
			}
			else {
				return true;
			}
		}
		private bool SaveUsosAgricolas() {
			ListaUsoAgricolaFallados.Clear();
			for(int i = 0; i < ListaUsoAgricola.Count; i++) {
				UsoAgricola uso = (UsoAgricola)ListaUsoAgricola[i];
				uso.SetPuntoHidrante(A_id);
				if(!uso.SaveUsoAgricola()) {
					ListaUsoAgricolaFallados.Add(i);
				}
			}
			if(ListaUsoAgricolaFallados.Count > 0) {
				return false;
			}
			else {
				return true;
			}
		}
		private bool SaveUsosGanaderos() {
			ListaUsoGanaderoFallados.Clear();
			for(int i = 0; i < ListaUsoGanadero.Count; i++) {
				UsoGanadero uso = (UsoGanadero)ListaUsoGanadero[i];
				uso.SetPuntoHidrante(A_id);
				if(!uso.SaveUsoGanadero()) {
					ListaUsoGanaderoFallados.Add(i);
				}
			}
			if(ListaUsoGanaderoFallados.Count > 0) {
				return false;
			}
			else {
				return true;
			}
		}
		private bool SaveUsosIndustriales() {
			ListaUsoIndustrialFallados.Clear();
			for(int i = 0; i < ListaUsoIndustrial.Count; i++) {
				UsoIndustrial uso = (UsoIndustrial)ListaUsoIndustrial[i];
				uso.SetPuntoHidrante(A_id);
				if(!uso.SaveUsoIndustrial()) {
					ListaUsoIndustrialFallados.Add(i);
				}
			}
			if(ListaUsoIndustrialFallados.Count > 0) {
				return false;
			}
			else {
				return true;
			}
		}
		private bool SaveUsosUrbanos() {
			ListaUsoUrbanoFallados.Clear();
			for(int i = 0; i < ListaUsoUrbano.Count; i++) {
				UsoUrbano uso = (UsoUrbano)ListaUsoUrbano[i];
				uso.SetPuntoHidrante(A_id);
				if(!uso.SaveUsoUrbano()) {
					ListaUsoUrbanoFallados.Add(i);
				}
			}
			if(ListaUsoUrbanoFallados.Count > 0) {
				return false;
			}
			else {
				return true;
			}
		}
		
		/// <summary>
		/// Saves the agricultural, livestock, industrial and urban lists in that order. &amp;&amp;
		/// stops at the first one that returns false, and the lists after it are then not saved.
		/// </summary>
		private bool SaveUsos() {
			return this.SaveUsosAgricolas() && this.SaveUsosGanaderos() && this.SaveUsosIndustriales() && this.SaveUsosUrbanos();
		}
		/// <summary>
		/// Método que inserta en la BD
		/// </summary>
		/// <returns></returns>
		/// 
		private bool Insertar()
		{
			// A hydrant placed on a route takes the next order in it.
			if(A_obj_recorrido.GetId() != null) SetOrdenHidrante();
			// The field list and the value list must stay in the same order, from descripcion
			// through orden_hidrante; a column added to one string needs its value at the same
			// position in the other.
			database.SetInsert("punto_hidrante");
			string strCampos = "descripcion, tipo_hidrante, presion_maxima, caudal_maximo, presion_nominal";
			strCampos += ", contador, id_secundario_toma, limitador_caudal, regulador_presion ";
			strCampos += ", tipo_lectura, nombre_telecontrol, nombre, hora_inicio, hora_fin, id_recorrido, orden_hidrante ";
			database.SetInsertCampos(strCampos);
			
			string strValores = Utilidades.ComprobarNulo(A_descripcion)+","+Utilidades.ComprobarNulo(A_tipoHidrante)+","+
				database.DoubleToNumeric(A_presionMaxima)+","+database.DoubleToNumeric(A_caudalMaximo)+","+
				database.DoubleToNumeric(A_presionNominal);
			
			strValores+=","+A_contador+","+
			
			Utilidades.ComprobarClaveAjena(A_IdSecundarioToma)+","+
			A_limitadorCaudal+","+
			A_reguladorPresion+","+
			Utilidades.ComprobarNulo(A_TipoLectura)+","+
			Utilidades.ComprobarNulo(A_NombreTelecontrol)+","+
			Utilidades.ComprobarNulo(A_Nombre)+","+
			Utilidades.ComprobarNulo(A_HoraInicio)+","+
			Utilidades.ComprobarNulo(A_HoraFin)+","+
			Utilidades.ComprobarClaveAjena(A_obj_recorrido.GetId())+","+
			Utilidades.ComprobarClaveAjena(A_OrdenHidrante);
			database.SetInsertValores(strValores);
			
			// EjecutaInsert hands back the new id, or -1 on failure. On failure the id goes back
			// to null, so a later save tries an insert again.
			A_id = database.EjecutaInsert();
			
			if(A_id == -1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				A_id = null;
				return false;
			}
			return true;
		}
		public bool DeletePuntoHidrante() 
		{
			// Deletes the meters held in ListaContadores, without reloading them and without
			// checking each result, and then the row itself. On success the fields are cleared.
			if(Existe(A_id)) 
			{
				
				ContadorPuntoHidrante[] contadores = new ContadorPuntoHidrante[ListaContadores.Count];
				for(int i = 0; i < ListaContadores.Count; i++)
				{
					contadores[i] = (ContadorPuntoHidrante)ListaContadores[i];
					contadores[i].DeleteContadorPuntoHidrante();
				}
				database.SetDelete("punto_hidrante");
				database.SetWhere("id = "+A_id);
				if(database.EjecutaDelete() == -1) 
				{
					err.AddListaErrores(database.GetError().GetLista());
					err.SetCodigo("PuntoHidrante-DeletePuntoHidrante-1");
					return false;
				}
				CleanPuntoHidrante();
				return true;
			}
			else 
			{
				err.SetCodigo("PuntoHidrante-DeletePuntoHidrante-2");
				return false;
			}
		}		
		public Nullable<int> GetUltimoOrdenHidrante()
		{
		
			
			// Gets the highest order on the point's route; when the column reads as empty text,
			// the result is 0. With orders 1, 2 and 5 it returns 5, and SetOrdenHidrante() then
			// gives 6.
			database.SetSelect("max(orden_hidrante)");
    	
			database.SetFrom("punto_hidrante","","");
				
			
			// Uses the route loaded in A_obj_recorrido, so points on other routes don't count.
			database.SetWhere("id_recorrido = "+A_obj_recorrido.GetId());
			
			ArrayList lista_query = database.EjecutaSelect();
				
			err.AddListaErrores(database.GetError().GetLista());
				
			Hashtable hash_query = Utilidades.LeerArray(lista_query);	
			
			Nullable<int> max = new Nullable<int>(0); 
			
			if(hash_query["max_orden_hidrante"].ToString().Length>0)
			{
				max = Int32.Parse(hash_query["max_orden_hidrante"].ToString());
			}
				
			return max;
			
		}
		/// <summary>
		/// Asigna un valor a la variable id 
		/// </summary>
		/// <param name="id"></param>
		public bool SetId(Nullable <int> id){
			_logger.Info("Dentro SetId");
			// No check is made. Setting an id moves SavePuntoHidrante to the update path, which
			// then needs the row to exist.
			A_id = id;
			return true;
		}
		/// <summary>
		/// Asigna un valor a la variable tipoHidrante
		/// </summary>
		/// <param name="tipoHidrante"></param>
		public bool SetTipoHidrante(string tipoHidrante){
			_logger.Info("Dentro SetTipoHidrante");

			if(tipoHidrante.Length <= A_tipoHidrante_tamanyo){
				A_tipoHidrante = tipoHidrante;
				_logger.Info("Bien SetTipoHidrante");
				return true;
			}else{
				_logger.Debug("PuntoHidrante-SetTipoHidrante-1");
				err.SetCodigo("PuntoHidrante-SetTipoHidrante-1");
				return false;
			}
		}
		/// <summary>
		/// Asigna un valor a la variable Descripcion
		/// </summary>
		/// <param name="descripcion"></param>
		public bool SetDescripcion(string descripcion)
		{
			_logger.Info("Dentro SetDescripcion");

			if(descripcion.Length <= A_descripcion_tamanyo){
				A_descripcion = descripcion;
				_logger.Info("Bien SetDescripcion");
				return true;
			}else{
				_logger.Debug("PuntoHidrante-SetDescripcion-1");
				err.SetCodigo("PuntoHidrante-SetDescripcion-1");
				return false;
			}
		}
		/// <summary>
		/// Método pra asignar la hora de inicio
		/// </summary>
		/// <param name="horaInicio"></param>
		/// <returns></returns>
		public bool SetHoraInicio(string horaInicio)
		{
			_logger.Info("Dentro SetHoraInicio string parametro");
			_logger.Debug("Parametro horaInicio "+ horaInicio);
			// Accepts at most five characters: 08:30 is accepted and 08:30:00 is refused. The
			// text's format isn't checked, and a refusal sets no error code.
			if(horaInicio.Length>5)
			{
				_logger.Debug("Mas de 5 caracteres ERROR AL ASIGNAR HORA INICIO");
				return false;
			}	
			else
			{
				_logger.Debug("HORA INICIO asignada correctamente");
				this.A_HoraInicio = horaInicio;
				return true;
			}
		}
		/// <summary>
		/// Método para asignar la hora de fin
		/// </summary>
		/// <param name="horaFin"></param>
		/// <returns></returns>
		public bool SetHoraFin(string horaFin)
		{
			_logger.Info("Dentro SetHoraFin string parametro");
			_logger.Debug("Parametro horaFin "+ horaFin);
			if(horaFin.Length>5)
			{
				_logger.Debug("Mas de 5 caracteres ERROR AL ASIGNAR HORA FIN");
				return false;
			}	
			else
			{
				this.A_HoraFin = horaFin;
				_logger.Debug("HORA FIN asignada correctamente");
				return true;
			}
		}
		
		public bool SetContador(bool contador){
			_logger.Info("Dentro SetContador");
			A_contador = contador;
			return true;
		}
		public bool SetLimitadorCaudal(bool limitadorCaudal){
			_logger.Info("Dentro SetLimitadorCaudal");
			A_limitadorCaudal = limitadorCaudal;
			return true;
		}
		public bool SetReguladorPresion(bool reguladorPresion){
			_logger.Info("Dentro SetReguladorPresion");
			A_reguladorPresion = reguladorPresion;
			return true;
		}
		public bool SetPresionNominal(Nullable <double> presionNominal){
			_logger.Info("Dentro SetPresionNominal");

			// A null value is accepted but not stored, so the previous pressure stays. Otherwise
			// the format check against size and decimals runs first (code -2), then the range
			// check, which includes the lower limit and excludes the upper: with limits 0 and 10,
			// 0 is accepted and 10 fails with -1.
			if(presionNominal != null){
				if(Utilidades.ComprobarFormatoNumerico(presionNominal, A_presionNominal_tamanyo, A_presionNominal_pDecimal))
				{
					if((presionNominal >= A_presionNominal_rInferior) && (presionNominal < A_presionNominal_rSuperior))
						{
						A_presionNominal = presionNominal;
						_logger.Info("Bien Asignado SetPresionNominal");
						return true;
					}else{
						_logger.Debug("PuntoHidrante-SetPresionNominal-1");
						err.SetCodigo("PuntoHidrante-SetPresionNominal-1");
						return false;
					}
				}else{
					_logger.Debug("PuntoHidrante-SetPresionNominal-2");
					err.SetCodigo("PuntoHidrante-SetPresionNominal-2");
					return false;
					}
				}else{
					// La presión nominal es opcional
					_logger.Debug("PRESION NOMINAL PERMITE VALOR NULO");
					return true;
				}
			}
		public bool SetPresionMaxima(Nullable <double> presionMaxima){
			_logger.Info("Dentro SetPresionMaxima");

			// Applies the same checks as SetPresionNominal, with the presion_maxima limits;
			// nothing here compares the maximum pressure with the nominal one.
			if(presionMaxima != null){
				if(Utilidades.ComprobarFormatoNumerico(presionMaxima, A_presionMaxima_tamanyo, A_presionMaxima_pDecimal))
				{
					if((presionMaxima >= A_presionMaxima_rInferior) && (presionMaxima < A_presionMaxima_rSuperior))
						{
						A_presionMaxima = presionMaxima;
							_logger.Info("Bien Asignado SetPresionMaxima");
						return true;
					}else{
						_logger.Debug("PuntoHidrante-SetPresionMaxima-1");
						err.SetCodigo("PuntoHidrante-SetPresionMaxima-1");
						return false;
					}
				}else{
					_logger.Debug("PuntoHidrante-SetPresionMaxima-2");
					err.SetCodigo("PuntoHidrante-SetPresionMaxima-2");
					return false;
				}
			}else{
				// La presión máxima es opcional
				_logger.Debug("PRESION MAXIMA PERMITE VALOR NULO");
				return true;
			}
		}
		public bool SetCaudalMaximo(Nullable <double> caudalMaximo){
			_logger.Info("Dentro SetCaudalMaximo");

			// Applies the same null, format and range rules, with the caudal_maximo limits.
			if(caudalMaximo != null){
				if(Utilidades.ComprobarFormatoNumerico(caudalMaximo, A_caudalMaximo_tamanyo, A_caudalMaximo_pDecimal))
				{
					if((caudalMaximo >= A_caudalMaximo_rInferior) && (caudalMaximo < A_caudalMaximo_rSuperior))
						{
						A_caudalMaximo = caudalMaximo;
						_logger.Info("Bien Asignado Caudal Maximo");
						return true;
					}else{
						_logger.Debug("PuntoHidrante-SetCaudalMaximo-1");
						err.SetCodigo("PuntoHidrante-SetCaudalMaximo-1");
						return false;
					}
				}else{
					_logger.Debug("PuntoHidrante-SetCaudalMaximo-2");
					err.SetCodigo("PuntoHidrante-SetCaudalMaximo-2");
					return false;
				}
			}else{
				return true;
			}
		}
		/// <summary>
		/// Asigna el valor a la variable IdSecundarioToma
		/// </summary>
		/// <param name="idSecundarioToma"></param>
		public bool SetSecundarioToma(Nullable <int> idSecundarioToma)
		{
			_logger.Info("Dentro SetSecundarioToma");
			// Null is refused with an error code, so this setter can't clear the id. Nothing
			// checks that the SecundarioLinea exists.
			if(idSecundarioToma != null) {
					A_IdSecundarioToma = idSecundarioToma;
					_logger.Info("Bien Asignado SetSecundarioToma");
					return true;
			}
			else {
				_logger.Debug("PuntoHidrante-SetSecundarioToma-int?-1");
				err.SetCodigo("PuntoHidrante-SetSecundarioToma-int?-1");
				return false;
			}
		}
		public bool SetRecorrido(Nullable <int> idRecorrido)
		{
			_logger.Info("Dentro SetRecorrido");

			// A non-null id loads the route into the existing object. A null id returns true and
			// keeps the route already held, so this method can't take a point off its route.
			if(idRecorrido != null) {
				if(A_obj_recorrido.LoadRecorrido(idRecorrido)) {
					_logger.Info("Bien Asignado SetRecorrido-A");
					return true;
				}
				else {
					_logger.Debug("PuntoHidrante-SetRecorrido-1");
					err.SetCodigo("PuntoHidrante-SetRecorrido-1");
					return false;
				}
			}
			else {
				_logger.Info("Bien Asignado SetRecorrido-nulo");
				return true;
			}
		}
		
		public bool SetOrdenHidrante()
		{
			_logger.Info("Dentro SetOrdenHidrante");
		

	
			
			// Puts the point at the end of its route, as the last order plus one. Insertar calls
			// it before the point has a row; on a point that is already saved, the maximum would
			// include the point's own order.
			A_OrdenHidrante=(GetUltimoOrdenHidrante()+1);
			return true;
							
		}
		public bool SetOrdenHidrante(Nullable <int> posCambiar)
		{
			_logger.Info("Dentro SetOrdenHidrante");

			// Needs a saved point, because the reordering reads and rewrites rows by id. The field
			// changes only after the rows have been rewritten.
			if(A_id != null) {
					if(this.CambiarPosiciones(A_id, posCambiar)) {
						A_OrdenHidrante = posCambiar;
						_logger.Info("Bien Asignado SetOrdenHidrante-A");
						return true;
					}
					else {
						_logger.Debug("PuntoHidrante-SetOrdenHidrante-1");
						err.SetCodigo("PuntoHidrante-SetOrdenHidrante-1");
						return false;
					}
			}
			else {
				_logger.Debug("PuntoHidrante-SetOrdenHidrante-2");
				err.SetCodigo("PuntoHidrante-SetOrdenHidrante-2");
				return false;
			}
		}

		public bool CambiarPosiciones(Nullable<int> idposOriginal, Nullable<int> posCambiar) 
		{
			// Reads the stored order and route of the given point, not the fields in memory, so
			// unsaved route or order changes are not seen.
			ArrayList aux_datosPHOrig = this.SeleccionarDatosHidrante(idposOriginal);
			Nullable<int> ordALt = A_obj_cambiarOrden.SeleccionarValorCampo(aux_datosPHOrig, "orden_hidrante");
			Nullable<int> idRecorrido = A_obj_cambiarOrden.SeleccionarValorCampo(aux_datosPHOrig, "id_recorrido");
			
			// Moving the point to its current position does nothing and succeeds.
			if((ordALt != null) && (posCambiar != null) && (ordALt == posCambiar))
				return true;
			
			// Seleccionar los elementos de la lista que pertenezcan al mismo recorrido
			ArrayList lista_mismoRecorrido = this.GetElementosRecorridoHidrante(idRecorrido);
			// The reorder works on the route's rows in memory: the point is first given order 0,
			// the others are shifted through CambiarOrden, the point then takes the new position,
			// and all rows are written back. A route with no points fails with -1.
			if(lista_mismoRecorrido.Count > 0) {
				// pHidrante.orden = 0
				A_obj_cambiarOrden.AsignarOrdenHidrante(lista_mismoRecorrido, 0, idposOriginal, "orden_hidrante");
				// actualizar Lista
				
				if((ordALt != null) && (posCambiar != null) && (ordALt>posCambiar)) 
				{
					// A move to a lower number goes to IncrementarOrdenElementosLista; every other
					// case, including a null old or new order, goes to
					// DecrementarOrdenElementosLista.
					A_obj_cambiarOrden.IncrementarOrdenElementosLista(ordALt, posCambiar, "orden_hidrante", lista_mismoRecorrido);
				}
				else 
				{
					A_obj_cambiarOrden.DecrementarOrdenElementosLista(ordALt, posCambiar, "orden_hidrante", lista_mismoRecorrido);
				}
				// asignar la posicion a cambiar al pHidrante original
				A_obj_cambiarOrden.AsignarOrdenHidrante(lista_mismoRecorrido, posCambiar, idposOriginal, "orden_hidrante");
				
				return this.ActualizarOrdenHidrante(lista_mismoRecorrido);
			}
			else {
				err.SetCodigo("PuntoHidrante-CambiarPosiciones-1");
				return false;
			}
		}
		/// <summary>
		/// Single-row read of the stored id, order and route, for CambiarPosiciones.
		/// </summary>
		private ArrayList SeleccionarDatosHidrante(Nullable<int> idPuntoHidrante) 
		{
			ArrayList array = new ArrayList();
			
			
			database.SetSelect("id, orden_hidrante, id_recorrido");
			database.SetFrom("punto_hidrante","","");
			database.SetWhere("id = " + idPuntoHidrante);
			array = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			
			return array;
		}
		private ArrayList GetElementosRecorridoHidrante(Nullable<int> idRecorrido) {
			ArrayList array = new ArrayList();
			
			
			// If the query throws, code -1 is set and the empty list is returned, which
			// CambiarPosiciones then rejects.
			try {
				database.SetSelect("id, orden_hidrante");
				database.SetFrom("punto_hidrante","","");
				database.SetWhere("id_recorrido = " + idRecorrido);
				array = database.EjecutaSelect();
				err.AddListaErrores(database.GetError().GetLista());
			}
			catch {
				err.SetCodigo("PuntoHidrante-SeleccionarElementosRecorridoHidrante-1");
			}
			return array;
		}
		
		private bool ActualizarOrdenHidrante(ArrayList lista_mismoRecorrido) 
		{
			// Walks the list with an enumerator and a counter together, and each row gets its own
			// UPDATE. The first failed update returns false, and the rows written before it keep
			// their new order.
			IEnumerator i = lista_mismoRecorrido.GetEnumerator();
			
			for(int j = 0; j < lista_mismoRecorrido.Count; j++) 
			{
				
				
				i.MoveNext();
				Hashtable hash = (Hashtable)i.Current;
				
				
				
				database.SetUpdate("punto_hidrante");
				database.SetModificaciones("orden_hidrante = " + Int32.Parse(hash["orden_hidrante"].ToString()));
				database.SetWhere("id = " + Int32.Parse(hash["id"].ToString()));
				
				
				
				
				if(database.EjecutaUpdate() == -1) 
				{
					err.AddListaErrores(database.GetError().GetLista());
					return false;
				}
			}
			
			return true;
		}
		
		
		/// <summary>
		/// Comprueba si un registro está en la BD de acuerdo a las variables del objeto
		/// </summary>
		/// <returns></returns>
		private bool ExisteByWhere(string sql){
			// Reuses the full select of Seleccionar with the caller's condition; any matching row
			// counts as existing.
			Seleccionar();
			database.SetWhere (sql) ;
			
			ArrayList lista_existe = database.EjecutaSelect();
			
			err.AddListaErrores(database.GetError().GetLista());
			
			if (lista_existe.Count > 0){
				return true;
			}else{
				return false;
			}
		}
		/// <summary>
		/// Comprueba si un registro está en la BD de acuerdo a los parámetros del método
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		private bool Existe(Nullable<int> id){
			// True when the id query returns at least one row.
			ArrayList lista_existe = this.ConsultaBD(id); 
			if (lista_existe.Count > 0){
				return true;
			}else{
				return false;
			}
		}
		
		private ArrayList ConsultaBD(Nullable<int> id) 
		{
			
			Seleccionar();
			database.SetWhere ("id = "+id);
			ArrayList lista_existe = this.database.EjecutaSelect();
				
			err.AddListaErrores(database.GetError().GetLista());
			return lista_existe;
		}
		
		/// <summary>
		/// Función de uso interno para simplificar el código de las demás funciones. Establece los valores de las cláusulas SELECT y FROM en función del objeto
		/// </summary>
		private void Seleccionar(){
			string campos= " punto_hidrante.*";
			
			database.SetSelect(campos);
			database.SetFrom("punto_hidrante","","");
		}
		
		/// <summary>
		/// Duplica las comillas simples de un texto que se incluye en una sentencia SQL
		/// </summary>
		private static string EscaparSql(string valor)
		{
			// Doubles each single quote so the text stays one SQL string literal: a'b becomes
			// a''b. Null stays null.
			return valor == null ? null : valor.Replace("'", "''");
		}
		/// <summary>
		/// Limpia todas las variables del objeto y las inicializa a 0
		/// </summary>
		public void CleanPuntoHidrante ()
		{
			// Resets the id, the three numbers, the texts and the flags, and clears err. The use
			// and meter lists, the secondary line, the route, the order, the hours, and the line
			// and material fields keep their values.
			A_id = null;
			A_caudalMaximo = null;
			A_presionMaxima = null;
			A_presionNominal = null;
			A_descripcion = "";
			A_tipoHidrante = "";
			A_NombreTelecontrol = "";
			A_Nombre = "";

			A_contador = false;
			A_reguladorPresion = false;
			A_limitadorCaudal = false;
			A_TipoLectura = "";
			err.Clean();
		}
		
		/// <summary>
		/// Reads nothing back. A deserialized object keeps only its field initializers, and its
		/// route and order helpers stay null because the default constructor doesn't run.
		/// </summary>
		protected PuntoHidrante (SerializationInfo info, StreamingContext context)
		{
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			_logger.Info("Entro en GetObjectData para devolver datos del hidrante serializados");
			// Writes the point's fields, the derived line and material fields, and err; the route,
			// the order and the lists are not written.
			info.AddValue("Id", this.A_id);
			info.AddValue("Descripcion", this.A_descripcion);
			info.AddValue("TipoHidrante", this.A_tipoHidrante);
			info.AddValue("CaudalMaximo", this.A_caudalMaximo);
			info.AddValue("PresionMaxima", this.A_presionMaxima);
			info.AddValue("PresionNominal", this.A_presionNominal);
			info.AddValue("Contador", this.A_contador);
			info.AddValue("ReguladorPresion", this.A_reguladorPresion);
			info.AddValue("LimitadorCaudal", this.A_limitadorCaudal);
			info.AddValue("SecundarioToma", this.A_IdSecundarioToma);
			info.AddValue("TipoLectura", this.A_TipoLectura);
			info.AddValue("NombreTelecontrol", this.A_NombreTelecontrol);
			info.AddValue("Nombre", this.A_Nombre);
			info.AddValue("HoraInicio", this.A_HoraInicio);
			info.AddValue("HoraFin", this.A_HoraFin);
			info.AddValue("NombreLineaHidraulica",this.A_NombreLinea);
			info.AddValue("IdLineaHidraulica",this.A_IdLinea);
			info.AddValue("MaterialSecundarioLinea",this.A_MaterialSecundarioLinea);
			info.AddValue("IdMaterialSecundarioLinea",this.A_IdMaterialSecundarioLinea);
			
			info.AddValue("Error",this.err);
		}

		/// <summary>
		/// Asigna volumnes de consumo a los usos asociados a este punto hidrante. Vease que son usos de tipo reciente.
		/// Para hacer esto el sistema recupera la última lectura del contador y la lectura consecuente, para calcular el
		/// uso hecho. El consumo se le asignar a los usos en función de la superficie que tiene en cada parcela.
		/// </summary>
		/// <returns></returns>
		public bool SetConsumosBySuperficie(DateTime fecha)
		{
			// Builds two parallel lists, agricultural uses first and then precarious ones, with
			// each use's surface at the same position, plus their total. A null surface makes the
			// Nullable sum null from then on.
			ArrayList lista_id_uso = new ArrayList();	
			ArrayList lista_superficie = new ArrayList();
			Nullable<double> suma_superficie = 0;
		
			_logger.Info("Genero la lista de usos sin no tiene usos asoaciados para comprobacion despues "+A_id.ToString()+"--"+A_Nombre);
			// Reloads the uses so that the split follows the active uses in the database.
			GenerarListas();
			
			foreach (UsoAgricola obj_uso in this.GetUsosAgricolas() )
			{
				_logger.Info("Entro a recuperar la informacion de los usos agricolas");
                lista_id_uso.Add(obj_uso.GetId());
				Nullable<double> superf_agricola = obj_uso.GetSuperficie();
				lista_superficie.Add(superf_agricola);
				suma_superficie = suma_superficie + superf_agricola;
			}
			
			_logger.Info("Despues de pasar el bucle que recupera los usos agricolas");
			
			foreach (UsoPrecario obj_uso in this.GetUsosPrecarios() )
			{
				_logger.Info("Entro a recuperar la informacion de los usos precarios");
				lista_id_uso.Add(obj_uso.GetId());
				Nullable<double> superf_precario = obj_uso.GetSuperficie();
				lista_superficie.Add(superf_precario);
				suma_superficie = suma_superficie + superf_precario;
			}
			
			_logger.Info("Despues de pasar el bucle que recupera los usos agricolas");
			
			return RepartirConsumo(lista_id_uso, lista_superficie, suma_superficie, fecha, "SetConsumosBySuperficie");
		}
		
		/// <summary>
		/// Reparte entre los usos de lista_id_uso el consumo entre las dos últimas lecturas del contador activo, a cada uno
		/// en proporción a su medida en lista_superficie (suma_superficie: la suma de las medidas). Los códigos de error
		/// llevan el nombre del método que reparte.
		/// </summary>
		private bool RepartirConsumo(ArrayList lista_id_uso, ArrayList lista_superficie, Nullable<double> suma_superficie, DateTime fecha, string metodo)
		{
		   // The consumption is the difference between the active meter's unassigned reading and
		   // its assigned one. SetConsumo records it on the later reading before any share is
		   // written, because SetConsumoUso links each share to that reading's consumption record.
		   ContadorPuntoHidrante obj_contador = GetContadorActivo();
			if(obj_contador != null)
			{

				LecturaPuntoHidrante lecturaAsignada = obj_contador.GetLecturaAsignada(fecha);
				LecturaPuntoHidrante lecturaSinAsignar = obj_contador.GetLecturaSinAsignar(fecha);
				
					if(lecturaAsignada != null && lecturaSinAsignar != null)
				{
					Nullable<long> total_consumo = lecturaSinAsignar.GetLecturaContador() - lecturaAsignada.GetLecturaContador();
					lecturaSinAsignar.SetConsumo(lecturaAsignada, total_consumo);
					
					int indice = 0;
					foreach( Nullable<int> id_uso in lista_id_uso )
					{
						// Each share is the total times its weight divided by the sum of weights,
						// rounded to two decimals. With a total of 100 and surfaces 1.5 and 0.5,
						// the shares are 75 and 25. With three equal weights each gets 33.33, so
						// the shares add up to 99.99; the rounding remainder is not handed out.
						Nullable<double> superf = new Nullable<double> (Math.Round(double.Parse(total_consumo.ToString()) *(double.Parse(lista_superficie[indice].ToString())/double.Parse(suma_superficie.ToString())),2));
				       
						
						// One share is saved per use, in list order; the method's result doesn't
						// depend on these saves.
						SetConsumoUso(id_uso.Value, lecturaAsignada, lecturaSinAsignar, fecha, superf);
						indice = indice + 1;
					}
				}
				else
				{
					// Codes: -1 when either reading is missing, -2 without an active meter. The
					// caller's name is built into the code.
					err.SetCodigo("PuntoHidrante-" + metodo + "-1");
					return false;
				}
			}
			else
			{
				err.SetCodigo("PuntoHidrante-" + metodo + "-2");
				return false;
			}
			
		
			return true;
		}
		
		/// <summary>
		/// Asigna volumnes de consumo a los usos asociados a este punto hidrante. Vease que son usos de tipo reciente.
		/// Para hacer esto el sistema recupera la última lectura del contador y la lectura consecuente, para calcular el
		/// uso hecho. El consumo se le asignar a los usos en función del tipo de cultivo que tiene cada parcela.
		/// </summary>
		/// <returns></returns>
		public bool SetConsumosByCultivo(DateTime fecha)
		{
			ArrayList lista_id_uso = new ArrayList();
			ArrayList lista_nhn = new ArrayList();
			
			GenerarListas();
			// The weights here are the uses' net water needs for the year of fecha. With a total
			// of 0 there is nothing to split by, so -3 is set before any reading is touched. For
			// example, needs of 300 and 100 with 80 consumed give shares of 60 and 20.
			double suma_nhn = GetNecesidadesHidricasUsos(fecha, lista_id_uso, lista_nhn);
			if(suma_nhn == 0)
			{
				err.SetCodigo("PuntoHidrante-SetConsumosByCultivo-3");
				return false;
			}
			return RepartirConsumo(lista_id_uso, lista_nhn, suma_nhn, fecha, "SetConsumosByCultivo");
		}
		
		/// <summary>
		/// Añade a lista_id_uso los usos agrícolas y precarios del hidrante y a lista_nhn, en el mismo orden, las necesidades
		/// hídricas netas (nhn, que calcula NecesidadesHidricas) de los cultivos de cada uno sembrados en la campaña de la
		/// fecha; devuelve su suma.
		/// </summary>
		public double GetNecesidadesHidricasUsos(DateTime fecha, ArrayList lista_id_uso, ArrayList lista_nhn)
		{
			// Both lists are appended to; passed in empty, each id ends up at the same position as
			// its need.
			double suma_nhn = 0;
			foreach (UsoAgricola obj_uso in this.GetUsosAgricolas())
				lista_id_uso.Add(obj_uso.GetId());
			foreach (UsoPrecario obj_uso in this.GetUsosPrecarios())
				lista_id_uso.Add(obj_uso.GetId());
			foreach (Nullable<int> id_uso in lista_id_uso)
			{
				// Runs one query per use, and a use with no crop sown that year adds 0.
				double nhn = GetNecesidadesHidricasUso(id_uso.Value, fecha);
				lista_nhn.Add(nhn);
				suma_nhn = suma_nhn + nhn;
			}
			return suma_nhn;
		}
		
		/// <summary>
		/// Necesidades hídricas netas (nhn) de los cultivos de un uso, agrícola o precario, sembrados en la campaña
		/// (el año) de la fecha.
		/// </summary>
		public double GetNecesidadesHidricasUso(int id_uso, DateTime fecha)
		{
			database.SetSelect("sum(nhn)");
			// The derived table puts the crop rows of agricultural and precarious uses under one
			// id_uso column. UNION ALL keeps repeated rows, so every crop's nhn is counted.
			database.SetFrom("(SELECT nhn, fecha_siembra, id_uso_agricola AS id_uso FROM uso_cultivo UNION ALL SELECT nhn, fecha_siembra, id_uso_precario FROM uso_cultivo_precario) AS cultivos");
			// The year is compared with date_part on fecha_siembra, so a sowing in any month of
			// fecha's year counts.
			database.SetWhere("id_uso = " + Utilidades.ComprobarNulo(id_uso) + " AND date_part('year', fecha_siembra) = " + Utilidades.ComprobarNulo(fecha.Year));
			Hashtable tabla = Utilidades.LeerArray(database.EjecutaSelect());
			err.AddListaErrores(database.GetError().GetLista());
			// An empty sum means no matching rows and gives 0.
			if(tabla["sum_nhn"].ToString().Length > 0)
				return double.Parse(tabla["sum_nhn"].ToString());
			return 0;
		}
		
		/// <summary>
		/// Asigna volúmnes de consumo a los usos asociados a este punto hidrante de forma automatica. Es decir, el punto hidrante
		/// solamente tiene un uso asociado. Vease que son usos de tipo reciente. Para hacer esto el sistema recupera la última 
		/// lectura del contador y la lectura consecuente, para calcular el uso hecho. El consumo se le asignar a los usos en 
		/// función del tipo de cultivo que tiene cada parcela.
		/// </summary>
		/// <returns></returns>
		public bool SetConsumosAutomatico(DateTime fecha)
		{
			_logger.Info("Entro en SetConsumosAutomatico Del Hidrante");
			// Without an active meter the assignment is skipped and the method returns true; with
			// a meter but a missing reading, it returns false.
			ContadorPuntoHidrante obj_contador = GetContadorActivo();
			_logger.Info("Recupero el Contador Activo");
			if(obj_contador != null)
			{
				
				_logger.Info("Recupero las lecturas del Contador Activo");
				LecturaPuntoHidrante lecturaAsignada = obj_contador.GetLecturaAsignada(fecha);
				LecturaPuntoHidrante lecturaSinAsignar = obj_contador.GetLecturaSinAsignar(fecha);				
			
			
				if(lecturaAsignada != null && lecturaSinAsignar != null)
				{
					Nullable<long> total_consumo = lecturaSinAsignar.GetLecturaContador() - lecturaAsignada.GetLecturaContador();
					lecturaSinAsignar.SetConsumo(lecturaAsignada, total_consumo);
					
					_logger.Debug("Establecido el consumo Total "+total_consumo.ToString());
					
					// Seleccionar los usos del punto hidrante
					database.SetSelect("distinct uso.id as id");
					// Looks up the point's active uses directly in the database rather than in the
					// lists. The whole consumption goes to the id read from this result.
					database.SetFrom("uso, uso_activo, rel_hidrante_parcela","","");
					string where1 = "uso.id = uso_activo.id_uso AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante ="+A_id;
					database.SetWhere(where1);
					
					ArrayList lista_usos = database.EjecutaSelect();
						
					Hashtable tabla = Utilidades.LeerArray(lista_usos);
					int id_uso = Int32.Parse(tabla["id"].ToString());
						 
						// The total is passed whole, as a double, to SetConsumoUso.
						SetConsumoUso(id_uso, lecturaAsignada, lecturaSinAsignar, fecha, (double)total_consumo.Value);
					
					_logger.Debug("Asignado el consumo al uso unico");
				}
				else
				{
					return false;
				}
			}
			
				
			
			_logger.Info("Ejecutada sin errores la asignacion de consumos a usos unicos" );
			
		
			return true;
		}
		
		/// <summary>
		/// Asignar el consumo manualmente a un uso como si lo hubiera hecho el automatismo que lo hace sin intervención de
		/// operarios humanos, es decir, como hacen los dos métodos anteriores. Esto me está sirviendo para implementar 
		/// sistemas de lecturas donde no están permitidos los contadores y lo que se les da al agricultor
		/// es un calendario de riego, una compensación equiparable.
		/// </summary>
		/// <param name="id_uso"></param>
		/// <param name="consumo"></param>
		/// <returns></returns>
		public int SetConsumosByUso(DateTime fecha, int id_uso, double consumo, int id_consumo_total_lecturas)
		{
			// Returns the id of the consumption record the share is linked to, or 0 when nothing
			// was written.
			_logger.Info("Entro en SetConsumosByUso Del Hidrante");
			int id_ultimo_consumo_uso = 0;
			
			// With id 0, the consumption is computed from the active meter's readings as in the
			// other methods, but the use receives the given volume, not the computed total.
			// Without an active meter the returned id stays 0.
			if(id_consumo_total_lecturas == 0)
			{
				ContadorPuntoHidrante obj_contador = GetContadorActivo();
				_logger.Info("Recupero el Contador Activo");
				if(obj_contador != null)
				{
					
					_logger.Info("Recupero las lecturas del Contador Activo");
					LecturaPuntoHidrante lecturaAsignada = obj_contador.GetLecturaAsignada(fecha);
					LecturaPuntoHidrante lecturaSinAsignar = obj_contador.GetLecturaSinAsignar(fecha);				
				
				
					if(lecturaAsignada != null && lecturaSinAsignar != null)
					{
						Nullable<long> total_consumo = lecturaSinAsignar.GetLecturaContador() - lecturaAsignada.GetLecturaContador();
						lecturaSinAsignar.SetConsumo(lecturaAsignada, total_consumo);
						id_ultimo_consumo_uso = lecturaSinAsignar.GetConsumo().GetId().Value;
						SetConsumoUso(id_uso, lecturaAsignada, lecturaSinAsignar, fecha, consumo);
						_logger.Debug("Asignado el consumo al uso ");
					}
					else
					{
						return 0;
					}
				}
			}
    		else
    		{
				// A non-zero id reuses an existing total consumption: the new use share copies its
				// start and end dates and is linked to it, and that id is returned as given.
				_logger.Info("Recuperar El consumoTotal del identificador "+id_consumo_total_lecturas);
    			ConsumoTotal consumoTotal = new ConsumoTotal();
    			
    			consumoTotal.LoadConsumoTotal(id_consumo_total_lecturas);
    			id_ultimo_consumo_uso = id_consumo_total_lecturas;
    			
    			ConsumoUsoContador consumo_uso_nuevo = new ConsumoUsoContador();
    			consumo_uso_nuevo.SetUso(id_uso);
    			consumo_uso_nuevo.SetFechaInicial(consumoTotal.GetFechaInicio());
				consumo_uso_nuevo.SetFechaFinal(consumoTotal.GetFechaFin());
				consumo_uso_nuevo.SetVolumenConsumo(consumo);
				consumo_uso_nuevo.SetConsumoUso(id_consumo_total_lecturas);
				
				_logger.Info("Asignados los valores. Solo hay que grabar");
				// A failed save returns 0.
				if(!consumo_uso_nuevo.SaveConsumoUsoContador())
					return 0;
    		}
			
			_logger.Info("Ejecutada sin errores la asignacion de consumo a cada uso manualmente" );
			
		
			return id_ultimo_consumo_uso;
		}
		
		private bool SetConsumoUso(int id_uso, LecturaPuntoHidrante lectura_inicial, LecturaPuntoHidrante lectura_final, DateTime fecha, Nullable<double> VolumenConsumo)
		{
			// The share's period starts where the use's previous share ended, so successive shares
			// follow each other without gaps. A use with no earlier share starts at the date of
			// the earlier reading, and every period ends at fecha.
			ConsumoUsoContador consumo_uso_nuevo = new ConsumoUsoContador();
			
			consumo_uso_nuevo.SetUso(id_uso);
		
			
			//Recupero la ultima fecha para el uso
			ConsumoUsoContador ultimo_consumo_uso = new ConsumoUsoContador();
			
			
			
			if(ultimo_consumo_uso.LoadConsumoUsoContadorUltimo(id_uso))
			{
				consumo_uso_nuevo.SetFechaInicial(ultimo_consumo_uso.GetFechaFinal());
			}
			else
			{
				consumo_uso_nuevo.SetFechaInicial(lectura_inicial.GetFecha());
			}
			consumo_uso_nuevo.SetFechaFinal(fecha);
			
			consumo_uso_nuevo.SetVolumenConsumo(VolumenConsumo);
			// Links the share to the later reading's consumption record, which the callers fill
			// with SetConsumo just before.
			consumo_uso_nuevo.SetConsumoUso(lectura_final.GetConsumo().GetId());
			return consumo_uso_nuevo.SaveConsumoUsoContador();		
		}
	}
}
