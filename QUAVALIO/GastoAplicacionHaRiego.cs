using System;
using System.Collections;
using System.Globalization;

// Para comentarios xml-doc (Doc User)
/// <include file='Doc/Doc.xml' path='docs/doc/*'/>

namespace QUAVALIO
{
	/// <summary>
	/// Summary description for GastoAplicacionHaRiego.
	/// </summary>
	[System.Serializable]
	public class GastoAplicacionHaRiego : CapaNegocioBase, System.Runtime.Serialization.ISerializable
	{
		private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("GastoAplicacionHaRiego");
		private static int? A_total_tamanyo = null;
		private static int? A_total_pDecimal = null;
		
		// para evitar que falle el tamanyo solo se buscara un unico valor la primera vez
		private static bool check_init = false; // false
		
		private const int filas_seleccionadas = 1;
		
		private double? A_superficie = null;
		private double? A_total = null;
		
		private int? A_id = null;
		private int? A_idGasto = null;
		private int? A_idFactura = null;
		private int? A_numTransaccion = null;
		
		private int? A_idUsuario = null;
		private string A_usuario = "";
		/// <include file='Doc/Doc.xml' path='docs/setInit/*'/>		
		public GastoAplicacionHaRiego()
		{
			InitParameters();
		}
		/// <include file='Doc/Doc.xml' path='docs/setInit/*'/>		
		private void InitParameters()
		{
			string file_config_xml = "GastoAplicacionHaRiego_conf.xml";
			// The size and decimal settings are static. They are read from the XML file only by
			// the first instance built in the process, and later instances reuse them.
			if(!check_init)
			{
				A_total_tamanyo = Utilidades.GetVariableXml(file_config_xml,"total","tamanyo");
				A_total_pDecimal = Utilidades.GetVariableXml(file_config_xml,"total","parteDecimal");
				
				check_init = true;
			}
		}
		/// <include file='Doc/Doc.xml' path='docs/load/*'/>		
		public bool LoadGastoAplicacionHaRiego(int? id)
		{
			// Limpiamos el objeto por si acaso habia datos
			CleanGastoAplicacionHaRiego();
			
			// Comprobamos los parametros de entrada
			if(id != null)
			{
				// Comprobamos que existe
				if(Existe(id))
				{
					// Hacemos la query de nuevo pero esta vez 
					// asignamos los valores al centro
					if(SeleccionarFila(rs_query))
					{
						// Todo ha salido bien
						return true;
					}
					else
					{
						err.SetCodigo("GastoAplicacionHaRiego-LoadGastoAplicacionHaRiego-int?-1");
						return false;
					}
				}
				else
				{
					err.SetCodigo("GastoAplicacionHaRiego-LoadGastoAplicacionHaRiego-int?-2");
					return false;
				}
			}
			else
			{
				err.SetCodigo("GastoAplicacionHaRiego-LoadGastoAplicacionHaRiego-int?-3");
				return false;
			}
		}
		/// <include file='Doc/Doc.xml' path='docs/load/*'/>		
		public bool LoadGastoAplicacionHaRiego(Hashtable hash_valores)
		{
			// limpiamos el objeto por si acaso habia datos
			CleanGastoAplicacionHaRiego();
			if(EscribirAtributos(hash_valores))
			{
				return true;
			}
			else
			{
				err.SetCodigo("GastoAplicacionHaRiego-LoadGastoAplicacionHaRiego-1");
				return false;
			}
		}
		/// <include file='Doc/Doc.xml' path='docs/Load/*'/>		
		private bool SeleccionarFila(ArrayList lista_query)
		{
			try
			{
				// Loading needs exactly one row, and zero or several rows count as failure. Any
				// exception while reading a row also returns false instead of propagating.
				if(lista_query.Count == filas_seleccionadas)
				{
					// seleccionamos la fila
					Hashtable datos = Utilidades.LeerArray(lista_query);
					if(EscribirAtributos(datos))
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
					// error al seleccionar las filas
					return false;
				}
			}
			catch
			{
				return false;
			}
		}
		/// <include file='Doc/Doc.xml' path='docs/escribirAtributos/*'/>		
		private bool EscribirAtributos(Hashtable hash_valores)
		{
			// id
			A_id = int.Parse(hash_valores["id"].ToString());
			// superficie
			
			if(hash_valores["superficie"].ToString().Length > 0)
			{
				// superficie
				A_superficie = double.Parse(hash_valores["superficie"].ToString());
			}
			// total
			if(hash_valores["total"].ToString().Length > 0)
			{
				A_total = double.Parse(hash_valores["total"].ToString());
			}
			// id de gasto
			if(hash_valores["id_gasto"].ToString().Length > 0)
			{
				A_idGasto = int.Parse(hash_valores["id_gasto"].ToString());
			}
			
			// id de usuario
			if(hash_valores["id_usuario"].ToString().Length > 0)
			{
				A_idUsuario = int.Parse(hash_valores["id_usuario"].ToString());
			}
			
			// id de la factura
			if(hash_valores["id_factura"].ToString().Length > 0)
			{
				A_idFactura = int.Parse(hash_valores["id_factura"].ToString());
			}
			
			// usuario
			if(hash_valores.ContainsKey("usuario"))
			{
				A_usuario = hash_valores["usuario"].ToString();
			}
			
			return true;
		}
		
