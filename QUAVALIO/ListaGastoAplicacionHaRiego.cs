/*
 * Builds a list query over the gasto_aplicacion_ha_riego table and returns its rows as a typed
 * array. The constructor configures the query and const_lista before LoadGastoAplicacionHaRiego
 * fetches and casts the items.
 */
namespace QUAVALIO
{
	public class ListaGastoAplicacionHaRiego : ListaPadre
	{
		public ListaGastoAplicacionHaRiego()
		{
			SetSelect("gasto_aplicacion_ha_riego.*");
			SetFrom("gasto_aplicacion_ha_riego", "", "");
			// Names this class's own load method, together with the class and library it produces.
			const_lista.SetMetodo("LoadGastoAplicacionHaRiego");
			const_lista.SetClase("GastoAplicacionHaRiego");
			const_lista.SetLibreria("GastoAplicacionHaRiego.dll");
		}

        public GastoAplicacionHaRiego[] LoadGastoAplicacionHaRiego()
        {
            GastoAplicacionHaRiego[] listaGastoAplicacionHaRiego = new GastoAplicacionHaRiego[0];
            object[] listaTmp = new object[0];
            try
            {
                listaTmp = const_lista.GetLista();
            }
            catch
            {
                err.SetCodigo("ListaGastoAplicacionHaRiego-LoadGastoAplicacionHaRiego-1");
                // A failure while fetching records error code suffix 1 and returns null instead of
                // throwing.
                return null;
            }
            if (listaTmp.Length > 0)
            {
                listaGastoAplicacionHaRiego = new GastoAplicacionHaRiego[listaTmp.Length];
                for (int i = 0; i < listaTmp.Length; i++)
                {
                    // Every fetched item must be a GastoAplicacionHaRiego, since this cast runs
                    // outside the try.
                    listaGastoAplicacionHaRiego[i] = (GastoAplicacionHaRiego)listaTmp[i];
                }
                return listaGastoAplicacionHaRiego;
            }
            // An empty result also returns null, with suffix 2, so the initial empty array is
            // never returned.
            err.SetCodigo("ListaGastoAplicacionHaRiego-LoadGastoAplicacionHaRiego-2");
            return null;
        }	
	}
}
