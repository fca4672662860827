/*
 * Exposes remotable operations on use records held by UsoGanadero and ListaUsosGanaderos.
 * Single-record methods create a UsoGanadero, call its load, save or delete method, and return
 * either the entity or the object from GetError(), so callers must check the runtime type of the
 * result. NuevoUsoActivo chains a save, a reload and a removal under one numbered database
 * transaction that is executed or cancelled as a whole. Query methods build SQL text fragments and
 * route them through GetUsosGanaderosByWhere, which adds the base tables, joins and ordering.
 */
using System;
using System.Globalization;
using System.Diagnostics;
using System.Security;
using System.Security.Principal;
using System.Runtime.Remoting.Metadata;

using log4net;


namespace QUAVALIO 
{
	/// <summary>
	/// Derives from MarshalByRefObject, so remote callers reach this instance through a proxy. Each
	/// call builds its own entity or list objects, and the only field is the static logger.
	/// </summary>
	[Serializable]
	[SoapType(XmlNamespace = "uri:UsoGanaderoManager")]

	public class UsoGanaderoManager : MarshalByRefObject
	{
		
		//variables miembro
		private static readonly ILog _logger   = LogManager.GetLogger("UsoGanaderoManager");

		public UsoGanaderoManager() 
		{
		}

		/// <summary>
		/// Turns user text into an integer literal for SQL text. " 42 " becomes "42". Null, "abc"
		/// or a value outside the long range becomes "NULL", and a comparison such as "= NULL"
		/// matches no row under standard SQL.
		/// </summary>
		private static string ValorEntero( string valor )
		{
			long numero;
			if( valor != null && long.TryParse( valor.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out numero ) )
			{
				return numero.ToString( CultureInfo.InvariantCulture );
			}
			return "NULL";
		}

		/// <summary>
		/// Doubles each backslash and each single quote. "O'Brien" becomes "O''Brien", and a null
		/// input becomes the empty string.
		/// </summary>
		private static string EscapaTexto( string valor )
		{
			if( valor == null )
			{
				return "";
			}
			return valor.Replace( "\\", "\\\\" ).Replace( "'", "''" );
		}

		
		[SoapMethod(SoapAction="uri:UsoGanaderoManager/LoadUsoGanadero")]
		public object LoadUsoGanadero( int id )
		{		
			// A fresh entity is needed because its load call both fills it and records any error
			// that GetError later returns.
			UsoGanadero uso = new UsoGanadero();

			if( uso.LoadUsoGanadero(id) )
			{
				return uso;
			}
			else
			{
				return uso.GetError();
			}			
		}
		
		/// <summary>
		/// Copies the values onto the given entity and returns that same reference, so callers may
		/// ignore the result. The string parameters must not be null, because .Length is read on
		/// each. Any non-empty id string must parse as an int, or int.Parse throws FormatException.
		/// </summary>
		[SoapMethod(SoapAction="uri:UsoGanaderoManager/InsertarSet")]
		private UsoGanadero InsertarSet( 
			UsoGanadero uso,
			string Descripcion,
			double HectareasEquiparadas,
			int NecesidadesAgua,
			string Parcela,
			string PuntoHidrante,
			string UsuarioAgua,
			string UsuarioArrendatario,
			string UsuarioGastos
			)
		{
			
			_logger.Info("Entro en InsertarSet UsoGanadero ");
			//Obligatorios

			_logger.Debug("Valor Descripcion "+Descripcion);
			_logger.Debug("Valor HectareasEquiparadas "+HectareasEquiparadas.ToString());
			_logger.Debug("Valor NecesidadesAgua "+NecesidadesAgua.ToString());
			_logger.Debug("Valor Parcela "+Parcela);
			_logger.Debug("Valor PuntoHidrante "+PuntoHidrante);
			_logger.Debug("Valor UsuarioAgua "+UsuarioAgua);
			_logger.Debug("Valor UsuarioArrendatario "+UsuarioArrendatario);
			_logger.Debug("Valor UsuarioGastos "+UsuarioGastos);

			// These three are set unconditionally, even when zero or empty.
			uso.SetDescripcion( Descripcion );
			uso.SetHectareasEquiparadas( HectareasEquiparadas );
			uso.SetNecesidadesAgua( NecesidadesAgua );

			// An empty string means "leave unset", so the entity keeps whatever value it already
			// had. On an update, this preserves the loaded reference.
			if( Parcela.Length > 0 )
			{
				uso.SetParcela( int.Parse(Parcela) );
			}

			if( PuntoHidrante.Length > 0 )
			{
				_logger.Debug("Valor identificador PuntoHidrante "+PuntoHidrante);
				uso.SetPuntoHidrante( int.Parse(PuntoHidrante) );
			}

			if( UsuarioAgua.Length > 0 )
			{
				uso.SetUsuarioAgua( int.Parse(UsuarioAgua) );
			}

			if( UsuarioArrendatario.Length > 0 )
			{
				uso.SetUsuarioArrendatario( int.Parse(UsuarioArrendatario) );
			}
			
			if( UsuarioGastos.Length > 0 )
			{
				uso.SetUsuarioGastos( int.Parse(UsuarioGastos) );
			}

			return uso;
		}

