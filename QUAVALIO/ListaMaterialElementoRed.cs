/*
 * Turns the object list from const_lista into a typed MaterialElementoRed array, after the
 * constructor sets the query and the method, class and library names.
 */
namespace QUAVALIO
{
    public class ListaMaterialElementoRed : ListaPadre
    {
        public ListaMaterialElementoRed()
        {
            this.SetSelect("id, nombre, descripcion");
            this.SetFrom("material_elemento_red", "", "");
            const_lista.SetMetodo("LoadMaterialElementoRed");
            const_lista.SetClase("MaterialElementoRed");
            const_lista.SetLibreria("MaterialElementoRed.dll");
        }
        public MaterialElementoRed[] LoadMaterialElementoRed()
        {
            MaterialElementoRed []lista = new MaterialElementoRed[0];
            object[] lista_objetos = new object[0];
            try
            {
                lista_objetos = const_lista.GetLista();
            }
            catch
            {
                // Any exception from GetLista is swallowed, so the caller gets only null, with
                // error code -1 recorded in err.
                err.SetCodigo("ListaMaterialElementoRed-LoadMaterialElementoRed-1");
                return null;
            }
            if (lista_objetos.Length > 0)
            {
                lista = new MaterialElementoRed[lista_objetos.Length];
                for (int i = 0; i < lista_objetos.Length; i++)
                {
                    lista[i] = (MaterialElementoRed)lista_objetos[i];
                }
                return lista;
            }
            // An empty result also yields null rather than an empty array, so callers must
            // null-check both cases; code -2 tells them apart.
            err.SetCodigo("ListaMaterialElementoRed-LoadMaterialElementoRed-2");
            return null;
        }
    }
}
