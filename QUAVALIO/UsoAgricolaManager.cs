using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Services;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Lifetime;


namespace QUAVALIO
{
	[SoapType(XmlNamespace="uri:UsoAgricolaManager")]
	public class UsoAgricolaManager: MarshalByRefObject 
	{
		private  static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("UsoAgricolaManager");
		
		public UsoAgricolaManager()
		{
		}
		
		/// <summary>
		/// Recupera el objeto con id pasado como entrada
		/// </summary>
		/// <param name="id"> Id del uso a buscar en la tabla</param>
		/// <returns> Retorna la instancia  con los datos, en caso de que surja un error retorna el objeto error</returns>
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/LoadUsoAgricola")]
		public Object LoadUsoAgricola(int id)
		{
			UsoAgricola e = new UsoAgricola();
			
			if(e.LoadUsoAgricola(id) == true)
			{
				return e;
			}else{
				return e.GetError();
			}		
		}

		public UsoAgricola InsertarSet(UsoAgricola uso, string CoefAmortizacion, string Parcela, string PuntoHidrante, string UsuarioAgua, string UsuarioArrendatario, string UsuarioGastos)
		{
			if(CoefAmortizacion.Length > 0) uso.SetCoefAmortizacion(Double.Parse(CoefAmortizacion)); 
			if(Parcela.Length > 0) uso.SetParcela(Int32.Parse(Parcela)); 
			if(PuntoHidrante.Length > 0) uso.SetPuntoHidrante(Int32.Parse(PuntoHidrante)); 
			if(UsuarioAgua.Length > 0) uso.SetUsuarioAgua(Int32.Parse(UsuarioAgua)); 
			if(UsuarioArrendatario.Length > 0) uso.SetUsuarioArrendatario(Int32.Parse(UsuarioArrendatario)); 
			if(UsuarioGastos.Length > 0) uso.SetUsuarioGastos(Int32.Parse(UsuarioGastos)); 
			return uso;
		}
		
		public UsoAgricola InsertarSet(UsoAgricola uso, double CoefAmortizacion, string Parcela, string PuntoHidrante, double Superficie, string UsuarioAgua, string UsuarioArrendatario, string UsuarioGastos)
		{
			_logger.Info("Entro en InsertarSet de UsoAgricola");
			_logger.Debug("CoefAmortizacion "+CoefAmortizacion.ToString());
			_logger.Debug("Parcela "+Parcela);
			_logger.Debug("Hidrante "+PuntoHidrante);
			_logger.Debug("Superficie "+Superficie.ToString());
			_logger.Debug("P Agua "+UsuarioAgua);
			_logger.Debug("Arrendatario "+UsuarioArrendatario);
			_logger.Debug("P Gastos "+UsuarioGastos);
			uso.SetCoefAmortizacion(CoefAmortizacion); 
			if(Parcela.Length > 0){
				_logger.Debug("Asignar valor de Parcela");
				uso.SetParcela(Int32.Parse(Parcela));
			} 
			if(PuntoHidrante.Length > 0)
			{
				_logger.Debug("Asignar Punto Hidrante");
				uso.SetPuntoHidrante(Int32.Parse(PuntoHidrante));
			} 
			_logger.Debug("Asginar Superficie");
			uso.SetSuperficie(Superficie);
			if(UsuarioAgua.Length > 0)
			{
				_logger.Debug("Asignar Pagador Agua");
				uso.SetUsuarioAgua(Int32.Parse(UsuarioAgua));
			} 
			if(UsuarioArrendatario.Length > 0){
				_logger.Debug("Asignar Arrendatario");
				uso.SetUsuarioArrendatario(Int32.Parse(UsuarioArrendatario));
			}
			if(UsuarioGastos.Length>0){
				_logger.Debug("Asignar Pagador Gastos");
			 	uso.SetUsuarioGastos(Int32.Parse(UsuarioGastos));
			}
			_logger.Info("Devuelvo el uso");
			return uso;
		}		
		
		
		/// <summary>
		/// Permite insertar un nuevo elemento en la tabla, los datos a insertar se recuperan del objeto.
		/// </summary>
		/// <returns> Retorna el objeto con los datos o con el error.</returns>
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/SaveUsoAgricola")]
		public Object SaveUsoAgricola(double CoefAmortizacion, string Finca, string Parcela, string PuntoHidrante, double Superficie, string UsuarioAgua, string UsuarioArrendatario, string UsuarioGastos)
		{
			UsoAgricola uso = new UsoAgricola();
			uso = InsertarSet(uso, CoefAmortizacion, Parcela, PuntoHidrante, Superficie, UsuarioAgua, UsuarioArrendatario, UsuarioGastos);
			if(uso.SaveUsoAgricola() == true){
				return uso;
			}else{
				return uso.GetError();
			}
		}
		
