// The jobs of the driver (005) in demo mode, run as the host runs them through the DDK stand-in.
using System.Linq;
using System.Threading;
using Dionex.Chromeleon.Symbols;
using Torretia.Decade_Base;
using Torretia.Decade_Driver;
using Torretia.Torrerix.Base;
using Xunit;

namespace Torretia.Tests
{
    public class DriverJobTests
    {
        /// <summary>
        /// GoodPAD1 equals the PAD1 string the driver starts with. BadPAD1 differs only in its
        /// second field (50 instead of 100), which preflight reports as "Invalid t1 value".
        /// </summary>
        const string GoodPAD1 = "11!100!100!100!500!200!-300!100!500!100!-300!20!";
        const string BadPAD1 = "11!50!100!100!500!200!-300!100!500!100!-300!20!";

        [Fact]
        public void Init_CreatesTheSymbolsOfTheConfiguration()
        {
            using (DriverHost Host = new DriverHost())
            {
                // With no extra channel switched on, exactly these four symbols exist; the
                // comparison is order-sensitive.
                Assert.Equal(new[] { "Decade", "Decade_Temperature", "Decade_ICell1", "Decade_Cell1" }, Host.Ddk.Symbols.Select(s => s.Name));
                foreach (string sPath in new[] { "Oven.Temperature", "Oven.Nominal", "Oven.Temperature_Control", "Oven.UpperLimit",
                    "InstrumentInfo.DetectorType", "ValvePosition", "Ready", "Aux1", "Relay2", "Input" })
                {
                    // NotNull proves only that each child exists, not its type.
                    Assert.NotNull(Host.Device.Child(sPath));
                }
                Assert.Equal("DECADE ELITE", Host.Str("Decade.InstrumentInfo.DetectorType").Value);
                Assert.Equal(Host.Device, Host.Cell.Owner);
                Assert.Equal(GoodPAD1, Host.Str("Decade_Cell1.PAD1_Settings").Value);
                // Exactly one input port is registered; Single throws if there are none or
                // several.
                Assert.Equal("Decade_StartIn", Host.Ddk.InputPorts.Single().Name);
            }
        }

        [Fact]
        public void ConnectAndDisconnect_StartAndStopTheStatusRefresh()
        {
            using (DriverHost Host = new DriverHost())
            {
                // The acquisition state 1 and the nominal 45 are set by hand so that the reset on
                // connect and the demo status can be seen to overwrite them.
                Host.ICell.AcquisitionStateProperty.Update(1);
                Host.Int("Decade.Oven.Nominal").Update(45);
                Host.Connect();
                // The device's OnConnect resets the aux traces; the demo status reports 30 °C.
                Assert.Equal(0, Host.ICell.AcquisitionStateProperty.Value);
                Assert.Equal(0.001, Host.Cell.SignalFactorProperty.Value.Value, 9);
                // The status refresh runs in the background, so the test waits up to 2.5 s for the
                // demo's 30 to arrive.
                DriverHost.WaitFor(() => Host.Int("Decade.Oven.Nominal").Value == 30, 2500);
                Assert.Equal(30, Host.Int("Decade.Oven.Nominal").Value);
                Host.Disconnect();
                // The 100 ms pause lets a refresh that is already running finish. The hand-set 45
                // must then survive 1.2 s, which shows that no refresh overwrites it after
                // Disconnect.
                Thread.Sleep(100);
                Host.Int("Decade.Oven.Nominal").Update(45);
                Thread.Sleep(1200);
                Assert.Equal(45, Host.Int("Decade.Oven.Nominal").Value);
            }
        }

        [Fact]
        public void OvenAndValve_SendTheirCommands()
        {
            using (DriverHost Host = new DriverHost(true))
            {
                Host.Int("Decade.Oven.Nominal").RaiseSet(40);
                Host.Int("Decade.Oven.Temperature_Control").RaiseSet(0);
                Host.Int("Decade.Oven.Temperature_Control").RaiseSet(1);
                Host.Int("Decade.ValvePosition").RaiseSet(1);
                // Commands are recorded as "id:int value". Switching temperature control off sends
                // 202 with 14, switching it on sends the nominal 40 again, and the valve position
                // sends 241.
                Assert.Equal(new[] { "202:40", "202:14", "202:40", "241:1" }, Host.Recorder.Commands.Select(c => c.Id + ":" + c.IntValue));
                Assert.Equal(40, Host.Int("Decade.Oven.Nominal").Value);
                Assert.Equal(1, Host.Int("Decade.ValvePosition").Value);
                // During a run the set point is not changed by a user.
                Host.Device.RaiseBroadcast(Broadcast.RunStart);
                Host.Int("Decade.Oven.Nominal").RaiseSet(50);
                // After RunStart the set of 50 is ignored: the value stays at 40 and no fifth
                // command is recorded.
                Assert.Equal(40, Host.Int("Decade.Oven.Nominal").Value);
                Assert.Equal(4, Host.Recorder.Commands.Count);
            }
        }

