// Stand-in for the host data system's DDK program steps and run context: the timed program a run
// hands to the driver's preflight and run events. The host (an example or a test) builds the
// steps with the classes below and passes them in a RunContext.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Dionex.Chromeleon.Symbols
{
    /// <summary>
    /// A retention time of a program, in minutes.
    /// </summary>
    public struct RetentionTime
    {
        public RetentionTime(double minutes)
        {
            m_dMinutes = minutes;
        }

        private readonly double m_dMinutes;

        public double Minutes { get { return m_dMinutes; } }
        public int HundredthSeconds { get { return (int)Math.Round(m_dMinutes * 6000.0); } }

        public override string ToString()
        {
            return m_dMinutes.ToString("F3") + " min";
        }
    }

    #region Interfaces the drivers use

    public interface IPropertyValue
    {
        IProperty Property { get; }
    }

    public interface IIntPropertyValue : IPropertyValue
    {
        new IIntProperty Property { get; }
        int? Value { get; }
    }

    public interface IDoublePropertyValue : IPropertyValue
    {
        new IDoubleProperty Property { get; }
        double? Value { get; }
    }

    public interface IStringPropertyValue : IPropertyValue
    {
        new IStringProperty Property { get; }
        string Value { get; }
    }

    public interface IProgramStep
    {
        RetentionTime Retention { get; }
    }

    public interface IPropertyAssignmentStep : IProgramStep
    {
        IProperty Property { get; }
        IPropertyValue Value { get; }
    }

    public interface IRampStep : IProgramStep
    {
        RetentionTime Duration { get; }
        IPropertyValue StartValue { get; }
        IPropertyValue EndValue { get; }
    }

    public interface ICommandStep : IProgramStep
    {
        ICommand Command { get; }
    }

    public interface IBroadcastStep : IProgramStep
    {
        Broadcast Broadcast { get; }
    }

    public interface ILatchStep : IProgramStep
    {
    }

    public interface ISyncStep : IProgramStep
    {
    }

    public interface IProgramSteps : IEnumerable<IProgramStep>
    {
        int Count { get; }
        IProgramStep this[int index] { get; }
    }

    public interface IRunContext
    {
        bool IsSample { get; }
        bool IsManual { get; }
        bool IsSemanticCheck { get; }
        IProgramSteps ProgramSteps { get; }
        RetentionTime ProgramTime { get; }
    }

    #endregion

    #region The host's classes

    public class IntPropertyValue : IIntPropertyValue
    {
        public IntPropertyValue(IIntProperty property, int? value)
        {
            Property = property;
            Value = value;
        }

        public IIntProperty Property { get; private set; }
        IProperty IPropertyValue.Property { get { return Property; } }
        public int? Value { get; private set; }
    }

    public class DoublePropertyValue : IDoublePropertyValue
    {
        public DoublePropertyValue(IDoubleProperty property, double? value)
        {
            Property = property;
            Value = value;
        }

        public IDoubleProperty Property { get; private set; }
        IProperty IPropertyValue.Property { get { return Property; } }
        public double? Value { get; private set; }
    }

    public class StringPropertyValue : IStringPropertyValue
    {
        public StringPropertyValue(IStringProperty property, string value)
        {
            Property = property;
            Value = value;
        }

        public IStringProperty Property { get; private set; }
        IProperty IPropertyValue.Property { get { return Property; } }
        public string Value { get; private set; }
    }

    public abstract class ProgramStep : IProgramStep
    {
        protected ProgramStep(double retentionMin)
        {
            Retention = new RetentionTime(retentionMin);
        }

        public RetentionTime Retention { get; private set; }
    }

    public class PropertyAssignmentStep : ProgramStep, IPropertyAssignmentStep
    {
        public PropertyAssignmentStep(double retentionMin, IPropertyValue value)
            : base(retentionMin)
        {
            Value = value;
        }

        public IProperty Property { get { return Value.Property; } }
        public IPropertyValue Value { get; private set; }
    }

    public class RampStep : ProgramStep, IRampStep
    {
        public RampStep(double retentionMin, double durationMin, IPropertyValue startValue, IPropertyValue endValue)
            : base(retentionMin)
        {
            Duration = new RetentionTime(durationMin);
            StartValue = startValue;
            EndValue = endValue;
        }

        public RetentionTime Duration { get; private set; }
        public IPropertyValue StartValue { get; private set; }
        public IPropertyValue EndValue { get; private set; }
    }

    public class CommandStep : ProgramStep, ICommandStep
    {
        public CommandStep(double retentionMin, ICommand command)
            : base(retentionMin)
        {
            Command = command;
        }

        public ICommand Command { get; private set; }
    }

    public class BroadcastStep : ProgramStep, IBroadcastStep
    {
        public BroadcastStep(double retentionMin, Broadcast broadcast)
            : base(retentionMin)
        {
            Broadcast = broadcast;
        }

        public Broadcast Broadcast { get; private set; }
    }

    public class LatchStep : ProgramStep, ILatchStep
    {
        public LatchStep(double retentionMin) : base(retentionMin) { }
    }

    public class SyncStep : ProgramStep, ISyncStep
    {
        public SyncStep(double retentionMin) : base(retentionMin) { }
    }

    public class ProgramSteps : IProgramSteps
    {
        private readonly List<IProgramStep> m_Steps = new List<IProgramStep>();

        public ProgramSteps(params IProgramStep[] steps)
        {
            m_Steps.AddRange(steps);
        }

        public void Add(IProgramStep step)
        {
            m_Steps.Add(step);
        }

        public int Count { get { return m_Steps.Count; } }
        public IProgramStep this[int index] { get { return m_Steps[index]; } }

        public IEnumerator<IProgramStep> GetEnumerator()
        {
            return m_Steps.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_Steps.GetEnumerator();
        }
    }

    /// <summary>
    /// The run a preflight or run event belongs to.
    /// </summary>
    public class RunContext : IRunContext
    {
        public RunContext()
        {
            ProgramSteps = new ProgramSteps();
        }

        public bool IsSample { get; set; }
        public bool IsManual { get; set; }
        public bool IsSemanticCheck { get; set; }
        public IProgramSteps ProgramSteps { get; set; }
        public RetentionTime ProgramTime { get; set; }
    }

    #endregion
}
