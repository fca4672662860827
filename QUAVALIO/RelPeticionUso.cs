using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
    /// <summary>
    /// Clase que hereda de RelPeticionUsoGeneral pero que incluye
    /// métodos y atributos para hacer uso de la base de datos
    /// y acceder a los métodos get y set
    /// </summary>
    [Serializable()]
    public class RelPeticionUso : RelPeticionUsoGeneral, ISerializable
    {
        /// <summary>
        /// Number of rows a load by id must get back to be accepted.
        /// </summary>
        const int filas_seleccionadas=1;

        Nullable<int> A_idPeticion = null;
        /// <summary>
        /// When set, inserts and updates are queued in this transaction instead of being run
        /// straight away.
        /// </summary>
        Nullable<int> A_numTransaccion = null;
        
        public RelPeticionUso() { }

        #region METODOS ADQUISITIVOS
        //*****************************
        // MÉTODOS ADQUISITIVOS
        //*****************************

        //-------------------------------------------------------------------------------------------
        // Funcion que carga una relación pasándole por parámetro su Id
        /// <summary>
        /// Funcion que carga una relación pasándole por parámetro su Identificador
        /// </summary>
        /// <param name="id">Nullable(int)></param>
        /// <returns>bool</returns>
        public bool LoadRelPeticionUso(Nullable<int> id)
        {
            //Limpiar todos los atributos de la clase
            CleanRelPeticionUso();
            //Declaramos lista que contendrá fila(s) seleccionada(s)
            ArrayList lista;

            //Comprobar si vale id,sino salimos
            if (id != null)
            {
                //Comprobar si existe el id,sino salimos
                if (this.Existe(id))
                {
                    //Guardar fila en array
                    lista = this.ConsultaBD(id);
                    //Seleccionamos la fila devuelta y si es correcta devolvemos "true"
                    if (this.SeleccionarFila(lista))
                    {
                        // True only when the id exists and exactly one row was read into the
                        // fields.
                        return true;
                    }
                    else
                    {
                        this.err.SetCodigo("RelPeticionUso-LoadRelPeticionUso-int?-1");
                        //Si no lo es, buscar codigo de error anterior o poner uno nuevo
                        return false;
                    }
                }
                else
                {
                    // Error code 2 means the id is not in the table; code 3 below means the id was
                    // null.
                    this.err.SetCodigo("RelPeticion-LoadRelPeticionUso-int?-2");
                    //Si no existe el id----> poner nuevo codigo error
                    return false;
                }
            }
            else
            {
                this.err.SetCodigo("RelPeticion-LoadRelPeticionUso-int?-3");
                //Si no vale el id----> poner nuevo codigo error
                return false;
            }
        }

       

        //-------------------------------------------------------------------------------------------
        // Funcion que carga una relación pasándole por parámetro una lista de valores
        /// <summary>
        /// Funcion que carga una relación pasándole por parámetro una lista de valores
        /// </summary>
        /// <param name="hash_valores">Hashtable</param>
        /// <returns>bool</returns>
        public bool LoadRelPeticionUso(Hashtable hash_valores)
        {
            //Limpiar todos los atributos de la clase
            CleanRelPeticionUso();
            //Escribir en los atributos valores de la Hash
            if (EscribirAtributos(hash_valores))
            {
                return true;
            }
            else
            {
                // EscribirAtributos only returns true or throws, so an exception from a missing or
                // badly formed value passes up to the caller instead of reaching this branch.
                this.err.SetCodigo("RelPeticionUso-LoadRelPeticionUso-Hashtable-1");
                //Si no lo es, buscar codigo de error anterior o poner uno nuevo
                return false;
            }

        }

      

        //-------------------------------------------------------------------------------------------
        // Funcion que guarda por filas la lista devuelta por la consulta, si solo devuelve una fila
        //  pasamos a escribir en los atributos de la clase
        
        private bool SeleccionarFila(ArrayList lista_query)
        {
            try
            {
                // Only exactly one row is accepted: an empty result or more than one row for the
                // same id both return false.
                if (lista_query.Count == filas_seleccionadas)
                {
                    //Crear tabla HASH
                    Hashtable Hash_valores = Utilidades.LeerArray(lista_query);

                    if (this.EscribirAtributos(Hash_valores))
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

        //-------------------------------------------------------------------------------------------
        //  Dada una tabla Hash con parejas columna/valor carga estos valores en los 
        //  correspondientes atributos de la clase
        /// <summary>
        ///  Dada una tabla Hash con parejas columna/valor carga estos valores en los 
        ///  correspondientes atributos de la clase
        /// </summary>
        /// <param name="hash_valores">Hashtable</param>
        /// <returns>bool</returns>
        private bool EscribirAtributos(Hashtable hash_valores)
        {
            // Stays null if id_uso is empty, in which case the related use object is not loaded.
            Nullable<int> idGenerico;       
            idGenerico = null;

            //int.parse
            A_id = int.Parse(hash_valores["id"].ToString());

            // An empty column value leaves the field as it was; the callers clean the object
            // first, so the field stays null.
            if (hash_valores["consumo_total"].ToString().Length > 0)
            {
                A_consumoTotal = Double.Parse(hash_valores["consumo_total"].ToString());
            }
            if (hash_valores["horas_uso"].ToString().Length > 0)
            {
                A_horasUso = Double.Parse(hash_valores["horas_uso"].ToString());
            }
            if (hash_valores["dias_uso"].ToString().Length > 0)
            {
                A_diasUso = int.Parse(hash_valores["dias_uso"].ToString());
            }

            if (hash_valores["id_peticion"].ToString().Length > 0)
            {
                A_idPeticion = int.Parse(hash_valores["id_peticion"].ToString());
            }
            if (hash_valores["id_uso"].ToString().Length > 0)
            {
                // Only the id of the use is kept on the row; the related object is loaded in full
                // from it, which means a further query.
                idGenerico = int.Parse(hash_valores["id_uso"].ToString());
                SetUso(idGenerico);
            }

            // Always true once every parse succeeds; a bad value throws instead of returning
            // false.
            return true;
        }

        #region DEMAS COMANDOS

        //-------------------------------------------------------------------------------------------
        // Getters y setters
        public Nullable<int> GetPeticion()
        {
            return A_idPeticion;
        }
        public Nullable<int> GetNumTransaccion()
        {
            return A_numTransaccion;
        }
          
        #endregion


        #endregion

        //**************************************
        // MÉTODOS MUTATIVOS
        //**************************************

        //-------------------------------------------------------------------------------------------
        // Guardar los atributos de la clase en la tabla de la BBDD que le corresponda
        /// <summary>
        /// Guardar los atributos de la clase en la tabla de la BBDD que le corresponda
        /// </summary>
        /// <returns>bool</returns>
        public bool SaveRelPeticionUso()
        {
            Nullable<int> idUso = A_obj_uso.GetId();

            //Comprobar que estén los valores necesarios en los campos
            if ((A_diasUso != null) && (A_consumoTotal != null) && (A_horasUso != null) && (idUso != null)
                && (A_idPeticion!=null))
            {
                //Id distinto de null --> actualizar
                if (A_id != null)
                {
                    //comprobar existe en la BBDD 
                    if (this.Existe(this.A_id))
                    {
                        if (this.Actualizar() == true)
                        {
                            return true;
                        }
                        else
                        {
                            //si actualizar es false
                            //selecciona codigo de error anterior o pon uno nuevo
                            err.SetCodigo("RelPeticionUso-SaveRelPeticionUso-1");
                            return false;
                        }
                    }
                    else
                    {
                        //selecciona codigo de error anterior o pon uno nuevo
                        err.SetCodigo("RelPeticionUso-SaveRelPeticionUso-2");
                        return false;
                    }
                }
                else
                {
                    //id=null -----> insertar
                    if (this.Insertar() == true)
                    {
                        return true;
                    }
                    else
                    {
                        //selecciona codigo de error anterior o pon uno nuevo
                        err.SetCodigo("RelPeticionUso-SaveRelPeticionUso-3");
                        return false;
                    }
                }
            }
            else
            {
                //selecciona codigo de error anterior o pon uno nuevo
                err.SetCodigo("RelPeticionUso-SaveRelPeticionUso-4");
                return false;
            }
        }

        //-------------------------------------------------------------------------------------------
        // Actualizar la tabla de la bbdd con los nuevos valores
        /// <summary>
        /// Actualizar una línea existente de la tabla de la bbdd con los nuevos valores
        /// </summary>
        /// <returns>bool</returns>
        private bool Actualizar()
        {
            Nullable<int> idUso = A_obj_uso.GetId();

            //Uso bd
            this.database.SetUpdate("rel_peticion_uso");
            // Every column is rewritten on update, so any field left null after loading is written
            // as whatever DoubleToNumeric or ComprobarNulo produce for null.
            string query = "horas_uso = " +this.database.DoubleToNumeric(A_horasUso)+
                ", consumo_total = " + this.database.DoubleToNumeric(A_consumoTotal)+
                ", dias_uso = " + Utilidades.ComprobarNulo(A_diasUso)+
                ", id_peticion = "+Utilidades.ComprobarClaveAjena(A_idPeticion)+
                ", id_uso = "+Utilidades.ComprobarClaveAjena(idUso);
            this.database.SetModificaciones(query);

            // A_id is joined into the filter as text; SaveRelPeticionUso has already checked it is
            // not null and that the row exists.
            this.database.SetWhere("id = " + A_id);

            //Si hay alguna transacción, se ejecuta la query en el paquete de transacciones
            if (this.A_numTransaccion != null)
            {
                object resultado;

                // A_numTransaccion is turned into text and parsed back, so it is passed as a plain
                // int; the query is queued in that transaction, not run here.
                resultado = database.AddQueryToTransaccion(int.Parse(this.A_numTransaccion.ToString()));

                // Inside a transaction only the -1 result counts as failure; the update is not run
                // until the transaction runs, so a later failure is not seen here.
                if (int.Parse(resultado.ToString()) == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    return false;
                }
            }
            else
            {
                //Ejecuta la query y mira si ha producido errores
                if (this.database.EjecutaUpdate() == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    return false;
                }
            }
            return true;

        }

        //-------------------------------------------------------------------------------------------
        // Insertar en la tabla de la bbdd la clase
        //-------------------------------------------------------------------------------------------
        /// <summary>
        /// Insertar en la tabla de la bbdd la clase
        /// </summary>
        /// <returns></returns>
        private bool Insertar()
        {
            Nullable<int> idUso = A_obj_uso.GetId();

            //Uso bd 
            this.database.SetInsert("rel_peticion_uso");
            // The column list here and the value string below must stay in the same order:
            // horas_uso, consumo_total, dias_uso, id_peticion, id_uso.
            this.database.SetInsertCampos("horas_uso, consumo_total, dias_uso, id_peticion, id_uso");
            string query = this.database.DoubleToNumeric(A_horasUso)+","+this.database.DoubleToNumeric(A_consumoTotal)+
                "," + Utilidades.ComprobarNulo(A_diasUso)+
                "," + Utilidades.ComprobarClaveAjena(A_idPeticion)+
                "," + Utilidades.ComprobarClaveAjena(idUso);
            this.database.SetInsertValores(query);

            //Si hay alguna transacción, se ejecuta la query en el paquete de transacciones
            if (this.A_numTransaccion != null)
            {
                object resultado;

                resultado = database.AddQueryToTransaccion(int.Parse(this.A_numTransaccion.ToString()));
                // Inside a transaction the value returned by AddQueryToTransaccion is taken as the
                // new id; -1 is treated as failure by the check below.
                this.A_id = int.Parse(resultado.ToString());
            }
            else
            {
                //Ejecuta la query y mira si ha producido errores
                this.A_id = this.database.EjecutaInsert();
            }            
            //Si da error la ejecuccion de la query, metemos el código de lerror y le ponemos id=null
            if (this.A_id == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                this.A_id = null;
                return false;
            }
            return true;
        }

        //-------------------------------------------------------------------------------------------
        // Borra la fila de la tabla que corresponde a la clase actual
        /// <summary>
        /// Borra la fila de la tabla que corresponde a la clase actual
        /// </summary>
        /// <returns></returns>
        public bool DeleteRelPeticionUso()
        {
            ArrayList filas_afectadas;

            //Comprobamos que exista el que se ha metido, si no--> error
            if (this.Existe(this.A_id))
            {
                // The row is read again here, but the result is not used by the delete.
                filas_afectadas = ConsultaBD(this.A_id);

                //Uso bd
                this.database.SetDelete("rel_peticion_uso");
                // The delete is always run at once, never inside the transaction set by
                // SetNumTransaccion.
                this.database.SetWhere("id = " + A_id);

                //Miramos si ha detectado errores la ejecución
                if (this.database.EjecutaDelete() == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    err.SetCodigo("RelPeticionUso-DeleteRelPeticionUso-1");

                    return false;
                }
                else
                {
                    //limpiar la clase
                    this.CleanRelPeticionUso();
                    return true;
                }
            }
            else
            {
                err.SetCodigo("RelPeticionUso-DeleteRelPeticionUso-2");
                return false;
            }
        }
        //-------------------------------------------------------------------------------------------
        // Setters
        //


        //-------------------------------------------------------------------------------------------
        // Escribe en el campo IdPeticion el valor que le pides
        /// <summary>
        /// Escribe en el campo IdPeticion el valor que le pides
        /// </summary>
        /// <param name="idPeticion">Nullable< int></param>
        /// <returns>bool</returns>
        public bool SetPeticion(Nullable<int> idPeticion)
        {
            A_idPeticion = idPeticion;
            return true;
        }
        //-------------------------------------------------------------------------------------------
        // Escribe en el campo numTransaccion el numero de transaccion
        /// <summary>
        /// Escribe en el campo numTransaccion el valor que le pides
        /// </summary>
        /// <param name="numTransaccion">Nullable< int></param>
        /// <returns>bool</returns>
        public bool SetNumTransaccion(Nullable<int> numTransaccion)
        {
            A_numTransaccion = numTransaccion;
            return true;
        }

        #region COMANDOS UTILIDAD
        //--------------------------------------------------------------------
        // Comprueba si un id existe en la bbdd
        // 
        //---------------------------
        /// <summary>
        /// Comprobar si un id existe en la bbdd
        /// </summary>
        /// <param name="id">Nullable<int> </param>
        /// <returns>bool</returns>
        private bool Existe(Nullable<int> id)
        {
            ArrayList lista;

            //Realizar la selección del ID y devolver true/false

            lista = this.ConsultaBD(id);
            // Any row found counts as existing, so this does not tell one row from several.
            if (lista.Count > 0)
                return true;
            else
                return false;
        }
        
        //--------------------------------------------------------------------
        // Consulta a la base de datos y retorna el resultado de esta
        // 
        //---------------------------
        /// <summary>
        /// Consulta a la bbdd filtrando por el id
        /// </summary>
        /// <param name="id">Nullable<int> </param>
        /// <returns>ArrayList</returns>
        private ArrayList ConsultaBD(Nullable<int> id)
        {
            ArrayList lista;
            //Select con la BBDD
            this.Seleccionar();
            // With a null id the filter ends as "id = " with nothing after it.
            this.database.SetWhere("id = "+id);
            lista = this.database.EjecutaSelect();
            // The errors from the select are appended to this object's error list on every query,
            // including the ones made only to check existence.
            this.err.AddListaErrores(this.database.GetError().GetLista());

            return lista;

        }

        //-------------------------------------------------------------------------------------------
        /// <summary>
        /// Select a la bbdd
        /// </summary>
        private void Seleccionar()
        {
            this.database.SetSelect("id, id_peticion, id_uso, dias_uso, horas_uso, consumo_total");
            this.database.SetFrom("rel_peticion_uso", "", "");
        }

        //-------------------------------------------------------------------------------------------
        // Limpia todos los atributos de la clase.
        /// <summary>
        /// Limpia todos los atributos de la clase.
        /// </summary>
        public void CleanRelPeticionUso()
        {
            // A_idPeticion, A_numTransaccion and the related use object are not reset here, so
            // they carry over into the next load or save.
            A_consumoTotal = null;
            A_diasUso = null;
            A_horasUso = null;
            A_id = null;
            // Cleaning also drops any error codes recorded earlier, so a load starts with an empty
            // error list.
            this.err.Clean();
        }

        #endregion

        #region SERIALIZADOR
        //-------------------------------------------------------------------------------------------
        // Deserialización de la clase de binario a forma normal
        /// <summary>
        /// Deserialización de la clase de binario a forma normal
        /// </summary>
        protected RelPeticionUso(SerializationInfo info, StreamingContext context)
       {
    
        }
        /// <summary>
        /// Serialización de la clase para binarios
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            //serializar nuestros atributos propios
            info.AddValue("IdPeticion", A_idPeticion);
        }
        #endregion
    }
}
