/*
 * Builds a column chart that compares one invoice's agricultural consumption per hectare with the
 * per-hectare average of the billing period it belongs to. CreateChart first sums the invoice's
 * agricultural consumption and reads its billing period, then sums the irrigated surface linked to
 * the invoice. It calls CalculateConsumoMedio for the period average and passes both rounded
 * figures to GenerateChart, which writes a JPEG to the temporary folder. The same inherited
 * database object runs every query, so each query sets its select, from, where and group-by parts
 * again before executing.
 */
using System;
using System.Collections;
using log4net;
using System.Windows.Forms.DataVisualization.Charting;
using System.Drawing;
using System.Diagnostics;

namespace QUAVALIO
{
    /// <summary>
    /// Clase GraficoFactura para generar el gráfico comparativo entre el consumo por hectárea de una factura y el consumo medio de su facturación
    /// </summary>
    public class GraficoFactura : CapaNegocioBase
    {
        /// <summary>
        /// Starts at -1 and is overwritten only when CreateChart reaches the average calculation,
        /// so it keeps the last computed average between calls.
        /// </summary>
        private int consumoMedioContadores = -1;

        private static readonly ILog _logger = LogManager.GetLogger("GraficoFactura");

        /// <summary>
        /// Constructor de la clase GraficoFactura
        /// </summary>
        public GraficoFactura(): base()
        {
        }

