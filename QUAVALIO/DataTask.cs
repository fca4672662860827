/*
 * Loads, checks and stores one task row of the task_ador table through the inherited database and
 * err objects, keeping the row's columns in private fields exposed by Get/Set pairs. Both
 * LoadDataTask overloads clear the fields, run a SELECT whose rows are kept in the inherited
 * rs_query, then copy the first row into the fields. SaveDataTask inserts when the id is zero and
 * updates an existing row otherwise. Failures record a code in err and return false instead of
 * throwing. Text values are built into SQL strings with single quotes doubled.
 */
using System;
using System.Collections;
using log4net;


namespace QUAVALIO
{

	[Serializable()]
	public class DataTask : CapaNegocioBase, System.Runtime.Serialization.ISerializable 
	{

		private static readonly ILog _logger = LogManager.GetLogger(typeof(DataTask));

		/// <summary>
		/// Row count above which SeleccionarFila keeps only the first row of a result.
		/// </summary>
		private const int filas_seleccionadas = 1;

		private DateTime	A_fecha;
		private int 		A_id = 0;
		private int 		A_id_externo = 0;
		private string		A_tabla_externa = "";
		private string		A_tipo_tarea = "";
		private string		A_parametros = "";
		private bool		A_completada = false;
			
		public DataTask()
		{
			A_fecha = DateTime.Now;
		}
		
		public int 			GetId() { return A_id; }
		public int 			GetIdExterno() { return A_id_externo; }
		public string 		GetTablaExterna() { return A_tabla_externa; }
		public string 		GetTipoTarea() { return A_tipo_tarea; }
		public string 		GetParametros() { return A_parametros; }
		public DateTime 	GetFecha() { return A_fecha; }
		public bool 		GetCompletada() { return A_completada; }
		
		/// <summary>
		/// Setters always return true and do no checking; SaveDataTask is where the values are
		/// checked.
		/// </summary>
		public bool 		SetId( int value ) { A_id = value; return true; }
		public bool 		SetIdExterno( int value ) { A_id_externo = value; return true; }
		public bool 		SetTablaExterna( string value ) { A_tabla_externa = value; return true; }
		public bool 		SetTipoTarea( string value ) { A_tipo_tarea = value; return true; }
		public bool 		SetParametros( string value ) { A_parametros = value; return true; }
		public bool 		SetCompletada( bool value ) { A_completada = value; return true; }
		
		/// <summary>
		/// Loads by primary key. Ids of zero or below fail with the code ending in 3 without
		/// querying, a missing row gives the code ending in 2, and a row that cannot be copied into
		/// the fields gives the code ending in 1.
		/// </summary>
		public bool LoadDataTask( int idPrimary )
		{
			// Clearing first means a failed lookup leaves the object blank rather than holding the
			// previous task.
			CleanDataTask();
			if( idPrimary >0 ) 
			{
				if( Existe( idPrimary ) == true ) 
				{
					// rs_query was just filled by Existe, so this call must come after it.
					if( SeleccionarFila( rs_query ) == true ) 
					{
						return ( true ); 
					}
					else
					{
						err.SetCodigo( "DataTask-LoadDataTask-int?-string-1" );
						 return ( false ); 
					}
				}
				else
				{
					err.SetCodigo( "DataTask-LoadDataTask-int?-string-2" );
					return ( false );
				}
			}
			else
			{
				err.SetCodigo( "DataTask-LoadDataTask-int?-string-3" );
				return ( false );
			}
		}
		/// <summary>
		/// Loads one task whose completada column matches the argument; false picks one pending
		/// task. Failure codes match the id overload.
		/// </summary>
		public bool LoadDataTask( bool completada )
		{
			_logger.Info( "Entro en LoadDataTask with "+completada.ToString() );
			CleanDataTask();
			
			_logger.Debug("Miro a ver si exsite alguna ");
					
			if( Existe( completada ) == true ) 
			{
				if( SeleccionarFila( rs_query ) == true ) 
				{
					return ( true ); 
				}
				else
				{
					err.SetCodigo( "DataTask-LoadDataTask-int?-string-1" );
					 return ( false ); 
				}
			}
			else
			{
				err.SetCodigo( "DataTask-LoadDataTask-int?-string-2" );
				return ( false );
			}
		}
		
		/// <summary>
		/// Requires id_externo above zero and non-empty tabla_externa and tipo_tarea, else the code
		/// ending in 4. An id above zero means update, and that row must already exist (code ending
		/// in 2 if not). An id of zero means insert, after which A_id holds the new key.
		/// </summary>
		public bool SaveDataTask()
		{
			if( (A_id_externo>0 &&A_tabla_externa.Length>0) && (A_tipo_tarea.Length >0) ) 
			{
				if( A_id > 0  ) 
				{
					if( Existe( A_id ) == true ) 
					{
						if( Actualizar ( ) == true ) 
						{ 
							return ( true );
						}
						else  
						{
							err.SetCodigo( "Estacion-SaveEstacion-1" ); 
							return ( false ); 
						}
					}
					else  
					{ 
						err.SetCodigo( "Estacion-SaveEstacion-2" );
						return ( false ); 
					}
				}
				else 
				{
					if( Insertar ( ) == true ) 
					{ 
						return ( true ); 
					}
					else  
					{ 
						err.SetCodigo( "Estacion-SaveEstacion-3" ); 
						return ( false ); 
					}
				}
			}
			else 
			{ 
				err.SetCodigo( "Estacion-SaveEstacion-4" );
				return ( false ); 
			}		
		}
		
