/// Clase KC_FAO_GENERAL_GEN para el mapeo con la tabla kc_fao_general de la base de datos
namespace QUAVALIO
{
    /////////////////////
    //Librerias usadas
    using System;
    using System.Collections;
    using System.Runtime.Serialization;
    /////////////////////
    
    /// Clase KC_FAO_GENERAL para el mapeo con la tabla kc_fao_general de la base de datos
    [Serializable()]
    public partial class KcFaoGeneral : RelZonaRegadioCultivo, ISerializable 
    {
        
        private void InitParameters ()
        {
            // The flag and both format limits are static, so the config file is read once per
            // process. Every later instance reuses the same size and decimal limits.
            if (!check_init)
            {
                String archivo = "KcFaoGeneral_conf.xml";
                // The "tamanyo" and "parteDecimal" entries under "kc" set the numeric format that
                // all five SetKc methods validate against.
                A_kc_tamanyo = Utilidades.GetVariableXml(archivo, "kc", "tamanyo");
                A_kc_pDecimal = Utilidades.GetVariableXml(archivo, "kc", "parteDecimal");
                check_init = true;
            }
        }
        
        /// Metodo que inserta un elemento para el atributo Kc1
        /// Columna de la tabla asociada kc_fao_general.kc1
        /// boolean indica si el elemento se introduce correctamente
        public bool SetKc1 (System.Nullable<double> kc1)
        {
            //Comprobar el formato
            if (Utilidades.ComprobarFormatoNumerico (kc1, A_kc_tamanyo, A_kc_pDecimal))
            {
                // The field is assigned only after the format check passes. On failure it keeps
                // its previous value and only the error code changes.
                A_kc1 = kc1;
                return true;
            }
            else
            {
                // Each setter has its own error code, so a caller can tell which of the five
                // coefficients was rejected.
                err.SetCodigo ("KcFaoGeneral-SetKc1-1");
                return false;
            }
        }

        
        /// Metodo que retorna la variable de clase A_kc1
        public System.Nullable<double> GetKc1 ()
        {
            return A_kc1;
        }
        
        /// Metodo que inserta un elemento para el atributo Kc2
        /// Columna de la tabla asociada kc_fao_general.kc2
        /// boolean indica si el elemento se introduce correctamente
        public bool SetKc2 (System.Nullable<double> kc2)
        {
            //Comprobar el formato
            if (Utilidades.ComprobarFormatoNumerico (kc2, A_kc_tamanyo, A_kc_pDecimal))
            {
                A_kc2 = kc2;
                return true;
            }
            else
            {
                err.SetCodigo ("KcFaoGeneral-SetKc2-1");
                return false;
            }
        }

        
        /// Metodo que retorna la variable de clase A_kc2
        public System.Nullable<double> GetKc2 ()
        {
            return A_kc2;
        }
        
        /// Metodo que inserta un elemento para el atributo Kc3
        /// Columna de la tabla asociada kc_fao_general.kc3
        /// boolean indica si el elemento se introduce correctamente
        public bool SetKc3 (System.Nullable<double> kc3)
        {
            //Comprobar el formato
            if (Utilidades.ComprobarFormatoNumerico (kc3, A_kc_tamanyo, A_kc_pDecimal))
            {
                A_kc3 = kc3;
                return true;
            }
            else
            {
                err.SetCodigo ("KcFaoGeneral-SetKc3-1");
                return false;
            }
        }

        
        /// Metodo que retorna la variable de clase A_kc3
        public System.Nullable<double> GetKc3 ()
        {
            return A_kc3;
        }
        
        /// Metodo que inserta un elemento para el atributo Kc4
        /// Columna de la tabla asociada kc_fao_general.kc4
        /// boolean indica si el elemento se introduce correctamente
        public bool SetKc4 (System.Nullable<double> kc4)
        {
            //Comprobar el formato
            if (Utilidades.ComprobarFormatoNumerico (kc4, A_kc_tamanyo, A_kc_pDecimal))
            {
                A_kc4 = kc4;
                return true;
            }
            else
            {
                err.SetCodigo ("KcFaoGeneral-SetKc4-1");
                return false;
            }
        }

        
        /// Metodo que retorna la variable de clase A_kc4
        public System.Nullable<double> GetKc4 ()
        {
            return A_kc4;
        }
        
