/*
 * Builds an Excel workbook of rows from the peticiones_a_telnoren table, filtered by a date range
 * on fecha_se_quiere and by two caller-supplied condition fragments. The constructor loads the
 * column header texts once. GenerarXls then creates a named workbook with one sheet and runs
 * recuperarDatos, which fills rsQuery through the inherited database object. RellenarXls writes a
 * header row and one row per record, and the file is saved. rsQuery and xls_document are instance
 * state shared by these steps, so RellenarXls only works after GenerarNombreExcel and
 * recuperarDatos have run within the same GenerarXls call.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Runtime.Remoting;
using System.Security.Cryptography;
using QUAVALIO;

namespace QUAVALIO 
{
/// <summary>
/// The database query builder used in recuperarDatos is not declared here, so it comes from
/// CapaNegocioBase.
/// </summary>
public class ExcelTelnoren: CapaNegocioBase
    {
            private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("ExcelTelnoren");
            
            /// <summary>
            /// The es-ES culture makes recuperarDatos read the filter dates in day/month/year
            /// order.
            /// </summary>
            private IFormatProvider cultura;
            /// <summary>
            /// Holds one Hashtable per result row, keyed by column name. recuperarDatos sets it and
            /// RellenarXls reads it.
            /// </summary>
            private ArrayList rsQuery;

            /// <summary>
            /// The header texts are read once in the constructor from ExcelTelnoren.xml under the
            /// "es" key.
            /// </summary>
            private string CabDenominacion;
            private string CabTipoUso;
            private string CabCantidadPedida;
            private string CabCantidadConcedida;
            private string CabFechaSeQuiere;
            private string CabFechaEnviada;
            private string CabRenuncia;
            private string CabToma;

            private UtilidadesExcel xls_document;
            /// <summary>
            /// nameFileXls is the bare file name returned to the caller, while file_xls is the full
            /// path under the temporary directory.
            /// </summary>
            private string nameFileXls;

            private string file_xls;

            public ExcelTelnoren() : base()
            {
                string File = "ExcelTelnoren.xml";
                cultura = new System.Globalization.CultureInfo("es-ES", true);
                string leng = "es";

                CabDenominacion = Utilidades.GetCadenaXml(File, leng, "CabDenominacion");
                CabTipoUso = Utilidades.GetCadenaXml(File, leng, "CabTipoUso");
                CabCantidadPedida = Utilidades.GetCadenaXml(File, leng, "CabCantidadPedida");
                CabCantidadConcedida = Utilidades.GetCadenaXml(File, leng, "CabCantidadConcedida");
                CabFechaSeQuiere = Utilidades.GetCadenaXml(File, leng, "CabFechaSeQuiere");
                CabFechaEnviada = Utilidades.GetCadenaXml(File, leng, "CabFechaEnviada");
                CabRenuncia = Utilidades.GetCadenaXml(File, leng, "CabRenuncia");
                CabToma = Utilidades.GetCadenaXml(File, leng, "CabToma");
            }

            /// <summary>
            /// The name is the report prefix plus day, month and year, an underscore, then hours,
            /// minutes and seconds. Two calls within the same second produce the same path. Each
            /// call also replaces xls_document with a new workbook.
            /// </summary>
            private void GenerarNombreExcel(string informe)
            {
                nameFileXls = informe + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx";
                file_xls = Utilidades.GetPathTmp() + nameFileXls;
                _logger.Info("Ya genero el nombre y antes de generar documento xls " + file_xls);
                xls_document = new UtilidadesExcel();
                xls_document.SetNameFileXls(file_xls);
                _logger.Info("inicializado documento excel");
            }

        /// <summary>
        /// tipoUso and toma are appended verbatim to the WHERE clause, so each must be empty or a
        /// complete condition ending in " AND ". The dates may be empty strings.
        /// </summary>
        public string GenerarXls(string fecha, string fechaFin, string tipoUso, string toma)       
            {
                if (_logger.IsDebugEnabled)
                {
                    _logger.Debug("GenerarXls ExcelTelnoren");
                }
                GenerarNombreExcel("ExcelTelnoren");
                xls_document.AddSheet("Peticiones TELNOREN");
                
                if (_logger.IsDebugEnabled)
                {
                    _logger.Debug("Recuperar Datos");
                }
                recuperarDatos(fecha, fechaFin, tipoUso, toma);
                
                if (_logger.IsDebugEnabled)
                {
                    _logger.Debug("Rellenar Xls");
                }
                RellenarXls();
                
                if (_logger.IsDebugEnabled)
                {
                    _logger.Debug("Cerrar Xls");
                }
                xls_document.SaveExcelFile();

                if (_logger.IsDebugEnabled)
                {
                    _logger.Debug("Devolver nombre de fichero");
                }
                return nameFileXls;
            }


        private void RellenarXls()
        {
            // Row 1 holds the headers and data rows start at row 2, with columns numbered from 0.
            int row = 1;

            if (_logger.IsDebugEnabled)
            {
                _logger.Debug("Cabeceras");
            }
            xls_document.AddCellData(0, row, CabDenominacion, true);
            // The Toma header sits in the second column, matching the clave_pk value written
            // below, so the column order differs from the SELECT order.
            xls_document.AddCellData(1, row, CabToma, true);
            xls_document.AddCellData(2, row, CabTipoUso, true);
            xls_document.AddCellData(3, row, CabCantidadPedida, true);
            xls_document.AddCellData(4, row, CabCantidadConcedida, true);
            xls_document.AddCellData(5, row, CabFechaSeQuiere, true);
            xls_document.AddCellData(6, row, CabFechaEnviada, true);
            xls_document.AddCellData(7, row, CabRenuncia, true);
            row++;
            if (_logger.IsDebugEnabled)
            {
                _logger.Debug("Antes bucle");
            }
            for (int i = 0; i < rsQuery.Count; i++)
            {
                Hashtable row_table = (Hashtable)rsQuery[i];
                string colDenominacion = row_table["denominacion"].ToString();
                string colTipoUso = row_table["tipouso"].ToString();
                // The counts are converted to int so they are written as numbers with the "#,0"
                // format.
                int colCantidadPedida = Convert.ToInt32(row_table["cantidad_pedida"].ToString());
                int colCantidadConcedida = Convert.ToInt32(row_table["cantidad_concedida"].ToString());
                string colFechaSeQuiere = "";
                // An empty value leaves the cell blank. Otherwise the value is parsed with the
                // current culture and written as short-date text.
                if (row_table["fecha_se_quiere"].ToString().Length > 0)
                {
                    colFechaSeQuiere = DateTime.Parse(row_table["fecha_se_quiere"].ToString()).ToShortDateString();
                }
                string colFechaEnviada = "";
                if (row_table["fecha_enviada"].ToString().Length > 0)
                {
                    colFechaEnviada = DateTime.Parse(row_table["fecha_enviada"].ToString()).ToShortDateString();
                }
                string colRenuncia = "No";
                // bool.Parse accepts only "True" or "False" in any letter case, which map to "Sí"
                // or "No".
                if (bool.Parse(row_table["renunciada"].ToString()))
                {
                    colRenuncia = "Sí";
                }
                string colClave_pk = row_table["clave_pk"].ToString();

                xls_document.AddCellData(0, row, colDenominacion, false);
                xls_document.AddCellData(1, row, colClave_pk, false, "#,0.0000");
                xls_document.AddCellData(2, row, colTipoUso, false);
                xls_document.AddCellData(3, row, colCantidadPedida, false, "#,0");
                xls_document.AddCellData(4, row, colCantidadConcedida, false, "#,0");
                xls_document.AddCellData(5, row, colFechaSeQuiere, false);
                xls_document.AddCellData(6, row, colFechaEnviada, false);
                xls_document.AddCellData(7, row, colRenuncia, false);
                row++;
            }
        }

        private void recuperarDatos(string fecha, string fechaFin, string tipoUso, string toma)
        {
            // DISTINCT applies to the whole column list, including id, so rows are collapsed only
            // when every listed column matches.
            string select = "DISTINCT id, denominacion, tipouso, cantidad_pedida, cantidad_concedida, fecha_se_quiere, fecha_enviada, renunciada, clave_pk";
            string from = "peticiones_a_telnoren";

            string where = "";

            // Filtering is skipped only when both dates are empty. When fecha is empty but
            // fechaFin is not, the dates differ, so only the upper bound is added.
            if (!fecha.Equals(fechaFin) || fecha.Length > 0)
            {
                if (fecha.Length > 0)
                {
                    // NoCurrentDateDefault makes a time-only input default to 1/1/0001 instead of
                    // today. Each bound ends in " AND " so that further conditions can follow.
                    DateTime fechaAux = DateTime.Parse(fecha, cultura, DateTimeStyles.NoCurrentDateDefault);
                    where += "fecha_se_quiere >= " + Utilidades.DateTimeToDB(fechaAux) + " AND ";
                }

                if (fechaFin.Length > 0)
                {
                    DateTime fechaAux = DateTime.Parse(fechaFin, cultura, DateTimeStyles.NoCurrentDateDefault);
                    where += "fecha_se_quiere <= " + Utilidades.DateTimeToDB(fechaAux) + " AND ";
                }
            }

            where += tipoUso + toma;

            where += " 1=1";
            // The trailing " 1=1" closes the final " AND " of earlier fragments and keeps the
            // clause valid when every filter is empty.
            string orderby = "fecha_se_quiere,denominacion,tipouso";
            database.SetSelect(select);
            database.SetFrom(from, "", "");
            database.SetWhere(where);
            database.SetOrderBy(orderby);
            // The rows are stored for RellenarXls, and they keep the ORDER BY sequence: by date,
            // then denominacion, then tipouso.
            rsQuery = database.EjecutaSelect();
        }
    }
}
