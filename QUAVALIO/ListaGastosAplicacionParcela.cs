/*
 * Sets up a query for five columns of gasto_aplicacion_parcela and loads the result from
 * const_lista as a GastoAplicacionParcela array, copying and casting each element.
 */
namespace QUAVALIO
{
    public class ListaGastosAplicacionParcela : ListaPadre {

        public ListaGastosAplicacionParcela () {
            // Seleccionar las columnas que deseo obtener de la relación
            SetSelect ("gasto_aplicacion_parcela.id, gasto_aplicacion_parcela.total_gasto, gasto_aplicacion_parcela.id_factura, " +
                    "gasto_aplicacion_parcela.id_parcela, gasto_aplicacion_parcela.id_gasto_especial_parcela");
            SetFrom ("gasto_aplicacion_parcela");
            const_lista.SetMetodo ("LoadGastoAplicacionParcela");
            const_lista.SetClase ("GastoAplicacionParcela");
            const_lista.SetLibreria ("GastoAplicacionParcela.dll");
        }

        /// <summary>
        /// Returns null both when GetLista throws and when it returns no rows, so callers must
        /// check for null; only the error code set on err tells the two apart.
        /// </summary>
        public GastoAplicacionParcela[] LoadGastoAplicacionParcela () {
            GastoAplicacionParcela [] lista = new GastoAplicacionParcela [0];
            object [] temp = new object[0];
            try {
                temp = const_lista.GetLista();
            } catch {
                err.SetCodigo("ListaGastosAplicacionParcela-LoadGastoAplicacionParcela-1");
                return null;
            }
            if (temp.Length > 0) {
                lista = new GastoAplicacionParcela [temp.Length];
                for (int i = 0; i < temp.Length; i++) {
                    // Any element that is not a GastoAplicacionParcela throws InvalidCastException
                    // here, outside the try block.
                    lista[i] = (GastoAplicacionParcela) temp[i];
                }
                return lista;
            } else {
                // An empty result counts as a failure, not as an empty array.
                err.SetCodigo("ListaGastosAplicacionParcela-LoadGastoAplicacionParcela-2");
                return null;
            }
        }

    }
}
