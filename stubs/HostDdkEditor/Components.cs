// Stand-in for the host data system's DDK, instrument method editor side: the controls a page puts
// on itself to edit the method. Each is bound by its SymbolPath (relative to the page's component
// symbol) when the host loads the page: it then shows the method's setting of that symbol (a combo
// box lists the symbol's named values) and writes back to the method what the user or the page's
// code sets. A range label shows the symbol's range. The channel grid lists channels and switches
// their acquisition on in the method's time table.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Dionex.Chromeleon.DDK.V2.Symbols.Client;

namespace Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
    /// <summary>
    /// A control the host binds to its symbol when it loads a page.
    /// </summary>
    public interface ISymbolControl
    {
        string SymbolPath { get; set; }
        void Bind(IEditorComponent component);
    }

    /// <summary>
    /// A control's symbol and the method it edits.
    /// </summary>
    internal class SymbolBinding
    {
        public ClientSymbol Symbol;
        public EditMethod Method;

        public bool Bind(IEditorComponent component, string symbolPath)
        {
            Symbol = string.IsNullOrEmpty(symbolPath) ? null : component.Symbol.Child(symbolPath) as ClientSymbol;
            Method = component.EditMethod as EditMethod;
            return Symbol != null && Method != null;
        }

        public bool IsBound { get { return Symbol != null && Method != null; } }
        public string Value { get { return Method.GetValue(Symbol); } }

        public void Write(string text)
        {
            if (IsBound)
            {
                Method.SetValue(Symbol, text);
            }
        }
    }

    public class PropertyStepTextBox : TextBox, ISymbolControl
    {
        private readonly SymbolBinding m_Binding = new SymbolBinding();

        public string SymbolPath { get; set; }

        public void Bind(IEditorComponent component)
        {
            if (m_Binding.Bind(component, SymbolPath))
            {
                Text = m_Binding.Value;
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            m_Binding.Write(Text);
            base.OnTextChanged(e);
        }
    }

    public class PropertyStepCheckBox : CheckBox, ISymbolControl
    {
        private readonly SymbolBinding m_Binding = new SymbolBinding();

        public string SymbolPath { get; set; }

        public void Bind(IEditorComponent component)
        {
            double value;
            if (m_Binding.Bind(component, SymbolPath))
            {
                Checked = m_Binding.Symbol.TryValue(m_Binding.Value, out value) && value != 0.0;
            }
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            if (m_Binding.IsBound)
            {
                m_Binding.Write(m_Binding.Symbol.TextOf(Checked ? 1.0 : 0.0));
            }
            base.OnCheckedChanged(e);
        }
    }

    public class PropertyStepComboBox : ComboBox, ISymbolControl
    {
        private readonly SymbolBinding m_Binding = new SymbolBinding();

        public string SymbolPath { get; set; }

        public void Bind(IEditorComponent component)
        {
            if (!m_Binding.Bind(component, SymbolPath))
            {
                return;
            }
            Items.Clear();
            foreach (string text in m_Binding.Symbol.NamedValueTexts)
            {
                Items.Add(text);
            }
            string current = m_Binding.Value;
            double value, itemValue;
            int index = -1;
            if (m_Binding.Symbol.TryValue(current, out value))
            {
                for (int i = 0; i < Items.Count && index < 0; i++)
                {
                    if (m_Binding.Symbol.TryValue((string)Items[i], out itemValue) && Math.Abs(itemValue - value) < 1e-9)
                    {
                        index = i;
                    }
                }
            }
            if (DropDownStyle == ComboBoxStyle.DropDownList || index >= 0)
            {
                SelectedIndex = index;
            }
            else
            {
                Text = current;
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (SelectedIndex >= 0)
            {
                m_Binding.Write((string)Items[SelectedIndex]);
            }
            base.OnSelectedIndexChanged(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (DropDownStyle != ComboBoxStyle.DropDownList)
            {
                m_Binding.Write(Text);
            }
            base.OnTextChanged(e);
        }
    }

    public class PropertyRangeLabel : Label, ISymbolControl
    {
        private readonly SymbolBinding m_Binding = new SymbolBinding();

        public string SymbolPath { get; set; }

        public void Bind(IEditorComponent component)
        {
            if (m_Binding.Bind(component, SymbolPath))
            {
                Text = m_Binding.Symbol.RangeText;
            }
        }
    }

    /// <summary>
    /// Lists channels with their acquisition: a checked channel gets its AcqOn command in the
    /// method's time table, at 0 min or at the time of its time column where that is shown.
    /// </summary>
    public class ChannelGridControl : DataGridView
    {
        private const int m_iColAcqOn = 1;
        private const int m_iColTime = 2;
        private const int m_iColInfo = 3;

        private IEditorComponent m_Component;
        private IList<IChannelDescription> m_Channels;
        private IList<ChannelGridColumnInfo> m_ColumnInfos;
        private bool m_bFilling;

        public ChannelGridControl()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            RowHeadersVisible = false;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        }

        public bool AcquisitionOnEnabled { get; set; }
        public bool AcquisitionTimesVisible { get; set; }

        public void Init(IEditorComponent component, IList<IChannelDescription> channels, IList<ChannelGridColumnInfo> columnInfos)
        {
            m_Component = component;
            m_Channels = channels;
            m_ColumnInfos = columnInfos;

            m_bFilling = true;
            Rows.Clear();
            Columns.Clear();
            Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Channel", ReadOnly = true });
            Columns.Add(new DataGridViewCheckBoxColumn() { HeaderText = "Acquisition On", ReadOnly = !AcquisitionOnEnabled });
            Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Acq. On [min]", Visible = AcquisitionTimesVisible });
            foreach (ChannelGridColumnInfo info in columnInfos)
            {
                Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = info.HeaderText });
            }

            EditMethod method = (EditMethod)component.EditMethod;
            foreach (IChannelDescription channel in channels)
            {
                ITimeStep timeStep;
                ISymbolStep step = FindAcqOn(channel, out timeStep);
                List<object> values = new List<object>();
                values.Add(channel.Name);
                values.Add(step != null);
                values.Add(((step != null) ? timeStep.Time.Minutes : 0.0).ToString("F3", CultureInfo.CurrentCulture));
                foreach (ChannelGridColumnInfo info in columnInfos)
                {
                    ClientSymbol symbol = channel.Symbol.Child(info.SymbolName) as ClientSymbol;
                    values.Add((symbol != null) ? method.GetValue(symbol) : string.Empty);
                }
                Rows.Add(values.ToArray());
            }
            m_bFilling = false;
        }

        private ITimeStepCollection TimeTable
        {
            get { return m_Component.EditMethod.Stages.GetStage(SeparationMethodStage.Timetableitems).TimeSteps; }
        }

        private ISymbolStep FindAcqOn(IChannelDescription channel, out ITimeStep timeStep)
        {
            ISymbol acqOn = channel.Symbol.Child("AcqOn");
            for (int i = 0; i < TimeTable.Count; i++)
            {
                timeStep = TimeTable[i];
                for (int j = 0; j < timeStep.SymbolSteps.Count; j++)
                {
                    if (timeStep.SymbolSteps[j].Symbol == acqOn)
                    {
                        return timeStep.SymbolSteps[j];
                    }
                }
            }
            timeStep = null;
            return null;
        }

        protected override void OnCurrentCellDirtyStateChanged(EventArgs e)
        {
            // A check box cell takes its value at once, not when the cell is left.
            if (IsCurrentCellDirty && CurrentCell is DataGridViewCheckBoxCell)
            {
                CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
            base.OnCurrentCellDirtyStateChanged(e);
        }

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            base.OnCellValueChanged(e);
            if (m_bFilling || m_Component == null || e.RowIndex < 0)
            {
                return;
            }
            IChannelDescription channel = m_Channels[e.RowIndex];
            EditMethod method = (EditMethod)m_Component.EditMethod;
            if (e.ColumnIndex >= m_iColInfo)
            {
                ClientSymbol symbol = channel.Symbol.Child(m_ColumnInfos[e.ColumnIndex - m_iColInfo].SymbolName) as ClientSymbol;
                if (symbol != null)
                {
                    method.SetValue(symbol, Convert.ToString(Rows[e.RowIndex].Cells[e.ColumnIndex].Value));
                }
                return;
            }

            // The channel's AcqOn step is written anew from its row.
            ITimeStep timeStep;
            ISymbolStep step = FindAcqOn(channel, out timeStep);
            if (step != null)
            {
                step.Remove();
                if (timeStep.SymbolSteps.Count == 0)
                {
                    timeStep.Remove();
                }
            }
            double minutes;
            if (true.Equals(Rows[e.RowIndex].Cells[m_iColAcqOn].Value))
            {
                if (!double.TryParse(Convert.ToString(Rows[e.RowIndex].Cells[m_iColTime].Value), NumberStyles.Float, CultureInfo.CurrentCulture, out minutes))
                {
                    minutes = 0.0;
                }
                TimeTable.GetOrCreateTimeStep(MethodTime.FromMinutes(minutes)).SymbolSteps.Add(method.CreateStep(channel.Symbol.Child("AcqOn"), m_Component));
            }
            method.SetModified();
        }
    }
}
