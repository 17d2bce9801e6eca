// Stand-in for the framework's chart control (System.Windows.Forms.DataVisualization.Charting):
// a series of data points, drawn as a line.
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType
    {
        Line,
        FastLine
    }

    public class DataPoint
    {
        public DataPoint(double xValue, double yValue)
        {
            XValue = xValue;
            YValues = new double[] { yValue };
        }

        public double XValue { get; set; }
        public double[] YValues { get; set; }
    }

    public class DataPointCollection : ChartElementCollection<DataPoint>
    {
        public DataPoint AddXY(double xValue, double yValue)
        {
            DataPoint point = new DataPoint(xValue, yValue);
            Add(point);
            return point;
        }
    }

    public class Series
    {
        public Series()
        {
            Name = string.Empty;
            ChartArea = string.Empty;
            ChartType = SeriesChartType.Line;
            Color = Color.Empty;
            BorderWidth = 1;
            Points = new DataPointCollection();
        }

        public string Name { get; set; }
        /// <summary>The name of the chart area the series is drawn in; "" for the first one.</summary>
        public string ChartArea { get; set; }
        public SeriesChartType ChartType { get; set; }
        public Color Color { get; set; }
        public int BorderWidth { get; set; }
        public DataPointCollection Points { get; private set; }
    }

    public class SeriesCollection : ChartElementCollection<Series>
    {
        protected override void InsertItem(int index, Series item)
        {
            // The chart also redraws when the points of a series it holds change.
            item.Points.Changed = Changed;
            base.InsertItem(index, item);
        }
    }
}