        [Fact]
        public void CellSettings_AreSentAsCommands()
        {
            using (DriverHost Host = new DriverHost(true))
            {
                Host.Int("Decade_Cell1.Mode").RaiseSet(1);
                Host.Dbl("Decade_Cell1.Potential").RaiseSet(0.8);
                Host.Dbl("Decade_Cell1.Output_DCRange").RaiseSet(0.05);
                Host.Dbl("Decade_Cell1.Output_DCFilterCutoff").RaiseSet(2.0);
                DriverCommand[] Cmds = Host.Recorder.Commands.ToArray();
                // Each setting becomes one command, in the order it was set. The mode travels as
                // IntValue; the potential, the range and the filter cutoff travel as DoubleValue.
                Assert.Equal(new[] { (int)ECmCommand.eCmCmd_SetCellMode, (int)ECmCommand.eCmCmd_SetDCPot,
                    (int)ECmCommand.eCmCmd_SetDCCurrentRange, (int)ECmCommand.eCmCmd_SetDCOutputFilterFrq }, Cmds.Select(c => c.Id));
                Assert.Equal(1, Cmds[0].IntValue);
                Assert.Equal(new[] { 0.8, 0.05, 2.0 }, Cmds.Skip(1).Select(c => c.DoubleValue));
                // The property takes the new value as well as the command being sent.
                Assert.Equal(1, Host.Int("Decade_Cell1.Mode").Value);
                // The filter sets the data rate of the DC mode with it.
                Assert.Equal(TOutputSettings.DCDataRateFromFilterFrq(2.0), Host.Int("Decade_Cell1.DataRate_DC").Value);
            }
        }

        [Fact]
        public void Preflight_ReportsTheFaultOfAProgramOnly()
        {
            using (DriverHost Host = new DriverHost())
            {
                // A semantic check of the good program adds nothing to the audit trail, while the
                // bad PAD1 adds exactly one Error entry.
                Host.Device.RaisePreflightEnd(DriverHost.Run(Host.PulseProgram(GoodPAD1), true));
                Assert.Empty(Host.Ddk.AuditTrail);
                Host.Device.RaisePreflightEnd(DriverHost.Run(Host.PulseProgram(BadPAD1), true));
                Dionex.Chromeleon.DDK.AuditEntry Entry = Host.Ddk.AuditTrail.Single();
                Assert.Equal(AuditLevel.Error, Entry.Level);
                Assert.StartsWith("Invalid t1 value", Entry.Text);
            }
        }

        [Fact]
        public void TransferToRun_BuildsTheMethodAndRunStartStartsTheRun()
        {
            using (DriverHost Host = new DriverHost())
            {
                Host.Device.RaiseTransferPreflightToRun(DriverHost.Run(Host.PulseProgram(GoodPAD1)));
                CmDecadeMethodInfo Method = (CmDecadeMethodInfo)Host.Dev.GetMethodInfo();
                // The transfer builds the method from the program: pulse mode and the PAD1 string
                // come from the steps at 0, and the run time comes from the context's program time
                // of 1.0.
                Assert.Equal(ECellMode.ePulse, Method.m_CellSettings[0].m_eCellMode);
                Assert.Equal(GoodPAD1, Method.m_CellSettings[0].m_PulseSettings.m_PAD1String);
                Assert.Equal(1.0, Method.m_dRunTimeMin);
                // Acquisition is already running after the transfer, but IsRunning becomes true
                // only with RunStart.
                Assert.True(Host.Dev.IsAcqRunning());
                // One point per 600 ms pulse: a time step of 10000 / 166 (0.01 ms).
                Assert.Equal(166, Host.Cell.TimeStepDivisorProperty.Value);
                // Ready is 0 here because this host is not connected, so no status refresh has
                // run.
                Assert.Equal(0, Host.Int("Decade.Ready").Value);
                Host.Device.RaiseBroadcast(Broadcast.RunStart);
                Assert.True(Host.Dev.IsRunning());
                Host.Device.RaiseBroadcast(Broadcast.RunStop);
                Assert.False(Host.Dev.IsRunning());
            }
        }

