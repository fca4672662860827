/*
 * Stores, loads, checks and deletes hydrant-point meter readings in lectura_punto_hidrante, each
 * with a meter id, date, counter value, sequence number and an attached ConsumoTotal.
 * SaveLecturaPuntoHidrante checks that the meter is active and that the reading comes after its
 * predecessor in both value and date, then inserts it with the next sequence number or updates it
 * by id. The load methods fill the fields from a result row and then reload the consumption by
 * reading id; CleanLecturaPuntoHidrante resets the fields, the consumption and err together. The
 * public SetConsumo needs a saved reading, because it uses A_Id to link every reading from an
 * initial one up to this one. Failures return false and leave either a code or the database's
 * error list in err.
 */
namespace QUAVALIO 
{
	using System;
	using System.Collections;
	using log4net;

	/// <summary>
	/// Lectura de un contador de un punto hidrante.
	/// </summary>
	[Serializable()]
	public class LecturaPuntoHidrante: Lectura,System.Runtime.Serialization.ISerializable 
	{
		/// <summary>
		/// Meter id; stays null until SetContador or a load sets it, and Save and both SetConsumo
		/// overloads refuse to run without it.
		/// </summary>
		private int? A_IdContador = null; 
		/// <summary>
		/// Consumption attached to this reading; a null GetId() means none is attached, which
		/// GetConsumosUsos, SetConsumo, Delete and GetObjectData each test.
		/// </summary>
		private ConsumoTotal A_Consumo = new ConsumoTotal();
		
		private static readonly ILog _logger = LogManager.GetLogger("LecturaPuntoHidrante");

		/// <summary>
		/// Constructor
		/// </summary>
		public LecturaPuntoHidrante()
		{
			
		}
		
        /// <summary>
        /// Returns the per-use consumptions tied to this reading's ConsumoTotal, found by joining
        /// consumo_uso_contador to consumo_total_lecturas_contador on that total's id; with no
        /// total id it sets an error code and returns null.
        /// </summary>
        public ConsumoUsoContador[] GetConsumosUsos()
        {
            ListaConsumoUsoContador resultado;
            ConsumoUsoContador[] retorno;

            if (A_Consumo.GetId() != null)
            {
                resultado = new ListaConsumoUsoContador();
                resultado.SetSelect("consumo_uso_contador.fecha_fin, consumo_uso_contador.fecha_inicio, consumo_uso_contador.id_consumo_total_lecturas_contador,consumo_uso_contador.id_factura, consumo_uso_contador.id_uso,consumo_uso_contador.volumen_consumo, consumo_uso_contador.id");
                resultado.SetFrom("consumo_uso_contador,consumo_total_lecturas_contador", "","");
                resultado.SetWhere("consumo_uso_contador.id_consumo_total_lecturas_contador = consumo_total_lecturas_contador.id and consumo_total_lecturas_contador.id = " + A_Consumo.GetId());
                resultado.EjecutaSelect();
                // Database errors are appended here, but the loaded list is still returned
                // whatever they contain.
                this.err.AddListaErrores(this.database.GetError().GetLista());
                retorno = resultado.LoadConsumoUsoContador();


                return retorno;
            }
            else
            {
                this.err.SetCodigo("LecturaPuntoHidrante-GetConsumosUsos-1");
                return null;
            }
        }

		/// <summary>
		/// Stores the total consumption, then updates the readings of the same meter that have no
		/// total yet and are not later than this one in either date or number; all four of value,
		/// meter, date and number must be set.
		/// </summary>
		private bool SetConsumo(long? p_consumo)
		{
            //COMPROBAMOS QUE EXISTE CONTADOR Y FECHA
			if(p_consumo!=null && A_IdContador!=null && A_Fecha!=null && A_NumeroLectura!=null)
			{
                //ASIGNAMOS EL CONSUMO TOTAL
                A_Consumo.SetConsumo(p_consumo);
                A_Consumo.SaveConsumoTotal();
                //GUARDAMOS EN TODAS LAS LECTURAS ENTRE ESTA LECTURA Y LA ANTERIOR 
                //QUE NO TENGA CONSUMO TOTAL ESTE CONSUMO TOTAL. APLICA SOLO SI LA ANTERIOR TIENE FECHA DE ANTES   
                this.database.SetUpdate("lectura_punto_hidrante");
                // Both bounds are inclusive, so for a reading numbered 5 the rows numbered 1 to 5
                // on or before its date match, including this one.
                this.database.SetWhere("id_consumo_total_lecturas_contador is null and id_contador_punto_hidrante = " + A_IdContador + " and fecha_lectura <= " + Utilidades.DateTimeToDB(A_Fecha) +" and numero_lectura <= "+A_NumeroLectura);
                if (this.database.EjecutaUpdate() == -1)
                {
                    this.err.AddListaErrores(this.database.GetError().GetLista()); 
                    return false;
                }
                    return true;
            }
            else
			{
				this.err.SetCodigo("LecturaPuntoHidrante-SetConsumo-1");
                return false;
			}
		}