		[SoapMethod(SoapAction="uri:UsoGanaderoManager/SaveUsoGanadero")]
		public object SaveUsoGanadero( 
			string Descripcion,
			string Finca,
			double HectareasEquiparadas,
			int NecesidadesAgua,
			string Parcela,
			string PuntoHidrante,
			string UsuarioAgua,
			string UsuarioArrendatario,
			string UsuarioGastos )
		{	
			// Creates a new record from scratch. Finca is accepted but not passed on to
			// InsertarSet.
			UsoGanadero uso = new UsoGanadero();
			uso = this.InsertarSet( uso,
				Descripcion,
				HectareasEquiparadas,
				NecesidadesAgua,
				Parcela,
				PuntoHidrante,
				UsuarioAgua,
				UsuarioArrendatario,
				UsuarioGastos);
		
			if( uso.SaveUsoGanadero() )
			{
				return uso;
			}
			else
			{
				return uso.GetError();
			}	
		}

		[SoapMethod(SoapAction="uri:UsoGanaderoManager/UpdateUsoGanadero")]
		public object UpdateUsoGanadero( 
			int id,
			string Descripcion,
			string Finca,
			double HectareasEquiparadas,
			int NecesidadesAgua,
			string Parcela,
			string PuntoHidrante,
			string UsuarioAgua,
			string UsuarioArrendatario,
			string UsuarioGastos)
		{	
			UsoGanadero uso = new UsoGanadero();

			// The record must load before its fields are overwritten. When the load fails, the
			// error returned below is the load error.
			if( uso.LoadUsoGanadero( id ) )
			{
				uso = this.InsertarSet( uso,
					Descripcion,
					HectareasEquiparadas,
					NecesidadesAgua,
					Parcela,
					PuntoHidrante,
					UsuarioAgua,
					UsuarioArrendatario,
					UsuarioGastos);
		
				if( uso.SaveUsoGanadero() )
				{
					return uso;
				}
			
			}
			// Reached either when the load failed or when the save failed.
			return uso.GetError();
		}

		[SoapMethod(SoapAction="uri:UsoGanaderoManager/DeleteUsoGanadero")]
		public bool DeleteUsoGanadero( int id ) 
		{
			UsoGanadero uso = new UsoGanadero();

			// Delete only succeeds when load, delete and transaction execution all succeed. Any
			// failed step returns false, with no error detail.
			if( uso.LoadUsoGanadero(id) )
			{
				if( uso.DeleteUsoGanadero() )
				{
					// The delete is not final until the entity's transaction number is executed.
					int? transaction = uso.GetNumTransaccion();
					return uso.EjecutaTransaccion( transaction );
				}
			}
			return false;
		}

