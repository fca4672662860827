/*
 * Reads, inserts, updates and deletes one row of the rel_concesion_uso table, which links a
 * concesion to a uso with days, hours and total consumption. Every database step goes through the
 * inherited base.database builder: a method first sets the select, update, insert or delete parts
 * and then executes them, so each operation must finish setting the builder before it runs. Row
 * values live in fields shared with the base class (A_id, A_horasUso, A_consumoTotal, A_diasUso,
 * id_uso), and failures are reported by returning false and leaving a code or list in base.err.
 * When a transaction number is set, updates and inserts are queued on that transaction instead of
 * running at once.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using log4net;

namespace QUAVALIO
{
    [Serializable]
    public class RelConcesionUso : RelPeticionUsoGeneral, ISerializable
    {
        // LOGGER
        private static readonly ILog _logger = LogManager.GetLogger("RelConcesionUso");
        //Constantes
        private const Int32 filas_seleccionadas = 1;
        //Atributos
        private Int32? A_idConcesion = null;
        /// <summary>
        /// Only Actualizar and Insertar read this value; DeleteRelConcesionUso and every select run
        /// directly whatever it holds.
        /// </summary>
        private Int32? A_numTransaccion = null;// En el caso de que exista indicará que estoy en medio de una transaccion con muchos objetos


        /******************************************************************************
         INICIO - SOBRECARGA Constructores (LoaXXXX)
        *******************************************************************************/
        public RelConcesionUso() { }

        /// <summary>
        /// Codes show which check failed: -3 for a null id, -2 when the select finds no row, -1
        /// when the row count is not exactly one or a value cannot be written.
        /// </summary>
        public Boolean LoadRelConcesionUso(Int32? id)
        {
            // The value fields are cleared first, so a failed load leaves them null rather than
            // holding a previous row; A_idConcesion is not touched by this cleanup.
            this.CleanRelConcesionUso();

            ArrayList B_listaConcesionUso;
            if (id.HasValue)
            {
                if (Existe(id))
                {
                    // Existe has already run this same select; it runs a second time to get the
                    // row that is written to the fields.
                    B_listaConcesionUso = ConsultaBD(id);
                    if (SeleccionarFila(B_listaConcesionUso))
                    {
                        // The linked uso is fetched only after the row has been written to the
                        // fields.
                        this.A_obj_uso = base.GetUso();
                        return true;
                    }
                    else
                    {
                        base.err.SetCodigo("RelConcesionUso-LoadRelConcesionUso-int?-1");
                        return false;
                    }
                }
                else
                {
                    base.err.SetCodigo("RelConcesionUso-LoadRelConcesionUso-int?-2");
                    return false;
                }
            }
            else
            {
                base.err.SetCodigo("RelConcesionUso-LoadRelConcesionUso-int?-3");
                return false;
            }
        }
        /// <summary>
        /// The table must contain all six keys read by EscribirAtributos, because a missing key
        /// throws from ToString and nothing here catches it.
        /// </summary>
        public Boolean LoadRelConcesionUso(Hashtable hash_valores)
        {
            this.CleanRelConcesionUso();

            if (EscribirAtributos(hash_valores))// Escribir los atributos del objeto
            {
                this.A_obj_uso = base.GetUso();
                return true;
            }
            else
            {
                base.err.SetCodigo("RelConcesionUso-LoadRelConcesionUso-Hashtable-1");
                return false;
            }
        }

        /// <summary>
        /// Exactly filas_seleccionadas rows must come back, so both zero and two rows give false;
        /// any exception while reading or parsing also gives false.
        /// </summary>
        private Boolean SeleccionarFila(ArrayList lista_query)
        {
            try
            {
                if (lista_query.Count == filas_seleccionadas)
                {
                    Hashtable fila_actual = Utilidades.LeerArray(lista_query);
                    if (EscribirAtributos(fila_actual))// Escribir los atributos del objeto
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

        /// <summary>
        /// Empty strings leave the matching field unchanged, which after a clean means null. For
        /// example, consumo_total "" with dias_uso "3" gives A_consumoTotal null and A_diasUso 3.
        /// Double.Parse uses the current culture, so the decimal separator in the strings must
        /// match it.
        /// </summary>
        private Boolean EscribirAtributos(Hashtable hash_valores)
        {
            // No se valida el Int32.Parse porque consideramos que no puede ser nulo
            A_id = Int32.Parse(hash_valores["id"].ToString());
            if (hash_valores["consumo_total"].ToString().Length > 0) A_consumoTotal = Double.Parse(hash_valores["consumo_total"].ToString());
            if (hash_valores["horas_uso"].ToString().Length > 0) A_horasUso = Double.Parse(hash_valores["horas_uso"].ToString());
            if (hash_valores["dias_uso"].ToString().Length > 0) A_diasUso = Int32.Parse(hash_valores["dias_uso"].ToString());
            if (hash_valores["id_concesion"].ToString().Length > 0) A_idConcesion = Int32.Parse(hash_valores["id_concesion"].ToString());
            if (hash_valores["id_uso"].ToString().Length > 0) id_uso = Int32.Parse(hash_valores["id_uso"].ToString());

            return true;
        }
        /***************************
         * FIN - LoadXXXX
         ***************************/

        /***************************
         * INICIO - GetXXXX
         ***************************/
        public Int32? GetConcesion()
        {
            return A_idConcesion;
        }
        public Int32? GetNumTransaccion()
        {
            return A_numTransaccion;
        }
        /***************************
         * FIN - GetXXXX
         ***************************/
        /************************
         * INICIO - SAVEXXX
         ************************/
        public Boolean SaveRelConcesionUso()
        {
            // A record with A_id set is only ever updated, and one without it is only ever
            // inserted. For example, A_id 7 with no row 7 in the table ends with code
            // SaveRelConcesionUso-2 and no insert.
            _logger.Info("Entro en SaveRelConcesionUso");
            _logger.Debug("Compruebo los valores asignados en el objeto antes de grabar");
            // All five value fields must be set before anything is written; any null one gives
            // code SaveRelConcesionUso-4.
            if (A_diasUso != null && A_consumoTotal != null && A_horasUso != null && id_uso != null && A_idConcesion != null)
            {
                _logger.Debug("Los valores son correctos procedo al proceso de grabar los datos");
                // Si existe ID guardo el objeto -> si no existe inserto nuevo objeto
                if (A_id != null)
                {
                    _logger.Debug("Ya existe la concesión uso");
                    if (Existe(A_id))
                    {
                        _logger.Debug("Comprobado que existe en la bd proceder a actualizar");
                        if (Actualizar())
                        {
                            _logger.Info("Actualización correcta");
                            return true;
                        }
                        else
                        {
                            _logger.Debug("Error al actualizar RelConcesionUso-SaveRelConcesionUso-1");
                            base.err.SetCodigo("RelConcesionUso-SaveRelConcesionUso-1");
                            return false;
                        }
                    }
                    else
                    {
                        _logger.Debug("Error al actualizar RelConcesionUso-SaveRelConcesionUso-2");
                        base.err.SetCodigo("RelConcesionUso-SaveRelConcesionUso-2");
                        return false;
                    }
                }
                else
                {
                    if (Insertar())
                    {
                        _logger.Info("Inserción nuevo concesion uso correcta");
                        return true;
                    }
                    else
                    {
                        _logger.Debug("Error al actualizar RelConcesionUso-SaveRelConcesionUso-3");
                        base.err.SetCodigo("RelConcesionUso-SaveRelConcesionUso-3");
                        return false;
                    }
                }
            }
            else
            {
                _logger.Debug("Error al actualizar RelConcesionUso-SaveRelConcesionUso-4");
                base.err.SetCodigo("RelConcesionUso-SaveRelConcesionUso-4");
                return false;
            }
        }

        private Boolean Actualizar()
        {
            base.database.SetUpdate("rel_concesion_uso");
            // The SET text is built by string concatenation. Doubles go through DoubleToNumeric,
            // and the other values go through the Utilidades helpers, which decide how each one is
            // written.
            String modificaciones = "horas_uso = " + base.database.DoubleToNumeric(A_horasUso) + ", consumo_total = " + base.database.DoubleToNumeric(A_consumoTotal);
            modificaciones += ", dias_uso = " + Utilidades.ComprobarNulo(A_diasUso);
            modificaciones += ", id_concesion = " + Utilidades.ComprobarClaveAjena(A_idConcesion);
            modificaciones += ", id_uso = " + Utilidades.ComprobarClaveAjena(id_uso);
            base.database.SetModificaciones(modificaciones);
            // For A_id 7 the condition is "id = 7", so only that row changes.
            base.database.SetWhere("id = " + A_id);
            if (A_numTransaccion != null)
            {
                // A returned -1 means the update could not be queued; the database error list is
                // copied into err.
                Object numero = base.database.AddQueryToTransaccion(Int32.Parse(A_numTransaccion.ToString()));
                if (Int32.Parse(numero.ToString()) == -1)
                {
                    base.err.AddListaErrores(base.database.GetError().GetLista());
                    return false;
                }
            }
            else
            {
                // Ejecuto la query
                if (base.database.EjecutaUpdate() == -1)
                {
                    base.err.AddListaErrores(base.database.GetError().GetLista());
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// On success A_id holds the number returned by the insert or by the transaction queue. On
        /// -1 it is set back to null, so a later save tries an insert again rather than an update.
        /// </summary>
        private Boolean Insertar()
        {
            base.database.SetInsert("rel_concesion_uso");
            // This column order must match the order in which the values below are joined.
            base.database.SetInsertCampos("horas_uso, consumo_total, dias_uso, id_concesion, id_uso");
            String valores = base.database.DoubleToNumeric(A_horasUso) + "," + base.database.DoubleToNumeric(A_consumoTotal);
            valores += "," + Utilidades.ComprobarNulo(A_diasUso);
            valores += "," + Utilidades.ComprobarClaveAjena(A_idConcesion);
            valores += "," + Utilidades.ComprobarClaveAjena(id_uso);
            base.database.SetInsertValores(valores);
            if (A_numTransaccion != null)
            {
                Object numero = base.database.AddQueryToTransaccion(Int32.Parse(A_numTransaccion.ToString()));
                // In transaction mode the number that comes back from queuing is stored as A_id.
                A_id = Int32.Parse(numero.ToString());
            }
            else
            {
                A_id = base.database.EjecutaInsert();
            }

            if (A_id == -1)
            {
                base.err.AddListaErrores(base.database.GetError().GetLista());
                A_id = null;
                return false;
            }
            return true;
        }
        /***************************
         * FIN - SAVEXXX
         ***************************/
        /******************************
         * INICIO - DELETEXXXX
         ******************************/
        public Boolean DeleteRelConcesionUso()
        {
            // A record whose id has no row in the table gives code DeleteRelConcesionUso-2 and
            // issues no delete.
            if (Existe(A_id))
            {
                // Guardo los datos en un Array por si pasado un tiempo se decide anular el DELETE
                ArrayList lista = ConsultaBD(A_id);
                // Comienza el proceso de DELETE en la BD
                base.database.SetDelete("rel_concesion_uso");
                base.database.SetWhere("id = " + A_id);
                // After a successful delete the value fields are cleared, so A_id becomes null and
                // a later save would insert a new row.
                if (base.database.EjecutaDelete() == -1)
                {
                    base.err.AddListaErrores(base.database.GetError().GetLista());
                    base.err.SetCodigo("RelConcesionUso-DeleteRelConcesionUso-1");
                    return false;
                }
                else
                {
                    // Limpio el objeto
                    CleanRelConcesionUso();
                    return true;
                }
            }
            else
            {
                base.err.SetCodigo("RelConcesionUso-DeleteRelConcesionUso-2");
                return false;
            }
        }
        /***************************
         * FIN - DELETEXXXXX
         ***************************/
        /***************************
         * INICIO - SetXXXXX
         ***************************/

        public Boolean SetConcesion(Int32? idConcesion)
        {
            // Only the field is set, and it always returns true; nothing is written until
            // SaveRelConcesionUso runs.
            this.A_idConcesion = idConcesion;
            return true;
        }
        public Boolean SetNumTransaccion(Int32? numTransaccion)
        {
            this.A_numTransaccion = numTransaccion;
            return true;
        }
        /***************************
         * FIN - SetXXXXX
         ***************************/

        private Boolean Existe(Int32? id)
        {
            // Existence means at least one row came back from ConsultaBD, which selects rows by
            // id.
            ArrayList valores = ConsultaBD(id);
            // Compruebo q la consulta ha sido ejecutada correctamente
            if (valores.Count > 0)
                return true;
            else return false;
        }

        /// <summary>
        /// Every call sets the select and from parts, then the where part, then executes. Whatever
        /// error list the database holds is appended to err even when the select succeeds.
        /// </summary>
        private ArrayList ConsultaBD(Int32? id)
        {
            // Seleccionar la tabla
            Seleccionar();
            // Seleccionar el where
            base.database.SetWhere("id = " + id);
            // Ejecutar la query
            ArrayList resultado = base.database.EjecutaSelect();
            // Compruebo las transacciones de la base de datos
            base.err.AddListaErrores(base.database.GetError().GetLista());
            // Retorno los datos solicitados
            return resultado;
        }

        /******************************
         * INICIO - Funciones privadas
         ******************************/
        private void Seleccionar()
        {
            // Seleccionar los campos
            base.database.SetSelect("id, id_concesion, id_uso, dias_uso, horas_uso, consumo_total");
            // Seleccionar la tabla
            base.database.SetFrom("rel_concesion_uso", "", "");
        }
        /******************************
         * FIN - Funciones privadas
         ******************************/

        public void CleanRelConcesionUso()
        {
            // Only the five row fields and the error state are reset; A_idConcesion,
            // A_numTransaccion and A_obj_uso keep their values.
            this.A_consumoTotal = null;
            this.A_diasUso = null;
            this.A_horasUso = null;
            this.A_id = null;
            this.id_uso = null;
            base.err.Clean();
        }

        #region implementación de la interfaz ISerializable
        protected RelConcesionUso(SerializationInfo info, StreamingContext context) { }

        /// <summary>
        /// Adds the concesion id under the key "Concesion" after the data the base class writes.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("Concesion", A_idConcesion);
        }
        //FIN - Implementación de la interfaz ISerializable
        #endregion
    }
}
