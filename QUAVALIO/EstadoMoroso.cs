/*
 * Maps one row of the estado_moroso table to fields and moves it between those fields, the
 * database and serialization. The first construction reads the name length limit from an XML file
 * into static state. Setters stage values, SaveEstadoMoroso inserts or updates from them, and the
 * Load overloads check that the row exists, select it, then copy it in through the Hashtable
 * overload. Failures return false and leave a code or the database's errors in the inherited err
 * object.
 */
using System;
using QUAVALIO;
using log4net;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	[Serializable]
	public class EstadoMoroso : CapaNegocioBase, ISerializable
	{
		private int? A_Id = null;
		private string A_Nombre = "";
		private string A_Base_Doc = "";
		private double A_GastosDevolucion = 0;
		private int A_Recargo = 0;

		/// <summary>
		/// Filled by InitParameters. If the XML lookup yields null, every SetNombre call fails,
		/// because comparing a length with a null int? is false.
		/// </summary>
		private static  int? A_Nombre_Tamanyo = null;
		private static readonly ILog _logger = LogManager.GetLogger("EstadoMoroso");

		/// <summary>
		/// Static, so the XML file is read only on the first construction in the process, not once
		/// per instance.
		/// </summary>
		private static Boolean check_init = false;

		private void InitParameters(){
			if (!check_init) {
				A_Nombre_Tamanyo = Utilidades.GetVariableXml("EstadoMoroso_conf.xml","Nombre","tamanyo");
				check_init = true;
			}
		}

		public EstadoMoroso():base(){
			InitParameters();
		}

		//////////// Serialización ////////////

		protected EstadoMoroso(SerializationInfo info, StreamingContext context) {
		}

		/// <summary>
		/// Writes the five fields plus err under fixed keys.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("Id", A_Id);
           	info.AddValue("Nombre", A_Nombre);
			info.AddValue("BaseDoc", A_Base_Doc);
            info.AddValue("GastosDevolucion", A_GastosDevolucion);
            info.AddValue("Recargo", A_Recargo);
			info.AddValue("Error", err);
		}

		//////////// Funciones que trabajan con BD ////////////

        private Boolean ExisteEstadoMorosoByWhere(String where)
        {        
            database.SetSelect("id, nombre, texto_notificacion,gastosdevolucion,recargo");

            database.SetFrom("estado_moroso","","");

            database.SetWhere(where);

            return Utilidades.TieneElementos(database.EjecutaSelect());
        }

        private Boolean ExisteEstadoMoroso(String nombre)
        {
            // Lets GenerarWhereMayMin build the name condition, so the name is not concatenated
            // here.
            return ExisteEstadoMorosoByWhere(Utilidades.GenerarWhereMayMin(nombre, "nombre"));
        }

        private Boolean ExisteEstadoMoroso(int? id)
        {
            if (id != null)
            {
                return ExisteEstadoMorosoByWhere("id = '" + id + "'");
            }
            return false;
        }

		/// <summary>
		/// A new record is inserted only when A_Id is null and the name is not taken. Otherwise the
		/// code tries an update. For example, with A_Id null and an existing name, the else branch
		/// calls ExisteEstadoMoroso(null), gets false and fails with code -2.
		/// </summary>
		public Boolean SaveEstadoMoroso(){ 
			if ( A_Nombre.Length > 0) {
				if (A_Id == null && !ExisteEstadoMoroso(A_Nombre)) {
					database.SetInsert("estado_moroso");
					database.SetInsertCampos("nombre, texto_notificacion, gastosdevolucion, recargo");
					String valores = Utilidades.ComprobarNulo(A_Nombre) + ",'" + 
						(A_Base_Doc ?? "").Replace("'", "''") + "'," + Utilidades.ConvertirFloatDB(A_GastosDevolucion) + "," + A_Recargo;
					database.SetInsertValores(valores);                
					// EjecutaInsert returns the new id, or -1 on failure. A_Id is reset to null so
					// that a retry inserts again instead of updating id -1.
					A_Id = database.EjecutaInsert();
					if (A_Id == -1) {
						err.AddListaErrores(database.GetError().GetLista());
						A_Id = null;
						return false;
					}
				} 
				else {
					if (ExisteEstadoMoroso(A_Id)) {
						database.SetUpdate("estado_moroso");
						String modificaciones = "nombre = " + Utilidades.ComprobarNulo(A_Nombre) + 
							", texto_notificacion = '" + (A_Base_Doc ?? "").Replace("'", "''") + "', gastosdevolucion = " + Utilidades.ConvertirFloatDB(A_GastosDevolucion) + ", recargo = " + A_Recargo;
						database.SetModificaciones(modificaciones);
						database.SetWhere("id = " + A_Id);
						if (database.EjecutaUpdate() == -1) {
							err.AddListaErrores(database.GetError().GetLista()); 
							return false;
						}
					}
					else {
						err.SetCodigo("EstadoMoroso-SaveEstadoMoroso-2");
						return false;
					}
				}
				return true;
			} else {
				err.SetCodigo("EstadoMoroso-SaveEstadoMoroso-1");
				return false;
			}
		}

		/// <summary>
		/// Always returns true. Callers must look in err for database errors collected after the
		/// load.
		/// </summary>
		private Boolean LoadEstadoMorosoByWhere(String where)
        {
            database.SetSelect("id, nombre, texto_notificacion, gastosdevolucion, recargo");

            database.SetFrom("estado_moroso", "", "");

            database.SetWhere(where);

            LoadEstadoMoroso(Utilidades.LeerArray(database.EjecutaSelect()));
            err.AddListaErrores(database.GetError().GetLista());            
           
            return true;
        }

        public Boolean LoadEstadoMoroso(String nombre)
        {
            // The row is queried twice, once to check that it exists and once to load it.
            if (ExisteEstadoMoroso(nombre))
            {
                return LoadEstadoMorosoByWhere(Utilidades.GenerarWhereMayMin(nombre, "nombre"));
            }
            else
            {
                err.SetCodigo("EstadoMoroso-LoadEstadoMoroso-string-1");
                return false;                
            }
        }

		public Boolean LoadEstadoMoroso(int? id){
			if (id != null){
                if (ExisteEstadoMoroso(id))
                {
                    return LoadEstadoMorosoByWhere("id = " + id.ToString());
                }
                else
                {
					err.SetCodigo("EstadoMoroso-LoadEstadoMoroso-int?-1");
					return false;
				}
			}
			else {
				err.SetCodigo("EstadoMoroso-LoadEstadoMoroso-int?-2");
				return false;
			}
        }

		//////////// Funciones de escritura y lectura de variables ////////////

		public Boolean LoadEstadoMoroso(Hashtable datos){
			_logger.Debug("LOAD ESTADO MOROSO");         
			CleanEstadoMoroso();
           	A_Id = (int?)datos["id"];
           	A_Nombre = (string)datos["nombre"].ToString();
			_logger.Debug("DOC NOTIFICACION " + datos["texto_notificacion"].ToString());
			A_Base_Doc = (string)datos["texto_notificacion"].ToString();
			_logger.Debug("DOC NOTIFICACION ASIGNADO " + A_Base_Doc);
			// The numeric column comes back as a decimal, whose text Double.Parse reads in the same
			// culture it was written in.
			A_GastosDevolucion = Double.Parse ((string)datos["gastosdevolucion"].ToString());
			// A null column value throws a NullReferenceException when ToString is called, and
			// non-numeric text throws a FormatException.
			A_Recargo = Int32.Parse((string)datos["recargo"].ToString());
			return true;
		}

		public void CleanEstadoMoroso() {
			A_Id = null;
			A_Nombre = "";
			A_GastosDevolucion = 0;
			A_Recargo = 0;
			A_Base_Doc = "";
			// Also clears the collected error codes, not only the field values.
			err.Clean();
		}

		public Boolean SetId(int? id){
			A_Id = id;
			return true;
		}

		public int? GetId() { 
			return A_Id;
		}

		public Boolean SetNombre(string p_Nombre){
			// Example: with a limit of 50, a 50-character name is accepted and a 51-character one
			// is rejected.
			if (p_Nombre.Length <= A_Nombre_Tamanyo){
				A_Nombre = p_Nombre;
				return true;
			}
			else
			{
				err.SetCodigo("Sector-SetNombre-1");
				return false;
			}
		}

		public String GetNombre() {
			return A_Nombre;
		}

		public Boolean SetBaseDoc(string p_Nombre){
			A_Base_Doc = p_Nombre;		
			return true;
		}
		
		public String GetBaseDoc() {
			return A_Base_Doc;
		}

        public Boolean SetRecargo(int recargo)
        {
            A_Recargo = recargo;
            return true;
        }

        public int GetRecargo()
        {
            return A_Recargo;
        }

        /// <summary>
        /// The float argument is widened to the double field, so GetGastosDevolucion can return a
        /// value like 0.1f as 0.100000001490116.
        /// </summary>
        public Boolean SetGastosDevolucion(float gastos)
        {
            A_GastosDevolucion = gastos;
            return true;
        }

        public Double GetGastosDevolucion()
        {
            return A_GastosDevolucion;
        }
	}
}
