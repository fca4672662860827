using System.Collections;
using System.Runtime.Serialization;


namespace QUAVALIO
{
	[System.Serializable]
	public class Provincia: CapaNegocioBase, ISerializable
	{
		#region Atributos
		//copiar en el metodo CleanProvincia
        private const int filas_seleccionadas = 1;
		private int? A_id = null;
		private string A_nombre = "";

		/// <summary>
		/// Static, so the configured sizes are shared by all instances and read only once per
		/// process.
		/// </summary>
		private static int? A_nombre_tamanyo = null;
		
		private string A_codCatastral = "";

		private static int? A_codCatastral_tamanyo = null;

		/// <summary>
		/// Set after the first constructor call, so later instances skip rereading the
		/// configuration file.
		/// </summary>
		private static bool check_init = false;

		#endregion Atributos				

		#region Métodos propios de la clase	
		/// <summary>
		/// Constructor
		/// </summary>
		public Provincia()
		{
			InitParameters();
		}

		/// <summary>
		/// Inicializa la clase con la información de la misma
		/// recogida del fichero configuración de la clase.
		/// </summary>
		private void InitParameters()
		{
			string nombre_clase= "Provincia_conf.xml";
			
			if( !check_init )
			{
				A_nombre_tamanyo = Utilidades.GetVariableXml(nombre_clase, "nombre", "tamanyo");
				A_codCatastral_tamanyo = Utilidades.GetVariableXml(nombre_clase, "codigo_catastral", "tamanyo");
				
				check_init= true;
			}// if( !check_init )
		}// InitParameters

		/// <summary> 
		/// Load a Provincia object  
		/// from the argumentos
		/// </summary>
		/// <param name="idProvincia">A value que sirve como criterio de búsqueda</param>
		/// <returns>true si el proceso termina bien</returns>
		public bool LoadProvincia(int idProvincia)
		{
			// Clearing first means a failed load leaves the object empty rather than holding
			// values from an earlier load.
			CleanProvincia();
			ArrayList lista_query;
			bool comprobacion= false;
			
			// Existe runs the same query as ConsultaBD, so the database is queried twice. Code 2
			// means no row was found; code 1 means the row could not be read or there was more
			// than one.
			comprobacion= this.Existe(idProvincia);
			
			if( !comprobacion)
			{
				err.SetCodigo("Provincia-LoadProvincia-int?-2");
				return false;
			}// if

			lista_query= ConsultaBD(idProvincia);
			
			comprobacion= SeleccionarFila(lista_query);

			if( !comprobacion)
			{
				err.SetCodigo("Provincia-LoadProvincia-int?-1");
				return false;
			}// if

			return true;			
		}// public bool LoadProvincia(int idProvincia)

		/// <summary> 
		/// Load a Provincia object  
		/// from the argumentos
		/// </summary>
		/// <param name="idProvincia">A value que sirve como criterio de búsqueda</param>
		/// <returns>true si el proceso termina bien</returns>
		public bool LoadProvincia(System.Nullable<int> idProvincia)
		{
			CleanProvincia();
			ArrayList lista_query;
			bool comprobacion= false;
			
			// A null id is rejected with its own code 3 before any query runs.
			if( !idProvincia.HasValue)
			{
				err.SetCodigo("Provincia-LoadProvincia-int?-3");
				return false;
			}// if
			
			comprobacion= this.Existe(idProvincia);
			
			if( !comprobacion)
			{
				err.SetCodigo("Provincia-LoadProvincia-int?-2");
				return false;
			}// if

			lista_query= ConsultaBD(idProvincia);
			
			comprobacion= SeleccionarFila(lista_query);

			if( !comprobacion)
			{
				err.SetCodigo("Provincia-LoadProvincia-int?-1");
				return false;
			}// if

			return true;			
		}// public bool LoadProvincia(int? idProvincia)

		/// <summary> 
		/// Load a Provincia object  
		/// from the argumentos
		/// </summary>
		/// <param name="nombreProvincia">A value que sirve como criterio de búsqueda</param>
		/// <returns>true si el proceso termina bien</returns>
		public bool LoadProvincia(string nombreProvincia)
		{
			CleanProvincia();
			ArrayList lista_query;
			bool comprobacion= false;
			
			// The name lookup goes through Utilidades.GenerarWhereMayMin, so which names match
			// depends on the filter that helper builds.
			comprobacion= this.Existe(nombreProvincia);
			
			if( !comprobacion)
			{
				err.SetCodigo("Provincia-LoadProvincia-string-2");
				return false;
			}// if

			lista_query= ConsultaBD(nombreProvincia);
			
			comprobacion= SeleccionarFila(lista_query);

			if( !comprobacion)
			{
				err.SetCodigo("Provincia-LoadProvincia-string-1");
				return false;
			}// if

			return true;			
		}// public bool LoadProvincia(string nombreProvincia)