        /// <summary>
        /// Returns the image path, or an empty string when the invoice has no agricultural
        /// consumption, no linked surface, or a surface total of zero.
        /// </summary>
        public String CreateChart(String fechaInicio, String fechaFin, int idUsuario, int idFactura)
        {
            int consumoUsuario = 0;
            double superficieTotal = 0;
            double consumoTotal = 0;
            int idFacturacion = 0;

            // Restricts the join to rows of this invoice whose use type is 'Agrícola', so other
            // uses do not count toward consumption.
            String query = "factura.id = rel_consumo_contador_factura.id_factura AND";
            query += " factura.id = " + idFactura.ToString() + " AND tipo_uso = 'Agrícola'";
            database.SetSelect("sum(rel_consumo_contador_factura.consumo), rel_consumo_contador_factura.tipo_uso, factura.id, factura.id_facturacion");
            database.SetFrom("factura, rel_consumo_contador_factura", "", "");
            database.SetWhere(query);
            database.SetGroupBy("factura.id, factura.id_facturacion, rel_consumo_contador_factura.tipo_uso");
            ArrayList resultado = null;
            _logger.Debug("Antes de recorrer la lista de consumo para recuperar los datos");
            resultado = database.EjecutaSelect();
            // An empty result means the invoice has no agricultural readings, and execution falls
            // through to the empty-string return.
            if (resultado.Count > 0)
            {
                Hashtable row = Utilidades.LeerArray(resultado);
                
                // The row key joins the aggregate and column names with underscores, and the
                // grouping leaves one row per invoice, billing period and use type.
                consumoTotal = Double.Parse(row["sum_rel_consumo_contador_factura_consumo"].ToString());
                idFacturacion = int.Parse(row["id_facturacion"].ToString());
                // The inner DISTINCT keeps one row per use and surface, so a parcel reached
                // through several meter readings adds its hectares only once to the sum.
                String query2 = "SELECT sum(t.superficie) as sum_superficie, t.id_factura FROM (SELECT distinct uso_agricola.superficie, factura.id as id_factura, uso.id FROM uso, uso_agricola,consumo_uso_contador, rel_consumo_contador_factura, factura";
                query2 += " WHERE uso.id = uso_agricola.id_uso AND uso.id = consumo_uso_contador.id_uso AND consumo_uso_contador.id_factura = rel_consumo_contador_factura.id AND rel_consumo_contador_factura.id_factura = factura.id AND factura.id = " + idFactura.ToString();
                query2 += " ) as t GROUP BY t.id_factura";
                String columnasRes2 = "sum_superficie,id_facturacion";
                resultado = database.EjecutaSelect(query2, columnasRes2);
                if (resultado.Count > 0)
                {
                    row = Utilidades.LeerArray(resultado);
                    superficieTotal = Double.Parse(row["sum_superficie"].ToString());
                    // The average is computed only after the invoice's own consumption and surface
                    // are known, and it runs before the zero-surface check.
                    consumoMedioContadores = CalculateConsumoMedio(idFacturacion); 
                    _logger.Debug("llego justo antes de calcular consumo usuario");
                    // Guards the division so that an invoice with zero hectares produces no chart
                    // instead of an infinite ratio.
                    if (superficieTotal > 0)
                    {
                            // Example: 1500 m3 over 2.4 ha gives 625. Math.Round with no mode
                            // rounds halves to even, so 2.5 becomes 2.
                            consumoUsuario = (int)Math.Round(consumoTotal / superficieTotal, 0);
                            _logger.Debug("Generar Grafico");
                            String pathOutFile = GenerateChart(idFactura, consumoMedioContadores, consumoUsuario);

                           return pathOutFile;
                            
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Mirrors the invoice queries but filters and groups by billing period, giving total
        /// agricultural consumption divided by distinct agricultural surface across all its
        /// invoices.
        /// </summary>
        private int CalculateConsumoMedio(int idFacturacion)
        {
            String query = "factura.id = rel_consumo_contador_factura.id_factura AND";
            query += " factura.id_facturacion = " + idFacturacion.ToString() + " AND tipo_uso = 'Agrícola'";
            database.SetSelect("sum(rel_consumo_contador_factura.consumo), rel_consumo_contador_factura.tipo_uso, factura.id_facturacion");
            database.SetFrom("factura, rel_consumo_contador_factura", "", "");
            database.SetWhere(query);
            database.SetGroupBy("factura.id_facturacion, rel_consumo_contador_factura.tipo_uso");
            ArrayList resultado = null;
            _logger.Debug("Antes de recorrer la lista de consumo para recuperar los datos");
            resultado = database.EjecutaSelect();
            double superficieTotal = 0;
            double consumoTotal = 0;
            if (resultado.Count > 0)
            {
                Hashtable row = Utilidades.LeerArray(resultado);
                consumoTotal = Double.Parse(row["sum_rel_consumo_contador_factura_consumo"].ToString());
                _logger.Debug("EL CONSUMO MEDIO ES " + consumoTotal.ToString());
                // Selecting the billing period with the surface and use id keeps equal surfaces
                // from separate uses as separate rows, so both are summed.
                String query2 = "SELECT sum(t.superficie) as sum_superficie, t.id_facturacion FROM (SELECT distinct uso_agricola.superficie,factura.id_facturacion, uso.id FROM uso, uso_agricola,consumo_uso_contador, rel_consumo_contador_factura,factura";
                query2 += " WHERE uso.id = uso_agricola.id_uso AND uso.id = consumo_uso_contador.id_uso AND consumo_uso_contador.id_factura = rel_consumo_contador_factura.id AND rel_consumo_contador_factura.id_factura = factura.id AND factura.id_facturacion = " + idFacturacion.ToString();
                query2 += " ) as t GROUP BY t.id_facturacion";
                String columnasRes2 = "sum_superficie,id_facturacion";
                resultado = database.EjecutaSelect(query2, columnasRes2);
                if (resultado.Count > 0)
                {
                    row = Utilidades.LeerArray(resultado);
                    superficieTotal = Double.Parse(row["sum_superficie"].ToString());
                    _logger.Debug("LAS HAS TOTALES SON " + superficieTotal.ToString());
                    if (superficieTotal > 0)
                    {
                        // Example: 12000 m3 over 30 ha in the period returns 400.
                        return (int)Math.Round(consumoTotal / superficieTotal, 0);
                    }
                }
            }
            // Zero is returned when the period has no agricultural consumption, no surface, or
            // zero hectares, and the chart then shows a zero average bar.
            return 0;
        }

        /// <summary>
        /// Uses a fixed 1000x750 size and large fonts so the labels stay readable in the saved
        /// image.
        /// </summary>
        public String GenerateChart(int idFactura, int consumoMedio, int consumoUsuario)
        {
            _logger.Info("Entro en TestChart");

            // Despite their names, these strings are the X-axis categories and the integers are
            // the bar heights, and their positions line up pairwise.
            String[] yValues = { "Mi Consumo", "Consumo Medio"};
            int[] xValues = {consumoUsuario, consumoMedio};
            Chart item1 = new Chart();
            item1.Size = new Size(1000, 750);
            ChartArea chartArea = new ChartArea();
            chartArea.AxisX.LabelAutoFitStyle = LabelAutoFitStyles.None;
            chartArea.AxisY.LabelAutoFitStyle = LabelAutoFitStyles.None;
            chartArea.AxisX.LabelStyle.Font = new Font("Consolas", 28F);
            chartArea.AxisY.LabelStyle.Font = new Font("Consolas", 28F);
            chartArea.AxisX.Title = "Consumo";
            chartArea.AxisY.Title = "m3/ha";
            chartArea.AxisX.TitleFont = new Font("Consolas", 32F);
            chartArea.AxisY.TitleFont = new Font("Consolas", 32F);
            item1.ChartAreas.Add(chartArea);
            Series series = new Series();
            series.Name = "Series1";
            series.ChartType = SeriesChartType.Column;
            series.Font = new Font("Consolas", 22F, FontStyle.Bold);
            series.IsValueShownAsLabel = true;
            item1.Series.Add(series);
            // Binding pairs each label with its value, so Points[0] is the invoice bar and
            // Points[1] is the average bar, which the two colour lines rely on.
            item1.Series["Series1"].Points.DataBindXY(yValues, new System.Collections.IEnumerable[] { xValues });
            item1.Series["Series1"].Points[0].Color = Color.LightBlue;
            item1.Series["Series1"].Points[1].Color = Color.LightGreen;
            _logger.Debug("Dibujar Grafico");
            item1.Invalidate();
            _logger.Info("Justo antes de grabar fichero chartFact" + idFactura.ToString() + ".jpg");
            // The file name depends only on the invoice id, so each run for the same invoice
            // writes to the same path, and the returned string is built the same way.
            item1.SaveImage(Utilidades.GetPathTmp() + "chartFact" + idFactura.ToString() + ".jpg", ChartImageFormat.Jpeg);

            return Utilidades.GetPathTmp() + "chartFact" + idFactura.ToString() + ".jpg";
        }
    }
}