		/// <summary>
		/// Replaces an active use with a copy. The copy is saved and the old use is removed from
		/// the active set, both inside one transaction. Returns false if the old use cannot be
		/// loaded or if any later step fails.
		/// </summary>
		[SoapMethod(SoapAction="uri:UsoGanaderoManager/NuevoUsoActivo")]
		public bool NuevoUsoActivo( int idUso )
		{
			_logger.Info("Entro en NuevoUsoActivo");
			UsoGanadero uso = new UsoGanadero();
			if( uso.LoadUsoGanadero(idUso) )
			{
				_logger.Debug("He cargado el uso pasado por parametro su identificador y recupero sus valores");
				// The loaded values are turned back into strings so they can be fed through
				// InsertarSet the same way client input is.
				string Parcela = uso.GetParcela().ToString();
				// A missing hydrant becomes "", which makes InsertarSet skip SetPuntoHidrante
				// instead of failing in int.Parse.
				String PuntoHidrante = ( ((int?)uso.GetPuntoHidrante()==null) ? (""):( uso.GetPuntoHidrante().ToString() ) );
				string UsuarioAgua = uso.GetIdUsuarioAgua().ToString();
				string UsuarioArrendatario = uso.GetIdUsuarioArrendatario().ToString();
				string UsuarioGastos = uso.GetIdUsuarioGastos().ToString();

				//Los obligatorios
				string Descripcion = uso.GetDescripcion();
				int? NecesidadesAgua = uso.GetNecesidadesAgua();
				double? HectareasEquiparadas = uso.GetHectareasEquiparadas();
				// InsertarSet needs non-null numbers, so missing water needs and hectares are
				// copied as 0 and 0.0.
				if( NecesidadesAgua == null) NecesidadesAgua = 0;
				if( HectareasEquiparadas == null) HectareasEquiparadas = 0.0;

				UsoGanadero usoNuevo = new UsoGanadero();

				_logger.Debug("Voy a generar el nuevo uso agricola");
				// The transaction is opened before anything is written, so the save and the later
				// removal can be undone together.
				int? numTransaccion = usoNuevo.AddNumTransaccion();

				_logger.Debug("Preparo la transacción");

				this.InsertarSet(usoNuevo, 
					Descripcion,
					(double)HectareasEquiparadas,
					(int)NecesidadesAgua,
					Parcela,
					PuntoHidrante,
					UsuarioAgua,
					UsuarioArrendatario,
					UsuarioGastos);

				_logger.Debug("he Insertado los valores del uso nuevo");

				// After the save, the transaction number is attached. The same object is then
				// reloaded with the old id, so BajaUsoActivo acts on the previous use and not on
				// the copy.
				if( usoNuevo.SaveUsoGanadero() )
				{
					_logger.Debug("Se ha grabado bien el Uso Agricola Nuevo");
					//Le asigno la transaccion
					usoNuevo.SetNumTransaccion( numTransaccion );
					_logger.Debug("Asigno la transacción BD al uso nuevo");
					if( usoNuevo.LoadUsoGanadero( idUso ) )
					{
						_logger.Debug("Recupero else uso existente anteriormente");
						if( usoNuevo.BajaUsoActivo() )
						{
							_logger.Debug("Realizo la baja del uso anterior");
							return usoNuevo.EjecutaTransaccion( usoNuevo.GetNumTransaccion() );
						}
					}
				}
				// Every failure after the transaction was opened ends here and cancels it. Without
				// this step, the saved copy would stay in a pending transaction.
				usoNuevo.database.CancelaTransaccion( numTransaccion.Value );
			}
			_logger.Info("Devuelve Error");
			return false;
		}

		/// <summary>
		/// Central query builder. It always joins uso_ganadero, uso and uso_activo, so only uses
		/// present in uso_activo are returned, ordered by id_uso. Both arguments must be non-null.
		/// They are pasted verbatim into the FROM and WHERE clauses.
		/// </summary>
		[SoapMethod(SoapAction="uri:UsoGanaderoManager/GetUsosGanaderosByWhere")]
		private object GetUsosGanaderosByWhere( string from, string where )
		{
			string columnas = "uso_ganadero.id_uso, "+ 
				"uso_ganadero.descripcion, "+
				"uso_ganadero.hect_equiparadas, "+
				"uso_ganadero.nec_agua";
            
			String tablas_base =		"uso_ganadero, "+
				"uso, "+
				"uso_activo";

			String where_base =	"uso_ganadero.id_uso = uso.id "+
				"AND uso.id = uso_activo.id_uso";

			ListaUsosGanaderos  lista_usos_ganaderos = new ListaUsosGanaderos();
			lista_usos_ganaderos.SetSelect( columnas );

			UsoGanadero[]  ret_usos;

			// Example: from "parcela" gives the FROM list "uso_ganadero, uso, uso_activo,parcela".
			if( from.Length > 0) 
			{			
				lista_usos_ganaderos.SetFrom( tablas_base + "," + from ,
					"" ,
					"" );
			}
			else
			{			
				lista_usos_ganaderos.SetFrom( tablas_base ,
					"" ,
					"" );
			}

			// The extra condition is ANDed onto the join condition. An empty string leaves only
			// the join.
			if( where.Length > 0) 
			{	
				lista_usos_ganaderos.SetWhere (where_base + " AND " + where);
			}
			else
			{
				lista_usos_ganaderos.SetWhere (where_base);
			}

			lista_usos_ganaderos.SetOrderBy("uso_ganadero.id_uso");

			// On success, returns an array of UsoGanadero. Otherwise, returns the list's error
			// object.
			if( lista_usos_ganaderos.EjecutaSelect() )
			{
				ret_usos = lista_usos_ganaderos.LoadUsoGanadero();
				return  ret_usos; 
			}
			else
			{
				return lista_usos_ganaderos.GetError();
			}
		}

