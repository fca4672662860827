/*
 * Serves industrial water uses over .NET remoting with SOAP actions. Each operation creates a
 * fresh UsoIndustrial, calls its load, save or delete methods, and returns either the entity or
 * the result of GetError(). Save and update both pass their field values through InsertarSet.
 * NuevoUsoActivo copies an existing use into a new record under a numbered transaction, retires
 * the old use, and cancels the transaction if any step after it was opened fails. Each query
 * method builds SQL fragments that GetUsosIndustrialesByWhere appends to a fixed join over
 * uso_industrial, uso and uso_activo.
 */
using System;
using log4net;
using log4net.Config;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO {

	/// <summary>
	/// Because the class derives from MarshalByRefObject, remote callers reach it through a proxy,
	/// and each SoapAction URI identifies one operation.
	/// </summary>
	[SoapType(XmlNamespace="uri:UsoIndustrialManager")]
	public class UsoIndustrialManager :  MarshalByRefObject
	{
		public UsoIndustrialManager(){}

		/// <summary>
		/// Only NuevoUsoActivo writes to this logger.
		/// </summary>
		static private readonly ILog _logger = LogManager.GetLogger("UsoIndustrialManager");

		/// <summary>
		/// The return type is object so that one reply can carry either the loaded entity or the
		/// error value, and callers must check its runtime type.
		/// </summary>
		[SoapMethod(SoapAction="uri:UsoIndustrialManager/LoadUsoIndustrial")]
		public object LoadUsoIndustrial(int id)
		{
			UsoIndustrial oUsoIndustrial = new UsoIndustrial();
			if (oUsoIndustrial.LoadUsoIndustrial(id))
				return oUsoIndustrial;
			else
				return oUsoIndustrial.GetError();
		}

		/*-------------------------------------------------------------------------------
		Metodo que inserta la especificacion concreta de los sets actualizables
		--------------------------------------------------------------------------------*/
		private UsoIndustrial InsertarSet(UsoIndustrial uso, string	Descripcion,double 	HectareasEquiparadas,int 	NecesidadesAgua,string 	Parcela,string 	PuntoHidrante,string 	UsuarioAgua,string 	UsuarioArrendatario,string 	UsuarioGastos)
		{

			((UsoGeneral)uso).SetDescripcion((Descripcion));			
			((UsoGeneral)uso).SetHectareasEquiparadas(HectareasEquiparadas);			
			((UsoGeneral)uso).SetNecesidadesAgua((NecesidadesAgua));
			// Description, hectares and water needs are always set, but each identifier string is
			// applied only when it is non-empty. For example, Parcela "" skips SetParcela and "12"
			// sets 12. Non-numeric text makes int.Parse throw a FormatException, and a null string
			// throws at the Length check, so neither case returns an error object.
			if(Parcela.Length>0 ){
			((Uso)uso).SetParcela(int.Parse(Parcela));
			}
			if(PuntoHidrante.Length>0)
			{
				((Uso)uso).SetPuntoHidrante(int.Parse(PuntoHidrante));		
			}			
			if(UsuarioAgua.Length>0){
				((Uso)uso).SetUsuarioAgua(int.Parse(UsuarioAgua));			
			}			
			if(UsuarioArrendatario.Length>0){
				((Uso)uso).SetUsuarioArrendatario(int.Parse(UsuarioArrendatario));		
			}			
			if(UsuarioGastos.Length>0){
				((Uso)uso).SetUsuarioGastos(int.Parse(UsuarioGastos));			
			}					
			// The method returns the instance it was given, so the callers' reassignment keeps the
			// same object.
			return uso;
		}
		
		[SoapMethod(SoapAction="uri:UsoIndustrialManager/SaveUsoIndustrial")]
		public object SaveUsoIndustrial(
										string	Descripcion,
										string Finca,
										double 	HectareasEquiparadas,
										int 	NecesidadesAgua,
										string 	Parcela,
										string 	PuntoHidrante,
										string 	UsuarioAgua,
										string 	UsuarioArrendatario,
										string 	UsuarioGastos
										)
		{
			// Nothing is loaded first, so the save works on an entity that holds only the values
			// InsertarSet applied.
			UsoIndustrial oUsoIndustrial = new UsoIndustrial();

			oUsoIndustrial= InsertarSet(oUsoIndustrial, Descripcion, 	 HectareasEquiparadas,
										 NecesidadesAgua,Parcela,PuntoHidrante, UsuarioAgua, 
										 UsuarioArrendatario, UsuarioGastos
										);			

			if (oUsoIndustrial.SaveUsoIndustrial())
				return oUsoIndustrial;
			else
				return oUsoIndustrial.GetError();
		}

		[SoapMethod(SoapAction="uri:UsoIndustrialManager/UpdateUsoIndustrial")]
		public object UpdateUsoIndustrial(  int id,
											string	Descripcion,
											string Finca,
											double 	HectareasEquiparadas,
											int 	NecesidadesAgua,
											string 	Parcela,
											string 	PuntoHidrante,
											string 	UsuarioAgua,
											string 	UsuarioArrendatario,
											string 	UsuarioGastos
										 )
		{
			UsoIndustrial oUsoIndustrial = new UsoIndustrial();			
			// If the load fails, control falls through to the final GetError, so a missing id and
			// a failed save return the same kind of reply.
			if (oUsoIndustrial.LoadUsoIndustrial(id))
			{
				oUsoIndustrial= InsertarSet(oUsoIndustrial, Descripcion, 	 HectareasEquiparadas,
											 NecesidadesAgua,Parcela,PuntoHidrante, UsuarioAgua, 
											 UsuarioArrendatario, UsuarioGastos
					);			
				if (oUsoIndustrial.SaveUsoIndustrial())
					return oUsoIndustrial;
			}
			
			return oUsoIndustrial.GetError();
		}

		[SoapMethod(SoapAction="uri:UsoIndustrialManager/DeleteUsoIndustrial")]
		public bool DeleteUsoIndustrial(int id)
		{
			UsoIndustrial oUsoIndustrial = new UsoIndustrial();
			int? transaccion;
			// A successful DeleteUsoIndustrial does not decide the outcome by itself. The
			// transaction number read afterwards goes to EjecutaTransaccion, and its bool is
			// returned. A failed load or delete returns false with no error detail.
			if (oUsoIndustrial.LoadUsoIndustrial(id))
			{
				if (oUsoIndustrial.DeleteUsoIndustrial())
				{
					transaccion= oUsoIndustrial.GetNumTransaccion();					
					return oUsoIndustrial.EjecutaTransaccion(transaccion);
                }
			}

			return false;
		}

		[SoapMethod(SoapAction="uri:UsoIndustrialManager/NuevoUsoActivo")]
		public bool NuevoUsoActivo(int idUso)
		{
				_logger.Info("Entro en NuevoUsoActivo");

				UsoIndustrial oUsoIndustrial = new UsoIndustrial();
				if (oUsoIndustrial.LoadUsoIndustrial(idUso))
				{	
						//Asignaciones de identificadores
						_logger.Debug("He cargado el uso pasado por parametro su identificador y recupero sus valores");
						string sParcela = oUsoIndustrial.GetParcela().ToString();
						// A null hydrant becomes "", which makes InsertarSet skip SetPuntoHidrante
						// on the new use.
						string puntoHidrante=oUsoIndustrial.GetPuntoHidrante()==null?"":oUsoIndustrial.GetPuntoHidrante().ToString();
						
						string paGastos = oUsoIndustrial.GetIdUsuarioAgua().ToString(); ;
						string paAgua = oUsoIndustrial.GetIdUsuarioArrendatario().ToString(); ;
						string paArrendatario = oUsoIndustrial.GetIdUsuarioGastos().ToString(); ;
				
						string sDescripcion = oUsoIndustrial.GetDescripcion();
						int ? nNecesidadesAgua = oUsoIndustrial.GetNecesidadesAgua();
						double ? nHectareasEquiparadas = oUsoIndustrial.GetHectareasEquiparadas();
						// Missing numeric values are replaced with 0 so that the .Value reads
						// passed to InsertarSet cannot throw.
						if (nNecesidadesAgua == null)
							nNecesidadesAgua = 0;
						if (nHectareasEquiparadas == null)
							nHectareasEquiparadas = 0;

						//TRANSACCIÓN ACTIVO
						UsoIndustrial oNuevoUsoIndustrial = new UsoIndustrial();
						_logger.Debug("Voy a generar el nuevo uso Industrial");
                        // The transaction number is taken before anything is saved, so the save
                        // and the later BajaUsoActivo share it, and the failure path can cancel
                        // it.
                        int? idTransaccion = oNuevoUsoIndustrial.AddNumTransaccion();
                        _logger.Debug("Preparo la transacción");
						
						oNuevoUsoIndustrial = InsertarSet(oNuevoUsoIndustrial, sDescripcion, 
											  nHectareasEquiparadas.Value, nNecesidadesAgua.Value, 
											  sParcela,oUsoIndustrial.GetPuntoHidrante()==null?"":(string)oUsoIndustrial.GetPuntoHidrante().ToString(), 
											  paGastos,paAgua, paArrendatario);
						_logger.Debug("he Insertado los valores del uso nuevo");
					
						if (oNuevoUsoIndustrial.SaveUsoIndustrial())
						{
							_logger.Debug("Se ha grabado bien el Uso Industrial Nuevo");				
							// The number is assigned here because the same object is reloaded
							// below, and BajaUsoActivo and GetNumTransaccion must still see it.
							oNuevoUsoIndustrial.SetNumTransaccion(idTransaccion);
							_logger.Debug("Asigno la transacción BD al uso nuevo");

							//recupero el uso viejo
							if (oNuevoUsoIndustrial.LoadUsoIndustrial(idUso))
							{
								_logger.Debug("Recupero else uso existente anteriormente");
								//Realizo la baja de ese uso antiguo
								if (oNuevoUsoIndustrial.BajaUsoActivo())
								{
									_logger.Debug("Realizo la baja del uso anterior");
									
									//ejecuto la transaccion
									return oNuevoUsoIndustrial.EjecutaTransaccion(oNuevoUsoIndustrial.GetNumTransaccion());
								}
							}
						}
						// Every failure after AddNumTransaccion reaches this cancel. A failed
						// initial load never opens a transaction and skips straight to returning
						// false.
						oNuevoUsoIndustrial.database.CancelaTransaccion(idTransaccion.Value);
						
				}
			
				_logger.Info("Devuelve Error");
				return false;
		}

		/// <summary>
		/// Non-empty arguments are appended to the fixed join with "," and " AND ". For example,
		/// from "punto_hidrante" and where "x" give FROM uso_industrial, uso,
		/// uso_activo,punto_hidrante and a WHERE clause of the base join AND x. Rows are ordered by
		/// uso_industrial.id_uso, and the join with uso_activo keeps only uses that have a row in
		/// that table.
		/// </summary>
		private object GetUsosIndustrialesByWhere(string from, string where)
		{

			string aSelect = "uso_industrial.id_uso, uso_industrial.descripcion, uso_industrial.hect_equiparadas, uso_industrial.nec_agua";

			string aFrom = "uso_industrial, uso, uso_activo";
			string aWhere = "uso_industrial.id_uso = uso.id AND uso.id = uso_activo.id_uso";

			ListaUsosIndustriales oListaUsoIndustrial = new ListaUsosIndustriales();

			oListaUsoIndustrial.SetSelect(aSelect);
			if (from.Length>0)
				oListaUsoIndustrial.SetFrom(aFrom + "," + from, "", "");
			else
				oListaUsoIndustrial.SetFrom(aFrom, "", "");
			if (where.Length>0)
				oListaUsoIndustrial.SetWhere(aWhere + " AND " + where);
			else
                oListaUsoIndustrial.SetWhere(aWhere);
			oListaUsoIndustrial.SetOrderBy("uso_industrial.id_uso");

			// A successful query returns an array of UsoIndustrial, and a failed one returns the
			// list's error value.
			if (oListaUsoIndustrial.EjecutaSelect())
			{
				UsoIndustrial[] aLista;
				aLista =  oListaUsoIndustrial.LoadUsoIndustrial();
				return aLista;
			}
			else
				return oListaUsoIndustrial.GetError();
		}

		[SoapMethod(SoapAction="uri:UsoIndustrialManager/GetUsosIndustrialesByMultiple")]
		public object GetUsosIndustrialesByMultiple(string where)
		{
			return GetUsosIndustrialesByWhere("", where);
		}

		[SoapMethod(SoapAction="uri:UsoIndustrialManager/GetUsosIndustrialesByPagadorAgua")]
		public object GetUsosIndustrialesByPagadorAgua(int id)
		{
			// The integer id is concatenated straight into the condition. The pagador and
			// arrendatario queries differ only in which uso column they compare.
			return GetUsosIndustrialesByWhere("", "uso.id_usuario_agua = " + id);
		}

		[SoapMethod(SoapAction="uri:UsoIndustrialManager/GetUsosIndustrialesByPagadorGastos")]
		public object GetUsosIndustrialesByPagadorGastos(int id)
		{
			return GetUsosIndustrialesByWhere("", "uso.id_usuario_gastos = " + id);
		}

		[SoapMethod(SoapAction="uri:UsoIndustrialManager/GetUsosIndustrialesByArrendatario")]
		public object GetUsosIndustrialesByArrendatario(int id)
		{
			return GetUsosIndustrialesByWhere("", "uso.id_usuario_arrendatario = " + id);
		}

		[SoapMethod(SoapAction="uri:UsoIndustrialManager/GetUsosIndustrialByIdCatastro")]
		public object GetUsosIndustrialesByIdCatastro(string id)
		{
			// A null id is treated as empty, and single quotes are doubled inside the quoted
			// literal, so a'b becomes 'a''b'. The parcela table is added to FROM for this join.
			return GetUsosIndustrialesByWhere("parcela", "parcela.id = uso.id_parcela AND parcela.id_catastro = '" + (id ?? "").Replace("'", "''") + "'");
		}

		[SoapMethod(SoapAction="uri:UsoIndustrialManager/GetUsosIndustrialesByLinea")]
		public object GetUsosIndustrialesByLinea(string nombre_linea)
		{
			// With % on both sides, LIKE matches any name that contains the text, and an empty
			// name matches every non-null name. The remaining conditions chain linea_hidraulica to
			// secundario_linea, then punto_hidrante, then uso.
			string where = "linea_hidraulica.nombre LIKE '%" + (nombre_linea ?? "").Replace("'", "''") + "%' AND linea_hidraulica.id = "+
				"secundario_linea.id_linea_hidraulica AND "+ 
				"secundario_linea.id = punto_hidrante.id_secundario_toma AND "+
				"punto_hidrante.id = uso.id_punto_hidrante";

			return GetUsosIndustrialesByWhere("linea_hidraulica, secundario_linea, punto_hidrante", where);
		}

		[SoapMethod(SoapAction="uri:UsoIndustrialManager/GetUsosIndustrialesByHidrante")]
		public object GetUsosIndustrialesByHidrante(string nombre_hidrante)
		{
			// This applies the same quoting and substring match to hydrant names, joining
			// punto_hidrante directly to uso.
			string where = "punto_hidrante.nombre LIKE '%" + (nombre_hidrante ?? "").Replace("'", "''") + "%' AND punto_hidrante.id = "+
				"uso.id_punto_hidrante ";

			return GetUsosIndustrialesByWhere("punto_hidrante", where);
		}
	}

}
