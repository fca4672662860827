/*
 * Sets up a station query over the estacion columns in the constructor, then LoadEstaciones
 * fetches the rows through const_lista and casts each one to Estacion.
 */
namespace QUAVALIO
{
	public class ListaEstaciones : ListaPadre
	{
		public ListaEstaciones()
		{
			string select = "id, nombre, codigo, latitud, longitud, elevacion";
			string from = "estacion";
			
			this.SetSelect(select);
			this.SetFrom(from,"","");
			const_lista.SetMetodo("LoadEstacion");
			const_lista.SetClase("Estacion");
			const_lista.SetLibreria("Estacion.dll");
		}
		public Estacion[] LoadEstaciones()
		{
			Estacion [] estaciones = new Estacion[0];
			object [] est;
			try
			{
				est = const_lista.GetLista();
			}
			catch
			{
				err.SetCodigo("ListaEstaciones-LoadEstaciones-1");
				// A failed fetch records the error code and returns null, unlike an empty result,
				// which returns a zero-length array.
				return null;
			}
			if (est.Length > 0)
			{
				estaciones = new Estacion[est.Length];
			
				for(int i = 0; i < est.Length ; i++)
				{
					estaciones[i] = (Estacion)est[i];
				}
			}
			return estaciones;
		}
	}        
}
