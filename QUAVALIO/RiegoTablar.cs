/*
 * Stores and validates the parameters of one "riego a tablar" irrigation record and keeps it in
 * step with the riego_tablar table, on top of the parcel irrigation record managed by the base
 * class. The first construction reads the allowed ranges from RiegoTablar_conf.xml into static
 * fields that every instance then shares, and the setters check values against them. Loading by id
 * first loads the base record, then queries riego_tablar through the inherited database object and
 * parses the single returned row into the fields. Saving and deleting each work on both the base
 * record and this table, in a fixed order. Failures are reported by returning false and setting a
 * code on the inherited err object, not by throwing.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using log4net;
using log4net.Config;
using System.Xml.Schema;

namespace QUAVALIO
{
	/**
    * <summary>
    * Riego a tablar. En la clase 'RiegoTablar' tenemos la información propia
    * de los parámetros de riego a tablar. ConCordancia con la base de datos.
    * </summary>
    */
	[Serializable]
	public class RiegoTablar : RelTipoRiegoParcela, ISerializable
		{
        /*----------------------------------------------------------*
         *                    VARIABLES ESTÁTICAS                   *
         *----------------------------------------------------------*/
        private static readonly ILog _logger = LogManager.GetLogger("RiegoTablar");
        //rangos
        private static int? A_pendTablarMedio_tamanyo = null, 
                                        A_pendTablarMedio_pDecimal = null,
                                        A_pendTablarMedio_rInferior = null,
                                        A_pendTablarMedio_rSuperior = null,
                                        A_eficiencia_rInferior = null,
                                        A_eficiencia_rSuperior = null,
                                        A_longTablarMedio_rInferior = null,
                                        A_longTablarMedio_rSuperior = null,
                                        A_anchoTablarMedio_rInferior = null,
                                        A_anchoTablarMedio_rSuperior = null;
        /// <summary>
        /// Shared by all instances: it is set once the range limits have been read, so the XML file
        /// is read for these limits only on the first construction in the process.
        /// </summary>
        private static bool check_init = false;

        /*----------------------------------------------------------*
         *                     CONSTANTES PRIVADAS                  *
         *----------------------------------------------------------*/
        private const int filas_seleccionadas = 1;

        /*----------------------------------------------------------*
         *                        ATRIBUTOS                         *
         *----------------------------------------------------------*/
		private int? A_eficiencia = null;
		/// <summary>
		/// These nullable fields stay null until a setter or a load assigns them, and
		/// CleanRiegoTablar puts them back to null.
		/// </summary>
		private int? A_anchoTablarMedio = null;
		private int? A_longTablarMedio = null;
		/// <summary>
		/// Unlike the other attributes this one is not nullable, so "no value" and false look the
		/// same; it defaults to false.
		/// </summary>
		private bool A_escorrentia = false;
		private double? A_pendTablarMedio = null;

		#region CONSTRUCTOR
        /**
		* <summary>
		* Método constructor de la clase 'Riego a Tablar'.
		* </summary>
		*/
        public RiegoTablar()
        {
            // Construction depends on RiegoTablar_conf.xml being readable, because the base range
            // limits and the irrigation type name both come from it.
            this.InitParameters();
        }

        /**
        * <summary>
        * Obtiene los parámetros iniciales de RiegoTablar.
        * </summary>
        */
        private void InitParameters()
        {
            string config_file = "RiegoTablar_conf.xml";
            // The guard depends only on the static flag, so the limits are not reread for later
            // instances even if the file changes.
            if (!(check_init))
            {
                A_pendTablarMedio_tamanyo = Utilidades.GetVariableXml(config_file, "pend_tablar_medio", "tamanyo");
                A_pendTablarMedio_pDecimal = Utilidades.GetVariableXml(config_file, "pend_tablar_medio", "parteDecimal");
                A_pendTablarMedio_rInferior = Utilidades.GetVariableXml(config_file, "pend_tablar_medio", "rangoInferior");
                A_pendTablarMedio_rSuperior = Utilidades.GetVariableXml(config_file, "pend_tablar_medio", "rangoSuperior");
                A_eficiencia_rInferior = Utilidades.GetVariableXml(config_file, "eficiencia", "rangoInferior");
                A_eficiencia_rSuperior = Utilidades.GetVariableXml(config_file, "eficiencia", "rangoSuperior");
                A_longTablarMedio_rInferior = Utilidades.GetVariableXml(config_file, "long_tablar_medio", "rangoInferior");
                A_longTablarMedio_rSuperior = Utilidades.GetVariableXml(config_file, "long_tablar_medio", "rangoSuperior");
                A_anchoTablarMedio_rInferior = Utilidades.GetVariableXml(config_file, "ancho_tablar_medio", "rangoInferior");
                A_anchoTablarMedio_rSuperior = Utilidades.GetVariableXml(config_file, "ancho_tablar_medio", "rangoSuperior");
                          
                // The flag is set only after all ten reads have finished, so if a read throws, the
                // next construction tries the whole set again.
                check_init = true;
            }
            // This call is outside the guard, so every new instance reads the irrigation type name
            // from the file again and passes it to the base class.
            SetTipoRiego(Utilidades.GetCadenaXml(config_file, "tipo_riego", "denominacion"));
        }
		#endregion CONSTRUCTOR

		#region PUBLIC
        #region METODOS GENERADOS AUTOMÁTICAMENTE
        /*----------------------------------------------------------*
         *                   MÉTODOS GENERADOS                      *
         *----------------------------------------------------------*/
        #region LOAD
        /**
		* <summary>
		* Carga los atributos de un riego a tablar
		* dada un id.
		* </summary>
		*
		* <param name="id">Identificador del riego a tablar.</param>
		*/
        public bool LoadRiegoTablar(int? id)
        {
            // Clearing first means no values from an earlier load carry over, and err holds only
            // the codes from this call.
            CleanRiegoTablar();
            if (id != null)
            {
                // The base record is loaded before this table is queried; if that fails, code -1
                // is set and none of this class's fields are filled.
                if (!LoadRelTipoRiegoParcela(id))
                {
                    err.SetCodigo("RiegoTablar-LoadRiegoTablar-int?-1");
                    return (false);
                }
                // Existe and ConsultaBD each run the same select, so a successful load queries
                // riego_tablar twice.
                if (Existe(id))
                {
                    ArrayList listaQuery = ConsultaBD(id);
                    // This fails with code -2 unless the query returned exactly one row that could
                    // be parsed.
                    if(SeleccionarFila(listaQuery))
                    {
                        return true;    
                    }
                    err.SetCodigo("RiegoTablar-LoadRiegoTablar-int?-2");
                    return (false);
                }
                else
                {
                    err.SetCodigo("RiegoTablar-LoadRiegoTablar-int?-3");
                    return (false);
                }
            }
            else
            {
                // A null id gets code -4 without touching the database.
                err.SetCodigo("RiegoTablar-LoadRiegoTablar-int?-4");
                return (false);
			}
		}

		/**
		* <summary>
		* Carga los atributos de un riego a tablar
		* dado un hashtable con los valores.
		* </summary>
		*
		* <param name="hash_valores">
		* Atributos del riego a tablar en un hashtable.
		* </param>
		*/
		public bool LoadRiegoTablar(Hashtable hash_valores)
		{
			// Unlike loading by id, this path fills only this class's fields; the base record is
			// not loaded.
			CleanRiegoTablar();

			// EscribirAtributos returns true whenever it finishes, so a missing key or unparseable
			// text shows up here as an exception rather than as false with code -1.
			if (EscribirAtributos(hash_valores))
			    return (true);
			else
            {
                err.SetCodigo("RiegoTablar-LoadRiegoTablar-Hashtable-1");
				return (false);
			}
		}
        #endregion LOAD

        #region SELECT
        /**
        * <summary>
        * Comprueba el ArrayList producto de la ejecución de una función.
        * Este ArrayList tiene que tener forzosamente un resultado y
        * si lo cumple, escribe los atributos del objeto.
        * </summary>
        * 
        * <param name="lista_query">
        * Resultado de la ejecución de una función.
        * </param>
        */
        private bool SeleccionarFila(ArrayList lista_query)
        {
            // Any exception from reading the row or parsing its values becomes false here, and no
            // error code is set; LoadRiegoTablar sets -2 afterwards.
            try
            {
                //Comprobar que se ha devuelto un único registro
                if (lista_query.Count == filas_seleccionadas)
                {
                    // The Hashtable built from the row is read by column name in
                    // EscribirAtributos, so its keys must match the columns named in Seleccionar.
                    Hashtable hash_valores = Utilidades.LeerArray(lista_query);
                    if (EscribirAtributos(hash_valores))                   
                    {                        
                        return true;
                    }
                    else
                        return false;
                }
                else
                {
                    // Both zero rows and more than one row for the id end here.
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        #endregion SELECT
    	
        #region ESCRIBIR ATRIBUTOS
        /**
        * <summary>
        * Escribe los atributos a partir de un Hashtable.
        * </summary>
        *
        * <param name="hash_valores">
        * Atributos del riego a tablar en un hashtable.
        * </param>
        */
        private bool EscribirAtributos(Hashtable hash_valores)
        {
			// All five keys must be present. An empty string leaves the field as it was, which is
			// null after CleanRiegoTablar, so "" keeps null while "80" gives 80.
			if(hash_valores["eficiencia"].ToString().Length>0)
			{
				A_eficiencia = int.Parse( hash_valores["eficiencia"].ToString() );
			}
			if(hash_valores["ancho_tablar_medio"].ToString().Length>0)
			{
				A_anchoTablarMedio = int.Parse( hash_valores["ancho_tablar_medio"].ToString() );
			}
			if(hash_valores["long_tablar_medio"].ToString().Length>0)
			{
				A_longTablarMedio = int.Parse( hash_valores["long_tablar_medio"].ToString() );
			}
			// Escorrentia is parsed with no empty check, so the text must be "true" or "false" in
			// any letter case, or bool.Parse throws.
			A_escorrentia = bool.Parse( hash_valores["escorrentia"].ToString() );
			if(hash_valores["pend_tablar_medio"].ToString().Length>0)
			{
				// double.Parse here uses the current culture's decimal separator, while
				// ComprobarValores below parses with the invariant culture.
				A_pendTablarMedio = double.Parse( hash_valores["pend_tablar_medio"].ToString() );
			}
			return(true);
		}
        #endregion ESCRIBIR ATRIBUTOS

        #region GET
        /*----------------------------------------------------------*
		 *				            GET									*
		 *----------------------------------------------------------*/
        /**
		* <summary>Eficiencia del tablar.</summary>
		*/
		public int? GetEficiencia()
		{
			return (A_eficiencia);
		}

		/**
		* <summary>Ancho del tablar medio en metros.</summary>
		*/
		public int? GetAnchoTablarMedio()
		{
			return (A_anchoTablarMedio);
		}

		/**
		* <summary>Longitud media del tablar en metros.</summary>
		*/
		public int? GetLongTablarMedio()
		{
			return (A_longTablarMedio);
		}

		/**
		* <summary>Existe escorrentía o no.</summary>
		*/
		public bool GetEscorrentia()
		{
			return (A_escorrentia);
		}

		/**
		* <summary>Pendiente media del tablar.</summary>
		*/
		public double? GetPendTablarMedio()
		{
			return (A_pendTablarMedio);
		}
        #endregion GET
        #endregion METODOS GENERADOS AUTOMÁTICAMENTE
		#endregion PUBLIC
		#region PRIVATE
        #region METODOS GENERADOS AUTOMÁTICAMENTE
        /*----------------------------------------------------------*
         *                   MÉTODOS GENERADOS                      *
         *----------------------------------------------------------*/
        #region SAVE
        /**
		* <summary>
		* Almacena la información en la base de datos.
		* </summary>
		*/
		public bool SaveRiegoTablar()
		{
			// A non-null id means the record is expected to exist already and gets an update; a
			// null id means a new record that is inserted.
			if (A_id != null)
			{
				// If an id is set but has no riego_tablar row, the save stops with code -3 before
				// the base record is written.
				if (Existe(A_id))
				{
					// The base record is saved before this table, so if Actualizar then fails, the
					// base changes have already been written and code -1 is returned.
					if (base.SaveRelTipoRiegoParcela())
					{
						if (Actualizar())
						{
							return (true);
						} 
						else
                        {
                            err.SetCodigo("RiegoTablar-SaveRiegoTablar-1");
							return (false);
						}
					} 
					else
                    {
                        err.SetCodigo("RiegoTablar-SaveRiegoTablar-2");
						return (false);
					}
				}
				else
                {
                    err.SetCodigo("RiegoTablar-SaveRiegoTablar-3");
					return (false);
				}
			} 
			else
            {
                //Si el objeto es nuevo, hemos de añadirlo.
				if (base.SaveRelTipoRiegoParcela())
				{
					// Insertar writes A_id as the id column, using whatever value it holds after
					// the base save returns.
					if (Insertar())
					{
						return (true);
					}
					else
                    {
                        err.SetCodigo("RiegoTablar-SaveRiegoTablar-4");
						return (false);
					}
				} 
				else
                {
                    err.SetCodigo("RiegoTablar-SaveRiegoTablar-5");
					return (false);
				}
			}
		}

		/**
		* <summary>Actualiza la informacion en la base de datos.</summary>
		*/
		private bool Actualizar()
		{
			// The SET clause is built as text. The escorrentia value is written through bool's
			// ToString, so it appears as True or False, and the slope goes through
			// DoubleToNumeric.
			database.SetUpdate("riego_tablar");
			string modificaciones = "";
			modificaciones+="eficiencia = " + Utilidades.ComprobarNulo(A_eficiencia) + 
			", ancho_tablar_medio = " + Utilidades.ComprobarNulo(A_anchoTablarMedio);
            modificaciones+=", escorrentia = " + A_escorrentia + 
			", long_tablar_medio = " + Utilidades.ComprobarNulo(A_longTablarMedio);
            modificaciones += ", pend_tablar_medio = " + database.DoubleToNumeric(A_pendTablarMedio);
			database.SetModificaciones(modificaciones);
			database.SetWhere("id = " + A_id);
			// The database object returns -1 for a failed statement. Its error list is then copied
			// into err, and no code of this class is set.
			if (database.EjecutaUpdate() != -1)
				return true;
			else
			{
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
		}

		/**
		* <summary>Inserta la informacion en la base de datos.</summary>
		*/
		private bool Insertar()
		{
			database.SetInsert("riego_tablar");
			// This column order must match the order of the values built below. For example, id
			// comes first because A_id is the first value.
			string definicionCampos = "id, eficiencia, ancho_tablar_medio, escorrentia, long_tablar_medio, pend_tablar_medio";
			database.SetInsertCampos(definicionCampos);
			string modificaciones = "";
             // The six values are joined with commas in the same order as definicionCampos, and
             // escorrentia becomes the text True or False.
             modificaciones += Utilidades.ComprobarNulo(A_id) + "," + Utilidades.ComprobarNulo(A_eficiencia) + ", " +
			Utilidades.ComprobarNulo(A_anchoTablarMedio) + "," + A_escorrentia+ ", " +
			Utilidades.ComprobarNulo(A_longTablarMedio) + "," + database.DoubleToNumeric(A_pendTablarMedio);

			database.SetInsertValores(modificaciones);

			if (database.EjecutaInsert() != -1)
				return true;
			else
			{
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
		}
        #endregion SAVE

		#region DELETE
		/**
		* <summary>Elimina por completo un objeto de la base de datos</summary>
		*/
		public bool DeleteRiegoTablar()
		{
			// The riego_tablar row is deleted before the base record. If the base delete then
			// fails, the row is already gone and code -1 is returned.
			if (Existe(A_id))
			{
				ArrayList lista = ConsultaBD(A_id);
				
				database.SetDelete("riego_tablar");
				database.SetWhere("id = " + A_id);
				if (database.EjecutaDelete() == -1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					return (false);
				}
				if (base.DeleteRelTipoRiegoParcela())
				{
					// Only this class's fields and err are cleared, and A_id keeps its value.
					CleanRiegoTablar();
					return (true);
				}
				else
				{
                    err.SetCodigo("RiegoTablar-DeleteRiegoTablar-1");
					return (false);
				}
			}
			else
            {
                // When there is no row for A_id, neither table is touched and code -3 is set.
                err.SetCodigo("RiegoTablar-DeleteRiegoTablar-3");
				return (false);
			}
		}
		#endregion DELETE

        #region SET
        /*----------------------------------------------------------*
         *                            SET	                        *
         *----------------------------------------------------------*/
        /**
        * <summary>Asignar la pendiente media del tablar.</summary>
        *
        * <param name="pendTablarMedio">
        * Pendiente media del tablar.
        * </param>
        */
        public bool SetPendTablarMedio(double? pendTablarMedio)
        {
            // Two separate checks give different codes. A value with too many digits, judged
            // against the configured size and decimal part, gets -2. A well-formed value outside
            // the inclusive range gets -1.
            _logger.Debug("PendTablarMedio " + pendTablarMedio);
            if (Utilidades.ComprobarFormatoNumerico(pendTablarMedio,
                A_pendTablarMedio_tamanyo, A_pendTablarMedio_pDecimal))
            {
                // These are lifted nullable comparisons, so a null argument, or a bound left null
                // by the configuration, makes them false and the value is rejected with -1.
                if (pendTablarMedio >= A_pendTablarMedio_rInferior && pendTablarMedio <=
                    A_pendTablarMedio_rSuperior)
                {
                    _logger.Debug("Asigno el campo PendTablarMedio " + pendTablarMedio);
                    A_pendTablarMedio = pendTablarMedio;
                    return (true);
                }
                else
                {
                    _logger.Debug("RiegoTablar-SetPendTablarMedio-1");
                    err.SetCodigo("RiegoTablar-SetPendTablarMedio-1");
                    return (false);
                }
            }
            else
            {
                _logger.Debug("RiegoTablar-SetPendTablarMedio-2");
                err.SetCodigo("RiegoTablar-SetPendTablarMedio-2");
                return (false);
            }
        }

        /**
        * <summary>Asigna la eficiencia del tablar.</summary>
        *
        * <param name="eficiencia">
        * Eficoencia del tablar.
        * </param>
        */
        public bool SetEficiencia(int? eficiencia)
        {
            // The bounds are inclusive, and a null argument compares false and is rejected. So
            // this setter cannot clear the value back to null; only CleanRiegoTablar does that.
            if (eficiencia >= A_eficiencia_rInferior && eficiencia <=
                A_eficiencia_rSuperior)
            {
                A_eficiencia = eficiencia;
                return (true);
            }
            else
            {
                err.SetCodigo("RiegoTablar-SetEficiencia-1");
                return (false);
            }
        }

        /**
		* <summary>Asigna la longitud media del tablar.</summary>
		*
		* <param name="longTablarMedio">
		* Longitud media del tablar.
		* </param>
		*/
        public bool SetLongTablarMedio(int? longTablarMedio)
        {
            // Same inclusive and null rules as SetEficiencia, with the limits from
            // long_tablar_medio in the configuration.
            if (longTablarMedio >= A_longTablarMedio_rInferior && longTablarMedio <=
                A_longTablarMedio_rSuperior)
            {
                A_longTablarMedio = longTablarMedio;
                return (true);
            }
            else
            {
                err.SetCodigo("RiegoTablar-SetLongTablarMedio-1");
                return (false);
            }
        }

        /**
        * <summary>Asigna el ancho del tablar.</summary>
        *
        * <param name="anchoTablarMedio">
        * Ancho del tablar.
        * </param>
        */
        public bool SetAnchoTablarMedio(int? anchoTablarMedio)
        {
            // Same inclusive and null rules as SetEficiencia, with the limits from
            // ancho_tablar_medio in the configuration.
            if (anchoTablarMedio >= A_anchoTablarMedio_rInferior && anchoTablarMedio <=
                A_anchoTablarMedio_rSuperior)
            {
                A_anchoTablarMedio = anchoTablarMedio;
                return (true);
            }
            else
            {
                err.SetCodigo("RiegoTablar-SetAnchoTablarMedio-1");
                return (false);
            }
        }

        /**
		* <summary>Asigna la escorrentía.</summary>
		*
		* <param name="escorrentia">
		* Escorrentia
		* </param>
		*/
        public bool SetEscorrentia(bool escorrentia)
        {
            // There are no configured limits for this flag, so any value is accepted and the
            // method always returns true.
            A_escorrentia = escorrentia;
            return (true);
        }
        #endregion SET
        #endregion METODOS GENERADOS AUTOMÁTICAMENTE
		#region OTROS MÉTODOS
		/**
		* <summary>Se comprueban los datos numericos</summary>
		*/
		protected double? ComprobarValores(string valor, int posicion)
		{
			// The text is first passed with posicion through Utilidades.ComprobarFormatoNumeric.
			// The result is then parsed with the invariant culture, so '.' is the decimal
			// separator whatever the machine's locale.
			string cadena=Utilidades.ComprobarFormatoNumeric(valor, posicion);
			double? valorTemporal=null;
            try
			{
				valorTemporal=double.Parse(cadena, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch
			{
                // A parse failure sets this code and returns null instead of throwing.
                err.SetCodigo("RiegoTablar-ComprobarValores-1");
				return(null);
			}
			return(valorTemporal);
		}

		/**
		* <summary>Comprueba si existe el riego segun el id</summary>
		*/
		private bool Existe(Int32? id)
		{
		    // Any row count above zero counts as existing. This is looser than SeleccionarFila,
		    // which requires exactly one row.
		    ArrayList lista=ConsultaBD(id);
		    if (lista.Count > 0)  			
			    return (true);
		    return (false); //no existe en la bd 
		}

		/**
		* <summary>Realizacion de la consulta</summary>
		*/
		private ArrayList ConsultaBD(Int32? id)
		{
			// Seleccionar must run first, because it sets the select list and the table on the
			// shared database object that SetWhere and EjecutaSelect then use.
			Seleccionar();
			database.SetWhere("id = " + id);
			ArrayList lista = database.EjecutaSelect();
			// Database errors are appended to err after every query, including ones that return
			// rows.
			err.AddListaErrores(database.GetError().GetLista());
			return (lista);
		}

		/**
		* <summary>Método de selección.</summary>
		*/
		private void Seleccionar()
		{
			// These column names are the Hashtable keys that EscribirAtributos reads after a load
			// by id.
			string definicionCampos = "id, eficiencia, escorrentia, " + 
			"ancho_tablar_medio, long_tablar_medio, pend_tablar_medio";
			database.SetSelect(definicionCampos);
			database.SetFrom("riego_tablar", "", "");
		}

		/**
		* <summary>Método para limpiar los datos</summary>
		*/
		public void CleanRiegoTablar()
		{
			// This resets the fields to the values they have after construction; A_id and the base
			// class fields are not reset.
			A_eficiencia = null;
			A_anchoTablarMedio = null;
			A_longTablarMedio = null;
			A_escorrentia = false;
			A_pendTablarMedio = null;
			// Clearing err here means every load starts with an empty error list.
			err.Clean();
		}
		#endregion OTROS MÉTODOS
		#endregion PRIVATE

		#region SERIALIZE
		//ISerializable Members
		//info es donde se guarda la informacion
		//context es dodne esta almacenada
		protected RiegoTablar(SerializationInfo info, StreamingContext context)
		{
		}

		/// <summary>
		/// These names, together with the literal "Id" used below, are the keys under which
		/// GetObjectData stores each value.
		/// </summary>
		const string SERIALIZA_EFICIENCIA = "Eficiencia";
		const string SERIALIZA_ESCORRENTIA = "Escorrentia";
		const string SERIALIZA_LONG_TABLAR_MEDIO = "LongTablarMedio";
		const string SERIALIZA_PEND_TABLAR_MEDIO = "PendTablarMedio";
		const string SERIALIZA_ANCHO_TABLAR_MEDIO = "AnchoTablarMedio";
		const string SERIALIZA_PARCELA = "Parcela";
		const string SERIALIZA_TIPO_RIEGO = "TipoRiego";
		const string SERIALIZA_ERROR = "Error";
		
		/// <summary>
		/// The object's id, the five irrigation fields, the parcel id, the irrigation type object
		/// and the err object are all added. The type object and err are stored as objects, so
		/// their own types must be serializable for a formatter to write them.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Id", A_id);
			info.AddValue(SERIALIZA_EFICIENCIA, A_eficiencia);
			info.AddValue(SERIALIZA_ESCORRENTIA, A_escorrentia);
			info.AddValue(SERIALIZA_LONG_TABLAR_MEDIO, A_longTablarMedio);
			info.AddValue(SERIALIZA_PEND_TABLAR_MEDIO, A_pendTablarMedio);
			info.AddValue(SERIALIZA_ANCHO_TABLAR_MEDIO, A_anchoTablarMedio);
			info.AddValue(SERIALIZA_PARCELA, A_IdParcela);
            info.AddValue(SERIALIZA_TIPO_RIEGO, A_obj_tipoRiego);
			info.AddValue(SERIALIZA_ERROR, err);
		}
		#endregion SERIALIZE
	}
}
