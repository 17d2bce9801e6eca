// The rules of part 003 the scan rests on: the text forms of ScanFilter and DeviceInfo, the
// identify answers, the filter and the detector's reply frame. The modular units' slot queries go
// to the LAN device stand-in on loopback.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Torretia.LanBrowseWindow;
using Xunit;

namespace Torretia.Tests
{
    /// <summary>
    /// The tests set and read the public fields of ScanFilter and DeviceInfo directly. Only
    /// FilterOut_ModularUnitGivesItsSlotDevice starts a process.
    /// </summary>
    public class LanRuleTests
    {
        [Fact]
        public void ScanFilter_ParseReadsWhatToStringWrites()
        {
            ScanFilter filter = new ScanFilter { m_instCategory = 7, m_ComInterface = 1, m_IpPort = 10005, m_ComPort = 4, m_BaudRate = 19200,
                m_strModel = "VU4.1", m_strManufacturer = "Cymetra", bCaseSensitive = true, m_eAddOption = ScanFilter.EAddOptions.UseForEmbedded };
            ScanFilter read = new ScanFilter();
            Assert.True(read.Parse(filter.ToString()));
            // ToString writes the nine fields comma-separated: category, interface, IP port, COM
            // port, baud rate, model, manufacturer, case flag, and the add option as its integer,
            // so UseForEmbedded is written as 1.
            Assert.Equal("7,1,10005,4,19200,VU4.1,Cymetra,True,1", read.ToString());
        }

        /// <summary>
        /// The cases are a string of eight fields instead of nine, a port that is not a number, and
        /// "yes" where a bool is expected.
        /// </summary>
        [Theory]
        [InlineData("7,1,10005,4,19200,VU4.1,Cymetra,True")]
        [InlineData("7,1,x,4,19200,VU4.1,Cymetra,True,1")]
        [InlineData("7,1,10005,4,19200,VU4.1,Cymetra,yes,1")]
        public void ScanFilter_ParseRejects(string text)
        {
            Assert.False(new ScanFilter().Parse(text));
        }

        [Fact]
        public void DeviceInfo_ParseReadsWhatToStringWrites()
        {
            DeviceInfo device = new DeviceInfo { m_ComInterface = 3, m_IpAdress = IPAddress.Parse("10.1.2.3"), m_IpPort = 10002, m_ComPort = 2,
                m_strIdentify = "7,Cymetra,VU4.1,77,1,00,10,6", m_strModel = "VU4.1", m_strVisibleModel = ">VU4.1 [6Port 10Pos]", m_strSerial = "77",
                m_strMAC = "00-20-4A-01-02-03", m_strManufacturer = "Cymetra", m_strAddConfigInfo = "2,4", m_btCategory = 7, m_iVersion = 1,
                m_strVersionModification = "00", m_bConnected2Mc = true, m_bSelError = true, m_bShowIpPort = true, m_EmbeddedDeviceInd = 1,
                m_uiAsmType = 0x0FFF6713u, m_strSerialAsm = "4711" };
            DeviceInfo read = new DeviceInfo();
            Assert.True(read.Parse(device.ToString()));
            Assert.Equal(device.ToString(), read.ToString());
            // Three fields are too few for a DeviceInfo.
            Assert.False(new DeviceInfo().Parse("3;10.1.2.3;10002"));
            Assert.True(read.Parse(device.ToString().Replace("10.1.2.3", "")));
            Assert.Equal(IPAddress.None, read.m_IpAdress);
            Assert.StartsWith("3;255.255.255.255;10002;", read.ToString());
        }

        [Theory]
        [InlineData("IDENTIFY:1,Cymetra,P21L,11,2,05,6\r\n", 1, "P21L", "P2.1L [LPG bin.]", "11", 2, "05")]
        [InlineData("IDENTIFY:1,Cymetra,P61L,11,2,05,3", 1, "P61L", "P6.1L [HPG]", "11", 2, "05")]
        [InlineData("IDENTIFY:1,Cymetra,P-1,11,2,05,3", 1, "P-1", "P-1 [HPG_B]", "11", 2, "05")]
        [InlineData("IDENTIFY:2,Cymetra,UVD21L,12,3,01", 2, "UVD21L", "UVD2.1L", "12", 3, "01")]
        [InlineData("IDENTIFY:2,Cymetra,DECADE,13,441,01,00-20-4A-01-02-03", 2, "DECADE", "DECADE", "13", 441, "01")]
        [InlineData("IDENTIFY:2,Cymetra,RID2.1L,14,1.2.3.4", 2, "RID2.1L", "RID2.1L", "14", 1, "2")]
        [InlineData("IDENTIFY:7,Cymetra,VU4.1,15,1,10,6", 7, "VU4.1", "VU4.1 [6Port 10Pos]", "15", 1, "10")]
        [InlineData("IDENTIFY:4,Cymetra,AS6.1L,16,1.2.3.4,x", 4, "AS6.1L", "AS6.1L", "16", 1, "2")]
        public void ParseIdentifyAnswer_PerCategory(string answer, int category, string model, string visible, string serial, int version, string modification)
        {
            DeviceInfo device = new DeviceInfo();
            Assert.True(device.ParseIdentifyAnswer(answer));
            Assert.Equal(category, device.m_btCategory);
            Assert.Equal("Cymetra", device.m_strManufacturer);
            Assert.Equal(model, device.m_strModel);
            Assert.Equal(visible, device.m_strVisibleModel);
            Assert.Equal(serial, device.m_strSerial);
            Assert.Equal(version, device.m_iVersion);
            Assert.Equal(modification, device.m_strVersionModification);
            // m_strMAC is filled only in the DECADE case, from the seventh field.
            Assert.Equal("DECADE" == model ? "00-20-4A-01-02-03" : "", device.m_strMAC);
        }

