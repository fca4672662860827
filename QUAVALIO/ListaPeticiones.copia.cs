/*
 * Builds a query over the "peticion" table and turns its loaded rows into a typed array. The
 * constructor sets the selected columns and source table, then gives const_lista a method, class
 * and library name; LoadPeticion fetches const_lista's generic list and casts each entry to
 * Peticion.
 */
using System;

namespace QUAVALIO
{
    public class ListaPeticiones : ListaPadre
    {
        public ListaPeticiones()
            : base()
        {
            base.SetSelect("id, fecha_peticion, hora_inicio_uso, hora_fin_uso, fecha_inicio_uso, fecha_fin_uso,consumo_total, caudal, id_unidad_gestion, observaciones");

            base.SetFrom("peticion", "", "");

            const_lista.SetMetodo("LoadPeticion");
            const_lista.SetClase("Peticion");
            const_lista.SetLibreria("Peticion.dll");
        }

        public Peticion[] LoadPeticion()
        {
            Peticion[] items_lista = new Peticion[0];
            object[] lista = new object[0];
            int i;

            try
            {
                // Any exception from GetLista is caught here; an error code is set on err and null
                // is returned.
                lista = const_lista.GetLista();
            }
            catch
            {
                err.SetCodigo("ListaPeticiones-LoadPeticion-1");
                return null;
            }
            Console.WriteLine("loadPeticion de ListaPeticiones");
            if (lista.Length > 0)
            {
                items_lista = new Peticion[lista.Length];
                for (i = 0; i < lista.Length; i++)
                {
                    // This cast throws InvalidCastException, uncaught here, if an entry is not a
                    // Peticion.
                    items_lista[i] = (Peticion)lista[i];
                }
                return items_lista;
            }
            else
            {
                Console.WriteLine("Devuelve 0 filas");
                // An empty list also returns null, with its own error code, so callers cannot tell
                // it from a failure by the return value alone.
                err.SetCodigo("ListaPeticiones-LoadPeticion-2");
                return null;
            }
        }
    }
}
