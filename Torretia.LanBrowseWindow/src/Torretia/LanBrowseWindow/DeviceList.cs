using System;
using System.Collections.Generic;
using System.Net;
using Torretia.Torrerix.Base;

namespace Torretia.LanBrowseWindow
{
    ///----------------------------------------------------------------------------------
    /// <summary>
    /// Configurate information to scan the network for TORRETIA devices.
    /// </summary>
    public class ScanFilter
    {
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        public ScanFilter()
        {
            m_instCategory = (int)InstCategory.NotDefined;             // All
            m_ComInterface = (int)SerialInterface.LAN;
            m_IpPort = 10001;               // <- LAN default port.
            m_ComPort = 1;                  // COM1
            m_BaudRate = 9600;
            m_strModel = string.Empty;
            m_strManufacturer = string.Empty;
            bCaseSensitive = false;             // Case sensitive can not be set
            m_eAddOption = EAddOptions.None;
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Some options for devices, which will be added from LanBrowseWindow.
        /// </summary>
        public enum EAddOptions
        {
            ///----------------------------------------------------------------------------------
            /// <summary>
            /// Nothing special.
            /// </summary>
            None = 0x00,
            ///----------------------------------------------------------------------------------
            /// <summary>
            /// Use this device for embedded devices (i.e. Pump and MLRI).
            /// This option need the RID21L-Identify-Command. Since LanBrowseWindow version 1.1.0.1000.
            /// </summary>
            UseForEmbedded = 0x01,
            ///----------------------------------------------------------------------------------
            /// <summary>
            /// Use this device for query and get additional information.
            /// </summary>
            AddInformation = 0x02,
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// 1: Single Device, 0: Manager
        /// </summary>
        public int m_instCategory;
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Communication interface.
        /// </summary>
        public int m_ComInterface;                  // comInterface
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// i.e. 10001
        /// </summary>
        public int m_IpPort;                        
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// COM1
        /// </summary>
        public int m_ComPort;                       
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// i.e. 9600
        /// </summary>
        public int m_BaudRate;                      
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// i.e. P6.1L
        /// </summary>
        public string m_strModel;                   
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// i.e. TORRETIA
        /// </summary>
        public string m_strManufacturer;            
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// No Case sensitive for model name or manufacurer works.
        /// </summary>
        public bool bCaseSensitive;             
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Stores a ScanFilter.EAddOptions value.
        /// </summary>
        public EAddOptions m_eAddOption;

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Convert to string. Can use for stringify.
        /// </summary>
        /// <returns></returns>
        public string ToString()
        {
            // Fields are joined in a fixed order that Parse reads back by index, so the order here
            // and in Parse must change together. A comma inside the model or manufacturer shifts
            // every later field and makes Parse read the wrong values or fail.
            return string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8}",
                m_instCategory, m_ComInterface, m_IpPort, m_ComPort,
                m_BaudRate, m_strModel, m_strManufacturer, bCaseSensitive, (int)m_eAddOption);
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Parse the returned stringify string.
        /// </summary>
        /// <param name="ScanFilterInfo"></param>
        /// <returns></returns>
        public bool Parse(string ScanFilterInfo)
        {
            string[] scanFilterArray;
            // Parse expects the nine comma-separated fields written by ToString, in the same
            // order. A null input throws here rather than returning false.
            scanFilterArray = ScanFilterInfo.Split(',');
            // Extra fields beyond the ninth are ignored, while fewer than nine reject the whole
            // string.
            if (scanFilterArray.Length < 9)
            {
                return false;
            }
            int value = 0;
            // Fields are assigned one by one as they parse, so a failure part way leaves the
            // earlier fields already overwritten with the new values.
            if (!int.TryParse(scanFilterArray[0], out value))
            {
                return false;
            }
            m_instCategory = value;
            if (!int.TryParse(scanFilterArray[1], out value))
            {
                return false;
            }
            m_ComInterface = value;
            if (!int.TryParse(scanFilterArray[2], out value))
            {
                return false;
            }
            m_IpPort = value;
            if (!int.TryParse(scanFilterArray[3], out value))
            {
                return false;
            }
            m_ComPort = value;
            if (!int.TryParse(scanFilterArray[4], out value))
            {
                return false;
            }
            m_BaudRate = value;
            m_strModel = scanFilterArray[5];
            m_strManufacturer = scanFilterArray[6];
            bool bVal = false;
            // bool.TryParse accepts "True" and "False" in any letter case, which matches what
            // ToString writes for the flag.
            if (!bool.TryParse(scanFilterArray[7], out bVal))
            {
                return false;
            }
            bCaseSensitive = bVal;
            value = 0;
            if (!int.TryParse(scanFilterArray[8], out value))
            {
                return false;
            }
            // The cast accepts any integer, including values that match no defined EAddOptions
            // member, such as 7.
            m_eAddOption = (EAddOptions)value;
            return true;
        }
    }

