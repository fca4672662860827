/*
 * Loads, validates, saves and deletes rows of the concesion table, and manages the
 * rel_concesion_uso entries linked to one row, mostly through the inherited database query
 * builder; each query here sets its select, from and where afresh before running. Loads clear the
 * object, query by id or numero_vale, and copy exactly one row into fields through
 * EscribirAtributos. SaveConcesion adds an insert or update to a new transaction and keeps its
 * number in A_numTransaccion, which later selects, rel_concesion_uso saves, EjecutaTransaccion and
 * CancelaTransaccion take. repartirConsumoEnUsos splits A_consumoTotal and the usage hours across
 * the entries by surface, and GetObjectData serializes fields plus values looked up on demand.
 */
using System;
using System.Collections;

using System.Xml.Serialization;
using log4net;
using log4net.Config;



using System.Runtime.Serialization;

using System.Web;
using System.Web.Services;
using System.Security.Principal;


namespace QUAVALIO
{
	/// <summary>
	/// Serializable with a custom GetObjectData, so serializing an instance emits the named values
	/// added there, some of them fetched from the database at that moment.
	/// </summary>
	[Serializable()]
	public class Concesion : PeticionGeneral, ISerializable
    {
        /// <summary>
        /// Exact row count SeleccionarFila requires: a query that returns zero rows, or two or more
        /// rows such as a duplicated numero_vale, is rejected rather than loading the first match.
        /// </summary>
        private const int filas_seleccionadas = 1;
        /// <summary>
        /// Empty after CleanConcesion; SetNumeroVale caps its length at A_numeroVale_tamanyo, while
        /// EscribirAtributos copies the stored value without that check.
        /// </summary>
        private string A_numeroVale = "";
        private DateTime? A_fechaPeticion = null;
        /// <summary>
        /// Set by Insertar and Actualizar from database.AddTransaccion, or by SetNumTransaccion.
        /// When not null, ConsultaBD and ConsultaBDByVale run their select inside that transaction.
        /// CleanConcesion does not reset it, so it survives reloads.
        /// </summary>
        private Int32? A_numTransaccion = null;
        /// <summary>
        /// Filled by EscribirAtributos from the id_factura column, and only when that value's text
        /// is non-empty; serialized as Facturada.
        /// </summary>
        private bool A_isFacturada = false;
        /// <summary>
        /// A_idUsuarioSelect, A_usuarioSelect, A_lineaSelect and A_hidranteSelect are filled only
        /// when the loaded Hashtable carries the matching keys. Seleccionar's column list has none
        /// of them, so after a load by id or numero_vale they stay empty and GetObjectData runs its
        /// own queries instead.
        /// </summary>
        private int A_idUsuarioSelect = 0;
        private string A_usuarioSelect = "";
        private string A_lineaSelect = "";
        private string A_hidranteSelect = "";
        /// <summary>
        /// punto_hidrante id, set by GetHidrante only when that query returns exactly one row;
        /// otherwise it keeps its previous value, which is 0 after CleanConcesion.
        /// </summary>
        private int A_IdHidrante = 0;
        /// <summary>
        /// Written to the nofestivo and riego_todo_dia columns by Actualizar and Insertar as
        /// bool.ToString text, that is True or False.
        /// </summary>
        private Boolean A_NoFestivo = false;
        private Boolean A_RiegoDiaCompleto = false;
		private static readonly ILog _logger = LogManager.GetLogger("Concesion");



		public Concesion()
		{
			// Runs InitParameters so the static numero_vale length limit is read before
			// SetNumeroVale can be called on any instance.
			InitParameters();
        }
        
      

		/// <summary>
		/// Maximum numero_vale length, shared by all instances and read once from
		/// Concesion_conf.xml. If it is null, the lifted comparison in SetNumeroVale is false for
		/// every length, so every value is rejected.
		/// </summary>
		private static Int32? A_numeroVale_tamanyo = null;
		/// <summary>
		/// Static flag shared by all instances; it is set after the first read so later
		/// constructors skip the file.
		/// </summary>
		private static bool check_init = false;
		
		private void InitParameters()
		{
			string file = "Concesion_conf.xml";

			if(!check_init)
			{	
				A_numeroVale_tamanyo= Utilidades.GetVariableXml(file, "numero_vale", "tamanyo");
				check_init = true;
			}
		}

        /// <summary>
        /// Always returns true; the flag reaches the nofestivo column only on a later
        /// SaveConcesion.
        /// </summary>
        public Boolean SetNoFestivo(Boolean value)
        {
            this.A_NoFestivo = value;
            return true; 
        }

        public Boolean GetNoFestivo()
        {
            return this.A_NoFestivo;
        }

        /// <summary>
        /// Always returns true; the flag reaches the riego_todo_dia column only on a later
        /// SaveConcesion.
        /// </summary>
        public Boolean SetRiegoDiaCompleto(Boolean value)
        {
            this.A_RiegoDiaCompleto = value;
            return true; 
        }

        public Boolean GetRiegoDiaCompleto()
        {
            return this.A_RiegoDiaCompleto;
        }

		/// <summary>
		/// DescripciÃ³n ..................: MÃ©todo que realiza una bÃºsqueda en la base de datos
		///                               para cargar los valores del objeto a partir del Id
		///                               de la misma
		/// Salidas ......................: True: si se ha cargado correctamente los datos del objeto
		///                               False: si no se realiza correctamente la carga del 
		///                                     objeto
		/// </summary>
		public bool LoadConcesion(Int32? id) 
		{
			// Clearing first means any failure below leaves an empty object and discards earlier
			// error codes, since CleanConcesion also clears err. Codes: -3 for a null id, -2 when
			// no row has that id, -1 when the row cannot be selected or parsed.
			CleanConcesion();
			_logger.Info("LoadConcesion ya he limpiado el objeto");
			if(id!=null)
			{
				_logger.Info("id distinto de null");
				// Existe runs the same ConsultaBD query that is repeated on the next step, so one
				// load executes the select twice.
				if(Existe(id))
				{
					_logger.Info("he pasado el existe");				
					ArrayList lista_query=ConsultaBD(id);
					_logger.Info("Segundo consultabd");
					if(SeleccionarFila(lista_query))
					{
						_logger.Info("bien selecionar fila");
						return true;
					}
					else
					{
                        _logger.Debug("Error Concesion-LoadConcesion-int?-1");
                        this.err.SetCodigo("Concesion-LoadConcesion-int?-1");
						return false;
					}
				}
				else
				{
                    _logger.Debug("Error Concesion-LoadConcesion-int?-2");
                    this.err.SetCodigo("Concesion-LoadConcesion-int?-2");
					return false;
				}
				
			}
			else
			{
                _logger.Debug("Error Concesion-LoadConcesion-int?-3");
                this.err.SetCodigo("Concesion-LoadConcesion-int?-3");
                return false;
			}
		}

