namespace QUAVALIO { 
	public class ListaElementosSecundarios: ListaPadre{
        /// <summary>
        /// Sets the columns and table for the query, plus the method, class and library names that
        /// const_lista is given.
        /// </summary>
        public ListaElementosSecundarios() {
            SetSelect("id, tipo, descripcion");
            SetFrom("elemento_secundario", "", "");
            const_lista.SetMetodo("LoadElementoSecundario");
            const_lista.SetClase("ElementoSecundario");
            const_lista.SetLibreria("ElementoSecundario.dll");           
        }

        /// <summary>
        /// Returns null, never an empty array, so callers must check for null; err's code tells a
        /// failed GetLista (suffix -1) from an empty result (suffix -2).
        /// </summary>
        public ElementoSecundario[] LoadElementoSecundario() {
            ElementoSecundario[] misElementosSecundarios = new ElementoSecundario[] { };
            object[] lista = new object[] { };
            try {
                lista = const_lista.GetLista();
            } catch {
                err.SetCodigo("ListaElementosSecundarios-LoadElementoSecundario-1");
                return null;
            }
            if (lista.Length > 0) {
                // The cast sits outside the try, so an item that is not an ElementoSecundario
                // throws to the caller.
                misElementosSecundarios = new ElementoSecundario[lista.Length];
                for (int i = 0; i < lista.Length; i++)
                    misElementosSecundarios[i] = (ElementoSecundario)lista[i];
                return misElementosSecundarios;
            } else {
                err.SetCodigo("ListaElementosSecundarios-LoadElementoSecundario-2");
                return null;
            }
        }
    }
}
