/*
 * Builds a list of Recorrido objects from the recorrido table's id and nombre columns, using the
 * inherited const_lista with an ordering read from Recorrido_conf.xml. LoadRecorrido casts the
 * generic result into a typed array; on failure it records an error code in err and returns null.
 */
using System;

namespace QUAVALIO
{
	public class ListaRecorridos : ListaPadre
	{

		public ListaRecorridos()
		{
			SetSelect("id, nombre");
			SetFrom("recorrido", "", "");
			const_lista.SetMetodo("LoadRecorrido");
			const_lista.SetClase("Recorrido");
			const_lista.SetLibreria("Recorrido.dll");
			const_lista.SetOrderBy(Utilidades.GetOrdenLista("Recorrido_conf.xml"));
			
		}  //Constructor ListaRecorridos

		public Recorrido[] LoadRecorrido()
		{	
			Recorrido[] mir = new Recorrido[0];
			try
			{
				Object[] o = const_lista.GetLista();
				// An empty result returns null with code -2 rather than an empty array.
				if (o.Length>0)
				{
					mir = new Recorrido[o.Length]; 
					for (int cont=0; cont<o.Length; cont++)
					{
						// An element that is not a Recorrido throws InvalidCastException, which is
						// caught below.
						mir[cont] = (Recorrido)o[cont];
					}
					return mir;
				}
				else
				{
					err.SetCodigo("ListaRecorridos-LoadRecorrido-2");
					return null;
				}
			}
			catch
			{
				// Any exception, from GetLista or the cast, records code -1.
				err.SetCodigo("ListaRecorridos-LoadRecorrido-1");
				return null;
			}	    	
		}  //LoadRecorrido


	}  //ListaRecorridos
}  //NameSpace
