// Stand-in for System.Windows.Forms.DataVisualization.Charting (Mono's copy throws): a chart that
// binds its series to a data source and draws each as a line, with the members the program uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum Docking { Top, Right, Bottom, Left }

    public enum ChartElementType { Nothing, DataPoint }

    public class DataPoint
    {
        public string AxisLabel { get; set; }
        public double[] YValues { get; set; }
    }

    public class Series
    {
        public Series(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public string XValueMember { get; set; }
        public string YValueMembers { get; set; }
        /// <summary>
        /// A series here defaults to SteelBlue, whereas the library leaves Color empty and assigns
        /// one from its palette.
        /// </summary>
        public Color Color { get; set; } = Color.SteelBlue;
        public int BorderWidth { get; set; } = 1;
        public List<DataPoint> Points { get; } = new List<DataPoint>();
    }

    public class Legend
    {
        public int TextWrapThreshold { get; set; }
        /// <summary>
        /// Legends are stored but OnPaint never draws them, unlike the library's Chart.
        /// </summary>
        public Docking Docking { get; set; }
    }

    public class HitTestResult
    {
        public ChartElementType ChartElementType { get; set; }
        public object Object { get; set; }
    }

    public class Chart : Control
    {
        public Chart()
        {
            DoubleBuffered = true;
        }

        public object DataSource { get; set; }
        public List<Series> Series { get; } = new List<Series>();
        public List<Legend> Legends { get; } = new List<Legend>();

        /// <summary>
        /// Fills each series' points from the rows of the data source: the label from its
        /// XValueMember column, the value from its YValueMembers column.
        /// </summary>
        public void DataBind()
        {
            var rows = (DataSource as IEnumerable ?? new object[0]).Cast<object>().ToList();
            var properties = rows.Count > 0 ? TypeDescriptor.GetProperties(rows[0]) : null;
            foreach (Series series in Series)
            {
                series.Points.Clear();
                foreach (object row in rows)
                {
                    object label = properties[series.XValueMember].GetValue(row);
                    object value = properties[series.YValueMembers].GetValue(row);
                    series.Points.Add(new DataPoint
                    {
                        AxisLabel = Convert.ToString(label),
                        YValues = new[] { value == null || value is DBNull ? 0 : Convert.ToDouble(value) }
                    });
                }
            }
            Invalidate();
        }

        private PointF Position(int index, int count, double value, double max)
        {
            float x = count <= 1 ? Width / 2f : 10 + index * (Width - 20f) / (count - 1);
            float y = (float)(Height - 20 - (max <= 0 ? 0 : value / max * (Height - 40)));
            return new PointF(x, y);
        }

        private double Max()
        {
            return Series.SelectMany(s => s.Points).Select(p => p.YValues[0]).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// Draws only lines and small point circles, with no axes, labels, legend or chart types,
        /// unlike the library's Chart.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            double max = Max();
            foreach (Series series in Series.Where(s => s.Points.Count > 0))
            {
                var points = series.Points.Select((p, i) => Position(i, series.Points.Count, p.YValues[0], max)).ToArray();
                using (var pen = new Pen(series.Color, series.BorderWidth))
                {
                    if (points.Length > 1)
                        e.Graphics.DrawLines(pen, points);
                    foreach (PointF point in points)
                        e.Graphics.DrawEllipse(pen, point.X - 2, point.Y - 2, 4, 4);
                }
            }
        }

        /// <summary>
        /// The data points within five pixels of (x, y).
        /// </summary>
        public HitTestResult[] HitTest(int x, int y, bool ignoreTransparent, params ChartElementType[] requestedElements)
        {
            double max = Max();
            var hits = new List<HitTestResult>();
            foreach (Series series in Series)
            {
                for (int i = 0; i < series.Points.Count; i++)
                {
                    PointF p = Position(i, series.Points.Count, series.Points[i].YValues[0], max);
                    if (Math.Abs(p.X - x) <= 5 && Math.Abs(p.Y - y) <= 5)
                        hits.Add(new HitTestResult { ChartElementType = ChartElementType.DataPoint, Object = series.Points[i] });
                }
            }
            return hits.ToArray();
        }
    }
}
