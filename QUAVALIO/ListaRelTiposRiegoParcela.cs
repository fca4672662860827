/*
 * Sets up a list query over the rel_tipo_riego_parcela table in the constructor, then
 * LoadRelTipoRiegoParcela fetches the rows through const_lista.GetLista and returns them as a
 * typed RelTipoRiegoParcela array.
 */
using QUAVALIO;

namespace QUAVALIO
{
	public class ListaRelTiposRiegoParcela: ListaPadre
	{
        public ListaRelTiposRiegoParcela()
        {
            string select = "id, id_parcela, id_tipo_riego";
            string from = "rel_tipo_riego_parcela";

            SetSelect(select);
            SetFrom(from, "", "");
            const_lista.SetMetodo("LoadRelTipoRiegoParcela");
            const_lista.SetClase("RelTipoRiegoParcela");
            const_lista.SetLibreria("RelTipoRiegoParcela.dll");
        }
		
		public RelTipoRiegoParcela[] LoadRelTipoRiegoParcela()
		{
			// Starts empty, so a fetch with no rows returns a zero-length array rather than null.
			RelTipoRiegoParcela[] lista = new RelTipoRiegoParcela [0] ;
	
			object[] objArray;
				
			try
			{
				objArray = this.const_lista.GetLista();			
			}
			catch
			{	
				this.err.SetCodigo("ListaRelTiposRiegoParcela-LoadRelTipoRiegoParcela-1");
				// Null means the fetch threw; the error code is recorded on err.
				return null;
			}
	
			if (objArray.Length > 0 )
			{
				lista  = new RelTipoRiegoParcela [objArray.Length] ;			
				for(int i = 0; i < objArray.Length; i++)
				{
					// This cast is outside the try, so an element of another type throws here.
					lista [i] =  (RelTipoRiegoParcela)objArray[i];  
				}
			}

            return lista;
		}
	}		
}
