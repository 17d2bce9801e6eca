// The host's side for the driver tests: creates the driver (005) in demo mode as the driver's example
// does, in the DDK stand-in, and gives the symbols by name. DriverRecordingDriver gives the device a
// controller that only records the commands the driver sends; it answers nothing else.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using Dionex.Chromeleon.DDK;
using Dionex.Chromeleon.Symbols;
using Torretia.CmDetBase_Driver;
using Torretia.Decade_Driver;
using Torretia.Torrerix.Base;

namespace Torretia.Tests
{
    /// <summary>
    /// Owns one driver and the Ddk it registers its symbols, ports and audit entries in. Use it in
    /// a using block so that Dispose disconnects a connected driver before Exit.
    /// </summary>
    public sealed class DriverHost : IDisposable
    {
        /// <summary>
        /// Init creates the symbols here; the accessors below find them by name or by dotted path.
        /// </summary>
        public readonly Ddk Ddk = new Ddk();
        public readonly Torretia.Decade_Driver.Decade_Driver Driver;
        /// <summary>
        /// Set by Connect and cleared by Disconnect, so that Dispose calls Disconnect only when a
        /// test left the driver connected.
        /// </summary>
        private bool m_bConnected;

        /// <param name="bRecord">Give the device the recording controller.</param>
        /// <param name="sUsed">Parameters of the Channels section to switch on, e.g. "Channel2_Used".</param>
        public DriverHost(bool bRecord = false, params string[] sUsed)
        {
            // With bRecord, the subclass builds a device whose controller records every
            // direct-control command; otherwise the plain driver is used.
            Driver = bRecord ? new DriverRecordingDriver() : new Torretia.Decade_Driver.Decade_Driver();
            XmlDocument Config = new XmlDocument();
            Config.LoadXml(Driver.Configuration);
            // The driver's own configuration XML is edited before Init; Demo Mode is switched on
            // so that no hardware is needed.
            Config.SelectSingleNode("/Configuration/Driver/Device/Parameter[@name='Demo Mode']").InnerText = "True";
            foreach (string s in sUsed)
            {
                // Each name in sUsed must be a Parameter of the Channels section; otherwise
                // SelectSingleNode returns null and the assignment throws.
                Config.SelectSingleNode("/Configuration/Driver/Channels/Parameter[@name='" + s + "']").InnerText = "True";
            }
            // The edited XML must be written back before InitPorts and Init, which build the ports
            // and the symbols.
            Driver.Configuration = Config.OuterXml;
            Driver.InitPorts(Ddk);
            Driver.Init(Ddk);
        }

        /// <summary>
        /// With bRecord this is a DriverRecordingDevice.
        /// </summary>
        public Decade_Device Dev { get { return (Decade_Device)Driver.GetDetDevice(); } }
        public Device Device { get { return (Device)Ddk.Child("Decade"); } }
        public Channel Cell { get { return (Channel)Ddk.Child("Decade_Cell1"); } }
        public Channel ICell { get { return (Channel)Ddk.Child("Decade_ICell1"); } }
        /// <summary>
        /// Valid only for a host built with bRecord; otherwise the cast throws, because the
        /// controller is not a DriverRecorder.
        /// </summary>
        public DriverRecorder Recorder { get { return (DriverRecorder)Dev.GetController(); } }

        /// <summary>
        /// Typed lookups by dotted path such as "Decade.Oven.Nominal"; a symbol of another type
        /// throws InvalidCastException.
        /// </summary>
        public IntProperty Int(string sPath) { return (IntProperty)Ddk.Child(sPath); }
        public DoubleProperty Dbl(string sPath) { return (DoubleProperty)Ddk.Child(sPath); }
        public StringProperty Str(string sPath) { return (StringProperty)Ddk.Child(sPath); }

        public void Connect()
        {
            Driver.Connect();
            m_bConnected = true;
        }

        public void Disconnect()
        {
            Driver.Disconnect();
            m_bConnected = false;
        }

        /// <summary>
        /// A one-minute program for cell 1: pulse mode and a PAD1 string at 0, AcqOn at 0, AcqOff
        /// at 1, plus any further steps.
        /// </summary>
        public ProgramSteps PulseProgram(string sPAD1, params IProgramStep[] Extra)
        {
            ProgramSteps Steps = new ProgramSteps(
                new PropertyAssignmentStep(0.0, new IntPropertyValue(Int("Decade_Cell1.Mode"), 1)),
                new PropertyAssignmentStep(0.0, new StringPropertyValue(Str("Decade_Cell1.PAD1_Settings"), sPAD1)),
                new CommandStep(0.0, Cell.AcquisitionOnCommand),
                new CommandStep(1.0, Cell.AcquisitionOffCommand));
            // The extra steps are appended after the four fixed steps, in the order given.
            foreach (IProgramStep Step in Extra)
            {
                Steps.Add(Step);
            }
            return Steps;
        }