        /// <summary>
        /// Rejected answers have another prefix, too few fields, category 300, a missing
        /// modification, a non-integer version such as 3.1, a pump answer without its seventh
        /// field, or a two-part version where a four-part one is expected.
        /// </summary>
        [Theory]
        [InlineData("CONFIG:2,Cymetra,UVD21L,12,3,01")]
        [InlineData("IDENTIFY:2,Cymetra")]
        [InlineData("IDENTIFY:300,Cymetra,UVD21L,12,3,01")]
        [InlineData("IDENTIFY:2,Cymetra,UVD21L,12,3")]
        [InlineData("IDENTIFY:2,Cymetra,UVD21L,12,3.1,01")]
        [InlineData("IDENTIFY:1,Cymetra,P21L,11,2,05")]
        [InlineData("IDENTIFY:2,Cymetra,RID2.1L,14,1.2")]
        public void ParseIdentifyAnswer_Rejects(string answer)
        {
            Assert.False(new DeviceInfo().ParseIdentifyAnswer(answer));
        }

        /// <summary>
        /// FilterOut returns true when the device is kept. An empty model, an empty manufacturer
        /// and category 0 do not restrict the match. With the filter's default settings, "decade"
        /// and "cymetra" match the device's upper-case values.
        /// </summary>
        [Theory]
        [InlineData("decade", "", 0, true)]
        [InlineData("UVD21L", "", 0, false)]
        [InlineData("", "cymetra", 0, true)]
        [InlineData("", "Other", 0, false)]
        [InlineData("", "", 2, true)]
        [InlineData("", "", 1, false)]
        public void FilterOut_ModelManufacturerCategory(string model, string manufacturer, int category, bool kept)
        {
            DeviceInfo device = new DeviceInfo();
            Assert.True(device.ParseIdentifyAnswer("IDENTIFY:2,Cymetra,DECADE,13,441,01"));
            ScanFilter filter = new ScanFilter { m_strModel = model, m_strManufacturer = manufacturer, m_instCategory = category };
            List<DeviceInfo> subDevices = new List<DeviceInfo>();
            Assert.Equal(kept, new LanLookUp().FilterOut(device, filter, ref subDevices));
            Assert.Empty(subDevices);
        }

        [Fact]
        public void FilterOut_NullsAndThePumpPair()
        {
            List<DeviceInfo> subDevices = new List<DeviceInfo>();
            LanLookUp lookUp = new LanLookUp();
            DeviceInfo pump = new DeviceInfo { m_strModel = "P4.1S", m_btCategory = 1 };
            // A null device is dropped and a null filter keeps the device. A P4.1S pump passes a
            // P2.1S filter but not a P2.1L one.
            Assert.False(lookUp.FilterOut(null, new ScanFilter(), ref subDevices));
            Assert.True(lookUp.FilterOut(pump, null, ref subDevices));
            Assert.True(lookUp.FilterOut(pump, new ScanFilter { m_strModel = "P2.1S", m_instCategory = 1 }, ref subDevices));
            Assert.False(lookUp.FilterOut(pump, new ScanFilter { m_strModel = "P2.1L", m_instCategory = 1 }, ref subDevices));
        }

