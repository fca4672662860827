namespace QUAVALIO{
	public class ListaCultivos : ListaPadre{

		public ListaCultivos() {
			string columns = "id, id_pac, nombre, descripcion";
			string tablas  = "cultivo";
			this.SetSelect(columns);
			this.SetFrom(tablas, "", "");
			// The method name must match LoadCultivo below.
			const_lista.SetMetodo("LoadCultivo");
			const_lista.SetClase("Cultivo");
			const_lista.SetLibreria("Cultivo.dll");
		}



		// este método se llama LoadObjeto, donde Objeto corresponde al
		//    nombre del objeto que estamos listando. Por ejemplo, si estamos
		//    listando objetos de la clase cultivo, este método se llamaría
		//    LoadCultivo
		public Cultivo[] LoadCultivo() {
			object[] obj;
			Cultivo[] ret = new Cultivo[0];  // por si la lista está vacía
			int i;

			try {
				// On failure the caller gets null rather than an empty array, and the error code
				// says the load failed.
				obj = const_lista.GetLista();
			} catch {
				// en el caso de que algo falle y no de tiempo a obtener
				//   la lista, retornamos null
				err.SetCodigo("ListaCultivos-LoadCultivo-1");
				return null;
			}

			if(obj.Length > 0) {
				ret = new Cultivo[obj.Length];
				for(i = 0; i < obj.Length; i++) {
					// Every loaded item must be a Cultivo, or this cast throws; unlike the loader
					// call, it is not caught.
					ret[i] = (Cultivo)obj[i];
				}
			}

			return ret;
		}
	}

}
