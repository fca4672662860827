/*
 * Exposes user operations as remotable SOAP methods. Each call builds fresh business objects
 * (Usuario, ListaUsuarios, CapaNegocioBase, EmitidoPrimerRecibo, HistoriaMoroso) and keeps no
 * state between calls apart from the static logger. Single-record methods load or save through
 * Usuario and return either the object or its GetError() value. List methods assemble SQL SELECT,
 * FROM, WHERE and ORDER BY fragments as strings, hand them to ListaUsuarios, call EjecutaSelect
 * and then read the rows. The private helpers ComponerWhere, cadenaWherePolParSub, EscaparCadena
 * and ValorEntero build the reusable filter pieces, and the debtor methods update the usuario and
 * historia_moroso tables in sequence.
 */
using System;
using System.Collections;
using log4net;

namespace QUAVALIO
{
	/// <summary>
	/// Clase que actua de proxy entre el cliente y el b. de datos usuario
	/// </summary>
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:UsuarioManager")]
	public class UsuarioManager: MarshalByRefObject
	{
		/// <summary>
		/// Static and readonly, so every instance and every remote call writes to the same logger,
		/// which is looked up by the fixed name given here rather than by type.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("UsuarioManager");

		#region proceso usuarios

		/// <summary>
		/// Loads by the "id" column and returns an untyped Object: the populated Usuario when
		/// LoadUsuario reports success, otherwise whatever GetError returns. Callers must check the
		/// runtime type of the result to tell success from failure.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/LoadUsuarioById")]
		public Object LoadUsuarioById(int valor)
		{
			Usuario mDatos=new Usuario();
			// The boolean from LoadUsuario is the only thing that decides which of the two return
			// values the client receives.
			if (mDatos.LoadUsuario(valor,"id") == true)
			{
				return mDatos;
			}
			else 
			{
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Same flow as LoadUsuarioById. The only difference is the Usuario(true) constructor
		/// argument, and its effect is decided inside Usuario.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/LoadUsuarioByIdWithFACe")]
		public Object LoadUsuarioByIdWithFACe(int valor)
		{
			Usuario mDatos = new Usuario(true);
			if (mDatos.LoadUsuario(valor, "id") == true)
			{
				return mDatos;
			}
			else
			{
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Same load-or-error pattern, but the key is matched against the codigo_usuario column
		/// instead of id, so the caller passes the user code, not the database id.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/LoadUsuarioByCodigo")]
		public Object LoadUsuarioByCodigo(int valor)
		{
			Usuario mDatos=new Usuario();
			if (mDatos.LoadUsuario(valor,"codigo_usuario") == true)
			{
				return mDatos;
			}
			else 
			{
				return mDatos.GetError();
			}
		}
		
		/// <summary>
		/// Uses the string overload of LoadUsuario, which receives no column name. Which column the
		/// name is matched against is decided inside Usuario.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/LoadUsuarioByNombre")]
		public Object LoadUsuarioByNombre(string valor)
		{
			Usuario mDatos=new Usuario();
			if (mDatos.LoadUsuario(valor) == true)
			{
				return mDatos;
			}
			else 
			{
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Same success-object-or-error contract as the Usuario loaders, applied to
		/// EmitidoPrimerRecibo with a bank id string and a user id.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/LoadEmitidoPrimerReciboBancoPrincipal")]
		public Object LoadEmitidoPrimerReciboBancoPrincipal(string idBanco, int idUsuario)
		{
			EmitidoPrimerRecibo mDatos=new EmitidoPrimerRecibo();
			if (mDatos.LoadEmitidoPrimerReciboBancoPrincipal(idBanco,idUsuario) == true)
			{
				return mDatos;
			}
			else 
			{
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Like LoadEmitidoPrimerReciboBancoPrincipal, but it also passes the community bank id, so
		/// the lookup is keyed on three values.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/LoadEmitidoPrimerReciboByUserAndBancos")]
		public Object LoadEmitidoPrimerReciboByUserAndBancos(string idBanco, int idUsuario, 
			string idBancoComunidad)
		{
			EmitidoPrimerRecibo mDatos = new EmitidoPrimerRecibo();
			if (mDatos.LoadEmitidoPrimerReciboByUserAndBancos(idBanco, idUsuario, 
				idBancoComunidad) == true)
			{
				return mDatos;
			}
			else
			{
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Nothing is loaded first; a blank Usuario is used only as the entry point for the query
		/// and its result is returned unchanged.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetUltimoIdContable")]
	    public string GetUltimoIdContable()
		{
			Usuario mDatos=new Usuario();
			return mDatos.GetUltimoIdContable();
		}

		/// <summary>
		/// Unlike GetUltimoIdContable, the value is passed through Utilidades.NuloToString before
		/// it is returned, so the client always receives the string form produced by that helper.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetUltimoCodUsuario")]
	    public string GetUltimoCodUsuario()
		{
			Usuario mDatos=new Usuario();
			return Utilidades.NuloToString(mDatos.GetUltimoCodUsuario());
		}

		/// <summary>
		/// Returns false both when the user cannot be loaded and when the loaded user's flag is
		/// false, so the caller cannot tell the two cases apart.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetServicioRiego")]
	    public bool GetServicioRiego(int idUsuario)
		{
			Usuario mDatos=new Usuario();
			if (mDatos.LoadUsuario(idUsuario,"id") == true)
			{
				return mDatos.GetServicioRiego();
			}
			else return false;
		}

		/// <summary>
		/// Resolves a uso to its water-paying user and then applies the same check as
		/// GetServicioRiego.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetServicioRiego")]
	    public bool GetServicioRiegoByUso(int idUso)
		{
			Uso mDatosUso=new Uso();
			// LoadUso's result is not checked; the user id is read from the Uso object whether or
			// not the load succeeded.
			mDatosUso.LoadUso(idUso);
			// The explicit cast means GetIdUsuarioAgua must yield something convertible to int, or
			// the cast throws before any user lookup.
			int idUsuario = (int)mDatosUso.GetIdUsuarioAgua();

			Usuario mDatos=new Usuario();
			if (mDatos.LoadUsuario(idUsuario,"id") == true)
			{
				return mDatos.GetServicioRiego();
			}
			else return false;
		}


		/// <summary>
		/// The id arrives as text and int.Parse throws FormatException on non-numeric input before
		/// anything is deleted.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/DeleteUsuario")]
		public bool DeleteUsuario(string id)
		{
			_logger.Info("Entro en DeleteUsuario borrar el usuario con ID " + id);
			Usuario mDatos=new Usuario();

			_logger.Debug("Cargar el usuario");
			// The boolean from LoadUsuario is ignored, so DeleteUsuario is called on whatever
			// state the object holds after the load attempt.
			mDatos.LoadUsuario(int.Parse(id), "id");

			_logger.Debug("Llamo a DeleteUsuario del Objeto Usuario");
			return mDatos.DeleteUsuario();

		}

		/// <summary>
		/// Loads the existing user first, so fields not in this parameter list keep their stored
		/// values. Every listed field is then overwritten and the record is saved. The result is
		/// the saved Usuario, or GetError() when either the load or the save fails.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/UpdateUsuario")]
		public Object UpdateUsuario(int id, string codUsuario, string idContable, string nombre, 
			string apellido1, string apellido2, string calleNumero, string idMunicipio, 
			string nif, string codigoPostal, string telefono, string segundoTelefono, 
			double votos, double votosEquiparados, double votosRiego, string email, 
			string notas, Boolean administracion, bool emitirFacturaElectronica)
		{
			_logger.Info("Entro en UpdateUsuario");

			Usuario mDatos = new Usuario();
			if (mDatos.LoadUsuario(id, "id") == true)
			{
				_logger.Debug("Cargado el usuario con id " + id);
				// An empty code clears the user code by setting it to null. A non-empty code must
				// be numeric or int.Parse throws.
				if (codUsuario.Length > 0)
				{
					mDatos.SetCodUsuario(int.Parse(codUsuario));
				}
				else
				{
					mDatos.SetCodUsuario(null);
				}
				_logger.Debug("Asigno valores pasados por parametros");
				mDatos.SetIdContable(idContable);
				mDatos.SetNombre(nombre);
				mDatos.SetApellido1(apellido1);
				mDatos.SetApellido2(apellido2);
				mDatos.SetCalleNumero(calleNumero);
				mDatos.SetEmail(email);
				// idMunicipio must always be numeric because it is parsed here. A value of "0" or
				// "-1" leaves the stored municipality unchanged, and "12" assigns municipality 12.
				if (int.Parse(idMunicipio) > 0)
				{
					_logger.Debug("Asigno el municipio");
					mDatos.SetMunicipio(int.Parse(idMunicipio));
				}
				// The NIF is logged before and after SetNif, so the log shows whatever
				// transformation the setter applies.
				_logger.Debug("Valor del nif recibido " + nif);
				mDatos.SetNif(nif);
				_logger.Debug("Valor del nif asignado " + mDatos.GetNif());

				// Unlike SaveUsuario, these setters run even for empty strings, so an empty
				// parameter overwrites the stored value.
				mDatos.SetCodigoPostal(codigoPostal);
				mDatos.SetTelefono(telefono);
				mDatos.SetSegundoTelefono(segundoTelefono);
				mDatos.SetVotos(votos);
				mDatos.SetVotosEquiparados(votosEquiparados);
				mDatos.SetVotosRiego(votosRiego);
				mDatos.SetNotas(notas);
				mDatos.SetAdministracion(administracion);
				mDatos.SetEmitirFacturaElectronica(emitirFacturaElectronica);

				_logger.Debug("Antes de llamar a grabar usuario");
				// When the save fails, control falls out of the if and reaches the shared error
				// return below.
				if (mDatos.SaveUsuario() == true)
				{
					_logger.Debug("Se ha grabado bien el usuario");
					return mDatos;
				}
			}
			// Reached both when LoadUsuario failed and when SaveUsuario failed; both paths return
			// the same GetError() value.
			_logger.Debug("Error al grabar el usuario " + mDatos.GetError().ToString());
			return mDatos.GetError();
		}


		/// <summary>
		/// Rebuilds the three electronic-invoice (FACe) entries of a user. It loads the user, calls
		/// DeleteFACe, then builds one UsuarioFACe per role and saves them. It returns true only
		/// when both the load and SaveFACe succeed.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/SaveFACe")]
		public bool SaveFACe(int idUsuario, string codOG, string dirOG, string cpOG, string pobOG, 
			string provOG, string codOC, string dirOC, string cpOC, string pobOC, string provOC,
			string codUT, string dirUT, string cpUT, string pobUT, string provUT)
		{
			_logger.Info("Entro en SaveFACe");

			Usuario usuario = new Usuario();
			if (usuario.LoadUsuario(idUsuario, "id") == true)
			{
				_logger.Debug("Cargado el usuario con id " + idUsuario);

				// Limpiar y componer los datos
				usuario.DeleteFACe();
				// Each UsuarioFACe takes, in order: a fixed role name, code, address, postal code,
				// town, province and the fixed country value "ESP". The parameter triples are
				// mapped by suffix: UT, OG and OC.
				UsuarioFACe UT = new UsuarioFACe("UnidadTramitadora", codUT, dirUT, cpUT, pobUT, provUT, "ESP");
				UsuarioFACe OG = new UsuarioFACe("OrganoGestor", codOG, dirOG, cpOG, pobOG, provOG, "ESP");
				UsuarioFACe OC = new UsuarioFACe("OficinaContable", codOC, dirOC, cpOC, pobOC, provOC, "ESP");

				// The three setters only attach the objects to the Usuario; nothing is written
				// until SaveFACe is called.
				usuario.SetUnidadTramitadora(UT);
				usuario.SetOrganoGestor(OG);
				usuario.SetOficinaContable(OC);

				// Grabar los datos
				if (usuario.SaveFACe() == true)
				{
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// Creates a new user from scratch, so optional fields left empty keep whatever default
		/// Usuario assigns. It returns the saved Usuario on success or GetError() on failure.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/SaveUsuario")]
		public Object SaveUsuario(string codUsuario, string idContable, string nombre, string apellido1, 
			string apellido2, string calleNumero, string idMunicipio, string nif, string codigoPostal, 
			string telefono, string segundoTelefono, double votos, double votosEquiparados, double votosRiego, 
			string email, string notas, Boolean administracion, bool emitirFacturaElectronica)
		{
			_logger.Info("Entro en SaveUsuario");

			Usuario mDatos=new Usuario();
			// An empty code leaves the user code unset instead of setting it to null, which
			// differs from UpdateUsuario.
			if (codUsuario.Length > 0)
			{
				_logger.Debug("Asigno el codigo de usuario");
				mDatos.SetCodUsuario(int.Parse(codUsuario));
			}
			_logger.Debug("Asigno el codigo contable");
			mDatos.SetIdContable(idContable);

			_logger.Debug("Asigno el nombre");
			mDatos.SetNombre(nombre);

			_logger.Debug("Asigno el apellido 1");
			mDatos.SetApellido1(apellido1);

			_logger.Debug("Asigno el apellido 2");
			mDatos.SetApellido2(apellido2);

			_logger.Debug("Asigno la calle y numero");
			mDatos.SetCalleNumero(calleNumero);

			_logger.Debug("Asigno el email");
			mDatos.SetEmail(email);

			// Here the threshold is >= 0, so "0" is assigned on creation, whereas UpdateUsuario
			// requires > 0. Non-numeric text throws from int.Parse.
			if (int.Parse(idMunicipio) >= 0)
			{
				_logger.Debug("Asigno el municipio");
				mDatos.SetMunicipio(int.Parse(idMunicipio));
			}

			_logger.Debug("Asigno el nif");
			mDatos.SetNif(nif);

			// Postal code, both phones and notes are set only when non-empty, so empty input
			// leaves Usuario's own default rather than an empty string.
			if (codigoPostal.Length > 0)
			{
				_logger.Debug("Asigno el codigo postal");
				mDatos.SetCodigoPostal(codigoPostal);
			}

			if (telefono.Length > 0)
			{
				_logger.Debug("Asigno el telefono");
				mDatos.SetTelefono(telefono);
			}

			if (segundoTelefono.Length > 0)
			{
				_logger.Debug("Asigno el segundo telefono");
				mDatos.SetSegundoTelefono(segundoTelefono);
			}

			// Vote totals are always assigned, including 0.0, because doubles have no "empty" case
			// here.
			_logger.Debug("Asigno votos");
			mDatos.SetVotos(votos);
			_logger.Debug("Asigno votos equiparados");
			mDatos.SetVotosEquiparados(votosEquiparados);
			_logger.Debug("Asigno votos de riego");
			mDatos.SetVotosRiego(votosRiego);

			if (notas.Length > 0)
			{
				_logger.Debug("Asigno notas");
				mDatos.SetNotas(notas);
			}

			// Both flags are set unconditionally from the booleans, so false is written
			// explicitly.
			mDatos.SetAdministracion(administracion);
			mDatos.SetEmitirFacturaElectronica(emitirFacturaElectronica);
		
			_logger.Debug("Llamo a grabar usuario");
			// On success the same Usuario instance that was filled above is returned to the
			// client.
			if (mDatos.SaveUsuario() == true)
			{
				_logger.Debug("Usuario bien grabado");
				return mDatos;
			}
			else
			{
				_logger.Debug("Error al grabar usuario");
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Turns free text into a WHERE fragment that requires each of the first three
		/// space-separated words to appear in the name or in either surname; further words are
		/// ignored. For "a b", it produces "(nombre LIKE '%a%' OR apellido1 LIKE '%a%' OR apellido2
		/// LIKE '%a%') AND (... '%b%' ...)". String.Split(' ') never returns an empty array, so the
		/// first group is always present.
		/// </summary>
		private string ComponerWhere(string nombre_usuario)
		{
			// Splitting on a single space keeps empty entries, so "a  b" (two spaces) yields three
			// words with an empty middle one, whose group becomes LIKE '%%'.
			string[] valores=nombre_usuario.Split(' ');
			string strWhere="";
			if (valores.Length>0){
				// Each word is passed through EscaparCadena, which doubles single quotes so that a
				// word stays inside its SQL string literal.
				string valor=EscaparCadena(valores[0]);
				strWhere+="(usuario.nombre LIKE '%"+valor+"%' ";
				strWhere+=" OR usuario.apellido1 LIKE '%"+valor+"%' ";
				strWhere+=" OR usuario.apellido2 LIKE '%"+valor+"%' )";
			}
			// The second and third groups are prefixed with AND, so all words must match, each
			// word independently in any of the three columns.
			if (valores.Length>1){
				string valor=EscaparCadena(valores[1]);
				strWhere+=" AND (usuario.nombre LIKE '%"+valor+"%' ";
				strWhere+=" OR usuario.apellido1 LIKE '%"+valor+"%' ";
				strWhere+=" OR usuario.apellido2 LIKE '%"+valor+"%' )";
			}
			if (valores.Length>2){
				string valor=EscaparCadena(valores[2]);
				strWhere+=" AND (usuario.nombre LIKE '%"+valor+"%' ";
				strWhere+=" OR usuario.apellido1 LIKE '%"+valor+"%' ";
				strWhere+=" OR usuario.apellido2 LIKE '%"+valor+"%' )";
			}
			return strWhere;
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaByNombre")]
		public Object GetListaByNombre(string nombre_usuario)
		{
			// Builds the name filter and reuses GetLista, so it has the same Usuario[]-or-error
			// result.
			string strWhere = ComponerWhere(nombre_usuario);
			return GetLista(strWhere);
		}

		
		/// <summary>
		/// Accepts a raw WHERE fragment from the client and passes it through unchanged. The caller
		/// is responsible for valid SQL syntax.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetLista")]
		public Object GetLista(string where)
		{
			ListaUsuarios mDatos=new ListaUsuarios();
			// The filter must be set before EjecutaSelect, and LoadUsuarios reads the rows that
			// EjecutaSelect produced, so these three calls must stay in this order.
			mDatos.SetWhere(where);
			if (mDatos.EjecutaSelect() == true)
			{
				Usuario[] usuarios=mDatos.LoadUsuarios();
				return usuarios;
			}
			else 
			{
				return mDatos.GetError();
			}
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaUsuarios")]
		public Object GetListaUsuarios()
		{
			ListaUsuarios mDatos=new ListaUsuarios();
			// No SetWhere call is made, so the query uses whatever default filter ListaUsuarios
			// holds.
			if (mDatos.EjecutaSelect() == true)
			{
				Usuario[] usuarios=mDatos.LoadUsuarios();
				return usuarios;
			}
			else 
			{
				return mDatos.GetError();
			}
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaUsuariosByParcela")]
		public Object GetListaUsuariosByParcela(string poligono,string parcela,string subparcela)
		{
			// Lists the owners of parcels matching the optional polygon, parcel and subparcel
			// values.
			ListaUsuarios mDatos=new ListaUsuarios();
			
			// Joins usuario to parcela on the owner column; this method uses the one-argument
			// SetFrom form, unlike most list methods here.
			string svFrom="usuario, parcela";
			string svWhere=" usuario.id = parcela.id_usuario_propietario";
			// cadenaWherePolParSub returns an empty string when all three values are empty, and
			// the Length check avoids appending a dangling AND.
			string strWherePPS=cadenaWherePolParSub(poligono, parcela, subparcela);
			if ( strWherePPS.Length > 0)
			{
				svWhere=svWhere + " AND " + strWherePPS;
			}

			mDatos.SetWhere(svWhere);
			mDatos.SetFrom(svFrom);

			if (mDatos.EjecutaSelect() == true)
			{
				Usuario[] usuarios=mDatos.LoadUsuarios();
				return usuarios;
			}
			else 
			{
				return mDatos.GetError();
			}
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaDesplegable")]
		public Object GetListaDesplegable(string nombre_usuario)
		{
			ListaUsuarios mDatos=new ListaUsuarios();
			string strWhere = ComponerWhere(nombre_usuario);
			ArrayList arrayUsuarios=mDatos.LoadUsuariosDesplegable(strWhere);
			return arrayUsuarios;
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaDesplegableWhere")]
		public Object GetListaDesplegableWhere(string where)
		{
			ListaUsuarios mDatos=new ListaUsuarios();
			// Same as GetListaDesplegable, but the caller provides the raw WHERE fragment instead
			// of free text to split.
			ArrayList arrayUsuarios = mDatos.LoadUsuariosDesplegable(where);
			return arrayUsuarios;
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaDesplegableAll")]
		public Object GetListaDesplegableAll()
		{
			ListaUsuarios mDatos=new ListaUsuarios();
			// Passes an empty filter string to the same loader used by the filtered dropdown
			// methods.
			ArrayList arrayUsuarios=mDatos.LoadUsuariosDesplegable("");
			return arrayUsuarios;
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaDesplegableAllWithBanco")]
		public Object GetListaDesplegableAllWithBanco()
		{
			ListaUsuarios mDatos = new ListaUsuarios();
			// The empty filter is set on the object and also passed as the argument to
			// LoadUsuariosDesplegableWithBanco.
			mDatos.SetWhere("");
			ArrayList arrayUsuarios = mDatos.LoadUsuariosDesplegableWithBanco("");
			return arrayUsuarios;
		}


		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaDesplegableByPuntoHidrante")]
		public Object GetListaDesplegableByPuntoHidrante(string id_ph)
		{
			ListaUsuarios mDatos=new ListaUsuarios();
			// The hydrant id is forwarded as text, and the loader's return value is handed back
			// without type checking or an error branch.
			return mDatos.LoadUsuariosDesplegableByPuntoHidrante(id_ph);
		}


		/// <summary>
		/// Lists users of one management unit by joining down the hydraulic network: parcela,
		/// rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea,
		/// linea_hidraulica, filtered on id_unidad_gestion. "propietario" reaches users through
		/// parcel ownership. Any other value goes through active usos and picks the paying column
		/// by type.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaUsuarioByUnidadGestion")]
		public Object GetListaUsuarioByUnidadGestion(int idUnidad,string tipoUsuario,
			string poligono, string parcela, string subparcela)
		{
			string svFrom=""; 
			// svWhere starts with a space so the join conditions appended below are separated from
			// the keyword ListaUsuarios puts before them.
			string svWhere=" ";
			// Equals is case-sensitive, so "Propietario" takes the uso branch. A null tipoUsuario
			// throws NullReferenceException.
			if (tipoUsuario.Equals("propietario"))
			{
				svFrom+="usuario, parcela, rel_hidrante_parcela, punto_hidrante, "; 
				svFrom+="secundario_toma, secundario_linea, linea_hidraulica";
				svWhere+=" usuario.id = parcela.id_usuario_propietario";
				svWhere+=" AND parcela.id=rel_hidrante_parcela.idparcela";
				svWhere+=" AND rel_hidrante_parcela.idpuntohidrante=punto_hidrante.id";
				svWhere+=" AND punto_hidrante.id_secundario_toma=secundario_toma.id_secundario_linea";
				svWhere+=" AND secundario_toma.id_secundario_linea=secundario_linea.id";
				svWhere+=" AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica";
				svWhere+=" AND linea_hidraulica.id_unidad_gestion="+idUnidad;
			}
			else
			{
				svFrom+="usuario, uso, uso_activo, parcela, rel_hidrante_parcela, punto_hidrante, "; 
				svFrom+="secundario_toma, secundario_linea, linea_hidraulica";
				// "pagadoragua" uses id_usuario_agua and "pagadorgastos" uses id_usuario_gastos.
				// Every other string, including typos, falls through to id_usuario_arrendatario.
				if (tipoUsuario.Equals("pagadoragua"))
					svWhere+=" usuario.id = uso.id_usuario_agua"; 
				else if (tipoUsuario.Equals("pagadorgastos"))
					svWhere+=" usuario.id = uso.id_usuario_gastos"; 
				else svWhere+=" usuario.id = uso.id_usuario_arrendatario";
				// Joining uso_activo restricts the result to usos listed as active.
				svWhere+=" AND uso.id = uso_activo.id_uso";
				svWhere+=" AND uso.id_parcela = parcela.id";
				svWhere+=" AND uso.id_punto_hidrante=rel_hidrante_parcela.idhidranteparcela";
				svWhere+=" AND rel_hidrante_parcela.idpuntohidrante=punto_hidrante.id";
				svWhere+=" AND punto_hidrante.id_secundario_toma=secundario_toma.id_secundario_linea";
				svWhere+=" AND secundario_toma.id_secundario_linea=secundario_linea.id";
				svWhere+=" AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica";
				svWhere+=" AND linea_hidraulica.id_unidad_gestion="+idUnidad;
			}
			
			// The polygon, parcel and subparcel column names are unqualified, so they must be
			// unambiguous among the tables in svFrom.
			string strWherePPS=cadenaWherePolParSub(poligono, parcela, subparcela);
			if ( strWherePPS.Length > 0)
			{
				svWhere=svWhere + " AND " + strWherePPS;
			}

			ListaUsuarios mDatos=new ListaUsuarios();
			// Uses the three-argument SetFrom with two empty extra arguments, as the other list
			// methods here that build their own table list do.
			mDatos.SetFrom(svFrom,"","");
			mDatos.SetWhere(svWhere);
			
			if (mDatos.EjecutaSelect() == true)
			{
				Usuario[] usuarios=mDatos.LoadUsuarios();
				return usuarios;
			}
			else 
			{
				return mDatos.GetError();
			}
		}


		/// <summary>
		/// Same join logic as GetListaUsuarioByLinea, but for a Gantt-style view. It adds the
		/// hydrant name, order and id to each row and sorts by hydrant, then by surnames and name.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaUsuarioByLinea4Gantt")]
		public Object GetListaUsuarioByLinea4Gantt(int idLinea,string tipoUsuario,
			string poligono, string parcela, string subparcela)
		{
			string svFrom=""; 
			string svWhere=" ";
			// Because the hydrant columns are inside DISTINCT, a user linked to two hydrants
			// appears once per hydrant rather than once overall.
			string select = " distinct usuario.*, punto_hidrante.nombre as hidrante, punto_hidrante.orden_hidrante, punto_hidrante.id as idhidrante";
			if (tipoUsuario.Equals("propietario"))
			{
				svFrom+="usuario, parcela, rel_hidrante_parcela, punto_hidrante, "; 
				svFrom+="secundario_toma, secundario_linea";
				svWhere+=" usuario.id = parcela.id_usuario_propietario";
				svWhere+=" AND parcela.id=rel_hidrante_parcela.idparcela";
				svWhere+=" AND rel_hidrante_parcela.idpuntohidrante=punto_hidrante.id";
				svWhere+=" AND punto_hidrante.id_secundario_toma=secundario_toma.id_secundario_linea";
				svWhere+=" AND secundario_toma.id_secundario_linea=secundario_linea.id";
				// The chain stops at secundario_linea and filters its id_linea_hidraulica, so
				// linea_hidraulica itself is not joined.
				svWhere+=" AND secundario_linea.id_linea_hidraulica="+idLinea;
			}
			else
			{
				svFrom+="usuario, uso, uso_activo, parcela, rel_hidrante_parcela, punto_hidrante, "; 
				svFrom+="secundario_toma, secundario_linea";
				if (tipoUsuario.Equals("pagadoragua"))
					svWhere+=" usuario.id = uso.id_usuario_agua"; 
				else if (tipoUsuario.Equals("pagadorgastos"))
					svWhere+=" usuario.id = uso.id_usuario_gastos"; 
				else svWhere+=" usuario.id = uso.id_usuario_arrendatario";
				svWhere+=" AND uso.id = uso_activo.id_uso";
				svWhere+=" AND uso.id_parcela = parcela.id";
				svWhere+=" AND uso.id_punto_hidrante=rel_hidrante_parcela.idhidranteparcela";
				svWhere+=" AND rel_hidrante_parcela.idpuntohidrante=punto_hidrante.id";
				svWhere+=" AND punto_hidrante.id_secundario_toma=secundario_toma.id_secundario_linea";
				svWhere+=" AND secundario_toma.id_secundario_linea=secundario_linea.id";
				svWhere+=" AND secundario_linea.id_linea_hidraulica="+idLinea;
			}
			
			string strWherePPS=cadenaWherePolParSub(poligono, parcela, subparcela);
			if ( strWherePPS.Length > 0)
			{
				svWhere=svWhere + " AND " + strWherePPS;
			}	

			ListaUsuarios mDatos=new ListaUsuarios();
			mDatos.SetSelect(select);
			mDatos.SetFrom(svFrom,"","");
			mDatos.SetWhere(svWhere);
			// The sort starts with hydrant name then orden_hidrante, so all rows for one hydrant
			// stay together and users are listed alphabetically within it.
			mDatos.SetOrderBy("punto_hidrante.nombre, punto_hidrante.orden_hidrante, usuario.apellido1, usuario.apellido2, usuario.nombre");
			
			if (mDatos.EjecutaSelect() == true)
			{
				Usuario[] usuarios=mDatos.LoadUsuarios();
				return usuarios;
			}
			else 
			{
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Same tipoUsuario branches and network joins as GetListaUsuarioByLinea4Gantt, but with
		/// the default select list and no explicit ordering. The result is a Usuario[] or the error
		/// object.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaUsuarioByLinea")]
		public Object GetListaUsuarioByLinea(int idLinea,string tipoUsuario,
			string poligono, string parcela, string subparcela)
		{
			string svFrom=""; 
			string svWhere=" ";
			if (tipoUsuario.Equals("propietario"))
			{
				svFrom+="usuario, parcela, rel_hidrante_parcela, punto_hidrante, "; 
				svFrom+="secundario_toma, secundario_linea";
				svWhere+=" usuario.id = parcela.id_usuario_propietario";
				svWhere+=" AND parcela.id=rel_hidrante_parcela.idparcela";
				svWhere+=" AND rel_hidrante_parcela.idpuntohidrante=punto_hidrante.id";
				svWhere+=" AND punto_hidrante.id_secundario_toma=secundario_toma.id_secundario_linea";
				svWhere+=" AND secundario_toma.id_secundario_linea=secundario_linea.id";
				// idLinea is an int, so appending it directly produces a numeric literal in the
				// SQL.
				svWhere+=" AND secundario_linea.id_linea_hidraulica="+idLinea;
			}
			else
			{
				svFrom+="usuario, uso, uso_activo, parcela, rel_hidrante_parcela, punto_hidrante, "; 
				svFrom+="secundario_toma, secundario_linea";
				if (tipoUsuario.Equals("pagadoragua"))
					svWhere+=" usuario.id = uso.id_usuario_agua"; 
				else if (tipoUsuario.Equals("pagadorgastos"))
					svWhere+=" usuario.id = uso.id_usuario_gastos"; 
				else svWhere+=" usuario.id = uso.id_usuario_arrendatario";
				svWhere+=" AND uso.id = uso_activo.id_uso";
				svWhere+=" AND uso.id_parcela = parcela.id";
				svWhere+=" AND uso.id_punto_hidrante=rel_hidrante_parcela.idhidranteparcela";
				svWhere+=" AND rel_hidrante_parcela.idpuntohidrante=punto_hidrante.id";
				svWhere+=" AND punto_hidrante.id_secundario_toma=secundario_toma.id_secundario_linea";
				svWhere+=" AND secundario_toma.id_secundario_linea=secundario_linea.id";
				svWhere+=" AND secundario_linea.id_linea_hidraulica="+idLinea;
			}
			
			string strWherePPS=cadenaWherePolParSub(poligono, parcela, subparcela);
			if ( strWherePPS.Length > 0)
			{
				svWhere=svWhere + " AND " + strWherePPS;
			}	

			ListaUsuarios mDatos=new ListaUsuarios();
			mDatos.SetFrom(svFrom,"","");
			mDatos.SetWhere(svWhere);
			
			if (mDatos.EjecutaSelect() == true)
			{
				Usuario[] usuarios=mDatos.LoadUsuarios();
				return usuarios;
			}
			else 
			{
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Lists users by payer role, restricted to active usos and optional parcel location. tipo
		/// accepts "usuario_arrendatario" and "usuario_gastos", and any other value means the water
		/// payer. The municipio join excludes users without a matching municipality.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaUsuarioByTipoReturnObject")]
		public Object GetListaUsuarioByTipoReturnObject(string tipo, string poligono, string parcela, string subparcela)
		{
			// Despite its name, this variable holds a WHERE prefix ending in "and ", which is
			// joined to the role condition at SetWhere: "usuario.id_municipio = municipio.id and
			// usuario.id=uso.id_usuario_agua ...".
			string select = "usuario.id_municipio = municipio.id and ";

			string where = "usuario.id=uso.id_usuario_agua";
			string from = "usuario,municipio";
			// The extra tables are kept separate and concatenated to from, giving
			// "usuario,municipio,uso, uso_activo, parcela".
			string fromComodin=",uso, uso_activo, parcela";
			ListaUsuarios mDatos=new ListaUsuarios();

			string strWherePPS=cadenaWherePolParSub(poligono, parcela, subparcela);

			if (tipo == "usuario_arrendatario"){
				where="usuario.id=uso.id_usuario_arrendatario";
			}else if (tipo == "usuario_gastos"){
				where="usuario.id=uso.id_usuario_gastos";
			}

			where+=" and uso.id=uso_activo.id_uso";
			where+=" and uso.id_parcela= parcela.id";

			// The optional location filter is appended after the join conditions, so an empty
			// result from cadenaWherePolParSub leaves the WHERE clause unchanged.
			if (strWherePPS.Length > 0)
			{
				where=where + " AND " + strWherePPS;
			}
			
			mDatos.SetFrom(from+fromComodin,"","");
			mDatos.SetWhere(select+where);

			if (mDatos.EjecutaSelect() == true)
			{
				Usuario[] usuarios=mDatos.LoadUsuarios();
				return usuarios;
			}
			else 
			{
				return mDatos.GetError();
			}
		}
		
		/// <summary>
		/// Lists distinct users by payer role across all usos, because uso_activo is not joined. It
		/// returns GetListaArray rows instead of Usuario objects.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaUsuarioByTipoAllUsos")]
		public Object GetListaUsuarioByTipoAllUsos(string tipo)
		{
		
			// nom_ape is "apellido1 apellido2 nombre" with coalesce on the last two. A null
			// apellido2 gives two spaces, as in "A  C". In PostgreSQL, || with a null apellido1
			// makes the whole value null.
			string select = "distinct usuario.id, usuario.nif, (usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as nom_ape, usuario.apellido1,usuario.apellido2,usuario.nombre";

			string where = "usuario.id=uso.id_usuario_agua";
			string from = "usuario";
			string fromComodin=",uso";
			ListaUsuarios mDatos=new ListaUsuarios();

			if (tipo == "usuario_arrendatario")
			{
				where="usuario.id=uso.id_usuario_arrendatario";
			}
			else if (tipo == "usuario_gastos")
			{
				where="usuario.id=uso.id_usuario_gastos";
			}
			
			mDatos.SetSelect(select);
			mDatos.SetFrom(from+fromComodin,"","");
			mDatos.SetWhere(where);
			if (mDatos.EjecutaSelect() == true)
			{
				ArrayList arrayUsuarios=mDatos.GetListaArray();
				return arrayUsuarios;
			}
			else 
			{
				return mDatos.GetError();
			}
		}
		
		/// <summary>
		/// Lists users by payer role whose concessions overlap the requested period and have no
		/// invoice yet (rel_concesion_uso.id_factura is null).
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaUsuarioByTipoConsumoPeticiones")]
		public Object GetListaUsuarioByTipoConsumoPeticiones(string tipo, string fechaInicio, string fechaFin)
		{
		
			string select = "distinct usuario.id, usuario.nif, (usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as nom_ape, usuario.apellido1,usuario.apellido2,usuario.nombre";

			string where = "usuario.id=uso.id_usuario_agua";
			string from = "usuario";
			string fromComodin=",uso, rel_concesion_uso, concesion";
			
			// Both dates are parsed as day-first es-ES text. NoCurrentDateDefault makes a
			// time-only string default to the minimum date instead of today, and a malformed
			// string throws FormatException.
			System.IFormatProvider culture = new System.Globalization.CultureInfo("es-ES", true);
			DateTime fechaHasta = DateTime.Parse(fechaFin, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			DateTime fechaDesde = DateTime.Parse(fechaInicio, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			
			ListaUsuarios mDatos=new ListaUsuarios();


			if (tipo == "usuario_arrendatario")
			{
				where="usuario.id=uso.id_usuario_arrendatario";
			}
			else if (tipo == "usuario_gastos")
			{
				where="usuario.id=uso.id_usuario_gastos";
			}
			
			where+=" AND uso.id = rel_concesion_uso.id_uso AND rel_concesion_uso.id_concesion = concesion.id AND";
			where+=" (concesion.fecha_inicio_uso, concesion.fecha_fin_uso) OVERLAPS"+
				" ('"+fechaDesde.ToShortDateString()+"'::date,'"+fechaHasta.ToShortDateString()+"'::date)";
			
			where+=" AND rel_concesion_uso.id_factura is null";
			
			mDatos.SetSelect(select);
			mDatos.SetFrom(from+fromComodin,"","");
			mDatos.SetWhere(where);
			if (mDatos.EjecutaSelect() == true)
			{
				ArrayList arrayUsuarios=mDatos.GetListaArray();
				return arrayUsuarios;
			}
			else 
			{
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Same role switch as GetListaUsuarioByTipoConsumoPeticiones, but based on meter
		/// consumption periods that overlap the requested range and whose consumo_uso_contador row
		/// has no invoice.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaUsuarioByTipoConsumoContador")]
		public Object GetListaUsuarioByTipoConsumoContador(string tipo, string fechaInicio, string fechaFin)
		{
		
			string select = "distinct usuario.id, usuario.nif, (usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as nom_ape, usuario.apellido1,usuario.apellido2,usuario.nombre";

			string where = "usuario.id=uso.id_usuario_agua";
			string from = "usuario";
			string fromComodin=",uso, consumo_uso_contador, consumo_total_lecturas_contador";
			
			// Dates are converted through Utilidades.String2DateTime with the es-ES culture, not
			// through DateTime.Parse as in the concession queries.
			DateTime fechaDesde = Utilidades.String2DateTime("es-ES", fechaInicio);
			DateTime fechaHasta = Utilidades.String2DateTime("es-ES", fechaFin);
			
			ListaUsuarios mDatos=new ListaUsuarios();


			if (tipo == "usuario_arrendatario")
			{
				where="usuario.id=uso.id_usuario_arrendatario";
			}
			else if (tipo == "usuario_gastos")
			{
				where="usuario.id=uso.id_usuario_gastos";
			}
			
			where+=" AND consumo_uso_contador.id_uso = uso.id AND consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND";
			where+=" (consumo_total_lecturas_contador.fecha_inicio, consumo_total_lecturas_contador.fecha_fin) OVERLAPS"+
				" ('"+fechaHasta.ToShortDateString()+"'::date,'"+fechaDesde.ToShortDateString()+"'::date) AND";
			
			where+=" consumo_uso_contador.id_factura is null";
			
			mDatos.SetSelect(select);
			mDatos.SetFrom(from+fromComodin,"","");
			mDatos.SetWhere(where);
			if (mDatos.EjecutaSelect() == true)
			{
				ArrayList arrayUsuarios=mDatos.GetListaArray();
				return arrayUsuarios;
			}
			else 
			{
				return mDatos.GetError();
			}
		}
		
		/// <summary>
		/// Distinct water, expense or tenant payers of active usos, each with the municipality name
		/// as poblacion, returned as GetListaArray rows.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaUsuarioByTipo")]
		public Object GetListaUsuarioByTipo(string tipo)
		{
		
			string select = "distinct usuario.id, usuario.nif, (usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as nom_ape, usuario.apellido1,usuario.apellido2,usuario.nombre, municipio.nombre as poblacion";

			// Municipality join prefix; it ends in "and " because it is concatenated in front of
			// the role condition at SetWhere.
			string select2 = "usuario.id_municipio = municipio.id and ";

			string where = "usuario.id=uso.id_usuario_agua";
			string from = "usuario,municipio";
			string fromComodin=",uso, uso_activo";
			ListaUsuarios mDatos=new ListaUsuarios();

			if (tipo == "usuario_arrendatario"){
				where="usuario.id=uso.id_usuario_arrendatario";
			}else if (tipo == "usuario_gastos"){
				where="usuario.id=uso.id_usuario_gastos";
			}

			where+=" and uso.id=uso_activo.id_uso";
		
			mDatos.SetSelect(select);
			mDatos.SetFrom(from+fromComodin,"","");
			mDatos.SetWhere(select2 + where);
			if (mDatos.EjecutaSelect() == true)
			{
				ArrayList arrayUsuarios=mDatos.GetListaArray();
				return arrayUsuarios;
			}
			else 
			{
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Like GetListaUsuarioByTipo, but it also requires each active uso to reach a hydraulic
		/// line through its hydrant, secondary intake and secondary line. Users whose usos have no
		/// such network link are left out.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaUsuarioByTipoWithConnectRed")]
		public Object GetListaUsuarioByTipoWithConnectRed(string tipo)
		{
			string select = "distinct usuario.id, usuario.nif, (usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as nom_ape, usuario.apellido1,usuario.apellido2,usuario.nombre, municipio.nombre as poblacion";

			// These join conditions end in "AND", and the role condition starts with a space and
			// also ends in AND, so the final text is "... punto_hidrante.id AND
			// usuario.id=uso.id_usuario_agua AND uso.id=uso_activo.id_uso".
			string select2 = "usuario.id_municipio = municipio.id AND ";
			select2+=" secundario_linea.id_linea_hidraulica = linea_hidraulica.id";
			select2+=" AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea";
			select2+=" AND secundario_toma.id_secundario_linea = secundario_linea.id";
			select2+=" AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela";
			select2+=" AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";

			string where = " usuario.id=uso.id_usuario_agua AND";
			string from = "usuario,municipio";
			string fromComodin=",uso, uso_activo,linea_hidraulica, secundario_linea,punto_hidrante,secundario_toma,rel_hidrante_parcela";
			ListaUsuarios mDatos=new ListaUsuarios();

			if (tipo == "usuario_arrendatario"){
				where=" usuario.id=uso.id_usuario_arrendatario AND";
			}else if (tipo == "usuario_gastos"){
				where=" usuario.id=uso.id_usuario_gastos AND";
			}

			where+=" uso.id=uso_activo.id_uso";
		
			mDatos.SetSelect(select);
			mDatos.SetFrom(from+fromComodin,"","");
			mDatos.SetWhere(select2 + where);
			if (mDatos.EjecutaSelect() == true)
			{
				ArrayList arrayUsuarios=mDatos.GetListaArray();
				return arrayUsuarios;
			}
			else 
			{
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Same query as GetListaUsuarioByTipo, except that nom_ape is prefixed with the user code
		/// and " - ". A null codigo_usuario makes the whole concatenation null under PostgreSQL ||
		/// rules.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaUsuarioByTipoWithCodeUser")]
		public Object GetListaUsuarioByTipoWithCodeUser(string tipo)
		{
		
			string select = "distinct usuario.id, usuario.nif, (usuario.codigo_usuario || ' - ' || usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as nom_ape, usuario.apellido1,usuario.apellido2,usuario.nombre, municipio.nombre as poblacion";

			string select2 = "usuario.id_municipio = municipio.id and ";

			string where = "usuario.id=uso.id_usuario_agua";
			string from = "usuario,municipio";
			string fromComodin=",uso, uso_activo";
			ListaUsuarios mDatos=new ListaUsuarios();

			if (tipo == "usuario_arrendatario"){
				where="usuario.id=uso.id_usuario_arrendatario";
			}else if (tipo == "usuario_gastos"){
				where="usuario.id=uso.id_usuario_gastos";
			}

			where+=" and uso.id=uso_activo.id_uso";
		
			mDatos.SetSelect(select);
			mDatos.SetFrom(from+fromComodin,"","");
			mDatos.SetWhere(select2 + where);
			if (mDatos.EjecutaSelect() == true)
			{
				ArrayList arrayUsuarios=mDatos.GetListaArray();
				return arrayUsuarios;
			}
			else 
			{
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Distinct parcel owners with their municipality, independent of any uso. It returns
		/// GetListaArray rows.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaUsuarioByPropietario")]
		public Object GetListaUsuarioByPropietario()
		{
			string select = "distinct usuario.id, usuario.nif, (usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as nom_ape, usuario.apellido1,usuario.apellido2,usuario.nombre, municipio.nombre as poblacion";

			string where = "usuario.id=parcela.id_usuario_propietario and usuario.id_municipio = municipio.id";
			string from = "usuario, parcela, municipio";
			ListaUsuarios mDatos=new ListaUsuarios();
			mDatos.SetSelect(select);
			mDatos.SetFrom(from,"","");
			mDatos.SetWhere(where);
			if (mDatos.EjecutaSelect() == true)
			{
				ArrayList arrayUsuarios=mDatos.GetListaArray();
				return arrayUsuarios;
			}
			else 
			{
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Payers of the given role whose active usos are attached to the given hydrant through
		/// rel_hidrante_parcela. Despite the name, it returns Usuario[] from LoadUsuarios, not a
		/// dropdown list.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetListaDesplegableByHidranteAndTipo")]
		public Object GetListaDesplegableByHidranteAndTipo(string tipo, int idPuntoHidrante)
		{
			ListaUsuarios mDatos=new ListaUsuarios();

			string where = "usuario.id = uso.id_usuario_agua";
			string from = "usuario, uso, uso_activo, rel_hidrante_parcela";
			string fromComodin="";
			if (tipo == "usuario_arrendatario"){
				where="usuario.id=uso.id_usuario_arrendatario";
			}else if (tipo == "usuario_gastos"){
				where="usuario.id=uso.id_usuario_gastos";
			}

			where+=" and uso.id = uso_activo.id_uso and uso.id_punto_hidrante=rel_hidrante_parcela.idhidranteparcela and rel_hidrante_parcela.idpuntohidrante="+idPuntoHidrante;
		
			mDatos.SetFrom(from+fromComodin,"","");
			mDatos.SetWhere(where);

			if (mDatos.EjecutaSelect() == true)
			{
				return mDatos.LoadUsuarios();
			}
			else 
			{
				return mDatos.GetError();
			}

		}

		/// <summary>
		/// Users charged by a special expense through gasto_aplicacion. Here the default role is
		/// the expense payer: "arrendatario" and "agua" switch to tenant or water payer. This
		/// differs from the methods above, where the water payer is the default.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetUsuariosByGastoEspecialUso")]
		public Object GetUsuariosByGastoEspecialUso(int idGasto,string tipoPagador)
		{
			string where = "usuario.id=uso.id_usuario_gastos";
			string from = "usuario, uso, gasto_aplicacion";
			string fromComodin="";
			if (tipoPagador.Equals("arrendatario")){
				where="usuario.id = uso.id_usuario_arrendatario";
			}else if (tipoPagador.Equals("agua")){
				where="usuario.id = uso.id_usuario_agua";
			}

			where+=" and uso.id = gasto_aplicacion.id_uso AND gasto_aplicacion.id_gasto_especial ="+idGasto;
		
			ListaUsuarios mDatos=new ListaUsuarios();

			mDatos.SetFrom(from+fromComodin,"","");
			mDatos.SetWhere(where);

			if (mDatos.EjecutaSelect() == true)
			{
				return mDatos.LoadUsuarios();
			}
			else 
			{
				return mDatos.GetError();
			}


		}

		/// <summary>
		/// Owners of parcels linked to a special parcel expense through gasto_aplicacion_parcela.
		/// No role switch applies because ownership is the only path.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetUsuariosByGastoEspecialParcela")]
		public Object GetUsuariosByGastoEspecialParcela(int idGasto)
		{
			string where = "usuario.id=parcela.id_usuario_propietario";
			string from = "usuario, parcela, gasto_aplicacion_parcela";
			
			where+=" AND parcela.id = gasto_aplicacion_parcela.id_parcela AND gasto_aplicacion_parcela.id_gasto_especial_parcela ="+idGasto;
		
			ListaUsuarios mDatos=new ListaUsuarios();

			mDatos.SetFrom(from,"","");
			mDatos.SetWhere(where);

			if (mDatos.EjecutaSelect() == true)
			{
				return mDatos.LoadUsuarios();
			}
			else 
			{
				return mDatos.GetError();
			}


		}

		/// <summary>
		/// Devuelve los bancos de un usuario
		/// </summary>
		/// <param name="id">id del usuario en la DB</param>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetBancosUsuario")]
	    public Object GetBancosUsuario(string id)
		{
			// Lists the bank records of one user. ValorEntero turns a non-numeric id into NULL, so
			// "abc" gives "id_usuario = NULL", which matches no rows because SQL comparisons with
			// NULL are not true.
			ListaBancosUsuario mDatos=new ListaBancosUsuario();
			
			mDatos.SetWhere("id_usuario = "+ValorEntero(id));
			if (mDatos.EjecutaSelect() == true)
			{
				// On success the rows are materialised as BancoUsuario[]; otherwise the error
				// object is returned.
				BancoUsuario[] bancos=mDatos.LoadBancosUsuario();
				return bancos;
			}
			else 
			{
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Users with an active bank account (banco_usuario_activo) and the bank name, sorted by
		/// surname. Because banco.nombre is part of DISTINCT, a user with two active banks appears
		/// twice.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetUsuariosWithBanco")]
		public Object GetUsuariosWithBanco()
		{
			string where = "usuario.id = banco_usuario.id_usuario AND banco_usuario.id = banco_usuario_activo.id_banco_usuario AND banco_usuario.id_banco = banco.id";

			string select = "distinct usuario.id, (usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as nom_ape,";
			select+=" usuario.apellido1, usuario.apellido2, usuario.nombre,	banco.nombre as banco";
			ListaUsuarios mDatos = new ListaUsuarios();
			mDatos.SetSelect(select);
			mDatos.SetFrom("usuario, banco_usuario, banco_usuario_activo, banco","","");
			// Order columns are written as apellido1 and apellido2 without a table prefix but
			// usuario.nombre with one, because banco also has a nombre column.
			mDatos.SetOrderBy("apellido1, apellido2, usuario.nombre");
			mDatos.SetWhere(where);

			if (mDatos.EjecutaSelect() == true)
			{
				ArrayList usuarios=mDatos.GetListaArray();
				return usuarios;
			}
			else 
			{
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Same as GetUsuariosWithBanco but restricted to users with invoices. idFacturacion values
		/// of 0 or below skip the billing filter, so users with any invoice are listed.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetUsuariosFacturacionWithBanco")]
		public Object GetUsuariosFacturacionWithBanco(int idFacturacion)
		{
			string where = "usuario.id = banco_usuario.id_usuario AND banco_usuario.id = banco_usuario_activo.id_banco_usuario";
			where+=" AND banco_usuario.id_banco = banco.id AND usuario.id = factura.id_usuario";
			
			string select = "distinct usuario.id, (usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as nom_ape,";
			select+=" usuario.apellido1, usuario.apellido2, usuario.nombre,	banco.nombre as banco";
			ListaUsuarios mDatos = new ListaUsuarios();
			mDatos.SetSelect(select);
			mDatos.SetFrom("usuario, banco_usuario, banco_usuario_activo, banco, factura","","");
			mDatos.SetOrderBy("apellido1, apellido2, usuario.nombre");
			if (idFacturacion > 0)
				where = where + " and factura.id_facturacion = "+idFacturacion;
			mDatos.SetWhere(where);

			if (mDatos.EjecutaSelect() == true)
			{
				ArrayList usuarios=mDatos.GetListaArray();
				return usuarios;
			}
			else 
			{
				return mDatos.GetError();
			}
		}


		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetAllUsuariosDesplegableFacturacionWithBanco")]
		public Object GetAllUsuariosDesplegableFacturacionWithBanco(int idFacturacion)
		{
			ListaUsuarios mDatos = new ListaUsuarios();
			// This method has no > 0 check, so 0 is sent as "factura.id_facturacion = 0".
			string where = "factura.id_facturacion = "+idFacturacion;
			ArrayList arrayUsuarios=mDatos.LoadUsuariosDesplegableWithFacturaAndBanco(where);
			return arrayUsuarios;
		}
		/// <summary>
		/// Obtiene los usuarios de una facturación
		/// </summary>
		/// <param name="idFacturacion">id facturación</param>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetUsuariosFacturacion")]
		public Object GetUsuariosFacturacion(int idFacturacion)
		{
			// Distinct invoiced users, sorted by surname. The billing filter is added only for
			// positive ids, as in GetUsuariosFacturacionWithBanco.
			string where = "usuario.id = factura.id_usuario";
			string select = "distinct usuario.id, (usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as nom_ape,";
			select+=" usuario.apellido1, usuario.apellido2, usuario.nombre";
			ListaUsuarios mDatos = new ListaUsuarios();
			mDatos.SetSelect(select);
			mDatos.SetFrom("usuario, factura","","");
			mDatos.SetOrderBy("apellido1, apellido2, usuario.nombre");
			if (idFacturacion > 0)
				where = where + " AND factura.id_facturacion = "+idFacturacion;
			mDatos.SetWhere(where);

			if (mDatos.EjecutaSelect() == true)
			{
				ArrayList usuarios=mDatos.GetListaArray();
				return usuarios;
			}
			else 
			{
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Obtiene los usuarios de una facturación
		/// </summary>
		/// <param name="idFacturacion">id facturación</param>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetUsuariosFacturacionWhere")]
		public Object GetUsuariosFacturacionWhere(int idFacturacion, string where)
		{
			// The caller's fragment is always appended with AND after the join and the optional
			// billing filter. For example, id 5 and "x" produce "usuario.id = factura.id_usuario
			// AND factura.id_facturacion = 5 AND x".
			string w = "usuario.id = factura.id_usuario";
			string select = "distinct usuario.id, (usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as nom_ape,";
			select+=" usuario.apellido1, usuario.apellido2, usuario.nombre";
			ListaUsuarios mDatos = new ListaUsuarios();
			mDatos.SetSelect(select);
			mDatos.SetFrom("usuario, factura","","");
			mDatos.SetOrderBy("apellido1, apellido2, usuario.nombre");
			if (idFacturacion > 0)
				w = w + " AND factura.id_facturacion = "+idFacturacion;
			w = w + " AND "+ where;
			mDatos.SetWhere(w);

			if (mDatos.EjecutaSelect() == true)
			{
				ArrayList usuarios=mDatos.GetListaArray();
				return usuarios;
			}
			else 
			{
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Water payers of any uso, active or not, whose concession period overlaps the given
		/// dates, returned as Usuario[].
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetUsuariosByConcesiones")]
		public Object GetUsuariosByConcesiones(string fechaInicio, string fechaFin)
		{
			string where = "usuario.id=uso.id_usuario_agua";
			string from = "usuario, uso, rel_concesion_uso, concesion";
					
			System.IFormatProvider culture = new System.Globalization.CultureInfo("es-ES", true);
			DateTime fechaHasta = DateTime.Parse(fechaFin, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			DateTime fechaDesde = DateTime.Parse(fechaInicio, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			ListaUsuarios mDatos=new ListaUsuarios();

			where+=" AND uso.id = rel_concesion_uso.id_uso AND rel_concesion_uso.id_concesion = concesion.id AND";
			where+=" (concesion.fecha_inicio_uso, concesion.fecha_fin_uso) OVERLAPS"+
				" ('"+fechaDesde.ToShortDateString()+"'::date,'"+fechaHasta.ToShortDateString()+"'::date)";
			
			mDatos.SetFrom(from,"","");
			mDatos.SetWhere(where);

			if (mDatos.EjecutaSelect() == true)
			{
				return mDatos.LoadUsuarios();
			}
			else 
			{
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Identical to GetUsuariosByConcesiones, plus the condition that the concession-uso link
		/// has no invoice.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetUsuariosByConcesionesSinFacturar")]
		public Object GetUsuariosByConcesionesSinFacturar(string fechaInicio, string fechaFin)
		{
			string where = "usuario.id=uso.id_usuario_agua";
			string from = "usuario, uso, rel_concesion_uso, concesion";
					
			System.IFormatProvider culture = new System.Globalization.CultureInfo("es-ES", true);
			DateTime fechaHasta = DateTime.Parse(fechaFin, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			DateTime fechaDesde = DateTime.Parse(fechaInicio, culture, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
			ListaUsuarios mDatos=new ListaUsuarios();

			where+=" AND uso.id = rel_concesion_uso.id_uso AND rel_concesion_uso.id_concesion = concesion.id AND";
			where+=" (concesion.fecha_inicio_uso, concesion.fecha_fin_uso) OVERLAPS"+
				" ('"+fechaDesde.ToShortDateString()+"'::date,'"+fechaHasta.ToShortDateString()+"'::date)";
			
			where+=" AND rel_concesion_uso.id_factura is null";
			
			mDatos.SetFrom(from,"","");
			mDatos.SetWhere(where);

			if (mDatos.EjecutaSelect() == true)
			{
				return mDatos.LoadUsuarios();
			}
			else 
			{
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Water payers whose meter consumption periods overlap the given dates, regardless of
		/// invoicing. The end-first OVERLAPS pair works as explained for
		/// GetListaUsuarioByTipoConsumoContador.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetUsuariosByContadores")]
		public Object GetUsuariosByContadores(string fechaInicio, string fechaFin)
		{
			string where = "usuario.id=uso.id_usuario_agua";
			string from = "usuario, uso, consumo_uso_contador, consumo_total_lecturas_contador";
					
			DateTime fechaDesde = Utilidades.String2DateTime("es-ES", fechaInicio);
			DateTime fechaHasta = Utilidades.String2DateTime("es-ES", fechaFin);
			ListaUsuarios mDatos=new ListaUsuarios();

			where+=" AND uso.id = consumo_uso_contador.id_uso AND consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND";
			where+=" (consumo_total_lecturas_contador.fecha_inicio, consumo_total_lecturas_contador.fecha_fin) OVERLAPS"+
				" ('"+fechaHasta.ToShortDateString()+"'::date,'"+fechaDesde.ToShortDateString()+"'::date)";
			
			mDatos.SetFrom(from,"","");
			mDatos.SetWhere(where);

			if (mDatos.EjecutaSelect() == true)
			{
				return mDatos.LoadUsuarios();
			}
			else 
			{
				return mDatos.GetError();
			}
		}

		/// <summary>
		/// Same as GetUsuariosByContadores, plus the condition that the consumption row has no
		/// invoice.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GetUsuariosByContadoresSinFacturar")]
		public Object GetUsuariosByContadoresSinFacturar(string fechaInicio, string fechaFin)
		{
			string where = "usuario.id=uso.id_usuario_agua";
			string from = "usuario, uso, consumo_uso_contador, consumo_total_lecturas_contador";
					
			DateTime fechaDesde = Utilidades.String2DateTime("es-ES", fechaInicio);
			DateTime fechaHasta = Utilidades.String2DateTime("es-ES", fechaFin);
			ListaUsuarios mDatos=new ListaUsuarios();

			where+=" AND uso.id = consumo_uso_contador.id_uso AND consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id AND";
			where+=" (consumo_total_lecturas_contador.fecha_inicio, consumo_total_lecturas_contador.fecha_fin) OVERLAPS"+
				" ('"+fechaHasta.ToShortDateString()+"'::date,'"+fechaDesde.ToShortDateString()+"'::date) AND";
			
			where+=" consumo_uso_contador.id_factura is null";
			
			mDatos.SetFrom(from,"","");
			mDatos.SetWhere(where);

			if (mDatos.EjecutaSelect() == true)
			{
				return mDatos.LoadUsuarios();
			}
			else 
			{
				return mDatos.GetError();
			}
		}


		/// <summary>
		/// Has no SoapMethod attribute and works on CapaNegocioBase.database directly. It returns
		/// the raw ArrayList of distinct water-payer ids for usos that appear in either verified
		/// concessions or meter consumption.
		/// </summary>
		public ArrayList GetUsuariosByConsumos()
		{
			CapaNegocioBase mDatos=new CapaNegocioBase();
			mDatos.database.SetSelect(" distinct uso.id_usuario_agua");
			string sFrom = "uso, rel_concesion_verificada_uso, consumo_uso_contador";
			mDatos.database.SetFrom(sFrom,"","");
			// The two conditions are joined with OR, so a uso qualifies through either table.
			string sWhere = "uso.id = rel_concesion_verificada_uso.id_uso or uso.id = consumo_uso_contador.id_uso";
			mDatos.database.SetWhere(sWhere);

			ArrayList usuarios=mDatos.database.EjecutaSelect();
			return usuarios;
		}

		/// <summary>
		/// Establece el valor de servicio_riego del usuario a su complemento
		/// </summary>
		/// <param name="idUsuario">Id del usuario</param>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/ToggleServicioRiego")]
		public bool ToggleServicioRiego(int idUsuario)
		{
			// Passes the id straight to Usuario without loading a record first. The returned
			// boolean comes from Usuario.ToggleServicioRiego.
			Usuario mDatos=new Usuario();
			return mDatos.ToggleServicioRiego(idUsuario);
		}

		/// <summary>
		/// Establece el valor de servicio_riego de los usuarios 
		/// </summary>
		/// <param name="ids">Ids de los usuarios separados por ';'</param>
		/// <param name="value">Valor a establecer</param>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/SetServicioRiego")]
		public bool SetServicioRiego(string ids, Boolean value)
		{
			// Parses a ';'-separated id list into ints and applies the same flag value to all of
			// them in one Usuario call. For example, "3;7" becomes {3, 7}.
			_logger.Info("Entro en SetServicioRiego");

			_logger.Info("que llega a values "+ids.ToString());
			string[] aIds=ids.Split(';');
			int[] idsUsuarios = new int[aIds.Length];
			int cont;
			for (cont = 0; cont < (aIds.Length); cont++)
			{
				_logger.Debug("valor del elemento del indice pasado index "+cont + " valor " + aIds[cont]);
				// Convert.ToInt32 throws FormatException on any non-numeric element. An empty
				// string or a trailing ';' produces an empty element, so those inputs throw before
				// any update happens.
				idsUsuarios[cont] = Convert.ToInt32(aIds[cont]);
			}

			Usuario mDatos= new Usuario();
			if (mDatos.SetServicioRiego(idsUsuarios, value) == true)
			{
				return true;
			}
			return false;
		}


		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/SetAguaImportar")]
		public bool SetAguaImportar(string ids, int value)
		{
			_logger.Info("Entro en SetAguaImportar");

			_logger.Info("que llega a values "+ids.ToString());
			
			// Builds an OR chain of ids, so "3;7" gives " id = 3 OR id = 7". A non-numeric entry
			// becomes "id = NULL" through ValorEntero and matches no row, while the others are
			// still updated.
			string[] aIds=ids.Split(';');
			string cadena = "";
			string or = "";
			int cont;
			for (cont = 0; cont < (aIds.Length); cont++)
			{
				cadena = cadena + or + " id = "+ValorEntero(aIds[cont]);
				or =" OR";
			}

			CapaNegocioBase mDatos = new CapaNegocioBase();
			mDatos.database.SetUpdate("usuario");
			// The int value is written into agua_cupo_mas for every matching user in a single
			// UPDATE.
			mDatos.database.SetModificaciones("agua_cupo_mas = "+value.ToString());
			mDatos.database.SetWhere(cadena);

			// EjecutaUpdate returning -1 is treated as failure. Any other value, including zero
			// affected rows, counts as success.
			if (mDatos.database.EjecutaUpdate() == -1)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Same id-list handling as SetAguaImportar, but it writes the value into agua_cupo_menos.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/SetAguaExportar")]
		public bool SetAguaExportar(string ids, int value)
		{
			_logger.Info("Entro en SetAguaExportar");

			_logger.Info("que llega a values "+ids.ToString());
			
			string[] aIds=ids.Split(';');
			string cadena = "";
			string or = "";
			int cont;
			for (cont = 0; cont < (aIds.Length); cont++)
			{
				cadena = cadena + or + " id = "+ValorEntero(aIds[cont]);
				or =" OR";
			}

			CapaNegocioBase mDatos = new CapaNegocioBase();
			mDatos.database.SetUpdate("usuario");
			mDatos.database.SetModificaciones("agua_cupo_menos = "+value.ToString());
			mDatos.database.SetWhere(cadena);

			if (mDatos.database.EjecutaUpdate() == -1)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Advances each listed user one step in the debtor states. State 1 is normal and goes to
		/// 2; that step also accumulates debt and writes a history entry. Other states advance by
		/// one up to a cap of 4: 3 becomes 4, and 4 stays 4. The method returns true whenever the
		/// loop completes, whatever each update returned.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/SetMoroso")]
		public bool SetMoroso(string ids, Single deudaInicial)
		{
			_logger.Info("Entro en SetMoroso");

			_logger.Info("que llega a values "+ids.ToString());
			
			string[] aIds=ids.Split(';');
			string cadena = "";
			// One CapaNegocioBase is reused for all users. Update table, changes and WHERE are
			// reset in every iteration before EjecutaUpdate runs.
			CapaNegocioBase mDatos = new CapaNegocioBase();
			int i;
			for (i = 0; i < (aIds.Length); i++)
			{
				double totalFactura = 0;
				//Total y numero de la ultima factura del usuario
				FacturaManager facturaManager = new FacturaManager();
				// The last invoice's total and number are fetched before the state change, so they
				// describe the invoice that triggered it.
				totalFactura = facturaManager.GetTotalUltimaFacturaByUsuario(int.Parse(aIds[i]));
				string numFactura = facturaManager.GetNumeroUltimaFacturaByUsuario(int.Parse(aIds[i]));
				Usuario usuario = new Usuario();
				// int.Parse throws on a non-numeric id, which ends the whole loop, and users
				// earlier in the list keep their changes.
				usuario.LoadUsuario(int.Parse(aIds[i]),"id");

				double deudaUsuario = usuario.GetDeuda();
				
				int idEstadoMoroso = usuario.GetIdEstadoMoroso();
				// The next state is always current + 1; only the non-normal branch clamps it to 4.
				int idnuevoEstadoMoroso = idEstadoMoroso + 1;


				if (idEstadoMoroso == 1)
				{
					//Al pasar de estado normal a moroso se acumula la deuda
					mDatos.database.SetUpdate("usuario");
					// In the 1 to 2 case, debt becomes stored debt + last invoice total +
					// deudaInicial. For example, 10 + 40 + 5 gives 55. The same deudaInicial is
					// added to every user in the list, and the date is formatted by the server
					// culture.
					mDatos.database.SetModificaciones("esmoroso = true, id_estado_moroso = "+idnuevoEstadoMoroso+", fecha_moroso = '"+DateTime.Now.ToShortDateString()+"', deuda = "+Utilidades.ConvertirFloatDB(deudaUsuario+totalFactura+deudaInicial));
					// The id text is inserted as it stands, but int.Parse above has already
					// rejected non-numeric values.
					cadena=" id = "+aIds[i];
					mDatos.database.SetWhere(cadena);	
				}
				else
				{
					// The clamp applies only to users already in debt, so repeated calls stop at
					// state 4.
					if (idnuevoEstadoMoroso > 4) idnuevoEstadoMoroso = 4;

					mDatos.database.SetUpdate("usuario");
					mDatos.database.SetModificaciones("esmoroso = true, id_estado_moroso = "+idnuevoEstadoMoroso+", fecha_moroso = '"+DateTime.Now.ToShortDateString()+"'");
					cadena=" id = "+aIds[i];
					mDatos.database.SetWhere(cadena);
				}

				// EjecutaUpdate is the left operand so that it runs for every user. With the
				// operands swapped, short-circuiting would skip the update for users not in state
				// 1.
				if (mDatos.database.EjecutaUpdate() != -1 && idEstadoMoroso == 1)
				{
					//Si pasa de estado normal a estado moroso anotar el hecho en la historia
					HistoriaMoroso historiaMoroso = new HistoriaMoroso();
					historiaMoroso.SetIdUsuario(int.Parse(aIds[i]));
					historiaMoroso.SetIdEstadoMoroso(idnuevoEstadoMoroso);
					historiaMoroso.SetFecha(DateTime.Now);
					// The history entry records only the last invoice total, not the accumulated
					// debt written to usuario.
					historiaMoroso.SetDeuda(totalFactura);
					historiaMoroso.SetFactura(numFactura);
					historiaMoroso.SaveHistoriaMoroso();
				}


			}
			return true;
		}

		/// <summary>
		/// Resets all listed users to normal in one UPDATE: no debtor flag, state 1, null date and
		/// zero debt. Then, for each user, it marks their history as paid and adds a state-1
		/// history entry. It returns false at the first failed update, leaving the users processed
		/// before it changed.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/SetNoMoroso")]
		public bool SetNoMoroso(string ids)
		{
			_logger.Info("Entro en SetMoroso");

			_logger.Info("que llega a values "+ids.ToString());
			
			string[] aIds=ids.Split(';');
			string cadena = "";
			string or = "";
			int cont;
			for (cont = 0; cont < (aIds.Length); cont++)
			{
				// Same OR-chain construction as SetAguaImportar, so non-numeric ids become "id =
				// NULL" and match nothing.
				cadena = cadena + or + " id = "+ValorEntero(aIds[cont]);
				or =" OR";
			}

			CapaNegocioBase mDatos = new CapaNegocioBase();
			mDatos.database.SetUpdate("usuario");
			mDatos.database.SetModificaciones("esmoroso = false, id_estado_moroso = 1, fecha_moroso = null, deuda = 0");
			mDatos.database.SetWhere(cadena);

			if (mDatos.database.EjecutaUpdate() == -1)
			{
				return false;
			}

			// A second pass over the same ids; it runs only after the bulk reset has succeeded.
			for (cont = 0; cont < (aIds.Length); cont++)
			{
				//Actualizar las entradas de historia a pagado
				mDatos = new CapaNegocioBase();
				mDatos.database.SetUpdate("historia_moroso");
				mDatos.database.SetModificaciones("pagado = true");
				// Every history row of the user is marked as paid, not only the most recent one.
				mDatos.database.SetWhere("id_usuario = "+ValorEntero(aIds[cont]));

				if (mDatos.database.EjecutaUpdate() == -1)
				{
					return false;
				}
			
				//Anotar el hecho de pasar a estado normal
				HistoriaMoroso historiaMoroso = new HistoriaMoroso();
				// Unlike the ValorEntero calls above, int.Parse throws here for a non-numeric id
				// after the bulk reset has already run.
				historiaMoroso.SetIdUsuario(int.Parse(aIds[cont]));
				historiaMoroso.SetIdEstadoMoroso(1);
				historiaMoroso.SetFecha(DateTime.Now);
				historiaMoroso.SaveHistoriaMoroso();

			}
			return true;
		}


		/// <summary>
		/// Subtracts the amount from the stored debt inside the database. The update is relative,
		/// so two calls with 5 reduce the debt by 10, and the value can go below zero.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/SetReducirDeuda")]
		public bool SetReducirDeuda(int idUsuario, Single reducirDeuda)
		{
		
			string cadena = "id = "+idUsuario.ToString();

			CapaNegocioBase mDatos = new CapaNegocioBase();

			mDatos.database.SetUpdate("usuario");
			// ConvertirFloatDB formats the Single for SQL, and the subtraction happens in the
			// database, not in C#.
			mDatos.database.SetModificaciones("deuda = deuda - "+Utilidades.ConvertirFloatDB(reducirDeuda));
			mDatos.database.SetWhere(cadena);
		
			if (mDatos.database.EjecutaUpdate() == -1)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Inserts one row into sms_numeros. The phone text is quote-escaped and the user id goes
		/// in as a numeric literal. An insert count of -1 maps to false.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/AddSms")]
		public bool AddSms(int IdUsuario, string NumSms)
		{
			CapaNegocioBase mDatos = new CapaNegocioBase();
			
			mDatos.database.SetInsert("sms_numeros");
			mDatos.database.SetInsertCampos("id_usuario, num_tfno");

			string valores = IdUsuario.ToString()+",'"+EscaparCadena(NumSms)+"'";
			mDatos.database.SetInsertValores(valores);

			int insertado = mDatos.database.EjecutaInsert();
			if (insertado == -1) return false;
			else return true;

		}

		/// <summary>
		/// Loads the user, replaces only the three vote fields and saves. It returns false both
		/// when the user is missing and when the save fails.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/GuardarVotosUsuario")]
		public bool GuardarVotosUsuario(int idUsuario, float votosRiego, float votosEquiparados, float totalVotos)
		{
			_logger.Info("Entro en GuardarVotosUsuario");

			Usuario mDatos=new Usuario();
			if (mDatos.LoadUsuario(idUsuario, "id") == true)
			{
				_logger.Debug("Cargado el usuario con id " + idUsuario);

				// The floats are passed to the same setters that take doubles in UpdateUsuario, so
				// they are widened implicitly.
				mDatos.SetVotos(totalVotos);
				mDatos.SetVotosEquiparados(votosEquiparados);
				mDatos.SetVotosRiego(votosRiego);

				_logger.Debug("GuardarVotosUsuario Antes de llamar a grabar usuario");
				if (mDatos.SaveUsuario() == true)
				{
					_logger.Debug("GuardarVotosUsuario Se ha grabado bien el usuario");
					return true;
				}
			}
			_logger.Debug("GuardarVotosUsuario Error al grabar el usuario " + mDatos.GetError().ToString());
			return false;
		}

		/// <summary>
		/// Calculates votes per user from their surface areas using a list of rules and returns the
		/// rows with votos, votos_riego and votos_equiparados overwritten. Nothing is written to
		/// the database. The rule strings are ';'-separated and aligned by index, and the rule
		/// count comes from strTipoRegla. Any other list that is shorter than the rules needed
		/// makes the indexing throw.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/CalcularVotos")]
		public System.Collections.ArrayList CalcularVotos(string strXVotos, string strIniHa,string 
			strFinHa,string strTipoCalculo,string strTipoSuperficie, string strTipoRegla)
		{
			//Seleccionar usuarios con su superficie sobre el total de sus usos
			string[] arrayXVotos=strXVotos.Split(';');
			string[] arrayIniHa=strIniHa.Split(';');
			string[] arrayFinHa=strFinHa.Split(';');
			string[] arrayTipoCalculo=strTipoCalculo.Split(';');
			string[] arrayTipoSuperficie=strTipoSuperficie.Split(';');
			string[] arrayTipoRegla=strTipoRegla.Split(';');
			CapaNegocioBase mDatos = new CapaNegocioBase();
		
			string cadena="";
			// Each CTE sums, per parcel owner, the surface of their active usos of one type.
			// Agrícola and precario sum superficie; ganadero, industrial and urbano sum
			// hect_equiparadas.
			cadena = " WITH agricola as (select usuario.id as idusuario, nif, sum(uso_agricola.superficie) as supagricola, votos, votos_equiparados, votos_riego";
			cadena+=" FROM usuario, parcela, uso, uso_activo, uso_agricola WHERE parcela.id = uso.id_parcela AND uso.id = uso_activo.id_uso AND uso.id = uso_agricola.id_uso AND parcela.id_usuario_propietario = usuario.id";
			cadena+=" GROUP BY usuario.id, nif, votos, votos_equiparados, votos_riego),";
			cadena+=" precario as (SELECT usuario.id as idusuario, nif, sum(uso_precario.superficie) as supprecario, votos, votos_equiparados, votos_riego";
			cadena+=" FROM usuario, parcela, uso, uso_activo, uso_precario WHERE parcela.id = uso.id_parcela AND uso.id = uso_activo.id_uso AND uso.id = uso_precario.id_uso AND parcela.id_usuario_propietario = usuario.id";
			cadena+=" GROUP BY usuario.id, nif, votos, votos_equiparados, votos_riego),";
			cadena+=" ganadero as ( SELECT usuario.id as idusuario, nif, sum(uso_ganadero.hect_equiparadas) as supganadero, votos, votos_equiparados, votos_riego";
			cadena+=" FROM usuario, parcela, uso, uso_activo, uso_ganadero WHERE parcela.id = uso.id_parcela AND uso.id = uso_activo.id_uso AND uso.id = uso_ganadero.id_uso AND parcela.id_usuario_propietario = usuario.id";
			cadena+=" GROUP BY usuario.id, nif, votos, votos_equiparados, votos_riego),";
			cadena+=" industrial as (SELECT usuario.id as idusuario, nif, sum(uso_industrial.hect_equiparadas) as supindustrial, votos, votos_equiparados, votos_riego";
			cadena+=" FROM usuario, parcela, uso, uso_activo, uso_industrial WHERE parcela.id = uso.id_parcela AND uso.id = uso_activo.id_uso AND uso.id = uso_industrial.id_uso AND parcela.id_usuario_propietario = usuario.id";
			cadena+=" GROUP BY usuario.id, nif, votos, votos_equiparados, votos_riego),";
			cadena+=" urbano as (SELECT usuario.id as idusuario, nif, sum(uso_urbano.hect_equiparadas) as supurbano, votos, votos_equiparados, votos_riego";
			cadena+=" FROM usuario, parcela, uso, uso_activo, uso_urbano WHERE parcela.id = uso.id_parcela AND uso.id = uso_activo.id_uso AND uso.id = uso_urbano.id_uso AND parcela.id_usuario_propietario = usuario.id";
			cadena+=" GROUP BY usuario.id, nif, votos, votos_equiparados, votos_riego)";
			cadena+=" SELECT usuario.id as idusuario, (usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as usuario,";
			// coalesce(x,x,0) behaves like coalesce(x,0), so users with no uso of a type get 0.
			// supequiparada is the sum of the ganadero, industrial and urbano totals.
			cadena+=" usuario.nif, coalesce(supagricola,supagricola,0) as supagricola, coalesce(supprecario,supprecario,0) as supprecario, (coalesce(supganadero,supganadero,0) + coalesce(supindustrial,supindustrial,0) + coalesce(supurbano,supurbano,0) ) as supequiparada,";
			cadena+=" usuario.votos, usuario.votos_equiparados, usuario.votos_riego";
			// Starting FROM usuario with LEFT JOINs keeps every user in the result, including
			// those with no active usos.
			cadena+=" FROM usuario LEFT JOIN agricola on usuario.id = agricola.idusuario LEFT JOIN precario on usuario.id = precario.idusuario";
			cadena+=" LEFT JOIN ganadero on usuario.id = ganadero.idusuario LEFT JOIN industrial on usuario.id = industrial.idusuario";
			cadena+=" LEFT JOIN urbano on usuario.id = urbano.idusuario";

			// These column names become the Hashtable keys of each row read back by EjecutaSelect.
			string cadenaRes="idusuario,nif,supagricola,supprecario,supequiparada,votos,votos_riego,votos_equiparados";
			System.Collections.ArrayList usuarios = mDatos.database.EjecutaSelect(cadena,cadenaRes);

			int numUsuario;
			for (numUsuario = 0;numUsuario < (usuarios.Count); numUsuario++)
			{
				System.Collections.Hashtable da = (System.Collections.Hashtable)usuarios[numUsuario];
				float votosTotal = 0;
				float votosRiego = 0;
				float votosEquiparados = 0;
				float suPagricola = 0;
				float suPequiparada = 0;
				// Values are read through ToString and float.Parse, which uses the current
				// culture's decimal separator. supprecario is read into the row but never used in
				// the rules.
				suPagricola = float.Parse(da["supagricola"].ToString());
				suPequiparada = float.Parse(da["supequiparada"].ToString());
				int numRegla;
				_logger.Debug("arrayTipo Regla "+arrayTipoRegla.Length);
				for (numRegla = 0;numRegla < arrayTipoRegla.Length; numRegla++)
				{
					float votosR = 0;
					float votosE = 0;
					// A proportional rule ignores strFinHa and strTipoCalculo. With surface type
					// "riego", votes = round(agrícola / iniHa * xVotos, 2), for example 12.5 / 5 *
					// 1 = 2.5. Any other type uses supequiparada and adds to the equiparated
					// votes.
					if (arrayTipoRegla[numRegla].Equals("proporcional"))
					{
						float valor = float.Parse(arrayIniHa[numRegla]);
						_logger.Debug("PROPORCIONAL");
						_logger.Debug("Sup Usuario "+suPagricola);
						_logger.Debug("por Ha "+valor);
						if (arrayTipoSuperficie[numRegla] == "riego")
						{
							votosR = (float) System.Math.Round((suPagricola/valor)*float.Parse(arrayXVotos[numRegla]),2);
						}
						else
						{
							votosE = (float)System.Math.Round((suPequiparada/valor)*float.Parse(arrayXVotos[numRegla]),2);
						}
						_logger.Debug("Votos "+votosR);
					}
					else
					{
						// A bracket rule applies when the surface lies in [iniHa, finHa), so with
						// 0 to 10 a surface of 10 is outside it. "Fijo" grants xVotos outright;
						// otherwise the votes are surface * xVotos, for example 9.99 * 3 = 29.97.
						float valIni = float.Parse(arrayIniHa[numRegla]);
						float valFin = float.Parse(arrayFinHa[numRegla]);
						_logger.Debug("TRAMO");
						_logger.Debug("Sup Usuario "+suPagricola);
						_logger.Debug("ini Ha "+valIni);
						_logger.Debug("fin Ha "+valFin);
						string tipoCalculo = arrayTipoCalculo[numRegla];
						// The "riego" comparison is case-sensitive. Any other surface type string
						// is treated as equiparated surface.
						if (arrayTipoSuperficie[numRegla].Equals("riego") && suPagricola >= valIni && suPagricola < valFin)
						{

							if (tipoCalculo.Equals("Fijo"))
							{
								votosR = (float)System.Math.Round(float.Parse(arrayXVotos[numRegla]),2);
							}
							else
							{
								votosR = (float)System.Math.Round(suPagricola*float.Parse(arrayXVotos[numRegla]),2);
							}
						}
						else if (!arrayTipoSuperficie[numRegla].Equals("riego") && suPequiparada >= valIni && suPequiparada < valFin)
						{
							if (tipoCalculo.Equals("Fijo"))
							{
								votosE = (float)System.Math.Round(float.Parse(arrayXVotos[numRegla]),2);
							}
							else
							{
								votosE = (float)System.Math.Round(suPequiparada*float.Parse(arrayXVotos[numRegla]),2);
							}
						}
					}
					// Votes add up over all rules, so a user matching two rules receives the sum
					// of both.
					votosTotal = votosTotal + votosR + votosE;
					votosRiego = votosRiego + votosR;
					votosEquiparados = votosEquiparados + votosE;
					_logger.Debug("TMP Votos"+votosTotal);
					_logger.Debug("paso a la siguiente regla");
				}
				
				// The calculated floats replace the database values in the same Hashtable, so the
				// caller sees the new votes under the original keys.
				da["votos"] = votosTotal;
				da["votos_riego"] = votosRiego;
				da["votos_equiparados"] = votosEquiparados;

		}
			return usuarios;
		}

		/// <summary>
		/// Writes the user list to usuariosweb.xml in the temporary folder and returns only that
		/// file name; each call overwrites the same file. "agua", "gastos" and "arrendatario"
		/// restrict the list to payers of active usos. Any other value exports every user.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:UsuarioManager/ExportarUsuariosWebXML")]
		public string ExportarUsuariosWebXML(string tipo_usuario)
		{
			CapaNegocioBase db = new CapaNegocioBase();

			string select = "distinct usuario.id as idusuario, (usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as nombre,";
			select+=" usuario.codigo_usuario";

			string from = "usuario";
			string where = "";

			// The three checks are independent, but their values differ, so at most one adds
			// tables and conditions.
			if (tipo_usuario.Equals("agua"))
			{
				from+=",uso, uso_activo";
				where+=" uso.id = uso_activo.id_uso and uso.id_usuario_agua = usuario.id";
			}
			if (tipo_usuario.Equals("gastos"))
			{
				from+=",uso, uso_activo";
				where+=" uso.id = uso_activo.id_uso and uso.id_usuario_gastos = usuario.id";
			}
			if (tipo_usuario.Equals("arrendatario"))
			{
				from+=",uso, uso_activo";
				where+=" uso.id = uso_activo.id_uso and uso.id_usuario_arrendatario = usuario.id";
			}

			string orden="nombre";

			db.database.SetSelect(select);
			db.database.SetFrom(from,"","");
			// SetWhere is skipped when no role matched, so the query runs without a filter.
			if (where.Length > 0)
			{
				db.database.SetWhere(where);
			}
			db.database.SetOrderBy(orden);

			ArrayList arrayUsuarios = db.database.EjecutaSelect();

			ListaUsuariosWeb arrayDatosUsuariosWeb = new ListaUsuariosWeb();
			for (int i=0; i<arrayUsuarios.Count; i++)
			{
				System.Collections.Hashtable datosUsuario = (System.Collections.Hashtable)arrayUsuarios[i];
				usuario us = new usuario();
				us.nombre = datosUsuario["nombre"].ToString();
				// An empty code leaves us.codigo at its default; otherwise the text must parse as
				// int or int.Parse throws.
				if (datosUsuario["codigo_usuario"].ToString().Length > 0)
				{
					us.codigo = int.Parse(datosUsuario["codigo_usuario"].ToString());
				}
				us.idusuario = int.Parse(datosUsuario["idusuario"].ToString());

				arrayDatosUsuariosWeb.datos.Add(us);
			}
			string nombre = "usuariosweb.xml";
			// The folder from Utilidades.GetPathTmp is joined with a literal backslash, so the
			// path assumes Windows separators.
			string path = Utilidades.GetPathTmp() + "\\" + nombre;
			arrayDatosUsuariosWeb.GenerateXmlSerialization(path);

			return nombre;
		}

		/// <summary>
		/// Builds an AND-joined equality filter from whichever of polygon, parcel and subparcel are
		/// non-empty. For example, "3", "" and "b" give "poligono ='3' AND subparcela ='b'", and
		/// all empty gives "". Null arguments throw on .Length.
		/// </summary>
		private string cadenaWherePolParSub(string poligono, string parcela, string subparcela)
		{
			string sWhere="";
			string sf="";
			if (poligono.Length>0){
				sWhere=sWhere+sf+"poligono ='"+EscaparCadena(poligono)+"'";
				// sf stays empty until the first condition is written, so the result never starts
				// with AND.
				sf=" AND ";
			}
			if (parcela.Length>0){
				sWhere=sWhere+sf+"parcela ='"+EscaparCadena(parcela)+"'";
				sf=" AND ";
			}
			if (subparcela.Length>0){
				sWhere=sWhere+sf+"subparcela ='"+EscaparCadena(subparcela)+"'";
				sf=" AND ";
			}
			return sWhere;
		}

		/// <summary>
		/// Doubles every single quote so the value stays inside its SQL string literal, for example
		/// "O'X" becomes "O''X". A null argument throws NullReferenceException.
		/// </summary>
		private static string EscaparCadena(string valor)
		{
			return valor.Replace("'", "''");
		}

		/// <summary>
		/// Normalises text to an integer SQL literal or the keyword NULL. "42" gives "42", "007"
		/// gives "7", and "abc" or "" give "NULL". int.TryParse accepts surrounding whitespace, so
		/// " 7 " also gives "7".
		/// </summary>
		private static string ValorEntero(string valor)
		{
			int numero;
			if (int.TryParse(valor, out numero))
			{
				return numero.ToString();
			}
			return "NULL";
		}
		#endregion
	}
}