        [Fact]
        public void Acquisition_DeliversTheCellAndAuxTraces()
        {
            using (DriverHost Host = new DriverHost())
            {
                // Unlike the test above, this one connects first; the transfer and RunStart follow
                // in the same order.
                Host.Connect();
                Host.Device.RaiseTransferPreflightToRun(DriverHost.Run(Host.PulseProgram(GoodPAD1)));
                Host.Device.RaiseBroadcast(Broadcast.RunStart);
                Channel Temperature = (Channel)Host.Ddk.Child("Decade_Temperature");
                foreach (Channel c in new[] { Host.Cell, Host.ICell, Temperature })
                {
                    ((Command)c.AcquisitionOnCommand).RaiseCommand();
                }
                Thread.Sleep(3000);
                foreach (Channel c in new[] { Host.Cell, Host.ICell, Temperature })
                {
                    ((Command)c.AcquisitionOffCommand).RaiseCommand();
                }
                Host.Device.RaiseBroadcast(Broadcast.RunStop);
                // 1.67 Hz in packets of 2: the first peak of the sample rises (raw counts are pA).
                int[] Data = Host.Cell.Data;
                // Three seconds at about 1.67 points per second gives roughly five points; the
                // range 2 to 6 allows for timing and for whole packets.
                Assert.InRange(Data.Length, 2, 6);
                Assert.True(Data.Last() > Data.First());
                DataPointEx[] Aux = Host.ICell.DataEx;
                Assert.InRange(Aux.Length, 2, 4);
                Assert.All(Aux, p => Assert.InRange(p.Value, 1.0, 6.0));
                // The demo reports a constant 35.0 on the temperature trace.
                Assert.All(Temperature.DataEx, p => Assert.Equal(35.0, p.Value));
                // After AcqOff the aux channel has been told at least once that no more data
                // follows.
                Assert.True(Host.ICell.NoMoreDataCount > 0);
            }
        }

        [Fact]
        public void StatusRefresh_MakesTheRunningDemoReady()
        {
            using (DriverHost Host = new DriverHost())
            {
                Host.Connect();
                Host.Device.RaiseTransferPreflightToRun(DriverHost.Run(Host.PulseProgram(GoodPAD1)));
                Host.Device.RaiseBroadcast(Broadcast.RunStart);
                // The demo reports ready only through the status refresh, so the test waits up to
                // 8 s for it.
                DriverHost.WaitFor(() => Host.Int("Decade.Ready").Value == 1, 8000);
                Assert.Equal(1, Host.Int("Decade.Ready").Value);
                Assert.Equal(35.0, Host.Dbl("Decade.Oven.Temperature").Value);
                Host.Device.RaiseBroadcast(Broadcast.RunStop);
                // RunStop clears Ready at once; the test asserts this without waiting.
                Assert.Equal(0, Host.Int("Decade.Ready").Value);
            }
        }

        [Fact]
        public void EventsAndHold_AreSentAtTheSync()
        {
            using (DriverHost Host = new DriverHost(true))
            {
                // After the latch, the Aux2 and Relay1 sets and HoldOn are held back and nothing
                // is sent until the sync.
                Host.Device.RaiseLatch();
                Host.Int("Decade.Aux2").RaiseSet(1);
                Host.Int("Decade.Relay1").RaiseSet(1);
                Host.Device.RaiseBroadcast(Broadcast.HoldOn);
                Assert.Empty(Host.Recorder.Commands);
                Host.Device.RaiseSync();
                DriverCommand[] Cmds = Host.Recorder.Commands.ToArray();
                // The sync sends two 102 commands and then 250, whose IntValue of 1 puts the
                // device in hold.
                Assert.Equal(new[] { 102, 102, 250 }, Cmds.Select(c => c.Id));
                // 3 leaves an output as it is.
                Assert.Equal(new byte[] { 3, 1, 3, 3, 1, 3 }, Cmds[1].Data);
                Assert.Equal(1, Cmds[2].IntValue);
                Assert.True(Host.Dev.IsInHold());
            }
        }

        [Fact]
        public void StartInput_ReachesTheInputPortAsAPulse()
        {
            using (DriverHost Host = new DriverHost())
            {
                Host.Connect();
                Dionex.Chromeleon.DDK.InputPort Port = Host.Ddk.InputPorts.Single();
                // The port gets at least one update after Connect, and its state starts out false.
                DriverHost.WaitFor(() => Port.Updates > 0, 1000);
                Assert.False(Port.State);
                // ManagedSink raises device events on the driver's device as the device would.
                ManagedSink Sink = new ManagedSink(Host.Dev);
                Sink.FireDInsChanged((int)eDIn.DIN_START, 1);
                DriverHost.WaitFor(() => Host.Int("Decade.Input").Value == 1, 1000);
                Assert.Equal(1, Host.Int("Decade.Input").Value);
                // The start input sets Decade.Input to 1, and the port falls back to false within
                // 2.5 s, so the start reaches the port as a pulse rather than as a level.
                DriverHost.WaitFor(() => Port.State == false, 2500);
                Assert.Equal(false, Port.State);
                Sink.FireDInsChanged((int)eDIn.DIN_ERROR, 1);
                // The error input is reported as text in the audit trail.
                Assert.Equal("Error input activated.", Host.Ddk.AuditTrail.Last().Text);
            }
        }
    }
}
