using System;
using System.Collections;
using QUAVALIO;
using System.Runtime.Serialization;

namespace QUAVALIO
{
    [Serializable()]
    public class NecesidadesHidricasHistoricas : NecesidadesHidricasGenerales, ISerializable
    {
        # region Constantes privadas

        /// <summary>
        /// Number of rows a lookup by primary key must return for a load to count as valid.
        /// </summary>
        private const int filas_seleccionadas = 1;

        #endregion

        #region Atributos privados

        /* Referencia al objeto UsoCultivo */
        private UsoCultivo A_obj_usoCultivo;

        /* Indica el número de transacción */
        private int? A_numTransaccion = null;


        #endregion

        # region Métodos públicos

        /* Constructor de la clase*/
        public NecesidadesHidricasHistoricas()
            : base()
        {
            /* Creamos el objeto uso cultivo */
            UsoCultivo uso_cultivo = new UsoCultivo();
            this.A_obj_usoCultivo = uso_cultivo;
        }

        /* Rellena los atributos a partir de un id de la tabla */
        public bool LoadNecesidadesHidricasHistoricas(int? id)
        {
            // The object is cleared first, so a failed load leaves no values from an earlier load.
            // The error list is also cleared, so it holds only this call's errors.
            CleanNecesidadesHidricasHistoricas();

            if (id  != null)
            {
                if (Existe(id))
                {
                    ArrayList lista_query = ConsultaBD(id);
                    if (SeleccionarFila(lista_query))
                        return true;
                    else
                    {
                        this.err.SetCodigo("NecesidadesHidricasHistoricas-LoadNecesidadesHidricasHistoricas-int?-1");
                        return false;
                    }
                }
                else
                {
                    this.err.SetCodigo("NecesidadesHidricasHistoricas-LoadNecesidadesHidricasHistoricas-int?-2");
                    return false;
                }
            }
            else
            {
                this.err.SetCodigo("NecesidadesHidricasHistoricas-LoadNecesidadesHidricasHistoricas-int?-3");
                return false;
            }
        }

        public bool LoadNecesidadesHidricasHistoricas(Hashtable hash_valores)
        {
            //Se inicializan los atributos de las necesidades hídricas históricas
            CleanNecesidadesHidricasHistoricas();

            // EscribirAtributos only ever returns true or throws, so this branch only differs
            // through an exception.
            if (EscribirAtributos(hash_valores))
                return true;
            else
            {
                this.err.SetCodigo("NecesidadesHidricasHistoricas-LoadNecesidadesHidricasHistoricas-Hashtable-1");
                return false;
            }
        }


        /*
         * Método que extrae del array cada una de las filas de la consulta asignándoles a sus 
         * respectivos atributos en la clase
         */
        private bool SeleccionarFila(ArrayList lista_query)
        {
            try
            {
                // Any row count other than exactly one, including zero, is a failure.
                if (lista_query.Count == filas_seleccionadas)
                {
                    Hashtable hash_valores = Utilidades.LeerArray(lista_query);
                    if (EscribirAtributos(hash_valores))
                    {
                        return true;
                    }
                    else return false;
                }
                else return false;
            }
            catch
            {
                return false;
            }
        }