        /// <summary>
        /// Looks the row up by numero_vale instead of id and reuses LoadConcesion's error codes: -2
        /// when nothing matches, -1 when more than one row matches or parsing fails. A null code is
        /// searched as an empty string.
        /// </summary>
        public bool LoadConcesionByVale(String codigovale)
        {
            CleanConcesion();
            _logger.Info("LoadConcesion ya he limpiado el objeto");
            ArrayList lista_query = ConsultaBDByVale(codigovale);
            _logger.Info("he pasado el existe");
            if (lista_query.Count > 0)
            {
                if (SeleccionarFila(lista_query))
                {
                    _logger.Info("bien selecionar fila");
                    return true;
                }
                else
                {
                    _logger.Debug("Error Concesion-LoadConcesion-int?-1");
                    this.err.SetCodigo("Concesion-LoadConcesion-int?-1");
                    return false;
                }
            }
            else
            {
                _logger.Debug("Error Concesion-LoadConcesion-int?-2");
                this.err.SetCodigo("Concesion-LoadConcesion-int?-2");
                return false;
            }

        }


		/// <summary>
		/// Fills the object from a caller-built Hashtable without touching the database.
		/// EscribirAtributos returns true or throws, and no catch surrounds the call here, so a
		/// missing required key or an unparsable value throws out of this method.
		/// </summary>
		public bool LoadConcesion(Hashtable hash_valores)
		{
			CleanConcesion();
			if(EscribirAtributos(hash_valores))
			{
				return true;
			}
			else
			{
                this.err.SetCodigo("Concesion-LoadConcesion-Hashtable-1");
                return false;
			}
		}

		/// <summary>
		/// Accepts only a result of exactly filas_seleccionadas rows, turns it into a Hashtable
		/// with Utilidades.LeerArray and copies it into the fields. Any exception, such as a
		/// missing column or a value that does not parse, is swallowed and reported as false.
		/// </summary>
		private bool SeleccionarFila(ArrayList lista_query)
		{
			try 
			{
				Hashtable registro=null;
                _logger.Debug("Registro " + lista_query.Count.ToString() + " filas_seleccionadas " + filas_seleccionadas.ToString());
                if (lista_query.Count == filas_seleccionadas)
                {
                    registro = Utilidades.LeerArray(lista_query);
                    if (EscribirAtributos(registro))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
				}
				else
					return false;
			} 
			catch 
			{
				return false;
			}
		}
		
		
		/// <summary>
		/// Copies one row into the fields. The keys id, the four date and hour keys, fecha,
		/// numero_vale, observaciones and servicio_riego must be present and parse.
		/// caudal_concedido, consumo_concedido, id_gasto_ha_riego and id_factura must be present
		/// but may have empty text, which leaves the field unchanged. The remaining keys are
		/// optional.
		/// </summary>
		private bool EscribirAtributos(Hashtable hash_valores)
		{
            _logger.Debug("Entro en EscribirAtributos");
			A_id = Int32.Parse(hash_valores["id"].ToString());

			if(hash_valores["caudal_concedido"].ToString().Length>0)
			{
				A_caudal = Double.Parse(hash_valores["caudal_concedido"].ToString());
			}

			if(hash_valores["consumo_concedido"].ToString().Length>0)
			{
				A_consumoTotal = Int32.Parse(hash_valores["consumo_concedido"].ToString());
			}

			// DateTime.Parse uses the current culture, so this text must match the culture's
			// format; Actualizar and Insertar write these values with ToShortTimeString and
			// ToShortDateString.
			A_horaInicioUso = DateTime.Parse(hash_valores["hora_inicio_uso"].ToString());

			A_horaFinUso = DateTime.Parse(hash_valores["hora_fin_uso"].ToString());

			A_fechaInicioUso = DateTime.Parse(hash_valores["fecha_inicio_uso"].ToString());

			//fecha

			A_fechaFinUso = DateTime.Parse(hash_valores["fecha_fin_uso"].ToString());

			A_fechaPeticion = DateTime.Parse(hash_valores["fecha"].ToString());

			A_numeroVale = hash_valores["numero_vale"].ToString();

			A_observaciones = hash_valores["observaciones"].ToString();

			// bool.Parse accepts only True or False text, in any case and with surrounding spaces;
			// other text such as 1 throws, and the caller's catch, if any, decides the result.
			A_servicioRiego = bool.Parse(hash_valores["servicio_riego"].ToString());

			if(hash_valores["id_gasto_ha_riego"].ToString().Length>0)
			{
				A_id_gasto_ha_riego = Int32.Parse(hash_valores["id_gasto_ha_riego"].ToString());
			}

			if(hash_valores["id_factura"].ToString().Length>0)
			{
				A_isFacturada = bool.Parse(hash_valores["id_factura"].ToString());
			}

            _logger.Debug("***********ANTES COMPROBAR idUsuario");
            if (hash_valores.ContainsKey("idusuario"))
            {
                
                _logger.Debug("Contiene idUsuario");
                A_idUsuarioSelect = Int32.Parse(hash_valores["idusuario"].ToString());
                _logger.Debug("Valor de idUsuarioSelect " + A_idUsuarioSelect.ToString());
            }

            if (hash_valores.ContainsKey("apellido2"))
            {
                // Only apellido2 is checked. The name is assembled as apellido1 apellido2, nombre,
                // so X, Y and Z give X Y, Z, the same format GetNombreUsuario returns.
                A_usuarioSelect = hash_valores["apellido1"] + " " + hash_valores["apellido2"] + ", " + hash_valores["nombre"];

            }

            if (hash_valores.ContainsKey("linea"))
            {
                A_lineaSelect = hash_valores["linea"].ToString();
            }

            if (hash_valores.ContainsKey("hidrante"))
            {
                A_hidranteSelect = hash_valores["hidrante"].ToString();
            }

            // Each flag needs both the key and non-empty text; otherwise it keeps the false set by
            // CleanConcesion.
            if (hash_valores.ContainsKey("nofestivo"))
            {
                if (hash_valores["nofestivo"].ToString().Length > 0)
                {
                    this.A_NoFestivo = Boolean.Parse(hash_valores["nofestivo"].ToString());
                }
            }

            if (hash_valores.ContainsKey("riego_todo_dia"))
            {
                if (hash_valores["riego_todo_dia"].ToString().Length > 0)
                {
                    this.A_RiegoDiaCompleto = Boolean.Parse(hash_valores["riego_todo_dia"].ToString());
                }
            }

            _logger.Debug("Salgo de Escribir Atributos");
			return true;

		}

		public string GetNumeroVale()
		{
			return this.A_numeroVale;
		}

		/// <summary>
		/// Throws InvalidOperationException when no request date is set, for example right after
		/// CleanConcesion; the text follows the current culture's short date pattern.
		/// </summary>
		public string GetFechaPeticion()
		{
			return this.A_fechaPeticion.Value.ToShortDateString();

		}

