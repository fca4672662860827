/*
 * Builds a query over the monthly kc columns of kc_mes_general and casts the objects it returns
 * into a KcMesGeneral array, returning null with an error code on failure or no rows.
 */
using QUAVALIO;

namespace QUAVALIO
{
    public class ListaKcMesGeneral : ListaPadre
    {
        public ListaKcMesGeneral()
        {
            SetSelect("id_rel_zona_regadio_cultivo, kc1, kc2, kc3, kc4, kc5, kc6, kc7, kc8, kc9, kc10, kc11, kc12");
            SetFrom("kc_mes_general", "", "");
            // Names the loader method, class and library on const_lista, next to the query set
            // above.
            const_lista.SetMetodo("LoadKcMesGeneral");
            const_lista.SetClase("KcMesGeneral");
            const_lista.SetLibreria("KcMesGeneral.dll");
        }
        public KcMesGeneral[] LoadKcMesGeneral()
        {
           KcMesGeneral[] lista = new KcMesGeneral[0];

            object[] objeto = new object[0];
            try{ 
               objeto = const_lista.GetLista();
             }
           catch {
                    err.SetCodigo("ListaKcMesGeneral-LoadKcMesGeneral-1");
                    return null;
                 }
            // Callers never get an empty array: an exception or zero rows both return null, told
            // apart only by the error code suffix 1 or 2.
            if (objeto.Length > 0)
            {
                lista = new KcMesGeneral[objeto.Length];
                for (int x = 0; x < objeto.Length; x++)
                {
                    // This cast is outside the try, so a wrongly typed element throws
                    // InvalidCastException instead of returning null.
                    lista[x] = (KcMesGeneral)objeto[x];
                }
                return lista;
            }
            else
            {
                err.SetCodigo("ListaKcMesGeneral-LoadKcMesGeneral-2");
                return null;
            }
        }
     }
}
