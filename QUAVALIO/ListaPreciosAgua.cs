/*
 * Loads water price records from the precio_agua table as PrecioAgua arrays. The constructor sets
 * the query on the base and names the loader method, class and library on const_lista. Each
 * LoadPreciosAgua overload then calls const_lista.GetLista and casts every returned object to
 * PrecioAgua. The filtered overload first runs ConsultaPreciosAgua to set and execute the query.
 * Failures and empty results both return null after storing a distinct error code in err.
 */
using System;
using System.Linq;

namespace QUAVALIO
{
    public class ListaPreciosAgua: ListaPadre
    {
        public ListaPreciosAgua()
            : base()
        {
            base.SetSelect("id, hora_fin, hora_inicio, id_tipo_agua, precio, tipo_dia, tipo_uso");
            base.SetFrom("precio_agua", "", "");

            const_lista.SetMetodo("LoadPrecioAgua");
            const_lista.SetClase("PrecioAgua");
            const_lista.SetLibreria("PrecioAgua.dll");
        }

        public PrecioAgua[] LoadPreciosAgua()
        {
            PrecioAgua[] arrayPrecioAgua = new PrecioAgua[0];
            object[] arrObjeto;

            try
            {
                arrObjeto = this.const_lista.GetLista();
            }
            catch
            {
                this.err.SetCodigo("ListaPreciosAgua-LoadPreciosAgua-1");
                return null;
            }
            //Comprobamos que haya vuelto algo
            if (arrObjeto.Length > 0)
            {
                //Convertimos el Array de Objeto en PreciosAgua
                arrayPrecioAgua = new PrecioAgua[arrObjeto.Length];
                for (int i = 0; i < arrObjeto.Length; i++)
                {
                    // The cast sits outside the try, so an element that is not a PrecioAgua throws
                    // instead of setting an error code.
                    arrayPrecioAgua[i] = (PrecioAgua)arrObjeto[i];
                }
                return arrayPrecioAgua;
            }
            else
            {
                // An empty list is treated as an error, so callers get null rather than a
                // zero-length array.
                this.err.SetCodigo("ListaPreciosAgua-LoadPreciosAgua-2");
                return null;
            }
        }

        public PrecioAgua[] LoadPreciosAgua(int? idTipoAgua)
        {
            PrecioAgua[] arrayPrecioAgua = new PrecioAgua[0];
            object[] arrObjeto = null;

            try
            {
                // If the query step returns false, arrObjeto stays null and control reaches the -2
                // code below, not -1.
                if (ConsultaPreciosAgua(idTipoAgua))
                {
                    arrObjeto = this.const_lista.GetLista();
                }
            }
            catch
            {
                this.err.SetCodigo("ListaPreciosAgua-LoadPreciosAgua-int?-1");
                return null;
            }
            //Comprobamos que haya vuelto algo
            if (arrObjeto != null && arrObjeto.Length > 0)
            {
                //Convertimos el Array de Objeto en PreciosAgua
                arrayPrecioAgua = new PrecioAgua[arrObjeto.Length];
                for (int i = 0; i < arrObjeto.Length; i++)
                {
                    arrayPrecioAgua[i] = (PrecioAgua)arrObjeto[i];
                }
                return arrayPrecioAgua;
            }
            else
            {
                this.err.SetCodigo("ListaPreciosAgua-LoadPreciosAgua-int?-2");
                return null;
            }

        }

        private bool ConsultaPreciosAgua(int? idTipoAgua)
        {
            string select = "id, hora_inicio, hora_fin, id_tipo_agua, precio, tipo_dia, tipo_uso";
            string from = "precio_agua";
            // With idTipoAgua 3 this yields "id_tipo_agua = 3"; when idTipoAgua is null the string
            // ends after "= " but is never applied.
            string where = "id_tipo_agua = " + idTipoAgua;

            try
            {
                const_lista.SetSelect(select);
                const_lista.SetFrom(from, "", "");
                // A null idTipoAgua sets no where clause here, so the query runs without this
                // filter.
                if (idTipoAgua != null)
                {
                    const_lista.SetWhere(where);
                }
                const_lista.EjecutaSelect();
                return true;
                
             }
            catch
            {
                // Any exception while setting or executing the query becomes false, and its
                // details are not kept.
                return false;
            }
        }

    }
}