		/// <summary>
		/// Returns the number set by the last Insertar, Actualizar or SetNumTransaccion, the same
		/// number EjecutaTransaccion and CancelaTransaccion take.
		/// </summary>
		public Int32? GetNumTransaccion()
		{
			_logger.Info("Recupero el identificador de la transacción");
			return this.A_numTransaccion;
		}

		//Métodos de la lógica

		/// <summary>
		/// PrecondiciÃ³n: SE SUPONE QUE SE HA CARGADO LA CONCESION, Y QUE SE HAN DEFINIDO LOS USOS PARA ESTA CONCESIÃ“N
		/// </summary>
		public bool LoadUsosPorConcesion()
		{
			try 
			{
				// Appends to listaUsos without clearing it, so a second call adds every entry
				// again; repartirConsumoEnUsos clears the list first. Any exception returns false,
				// possibly after some entries were already added.
				ListaRelConcesionesUso lst=new ListaRelConcesionesUso();
				
				lst.SetWhere("id_concesion = " + this.A_id);
                lst.EjecutaSelect();
                this.err.AddListaErrores(this.database.GetError().GetLista());
				
				RelConcesionUso[] arr_relconcesionuso=lst.LoadRelConcesionUso();
				for (int i=0;i<arr_relconcesionuso.Length;i++)
				{
					this.listaUsos.Add(arr_relconcesionuso[i]);
				}

				return true;
			} 
			catch 
			{
				return false;
			}
		}


		/// <summary>
		/// Copies listaUsos into a new array of the same length, casting each element; an empty
		/// list gives an empty array.
		/// </summary>
		public RelConcesionUso[] GetUsosPorConcesion()
		{
			RelConcesionUso[] getLstUsos = new RelConcesionUso[this.listaUsos.Count];

			for (int i = 0; i < this.listaUsos.Count; i++)
			{
				getLstUsos[i] = (RelConcesionUso)this.listaUsos[i];
			}


			return getLstUsos;
		}

		/// <summary>
		/// Appends an empty RelConcesionUso to listaUsos and returns the element at the index
		/// ArrayList.Add reports; InsertarListaUsos later saves the list's entries.
		/// </summary>
		public RelConcesionUso AddUsoPorConcesion()
		{
			int pos=this.listaUsos.Add(new RelConcesionUso());
			return (RelConcesionUso)this.listaUsos[pos];
		}

		/// <summary>
		/// Saves one entry built from the arguments without adding it to listaUsos. The cast of
		/// idUso throws InvalidOperationException when it is null. The entry is handed
		/// A_numTransaccion, the number set by the last SaveConcesion.
		/// </summary>
		public bool SaveUsoPorConcesion(Int32? diasUso, Double? horasUso, Double? consumoTotal, Int32? idUso, Int32? idConcesion)
		{
            _logger.Info("Entro en SaveUsoPorConcesion objeto Concesión");
			RelConcesionUso relConsoUso=new RelConcesionUso();
            _logger.Info("Creado nuevo objeto RelConcesionUso");
			relConsoUso.SetConsumoTotal(consumoTotal);
			relConsoUso.SetDiasUso(diasUso);
			relConsoUso.SetHorasUso(horasUso);
			relConsoUso.SetUso((int)idUso);
			relConsoUso.SetConcesion(idConcesion);
            relConsoUso.SetNumTransaccion(this.A_numTransaccion);
            _logger.Debug("Asignados los valores del uso concesion que se va a grabar");
            
            _logger.Debug("Devuelvo el resultado de grabar el uso SaveRelConcesionUso");
			return relConsoUso.SaveRelConcesionUso();
		}

		/// <summary>
		/// Same as SaveUsoPorConcesion except that the existing relation id is set before saving.
		/// </summary>
		public bool UpdateUsoPorConcesion(Int32? idRelConcesionUso, Int32? diasUso, Double? horasUso, Double? consumoTotal, Int32? idUso, Int32? idConcesion)
		{
			RelConcesionUso relConsoUso=new RelConcesionUso();
			relConsoUso.SetId(idRelConcesionUso);
			relConsoUso.SetConsumoTotal(consumoTotal);
			relConsoUso.SetDiasUso(diasUso);
			relConsoUso.SetHorasUso(horasUso);
            relConsoUso.SetUso((int)idUso);
			relConsoUso.SetConcesion(idConcesion);
			relConsoUso.SetNumTransaccion(this.A_numTransaccion);
			return relConsoUso.SaveRelConcesionUso();
		}

		/// <summary>
		/// PostCondiciÃ³n: los identificadores de los usos quedarÃ¡n almacenados en cada uno de los objetos
		/// </summary>
		public bool InsertarListaUsos(Int32? idConcesion)
		{
			// Saves every entry in listaUsos under idConcesion. On the first failed save, indice
			// records its position so EliminarListaUsos removes only the entries saved before it.
			// After all saves, the summed consumo must not exceed GetConsumoTotal: with 100
			// granted and entries of 60 and 50, the total of 110 fails and indice becomes the list
			// count.
			Int32? _idrelconcesionuso=null;
			for (int i = 0; i < this.listaUsos.Count;i++ )
			{
                ((RelConcesionUso)this.listaUsos[i]).SetConcesion(idConcesion);
				bool resultado=((RelConcesionUso)this.listaUsos[i]).SaveRelConcesionUso();
                if (!resultado)
                {
                    this.indice = i;
                    return false;
                }
				_idrelconcesionuso=((RelConcesionUso)this.listaUsos[i]).GetId();
				((RelConcesionUso)this.listaUsos[i]).SetId(_idrelconcesionuso);
				this.todosConsumos=this.todosConsumos + ((RelConcesionUso)this.listaUsos[i]).GetConsumoTotal();
			}

            if (this.todosConsumos <= GetConsumoTotal())
            {
                return true;
            }
            else
            {
                this.indice = this.listaUsos.Count;
                return false;
            }
		}
		

		/// <summary>
		/// Deletes the entries at positions 0 to indice - 1, the ones InsertarListaUsos saved
		/// before stopping. It stops at the first failed delete and leaves later entries in place.
		/// </summary>
		private bool EliminarListaUsos()
		{
			Int32? _idrelconcesionuso=null;
			for (int i = 0; i < this.indice;i++ )
			{
				_idrelconcesionuso=((RelConcesionUso)this.listaUsos[i]).GetId();
				((RelConcesionUso)this.listaUsos[i]).SetId(_idrelconcesionuso);
				bool resultado=((RelConcesionUso)this.listaUsos[i]).DeleteRelConcesionUso();
				if(!resultado)
					return false;
			}

			return true;
		}


