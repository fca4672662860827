/*
 * Serves the billing of special per-irrigated-ha expenses as a SOAP-published remote object. The
 * read methods build SQL text over the expense, application, billing-run, invoice and concession
 * tables and return the rows as an ArrayList. SetFacturaGastoHaRiego attaches one applied expense
 * to a user's invoice for a billing run. Each method creates its own CapaNegocioBase, so no query
 * state is shared between calls, and only the static logger is common. The read methods follow one
 * order: set the select list, the FROM source and the WHERE text, then execute. The write path
 * loads or creates the invoice first, because the expense needs the invoice id.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Metadata;
using log4net;

namespace QUAVALIO
{
	/// Nombre: 	FacturacionGastoHaRiegoManager
	/// Tables:		gasto_especial_ha_riego.
	/// Descripción: 	Cumple con todas las operaciones requeridas para gestionar 
	///	la facturación de los gastos especiales de ha riego  


	/// <summary>
	/// Clase para manejar la lógica de negocio de la facturación de los gastos especiales de ha riego.
	/// Hereda de MarshalByRefObject para incorporarla a la publicación de servicios vía SOAP.
	/// </summary>

	[SoapType(XmlNamespace = "uri:FacturacionGastoHaRiegoManager")]
	public class FacturacionGastoHaRiegoManager: MarshalByRefObject
	{
		/// <summary>
		/// Static, so every instance and every remote call logs through the same named logger.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("FacturacionGastoHaRiegoManager");	//logger for log4net
		public FacturacionGastoHaRiegoManager()
		{
		}

		#region METODOS
		// -----------------------------------------------------------------------------------------------------------
		// 15/03/06
		// Funcion para hacer el select de gastos especiales de ha riego sin facturar
		// -----------------------------------------------------------------------------------------------------------
		[SoapMethod(SoapAction = "uri:FacturacionGastoHaRiegoManager/GetGastosHaRiegoSinFacturar")]
		public ArrayList GetGastosHaRiegoSinFacturar()
		{
			// Aqui obtiene todos los campos de la ficha
			CapaNegocioBase cnb = new CapaNegocioBase();
			// Only the expense definition columns are returned; no amounts from applied expenses
			// are joined in.
			cnb.database.SetSelect("id, nombre, descripcion, cuenta_contabilidad, precio, fecha_inicio, fecha_fin");
			cnb.database.SetFrom("gasto_especial_ha_riego", "", "");
			// An expense counts as unbilled while it has no billing run assigned; once
			// id_facturacion is set, it drops out of this list.
			cnb.database.SetWhere("id_facturacion is null");
			ArrayList alGastosHaRiego = cnb.database.EjecutaSelect();
			return alGastosHaRiego;
		}

		// -----------------------------------------------------------------------------------------------------------
		// 15/03/06
		// Funcion para hacer el select de gastos especiales de ha riego 
		// El idFacturacion y el idUsuario ya tienen que venirnos
		// -----------------------------------------------------------------------------------------------------------
		[SoapMethod(SoapAction = "uri:FacturacionGastoHaRiegoManager/GetGastosHaRiego")]
		public ArrayList GetGastosHaRiego(int idFacturacion, int idUsuario)
		{
			CapaNegocioBase cnb = new CapaNegocioBase();
			// The outer query yields one aggregated value, the sum of importe over all matching
			// rows. For example, application totals 10 and 15 give 25.
			string selectCampos = "sum(importe) ";

			// The FROM text opens a derived table, and its WHERE comes from selectWhere. The
			// parenthesis opened here is closed only at the end of that text.
			string selectFrom = "( select gasto_especial_ha_riego.nombre, gasto_especial_ha_riego.id as id_gasto_ha_riego, ";
			selectFrom += "facturacion.id, facturacion.nombre as facturacion, gasto_aplicacion_ha_riego.id_usuario, ";
			// The three tables are listed comma-separated, so every join condition has to be in
			// the WHERE text below.
			selectFrom += "gasto_aplicacion_ha_riego.total as importe from gasto_especial_ha_riego, facturacion, gasto_aplicacion_ha_riego ";

			// Ties each expense to its billing run and to its application rows, which carry the
			// user and the total summed as importe.
			string selectWhere = "gasto_especial_ha_riego.id_facturacion = facturacion.id ";
			selectWhere += "and gasto_aplicacion_ha_riego.id_gasto = gasto_especial_ha_riego.id ";
			if(idFacturacion.ToString().Length > 0)
			{
				// Restricts the rows to expenses assigned to the given billing run.
				selectWhere += "and gasto_especial_ha_riego.id_facturacion = "+ idFacturacion;
			}
			else
			{return null;	}
			
			if(idUsuario.ToString().Length > 0)
			{
				// Restricts the rows to one user's applications. The leading space keeps this
				// condition apart from the previous one, which ends without a space.
				selectWhere += " and gasto_aplicacion_ha_riego.id_usuario = " + idUsuario;
			}
			else
			{	return null;	}

			// Closes the derived table and names it resul, which the outer sum(importe) reads
			// from. The SetFrom and SetWhere texts only form valid SQL when they are joined in
			// that order.
			selectWhere += " ) as resul";
			cnb.database.SetSelect(selectCampos);
			cnb.database.SetFrom(selectFrom, "", "");
			cnb.database.SetWhere(selectWhere);
			ArrayList alGastosHaRiego = cnb.database.EjecutaSelect();
			return alGastosHaRiego;
		}

		// -----------------------------------------------------------------------------------------------------------
		// 21/03/06
		// Funcion para obtener los gastos de aplicación por gasto especial de ha riego y usuario
		// -----------------------------------------------------------------------------------------------------------
		[SoapMethod(SoapAction = "uri:FacturacionGastoHaRiegoManager/GetGastosAplicacionPorGastoHaRiego")]
		public ArrayList GetGastosAplicacionPorGastoHaRiego(int idFacturacion, int idUsuario)
		{
			CapaNegocioBase cnb = new CapaNegocioBase();
			// Each column is aliased with its table prefix so that the ids and names from the two
			// tables stay distinct in the row, for example gasto_ha_riego_id and
			// gasto_aplicacion_ha_riego_id.
			string selectCampos = "gasto_especial_ha_riego.id as gasto_ha_riego_id, gasto_especial_ha_riego.nombre as gasto_especial_ha_riego_nombre, gasto_aplicacion_ha_riego.id as gasto_aplicacion_ha_riego_id, ";
			selectCampos += " gasto_aplicacion_ha_riego.superficie as gasto_aplicacion_ha_riego_superficie, gasto_especial_ha_riego.precio as gasto_especial_ha_riego_precio, gasto_aplicacion_ha_riego.total as gasto_aplicacion_ha_riego_total, ";
			selectCampos += " gasto_aplicacion_ha_riego.id_usuario as gasto_aplicacion_ha_riego_id_usuario, gasto_especial_ha_riego.fecha_inicio as gasto_especial_ha_riego_fecha_inicio, gasto_especial_ha_riego.fecha_fin as gasto_especial_ha_riego_fecha_fin, gasto_especial_ha_riego.tipo";

			string selectFrom = "gasto_especial_ha_riego, gasto_aplicacion_ha_riego, factura";

			// Unlike GetGastosHaRiego, this reaches the billing run through the invoice the
			// application row is linked to, not through the expense's own id_facturacion. As a
			// result, only applications that already have an invoice appear.
			string selectWhere = "gasto_especial_ha_riego.id = gasto_aplicacion_ha_riego.id_gasto and";
			selectWhere += " gasto_aplicacion_ha_riego.id_factura = factura.id and ";
			selectWhere += " factura.id_facturacion = " + idFacturacion;
			selectWhere += " and gasto_aplicacion_ha_riego.id_usuario = " + idUsuario;

			cnb.database.SetSelect(selectCampos);
			cnb.database.SetFrom(selectFrom, "", "");
			cnb.database.SetWhere(selectWhere);
			ArrayList alGastosAplicaHaRiego = cnb.database.EjecutaSelect();
			
			return alGastosAplicaHaRiego;
		}

		// -----------------------------------------------------------------------------------------------------------
		// 15/03/06
		// Funcion para hacer el select de gastos especiales de ha riego por facturacion
		// El idFacturacion ya lleva valor, me lo tendran que pasar hasta aquí
		// -----------------------------------------------------------------------------------------------------------
		[SoapMethod(SoapAction = "uri:FacturacionGastoHaRiegoManager/GetGastosHaRiegoFacturacion")]
		public ArrayList GetGastosHaRiegoFacturacion(int idFacturacion)
		{
			CapaNegocioBase cnb = new CapaNegocioBase();
			// Uses the same joins as the derived table in GetGastosHaRiego, plus the description.
			// It returns one row per applied expense for every user instead of a sum.
			string selectCampos = "gasto_especial_ha_riego.nombre, gasto_especial_ha_riego.id as id_gasto_ha_riego, ";
			selectCampos += "facturacion.id, facturacion.nombre as facturacion, gasto_aplicacion_ha_riego.id_usuario, ";
			selectCampos += "gasto_aplicacion_ha_riego.total as importe ";
			selectCampos += ", gasto_especial_ha_riego.descripcion ";
			string selectFrom = "gasto_especial_ha_riego, facturacion, gasto_aplicacion_ha_riego ";
			string selectWhere = "gasto_especial_ha_riego.id_facturacion = facturacion.id ";
			selectWhere += "and gasto_aplicacion_ha_riego.id_gasto = gasto_especial_ha_riego.id ";
			if(idFacturacion.ToString().Length > 0)
			{
				selectWhere += "and gasto_especial_ha_riego.id_facturacion = "+ idFacturacion;
			}
			else
			{	return null;	}
			
			cnb.database.SetSelect(selectCampos);
			cnb.database.SetFrom(selectFrom, "", "");
			cnb.database.SetWhere(selectWhere);
			ArrayList alGastosHaRiego = cnb.database.EjecutaSelect();
			return alGastosHaRiego;
		}

		// -----------------------------------------------------------------------------------------------------------
		// 21/03/06
		// Funcion para hacer el select de los campos de las superficies y las fechas para los periodos de uso
		// En el caso del cáñon
		// -----------------------------------------------------------------------------------------------------------
		[SoapMethod(SoapAction = "uri:FacturacionGastoHaRiegoManager/GetDetalleGastoHaRiegoUsuarioFacturacion")]
		public ArrayList GetDetalleGastoHaRiegoUsuarioFacturacion(int idGastoAplicacion)
		{
			CapaNegocioBase cnb = new CapaNegocioBase();

			// The whole statement is built here, including SELECT, WHERE, GROUP BY and ORDER BY.
			// It is passed to an EjecutaSelect overload instead of going through the
			// SetSelect/SetFrom/SetWhere path.
			string selectFrom = "SELECT concesion.id, sum(uso_agricola.superficie) AS superficie, concesion.fecha_inicio_uso, concesion.fecha_fin_uso, concesion.id_gasto_ha_riego, linea_hidraulica.nombre AS linea_hidraulica_nombre, punto_hidrante.nombre AS hidrante";
			selectFrom += " FROM concesion, rel_concesion_uso, uso, uso_agricola, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica";
			// The chain runs concession to use, then agricultural use, hydrant, intake, secondary
			// line and hydraulic line. This labels each concession row with the hydrant and line
			// it draws from.
			selectFrom += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_agricola.id_uso AND";
			selectFrom += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
			selectFrom += " secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND secundario_linea.id = secundario_toma.id_secundario_linea AND";
			selectFrom += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND";
			selectFrom += " concesion.id_gasto_ha_riego = " + idGastoAplicacion.ToString();
			// Grouping by concession, dates, line and hydrant sums the surface of all agricultural
			// uses on the same hydrant. For example, uses of 2.5 and 1.5 give 4.
			selectFrom += " GROUP BY concesion.id,concesion.fecha_inicio_uso,concesion.fecha_fin_uso,concesion.id_gasto_ha_riego, linea_hidraulica.nombre, punto_hidrante.nombre";
			// The second half repeats the same chain for uso_precario. UNION drops any row that
			// comes out identical in both halves.
			selectFrom += " UNION ";
			selectFrom += " SELECT concesion.id, sum(uso_precario.superficie) AS superficie, concesion.fecha_inicio_uso, concesion.fecha_fin_uso, concesion.id_gasto_ha_riego, linea_hidraulica.nombre AS linea_hidraulica_nombre, punto_hidrante.nombre AS hidrante";
			selectFrom += " FROM concesion, rel_concesion_uso, uso, uso_precario, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica";
			selectFrom += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_precario.id_uso AND";
			selectFrom += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
			selectFrom += " secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND secundario_linea.id = secundario_toma.id_secundario_linea AND";
			selectFrom += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND";
			selectFrom += " concesion.id_gasto_ha_riego = " + idGastoAplicacion.ToString();
			selectFrom += " GROUP BY concesion.id,concesion.fecha_inicio_uso,concesion.fecha_fin_uso,concesion.id_gasto_ha_riego, linea_hidraulica.nombre, punto_hidrante.nombre";
			// This ORDER BY applies to the combined result, sorting by use start date and then by
			// end date.
			selectFrom += " ORDER BY fecha_inicio_uso, fecha_fin_uso";

			// Names the columns to read back; they match the aliases that both halves of the union
			// produce.
			string selectCampos = "id, superficie, fecha_inicio_uso, fecha_fin_uso, id_gasto_ha_riego, linea_hidraulica_nombre, hidrante";
            ArrayList resultado = cnb.database.EjecutaSelect(selectFrom, selectCampos);
			return resultado;
		}
        /// <summary>
        /// La función establece el número de factura correspondiente al gasto de aplicación de ha riego
        /// </summary>
        /// <param name="idUsuario">El id del usuario</param>
        /// <param name="idGastoAplicacionHaRiego">Id del gasto de aplicación a ha riego</param>
        /// <param name="idFacturacion">Id de la facturación</param>
        /// <param name="numFactura">Número de factura</param>
        /// <returns>El número de la factura asociada al gasto de aplicación</returns>
		[SoapMethod(SoapAction = "uri:FacturacionGastoHaRiegoManager/SetFacturaGastoHaRiego")]
		public int SetFacturaGastoHaRiego(int idUsuario, int idGastoAplicacionHaRiego, int idFacturacion, int numFactura)  
		{
			_logger.Info("Entro en SetFacturaGastoHaRiego");
			_logger.Debug("Voy a cargar el gasto aplicacion ha riego con id " + idGastoAplicacionHaRiego.ToString());
            GastoAplicacionHaRiego gastoHaRiego = new GastoAplicacionHaRiego();
			// The expense is loaded before any invoice work because its total is added to the
			// invoice below.
			gastoHaRiego.LoadGastoAplicacionHaRiego(idGastoAplicacionHaRiego);
			int numeroFactura = 0; // se utilizará para devolver el número de factura

			_logger.Debug("Recuperado el registro a facturar de gasto ha riego");

			Factura auxFactura = new Factura();
			_logger.Debug("Busco factura Usuario");

			// buscar factura usuario y facturacion
            if (!auxFactura.LoadFactura(idUsuario, idFacturacion))
            {
                // No invoice exists yet for this user and billing run, so a new one is started
                // with zero amounts and the given number.
                _logger.Debug("El usuario no tiene factura");
                auxFactura.SetUsuario(idUsuario);
                auxFactura.SetFacturacion(idFacturacion);
                auxFactura.SetImporteGasto(0);
                auxFactura.SetTotalFactura(0);
                auxFactura.SetNumero(numFactura);
                auxFactura.SetConsumoTotal(0);
                auxFactura.SetImporteConsumo(0);
                // numeroFactura receives the passed number only in this branch.
                numeroFactura = numFactura;
                _logger.Debug("Guardo la Factura Provisional para tener idFactura");

                // Saved at this point so the invoice has an id before the expense is linked to it.
                auxFactura.SaveFactura();
                _logger.Debug("Factura con ID " + auxFactura.GetId());
            }
			_logger.Debug("Recorrer cada Gasto Especial Aplicado");
			// Both invoice amounts grow by the expense total. For example, an invoice total of 100
			// and an expense amount of 40, with an expense total of 25, become 125 and 65.
			double totalFactura = (double) auxFactura.GetTotalFactura();
			double importeGasto = (double) auxFactura.GetImporteGasto();
			totalFactura += (double) gastoHaRiego.GetTotal();
			importeGasto += (double) gastoHaRiego.GetTotal();

			_logger.Debug("Actualizo el gasto aplicacion IdFactura");
			// Links the application row to the invoice, which is what later lets
			// GetGastosAplicacionPorGastoHaRiego find it through factura.
			gastoHaRiego.SetIdFactura(auxFactura.GetId());

			_logger.Debug("Grabo el gasto aplicacion de usuario");

            // When the invoice carries a transaction number, the expense save is given the same
            // number.
            if(auxFactura.GetNumTransaccion() != null)
                gastoHaRiego.SetNumTransaccion(auxFactura.GetNumTransaccion());
			gastoHaRiego.SaveGastoAplicacionHaRiego();
			// finalmente grabar la factura con los totales
			_logger.Debug("actualizar factura");
			// The new totals are written back only after the expense has been saved, and they are
			// persisted by the second SaveFactura.
			auxFactura.SetImporteGasto(importeGasto);
			auxFactura.SetTotalFactura(totalFactura);

			_logger.Debug("grabo la factura antes de finalizar");
			if(auxFactura.SaveFactura())
			{
				if(auxFactura.GetNumTransaccion() != null)
                {
					// The invoice's transaction is executed only after the invoice save has
					// succeeded.
					auxFactura.EjecutaTransaccion(auxFactura.GetNumTransaccion());
                }
                // Returns the invoice number to the caller; -1 below means the final SaveFactura
                // returned false.
                return numeroFactura;
			}
			else // error no grabó la factura
				return -1;
		}

	
		#endregion
	}
}
