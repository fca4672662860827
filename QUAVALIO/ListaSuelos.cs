
/*
 * Sets up a query over the suelo table in the constructor, then LoadSuelos runs it through
 * const_lista and casts each returned object to Suelo.
 */
namespace QUAVALIO{
    public class ListaSuelos:ListaPadre
    {
        public ListaSuelos()
        {
            SetSelect("capacidad, crad, nombre, profundidad, punto_marchitez, ro_aparente, salinidad, unidad, vol_elem_gruesos, id");
            SetFrom("suelo","", "");
            const_lista.SetMetodo("LoadSuelo");
            const_lista.SetClase("Suelo");
            const_lista.SetLibreria("Suelo.dll");
            const_lista.SetOrderBy(Utilidades.GetOrdenLista("Suelo_conf.xml"));
        }

        public Suelo[] LoadSuelos(){
          	Suelo[] sueloArray = new Suelo[]{};
					object[] lista = new object[]{};
            try
            {
            	lista = const_lista.GetLista();
            }
            catch{
                err.SetCodigo("ListaSuelos-LoadSuelos-1");
                return null;
            }
            if (lista.Length>0)
            {
                sueloArray = new Suelo[lista.Length];
                for (int i = 0; i < lista.Length; i++)
                {
                    // Any element that is not a Suelo throws InvalidCastException here, outside
                    // the try.
                    sueloArray[i] = (Suelo)lista[i];
                }
            }
            return sueloArray;
        }
    }
}
