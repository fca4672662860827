using System;
using System.Data.SqlClient;


namespace QUAVALIO
{
	/**
     * @class ListaSecundariosToma
     * 
     * @brief Clase derivada de la clase base ListaPadre, clase que realiza el tipo de búsqueda de todas 
     *        las instancias derivadas de la clase SecundarioToma
     */
	public class ListaSecundariosToma: ListaPadre
	{ 
		// LOGGING
		private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("ListaSecundariosToma");
		
		/**
		@method ListaSecundariosToma
		
		@brief Método constructor de la clase.
		@return Miembros necesarios para que el constructor pueda crear objetos SecundarioToma. 
		*/
		public ListaSecundariosToma()
		{
			_logger.Info("Constructor ListaSecundariosToma");
			// Column order and names here must match what LoadSecundarioToma in SecundarioToma
			// reads from each row.
			SetSelect("id_secundario_linea, nombre_telecontrol,descripcion, forma_calculo, presion_maxima, caudal_maximo, presion_nominal, contador, limitador_caudal, regulador_presion");
  	        SetFrom("secundario_toma","","");
			const_lista.SetMetodo("LoadSecundarioToma");
			const_lista.SetClase("SecundarioToma");
			const_lista.SetLibreria("SecundarioToma.dll");	
			_logger.Info("Fin Constructor ListaSecundariosToma");

		}
		
		
		/**
		@method LoadSecundarioToma
		
		@brief Método que construye el vector necesario para obtener el array con todos los valores del tipo de objeto deseado
		@return Array  de valores del tipo de objeto deseado 
		*/
		public SecundarioToma[] LoadSecundarioToma()
		{
		  _logger.Info("LoadSecundarioToma Inicializo Vectores");
		  SecundarioToma[] vResultado = new SecundarioToma[0];
		  object[] resultado = new object[0];
		  try
		  {
		     _logger.Info("LoadSecundarioToma Antes de llamar al constructor Lista");
		     // GetLista builds its objects by calling the method, class and library set in the
		     // constructor, so those three strings must keep matching SecundarioToma.dll.
		     resultado = const_lista.GetLista();
		     _logger.Info("LoadSecundarioToma Fin llamada constructor lista");
		  }
		  catch
		  {
		     // Any exception from the query is swallowed; callers see only null plus this error
		     // code.
		     err.SetCodigo("ListaSecundariosToma-LoadSecundarioToma-1");
		     _logger.Info("Error en llamada constructor lista");
		     return null;
		  }
		  _logger.Info("LoadSecundarioToma comprobar vector resultado " + resultado.Length);
		  if(resultado.Length > 0)
		  {
		      _logger.Info("LoadSecundarioToma Recorrer Vector Resultado");
			  vResultado = new SecundarioToma[resultado.Length];
		      for(int i = 0; i < resultado.Length; i++)
			  {
			  	_logger.Info("LoadSecundarioToma Dentro de bucle recuperando elementos");
			  	// Cast is unchecked: an element from GetLista that is not a SecundarioToma throws
			  	// InvalidCastException here, outside the try, so it is not turned into an error
			  	// code.
			  	vResultado[i] = (SecundarioToma)resultado[i];
			  }
			  _logger.Info("LoadSecundarioToma devuelvo resultado");
			  return vResultado;	
		  }
		  else
		  {
		  	_logger.Info("LoadSecundarioToma La consulta es 0 elementos");
		  	err.SetCodigo("ListaSecundariosTomas-LoadSecundarioToma-2"); // AVISO resultado vacio, no hay SecundariosToma que devolver.
		  	// An empty result also returns null rather than an empty array, so callers must check
		  	// for null in both cases and read the error code to tell them apart.
		  	return null;
		  }
			
		}
		
	}
}
