/*
 * Plain data holder with four string properties, each null until a caller sets it.
 */
using System.Data.OracleClient;

namespace QUAVALIO {
	public class objDatosListadoTotales {
		public string texto { get; set; }
		public string consumo { get; set; }
		public string euros { get; set; }
		public string precio { get; set; }
		public objDatosListadoTotales() {
		}
	}
}