		/// <summary>
		/// Permite modificar un elemento existente en la tabla, los datos a grabar se recuperan del objeto.
		/// </summary>
		/// <returns> Retorna el objeto con los datos o con el error.</returns>
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/UpdateUsoAgricola")]
		public Object UpdateUsoAgricola(int id, double CoefAmortizacion, string Finca, string Parcela, string PuntoHidrante, double Superficie, string UsuarioAgua, string UsuarioArrendatario, string UsuarioGastos)
		{
			UsoAgricola e = new UsoAgricola();
			if(e.LoadUsoAgricola(id) == true)
			{
				e = InsertarSet(e, CoefAmortizacion, Parcela, PuntoHidrante, Superficie, UsuarioAgua, UsuarioArrendatario, UsuarioGastos);
				if(e.SaveUsoAgricola() == true)
				{
					return e;
				}
			}
			return e.GetError();
		}
		
		/// <summary>
		/// Permite borrar el uso indicado por el identificador
		/// </summary>
		/// <param name="id"> identificador del uso a borrar</param>
		/// <returns> Objeto con los datos o con el error </returns>
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/DeleteUsoAgricola")]
		public Object DeleteUsoAgricola(int id) 
		{
			UsoAgricola e = new UsoAgricola();
			if(e.LoadUsoAgricola(id) == true)
			{
				e.DeleteUsoAgricola();
				int? num=e.GetNumTransaccion();
				e.EjecutaTransaccion(num);
				
				return e;
			}else{
				return e.GetError();
			}
		}
		
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/DeleteUpdateUsoAgricola")]
		public bool DeleteUpdateUsoAgricola(int idUsoEliminar, int idUsoActualizar){
			UsoAgricola en = new UsoAgricola();
			if(en.LoadUsoAgricola(idUsoEliminar))
			{
				double? sup = en.GetSuperficie();
				if(en.DeleteUsoAgricola())
				{
					if(sup>0)
					{
						if(en.LoadUsoAgricola(idUsoActualizar))
						{
							double? subActualiza=en.GetSuperficie();
							double? supEliminar = sup;
							double? res=supEliminar+subActualiza;
							en.UpdateSuperficie(res);
							return en.EjecutaTransaccion(((Uso)en).GetNumTransaccion());
						}else return false;
					}	
					else return en.EjecutaTransaccion(((Uso)en).GetNumTransaccion());
				}
			}
			return false;
		}
		
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/ComprobarUnirUsosAgricolas")]
		public string ComprobarUnirUsosAgricolas(int idUsoEliminar, int IdUsoActualizar)
		{
			string resultado = "";
			
			ListaGastosAplicacion listaGastos = new ListaGastosAplicacion();
			listaGastos.SetWhere("id_uso ="+ idUsoEliminar);
			if(listaGastos.EjecutaSelect())
			{
			  GastoAplicacion[] gastos=listaGastos.LoadGastoAplicacion();
			  if(gastos!=null && gastos.Length>0)
			  	resultado ="0";
			  else
			  	resultado="1";
			}else{
				resultado="3";
			}
			
			ListaRelConcesionesUso listaConcesiones = new ListaRelConcesionesUso();
			listaConcesiones.SetWhere("id_uso = "+ idUsoEliminar);
			if(listaConcesiones.EjecutaSelect())
			{
			  RelConcesionUso[] listaConcesiones2=listaConcesiones.LoadRelConcesionUso();
			  if(listaConcesiones2!=null && listaConcesiones2.Length>0)
			  	resultado +="0";
			  else
			  	resultado+="1";
			}else{
				resultado+="3";
			}
			
			ListaConsumoUsoContador listaConsumos = new ListaConsumoUsoContador();
			listaConsumos.SetWhere("id_uso = "+ idUsoEliminar);
			if(listaConsumos.EjecutaSelect())
			{
			  ConsumoUsoContador[] consumos=listaConsumos.LoadConsumoUsoContador();
			  if(consumos!= null && consumos.Length>0)
			  	resultado +="0";
			  else
			 	resultado+="1";
			}else
				resultado+="3";
 			
            UsoAgricola en = new UsoAgricola();
			
			if(en.LoadUsoAgricola(idUsoEliminar))
			{
				UsoAgricola en2 = new UsoAgricola();

				if(en2.LoadUsoAgricola(IdUsoActualizar))
				{
				  if(en2.GetIdUsuarioAgua()==en.GetIdUsuarioAgua()&& en2.GetIdUsuarioGastos()==en.GetIdUsuarioGastos() && en2.GetIdUsuarioArrendatario()==en.GetIdUsuarioArrendatario())
				  {
					resultado+="1";
				  
				  }else resultado+="0";
				}else resultado+="0";
			}else resultado+="0";
				
			return resultado;
		}
		
