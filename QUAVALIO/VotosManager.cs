using System;
namespace QUAVALIO {
	using System.Runtime.Remoting.Metadata;
	using System.Runtime.Remoting.Metadata.W3cXsd2001;
			using log4net;
			
	/// <summary>
	/// Derives from MarshalByRefObject so it is reached through remoting; the SOAP namespace and
	/// actions form the remote contract.
	/// </summary>
	[SoapType( XmlNamespace="uri:VotosManager")]

	public  class VotosManager:MarshalByRefObject
	{

		private static readonly ILog _logger = LogManager.GetLogger("VotosManager");
		
		public VotosManager()
		{
		}
		
		/// <summary>
		/// Metodo que borra una votos sabiendo el id de la votos
		/// </summary>
		/// <param name="id">id de la votos a borrar</param>
		/// <returns>true si la votos ha sido borrada</returns>
	        [SoapMethod(SoapAction="uri:VotosManager/DeleteVotos")]
		public bool DeleteVotos (string id) {
			_logger.Info("Entro en DeleteVotos borrar el voto con ID "+ id);
			Votos votos = new Votos ();
	                _logger.Debug("Cargar el votos");
			// int.Parse throws on a null, non-numeric or out-of-range id, so the exception reaches
			// the caller instead of a false result.
			votos.LoadVotos(int.Parse(id));
			_logger.Debug("Llamo a DeleteVotos del Objeto Votos");
			return votos.DeleteVotos();
		}


		/// <summary>
		/// Metodo que borra toda la lista de votos completa
		/// </summary>
		/// <returns>true si la lista se ha borrado correctamente</returns>
	        [SoapMethod(SoapAction="uri:VotosManager/DeleteAllVotos")]
		public bool DeleteAllVotos () {
			ListaVotos ListaVotoss = new ListaVotos ();
			if ( ListaVotoss.EjecutaSelect() ) {
				Votos [] listaVotos = ListaVotoss.LoadVotos();
				for (int i=0;i<listaVotos.Length;i++) {
					// Each id goes back through DeleteVotos, so every row is loaded again before
					// it is deleted; the result of each delete is not checked.
					DeleteVotos(listaVotos[i].GetId().ToString());
				}
		
				// True means only that the select ran; an empty table also gives true.
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Metodo que guarda una votos
		/// </summary>
		/// <param name="nvotos">numero de votos</param>
		/// <param name="nhas">numero de hectareas</param>
		/// <param name="iniTramo">inicio del tramo</param>
		/// <param name="finTramo">fin del tramo</param>
		/// <param name="tipoCalculo">tipo de calculo</param>
		/// <param name="tipoSuperficie">tipo de superficie</param>
		/// <param name="tipoRegla">tipo de regla</param>
		/// <returns>true si la votos ha sido grabada</returns>
	        [SoapMethod(SoapAction="uri:VotosManager/SaveVotos")]
		public bool SaveVotos (double nvotos, double nhas, double iniTramo, double finTramo, string tipoCalculo, string tipoSuperficie, string tipoRegla) {
			_logger.Info("Entro en SaveVotos");
			Votos votos = new Votos ();
			votos.SetNVotos(nvotos);
			votos.SetNHas(nhas);
			votos.SetIniTramo(iniTramo);
			votos.SetFinTramo(finTramo); 
			votos.SetTipoCalculo(tipoCalculo);
			votos.SetTipoSuperficie(tipoSuperficie);
			votos.SetTipoRegla(tipoRegla);  

			_logger.Debug("Llamo a grabar votos");
			if (votos.SaveVotos()) {
				_logger.Debug("Votos bien grabado");
				return true;
			}
			else {
			        _logger.Debug("Error al grabar votos");
				return false;
			}

		}

		/// <summary>
		/// Metodo que envia hacia la interfaz grafica la Lista de todos los votos que hay
		/// guardados en la tabla Votos de la base de datos
		/// </summary>
		/// <returns>lista de votos</returns>
	        [SoapMethod(SoapAction="uri:VotosManager/GetLista")]
		public object GetLista () {
                               ListaVotos listaVotos = new ListaVotos();
                               if (listaVotos.EjecutaSelect()) { 
		                 Votos[] lista=listaVotos.LoadVotos();
                                 return (lista);
                               } else
                                 return (listaVotos.GetError());
		}
	}
}