        /// Metodo que inserta un elemento para el atributo Kc5
        /// Columna de la tabla asociada kc_fao_general.kc5
        /// boolean indica si el elemento se introduce correctamente
        public bool SetKc5 (System.Nullable<double> kc5)
        {
            //Comprobar el formato
            if (Utilidades.ComprobarFormatoNumerico (kc5, A_kc_tamanyo, A_kc_pDecimal))
            {
                A_kc5 = kc5;
                return true;
            }
            else
            {
                err.SetCodigo ("KcFaoGeneral-SetKc5-1");
                return false;
            }
        }

        
        /// Metodo que retorna la variable de clase A_kc5
        public System.Nullable<double> GetKc5 ()
        {
            return A_kc5;
        }
        
        
        /// Constructor de la clase KcFaoGeneral
        public KcFaoGeneral () : base ()
        {
            // The calculation type is set on every new instance before the shared format
            // parameters are loaded.
            SetTipoCalculo ("KcFao");
            InitParameters ();
        }
        
        // Constructor de la clase para la serializacion
        protected KcFaoGeneral (SerializationInfo info, StreamingContext context) 
        {
        }
        
        /// funcion de serializacion, se encarga de añadir los atributos de la
        /// clase al serializador para que este lo serialice correctamente
        public override void GetObjectData (SerializationInfo info, StreamingContext context) {
        	//serializar la clase padre
            base.GetObjectData (info, context);
            // These key names are what a reader of the serialized stream will find. Parent fields
            // such as Id, the dates and Error are added again here after the base call.
            info.AddValue ("Kc1", A_kc1);
            info.AddValue ("Kc2", A_kc2);
            info.AddValue ("Kc3", A_kc3);
            info.AddValue ("Kc4", A_kc4);
            info.AddValue ("Kc5", A_kc5);
            info.AddValue ("Id", A_Id);
            info.AddValue ("Cultivo", A_obj_Cultivo);
            info.AddValue ("TipoCalculo", A_obj_TipoCalculo);
            info.AddValue ("ZonaRegadio", A_obj_ZonaRegadio);
            info.AddValue ("Fecha1", A_fecha1);
            info.AddValue ("Fecha2", A_fecha2);
            info.AddValue ("Fecha3", A_fecha3);
            info.AddValue ("Fecha4", A_fecha4);
            info.AddValue ("Fecha5", A_fecha5);
            info.AddValue ("Error", err);
        }
        
        
        /// Metodo que comprueba la existencia de un registro en la tabla kc_fao_general
        /// que cumpla la condicion
        /// string where: codicion para encontrar un registro
        /// bool indica si exite algun registro que cumpla la condicion
        private bool ExisteKcFaoGeneralByWhere (string where) 
        {
            // Only the key column is selected, because the caller needs just whether any row
            // matches, not its values.
            database.SetSelect ("id_rel_zona_regadio_cultivo");
            database.SetFrom ("kc_fao_general", "", "");//tabla select
            database.SetWhere (where);            //condicion select
            bool exito = Utilidades.TieneElementos (database.EjecutaSelect());
            // Database errors are appended whether or not a row was found, so a false result may
            // mean either no row or a failed query.
            err.AddListaErrores (database.GetError().GetLista());
            return exito;
        }
        
        
        /// Metodo que comprueba la existencia de un registro en la tabla kc_fao_general
        /// que cumpla las condiciones
        /// Integer id COLUMNA DESCRIPCION DE ID
        /// bool indica si exite algun registro que cumpla la condicion
        private bool ExisteKcFaoGeneral (int? id) 
        {
            // A null id never reaches the database and counts as "no record".
            if (id.HasValue)
            {
                return ExisteKcFaoGeneralByWhere ("id_rel_zona_regadio_cultivo = '" + id + "'");
            }
            return false;
        }
        
