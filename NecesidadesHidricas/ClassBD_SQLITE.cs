/*
 * Reads and writes a SQLite database of daily weather, kc reference values, phase degree-day
 * references, stations and crop varieties. Every query goes through EjecutaSelect, which opens a
 * new connection with ConexionBD and joins the field list with the FROM/WHERE text into the SQL.
 * It turns each result row into a Hashtable keyed by column name and closes the connection. Query
 * failures are logged, and an empty or partly filled list comes back instead of an exception.
 * Writing takes two steps: the set methods stage one day's values in fields, then Save inserts
 * them as one row.
 */
using System.Data;
using System;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using log4net;

namespace NecesidadesHidricas
{
    class ClassBD_SQLITE
    {
        /// <summary>
        /// Replaced by a new connection on each ConexionBD call and shared by the query methods and
        /// Save.
        /// </summary>
        private IDbConnection A_Db_Conexion;

        private double A_temperatura = 0;
        private double A_precipitacion = 0;
        private double? A_et0 = null;
        private string A_fecha = "";
        /// <summary>
        /// Staged values for the next Save. They are not cleared afterwards, so a value that is not
        /// set again is reused by the following insert.
        /// </summary>
        private int? A_diaAnyo = null;
        private int? A_idEstacion = null;

        /// <summary>
        /// Rounding and format limits that the numeric setters pass to
        /// ClassUtilidades.ComprobarFormatoNumerico.
        /// </summary>
        private int A_tamanyo_pdecimal = 2;
        private int A_tamanyo = 6;
        private static readonly ILog _logger = LogManager.GetLogger("ClassBD_SQLITE");
        private ClassUtilidades obj_util = new ClassUtilidades();
        private string A_archivo_BD = "";

        /// <summary>
        /// Only stores the file path; no connection is opened until a query or Save runs.
        /// </summary>
        public ClassBD_SQLITE(string archivoBD)
        {
            A_archivo_BD = archivoBD;
        }

