/*
 * Holds one row of the configuracion_votos table in memory, loading it either by id through a
 * select on the inherited database helper or straight from a hashtable of column values, and can
 * insert or delete that row. Loading by id runs Existe first, which stores the query rows in the
 * inherited rs_query that SeleccionarFila then reads, so those two steps must run in that order.
 * Failures are reported by returning false and recording codes, or lists copied from the helper,
 * on the inherited err object. Both load paths start by resetting every field through CleanVotos.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	/// <summary>
	/// Configuracion de Votos.
	/// </summary>
	[Serializable]
	public class Votos : CapaNegocioBase, ISerializable
	{
		private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("Votos");		
		/// <summary>
		/// Exact row count SeleccionarFila requires, so a select returning zero or several rows
		/// makes the load fail.
		/// </summary>
		private const int filas_seleccionadas = 1;
		
		//Atributos
		private int? A_id = null;
		/// <summary>
		/// Numbers default to 0 and text to empty, the same values CleanVotos restores.
		/// </summary>
		private double A_nVotos = 0;
		private double A_nHas = 0;
		private double A_iniTramo = 0;
		private double A_finTramo = 0;		
		private string A_tipoCalculo = "";
		private string A_tipoSuperficie = "";
		private string A_tipoRegla = "";
		//ERRORES que los cargo de base_datos.dll BaseDatos
		#region CONSTRUCTOR
		public Votos(){}
		#endregion
		
		#region CARGAR
		/// <summary>
		/// A null id fails with code -3 without querying, no matching row gives -2, and a result
		/// that is not exactly one row or cannot be parsed gives -1.
		/// </summary>
		public bool LoadVotos(int? valor)
		{
			_logger.Info("Entro en LoadUsuario valor campo");			
			CleanVotos();
			if(valor!=null)
			{
				if(Existe(valor))
				{
					// rs_query was filled by the Existe call just above, so this reads the rows of
					// that same select.
					if(SeleccionarFila(rs_query))
					{
						return true;
					}
					else
					{
						err.SetCodigo("Votos-LoadVotos-int?-1");
						return false;
					}
				}
				else
				{
					err.SetCodigo("Votos-LoadVotos-int?-2");
					return false;
				}
			}
			else
			{
				err.SetCodigo("Votos-LoadVotos-int?-3");
				return false;
			}
		}
		
		/// <summary>
		/// Fills the fields from the given column values without querying the database, so the
		/// hashtable must contain every key EscribirAtributos reads.
		/// </summary>
		public bool LoadVotos(Hashtable hash_valores)
		{
			_logger.Info("Entro en LoadVotos hashtable");
			CleanVotos();
			_logger.Debug("Limpiado el LoadVotos");
			_logger.Debug("Llamo a escribir atributos");
			if(EscribirAtributos(hash_valores))
			{
				_logger.Debug("Vuelvo de escribir atributos");
				return true;
			}
			else
			{
				_logger.Debug("Escibir atributos no ha funcionado");
				err.SetCodigo("Votos-LoadVotos-Hashtable-1");
				return false;
			}
		}
		
		
		/// <summary>
		/// Turns the select result into a hashtable with Utilidades.LeerArray and copies it into
		/// the fields; any exception on the way, such as a number that will not parse, becomes
		/// false.
		/// </summary>
		private bool SeleccionarFila(ArrayList lista_query)
		{	
			try
			{
				if(lista_query.Count ==filas_seleccionadas)
				{								
					// Si la variable lista tiene un elemento
					Hashtable hash_valores = Utilidades.LeerArray(lista_query);
					// Escribe los atributos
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
		
		/// <summary>
		/// id is always parsed, while the four numeric columns are parsed only when their text is
		/// non-empty, so an empty value keeps the 0 left by CleanVotos. For example, nhas "" leaves
		/// A_nHas at 0, and "12.5" is parsed with the current culture.
		/// </summary>
		private bool EscribirAtributos(Hashtable hash_valores)
		{						
			
			_logger.Debug("Entro en Escribir Atributos");
			
			A_id = int.Parse(hash_valores["id"].ToString());
			if(hash_valores["nvotos"].ToString().Length>0)
			{
				A_nVotos = Double.Parse(hash_valores["nvotos"].ToString());
			}
			if(hash_valores["nhas"].ToString().Length>0)
			{
				A_nHas = Double.Parse(hash_valores["nhas"].ToString());
			}
			if(hash_valores["initramo"].ToString().Length>0)
			{
				A_iniTramo = Double.Parse(hash_valores["initramo"].ToString());
			}
			if(hash_valores["fintramo"].ToString().Length>0)
			{
				A_finTramo = Double.Parse(hash_valores["fintramo"].ToString());
			}
			
			A_tipoCalculo = hash_valores["tipocalculo"].ToString();
			A_tipoSuperficie = hash_valores["tiposuperficie"].ToString();
			A_tipoRegla = hash_valores["tiporegla"].ToString();
					
			_logger.Debug("Salgo de Escribir Atributos");
			return true;
		}
		#endregion
		
		#region GETS Y SETS
			//GETS
			public int? GetId()
			{
			  return A_id;
			}
			public string GetTipoCalculo()
			{
				return A_tipoCalculo;
			}
			public string GetTipoSuperficie()
			{
				return A_tipoSuperficie;
			}
			public string GetTipoRegla()
			{
				return A_tipoRegla;
			}
			public double GetNVotos()
			{
			  return A_nVotos;
			}
			public double GetNHas()
			{
			  return A_nHas;
			}
			public double GetIniTramo()
			{
			  return A_iniTramo;
			}
			public double GetFinTramo()
			{
			  return A_finTramo;
			}
			 
			//SAVE 
			public bool SaveVotos()
			{
				if(Insertar())
				{
					return true;
					
				}
				else
				{
					err.SetCodigo("Votos-SaveVotos-3");
					return false;
				}
				
			}
			
			/// <summary>
			/// The id column is left out of the insert, and the id returned by EjecutaInsert is
			/// stored in A_id. On -1 the helper's errors are copied into err and A_id is set back
			/// to null.
			/// </summary>
			private bool Insertar()
			{
			  	database.SetInsert("configuracion_votos");
				string campos = " "+
								" nvotos, nhas, initramo, "+
								"  fintramo, tipocalculo, tiposuperficie, tiporegla";					
				// Numbers are formatted by DoubleToNumeric and the text values are quoted after
				// Escapar, so a type of a'b is written as 'a''b'.
				string valores  = database.DoubleToNumeric(A_nVotos)+
											","+
											database.DoubleToNumeric(A_nHas)+
											","+
											database.DoubleToNumeric(A_iniTramo)+
											","+
											database.DoubleToNumeric(A_finTramo)+
											""+
											",'"+Escapar(A_tipoCalculo)+"','"+Escapar(A_tipoSuperficie)+"','"+Escapar(A_tipoRegla)+"'";
				
				database.SetInsertCampos(campos);
				database.SetInsertValores(valores);
				//EJECUTA EL INSERT
				A_id = database.EjecutaInsert();
				//SI LO HA HECHO BIEN DEVUELVE > 1 
				if(A_id==-1 && A_id!=null)
				{
					//insert mal seleccionado
					//traspasa los errores
				
					err.AddListaErrores(database.GetError().GetLista());
					A_id = null;
					return false;
				}
				return true;
			}
			//DELETE
			public bool DeleteVotos()
			{
				// Deletes the row whose id equals the current A_id, but only after Existe finds
				// it. On success the object is reset, so A_id becomes null. A -1 from
				// EjecutaDelete copies the helper's errors into err, and a missing row or an
				// exception returns false with a code.
				_logger.Info("Entro en DeleteVotos objeto Votos");
				//se hace un seleect con el where a id a ver si existe 			
				if(Existe(A_id))
				{
					_logger.Debug("Existe el Votos");
					
					try
					{
						_logger.Debug("preparo la sentencia de Borrar");
						database.SetDelete("configuracion_votos");
						database.SetWhere("id = "+A_id);
						_logger.Debug("Ejecuto la Sentencia de Borrar");
						if(database.EjecutaDelete()==-1)
						{
							//traspasa los errores
							_logger.Debug("Error al Borrar");
							err.AddListaErrores(database.GetError().GetLista());
							return false;
						}
						else
						{
							//Borrado bien
							_logger.Debug("Se ha borrado bien Limpio el objeto Votos");
							CleanVotos();
							return true;
						}
					}
					catch
					{
						//ha habido un error no controlado
						_logger.Debug("Error al hacer el Delete Usuario-DeleteVotos-1");
						err.SetCodigo("Usuario-DeleteUsuario-1");
						return false;
					}		
				}
				else
				{
					//el registro no existe
					_logger.Debug("Error no existe el usuario Usuario-DeleteVotos-2");		
					err.SetCodigo("Usuario-DeleteVotos-2");
					return false;
				}
			}
			
			//SETS			
			public bool SetId(int? id)
			{
				// Setters only assign the value and return true, with no validation. SetId does
				// not load the matching row.
				A_id = id;
				return true;
			}
			
			public bool SetNVotos(double valor)
			{
				A_nVotos = valor;
				return true;
			}
			public bool SetNHas(double valor)
			{
				A_nHas = valor;
				return true;
			}
			public bool SetIniTramo(double valor)
			{				
				A_iniTramo = valor;
				return true;
			}
			public bool SetFinTramo(double valor)
			{				
				A_finTramo = valor;
				return true;
			}
			public bool SetTipoCalculo(string valor)
			{				
				A_tipoCalculo = valor;
				return true;
			}
			public bool SetTipoSuperficie(string valor)
			{				
				A_tipoSuperficie = valor;
				return true;
			}
			public bool SetTipoRegla(string valor)
			{				
				A_tipoRegla = valor;
				return true;
			}
		
		#endregion
		
		#region METODOS PRIVADOS
		/// <summary>
		/// Keeps the rows from ConsultaBD in the inherited rs_query for SeleccionarFila, and treats
		/// any count above zero as the row existing.
		/// </summary>
		private bool Existe(int? valor)
		{			
			//encuentra el id 			
			rs_query = ConsultaBD(valor);			
			if(rs_query.Count>0) 
				return true;
			else
				return false; 
		}
		
		// Duplica las comillas simples de un texto para la sentencia SQL
		private static string Escapar(string valor)
		{
			// Doubles each single quote so the text can sit inside a quoted SQL literal, and
			// returns null unchanged. For example, "a'b" becomes "a''b".
			return valor == null ? valor : valor.Replace("'", "''");
		}
		
		//Metodos privados que hace las consultas a la base de datos
		private ArrayList ConsultaBD(int? valor)
		{
			// Builds a select of the whole table filtered by id and returns whatever rows the
			// helper gives back. The helper's error list is appended to err after every call.
			ArrayList lista_query = new ArrayList();			
			bool correcto = true;
			Seleccionar();				
			// condicion where cuando hay que diferenciar cosas	
			database.SetWhere("id = "+valor);
			
			correcto = true;
			if(correcto)
			{
				lista_query = database.EjecutaSelect();   	            
				//da los errores de clase database
				err.AddListaErrores(database.GetError().GetLista());			
			}			
			//Devuelvo la lista_query
			return lista_query;
		}
		
		
		
		// Comandos Generales de inicio de una consulta
		private void Seleccionar()
		{
			// Selecting every column gives the returned row all the column values
			// EscribirAtributos reads.
			string campos = "*";
			
   			database.SetSelect(campos);
			
			//Tabla Principal
			database.SetFrom("configuracion_votos","","");
		}
		#endregion
		
		#region OTROS METODOS
		
		//rellena Atributos con sus valores iniciales
		public void CleanVotos()
		{	
			//Atributos
			A_id 			= null;
			// Restores the field initializer values, so the loads, which call this first, never
			// carry values from an earlier row into a new one.
			A_nVotos = 0;
			A_nHas = 0;
			A_iniTramo = 0;
			A_finTramo = 0;		
			A_tipoCalculo = "";
			A_tipoSuperficie = "";
			A_tipoRegla = "";
		}
		#endregion
		
		#region SERIALIZAR
		protected Votos(SerializationInfo info, StreamingContext context)
		{			
		}
		/// <summary>
		/// Writes each field under a fixed name; Id is written as a nullable int.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Id", A_id);
			info.AddValue("NVotos",A_nVotos);
			info.AddValue("NHas",A_nHas);
			info.AddValue("IniTramo",A_iniTramo);
			info.AddValue("FinTramo",A_finTramo);
			info.AddValue("TipoCalculo",A_tipoCalculo);	
			info.AddValue("TipoSuperficie",A_tipoSuperficie);			
			info.AddValue("TipoRegla",A_tipoRegla);    		
		}
		#endregion
	}
}
