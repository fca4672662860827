/*
 * Builds a list of concession-use relations. The constructor sets the columns and table of
 * rel_concesion_uso and names a method, class and library on const_lista. LoadRelConcesionUso then
 * takes the rows from const_lista.GetLista and casts each one to RelConcesionUso.
 */
namespace QUAVALIO
{
    public class ListaRelConcesionesUso : ListaPadre
    {
	/*********************************	
	* 	@Constructor sqlplus
	*   	ListaRelConcesionesUso
	*
	* 	Descripcion: Constructor por defecto de la lista de RelConcesionesUso
	*
	**********************************/
		public ListaRelConcesionesUso():base()
		{
			SetSelect("rel_concesion_uso.id, id_concesion, id_uso, dias_uso, horas_uso, consumo_total");

			SetFrom("rel_concesion_uso","","");
			const_lista.SetMetodo("LoadRelConcesionUso");
			const_lista.SetClase("RelConcesionUso");
			const_lista.SetLibreria("RelConcesionUso.dll");
		}

		/*********************************	
		* 	@funcion LoadRelConcesionUso	
		*
		* 	Descripcion: Retorna la lista de RelConcesionUso
		*
		**********************************/
		public RelConcesionUso[] LoadRelConcesionUso()
		{
			RelConcesionUso[] Lista = new RelConcesionUso[0];
			object[] Lretobj = new object[0];
			try
			{
				Lretobj=const_lista.GetLista();
			}
			catch
			{
				err.SetCodigo("ListaRelConcesionesUso-LoadRelConcesionUso-1");
				// If GetLista throws, an error code is recorded and null is returned instead of an
				// empty array.
				return(null);
			}
			
			if(Lretobj.Length>0)
			{
				Lista = new RelConcesionUso[Lretobj.Length];
				
			 	for(int i=0;i<Lretobj.Length;i++)
			 	{
					// This cast sits outside the try block, so an element that is not a
					// RelConcesionUso throws InvalidCastException to the caller.
					Lista[i]=(RelConcesionUso)Lretobj[i];
			 	}
				
			 	return(Lista);
			 }
			else
			{
				// An empty result also returns null, with a different code, so callers must
				// null-check both outcomes.
				err.SetCodigo("ListaRelConcesionesUso-LoadRelConcesionUso-2");
				return(null);
			}
			
		}
    }
}
