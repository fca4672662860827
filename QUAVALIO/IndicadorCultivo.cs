/*
 * Computes per-crop indicators from the database: the surface, and the water consumption, of the
 * uso_agricola and uso_precario uses linked to one crop id. LoadIndicadorCultivo drives the work.
 * It clears the fields, stores the id and then runs six setters; each setter builds SQL around
 * A_id and writes its own field. The two surface setters sum active uses. The four water setters
 * take uses sown since the date from GetFechaInicioCampanya and sum either concession consumption
 * or meter readings. Query failures set codes on the inherited err object and make the setter
 * return false, and GetObjectData serializes the six totals together with err.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Security.Permissions;


namespace QUAVALIO
{
    //!  Clase Indicador cultivo. 
    /*!
      Clase que accede a la base de datos y realiza las consultas necesarias para obtener los indicadores de cultivos.
    */
    [Serializable()]
    public class IndicadorCultivo : CapaNegocioBase, ISerializable
    {        
        // Objetos
        private int? A_id = null;
        /// <summary>
        /// Sum of uso_agricola.superficie over active uses linked to the crop; it keeps its earlier
        /// value when the query returns an empty sum.
        /// </summary>
        private double A_superficieCultivoAgricola = 0;
        /// <summary>
        /// Rounded total of concession consumo_total for uso_agricola uses of the crop, built from
        /// two queries by SetAguaAcequiasCultivoAgricola.
        /// </summary>
        private int A_aguaAcequiasCultivoAgricola = 0;
        /// <summary>
        /// Sum of uso_precario.superficie over active uses linked to the crop through
        /// uso_cultivo_precario.
        /// </summary>
        private double A_superficieCultivoPrecario = 0;
        /// <summary>
        /// Rounded concession consumption for the crop's uso_precario uses, accumulated over two
        /// queries.
        /// </summary>
        private int A_aguaAcequiasCultivoPrecario = 0;
        /// <summary>
        /// Rounded total of consumo_uso_contador.volumen_consumo meter readings for the crop's
        /// uso_agricola uses.
        /// </summary>
        private int A_aguaPresionCultivoAgricola = 0;
        /// <summary>
        /// Rounded meter-reading total for the crop's uso_precario uses, accumulated over two
        /// queries.
        /// </summary>
        private int A_aguaPresionCultivoPrecario = 0;
        
        /// <summary>
        /// Leaves every field at its initializer, with a null id and totals of 0, until
        /// LoadIndicadorCultivo fills them.
        /// </summary>
        public IndicadorCultivo()
        {}

        /// <summary>
        /// Always returns true because the boolean results of the six setters are ignored, so a
        /// caller learns about failed queries only through err.
        /// </summary>
        public bool LoadIndicadorCultivo(int? id)
        {
            // Clearing resets A_id to null, so SetId has to come after it; swapping these two
            // lines would run every query with no id.
            CleanIndicadorCultivo();
            // Each setter below concatenates A_id into its SQL text, so the id must be stored
            // before any of them runs.
            SetId(id);
            // The six setters can run in any order: each one reads only A_id and the campaign
            // date, and each writes a different field.
            SetSuperficieCultivoAgricola();
            SetSuperficieCultivoPrecario();
            SetAguaAcequiasCultivoAgricola();
            SetAguaAcequiasCultivoPrecario();
            SetAguaPresionCultivoAgricola();
            SetAguaPresionCultivoPrecario();
            return true;
        }
        
        //!  SetId. 
        /*!
          Estable el id del cultivo
        */
        public bool SetId(int? id)
        {
            A_id = id;
            // Always true; the id is stored without any check, and null is accepted.
            return true;
        }

        /// <summary>
        /// Returns the id stored by SetId, or null after CleanIndicadorCultivo.
        /// </summary>
        public int? GetId()
        {
            return A_id;
        }

        //!  SetSuperficieCultivo. 
        /*!
          Estable la superficie desde la base de datos
        */
        public bool SetSuperficieCultivoAgricola()
        {
            string sSQL;
            ArrayList lista;
            Hashtable fila;

            // Each linked use is counted once, so equal surface values from different uses all
            // count. For example, two active uses of 2.5 and 3.0 plus another of 2.5 give 8.0.
            // The uso_activo filter keeps only active uses.
            database.SetSelect("sum(uso_agricola.superficie)");
            database.SetFrom("uso_agricola", "", "");

            // A_id is turned into text inside the subquery, so with an id of 7 the clause reads
            // "uso_cultivo.id_cultivo = 7".
            sSQL = "uso_agricola.id_uso IN (SELECT uso_cultivo.id_uso_agricola FROM uso_cultivo WHERE uso_cultivo.id_cultivo = " + A_id + ") AND uso_agricola.id_uso IN (SELECT uso_activo.id_uso FROM uso_activo)";

            database.SetWhere(sSQL);
            // Runs the query whose select, from and where parts were set just above on the shared
            // database object.
            lista = database.EjecutaSelect();

            // Errors from the database layer are copied into err before the result is checked, so
            // they are kept even when the method goes on to return true.
            err.AddListaErrores(database.GetError().GetLista());

            // An aggregate without GROUP BY gives one row even when nothing matches, so an empty
            // list is treated as a failed query.
            if (lista.Count > 0)
            {
                fila = Utilidades.LeerArray(lista);
                // When the sum's text is empty, the parse is skipped and the field keeps its
                // earlier value, which is 0 after CleanIndicadorCultivo.
                if (fila["sum_uso_agricola_superficie"].ToString().Length > 0)
                {
                    // Double.Parse uses the current culture, so the decimal separator in the
                    // returned text has to match it.
                    A_superficieCultivoAgricola =Double.Parse(fila["sum_uso_agricola_superficie"].ToString());
                }
                return true;
            }
            else
            {
                err.SetCodigo("IndicadorCultivo-SetSuperficieCultivo-1");
                return false;
            }
        }

        //!  SetSuperficieCultivoPrecario. 
        /*!
          Estable la superficie desde la base de datos
        */
        public bool SetSuperficieCultivoPrecario()
        {
            string sSQL;
            ArrayList lista;
            Hashtable fila;

            // Same rule as SetSuperficieCultivoAgricola, applied to the provisional tables. Each
            // linked use is counted once, and only active uses are included.
            database.SetSelect("sum(uso_precario.superficie)");
            database.SetFrom("uso_precario", "", "");

            // With an id of 7, only uso_precario rows whose id is listed in uso_cultivo_precario
            // for crop 7 and also in uso_activo are summed.
            sSQL = "uso_precario.id_uso IN (SELECT uso_cultivo_precario.id_uso_precario FROM uso_cultivo_precario WHERE uso_cultivo_precario.id_cultivo = " + A_id + ") AND uso_precario.id_uso IN (SELECT uso_activo.id_uso FROM uso_activo)";

            database.SetWhere(sSQL);
            lista = database.EjecutaSelect();

            // Database errors are kept in err here too, whatever the outcome below.
            err.AddListaErrores(database.GetError().GetLista());

            if (lista.Count > 0)
            {
                fila = Utilidades.LeerArray(lista);
                if (fila["sum_uso_precario_superficie"].ToString().Length > 0)
                {
                    A_superficieCultivoPrecario =Double.Parse(fila["sum_uso_precario_superficie"].ToString());
                }
                return true;
            }
            else
            {
                // Only an empty result list reaches here; A_superficieCultivoPrecario is left
                // unchanged.
                err.SetCodigo("IndicadorCultivo-SetSuperficieCultivoPrecario-1");
                return false;
            }
        }

        /// <summary>
        /// Totals concession consumption for the crop's agricultural uses in two passes. The passes
        /// split uses by how many uso_cultivo rows point at them, and both sums go into
        /// A_aguaAcequiasCultivoAgricola.
        /// </summary>
        public bool SetAguaAcequiasCultivoAgricola()
        {
            // Reset here, unlike in the surface setters, because both passes add with +=; without
            // it, a second call would add onto the first result.
            A_aguaAcequiasCultivoAgricola = 0;
            ArrayList lista;
            Hashtable fila;

            string fechaini;
            bool encontrado;

            String sqlusos;


            // The campaign start is culture-formatted short-date text, compared in the SQL as a
            // quoted literal against fecha_siembra.
            fechaini = GetFechaInicioCampanya();
            encontrado = false;

            // In usosyfechas, the inner subquery lists uses that have a uso_cultivo row for this
            // crop sown on or after the campaign start. The outer grouping then counts every
            // uso_cultivo row of each listed use, for any crop and any date, and takes the
            // earliest and latest sowing as fecini and fecfin.
            sqlusos = "WITH usosyfechas AS ";
            sqlusos += "( SELECT count(uso_cultivo.id_uso_agricola),uso_cultivo.id_uso_agricola as iduso,";
            sqlusos += " min(uso_cultivo.fecha_siembra) as fecini,";
            sqlusos += " max(uso_cultivo.fecha_siembra) as fecfin";
            sqlusos += " FROM uso INNER JOIN (uso_agricola INNER JOIN uso_cultivo ON uso_agricola.id_uso = uso_cultivo.id_uso_agricola ) ON uso.id = uso_agricola.id_uso";
            sqlusos += " WHERE uso_cultivo.id_uso_agricola IN (SELECT uso_cultivo.id_uso_agricola FROM uso_cultivo, uso_agricola WHERE uso_cultivo.id_uso_agricola = uso_agricola.id_uso AND id_cultivo =" + A_id;
            sqlusos += " AND uso_cultivo.fecha_siembra >= '" + fechaini + "'";
            sqlusos += " GROUP BY id_cultivo,uso_cultivo.id_uso_agricola ) GROUP BY uso_cultivo.id_uso_agricola";
            // This first pass keeps uses that have exactly one uso_cultivo row, so fecini equals
            // fecfin, the date of that single sowing.
            sqlusos += " HAVING count(uso_cultivo.id_uso_agricola) = 1),";
            // consumo gives one row per use and concession, with the concession's usage dates; a
            // use with three concessions appears three times.
            sqlusos += " consumo AS ( SELECT uso.id as iduso, rel_concesion_uso.consumo_total as consumo, concesion.fecha_inicio_uso, concesion.fecha_fin_uso FROM uso";
            sqlusos += " INNER JOIN (rel_concesion_uso INNER JOIN concesion ON rel_concesion_uso.id_concesion = concesion.id) ON uso.id = rel_concesion_uso.id_uso)";
            // For single-link uses, every concession starting on or after the sowing counts, with
            // no end bound. For example, concessions of 100 and 40 starting after sowing plus one
            // of 25 starting before give 140. coalesce makes the result 0 when nothing joins.
            sqlusos += " SELECT round(coalesce(sum(consumo.consumo),0),0) as consumo FROM usosyfechas INNER JOIN consumo ON usosyfechas.iduso = consumo.iduso WHERE consumo.fecha_inicio_uso >= usosyfechas.fecini";
            
             String rcampo = "consumo";
            // This overload takes full SQL text and rcampo, the column name to read back, which
            // matches the alias consumo in the final SELECT.
            lista = database.EjecutaSelect(sqlusos,rcampo);

            if (lista.Count > 0)
            {
                fila = Utilidades.LeerArray(lista);
                if (fila["consumo"].ToString().Length > 0)
                {
                    // Adds onto the 0 set at the top; the second pass adds its own total onto this
                    // one.
                    A_aguaAcequiasCultivoAgricola += Int32.Parse(fila["consumo"].ToString());
                }
                encontrado = true;
            }
            else
            {
                // An empty result records the error code and clears encontrado, but the second
                // pass still runs.
                err.SetCodigo("IndicadorCultivo-SetAguaValidadaCultivo-1");
                encontrado = false;
            }

            //aqui ahora tenemos sobrescribir el update pero ahora con la querrie de los 2 o mas usos que siguen activos durante la campaña. 

            sqlusos = "WITH usosyfechas AS ";
            sqlusos += "( SELECT count(uso_cultivo.id_uso_agricola),uso_cultivo.id_uso_agricola as iduso,";
            sqlusos += " min(uso_cultivo.fecha_siembra) as fecini,";
            sqlusos += " max(uso_cultivo.fecha_siembra) as fecfin";
            sqlusos += " FROM uso INNER JOIN (uso_agricola INNER JOIN uso_cultivo ON uso_agricola.id_uso = uso_cultivo.id_uso_agricola ) ON uso.id = uso_agricola.id_uso";
            sqlusos += " WHERE uso_cultivo.id_uso_agricola IN (SELECT uso_cultivo.id_uso_agricola FROM uso_cultivo, uso_agricola WHERE uso_cultivo.id_uso_agricola = uso_agricola.id_uso AND id_cultivo =" + A_id;
            sqlusos += " AND uso_cultivo.fecha_siembra >= '" + fechaini + "'";
            sqlusos += " GROUP BY id_cultivo,uso_cultivo.id_uso_agricola ) GROUP BY uso_cultivo.id_uso_agricola";
            // Second pass: uses linked by more than one uso_cultivo row. For these, fecini and
            // fecfin span from the earliest to the latest sowing of the use across all its rows.
            sqlusos += " HAVING count(uso_cultivo.id_uso_agricola) > 1),";
            sqlusos += " consumo AS ( SELECT uso.id as iduso, rel_concesion_uso.consumo_total as consumo, concesion.fecha_inicio_uso, concesion.fecha_fin_uso FROM uso";
            sqlusos += " INNER JOIN (rel_concesion_uso INNER JOIN concesion ON rel_concesion_uso.id_concesion = concesion.id) ON uso.id = rel_concesion_uso.id_uso)";
            // A concession counts only if it lies wholly inside that span. Sowings on days 10 and
            // 200 give a span of 10 to 200, so a concession from day 20 to 180 counts and one from
            // day 20 to 250 does not. Because the HAVING clauses are = 1 and > 1, no use is summed
            // by both passes.
            sqlusos += " SELECT round(coalesce(sum(consumo.consumo),0),0) as consumo FROM usosyfechas INNER JOIN consumo ON usosyfechas.iduso = consumo.iduso WHERE consumo.fecha_inicio_uso >= usosyfechas.fecini AND consumo.fecha_fin_uso <= usosyfechas.fecfin";

            lista = database.EjecutaSelect(sqlusos, rcampo);

            if (lista.Count > 0)
            {
                fila = Utilidades.LeerArray(lista);
                if (fila["consumo"].ToString().Length > 0)
                {
                    // Adds the multi-link total onto the single-link total from the first pass.
                    A_aguaAcequiasCultivoAgricola += Int32.Parse(fila["consumo"].ToString());
                }
                encontrado = true;
            }
            else
            {
                err.SetCodigo("IndicadorCultivo-SetAguaValidadaCultivo-1");
                encontrado = false;
            }

            // encontrado is overwritten by the second pass, so the value returned shows only
            // whether that query returned a row.
            return encontrado;
        }

        /// <summary>
        /// Same two-pass calculation as SetAguaAcequiasCultivoAgricola, but uses come from
        /// uso_precario linked through uso_cultivo_precario; consumption still comes from
        /// concessions through rel_concesion_uso.
        /// </summary>
        public bool SetAguaAcequiasCultivoPrecario()
        {
            // Reset before accumulating, since both passes add with +=.
            A_aguaAcequiasCultivoPrecario = 0;
            ArrayList lista;
            Hashtable fila;

            string fechaini;
            bool encontrado;

            String sqlusos;



            fechaini = GetFechaInicioCampanya();
            encontrado = false;

            sqlusos = "WITH usosyfechas AS ";
            sqlusos += "( SELECT count(uso_cultivo_precario.id_uso_precario),uso_cultivo_precario.id_uso_precario as iduso,";
            sqlusos += " min(uso_cultivo_precario.fecha_siembra) as fecini,";
            sqlusos += " max(uso_cultivo_precario.fecha_siembra) as fecfin";
            sqlusos += " FROM uso INNER JOIN (uso_precario INNER JOIN uso_cultivo_precario ON uso_precario.id_uso = uso_cultivo_precario.id_uso_precario ) ON uso.id = uso_precario.id_uso";
            sqlusos += " WHERE uso_cultivo_precario.id_uso_precario IN (SELECT uso_cultivo_precario.id_uso_precario FROM uso_cultivo_precario, uso_precario WHERE uso_cultivo_precario.id_uso_precario = uso_precario.id_uso AND id_cultivo =" + A_id;
            sqlusos += " AND uso_cultivo_precario.fecha_siembra >= '" + fechaini + "'";
            sqlusos += " GROUP BY id_cultivo,uso_cultivo_precario.id_uso_precario ) GROUP BY uso_cultivo_precario.id_uso_precario";
            // Single-link pass: precario uses with exactly one uso_cultivo_precario row, where
            // fecini equals fecfin.
            sqlusos += " HAVING count(uso_cultivo_precario.id_uso_precario) = 1),";
            sqlusos += " consumo AS ( SELECT uso.id as iduso, rel_concesion_uso.consumo_total as consumo, concesion.fecha_inicio_uso, concesion.fecha_fin_uso FROM uso";
            sqlusos += " INNER JOIN (rel_concesion_uso INNER JOIN concesion ON rel_concesion_uso.id_concesion = concesion.id) ON uso.id = rel_concesion_uso.id_uso)";
            // Concessions starting on or after that one sowing date count, with no end bound.
            sqlusos += " SELECT round(coalesce(sum(consumo.consumo),0),0) as consumo FROM usosyfechas INNER JOIN consumo ON usosyfechas.iduso = consumo.iduso WHERE consumo.fecha_inicio_uso >= usosyfechas.fecini";

            String rcampo = "consumo";
            lista = database.EjecutaSelect(sqlusos, rcampo);

            if (lista.Count > 0)
            {
                fila = Utilidades.LeerArray(lista);
                if (fila["consumo"].ToString().Length > 0)
                {
                    A_aguaAcequiasCultivoPrecario += Int32.Parse(fila["consumo"].ToString());
                }
                encontrado = true;
            }
            else
            {
                // This error code string is shared by all four water setters and by both passes.
                err.SetCodigo("IndicadorCultivo-SetAguaValidadaCultivo-1");
                encontrado = false;
            }

            //aqui ahora tenemos sobrescribir el update pero ahora con la querrie de los 2 o mas usos que siguen activos durante la campaña. 

            sqlusos = "WITH usosyfechas AS ";
            sqlusos += "( SELECT count(uso_cultivo_precario.id_uso_precario),uso_cultivo_precario.id_uso_precario as iduso,";
            sqlusos += " min(uso_cultivo_precario.fecha_siembra) as fecini,";
            sqlusos += " max(uso_cultivo_precario.fecha_siembra) as fecfin";
            sqlusos += " FROM uso INNER JOIN (uso_precario INNER JOIN uso_cultivo_precario ON uso_precario.id_uso = uso_cultivo_precario.id_uso_precario ) ON uso.id = uso_precario.id_uso";
            sqlusos += " WHERE uso_cultivo_precario.id_uso_precario IN (SELECT uso_cultivo_precario.id_uso_precario FROM uso_cultivo_precario, uso_precario WHERE uso_cultivo_precario.id_uso_precario = uso_precario.id_uso AND id_cultivo =" + A_id;
            sqlusos += " AND uso_cultivo_precario.fecha_siembra >= '" + fechaini + "'";
            sqlusos += " GROUP BY id_cultivo,uso_cultivo_precario.id_uso_precario ) GROUP BY uso_cultivo_precario.id_uso_precario";
            // Multi-link pass: fecini and fecfin span the earliest and latest sowings of the use
            // across all its uso_cultivo_precario rows.
            sqlusos += " HAVING count(uso_cultivo_precario.id_uso_precario) > 1),";
            sqlusos += " consumo AS ( SELECT uso.id as iduso, rel_concesion_uso.consumo_total as consumo, concesion.fecha_inicio_uso, concesion.fecha_fin_uso FROM uso";
            sqlusos += " INNER JOIN (rel_concesion_uso INNER JOIN concesion ON rel_concesion_uso.id_concesion = concesion.id) ON uso.id = rel_concesion_uso.id_uso)";
            // Only concessions lying wholly inside that span are added.
            sqlusos += " SELECT round(coalesce(sum(consumo.consumo),0),0) as consumo FROM usosyfechas INNER JOIN consumo ON usosyfechas.iduso = consumo.iduso WHERE consumo.fecha_inicio_uso >= usosyfechas.fecini AND consumo.fecha_fin_uso <= usosyfechas.fecfin";

            lista = database.EjecutaSelect(sqlusos, rcampo);

            if (lista.Count > 0)
            {
                fila = Utilidades.LeerArray(lista);
                if (fila["consumo"].ToString().Length > 0)
                {
                    // Adds onto the first pass's total.
                    A_aguaAcequiasCultivoPrecario += Int32.Parse(fila["consumo"].ToString());
                }
                encontrado = true;
            }
            else
            {
                err.SetCodigo("IndicadorCultivo-SetAguaValidadaCultivo-1");
                encontrado = false;
            }

            // Reflects only the second query's outcome, because encontrado is reassigned there.
            return encontrado;
        }

        /// <summary>
        /// Uses the same use selection and two passes as SetAguaAcequiasCultivoAgricola, but sums
        /// meter readings from consumo_uso_contador and filters by each reading's own fecha_inicio
        /// and fecha_fin instead of concession dates.
        /// </summary>
        public bool SetAguaPresionCultivoAgricola()
        {
            // Reset because both passes add onto this field.
            A_aguaPresionCultivoAgricola = 0;
            ArrayList lista;
            Hashtable fila;

            string fechaini;
            bool encontrado;

            String sqlusos;
            
            fechaini = GetFechaInicioCampanya();
            encontrado = false;

            sqlusos = "WITH usosyfechas AS ";
            sqlusos += "( SELECT count(uso_cultivo.id_uso_agricola),uso_cultivo.id_uso_agricola as iduso,";
            sqlusos += " min(uso_cultivo.fecha_siembra) as fecini,";
            sqlusos += " max(uso_cultivo.fecha_siembra) as fecfin";
            sqlusos += " FROM uso INNER JOIN (uso_agricola INNER JOIN uso_cultivo ON uso_agricola.id_uso = uso_cultivo.id_uso_agricola ) ON uso.id = uso_agricola.id_uso";
            sqlusos += " WHERE uso_cultivo.id_uso_agricola IN (SELECT uso_cultivo.id_uso_agricola FROM uso_cultivo, uso_agricola WHERE uso_cultivo.id_uso_agricola = uso_agricola.id_uso AND id_cultivo =" + A_id;
            sqlusos += " AND uso_cultivo.fecha_siembra >= '" + fechaini + "'";
            sqlusos += " GROUP BY id_cultivo,uso_cultivo.id_uso_agricola ) GROUP BY uso_cultivo.id_uso_agricola";
            sqlusos += " HAVING count(uso_cultivo.id_uso_agricola) = 1),";
            // A use can have many meter rows, and every row that passes the date filter below adds
            // its volumen_consumo.
            sqlusos += " consumo AS ( SELECT uso.id as iduso, consumo_uso_contador.volumen_consumo as consumo, consumo_uso_contador.fecha_inicio, consumo_uso_contador.fecha_fin";
            sqlusos += " FROM uso INNER JOIN consumo_uso_contador ON uso.id = consumo_uso_contador.id_uso)";
            // Single-link uses: readings whose period starts on or after the sowing date count,
            // however late they end.
            sqlusos += " SELECT round(coalesce(sum(consumo.consumo),0),0) as consumo FROM usosyfechas INNER JOIN consumo ON usosyfechas.iduso = consumo.iduso WHERE consumo.fecha_inicio >= usosyfechas.fecini";

            String rcampo = "consumo";
            lista = database.EjecutaSelect(sqlusos, rcampo);

            if (lista.Count > 0)
            {
                fila = Utilidades.LeerArray(lista);
                if (fila["consumo"].ToString().Length > 0)
                {
                    A_aguaPresionCultivoAgricola += Int32.Parse(fila["consumo"].ToString());
                }
                encontrado = true;
            }
            else
            {
                err.SetCodigo("IndicadorCultivo-SetAguaValidadaCultivo-1");
                encontrado = false;
            }

            //aqui ahora tenemos sobrescribir el update pero ahora con la querrie de los 2 o mas usos que siguen activos durante la campaña. 

            sqlusos = "WITH usosyfechas AS ";
            sqlusos += "( SELECT count(uso_cultivo.id_uso_agricola),uso_cultivo.id_uso_agricola as iduso,";
            sqlusos += " min(uso_cultivo.fecha_siembra) as fecini,";
            sqlusos += " max(uso_cultivo.fecha_siembra) as fecfin";
            sqlusos += " FROM uso INNER JOIN (uso_agricola INNER JOIN uso_cultivo ON uso_agricola.id_uso = uso_cultivo.id_uso_agricola ) ON uso.id = uso_agricola.id_uso";
            sqlusos += " WHERE uso_cultivo.id_uso_agricola IN (SELECT uso_cultivo.id_uso_agricola FROM uso_cultivo, uso_agricola WHERE uso_cultivo.id_uso_agricola = uso_agricola.id_uso AND id_cultivo =" + A_id;
            sqlusos += " AND uso_cultivo.fecha_siembra >= '" + fechaini + "'";
            sqlusos += " GROUP BY id_cultivo,uso_cultivo.id_uso_agricola ) GROUP BY uso_cultivo.id_uso_agricola";
            sqlusos += " HAVING count(uso_cultivo.id_uso_agricola) > 1),";
            sqlusos += " consumo AS ( SELECT uso.id as iduso, consumo_uso_contador.volumen_consumo as consumo, consumo_uso_contador.fecha_inicio, consumo_uso_contador.fecha_fin";
            sqlusos += " FROM uso INNER JOIN consumo_uso_contador ON uso.id = consumo_uso_contador.id_uso)";
            // Multi-link uses: a reading counts only if its period lies inside fecini to fecfin.
            // With sowings on days 10 and 200, a reading from day 30 to 60 of 12 and one from day
            // 190 to 220 of 8 give 12.
            sqlusos += " SELECT round(coalesce(sum(consumo.consumo),0),0) as consumo FROM usosyfechas INNER JOIN consumo ON usosyfechas.iduso = consumo.iduso WHERE consumo.fecha_inicio >= usosyfechas.fecini AND consumo.fecha_fin <= usosyfechas.fecfin";

            lista = database.EjecutaSelect(sqlusos, rcampo);

            if (lista.Count > 0)
            {
                fila = Utilidades.LeerArray(lista);
                if (fila["consumo"].ToString().Length > 0)
                {
                    // Adds the multi-link meter total onto the single-link one.
                    A_aguaPresionCultivoAgricola += Int32.Parse(fila["consumo"].ToString());
                }
                encontrado = true;
            }
            else
            {
                err.SetCodigo("IndicadorCultivo-SetAguaValidadaCultivo-1");
                encontrado = false;
            }

            // The result comes from the second query alone.
            return encontrado;
        }

        /// <summary>
        /// Sums meter readings from consumo_uso_contador for the crop's uso_precario uses in the
        /// same two passes, with links taken from uso_cultivo_precario.
        /// </summary>
        public bool SetAguaPresionCultivoPrecario()
        {
            // Reset because both passes add with +=.
            A_aguaPresionCultivoPrecario = 0;
            ArrayList lista;
            Hashtable fila;

            string fechaini;
            bool encontrado;

            String sqlusos;


            fechaini = GetFechaInicioCampanya();
            encontrado = false;

            sqlusos = "WITH usosyfechas AS ";
            sqlusos += "( SELECT count(uso_cultivo_precario.id_uso_precario),uso_cultivo_precario.id_uso_precario as iduso,";
            sqlusos += " min(uso_cultivo_precario.fecha_siembra) as fecini,";
            sqlusos += " max(uso_cultivo_precario.fecha_siembra) as fecfin";
            sqlusos += " FROM uso INNER JOIN (uso_precario INNER JOIN uso_cultivo_precario ON uso_precario.id_uso = uso_cultivo_precario.id_uso_precario ) ON uso.id = uso_precario.id_uso";
            sqlusos += " WHERE uso_cultivo_precario.id_uso_precario IN (SELECT uso_cultivo_precario.id_uso_precario FROM uso_cultivo_precario, uso_precario WHERE uso_cultivo_precario.id_uso_precario = uso_precario.id_uso AND id_cultivo =" + A_id;
            sqlusos += " AND uso_cultivo_precario.fecha_siembra >= '" + fechaini + "'";
            sqlusos += " GROUP BY id_cultivo,uso_cultivo_precario.id_uso_precario ) GROUP BY uso_cultivo_precario.id_uso_precario";
            // Exactly one uso_cultivo_precario row per use in this pass.
            sqlusos += " HAVING count(uso_cultivo_precario.id_uso_precario) = 1),";
            sqlusos += " consumo AS ( SELECT uso.id as iduso, consumo_uso_contador.volumen_consumo as consumo, consumo_uso_contador.fecha_inicio, consumo_uso_contador.fecha_fin";
            sqlusos += " FROM uso INNER JOIN consumo_uso_contador ON uso.id = consumo_uso_contador.id_uso)";
            // Readings starting on or after that single sowing date are summed.
            sqlusos += " SELECT round(coalesce(sum(consumo.consumo),0),0) as consumo FROM usosyfechas INNER JOIN consumo ON usosyfechas.iduso = consumo.iduso WHERE consumo.fecha_inicio >= usosyfechas.fecini";

            String rcampo = "consumo";
            lista = database.EjecutaSelect(sqlusos, rcampo);

            if (lista.Count > 0)
            {
                fila = Utilidades.LeerArray(lista);
                if (fila["consumo"].ToString().Length > 0)
                {
                    A_aguaPresionCultivoPrecario += Int32.Parse(fila["consumo"].ToString());
                }
                encontrado = true;
            }
            else
            {
                err.SetCodigo("IndicadorCultivo-SetAguaValidadaCultivo-1");
                encontrado = false;
            }

            //aqui ahora tenemos sobrescribir el update pero ahora con la querrie de los 2 o mas usos que siguen activos durante la campaña. 

            sqlusos = "WITH usosyfechas AS ";
            sqlusos += "( SELECT count(uso_cultivo_precario.id_uso_precario),uso_cultivo_precario.id_uso_precario as iduso,";
            sqlusos += " min(uso_cultivo_precario.fecha_siembra) as fecini,";
            sqlusos += " max(uso_cultivo_precario.fecha_siembra) as fecfin";
            sqlusos += " FROM uso INNER JOIN (uso_precario INNER JOIN uso_cultivo_precario ON uso_precario.id_uso = uso_cultivo_precario.id_uso_precario ) ON uso.id = uso_precario.id_uso";
            sqlusos += " WHERE uso_cultivo_precario.id_uso_precario IN (SELECT uso_cultivo_precario.id_uso_precario FROM uso_cultivo_precario, uso_precario WHERE uso_cultivo_precario.id_uso_precario = uso_precario.id_uso AND id_cultivo =" + A_id;
            sqlusos += " AND uso_cultivo_precario.fecha_siembra >= '" + fechaini + "'";
            sqlusos += " GROUP BY id_cultivo,uso_cultivo_precario.id_uso_precario ) GROUP BY uso_cultivo_precario.id_uso_precario";
            // More than one link per use; the window runs from the earliest to the latest sowing.
            sqlusos += " HAVING count(uso_cultivo_precario.id_uso_precario) > 1),";
            sqlusos += " consumo AS ( SELECT uso.id as iduso, consumo_uso_contador.volumen_consumo as consumo, consumo_uso_contador.fecha_inicio, consumo_uso_contador.fecha_fin";
            sqlusos += " FROM uso INNER JOIN consumo_uso_contador ON uso.id = consumo_uso_contador.id_uso)";
            // Readings must both start and end inside the window to be added.
            sqlusos += " SELECT round(coalesce(sum(consumo.consumo),0),0) as consumo FROM usosyfechas INNER JOIN consumo ON usosyfechas.iduso = consumo.iduso WHERE consumo.fecha_inicio >= usosyfechas.fecini AND consumo.fecha_fin <= usosyfechas.fecfin";

            lista = database.EjecutaSelect(sqlusos, rcampo);

            if (lista.Count > 0)
            {
                fila = Utilidades.LeerArray(lista);
                if (fila["consumo"].ToString().Length > 0)
                {
                    A_aguaPresionCultivoPrecario += Int32.Parse(fila["consumo"].ToString());
                }
                encontrado = true;
            }
            else
            {
                err.SetCodigo("IndicadorCultivo-SetAguaValidadaCultivo-1");
                encontrado = false;
            }

            // Reflects only the second query's outcome.
            return encontrado;
        }

        /// <summary>
        /// Returns 1 October of the year before the current one, whatever the current month. A call
        /// late in a year reaches back about fourteen months; a call early in the next year reaches
        /// back about three.
        /// </summary>
        private string GetFechaInicioCampanya()
        {
            DateTime ahora = System.DateTime.Now;
            DateTime fecha;
            fecha = new DateTime(ahora.Year - 1, 10, 1);
            // ToShortDateString follows the current thread culture, so the text placed in every
            // water query's date literal depends on that culture and on how the database reads it.
            return (fecha.ToShortDateString());
        }

        /// <summary>
        /// Zeroes the six totals and sets the id to null; LoadIndicadorCultivo depends on this so
        /// that surface fields whose sum is not parsed read 0.
        /// </summary>
        public void CleanIndicadorCultivo()
        {
            A_superficieCultivoAgricola = 0;
            A_aguaAcequiasCultivoAgricola= 0;
            A_superficieCultivoPrecario = 0;
            A_aguaAcequiasCultivoPrecario = 0;
            A_aguaPresionCultivoPrecario = 0;
            A_aguaPresionCultivoAgricola = 0;

            A_id = null;

        }

        #region user

        /// <summary>
        /// Reads nothing from info, so a deserialized instance keeps the field initializers: a null
        /// id and totals of 0.
        /// </summary>
        protected IndicadorCultivo(SerializationInfo info, StreamingContext context)
        {
            
        }

        //!  GetObjectData.
        /*! 
          \param info información de serialización donde vamos a guardar los datos.
          \param context contexto donde guardar.
          \brief  Guarda la información para la serialización.
        */

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Each total is written under a fixed name. A_id is not written, and err is added as
            // an object, so the formatter must be able to serialize it.
            info.AddValue("AguaAcequiasCultivoAgricola", A_aguaAcequiasCultivoAgricola);
            info.AddValue("AguaAcequiasCultivoPrecario", A_aguaAcequiasCultivoPrecario);
            info.AddValue("AguaPresionCultivoAgricola", A_aguaPresionCultivoAgricola);
            info.AddValue("AguaPresionCultivoPrecario", A_aguaPresionCultivoPrecario);
            info.AddValue("SuperficieCultivoAgricola", A_superficieCultivoAgricola);
            info.AddValue("SuperficieCultivoPrecario", A_superficieCultivoPrecario);
            info.AddValue("Error", err);
        }

        #endregion

    }
}