		public void CleanDataTask()
		{
			A_id = 0;
			A_id_externo = 0;
			A_tipo_tarea 	= "";
			A_tabla_externa = "";
			A_parametros = "";
			A_fecha = DateTime.Now;
			A_completada = false;
		}		
		
		/// <summary>
		/// Stores the query result in the inherited rs_query as a side effect that SeleccionarFila
		/// later reads.
		/// </summary>
		private bool Existe( int idPrimary )
		{
			rs_query = ConsultaBD( idPrimary );
			
			if( rs_query.Count > 0 ) return true; else return false;
		}
		private bool Existe( bool completada )
		{
			rs_query = ConsultaBD( completada );
			
			if( rs_query.Count > 0 ) return true; else return false;
		}
		
		private ArrayList ConsultaBD( int idPrimary )
		{
			string donde;
						
			donde = "id = "+idPrimary;
						
			database.SetSelect( "*" );
			database.SetFrom( "task_ador" );
			database.SetWhere( donde );
			
			ArrayList rson = database.EjecutaSelect();
			// Errors from the database object are copied into err whether or not rows came back.
			err.AddListaErrores( database.GetError().GetLista() );
			return rson;
		}
		private ArrayList ConsultaBD( bool completada )
		{
			string donde;
			
			// A bool concatenates as True or False, and the limit clause is appended to the WHERE
			// text so at most one row is returned.
			donde = "completada = "+completada+ " limit 1";
			
			
			database.SetSelect( "*" );
			database.SetFrom( "task_ador" );
			database.SetWhere( donde );
			
			ArrayList rson = database.EjecutaSelect();
			
			err.AddListaErrores( database.GetError().GetLista() );
			return rson;
		}
		
		private bool EscribirAtributos( Hashtable hash_valores )
		{
			// A Hashtable returns null for a missing key, so a missing column throws here.
			// SeleccionarFila catches it and returns false, possibly after some fields were
			// already set.
			A_id = int.Parse( hash_valores["id"].ToString() );
			A_id_externo = int.Parse( hash_valores["id_externo"].ToString() );
			A_tabla_externa = hash_valores["tabla_externa"].ToString() ;
			A_tipo_tarea = hash_valores["tipo_tarea"].ToString();
			A_parametros = hash_valores["parametros"].ToString();
			A_fecha = DateTime.Parse(  hash_valores["fecha"].ToString() );
			A_completada = bool.Parse(  hash_valores["completada"].ToString() );

			return true;
		}
		
		private static string Escapar( string valor )
		{
			// Doubles each single quote so the value stays inside its SQL literal, e.g. O'Neil
			// becomes O''Neil; null passes through unchanged.
			return valor == null ? null : valor.Replace( "'", "''" );
		}
		
		private bool Insertar() 
		{
			string campos;
			string valores;
			
			campos = "id_externo,tabla_externa,tipo_tarea,parametros,fecha,completada";
			valores = A_id_externo.ToString() +",'"+Escapar(A_tabla_externa)+"','"+Escapar(A_tipo_tarea)+"','"+Escapar(A_parametros)+"'";
			// The database clock supplies fecha, so A_fecha is not written and keeps its in-memory
			// value until the row is reloaded.
			valores = valores + ",current_timestamp," + A_completada.ToString();
			database.SetInsert( "task_ador" );
			database.SetInsertCampos( campos );
			database.SetInsertValores( valores );
			
			A_id = database.EjecutaInsert();
			// EjecutaInsert returns -1 on failure. A_id is reset to 0 so a later SaveDataTask
			// attempts an insert again.
			if( A_id == -1 ) 
			{
				err.AddListaErrores( database.GetError().GetLista() );
				A_id=0;
				return false;
			}
			else
			{
				return true;
			}
		}

		private bool Actualizar() 
		{
			string modificaciones;
			database.SetUpdate( "task_ador" );
			
			modificaciones = "id_externo = "+A_id_externo.ToString()+",tabla_externa = '"+Escapar(A_tabla_externa)+
					"',tipo_tarea = '"+Escapar(A_tipo_tarea)+"', parametros = '"+Escapar(A_parametros)+"'";
			
			// fecha is not part of the update, so the stored timestamp is kept.
			modificaciones = modificaciones + ", completada = "+ A_completada;
			
			database.SetModificaciones( modificaciones );
			
			database.SetWhere( "id = "+ A_id );
			
			if( database.EjecutaUpdate() != -1 ) 
			{
				return ( true );
			}
			else
			{
				err.AddListaErrores( database.GetError().GetLista() );
				return ( false );
			}
		}
		private bool	SeleccionarFila( ArrayList lista_query )
		{
			ArrayList resultado = new ArrayList();
			
			try 
			{		
				// With three rows only the first is kept; with one row the list is used as it is.
				if( lista_query.Count > filas_seleccionadas ) 
				{
					resultado.Add(  lista_query[0] );
				}
				else
				{
					resultado = lista_query;
				}
				
				Hashtable hash_valores = Utilidades.LeerArray( resultado );
				
				if( EscribirAtributos ( hash_valores ) == true ) 
				{
					return ( true );
				}
				return ( false );
			}
			catch 
			{
				return ( false );
			}
			
		}
	
	
	  
	  // Implement this method to serialize data. The method is called 
	  // on serialization.
	  public virtual void GetObjectData (System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
	  {
		 // Use the AddValue method to specify serialized values.
		 info.AddValue("Id", "uno");
	  }
	
	
	  // The special constructor is used to deserialize values.
	  protected DataTask (System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
	  {
	  }
   
	}
}
