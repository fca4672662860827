/*
 * Sets up a query over the uso_urbano table in the constructor, after which LoadUsoUrbano fetches
 * the rows through const_lista and casts each one to UsoUrbano.
 */
using System;

namespace QUAVALIO
{
	public class ListaUsosUrbanos : ListaPadre
	{
		
		
		
		public ListaUsosUrbanos()
		{	
			String strSelect = "id_uso, descripcion, hect_equiparadas, nec_agua, clave_toma_urbana, nombre_toma_urbana";
			String strTablas = "uso_urbano";
			//arranca los atributos del padre
			this.SetSelect ( strSelect );
			this.SetFrom ( strTablas, "", "" );
			
			//arranca los datos de la propia clase
			this.const_lista.SetMetodo("LoadUsoUrbano");
			this.const_lista.SetClase("UsoUrbano");
			this.const_lista.SetLibreria("UsoUrbano.dll");
		}
		
		public   UsoUrbano[]  LoadUsoUrbano()
		{
			UsoUrbano[] usosUrbanos = new UsoUrbano[0];
			Object[] ol;      
			try
			{
				ol = const_lista.GetLista ();
			}
			catch
			{
				err.SetCodigo("ListaUsosUrbanos-LoadUsoUrbano-1");
				// When the fetch fails, the error code is recorded and null is returned, unlike
				// the empty array returned when no rows come back.
				return null;
			}

			if (ol.Length>0)
			{
				usosUrbanos = new UsoUrbano[ol.Length];
				for ( int veces = 0; veces < ol.Length; veces++ )
					usosUrbanos[veces] = (UsoUrbano) ol[veces];
			}
			return usosUrbanos;
		}
		
	}
}
