/*
 * Computes irrigation water requests for a concession and spreads them over days, keyed by intake
 * code, running every query through the database member. RealizarPeticionToma reads the
 * concession's uses and maps each to an intake key. General uses climb the line graph to a root
 * line; urban uses read their own table. It sums consumption per key and hands each sum to
 * RepartirPeticionToma, which divides it by the countable service hours from calcularHorasRiego
 * and adds, subtracts or inserts one request row per day. FueraDePlazo and the two deadline
 * methods derive cut-off dates from zone settings and the current clock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using log4net;

namespace QUAVALIO
{
    /// <summary>
    /// Each query calls SetSelect, SetFrom and SetWhere on the database member and then
    /// EjecutaSelect, which yields rows as Hashtables indexed by column name or alias. The same
    /// member serves every query, so each one sets all three parts afresh before executing.
    /// </summary>
    public class CadorUtilidades: CapaNegocioBase
    {
        /// <summary>
        /// Cache of the first propiedades_soster row, filled on first use by GetHoraLimite or
        /// GetDiasEntrega; an empty table means it has not been loaded.
        /// </summary>
        private Hashtable propiedades = new Hashtable();

        /// <summary>
        /// Reads all columns of propiedades_soster for rows with numComunidad &gt;= 0 and returns
        /// the first row, or an empty table when none match, so callers can test Count instead of
        /// null.
        /// </summary>
        private Hashtable GetPropiedades()
        {
            ArrayList datos = new ArrayList();
            // A local with the field's name; this method never writes the cache itself, the
            // callers assign its result.
            Hashtable propiedades = new Hashtable();

            database.SetSelect("*");
            database.SetFrom("propiedades_soster", "", "");
            database.SetWhere("numComunidad >= 0");

            datos = database.EjecutaSelect();
            if (datos.Count > 0)
            {
                // Only the first row is kept, even if several match.
                propiedades = (Hashtable)datos[0];
            }

            return propiedades;
        }

        /// <summary>
        /// Returns the hora_limite column of the cached settings row as a DateTime, or null when no
        /// settings row exists.
        /// </summary>
        public DateTime? GetHoraLimite()
        {
            // Loads the cache only while it is empty; if the table has no matching row it stays
            // empty and the query runs again on every call.
            if (propiedades.Count == 0)
                propiedades = this.GetPropiedades();

            if (propiedades.Count > 0)
            {
                DateTime hora;

                // The value is parsed from its string form. DateTime.Parse throws FormatException
                // on unreadable text and gives today's date to a time-only text. A missing column
                // makes the indexer return null, and ToString then throws.
                hora = DateTime.Parse(propiedades["hora_limite"].ToString());
                return hora;
            }
            return null;
        }

        /// <summary>
        /// Returns dias_entrega from the cached settings row as an int, or null when no settings
        /// row exists; it shares the cache and loading rule of GetHoraLimite.
        /// </summary>
        public int? GetDiasEntrega()
        {
            if (propiedades.Count == 0)
                propiedades = this.GetPropiedades();

            if (propiedades.Count > 0)
            {
                int dias;

                // Going through the string form means a non-integer text such as a decimal makes
                // Convert.ToInt32 throw FormatException.
                dias = Convert.ToInt32(propiedades["dias_entrega"].ToString());
                return dias;
            }
            return null;
        }

        /// <summary>
        /// Returns false when the concession's start-of-use date is on or after the date of the
        /// earliest request deadline among the intake keys of its uses, and true when it is
        /// earlier. It also returns true when the concession row or its intake keys are missing.
        /// With the earliest deadline on the 9th, a start on the 10th gives false and a start on
        /// the 8th gives true.
        /// </summary>
        public bool FueraDePlazo(int idConcesion)
        {
            ArrayList concesion = new ArrayList();
            DateTime fechaInicioUso;
            // Null until the first key is examined, which lets the first deadline become the
            // current minimum.
            DateTime? horaLimite = null;
            DateTime horaLimitePeticionPeticionToma;
            string where;
            List<String> tomas;

            database.SetSelect("*");
            database.SetFrom("concesion", "", "");
            where = " id = " + idConcesion;
            database.SetWhere(where);

            concesion = database.EjecutaSelect();
            if (concesion.Count > 0)
            {
                Hashtable registro = (Hashtable)concesion[0];
                // Parsed with the current culture; only its date part is used below.
                fechaInicioUso = DateTime.Parse(registro["fecha_inicio_uso"].ToString());
                // Distinct intake keys of all uses of the concession, gathered by
                // GetTomasConcesion.
                tomas = GetTomasConcesion(idConcesion);
                if (tomas.Count > 0)
                {
                    foreach (string toma in tomas) {
                        // Each deadline is computed from the current clock and the key's zone, so
                        // the result depends on when this method runs.
                        horaLimitePeticionPeticionToma = GetDiaYHoraLimitePeticionToma(toma);
                        _logger.Debug("antes comprobar Fuera de Plazo " + horaLimitePeticionPeticionToma.ToString() + "  " +
                            horaLimite.ToString()); 
                        // Keeps the earliest deadline seen; with deadlines on the 12th and 11th
                        // the minimum ends as the 11th.
                        if (horaLimite == null || horaLimitePeticionPeticionToma < horaLimite)
                        {
                            horaLimite = horaLimitePeticionPeticionToma;
                        }
                    }

                    _logger.Debug("se comprueba " + fechaInicioUso.Date.ToString() + " " + horaLimite.Value.Date);
                    // Only date parts are compared, so the deadline's time of day is ignored; a
                    // start on the deadline date itself counts as in time through the equality
                    // test below.
                    if (DateTime.Compare(fechaInicioUso.Date, horaLimite.Value.Date) > 0)
                    {
                        _logger.Debug("No esta fuera de plazo devuelve false");
                        return false;
                    }
                    else
                    {
                        _logger.Debug("se comprueba 2  es la misma fecha");
                        if (DateTime.Compare(fechaInicioUso.Date, horaLimite.Value.Date) == 0)
                        {
                            _logger.Debug("No esta fuera de plazo devuelve false");
                            return false;
                        }
                    }

                    _logger.Debug("Esta fuera de plazo devuelve true");
                    return true;
                }
                else
                {
                    // With no intake keys there is no deadline, and true is returned.
                    return true;
                }

            }
            // A missing concession row also yields true.
            return true;
        }

        /// <summary>
        /// Groups a concession's uses by intake key, summing their total consumption, then spreads
        /// each sum over the usage days through RepartirPeticionToma. sumar chooses whether amounts
        /// are added to or taken from stored request rows. Returns false when the concession has no
        /// uses or when any spreading call returns false, and true otherwise.
        /// </summary>
        public bool RealizarPeticionToma(int idConcesion, bool sumar)
        {
            string where = "";
            string tipoUso = "";
            int idUso = 0;
            double consumo = 0;
            ArrayList datos = new ArrayList();
            bool debiaCrear = true;
            // Keyed by intake key, so uses of different types that map to the same key merge into
            // one Cador.
            Dictionary<string, Cador> listaTomasCalcular = new Dictionary<string,Cador>();
            Cador registroTomaCalcular = null;

            _logger.Info("Entro en RealizarPeticionToma para concesion " + idConcesion);
            // Joins each use of the concession to its type; the alias tipouso is the key read
            // below.
            database.SetSelect("id_uso, consumo_total, uso.tipo as tipouso");
            database.SetFrom("rel_concesion_uso,uso", "", "");
            where = where + "uso.id = rel_concesion_uso.id_uso and id_concesion =" + idConcesion;
            database.SetWhere(where);
            datos = database.EjecutaSelect();

            if (datos.Count > 0)
            {
                _logger.Debug("hay registros de usos para la peticion");
                foreach (Hashtable registro in datos)
                {
                    tipoUso = registro["tipouso"].ToString();
                    // consumo_total goes through its string form into a double, parsed with the
                    // current culture.
                    consumo = Convert.ToDouble(registro["consumo_total"].ToString());
                    idUso = Convert.ToInt32(registro["id_uso"].ToString());

                    _logger.Debug("Recupero el tipo de uso de la peticion " + tipoUso);

                    // Agrícola, Precario, Ganadero and Industrial share the line-graph lookup, and
                    // the type then picks the key column. A type matching neither this list nor
                    // Urbano adds nothing.
                    if (tipoUso.Equals("Agrícola", StringComparison.OrdinalIgnoreCase) ||
                        tipoUso.Equals("Precario", StringComparison.OrdinalIgnoreCase) ||
                        tipoUso.Equals("Ganadero", StringComparison.OrdinalIgnoreCase) ||
                        tipoUso.Equals("Industrial", StringComparison.OrdinalIgnoreCase))
                    {
                        _logger.Debug("Busco la toma administrativa en la linea-hidraulica");
                        // Returns null when the line or intake row is missing; such a use is
                        // skipped.
                        registroTomaCalcular = AnyadeClaveUsoGeneral(idUso, consumo, tipoUso);
                        if (registroTomaCalcular == null)
                            _logger.Info("No se encuentra toma para el uso " + idUso);
                        else if (listaTomasCalcular.ContainsKey(registroTomaCalcular.GetToma()))
                        {
                            // A key already present absorbs this use's consumption: uses of 100
                            // and 50 on the same key leave one entry of 150.
                            Cador petCador = listaTomasCalcular[registroTomaCalcular.GetToma()];
                            petCador.SetCantidadCalculada(petCador.GetCantidadCalculada() + registroTomaCalcular.GetCantidadCalculada());
                            listaTomasCalcular[registroTomaCalcular.GetToma()] = petCador;
                        }
                        else
                        {
                            listaTomasCalcular.Add(registroTomaCalcular.GetToma(), registroTomaCalcular);
                        }
                    }

                    if (tipoUso.Equals("Urbano", StringComparison.OrdinalIgnoreCase))
                    {
                        // Urban uses take their key from uso_urbano and merge by the same rule.
                        registroTomaCalcular = AnyadeClaveUsoUrbano(idUso, consumo);
                        if (listaTomasCalcular.ContainsKey(registroTomaCalcular.GetToma()))
                        {
                            Cador petCador = listaTomasCalcular[registroTomaCalcular.GetToma()];
                            petCador.SetCantidadCalculada(petCador.GetCantidadCalculada() + registroTomaCalcular.GetCantidadCalculada());
                            listaTomasCalcular[registroTomaCalcular.GetToma()] = petCador;
                        }
                        else
                        {
                            listaTomasCalcular.Add(registroTomaCalcular.GetToma(), registroTomaCalcular);
                        }
                    }

                }

                // Starts true and turns false once any intake's call returns false; later intakes
                // are still processed.
                bool debiaCrearConcesion = true;
                foreach (Cador peticionCadorRecorrida in listaTomasCalcular.Values)
                {
                    debiaCrear = RepartirPeticionToma(peticionCadorRecorrida, idConcesion, sumar);
                    if (!debiaCrear)
                        debiaCrearConcesion = false;
                }

                return debiaCrearConcesion;
            }
            else
            {
                _logger.Info("No hay usos para la concesion interrogada " + idConcesion);
                // No uses means no request row is touched.
                return false;
            }
        }

        /// <summary>
        /// Spreads one intake's summed quantity over the days of the concession's usage period and
        /// writes one request per day for petCador's key. The hourly rate is the sum divided by the
        /// countable service hours of the whole period. Each day receives the hours it covers times
        /// that rate, and the last day receives the hours still left. Amounts are added to a stored
        /// row for that key and day, subtracted when sumar is false, or inserted as a new row when
        /// none exists and sumar is true.
        /// </summary>
        private bool RepartirPeticionToma(Cador petCador, int idConcesion, bool sumar)
        {
            ArrayList concesion = new ArrayList();
            DateTime fechaInicioUso, horaInicioUso, fechaFinUso, horaFinUso;
            double cantidadCalculada = 0;
            _logger.Info("Entro en RepartirPeticionToma " + idConcesion);
            _logger.Debug("Recuperar Datos de la Concesion ");
            // Reads the usage start and end dates and hours, each parsed into its own DateTime.
            this.database.SetSelect("consumo_concedido, fecha_inicio_uso,  hora_inicio_uso, fecha_fin_uso, hora_fin_uso, id");
            this.database.SetFrom("concesion", "", "");
            this.database.SetWhere("id = " + idConcesion);
            _logger.Debug("Datos de petCador " + petCador.GetCantidadCalculada() + "--" + petCador.GetTipoUso());
            concesion = this.database.EjecutaSelect();
            // Without the concession row nothing is written and the method still returns true.
            if (concesion.Count > 0)
            {
                Hashtable registro = (Hashtable)concesion[0];
                fechaInicioUso = DateTime.Parse(registro["fecha_inicio_uso"].ToString());
                horaInicioUso = DateTime.Parse(registro["hora_inicio_uso"].ToString());
                fechaFinUso = DateTime.Parse(registro["fecha_fin_uso"].ToString());
                horaFinUso = DateTime.Parse(registro["hora_fin_uso"].ToString());

                _logger.Debug("Recuperadas las fechas de la concesion");
                _logger.Debug("recupero los datos de la unidad de gestion para la toma");
                ArrayList datos = new ArrayList();
                string select, from, where;
                // Finds the management unit serving the concession by joining through line,
                // secondary, hydrant point, parcel and use. The filter is on the concession only,
                // so every intake of one concession gets the same unit; distinct drops repeated
                // rows.
                select = "distinct unidad_gestion.caudal_max, unidad_gestion.hora_comienzo, unidad_gestion.hora_fin,";
                select = select + "unidad_gestion.horas_servicio, unidad_gestion.nombre, unidad_gestion.tipo, unidad_gestion.cupo, unidad_gestion.hora_inicio_che";
                from = "unidad_gestion, linea_hidraulica, secundario_linea, secundario_toma, punto_hidrante, rel_hidrante_parcela, uso, rel_concesion_uso";
                where = "unidad_gestion.id = linea_hidraulica.id_unidad_gestion";
                where = where + " AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica ";
                where = where + " AND secundario_linea.id = secundario_toma.id_secundario_linea";
                where = where + " AND secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma";
                where = where + " AND  rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
                where = where + " AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante";
                where = where + " AND uso.id = rel_concesion_uso.id_uso AND rel_concesion_uso.id_concesion = " + idConcesion;

                this.database.SetSelect(select);
                this.database.SetFrom(from, "", "");
                this.database.SetWhere(where);
                datos = this.database.EjecutaSelect();
                // Without a unit row nothing is written.
                if (datos.Count > 0)
                {
                    bool hayquerestardia = false;
                    bool hayquesumardia = false;
                    int numeroDeDias = 0, diasConRestriccionInicio = 0;
                    bool primeraVuelta = false;
                    // Only the first unit row is used; any other unit reached by the join is
                    // ignored.
                    Hashtable unidad = (Hashtable)datos[0];
                    string tipoUnidad = unidad["tipo"].ToString();
                    // The service window start and end, and hora_inicio_che, which the loop below
                    // uses as the boundary between one counted day and the next.
                    DateTime unidad_hora_inicio = DateTime.Parse(unidad["hora_comienzo"].ToString()),
                        unidad_hora_fin = DateTime.Parse(unidad["hora_fin"].ToString()),
                        unidad_hora_inicio_che = DateTime.Parse(unidad["hora_inicio_che"].ToString());
                    int horas_servicio = Convert.ToInt32(unidad["horas_servicio"].ToString());
                    // Total countable hours of the whole usage, taken from the concession's own
                    // dates before the adjustments below move them; the loop reduces it as hours
                    // are charged.
                    double horasrep = calcularHorasRiego(horas_servicio, unidad_hora_inicio, unidad_hora_fin, fechaInicioUso, horaInicioUso, fechaFinUso, horaFinUso);

                    // For a Dias Completos unit whose start hour equals the usage start, the end
                    // date moves back one day, so usage from the 10th to the 12th counts the 10th
                    // and 11th.
                    if (tipoUnidad.Equals("Dias Completos", StringComparison.OrdinalIgnoreCase))
                    {
                        if (unidad_hora_inicio.TimeOfDay == horaInicioUso.TimeOfDay)
                        {
                            fechaFinUso = fechaFinUso.AddDays(-1);
                            hayquerestardia = true;
                        }
                    }

                    // Otherwise, when usage starts at or after the unit's end hour, the end date
                    // also moves back one day; at most one day is taken off the end.
                    if (!hayquerestardia && (unidad_hora_fin.TimeOfDay <= horaInicioUso.TimeOfDay))
                    {
                        fechaFinUso = fechaFinUso.AddDays(-1);
                    }

                    hayquesumardia = false;
                    // Usage starting before hora_inicio_che is counted from the previous day, so
                    // the start date moves back one. hayquesumardia records this, and later steps
                    // use fechaInicioUso.AddDays(1) to reach the real start date.
                    if (unidad_hora_inicio_che.TimeOfDay > horaInicioUso.TimeOfDay)
                    {
                        fechaInicioUso = fechaInicioUso.AddDays(-1);
                        hayquesumardia = true;
                    }

                    // Days in the loop, counting both ends: after the adjustments, a start on the
                    // 9th and an end on the 11th give 3.
                    numeroDeDias = (fechaFinUso.Date - fechaInicioUso.Date).Days + 1;
                    diasConRestriccionInicio = 1;
                    primeraVuelta = false;

                    // The rate is fixed before the loop from the rounded total: 1234.567 over 48
                    // hours becomes 1234.57 / 48 = 25.7202 per hour. Later writes into petCador do
                    // not change it.
                    double cantidadTotal = Math.Round(petCador.GetCantidadCalculada(), 2);
                    double cantidadPorHora = Math.Round((cantidadTotal / horasrep), 4);
                    // One pass per day from fechaInicioUso; diasConRestriccionInicio counts passes
                    // from 1, and primeraVuelta turns true after the pass for the end date.
                    while (!primeraVuelta)
                    {
                        _logger.Debug("Añadir cantidad para la toma que pasamos por parametro");
                        // When usage does not start at hora_inicio_che, the first day is partial
                        // and gets its own hour count; later days follow the regular rule.
                        if (horaInicioUso.TimeOfDay != unidad_hora_inicio_che.TimeOfDay)
                        {
                            _logger.Debug("hora de confederacion difiere de inicio de uso, caso complicado");
                            if (diasConRestriccionInicio == 1)
                            {
                                _logger.Debug("si es el primer dia");
                                // Start and end share a date after the adjustments, so this single
                                // pass covers the whole usage.
                                if (DateTime.Compare(fechaInicioUso.Date, fechaFinUso.Date) == 0)
                                {
                                    if (horaFinUso.TimeOfDay <= unidad_hora_inicio_che.TimeOfDay)
                                    {
                                        _logger.Debug("empieza mas tarde de la hora de inicio y termina despues de las doce pero antes de la de inicio del dia siguiente");
                                        // The usage runs from its start up to the end hour on the
                                        // next day.
                                        cantidadCalculada = cantidadPorHora * calcularHorasRiego(horas_servicio,
                                            unidad_hora_inicio, unidad_hora_fin,
                                            fechaInicioUso, horaInicioUso,
                                            fechaInicioUso.AddDays(1), horaFinUso);
                                        _logger.Debug("if numero 1 " + cantidadCalculada.ToString());
                                    }
                                    else
                                    {
                                        _logger.Debug("empieza mas tarde de la hora de inicio y termina antes de las doce");
                                        // The end hour lies after hora_inicio_che, so the usage
                                        // ends within its start date.
                                        cantidadCalculada = cantidadPorHora * calcularHorasRiego(horas_servicio,
                                            unidad_hora_inicio, unidad_hora_fin,
                                            fechaInicioUso, horaInicioUso,
                                            fechaInicioUso, horaFinUso);
                                        _logger.Debug("if numero 2 " + cantidadCalculada.ToString());
                                    }
                                }
                                else
                                {
                                    _logger.Debug("empieza antes de la hora de inicio " + hayquesumardia.ToString());
                                    // The start was moved back a day, and AddDays(1) restores the
                                    // real start date. The first day runs from usage start up to
                                    // hora_inicio_che on that date: with 08:00 and a start at
                                    // 06:00, a 24-hour service charges 2 hours.
                                    if (hayquesumardia)
                                    {
                                        _logger.Debug("Se ha restado dia entro en primera opcion ");
                                        _logger.Debug("horas servicio " + horas_servicio.ToString());
                                        _logger.Debug("horainicio unidad " + unidad_hora_inicio.ToString());
                                        _logger.Debug("Horafinunidad" + unidad_hora_fin.ToString());
                                        _logger.Debug("Fecha Inicio Uso " + fechaInicioUso.AddDays(1).ToString());
                                        _logger.Debug("hora inicio uso " + unidad_hora_inicio_che.ToString());
                                        _logger.Debug("fecha Fin " + fechaInicioUso.AddDays(1).ToString());
                                        _logger.Debug("Hora fin " + horaInicioUso.ToString());

                                        cantidadCalculada = cantidadPorHora * calcularHorasRiego(horas_servicio,
                                        unidad_hora_inicio, unidad_hora_fin,
                                        fechaInicioUso.AddDays(1), horaInicioUso,
                                        fechaInicioUso.AddDays(1), unidad_hora_inicio_che);
                                        _logger.Debug("if numero 3 " + cantidadCalculada.ToString());
                                    }
                                    else
                                    {
                                        _logger.Debug("NO restado dia entro en primera opcion ");
                                        _logger.Debug("horas servicio " + horas_servicio.ToString());
                                        _logger.Debug("horainicio unidad " + unidad_hora_inicio.ToString());
                                        _logger.Debug("Horafinunidad" + unidad_hora_fin.ToString());
                                        _logger.Debug("Fecha Inicio Uso " + fechaInicioUso.ToString());
                                        _logger.Debug("hora inicio uso " + unidad_hora_inicio_che.ToString());
                                        _logger.Debug("fecha Fin " + fechaInicioUso.AddDays(1).ToString());
                                        _logger.Debug("Hora fin " + horaInicioUso.ToString());

                                        // Usage starts after hora_inicio_che, so the first day
                                        // runs to hora_inicio_che on the next date: from 14:00 to
                                        // 08:00 next day is 18 hours with a 24-hour service.
                                        cantidadCalculada = cantidadPorHora * calcularHorasRiego(horas_servicio,
                                        unidad_hora_inicio, unidad_hora_fin,
                                        fechaInicioUso, horaInicioUso,
                                        fechaInicioUso.AddDays(1), unidad_hora_inicio_che);
                                        _logger.Debug("if numero 4 " + cantidadCalculada.ToString());
                                    }
                                }
                            }
                            else
                            {
                                _logger.Debug("si es un dia despues del primero repartir normalmente");
                                // Days before the last get a full horas_servicio of hours; the
                                // last gets whatever horasrep still holds.
                                if (diasConRestriccionInicio < numeroDeDias)
                                {
                                    cantidadCalculada = horas_servicio * cantidadPorHora;
                                    _logger.Debug("if numero 5 " + cantidadCalculada.ToString());
                                }
                                else
                                {
                                    cantidadCalculada = horasrep * cantidadPorHora;
                                    _logger.Debug("if numero 6 " + cantidadCalculada.ToString());
                                }
                            }
                        }
                        else
                        {
                            // A start exactly at hora_inicio_che needs no partial day. With total
                            // 960 over 48 hours (rate 20), horas_servicio 24 and two days, day one
                            // gets 24 * 20 = 480 and horasrep drops to 24. Day two then gets the
                            // remaining 24 * 20 = 480.
                            _logger.Debug("si la hora de comienzo de riego es la de inicio de confederacion, caso sencillo");
                            if (diasConRestriccionInicio < numeroDeDias)
                            {
                                _logger.Debug("horas servicio " + horas_servicio.ToString() + " cantidadPorHora " +
                                    cantidadPorHora.ToString() + " cantidad a Añadir " + cantidadCalculada.ToString());
                                cantidadCalculada = horas_servicio * cantidadPorHora;
                            }
                            else
                            {
                                _logger.Debug("horas a repartir " + horas_servicio.ToString() + " cantidadPorHora " +
                                    cantidadPorHora.ToString() + " cantidad a Añadir " + cantidadCalculada.ToString());
                                cantidadCalculada = horasrep * cantidadPorHora;
                            }
                        }

                        _logger.Debug("Se calcula la nueva cantidad que hay que añadir");
                        // petCador is the object held in the caller's dictionary; its amounts and
                        // date are overwritten with this day's rounded quantity, which leaves the
                        // rate fixed before the loop untouched.
                        petCador.SetCantidadPedida(Math.Round(cantidadCalculada, 0));
                        petCador.SetCantidadCalculada(Math.Round(cantidadCalculada, 0));
                        petCador.SetFechaSeQuiere(fechaInicioUso);

                        // A fresh Cador is loaded by intake key and this day's date to find a
                        // stored request row.
                        Cador existeRegistroTomaCalcular = new Cador();
                        if (existeRegistroTomaCalcular.LoadPeticionToma(petCador.GetToma(), petCador.GetFechaSeQuiere()))
                        {
                            // Subtraction is done by negating the day's quantity before adding it
                            // to the stored amounts.
                            if (!sumar)
                                cantidadCalculada *= -1;

                            double cantidadPedidaTomaBD = existeRegistroTomaCalcular.GetCantidadPedida();
                            double cantidadCalculadaTomaBD = existeRegistroTomaCalcular.GetCantidadCalculada();

                            // The stored value and the unrounded day quantity are summed and then
                            // rounded: a stored 300 minus 120.4 gives 179.6, saved as 180.
                            existeRegistroTomaCalcular.SetCantidadPedida(Math.Round(cantidadPedidaTomaBD + cantidadCalculada, 0));
                            existeRegistroTomaCalcular.SetCantidadCalculada(Math.Round(cantidadCalculadaTomaBD + cantidadCalculada, 0));

                            if (existeRegistroTomaCalcular.UpdatePeticionToma())
                                _logger.Debug("cantidad sumada a la toma");
                            else
                                _logger.Debug("Ha fallado la suma a la toma");
                        }
                        else
                        {
                            // A new row is written only when adding. With sumar false and no
                            // stored row, && stops before InsertPeticionToma and nothing is
                            // written.
                            if (sumar && petCador.InsertPeticionToma())
                                _logger.Debug("cantidad añadida a la toma");
                            else
                                _logger.Debug("Ha fallado añadir cantidad a la toma " + sumar.ToString());
                        }

                        // Takes the hours just charged out of horasrep. On a multi-day usage, when
                        // both hours share a date part, day one removes the span its partial
                        // branch charged and later days remove horas_servicio, so the last day
                        // gets the hours left. This test compares whole DateTime values, whereas
                        // the branch choice above compared TimeOfDay.
                        if (horaInicioUso > unidad_hora_inicio_che)
                        {
                            if (diasConRestriccionInicio == 1)
                            {
                                if (DateTime.Compare(fechaInicioUso.Date, fechaFinUso.Date) == 0)
                                {
                                    // si hubo restriccion de un dia anterior y era el mismo dia
                                    horasrep -= calcularHorasRiego(horas_servicio,
                                        unidad_hora_inicio, unidad_hora_fin,
                                        fechaInicioUso, horaInicioUso,
                                        fechaFinUso.AddDays(1), unidad_hora_inicio_che);
                                    _logger.Debug("Resto Horas 1 " + horasrep.ToString());
                                }
                                else
                                {
                                    horasrep -= calcularHorasRiego(horas_servicio,
                                        unidad_hora_inicio, unidad_hora_fin,
                                        fechaInicioUso, horaInicioUso,
                                        fechaInicioUso.AddDays(1), unidad_hora_inicio_che);
                                    _logger.Debug("Resto Horas 2 " + horasrep.ToString());
                                }
                            }
                            else
                            {
                                horasrep -= horas_servicio;
                                _logger.Debug("Resto Horas 3 " + horasrep.ToString());
                            }
                        }
                        else
                        {
                            if (hayquesumardia && diasConRestriccionInicio == 1)
                            {
                                horasrep -= calcularHorasRiego(horas_servicio,
                                unidad_hora_inicio, unidad_hora_fin,
                                fechaInicioUso.AddDays(1), horaInicioUso,
                                fechaInicioUso.AddDays(1), unidad_hora_inicio_che);
                                _logger.Debug("Resto Horas 4 " + horasrep.ToString());
                            }
                            else
                            {
                                horasrep -= horas_servicio;
                                _logger.Debug("Resto Horas 5 " + horasrep.ToString());
                            }
                        }
                        // Advances the pass counter that drives the first-day and last-day choices
                        // above.
                        diasConRestriccionInicio++;

                        // The test follows the day's write, so at least one day is written even
                        // when numeroDeDias is zero or less.
                        if (DateTime.Compare(fechaInicioUso.Date, fechaFinUso.Date) >= 0)//Si son el mismo h/m/s, devuelve 0
                        {
                            primeraVuelta = true;
                        }
                        else
                        {
                            fechaInicioUso = fechaInicioUso.AddDays(1);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Counts irrigation hours from start date and hour to end date and hour, rounded to two
        /// decimals. Below 24 service hours only hours inside the horainiservicio to
        /// horafinservicio window count, and the end is first moved into it; at 24 or more every
        /// hour counts. The end must lie after the start, because the first step is taken before
        /// any end test. With 24, 08:30 to 18:15 on one day steps ten hours, then gives 45 minutes
        /// with one hour taken back: 9.75.
        /// </summary>
        private double calcularHorasRiego(int horasservicio, DateTime horainiservicio, DateTime horafinservicio,
            DateTime fechainicio, DateTime horainicio, DateTime fechafin, DateTime horafin)
        {
            DateTime fechainicioaux = fechainicio;
            DateTime horainicioaux = horainicio;
            int horastotales;

            if (horasservicio < 24)
            {
                // Window within one day, such as 08 to 20: an end hour after 20, or before both 08
                // and 20, is replaced by the window end, minutes included.
                if (horainiservicio.Hour < horafinservicio.Hour)
                {
                    if (horafin.Hour > horafinservicio.Hour ||
                        (horafin.Hour < horafinservicio.Hour && horafin.Hour < horainiservicio.Hour))
                    {
                        horafin = horafinservicio;
                    }
                }
                else
                {
                    // Window across midnight, such as 20 to 06: an end hour strictly between 06
                    // and 20 is replaced by the window end.
                    if (horafin.Hour > horafinservicio.Hour && horafin.Hour < horainiservicio.Hour)
                    {
                        horafin = horafinservicio;
                    }
                }
            }

            horastotales = 0;
            // Steps a copy of the start one hour at a time, counting each step; fechainicioaux
            // tracks the date on its own because only the Hour of horainicioaux is compared.
            do
            {
                horainicioaux = horainicioaux.AddHours(1);
                horastotales++;
                // Across-midnight window: the date advances at hour 0. Reaching the hour after the
                // window end jumps to the window start and takes that step back, so 22:00 to 03:00
                // next day counts 5.
                if (horasservicio < 24 && horainiservicio > horafinservicio)
                {
                    if (horainicioaux.Hour == 0)
                    {
                        fechainicioaux = fechainicioaux.AddDays(1);
                    }
                    else
                    {
                        if ((horafinservicio.Hour + 1) == horainicioaux.Hour)
                        {
                            horainicioaux = horainiservicio;
                            horastotales--;
                        }
                    }
                }
                else if (horasservicio < 24)
                {
                    // Same-day window: passing the window end jumps to the window start on the
                    // next date and takes that step back. With 08 to 20, 18:00 to 10:00 next day
                    // counts 2 + 2 = 4.
                    if (horainicioaux.Hour > horafinservicio.Hour)
                    {
                        horainicioaux = horainiservicio;
                        fechainicioaux = fechainicioaux.AddDays(1);
                        horastotales--;
                    }
                }
                else
                {
                    // With 24 or more service hours every hour counts and the date advances at
                    // midnight.
                    if (horainicioaux.Hour == 0)
                    {
                        fechainicioaux = fechainicioaux.AddDays(1);
                    }
                }
            } while (DateTime.Compare(fechainicioaux.Date, fechafin.Date) != 0 || horainicioaux.Hour != horafin.Hour);

            int minutos;
            // Minutes come from the original start and the possibly moved end. When the start
            // minute is larger, the last counted hour was only partly used, so one hour is removed
            // and the minutes wrap past 60.
            if (horainicio.Minute > horafin.Minute)
            {
                minutos = 60 - horainicio.Minute + horafin.Minute;
                horastotales--;
            }
            else
            {
                minutos = horafin.Minute - horainicio.Minute;
            }

            // Whole hours plus minutes as a fraction of an hour: 45 minutes add 0.75.
            return Math.Round(Convert.ToDouble(horastotales + (minutos / 60.0)), 2);
        }

        /// <summary>
        /// Builds a Cador for a general use. It finds the hydraulic line of the use's hydrant,
        /// climbs grafo_red from inferior to superior until a line has no parent, and reads that
        /// root line's linea_toma row. Agrícola and Precario take clave_toma_agricola and any other
        /// type takes clave_toma_industrial; the use's consumption becomes the calculated quantity.
        /// </summary>
        private Cador AnyadeClaveUsoGeneral(int idUso, double consumo, string tipoUso)
        {
            _logger.Info("Entro en anyade_clave_uso_general_soster");
            ArrayList datos = new ArrayList();
            string where = "";

            database.SetSelect("secundario_linea.id_linea_hidraulica as id_linea");
            database.SetFrom("secundario_linea, secundario_toma, punto_hidrante, rel_hidrante_parcela, uso", "", "");
            where = "secundario_linea.id = secundario_toma.id_secundario_linea";
            where = where + " AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea";
            where = where + " AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
            where = where + " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela";
            where = where + " AND uso.id = " + idUso;
            database.SetWhere(where);

            datos = database.EjecutaSelect();
            if (datos.Count > 0)
            {
                int idLinea = 0;
                Hashtable linea = (Hashtable)datos[0];
                idLinea = Convert.ToInt32(linea["id_linea"]);
                // Each pass asks for the parent of the current line; the loop ends at the first
                // line without one, which stays in idLinea. Only the first parent row is followed.
                while (datos.Count > 0)
                {
                    database.SetSelect("superior");
                    database.SetFrom("grafo_red", "", "");
                    database.SetWhere("inferior = " + idLinea);
                    datos = database.EjecutaSelect();

                    if (datos.Count > 0)
                    {
                        linea = (Hashtable)datos[0];
                        idLinea = Convert.ToInt32(linea["superior"]);
                    }
                }

                // Reads the keys of the root line; without a row the method returns null, which
                // the caller skips.
                database.SetSelect("clave_toma_agricola, clave_toma_industrial, denominacion, id_linea");
                database.SetFrom("linea_toma", "", "");
                database.SetWhere("id_linea = " + idLinea);
                datos = database.EjecutaSelect();
                if (datos.Count > 0)
                {
                    Cador retorno = new Cador();
                    Hashtable registro = (Hashtable)datos[0];
                    retorno.SetDenominacion(registro["denominacion"].ToString());
                    // Ganadero, Industrial and any other type reaching here get the industrial
                    // key.
                    if (tipoUso.Equals("Agrícola", StringComparison.OrdinalIgnoreCase) ||
                        tipoUso.Equals("Precario", StringComparison.OrdinalIgnoreCase))
                    {
                        _logger.Info("Es Agrícola o Precario " + tipoUso);
                        retorno.SetToma(registro["clave_toma_agricola"].ToString());
                    }
                    else
                    {
                        _logger.Info("NO es Agrícola o Precario " + tipoUso);
                        retorno.SetToma(registro["clave_toma_industrial"].ToString());
                    }
                    retorno.SetCantidadCalculada(consumo);
                    retorno.SetTipoUso(tipoUso);
                    return retorno;

                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a Cador for an urban use from its uso_urbano row, with name, key, consumption and
        /// type Urbano; returns null when the use has no such row.
        /// </summary>
        private Cador AnyadeClaveUsoUrbano(int idUso, double consumo)
        {
            _logger.Info("Entro en anyade_clave_uso_urbano");
            ArrayList datos = new ArrayList();
            string where = "";
            
            database.SetSelect("*");
            database.SetFrom("uso_urbano", "", "");
            where = " uso_urbano.id_uso = " + idUso;
            database.SetWhere(where);
                
            datos = database.EjecutaSelect();
            if (datos.Count > 0)
            {
                Cador retorno = new Cador();
                Hashtable registro = (Hashtable)datos[0];
                retorno.SetDenominacion(registro["nombre_toma_urbana"].ToString());
                retorno.SetToma(registro["clave_toma_urbana"].ToString());
                retorno.SetCantidadCalculada(consumo);
                retorno.SetTipoUso("Urbano");

                return retorno;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Climbs the line graph from a given line id instead of from a use. Returns a Cador with
        /// denominacion, key and type but no quantity, or null when the root line has no linea_toma
        /// row.
        /// </summary>
        public Cador GetTomaLinea(int idLinea, string tipoUso)
        {
            _logger.Info("Entro en gettomalinea " + idLinea + "--" + tipoUso);
            Hashtable linea;
            ArrayList datos = new ArrayList();

            // A do-while, since the id is already known: the first pass queries its parent, and a
            // line without a parent is its own root.
            do
            {
                database.SetSelect("superior");
                database.SetFrom("grafo_red", "", "");
                database.SetWhere("inferior = " + idLinea);
                datos = database.EjecutaSelect();

                if (datos.Count > 0)
                {
                    linea = (Hashtable)datos[0];
                    idLinea = Convert.ToInt32(linea["superior"]);
                }

            } while (datos.Count > 0);

            database.SetSelect("clave_toma_agricola, clave_toma_industrial, denominacion, id_linea");
            database.SetFrom("linea_toma", "", "");
            database.SetWhere("id_linea = " + idLinea);
            datos = database.EjecutaSelect();
            if (datos.Count > 0)
            {
                Cador retorno = new Cador();
                Hashtable registro = (Hashtable)datos[0];
                retorno.SetDenominacion(registro["denominacion"].ToString());
                if (tipoUso.Equals("Agrícola", StringComparison.OrdinalIgnoreCase) ||
                    tipoUso.Equals("Precario", StringComparison.OrdinalIgnoreCase))
                {
                    retorno.SetToma(registro["clave_toma_agricola"].ToString());
                }
                else
                {
                    retorno.SetToma(registro["clave_toma_industrial"].ToString());
                }
                retorno.SetTipoUso(tipoUso);
                _logger.Info("Llego a devolver toma de la linea");
                return retorno;
            }
            else
            {
                _logger.Info("devuelvo NULL toma de la linea");
                return null;
            }
        }

        /// <summary>
        /// Collects the distinct intake keys of a concession's uses by the same type rules as
        /// RealizarPeticionToma, keeping keys only, not quantities. A use whose lookup fails
        /// contributes the empty string its lookup returns, kept once like any other key.
        /// </summary>
        private List<String> GetTomasConcesion(int idConcesion)
        {

            string where = "";
            ArrayList datos = new ArrayList();
            List<string> listaTomas = new List<string>();
            string toma = "";
            string tipoUso = "";
            int idUso = 0;

            database.SetSelect("id_uso, consumo_total, uso.tipo as tipouso");
            database.SetFrom("rel_concesion_uso,uso", "", "");
            where = where + "uso.id = rel_concesion_uso.id_uso and id_concesion =" + idConcesion;
            database.SetWhere(where);
            datos = database.EjecutaSelect();
            
            if (datos.Count > 0)
            {
                _logger.Debug("hay registros de usos para la peticion");
                foreach (Hashtable registro in datos)
                {
                    tipoUso = registro["tipouso"].ToString();
                    idUso = Convert.ToInt32(registro["id_uso"].ToString());

                    _logger.Debug("Recupero el tipo de uso de la peticion " + tipoUso);

                    if (tipoUso.Equals("Agrícola", StringComparison.OrdinalIgnoreCase) ||
                        tipoUso.Equals("Precario", StringComparison.OrdinalIgnoreCase) ||
                        tipoUso.Equals("Ganadero", StringComparison.OrdinalIgnoreCase) ||
                        tipoUso.Equals("Industrial", StringComparison.OrdinalIgnoreCase))
                    {
                        _logger.Debug("Busco la toma administrativa en la linea-hidraulica");
                        toma = BuscarClaveUsoGeneral(idUso, tipoUso);
                        // List.Contains keeps each key once, so a key shared by several uses has
                        // its deadline computed once.
                        if (!listaTomas.Contains(toma))
                        {
                            listaTomas.Add(toma);
                        }
                    }

                    if (tipoUso.Equals("Urbano", StringComparison.OrdinalIgnoreCase))
                    {
                        toma = BuscarClaveUsoUrbano(idUso);
                        if (!listaTomas.Contains(toma))
                        {
                            listaTomas.Add(toma);
                        }
                    }
                }
            }

            return listaTomas;
        }

        /// <summary>
        /// String form of AnyadeClaveUsoGeneral, with the same joins, climb and key choice; it
        /// returns an empty string instead of null when the line or its linea_toma row is missing.
        /// </summary>
        private string BuscarClaveUsoGeneral(int idUso, string tipoUso)
        {
            string toma = "";
            _logger.Info("Entro en anyade_clave_uso_general_soster");
            ArrayList datos = new ArrayList();
            string where = "";

            database.SetSelect("secundario_linea.id_linea_hidraulica as id_linea");
            database.SetFrom("secundario_linea, secundario_toma, punto_hidrante, rel_hidrante_parcela, uso", "", "");
            where = "secundario_linea.id = secundario_toma.id_secundario_linea";
            where = where + " AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea";
            where = where + " AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
            where = where + " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela";
            where = where + " AND uso.id = " + idUso;
            database.SetWhere(where);

            datos = database.EjecutaSelect();
            if (datos.Count > 0)
            {
                int idLinea = 0;
                Hashtable linea = (Hashtable)datos[0];
                idLinea = Convert.ToInt32(linea["id_linea"]);
                while (datos.Count > 0)
                {
                    database.SetSelect("superior");
                    database.SetFrom("grafo_red", "", "");
                    database.SetWhere("inferior = " + idLinea);
                    datos = database.EjecutaSelect();

                    if (datos.Count > 0)
                    {
                        linea = (Hashtable)datos[0];
                        idLinea = Convert.ToInt32(linea["superior"]);
                    }
                }

                database.SetSelect("clave_toma_agricola, clave_toma_industrial, denominacion, id_linea");
                database.SetFrom("linea_toma", "", "");
                database.SetWhere("id_linea = " + idLinea);
                datos = database.EjecutaSelect();
                if (datos.Count > 0)
                {
                    Hashtable registro = (Hashtable)datos[0];
                    if (tipoUso.Equals("Agrícola", StringComparison.OrdinalIgnoreCase) ||
                        tipoUso.Equals("Precario", StringComparison.OrdinalIgnoreCase))
                    {
                        _logger.Info("Es Agrícola o Precario " + tipoUso);
                        toma = registro["clave_toma_agricola"].ToString();
                    }
                    else
                    {
                        _logger.Info("NO es Agrícola o Precario " + tipoUso);
                        toma = registro["clave_toma_industrial"].ToString();
                    }
                    return toma;

                }
                else
                {
                    return toma;
                }
            }
            else
            {
                return toma;
            }
        }

        /// <summary>
        /// Returns clave_toma_urbana for the use, or an empty string when uso_urbano has no row for
        /// it.
        /// </summary>
        private string BuscarClaveUsoUrbano(int idUso)
        {
            ArrayList datos = new ArrayList();
            string where = "";
            string toma = "";

            database.SetSelect("*");
            database.SetFrom("uso_urbano", "", "");
            where = " uso_urbano.id_uso = " + idUso;
            database.SetWhere(where);

            datos = database.EjecutaSelect();
            if (datos.Count > 0)
            {
                Hashtable registro = (Hashtable)datos[0];
                toma = registro["clave_toma_urbana"].ToString();
                return toma;
            }
            else
            {
                return toma;
            }
        }

        /// <summary>
        /// Returns a deadline for an intake key: the zone's GetHoraLimiteRenunciaCador hour on the
        /// date now + GetDiasRenuncia, plus one more day when the current time is at or past that
        /// hour. The key is tried first as a linea_toma key, then as an urban use key reached
        /// through its hydrant point and unit. With a 12:00 hour and 2 days, 13:00 on the 10th
        /// gives the 13th at 12:00; 11:00 gives the 12th.
        /// </summary>
        public DateTime GetDiaYHoraLimiteRenunciaToma(string Toma)
        {
            // Fallback returned whenever a load fails: tomorrow at 10:45:00.
            DateTime retorno = DateTime.Now.AddDays(1);
            DateTime horaLimitePeticion = new DateTime(retorno.Year, retorno.Month, retorno.Day, 10, 45, 0);
            LineaToma lineaToma = new LineaToma();
            UnidadGestion unidadGestion;
            int? idUnidad;
            ZonaCHE zonaCHE;

            DateTime ahora;
            DateTime? horaLimiteRenunciaZona;
            double sumar = 0;

            _logger.Debug("Cargar Datos LineaToma");
            // If LoadLineaToma succeeds but a later load fails, the fallback is returned and the
            // urban path is not tried.
            if (lineaToma.LoadLineaToma(Toma))
            {
                _logger.Debug("Cargados Datos de Toma");
                idUnidad = lineaToma.GetUnidadGestion();
                unidadGestion = new UnidadGestion();

                _logger.Debug("Cargar Unidad de Gestion " + idUnidad);
                if (unidadGestion.LoadUnidadGestion(idUnidad))
                {
                    _logger.Debug("Cargada Unidad de Gestion de la Toma ");
                    int idZona = unidadGestion.GetIdZonaCHE();
                    zonaCHE = new ZonaCHE();
                    _logger.Debug("Recuperar Zona de la CHE " + idZona);

                    // Both zone values are read through .Value, so a zone lacking either makes it
                    // throw InvalidOperationException.
                    if (zonaCHE.LoadZonaCHE(idZona))
                    {
                        ahora = DateTime.Now;
                        horaLimiteRenunciaZona = zonaCHE.GetHoraLimiteRenunciaCador();

                        // Compares only the time of day; reaching the zone's hour exactly already
                        // adds the extra day.
                        if (TimeSpan.Compare(ahora.TimeOfDay, horaLimiteRenunciaZona.Value.TimeOfDay) >= 0)
                        {
                            sumar = 1;
                        }

                        _logger.Debug("Fecha Ahora " + ahora.ToShortDateString());
                        // ahora keeps the current time of day; only its date is used when the
                        // result is built.
                        ahora = ahora.AddDays(zonaCHE.GetDiasRenuncia().Value + sumar);
                        _logger.Debug("Fecha Ahora con suma dias renuncia " + ahora.ToShortDateString());
                        _logger.Debug("Hora Limite zona che Cador " + horaLimiteRenunciaZona.Value.ToShortTimeString());
                        

                        horaLimitePeticion = new DateTime(ahora.Year, ahora.Month, ahora.Day, horaLimiteRenunciaZona.Value.Hour, horaLimiteRenunciaZona.Value.Minute, horaLimiteRenunciaZona.Value.Second);
                        _logger.Debug("Limite recuperando todo " + horaLimitePeticion.ToShortDateString() + " -- " + horaLimitePeticion.ToShortTimeString());
                    }
                }
            }
            else
            {
                // RELIZAMOS LA CONSULTA COMO SI FUERA PARA USO URBANO
                UsoUrbano usoUrbano = new UsoUrbano();
                // Walks urban use to hydrant point to management unit to zone, then repeats the
                // same date arithmetic.
                if (usoUrbano.LoadUsoUrbano(Toma))
                {
                    UnidadGestionManager unidadGestionManager = new UnidadGestionManager();
                    PuntoHidrante puntoHidrante = new PuntoHidrante();
                    // GetPuntoHidrante().Value throws InvalidOperationException when the urban use
                    // has no hydrant point.
                    if (puntoHidrante.LoadPuntoHidranteByUso(usoUrbano.GetPuntoHidrante().Value))
                    {
                        unidadGestion = (UnidadGestion)unidadGestionManager.GetUnidadByPuntoHidrante(puntoHidrante.GetId().Value);
                        _logger.Debug("Cargada Unidad de Gestion de la Toma ");
                        int idZona = unidadGestion.GetIdZonaCHE();
                        zonaCHE = new ZonaCHE();
                        _logger.Debug("Recuperar Zona de la CHE " + idZona);

                        if (zonaCHE.LoadZonaCHE(idZona))
                        {
                            ahora = DateTime.Now;
                            horaLimiteRenunciaZona = zonaCHE.GetHoraLimiteRenunciaCador();

                            if (TimeSpan.Compare(ahora.TimeOfDay, horaLimiteRenunciaZona.Value.TimeOfDay) >= 0)
                            {
                                sumar = 1;
                            }
                            _logger.Debug("Fecha Ahora " + ahora.ToShortDateString());
                            ahora = ahora.AddDays(zonaCHE.GetDiasRenuncia().Value + sumar);
                            _logger.Debug("Fecha Ahora con suma dias renuncia " + ahora.ToShortDateString());
                            _logger.Debug("Hora Limite zona che Cador " + horaLimiteRenunciaZona.Value.ToShortTimeString());
                            horaLimitePeticion = new DateTime(ahora.Year, ahora.Month, ahora.Day, horaLimiteRenunciaZona.Value.Hour, horaLimiteRenunciaZona.Value.Minute, horaLimiteRenunciaZona.Value.Second);
                            _logger.Debug("Limite recuperando todo " + horaLimitePeticion.ToShortDateString() + " -- " + horaLimitePeticion.ToShortTimeString());
                        }
                    }
                }
            }
            return horaLimitePeticion;
        }

        /// <summary>
        /// Returns the request deadline for an intake key the same way as
        /// GetDiaYHoraLimiteRenunciaToma, but from GetHoraLimitePeticionCador and GetDiasEntrega.
        /// FueraDePlazo takes the earliest of these over a concession's keys.
        /// </summary>
        public DateTime GetDiaYHoraLimitePeticionToma(string Toma)
        {
            _logger.Info("Entro en GetLimitePeticionToma");
            // Fallback returned whenever a load fails: the day after tomorrow at 10:45:00.
            DateTime retorno = DateTime.Now.AddDays(2);
            DateTime horaLimitePeticion = new DateTime(retorno.Year, retorno.Month, retorno.Day, 10, 45, 0);
            LineaToma lineaToma = new LineaToma();
            UnidadGestion unidadGestion;
            int? idUnidad;
            ZonaCHE zonaCHE;

            DateTime ahora;
            DateTime? horaLimitePeticionZona;
            double sumar = 0;

            _logger.Debug("Cargar Datos LineaToma");
            if (lineaToma.LoadLineaToma(Toma))
            {
                _logger.Debug("Cargados Datos de Toma");
                idUnidad = lineaToma.GetUnidadGestion();
                unidadGestion = new UnidadGestion();

                _logger.Debug("Cargar Unidad de Gestion " + idUnidad);
                if (unidadGestion.LoadUnidadGestion(idUnidad))
                {
                    _logger.Debug("Cargada Unidad de Gestion de la Toma ");
                    int idZona = unidadGestion.GetIdZonaCHE();
                    zonaCHE = new ZonaCHE();
                    _logger.Debug("Recuperar Zona de la CHE " + idZona);

                    if (zonaCHE.LoadZonaCHE(idZona))
                    {
                        ahora = DateTime.Now;
                        horaLimitePeticionZona = zonaCHE.GetHoraLimitePeticionCador();

                        // At or after the zone's hour the deadline moves one more day: with 2
                        // delivery days and 09:00, a call at 09:00 on the 10th yields the 13th at
                        // 09:00, and one at 08:59 yields the 12th.
                        if (TimeSpan.Compare(ahora.TimeOfDay, horaLimitePeticionZona.Value.TimeOfDay) >= 0)
                        {
                            sumar = 1;
                        }

                        _logger.Debug("Fecha Ahora " + ahora.ToShortDateString());
                        ahora = ahora.AddDays(zonaCHE.GetDiasEntrega().Value + sumar);
                        _logger.Debug("Fecha Ahora con suma dias entrega " + ahora.ToShortDateString());
                        _logger.Debug("Hora Limite zona che Cador " + horaLimitePeticionZona.Value.ToShortTimeString());
                        

                        // The date comes from the shifted clock and the time from the zone's hour,
                        // seconds included.
                        horaLimitePeticion = new DateTime(ahora.Year, ahora.Month, ahora.Day, horaLimitePeticionZona.Value.Hour, horaLimitePeticionZona.Value.Minute, horaLimitePeticionZona.Value.Second);
                        _logger.Debug("Limite recuperando todo " + horaLimitePeticion.ToShortDateString() + " -- " + horaLimitePeticion.ToShortTimeString());
                    }
                }
            }
            else
            {
                // RELIZAMOS LA CONSULTA COMO SI FUERA PARA USO URBANO
                UsoUrbano usoUrbano = new UsoUrbano();
                // Urban fallback, walking use to hydrant point to unit to zone as in the other
                // deadline method.
                if (usoUrbano.LoadUsoUrbano(Toma))
                {
                    UnidadGestionManager unidadGestionManager = new UnidadGestionManager();
                    PuntoHidrante puntoHidrante = new PuntoHidrante();
                    if (puntoHidrante.LoadPuntoHidranteByUso(usoUrbano.GetPuntoHidrante().Value))
                    {
                        unidadGestion = (UnidadGestion)unidadGestionManager.GetUnidadByPuntoHidrante(puntoHidrante.GetId().Value);
                        _logger.Debug("Cargada Unidad de Gestion de la Toma ");
                        int idZona = unidadGestion.GetIdZonaCHE();
                        zonaCHE = new ZonaCHE();
                        _logger.Debug("Recuperar Zona de la CHE " + idZona);

                        if (zonaCHE.LoadZonaCHE(idZona))
                        {
                            ahora = DateTime.Now;
                            horaLimitePeticionZona = zonaCHE.GetHoraLimitePeticionCador();

                            if (TimeSpan.Compare(ahora.TimeOfDay, horaLimitePeticionZona.Value.TimeOfDay) >= 0)
                            {
                                sumar = 1;
                            }
                            _logger.Debug("Fecha Ahora " + ahora.ToShortDateString());
                            ahora = ahora.AddDays(zonaCHE.GetDiasEntrega().Value + sumar);
                            _logger.Debug("Fecha Ahora con suma dias entrega " + ahora.ToShortDateString());
                            _logger.Debug("Hora Limite zona che Cador " + horaLimitePeticionZona.Value.ToShortTimeString());
                            horaLimitePeticion = new DateTime(ahora.Year, ahora.Month, ahora.Day,
                                horaLimitePeticionZona.Value.Hour, horaLimitePeticionZona.Value.Minute, horaLimitePeticionZona.Value.Second);
                            _logger.Debug("Limite recuperando todo " + horaLimitePeticion.ToShortDateString() + " -- " + horaLimitePeticion.ToShortTimeString());
                        }
                    }
                }
            }
            
            return horaLimitePeticion;
        }

        /// <summary>
        /// Class-wide log4net logger; being static, it is initialised before any instance method
        /// logs.
        /// </summary>
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("CadorUtilidades");
    }
}
