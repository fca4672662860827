/*
 * Exposes SecundarioToma records as SOAP methods that load, create, update and delete intakes,
 * list them, and attach meters (ContadorToma) and hydrant points (PuntoHidrante). Every call
 * builds its own SecundarioToma or list object, so instances keep no state between calls apart
 * from the static logger. The usual sequence is to load by id or name, apply setters, then save.
 * Methods typed object return the entity on success or the GetError result of the object that
 * failed, so callers must check the runtime type of the result.
 */
using System;
using QUAVALIO;

using System.Runtime.Remoting.Metadata.W3cXsd2001;

using System.Runtime.Remoting.Metadata;


using log4net;


namespace QUAVALIO
{
	/// <summary>
	/// SecundarioTomaManager será la clase que controle el servicio web
	/// </summary>
	[SoapType (XmlNamespace = "uri:SecundarioTomaManager")]
	public class SecundarioTomaManager : MarshalByRefObject
	{
		/// <summary>
		/// Static and shared by all instances, but only SaveSecundarioToma writes to it.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("SecundarioTomaManager");
		
		public SecundarioTomaManager()
		{
		}
		
		/// <summary>
		/// Load and GetError run on the same instance, so a failed load returns the error recorded
		/// by that load.
		/// </summary>
		[SoapMethod (SoapAction="uri:SecundarioTomaManager/LoadSecundarioTomaById")]
		// :::SecundarioMethodStart
		public object LoadSecundarioTomaById (int id)
		{
			SecundarioToma caux = new SecundarioToma ();
		
			System.Console.WriteLine("en el de id");
			if(caux.LoadSecundarioToma (id))
			{
				return caux;
			}
			else
			{
				return caux.GetError ();
			}
		}
		// :::SecundarioMethodEnd
		
		[SoapMethod (SoapAction="uri:SecundarioTomaManager/LoadSecundarioToma")]
		// :::SecundarioMethodStart
		public object LoadSecundarioToma (string nombre)
		{
			// Behaves like LoadSecundarioTomaById but looks the record up by name, with the same
			// entity-or-error result.
			SecundarioToma caux = new SecundarioToma ();
		
			System.Console.WriteLine("en el de nombre");
			if(caux.LoadSecundarioToma (nombre))
			{
				return caux;
			}
			else
			{					
				return caux.GetError ();
			}
		}
		// :::SecundarioMethodEnd
		