		// FUNCIONES GET
		
		/// <include file='Doc/Doc.xml' path='docs/get/*'/>		
		public int? GetId()
		{
			return A_id;
		}
		/// <include file='Doc/Doc.xml' path='docs/get/*'/>		
		public double? GetTotal()
		{
			return A_total;
		}
		/// <include file='Doc/Doc.xml' path='docs/get/*'/>		
		public int? GetIdUsuario()
		{
			return A_idUsuario;
		}
		/// <include file='Doc/Doc.xml' path='docs/get/*'/>		
		public int? GetIdFactura()
		{
			return A_idFactura;
		}
		/// <include file='Doc/Doc.xml' path='docs/get/*'/>		
		public double? GetSuperficie()
		{
			return A_superficie;
		}	
		/// <include file='Doc/Doc.xml' path='docs/get/*'/>		
		public int? GetNumTransaccion()
		{
			return A_numTransaccion;
		}
		// FUNCIONES DE GUARDAR (teniendo los datos cargados)
		/// <include file='Doc/Doc.xml' path='docs/save/*'/>		
		public bool SaveGastoAplicacionHaRiego()
		{
			_logger.Info("Entro en SaveGastoAplicacionHaRiego");
			// total, user and gasto are required for both insert and update. superficie and
			// id_factura may be null.
			if(A_total != null && A_idUsuario != null && A_idGasto != null)
			{
				_logger.Debug("comprobado que tengo parametros para grabar");
				// Antes de nada comprobamos si ya existe el uso
				// ver si existe o no
				// exite una update
				if(A_id != null)
				{
					_logger.Debug("Ya existe el uso es una actualizacion");
					if(Existe(A_id))
					{
						_logger.Debug("Antes de llamar a actualizar");
						// dejamos que actualize el uso
						if(Actualizar())
						{
							return true;
						}
						else
						{
							// fallo en actualizar
							_logger.Debug("Falla en actualizar");
							err.SetCodigo("GastoAplicacionHaRiego-SaveGastoAplicacionHaRiego-1");
							return false;
						}
					}
					else
					{
						_logger.Debug("Falla en la comprobacion de si existe");
						err.SetCodigo("GastoAplicacionHaRiego-SaveGastoAplicacionHaRiego-2");
						return false;
					}
				}
				// insertar
				else
				{
					_logger.Debug("Hay que insertar uso porque no existe");
					if(Insertar())
					{
						_logger.Debug("Sale bien al insercion");
						return true;
					}
					else
					{
						_logger.Debug("ha fallado la insercion");
						err.SetCodigo("GastoAplicacionHaRiego-SaveGastoAplicacionHaRiego-3");
						return false;
					}
				}
			}
			else
			{
				_logger.Debug("falla la comprobacion base " + A_total.HasValue + "--" + A_idUsuario.HasValue + "--" + A_idGasto.HasValue);
				err.SetCodigo("GastoAplicacionHaRiego-SaveGastoAplicacionHaRiego-4");
				return false;
			}
		}
		/// <include file='Doc/Doc.xml' path='docs/save/*'/>		
		private bool Actualizar()
		{
			database.SetUpdate("gasto_aplicacion_ha_riego");
			string modificaciones = "total = " + this.database.DoubleToNumeric(A_total) + ", id_usuario = " + Utilidades.ComprobarClaveAjena(A_idUsuario)+",";
			modificaciones += " id_gasto = "+Utilidades.ComprobarClaveAjena(A_idGasto)+", superficie = "+this.database.DoubleToNumeric(A_superficie)+",";
			modificaciones += " id_factura = "+Utilidades.ComprobarClaveAjena(A_idFactura);
			this.database.SetModificaciones(modificaciones);
			
			// where
			this.database.SetWhere("id = " + A_id);
			
			// With a transaction number set, the update is only queued and the success result
			// refers to queuing, not to the write itself.
			if(A_numTransaccion != null)
			{
				_logger.Debug("Entro en transaccion para ejecutar el update");
				object nume_tran =database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
				if(int.Parse(nume_tran.ToString()) != -1)
				{
					// todo ha ido bien
				}
				else
				{
					err.AddListaErrores(database.GetError().GetLista());
					return false;
				}
			}
			else
			{
				_logger.Debug("NO ENTRO EN TRANSACCION PARA EJECUTAR EL UPDATE");
				if(database.EjecutaUpdate() != -1)
				{
					// todo ha ido bien
				}
				else
				{
					err.AddListaErrores(database.GetError().GetLista());
					return false;
				}
			}
			_logger.Debug("Ejecutada bien la actualizacion");
			return true;
		}
		/// <include file='Doc/Doc.xml' path='docs/save/*'/>		
		private bool Insertar()
		{
			_logger.Info("Entro en insertar");
			_logger.Debug("preparando el insert");
			// nombre de tabla
			database.SetInsert("gasto_aplicacion_ha_riego");
			
			// campos a insertar
			database.SetInsertCampos("total, id_usuario, id_gasto, superficie, id_factura");
			
			// los valores
			string parametros = this.database.DoubleToNumeric(A_total) + "," + Utilidades.ComprobarClaveAjena(A_idUsuario) + ","+ Utilidades.ComprobarClaveAjena(A_idGasto)
				+ ","+ this.database.DoubleToNumeric(A_superficie)+","+Utilidades.ComprobarClaveAjena(A_idFactura);
			this.database.SetInsertValores(parametros);
			
			_logger.Debug("Insert preparado");
			// Inside a transaction, A_id takes whatever AddQueryToTransaccion returns, and -1
			// means failure.
			if(A_numTransaccion != null)
			{
				_logger.Debug("Entro para añadir la transaccion");
				object respuesta = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
				A_id = int.Parse(respuesta.ToString());
			}
			else
			{
				_logger.Debug("Antes de ejecutar insert");
				A_id = this.database.EjecutaInsert();
			}
			// A failed insert resets A_id to null, so a retried Save inserts again instead of
			// attempting an update.
			if(A_id == -1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				A_id = null;
				return false;
			}
			return true;
		}
		/// <include file='Doc/Doc.xml' path='docs/delete/*'/>		
		/* FUNCIONES DE ELIMINACION */
		public bool DeleteGastoAplicacionHaRiego()
		{
			// The row is looked up again before deleting. A null or unknown id fails with code -2,
			// and nothing is deleted.
			if(Existe(A_id))
			{
				database.SetDelete("gasto_aplicacion_ha_riego");
				database.SetWhere("id = " + A_id);
				// actualizamos la base de datos
				if(database.EjecutaDelete() == -1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					err.SetCodigo("GastoAplicacionHaRiego-DeleteGastoAplicacionHaRiego-1");
					return false;
				}
				else
				{
					// After a successful delete the fields are cleared, so a later Save would
					// insert a new row.
					CleanGastoAplicacionHaRiego();
					return true;
				}
			}
			else
			{
				err.SetCodigo("GastoAplicacionHaRiego-DeleteGastoAplicacionHaRiego-2");
				return false;
			}
		}
		
