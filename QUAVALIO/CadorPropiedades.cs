/*
 * Keeps an in-memory copy of the settings held in the propiedades_soster table: connection values,
 * a retry count, five timers, a debug flag, a last reception date and account fields. Load runs a
 * select through the database helper, turns the result into a Hashtable and copies each column
 * into a private field through EscribirAtributos. Callers then read or change fields through the
 * Get/Set pairs and write them all back with Update. GetObjectData exposes the same fields under
 * the column names for serialization. If Load has not succeeded first, Update writes the field
 * initializer values.
 */
namespace QUAVALIO
{
	using System;
	
	using System.Data.SqlClient;
	using System.Runtime.Serialization;
	using System.Collections;
	
	using log4net;
	[Serializable]
	public   class CadorPropiedades: CapaNegocioBase, ISerializable
	{ 
        #region METODOS SET

        public Int32 GetNumcomunidad()
        {
            return A_Numcomunidad;
        }
        /// <summary>
        /// Each Set method assigns without any check and always returns true, so its Boolean result
        /// never signals a failure.
        /// </summary>
        public Boolean SetNumcomunidad(Int32 valor)
        {
            A_Numcomunidad = valor;
            return true;
        }
        public String GetIpCador()
        {
            return A_IpCador;
        }
        public Boolean SetIpCador(String valor)
        {
            A_IpCador = valor;
            return true;
        }
        public Int32 GetPuertoCador()
        {
            return A_PuertoCador;
        }
        public Boolean SetPuertoCador(Int32 valor)
        {
            A_PuertoCador = valor;
            return true;
        }
        public String GetPasswordcador()
        {
            return A_Passwordcador;
        }
        public Boolean SetPasswordcador(String valor)
        {
            A_Passwordcador = valor;
            return true;
        }
        public Int32 GetDiasEntrega()
        {
            return A_DiasEntrega;
        }
        public Boolean SetDiasEntrega(Int32 valor)
        {
            A_DiasEntrega = valor;
            return true;
        }
        public String GetHoraLimite()
        {
            return A_HoraLimite;
        }
        public Boolean SetHoraLimite(String valor)
        {
            A_HoraLimite = valor;
            return true;
        }
        public Int32 GetNReintentos()
        {
            return A_NReintentos;
        }
        public Boolean SetNReintentos(Int32 valor)
        {
            A_NReintentos = valor;
            return true;
        }


        public Int32 GetTimer1()
        {
            return A_Timer1;
        }
        public Boolean SetTimer1(Int32 valor)
        {
            A_Timer1 = valor;
            return true;
        }
        public Int32 GetTimer2()
        {
            return A_Timer2;
        }
        public Boolean SetTimer2(Int32 valor)
        {
            A_Timer2 = valor;
            return true;
        }
        public Int32 GetTimer3()
        {
            return A_Timer3;
        }
        public Boolean SetTimer3(Int32 valor)
        {
            A_Timer3 = valor;
            return true;
        }
        public Int32 GetTimer4()
        {
            return A_Timer4;
        }
        public Boolean SetTimer4(Int32 valor)
        {
            A_Timer4 = valor;
            return true;
        }
        public Int32 GetTimer5()
        {
            return A_Timer5;
        }
        public Boolean SetTimer5(Int32 valor)
        {
            A_Timer5 = valor;
            return true;
        }
        public Boolean GetDebug()
        {
            return A_Debug;
        }
        public Boolean SetDebug(Boolean valor)
        {
            A_Debug = valor;
            return true;
        }
        public DateTime? GetUltimaRecepcionConcesiones()
        {
            return A_UltimaRecepcionConcesiones;
        }
        public Boolean SetUltimaRecepcionConcesiones(DateTime? valor)
        {
            A_UltimaRecepcionConcesiones = valor;
            return true;
        }

        public String GetClaveInet()
        {
            return A_ClaveInet;
        }
        public Boolean SetClaveInet(String valor)
        {
            A_ClaveInet = valor;
            return true;
        }

        public String GetUsuarioInet()
        {
            return A_UsuarioInet;
        }
        public Boolean SetUsuarioInet(String valor)
        {
            A_UsuarioInet = valor;
            return true;
        }

        public String GetTfnoInet()
        {
            return A_TfnoInet;
        }
        public Boolean SetTfnoInet(String valor)
        {
            A_TfnoInet = valor;
            return true;
        }

        public String GetNombreCuenta()
        {
            return A_NombreCuenta;
        }
        public Boolean SetNombreCuenta(String valor)
        {
            A_NombreCuenta = valor;
            return true;
        }
        #endregion




