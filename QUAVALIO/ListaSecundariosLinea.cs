/*
 * Sets up an inherited list with the columns and table of secundario_linea rows and the method,
 * class and library names kept in const_lista, then turns what GetLista returns into a
 * SecundarioLinea array, or builds an ArrayList keyed on nombre.
 */
namespace QUAVALIO
{
    public class ListaSecundariosLinea : ListaPadre
    {

        public ListaSecundariosLinea()
        {

            this.SetSelect("id, id_elemento_secundario, id_linea_hidraulica, id_material_elemento_red, nombre, orden_linea");
            this.SetFrom("secundario_linea", "", "");
            this.const_lista.SetMetodo("LoadSecundarioLinea");
            this.const_lista.SetClase("SecundarioLinea");
            this.const_lista.SetLibreria("SecundarioLinea.dll");

        }

        public SecundarioLinea[] LoadSecundarioLinea()  
        {
            
                
            SecundarioLinea[] result = new SecundarioLinea[0];
            object[] objs = new object[0];

                try
                {
                    // Any exception here is swallowed: the caller gets null and err holds the code
                    // ending in -1.
                    objs = this.const_lista.GetLista(); 
                }
                catch
                
                {
                    this.err.SetCodigo("ListaSecundariosLinea-LoadSecundarioLinea-1");
                    return null;
                }   

                // An empty result also returns null, with the code ending in -2, so only err tells
                // an empty table from a failed load.
                if (objs.Length > 0)
                {
                    result = new SecundarioLinea[objs.Length];
                    for (int i = 0; i < objs.Length; i++)
                    {
                        // Each element is cast directly, and this cast is outside the try, so a
                        // non-SecundarioLinea object throws InvalidCastException to the caller.
                        result[i] = (SecundarioLinea)objs[i];
                    }
                
                    return result;
                }
                else
                {
                    this.err.SetCodigo("ListaSecundariosLineas-LoadSecundarioLinea-2");
                    return null;
                }
            
        }

        public System.Collections.ArrayList LoadSecundarioLineaDesplegable(string cadenaSelect, string cadenaFrom, string cadenaWhere)
        {

            string codigo = "nombre";

            System.Collections.ArrayList lista = GenerarListaArray(cadenaSelect, cadenaFrom, cadenaWhere, codigo);

            return lista;

        }
    }
}
