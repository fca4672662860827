using System;

namespace QUAVALIO
{
    // GESTOR de lista de gastos
    public class ListaGastosAplicacionUsuarios : ListaPadre
    {
        /// <summary>
        /// The constructor only sets up the query and the loader. No data is read until
        /// LoadGastoAplicacionUsuario runs.
        /// </summary>
        public ListaGastosAplicacionUsuarios()
        {
            // select
            SetSelect("id, concepto, cantidad, precio, total, id_factura, id_usuario, id_gasto_especial_usuario ");

            // from
            SetFrom("gasto_aplicacion_usuario", "", "");

            // metodo de cargar la lista
            this.const_lista.SetMetodo("LoadGastoAplicacionUsuario");
            // The class and library names go with the method name set above. The cast in the loop
            // assumes every element that GetLista returns is a GastoAplicacionUsuario; a mismatch
            // throws InvalidCastException outside the try.
            this.const_lista.SetClase("GastoAplicacionUsuario");
            this.const_lista.SetLibreria("GastoAplicacionUsuario.dll");
        }

        // cargamos la lista con gastos especificos a aplicacion y usuarios
        public GastoAplicacionUsuario[] LoadGastoAplicacionUsuario()
        {
            // entorno
            GastoAplicacionUsuario[] salida = new GastoAplicacionUsuario[0];
            Object[] objArray = new Object[0];

            // Both a loading failure (code -1) and an empty result (code -2) return null, so
            // callers must read the error code to tell them apart.
            try
            {
                // obtenemos la lista
                objArray = this.const_lista.GetLista();
            }
            catch
            {
                // seteamos el metodo a incorrecto
                this.err.SetCodigo("ListaGastosAplicacionUsuarios-LoadGastoAplicacionUsuario-1");

                // devolvemos null
                return null;
            }

            // control de lista vacia
            if (objArray.Length > 0)
            {
                // redimensionamos
                salida = new GastoAplicacionUsuario[objArray.Length];

                // recorremos lista genérica
                for (int i = 0; i < objArray.Length; i++)
                {
                    // cargamos dato en su clase
                    salida[i] = (GastoAplicacionUsuario)objArray[i];
                }

                // devolumos
                return salida;
            }
            else
            {
                // null se indica en la propia funcion
                this.err.SetCodigo("ListaGastosAplicacionUsuarios-LoadGastoAplicacionUsuario-2");

                // se indica null en la propia funcion
                return null;
            }

        } // load de la clase (logica de negocio en si mismo)

    } // end of class ListaGastosAplicacionUsuarios
}