        /// <summary>
        /// Creates the total consumption between lectInicial and this reading, then links every
        /// reading in that span to it. It needs no existing total, a counter value at least the
        /// initial one's and a number strictly greater: an initial reading numbered 3 at 100 and
        /// this one numbered 5 at 150 pass, while equal numbers give code -2.
        /// </summary>
        public bool SetConsumo(LecturaPuntoHidrante lectInicial, long? consumo)
        {
            if (A_Consumo.GetId() == null && A_LecturaContador != null && A_NumeroLectura != null)
            {
                if (A_LecturaContador >= lectInicial.GetLecturaContador() && A_NumeroLectura >lectInicial.GetNumeroLectura())
                {
                    A_Consumo.SetConsumo(consumo);
                    A_Consumo.SetFechaInicio(lectInicial.GetFecha());
                    A_Consumo.SetFechaFin(A_Fecha);
                    // The total must be saved before the link insert, because its new id is
                    // written into each link row.
                    A_Consumo.SaveConsumoTotal();

                    _logger.Debug("Antes de asignar la lectura en la tabla intermedia");
                    //GUARDA EN LA TABLA DE ENLACE DE LECTURAS Y CONSUMOS
                    this.database.SetInsert("lecturas_punto_hidrante_consumo_total_lecturas");
                    this.database.SetInsertCampos("id_lectura,id_consumo_total_lectura");
                    string sql = "SELECT lectura_punto_hidrante.id,";
                    // Value throws InvalidOperationException if the total still has no id, and the
                    // lines below do the same if lectInicial, this reading or the meter has no id.
                    sql = sql + A_Consumo.GetId().Value.ToString();
                    sql = sql + " FROM lectura_punto_hidrante";


                    // The span uses row ids, inclusive at both ends, so the initial reading itself
                    // also gets a link row.
                    sql = sql + " WHERE lectura_punto_hidrante.id >= " + lectInicial.GetId().Value.ToString();
                    sql = sql + " AND lectura_punto_hidrante.id <= " + A_Id.Value.ToString();
                    sql = sql + " AND lectura_punto_hidrante.id_contador_punto_hidrante = " + A_IdContador.Value.ToString();

                    this.database.SetInsertSelect(sql);
                    if (this.database.EjecutaInsert() == -1)
                    {
                        this.err.AddListaErrores(this.database.GetError().GetLista());
                        return false;
                    }
                    return true;
                }
                else
                {
                    this.err.SetCodigo("LecturaPuntoHidrante-SetConsumo-2");
                    return false;
                }
            }
            else
            {
                this.err.SetCodigo("LecturaPuntoHidrante-SetConsumo-1");
                return false;
            }
        }

        /// <summary>
        /// Returns the held ConsumoTotal.
        /// </summary>
        public ConsumoTotal GetConsumo()
        {
            _logger.Info("Entro en GetConsumo");
        	if(A_Consumo != null)
        	{
                _logger.Debug("Devuelvo Consumo");
				return A_Consumo;
        	}
        	else
        	{
                _logger.Debug("No hay consumo");
				this.err.SetCodigo("LecturaPuntoHidrante-GetConsumo-1");
				return null;        		
        	}
        }


