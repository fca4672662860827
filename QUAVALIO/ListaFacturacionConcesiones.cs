/*
 * Queries rel_concesion_factura and returns its rows as a FacturacionConcesiones array. The
 * constructor configures the inherited const_lista with the columns, table, loader method, class
 * and library, and LoadFacturacionConcesiones then reads const_lista.GetLista and casts each
 * element.
 */
namespace QUAVALIO
{
	public class ListaFacturacionConcesiones : ListaPadre
	{
		
		public ListaFacturacionConcesiones()
		{
			// Aquí el SELECT
		    this.SetSelect("distinct id,tipo_agua,tipo_uso,consumo,precio_agua,id_factura,importe");
			// Que tabla queremos
		    this.SetFrom("rel_concesion_factura", "", "");
			
			const_lista.SetMetodo("LoadFacturacionConcesiones");
			// Aquí la case que queremos instanciar
			const_lista.SetClase("FacturacionConcesiones");
			const_lista.SetLibreria("FacturacionConcesiones.dll");
		}
		// Aquí el método de arranque (Debe ser el mismo que "ListaPadre : SetMetodo()"
		public FacturacionConcesiones[] LoadFacturacionConcesiones()
		{
			FacturacionConcesiones[] result = new FacturacionConcesiones[0];
			object[] list = new object[0];
			
			try
			{
				list = const_lista.GetLista();
			}
			catch
			{
				// Any exception from GetLista records error code suffix 1 and returns null rather
				// than an empty array.
				this.err.SetCodigo("ListaFacturacionConcesiones-LoadFacturacionConcesiones-1");
				
				result = null;
				return result;
			}
			
			// An empty list also returns null, with suffix 2, so callers must check err to tell
			// "no rows" from a failure.
			if (list.Length > 0)
			{
				result = new FacturacionConcesiones[list.Length];

				for (int i=0; i < list.Length; i++)
				{
					// This cast sits outside the try, so an element of another type throws
					// InvalidCastException to the caller.
					result[i] = (FacturacionConcesiones)list[i];
				}
			}
			else
			{
				this.err.SetCodigo("ListaFacturacionConcesiones-LoadFacturacionConcesiones-2");
				
				result = null;
			}
			
			return result;
		}
	}
}
