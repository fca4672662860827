using System;
using System.Collections;
using System.Data;
using Npgsql;
using log4net;

namespace QUAVALIO
{
	/// <summary>
	/// Descripción breve de AccesoDBPostgres.
	/// </summary>
	public class AccesoDBPostgres: AccesoDB		
	{
		private static readonly ILog _logger = LogManager.GetLogger (typeof(AccesoDBPostgres));
		
		protected string A_select = "";
		protected string A_from   = "";
		protected string A_group  = "";
		protected string A_order  = "";
		protected string A_having = "";
		
		protected string A_update			   = "";
		protected string A_lista_modificaciones   = "";
								  
		
		protected string A_delete = "";
		
		protected string A_where = "";
		
		protected string A_insert			 = "";	
		protected string A_lista_campos		 = "";
		protected string A_lista_valores	 = "";
		protected string A_select_insert	 = "";
									   

		

		protected string Db_String_Conexion;
		protected IDbConnection Db_Conexion;
		protected IDbCommand Db_Comando;
		protected IDataReader Db_Reader;
		
		protected IDbTransaction Db_Transaccion;
		

		

		private static ArrayList ListaTransacciones = new ArrayList();
		
		private static ArrayList ListaConexiones = new ArrayList();



		/// <summary>
		/// Metodo para abrir un lector de datos
		/// </summary>
		/// <returns>objeto DataReader</returns>
		public override IDataReader AbrirLector()
		{
			_logger.Info("Abro Reader con el comando sql " + Db_Comando);
			Db_Reader = Db_Comando.ExecuteReader();		

			// Devolvemos el Data Reader
			return Db_Reader;
		}
		
		/// <summary>
		/// Metodo que crea un comando para ejecutarlo
		/// </summary>
		/// <param name="sql">String que contiene SQL a ejectuar</param>
		public override void AbrirComando(string sql)
		{
			// Creamos el Comando
			_logger.Info("Creo Comando con CreateCommand");
			Db_Comando = Db_Conexion.CreateCommand();

			// asignamos el DBCommand
			// de la cadena sql pasada como parámetro
			Db_Comando.CommandText = sql;
			_logger.Info("Fin Crear Comando");
		}
		
		/// <summary>
		/// Metodo para cerrar el lector
		/// </summary>
		public override void CerrarLector()
		{
			Db_Reader.Close();
			Db_Reader=null;
		}
		
		/// <summary>
		/// Metodo para cerrar el comando
		/// </summary>
		public override void CerrarComando() 
		{
			Db_Comando.Dispose();
			Db_Comando=null;
		}
		
		/// <summary>
		/// Metodo que asigna comando sql a una transaccion ya iniciada
		/// </summary>
		/// <param name="sql">String con el comando sql que se asigna a la transaccion</param>
		public override void AbrirComandoTransaccion(string sql)
		{
			if (Db_Conexion==null) {
				Conectar();
			}
			// Creamos el Comando
			try 
			{
				_logger.Info("Entro en comando transaccion "+sql);
				_logger.Info("Tengo Db_conexión? "+Db_Conexion.ToString());
				Db_Comando = Db_Conexion.CreateCommand();
				Db_Transaccion = Db_Conexion.BeginTransaction(IsolationLevel.ReadCommitted);
				Db_Comando.Transaction=Db_Transaccion;
				// Asignamos el DBCommand
				// de la cadena sql pasada como parámetro
				Db_Comando.CommandText = sql;
			}
			catch (Exception e) {
				_logger.Error("Error al crear comando en conexión",e);
			}
			
		}
		
		/// <summary>
		/// Metodo que ejecuta una consulta de SQL de tipo Escritura
		/// </summary>
		/// <returns>el numero de registros afectados</returns>
		public override int AbrirEscritor()
		{
			
			int ejecuciones_realizadas;
			try 
			{
				_logger.Info("Ejecuto Non Query");
				ejecuciones_realizadas = Db_Comando.ExecuteNonQuery();
			
				// Devolvemos el resultado
			
				return ejecuciones_realizadas;
			}
			catch (Exception e) {
				_logger.Error("Error db comando executeNonQuery en AbrirEscrito",e);
				err.SetCodigo(e.Message);
			}

			return -1;
		}
		
		/// <summary>
		/// Metodo que ejcuta un commit de los comandos asignados a la transaccion
		/// </summary>
		public override void AceptarComandoTransaccion()
		{	
			try
			{
				_logger.Info("commit Transaccion");
				Db_Transaccion.Commit();
			}
			catch (Exception e) {
				_logger.Error("Error aceptar comando Transaccion",e);
			}
		}
		
		/// <summary>
		/// Metodo que ejecuta un rollback de los comandos asignados a la transaccion
		/// </summary>
		public override void CancelarComandoTransaccion()
		{
			Db_Transaccion.Rollback();
		}
			
		/// <summary>
		/// Método para limpiar los parámetros usados en UPDATE
		/// </summary>
		public override void LimpiarParametrosUpdate()
		{
			A_where					= "";
			A_from					= "";
			A_lista_modificaciones	= "";
			A_update				= "";
		}
		
		/// <summary>
		/// Método para limpiar los parámetros usados en INSERT
		/// </summary>
		public override void LimpiarParametrosInsert()
		{
			A_insert = "";
			A_lista_valores = "";
			A_lista_campos = "";
			A_select_insert = "";
		}
		
		/// <summary>
		/// Método para limpiar los parámetros usados en SELECT
		/// </summary>
		public override void LimpiarParametrosSelect()
		{
			A_select = "";
			A_from   = "";
			A_where  = "";
			A_group  = "";
			A_having = "";
			A_order  = "";
		}
		
