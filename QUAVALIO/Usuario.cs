using System;
using System.Collections;
using log4net;
using QUAVALIO;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	/// <summary>
	/// Descripción breve de Usuario.
        /// Esta clase sirve para cualquier tipo de Usuario
	/// </summary>
	[Serializable()]
	public class Usuario : CapaNegocioBase, ISerializable 
	{
		#region Definiciones de variables y tipos
		private static readonly ILog _logger = LogManager.GetLogger("Usuario");
		//Atributos estaticos

		private static int? A_idContable_tamanyo=null;
		private static int? A_nombre_tamanyo=null;
		private static int? A_apellido1_tamanyo=null;
		private static int? A_apellido2_tamanyo=null;
		private static int? A_calleNumero_tamanyo=null;
		private static int? A_votos_tamanyo=null;
		private static int? A_votos_pDecimal=null;
		private static int? A_votosEquiparados_tamanyo=null;
		private static int? A_votosEquiparados_pDecimal=null;
		private static int? A_votosRiego_tamanyo=null;
		private static int? A_votosRiego_pDecimal=null;
		private static bool check_init=false;
		//Esta constante se usa para definir las filas que se devuelven 
		//en las query de las funciones private
		private const int filas_seleccionadas=1;
		//Objeto que sirve para comprobar el Nif y el Codigo Postal
		private Nif A_obj_nif=null;
		private CodigoPostal A_obj_codigoPostal=null;
		private Telefono A_obj_segundoTelefono=null;
		private Telefono A_obj_telefono=null;
                //Array de String donde en cada posiciones esta guardado los nombre de los
                //campos por los que se pueden buscar, esta variable se utiliza en el existe
		private string[] vector_campos={"id", "codigo_usuario"};
		//---------------------------------------------
		//Los atributos
		private int? A_id=null;
		private int? A_codUsuario=null;
		private string A_idContable="";
		private string A_nombre="";
		private string A_apellido1="";
		private string A_apellido2="";
		private string A_calleNumero="";
		private string A_email="";
		private string A_notas="";
		private string A_nif="";
		private string A_codPostal="";
		private string A_telefono="";
		private string A_segundoTelefono="";
		private double? A_votos=null;
		private double? A_votosEquiparados=null;
		private double? A_votosRiego=null;
		private int A_agua_cupo_mas=0;
		private int A_agua_cupo_menos=0;
		private bool A_administracion=false;
		private bool A_emitir_factura_electronica=false;
		private bool A_servicio_riego = false;
		private UsuarioFACe A_OficinaContable=null, A_OrganoGestor=null, A_UnidadTramitadora=null;
		/// <summary>
		/// Esta es una variable que configura si se tienen que cargar los usuario de FACe o no
		/// Con esto se consigue menos carga al cargar un usuario que tenga muchos datos de FACe
		/// </summary>
		private bool isLoadFACe=false;
		//--------------------------------------------
		//Esto son los atributos
		private int? A_id_municipio=null;
		//--------------------------------------------
		//Atributos del estado de moroso de un usuario
		private bool A_esmoroso=false;
		private DateTime? A_fecha_moroso=null;
		private int A_id_estado_moroso=1;
		private string A_estado_moroso="No moroso";
                private double A_deuda=0;
                string A_hidrante="";
                int A_IdHidrante=0;
        #endregion
		#region Constructores
		/// <summary>
		/// Contructor por defecto de la clase Usuario
		/// </summary>
		public Usuario():
			base()
		{
			Nif obj_nif= new Nif();
			A_obj_nif=obj_nif;
			Telefono obj_telefono= new Telefono();
			A_obj_telefono=obj_telefono;
			Telefono obj_segundoTelefono= new Telefono();
			A_obj_segundoTelefono=obj_segundoTelefono;
			CodigoPostal obj_codigopostal= new CodigoPostal();
			A_obj_codigoPostal=obj_codigopostal;
            InitParameters();
		}
		public Usuario(bool loadFACe):
			base()
		{
			isLoadFACe=loadFACe;
			A_obj_nif=new Nif();
			A_obj_telefono=new Telefono();
			A_obj_segundoTelefono=new Telefono();
			A_obj_codigoPostal=new CodigoPostal();
            InitParameters();
		}
        private void InitParameters()
        {
            string archivo = "Usuario_conf.xml";
            if (!check_init)
            {
                A_idContable_tamanyo = Utilidades.GetVariableXml(archivo, "id_contable", "tamanyo");
                A_nombre_tamanyo = Utilidades.GetVariableXml(archivo, "nombre", "tamanyo");
                A_apellido1_tamanyo = Utilidades.GetVariableXml(archivo, "apellido1", "tamanyo");
                A_apellido2_tamanyo = Utilidades.GetVariableXml(archivo, "apellido2", "tamanyo");
                A_calleNumero_tamanyo = Utilidades.GetVariableXml(archivo, "calle_numero", "tamanyo");
                A_votos_tamanyo = Utilidades.GetVariableXml(archivo, "votos", "tamanyo");
                A_votos_pDecimal = Utilidades.GetVariableXml(archivo, "votos", "parteDecimal");
                A_votosEquiparados_tamanyo = Utilidades.GetVariableXml(archivo, "votos_equiparados", "tamanyo");
                A_votosEquiparados_pDecimal = Utilidades.GetVariableXml(archivo, "votos_equiparados", "parteDecimal");
                A_votosRiego_tamanyo = Utilidades.GetVariableXml(archivo, "votos_riego", "tamanyo");
                A_votosRiego_pDecimal = Utilidades.GetVariableXml(archivo, "votos_riego", "parteDecimal");
                check_init = true;
            }
        }
		#endregion
		#region Cargar Atributos
		#region LoadUsuario(int valor,string campo) 
		/// <summary>
		/// Se introduce el parametro de busqueda y el nombre del campo por el que se quiere buscar
		/// y se cargan todos los datos dentro de los diferentes atributos. Si el valor no existe en 
		/// la base de datos se con "campo" se devuelve false.
		/// </summary>
		/// <param name="valor">Es el identificador del Usuario por el que se quiere realizar la busqueda</param>
		/// <param name="campo">Campo por el que se quiere buscar puede ser  "id" del "codigo_usuario"</param>
		/// <returns>Devuelve true si existe el usuario, false si no</returns>
		public bool LoadUsuario(int? valor, string campo)
		{
			_logger.Info("Entro en LoadUsuario valor campo");
			CleanUsuario();
			if(valor!=null)
			{
				if(Existe(valor,campo))
				{
					if(SeleccionarFila(rs_query))
					{
						return true;
					}
					else
					{
						err.SetCodigo("Usuario-LoadUsuario-int?-1");
						return false;
					}
				}
				else
				{
					err.SetCodigo("Usuario-LoadUsuario-int?-2");
					return false;
				}
			}
			else
			{
				err.SetCodigo("Usuario-LoadUsuario-int?-3");
				return false;
			}
		}
		#endregion
		#region LoadUsuario(string valor) 
		/// <summary>
		/// Se introduce el parametro de busqueda y se cargan todos los datos dentro de los diferentes
		/// atributos. Si el valor no existe en la base de datos se con "campo" se devuelve false
		/// </summary>
		/// <param name="valor">Es el identificador del Usuario por el que se quiere buscar su Nif</param>
		/// <returns>Devuelve true si existe el usuario, false si no</returns>
		public bool LoadUsuario(string valor)
		{
			_logger.Info("Entro en LoadUsuario string");
			CleanUsuario();
			if(Existe(valor))
			{
				if(SeleccionarFila(rs_query))
				{
					return true;
				}
				else
				{
					err.SetCodigo("Usuario-LoadUsuario-string-1");
					return false;
				}
			}
			else
			{
				err.SetCodigo("Usuario-LoadUsuario-string-2");
				return false;
			}
		}
		#endregion
		#region LoadUsuario(Hashtable hash_valores)
		/// <summary>
		/// Se le pasa un hashtable y se cargan todos los datos dentro de los diferentes atributos
		/// </summary>
		/// <param name="hash_valores">
		/// Tabla de dispersion donde las claves primarias son los nombre de los campos de la base
		/// de datos y los valores situados en esa clave son el valor del campo para el Usuario
		/// </param>
		/// <returns>Devuelve true si se han cargado los datos en los diferentes atributos, false si no</returns>
		public bool LoadUsuario(Hashtable hash_valores)
		{
			_logger.Info("Entro en LoadUsuario hashtable");
			CleanUsuario();
			_logger.Debug("Limpiado el Usuario");
			_logger.Debug("Llamo a escribir atributos");
			if(EscribirAtributos(hash_valores))
			{
				_logger.Debug("Vuelvo de escribir atributos");
				return true;
			}
			else
			{
				_logger.Debug("Escibir atributos no ha funcionado");
				err.SetCodigo("Usuario-LoadUsuario-Hashtable-1");
				return false;
			}
		}
		#endregion
		#region SeleccionarFila(ArrayList lista_query)
		/// <summary>
		/// Selecciona una fila de una lista de una query y la guarda en la tabla de dispersion que se le pasa como parametro
		/// </summary>
		/// <returns>true si la seleccion es correcta</returns>
		private bool SeleccionarFila(ArrayList lista_query)
		{
			try
			{
				if(lista_query.Count==filas_seleccionadas)
				{
					Hashtable hash_valores=Utilidades.LeerArray(lista_query);
					if(EscribirAtributos(hash_valores))
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			catch
			{
				return false;
			}
		}
		
        #endregion
        #region Escribir Atributos(hash_valores)
        /// <summary>
        /// Se le pasa un hashtable y se cargan todos los datos dentro de los diferentes atributos
        /// </summary>
        /// <param name="hash_valores">
        /// Tabla de dispersion donde las claves primarias son los nombre de los campos de la base
        /// de datos y los valores situados en esa clave son el valor del campo para el Usuario
        /// </param>
        /// <returns>Devuelve true si se han cargado los datos en los diferentes atributos, false si no</returns>
        private bool EscribirAtributos(Hashtable hash_valores)
        {
            _logger.Debug("Entro en Escribir Atributos");
            int? id_municipio = null;
            id_municipio = null;
            {
                A_id = int.Parse(hash_valores["id"].ToString());
                if (hash_valores["codigo_usuario"].ToString().Length > 0)
                {
                    this.A_codUsuario = int.Parse(hash_valores["codigo_usuario"].ToString());
                }
                A_telefono = hash_valores["telefono"].ToString();
                A_segundoTelefono = hash_valores["segundo_telefono"].ToString();
                A_codPostal = hash_valores["codigo_postal"].ToString();
                A_idContable = hash_valores["id_contable"].ToString();
                A_nombre = hash_valores["nombre"].ToString();
                A_apellido1 = hash_valores["apellido1"].ToString();
                A_apellido2 = hash_valores["apellido2"].ToString();
                A_calleNumero = hash_valores["calle_numero"].ToString();
                A_nif = hash_valores["nif"].ToString();
                A_email = hash_valores["email"].ToString();
                if (hash_valores.ContainsKey("notas"))
                {
                    A_notas = hash_valores["notas"].ToString();
                }
                if (hash_valores["votos"].ToString().Length > 0)
                {
                    this.A_votos = double.Parse(hash_valores["votos"].ToString());
                }
                if (hash_valores["votos_equiparados"].ToString().Length > 0)
                {
                    this.A_votosEquiparados = double.Parse(hash_valores["votos_equiparados"].ToString());
                }
                if (hash_valores["votos_riego"].ToString().Length > 0)
                {
                    this.A_votosRiego = double.Parse(hash_valores["votos_riego"].ToString());
                }
                if (hash_valores["id_municipio"].ToString().Length > 0)
                {
                    id_municipio = int.Parse(hash_valores["id_municipio"].ToString());
                    A_id_municipio = id_municipio;
                }
                if (hash_valores.ContainsKey("servicio_riego"))
                {
                    A_servicio_riego = (bool)hash_valores["servicio_riego"];
                }
                if (hash_valores.ContainsKey("agua_cupo_mas"))
                {
                    A_agua_cupo_mas = (int)hash_valores["agua_cupo_mas"];
                }
                if (hash_valores.ContainsKey("agua_cupo_menos"))
                {
                    A_agua_cupo_menos = (int)hash_valores["agua_cupo_menos"];
                }
                if (hash_valores.ContainsKey("administracion"))
                {
                    A_administracion = (bool)hash_valores["administracion"];
                }
                if (hash_valores.ContainsKey("emitir_factura_electronica"))
                {
                    A_emitir_factura_electronica = (bool)hash_valores["emitir_factura_electronica"];
                }
                if (isLoadFACe)
                {
                    LoadUsuariosFACe();
                }
                if (hash_valores.ContainsKey("id_estado_moroso") && hash_valores["id_estado_moroso"].ToString().Length > 0)
                {
                    A_id_estado_moroso = Int32.Parse(hash_valores["id_estado_moroso"].ToString());
                    EstadoMoroso estado = new EstadoMoroso();
                    if (estado.LoadEstadoMoroso(A_id_estado_moroso))
                    {
                        A_estado_moroso = estado.GetNombre();
                    }
                }
                if (hash_valores.ContainsKey("esmoroso"))
                {
                    A_esmoroso = (bool)hash_valores["esmoroso"];
                }
                if (hash_valores.ContainsKey("fecha_moroso") && hash_valores["fecha_moroso"].ToString().Length > 0)
                {
                    A_fecha_moroso = DateTime.Parse(hash_valores["fecha_moroso"].ToString());
                }
                if (hash_valores.ContainsKey("hidrante") && hash_valores["hidrante"].ToString().Length > 0)
                {
                    A_hidrante = hash_valores["hidrante"].ToString();
                }
                if (hash_valores.ContainsKey("idhidrante") && hash_valores["idhidrante"].ToString().Length > 0)
                {
                    A_IdHidrante = Int32.Parse(hash_valores["idhidrante"].ToString());
                }
                if (hash_valores.ContainsKey("deuda"))
                {
                    A_deuda = double.Parse(hash_valores["deuda"].ToString());
                }
            }
            _logger.Debug("Salgo de Escribir Atributos");
            return true;
        }

        #endregion
        #endregion
        #region GetAtributos
        /// <summary>
        /// Devuelve el atributo id, si no esta cargado devuelve null
        /// </summary>
        /// <returns>El id del Usuario cargado, si no esta cargado devuelve nulo</returns>
        public int? GetId()
        {
            return A_id;
        }
        /// <summary>
        /// Devuelve el atributo codigoUsuario, si no esta cargado devuelve null
        /// </summary>
        /// <returns>El codigoUsuario del Usuario cargado, si no esta cargado devuelve nulo</returns>
        public int? GetCodigoUsuario()
        {
            return A_codUsuario;
        }
        /// <summary>
        /// Devuelve el atributo idContable, si no esta cargado devuelve null
        /// </summary>
        /// <returns>El idContable del Usuario cargado, si no esta cargado devuelve nulo</returns>
        public string GetIdContable()
        {
            return A_idContable;
        }
        /// <summary>
        /// Devuelve el atributo nombre, si no esta cargado devuelve null
        /// </summary>
        /// <returns>El nombre del Usuario cargado, si no esta cargado devuelve nulo</returns>
        public string GetNombre()
        {
            return A_nombre;
        }
        /// <summary>
        /// Devuelve el atributo apellido1, si no esta cargado devuelve null
        /// </summary>
        /// <returns>El apellido1 del Usuario cargado, si no esta cargado devuelve nulo</returns>
        public string GetApellido1()
        {
            return A_apellido1;
        }
        /// <summary>
        /// Devuelve el atributo apellido2, si no esta cargado devuelve null
        /// </summary>
        /// <returns>El apellido2 del Usuario cargado, si no esta cargado devuelve nulo</returns>
        public string GetApellido2()
        {
            return A_apellido2;
        }
        /// <summary>
        /// Devuelve el atributo calleNumero, si no esta cargado devuelve null
        /// </summary>
        /// <returns>El calleNumero del Usuario cargado, si no esta cargado devuelve nulo</returns>
        public string GetCalleNumero()
        {
            return A_calleNumero;
        }
        /// <summary>
        /// Devuelve el objeto municipio que esta cargado en el Usuario, si no devuelve null
        /// </summary>
        /// <returns>El idMunicipio del Usuario cargado, si no esta cargado devuelve nulo</returns>
        public Municipio GetMunicipio()
        {
            if (A_id_municipio!=null)
            {
                Municipio municipio = new Municipio();
                municipio.LoadMunicipio(this.A_id_municipio);
                return municipio;
            }
            else
            {
				err.SetCodigo("Usuario-GetMunicipio-1");
				return null;
			}
		}
		/// <summary>
        /// Devuelve el atributo idMunicipio, si no esta cargado devuelve null
		/// </summary>
        /// <returns>El idMunicipio del Usuario cargado, si no esta cargado devuelve nulo</returns>
		public int? GetIdMunicipio()
		{
			return this.A_id_municipio;
		}
        /// <summary>
        /// Devuelve el atributo nif, si no esta cargado devuelve null
        /// </summary>
        /// <returns>El nif del Usuario cargado, si no esta cargado devuelve nulo</returns>
        public string GetNif()
        {
            return A_nif;
        }
        /// <summary>
        /// Devuelve el atributo email, si no esta cargado devuelve null
        /// </summary>
        /// <returns>El email del Usuario cargado, si no esta cargado devuelve nulo</returns>
        public string GetEmail()
        {
            return A_email;
        }
        /// <summary>
        /// Devuelve el atributo notas, si no esta cargado devuelve null
        /// </summary>
        /// <returns>Las notas del Usuario cargado, si no esta cargado devuelve nulo</returns>
        public string GetNotas()
        {
            return A_notas;
        }
        /// <summary>
        /// Devuelve el atributo codigoPostal, si no esta cargado devuelve null
        /// </summary>
        /// <returns>El codigoPostal del Usuario cargado, si no esta cargado devuelve nulo</returns>
        public string GetCodigoPostal()
        {
            return A_codPostal;
        }
        /// <summary>
        /// Devuelve el atributo telefono, si no esta cargado devuelve null
        /// </summary>
        /// <returns>El telefono del Usuario cargado, si no esta cargado devuelve nulo</returns>
        public string GetTelefono()
        {
            return A_telefono;
        }
        /// <summary>
        /// Devuelve el atributo telefono2, si no esta cargado devuelve null
        /// </summary>
        /// <returns>El telefono2 del Usuario cargado, si no esta cargado devuelve nulo</returns>
        public string GetSegundoTelefono()
        {
            return A_segundoTelefono;
        }
        /// <summary>
        /// Devuelve el atributo votos, si no esta cargado devuelve null
        /// </summary>
        /// <returns>El votos del Usuario cargado, si no esta cargado devuelve nulo</returns>
        public double? GetVotos()
        {
            return A_votos;
        }
        /// <summary>
        /// Devuelve el atributo votosEquiparados, si no esta cargado devuelve null
        /// </summary>
        /// <returns>El votosEquiparados del Usuario cargado, si no esta cargado devuelve nulo</returns>
        public double? GetVotosEquiparados()
        {
            return A_votosEquiparados;
        }
        /// <summary>
        /// Devuelve el atributo votosRiego, si no esta cargado devuelve null
        /// </summary>
        /// <returns>El votosRiego del Usuario cargado, si no esta cargado devuelve nulo</returns>
        public double? GetVotosRiego()
        {
            return A_votosRiego;
        }
        /// <summary>
        /// Busca en la tabla usuario el valor máximo de id_contable y lo 
        /// devuelve. Si no encuentra valor alguno devuelve "1"
        /// </summary>
        /// <returns>El valor máximo de id_contable sino hay ninguno devuelve "1"</returns>
        public string GetUltimoIdContable()
        {
            string resultado = "";
            database.SetSelect("cast(max(id_contable) as bigint) as max_id_contable");
			database.SetFrom("usuario","","");
            database.SetWhere("id_contable ~ '^[0-9]+$'");

			ArrayList lista_query = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			if(lista_query.Count > 0)
			{
				Hashtable hash = Utilidades.LeerArray(lista_query);
				resultado = hash["max_id_contable"].ToString();
				return resultado;
			}
			else
			{
				return "1";
			}
		}
        public int? GetUltimoCodUsuario()
        {
            int? resultado = null;
            database.SetSelect("max(codigo_usuario)");
            database.SetFrom("usuario", "", "");
            ArrayList lista_query = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            if (lista_query.Count > 0)
            {
                Hashtable hash = Utilidades.LeerArray(lista_query);
                if (hash["max_codigo_usuario"].ToString().Length > 0)
                {
                    resultado = int.Parse(hash["max_codigo_usuario"].ToString());
                    return resultado;
                }
            }
            return 1;
        }

        public bool GetServicioRiego()
        {
            return this.A_servicio_riego;
        }
        public bool GetEsMoroso()
        {
            return A_esmoroso;
        }
        public DateTime? GetFechaMoroso()
        {
            return A_fecha_moroso;
        }
        public int GetIdEstadoMoroso()
        {
            return A_id_estado_moroso;
        }
        public double GetDeuda()
        {
            return A_deuda;
        }
        public bool GetAdministracion()
        {
            return A_administracion;
        }
        public bool GetEmitirFacturaElectronica()
        {
            return A_emitir_factura_electronica;
        }
        /// <summary>
        /// Devuelve el objeto de UsuarioFACe de tipo UnidadTramitadora del Usuario
        /// </summary>
        /// <returns>Devuelve null si no se ha cargado los datos de la UnidadTramitadora</returns>
        public UsuarioFACe GetUnidadTramitadora()
        {
            return A_UnidadTramitadora;
        }
        /// <summary>
        /// Devuelve el objeto de UsuarioFACe de tipo OrganoGestor del Usuario
        /// </summary>
        /// <returns>Devuelve null si no se ha cargado los datos del OrganoGestor</returns>
        public UsuarioFACe GetOrganoGestor()
        {
            return A_OrganoGestor;
        }
        /// <summary>
        /// Devuelve el objeto de UsuarioFACe de tipo OficinaContable del Usuario
        /// </summary>
        /// <returns>Devuelve null si no se ha cargado los datos de la OficinaContable</returns>
        public UsuarioFACe GetOficinaContable()
        {
            return A_OficinaContable;
        }
        #endregion
		#region SaveUsuario()
		/// <summary>
		/// Guarda los atributos que estan cargados en la base de datos, actualizando o Insertando en la base de datos.
		/// Si ya existe el id le actualiza los datos, sino le añade un nueva fila.
		/// Los atributos que obligatoriamente tienen que estar cargados son:
		///		apellido1
		///		id_contable
		/// </summary>
		/// <returns>El valor false es que no se ha podido guardar los datos correctamente ya sea por
		/// la buecle o porque la INSERT o la UPDATE no han sido correctas devuelve false</returns>
		public bool SaveUsuario()
		{
			_logger.Debug("Entro en SaveUsuario");
			_logger.Debug("Paso 1 "+A_apellido1+", "+A_idContable+", "+A_id_municipio.ToString()+", "+A_votos.ToString());
			if(A_apellido1.Length>0 && A_idContable.Length>0 && A_id_municipio!=null && A_votos!=null)
			{
				_logger.Debug("Paso 2");
				if(A_id!=null)
				{
					_logger.Debug("Paso 3");
					if(Existe(A_id.Value,vector_campos[0]))
					{
						_logger.Debug("Paso 4");
						if(Actualizar())
						{
							_logger.Debug("Paso 5");
							return true;
						}
						else
						{
							err.SetCodigo("Usuario-SaveUsuario-1");
							_logger.Debug("Paso 6");
							return false;
						}
					}
					else
					{
						err.SetCodigo("Usuario-SaveUsuario-2");
						_logger.Debug("Paso 7");
						return false;
					}
				}
				else
				{
					_logger.Debug("Paso 8");
					if(Insertar())
					{
						_logger.Debug("Paso 9");
						return true;
					}
					else
					{
						_logger.Debug("Paso 10");
						err.SetCodigo("Usuario-SaveUsuario-3");
						return false;
					}
				}
			}
			else
			{
				err.SetCodigo("Usuario-SaveUsuario-4");
				_logger.Debug("Paso 11");
				return false;
			}
		}
		#endregion
		#region Actualizar()
		private bool Actualizar()
		{
			int? valor_entero=A_id_municipio;
			database.SetUpdate("usuario");
			string modificaciones;
			modificaciones="apellido1 = '"+A_apellido1.Replace("'","''")+"'"+
				",calle_numero = '"+A_calleNumero.Replace("'","''")+"'"+
				",id_contable = '"+EscaparComillas(A_idContable)+"'"+
				",id_municipio = "+Utilidades.ComprobarClaveAjena(valor_entero);
			modificaciones=modificaciones+
				",nif = '"+EscaparComillas(A_nif)+"'"+
				",votos = "+database.DoubleToNumeric(A_votos)+
				", votos_equiparados = "+database.DoubleToNumeric(A_votosEquiparados)+
				", votos_riego = "+database.DoubleToNumeric(A_votosRiego);
			modificaciones=modificaciones+
				",nombre = '"+A_nombre.Replace("'","''")+"'";
			modificaciones=modificaciones+
				",apellido2 = '"+A_apellido2.Replace("'","''")+"'";
			modificaciones=modificaciones+
				",codigo_postal = '"+EscaparComillas(A_codPostal)+"'";
			modificaciones=modificaciones+
				",telefono = '"+EscaparComillas(A_telefono)+"'";
			modificaciones=modificaciones+
				",segundo_telefono = '"+EscaparComillas(A_segundoTelefono)+"'";
			modificaciones=modificaciones+
				",email = '"+EscaparComillas(A_email)+"'";
			modificaciones=modificaciones+
				", notas = '"+A_notas.Replace("'","''")+"'";
			modificaciones=modificaciones+
				", administracion = "+A_administracion;
			modificaciones=modificaciones+
				", emitir_factura_electronica = "+A_emitir_factura_electronica;
			if(A_codUsuario!=null)
			{
				modificaciones=modificaciones+
					",codigo_usuario = "+A_codUsuario;
			}
			else
			{
				modificaciones=modificaciones
					+",codigo_usuario = null";
			}
			modificaciones=modificaciones+
				",esmoroso = "+A_esmoroso;
			modificaciones=modificaciones+
				",id_estado_moroso = "+A_id_estado_moroso;
			if(A_fecha_moroso!=null)
			{
				modificaciones=modificaciones
					+",fecha_moroso = "+Utilidades.DateTimeToDB(A_fecha_moroso);
			}
			database.SetModificaciones(modificaciones);
			database.SetWhere("id = "+A_id);
			int numero_datos=database.EjecutaUpdate();
			if(numero_datos==-1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
			else
				return true;
		}
		#endregion
		#region Insertar()
		/// <summary>
		/// Hace un insert en la base de datos si no existe el usuario y deveulve true
		/// Si existe el usuario o a surgido un error al insertar devuelve false.
		/// </summary>
		/// <returns>
		/// true si se ha realizado bien la insercion, si no false
		/// </returns>
		private bool Insertar()
		{
			int? valor_entero=A_id_municipio;
			_logger.Debug("Entro en insertar");
			database.SetInsert("usuario");
			//Preparo los campos
			string campos="";
			campos=" apellido1, calle_numero, id_contable, "+
                " id_municipio, nif, votos, votos_equiparados, votos_riego";
			//Preparo los datos
			string valores="";
			valores="'"+A_apellido1.Replace("'","''")+"','"+
				A_calleNumero.Replace("'","''")+"','"+
				EscaparComillas(A_idContable)+"',"+
				Utilidades.ComprobarClaveAjena(valor_entero);
			valores=valores+
				",'"+EscaparComillas(A_nif)+"'"+
				","+database.DoubleToNumeric(A_votos)+
				","+database.DoubleToNumeric(A_votosEquiparados)+
				","+database.DoubleToNumeric(A_votosRiego);
			if(A_nombre.Length>0)
			{
				campos=campos+",nombre";
				valores=valores+",'"+A_nombre.Replace("'","''")+"'";
			}
			if(A_apellido2.Length>0)
			{
				campos=campos+",apellido2";
				valores=valores+",'"+A_apellido2.Replace("'","''")+"'";
			}
			if(A_codUsuario!=null)
			{
				campos=campos+",codigo_usuario";
				valores=valores+","+A_codUsuario;
			}
			if(A_codPostal.Length>0)
			{
				campos=campos+",codigo_postal";
				valores=valores+",'"+EscaparComillas(A_codPostal)+"'";
			}
			if(A_telefono.Length>0)
			{
				campos=campos+",telefono";
				valores=valores+",'"+EscaparComillas(A_telefono)+"'";
			}
			if(A_segundoTelefono.Length>0)
			{
				campos=campos+",segundo_telefono";
				valores=valores+",'"+EscaparComillas(A_segundoTelefono)+"'";
			}
			if(A_email.Length>0)
			{
				campos=campos+",email";
				valores=valores+",'"+EscaparComillas(A_email)+"'";
			}
			if(A_notas.Length>0)
			{
				campos=campos+",notas";
				valores=valores+",'"+A_notas.Replace("'","''")+"'";
			}
			campos=campos+",administracion";
			valores=valores+","+A_administracion;
			campos=campos+",emitir_factura_electronica";
			valores=valores+","+A_emitir_factura_electronica;
			_logger.Debug("Antes de es moroso");
			campos=campos+",esmoroso";
			valores=valores+","+A_esmoroso;
			campos=campos+",id_estado_moroso";
			valores=valores+","+A_id_estado_moroso.ToString();
			if(A_fecha_moroso!=null)
			{
				campos=campos+",fecha_moroso";
				valores=valores+","+Utilidades.DateTimeToDB(A_fecha_moroso);
			}
			//Comienzo de mandar los datos a la db
			_logger.Debug("Preparando cadena en database object");
			database.SetInsertCampos(campos);
			database.SetInsertValores(valores);
			this.A_id=database.EjecutaInsert();
			if(A_id == -1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				A_id=null;
				return false;
			}
			else
				return true;
		}
		#endregion
		#region DeleteFACe()
		/// <summary>
		/// Este metodo es para borrar los datos de los usuarios o actualizar los datos de Usuario FACe que tiene los mismos 
		/// datos que la clase de Usuario
		/// </summary>
		/// <returns>Devuelve true, si se han borrar los datos bien de lo contrario false quiere decir que se ha hecho algo
		/// </returns>
		public bool DeleteFACe()
		{
			database.SetDelete("datos_face");
			database.SetWhere("id_usuario = "+A_id.Value);
			if(database.EjecutaDelete()==-1)
			{
				return false;
			}
			else
				return true;
		}
		#endregion
		#region SaveFACe()
		/// <summary>
		/// Este metodo es para insertar los datos de los usuarios o actualizar los datos de Usuario FACe que tiene los mismos 
		/// datos que la clase de Usuario
		/// </summary>
		/// <returns>Devuelve true, si se han insertar los datos bien de lo contrario false quiere decir que se ha hecho algo
		/// </returns>
		public bool SaveFACe()
		{
			string campos="",
				valores="";
			int insert=0;
			bool todo_bien=true;
			//OficinaContable
			if(A_OficinaContable!=null)
			{
				database.SetInsert("datos_face");
				campos="tipo_codigo, codigo, direccion, codigo_postal, poblacion, provincia, id_usuario";
				valores="'OficinaContable','"+EscaparComillas(A_OficinaContable.GetCodigo())+"','"+EscaparComillas(A_OficinaContable.GetDireccion())+"','"+EscaparComillas(A_OficinaContable.GetCP())+"'";
				valores=valores+",'"+EscaparComillas(A_OficinaContable.GetPoblacion())+"','"+EscaparComillas(A_OficinaContable.GetProvincia())+"',"+A_id;
				database.SetInsertCampos(campos);
				database.SetInsertValores(valores);
				insert=database.EjecutaInsert();
				if(insert==-1)
				{
					todo_bien=false;
				}
			}
			//OrganoGestor
			if(A_OrganoGestor!=null)
			{
				database.SetInsert("datos_face");
				campos="tipo_codigo, codigo, direccion, codigo_postal, poblacion, provincia, id_usuario";
				valores="'OrganoGestor','"+EscaparComillas(A_OrganoGestor.GetCodigo())+"','"+EscaparComillas(A_OrganoGestor.GetDireccion())+"','"+EscaparComillas(A_OrganoGestor.GetCP())+"'";
				valores=valores+",'"+EscaparComillas(A_OrganoGestor.GetPoblacion())+"','"+EscaparComillas(A_OrganoGestor.GetProvincia())+"',"+A_id;
				database.SetInsertCampos(campos);
				database.SetInsertValores(valores);
				insert=database.EjecutaInsert();
				if(insert==-1)
				{
					todo_bien=false;
				}
			}
			//UnidadTramitadora
			if(A_UnidadTramitadora!=null)
			{
				database.SetInsert("datos_face");
				campos="tipo_codigo, codigo, direccion, codigo_postal, poblacion, provincia, id_usuario";
				valores="'UnidadTramitadora','"+EscaparComillas(A_UnidadTramitadora.GetCodigo())+"','"+EscaparComillas(A_UnidadTramitadora.GetDireccion())+"','"+EscaparComillas(A_UnidadTramitadora.GetCP())+"'";
				valores=valores+",'"+EscaparComillas(A_UnidadTramitadora.GetPoblacion())+"','"+EscaparComillas(A_UnidadTramitadora.GetProvincia())+"',"+A_id;
				database.SetInsertCampos(campos);
				database.SetInsertValores(valores);
				insert=database.EjecutaInsert();
				if(insert==-1)
				{
					todo_bien=false;
				}
			}
			return todo_bien;
		}
		#endregion
		#region DeleteUsuario()
		/// <summary>
		/// La funcion DeleteUsuario es para borrar un usuario de la base de datos,
		/// pero para esto es necesario que el id del objeto Usuario este cargado. 
		/// </summary>
		/// <returns>Devolvera true si el objeto existe y el borrado de la BD es correcto</returns>
		public bool DeleteUsuario()
		{
			_logger.Info("Entro en DeleteUsuario objeto Usuario");
			if(Existe(this.A_id,vector_campos[0]))
			{
				_logger.Debug("Existe el Usuario");
				try
				{
					_logger.Debug("preparo la sentencia de Borrar");
					database.SetDelete("usuario");
					database.SetWhere("id = "+this.A_id);
					_logger.Debug("Ejecuto la Sentencia de Borrar");
					int resultado=database.EjecutaDelete();
					if(resultado==-1)
					{
						_logger.Debug("Error al Borrar");
						err.AddListaErrores(database.GetError().GetLista());
						return false;
					}
					else
					{	
						_logger.Debug("Se ha borrado bien Limpio el objeto Usuario");
						CleanUsuario();
						return true;
					}
				}
				catch
				{
					_logger.Debug("Error al hacer el Delete Usuario-DeleteUsuario-1");
					err.SetCodigo("Usuario-DeleteUsuario-1");
					return false;
				}
			}
			else
			{
				_logger.Debug("Error no existe el usuario Usuario-DeleteUsuario-2");
				err.SetCodigo("Usuario-DeleteUsuario-2");
				return false;
			}

		}
		#endregion
		#region SetAtributos
		/// <summary>
		/// Establece el valor del atributo id
		/// </summary>
		/// <param name="id">El id para el Usuario</param>
		/// <returns>Siempre true</returns>
		public bool SetId(int? id)
		{
			this.A_id=id;
			return true;
		}
		/// <summary>
		/// Establece el valor del atributo codigoUsuario
		/// </summary>
		/// <param name="codUsuario">El codigoUsuario para el Usuario</param>
		/// <returns>false si el codigoUsuario no se ha actualizado bien</returns>
		public bool SetCodUsuario(int? codUsuario)
		{
			this.A_codUsuario=codUsuario;
			return true;
		}
		/// <summary>
		/// Establece el valor del atributo idContable
		/// </summary>
		/// <param name="idContable">El idContable para el Usuario</param>
		/// <returns>false si el idContable no se ha actualizado bien</returns>
		public bool SetIdContable(string idContable)
		{
			if(idContable.Length<=A_idContable_tamanyo)
			{
				A_idContable=idContable;
				return true;
			}
			else
			{
				err.SetCodigo("Usuario-SetIdContable-1");
				return false;	
			}
		}
		/// <summary>
		/// Establece el valor del atributo nombre
		/// </summary>
		/// <param name="nombre">El nombre para el Usuario</param>
		/// <returns>false si el nombre no se ha actualizado bien</returns>
		public bool SetNombre(string nombre)
		{
			if(nombre.Length<=A_nombre_tamanyo)
			{
				A_nombre=nombre;
				return true;
			}
			else
			{
				err.SetCodigo("Usuario-SetNombre-1");
				return false;	
			}
		}
		/// <summary>
		/// Establece el valor del atributo apellido1
		/// </summary>
		/// <param name="apellido1">El apellido1 para el Usuario</param>
		/// <returns>false si el apellido1 no se ha actualizado bien</returns>
		public bool SetApellido1(string apellido1)
		{
			if(apellido1.Length<=A_apellido1_tamanyo)
			{
				A_apellido1=apellido1;
				return true;
			}
			else
			{
				err.SetCodigo("Usuario-SetApellido1-1");
				return false;	
			}
		}
		/// <summary>
		/// Establece el valor del atributo apellido2
		/// </summary>
		/// <param name="apellido2">El apellido2 para el Usuario</param>
		/// <returns>false si el apellido2 no se ha actualizado bien</returns>
		public bool SetApellido2(string apellido2)
		{
			if(apellido2.Length<=A_apellido2_tamanyo)
			{
				A_apellido2=apellido2;
				return true;
			}
			else
			{
				err.SetCodigo("Usuario-SetApellido2-1");
				return false;	
			}
		}
		/// <summary>
		/// Establece el valor del atributo calleNumero
		/// </summary>
		/// <param name="calleNumero">El calleNumero para el Usuario</param>
		/// <returns>false si el calleNumero no se ha actualizado bien</returns>
		public bool SetCalleNumero(string calleNumero)
		{
			if(calleNumero.Length<=A_calleNumero_tamanyo)
			{
				A_calleNumero=calleNumero;
				return true;
			}
			else
			{
				err.SetCodigo("Usuario-SetCalleNumero-1");
				return false;	
			}
		}
		/// <summary>
		/// Establece el valor del atributo municipio
		/// </summary>
		/// <param name="idMunicipio">El identificador del municipio para el Usuario</param>
		/// <returns>false si el municipio no se ha actualizado bien</returns>
		public bool SetMunicipio(int? idMunicipio)
		{
			if(idMunicipio!=null && idMunicipio.Value>=0)
			{
				A_id_municipio=idMunicipio;
				return true;
			}
			else
			{
				err.SetCodigo("Usuario-SetMunicipio-1");
				return false;	
			}
		}
		/// <summary>
		/// Establece el valor del atributo nif
		/// </summary>
		/// <param name="nif">El nif para el Usuario</param>
		/// <returns>false si el nif no se ha actualizado bien</returns>
		public bool SetNif(string nif)
		{
			if(A_obj_nif.SetNif(nif))
			{
				A_nif=nif;
				return true;
			}
			else
			{
				err.SetCodigo("Usuario-SetNif-1");
				return false;
			}
		}
		/// <summary>
		/// Establece el valor del atributo email
		/// </summary>
		/// <param name="email">El email para el Usuario</param>
		/// <returns>false si el email no se ha actualizado bien</returns>
		public bool SetEmail(string email)
		{
			A_email=email;
			return true;
		}
		/// <summary>
		/// Establece el valor del atributo notas
		/// </summary>
		/// <param name="notas">Las notas para el Usuario</param>
		/// <returns>false si las notas no se han actualizado bien</returns>
		public bool SetNotas(string notas)
		{
			A_notas=notas;
			return true;
		}
		/// <summary>
		/// Establece el valor del atributo codigoPostal
		/// </summary>
		/// <param name="codigoPostal">El codigoPostal para el Usuario</param>
		/// <returns>false si el codigoPostal no se ha actualizado bien</returns>
		public bool SetCodigoPostal(string codigoPostal)
		{
			if(A_obj_codigoPostal.SetCodigo(codigoPostal))
			{
				A_codPostal=codigoPostal;
				return true;
			}
			else
			{
				err.SetCodigo("Usuario-SetCodigoPostal-1");
				return false;
			}
		}
		/// <summary>
		/// Establece el valor del atributo telefono
		/// </summary>
		/// <param name="telefono">El telefono para el Usuario</param>
		/// <returns>false si el telefono no se ha actualizado bien</returns>
		public bool SetTelefono(string telefono)
		{
			if(A_obj_telefono.SetTelefono(telefono))
			{
				A_telefono=telefono;
				return true;
			}
			else
			{
				err.SetCodigo("Usuario-SetTelefono-1");
				return false;
			}
		}
		/// <summary>
		/// Establece el valor del atributo segundoTelefono
		/// </summary>
		/// <param name="segundoTelefono">El segundoTelefono para el Usuario</param>
		/// <returns>false si el segundoTelefono no se ha actualizado bien</returns>
		public bool SetSegundoTelefono(string segundoTelefono)
		{
			if(A_obj_segundoTelefono.SetTelefono(segundoTelefono))
			{
				A_segundoTelefono=segundoTelefono;
				return true;
			}
			else
			{
				err.SetCodigo("Usuario-SetSegundoTelefono-1");
				return false;
			}
		}
		/// <summary>
		/// Establece el valor del atributo votos
		/// </summary>
		/// <param name="votos">El votos para el Usuario</param>
		/// <returns>false si el votos no se ha actualizado bien</returns>
		public bool SetVotos(double? votos)
		{
			A_votos=votos;
			return true;
		}
		/// <summary>
		/// Establece el valor del atributo votosEquiparados
		/// </summary>
		/// <param name="votosEquiparados">El votosEquiparados para el Usuario</param>
		/// <returns>false si el votosEquiparados no se ha actualizado bien</returns>
		public bool SetVotosEquiparados(double? votosEquiparados)
		{
			A_votosEquiparados=votosEquiparados;
			return true;
		}
		/// <summary>
		/// Establece el valor del atributo votosRiego
		/// </summary>
		/// <param name="votosRiego">El votosRiego para el Usuario</param>
		/// <returns>false si el votosRiego no se ha actualizado bien</returns>
		public bool SetVotosRiego(double? votosRiego)
		{
			A_votosRiego=votosRiego;
			return true;
		}
		public bool SetServicioRiego(bool valor)
		{
			A_servicio_riego=valor;
			return true;
		}
		public bool SetEsMoroso(bool valor)
		{
			A_esmoroso=valor;
			return true;
		}
		public bool SetIdEstadoMoroso(int valor)
		{
			A_id_estado_moroso=valor;
			return true;
		}
		public bool SetDeuda(double valor)
		{
			A_deuda=valor;
			return true;
		}
		public bool SetFechaMoroso(DateTime? valor)
		{
			A_fecha_moroso=valor;
			return true;
		}
		public bool SetAdministracion(bool valor)
		{
			A_administracion=valor;
			return true;
		}
		public bool SetEmitirFacturaElectronica(bool valor)
		{
			A_emitir_factura_electronica=valor;
			return true;
		}
		public bool SetUnidadTramitadora(UsuarioFACe unidad)
		{
			A_UnidadTramitadora=unidad;
			return true;
		}
		public bool SetOficinaContable(UsuarioFACe oficina)
		{
			A_OficinaContable=oficina;
			return true;
		}
		public bool SetOrganoGestor(UsuarioFACe organo)
		{
			A_OrganoGestor=organo;
			return true;
		}
        #endregion

        #region funciones private
        #region Existe(int valor, string campo)
        /// <summary>
        /// Busca en la base de datos a un Usuario por "campo" si existe el usuario devuelve true, 
        /// si no existe el usuario devuelve false
        /// </summary>
        /// <param name="valor">Es el valor por el que se quiere buscar en la tabla</param>
        /// <param name="campo">Es el campo por el que se quiere buscar en la tabla</param>
        /// <returns>true si existe el Usuario, false si no existe</returns>
        private bool Existe(int? valor, string campo)
        {
            rs_query = ConsultaBD(valor, campo);
            if (rs_query.Count > 0)
                return true;
            else
                return false;
        }

        #endregion
        #region Existe(string valor)
        /// <summary>
        /// Busca en la base de datos a un Usuario por el Nif, si existe el usuario devuelve true, 
        /// si no existe el usuario devuelve false
        /// </summary>
        /// <param name="valor">Es el Nif por el que se quiere buscar en la tabla</param>
        /// <returns>true si existe el Usuario, false si no existe</returns>
        private bool Existe(string valor)
        {
            rs_query = ConsultaBD(valor);
            if (rs_query.Count > 0)
                return true;
            else
                return false;
        }
        #endregion

        #region ConsultaBD(int valor,string campo)
        ///<summary>
        /// Seleccionas las filas del Usuario que interese recuperar de la base de datos. Ademas carga en rs_query la solucion 
        /// a la query del Select
        /// </summary>
        /// <returns>Devuelve la solucion de la query en un lista de tablas de dispersion donde la clave primaria
        /// es el nombre del campo de la tabla Usuario</returns>
        private ArrayList ConsultaBD(int? valor, string campo)
        {
            ArrayList resultado = new ArrayList();
            bool bien = true;
            Seleccionar();
            if (campo == vector_campos[0])
            {
                database.SetWhere("id = " + valor);
                bien = true;
            }
            else if (campo == vector_campos[1])
            {
                database.SetWhere("codigo_usuario = " + valor);
                bien = true;
            }
            else
            {
                bien = false;
            }
            if (bien)
            {
                resultado = database.EjecutaSelect();
                err.AddListaErrores(database.GetError().GetLista());
            }
            return resultado;
        }

        #endregion
        #region ConsultaBD(string valor)
        /// <summary>
        /// Seleccionas las filas del Usuario que interese recuperar de la base de datos, el parametro de busqueda
        /// es el Nif. Ademas carga en rs_query la solucion a la query del Select
        /// </summary>
        /// <returns>Devuelve la solucion de la query en un lista de tablas de dispersion donde la clave primaria
        /// es el nombre del campo de la tabla Usuario</returns>
        private ArrayList ConsultaBD(string valor)
        {
            string where = Utilidades.GenerarWhereMayMin(valor, "nif");
            Seleccionar();
            database.SetWhere(where);
            ArrayList resultado = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return resultado;
        }
        #endregion
        #region EscaparComillas(string valor)
        /// <summary>
        /// Duplica las comillas simples de un texto para poder incluirlo en una sentencia SQL
        /// </summary>
        /// <param name="valor">Texto a escapar</param>
        /// <returns>El texto escapado, o null si el texto es null</returns>
        private static string EscaparComillas(string valor)
        {
            if (valor == null)
                return null;
            return valor.Replace("'", "''");
        }
        #endregion
		#endregion
		#region CleanUsuario()
		/// <summary>
		/// Limpia todos los atributos del objeto Usuario y tambien la lista rs_query y el error del objeto
		/// </summary>
		public void CleanUsuario()
		{
			A_id = null;
			A_codUsuario = null;
			A_idContable = "";
			A_nombre = "";
			A_apellido1 = "";
			A_apellido2 = "";
			A_calleNumero = "";
			A_email = "";
			A_nif = "";
			A_codPostal = "";
			A_telefono = "";
			A_segundoTelefono = "";
			A_votos = null;
			A_votosEquiparados = null; 
			A_votosRiego = null;
			A_notas = "";
			A_administracion = false;
			A_emitir_factura_electronica = false;
			A_OficinaContable = null; 
			A_OrganoGestor = null; 
			A_UnidadTramitadora = null;
			A_id_municipio = null;
			A_obj_codigoPostal.CleanCodigoPostal();
			A_obj_nif.CleanNif();
			A_obj_segundoTelefono.CleanTelefono();
			A_obj_telefono.CleanTelefono();
			A_esmoroso = false;
			A_fecha_moroso = null;
			A_id_estado_moroso = 1;
			A_estado_moroso = "No moroso";
			A_servicio_riego = false;
			A_agua_cupo_mas = 0;
			A_agua_cupo_menos = 0;
			A_deuda = 0;
			A_hidrante = "";
			A_IdHidrante = 0;
		}
		#endregion

		#region funciones public
		#region LoadUsuariosFACe()
		public void LoadUsuariosFACe()
		{
			//Si el usuario es administracion solo entonces cargo los datos de administracion
			if(A_administracion && this.A_id!=null)
			{
				A_OficinaContable=new UsuarioFACe("OficinaContable");
				A_OficinaContable.LoadUsuarioFACe(this.A_id.Value);
				A_UnidadTramitadora=new UsuarioFACe("UnidadTramitadora");
				A_UnidadTramitadora.LoadUsuarioFACe(this.A_id.Value);
				A_OrganoGestor=new UsuarioFACe("OrganoGestor");
				A_OrganoGestor.LoadUsuarioFACe(this.A_id.Value);
			}
		}
		#endregion
		#region Seleccionar()
		/// <summary>
		/// Lo primero que hace la funcion es seleccionar los datos de la base de datos y luego
		/// en el string where almacena los datos que se estan buscando 
		/// </summary>
		private void Seleccionar()
		{
			//Sentencias Select
			string campos="*";
			database.SetSelect(campos);
			database.SetFrom("usuario","","");
		}
        #endregion
        #region ToggleServicioRiego
        /// <summary>
        /// Cambia el valor del servicio de riego del usuario indicado, pasando a SI si estaba en no
        /// y viceversa.
        /// 
        /// </summary>
        /// <param name="idUsuario">Es el identificador del usuario que queremos cambiar la situación del servicio de riego</param>
        /// <returns>true si se ha podido realizar el cambio, en caso contrario false</returns>
        public bool ToggleServicioRiego(int idUsuario)
        {
            database.SetUpdate("usuario");
            database.SetModificaciones("servicio_riego = NOT servicio_riego");
            database.SetWhere("id = " + idUsuario);
            if ( database.EjecutaUpdate() == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
            return true;
        }
        #endregion
        #region SetServicioRiego
        /// <summary>
        /// Pone el valor especificado para el servicio de riego de los usuarios con los identificadores 
        /// especificados en lstId. Esta función es útil si queremos cambiar el servicio de riego para un
        /// número de usuario, por ejemplo porque queremos dejarlos a todos con el servicio de riego a NO
        /// para empezar el curso.
        /// </summary>
        /// <param name="lstId">Es un array de int que contiene el idenficador de los usuarios que queremos cambiar.</param>
        /// <param name="value">Es el valor que queremos que tomen los usuarios en su servicio de riego.</param>
        /// <returns>true si se ha modificado correctamente.</returns>
        public bool SetServicioRiego(int[] lstId, bool value)
        {
            string where = "";
            _logger.Info("Entro en SetServicioRiego");
            database.SetUpdate("usuario");
            database.SetModificaciones("servicio_riego = " + value);
            where = " id IN (";
            for (int i = 0; i < lstId.Length; i++)
            {
                if (i > 0) where += " ,";
                where += " " + lstId[i];
            }
            where += ")";
            _logger.Debug("El where de la actualizacion del servicio reigo es " + where);
            database.SetWhere(where);
            if (database.EjecutaUpdate() == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                err.SetCodigo("Usuario-SetServicioRiego-1");
                return false;
            }
            else return true;
        }
        #endregion
        #endregion
        protected Usuario(SerializationInfo info, StreamingContext context)
            : base()
        {
        }
        /* El metodo GetObjectData es el utilizado para serializar los datos del usuario */
        public virtual void  GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Id", A_id);
            info.AddValue("CodigoUsuario", A_codUsuario);
            info.AddValue("IdContable", A_idContable);
            info.AddValue("Nombre", A_nombre);
            info.AddValue("Apellido1", A_apellido1);
            info.AddValue("Apellido2",A_apellido2);
            info.AddValue("CalleNumero", A_calleNumero);
            info.AddValue("Email", A_email);
            info.AddValue("Nif", A_nif);
            info.AddValue("CodigoPostal", A_codPostal);
            info.AddValue("Telefono", A_telefono);
            info.AddValue("SegundoTelefono", A_segundoTelefono);
            info.AddValue("Votos", A_votos);
            info.AddValue("VotosEquiparados", A_votosEquiparados);
            info.AddValue("VotosRiego", A_votosRiego);
            info.AddValue("Municipio", A_id_municipio);
            info.AddValue("Error", err);
            info.AddValue("Notas", A_notas);
            info.AddValue("Administracion",A_administracion);
			info.AddValue("EmitirFacturaElectronica",A_emitir_factura_electronica);
            info.AddValue("ServicioRiego", A_servicio_riego);
            info.AddValue("AguaCupoMas", A_agua_cupo_mas);
            info.AddValue("AguaCupoMenos", A_agua_cupo_menos);
			info.AddValue("OficinaContable", A_OficinaContable);
			info.AddValue("OrganoGestor", A_OrganoGestor);
			info.AddValue("UnidadTramitadora", A_UnidadTramitadora);

            /* Añadir los datos de las multas y el estado del usuario */
            info.AddValue("EsMoroso", A_esmoroso);
            if (A_fecha_moroso != null)
            {
                info.AddValue("FechaMoroso", A_fecha_moroso.Value);
            }
            else
            {
                info.AddValue("FechaMoroso", "");
            }
            info.AddValue("EstadoMoroso", A_estado_moroso);
            info.AddValue("IdEstadoMoroso", A_id_estado_moroso);

            /* Añadir la deuda del usuario */
            info.AddValue("Deuda", this.A_deuda);

            /* El hidrante del usuario */
            if (A_hidrante.Length > 0)
            {
                info.AddValue("Hidrante", this.A_hidrante);
            }
            else
            {
                info.AddValue("Hidrante", "");
            }
            info.AddValue("IdHidrante", A_IdHidrante);
        }

	}
}
