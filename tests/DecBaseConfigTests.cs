// Tests of part 002's configuration: CmDecadeConfigInfo reading a configuration as the driver gets
// it, and its current conversions.
using System.Xml;
using Torretia.CmDetectorBase;
using Torretia.Decade_Base;
using Xunit;

namespace Torretia.Tests
{
    public class DecBaseConfigTests
    {
        /// <summary>
        /// Wraps the parameters in Configuration/Driver and returns the Configuration element, the
        /// node ReadConfigurationFromXml is given.
        /// </summary>
        static XmlNode Configuration(string sParameters)
        {
            XmlDocument Doc = new XmlDocument();
            Doc.LoadXml("<Configuration><Driver>" + sParameters + "</Driver></Configuration>");
            return Doc.SelectSingleNode("/Configuration");
        }

        /// <summary>
        /// Builds one Parameter element; the value goes in unescaped, so it must be valid XML text.
        /// </summary>
        static string P(string sName, string sValue)
        {
            return "<Parameter name=\"" + sName + "\">" + sValue + "</Parameter>";
        }

        [Fact]
        public void ReadConfiguration_TakesTypeOptionsChannelsEventsAndInputs()
        {
            XmlNode Node = Configuration(
                "<Device name=\"Decade\">" + P("Detector Type", "ROXY") + "</Device>" +
                "<Options>" + P("Valve", "True") + P("An. Output", "I/E") + "</Options>" +
                "<Channels>" + P("Channel2", "Cell B") + P("Channel2_Used", "True") + P("Channel2_Units", "uA") + P("Channel2_Factor", "2.5") +
                P("Aux_Cell2_Current_Trace", "ICell B") + P("Aux_Cell2_Current_Trace_Used", "True") + P("Aux_Cell2_Current_Trace_Units", "pA") + "</Channels>" +
                "<Events>" + P("Event3", "Relay") + P("Event3_Used", "True") + "</Events>" +
                "<Inputs>" + P("Input1", "Start") + P("Input1_Used", "True") + "</Inputs>");
            CmDecadeConfigInfo c = new CmDecadeConfigInfo();
            c.ReadConfigurationFromXml(Node, "Decade");

            Assert.Equal(DecadeDetectorType.eRoxy, c.m_DetectorType);
            Assert.Equal(0x0FFF0247u, c.m_uiInstrModel);
            Assert.Equal(1, c.m_ValveInstalled);
            Assert.Equal(EAnOutputMode.eIE, c.m_AnOutputMode);
            // Channel 1 is absent from the XML yet reads as Decade_Cell1 and used, so it keeps a
            // default name and stays on.
            Assert.Equal(new[] { "Decade_Cell1", "Cell B" }, c.m_Channels);
            Assert.Equal(new[] { true, true }, c.m_ChannelUsed);
            Assert.Equal("uA", c.m_ChannelUnits[1]);
            Assert.Equal(2.5, c.m_ChannelFactor[1]);
            Assert.Equal("ICell B", c.m_AuxICellChannels[1]);
            Assert.True(c.m_AuxICellChannelUsed[1]);
            Assert.Equal("pA", c.m_AuxICellChannelUnits[1]);
            // Names carry 1-based numbers while the arrays are 0-based: Event3 lands at index 2
            // and Input1 at index 0; events not listed stay unused.
            Assert.Equal("Relay", c.m_Events[2]);
            Assert.True(c.m_EventsUsed[2]);
            Assert.False(c.m_EventsUsed[0]);
            Assert.Equal("Start", c.m_Inputs[0]);
            Assert.True(c.m_InputsUsed[0]);
        }

        [Theory]
        [InlineData("USB", CmDetConfigInfo.EIFType.Serial)] // the table's name at the RS232 index
        [InlineData("LAN", CmDetConfigInfo.EIFType.Ethernet)]
        public void InterfaceIndex_MatchesIFType(string sInterface, CmDetConfigInfo.EIFType Type)
        {
            XmlNode Node = Configuration("<Communication><CommunicationType name=\"CommunicationType\">" + P("Interface", sInterface) + "</CommunicationType></Communication>");
            CmDecadeConfigInfo c = new CmDecadeConfigInfo();
            c.ReadConfigurationFromXml(Node, "Decade");
            // The interface index is compared directly with EIFType, so both numberings must line
            // up: USB gives Serial and LAN gives Ethernet.
            Assert.Equal((uint)Type, c.m_uiInterface);
        }

        /// <summary>
        /// Each value goes to nanoamperes and then to the target: 1 mA is 1,000,000 nA, which is
        /// 1000 uA; 5 pA is 0.005 nA; 3 A is 3e9 nA, which is 3000 mA.
        /// </summary>
        [Theory]
        [InlineData(1.0, eCurrentUnits.eCurrentUnits_mA, eCurrentUnits.eCurrentUnits_uA, 1000.0)]
        [InlineData(2500.0, eCurrentUnits.eCurrentUnits_nA, eCurrentUnits.eCurrentUnits_uA, 2.5)]
        [InlineData(5.0, eCurrentUnits.eCurrentUnits_pA, eCurrentUnits.eCurrentUnits_nA, 0.005)]
        [InlineData(3.0, eCurrentUnits.eCurrentUnits_A, eCurrentUnits.eCurrentUnits_mA, 3000.0)]
        public void ConvertCurrent_GoesThroughNanoAmperes(double dFrom, eCurrentUnits From, eCurrentUnits To, double dTo)
        {
            Assert.Equal(dTo, CmDecadeConfigInfo.ConvertCurrent(dFrom, From, To), 9);
        }

        [Theory]
        [InlineData("uA", eCurrentUnits.eCurrentUnits_uA)]
        [InlineData("A", eCurrentUnits.eCurrentUnits_A)]
        [InlineData("µA", eCurrentUnits.eCurrentUnits_pA)] // unknown text falls back to pA
        public void UnitIndex_CastsToCurrentUnits(string sUnit, eCurrentUnits Units)
        {
            // The index is cast straight to eCurrentUnits, so the table order must match the enum;
            // "µA" with the micro sign is not the ASCII "uA" entry.
            Assert.Equal(Units, (eCurrentUnits)CmDecadeConfigInfo.GetCurrUnitsIndex(sUnit));
        }

        [Theory]
        [InlineData(DecadeDetectorTypeId.eElite, DecadeDetectorType.eElite)]
        [InlineData(DecadeDetectorTypeId.eLite, DecadeDetectorType.eLite)]
        [InlineData(DecadeDetectorTypeId.eRoxy, DecadeDetectorType.eRoxy)]
        [InlineData(DecadeDetectorTypeId.eUnknown, DecadeDetectorType.eUnknown)]
        public void DetectorTypeId_MapsBothWays(DecadeDetectorTypeId Id, DecadeDetectorType Type)
        {
            // Id and type convert both ways, eUnknown included; the string round trip through
            // DecadeTypeString and DecadeType is checked only for known types.
            Assert.Equal(Type, CmDecadeConfigInfo.DecadeTypeFromId(Id));
            Assert.Equal(Id, CmDecadeConfigInfo.DecadeTypeId(Type));
            if (Type != DecadeDetectorType.eUnknown)
                Assert.Equal(Type, CmDecadeConfigInfo.DecadeType(CmDecadeConfigInfo.DecadeTypeString((int)Type)));
        }
    }
}
