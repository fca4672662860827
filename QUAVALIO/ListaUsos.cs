namespace QUAVALIO {
    public class ListaUsos : ListaPadre {	//Interfaz para el usuario final. Es la unica clase de ListaUso que debe ser vista.

	public ListaUsos () {	//CONSTRUCTOR ListaUsos
            //campos que se cargaran en la lista
            const string select = "id, id_parcela, id_punto_hidrante, id_usuario_agua, id_usuario_arrendatario, id_usuario_gastos, tipo, fecha_alta, fecha_baja";
            const string from = "uso";
            //set lista
            SetSelect (select);
            SetFrom (from, "", "");
            // The list calls method LoadUso of class Uso in Uso.dll, so these names must match
            // that library.
            const_lista.SetMetodo ("LoadUso");
            const_lista.SetClase ("Uso");
            const_lista.SetLibreria ("Uso.dll");
	}


        /// <summary>
        /// Returns null only when fetching the list throws, after setting error code
        /// "ListaUsos-LoadUso-1"; an empty result gives a zero-length array instead, so callers
        /// must tell null apart from empty.
        /// </summary>
        public Uso [] LoadUso () {
	    Uso [] ListaUsos = new Uso [0];
            object [] Lista;
            try {
		Lista = const_lista.GetLista ();
            } catch {
                err.SetCodigo ("ListaUsos-LoadUso-1"); return null;
            }
            if (Lista.Length > 0) {
		//se da tamaño al array
                ListaUsos = new Uso [Lista.Length];
                // Each element is cast to Uso; an element of another type throws
                // InvalidCastException, which is not caught here.
                for (int i=0; i < Lista.Length; i++)
                        ListaUsos [i] = (Uso) Lista [i];
            }
            return ListaUsos;
        }
    }
}
