/*
 * Queries distinct rows of the concesion table, tells const_lista which method, class and library
 * to use, and casts the objects it returns into Concesion instances. A failed fetch or an empty
 * result records a distinct error code on err and returns null.
 */
using QUAVALIO;

namespace QUAVALIO
{
	public class ListaConcesiones : ListaPadre {
	    public ListaConcesiones() : base() 
	    {	
		    SetSelect("distinct concesion.id, concesion.caudal_concedido, concesion.hora_inicio_uso, concesion.hora_fin_uso," +
		        " concesion.fecha, concesion.fecha_inicio_uso, concesion.fecha_fin_uso, concesion.consumo_concedido, concesion.numero_vale, concesion.observaciones," +
		        " concesion.servicio_riego, concesion.id_gasto_ha_riego, concesion.id_factura, nofestivo, riego_todo_dia");
		    SetFrom( "concesion", "", "");
		    
		    // const_lista is given these three settings here in the constructor, before
		    // LoadConcesion calls GetLista.
		    const_lista.SetMetodo("LoadConcesion");
			const_lista.SetClase("Concesion");
			const_lista.SetLibreria("Concesion.dll");
	    }

	    public Concesion [] LoadConcesion() 
	    {
	        Concesion [] array = new Concesion[0];
	        object[] aux = new object[0];
	        
	        try {
	            aux = const_lista.GetLista();
	        }
	        catch {
	            err.SetCodigo("ListaConcesiones-LoadConcesion-1");
	            return null;
	        }
	        
	        if (aux.Length>0) {
	            array = new Concesion[aux.Length];

	            for (int i = 0; i<aux.Length; i++) 
	                array[i] = (Concesion)aux[i];

	            return array;
	        }
	        
	        // An empty result also returns null, not the zero-length array.
	        err.SetCodigo("ListaConcesiones-LoadConcesion-2");
	        return null;
	    }
	}
}
