// Stand-in for the host data system's DDK symbols: devices, structs, channels, commands, typed
// properties and their data types, as a driver creates them. Only the members the drivers call are
// in the interfaces. The classes behind them keep a navigable tree (Name, Parent, Children, Path,
// Child(path)) with the data types and values, and offer the host's side: RaiseSet raises
// OnSetProperty as the host does when a user or a program sets a property, RaiseCommand runs a
// command, the Raise... methods of Device raise the run events, and Channel keeps the data it got.
using System;
using System.Collections.Generic;
using Dionex.Chromeleon.DDK;

namespace Dionex.Chromeleon.Symbols
{
    #region Interfaces the drivers use

    public interface ISymbol
    {
        string Name { get; }
        ISymbol Owner { get; }
    }

    public interface IDataType
    {
        string Unit { get; set; }
    }

    public interface ITypeInt : IDataType
    {
        int? Minimum { get; set; }
        int? Maximum { get; set; }
        bool NamedValuesOnly { get; set; }
        void AddNamedValue(string name, int value);
    }

    public interface ITypeDouble : IDataType
    {
        double? Minimum { get; set; }
        double? Maximum { get; set; }
        bool NamedValuesOnly { get; set; }
        void AddNamedValue(string name, double value);
    }

    public interface ITypeString : IDataType
    {
    }

    public interface IProperty : ISymbol
    {
        ISymbol Symbol { get; }
        event SetPropertyEventHandler OnSetProperty;
    }

    public interface IIntProperty : IProperty
    {
        int? Value { get; }
        ITypeInt DataType { get; }
        void Update(int? value);
    }

    public interface IDoubleProperty : IProperty
    {
        double? Value { get; }
        ITypeDouble DataType { get; }
        void Update(double? value);
    }

    public interface IStringProperty : IProperty
    {
        string Value { get; }
        ITypeString DataType { get; }
        void Update(string value);
    }

    public interface ICommand : ISymbol
    {
        IDevice Device { get; }
        event CommandEventHandler OnCommand;
    }

    /// <summary>
    /// What devices and structs have in common: they hold properties.
    /// </summary>
    public interface IPropertyContainer : ISymbol
    {
        IIntProperty CreateProperty(string name, string helpText, ITypeInt type);
        IDoubleProperty CreateProperty(string name, string helpText, ITypeDouble type);
        IStringProperty CreateProperty(string name, string helpText, ITypeString type);
        IIntProperty CreateStandardProperty(StandardPropertyID id, ITypeInt type);
        IDoubleProperty CreateStandardProperty(StandardPropertyID id, ITypeDouble type);
        IStringProperty CreateStandardProperty(StandardPropertyID id, ITypeString type);
    }

    public interface IStruct : IPropertyContainer
    {
        IProperty DefaultSetProperty { get; set; }
        IProperty DefaultGetProperty { get; set; }
    }

    public interface IDevice : IPropertyContainer
    {
        void AuditMessage(AuditLevel level, string text);
        ICommand CreateCommand(string name, string helpText);
        IStruct CreateStruct(string name, string helpText);

        event PreflightEventHandler OnTransferPreflightToRun;
        event PreflightEventHandler OnPreflightBegin;
        event PreflightEventHandler OnPreflightEnd;
        event PreflightEventHandler OnPreflightLatch;
        event PreflightEventHandler OnPreflightSync;
        event BroadcastEventHandler OnPreflightBroadcast;
        event BroadcastEventHandler OnBroadcast;
        event RuntimeEventHandler OnLatch;
        event RuntimeEventHandler OnSync;
    }

    public interface IChannel : IDevice
    {
        ICommand AcquisitionOnCommand { get; }
        ICommand AcquisitionOffCommand { get; }
        IIntProperty AcquisitionStateProperty { get; }
        IDoubleProperty SignalProperty { get; }
        IDoubleProperty SignalFactorProperty { get; }
        IIntProperty TimeStepFactorProperty { get; }
        IIntProperty TimeStepDivisorProperty { get; }
        bool NeedsIntegration { get; set; }
        string PhysicalQuantity { get; set; }
        void SetOwner(IDevice owner);
        void AddPropertyToChannelInfo(IProperty property);
        void UpdateData(int index, int[] data);
        void UpdateDataEx(DataPointEx[] data);
        void NoMoreData();
        event DataFinishedEventHandler OnDataFinished;
    }