		/// <summary>
		/// DescripciÃ³n ..................: MÃ©todo que inserta o actualiza los datos del objeto 
		/// con la base de datos. Si el id tiene valor actualiza los datos si no inserta los
		/// del objeto
		/// Salidas ......................: True o False
		/// </summary>
		public bool SaveConcesion()
		{

            // Requires caudal, A_consumoTotal and all five date and hour values; a missing one
            // gives code -4. A null id inserts, with -3 on failure. A set id updates only if the
            // row still exists: -2 when it does not, -1 when the update fails, so a stale id is
            // never turned into an insert. The existence check runs inside A_numTransaccion when
            // that is already set.
            _logger.Info("Entro en SaveConcesión Objeto Concesión");
			Int32? _id=null;	

            _logger.Debug("Comprobar los valores asignados para realizar la grabación");
            if (this.A_caudal!=null && this.A_consumoTotal!=null && this.A_fechaFinUso!=null
				&& this.A_fechaInicioUso!=null && this.A_fechaPeticion!=null
				&& this.A_horaFinUso!=null && this.A_horaInicioUso!=null)
			{
                _logger.Debug("Los valores asignados son correctos");
                if (this.A_id != null)
				{
                    _logger.Debug("Comprobar si ya existe la concesión");
                    if (Existe(this.A_id))
                        {
                            _logger.Debug("Existe la concesión recuperado el id");
                            _id = this.A_id;
                            if(Actualizar())
                            {
                                _logger.Debug("Se ha actualizado la concesión bien");
                                return true;
                            }
                            else
                                {
                                    _logger.Error("No se ha podido grabar la concesión Concesión-SaveConcesión-1");
                                    this.err.SetCodigo("Concesion-SaveConcesion-1");
                                    return false;
                                }						
                        }
                        else
                        {
                            _logger.Error("No se ha podido grabar la concesión Concesión-SaveConcesión-2");
                            this.err.SetCodigo("Concesion-SaveConcesion-2");
                            return false;
                        }
                    }
					else
                    {
                        if (Insertar())
                        {
                            _logger.Debug("Se ha creado bien la concesión ");
                            return true;
                        }
                        else
                            {
                                _logger.Error("No se ha podido grabar la concesión Concesión-SaveConcesión-3");
                                this.err.SetCodigo("Concesion-SaveConcesion-3");
                                return false;								
                            }	
                     }	
			}
			else
                {
                    _logger.Error("No se ha podido grabar la concesión Concesión-SaveConcesión-4");
                    this.err.SetCodigo("Concesion-SaveConcesion-4");
                    return false;
                }
		}

        /// <summary>
        /// DescripciÃ³n ..................: MÃ©todo privado que sirve para actualizar una concesion
        /// que ya existe en la base de datos
        /// Salidas ......................: True o False dependiendo de si se actualiza la concesion
        /// o no.
        /// </summary>
        private bool Actualizar()
        {
            // Called only after SaveConcesion checked that caudal, A_consumoTotal, the dates and
            // the hours are set, so the .Value reads below cannot throw. Each call opens a new
            // transaction and overwrites A_numTransaccion.
            _logger.Info("Entro en Actualizar del objeto Concesión");
            this.database.SetUpdate("concesion");

            _logger.Debug("Despues de setupdate");

            // SET list built by hand: caudal through DoubleToNumeric, times and dates as
            // culture-dependent short strings in quotes, numero_vale and observaciones with single
            // quotes doubled so it's becomes 'it''s', and flags as True or False.
            String strModificaciones =
                "caudal_concedido = " + this.database.DoubleToNumeric(this.A_caudal) +
                ", hora_inicio_uso = '" + A_horaInicioUso.Value.ToShortTimeString() + "', hora_fin_uso = '" +
                this.A_horaFinUso.Value.ToShortTimeString() + "', fecha = '" + this.A_fechaPeticion.Value.ToShortDateString();
            strModificaciones = strModificaciones + "', fecha_inicio_uso = '" + this.A_fechaInicioUso.Value.ToShortDateString() +
                "', fecha_fin_uso = '" + this.A_fechaFinUso.Value.ToShortDateString() + "', consumo_concedido = " + this.A_consumoTotal +
                ", numero_vale = '" + (this.A_numeroVale ?? "").Replace("'", "''") + "', observaciones = '" + (this.A_observaciones ?? "").Replace("'", "''") + "'";
            strModificaciones = strModificaciones + ", servicio_riego = " + this.A_servicioRiego.ToString() + ", nofestivo = " +
                this.A_NoFestivo.ToString() + ", riego_todo_dia = " + this.A_RiegoDiaCompleto.ToString();

            _logger.Debug("Asigno Valores");
            this.database.SetModificaciones(strModificaciones);
            _logger.Debug("SetModificaciones");

            this.database.SetWhere("id = " + this.A_id.ToString());

            _logger.Debug("SetWhere");
            this.A_numTransaccion = this.database.AddTransaccion();
            _logger.Debug("Add Transaccion");

            object id = this.database.AddQueryToTransaccion(int.Parse(this.A_numTransaccion.ToString()));
            _logger.Debug("Add Query a Transaccion " + id.ToString());

            // A result of -1 from AddQueryToTransaccion means the update was not added; the
            // database errors are then copied into err.
            if (int.Parse(id.ToString()) == -1)
            {
                _logger.Debug("Error Add QueryTransaccion");
                this.err.AddListaErrores(this.database.GetError().GetLista());
                return false;
            }
            else
                return true;

        }

        /// <summary>
        /// DescripciÃ³n ..................: MÃ©todo privado que sirve para insertar una concesion
        /// en la base de datos y actualiza el id del objeto asignÃ¡ndole el del nuevo registro
        /// Salidas ......................: True o False dependiendo de si se inserta la concesion
        /// o no.
        /// </summary>
        private bool Insertar()
        {
            // Called only from SaveConcesion after its null checks, so the .Value reads below
            // cannot throw.
            _logger.Info("Entro en Insertar del objeto Concesión");
            this.database.SetInsert("concesion");

            _logger.Debug("Definidos setInsert a la tabla concesión");
            // The column list and the value list built below must stay in the same order, twelve
            // entries each; adding a column means extending both.
            this.database.SetInsertCampos("caudal_concedido, hora_inicio_uso, hora_fin_uso, fecha, fecha_inicio_uso, fecha_fin_uso, consumo_concedido, numero_vale, observaciones, " +
                                            "servicio_riego, nofestivo, riego_todo_dia");
            _logger.Debug("Definidos los campos que toman valor al insertar la concesion");
            
            string valores=this.database.DoubleToNumeric(this.A_caudal) + ",'" + this.A_horaInicioUso.Value.ToShortTimeString() + "','" +
                this.A_horaFinUso.Value.ToShortTimeString();

            valores = valores + "','" + this.A_fechaPeticion.Value.ToShortDateString() + "','" + this.A_fechaInicioUso.Value.ToShortDateString() + "','" +
                this.A_fechaFinUso.Value.ToShortDateString() + "'," + this.A_consumoTotal;

            valores = valores + ", '" + (this.A_numeroVale ?? "").Replace("'", "''") + "','" + (this.A_observaciones ?? "").Replace("'", "''") + "'";
            valores = valores + ", " + this.A_servicioRiego.ToString() + ", " + this.A_NoFestivo.ToString() + ", " + this.A_RiegoDiaCompleto.ToString();
            _logger.Debug("Valores de los campos definidos");

            _logger.Debug("Preparo la transacción");
            this.A_numTransaccion = this.database.AddTransaccion();

            _logger.Debug("Recibido valor de la transacción " + this.A_numTransaccion.ToString());

            this.database.SetInsertValores(valores);

            _logger.Debug("Definido los valores con setinsertvalores");
            object id = this.database.AddQueryToTransaccion(int.Parse(this.A_numTransaccion.ToString()));

            _logger.Debug("Añadido el query a la transacción " + this.A_numTransaccion.ToString());
            // The transaction call's result is taken as the new row id. Zero or negative counts as
            // failure, and A_id goes back to null so a retried SaveConcesion inserts again instead
            // of updating.
            this.A_id = int.Parse(id.ToString());


            _logger.Debug("Recupero el id del query");

            if (this.A_id <= 0 || this.A_id == null)
            {
                _logger.Debug("El id es incorrecto ha habido algún problema");
                this.err.AddListaErrores(this.database.GetError().GetLista());
                this.A_id = null;
                return false;
            }
            else
                _logger.Info("Concesión insertada sin problemas en su parte de la transacción");
                return true;
        }