		/// <summary>
		/// Método para limpiar los parámetros usados en DELETE
		/// </summary>
		public override void LimpiarParametrosDelete()
		{
			A_delete	= "";
			A_where		= "";
		}
		
		/// <summary>
		/// Método para cerrar la conexión con la base de datos
		/// </summary>
		public override void Desconectar()
		{
			// Cerramos la conexion
			_logger.Info("Desconectar de la Base de Datos");
			if (Db_Conexion!=null)
			{
				try 
				{
				
					Db_Conexion.Close();
					Db_Conexion=null;					
				}
				catch (Exception e) {
					_logger.Error("Error al Cerrar conexión Base de datos",e);
				}
			}
		}

		/// <summary>
		/// Método para añadir un comando que agrupará para realizar una transacción
		/// </summary>
		/// <returns>entero que indica el id de la transaccion</returns>
		public override int AddTransaccion()
		{	
			_logger.Info("Añado Transacción AddTransaccion "+CadenaConexionSinClave());
			// Creamos la conexion con la String de conexion que se le pasa
			string temp = Db_String_Conexion;
			_logger.Info("String Conexión "+CadenaConexionSinClave());
			IDbConnection nueva_conexion = new NpgsqlConnection(temp);
			_logger.Info("definida conexion nueva");
			// Abrimos la conexión con la base de datos
			nueva_conexion.Open();
			_logger.Info("Abro conexión");
			// Creamos la conexión para la transaccion
			IDbCommand  nuevo_comando =  nueva_conexion.CreateCommand();
			_logger.Info("Creado comando conexion");
			// Ponemos la transacción a ejecutar
			nuevo_comando.Transaction=nueva_conexion.BeginTransaction(IsolationLevel.Serializable);
			_logger.Info("comienzo transaccion");
			// Conexión y transacción se añaden juntas y sin otra petición en medio: el número
			// devuelto indexa las dos listas
			lock (ListaTransacciones)
			{
				// Añadimos la conexión a la lista de conexiones
				ListaConexiones.Add(nueva_conexion);
				_logger.Info("Add conexión nueva");
				// La atamos a la lista de transacciones
				_logger.Info("Añado Transaccion");
				return ListaTransacciones.Add(nuevo_comando);
			}
		}
	
		/// <summary>
		/// Método para ejecutar una transaccion
		/// </summary>
		/// <param name="numero_transaccion">identificador de la transacción a ejecutar</param>
		/// <returns>booleano indicando si se ha llevado a cabo o no</returns>
		public override bool EjecutaTransaccion(int numero_transaccion)
		{
			_logger.Info("Ejecuta la transaccion");
			return TerminarTransaccion(numero_transaccion, false);
		}
		
		/// <summary>
		/// Método para cancelar una transaccion
		/// </summary>
		/// <param name="numero_transaccion">identificador de la transacción a cancelar</param>
		/// <returns>booleano indicando si se ha llevado a cabo o no</returns>
		public override bool CancelaTransaccion(int numero_transaccion)
		{
			return TerminarTransaccion(numero_transaccion, true);
		}
		
		/// <summary>
		/// Método que ejecuta o cance una transacción completamente
		/// </summary>
		/// <param name="numero_transaccion">identificador de la transacción</param>
		/// <param name="cancelarla">booleano que indica si queremos ejecutarla o cancelarla</param>
		/// <returns>booleano que indica si la transaccion se ha llevado a cabo sin problemas o no</returns>
		public bool TerminarTransaccion(int numero_transaccion, bool cancelarla)
		{
			try 
			{
				// La sacamos de la lista de transacciones
				IDbCommand transaccion_temp = (IDbCommand) ListaTransacciones[numero_transaccion];
				ListaTransacciones[numero_transaccion] = null;
			
				// Nos quedamos con la transacción
				// y para llevarla a cabo
				if (!cancelarla)		transaccion_temp.Transaction.Commit();
				else					transaccion_temp.Transaction.Rollback();

				// Recuperamos la conexión y le ponemos close
				IDbConnection conexion_temp = (IDbConnection) ListaConexiones[numero_transaccion];
				ListaConexiones[numero_transaccion] = null;
							
				// Le hacemos close a la conexion
				conexion_temp.Close();

				// Devolvemos la transaccion ok.
				return true;
			} 
			catch 
			{
				// Devolvemos la transacción nok.
				return false;
			}
		}

