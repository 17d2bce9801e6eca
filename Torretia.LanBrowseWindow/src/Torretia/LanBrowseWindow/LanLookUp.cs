/*
 * Finds instruments over the local network or a serial port, turns their replies into DeviceInfo
 * entries, and fetches extra configuration for a single device. CntlBrowse picks the path from the
 * filter's interface. The LAN path opens a UdpListener for each IPv4 address of every up,
 * non-loopback adapter, sends broadcasts chosen by category, waits two seconds, then parses the
 * collected replies through FilterOut. FilterOut may swap an ASM host for sub-devices found by
 * unicast UDP queries. The RS232 path runs the Decade command sequence framed by STX and ETX.
 * ProcessBrowse wraps both behind a comma-separated text request.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;

namespace Torretia.LanBrowseWindow
{
    /// <summary>
    /// Instance members run the LAN broadcast scan and hold its listeners until Dispose; the static
    /// members keep no state of this class between calls.
    /// </summary>
    public class LanLookUp
    {
        #region DLL import
        /// <summary>
        /// Windows IP Helper call that resolves DestIP to a hardware address. The address is
        /// written into pMacAddr, and PhyAddrLen passes the buffer size in and the written length
        /// out. The return value is a Win32 error code, 0 on success.
        /// </summary>
        [DllImport("iphlpapi.dll", EntryPoint = "SendARP")]
        public static extern int SendARP(int DestIP, int SrcIP, [Out] byte[] pMacAddr, ref int PhyAddrLen);
        #endregion

        #region Dispose

        /// <summary>
        /// Releases the listeners created by BroadcastIdentify, skipping null entries; CntlBrowse
        /// calls this right after Scan returns.
        /// </summary>
        public void Dispose()
        {
            for (int i = 0; i < UdpClientList.Count; i++)
            {
                if (UdpClientList[i] != null)
                    UdpClientList[i].Dispose();
            }
        }

        /// <summary>
        /// Runs the same loop as the public Dispose; the disposing flag does not change what is
        /// released.
        /// </summary>
        private void Dispose(bool disposing)
        {
            for (int i = 0; i < UdpClientList.Count; i++)
            {
                if (UdpClientList[i] != null)
                    UdpClientList[i].Dispose();
            }
        }
        #endregion

        #region private members
        private const int targetUdpPort = 30718;
        private const int targetTcpPort = 10001;

        /// <summary>
        /// Holds one listener per local IPv4 address. BroadcastIdentify only appends to this list
        /// and reads every entry back for replies, so listeners from an earlier call on the same
        /// instance are read again.
        /// </summary>
        private List<UdpListener> UdpClientList = new List<UdpListener>();
        private DeviceList listFoundDevices = new DeviceList();

        private const string queryIdentify = "IDENTIFY?\n\r";
        private const long queryXport = 0xF6000000;
        #region TCP constants
        /// <summary>
        /// Framing bytes for Decade commands, each sent as STX, command id, ETX. When a serial
        /// reply is read, any of ETX, ACK, NACK or NACK0 ends the frame.
        /// </summary>
        public const int STX = 0x02; //2;
        public const int ETX = 0x03; //3;
        public const int ACK = 0x06; //6;
        public const int NACK = 0x15; //21;
        public const int NACK0 = 0x18; //24 - No error
        #endregion

        /// <summary>
        /// Timeouts in milliseconds; wholeTimeout is their sum, 2500 + 2500 + 1000 = 6000.
        /// </summary>
        private static int xPortUdpTimeout = 2500;
        private static int xPortTcpTimeout = 1000;
        private static int identifyUdpTimeout = 2500;
        private static int wholeTimeout = xPortUdpTimeout + identifyUdpTimeout + xPortTcpTimeout;

        public LanLookUp()
        {
        }
        #endregion

        #region public methods

        /// <summary>
        /// Despite its name, returns true to keep a device and false to drop it. BroadcastIdentify
        /// adds the device, or the sub-devices this method put into SubDevices, only on true. A
        /// null device is dropped, and a null filter keeps everything. Empty filter strings and a
        /// NotDefined category match anything. When the categories differ, only an ASM2.2L or
        /// ASM21L host with a speciality filter can be kept, through the sub-device queries below.
        /// </summary>
        public virtual bool FilterOut(DeviceInfo inDevice, ScanFilter inFilter, ref List<DeviceInfo> SubDevices)
        {
            if (inDevice == null)
            {
                return false;
            }
            if (inFilter == null)
            {
                return true;
            }
            // These filters are served by sub-devices of ASM hosts, whose own model string
            // differs, so the first model comparison below is skipped for them. A KValve category
            // in the filter counts as speciality whatever the model.
            bool bSpecialityModel = false;
            if ("P2.1S" == inFilter.m_strModel ||
                "P4.1S" == inFilter.m_strModel ||
                "UVD2.1S" == inFilter.m_strModel ||
                "VU4.1" == inFilter.m_strModel ||
                "VALVE" == inFilter.m_strModel ||
                (int)InstCategory.KValve == inFilter.m_instCategory )
            {
                bSpecialityModel = true;
            }
            // Makes P2.1S and P4.1S interchangeable: a filter for "P2.1S" keeps a device reporting
            // "P4.1S", and the reverse.
            bool bSpecialityModel2 = false;
            if ("P2.1S" == inFilter.m_strModel || "P4.1S" == inFilter.m_strModel)
            {
                if ("P2.1S" == inDevice.m_strModel || "P4.1S" == inDevice.m_strModel)
                    bSpecialityModel2 = true;
            }

            // The third argument of string.Compare is ignoreCase, so with bCaseSensitive false
            // "asm21l" matches "ASM21L". This first check only runs for filters that are neither
            // speciality nor interchangeable pump models.
            if (string.Empty != inFilter.m_strModel && !bSpecialityModel && !bSpecialityModel2 &&
                0 != string.Compare(inDevice.m_strModel, inFilter.m_strModel, !inFilter.bCaseSensitive))
            {
                return false;
            }

            // The manufacturer check applies to every filter, speciality ones included, and uses
            // the same case rule.
            if (string.Empty != inFilter.m_strManufacturer &&
                0 != string.Compare(inDevice.m_strManufacturer, inFilter.m_strManufacturer, !inFilter.bCaseSensitive))
            {
                return false;
            }

            // Category mismatch path: the only way to keep such a device is to find matching
            // sub-devices in an ASM2.2L or ASM21L host. Every other case reaches the final return
            // false.
            if (inFilter.m_instCategory != (int)InstCategory.NotDefined && inDevice.m_btCategory != inFilter.m_instCategory)
            {
                //the ASM found has the filter category but the specific device has not
                //the filter category, so we need to have a look if the ASM has the filter
                //device 
                //Get the categories from the CONFIG? command
                //4:1234,441:0,0,0,0,0,0,4,4,4,4,4,4
                //1234 - Serial no
                //441  - Firmware Id
                //0,0,0,0,0,0 - not used
                //4,4,4,4,4,4 - category 1 - 6
                if ("ASM2.2L" == inDevice.m_strModel ||
                    "ASM21L" == inDevice.m_strModel)
                {
                    // Only speciality filters look inside the host; a plain model filter with a
                    // mismatching category drops the host.
                    if (bSpecialityModel)
                    {
                        string strIdentify = inDevice.m_strIdentify;
                        // The host's identify text is split on both ':' and ','. Below, field 3
                        // becomes the ASM serial of each sub-device, field 1 becomes its
                        // manufacturer for ASM21L, and fields 5 to 10 are the six slot categories
                        // of an ASM2.2L.
                        string[] ConfigAnswer = strIdentify.Split(':', ',');
                        if ("ASM2.2L" == inDevice.m_strModel)
                        {
                            // Eleven fields are needed so that indices 5 to 10 exist. With fewer,
                            // no slot is queried and the host is dropped.
                            if (ConfigAnswer.Length >= 11)
                            {
                                //Check if there is a device with the same category as selected in 
                                //the Wizard Dialog fill in return categories for the function
                                int[] DevCategory = new int[6];
                                // Slots are numbered 1 to 6 on the wire, one more than intCounter.
                                // A field that fails to parse becomes 0 and is converted like any
                                // other value.
                                for (int intCounter = 0; intCounter < 6; intCounter++)
                                {
                                    Int32.TryParse(ConfigAnswer[5 + intCounter], out DevCategory[intCounter]);
                                    //first convert the old LAN DevCategory to the new Configuration InstCategory
                                    int instCategory = Asm22LConvertDev2InstCategory(DevCategory[intCounter]);
                                    if (instCategory == inFilter.m_instCategory)
                                    {
                                        //Valid category found
                                        //so ask the sub device for its identify

                                        string SubDevIdentfyString = "";
                                        // Makes one UDP round trip per slot whose category
                                        // matches, each waiting up to the 2.5 second receive
                                        // timeout of SendUdpCommand. The string stays empty when
                                        // nothing usable came back, and that slot is skipped.
                                        Asm22LGetSubDeviceInfoUdp(inDevice, intCounter + 1,
                                            ref SubDevIdentfyString);
                                        if (string.Empty != SubDevIdentfyString)
                                        {
                                            DeviceInfo subDevInfo = new DeviceInfo();
                                            subDevInfo.m_bShowIpPort = true;
                                            subDevInfo.m_EmbeddedDeviceInd = intCounter + 1;
                                            subDevInfo.m_uiAsmType = (uint)Torretia.Torrerix.Base.eModelType.eAsm22L;
                                            subDevInfo.m_strSerialAsm = ConfigAnswer[3];
                                            subDevInfo.m_strIdentify = SubDevIdentfyString;
                                            subDevInfo.m_btCategory = (byte)inFilter.m_instCategory;
                                            subDevInfo.m_IpAdress = inDevice.m_IpAdress;
                                            // Each slot gets its own port, the host port plus the
                                            // slot number: host port 5000 and slot 3 (intCounter
                                            // 2) give 5003.
                                            subDevInfo.m_IpPort = inDevice.m_IpPort + 1 + intCounter;

                                            //parse this SubDevIdentfyString
                                            string[] SubDevIdentifyFields = SubDevIdentfyString.Split(':', ',');
                                            // Fields 1 to 6 of the sub-device identify reply are
                                            // manufacturer, model, serial, version, version
                                            // modification and part number. A reply with fewer
                                            // than 8 fields leaves these members as the
                                            // constructor set them.
                                            if (SubDevIdentifyFields.Length >= 8)
                                            {
                                                subDevInfo.m_strManufacturer = SubDevIdentifyFields[1];
                                                subDevInfo.m_strModel = SubDevIdentifyFields[2];
                                                subDevInfo.m_strSerial = SubDevIdentifyFields[3];
                                                Int32.TryParse(SubDevIdentifyFields[4], out subDevInfo.m_iVersion);
                                                subDevInfo.m_strVersionModification = SubDevIdentifyFields[5];
                                                subDevInfo.m_strPartNumber = SubDevIdentifyFields[6];
                                            }
                                            // Valves need at least 12 fields. Every such
                                            // sub-device is kept, and a "VU4.1-DRIVE" also gets a
                                            // visible model built from field 11 as port count and
                                            // field 10 as position count: fields 10 = "8" and 11 =
                                            // "6" give ">VU4.1 [6Port 8Pos]".
                                            if ((int)InstCategory.KValve == inFilter.m_instCategory &&
                                                SubDevIdentifyFields.Length >= 12)
                                            {
                                                if ("VU4.1-DRIVE" == subDevInfo.m_strModel)
                                                    subDevInfo.m_strVisibleModel = String.Format(">VU4.1 [{0}Port {1}Pos]", SubDevIdentifyFields[11], SubDevIdentifyFields[10]);
                                                SubDevices.Add(subDevInfo);
                                            }
                                            else if ((int)InstCategory.PumpI == inFilter.m_instCategory)
                                            {
                                                // Pump slots are kept on an exact model match, or
                                                // when filter and slot are each one of P2.1S and
                                                // P4.1S.
                                                bool bSpecFilterModel = false;
                                                if ("P2.1S" == inFilter.m_strModel ||
                                                    "P4.1S" == inFilter.m_strModel)
                                                {
                                                    if ("P2.1S" == subDevInfo.m_strModel ||
                                                        "P4.1S" == subDevInfo.m_strModel)
                                                        bSpecFilterModel = true;
                                                }
                                                if (subDevInfo.m_strModel == inFilter.m_strModel ||
                                                    bSpecFilterModel)
                                                {
                                                    subDevInfo.m_strVisibleModel = ">" + subDevInfo.m_strModel;
                                                    SubDevices.Add(subDevInfo);
                                                }
                                            }
                                            else if (subDevInfo.m_strModel == inFilter.m_strModel)
                                            {
                                                // Any other category needs an exact, case-sensitive
                                                // model match, unlike the bCaseSensitive rule
                                                // applied to the host.
                                                subDevInfo.m_strVisibleModel = ">" + subDevInfo.m_strModel;
                                                SubDevices.Add(subDevInfo);
                                            }
                                        }

                                    }
                                }
                            }
                            // Returning true with sub-devices tells BroadcastIdentify to list them
                            // instead of the host. With none, the ASM21L test below fails for this
                            // model and the host is dropped at the end.
                            if (SubDevices.Count > 0)
                            {
                                //There are subdevices so we have to remove the found main device
                                return true;
                            }
                        }
                        if ("ASM21L" == inDevice.m_strModel)
                        {
                            //search for the subdevices
                            TAsm21LSubDeviceData[] asm21LSubDeviceInfo = new TAsm21LSubDeviceData[3];
                            string ICONFIGAnswer = "";
                            // ICONFIG? lists what sits in each of the three slots. Without a reply
                            // the string stays empty, splits into a single field, fails the count
                            // check and drops the host.
                            Asm21LGetSubDevicesInfoUdp(inDevice, ref ICONFIGAnswer);
                            string[] SubDevInterfaceAnswer = ICONFIGAnswer.Split(':', ',');
                            // Exactly 13 fields are needed: field 0, followed by four values for
                            // each of three slots.
                            if (SubDevInterfaceAnswer.Length != 13)
                            {
                                return false;
                            }
                            for (int intCounter = 0; intCounter < 3; intCounter++)
                            {
                                TAsm21LSubDeviceData subDevData = new TAsm21LSubDeviceData();
                                int subDevCategory = 0;
                                // Slot i uses fields 4i+1 to 4i+4 as category, Par1, Par2 and
                                // Par3, so slot index 2 reads fields 9 to 12. Unparsable values
                                // become 0.
                                Int32.TryParse(SubDevInterfaceAnswer[4 * intCounter + 1], out subDevCategory);
                                subDevData.SubDevCategory = (eAsm21LSubDevCategory)subDevCategory;
                                Int32.TryParse(SubDevInterfaceAnswer[4 * intCounter + 2], out subDevData.Par1);
                                Int32.TryParse(SubDevInterfaceAnswer[4 * intCounter + 3], out subDevData.Par2);
                                Int32.TryParse(SubDevInterfaceAnswer[4 * intCounter + 4], out subDevData.Par3);
                                asm21LSubDeviceInfo[intCounter] = subDevData;
                            }

                            //first check if there is a device with the same category and ifc
                            //in the ICONFIG answer
                            bool bFound = false;
                            // A pre-check on the ICONFIG? answer, so ECONFIG? is only requested
                            // when at least one slot can match. For UV and pump filters the filter
                            // model must also be UVD2.1S, P2.1S or P4.1S.
                            for (int intCounter = 0; intCounter < 3; intCounter++)
                            {
                                bool bFilterModel = (eAsm21LSubDevCategory.P21S == asm21LSubDeviceInfo[intCounter].SubDevCategory ||
                                    eAsm21LSubDevCategory.P41S == asm21LSubDeviceInfo[intCounter].SubDevCategory);
                                if (((int)InstCategory.KValve == inFilter.m_instCategory &&
                                    eAsm21LSubDevCategory.KValve == asm21LSubDeviceInfo[intCounter].SubDevCategory) ||
                                    ((int)InstCategory.UV == inFilter.m_instCategory && "UVD2.1S" == inFilter.m_strModel &&
                                    eAsm21LSubDevCategory.UVD21S == asm21LSubDeviceInfo[intCounter].SubDevCategory) ||
                                    ((int)InstCategory.PumpI == inFilter.m_instCategory && "P2.1S" == inFilter.m_strModel &&
                                    bFilterModel == true) ||
                                    ((int)InstCategory.PumpI == inFilter.m_instCategory && "P4.1S" == inFilter.m_strModel &&
                                    bFilterModel == true))
                                {
                                    bFound = true;
                                    break;
                                }
                            }
                            //no valid subdevice with this category was found so return with out result
                            if (bFound == false)
                            {
                                return false;
                            }
                            //There is at least a device with the valid category so ask ECONFIG to get full infos
                            string ECONFIGAnswer = "";
                            // ECONFIG? supplies serial and version per slot in the same
                            // four-fields-per-slot layout.
                            Asm21LGetSubDevicesInfoExUdp(inDevice, ref ECONFIGAnswer);
                            string[] SubDevInterfaceExAnswer = ECONFIGAnswer.Split(':', ',');
                            int ExAnswerFieldsCount = SubDevInterfaceExAnswer.Count();
                            // With fewer than 13 fields no sub-device is added, yet the method
                            // still returns true, so BroadcastIdentify lists the host itself.
                            if (ExAnswerFieldsCount >= 13)
                            {
                                for (int intCounter = 0; intCounter < 3; intCounter++)
                                {
                                    // Unlike the pre-check, the UV and pump branches here test
                                    // only the filter model, not the filter category.
                                    bool bAddSubdevice = false;
                                    bool bFilterModel = (eAsm21LSubDevCategory.P21S == asm21LSubDeviceInfo[intCounter].SubDevCategory ||
                                        eAsm21LSubDevCategory.P41S == asm21LSubDeviceInfo[intCounter].SubDevCategory);
                                    if ((int)InstCategory.KValve == inFilter.m_instCategory &&
                                        eAsm21LSubDevCategory.KValve == asm21LSubDeviceInfo[intCounter].SubDevCategory)
                                    {
                                        bAddSubdevice = true;
                                    }
                                    else if ("UVD2.1S" == inFilter.m_strModel &&
                                        eAsm21LSubDevCategory.UVD21S == asm21LSubDeviceInfo[intCounter].SubDevCategory)
                                    {
                                        bAddSubdevice = true;
                                    }
                                    else if ("P2.1S" == inFilter.m_strModel || "P4.1S" == inFilter.m_strModel)
                                    {
                                        if (bFilterModel)
                                            bAddSubdevice = true;
                                    }
                                    if (bAddSubdevice)
                                    {
                                        int SlotNumber = 0;
                                        // For each slot, field 4i+1 is the slot number, 4i+2 the
                                        // serial, 4i+3 the version and 4i+4 the bug-fix level.
                                        Int32.TryParse(SubDevInterfaceExAnswer[4 * intCounter + 1], out SlotNumber);
                                        string subDevSerialNumber = SubDevInterfaceExAnswer[4 * intCounter + 2];
                                        int subDevVersion = 0;
                                        Int32.TryParse(SubDevInterfaceExAnswer[4 * intCounter + 3], out subDevVersion);
                                        int subDevBugFix = 0;
                                        Int32.TryParse(SubDevInterfaceExAnswer[4 * intCounter + 4], out subDevBugFix);

                                        //now we have all necessary infos about the subdevice
                                        //we need to create the deviceinfo infos for the device
                                        //we take from the ICONFIG the number of ports
                                        if (string.Empty != subDevSerialNumber)
                                        {
                                            DeviceInfo subDevInfo = new DeviceInfo();
                                            subDevInfo.m_bShowIpPort = true;
                                            subDevInfo.m_EmbeddedDeviceInd = (intCounter + 1); //slot 1 - 3
                                            subDevInfo.m_uiAsmType = (uint)Torretia.Torrerix.Base.eModelType.eAsm21L;
                                            // Serial and manufacturer come from the host's own
                                            // identify fields 3 and 1, not from the slot.
                                            subDevInfo.m_strSerialAsm = ConfigAnswer[3];
                                            subDevInfo.m_btCategory = (byte)inFilter.m_instCategory;
                                            subDevInfo.m_IpAdress = inDevice.m_IpAdress;
                                            // Port numbering matches the ASM2.2L case: host port
                                            // plus slot number 1 to 3.
                                            subDevInfo.m_IpPort = inDevice.m_IpPort + intCounter + 1;
                                            subDevInfo.m_strManufacturer = ConfigAnswer[1];
                                            subDevInfo.m_strModel = inFilter.m_strModel;
                                            // For pump filters the model follows the slot
                                            // category, so a P41S slot is named "P4.1S" even when
                                            // the filter asked for "P2.1S".
                                            if ("P2.1S" == inFilter.m_strModel || "P4.1S" == inFilter.m_strModel)
                                                subDevInfo.m_strModel = (eAsm21LSubDevCategory.P41S == asm21LSubDeviceInfo[intCounter].SubDevCategory) ? "P4.1S" : "P2.1S";
                                            subDevInfo.m_strVisibleModel = ">" + subDevInfo.m_strModel;
                                            if ((int)InstCategory.KValve == inFilter.m_instCategory && eAsm21LSubDevCategory.KValve == asm21LSubDeviceInfo[intCounter].SubDevCategory)
                                            {
                                                // Par2 picks the valve name: 2 gives "VALVE LI" and
                                                // forces Par1 to 6. Otherwise Par1 6 and Par2 10
                                                // give model "VALVE 10" and visible model ">V2.1S
                                                // [6Port 10Pos]". This replaces the visible model
                                                // set just above.
                                                if (2 == asm21LSubDeviceInfo[intCounter].Par2)
                                                    subDevInfo.m_strModel = "VALVE LI";
                                                else
                                                    subDevInfo.m_strModel = "VALVE " + asm21LSubDeviceInfo[intCounter].Par2.ToString();
                                                if (2 == asm21LSubDeviceInfo[intCounter].Par2)
                                                    asm21LSubDeviceInfo[intCounter].Par1 = 6;
                                                subDevInfo.m_strVisibleModel = String.Format(">{0} [{1}Port {2}Pos]", "V2.1S", asm21LSubDeviceInfo[intCounter].Par1, asm21LSubDeviceInfo[intCounter].Par2);
                                            }
                                            subDevInfo.m_strSerial = subDevSerialNumber;
                                            subDevInfo.m_iVersion = subDevVersion;
                                            // "D2" pads to two digits, so bug-fix level 3 becomes
                                            // "03".
                                            subDevInfo.m_strVersionModification = subDevBugFix.ToString("D2");

                                            // Builds an identify string in the comma layout of a
                                            // device reply, such as
                                            // "IDENTIFY:<category>,<manufacturer>,VALVE
                                            // 10,<serial>,4,03", so later code can treat the slot
                                            // like a directly found device.
                                            subDevInfo.m_strIdentify = String.Format("IDENTIFY:{0},{1},{2},{3},{4},{5}", subDevInfo.m_btCategory,
                                                subDevInfo.m_strManufacturer, subDevInfo.m_strModel,
                                                subDevInfo.m_strSerial, subDevInfo.m_iVersion,
                                                subDevInfo.m_strVersionModification);
                                            SubDevices.Add(subDevInfo);
                                        }
                                    }
                                }
                            }
                            // Returns true even when no slot was added; the caller then lists the
                            // host itself.
                            return true;
                        }
                    }
                }
                return false; //we couldn't find the right device, so filter it out
            }
            // Reached only when the categories agree or the filter has none. Here speciality
            // filters are not exempt: apart from the P2.1S/P4.1S pairing, a "VALVE" filter with a
            // matching category keeps only devices whose model is "VALVE".
            if (string.Empty != inFilter.m_strModel && !bSpecialityModel2 &&
                0 != string.Compare(inDevice.m_strModel, inFilter.m_strModel, !inFilter.bCaseSensitive))
            {
                return false;
            }
            return true; //takes all devices, if the filter attributes are set to empty or instrument category = 0
        }

        /// <summary>
        /// Returns a new list on each call, filled by BroadcastIdentify alone.
        /// </summary>
        public DeviceList Scan(ScanFilter inFilter)
        {
            DeviceList deviceList = new DeviceList();
            //send broadcast identify request to find network devices
            BroadcastIdentify(ref deviceList, inFilter);
            return deviceList;
        }

        #endregion

        /// <summary>
        /// Works in three phases: it creates a broadcast-capable UDP listener per local IPv4
        /// address, sends the request that fits the filter category, and after a fixed two-second
        /// wait turns the listeners' replies into DeviceInfo entries. Any exception ends the whole
        /// method quietly, so inListToFill keeps whatever was added before it.
        /// </summary>
        public void BroadcastIdentify(ref DeviceList inListToFill, ScanFilter inFilter)
        {
            try
            {
                foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Skips adapters that are down, lack multicast support or have no IPv4
                    // properties.
                    if (networkInterface.OperationalStatus == OperationalStatus.Up && networkInterface.SupportsMulticast && networkInterface.GetIPProperties().GetIPv4Properties() != null)
                    {
                        int index = networkInterface.GetIPProperties().GetIPv4Properties().Index;
                        if (NetworkInterface.LoopbackInterfaceIndex != index) //ignore loopback adapter
                        {
                            foreach (UnicastIPAddressInformation address in networkInterface.GetIPProperties().UnicastAddresses)
                            {
                                if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                                {
                                    // Binding to the adapter's own address with port 0 lets the
                                    // system pick a free port and sends each broadcast out through
                                    // that adapter, so every subnet the host sits on is reached.
                                    IPEndPoint endPoint = new IPEndPoint(address.Address, 0);
                                    SyslogB.LOG("Broadcast: found network interface {0}", address.Address.ToString());
                                    UdpClient udpClient = new UdpClient(endPoint);
                                    // Broadcast must be enabled before the socket may send to a
                                    // broadcast address; DontRoute keeps the datagrams on directly
                                    // attached networks.
                                    udpClient.Client.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Broadcast, 1);
                                    udpClient.Client.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.DontRoute, 1);
                                    UdpListener udpListener = new UdpListener(udpClient, address.Address, inFilter.m_IpPort, inFilter);
                                    UdpClientList.Add(udpListener);
                                }
                            }
                        }
                    }
                }

                SyslogB.LOG("BroadcastIdentify: found {0} network interfaces", UdpClientList.Count);
                SyslogB.LOG("BroadcastIdentify: Starting sending of BroadcastRequest");
                foreach (UdpListener updListener in UdpClientList)
                {
                    // As and Detect get their own requests. KValve, and PumpI with model P2.1S or
                    // P4.1S, send both the standard broadcast and the alternate one with false. UV
                    // with model DECADE sends only the alternate one with true, and every other
                    // filter only the standard one.
                    if (inFilter.m_instCategory == (int)InstCategory.As)
                    {
                        updListener.SendASBroadcastRequest(inFilter);
                    }
                    else if (inFilter.m_instCategory == (int)InstCategory.Detect)
                    {
                        updListener.SendOvenBroadcastRequest(inFilter);
                    }
                    else if (inFilter.m_instCategory == (int)InstCategory.KValve)
                    {
                        updListener.SendUDPBroadcast();
                        updListener.SendUDPBroadcastLantronix(false);
                    }
                    else
                    {
                        if (inFilter.m_instCategory == (int)InstCategory.PumpI)
                        {
                            if ("P2.1S" == inFilter.m_strModel ||
                                "P4.1S" == inFilter.m_strModel)
                            {
                                updListener.SendUDPBroadcast();
                                updListener.SendUDPBroadcastLantronix(false);
                                // continue skips the UV/standard choice below, which would
                                // otherwise send the standard broadcast a second time.
                                continue;
                            }
                        }
                        if (inFilter.m_instCategory == (int)InstCategory.UV &&
                            "DECADE" == inFilter.m_strModel)
                        {
                            updListener.SendUDPBroadcastLantronix(true);
                        }
                        else
                        {
                            updListener.SendUDPBroadcast();
                        }
                    }
                }

                // Waits a fixed two seconds, checking every 100 ms. The response maps are read
                // only afterwards, so a reply arriving later is not used.
                DateTime startTime = System.DateTime.Now;
                while (true)
                {
                    if ((System.DateTime.Now - startTime).TotalMilliseconds > 2000)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(100);
                }

                SyslogB.LOG("BroadcastIdentify: Collected nodes");

                // Asks each endpoint that answered the alternate broadcast for its identify text
                // in turn. Each non-empty answer is passed to UpdateResponseMap so the next loop
                // can read it together with the standard replies.
                foreach (UdpListener udpListener in UdpClientList)
                {
                    foreach (KeyValuePair<EndPoint, string> kvp in udpListener.LantronixResponseMap)
                    {
                        IPEndPoint ep = (IPEndPoint)kvp.Key;
                        DeviceInfo devInfo = new DeviceInfo();
                        devInfo.m_IpAdress = ep.Address;
                        devInfo.m_IpPort = ep.Port;
                        udpListener.ReadLantronixDevInfo(ref devInfo);
                        if (string.Empty != devInfo.m_strIdentify)
                        {
                            udpListener.UpdateResponseMap(EDeviceType.TorretiaDevice, kvp.Key, devInfo.m_strIdentify, EUpdateReason.Identify);
                        }
                    }
                }

                foreach (UdpListener udpListener in UdpClientList)
                {
                    foreach (KeyValuePair<EndPoint, string> kvp in udpListener.ResponseMap)
                    {
                        IPEndPoint ep = (IPEndPoint)kvp.Key;
                        string strIdentify = kvp.Value;
                        SyslogB.LOG("Finally Received: '{0}' from {1}:{2}", strIdentify, ep.Address.ToString(), ep.Port);

                        if (strIdentify != null && string.Empty != strIdentify)
                        {
                            DeviceInfo di = new DeviceInfo();
                            //an IDENTIFY answer has its own parser, otherwise the generic one is used
                            bool bParsedVal = false;
                            // Text starting with "IDENTIFY:" goes to the identify parser; anything
                            // else goes to the generic Parse.
                            if (strIdentify.IndexOf("IDENTIFY:") == 0)
                            {
                                bParsedVal = di.ParseIdentifyAnswer(strIdentify);
                            }
                            else
                            {
                                bParsedVal = di.Parse(strIdentify);
                            }
                            if (bParsedVal)
                            {
                                // The reply's source address and port become the device address,
                                // replacing whatever the parse set.
                                di.m_IpAdress = ep.Address;
                                di.m_IpPort = ep.Port;
                                List<DeviceInfo> SubDevices = new List<DeviceInfo>();
                                // On true, a host with sub-devices is replaced by them; otherwise
                                // the device itself is added.
                                if (FilterOut(di, inFilter, ref SubDevices))
                                {
                                    if (SubDevices.Count > 0)
                                    {
                                        for (int intCounter = 0; intCounter < SubDevices.Count; intCounter++)
                                        {
                                            inListToFill.Add(SubDevices[intCounter]);
                                        }
                                    }
                                    else
                                    {
                                        inListToFill.Add(di);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only DECADE filters are handled, and Contains is case-sensitive; any other model leaves
        /// deviceList unchanged.
        /// </summary>
        public static void ReadDeviceInfoRS232(ref SerialPort port, ref DeviceList deviceList, ScanFilter inFilter)
        {
            //ask for decade instrument
            if (inFilter.m_strModel.Contains("DECADE"))
            {
                ReadDecadeInfoRS232(ref port, ref deviceList, inFilter);
            }
        }

        /// <summary>
        /// Filter port 3 opens "COM3" with 8 data bits, no parity and one stop bit. The 200 ms read
        /// timeout bounds every single-byte read in SendDecadeCommand. Any failure, including a
        /// port that cannot be opened, yields an empty list, and the port is closed in every case.
        /// </summary>
        public static DeviceList ScanRS232Device(ScanFilter inFilter)
        {
            DeviceList deviceList = new DeviceList();
            SerialPort port = null;
            try
            {
                string strPortName = "COM" + inFilter.m_ComPort.ToString();
                port = new SerialPort(strPortName, inFilter.m_BaudRate, Parity.None, 8, StopBits.One);
                port.ReadTimeout = 200;
                port.Open();
                ReadDeviceInfoRS232(ref port, ref deviceList, inFilter);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (port != null)
                    port.Close();
            }
            return deviceList;
        }
        /// <summary>
        /// Returns null when the filter names neither LAN nor RS232; ProcessBrowse checks for that.
        /// The LAN path uses a fresh LanLookUp and disposes its listeners once Scan returns.
        /// </summary>
        public static DeviceList CntlBrowse(ScanFilter inFilter)
        {
            DeviceList deviceList = null;
            if ((int)SerialInterface.LAN == inFilter.m_ComInterface)
            {
                LanLookUp lookUp = new LanLookUp();
                deviceList = lookUp.Scan(inFilter);
                lookUp.Dispose();
            }
            else if ((int)SerialInterface.RS232 == inFilter.m_ComInterface)
            {
                deviceList = ScanRS232Device(inFilter);
            }
            return deviceList;
        }

        /// <summary>
        /// The TcpClient is created and handed back through client before connecting. The caller
        /// can therefore close it with CloseTcpConnection even when the returned stream is null
        /// because connecting failed. Reads on a returned stream time out after 1000 ms.
        /// </summary>
        public static NetworkStream OpenTcpConnection(IPAddress IpAdress, int IpPort, ref TcpClient client)
        {
            NetworkStream ns = null;
            client = new TcpClient();
            try
            {
                client.Connect(IpAdress.ToString(), IpPort);
                ns = client.GetStream();
                ns.ReadTimeout = 1000;
            }
            catch (ArgumentNullException)
            {
            }
            catch (SocketException)
            {
            }
            catch (Exception)
            {
            }
            return ns;
        }
        public static void CloseTcpConnection(ref TcpClient client)
        {
            client.Close();
        }

        /// <summary>
        /// Sends a command on an already open stream and reads whatever one Read returns after a
        /// 100 ms pause. A reply split over several packets is therefore only partly read.
        /// ResponseLen is 0 if the write or read throws.
        /// </summary>
        public static void SendTcpCommand(NetworkStream stream, string Cmd, ref byte[] Response, ref int ResponseLen)
        {
            ResponseLen = 0;
            try
            {
                Byte[] writeArray = System.Text.Encoding.ASCII.GetBytes(Cmd);

                stream.Write(writeArray, 0, writeArray.Length);
                SyslogB.LOG("Send TCP: '{0}'", Cmd);

                System.Threading.Thread.Sleep(100);
                ResponseLen = stream.Read(Response, 0, Response.Length);
                if (ResponseLen > 0)
                {
                    string strReceived = "";
                    // A first byte of 85 makes the log skip a 4-byte header; Response itself is
                    // left as read.
                    if (Response[0] == 85)
                    {
                        strReceived = System.Text.Encoding.ASCII.GetString(Response, 4, ResponseLen - 4);
                    }
                    else
                    {
                        strReceived = System.Text.Encoding.ASCII.GetString(Response);
                    }
                    SyslogB.LOG(String.Format("Received TCP: '{0}'", strReceived));
                }
            }
            catch (ArgumentNullException)
            {
            }
            catch (SocketException)
            {
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Opens its own connection for one command: connect, send, wait 100 ms, take one Read of
        /// up to Response.Length bytes, close. ResponseLen is 0 after any failure. Bytes of
        /// Response beyond ResponseLen keep what the buffer held before, which matters to callers
        /// that reuse one buffer.
        /// </summary>
        public static void SendTcpCommand(IPAddress IpAdress, int IpPort, string Cmd, ref byte[] Response, ref int ResponseLen)
        {
            TcpClient client = new TcpClient();
            ResponseLen = 0;
            try
            {
                client.Connect(IpAdress.ToString(), IpPort);
                NetworkStream ns = client.GetStream();
                ns.ReadTimeout = 1000;
                Byte[] writeArray = System.Text.Encoding.ASCII.GetBytes(Cmd);
                ns.Write(writeArray, 0, writeArray.Length);
                SyslogB.LOG("Send TCP: [{0}:{1}]: '{2}'", IpAdress.ToString(), IpPort, Cmd);

                System.Threading.Thread.Sleep(100);
                ResponseLen = ns.Read(Response, 0, Response.Length);
                if (ResponseLen > 0)
                {
                    string strReceived = "";
                    if (Response[0] == 85)
                    {
                        strReceived = System.Text.Encoding.ASCII.GetString(Response, 4, ResponseLen - 4);
                    }
                    else
                    {
                        strReceived = System.Text.Encoding.ASCII.GetString(Response);
                    }
                    SyslogB.LOG(String.Format("Received TCP[{0}:{1}]: '{2}'", IpAdress.ToString(), IpPort, strReceived));
                }
            }
            catch (ArgumentNullException)
            {
            }
            catch (SocketException)
            {
            }
            catch (Exception)
            {
            }
            // The client is closed on success and failure alike, since every exception is caught
            // above.
            client.Close();
        }

        /// <summary>
        /// Sends one datagram from a new socket and waits up to 2.5 s for one reply into Response.
        /// ResponseLen is left untouched when nothing arrives, so callers start it at 0.
        /// </summary>
        public static void SendUdpCommand(IPAddress IpAdress, int IpPort, string Cmd, ref byte[] Response, ref int ResponseLen)
        {
            Socket socket = null;
            try
            {
                IPEndPoint serverEnd = new IPEndPoint(IpAdress, IpPort);
                socket = new Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);
                socket.ReceiveTimeout = 2500;
                Byte[] writeArray = System.Text.Encoding.ASCII.GetBytes(Cmd);

                IPEndPoint clientEnd = new IPEndPoint(IPAddress.Any, IpPort);
                // ReceiveFrom overwrites tmpRemote with the sender's endpoint; the initial value
                // only sets the endpoint type.
                EndPoint tmpRemote = clientEnd;
                //Send
                SyslogB.LOG(String.Format("Send UDP[{0}:{1}]: '{2}'", IpAdress.ToString(), IpPort, Cmd));
                socket.SendTo(writeArray, writeArray.Length, SocketFlags.None, serverEnd);
                try
                {
                    ResponseLen = socket.ReceiveFrom(Response, SocketFlags.None, ref tmpRemote);
                    if (ResponseLen > 0)
                    {
                        string strReceived = System.Text.Encoding.ASCII.GetString(Response);
                        SyslogB.LOG(String.Format("Received UDP[{0}:{1}]: '{2}'", IpAdress.ToString(), IpPort, strReceived));
                    }
                }
                catch (SocketException se)
                {
                    // Error code 10060 is ignored, leaving ResponseLen as it was. Any other socket
                    // error is wrapped and thrown, and the outer catch swallows it, so no failure
                    // leaves this method.
                    if (se.ErrorCode != 10060)
                        throw new Exception("Unexpected Socket error", se);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
            if (socket != null)
                socket.Close();
        }

        /// <summary>
        /// Maps ASM2.2L slot categories to instrument categories: both pump kinds to PumpI, Aline
        /// to UV, Vline to KValve and anything else to NotDefined. NotDefined never equals a filter
        /// category that reaches FilterOut's slot search, because that search requires a defined
        /// category.
        /// </summary>
        public static int Asm22LConvertDev2InstCategory(int DevCategory)
        {
            switch (DevCategory)
            {
                case (int)Asm2DeviceCategory.A11:
                    //Isocratic Pump => PumpI 
                    return (int)InstCategory.PumpI;
                case (int)Asm2DeviceCategory.A21:
                    //Gradient Pump => PumpI
                    return (int)InstCategory.PumpI;
                case (int)Asm2DeviceCategory.Aline:
                    return (int)InstCategory.UV;
                case (int)Asm2DeviceCategory.Vline:
                    //VLine => KValve
                    return (int)InstCategory.KValve;
                default:
                    //NotDefined
                    return (int)InstCategory.NotDefined;
            }
        }

        /// <summary>
        /// Sends "SIDENTIFY?:" plus the slot, such as "SIDENTIFY?:3", to the host's port. The text
        /// between the first and second ':' of the reply is kept, cut at the first '\r'; without a
        /// '\r' it runs to the next ':' or the end of the 256-byte buffer. The ref string is
        /// unchanged when there is no reply or no ':'.
        /// </summary>
        public static void Asm22LGetSubDeviceInfoUdp(DeviceInfo deviceInfo, int Slot, ref string SubDevIdentfyString)
        {
            Byte[] Response = new Byte[256];
            int ResponseLen = 0;
            // Build identify command
            string Cmd = "SIDENTIFY?:" + Slot.ToString();
            SendUdpCommand(deviceInfo.m_IpAdress, deviceInfo.m_IpPort, Cmd, ref Response, ref ResponseLen);
            if (ResponseLen > 0)
            {
                string strReceived = System.Text.Encoding.ASCII.GetString(Response);
                string[] identifyAnswer = strReceived.Split(':');
                if (identifyAnswer.Length > 1)
                {
                    SubDevIdentfyString = identifyAnswer[1];
                    int lfIndex = identifyAnswer[1].IndexOf('\r');
                    if (lfIndex >= 0)
                        SubDevIdentfyString = identifyAnswer[1].Remove(lfIndex);
                }
            }
        }

        /// <summary>
        /// Returns the whole 256-byte buffer as text, so zero bytes after the reply stay in the
        /// string. The ref string is unchanged when nothing arrives.
        /// </summary>
        public static void Asm21LGetSubDevicesInfoUdp(DeviceInfo deviceInfo, ref string SubDevInfoString)
        {
            Byte[] Response = new Byte[256];
            int ResponseLen = 0;
            // Build config command
            string Cmd = "ICONFIG?";
            SendUdpCommand(deviceInfo.m_IpAdress, deviceInfo.m_IpPort, Cmd, ref Response, ref ResponseLen);
            if (ResponseLen > 0)
            {
                SubDevInfoString = System.Text.Encoding.ASCII.GetString(Response);
            }
        }

        /// <summary>
        /// Works like the ICONFIG? query, but sends ECONFIG?.
        /// </summary>
        public static void Asm21LGetSubDevicesInfoExUdp(DeviceInfo deviceInfo, ref string SubDevInfoExString)
        {
            Byte[] Response = new Byte[256];
            int ResponseLen = 0;
            // Build config command
            string Cmd = "ECONFIG?";
            SendUdpCommand(deviceInfo.m_IpAdress, deviceInfo.m_IpPort, Cmd, ref Response, ref ResponseLen);
            if (ResponseLen > 0)
            {
                SubDevInfoExString = System.Text.Encoding.ASCII.GetString(Response);
            }
        }

      /// <summary>
      /// Fetches extra configuration for one device into m_strAddConfigInfo. RS232 devices are
      /// skipped, DECADE devices go through the TCP command sequence, and the rest get a UDP query
      /// whose command depends on the model.
      /// </summary>
      public static void GetAddConfigInfo(DeviceInfo deviceInfo)
        {
            if ((int)SerialInterface.RS232 == deviceInfo.m_ComInterface)
            {
                return;
            }
            if (Torretia.Torrerix.Base.CmDeviceCommIds.sDecadeCommId == deviceInfo.m_strModel)
            {
                ReadDecadeInfoLAN(deviceInfo);
                return;
            }

            // CONFIG? is the default, and P61L, P21L and UVD21L use ICONFIG?. KValve-category
            // devices and the S models are not queried at all. The model checks come first, so a
            // KValve-category device reporting one of the listed L models is still queried.
            string Cmd = "CONFIG?";
            if (Torretia.Torrerix.Base.CmDeviceCommIds.sP61LCommId == deviceInfo.m_strModel)
            {
                Cmd = "ICONFIG?";
            }
            else if (Torretia.Torrerix.Base.CmDeviceCommIds.sP21LCommId == deviceInfo.m_strModel)
            {
                Cmd = "ICONFIG?";
            }
            else if (Torretia.Torrerix.Base.CmDeviceCommIds.sDAD21LCommId == deviceInfo.m_strModel)
            {
                Cmd = "CONFIG?";
            }
            else if (Torretia.Torrerix.Base.CmDeviceCommIds.sDAD61LCommId == deviceInfo.m_strModel)
            {
                Cmd = "CONFIG?";
            }
            else if (Torretia.Torrerix.Base.CmDeviceCommIds.sRID21LCommId == deviceInfo.m_strModel)
            {
                Cmd = "CONFIG?";
            }
            else if (Torretia.Torrerix.Base.CmDeviceCommIds.sUVD21LCommId == deviceInfo.m_strModel)
            {
                Cmd = "ICONFIG?";
            } else if ((int) InstCategory.KValve == deviceInfo.m_btCategory)
            {
                return;
            }
            else if (Torretia.Torrerix.Base.CmDeviceCommIds.sP21SCommId == deviceInfo.m_strModel)
            {
                return;
            }
            else if (Torretia.Torrerix.Base.CmDeviceCommIds.sP41SCommId == deviceInfo.m_strModel)
            {
                return;
            }
            else if (Torretia.Torrerix.Base.CmDeviceCommIds.sUVD21SCommId == deviceInfo.m_strModel)
            {
                return;
            }

            Byte[] Response = new Byte[256];
            int ResponseLen = 0;
            SendUdpCommand(deviceInfo.m_IpAdress, deviceInfo.m_IpPort, Cmd, ref Response, ref ResponseLen);
            if (ResponseLen > 0)
            {
                // Stores the text between the first and second ':' of the reply, cut at the first
                // '\r'; "CONFIG:4,441\r\n" stores "4,441".
                string strReceived = System.Text.Encoding.ASCII.GetString(Response);
                string[] configAnswer = strReceived.Split(':');
                if (configAnswer.Length > 1)
                {
                    deviceInfo.m_strAddConfigInfo = configAnswer[1];
                    int lfIndex = configAnswer[1].IndexOf('\r');
                    if (lfIndex >= 0)
                        deviceInfo.m_strAddConfigInfo = configAnswer[1].Remove(lfIndex);
                }
            }
        }

        /// <summary>
        /// Entry point for a text request whose first comma field is the BrowseMode value as an
        /// integer. The remaining fields, rejoined with commas, form a ScanFilter for a scan or a
        /// DeviceInfo for a configuration query. Scan results are device strings each followed by a
        /// tab. A parse failure returns an error text, and an unknown mode returns an empty string.
        /// </summary>
        public static void ProcessBrowse(string parameters, out string outputString)
        {
            // Re-reads the logging switch on every request.
            SyslogB.m_bLogOn = SyslogB.IsLogOn();

            outputString = "";
            string[] commandString = parameters.Split(',');
            if (commandString[0] == ((int)BrowseMode.ScanFilter).ToString())
            {
                //ask for devices
                string tmpString = "";
                // Rebuilds the text after the mode field, so "M,a,b,c" yields "a,b,c".
                for (int intCounter = 1; intCounter < commandString.Length; intCounter++)
                {
                    tmpString += commandString[intCounter];
                    if (intCounter < commandString.Length - 1)
                        tmpString += ",";
                }
                ScanFilter deviceFilter = new ScanFilter();
                if (!deviceFilter.Parse(tmpString))
                {
                    outputString = "Error: parse of the scan filter failed.";
                    return;
                }
                DeviceList deviceList = LanLookUp.CntlBrowse(deviceFilter);
                outputString = "";
                if (deviceList != null)
                {
                    foreach (DeviceInfo di in deviceList)
                    {
                        outputString += di.ToString();
                        outputString += '\t';
                    }
                }
            }
            else if (commandString[0] == ((int)BrowseMode.DeviceInfo).ToString())
            {
                //ask for a dedicated device
                string tmpString = "";
                for (int intCounter = 1; intCounter < commandString.Length; intCounter++)
                {
                    tmpString += commandString[intCounter];
                    if (intCounter < commandString.Length - 1)
                        tmpString += ",";
                }
                DeviceInfo deviceInfo = new DeviceInfo();
                if (!deviceInfo.Parse(tmpString))
                {
                    outputString = "Error: parse of the device info failed.";
                    return;
                }
                LanLookUp.GetAddConfigInfo(deviceInfo);
                outputString = deviceInfo.ToString();
            }
        }

        /// <summary>
        /// Sends CmdId framed as STX, CmdId, ETX, so "1184" goes out as 6 bytes, then reads byte by
        /// byte until a terminator or 1024 bytes. A read timeout ends the frame early but keeps the
        /// bytes read so far. response is resized to exactly the bytes received, and the return
        /// value is that count; when nothing arrived, response keeps its old contents.
        /// </summary>
        public static int SendDecadeCommand(ref SerialPort port, string CmdId, string value, string units, ref byte[] response)
        {
            int responseLength = 0;
            byte[] resp = new byte[1024];
            try
            {
                // Discarding both buffers first keeps stale bytes of an earlier reply out of this
                // one.
                port.DiscardOutBuffer();
                port.DiscardInBuffer();
                byte[] cmdIdBytes = System.Text.Encoding.ASCII.GetBytes(CmdId);
                byte[] sendBytes = new byte[cmdIdBytes.Length + 2];
                System.Buffer.BlockCopy(cmdIdBytes, 0, sendBytes, 1, cmdIdBytes.Length);
                sendBytes[0] = STX;
                sendBytes[sendBytes.Length - 1] = ETX;
                port.Write(sendBytes, 0, sendBytes.Length);
                System.Threading.Thread.Sleep(50);
                //read until a terminating byte is received
                for (int intCounter = 0; intCounter < resp.Length; intCounter++)
                {
                    // The terminator is stored and counted, so a reply made of a single ACK has
                    // length 1.
                    resp[intCounter] = (byte)port.ReadByte();
                    responseLength++;
                    if (ETX == resp[intCounter] || ACK == resp[intCounter] ||
                       NACK == resp[intCounter] || NACK0 == resp[intCounter])
                    {
                        break;
                    }
                }
            }
            catch (TimeoutException)
            {
            }
            catch (Exception)
            {
            }
            if (responseLength > 0)
            {
                System.Array.Resize<byte>(ref response, responseLength);
                System.Buffer.BlockCopy(resp, 0, response, 0, responseLength);
            }
            return responseLength;
        }

        /// <summary>
        /// Decodes the fixed 20-byte reply frame: byte 1 is the sensor id, 2 the command type, 3-4
        /// the command id, 5-14 the value and 15-18 the units. A buffer of 20 bytes or more is
        /// first cut after its first ETX, so a 1024-byte buffer with ETX at index 19 decodes. Any
        /// other length leaves the ref outputs as they were, so callers keep values from an earlier
        /// reply.
        /// </summary>
        public static void DecodeDecadeResponse(ref byte[] response, ref byte SensorId, ref byte CmdType, ref string CmdId, ref string Value, ref string Units)
        {
            int responseLen = response.Length;
            if (responseLen >= 20)
            {
                for (int intCounter = 0; intCounter < response.Length; intCounter++)
                {
                    if (ETX == response[intCounter])
                    {
                        responseLen = intCounter + 1;
                        break;
                    }
                }
            }
            if (20 == responseLen)
            {
                SensorId = response[1];
                CmdType = response[2];
                byte[] partialString = new byte[2];
                System.Buffer.BlockCopy(response, 3, partialString, 0, 2);
                CmdId = System.Text.Encoding.Default.GetString(partialString);
                partialString = new byte[10];
                System.Buffer.BlockCopy(response, 5, partialString, 0, 10);
                Value = System.Text.Encoding.Default.GetString(partialString);
                partialString = new byte[4];
                System.Buffer.BlockCopy(response, 15, partialString, 0, 4);
                Units = System.Text.Encoding.Default.GetString(partialString);
            }
        }

        /// <summary>
        /// Builds the same STX/ETX frame as a string for the TCP path. SendTcpCommand's ASCII
        /// encoding turns chars 2 and 3 back into the bytes STX and ETX.
        /// </summary>
        public static string StringToDecadeCmd(string CmdId)
        {
            char[] cFirst = { (char)STX };
            char[] cLast = { (char)ETX };
            return new string(cFirst) + CmdId + new string(cLast);
        }

        /// <summary>
        /// Runs the Decade query over TCP, one connection per command. 1215 must be answered by a
        /// single ACK, otherwise nothing else is sent; then 1184 gives the type, 1180 and 114E the
        /// extra config, and 1216 ends the sequence. The model becomes DECADE ELITE for type 5,
        /// DECADE LITE for 6 and DECADE UNKNOWN otherwise.
        /// </summary>
        public static void ReadDecadeInfoLAN(DeviceInfo devInfo)
        {
            byte SensorId = 0;
            byte CmdType = 0;
            string CmdId = "";
            string Value = "";
            string Units = "";
            int iValue = 0;
            string lastResponse = "";
            Byte[] response = new Byte[1024];
            int responseLen = 0;
            string strCmd = StringToDecadeCmd("1215");
            SendTcpCommand(devInfo.m_IpAdress, devInfo.m_IpPort, strCmd, ref response, ref responseLen);
            if (1 != responseLen || ACK != response[0])
                return;

            lastResponse = System.Text.Encoding.Default.GetString(response);
            //send internal type command - 1184
            strCmd = StringToDecadeCmd("1184");
            SendTcpCommand(devInfo.m_IpAdress, devInfo.m_IpPort, strCmd, ref response, ref responseLen);
            if (responseLen > 1)
            {
                lastResponse = System.Text.Encoding.Default.GetString(response);
                // The 1024-byte buffer is copied through text back into bytes. Characters outside
                // ASCII turn into '?', while STX and ETX survive, so DecodeDecadeResponse still
                // finds the frame end.
                byte[] input = System.Text.Encoding.ASCII.GetBytes(lastResponse);
                DecodeDecadeResponse(ref input, ref SensorId, ref CmdType, ref CmdId, ref Value, ref Units);
                Int32.TryParse(Value, out iValue);
                devInfo.m_strModel = "DECADE UNKNOWN";
                if (5 == iValue)
                {
                    devInfo.m_strModel = "DECADE ELITE";
                }
                else if (6 == iValue)
                {
                    devInfo.m_strModel = "DECADE LITE";
                }
                devInfo.m_strVisibleModel = devInfo.m_strModel;
                //ask add config @1180 and @114E
                int iValue1 = 0;
                strCmd = StringToDecadeCmd("1180");
                SendTcpCommand(devInfo.m_IpAdress, devInfo.m_IpPort, strCmd, ref response, ref responseLen);
                if (responseLen > 1)
                {
                    lastResponse = System.Text.Encoding.Default.GetString(response);
                    input = System.Text.Encoding.ASCII.GetBytes(lastResponse);
                    DecodeDecadeResponse(ref input, ref SensorId, ref CmdType, ref CmdId, ref Value, ref Units);
                    Int32.TryParse(Value, out iValue1);
                    // The 1180 value comes first, then "," and the 114E value, so values 3 and 2
                    // give "3,2". If 1180 fails, the 114E value is appended to whatever
                    // m_strAddConfigInfo held.
                    devInfo.m_strAddConfigInfo = iValue1.ToString();
                }
                strCmd = StringToDecadeCmd("114E");
                SendTcpCommand(devInfo.m_IpAdress, devInfo.m_IpPort, strCmd, ref response, ref responseLen);
                if (responseLen > 1)
                {
                    lastResponse = System.Text.Encoding.Default.GetString(response);
                    input = System.Text.Encoding.ASCII.GetBytes(lastResponse);
                    DecodeDecadeResponse(ref input, ref SensorId, ref CmdType, ref CmdId, ref Value, ref Units);
                    Int32.TryParse(Value, out iValue1);
                    devInfo.m_strAddConfigInfo += "," + iValue1.ToString();
                }
            }
            //send terminate command - 1216
            strCmd = StringToDecadeCmd("1216");
            SendTcpCommand(devInfo.m_IpAdress, devInfo.m_IpPort, strCmd, ref response, ref responseLen);
            lastResponse = System.Text.Encoding.Default.GetString(response);
        }

        /// <summary>
        /// Serial form of the Decade sequence over an already open port: 1215, 1184 type, 1177
        /// firmware, 117A serial, 1180 and 114E extra config, then 1216. Unlike the LAN form, the
        /// reply to 1215 is not checked. A device is added only for type 5 or 6 with a non-empty
        /// serial.
        /// </summary>
        public static void ReadDecadeInfoRS232(ref SerialPort port, ref DeviceList deviceList, ScanFilter inFilter)
        {
            byte SensorId = 0;
            byte CmdType = 0;
            string CmdId = "";
            string Value = "";
            string Units = "";
            int iValue = 0;
            string lastResponse = "";
            byte[] response = new byte[1024];
            int responseLen = SendDecadeCommand(ref port, "1215", "", "", ref response);
            //send internal type command - 1184
            responseLen = SendDecadeCommand(ref port, "1184", "", "", ref response);
            // The type stays 0, and no device is listed, when 1184 gets no reply longer than one
            // byte or the reply is not a 20-byte frame.
            if (responseLen > 1)
            {
                lastResponse = System.Text.Encoding.Default.GetString(response);
                DecodeDecadeResponse(ref response, ref SensorId, ref CmdType, ref CmdId, ref Value, ref Units);
                Int32.TryParse(Value, out iValue);
            }
            //send FirmwareVerson command to receive: (441) "V 4.4.01" (strings are padded with 0)
            responseLen = SendDecadeCommand(ref port, "1177", "", "", ref response);
            int iFirmwareVersion = 0;
            string firmwareModification = "";
            // Splits the firmware value on '.': "12.05" gives version 12 and modification "05". A
            // value without '.' leaves both at their defaults.
            if (responseLen > 1)
            {
                lastResponse = Encoding.Default.GetString(response);
                DecodeDecadeResponse(ref response, ref SensorId, ref CmdType, ref CmdId, ref Value, ref Units);
                string[] strValues = Value.Split('.');
                if (strValues.Length >= 2)
                {
                    Int32.TryParse(strValues[0], out iFirmwareVersion);
                    firmwareModification = strValues[1];
                }
            }
            //send SNO command to receive the serial number
            string strSNO = "";
            responseLen = SendDecadeCommand(ref port, "117A", "", "", ref response);
            if (responseLen > 1)
            {
                lastResponse = System.Text.Encoding.Default.GetString(response);
                byte[] partialString = new byte[8];
                // Reads the serial number from bytes 22 to 29 of the raw reply instead of through
                // DecodeDecadeResponse. A reply shorter than 30 bytes makes BlockCopy throw, which
                // ends this method, and ScanRS232Device catches it with no device added.
                System.Buffer.BlockCopy(response, 22, partialString, 0, 8);
                strSNO = System.Text.Encoding.Default.GetString(partialString);
            }
            //send number of elements and sensors to receive: 
            int iValue1 = 0;
            responseLen = SendDecadeCommand(ref port, "1180", "", "", ref response);
            string strAddConfigInfo = "";
            if (responseLen > 1)
            {
                DecodeDecadeResponse(ref response, ref SensorId, ref CmdType, ref CmdId, ref Value, ref Units);
                Int32.TryParse(Value, out iValue1);
                // Builds the same "n,m" layout as the LAN path, from 1180 and then 114E.
                strAddConfigInfo = iValue1.ToString();
            }
            responseLen = SendDecadeCommand(ref port, "114E", "", "", ref response);
            if (responseLen > 1)
            {
                DecodeDecadeResponse(ref response, ref SensorId, ref CmdType, ref CmdId, ref Value, ref Units);
                Int32.TryParse(Value, out iValue1);
                strAddConfigInfo += "," + iValue1.ToString();
            }
            //send terminate command - 1216
            responseLen = SendDecadeCommand(ref port, "1216", "", "", ref response);

            // Only types 5 and 6 are listed, so within this branch the DECADE UNKNOWN default is
            // always replaced.
            if (5 == iValue || 6 == iValue) //DECADE ELITE or DECADE LITE
            {
                if (string.Empty != strSNO)
                {
                    DeviceInfo devInfo = new DeviceInfo();
                    devInfo.m_ComInterface = (int)SerialInterface.RS232;
                    devInfo.m_ComPort = inFilter.m_ComPort;
                    devInfo.m_btCategory = (int)InstCategory.UV;
                    devInfo.m_strModel = "DECADE UNKNOWN";
                    if (5 == iValue)
                    {
                        devInfo.m_strModel = "DECADE ELITE";
                    }
                    else if (6 == iValue)
                    {
                        devInfo.m_strModel = "DECADE LITE";
                    }
                    devInfo.m_strVisibleModel = devInfo.m_strModel;
                    devInfo.m_strSerial = strSNO;
                    devInfo.m_strManufacturer = "Cymetra";
                    devInfo.m_strAddConfigInfo = strAddConfigInfo;
                    devInfo.m_iVersion = iFirmwareVersion;
                    devInfo.m_strVersionModification = firmwareModification;
                    // Builds an identify string in the same layout as the one built for ASM21L
                    // sub-devices, so callers parse both alike.
                    devInfo.m_strIdentify = String.Format("IDENTIFY:{0},{1},{2},{3},{4},{5}", devInfo.m_btCategory,
                        devInfo.m_strManufacturer, devInfo.m_strModel,
                        devInfo.m_strSerial, devInfo.m_iVersion,
                        devInfo.m_strVersionModification);

                    deviceList.Add(devInfo);
                }
            }
        }
    }
}
