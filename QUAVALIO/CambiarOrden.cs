/*
 * Reorders Hashtable items in an ArrayList by an integer position stored under a caller-chosen
 * key. The two shift methods move the items lying between an old and a new position by one step,
 * and AsignarOrdenHidrante writes a value into the item whose "id" matches. SeleccionarValorCampo
 * reads a position from a query result.
 */
using System.Collections;

namespace QUAVALIO {
    public class CambiarOrden {
        public void IncrementarOrdenElementosLista(int? posOriginal, int? posCambiar, string campo, ArrayList lista_mismoRecorrido) {
            Hashtable datosHT;
            for (int i = 0; i < lista_mismoRecorrido.Count; i++) {
                datosHT = (Hashtable)lista_mismoRecorrido[i];
                // Items at position 0 or below are never shifted, and a null bound makes the
                // comparison false, so nothing moves. Example: moving from 5 to 2 turns positions
                // 2, 3 and 4 into 3, 4 and 5.
                if (int.Parse(datosHT[campo].ToString()) > 0 &&
                    int.Parse(datosHT[campo].ToString()) >= posCambiar &&
                    int.Parse(datosHT[campo].ToString()) < posOriginal) {
                    datosHT[campo] = int.Parse(datosHT[campo].ToString()) + 1;
                }
            }
        }
        public void DecrementarOrdenElementosLista(int? posOriginal, int? posCambiar, string campo, ArrayList lista_mismoRecorrido) {
            Hashtable datosHT;
            for (int i = 0; i < lista_mismoRecorrido.Count; i++) {
                datosHT = (Hashtable)lista_mismoRecorrido[i];
                // Example: moving from 2 to 5 turns positions 3, 4 and 5 into 2, 3 and 4.
                if (int.Parse(datosHT[campo].ToString()) > 0 &&
                    int.Parse(datosHT[campo].ToString()) <= posCambiar &&
                    int.Parse(datosHT[campo].ToString()) > posOriginal) {
                    datosHT[campo] = int.Parse(datosHT[campo].ToString()) - 1;
                }
            }
        }
        public int? SeleccionarValorCampo(ArrayList lista_query, string campo) {
            int? valor = null;
            if (lista_query.Count > 0) {
                Hashtable datosHT = Utilidades.LeerArray(lista_query);
                // An empty value leaves the result null instead of parsing it.
                if (datosHT[campo].ToString().Length > 0) {
                    valor = int.Parse(datosHT[campo].ToString());
                }
            }
            return valor;
        }
        public bool AsignarOrdenHidrante(ArrayList lista_mismoRecorrido, int? valor, int? idposOriginal, string campo) {
            for (int i = 0; i < lista_mismoRecorrido.Count; i++) {
                Hashtable datosHT = (Hashtable)lista_mismoRecorrido[i];
                // Every item with a matching id is updated, and true is returned even when none
                // matches.
                if (idposOriginal == int.Parse(datosHT["id"].ToString())) {
                    datosHT[campo] = valor;
                }
            }
            return true;
        }
    }
}