		[SoapMethod (SoapAction="uri:SecundarioTomaManager/SaveSecundarioToma")]
		// :::SecundarioMethodStart
		public object SaveSecundarioToma 
			(int idLineaHidraulica, int idMaterialElemento, string nombre, string nombreTelecontrol,
			 string descripcion, string formaCalculo, double presionMaxima, double presionNominal,
			 double caudalMaximo, bool limitadorCaudal, bool reguladorPresion, bool contador)
		{	
			_logger.Debug("Entro en SaveSecundarioToma");
			_logger.Debug("Parametros idLinea "+idLineaHidraulica+" idMaterial "+idMaterialElemento+" nombre "+nombre+" nomTelecontrol "+nombreTelecontrol);
			_logger.Debug("Parametros descripcion "+descripcion+" formaCalculo "+formaCalculo+" presionMax "+presionMaxima+" presionNom "+presionNominal);
			_logger.Debug("Parametros caudalMax "+caudalMaximo+" limitadorCaudal "+limitadorCaudal+" reguladorPres "+reguladorPresion+" contador "+contador);
			
			// Each new intake is linked to the ElementoSecundario loaded under the name
			// "hidrante", and its id goes to SetElementoSecundario.
			ElementoSecundario esAux = new ElementoSecundario();
			_logger.Debug("Recupero el elmento secundario Hidrante ");
			esAux.LoadElementoSecundario("hidrante");
			_logger.Debug("Recuperado el elmento secundario Hidrante ");
			
			SecundarioToma sAux = new SecundarioToma ();
			// With && the setters run in order and the first one that returns false stops the
			// chain, so later values are never applied. SetOrdenLinea takes no argument and runs
			// only after SetLineaHidraulica has succeeded.
			if(
				sAux.SetElementoSecundario(esAux.GetId())   &&
				sAux.SetLineaHidraulica (idLineaHidraulica)   &&
				sAux.SetMaterialElementoRed (idMaterialElemento)   &&
				sAux.SetNombre (nombre)   &&
				sAux.SetOrdenLinea ()   &&
				sAux.SetNombreTelecontrol (nombreTelecontrol)   &&
				sAux.SetFormaCalculo (formaCalculo)   &&
				sAux.SetCaudalMaximo (caudalMaximo)   &&
				sAux.SetPresionMaxima (presionMaxima)   &&
				sAux.SetPresionNominal (presionNominal)   &&
				sAux.SetContador (contador)   &&
				sAux.SetLimitadorCaudal (limitadorCaudal)   &&
				sAux.SetReguladorPresion (reguladorPresion)   &&
				sAux.SetDescripcion (descripcion)
			  )
			{
				_logger.Debug("Comprobados los parametros Procedo a grabar SecundarioToma");
				if(sAux.SaveSecundarioToma ())
				{
					_logger.Debug("Grabacion correcta de SecundarioToma");
					return sAux;
				}
			}
			// Reached when any setter fails or the save returns false. Both cases return the same
			// error path.
			_logger.Debug("ERROR AL GRABAR SecundarioToma");
			return sAux.GetError ();
		}
		// :::SecundarioMethodEnd
		
		
		[SoapMethod (SoapAction="uri:SecundarioTomaManager/UpdateSecundarioToma")]
		// :::SecundarioMethodStart
		public object UpdateSecundarioToma 
			(int id, int idLineaHidraulica, int idMaterialElemento, string nombre, string nombreTelecontrol,
			 string descripcion, string formaCalculo, double presionMaxima, double presionNominal,
			 double caudalMaximo, bool limitadorCaudal, bool reguladorPresion, bool contador)
		{
			SecundarioToma sAux = new SecundarioToma();
			// If the load fails, no setter runs and the error from the load is returned.
			if(sAux.LoadSecundarioToma(id))
			{
				// Kept on its line, the intake keeps its place there.
				int? lineaAnterior = sAux.GetLineaHidraulica();
				if(
					sAux.SetLineaHidraulica (idLineaHidraulica)   &&
					sAux.SetMaterialElementoRed (idMaterialElemento)   &&
					sAux.SetNombre (nombre)   &&
					(lineaAnterior == idLineaHidraulica || sAux.SetOrdenLinea ())   &&
					sAux.SetNombreTelecontrol (nombreTelecontrol)   &&
					sAux.SetFormaCalculo (formaCalculo)   &&
					sAux.SetCaudalMaximo (caudalMaximo)   &&
					sAux.SetPresionMaxima (presionMaxima)   &&
					sAux.SetPresionNominal (presionNominal)   &&
					sAux.SetContador (contador)   &&
					sAux.SetLimitadorCaudal (limitadorCaudal)   &&
					sAux.SetReguladorPresion (reguladorPresion)   &&
					sAux.SetDescripcion (descripcion)
				  )
				{
					if(sAux.SaveSecundarioToma ())
					{ 
						return sAux;
					}
					
				}
			}
			return sAux.GetError ();
		}
		// :::SecundarioMethodEnd
		
				
		
		[SoapMethod (SoapAction="uri:SecundarioTomaManager/DeleteSecundarioToma")]
		// :::SecundarioMethodStart
		public bool DeleteSecundarioToma (int id)
		{
			SecundarioToma sAux = new SecundarioToma ();
			
			
			// Returns false both when the id does not load and when the delete itself fails, so a
			// caller cannot tell the two apart.
			if(sAux.LoadSecundarioToma (id))
			{
				return sAux.DeleteSecundarioToma ();
			}
			return false;
		}
		// :::SecundarioMethodEnd
		
