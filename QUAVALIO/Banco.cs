/*
 * Represents a bank record with a name, an entity code and a BIC, and keeps it in the "banco"
 * table through the inherited database object. Field size limits are read once from Banco_conf.xml
 * and checked by the setters. Failures are recorded as codes on the inherited err object rather
 * than thrown. Lookups leave their rows in rs_query, and LoadBanco(string) reads those rows right
 * after the lookup runs.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
namespace QUAVALIO
{
	[Serializable]
	public class Banco : CapaNegocioBase,ISerializable
	{		
		#region Variables_de_instancias
		/// <summary>
		/// The static flag makes the XML read happen once for all instances. If a variable is
		/// missing, its size stays null and the matching setter rejects every value.
		/// </summary>
		private static int? A_Nombre_Tamanyo;private static int? A_Entidad_Tamanyo;private static bool check_init=false;private void InitParameters() { if (!check_init){ A_Nombre_Tamanyo = Utilidades.GetVariableXml("Banco_conf.xml","Nombre","tamanyo");A_Entidad_Tamanyo = Utilidades.GetVariableXml("Banco_conf.xml","Entidad","tamanyo");check_init = true;} }
		private string A_Nombre = "";
		private string A_Entidad = "";
		private string A_Bic = "";
		#endregion
		
		#region Atributos
		private ArrayList lista_numeros = new ArrayList();
		#endregion
		
		#region Serializacion
		/// <summary>
		/// Chaining to this() runs InitParameters and fills the digit list before the fields are
		/// restored. The "Error" entry written by GetObjectData is not read back here.
		/// </summary>
		protected Banco(SerializationInfo info, StreamingContext context):this()
		{
			A_Nombre = info.GetString("Nombre");
			A_Entidad = info.GetString("Entidad");
			A_Bic = info.GetString("Bic");
		}
		
		public virtual void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Nombre", A_Nombre);
			info.AddValue("Entidad", A_Entidad);
			info.AddValue("Bic", A_Bic);
			info.AddValue("Error", err);
		}
		#endregion
		
		#region Setters&Getters

		public bool SetNombre(string Nombre)
		{
			// When no size is configured, HasValue is false and the name is rejected with
			// Banco-SetNombre-1.
			if((Nombre.Length <= A_Nombre_Tamanyo.GetValueOrDefault()) && (A_Nombre_Tamanyo.HasValue))
			{
				A_Nombre = Nombre;
				return true;
			}
			else
			{
				this.err.SetCodigo("Banco-SetNombre-1");
				return false;
			}
		}
		public string GetNombre()
		{
			return A_Nombre;
		}

		/// <summary>
		/// The entity must pass the digit check against lista_numeros and have exactly the
		/// configured length. For example, with a size of 4, "0049" is accepted and "049" fails
		/// with Banco-SetEntidad-2.
		/// </summary>
		public bool SetEntidad(string Entidad)
		{
			if(Utilidades.ContieneCaracterDistinto(lista_numeros, Entidad))
			{
				this.err.SetCodigo("Banco-SetEntidad-1");
				return false;
			}else
			{
				// Comparing a length with a null int? yields false, so an unconfigured size always
				// rejects the entity.
				if((Entidad.Length == A_Entidad_Tamanyo) && (A_Entidad_Tamanyo != null))
				{
					A_Entidad = Entidad;
					return true;
				}
				else
				{
					this.err.SetCodigo("Banco-SetEntidad-2");
					return false;
				}
			}
		}
		public string GetEntidad()
		{
			return A_Entidad;
		}

		public bool SetBic(string Bic)
		{
			A_Bic = Bic;
			return true;
		}
		public string GetBic()
		{
			return A_Bic;
		}
		#endregion

		#region Constructor

		public Banco() : base() 
		{
			InitParameters();
			// The ten digit characters are the allowed set passed to the entity check.
			lista_numeros.Add('0');
			lista_numeros.Add('1');
			lista_numeros.Add('2');
			lista_numeros.Add('3');
			lista_numeros.Add('4');
			lista_numeros.Add('5');
			lista_numeros.Add('6');
			lista_numeros.Add('7');
			lista_numeros.Add('8');
			lista_numeros.Add('9');
		}
		
		

		#endregion
		/*escapa las comillas simples de un valor para insertarlo en una sentencia SQL*/
		private static string EscaparSql(string valor)
		{
			return valor == null ? valor : valor.Replace("'", "''");
		}
		
		/// <summary>
		/// The query result is kept in rs_query so that callers can read the matched row
		/// afterwards.
		/// </summary>
		private bool ExisteBancoByWhere(string where)
		{
			database.SetSelect("*");
			database.SetFrom("banco","","");
			database.SetWhere(where);

			rs_query = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			return Utilidades.TieneElementos(rs_query);
		}
		
		private bool ExisteBanco(string id)
		{
			// This matches a row whose id equals the value or whose name matches it, so passing a
			// bank name also finds the bank.
			return (ExisteBancoByWhere("id = '" + EscaparSql(id) + "' or " +  Utilidades.GenerarWhereMayMin(id, "nombre")));
		}
		
		private bool ExisteBancoByNombre(string nombre)
		{
			return ExisteBancoByWhere(Utilidades.GenerarWhereMayMin(nombre, "nombre"));
		}
		
		public bool LoadBanco(string id)
		{
			if(ExisteBanco(id))
			{
				/*comprobacion de errores*/
				err.AddListaErrores(database.GetError().GetLista());
				/*fin de la comprobacion*/
				/*llama a un analogo a este con un Hash como parametro*/
				return (LoadBanco(Utilidades.LeerArray(rs_query)));
			}
			else
			{
				err.SetCodigo("Banco-LoadBanco-1");
				return false;
			}
		}
		
		/// <summary>
		/// A_Bic is not reset here, but LoadBanco(Hashtable) overwrites it right after calling
		/// this.
		/// </summary>
		public void CleanBanco()
		{
			A_Nombre = "";
			A_Entidad = "";
			err.Clean();
		}
		
		public bool LoadBanco(Hashtable datos)
		{
			CleanBanco();
			A_Nombre = datos["nombre"].ToString();
			// The entity code is taken from the table's id column.
			A_Entidad = datos["id"].ToString(); 
			A_Bic = datos["bic"].ToString();
			
			return true;
		}
		
		
		
		public bool SaveBanco()	//El guardar no comprueba los datos a guardar
		{
			try{
					if((A_Entidad != "") && (A_Nombre != "")){
						// A new row is inserted only when no row matches the entity as an id or as
						// a name. Otherwise the existing row is updated, unless a different id
						// already uses the same name (Banco-SaveBanco-3).
						if(!ExisteBanco(A_Entidad)){
							database.SetInsert("banco");
							database.SetInsertCampos("id, nombre, bic");
							database.SetInsertValores("'" + EscaparSql(A_Entidad) + "','" + EscaparSql(A_Nombre) + "','" + EscaparSql(A_Bic) + "'");
							database.EjecutaInsert();
						}else{
						//Si existe otro con ese nombre no puede guardase
						if(!ExisteBancoByWhere("id <> '" + EscaparSql(A_Entidad) + "' and (" + Utilidades.GenerarWhereMayMin(A_Nombre, "nombre") + ")")){
							database.SetUpdate("banco");
							database.SetModificaciones("nombre= '" + EscaparSql(A_Nombre) + "', bic='" + EscaparSql(A_Bic) + "'");
							database.SetWhere("id = '" + EscaparSql(A_Entidad) + "'");
							database.EjecutaUpdate();
						}else{
							err.SetCodigo("Banco-SaveBanco-3");
							return false;
						}
						}
						/*Comprobando errores*/
						err.AddListaErrores(database.GetError().GetLista());
						/*Fin de la comprobacion*/
						
						return true;
					}else{
						// An empty entity or name stops the save with Banco-SaveBanco-1. Database
						// errors after a completed insert or update are appended to err, but the
						// method still returns true.
						this.err.SetCodigo("Banco-SaveBanco-1");
						return false;
					}
				} catch{
					this.err.SetCodigo("Banco-SaveBanco-2");
					return false;
				}
		}
		
	}
}
