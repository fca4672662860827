/*
 * Reads the zona_che rows through the inherited const_lista, whose columns, source and loader
 * names the constructor sets before LoadZonaCHE runs, and returns them as a ZonaCHE array.
 */
using System;

namespace QUAVALIO
{
    public class ListaZonaCHE : ListaPadre
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ListaZonaCHE()
            : base()
        {
            SetSelect("id, nombre, hora_limite_peticion_cador, hora_limite_renuncia_cador, dias_entrega, dias_renuncia");
            SetFrom("zona_che", "", "");
            const_lista.SetMetodo("LoadZonaCHE");
            const_lista.SetClase("ZonaCHE");
            const_lista.SetLibreria("ZonaCHE.dll");
        }

        /// <summary>
        /// Cargar lista de zonas del CHE
        /// </summary>
        /// <returns>Array de objetos del tipo ZonaCHE</returns>
        public ZonaCHE[] LoadZonaCHE()
        {
            // Starting empty means a query with no rows returns a zero-length array rather than
            // null.
            ZonaCHE[] oZonaCHE = new ZonaCHE[0];

            object[] oList;
            try
            {
                oList = const_lista.GetLista();
            }
            catch
            {
                // Any exception records an error code in err and returns null, so callers must
                // treat null as failure and empty as no rows.
                err.SetCodigo("ListaTipoAgua-LoadTiposAgua-1");
                return null;
            }
            if (oList.Length > 0)
            {
                oZonaCHE = new ZonaCHE[oList.Length];
                // Each element is cast directly, so an element that is not a ZonaCHE throws
                // InvalidCastException.
                for (int i = 0; i < oList.Length; i++)
                    oZonaCHE[i] = (ZonaCHE)oList[i];
            }
            return oZonaCHE;
        }
    }
}
