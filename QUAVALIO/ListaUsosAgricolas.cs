namespace QUAVALIO
{
	/**
	 * Class ListaUsosAgricolas
	 * This class is in charge of get the list of usos_agricolas from Database
	 * it calls to GetLista in ConstructorLista with especific parameters
	 * for recover information
	 */
	public class ListaUsosAgricolas: ListaPadre
	{
        static private log4net.ILog _logger = log4net.LogManager.GetLogger("ListaUsosAgricolas");
		/**
		 * Constructor ListaUsosAgricolas
		 * Set SQL and DataBase values for use with GetLista
		 */
		public ListaUsosAgricolas()
		{
			string sqlfrom = "uso_agricola.id_uso, uso_agricola.coef_amortizacion, uso_agricola.id_rel_tipo_riego_parcela, uso_agricola.superficie ";
			string tablefrom = "uso_agricola";
		
			base.SetSelect(sqlfrom);
			// Only the table is set; the two empty strings leave the remaining from-clause
			// arguments unused, so no join or filter is applied here.
			base.SetFrom(tablefrom,"","");
			// Method, class and library name tell ConstructorLista how to turn each row into an
			// object.
			const_lista.SetMetodo("LoadUsoAgricola");
			const_lista.SetClase("UsoAgricola");
			const_lista.SetLibreria("UsoAgricola.dll");
		}
		/**
		 * Function LoadUsoAgricola
		 * It picks all usos agricolas in Database 
		 * calling to GetLista from ConstructorLista
		 * @return UsoAgricola list or null
		 */
		public UsoAgricola[] LoadUsoAgricola()
		{
            _logger.Info("Inicio la entrada en LoadUsoAgricola");
			UsoAgricola[] usos_agricolas=new UsoAgricola[0];
			object[] lista;
			
			try
			{
                _logger.Info("Get Lista de usos Agricolas");
				lista=const_lista.GetLista();
                _logger.Info("He vuelto de Get Lista Bien");
			}
			catch
			{
                _logger.Error("Error al recuperar lista");
				err.SetCodigo("ListaUsosAgricolas-LoadUsosAgricolas-1");
				// Null means retrieval failed and the code is in err; an empty array means the
				// query succeeded with no rows, so callers must tell the two apart.
				return null;
			}
			if(lista.Length > 0)
			{
                _logger.Info("Hay Resultado de usos agricolas");
				usos_agricolas=new UsoAgricola[lista.Length];
				for(int i=0;i<lista.Length;i++)
				{
					// Each element must already be a UsoAgricola built by the configured loader;
					// any other type throws InvalidCastException here, outside the try.
					usos_agricolas[i]=(UsoAgricola)lista[i];
				}
			}
            _logger.Info("Devuelvo Usos Agricolas");
			return usos_agricolas;
		}
        /**
    * Function LoadUsoAgricolaWithUsuarios
    * It picks all usos agricolas with their usuarios in Database 
    * calling to GetLista from ConstructorLista with LoadUsoAgricolaWithUsuarios as metodo
    * @return UsoAgricola list or null
    */
        public UsoAgricola[] LoadUsoAgricolaWithUsuarios()
        {
            _logger.Info("Inicio la entrada en LoadUsoAgricola");
            // This overwrites the method name on the shared const_lista and is never restored, so
            // a later LoadUsoAgricola call on the same instance still uses
            // LoadUsoAgricolaWithUsuarios.
            const_lista.SetMetodo("LoadUsoAgricolaWithUsuarios");
            UsoAgricola[] usos_agricolas = new UsoAgricola[0];
            object[] lista;

            try
            {
                _logger.Info("Get Lista de usos Agricolas");
                lista = const_lista.GetLista();
                _logger.Info("He vuelto de Get Lista Bien");
            }
            catch
            {
                _logger.Error("Error al recuperar lista");
                // Same error code as LoadUsoAgricola, so the code alone does not show which of the
                // two loads failed.
                err.SetCodigo("ListaUsosAgricolas-LoadUsosAgricolas-1");
                return null;
            }
            if (lista.Length > 0)
            {
                _logger.Info("Hay Resultado de usos agricolas");
                usos_agricolas = new UsoAgricola[lista.Length];
                for (int i = 0; i < lista.Length; i++)
                {
                    usos_agricolas[i] = (UsoAgricola)lista[i];
                }
            }
            _logger.Info("Devuelvo Usos Agricolas");
            return usos_agricolas;
        }
    }
}
