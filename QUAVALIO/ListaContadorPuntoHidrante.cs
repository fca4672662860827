/*
 * Lists hydrant-point meters with their hydrant point's name and returns them as a typed array.
 */
namespace QUAVALIO
{
	public class ListaContadorPuntoHidrante : ListaPadre
	{
		public ListaContadorPuntoHidrante()
		{
		
 			
			SetSelect("distinct contador_punto_hidrante.activo, contador_punto_hidrante.fecha_baja, contador_punto_hidrante.fecha_instalacion, contador_punto_hidrante.id, contador_punto_hidrante.id_punto_hidrante, punto_hidrante.nombre");
			SetFrom("contador_punto_hidrante, punto_hidrante","","");
			// Inner join: meters with no matching hydrant point are left out, and distinct drops
			// duplicate rows.
			SetWhere("contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id");	//enlace a otras tablas
			
			this.const_lista.SetMetodo("LoadContadorPuntoHidrante");
			this.const_lista.SetClase("ContadorPuntoHidrante");
			this.const_lista.SetLibreria("ContadorPuntoHidrante.dll");
			this.const_lista.SetOrderBy(Utilidades.GetOrdenLista("PuntoHidrante_conf.xml"));
			
 		}

 
 		/// <summary>
 		/// Returns null both when the fetch fails and when there are zero rows, never an empty
 		/// array; the code in err (suffix -1 or -2) tells the two apart.
 		/// </summary>
 		public ContadorPuntoHidrante[] LoadContadorPuntoHidrante()
 		{          
			ContadorPuntoHidrante[] v= new ContadorPuntoHidrante[0];
 			object[] p=new object[0];
 			long i;
			
			try
			{
				p=this.const_lista.GetLista();
			}
			catch
			{
				err.SetCodigo("ListaContadorPuntoHidrante-LoadContadorPuntoHidrante-1");
				return null;
			}
 			
 			if(p.Length>0)
 			{
				v= new 	ContadorPuntoHidrante[p.Length];	
				for(i=0;i<p.Length;i++)
				{
					// A row that is not a ContadorPuntoHidrante throws InvalidCastException here,
					// and this method does not catch it.
					v[i]=(ContadorPuntoHidrante)p[i];
				}				
 				return v;
 			}
 			else
 			{
				err.SetCodigo("ListaContadorPuntoHidrante-LoadContadorPuntoHidrante-2");
           		return null;
 			} 	      
         
 		}  	     
	}
}