        /*
         * Actualiza los atributos de la clase a partir de un hashtable
         * Nota: La clave primaria no se actualiza en ningún caso
         */
        private bool EscribirAtributos(Hashtable hash_valores)
        {
            int? id_uso_cultivo = null;

            // The "id" key must be present and numeric. A missing key or bad text throws. When
            // called from SeleccionarFila the throw is caught and turned into false. When called
            // from the Hashtable overload it reaches the caller.
            A_id = int.Parse(hash_valores["id"].ToString());

            // An empty value leaves the attribute as CleanNecesidadesHidricasHistoricas left it.
            // Text is parsed with the current culture, so "1,5" and "1.5" read differently
            // depending on the locale.
            if (hash_valores["etc"].ToString().Length > 0)
                A_Etc = double.Parse(hash_valores["etc"].ToString());

            if (hash_valores["nh"].ToString().Length > 0)
                A_nh = double.Parse(hash_valores["nh"].ToString());

            if (hash_valores["dia_juliano"].ToString().Length > 0)
                A_dia_juliano = int.Parse(hash_valores["dia_juliano"].ToString());

            if (hash_valores["precipitacion"].ToString().Length > 0)
                A_precipitacion = double.Parse(hash_valores["precipitacion"].ToString());

            if (hash_valores["id_uso_cultivo"].ToString().Length > 0)
            {
                id_uso_cultivo = int.Parse(hash_valores["id_uso_cultivo"].ToString());
                // The result of loading the crop use is not checked. If it fails, this method
                // still returns true.
                this.A_obj_usoCultivo.LoadUsoCultivo(id_uso_cultivo);
            }

            return true;
        }

        /* Rellena y devuelve una estructura de tipo UsoCultivo */
        public UsoCultivo GetUsoCultivo()
        {
            // A crop use counts as set only once it has an id. Otherwise the caller gets null and
            // the error code.
            if (this.A_obj_usoCultivo.GetId() != null)
            {
                return this.A_obj_usoCultivo;
            }
            else
            {
                this.err.SetCodigo("UsoCultivo-GetUsoCultivo-1");
                return null;
            }
        }

        /* Devuelve el número de la transacción */
        public int? GetNumTransaccion()
        {
            return this.A_numTransaccion;
        }

        /*
         * Guarda las necesidades hídricas históricas. Si tiene id y existe en la base de datos actualiza, si no tiene id realiza la insercción.
         * En caso de error devuelve false
         */
        public bool SaveNecesidadesHidricasHistoricas()
        {
            int? id = null;

            if ((this.A_Etc != null)
                && (this.A_nh != null)
                && (this.A_precipitacion != null)
                && (this.A_obj_usoCultivo != null)
                && (this.A_dia_juliano != null)
                )
            {
                // The id decides the path. A null id means insert. A non-null id must match an
                // existing row, and is never turned into an insert.
                if (A_id != null)
                {
                    // Existe runs the select inside the current transaction when there is one, so
                    // a row inserted earlier in the same transaction is found.
                    if (Existe(this.A_id))
                    {
                        id = A_id;
                        if (Actualizar())
                        {
                            return true;
                        }
                        else
                        {
                            this.err.SetCodigo("NecesidadesHidricasActuales-SaveNecesidadesHidricasActuales-1");
                            return false;
                        }
                    }
                    else
                    {
                        this.err.SetCodigo("NecesidadesHidricasActuales-SaveNecesidadesHidricasActuales-2");
                        return false;
                    }
                }
                else
                {
                    if (Insertar())
                    {
                        return true;
                    }
                    else
                    {
                        this.err.SetCodigo("NecesidadesHidricasActuales-SaveNecesidadesHidricasActuales-3");
                        return false;
                    }
                }
            }
            else
            {
                this.err.SetCodigo("NecesidadesHidricasActuales-SaveNecesidadesHidricasActuales-4");
                return false;
            }
        }



