namespace QUAVALIO
{
	public class ListaEjercicio : ListaPadre
	{
        public ListaEjercicio()
            : base()
        {
            // Sets up const_lista before any LoadEjercicio call: the connection, the id and nombre
            // columns, the ejercicios table, then the names "LoadEjercicio", "Ejercicio" and
            // "Ejercicio.dll".
            const_lista.ConexionBD("ador2historico");
            const_lista.SetSelect("id, nombre");
            const_lista.SetFrom("ejercicios","","");
            const_lista.SetMetodo("LoadEjercicio");
            const_lista.SetClase("Ejercicio");
            const_lista.SetLibreria("Ejercicio.dll");
        }

        public Ejercicio [] LoadEjercicio()
        {
            Ejercicio [] aux = new Ejercicio[0];
            object [] listado = new object[0];
            int i = 0;
            try
            {
                // Any exception here is caught, so the caller gets null with code "-1" set rather
                // than the exception.
                listado = const_lista.GetLista();                
            }
            catch
            {
                err.SetCodigo("ListaEjercicio-LoadEjercicio-1");
                return null;
            }
            if (listado.Length > 0)
            {
                aux = new Ejercicio[listado.Length];
                for (i = 0; i < listado.Length; i++)
                {
                    // The cast is outside the try, so an element that is not an Ejercicio throws
                    // InvalidCastException to the caller.
                    aux[i] = (Ejercicio)listado[i];
                }//for
                return aux;
            }//if count > 0
            else
            {
                // An empty listing also returns null, not an empty array; only the "-2" code tells
                // it apart from a failed query.
                err.SetCodigo("ListaEjercicio-LoadEjercicio-2");
                return null;
            }			
        }
	}//public class ListaEjercicio 
}//namespace QUAVALIO
