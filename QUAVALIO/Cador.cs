/*
 * Keeps one row of the peticiones_a_cador table in memory and moves it between the database, a
 * Hashtable and serialization. Each LoadPeticionToma overload first empties every field through
 * CleanCador. It then fills them through EscribirAtributos, either from a select by id or by toma
 * and date that must return exactly one row, or straight from a Hashtable. InsertPeticionToma
 * writes the fields as a new row and keeps the returned id, while UpdatePeticionToma needs that id
 * and rewrites only the quantities and flags. Failures return false and leave a code in the
 * inherited err object, and all SQL text is built by string concatenation on the inherited
 * database helper.
 */
using System;
using System.Runtime.Serialization;
using System.Collections;
using log4net;
using QUAVALIO;
namespace QUAVALIO
{
    /// <summary>
    /// Clase: Cador.
    /// Descripción: Clase para la peticion realizada a Cador por la Toma.
    /// </summary>
    [Serializable()]
    public class Cador : CapaNegocioBase, ISerializable
    {
        /// <summary>
        /// SeleccionarFila accepts a result only when it has exactly this many rows, so zero or two
        /// matches both count as a failed load.
        /// </summary>
        private const int filas_seleccionadas = 1;

        /// <summary>
        /// When false, GetObjectData skips the two deadline lookups.
        /// </summary>
        public void SetComprobarLimite(bool valor)
        {
            A_ComprobarLimite = valor;
        }

        /// <summary>
        /// Null until a load or a successful insert sets it; UpdatePeticionToma refuses to run
        /// while it is null.
        /// </summary>
        private int? A_id = null;
        private double A_CantidadCalculada = 0;
        private double A_CantidadPedida = 0;
        /// <summary>
        /// Has no setter, so it only comes from a loaded row; a fresh object inserts 0.
        /// </summary>
        private double A_CantidadConcedida = 0;
        private DateTime? A_FechaSeQuiere = null;
        private string A_Toma = "";
        private bool A_Renunciada = false;
        private bool A_Supervisada = false;
        private bool A_Enviada = false;
        /// <summary>
        /// Both dates start at the time of construction or of the last CleanCador, and Insertar
        /// stores them with the time part dropped.
        /// </summary>
        private DateTime A_FechaModificada = DateTime.Now;
        private DateTime A_FechaCreada = DateTime.Now;
        /// <summary>
        /// Filled only from a loaded row; neither Insertar nor Actualizar writes it.
        /// </summary>
        private DateTime? A_FechaEnviada = null;
        private string A_TipoUso = "";
        private string A_Denominacion = "";
        private bool A_ComprobarLimite = true;

        private static readonly ILog _logger = LogManager.GetLogger("Cador");

        public Cador()
        {
        }

        public void SetCantidadCalculada(double valor)
        {
            A_CantidadCalculada = valor;
        }

        public double GetCantidadCalculada()
        {
            return A_CantidadCalculada;
        }

        public void SetCantidadPedida(double valor)
        {
            A_CantidadPedida = valor;
        }

        public double GetCantidadPedida()
        {
            return A_CantidadPedida;
        }

        public void SetRenunciada(bool valor)
        {
            A_Renunciada = valor;
        }

        public void SetFechaSeQuiere(DateTime fecha)
        {
            A_FechaSeQuiere = fecha;
        }

        /// <summary>
        /// Throws InvalidOperationException when no date has been set or loaded, for instance right
        /// after CleanCador.
        /// </summary>
        public DateTime GetFechaSeQuiere()
        {
            return A_FechaSeQuiere.Value;
        }

        public void SetToma(string valor)
        {
            A_Toma = valor;
        }

        public string GetToma()
        {
            return A_Toma;
        }

        public void SetTipoUso(string valor)
        {
            A_TipoUso = valor;
        }

        public string GetTipoUso()
        {
            return A_TipoUso;
        }

        public void SetDenominacion(string valor)
        {
            // Values longer than 20 characters are cut, so a 25-character name keeps its first 20;
            // a null value throws here, and values loaded in EscribirAtributos are not cut.
            if (valor.Length > 20)
                valor = valor.Substring(0, 20);
            A_Denominacion = valor;
        }

        public string GetDenominacion()
        {
            return A_Denominacion;
        }

