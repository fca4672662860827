/*
 * Represents one industrial use record in the uso_industrial table, layered on a base use record
 * handled through UsoGeneral. Loading by id first loads the base use, then selects the row by
 * id_uso and needs exactly one match, whose columns EscribirAtributos copies into inherited
 * fields; a Hashtable of the same keys can be loaded without a query. Saving needs the equated
 * hectares set, then either updates an existing row or saves the base use and inserts, optionally
 * inside a transaction set by AddNumTransaccion or SetNumTransaccion. Failures put a code on err
 * and return false instead of throwing.
 */
namespace QUAVALIO
{
    using System;
    using System.Collections;
    using log4net;
    using System.Runtime.Serialization;

    [Serializable]
    public class UsoIndustrial : UsoGeneral, ISerializable
    {
        /// <summary>
        /// Used only by Insertar, to trace the transaction path.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("UsoIndustrial");

        /// <summary>
        /// SeleccionarFila accepts a query result only when it has exactly this many rows, so a
        /// lookup by id_uso must match a single row.
        /// </summary>
        private const int filas_seleccionadas = 1;
        /// <summary>
        /// Both fields are static, so the XML configuration is read once per process and its
        /// denomination is shared by every instance.
        /// </summary>
        private static string A_TipoUso="";
        private static bool check_init=false;

        /// <summary>
        /// Called from the public constructor; only the first call reads the file, and every call
        /// passes the cached denomination to SetTipo.
        /// </summary>
        private void InitParameters()
        {
            if (!check_init)
            {
                string A_filename = "UsoIndustrial_conf.xml";
                A_TipoUso = Utilidades.GetCadenaXml(A_filename, "tipo", "denominacion");
                check_init = true;
            }
            base.SetTipo(A_TipoUso);
            return;
        }

        //IMPLEMENTACIÓN DE LOS MÉTODOS
        /*MÉTODOS PÚBLICOS*/

        public UsoIndustrial()
        {
            InitParameters();
        }

        /// <summary>
        /// Stores the number from database.AddTransaccion so that a later Insertar queues its
        /// insert in that transaction instead of running it at once.
        /// </summary>
        public int? AddNumTransaccion()
        {
            A_numTransaccion = database.AddTransaccion();
            return A_numTransaccion;
        }

        /// <summary>
        /// Lets the caller join a transaction it already opened; passing null sends later inserts
        /// back to direct execution.
        /// </summary>
        public bool SetNumTransaccion(int? numTransaccion)
        {
            A_numTransaccion = numTransaccion;
            return true;
        }

