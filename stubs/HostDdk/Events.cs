// Stand-in for the host data system's DDK events: the event arguments and delegates of property
// sets, commands, preflight and run events, and the enumerations the drivers name.
namespace Dionex.Chromeleon.Symbols
{
    public enum AuditLevel
    {
        Normal,
        Information,
        Confirmation,
        Warning,
        Error
    }

    /// <summary>
    /// Standard properties; the host gives them fixed names (see PropertyContainer.StandardName).
    /// </summary>
    public enum StandardPropertyID
    {
        Ready,
        SerialNumber,
        DetectorSerialNumber,
        DefaultTemperature,
        DefaultTemperatureUpperLimit,
        DefaultTemperatureLowerLimit
    }

    /// <summary>
    /// The broadcasts the host sends to every device during a run.
    /// </summary>
    public enum Broadcast
    {
        RunStart,
        RunStop,
        EventStart,
        Shutdown,
        MethodOn,
        MethodOff,
        HoldOn,
        HoldOff,
        ManualRunStart,
        ManualRunStop,
        BalComplete,
        BalxComplete,
        AzComplete,
        Block50Start,
        LynxTestUnitPowerStop,
        RetentionZeroCrossed
    }

    public delegate void SetPropertyEventHandler(SetPropertyEventArgs args);
    public delegate void CommandEventHandler(CommandEventArgs args);
    public delegate void PreflightEventHandler(PreflightEventArgs args);
    public delegate void BroadcastEventHandler(BroadcastEventArgs args);
    public delegate void RuntimeEventHandler(RuntimeEventArgs args);
    public delegate void DataFinishedEventHandler(DataFinishedEventArgs args);

    public class SetPropertyEventArgs
    {
        protected SetPropertyEventArgs(IProperty property, IRunContext runContext)
        {
            Property = property;
            RunContext = (runContext != null) ? runContext : new RunContext();
        }

        public IProperty Property { get; private set; }
        public IRunContext RunContext { get; private set; }
    }

    public class SetIntPropertyEventArgs : SetPropertyEventArgs
    {
        public SetIntPropertyEventArgs(IIntProperty property, int? newValue, IRunContext runContext)
            : base(property, runContext)
        {
            NewValue = newValue;
        }

        public int? NewValue { get; private set; }
    }

    public class SetDoublePropertyEventArgs : SetPropertyEventArgs
    {
        public SetDoublePropertyEventArgs(IDoubleProperty property, double? newValue, IRunContext runContext)
            : base(property, runContext)
        {
            NewValue = newValue;
        }

        public double? NewValue { get; private set; }
    }

    public class SetStringPropertyEventArgs : SetPropertyEventArgs
    {
        public SetStringPropertyEventArgs(IStringProperty property, string newValue, IRunContext runContext)
            : base(property, runContext)
        {
            NewValue = newValue;
        }

        public string NewValue { get; private set; }
    }

    public class CommandEventArgs
    {
        public CommandEventArgs(ICommand command, RetentionTime retentionTime, IRunContext runContext)
        {
            Command = command;
            RetentionTime = retentionTime;
            RunContext = (runContext != null) ? runContext : new RunContext();
        }

        public ICommand Command { get; private set; }
        public RetentionTime RetentionTime { get; private set; }
        public IRunContext RunContext { get; private set; }
    }

    public class PreflightEventArgs
    {
        public PreflightEventArgs(IRunContext runContext)
        {
            RunContext = (runContext != null) ? runContext : new RunContext();
        }

        public IRunContext RunContext { get; private set; }
    }

    public class RuntimeEventArgs
    {
        public RuntimeEventArgs(IRunContext runContext)
        {
            RunContext = (runContext != null) ? runContext : new RunContext();
        }

        public IRunContext RunContext { get; private set; }
    }

    public class BroadcastEventArgs : RuntimeEventArgs
    {
        public BroadcastEventArgs(Broadcast broadcast, IRunContext runContext)
            : base(runContext)
        {
            Broadcast = broadcast;
        }

        public Broadcast Broadcast { get; private set; }
    }

    public class DataFinishedEventArgs
    {
        public DataFinishedEventArgs(IChannel channel)
        {
            Channel = channel;
        }

        public IChannel Channel { get; private set; }
    }
}
