/*
 * Queries the consumo_uso_contador table through const_lista and returns the results as a typed
 * ConsumoUsoContador array. The constructor sets the columns, the table, and the method, class and
 * library names that const_lista uses for the later load.
 */
using System;

namespace QUAVALIO
{
	public class ListaConsumoUsoContador : ListaPadre
	{
		public ListaConsumoUsoContador ()
		{
			SetSelect("fecha_fin, fecha_inicio, id_consumo_total_lecturas_contador, id_factura, id_uso, volumen_consumo, consumo_uso_contador.id");
			
			SetFrom("consumo_uso_contador","","");
			
			const_lista.SetMetodo("LoadConsumoUsoContador");
			const_lista.SetClase("ConsumoUsoContador");
			const_lista.SetLibreria("ConsumoUsoContador.dll");
		}
		public ConsumoUsoContador[] LoadConsumoUsoContador()
		{
			ConsumoUsoContador[] Listado = new ConsumoUsoContador[0];
			object[] Salida = new object[0];
			try {
				Salida = const_lista.GetLista ();
			} catch (Exception e) {
				Console.WriteLine(e.Message);
				err.SetCodigo("ListaConsumoUsoContador-LoadConsumoUsoContador-1");
				return null;
			}
			if (Salida.Length > 0) {
				Listado = new ConsumoUsoContador[Salida.Length];
				for (int i = 0; i < Salida.Length; i++) {Listado[i] = (ConsumoUsoContador)Salida[i];}
				return Listado;
			} else {
				// An empty result also returns null, not an empty array, so only the error code
				// tells the two apart: -2 for no rows, -1 for an exception.
				err.SetCodigo("ListaConsumoUsoContador-LoadConsumoUsoContador-2");
				return null;
			}
		}
	}
}
