// Stand-in for .NET Framework's System.Windows.Forms.DataVisualization.Charting (the WinForms
// chart control). Mono ships that assembly, but its Chart is a WinForms control that needs an X
// display, and its ChartArea leaves AxisX/AxisY null, so GraficoFactura (QUAVALIO/GraficoFactura.cs) can't draw
// there. This keeps only the members GraficoFactura uses and draws a column chart with
// System.Drawing (libgdiplus, no display needed): one bar per point, in the point's colour, its
// value over it when asked, the category under it, and the axes' titles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum ChartImageFormat { Jpeg, Png, Bmp, Gif }
    public enum SeriesChartType { Column }
    [Flags] public enum LabelAutoFitStyles { None = 0 }

    public class LabelStyle { public Font Font { get; set; } }

    public class Axis
    {
        public LabelAutoFitStyles LabelAutoFitStyle { get; set; }
        public LabelStyle LabelStyle { get; } = new LabelStyle();
        public string Title { get; set; }
        public Font TitleFont { get; set; }
    }

    public class ChartArea
    {
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
    }

    public class DataPoint
    {
        public string AxisLabel { get; set; }
        public double YValue { get; set; }
        public Color Color { get; set; }
    }

    public class DataPointCollection : List<DataPoint>
    {
        // Category values (xValue) with the first set of y values, one point each.
        public void DataBindXY(IEnumerable xValue, params IEnumerable[] yValues)
        {
            Clear();
            var y = yValues[0].Cast<object>().Select(Convert.ToDouble).ToList();
            int i = 0;
            foreach (object x in xValue)
                Add(new DataPoint { AxisLabel = Convert.ToString(x), YValue = y[i++] });
        }
    }

    public class Series
    {
        public string Name { get; set; }
        public SeriesChartType ChartType { get; set; }
        public Font Font { get; set; }
        public bool IsValueShownAsLabel { get; set; }
        public DataPointCollection Points { get; } = new DataPointCollection();
    }

    public class SeriesCollection : List<Series>
    {
        public Series this[string name] { get { return this.First(s => s.Name == name); } }
    }

    public class Chart
    {
        public Size Size { get; set; } = new Size(300, 300);
        public List<ChartArea> ChartAreas { get; } = new List<ChartArea>();
        public SeriesCollection Series { get; } = new SeriesCollection();

        public void Invalidate() { }

        public void SaveImage(string imageFileName, ChartImageFormat format)
        {
            using (var imagen = new Bitmap(Size.Width, Size.Height))
            using (Graphics g = Graphics.FromImage(imagen))
            {
                g.Clear(Color.White);
                Axis x = ChartAreas.Count > 0 ? ChartAreas[0].AxisX : new Axis(), y = ChartAreas.Count > 0 ? ChartAreas[0].AxisY : new Axis();
                Font etiqueta = x.LabelStyle.Font ?? SystemFonts.DefaultFont, titulo = x.TitleFont ?? etiqueta;
                int margen = (int)(Size.Height * 0.15), ancho = Size.Width - 2 * margen, alto = Size.Height - 2 * margen;
                var puntos = Series.SelectMany(s => s.Points.Select(p => new { s, p })).ToList();
                double maximo = Math.Max(1, puntos.Select(sp => sp.p.YValue).DefaultIfEmpty(0).Max());
                g.DrawLine(Pens.Black, margen, margen, margen, margen + alto);
                g.DrawLine(Pens.Black, margen, margen + alto, margen + ancho, margen + alto);
                for (int i = 0; i < puntos.Count; i++)
                {
                    var sp = puntos[i];
                    int hueco = ancho / puntos.Count, alto_barra = (int)(alto * sp.p.YValue / maximo * 0.9);
                    var barra = new Rectangle(margen + i * hueco + hueco / 4, margen + alto - alto_barra, hueco / 2, alto_barra);
                    using (var pincel = new SolidBrush(sp.p.Color.IsEmpty ? Color.SteelBlue : sp.p.Color)) g.FillRectangle(pincel, barra);
                    g.DrawString(sp.p.AxisLabel ?? "", etiqueta, Brushes.Black, barra.X, margen + alto + 5);
                    if (sp.s.IsValueShownAsLabel)
                        g.DrawString(sp.p.YValue.ToString(), sp.s.Font ?? etiqueta, Brushes.Black, barra.X, barra.Y - (sp.s.Font ?? etiqueta).Height);
                }
                g.DrawString(x.Title ?? "", titulo, Brushes.Black, margen + ancho / 2, Size.Height - margen / 2);
                g.DrawString(y.Title ?? "", y.TitleFont ?? titulo, Brushes.Black, 5, 5);
                // Through a managed stream, so the path is opened as the rest of the program opens
                // its files (under Mono with MONO_IOMAP, also the Windows-style ones).
                using (var fichero = new System.IO.FileStream(imageFileName, System.IO.FileMode.Create))
                    imagen.Save(fichero, format == ChartImageFormat.Png ? ImageFormat.Png : format == ChartImageFormat.Bmp ? ImageFormat.Bmp
                        : format == ChartImageFormat.Gif ? ImageFormat.Gif : ImageFormat.Jpeg);
            }
        }
    }
}
