using System;
using System.Collections;
using log4net;
using QUAVALIO;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	/// <summary>
	/// Summary description for UsoUrbano.
	/// </summary>
	[Serializable]
	public class UsoUrbano: UsoGeneral, ISerializable
	{
		private const int filas_seleccionadas = 1;
		private static readonly ILog _logger = LogManager.GetLogger("UsoUrbano");
		private String A_claveTomaUrbana = "";
		/// <summary>
		/// This is static and filled from UsoUrbano_conf.xml on first construction. While it is
		/// null, SetClaveTomaUrbana rejects every value.
		/// </summary>
		private static Nullable<int> A_claveTomaUrbana_tamanyo = null;
		private String A_nombreTomaUrbana = "";
		private static Nullable<int> A_nombreTomaUrbana_tamanyo = null;

		private static bool check_init = false;
		private static string A_TipoUso = "";

		public UsoUrbano ()
		{
			InitParameters();
		}

		/// <summary>
		/// Añade un número de transacción
		/// </summary>
		/// <returns></returns>
		
public Nullable<int> AddNumTransaccion()
{
	// The number is kept so that a later Insertar adds its statement to this transaction instead
	// of running it directly.
	A_numTransaccion = new Nullable<int>(this.database.AddTransaccion());
	return A_numTransaccion;
}
	/// <summary>
	/// Establece el número de transacción
	/// </summary>
	/// <param name="numTransaccion"></param>
	/// <returns></returns>
	
public bool SetNumTransaccion(Nullable<int> numTransaccion)
{
	A_numTransaccion = numTransaccion;
	return true;
}

		private void InitParameters()
		{
			string nombre = "UsoUrbano_conf.xml";
			if(!check_init)
			{
				//Longitud máxima de la clave_toma_urbana
				A_claveTomaUrbana_tamanyo = Utilidades.GetVariableXml(nombre, "clave_toma_urbana", "tamanyo");

				//Longitud máxima del nombre_toma_urbana
				A_nombreTomaUrbana_tamanyo = Utilidades.GetVariableXml(nombre, "nombre_toma_urbana", "tamanyo");
			    
				// Tipo de uso a cargar en el uso general
				A_TipoUso = Utilidades.GetCadenaXml(nombre, "tipo", "denominacion");
				
				// The flag is set only after all three values are read, so they are loaded once
				// per process and shared by every instance. SetTipo still runs on every
				// construction so each new object carries the use type.
				check_init = true;
			}
			/* Carga el tipo de uso en el objeto de uso general */
			this.SetTipo(A_TipoUso);
		}

		/// <summary>
		///  carga los datos de un uso urbano
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public bool LoadUsoUrbano(Nullable<int> id)
		{
			//Limpia el uso urbano
			CleanUsoUrbano();
			
			
			// A null id is reported with code -4 before any query runs.
			if(id!=null)
			{
				//Hace una consulta para cargar los datos de uso_general
				if(LoadUso(id))
				{
					// LoadUso succeeding only covers the general part. The uso_urbano row is
					// checked separately, and its absence gives code -3.
					if(Existe(id))
					{
						ArrayList resultado = ConsultaBD(id);
					    
						if(SeleccionarFila(resultado))
						{
							return true;
						}
						else
						{
							this.err.SetCodigo("UsoUrbano-LoadUsoUrbano-int?-2");
							return false;
						}
					}
					else
					{
						this.err.SetCodigo("UsoUrbano-LoadUsoUrbano-int?-3");
						return false;
					}
				}
				else
				{
					this.err.SetCodigo("UsoUrbano-LoadUsoUrbano-int?-1");
					return false;
				}
			}
			else
			{
				this.err.SetCodigo("UsoUrbano-LoadUsoUrbano-int?-4");
				return false;
			}
		}
		/// <summary>
		///  carga los datos de un uso urbano en función de la clave de toma urbana
		/// </summary>
		/// <param name="toma"></param>
		/// <returns></returns>
		public bool LoadUsoUrbano(String toma)
		{
			//Limpia el uso urbano
			CleanUsoUrbano();
			
			ArrayList resultado = ConsultaBD(toma);
					    
			// An unknown key gives -3, the same code as a missing id in the other overload.
			if(resultado.Count>0)
			{
				if(SeleccionarFila(resultado))
				{
					return true;
				}
				else
				{
					this.err.SetCodigo("UsoUrbano-LoadUsoUrbano-int?-2");
					return false;
				}
			}
			else
			{
				this.err.SetCodigo("UsoUrbano-LoadUsoUrbano-int?-3");
				return false;
			}
		}

		/// <summary>
		/// Carga los datos de un uso urbano
		/// </summary>
		/// <param name="hash_valores"></param>
		/// <returns></returns>
		public bool LoadUsoUrbano(Hashtable hash_valores)
		{
			//Limpia las variables
			this.CleanUsoUrbano();
			// The previous state is already cleared, so a failed load leaves a blank object.
			if(this.EscribirAtributos(hash_valores))
				return true;
			else
			{
				this.err.SetCodigo("UsoUrbano-LoadUsoUrbano-Hashtable-1");
				return false;
			}
		}
		/// <summary>
		/// Comprueba e intenta cargar una fila del resultado de una query a la base de datos
		/// </summary>
		/// <param name="lista_query"></param>
		/// <returns></returns>
		private bool SeleccionarFila(ArrayList lista_query)
		{
			try
			{
				// Exactly one row is accepted. Zero rows, or two rows sharing a key, make the load
				// fail.
				if(lista_query.Count == filas_seleccionadas)
				{
					Hashtable hashTable = Utilidades.LeerArray(lista_query);
					
					// Comprueba que los datos se reciben correctamente
					if(EscribirAtributos(hashTable))
					{
						return true;
					}
					return false;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Almacena en las variables los valores recibidos en la hashtable
		/// </summary>
		/// <param name="hash_valores"></param>
		/// <returns></returns>
		private bool EscribirAtributos(Hashtable hash_valores)
		{
			//almacena la variables conocidas
			A_id = new Nullable<int>(int.Parse(hash_valores["id_uso"].ToString()));
			// This loads the general-use part for the same id before the urban fields are written.
			// The Hashtable overload of LoadUsoUrbano also depends on this, because it calls no
			// LoadUso of its own.
			LoadUso(A_id);
			A_descripcion = hash_valores["descripcion"].ToString();
			// An empty column value skips the assignment, so the nullable keeps whatever value it
			// held before instead of being parsed.
			if(hash_valores["hect_equiparadas"].ToString().Length>0)
				A_hectareasEquiparadas = new Nullable<double>(double.Parse(hash_valores["hect_equiparadas"].ToString()));
			if(hash_valores["nec_agua"].ToString().Length>0)
				A_necesidadesAgua = new Nullable<int>(int.Parse(hash_valores["nec_agua"].ToString()));
			A_claveTomaUrbana = hash_valores["clave_toma_urbana"].ToString();
			A_nombreTomaUrbana = hash_valores["nombre_toma_urbana"].ToString();
			
			return true;
		}

		/// <summary>
		/// Devuelve la clave de la toma urbana
		/// </summary>
		/// <returns></returns>
		public String GetClaveTomaUrbana()
		{
			return A_claveTomaUrbana;
		}

		/// <summary>
		/// Devuelve el nombre de la toma urbana
		/// </summary>
		/// <returns></returns>
		public String GetNombreTomaUrbana()
		{
			return A_nombreTomaUrbana;
		}

		/// <summary>
		/// Guarda los datos en la BD del uso urbano
		/// </summary>
		/// <returns></returns>
		public bool SaveUsoUrbano()
		{
			// Equivalent hectares are required to save. Water needs may stay null and are written
			// through ComprobarNulo.
			if(A_hectareasEquiparadas!=null)
			
			{
				if(A_id!=null)
				{
					// An existing id that has no uso_urbano row is refused (code -3) rather than
					// inserted.
					if(Existe(A_id))
					{
						if(base.SaveUso())
						{
							if(Actualizar())
								return true;
							else
							{
								this.err.SetCodigo("UsoUrbano-SaveUsoUrbano-1");
								return false;
							}
						}
						else
						{
							this.err.SetCodigo("UsoUrbano-SaveUsoUrbano-2");
							return false;
						}
					}
					else
					{
						this.err.SetCodigo("UsoUrbano-SaveUsoUrbano-3");
						return false;
					}
				}
				else
				{
					// With no id this is a new record. The base use is saved first because
					// Insertar writes A_id into id_uso.
					if(base.SaveUso())
					{
						if(Insertar())
							return true;
						else
						{
							this.err.SetCodigo("UsoUrbano-SaveUsoUrbano-4");
							return false;
						}
					}
					else
					{
						this.err.SetCodigo("UsoUrbano-SaveUsoUrbano-5");
						return false;
					}
				}
			}
			else
			{
				this.err.SetCodigo("UsoUrbano-SaveUsoUrbano-6");
				return false;
			}

			
		}

		/// <summary>
		/// Escapa las comillas simples de un literal de texto SQL
		/// </summary>
		/// <param name="valor"></param>
		/// <returns></returns>
		private static String EscaparLiteral(String valor)
		{
			// Each single quote is doubled so the value stays one SQL literal, for example l'Horta
			// becomes l''Horta. Null passes through unchanged.
			return valor == null ? null : valor.Replace("'", "''");
		}

		/// <summary>
		/// Actualiza los datos del uso urbano en la BD
		/// </summary>
		/// <returns></returns>
		private bool Actualizar()
		{
			//Se coloca en modo de actualización
			this.database.SetUpdate("uso_urbano");
			//Se completan los parámetros a insertar
			String modificaciones = "descripcion = '" + EscaparLiteral(A_descripcion) + "'"
				               + ", hect_equiparadas = " + this.database.DoubleToNumeric(A_hectareasEquiparadas)
							   + ", nec_agua = " + Utilidades.ComprobarNulo(A_necesidadesAgua);
			modificaciones += ", clave_toma_urbana = '" + EscaparLiteral(A_claveTomaUrbana) + "'"
						   +", nombre_toma_urbana = '" + EscaparLiteral(A_nombreTomaUrbana)+"'";
			this.database.SetModificaciones(modificaciones);
			//Se añade la cláusula where de la actualización
			this.database.SetWhere("id_uso = " + A_id);
			//Se ejecuta la actualización
			if(this.database.EjecutaUpdate()!=-1)
			{
				return true;
			}
			else
			{
				// The database error list is copied so the caller can read it from err.
				this.err.AddListaErrores(this.database.GetError().GetLista());
				return false;
			}
		}
		/// <summary>
		/// Inserta un nuevo registro de uso urbano en la BD
		/// </summary>
		/// <returns></returns>
		private bool Insertar()
		{
			int resultado = 0;
			//Se coloca en modo de insercción
			this.database.SetInsert("uso_urbano");
			//Se completan los parámetros a insertar
			String campos = "id_uso, descripcion, hect_equiparadas, nec_agua, clave_toma_urbana, nombre_toma_urbana";
			this.database.SetInsertCampos(campos);
			String valores = A_id + ",'" + EscaparLiteral(A_descripcion)+"',"+this.database.DoubleToNumeric(A_hectareasEquiparadas)
						+","+ Utilidades.ComprobarNulo(A_necesidadesAgua);
			valores += ",'"+EscaparLiteral(A_claveTomaUrbana)+"','"+EscaparLiteral(A_nombreTomaUrbana)+"'";
			this.database.SetInsertValores(valores);
			_logger.Debug("Miro a ver si hay transacción");
			//Comprueba si hay una transacción que añadir el insert
			if(A_numTransaccion!=null)
			{
				_logger.Debug("Hay transacción en la base de datos añado el insert a la transacción");
				// Inside a transaction the insert is only queued under that transaction number.
				// The returned object is parsed as an int, and -1 means failure.
				object resObj = this.database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
				resultado = int.Parse(resObj.ToString());
				_logger.Debug("Recupero el valor Id devuelto por el insert");
				// Se comprueba que la insercción se ha producido correctamente
				if(resultado==-1)
				{
					_logger.Debug("Error al hacer el insert");
					this.err.AddListaErrores(this.database.GetError().GetLista());
					// The id is cleared on a failed queued insert, so a later SaveUsoUrbano takes
					// the insert path again.
					this.A_id = null;
					_logger.Debug(this.database.GetError().GetLista());
					return false;
				}
				else
				{
					_logger.Debug("Correcta la inserción de datos del uso ganadero");
					return true;
				}
			}
			else
			{
				//Comprueba si ha habido algun error grave
				if(this.database.EjecutaInsert()==-1)
				{
					// Without a transaction the insert runs immediately, and -1 signals failure.
					this.err.AddListaErrores(this.database.GetError().GetLista());
					return false;
				}
				else
				{
					return true;
				}
			}
		}

		/// <summary>
		/// Borra los datos del uso urbano de la BD
		/// </summary>
		/// <returns></returns>
		public bool DeleteUsoUrbano()
		{
			if(Existe(A_id)){
				if(base.DeleteUso())
				{
					// The fields are cleared after deletion so the object no longer holds the
					// deleted id.
					CleanUsoUrbano();
					return true;
				}
				else
				{
					this.err.SetCodigo("UsoUrbano-DeleteUsoUrbano-1");
					return false;
				}
			}
			else
			{
				this.err.SetCodigo("UsoUrbano-DeleteUsoUrbano-2");
				return false;
			}
		}

		/// <summary>
		/// Establece la clave de la toma urbana
		/// </summary>
		/// <param name="claveTomaUrbana"></param>
		/// <returns></returns>
		public bool SetClaveTomaUrbana(String claveTomaUrbana)
		{
			// The length must not exceed the configured maximum. With a maximum of 10, an
			// 11-character key is refused with code -1.
			if(claveTomaUrbana.Length<=A_claveTomaUrbana_tamanyo&&A_claveTomaUrbana_tamanyo!=null)
			{
				this.A_claveTomaUrbana = claveTomaUrbana;
				return true;
			}
			else
			{
				this.err.SetCodigo("UsoUrbano-SetClaveTomaUrbana-1");
				return false;
			}
		}

		/// <summary>
		/// Establece el nombre de la toma urbana
		/// </summary>
		/// <param name="nombreTomaUrbana"></param>
		/// <returns></returns>
		public bool SetNombreTomaUrbana(String nombreTomaUrbana)
		{
			// This uses the same rule as the key, applied to the limit configured for
			// nombre_toma_urbana.
			if(nombreTomaUrbana.Length<=A_nombreTomaUrbana_tamanyo&&A_nombreTomaUrbana_tamanyo!=null)
			{
				this.A_nombreTomaUrbana = nombreTomaUrbana;
				return true;
			}
			else
			{
				this.err.SetCodigo("UsoUrbano-SetNombreTomaUrbana-1");
				return false;
			}
		}

		/// <summary>
		/// Comprueba si en la base de datos existe el uso urbano
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		private bool Existe(Nullable<int> id)
		{

			// Any query errors are added to err even when this check only needs the row count.
			ArrayList resultado = ConsultaBD(id);
			if(resultado.Count>0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Realiza la consulta de busqueda del uso urbano
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		private ArrayList ConsultaBD(Nullable<int> id)
		{
			//Habilita la Base de datos para SELECT
			this.Seleccionar();
			//Se establece el identificador del where
            this.database.SetWhere("id_uso = "+id);
			//Busca en la base de datos el uso urbano
			ArrayList resultado = this.database.EjecutaSelect();
			//Recoge los posibles errores en la consulta
			this.err.AddListaErrores(this.database.GetError().GetLista());
			//Retorna la lista
			return resultado;
		}

		/// <summary>
		/// Realiza la consulta de busqueda del uso urbano
		/// </summary>
		/// <param name="toma"></param>
		/// <returns></returns>
		private ArrayList ConsultaBD(String toma)
		{
			//Habilita la Base de datos para SELECT
			this.Seleccionar();
			//Se establece el identificador del where
			this.database.SetWhere("clave_toma_urbana = '" + EscaparLiteral(toma) + "'");
			//Busca en la base de datos el uso urbano
			ArrayList resultado = this.database.EjecutaSelect();
			//Recoge los posibles errores en la consulta
			this.err.AddListaErrores(this.database.GetError().GetLista());
			//Retorna la lista
			return resultado;
		}
		/// <summary>
		/// Prepara la base de datos para consultas SELECT
		/// </summary>
		private void Seleccionar()
		{
			//Se especifican los campos a consultar
			String campos = "id_uso, descripcion, hect_equiparadas, nec_agua, clave_toma_urbana, nombre_toma_urbana ";
			//Se activa la base de datos para SELECT
			this.database.SetSelect(campos);
			this.database.SetFrom("uso_urbano","","");
		}
		/// <summary>
		/// Limpia todas las variables del uso urbano.
		/// </summary>
		public void CleanUsoUrbano()
		{
			//Variables
			A_claveTomaUrbana = "";
			A_nombreTomaUrbana = "";
			//Limpia las variables del uso general
			this.CleanUsoGeneral();
			// The general and base use are cleared after the urban fields, and errors are reset
			// last.
			this.CleanUso();
			//Errores
			this.err.Clean();
		}
		#region ISerializable Members

		protected UsoUrbano(SerializationInfo info, StreamingContext context)
		{
		}

		public override void  GetObjectData(SerializationInfo info,StreamingContext context)
		{
			// Serialize the base class
			base.GetObjectData(info, context);
			
			// Serialize derived class state
			info.AddValue("Descripcion",A_descripcion);
			info.AddValue("HectareasEquiparadas",A_hectareasEquiparadas);
			info.AddValue("NecesidadesAgua",A_necesidadesAgua);
			info.AddValue("ClaveTomaUrbana",A_claveTomaUrbana);
			info.AddValue("NombreTomaUrbana",A_nombreTomaUrbana);
			// The error object is serialized together with the data, so it must be serializable
			// too.
			info.AddValue("Error",err);
			
		}
		#endregion
	}
}
