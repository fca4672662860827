/*
 * Exposes operations on special consumption expenses, their consumption brackets and the
 * application charges derived from them as SOAP actions of a MarshalByRefObject. Most methods
 * build a fresh GastoEspecialConsumo, TramoConsumoDerrama or list object, load it by id and
 * delegate to it, so no state survives between calls except the shared static logger. Methods that
 * take a transaction number hand it to the entity with SetNumTransaccion before loading;
 * AddTransaccion obtains such a number and EjecutaTransaccion passes one back with an expense id.
 * Other methods build filter strings and run selects, and a few helpers compute per-user amounts
 * from consumption, price, limits and hectares.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
	/// <summary>
	/// The XML namespace here and the SoapAction on each method are what SOAP clients of the
	/// remoted object match against, so renaming a method without its attribute changes the action
	/// clients must send.
	/// </summary>
	[SoapType(XmlNamespace="uri:GastoEspecialConsumoManager")]
	public class GastoEspecialConsumoManager : MarshalByRefObject
	{
		/// <summary>
		/// Static, so every instance and every remote call writes to the same named logger.
		/// </summary>
		private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger ("GastoEspecialConsumoManager");
		public GastoEspecialConsumoManager()
		{
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/LoadGastoEspecialConsumo")]
		public object LoadGastoEspecialConsumo(int id)
		{
			// Each call works on a new instance, so nothing loaded by an earlier call is reused.
			GastoEspecialConsumo gastoEspecialConsumo = new GastoEspecialConsumo();

			// The caller gets either the loaded entity or the error object, so it must check the
			// runtime type of the result.
			if (gastoEspecialConsumo.LoadGastoEspecialConsumo(id))
				return gastoEspecialConsumo;
			else
				return gastoEspecialConsumo.GetError();
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/SaveGastoEspecialConsumo")]
		public object SaveGastoEspecialConsumo(string cuentaContabilidad, string nombre, string descripcion, 
			string fecha_inicio, string fecha_fin, string tipo_consumo, string filtro_unidades)
		{
			// The setters are chained with && so the first one that returns false stops the rest
			// and the save is skipped, leaving GetError to describe the failure.
			GastoEspecialConsumo gastoEspecialConsumo = new GastoEspecialConsumo();

			bool exito = gastoEspecialConsumo.SetCuentaContabilidad(cuentaContabilidad);
			exito = exito && gastoEspecialConsumo.SetDescripcion(descripcion);
			exito = exito && gastoEspecialConsumo.SetNombre(nombre);		
			// DateTime.Parse here uses the current thread culture and throws FormatException on a
			// bad string before the setter runs, so date errors surface as exceptions rather than
			// through GetError.
			exito = exito && gastoEspecialConsumo.SetFechaInicio(DateTime.Parse(fecha_inicio));
			exito = exito && gastoEspecialConsumo.SetFechaFin(DateTime.Parse(fecha_fin));
			exito = exito && gastoEspecialConsumo.SetTipoConsumo(tipo_consumo);
			exito = exito && gastoEspecialConsumo.SetFiltroUnidades(filtro_unidades);
			if(exito)
			{	
				exito = gastoEspecialConsumo.SaveGastoEspecialConsumo();
				if(exito)
				{
					// Success returns the saved entity itself; any failure in the chain or in the
					// save falls through to the error object below.
					return gastoEspecialConsumo;
				}
			}
			
			return gastoEspecialConsumo.GetError();
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/UpdateGastoEspecialConsumo")]
		public object UpdateGastoEspecialConsumo(int idGastoEspecialConsumo, string cuentaContabilidad, string nombre, 
			string descripcion, string fecha_inicio, string fecha_fin, string tipo_consumo, string filtro_unidades)
		{
			GastoEspecialConsumo gastoEspecialConsumo = new GastoEspecialConsumo();
			

			// Loading first means the setters overwrite the stored values, and a failed load
			// short-circuits every later step so nothing is saved.
			bool exito = gastoEspecialConsumo.LoadGastoEspecialConsumo(idGastoEspecialConsumo);
			exito = exito && gastoEspecialConsumo.SetCuentaContabilidad(cuentaContabilidad);
			exito = exito && gastoEspecialConsumo.SetDescripcion(descripcion);
			exito = exito && gastoEspecialConsumo.SetNombre(nombre);		
			exito = exito && gastoEspecialConsumo.SetFechaInicio(DateTime.Parse(fecha_inicio));
			exito = exito && gastoEspecialConsumo.SetFechaFin(DateTime.Parse(fecha_fin));
			exito = exito && gastoEspecialConsumo.SetTipoConsumo(tipo_consumo);
			exito = exito && gastoEspecialConsumo.SetFiltroUnidades(filtro_unidades);
			if(exito)
			{	
				exito = gastoEspecialConsumo.SaveGastoEspecialConsumo();
				if(exito)
				{
					return gastoEspecialConsumo;
				}
			}
			
			return gastoEspecialConsumo.GetError();
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/UpdateGastoEspecialConsumoTransaccion")]
		public object UpdateGastoEspecialConsumoTransaccion(int idGastoEspecialConsumo, string cuentaContabilidad, string nombre, 
			string descripcion, int idFacturacion, int numTransaccion)
		{
			GastoEspecialConsumo gastoEspecialConsumo = new GastoEspecialConsumo();
			// The transaction number is set before loading, so the load and the later save run on
			// an instance already carrying it.
			gastoEspecialConsumo.SetNumTransaccion(numTransaccion);

			bool exito = gastoEspecialConsumo.LoadGastoEspecialConsumo(idGastoEspecialConsumo);
			exito = exito && gastoEspecialConsumo.SetCuentaContabilidad(cuentaContabilidad);
			exito = exito && gastoEspecialConsumo.SetDescripcion(descripcion);
			exito = exito && gastoEspecialConsumo.SetNombre(nombre);
			// Unlike the plain update, this variant leaves dates, consumption type and unit filter
			// as loaded and changes the billing id instead.
			exito = exito && gastoEspecialConsumo.SetIdFacturacion(idFacturacion);
			if(exito)
			{	
				exito = gastoEspecialConsumo.SaveGastoEspecialConsumo();
				if(exito)
				{
					return gastoEspecialConsumo;
				}
			}
			
			return gastoEspecialConsumo.GetError();
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/SaveGastoAplicacionPorEspecial")]
		public bool SaveGastoAplicacionPorEspecial(string concepto, string descripcion, double hectareas,double  hectareasTotalesm3, 
			double consumo, double total, int idUsuario, int idGastoEspecialConsumo, int idTramoConsumoDerrama, int numTransaccion)
		{
			// The load result is not used in the return value; the returned bool comes only from
			// the save call.
			GastoEspecialConsumo gc = new GastoEspecialConsumo();
			gc.SetNumTransaccion(numTransaccion);
			gc.LoadGastoEspecialConsumo(idGastoEspecialConsumo);

			return gc.SaveGastoAplicacionConsumoPorEspecial(concepto, descripcion,hectareas, hectareasTotalesm3, 
				consumo, total, idUsuario, idTramoConsumoDerrama);
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/SetGastoAplicacionConsumoContadorTotal")]
		public bool SetGastoAplicacionConsumoContadorTotal(string concepto, string descripcion, double precio, string fechaInicio, 
			string fechaFin, int idTramoConsumoDerrama, int idGastoEspecialConsumo, int numTransaccion, string tipoUso, string lstIdUnidades)
		{
			GastoEspecialConsumo gc = new GastoEspecialConsumo();
			gc.SetNumTransaccion(numTransaccion);
			gc.LoadGastoEspecialConsumo(idGastoEspecialConsumo);
			// Dates and the unit list travel as strings straight to the entity, which does any
			// parsing.
			return gc.SaveGastoAplicacionConsumoContadorTotal(concepto, descripcion, precio, fechaInicio, fechaFin, idTramoConsumoDerrama, 
				tipoUso, lstIdUnidades);
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/SetGastoAplicacionConsumoContadorAPartirDe")]
		public bool SetGastoAplicacionConsumoContadorAPartirDe(string concepto, string descripcion, double precio, string fechaInicio, 
			string fechaFin, int idTramoConsumoDerrama, int idGastoEspecialConsumo, int numTransaccion, string tipoUso, string lstIdUnidades,
			int limiteSuperior, string calculoConsumo, bool incTraspasos, bool cobro)
		{
			GastoEspecialConsumo gc = new GastoEspecialConsumo();
			gc.SetNumTransaccion(numTransaccion);
			gc.LoadGastoEspecialConsumo(idGastoEspecialConsumo);
			// The limit, calculation mode and transfer flag are passed on along with the common
			// arguments to the entity's "from" save.
			return gc.SaveGastoAplicacionConsumoContadorAPartirDe(concepto, descripcion, precio, fechaInicio, fechaFin, idTramoConsumoDerrama, 
				tipoUso, lstIdUnidades, limiteSuperior ,calculoConsumo, incTraspasos);
		}
		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/SetGastoAplicacionConsumoConcesionesTotal")]
		public bool SetGastoAplicacionConsumoConcesionesTotal(string concepto, string descripcion, double precio, string fechaInicio, 
			string fechaFin, int idTramoConsumoDerrama, int idGastoEspecialConsumo, int numTransaccion, string tipoUso, string lstIdUnidades)
		{
			GastoEspecialConsumo gc = new GastoEspecialConsumo();
			gc.SetNumTransaccion(numTransaccion);
			gc.LoadGastoEspecialConsumo(idGastoEspecialConsumo);
			return gc.SaveGastoAplicacionConsumoConcesionesTotal(concepto, descripcion, precio, fechaInicio, fechaFin, idTramoConsumoDerrama, 
				tipoUso, lstIdUnidades);
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/SetGastoAplicacionConsumoConcesionesAPartirDe")]
		public bool SetGastoAplicacionConsumoConcesionesAPartirDe(string concepto, string descripcion, double precio, string fechaInicio, 
			string fechaFin, int idTramoConsumoDerrama, int idGastoEspecialConsumo, int numTransaccion, string tipoUso, string lstIdUnidades,
			int limiteSuperior, string calculoConsumo, bool incTraspasos, bool cobro)
		{
			GastoEspecialConsumo gc = new GastoEspecialConsumo();
			gc.SetNumTransaccion(numTransaccion);
			gc.LoadGastoEspecialConsumo(idGastoEspecialConsumo);
			// This concession variant passes the extra cobro flag through to the entity as well.
			return gc.SaveGastoAplicacionConsumoConcesionesAPartirDe(concepto, descripcion, precio, fechaInicio, fechaFin, idTramoConsumoDerrama, 
				tipoUso, lstIdUnidades, limiteSuperior ,calculoConsumo, incTraspasos, cobro);
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/SetGastoAplicacionConsumoConcesionesTramos")]
		public bool SetGastoAplicacionConsumoConcesionesTramos(int idGastoEspecialConsumo,
			 string tipoUso, string lstIdUnidades, string calculoConsumo, bool incTraspasos)
		{
			// No transaction number is set here, so each bracket save runs without one.
			GastoEspecialConsumo gc = new GastoEspecialConsumo();
			gc.LoadGastoEspecialConsumo(idGastoEspecialConsumo);
			// The GetPrecio, GetLimiteInferior and GetLimiteSuperior values are cast from nullable
			// types below, so a bracket with any of them null throws InvalidOperationException.
			TramoConsumoDerrama[] listaTramos = gc.GetTramosConsumoDerrama();
			// Starting from Length > 0 makes an expense with no brackets report false.
			bool exito = listaTramos.Length > 0;
			for(int i=0; i< listaTramos.Length;i++)
			{
				// The save is evaluated before "&& exito", so every bracket is attempted even
				// after one fails; the result is true only if all succeeded, e.g. results true,
				// false, true give false.
				exito = gc.SaveGastoAplicacionConsumoConcesionesTramo(
					gc.GetNombre(), 
					gc.GetDescripcion(), 
					(double)listaTramos[i].GetPrecio(),
					listaTramos[i].GetTipoPrecio(),
					(int)listaTramos[i].GetId(),
					gc.GetFechaInicio(),
					gc.GetFechaFin(),
					(int)listaTramos[i].GetLimiteInferior(),
					(int)listaTramos[i].GetLimiteSuperior(),
					tipoUso, 
					lstIdUnidades,
					 calculoConsumo,
					 incTraspasos
					) && exito;
			}
			return exito;
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/SetGastoAplicacionConsumoContadoresTramos")]
		public bool SetGastoAplicacionConsumoContadoresTramos(int idGastoEspecialConsumo,
			string tipoUso, string lstIdUnidades, string calculoConsumo, bool incTraspasos)
		{
			// Same flow as the concessions version, but each bracket is saved through the meter
			// variant.
			GastoEspecialConsumo gc = new GastoEspecialConsumo();
			gc.LoadGastoEspecialConsumo(idGastoEspecialConsumo);
			TramoConsumoDerrama[] listaTramos = gc.GetTramosConsumoDerrama();
			// An empty bracket list returns false; otherwise the loop below accumulates the result
			// without stopping at the first failure.
			bool exito = listaTramos.Length > 0;
			for(int i=0; i< listaTramos.Length;i++)
			{
				exito = gc.SaveGastoAplicacionConsumoContadoresTramo(
					gc.GetNombre(), 
					gc.GetDescripcion(), 
					(double)listaTramos[i].GetPrecio(),
					listaTramos[i].GetTipoPrecio(),
					(int)listaTramos[i].GetId(),
					gc.GetFechaInicio(),
					gc.GetFechaFin(),
					(int)listaTramos[i].GetLimiteInferior(),
					(int)listaTramos[i].GetLimiteSuperior(),
					tipoUso, 
					lstIdUnidades,
					 calculoConsumo,
					 incTraspasos
					) && exito;
			}
			return exito;
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/UpdateGastoAplicacionPorEspecial")]
		public bool UpdateGastoAplicacionPorEspecial(int idGastoAplicacion, string concepto, string descripcion, double hectareas,
			double hectareasTotalesm3, double consumo, double total, int idUsuario, int idGastoEspecialConsumo, int idTramoConsumoDerrama, int numTransaccion)
		{
			// Same load-then-delegate pattern as the save above, with the id of the application
			// charge to update.
			GastoEspecialConsumo gc = new GastoEspecialConsumo();
			gc.SetNumTransaccion(numTransaccion);
			gc.LoadGastoEspecialConsumo(idGastoEspecialConsumo);

			return gc.UpdateGastoAplicacionConsumoPorEspecial(idGastoAplicacion, concepto, descripcion, hectareas,
				hectareasTotalesm3, consumo, total, idUsuario, idTramoConsumoDerrama);
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/SaveTramoConsumoDerramaPorEspecial")]
		public object SaveTramoConsumoDerramaPorEspecial(string tipoPrecio, string tipoGasto, double precio, int limiteInferior
			, int limiteSuperior, int idGastoEspecialConsumo, int numTransaccion)
		{
			// Logs every argument before any work, so a failure inside the load or save can be
			// matched to its inputs.
			_logger.Debug("Entro en SaveTramoConsumoDerramaPorEspecial "+tipoPrecio+" "+tipoGasto+" "+precio.ToString()+" "+
				limiteInferior.ToString()+" "+limiteSuperior.ToString()+" "+
				idGastoEspecialConsumo.ToString()+" "+numTransaccion.ToString());
			GastoEspecialConsumo gc = new GastoEspecialConsumo();
			_logger.Debug("Creado Objeto GastoEspecialConsumo");
			gc.SetNumTransaccion(numTransaccion);
			_logger.Debug("Asignada Transaccion");
			gc.LoadGastoEspecialConsumo(idGastoEspecialConsumo);
			_logger.Debug("Cargado gasto Especial Consumo");
			_logger.Debug("Llamar a grabrar SaveTramoConsumoDerramaPorEspecial del objeto GastoEspecialConsumo");
			// The expense id is passed again explicitly besides being loaded into the instance.
			return gc.SaveTramoConsumoDerramaPorEspecial(tipoPrecio, tipoGasto, precio, limiteInferior
				, limiteSuperior, idGastoEspecialConsumo);
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/SaveTramoConsumoDerramaSinTransaccion")]
		public object SaveTramoConsumoDerramaSinTransaccion(string tipoPrecio, string tipoGasto, double precio, int limiteInferior
			, int limiteSuperior, int idGastoEspecialConsumo)
		{
			_logger.Debug("Entro en SaveTramoConsumoDerramaPorEspecial "+tipoPrecio+" "+tipoGasto+" "+precio.ToString()+" "+
				limiteInferior.ToString()+" "+limiteSuperior.ToString()+" "+
				idGastoEspecialConsumo.ToString());
			// Identical to the method above except that no transaction number is set on the
			// instance.
			GastoEspecialConsumo gc = new GastoEspecialConsumo();
			_logger.Debug("Creado Objeto GastoEspecialConsumo");

			gc.LoadGastoEspecialConsumo(idGastoEspecialConsumo);
			_logger.Debug("Cargado gasto Especial Consumo");
			_logger.Debug("Llamar a grabrar SaveTramoConsumoDerramaPorEspecial del objeto GastoEspecialConsumo");
			return gc.SaveTramoConsumoDerramaPorEspecial(tipoPrecio, tipoGasto, precio, limiteInferior
				, limiteSuperior, idGastoEspecialConsumo);
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/DeleteTramoConsumoDerrama")]
		public bool DeleteTramoConsumoDerrama(int idTramo)
		{
			_logger.Debug("Entro en DeleteTramoConsumoDerrama");
			TramoConsumoDerrama tramoDerrama = new TramoConsumoDerrama();
			// The load result is not checked; the returned value is only what the delete reports.
			tramoDerrama.LoadTramoConsumoDerrama(idTramo);
			_logger.Debug("Cargado el tramo a Borrar");
			if(tramoDerrama.DeleteTramoConsumoDerrama())
			{
				return true;
			}
			else
				return false;

		}		

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/UpdateTramoConsumoDerramaPorEspecial")]
		public  object UpdateTramoConsumoDerramaPorEspecial(int idTramoConsumoDerrama, string tipoPrecio, string tipoGasto, double precio, int limiteInferior
			, int limiteSuperior, int idGastoEspecialConsumo, int numTransaccion)
		{
			GastoEspecialConsumo gc = new GastoEspecialConsumo();
			// Transaction number first, then load, then the bracket update, in the same order as
			// the other staged operations.
			gc.SetNumTransaccion(numTransaccion);
			gc.LoadGastoEspecialConsumo(idGastoEspecialConsumo);
			return gc.UpdateTramoConsumoDerramaPorEspecial(idTramoConsumoDerrama, tipoPrecio, tipoGasto, precio, limiteInferior
				, limiteSuperior);
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/EjecutaTransaccion")]
		public  bool EjecutaTransaccion(int idGastoEspecialConsumo, int numTransaccion)
		{
			GastoEspecialConsumo gc = new GastoEspecialConsumo();
			// The expense is loaded so the entity knows which record the transaction belongs to
			// before executing the given number.
			gc.LoadGastoEspecialConsumo(idGastoEspecialConsumo);
			return gc.EjecutaTransaccion(numTransaccion);
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/AddTransaccion")]
		public  int? AddTransaccion()
		{
			GastoEspecialConsumo gc = new GastoEspecialConsumo();
			// Returns a nullable int from the entity; callers pass it as numTransaccion to the
			// staging methods.
			return gc.AddTransaccion();
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/DeleteGastoEspecialConsumo")]
		public bool DeleteGastoEspecialConsumo(int id)
		{
			GastoEspecialConsumo ge = new GastoEspecialConsumo();

			// A failed load returns false without attempting the delete.
			if (ge.LoadGastoEspecialConsumo(id))
				return ge.DeleteGastoEspecialConsumo();
			else
				return false;
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/DeleteGastoAplicacionConsumo")]
		public bool DeleteGastoAplicacionConsumo(int idGastoAplicacionConsumo)
		{
			GastoAplicacionConsumo gac = new GastoAplicacionConsumo();
			// Deletes whatever the load left in the instance; only the delete result is returned.
			gac.LoadGastoAplicacionConsumo(idGastoAplicacionConsumo);
			return gac.DeleteGastoAplicacionConsumo();
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/GetTramosConsumoDerrama")]
		public object GetTramosConsumoDerrama (int id)
		{
			_logger.Debug("GetTramosConsumoDerrama");
			// Returns the bracket array of the loaded expense as object for the SOAP signature.
			GastoEspecialConsumo gc = new GastoEspecialConsumo();
			_logger.Debug("Nuevo GastoEspecialConsumo");
			gc.LoadGastoEspecialConsumo(id);
			_logger.Debug("Cargado LoadGastoEspecialConsumo");
			return gc.GetTramosConsumoDerrama();
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/GetLista")]
		public GastoEspecialConsumo[] GetLista(String where)
		{
			ListaGastosEspecialesConsumo lge = new ListaGastosEspecialesConsumo();

			// The caller's where text is passed unchanged; an empty string keeps the list's
			// default filter and a null string throws on Length.
			if (where.Length > 0) 
			{
				lge.SetWhere(where);
			}
			
			//Ejecutar el Select
			lge.EjecutaSelect();
			// EjecutaSelect must run before LoadGastoEspecialConsumo, which builds the entities
			// from the selected rows.
			return lge.LoadGastoEspecialConsumo();
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/GetListaTramoConsumoDerrama")]
		public TramoConsumoDerrama[] GetListaTramoConsumoDerrama(String where)
		{
			ListaTramosConsumoDerrama lge = new ListaTramosConsumoDerrama();

			// Empty where means no filter is set; null throws NullReferenceException.
			if (where.Length > 0) 
			{
				lge.SetWhere(where);
			}
			
			//Ejecutar el Select
			lge.EjecutaSelect();
			return lge.LoadTramoConsumoDerrama();
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/GetGastosAplicacionByFactura")]
		public object GetGastosAplicacionByFactura(int idFactura)
		{
			ListaGastosAplicacionConsumo ga = new ListaGastosAplicacionConsumo();
			// The int id is concatenated directly, e.g. 15 gives "id_factura = 15"; results are
			// ordered by id.
			string whereNoApto = "id_factura = " + idFactura;
			
			ga.SetWhere(whereNoApto);
			ga.SetOrderBy("id");
			
			ga.EjecutaSelect();
			return ga.LoadGastoAplicacionConsumo();
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/ExistenGastosAplicacionByTramo")]
		public bool ExistenGastosAplicacionByTramo(int idTramo)
		{
			// Resolves the bracket to its owning expense id, then asks whether that expense
			// already has application charges.
			int id = GetIdGastoByIdTramo(idTramo);
			return ComprobarGEspecialConGAplicacion(id);
			
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/DeleteGastoEspecialConsumoByTramo")]
		public bool DeleteGastoEspecialConsumoByTramo(int idTramo)
		{
			// Deletes the whole expense that owns the bracket, not just the bracket.
			int id = GetIdGastoByIdTramo(idTramo);
			return DeleteGastoEspecialConsumo(id);
		}	

		private int GetIdGastoByIdTramo(int idTramo)
		{
			string select = "tramo_consumo_derrama.id, tramo_consumo_derrama.id_gasto_especial_consumo";
			string from = "tramo_consumo_derrama";
			// Only the first row of the result is read below; if the id matches no row, ar[0]
			// throws ArgumentOutOfRangeException.
			string where = "tramo_consumo_derrama.id =" + idTramo;
			CapaNegocioBase cnb = new CapaNegocioBase();
			cnb.database.SetSelect(select);
			cnb.database.SetFrom(from);
			cnb.database.SetWhere(where);
			ArrayList ar = cnb.database.EjecutaSelect();
			Hashtable ht = (Hashtable)ar[0];
			// Stays 0 when the row has no id_gasto_especial_consumo column, and callers then act
			// on id 0.
			int id = 0;
			if(ht.ContainsKey("id_gasto_especial_consumo"))
			{
				// Going through ToString lets Convert.ToInt32 parse the value whatever numeric
				// type the row holds.
				id = Convert.ToInt32(ht["id_gasto_especial_consumo"].ToString());
			}
			return id;
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/GetListaGastoAplicacionConsumo")]
		public GastoAplicacionConsumo[] GetListaGastoAplicacionConsumo(String where)
		{
			ListaGastosAplicacionConsumo lge = new ListaGastosAplicacionConsumo();
			// distinct removes duplicate rows the three-table join could produce.
			String select = "distinct gasto_aplicacion_consumo.id, gasto_aplicacion_consumo.concepto, gasto_aplicacion_consumo.descripcion";
			select += ", gasto_aplicacion_consumo.consumo, gasto_aplicacion_consumo.total, gasto_aplicacion_consumo.id_factura";
			select += ", gasto_aplicacion_consumo.id_usuario,gasto_aplicacion_consumo.id_tramo_consumo_derrama, gasto_aplicacion_consumo.hectareas";
			select += ", gasto_aplicacion_consumo.hectareas_totales_m3, tramo_consumo_derrama.limite_inferior, tramo_consumo_derrama.limite_superior, tramo_consumo_derrama.precio";
			select += ",tramo_consumo_derrama.tipo_precio,tramo_consumo_derrama.tipo_gasto";
			// Builds a full user name; coalesce turns a missing second surname or first name into
			// an empty string, since PostgreSQL || yields null when any part is null.
			select += ",(usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as usuario";

			string from = "gasto_aplicacion_consumo, tramo_consumo_derrama, usuario";
			// These join conditions are always applied; a caller filter is appended with AND, so
			// it can use columns of all three tables.
			string whereDef = "gasto_aplicacion_consumo.id_tramo_consumo_derrama = tramo_consumo_derrama.id";
			whereDef += " AND gasto_aplicacion_consumo.id_usuario = usuario.id";
			if (where.Length > 0) 
			{
				where = whereDef + " AND " + where ;
			}
			else
				where = whereDef;
			
			lge.SetSelect(select);
			lge.SetFrom(from);

			// After the merge above where is never empty, so this branch always sets the filter.
			if (where.Length > 0) 
			{
				lge.SetWhere(where);
			}
			
			//Ejecutar el Select
			lge.EjecutaSelect();
			GastoAplicacionConsumo[] res = lge.LoadGastoAplicacionConsumo();
			return res;
		}

	

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/GetHectareasPorUsuario")]
		public double GetHectareasPorUsuario(string where)
		{
			// Starts at 0 rather than null so adding each non-null area keeps a value and the
			// final cast cannot fail.
			double? total = 0;
			double? totalAux = 0;
			GastoEspecialConsumo gc = new GastoEspecialConsumo();
			ListaUsos lg = new ListaUsos();
			if (where.Length > 0) 
			{
				// Selects the uses matching the caller's filter; an empty string selects with the
				// list's default filter.
				lg.SetWhere(where);
			}
			//Ejecutar el Select
			lg.EjecutaSelect();
			Uso[] res = lg.LoadUso();
			//recorrer los usos para sacar la superficie conjunta
			for (int i=0; i < (int)res.Length; i++)
			{
				// Uses with no area report null and are skipped, so they add nothing, e.g. areas
				// 2.5, null and 1.5 sum to 4.
				totalAux = gc.GetSuperficieUso(res[i].GetId());
				if (totalAux != null)
					total += totalAux;
			}
			return (double)total;
			 
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/GetConsumoPorUsuario")]
		public  double? GetConsumoPorUsuario(int? idUsuario)
		{
			GastoEspecialConsumo gc = new GastoEspecialConsumo();
			
			// Returns null or a value as the entity computes it, with no conversion here.
			return gc.GetConsumoPorUsuario(idUsuario);
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/GetTotalPorUsuarioTotal")]
		public double GetTotalPorUsuarioTotal(double consumoUsuario, double precio)
		{
			// Price applies per thousand units of consumption, e.g. consumption 5000 at price 2
			// gives 10.
			return (consumoUsuario * precio / 1000);
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/GetTotalPorUsuarioAPartirDe")]
		public double GetTotalPorUsuarioAPartirDe(double consumoUsuario, double precio, int limite, double hectareasUsuario)
		{
			// Per-hectare consumption is compared with the limit; with zero hectares the double
			// division gives infinity or NaN rather than throwing.
			double consumoCalculado = consumoUsuario / hectareasUsuario;
			double consumoAPartirDe = consumoCalculado - limite;
			double aux = 0;
			if (consumoAPartirDe > 0)
			{
				// Only the excess above the limit is charged, scaled back to the user's hectares
				// at price per thousand, e.g. 6000 over 2 ha is 3000 per ha, minus limit 1000
				// leaves 2000, so 2000 × 2 × 0.5 / 1000 = 2 at price 0.5.
				aux = (consumoAPartirDe * hectareasUsuario * precio) / 1000D ;
			}
			return aux;
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/GetTotalPorUsuarioTramos")]
		public double GetTotalPorUsuarioTramos(double consumoUsuario,string tipo_precio, double precio_tramos,
			int limite_inferior, int limite_superior,double hectareasUsuario)
		{
			TramoConsumoDerrama tcd = new TramoConsumoDerrama();
			// The comma-separated list must have at least two entries, since index 1 is read
			// below.
			string[] tipoPrecioCheck = tcd.GetTipoPrecioCheck().Split(',');
			// Width of the bracket, e.g. limits 0 and 500 give 500.
			int rango = limite_superior - limite_inferior;
			double precioFinalTramos = 0;
			
			//los consumos mayores del tramo
			if (consumoUsuario - rango > 0)
			{
				if (tipo_precio == tipoPrecioCheck[1])//por metro cubico
				{
				 
					// For the index-1 price type the bracket price is multiplied only by hectares,
					// regardless of the amount consumed.
					precioFinalTramos = precio_tramos * hectareasUsuario;
				}
				else// por mil metros
				{
					// Otherwise the full width is charged per thousand, e.g. width 500, 3 ha and
					// price 20 give 500 × 3 × 0.02 = 30.
					precioFinalTramos = rango * hectareasUsuario * (precio_tramos / 1000);
				}
			}
			return precioFinalTramos;
		}


		/// <summary>
		/// Converts a bracket's stored price into a unit price according to its price type.
		/// </summary>
		public double? GetPrecioTramosPorEspecial(int? idTramo)
		{
			 
			TramoConsumoDerrama tramo = new TramoConsumoDerrama();
			// The returned value is built from whatever this load leaves in the instance.
			tramo.LoadTramoConsumoDerrama(idTramo);
			string tipo_precio=tramo.GetTipoPrecio();
			double? precio_tramos = tramo.GetPrecio();
			double? precio = null;
			string[] tipoPrecioCheck = tramo.GetTipoPrecioCheck().Split(',');
			// Matching index 1 keeps the price as stored; matching any other entry divides it by
			// 1000, e.g. 40 becomes 0.04; no match returns null, and a null price stays null.
			for (int i = 0; i < tipoPrecioCheck.Length; i++)
			{
				if (tipo_precio == tipoPrecioCheck[i] && i == 1)
				{
					precio = precio_tramos;
				}
				else if (tipo_precio == tipoPrecioCheck[i])
				{

					precio = precio_tramos / 1000;
				}
			}
			return precio;
		}

		/// <summary>
		/// Splits a user's per-hectare consumption across the expense's brackets, returning one
		/// entry per bracket in bracket order.
		/// </summary>
		public ArrayList GetConsumosPorTramosUsuario(int? idGastoEspecialConsumo, int? idUsuario, double? consumo, double? hectareas)
		{
			double? restante = null;
			double? consumoParaDerrama = null;
			ArrayList consumos = new ArrayList();
			GastoEspecialConsumo gc = new GastoEspecialConsumo();
			gc.LoadGastoEspecialConsumo(idGastoEspecialConsumo);

			// Lifted nullable division: if consumption or hectares is null the per-hectare value
			// is null.
			double? m3ConsumidosHa = consumo / hectareas;
			TramoConsumoDerrama tcd = new TramoConsumoDerrama();
			string[] tipoGastoCheck = tcd.GetTipoGastoCheck().Split(',');
			TramoConsumoDerrama[] tramos = gc.GetTramosConsumoDerrama();

			for (int i = 0; i < tramos.Length; i++)
			{
				// The comparisons below read indices 0 to 2 of the type list, so it needs at least
				// three entries.
				if (tramos[i].GetTipoGasto() == tipoGastoCheck[2])//por rango
				{
					// Nullable subtraction; a null limit makes the width null.
					int? rango = tramos[i].GetLimiteSuperior() - tramos[i].GetLimiteInferior();
					double? rango2 = null;
					if (rango != null)
					{
						rango2 = (double)rango;
					}
					restante = rango2;

					// A null width or per-hectare value makes the lifted > false, so the else
					// branch adds the current per-hectare value.
					if (m3ConsumidosHa > restante && m3ConsumidosHa != null && restante != null)
					{
						consumoParaDerrama = m3ConsumidosHa - restante;
						// A bracket that fills completely adds its width and reduces what is left
						// for later brackets, e.g. 1800 over 2 ha is 900; bracket 0–500 adds 500
						// and leaves 400, then bracket 500–1000 adds 400.
						m3ConsumidosHa = m3ConsumidosHa - restante;
						consumos.Add(rango2);
					}
					else
					{
						// A bracket that is not exceeded adds what remains but does not reduce it.
						consumos.Add(m3ConsumidosHa);
					}
				}
				else if (tramos[i].GetTipoGasto() == tipoGastoCheck[1])//consumo restante
				{
					// Uses whatever per-hectare value remains after earlier range brackets, minus
					// the bracket's upper limit.
					consumos.Add(m3ConsumidosHa - tramos[i].GetLimiteSuperior());
				}
				else if (tramos[i].GetTipoGasto() == tipoGastoCheck[0])//precio total
				{
					// Adds the raw total consumption, not the per-hectare figure.
					consumos.Add(consumo);
				}
				else
					return null;
			}
			return consumos;
		}

		public bool ComprobarGEspecialConGAplicacion(int? idGastoEspecialConsumo)
		{
			GastoEspecialConsumo gc = new GastoEspecialConsumo();
			// The check runs on a fresh, unloaded instance and relies only on the id passed in.
			return gc.ComprobarGEspecialConGAplicacion(idGastoEspecialConsumo);
		}

	/**
	 * Dado un cultivo devuelve la superficie sumando todos los usos que tienen este cultivo entre las unidades
	 * que indica el whereUsuario
	 * */
		public double? GetSuperficieUsoPorCultivo(int? idCultivo, string whereUsuario)
		{
			GastoEspecialConsumo gc = new GastoEspecialConsumo();
			// Delegates to a fresh instance; whereUsuario is passed through unchanged.
			return gc.GetSuperficieUsoPorCultivo(idCultivo, whereUsuario);
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/GetConsumosConcesionUsuarios")]
		public RelConcesionUso[] GetConsumosConcesionUsuarios(string fechaInicioUso, string fechaFinUso,
			string tipoUso, string lstIdUnidades)
		{
			CapaNegocioBase capa = new CapaNegocioBase();
			// Dates are parsed as es-ES, so day comes before month; NoCurrentDateDefault makes a
			// time-only string default to 1/1/0001 rather than today.
			IFormatProvider format = new System.Globalization.CultureInfo("es-ES", true);
			System.DateTime dateInicioUso = DateTime.Parse(fechaInicioUso, format, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			System.DateTime dateFinUso = DateTime.Parse(fechaFinUso, format, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			string from = "rel_concesion_uso, concesion";

			ListaRelConcesionesUso lg = new ListaRelConcesionesUso();
			lg.SetSelect("rel_concesion_uso.id, rel_concesion_uso.id_concesion, id_uso, dias_uso, horas_uso, consumo_total");
			
			// Matches concessions whose use period overlaps the requested one, using PostgreSQL
			// OVERLAPS; ToShortDateString formats with the current thread culture, not the es-ES
			// provider used for parsing.
			string whereFecha = " AND (concesion.fecha_inicio_uso, concesion.fecha_fin_uso) OVERLAPS ('" +
				dateInicioUso.ToShortDateString() + "'::date,'" + 
				dateFinUso.ToShortDateString() + "'::date)"; 

			string join = "";
			string whereDef = "";
			string joinUnidad = "";

			if (!tipoUso.Equals("Todos")) 
			{
				from ="rel_concesion_uso, concesion, uso";
				whereDef = " AND uso.tipo ='"+tipoUso.Replace("'", "''")+"'";
				join ="rel_concesion_uso.id_concesion = concesion.id AND rel_concesion_uso.id_uso = uso.id ";
			}
			else
			{
				join ="rel_concesion_uso.id_concesion = concesion.id ";
			}
			
			//las unidades se tienen que seleccionar siempre
			if (lstIdUnidades.Length>0)
			{
				from ="concesion,rel_concesion_uso,uso,rel_hidrante_parcela,punto_hidrante,secundario_toma,secundario_linea,linea_hidraulica";
				join ="concesion.id = rel_concesion_uso.id_concesion AND ";
				join +=" rel_concesion_uso.id_uso = uso.id AND ";
				join +=" uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND ";
				join +=" rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND ";
				join +=" punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND ";
				join +=" secundario_linea.id = secundario_toma.id_secundario_linea AND ";
				join +=" linea_hidraulica.id = secundario_linea.id_linea_hidraulica ";
				joinUnidad +=" AND (";
				string or = "";
				// Units are separated by semicolons and OR-ed together, e.g. "3;7" gives " AND
				// (linea_hidraulica.id_unidad_gestion ='3' OR linea_hidraulica.id_unidad_gestion
				// ='7')".
				string[] idsUnidades = lstIdUnidades.Split(';');
				foreach (string unidad in idsUnidades)
				{
					joinUnidad += or + "linea_hidraulica.id_unidad_gestion ='" + unidad.Replace("'", "''") + "'";
					or = " OR ";
				}
				joinUnidad += ")";
			}
			// Only the join part has no leading AND, so it must come first and the other
			// fragments, each starting with " AND", follow it.
			string where = join + whereDef + joinUnidad + whereFecha;
			lg.SetFrom(from);
			lg.SetWhere(where);
			lg.EjecutaSelect();
			RelConcesionUso[] res = lg.LoadRelConcesionUso();
			return res;
		}

		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/GetConsumosContadoresUsos")]
		public ConsumoUsoContador[] GetConsumosContadoresUsos(string fechaInicioUso, string fechaFinUso,
			string tipoUso)
		{
			IFormatProvider format = new System.Globalization.CultureInfo("es-ES", true);
			// Same es-ES parsing as above, so both methods accept the same date strings.
			System.DateTime dateInicioUso = DateTime.Parse(fechaInicioUso, format, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			System.DateTime dateFinUso = DateTime.Parse(fechaFinUso, format, System.Globalization.DateTimeStyles.NoCurrentDateDefault);

			ListaConsumoUsoContador lg = new ListaConsumoUsoContador();

			// Unlike the concession query, this keeps only readings lying wholly inside the
			// requested period, not merely overlapping it.
			string whereDef = " consumo_uso_contador.fecha_inicio >= '" +
				dateInicioUso.ToShortDateString() +
				"' AND  consumo_uso_contador.fecha_fin <= '" + 
				dateFinUso.ToShortDateString() + 
				"'"; 
			
			
			if (!tipoUso.Equals("Todos")) 
			{
				lg.SetFrom("consumo_uso_contador,uso");
				whereDef = "consumo_uso_contador.id_uso = uso.id AND " +
					whereDef + " AND uso.tipo ='"+tipoUso.Replace("'", "''")+"'";
			}


			lg.SetWhere(whereDef);
			lg.EjecutaSelect();
			ConsumoUsoContador[] res = lg.LoadConsumoUsoContador();
			return res;
		}
		
		[SoapMethod(SoapAction="uri:GastoEspecialConsumoManager/SetFacturacionGastoEspecial")]
		public object SetFacturacionGastoEspecial(int id, int idFacturacion)
		{
			GastoEspecialConsumo geConsumo = new GastoEspecialConsumo();
			
			// The billing id is set and saved only after a successful load; otherwise the error
			// object is returned.
			bool exito = geConsumo.LoadGastoEspecialConsumo(id);
			if(exito)
			{
				// Its return value is not checked; success depends only on the save that follows.
				geConsumo.SetIdFacturacion(idFacturacion);
				exito = geConsumo.SaveGastoEspecialConsumo();
				if(exito)
				{
					return geConsumo;
				}
			}
			return geConsumo.GetError();
		}
	}


}
