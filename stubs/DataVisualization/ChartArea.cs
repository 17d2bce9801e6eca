// Stand-in for the framework's chart control (System.Windows.Forms.DataVisualization.Charting):
// a chart area with its two axes, their tick marks, grids and labels, and the cursor settings.
using System.Collections.ObjectModel;
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum ChartDashStyle
    {
        NotSet,
        Dash,
        DashDot,
        DashDotDot,
        Dot,
        Solid
    }

    /// <summary>
    /// Lines at every Interval from the axis minimum plus IntervalOffset; an Interval of 0 takes
    /// the axis' own.
    /// </summary>
    public class Grid
    {
        public Grid(bool enabled, Color lineColor)
        {
            Enabled = enabled;
            LineColor = lineColor;
        }

        public bool Enabled { get; set; }
        public double Interval { get; set; }
        public double IntervalOffset { get; set; }
        public Color LineColor { get; set; }
    }

    public class TickMark : Grid
    {
        public TickMark(bool enabled)
            : base(enabled, Color.Black)
        {
        }
    }

    public class LabelStyle
    {
        public double Interval { get; set; }
        public double IntervalOffset { get; set; }
    }

    public class Cursor
    {
        public Cursor()
        {
            LineColor = Color.Red;
            LineWidth = 1;
            LineDashStyle = ChartDashStyle.Solid;
        }

        public Color LineColor { get; set; }
        public int LineWidth { get; set; }
        public ChartDashStyle LineDashStyle { get; set; }
    }

    public class Axis
    {
        public Axis()
        {
            Minimum = double.NaN;
            Maximum = double.NaN;
            Title = string.Empty;
            MajorTickMark = new TickMark(true);
            MinorTickMark = new TickMark(false);
            MajorGrid = new Grid(true, Color.Black);
            MinorGrid = new Grid(false, Color.Black);
            LabelStyle = new LabelStyle();
        }

        /// <summary>NaN: taken from the data.</summary>
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public string Title { get; set; }
        public TickMark MajorTickMark { get; private set; }
        public TickMark MinorTickMark { get; private set; }
        public Grid MajorGrid { get; private set; }
        public Grid MinorGrid { get; private set; }
        public LabelStyle LabelStyle { get; private set; }

        /// <summary>
        /// The values from min to max at a grid's interval and offset; the major interval, then a
        /// fifth of the range, where the grid has none.
        /// </summary>
        internal double[] Positions(double min, double max, double interval, double offset)
        {
            if (!(interval > 0.0))
            {
                interval = (MajorTickMark.Interval > 0.0) ? MajorTickMark.Interval : (max - min) / 5.0;
                offset = (MajorTickMark.Interval > 0.0) ? MajorTickMark.IntervalOffset : 0.0;
            }
            if (!(interval > 0.0) || (max - min) / interval > 1000.0)
            {
                return new double[0];
            }
            Collection<double> values = new Collection<double>();
            for (double v = min + offset; v <= max + interval * 1e-9; v += interval)
            {
                values.Add(v);
            }
            double[] result = new double[values.Count];
            values.CopyTo(result, 0);
            return result;
        }
    }

    public class ChartArea
    {
        public ChartArea()
        {
            Name = string.Empty;
            AxisX = new Axis();
            AxisY = new Axis();
            CursorX = new Cursor();
        }

        public string Name { get; set; }
        public Axis AxisX { get; private set; }
        public Axis AxisY { get; private set; }
        public Cursor CursorX { get; private set; }
    }

    public class ChartAreaCollection : ChartElementCollection<ChartArea>
    {
    }
}