		/// <summary> 
		/// Load a Provincia object  
		/// from the argumentos
		/// </summary>
		/// <param name="hash_valores">Tabla hash con los valores a almacenar</param>
		/// <returns>true si el proceso termina bien</returns>
		public bool LoadProvincia(Hashtable hash_valores)
		{
			// The values are copied without checking them against the configured lengths that the
			// setters enforce.
			CleanProvincia();
			
			if( EscribirAtributos(hash_valores) )
				return true;
			
			err.SetCodigo("Provincia-LoadProvincia-Hashtable-1");
			return false;			
		}// public bool LoadProvincia(Hashtable hash_valores)
		
		/// <summary>
		/// Mira a ver si el lista_query es resultado va en una fila
		/// invocando a EscribirAtributos para escribir
		/// la información de cada atributo a partir del array
		/// </summary>
		/// <param name="lista_query">
		/// ArrayList de un solo nivel
		/// </param>
		/// <returns>
		/// true si el proceso acaba correctamente
		/// </returns>
		private bool SeleccionarFila(ArrayList lista_query)
		{
			try
			{
				// Exactly one row must come back; zero rows or several matching rows both make the
				// load fail.
				if( lista_query.Count== filas_seleccionadas)
				{
					// Utilidades.LeerArray turns that single row into a column-name to value table
					// for EscribirAtributos.
					Hashtable h_valores= Utilidades.LeerArray(lista_query);
					
					if( EscribirAtributos(h_valores) ) 
						return true;
					
					return false;
				}// if( count ...
				
				return false;
			}
			catch
			{
				return false;
			}
		}// SeleccionarFila(...)
		
		/// <summary>
		/// Escribe el valor de cada atributo a partir de un hashtable donde
		/// la clave se compone del nombre del atributo
		/// </summary>
		/// <param name="hash_valores">
		/// 	Tabla clave-valor donde la clave se compone del nombre del atributo
		/// </param>
		/// <returns>true si el proceso termina correctamente</returns>
		private bool EscribirAtributos(Hashtable hash_valores)
		{
			// The keys "id", "nombre" and "codigo_catastral" must be present and non-null;
			// otherwise ToString or int.Parse throws. Only SeleccionarFila catches that; the
			// Hashtable overload of LoadProvincia lets it propagate.
			A_id = int.Parse( hash_valores["id"].ToString());
			A_nombre = hash_valores["nombre"].ToString();
			A_codCatastral = hash_valores["codigo_catastral"].ToString();
			
			return true;
		}// EscribirAtributos
	
		// GET
		public System.Nullable<int> GetId()
		{
			return A_id;
		}// public int? GetId()

		// GET
		public string GetNombre()
		{
			return A_nombre;
		}// public string GetNombre()

		// GET
		public string GetCodCatastral()
		{
			return A_codCatastral;
		}// public string GetCodCatastral()

		/// <summary> 
		/// Graba en la BD el objeto
		/// </summary>		
		public bool SaveProvincia()
		{
			// Both name and cadastral code must be non-empty before anything is written; code 4
			// reports this.
			if (A_nombre.Length<= 0 || !(A_codCatastral.Length> 0))
			{
				err.SetCodigo("Provincia-SaveProvincia-4");
				return false;
			}// if

			// An id that is set but not found in the table fails with code 2 instead of falling
			// back to an insert. Only a null id leads to an insert.
			if( A_id != null)
			{
				if( Existe(A_id) )
				{
					if (Actualizar())
						return true;

					err.SetCodigo("Provincia-SaveProvincia-1");
					return false;
				}// if

				err.SetCodigo("Provincia-SaveProvincia-2");
				return false;
			}

			// The insert does not write the id column, and A_id stays null afterwards.
			if (Insertar())
				return true;

			err.SetCodigo("Provincia-SaveProvincia-3");
			return false;
		}// SaveProvincia()
		
		/// <summary>
		///  Studies if UPDATE throws a non-negative number
		/// </summary>		
		private bool Actualizar()
		{			
			database.SetUpdate("provincia");
			
			// Cadenas
			string modificaciones = "nombre = '" + A_nombre.Replace("'", "''") +
			"',codigo_catastral = '" + A_codCatastral.Replace("'", "''") +"'";
			
			database.SetModificaciones(modificaciones);
			
			// WHERE
			database.SetWhere("id = " + A_id);
			
			// EJECUTAR UPDATE
			if( !(database.EjecutaUpdate() == -1))
			{
				return true;	
			}// if
			
			// The database layer's error list is copied into this object's errors so callers can
			// see why the statement failed.
			err.AddListaErrores(database.GetError().GetLista());
			return false;
		}// Actualizar()
		
		/// <summary>
		///  Studies if INSERT throws a non-negative number
		/// </summary>		
		private bool Insertar()
		{			
			database.SetInsert("provincia");
			database.SetInsertCampos("nombre, codigo_catastral");
			
			// Cadenas
			string valores= "'" + A_nombre.Replace("'", "''") + "', '" + A_codCatastral.Replace("'", "''") +"'";
			database.SetInsertValores(valores);

			// EJECUTAR INSERT
			if( !(database.EjecutaInsert() == -1))
			{
				return true;	
			}// if
			
			err.AddListaErrores(database.GetError().GetLista());
			return false;			
		}// Insertar()
		#endregion Métodos propios de la clase
		
		
		#region SET
		/// <summary> 
		/// Assings value to variables.  
		/// </summary>
		/// <returns>true si el proceso termina bien</returns>
		public bool SetId(int? idProvincia)
		{
			A_id = idProvincia;
			return true;
		}
		
