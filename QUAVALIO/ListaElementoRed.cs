namespace QUAVALIO{
	public class ListaElementoRed : ListaPadre {
		public ListaElementoRed() {
			// Selects id, tipo and descripcion from elemento_red_hidraulica, and names the method,
			// class and library const_lista is given for building each item.
			SetSelect("id, tipo, descripcion");
			SetFrom("elemento_red_hidraulica", "", "");
			const_lista.SetMetodo("LoadElementoRed");
			const_lista.SetClase("ElementoRed");
			const_lista.SetLibreria("ElementoRed.dll");
		}
		public ElementoRed[] LoadElementosRed() {
			ElementoRed[] lista_elem = new ElementoRed[0];
			object[] new_lista = new object [0];
			try{
				new_lista = const_lista.GetLista();}
			catch {
				err.SetCodigo("ListaElementosRed-LoadElementosRed-1");
				return null;}	
				
			// An empty result is treated as an error: code 2 and null, not an empty array.
			if(new_lista.Length>0) {
				lista_elem = new ElementoRed[new_lista.Length];
				for(int i=0;i<new_lista.Length;i++) {
                    lista_elem[i] = (ElementoRed)new_lista[i];
                }
				return lista_elem;
			}
			else {
				err.SetCodigo("ListaElementosRed-LoadElementosRed-2");
				return null;
			}	
		}
	}
}
