/*
 * Maps a user's bank account to a row of the banco_usuario table, adding a Norma 19 code, a SEPA
 * mandate, its signing date and the owning user to the fields inherited from Cuenta. An account is
 * loaded by id, which runs a select and passes the row to the Hashtable overload that fills the
 * fields. Saving updates the row when A_Id is non-zero and inserts one when it is zero. A separate
 * table, banco_usuario_activo, marks which account is active; ActivarCuenta first removes the
 * user's other accounts from it. Every query goes through the shared inherited database builder,
 * which is given its clauses before each Ejecuta call, and failures are reported as false plus a
 * code and error list in err.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using log4net;

namespace QUAVALIO
{
	/// <summary>
	/// Descripcion; CodigoNorma, BancoUsuario custom
	/// </summary>
	[Serializable()]
	public class BancoUsuario : Cuenta, ISerializable
	{
		/// <summary>
		/// CODIGO Norma 19
		/// </summary>
		private string A_CodigoNorma19 = "";

		/// <summary>
		/// mandato SEPA
		/// </summary>
		private string A_MandatoSepa = "";

		/// <summary>
		/// Fecha de la firma del mandato 
		/// </summary>
		private DateTime A_Fecha_Firma_Mandato = DateTime.Now;

		/// <summary>
		/// Usuario asociado
		/// </summary>
		private int A_Usuario = 0;

		/// <summary>
		/// Logger de la clase
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("BancoUsuario");

		/// <summary>
		/// Constructor por defecto
		/// </summary>
		public BancoUsuario() : base()
		{
		}

		/// <summary>
		/// Constructor para serializar
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected BancoUsuario(SerializationInfo info, StreamingContext context) : base()
		{
		}

		/// <summary>
		/// Serializa los datos de objeto
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Inherited fields are written too. "Activa" is computed by querying
			// banco_usuario_activo, so serializing reaches the database; for an unsaved object
			// (A_Id 0) it is false and sets an error code in err.
			info.AddValue("Usuario", A_Usuario);
			info.AddValue("Sucursal", A_Sucursal);
			info.AddValue("BancoNombre", A_Objeto_Banco.GetNombre());
			info.AddValue("BancoEntidad", A_Objeto_Banco.GetEntidad());
			info.AddValue("Error", err);
			info.AddValue("Id", A_Id);
			info.AddValue("DigitoControl", A_DigitoControl);
			info.AddValue("CuentaCorriente", A_CuentaCorriente);
			info.AddValue("CodigoNorma19", A_CodigoNorma19);
			info.AddValue("Activa", GetActivaCuenta());
			info.AddValue("Iban", A_Iban);
			info.AddValue("MandatoSepa", A_MandatoSepa);
			info.AddValue("FechaFirmaMandato", A_Fecha_Firma_Mandato);
		}

		/// <summary>
		/// carga el bancoUsuario
		/// </summary>
		/// <param name="id"></param>
		public bool LoadBancoUsuario(int? id)
		{
			// Clearing first means a failed load leaves this class's fields at their defaults
			// rather than at the previous account's values.
			CleanBancoUsuario();

			if (id != null)
			{
				// The existence check comes first so a missing id gets its own code (-2) instead
				// of the Hashtable overload's -1; both queries reuse the database builder, each
				// setting select, from and where again.
				if (ExisteBancoUsuario(id))
				{
					database.SetSelect("banco_usuario.*");
					database.SetFrom("banco_usuario");
					database.SetWhere("id = " + id.ToString());
					ArrayList alBancoUsuario = database.EjecutaSelect();

					// The select result goes through Utilidades.LeerArray to the Hashtable
					// overload, which fills the fields.
					if (!LoadBancoUsuario(Utilidades.LeerArray(alBancoUsuario)))
					{
						// The Hashtable overload has already set code -1; this adds the database's
						// error list to it.
						err.AddListaErrores(database.GetError().GetLista());
						return false;
					}

					_logger.Info("Bien recuperado el Banco del Usuario");

					return true;
				}
				else
				{
					err.SetCodigo("BancoUsuario-LoadBancoUsuario-int?-2");
					_logger.Info("Error al recuperar Banco del Usuario - 2");
					return false;
				}
			}
			else
			{
				err.SetCodigo("BancoUsuario-LoadBancoUsuario-int?-3");
				_logger.Info("Error al recuperar Banco del ususario -3");
				return false; 
			}
		}

		/// <summary>
		/// Carga el usuario de la BBDD
		/// </summary>
		/// <param name="datos"></param>
		/// <returns></returns>
		public bool LoadBancoUsuario(Hashtable datos)
		{
			// A missing key yields null and its ToString throws, a non-int id throws on the cast,
			// and a bad date throws in Parse; all of these end in the catch.
			try
			{
				string idBanco = null;

				CleanBancoUsuario();
				A_CodigoNorma19 = datos["codigo_norma19"].ToString();
				A_CuentaCorriente = datos["cuenta_corriente"].ToString();
				A_DigitoControl = datos["digito_control"].ToString();
				A_Sucursal = datos["sucursal"].ToString();
				A_Iban = datos["iban"].ToString();
				// The id and id_usuario columns must arrive boxed as int; any other numeric type
				// or a string throws InvalidCastException.
				A_Id = (int)datos["id"];
				A_MandatoSepa = datos["mandatosepa"].ToString();
				// DateTime.Parse uses the current culture, so the stored text must match it.
				A_Fecha_Firma_Mandato = DateTime.Parse(datos["fecha_firma_mandato"].ToString());

				idBanco = datos["id_banco"].ToString();
				// The id_banco column is handed to the bank object, whose entity is later saved
				// back as id_banco.
				A_Objeto_Banco.LoadBanco(idBanco);

				A_Usuario = (int)datos["id_usuario"];

				_logger.Info("Recuperados todos los datos de Banco del usuario" );

				return true; 
			}
			catch
			{
				// The exception is discarded; fields assigned before the failing line keep their
				// new values.
				err.SetCodigo("BancoUsuario-LoadBancoUsuario-Hashtable-1");
				return false; 
			}
		}

		/// <summary>
		/// Recupera el Codigo de la norma 19
		/// </summary>
		/// <returns></returns>
		public string GetCodigoNorma19()
		{
			return A_CodigoNorma19;
		}

		/// <summary>
		/// recupera el usuario
		/// </summary>
		/// <returns></returns>
		public int? GetUsuario()
		{
			// The int converts to a non-null int?; an unset user reads as 0.
			return A_Usuario;
		}

		/// <summary>
		/// Recupera el mandato SEPA
		/// </summary>
		/// <returns></returns>
		public string GetMandatoSEPA()
		{
			return A_MandatoSepa;
		}

		/// <summary>
		/// Recupera la fecha de firma del mandato
		/// </summary>
		/// <returns></returns>
		public DateTime GetFechaFirmaMandato()
		{
			return A_Fecha_Firma_Mandato;
		}

		/// <summary>
		/// recupera el id
		/// </summary>
		/// <returns></returns>
		public int? GetId()
		{
			return A_Id;
		}

		/// <summary>
		/// salva el BancoUsuario
		/// </summary>
		/// <returns></returns>
		public bool SaveBancoUsuario()
		{
			int? Usuario = (int?)A_Usuario;

			string entidad = A_Objeto_Banco.GetEntidad();

			_logger.Debug("antes de comprobar if");
			_logger.Debug(this.A_CodigoNorma19 + " " +
				this.A_CuentaCorriente + " " +
				this.A_DigitoControl + " " +
				this.A_Sucursal + " " +
				entidad + " " + A_MandatoSepa + " "
				+ A_Fecha_Firma_Mandato
			);
			_logger.Debug(Usuario.ToString());

			// Every text field except the IBAN must be non-empty, and the bank entity must be
			// loaded; otherwise code -4 is set and nothing is written.
			if (this.A_CodigoNorma19.Length > 0
				&& this.A_CuentaCorriente.Length > 0
				&& this.A_DigitoControl.Length > 0
				&& this.A_Sucursal.Length > 0
				&& Usuario != null
				&& entidad.Length > 0
				&& this.A_MandatoSepa.Length > 0
			)
			{

				// A_Id 0 means the account has never been stored, so it is inserted; a non-zero id
				// must already exist, otherwise code -2 is returned.
				if (A_Id != 0)
				{
					_logger.Debug("Comprobamos si ya esxiste");
					if (ExisteBancoUsuario(A_Id))
					{
						database.SetUpdate("banco_usuario");
						string sql;
						sql = "codigo_norma19 = " + Utilidades.ComprobarNulo(A_CodigoNorma19) + ", cuenta_corriente = ";
						sql = sql + Utilidades.ComprobarNulo(A_CuentaCorriente) + ", digito_control = " + Utilidades.ComprobarNulo(A_DigitoControl);
						sql = sql + ", id_banco = " + Utilidades.ComprobarNulo(entidad) + ", id_usuario = " + Utilidades.ComprobarClaveAjena(Usuario);
						sql = sql + ", sucursal = " + Utilidades.ComprobarNulo(A_Sucursal);
						sql = sql + ", iban = " + Utilidades.ComprobarNulo(A_Iban);
						sql = sql + ", mandatosepa = " + Utilidades.ComprobarNulo(A_MandatoSepa);
						// The date is written with ToShortDateString in quotes, so its format
						// follows the current culture.
						sql = sql + ", fecha_firma_mandato = '" + A_Fecha_Firma_Mandato.ToShortDateString()+"'";

						database.SetModificaciones(sql);
						database.SetWhere("id = " + A_Id);
						// The builder signals failure with -1.
						if (database.EjecutaUpdate() == -1)
						{
							err.AddListaErrores(database.GetError().GetLista());
							err.SetCodigo("BancoUsuario-SaveBancoUsuario-1");
							return false;
						}
					}
					else
					{
						err.SetCodigo("BancoUsuario-SaveBancoUsuario-2");
						return false;
					}
				}
				else
				{
					_logger.Debug("No existe es un insert");
					database.SetInsert("banco_usuario");
					database.SetInsertCampos("codigo_norma19 , cuenta_corriente, digito_control, id_banco, id_usuario, sucursal, iban, mandatosepa, fecha_firma_mandato");
					string valores;
					valores = Utilidades.ComprobarNulo(A_CodigoNorma19) + "," + Utilidades.ComprobarNulo(A_CuentaCorriente);
					valores = valores + "," + Utilidades.ComprobarNulo(A_DigitoControl) + "," + Utilidades.ComprobarNulo(entidad);
					valores = valores + "," + Utilidades.ComprobarClaveAjena(Usuario) + "," + Utilidades.ComprobarNulo(A_Sucursal);
					valores = valores + "," + Utilidades.ComprobarNulo(A_Iban);
					valores = valores + "," + Utilidades.ComprobarNulo(A_MandatoSepa)  + ",'"+A_Fecha_Firma_Mandato.ToShortDateString()+"'";

					_logger.Debug("sql "+valores);

					database.SetInsertValores(valores);
					
					_logger.Debug("Antes de Ejecuta Insert");

					// The value returned by EjecutaInsert is used as the new primary key, with -1
					// meaning failure.
					int p_pk = database.EjecutaInsert();
	
					if (p_pk == -1)
					{
						err.AddListaErrores(database.GetError().GetLista());
						err.SetCodigo("BancoUsuario-SaveBancoUsuario-1");
						return false;
					}

					// Storing the key makes a later SaveBancoUsuario call take the update path.
					A_Id = p_pk;
				}

				return true; 
			}
			else
			{
				_logger.Debug("BancoUsuario-SaveBancoUsuario-4");
				err.SetCodigo("BancoUsuario-SaveBancoUsuario-4");
				return false; 
			}
		}

		/// <summary>
		/// Elimina el BancoUsuario
		/// </summary>
		/// <returns></returns>
		public bool DeleteBancoUsuario()
		{
			// Only the banco_usuario row is removed; any row for this id in banco_usuario_activo
			// is left as it is.
			database.SetDelete("banco_usuario");
			database.SetWhere("id = " + A_Id.ToString());

			if (database.EjecutaDelete() == -1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				err.SetCodigo("BancoUsuario-DeleteBancoUsuario-1");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Establece el codgio norma 19
		/// </summary>
		/// <param name="p_CodigoNorma19_aux"></param>
		/// <returns></returns>
		public bool SetCodigoNorma19(string p_CodigoNorma19_aux)
		{
			int valorNorma19;
			// Parsing and reprinting normalises the code: "007" becomes "7" and " 42" becomes
			// "42". Text that is not an integer is rejected.
			if (!int.TryParse(p_CodigoNorma19_aux, out valorNorma19))
			{
				err.SetCodigo("BancoUsuario-SetCodigoNorma19-1");
				return false;
			}
			string p_CodigoNorma19 = valorNorma19.ToString();

			// "1234567890" parses, since it is below int.MaxValue, but gives ten digits and is
			// rejected; nine digits is the longest code accepted.
			if ((p_CodigoNorma19.Length > 9) || (Utilidades.ContieneCaracterDistinto(lista_numeros, p_CodigoNorma19)))
			{
				err.SetCodigo("BancoUsuario-SetCodigoNorma19-1");
				return false;
			}
			else
			{
				this.A_CodigoNorma19 = p_CodigoNorma19;
			}
			return true;
		}

		/// <summary>
		/// Establece el usuario propietario del banco
		/// </summary>
		/// <param name="p_Usuario"></param>
		/// <returns></returns>
		public bool SetUsuario(int? p_Usuario)
		{
			// A null user is stored as 0, the same value CleanBancoUsuario uses.
			if (p_Usuario != null)
			{
				A_Usuario = p_Usuario.Value;
			}
			else
			{
				A_Usuario = 0;
			}
			return true;
		}

		/// <summary>
		/// Establece el mandato SEPA
		/// </summary>
		/// <param name="mandatoSEPA"></param>
		/// <returns></returns>
		public bool SetMandatoSEPA(string mandatoSEPA)
		{
			// Accepted lengths are 1 to 35 characters; a null argument throws on Length.
			if ((mandatoSEPA.Length <= 0) || (mandatoSEPA.Length >= 36))
			{
				err.SetCodigo("BancoUsuario-SetMandatoSEPA-1");
				return false;
			}
			else
			{
				A_MandatoSepa = mandatoSEPA;
				return true;
			}
		}

		/// <summary>
		/// Establece la fecha de firma del mandato 
		/// </summary>
		/// <param name="fecha"></param>
		/// <returns></returns>
		public bool SetFechaFirmaMandato(DateTime fecha)
		{
			A_Fecha_Firma_Mandato = fecha;

			return true;
		}

		/// <summary>
		/// Comprueba si la cuenta del usuario esta activa
		/// </summary>
		/// <returns></returns>
		private bool GetActivaCuenta()
		{
			// An account without an id cannot be in the active table.
			if (A_Id == 0)
			{
				err.SetCodigo("BancoUsuario-GetActivarCuenta-1");
				return false;
			}
			database.SetSelect("id_banco_usuario");
			database.SetFrom("banco_usuario_activo");
			database.SetWhere("id_banco_usuario = " + A_Id.ToString());
			ArrayList alBancoUsuario = database.EjecutaSelect();
			// The database's error list is appended whether or not the select failed.
			err.AddListaErrores(database.GetError().GetLista());
			return Utilidades.TieneElementos(alBancoUsuario); 
		}

		/// <summary>
		/// Activo la cuenta seleccionada
		/// </summary>
		/// <returns></returns>
		public bool ActivarCuenta()
		{
			// Every account of the same user is removed from the active table first, so this one
			// becomes the user's only entry.
			if (DesactivarCuentas())
			{
				database.SetInsert("banco_usuario_activo");
				database.SetInsertCampos("id_banco_usuario");
				database.SetInsertValores(A_Id.ToString());
				// A failed insert returns false without setting a code in err.
				if (database.EjecutaInsert() == -1)
				{
					return false;
				}
				return true; 
			}
			else
			{
				err.AddListaErrores(database.GetError().GetLista());
				err.SetCodigo("BancoUsuario-ActivarCuenta-1");
				return false;
			}
		}

		/// <summary>
		/// Desactiva la cuenta
		/// </summary>
		/// <returns></returns>
		public bool DesactivarCuenta()
		{
			database.SetDelete("banco_usuario_activo");
			database.SetWhere("id_banco_usuario = '" + A_Id.ToString() + "'");
			if (database.EjecutaDelete() == -1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				err.SetCodigo("BancoUsuario-DesactivaCuenta-1");
				return false;
			}
			return true;
		}

		/// <summary>
		/// desactiva las cuentas
		/// </summary>
		/// <returns></returns>
		private bool DesactivarCuentas()
		{
			// Recuperamos las cuentas que tiene el usuario
			database.SetSelect("id");
			database.SetFrom("banco_usuario");
			// Looks up every account row belonging to A_Usuario, the user loaded or set on this
			// object.
			database.SetWhere("id_usuario = '" + Utilidades.ComprobarClaveAjena(A_Usuario) + "'");
			ArrayList alBancoCuenta = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());

			// Each account's active row is deleted in turn; the first failure stops the loop, and
			// deletions already made remain.
			foreach (Hashtable auxBancoCuenta in alBancoCuenta)
			{
				// Recorremos la listas para ver si alguna esta activada y desactivamos en
				database.SetDelete("banco_usuario_activo");
				database.SetWhere("id_banco_usuario = '" + auxBancoCuenta["id"] + "'");
				if (database.EjecutaDelete() == -1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					err.SetCodigo("BancoComunidad-DesactivarCuentas-1");
					return false;
				}
			}
			return true;
		}


		/// <summary>
		/// Recupera el ultimo codigo de la norma 19
		/// </summary>
		/// <returns></returns>
		public string UltimoCodigoNorma19()
		{
			// The code is cast to integer so the maximum is numeric: text ordering would rank
			// "900" above "1000".
			database.SetSelect("max(cast(codigo_norma19 as integer))");
			database.SetFrom("banco_usuario");
			ArrayList alBancoUsuario = database.EjecutaSelect();
			if (alBancoUsuario.Count > 0)
			{
				Hashtable htBancoUsuario = Utilidades.LeerArray(alBancoUsuario);
				// The hashtable key is the name the row reader gives to the max(cast(...)) column.
				string CodigoNorma19 = htBancoUsuario["max_cast_codigo_norma19_as_integer"].ToString();
				return CodigoNorma19;
			}
			else
			{
				// Returned only when the select gives back no rows.
				return "9000";
			}
		}

		/// <summary>
		/// Comprueba si el banco ya existe
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		private bool ExisteBancoUsuario(int? id)
		{
			database.SetSelect("id");
			database.SetFrom("banco_usuario");
			database.SetWhere("id = " + id.ToString());
			ArrayList alBancoUsuario = database.EjecutaSelect();
			if (alBancoUsuario.Count > 0)
			{
				return true; 
			}
			return false;
		}

		/// <summary>
		/// Only this class's fields are reset; inherited fields such as A_Id, A_Iban or A_Sucursal
		/// keep their values.
		/// </summary>
		private void CleanBancoUsuario()
		{
			A_CodigoNorma19 = "";
			A_Usuario = 0;
			A_MandatoSepa = "";
			A_Fecha_Firma_Mandato = DateTime.Now;
		}
	}
}
