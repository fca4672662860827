/*
 * Builds a query over the zona_agroclimatica table and returns its rows as a typed ZonaRegadio
 * array. The constructor must run first, because it sets the columns, the source table, the loader
 * names and the sort order on const_lista. LoadZonasRegadio then fetches the rows and casts them.
 */
using QUAVALIO;

namespace QUAVALIO
{
    /// <Description> Lista de Zonas de Regadío</Description>
    public class ListaZonasRegadio: ListaPadre
    {
        /// <Description> Constructor</Description>
        public ListaZonasRegadio()
        {
            SetSelect("id, nombre, descripcion, tipo, predefinido_en_ador");
            SetFrom("zona_agroclimatica", "", "");
            const_lista.SetMetodo("LoadZonaRegadio");
            const_lista.SetClase("ZonaRegadio");
            const_lista.SetLibreria("ZonaRegadio.dll");
            const_lista.SetOrderBy(Utilidades.GetOrdenLista("ZonaRegadio_conf.xml"));
        }

        /// <Description> Lee las zonas de regadío</Description>
        public ZonaRegadio[] LoadZonasRegadio()
        {
            ZonaRegadio[] var_result = new ZonaRegadio[0];
            object[] vo_zona = new object[0];
            try
            {
                vo_zona = const_lista.GetLista();
            }
            catch
            {
                err.SetCodigo("ListaZonasRegadio-LoadZonasRegadio-1");
                // A failed fetch records an error code and returns null. A fetch with no rows
                // instead returns an empty array.
                return null;
            }
            if (vo_zona.Length > 0)
            {
                var_result = new ZonaRegadio[vo_zona.Length];
                for (int n = 0; n < vo_zona.Length; n++)
                {
                    // The cast sits outside the try block, so an element that is not a ZonaRegadio
                    // throws InvalidCastException to the caller.
                    var_result[n] = (ZonaRegadio)vo_zona[n];
                }
            }
            return var_result;
        }
    }
}