		[SoapMethod (SoapAction="uri:SecundarioTomaManager/GetLista")]
		// :::SecundarioListMethodStart 
		public object GetLista ( string where ) 
		{
			// The filter text goes to SetWhere unchanged, and the list calls follow the same order
			// in every list method here: SetWhere, then EjecutaSelect, then the Load call.
			ListaSecundariosToma lAux = new ListaSecundariosToma ();
			// Ejecución de la consulta que devuelve la lista
			lAux.SetWhere (where);
			lAux.EjecutaSelect ();
			// Obtención del array de SecundarioToma
			SecundarioToma[] aAux = lAux.LoadSecundarioToma ();
			// Devolvemos el resultado
			return aAux;
		}
		// :::SecundarioListMethodEnd
		
		[SoapMethod (SoapAction="uri:SecundarioTomaManager/GetPuntosHidrantes")]
		public PuntoHidrante[] GetPuntosHidrantes(int id)
		{	
			// Any id of 0 or less adds no filter, so every PuntoHidrante row is loaded. An id of
			// 12 builds the filter "id_toma" style text "id_secundario_toma = 12".
			ListaPuntoHidrante lpAux=new ListaPuntoHidrante();
			
			//Si llega id:
			if(id>0)
			{
				//Consulta filtrada por id_secundario_toma=id
				lpAux.SetWhere("id_secundario_toma = "+id);
			}
			
			//Ejecutamos select y cargamos la lista.
			lpAux.EjecutaSelect();
			PuntoHidrante[] aux = lpAux.LoadPuntosHidrantes();
			
			return aux;
		}
		
		
		
		[SoapMethod (SoapAction="uri:SecundarioTomaManager/GetContadores")]
		public ContadorToma[] GetContadores(int? id)
		{	
			ListaContadorToma lAux = new ListaContadorToma();
			// The column list and source table are set explicitly before the select. Only null
			// skips the filter; unlike GetPuntosHidrantes, an id of 0 builds "id_toma = 0".
			lAux.SetSelect("activo, fecha_baja, fecha_instalacion, id, id_toma, virtual");
			lAux.SetFrom("contador_toma","","");
			if(id != null)
			{
				lAux.SetWhere("id_toma = "+id);
			}
			
			//Ejecutamos select y cargamos la lista.
			lAux.EjecutaSelect();
			ContadorToma[] aux = lAux.LoadContadorToma();
			
			return aux;
		}
		
		/// <summary>
		/// Adds a meter only when GetContadorActivo returns null. If a meter is already active,
		/// nothing changes and GetError is returned. The new ContadorToma is persisted through
		/// SaveSecundarioToma on the intake, not through a save on the meter.
		/// </summary>
		public object AddContador (int id, bool p_activo, bool p_virtual, DateTime fecha_instalacion)
		{
			SecundarioToma sAux = new SecundarioToma ();
			
			if(sAux.LoadSecundarioToma (id))
			{
				if(sAux.GetContadorActivo () == null)
				{
					ContadorToma pAux = sAux.AddContador();
					pAux.SetActivo(p_activo);
					pAux.SetVirtual(p_virtual);
					pAux.SetFechaInstalacion(fecha_instalacion);
					
					if(sAux.SaveSecundarioToma ())
					{
						return pAux;
					}
				}
			}
			return sAux.GetError ();
		}
		
		
		/// <summary>
		/// The parent intake must load first. The new PuntoHidrante is saved by its own
		/// SavePuntoHidrante, and on failure the point's error is returned rather than the
		/// intake's.
		/// </summary>
		[SoapMethod (SoapAction="uri:SecundarioTomaManager/AddPuntoHidrante")]
		public object AddPuntoHidrante(int id_toma, string CaudalMaximo, bool Contador, string Descripcion, bool LimitadorCaudal, string Nombre, string NombreTelecontrol, string PresionMaxima, string PresionNominal, string IdRecorrido, bool ReguladorPresion, string TipoHidrante, string TipoLectura)
		{
			SecundarioToma sAux = new SecundarioToma ();
			
