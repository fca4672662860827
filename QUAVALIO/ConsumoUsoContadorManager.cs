using System;
using System.Collections;
using System.Xml.Serialization;
using log4net;

namespace QUAVALIO {
	/// <summary>
	/// Remoting service, deriving from MarshalByRefObject, that remote clients call through a proxy
	/// to load, create, update, delete and query consumption records; the SOAP attributes fix the
	/// XML namespace and the SOAPAction each method answers to.
	/// </summary>
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:ConsumoUsoContadorManager")]
	public class ConsumoUsoContadorManager : MarshalByRefObject {

		public ConsumoUsoContadorManager()
		{
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ConsumoUsoContadorManager/LoadConsumoUsoContador")]
		public Object LoadConsumoUsoContador(int? id) {

			ConsumoUsoContador consumoUsoContador = new ConsumoUsoContador();

			if (consumoUsoContador.LoadConsumoUsoContador(id)) {
				return consumoUsoContador;
			}

			return consumoUsoContador.GetError();
		}

		/// <summary>
		/// Loads the existing row first so that fields passed as empty strings keep their stored
		/// values; only non-empty arguments overwrite them.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ConsumoUsoContadorManager/UpdateConsumoUsoContador")]		
		public Object UpdateConsumoUsoContador(int id_consumo,String ConsumoUso, String Factura, String FechaInicial, String FechaFinal,
												String Uso, String VolumenConsumo){
			ConsumoUsoContador consumo=new ConsumoUsoContador();

			if (consumo.LoadConsumoUsoContador(id_consumo)){
				
				consumo=InsertarSet(consumo, ConsumoUso, Factura, FechaInicial, FechaFinal,Uso, VolumenConsumo);
				if (consumo.SaveConsumoUsoContador()){
					return consumo;
				}
			}

			// Reached when either the load or the save fails; the error comes from whichever step
			// stopped.
			return consumo.GetError();

		
		}
		/// <summary>
		/// Turns the text arguments into typed values, skipping any empty string so that field
		/// stays as it was. A null argument throws on Length, and text that does not parse throws
		/// FormatException, so one bad field aborts the whole create or update before any save.
		/// Numbers and dates are parsed with the current culture, so "1,5" is read differently
		/// depending on the server's settings.
		/// </summary>
		private ConsumoUsoContador InsertarSet(ConsumoUsoContador obj_consumo,String ConsumoUso, String Factura, String FechaInicial, String FechaFinal,
			                                    String Uso, String VolumenConsumo){
			if (ConsumoUso.Length > 0) {
				obj_consumo.SetConsumoUso(int.Parse(ConsumoUso));				
			}

			if (Factura.Length > 0) {
				obj_consumo.SetFactura(int.Parse(Factura));				
			}

			if (FechaInicial.Length > 0) {
				obj_consumo.SetFechaInicial(DateTime.Parse(FechaInicial));				
			}


			if (FechaFinal.Length > 0) {
				obj_consumo.SetFechaFinal(DateTime.Parse(FechaFinal));				
			}

			if (Uso.Length > 0) {
				obj_consumo.SetUso(int.Parse(Uso));				
			}
	
			if (VolumenConsumo.Length > 0) {
				// Parsed as a double, unlike the other numeric fields, which are integers.
				obj_consumo.SetVolumenConsumo(Double.Parse(VolumenConsumo));				
			}

			return obj_consumo;
		}

		/// <summary>
		/// Returns false both when the id loads no record and when the delete itself reports
		/// failure, so the caller cannot tell these apart.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ConsumoUsoContadorManager/DeleteConsumoUsoContador")]
		public bool DeleteConsumoUsoContador(int id) {

			ConsumoUsoContador consumoUsoContador = new ConsumoUsoContador();

            if (consumoUsoContador.LoadConsumoUsoContador(id))
            {
				return consumoUsoContador.DeleteConsumoUsoContador();
			}

			return false;
		}

		/// <summary>
		/// Unlike the update path, nothing is loaded first: fields left empty keep whatever
		/// defaults a new record has.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ConsumoUsoContadorManager/SaveConsumoUsoContador")]
		public Object SaveConsumoUsoContador(String ConsumoUso, String Factura, String FechaInicial, String FechaFinal,
												String Uso, String VolumenConsumo) {

			ConsumoUsoContador consumoUsoContador = new ConsumoUsoContador();

			consumoUsoContador = InsertarSet(consumoUsoContador , ConsumoUso,  Factura,  FechaInicial,  FechaFinal,Uso,  VolumenConsumo);		
			
			if (consumoUsoContador.SaveConsumoUsoContador()) {
				return consumoUsoContador;
			}

			return consumoUsoContador.GetError();
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ConsumoUsoContadorManager/GetConsumosUsosContador")]
		public Object GetConsumosUsosContador(String fecha ) {
            // Parsed before anything is logged, so a malformed date throws without reaching the
            // log lines below.
            DateTime dia = DateTime.Parse(fecha);
            
            _logger.Info("Entro GetConsumosUsosContador");
            ListaConsumoUsoContador consumosUsoContador = new ListaConsumoUsoContador();
            _logger.Info("Creo Lista GetConsumosUsosContador");
            // Keeps records whose end date falls on or before the given day; the date is formatted
            // for SQL by the shared utility rather than concatenated as raw text.
            consumosUsoContador.SetWhere("fecha_fin <= " + Utilidades.DateTimeToDB(dia));
            _logger.Info("Asigno SetWhere");
            consumosUsoContador.EjecutaSelect();
            _logger.Info("Ejecutado SElect GetConsumosUsosContador");
			// The selected rows are copied into an array of records here, after the query has run.
			ConsumoUsoContador[]  destinatarios = consumosUsoContador.LoadConsumoUsoContador();
            _logger.Info("Transferir Array GetConsumosUsosContador");
			return destinatarios;
		}


		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ConsumoUsoContadorManager/GetListaByParameters")]
		public ConsumoUsoContador[] GetListaByParameters(String tipo_usuario, String id_usuario, String id_ug, String id_linea, 
			String id_municipio, String id_parcela, String id_uso, String fecha, String id_punto_hidrante   , String fechaFin, String tipoUso) {

            // NUNCA PARAMETROS ENTEROS A NULL O ESTE CÓDIDO NO FUNCIONARA BIEN ES MUCHO CODIGO
            
            _logger.Info("ConsumoUsoContador Entro en GetListaByParameters");
			
			// Each of these holds an optional " AND ..." fragment; an empty string means that
			// filter is off, and all are joined in a fixed order further down.
			string usuarios="";
			string fecha_ini="";
			string fecha_fin="";
			string punto_hid="";
			string filtrado_uso="";

            // Results always come back sorted by start date.
            string order_by = "fecha_inicio";

			string select = "consumo_uso_contador.fecha_fin, consumo_uso_contador.fecha_inicio, consumo_uso_contador.id_consumo_total_lecturas_contador,";
            select += " consumo_uso_contador.id_factura, consumo_uso_contador.id_uso, consumo_uso_contador.volumen_consumo, consumo_uso_contador.id,";
            select += " parcela.id_catastro, uso.id_usuario_agua, uso.id_usuario_gastos, uso.id_usuario_arrendatario, uso.id_parcela, uso.id_punto_hidrante,";
            select += " punto_hidrante.nombre, uso.tipo";

            string from = "consumo_uso_contador, uso, rel_hidrante_parcela, punto_hidrante, parcela, secundario_toma, secundario_linea, linea_hidraulica";

            string s_usuario="";			
			// Join conditions tying each consumption to its use, hydrant, parcel, outlet,
			// secondary line and hydraulic line; every filter below is added on top of these.
			string s_ug="consumo_uso_contador.id_uso = uso.id AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
            s_ug += " AND secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND secundario_linea.id = secundario_toma.id_secundario_linea";
            s_ug += " AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND uso.id_parcela = parcela.id";

			
			string s_linea="";
                        
			IFormatProvider culture = new System.Globalization.CultureInfo("es-ES",true);
			
			
			filtrado_uso="";
            if (s_ug.Length > 0)
            {
				// s_ug is never empty, so the join conditions always head the WHERE clause.
				filtrado_uso=filtrado_uso+s_ug;
            }
			
			s_usuario ="";			
			// Only the two named user types add the usuario table and a join on the matching
			// foreign key; any other value, including an empty one, leaves users unfiltered.
			if(tipo_usuario == "usuario_arrendatario"){
			from = from+", usuario";
				if(id_usuario.Length > 0)
				s_usuario = " AND uso.id_usuario_arrendatario = "+ValorEntero(id_usuario)+" AND uso.id_usuario_arrendatario = usuario.id";		
				else
				s_usuario =" AND uso.id_usuario_arrendatario = usuario.id";
				}
			else if(tipo_usuario == "usuario_agua"){
			from = from+", usuario";
				_logger.Info("usuario agua");
				if(id_usuario.Length > 0)
				s_usuario = " AND uso.id_usuario_agua = "+ValorEntero(id_usuario)+" AND uso.id_usuario_agua = usuario.id";		
				else
				s_usuario =" AND uso.id_usuario_agua = usuario.id";
				}
			else{
			_logger.Info("no tengo where usuario");
			s_usuario ="";			
		}

			filtrado_uso = filtrado_uso+s_usuario;
			
			if(id_ug.Length > 0){
				// Despite the variable name, this fragment filters by management unit.
				usuarios=usuarios+" AND linea_hidraulica.id_unidad_gestion = "+ValorEntero(id_ug);
			}
        
			if(id_linea.Length > 0){
            	s_linea = " AND secundario_linea.id_linea_hidraulica = "+ValorEntero(id_linea);
    		}
    		
    		if(fecha.ToString().Length > 0){
        		// Parsed with the es-ES culture, so day comes before month; the text put into the
        		// query is then rebuilt by ToShortDateString, which uses the current thread's
        		// culture and may not match the parsing culture.
        		DateTime date_fecha = DateTime.Parse(fecha, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
				fecha_ini =fecha_ini+" AND fecha_inicio >= '"+date_fecha.ToShortDateString()+"'";
				}
			
			if(fechaFin.ToString().Length > 0){
        		DateTime date_fecha_fin = DateTime.Parse(fechaFin, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
				fecha_fin=fecha_fin+" AND fecha_fin <= '"+date_fecha_fin.ToShortDateString()+"'";
				}
			
			if(id_punto_hidrante.Length > 0){
				punto_hid=punto_hid+" AND punto_hidrante.id = "+ValorEntero(id_punto_hidrante);
				}
				
			string busqueda_tipo_uso = "";
			if(tipoUso.Length > 0)
                busqueda_tipo_uso = " AND uso.tipo ='" + tipoUso.Replace("'", "''") + "'";

            string where = filtrado_uso + usuarios + s_linea + fecha_ini + fecha_fin + punto_hid + busqueda_tipo_uso;

			ListaConsumoUsoContador consumosPlanteamientosHidrograma= new ListaConsumoUsoContador() ;
			consumosPlanteamientosHidrograma.SetFrom(from, "", "");
			// Always true, since filtrado_uso begins with the join conditions, so the full WHERE
			// clause is always applied.
			if(filtrado_uso.Length > 0) {
			    consumosPlanteamientosHidrograma.SetWhere(where);
			}
			consumosPlanteamientosHidrograma.SetSelect(select);
			consumosPlanteamientosHidrograma.SetOrderBy(order_by);
         
            consumosPlanteamientosHidrograma.EjecutaSelect();
			           
            ConsumoUsoContador[]  vConsumoUsoContador = consumosPlanteamientosHidrograma.LoadConsumoUsoContador();                                  
			return vConsumoUsoContador;
		}

		/// <summary>
		/// Normalizes an id for SQL: " 42 " becomes "42", formatted invariantly so no culture adds
		/// separators; text that is not an integer becomes the literal NULL in the comparison.
		/// </summary>
		private static string ValorEntero(string valor) {
			int numero;
			if (int.TryParse(valor.Trim(), out numero)) {
				return numero.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			return "NULL";
		}

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ConsumoUsoContadorManager/GetLecturasConsumo")]
		public ArrayList GetLecturasConsumo(int idConsumoUso)
        {
            CapaNegocioBase l = new CapaNegocioBase();
            // Grouping turns min and max of the hydrant readings into the first and last reading
            // date, number and counter value behind each counted total.
            string select = "distinct consumo_total_lecturas_contador.id, min(lectura_punto_hidrante.fecha_lectura), min(lectura_punto_hidrante.numero_lectura), min(lectura_punto_hidrante.lectura_contador),";
            select += " max(lectura_punto_hidrante.fecha_lectura), max(lectura_punto_hidrante.numero_lectura), max(lectura_punto_hidrante.lectura_contador), punto_hidrante.nombre,";
            select += " consumo_total_lecturas_contador.consumo_total";

            string from = "consumo_uso_contador, consumo_total_lecturas_contador, lecturas_punto_hidrante_consumo_total_lecturas, lectura_punto_hidrante, contador_punto_hidrante, punto_hidrante, uso";
            string where = " consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND";
            where += " consumo_total_lecturas_contador.id = lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura AND";
            where += " lecturas_punto_hidrante_consumo_total_lecturas.id_lectura = lectura_punto_hidrante.id AND";
            where += " lectura_punto_hidrante.id_contador_punto_hidrante = contador_punto_hidrante.id AND";
            where += " punto_hidrante.id = contador_punto_hidrante.id_punto_hidrante AND";
            where += " consumo_uso_contador.id_uso = uso.id AND";
            where += " consumo_uso_contador.id = " + idConsumoUso;
            string groupby = "consumo_total_lecturas_contador.id, punto_hidrante.nombre, consumo_total_lecturas_contador.consumo_total, uso.id_usuario_agua";
            string order_by = "punto_hidrante.nombre";
            l.database.SetSelect(select);
            l.database.SetFrom(from, "", "");
            l.database.SetWhere(where);
            l.database.SetGroupBy(groupby);
            l.database.SetOrderBy(order_by);
            ArrayList res = l.database.EjecutaSelect();
            return res;
        }

        /// <summary>
        /// Shared by all instances and named by a fixed string, so its output can be routed by that
        /// name in the log4net configuration.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger ("ConsumoUsoContadorManager");
    }
}
