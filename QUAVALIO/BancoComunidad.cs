/*
 * Keeps one bank account of a community in memory and mirrors it to the banco_comunidad table,
 * while a separate banco_comunidad_activo table records which accounts are active. Loading first
 * runs an existence query that leaves its rows in rs_query, then copies that result's columns into
 * the fields. Saving builds INSERT or UPDATE text on the inherited database query builder, which
 * every method shares by setting its select, from, where or update parts right before executing.
 * Database errors are appended to err after each call, and the principal flag is tied to
 * activation, because SetPrincipal only accepts an active account.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	/// <summary>
	/// Extends Cuenta, whose members (database, err, rs_query, A_Id, A_Sucursal and the other
	/// account fields) are used throughout without being declared here.
	/// </summary>
	[Serializable]
	public class BancoComunidad : Cuenta, ISerializable
	{

		// PROTECTED CTOR.
		protected BancoComunidad(SerializationInfo info, StreamingContext context)
		{
		}

		// Serializacion
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The community is stored as an object, but the accounting account and the bank only
			// as their string values. The active flag comes from GetActivaCuenta, which queries
			// the database, so it is recorded as true only for a positive A_Id with a row in
			// banco_comunidad_activo.
			info.AddValue("Ref_Comunidad", A_Objeto_Comunidad);
			info.AddValue("CuentaContable", A_Objeto_CuentaContable.GetCuentaContable());
			info.AddValue("Sucursal", A_Sucursal);
			info.AddValue("BancoNombre",A_Objeto_Banco.GetNombre());
			info.AddValue("BancoEntidad",A_Objeto_Banco.GetEntidad());
			info.AddValue("Error",err);
			info.AddValue("Id", A_Id);
			info.AddValue("DigitoControl", A_DigitoControl);
			info.AddValue("CuentaCorriente", A_CuentaCorriente);
			info.AddValue("Principal", A_Principal);
			info.AddValue("Activa", GetActivaCuenta());
			info.AddValue("Iban", A_Iban);
			info.AddValue("Sufijo", A_Sufijo);
		}

		#region Atributos
		/// <summary>
		/// Created in the public constructor and not reassigned elsewhere in this class, so Set and
		/// Load calls change its contents in place.
		/// </summary>
		private CuentaContable A_Objeto_CuentaContable;
		private Comunidad A_Objeto_Comunidad;
		// principal si/no
		private bool A_Principal;
		/// <summary>
		/// Defaults to "000" in the constructor and again in CleanBancoComunidad.
		/// </summary>
		private string A_Sufijo;
		#endregion

		#region Getters / Setters

		/* ***********************SUFIJO************************/
		public string GetSufijo()
		{
			return this.A_Sufijo;
		}
		/// <summary>
		/// Stores any string as given and returns true.
		/// </summary>
		public bool SetSufijo(String valor)
		{
			A_Sufijo=valor;
			return true;
		}

		/* CUENTA CONTABLE */
		public CuentaContable GetCuentaContable()
		{
			return (this.A_Objeto_CuentaContable);
		}
		/// <summary>
		/// Validation is done by CuentaContable; on rejection an error code is recorded and false
		/// returned.
		/// </summary>
		public bool SetCuentaContable(String cc)
		{
			if (!this.A_Objeto_CuentaContable.SetCuentaContable(cc))
			{
				err.SetCodigo("BancoComunidad-SetCuentaContable-1");
				return false;
			}
			else {
				return true;
			}
		}

		/* PRINCIPAL */
		public bool SetPrincipal(bool p_Principal)
		{
			// Only true is applied: passing false returns false without clearing A_Principal or
			// touching the database. For true, the account must have a row in
			// banco_comunidad_activo and QuitarPrincipales must succeed; the in-memory flag
			// changes only after that database update.
			if (p_Principal)
				if (GetActivaCuenta())
					if (QuitarPrincipales())
					{
						this.A_Principal=p_Principal;
						return (true);
					}
					else
					{
						this.err.SetCodigo("BancoComunidad-SetPrincipal-1");
						return false;
					}
				else
				{
					this.err.SetCodigo("BancoComunidad-SetPrincipal-2");
					return false;
				}
			else
				return (false);
		}
		public bool GetPrincipal()
		{
			return (this.A_Principal);
		}
		public bool SetComunidad(int? p_Comunidad)
		{
			// Loads into the existing Comunidad object; a null id is passed on to LoadComunidad as
			// is.
			if (A_Objeto_Comunidad.LoadComunidad(p_Comunidad))
			{
				return true;
			}
			else
			{
				err.SetCodigo("BancoComunidad-SetComunidad-1");
				return (false);
			}
		}
		private int? GetComunidadDB()
		{
			// No filter is set, so the id comes from whichever row Utilidades.LeerArray takes from
			// the whole comunidad table; the cast expects an int in that column.
			this.database.SetSelect("id");
			this.database.SetFrom("comunidad");
			Hashtable list=Utilidades.LeerArray(this.database.EjecutaSelect());
			return ((int?)(list["id"]));
		}
		public Comunidad GetComunidad()
		{
			// A null id on the contained Comunidad yields null plus an error code.
			if (A_Objeto_Comunidad.GetId()==null)
			{
				this.err.SetCodigo("BancoComunidad-GetComunidad-1");
				return (null);
			}else
				return (this.A_Objeto_Comunidad);
		}
		/// <summary>
		/// A null id is rejected and leaves A_Id unchanged.
		/// </summary>
		public bool SetId(int? p_Id)
		{
			if (p_Id!=null)
			{
				this.A_Id=(int)p_Id;
				return (true);
			}
			else
				return (false);
		}
		public int? GetId()
		{
			return (this.A_Id);
		}
		#endregion

		#region Ctos / Dtos

		/// <summary>
		/// Creates the three contained objects that the other methods dereference without null
		/// checks.
		/// </summary>
		public BancoComunidad()
		{
			A_Objeto_Comunidad = new Comunidad();
			A_Objeto_Banco = new Banco();
			A_Objeto_CuentaContable = new CuentaContable();
			A_Sufijo="000";
		}

		#endregion

		#region Metodos SELECT Cuenta CONTABLE COMUNIDAD
		/// <summary>
		/// Runs no query of its own: it reads the rows that the preceding ExisteBancoComunidad call
		/// left in rs_query, so it belongs right after a successful check.
		/// </summary>
		private bool LoadBancoComunidadByWhere(string where)
		{
			this.err.AddListaErrores(this.database.GetError().GetLista());
			LoadBancoComunidad(Utilidades.LeerArray(this.rs_query));
			return true;
		}
		/// <summary>
		/// Example: LoadBancoComunidad(7) runs SELECT * FROM banco_comunidad WHERE id = 7 and, if a
		/// row comes back, copies it into the fields.
		/// </summary>
		public bool LoadBancoComunidad(int? id)
		{
			if (id!=null)
				if (ExisteBancoComunidad(id))
					return (this.LoadBancoComunidadByWhere("id = "+id));
				else
				{
					this.err.SetCodigo("BancoComunidad-LoadBancoComunidad-int?-1");
					return (false);
				}
			else
			{
				this.err.SetCodigo("BancoComunidad-LoadBancoComunidad-int?-2");
				return (false);
			}
		}

		/// <summary>
		/// The bank matches either by name through GenerarWhereMayMin or by id_banco equal to the
		/// same text, joined to banco, plus an exact branch, control digit and account number. The
		/// first row's id is parsed, so callers run ExisteBancoComunidad with the same arguments
		/// first, as SaveBancoComunidad does.
		/// </summary>
		private int GetId(string banco, string sucursal, string dc, string ccc)
		{
			database.SetSelect("banco_comunidad.id");

			database.SetFrom("banco_comunidad, banco");

			database.SetWhere("((" + Utilidades.GenerarWhereMayMin(banco, "banco.nombre") + ") or banco_comunidad.id_banco = '" + Escapar(banco) + "') and banco.id = banco_comunidad.id_banco and banco_comunidad.sucursal = '" + Escapar(sucursal) + "' and banco_comunidad.digito_control = '" + Escapar(dc) + "' and banco_comunidad.cuenta_corriente = '" + Escapar(ccc) + "'");


			ArrayList al = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());

			Hashtable list = Utilidades.LeerArray(al);

			return (int.Parse(list["id"].ToString()));
		}

		/// <summary>
		/// The existence query selects banco_comunidad.*, so rs_query holds full rows that
		/// LoadBancoComunidad(Hashtable) can read.
		/// </summary>
		public bool LoadBancoComunidad(string banco, string sucursal, string dc, string ccc)
		{
			if (ExisteBancoComunidad(banco, sucursal, dc, ccc))
			{
				err.AddListaErrores(database.GetError().GetLista());
				LoadBancoComunidad(Utilidades.LeerArray(this.rs_query));
				return true;
			}
			else
			{
				err.SetCodigo("BancoComunidad-LoadBancoComunidad-string-string-string-string-1");
				return false;
			}
		}
		/// <summary>
		/// Clears everything first, err included, then reads each column by name; the bool and int
		/// casts need principal and id to be non-null.
		/// </summary>
		public bool LoadBancoComunidad(Hashtable datos)
		{
			CleanBancoComunidad();

			A_Objeto_CuentaContable.SetCuentaContable(datos["cuenta_contable"].ToString());
			A_CuentaCorriente=datos["cuenta_corriente"].ToString();
			A_DigitoControl = datos["digito_control"].ToString();
			A_Principal = ((bool) datos["principal"]);
			A_Sucursal = datos["sucursal"].ToString();
			A_Id = (int) datos["id"];
			A_Iban=datos["iban"].ToString();
			A_Sufijo = datos["sufijo"].ToString();

			// Compares the runtime type name with System.DBNull, so a NULL foreign key leaves the
			// cleaned Banco or Comunidad empty instead of loading it.
			if (datos["id_banco"].GetType().ToString()!="System.DBNull")
				A_Objeto_Banco.LoadBanco(datos["id_banco"].ToString());
			if (datos["id_comunidad"].GetType().ToString()!="System.DBNull")
				A_Objeto_Comunidad.LoadComunidad((int?) datos["id_comunidad"]);
			return (true);
		}

		/// <summary>
		/// Also clears err, which is why it runs at the start of each full load or save and at the
		/// end of a delete.
		/// </summary>
		private void CleanBancoComunidad()
		{
			A_Objeto_CuentaContable.CleanCuentaContable();
			A_CuentaCorriente="";
			A_DigitoControl="";
			A_Principal=false;
			A_Sucursal="";
			A_Id=0;
			A_Sufijo="000";
			A_Objeto_Banco.CleanBanco();
			A_Objeto_Comunidad.CleanComunidad();
			this.err.Clean();
		}

		private bool ExisteBancoComunidadByWhere(string where)
		{
			database.SetSelect("*");

			database.SetFrom("banco_comunidad");

			database.SetWhere(where);

			// The matched rows stay in rs_query, and the load methods read them from there.
			this.rs_query=database.EjecutaSelect();

			err.AddListaErrores(database.GetError().GetLista());
			return (Utilidades.TieneElementos(this.rs_query));
		}
		private bool ExisteBancoComunidad(int? id)
		{
			if (id!=null)
				return (ExisteBancoComunidadByWhere("id = "+id));
			else
			{
				this.err.SetCodigo("BancoComunidad-ExisteBancoComunidad-int?-1");
				return (false);
			}
		}
		private bool ExisteBancoComunidad(string banco, string sucursal, string dc, string ccc)
		{
			database.SetSelect("banco_comunidad.*");

			database.SetFrom("banco_comunidad, banco");

			database.SetWhere("((" + Utilidades.GenerarWhereMayMin(banco, "banco.nombre") + ") or banco_comunidad.id_banco = '" + Escapar(banco) + "') and banco.id = banco_comunidad.id_banco and banco_comunidad.sucursal = '" + Escapar(sucursal) + "' and banco_comunidad.digito_control = '" + Escapar(dc) + "' and banco_comunidad.cuenta_corriente = '" + Escapar(ccc) + "'");

			this.rs_query=database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			return (Utilidades.TieneElementos(rs_query));
		}

		/// <summary>
		/// True when any account of this object's bank entity is flagged principal, in any
		/// community; the query also overwrites rs_query.
		/// </summary>
		private bool ExistePrincipalFromBanco()
		{
			database.SetSelect("*");

			database.SetFrom("banco_comunidad");

			database.SetWhere("id_banco = '" + Escapar(A_Objeto_Banco.GetEntidad()) + "' and principal = true");

			this.rs_query=database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			return (Utilidades.TieneElementos(rs_query));
		}

		private bool QuitarPrincipales()
		{
			try
			{
				// Example: with A_Id 12 the SET clause is principal = (id = 12), which the
				// database evaluates per row, giving true for row 12 and false for the rest.
				string mod="principal = (id = " + A_Id + ")";

				// No WHERE is set here, so the update reaches every row of banco_comunidad: this
				// account's flag is stored as set and every other one cleared.
				database.SetUpdate("banco_comunidad");

				database.SetModificaciones(mod);

				if (database.EjecutaUpdate()==-1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					return (false);
				}
				return (true);
			}
			catch
			{
				err.SetCodigo("BancoComunidad-QuitarPrincipales-1");
				return (false);
			}
		}

		/// <summary>
		/// Deactivating only deletes the account's banco_comunidad_activo row; the banco_comunidad
		/// row and its principal flag stay as they are.
		/// </summary>
		public bool DesactivarCuenta()
		{
			database.SetDelete("banco_comunidad_activo");

			database.SetWhere("id_banco_comunidad = '" + A_Id.ToString() + "'");

			if (database.EjecutaDelete()==-1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				err.SetCodigo("BancoComunidad-DesactivaCuenta-1");
				return false;
			}
			return true;
		}
		/// <summary>
		/// Deletes the active marker of every account with the same bank entity, one DELETE per id,
		/// and stops at the first failure, so earlier deletes remain done.
		/// </summary>
		private bool DesactivarCuentas()
		{
			database.SetSelect("id");

			database.SetFrom("banco_comunidad");

			database.SetWhere("id_banco = '" + Escapar(this.A_Objeto_Banco.GetEntidad()) + "'");

			ArrayList cuentas = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());

			IEnumerator enu = cuentas.GetEnumerator();

			while (enu.MoveNext())
			{
				Hashtable cuenta = (Hashtable) enu.Current;
				database.SetDelete("banco_comunidad_activo");

				database.SetWhere("id_banco_comunidad = '" + cuenta["id"] + "'");

				if (database.EjecutaDelete()==-1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					err.SetCodigo("BancoComunidad-DesactivarCuentas-1");
					return false;
				}
			}
			return true;
		}

		private bool GetActivaCuenta()
		{
			// A_Id of zero or less counts as inactive and records an error code without querying.
			if (A_Id>0)
			{
			database.SetSelect("id_banco_comunidad");

			database.SetFrom("banco_comunidad_activo");

			database.SetWhere("id_banco_comunidad = " + A_Id);

			ArrayList al_cuentas_activas = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());

			return (Utilidades.TieneElementos(al_cuentas_activas));
			}
			else
			{
				err.SetCodigo("BancoComunidad-GetActivarCuenta-1");
				return false;
			}
		}

		public bool ActivarCuenta()
		{
			// If this bank already has a principal account, the principal flag is moved to this
			// one once its row is inserted as active, since only an active account can be principal.
			bool principalDelBanco = ExistePrincipalFromBanco();
			// Deactivation runs before the A_Id check, so with A_Id 0 the bank's active markers
			// are still removed before the method fails.
			if (DesactivarCuentas())
				if (A_Id==0)
				{
					this.err.SetCodigo("BancoComunidad-ActivarCuenta-1");
					return false;
				}
				else
				{
					if (ExisteBancoComunidad(A_Id))
					{
						database.SetInsert("banco_comunidad_activo");

						database.SetInsertCampos("id_banco_comunidad");

						database.SetInsertValores((A_Id).ToString());

						// Insert errors reach the caller only through err; the method still
						// returns true.
						database.EjecutaInsert();
						err.AddListaErrores(database.GetError().GetLista());
						if (principalDelBanco)
							SetPrincipal(true);
						return (true);
					}
					else
					{
						err.SetCodigo("BancoComunidad-ActivarCuenta-2");
						return (false);
					}
				}
			else
			{
				this.err.SetCodigo("BancoComunidad-ActivarCuenta-3");
				return false;
			}
		}
		public bool SaveBancoComunidad(string banco, string sucursal,
		                               string digitocontrol, string ccc,
		                               bool activa, string cuentacontable,
		                               string Iban,
									   string Sufijo)
		{
			// Shorter form that always passes principal as false.
			return (SaveBancoComunidad(banco,sucursal,digitocontrol,
			                           ccc,activa,false,cuentacontable,Iban,Sufijo));
		}
		public bool SaveBancoComunidad(string banco, string sucursal,
		                               string digitocontrol, string ccc,
		                               bool activa, bool principal,
		                               string cuentacontable,
		                               string Iban,
									   string Sufijo)
		{
			// Resets the object, then attaches the community returned by GetComunidadDB. Only
			// bank, branch, account number and control digit must be accepted; the accounting
			// account and IBAN results do not stop the save.
			CleanBancoComunidad();
			SetComunidad(GetComunidadDB());
			bool bol1, bol2, bol3, bol4, bol5, bol6;

			bol1 = SetBanco(banco);
			bol2 = SetSucursal(sucursal);
			bol3 = SetCuentaCorriente(ccc);
			bol4 = SetDigitoControl(digitocontrol);
			bol5 = SetCuentaContable(cuentacontable);
			bol6 = SetIban(Iban);
			SetSufijo(Sufijo);

			if (!(bol1 && bol2 && bol4 && bol3))
			{
				err.SetCodigo("BancoComunidad-SaveBancoComunidad--string-4-bool-2-string-1");
				return (false);
			}else
			{
				bool a = SaveBancoComunidad();
				bool c = true;
				if (activa) c = ActivarCuenta();
				// Runs after activation because SetPrincipal(true) needs an active account; with
				// activa false the flag is set only if the matched row was already active. Its
				// result does not change the return value.
				SetPrincipal(principal);
				if ((a == true) && (c == true))
				{
					return (true);
				}
				else
				{
					err.SetCodigo("BancoComunidad-SaveBancoComunidad--string-4-bool-2-string-2");
					return (false);
				}

			}
		}
		#endregion

		#region Metodos INSERT
		private string CompNulo(string dato)
		{
			return Utilidades.ComprobarNulo(dato);
		}

		private string CompClaveAjena(int? id)
		{
			return Utilidades.ComprobarClaveAjena(id);
		}

		/// <summary>
		/// Doubles each single quote so the text stays inside the quoted literal it is pasted into,
		/// e.g. d'Or becomes d''Or; null is returned as null.
		/// </summary>
		private string Escapar(string dato)
		{
			return dato == null ? null : dato.Replace("'", "''");
		}

		/// <summary>
		/// Requires a non-empty bank entity, branch, control digit and account number, and a
		/// community id. If a row with the same four values already exists, its id is adopted, so
		/// saving a duplicate updates that row rather than inserting a second one. Otherwise A_Id 0
		/// means insert, and any other id means update if that row exists.
		/// </summary>
		public bool SaveBancoComunidad()
		{
			try
			{
				if (A_Objeto_Banco.GetEntidad().Length>0 &&
				    	A_Sucursal.Length>0 && A_DigitoControl.Length>0 &&
				    	A_CuentaCorriente.Length>0 &&
				    	A_Objeto_Comunidad.GetId()!=null)
				{
					if (ExisteBancoComunidad(this.A_Objeto_Banco.GetEntidad(),this.A_Sucursal,
					                      this.A_DigitoControl,this.A_CuentaCorriente))
					{
						A_Id = GetId(this.A_Objeto_Banco.GetEntidad(),this.A_Sucursal,
						                      this.A_DigitoControl,this.A_CuentaCorriente);
					}

					if (A_Id==0)
					{
						//INSERT;
						int val;

						database.SetInsert("banco_comunidad");
						database.SetInsertCampos("cuenta_contable, cuenta_corriente, digito_control, id_banco, id_comunidad, principal, sucursal, iban, sufijo");
						// A_Principal is concatenated unquoted, so bool.ToString writes True or
						// False as a boolean literal; sufijo is quoted after escaping, and the
						// other values are formatted by CompNulo and CompClaveAjena.
						database.SetInsertValores(CompNulo(A_Objeto_CuentaContable.GetCuentaContable()) +
						                          "," + CompNulo(A_CuentaCorriente) +
						                          "," + CompNulo(A_DigitoControl) +
						                          "," + CompNulo(this.A_Objeto_Banco.GetEntidad()) +
						                          "," + CompClaveAjena(A_Objeto_Comunidad.GetId()) +
						                          "," + A_Principal +
						                          "," + CompNulo(A_Sucursal) +
						                          "," + CompNulo(A_Iban)
						                          +",'"+Escapar(A_Sufijo)+"'");

						// The insert's return value is taken as the new row id, with -1 signalling
						// failure.
						val = database.EjecutaInsert();

						if (val!=-1)
							A_Id = val;
						else
						{
							err.AddListaErrores(database.GetError().GetLista());
							return false;
						}
					}
					else
					{
						if(ExisteBancoComunidad(A_Id))
						{
							//UPDATE;

							database.SetUpdate("banco_comunidad");

							string mod =
								"cuenta_contable = " + CompNulo(A_Objeto_CuentaContable.GetCuentaContable()) +
								", cuenta_corriente = " + CompNulo(A_CuentaCorriente)+",";
							mod+="digito_control = " + CompNulo(A_DigitoControl) +
								", id_banco = " + CompNulo(this.A_Objeto_Banco.GetEntidad()) +
								", id_comunidad = " + CompClaveAjena(A_Objeto_Comunidad.GetId()) +
								", principal = " + A_Principal +
								", sucursal = " + CompNulo(A_Sucursal) +
								", iban = " + CompNulo(A_Iban) +
								", sufijo = '"+Escapar(A_Sufijo)+"'";

							database.SetModificaciones(mod);

							// Limits the update to this account's row.
							database.SetWhere("id = "+A_Id);

							int val;

							val = database.EjecutaUpdate();

							if (val==-1)
							{
								err.AddListaErrores(database.GetError().GetLista());
								return false;
							}
						}
						else
						{
							err.SetCodigo("BancoComunidad-SaveBancoComunidad-1");
							return false;
						}
					}
					return true;
				}
				else
				{
					err.SetCodigo("BancoComunidad-SaveBancoComunidad-2");
					return false;
				}
			}
			catch
			{
				// Any exception, such as a null text field reaching Length above, becomes this
				// error code.
				err.SetCodigo("BancoComunidad-SaveBancoComunidad-3");
				return false;
			}
		}
		#endregion

		#region Metodos DELETE
		/// <summary>
		/// Deletes the row and its active marker when A_Id is positive. If the account was
		/// principal, another account is made active and principal: one of the same bank entity, or
		/// else one found through the join with banco_comunidad_activo.
		/// </summary>
		public bool DeleteBancoComunidad()
		{
			if (A_Id>0)
			{
				database.SetDelete("banco_comunidad");

				database.SetWhere("id = "+A_Id);

				// Neither delete result is checked here; failures only show up in err, which
				// decides the return value at the end.
				database.EjecutaDelete();
				err.AddListaErrores(database.GetError().GetLista());

				database.SetDelete("banco_comunidad_activo");

				database.SetWhere("id_banco_comunidad = " +A_Id);

				database.EjecutaDelete();
				err.AddListaErrores(database.GetError().GetLista());
			}
			// Uses the in-memory flag, which still describes the row just deleted.
			if (GetPrincipal())
			{
				database.SetSelect("id");

				database.SetFrom("banco_comunidad");

				database.SetWhere("id_banco = '" + Escapar(this.A_Objeto_Banco.GetEntidad()) + "'");

				int? id = null;
				ArrayList al;
				al = database.EjecutaSelect();
				err.AddListaErrores(database.GetError().GetLista());

				if (al.Count>0)
				{
					Hashtable list = Utilidades.LeerArray(al);
					id = ((int?)(list["id"]));
				}
				else
				{
					database.SetSelect("id");

					database.SetFrom("banco_comunidad, banco_comunidad_activo", "INNER JOIN", "ON id = id_banco_comunidad");

					al = database.EjecutaSelect();
					err.AddListaErrores(database.GetError().GetLista());

					if (al.Count>0)
					{
						Hashtable list = Utilidades.LeerArray(al);
						id = ((int?)(list["id"]));
					}
				}

				if (id!=null)
				{
					database.SetSelect("id_banco_comunidad");

					database.SetFrom("banco_comunidad_activo");

					database.SetWhere("id_banco_comunidad = " + id);

					ArrayList al_cuentas_activas = database.EjecutaSelect();
					err.AddListaErrores(database.GetError().GetLista());

					// Activates the chosen account first if needed, matching SetPrincipal's rule
					// that only an active account is principal.
					if (al_cuentas_activas.Count==0)
					{
						database.SetInsert("banco_comunidad_activo");

						database.SetInsertCampos("id_banco_comunidad");

						database.SetInsertValores((id).ToString());

						database.EjecutaInsert();
						err.AddListaErrores(database.GetError().GetLista());
					}

					database.SetUpdate("banco_comunidad");
					database.SetModificaciones("principal = true");
					database.SetWhere("id = " + id);
					database.EjecutaUpdate();
					err.AddListaErrores(database.GetError().GetLista());
				}
			}

			// Resets this object, so A_Id is zero after the delete (err included); false when
			// any step above collected an error.
			bool correcto = err.GetLista().Count == 0;
			CleanBancoComunidad();

			return (correcto);
		}
		#endregion

	}
}
