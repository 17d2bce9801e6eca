// The host's part for the detector driver (005) in demo mode: finds the driver class, gives it the
// default configuration with demo mode on, creates its symbols in the DDK stand-in, connects, sets
// properties, checks and runs a program, acquires a few seconds of data and prints what the host got.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using Dionex.Chromeleon.DDK;
using Dionex.Chromeleon.Symbols;
using Torretia.Decade_Base;
using Torretia.Decade_Driver;

namespace DriverExample
{
    public static class Program
    {
        public static int Main()
        {
            // The host finds the driver by its DriverID attribute and creates it.
            Assembly assembly = typeof(Decade_Driver).Assembly;
            Type driverType = assembly.GetTypes().First(t => t.IsDefined(typeof(DriverIDAttribute), false));
            DriverIDAttribute id = (DriverIDAttribute)driverType.GetCustomAttributes(typeof(DriverIDAttribute), false)[0];
            Console.WriteLine("Driver {0}: {1}", id.ID, driverType.FullName);
            Decade_Driver driver = (Decade_Driver)Activator.CreateInstance(driverType);

            // The host edits the default configuration: demo mode on.
            driver.Configuration = WithDemoMode(driver.Configuration);

            Ddk ddk = new Ddk();
            driver.InitPorts(ddk);
            driver.Init(ddk);
            Console.WriteLine("Symbols: " + string.Join(", ", ddk.Symbols.Select(s => s.Name)));
            driver.Connect();
            // The driver refreshes the device status once a second.
            Thread.Sleep(1500);

            Device device = (Device)ddk.Child("Decade");
            Channel cell = (Channel)ddk.Child("Decade_Cell1");
            Channel icell = (Channel)ddk.Child("Decade_ICell1");
            Channel temperature = (Channel)ddk.Child("Decade_Temperature");

            // Oven, valve and cell settings, as a user sets them.
            ((IntProperty)device.Child("Oven.Nominal")).RaiseSet(40);
            ((IntProperty)device.Child("Oven.Temperature_Control")).RaiseSet(1);
            ((IntProperty)device.Child("ValvePosition")).RaiseSet(1);
            ((IntProperty)cell.Child("Mode")).RaiseSet((int)ECellMode.eDC);
            ((DoubleProperty)cell.Child("Potential")).RaiseSet(0.8);
            ((DoubleProperty)cell.Child("Output_DCRange")).RaiseSet(0.05);
            ((DoubleProperty)cell.Child("Output_DCFilterCutoff")).RaiseSet(1.0);
            Print(device, "Oven.Nominal", "Oven.Temperature_Control", "ValvePosition");
            Print(cell, "Mode", "Potential", "Output_DCRange", "Output_DCFilterCutoff", "DataRate_DC");

            // Semantic check of two programs: a good PAD1 string and one with t1 = 50 ms.
            string sGoodPAD1 = "11!100!100!100!500!200!-300!100!500!100!-300!20!";
            string sBadPAD1 = "11!50!100!100!500!200!-300!100!500!100!-300!20!";
            Console.WriteLine("Preflight of the good program:");
            device.RaisePreflightEnd(new RunContext { IsSemanticCheck = true, ProgramTime = new RetentionTime(1.0), ProgramSteps = PulseProgram(cell, sGoodPAD1) });
            PrintAudits(ddk, 0);
            int iAudits = ddk.AuditTrail.Count;
            Console.WriteLine("Preflight of the faulty program:");
            device.RaisePreflightEnd(new RunContext { IsSemanticCheck = true, ProgramTime = new RetentionTime(1.0), ProgramSteps = PulseProgram(cell, sBadPAD1) });
            PrintAudits(ddk, iAudits);

            // The good program goes to the run: the driver builds and downloads its method.
            device.RaiseTransferPreflightToRun(new RunContext { IsSample = true, ProgramTime = new RetentionTime(1.0), ProgramSteps = PulseProgram(cell, sGoodPAD1) });
            CmDecadeMethodInfo method = (CmDecadeMethodInfo)driver.GetDetDevice().GetMethodInfo();
            Console.WriteLine("Method: cell 1 mode {0}, PAD1 '{1}' ({2} ms), run time {3} min",
                method.m_CellSettings[0].m_eCellMode, method.m_CellSettings[0].m_PulseSettings.m_PAD1String,
                method.m_CellSettings[0].m_PulseSettings.TotalPulseLength_mSec(), method.m_dRunTimeMin);
            device.RaiseBroadcast(Broadcast.RunStart);
            device.RaiseBroadcast(Broadcast.EventStart);

            // A few seconds of acquisition on the cell and the aux traces.
            ((Command)cell.AcquisitionOnCommand).RaiseCommand();
            ((Command)icell.AcquisitionOnCommand).RaiseCommand();
            ((Command)temperature.AcquisitionOnCommand).RaiseCommand();
            Thread.Sleep(6000);
            ((Command)cell.AcquisitionOffCommand).RaiseCommand();
            ((Command)icell.AcquisitionOffCommand).RaiseCommand();
            ((Command)temperature.AcquisitionOffCommand).RaiseCommand();
            // The demo device reports Ready 5 s after the download of a running program.
            Print(device, "Ready");
            device.RaiseBroadcast(Broadcast.RunStop);

            double dFactor = cell.SignalFactorProperty.Value.Value;
            Console.WriteLine("{0}: {1} points [{2}]: {3}", cell.Name, cell.Data.Length, cell.SignalProperty.DataType.Unit,
                string.Join(" ", cell.Data.Select(v => (v * dFactor).ToString("F3"))));
            foreach (Channel aux in new Channel[] { icell, temperature })
            {
                Console.WriteLine("{0}: {1} points [{2}]: {3}", aux.Name, aux.DataEx.Length, aux.SignalProperty.DataType.Unit,
                    string.Join(" ", aux.DataEx.Select(p => string.Format("{0:F0}ms={1:F3}", p.Time, p.Value))));
            }
            // The demo device's status: its set point is 30 °C and its cells report mode DC.
            Print(device, "Oven.Nominal", "Oven.Temperature", "Ready", "Input", "InstrumentInfo.DetectorType", "InstrumentInfo.FirmwareVersion");
            Print(cell, "Mode", "Current");
            Console.WriteLine("Input port {0}: {1} ({2} updates)", ddk.InputPorts[0].Name, ddk.InputPorts[0].State, ddk.InputPorts[0].Updates);
            Console.WriteLine("Audit trail:");
            PrintAudits(ddk, 0);

            driver.Disconnect();
            driver.Exit();
            return 0;
        }