		/// <summary>
		/// Método para formar la consulta de tipo SELECT mediante las variables del _a de DAO
		/// </summary>
		/// <returns>Array de 2 posiciones que 0 -> consulta en SQL y 1 -> campos que ha de tener la query</returns>
		private  string[] Formar_Select()
		{
			string SQLSelect="" ;
			string temp_select = "";
			string temp = "";
			string campo_hash="";
			string campos_respuesta_select = "";
			if (A_select.Length>0) {
				_logger.Debug("A_Select asignado "+A_select);
				Array a_args_select = A_select.Split(',');
				for (int a=0;a<a_args_select.Length;a++) 
				{
					if (a_args_select.GetValue(a).ToString().ToUpper().Trim().IndexOf("MAX")==0 ||
						a_args_select.GetValue(a).ToString().ToUpper().Trim().IndexOf("SUM")==0|| 
						a_args_select.GetValue(a).ToString().ToUpper().Trim().IndexOf("MIN")==0||
						a_args_select.GetValue(a).ToString().ToUpper().Trim().IndexOf("COUNT")==0||
						a_args_select.GetValue(a).ToString().ToUpper().Trim().IndexOf("AVG")==0 ||
						a_args_select.GetValue(a).ToString().ToUpper().Trim().IndexOf("COALESCE")==0)
					{
						_logger.Debug("Entro para hacer cambios en el query por funciones");
						temp      = a_args_select.GetValue(a).ToString().Replace('(','_');

						temp = temp.Replace(')',' ');
						temp = temp.Replace('.','_');
						campo_hash = temp.Trim().Replace(' ','_');
						campo_hash = campo_hash.Trim().Replace('+','_');
						campo_hash = campo_hash.Trim().Replace('/','_');
						
						temp_select += a_args_select.GetValue(a).ToString() + " as " + campo_hash.Trim();
						
						_logger.Debug("Cadena campo hash "+campo_hash);
						
						campos_respuesta_select+=campo_hash;
					}
					else
					{
						_logger.Debug("Asigno directamente array_select");
						temp_select += a_args_select.GetValue(a);
						campos_respuesta_select += a_args_select.GetValue(a);
						
					}
					if (a != a_args_select.Length-1)
					{
						_logger.Debug("Add una coma en select modificado");
						temp_select += ",";
						campos_respuesta_select += ",";
					}
				} //FIN
					
						// Formo finalmente el SELECT con todos los parametros añadidos
			
				SQLSelect = "SELECT " + temp_select;
				_logger.Debug("PASO 1 "+SQLSelect);
			
				if (A_from.Length > 0)
				{
					SQLSelect += " FROM " + A_from;
				}
				_logger.Debug("PASO 2 "+SQLSelect);
				if (A_where.Length > 0)	
				{
					SQLSelect += " WHERE " + A_where;
				}
				_logger.Debug("PASO 3 "+SQLSelect);
				if (A_group.Length > 0)
				{	
					SQLSelect += " GROUP BY " + A_group;
				}
				_logger.Debug("PASO 4 "+SQLSelect);
				if (A_having.Length > 0)
				{	
					SQLSelect += " HAVING " + A_having;
				}
				_logger.Debug("PASO 5 "+SQLSelect);
				if (A_order.Length > 0)
				{	
					SQLSelect += " ORDER BY " + A_order;
				}
				
				SQLSelect += ";";
				_logger.Debug("PASO 6 "+SQLSelect);
			
					

							
				// Limpiamos y terminamos
			}
			LimpiarParametrosSelect();
			_logger.Debug("Despues de limpiar parametros");
			string[] respuesta = new string[2];
			respuesta[0] = SQLSelect;
			respuesta[1] = campos_respuesta_select;
			_logger.Debug("Justo antes de devolver "+respuesta[0]+" y "+respuesta[1]);
			return   respuesta;
		
		}// END Formar_Select

		
		/// <summary>
		/// Método para recuperar los ids de la secuencia de la transaccion actual
		/// </summary>
		/// <returns>numero actual de la secuencia sin haberse actualizado</returns>
		public override string GetSecuencia()
		{ 
			SetSelect("adsrc");
			SetFrom("pg_attrdef","","");
			SetWhere("adsrc like 'nextval(''"+A_insert+"_id%' or adsrc like '%public."+A_insert+"_id%'");

			ArrayList lista_resultado_select = EjecutaSelect();
			
			if (Utilidades.TieneElementos(lista_resultado_select)) 
			{
				Hashtable t = Utilidades.LeerArray(lista_resultado_select);
				string secuencia = t["adsrc"].ToString().Replace("::regclass)",")");
				return secuencia.Replace("nextval","currval");
			}
			else 
				return "";
		}

