/*
 * Exposes invoice operations over .NET Remoting with SOAP actions, delegating the work to Factura,
 * ListaFactura and a CapaNegocioBase database object. Every method builds its own fresh objects,
 * so the only field shared between calls is the static logger. Load, save and update return either
 * the Factura or whatever its GetError gives, so a caller must check the runtime type of the
 * returned object. The accounting detail method runs three grouped expense queries for one invoice
 * and concatenates their rows into one list.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting;
namespace QUAVALIO
{
	/// <summary>
	/// Because the class derives from MarshalByRefObject, remote callers work through a proxy and
	/// each method runs in the process that hosts this object.
	/// </summary>
	[System.Runtime.Remoting.Metadata.SoapTypeAttribute(XmlNamespace="uri:FacturaManager")]
	public class FacturaManager : System.MarshalByRefObject
	{
		public FacturaManager()
		{
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturaManager/LoadFactura")]
		public object LoadFactura (int? id)
		{
			Factura factura = new Factura();
			bool resultado =  factura.LoadFactura(id);
			// The return type is object so that one SOAP call can carry either the loaded Factura
			// or the error value.
			if (resultado==true)
				return factura;
			else
				return factura.GetError();
		}
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturaManager/GetTotalUltimaFacturaByUsuario")]
		public double GetTotalUltimaFacturaByUsuario(int idUsuario)
		{
			// Stays 0 when the user has no last invoice, so a caller cannot tell that case apart
			// from an invoice whose total is 0.
			double resultado = 0;
			Factura miFactura=new Factura();
			if(miFactura.LoadUltimaFacturaUsuario(idUsuario)==true)
			{
				resultado=(double)miFactura.GetTotalFactura();
			}
			return resultado;
		}
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturaManager/GetNumeroUltimaFacturaByUsuario")]
		public string GetNumeroUltimaFacturaByUsuario(int idUsuario)
		{
			// Stays empty when no last invoice loads for the user.
			string resultado = "";
			Factura miFactura=new Factura();
			if(miFactura.LoadUltimaFacturaUsuario(idUsuario)==true)
			{
				resultado=miFactura.GetNumero().ToString();
			}
			return resultado;
		}
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturaManager/SaveFactura")]
		public object SaveFactura(double importeConsumo, double consumoTotal, double importeGasto, double totalFactura,
			int numero, int idUsuario, int idFacturacion)
		{
			Factura factura = new Factura();
			// The && chain stops at the first setter that returns false, so if SetNumero fails,
			// SetUsuario and SetFacturacion are not called and GetError is returned without
			// saving.
			bool resultado = 
				factura.SetImporteConsumo(importeConsumo) &&
				factura.SetConsumoTotal(consumoTotal) &&
				factura.SetImporteGasto(importeGasto) &&
				factura.SetTotalFactura(totalFactura) &&
				factura.SetNumero(numero) &&
				factura.SetUsuario(idUsuario) &&
				factura.SetFacturacion(idFacturacion);

			if (resultado==true)
				resultado=factura.SaveFactura();
			if (resultado==true)
				return factura;
			else
				return factura.GetError();
		}
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturaManager/UpdateFactura")]
		public object UpdateFactura(int id, double importeConsumo, double consumoTotal, double importeGasto, double totalFactura,
			int numero, int idUsuario, int idFacturacion)
		{
			Factura factura = new Factura();
			// LoadFactura comes first in the chain, so an id that fails to load skips every setter
			// and the save.
			bool resultado = factura.LoadFactura(id) &&
				factura.SetImporteConsumo(importeConsumo) &&
				factura.SetConsumoTotal(consumoTotal) &&
				factura.SetImporteGasto(importeGasto) &&
				factura.SetTotalFactura(totalFactura) &&
				factura.SetNumero(numero) &&
				factura.SetUsuario(idUsuario) &&
				factura.SetFacturacion(idFacturacion);
			
			if (resultado==true)
				resultado=factura.SaveFactura();
			if (resultado==true)
				return factura;
			else
				return factura.GetError();
		}
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturaManager/DeleteFactura")]	
		public bool DeleteFactura (int id)
		{
			Factura factura = new Factura();
			// An invoice that cannot be loaded reports false without attempting a delete.
			if (factura.LoadFactura(id)==true)
				return factura.DeleteFactura();
			else
				return false;
		}
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturaManager/GetLista")]	
		public Factura[] GetLista (string where)
		{
			ListaFactura lista = new ListaFactura();
			// An empty string leaves the list without a filter, so every row the default select
			// returns is loaded.
			if (where.Length>0)
				lista.SetWhere(where);
			// The select must run before LoadFactura turns its results into the Factura array.
			lista.EjecutaSelect();
			Factura[] facturas = lista.LoadFactura();
			return facturas;
		}
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturaManager/GetUltimoNumeroFactura")]	
		public int GetUltimoNumeroFactura ()
		{
			Factura factura = new Factura();
			return factura.GetUltimoNumeroFactura();
		}
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturaManager/EjecutaTransaccion")]
		public bool EjecutaTransaccion(int idFactura, int numTransaccion)
		{
			Factura factura = new Factura();
			// The invoice is loaded before the numbered transaction runs on the same object.
			factura .LoadFactura(idFactura);
			return factura.EjecutaTransaccion(numTransaccion);
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturaManager/GetDetalleGastosFacturaContabilidad")]
		public object GetDetalleGastosFacturaContabilidad(int idFactura, int idUsuario)
		{
			_logger.Info("Entro en GetDetalleGastosFacturaContbilidad");			
			CapaNegocioBase cbase=new CapaNegocioBase();
			// Appended to all three where clauses below, which is why it begins with AND and
			// narrows each query to this one invoice.
			string whereIdFactura=" AND factura.id = "+idFactura.ToString();


			// Llamada para Gastos Especiales
			//Gastos Especiales
			string strSelect="factura.id, gasto_especial.cuenta_contabilidad, sum(gasto_aplicacion.total_gasto)";

			string strFrom="factura,gasto_aplicacion,gasto_especial";
			string strWhere= "factura.id = gasto_aplicacion.id_factura AND gasto_aplicacion.id_gasto_especial = gasto_especial.id";


			string strGroupBy="factura.id,gasto_especial.cuenta_contabilidad";

			// The same database object serves all three queries, so each query sets select, from,
			// where and group by again before EjecutaSelect.
			cbase.database.SetSelect(strSelect);
			cbase.database.SetFrom(strFrom, "", "");
			cbase.database.SetWhere(strWhere+whereIdFactura);
			cbase.database.SetGroupBy(strGroupBy);
			ArrayList listaGastosEspeciales=cbase.database.EjecutaSelect();
			_logger.Debug("Recuperados gastos especiales");
		
			strSelect="factura.id, gasto_especial_usuario.cuenta_contabilidad, sum(gasto_aplicacion_usuario.total)";

			strFrom="factura,gasto_aplicacion_usuario,gasto_especial_usuario";
			strWhere= "factura.id = gasto_aplicacion_usuario.id_factura AND gasto_aplicacion_usuario.id_gasto_especial_usuario = gasto_especial_usuario.id";

			strGroupBy="factura.id, gasto_especial_usuario.cuenta_contabilidad";

			cbase.database.SetSelect(strSelect);
			cbase.database.SetFrom(strFrom, "", "");
			cbase.database.SetWhere(strWhere+whereIdFactura);
			cbase.database.SetGroupBy(strGroupBy);
			ArrayList listaGastosEspecialesUsuario=cbase.database.EjecutaSelect();
			_logger.Debug("Recuperados gastos especiales de usuario");
			strSelect="factura.id, gasto_especial_consumo.cuenta_contabilidad, sum(gasto_aplicacion_consumo.total)";

			strFrom="factura,gasto_aplicacion_consumo,gasto_especial_consumo,tramo_consumo_derrama";
			// Consumption expenses join to the invoice through id_facturacion rather than the
			// invoice id, so the extra id_usuario condition limits the sums to this user's
			// consumption.
			strWhere= "factura.id_facturacion = gasto_especial_consumo.id_facturacion AND gasto_especial_consumo.id = tramo_consumo_derrama.id_gasto_especial_consumo AND tramo_consumo_derrama.id = gasto_aplicacion_consumo.id_tramo_consumo_derrama";
			strWhere+=" AND gasto_aplicacion_consumo.id_usuario = "+idUsuario.ToString();
			strGroupBy="factura.id,gasto_especial_consumo.cuenta_contabilidad";

			cbase.database.SetSelect(strSelect);
			cbase.database.SetFrom(strFrom, "", "");
			cbase.database.SetWhere(strWhere+whereIdFactura);
			cbase.database.SetGroupBy(strGroupBy);
			ArrayList listaGastosEspecialesConsumo=cbase.database.EjecutaSelect();
			_logger.Debug("Recuperados gastos especiales de consumo");

			// Rows keep the query order: special expenses first, then the user's special expenses,
			// then consumption expenses.
			ArrayList Listado=new ArrayList();
			Listado.AddRange(listaGastosEspeciales);
			Listado.AddRange(listaGastosEspecialesUsuario);
			Listado.AddRange(listaGastosEspecialesConsumo);
			_logger.Debug("Integrados para enviarlos en la respuesta");
			return Listado;
		}

		/// <summary>
		/// Establece la factura como enviada por correo electrónico
		/// </summary>
		/// <param name="idFactura">Identificador de factura</param>
		/// <returns>true si transaccion correcta, false si falla</returns>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:FacturaManager/SetEnviadaPorEmail")]
		public bool SetEnviadaPorEmail(int idFactura)
		{
			// The invoice id is concatenated straight into the where text of the update.
			string where="factura.id = " + idFactura.ToString();
			CapaNegocioBase cbase=new CapaNegocioBase();
			cbase.database.SetUpdate("factura");
			cbase.database.SetModificaciones("enviada_email = true");
			cbase.database.SetWhere(where);
			// Only -1 counts as failure, so an update that returns any other count, including 0,
			// still returns true.
			if (cbase.database.EjecutaUpdate()==-1)
				return false;
			return true;
		}
		/// <summary>
		/// Static, so every FacturaManager instance writes through the same "FacturaManager"
		/// logger.
		/// </summary>
		private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("FacturaManager");
	}
}
