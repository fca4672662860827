/*
 * Queries the estado_moroso table through the base list and returns the rows as EstadoMoroso
 * objects; the constructor sets columns, source, loader and order before LoadEstadosMoroso runs
 * the query.
 */
using System.Data.SqlClient;
using QUAVALIO;

namespace QUAVALIO
{
	public class ListaEstadoMoroso : ListaPadre 
	{
		public ListaEstadoMoroso()
		{
			base.SetSelect("id, nombre, texto_notificacion,gastosdevolucion,recargo");
			base.SetFrom("estado_moroso","","");
			const_lista.SetMetodo("LoadEstadoMoroso");
			const_lista.SetClase("EstadoMoroso");
			const_lista.SetLibreria("EstadoMoroso.dll");
			const_lista.SetOrderBy(Utilidades.GetOrdenLista("EstadoMoroso_conf.xml"));   
		}

		public EstadoMoroso[] LoadEstadosMoroso()
		{
			EstadoMoroso[] ret=new EstadoMoroso[0];		
			object[] o=new object[0];

			try
			{
				o = const_lista.GetLista();
			}
			catch 
			{
				err.SetCodigo("ListaEstadoMoroso-LoadEstadosMoroso-1");
				// A failure returns null with an error code set, while an empty result returns an
				// empty array instead.
				return null;
			}

			if(o.Length>0)
			{
				ret = new EstadoMoroso[o.Length];
				for(int i=0;i<o.Length;i++)
				{
					ret[i] = (EstadoMoroso) o[i];
				}
			}
			return ret;
		}
	}

}