        private static string WithDemoMode(string sConfiguration)
        {
            XmlDocument config = new XmlDocument();
            config.LoadXml(sConfiguration);
            config.SelectSingleNode("/Configuration/Driver/Device/Parameter[@name='Demo Mode']").InnerText = "True";
            return config.OuterXml;
        }

        /// <summary>
        /// A pulse program of one minute for the cell: mode and PAD1 at 0, AcqOn at 0, AcqOff at 1.
        /// </summary>
        private static ProgramSteps PulseProgram(Channel cell, string sPAD1)
        {
            return new ProgramSteps(
                new PropertyAssignmentStep(0.0, new IntPropertyValue((IIntProperty)cell.Child("Mode"), (int)ECellMode.ePulse)),
                new PropertyAssignmentStep(0.0, new StringPropertyValue((IStringProperty)cell.Child("PAD1_Settings"), sPAD1)),
                new CommandStep(0.0, cell.AcquisitionOnCommand),
                new CommandStep(1.0, cell.AcquisitionOffCommand));
        }

        private static void Print(Symbol owner, params string[] paths)
        {
            foreach (string path in paths)
            {
                Console.WriteLine("  {0}.{1} = {2}", owner.Name, path, ((Property)owner.Child(path)).ValueObject);
            }
        }

        private static void PrintAudits(Ddk ddk, int iFirst)
        {
            foreach (AuditEntry entry in ddk.AuditTrail.Skip(iFirst))
            {
                Console.WriteLine("  [{0}] {1}", entry.Source.Name, entry);
            }
        }
    }
}