    /// <summary>
    /// Writes spectra of a scanning detector; no driver here writes any.
    /// </summary>
    public interface ISpectrumWriter
    {
    }

    /// <summary>
    /// A data point at a time (ms since acquisition on) with a value.
    /// </summary>
    public struct DataPointEx
    {
        public DataPointEx(double time, double value)
        {
            Time = time;
            Value = value;
        }

        public double Time;
        public double Value;
    }

    #endregion

    #region Data types

    public class TypeInt : ITypeInt
    {
        public TypeInt(int minimum, int maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
            NamedValues = new List<KeyValuePair<string, int>>();
        }

        public int? Minimum { get; set; }
        public int? Maximum { get; set; }
        public string Unit { get; set; }
        public bool NamedValuesOnly { get; set; }
        public List<KeyValuePair<string, int>> NamedValues { get; private set; }

        public void AddNamedValue(string name, int value)
        {
            NamedValues.Add(new KeyValuePair<string, int>(name, value));
        }
    }

    public class TypeDouble : ITypeDouble
    {
        public TypeDouble(double minimum, double maximum, int digits)
        {
            Minimum = minimum;
            Maximum = maximum;
            Digits = digits;
            NamedValues = new List<KeyValuePair<string, double>>();
        }

        public double? Minimum { get; set; }
        public double? Maximum { get; set; }
        public int Digits { get; set; }
        public string Unit { get; set; }
        public bool NamedValuesOnly { get; set; }
        public List<KeyValuePair<string, double>> NamedValues { get; private set; }

        public void AddNamedValue(string name, double value)
        {
            NamedValues.Add(new KeyValuePair<string, double>(name, value));
        }
    }

    public class TypeString : ITypeString
    {
        public TypeString(int length)
        {
            Length = length;
        }

        public int Length { get; private set; }
        public string Unit { get; set; }
    }

    #endregion

    #region The symbol tree

    /// <summary>
    /// A node of the host's symbol tree.
    /// </summary>
    public class Symbol : ISymbol
    {
        protected readonly List<Symbol> m_Children = new List<Symbol>();
        protected Symbol m_Owner;

        protected Symbol(Ddk ddk, string name, string helpText)
        {
            Ddk = ddk;
            Name = name;
            HelpText = helpText;
        }

        public Ddk Ddk { get; private set; }
        public string Name { get; private set; }
        public string HelpText { get; private set; }
        /// <summary>The node above this one in the tree; null for devices and channels.</summary>
        public Symbol Parent { get; private set; }
        public IList<Symbol> Children { get { return m_Children; } }

        /// <summary>The parent, or for a channel the device it was given by SetOwner.</summary>
        public ISymbol Owner { get { return (m_Owner != null) ? m_Owner : Parent; } }

        public string Path
        {
            get { return (Parent == null) ? Name : Parent.Path + "." + Name; }
        }

        /// <summary>
        /// Finds a node below this one by its dotted path relative to this one, e.g. "Oven.Nominal".
        /// </summary>
        public Symbol Child(string path)
        {
            return Find(m_Children, path);
        }

        /// <summary>
        /// Finds a symbol among the given ones by its dotted path, the first part naming one of them.
        /// </summary>
        internal static Symbol Find(IEnumerable<Symbol> symbols, string path)
        {
            string[] parts = path.Split(new char[] { '.' }, 2);
            foreach (Symbol symbol in symbols)
            {
                if (symbol.Name == parts[0])
                {
                    return (parts.Length == 1) ? symbol : symbol.Child(parts[1]);
                }
            }
            return null;
        }

        protected T AddChild<T>(T child) where T : Symbol
        {
            child.Parent = this;
            m_Children.Add(child);
            return child;
        }

        public override string ToString()
        {
            return Path;
        }
    }

