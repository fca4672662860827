/*
 * Reads the tramo_consumo_derrama rows through the inherited list query and returns them as a
 * TramoConsumoDerrama array, or null with an error code when the query throws or finds nothing.
 */
namespace QUAVALIO
{
	public class ListaTramosConsumoDerrama: ListaPadre
	{
		public ListaTramosConsumoDerrama()
		{
			SetSelect("id, precio, limite_inferior, limite_superior, tipo_gasto, tipo_precio, id_gasto_especial_consumo");
			SetFrom("tramo_consumo_derrama","","");
			// The method name matches LoadTramoConsumoDerrama below, and the class name matches
			// the element type it casts to.
			const_lista.SetMetodo("LoadTramoConsumoDerrama");
			const_lista.SetClase("TramoConsumoDerrama");
			const_lista.SetLibreria("TramoConsumoDerrama.dll");
		}
	   	public TramoConsumoDerrama[] LoadTramoConsumoDerrama()
      		{
	    		TramoConsumoDerrama[] tramos= new TramoConsumoDerrama[0];;
      		    object[]    res= new object[0];
      			int         i;
      		    try
		    {
				res= const_lista.GetLista();
		    }
		    catch
		    {
				err.SetCodigo("ListaTramosConsumoDerrama-LoadTramoConsumoDerrama-1");
		        return null;
		    }
		    // An empty result gives null, not an empty array, so callers see null for both
		    // failures; codes -1 and -2 tell them apart.
		    if (res.Length>0)
		    {
		        tramos= new TramoConsumoDerrama[res.Length];
		        for(i=0;i<res.Length;i++)
				    tramos[i]= (TramoConsumoDerrama) res[i];
				return tramos;
		    }
		    else 
		    {
		        err.SetCodigo("ListaTramosConsumoDerrama-LoadTramoConsumoDerrama-2");
		        return null;
		    }
	   	}
	}
}