		// FUNCIONES DE SET
		
		/// <include file='Doc/Doc.xml' path='docs/set/*'/>		
		public bool SetTotal(double? total)
		{
			_logger.Info("Entro en total");
			_logger.Debug("el valor que se ha pasado es " + total.Value);
						A_total = total;
			_logger.Debug("Asignado total Gasto");
						return true;
		}
		/// <include file='Doc/Doc.xml' path='docs/set/*'/>		
		public bool SetUsuario(int? idUsuario)
		{
			A_idUsuario = idUsuario;
			return true;
		}
		/// <include file='Doc/Doc.xml' path='docs/set/*'/>		
		public bool SetId(int? id)
		{
			A_id = id;
			return true;
		}
		/// <include file='Doc/Doc.xml' path='docs/set/*'/>		
		public bool SetIdGasto(int? idGasto)
		{
			A_idGasto = idGasto;
			return true;
		}
		
		/// <include file='Doc/Doc.xml' path='docs/set/*'/>		
		public bool SetIdFactura(int? idFactura)
		{
			// A null invoice id is rejected and leaves the current value unchanged.
			if(idFactura != null)
			{
				A_idFactura = idFactura;
				return true;
			}
			else
			{
				err.SetCodigo("GastoAplicacionHaRiego-SetFactura-1");
				return false;
			}
		}
		/// <include file='Doc/Doc.xml' path='docs/set/*'/>		
		public bool SetNumTransaccion(int? numTransaccion)
		{
			A_numTransaccion = numTransaccion;
			return true;
		}
		
