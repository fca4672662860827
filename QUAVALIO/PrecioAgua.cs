/*
 * Holds one row of the precio_agua table. It can load the row by id, by water type plus use, or
 * from a hashtable, then validate field changes, save by update or insert, and delete it. Size
 * limits and use names come from XML files read once into static fields when the first instance is
 * built, and the setters check against them. Database work goes through the inherited database
 * object. Each failure sets a code on the inherited err and returns false.
 */
using System;
using System.Runtime.Serialization;
using System.Collections;

namespace QUAVALIO{
	[Serializable()]
	public class PrecioAgua : CapaNegocioBase, ISerializable {
		/// <summary>
		/// SeleccionarFila accepts a query result only when it has exactly this many rows, so both
		/// zero and several matching rows fail.
		/// </summary>
		private const int filas_seleccionadas = 1;
		private int? A_id = null;
		private DateTime? A_horaInicio;
		private DateTime? A_horaFin;
		private double? A_precio = null;
		private string A_tipoDia = "";
		private string A_tipoUso= "";
		private int? A_idTipoAgua= null;

		/// <summary>
		/// These limits are shared by all instances and stay null until the first InitParameters. A
		/// null limit makes SetTipoDia and SetTipoUso reject every value.
		/// </summary>
		private static int? A_precio_tamanyo = null;
		private static int? A_precio_pDecimal = null;
		private static int? A_tipoDia_tamanyo = null;
		private static int? A_tipoUso_tamanyo = null;
		
		//Esto se puede modificar paraque lo lea otro xml
		private static string A_UsoAgricola = "";
		private static string A_UsoPrecario = "";
		private static string A_UsoGanadero = "";
		private static string A_UsoIndustrial = "";
		private static string A_UsoUrbano = "";
		
		/// <summary>
		/// Becomes true after the first load, so later constructions reuse the static values
		/// without reading the XML files again.
		/// </summary>
		private static bool check_init = false;
		
		public PrecioAgua():base(){
			InitParameters();
		}
		
		private void InitParameters(){
			string precio_agua_conf = "PrecioAgua_conf.xml";
			string uso_agricola_conf = "UsoAgricola_conf.xml";
			string uso_ganadero_conf = "UsoGanadero_conf.xml";
			string uso_industrial_conf = "UsoIndustrial_conf.xml";
			string uso_urbano_conf = "UsoUrbano_conf.xml";
			string uso_precario_conf = "UsoPrecario_conf.xml";
			if(!check_init)
			{
				A_precio_tamanyo = Utilidades.GetVariableXml(precio_agua_conf,"precio","tamanyo");
				A_precio_pDecimal = Utilidades.GetVariableXml(precio_agua_conf,"precio","parteDecimal");
				A_tipoDia_tamanyo = Utilidades.GetVariableXml(precio_agua_conf,"tipo_dia","tamanyo");
				A_tipoUso_tamanyo =  Utilidades.GetVariableXml(precio_agua_conf,"tipo_uso","tamanyo");
				A_UsoAgricola = Utilidades.GetCadenaXml(uso_agricola_conf, "tipo","denominacion");
				A_UsoPrecario = Utilidades.GetCadenaXml(uso_precario_conf, "tipo","denominacion");
				A_UsoGanadero = Utilidades.GetCadenaXml(uso_ganadero_conf, "tipo","denominacion");
				A_UsoIndustrial = Utilidades.GetCadenaXml(uso_industrial_conf, "tipo","denominacion");
				A_UsoUrbano = Utilidades.GetCadenaXml(uso_urbano_conf, "tipo","denominacion");
				check_init = true;
			}
			
		}
		