    /// <summary>
    /// A property. The host sets it with RaiseSet, which leaves the decision to the driver's
    /// OnSetProperty handler; the driver stores a value with Update.
    /// </summary>
    public abstract class Property : Symbol, IProperty
    {
        protected Property(Ddk ddk, string name, string helpText)
            : base(ddk, name, helpText)
        {
        }

        public ISymbol Symbol { get { return this; } }
        public event SetPropertyEventHandler OnSetProperty;

        /// <summary>The stored value, null if none.</summary>
        public abstract object ValueObject { get; }

        protected void Raise(SetPropertyEventArgs args)
        {
            if (OnSetProperty != null)
            {
                OnSetProperty(args);
            }
        }
    }

    public class IntProperty : Property, IIntProperty
    {
        public IntProperty(Ddk ddk, string name, string helpText, TypeInt type)
            : base(ddk, name, helpText)
        {
            Type = type;
        }

        public TypeInt Type { get; private set; }
        public ITypeInt DataType { get { return Type; } }
        public int? Value { get; private set; }
        public override object ValueObject { get { return Value; } }

        public void Update(int? value)
        {
            Value = value;
        }

        public void RaiseSet(int? newValue, IRunContext runContext = null)
        {
            Raise(new SetIntPropertyEventArgs(this, newValue, runContext));
        }
    }

    public class DoubleProperty : Property, IDoubleProperty
    {
        public DoubleProperty(Ddk ddk, string name, string helpText, TypeDouble type)
            : base(ddk, name, helpText)
        {
            Type = type;
        }

        public TypeDouble Type { get; private set; }
        public ITypeDouble DataType { get { return Type; } }
        public double? Value { get; private set; }
        public override object ValueObject { get { return Value; } }

        public void Update(double? value)
        {
            Value = value;
        }

        public void RaiseSet(double? newValue, IRunContext runContext = null)
        {
            Raise(new SetDoublePropertyEventArgs(this, newValue, runContext));
        }
    }

    public class StringProperty : Property, IStringProperty
    {
        public StringProperty(Ddk ddk, string name, string helpText, TypeString type)
            : base(ddk, name, helpText)
        {
            Type = type;
        }

        public TypeString Type { get; private set; }
        public ITypeString DataType { get { return Type; } }
        public string Value { get; private set; }
        public override object ValueObject { get { return Value; } }

        public void Update(string value)
        {
            Value = value;
        }

        public void RaiseSet(string newValue, IRunContext runContext = null)
        {
            Raise(new SetStringPropertyEventArgs(this, newValue, runContext));
        }
    }

    public class Command : Symbol, ICommand
    {
        public Command(Ddk ddk, string name, string helpText)
            : base(ddk, name, helpText)
        {
        }

        public IDevice Device { get { return Owner as IDevice; } }
        public event CommandEventHandler OnCommand;

        /// <summary>Runs the command as the host does, at a retention time of a program.</summary>
        public virtual void RaiseCommand(RetentionTime retention = default(RetentionTime), IRunContext runContext = null)
        {
            if (OnCommand != null)
            {
                OnCommand(new CommandEventArgs(this, retention, runContext));
            }
        }
    }

    /// <summary>
    /// Devices and structs: they create properties below them.
    /// </summary>
    public class PropertyContainer : Symbol, IPropertyContainer
    {
        protected PropertyContainer(Ddk ddk, string name, string helpText)
            : base(ddk, name, helpText)
        {
        }

        /// <summary>
        /// The names the host gives its standard properties (the ones the editor pages bind).
        /// </summary>
        public static string StandardName(StandardPropertyID id)
        {
            switch (id)
            {
                case StandardPropertyID.DefaultTemperature: return "Nominal";
                case StandardPropertyID.DefaultTemperatureUpperLimit: return "UpperLimit";
                case StandardPropertyID.DefaultTemperatureLowerLimit: return "LowerLimit";
                default: return id.ToString();
            }
        }

        public IIntProperty CreateProperty(string name, string helpText, ITypeInt type)
        {
            return AddChild(new IntProperty(Ddk, name, helpText, (TypeInt)type));
        }

