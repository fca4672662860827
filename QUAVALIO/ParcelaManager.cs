/*
 * Serves parcel (parcela) operations as a remotable SOAP object: loading, saving, updating and
 * deleting parcels, listing them by many criteria, reading the uses linked to a parcel, testing
 * those uses for linked dues, concessions or meters, and exporting data to a local Access file.
 * The class holds no instance fields, and every call builds its own Parcela, list or
 * database-access objects, so calls share only the static logger. Most loaders return either the
 * loaded object or the parcel's GetError value through an Object return type, so a caller must
 * check the runtime type. Saving and updating a parcel can create or replace its agricultural and
 * precarious uses through two private helpers, which attach the first hydrant relation found for
 * the parcel.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Collections.Generic;
using System.Xml.Serialization;
using log4net;

namespace QUAVALIO
{
	/// <summary>
	/// Descripción breve de ParcelaManager.
	/// </summary>
	[ System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:ParcelaManager")]
	public class ParcelaManager: MarshalByRefObject
	{
		/// <summary>
		/// Static, so one logger named "ParcelaManager" serves every instance and every remote
		/// call.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("ParcelaManager");
		
		/// <summary>
		/// Nothing to initialise: all working objects are created inside each method and dropped
		/// when it returns.
		/// </summary>
		public ParcelaManager()
		{
		}


		/// <summary>
		/// Loads a parcel by primary key. On success the filled Parcela is returned; on failure the
		/// same object's GetError value is returned instead, which is why the return type is Object
		/// and both results can travel through SOAP.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/LoadParcelaById")]
		public Object LoadParcelaById(int id)
		{
			Parcela parcela = new Parcela();
			if (parcela.LoadParcela(id))
			{
				return parcela;
			}
			else
			{
				return parcela.GetError();
			}
		}
		/// <summary>
		/// Same success-or-error contract as LoadParcelaById, but the parcel is found by its
		/// polygon, parcel and subparcel strings, which are passed to LoadParcela unchanged.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/LoadParcelaBy3Parameters")]
		public Object LoadParcelaBy3Parameters(string poligono, string parcela, string subparcela)
		{
			Parcela p = new Parcela();
			if (p.LoadParcela(poligono, parcela, subparcela))
			{
				return p;
			}
			else
			{
				return p.GetError();
			}
		}
		/// <summary>
		/// Four-part lookup that adds the municipality. The nullable municipio is handed to
		/// LoadParcela as it is, so what a null means is decided there.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/LoadParcelaBy4Parameters")]
		public Object LoadParcelaBy4Parameters(int? municipio, string poligono, string parcela, string subparcela)
		{
			Parcela p = new Parcela();
			if (p.LoadParcela(municipio, poligono, parcela, subparcela))
			{
				return p;
			}
			else
			{
				return p.GetError();
			}
		}
		/// <summary>
		/// The bool from LoadParcela is not checked here, so the returned value comes only from
		/// Parcela.DeleteParcela on whatever state the load left in the object.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/DeleteParcela")]
		public bool DeleteParcela(int id)
		{
			Parcela parcela = new Parcela();
			parcela.LoadParcela(id);
			return parcela.DeleteParcela();
		}
		/// <summary>
		/// Creates a new parcel from form-style inputs and saves it. Every string argument must be
		/// non-null because its Length is read directly; an empty string means "leave unset".
		/// Numeric IDs arrive as text and go through Int32.Parse, so a non-numeric ID throws
		/// instead of returning an error object. After a successful save, uses are created from the
		/// stored surfaces.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/SaveParcela")]
		public Object SaveParcela (string IdUsuario //0
									, string IdSector//1
									, string IdSuelo//2
									, string IdMunicipio//3
									, string IdParaje//4
									, string Parcela//5
									, string Poligono//6
									, string Subparcela//7
									, double SupRiego//8
									, double SupCatastral//9
									, string SectorCatastro//10
									, string ControlCatastro//11
									, double SupPrecario//12
									, string Notas//13
									)
		{
			Parcela p = new Parcela();
			// Empty string skips the setter, so the parcel keeps whatever value a new Parcela
			// starts with for that field.
			if (IdUsuario.Length > 0)
			{
				p.SetUsuarioPropietario(Int32.Parse(IdUsuario));
			}
			if (IdSector.Length > 0)
			{
				p.SetSector(Int32.Parse(IdSector));
			}
			if (IdSuelo.Length > 0)
			{
				p.SetSuelo(Int32.Parse(IdSuelo));
			}
			if (IdMunicipio.Length > 0)
			{
				p.SetMunicipio(Int32.Parse(IdMunicipio));
			}
			if (IdParaje.Length > 0)
			{
				p.SetParaje(Int32.Parse(IdParaje));
			}
			// These setters validate and return false on bad input. The first rejection returns
			// GetError without saving, so this order decides which error is reported when several
			// fields are wrong.
			if (Parcela.Length > 0)
			{
				if (!p.SetParcela(Parcela)) return p.GetError();
			}
			if (Poligono.Length > 0)
			{
				if (!p.SetPoligono(Poligono)) return p.GetError();
			}
			if (Subparcela.Length > 0)
			{
				if (!p.SetSubparcela(Subparcela)) return p.GetError();
			}
			if (SectorCatastro.Length > 0)
			{
				if (!p.SetSectorCatastro(SectorCatastro)) return p.GetError();
			}
			if (ControlCatastro.Length > 0)
			{
				if (!p.SetControlCatastro(ControlCatastro)) return p.GetError();
			}
			// Zero counts as a real surface and is stored; only negative values are skipped. For
			// example, SupRiego = -1 leaves the parcel's initial irrigated surface untouched,
			// while 0 sets it to 0.
			if (SupCatastral >= 0)
			{
				p.SetSupCatastral(SupCatastral);
			}
			if (SupRiego >= 0)
			{
				p.SetSupRiego(SupRiego);
			}
			if (SupPrecario >= 0)
			{
				p.SetSupPrecario(SupPrecario);
			}
			// Set every time, with no emptiness test, so an empty or null Notas is written as
			// given.
			p.SetNotas(Notas);
			// Uses are created only after the parcel itself has been saved, because the helpers
			// read the parcel's id to link the new use and look up its hydrants.
			if (p.SaveParcela()) 
			{
				_logger.Debug("Parcela Grabada correctamente SupRiego "+ SupRiego);
				// Reads the stored value back rather than the argument, so a negative argument
				// that was skipped falls back to what the parcel holds. SupRiego = 2.5 yields one
				// agricultural use of 2.5; SupRiego = 0 yields none. The helper's bool is not
				// checked, so the parcel is returned even if the use fails to save.
				if (p.GetSupRiego() > 0)
				{
					_logger.Debug("Entro a if grabar uso agricola supriego mayor que 0 " + p.GetSupRiego());
					this.CrearUsoAgricolaSupRiego(p);
				}
				// Same rule for the precarious surface: a value above zero creates exactly one
				// precarious use covering that whole surface.
				if (p.GetSupPrecario() > 0)
				{
					_logger.Debug("superifice mayor que cero hay que crear uso precario ");
					this.CrearUsoPrecarioSupPrecario(p);
				}
				
				return p;
			}
			else
			{
				return p.GetError();
			}
		}
		/// <summary>
		/// Loads an existing parcel, applies the same empty-string and setter-validation rules as
		/// SaveParcela, saves, and then rebuilds uses only for surfaces that changed. Unlike
		/// SaveParcela, surfaces are not filtered by sign: any value differing from the stored one
		/// is written, including a negative one.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/UpdateParcela")]
		public Object UpdateParcela (int id //0
									, string IdUsuario //0
									, string IdSector//1
									, string IdSuelo//2
									, string IdMunicipio//3
									, string IdParaje//4
									, string Parcela//5
									, string Poligono//6
									, string Subparcela//7
									, double SupRiego//8
									, double SupCatastral//9
									, string SectorCatastro//10
									, string ControlCatastro//11
									, double SupPrecario//12
									, string Notas//13
									)
		{
			_logger.Debug("Entro en update parcela ");
			// Change flags set below; they decide after the save whether the agricultural or
			// precarious uses are rebuilt.
			bool bSupRiego = false;
			bool bSupPrecario = false;
			Parcela p = new Parcela();
			// If the id is not found, control falls through to the final GetError return with
			// nothing changed.
			if (p.LoadParcela(id))
			{
				if (IdUsuario.Length > 0)
				{
					p.SetUsuarioPropietario(Int32.Parse(IdUsuario));
				}
				if (IdSector.Length > 0)
				{
					p.SetSector(Int32.Parse(IdSector));
				}
				if (IdSuelo.Length > 0)
				{
					p.SetSuelo(Int32.Parse(IdSuelo));
				}
				if (IdMunicipio.Length > 0)
				{
					p.SetMunicipio(Int32.Parse(IdMunicipio));
				}
				if (IdParaje.Length > 0)
				{
					p.SetParaje(Int32.Parse(IdParaje));
				}
				if (Parcela.Length > 0)
				{
					if (!p.SetParcela(Parcela)) return p.GetError();
				}
				if (Poligono.Length > 0)
				{
					if (!p.SetPoligono(Poligono)) return p.GetError();
				}
				if (Subparcela.Length > 0)
				{
					if (!p.SetSubparcela(Subparcela)) return p.GetError();
				}
				if (SectorCatastro.Length > 0)
				{
					if (!p.SetSectorCatastro(SectorCatastro)) return p.GetError();
				}
				if (ControlCatastro.Length > 0)
				{
					if (!p.SetControlCatastro(ControlCatastro)) return p.GetError();
				}
				// Exact double comparison: sending back the stored value (10.0 against 10.0)
				// changes nothing, while any difference, however small, triggers the setter.
				if (SupCatastral != p.GetSupCatastral())
				{
					p.SetSupCatastral(SupCatastral);
				}
				// Only a real change of irrigated surface sets bSupRiego, so resending the same
				// figures never deletes and recreates the parcel's agricultural uses.
				if (SupRiego != p.GetSupRiego())
				{
					_logger.Debug("Cambiada superficie de riego ");
					p.SetSupRiego(SupRiego);
					bSupRiego = true;
				}
				if (SupPrecario != p.GetSupPrecario())
				{
					_logger.Debug("Cambiada superficie de precario ");
					p.SetSupPrecario(SupPrecario);
					bSupPrecario = true;
				}
				p.SetNotas(Notas);
				// The parcel is saved before its uses are touched, so a save failure returns
				// GetError and leaves the existing uses as they were.
				if (p.SaveParcela())
				{
					// GenerarUsosAgricolas runs first so the parcel's agricultural-use list is
					// filled before DeleteUsosAgricolas works on it; then a single new use is
					// created from the new surface. Changing SupRiego from 4 to 6 removes the
					// existing agricultural uses and creates one of 6; changing it to 0 removes
					// them and creates none.
					if (bSupRiego)
					{
						_logger.Debug("entro a borrar los usos agricolas activos ");
						p.GenerarUsosAgricolas();
						_logger.Debug("Justo antes de borrar los usos agricolas activos ");
						p.DeleteUsosAgricolas();
						if (p.GetSupRiego() > 0)
						{
							_logger.Debug("superifice mayor que cero hay que crear uso agricola ");
							this.CrearUsoAgricolaSupRiego(p);
						}
					}
					// Same delete-then-recreate sequence for precarious uses, driven by
					// bSupPrecario and the newly stored precarious surface.
					if (bSupPrecario)
					{
						_logger.Debug("entro a borrar los usos precario activos ");
						p.GenerarUsosPrecarios();
						_logger.Debug("Justo antes de borrar los usos precario activos ");
						p.DeleteUsosPrecarios();
						if (p.GetSupPrecario() > 0)
						{
							_logger.Debug("superifice mayor que cero hay que crear uso precario ");
							this.CrearUsoPrecarioSupPrecario(p);
						}
	
					}
					return p;
				}
			}
			// Reached when either the load or the save failed; both cases report through GetError
			// on the same object.
			return p.GetError();
		}
		// Lista de Objetos
		//
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetLista")]
		public Parcela[] GetLista(string where)
		{
			// The where text is passed to ListaParcelas unchanged. SetWhere, EjecutaSelect and
			// LoadParcelas must run in this order: the query runs in EjecutaSelect and
			// LoadParcelas turns its rows into Parcela objects.
			ListaParcelas lp = new ListaParcelas();
			lp.SetWhere(where);
			lp.EjecutaSelect();
			Parcela[] listaParcela = lp.LoadParcelas();
			return listaParcela;
		}
		//
		//  Consultas relcaionadas (Usos Agricolas, Hidrantes, etc..)
		//
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetUsosAgricolas")]
		public Object GetUsosAgricolas(int id)
		{
			// GenerarUsosAgricolas fills the list that GetUsosAgricolas then returns; without that
			// call the getter would return whatever a plain load leaves in the list. On a failed
			// load the error object is returned.
			Parcela p = new Parcela();
			if (p.LoadParcela(id))
			{
				p.GenerarUsosAgricolas();
				return p.GetUsosAgricolas();
			}
			else
			{
				return p.GetError();
			}
		}
		/// <summary>
		/// Same load, generate, get pattern, using the inactive agricultural-use list.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetUsosAgricolasNoActivos")]
		public Object GetUsosAgricolasNoActivos(int id)
		{
			_logger.Debug("Entro en usos Agricolas no Activos");
			Parcela p = new Parcela();
			if (p.LoadParcela(id))
			{
				_logger.Debug("Cargada parcela");
				p.GenerarUsosAgricolasNoActivos();
				_logger.Debug("Generados usos no activos");
				return p.GetUsosAgricolasNoActivos();
			}
			else
			{
				return p.GetError();
			}
		}
		/// <summary>
		/// Precarious counterpart of GetUsosAgricolas: generate the active precarious list, then
		/// return it, or the error object if the parcel is not found.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetUsosPrecarios")]
		public Object GetUsosPrecarios(int id)
		{
			Parcela p = new Parcela();
			if (p.LoadParcela(id))
			{
				p.GenerarUsosPrecarios();
				return p.GetUsosPrecarios();
			}
			else
			{
				return p.GetError();
			}
		}
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetUsosPrecariosNoActivos")]
		public Object GetUsosPrecariosNoActivos(int id)
		{
			_logger.Debug("Entro en usos Precarios no Activos");
			Parcela p = new Parcela();
			if (p.LoadParcela(id))
			{
				_logger.Debug("Cargada parcela");
				p.GenerarUsosPrecariosNoActivos();
				_logger.Debug("Generados usos no activos");
				return p.GetUsosPrecariosNoActivos();
			}
			else
			{
				return p.GetError();
			}
		}
		/// <summary>
		/// The id arrives as text and is parsed with Int32.Parse, so a non-numeric value throws.
		/// GetListaRiegos is read straight after the load, with no generate call first.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetTiposRiego")]
		public Object GetTiposRiego(string id)
		{
			Parcela p = new Parcela();
			if (p.LoadParcela(Int32.Parse(id)))
			{
				return p.GetListaRiegos();
			}
			else
			{
				return p.GetError();
			}
		}
		/// <summary>
		/// Lists the hydrant points related to a parcel through rel_hidrante_parcela, ordered by
		/// hydrant name.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetHidrantes")]
		public PuntoHidrante [] GetHidrantes(string id)
		{
			ListaPuntoHidrante hidrantes = new ListaPuntoHidrante();
			hidrantes.SetFrom("punto_hidrante,rel_hidrante_parcela", "", "");
			// ValorEntero puts only a parsed integer into the SQL text: "12" gives "idparcela =
			// 12", while "abc" gives "idparcela = NULL", which is never true in SQL, so no hydrant
			// rows match.
			hidrantes.SetWhere("punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante and rel_hidrante_parcela.idparcela = " + ValorEntero(id));
			hidrantes.SetOrderBy("punto_hidrante.nombre");
			hidrantes.EjecutaSelect();
			return hidrantes.LoadPuntosHidrantes();
		}
		/// <summary>
		/// Returns one row per distinct combination of use id, agricultural surface, crop name and
		/// irrigation type for the parcel. An unknown parcel gives an empty array rather than an
		/// error object. The loaded Parcela serves only as an existence check; the query itself is
		/// built by hand on an AccesoDB taken from the Configuracion singleton.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetUsosAgricolasCultivo")]
		public System.Collections.Hashtable [] GetUsosAgricolasCultivo(int id)
		{
			Parcela p = new Parcela();
			Hashtable[] h = new Hashtable[0];
			if (p.LoadParcela(id))
			{
				Configuracion conf = Configuracion.Instance;
				
				AccesoDB database = conf.conexion();
				
				// The query parts are set one by one on the AccesoDB and run together by
				// EjecutaSelect; id is an int, so its ToString adds only digits to the where text.
				database.SetSelect("distinct uso.id, uso_agricola.superficie, cultivo.nombre, tipo_riego.riego ");
				database.SetFrom("uso, uso_agricola, parcela, uso_cultivo, rel_tipo_riego_parcela, rel_zona_regadio_cultivo, tipo_riego", "", "");
				database.SetWhere("uso_agricola.id_rel_tipo_riego_parcela = rel_tipo_riego_parcela.id AND tipo_riego.id = rel_tipo_riego_parcela.id_tipo_riego AND uso.id_parcela = parcela.id AND uso.id = uso_agricola.id_uso AND uso_cultivo.id_uso = uso.id AND uso_cultivo.id_rel_zona_regadio_cultivo = rel_zona_regadio_cultivo.id AND rel_zona_regadio_cultivo.id_cultivo = cultivo.id AND parcela.id = " + id.ToString());
				database.SetOrderBy("uso.id");
				ArrayList regs = database.EjecutaSelect();
		
				// Copies the untyped ArrayList into a Hashtable array so the SOAP signature
				// exposes a typed array; each row must be a Hashtable or the cast throws.
				Hashtable[] registros = new Hashtable[regs.Count];
				for(int i = 0; i < regs.Count; i++) 
				{
					Hashtable registro = (Hashtable)regs[i];
					registros[i] = registro;
				}
		
				return registros;
			}
			else
			{
				return h;
			}
		}
		/// <summary>
		/// Same shape as GetUsosAgricolasCultivo without the crop tables, so rows differ only by
		/// use id, surface and irrigation type, and a use appears once per linked irrigation type.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetUsosAgricolasRiego")]
		public System.Collections.Hashtable [] GetUsosAgricolasRiego(int id)
		{
			Parcela p = new Parcela();
			Hashtable[] h = new Hashtable[0];
			if (p.LoadParcela(id))
			{
				Configuracion conf = Configuracion.Instance;
				
				AccesoDB database = conf.conexion();
				
				database.SetSelect("distinct uso.id, uso_agricola.superficie, tipo_riego.riego ");
				database.SetFrom("uso, uso_agricola, parcela, rel_tipo_riego_parcela, tipo_riego", "", "");
				database.SetWhere("uso_agricola.id_rel_tipo_riego_parcela = rel_tipo_riego_parcela.id AND tipo_riego.id = rel_tipo_riego_parcela.id_tipo_riego AND uso.id_parcela = parcela.id AND uso.id = uso_agricola.id_uso AND parcela.id = " + id.ToString());
				database.SetOrderBy("uso.id");
				ArrayList regs = database.EjecutaSelect();
		
				Hashtable[] registros = new Hashtable[regs.Count];
				for(int i = 0; i < regs.Count; i++) 
				{
					Hashtable registro = (Hashtable)regs[i];
					registros[i] = registro;
				}
		
				return registros;
			}
			else
			{
				return h;
			}
		}
		/// <summary>
		/// Livestock uses of a parcel: generate the list, then return it, or the error object when
		/// the parcel is not found.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetUsosGanaderos")]
		public Object GetUsosGanaderos(int id)
		{
			Parcela p = new Parcela();
			if (p.LoadParcela(id))
			{
				p.GenerarUsosGanaderos();
				return p.GetUsosGanaderos();
			}
			else
			{
				return p.GetError();
			}
		}
		/// <summary>
		/// Inactive livestock uses, with the same load, generate, get sequence.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetUsosGanaderosNoActivos")]
		public Object GetUsosGanaderosNoActivos(int id)
		{
			_logger.Debug("Entro en usos Ganaderos no Activos");
			Parcela p = new Parcela();
			if (p.LoadParcela(id))
			{
				_logger.Debug("Cargada parcela");
				p.GenerarUsosGanaderosNoActivos();
				_logger.Debug("Generados usos ganaderos no activos");
				return p.GetUsosGanaderosNoActivos();
			}
			else
			{
				return p.GetError();
			}
		}
		/// <summary>
		/// Industrial uses of a parcel, following the same generate-then-get pattern.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetUsosIndustriales")]
		public Object GetUsosIndustriales(int id)
		{
			Parcela p = new Parcela();
			if (p.LoadParcela(id))
			{
				p.GenerarUsosIndustriales();
				return p.GetUsosIndustriales();
			}
			else
			{
				return p.GetError();
			}
		}
		/// <summary>
		/// Inactive industrial uses; the generate call must precede the getter for the list to be
		/// filled.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetUsosIndustrialesNoActivos")]
		public Object GetUsosIndustrialesNoActivos(int id)
		{
			_logger.Debug("Entro en usos Industriales no Activos");
			Parcela p = new Parcela();
			if (p.LoadParcela(id))
			{
				_logger.Debug("Cargada parcela");
				p.GenerarUsosIndustrialesNoActivos();
				_logger.Debug("Generados usos Industriales no activos");
				return p.GetUsosIndustrialesNoActivos();
			}
			else
			{
				return p.GetError();
			}
		}
		/// <summary>
		/// Urban uses of a parcel, generated then returned.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetUsosUrbanos")]
		public Object GetUsosUrbanos(int id)
		{
			Parcela p = new Parcela();
			if (p.LoadParcela(id))
			{
				p.GenerarUsosUrbanos();
				return p.GetUsosUrbanos();
			}
			else
			{
				return p.GetError();
			}
		}
		/// <summary>
		/// Inactive urban uses, following the same pattern as the other NoActivos methods.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetUsosUrbanosNoActivos")]
		public Object GetUsosUrbanosNoActivos(int id)
		{
			_logger.Debug("Entro en usos Urbanos no Activos");
			Parcela p = new Parcela();
			if (p.LoadParcela(id))
			{
				_logger.Debug("Cargada parcela");
				p.GenerarUsosUrbanosNoActivos();
				_logger.Debug("Generados usos Urbanos no activos");
				return p.GetUsosUrbanosNoActivos();
			}
			else
			{
				return p.GetError();
			}
		}
		// Gastos especiales
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetParcelasGastoByUnidad")]
		public Object GetParcelasGastoByUnidad(int IdUnidadGestion, int idGastoEspecialParcela)
		{
			// Lists parcels for a special expense, one row per parcel. The inner query walks
			// parcel, hydrant relation, hydrant, secondary take, secondary line, hydraulic line
			// and management unit; it drops parcels already recorded in gasto_aplicacion_parcela
			// for this expense and keeps only parcels with irrigated or precarious surface above
			// zero. ROW_NUMBER partitioned by parcel and ordered by line name, plus the outer
			// rownum = 1 filter, keeps the alphabetically first line: a parcel on lines "B" and
			// "A" yields one row with linea "A". superficie adds both surfaces, for example 3 +
			// 1.5 = 4.5.
			string q = "";
			q = "SELECT distinct id, unidad, linea, idcatastro, superficie FROM ( ";
			q += "SELECT distinct parcela.id as id, ROW_NUMBER() OVER( PARTITION BY parcela.id ORDER BY linea_hidraulica.nombre) AS rownum, unidad_gestion.nombre as unidad, linea_hidraulica.nombre as linea, parcela.id_catastro as idcatastro, (parcela.sup_riego + parcela.sup_precario) as superficie ";
			q += "FROM parcela, secundario_toma, secundario_linea, punto_hidrante, linea_hidraulica, rel_hidrante_parcela, unidad_gestion ";
			q += "WHERE parcela.id = rel_hidrante_parcela.idparcela AND rel_hidrante_parcela.idpuntohidrante=punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ";
			q += "AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND linea_hidraulica.id_unidad_gestion = unidad_gestion.id";
			// Both ids are ints, so concatenation inserts only digits into the query text.
			q += " AND parcela.id NOT IN (SELECT gasto_aplicacion_parcela.id_parcela FROM gasto_aplicacion_parcela WHERE gasto_aplicacion_parcela.id_gasto_especial_parcela =" + idGastoEspecialParcela + ")";
			// A unit id of zero or below leaves out this filter, listing parcels of every
			// management unit.
			if (IdUnidadGestion > 0)
			{
				q = q + " AND linea_hidraulica.id_unidad_gestion = " + IdUnidadGestion;
			}
			q += " AND (parcela.sup_riego > 0 ";
			q += " OR parcela.sup_precario > 0 )";
			q += " ORDER BY unidad_gestion.nombre,linea_hidraulica.nombre,parcela.id_catastro";
			q += " )as t WHERE t.rownum = 1";
			CapaNegocioBase b = new CapaNegocioBase();
			String atributos = "id, unidad, linea, idcatastro, superficie";
			// The second argument names the columns EjecutaSelect reads from each result row; it
			// must match the outer select list.
			ArrayList tabla = b.database.EjecutaSelect(q, atributos);
			return tabla;
		}
		/// <summary>
		/// Same query as GetParcelasGastoByUnidad, filtered by hydraulic line id instead. Because
		/// the filter sits inside the inner query, the ROW_NUMBER ranking sees only rows of the
		/// chosen line, so linea is always that line when IdLinea &gt; 0; zero or below lists all
		/// lines.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetParcelasGastoByLinea")]
		public Object GetParcelasGastoByLinea(int IdLinea, int idGastoEspecialParcela)
		{
			string q = "";
			q = "SELECT distinct id, unidad, linea, idcatastro, superficie FROM ( ";
			q += "SELECT distinct parcela.id as id, ROW_NUMBER() OVER( PARTITION BY parcela.id ORDER BY linea_hidraulica.nombre) AS rownum, unidad_gestion.nombre as unidad, linea_hidraulica.nombre as linea, parcela.id_catastro as idcatastro, (parcela.sup_riego + parcela.sup_precario) as superficie ";
			q += "FROM parcela, secundario_toma, secundario_linea, punto_hidrante, linea_hidraulica, rel_hidrante_parcela, unidad_gestion ";
			q += "WHERE parcela.id = rel_hidrante_parcela.idparcela AND rel_hidrante_parcela.idpuntohidrante=punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ";
			q += "AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND linea_hidraulica.id_unidad_gestion = unidad_gestion.id";
			q += " AND parcela.id NOT IN (SELECT gasto_aplicacion_parcela.id_parcela FROM gasto_aplicacion_parcela WHERE gasto_aplicacion_parcela.id_gasto_especial_parcela =" + idGastoEspecialParcela + ")";
			if (IdLinea > 0)
			{
				q = q + " AND linea_hidraulica.id = " + IdLinea;
			}
			q += " AND (parcela.sup_riego > 0 ";
			q += " OR parcela.sup_precario > 0 )";
			q += " ORDER BY unidad_gestion.nombre,linea_hidraulica.nombre,parcela.id_catastro";
			q += " )as t WHERE t.rownum = 1";
			CapaNegocioBase b = new CapaNegocioBase();
			String atributos = "id, unidad, linea, idcatastro, superficie";
			ArrayList tabla = b.database.EjecutaSelect(q, atributos);
			return tabla;
		}
		/// <summary>
		/// Same query again, filtered on the parcel's owner column (id_usuario_propietario); an
		/// owner id of zero or below returns every eligible parcel.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetParcelasGastoByParcela")]
		public Object GetParcelasGastoByParcela(int IdPropietario, int idGastoEspecialParcela)
		{
			string q = "";
			q = "SELECT distinct id, unidad, linea, idcatastro, superficie FROM ( ";
			q += "SELECT distinct parcela.id as id, ROW_NUMBER() OVER( PARTITION BY parcela.id ORDER BY linea_hidraulica.nombre) AS rownum, unidad_gestion.nombre as unidad, linea_hidraulica.nombre as linea, parcela.id_catastro as idcatastro, (parcela.sup_riego + parcela.sup_precario) as superficie ";
			q += "FROM parcela, secundario_toma, secundario_linea, punto_hidrante, linea_hidraulica, rel_hidrante_parcela, unidad_gestion ";
			q += "WHERE parcela.id = rel_hidrante_parcela.idparcela AND rel_hidrante_parcela.idpuntohidrante=punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea ";
			q += "AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND linea_hidraulica.id_unidad_gestion = unidad_gestion.id";
			q += " AND parcela.id NOT IN (SELECT gasto_aplicacion_parcela.id_parcela FROM gasto_aplicacion_parcela WHERE gasto_aplicacion_parcela.id_gasto_especial_parcela =" + idGastoEspecialParcela + ")";
			if (IdPropietario > 0)
			{
				q = q + " AND parcela.id_usuario_propietario = " + IdPropietario;
			}
			q += " AND (parcela.sup_riego > 0 ";
			q += " OR parcela.sup_precario > 0 )";
			q += " ORDER BY unidad_gestion.nombre,linea_hidraulica.nombre,parcela.id_catastro";
			q += " )as t WHERE t.rownum = 1";
			CapaNegocioBase b = new CapaNegocioBase();
			String atributos = "id, unidad, linea, idcatastro, superficie";
			ArrayList tabla = b.database.EjecutaSelect(q, atributos);
			return tabla;
		}
		/// <summary>
		/// If GetRiegos returns an array of any reference type, the cast to Object[] succeeds
		/// through array covariance; on a failed load the error object is returned instead.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetRiegos")]
		public Object GetRiegos(int id)
		{
			Parcela p = new Parcela();
			if (p.LoadParcela(id))
			{
				return (Object[]) p.GetRiegos();
			}
			else
			{
				return p.GetError();
			}
		}
		// Consultas adicionales privadas
		//
		private Parcela [] GetListaByWhere(string from, string where)
		{
			// Fixed select of distinct parcela.* means the extra tables in from only filter and
			// add no columns, and DISTINCT collapses a parcel that matches several joined rows,
			// such as one parcel with two uses, into a single row. Both overloads pass empty
			// strings as the two extra SetFrom arguments.
			ListaParcelas list= new ListaParcelas();
			list.SetSelect("distinct parcela.* ");
			list.SetFrom(from, "", "");
			list.SetWhere(where);
			list.EjecutaSelect();
			return list.LoadParcelas();
		}
		/// <summary>
		/// Overload that takes the select list too, so callers can bring joined columns such as
		/// owner or place names into each loaded row.
		/// </summary>
		private Parcela [] GetListaByWhere(string select, string from, string where)
		{
			_logger.Info("GetListaByWhere");
			ListaParcelas list= new ListaParcelas();
			list.SetSelect(select);
			list.SetFrom(from, "", "");
			list.SetWhere(where);
			_logger.Debug("Asignadas variables ejecutar el select");
			list.EjecutaSelect();
			_logger.Debug("Cargo lista de parcelas");
			return list.LoadParcelas();
		}
		/// <summary>
		/// Doubles single quotes so a value can sit inside a single-quoted SQL literal: O'Neil
		/// becomes O''Neil. Null is returned as null, which C# string concatenation turns into an
		/// empty string, giving ''.
		/// </summary>
		private static string EscaparComillas(string valor)
		{
			if (valor == null)
			{
				return valor;
			}
			return valor.Replace("'", "''");
		}
		/// <summary>
		/// Returns the canonical text of a parsed int, or the SQL word NULL. "42" gives "42", " 7 "
		/// gives "7" because TryParse accepts surrounding spaces, "+5" gives "5"; "abc", "", null
		/// and "99999999999" (overflow) all give "NULL".
		/// </summary>
		private static string ValorEntero(string valor)
		{
			int numero;
			if (Int32.TryParse(valor, out numero))
			{
				return numero.ToString();
			}
			return "NULL";
		}
		/// <summary>
		/// Inner joins to usuario and paraje, so parcels whose owner or place row is missing are
		/// not listed, and the caller's where may refer to columns of both tables. Both tables have
		/// a nombre column, so the aliases usuarionombre and parajenombre keep them apart in each
		/// row.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetListaByMultiple")]
		public Parcela [] GetListaByMultiple(string where)
		{
			_logger.Info("Entro en GetListaByMultiple");
			string select = "distinct parcela.*,usuario.apellido1, usuario.apellido2, usuario.nombre as usuarionombre,paraje.nombre as parajenombre";
			string from = "parcela inner join usuario on parcela.id_usuario_propietario = usuario.id inner join paraje on parcela.id_paraje = paraje.id";
			_logger.Debug("preparado el select para pasarlo a otra funcion");
			return this.GetListaByWhere(select, from, where);
		}
		/// <summary>
		/// Uses LIKE rather than equality, so a caller may pass % or _ wildcards: "0012%" matches
		/// every catastral id starting with 0012, while a value without wildcards matches only that
		/// exact id.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetListaByIdCatastro")]
		public Parcela [] GetListaByIdCatastro(string id_catastro)
		{
			return this.GetListaByWhere("parcela", "id_catastro like '" + EscaparComillas(id_catastro) + "'");
		}
		/// <summary>
		/// Single-parcel load by catastral id, with the same return-parcel-or-error contract as the
		/// other loaders.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetListaByIdCatastro")]
		public Object LoadParcelaByIdCatastro(string id_catastro)
		{
			Parcela p = new Parcela();
			if (p.LoadParcelaByIdCatastro(id_catastro))
			{
				return p;
			}
			else
			{
				return p.GetError();
			}
		}
		/// <summary>
		/// Name search on the owner. The input is split on single spaces and each of the first
		/// three words must occur, as a substring, in the first name or either surname; further
		/// words are ignored. "ana lopez" requires one field containing "ana" and one containing
		/// "lopez". Null input throws at Split.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetListaByPropietario")]
		public Parcela [] GetListaByPropietario(string nombre_usuario)
		{
			string[] campos= nombre_usuario.Split(new Char[] {' '});
			string where = "parcela.id_usuario_propietario = usuario.id";
			// Split always yields at least one element, so this block always runs; an empty input
			// gives LIKE '%%', which matches any non-null field, and a double space produces an
			// empty word that behaves the same way.
			if (campos.Length > 0)
			{
				where = where + " AND (usuario.nombre LIKE '%" + EscaparComillas(campos[0]) + "%' ";
				where = where + " OR usuario.apellido1 LIKE '%" + EscaparComillas(campos[0]) + "%' ";
				where = where + " OR usuario.apellido2 LIKE '%" + EscaparComillas(campos[0]) + "%' )";
			}
			if (campos.Length > 1)
			{
				where = where + " AND (usuario.nombre LIKE '%" + EscaparComillas(campos[1]) + "%' ";
				where = where + " OR usuario.apellido1 LIKE '%" + EscaparComillas(campos[1]) + "%' ";
				where = where + " OR usuario.apellido2 LIKE '%" + EscaparComillas(campos[1]) + "%' )";
			}
			if (campos.Length > 2)
			{
				where = where + " AND (usuario.nombre LIKE '%" + EscaparComillas(campos[2]) + "%' ";
				where = where + " OR usuario.apellido1 LIKE '%" + EscaparComillas(campos[2]) + "%' ";
				where = where + " OR usuario.apellido2 LIKE '%" + EscaparComillas(campos[2]) + "%' )";
			}
			// The join condition between parcela and usuario is part of the where text built
			// above, which is why both tables are listed in from.
			return this.GetListaByWhere("parcela, usuario", where);
		}
		/// <summary>
		/// Owner id goes through ValorEntero, so a non-numeric id turns into "= NULL" and matches
		/// no parcel.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetListaByIdPropietario")]
		public Parcela [] GetListaByIdPropietario(string id)
		{
			string where = "parcela.id_usuario_propietario = " + ValorEntero(id);
			return this.GetListaByWhere("parcela", where);
		}
		/// <summary>
		/// Same integer guard for the municipality id.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetListaByMunicipio")]
		public Parcela [] GetListaByMunicipio(string id_municipio)
		{
			string where = "parcela.id_municipio = " + ValorEntero(id_municipio);
			return this.GetListaByWhere("parcela", where);
		}
		/// <summary>
		/// Finds parcels by a substring of a hydraulic line name, walking line, secondary line,
		/// hydrant point, hydrant-parcel relation and use to the parcel. A parcel is listed only if
		/// one of its uses points at a hydrant-parcel relation on a matching line; repeated matches
		/// are removed by the DISTINCT in GetListaByWhere.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetListaByLinea")]
		public Parcela [] GetListaByLinea(string nombre_linea)
		{
			string where = "linea_hidraulica.nombre LIKE '%" + EscaparComillas(nombre_linea) + "%' AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND secundario_linea.id = punto_hidrante.id_secundario_toma AND punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante AND uso.id_parcela = parcela.id";
			return this.GetListaByWhere("parcela, linea_hidraulica, secundario_linea, punto_hidrante, rel_hidrante_parcela, uso", where);
		}
		/// <summary>
		/// Exact hydrant name, not a pattern, and the join through uso_activo keeps only parcels
		/// with an active use on that hydrant.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetListaByHidrante")]
		public Parcela [] GetListaByHidrante(string nombre_hidrante)
		{
			string where = "punto_hidrante.nombre = '" + EscaparComillas(nombre_hidrante) + "' AND punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND uso.id = uso_activo.id_uso AND uso.id_parcela = parcela.id ";
			return this.GetListaByWhere("parcela, punto_hidrante, rel_hidrante_parcela, uso, uso_activo", where);
		}
		/// <summary>
		/// Collects every use of a parcel across four use tables, active or not, since uso_activo
		/// is not joined. Each query aliases its surface column as sup: agricultural surface, or
		/// equivalent hectares for livestock, industrial and urban uses, so all rows share the keys
		/// id, tipo and sup. Rows are appended in the order agricultural, livestock, industrial,
		/// urban.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetUsosParcela")]
		public Object GetUsosParcela(int idParcela)
		{	
			CapaNegocioBase database = new CapaNegocioBase();
			// The same database object is reused; every query resets select, from and where before
			// running, so no part of the previous query carries over.
			database.database.SetSelect("uso.id, uso.tipo, uso_agricola.superficie as sup");
			database.database.SetFrom("uso_agricola, uso, parcela", "", "");
			database.database.SetWhere("uso.id = uso_agricola.id_uso and parcela.id = uso.id_parcela and parcela.id = " + idParcela);
			ArrayList regsAgricola = database.database.EjecutaSelect();
			database.database.SetSelect("uso.id, uso.tipo, uso_ganadero.hect_equiparadas as sup");
			database.database.SetFrom("uso_ganadero, uso, parcela", "", "");
			database.database.SetWhere("uso.id = uso_ganadero.id_uso and parcela.id = uso.id_parcela and parcela.id = " + idParcela);
			ArrayList regsGanadero = database.database.EjecutaSelect();
			database.database.SetSelect("uso.id, uso.tipo, uso_industrial.hect_equiparadas as sup");
			database.database.SetFrom("uso_industrial, uso, parcela", "", "");
			database.database.SetWhere("uso.id = uso_industrial.id_uso and parcela.id = uso.id_parcela and parcela.id = " + idParcela);
			ArrayList regsIndustrial = database.database.EjecutaSelect();
			database.database.SetSelect("uso.id, uso.tipo, uso_urbano.hect_equiparadas as sup");
			database.database.SetFrom("uso_urbano, uso, parcela", "", "");
			database.database.SetWhere("uso.id = uso_urbano.id_uso and parcela.id = uso.id_parcela and parcela.id = " + idParcela);
			ArrayList regsUrbano = database.database.EjecutaSelect();
			ArrayList regs = new ArrayList();
			regs.AddRange(regsAgricola);
			regs.AddRange(regsGanadero);
			regs.AddRange(regsIndustrial);
			regs.AddRange(regsUrbano);
			return regs;
		}
		/// <summary>
		/// Sums the active agricultural surface per crop setting for every parcel whose catastral
		/// id shares the given first 13 characters. Rows are grouped by crop, sowing date,
		/// precipitation, etc and nhn. Two such parcels each holding 2 of the same crop and sowing
		/// date give one Cultivo with superficie 4.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetCultivosParcela")]
		public Cultivo [] GetCultivosParcela(string idParcelaREF)
		{	
			CapaNegocioBase database = new CapaNegocioBase();
			database.database.SetSelect("uso_cultivo.id_cultivo, uso_cultivo.fecha_siembra, uso_cultivo.precipitacion, uso_cultivo.etc, uso_cultivo.nhn, sum(uso_agricola.superficie)");
			database.database.SetFrom("parcela, uso, uso_activo, uso_cultivo, uso_agricola");
			string w = "parcela.id = uso.id_parcela AND uso.id = uso_activo.id_uso AND uso.id = uso_agricola.id_uso AND uso_agricola.id_uso = uso_cultivo.id_uso_agricola AND ";
			// SQL substring from 1 for 13 compares only the first 13 characters of id_catastro;
			// the reference is quote-escaped before being placed in the literal.
			w = w + "substring(parcela.id_catastro from 1 for 13) = '" + EscaparComillas(idParcelaREF) + "'";
			database.database.SetWhere(w);
			database.database.SetGroupBy("uso_cultivo.id_cultivo, uso_cultivo.fecha_siembra,uso_cultivo.precipitacion, uso_cultivo.etc, uso_cultivo.nhn");
			ArrayList registros = database.database.EjecutaSelect();
			Cultivo [] l = new Cultivo[registros.Count];
			for (int i = 0; i < registros.Count; i++) 
			{
				
				Hashtable registro = (Hashtable)registros[i];
				int idCultivo = Convert.ToInt32(registro["id_cultivo"].ToString());
				DateTime fechaSiembra = Convert.ToDateTime(registro["fecha_siembra"].ToString());
				// The summed column is read under the key sum_uso_agricola_superficie, the name
				// under which the data layer returns the sum column here.
				double sup = Convert.ToDouble(registro["sum_uso_agricola_superficie"].ToString());
				double precipitacion = Convert.ToDouble(registro["precipitacion"]);
				double etc = Convert.ToDouble(registro["etc"]);
				double nhn = Convert.ToDouble(registro["nhn"]);
				// A name lookup runs through a new NecesidadesHidricasManager for each row, so the
				// cost grows with the number of crop groups.
				NecesidadesHidricasManager nhm = new NecesidadesHidricasManager();
				string nombreCultivo = nhm.GetNombreCultivo(idCultivo);
				Cultivo c = new Cultivo();
				c.SetId(idCultivo);
				c.SetNombre(nombreCultivo);
				c.SetFechaSiembra(fechaSiembra);
				c.SetSuperficie(sup);
				c.SetPrecipitacion(precipitacion);
				c.SetEtc(etc);
				c.SetNHn(nhn);
				l[i] = c;
			}
			return l;
		}
		/// <summary>
		/// Reassigns the tenant, water user and expenses user of the parcel's uses to idUsuario. A
		/// use is changed only when UsoManager finds no derramas, concessions or meters for it; any
		/// blocked use or failed save makes the result false, but the loops carry on, so other uses
		/// may already be saved. An unknown parcel returns false before anything changes.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/CambiarUsuariosUsos")]
		public bool CambiarUsuariosUsos(int idParcela, int idUsuario)
		{	
			_logger.Info("Entro en CambiarUsuariosUsos");
			bool todobien = true;
			UsoManager uso = new UsoManager();
			Parcela p = new Parcela();
			// Fills the agricultural, livestock, industrial and urban lists that the loops below
			// read through the getters.
			if (p.LoadParcela(idParcela))
			{
				p.GenerarUsosAgricolas();
				p.GenerarUsosGanaderos();
				p.GenerarUsosIndustriales();
				p.GenerarUsosUrbanos();
			}
			else
			{
				return false;
			}
			UsoAgricola[] usosAgricola = p.GetUsosAgricolas();
			_logger.Debug("Recorrer la lista de usos agricolas recuperada");
			for (int i = 0; i < usosAgricola.Length; i++)
			{
				_logger.Debug("Recupero el uso agricola con indice i " + i);
				UsoAgricola usoAgricola = usosAgricola[i];
				// The && chain stops at the first true check, so a use with derramas skips the
				// concession and meter queries. GetId().Value requires each use to carry an id.
				if ( (!uso.TengoDerramasUso(usoAgricola.GetId().Value)) && (!uso.TengoConcesionesUso(usoAgricola.GetId().Value)) && (!uso.TengoContadoresUso(usoAgricola.GetId().Value)) )
				{
					_logger.Debug("Cambiar usuarios");
					usoAgricola.SetUsuarioArrendatario(idUsuario);
					usoAgricola.SetUsuarioAgua(idUsuario);
					usoAgricola.SetUsuarioGastos(idUsuario);
					_logger.Debug("Grabar Uso");
					// A failed save only clears the flag; the loop continues with the remaining
					// uses.
					if (!usoAgricola.SaveUso())
						todobien = false;
				}
				else
				{
					todobien = false;
				}
			}
			// Precarious uses get the same three checks and the same reassignment as agricultural
			// ones.
			UsoPrecario[] usosPrecario = p.GetUsosPrecarios();
			_logger.Debug("Recorrer la lista de usos agricolas recuperada");
			for (int i = 0; i < usosPrecario.Length; i++)
			{
				_logger.Debug("Recupero el uso precario con indice i " + i);
				UsoPrecario usoPrecario = usosPrecario[i];
				if ( (!uso.TengoDerramasUso(usoPrecario.GetId().Value)) && (!uso.TengoConcesionesUso(usoPrecario.GetId().Value)) && (!uso.TengoContadoresUso(usoPrecario.GetId().Value)) )
				{
					_logger.Debug("Cambiar usuarios");
					usoPrecario.SetUsuarioArrendatario(idUsuario);
					usoPrecario.SetUsuarioAgua(idUsuario);
					usoPrecario.SetUsuarioGastos(idUsuario);
					_logger.Debug("Grabar Uso");
					if (!usoPrecario.SaveUso())
						todobien = false;
				}
				else
				{
					todobien = false;
				}
			}
			UsoGanadero[] usosGanaderos = p.GetUsosGanaderos();
			_logger.Debug("Recorrer la lista de usos ganaderos recuperada");
			for (int i = 0; i < usosGanaderos.Length; i++)
			{
				_logger.Debug("Recupero el uso ganadero con indice i " + i);
				UsoGanadero usoGanadero = usosGanaderos[i];
				if ( (!uso.TengoDerramasUso(usoGanadero.GetId().Value)) && (!uso.TengoConcesionesUso(usoGanadero.GetId().Value)) && (!uso.TengoContadoresUso(usoGanadero.GetId().Value)) )
				{
					_logger.Debug("Cambiar usuarios");
					usoGanadero.SetUsuarioArrendatario(idUsuario);
					usoGanadero.SetUsuarioAgua(idUsuario);
					usoGanadero.SetUsuarioGastos(idUsuario);
					_logger.Debug("Grabar Uso");
					if (!usoGanadero.SaveUso())
						todobien = false;
				}
				else
				{
					todobien = false;
				}
			}
			UsoIndustrial[] usosIndustriales = p.GetUsosIndustriales();
			_logger.Debug("Recorrer la lista de usos industriales recuperada");
			for (int i = 0; i < usosIndustriales.Length; i++)
			{
				_logger.Debug("Recupero el uso ganadero con indice i " + i);
				UsoIndustrial usoIndustrial = usosIndustriales[i];
				if ( (!uso.TengoDerramasUso(usoIndustrial.GetId().Value)) && (!uso.TengoConcesionesUso(usoIndustrial.GetId().Value)) && (!uso.TengoContadoresUso(usoIndustrial.GetId().Value)) )
				{
					_logger.Debug("Cambiar usuarios");
					usoIndustrial.SetUsuarioArrendatario(idUsuario);
					usoIndustrial.SetUsuarioAgua(idUsuario);
					usoIndustrial.SetUsuarioGastos(idUsuario);
					_logger.Debug("Grabar Uso");
					if (!usoIndustrial.SaveUso())
						todobien = false;
				}
				else
				{
					todobien = false;
				}
			}
			UsoUrbano[] usosUrbanos = p.GetUsosUrbanos();
			_logger.Debug("Recorrer la lista de usos urbanos recuperada");
			for (int i = 0; i < usosUrbanos.Length; i++)
			{
				_logger.Debug("Recupero el uso ganadero con indice i " + i);
				UsoUrbano usoUrbano = usosUrbanos[i];
				if ( (!uso.TengoDerramasUso(usoUrbano.GetId().Value)) && (!uso.TengoConcesionesUso(usoUrbano.GetId().Value)) && (!uso.TengoContadoresUso(usoUrbano.GetId().Value)) )
				{
					_logger.Debug("Cambiar usuarios");
					usoUrbano.SetUsuarioArrendatario(idUsuario);
					usoUrbano.SetUsuarioAgua(idUsuario);
					usoUrbano.SetUsuarioGastos(idUsuario);
					_logger.Debug("Grabar Uso");
					if (!usoUrbano.SaveUso())
						todobien = false;
				}
				else
				{
					todobien = false;
				}
			}
			return todobien;
		}
		/// <summary>
		/// True when any agricultural or precarious use of the parcel has derramas, concessions or
		/// meters. Each agricultural use gets all three checks even after a match, and the
		/// precarious list is examined only when no agricultural use matched. An unknown parcel
		/// returns false, the same as a parcel with no links.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/EstadoParcela")]
		public bool EstadoParcela(int idParcela)
		{	
			bool tengo = false;
			UsoManager uso;
			Parcela p = new Parcela();
			if (p.LoadParcela(idParcela))
			{
				UsoAgricola[] usosAgricola = p.GetUsosAgricolas();
				_logger.Debug("Recorrer la lista de usos agricolas recuperada");
				uso = new UsoManager();
				for (int i = 0; i < usosAgricola.Length; i++)
				{
					_logger.Debug("Recupero el uso agricola con indice i " + i);
					UsoAgricola usoAgricola = usosAgricola[i];
					if (uso.TengoDerramasUso(usoAgricola.GetId().Value))
					{
						tengo = true;
					}
					if (uso.TengoConcesionesUso(usoAgricola.GetId().Value))
					{
						tengo = true;
					}
					if (uso.TengoContadoresUso(usoAgricola.GetId().Value))
					{
						tengo = true;
					}
				}
				// Short-circuit between lists: once an agricultural use has matched, the
				// precarious uses are not queried.
				if (!tengo)
				{
					UsoPrecario[] usosPrecario = p.GetUsosPrecarios();
					_logger.Debug("Recorrer la lista de usos agricolas recuperada");
					uso = new UsoManager();
					for (int i = 0; i < usosPrecario.Length; i++)
					{
						_logger.Debug("Recupero el uso precario con indice i " + i);
						UsoPrecario usoPrecario = usosPrecario[i];
						if (uso.TengoDerramasUso(usoPrecario.GetId().Value))
						{
							tengo = true;
						}
						if (uso.TengoConcesionesUso(usoPrecario.GetId().Value))
						{
							tengo = true;
						}
						if (uso.TengoContadoresUso(usoPrecario.GetId().Value))
						{
							tengo = true;
						}
					}
				}
			}
			return tengo;
		}
		/// <summary>
		/// Derramas-only version of EstadoParcela: scans agricultural uses, then precarious ones if
		/// none matched; false for an unknown parcel.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/TengoDerramas")]
		public bool TengoDerramas(int idParcela)
		{	
			bool tengo = false;
			UsoManager uso;
			Parcela p = new Parcela();
			
			if (p.LoadParcela(idParcela))
			{
			
				UsoAgricola[] usosAgricola = p.GetUsosAgricolas();
				_logger.Debug("Recorrer la lista de usos agricolas recuperada");
				uso = new UsoManager();
				for (int i = 0; i < usosAgricola.Length; i++)
				{
					_logger.Debug("Recupero el uso agricola con indice i " + i);
					UsoAgricola usoAgricola = usosAgricola[i];
					if (uso.TengoDerramasUso(usoAgricola.GetId().Value))
					{
						tengo = true;
					}
				}
				if (!tengo)
				{
					UsoPrecario[] usosPrecario = p.GetUsosPrecarios();
					_logger.Debug("Recorrer la lista de usos agricolas recuperada");
					uso = new UsoManager();
					for (int i = 0; i < usosPrecario.Length; i++)
					{
						_logger.Debug("Recupero el uso precario con indice i " + i);
						UsoPrecario usoPrecario = usosPrecario[i];
						if (uso.TengoDerramasUso(usoPrecario.GetId().Value))
						{
							tengo = true;
						}
					}
				}
			}
			return tengo;
		}
		/// <summary>
		/// Concessions-only version, with the same two-list order and the same false result for an
		/// unknown parcel.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/TengoConcesiones")]
		public bool TengoConcesiones(int idParcela)
		{	
			bool tengo = false;
			UsoManager uso;
			Parcela p = new Parcela();
			
			if (p.LoadParcela(idParcela))
			{
			
				UsoAgricola[] usosAgricola = p.GetUsosAgricolas();
				_logger.Debug("Recorrer la lista de usos agricolas recuperada");
				uso = new UsoManager();
				for (int i = 0; i < usosAgricola.Length; i++)
				{
					_logger.Debug("Recupero el uso agricola con indice i " + i);
					UsoAgricola usoAgricola = usosAgricola[i];
					if (uso.TengoConcesionesUso(usoAgricola.GetId().Value))
					{
						tengo = true;
					}
				}
				if (!tengo)
				{
					UsoPrecario[] usosPrecario = p.GetUsosPrecarios();
					_logger.Debug("Recorrer la lista de usos agricolas recuperada");
					uso = new UsoManager();
					for (int i = 0; i < usosPrecario.Length; i++)
					{
						_logger.Debug("Recupero el uso precario con indice i " + i);
						UsoPrecario usoPrecario = usosPrecario[i];
						if (uso.TengoConcesionesUso(usoPrecario.GetId().Value))
						{
							tengo = true;
						}
					}
				}
			}
			return tengo;
		}
		/// <summary>
		/// Meters-only version, following the same agricultural-then-precarious scan.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/TengoContadores")]
		public bool TengoContadores(int idParcela)
		{	
			bool tengo = false;
			UsoManager uso;
			Parcela p = new Parcela();
			
			if (p.LoadParcela(idParcela))
			{
			
				UsoAgricola[] usosAgricola = p.GetUsosAgricolas();
				_logger.Debug("Recorrer la lista de usos agricolas recuperada");
				uso = new UsoManager();
				for (int i = 0; i < usosAgricola.Length; i++)
				{
					_logger.Debug("Recupero el uso agricola con indice i " + i);
					UsoAgricola usoAgricola = usosAgricola[i];
					if (uso.TengoContadoresUso(usoAgricola.GetId().Value))
					{
						tengo = true;
					}
				}
				if (!tengo)
				{
					UsoPrecario[] usosPrecario = p.GetUsosPrecarios();
					_logger.Debug("Recorrer la lista de usos agricolas recuperada");
					uso = new UsoManager();
					for (int i = 0; i < usosPrecario.Length; i++)
					{
						_logger.Debug("Recupero el uso precario con indice i " + i);
						UsoPrecario usoPrecario = usosPrecario[i];
						if (uso.TengoContadoresUso(usoPrecario.GetId().Value))
						{
							tengo = true;
						}
					}
				}
			}
			return tengo;
		}
		
		/// <summary>
		/// Builds one agricultural use covering the parcel's whole irrigated surface, with the
		/// owner as water user, tenant and expenses user and an amortization coefficient of 0.
		/// Called only after a successful save, so the parcel is expected to carry an id;
		/// GetId().Value throws if it does not.
		/// </summary>
		private bool CrearUsoAgricolaSupRiego(Parcela parcela )
		{
			_logger.Info("Entro en crear uso agricola");
			UsoAgricola nuevouso = new UsoAgricola();
			_logger.Debug("Empiezo a hacer set de uso agricola");
			nuevouso.SetParcela(parcela.GetId());
			nuevouso.SetSuperficie(parcela.GetSupRiego());
			_logger.Debug("Identificador de usuario " + parcela.GetIdUsuarioPropietario());
			nuevouso.SetUsuarioAgua(parcela.GetIdUsuarioPropietario());
			nuevouso.SetUsuarioArrendatario(parcela.GetIdUsuarioPropietario());
			nuevouso.SetUsuarioGastos(parcela.GetIdUsuarioPropietario());
			nuevouso.SetCoefAmortizacion(0.0);
			PuntoHidranteParcela hp = new PuntoHidranteParcela();
			// Only the first hydrant relation returned is linked; with none, or a null list, the
			// use is saved with no hydrant set.
			PuntoHidranteParcela[] hidrantes = hp.GetLista(parcela.GetId().Value);
			if ((hidrantes != null) && (hidrantes.Length > 0))
			{
				nuevouso.SetPuntoHidrante(hidrantes[0].GetIdHidranteParcela());
			}
			// Returns the save result directly; callers in this class do not check it.
			if (nuevouso.SaveUsoAgricola())
			{
				return true;
			}
			else
			{
				return false;
			}
			
		}
		/// <summary>
		/// Precarious counterpart of CrearUsoAgricolaSupRiego: one use covering the parcel's
		/// precarious surface, owner in all three user roles, coefficient 0, and the first hydrant
		/// relation when one exists.
		/// </summary>
		private bool CrearUsoPrecarioSupPrecario(Parcela parcela )
		{
			_logger.Info("Entro en crear uso precario");
			UsoPrecario nuevouso = new UsoPrecario();
			_logger.Debug("Empiezo a hacer set de uso precario");
			nuevouso.SetParcela(parcela.GetId());
			nuevouso.SetSuperficie(parcela.GetSupPrecario());
			_logger.Debug("Identificador de usuario " + parcela.GetIdUsuarioPropietario());
			nuevouso.SetUsuarioAgua(parcela.GetIdUsuarioPropietario());
			nuevouso.SetUsuarioArrendatario(parcela.GetIdUsuarioPropietario());
			nuevouso.SetUsuarioGastos(parcela.GetIdUsuarioPropietario());
			nuevouso.SetCoefAmortizacion(0.0);
			_logger.Debug("recupero los puntos hidrantes asociados a la parcela " + parcela.GetId());
			PuntoHidranteParcela hp = new PuntoHidranteParcela();
			// Same first-relation rule as the agricultural helper.
			PuntoHidranteParcela[] hidrantes = hp.GetLista(parcela.GetId().Value);
			if ((hidrantes != null) && (hidrantes.Length > 0))
			{
				_logger.Debug("Elemento de la lista recuperado " + hidrantes[0].GetIdHidranteParcela() + " Hidrante " + hidrantes[0].GetIdHidrante() + " Parcela " + hidrantes[0].GetIdParcela());
				nuevouso.SetPuntoHidrante(hidrantes[0].GetIdHidranteParcela());
			}
			if (nuevouso.SaveUsoPrecario())
			{
				return true;
			}
			else
			{
				return false;
			}
			
		}
		/// <summary>
		/// Multi-criteria parcel search whose joins and extra columns are chosen by looking for
		/// fixed column names inside the caller's where text. Matching is a case-sensitive
		/// substring search, so the where must spell these names exactly. The base query joins the
		/// owner (aliased propietario) and the place; coalesce turns a missing second surname or
		/// first name into an empty string so the concatenated owner name does not become null.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/GetListaByMultipleArrayList")]
		public Object GetListaByMultipleArrayList(string where)
		{
			_logger.Info("GetListaByMultipleArrayList");
			string select = "distinct parcela.id, parcela.id_catastro, parcela.sup_catastral, parcela.sup_riego, parcela.sup_precario, (propietario.apellido1 || ' ' || coalesce(propietario.apellido2,'') || ' ' || coalesce(propietario.nombre,'')) as propietario, paraje.nombre as parajenombre";
			string from = " parcela inner join usuario as propietario on parcela.id_usuario_propietario = propietario.id inner join paraje on parcela.id_paraje = paraje.id";
			int indice = -1;
			bool usuario = false;
			bool unidadGestion = false;
			bool lineaHidraulica = false;
			bool hidrante = false;
			string inner = "";
			CapaNegocioBase database = new CapaNegocioBase();
			//
			// Comprobar usuario
			indice = where.IndexOf("id_usuario_arrendatario");
			// A user-role column in the where means the query must join uso and usuario; each role
			// that is found overwrites inner, so when several appear the last test here (expenses,
			// then water, then tenant in reverse) decides the join condition.
			if (indice > -1)
			{
				usuario = true;
				select = select + ",(usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as usuario, uso.tipo as tipouso";
				inner = " on uso.id_usuario_arrendatario = usuario.id ";
			}
			// Example: where "uso.id_usuario_agua = 5" sets inner to " on uso.id_usuario_agua =
			// usuario.id ", later producing "inner join (uso inner join uso_activo on
			// uso.id=uso_activo.id_uso inner join usuario on uso.id_usuario_agua = usuario.id ) on
			// parcela.id = uso.id_parcela".
			indice = where.IndexOf("id_usuario_agua");
			if (indice > -1)
			{
				usuario = true;
				select = select + ",(usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as usuario, uso.tipo as tipouso";
				inner = " on uso.id_usuario_agua = usuario.id ";
			}
			indice = where.IndexOf("id_usuario_gastos");
			if (indice > -1)
			{
				usuario = true;
				select = select + ",(usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as usuario, uso.tipo as tipouso";
				inner = " on uso.id_usuario_gastos = usuario.id ";
			}
			// Filtering only on use type still needs uso joined, so usuario is set without a role
			// join and only the tipouso column is added.
			indice = where.IndexOf("uso.tipo");
			if (indice > -1)
			{
				if (!usuario)
				{
					usuario = true;
					select = select + ",uso.tipo as tipouso";
				}
			}
			//
			// Compobar criterios localizacion
			//
			indice = where.IndexOf("id_unidad_gestion");
			// Any of the three location keys pulls in the whole hydrant chain: relation, hydrant
			// point, secondary take, secondary line and hydraulic line, nested as one
			// parenthesised join onto parcela.
			if (indice > -1)
			{
				unidadGestion = true;
			}
			indice = where.IndexOf("id_linea_hidraulica");
			if (indice > -1)
			{
				lineaHidraulica = true;
			}
			indice = where.IndexOf("idpuntohidrante");
			if (indice > -1)
			{
				hidrante = true;
			}

			// Añadir inner de localizacion
			//
			if (unidadGestion || lineaHidraulica || hidrante)
			{
				from = from + " inner join (rel_hidrante_parcela inner join ";
				from = from + " (punto_hidrante inner join ";
				from = from + " (secundario_toma  inner join ";
				from = from + " (secundario_linea inner join linea_hidraulica on secundario_linea.id_linea_hidraulica = linea_hidraulica.id) ";
				from = from + " on secundario_toma.id_secundario_linea = secundario_linea.id) ";
				from = from + " on punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea) ";
				from = from + " on rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id ";
				from = from + " ) on parcela.id = rel_hidrante_parcela.idparcela ";
			}
			string innerDesocupacion = "";
			// Irrigation-type filters need the parcel-to-irrigation-type relation joined.
			indice = where.IndexOf("id_tipo_riego");
			if (indice > -1)
			{
				from = from + " inner join rel_tipo_riego_parcela on parcela.id = rel_tipo_riego_parcela.id_parcela";
			}
			// Uses are reached through uso_activo, so only parcels with an active use appear once
			// a user or use-type criterion is present. innerDesocupacion closes the parenthesis
			// opened in from and joins the use back to the parcel.
			if (usuario)
			{
				innerDesocupacion = "";
				if (inner.Length > 0)
				{
					from = from + " inner join (uso inner join uso_activo on uso.id=uso_activo.id_uso inner join usuario" + inner;
					innerDesocupacion = ") on parcela.id = uso.id_parcela";
				}
				else
				{
					// No role join: placeholder user and surface columns are added so the rows
					// still carry those keys.
					select = select + ",'--' as usuario, 0 as supuso";
					from = from + " inner join (uso inner join uso_activo on uso.id=uso_activo.id_uso";
					innerDesocupacion = ") on parcela.id = uso.id_parcela";
				}
				ArrayList regs = new ArrayList();
				database.database.SetSelect(select);
				database.database.SetFrom(from + innerDesocupacion);
				database.database.SetWhere(where);
				database.database.SetOrderBy("id_catastro");
				regs = database.database.EjecutaSelect();
				return regs;
			}
			else
			{
				// Without use criteria, placeholder user, type and use-surface columns are added
				// and no use tables are joined, so parcels without uses are listed too.
				select = select + ",'--' as usuario, '--' as tipo, 0 as supuso";
				database.database.SetSelect(select);
				database.database.SetFrom(from);
				database.database.SetWhere(where);
				database.database.SetOrderBy("id_catastro");
				return database.database.EjecutaSelect();
			}
		}
		/// <summary>
		/// Builds a local Access file: copies the template vueltas.mdb to the temp folder,
		/// overwriting any earlier copy, creates six tables in it and fills places, users, parcels
		/// and active agricultural uses with their crops. Only the file name is returned, not the
		/// full path. CREATE TABLE fails if a table of that name already exists, so the template
		/// must not already contain them.
		/// </summary>
		[ SoapMethod (SoapAction="uri:ParcelaManager/CrearBDVueltas")]
		public String CrearBDVueltas()
		{
			// Crear bd
			string nombreFichero = "vueltas.mdb";
			string ficheroSalida = Utilidades.GetPathTmp() +"vueltas.mdb";
			System.IO.File.Copy(Utilidades.GetPathXML() + "vueltas.mdb",
			ficheroSalida, true);
			_logger.Debug("Conectar para crear Tablas");
			// The Microsoft ACE OLE DB provider opens the copied file, not the template.
			string strCon ="Provider = Microsoft.ACE.OLEDB.12.0;" + "data source =" + ficheroSalida + ";";
			System.Data.OleDb.OleDbConnection conexion = new System.Data.OleDb.OleDbConnection(strCon);
			conexion.Open();
			
			//Crear las tablas
			string tparajes = "create Table parajes(idparaje INTEGER PRIMARY KEY, nombre text(50))";
			// Column sizes here bound the text that can be inserted later; for example IdCatastro
			// holds up to 17 characters.
			string tparcelas = "create Table Parcelas_Catastrales(IdParcela INTEGER PRIMARY KEY, IdCatastro text(17), Poligono text(3), Parcela text(5), Subparcela text(4), SupCatastral real, SupRiego real, Propietario integer, idmunicipio integer, idsuelo integer, idparaje integer, precario bit, idsector integer)";
			string tusuario = "create Table Usuarios( IdUsuario INTEGER PRIMARY KEY, Idcontable text(12), Apellido1 text(100), Apellido2 text(30), Nombre text(30), CalleyNumero text(100), Poblacion text(40), CodPostal text(5), Telefono text(11), SegundoTelefono text(11),";
			tusuario = tusuario + "NIF text(9),Votos real, provincia integer, codigousuario integer, VotosEqui real, VotosRiego real)";
			string tusoparcela = "create Table usoparcela( Iduso INTEGER PRIMARY KEY, Tipo text(11), Idparcela integer, Arrendatario integer, Idusuarioagua integer, Idusuariogastos integer, idptohidranteparcela integer)";
			string tusoagricola = "create Table Uso_Agricola( Iduso integer, Superficie real, cultivo text(255))";
			string triegos = "create table riegos (id  AUTOINCREMENT PRIMARY KEY, idusoparcela long , idparcela long, superficie double, vuelta long, fecha datetime, notas text)";
			System.Data.OleDb.OleDbCommand oCommand;
			oCommand = new System.Data.OleDb.OleDbCommand(tparajes, conexion);
			oCommand.ExecuteNonQuery();
			oCommand = new System.Data.OleDb.OleDbCommand(tparcelas, conexion);
			oCommand.ExecuteNonQuery();
			oCommand = new System.Data.OleDb.OleDbCommand(tusuario, conexion);
			oCommand.ExecuteNonQuery();
			oCommand = new System.Data.OleDb.OleDbCommand(tusoparcela, conexion);
			oCommand.ExecuteNonQuery();
			oCommand = new System.Data.OleDb.OleDbCommand(tusoagricola, conexion);
			oCommand.ExecuteNonQuery();
			oCommand = new System.Data.OleDb.OleDbCommand(triegos, conexion);
			oCommand.ExecuteNonQuery();
			
			//Insertar datos parajes
			ListaParajes lp = new ListaParajes();
			// Loads every place; each row is inserted with its id unquoted and its name escaped
			// inside quotes.
			lp.EjecutaSelect();
			Paraje[] parajes = lp.LoadParajes();
			_logger.Debug("Insertar Datos Parajes");
			for (int i=0; i < parajes.Length; i++)
			{
				Paraje parajeprov = parajes[i];
				string sql= "insert into parajes (idparaje,nombre) values (" + parajeprov.GetId().Value + ",'" + EscaparComillas(parajeprov.GetNombre()) + "')";
				oCommand = new System.Data.OleDb.OleDbCommand(sql, conexion);
				oCommand.ExecuteNonQuery();
			}
			//insertar datos usuarios
			ListaUsuarios lu = new ListaUsuarios();
			lu.EjecutaSelect();
			Usuario[] populares = lu.LoadUsuarios();
			_logger.Debug("Insertar Datos Usuarios");
			for (int i=0; i < populares.Length; i++)
			{
				Usuario popular = populares[i];
				String sql= "insert into Usuarios (IdUsuario, Idcontable, Apellido1, Apellido2, Nombre, Telefono, NIF";
				// The codigousuario column is listed only when the user has a code, so users
				// without one keep a null there.
				if (popular.GetCodigoUsuario().HasValue)
				{
					sql += ", codigousuario) ";
					sql = sql + "values (" + popular.GetId().Value + ",'" + EscaparComillas(popular.GetIdContable()) + "','" + EscaparComillas(popular.GetApellido1()) + "','" + EscaparComillas(popular.GetApellido2()) + "','" + EscaparComillas(popular.GetNombre()) +  "','" + EscaparComillas(popular.GetTelefono()) + "','" + EscaparComillas(popular.GetNif()) + "'," + popular.GetCodigoUsuario().Value + ")";
				}
				else
				{
					sql += ")";
					sql = sql + "values (" + popular.GetId().Value + ",'" + EscaparComillas(popular.GetIdContable()) + "','" + EscaparComillas(popular.GetApellido1()) + "','" + EscaparComillas(popular.GetApellido2()) + "','" + EscaparComillas(popular.GetNombre()) +  "','" + EscaparComillas(popular.GetTelefono()) + "','" + EscaparComillas(popular.GetNif()) + "')";
				}
				oCommand = new System.Data.OleDb.OleDbCommand(sql, conexion);
				oCommand.ExecuteNonQuery();

			}
			//Insertar datos parcelas
			ListaParcelas lpc = new ListaParcelas();
			// Every parcel must have owner, municipality, soil, place and sector ids, because each
			// is read with .Value and a missing one throws, stopping the export.
			lpc.EjecutaSelect();
			Parcela[] parcelasprueba = lpc.LoadParcelas();
			_logger.Debug("Insertar Datos Parcelas");
			for (int i=0; i < parcelasprueba.Length; i++)
			{
				Parcela parcelaprueba = parcelasprueba[i];
				String sql = "insert into Parcelas_Catastrales (IdParcela, IdCatastro, Poligono, Parcela, Subparcela, SupCatastral, SupRiego, Propietario, idmunicipio, idsuelo, idparaje, idsector) ";
				sql = sql + "values (" + parcelaprueba.GetId().Value + ",'" + EscaparComillas(parcelaprueba.GetIdCatastro()) + "','" + EscaparComillas(parcelaprueba.GetPoligono()) + "','" + EscaparComillas(parcelaprueba.GetParcela()) + "','" + EscaparComillas(parcelaprueba.GetSubparcela()) + "','" + parcelaprueba.GetSupCatastral() + "','" + parcelaprueba.GetSupRiego() + "'," + parcelaprueba.GetIdUsuarioPropietario().Value + "," + parcelaprueba.GetMunicipio().Value + "," + parcelaprueba.GetSuelo().Value + "," + parcelaprueba.GetParaje().Value + "," + parcelaprueba.GetSector().Value + ")";
				_logger.Debug(sql);
				oCommand = new System.Data.OleDb.OleDbCommand(sql, conexion);
				oCommand.ExecuteNonQuery();
			}
			//Insertar datos usos y agricolas
			ListaUsosAgricolas lua = new ListaUsosAgricolas();
			// Restricts the export to agricultural uses that have a row in uso_activo.
			lua.SetFrom("uso,uso_agricola,uso_activo","","");
			lua.SetWhere("uso.id = uso_activo.id_uso AND uso.id=uso_agricola.id_uso");
			lua.EjecutaSelect();
			UsoAgricola[] usosagricolaprue = lua.LoadUsoAgricola();
			_logger.Debug("Insertar Usos y Usos Agricolas");
			for (int i=0; i < usosagricolaprue.Length; i++)
			{
				_logger.Debug("Insertar Usos");
				UsoAgricola usoagricolaprue = usosagricolaprue[i];
				string sql = "";
				// The hydrant relation column is named only when the use has one, so uses without
				// a hydrant leave it null; every row is typed with the literal 'Agrícola'.
				if (usoagricolaprue.GetPuntoHidrante().HasValue)
				{
					sql = "insert into usoparcela(Iduso,Tipo,Idparcela,Arrendatario,Idusuarioagua,Idusuariogastos,idptohidranteparcela) ";
					sql = sql + "values(" + usoagricolaprue.GetId().Value + ",'Agrícola'," + usoagricolaprue.GetParcela().Value + "," + usoagricolaprue.GetIdUsuarioArrendatario().Value + "," + usoagricolaprue.GetIdUsuarioAgua().Value + "," + usoagricolaprue.GetIdUsuarioGastos().Value + "," + usoagricolaprue.GetPuntoHidrante().Value + ")";
				}
				else
				{
					sql = "insert into usoparcela(Iduso,Tipo,Idparcela,Arrendatario,Idusuarioagua,Idusuariogastos) ";
					sql = sql + "values(" + usoagricolaprue.GetId().Value + ",'Agrícola'," + usoagricolaprue.GetParcela().Value + "," + usoagricolaprue.GetIdUsuarioArrendatario().Value + "," + usoagricolaprue.GetIdUsuarioAgua().Value + "," + usoagricolaprue.GetIdUsuarioGastos().Value + ")";
				}
				_logger.Debug(sql);
				oCommand = new System.Data.OleDb.OleDbCommand(sql, conexion);
				oCommand.ExecuteNonQuery();
				// The crops of each use are fetched as one string and stored, quote-escaped, in
				// the cultivo text column of Uso_Agricola.
				UsoCultivoManager ucm = new UsoCultivoManager();
				string cultivos = ucm.GetStringCultivosUso(usoagricolaprue.GetId().Value.ToString(),"Agrícola");
				_logger.Debug("Insertar Usos Agricolas");
				string sql2 = "insert into Uso_Agricola (Iduso, Superficie, cultivo) values (" + usoagricolaprue.GetId().Value +  ",'" + usoagricolaprue.GetSuperficie().Value + "','" + EscaparComillas(cultivos) + "')";
				_logger.Debug(sql2);
				oCommand = new System.Data.OleDb.OleDbCommand(sql2, conexion);
				oCommand.ExecuteNonQuery();
			}
			// All inserts go through this one connection, which is closed only after the last
			// table is filled.
			conexion.Close();

			// Base de datos en local con parcelas
			nombreFichero = "vueltas.mdb";
			// Returns the bare name, which matches the file written under the temp path.
			return nombreFichero;
		}
	}
}
