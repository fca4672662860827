/*
 * Builds an array of SecundarioToma objects from the secundario_toma rows. The constructor sets
 * the columns, the source and the loader to use, and LoadSecundarioToma then fetches the rows
 * through const_lista. Failures leave a code in the Error object that GetError returns.
 */
using QUAVALIO;


namespace QUAVALIO {
    public class ListaSecundariosToma: ListaPadre {
        private Error err = new Error();

        public Error GetError() {
            return err;
        }

        public ListaSecundariosToma(): base () {
            // Select
            SetSelect("id, id_secundario_linea, nombre_telecontrol");
            // From
            SetFrom("secundario_toma", "", "");

            // Carga de la lista
            const_lista.SetMetodo("LoadSecundarioToma");
            const_lista.SetClase("SecundarioToma");
            const_lista.SetLibreria("SecundarioToma.dll");
        }

        public SecundarioToma[] LoadSecundarioToma() {
            SecundarioToma[] lista_a_devolver = new SecundarioToma[0];
            object[] lista = new object[0];

            try {
                lista = const_lista.GetLista();
            } catch {
                err.SetCodigo("ListaSecundariosToma-LoadSecundarioToma-1");
                // Callers get null rather than an empty array, so they must check for null and
                // read GetError for the cause.
                return null;
            }

            if(lista.Length > 0) {
                lista_a_devolver = new SecundarioToma[lista.Length];
                for(int i = 0; i < lista.Length; i++) {
                    // Each element must be a SecundarioToma; otherwise this cast throws outside
                    // the try block.
                    lista_a_devolver[i] = (SecundarioToma)lista[i];
                }

                return lista_a_devolver;
            } else {
                // An empty result counts as a failure: it returns null with its own error code.
                err.SetCodigo("ListaSecundariosTomas-LoadSecundarioToma-2");
                return null;
            }
        }
    }
}
