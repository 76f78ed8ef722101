// Stand-in for System.Windows.Forms.DataVisualization.Charting, which throws
// NotImplementedException under Mono: the members the monitor calls. It draws a time axis, a
// value axis, each series' points as a line and a legend of the series names.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>
    /// Adding or removing points, or adding or clearing series, invalidates the owning Chart.
    /// OnPaint then scales every series against one X range and one Y range taken from all points
    /// of all series, and the Y range always includes zero.
    /// </summary>
    public enum ChartValueType { Auto, Double, DateTime }
    public enum SeriesChartType { Line, FastLine }
    public enum ChartColorPalette { None, BrightPastel }

    public class DataPoint
    {
        public double XValue { get; set; }
        public double[] YValues { get; set; }
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        readonly Series series;
        internal DataPointCollection(Series series) { this.series = series; }

        public int AddXY(object xValue, params object[] yValue)
        {
            double x = xValue is DateTime ? ((DateTime)xValue).ToOADate() : Convert.ToDouble(xValue);
            Add(new DataPoint { XValue = x, YValues = yValue.Select(Convert.ToDouble).ToArray() });
            return Count - 1;
        }
        protected override void InsertItem(int index, DataPoint item) { base.InsertItem(index, item); series.Changed(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); series.Changed(); }
        protected override void ClearItems() { base.ClearItems(); series.Changed(); }
    }

    public class Series
    {
        public Series() { Points = new DataPointCollection(this); }
        public string Name { get; set; }
        public string YValueMembers { get; set; }
        public string XValueMember { get; set; }
        public ChartValueType XValueType { get; set; }
        public SeriesChartType ChartType { get; set; }
        public Color Color { get; set; }
        public int BorderWidth { get; set; } = 1;
        public bool IsValueShownAsLabel { get; set; }
        public string ToolTip { get; set; }
        public string LegendToolTip { get; set; }
        public ChartColorPalette Palette { get; set; }
        public DataPointCollection Points { get; private set; }
        internal Chart Chart;
        internal void Changed() { Chart?.Invalidate(); }
    }

    public class Axis
    {
        public string Title { get; set; }
    }

    public class ChartArea3DStyle
    {
        public bool Enable3D { get; set; }
    }

    public class ChartArea
    {
        public string Name { get; set; }
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
        public ChartArea3DStyle Area3DStyle { get; } = new ChartArea3DStyle();
    }

    public class Legend
    {
        public string Name { get; set; }
    }

    public class SeriesCollection : Collection<Series>
    {
        readonly Chart chart;
        internal SeriesCollection(Chart chart) { this.chart = chart; }
        protected override void InsertItem(int index, Series item)
        {
            item.Chart = chart;
            if (string.IsNullOrEmpty(item.Name)) item.Name = "Series" + (Count + 1);
            base.InsertItem(index, item);
            chart.Invalidate();
        }
        protected override void ClearItems() { base.ClearItems(); chart.Invalidate(); }
    }

    public class Chart : Control
    {
        public Chart()
        {
            Series = new SeriesCollection(this);
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            BackColor = Color.White;
        }
        public SeriesCollection Series { get; private set; }
        public Collection<ChartArea> ChartAreas { get; } = new Collection<ChartArea>();
        public Collection<Legend> Legends { get; } = new Collection<Legend>();

        /// <summary>
        /// Unlike the library, this stub plots only YValues[0] and always labels X as an OLE date,
        /// whatever XValueType says. It never uses ChartType, Palette, ToolTip, LegendToolTip or
        /// Area3DStyle.Enable3D, all of which the library applies.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            var area = ChartAreas.FirstOrDefault() ?? new ChartArea();
            var points = Series.SelectMany(s => s.Points).ToList();
            int legendWidth = Legends.Count > 0 ? 140 : 0;
            var plot = new Rectangle(60, 20, Math.Max(10, Width - 80 - legendWidth), Math.Max(10, Height - 60));

            double minX = points.Count > 0 ? points.Min(p => p.XValue) : 0, maxX = points.Count > 0 ? points.Max(p => p.XValue) : 1;
            double minY = Math.Min(0, points.Count > 0 ? points.Min(p => p.YValues[0]) : 0), maxY = points.Count > 0 ? points.Max(p => p.YValues[0]) : 1;
            if (maxX <= minX) maxX = minX + 1;
            if (maxY <= minY) maxY = minY + 1;
            Func<DataPoint, PointF> toScreen = p => new PointF(
                (float)(plot.Left + (p.XValue - minX) / (maxX - minX) * plot.Width),
                (float)(plot.Bottom - (p.YValues[0] - minY) / (maxY - minY) * plot.Height));

            g.DrawLine(Pens.Black, plot.Left, plot.Bottom, plot.Right, plot.Bottom);
            g.DrawLine(Pens.Black, plot.Left, plot.Top, plot.Left, plot.Bottom);
            g.DrawString(maxY.ToString("G6"), Font, Brushes.Black, 2, plot.Top - 6);
            g.DrawString(minY.ToString("G6"), Font, Brushes.Black, 2, plot.Bottom - 6);
            if (points.Count > 0)
            {
                g.DrawString(DateTime.FromOADate(minX).ToLongTimeString(), Font, Brushes.Black, plot.Left, plot.Bottom + 4);
                g.DrawString(DateTime.FromOADate(maxX).ToLongTimeString(), Font, Brushes.Black, plot.Right - 60, plot.Bottom + 4);
            }
            g.DrawString(area.AxisX.Title, Font, Brushes.Black, plot.Left + plot.Width / 2, plot.Bottom + 20);
            g.DrawString(area.AxisY.Title, Font, Brushes.Black, 2, 2);

            int legendY = plot.Top;
            foreach (var s in Series)
            {
                using (var pen = new Pen(s.Color, s.BorderWidth))
                {
                    var line = s.Points.Select(toScreen).ToArray();
                    if (line.Length > 1) g.DrawLines(pen, line);
                    foreach (var p in line) g.DrawEllipse(pen, p.X - 2, p.Y - 2, 4, 4);
                    if (s.IsValueShownAsLabel && s.Points.Count > 0)
                        g.DrawString(s.Points.Last().YValues[0].ToString("G6"), Font, Brushes.Black, line.Last());
                }
                if (legendWidth > 0)
                {
                    using (var brush = new SolidBrush(s.Color)) g.FillRectangle(brush, plot.Right + 10, legendY + 3, 10, 10);
                    g.DrawString(s.Name, Font, Brushes.Black, plot.Right + 24, legendY);
                    legendY += 18;
                }
            }
        }
    }
}
