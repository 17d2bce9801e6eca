// Stand-in for the host data system's driver development kit (DDK), driver side: the object the
// host hands to a driver to create its devices, channels, data types and input ports. Only the
// members the drivers call are here. The host's side (the symbol tree, the audit trail, the
// disconnect requests, the input ports) stays readable for examples and tests.
using System;
using System.Collections.Generic;
using Dionex.Chromeleon.Symbols;

namespace Dionex.Chromeleon.DDK
{
    /// <summary>
    /// Names the driver class the host loads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DriverIDAttribute : Attribute
    {
        public DriverIDAttribute(string id)
        {
            ID = id;
        }

        public string ID { get; private set; }
    }

    /// <summary>
    /// The input port (remote start input) a driver offers to the host.
    /// </summary>
    public interface IInputPort_Provider
    {
        void Update(bool bState);
    }

    public interface IDDK
    {
        IDevice CreateDevice(string name, string helpText);
        IChannel CreateChannel(string name, string helpText, ITypeDouble signalType);
        ITypeDouble CreateDouble(double minimum, double maximum, int digits);
        ITypeInt CreateInt(int minimum, int maximum);
        ITypeString CreateString(int length);
        IInputPort_Provider CreateInputPort(object driver, string name);
        void Disconnect();
    }

    /// <summary>
    /// The input port as the host keeps it: its name, the driver that offers it and the last state.
    /// </summary>
    public class InputPort : IInputPort_Provider
    {
        public InputPort(object driver, string name)
        {
            Driver = driver;
            Name = name;
        }

        public object Driver { get; private set; }
        public string Name { get; private set; }
        /// <summary>Null until the driver reports a state.</summary>
        public bool? State { get; private set; }
        public int Updates { get; private set; }

        public void Update(bool bState)
        {
            State = bState;
            Updates++;
        }
    }

    /// <summary>
    /// One line of the host's audit trail.
    /// </summary>
    public class AuditEntry
    {
        public AuditEntry(ISymbol source, AuditLevel level, string text)
        {
            Source = source;
            Level = level;
            Text = text;
        }

        public ISymbol Source { get; private set; }
        public AuditLevel Level { get; private set; }
        public string Text { get; private set; }

        public override string ToString()
        {
            return Level + ": " + Text;
        }
    }

    /// <summary>
    /// The host's DDK object. Devices and channels are the top level of the symbol tree.
    /// </summary>
    public class Ddk : IDDK
    {
        private readonly List<Symbol> m_Symbols = new List<Symbol>();
        private readonly List<AuditEntry> m_AuditTrail = new List<AuditEntry>();
        private readonly List<InputPort> m_InputPorts = new List<InputPort>();

        public IList<Symbol> Symbols { get { return m_Symbols; } }
        public IList<InputPort> InputPorts { get { return m_InputPorts; } }
        /// <summary>Number of times the driver asked the host to disconnect it.</summary>
        public int DisconnectRequests { get; private set; }

        /// <summary>Audit messages of every device and channel, in the order they came.</summary>
        public IList<AuditEntry> AuditTrail
        {
            get { lock (m_AuditTrail) { return m_AuditTrail.ToArray(); } }
        }

        internal void Audit(ISymbol source, AuditLevel level, string text)
        {
            lock (m_AuditTrail)
            {
                m_AuditTrail.Add(new AuditEntry(source, level, text));
            }
        }

        /// <summary>
        /// Finds a symbol by its dotted path, e.g. "Device.Oven.Nominal"; null if there is none.
        /// </summary>
        public Symbol Child(string path)
        {
            return Symbol.Find(m_Symbols, path);
        }

        public IDevice CreateDevice(string name, string helpText)
        {
            Device device = new Device(this, name, helpText);
            m_Symbols.Add(device);
            return device;
        }

        public IChannel CreateChannel(string name, string helpText, ITypeDouble signalType)
        {
            Channel channel = new Channel(this, name, helpText, (TypeDouble)signalType);
            m_Symbols.Add(channel);
            return channel;
        }

        public ITypeDouble CreateDouble(double minimum, double maximum, int digits)
        {
            return new TypeDouble(minimum, maximum, digits);
        }

        public ITypeInt CreateInt(int minimum, int maximum)
        {
            return new TypeInt(minimum, maximum);
        }

        public ITypeString CreateString(int length)
        {
            return new TypeString(length);
        }

        public IInputPort_Provider CreateInputPort(object driver, string name)
        {
            InputPort port = new InputPort(driver, name);
            m_InputPorts.Add(port);
            return port;
        }

        public void Disconnect()
        {
            DisconnectRequests++;
        }
    }
}
