// Stand-in for the framework's chart control (System.Windows.Forms.DataVisualization.Charting):
// the control. It draws its first chart area: the plot frame, the grid lines and tick marks of
// both axes with the values at the major interval, the axis titles, and each series as a line.
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>
    /// Paints only the first chart area: a plot inset by fixed margins, axis limits taken from set
    /// values or the data, then grids, frame, ticks, value labels, titles and each series as a
    /// polyline clipped to the plot; changes to areas, series or points repaint it.
    /// </summary>
    public class Chart : Control, ISupportInitialize
    {
        private const int m_iMarginLeft = 60;
        private const int m_iMarginRight = 15;
        private const int m_iMarginTop = 10;
        private const int m_iMarginBottom = 45;

        public Chart()
        {
            // Like the framework's chart, it redraws whenever its areas, series or points change.
            ChartAreas = new ChartAreaCollection() { Changed = Invalidate };
            Series = new SeriesCollection() { Changed = Invalidate };
            BackColor = Color.White;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public ChartAreaCollection ChartAreas { get; private set; }
        public SeriesCollection Series { get; private set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            Invalidate();
        }

        /// <summary>The axis limits: as set, else those of the data of the area's series.</summary>
        private void Limits(ChartArea area, Axis axis, bool bX, out double min, out double max)
        {
            min = axis.Minimum;
            max = axis.Maximum;
            double dataMin = double.MaxValue, dataMax = double.MinValue;
            foreach (Series series in Series)
            {
                foreach (DataPoint point in series.Points)
                {
                    double v = bX ? point.XValue : point.YValues[0];
                    dataMin = Math.Min(dataMin, v);
                    dataMax = Math.Max(dataMax, v);
                }
            }
            // Unset limits take the exact data range here, or 0 to 1 with no points; the
            // framework's chart rounds automatic limits and by default starts the Y axis from
            // zero.
            if (double.IsNaN(min)) min = (dataMin <= dataMax) ? dataMin : 0.0;
            if (double.IsNaN(max)) max = (dataMin <= dataMax) ? dataMax : 1.0;
            if (max <= min) max = min + 1.0;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (ChartAreas.Count == 0)
            {
                return;
            }
            // Only this first area is drawn, while the framework's chart lays out and draws every
            // area in the collection.
            ChartArea area = ChartAreas[0];
            Graphics g = e.Graphics;
            Rectangle plot = new Rectangle(m_iMarginLeft, m_iMarginTop, Width - m_iMarginLeft - m_iMarginRight, Height - m_iMarginTop - m_iMarginBottom);
            if (plot.Width < 10 || plot.Height < 10)
            {
                return;
            }
            double xMin, xMax, yMin, yMax;
            Limits(area, area.AxisX, true, out xMin, out xMax);
            Limits(area, area.AxisY, false, out yMin, out yMax);
            Func<double, float> px = x => (float)(plot.Left + (x - xMin) / (xMax - xMin) * plot.Width);
            Func<double, float> py = y => (float)(plot.Bottom - (y - yMin) / (yMax - yMin) * plot.Height);

            // Grids first, then the frame, the ticks and values, the titles and the series.
            foreach (Grid grid in new Grid[] { area.AxisX.MinorGrid, area.AxisX.MajorGrid })
            {
                if (!grid.Enabled) continue;
                using (Pen pen = new Pen(grid.LineColor))
                {
                    foreach (double x in area.AxisX.Positions(xMin, xMax, grid.Interval, grid.IntervalOffset))
                        g.DrawLine(pen, px(x), plot.Top, px(x), plot.Bottom);
                }
            }
            foreach (Grid grid in new Grid[] { area.AxisY.MinorGrid, area.AxisY.MajorGrid })
            {
                if (!grid.Enabled) continue;
                using (Pen pen = new Pen(grid.LineColor))
                {
                    foreach (double y in area.AxisY.Positions(yMin, yMax, grid.Interval, grid.IntervalOffset))
                        g.DrawLine(pen, plot.Left, py(y), plot.Right, py(y));
                }
            }
            g.DrawRectangle(Pens.Black, plot);

            foreach (TickMark tick in new TickMark[] { area.AxisX.MinorTickMark, area.AxisX.MajorTickMark })
            {
                if (!tick.Enabled) continue;
                int len = (tick == area.AxisX.MajorTickMark) ? 5 : 3;
                using (Pen pen = new Pen(tick.LineColor))
                {
                    foreach (double x in area.AxisX.Positions(xMin, xMax, tick.Interval, tick.IntervalOffset))
                        g.DrawLine(pen, px(x), plot.Bottom, px(x), plot.Bottom + len);
                }
            }
            foreach (TickMark tick in new TickMark[] { area.AxisY.MinorTickMark, area.AxisY.MajorTickMark })
            {
                if (!tick.Enabled) continue;
                int len = (tick == area.AxisY.MajorTickMark) ? 5 : 3;
                using (Pen pen = new Pen(tick.LineColor))
                {
                    foreach (double y in area.AxisY.Positions(yMin, yMax, tick.Interval, tick.IntervalOffset))
                        g.DrawLine(pen, plot.Left - len, py(y), plot.Left, py(y));
                }
            }

            using (StringFormat center = new StringFormat() { Alignment = StringAlignment.Center })
            using (StringFormat right = new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center })
            {
                foreach (double x in area.AxisX.Positions(xMin, xMax, area.AxisX.LabelStyle.Interval, area.AxisX.LabelStyle.IntervalOffset))
                    g.DrawString(Math.Round(x, 6).ToString("G5"), Font, Brushes.Black, px(x), plot.Bottom + 6, center);
                foreach (double y in area.AxisY.Positions(yMin, yMax, area.AxisY.LabelStyle.Interval, area.AxisY.LabelStyle.IntervalOffset))
                    g.DrawString(Math.Round(y, 6).ToString("G5"), Font, Brushes.Black, plot.Left - 7, py(y), right);
                g.DrawString(area.AxisX.Title, Font, Brushes.Black, plot.Left + plot.Width / 2, plot.Bottom + 24, center);
                GraphicsState state = g.Save();
                g.TranslateTransform(4, plot.Top + plot.Height / 2);
                g.RotateTransform(-90);
                g.DrawString(area.AxisY.Title, Font, Brushes.Black, 0, 0, center);
                g.Restore(state);
            }

            Region clip = g.Clip;
            g.SetClip(plot);
            foreach (Series series in Series)
            {
                if (series.ChartArea != string.Empty && series.ChartArea != area.Name || series.Points.Count < 2)
                {
                    continue;
                }
                PointF[] points = new PointF[series.Points.Count];
                for (int i = 0; i < points.Length; i++)
                {
                    points[i] = new PointF(px(series.Points[i].XValue), py(series.Points[i].YValues[0]));
                }
                // Every series is drawn as a line here, whereas the framework draws each series by
                // its chart type.
                using (Pen pen = new Pen(series.Color.IsEmpty ? Color.SteelBlue : series.Color, series.BorderWidth))
                {
                    g.DrawLines(pen, points);
                }
            }
            g.Clip = clip;
        }
    }
}