        /*
         * Función auxiliar que realiza la actualización de la tabla nec_hidricas_historicas
         * Si se ejecuta correctamente devuelve true, en caso contrario false
         */
        private bool Actualizar()
        {
            int? id_uso_cultivo = this.A_obj_usoCultivo.GetId();

            this.database.SetUpdate("nec_hidricas_historicas");

            string clausula_set = "etc = " + this.database.DoubleToNumeric(this.A_Etc);

            clausula_set += ", nh = " + this.database.DoubleToNumeric(this.A_nh);

            clausula_set += ", precipitacion = " + this.database.DoubleToNumeric(this.A_precipitacion);

            clausula_set += ", id_uso_cultivo = " + Utilidades.ComprobarClaveAjena(id_uso_cultivo);

            clausula_set += ", dia_juliano = " + this.database.DoubleToNumeric(this.A_dia_juliano);

            this.database.SetModificaciones(clausula_set);

            this.database.SetWhere("id = " + A_id);

            // Every update opens a new transaction and keeps its number here. Nothing is committed
            // until the caller passes this number to EjecutaTransaccion, or undoes it with
            // CancelaTransaccion. Later lookups by this object also run inside it.
            this.A_numTransaccion = this.database.AddTransaccion();

            object query;
            query = this.database.AddQueryToTransaccion((int)this.A_numTransaccion);
            // A result of -1 marks a failed statement. Any other value counts as success.
            if (int.Parse(query.ToString()) == -1)
            {
                this.err.AddListaErrores(this.database.GetError().GetLista());
                return false;
            }
            else
                return true;
        }


        /*
         * Inserta en la base de datos los valores guardados en los atributos
         * de la clase. Actualiza el id de la clase con el valor de entrada
         * Si se ejecuta correctamente devuelve true
         * En caso de error devuelve false
         */
        private bool Insertar()
        {
            int? id_uso_cultivo = this.A_obj_usoCultivo.GetId();

            this.database.SetInsert("nec_hidricas_historicas");

            this.database.SetInsertCampos("etc, nh, precipitacion, dia_juliano, id_clima_historico, id_rel_estacion_cultivo, nh_brutas, id_uso_cultivo");

            string clausula_valores = this.database.DoubleToNumeric(this.A_Etc) + "," + this.database.DoubleToNumeric(this.A_nh) + "," + this.database.DoubleToNumeric(this.A_precipitacion) + ",";

            clausula_valores += this.database.DoubleToNumeric(this.A_dia_juliano) + ",";

            clausula_valores += Utilidades.ComprobarClaveAjena(this.A_idClimaHistorico) + ",";

            clausula_valores += Utilidades.ComprobarClaveAjena(this.A_idRelEstacionCultivo) + ",";

            clausula_valores += this.database.DoubleToNumeric(this.A_nhBrutas) + ",";

            clausula_valores += Utilidades.ComprobarClaveAjena(id_uso_cultivo);
           

            this.database.SetInsertValores(clausula_valores);

            // EjecutaInsert returns the new row's id, or -1 on failure.
            this.A_id = this.database.EjecutaInsert();

            if (A_id == -1)
            {
                this.err.AddListaErrores(this.database.GetError().GetLista());
                // The id is reset to null, so the object is not left holding -1 as a key. A later
                // save then tries an insert again rather than an update.
                this.A_id = null;
                return false;
            }
            else
                return true;
        }

        /* 
         * Realiza el borrado en la base de datos de una fila dada
         */
        public bool DeleteNecesidadesHidricasHistoricas()
        {
            ArrayList lista_query;

            // The existence check runs first, so a null or stale id gives error code 2 and no
            // DELETE is issued.
            if (Existe(this.A_id)) //Consulta de persistencia
            {
                lista_query = ConsultaBD(this.A_id);

                this.database.SetDelete("nec_hidricas_historicas");

                this.database.SetWhere("id = " + this.A_id);
                if (this.database.EjecutaDelete() != -1)
                {
                    // After a successful delete the attributes are cleared. A following save then
                    // has no id and will insert.
                    CleanNecesidadesHidricasHistoricas();
                    return true;
                }
                else
                {
                    this.err.AddListaErrores(this.database.GetError().GetLista());
                    this.err.SetCodigo("NecesidadesHidricasHistoricas-DeleteNecesidadesHidricasHistoricas-1");
                    return false;
                }
            }
            else
            {
                this.err.SetCodigo("NecesidadesHidricasHistoricas-DeleteNecesidadesHidricasHistoricas-2");
                return false;
            }
        }

