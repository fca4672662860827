/*
 * Reads rows of tipo_calculo through the inherited list helpers and returns them as TipoCalculo
 * objects, after the constructor has set the query and loader.
 */
namespace QUAVALIO
{	
	/// <summary>
	/// Lista de tipos de calculos.
	/// </summary>
	public class ListaTiposCalculos:ListaPadre
	{
		public ListaTiposCalculos ()
		{
			base.SetSelect("id, nombre, descripcion");
			base.SetFrom("tipo_calculo", "", "");
			const_lista.SetMetodo("LoadTipoCalculo");
			const_lista.SetClase("TipoCalculo");
			const_lista.SetLibreria("TipoCalculo.dll");
		}
		
		public TipoCalculo[] LoadTiposCalculos()
		{		
			TipoCalculo[] arrayDatos = new TipoCalculo[0];
			object[] arrayLista= new object[0];
			try{
				arrayLista = const_lista.GetLista();
			}
			catch
			{
				// A failed fetch and an empty result both return null, told apart only by this
				// error code and the one below.
				err.SetCodigo("ListaTiposCalculos-LoadTiposCalculos-1");
				return null;
			}
			
			if (arrayLista.Length > 0)
			{
				arrayDatos = new TipoCalculo[arrayLista.Length];
				for (int i=0; i<arrayLista.Length; i++)
				{					
					// Each element must be a TipoCalculo, or the cast throws.
					arrayDatos[i]= (TipoCalculo)arrayLista[i];
				}
				return arrayDatos;
			}
			err.SetCodigo("ListaTiposCalculos-LoadTiposCalculos-2");
			return null;
		}	

	}
}