        /// <summary>
        /// With bSemanticCheck the context is a semantic check; otherwise it is a sample run. The
        /// program time of 1.0 matches the one-minute PulseProgram.
        /// </summary>
        public static RunContext Run(ProgramSteps Steps, bool bSemanticCheck = false)
        {
            return new RunContext { IsSample = !bSemanticCheck, IsSemanticCheck = bSemanticCheck, ProgramTime = new RetentionTime(1.0), ProgramSteps = Steps };
        }

        /// <summary>
        /// Polls every 20 ms and returns when the condition holds or the timeout passes. It never
        /// throws, so callers assert afterwards and a timeout shows up as a failed assert.
        /// </summary>
        public static void WaitFor(Func<bool> Condition, int iTimeoutMs)
        {
            DateTime End = DateTime.Now.AddMilliseconds(iTimeoutMs);
            while (!Condition() && DateTime.Now < End)
            {
                System.Threading.Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            if (m_bConnected)
            {
                Driver.Disconnect();
            }
            // Exit runs in every case, after the conditional Disconnect.
            Driver.Exit();
        }
    }

    /// <summary>
    /// The driver with the recording controller on its device.
    /// </summary>
    public class DriverRecordingDriver : Torretia.Decade_Driver.Decade_Driver
    {
        /// <summary>
        /// Created in CreateDetDevice and returned by GetDetDevice, so the base driver works with
        /// the recording device throughout.
        /// </summary>
        private Decade_Device m_RecordingDevice;

        protected override System.IO.Stream GetConfigXmlStream()
        {
            // The resource is read from the base driver's assembly by its full name, because
            // GetManifestResourceStream searches only the assembly it is called on, and this
            // subclass lives in the test assembly.
            return typeof(Torretia.Decade_Driver.Decade_Driver).Assembly.GetManifestResourceStream("Torretia.Decade_Driver.DefaultConfig.xml");
        }

        protected override void CreateDetDevice()
        {
            m_RecordingDevice = new DriverRecordingDevice();
        }

        public override CmDet_Device GetDetDevice()
        {
            return m_RecordingDevice;
        }
    }

    public class DriverRecordingDevice : Decade_Device
    {
        /// <summary>
        /// One recorder per device, returned by every GetController call, so commands accumulate
        /// across calls.
        /// </summary>
        private readonly DriverRecorder m_Recorder = new DriverRecorder();

        public override CmDet_Controller GetController()
        {
            return m_Recorder;
        }
    }

    /// <summary>
    /// One direct-control command as the driver serialized it.
    /// </summary>
    public class DriverCommand
    {
        /// <summary>
        /// The fields are filled in the order the command is serialized: id, then the int value,
        /// then the double value, then the remaining bytes.
        /// </summary>
        public int Id;
        public int IntValue;
        public double DoubleValue;
        public byte[] Data;
    }

    public class DriverRecorder : CmDet_Controller
    {
        public readonly List<DriverCommand> Commands = new List<DriverCommand>();

        public override int CntlDoDirectControl(ref object pvData, ref int plErrCode, ref string pstrErrMsg)
        {
            // The command arrives as a byte array inside a VariantWrapper.
            byte[] btCommand = (byte[])((VariantWrapper)pvData).WrappedObject;
            BinarySerialization bs = new BinarySerialization(btCommand, 0);
            DriverCommand Cmd = new DriverCommand();
            int iType = 0;
            bs.Get(ref Cmd.Id);
            // The type field is read only to advance the offset past it; it is not kept.
            bs.Get(ref iType);
            bs.Get(ref Cmd.IntValue);
            bs.Get(ref Cmd.DoubleValue);
            // Every byte after the fixed header becomes Data, for example the six output states of
            // an event command.
            Cmd.Data = new byte[btCommand.Length - bs.Offset];
            Buffer.BlockCopy(btCommand, bs.Offset, Cmd.Data, 0, Cmd.Data.Length);
            Commands.Add(Cmd);
            // Returns 1 for every command and leaves the error code and message untouched.
            return 1;
        }
    }
}
