// The rules the driver's (005) online path rests on, run without the device: the 5F settings reply,
// the status block and its unit conversion, the configuration check, the PAD replies of a channel,
// the program check over all cells, the controller's alive state and the licence check.
using System.Collections.Generic;
using System.Linq;
using Dionex.Chromeleon.Symbols;
using Torretia.CmDetBase_Driver;
using Torretia.Decade_Base;
using Torretia.Decade_Driver;
using Xunit;

namespace Torretia.Tests
{
    public class DriverRuleTests
    {
        const string GoodPAD1 = "11!100!100!100!500!200!-300!100!500!100!-300!20!";

        [Fact]
        public void ResponseListFromCmd5F_SplitsHexIdsValuesAndSensors()
        {
            // 106 items: the 106th belongs to sensor board B; the piece after the last '!' is no item.
            string s5F = "5F 30#1!" + string.Concat(Enumerable.Repeat("FF#0!", 104)) + "74#10Hz!x";
            List<CCymetraCommand> List = new List<CCymetraCommand>();
            // Ids are hexadecimal: "30" is 48 and "74" is 116. A value with a unit, such as
            // "10Hz", splits into intValue 10 and Unit "Hz". The list is passed by ref and filled.
            Decade_Device.ResponseListFromCmd5F(s5F, ref List);
            Assert.Equal(106, List.Count);
            Assert.Equal(new object[] { 1, 48, 1 }, new object[] { List[0].Sensor, List[0].CmdId, List[0].intValue });
            Assert.Equal(new object[] { 2, 116, 10, "Hz" }, new object[] { List[105].Sensor, List[105].CmdId, List[105].intValue, List[105].Unit });
        }

        [Fact]
        public void UpdateDataFromResponseArray5F_SetsDeviceAndCellProperties()
        {
            using (DriverHost Host = new DriverHost())
            {
                // Each item sets one property: 30#1 the valve position, 11#42 the oven nominal,
                // 74#20Hz the DC data rate, 3#0.75 the potential, 1#200 nA the DC range and 87#5
                // µA the pulse range. The ranges are stored in µA, so 200 nA becomes 0.2.
                Host.Dev.UpdateDataFromResponseArray5F("5F 30#1!11#42!74#20Hz!3#0.75!1#200 nA!87#5 µA!");
                Assert.Equal(1, Host.Int("Decade.ValvePosition").Value);
                Assert.Equal(42, Host.Int("Decade.Oven.Nominal").Value);
                Assert.Equal(20, Host.Int("Decade_Cell1.DataRate_DC").Value);
                Assert.Equal(0.75, Host.Dbl("Decade_Cell1.Potential").Value);
                Assert.Equal(0.2, Host.Dbl("Decade_Cell1.Output_DCRange").Value.Value, 9);
                Assert.Equal(5.0, Host.Dbl("Decade_Cell1.Output_PulseRange").Value.Value, 9);
            }
        }

        /// <summary>
        /// iTypeId -1 means no 5F reply was given, which is invalid and logs no warning. Type 1
        /// with one board is valid with one channel. Type 3 is invalid. With Channel2_Used, one
        /// board is invalid and two are valid. Each invalid check after a reply logs exactly one
        /// warning.
        /// </summary>
        [Theory]
        [InlineData(null, -1, 1, false)]
        [InlineData(null, 1, 1, true)]
        [InlineData(null, 3, 2, false)]
        [InlineData("Channel2_Used", 1, 1, false)]
        [InlineData("Channel2_Used", 1, 2, true)]
        public void IsConfigurationValid_ChecksTypeAndSensorBoards(string sUsed, int iTypeId, int iBoards, bool bValid)
        {
            using (DriverHost Host = sUsed == null ? new DriverHost() : new DriverHost(false, sUsed))
            {
                if (iTypeId >= 0)
                {
                    // The type id and the board count arrive as the 5F items "84" and "2E", the
                    // same path that UpdateDataFromResponseArray5F takes above.
                    Host.Dev.UpdateDataFromResponseArray5F("5F 84#" + iTypeId + "!2E#" + iBoards + "!");
                }
                Assert.Equal(bValid, Host.Dev.IsConfigurationValid());
                Assert.Equal(bValid || iTypeId < 0 ? 0 : 1, Host.Ddk.AuditTrail.Count(a => a.Level == AuditLevel.Warning));
            }
        }

