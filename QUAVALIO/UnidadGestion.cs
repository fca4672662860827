// UnidadGestion.cs
namespace QUAVALIO
{
    using log4net;
    using System;
    using System.Collections;
    using System.Runtime.Serialization;

    /// <summary>
    /// Serializable through ISerializable: the runtime calls GetObjectData to write the values and
    /// the protected constructor to rebuild an instance. The err and database members used
    /// throughout are inherited from CapaNegocioBase.
    /// </summary>
    [Serializable]
    public class UnidadGestion : CapaNegocioBase, ISerializable
    {
        #region Attributes

        /// <summary>
        /// One logger is shared by all instances, and only the setters write to it, at Debug level.
        /// </summary>
        private readonly static ILog _logger = LogManager.GetLogger("UnidadGestionManager");
        /// <summary>
        /// Number of rows a lookup must return for SeleccionarFila to accept it as one unit.
        /// </summary>
        private const int filas_seleccionadas = 1;
        /// <summary>
        /// These limits are static, so every instance shares them. They stay null until the first
        /// construction reads them from the XML file through InitParameters.
        /// </summary>
        private static int? A_caudalMax_tamanyo = null;
        private static int? A_caudalMax_pDecimal = null;
        private static int? A_nombre_tamanyo = null;
        private static int? A_tipo_tamanyo = null;
        private static int? A_horasServicio_rInferior = null;
        private static int? A_horasServicio_rSuperior = null;
        /// <summary>
        /// Guard for InitParameters. Once it is true, later constructions skip reading the file, so
        /// the limits are loaded once per process.
        /// </summary>
        private static bool check_init = false;
    
        /// <summary>
        /// Instance values that mirror columns of unidad_gestion, where null means not loaded or
        /// not set. A null A_id means the unit has no row yet, and that makes SaveUnidadGestion
        /// insert instead of update.
        /// </summary>
        int? A_id = null;
        string A_nombre = "";
        string A_tipo = "";
        double? A_caudal_max = null;
        DateTime? A_hora_comienzo = null;
        DateTime? A_hora_fin = null;
        DateTime A_hora_inicio_che; // Hora de inicio del proximo CHE
        int? A_horas_servicio = null;
        int? A_niveles_contadores = null;
        int? A_idTipoAgua = null;
        int A_cupo = 0;
        /// <summary>
        /// Starts at -1 here, but CleanUnidadGestion resets it to 0. Either value is written to the
        /// database through ComprobarClaveAjena.
        /// </summary>
        int A_idZonaCHE = -1;
        #endregion

        public UnidadGestion()
        {
            A_hora_inicio_che = DateTime.Parse("08:00:00"); // Por defecto comienzan los CHE a las 08:00:00
            InitParameters();
        }

        /// <summary>
        /// Loads the size and range limits used by SetNombre, SetTipo, SetCaudalMax and
        /// SetHorasServicio. If a key is missing from the file, what GetVariableXml returns becomes
        /// the limit.
        /// </summary>
        private void InitParameters()
        {

                string fichero = "UnidadGestion_conf.xml";

                if (!check_init)
                {
                    A_caudalMax_tamanyo = Utilidades.GetVariableXml(fichero, "caudal_max", "tamanyo");
                    A_caudalMax_pDecimal = Utilidades.GetVariableXml(fichero, "caudal_max", "parteDecimal");
                    A_horasServicio_rInferior = Utilidades.GetVariableXml(fichero, "horas_servicio", "rangoInferior");
                    A_horasServicio_rSuperior = Utilidades.GetVariableXml(fichero, "horas_servicio", "rangoSuperior");
                    A_nombre_tamanyo = Utilidades.GetVariableXml(fichero, "nombre", "tamanyo");
                    A_tipo_tamanyo = Utilidades.GetVariableXml(fichero, "tipo", "tamanyo");
                    check_init = true;
                }
        }

        #region Load & Select

