/*
 * Sets up a query over the cultivo table in the constructor; LoadCultivo then fetches the rows
 * through const_lista and returns them as a Cultivo array.
 */
namespace QUAVALIO {
    public class ListaCultivos : ListaPadre {
        // lista de todos los cultivos
        public ListaCultivos() {
            string atributos = "id, id_pac, nombre, descripcion, id_tipo_cultivo";
            string tabla = "cultivo";

            SetSelect(atributos);
            SetFrom(tabla, "", "");
            const_lista.SetMetodo("LoadCultivo");
            const_lista.SetClase("Cultivo");
            const_lista.SetLibreria("Cultivo.dll");
        }

        public Cultivo[] LoadCultivo() {
            Cultivo[] mi_cultivo = new Cultivo[0];
            object[] loop;

            // Any exception from GetLista records an error code and returns null, unlike zero
            // rows, which return an empty array.
            try {
                loop = const_lista.GetLista();
            } catch {
                err.SetCodigo("ListaCultivos-LoadCultivo-1");
                return null;
            }

            if(loop.Length > 0) {
                mi_cultivo = new Cultivo[loop.Length];
                for(int i = 0; i < loop.Length; ++i) {
                    // Each element must be a Cultivo; a failed cast throws here, outside the try.
                    mi_cultivo[i] = (Cultivo)loop[i];
                }
            }

            return mi_cultivo;
        }
    }
}