        [Fact]
        public void StatusBlock_IsReadBackConvertedToTheTraceUnitAndGivesTheEvents()
        {
            using (DriverHost Host = new DriverHost())
            {
                CmDecadeStatusInfo Status = new CmDecadeStatusInfo();
                Status.m_iCommunicationOn = 1;
                Status.m_dTemperature = 36.5;
                Status.m_CellStatus[0].dICell = 2.5;
                Status.m_CellStatus[0].ICellUnits = "µA";
                Status.m_CellStatus[1].dICell = 7.0;
                Status.m_CellStatus[1].ICellUnits = "pA";
                // The events are 1 | 16, which makes 17.
                Status.m_iEvents = 1 | 16;
                byte[] bt = new byte[1];
                int iOffset = 0;
                Status.PutToByteArray(ref bt, ref iOffset);

                // Reading the block back gives the same values unconverted, in µA.
                CmDecadeStatusInfo Read = Decade_Device.GetStatusInfoFromByteArray(bt);
                Assert.Equal(new object[] { 1, 36.5, 2.5, "µA", 17 }, new object[] { Read.m_iCommunicationOn, Read.m_dTemperature, Read.m_CellStatus[0].dICell, Read.m_CellStatus[0].ICellUnits, Read.m_iEvents });

                // Cell 1 has an aux trace in nA; cell 2 has none and keeps the device's value.
                Host.Dev.DecodeStatusInfo(bt);
                CmDecadeStatusInfo Decoded = (CmDecadeStatusInfo)Host.Dev.GetStatusInfo();
                // Decoding converts cell 1 to the unit of its aux trace: 2.5 µA × 1000 = 2500 nA.
                Assert.Equal(2500.0, Decoded.m_CellStatus[0].dICell, 6);
                Assert.Equal("nA", Decoded.m_CellStatus[0].ICellUnits);
                Assert.Equal(new object[] { 7.0, "pA" }, new object[] { Decoded.m_CellStatus[1].dICell, Decoded.m_CellStatus[1].ICellUnits });
                // Events 1..6 are the bits 1, 2, 16, 64, 4, 8.
                Host.Dev.UpdateEvents();
                // Bit 1 is event 1 (Aux1) and bit 16 is event 3 (Aux3), so the events 17 give 1,
                // 0, 1, 0, 0, 0.
                Assert.Equal(new int?[] { 1, 0, 1, 0, 0, 0 }, new[] { "Aux1", "Aux2", "Aux3", "Aux4", "Relay1", "Relay2" }.Select(e => Host.Int("Decade." + e).Value));
            }
        }

        [Fact]
        public void PADReplies_SetTheChannelsPADStrings()
        {
            using (DriverHost Host = new DriverHost())
            {
                DecadeDigitalChannel Cell = (DecadeDigitalChannel)Host.Driver.GetChannel(0);
                string sPAD2 = "3!0#-200!40#-200#S!80#0#E!";
                Cell.SetPAD1FromString("\u0002" + "118A " + "11!200!100!100!500!100!-300!100!500!100!-300!40!" + "\u0003");
                Cell.SetPAD2FromString("\u0002" + "118B " + sPAD2 + "\u0003");
                Assert.Equal("11!200!100!100!500!100!-300!100!500!100!-300!40!", Host.Str("Decade_Cell1.PAD1_Settings").Value);
                Assert.Equal(sPAD2, Host.Str("Decade_Cell1.PAD2_Settings").Value);
            }
        }