        /// <summary>
        /// Clears the object first, so on any failure it is left empty with an error code set. It
        /// succeeds only when id is not null, a row with that id exists and the second query
        /// returns exactly one row. Codes -3, -2 and -1 mark a null id, a missing row and a failed
        /// row read. The table is queried twice: once by Existe and once by ConsultaBD.
        /// </summary>
        public bool LoadUnidadGestion(int? id)
        {
            CleanUnidadGestion();

            if (id != null)
            {
                if (Existe(id))
                {
                    ArrayList lista_query = ConsultaBD(id);
                    if (SeleccionarFila(lista_query))
                        return true;
                    else
                    {
                        err.SetCodigo("UnidadGestion-LoadUnidadGestion-int?-1");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("UnidadGestion-LoadUnidadGestion-int?-2");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("UnidadGestion-LoadUnidadGestion-int?-3");
                return false;
            }
        }

        /// <summary>
        /// Same flow as the id overload, but matching on the nombre column with the condition built
        /// by GenerarWhereMayMin. If the name matches more than one row, Existe passes but
        /// SeleccionarFila rejects the result, and code -1 is set.
        /// </summary>
        public bool LoadUnidadGestion(string nombre)
        {
            CleanUnidadGestion();


            if (Existe(nombre))
            {
                ArrayList lista_query = ConsultaBD(nombre);
                if (SeleccionarFila(lista_query))
                    return true;
                else
                {
                    err.SetCodigo("UnidadGestion-LoadUnidadGestion-string-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("UnidadGestion-LoadUnidadGestion-string-2");
                return false;
            }
        }

        /// <summary>
        /// Fills the object from a caller-supplied hashtable without touching the database.
        /// Exceptions from EscribirAtributos are not caught here, so a missing key or unparsable
        /// value reaches the caller.
        /// </summary>
        public bool LoadUnidadGestion(Hashtable hash_valores)
        {
            CleanUnidadGestion();

            if (EscribirAtributos(hash_valores))
                return true;
            else
            {
                err.SetCodigo("UnidadGestion-LoadUnidadGestion-Hashtable-1");
                return false;
            }
        }

        /// <summary>
        /// Accepts only a result of exactly one row; for example, 0 or 2 rows give false. LeerArray
        /// turns that row into a column-keyed hashtable, which is then copied into the fields. Any
        /// parse exception is swallowed and reported as false.
        /// </summary>
        private bool SeleccionarFila(ArrayList lista_query)
        {
            try
            {
                Hashtable hash_valores;

                if (lista_query.Count == filas_seleccionadas)
                {
                    hash_valores = Utilidades.LeerArray(lista_query);
                    if (EscribirAtributos(hash_valores))
                        return true;
                    else
                        return false;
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
        /// Every key read here must be present: a missing key fails with NullReferenceException at
        /// ToString, and bad text fails with FormatException. When it completes, the result is
        /// always true.
        /// </summary>
        private bool EscribirAtributos(Hashtable hash_valores)
        {
            A_id = int.Parse(hash_valores["id"].ToString());
            A_nombre = hash_valores["nombre"].ToString();
            A_tipo = hash_valores["tipo"].ToString();
            // caudal_max, id_tipo_agua and id_zona_che may arrive as empty text. In that case the
            // field keeps the value CleanUnidadGestion gave it: null, null and 0 respectively.
            if (hash_valores["caudal_max"].ToString().Length > 0)
            {
                A_caudal_max = double.Parse(hash_valores["caudal_max"].ToString());
            }
            // Parsed with the current culture. A time-only text such as "08:00:00" gets today's
            // date.
            A_hora_comienzo = DateTime.Parse(hash_valores["hora_comienzo"].ToString());
            A_hora_fin = DateTime.Parse(hash_valores["hora_fin"].ToString());
            A_horas_servicio = int.Parse(hash_valores["horas_servicio"].ToString());
            if (hash_valores["id_tipo_agua"].ToString().Length > 0)
            {
                A_idTipoAgua = int.Parse(hash_valores["id_tipo_agua"].ToString());
            }
            A_niveles_contadores = int.Parse(hash_valores["niveles_contadores"].ToString());
            A_cupo = int.Parse(hash_valores["cupo"].ToString());
            A_hora_inicio_che = DateTime.Parse(hash_valores["hora_inicio_che"].ToString());
            if (hash_valores["id_zona_che"].ToString().Length > 0)
            {
                A_idZonaCHE = int.Parse(hash_valores["id_zona_che"].ToString());
            }
            return true;
        }
        #endregion

        #region Get
        public int? GetId()
        {
            return A_id;
        }

        public string GetNombre()
        {
            return A_nombre;
        }

        public string GetTipo()
        {
            return A_tipo;
        }

        public double? GetCaudalMax()
        {
            return A_caudal_max;
        }

        public Nullable<DateTime> GetHoraComienzo()
        {
            return A_hora_comienzo;
        }

        public Nullable<DateTime> GetHoraFin()
        {
            return A_hora_fin;
        }

        public int? GetHorasServicio()
        {
            return A_horas_servicio;
        }

        public int? GetTipoAgua()
        {
            return A_idTipoAgua;
        }

        public int GetCupo()
        {
            return A_cupo;
        }

        public DateTime GetHoraInicioCHE()
        {
            return A_hora_inicio_che;
        }

        public int GetIdZonaCHE()
        {
            return A_idZonaCHE;
        }
        #endregion

        #region Save & Update
        /// <summary>
        /// Requires a non-empty nombre and tipo, plus hora_comienzo, horas_servicio, caudal_max and
        /// niveles_contadores set; otherwise code -4. With an id, it updates only if the row still
        /// exists (-2 if it is gone, -1 if the update fails). Without an id, it inserts (-3 on
        /// failure). hora_fin is not checked here, yet Actualizar and Insertar read
        /// A_hora_fin.Value, which throws InvalidOperationException when it is null. It is filled
        /// by loading or by the hour setters.
        /// </summary>
        public bool SaveUnidadGestion()
        {
            if (A_nombre.Length > 0 && A_tipo.Length > 0 && A_hora_comienzo != null &&
                A_horas_servicio != null && A_caudal_max != null && A_niveles_contadores != null)
            {
                if (A_id != null)
                {
                    if (Existe(A_id))
                    {
                        if (Actualizar())
                            return true;
                        else
                        {
                            err.SetCodigo("UnidadGestion-SaveUnidadGestion-1");
                            return false;
                        }
                    }
                    else
                    {
                        err.SetCodigo("UnidadGestion-SaveUnidadGestion-2");
                        return false;
                    }
                }
                else
                {
                    if (Insertar())
                        return true;
                    else
                    {
                        err.SetCodigo("UnidadGestion-SaveUnidadGestion-3");
                        return false;
                    }
                }
            }
            else
            {
                err.SetCodigo("UnidadGestion-SaveUnidadGestion-4");
                return false;
            }
        }

        /// <summary>
        /// Builds the SET clause as text, doubling single quotes so a name containing an apostrophe
        /// stays inside its literal. Times are written with ToShortTimeString, so their text
        /// follows the current culture. EjecutaUpdate returning -1 means failure, and the database
        /// errors are copied into err.
        /// </summary>
        private bool Actualizar()
        {

            database.SetUpdate("unidad_gestion");
            string modificaciones = "nombre = '" + A_nombre.Replace("'", "''") + "'" +
                         ",tipo = '" + A_tipo.Replace("'", "''") + "'"
                         + ", caudal_max = " + database.DoubleToNumeric(A_caudal_max)
                         + ", hora_comienzo = '" + A_hora_comienzo.Value.ToShortTimeString() + "'"
                         + ", hora_fin = '" + A_hora_fin.Value.ToShortTimeString() + "'"
                         + ", horas_servicio = " + Utilidades.ComprobarNulo(A_horas_servicio)
                         + ", id_tipo_agua = " + Utilidades.ComprobarClaveAjena(A_idTipoAgua)
                         + ", niveles_contadores = " + Utilidades.ComprobarNulo(A_niveles_contadores)
                         + ", cupo = " + A_cupo
                         + ", hora_inicio_che = '" + A_hora_inicio_che.ToShortTimeString() + "'"
                         + ", id_zona_che = " + Utilidades.ComprobarClaveAjena(A_idZonaCHE);
            database.SetModificaciones(modificaciones);
            database.SetWhere("id = " + A_id);
            if (database.EjecutaUpdate() == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
            return true;
        }

        private bool Insertar()
        {
            database.SetInsert("unidad_gestion");
            // The column list and the values text below must keep the same order, eleven items
            // each.
            database.SetInsertCampos("nombre, tipo, caudal_max, hora_comienzo, hora_fin, horas_servicio" +
                     ", id_tipo_agua, niveles_contadores, cupo, hora_inicio_che, id_zona_che");

            string valores = "'" + A_nombre.Replace("'", "''") + "', '" + A_tipo.Replace("'", "''") + "', " + database.DoubleToNumeric(A_caudal_max) + ", '"
                              + A_hora_comienzo.Value.ToShortTimeString() + "', '"
                              + A_hora_fin.Value.ToShortTimeString() + "', " + Utilidades.ComprobarNulo(A_horas_servicio)
                              + ", " + Utilidades.ComprobarClaveAjena(A_idTipoAgua)
                              + ", " + Utilidades.ComprobarNulo(A_niveles_contadores) + ", " + A_cupo 
                              + ", '" + A_hora_inicio_che.ToShortTimeString() + "'" +
                              ", " + Utilidades.ComprobarClaveAjena(A_idZonaCHE);

            database.SetInsertValores(valores);
            // The result of EjecutaInsert is taken as the new row id. On -1 the id is reset to
            // null, so a later save tries an insert again rather than an update.
            A_id = database.EjecutaInsert();
            if (A_id == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                A_id = null;
                return false;
            }
            return true;
        }
        #endregion

        #region Delete

        /// <summary>
        /// Works on the currently loaded A_id. After a successful delete the object is cleared, so
        /// A_id becomes null and a following SaveUnidadGestion would insert a new row.
        /// </summary>
        public bool DeleteUnidadGestion()
        {
            if (Existe(A_id))
            {


                ArrayList lista_query = ConsultaBD(A_id);
                database.SetDelete("unidad_gestion");
                database.SetWhere("id = " + A_id);
                if (database.EjecutaDelete() == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    err.SetCodigo("UnidadGestion-DeleteUnidadGestion-1");
                    return false;
                }
                else
                {
                    CleanUnidadGestion();
                    return true;
                }
            }
            else
            {
                err.SetCodigo("UnidadGestion-DeleteUnidadGestion-2");
                return false;
            }
        }
        #endregion

        #region Set
        /// <summary>
        /// Stores without any check. Setting or clearing the id decides whether SaveUnidadGestion
        /// updates or inserts.
        /// </summary>
        public bool SetId(int? id)
        {
            A_id = id;
            _logger.Debug("SetId " + id + " true");
            return true;
        }

        /// <summary>
        /// Compared against the shared limit. A lifted comparison with a null limit is false, so
        /// every name is rejected if no limit was loaded. A null nombre throws
        /// NullReferenceException.
        /// </summary>
        public bool SetNombre(string nombre)
        {
            if (nombre.Length <= A_nombre_tamanyo)
            {
                A_nombre = nombre;
                _logger.Debug("SetNombre " + A_nombre + " true");

                return true;
            }
            else
            {
                err.SetCodigo("UnidadGestion-SetNombre-1");
                _logger.Debug("UnidadGestion-SetNombre-1");
                return false;
            }
        }

        /// <summary>
        /// Same length rule as SetNombre, using the tipo limit.
        /// </summary>
        public bool SetTipo(string tipo)
        {
            if (tipo.Length <= A_tipo_tamanyo)
            {
                A_tipo = tipo;
                return true;
            }
            else
            {
                err.SetCodigo("UnidadGestion-SetTipo-1");
                _logger.Debug("UnidadGestion-SetTipo-1");
                return false;
            }
        }

        /// <summary>
        /// The check is delegated with the configured total size and decimal-digit count. On
        /// failure, the previous value is kept.
        /// </summary>
        public bool SetCaudalMax(double? caudalMax)
        {
            if (Utilidades.ComprobarFormatoNumerico(caudalMax, A_caudalMax_tamanyo, A_caudalMax_pDecimal))
            {
                A_caudal_max = caudalMax;
                return true;
            }
            else
            {
                err.SetCodigo("UnidadGestion-SetCaudalMax-1");
                _logger.Debug("UnidadGestion-SetCaudalMax-1");

                return false;
            }
        }

        /// <summary>
        /// Stores the start time and, when horas_servicio is already set, recalculates the end.
        /// Setting null leaves A_hora_fin as it was.
        /// </summary>
        public bool SetHoraComienzo(Nullable<DateTime> horaComienzo)
        {
            A_hora_comienzo = horaComienzo;
            if (A_horas_servicio != null && A_hora_comienzo != null)
            {
                _logger.Debug("SetHoraComienzo");
                SetHoraFin();
            }
            return true;
        }

        /// <summary>
        /// Both bounds are inclusive. Comparisons involving null are false, so a null
        /// horasServicio, or null bounds, passes the check and is stored. An out-of-range value
        /// returns false without setting an error code.
        /// </summary>
        public bool SetHorasServicio(int? horasServicio)
        {
            if (horasServicio < A_horasServicio_rInferior || horasServicio > A_horasServicio_rSuperior)
            {
                _logger.Debug("Error SetHorasServicio");
                return false;
            }
            
            A_horas_servicio = horasServicio;
            if (A_hora_comienzo != null && A_horas_servicio != null)
            {
               SetHoraFin();
            }
            return true;
            
        }

        /// <summary>
        /// End = start plus the service hours. For example, 08:00 with 10 hours gives 18:00 the
        /// same day, and 20:00 with 6 hours gives 02:00 the next day. Both callers ensure that
        /// neither value is null.
        /// </summary>
        private bool SetHoraFin()
        {
            A_hora_fin = A_hora_comienzo.Value.AddHours(Convert.ToDouble(A_horas_servicio));
            return true;
        }

        /// <summary>
        /// Only 1 or 2 is accepted; any other value, including null, sets the error code.
        /// </summary>
        public bool SetNivelesContadores(int? p_niveles)
        {
            if (p_niveles == 1 || p_niveles == 2)
            {
                A_niveles_contadores = p_niveles;
                return true;
            }
            else
            {
                err.SetCodigo("UnidadGestion-SetNivelesContadores-1");
                _logger.Debug("UnidadGestion-SetNivelesContadores-1");
                return false;
            }
        }

        public int? GetNivelesContadores()
        {
            return A_niveles_contadores;
        }

        /// <summary>
        /// Accepts the id only if the tipo_agua query returns exactly one row. Database errors are
        /// added to err whether or not the check passes.
        /// </summary>
        public bool SetTipoAgua(int? idTipoAgua)
        {
            database.SetSelect("id");
            database.SetFrom("tipo_agua", "", "");
            database.SetWhere("id = " + idTipoAgua);
            ArrayList lista_aux = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());

            if (lista_aux.Count == 1)
            {
                A_idTipoAgua = idTipoAgua;
                return true;
            }
            else
            {
                err.SetCodigo("UnidadGestion-SetTipoAgua-1");
                _logger.Debug("UnidadGestion-SetTipoAgua-1");
                return false;
            }
        }

        public bool SetCupo(int cupo)
        {
            A_cupo = cupo;
            return true;
        }

        public bool SetHoraInicioCHE(DateTime hora)
        {
            A_hora_inicio_che = hora;
            return true;
        }

        /// <summary>
        /// Same existence check as SetTipoAgua, against the zona_che table.
        /// </summary>
        public bool SetIdZonaCHE(int idZonaCHE)
        {
            database.SetSelect("id");
            database.SetFrom("zona_che", "", "");
            database.SetWhere("id = " + idZonaCHE);
            ArrayList lista_aux = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());

            if (lista_aux.Count == 1)
            {
                A_idZonaCHE = idZonaCHE;
                return true;
            }
            else
            {
                err.SetCodigo("UnidadGestion-SetZonaCHE-1");
                _logger.Debug("UnidadGestion-SetZonaCHE-1");
                return false;
            }
        }
        #endregion

        #region Auxiliares
        /// <summary>
        /// True when the query returns at least one row. Any database errors from the query stay in
        /// err.
        /// </summary>
        private bool Existe(int? id)
        {
            ArrayList lista_query = ConsultaBD(id);
            if (lista_query.Count > 0)
                return true;
            else
                return false;
        }

        private bool Existe(string nombre)
        {
            ArrayList lista_query = ConsultaBD(nombre);
            if (lista_query.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Seleccionar must run first so the query targets the unidad_gestion columns before the id
        /// condition is added.
        /// </summary>
        private ArrayList ConsultaBD(int? id)
        {
            Seleccionar();
            database.SetWhere("id = " + id);
            ArrayList lista_aux = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return lista_aux;
        }

        /// <summary>
        /// The condition comes from GenerarWhereMayMin for the nombre column, and is computed
        /// before Seleccionar sets up the query.
        /// </summary>
        private ArrayList ConsultaBD(string nombre)
        {
            string where = Utilidades.GenerarWhereMayMin(nombre, "nombre");
            Seleccionar();
            database.SetWhere(where);
            ArrayList lista_aux = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return lista_aux;
        }

        /// <summary>
        /// Sets the column list and the table shared by both ConsultaBD overloads.
        /// id_configuracion_votos is fetched, but EscribirAtributos does not read it.
        /// </summary>
        private void Seleccionar()
        {
            database.SetSelect("id, caudal_max, hora_comienzo, hora_fin, horas_servicio, id_configuracion_votos, "
                                       + "id_tipo_agua, nombre, tipo, niveles_contadores, cupo, hora_inicio_che, id_zona_che");
            database.SetFrom("unidad_gestion", "", "");
        }

        /// <summary>
        /// Resets every instance field and clears the accumulated errors, putting the CHE start
        /// time back to the 08:00 default. The shared static limits are not touched.
        /// </summary>
        public void CleanUnidadGestion()
        {
            A_caudal_max = null;
            A_hora_comienzo = null;
            A_hora_fin = null;
            A_horas_servicio = null;
            A_id = null;
            A_nombre = "";
            A_tipo = "";
            A_niveles_contadores = null;
            A_idTipoAgua = null;
            A_cupo = 0;
            A_idZonaCHE = 0;
            A_hora_inicio_che = DateTime.Parse("08:00:00");
            err.Clean();
        }
        #endregion

        #region Serialize

        /// <summary>
        /// Restores nothing from info. A deserialized object keeps only the field initializer
        /// values, and InitParameters does not run for it.
        /// </summary>
        protected UnidadGestion(SerializationInfo info, StreamingContext context)
        {
        }

        /// <summary>
        /// Times are stored as HH:mm:ss text, so their date part is dropped. A_hora_comienzo and
        /// A_hora_fin must be non-null, or .Value throws InvalidOperationException. The names given
        /// to AddValue are the keys a reader must use.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            #region Serialize
            string h_comienzo = A_hora_comienzo.Value.ToString("HH:mm:ss");
            string h_fin = A_hora_fin.Value.ToString("HH:mm:ss");

            info.AddValue("Id", A_id);
            info.AddValue("Nombre", A_nombre);
            info.AddValue("tipo", A_tipo);
            info.AddValue("Error", err);
            info.AddValue("caudal_max", A_caudal_max);
            info.AddValue("hora_comienzo", h_comienzo);
            info.AddValue("hora_fin", h_fin);
            info.AddValue("horas_servicio", A_horas_servicio);
            info.AddValue("NivelesContadores", A_niveles_contadores);
            info.AddValue("tipoAgua", A_idTipoAgua);
            info.AddValue("cupo", A_cupo);
            info.AddValue("hora_inicio_che", A_hora_inicio_che.ToString("HH:mm:ss"));
            info.AddValue("zonaChe", A_idZonaCHE);
            #endregion
        }
        #endregion
    }
}
