using System;
using System.Collections;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
	/// <summary>
	/// The SOAP namespace and each method's SoapAction form part of the remote contract, so clients
	/// depend on these exact strings.
	/// </summary>
	[SoapType(XmlNamespace = "uri:FacturacionGastoDerramaManager")]
	public class FacturacionGastoDerramaManager : MarshalByRefObject
	{
		#region Métodos públicos

		/// <summary>
		/// Devuelve todos los gastos especiales derrama sin facturar.
		/// </summary>
		/// <returns>ArrayList con los registros.</returns>
		[SoapMethod(SoapAction = "uri:FacturacionGastoDerramaManager/GetGastosDerramasSinFacturar")]
		public ArrayList GetGastosDerramasSinFacturar()
		{
			// Each call builds its own CapaNegocioBase, so select, from and where settings are
			// never shared between remote calls.
			CapaNegocioBase capaNegocioBase = new CapaNegocioBase();

			// Metemos la descripción 
			capaNegocioBase.database.SetSelect("id, nombre, cuenta_contabilidad, descripcion");

			capaNegocioBase.database.SetFrom("gasto_especial_consumo", "", "");

			// A levy expense counts as unbilled while it has no billing run assigned.
			capaNegocioBase.database.SetWhere("id_facturacion is null");
			ArrayList resultado = capaNegocioBase.database.EjecutaSelect();

			return resultado;
		}

		/// <summary>
		/// NOTA: funcion modicada para incluir el GASTO APLICACION CONSUMO asociado.
		/// 
		/// Devuelve todos los gastos a aplicar por gasto especial derrama.
		/// En función del parámetro idFacturacion indica qué gastos de dicha facturación se quieren mostrar,
		/// y en función del parámetro idUsuario muestra los gastos de dicho usuario.
		/// </summary>
		/// <param name="idFacturacion">Int con la facturación a mostrar los gastos.</param>
		/// <param name="idUsuario">Int con el usuario a mostrar los gastos.</param>
		/// <returns>ArrayList con los registros.</returns>
		[SoapMethod(SoapAction = "uri:FacturacionGastoDerramaManager/GetGastosEspecialesDerramaConsumo")]
		public ArrayList GetGastosEspecialesDerramaConsumo(int idFacturacion, int idUsuario)
		{
			CapaNegocioBase capaNegocioBase = new CapaNegocioBase();

			// The query returns one row holding one summed value. Under standard SQL, sum over no
			// matching lines gives null rather than zero.
			string select = "sum(importe) ";

			// This FROM text opens a derived table and leaves it unclosed. The WHERE text built
			// below closes it with ") as resul", so the outer sum(importe) adds up this member's
			// consumption totals for the billing run. Both strings must be built and set together,
			// in this order.
			string from = "( select gasto_especial_consumo.nombre, gasto_especial_consumo.id as id_gasto_especial_consumo, ";
			from += " gasto_aplicacion_consumo.total as importe, gasto_especial_consumo.id_facturacion, gasto_aplicacion_consumo.id_usuario ";
			from += " from gasto_especial_consumo, tramo_consumo_derrama, gasto_aplicacion_consumo ";

			string where = " gasto_especial_consumo.id = tramo_consumo_derrama.id_gasto_especial_consumo ";
			where += "and tramo_consumo_derrama.id = gasto_aplicacion_consumo.id_tramo_consumo_derrama ";

			// Si el parametro idFacturacion no viene vacio.
			if (idFacturacion.ToString().Length > 0)
			{
				where += " and gasto_especial_consumo.id_facturacion = " + idFacturacion;
			}
			else
			{
				return null;
			}

			// Si el parametro idUsuario no viene vacio.
			if (idUsuario.ToString().Length > 0)
			{
				where += " and gasto_aplicacion_consumo.id_usuario = " + idUsuario;
			}
			else
			{
				return null;
			}

			where += " ) as resul";

			capaNegocioBase.database.SetSelect(select);

			capaNegocioBase.database.SetFrom(from, "", "");

			capaNegocioBase.database.SetWhere(where);

			ArrayList resultado = capaNegocioBase.database.EjecutaSelect();

			return resultado;
		}

		/// <summary>
		/// Devuelve todos los gastos a aplicar por Gatos derrama Consumo.
		/// En función del parámetro idFacturacion indica qué gastos de dicha facturación se quieren mostrar,
		/// y en función del parámetro idUsuario muestra los gastos de dicho usuario.
		/// </summary>
		/// <param name="idFacturacion">Int con la facturación a mostrar los gastos.</param>
		/// <param name="idUsuario">Int con el usuario a mostrar los gastos.</param>
		/// <returns>ArrayList con los registros.</returns>
		[SoapMethod(SoapAction = "uri:FacturacionGastoDerramaManager/GetGastosAplicacionPorGastoDerramaConsumo")]
		public ArrayList GetGastosAplicacionPorGastoDerramaConsumo(int idFacturacion, int idUsuario)
		{
			CapaNegocioBase capaNegocioBase = new CapaNegocioBase();

			// Incluimos el campo tipo_gasto en la SELECT.

			string select = "gasto_especial_consumo.id as id_gasto_especial_consumo, tramo_consumo_derrama.id as id_tramo_consumo_derrama, gasto_aplicacion_consumo.id as id_gasto_aplicacion_consumo, ";
			// Each row joins a levy expense to one of its consumption bands and to the member's
			// applied line for that band. An expense with several bands therefore yields several
			// rows.
			select += " gasto_especial_consumo.nombre, gasto_aplicacion_consumo.hectareas_totales_m3, gasto_aplicacion_consumo.hectareas, gasto_aplicacion_consumo.consumo, ";
			select += " tramo_consumo_derrama.precio, tramo_consumo_derrama.tipo_gasto, tramo_consumo_derrama.limite_inferior, ";
			select += " tramo_consumo_derrama.limite_superior, gasto_aplicacion_consumo.total, tramo_consumo_derrama.tipo_precio, gasto_especial_consumo.fecha_inicio, gasto_especial_consumo.fecha_fin,";
			select += " gasto_especial_consumo.tipo_consumo,gasto_especial_consumo.filtrounidades";

			string from = "gasto_especial_consumo, tramo_consumo_derrama, gasto_aplicacion_consumo";

			string where = "gasto_especial_consumo.id = tramo_consumo_derrama.id_gasto_especial_consumo ";
			where += " and tramo_consumo_derrama.id = gasto_aplicacion_consumo.id_tramo_consumo_derrama ";

			where += " and gasto_especial_consumo.id_facturacion = " + idFacturacion;
			where += " and gasto_aplicacion_consumo.id_usuario = " + idUsuario;

			// Ordering by expense id keeps the band rows of one expense next to each other for the
			// caller.
			string orderBy = " gasto_especial_consumo.id";

			capaNegocioBase.database.SetSelect(select);

			capaNegocioBase.database.SetFrom(from, "", "");

			capaNegocioBase.database.SetWhere(where);

			capaNegocioBase.database.SetOrderBy(orderBy);

			ArrayList resultado = capaNegocioBase.database.EjecutaSelect();

			return resultado;
		}

		/// <summary>
		/// Devuelve todos los gastos de consumo  por facturación.
		/// </summary>
		/// <param name="idFacturacion">Int con la facturación a mostrar los gastos.</param>
		/// <returns>ArrayList con los registros.
		/// </returns>
		[SoapMethod(SoapAction = "uri:FacturacionGastoDerramaManager/GetGastosDerramaFacturacion")]
		public ArrayList GetGastosDerramaFacturacion(int idFacturacion)
		{
			CapaNegocioBase capaNegocioBase = new CapaNegocioBase();

			// Only the expenses tied to this billing run are returned, with no band or member
			// detail.
			string select = "nombre, descripcion, id";

			string from = "gasto_especial_consumo";

			string where = "";

			// Si el parametro idFacturacion no viene vacio.
			if (idFacturacion.ToString().Length > 0)
			{
				where = "gasto_especial_consumo.id_facturacion = " + idFacturacion;
			}
			else
			{
				return null;
			}

			capaNegocioBase.database.SetSelect(select);

			capaNegocioBase.database.SetFrom(from, "", "");

			capaNegocioBase.database.SetWhere(where);

			ArrayList resultado = capaNegocioBase.database.EjecutaSelect();

			return resultado;
		}

		#endregion
	}
}
