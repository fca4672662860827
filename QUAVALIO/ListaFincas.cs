namespace QUAVALIO
{
    /// <summary>
    /// Builds the list of fincas: the constructor sets up the query and the loader settings, and
    /// LoadFinca turns the loaded objects into a Finca array.
    /// </summary>
    public  class ListaFincas : ListaPadre
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("ListaFincas");
        public ListaFincas()
        {
            string select = "id, nombre";
            string from = "finca";
            // Asks for the id and nombre columns of the finca table, passing empty strings as the
            // other two SetFrom arguments.
            this.SetSelect(select);
            this.SetFrom(from, "", "");
            this.const_lista.SetMetodo("LoadFinca");
            this.const_lista.SetClase("Finca");
            this.const_lista.SetLibreria("Finca.dll");
        }

        public Finca[] LoadFinca()
        {
            _logger.Info("Entro en loadFinca");
            // Starts as a zero-length array, so an empty list returns an empty array, not null.
            Finca[] fincas = new Finca[0];
            object[] origen;
            try {
                _logger.Debug("paso la información de la lista a vector resultado");
                origen = this.const_lista.GetLista();
            }catch {
                // Any exception from GetLista records the error list and code and returns null,
                // which callers can tell apart from an empty result.
                this.err.AddListaErrores(this.err.GetLista());
                this.err.SetCodigo("ListaFincas-LoadFinca-1");
                _logger.Debug("Error ListaFincas-LoadFinca-1");
                return null;
            }
            if (origen.Length > 0)
            {
                _logger.Debug("Hay información en la lista de fincas numero de elementos " + origen.Length.ToString());
                fincas = new Finca[origen.Length];

                for (int i = 0; i < origen.Length; i++)
                {

                    // This cast is outside the try, so an element that is not a Finca throws
                    // InvalidCastException to the caller.
                    fincas[i] = (Finca)origen[i];
                }
                _logger.Debug("Devuelvo la lista de fincas");
                return fincas;
            }
            else
            {
                _logger.Debug("Hay 0 fincas en la lista");
                return fincas;
            }
            
        }

    }
}
