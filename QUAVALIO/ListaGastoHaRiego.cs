/*
 * Sets up a ListaPadre query that selects every column of gasto_especial_ha_riego.
 * LoadGastoHaRiego then turns the objects that const_lista.GetLista returns into a typed
 * GastoHaRiego array.
 */
namespace QUAVALIO
{
	// Lista de gastos por hectarea de riego (tabla gasto_especial_ha_riego) para GastoHaRiegoManager.GetLista.
	public class ListaGastoHaRiego : ListaPadre
	{
		public ListaGastoHaRiego()
		{
			SetSelect("gasto_especial_ha_riego.*");
			SetFrom("gasto_especial_ha_riego", "", "");
			const_lista.SetMetodo("LoadGastoHaRiego");
			const_lista.SetClase("GastoHaRiego");
			const_lista.SetLibreria("GastoHaRiego.dll");
		}

		public GastoHaRiego[] LoadGastoHaRiego()
		{
			GastoHaRiego[] listaGastoHaRiego = new GastoHaRiego[0];
			object[] listaTmp = new object[0];
			try
			{
				listaTmp = const_lista.GetLista();
			}
			catch
			{
				err.SetCodigo("ListaGastoHaRiego-LoadGastoHaRiego-1");
				return null;
			}
			if (listaTmp.Length > 0)
			{
				listaGastoHaRiego = new GastoHaRiego[listaTmp.Length];
				for (int i = 0; i < listaTmp.Length; i++)
				{
					// The cast is outside the try, so an element that is not a GastoHaRiego throws
					// instead of setting a code.
					listaGastoHaRiego[i] = (GastoHaRiego)listaTmp[i];
				}
				return listaGastoHaRiego;
			}
			// An empty result returns null, as a failed query does. Only the error code, -2
			// against -1, tells them apart.
			err.SetCodigo("ListaGastoHaRiego-LoadGastoHaRiego-2");
			return null;
		}
	}
}
