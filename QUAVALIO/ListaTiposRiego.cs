using System.Linq;

namespace QUAVALIO
{
    /// <summary>
    /// Lista de los tipos de sistemas de riego
    /// </summary>
    public class ListaTiposRiego : ListaPadre
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ListaTiposRiego()
        {
            string select = "id, riego, descripcion";
            string from = "tipo_riego";

            SetSelect(select);
            SetFrom(from, "", "");
            const_lista.SetMetodo("LoadTipoRiego");
            const_lista.SetClase("TipoRiego");
            const_lista.SetLibreria("TipoRiego.dll");
        }

        /// <summary>
        /// Ejecuta el metodo de ConstructorLista para obtener la lista de tipos de riego
        /// </summary>
        /// <returns>Lista de los objetos TipoRiego</returns>
        public TipoRiego[] LoadTipoRiego()
        {
            // Starts as an empty array, so when the query returns no rows the caller gets a
            // zero-length array rather than null; null is returned only on failure.
            TipoRiego[] lista_tipos = new TipoRiego[] { };

            try
            {
                object[] lista_ob = const_lista.GetLista();
                if (lista_ob.Length > 0)
                {
                    lista_tipos = new TipoRiego[lista_ob.Length];
                    for (int i = 0; i < lista_ob.Length; i++)
                    {
                        // Each element must be a TipoRiego; any other type throws, which the catch
                        // turns into a null return with an error code.
                        lista_tipos[i] = (TipoRiego)lista_ob[i];
                    }
                }

            }
            catch
            {
                // Any exception, including a failing GetLista, is recorded under this code instead
                // of propagating.
                err.SetCodigo("ListaTiposRiego-LoadTipoRiego-1");
                return null;
            }
            return lista_tipos;
        }
    }
}
