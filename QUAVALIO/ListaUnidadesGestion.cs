

/*
 * Sets up a query over the unidad_gestion table, sorted by nombre, and turns the objects that
 * const_lista returns into a UnidadGestion array.
 */
namespace QUAVALIO{
	public class ListaUnidadesGestion: ListaPadre {



		public ListaUnidadesGestion() : base()	{

			base.SetSelect("*");
			base.SetFrom("unidad_gestion","","");
			base.SetOrderBy("nombre");

			const_lista.SetMetodo("LoadUnidadGestion");
			const_lista.SetClase("UnidadGestion"); // Nombre de la clase
			const_lista.SetLibreria("UnidadGestion.dll");
		}

		public UnidadGestion [] LoadUnidadesGestion(){

			UnidadGestion [] TablaUnidadGestion= new UnidadGestion[0];
			object [] A;
			// If GetLista throws, an error code is recorded and null is returned; an empty result
			// gives a zero-length array instead.
			try{
				A=const_lista.GetLista();
			}
			catch{
				err.SetCodigo("ListaUnidadesGestion-LoadUnidadesGestion-1");
				return null;
			}
			if (A.Length>0){
				TablaUnidadGestion=new UnidadGestion [A.Length];
				for (int i=0;i<A.Length;i++){
					TablaUnidadGestion[i]=(UnidadGestion)A[i];
				}
			}
			return TablaUnidadGestion;
		}

	}
}