		/// <summary>
		/// Recupera los datos de un uso existente con un id determinado 
		///  y actualiza los datos de la superficie del uso existente  y recupera los valores del uso anterior 
		///  para los campos que no cambian 
		/// </summary>
		/// <param name="idUso"> un integer con el id del uso agricola con el que se operaran los datos </param>
		/// <param name="superficie">  la superficie del uso hijo que se generara a partir del padre </param>
		/// <returns> Retorna un  booleano indicando si ha sido correctamente la grabación </returns>
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/PartirUsoAgricolaEnDosUsos")]
		public bool PartirUsoAgricolaEnDosUsos(int idUso,  double superficie)
		{
			_logger.Info("Entro en PartirUsoAgricolaEndosUsos");
			_logger.Debug("parametros "+idUso.ToString()+" sup "+superficie.ToString());
			UsoAgricola padre = new UsoAgricola();
			if(padre.LoadUsoAgricola(idUso))
			{
				_logger.Debug("He cargado el uso pasado por parametro su identificador y recupero sus valores");
				string Coeficiente	= padre.GetCoefAmortizacion()!=null?padre.GetCoefAmortizacion().ToString():"0";
				string Parcela		= ((Uso)padre).GetParcela().ToString();
				string Hidrante		= ((Uso)padre).GetPuntoHidrante()!=null? ((Uso)padre).GetPuntoHidrante().ToString():"";
				string PAgua		= ((Uso)padre).GetIdUsuarioAgua().ToString();
				string PArrendatario= ((Uso)padre).GetIdUsuarioArrendatario().ToString();
				string PGastos		= ((Uso)padre).GetIdUsuarioGastos().ToString();
				_logger.Debug("Parcela: "+Parcela);
				_logger.Debug("Punto Hidrante: "+Hidrante);
				_logger.Debug("Superficie anterior: "+padre.GetSuperficie().Value.ToString());
				double? superficieHijo =Math.Round(((double)padre.GetSuperficie()-superficie),4);
				_logger.Debug("Superficie uso restante: "+ superficieHijo.ToString());
				int? idTransaccion= padre.AddNumTransaccion();
				_logger.Debug("Preparo la transacción de todo el proceso");
				if(padre.UpdateSuperficie(superficieHijo))
				{
					padre.SetSuperficie(superficieHijo);
					_logger.Debug("Voy a generar el nuevo uso agricola");
					UsoAgricola hijo = new UsoAgricola();
					hijo.SetNumTransaccion(idTransaccion);
					InsertarSet(hijo, Convert.ToDouble(Coeficiente), Parcela, Hidrante, superficie, PAgua, PArrendatario, PGastos);
					_logger.Debug("he Insertado los valores del uso nuevo");
					if(hijo.SaveUsoAgricola())
					{
						_logger.Debug("Se ha grabado bien el Uso Agricola");
						hijo.SetNumTransaccion(idTransaccion);
						_logger.Debug("Asigno la transacción BD al uso nuevo");
						double superficieHijos = Math.Round((double)padre.GetSuperficieUsosPorParcelaExceptoIdActual()+(double)superficieHijo,4);
						_logger.Debug("Superficie Asignada actualmente "+superficieHijos.ToString());
						double supRiegoParcela = Math.Round(padre.GetSupRiegoParcela(),4);
						if(superficieHijos == supRiegoParcela)
						{
							_logger.Debug("comprobados los datos de superficie");
							_logger.Info("finalizo la transacción y devuelvo el uso");
							return hijo.EjecutaTransaccion(hijo.GetNumTransaccion());							
						}else 
						{
							_logger.Info("Hay que ajustar la superficie y finalizo la transacción y devuelvo el uso");
							double? dif_sup= Math.Round((double)supRiegoParcela - (double)superficieHijos,4);
							padre.UpdateSuperficie(superficieHijo+dif_sup);
							return padre.EjecutaTransaccion(hijo.GetNumTransaccion());
						}
					}
				}
			}
			_logger.Info("Devuelve Error");
			return false; 
		}
		