        public IDoubleProperty CreateProperty(string name, string helpText, ITypeDouble type)
        {
            return AddChild(new DoubleProperty(Ddk, name, helpText, (TypeDouble)type));
        }

        public IStringProperty CreateProperty(string name, string helpText, ITypeString type)
        {
            return AddChild(new StringProperty(Ddk, name, helpText, (TypeString)type));
        }

        public IIntProperty CreateStandardProperty(StandardPropertyID id, ITypeInt type)
        {
            return CreateProperty(StandardName(id), id.ToString(), type);
        }

        public IDoubleProperty CreateStandardProperty(StandardPropertyID id, ITypeDouble type)
        {
            return CreateProperty(StandardName(id), id.ToString(), type);
        }

        public IStringProperty CreateStandardProperty(StandardPropertyID id, ITypeString type)
        {
            return CreateProperty(StandardName(id), id.ToString(), type);
        }
    }

    public class Struct : PropertyContainer, IStruct
    {
        public Struct(Ddk ddk, string name, string helpText)
            : base(ddk, name, helpText)
        {
        }

        public IProperty DefaultSetProperty { get; set; }
        public IProperty DefaultGetProperty { get; set; }
    }

    public class Device : PropertyContainer, IDevice
    {
        public Device(Ddk ddk, string name, string helpText)
            : base(ddk, name, helpText)
        {
        }

        public void AuditMessage(AuditLevel level, string text)
        {
            Ddk.Audit(this, level, text);
        }

        public ICommand CreateCommand(string name, string helpText)
        {
            return AddChild(new Command(Ddk, name, helpText));
        }

        public IStruct CreateStruct(string name, string helpText)
        {
            return AddChild(new Struct(Ddk, name, helpText));
        }

        public event PreflightEventHandler OnTransferPreflightToRun;
        public event PreflightEventHandler OnPreflightBegin;
        public event PreflightEventHandler OnPreflightEnd;
        public event PreflightEventHandler OnPreflightLatch;
        public event PreflightEventHandler OnPreflightSync;
        public event BroadcastEventHandler OnPreflightBroadcast;
        public event BroadcastEventHandler OnBroadcast;
        public event RuntimeEventHandler OnLatch;
        public event RuntimeEventHandler OnSync;

        #region The host's side: raising the run events

        private static void Raise(PreflightEventHandler handler, IRunContext runContext)
        {
            if (handler != null)
            {
                handler(new PreflightEventArgs(runContext));
            }
        }

        public void RaiseTransferPreflightToRun(IRunContext runContext) { Raise(OnTransferPreflightToRun, runContext); }
        public void RaisePreflightBegin(IRunContext runContext) { Raise(OnPreflightBegin, runContext); }
        public void RaisePreflightEnd(IRunContext runContext) { Raise(OnPreflightEnd, runContext); }
        public void RaisePreflightLatch(IRunContext runContext) { Raise(OnPreflightLatch, runContext); }
        public void RaisePreflightSync(IRunContext runContext) { Raise(OnPreflightSync, runContext); }

        public void RaisePreflightBroadcast(Broadcast broadcast, IRunContext runContext = null)
        {
            if (OnPreflightBroadcast != null)
            {
                OnPreflightBroadcast(new BroadcastEventArgs(broadcast, runContext));
            }
        }

        public void RaiseBroadcast(Broadcast broadcast, IRunContext runContext = null)
        {
            if (OnBroadcast != null)
            {
                OnBroadcast(new BroadcastEventArgs(broadcast, runContext));
            }
        }

        public void RaiseLatch(IRunContext runContext = null)
        {
            if (OnLatch != null)
            {
                OnLatch(new RuntimeEventArgs(runContext));
            }
        }

        public void RaiseSync(IRunContext runContext = null)
        {
            if (OnSync != null)
            {
                OnSync(new RuntimeEventArgs(runContext));
            }
        }

        #endregion
    }

