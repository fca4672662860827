/*
 * Sets up a select over lectura_toma columns and hands method, class and library names to
 * const_lista, then turns the objects from const_lista.GetLista() into a LecturaToma array.
 */
namespace QUAVALIO
{
	public class ListaLecturaToma : ListaPadre
    {
        public ListaLecturaToma()
        {
            SetSelect("fecha_lectura, id_contador_toma, id, lectura_contador, numero_lectura");
            SetFrom("lectura_toma", "", "");
            const_lista.SetMetodo("LoadLecturaToma");
            const_lista.SetClase("LecturaToma");
            const_lista.SetLibreria("LecturaToma.dll");
        }

        public LecturaToma[] LoadLecturaToma()
        {
            LecturaToma[] result_lectura_toma = new LecturaToma[0];
            object[] aux_lectura_toma = new object[0];
            int i;
            // A failure in GetLista is not rethrown: an error code is set on err and null is
            // returned.
            try{
                aux_lectura_toma = const_lista.GetLista();
            }catch{
                err.SetCodigo("ListaLecturaToma-LoadLecturaToma-1");
                return null;
            }           
            // An empty result also gives null rather than an empty array, with its own code, so
            // callers must check for null.
            if(aux_lectura_toma.Length > 0){
                result_lectura_toma = new LecturaToma[aux_lectura_toma.Length];
                for(i = 0; i < aux_lectura_toma.Length; i++){
                    // The cast sits outside the try, so an element that is not a LecturaToma
                    // throws InvalidCastException to the caller.
                    result_lectura_toma[i] = (LecturaToma)aux_lectura_toma[i];
                }
                return result_lectura_toma;
            }else{
                err.SetCodigo("ListaLecturaToma-LoadLecturaToma-2");
                return null;
            }
        }
    }
}