        /// Metodo que guarda en la tabla kc_fao_general los valores del objeto
        /// bool indica si el guardado se realiza con exito
        public bool SaveKcFaoGeneral ()
        {
            //Guardar la clase padre
            if (base.SaveRelZonaRegadioCultivo())
            {
                // The parent row is saved first so that A_Id holds the key this table shares with
                // it. If the parent save fails, nothing is written here.
                try 
                {
                    //Comprobar si existe el registro para modificar o insertar
                    if (!ExisteKcFaoGeneral (A_Id))
                    {
                        //Incluimos el registro en la base de datos porque no existe
                        database.SetInsert ("kc_fao_general");
                        //Se introducen valores en la query
                        database.SetInsertCampos ("id_rel_zona_regadio_cultivo, kc1, kc2, kc3, kc4, kc5");
                        // The values follow the same order as the column list above.
                        // DoubleToNumeric turns each nullable coefficient into its SQL literal.
                        database.SetInsertValores (A_Id + "," + database.DoubleToNumeric (A_kc1) + "," + database.DoubleToNumeric (A_kc2) + "," + database.DoubleToNumeric (A_kc3) + "," + database.DoubleToNumeric (A_kc4) + "," + database.DoubleToNumeric (A_kc5));
                        //Comprobacion de errores en el insert
                        if (database.EjecutaInsert () == -1)
                        {
                            err.AddListaErrores (database.GetError().GetLista());
                            // The parent row saved above stays in place when this insert fails.
                            return false;
                        }
                    }
                    else
                    {
                        //Modificamos el registro existente en la base de datos
                        //Se introducen valores en la query
                        database.SetUpdate ("kc_fao_general");
                        // All five coefficients are rewritten on every update, including those
                        // still null.
                        database.SetModificaciones ("kc1 = " + database.DoubleToNumeric (A_kc1) + ", kc2 = " + database.DoubleToNumeric (A_kc2) + ", kc3 = " + database.DoubleToNumeric (A_kc3) + ", kc4 = " + database.DoubleToNumeric (A_kc4) + ", kc5 = " + database.DoubleToNumeric (A_kc5));
                        // The update uses the same key as the existence check, so it touches at
                        // most the row that check found.
                        database.SetWhere ("id_rel_zona_regadio_cultivo = " + A_Id);
                        //Comprobacion de errores en el update
                        if (database.EjecutaUpdate () == -1)
                        {
                            err.AddListaErrores (database.GetError().GetLista());
                            return false;
                        }
                    }
                    return true;
                }
                catch
                {
                    // Code -2 marks an exception during the insert or update. Code -1 marks a
                    // failed parent save.
                    err.SetCodigo ("KcFaoGeneral-SaveKcFaoGeneral-2");
                    return false;
                }
            }
            else
            {
                err.SetCodigo ("KcFaoGeneral-SaveKcFaoGeneral-1");
                return false;
            }
        }
        