		public bool UpdateSuperficie(int? idUsoActualizar, double? superficie)
		{
			UsoAgricola en2 = new UsoAgricola();

			if(en2.LoadUsoAgricola(idUsoActualizar))
			{
				en2.AddNumTransaccion();
				en2.UpdateSuperficie(superficie);
				en2.EjecutaTransaccion(en2.GetNumTransaccion());
				
				return true;
			}else
				return false;
		}
		
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/NuevoUsoActivo")]
		public bool NuevoUsoActivo(int idUso)
		{
			_logger.Info("Entro en NuevoUsoActivo");
			UsoAgricola padre = new UsoAgricola();
			if(padre.LoadUsoAgricola(idUso))
			{
				_logger.Debug("He cargado el uso pasado por parametro su identificador y recupero sus valores");
				string Coeficiente	= padre.GetCoefAmortizacion()!=null?padre.GetCoefAmortizacion().ToString():"0";
				string Parcela = ((Uso)padre).GetParcela().ToString();
				string Hidrante= ((Uso)padre).GetPuntoHidrante()!=null? ((Uso)padre).GetPuntoHidrante().ToString():"";
				string PAgua = ((Uso)padre).GetIdUsuarioAgua().ToString();
				string PArrendatario=((Uso)padre).GetIdUsuarioArrendatario().ToString();
				string PGastos=((Uso)padre).GetIdUsuarioGastos().ToString();
				double? superficie= padre.GetSuperficie();
				int numCultivos = padre.GetTotalNumeroCultivos();
				UsoCultivoAgricola[] valores=padre.GetCultivos();
				
				UsoAgricola hijo = new UsoAgricola();
					_logger.Debug("Voy a generar el nuevo uso agricola");
					int? idTransaccion= hijo.AddNumTransaccion();
					_logger.Debug("Preparo la transacción");
					int idUsoHijo=0;
					InsertarSet(hijo, Convert.ToDouble(Coeficiente), Parcela, Hidrante, (double)superficie, PAgua, PArrendatario, PGastos);
					_logger.Debug("he Insertado los valores del uso nuevo");
					if(hijo.SaveUsoAgricola())
					{
						_logger.Debug("Se ha grabado bien el Uso Agricola Nuevo");
						hijo.SetNumTransaccion(idTransaccion);
						idUsoHijo= ((Uso)hijo).GetId().Value;
						_logger.Debug("Asigno la transacción BD al uso nuevo");
						if(hijo.LoadUsoAgricola(idUso))
						{
							_logger.Debug("Recupero else uso existente anteriormente");
							if(((Uso)hijo).BajaUsoActivo())
							{
								_logger.Debug("Realizo la baja del uso anterior");
								bool ret=((Uso)hijo).EjecutaTransaccion(hijo.GetNumTransaccion());
								if(ret)
								{
									_logger.Debug("***RECORRER LOS CULTIVOS ASIGNADOS AL USO "+numCultivos+" Nuevo USO "+ idUsoHijo.ToString());
									for(int i=0;i<numCultivos;i++)
									{
									_logger.Debug("***ENTRO EN EL BUCLE QUE RECORRE LOS CULTIVOS "+valores[i].GetIdCultivo().ToString());
									UsoCultivoManager man = new UsoCultivoManager();
									man.UpdateUsoCultivoAgricola(idUsoHijo.ToString(),valores[i].GetIdCultivo().ToString(),valores[i].GetFechaSiembra());
									_logger.Debug("***DESPUES DE GRABAR EL CULTIVO ");
									}
								}
								return ret;
							}
						} 
					}
					hijo.database.CancelaTransaccion(idTransaccion.Value);
			}
			_logger.Info("Devuelve Error");
			return false; 
		}
		
		/// <summary>
		/// Escapa las comillas simples de un texto que se inserta en una consulta
		/// </summary>
		private static string EscaparTexto(string valor)
		{
			return valor == null ? null : valor.Replace("'", "''");
		}
		
