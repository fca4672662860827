
/*
 * Builds a list query over incidencia_contador_toma and turns the objects that const_lista returns
 * into an IncidenciaContadorToma array, setting an error code and returning null when the fetch
 * fails or brings back nothing.
 */
namespace QUAVALIO
{
    public class ListaIncidenciaContadorToma : ListaPadre
    {
        public ListaIncidenciaContadorToma()
        {
            this.SetSelect("descripcion, fecha, id, id_contador_toma, nombre");
            this.SetFrom("incidencia_contador_toma", "", "");
            
            // These three settings name the loader method below, its element class and the DLL
            // that holds that class.
            this.const_lista.SetMetodo("LoadIncidenciaContadorToma");
            this.const_lista.SetClase("IncidenciaContadorToma");
            this.const_lista.SetLibreria("IncidenciaContadorToma.dll");
        }
        
        public IncidenciaContadorToma[] LoadIncidenciaContadorToma()
        {
            IncidenciaContadorToma[] Listado=new IncidenciaContadorToma[0];
            object[] Objetos = new object[0];
            try
            {
                Objetos = const_lista.GetLista();
            }
            catch
            {
                this.err.SetCodigo("ListaIncidenciaContadorToma-LoadIncidenciaContadorToma-1");
                return null;
            }

            if (Objetos.Length > 0)
            {
                Listado = new IncidenciaContadorToma[Objetos.Length];
                for (int i = 0; i < Objetos.Length; i++)
                {
                    // The cast is outside the try, so a returned object of another type throws
                    // InvalidCastException to the caller.
                    Listado[i] = (IncidenciaContadorToma)Objetos[i];
                }

                return Listado;
            }
            else
            {
                // An empty result also gives null; the error code ending in -2 tells this case
                // apart from a fetch failure, which ends in -1.
                this.err.SetCodigo("ListaIncidenciaContadorToma-LoadIncidenciaContadorToma-2");
                return null;
            }
        }
    }
}