        /// <summary>
        /// Deletes the row for A_id at once through EjecutaDelete, outside any transaction. A
        /// result of -1 gives code -1 and a missing row gives code -2; on success CleanConcesion
        /// empties the object and its errors.
        /// </summary>
        public bool DeleteConcesion()
        {

		
			if(Existe(this.A_id))
			{
                
				ArrayList lista_query=ConsultaBD(this.A_id);
				this.database.SetDelete("concesion");

				this.database.SetWhere("id = " + this.A_id);

                if (this.database.EjecutaDelete() == -1)
				{
                    this.err.AddListaErrores(this.database.GetError().GetLista());
					this.err.SetCodigo("Concesion-DeleteConcesion-1");
					return false;
				}
				else
				{     
					CleanConcesion();
					return true;
				}
			}
			else
			{
				this.err.SetCodigo("Concesion-DeleteConcesion-2");
				return false;
			}
		}


        /// <summary>
        /// Deletes several rows in one statement. For {1, 2, 3} the loop builds id IN ( 1 , 2 , 3),
        /// and an empty array yields id IN () with nothing listed. The ids are integers, so nothing
        /// is quoted. The delete runs directly, not in a transaction, and a failure reuses the code
        /// Concesion-DeleteConcesion-1.
        /// </summary>
        public bool DeleteConcesiones(int[] lstId)
        {
            String where = "";

            _logger.Info("Entro en DeleteConcesiones");
            this.database.SetDelete("concesion");

            where = " id IN (";

            for (int i = 0; i < lstId.Length; i++)
            {
                if (i > 0) where += " ,";
                where += " " + lstId[i];
            }

            where += ")";

            _logger.Debug("El where del borrado de las concesiones es " + where);
            this.database.SetWhere(where);

            if (this.database.EjecutaDelete() == -1)
            {
                this.err.AddListaErrores(this.database.GetError().GetLista());
                this.err.SetCodigo("Concesion-DeleteConcesion-1");
                return false;           
            }
            else
                return true;

        }


        public bool EjecutaTransaccion(Int32? numTransaccion)
        {
            // Nullable ToString gives an empty string for null, so a null number makes int.Parse
            // throw FormatException before the database is reached.
            return this.database.EjecutaTransaccion(int.Parse(numTransaccion.ToString()));
        }


        //Este método comprueba que el consumo de los usos sea el mismo que el consumo de la concesion
        public bool ComprobarConsumoUsosPorConcesion(Int32? idConcesion)
        {
            // Sums consumo_total over the rel_concesion_uso rows whose id_concesion equals A_id,
            // reading them through transaction A_numTransaccion; a null A_numTransaccion makes
            // int.Parse throw. The check passes when the sum and GetConsumoTotal differ by at most
            // 1: 100 granted with 40.5 and 59 gives 0.5 and true, while a sum of 98.9 gives 1.1
            // and false.
            double consumoTotal = 0;
            _logger.Info("Entro en ComprobarConsumoUsosPorConcesion");
            ArrayList arlLstUsos = new ArrayList();

            this.database.SetSelect("id, id_concesion, dias_uso, horas_uso, consumo_total, id_uso");
            this.database.SetFrom("rel_concesion_uso", "", "");
            this.database.SetWhere("id_concesion = " + this.A_id);
            _logger.Debug("Recupero todos los usos de la cocnesion " + idConcesion.ToString());

            object id = this.database.AddQueryToTransaccion(int.Parse(this.A_numTransaccion.ToString()));
            arlLstUsos = (ArrayList)id;


            _logger.Info("Se han recuperado "+ arlLstUsos.Count.ToString() + " usos");

            IEnumerator enumLstUsos = arlLstUsos.GetEnumerator();

            Hashtable htbUsos;
            int i = 1;
            _logger.Debug("Voy a entrar en bucle para sumar consumos");
            // Counting i from 1 to Count visits each row once through the enumerator; every row
            // must have a parsable consumo_total.
            while (i <= arlLstUsos.Count)
            {
                enumLstUsos.MoveNext();
                htbUsos = (Hashtable)enumLstUsos.Current;
                consumoTotal = consumoTotal + double.Parse(htbUsos["consumo_total"].ToString());
                _logger.Info("Sumo el consumo de un uso que es " + double.Parse(htbUsos["consumo_total"].ToString()).ToString());
                _logger.Info("La suma actualizada es " + consumoTotal.ToString());
                i++;
            }

            _logger.Info("El resultado total de la suma de consumos es " + consumoTotal.ToString());
            _logger.Info("El consumo de la Concesion es " + this.GetConsumoTotal().ToString());
            // Casting throws InvalidOperationException when GetConsumoTotal has no value.
            double ConsumoConcesion = (double)this.GetConsumoTotal();
            _logger.Info("El consumo de la Concesion en variable double es " + ConsumoConcesion.ToString());

            double ComprobarConsumoConcesion = ConsumoConcesion - consumoTotal;

            ComprobarConsumoConcesion = Math.Abs(ComprobarConsumoConcesion);
            if (ComprobarConsumoConcesion <= 1)
            {
                _logger.Info("Es correcta la comparacion ComprobarUsosPorConcesion");
                return true;
            }
            else
            {
                
                _logger.Info("Es Incorrecta la Comparacion ComprobarUsosPorConcesion");
                return false;
            }



        }