    ///----------------------------------------------------------------------------------
    /// <summary>
    /// Store information about a detected device. The data is unstructured.
    /// Device lists (DeviceList) will be returned from LanBrowseWindow.
    /// </summary>
    public class DeviceInfo
    {
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Communication interface of the device.
        /// </summary>
        public int m_ComInterface = (int)SerialInterface.LAN;
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Set IP4 address as string. If the address doesn't valid set the address to None.
        /// </summary>
        public IPAddress m_IpAdress = IPAddress.None;      // set IP4 address as string. If the address doesn't valid set the address to None.
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Stores the IP port as integer.
        /// </summary>
        public int m_IpPort;
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Only necessary for RS232 Devices. Starts at 1 for COM1.
        /// </summary>
        public int m_ComPort;
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// The identification string which will be returned from a device.
        /// </summary>
        public string m_strIdentify = "";
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Device model like HPG-RT, P6.1L etc.
        /// </summary>
        public string m_strModel = "";
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// A visible model. Sometime there are additionalle information i.e. for HPG-Interface.
        /// </summary>
        public string m_strVisibleModel = "";
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Serialnumber of the device. Sometimes it is empty, i.e. P2.1L - alpha-device.
        /// </summary>
        public string m_strSerial = "";
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// The MAC-address. Empty for non LAN-Devices
        /// </summary>
        public string m_strMAC = "";
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// The manufacturer.
        /// </summary>
        public string m_strManufacturer = "";
        public string m_strPartNumber = "";     // Still unused
        public string m_strAddConfigInfo = "";  // Additional confiqutation information
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// See CmDeviceBase.DeviceFunctions Enum.
        /// </summary>
        public byte m_btCategory;               // Device functions
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// The complete version of a device.
        /// </summary>
        public int m_iVersion;
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// The firmware version of a device.
        /// </summary>
        public string m_strVersionModification = "";
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Flags if a device is shown in the LanBrowseWindow.
        /// </summary>
        public bool m_bShowIpPort;
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Flags if this device already add to the ChromeleonCM.
        /// </summary>
        public bool m_bConnected2Mc;
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// The last scanned will be failed.
        /// </summary>
        public bool m_bSelError;

        // Information for GPLC
        public int m_EmbeddedDeviceInd;
        public uint m_uiAsmType;
        public string m_strSerialAsm = "";

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Return the full version as String. It is devided in two parts.
        /// The Modification-String is only necessary for HPG-Device.
        /// </summary>
        public string FullVersion
        {
            get
            {
                // A version of 0 with modification "0" shows as "n/a". Otherwise both parts are
                // joined with a dot, so 3 and "12" give "3.12".
                if ((0 == this.m_iVersion) && ("0" == this.m_strVersionModification))
                {
                    return "n/a";
                }
                return string.Format("{0}.{1}", this.m_iVersion, this.m_strVersionModification);
            }
        }
        // End of device version

