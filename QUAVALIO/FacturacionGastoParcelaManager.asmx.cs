/*
 * Reads and bills special plot expenses. Each query method builds select, from, where and
 * sometimes group-by text on a new CapaNegocioBase database helper and returns the ArrayList from
 * EjecutaSelect. Those queries filter gasto_especial_parcela rows by billing run and join
 * gasto_aplicacion_parcela and parcela to reach each owner's charges.
 * SetFacturaGastoEspecialParcelaUsuario loads one owner's charges for one special expense, finds
 * or creates that owner's Factura, links every charge to it, adds the charge totals to it and
 * saves it. Only the static logger is shared; no other state survives between calls.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using log4net;


namespace QUAVALIO
{
	/// <summary>
	/// Marked as a SOAP type and derived from MarshalByRefObject, so remoting clients reach it
	/// through a proxy. Only the methods that carry a SoapMethod attribute declare an explicit SOAP
	/// action.
	/// </summary>
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:FacturacionGastoParcelaManager")]
	public class FacturacionGastoParcelaManager : System.MarshalByRefObject
	{
		public FacturacionGastoParcelaManager() {}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturacionGastoParcelaManager/GetGastosEspecialesParcelasSinFacturar")]
		public ArrayList GetGastosEspecialesParcelasSinFacturar()
		{
			CapaNegocioBase MiCapaNegocioBase = new CapaNegocioBase();
			
			MiCapaNegocioBase.database.SetSelect("id, nombre, aplicacion_derrama, cantidad_hectarea, cantidad_fija, cuenta_contabilidad, descripcion");
			MiCapaNegocioBase.database.SetFrom("gasto_especial_parcela", "", "");
			// Unbilled means id_facturacion is still null, so an expense leaves this list once it
			// is attached to a billing run.
			MiCapaNegocioBase.database.SetWhere("id_facturacion is null");

			ArrayList Resultado = MiCapaNegocioBase.database.EjecutaSelect(); 
			return Resultado;
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturacionGastoParcelaManager/GetGastosEspecialesParcelas")]
		public ArrayList GetGastosEspecialesParcelas(int idFacturacion, int idUsuario)
		{
			CapaNegocioBase MiCapaNegocioBase = new CapaNegocioBase();
			
			// The outer query only sums importe over a derived table. The result is one row
			// holding the total of this owner's charges in this billing run, and by SQL rules that
			// sum is null when no charge matches.
			string Select = "sum(importe) ";

			// From opens a parenthesised subquery that Where closes at its end, so the join and
			// filter conditions live inside the subquery. Editing either string alone leaves the
			// parentheses unbalanced.
			string From = "( select gasto_especial_parcela.nombre, gasto_especial_parcela.id as id_gasto_especial_parcela, ";
			From += " gasto_aplicacion_parcela.id_parcela, gasto_aplicacion_parcela.total_gasto as importe, ";
			From += " gasto_especial_parcela.id_facturacion, parcela.id_usuario_propietario ";
			From += " from gasto_especial_parcela, gasto_aplicacion_parcela, parcela ";

			string Where = " gasto_especial_parcela.id = gasto_aplicacion_parcela.id_gasto_especial_parcela ";
			Where += " AND gasto_aplicacion_parcela.id_parcela = parcela.id ";

			if (idFacturacion.ToString().Length > 0)
				Where = Where + " AND gasto_especial_parcela.id_facturacion = " + idFacturacion;
			else
				return null;

			if (idUsuario.ToString().Length > 0)
				Where = Where + " and parcela.id_usuario_propietario = " + idUsuario;
			else
				return null;

			// Closes the subquery and names it resul, which lets the outer sum refer to its
			// importe column.
			Where += " ) as resul";
			
			MiCapaNegocioBase.database.SetSelect(Select);
			MiCapaNegocioBase.database.SetFrom(From, "", "");
			MiCapaNegocioBase.database.SetWhere(Where);

			ArrayList Resultado = MiCapaNegocioBase.database.EjecutaSelect(); 
			return Resultado;
		}




		/// <summary>
		/// Totals one special expense for one owner in one billing run. It sums the charges and
		/// each plot's sup_riego plus sup_precario. Grouping on name, derrama mode and per-hectare
		/// price lets those columns sit beside the sums. Example: plots with charges 12.5 and 7.5
		/// and areas 1.0 and 0.5 give one row with 20 and 1.5.
		/// </summary>
		public ArrayList GetGastoEspecialParcelaAplicadoUsuarioFacturacion(int idFacturacion, int idGastoEspecial, int idUsuario)
		{
			ArrayList VectorResultado = new ArrayList(5);
			CapaNegocioBase MiCapaNegocioBase = new CapaNegocioBase();

			string Select = "gasto_especial_parcela.nombre as gasto_especial_nombre, gasto_especial_parcela.aplicacion_derrama as gasto_especial_aplicacion_derrama,";
			Select += " gasto_especial_parcela.cantidad_hectarea as gasto_especial_precio_hectarea, sum(gasto_aplicacion_parcela.total_gasto), sum(parcela.sup_riego+parcela.sup_precario)";       
            
			string From = "gasto_especial_parcela, gasto_aplicacion_parcela, parcela, usuario";

			string Where = "gasto_especial_parcela.id = gasto_aplicacion_parcela.id_gasto_especial_parcela";
			Where += " AND gasto_aplicacion_parcela.id_parcela = parcela.id";
			Where = Where + " AND gasto_especial_parcela.id_facturacion = " + idFacturacion + " AND gasto_especial_parcela.id = " + idGastoEspecial;
			// Usuario is joined only to compare its id with idUsuario, so a plot counts only if
			// its owner row exists in usuario.
			Where = Where + " AND parcela.id_usuario_propietario = usuario.id AND usuario.id = " + idUsuario;

			string GroupBy = " gasto_especial_parcela.nombre, gasto_especial_parcela.aplicacion_derrama, gasto_especial_parcela.cantidad_hectarea";

			MiCapaNegocioBase.database.SetSelect(Select);
			MiCapaNegocioBase.database.SetFrom(From, "", "");
			MiCapaNegocioBase.database.SetWhere(Where);
			MiCapaNegocioBase.database.SetGroupBy(GroupBy);
			ArrayList Resultado = MiCapaNegocioBase.database.EjecutaSelect(); 
			return Resultado;
		}



		
		/// <summary>
		/// Gives the per-plot breakdown behind GetGastoEspecialParcelaAplicadoUsuarioFacturacion.
		/// It uses the same filters but no grouping, so it returns one row per applied charge. Each
		/// row carries the cadastral polygon, parcel, subparcel and municipality code, the place
		/// and municipality names, and the plot's combined area.
		/// </summary>
		public ArrayList GetDetalleGastoEspecialParcelaAplicadoUsuarioFacturacion(int idFacturacion, int idGastoEspecial, int idUsuario)
		{
			ArrayList VectorResultado = new ArrayList(4);
			CapaNegocioBase MiCapaNegocioBase = new CapaNegocioBase();

			string Select = "gasto_especial_parcela.nombre as gasto_especial_nombre, gasto_especial_parcela.aplicacion_derrama as gasto_especial_aplicacion_derrama, parcela.poligono, parcela.parcela, parcela.subparcela, municipio.codigo_catastral,";
			Select += " paraje.nombre as paraje, municipio.nombre as municipio, gasto_especial_parcela.cantidad_hectarea as gasto_especial_precio_hectarea, gasto_aplicacion_parcela.total_gasto, (parcela.sup_riego+parcela.sup_precario) as superficie";     
            
			string From = "gasto_especial_parcela, gasto_aplicacion_parcela, usuario, parcela, municipio, paraje";

			string Where = "gasto_especial_parcela.id = gasto_aplicacion_parcela.id_gasto_especial_parcela";
			Where += " AND gasto_aplicacion_parcela.id_parcela = parcela.id";
			Where = Where + " AND gasto_especial_parcela.id_facturacion = " + idFacturacion + " AND gasto_especial_parcela.id = " + idGastoEspecial;
			Where = Where + " AND parcela.id_usuario_propietario = usuario.id AND usuario.id = " + idUsuario;
			// These inner joins drop any plot whose id_municipio or id_paraje has no matching row.
			Where += " AND parcela.id_municipio = municipio.id AND parcela.id_paraje = paraje.id";
			
			MiCapaNegocioBase.database.SetSelect(Select);
			MiCapaNegocioBase.database.SetFrom(From, "", "");
			MiCapaNegocioBase.database.SetWhere(Where);
			ArrayList Resultado = MiCapaNegocioBase.database.EjecutaSelect(); 
			return Resultado;
		}




		
		/// <summary>
		/// Groups an owner's charges in one billing run by special expense, giving one row per
		/// expense with summed charge and summed area. The expense id is in the group-by, so two
		/// expenses with the same name stay in separate rows.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturacionGastoParcelaManager/GetGastosAplicacionPorGastoEspecialParcela")]
		public ArrayList GetGastosAplicacionPorGastoEspecialParcela(int idFacturacion, int idUsuario)
		{
			CapaNegocioBase MiCapaNegocioBase = new CapaNegocioBase();

			string Select = "gasto_especial_parcela.id as gasto_especial_id, ";
			Select += " gasto_especial_parcela.nombre as gasto_especial_nombre, gasto_especial_parcela.aplicacion_derrama as gasto_especial_aplicacion_derrama,";
			Select += " gasto_especial_parcela.cantidad_hectarea as gasto_especial_precio_hectarea, ";
			Select += " sum(gasto_aplicacion_parcela.total_gasto), sum(parcela.sup_riego+parcela.sup_precario)";       
            
			string From = "gasto_especial_parcela, gasto_aplicacion_parcela, parcela";

			string Where = "gasto_especial_parcela.id = gasto_aplicacion_parcela.id_gasto_especial_parcela";
			Where += " and gasto_aplicacion_parcela.id_parcela = parcela.id";
			Where = Where + " and gasto_especial_parcela.id_facturacion = " + idFacturacion;
			Where = Where + " and parcela.id_usuario_propietario = " + idUsuario;

			string GroupBy = " gasto_especial_parcela.id, gasto_especial_parcela.nombre, gasto_especial_parcela.aplicacion_derrama, gasto_especial_parcela.cantidad_hectarea";


			MiCapaNegocioBase.database.SetSelect(Select);
			MiCapaNegocioBase.database.SetFrom(From, "", "");
			MiCapaNegocioBase.database.SetWhere(Where);
			MiCapaNegocioBase.database.SetGroupBy(GroupBy);
			ArrayList Resultado = MiCapaNegocioBase.database.EjecutaSelect(); 
			return Resultado;
		}



		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturacionGastoParcelaManager/GetGastosEspecialesParcelaFacturacion")]
		public ArrayList GetGastosEspecialesParcelaFacturacion(int idFacturacion)
		{
			CapaNegocioBase MiCapaNegocioBase = new CapaNegocioBase();
			
			// Lists every special expense attached to the billing run, whoever owns the plots.
			string Select = "nombre, descripcion, aplicacion_derrama, cantidad_hectarea, cantidad_fija, id";
			string From = "gasto_especial_parcela";
			string Where = "";

			if (idFacturacion.ToString().Length > 0)
				Where = "gasto_especial_parcela.id_facturacion = " + idFacturacion;
			else
				return null;

			MiCapaNegocioBase.database.SetSelect(Select);
			MiCapaNegocioBase.database.SetFrom(From, "", "");
			MiCapaNegocioBase.database.SetWhere(Where);

			ArrayList Resultado = MiCapaNegocioBase.database.EjecutaSelect(); 
			return Resultado;
		}


		/// <summary>
		/// Bills one special expense to one owner and returns a status number. It returns
		/// numFactura when it creates a new invoice and 0 when it updates an existing one. It
		/// returns -1 if the final invoice save reports failure.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturacionGastoParcelaManager/SetFacturaGastoEspecialParcelaUsuario")]
		public int SetFacturaGastoEspecialParcelaUsuario(int idUsuario, int idGastoEspecialParcela, int idFacturacion, int numFactura)
		{
			_logger.Info("Entro en SetFacturaGastoEspecialParcelaUsuario");
			ListaGastosAplicacionParcela mListaGastosAplicacionParcela = new ListaGastosAplicacionParcela();
			
			string From = "gasto_aplicacion_parcela,parcela,usuario";
			string Where = "";
			int numeroFacturaProvicional = 0;

			Where = Where + " parcela.id = gasto_aplicacion_parcela.id_parcela";
			// Charges are picked by special expense and plot owner only; the billing run is not
			// part of this filter.
			Where = Where + " AND gasto_aplicacion_parcela.id_gasto_especial_parcela = " + idGastoEspecialParcela;
			Where = Where + " AND parcela.id_usuario_propietario = usuario.id AND usuario.id = " + idUsuario;

			mListaGastosAplicacionParcela.SetFrom(From, "", "");
			mListaGastosAplicacionParcela.SetWhere(Where);
			_logger.Debug("Recuperando la lista de gastos especiales");
			mListaGastosAplicacionParcela.EjecutaSelect();

			GastoAplicacionParcela[] gastosAplicacionParcela = mListaGastosAplicacionParcela.LoadGastoAplicacionParcela();
			_logger.Debug("Recuperada la lista de Gastos especiales");

			Factura mFactura = new Factura();
			_logger.Debug("Busco factura Usuario");
			
			// Reports whether this owner already has an invoice in this billing run. If so, its
			// stored totals carry forward below instead of being reset.
			bool encontrada = mFactura.LoadFactura(idUsuario, idFacturacion);

			if (!encontrada) 
			{
				//Nueva Factura
				_logger.Debug("El usuario no tiene factura");
				mFactura.SetUsuario(idUsuario);
				mFactura.SetFacturacion(idFacturacion);
				mFactura.SetImporteGasto(0);
				mFactura.SetTotalFactura(0);
                mFactura.SetNumero(numFactura);
				mFactura.SetConsumoTotal(0);
				mFactura.SetImporteConsumo(0);
                // Numero es provicionar y sera numFactura
                numeroFacturaProvicional = numFactura;
				_logger.Debug("Guardo la Factura Provisional para tener idFactura");
				// The new invoice is saved before the loop so that GetId has a value to stamp on
				// each charge.
				mFactura.SaveFactura();
				_logger.Debug("Factura con ID " + mFactura.GetId());
			}

			_logger.Debug("Recorrer cada Gasto Especial Aplicado");
					
			// Running totals start from the invoice's stored values, which were set to zero above
			// for a new invoice. Repeated calls for different special expenses therefore add up on
			// one invoice. Example: an invoice at total 100 and expense amount 40, plus charges of
			// 25 and 15, ends at total 140 and expense amount 80.
			double TotalFactura  = (double)mFactura.GetTotalFactura();
			double ImporteGasto = (double)mFactura.GetImporteGasto();
			foreach (GastoAplicacionParcela gastoAplicacion in gastosAplicacionParcela)
			{
				TotalFactura += (double)gastoAplicacion.GetTotalGasto();
				ImporteGasto+= (double)gastoAplicacion.GetTotalGasto();
				_logger.Debug("Actualizo el gasto aplicacion IdFactura");
				gastoAplicacion.SetIdFactura(mFactura.GetId());
				_logger.Debug("Grabo el gasto aplicacion");
				// When the invoice has a transaction number, each charge is saved under it. That
				// same number is then passed to EjecutaTransaccion after the invoice is saved.
				if(mFactura.GetNumTransaccion() != null)
					gastoAplicacion.SetNumTransaccion(mFactura.GetNumTransaccion());
				gastoAplicacion.SaveGastoAplicacionParcela();
			}      

			_logger.Debug("actualizar factura");
			mFactura.SetImporteGasto(ImporteGasto);
			mFactura.SetTotalFactura(TotalFactura);

			_logger.Debug("grabo la factura antes de finalizar");    
			// numeroFacturaProvicional is still 0 when an existing invoice was found, so only a
			// newly created invoice reports numFactura back to the caller.
			if (mFactura.SaveFactura())
			{
				if(mFactura.GetNumTransaccion() != null)
					mFactura.EjecutaTransaccion(mFactura.GetNumTransaccion());

                // Devolvemos el número provisional
				return numeroFacturaProvicional;
			}
			return -1;
		}

		/// <summary>
		/// One log4net logger, shared by all instances, under the name
		/// FacturacionGastoParcelaManager.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("FacturacionGastoParcelaManager");
    }

}