				/// <include file='Doc/Doc.xml' path='docs/exist/*'/>		
		//------------------- Seleccionar fila que coincida con id ---------------------
		private bool Existe(int? id)
		{
			// Existe stores the query result in rs_query as a side effect.
			// LoadGastoAplicacionHaRiego and SeleccionarFila read that stored result, so Existe
			// must run first.
			rs_query = ConsultaBD(id);
			// 1 solo valor comprobar si hay fila o no (si hay fila -> existe el uso)
			if(rs_query.Count > 0)
				return true;
			else
				return false;
		}
		/// <include file='Doc/Doc.xml' path='docs/exist/*'/>		
		private ArrayList ConsultaBD(int? id)
		{
			Seleccionar();
			this.database.SetWhere("id = " + id);
			ArrayList lista_values = this.database.EjecutaSelect();
			// Errors from the select are appended to err even when it succeeds.
			err.AddListaErrores(this.database.GetError().GetLista());
			
			return lista_values;
		}
		/// <include file='Doc/Doc.xml' path='docs/Exist/*'/>		
		private void Seleccionar()
		{
			this.database.SetSelect("gasto_aplicacion_ha_riego.*");
			this.database.SetFrom("gasto_aplicacion_ha_riego","","");
		}
		/// <include file='Doc/Doc.xml' path='docs/clean/*'/>		
		public void CleanGastoAplicacionHaRiego()
		{
			// The transaction number and usuario are not reset here and carry over into the next load.
			A_id = null;
			A_idFactura = null;
			A_idGasto = null;
			A_total = null;
			A_superficie = null;
			A_idUsuario = null;
			
			err.Clean();
		}
		//deserializacion por defecto
		/// <include file='Doc/Doc.xml' path='docs/serializar/*'/>		
		protected GastoAplicacionHaRiego(System.Runtime.Serialization.SerializationInfo info, 
		                             System.Runtime.Serialization.StreamingContext context)
		{
		}
		
