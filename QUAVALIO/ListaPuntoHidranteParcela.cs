/*
 * Builds a query over the rel_hidrante_parcela table that selects distinct hydrant-parcel link ids
 * ordered by idparcela, and turns the fetched rows into a typed array. The constructor sets up
 * const_lista before LoadPuntosHidrantesParcela calls GetLista on it. Loading returns null and
 * sets an error code in err both when fetching throws and when no rows come back.
 */
using System;

namespace QUAVALIO
{
    /*Esta clase vendría a ser el equivalente a una classe tabla de la base de datos o a un datagrid
     * Hereda de "ListaPadre" que proporcina los metados más comunes del datagrid
     */
    public class ListaPuntoHidranteParcela : ListaPadre
    {
      private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("ListaPuntoHidranteParcela");
        public ListaPuntoHidranteParcela()
        {
            _logger.Info("constructor de Lista Punto Hidrante Parcela");
            // distinct drops repeated rows, so each hydrant-parcel link appears once.
            SetSelect("distinct idhidranteparcela, idpuntohidrante, idparcela");
            SetFrom("rel_hidrante_parcela", "", "");
            const_lista.SetMetodo("LoadPuntoHidranteParcela");
            const_lista.SetClase("PuntoHidranteParcela");
            const_lista.SetLibreria("PuntoHidranteParcela.dll");
            SetOrderBy("idparcela");
            _logger.Info("Fin constructor de Lista Punto Hidrante Parcela");
        }

        /*Metodo que devuelve el vector de tipo PuntoHidranteParcela
         * 
         * */
        public PuntoHidranteParcela[] LoadPuntosHidrantesParcela()
        {
            _logger.Info("Load Puntos Hidrantes Parcela Inicializo vectores");
            PuntoHidranteParcela[] pv_ret = new PuntoHidranteParcela[0];
            object[] ov_pventa= new object[0];
            try
            {
                _logger.Info("Recupero la Lista");
                ov_pventa = const_lista.GetLista();
                _logger.Info("Fin de recuperar la Lista");
            }
            catch (Exception ex)
            {
                // The two error codes let callers tell a failed fetch (suffix 1) from an empty
                // result (suffix 2).
                _logger.Info("error" + ex);
                err.SetCodigo("ListaPuntoHidranteParcela-LoadPuntosHidrantesParcela-1");
                return null;
            }

            if (ov_pventa.Length > 0)
            {
                _logger.Info("Resultado mayor que 0");
                pv_ret = new PuntoHidranteParcela[ov_pventa.Length];

                _logger.Info("Pasando resultado");

                for (int pv_a = 0; pv_a < ov_pventa.Length; pv_a++)
                {
                    // Each element is cast one by one; an element of another type throws
                    // InvalidCastException, which nothing here catches.
                    pv_ret[pv_a] = ((PuntoHidranteParcela)(ov_pventa[pv_a]));
                }

                _logger.Info("Devuelve vector punto hidrante parcela");
                return pv_ret;
            }
            else
            {
                // Zero rows yield null rather than the empty pv_ret array, so callers must check
                // for null.
                _logger.Info("error de puntos hidrantes");
                err.SetCodigo("ListaPuntoHidranteParcela-LoadPuntosHidrantesParcela-2");
                return null;

            }
        }
    }
}
