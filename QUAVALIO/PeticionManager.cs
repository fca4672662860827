/*
 * Exposes request (Peticion) operations as a remotable SOAP service. Each method builds a fresh
 * Peticion, ListaPeticiones, RelPeticionUso or CapaNegocioBase, fills or loads it from the call's
 * arguments, and returns the object, a plain value, or that object's GetError() value, so callers
 * of the Object-typed methods must check the runtime type. Date strings are parsed with Spanish or
 * British culture before they reach the setters. The listing queries assemble FROM and WHERE text
 * by concatenation, pass user-supplied ids through ValidarId, and always exclude requests
 * referenced from the concesion table. Usage rows are written under a caller-supplied transaction
 * number, and the final row's consumption can be snapped to the request's remaining balance before
 * the total is checked.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Metadata;
using System.Xml.Serialization;

using System.Collections;


using log4net;

using System.Globalization;

namespace QUAVALIO
{
/// <summary>
///Esta clase representa la capa de lógica de negocio, define los distintos metodos que pueden ser
///usados desde la capa de interfaz.
///</summary>
    [System.Runtime.Remoting.Metadata.SoapType(XmlNamespace = "uri:PeticionManager")]
    public class PeticionManager : MarshalByRefObject
    {

        /// <summary>
        /// Static, so every instance and every remote call logs through the same "PeticionManager"
        /// logger; it is the class's only field.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("PeticionManager");

        /// <summary>
        /// Empty, and there are no instance fields, so any instance can serve any call; no
        /// per-client state carries over between calls.
        /// </summary>
        public PeticionManager()
        {
        }
       

        /// <summary>
        /// Returns the loaded Peticion when LoadPeticion reports true; otherwise it returns
        /// whatever GetError yields on that same object, so the caller receives one of two
        /// different types through Object.
        /// </summary>
        [SoapMethod(SoapAction = "uri:PeticionManager/LoadPeticion")]
        public Object LoadPeticion(int id)
        {
            Peticion lpeticion = new Peticion();
            bool ret = lpeticion.LoadPeticion(id);
            if (ret)
            {
                return lpeticion;
            }
            return lpeticion.GetError();
        }

        /// <summary>
        /// Parses the five date or time strings, pushes every value through the Peticion setters,
        /// and saves only if every setter succeeded. On success it returns the saved Peticion,
        /// otherwise the GetError value.
        /// </summary>
        [SoapMethod(SoapAction = "uri:PeticionManager/SavePeticion")]
        public Object SavePeticion(double caudal, int consumoTotal, string horaInicioUso, string horaFinUso, string fechaInicioUso, string fechaFinUso, string observaciones, string fechaPeticion, int idUnidadGestion)
        {
            _logger.Info("Entro en SavePeticion ");
            Peticion npeticion = new Peticion();
            _logger.Info("creo un nuevo objeto Peticion");
            // es-ES culture reads numeric dates day before month, so "05/03" means the fifth day
            // of the third month. The second argument lets the machine user's overrides for that
            // culture apply.
            IFormatProvider _culture = new CultureInfo("es-ES", true);
            // With NoCurrentDateDefault, a time-only string such as "08:30" gets the date part
            // 1/1/0001 rather than today's date. A malformed string throws FormatException and a
            // null one throws ArgumentNullException, both before any setter runs.
            DateTime dttm_hora_inicio_uso = DateTime.Parse(horaInicioUso, _culture, DateTimeStyles.NoCurrentDateDefault);
            DateTime dttm_hora_fin_uso = DateTime.Parse(horaFinUso, _culture, DateTimeStyles.NoCurrentDateDefault);
            DateTime dttm_fecha_fin_uso = DateTime.Parse(fechaFinUso, _culture, DateTimeStyles.NoCurrentDateDefault);
            DateTime dttm_fecha_inicio_uso = DateTime.Parse(fechaInicioUso, _culture, DateTimeStyles.NoCurrentDateDefault);
            DateTime dttm_fecha_peticion = DateTime.Parse(fechaPeticion, _culture, DateTimeStyles.NoCurrentDateDefault);
            _logger.Info("Parametros convertidos antes de comprobar y crear la peticion");
            // && short-circuits: the first setter that returns false stops the chain, and the
            // later fields stay unset. The method then falls through to GetError without calling
            // SavePeticion.
            bool ret = (npeticion.SetCaudal(caudal) &&
            npeticion.SetConsumoTotal(consumoTotal) &&
            npeticion.SetHoraInicioUso(dttm_hora_inicio_uso) &&
            npeticion.SetHoraFinUso(dttm_hora_fin_uso) &&
            npeticion.SetFechaInicioUso(dttm_fecha_inicio_uso) &&
            npeticion.SetFechaFinUso(dttm_fecha_fin_uso) &&
            npeticion.SetFechaFinUso(dttm_fecha_fin_uso) &&
            npeticion.SetObservaciones(observaciones) &&
            npeticion.SetFechaPeticion(dttm_fecha_peticion) &&
            npeticion.SetUnidadGestion(idUnidadGestion));
            if (ret)
            {
                _logger.Info("Manda grabar la peticion");
                // Runs only when all setters passed. Its own result decides between returning the
                // object and returning the error.
                ret = npeticion.SavePeticion();
                if (ret)
                {
                    _logger.Info("Peticion bien grabada");
                    return npeticion;
                }
            }
            _logger.Error("No llega a hacer la peticion");
            // Reached both when a setter rejected a value and when the save failed, so the same
            // log line and GetError path cover both cases.
            return npeticion.GetError();
        }

        /// <summary>
        /// Returns the bool from Peticion.SaveUsoPorPeticion directly. The boolean from
        /// LoadPeticion is not consulted, so the save is attempted even when the load reports
        /// false.
        /// </summary>
        [SoapMethod(SoapAction = "uri:PeticionManager/SaveUsoPorPeticion")]
        public bool SaveUsoPorPeticion(int diasUso, double horasUso, double consumoTotal, int idUso, int idPeticion, int numTransaccion)
        {
            Peticion lpeticion = new Peticion();
            // The transaction number is set before loading, and the usage row is written through
            // that same object afterwards.
            lpeticion.SetNumTransaccion(numTransaccion);
            lpeticion.LoadPeticion(idPeticion);
            return lpeticion.SaveUsoPorPeticion(diasUso, horasUso, consumoTotal, idUso, idPeticion);
        }

        /// <summary>
        /// Same load-then-delegate sequence as SaveUsoPorPeticion, but it returns whatever
        /// Peticion.UpdateUsoPorPeticion gives back, typed as Object.
        /// </summary>
        [SoapMethod(SoapAction = "uri:PeticionManager/UpdateUsoPorPeticion")]
        public Object UpdateUsoPorPeticion(int idRelPeticionUso, int diasUso, double horasUso, double consumoTotal, int idUso, int idPeticion, int numTransaccion)
        {
            Peticion lpeticion = new Peticion();
            lpeticion.SetNumTransaccion(numTransaccion);
            lpeticion.LoadPeticion(idPeticion);
            return lpeticion.UpdateUsoPorPeticion(idRelPeticionUso, diasUso, horasUso, consumoTotal, idUso, idPeticion);
        }

        /// <summary>
        /// Updates a request's usage row while keeping the rows' consumption in line with the
        /// request total. If the requested consumption reaches or passes the remaining balance, or
        /// falls short of it by no more than 0.1, the remaining balance is stored instead. The
        /// result is ComprobarConsumoUsosPorPeticion's verdict, not the update's own result.
        /// </summary>
        [SoapMethod(SoapAction = "uri:PeticionManager/UpdateUltimoUsoPorPeticion")]
        public bool UpdateUltimoUsoPorPeticion(int idRelPeticionUso, int diasUso, double horasUso, double consumoTotal, int idUso, int idPeticion, int numTransaccion)
        {
            Peticion lpeticion = new Peticion();
            lpeticion.SetNumTransaccion(numTransaccion);
            lpeticion.LoadPeticion(idPeticion);
            double dbl_ConsumoTotal = consumoTotal;
            // The sum takes in this use's stored consumption, which the update replaces.
            RelPeticionUso relPeticionUso = new RelPeticionUso();
            relPeticionUso.LoadRelPeticionUso(idRelPeticionUso);

            // Remaining balance for this row is the request total, minus what
            // CalcularConsumoUsosPorPeticion returns, plus this row's stored value. Example: a
            // total of 100, a returned sum of 70 and a stored 30 give 100 - 70 + 30 = 60.
            // GetValueOrDefault turns a null stored value into 0.
            double dblConsumo = (double)lpeticion.GetConsumoTotal() - lpeticion.CalcularConsumoUsosPorPeticion(idPeticion) + relPeticionUso.GetConsumoTotal().GetValueOrDefault();
            double dblConsumo2 = dblConsumo - consumoTotal;

            // Continuing with a balance of 60: a request of 59.95 leaves 0.05, which is at most
            // 0.1, so 60 is stored. A request of 80 leaves -20, so 60 is stored as well. A request
            // of 50 leaves 10, so 50 is kept unchanged.
            if (dblConsumo2 <= 0.1)
            {
                dbl_ConsumoTotal = dblConsumo;
            }


            // The value written is either the caller's consumption or the snapped balance chosen
            // above. This call's return value is discarded.
            lpeticion.UpdateUsoPorPeticion(idRelPeticionUso, diasUso, horasUso, dbl_ConsumoTotal, idUso, idPeticion);

            // The caller learns only whether the check over the request's usage rows passes after
            // the write.
            return lpeticion.ComprobarConsumoUsosPorPeticion(idPeticion);
        }

        /// <summary>
        /// Variant for inserting the last usage row of a request. There is no stored value to add
        /// back here, because the row does not exist yet.
        /// </summary>
        [SoapMethod(SoapAction = "uri:PeticionManager/SaveUltimoUsoPorPeticion")]
        public bool SaveUltimoUsoPorPeticion(int diasUso, double horasUso, double consumoTotal, int idUso, int idPeticion, int numTransaccion)
        {
            Peticion lpeticion = new Peticion();
            lpeticion.SetNumTransaccion(numTransaccion);
            lpeticion.LoadPeticion(idPeticion);
            double dbl_ConsumoTotal = consumoTotal;
            // Example: a total of 100 and a value of 70 from CalcularConsumoUsosPorPeticion leave
            // 30. A request of 29.95 (difference 0.05) or of 40 (difference -10) stores 30, while
            // a request of 20 stores 20.
            double dblConsumo = (double)lpeticion.GetConsumoTotal() - lpeticion.CalcularConsumoUsosPorPeticion(idPeticion);
            double dblConsumo2 = dblConsumo - consumoTotal;

            if (dblConsumo2 <= 0.1)
            {
                dbl_ConsumoTotal = dblConsumo;
            }

            // The result of the insert is not used; the method's answer comes from
            // ComprobarConsumoUsosPorPeticion below.
            lpeticion.SaveUsoPorPeticion(diasUso, horasUso, dbl_ConsumoTotal, idUso, idPeticion);

            return lpeticion.ComprobarConsumoUsosPorPeticion(idPeticion);
        }

        /// <summary>
        /// Mirrors SavePeticion, but SetId(id) runs first and can stop the chain on its own. The
        /// result still comes from SavePeticion, with the same Peticion-or-GetError return.
        /// </summary>
        [SoapMethod(SoapAction = "uri:PeticionManager/UpdatePeticion")]
        public Object UpdatePeticion(int id, double caudal, int consumoTotal, string horaInicioUso, string horaFinUso, string fechaInicioUso, string fechaFinUso, string observaciones, string fechaPeticion, int idUnidadGestion)
        {

            Peticion upeticion = new Peticion();
            
            IFormatProvider _culture = new CultureInfo("es-ES", true);
            DateTime dttm_hora_inicio_uso = DateTime.Parse(horaInicioUso, _culture, DateTimeStyles.NoCurrentDateDefault);
            DateTime dttm_hora_fin_uso = DateTime.Parse(horaFinUso, _culture, DateTimeStyles.NoCurrentDateDefault);
            DateTime dttm_fecha_fin_uso = DateTime.Parse(fechaFinUso, _culture, DateTimeStyles.NoCurrentDateDefault);
            DateTime dttm_fecha_inicio_uso = DateTime.Parse(fechaInicioUso, _culture, DateTimeStyles.NoCurrentDateDefault);
            DateTime dttm_fecha_peticion = DateTime.Parse(fechaPeticion, _culture, DateTimeStyles.NoCurrentDateDefault);

            // SetId comes first in the chain, so if it returns false no other field is set and the
            // method falls through to GetError.
            bool ret = (upeticion.SetId(id) &&
                upeticion.SetCaudal(caudal) &&
                upeticion.SetConsumoTotal(consumoTotal) &&
                upeticion.SetHoraInicioUso(dttm_hora_inicio_uso) &&
                upeticion.SetHoraFinUso(dttm_hora_fin_uso) &&
                upeticion.SetFechaInicioUso(dttm_fecha_inicio_uso) &&
                upeticion.SetFechaFinUso(dttm_fecha_fin_uso) &&
                upeticion.SetFechaFinUso(dttm_fecha_fin_uso) &&
                upeticion.SetObservaciones(observaciones) &&
                upeticion.SetFechaPeticion(dttm_fecha_peticion) &&
                upeticion.SetUnidadGestion(idUnidadGestion));

            if (ret)
            {
                ret = upeticion.SavePeticion();

                if (ret)
                {
                    return upeticion;
                }
            }

            return upeticion.GetError();
        }

        /// <summary>
        /// Deletion is attempted only for a request that LoadPeticion reports as found. Otherwise
        /// false is returned without any delete call.
        /// </summary>
        [SoapMethod(SoapAction = "uri:PeticionManager/DeletePeticion")]
        public bool DeletePeticion(int id)
        {
            Peticion dpeticion = new Peticion();
            if (dpeticion.LoadPeticion(id))
            {
                return dpeticion.DeletePeticion();
            }
            return false;
        }

        /// <summary>
        /// Loads the request and then commits the work recorded under numTransaccion; the bool
        /// comes from Peticion.EjecutaTransaccion.
        /// </summary>
        [SoapMethod(SoapAction = "uri:PeticionManager/EjecutaTransaccion")]
        public bool EjecutaTransaccion(int idPeticion, int numTransaccion)
        {
            Peticion lpeticion = new Peticion();
            lpeticion.LoadPeticion(idPeticion);
            return lpeticion.EjecutaTransaccion(numTransaccion);
        }

        /// <summary>
        /// Counterpart of EjecutaTransaccion, returning the bool from Peticion.CancelaTransaccion
        /// for the same transaction number.
        /// </summary>
        [SoapMethod(SoapAction = "uri:PeticionManager/CancelaTransaccion")]
        public bool CancelaTransaccion(int idPeticion, int numTransaccion)
        {
            Peticion lpeticion = new Peticion();
            lpeticion.LoadPeticion(idPeticion);
            return lpeticion.CancelaTransaccion(numTransaccion);
        }

        /// <summary>
        /// Order matters here: the request is loaded, then its usage rows are loaded, and only then
        /// can GetUsosPorPeticion return them.
        /// </summary>
        [SoapMethod(SoapAction = "uri:PeticionManager/GetUsosPorPeticion")]
        public RelPeticionUso[] GetUsosPorPeticion(int id)
        {
            Peticion lpeticion = new Peticion();
            lpeticion.LoadPeticion(id);
            lpeticion.LoadUsosPorPeticion();
            return lpeticion.GetUsosPorPeticion();
        }

        /// <summary>
        /// Lists requests using the caller's raw where text. An empty string skips SetWhere
        /// entirely, and a null string throws NullReferenceException at the Length check.
        /// </summary>
        [SoapMethod(SoapAction = "uri:PeticionManager/GetLista")]
        public Peticion[] GetLista(string where)
        {
            ListaPeticiones lpeticion = new ListaPeticiones();
            if (where.Length > 0)
            {
                lpeticion.SetWhere(where);
            }
            lpeticion.EjecutaSelect();
            Peticion[] aux = lpeticion.LoadPeticion();
            return aux;
        }

        /// <summary>
        /// Builds a filtered request query from optional string filters; an empty string means "no
        /// filter" for that criterion. Each fragment starts with " AND" because it is appended
        /// after the concesion exclusion, which is always present.
        /// </summary>
        [SoapMethod(SoapAction = "uri:PeticionManager/GetListaByParameters")]
        public Peticion[] GetListaByParameters(string tipo_usuario, string id_usuario, string id_ug, string id_linea, string id_municipio, string id_parcela, string id_uso, string tipo_fecha, string fecha)
        {
            string sql_where = "";
            string sql_where_ug = "";
            string sql_where_linea = "";
            string sql_where_fecha = "";
            string sql_from = "";
            string sql_from2 = "";
            // en-GB also reads dates day before month, but it applies only to the fecha filter
            // further down.
            IFormatProvider _culture = new CultureInfo("en-GB", true);            
            // A user filter joins uso and rel_peticion_uso, then compares the id against one of
            // three user columns chosen by tipo_usuario.
            if (id_usuario.Length > 0)
            {
                sql_from2 = ", uso, rel_peticion_uso";
                sql_where = " AND rel_peticion_uso.id_peticion = peticion.id AND rel_peticion_uso.id_uso = uso.id AND ";
                // Any tipo_usuario other than the two literals, including an empty string, falls
                // through to uso.id_usuario_gastos.
                if (tipo_usuario == "usuario_arrendatario")
                {
                    sql_where += "uso.id_usuario_arrendatario = " + ValidarId(id_usuario);
                }
                else if (tipo_usuario == "usuario_agua")
                {
                    sql_where += "uso.id_usuario_agua = " + ValidarId(id_usuario);
                }
                else
                {
                    sql_where += "uso.id_usuario_gastos = " + ValidarId(id_usuario);
                }
            }

            // The management unit is compared directly on peticion, so no extra table joins are
            // needed.
            if (id_ug.Length > 0)
            {
                sql_where_ug = " AND peticion.id_unidad_gestion = " + ValidarId(id_ug);
            }
            if (id_linea.Length > 0)
            {
                //si no lo utilizamos antes utilizamos este from
                if (sql_where.Length == 0)
                {
                    // Adds the uso joins only when the user filter did not already add them.
                    // Example: an empty id_usuario with id_linea "3" gives FROM "peticion, uso,
                    // rel_peticion_uso, rel_hidrante_parcela, ...".
                    sql_from2 = ", uso, rel_peticion_uso";
                    sql_where_linea = " AND rel_peticion_uso.id_peticion = peticion.id AND rel_peticion_uso.id_uso = uso.id";
                }

                // Appended with += so it extends whichever uso join the user filter or the branch
                // above put in place.
                sql_from2 += ", rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica";
                sql_where_linea += " AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante AND punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante AND "
                   + " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_linea.id = secundario_toma.id_secundario_linea AND "
                   + " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND linea_hidraulica.id = " + ValidarId(id_linea);
            }
            // tipo_fecha "fecha_peticion" filters on fecha_peticion; any other non-empty value
            // filters on fecha_inicio_uso. The fecha string is parsed only when tipo_fecha is
            // non-empty.
            if (tipo_fecha.Length > 0)
            {
                DateTime dttm_fecha = DateTime.Parse(fecha, _culture, DateTimeStyles.NoCurrentDateDefault);
                if (tipo_fecha == "fecha_peticion")
                {
                    sql_where_fecha = " AND peticion.fecha_peticion = " + Utilidades.DateTimeToDB(dttm_fecha);
                }
                else
                {
                    sql_where_fecha = " AND peticion.fecha_inicio_uso = " + Utilidades.DateTimeToDB(dttm_fecha);
                }
            }
            //modificada para que no coja las peticiones que están asociadas a una concesion
            string sql_not_in = " peticion.id not in (Select id_peticion FROM concesion)";
            string sql_from1 = "peticion";
            // Order is fixed: the concesion exclusion leads, and each optional fragment carries
            // its own leading " AND". With no filters at all, the WHERE is just the exclusion.
            string sql_where2 = sql_not_in + sql_where + sql_where_ug + sql_where_linea + sql_where_fecha;
            // sql_from is never assigned in this method, so it adds nothing to the FROM text.
            string sql_from3 = sql_from1 + sql_from2 + sql_from;
            ListaPeticiones lpeticion = new ListaPeticiones();
            // The FROM text goes through SetFrom, with empty strings for its second and third
            // arguments. EjecutaSelect must run before LoadPeticion reads the rows into Peticion
            // objects.
            lpeticion.SetFrom(sql_from3, "", "");
            lpeticion.SetWhere(sql_where2);
            lpeticion.EjecutaSelect();
            Peticion[] aux = lpeticion.LoadPeticion();
            return aux;
        }

        /// <summary>
        /// Same filters as GetListaByParameters, but it returns raw rows from a DISTINCT select.
        /// The rows include the hydraulic line name, the hydrant name and, when no user id is
        /// given, the user column chosen by tipo_usuario.
        /// </summary>
        [SoapMethod(SoapAction = "uri:PeticionManager/GetListaByParameters")]
        public Object GetListaByParameters2(string tipo_usuario, string id_usuario, string id_ug, string id_linea, string id_municipio, string id_parcela, string id_uso, string tipo_fecha, string fecha)
        {
            string sql_where = "";
            string sql_where_ug = "";
            string sql_where_linea = "";
            string sql_where_fecha = "";
            string sql_from = "";
            string sql_from2 = "";
            string sql_select = "";
            CapaNegocioBase lpeticion = new CapaNegocioBase();
            IFormatProvider _culture = new CultureInfo("en-GB", true);
            // Unlike the first variant, both branches join uso and rel_peticion_uso, so sql_where
            // is never empty when the line filter is reached.
            if (id_usuario.Length > 0)
            {
                sql_from2 = ", uso, rel_peticion_uso";
                sql_where = " AND rel_peticion_uso.id_peticion = peticion.id AND rel_peticion_uso.id_uso = uso.id AND ";
                if (tipo_usuario == "usuario_arrendatario")
                {
                    sql_where += "uso.id_usuario_arrendatario = " + ValidarId(id_usuario);
                }
                else if (tipo_usuario == "usuario_agua")
                {
                    sql_where += "uso.id_usuario_agua = " + ValidarId(id_usuario);
                }
                else
                {
                    sql_where += "uso.id_usuario_gastos = " + ValidarId(id_usuario);
                }
            }
            else
            {
                // Without a user id, the rows are not filtered by user; instead the matching user
                // id column is added to the select list.
                sql_from2 = ", uso, rel_peticion_uso";
                sql_where = " AND rel_peticion_uso.id_peticion = peticion.id AND rel_peticion_uso.id_uso = uso.id";
                if (tipo_usuario == "usuario_agua")
                {
                    sql_select = " ,uso.id_usuario_agua ";
                }
                else if (tipo_usuario == "usuario_arrendatario")
                {
                    sql_select = " ,uso.id_usuario_arrendatario ";
                }
                else
                {
                    sql_select = " ,uso.id_usuario_gastos ";
                }
            }

            if (id_ug.Length > 0)
            {
                sql_where_ug = " AND peticion.id_unidad_gestion = " + ValidarId(id_ug);
            }
            // With no line id, the hydrant-to-line join chain is still added, but no particular
            // line is required. This keeps linea_hidraulica.nombre and punto_hidrante.nombre
            // available to the select below.
            if (id_linea.Length > 0)
            {
                //si no lo utilizamos antes utilizamos este from
                if (sql_where.Length == 0)
                {
                    sql_from2 = ", uso, rel_peticion_uso";
                    sql_where_linea = " AND rel_peticion_uso.id_peticion = peticion.id AND rel_peticion_uso.id_uso = uso.id";
                }

                sql_from2 += ", rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica";
                sql_where_linea += " AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante AND punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante AND "
                   + " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_linea.id = secundario_toma.id_secundario_linea AND "
                   + " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND linea_hidraulica.id = " + ValidarId(id_linea);
            }
            else
            {
                //metemos punto hidrante para poder escoger de la lista de lineas
                sql_from2 += ", rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica ";
                sql_where_linea = " and rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante and punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante " +
                    " and secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma " +
                    " and secundario_linea.id = secundario_toma.id_secundario_linea " +
                    " and secundario_linea.id_linea_hidraulica = linea_hidraulica.id ";
            }
            if (tipo_fecha.Length > 0)
            {
                DateTime dttm_fecha = DateTime.Parse(fecha, _culture, DateTimeStyles.NoCurrentDateDefault);
                if (tipo_fecha == "fecha_peticion")
                {
                    sql_where_fecha = " AND peticion.fecha_peticion = " + Utilidades.DateTimeToDB(dttm_fecha);
                }
                else
                {
                    sql_where_fecha = " AND peticion.fecha_inicio_uso = " + Utilidades.DateTimeToDB(dttm_fecha);
                }
            }
            //modificada para que no coja las peticiones que están asociadas a una concesion
            string sql_not_in = " peticion.id not in (Select id_peticion FROM concesion)";
            string sql_from1 = "peticion";
            string sql_where2 = sql_not_in + sql_where + sql_where_ug + sql_where_linea + sql_where_fecha;
            string sql_from3 = sql_from1 + sql_from2 + sql_from;
            // DISTINCT collapses repeated combinations that the joins through uso can produce. The
            // hydrant name is aliased so it does not clash with linea_hidraulica.nombre.
            string sql_select2 = "distinct peticion.id, peticion.fecha_inicio_uso, peticion.hora_inicio_uso, peticion.fecha_fin_uso, " +
                " peticion.hora_fin_uso, peticion.caudal, peticion.id_unidad_gestion, linea_hidraulica.nombre, " +
                " punto_hidrante.nombre as punto_hidrante_nombre ";
            sql_select2 = sql_select2 + sql_select;
            // The select, from and where texts are set on the shared database helper before
            // EjecutaSelect runs them.
            lpeticion.database.SetSelect(sql_select2);
            lpeticion.database.SetFrom(sql_from3, "", "");
            lpeticion.database.SetWhere(sql_where2);
            // The ArrayList is returned as produced by EjecutaSelect, typed as Object.
            ArrayList al_lista = lpeticion.database.EjecutaSelect();
            return al_lista;
        }

        /// <summary>
        /// Returns the distinct water users, as id plus one display name, for the usage rows linked
        /// to a request.
        /// </summary>
        [SoapMethod(SoapAction = "uri:PeticionManager/GetUsuarioByPeticion")]
        public Object GetUsuarioByPeticion(int idPeticion)
        {
            CapaNegocioBase KObjeto = new CapaNegocioBase();
            // || is SQL string concatenation, joining nombre and both apellidos with single spaces
            // into one column aliased usuario.
            KObjeto.database.SetSelect("distinct uso.id_usuario_agua, usuario.nombre || ' ' || usuario.apellido1 || ' ' || usuario.apellido2 as usuario");
            string sql_from = "peticion, rel_peticion_uso, uso, usuario";
            KObjeto.database.SetFrom(sql_from, "", "");
            // idPeticion is an int, so its ToString text is appended without passing through
            // ValidarId.
            string sql_where = "peticion.id = rel_peticion_uso.id_peticion and rel_peticion_uso.id_uso = uso.id and uso.id_usuario_agua = usuario.id and peticion.id = " + idPeticion;
            KObjeto.database.SetWhere(sql_where);
            ArrayList al_lista = KObjeto.database.EjecutaSelect();
            return al_lista;
        }

        /// <summary>
        /// Copies an existing request under new usage dates and today's request date, then saves
        /// the copy and returns it, or the GetError value.
        /// </summary>
        [SoapMethod(SoapAction = "uri:PeticionManager/RepetirPeticion")]
        public Object RepetirPeticion(int idPeticion, string fechaInicioUso, string fechaFinUso, int estadoObservaciones)
        {
            Peticion lpeticion = new Peticion();
            IFormatProvider _culture = new CultureInfo("es-ES", true);
            // Both dates are parsed before the load, so a malformed date throws before any
            // database work happens.
            DateTime dttm_fecha_fin_uso_aux = DateTime.Parse(fechaFinUso, _culture, DateTimeStyles.NoCurrentDateDefault);
            DateTime dttm_fecha_inicio_uso_aux = DateTime.Parse(fechaInicioUso, _culture, DateTimeStyles.NoCurrentDateDefault);
            bool ret = lpeticion.LoadPeticion(idPeticion);
            if (ret)
            {
                // The id is cleared before SavePeticion, so the copy is saved without the source
                // request's id.
                lpeticion.SetId(null);
                lpeticion.SetFechaInicioUso(dttm_fecha_inicio_uso_aux);
                lpeticion.SetFechaFinUso(dttm_fecha_fin_uso_aux);
                lpeticion.SetFechaPeticion(DateTime.Today);
                // estadoObservaciones 0 empties the observations; any other value keeps the ones
                // that were loaded.
                ret = !(estadoObservaciones == 0);
                if (ret == false)
                {
                    lpeticion.SetObservaciones("");
                }
                ret = lpeticion.SavePeticion();
                if (ret)
                {
                    return lpeticion;
                }
            }
            return lpeticion.GetError();
        }

        [SoapMethod(SoapAction = "uri:PeticionManager/RepetirUsosPeticion")]
        public Object RepetirUsosPeticion(int idPeticion, int numTransaccion, int idPeticionNueva)
        {
            // Nullable locals receive each row's values. The last row's values are cast to
            // non-nullable types, which throws InvalidOperationException if one of them is null.
            int? diasUso = 0;
            double? horasUso = 0;
            double? consumoTotal = 0;
            int? idUso = 0;
            Peticion lpeticion = new Peticion();
            bool ret = lpeticion.LoadPeticion(idPeticion);
            if (ret)
            {
                ret = lpeticion.LoadUsosPorPeticion();
                if (ret)
                {
                    RelPeticionUso[] lrelpeticionuso = lpeticion.GetUsosPorPeticion();
                    // Copies each usage row of idPeticion to idPeticionNueva through the source
                    // request's object. An empty list skips the loop and still returns true.
                    for (int i = 0; i < lrelpeticionuso.Length; i++)
                    {
                        diasUso = lrelpeticionuso[i].GetDiasUso();
                        horasUso = lrelpeticionuso[i].GetHorasUso();
                        consumoTotal = lrelpeticionuso[i].GetConsumoTotal();
                        idUso = lrelpeticionuso[i].GetUso().GetId();
                        // ret is reused as an "is last row" flag, so only the final row goes
                        // through the balance-snapping path.
                        ret = (i == lrelpeticionuso.Length - 1);
                        if (ret)
                        {
                            // Runs in a separate Peticion loaded with idPeticionNueva, so the last
                            // row is adjusted against the new request's total. Its check result is
                            // discarded.
                            SaveUltimoUsoPorPeticion((int)diasUso, (double)horasUso, (double)consumoTotal, (int)idUso, idPeticionNueva, numTransaccion);
                        }
                        else
                        {
                            lpeticion.SetNumTransaccion(numTransaccion);
                            // Earlier rows keep their original consumption values. The transaction
                            // number is set again before each save on the source object.
                            lpeticion.SaveUsoPorPeticion(diasUso, horasUso, consumoTotal, idUso, idPeticionNueva);
                        }
                    }
                    // Boxed true is returned after the loop whatever the individual saves
                    // reported. GetError is returned only when the load or the usage-row load
                    // fails.
                    return true;
                }
            }
            return lpeticion.GetError();
        }

        /// <summary>
        /// Delegates entirely to Peticion.CalcularFechas and returns its result as Object.
        /// </summary>
        [SoapMethod(SoapAction = "uri:PeticionManager/CalcularFechas")]
        public Object CalcularFechas(string fechaIniDes, string fechaFinDes, double dias)
        {
            Peticion lpeticion = new Peticion();
            return lpeticion.CalcularFechas(fechaIniDes, fechaFinDes, dias);
        }

        //calcula la fecha fin
        [SoapMethod(SoapAction = "uri:PeticionManager/CalcularFechaFin")]
        public string CalcularFechaFin(string fechaInicioDes, string fechaFinDes, string fechaInicioUso, string fechaFinUso)
        {
            TimeSpan duracion;
            IFormatProvider _culture = new CultureInfo("es-ES", true);
            DateTime fecha_inicio_des = DateTime.Parse(fechaInicioDes, _culture, DateTimeStyles.NoCurrentDateDefault);
            DateTime fecha_fin_des = DateTime.Parse(fechaFinDes, _culture, DateTimeStyles.NoCurrentDateDefault);
            DateTime fecha_inicio_uso = DateTime.Parse(fechaInicioUso, _culture, DateTimeStyles.NoCurrentDateDefault);
            DateTime fecha_fin_uso = DateTime.Parse(fechaFinUso, _culture, DateTimeStyles.NoCurrentDateDefault);

            // Shifts fechaInicioDes by the length of the usage span. Example: a usage span of
            // three days added to fechaInicioDes gives the date three days later. fechaFinDes is
            // parsed but does not affect the result.
            duracion = fecha_fin_uso.Subtract(fecha_inicio_uso);
            fecha_inicio_des = fecha_inicio_des.Add(duracion);

            // ToShortDateString formats with the thread's current culture, not the es-ES culture
            // used for parsing.
            return fecha_inicio_des.ToShortDateString();

        }

        /// <summary>
        /// Adds dias to the parsed date; negative values move backward. A result outside DateTime's
        /// range throws ArgumentOutOfRangeException.
        /// </summary>
        [SoapMethod(SoapAction = "uri:PeticionManager/CalcularNuevaFecha")]
        public string CalcularNuevaFecha(string fecha, int dias)
        {
            IFormatProvider _culture = new CultureInfo("es-ES", true);
            DateTime fechaAux = DateTime.Parse(fecha, _culture, DateTimeStyles.NoCurrentDateDefault);
            fechaAux = fechaAux.AddDays(dias);
            return fechaAux.ToShortDateString();
        }

        /// <summary>
        /// Walks every day from fechaInicioDes through fechaFinDes inclusive and collects the dates
        /// whose weekday matches one of the codes in dias.
        /// </summary>
        [SoapMethod(SoapAction = "uri:PeticionManager/CalcularFechasDiasSemana")]
        public string CalcularFechasDiasSemana(string[] dias, string fechaInicioDes, string fechaFinDes)
        {
            IFormatProvider _culture = new CultureInfo("es-ES", true);
            DateTime fecha_inicio = DateTime.Parse(fechaInicioDes, _culture, DateTimeStyles.NoCurrentDateDefault);
            DateTime fecha_fin = DateTime.Parse(fechaFinDes, _culture, DateTimeStyles.NoCurrentDateDefault);
            string aux = "";
            // If the start date is after the end date, the loop never runs and an empty string is
            // returned.
            while (fecha_inicio <= fecha_fin)
            {
                for (int i = 0; i < dias.Length; i++)
                {
                    // The codes are case-sensitive single letters: L Monday, M Tuesday, X
                    // Wednesday, J Thursday, V Friday, S Saturday, D Sunday; unknown codes match
                    // nothing. A repeated code appends the same date twice.
                    if ((dias[i] == "L") && (fecha_inicio.DayOfWeek == DayOfWeek.Monday))
                    {
                        aux = aux + fecha_inicio.ToShortDateString() + ",";
                    }
                    else if ((dias[i] == "M") && (fecha_inicio.DayOfWeek == DayOfWeek.Tuesday))
                    {
                        aux = aux + fecha_inicio.ToShortDateString() + ",";
                    }
                    else if ((dias[i] == "X") && (fecha_inicio.DayOfWeek == DayOfWeek.Wednesday))
                    {
                        aux = aux + fecha_inicio.ToShortDateString() + ",";
                    }
                    else if ((dias[i] == "J") && (fecha_inicio.DayOfWeek == DayOfWeek.Thursday))
                    {
                        aux = aux + fecha_inicio.ToShortDateString() + ",";
                    }
                    else if ((dias[i] == "V") && (fecha_inicio.DayOfWeek == DayOfWeek.Friday))
                    {
                        aux = aux + fecha_inicio.ToShortDateString() + ",";
                    }
                    else if ((dias[i] == "S") && (fecha_inicio.DayOfWeek == DayOfWeek.Saturday))
                    {
                        aux = aux + fecha_inicio.ToShortDateString() + ",";
                    }
                    else if ((dias[i] == "D") && (fecha_inicio.DayOfWeek == DayOfWeek.Sunday))
                    {
                        aux = aux + fecha_inicio.ToShortDateString() + ",";
                    }
                }
                fecha_inicio = fecha_inicio.AddDays(1);
            }
            // Each date is followed by a comma, including the last one. For example, {"L","V"}
            // over one Monday-to-Sunday week gives the Monday, a comma, the Friday and a trailing
            // comma.
            return aux;
        }

        //este metodo es para probar un arrayOFstrings y que nos pasen la peticiones seleccionadas

        [SoapMethod(SoapAction = "uri:PeticionManager/PruebaArray")]
        public int PruebaArray(string[] mis_peticiones)
        {
            // Echoes the array's element count back to the caller; a null array throws
            // NullReferenceException.
            return mis_peticiones.Length;
        }

        //comprueba que el identificador es un número entero antes de usarlo en la consulta
        private static string ValidarId(string valor)
        {
            // Accepts optional surrounding spaces and a leading sign, then re-emits the canonical
            // number, so " +007 " becomes "7". Non-numeric text throws FormatException, text
            // beyond long's range throws OverflowException, and null throws NullReferenceException
            // at Trim. Any of these aborts the query build.
            return long.Parse(valor.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
    }
}