		[SoapMethod(SoapAction="uri:UsoGanaderoManager/GetUsosGanaderosByMultiple")]
		public object GetUsosGanaderosByMultiple( String where )
		{
			// The caller's where text is passed through unchanged.
			return GetUsosGanaderosByWhere("", where);
		}

		[SoapMethod(SoapAction="uri:UsoGanaderoManager/GetUsosGanaderosByPagadorAgua")]
		public object GetUsosGanaderosByPagadorAgua( int id )
		{
			// The id is an int, so the concatenated text is always a plain integer.
			return	GetUsosGanaderosByWhere("", "uso.id_usuario_agua = " + id );
		}
		
		[SoapMethod(SoapAction="uri:UsoGanaderoManager/GetUsosGanaderosByPagadorGastos")]
		public object GetUsosGanaderosByPagadorGastos( int id )
		{
			return	GetUsosGanaderosByWhere("",    "uso.id_usuario_gastos = " + id );
		}

		[SoapMethod(SoapAction="uri:UsoGanaderoManager/GetUsosGanaderosByArrendatario")]
		public object GetUsosGanaderosByArrendatario( int id )
		{
			return	GetUsosGanaderosByWhere("",  "uso.id_usuario_arrendatario = " + id );
		}

		[SoapMethod(SoapAction="uri:UsoGanaderoManager/GetUsosGanaderosByIdCatastro")]
		public object GetUsosGanaderosByIdCatastro( string id )
		{
			// Adds the parcela table and matches it by catastro code. The code is placed inside
			// quotes after EscapaTexto.
			return	GetUsosGanaderosByWhere("parcela",
				"parcela.id = uso.id_parcela "+
				"AND parcela.id_catastro = '" + EscapaTexto( id ) + "'" );
		}

		[SoapMethod(SoapAction="uri:UsoGanaderoManager/GetUsosGanaderosByLinea")]
		public object GetUsosGanaderosByLinea( string nombre_linea )
		{
			// Substring match on the line name, followed through secundario_linea and
			// punto_hidrante down to the use.
			String where = "linea_hidraulica.nombre LIKE '%" + EscapaTexto( nombre_linea ) + "%' " +
				"AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica " +
				"AND secundario_linea.id = punto_hidrante.id_secundario_toma " +
				"AND punto_hidrante.id = uso.id_punto_hidrante";

			return GetUsosGanaderosByWhere("linea_hidraulica, secundario_linea, punto_hidrante", 
				where );
		}

		[SoapMethod(SoapAction="uri:UsoGanaderoManager/GetUsosGanaderosByHidrante")]
		public object GetUsosGanaderosByHidrante( string nombre_hidrante )
		{
			// Substring match on the hydrant name. The trailing space is harmless in the final
			// SQL.
			String where = "punto_hidrante.nombre LIKE '%" + EscapaTexto( nombre_hidrante ) + "%' "+
				"AND punto_hidrante.id = uso.id_punto_hidrante " ;

			return GetUsosGanaderosByWhere("punto_hidrante", where );
		}

		[SoapMethod(SoapAction="uri:UsoGanaderoManager/GetUsosGanaderosByParameters")]
		public object GetUsosGanaderosByParameters( String id_usuario,
			String tipo_usuario,
			String id_ug,
			String id_linea)
		{
			String my_where = "";
			String subwhere = "";
			String where = "";
			String tablas = "";

			// Only the exact, case-sensitive values "Arrendatario" and "Agua" add a user filter.
			// Any other value, including null, filters by no user.
			if(tipo_usuario == "Arrendatario" ) 
			{
				my_where = " and uso.id_usuario_arrendatario = " + ValorEntero( id_usuario );
			}
			else if(tipo_usuario == "Agua" ) 
			{
				my_where = " and uso.id_usuario_agua = " + ValorEntero( id_usuario );
			}
			where = "1=1" + my_where;
					
			// Shared joins from the use to its hydrant, intake and secondary line. my_where
			// already starts with " and ", so it appends directly.
			subwhere = "uso.id_punto_hidrante = punto_hidrante.id " + 
				"and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea " +
				"and secundario_toma.id_secundario_linea = secundario_linea.id " + 
				my_where;

			String my_from = "secundario_toma, secundario_linea, punto_hidrante";

			// Both id_ug and id_linea must be non-null strings.
			if( id_ug.Length > 0 )
			{					
				tablas = my_from + ", linea_hidraulica";
				where = subwhere + " and secundario_linea.id_linea_hidraulica = " +
					"linea_hidraulica.id and " +
					"linea_hidraulica.id_unidad_gestion = " + ValorEntero( id_ug );
			}
				
			// Checked after id_ug, so when both are given, the line filter replaces the unit
			// filter. Example: id_usuario "7", tipo "Agua", id_linea "3" ends with "and
			// uso.id_usuario_agua = 7 and secundario_linea.id_linea_hidraulica = 3".
			if( id_linea.Length > 0 )
			{
				tablas = my_from;

				where = subwhere + " and secundario_linea.id_linea_hidraulica = " + ValorEntero( id_linea );
					
			}
				
			return GetUsosGanaderosByWhere(tablas, where);
		}
				
