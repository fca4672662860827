/*
 * Configures a base list query on gasto_aplicacion, then LoadGastoAplicacion fetches its results
 * and casts them into a GastoAplicacion array.
 */
using System;
using QUAVALIO;

namespace QUAVALIO
{
    public class ListaGastosAplicacion : ListaPadre
{
    public ListaGastosAplicacion() {
        
        //SELECT
        base.SetSelect("id, caso_especial, total_gasto, id_factura, id_uso, id_gasto_especial");

        //JOIN/FROM
        base.SetFrom("gasto_aplicacion", "", "");

        //LISTA
        this.const_lista.SetMetodo("LoadGastoAplicacion");
        this.const_lista.SetClase("GastoAplicacion");
        this.const_lista.SetLibreria("GastoAplicacion.dll");
    }

    public GastoAplicacion[] LoadGastoAplicacion()
    {
        GastoAplicacion[] res = new GastoAplicacion[0];
        Object[] lista = new Object[0];

        try
        {            
            // Any exception from the fetch is caught, the error code is set and null is returned
            // instead of an empty array.
            lista = const_lista.GetLista();
        }
        catch
        {
            this.err.SetCodigo("ListaGastosAplicacion-LoadGastoAplicacion-1");
            return null;
        }

        if (lista.Length > 0)
        {
            res = new GastoAplicacion[lista.Length];
            for (int i = 0; i < lista.Length; i++)
            {
                // Each element must be a GastoAplicacion, or the cast throws here, outside the
                // try.
                res[i] = (GastoAplicacion)lista[i];
            }
            return res;
        }
        else
        {
            // An empty result also returns null, told apart from a failed fetch only by this error
            // code.
            this.err.SetCodigo("ListaGastosAplicacion-LoadGastoAplicacion-2");
            return null;
        }
    }
}
}
