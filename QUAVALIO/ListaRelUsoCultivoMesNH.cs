/*
 * Reads monthly rows tied to a crop use, choosing at construction between the precario table and
 * the agricultural one. The constructor sets the SELECT columns, the FROM table and the loader
 * method, class and library names on const_lista. A later Load call fetches the rows through
 * const_lista.GetLista and copies them into a typed array. The Load method used must match the
 * constructor flag, since each casts every element to its own type.
 */
namespace QUAVALIO
{
    public class ListaRelUsoCultivoMesNH : ListaPadre
    {
        public ListaRelUsoCultivoMesNH(bool precario)
            : base()
        {
            //Inicializamos la sentencia "SELECT"
            if (precario)
            {
                // Both branches select the same seven columns except the crop-use key,
                // id_uso_cultivo_precario here versus id_uso_cultivo below.
                base.SetSelect("id, id_uso_cultivo_precario, id_mes_nh, precipitacion, etc, nhn, nhb");
                base.SetFrom("rel_uso_cultivo_precario_mes_nh", "", "");

                const_lista.SetMetodo("LoadRelUsoCultivoPrecarioMesNH");
                const_lista.SetClase("RelUsoCultivoPrecarioMesNH");
                const_lista.SetLibreria("RelUsoCultivoPrecarioMesNH.dll");

            }
            else
            {
                base.SetSelect("id, id_uso_cultivo, id_mes_nh, precipitacion, etc, nhn, nhb");
                base.SetFrom("rel_uso_cultivo_mes_nh", "", "");

                const_lista.SetMetodo("LoadRelUsoCultivoAgricolaMesNH");
                const_lista.SetClase("RelUsoCultivoAgricolaMesNH");
                const_lista.SetLibreria("RelUsoCultivoAgricolaMesNH.dll");
            }
        }
        /// <summary>
        /// Use after building with precario false. Returns null when GetLista throws, with the code
        /// set in err; an empty result gives a zero-length array, not null.
        /// </summary>
        public RelUsoCultivoAgricolaMesNH[] LoadRelUsoCultivoMesNH()
        {
            RelUsoCultivoAgricolaMesNH[] lista_retorno = new RelUsoCultivoAgricolaMesNH[0];
            object[] lista;
            try
            {
                lista = const_lista.GetLista();
            }
            catch
            {
                err.SetCodigo("ListaUsoCultivo-LoadUsoCultivo-1");
                return null;
            }
            if (lista.Length > 0)
            {
                lista_retorno = new RelUsoCultivoAgricolaMesNH[lista.Length];
                for (int n = 0; n < lista.Length; n++)
                {
                    // Throws InvalidCastException if an element is not a
                    // RelUsoCultivoAgricolaMesNH.
                    lista_retorno[n] = (RelUsoCultivoAgricolaMesNH)lista[n];
                }
            }
            return lista_retorno;
        }
        /// <summary>
        /// Counterpart for instances built with precario true, with the same null and empty-array
        /// handling.
        /// </summary>
        public RelUsoCultivoPrecarioMesNH[] LoadRelUsoCultivoPrecarioMesNH()
        {
            RelUsoCultivoPrecarioMesNH[] lista_retorno = new RelUsoCultivoPrecarioMesNH[0];
            object[] lista;
            try
            {
                lista = const_lista.GetLista();
            }
            catch
            {
                err.SetCodigo("ListaUsoCultivo-LoadUsoCultivo-1");
                return null;
            }
            if (lista.Length > 0)
            {
                lista_retorno = new RelUsoCultivoPrecarioMesNH[lista.Length];
                for (int n = 0; n < lista.Length; n++)
                {
                    lista_retorno[n] = (RelUsoCultivoPrecarioMesNH)lista[n];
                }
            }
            return lista_retorno;
        }
    }
}
