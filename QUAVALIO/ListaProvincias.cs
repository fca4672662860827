/*
 * Sets up the inherited const_lista query over every column of the provincia table, then
 * LoadProvincias runs it and casts each returned object to Provincia.
 */
namespace QUAVALIO
{
	public class ListaProvincias : ListaPadre
	{
		public ListaProvincias()
		{
			string lcCampos = "*";
			string lcTablas = "provincia";
			const_lista.SetSelect(lcCampos);
			const_lista.SetFrom(lcTablas, "", "");
			const_lista.SetMetodo("LoadProvincia");
			const_lista.SetClase("Provincia");
			const_lista.SetLibreria("Provincia.dll");
		}
		public Provincia[] LoadProvincias()
		{
			Provincia[] result;
			object[] obj = new object[0];
			Provincia[] result2 = new Provincia[0];
			try
			{
				obj = const_lista.GetLista();
			}
			catch
			{
				// Any failure records this error code in err and returns null, unlike an empty
				// result, which returns a zero-length array.
				err.SetCodigo("ListaProvincias-LoadProvincias-1");
				return null;
			}
			if(obj.Length > 0)
			{
				result2 = new Provincia[obj.Length];
				for(int i = 0; i<obj.Length; i++)
				{
					// This cast throws if an element is not a Provincia.
					result2[i] = (Provincia)obj[i];
				}
			}
			result = result2;
			return result;
		}
	}
}
