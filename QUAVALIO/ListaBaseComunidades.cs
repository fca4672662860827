/*
 * Lists community records (id and nombre from the comunidad table) in the bases database: the
 * constructor sets up the inherited list query, and LoadBaseComunidadesDesplegable returns a
 * filtered, ordered ArrayList for drop-downs.
 */
namespace QUAVALIO
{
    using System.Collections;

    public class ListaBaseComunidades : ListaPadre
    {
        public ListaBaseComunidades()
        {
            // The connection and the active database are both set to bases before the query parts
            // are configured.
            base.ConexionBD("bases");
            base.SetBaseDatosActiva("bases");
            string select = "id, nombre";
            string from = "comunidad";
            const_lista.SetSelect(select);
            const_lista.SetFrom(from, "", "");
            const_lista.SetMetodo("LoadBaseComunidad");
            const_lista.SetClase("BaseComunidad");
            const_lista.SetLibreria("BaseComunidad.dll");
        }

        public ArrayList LoadBaseComunidadesDesplegable(string where)
        {
            string select = "id, nombre";
            string from = "comunidad";
            // The sort order is read from BaseComunidad_conf.xml, not passed in by the caller.
            string strOrdenLista = Utilidades.GetOrdenLista("BaseComunidad_conf.xml");
            ArrayList arrlistare = base.GenerarListaArray(select, from, where, strOrdenLista);
            return arrlistare;
        }
    }
}