        public bool LoadPeticionToma(int? id)
        {
            // Clearing first means a failed load leaves defaults rather than the previous row's
            // values, apart from anything EscribirAtributos set before failing.
            CleanCador();
            _logger.Info("LoadCador ya he limpiado el objeto");
            // A null id skips the query and reports code -3.
            if (id.HasValue)
            {
                _logger.Info("id distinto de null");
                ArrayList lista = ConsultaBD(id);
                _logger.Info("Segundo consultabd");
                if (SeleccionarFila(lista))
                {
                    _logger.Info("bien selecionar fila");
                    return true;
                }
                else
                {
                    _logger.Debug("Error Cador-LoadPeticionToma-int?-1");
                    err.SetCodigo("Cador-LoadPeticionToma-int?-1");
                    return false;
                }
            }
            else
            {
                _logger.Debug("Error Cador-LoadPeticionToma-int?-3");
                err.SetCodigo("Cador-LoadPeticionToma-int?-3");
                return false;
            }
        }

        public bool LoadPeticionToma(Hashtable datos)
        {
            // Any missing key or unparsable value makes EscribirAtributos throw; the catch turns
            // that into false with this overload's own code.
            try
            {
                CleanCador();
                _logger.Debug("Limpiado objeto y recibido datos de constructor lista ");
                EscribirAtributos(datos);
                _logger.Debug("Vuelvo de Escribir Atributos");
                _logger.Info("Recuperados todos los datos de Tomas de Cador");
                return true;
            }
            catch
            {
                err.SetCodigo("Cador-LoadPeticionToma-Hashtable-1");
                return false;
            }
        }

        public bool LoadPeticionToma(string toma, DateTime fechaSeQuiere)
        {
            CleanCador();
            // Matches on both the date and the toma key; more than one match counts as a failure,
            // the same as none.
            ArrayList lista = ConsultaBD(toma, fechaSeQuiere);
            if (SeleccionarFila(lista))
            {
                _logger.Info("bien selecionar fila");
                return true;
            }
            else
            {
                // The error code is the same one the id overload uses.
                _logger.Debug("Error Cador-LoadPeticionToma-int?-1");
                err.SetCodigo("Cador-LoadPeticionToma-int?-1");
                return false;
            }
        }

        public bool UpdatePeticionToma()
        {
            // Without an id there is no row to target, so it returns false and sets no error code.
            if (!A_id.HasValue)
                return false;

            if (Actualizar())
            {
                _logger.Debug("Se ha actualizado la peticion toma bien");
                return true;
            }
            else
            {
                _logger.Error("No se ha podido grabar la peticion toma Cador-UpdatePeticonToma-1");
                err.SetCodigo("Cador-UpdatePeticonToma-1");
                return false;
            }
        }

        public bool InsertPeticionToma()
        {
            // On success Insertar has stored the new id, so UpdatePeticionToma can follow on the
            // same object.
            if (Insertar())
            {
                _logger.Debug("Se ha insertado la peticion toma bien");
                return true;
            }
            else
            {
                // This uses the same error code as UpdatePeticionToma.
                _logger.Error("No se ha podido insertar la peticion toma Cador-UpdatePeticonToma-1");
                err.SetCodigo("Cador-UpdatePeticonToma-1");
                return false;
            }
        }

        /// <summary>
        /// A_ComprobarLimite is not reset here. After a failed load, the object has no id, so
        /// UpdatePeticionToma refuses to run.
        /// </summary>
        public void CleanCador()
        {
            A_id = null;
            A_CantidadCalculada = 0;
            A_CantidadPedida = 0;
            A_CantidadConcedida = 0;
            A_FechaSeQuiere = null;
            A_Toma = "";
            A_Renunciada = false;
            A_Supervisada = false;
            A_Enviada = false;
            A_FechaModificada = DateTime.Now;
            A_FechaCreada = DateTime.Now;
            A_FechaEnviada = null;
            A_TipoUso = "";
            A_Denominacion = "";
            err.Clean();
        }

