namespace QUAVALIO
{
	using log4net;

	/// <summary>
	///Fichero:ListaDefinicionFormula.cs
	///Descripción:clase que proporciona los métodos especificados en el ConstructorLista
	///para construir DefinicionFormula de la base de datos
	///Versión:0.1
	///Fecha: 08/01/2007
	/// </summary>
	public class ListaDefinicionFormula: ListaPadre
	{

		 //inicialización del log
		 //log para esta clase
		private static readonly ILog _logger  = LogManager.GetLogger("ListaDefinicionFormula");

		public ListaDefinicionFormula()
		{
			base.SetSelect( "id, orden, id_tipo, constante, variable, id_operacion, id_formula" );
			base.SetFrom( "definicion_formula", "", "" );
			// Rows come back sorted by orden, the order in which the formula steps apply.
			base.SetOrderBy( "orden");
			// const_lista builds each row by calling LoadDefinicionFormula on class
			// DefinicionFormula in DefinicionFormula.dll, so these three names must match that
			// library.
			this.const_lista.SetMetodo( "LoadDefinicionFormula" );
			this.const_lista.SetClase( "DefinicionFormula" );
			this.const_lista.SetLibreria( "DefinicionFormula.dll" );

		}

		
		/// <summary>
		/// Returns null, never an empty array, both when loading throws and when no rows come back;
		/// callers tell the two apart only by the error code set in err.
		/// </summary>
		public DefinicionFormula[] LoadDefinicionFormula()
		{
			DefinicionFormula[] definicionFormula = new DefinicionFormula[0];
			object[] iList = new object[0];

			try
			{
				//aquí me traigo el listado
				iList =( object[] ) this.const_lista.GetLista();
			}
			catch
			{
				this.err.SetCodigo( "ListaDefinicionFormula-LoadDefinicionFormula-1" );
				return null;
			}

			if ( iList.Length > 0 )
			{
				_logger.Debug("Numero de elementos recuperados " + iList.Length);

				definicionFormula = new DefinicionFormula[ iList.Length ];

				for( int i=0; i < iList.Length; i++ )
				{
					// The cast throws InvalidCastException if const_lista returns anything other
					// than DefinicionFormula objects.
					definicionFormula[ i ] =( DefinicionFormula ) iList[ i ];
				}
				 _logger.Debug ("Elementos en vector item " + definicionFormula.Length);
				return definicionFormula;
			}
			else
			{
				this.err.SetCodigo( "ListaDefinicionFormula-LoadDefinicionFormula-2" );
				return null;
			}
		}

	}
}