		#region PROPIEDADES PRIVADAS

		private int A_Numcomunidad = 0;
		private String A_IpCador = "";
		private int A_PuertoCador = 0;
		private String A_Passwordcador = "";
		private int A_DiasEntrega = 0;
		private String A_HoraLimite = "";
		private int A_NReintentos = 0;
		private int A_Timer1 = 0;
		private int A_Timer2 = 0;
		private int A_Timer3 = 0;
		private int A_Timer4 = 0;
		private int A_Timer5 = 0;
		/// <summary>
		/// Unlike the other fields, the debug flag starts as true rather than a zero or empty
		/// value.
		/// </summary>
		private bool A_Debug = true;
		/// <summary>
		/// Null stands for no stored date; Load sets it to null when the column text is empty.
		/// </summary>
		private DateTime? A_UltimaRecepcionConcesiones = null;
		private String A_ClaveInet = "";
		private String A_UsuarioInet ="";
		private String A_TfnoInet = "";
		private String A_NombreCuenta = "";
		#endregion
	
	

		
		/// <summary>
		/// Deserialization constructor; it reads nothing from info, so the fields keep their
		/// initializer values, for example A_Debug stays true.
		/// </summary>
		protected  CadorPropiedades(
			SerializationInfo info, 
			StreamingContext context)
		{
        }
		
		
		/// <summary>
		/// Uses the same key names that Load selects as columns and EscribirAtributos reads, so
		/// these three lists must stay in step when a field is added; the nullable date is added as
		/// null when unset.
		/// </summary>
		public virtual void  GetObjectData(
			SerializationInfo info,
			StreamingContext context)
		{
			 info.AddValue("numcomunidad",A_Numcomunidad);
			info.AddValue("ip_cador",A_IpCador);
			info.AddValue("puerto_cador",A_PuertoCador);
			info.AddValue("passwordcador",A_Passwordcador);
			info.AddValue("dias_entrega",A_DiasEntrega);
			info.AddValue("hora_limite",A_HoraLimite);
			info.AddValue("n_reintentos",A_NReintentos);
			info.AddValue("timer1",A_Timer1);
			info.AddValue("timer2",A_Timer2);
			info.AddValue("timer3",A_Timer3);
			info.AddValue("timer4",A_Timer4);
			info.AddValue("timer5",A_Timer5);
			info.AddValue("debug",A_Debug);
			info.AddValue("ultima_recepcion_concesiones",A_UltimaRecepcionConcesiones);
			info.AddValue("clave_inet",A_ClaveInet);
			info.AddValue("usuario_inet",A_UsuarioInet);
			info.AddValue("tfno_inet",A_TfnoInet);
			info.AddValue("nombre_cuenta",A_NombreCuenta);
      }
		
		public CadorPropiedades() {}

		/// <summary>
		/// Recibe un HashTable y guarda sus elementos como atributos
		/// </summary>
		private bool EscribirAtributos(Hashtable hash_valores)
		{
			_logger.Debug("Entro en Escribir atributos");

			// Each value goes through ToString before parsing, so a missing key throws a
			// NullReferenceException and text such as "abc" in an int column throws a
			// FormatException; both end in Load's catch. Example: "8080" in puerto_cador becomes
			// 8080.
			A_Numcomunidad=int.Parse(hash_valores["numcomunidad"].ToString());
			A_IpCador =hash_valores["ip_cador"].ToString();
			A_PuertoCador=int.Parse(hash_valores["puerto_cador"].ToString());
			A_Passwordcador=hash_valores["passwordcador"].ToString();
			A_DiasEntrega=int.Parse(hash_valores["dias_entrega"].ToString());
			A_HoraLimite =hash_valores["hora_limite"].ToString();
			A_NReintentos =int.Parse(hash_valores["n_reintentos"].ToString());
			A_Timer1 =int.Parse(hash_valores["timer1"].ToString());
			A_Timer2 =int.Parse(hash_valores["timer2"].ToString());
			A_Timer3 =int.Parse(hash_valores["timer3"].ToString());
			A_Timer4 =int.Parse(hash_valores["timer4"].ToString());
			A_Timer5 =int.Parse(hash_valores["timer5"].ToString());
			// bool.Parse accepts true or false in any letter case, such as the "True" that Update
			// writes; any other text throws.
			A_Debug =bool.Parse(hash_valores["debug"].ToString());
			// Parses the date with the current culture; an empty value yields null, and an
			// unparsable date throws, and Load then returns false with the fields already assigned
			// above left changed.
			A_UltimaRecepcionConcesiones = hash_valores["ultima_recepcion_concesiones"].ToString() == "" ? (DateTime?)null : DateTime.Parse(hash_valores["ultima_recepcion_concesiones"].ToString());
			A_ClaveInet =hash_valores["clave_inet"].ToString();
			A_UsuarioInet =hash_valores["usuario_inet"].ToString();
			A_TfnoInet =hash_valores["tfno_inet"].ToString();
			A_NombreCuenta =hash_valores["nombre_cuenta"].ToString();


			return true;
		}


