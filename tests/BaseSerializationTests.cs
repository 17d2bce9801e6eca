// Tests of part 001's byte serialization (BinarySerialization, BinarySerializationEx) and of the
// configuration block that uses it.
using System;
using System.Xml;
using Torretia.Torrerix.Base;
using Xunit;

namespace Torretia.Tests
{
    public class BaseSerializationTests
    {
        [Fact]
        public void BinarySerialization_EveryFieldKind_ReadsBackWhatWasAdded()
        {
            BinarySerialization w = new BinarySerialization();
            w.Add(-7);
            w.Add((ushort)65535);
            w.Add(4000000000u);
            w.Add(true);
            w.Add(-2.5);
            w.Add("Décade", 50);
            w.Add(new byte[] { 1, 2, 255 });
            w.Add(new bool[] { true, false, true });
            w.Add("µA".ToCharArray());
            w.Add(new int[] { int.MinValue, 5 });
            w.Add(new double[] { 1e-9, -1e9 });
            // Arrays carry no length prefix and the string takes all 50 two-byte chars whatever
            // its length, so the eleven fields total 19 + 100 + 3 + 3 + 4 + 8 + 16 = 153 bytes.
            Assert.Equal(4 + 2 + 4 + 1 + 8 + 100 + 3 + 3 + 4 + 8 + 16, w.Size);

            BinarySerialization r = new BinarySerialization(w.Array, 0);
            int i = 0; ushort us = 0; uint ui = 0; bool b = false; double d = 0; string s = null;
            // Because the stream holds no counts, the reader gets arrays already sized to what was
            // written, and each array's length sets how many elements are taken.
            byte[] bt = new byte[3]; bool[] ba = new bool[3]; char[] ch = new char[2]; int[] ia = new int[2]; double[] da = new double[2];
            Assert.Equal(-7, r.Get(ref i));
            Assert.Equal(65535, r.Get(ref us));
            Assert.Equal(4000000000u, r.Get(ref ui));
            Assert.True(r.Get(ref b));
            Assert.Equal(-2.5, r.Get(ref d));
            // GetEx returns the text without the NUL padding that fills the rest of the 50-char
            // field.
            Assert.Equal("Décade", r.GetEx(ref s, 50));
            Assert.Equal(new byte[] { 1, 2, 255 }, r.Get(ref bt));
            Assert.Equal(new bool[] { true, false, true }, r.Get(ref ba));
            Assert.Equal("µA", new string(r.Get(ref ch)));
            Assert.Equal(new int[] { int.MinValue, 5 }, r.Get(ref ia));
            Assert.Equal(new double[] { 1e-9, -1e9 }, r.Get(ref da));
            // Offset landing on w.Size shows every field was read back at exactly its written
            // width.
            Assert.Equal(w.Size, r.Offset);
        }

        [Fact]
        public void Strings_AreFixedWidth_DeSerializeKeepsThePadding_TooLongIsRefused()
        {
            byte[] bt = new byte[20];
            int iOffset = 0;
            // A 10-char field takes 20 bytes whatever the text, and the call returns the new
            // offset.
            Assert.Equal(20, BinarySerializationEx.Serialize("ab", 10, ref bt, ref iOffset));
            // Eleven chars do not fit the 10-char field, so the call gives -1 and the offset stays
            // at 20.
            Assert.Equal(-1, BinarySerializationEx.Serialize(new string('x', 11), 10, ref bt, ref iOffset));
            Assert.Equal(20, iOffset);

            string s = null;
            iOffset = 0;
            // DeSerialize keeps the 8 NULs after "ab", while DeSerializeEx strips them; the offset
            // check after it shows the whole 20-byte field is consumed.
            BinarySerializationEx.DeSerialize(ref s, 10, bt, ref iOffset);
            Assert.Equal("ab" + new string('\0', 8), s);
            iOffset = 0;
            BinarySerializationEx.DeSerializeEx(ref s, 10, bt, ref iOffset);
            Assert.Equal("ab", s);
            Assert.Equal(20, iOffset);
        }