        private bool Actualizar()
        {
            database.SetUpdate("peticiones_a_cador");

            // Negative quantities are written as 0, and the fields themselves are changed to 0 as
            // well.
            if (A_CantidadCalculada < 0)
                A_CantidadCalculada = 0;
            if (A_CantidadPedida < 0)
                A_CantidadPedida = 0;

            // Only the two quantities and the flags change: supervisada is forced to True and
            // enviada to False, while renunciada comes from the object and prints as True or False
            // through bool concatenation.
            string modificaciones = "cantidad_pedida = " + database.DoubleToNumeric(A_CantidadPedida) + ", supervisada = True ";
            modificaciones = modificaciones + ", enviada = False, renunciada = " + A_Renunciada;
            modificaciones = modificaciones + ", cantidad_calculada = " + database.DoubleToNumeric(A_CantidadCalculada);
            database.SetModificaciones(modificaciones);
            database.SetWhere("id = " + A_id);

            int resultado = database.EjecutaUpdate();
            // -1 from EjecutaUpdate means failure, and the database errors are copied into err.
            if (resultado == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
            return true;
        }

        private bool Insertar()
        {
            database.SetInsert("peticiones_a_cador");

            // The twelve columns here must stay in the same order as the twelve values built
            // below.
            string campos = "cantidad_concedida, cantidad_pedida, cantidad_calculada, supervisada,";
            campos += " enviada, ";
            campos += "fecha_se_quiere, clave_pk, fecha_creada, fecha_modificada, ";
            campos += " renunciada, tipouso, denominacion";
            database.SetInsertCampos(campos);

            string tipoUso;
            // A tipo de uso of Precario is stored as Agrícola, while the object itself keeps
            // Precario.
            if (A_TipoUso.Equals("Precario"))
                tipoUso = "Agrícola";
            else
                tipoUso = A_TipoUso;

            if (A_CantidadCalculada < 0)
                A_CantidadCalculada = 0;
            if (A_CantidadPedida < 0)
                A_CantidadPedida = 0;

            string valores = database.DoubleToNumeric(A_CantidadConcedida) + "," +
                             database.DoubleToNumeric(A_CantidadPedida) + "," +
                             database.DoubleToNumeric(A_CantidadCalculada);
            // A_FechaSeQuiere.Value throws when no date was set, and nothing here catches it, so
            // SetFechaSeQuiere or a load must come before an insert; ToShortDateString follows the
            // current culture's date format.
            valores = valores + "," + A_Supervisada + "," + A_Enviada + ",'" +
                      A_FechaSeQuiere.Value.ToShortDateString() + "'";
            // Text values have their single quotes doubled by EscaparTexto before being wrapped in
            // quotes.
            valores = valores + ",'" + EscaparTexto(A_Toma) + "','" + A_FechaCreada.ToShortDateString() +
                      "','" + A_FechaModificada.ToShortDateString() + "'";
            valores = valores + "," + A_Renunciada + ",'" + EscaparTexto(tipoUso) + "','" +
                      EscaparTexto(A_Denominacion) + "'";
            database.SetInsertValores(valores);

            // EjecutaInsert's result becomes the id; -1 signals failure, so the id goes back to
            // null and updates stay blocked.
            A_id = database.EjecutaInsert();
            if (A_id == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                A_id = null;
                return false;
            }
            return true;
        }

        private ArrayList ConsultaBD(string toma, DateTime fechaSeQuiere)
        {
            ArrayList lista = new ArrayList();
            Seleccionar();
            // The date goes through Utilidades.DateTimeToDB with no quotes added here, while the
            // toma is escaped and quoted.
            database.SetWhere("fecha_se_quiere = " + Utilidades.DateTimeToDB(fechaSeQuiere) +
                              " and clave_pk = '" + EscaparTexto(toma) + "'");
            _logger.Debug("ejecuta la consulta load sin transaccion");
            lista = database.EjecutaSelect();
            // Database errors are appended to err but the list is still returned, and
            // SeleccionarFila decides whether it is usable.
            err.AddListaErrores(database.GetError().GetLista());
            return lista;
        }

        /// <summary>
        /// Sets the column list and table on the shared database helper, so callers must call it
        /// before SetWhere and EjecutaSelect.
        /// </summary>
        private void Seleccionar()
        {
            database.SetSelect("id, cantidad_concedida, cantidad_pedida, cantidad_calculada, supervisada, enviada, fecha_enviada, fecha_se_quiere, clave_pk, fecha_creada, fecha_modificada, renunciada, tipouso, denominacion");
            database.SetFrom("peticiones_a_cador", "", "");
        }

        private ArrayList ConsultaBD(int? id)
        {
            ArrayList lista = new ArrayList();
            Seleccionar();
            // Only reached with a non-null id, whose number is concatenated directly.
            database.SetWhere("id = " + id);
            _logger.Debug("ejecuta la consulta load sin transaccion");
            lista = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return lista;
        }

        private static string EscaparTexto(string valor)
        {
            // Doubles each single quote, so d'Agua becomes d''Agua, and null passes through
            // unchanged.
            return valor == null ? valor : valor.Replace("'", "''");
        }

        private bool SeleccionarFila(ArrayList lista_query)
        {
            // A null list or a throw from LeerArray or EscribirAtributos is caught and reported as
            // false.
            try
            {
                if (lista_query.Count == filas_seleccionadas)
                {
                    Hashtable fila = Utilidades.LeerArray(lista_query);
                    return EscribirAtributos(fila);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        private bool EscribirAtributos(Hashtable hash_valores)
        {
            _logger.Debug("Entro en Escribir atributos");
            // The id is set before any other field is parsed, so a later parse failure leaves the
            // id and the earlier fields filled.
            A_id = int.Parse(hash_valores["id"].ToString());
            // Empty strings are skipped, leaving the CleanCador defaults, but a missing key throws
            // because its null value is dereferenced.
            if (hash_valores["cantidad_calculada"].ToString().Length > 0)
                A_CantidadCalculada = double.Parse(hash_valores["cantidad_calculada"].ToString());
            if (hash_valores["cantidad_pedida"].ToString().Length > 0)
                A_CantidadPedida = double.Parse(hash_valores["cantidad_pedida"].ToString());
            if (hash_valores["cantidad_concedida"].ToString().Length > 0)
                A_CantidadConcedida = double.Parse(hash_valores["cantidad_concedida"].ToString());
            if (hash_valores["fecha_se_quiere"].ToString().Length > 0)
                A_FechaSeQuiere = DateTime.Parse(hash_valores["fecha_se_quiere"].ToString());
            if (hash_valores["fecha_modificada"].ToString().Length > 0)
                A_FechaModificada = DateTime.Parse(hash_valores["fecha_modificada"].ToString());
            if (hash_valores["fecha_creada"].ToString().Length > 0)
                A_FechaCreada = DateTime.Parse(hash_valores["fecha_creada"].ToString());
            if (hash_valores["fecha_enviada"].ToString().Length > 0)
                A_FechaEnviada = DateTime.Parse(hash_valores["fecha_enviada"].ToString());
            _logger.Debug("Toma valor de la base de datos " + hash_valores["clave_pk"].ToString());
            // clave_pk and tipouso are copied even when empty.
            A_Toma = hash_valores["clave_pk"].ToString();
            _logger.Debug("Toma valor metido en variable del objeto " + A_Toma);
            A_TipoUso = hash_valores["tipouso"].ToString();
            if (hash_valores["denominacion"].ToString().Length > 0)
                A_Denominacion = hash_valores["denominacion"].ToString();
            // bool.Parse accepts True or False in any letter case and throws on anything else,
            // including an empty string.
            A_Renunciada = bool.Parse(hash_valores["renunciada"].ToString());
            A_Supervisada = bool.Parse(hash_valores["supervisada"].ToString());
            A_Enviada = bool.Parse(hash_valores["enviada"].ToString());
            // Only ever returns true; failures surface as exceptions for the callers to catch.
            return true;
        }

        /// <summary>
        /// Reads nothing from info, so a deserialized instance holds the field initializer values.
        /// </summary>
        protected Cador(SerializationInfo info, StreamingContext context)
        {
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            _logger.Info("Entro en GetObjectData objeto CADOR");
            // Fourteen values are always written, under names without the A_ prefix.
            info.AddValue("Id", A_id);
            info.AddValue("CantidadCalculada", A_CantidadCalculada);
            info.AddValue("CantidadPedida", A_CantidadPedida);
            info.AddValue("CantidadConcedida", A_CantidadConcedida);
            info.AddValue("FechaSeQuiere", A_FechaSeQuiere);
            info.AddValue("FechaModificada", A_FechaModificada);
            info.AddValue("FechaCreada", A_FechaCreada);
            info.AddValue("FechaEnviada", A_FechaEnviada);
            info.AddValue("Renunciada", A_Renunciada);
            info.AddValue("Supervisada", A_Supervisada);
            info.AddValue("Enviada", A_Enviada);
            _logger.Debug("Toma Valor al Serializar " + A_Toma);
            info.AddValue("Toma", A_Toma);
            info.AddValue("TipoUso", A_TipoUso);
            info.AddValue("Denominacion", A_Denominacion);
            // The two deadlines are looked up for the current toma at serialization time, and only
            // when the flag is on.
            if (A_ComprobarLimite)
            {
                _logger.Info("Entra en comprobar limite da true " + A_ComprobarLimite.ToString());
                CadorUtilidades utilidades = new CadorUtilidades();
                DateTime peticionLimite = utilidades.GetDiaYHoraLimitePeticionToma(A_Toma);
                info.AddValue("PeticionLimite", peticionLimite);
                DateTime renunciaLimite = utilidades.GetDiaYHoraLimiteRenunciaToma(A_Toma);
                info.AddValue("RenunciaLimite", renunciaLimite);
            }
        }
    }
}
