using QUAVALIO;

namespace QUAVALIO
{
	/// <summary>
	/// Clase ListaLecturaPuntoHidrante
	/// </summary>
	public class ListaLecturaPuntoHidrante : ListaPadre
	{
		public ListaLecturaPuntoHidrante ()
			{
			// The selected columns must match what LoadLecturaPuntoHidrante in the named class
			// expects.
			SetSelect ("fecha_lectura, lectura_punto_hidrante.id, id_contador_punto_hidrante, lectura_contador, numero_lectura");
			SetFrom ("lectura_punto_hidrante", "", "");
			// El método, la clase y la librería que crean los elementos de la lista
			const_lista.SetMetodo ("LoadLecturaPuntoHidrante");
			const_lista.SetClase ("LecturaPuntoHidrante");
			const_lista.SetLibreria ("LecturaPuntoHidrante.dll");

			// Sort order comes from the XML config, so reordering readings means editing that
			// file.
			const_lista.SetOrderBy (Utilidades.GetOrdenLista ("LecturaPuntoHidrante_conf.xml"));
			}

		// Creamos una instancia de los elementos de la lista

		public LecturaPuntoHidrante[] LoadLecturaPuntoHidrante ()
		{
			LecturaPuntoHidrante[] lLecturaPuntoHidrante = {};
			object[] lObjetos = {};
			int i;

			try {
				lObjetos = const_lista.GetLista ();
			} catch {
				err.SetCodigo ("ListaLecturaPuntoHidrante-LoadLecturaPuntoHidrante-1");
				return null;
			}
			// Both failure paths return null rather than an empty array; callers tell a failed
			// load from an empty result only by the code in err, suffix 1 or 2.
			if (lObjetos.Length > 0)
				{
				lLecturaPuntoHidrante = new LecturaPuntoHidrante [lObjetos.Length];
				for (i = 0; i < lObjetos.Length; i++)
					lLecturaPuntoHidrante [i] = (LecturaPuntoHidrante)lObjetos [i];
				return lLecturaPuntoHidrante;
				}
			else {
				err.SetCodigo ("ListaLecturaPuntoHidrante-LoadLecturaPuntoHidrante-2");
				return null;
				}
		}
	}
}