		//serialización.
		/// <include file='Doc/Doc.xml' path='docs/serializar/*'/>		
		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
		                                  System.Runtime.Serialization.StreamingContext context)
		{
			// Values are stored under these names and must match whatever reads them back.
			info.AddValue("Id", A_id);
			info.AddValue("Total",A_total);
			info.AddValue("Superficie",A_superficie);
			info.AddValue("IdGasto",A_idGasto);
			info.AddValue("IdFactura",A_idFactura);
			info.AddValue("IdUsuario",A_idUsuario);
			info.AddValue("Usuario",A_usuario);
			info.AddValue("Error",err);
		}
		/// <include file='Doc/Doc.xml' path='docs/ej_trans/*'/>		
		public bool EjecutaTransaccion(int? numTransaccion)
		{
			// This runs every query queued under the number. The number must not be null.
			return database.EjecutaTransaccion(int.Parse(numTransaccion.ToString()));
		}
		/// <include file='Doc/Doc.xml' path='docs/can_trans/*'/>		
		public bool CancelaTransaccion(int? numTransaccion)
		{
			// This discards every query queued under the number. The number must not be null.
			return database.CancelaTransaccion(int.Parse(numTransaccion.ToString()));
		}
		/// <include file='Doc/Doc.xml' path='docs/save_hc/*'/>		
		public bool SaveGastoAplicacionHorasCompensacion(int idGasto, string fechaInicio, string fechaFin, double precio, int m3horas)
		{
			_logger.Debug("GastoAplicacionHaRiego SaveGastoAplicacionHorasCompensacion");
			
			// Dates are parsed with the es-ES culture, so a string such as "03/04/2020" is read as
			// day 3 of month 4, not month 3 of day 4.
			IFormatProvider culture = new CultureInfo("es-ES", true);
			
			DateTime fIn = DateTime.Parse(fechaInicio, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			DateTime fFin = DateTime.Parse(fechaFin, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			
			string precioDB = Utilidades.ConvertirFloatDB(precio);
			
			// usuarios cuyo consumo alcanza las horas de compensacion: se cobran las horas completas
			string select = "SELECT DISTINCT usuario.id as id_usuario, usuario.horascompensacion as superficie, (round(usuario.horascompensacion*" + precioDB + ",4)*-1) as total, " + idGasto + " as idgasto";
			select += " FROM usuario INNER JOIN (uso INNER JOIN consumo_uso_contador ON uso.id = consumo_uso_contador.id_uso ) ON usuario.id = uso.id_usuario_agua";
			select += " WHERE usuario.horascompensacion > 0 ";
			select += " GROUP BY usuario.id ";
			select += " HAVING SUM(consumo_uso_contador.volumen_consumo) >= (usuario.horascompensacion*" + m3horas + ")";
			select += " UNION ";
			// usuarios con consumo inferior: se cobra la parte proporcional al volumen consumido
			select += " SELECT DISTINCT usuario.id as id_usuario, usuario.horascompensacion as superficie, (round(SUM(consumo_uso_contador.volumen_consumo) * (" + precioDB + "::numeric/" + m3horas + "), 4) * -1) as total, " + idGasto + " as idgasto";
			select += " FROM usuario INNER JOIN (uso INNER JOIN consumo_uso_contador ON uso.id = consumo_uso_contador.id_uso ) ON usuario.id = uso.id_usuario_agua";
			select += " WHERE usuario.horascompensacion > 0 ";
			select += " GROUP BY usuario.id ";
			select += " HAVING SUM(consumo_uso_contador.volumen_consumo) > 0 AND SUM(consumo_uso_contador.volumen_consumo) < (usuario.horascompensacion*" + m3horas + ")";
			
			this.database.SetInsert("gasto_aplicacion_ha_riego");
			this.database.SetInsertCampos("id_usuario, superficie, total, id_gasto");
			this.database.SetInsertSelect(select);
			// The insert is only queued on the transaction set through SetNumTransaccion. That
			// number must be set before calling, and nothing is written until EjecutaTransaccion
			// runs.
			object transaccion = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
			int numero = int.Parse(transaccion.ToString());
			
			if(numero == -1)
			{
				this.err.AddListaErrores(this.database.GetError().GetLista());
				return false;
			}
			else
			{
				// guardamos en concesion el id del gasto
				if(ActualizarTablaConcesion(idGasto, fIn, fFin, true))
				{
					// todo correcto
					return true;
				}
				else
				{
					// el error fue en el metodo de guardar en la tabla concesion solo indicar que ha ido mal
					return false;
				}
			}
		}
		/// <include file='Doc/Doc.xml' path='docs/save_hc/*'/>
		public bool SaveGastoAplicacionHaRiegoMediaHectareaSuperior(int idGasto, string fechaInicio, string fechaFin, double precio)
		{
			_logger.Debug("GastoAplicacionHaRiego SaveGastoAplicacionHaRiegoMediaHectareaSuperior");
			
			// la superficie regada se redondea hacia arriba a la media hectarea superior
			IFormatProvider culture = new CultureInfo("es-ES", true);
			
			DateTime fIn = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
			DateTime fFin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
			
			string precioDB = Utilidades.ConvertirFloatDB(precio);
			string select ="SELECT coalesce(a.id_usuario, b.id_usuario) as id_usuario,";
            // superficie and total are computed with the same rounded expression, so total always
            // equals the stored superficie times the price, rounded to 4 decimals.
            select += " round(0.5*ceil((coalesce(a.superficieregada,a.superficieregada,0)+ coalesce(b.superficieregada,b.superficieregada,0))/0.5),4) as superficie,";
            select += " round(round(0.5*ceil((coalesce(a.superficieregada,a.superficieregada,0)+ coalesce(b.superficieregada,b.superficieregada,0))/0.5),4)*"+precioDB+",4) as total,";
            select += " " + idGasto + " as idgasto";
            select += " FROM";
            // Subquery a adds up the agricultural area per user, and subquery b below adds up the
            // precarious area. Only concessions lying wholly inside the date range, with
            // irrigation service and not yet charged, are counted.
            select += "(SELECT uso.id_usuario_agua as id_usuario, sum(uso_agricola.superficie) as superficieregada";
            select += " FROM concesion, rel_concesion_uso, uso, uso_agricola";
            select += " WHERE concesion.id = rel_concesion_uso.id_concesion AND";
            select += " rel_concesion_uso.id_uso = uso.id AND";
            select += " uso.id = uso_agricola.id_uso AND";
            select += " concesion.fecha_inicio_uso >= '" + fIn + "' AND";
            select += " concesion.fecha_fin_uso <= '" + fFin + "' AND";
            select += " concesion.servicio_riego = true AND";
            select += " concesion.id_gasto_ha_riego is null";
            select += " group by id_usuario_agua";
            select += " ) a";
            // A full outer join keeps users who have rows in only one of the two subqueries.
            select += " FULL OUTER JOIN";
            select += "(SELECT uso.id_usuario_agua as id_usuario, sum(uso_precario.superficie) as superficieregada";
            select += " FROM concesion, rel_concesion_uso, uso, uso_precario";
            select += " WHERE concesion.id = rel_concesion_uso.id_concesion AND";
            select += " rel_concesion_uso.id_uso = uso.id AND";
            select += " uso.id = uso_precario.id_uso AND";
            select += " concesion.fecha_inicio_uso >= '" + fIn + "' AND";
            select += " concesion.fecha_fin_uso <= '" + fFin + "' AND";
            select += " concesion.servicio_riego = true AND";
            select += " concesion.id_gasto_ha_riego is null";
            select += " group by id_usuario_agua";
            select += " ) b on a.id_usuario=b.id_usuario";
            select += " order by id_usuario";
            this.database.SetInsert("gasto_aplicacion_ha_riego");
			this.database.SetInsertCampos("id_usuario, superficie, total, id_gasto");
			this.database.SetInsertSelect(select);
			// The insert is only queued. A_numTransaccion must be set beforehand, and
			// EjecutaTransaccion commits the work.
			object transaccion = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
			int numero = int.Parse(transaccion.ToString());
			
			if(numero == -1)
			{
				this.err.AddListaErrores(this.database.GetError().GetLista());
				return false;
			}
			else
			{
				// guardamos en concesion el id del gasto por consumo de agua
				if(ActualizarTablaConcesion(idGasto, fIn, fFin, true))
				{
					// todo correcto
					return true;
				}
				else
				{
					// el error fue en el metodo de guardar en la tabla concesion solo indicar que ha ido mal
					return false;
				}
			}
		}
		/// <summary>
		/// Este metodo actualiza en la tabla concesion el id de gasto que se ha hecho para un consumo de agua,
		/// ya que puede haber varios gastos, t.q el gobierno actualiza los precios. indica en la tabla concesion
		/// a que gasto se le aplico el coste de agua
		/// </summary>
		/// <param name="fechaInicio">
		/// Date
		/// Fecha en la que se comienza a hacer el filtrado en la tabla Concesion
		/// </param>
		/// <param name="fechaFin">
		/// Date
		/// Fecha en la que se termina de hacer el filtrado en la tabla Concesion
		/// </param>
		private bool ActualizarTablaConcesion(int idGasto, DateTime fechaInicio, DateTime fechaFin, bool servicioRiego)
		{
			this.database.SetUpdate("concesion");
			
			// Each concession in the date range that is still uncharged takes the id of the charge
			// row created for its water user under this idGasto.
			string modificaciones = "id_gasto_ha_riego = ga.idgastoaplicacion";
			database.SetModificaciones(modificaciones);
			
			string select = " (SELECT distinct gasto_aplicacion_ha_riego.id as idgastoaplicacion, uso.id_usuario_agua, concesion.fecha_inicio_uso, concesion.fecha_fin_uso, concesion.id as id_concesion";
			select += " FROM gasto_aplicacion_ha_riego, concesion, rel_concesion_uso, uso";
			select += " WHERE gasto_aplicacion_ha_riego.id_usuario = uso.id_usuario_agua AND";
			select += " concesion.id = rel_concesion_uso.id_concesion AND";
			select += " rel_concesion_uso.id_uso = uso.id AND";
			select += " concesion.fecha_inicio_uso >= '" + fechaInicio.ToShortDateString() + "' AND";
			select += " concesion.fecha_fin_uso <= '" + fechaFin.ToShortDateString() + "' AND";
			select += " concesion.servicio_riego =" + servicioRiego + " AND";
			select += " concesion.id_gasto_ha_riego is null AND";
			select += " gasto_aplicacion_ha_riego.id_gasto = " + idGasto;
			select += " ) as ga";
			
			string where = " concesion.id = ga.id_concesion";
			
			database.SetFrom(select);
			database.SetWhere(where);
			
			// This is queued on the same transaction as the bulk insert, so both are committed or
			// cancelled together.
			object numero_transaccion = this.database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
			
			if(int.Parse(numero_transaccion.ToString()) == -1)
			{
				err.AddListaErrores(this.database.GetError().GetLista());
				return false;
			}
			else
			return true;
		}
	}
}