    /// <summary>
    /// A signal channel. Its AcqOn/AcqOff commands switch the acquisition state as the host does
    /// before the driver's handlers run; the data the driver sends is kept in Data and DataEx.
    /// </summary>
    public class Channel : Device, IChannel
    {
        private readonly List<int> m_Data = new List<int>();
        private readonly List<DataPointEx> m_DataEx = new List<DataPointEx>();
        private readonly List<IProperty> m_ChannelInfo = new List<IProperty>();

        public Channel(Ddk ddk, string name, string helpText, TypeDouble signalType)
            : base(ddk, name, helpText)
        {
            AcquisitionOnCommand = AddChild(new AcquisitionCommand(ddk, "AcqOn", "Starts data acquisition.", 1));
            AcquisitionOffCommand = AddChild(new AcquisitionCommand(ddk, "AcqOff", "Stops data acquisition.", 0));
            AcquisitionStateProperty = CreateProperty("AcquisitionState", "The data acquisition state.", new TypeInt(0, 1));
            AcquisitionStateProperty.Update(0);
            SignalProperty = CreateProperty("Signal", "The current signal.", signalType);
            SignalFactorProperty = CreateProperty("SignalFactor", "The factor of the raw data.", new TypeDouble(-1e9, 1e9, 9));
            TimeStepFactorProperty = CreateProperty("TimeStepFactor", "The time step factor (0.01 ms).", new TypeInt(1, 10000));
            TimeStepDivisorProperty = CreateProperty("TimeStepDivisor", "The time step divisor.", new TypeInt(1, 10000));
            NeedsIntegration = true;
        }

        private class AcquisitionCommand : Command
        {
            private readonly int m_iState;

            public AcquisitionCommand(Ddk ddk, string name, string helpText, int iState)
                : base(ddk, name, helpText)
            {
                m_iState = iState;
            }

            public override void RaiseCommand(RetentionTime retention = default(RetentionTime), IRunContext runContext = null)
            {
                ((Channel)Owner).AcquisitionStateProperty.Update(m_iState);
                base.RaiseCommand(retention, runContext);
            }
        }

        public ICommand AcquisitionOnCommand { get; private set; }
        public ICommand AcquisitionOffCommand { get; private set; }
        public IIntProperty AcquisitionStateProperty { get; private set; }
        public IDoubleProperty SignalProperty { get; private set; }
        public IDoubleProperty SignalFactorProperty { get; private set; }
        public IIntProperty TimeStepFactorProperty { get; private set; }
        public IIntProperty TimeStepDivisorProperty { get; private set; }
        public bool NeedsIntegration { get; set; }
        public string PhysicalQuantity { get; set; }
        public IList<IProperty> ChannelInfo { get { return m_ChannelInfo; } }
        /// <summary>How many times the driver said NoMoreData.</summary>
        public int NoMoreDataCount { get; private set; }

        /// <summary>The raw values of UpdateData, in order.</summary>
        public int[] Data { get { lock (m_Data) { return m_Data.ToArray(); } } }
        /// <summary>The points of UpdateDataEx, in order.</summary>
        public DataPointEx[] DataEx { get { lock (m_DataEx) { return m_DataEx.ToArray(); } } }

        public event DataFinishedEventHandler OnDataFinished;

        public void SetOwner(IDevice owner)
        {
            m_Owner = (Symbol)owner;
        }

        public void AddPropertyToChannelInfo(IProperty property)
        {
            m_ChannelInfo.Add(property);
        }

        /// <summary>Appends data[index..] to the channel's raw data.</summary>
        public void UpdateData(int index, int[] data)
        {
            lock (m_Data)
            {
                for (int i = index; i < data.Length; i++)
                {
                    m_Data.Add(data[i]);
                }
            }
        }

        public void UpdateDataEx(DataPointEx[] data)
        {
            lock (m_DataEx)
            {
                m_DataEx.AddRange(data);
            }
        }

        public void NoMoreData()
        {
            NoMoreDataCount++;
            AcquisitionStateProperty.Update(0);
        }

        /// <summary>The host tells the channel that it takes no more data.</summary>
        public void RaiseDataFinished()
        {
            if (OnDataFinished != null)
            {
                OnDataFinished(new DataFinishedEventArgs(this));
            }
        }
    }

    #endregion
}