        /// <summary>
        /// A null id fails with code -4 without touching the database. Otherwise the base use must
        /// load (-1) and the row must exist (-3) before it is read (-2 on a bad row). Existe and
        /// ConsultaBD run the same select, so the table is queried twice.
        /// </summary>
        public bool LoadUsoIndustrial(int? id)
        {
            CleanUsoIndustrial();
            ArrayList lista_query;

            if (id != null)
            {
                if (base.LoadUso(id) == false)
                {
                    err.SetCodigo("UsoIndustrial-LoadUsoIndustrial-int?-1");
                    return false;
                }

                if (Existe(id))
                {
                    lista_query = ConsultaBD(id);
                    if (SeleccionarFila(lista_query))
                    {
                        return true;
                    }
                    else
                    {
                        err.SetCodigo("UsoIndustrial-LoadUsoIndustrial-int?-2");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("UsoIndustrial-LoadUsoIndustrial-int?-3");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("UsoIndustrial-LoadUsoIndustrial-int?-4");
                return false;
            }
        }

        /// <summary>
        /// No database query. The table must hold id_uso and descripcion. Parse errors are not
        /// caught here, unlike the by-id path.
        /// </summary>
        public bool LoadUsoIndustrial(Hashtable hash_valores)
        {
            CleanUsoIndustrial();
            if (EscribirAtributos(hash_valores))
            {
                return true;
            }
            else
            {
                err.SetCodigo("UsoIndustrial-LoadUsoIndustrial-Hashtable-1");
                return false;
            }
        }

        /// <summary>
        /// The catch turns any exception, including a failed parse of a column, into false.
        /// </summary>
        private bool SeleccionarFila(ArrayList lista_query)
        {
            try
            {
                Hashtable hash_valores;
                if (lista_query.Count == filas_seleccionadas)
                {
                    // The resulting Hashtable must carry the four columns named in Seleccionar,
                    // since EscribirAtributos reads them by those keys.
                    hash_valores = Utilidades.LeerArray(lista_query);
                    if (EscribirAtributos(hash_valores))
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// An empty hect_equiparadas or nec_agua leaves that field unassigned. For example, "" and
        /// "120" set only A_necesidadesAgua, to 120.
        /// </summary>
        private bool EscribirAtributos(Hashtable hash_valores)
        {
            A_id = int.Parse(hash_valores["id_uso"].ToString());
            // Loads the base use for the id taken from the values; its result does not change what
            // this method returns.
            base.LoadUso(A_id);
            A_descripcion = hash_valores["descripcion"].ToString();

            if (hash_valores["hect_equiparadas"].ToString().Length > 0)
            {
                A_hectareasEquiparadas = double.Parse(hash_valores["hect_equiparadas"].ToString());
            }

            if (hash_valores["nec_agua"].ToString().Length > 0)
            {
                A_necesidadesAgua = int.Parse(hash_valores["nec_agua"].ToString());
            }

            return true;
        }

        /// <summary>
        /// With A_id set, the row must already exist (-3), then the base use (-2) and the row (-1)
        /// are saved. With A_id null, the base use is saved first (-5), then Insertar (-4) writes
        /// whatever A_id holds afterwards into id_uso.
        /// </summary>
        public bool SaveUsoIndustrial()
        {
            if (A_hectareasEquiparadas != null)
            {
                if (A_id != null)
                {
                    if (Existe(A_id))
                    {
                        if (base.SaveUso())
                        {
                            if (Actualizar())
                            {
                                return true;
                            }
                            else
                            {
                                err.SetCodigo("UsoIndustrial-SaveUsoIndustrial-1");
                                return false;
                            }
                        }
                        else
                        {
                            err.SetCodigo("UsoIndustrial-SaveUsoIndustrial-2");
                            return false;
                        }
                    }
                    else
                    {
                        err.SetCodigo("UsoIndustrial-SaveUsoIndustrial-3");
                        return false;
                    }
                }
                else
                {
                    if (base.SaveUso())
                    {
                        if (Insertar())
                        {
                            return true;
                        }
                        else
                        {
                            err.SetCodigo("UsoIndustrial-SaveUsoIndustrial-4");
                            return false;
                        }
                    }
                    else
                    {
                        err.SetCodigo("UsoIndustrial-SaveUsoIndustrial-5");
                        return false;
                    }
                }
            }
            else
            {
                err.SetCodigo("UsoIndustrial-SaveUsoIndustrial-6");
                return false;
            }
        }

        /// <summary>
        /// Doubles single quotes so the text stays inside its SQL literal, e.g. it's becomes it''s;
        /// null becomes an empty string, so a null description is stored as ''.
        /// </summary>
        private static string EscaparCadena(string valor)
        {
            if (valor == null)
            {
                return "";
            }
            return valor.Replace("'", "''");
        }

        private bool Actualizar()
        {
            database.SetUpdate("uso_industrial");

            // Columns are set in the same order as the insert: description, hectares through
            // DoubleToNumeric, water needs through ComprobarNulo.
            string modificaciones = "descripcion = '" + EscaparCadena(A_descripcion) + "', hect_equiparadas = " + database.DoubleToNumeric(A_hectareasEquiparadas);
            modificaciones = modificaciones + ", nec_agua = " + Utilidades.ComprobarNulo(A_necesidadesAgua);

            database.SetModificaciones(modificaciones);
            // Restricts the update to the row of A_id; a result of -1 counts as failure, and the
            // database errors are copied into err.
            database.SetWhere("id_uso = " + A_id);

            if (database.EjecutaUpdate() != -1)
            {
                return true;
            }
            else
            {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }

        }

        /// <summary>
        /// Builds the insert once, then either queues it in the current transaction or runs it
        /// immediately.
        /// </summary>
        private bool Insertar()
        {
            int id = 0;

            database.SetInsert("uso_industrial");
            string campos = "id_uso, descripcion, hect_equiparadas, nec_agua";
            database.SetInsertCampos(campos);
            string valores = A_id + ",'" + EscaparCadena(A_descripcion) + "'," + database.DoubleToNumeric(A_hectareasEquiparadas) + "," + Utilidades.ComprobarNulo(A_necesidadesAgua);
            database.SetInsertValores(valores);

            _logger.Debug("Miro a ver si hay transacción");
            if (A_numTransaccion != null)
            {
                _logger.Debug("Hay transacción en la base de datos añado el insert a la transacción");
                // The value returned for the queued insert is converted through its string form;
                // -1 means failure.
                Object o = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
                id = int.Parse(o.ToString());
                _logger.Debug("Recupero el valor Id devuelto por el insert");

                if (id == -1)
                {
                    _logger.Debug("Error al hacer el insert");
                    err.AddListaErrores(database.GetError().GetLista());
                    // Clearing A_id makes the next SaveUsoIndustrial take the insert branch again.
                    A_id = null;
                    _logger.Debug(database.GetError().GetLista());
                    return false;
                }
                else
                {
                    _logger.Debug("Correcta la inserción de datos del uso ganadero");
                    return true;
                }

            }
            else
            {

                // Without a transaction the insert runs at once, and -1 again signals failure.
                if (database.EjecutaInsert() != -1)
                {
                    return true;
                }
                else
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    return false;
                }
            }
        }

        /// <summary>
        /// Checks that the row exists, then calls only base.DeleteUso. This method issues no
        /// statement of its own against uso_industrial. On success it clears the object's state.
        /// </summary>
        public bool DeleteUsoIndustrial()
        {
            if (Existe(A_id))
            {
                if (base.DeleteUso() == false)
                {
                    err.SetCodigo("UsoIndustrial-DeleteUsoIndustrial-1");
                    return false;
                }

                CleanUsoIndustrial();
                return true;
            }
            else
            {
                err.SetCodigo("UsoIndustrial-DeleteUsoIndustrial-2");
                return false;
            }
        }

        /// <summary>
        /// Any row count above zero counts as existing.
        /// </summary>
        private bool Existe(int? id)
        {
            ArrayList lista_query = ConsultaBD(id);
            if (lista_query.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Seleccionar must run first to set the select and from clauses before the where clause is
        /// added. Each call appends the database errors to err, so a load by id appends them twice.
        /// </summary>
        private ArrayList ConsultaBD(int? id)
        {
            Seleccionar();
            database.SetWhere("id_uso = " + id);

            ArrayList lista_query = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return lista_query;
        }

        /// <summary>
        /// This column list matches the keys that EscribirAtributos reads.
        /// </summary>
        private void Seleccionar()
        {
            string campos = "id_uso, descripcion, hect_equiparadas, nec_agua ";
            database.SetSelect(campos);
            database.SetFrom("uso_industrial", "", "");
        }

        /// <summary>
        /// Runs at the start of every load and after a successful delete, so a reused object starts
        /// from an empty state and an empty error list.
        /// </summary>
        public void CleanUsoIndustrial()
        {
            //Limpieza de interfaces
            base.CleanUsoGeneral();

            //Limpieza clase virtual
            base.CleanUso();

            //Limpieza de errores
            err.Clean();
        }

        //SERIALIZING

        protected UsoIndustrial(SerializationInfo info, StreamingContext context)
        {
        }


        /// <summary>
        /// Writes the base data first, then adds these three fields and err under fixed names that
        /// deserialization has to read back.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {

            base.GetObjectData(info, context);

            info.AddValue("Descripcion", A_descripcion);
            info.AddValue("HectareasEquiparadas", A_hectareasEquiparadas);
            info.AddValue("NecesidadesAgua", A_necesidadesAgua);
            info.AddValue("Error", err);

            return;
        }
    }
}