		/// <summary>
		/// usuario must be an SQL fragment that begins with " and ", or an empty string. The public
		/// wrappers below build it.
		/// </summary>
		[SoapMethod(SoapAction="uri:UsoGanaderoManager/GetUsosGanaderosByUnidadGestionWithUsuario")]
		private object GetUsosGanaderosByUnidadGestionWithUsuario( int idUg , string usuario )
		{			
			String from = "secundario_toma, secundario_linea, punto_hidrante, linea_hidraulica";

			// Nos dan la id de la unidad de gestión
			String where = "uso.id_punto_hidrante = punto_hidrante.id " + 
				"and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea " +
				"and secundario_toma.id_secundario_linea = secundario_linea.id " + 
				"and secundario_linea.id_linea_hidraulica = linea_hidraulica.id " +
				"and linea_hidraulica.id_unidad_gestion = " + idUg + " " +
				usuario; // Pasamos el usuario completo con el "and"

			return GetUsosGanaderosByWhere(from, where );
		}
		
		[SoapMethod(SoapAction="uri:UsoGanaderoManager/GetUsosGanaderosByUnidadGestionWithUsuarioArrendatario")]
		public object GetUsosGanaderosByUnidadGestionWithUsuarioArrendatario( int idUg, string usuario )
		{					
			// ValorEntero turns a non-numeric usuario into "NULL", which leaves the result empty
			// instead of failing.
			return GetUsosGanaderosByUnidadGestionWithUsuario( idUg , " and uso.id_usuario_arrendatario = " + ValorEntero( usuario ) );
		}
		
		[SoapMethod(SoapAction="uri:UsoGanaderoManager/GetUsosGanaderosByUnidadGestionWithUsuarioAgua")]
		public object GetUsosGanaderosByUnidadGestionWithUsuarioAgua( int idUg, string usuario )
		{					
			return GetUsosGanaderosByUnidadGestionWithUsuario( idUg , " and uso.id_usuario_agua = " + ValorEntero( usuario ) );
		}

		[SoapMethod(SoapAction="uri:UsoGanaderoManager/GetUsosGanaderosByLineaHidraulicaWithUsuario")]
		private object GetUsosGanaderosByLineaHidraulicaWithUsuario( int idLinea , string usuario )
		{			
			// Same join chain as the unit variant, but without linea_hidraulica, because the line
			// id is compared directly on secundario_linea.
			String from = "secundario_toma, secundario_linea, punto_hidrante";

			// Nos dan la id de la linea hidraulica
			String where = "uso.id_punto_hidrante = punto_hidrante.id " + 
				"and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea " +
				"and secundario_toma.id_secundario_linea = secundario_linea.id " + 
				"and secundario_linea.id_linea_hidraulica = " + idLinea + " " +
				usuario; // Pasamos el usuario completo con el "and"

			return GetUsosGanaderosByWhere(from, where );
		}
		
		[SoapMethod(SoapAction="uri:UsoGanaderoManager/GetUsosGanaderosByLineaHidraulicaWithUsuarioArrendatario")]
		public object GetUsosGanaderosByLineaHidraulicaWithUsuarioArrendatario( int idLinea, int idUsuario )
		{					
			// idUsuario is an int here, so no conversion is needed before concatenation.
			return GetUsosGanaderosByLineaHidraulicaWithUsuario( idLinea , " and uso.id_usuario_arrendatario = " + idUsuario );
		}
		
		[SoapMethod(SoapAction="uri:UsoGanaderoManager/GetUsosGanaderosByLineaHidraulicaWithUsuarioAgua")]
		public object GetUsosGanaderosByLineaHidraulicaWithUsuarioAgua( int idLinea, int idUsuario )
		{					
			// Same as above, but filtering on the water user column.
			return GetUsosGanaderosByLineaHidraulicaWithUsuario( idLinea , " and uso.id_usuario_agua = " + idUsuario );
		}
	}

}
