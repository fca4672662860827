/*
 * Loads rows from the sucesos table as CadorSuceso objects: the constructor sets the columns, the
 * table and the loader names on the inherited list settings, and LoadCadorSuceso then fetches the
 * rows and casts each one.
 */
namespace QUAVALIO
{
	public class ListaCadorSuceso : ListaPadre
	{

		public ListaCadorSuceso ()
		{
			SetSelect("numero, fecha, hora, tipo, peticion_a_cador, descripcion");
			SetFrom("sucesos","","");
			const_lista.SetMetodo("LoadCadorSuceso");
			const_lista.SetClase("CadorSuceso");
			const_lista.SetLibreria("CadorSuceso.dll");
		}


		public CadorSuceso [] LoadCadorSuceso()
		{
			CadorSuceso [] arrayCS = new CadorSuceso[0];
			object[] loCS;

			try
			{
				loCS = const_lista.GetLista();
			}
			catch
			{
				err.SetCodigo("ListaCadorSuceso-LoadCadorSucesos-1");
				return null;
			}
			// An empty result also returns null, but sets a different error code than a failed
			// fetch.
			if (loCS.Length>0)
			{
				arrayCS=new CadorSuceso[loCS.Length];
				for(int i=0;i<loCS.Length;i++)
				{
					arrayCS[i] = (CadorSuceso) loCS[i];
				}
				return arrayCS;
			}
			else
			{
				err.SetCodigo("ListaSucesos-LoadCadorSuceso");
				return null;
			}
		}
	}
}
