/*
 * Reads rows of the gasto_aplicacion_usuario table, ordered by id, through the inherited
 * const_lista and copies them into a typed GastoAplicacionUsuario array, returning null with an
 * error code when loading fails or yields nothing.
 */
namespace QUAVALIO
{
	public class ListaGastosAplicacionUsuarios : ListaPadre
	{
		public ListaGastosAplicacionUsuarios()
		{
			this.SetSelect("id, concepto, cantidad, precio, total, id_factura, id_usuario, id_gasto_especial_usuario ");
			this.SetFrom("gasto_aplicacion_usuario","","");
			this.SetOrderBy("id");
			this.const_lista.SetMetodo("LoadGastoAplicacionUsuario");
			this.const_lista.SetClase("GastoAplicacionUsuario");
			this.const_lista.SetLibreria("GastoAplicacionUsuario.dll");
		}

		public GastoAplicacionUsuario[] LoadGastoAplicacionUsuario()
		{
			GastoAplicacionUsuario[] lista = new GastoAplicacionUsuario[0];
			object[] listaAux = new object[0];

			try {
				listaAux = this.const_lista.GetLista();
			} catch {
				this.err.SetCodigo ("ListaGastosAplicacionUsuarios-LoadGastoAplicacionUsuario-1");
				return null;			
			}
			// An empty result returns null rather than an empty array, with code "-2" so callers
			// can tell it apart from the exception path's "-1".
			if ( listaAux.Length > 0 ) {
				lista = new GastoAplicacionUsuario[listaAux.Length];
				for (int i = 0; i < listaAux.Length; i++)
					lista[i] = (GastoAplicacionUsuario)listaAux[i];
				return lista;
			}else {
				this.err.SetCodigo ("ListaGastosAplicacionUsuarios-LoadGastoAplicacionUsuario-2");
				return null;			
			}
		}		
	}
}
