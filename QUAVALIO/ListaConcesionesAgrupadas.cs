/*
 * Sets up a query for distinct concession rows that carry a grouping id, then converts the objects
 * the inherited list returns into a typed array. The constructor fills in the select, from and
 * where parts and names the method, class and library on const_lista; LoadConcesion then fetches
 * those objects and casts each one.
 */
using QUAVALIO;

namespace QUAVALIO
{
    public class ListaConcesionesAgrupadas:ListaPadre
    {
        public ListaConcesionesAgrupadas() : base()
        {
            SetSelect("distinct concesion.idagrupada, concesion.caudal_concedido, concesion.hora_inicio_uso, concesion.hora_fin_uso, concesion.fecha, concesion.fecha_inicio_uso, concesion.fecha_fin_uso");
            SetFrom("concesion", "", "");
            // Keeps only rows that carry an idagrupada value.
            SetWhere("not (idagrupada is null)");

            const_lista.SetMetodo("LoadConcesion");
            const_lista.SetClase("ConcesionAgrupada");
            const_lista.SetLibreria("ConcesionAgrupada.dll");

        }

        public ConcesionAgrupada[] LoadConcesion()
        {
            ConcesionAgrupada[] aConcesiones = new ConcesionAgrupada[0];
            object[] aObjConcesion = new object[0];
            try
            {
                aObjConcesion = const_lista.GetLista();
            }
            catch
            {
                err.SetCodigo("ListaConcesionesAgrupadas-LoadConcesion-1");
                // Null here means the fetch threw; err holds the code.
                return null;
            }
            if (aObjConcesion.Length > 0)
            {
                aConcesiones = new ConcesionAgrupada[aObjConcesion.Length];
                for (int i = 0; i < aObjConcesion.Length; i++)
                    aConcesiones[i] = (ConcesionAgrupada)aObjConcesion[i];
                return aConcesiones;
            }
            else{
                err.SetCodigo("ListaConcesiones-LoadConcesion-2");
                // An empty result also returns null, so callers tell it apart from a failed fetch
                // only by err's code.
                return null;
            }
            
        }

    }

   
}
