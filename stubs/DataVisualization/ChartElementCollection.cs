// Stand-in for the framework's chart control (System.Windows.Forms.DataVisualization.Charting):
// the base of the chart's collections, which tells the chart of each change so that it redraws.
using System.Collections.ObjectModel;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class ChartElementCollection<T> : Collection<T>
    {
        /// <summary>Called after each change; the chart's Invalidate, handed on to a series' points.</summary>
        internal Action Changed { get; set; }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            OnChanged();
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnChanged();
        }

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed();
            }
        }
    }
}