		/// <summary>
		/// Devuelve el valor si es un número válido, en otro caso NULL
		/// </summary>
		private static string ValorNumerico(string valor)
		{
			if(valor != null && Regex.IsMatch(valor.Trim(), @"^-?\d+(\.\d+)?$"))
			{
				return valor.Trim();
			}
			return "NULL";
		}
		
		/// <summary>
		/// Método que permite recuperar una lista con todo los registros cuya query son los parámetros  
		/// </summary>
		/// <param name="from"> Tablas que conforman la consulta</param>
		/// <param name="where"> Valor de las condiciones para la consulta.</param>
		/// <returns> devuelve un array de UsoAgricola o el error</returns>
		private object GetUsosAgricolasByWhere(string from, string where)
		{
			string tabla = "uso_agricola.id_uso, uso_agricola.coef_amortizacion, uso_agricola.id_rel_tipo_riego_parcela, uso_agricola.superficie";
			string base_datos = "uso_agricola, uso, uso_activo";
			string where_base="uso_agricola.id_uso = uso.id AND uso.id = uso_activo.id_uso";
			ListaUsosAgricolas list = new ListaUsosAgricolas();
			list.SetSelect(tabla);
			if(from.Length > 0)
			{
				list.SetFrom(base_datos+","+from, "", "");
			}else{
				list.SetFrom(base_datos, "", "");
			}
			if(where.Length > 0)
			
			{
				list.SetWhere(where_base + " AND "+ where);
			}else{
				list.SetWhere(where_base);
			}
			list.SetOrderBy("uso_agricola.id_uso");
			if(list.EjecutaSelect() == true)
			{
				UsoAgricola[] e = list.LoadUsoAgricola();
				return e;
			}
			else
			{
				return list.GetError();
			}
		}
		
		private object GetUsosAgricolasByWhereWithUsuarios(string from, string where)
		{
			string tabla = "uso_agricola.id_uso, uso_agricola.coef_amortizacion, uso_agricola.id_rel_tipo_riego_parcela, uso_agricola.superficie";
			string base_datos = "uso_agricola, uso, uso_activo";
			string where_base="uso_agricola.id_uso = uso.id AND uso.id = uso_activo.id_uso";
			ListaUsosAgricolas list = new ListaUsosAgricolas();
			list.SetSelect(tabla);
			if(from.Length > 0)
			{
				list.SetFrom(base_datos+","+from, "", "");
			}else{
				list.SetFrom(base_datos, "", "");
			}
			if(where.Length > 0)
			
			{
				list.SetWhere(where_base + " AND "+ where);
			}else{
				list.SetWhere(where_base);
			}
			list.SetOrderBy("uso_agricola.id_uso");
			if(list.EjecutaSelect() == true)
			{
				UsoAgricola[] e = list.LoadUsoAgricolaWithUsuarios();
				return e;
			}
			else
			{
				return list.GetError();
			}
		}

		/// <summary>
		/// Método que permite recuperar una lista de usos por diferentes condiciones de consulta   
		/// </summary>
		/// <param name="where">[in] Valor de las condiciones para la consulta.</param>
		/// <returns> devuelve un array de usos agrícolas o el error</returns>
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/GetUsosAgricolasByMultiple")]
		public Object GetUsosAgricolasByMultiple(string where)
		{
			return GetUsosAgricolasByWhere("", where);
		}
			
		/// <summary>
		/// Método que permite recuperar una lista de usos por el pagador del agua   
		/// </summary>
		/// <param name="id">[in] Identificador del pagador del agua.</param>
		/// <returns> devuelve un array de usos agrícolas o el error</returns>
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/GetUsosAgricolasByPagadorAgua")]
		public Object GetUsosAgricolasByPagadorAgua(int id)
		{
			return GetUsosAgricolasByWhere("", "uso.id_usuario_agua = "+id );
		}
		
		/// <summary>
		/// Método que permite recuperar una lista de usos por el pagador de los gastos   
		/// </summary>
		/// <param name="id">[in] Identificador del pagador de los gastos.</param>
		/// <returns> devuelve un array de usos agrícolas o el error</returns>
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/GetUsosAgricolasByPagadorGastos")]
		public Object GetUsosAgricolasByPagadorGastos(int id)
		{
			return GetUsosAgricolasByWhere("", "uso.id_usuario_gastos = "+id );
		}
			