        [Fact]
        public void TransferToRun_RefusesAProgramWithAFaultInAnyPart()
        {
            // Programs without AcqOn are checked at the transfer: a late advanced setting (the oven
            // tolerance at 0.5 min), and a faulty first cell before a good second cell.
            using (DriverHost Host = new DriverHost(false, "Channel2_Used"))
            {
                // The same two mode assignments are reused in each program below.
                IPropertyValue Pulse1 = new IntPropertyValue(Host.Int("Decade_Cell1.Mode"), 1);
                IPropertyValue DC2 = new IntPropertyValue(Host.Int("Decade_Cell2.Mode"), 0);
                ProgramSteps[] Programs = new[] {
                    new ProgramSteps(new PropertyAssignmentStep(0.0, Pulse1), new PropertyAssignmentStep(0.0, DC2),
                        new PropertyAssignmentStep(0.5, new DoublePropertyValue(Host.Dbl("Decade.Oven.Tolerance"), 2.0))),
                    new ProgramSteps(new PropertyAssignmentStep(0.0, Pulse1), new PropertyAssignmentStep(0.0, DC2),
                        new PropertyAssignmentStep(0.0, new StringPropertyValue(Host.Str("Decade_Cell1.PAD1_Settings"), "11!50!100!"))) };
                foreach (ProgramSteps Steps in Programs)
                {
                    Host.Device.RaiseTransferPreflightToRun(DriverHost.Run(Steps));
                    Assert.False(Host.Dev.IsAcqRunning());
                    // After each refused program, acquisition is not running and cell 1 keeps DC
                    // mode, so a refused program leaves the method unchanged.
                    Assert.Equal(ECellMode.eDC, ((CmDecadeMethodInfo)Host.Dev.GetMethodInfo()).m_CellSettings[0].m_eCellMode);
                }
                Assert.Contains(Host.Ddk.AuditTrail, a => a.Text == "You can specify the Advanced Settings in the initial step only.");
                Assert.Contains(Host.Ddk.AuditTrail, a => a.Text == "Invalid PAD1 settings.");
                // The same program without the faults is run.
                Host.Device.RaiseTransferPreflightToRun(DriverHost.Run(new ProgramSteps(new PropertyAssignmentStep(0.0, Pulse1), new PropertyAssignmentStep(0.0, DC2))));
                Assert.True(Host.Dev.IsAcqRunning());
                Assert.Equal(ECellMode.ePulse, ((CmDecadeMethodInfo)Host.Dev.GetMethodInfo()).m_CellSettings[0].m_eCellMode);
                // RunStop ends the acquisition that the accepted program started.
                Host.Device.RaiseBroadcast(Broadcast.RunStop);
            }
        }

        [Fact]
        public void Controller_IsMarkedDeadByTheFourthFailureOrAnRPCError()
        {
            CmDet_Controller Controller = new CmDet_Controller();
            // Four calls of ProcessFailure(false) leave the controller alive.
            for (int i = 0; i < 4; i++)
            {
                Controller.ProcessFailure(false);
            }
            Assert.True(Controller.IsAlive());
            // IsRPCError is true for cuiRPCError and false for 0x80004005.
            Assert.False(Controller.IsRPCError(0x80004005));
            Assert.True(Controller.IsRPCError(CmDet_Controller.cuiRPCError));
            for (int i = 0; i < 4; i++)
            {
                // With true, the controller stays alive after the first three calls and is marked
                // dead by the fourth.
                Controller.ProcessFailure(true);
                Assert.Equal(i < 3, Controller.IsAlive());
            }
        }

        [Fact]
        public void ReadyEvent_NeedsTheCDSLicence()
        {
            using (DriverHost Host = new DriverHost())
            {
                // The demo device shows a licence text, but only the GLP block of a device sets the
                // licence; without it the controller's ready event is dropped.
                Assert.Equal("Chromeleon", Host.Str("Decade.InstrumentInfo.CDSLicenseInfo").Value);
                new ManagedSink(Host.Dev).FireLogEvent(11);
                // Ready stays 0 after the event because IsCDSLicenseValid is false.
                Assert.Equal(0, Host.Int("Decade.Ready").Value);
                Assert.False(Host.Dev.IsCDSLicenseValid());
            }
        }
    }
}