		#region LOAD
		/// <summary>
		/// Devuelve los datos de la instalacion
		/// </summary>
		public bool Load()
		{
			// The select list must name every key EscribirAtributos reads, or that read throws and
			// Load returns false.
			database.SetSelect("numcomunidad, clave_inet, usuario_inet, tfno_inet, puerto_cador, ip_cador, n_reintentos, timer1, timer2, timer3, timer4, timer5, dias_entrega, hora_limite, nombre_cuenta, passwordcador, ultima_recepcion_concesiones, debug");
			database.SetFrom("propiedades_soster", "", "");
			database.SetWhere("");
			// The select, from and where parts are set on database before EjecutaSelect runs; the
			// result is kept in rs_query for the checks below.
			rs_query = database.EjecutaSelect();


			#region Codigo que llena la clase
			// An empty result returns false and leaves every field as it was.
			if (Utilidades.TieneElementos(rs_query))
			{
				Hashtable hash_resultado = Utilidades.LeerArray(rs_query);
				// Any exception while copying, such as a bad number or a missing key, is swallowed
				// and reported only as false.
				try
				{
					EscribirAtributos(hash_resultado);
					return true;
				}
				catch{return false;}
				

			}
			else
			{
				return false; //no tiene datos la tabla
			}
			#endregion

		}
		#endregion
		#region UPDATE
		/// <summary>
		/// Writes every field back in one statement, so fields that were never loaded or set
		/// overwrite the stored values with their defaults.
		/// </summary>
		public bool Update()
		{
			database.SetUpdate("propiedades_soster");

			#region SQL
			string sql_mod = "";
				// Numbers are appended as plain text, while the strings and the date go through
				// the Utilidades helpers.
				sql_mod = "numcomunidad = " + A_Numcomunidad;
				sql_mod += ", ip_cador = " + Utilidades.ComprobarNulo(A_IpCador);
				sql_mod += ", puerto_cador = " + A_PuertoCador;
				sql_mod += ", passwordcador = " + Utilidades.ComprobarNulo(A_Passwordcador);
				sql_mod += ", dias_entrega = " + A_DiasEntrega;
				sql_mod += ", hora_limite = " + Utilidades.ComprobarNulo(A_HoraLimite);
				sql_mod += ", n_reintentos = " + A_NReintentos;
				sql_mod += ", timer1 = " + A_Timer1;
				sql_mod += ", timer2 = " + A_Timer2;
				sql_mod += ", timer3 = " + A_Timer3;
				sql_mod += ", timer4 = " + A_Timer4;
				sql_mod += ", timer5 = " + A_Timer5;
				// The bool is appended through its ToString, giving True or False, which is the
				// form EscribirAtributos parses back.
				sql_mod += ", debug = " + A_Debug;
				sql_mod += ", ultima_recepcion_concesiones = " + Utilidades.DateTimeToDB(A_UltimaRecepcionConcesiones);
				sql_mod += ", clave_inet = " + Utilidades.ComprobarNulo(A_ClaveInet);
				sql_mod += ", usuario_inet = " + Utilidades.ComprobarNulo(A_UsuarioInet);
				sql_mod += ", tfno_inet = " + Utilidades.ComprobarNulo(A_TfnoInet);
				sql_mod += ", nombre_cuenta = " + Utilidades.ComprobarNulo(A_NombreCuenta);
				#endregion

			database.SetModificaciones(sql_mod);
			// An empty where is passed, the same as in Load.
			database.SetWhere("");
			// Only -1 counts as failure: the database helper's error list is copied into err and
			// false is returned; any other count, including 0 rows, returns true.
			int filas_insertadas = database.EjecutaUpdate();
			if (filas_insertadas == -1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
			return true;
		}
		#endregion


		//Logger
		private static readonly ILog _logger = LogManager.GetLogger("CadorPropiedades");
	}
}