        // Update to Version 1.1.0.1000
        ///----------------------------------------------------------------------------------
        /// <summary>
        /// This function parses a Identify-String for using RID21L-Devices.
        /// </summary>
        /// <param name="inAnswer"></param>
        /// <returns></returns>
        public bool ParseIdentifyAnswerRID21L(string inAnswer)
        {
            string[] strVersions;
            string[] answerPartField;
            string strCategory;
            string strIdentier;
            string strManufacturer; 
            string strSerial;
            string strFullVersion;

            // The answer must hold at least five comma-separated fields: category, manufacturer,
            // model, serial and a dotted version.
            answerPartField = inAnswer.Split(',');
            if(answerPartField.Length < 5)
            {
                return false;
            }

            m_strIdentify = inAnswer;
            strCategory = answerPartField[0];
            // byte.Parse throws on a non-numeric or out-of-range category, so this method can
            // throw instead of returning false. When it is called from ParseIdentifyAnswer, that
            // caller's catch turns the exception into false.
            m_btCategory = byte.Parse(strCategory);
            strManufacturer = answerPartField[1];
            m_strManufacturer = strManufacturer;
            strIdentier = answerPartField[2];
            m_strModel = strIdentier;
            m_strVisibleModel = strIdentier;
            strSerial = answerPartField[3];
            m_strSerial = strSerial;
            strFullVersion = answerPartField[4];
            strVersions = strFullVersion.Split('.');
            if(strVersions.Length < 4)
            {
                return false;
            }
            // Fields from category to serial are already set before this point, so a later failure
            // leaves the object partly updated.
            m_iVersion = int.Parse(strVersions[0]);
            m_strVersionModification = strVersions[1];
            
            return true;
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Parse the special Identify Answer for display in LanBrowseWindow.
        /// </summary>
        /// <param name="inAnswer"></param>
        /// <returns></returns>
        public bool ParseIdentifyAnswer(string inAnswer)
        {
            try
            {
                // Trim invalid parts
                string trimStr = "IDENTIFY:";
                // The prefix check ignores case and returns false when the answer is shorter than
                // the prefix or does not start with it.
                if (0 != string.Compare(inAnswer, 0, trimStr, 0, trimStr.Length, true))
                {
                    return false;
                }
                inAnswer = inAnswer.Substring(trimStr.Length);
                // Everything from the first carriage return onward is cut off, so the line ending
                // and any data after it never reach the split.
                int pos = inAnswer.IndexOf("\r");
                if (0 <= pos)
                {
                    inAnswer = inAnswer.Substring(0, pos);
                }

                // Add a version 1.1.0 Changeset. Now use the new information identify string
                // for detected devices to display in LanBrowseWindow.
                // This changeset only works with the new RID21L-Smart interface.
                string[] answerPartField = inAnswer.Split(',');
                if (answerPartField.Length < 3)
                {
                    return false;
                }

                m_strIdentify = inAnswer;
                string strCategory = answerPartField[0];
                // The category must fit in a byte (0 to 255), or the answer is rejected.
                if (!byte.TryParse(strCategory, out m_btCategory))
                {
                    return false;
                }
                string strManufacturer = answerPartField[1];
                m_strManufacturer = strManufacturer;
                string strIdentier = answerPartField[2];
                m_strModel = strIdentier;
                m_strVisibleModel = strIdentier;
                // Special Identify-String for device models with RID21L-Interface-0.
                if (((int)InstCategory.UV == m_btCategory) && (CmDeviceCommIds.sRID21LCommId == m_strModel))
                {
                    return ParseIdentifyAnswerRID21L(inAnswer);
                }


                // Six fields are required from here on, but the pump branch below also reads index
                // 6. A shorter answer makes that read throw, and the catch turns it into a false
                // result.
                if (answerPartField.Length < 6)
                {
                    return false;
                }
                string strSerial = answerPartField[3];
                m_strSerial = strSerial;
                // Normally we know the version as interal information. 
                // But sometimes the version string will send i.e. KXPort2-firmware-information.
                if (answerPartField[4].Contains("."))
                {
                    string strFullVersion = answerPartField[4];
                    string[] strVersions = strFullVersion.Split('.');
                    if (strVersions.Length < 4)
                    {
                        return false;
                    }
                    m_iVersion = int.Parse(strVersions[0]);
                    m_strVersionModification = strVersions[1];
                }
                else
                {
                    if (!int.TryParse(answerPartField[4], out m_iVersion))
                    {
                        return false;
                    }
                    m_strVersionModification = answerPartField[5];
                }
                if ((int)InstCategory.PumpI == m_btCategory)
                {
                    // Pumps
                    if ((CmDeviceCommIds.sP1CommId == m_strModel) ||
                        (CmDeviceCommIds.sS1050CommId == m_strModel) ||
                        ("P21L" == m_strModel) ||
                        ("P61L" == m_strModel))
                    {
                        // Standard-P1 and S1050 are identical.
                        if ("P21L" == m_strModel)
                        {
                            m_strVisibleModel = "P2.1L";
                        }
                        else if ("P61L" == m_strModel)
                        {
                            m_strVisibleModel = "P6.1L";
                        }
                        ePumpMode mode;
                        // The seventh field holds the pump mode number, and int.Parse throws on
                        // non-numeric text, which is caught below.
                        mode = (ePumpMode)int.Parse(answerPartField[6]);
                        switch (mode)
                        {
                            case ePumpMode.ePumpMode_LPG:
                                break;
                            case ePumpMode.ePumpMode_None:
                                m_strVisibleModel += " [LPG]";
                                break;
                            case ePumpMode.ePumpMode_LPGbin:
                                m_strVisibleModel += " [LPG bin.]";
                                break;
                            case ePumpMode.ePumpMode_Isobar:
                                m_strVisibleModel += " [isobar]";
                                break;
                            // Any mode that is not one of the named LPG or isobaric modes counts
                            // as a valve position.
                            default:
                                // Valve position start at 2. Subtract 2 so A will be 0.
                                if(CmDeviceCommIds.sP61LCommId == m_strModel)
                                {
                                    m_strVisibleModel += " [HPG]";
                                }
                                else
                                {
                                    // Mode 2 shows as HPG_A and mode 3 as HPG_B. A mode below 2
                                    // produces a character that comes before 'A'.
                                    int nValvePosition = (int)mode - 2;
                                    m_strVisibleModel += string.Format(" [HPG_{0}]", (char)('A' + nValvePosition));
                                }
                                break;
                        }
                    }
                }

                // The UVD and Decade checks below run after the pump handling, but they only apply
                // to category 2, so they never overwrite the pump label.
                if (((int)InstCategory.UV == m_btCategory) && (CmDeviceCommIds.sUVD21LCommId == m_strModel))
                {
                    m_strVisibleModel = "UVD2.1L";
                }

                // Add Decade-Device.
                else if (((int)InstCategory.UV == m_btCategory) && (CmDeviceCommIds.sDecadeCommId == m_strModel))
                {
                    // The MAC is optional for this model and is taken only when a seventh field is
                    // present.
                    if (6 < answerPartField.Length)
                    {
                        m_strMAC = answerPartField[6];
                    }
                }
                // Add VU41-Device
                else if (((int)InstCategory.KValve == m_btCategory) && (CmDeviceCommIds.sVU41ValveCommId == m_strModel))
                {
                    string[] offsetArray;
                    // Splitting the stored identify string gives the same fields as
                    // answerPartField, because both come from the same trimmed answer.
                    offsetArray = m_strIdentify.Split(',');
                    // VU41 Noise returns 7 Parameter. Ignore.
                    // The parameter 6 returns Offset of Position 1.
                    // parameter 5 returns count of valve position.
                    if (7 <= offsetArray.Length)
                    {
                        // Fields 6 and 5 fill the port and position parts of the label, so "4,6"
                        // at those indexes shows "VU4.1 [6Port 4Pos]".
                        m_strVisibleModel = string.Format("VU4.1 [{0}Port {1}Pos]", offsetArray[6], offsetArray[5]);
                    }
                }
            }
            catch (System.Exception)
            {
                return false;
            }
            return true;
        }


        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Parse a device from string.
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public bool Parse(string device)
        {
            string[] paramArray;
            // The string must hold exactly twenty semicolon-separated fields, in the order written
            // by ToString. A semicolon inside any text field breaks that count.
            paramArray = device.Split(';');
            if (paramArray.Length != 20)
            {
                return false;
            }

            // The TryParse results are ignored, so a bad number is stored as 0 or false and the
            // method still returns true.
            int.TryParse(paramArray[0], out m_ComInterface);
            // A bad address is stored as IPAddress.None.
            if (!IPAddress.TryParse(paramArray[1], out m_IpAdress))
            {
                m_IpAdress = IPAddress.None;
            }
            int.TryParse(paramArray[2], out m_IpPort);
            int.TryParse(paramArray[3], out m_ComPort);
            m_strIdentify = paramArray[4];
            m_strModel = paramArray[5];
            m_strVisibleModel = paramArray[6];
            m_strSerial = paramArray[7];
            m_strMAC = paramArray[8];
            m_strManufacturer = paramArray[9];
            m_strAddConfigInfo = paramArray[10];
            byte.TryParse(paramArray[11], out m_btCategory);
            int.TryParse(paramArray[12], out m_iVersion);
            m_strVersionModification = paramArray[13];
            bool.TryParse(paramArray[14], out m_bConnected2Mc);
            bool.TryParse(paramArray[15], out m_bSelError);
            bool.TryParse(paramArray[16], out m_bShowIpPort);
            int.TryParse(paramArray[17], out m_EmbeddedDeviceInd);
            uint.TryParse(paramArray[18], out m_uiAsmType);
            m_strSerialAsm = paramArray[19];

            return true;
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Convert a device to string.
        /// </summary>
        /// <returns></returns>
        public string ToString()
        {
            // The field order here must stay in step with Parse, which reads the values back by
            // index.
            string strInfo = "";
            strInfo += this.m_ComInterface.ToString();
            strInfo += ";";
            // This throws if m_IpAdress is null.
            strInfo += this.m_IpAdress.ToString();
            strInfo += ";";
            strInfo += this.m_IpPort.ToString();
            strInfo += ";";
            strInfo += this.m_ComPort.ToString();
            strInfo += ";";
            strInfo += this.m_strIdentify;
            strInfo += ";";
            strInfo += this.m_strModel;
            strInfo += ";";
            strInfo += this.m_strVisibleModel;
            strInfo += ";";
            strInfo += this.m_strSerial;
            strInfo += ";";
            strInfo += this.m_strMAC;
            strInfo += ";";
            strInfo += this.m_strManufacturer;
            strInfo += ";";
            strInfo += this.m_strAddConfigInfo;
            strInfo += ";";
            strInfo += this.m_btCategory.ToString();
            strInfo += ";";
            strInfo += this.m_iVersion.ToString();
            strInfo += ";";
            strInfo += this.m_strVersionModification;
            strInfo += ";";
            strInfo += this.m_bConnected2Mc.ToString();
            strInfo += ";";
            strInfo += this.m_bSelError.ToString();
            strInfo += ";";
            strInfo += this.m_bShowIpPort.ToString();
            strInfo += ";";
            strInfo += this.m_EmbeddedDeviceInd.ToString();
            strInfo += ";";
            strInfo += this.m_uiAsmType.ToString();
            strInfo += ";";
            strInfo += this.m_strSerialAsm;
            return strInfo;
        }
    }

    ///----------------------------------------------------------------------------------
    /// <summary>
    /// A container class which stores device information.
    /// </summary>
    public class DeviceList : List<DeviceInfo>
    {
        public DeviceList()
            : base()
        {
        }
    }
}
