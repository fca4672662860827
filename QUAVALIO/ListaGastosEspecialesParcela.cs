/*
 * Maps rows of the gasto_especial_parcela table to GastoEspecialParcela objects. The constructor
 * sets the columns, table and loader details on the inherited query state.
 * LoadGastoEspecialParcela then reads that list and returns it as a typed array.
 */
namespace QUAVALIO
{
    /** @ingroup LQuatavan */
    /**
    * @brief Implementación de la clase ListaGastosEspecialesParcela
    */
     public class ListaGastosEspecialesParcela : ListaPadre
    {

        public ListaGastosEspecialesParcela()

        {
            base.SetSelect("id, aplicacion_derrama, descripcion, id_facturacion, nombre, cuenta_contabilidad, cantidad_hectarea, cantidad_fija");


            base.SetFrom("gasto_especial_parcela", "", "");
            // These three settings name the method, class and library that const_lista uses for
            // the rows.
            const_lista.SetMetodo("LoadGastoEspecialParcela");
            const_lista.SetClase("GastoEspecialParcela");
            const_lista.SetLibreria("GastoEspecialParcela.dll");
        }


        public GastoEspecialParcela[] LoadGastoEspecialParcela()
        {
            GastoEspecialParcela[] gp = new GastoEspecialParcela[0];
            object[] obj_array = new object[0];
            try
            {
                obj_array = const_lista.GetLista();
            }
            catch
            {
                // A failure from GetLista is reported only through this error code and a null
                // result.
                err.SetCodigo("ListaGastosEspecialesParcela-LoadGastoEspecialParcela-1");
                return null;
            }

            // An empty result also returns null, with its own error code, rather than an empty
            // array.
            if (obj_array.Length > 0)
            {
                gp = new GastoEspecialParcela[obj_array.Length];

                for (int i = 0; i < obj_array.Length; i++)
                {
                    gp[i] = (GastoEspecialParcela)obj_array[i];
                }
                return gp;
            }
            else
            {
                err.SetCodigo("ListaGastosEspecialesParcela-LoadGastoEspecialParcela-2");
                return null;
            }


        }


    }
}