		/// <summary>
		/// Existe and ConsultaBD each run the same select. Code -3 means a null id, -2 means no
		/// row, and -1 means the row count was not one or a value failed to parse.
		/// </summary>
		public bool LoadPrecioAgua(int? id){
			CleanPrecioAgua();
			
			if(id != null){
                if (Existe(id)) {
                    ArrayList lista_query = ConsultaBD(id);
                    if (SeleccionarFila(lista_query)) {
						return true;
					}
					err.SetCodigo("PrecioAgua-LoadPrecioAgua-int?-1");
					return false;
					
				}
				err.SetCodigo("PrecioAgua-LoadPrecioAgua-int?-2");
				return false;
			}
			
			err.SetCodigo("PrecioAgua-LoadPrecioAgua-int?-3");
			return false;
		}
		
		/// <summary>
		/// Doubling quotes keeps tipoUso inside the SQL literal, so a'b is sent as 'a''b', and a
		/// null becomes ''. The -1 and -3 codes are shared with the id overload.
		/// </summary>
		public bool LoadPrecioAgua(int? idTipoAgua, string tipoUso){
			CleanPrecioAgua();
			
			if(idTipoAgua != null){
				Seleccionar();
				database.SetWhere("id_tipo_agua = " + idTipoAgua + " and tipo_uso='" + (tipoUso ?? "").Replace("'", "''") + "'");
				ArrayList lista_query = database.EjecutaSelect();
		       	if(SeleccionarFila(lista_query)) {
					return true;
				}
				err.SetCodigo("PrecioAgua-LoadPrecioAgua-int?-1");
				return false;
			}
			
			err.SetCodigo("PrecioAgua-LoadPrecioAgua-int?-3");
			return false;
		}
		
		
		/// <summary>
		/// Does not clear first and has no try, so any parse exception thrown by EscribirAtributos
		/// reaches the caller.
		/// </summary>
		public bool LoadPrecioAgua(Hashtable hash_valores){
			if (EscribirAtributos(hash_valores)) {
				return true;
			}
			
			err.SetCodigo("PrecioAgua-LoadPrecioAgua-Hashtable-1");
			return false;
		}
		
		/// <summary>
		/// Any exception, for example a failed int.Parse, turns into false. Fields written before
		/// the failing one keep their new values.
		/// </summary>
		private bool SeleccionarFila(ArrayList lista_query){
			try{
				if(lista_query.Count == filas_seleccionadas) {
					Hashtable hash_valores = Utilidades.LeerArray(lista_query); 
					if(EscribirAtributos(hash_valores)){
						return true; 
					}
					
					return false;
				}
				
				return false;
			}catch{
				return false;
			}
		}
		
		/// <summary>
		/// Each key must be present, because a missing key yields null and ToString then throws. An
		/// empty id_tipo_agua, hora_fin, hora_inicio or precio leaves that field unchanged, while
		/// id, tipo_dia and tipo_uso are always overwritten. Parsing follows the current culture.
		/// </summary>
		private bool EscribirAtributos(Hashtable hash_valores){
			A_id = int.Parse(hash_valores["id"].ToString());
			if (hash_valores["id_tipo_agua"].ToString().Length > 0){
				A_idTipoAgua = int.Parse(hash_valores["id_tipo_agua"].ToString());
			}

			if (hash_valores["hora_fin"].ToString().Length > 0){
				A_horaFin = DateTime.Parse(hash_valores["hora_fin"].ToString());
			}
			if (hash_valores["hora_inicio"].ToString().Length > 0){
				A_horaInicio= DateTime.Parse(hash_valores["hora_inicio"].ToString());
			}
			if (hash_valores["precio"].ToString().Length > 0){
				A_precio = double.Parse(hash_valores["precio"].ToString());
			}

			A_tipoDia= hash_valores["tipo_dia"].ToString();
			A_tipoUso= hash_valores["tipo_uso"].ToString();
			
			return true; 
		}
		
		public int? GetId(){ 
           return A_id;
        }
		
		/// <summary>
		/// Nullable.Value throws InvalidOperationException when no end time is set. The same
		/// applies to GetHoraInicio.
		/// </summary>
		public string GetHoraFin(){
			return A_horaFin.Value.ToShortTimeString();
		}
		
