// Stand-in for the host data system's DDK, instrument method editor side: the method being edited.
// It holds stages of time steps of symbol steps. The editor's controls keep a property's setting
// as a property step at 0 min of the initial stage; the time table and the channel grid add steps
// at their times in the time table stage. What is not set in the method is the driver's current
// value of the symbol.
using System;
using System.Collections.Generic;
using Dionex.Chromeleon.DDK.V2.Symbols;
using Dionex.Chromeleon.DDK.V2.Symbols.Client;

namespace Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public class EditMethod : IEditMethod
    {
        private readonly StageCollection m_Stages = new StageCollection();

        public EditMethod(EditMode mode)
        {
            Mode = mode;
        }

        public EditMode Mode { get; private set; }
        public bool Modified { get; private set; }
        public IStageCollection Stages { get { return m_Stages; } }

        /// <summary>
        /// While set (the host loads the pages' controls), the controls write nothing to the method.
        /// </summary>
        public bool Loading { get; set; }

        public void SetModified()
        {
            Modified = true;
        }

        public ISymbolStep CreateStep(ISymbol symbol, IEditorComponent component)
        {
            return (symbol.Type == SymbolType.Property) ? new PropertyStep(symbol) : new SymbolStep(symbol);
        }

        private IPropertyStep InitialStep(ISymbol symbol)
        {
            ITimeStepCollection timeSteps = m_Stages.GetStage(SeparationMethodStage.Initial).TimeSteps;
            for (int i = 0; i < timeSteps.Count; i++)
            {
                ISymbolStepCollection steps = timeSteps[i].SymbolSteps;
                for (int j = 0; j < steps.Count; j++)
                {
                    if (steps[j].Symbol == symbol && steps[j] is IPropertyStep)
                    {
                        return (IPropertyStep)steps[j];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The method's setting of a property: its step in the initial stage, else the driver's value.
        /// </summary>
        public string GetValue(ClientSymbol symbol)
        {
            IPropertyStep step = InitialStep(symbol);
            return (step != null) ? step.SymbolValue.BindingValue : symbol.ValueText;
        }

        /// <summary>
        /// Sets a property in the initial stage. A value the property does not take, or the one the
        /// method already has, changes nothing.
        /// </summary>
        public void SetValue(ClientSymbol symbol, string text)
        {
            if (Loading || !symbol.Accepts(text) || GetValue(symbol) == text)
            {
                return;
            }
            IPropertyStep step = InitialStep(symbol);
            if (step == null)
            {
                step = new PropertyStep(symbol);
                m_Stages.GetStage(SeparationMethodStage.Initial).TimeSteps.GetOrCreateTimeStep(MethodTime.FromMinutes(0.0)).SymbolSteps.Add(step);
            }
            step.SymbolValue.BindingValue = text;
            SetModified();
        }

        /// <summary>
        /// The steps of the method, one a line: stage, time, symbol path and, for a property, its value.
        /// </summary>
        public IList<string> Describe()
        {
            List<string> lines = new List<string>();
            foreach (SeparationMethodStage stage in Enum.GetValues(typeof(SeparationMethodStage)))
            {
                ITimeStepCollection timeSteps = m_Stages.GetStage(stage).TimeSteps;
                for (int i = 0; i < timeSteps.Count; i++)
                {
                    for (int j = 0; j < timeSteps[i].SymbolSteps.Count; j++)
                    {
                        ISymbolStep step = timeSteps[i].SymbolSteps[j];
                        string value = (step is IPropertyStep) ? " = " + ((IPropertyStep)step).SymbolValue.BindingValue : "";
                        lines.Add(string.Format("{0} {1} {2}{3}", stage, timeSteps[i].Time, step.Symbol.Path, value));
                    }
                }
            }
            return lines;
        }
    }

    public class StageCollection : IStageCollection
    {
        private readonly Dictionary<SeparationMethodStage, MethodStage> m_Stages = new Dictionary<SeparationMethodStage, MethodStage>();

        public IStage GetStage(SeparationMethodStage stage)
        {
            if (!m_Stages.ContainsKey(stage))
            {
                m_Stages[stage] = new MethodStage(stage);
            }
            return m_Stages[stage];
        }
    }

    public class MethodStage : IStage
    {
        private readonly TimeStepCollection m_TimeSteps = new TimeStepCollection();

        public MethodStage(SeparationMethodStage stage)
        {
            Stage = stage;
        }

        public SeparationMethodStage Stage { get; private set; }
        public ITimeStepCollection TimeSteps { get { return m_TimeSteps; } }
    }

    /// <summary>
    /// The time steps of a stage, in the order of their times.
    /// </summary>
    public class TimeStepCollection : ITimeStepCollection
    {
        private readonly List<TimeStep> m_TimeSteps = new List<TimeStep>();

        public int Count { get { return m_TimeSteps.Count; } }
        public ITimeStep this[int index] { get { return m_TimeSteps[index]; } }

        public ITimeStep GetOrCreateTimeStep(MethodTime time)
        {
            int i = 0;
            while (i < m_TimeSteps.Count && m_TimeSteps[i].Time.Minutes < time.Minutes - 1e-9)
            {
                i++;
            }
            if (i < m_TimeSteps.Count && Math.Abs(m_TimeSteps[i].Time.Minutes - time.Minutes) <= 1e-9)
            {
                return m_TimeSteps[i];
            }
            TimeStep timeStep = new TimeStep(this, time);
            m_TimeSteps.Insert(i, timeStep);
            return timeStep;
        }

        internal void Remove(TimeStep timeStep)
        {
            m_TimeSteps.Remove(timeStep);
        }
    }

    public class TimeStep : ITimeStep
    {
        private readonly TimeStepCollection m_Owner;
        private readonly SymbolStepCollection m_SymbolSteps = new SymbolStepCollection();

        internal TimeStep(TimeStepCollection owner, MethodTime time)
        {
            m_Owner = owner;
            Time = time;
        }

        public MethodTime Time { get; private set; }
        public ISymbolStepCollection SymbolSteps { get { return m_SymbolSteps; } }

        public void Remove()
        {
            m_Owner.Remove(this);
        }
    }

    public class SymbolStepCollection : ISymbolStepCollection
    {
        private readonly List<SymbolStep> m_Steps = new List<SymbolStep>();

        public int Count { get { return m_Steps.Count; } }
        public ISymbolStep this[int index] { get { return m_Steps[index]; } }

        public void Add(ISymbolStep step)
        {
            SymbolStep symbolStep = (SymbolStep)step;
            symbolStep.m_Owner = this;
            m_Steps.Add(symbolStep);
        }

        internal void Remove(SymbolStep step)
        {
            m_Steps.Remove(step);
        }
    }

    /// <summary>
    /// A step of a symbol; for a command it runs the command.
    /// </summary>
    public class SymbolStep : ISymbolStep
    {
        internal SymbolStepCollection m_Owner;

        public SymbolStep(ISymbol symbol)
        {
            Symbol = symbol;
        }

        public ISymbol Symbol { get; private set; }

        public void Remove()
        {
            if (m_Owner != null)
            {
                m_Owner.Remove(this);
                m_Owner = null;
            }
        }
    }

    public class PropertyStep : SymbolStep, IPropertyStep, ISymbolValue
    {
        public PropertyStep(ISymbol symbol)
            : base(symbol)
        {
        }

        public ISymbolValue SymbolValue { get { return this; } }
        public string BindingValue { get; set; }
    }
}