        [Fact]
        public void ConfigInfo_PutAndGet_AtAnOffset_RoundTrip()
        {
            CmConfigInfoBase c = new CmConfigInfoBase();
            c.m_strName = "ECD";
            c.m_uiInterface = 3;
            c.m_strIpAddr = "127.0.0.1";
            c.m_bUseSNasId = false;
            c.m_LeakSensorSensitivity = (eLeakSensorSensitivity)2;
            // The array is only 4 bytes long and writing starts at offset 4, so PutToByteArray has
            // to enlarge it through the ref; the returned end equals the new length, so the block
            // fills the array exactly.
            byte[] bt = new byte[4];
            int iOffset = 4;
            int iEnd = c.PutToByteArray(ref bt, ref iOffset);
            Assert.Equal(iEnd, bt.Length);

            CmConfigInfoBase r = new CmConfigInfoBase();
            int iRead = 4;
            Assert.True(r.GetFromByteArray(bt, ref iRead));
            Assert.Equal(iEnd, iRead);
            // Strings come back padded with NULs to their field width, hence TrimEnd.
            Assert.Equal("ECD", r.m_strName.TrimEnd('\0'));
            Assert.Equal(3u, r.m_uiInterface);
            Assert.Equal("127.0.0.1", r.m_strIpAddr.TrimEnd('\0'));
            Assert.False(r.m_bUseSNasId);
            Assert.Equal(c.m_LeakSensorSensitivity, r.m_LeakSensorSensitivity);
            Assert.Equal(c.m_uiVersion, r.m_uiVersion);

            int iShort = 4;
            // A 10-byte array cannot hold the block; the read returns false and the offset stays
            // at 4 where it began.
            Assert.False(r.GetFromByteArray(new byte[10], ref iShort));
            Assert.Equal(4, iShort);
        }

        /// <summary>
        /// Wraps a communication section in a Driver node next to a Version (Hi 1, Lo 2) and an ECD
        /// Device section, and returns the Configuration element.
        /// </summary>
        static XmlNode Config(string sCommunication)
        {
            XmlDocument Doc = new XmlDocument();
            Doc.LoadXml("<Configuration><Driver>" +
                "<Version name=\"Version\"><Parameter name=\"HiVersion\">1</Parameter><Parameter name=\"LoVersion\">2</Parameter></Version>" +
                "<Device name=\"ECD\"><Parameter name=\"Device Name\">ECD_1</Parameter><Parameter name=\"Demo Mode\">False</Parameter></Device>" +
                "<Communication>" + sCommunication + "</Communication></Driver></Configuration>");
            return Doc.DocumentElement;
        }

        const string csSerial =
            "<CommunicationType name=\"CommunicationType\"><Parameter name=\"Interface\">USB</Parameter></CommunicationType>" +
            "<RS232Communication name=\"RS232Communication\"><Parameter name=\"Port\">COM3</Parameter><Parameter name=\"Baud Rate\">115200</Parameter></RS232Communication>" +
            "<LANCommunication name=\"LANCommunication\"><Parameter name=\"IP Address\">127.0.0.1</Parameter></LANCommunication>";

        [Fact]
        public void ReadConfigurationFromXml_TakesDeviceAndCommunication_AndReportsTheChosenInterface()
        {
            CmConfigInfoBase c = new CmConfigInfoBase();
            c.ReadConfigurationFromXml(Config(csSerial), "ECD");
            // 65538 is (1 << 16) + 2: HiVersion in the high word, LoVersion in the low.
            Assert.Equal(65538u, c.m_uiVersion);
            Assert.Equal("ECD_1", c.m_strName);
            Assert.False(c.m_bDemoMode);
            // The Interface text USB is read as ciRS232, and the port text COM3 gives port 3.
            Assert.Equal((uint)eCmInterface.ciRS232, c.m_uiInterface);
            Assert.Equal(3u, c.m_uiPort);
            Assert.Equal(115200u, c.m_uiBaudRate);
            Assert.Equal("127.0.0.1", c.m_strIpAddr);

            string sReport = "";
            CmConfigInfoBase.GetConfigurationReport(Config(csSerial), "ECD", ref sReport);
            // The report shows the serial port of the chosen interface and leaves out the LAN
            // address.
            Assert.Contains("\tCommunication Port: COM3\r\n", sReport);
            Assert.DoesNotContain("IP Address", sReport);
        }

        [Fact]
        public void ReadConfigurationFromXml_BadPortText_EndsTheReadThere()
        {
            CmConfigInfoBase c = new CmConfigInfoBase();
            // The port text X cannot be read and stops the read there: the name from the Device
            // section is already set, while the baud rate and IP address keep their defaults of
            // 9600 and empty.
            c.ReadConfigurationFromXml(Config(csSerial.Replace("COM3", "X")), "ECD");
            Assert.Equal("ECD_1", c.m_strName);
            Assert.Equal(9600u, c.m_uiBaudRate);
            Assert.Equal("", c.m_strIpAddr);
        }
    }
}
