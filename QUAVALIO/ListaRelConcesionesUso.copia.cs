/*
 * Sets up a query over the rel_concesion_uso columns, then LoadRelConcesionUso fetches rows
 * through const_lista and casts each one to RelConcesionUso, returning null on failure or no rows.
 */
namespace QUAVALIO
{
	public class ListaRelConcesionesUso : ListaPadre
	{
		public ListaRelConcesionesUso()
		{
			SetSelect("id, id_concesion, id_uso, dias_uso, horas_uso, consumo_total");
			SetFrom("rel_concesion_uso", "", "");
			const_lista.SetMetodo("LoadRelConcesionUso");
			const_lista.SetClase("RelConcesionUso");
			const_lista.SetLibreria("RelConcesionUso.dll");
		}
		public RelConcesionUso[] LoadRelConcesionUso(){
			RelConcesionUso[] lista;
			object[] rel_con_lis;
			rel_con_lis = new object[0];
			try
			{
				rel_con_lis = const_lista.GetLista();
			}
			catch
			{
				err.SetCodigo("ListaRelConcesionesUso-LoadRelConcesionUso-1");
				return null;
			}
			if (rel_con_lis.Length > 0)
			{
				lista = new RelConcesionUso[rel_con_lis.Length];
				for (int i = 0; i < rel_con_lis.Length; i++)
				{
					// Each element must be a RelConcesionUso; an InvalidCastException here is not
					// caught, because it is outside the try block.
					lista[i] = (RelConcesionUso)rel_con_lis[i];
				}
				return lista;
			}
			else
			{			
				// An empty result also returns null, so callers can tell it from a failed fetch
				// only by the code suffix, 2 rather than 1.
				err.SetCodigo("ListaRelConcesionesUso-LoadRelConcesionUso-2");
				return null;
			}
		}
	}
}