		/// <summary>
		/// Método que permite recuperar una lista de usos por el arrendatario   
		/// </summary>
		/// <param name="id">[in] Identificador del arrendatario.</param>
		/// <returns> devuelve un array de usos agrícolas o el error</returns>
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/GetUsosAgricolasByArrendatario")]
		public Object GetUsosAgricolasByArrendatario(int id)
		{
			return GetUsosAgricolasByWhere("", "uso.id_usuario_arrendatario = "+id );
		}
			
		/// <summary>
		/// Método que permite recuperar una lista de usos por el identificador de catastro de la parcela   
		/// </summary>
		/// <param name="id">[in] Identificador de catastro.</param>
		/// <returns> devuelve un array de usos agrícolas o el error</returns>
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/GetUsosAgricolasByIdCatastro")]
		public Object GetUsosAgricolasByIdCatastro(string id)
		{
			return GetUsosAgricolasByWhere("parcela", "parcela.id = uso.id_parcela AND parcela.id_catastro = '"+EscaparTexto(id)+"'");
		}
		
		/// <summary>
		/// Método que permite recuperar una lista de usos por el nombre de la línea hidráulica   
		/// </summary>
		/// <param name="nombre_linea">[in] Nombre o parte del nombre de la línea.</param>
		/// <returns> devuelve un array de usos agrícolas o el error</returns>
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/GetUsosAgricolasByLinea")]
		public Object GetUsosAgricolasByLinea(string nombre_linea)
		{
			string where = "linea_hidraulica.nombre LIKE '%"+EscaparTexto(nombre_linea)+"%' AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND secundario_linea.id = punto_hidrante.id_secundario_toma AND punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante";
			return GetUsosAgricolasByWhere("linea_hidraulica, secundario_linea, punto_hidrante, rel_hidrante_parcela", where );
		}
		
		/// <summary>
		/// Método que permite recuperar  una lista de usos por el nombre del punto hidrante   
		/// </summary>
		/// <param name="nombre_hidrante">[in] Nombre o parte del nombre del hidrante.</param>
		/// <returns> devuelve un array de usos agrícolas o el error</returns>
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/GetUsosAgricolasByHidrante")]
		public Object GetUsosAgricolasByHidrante(string nombre_hidrante)
		{
			string where = "punto_hidrante.nombre LIKE '%"+EscaparTexto(nombre_hidrante)+"%' AND punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante ";
			return GetUsosAgricolasByWhere("punto_hidrante, rel_hidrante_parcela", where );
		}
		
		
		private object GetUsosAgricolasByUnidadGestionWithUsuario(int idUg, string usuario)
		{
			string from = "secundario_toma, secundario_linea, punto_hidrante, linea_hidraulica, rel_hidrante_parcela";
			string where ="uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela "+
							"and rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id "+
							"and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea "+
							"and secundario_toma.id_secundario_linea = secundario_linea.id "+
							"and secundario_linea.id_linea_hidraulica = linea_hidraulica.id "+
							"and linea_hidraulica.id_unidad_gestion = "+idUg+" "+
							usuario;
							
			return GetUsosAgricolasByWhere(from, where);
		}
		
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/GetUsosAgricolasByUnidadGestionWithUsuarioArrendatario")]
		public Object GetUsosAgricolasByUnidadGestionWithUsuarioArrendatario(int idUg, string usuario)
		{
			return GetUsosAgricolasByUnidadGestionWithUsuario(idUg," and uso.id_usuario_arrendatario = "+ValorNumerico(usuario));
		}
		
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/GetUsosAgricolasByUnidadGestionWithUsuarioAgua")]
		public Object GetUsosAgricolasByUnidadGestionWithUsuarioAgua(int idUg, string usuario)
		{
			return GetUsosAgricolasByUnidadGestionWithUsuario(idUg," and uso.id_usuario_agua = "+ValorNumerico(usuario));
		}
		
		private object GetUsosAgricolasByLineaHidraulicaWithUsuario(int idLinea, string usuario)
		{
			string from = "secundario_toma, secundario_linea, punto_hidrante, rel_hidrante_parcela";
			string where ="uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela "+
							"and rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id "+
							"and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea "+
							"and secundario_toma.id_secundario_linea = secundario_linea.id "+
							"and secundario_linea.id_linea_hidraulica = "+idLinea+" "+
							usuario;
							
