/*
 * Builds a distinct query over nec_hidricas_actuales through ListaPadre and turns its rows into
 * NecesidadesHidricasActuales objects; the constructor names the loader method, class and library
 * on const_lista before any load.
 */
namespace QUAVALIO{
	//Permite obtener los datos de la tabla necesidades hídricas

	public class ListaNecesidadesHidricasActuales:ListaPadre {

                //Constructor
		public ListaNecesidadesHidricasActuales(): base() { 
			SetSelect("distinct nec_hidricas_actuales.id, nec_hidricas_actuales.etc, nec_hidricas_actuales.nh, "
                        + "nec_hidricas_actuales.precipitacion, nec_hidricas_actuales.id_uso_cultivo, "
                        + "nec_hidricas_actuales.id_clima_diario");
                        SetFrom("nec_hidricas_actuales", "", "");
            const_lista.SetMetodo("LoadNecesidadesHidricasActuales");
            const_lista.SetClase("NecesidadesHidricasActuales");
            const_lista.SetLibreria("NecesidadesHidricasActuales.dll");
		}

                //Carga la necesidades hídricas
		public NecesidadesHidricasActuales[] LoadNecesidadesHidricasActuales() {
			NecesidadesHidricasActuales[] Datos = new NecesidadesHidricasActuales[0];
			object[] obj = new object[0];

			// If GetLista throws, the method sets error code 1 and returns null, not an empty
			// array.
			try {
				obj = const_lista.GetLista();
			}
			catch {
				err.SetCodigo("ListaNecesidadesHidricasActuales-LoadNecesidadesHidricasActuales-1");
				return null;
			}

			if (obj.Length > 0) {
				Datos = new NecesidadesHidricasActuales[obj.Length];
				for (int i = 0; i < obj.Length;i++) {
					// Each element must be a NecesidadesHidricasActuales, or the cast throws.
					Datos[i] = (NecesidadesHidricasActuales)obj[i];
				}
				return Datos;
			}
			else {
				// An empty result also returns null, with code 2, so callers must check for null.
				err.SetCodigo("ListaNecesidadesHidricasActuales-LoadNecesidadesHidricasActuales-2");
				return null;
			}
		}
	}
}