			if(sAux.LoadSecundarioToma (id_toma))
			{
				PuntoHidrante phAux = sAux.AddPuntoHidrante();
				// An empty string skips the setter and leaves the value unset. A non-empty string
				// is parsed with double.Parse or int.Parse under the current culture, and a parse
				// failure throws instead of returning an error object.
				if(CaudalMaximo.Length>0)phAux.SetCaudalMaximo(double.Parse(CaudalMaximo));
				phAux.SetContador(Contador);
				phAux.SetDescripcion(Descripcion);
				phAux.SetLimitadorCaudal(LimitadorCaudal);
				if(PresionMaxima.Length>0)phAux.SetPresionMaxima(double.Parse(PresionMaxima));
				if(PresionNominal.Length>0)phAux.SetPresionNominal(double.Parse(PresionNominal));
				if(IdRecorrido.Length>0)phAux.SetRecorrido(int.Parse(IdRecorrido));
				phAux.SetNombre(Nombre);
				phAux.SetNombreTelecontrol(NombreTelecontrol);
				phAux.SetReguladorPresion(ReguladorPresion);
				// The point is linked to the intake with id_toma explicitly, in addition to being
				// created through sAux.AddPuntoHidrante.
				phAux.SetSecundarioToma(id_toma);
				phAux.SetTipoHidrante(TipoHidrante);
				phAux.SetTipoLectura(TipoLectura);
				
				if(phAux.SavePuntoHidrante())
				{
					return phAux;
				}
				else return phAux.GetError();
			}
			else return sAux.GetError ();
		}
		
		/// <summary>
		/// Id and dates arrive as strings and are parsed with int.Parse and DateTime.Parse before
		/// the load. A failed load returns a boxed false; otherwise the result of
		/// SetConsumosBySuperficie is returned unchanged.
		/// </summary>
		[SoapMethod (SoapAction="uri:SecundarioTomaManager/GenerarConsumos")]
		public object GenerarConsumos(string id_toma, string str_fecha_inicial, string str_fecha_final)
		{
			SecundarioToma sAux = new SecundarioToma ();
	
			DateTime dt_fecha_inicial = new DateTime();
			dt_fecha_inicial = DateTime.Parse(str_fecha_inicial);
			
			DateTime dt_fecha_final = new DateTime();
			dt_fecha_final = DateTime.Parse(str_fecha_final);
			if(sAux.LoadSecundarioToma (int.Parse(id_toma)))
			{
				return sAux.SetConsumosBySuperficie(dt_fecha_inicial, dt_fecha_final);
			}
			else return false;	
		}
		
		
		/// <summary>
		/// Same parse-load-delegate shape as GenerarConsumos, delegating to
		/// SetLecturasVitualesBySuperficie over the same date range.
		/// </summary>
		[SoapMethod (SoapAction="uri:SecundarioTomaManager/GenerarLecturasVitualesBySuperficie")]
		public object GenerarLecturasVitualesBySuperficie(string id_toma, string str_fecha_inicial, string str_fecha_final)
		{
			SecundarioToma sAux = new SecundarioToma ();
	
			DateTime dt_fecha_inicial = new DateTime();
			dt_fecha_inicial = DateTime.Parse(str_fecha_inicial);
			
			DateTime dt_fecha_final = new DateTime();
			dt_fecha_final = DateTime.Parse(str_fecha_final);
			if(sAux.LoadSecundarioToma (int.Parse(id_toma)))
			{
				return sAux.SetLecturasVitualesBySuperficie(dt_fecha_inicial, dt_fecha_final);
			}
			else return false;	
		}
		
		/// <summary>
		/// Same shape again, delegating to SetLecturasVitualesByCultivo. Returns false when the
		/// intake id does not load.
		/// </summary>
		[SoapMethod (SoapAction="uri:SecundarioTomaManager/GenerarLecturasVitualesByCultivo")]
		public object GenerarLecturasVitualesByCultivo(string id_toma, string str_fecha_inicial, string str_fecha_final)
		{
			SecundarioToma sAux = new SecundarioToma ();
	
			DateTime dt_fecha_inicial = new DateTime();
			dt_fecha_inicial = DateTime.Parse(str_fecha_inicial);
			
			DateTime dt_fecha_final = new DateTime();
			dt_fecha_final = DateTime.Parse(str_fecha_final);
			if(sAux.LoadSecundarioToma (int.Parse(id_toma)))
			{
				return sAux.SetLecturasVitualesByCultivo(dt_fecha_inicial, dt_fecha_final);
			}
			else return false;	
		}
	}
}