        public void ConexionBD()
        {
            // Any failure while creating or opening the connection is swallowed. A_Db_Conexion
            // then holds an unopened connection, or keeps its previous value if the constructor
            // itself threw, and the first command built on it raises the error instead.
            try
            {
                string connectionString = @"Data Source=" + A_archivo_BD + ";Version=3";
                A_Db_Conexion = new System.Data.SQLite.SQLiteConnection(connectionString);

                A_Db_Conexion.Open();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Requires ConexionBD to have assigned a connection first; otherwise A_Db_Conexion is
        /// null.
        /// </summary>
        public void CerrarConexionBD()
        {
            A_Db_Conexion.Close();
        }

        /// <summary>
        /// Like EjecutaSelect, but the number of columns read from each row comes from the
        /// comma-separated camposAs text rather than the select list. The Hashtable keys still come
        /// from the reader's column names, so AS aliases become the keys.
        /// </summary>
        private ArrayList EjecutaSelectWithAs(string select, string fromWhere, String camposAs)
        {
            ArrayList lista = new ArrayList();
            ConexionBD();
            try
            {
                IDbCommand dbcmd = A_Db_Conexion.CreateCommand();
                IDataReader reader;
                string sql = "SELECT " + select + fromWhere;
                _logger.Info("EjecutaSelectWithAs cadena select " + sql);
                dbcmd.CommandText = sql;
                reader = dbcmd.ExecuteReader();
                char[] charSeparators = new char[] { ',' };
                _logger.Info("EjecutaSelectWithAs " + camposAs);
                Array arrayCampos = camposAs.Split(charSeparators);
                _logger.Info("Tamaño arraycampos " + arrayCampos.Length.ToString());
                int i = 0;
                while (reader.Read())
                {
                    _logger.Info("Valor index " + i.ToString());
                    Hashtable dicc = new Hashtable();

                    for (int y = 0; y < arrayCampos.Length; y++)
                    {
                        _logger.Info("Recuperar campo " + arrayCampos.GetValue(y).ToString());
                        // Hashtable.Add throws on a repeated column name, and GetValue throws when
                        // camposAs has more pieces than the result has columns; in both cases the
                        // catch below returns the rows gathered so far.
                        dicc.Add(reader.GetName(y), reader.GetValue(y));
                        _logger.Info("En sqlite " + reader.GetName(y) + " Valor " + reader.GetValue(y).ToString());
                    }
                    _logger.Info("Añadir a Lista-res ");
                    lista.Add(dicc);
                    _logger.Info("Añadido a Lista-res ");
                }
                // Reader and connection are closed only on this success path; after an exception
                // the catch just logs and returns.
                reader.Close();
                CerrarConexionBD();
            }
            catch
            {
                _logger.Info("Error en la consulta");
            }
            return lista;
        }

        /// <summary>
        /// The column count is the number of comma-separated pieces of campos, so each select item
        /// must contain no comma of its own; GetKcRef's five items yield five columns per row. SQL
        /// NULL values are stored as DBNull.
        /// </summary>
        private ArrayList EjecutaSelect(string campos, string fromWhere)
        {
            ArrayList lista = new ArrayList();

            ConexionBD();

            try
            {
                IDbCommand dbcmd = A_Db_Conexion.CreateCommand();
                IDataReader reader;

                String sql = "SELECT " + campos + fromWhere;

                dbcmd.CommandText = sql;

                reader = dbcmd.ExecuteReader();

                char[] charSeparators = new char[] { ',' };

                Array arrayCampos = campos.Split(charSeparators);

                while (reader.Read())
                {
                    Hashtable dicc = new Hashtable();

                    for (int i = 0; i < arrayCampos.Length; i++)
                    {
                        dicc.Add(reader.GetName(i), reader.GetValue(i));
                    }
                    lista.Add(dicc);
                }

                reader.Close();

                CerrarConexionBD();
            }
            catch (Exception ex)
            {
                // The log records the full SQL text, and any rows read before the error are still
                // returned.
                _logger.Error("Error en la consulta " + campos + fromWhere, ex);
            }
            return lista;
        }

        /// <summary>
        /// Returns the station's daily rows between both dates inclusive, ordered by date. The
        /// inputs are parsed with the current culture and rewritten as yyyy-MM-dd, so SQLite's
        /// julianday can compare them with the stored fecha column.
        /// </summary>
        public List<ClassMeteo> GetDatosMeteorologicos_BD(int idEstacion, string fechaInicio, string fechaFin)
        {
            ArrayList lst = new ArrayList();
            List<ClassMeteo> lstM = new List<ClassMeteo>();
            _logger.Info("SQL_LITE Datos meteorológicos BD ");

            try
            {
                _logger.Info("Fechas "+fechaInicio + " -- " + fechaFin);

                DateTime fechaI = DateTime.Parse(fechaInicio);
                DateTime fechaF = DateTime.Parse(fechaFin);
                _logger.Info("Fechas Convertidas" + fechaI.ToShortDateString() + " -- " + fechaF.ToShortDateString());

                string f1 = String.Format("{0:yyyy'-'MM'-'dd}", fechaI);
                string f2 = String.Format("{0:yyyy'-'MM'-'dd}", fechaF);
                _logger.Info("Fechas recuperadas " + f1 + " -- " + f2);

                string select = "id, et0, precipitacion, temperatura_media, id_estacion, fecha, dia_anyo";
                
                string and = " FROM anyo_disponible WHERE id_estacion = "+ idEstacion 
                    + " and julianday(fecha) >=  julianday('"+ f1 +"') and julianday(fecha) <=  julianday('"+ f2 +"') ORDER BY fecha";

                lst = EjecutaSelect(select, and);

                _logger.Info("SQL_LITE Datos meteorológicos ARRAY " + lst.ToString());
                _logger.Info("Traspasar a Lista meteo " + lst.Count.ToString());
                for (int i = 0; i < lst.Count; i++)
                {
                    _logger.Info("Iteracion "+ i.ToString());
                    // A row with a null column (Convert throws on the empty text) or a date that
                    // does not parse is left out and the next rows are still read, so the caller
                    // finds that day missing.
                    try
                    {
                        ClassMeteo obj = new ClassMeteo();
                        Hashtable dicc = (Hashtable)lst[i];
                        obj.dia = Convert.ToInt32(dicc["dia_anyo"].ToString());
                        _logger.Info("A.- Juliano "+ Convert.ToInt32(dicc["dia_anyo"].ToString()) +" -- Fecha -- "+ dicc["fecha"].ToString());
                        obj.et0 = Convert.ToDouble(dicc["et0"].ToString());
                        _logger.Info("B.- " + Convert.ToDouble(dicc["et0"].ToString()));
                        obj.precipitacion = Convert.ToDouble(dicc["precipitacion"].ToString());
                        _logger.Info("C.- " + Convert.ToDouble(dicc["precipitacion"].ToString()));

                        // Stored dates are read with the es-ES culture, which reads all-numeric
                        // dates day first.
                        CultureInfo enUS = new CultureInfo("es-ES");
                        obj.fecha = DateTime.Parse(dicc["fecha"].ToString(), enUS);
                        lstM.Add(obj);
                    }
                    catch
                    {
                        _logger.Info("ERROR en la fila " + i.ToString());
                    }

                }
            }
            catch 
            {
                // If either input date fails to parse, the error is logged and an empty list is
                // returned.
                _logger.Info("ERROR");
            }

            return lstM;
        }

        /// <summary>
        /// Rows come back sorted by orden ascending. Calculos.CalculaNH_byFechas reads the first
        /// three as its initial, mid and final kc, so this order matters.
        /// </summary>
        public ArrayList GetKcRef(int idVariedad)
        {
            ArrayList lst = new ArrayList();

            string select = " id, nombre, kc, id_variedad, orden ";
            string and = " FROM kc_referencia WHERE id_variedad = " + idVariedad + " ORDER BY orden asc ";

            lst = EjecutaSelect(select, and);

            return lst;
        }

        /// <summary>
        /// Joins each variety's phase rows with the phase table to add the phase name and leyenda.
        /// The six comma-separated select items give six columns per row, keyed by their aliases
        /// where one is given.
        /// </summary>
        public ArrayList GetGDDRef(int idVariedad)
        {
            ArrayList lst = new ArrayList();

            string select = " rel_fases_integral.id as id_rel_fases_integral, rel_fases_integral.id_variedad as id_variedad, ";
            select += " id_fases_integral as id_fases_integral, ";
            select += "rel_fases_integral.grados_dia, fases_integral.nombre as nombre_fases_integral, fases_integral.leyenda ";

            string where = " FROM rel_fases_integral, fases_integral WHERE rel_fases_integral.id_fases_integral = fases_integral.id ";
            where += " AND id_variedad = " + idVariedad + " ORDER BY orden asc ";

            _logger.Info("Sentencia que recupera GDDRef SELECT " + select + " " + where);

            lst = EjecutaSelect(select, where);

            _logger.Info("Recuperado datos " + lst.Count);
            return lst;
        }

        public ArrayList GetEstaciones()
        {
            ArrayList lst = new ArrayList();

            string select = "id, nombre, id_provincia, id_estacion  ";
            string and = " FROM estacion ORDER BY nombre ASC";

            lst = EjecutaSelect(select, and);

            return lst;
        }

        public ArrayList GetCultivos()
        {
            _logger.Info("SQLLITE recupero cultivos para Ador");
            ArrayList lst = new ArrayList();

            string select = "id, nombre  ";
            // Only varieties with id_tipo_calculo 4 are listed.
            string and = " FROM variedad WHERE id_tipo_calculo = 4 ORDER BY nombre ASC";

            lst = EjecutaSelect(select, and);

            return lst;
        }

        /// <summary>
        /// Maps an id_ador value to the station's own id. It returns 0 when no station or more than
        /// one station matches, and also when the query fails.
        /// </summary>
        public int GetIdEstacionPK(int idEstacionAdor)
        {
            ArrayList lst = new ArrayList();

            string select = "id, nombre, id_provincia, id_estacion, id_ador";
            string and = " FROM estacion WHERE id_ador = " + idEstacionAdor;

            lst = EjecutaSelect(select, and);
            int pk = 0;
            if (lst.Count == 1)
            {
                pk = int.Parse(((Hashtable)lst[0])["id"].ToString());
            }
            return pk;
        }

        public ArrayList GetEstacion(int idEstacion)
        {
            ArrayList lst = new ArrayList();

            string select = "id, nombre, id_provincia, id_estacion";
            string and = " FROM estacion WHERE id = " + idEstacion;

            lst = EjecutaSelect(select, and);

            return lst;
        }

        /// <summary>
        /// Returns an empty string unless exactly one variety matches.
        /// </summary>
        public string GetNombreCultivo(int idCultivo)
        {
            ArrayList lst = new ArrayList();

            string select = "id, nombre";
            string and = " FROM variedad WHERE id = " + idCultivo;

            lst = EjecutaSelect(select, and);

            if (lst.Count == 1)
            {
                return ((Hashtable)lst[0])["nombre"].ToString();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Non-empty text is parsed with the current culture and stored as yyyy-MM-dd, the form the
        /// date queries compare with julianday. Text that does not parse throws.
        /// </summary>
        public bool setFecha(string fecha)
        {
            if (fecha.Length > 0)
            {
                DateTime fechaO = DateTime.Parse(fecha);
                A_fecha = String.Format("{0:yyyy'-'MM'-'dd}", fechaO);
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool setDiaAnyo(int? diaAnyo)
        {
            // Every int has a non-empty text form, so only HasValue decides the result.
            if (diaAnyo.HasValue && diaAnyo.Value.ToString().Length > 0)
            {
                A_diaAnyo = diaAnyo;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Rounds to A_tamanyo_pdecimal places (3.14159 becomes 3.14) and stages the value only
        /// when ComprobarFormatoNumerico accepts it with A_tamanyo and A_tamanyo_pdecimal. A
        /// rejected value leaves the previous one in place. setPrecipitacion and setEt0 follow the
        /// same steps.
        /// </summary>
        public bool setTemperatura(double temperatura)
        {
            temperatura = Math.Round(temperatura, A_tamanyo_pdecimal);

            if (obj_util.ComprobarFormatoNumerico(temperatura, A_tamanyo, A_tamanyo_pdecimal))
            {
                A_temperatura = temperatura;
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool setPrecipitacion(double precipitacion)
        {
            precipitacion = Math.Round(precipitacion, A_tamanyo_pdecimal);

            if (obj_util.ComprobarFormatoNumerico(precipitacion, A_tamanyo, A_tamanyo_pdecimal))
            {
                A_precipitacion = precipitacion;
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool setEt0(double et0)
        {
            et0 = Math.Round(et0, A_tamanyo_pdecimal);

            if (obj_util.ComprobarFormatoNumerico(et0, A_tamanyo, A_tamanyo_pdecimal))
            {
                A_et0 = et0;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A null id is refused and the previously staged id is kept.
        /// </summary>
        public bool SetIdEstacion(int? idEstacion)
        {
            if (idEstacion.HasValue)
            {
                A_idEstacion = idEstacion;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Inserts one anyo_disponible row from the staged fields, using the columns
        /// GetDatosMeteorologicos_BD reads back. Errors from the command propagate to the caller.
        /// </summary>
        public bool Save()
        {
            this.ConexionBD();

            IDbCommand dbcmd;
            String sql;

            dbcmd = A_Db_Conexion.CreateCommand();

            sql = "INSERT INTO anyo_disponible (temperatura_media, precipitacion, et0, fecha, dia_anyo, id_estacion) VALUES (";

            // The invariant culture keeps the decimal separator a dot, so 12.5 is written as 12.5
            // and not as 12,5, which the VALUES list would split into two values.
            string valores = (Convert.ToString(A_temperatura, CultureInfo.InvariantCulture) + ", " + Convert.ToString(A_precipitacion, CultureInfo.InvariantCulture));

            valores = (valores + ", " + Convert.ToString(A_et0, CultureInfo.InvariantCulture));

            // The date is quoted as the yyyy-MM-dd text built by setFecha.
            valores = valores + ", '" + A_fecha + "', " + A_diaAnyo;

            valores = valores + ", " + A_idEstacion;

            sql = sql + valores + " )";

            dbcmd.CommandText = sql;
            int rc = dbcmd.ExecuteNonQuery();

            CerrarConexionBD();

            // ExecuteNonQuery returns the affected row count; only -1 is reported as failure.
            if (rc != -1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
