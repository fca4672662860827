/*
 * Builds a distinct query over the contador_toma columns and names a loader method, class and
 * library in const_lista, then turns the objects that const_lista.GetLista returns into a typed
 * ContadorToma array.
 */
namespace QUAVALIO
{
	public class ListaContadorToma: ListaPadre
	{

		public ListaContadorToma()
		{
			SetSelect("distinct contador_toma.activo, contador_toma.fecha_baja, contador_toma.fecha_instalacion, contador_toma.id, contador_toma.id_toma, contador_toma.virtual");
			SetFrom("contador_toma","","");
			const_lista.SetMetodo("LoadContadorToma");
			const_lista.SetClase("ContadorToma");
			const_lista.SetLibreria("ContadorToma.dll");
		}

		public ContadorToma[] LoadContadorToma()
		{
			ContadorToma[] consumo = new ContadorToma[0];
			object[] l = new object[0];
			
			try
			{
				l = const_lista.GetLista();
			}
			catch
			{
				// Any exception from GetLista becomes error code -1 and a null result.
				err.SetCodigo("ListaContadorToma-LoadContadorToma-1");
				return null;
			}

			if (l.Length>0)
			{
				consumo = new ContadorToma[l.Length];
				for (int i = 0; i<l.Length; i++)
					consumo[i] = (ContadorToma)l[i];
				return consumo;
			}
			else
			{
				// An empty list also returns null, so callers never get an empty array and can
				// tell it from a failure only by the error code.
				err.SetCodigo("ListaContadorToma-LoadContadorToma-2");
				return null;
			}
		}
	}
}
