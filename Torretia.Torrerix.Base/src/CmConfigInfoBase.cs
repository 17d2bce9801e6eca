/*
 * Holds an instrument's configuration settings, with a sequential, one-byte-packed layout and
 * fixed 50-character inline strings for marshaling. It also holds static lookup tables that
 * translate between display strings, indices and enum values. The constructor fills in defaults.
 * ReadConfigurationFromXml overwrites them from a driver XML node, CopyFromTo copies them, and
 * PutToByteArray and GetFromByteArray round-trip them through a byte array; those two must keep
 * the same field order. GetConfigurationReport reads the same XML paths on its own to build a text
 * report, and the pressure helpers convert through bar as the common base unit.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Dionex.Chromeleon.Symbols;
using System.Drawing;
using System.Diagnostics;

namespace Torretia.Torrerix.Base
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class CmConfigInfoBase
    {
        /// <summary>
        /// A position in this table is an eCommunicationType value, because GetCommTypeIndex casts
        /// the index of the first exact match. "USB" sits at both 1 and 7 and "Reserved" at both 8
        /// and 9, so a lookup by text yields 1 or 8. GetCommTypeString maps either index of a pair
        /// back to the same text.
        /// </summary>
        public static string[] sCommunicationTypes = new string[] { "none", "USB", "GPIB", "LAN", "SCSI", "ArcNET", "PCI", "USB", "Reserved", "Reserved", "KNET" };
        /// <summary>
        /// AbsorptionUnits, AbsorptionSignalDigits and AbsorptionSignalFactor are parallel arrays
        /// read with the same index, so they must keep the same length and order. For example,
        /// "mAU" is index 1, which gives 3 digits and a factor of 1000.0.
        /// </summary>
        public static string[] AbsorptionUnits = new string[] { "µAU", "mAU", "AU" };
        public static int[] AbsorptionSignalDigits = new int[] { 0, 3, 6 };
        public static double[] AbsorptionSignalFactor = new double[] { 1.0, 1000.0, 1000000.0 };
        public static string[] sPumpModes = new string[] { "none", "LPG", "HPG" };
        public static string[] sPressureUnits = new string[] { "psi", "bar", "MPa" };
        /// <summary>
        /// The version packs a high 16-bit part above a low 16-bit part; the constructor's 1 and 1
        /// give 0x00010001, or 65537.
        /// </summary>
        public UInt32 m_uiVersion;
        public UInt32 m_uiInstrModel;

        /// <summary>
        /// When marshaled, each ByValTStr string takes a fixed inline buffer of 50 characters. The
        /// binary serialization below also writes these strings with width 50.
        /// </summary>
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string m_strName;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string m_strSerialNum;

        public bool m_bDemoMode;
        public UInt32 m_uiInterface;
        public UInt32 m_uiPort;
        public UInt32 m_uiBaudRate;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string m_strIpAddr;
        public UInt32 m_uiIpPort;
        public bool m_bUseSNasId;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string m_strUnits;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string m_strAddInfo;
        public eLeakSensorSensitivity m_LeakSensorSensitivity;

        /// <summary>
        /// Matching is exact and case-sensitive, and the first matching index is cast to the enum.
        /// Unknown or null text yields eCommType_None.
        /// </summary>
        public static eCommunicationType GetCommTypeIndex(string sCommType)
        {
            for (int i = 0; i < CmConfigInfoBase.sCommunicationTypes.Length; i++)
            {
                if (sCommType == CmConfigInfoBase.sCommunicationTypes[i])
                {
                    return (eCommunicationType)i;
                }
            }
            return eCommunicationType.eCommType_None;
        }

        /// <summary>
        /// Out-of-range values, including negatives, fall back to the first table entry, "none".
        /// </summary>
        public static string GetCommTypeString(eCommunicationType Ind)
        {
            int iInd = (int)Ind;
            if (iInd < 0 || iInd >= CmConfigInfoBase.sCommunicationTypes.Length)
                return CmConfigInfoBase.sCommunicationTypes[0];
            return CmConfigInfoBase.sCommunicationTypes[iInd];
        }

        /* Absorption Units */

        public static int GetAbsorptionUnitIndex(string sUnit)
        {
            // Unknown or null unit text returns 0, so GetAbsorptionSignalDigits and
            // GetAbsorptionSignalFactor treat it as "µAU" (0 digits, factor 1.0) and never index
            // out of range.
            for (int i = 0; i < CmConfigInfoBase.AbsorptionUnits.Length; i++)
            {
                if (sUnit == CmConfigInfoBase.AbsorptionUnits[i])
                {
                    return i;
                }
            }
            return 0;
        }

        public static int GetAbsorptionSignalDigits(string sUnit)
        {
            return CmConfigInfoBase.AbsorptionSignalDigits[GetAbsorptionUnitIndex(sUnit)];
        }

        /// <summary>
        /// For example, "AU" is index 2, so the factor is 1000000.0.
        /// </summary>
        public static double GetAbsorptionSignalFactor(string sUnit)
        {
            return CmConfigInfoBase.AbsorptionSignalFactor[GetAbsorptionUnitIndex(sUnit)];
        }

        /// <summary>
        /// Follows the absorption lookup pattern: an exact match returns its position, and anything
        /// else returns 0 ("none").
        /// </summary>
        public static int GetPumpModeIndex(string sPumpMode)
        {
            for (int i = 0; i < CmConfigInfoBase.sPumpModes.Length; i++)
            {
                if (sPumpMode == CmConfigInfoBase.sPumpModes[i])
                {
                    return i;
                }
            }
            return 0;
        }

        public static string GetPumpModeString(int iInd)
        {
            if ((iInd < 0) || (iInd >= CmConfigInfoBase.sPumpModes.Length))
                return CmConfigInfoBase.sPumpModes[0];
            return CmConfigInfoBase.sPumpModes[iInd];
        }

        /// <summary>
        /// Unknown pressure text falls back to index 0, which is "psi", rather than to an error
        /// value.
        /// </summary>
        public static int GetPressUnitsIndex(string sPressUnits)
        {
            for (int i = 0; i < CmConfigInfoBase.sPressureUnits.Length; i++)
            {
                if (sPressUnits == CmConfigInfoBase.sPressureUnits[i])
                {
                    return i;
                }
            }
            return 0;
        }

        public static string GetPressUnitsString(int iInd)
        {
            if ((iInd < 0) || (iInd >= CmConfigInfoBase.sPressureUnits.Length))
                return CmConfigInfoBase.sPressureUnits[0];
            return CmConfigInfoBase.sPressureUnits[iInd];
        }

        /// <summary>
        /// Converts into bar: 2 MPa gives 20 bar, and 145.037744 psi gives 10 bar. An enum value
        /// not listed here returns 0.
        /// </summary>
        public static double PressureToBase(double dPressure, ePressureUnits PUnitsFrom)
        {
            switch (PUnitsFrom)
            {
                case ePressureUnits.ePressUnits_MPa:
                    return dPressure * 10.0;
                case ePressureUnits.ePressUnits_Bar:
                    return dPressure;
                case ePressureUnits.ePressUnits_Psi:
                    return dPressure / 14.5037744;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Converts out of bar. The psi branch casts to int before returning, which truncates the
        /// fraction: 10 bar gives 145.037744, returned as 145.0. The MPa and bar branches keep full
        /// precision.
        /// </summary>
        public static double PressureFromBase(double dPressureBar, ePressureUnits PUnitsTo)
        {
            switch (PUnitsTo)
            {
                case ePressureUnits.ePressUnits_MPa:
                    return dPressureBar / 10.0;
                case ePressureUnits.ePressUnits_Bar:
                    return dPressureBar;
                case ePressureUnits.ePressUnits_Psi:
                    return (int)(dPressureBar * 14.5037744);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Converts in two steps through bar, so a psi result is always a whole number: 1 MPa
        /// becomes 10 bar, then 145.
        /// </summary>
        public static double ConvertPressure(double dPressureFrom, ePressureUnits PUnitsFrom, ePressureUnits PUnitsTo)
        {
            double dPressureBar = PressureToBase(dPressureFrom, PUnitsFrom);
            return PressureFromBase(dPressureBar, PUnitsTo);
        }

        /// <summary>
        /// Defaults are hi and lo version 1 (65537), demo mode on, the RS232 interface on port 0 at
        /// 9600 baud, IP port 10001, serial number used as id, and leak sensor off. All strings
        /// start empty rather than null.
        /// </summary>
        public CmConfigInfoBase()
        {
            Int16 loVersion = 1;
            Int16 hiVersion = 1;
            m_uiVersion = (UInt32)((hiVersion << 16) + loVersion);
            m_uiInstrModel = 0;
            m_strName = "";
            m_strSerialNum = "";
            m_bDemoMode = true;
            m_uiInterface = (UInt32)eCommunicationType.eCommType_RS232;
            m_uiPort = 0;
            m_uiBaudRate = 9600;
            m_strIpAddr = "";
            m_uiIpPort = 10001;
            m_bUseSNasId = true;
            m_strUnits = "";
            m_strAddInfo = "";
            m_LeakSensorSensitivity = eLeakSensorSensitivity.LS_OFF;
        }

        /// <summary>
        /// Assigns each field declared in this class, so strings are shared by reference. The
        /// method is static and non-virtual, so it copies nothing a derived class adds, and both
        /// arguments must be non-null.
        /// </summary>
        public static void CopyFromTo(CmConfigInfoBase Src, CmConfigInfoBase Dest)
        {
            Dest.m_uiVersion = Src.m_uiVersion;
            Dest.m_uiInstrModel = Src.m_uiInstrModel;
            Dest.m_strName = Src.m_strName;
            Dest.m_strSerialNum = Src.m_strSerialNum;
            Dest.m_bDemoMode = Src.m_bDemoMode;
            Dest.m_uiInterface = Src.m_uiInterface;
            Dest.m_uiPort = Src.m_uiPort;
            Dest.m_uiBaudRate = Src.m_uiBaudRate;
            Dest.m_strIpAddr = Src.m_strIpAddr;
            Dest.m_uiIpPort = Src.m_uiIpPort;
            Dest.m_bUseSNasId = Src.m_bUseSNasId;
            Dest.m_strUnits = Src.m_strUnits;
            Dest.m_strAddInfo = Src.m_strAddInfo;
            Dest.m_LeakSensorSensitivity = Src.m_LeakSensorSensitivity;
        }

        // Serialize, Deserialize
        public virtual int PutToByteArray(ref byte[] btArray, ref int iOffset)
        {
            // GetFromByteArray reads the fields back in exactly this order, so adding, removing or
            // reordering a field here needs the same change there. The buffer is resized to
            // exactly iOffset plus the serialized size, which grows it or drops any bytes past
            // iOffset, and the data is copied in at iOffset. The method returns the new end
            // offset, which equals the advanced iOffset. On an exception it only logs the message
            // to an attached debugger and returns 0.
            Int32 size = 0;
            try
            {
                BinarySerialization bs = new BinarySerialization();

                bs.Add(m_uiVersion);
                bs.Add(m_uiInstrModel);
                bs.Add(m_strName, 50);
                bs.Add(m_strSerialNum, 50);
                bs.Add(m_bDemoMode);
                bs.Add(m_uiInterface);
                bs.Add(m_uiPort);
                bs.Add(m_uiBaudRate);
                bs.Add(m_strIpAddr, 50);
                bs.Add(m_uiIpPort);
                bs.Add(m_bUseSNasId);
                bs.Add(m_strUnits, 50);
                bs.Add(m_strAddInfo, 50);
                // The enum goes through the int overload, and GetFromByteArray reads it back as an
                // int and casts it.
                int liLeakSensorSensitivity = (int)m_LeakSensorSensitivity;
                bs.Add(liLeakSensorSensitivity);

                Array.Resize(ref btArray, iOffset + bs.Size);
                Buffer.BlockCopy(bs.Array, 0, btArray, iOffset, bs.Size);
                size = iOffset + bs.Size;
                iOffset += bs.Size;
            }

            catch (Exception exc)
            {
                Debugger.Log(0, Debugger.DefaultCategory, exc.Message);
            }

            return size;
        }

        public virtual bool GetFromByteArray(byte[] btArray, ref int iOffset)
        {
            try
            {
                // Reads from iOffset in the order PutToByteArray wrote. iOffset advances only
                // after every field succeeds. If a read throws, the method logs the message and
                // returns false, iOffset stays unchanged, and fields read before the failure keep
                // their new values.
                BinarySerialization bs = new BinarySerialization(btArray, iOffset);

                bs.Get(ref m_uiVersion);
                bs.Get(ref m_uiInstrModel);
                bs.Get(ref m_strName, 50);
                bs.Get(ref m_strSerialNum, 50);
                bs.Get(ref m_bDemoMode);
                bs.Get(ref m_uiInterface);
                bs.Get(ref m_uiPort);
                bs.Get(ref m_uiBaudRate);
                bs.Get(ref m_strIpAddr, 50);
                bs.Get(ref m_uiIpPort);
                bs.Get(ref m_bUseSNasId);
                bs.Get(ref m_strUnits, 50);
                bs.Get(ref m_strAddInfo, 50);
                int liLeakSensorSensitivity = 0;
                bs.Get(ref liLeakSensorSensitivity);
                m_LeakSensorSensitivity = (eLeakSensorSensitivity)liLeakSensorSensitivity;

                iOffset = bs.Offset;
                return true;
            }

            catch (Exception exc)
            {
                Debugger.Log(0, Debugger.DefaultCategory, exc.Message);
            }

            return false;
        }

        // Read Configuration from XML
        public virtual void ReadConfigurationFromXml(XmlNode ConfigurationNode, string sDeviceName)
        {
            // Every parameter is optional: a missing node leaves the field's current value in
            // place. All reads share one try block, so the first conversion that throws, such as a
            // non-numeric baud rate, is logged and skips the remaining reads, while earlier
            // assignments stay. Instrument model, units, additional info and leak sensor
            // sensitivity are not read here.
            try
            {
                string sParamNameXPath;
                string sPath;

                // Initialize
                sPath = "Driver/Version[@name=\"Version\"]/";
                sParamNameXPath = sPath + "Parameter[@name=\"LoVersion\"]";
                // Unlike the other fields, the version is rebuilt from locals that start at 0, so
                // a missing part becomes 0. If only HiVersion 2 is present, the result is 2 << 16
                // = 131072.
                Int16 loVersion = 0;
                XmlNode Parameter = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (Parameter != null)
                {
                    loVersion = Convert.ToInt16(Parameter.InnerText);
                }
                sParamNameXPath = sPath + "Parameter[@name=\"HiVersion\"]";
                Int16 hiVersion = 0;
                Parameter = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (Parameter != null)
                {
                    hiVersion = Convert.ToInt16(Parameter.InnerText);
                }
                m_uiVersion = (UInt32)((hiVersion << 16) + loVersion);

                sParamNameXPath = sPath + "Parameter[@name=\"Initial\"]";
                XmlNode InitialParameter = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (InitialParameter != null)
                {
                    bool bInitial = Convert.ToBoolean(InitialParameter.InnerText);
                }

                // Device
                sPath = "Driver/Device[@name=\"" + sDeviceName + "\"]/";
                // Device parameters are looked up under the Device element whose name attribute
                // equals sDeviceName, which is inserted as a quoted literal in the XPath.
                sParamNameXPath = sPath + "Parameter[@name=\"Device Name\"]";
                XmlNode xnDeviceName = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (xnDeviceName != null)
                {
                    m_strName = xnDeviceName.InnerText;
                }

                sParamNameXPath = sPath + "Parameter[@name=\"Demo Mode\"]";
                XmlNode xnDemoMode = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (xnDemoMode != null)
                {
                    m_bDemoMode = Convert.ToBoolean(xnDemoMode.InnerText);
                }

                sParamNameXPath = sPath + "Parameter[@name=\"Device Serial No\"]";
                XmlNode xnDevSerNo = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (xnDevSerNo != null)
                {
                    m_strSerialNum = xnDevSerNo.InnerText;
                }

                // Communication 
                sPath = "Driver/Communication/CommunicationType[@name=\"CommunicationType\"]/";
                sParamNameXPath = sPath + "Parameter[@name=\"Interface\"]";
                XmlNode xnCommType = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (xnCommType != null)
                {
                    // Stores the table index that GetCommTypeIndex returns; unrecognized text
                    // stores eCommType_None.
                    m_uiInterface = (UInt32)CmConfigInfoBase.GetCommTypeIndex(xnCommType.InnerText);
                }

                sPath = "Driver/Communication/RS232Communication[@name=\"RS232Communication\"]/";
                sParamNameXPath = sPath + "Parameter[@name=\"Port\"]";
                XmlNode xnPort = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (xnPort != null)
                {
                    // The first three characters are dropped without checking that they are "COM",
                    // so "COM3" gives 3. Text shorter than three characters makes Substring throw,
                    // which ends the read.
                    m_uiPort = Convert.ToUInt32(xnPort.InnerText.Substring("COM".Length));
                }

                sParamNameXPath = sPath + "Parameter[@name=\"Baud Rate\"]";
                XmlNode xnBaudRate = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (xnBaudRate != null)
                {
                    m_uiBaudRate = Convert.ToUInt32(xnBaudRate.InnerText);
                }

                sPath = "Driver/Communication/LANCommunication[@name=\"LANCommunication\"]/";
                sParamNameXPath = sPath + "Parameter[@name=\"IP Address\"]";
                XmlNode xnIpAddr = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (xnIpAddr != null)
                {
                    m_strIpAddr = xnIpAddr.InnerText;
                }

                sParamNameXPath = sPath + "Parameter[@name=\"IP Port\"]";
                XmlNode xnIpPort = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (xnIpPort != null)
                {
                    m_uiIpPort = Convert.ToUInt32(xnIpPort.InnerText);
                }

                sParamNameXPath = sPath + "Parameter[@name=\"Use SN as Id\"]";
                XmlNode xnUseSNId = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (xnUseSNId != null)
                {
                    m_bUseSNasId = Convert.ToBoolean(xnUseSNId.InnerText);
                }
            }
            catch (Exception exc)
            {
                Debugger.Log(0, Debugger.DefaultCategory, exc.Message);
            }
        }

        /// <summary>
        /// Builds a text report straight from the XML, without reading or changing any instance.
        /// Each setting becomes a tab-indented "Label: value" line ending in CRLF, appended to
        /// sReport, and the accumulated string is returned. A missing node still produces its
        /// label, with an empty value. Nothing here catches exceptions, so a Demo Mode or Use SN as
        /// Id text that is not a boolean throws to the caller.
        /// </summary>
        public static string GetConfigurationReport(XmlNode ConfigurationNode, string sDeviceName, ref string sReport)
        {
            string sPath, sParamNameXPath;
            string sNewLine = "\r\n";
            string sRow = string.Empty;
            string sValue = string.Empty;
            string sAnnotate = string.Empty;

            // Device
            sPath = "Driver/Device[@name=\"" + sDeviceName + "\"]/";
            sParamNameXPath = sPath + "Parameter[@name=\"Device Name\"]";
            XmlNode xnDeviceName = ConfigurationNode.SelectSingleNode(sParamNameXPath);
            sValue = string.Empty;
            if (xnDeviceName != null)
            {
                sValue = xnDeviceName.InnerText;
            }
            sRow = "\tDevice Name: " + sValue;
            sReport += sRow + sNewLine;

            sParamNameXPath = sPath + "Parameter[@name=\"Demo Mode\"]";
            XmlNode xnDemoMode = ConfigurationNode.SelectSingleNode(sParamNameXPath);
            sValue = string.Empty;
            if (xnDemoMode != null)
            {
                // Booleans are shown as On or Off rather than as the stored text.
                sValue = Convert.ToBoolean(xnDemoMode.InnerText) ? "On" : "Off";
            }
            sRow = "\tDemo Mode: " + sValue;
            sReport += sRow + sNewLine;

            sParamNameXPath = sPath + "Parameter[@name=\"Device Serial No\"]";
            XmlNode xnDevSerNo = ConfigurationNode.SelectSingleNode(sParamNameXPath);
            sValue = string.Empty;
            if (xnDevSerNo != null)
            {
                sValue = xnDevSerNo.InnerText;
            }
            sRow = "\tDevice Serial No: " + sValue;
            sReport += sRow + sNewLine;

            // Communication 
            sPath = "Driver/Communication/CommunicationType[@name=\"CommunicationType\"]/";
            sParamNameXPath = sPath + "Parameter[@name=\"Interface\"]";
            XmlNode xnCommType = ConfigurationNode.SelectSingleNode(sParamNameXPath);
            sValue = string.Empty;
            if (xnCommType != null)
            {
                sValue = xnCommType.InnerText;
            }
            sRow = "\tCommunication Type: " + sValue;
            sReport += sRow + sNewLine;


            // sValue still holds the raw interface text at this point. Only text that maps to
            // eCommType_RS232 shows port and baud rate; any other value, including empty or
            // unknown text, shows the LAN block.
            if (CmConfigInfoBase.GetCommTypeIndex(sValue) == eCommunicationType.eCommType_RS232)
            {
                // RS232
                sPath = "Driver/Communication/RS232Communication[@name=\"RS232Communication\"]/";
                sParamNameXPath = sPath + "Parameter[@name=\"Port\"]";
                XmlNode xnPort = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                sValue = string.Empty;
                if (xnPort != null)
                {
                    // The port is shown as stored, for example "COM3", whereas
                    // ReadConfigurationFromXml strips the first three characters.
                    sValue = xnPort.InnerText;
                }
                sRow = "\tCommunication Port: " + sValue;
                sReport += sRow + sNewLine;

                sParamNameXPath = sPath + "Parameter[@name=\"Baud Rate\"]";
                XmlNode xnBaudRate = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                sValue = string.Empty;
                if (xnBaudRate != null)
                {
                    sValue = xnBaudRate.InnerText;
                }
                sRow = "\tBaud Rate: " + sValue;
                sReport += sRow + sNewLine;
            }
            else
            {
                // LAN
                sPath = "Driver/Communication/LANCommunication[@name=\"LANCommunication\"]/";
                sParamNameXPath = sPath + "Parameter[@name=\"IP Address\"]";
                XmlNode xnIpAddr = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                sValue = string.Empty;
                if (xnIpAddr != null)
                {
                    sValue = xnIpAddr.InnerText;
                }
                sRow = "\tIP Address: " + sValue;
                sReport += sRow + sNewLine;

                sParamNameXPath = sPath + "Parameter[@name=\"IP Port\"]";
                XmlNode xnIpPort = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                sValue = string.Empty;
                if (xnIpPort != null)
                {
                    sValue = xnIpPort.InnerText;
                }
                sRow = "\tIP Port: " + sValue;
                sReport += sRow + sNewLine;

                sParamNameXPath = sPath + "Parameter[@name=\"Use SN as Id\"]";
                XmlNode xnUseSNId = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                sValue = string.Empty;
                if (xnUseSNId != null)
                {
                    sValue = Convert.ToBoolean(xnUseSNId.InnerText) ? "On" : "Off";
                }
                sRow = "\tUse Serial No as Id: " + sValue;
                sReport += sRow + sNewLine;
            }

            return sReport;
        }
    }
}