		/// <summary>
		/// Método para ejecutar un comando en una transaccion guardada
		/// </summary>
		/// <param name="numero_transaccion">identificador de la transacción</param>
		/// <returns>objeto que contiene distinto valores en base a la consulta sql que le añadimos dependiendo del lugar en el que se encuentre (insert, update, delete o select)</returns>
		public override object AddQueryToTransaccion(int numero_transaccion)
		{
			string SQL = "";
			ArrayList lineas_resultado = new ArrayList();

			try {
				# region insert
				IDbCommand comando = ((IDbCommand) ListaTransacciones[numero_transaccion]);
				if ((A_insert.Length> 0) && (A_lista_campos.Length > 0) && ((A_lista_valores.Length > 0) || (A_select_insert.Length>0)))
				{
					// Primero guardamos la secuencia actual
					try 
					{
						_logger.Debug("recupero secuencia");
						string secuencia = GetSecuencia();
						
					
						// Segundo ejecutamos el insert	
						_logger.Debug("Construyo SQL");
						if (A_lista_valores.Length > 0)
						{
							SQL = "INSERT INTO " + A_insert + 
								" (" + A_lista_campos + ") " +
								"VALUES ("+ A_lista_valores + ")";
						}
						else
						{
							SQL = "INSERT INTO " + A_insert + 
								" (" + A_lista_campos + ") " +
								A_select_insert;
						}
						_logger.Debug("Asigno SQL "+SQL);
						comando.CommandText = SQL;
						_logger.Debug("Ejecuto SQL");
						int resInsert = comando.ExecuteNonQuery();
						
						_logger.Debug("Limpio parametros del Insert");
						LimpiarParametrosInsert();
						
						char[] delimitador = new char[] { '\'' };
						_logger.Debug("split de la secuencia en un array");
						string [] cadena_seqs = secuencia.Split(delimitador);
						_logger.Debug("Array string secuencia "+cadena_seqs.ToString());
						Object id_actual = 0;
						// Tiene que tener id el insert (un INSERT ... SELECT sin filas no usa la secuencia)
						if (secuencia.Length>0 && resInsert != 0)
						{	
							// Recuperamos el id actual de la secuencia
							_logger.Debug("Recupero secuencia con currval");
							SQL = "select currval('"+cadena_seqs[1]+"')";
							comando.CommandText = SQL;
			
							IDataReader lector = comando.ExecuteReader();
							_logger.Debug("Ejecutado el lector en la transaccion");
							while (lector.Read()) 
							{
							
								id_actual  = lector.GetValue(0);
								_logger.Debug("Recuerpo el valor id_actual");
								
							}
							lector.Close();
						}
						_logger.Debug("id_actual: "+int.Parse(id_actual.ToString()));
						return int.Parse(id_actual.ToString());
					}
					catch (Exception e) {
						_logger.Debug("Hay error y excepcion");
						err.SetCodigo(e.Message);
						// Se deshace y cierra la transacción guardada en la que falló el insert
						CancelaTransaccion(numero_transaccion);
						_logger.Debug(e.Message);
						return -1;				
					}
				}
				# endregion

				# region update
				if ((A_update.Length > 0) && (A_lista_modificaciones.Length > 0))
				{
					_logger.Debug("Transaccion update de la base de datos");
					SQL = "UPDATE " + A_update + " SET " + A_lista_modificaciones;

					if (A_from.Length > 0)
					{	
						SQL += " FROM " + A_from;
					}

					if (A_where.Length > 0)
					{	
						SQL += " WHERE " + A_where;
					}
					_logger.Debug("Update Sql construido "+SQL);
					comando.CommandText = SQL;

					int resultado = comando.ExecuteNonQuery();
					
					LimpiarParametrosUpdate();
					return resultado;
				}
				#endregion

				# region delete
				if (A_delete.Length > 0)
				{
					SQL = "DELETE FROM " + A_delete;

					if (A_where.Length > 0)
					{	
						SQL += " WHERE " + A_where;
					}

					comando.CommandText = SQL;

					int resultado = comando.ExecuteNonQuery();

					LimpiarParametrosDelete();
					return resultado;
				}
				# endregion

				# region select
				if (A_select.Length > 0)
				{
					SQL = Formar_Select()[0];

					comando.CommandText = SQL;

					int indice_select = SQL.IndexOf("SELECT", 0, StringComparison.OrdinalIgnoreCase);
					int indice_from = SQL.IndexOf("FROM", 0, StringComparison.OrdinalIgnoreCase) ;
					string campos_seleccionados = "";
					// comprobar que se pasa la posicion inicial de los campos que nos interesa que no tiene por que se el 0
					if (indice_select != -1)
					{
						if (indice_from != -1)
						{
							campos_seleccionados = SQL.Substring(indice_select+6, indice_from - indice_select - 6);
						}
						else
						{
							campos_seleccionados = SQL.Substring(indice_select+6);
						}

						IDataReader lector = comando.ExecuteReader();

						char[] delimitador = new char[] { ',' }; 
						Array campos = campos_seleccionados.Split(delimitador);
					
						while (lector.Read()) 
						{
						Hashtable temp = new Hashtable();
						
							for( int f = 0 ; f < lector.FieldCount ; f++ )
							{
								temp[lector.GetName(f)] = lector.GetValue(f);
							}

							lineas_resultado.Add(temp);
						}
						lector.Close();

						return lineas_resultado;
					}
				}
				#endregion
			} 
			catch (Exception e){
				_logger.Debug("Hay error y excepcion al ejecutar");
				_logger.Debug(e.Message);
				return false;
			}
			return false;
		}
		
		/// <summary>
		/// Método para transformar un valor de tipo double a uno que pueda ser asimilado por la base de datos
		/// </summary>
		/// <param name="valor">double a transformar</param>
		/// <returns>valor transformado</returns>
		public override string DoubleToNumeric(double?valor)
		{
			string resultado = "null";
			if (valor != null) resultado = valor.ToString().Replace(",",".");
			return resultado;
		}
		
		/// <summary>
		/// Método para configurar la cadena de conexión con la base de datos
		/// </summary>
		/// <param name="servidor">dirección ip o nombre del servidor</param>
		/// <param name="puerto">puerto de escucha</param>
		/// <param name="db">nombre de la base de datos</param>
		/// <param name="usuario">nombre del usuario para conectar a la base de datos</param>
		/// <param name="password">clave del usuario</param>
		public override void Configurar(string servidor, string puerto, string db, string usuario, string password) 
		{
			Db_String_Conexion = "Server="
											+ servidor +
											";Port="
											+ puerto +
											";Database="
											+ db +
											";User ID="
											+ usuario +
											";Password="
											+ password + ";Encoding=UTF8;Pooling=True;MaxPoolSize=100;CommandTimeout=0;";
		}
		