		/// <summary>
		/// A null id leaves the current meter unchanged and returns false without setting an error
		/// code, unlike SetLecturaContador.
		/// </summary>
		public bool SetContador(int? p_IdContador)
		{
			if(p_IdContador!=null)
			{
				this.A_IdContador = p_IdContador;
				return true;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Get Identificador del Contador
		/// </summary>
		/// <returns>El identificador del contador</returns>
		public int? GetContador()
		{
			return this.A_IdContador;
		}
		
		/// <summary>
		/// 	Método que carga en el objeto los datos de una lectura 
		///  	de un punto hidrante a partir de su id en la base de datos. 
		/// </summary>
		/// <param name="p_id">identificador de la lectura del punto hidrante</param>
		/// <remarks>
		/// 	Se utiliza el método LoadLecturaPuntoHidranteByWhere
		/// </remarks>
		public bool LoadLecturaPuntoHidrante(int? p_id)
		{
			
			// Runs an existence query first, so a null or unknown id gives code -1 and leaves the
			// object unchanged.
			if(this.ExisteLecturaPuntoHidrante(p_id))
			{
				return LoadLecturaPuntoHidranteByWhere("id = " + p_id);
			}
			else
			{
				this.err.SetCodigo("LecturaPuntoHidrante-LoadLecturaPuntoHidrante-1");
				return false;
			}
		}
		
		/// <summary>
		/// A null value is rejected with an error code, and the stored counter value is kept.
		/// </summary>
		public bool SetLecturaContador(long? p_lectura)
		{
			if(p_lectura!=null)
			{
				this.A_LecturaContador = p_lectura;
				return true;
			}
			else
			{
				this.err.SetCodigo("LecturaPuntoHidrante-SetLecturaContador-1");
				return false;
			}

		}

		/// <summary>
		/// Unlike the three-argument overload, this does not check the row count and returns true
		/// regardless; database errors are appended after the load, so the err reset done during
		/// loading does not erase them.
		/// </summary>
		public bool LoadLecturaPuntoHidranteByWhere(string where)
		{
			this.database.SetSelect("fecha_lectura, lectura_punto_hidrante.id,  id_contador_punto_hidrante, lectura_contador, numero_lectura");
			this.database.SetFrom("lectura_punto_hidrante", "","");
			this.database.SetWhere(where);
			LoadLecturaPuntoHidrante(Utilidades.LeerArray(this.database.EjecutaSelect()));
			this.err.AddListaErrores(this.database.GetError().GetLista());
			return true;
		}

        /// <summary>
        /// The caller supplies FROM and ORDER BY, so joins and an ordering decide which row
        /// Utilidades.LeerArray takes; with no rows it returns false and keeps the fields as they
        /// were.
        /// </summary>
        public bool LoadLecturaPuntoHidranteByWhere(string from, string where, string order)
        {
            this.database.SetSelect("fecha_lectura, lectura_punto_hidrante.id, id_contador_punto_hidrante, lectura_contador, numero_lectura");
            this.database.SetFrom(from);
            this.database.SetWhere(where);
            this.database.SetOrderBy(order);
            _logger.Debug("Antes de Ejecutar Select");
            ArrayList tablaDatos = this.database.EjecutaSelect();
            _logger.Debug("Compruebo si hay datos");
            if (tablaDatos.Count > 0)
            {
                Hashtable datos = Utilidades.LeerArray(tablaDatos);
                _logger.Debug("Cargo los datos");
                LoadLecturaPuntoHidrante(datos);
                return true;
            }
            else
            {
                this.err.AddListaErrores(this.database.GetError().GetLista());
                return false;
            }
        }

		/// <summary>
		/// Clearing first means any column that comes back empty leaves its field null instead of
		/// keeping a value from an earlier load; it also clears err.
		/// </summary>
		public bool LoadLecturaPuntoHidrante(Hashtable datos)
		{
            CleanLecturaPuntoHidrante();
            _logger.Debug("Antes de Asignar datos de la lectura recuperada primero id");
            // The id column is required: a missing or empty value makes this line throw.
            this.A_Id = int.Parse(datos["id"].ToString() ); 
			//Contador lectura
            _logger.Debug("Asignar lectura_contador");
            if (datos["lectura_contador"].ToString().Length > 0)
            {
                this.A_LecturaContador = long.Parse(datos["lectura_contador"].ToString());
            }
            _logger.Debug("Asignar numero_lectura");
            if (datos["numero_lectura"].ToString().Length > 0)
            {
                this.A_NumeroLectura = int.Parse(datos["numero_lectura"].ToString());
            }
            _logger.Debug("Asignar fecha_lectura");
			//fecha lectura
            if (datos["fecha_lectura"].ToString().Length > 0)
            {
                // fecha_lectura is cast directly, so this row must hold a DateTime object, whereas
                // Save parses the same column from its string form.
                this.A_Fecha = (DateTime)datos["fecha_lectura"];
            }
            _logger.Debug("Asignar id_contador_punto_hidrante");
            // Id contador punto hidrante
            if (datos["id_contador_punto_hidrante"].ToString().Length > 0)
            {
                this.A_IdContador = int.Parse(datos["id_contador_punto_hidrante"].ToString());
            }

            if (this.A_Id != null)
            {
                // A fresh ConsumoTotal replaces the one that was only cleaned, and is loaded by
                // this reading's id.
                A_Consumo = new ConsumoTotal();
                A_Consumo.LoadConsumoTotalByLectura(this.A_Id.Value);
            }
			return true;
		}

        /// <summary>
        /// Resets every field, the attached consumption in place and the error list.
        /// </summary>
        public void CleanLecturaPuntoHidrante()
        {
            A_Id = null;
            A_LecturaContador = null;
            A_NumeroLectura = null;
            A_Fecha = null;
            A_IdContador = null;
            A_Consumo.CleanConsumoTotal();
            err.Clean();
        }

        private bool ExisteLecturaPuntoHidranteByWhere(string where)
		{
			this.database.SetSelect("id");
			this.database.SetFrom("lectura_punto_hidrante", "","");
			this.database.SetWhere(where);
			bool resultado = Utilidades.TieneElementos(this.database.EjecutaSelect());
			this.err.AddListaErrores(this.database.GetError().GetLista());
			return resultado;
		}

		private bool ExisteLecturaPuntoHidrante(int? id)
		{
			if(id!=null)
			{
				// The id is compared as a quoted literal, for example id = '7'.
				return ExisteLecturaPuntoHidranteByWhere("id = '" + id + "'");
			}
			else
				return false;
		}

		/// <summary>
		/// Needs a non-negative counter value (a null value fails this lifted comparison), a meter
		/// and a date, else code -1. An inactive meter gives code -2, and a reading not after its
		/// predecessor gives code -3.
		/// </summary>
		public bool SaveLecturaPuntoHidrante()
		{
            _logger.Info("Entro en SaveLecturaPuntoHidrante");
			if(this.A_LecturaContador>=0 && A_IdContador!=null && A_Fecha!=null)
			{
                _logger.Debug("Hay contador lectura y fecha");
                int? idIni = null;
                if (this.A_Consumo.GetId() != null)
                {
                    _logger.Debug("Tiene consumo total" + A_Consumo.GetId().Value.ToString());
                    idIni = A_Consumo.GetId();
                }

                _logger.Debug("Recuperar el contador Activo");
                this.database.SetSelect("activo");
                this.database.SetFrom("contador_punto_hidrante", "","");
                this.database.SetWhere("id = " + A_IdContador);
                _logger.Debug("Asignado el query para recuperar el contador " + A_IdContador);
                Hashtable dContador = Utilidades.LeerArray(this.database.EjecutaSelect());
                _logger.Debug("Tabla hash con los dados del contador activo");
                this.err.AddListaErrores(this.database.GetError().GetLista());
                // The cast throws if the meter row is missing or activo is null, because the
                // hashtable then yields null.
                bool activo = (bool)dContador["activo"];
				if(activo)
				{
                    _logger.Debug("El contador esta activo");
					if(this.A_Id==null)
					{
                        _logger.Debug("No hay identificador de lectura se tiene que insertar una nueva");
                        this.database.SetSelect("lectura_contador, fecha_lectura, numero_lectura");
                        this.database.SetFrom("lectura_punto_hidrante", "", "");
                        this.database.SetWhere("id_contador_punto_hidrante = " + A_IdContador);
                        // The limit clause is appended to ORDER BY, so only the reading with the
                        // highest number for this meter is fetched.
                        this.database.SetOrderBy("numero_lectura desc limit 1");
                        _logger.Debug("Select para recuperar la ultima lectura");
                        ArrayList resultado;
                        resultado = this.database.EjecutaSelect();
                        // The number is zeroed before the check, so a rejected new reading keeps 0
                        // as its number.
                        A_NumeroLectura = 0;
                        int numeroLectura = 0;
                        long LecturaAnt = 0;
                        DateTime dt ; 
                        dt= DateTime.Now;
                        _logger.Debug("REcuperados datos de la lectura anterior");
                        if (resultado.Count > 0)
                        {
                            _logger.Debug("Tabla hash con la anterior lectura");
                            Hashtable datos = Utilidades.LeerArray(resultado);
                            _logger.Debug("pasar a variables locales los datos de la lectura anterior");
                            if (datos["lectura_contador"].ToString().Length > 0)
                            {
                                // The stored value is parsed as int before widening, so it must
                                // fit in the int range.
                                LecturaAnt = (long)int.Parse(datos["lectura_contador"].ToString());
                                // If the previous row has an empty counter value, LecturaAnt stays
                                // 0, numeroLectura stays 0 and dt stays at the current time, so
                                // the new reading is numbered 1 and must be dated after now.
                                dt = DateTime.Parse(datos["fecha_lectura"].ToString());
                                numeroLectura = int.Parse(datos["numero_lectura"].ToString());
                                _logger.Debug("Pasados los datos a variables locales de la lectura anterior");
                            }
                            _logger.Debug("Fecha Anterior " + dt.ToString() + "fecha enviada " + A_Fecha.Value.ToString());
                            // COMPROBAMOS QUE LA FECHA Y LECTURA SON SUPERIORES A LOS ANTERIORES
                            if (LecturaAnt > A_LecturaContador || DateTime.Compare(dt, A_Fecha.Value) >= 0)
                            {
                                _logger.Debug("Error la lectura no es superior a la anterior");
                                this.err.SetCodigo("LecturaPuntoHidrante-SaveLecturaPuntoHidrante-3");
                                return false;
                            }
                        }
                        
                        // Sequence numbers follow the latest stored one: after number 4 the new
                        // reading becomes 5, and a meter's first reading becomes 1.
                        A_NumeroLectura = numeroLectura + 1;
						_logger.Debug("Insertar nueva lectura asignar el sql");
						this.database.SetInsert("lectura_punto_hidrante");
						this.database.SetInsertCampos("fecha_lectura, id_contador_punto_hidrante, lectura_contador, numero_lectura");
                        this.database.SetInsertValores(Utilidades.DateTimeToDB(A_Fecha)+","+Utilidades.ComprobarClaveAjena(A_IdContador)+","
							+Utilidades.ComprobarNulo(A_LecturaContador)+","+Utilidades.ComprobarNulo(A_NumeroLectura));
						_logger.Debug("Ejecutr el sql antes de insertar");
						// The returned id becomes A_Id on success; on -1 it is reset to null, so a
						// later Save tries an insert again.
						this.A_Id = this.database.EjecutaInsert();
						if(this.A_Id==-1)
						{
							_logger.Debug("Error al insertar lectura");
							this.err.AddListaErrores(this.database.GetError().GetLista());
							this.A_Id = null;
                            return false;
						}
					}
					else
					{
						//hacemos una modificacion
                        _logger.Debug("Modificar lectura genero select para recuperar la lectura a modificar");
                        this.database.SetSelect("lectura_contador, fecha_lectura, numero_lectura");
						this.database.SetFrom("lectura_punto_hidrante", "","");
                        // An edited reading is checked only against the nearest lower-numbered
                        // reading of its meter, not against later ones; with no earlier reading no
                        // check is made.
                        this.database.SetWhere("id_contador_punto_hidrante = " + A_IdContador + " AND numero_lectura < " + A_NumeroLectura);
                        this.database.SetOrderBy("numero_lectura desc limit 1");
                        _logger.Debug("Recuperar datos de la lectura " + A_NumeroLectura + " del contador "+A_IdContador);
                        ArrayList resultado = this.database.EjecutaSelect();
                        if (resultado.Count > 0)
                        {
                            Hashtable datos = Utilidades.LeerArray(resultado);
                            _logger.Debug("Recuperados los datos de la lectura");
                            this.err.AddListaErrores(this.database.GetError().GetLista());
                            long LecturaAnt = 0;
                            DateTime dt = DateTime.Now;
                            int numeroLectura = 0;
                            _logger.Debug("Pasar a variables locales los datos de la lectura anterior");
                            if (datos["lectura_contador"].ToString().Length > 0)
                            {
                                LecturaAnt = (long)int.Parse(datos["lectura_contador"].ToString());
                                dt = DateTime.Parse(datos["fecha_lectura"].ToString());
                                numeroLectura = int.Parse(datos["numero_lectura"].ToString());
                                _logger.Debug("Asignados en variables locales los datos de la lectura");
                            }
                            _logger.Debug("Fecha Anterior " + dt.ToString() + "fecha enviada " + A_Fecha.Value.ToString());
                            // COMPROBAMOS QUE LA FECHA Y LECTURA SON SUPERIORES A LOS ANTERIORES
                            if (LecturaAnt > A_LecturaContador || DateTime.Compare(dt, A_Fecha.Value) >= 0)
                            {
                                this.err.SetCodigo("LecturaPuntoHidrante-SaveLecturaPuntoHidrante-3");
                                return false;
                            }
                            
                        }
                                      
						_logger.Debug("Update de la lectura");
						this.database.SetUpdate("lectura_punto_hidrante");
                        // All four columns are rewritten from the fields, including the meter, so
                        // the reading moves if A_IdContador was changed.
                        this.database.SetModificaciones(" fecha_lectura = " + Utilidades.DateTimeToDB(A_Fecha) 
                            + ", id_contador_punto_hidrante = " + Utilidades.ComprobarClaveAjena(A_IdContador) 
                            + ", lectura_contador = "+Utilidades.ComprobarNulo(A_LecturaContador)
                            + ", numero_lectura = " + Utilidades.ComprobarNulo(A_NumeroLectura));
                        this.database.SetWhere("id = " + A_Id);
                        _logger.Debug("Ejecuto Update de la lectura");
						if(this.database.EjecutaUpdate()==-1)
						{
							
							_logger.Debug("Error al actualizar la lectura");
							this.err.AddListaErrores(this.database.GetError().GetLista());
							return false;
						}			
                     	                     
					}
                    return true; 
				}
				else
				{
                    _logger.Debug("Error LecturaPuntoHidrante-SaveLecturaPuntoHidrante-2");
					this.err.SetCodigo("LecturaPuntoHidrante-SaveLecturaPuntoHidrante-2");	
                    return false;
				}
			
			}
			else
			{
                _logger.Debug("Error LecturaPuntoHidrante-SaveLecturaPuntoHidrante-1");
				this.err.SetCodigo("LecturaPuntoHidrante-SaveLecturaPuntoHidrante-1");	
                return false;
			}

		}
		
		#region constructor serializable

		public LecturaPuntoHidrante (System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			
		}
	
		/// <summary>
		/// Writes the fields by name; a consumption with an id is written as its value with
		/// TieneConsumo true, otherwise -1 is written with TieneConsumo false.
		/// </summary>
		public virtual void GetObjectData (System.Runtime.Serialization.SerializationInfo info,System.Runtime.Serialization.StreamingContext context)
		{
			
		   	info.AddValue("LecturaContador", this.A_LecturaContador);
	    	info.AddValue("Fecha", this.A_Fecha);
	    	info.AddValue("NumeroLectura", this.A_NumeroLectura);
	    	info.AddValue("ContadorPuntoHidrante", this.A_IdContador);
            
            if (A_Consumo.GetId() != null)
            {
                info.AddValue("ConsumoTotal", A_Consumo.GetConsumo());
                info.AddValue("TieneConsumo", true);
            }
            else
            {
                info.AddValue("ConsumoTotal", -1);
                info.AddValue("TieneConsumo", false);
            }
	    	
	    	info.AddValue("Id",this.A_Id);
	    	info.AddValue("Error",this.err);
		}
	
		#endregion
		
		/// <summary>
		/// Refuses with code -2 when a total consumption is attached, and with code -1 when the
		/// reading has no id or no longer exists.
		/// </summary>
		public bool DeleteLecturaPuntoHidrante()
		{
            //SI LA LECTURA NO TIENE CONSUMO TOTAL SE BORRAN LAS LECTURAS DE LAS LLAVES
            if (A_Consumo.GetId() == null)
            {

			if(this.A_Id!=null && this.ExisteLecturaPuntoHidrante(A_Id))
			{
				this.database.SetSelect("lectura_punto_hidrante.id");

				this.database.SetFrom("punto_hidrante, contador_punto_hidrante,lectura_punto_hidrante","","");
                // Picks readings with the same date whose hydrant points have contador = false and
                // share this reading's id_secundario_toma, found through the subquery.
                string where =
					"punto_hidrante.contador = false" +
					" and lectura_punto_hidrante.id_contador_punto_hidrante = contador_punto_hidrante.id" +
					" and contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id and lectura_punto_hidrante.fecha_lectura = " + Utilidades.DateTimeToDB(this.A_Fecha) +
					" and punto_hidrante.id_secundario_toma = " +
					" (SELECT punto_hidrante.id_secundario_toma FROM lectura_punto_hidrante, contador_punto_hidrante, punto_hidrante" +
					" WHERE " +
					" lectura_punto_hidrante.id_contador_punto_hidrante = contador_punto_hidrante.id " +
					" and contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id "+
                    " and lectura_punto_hidrante.id = " + A_Id + ")";

				this.database.SetWhere(where);
				

				IEnumerator componentes = this.database.EjecutaSelect().GetEnumerator();
				this.err.AddListaErrores(this.database.GetError().GetLista());
                // Each matching reading is deleted by id; the first failure returns false, and
                // deletes already made stay in place.
                while (componentes.MoveNext())
				{
					Hashtable datos = (Hashtable) componentes.Current;
                    if (datos["id"].ToString().Length > 0)
                    {
                        this.database.SetDelete("lectura_punto_hidrante");
                        this.database.SetWhere("id = " + datos["id"]);
                        if (this.database.EjecutaDelete() == -1)
                        {
                            this.err.AddListaErrores(this.database.GetError().GetLista());
                            return false;
                        }
                    }
				}

                //BORRAMOS LA LECTURA

                this.database.SetDelete("lectura_punto_hidrante");
                // This reading is deleted last, and only on success are the fields cleared.
                this.database.SetWhere("id = " + A_Id);
                if (this.database.EjecutaDelete() == -1)
                {
                    this.err.AddListaErrores(this.database.GetError().GetLista());
                    return false;
                }
                else
                {
                    CleanLecturaPuntoHidrante();
                    return true;
                }
                
			}
			else
			{
				this.err.SetCodigo("ContadorLecturaPuntoHidrante-DeleteLecturaPuntoHidrante-1");
				return false;
			}
		}
		else
            {
                this.err.SetCodigo("ContadorLecturaPuntoHidrante-DeleteLecturaPuntoHidrante-2");
				return false;
            }
        }

        /// <summary>
        /// Uses none of this object's fields. Both strings go through DateTime.Parse, which throws
        /// on text it cannot read. For each active meter it moves the reading with the highest id
        /// that has the old date and no consumption link to the new date.
        /// </summary>
        public bool CambiarFecha(string fechaVieja, string fechaNueva)
        {
            DateTime dVieja = DateTime.Parse(fechaVieja);
            DateTime dNueva = DateTime.Parse(fechaNueva);

            this.database.SetUpdate("lectura_punto_hidrante");
            this.database.SetModificaciones(
                " fecha_lectura = " + Utilidades.DateTimeToDB(dNueva));
            string sql = "lectura_punto_hidrante.id in ( SELECT max(lectura_punto_hidrante.id) FROM";
            sql = sql + " lectura_punto_hidrante inner join contador_punto_hidrante ON lectura_punto_hidrante.id_contador_punto_hidrante = contador_punto_hidrante.id";
            sql = sql + " left join lecturas_punto_hidrante_consumo_total_lecturas ON lectura_punto_hidrante.id = lecturas_punto_hidrante_consumo_total_lecturas.id_lectura";
            // The left join with an is-null test keeps only readings that have no row in the link
            // table, so readings already tied to a total keep their date.
            sql = sql + " where contador_punto_hidrante.activo = true AND lecturas_punto_hidrante_consumo_total_lecturas.id_lectura is null";

            sql = sql + " AND lectura_punto_hidrante.fecha_lectura = " + Utilidades.DateTimeToDB(dVieja);
            sql = sql + " GROUP BY lectura_punto_hidrante.id_contador_punto_hidrante ORDER BY lectura_punto_hidrante.id_contador_punto_hidrante desc )";
            this.database.SetWhere(sql);

            if (this.database.EjecutaUpdate() == -1)
            {
                this.err.AddListaErrores(this.database.GetError().GetLista());
                return false;
            }
                return true;
        }
	
	}
}
