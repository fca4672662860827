/*
 * Loads the rows of the uso_precario table as an array of UsoPrecario objects through the
 * inherited list machinery. The constructor sets the query's columns and table and names a loader
 * method, class and library on const_lista. Both Load methods call GetLista, turn a failure into a
 * null result with an error code, and cast each returned object to UsoPrecario.
 */
using System.Data.OleDb;
using log4net;
using log4net.Config;

namespace QUAVALIO
{
    /// <summary>
    /// Clase para hacer lista en base de datos de usos precarios
    /// </summary>
    public class ListaUsosPrecarios : ListaPadre
    {
        /// <summary>
        /// Pocedimiento constructor de la clase ListaUsosPrecarios
        /// </summary>
        public ListaUsosPrecarios()
        {
            // Only these three columns are selected, and the table is given with no join or
            // filter.
            string select = "uso_precario.id_uso, uso_precario.coef_amortizacion, uso_precario.superficie ";
            string from = "uso_precario";

            this.SetSelect(select);
            this.SetFrom(from, "", "");

            // These names stay on const_lista; LoadUsoPrecarioWithUsuarios replaces the method
            // name.
            const_lista.SetMetodo("LoadUsoPrecario");
            const_lista.SetClase("UsoPrecario");
            const_lista.SetLibreria("UsoPrecario.dll");

        }

        /// <summary>
        /// Procedimiento para cargar los registros de la tabla uso_precario
        /// </summary>
        /// <returns>devolucion array de objetos de la clase UsoPrecario</returns>
        public UsoPrecario[] LoadUsoPrecario()
        {
            _logger.Info("Inicio la entrada en LoadUsoPrecario");

            // Starting with an empty array means no rows gives a zero-length result, so null only
            // means failure.
            UsoPrecario[] x = new UsoPrecario[0];

            object[] o;
            try
            {
                _logger.Info("Get Lista de usos Precarios");
                o = const_lista.GetLista();
                _logger.Info("He vuelto de Get Lista Bien");
            }
            catch
            {
                // Any exception from GetLista is caught here: it is logged, an error code is set
                // on err, and null is returned.
                _logger.Error("Error al recuperar lista");
                err.SetCodigo("ListaUsosPrecarios-LoadUsosPrecarios-1");
                return null;
            }
			
			if (o.Length > 0)
			{
				_logger.Info("Hay Resultado de usos Precarios");
				x = new UsoPrecario[o.Length];
				for (int i = 0; i < o.Length; i++)
				{
					// The cast throws InvalidCastException for an element that is not a
					// UsoPrecario, and this loop does not catch it.
					x[i] = (UsoPrecario)o[i];
				}
			}

            _logger.Info("Devuelvo Usos Precarios");
            return x;
        }

        public UsoPrecario[] LoadUsoPrecarioWithUsuarios()
        {
            _logger.Info("Inicio la entrada en LoadUsoPrecario");
            // The method name is changed before GetLista and is still set after this call returns.
            const_lista.SetMetodo("LoadUsoPrecarioWithUsuarios");

            UsoPrecario[] x = new UsoPrecario[0];

            object[] o;
            try
            {
                _logger.Info("Get Lista de usos UsoPrecario");
                o = const_lista.GetLista();
                _logger.Info("He vuelto de Get Lista Bien");
            }
            catch
            {
                _logger.Error("Error al recuperar lista");
                err.SetCodigo("ListaUsosPrecarios-LoadUsosPrecarios-1");
                return null;
            }

            if (o.Length > 0)
            {
                _logger.Info("Hay Resultado de usos precarios");
                x = new UsoPrecario[o.Length];
                for (int i = 0; i < o.Length; i++)
                {
                    x[i] = (UsoPrecario)o[i];
                }
            }

            _logger.Info("Devuelvo Usos Precarios");
            return x;
        }

        /// <summary>
        /// A single named logger is shared by every instance of this class.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("ListaUsosPrecarios");
    }
}