		public bool SetNumeroVale(string numeroVale)
		{
			
			// Rejects, with code Concesion-SetNumeroVale-1, a value longer than the configured
			// limit: with a limit of 10, 10 characters pass and 11 fail. A null argument throws
			// NullReferenceException on Length.
			if(numeroVale.Length <= A_numeroVale_tamanyo)
			{
				this.A_numeroVale = numeroVale;
				return true;
			}
			else
			{
                this.err.SetCodigo("Concesion-SetNumeroVale-1");
                return false;
			}
		}

		public bool SetFechaPeticion(DateTime? fechaPeticion)
		{
			// Accepts null; SaveConcesion then refuses with code -4 until a date is set again.
			this.A_fechaPeticion = fechaPeticion;
			return true;
		}

		public bool SetNumTransaccion(Int32? numTransaccion)
		{
			// Lets this object join a transaction opened elsewhere: later ConsultaBD and
			// ConsultaBDByVale selects and rel_concesion_uso saves take this number.
			this.A_numTransaccion = numTransaccion;
			return true;
		}



		//METODOS PRIVADOS

		/// <summary>
		/// DescripciÃ³n ..................: MÃ©todo que devuelve true si la concesion ya
		/// existe en la base de datos o false si no existe o ha habido algÃºn problema
		/// Salidas ......................: True o False
		/// </summary>
		private bool Existe(Int32? id)
		{
			// True when the query returns at least one row. A failed query that yields an empty
			// list also reads as false, with the database errors already copied into err by
			// ConsultaBD.
			ArrayList lista_query=ConsultaBD(id);
			if(lista_query.Count>0)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Seleccionar sets select and from, then the id filter is added. With a transaction number
		/// the select goes through AddQueryToTransaccion and its result is cast to ArrayList;
		/// otherwise it runs directly. The database error list is appended to err after either
		/// path, even when the query succeeded.
		/// </summary>
		private ArrayList ConsultaBD(Int32? id)
		{
			ArrayList lista_query=new ArrayList();
			Seleccionar();


			this.database.SetWhere("id = " + id);
			if(this.A_numTransaccion!=null)
			{
                _logger.Debug("Entro para ejecutar la consulta con la transacción " + this.A_numTransaccion.ToString());
				object aux=this.database.AddQueryToTransaccion(int.Parse(this.A_numTransaccion.ToString()));
				lista_query=(ArrayList)aux;
			}
			else
			{
                _logger.Debug("ejecuta la consulta load sin transaccion");
                lista_query = this.database.EjecutaSelect();
			}
            this.err.AddListaErrores(this.database.GetError().GetLista());
			return lista_query;
		}

        /// <summary>
        /// Same flow as ConsultaBD, filtered on numero_vale. Single quotes are doubled, so A'1 is
        /// matched as 'A''1', and a null code searches for the empty string.
        /// </summary>
        private ArrayList ConsultaBDByVale(String codigoVale)
        {
            ArrayList lista_query = new ArrayList();
            Seleccionar();


            this.database.SetWhere("numero_vale = '" + (codigoVale ?? "").Replace("'", "''") + "'");
            if (this.A_numTransaccion != null)
            {
                _logger.Debug("Entro para ejecutar la consulta con la transacción " + this.A_numTransaccion.ToString());
                object aux = this.database.AddQueryToTransaccion(int.Parse(this.A_numTransaccion.ToString()));
                lista_query = (ArrayList)aux;
            }
            else
            {
                _logger.Debug("ejecuta la consulta load sin transaccion");
                lista_query = this.database.EjecutaSelect();
            }
            this.err.AddListaErrores(this.database.GetError().GetLista());
            return lista_query;
        }


		private void Seleccionar()
		{
            // The column list must contain every key EscribirAtributos reads unconditionally. It
            // lacks idusuario, the apellido keys, linea and hidrante, so those fields stay empty
            // on loads from the database.
            this.database.SetSelect("id, fecha, hora_inicio_uso, hora_fin_uso, fecha_inicio_uso, fecha_fin_uso,consumo_concedido, caudal_concedido, numero_vale, observaciones, servicio_riego, id_gasto_ha_riego,id_factura, nofestivo, riego_todo_dia");

            this.database.SetFrom("concesion", "", "");
		}

		/// <summary>
		/// Resets this class's fields, then the base fields through CleanPeticionGeneral, then the
		/// error list. A_numTransaccion is left as is, so a reload keeps using the open
		/// transaction.
		/// </summary>
		public void CleanConcesion()
		{
			this.A_numeroVale ="";
			this.A_fechaPeticion = null;
			this.A_isFacturada = false;
			this.A_idUsuarioSelect = 0;
			this.A_usuarioSelect = "";
			this.A_lineaSelect = "";
			this.A_hidranteSelect = "";
			this.A_IdHidrante = 0;
			this.A_NoFestivo = false;
			this.A_RiegoDiaCompleto = false;
			this.CleanPeticionGeneral();
            this.err.Clean();
        }


        protected Concesion(SerializationInfo info, StreamingContext context)
		{
		}


        public bool CancelaTransaccion(Int32? numTransaccion)
		{
            // Same null handling as EjecutaTransaccion: a null number throws FormatException in
            // int.Parse.
            return this.database.CancelaTransaccion(int.Parse(numTransaccion.ToString()));
		}

		/// <summary>
		/// Finds the usuario row linked to this concesion through rel_concesion_uso and uso. A tipo
		/// of agua follows uso.id_usuario_agua, and any other value follows
		/// uso.id_usuario_arrendatario. The query runs directly, outside any transaction. The name
		/// is formatted apellido1 apellido2, nombre from the row Utilidades.LeerArray returns, and
		/// no row gives an empty string.
		/// </summary>
		private string GetNombreUsuario(string tipo)
		{
            this.database.SetSelect("usuario.nombre, usuario.apellido1, usuario.apellido2");
			string where="";
            if (tipo == "agua")
            {
                where = "rel_concesion_uso.id_concesion = concesion.id AND";
                where = where + " rel_concesion_uso.id_uso = uso.id AND ";
                where = where + " uso.id_usuario_agua = usuario.id AND";
                where = where + " concesion.id = " + this.A_id;
				
				
                this.database.SetFrom("concesion, rel_concesion_uso, uso, usuario", "", "");

                this.database.SetWhere(where);
            }
            else
            {
                where = "rel_concesion_uso.id_concesion = concesion.id AND";
                where = where + " rel_concesion_uso.id_uso =  uso.id AND";
                where = where + " uso.id_usuario_arrendatario = usuario.id AND";
                where = where + " concesion.id = " + this.A_id;
                
                this.database.SetFrom("concesion, rel_concesion_uso, uso, usuario", "", "");

                this.database.SetWhere(where);
            }

            ArrayList lista_query = this.database.EjecutaSelect();
			
			
			if(lista_query.Count>0)
			{

				Hashtable registro=null;
				registro=Utilidades.LeerArray(lista_query);

				return registro["apellido1"] + " " + registro["apellido2"] + ", " + registro["nombre"];
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Follows uso through rel_hidrante_parcela to punto_hidrante. A name is returned, and
		/// A_IdHidrante set, only when the distinct query yields exactly one row; entries spread
		/// over two punto_hidrante rows give an empty string.
		/// </summary>
		private string GetHidrante()
		{
            this.database.SetSelect("distinct punto_hidrante.nombre, punto_hidrante.id as id");
			
			
			string where= " rel_concesion_uso.id_uso = uso.id ";
			where = where + " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela";
			where = where + " AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
			where = where + " AND rel_concesion_uso.id_concesion = " + this.A_id;

            this.database.SetFrom(" rel_concesion_uso, uso, rel_hidrante_parcela, punto_hidrante", "", "");
            
            this.database.SetWhere(where);

            ArrayList lista_query = this.database.EjecutaSelect();
			
			
			if(lista_query.Count == 1)
			{

				Hashtable registro=null;
				registro=Utilidades.LeerArray(lista_query);
				this.A_IdHidrante = int.Parse(registro["id"].ToString());
				return registro["nombre"].ToString();
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Walks from uso through rel_hidrante_parcela, punto_hidrante, secundario_toma and
		/// secundario_linea to linea_hidraulica. Unlike GetHidrante, any non-empty result is
		/// accepted, using the row Utilidades.LeerArray returns even when several distinct names
		/// match.
		/// </summary>
		private string GetLinea()
		{
            this.database.SetSelect("distinct linea_hidraulica.nombre");

            string where = " rel_concesion_uso.id_uso = uso.id ";
            where = where + " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela";
            where = where + " AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
            where = where + " AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea";
            where = where + " AND secundario_toma.id_secundario_linea = secundario_linea.id";
            where = where + " AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id";
            where = where + " AND rel_concesion_uso.id_concesion = " + this.A_id;

            this.database.SetFrom(" rel_concesion_uso, uso, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica", "", "");

            this.database.SetWhere(where);

            ArrayList lista_query = this.database.EjecutaSelect();
			

			if(lista_query.Count>0)
			{

				Hashtable registro=null;
				registro=Utilidades.LeerArray(lista_query);

				return registro["nombre"].ToString();
			}
			else
			{
				return "";
			}
		}


		override public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
            // Base values are added first, then this class's. Preloaded text is used when present;
            // otherwise up to four queries run during serialization (two usuario names, hidrante
            // and linea). These queries also overwrite the shared database query settings and
            // A_IdHidrante.
            base.GetObjectData(info, context);


            info.AddValue("FechaPeticion", A_fechaPeticion);

			info.AddValue("NumeroVale", this.A_numeroVale);

			info.AddValue("Transaccion", this.A_numTransaccion);

			if(this.A_idUsuarioSelect >0)
			{
				info.AddValue("IdUsuario", this.A_idUsuarioSelect);
			}


			// A preloaded name is written as Regante; otherwise both UsuarioAgua and
			// UsuarioArrendatario are looked up, so readers must handle either set of keys.
			if(this.A_usuarioSelect.Length >0)
                {
                info.AddValue("Regante", this.A_usuarioSelect);
            }else
                {
                info.AddValue("UsuarioAgua", GetNombreUsuario("agua"));
                info.AddValue("UsuarioArrendatario", GetNombreUsuario("arrendatario"));
            }




			if(this.A_hidranteSelect.Length >0)
			{
				info.AddValue("Hidrante", this.A_hidranteSelect);
				// -1 marks that only the preloaded hidrante name is known. The queried path sends
				// A_IdHidrante, which keeps its previous value when the lookup does not return
				// exactly one row.
				info.AddValue("IdHidrante", -1);
			}
			else
			{
				info.AddValue("Hidrante", GetHidrante());
				info.AddValue("IdHidrante", this.A_IdHidrante);
			}


			if(this.A_lineaSelect.Length >0)
			{
				info.AddValue("Linea", this.A_lineaSelect);
			}
			else
			{
				info.AddValue("Linea", GetLinea());
			}


			info.AddValue("Facturada", this.A_isFacturada);
            info.AddValue("NoFestivo", this.A_NoFestivo);
            info.AddValue("RiegoDiaCompleto", this.A_RiegoDiaCompleto);
		}


        //Este método se debe llamar después de grabar todos los usos, y realiza el reparto del consumo total de una concesión pro usos
        public Boolean repartirConsumoEnUsos(Int32? numTransaccion)
        {
            // Splits A_consumoTotal and the usage window's hours across the rel_concesion_uso
            // entries, in proportion to each entry's five GetSuperficie values added together.
            // Shares are rounded to 2 decimals, and the rounding gap goes to the first entry. When
            // the unit type is not Horas, hours of 24 or more become days. Every save uses
            // numTransaccion.
            double superficieRef=0;
            double sumaConsumoUsos = 0;
            double sumaHorasUsos = 0;

            // Casting throws InvalidOperationException when A_consumoTotal has no value.
            double consumoConcesion = (double)this.A_consumoTotal;
            _logger.Debug("Entro en repartir consumo usos de concesion");

            // The window joins the start date with the start time and the end date with the end
            // time: day 1 at 08:00 to day 2 at 14:00 gives 30 hours.
            DateTime fechaInicioUso = this.A_fechaInicioUso.Value.Date + this.A_horaInicioUso.Value.TimeOfDay;
            DateTime fechaFinUso = this.A_fechaFinUso.Value.Date + this.A_horaFinUso.Value.TimeOfDay;

            TimeSpan tiempoUso = fechaFinUso - fechaInicioUso;
            sumaHorasUsos = tiempoUso.TotalHours;

            // listaUsos is emptied first so that only the uses stored for this concession take
            // part in the surface total and the split.
            this.listaUsos.Clear();
            this.LoadUsosPorConcesion();
            RelConcesionUso[] lstUsosConcesion = this.GetUsosPorConcesion();

            // superficieRef is the sum of all five surface values over every entry, and it is the
            // denominator of each share below. If it is zero, every share is 0 divided by 0, which
            // is NaN for doubles.
            foreach (RelConcesionUso relConcesionUso in lstUsosConcesion)
            {
                _logger.Debug("Entro en el bucle los datos estaran bien " + relConcesionUso.GetUso().GetSuperficieAgricola().ToString());                
                double supAgri = double.Parse(relConcesionUso.GetUso().GetSuperficieAgricola().ToString());
                _logger.Debug("SupGan " + relConcesionUso.GetUso().GetSuperficieGanadera().ToString());
                double supGan = double.Parse(relConcesionUso.GetUso().GetSuperficieGanadera().ToString());
                _logger.Debug("SupInd " + relConcesionUso.GetUso().GetSuperficieIndustrial().ToString());
                double supInd = double.Parse(relConcesionUso.GetUso().GetSuperficieIndustrial().ToString());
                _logger.Debug("SupUrb " + relConcesionUso.GetUso().GetSuperficieUrbana().ToString());
                double supUrb = double.Parse(relConcesionUso.GetUso().GetSuperficieUrbana().ToString());
                _logger.Debug("SupPre " + relConcesionUso.GetUso().GetSuperficiePrecario().ToString());
                double supPre = double.Parse(relConcesionUso.GetUso().GetSuperficiePrecario().ToString());

                superficieRef = superficieRef + supAgri + supGan + supInd + supUrb + supPre;                                
                _logger.Debug("Bucle de superficie Total " + superficieRef.ToString());
            }
            
            _logger.Debug("Ya tengo superficie Total " + superficieRef.ToString());
                        
            double _cuentaLasHoras = 0;
            double _cuentaElConsumo = 0;

            _logger.Debug("Antes de empezar a repartir usos");
            foreach (RelConcesionUso relConcesionUso in lstUsosConcesion)
            {                                
                double supAgri = double.Parse(relConcesionUso.GetUso().GetSuperficieAgricola().ToString());
                _logger.Debug("SupGan " + relConcesionUso.GetUso().GetSuperficieGanadera().ToString());
                double supGan = double.Parse(relConcesionUso.GetUso().GetSuperficieGanadera().ToString());
                _logger.Debug("SupInd " + relConcesionUso.GetUso().GetSuperficieIndustrial().ToString());
                double supInd = double.Parse(relConcesionUso.GetUso().GetSuperficieIndustrial().ToString());
                _logger.Debug("SupUrb " + relConcesionUso.GetUso().GetSuperficieUrbana().ToString());
                double supUrb = double.Parse(relConcesionUso.GetUso().GetSuperficieUrbana().ToString());
                _logger.Debug("SupPre " + relConcesionUso.GetUso().GetSuperficiePrecario().ToString());
                double supPre = double.Parse(relConcesionUso.GetUso().GetSuperficiePrecario().ToString());
                
                double supOferta = supAgri + supGan + supInd + supUrb + supPre;

                // Each entry gets the total times its surface divided by superficieRef, rounded to
                // 2 decimals. With 30 hours, 100 of consumo and surfaces of 1 and 2, the entries
                // get 10 hours and 33.33, then 20 hours and 66.67.
                double valorA_PIValcUsoIndividual = (sumaHorasUsos * supOferta) / superficieRef;
                valorA_PIValcUsoIndividual = Math.Round(valorA_PIValcUsoIndividual, 2);
                relConcesionUso.SetHorasUso(valorA_PIValcUsoIndividual);
                _cuentaLasHoras = _cuentaLasHoras + valorA_PIValcUsoIndividual;

                double valorA_PIValcRealUsoIndividual = (consumoConcesion * supOferta) / superficieRef;
                valorA_PIValcRealUsoIndividual = Math.Round(valorA_PIValcRealUsoIndividual, 2);
                relConcesionUso.SetConsumoTotal(valorA_PIValcRealUsoIndividual);
                _cuentaElConsumo = _cuentaElConsumo + valorA_PIValcRealUsoIndividual;
                    
                //graba uso en la transaccion
                _logger.Debug("Meto el consumo de usos en la transaccion " + valorA_PIValcRealUsoIndividual.ToString() + "  " + valorA_PIValcUsoIndividual.ToString());
                relConcesionUso.SetNumTransaccion(numTransaccion);
                // A failed save returns false at once, and the entries saved earlier in this loop
                // stay saved.
                if (!relConcesionUso.SaveRelConcesionUso())
                    return false;
            }

            // Rounding can leave the shares a few hundredths off, and the whole gap goes to the
            // first entry. Three equal surfaces split 100 as 33.33 each, 99.99 in total, so the
            // first becomes 33.34 and is saved again. With no entries and a nonzero consumo,
            // indexing element 0 throws IndexOutOfRangeException.
            consumoConcesion = Math.Round(consumoConcesion, 2);
            if (_cuentaElConsumo != consumoConcesion)
            {                
                double sumaDif = consumoConcesion - _cuentaElConsumo;
                double valorUsoAjuste = Math.Round((lstUsosConcesion[0].GetConsumoTotal().Value + sumaDif),2);
                lstUsosConcesion[0].SetConsumoTotal(valorUsoAjuste);
                lstUsosConcesion[0].SetNumTransaccion(numTransaccion);
                if (!lstUsosConcesion[0].SaveRelConcesionUso())
                    return false;
                _logger.Debug("Ajuste en consumo Repartido");
            }

            // Same adjustment for hours, applied after the consumo one; together with the days
            // step, the first entry can be saved up to four times in this method.
            sumaHorasUsos = Math.Round(sumaHorasUsos, 2);
            if (_cuentaLasHoras != sumaHorasUsos)
            {   
                double sumaDif = sumaHorasUsos - _cuentaLasHoras;
                double valorUsoAjuste = Math.Round((lstUsosConcesion[0].GetHorasUso().Value + sumaDif), 2);
                lstUsosConcesion[0].SetHorasUso(valorUsoAjuste);
                lstUsosConcesion[0].SetNumTransaccion(numTransaccion);
                if (!lstUsosConcesion[0].SaveRelConcesionUso())
                    return false;
                _logger.Debug("Ajuste en horas Repartidas");                   
            }

            UnidadGestionManager manUnid = new UnidadGestionManager();
            // The unit is looked up by the concesion id; a null A_id makes the int cast throw.
            UnidadGestion unidGes = (UnidadGestion) manUnid.GetUnidadByConcesion((int)this.A_id);
            // Equals here is case-sensitive, so only a type of exactly Horas keeps the hours as
            // computed; any other text, including horas in lower case, triggers the conversion to
            // days.
            if (!unidGes.GetTipo().Equals("Horas"))            
            {

                _logger.Debug("Unidad no es del tipo Horas");
                foreach (RelConcesionUso relConcesionUso in lstUsosConcesion)
                {
                    // Every entry gets 0 days in memory, but only entries with 24 hours or more
                    // are saved again. 30.5 hours becomes 1 day and 6.5 hours, while for an entry
                    // with 20 hours the 0 days is never saved.
                    relConcesionUso.SetDiasUso(0);
                    Double? horasAux = 0.0;
                    if (relConcesionUso.GetHorasUso().Value >= 24)
                    {
                        _logger.Debug("Traspaso a Dias las horas");
                        Int32? dias = (Int32)Math.Truncate(relConcesionUso.GetHorasUso().Value / 24);
	                    relConcesionUso.SetDiasUso(dias);
                        horasAux = Math.Round(relConcesionUso.GetHorasUso().Value % 24, 2);
                        relConcesionUso.SetHorasUso(horasAux);
                        relConcesionUso.SetNumTransaccion(numTransaccion);
                        if (!relConcesionUso.SaveRelConcesionUso())
                            return false;
                    }                    
                }
               
            }

            _logger.Debug("Fin de reparto de usos");
            return true;
        }

        
    }

}
