
/*
 * Builds a query that left joins hydrant points to their formulas through the relation table,
 * ordered by hydrant name, then returns the fetched rows as a Formula array. The constructor sets
 * up the query and gives const_lista the method, class and library names. LoadFormula then calls
 * const_lista.GetLista and casts each result.
 */
using log4net;
using log4net.Core;

namespace QUAVALIO
{
	public class ListaFormula : ListaPadre
	{
		private static readonly ILog _logger = LogManager.GetLogger("ListaFormula");

		public ListaFormula() : base()
		{
			SetSelect (
				"punto_hidrante.id as idhidrante, " +
				"punto_hidrante.nombre as hidrante, " + 
				"formula.id as id, " + 
				"formula.descripcion as descripcion"
				);
			// Because these are left joins, hydrants with no linked formula still produce rows,
			// with null formula id and description.
			SetFrom ("punto_hidrante left join (rel_hidrante_formula left join formula on rel_hidrante_formula.id_formula = formula.id) on punto_hidrante.id = rel_hidrante_formula.id_hidrante", "", "");
			SetOrderBy ("punto_hidrante.nombre");

			const_lista.SetMetodo("LoadFormula");
			const_lista.SetClase("Formula");
			const_lista.SetLibreria("Formula.dll");
		}

		public Formula[] LoadFormula ()
		{
			Formula[] elemento = new Formula[0];
			object[] param = new object[0];

			try {
				param = const_lista.GetLista();
			} catch {
				err.SetCodigo("ListaFormula-LoadFormula-1");
				return null;
			}

			if (param.Length > 0) {

				_logger.Debug("Numero de elementos recuperados "+param.Length.ToString());


				elemento = new Formula[param.Length];
				
				for (int i = 0; i < param.Length; i++)
				{
					// An element that is not a Formula throws InvalidCastException, and nothing
					// here catches it.
					elemento[i] = (Formula)param[i];
				}

				_logger.Debug("Elementos en vector item "+elemento.Length.ToString());

				return elemento;
			} else {
				err.SetCodigo("ListaFormula-LoadFormula-2");
				return null;
			}
		}
	}
}