			return GetUsosAgricolasByWhereWithUsuarios(from, where);
		}
		
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/GetUsosAgricolasByLineaHidraulicaWithUsuarioArrendatario")]
		public Object GetUsosAgricolasByLineaHidraulicaWithUsuarioArrendatario(int idLinea, int idUsuario)
		{
			return GetUsosAgricolasByLineaHidraulicaWithUsuario(idLinea," and uso.id_usuario_arrendatario = "+idUsuario);
		}
		
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/GetUsosAgricolasByLineaHidraulicaWithUsuarioAgua")]
		public Object GetUsosAgricolasByLineaHidraulicaWithUsuarioAgua(int idLinea, int idUsuario)
		{
			return GetUsosAgricolasByLineaHidraulicaWithUsuario(idLinea," and uso.id_usuario_agua = "+idUsuario);
		}
		
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/GetUsosAgricolasByLineaHidraulicaWithUsuarioGastos")]
		public Object GetUsosAgricolasByLineaHidraulicaWithUsuarioGastos(int idLinea, int idUsuario)
		{
			return GetUsosAgricolasByLineaHidraulicaWithUsuario(idLinea," and uso.id_usuario_gastos = "+idUsuario);
		}
		
		private object GetUsosAgricolasByLineaHidraulicaWithUsuarioAndCultivo(int idLinea, string usuario, int idCultivo)
		{
			string from = "cultivo, secundario_toma, secundario_linea, punto_hidrante, uso_cultivo, rel_estacion_cultivo";
			string where ="uso.id_punto_hidrante = punto_hidrante.id "+
							"and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea "+
							"and secundario_toma.id_secundario_linea = secundario_linea.id "+
							"and secundario_linea.id_linea_hidraulica = "+idLinea+" "+
							"and uso_cultivo.id_uso = uso.id "+
							"and uso_cultivo.id_rel_estacion_cultivo = rel_estacion_cultivo.id "+
							"and cultivo.id = rel_estacion_cultivo.id_cultivo "+
							"and cultivo.id = "+idCultivo+" "+
							usuario;
							
			return GetUsosAgricolasByWhere(from, where);
		}
		
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/GetUsosAgricolasByLineaHidraulicaWithUsuarioArrendatarioAndCultivo")]
		public Object GetUsosAgricolasByLineaHidraulicaWithUsuarioArrendatarioAndCultivo(int idLinea, int idUsuario, int idCultivo)
		{
			return GetUsosAgricolasByLineaHidraulicaWithUsuarioAndCultivo(idLinea," and uso.id_usuario_arrendatario = "+idUsuario, idCultivo);
		}
		
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/GetUsosAgricolasByLineaHidraulicaWithUsuarioAguaAndCultivo")]
		public Object GetUsosAgricolasByLineaHidraulicaWithUsuarioAguaAndCultivo(int idLinea, int idUsuario, int idCultivo)
		{
			return GetUsosAgricolasByLineaHidraulicaWithUsuarioAndCultivo(idLinea," and uso.id_usuario_agua = "+idUsuario, idCultivo);
		}
		
		/// <summary>
		/// Comprueba si existen usos agrícolas activos con la relación de tipo de riego indicada
		/// </summary>
		/// <param name="id_tipo"> identificador de la relacion entre tipos de riego y una parcela </param>
		/// <returns> Retorna un booleano diciendo si existen o no en la tabla el tipo establecido </returns>
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/ExisteUsoAgricolaWithTipoRiego")]
		public bool ExisteUsoAgricolaWithTipoRiego(string id_tipo)
		{
			UsoAgricola[] uso = (UsoAgricola[]) GetUsosAgricolasByWhere("", "uso_agricola.id_rel_tipo_riego_parcela = " + ValorNumerico(id_tipo));
			if(uso == null)
			{
				return false;
			}else{
				if(uso.Length > 0)
				{
					return true;
				}else{
					return false;
				}
			}
		}
		

		[SoapMethod(SoapAction="uri:UsoAgricolaManager/ComprobarUsosConSupRiegoParcela")]
		public double? ComprobarUsosConSupRiegoParcela(int? idParcela)
		{
			UsoAgricola uso = new UsoAgricola();
			double? sup_parcela= uso.GetSuperficieParcela(idParcela);
			double? sup_usos= uso.GetSuperficieUsosPorParcela(idParcela);
			double? diferencia=sup_parcela-sup_usos;
			if(diferencia>0)
			{
				sup_parcela= uso.GetSuperficieParcela(idParcela);
				sup_usos= uso.GetSuperficieUsosPorParcela(idParcela);
				double? res=sup_parcela-sup_usos;
				return res;
			}else return 0.0;
		}

