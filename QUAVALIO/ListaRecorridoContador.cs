/*
 * Sets up a list query over rel_recorrido_hidrante and turns its rows into a RecorridoContador
 * array. The constructor sets the select, source table, ordering and loading metadata on inherited
 * members. LoadContadoresRecorrido then fetches through const_lista and casts each element.
 */
using System;
using log4net;

namespace QUAVALIO
{
	public class ListaRecorridoContador: ListaPadre
	{
		private static readonly ILog _logger = LogManager.GetLogger("ListaRecorridoContador");
		
		public ListaRecorridoContador():base()
		{
			_logger.Info("constructor de Lista Recorrido Contador");			
			SetSelect("distinct id, id_recorrido, id_pto_hidrante, n_orden");	
			SetFrom("rel_recorrido_hidrante","","");
			const_lista.SetMetodo("LoadContadorRecorrido");
			const_lista.SetClase("RecorridoContador");
			const_lista.SetLibreria("RecorridoContador.dll");

			SetOrderBy("n_orden");
			_logger.Info("Fin constructor de Lista Punto Hidrante Parcela");					
		}
	
	#region interfaz publica
	/// <summary>Devuelve un vector con los rel_recorrido_contador, pasandole el resultado de
	/// la select</summary>
		public RecorridoContador[] LoadContadoresRecorrido()
		{
			_logger.Info("Load Contadores Recorrido Inicializo vectores");			
			RecorridoContador[] red=new RecorridoContador[0];			
			object[] resultado=new object[0];
			try
			{
				_logger.Info("Recupero la Lista");			
				//recupero el resultado de la sentencia select				
				resultado=const_lista.GetLista();				
				_logger.Info("Fin de recuperar la Lista");			
			}
			catch(Exception err)
			{
				_logger.Info("error"+err);			
				this.err.SetCodigo("ListaRecorridoContador-LoadContadoresRecorrido-1");
				// A failed fetch returns null rather than the empty array, so callers must
				// null-check and read the code set on err.
				return null;				
			}
			//comprueba si ha devuelto datos
			if(resultado.Length >0)
			{
				_logger.Info("Resultado mayor que 0");							
				// The array is sized to the exact result count, so 3 rows fill indices 0 to 2.
				red=new RecorridoContador[resultado.Length];
				_logger.Info("Pasando resultado");							
				// The casts run outside the try, so an element that is not a RecorridoContador
				// throws to the caller.
				for(int i=0;i<resultado.Length;i++)
				
					red[i]=(RecorridoContador)resultado[i];	
								
				_logger.Info("Devuelve vector punto hidrante parcela"); 
				return red;
			}
			else
			{
				//no hay elementos
				_logger.Info("error de puntos hidrantes");							
				// An empty result also yields null with an error code, never an empty array.
				this.err.SetCodigo("ListaPuntoHidranteParcela-LoadPuntosHidrantesParcela-2");
				return null;
			}
		}
	#endregion
	}
}