		public string GetHoraInicio(){
			return A_horaInicio.Value.ToShortTimeString();
		}
		
		public double? GetPrecio(){
           return A_precio;
        }
		
		public string GetTipoDia(){
           return A_tipoDia;
        }
		
		
		public string GetTipoUso(){
           return A_tipoUso;
        }
		
		public int? GetTipoAgua(){
           return A_idTipoAgua;
        }
		
	
		/// <summary>
		/// Requires a water type and a price. With an id it only updates an existing row (code -2
		/// if none exists); without an id it inserts.
		/// </summary>
		public bool SavePrecioAgua() {
			if (A_idTipoAgua != null && A_precio != null) {
				if (A_id != null) {
					if (Existe(A_id)) {
						if (Actualizar()) {
                            return true;
                        }
						
                        err.SetCodigo("PrecioAgua-SavePrecioAgua-1");
                        return false;
						
					}
					err.SetCodigo("PrecioAgua-SavePrecioAgua-2");
					return false;
				}
				
				if (Insertar()) {
					return true;
				}
				
				err.SetCodigo("PrecioAgua-SavePrecioAgua-3");
				return false;
			}
			
			err.SetCodigo("PrecioAgua-SavePrecioAgua-4");
			return false;
		}
		
		private bool Actualizar() {
		
			// Sentencia SQL
			database.SetUpdate("precio_agua");
			// Only the price is written; the other fields of the row keep their stored values.
			string modificaciones = "precio = " + database.DoubleToNumeric(A_precio);
			database.SetModificaciones(modificaciones);
			database.SetWhere("id = " + A_id);
					
			// Ejecuta la sentencia    
			if (database.EjecutaUpdate() == -1){
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
			return true; // Se ha actualizado el registro en la BD
	
		}

		private bool Insertar() {
			// Sentencia SQL
			database.SetInsert("precio_agua");
			database.SetInsertCampos("id_tipo_agua, precio, tipo_uso");
			// Only the water type, price and use are inserted; hours and day type are not. The
			// price is placed inside quotes. For example, type 3, price 1.5 and use U would give
			// roughly 3, '1.5', 'U', depending on what the two helpers return.
			string valores = Utilidades.ComprobarClaveAjena(A_idTipoAgua)
				+ ", '" + database.DoubleToNumeric(A_precio)
				+ "', '" + (A_tipoUso ?? "").Replace("'", "''")
				+"'";
			database.SetInsertValores(valores);	

			// Ejecuta la sentencia
			A_id = database.EjecutaInsert();
			if (A_id == -1) {
				err.AddListaErrores(database.GetError().GetLista());
				A_id = null;
				return false;
			}
			return true; // Se ha insertado el registro en la BD
		}

		/// <summary>
		/// Deletes the row named by A_id and, on success, clears the fields, so A_id becomes null.
		/// </summary>
		public bool DeletePrecioAgua() {
			if (Existe(A_id)) {
				ArrayList lista_query = ConsultaBD(A_id);                    
				database.SetDelete("precio_agua");
				database.SetWhere("id = " + A_id);
				    
				if(database.EjecutaDelete()==-1) {
					err.AddListaErrores(database.GetError().GetLista());
					err.SetCodigo("PrecioAgua-DeletePrecioAgua-1");
					return false;
				}
				
				CleanPrecioAgua();
				return true;
			}
			err.SetCodigo("PrecioAgua-DeletePrecioAgua-2");
			return false;
		}

		public bool SetId(int? id){
			A_id = id; 
			return true;
		}

		public bool SetHoraFin(DateTime horaFin){
			A_horaFin = horaFin; 
			return true;
		}

		public bool SetHoraInicio(DateTime horaInicio){
			A_horaInicio = horaInicio; 
			return true;
		}
		
		public bool SetPrecio(double? precio){
			// The price must fit the digit count and decimal places read from PrecioAgua_conf.xml.
			if (Utilidades.ComprobarFormatoNumerico(precio, A_precio_tamanyo, A_precio_pDecimal)) {
				A_precio = precio; 
				return true;               
			}
			err.SetCodigo("PrecioAgua-SetPrecio-1");
			return false;
		}
		
		public bool SetTipoDia(string tipoDia){
			// Comparing with a null int? yields false, so a missing limit rejects every value. A
			// null tipoDia throws on Length.
			if(tipoDia.Length <= A_tipoDia_tamanyo && A_tipoDia_tamanyo != null){
				A_tipoDia = tipoDia; 
				return true;
			}
			err.SetCodigo("PrecioAgua-SetTipoDia-1");
			return false;
		}
		
		public bool SetTipoUso(string tipoUso){
			// The length limit is checked against the input, not the stored name. "A" passes a
			// limit of 1 even though the agricultural name stored may be longer.
			if(tipoUso.Length <= A_tipoUso_tamanyo && A_tipoUso_tamanyo != null){
				if(tipoUso=="A"){
					A_tipoUso=A_UsoAgricola; 
				}else if(tipoUso=="P"){
					A_tipoUso=A_UsoPrecario;
				}else if(tipoUso=="G"){
					A_tipoUso=A_UsoGanadero;
				}else if(tipoUso=="I"){
					A_tipoUso=A_UsoIndustrial;
				}else if(tipoUso=="U"){
					A_tipoUso=A_UsoUrbano;
				}else{
					A_tipoUso = tipoUso;
				}
				return true;
			}	
			err.SetCodigo("PrecioAgua-SetTipoUso-1");
			return false;
		}
		
		public bool SetTipoAgua(int? idTipoAgua){
			// Accepts the id only if exactly one tipo_agua row has it. Database errors are
			// appended even when the query succeeds.
			database.SetSelect("id");
			database.SetFrom("tipo_agua","","");
			database.SetWhere("id = "+idTipoAgua);
			ArrayList lista_resultado = database.EjecutaSelect();
						
			err.AddListaErrores(database.GetError().GetLista());
			if(lista_resultado.Count == 1){
				A_idTipoAgua = idTipoAgua;
				return true;
			}
			
			err.SetCodigo("PrecioAgua-SetTipoAgua-1");
			return false;
		}
		
		
		//Comprueba la existencia de la instancia en la base de datos
		private bool Existe(int? id) {
			// Any row count above zero counts as existing.
			ArrayList lista_query = ConsultaBD(id);
            if (lista_query.Count > 0) return true;
            return false;
		}

		private ArrayList ConsultaBD(int? id) {
			Seleccionar();
			database.SetWhere("id = "+id);
			ArrayList lista_query = database.EjecutaSelect();
			// Whatever error list the database object holds is appended after every query.
			err.AddListaErrores(database.GetError().GetLista());
			return lista_query;
		}
		
		private void Seleccionar(){
			database.SetSelect("id, id_tipo_agua, hora_fin, hora_inicio, precio, tipo_dia, tipo_uso");
			database.SetFrom("precio_agua","","");
		}
		
		/// <summary>
		/// A_idTipoAgua is not reset, so its value survives a reload that fails.
		/// </summary>
		private void CleanPrecioAgua() {
			A_id = null;
			A_horaInicio = null;
			A_horaFin = null;
			A_precio = null; 
			A_tipoDia = "";
			A_tipoUso = "";
		}

		/* Constructor para la serializacion */		
		protected PrecioAgua(SerializationInfo info, StreamingContext context) : base() {
			
		}
		
		/* Serializacion de la instancia */
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
            // A_idTipoAgua is not among the values written here.
            info.AddValue("id",A_id);
            info.AddValue("horaInicio",A_horaInicio);
            info.AddValue("horaFin",A_horaFin);
            info.AddValue("error",err);
            info.AddValue("precio",A_precio);
            info.AddValue("tipoDia",A_tipoDia);
			info.AddValue("tipoUso",A_tipoUso);
		}
	}
}
