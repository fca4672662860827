/*
 * Represents one row of the bases_comunidad table, keeping its id, community id, community name,
 * exercise, description and database name as strings. Lookups, loads and inserts go through the
 * inherited query builder bases, and errors are collected in the inherited err object.
 * ExisteBaseByWhere stores its result in rs_query, and LoadBase(string) reads that stored result.
 * SeleccionarBase hands a name to the Configuracion singleton and does not touch the row fields.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;



namespace QUAVALIO 
{
	[Serializable]
	public class Base:CapaNegocioBase, ISerializable
	{
		//Id comunidad, ejercicio, descripcion, nombrebd
		private string A_Id						=	"";
		private string A_Id_comunidad			=	"";
        private string A_Nombre_comunidad       =   "";
        private string A_Ejercicio				=	"";
		private string A_Descripcion			=	"";
		private string A_Nombrebd				=	"";


        #region Implementacion Interfaz ISerializable
        protected Base(SerializationInfo info, StreamingContext context)
		{
		}
		
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Writes the six fields and the err object under fixed keys; the protected constructor
			// reads none of them back.
			info.AddValue("Id",				A_Id);
			info.AddValue("Id_comunidad",	A_Id_comunidad);
            info.AddValue("Nombre_comunidad", A_Nombre_comunidad);
            info.AddValue("Ejercicio",		A_Ejercicio);
			info.AddValue("Descripcion",	A_Descripcion);
			info.AddValue("Nombrebd",		A_Nombrebd);
			info.AddValue("Error",			err);
		}
		#endregion

        public Base():base()
		{
        }

        #region Definicion de Get y Set Campo
        public bool		SetId(string id) { A_Id = id; return true; }
        public string	GetId() { return A_Id; }
        public bool		SetIdComunidad(string idComunidad) { A_Id_comunidad = idComunidad; return true; }
        public string	GetIdComunidad() { return A_Id_comunidad; }
        public bool SetNombreComunidad(string nombreCom) { A_Nombre_comunidad = nombreCom; return true; }
        public string GetNombreComunidad() { return A_Nombre_comunidad; }
        public bool		SetEjercicio(string ejercicio) { A_Ejercicio = ejercicio; return true; }
        public string	GetEjercicio() { return A_Ejercicio; }
		public bool		SetDescripcion(string descripcion) { A_Descripcion = descripcion; return true; }
		public string	GetDescripcion() { return A_Descripcion; }
		public bool		SetNombreBd(string nombreBD) { A_Nombrebd = nombreBD; return true; }
		public string	GetNombreBd() { return A_Nombrebd; }
		#endregion
		
		
		#region Consultas 
		/// <summary>
		/// Runs SELECT * on bases_comunidad with the caller's condition inserted unescaped, so
		/// callers must escape values themselves. The result is kept in rs_query and query errors
		/// are copied into err.
		/// </summary>
		public bool ExisteBaseByWhere(string where) {
			bases.SetSelect("*");
			bases.SetFrom("bases_comunidad","","");			
			bases.SetWhere(where);
			rs_query = bases.EjecutaSelect();
			
			err.AddListaErrores(bases.GetError().GetLista());
			
			return Utilidades.TieneElementos(rs_query);
		}
		
		public bool ExisteBase(string id) {			
            // Escapes the id in both parts of the condition, so O'Neil becomes O''Neil. The row
            // matches either on id or on the condition built over the nombre column.
            return ExisteBaseByWhere("id = '" + EscaparSql(id) + "' or " + Utilidades.GenerarWhereMayMin(EscaparSql(id), "nombre"));
		}
		
		public bool LoadBase(string id) {
			// This check must run first because it fills rs_query, which the load on the other
			// branch reads; on failure the fields keep their old values.
			if (!ExisteBase(id)) {
				err.SetCodigo("Base-LoadBaseDeDatos-1");
				return false;
			}
			else {
				err.AddListaErrores(bases.GetError().GetLista());				
				return LoadBase(Utilidades.LeerArray(rs_query));
			}			
		}
		#endregion

		
		public void CleanBase() {
            A_Id				= "";
			A_Id_comunidad		= "";
			A_Nombre_comunidad  = "";
			A_Ejercicio			= "";
			A_Descripcion		= "";
			A_Nombrebd			= "";
			err.Clean();
		}
		
		public bool LoadBase(Hashtable datos) {
			// CleanBase also clears err, so errors copied in by LoadBase(string) are dropped. Each
			// key must exist, because a missing key gives null and ToString then throws.
			CleanBase();
			A_Id				= datos["id"].ToString();
			A_Id_comunidad		= datos["id_comunidad"].ToString();
			A_Nombre_comunidad  = datos["nombre"].ToString();
			A_Ejercicio			= datos["ejercicio"].ToString();
			A_Descripcion		= datos["descripcion"].ToString();
			A_Nombrebd			= datos["nombrebd"].ToString();
			return true;
		}
		

		/// <summary>
		/// Returns exactly what Configuracion.SetBaseDeDatos reports.
		/// </summary>
		public bool SeleccionarBase(string Nombre) {

			Configuracion config = Configuracion.Instance;

			if(config.SetBaseDeDatos(Nombre))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		#region transacciones de Alta, Baja o Modificaci&oacute;n de registros

		public bool InsertBaseComunidad() 
		{
			// Uniqueness is checked only on nombrebd, so two rows with the same community and
			// exercise but different database names both insert.
			string where	= "nombrebd ='" + EscaparSql(A_Nombrebd) + "'";
			bool resultado	= !ExisteBaseByWhere(where);
			
			if (!resultado) {

                err.SetCodigo("Base-InsertBaseComunidad-1");

                return false;
			}
			
			bases.SetInsert("bases_comunidad");
			bases.SetInsertCampos("id_comunidad, ejercicio, descripcion, nombrebd");
			// A_Id is not part of the insert, and every value is quoted and escaped.
			string valores  = "'"+ EscaparSql(A_Id_comunidad.ToString())+"','"+EscaparSql(A_Ejercicio) + "'";
			valores = valores +",'"+EscaparSql(A_Descripcion)+"','"+EscaparSql(A_Nombrebd)+"'";
			bases.SetInsertValores(valores);
			int a = bases.EjecutaInsert();
						
			// The builder reports a failed insert as -1.
			resultado	= (a != -1);
			
			if (!resultado) {
				err.AddListaErrores(database.GetError().GetLista());
                err.SetCodigo("Base-InsertBaseComunidad-2");				
				return false;
			}
			
			return true;
		}
		#endregion

		/// <summary>
		/// Turns null into an empty string and doubles each single quote, so a'b becomes a''b.
		/// </summary>
		private static string EscaparSql(string valor) {
			return (valor ?? "").Replace("'", "''");
		}
			}
}
