/*
 * Configures an inherited list query over the emitido_primer_recibo table and loads its rows as
 * EmitidoPrimerRecibo objects. The constructor sets the select, from and order-by clauses and
 * tells const_lista which loader method, class and library to use; LoadEmitidosPrimerRecibo then
 * fetches through const_lista and casts each row.
 */
using System;

namespace QUAVALIO
{
	using System;
  using log4net;
	
	/// <summary>
	/// CLASE : ListaEmitidoPrimerRecibo
	/// </summary>
  public class ListaEmitidoPrimerRecibo : ListaPadre
  {
		private static readonly ILog _logger = LogManager.GetLogger("ListaEmitidoPrimerRecibo");

    public ListaEmitidoPrimerRecibo() 
    {
			_logger.Info("constructor de Lista Punto Hidrante Parcela");

			base.SetSelect("distinct emitido_primer_recibo.*");
			base.SetFrom("emitido_primer_recibo","","");

			const_lista.SetMetodo("LoadEmitidoPrimerRecibo");
			const_lista.SetClase("EmitidoPrimerRecibo");
			const_lista.SetLibreria("EmitidoPrimerRecibo.dll");

			base.SetOrderBy("id_banco_comunidad");

			_logger.Info("Fin constructor de Lista EmitidoPrimerRecibo");

    }//Fin de ListaEmitidoPrimerRecibo
    
    public EmitidoPrimerRecibo [] LoadEmitidosPrimerRecibo()
      {
				    
				_logger.Info("Load EmitidoPrimerRecibo Inicializo vectores");
				EmitidoPrimerRecibo [] salida = new EmitidoPrimerRecibo[0];
				object [] Result = new object[0];
		
				try{
					_logger.Info("Recupero la Lista");
					Result = const_lista.GetLista();
					_logger.Info("Fin de recuperar la Lista");
				}
				catch(Exception e1)
				{
					// A fetch exception is swallowed: callers get null and the error code ending
					// -1 in err.
					_logger.Info("error"+e1);
					err.SetCodigo("ListaEmitidoPrimerRecibo-LoadEmitidosPrimerRecibo-1");
					return null;
				} 
				
				// An empty result also yields null, with code ending -2, never an empty array, so
				// only err distinguishes it from a failed fetch.
				if (Result.Length>0) 
				{
					_logger.Info("Resultado mayor que 0");
					
					salida = new EmitidoPrimerRecibo [Result.Length];
					
					_logger.Info("Pasando resultado");
					
					for (int i = 0; i < Result.Length; i ++) 
					{	
						// This cast sits outside the try, so an element of another type throws.
						salida[i] = (EmitidoPrimerRecibo)Result[i];
					}
					_logger.Info("Devuelve vector EmitidoPrimerRecibo");
					return salida;
				}
				else 
				{
					_logger.Info("error de EmitidoPrimerRecibo");
					err.SetCodigo("ListaEmitidoPrimerRecibo-LoadEmitidoPrimerRecibo-2"); 
					return null; 
				}
      
      }//Fin de LoadEmitidosPrimerRecibo
      
  }//Fin de ListaEmitidoPrimerRecibo

}