		/// <summary>
		/// Devuelve la cadena de conexión sin la clave para poder registrarla
		/// </summary>
		/// <returns>cadena de conexión con la clave oculta</returns>
		private string CadenaConexionSinClave()
		{
			if (Db_String_Conexion == null) return "";
			return System.Text.RegularExpressions.Regex.Replace(Db_String_Conexion, "Password=[^;]*", "Password=****", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		}
		
		/// <summary>
		/// Método para conectar a la base de datos
		/// </summary>
		public override void Conectar()
		{	
			_logger.Info ("Conectando con la Base de datos String "+CadenaConexionSinClave());
			
			if (Db_Conexion!=null)
			{
				_logger.Info("Desconecto porque ya hay conexión ");
				Desconectar();
			}
			try 
			{
				Db_Conexion = new NpgsqlConnection(Db_String_Conexion);
				_logger.Info("Abro la conexión ");
				Db_Conexion.Open();
			}
			catch (Exception e) 
			{
				_logger.Error("Error al abrir conexión con base de datos ",e);
			}
			
		}
		
		/// <summary>
		/// Método para ejecutar un INSERT en la base de datos (previamente se han de asignar los parámetros mediante los appends de los campos
		/// </summary>
		/// <returns>identificador del id de la secuencia</returns>
		public override int EjecutaInsert()
		{
			Conectar();
			
			err.Clean();
			if ((A_insert.Length > 0) && ((A_lista_campos.Length > 0) || (A_select_insert.Length>0)) && 
				((A_lista_valores.Length > 0) || (A_select_insert.Length>0)))
			{
				

				
				try 
				{
					// Primero guardamos la secuencia actual
					string secuencia = GetSecuencia();
					// Segundo ejecutamos el insert
					string SQL = "";

					if (A_lista_valores.Length > 0 && A_lista_campos.Length>0)
					{
						SQL = "INSERT INTO " + A_insert + 
							" (" + A_lista_campos + ") " +
							"VALUES ("+ A_lista_valores + ")";
					}
					else if (A_lista_campos.Length>0 &&  A_select_insert.Length>0)
					{
						SQL = "INSERT INTO " + A_insert + 
							" (" + A_lista_campos + ") " +
							A_select_insert;
					}
					else if (A_select_insert.Length>0)
					{
						SQL = "INSERT INTO " + A_insert + " " + A_select_insert;
					}
					
					_logger.Info("Limpio parametros Info");
					LimpiarParametrosInsert();
									
					_logger.Info("abro comando transacción");
					AbrirComandoTransaccion(SQL);
			
					_logger.Info("Ejecutar Insert en la base de datos "+SQL);
					int resInsert= AbrirEscritor();
					int id_actual = 0;
					// Tiene que tener id el insert (un INSERT ... SELECT sin filas no usa la secuencia)
					if (secuencia.Length>0 && resInsert != 0)
					{	
						// Recuperamos el id actual de la secuencia

						Db_Comando.CommandText = "SELECT "+ secuencia;

						IDataReader lector = AbrirLector();
						lector.Read();

						id_actual  = int.Parse(lector[0].ToString());
						_logger.Info("Id actual de la transaccion "+id_actual.ToString());
					
						CerrarLector();
					}
					

					AceptarComandoTransaccion();
					_logger.Info("Insert ejecutado");
					Desconectar();
					
					return id_actual;		

				}
				catch (Exception e) 
				{	
					_logger.Error("Error al ejecutar Insert ",e);
					err.SetCodigo(e.Message);
					CancelarComandoTransaccion();
					Desconectar();
					return -1;	
				}
			} 
			else 
			{
				_logger.Debug("Insert sin parametros");
				LimpiarParametrosInsert();
				err.SetCodigo("INSERT: PARAMETROS VACIOS");
				Desconectar();
				return -1;
			}
		}

		/// <summary>
		/// Método para ejecutar un UPDATE en la base de datos (previamente se han de asignar los parámetros mediante los appends de los campos
		/// </summary>
		/// <returns>entero indicando el numero de registros que se han actualizado</returns>
		public override int EjecutaUpdate()
		{
			err.Clean();
			Conectar();
			if ((A_update.Length > 0) && (A_lista_modificaciones.Length > 0))
			{
				try 
				{
					string SQL = "UPDATE " + A_update + " SET " + A_lista_modificaciones;

					if (A_from.Length > 0)
					{	
						SQL += " FROM " + A_from;
					}

					if (A_where.Length > 0)
					{	
						SQL += " WHERE " + A_where;
					}
					_logger.Info("Ejecutar comando Update "+SQL);
					LimpiarParametrosUpdate();

					AbrirComandoTransaccion(SQL);
					int resultado_update = AbrirEscritor();
				
					if(resultado_update>-1)
					{					
						AceptarComandoTransaccion();
						_logger.Info("Ejecutado comando Update");
						Desconectar();
						return resultado_update;
					} 
					else 
					{
						_logger.Error("Error al ejecutar comando Update");
						return -1;
					}
				}
				catch (Exception e) 
				{
					err.SetCodigo(e.Message);
					CancelarComandoTransaccion();
					_logger.Error("Error al ejecutar comando Update ");
					Desconectar();
					return -1;
				} 
				
			} 
			else 
			{
				LimpiarParametrosUpdate();
				err.SetCodigo("UPDATE: PARAMETROS VACIOS");
				_logger.Debug("Update sin parametros");
				Desconectar();
				return -1;
			}
		}
		
		/// <summary>
		/// Método para ejecutar un DELETE en la base de datos (previamente se han de asignar los parámetros mediante los appends de los campos		
		/// </summary>
		/// <returns>entero indicando el numero de registros que se han borrado de la tabla</returns>
		public override int EjecutaDelete()
		{
			
			err.Clean();
			Conectar();
			if (A_delete.Length > 0)
			{
				try 
				{
					
					string SQL = "DELETE FROM " + A_delete;

					if (A_where.Length > 0)
					{	
						SQL += " WHERE " + A_where;
					}

					_logger.Info("Ejecutar comando Delete "+SQL);
					LimpiarParametrosDelete();

					AbrirComandoTransaccion(SQL);
					int resultado_delete = AbrirEscritor();
					
					AceptarComandoTransaccion();
					Desconectar();
					return resultado_delete;
				} 
				catch (Exception e) 
				{
					err.SetCodigo(e.Message);
					CancelarComandoTransaccion();
					_logger.Error("Error ejecutando comando Delete",e);
					Desconectar();
					return -1;
				}
			} 
			else 
			{
				LimpiarParametrosUpdate();
				err.SetCodigo("DELETE: PARAMETROS VACIOS");
				_logger.Debug("Delete con parametros vacios");
				Desconectar();
				return -1;
			}
		}
	
		/// <summary>
		/// Método para borrar una tabla con nombre
		/// </summary>
		/// <param name="nombreTabla">nombre de la tabla a borrar</param>
		/// <returns>booleano con el resultado</returns>
		public override bool BorrarTabla(string nombreTabla)
		{
			err.Clean();
			Conectar();
			if (nombreTabla.Length>0)
			{
				try 
				{				
					string sqlBorrar = "DROP TABLE "+nombreTabla;
					_logger.Info("Ejecutar comando Drop table "+sqlBorrar);
					AbrirComando(sqlBorrar);
					int resultado_delete = AbrirEscritor();
					CerrarComando();
					Desconectar();
					return true;
				} 
				catch (Exception e) 
				{
					err.SetCodigo(e.Message);
					Desconectar();
					_logger.Error("Error ejecutando comando drop table",e);
					return false;
				}
			} 
			else 
			{
				err.SetCodigo("DROP TABLE: ERROR AL EJECUTAR");
				_logger.Debug("DROP TABLE: ERROR AL EJECUTAR");
				Desconectar();
				return false;
			}			
		}
		
		/// <summary>
		/// Método para ejecutar un comando INSERT O UPDATE complejo con distintas WHERE etc...
		/// </summary>
		/// <param name="strSQL">luna query de tipo escritura</param>
		/// <returns>devuelve un booleano indicando si se ha ejecutado correctamente o no</returns>
		public override bool EjecutaInsertUpdate(string strSQL)
		{
			err.Clean();
			Conectar();
			if (strSQL.Length>0)
			{
				try 
				{					
					_logger.Info("Ejecutar comando INSERT UPDATE complejo "+strSQL);
					AbrirComando(strSQL);
					int resultado_delete = AbrirEscritor();
					CerrarComando();
					Desconectar();
					return true;					
				} 
				catch (Exception e) 
				{
					err.SetCodigo(e.Message);
					Desconectar();
					_logger.Error("Error ejecutando comando INSERT UPDATE complejo",e);
					return false;
				}
			} 
			else 
			{
				err.SetCodigo("INSERT UPDATE: ERROR AL EJECUTAR");
				_logger.Debug("INSERT UPDATE: ERROR AL EJECUTAR");
				Desconectar();
				return false;
			}			
		}
		// A time column as the driver the code was written for gave it: a DateTime (today at that
		// hour), whose text has a date and the hour (the reports split it at the space); Npgsql 4
		// gives a TimeSpan.
		private static object Valor(IDataRecord lector, int f)
		{
			object v = lector.GetValue(f);
			return v is TimeSpan && lector.GetDataTypeName(f) == "time" ? (object)DateTime.Today.Add((TimeSpan)v) : v;
		}

		/// <summary>
		/// Método para Ejecutar una consulta de tipo SELECT utilizando los appends de cada variable en concreto
		/// </summary>
		/// <returns>arraylist con los resultados del select</returns>
		public override ArrayList EjecutaSelect()
		{
			err.Clean();
			_logger.Info("Conecto con la Base de Datos en ejecuta select");
			Conectar();
			string SQLSelect="";
			string SQL = "";
			ArrayList lista_resultado_select = new ArrayList();

			string [] cadena = Formar_Select();

			SQLSelect = cadena[0];
			SQL = cadena[0];

			if(SQL.Length == 0)
			{
				err.SetCodigo("SELECT: PARAMETROS VACIOS");
				_logger.Debug("No hay consulta Select");
				Desconectar();
				return (lista_resultado_select);
			}
			else
			{
				try 
				{
					_logger.Info("Ejecutar Select "+SQL);
					AbrirComando(SQL);
					_logger.Info("abierto comando");
					IDataReader Lector = AbrirLector();
					
	
					char[] delimitador = new char[] { ',' };             

					LimpiarParametrosSelect();
					while (Lector.Read()) 
					{
						Hashtable temp = new Hashtable();
						
						for( int f = 0 ; f < Lector.FieldCount ; f++ )
						{
							_logger.Info("tabla_res: "+f.ToString()+" /-/ "+Lector.GetName(f)+ " - "+Lector.GetValue(f));
							temp.Add(Lector.GetName(f), Valor(Lector, f));
						}
						lista_resultado_select.Add(temp);
					}

					CerrarLector();
					_logger.Info("Fin ejecutar Select");
					Desconectar();
					return lista_resultado_select;
				}
				catch(Exception e) 
				{
					System.Console.WriteLine(e);
										
					LimpiarParametrosSelect();
					err.SetCodigo("SELECT: PARAMETROS INCORRECTOS "+SQL);
					_logger.Error("Error al Ejecutar Select "+SQL,e);
					Desconectar();
					return lista_resultado_select;
				}
			}
		}
		
		/// <summary>
		/// Método para ejecutar un comando SELECT en la base de datos en una query ya conocida la instrucción y los campos 
		/// </summary>
		/// <param name="instruccion">query SELECT valida</param>
		/// <param name="campos">campos que ha de tener el comando select</param>
		/// <returns>devolvemos un array con los resultados del Select</returns>
		public override ArrayList EjecutaSelect(string instruccion, string campos)
		{
			err.Clean();
			Conectar();
			string SQLSelect="";
			string SQL = "";
			ArrayList lista_resultado_select = new ArrayList();

			string[] consulta = {instruccion,campos};
			
			SQLSelect = consulta[0];
			SQL = consulta[0];

			if(SQL.Length == 0)
			{
				err.SetCodigo("SELECT: PARAMETROS VACIOS");
				_logger.Debug("Select con parametros vacios");
				Desconectar();
				return (lista_resultado_select);
			}
			else
			{
				try 
				{
					_logger.Info("Ejecutar comando select con parametros "+SQL);
					AbrirComando(SQL);
				
					IDataReader Lector = AbrirLector();
					
					SQLSelect = consulta[1];
				
					char[] delimitador = new char[] { ',' };             
					Array a_args_select = SQLSelect.Split(delimitador);
					
					LimpiarParametrosSelect();
					int i;
					while (Lector.Read()) 
					{
						_logger.Info("dentro de bucle tamaño array "+a_args_select.Length.ToString());
						Hashtable temp = new Hashtable();
						for( i = 0 ; i < a_args_select.Length ; i++ )
						{
							_logger.Info("tabla_res: "+i.ToString()+" /-/ "+Lector.GetName(i)+ " - "+Lector.GetValue(i));
							temp.Add(Lector.GetName(i), Valor(Lector, i));
						}
						lista_resultado_select.Add(temp);
					}

					CerrarLector();

					Desconectar();
					return lista_resultado_select;
				} 
				catch(Exception e) 
				{
					LimpiarParametrosSelect();
					err.SetCodigo("SELECT: PARAMETROS INCORRECTOS "+SQL);
					_logger.Error("Error al ejecutar comando Select",e);
					Desconectar();
					return lista_resultado_select;
				}			
			}			
		}		
		
		/// <summary>
		/// Método para asignar el parámetro having que viene de SQL
		/// </summary>
		/// <param name="having">cadena que representa el having de SQL</param>
		public override void SetHaving(string having)
		{						
			A_having = having;	
		}
		
		/// <summary>
		/// Método para asignar los campos del select que vienen separados por comas
		/// </summary>
		/// <param name="campos">cadena que representa los campos de una clausula select</param>
		public override void SetSelect(string campos)
		{
			campos = campos.Replace("CUENTA","COUNT");
			A_select = campos;
		}
		
		/// <summary>
		/// Método para asignar el parámetro group by
		/// </summary>
		/// <param name="group">cadena que representa los campos de agrupación</param>
		public override void SetGroupBy(string group)
		{						
			A_group = group;	
		}
		
		/// <summary>
		/// Método para asignar el parámetro order by
		/// </summary>
		/// <param name="order">cadena que representa los campos por los que se realizará la ordenación</param>
		public override void SetOrderBy(string order)
		{						
			A_order = order;	
		}
		
		/// <summary>
		/// Método para asignar el parámetro Update que viene de SQL (formato UPDATE &lt;cadena&gt;)
		/// </summary>
		/// <param name="update">cadena que representa la clausula update</param>
		public override void SetUpdate(string update)
		{			
			A_update = update;				
		}	
		
		/// <summary>
		/// Método para asignar la tabla de la clausula delete
		/// </summary>
		/// <param name="delete">cadena que representa el nombre de la tabla</param>
		public override void SetDelete(string delete)
		{			
			A_delete = delete;				
		}			
		
		/// <summary>
		/// Método para asignar la tabla de la clausula insert
		/// </summary>
		/// <param name="insert">cadena que representa la clausula insert</param>
		public override void SetInsert(string insert)
		{
			A_insert = insert;			
		}		
		
		/// <summary>
		/// Método para asignar los campos que ha de llevar un insert
		/// </summary>
		/// <param name="lista_campos">lista de los campos separados por comas</param>
		public override void SetInsertCampos(string lista_campos)
		{
			A_lista_campos = lista_campos;
		}
		
		/// <summary>
		/// Método para asignar los valores que ha de llevar la consulta de un insert
		/// </summary>
		/// <param name="lista_valores">lista de valores separados por comas</param>
		public override void SetInsertValores(string lista_valores)
		{
			A_lista_valores = lista_valores;
		}
		
		/// <summary>
		/// Método para Setear la query SEELCT del insert
		/// </summary>
		/// <param name="senteceSql">consulta SELECT</param>
		public override void SetInsertSelect(string senteceSql)
		{
			A_select_insert = senteceSql;
		}
		
		/// <summary>
		/// Método para asignar el from de una consulta SQL
		/// </summary>
		/// <param name="tablas">tablas separadas por comasS</param>
		/// <param name="tipo_join">tipos de joins</param>
		/// <param name="campos">campos de condición del join</param>
		public override void SetFrom(string tablas, string tipo_join, string campos)
		{
		
			string from = ConstruirJoin(tablas,tipo_join,campos);
		
			A_from = from;
			
		}

		/// <summary>
		/// Método para asignar el from de una consulta SQL
		/// </summary>
		/// <param name="from">forula from</param>
		public override void SetFrom(string from)
		{
			A_from = from;		
		}

		/// <summary>
		/// Método para asignar la lista de campos a modificar de la clausula update
		/// </summary>
		/// <param name="lista_modificaciones">separados por comas</param>
		public override void SetModificaciones(string lista_modificaciones)
		{			
			A_lista_modificaciones = lista_modificaciones;				
		}
		
		/// <summary>
		/// Método para asignar el parámetro where
		/// </summary>
		/// <param name="where">cadena que representa la parte where de la consulta</param>
		public override void SetWhere (string where)
		{
			// Sustituimos los joins que vengan en el where para restricciones, solo se ponen como cadenas de caracteres y las subconsultas a nivel de where

			string in_string = " IN ";
			int posicion = where.IndexOf(in_string);
			if (posicion != -1) 
			{
				string temp_where = where.Substring(0,posicion);

				string temp = BuscaSubconsulta(where.Substring(posicion));
				A_where = temp_where + " " + temp;
			} 
			else 
			{
				A_where = where;
			}
		}// END SetWhere

		/// <summary>
		/// Método que formará el From correcto de las tablas con su tipo de join y sus campos dependiendo de las posiciones de las comas
		/// </summary>
		/// <param name="tablas">tablas con las que se realizará el join</param>
		/// <param name="tipo_join">tipo de join entre las tablas</param>
		/// <param name="campos">campos que se utlizarán en las condiciones del join</param>
		/// <returns>cadena que representa el from formado</returns>
		private string ConstruirJoin(string tablas, string tipo_join,string campos)
		{
			char[] delimitador = new char[] { ',' };

			// Sacamos todas las comas menos las de los parentesis
			int i = 0;
			int j =0;
			while (i < campos.Length)
			{
				if(campos[i] == '(')
				{
					campos = campos.Substring(0,i)+campos.Substring(i+1,campos.Length-i-1);
					j++;
				}
				else if (campos[i] == ')' && j>0)
				{
					campos = campos.Substring(0,i) + campos.Substring(i+1,campos.Length-i-1);
					j--;
				}
				i++;
			}

			Array a_campos = campos.Split(delimitador);	// Separador campos del join ',' 
			Array a_tablas = tablas.Split(delimitador);	// Separador de las tablas del join ','
			Array a_tipo_join = tipo_join.Split(delimitador); // Separador del tipo de joins ','

			int k = 0; // Posicion join que recorrerá el array de join y de campos

			string resultado = "";

			// Formación del FROM de distintas tablas
			if (tipo_join.Length > 0)
			{
				if (((a_campos.Length * 2) == a_tablas.Length) && ((a_tipo_join.Length * 2 ) == a_tablas.Length))
				{
					for (int x = 0; x < a_tablas.Length; x++)
					{
						// Recorremos el join y sus campos asociados
						if (x % 2 == 1)	resultado += " " + a_tipo_join.GetValue(k).ToString() + " ";
						
						if (x % 2 == 0 && x > 0)	resultado += ", ";
						
						resultado += " " + a_tablas.GetValue(x).ToString() + " ";
	
						if (x % 2 == 1)
						{
							resultado += " " + a_campos.GetValue(k).ToString() + " ";
							k = k + 1;
						}
					}
				}
				else
				{
					throw new Excepcion_SQL ("FROM MAL FORMADO");
				}
			}
			else
			{
				resultado = tablas;
			}
			return resultado;
		}// Fin ConstruirJoin
	
		private string SepararFrom (string sql) 
		{
			int posicion_from = sql.IndexOf("FROM");
			int posicion_where = sql.IndexOf("WHERE");
			string tablas_from = "";

			if (posicion_where != -1)
			{
				tablas_from = sql.Substring(posicion_from+4,posicion_where - posicion_from - 4);
			} 
			else 
			{
				tablas_from = sql.Substring(posicion_from + 4);
			}

			return tablas_from;
		}

		private string FormarFromValido(string sql) 
		{
			int posicion_from = sql.IndexOf("FROM");
			int posicion_where = sql.IndexOf("WHERE");
			string froms = "";

			if (posicion_where != -1)
			{
				froms = sql.Substring(posicion_from+4,posicion_where - posicion_from - 4);
			} 
			else 
			{
				froms = sql.Substring(posicion_from + 4);
			}

			string string_delimitador_from = "@" ;
			char [] delimitador_from = string_delimitador_from.ToCharArray();

			int temp = froms.IndexOf (string_delimitador_from);
			

							
			if (temp != -1) 
			{
				Array a_argumentos_from = froms.Split(delimitador_from);
				string froms_validos = ConstruirJoin(a_argumentos_from.GetValue(0).ToString(),a_argumentos_from.GetValue(1).ToString(),a_argumentos_from.GetValue(2).ToString());

				return froms_validos;
			} 
			else 
			{
				return froms;
			}
		}

		private int PosicionFinalParentesis(string where, int posicion_inicial)
		{
			int numero_parentesis = 0;
			int temp = posicion_inicial;
			bool match = false;
			
			while (temp < where.Length)
			{
				if (where[temp] == '(') 
				{
					numero_parentesis++;
					match = true;
				} 
				else if (where[temp] == ')') 
				{
					numero_parentesis--;
				}
				if (numero_parentesis == 0 && match) break;
				temp++;
			}
			return temp;
		}// Fin PosicionFinalParentesis

private string BuscaSubconsulta(string where) 
{
	string string_busqueda = " IN ";
	int posicion = where.IndexOf(string_busqueda);
	string temp = where;
		
	if (posicion != -1) 
	{
		int posicion_final = PosicionFinalParentesis(where,posicion);
						
						// Separamos la parte incial de la subquery
						temp = where.Substring(0,string_busqueda.Length + posicion);						

						// Separamos en dos la consulta la final
						string restante_where = where.Substring(string_busqueda.Length + posicion,posicion_final - posicion - string_busqueda.Length + 1);
						string restante_where2 = where.Substring(posicion_final + 1, where.Length - posicion_final - 1);

						string transformar_restante = restante_where.Replace(SepararFrom(restante_where),FormarFromValido(restante_where));

						int position = transformar_restante.IndexOf(string_busqueda);

						string temp_causitica = "";
						
						if (position != -1) 
						{
							
							// Mapeo recursivo hacia atrás

							string resultado_query = BuscaSubconsulta(transformar_restante);

							if (restante_where2.Length >0) {
								temp_causitica = BuscaSubconsulta(restante_where2); 
							}
								
							return temp + " " + resultado_query + " " + temp_causitica;
						}// Fin matcheo
						else 
						{
							if (restante_where2.Length >0) 
							{
								temp_causitica = BuscaSubconsulta(restante_where2); 
							}
					
							return temp + " " + transformar_restante + " " +temp_causitica ;	
						}
	}
	else 
	{
		return temp;
	}// Fin if 	posicion != -1
}// Fin BuscaSubconsulta
}// Fin class AccesoDBPostgres
}// Fin namespace QUAVALIO
