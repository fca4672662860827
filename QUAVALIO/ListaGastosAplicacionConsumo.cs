/*
 * Builds a typed array of expense records from the gasto_aplicacion_consumo table. The constructor
 * sets the columns, table and loader method, class and library names on const_lista;
 * LoadGastoAplicacionConsumo then fetches generic objects and casts each one.
 */
namespace QUAVALIO
{
	using System;

	public class ListaGastosAplicacionConsumo : ListaPadre
	{
		public ListaGastosAplicacionConsumo()
		{
			this.SetSelect("id, concepto, descripcion, consumo, precio_m3, total, id_factura, id_usuario, id_tramo_consumo_derrama, hectareas, hectareas_totales_m3");
			this.SetFrom("gasto_aplicacion_consumo","","");

			this.const_lista.SetMetodo("LoadGastoAplicacionConsumo");
			this.const_lista.SetClase("GastoAplicacionConsumo");
			this.const_lista.SetLibreria("GastoAplicacionConsumo.dll");
		}//fin constructor

		public QUAVALIO.GastoAplicacionConsumo[] LoadGastoAplicacionConsumo()
		{
			GastoAplicacionConsumo[] g_gastoAplicacion = new GastoAplicacionConsumo[0];
			Object [] objeto = new Object[0];

			try
			{
				objeto = this.const_lista.GetLista();
			}
			catch
			{
				this.err.SetCodigo("ListaGastosAplicacionConsumo-LoadGastoAplicacionConsumo-1");
				return null;
			}
			if(objeto.Length > 0)
			{
				g_gastoAplicacion = new QUAVALIO.GastoAplicacionConsumo[objeto.Length];

				for(int i =0; i < objeto.Length; i++)
				{
					// Only GetLista sits inside the try, so a failed cast here throws to the
					// caller.
					g_gastoAplicacion[i] = (QUAVALIO.GastoAplicacionConsumo) objeto[i];
				}//fin for

				return g_gastoAplicacion;
			}
			else
			{
				// Empty results return null with their own error code, so callers never get an
				// empty array.
				this.err.SetCodigo("ListaGastosAplicacionConsumo-LoadGastoAplicacionConsumo-2");
				return null;
			}//fin if length
		}//fin LoadGastoAplicacionConsumo
	}//fin class
}//fin namespace
