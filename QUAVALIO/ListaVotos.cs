/*
 * Loads the distinct rows of configuracion_votos, ordered by initramo, fintramo and
 * tiposuperficie, as a Votos array. The constructor sets the query and const_lista's method, class
 * and library names, which LoadVotos's GetLista call depends on.
 */
namespace QUAVALIO
{
    public class ListaVotos:ListaPadre
	{

		private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("ListaVotos");

        public ListaVotos()
            : base()
		{

			
            string select="distinct configuracion_votos.*";
			string from="configuracion_votos";
			//creo el select
			base.SetSelect(select);
			//creo el from
			base.SetFrom(from,"","");
			//creo la ordenacion de los datos
            base.SetOrderBy("initramo,fintramo,tiposuperficie");
			
			const_lista.SetMetodo("LoadVotos");
			const_lista.SetClase("Votos");
			const_lista.SetLibreria("Votos.dll");
		}

		public Votos[] LoadVotos()
		{
			_logger.Debug("Entro en LoadVotos");
			Votos[] elem_devueltos=new Votos[0];
			object[] o_elem_devueltos;
			try
			{
				_logger.Debug("Llamo a construir get Lista");
				o_elem_devueltos= const_lista.GetLista();
			}
			catch
			{
				//error en el listado
				err.SetCodigo("ListaUsuarios-LoadVotos-1");
				// On failure the result is null rather than an empty array, so callers can tell a
				// failed listing from an empty one.
				return null;
			}
			_logger.Debug("Mirar si hay resultados");
			if (o_elem_devueltos.Length>0)
			{
				elem_devueltos = new Votos[o_elem_devueltos.Length];
				//recorro el array para convertir
				for (int i = 0;i<o_elem_devueltos.Length;i++)
				{
					_logger.Debug("Recorro el array para convertir los resultados");
					// The cast throws if GetLista returns an element that is not a Votos.
					elem_devueltos[i] = (Votos)o_elem_devueltos[i];
				}
				//devuelvo el vector de votos
				_logger.Debug("devuelvo el vector de votos");
				return elem_devueltos;
			}
			else
			{
				// No rows still returns the zero-length array, but with an error code set.
				err.SetCodigo("ListaUsuarios-LoadVotos-2");
				return elem_devueltos;
			}
		}
	}
}
