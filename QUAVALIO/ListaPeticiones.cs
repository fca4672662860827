/*
 * Builds a distinct query over the peticion table and turns the objects returned by
 * const_lista.GetLista into a typed Peticion array. The constructor records the column list, table
 * and loader names that LoadPeticion later uses.
 */
namespace QUAVALIO
{
    public class ListaPeticiones : ListaPadre
    {
        public ListaPeticiones()
        {
            SetSelect("distinct peticion.id, peticion.fecha_peticion, peticion.hora_inicio_uso, peticion.hora_fin_uso, peticion.fecha_inicio_uso, peticion.fecha_fin_uso,peticion.consumo_total, peticion.caudal, peticion.id_unidad_gestion, peticion.observaciones");
            SetFrom("peticion", "", "");
            const_lista.SetMetodo("LoadPeticion");
            const_lista.SetClase("Peticion");
            const_lista.SetLibreria("Peticion.dll");
        }
        
        public Peticion[] LoadPeticion ()
        {
            Peticion[] peticiones = new Peticion[0];

            object[] lista = new object[0];

            try
            {
                lista = const_lista.GetLista ();
            }
            catch
            {
                err.SetCodigo ("ListaPeticiones-LoadPeticion-1");
                // Any exception from GetLista is swallowed here; callers get null and must read
                // the error code to learn why.
                return null;
            }

            if (lista.Length > 0)
            {
                peticiones = new Peticion[lista.Length];

                for ( int i = 0 ; i < lista.Length ; i++ )
                {
                    // Each element is cast directly, so one that is not a Peticion throws
                    // InvalidCastException, which is not caught.
                    peticiones[i] = (Peticion)lista[i];
                }

                return peticiones;
            }
            else
            {
                // An empty result also returns null rather than an empty array; only the code
                // suffix, -2 here versus -1, separates it from a failed fetch.
                err.SetCodigo ("ListaPeticiones-LoadPeticion-2");
                return null;
            }
        }
    }
}