		[SoapMethod(SoapAction="uri:UsoAgricolaManager/GetSuperficieUsosPorParcela")]
		public double? GetSuperficieUsosPorParcela(int? idParcela)
		{
			UsoAgricola uso = new UsoAgricola();
			return uso.GetSuperficieUsosPorParcela(idParcela);
		}
		
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/GetSuperficieParcela")]
		public double? GetSuperficieParcela(int? idParcela)
		{
			UsoAgricola uso = new UsoAgricola();
			return uso.GetSuperficieParcela(idParcela);
		}
		
		
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/GetListaByUsuarioAndTipoWithCultivo")]
		public Object GetListaByUsuarioAndTipoWithCultivo(int idUsuario, string tipoUsuario)
		{
			ListaUsosAgricolas listaUsosAgricola = new ListaUsosAgricolas();
			
			string from="uso_agricola inner join (uso inner join uso_activo on uso.id = uso_activo.id_uso)";
			from+=" on uso_agricola.id_uso= uso.id";
			string where="";
			
			switch (tipoUsuario)
			{
				case "usuario_agua":
					where = " uso.id_usuario_agua = "+ idUsuario;
					break;
				case "usuario_arrendatario":
					where= " uso.id_usuario_arrendatario = "+ idUsuario;
					break;
				case "usuario_gastos":
					where= " uso.id_usuario_gastos = "+ idUsuario;
					break;			
			}
			
			listaUsosAgricola.SetFrom(from,"", "");
			listaUsosAgricola.SetWhere(where);
			
			if(listaUsosAgricola.EjecutaSelect())
			{
				UsoAgricola[] lUso = listaUsosAgricola.LoadUsoAgricolaWithUsuarios();
				
				_logger.Info("Recorrer Vector");
				for(int i = 0; i < lUso.Length; i++)
				{
					_logger.Info("Cargo el uso ");
					UsoAgricola tmp = (UsoAgricola)lUso[i];
					_logger.Info("Tengo id catastro index "+tmp.ToString() );
				}
				return lUso;
			}else{
				return listaUsosAgricola.GetError();
			}
		}
		
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/GetUsosAgricolasWithCultivo")]
		public Object GetUsosAgricolasWithCultivo()
		{
			ListaUsosAgricolas listaUsosAgricola = new ListaUsosAgricolas();
			
			string from="uso_agricola inner join (uso inner join uso_activo on uso.id = uso_activo.id_uso)";
			from+=" on uso_agricola.id_uso= uso.id inner join uso_cultivo on uso_agricola.id_uso = uso_cultivo.id_uso_agricola";
			string where="";
			
			listaUsosAgricola.SetFrom(from,"", "");
			listaUsosAgricola.SetWhere(where);
			
			if(listaUsosAgricola.EjecutaSelect())
			{
				UsoAgricola[] lUso = listaUsosAgricola.LoadUsoAgricola();				
				return lUso;
			}else{
				return listaUsosAgricola.GetError();
			}
		}
		
		[SoapMethod(SoapAction="uri:UsoAgricolaManager/GetListaWithNH")]
		public Object GetListaWithNH()
		{
			ListaUsosAgricolas listaUsosAgricola = new ListaUsosAgricolas();
			string tabla = "uso_agricola.id_uso, uso_agricola.coef_amortizacion, uso_agricola.id_rel_tipo_riego_parcela, uso_agricola.superficie, uso_cultivo.id_cultivo, uso_cultivo.etc,uso_cultivo.nhn,uso_cultivo.precipitacion,uso_cultivo.fecha_siembra ";
			string from="uso_agricola inner join (uso inner join uso_activo on uso.id = uso_activo.id_uso)";
			from+=" on uso_agricola.id_uso= uso.id inner join uso_cultivo on uso_agricola.id_uso = uso_cultivo.id_uso_agricola";
			string where="";
			
			listaUsosAgricola.SetSelect(tabla);
			listaUsosAgricola.SetFrom(from,"", "");
			listaUsosAgricola.SetWhere(where);
			
			if(listaUsosAgricola.EjecutaSelect())
			{
				UsoAgricola[] lUso = listaUsosAgricola.LoadUsoAgricola();				
				return lUso;
			}else{
				return listaUsosAgricola.GetError();
			}
		}

	}
}