        /// <summary>
        /// A null number throws InvalidOperationException on the cast, before the database is
        /// reached.
        /// </summary>
        public bool EjecutaTransaccion(int? numTransaccion)
        {
            return this.database.EjecutaTransaccion((int)numTransaccion);
        }

        /// <summary>
        /// As with EjecutaTransaccion, a null number throws on the cast.
        /// </summary>
        public bool CancelaTransaccion(int? numTransaccion)
        {
            return this.database.CancelaTransaccion((int)numTransaccion);
        }

        /// <summary>
        /// Loading the crop use replaces the referenced object's contents in place; the reference
        /// itself does not change.
        /// </summary>
        public bool SetUsoCultivo(int? idUsoCultivo)
        {
            if (this.A_obj_usoCultivo.LoadUsoCultivo(idUsoCultivo))
            {
                return true;
            }
            else
            {
                this.err.SetCodigo("NecesidadesHidricasActuales-SetUsoCultivo-1");
                return false;
            }
        }

        /// <summary>
        /// This lets the object join a transaction opened elsewhere, so its reads share that
        /// transaction. It always returns true.
        /// </summary>
        public bool SetNumTransaccion(int? numTransaccion)
        {
            A_numTransaccion = numTransaccion;
            return true;
        }


        #endregion

        #region Métodos privados        



        /*
         * Comprueba si existe en la base de datos alguna fila con ese id
         */
        private bool Existe(int? id)
        {
            // Any row at all counts, so this is true for one or more matches and false for none.
            ArrayList lista_campos = ConsultaBD(id);
            if (lista_campos.Count > 0)
                return true;
            else return false;
        }

        private ArrayList ConsultaBD(int? id)
        {
            ArrayList lista_query = new ArrayList();

            //Cuando se realiza una consulta genérica llamamos a este método
            Seleccionar();

            this.database.SetWhere("id = "+id);

            // With a transaction number set, the select goes through that transaction, so it sees
            // rows written earlier in it but not yet committed. Without one it runs on its own.
            if (this.A_numTransaccion != null)
            {
                object isArray;
                isArray = this.database.AddQueryToTransaccion((int)this.A_numTransaccion);
                lista_query = (ArrayList)isArray;
            }
            else
            {
                lista_query = this.database.EjecutaSelect();
            }

            // Database errors are appended even when the query succeeds, so the list can grow
            // across calls until cleared.
            this.err.AddListaErrores(this.database.GetError().GetLista());

            return lista_query;
        }

        /* Método definido para el select de todos los campos de la tabla */
        private void Seleccionar()
        {
            // The column order here must cover every key EscribirAtributos reads, or it will throw
            // on the missing key.
            this.database.SetSelect("id, etc, nh, precipitacion, id_uso_cultivo, dia_juliano");

            this.database.SetFrom("nec_hidricas_historicas", "", "");
        }

        public void CleanNecesidadesHidricasHistoricas()
        {
            //Inicializa todos los atributos de la clase
            this.A_obj_usoCultivo.CleanUsoCultivo();

            // The crop use is cleared before the base attributes; both must be reset for a load or
            // delete to start from an empty state.
            base.CleanNecesidadesHidricasGenerales();

            this.err.Clean();
        }

        # endregion


        #region Métodos para serializar

        /* Constructor para la deserialización del objeto. Es necesario para la interfaz ISerilizable */
        protected NecesidadesHidricasHistoricas(SerializationInfo info, StreamingContext context)
        {
            
        }
       
        /* Serialización del objeto. Almacenamos todos los valores de los atributos. Es necesario para la interfaz ISerilizable */       
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base values are written first. The keys added below must not clash with the
            // names the base class uses.
            base.GetObjectData(info, context);

            // Only the crop use id is stored, not the whole object. A null id is stored as null.
            info.AddValue("IdUsoCultivo", A_obj_usoCultivo.GetId());
            info.AddValue("Transaccion", A_numTransaccion);                     
        }


        #endregion
    }
}
