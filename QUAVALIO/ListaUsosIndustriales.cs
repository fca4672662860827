/*
 * Sets up a list over the uso_industrial table and turns the untyped objects it loads into a typed
 * UsoIndustrial array.
 */
namespace QUAVALIO {
	public class ListaUsosIndustriales : ListaPadre {
		public ListaUsosIndustriales() {
			string fields = "id_uso, descripcion, hect_equiparadas, nec_agua";
			string sources = "uso_industrial";
			base.SetSelect(fields);
			base.SetFrom(sources, "", "");
			const_lista.SetMetodo("LoadUsoIndustrial");
			const_lista.SetClase("UsoIndustrial");
			const_lista.SetLibreria("UsoIndustrial.dll");
		}
		public UsoIndustrial[] LoadUsoIndustrial () {
			UsoIndustrial[] usosIndustriales = new UsoIndustrial[0];
			object [] obrasArray;
			try {
				obrasArray = const_lista.GetLista();
			}
			catch {
				base.err.SetCodigo("ListaUsosIndustriales-LoadUsoIndustrial-1");
				// A failed load gives null with an error code, unlike an empty result, which gives
				// a zero-length array.
				return null;
			}
			if( obrasArray.Length > 0 ) {
				usosIndustriales = new UsoIndustrial[obrasArray.Length];
				for( int i = 0; i < obrasArray.Length; i++ ) {
					// This cast is outside the try, so a non-UsoIndustrial element throws here.
					usosIndustriales[i] = (UsoIndustrial)obrasArray[i];
				}
			}
			return usosIndustriales;
		}
	}
}
