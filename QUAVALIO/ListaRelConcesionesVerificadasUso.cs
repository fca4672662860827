/*
 * Loads rows of rel_concesion_verificada_uso as RelConcesionVerificadaUso objects. The constructor
 * sets the selected columns, the table and the loader names on const_lista, and
 * LoadRelConcesionVerificadaUso then fetches the rows and casts each one.
 */
using System.Web;

namespace QUAVALIO {
	public class ListaRelConcesionesVerificadasUso : ListaPadre {

		public ListaRelConcesionesVerificadasUso() {
			SetSelect("id, id_concesion_verificada, id_uso, dias_uso, horas_uso, consumo_total, id_factura");

			SetFrom("rel_concesion_verificada_uso", "", "");

			const_lista.SetMetodo("LoadRelConcesionVerificadaUso");
			const_lista.SetClase("RelConcesionVerificadaUso");
			const_lista.SetLibreria("RelConcesionVerificadaUso.dll");
		}

		public RelConcesionVerificadaUso[] LoadRelConcesionVerificadaUso() {
			RelConcesionVerificadaUso[] rel_concesionverificada_uso = new RelConcesionVerificadaUso[0];
			object[] lista = new object[0];
			int i;

			try {
				lista = const_lista.GetLista();
			} catch {
				err.SetCodigo("ListaRelConcesionesVerificadasUso-LoadRelConcesionVerificadaUso-1");
				return null;
			}

			// An empty list also returns null (suffix -2), so callers never receive an empty
			// array.
			if (lista.Length > 0) {
				rel_concesionverificada_uso = new RelConcesionVerificadaUso[lista.Length];
				for (i = 0; i < lista.Length; i++) {
					rel_concesionverificada_uso[i] = (RelConcesionVerificadaUso)lista[i];
				}
				return rel_concesionverificada_uso;
			} else {
				err.SetCodigo("ListaRelConcesionesVerificadasUso-LoadRelConcesionVerificadaUso-2");
				return null;
			}
		} //LoadRelConcesionVerificadaUso
	}
}