        /// Metodo que busca y carga un registro de la tabla kc_fao_general que cumpla
        /// la condicion en los datos del objeto
        /// string where: codicion para encontrar el registro
        /// bool indica si exite y se carga el registro
        private bool LoadKcFaoGeneralByWhere (string where)
        {
            database.SetSelect ("id_rel_zona_regadio_cultivo, kc1, kc2, kc3, kc4, kc5");
            database.SetFrom ("kc_fao_general", "", "");//tabla select
            database.SetWhere (where);                     //condicion select
            //Carga de los datos en el objeto
            bool exito = LoadKcFaoGeneral (Utilidades.LeerArray(database.EjecutaSelect()));
            err.AddListaErrores (database.GetError().GetLista());
            return exito;
        }
        
        
        /// Metodo que busca un registro en la tabla kc_fao_general y lo carga en el
        /// objeto
        /// Integer id COLUMNA DESCRIPCION DE ID
        /// bool indica si existe y se carga el registro
        public bool LoadKcFaoGeneral (int? id)
        {
            //Comprobar clave principal
            if (id.HasValue)
            {
                //Comprobar si exite el registro
                if (ExisteKcFaoGeneral (id))
                {
                    //carga tabla KcFaoGeneral
                    return LoadKcFaoGeneralByWhere ("id_rel_zona_regadio_cultivo = " + id);
                }
                else
                {
                    // Code -1 means an id was given but no row has it. Code -2 means no id was
                    // given.
                    err.SetCodigo ("KcFaoGeneral-LoadKcFaoGeneral-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo ("KcFaoGeneral-LoadKcFaoGeneral-2");
                return false;
            }
        }
        
        /// Metodo que recibe los datos de un registro de la tabla kc_fao_general
        /// y los convierte en los atributos del objeto
        /// Hastable datos: contiene los datos que seran convertidos
        /// bool indica si se ha producido un error al cargar los datos en los atributos
        public bool LoadKcFaoGeneral (Hashtable datos)
        {
            // Clearing first means that empty columns in the row leave the fields null, not
            // holding values from an earlier load. It also empties err.
            CleanKcFaoGeneral ();
            //Carga la clase padre
            base.LoadRelZonaRegadioCultivo (int.Parse (datos["id_rel_zona_regadio_cultivo"].ToString()));
            //RECUPERAR DATOS
            //Recupere los datos del registros si no son vacios
            //kc1.                                                                                                                                             
            if (datos["kc1"].ToString().Length > 0)
            {
                // An empty string stands for a NULL column and is skipped. Any other text must
                // parse as a double, or an exception escapes this method.
                A_kc1 = double.Parse(datos["kc1"].ToString());
            }
            //kc2.                                                                                                                                             
            if (datos["kc2"].ToString().Length > 0)
            {
                A_kc2 = double.Parse(datos["kc2"].ToString());
            }
            //kc3.                                                                                                                                             
            if (datos["kc3"].ToString().Length > 0)
            {
                A_kc3 = double.Parse(datos["kc3"].ToString());
            }
            //kc4.                                                                                                                                             
            if (datos["kc4"].ToString().Length > 0)
            {
                A_kc4 = double.Parse(datos["kc4"].ToString());
            }
            //kc5.                                                                                                                                             
            if (datos["kc5"].ToString().Length > 0)
            {
                A_kc5 = double.Parse(datos["kc5"].ToString());
            }
            // The method always returns true when it returns. Parse failures surface as
            // exceptions, not as false.
            return true;
        }
        
        /// Metodo que limpia la clase de datos
        public void CleanKcFaoGeneral ()
        {
            // The parent's data is cleared along with the five coefficients, so the object goes
            // back to the state of a new instance.
            base.CleanRelZonaRegadioCultivo ();
            A_kc1 = null;
            A_kc2 = null;
            A_kc3 = null;
            A_kc4 = null;
            A_kc5 = null;
            // Any error codes gathered so far are discarded here, including those from setters
            // called before a load.
            err.Clean ();
        }
        
        /// Metodo que elimina un registro de la tabla asociada identificado por sus claves primarias en los valores de la clase
        /// bool indica si la operacion se ha realizado con exito
        public bool DeleteKcFaoGeneral ()
        {
            //Comprobar si existe el registro a borrar
            if (ExisteKcFaoGeneral (A_Id))
            {
                // The delete runs only when the existence check found a row for A_Id. The parent
                // delete is issued after this one.
                database.SetDelete ("kc_fao_general");                              //tabla delete
                database.SetWhere ("id_rel_zona_regadio_cultivo = " + A_Id);    //condicion delete
                //Comprobar errores de borrado
                if (database.EjecutaDelete () == -1)
                {
				    err.AddListaErrores (database.GetError().GetLista());
				    return false;
			    }
                //Borrado clase padre
                if (!base.DeleteRelZonaRegadioCultivo ())
                {
                    err.SetCodigo ("KcFaoGeneral-DeleteKcFaoGeneral-2");
                    return false;
                }
                return true;
            }
            else
            {
                err.SetCodigo ("KcFaoGeneral-DeleteKcFaoGeneral-1");
                return false;
            }
        }
        
    }
}///////////Fin namespace