		/// <summary> 
		/// Asigna valor a las variables.  
		/// </summary>
		/// <returns>true si el proceso termina bien</returns>
		public bool SetNombre(string nombre)
		{
			// Comparing a length with a null int? yields false, so this setter rejects every name
			// until the configured size has been read.
			if (nombre.Length <= A_nombre_tamanyo)
			{
				A_nombre = nombre;
				return true;				
			}
			
			err.SetCodigo("Provincia-SetNombre-1");
			return false;
		}
		
		/// <summary> 
		/// Assings value to variables.  
		/// </summary>
		/// <returns>true si el proceso termina bien</returns>
		public bool SetCodCatastral(string codCatastral)
		{
			// Same rule as SetNombre: while the configured size is null, every code is rejected.
			if (codCatastral.Length <= A_codCatastral_tamanyo)
			{
				A_codCatastral = codCatastral;
				return true;				
			}
			
			err.SetCodigo("Provincia-SetCodCatastral-1");
			return false;
		}
		#endregion SET

		#region Consultas sobre el objeto Provincia
		/// <summary> 
		/// Mira a ver si el objeto está en la BD
		/// </summary>
		/// <returns>true si el proceso prosigue bien</returns>
		private bool Existe(int? idProvincia)
		{
			ArrayList lquery = this.ConsultaBD(idProvincia);
			
			if (lquery.Count > 0)
				return true;
			
			return false;
		}// Existe(int? idProvincia)

		private bool Existe(string nombreProvincia)
		{
			ArrayList lquery = this.ConsultaBD(nombreProvincia);
			
			if (lquery.Count > 0)
				return true;
			
			return false;
		}// Existe(string nombreProvincia)

		/// <summary> 
		/// Consulta en la BD un objeto  
		/// a partir de su id.
		/// </summary>
		/// <param name="idProvincia">El id de la Provincia</param>
        /// <returns>
        /// ArrayList con los valores seleccionados
        /// </returns>
		private ArrayList ConsultaBD(System.Nullable<int> idProvincia)
		{									
			// Seleccionar has to be called before SetWhere because it resets the select and from
			// parts that the where clause belongs to.
			this.Seleccionar();
										
			database.SetWhere("id = " + idProvincia);
			
			ArrayList lst_query= database.EjecutaSelect();

			// The database error list is appended even when the select succeeds, so err can build
			// up across lookups.
			err.AddListaErrores(database.GetError().GetLista());
			
			return lst_query;
		}// ConsultaBD()

		/// <summary> 
		/// Consulta en la BD un objeto  
		/// a partir de su nombre.
		/// </summary>
		/// <param name="nombreProvincia">El nombre de la Provincia</param>
		/// <returns>
		/// ArrayList con los valores seleccionados
		/// </returns>
		private ArrayList ConsultaBD(string nombreProvincia)
		{									
			string sWhere= Utilidades.GenerarWhereMayMin(nombreProvincia, "nombre");
			this.Seleccionar();
										
			database.SetWhere(sWhere);
			
			ArrayList lst_query= database.EjecutaSelect();

			err.AddListaErrores(database.GetError().GetLista());
			
			return lst_query;
		}// ConsultaBD()
		
		/// <summary> 
		/// Selects values from a row
		/// </summary>
		private void Seleccionar()
		{
			// Column order here does not matter to EscribirAtributos, which reads the values by
			// name.
			database.SetSelect("id, codigo_catastral, nombre");
			database.SetFrom("provincia", "", "");
		}// Seleccionar()
		#endregion Consultas sobre el objeto Provincia
		
		#region Métodos de la interfaz
		#region Generales
		/// <summary>
		/// Limpia todos los atributos de la clase
		/// </summary>
		public void CleanProvincia()
		{
			// Keep this in step with the attribute list. These are the same defaults the fields
			// start with.
			A_id = null;
			A_nombre = "";
			A_codCatastral = "";
		}// CleanProvincia()
		#endregion Generales
		#endregion Métodos de la interfaz
		
		#region Serializar
		// INTERFAZ DE SERIALIZACION
		protected Provincia (SerializationInfo info, StreamingContext context)
		{}
		
		/// <summary>
		/// Promete escribir todos los miembros 
		/// de esta clase en el campo info. 
		/// </summary>
		/// <param name="info">deberás almacenar todos los datos 
		/// requeridos para tu objeto dentro de este. </param>
		/// <param name="context">Especifica el destino de la serialización actual.</param>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// These key names are the serialized form of the object; renaming one changes what
			// GetObjectData writes. The error object is written as well.
			info.AddValue("Id",A_id);
			info.AddValue("Nombre", A_nombre);
			info.AddValue("Error", err);
			info.AddValue("CodigoCatastral", A_codCatastral);
		}// GetObjectData()
		#endregion Serializar
	}// CLASS
}// NameSpace QUAVALIO