        // A modular unit (stand-in on loopback) is replaced by its slot device of the wanted category.
        [Theory]
        [InlineData("ASM21L", "2.01", "", 7, "", 2, ">V2.1S [6Port 10Pos]", "VALVE 10", "V1234567")]
        [InlineData("ASM21L", "2.01", "", 1, "P2.1S", 3, ">P4.1S", "P4.1S", "P7654321")]
        [InlineData("ASM2.2L", "1.2.3.4", ",0,4,1,0,0,0", 1, "P2.1S", 3, ">P2.1S", "P2.1S", "P7654321")]
        [InlineData("ASM2.2L", "1.2.3.4", ",0,4,1,0,0,0", 7, "", 2, ">VU4.1 [6Port 10Pos]", "VU4.1-DRIVE", "V1234567")]
        public void FilterOut_ModularUnitGivesItsSlotDevice(string unit, string firmware, string slotCodes, int category, string model,
            int slot, string visible, string subModel, string serial)
        {
            int port = FreePort();
            string slot2 = "ASM21L" == unit ? "1,VALVE,V1234567,2,3,6,10,0" : "4,VU4.1-DRIVE,V1234567,2,3,6,10,0";
            string slot3 = "ASM21L" == unit ? "4,P4.1S,P7654321,3,1,0,0,0" : "1,P2.1S,P7654321,3,1,0,0,0";
            Process device = StartStandIn(string.Format("bind=127.0.0.1 port={0} xport={1} model={2} firmware={3} slot2={4} slot3={5}",
                port, FreePort(), unit, firmware, slot2, slot3));
            try
            {
                DeviceInfo unitInfo = new DeviceInfo();
                string[] version = firmware.Split('.');
                // A four-part firmware goes in as one field. Otherwise it is split into the
                // version and modification fields, for example 2.01 becomes "2,01". slotCodes is
                // appended for ASM2.2L.
                Assert.True(unitInfo.ParseIdentifyAnswer("IDENTIFY:5,Cymetra," + unit + ",10001234," + (version.Length == 4 ? firmware : version[0] + "," + version[1]) + slotCodes));
                unitInfo.m_IpAdress = IPAddress.Loopback;
                unitInfo.m_IpPort = port;
                List<DeviceInfo> subDevices = new List<DeviceInfo>();
                // Only one slot device fits the category and model, so subDevices gets exactly one
                // entry.
                Assert.True(new LanLookUp().FilterOut(unitInfo, new ScanFilter { m_instCategory = category, m_strModel = model }, ref subDevices));
                Assert.Single(subDevices);
                Assert.Equal(visible, subDevices[0].m_strVisibleModel);
                Assert.Equal(subModel, subDevices[0].m_strModel);
                Assert.Equal(serial, subDevices[0].m_strSerial);
                // The slot device's port is the unit's port plus its slot number, for example
                // port+3 for slot 3. It keeps the unit's serial in m_strSerialAsm.
                Assert.Equal(port + slot, subDevices[0].m_IpPort);
                Assert.Equal(slot, subDevices[0].m_EmbeddedDeviceInd);
                Assert.Equal("10001234", subDevices[0].m_strSerialAsm);
            }
            finally
            {
                device.Kill();
            }
        }

        [Theory]
        [InlineData(10, "", true)]
        [InlineData(10, "junk\u0003", true)]
        [InlineData(9, "", false)]
        [InlineData(11, "junk", false)]
        public void DecodeDecadeResponse_ReadsTheTwentyByteFrame(int valueLength, string tail, bool decoded)
        {
            // With valueLength 10 the frame is 20 bytes: STX, sensor "1", type "1", command "84",
            // a 10-character value, "mA  " and ETX. Bytes after it are not read.
            byte[] response = Encoding.ASCII.GetBytes("\u00021184" + "5".PadRight(valueLength) + "mA  \u0003" + tail);
            byte sensorId = 0, cmdType = 0;
            string cmdId = "", value = "", units = "";
            LanLookUp.DecodeDecadeResponse(ref response, ref sensorId, ref cmdType, ref cmdId, ref value, ref units);
            // When the frame is not decoded, every ref argument keeps the value it was given.
            Assert.Equal(decoded ? new object[] { (byte)'1', (byte)'1', "84", "5         ", "mA  " } : new object[] { (byte)0, (byte)0, "", "", "" },
                new object[] { sensorId, cmdType, cmdId, value, units });
        }

        [Fact]
        public void ParseXPortAnswer_ShortReplyIsNoAnswer()
        {
            // The type is looked up by name in the LanLookUp assembly and called through
            // reflection. A five-byte reply makes ParseXPortAnswer return false.
            object info = Activator.CreateInstance(typeof(LanLookUp).Assembly.GetType("Torretia.LanBrowseWindow.SXPortFirmwareInfo"));
            Assert.False((bool)info.GetType().GetMethod("ParseXPortAnswer").Invoke(info, new object[] { new byte[] { 0, 0, 0, 0xf7, 1 } }));
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static Process StartStandIn(string settings)
        {
            // LanDevice.exe is started under mono from the test output folder, with the settings
            // passed as its arguments.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LanDevice.exe") + "\" " + settings)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            Process device = Process.Start(start);
            Assert.Contains("listening", device.StandardOutput.ReadLine());
            return device;
        }
    }
}
