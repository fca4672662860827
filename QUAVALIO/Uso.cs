/*
 * Maps one row of the "uso" table, a water use on a parcel, to an object, and builds report
 * queries over the five use subtype tables. LoadUso fills the fields from a query or a hashtable.
 * SaveUso inserts when A_id is null and updates otherwise, and each insert also adds a uso_activo
 * row. BajaUsoActivo and DeleteUso retire or remove the use, and GetObjectData serializes it with
 * parcel, hydrant and lock data. Every statement goes through the inherited database builder: each
 * method sets its select/from/where or insert/update parts and then executes them. Most failures
 * come back as false plus a code in err, and a non-null A_numTransaccion queues writes in a
 * transaction instead of running them.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using log4net;
using log4net.Config;

namespace QUAVALIO
{
	/// <summary> 
	/// Clase Uso.<br>
	/// Descripcion: esta clase se encarga del manejo de usos del sistema
	/// incluidos usos de tipo: agricolas, ganaderos, industriales o urbanos
	/// <br>
	/// Uso de la clase:<br> 
	/// ~Uso(); Constructor por defecto<br>
	/// <br><b>MAS INFO:</b>
	/// <a href="..\..\doc/Uso/Vistas/CapaLogicaNegocio/Uso.html">doc/Uso/Vistas/CapaLogicaNegocio/Uso</a>
	/// </summary>

    [Serializable]
	public class Uso : CapaNegocioBase, ISerializable 
	{

		#region atributos y construcción de objeto

        /// <summary>
        /// One logger shared by every instance; it traces loading and saving at Info and Debug
        /// level.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("Uso");	
        /// <summary>
        /// Exact row count that SeleccionarFila and GetObjectData accept; zero rows or two or more
        /// rows are treated as "not loaded".
        /// </summary>
        private const int filas_seleccionadas = 1;
		/// <summary>
		/// Key column name, used in the WHERE of updates and deletes and as the hashtable key for
		/// the id in EscribirAtributos and the report loops.
		/// </summary>
		private const string campo="id";
		/// <summary>
		/// Maximum length of tipo, read once from Uso_conf.xml and shared by all instances; while
		/// it is null, SetTipo rejects every value because the lifted comparison with null is
		/// false.
		/// </summary>
		private static int? A_tipo_tamanyo = null;
		/// <summary>
		/// Static flag that lets InitParameters read the XML only on the first construction; later
		/// instances reuse A_tipo_tamanyo.
		/// </summary>
		private static bool check_init = false;
		/// <summary>
		/// Null means the use is not stored yet, so SaveUso inserts; a value makes SaveUso update
		/// that row, and only if the row exists.
		/// </summary>
		protected int? A_id=null;
        protected string A_tipo = "";
        protected int? A_id_usuarioAgua;
        protected int? A_id_usuarioArrendatario;
        protected int? A_id_usuarioGastos;
        /// <summary>
        /// When set, Actualizar, Insertar and BajaUsoActivo queue their statements in this
        /// transaction instead of running them, and EjecutaTransaccion runs the queue later;
        /// DeleteUso overwrites it with a new transaction number.
        /// </summary>
        protected int? A_numTransaccion=null; //para operar por transacciones
        protected int? A_IdParcela;
        protected int? A_IdFinca;
        /// <summary>
        /// Filled only by loading; Insertar writes today's date into fecha_alta on its own, and
        /// BajaUsoActivo writes fecha_baja.
        /// </summary>
        protected DateTime? A_FechaAlta = null;
        protected DateTime? A_FechaBaja = null;
        /// <summary>
        /// Saved differently by value: null makes Actualizar write NULL, a value above 0 is first
        /// resolved through PuntoHidranteParcela, and 0 or below is never written.
        /// </summary>
        protected int? A_IdPuntoHidrante = null;
		/// <summary>
		/// Created only in GetObjectData; CleanUso resets it only if it exists.
		/// </summary>
		protected PuntoHidrante A_obj_puntoHidrante = null;

        /// <summary>
        /// Written to the "Cultivo" serialization entry only when A_Existe_Uso_Cultivo is true;
        /// otherwise null is written.
        /// </summary>
        protected UsoCultivo A_obj_usoCultivo = null;
        protected bool A_Existe_Uso_Cultivo = false;
        /// <summary>
        /// Display name in the form "apellido1 apellido2 nombre", filled only when
        /// withNombreUsuarios is true; the other two name fields work the same way.
        /// </summary>
        protected string A_NameUserAgua = "";
        protected string A_NameUserArrendatario = "";
        protected string A_NameUserGastos = "";
        /// <summary>
        /// When true, Seleccionar inner-joins the three usuario rows and EscribirAtributos reads
        /// the name columns. With those joins, a use that lacks any of its three users is not
        /// found. Nothing in this class sets it to true.
        /// </summary>
        protected bool withNombreUsuarios = false;
		/*
		* Constructor por defecto
		*/
        public Uso()
        {
            // Must run before SetTipo can accept anything, because it is what loads the static
            // length limit.
            InitParameters();
        }

        private void InitParameters()
        {
            // The configuration file is read through Utilidades.GetVariableXml, which takes the
            // element "tipo" and the attribute "tamanyo".
            string xmlFileName = "Uso_conf.xml";
            if (!check_init)
            {
                //CONSTRUCTO CON LOS VALORES PARA LA CONFIGURACION
                A_tipo_tamanyo = Utilidades.GetVariableXml(xmlFileName, "tipo", "tamanyo");
                check_init = true;
            }
        }

        /// <summary>
        /// Controls only whether GetObjectData writes A_obj_usoCultivo or null under "Cultivo".
        /// </summary>
        public void setDatosUsoCultivo(Boolean value)
        {
            A_Existe_Uso_Cultivo = value;
        }
				
		/*
		* Metodo publico que carga un uso desde la base de datos a partir de un id
		* @param id
		* @return bool
		*/
		public bool LoadUso(int? id)
		{
            // For a null id, Nullable.ToString gives an empty string, so this logs no value
            // instead of throwing.
            _logger.Info("Entro en Load Uso " + id.ToString());
			//proceso de carga de uso
            CleanUso();
			_logger.Info("Limpio Uso");
			ArrayList lista_query;
			if((id!=null)) //compruebo que el valor no sea nulo
			{
                // Existe runs the same select as ConsultaBD, so a successful load queries the
                // database twice; the first query only checks for a non-empty result.
                if (Existe(id))
                {
                    _logger.Info("existe identificador ejecuto Consulta");
                    lista_query = ConsultaBD(id);
                    _logger.Info("Llamada a seleccionacir fila para escribir atributos");
                    // SeleccionarFila returns false both when the row count is not one and when a
                    // column fails to parse.
                    if (SeleccionarFila(lista_query))
                    {
                        return true;
                    }
                    else
                    {
                        //no me carga la fila
                        err.SetCodigo("Uso-LoadUso-int?-1");
                        return false;
                    }
                }//si existe id
                else
                {
                    err.SetCodigo("Uso-LoadUso-int?-2");
                    return false;
                }
			}// si el dato no es nulo
			else
			{
				//no me carga el dato el id es null
				err.SetCodigo("Uso-LoadUso-int?-3");
				return false;
			}
			
		}
		/*
		 * Carga un uso dado un hashtable
		 * @param hash_valores
		 * @return bool
		 * */

        public bool LoadUso(Hashtable hash_valores)
        {
            //proceso de carga de uso
            CleanUso();
            // EscribirAtributos has no try here, unlike in SeleccionarFila, so a missing key or a
            // bad number in hash_valores throws out of this overload instead of returning false.
            if (EscribirAtributos(hash_valores))
            {
                return true;
            }
            else
            {
                err.SetCodigo("Uso-LoadUso-Hashtable-1");
                return false;
            }
        }
		/* 
		* Si la consulta contiene registros y es una unica fila escribe los atributos
		* @param lista_query
		* @return bool
		*/
		private bool SeleccionarFila(ArrayList lista_query)
		{
			try
			{
				// Exactly one row is needed; because the query filters on uso.id, more rows could
				// only come from the joins that Seleccionar adds.
				if(lista_query.Count==filas_seleccionadas) //si es una unica fila en la consulta de recupero de registro
				{
					// Utilidades.LeerArray turns the one-row result into the column-to-value table
					// that EscribirAtributos reads.
					Hashtable hash_valores=Utilidades.LeerArray(lista_query);
					if(EscribirAtributos(hash_valores))
					{
						return true;
					}
					else
					{
						//no escribe bien los atributos provocando una excepcion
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
		/*
		* Método para asignar los campos recuperados en la consulta a los atributos del objeto
		* @param hash_valores
		* @return bool	
		*/
		private bool EscribirAtributos(Hashtable hash_valores)
		{
				// The keys id, tipo, id_parcela, the three id_usuario columns, fecha_alta,
				// fecha_baja and id_punto_hidrante must all be present, because ToString on a
				// missing key throws. An empty string leaves the field unchanged, which is null
				// after CleanUso.
				A_id=int.Parse(hash_valores[campo].ToString());
                A_tipo = hash_valores["tipo"].ToString();
                if (hash_valores["id_parcela"].ToString().Length > 0)
                {
                    A_IdParcela = int.Parse(hash_valores["id_parcela"].ToString());
                }
                // id_finca is the only column that may be missing from the hashtable entirely.
                if (hash_valores["id_finca"] != null && hash_valores["id_finca"].ToString().Length > 0)
                    A_IdFinca = int.Parse(hash_valores["id_finca"].ToString());
                if (hash_valores["id_usuario_agua"].ToString().Length > 0)
                {
                    A_id_usuarioAgua = int.Parse(hash_valores["id_usuario_agua"].ToString());
                }
                if (hash_valores["id_usuario_gastos"].ToString().Length > 0)
                {
                    A_id_usuarioGastos = int.Parse(hash_valores["id_usuario_gastos"].ToString());
                }
                if (hash_valores["id_usuario_arrendatario"].ToString().Length > 0)
                {
                    A_id_usuarioArrendatario = int.Parse(hash_valores["id_usuario_arrendatario"].ToString());
                }
                _logger.Debug("la fecha de alta es " + hash_valores["fecha_alta"].ToString());
                if (hash_valores["fecha_alta"].ToString().Length > 0)
                {
                    _logger.Debug("asigno la fecha de alta " + hash_valores["fecha_alta"].ToString());
                    // DateTime.Parse uses the current culture, so the stored text must match the
                    // machine's date format.
                    A_FechaAlta = DateTime.Parse(hash_valores["fecha_alta"].ToString());
                }
                _logger.Debug("la fecha de baja es " + hash_valores["fecha_baja"].ToString());
                if (hash_valores["fecha_baja"].ToString().Length > 0)
                {
                    _logger.Debug("asigno la fecha de baja es " + hash_valores["fecha_baja"].ToString());
                    A_FechaBaja = DateTime.Parse(hash_valores["fecha_baja"].ToString());
                }
                // An empty hydrant value leaves A_IdPuntoHidrante null, and the next Actualizar
                // then writes NULL to the column.
                if (hash_valores["id_punto_hidrante"].ToString().Length > 0)
                {
                    A_IdPuntoHidrante = int.Parse(hash_valores["id_punto_hidrante"].ToString());
                }
                else
                {
                    _logger.Debug("NO TIENE PUNTO HIDRANTE O NO ENCUENTA EL HASH POR ALGO");
                }
                // Name keys are read only in this mode; they exist only when Seleccionar added the
                // joined columns under these aliases.
                if (withNombreUsuarios) {
                    if (hash_valores["useraguaapellido1"].ToString().Length > 0)
                    {
                        // Example: apellido1 "X", apellido2 "Y" and nombre "Z" give "X Y Z". The
                        // name is built only when apellido1 is not empty.
                        A_NameUserAgua = hash_valores["useraguaapellido1"].ToString() 
                            + " "+ hash_valores["useraguaapellido2"].ToString() + " " 
                            + hash_valores["useraguanombre"].ToString();
                    }
                    if (hash_valores["userarrendatarioapellido1"].ToString().Length > 0)
                    {
                        A_NameUserArrendatario = hash_valores["userarrendatarioapellido1"].ToString()
                            + " " + hash_valores["userarrendatarioapellido2"].ToString() + " "
                            + hash_valores["userarrendatarionombre"].ToString();
                    }
                    if (hash_valores["usergastosapellido1"].ToString().Length > 0)
                    {
                        A_NameUserGastos = hash_valores["usergastosapellido1"].ToString()
                            + " " + hash_valores["usergastosapellido2"].ToString() + " "
                            + hash_valores["usergastosnombre"].ToString();
                    }
                }
			// This method never returns false; any failure arrives as an exception from Parse or
			// ToString.
			return true;
			
		}
		#endregion
		#region "Inicio gets"
		/*
		* Metodo para obtener el id de un uso
		* @param void
		* @return int?
		*/
		public int? GetId()
		{
			return A_id;
		}
		/* 
		* Metodo para obtener el tipo del uso
		* @param
		* @return string
		*/
		public string GetTipo()
		{
			return A_tipo;
		}
		/* 
		* Metodo para obtener el id de la parcela
		* @param void
		* @return int?
		*/
		public int? GetParcela()
		{
			// A null parcel returns null and also records Uso-GetParcela-1, so callers can tell
			// "not set" apart through err.
			if(A_IdParcela!=null)
			{
				return A_IdParcela;
			}
			else
			{
				err.SetCodigo("Uso-GetParcela-1");
				return null;
			}
		}
		/* 
		* Metodo para obtener el id del pagador del agua
		* @param void
		* @return int?
		*/
		public int? GetIdUsuarioAgua()
		{
			return A_id_usuarioAgua;
		}
		/* 
		* Metodo para obtener el id del pagador del arrendatario
		* @param void
		* @return int?
		*/
		public int? GetIdUsuarioArrendatario()
		{
			return A_id_usuarioArrendatario;
		}
		/* 
		* Metodo para obtener el id del pagador de todo local
		* @param void
		* @return int?
		*/
		public int? GetIdUsuarioGastos()
		{
			return A_id_usuarioGastos;
		}
		/* 
		* Usuarios del uso cargados de la base de datos (InformeParajeParcelasUsos). Sin usuario
		* se devuelve un Usuario vacio (GetId() null) y queda el codigo de error.
		*/
		public Usuario GetUsuarioAgua()
		{
			return CargarUsuario(A_id_usuarioAgua, "Uso-GetUsuarioAgua-1");
		}
		public Usuario GetUsuarioArrendatario()
		{
			return CargarUsuario(A_id_usuarioArrendatario, "Uso-GetUsuarioArrendatario-1");
		}
		public Usuario GetUsuarioGastos()
		{
			return CargarUsuario(A_id_usuarioGastos, "Uso-GetUsuarioGastos-1");
		}
		/// <summary>
		/// Each call builds a new Usuario and queries it by the "id" column, so repeated getter
		/// calls query again. The object is returned even when loading fails.
		/// </summary>
		private Usuario CargarUsuario(int? id_usuario, string codigo_error)
		{
			Usuario usuario = new Usuario();
			if (!usuario.LoadUsuario(id_usuario, "id"))
			{
				err.SetCodigo(codigo_error);
			}
			return usuario;
		}
		/* 
		* Metodo para obtener la finca, siempre devuelve -1
		* @param
		* @return int?
		*/
		public int? GetFinca()
		{
			// A_IdFinca, whether loaded or set, is read only by Actualizar and never by this
			// getter.
			return -1;
		}
		/* 
		* Metodo para obtener el id del punto hidrante
		* @param
		* @return int?
		*/
		public int? GetPuntoHidrante()
		{
			return A_IdPuntoHidrante;
		}
		#endregion

		#region Inicio save
		/* 
		* Metodo para guardar un uso que controla la INSERCIÓN O ACTUALIZACION dependiendo del id
		* @param void
		* @return bool
		*/
		public bool SaveUso()
		{	
			// These local copies feed the presence checks below.
			int? ip=A_IdParcela;
			_logger.Info("Entro en SaveUso");
			int? pa=A_id_usuarioAgua;
			int? pa2=A_id_usuarioArrendatario;
			int? pa3=A_id_usuarioGastos;
			int? ifi=A_IdFinca;
			int? ih=A_IdPuntoHidrante;
			_logger.Debug("Asignados los valores de Pagadores, punto hidrante, finca, etc");
			_logger.Debug("existe tipo "+A_tipo.Length);
			_logger.Debug("existe valor parcela "+ip.HasValue.ToString());
			_logger.Debug("exise P. Agua " +pa.HasValue.ToString());
			_logger.Debug("Existe Arrendatario " +pa2.HasValue.ToString());
			_logger.Debug("Existe P Gastos " +pa3.HasValue.ToString());

			// Saving needs a non-empty tipo, a parcel and all three users; finca and hydrant are
			// optional. Example: everything set but A_id_usuarioGastos null gives Uso-SaveUso-4,
			// and nothing is written.
			if((A_tipo.Length>0) && ip.HasValue && pa.HasValue && pa2.HasValue && pa3.HasValue) 
			{
				_logger.Debug("Se cumplen las condiciones para proceder a Grabar");
				// An id set with SetId but missing in the table fails with Uso-SaveUso-2; it does
				// not fall back to inserting.
				if(A_id.HasValue) //es una actualizacion
				{
					_logger.Debug("Es una actualizacion de un uso existente");
					if(Existe(A_id))
					{
						if(Actualizar())
						{
							_logger.Debug("Grabación correcta del Uso Actualizacion");
							return true;
						}
						else
						{
							err.SetCodigo("Uso-SaveUso-1");
							_logger.Debug("Uso-SaveUso-1");
							return false;
						}
					}
					else
					{
						err.SetCodigo("Uso-SaveUso-2");
						_logger.Debug("Uso-SaveUso-2");
						return false;
					}
				}
				else
				{
					_logger.Debug("Es una inserción de uso nuevo");
					// Insertar stores the new id in A_id on success and resets it to null on
					// failure, so a retry inserts again.
					if(Insertar()) //es una insercion
					{
						_logger.Debug("Grabación correcta del Uso Inserción");
						return true;
					}
					else
					{
						err.SetCodigo("Uso-SaveUso-3");
						_logger.Debug("Uso-SaveUso-3");
						return false;
					}
				}
				
			}
			else
			{
				err.SetCodigo("Uso-SaveUso-4");
				_logger.Debug("Uso-SaveUso-4");
				return false;
			}
			
		}
		/* 
		* Metodo para actualizar
		* @param void
		* @return bool
		*/
		private bool Actualizar()
		{
			int? ip=A_IdParcela;
			int? pa=A_id_usuarioAgua;
			int? pa2=A_id_usuarioArrendatario;
			int? pa3=A_id_usuarioGastos;
			int? ifi=A_IdFinca;
			int? ih=A_IdPuntoHidrante;
			// The update is built as separate SET and WHERE strings in the shared builder;
			// SetModificaciones and SetWhere below complete it.
			database.SetUpdate("uso");
			string modificaciones;
			// Single quotes in tipo are doubled, so "o'x" becomes 'o''x'.
			// Utilidades.ComprobarClaveAjena formats each nullable key for SQL.
			modificaciones="tipo = '"+A_tipo.Replace("'", "''")+"', id_parcela = "+Utilidades.ComprobarClaveAjena(ip);
			if(!ih.HasValue) // a use taken off its hydrant (DeleteUsoHidrante) is left without one
				modificaciones+=", id_punto_hidrante = NULL";
			// Only positive values reach this branch, so a hydrant of 0 or below leaves the stored
			// id_punto_hidrante unchanged.
			if(ih.HasValue && ih.Value>0) //compruebo que no sea nulo o que no se ha dado de baja el hidrante
			{
				PuntoHidranteParcela pp_hidrante=new PuntoHidranteParcela();
				// Looks up the link between this parcel and the hydrant. If a link exists, its id
				// is stored instead of the raw hydrant id, which matches GetObjectData serializing
				// this field as "IdRelPuntoHidranteParcela".
				pp_hidrante.LoadPuntoHidranteParcela(ip,ih);
				if(pp_hidrante.GetIdHidranteParcela().HasValue)
				{
					int? idph=pp_hidrante.GetIdHidranteParcela();
					modificaciones+=", id_punto_hidrante = "+idph.Value.ToString();
				}
				else
					modificaciones+=" , id_punto_hidrante = "+ih.Value.ToString();
			}
			// id_finca is written only on update; Insertar leaves it out of its column list.
			modificaciones+=", id_finca = "+Utilidades.ComprobarClaveAjena(ifi);
			modificaciones+=", id_usuario_agua = "+Utilidades.ComprobarClaveAjena(pa);
			modificaciones+=", id_usuario_gastos = "+Utilidades.ComprobarClaveAjena(pa3);
			modificaciones+=", id_usuario_arrendatario = "+Utilidades.ComprobarClaveAjena(pa2);					
			database.SetModificaciones(modificaciones);
			// The row is chosen by A_id, which SaveUso has already checked with Existe.
			database.SetWhere(campo+" = "+A_id);
			int resultado;
			// With a transaction, the statement is only queued here, and success means "queued";
			// it runs when EjecutaTransaccion is called.
			if(A_numTransaccion!=null)
				resultado=int.Parse(database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString())).ToString());
			else
				resultado=database.EjecutaUpdate();
			// Only -1 counts as failure, so an update that matches zero rows still returns true.
			if(resultado==-1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
			else
			{
				return true;
			}
				
		}
		/* 
		* Método para insertar un uso nuevo
		* @param void
		* @return bool
		*/
		
		private bool Insertar()
		{	
			_logger.Info("Entro en Insertar Uso");
			int? ip=A_IdParcela;
			int? pa=A_id_usuarioAgua;
			int? pa2=A_id_usuarioArrendatario;
			int? pa3=A_id_usuarioGastos;
			int? ifi=A_IdFinca;
			int? ih=A_IdPuntoHidrante;
			_logger.Debug("Asigno el insert de la tabla");
			database.SetInsert("uso");
			_logger.Debug("Asigno los campos de la tabla");
			// The order of these columns must match the order of the values below: agua, then
			// gastos (pa3), then arrendatario (pa2).
			string campos="tipo, id_parcela, id_usuario_agua, id_usuario_gastos, id_usuario_arrendatario, fecha_alta";
			_logger.Debug("Asigno los valores de los campos del uso");
			string valores="'"+A_tipo.Replace("'", "''")+"',"+Utilidades.ComprobarClaveAjena(ip)+", "+
							Utilidades.ComprobarClaveAjena(pa)+", "+Utilidades.ComprobarClaveAjena(pa3)+", "+ //cambio de posición el arrendatario con el de los gastos
							Utilidades.ComprobarClaveAjena(pa2)+",'"+DateTime.Now.ToShortDateString()+"'";
			PuntoHidranteParcela pp_hidrante=new PuntoHidranteParcela();
			// The hydrant column is added only for a positive id; null, 0 or negative values leave
			// it out of the insert entirely.
			if(ih.HasValue)
			{
				if(ih.Value>0)
				{
					campos+=",id_punto_hidrante";
					pp_hidrante.LoadPuntoHidranteParcela(ip,ih);
					// As in Actualizar, the id of the parcel-hydrant link wins over the raw
					// hydrant id when such a link exists.
					if(pp_hidrante.GetIdHidranteParcela().HasValue) //si no devuelve nulo es que le he cargado el valor del hidrante el existente en esa parcela
					{
						int? idph=pp_hidrante.GetIdHidranteParcela();
						valores+=", "+idph.Value.ToString();
					}
					else
						valores+=", "+ih.Value.ToString();
				}
			}
			// Columns and values go into the builder only after the optional hydrant has been
			// appended to both strings.
			database.SetInsertCampos(campos);
			database.SetInsertValores(valores);
			
			_logger.Debug("Compruebo si existe transaccion");
			// The transaction path queues the uso insert and reads the returned value as the new
			// id; the uso_activo insert is then queued with that id in the same transaction.
			if(A_numTransaccion!=null) // si existe el numero de transacción
			{
				_logger.Debug("Añado el query a la transaccion");
				object obj=database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
				_logger.Debug("Recupero el id resultado del insert");
				// The object returned by the transaction call is parsed as the new id; -1 means
				// the queueing failed.
				A_id=int.Parse(obj.ToString());
				int? id_uso=A_id;
				if(id_uso==-1 || id_uso==null)
				{
					_logger.Debug("Error al recuperar el id del insert");
					err.AddListaErrores(database.GetError().GetLista());
					_logger.Debug(database.GetError().GetLista());
					// A_id is reset so that SaveUso treats the object as new again.
					A_id=null;
					return false;
				}
				else
				{
					// Every new use gets a companion uso_activo row whose id_uso is the new id;
					// the builder is reloaded for this second table.
					campos="id_uso";
					valores=A_id.ToString();
					database.SetInsertCampos(campos);
					database.SetInsertValores(valores);
					database.SetInsert("uso_activo");
					obj=database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
					int res3=int.Parse(obj.ToString());
					// A failure of this second step also resets A_id, although the uso insert was
					// already queued.
					if(res3==-1)
					{
						_logger.Debug("Error al hacer el insert de uso_activo");
						err.AddListaErrores(database.GetError().GetLista());
						A_id=null;
						_logger.Debug(database.GetError().GetLista());
						return false;
					}
					else
					{
						_logger.Debug("Correcta la inserción de uso_activo");
						return true;
					}
				}
			}
			else // si no existe el numero de transaccion
			{
				_logger.Debug("Insert que no usa transaccion");
				// Without a transaction, the insert runs at once and its return value is taken as
				// the new id.
				A_id=database.EjecutaInsert(); //me debe de devolver el id insertado lo guardo en el atributo
				int? id_uso=A_id;
				if(id_uso!=-1 && id_uso!=null)
				{
					_logger.Debug("Correcta la inserción de uso sin transaccion");
					campos="id_uso";
					valores=A_id.ToString();
					database.SetInsertCampos(campos);
					database.SetInsertValores(valores);
					database.SetInsert("uso_activo");
					// Both inserts must succeed to return true; any other outcome falls through to
					// the shared error path below.
					if(database.EjecutaInsert()!=-1)
					{
						_logger.Debug("Correcta la inserción de uso_activo Sin transaccion");
						return true;
					}
				}
				_logger.Debug("Error al recuperar el id del insert sin transaccion");
				err.AddListaErrores(database.GetError().GetLista());
				_logger.Debug(database.GetError().GetLista());
				// Clearing A_id here covers both a failed uso insert and a failed uso_activo
				// insert.
				A_id=null;
				return false;
			}
		}
		
		#endregion
		/* 
		* Metodo que da de baja en el uso_activo el uso en cuestión
		* @param void
		* @return bool
		*/
		public bool BajaUsoActivo()
		{
			// Retiring a use takes two statements: set fecha_baja on uso, then delete its
			// uso_activo row. Both are only queued.
			database.SetUpdate("uso");
			int res;
			object objeto; //para pasar el controlador de transacciones a un numero
			string modificaciones;
			// fecha_baja gets today's short date string, formatted by the current culture like
			// fecha_alta.
			modificaciones="fecha_baja = '"+DateTime.Now.ToShortDateString()+"'";
			database.SetModificaciones(modificaciones);
			database.SetWhere(campo+" = "+A_id);
			// Without a transaction number, this method returns false without touching the
			// database or err.
			if(A_numTransaccion!=null)
			{
				objeto=database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
				res=int.Parse(objeto.ToString());
				if(res==-1)
				{
					_logger.Debug("Error al actualizar fecha baja de uso_activo");
					err.AddListaErrores(database.GetError().GetLista());
					err.SetCodigo("Uso-BajaUsoActivo-1");
					A_id=null;
					_logger.Debug(database.GetError().GetLista());
					return false;
				}
				else
				{
					// The delete reuses the builder, with a new WHERE on id_uso for the same A_id.
					database.SetDelete("uso_activo");
					database.SetWhere("id_uso = "+A_id);
					objeto=database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
					// A result of 0 or below counts as failure here, unlike the update, where only
					// -1 does.
					if(int.Parse(objeto.ToString())<=0)
					{
						err.AddListaErrores(database.GetError().GetLista());
						err.SetCodigo("Uso-BajaUsoActivo-2");
						return false;
					}
					else
					{
						// CleanUso does not reset A_numTransaccion, so the caller can still run
						// the queue with EjecutaTransaccion(GetNumTransaccion()).
						CleanUso();
						return true;
					}
				}
			}
			else
				return false; 
		}
		/* 
		* Metodo para eliminar el uso actual
		* @param void
		* @return bool
		*/
		public bool DeleteUso()
		{
			object objeto;
			if(Existe(A_id))
			{
				// Opens a new transaction, which replaces any earlier number, and only queues the
				// delete. Nothing in this method runs the transaction, so the caller has to call
				// EjecutaTransaccion with GetNumTransaccion().
				A_numTransaccion=database.AddTransaccion();
				database.SetDelete("uso");
				database.SetWhere(campo+" = "+A_id);
				objeto=database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
				// As in BajaUsoActivo, a queue result of 0 or below is treated as failure.
				if(int.Parse(objeto.ToString())<=0)
				{
					err.AddListaErrores(database.GetError().GetLista());
					err.SetCodigo("Uso-DeleteUso-1");
					return false;
				}
				else
				{
					CleanUso();
					return true;
				}
			}
			else
			{
				// Uso-DeleteUso-2 means the current A_id does not match a stored row.
				err.SetCodigo("Uso-DeleteUso-2");
				return false;
			}
		}
		/* 
		* Se encarga de lanzar el controlador de transacciones
		* @param numTransaccion
		* @return bool
		*/
		public bool EjecutaTransaccion(int? numTransaccion)
		{
			// A null numTransaccion turns into an empty string, and int.Parse then throws a
			// FormatException.
			return database.EjecutaTransaccion(int.Parse(numTransaccion.ToString()));
		}
		#region Setters
		/* 
		* Devuelve el numero de transacción
		* @param void
		* @return int?
		*/
		public int? GetNumTransaccion() 
		{
			return A_numTransaccion;
		}
		/* 
		* Metodo para asignar el id a la propiedad id del objeto
		* @param id
		* @return bool
		*/
		public bool SetId(int? id)
		{
			// No checks are made; setting an id switches SaveUso from insert to update of that
			// row.
			A_id=id;
			return true;
		}
		public bool SetTipo(string tipo)
		{
			// Example: with a limit of 20, a tipo of 20 characters is stored and one of 25 records
			// Uso-SetTipo-1. A null tipo throws before the comparison.
			if(tipo.Length<=A_tipo_tamanyo && A_tipo_tamanyo.HasValue)
			{
				A_tipo=tipo;
				return true;
			}
			else
			{
				err.SetCodigo("Uso-SetTipo-1");
				return false;
			}
		}
		/* 
		* Metodo para asignar la parcela a la propiedad idParcela del objeto
		* @param int?
		* @return bool
		*/
		public bool SetParcela(int? idParcela)
		{
			// Null is rejected with Uso-SetParcela-1, so this setter cannot clear the parcel.
			if(idParcela!=null)
			{
				A_IdParcela=idParcela;
				return true;
			}
			else
			{
				err.SetCodigo("Uso-SetParcela-1");
				return false;
			}
		}
		

		/* 
		* Metodo para asignar el usuario agua a la propiedad id_usuarioagua del objeto
		* @param int?
		* @return bool
		*/
		public bool SetUsuarioAgua(int? idUsuarioAgua)
		{
			// A null argument is ignored and true is still returned, so this setter can set or
			// replace the payer but never clear it.
			if(idUsuarioAgua!=null)
			{
				if(A_id_usuarioAgua!=null)
				{
					if(A_id_usuarioAgua!=idUsuarioAgua)
					{
						A_id_usuarioAgua=idUsuarioAgua;
					}
				}
				else
				{
					A_id_usuarioAgua=idUsuarioAgua;
				}
			}
			return true;
		}
		/* 
		* Metodo para asignar el usuario arrendatario a la propiedad id_usuarioArrendatario del objeto
		* @param int?
		* @return bool
		*/
		public bool SetUsuarioArrendatario(int? idUsuarioArrendatario)
		{
			// Same rule as SetUsuarioAgua: null is ignored and true is returned.
			if(idUsuarioArrendatario!=null)
			{
				if(A_id_usuarioArrendatario!=null)
				{
					if(A_id_usuarioArrendatario!=idUsuarioArrendatario)
					{
						A_id_usuarioArrendatario=idUsuarioArrendatario;
					}
				}
				else
				{
					A_id_usuarioArrendatario=idUsuarioArrendatario;
				}
			}
			return true;
		}
		/* 
		* Metodo para asignar el usuario de todo local a la propiedad id_usuarioGastos del objeto
		* @param int?
		* @return bool
		*/
		public bool SetUsuarioGastos(int? idUsuarioGastos)
		{
			// Same rule as SetUsuarioAgua: null is ignored and true is returned.
			if(idUsuarioGastos!=null)
			{
				if(A_id_usuarioGastos!=null)
				{
					if(A_id_usuarioGastos!=idUsuarioGastos)
					{
						A_id_usuarioGastos=idUsuarioGastos;
					}
				}
				else
				{
					A_id_usuarioGastos=idUsuarioGastos;
				}
			}
			return true;
		}
		/* 
		* Metodo para asignar la finca a la propiedad idFinca del objeto
		* @param int?
		* @return bool
		*/
		public bool SetFinca(int? idFinca)
		{
			// Null is accepted; Actualizar then writes id_finca through ComprobarClaveAjena.
			A_IdFinca=idFinca;	
			return true;
		}
		/* 
		* Metodo para asignar el punto hidrante a IdPuntoHidrante del objeto
		* @param int?
		* @return bool
		*/
		public bool SetPuntoHidrante(int? idPuntoHidrante)
		{
			// Null is accepted, and Actualizar then clears id_punto_hidrante; 0 or below leaves
			// the stored value as it is.
			A_IdPuntoHidrante=idPuntoHidrante;
			return true;
		}
		#endregion
		#region metodos privados
		/* 
		* Método que comprueba si existe un uso
		* @param int?
		* @return bool
		*/
		private bool Existe(int?id)
		{
			ArrayList lista_query;
			lista_query=ConsultaBD(id);
			// Any row counts; the exact single-row rule is applied only in SeleccionarFila.
			if(lista_query.Count>0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/* 
		* Metodo que realiza la consulta al objeto y devuelve la consulta
		* @param int?
		* @return ArrayList
		*/
		private ArrayList ConsultaBD(int? id)
		{
			ArrayList lista_query;
            // Seleccionar must run first, because the builder still holds the select and from of
            // whatever query ran last.
            Seleccionar();
			database.SetWhere("uso.id = "+id);
			lista_query=database.EjecutaSelect();
			// Errors from this query are added to err even when rows come back.
			err.AddListaErrores(database.GetError().GetLista());
			return lista_query;
		}
        private void Seleccionar() {
            // The selected column names are exactly the keys that EscribirAtributos reads.
            string select = "uso.id, uso.tipo, uso.id_parcela, uso.id_finca";
            select += ", uso.id_punto_hidrante, uso.id_usuario_agua, uso.id_usuario_gastos, uso.id_usuario_arrendatario, uso.fecha_alta, uso.fecha_baja";
            string from = "uso";
            if (withNombreUsuarios) {
                select += ",usuarioagua.apellido1 as useraguaapellido1, usuarioagua.apellido2 as useraguaapellido2, usuarioagua.nombre as useraguanombre";
                select += ",usuarioarrendatario.apellido1 as userarrendatarioapellido1, usuarioarrendatario.apellido2 as userarrendatarioapellido2, usuarioarrendatario.nombre as userarrendatarionombre";
                select += ",usuariogastos.apellido1 as usergastosapellido1, usuariogastos.apellido2 as usergastosapellido2, usuariogastos.nombre as usergastosnombre";
                // Inner joins: when any of the three user ids has no usuario row, the use yields
                // no rows and counts as missing.
                from = "uso inner join usuario usuarioagua on uso.id_usuario_agua = usuarioagua.id";
                from += " inner join usuario usuarioarrendatario on uso.id_usuario_arrendatario = usuarioarrendatario.id";
                from += " inner join usuario usuariogastos on uso.id_usuario_gastos = usuariogastos.id";
            }
            database.SetSelect(select);
            database.SetFrom(from, "", "");
        }
		/* 
		* Método que limpia los atributos del objeto
		* @param void
		* @return void
		*/
		public void CleanUso()
		{
			// Resets every loaded field and err. A_numTransaccion, withNombreUsuarios,
			// A_Existe_Uso_Cultivo and A_obj_usoCultivo keep their values.
			A_id=null;
			A_tipo="";
			A_IdFinca=null;
			A_IdParcela=null;
			A_IdPuntoHidrante=null;
			A_id_usuarioAgua=null;
			A_id_usuarioArrendatario=null;
			A_id_usuarioGastos=null;
			A_FechaAlta=null;
			A_FechaBaja=null;
			A_NameUserAgua="";
			A_NameUserArrendatario="";
			A_NameUserGastos="";
			if(A_obj_puntoHidrante!=null)
				A_obj_puntoHidrante.CleanPuntoHidrante();
			err.Clean();
		}
		#endregion

        #region GetObjectData
        /*
        * Permite guardar una instancia del objeto Uso serializandolo
        */
        protected Uso(SerializationInfo info, StreamingContext context)
        {
            //can be empty when you call your object
        } 
        /// <summary>
        /// Serializing runs live queries: the parcel row, the hydrant, the derramas payer types,
        /// and the UsoManager checks for concessions and meters.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Id", A_id);
            info.AddValue("IdRelPuntoHidranteParcela", A_IdPuntoHidrante);
            info.AddValue("IdParcela", A_IdParcela);
            database.SetSelect("id_catastro, sup_catastral, sup_riego");
            database.SetFrom("parcela", "", "");
            // Looks up the parcel by A_IdParcela; if it does not yield exactly one row, the three
            // parcel entries are written as empty strings.
            database.SetWhere("id = " + A_IdParcela);
            ArrayList lista_query = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            if (lista_query.Count == filas_seleccionadas) //si es una unica fila en la consulta de recupero de registro
            {
                Hashtable hash_valores = Utilidades.LeerArray(lista_query);
                info.AddValue("IdCatastroParcela", hash_valores["id_catastro"]);
                info.AddValue("SupCatastralParcela", hash_valores["sup_catastral"]);
                info.AddValue("SupRiegoParcela", hash_valores["sup_riego"]);
            }
            else
            {
                info.AddValue("IdCatastroParcela", "");
                info.AddValue("SupCatastralParcela", "");
                info.AddValue("SupRiegoParcela", "");
            }
            info.AddValue("UsuarioAgua", this.A_id_usuarioAgua);
            info.AddValue("UsuarioArrendatario", this.A_id_usuarioArrendatario);
            info.AddValue("UsuarioGastos", this.A_id_usuarioGastos);
            info.AddValue("Tipo", A_tipo);
            info.AddValue("FechaAlta", A_FechaAlta);
            info.AddValue("FechaBaja", A_FechaBaja);
            if (A_IdPuntoHidrante != null)
            {
                _logger.Debug("Tiene punto hidrante pasarlo y cargar el objeto");
                A_obj_puntoHidrante = new PuntoHidrante();
                // The stored hydrant value is passed to LoadPuntoHidranteByUso, and the loaded
                // object stays in A_obj_puntoHidrante until CleanUso.
                A_obj_puntoHidrante.LoadPuntoHidranteByUso(A_IdPuntoHidrante.Value);
                info.AddValue("IdPuntoHidrante", A_obj_puntoHidrante.GetId());
                info.AddValue("PuntoHidrante", A_obj_puntoHidrante);
            }
            else
            {
                info.AddValue("IdPuntoHidrante", null);
            }
            if (A_Existe_Uso_Cultivo)
            {
                info.AddValue("Cultivo", A_obj_usoCultivo);
            }
            else
            {
                info.AddValue("Cultivo", null);
            }
            
            // Bloqueado becomes true when any of derramas, concesiones or contadores applies; the
            // three payer flags are set only from derramas.
            Boolean derramas = false;
            Boolean concesiones = false;
            Boolean contadores = false;
            Boolean bloqueado = false;
            Boolean bloqArrendatario = false;
            Boolean bloqGastos = false;
            Boolean bloqAgua = false;
            UsoManager um = new UsoManager();
            if (A_id != null && um.TengoDerramasUso(A_id.Value))
            {
                derramas = true;
                bloqueado = true;
                //now comprobamos cual es pagador
                database.SetSelect("distinct tipo_pagador");
                database.SetFrom("gasto_especial,gasto_aplicacion", "", "");
                // Reads the distinct payer types of the special charges applied to this use.
                database.SetWhere("gasto_especial.id = gasto_aplicacion.id_gasto_especial AND gasto_aplicacion.id_uso = " + A_id.Value);
                ArrayList result_query = database.EjecutaSelect();
                if (result_query.Count > 0)
                {
                    for (int i = 0; i < result_query.Count; i++)
                    {
                        Hashtable hash = (Hashtable)result_query[i];
                        // Example: rows "agua" and "gastos" set AguaBloq and GastosBloq and leave
                        // ArrendatarioBloq false. Any value other than these two sets
                        // ArrendatarioBloq.
                        if (hash["tipo_pagador"].Equals("gastos"))
                        { //viene en plural
                            bloqGastos = true;
                        }
                        else if (hash["tipo_pagador"].Equals("agua"))
                        { //viene singular
                            bloqAgua = true;
                        }
                        else
                        {
                            bloqArrendatario = true;
                        }
                    }
                }
            }
            if (A_id != null && um.TengoConcesionesUso(A_id.Value))
            {
                concesiones = true;
                bloqueado = true;
            }
            if (A_id != null && um.TengoContadoresUso(A_id.Value))
            {
                contadores = true;
                bloqueado = true;
            }
            info.AddValue("Derramas", derramas);
            info.AddValue("Concesiones", concesiones);
            info.AddValue("Contadores", contadores);
            info.AddValue("Bloqueado", bloqueado);
            info.AddValue("ArrendatarioBloq", bloqArrendatario);
            info.AddValue("GastosBloq", bloqGastos);
            info.AddValue("AguaBloq", bloqAgua);
            // The name entries exist only in this mode, so readers of the serialized data must
            // allow them to be missing.
            if (this.withNombreUsuarios) {
                info.AddValue("NombreUsuarioAgua", A_NameUserAgua);
                info.AddValue("NombreUsuarioArrendatario", A_NameUserArrendatario);
                info.AddValue("NombreUsuarioGastos", A_NameUserGastos);
            }
        }
        #endregion 

        #region superficies de usos
        /// <summary>
        /// Returns the column from the first row, or a boxed int 0 when there are no rows, so the
        /// type of the result depends on the path taken.
        /// </summary>
        private object GetSuperficie(ArrayList lista_query,string campo_sql)
        {
            if (lista_query.Count > 0)
            {
                Hashtable hash_valores = Utilidades.LeerArray(lista_query);
                return hash_valores[campo_sql];
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Agricultural and precario uses keep their area in "superficie"; the other three subtypes
        /// use "hect_equiparadas".
        /// </summary>
        public object GetSuperficieAgricola()
        {
            database.SetSelect("uso_agricola.superficie");
            database.SetFrom("uso_agricola", "", "");
            // A null A_id yields "id_uso = " with no value after it, so call these only on a
            // loaded or saved use.
            database.SetWhere("uso_agricola.id_uso = " + this.A_id);
            ArrayList lista_query = database.EjecutaSelect();
            return GetSuperficie(lista_query, "superficie");
        }
        public object GetSuperficiePrecario()
        {
            database.SetSelect("uso_precario.superficie");
            database.SetFrom("uso_precario", "", "");
            database.SetWhere("uso_precario.id_uso = " + this.A_id);
            ArrayList lista_query = database.EjecutaSelect();
            return GetSuperficie(lista_query, "superficie");
        }
        public object GetSuperficieGanadera()
        {
            database.SetSelect("uso_ganadero.hect_equiparadas");
            database.SetFrom("uso_ganadero", "", "");
            database.SetWhere("uso_ganadero.id_uso = " + this.A_id);
            ArrayList lista_query = database.EjecutaSelect();
            return GetSuperficie(lista_query, "hect_equiparadas");
        }
        public object GetSuperficieIndustrial() 
        {
            database.SetSelect("uso_industrial.hect_equiparadas");
            database.SetFrom("uso_industrial", "", "");
            database.SetWhere("uso_industrial.id_uso = " + this.A_id);
            ArrayList lista_query = database.EjecutaSelect();
            return GetSuperficie(lista_query, "hect_equiparadas");
        }
        public object GetSuperficieUrbana()
        {
            database.SetSelect("uso_urbano.hect_equiparadas");
            database.SetFrom("uso_urbano", "", "");
            database.SetWhere("uso_urbano.id_uso = " + this.A_id);
            ArrayList lista_query = database.EjecutaSelect();
            return GetSuperficie(lista_query, "hect_equiparadas");
        }
        #endregion


        /// <summary>
        /// Runs one select per subtype table, each joined by uso.id = subtype.id_uso, and
        /// concatenates the five blocks. The caller's from must include parcela, and where must be
        /// non-empty because " AND ..." is appended to it.
        /// </summary>
        public object GenerarAllUsosQuery(string from, string where)
        {
            UsoCultivoManager ucm = new UsoCultivoManager();
            // Every block has the same columns; the area goes into the column of its own subtype
            // and the others get 0. Precario areas also go into sup_ag.
            string select = "uso.id, parcela.id_catastro, uso.tipo, uso_agricola.superficie as sup_ag, 0 as sup_ga, 0 as sup_in, 0 as sup_ur, uso.id_usuario_agua, uso.id_usuario_arrendatario, uso.id_usuario_gastos,'' as cultivo";
            database.SetSelect(select);
            database.SetFrom(from + ",uso_agricola", "", "");
            database.SetWhere(where + " AND uso.id = uso_agricola.id_uso");
            // The ordering applies inside each block only; the result keeps the block order
            // agricola, precario, ganadero, industrial, urbano.
            database.SetOrderBy("uso.id_usuario_agua,parcela.id_catastro");
            ArrayList result1 = database.EjecutaSelect();
            for (int i = 0; i < result1.Count; i++)
            {
                Hashtable hash = (Hashtable)result1[i];
                // Only the agricultural and precario blocks get their cultivo text, looked up by
                // the use id under campo.
                hash["cultivo"] = ucm.GetStringCultivosUso(hash[campo].ToString(), "Agrícola");
            }
            select = "uso.id, parcela.id_catastro, uso.tipo, uso_precario.superficie as sup_ag, 0 as sup_ga, 0 as sup_in, 0 as sup_ur, uso.id_usuario_agua, uso.id_usuario_arrendatario, uso.id_usuario_gastos,'' as cultivo";
            database.SetSelect(select);
            database.SetFrom(from + ",uso_precario", "", "");
            database.SetWhere(where + " AND uso.id = uso_precario.id_uso");
            database.SetOrderBy("uso.id_usuario_agua,parcela.id_catastro");
            ArrayList result2 = database.EjecutaSelect();
            for (int i = 0; i < result2.Count; i++)
            {
                Hashtable hash = (Hashtable)result2[i];
                hash["cultivo"] = ucm.GetStringCultivosUso(hash[campo].ToString(), "Precario");
            }
            select = "uso.id, parcela.id_catastro, uso.tipo, 0 as sup_ag, uso_ganadero.hect_equiparadas as sup_ga, 0 as sup_in, 0 as sup_ur, uso.id_usuario_agua, uso.id_usuario_arrendatario, uso.id_usuario_gastos,'' as cultivo";
            database.SetSelect(select);
            database.SetFrom(from + ",uso_ganadero", "", "");
            database.SetWhere(where + " AND uso.id = uso_ganadero.id_uso");
            database.SetOrderBy("uso.id_usuario_agua,parcela.id_catastro");
            ArrayList result3 = database.EjecutaSelect();
            select = "uso.id, parcela.id_catastro, uso.tipo, 0 as sup_ag, 0 as sup_ga, uso_industrial.hect_equiparadas as sup_in, 0 as sup_ur, uso.id_usuario_agua, uso.id_usuario_arrendatario, uso.id_usuario_gastos,'' as cultivo";
            database.SetSelect(select);
            database.SetFrom(from + ",uso_industrial", "", "");
            database.SetWhere(where + " AND uso.id = uso_industrial.id_uso");
            database.SetOrderBy("uso.id_usuario_agua,parcela.id_catastro");
            ArrayList result4 = database.EjecutaSelect();
            select = "uso.id, parcela.id_catastro, uso.tipo, 0 as sup_ag, 0 as sup_ga, 0 as sup_in, uso_urbano.hect_equiparadas as sup_ur, uso.id_usuario_agua, uso.id_usuario_arrendatario, uso.id_usuario_gastos,'' as cultivo";
            database.SetSelect(select);
            database.SetFrom(from + ",uso_urbano", "", "");
            database.SetWhere(where + " AND uso.id = uso_urbano.id_uso");
            database.SetOrderBy("uso.id_usuario_agua,parcela.id_catastro");
            ArrayList result5 = database.EjecutaSelect();
            ArrayList result = new ArrayList();
            result.AddRange(result1);
            result.AddRange(result2);
            result.AddRange(result3);
            result.AddRange(result4);
            result.AddRange(result5);
            return result;
        }
        /// <summary>
        /// Same five-block union, but with the caller's select, to which superficie and descripcion
        /// are appended. Agricultural and precario rows get '-' as descripcion.
        /// </summary>
        public object GenerarAllUsosQuery(string select, string from, string where, string orderBy)
        {
            string select_agricola = ",uso_agricola.superficie as superficie, '-' as descripcion";
            string select_precario = ",uso_precario.superficie as superficie, '-' as descripcion";
            string select_ganadero = ",uso_ganadero.hect_equiparadas as superficie, uso_ganadero.descripcion as descripcion";
            string select_industrial = ",uso_industrial.hect_equiparadas as superficie, uso_industrial.descripcion as descripcion";
            string select_urbano = ",uso_urbano.hect_equiparadas as superficie, uso_urbano.descripcion as descripcion";

            // The ordering is set once, before the five selects, and is not set again between
            // them.
            database.SetOrderBy(orderBy);

           database.SetSelect(select + select_agricola);
            database.SetFrom(from + ",uso_agricola", "", "");
            database.SetWhere(where + " AND uso.id = uso_agricola.id_uso");
            ArrayList result1 = database.EjecutaSelect();
            database.SetSelect(select +select_precario);
            database.SetFrom(from + ",uso_precario", "", "");
            database.SetWhere(where + " AND uso.id = uso_precario.id_uso");
            ArrayList result2 = database.EjecutaSelect();
            database.SetSelect(select + select_ganadero);
            database.SetFrom(from + ",uso_ganadero", "", "");
            database.SetWhere(where + " AND uso.id = uso_ganadero.id_uso");
            ArrayList result3 = database.EjecutaSelect();
            database.SetSelect(select + select_industrial);
            database.SetFrom(from + ",uso_industrial", "", "");
            database.SetWhere(where + " AND uso.id = uso_industrial.id_uso");
            ArrayList result4 = database.EjecutaSelect();
            database.SetSelect(select + select_urbano);
            database.SetFrom(from + ",uso_urbano", "", "");
            database.SetWhere(where + " AND uso.id = uso_urbano.id_uso");
            ArrayList result5 = database.EjecutaSelect();
            ArrayList result = new ArrayList();
            result.AddRange(result1);
            result.AddRange(result2);
            result.AddRange(result3);
            result.AddRange(result4);
            result.AddRange(result5);
            return result;
        }
        /// <summary>
        /// Covers only agricultural and precario uses, joined to their cultivation rows and
        /// filtered by the year of fecha_siembra with date_part. A use with several cultivations
        /// sown that year appears once per cultivation.
        /// </summary>
        public object GenerarAllUsosQueryWithSiembra(string select, string from, string where, string orderBy,int anyo)
        {
            string select_agricola = ",uso_agricola.superficie as superficie, '-' as descripcion";
            string select_precario = ",uso_precario.superficie as superficie, '-' as descripcion";
            database.SetOrderBy(orderBy);
            database.SetSelect(select + select_agricola);
            database.SetFrom(from + ",uso_agricola, uso_cultivo", "", "");
            database.SetWhere(where + " AND uso.id = uso_agricola.id_uso AND uso_agricola.id_uso = uso_cultivo.id_uso_agricola AND date_part('year',uso_cultivo.fecha_siembra) = " + anyo);
            ArrayList result1 = database.EjecutaSelect();
            database.SetSelect(select + select_precario);
            database.SetFrom(from + ",uso_precario, uso_cultivo_precario", "", "");
            database.SetWhere(where + " AND uso.id = uso_precario.id_uso AND uso_precario.id_uso = uso_cultivo_precario.id_uso_precario AND date_part('year',uso_cultivo_precario.fecha_siembra) = " + anyo);
            ArrayList result2 = database.EjecutaSelect();
            ArrayList result = new ArrayList();
            result.AddRange(result1);
            result.AddRange(result2);
            return result;
        }

        /// <summary>
        /// Adds water payer and tenant names, built with ' ' separators; coalesce turns a null
        /// apellido2 or nombre into an empty string. The gastos user is not joined.
        /// </summary>
        public object GenerarAllUsosUsuariosQuery(string from, string where)
        {
            string user_adds = " AND uso.id_usuario_agua = usuarioagua.id AND uso.id_usuario_arrendatario = usuarioarrendatario.id";
            string select_usuario = ",(usuarioagua.apellido1 || ' ' || coalesce(usuarioagua.apellido2,'') || ' ' || coalesce(usuarioagua.nombre,'')) as pagadoragua,";
            select_usuario += "(usuarioarrendatario.apellido1 || ' ' || coalesce(usuarioarrendatario.apellido2,'') || ' ' || coalesce(usuarioarrendatario.nombre,'')) as arrendatario";
            string select_agricola = "uso.id, parcela.id_catastro, uso.tipo, uso_agricola.superficie as sup_ag, 0 as sup_ga, 0 as sup_in, 0 as sup_ur, parcela.sup_riego as supparcela,'-' as cultivo";
            database.SetSelect(select_agricola + select_usuario);
            database.SetFrom(from + ",uso_agricola,usuario as usuarioagua, usuario as usuarioarrendatario", "", "");
            // user_adds ties both usuario aliases to the use, so a use that lacks either of those
            // users does not appear in its block.
            database.SetWhere(where + " AND uso.id = uso_agricola.id_uso" + user_adds);
            ArrayList result1 = database.EjecutaSelect();
            for (int i = 0; i < result1.Count; i++)
            {
                Hashtable hash = (Hashtable)result1[i];
                UsoCultivoManager ucm = new UsoCultivoManager();
                string cultivo = "";
                string cultivo_value = "";
                string separator = "";
                // The crop names of each use are joined with " | ", so crops A and B give "A | B";
                // a use with no crops keeps '-'.
                UsoCultivo[] cultivos = (UsoCultivo[])ucm.GetLista(hash[campo].ToString(), "Agrícola");
                cultivo_value = "";
                separator = "";
                for (int j = 0; j <cultivos.Length; j++) {
                    UsoCultivo aux_uso_cultivo = cultivos[j];
                    cultivo = aux_uso_cultivo.GetNombreCultivo();
                    _logger.Debug("Nombre cultivo recuperado "+ cultivo);
                    cultivo_value = cultivo_value + separator + cultivo;
                    separator = " | ";
                }
                if (cultivo_value.Length > 0)
                {
                    hash["cultivo"] = cultivo_value;
                }
            }
            select_agricola = "uso.id, parcela.id_catastro, uso.tipo, uso_precario.superficie as sup_ag, 0 as sup_ga, 0 as sup_in, 0 as sup_ur, parcela.sup_riego as supparcela,'-' as cultivo";
            database.SetSelect(select_agricola + select_usuario);
            database.SetFrom(from + ",uso_precario,usuario as usuarioagua, usuario as usuarioarrendatario", "", "");
            database.SetWhere(where + " AND uso.id = uso_precario.id_uso" + user_adds);
            ArrayList result2 = database.EjecutaSelect();
            for (int i = 0; i < result2.Count; i++)
            {
                Hashtable hash = (Hashtable)result2[i];
                UsoCultivoManager ucm = new UsoCultivoManager();
                string cultivo = "";
                string cultivo_value = "";
                string separator = "";
                UsoCultivoPrecario[] cultivos = (UsoCultivoPrecario[])ucm.GetLista(hash[campo].ToString(), "Precario");
                cultivo_value = "";
                separator = "";
                for (int j = 0; j < cultivos.Length; j++)
                {
                    UsoCultivoPrecario aux_uso_cultivo = cultivos[j];
                    cultivo = aux_uso_cultivo.GetNombreCultivo();
                    _logger.Debug("Nombre cultivo recuperado pre "+cultivo);
                    cultivo_value = cultivo_value + separator + cultivo;
                    separator = " | ";
                }
                if (cultivo_value.Length > 0)
                {
                    hash["cultivo"] = cultivo_value;
                }
            }
            select_agricola = "uso.id, parcela.id_catastro, uso.tipo, 0 as sup_ag, uso_ganadero.hect_equiparadas as sup_ga, 0 as sup_in, 0 as sup_ur, parcela.sup_riego as supparcela,'-' as cultivo";
            database.SetSelect(select_agricola + select_usuario);
            // These aliases differ only in letter case from the ones in select_usuario; unquoted
            // identifiers are case-insensitive in SQL, so they refer to the same tables.
            database.SetFrom(from + ",uso_ganadero,usuario as usuarioAgua, usuario as usuarioArrendatario", "", "");
            database.SetWhere(where + " AND uso.id = uso_ganadero.id_uso" + user_adds);
            ArrayList result3 = database.EjecutaSelect();
            select_agricola = "uso.id, parcela.id_catastro, uso.tipo, 0 as sup_ag, 0 as sup_ga, uso_industrial.hect_equiparadas as sup_in, 0 as sup_ur, parcela.sup_riego as supparcela,'-' as cultivo";
            database.SetSelect(select_agricola + select_usuario);
            database.SetFrom(from + ",uso_industrial,usuario as usuarioAgua, usuario as usuarioArrendatario", "", "");
            database.SetWhere(where + " AND uso.id = uso_industrial.id_uso" + user_adds);
            ArrayList result4 = database.EjecutaSelect();
            select_agricola = "uso.id, parcela.id_catastro, uso.tipo, 0 as sup_ag, 0 as sup_ga, 0 as sup_in, uso_urbano.hect_equiparadas as sup_ur, parcela.sup_riego as supparcela,'-' as cultivo";
            database.SetSelect(select_agricola + select_usuario);
            database.SetFrom(from + ",uso_urbano,usuario as usuarioAgua, usuario as usuarioArrendatario", "", "");
            database.SetWhere(where + " AND uso.id = uso_urbano.id_uso" + user_adds);
            ArrayList result5 = database.EjecutaSelect();
            ArrayList result = new ArrayList();
            result.AddRange(result1);
            result.AddRange(result2);
            result.AddRange(result3);
            result.AddRange(result4);
            result.AddRange(result5);
            return result;
        }
        /// <summary>
        /// Five-block union that also returns the hydrant and the irrigator name, so the caller's
        /// from and where must supply punto_hidrante and usuario and their joins.
        /// </summary>
        public object GenerarAllUsosQueryWithNameUserNameHidrante(string from, string where)
        {
            // regante joins apellido1, apellido2 and nombre with no separator; coalesce(x,x,'')
            // gives x, or '' when x is null. Example: "A", null and "B" give "AB".
            database.SetSelect("uso.id, parcela.id_catastro, uso.tipo, uso_agricola.superficie as sup_ag, 0 as sup_ga, 0 as sup_in, 0 as sup_ur, punto_hidrante.id as idhidrante, punto_hidrante.nombre as hidrante, uso.id_usuario_agua, usuario.apellido1 || coalesce(usuario.apellido2,usuario.apellido2,'') || coalesce(usuario.nombre,usuario.nombre,'') as regante");
            database.SetFrom(from + ",uso_agricola", "", "");
            database.SetWhere(where + " AND uso.id = uso_agricola.id_uso");
            database.SetOrderBy("uso.id_usuario_agua,parcela.id_catastro");
            ArrayList res1 = database.EjecutaSelect();
            database.SetSelect("uso.id, parcela.id_catastro, uso.tipo, uso_precario.superficie as sup_ag, 0 as sup_ga, 0 as sup_in, 0 as sup_ur, punto_hidrante.id as idhidrante, punto_hidrante.nombre as hidrante, uso.id_usuario_agua, usuario.apellido1 || coalesce(usuario.apellido2,usuario.apellido2,'') || coalesce(usuario.nombre,usuario.nombre,'') as regante");
            database.SetFrom(from + ",uso_precario", "", "");
            database.SetWhere(where + " AND uso.id = uso_precario.id_uso");
            database.SetOrderBy("uso.id_usuario_agua,parcela.id_catastro");
            ArrayList res2 = database.EjecutaSelect();
            database.SetSelect("uso.id, parcela.id_catastro, uso.tipo, 0 as sup_ag, uso_ganadero.hect_equiparadas as sup_ga, 0 as sup_in, 0 as sup_ur, punto_hidrante.id as idhidrante, punto_hidrante.nombre as hidrante, uso.id_usuario_agua, usuario.apellido1 || coalesce(usuario.apellido2,usuario.apellido2,'') || coalesce(usuario.nombre,usuario.nombre,'') as regante");
            database.SetFrom(from + ",uso_ganadero", "", "");
            database.SetWhere(where + " AND uso.id = uso_ganadero.id_uso");
            database.SetOrderBy("uso.id_usuario_agua,parcela.id_catastro");
            ArrayList res3 = database.EjecutaSelect();
            database.SetSelect("uso.id, parcela.id_catastro, uso.tipo, 0 as sup_ag, 0 as sup_ga, uso_industrial.hect_equiparadas as sup_in, 0 as sup_ur, punto_hidrante.id as idhidrante, punto_hidrante.nombre as hidrante, uso.id_usuario_agua, usuario.apellido1 || coalesce(usuario.apellido2,usuario.apellido2,'') || coalesce(usuario.nombre,usuario.nombre,'') as regante");
            database.SetFrom(from + ",uso_industrial", "", "");
            database.SetWhere(where + " AND uso.id = uso_industrial.id_uso");
            database.SetOrderBy("uso.id_usuario_agua,parcela.id_catastro");
            ArrayList res4 = database.EjecutaSelect();
            database.SetSelect("uso.id, parcela.id_catastro, uso.tipo, 0 as sup_ag, 0 as sup_ga, 0 as sup_in, uso_urbano.hect_equiparadas as sup_ur, punto_hidrante.id as idhidrante, punto_hidrante.nombre as hidrante, uso.id_usuario_agua, usuario.apellido1 || coalesce(usuario.apellido2,usuario.apellido2,'') || coalesce(usuario.nombre,usuario.nombre,'') as regante");
            database.SetFrom(from + ",uso_urbano", "", "");
            database.SetWhere(where + " AND uso.id = uso_urbano.id_uso");
            database.SetOrderBy("uso.id_usuario_agua,parcela.id_catastro");
            ArrayList res5 = database.EjecutaSelect();
            ArrayList result = new ArrayList();
            result.AddRange(res1);
            result.AddRange(res2);
            result.AddRange(res3);
            result.AddRange(res4);
            result.AddRange(res5);
            return result;

        }
	}
}
