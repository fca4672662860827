/*
 * Reads rows of the gasto_especial_usuario table as GastoEspecialUsuario objects. The constructor
 * sets the columns and table, and gives const_lista a method, class and library name.
 * LoadGastoEspecialUsuario then casts the const_lista.GetLista() results into a typed array.
 */
using System;
using QUAVALIO;

namespace QUAVALIO
{
    public class ListaGastosEspecialesUsuarios : ListaPadre
    {
        public ListaGastosEspecialesUsuarios()
            : base()
        {
            SetSelect("id, cuenta_contabilidad, descripcion, id_facturacion, nombre");
            SetFrom("gasto_especial_usuario", "", "");
            const_lista.SetMetodo("LoadGastoEspecialUsuario");
            const_lista.SetClase("GastoEspecialUsuario");
            const_lista.SetLibreria("GastoEspecialUsuario.dll");
        }

        public GastoEspecialUsuario[] LoadGastoEspecialUsuario()
        {
            GastoEspecialUsuario[] arrayGEU = new GastoEspecialUsuario[0];
            Object[] listaO = new Object[0];
            try
            {
                listaO = const_lista.GetLista();
            }
            catch
            {
                // A failed fetch and an empty result both return null, so only the code left in
                // err (suffix -1 here, -2 below) tells them apart.
                err.SetCodigo("ListaGastosEspecialesUsuarios-LoadGastoEspecialUsuario-1");
                return null;
            }
            if (listaO.Length > 0)
            {
                arrayGEU = new GastoEspecialUsuario[listaO.Length];
                for (int i = 0; i < listaO.Length; i++)
                {
                    // An element of another type throws InvalidCastException, which nothing here
                    // catches.
                    arrayGEU[i] = (GastoEspecialUsuario)listaO[i];
                }
                return arrayGEU;
            }
            else
            {
                err.SetCodigo("ListaGastosEspecialesUsuarios-LoadGastoEspecialUsuario-2");
                return null;
            }

        }
    }
}
