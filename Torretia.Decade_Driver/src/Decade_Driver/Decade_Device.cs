/*
 * Adapts a Decade detector to the DDK device model. OnCreate builds the valve and oven properties
 * and the optional temperature and auxiliary current channels, and CreatePropertiesEx builds the
 * instrument-info struct that DecodeGLPInfo later fills. Status bytes pass through
 * DecodeStatusInfo into m_CmStatusInfo. UpdatePropertiesEx and UpdateEvents then read that shared
 * object to refresh properties and to append trace points while the per-channel acquisition flags,
 * set and cleared by the AcqOn/AcqOff handlers, are on. Methods are built from program steps,
 * serialized and downloaded only when m_Controller exists, and online settings arrive as
 * length-prefixed strings that are handed to the driver's digital channels.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DWORD = System.UInt32;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text;
using Torretia.Torrerix.Base;
using Torretia.CmDetBase_Driver;
using Torretia.CmDetectorBase;
using Dionex.Chromeleon.DDK;
using Dionex.Chromeleon.Symbols;
using Torretia.Decade_Base;

namespace Torretia.Decade_Driver
{
    public class Decade_Device : CmDet_Device
    {
        /// <summary>
        /// ASCII start-of-text and end-of-text control byte values.
        /// </summary>
        public const int STX = 0x02;
        public const int ETX = 0x03;
        /// <summary>
        /// Set from the driver passed to OnCreate; until then GetDetDriver returns null and every
        /// loop over the driver's channels would fail.
        /// </summary>
        private Decade_Driver m_DecadeDriver;
        public CmDecadeConfigInfo m_CmConfigInfo = null;
        public CmDecadeStatusInfo m_CmStatusInfo = null;
        public CmDecadeMethodInfo m_CmMethodInfo = null;
        public CmDecade_Controller m_Controller = null;
        public ManagedSink m_ManagedSink = null;
        protected IIntProperty m_ValvePosition = null;
        protected IIntProperty m_OvenOn = null;
        protected IStruct m_TempCtrlStruct = null;
        protected IIntProperty m_NominalTemp = null;
        protected IDoubleProperty m_CurrentTemp = null;
        protected IIntProperty m_TempControlOn = null;
        protected IDoubleProperty m_WaitTolerance = null;
        protected IDoubleProperty m_WaitDuration = null;
        protected IIntProperty m_UpperLimit = null;
        protected IIntProperty m_LowerLimit = null;
        protected IChannel m_OvenTempChannel = null;
        protected DateTime m_OvenTempAcquisitionOnTime;
        protected int m_OvenTempTime_mSec;
        protected bool m_bOvenTempAcqOn;
        protected int m_OvenTempPoints;
        /// <summary>
        /// Last oven temperature written to the trace, repeated by OnOvenTempAcqOff when it pads
        /// missing points.
        /// </summary>
        protected double m_dLastTemperature = 0.0;
        /// <summary>
        /// Per-cell arrays, all sized ciMaxOfChannels and indexed by cell; a null entry in
        /// m_AuxICellChannels means the cell's auxiliary current channel was not configured.
        /// </summary>
        protected IChannel[] m_AuxICellChannels = null;
        protected DateTime[] m_AuxICellAcquisitionOnTime = null;
        /// <summary>
        /// Running retention time in milliseconds for the next point of each auxiliary trace.
        /// </summary>
        protected int[] m_AuxICellTime_mSec = null;
        protected bool[]m_bAuxICellAcqOn = null;
        /// <summary>
        /// Points written since acquisition started; OnAuxICellAcqOff compares this with elapsed
        /// seconds to decide on padding.
        /// </summary>
        protected int[] m_AuxICellPoints = null;
        protected double[] m_dLastAuxICellValue = null;
        /// <summary>
        /// Configured display unit of each auxiliary channel; DecodeStatusInfo converts incoming
        /// currents into it.
        /// </summary>
        protected eCurrentUnits[] m_IUnits = null;
        /// <summary>
        /// DateTime.MinValue means no status update has happened yet, so the first interval is
        /// taken as 0 ms.
        /// </summary>
        protected DateTime LastUpdateAuxSignalsTime = DateTime.MinValue;
        protected IDoubleProperty[] m_CurrentSignal = null;
        protected IIntProperty m_Inputs = null;
        protected List<CellProperty> m_CellPropertiesList = null;
        protected IStruct m_DetectorInfo = null;
        protected IStringProperty m_DetectorType = null;
        protected IStringProperty m_FWVersion = null;
        protected IStringProperty m_BootVersion = null;
        protected IStringProperty m_CheckSumInfo = null;
        protected IStringProperty m_CDSLicenseInfo = null;
        protected IStringProperty m_DetectorSerialNumber = null;
        protected IStringProperty m_ControlBoardSerialNumber = null;
        protected IStringProperty m_Sensor1SerialNumber = null;
        protected IStringProperty m_Sensor2SerialNumber = null;
        protected IStringProperty m_TSensorType = null;
        protected IStringProperty m_IpAddress = null;
        protected IStringProperty m_MACAddress = null;
        protected IStringProperty m_COMPort = null;
        protected IStringProperty m_BaudRate = null;

        /// <summary>
        /// Raw settings strings from the last GetOnlineDeviceSettings call; the 5F string is also
        /// parsed into commands.
        /// </summary>
        protected string m_ResponseStringCmd5F = "";
        protected string m_PAD1Chn1CmdResponseString = "";
        protected string m_PAD1Chn2CmdResponseString = "";
        protected string m_PAD2Chn1CmdResponseString = "";
        protected string m_PAD2Chn2CmdResponseString = "";
        /// <summary>
        /// Instrument type id taken from command 132 of the 5F response; -1 means no response has
        /// been parsed yet, and IsConfigurationValid then fails.
        /// </summary>
        protected int m_DetectorOnline = -1;
        protected int m_SensorBoardsCount = 0;
        /// <summary>
        /// Becomes true only when the GLP license text passes the check in DecodeGLPInfo; it is
        /// never reset to false in this class.
        /// </summary>
        protected bool m_bValidCDSLicense = false;
        public CmDecade_Simulation m_Decade_Simulation = null;
        /// <summary>
        /// Returns the configured current unit of cell Chn; Chn must be below ciMaxOfChannels.
        /// </summary>
        public eCurrentUnits AuxIUnits(int Chn)
        {
            return m_IUnits[Chn];
        }
        /// <summary>
        /// Pairs a property with the index of the cell it belongs to.
        /// </summary>
        protected void Add2CellPropertiesList(IProperty property, int cellInd)
        {
            CellProperty Item = new CellProperty(property, cellInd);
            m_CellPropertiesList.Add(Item);
        }

        /// <summary>
        /// Allocates every per-cell array at full size, so later code can index any cell without
        /// null checks on the arrays themselves. It also allocates the base-class event and
        /// acquisition arrays that the inherited logic expects.
        /// </summary>
        public Decade_Device()
        {
            m_CmConfigInfo = new CmDecadeConfigInfo();
            m_CmStatusInfo = new CmDecadeStatusInfo();
            m_CmMethodInfo = new CmDecadeMethodInfo();
            m_CurrentSignal = new IDoubleProperty[CmDecadeConfigInfo.ciMaxOfChannels];
            m_AuxICellChannels = new IChannel[CmDecadeConfigInfo.ciMaxOfChannels];
            m_AuxICellAcquisitionOnTime = new DateTime[CmDecadeConfigInfo.ciMaxOfChannels];
            m_AuxICellTime_mSec = new int[CmDecadeConfigInfo.ciMaxOfChannels];
            m_bAuxICellAcqOn = new bool[CmDecadeConfigInfo.ciMaxOfChannels];
            m_AuxICellPoints = new int[CmDecadeConfigInfo.ciMaxOfChannels];
            m_dLastAuxICellValue = new double[CmDecadeConfigInfo.ciMaxOfChannels];
            m_IUnits = new eCurrentUnits[CmDecadeConfigInfo.ciMaxOfChannels];
            LastUpdateAuxSignalsTime = DateTime.MinValue;

            m_Events = new IIntProperty[CmDecadeConfigInfo.ciMaxOfEvents];
            m_dChnAcqOnTimeMin = new double[CmDecadeConfigInfo.ciMaxOfChannels];
            m_dChnAcqOffTimeMin = new double[CmDecadeConfigInfo.ciMaxOfChannels];
            m_bChnAcqOn = new bool[CmDecadeConfigInfo.ciMaxOfChannels];
            for(int iChn=0;iChn<m_bChnAcqOn.Length;iChn++)
            {
                m_bChnAcqOn[iChn] = false;
            }
            m_bPDAChnAcqOn = false;

            m_OvenTempChannel = null;
            m_OvenTempPoints = 0;
            m_dLastTemperature = 0.0;
            m_ResponseStringCmd5F = "";
            m_PAD1Chn1CmdResponseString = "";
            m_PAD1Chn2CmdResponseString = "";
            m_PAD2Chn1CmdResponseString = "";
            m_PAD2Chn2CmdResponseString = "";
            m_DetectorOnline = -1;
            m_SensorBoardsCount = 0;
            m_CellPropertiesList = new List<CellProperty>();
            m_RateProperty = null;
            m_Decade_Simulation = new CmDecade_Simulation();
        }
        public override CmDet_Driver GetDetDriver()
        {
            return m_DecadeDriver;
        }
        public override CmDetConfigInfo GetConfigInfo()
        {
            return m_CmConfigInfo;
        }
        public override void SetConfigInfo(CmDetConfigInfo CInfo)
        {
            m_CmConfigInfo = (CmDecadeConfigInfo)CInfo;
        }
        public override CmStatusInfoBase GetStatusInfo()
        {
            return m_CmStatusInfo;
        }
        public override CmMethodInfoDetBase GetMethodInfo()
        {
            return m_CmMethodInfo;
        }
        public override CmDet_Controller GetController()
        {
            return m_Controller;
        }
        public override void CreateController()
        {
            m_Controller = new CmDecade_Controller(this);
        }
        public override void CreateSimulationData()
        {
            // The simulation data is created next to the driver assembly, whose path GetDriverPath
            // supplies.
            if (m_Decade_Simulation != null)
                m_Decade_Simulation.Create(GetDriverPath());
        }
        /// <summary>
        /// Replaces m_CmStatusInfo with a freshly decoded object, so no value from the previous
        /// status survives. Each configured auxiliary cell current is then rescaled from the unit
        /// the instrument reports into the configured unit, and the unit text is overwritten to
        /// match.
        /// </summary>
        public override void DecodeStatusInfo(byte[] btArr)
        {
            m_CmStatusInfo = GetStatusInfoFromByteArray(btArr);
            for (int iChn = 0; iChn < CmDecadeConfigInfo.ciMaxOfChannels; iChn++)
            {
                if (m_AuxICellChannels[iChn] != null)
                {
                    eCurrentUnits IUnitsConfig = m_IUnits[iChn];
                    string IUnitsInStatusStr = m_CmStatusInfo.m_CellStatus[iChn].ICellUnits;
                    // Maps a micro sign in the reported unit text to 'u' before the unit index
                    // lookup.
                    IUnitsInStatusStr = IUnitsInStatusStr.Replace('µ', 'u');
                    eCurrentUnits IUnits = (eCurrentUnits)CmDecadeConfigInfo.GetCurrUnitsIndex(IUnitsInStatusStr);
                    double dIConverted = CmDecadeConfigInfo.ConvertCurrent(m_CmStatusInfo.m_CellStatus[iChn].dICell, IUnits, IUnitsConfig);
                    m_CmStatusInfo.m_CellStatus[iChn].dICell = dIConverted;
                    m_CmStatusInfo.m_CellStatus[iChn].ICellUnits = m_CmConfigInfo.m_AuxICellChannelUnits[iChn];
                }
            }
        }
        /// <summary>
        /// Returns null, so no fixed list of data rates is offered; rates are bounded only by the
        /// min and max below.
        /// </summary>
        public override double[] GetDataRatesArr()
        {
            return null;
        }
        public override double GetMinDataRate()
        {
            return 1.0;
        }
        public override double GetMaxDataRate()
        {
            return 100.0;
        }
        /// <summary>
        /// m_dTConsts is the table of allowed time constants; the min and max take its first and
        /// last entries as the bounds.
        /// </summary>
        public override double[] GetTConstsArr()
        {
            return CmDecadeMethodInfo.m_dTConsts;
        }
        public override double GetMinTConst()
        {
            return CmDecadeMethodInfo.m_dTConsts[0];
        }
        public override double GetMaxTConst()
        {
            return CmDecadeMethodInfo.m_dTConsts[CmDecadeMethodInfo.m_dTConsts.Length - 1];
        }
        public override string GetDriverPath()
        {
            return Assembly.GetExecutingAssembly().Location;
        }
        public bool IsCDSLicenseValid()
        {
            return m_bValidCDSLicense;
        }

        protected override bool RefreshGLPCommandSupported() { return false; }
        protected override bool PowerCommandsSupported() { return false; }
        protected override bool AZCommandSupported() { return false; }
        protected override bool ResetErrorCommandSupported() { return false; }

        /// <summary>
        /// Maps each event index to one status bit through Mask. For example, event 2 is on when
        /// bit value 16 is set in m_iEvents: 0x14 &amp; 16 is nonzero, so it is reported as 1.
        /// Events whose property is null are skipped. The loop length comes from the config's event
        /// array, and Mask has six entries.
        /// </summary>
        public override void UpdateEvents()
        {
            int[] Mask = new int[6] { 1, 2, 16, 64, 4, 8 };
            int iEvStat = m_CmStatusInfo.m_iEvents;
            for (int iEvent = 0; iEvent < GetConfigInfo().m_Events.Length; iEvent++)
            {
                if (m_Events[iEvent] != null)
                {
                    bool bEventOn = ((iEvStat & Mask[iEvent]) != 0);
                    m_Events[iEvent].Update(bEventOn ? 1 : 0);
                }
            }
        }
        /// <summary>
        /// Builds the DDK device in a fixed order. The base device comes first, because every later
        /// property hangs off m_CmDevice. Then come the optional valve, the Oven struct, the
        /// optional temperature channel, and one auxiliary current channel per used cell. All
        /// acquisition bookkeeping is reset to idle before the device is returned.
        /// </summary>
        public override IDevice OnCreate(IDDK cmDDK, CmDet_Driver driver, string name, string sTitle)
        {
            // Logs culture and code-page details, which affect number parsing and text encoding,
            // before anything else.
            CultureInfo CurrCulture = CultureInfo.CurrentCulture;
            CmLog.LOG(string.Format("CurrentCulture: {0}", CurrCulture.ToString()));
            CmLog.LOG(string.Format("CurrentCulture ANSICodePage: {0}", CurrCulture.TextInfo.ANSICodePage));
            CmLog.LOG(string.Format("CurrentCulture EBCDICCodePage: {0}", CurrCulture.TextInfo.EBCDICCodePage));
            CmLog.LOG(string.Format("CurrentCulture LCID: {0}", CurrCulture.TextInfo.LCID));

            m_DecadeDriver = (Decade_Driver)driver;
            m_CmDevice = base.OnCreate(cmDDK, driver, name, sTitle);
            m_ValvePosition = null;
            // The ValvePosition property exists only when the config marks the valve installed;
            // elsewhere m_ValvePosition is null-checked before use.
            if (m_CmConfigInfo.m_ValveInstalled != 0)
            {
                ITypeInt TypeInt;
                TypeInt = cmDDK.CreateInt(0, 1);
                TypeInt.Unit = "";
                TypeInt.NamedValuesOnly = true;
                TypeInt.AddNamedValue("Load", 0);
                TypeInt.AddNamedValue("Inject", 1);
                m_ValvePosition = m_CmDevice.CreateProperty("ValvePosition", "The current position of the electric valve.", TypeInt);
                // Valve writes go through OnSetDoublePropertyEx, which both updates the property
                // and sends the valve command.
                m_ValvePosition.OnSetProperty += new SetPropertyEventHandler(this.OnSetDoublePropertyEx);
                m_ValvePosition.Update(0);
            }            
            // create temperature control
            ITypeInt Type = cmDDK.CreateInt(0, 1);
            Type.Unit = "";
            Type.NamedValuesOnly = true;
            Type.AddNamedValue("Off", 0);
            Type.AddNamedValue("On", 1);
            m_TempCtrlStruct = m_CmDevice.CreateStruct( "Oven", "The temperature control for the Decade detector.");
            ITypeDouble dType = cmDDK.CreateDouble(0, 70, 1);
            dType.Unit = "°C";
            m_CurrentTemp = m_TempCtrlStruct.CreateProperty("Temperature", "The current temperature of the Decade detector.", dType);
            m_CurrentTemp.Update(CmDecadeConfigInfo.cnDefTemperature);
            // The setpoint range is 14 to 60 °C, with 14 shown as "Off"; OnSetTempControlOnOff
            // sends 14 when control is switched off.
            ITypeInt iType = cmDDK.CreateInt(14, 60);
            iType.Unit = "°C";
            iType.AddNamedValue("Off", 14);
            m_NominalTemp = m_TempCtrlStruct.CreateStandardProperty(StandardPropertyID.DefaultTemperature, iType);
            m_NominalTemp.OnSetProperty += new SetPropertyEventHandler(this.OnSetTemp);
            m_NominalTemp.Update(CmDecadeConfigInfo.cnDefTemperature);
            m_TempControlOn = m_TempCtrlStruct.CreateProperty("Temperature_Control", "The state of the temperature management.", Type);
            m_TempControlOn.OnSetProperty += new SetPropertyEventHandler(this.OnSetTempControlOnOff);
            m_TempControlOn.Update(0);

            ITypeDouble WaitToleranceType = cmDDK.CreateDouble(0, 10, 1);
            WaitToleranceType.Unit = "°C";
            WaitToleranceType.AddNamedValue("None", 0.0);
            m_WaitTolerance = m_TempCtrlStruct.CreateProperty("Tolerance", "Instrument will enter TemperatureReady = NotReady state if the difference between\ncurrent temperature and setpoint exceeds this value.", WaitToleranceType);
            m_WaitTolerance.OnSetProperty += new SetPropertyEventHandler(this.OnSetWaitTolerance);
            m_WaitTolerance.Update(1);

            ITypeDouble WaitDurationType = cmDDK.CreateDouble(0, 10, 1);
            WaitDurationType.Unit = "min";
            m_WaitDuration = m_TempCtrlStruct.CreateProperty("EquilibrationTime", "Duration of equilibration after the current temperature reached the tolerance limits.", WaitDurationType);
            m_WaitDuration.OnSetProperty += new SetPropertyEventHandler(this.OnSetWaitDuration);
            m_WaitDuration.Update(0);

            // Both limits use the range 13 to 61 °C, one degree wider than the setpoint range on
            // each side; the defaults are 60 and 15.
            ITypeInt LimitType = cmDDK.CreateInt(13, 61);
            LimitType.Unit = "°C";
            m_UpperLimit = m_TempCtrlStruct.CreateStandardProperty(StandardPropertyID.DefaultTemperatureUpperLimit, LimitType);
            m_UpperLimit.OnSetProperty += new SetPropertyEventHandler(this.OnSetDoublePropertyEx);
            m_UpperLimit.Update(60);

            m_LowerLimit = m_TempCtrlStruct.CreateStandardProperty(StandardPropertyID.DefaultTemperatureLowerLimit, LimitType);
            m_LowerLimit.OnSetProperty += new SetPropertyEventHandler(this.OnSetDoublePropertyEx);            
            m_LowerLimit.Update(15);

            // Writing to or reading the Oven struct itself maps to the setpoint and to the
            // measured temperature.
            m_TempCtrlStruct.DefaultSetProperty = m_NominalTemp;
            m_TempCtrlStruct.DefaultGetProperty = m_CurrentTemp;
         
            // create temperature channel
            if (m_CmConfigInfo.m_TemperatureChannelUsed)
            {
                ITypeDouble OvenTempType = m_DDK.CreateDouble(0.0, 100.0, 2);
                OvenTempType.Unit = "°C";
                m_OvenTempChannel = m_DDK.CreateChannel(m_CmConfigInfo.m_TemperatureChannel, "The detector optical unit temperature trace", OvenTempType);
                m_OvenTempChannel.NeedsIntegration = false;
                m_OvenTempChannel.AcquisitionOffCommand.OnCommand += new CommandEventHandler(this.OnOvenTempAcqOff);
                m_OvenTempChannel.AcquisitionOnCommand.OnCommand += new CommandEventHandler(this.OnOvenTempAcqOn);
                // Points are scaled by a signal factor of 0.001 when stored.
                m_OvenTempChannel.SignalFactorProperty.Update(0.001);
                m_OvenTempChannel.PhysicalQuantity = "Temperature";
            }
            m_OvenTempAcquisitionOnTime = DateTime.MinValue;
            m_OvenTempTime_mSec = 0;
            m_bOvenTempAcqOn = false;

            // create auxiliary channels
            for (int iChn = 0; iChn < CmDecadeConfigInfo.ciMaxOfChannels; iChn++)
            {
                if (m_CmConfigInfo.m_AuxICellChannelUsed[iChn])
                {
                    ITypeDouble CurrType = m_DDK.CreateDouble(-10.0, 10.0, 3);
                    CurrType.Unit = m_CmConfigInfo.m_AuxICellChannelUnits[iChn];
                    m_AuxICellChannels[iChn] = m_DDK.CreateChannel(m_CmConfigInfo.m_AuxICellChannels[iChn], "The detector uncompensated current for the cell " + (iChn+1).ToString(),
                                                                    CurrType);
                    m_IUnits[iChn] = (eCurrentUnits)CmDecadeConfigInfo.GetCurrUnitsIndex(m_CmConfigInfo.m_AuxICellChannelUnits[iChn]);
                    m_AuxICellChannels[iChn].NeedsIntegration = false;
                    // Cell index 0 is wired to the cell-1 handlers and any other index to the
                    // cell-2 handlers.
                    if (iChn == 0)
                        m_AuxICellChannels[iChn].AcquisitionOffCommand.OnCommand += new CommandEventHandler(this.OnAuxICell1AcqOff);
                    else
                        m_AuxICellChannels[iChn].AcquisitionOffCommand.OnCommand += new CommandEventHandler(this.OnAuxICell2AcqOff);
                    if (iChn == 0)
                        m_AuxICellChannels[iChn].AcquisitionOnCommand.OnCommand += new CommandEventHandler(this.OnAuxICell1AcqOn);
                    else
                        m_AuxICellChannels[iChn].AcquisitionOnCommand.OnCommand += new CommandEventHandler(this.OnAuxICell2AcqOn);
                    m_AuxICellChannels[iChn].SignalFactorProperty.Update(0.001);
                    m_AuxICellChannels[iChn].PhysicalQuantity = "Current";
                }
                // The bookkeeping is reset for every cell, configured or not, so later loops can
                // read it without checking.
                m_AuxICellAcquisitionOnTime[iChn] = DateTime.MinValue;
                m_AuxICellTime_mSec[iChn] = 0;
                m_bAuxICellAcqOn[iChn] = false;
                m_AuxICellPoints[iChn] = 0;
                m_dLastAuxICellValue[iChn] = 0.0;
            }            
            return m_CmDevice;
        }
        /// <summary>
        /// Creates the InstrumentInfo string properties. The sensor serial numbers exist only for
        /// used channels, IP and MAC only for Ethernet, and COM port and baud rate only for serial.
        /// DecodeGLPInfo and the demo branch fill them, and null-check the optional ones where
        /// needed.
        /// </summary>
        public override void CreatePropertiesEx()
        {
            ITypeString TypeStr;
            TypeStr = m_DDK.CreateString(50);
            m_DetectorInfo = m_CmDevice.CreateStruct("InstrumentInfo", "The information about DECADE ECD.");
            m_DetectorType = m_DetectorInfo.CreateProperty("DetectorType", "The type of the connected detector.", TypeStr);
            m_FWVersion = m_DetectorInfo.CreateProperty("FirmwareVersion", "The firmware version of the detector.", TypeStr);
            m_BootVersion = m_DetectorInfo.CreateProperty("BootVersion", "The boot version of the detector.", TypeStr);
            m_CheckSumInfo = m_DetectorInfo.CreateProperty("Checksum", "The checksum of the firmware.", TypeStr);
            m_CDSLicenseInfo = m_DetectorInfo.CreateProperty("CDSLicenseInfo", "The Chromatography Data System (CDS) lisense.", TypeStr);
            m_DetectorSerialNumber = m_DetectorInfo.CreateStandardProperty(StandardPropertyID.DetectorSerialNumber, TypeStr);
            m_ControlBoardSerialNumber = m_DetectorInfo.CreateProperty("ControlBoardSerialNumber", "The serial number of the control board.", TypeStr);
            if (GetConfigInfo().m_ChannelUsed[0])
            {
                m_Sensor1SerialNumber = m_DetectorInfo.CreateProperty("Sensor1SerialNumber", "The serial number of the sensor 1.", TypeStr);
            }
            if (GetConfigInfo().m_ChannelUsed[1])
            {
                m_Sensor2SerialNumber = m_DetectorInfo.CreateProperty("Sensor2SerialNumber", "The serial number of the sensor 2.", TypeStr);
            }
            m_TSensorType = m_DetectorInfo.CreateProperty("TSensorType", "The type of the temperature sensor.", TypeStr);
            if ((int)CmDetConfigInfo.EIFType.Ethernet == GetConfigInfo().m_uiInterface)
            {
                m_IpAddress = m_DetectorInfo.CreateProperty("IPAddress", "The current IP address of the detector.", TypeStr);
                m_MACAddress = m_DetectorInfo.CreateProperty("MACAddress", "The physical address of the detector.", TypeStr);
            }
            else if ((int)CmDetConfigInfo.EIFType.Serial == GetConfigInfo().m_uiInterface)
            {
                m_COMPort = m_DetectorInfo.CreateProperty("COMPort", "The communication RS-232 port.", TypeStr);
                m_BaudRate = m_DetectorInfo.CreateProperty("BaudRate", "The baudrate for the serual communication.", TypeStr);
            }
            // In demo mode no GLP data arrives, so fixed example values are shown instead.
            if (m_CmConfigInfo.m_bDemoMode)
            {
                m_DetectorType.Update(CmDecadeConfigInfo.DecadeTypeString((int)m_CmConfigInfo.m_DetectorType));
                m_BootVersion.Update("0.08");
                m_CDSLicenseInfo.Update("Chromeleon");
                m_CheckSumInfo.Update("123456789");
                m_DetectorSerialNumber.Update("1761001");
                m_ControlBoardSerialNumber.Update("22043");
                if (GetConfigInfo().m_ChannelUsed[0])
                {
                    m_Sensor1SerialNumber.Update("22001");
                }
                if (GetConfigInfo().m_ChannelUsed[1])
                {
                    m_Sensor2SerialNumber.Update("22002");
                }
                m_FWVersion.Update("2.00.00");
                m_TSensorType.Update("LM35");
                if ((int)CmDetConfigInfo.EIFType.Ethernet == GetConfigInfo().m_uiInterface)
                {
                    m_IpAddress.Update("192.168.0.4");
                    m_MACAddress.Update("18-60-24-DD-A2-C1");
                }
                else if ((int)CmDetConfigInfo.EIFType.Serial == GetConfigInfo().m_uiInterface)
                {
                    m_COMPort.Update("COM3");
                    m_BaudRate.Update("921600");
                }
            }
        }
        /// <summary>
        /// Reads a sequence of fixed 100-byte UTF-16 slots, each 50 characters, in a set order.
        /// Slot n starts at byte n*100; for example, the control board serial number, slot 6,
        /// starts at byte 600. A slot is consumed even when its property does not exist, such as an
        /// unused sensor, so later offsets stay aligned. Unused bytes in a slot decode as zero
        /// characters within the string.
        /// </summary>
        protected override void DecodeGLPInfo(byte[] btGLPDataArray)
        {
            int szStr = 100;
            byte[] btBuff = new byte[szStr];

            UnicodeEncoding uniEncoding = new UnicodeEncoding();
            int iIndx = 0;
            Buffer.BlockCopy(btGLPDataArray, (iIndx++) * szStr, btBuff, 0, szStr);
            m_DetectorType.Update(uniEncoding.GetString(btBuff));
            Buffer.BlockCopy(btGLPDataArray, (iIndx++) * szStr, btBuff, 0, szStr);
            m_DetectorSerialNumber.Update(uniEncoding.GetString(btBuff));
            Buffer.BlockCopy(btGLPDataArray, (iIndx++) * szStr, btBuff, 0, szStr);
            m_FWVersion.Update(uniEncoding.GetString(btBuff));
            Buffer.BlockCopy(btGLPDataArray, (iIndx++) * szStr, btBuff, 0, szStr);
            m_BootVersion.Update(uniEncoding.GetString(btBuff));
            Buffer.BlockCopy(btGLPDataArray, (iIndx++) * szStr, btBuff, 0, szStr);
            m_CheckSumInfo.Update(uniEncoding.GetString(btBuff));
            Buffer.BlockCopy(btGLPDataArray, (iIndx++) * szStr, btBuff, 0, szStr);
            m_CDSLicenseInfo.Update(uniEncoding.GetString(btBuff));
            // Measurements depend on this check: the flag is set only when the license text
            // contains the expected CDS name; otherwise an error is audited.
            if (!m_CDSLicenseInfo.Value.Contains("Chromeleon"))
            {
                AuditMessage(AuditLevel.Error, "No Chromeleon CDS license is detected. The measurements will be disabled.");
            }
            else
            {
                m_bValidCDSLicense = true;
            }
            Buffer.BlockCopy(btGLPDataArray, (iIndx++) * szStr, btBuff, 0, szStr);
            m_ControlBoardSerialNumber.Update(uniEncoding.GetString(btBuff));
            Buffer.BlockCopy(btGLPDataArray, (iIndx++) * szStr, btBuff, 0, szStr);
            if(m_Sensor1SerialNumber != null)
            {
                m_Sensor1SerialNumber.Update(uniEncoding.GetString(btBuff));
            }
            Buffer.BlockCopy(btGLPDataArray, (iIndx++) * szStr, btBuff, 0, szStr);
            if(m_Sensor2SerialNumber != null)
            {
                m_Sensor2SerialNumber.Update(uniEncoding.GetString(btBuff));
            }
            Buffer.BlockCopy(btGLPDataArray, (iIndx++) * szStr, btBuff, 0, szStr);
            m_TSensorType.Update(uniEncoding.GetString(btBuff));
            // The last two slots depend on the configured interface: IP and MAC for Ethernet, COM
            // port and baud rate for serial. With any other interface they are not read.
            if ((int)CmDetConfigInfo.EIFType.Ethernet == GetConfigInfo().m_uiInterface)
            {
                Buffer.BlockCopy(btGLPDataArray, (iIndx++) * szStr, btBuff, 0, szStr);
                m_IpAddress.Update(uniEncoding.GetString(btBuff));
                Buffer.BlockCopy(btGLPDataArray, (iIndx++) * szStr, btBuff, 0, szStr);
                m_MACAddress.Update(uniEncoding.GetString(btBuff));
            }
            else if ((int)CmDetConfigInfo.EIFType.Serial == GetConfigInfo().m_uiInterface)
            {
                Buffer.BlockCopy(btGLPDataArray, (iIndx++) * szStr, btBuff, 0, szStr);
                m_COMPort.Update(uniEncoding.GetString(btBuff));
                Buffer.BlockCopy(btGLPDataArray, (iIndx++) * szStr, btBuff, 0, szStr);
                m_BaudRate.Update(uniEncoding.GetString(btBuff));
            }
        }
        public override void CreateMethodFromCurrentSettings()
        {
            base.CreateMethodFromCurrentSettings();
        }
        /// <summary>
        /// Fills the method info from current settings, then overlays the program steps. It
        /// switches iTriggerType to 2 when the program has hold steps; otherwise the caller's value
        /// is kept. It pushes the method to every digital channel, serializes it, and downloads it
        /// only when a controller exists and communication is on. Exceptions are audited rather
        /// than thrown, and the steps are traced before and after.
        /// </summary>
        public override void CreateAndDownloadMethod(IProgramSteps ProgramSteps,
                                                                   double dRunTimeMin,
                                                               ref int iTriggerType)
        {
            try
            {
                TraceSteps(ProgramSteps);
                // fill the CmDetMethodInfo structure with current settings                        
                base.CreateMethodFromCurrentSettings();
                List<PointDI>[] wl_steps = new List<PointDI>[1];
                wl_steps[0] = new List<PointDI>();
                List<PointDI>[] ev_steps = new List<PointDI>[CmDecadeConfigInfo.ciMaxOfEvents];
                for (int i = 0; i < CmDecadeConfigInfo.ciMaxOfEvents; i++)
                {
                    ev_steps[i] = new List<PointDI>();
                }
                List<PointDI> scan_steps = new List<PointDI>();
                List<PointDI> hold_steps = new List<PointDI>();

                // fill the lists with program step data
                CmMethodInfoDetBase MethodInfo = m_CmMethodInfo;
                // CreateProgramLists writes into MethodInfo, which refers to m_CmMethodInfo, and
                // fills the step lists used below.
                CreateProgramLists(ProgramSteps, ref MethodInfo, ref wl_steps, ref scan_steps, ref ev_steps, ref hold_steps);
                if (hold_steps.Count > 0)
                {
                    iTriggerType = 2;
                }

                // update events
                GetEventsFromProgramLists(ev_steps);

                // update method info  
                m_CmMethodInfo.m_bDataAcqOnly = 0;
                m_CmMethodInfo.m_dRunTimeMin = dRunTimeMin;

                for (int iChn = 0; iChn < m_DecadeDriver.GetChannelsNumber(); iChn++)
                {
                    DecadeDigitalChannel pDigChn = (DecadeDigitalChannel)m_DecadeDriver.GetChannel(iChn);
                    if (pDigChn != null)
                        pDigChn.OnMethodUpdate(m_CmMethodInfo);
                }

                // The flag is latched into m_bUnholdByRetentionZeroCrossed only when the program
                // crosses retention zero; it is never cleared here.
                bool bUnholdByRetentionZeroCrossedDetected = false;
                if (!bUnholdByRetentionZeroCrossedDetected)
                {
                    if (IsRetentionZeroCrossed(ProgramSteps))
                    {
                        bUnholdByRetentionZeroCrossedDetected = true;
                    }
                }

                if (bUnholdByRetentionZeroCrossedDetected)
                {
                    m_bUnholdByRetentionZeroCrossed = true;
                }

                int iArrayLen = 0;
                int iIndx = 0;

                // convert the info block to byte array                        
                byte[] btArray = new byte[1];

                // PutToByteArray fills btArray through ref and returns the used length; only that
                // many bytes are copied, so the downloaded buffer has exactly the method's size.
                iArrayLen = m_CmMethodInfo.PutToByteArray(ref btArray, ref iIndx);
                byte[] BtArr = new byte[iArrayLen];
                Buffer.BlockCopy(btArray, 0, BtArr, 0, iArrayLen);
                string sMethodInfoName = ""; int iNumberOfMethod = 0;

                // VariantWrapper makes the byte array marshal as a by-reference VARIANT for the
                // COM controller call.
                Object BufferInfoObj = new VariantWrapper(BtArr);
                // download the method
                if ((m_Controller != null) && m_CommunicationStatus.CommunicationOn)
                {
                    if (m_Controller.DownloadSettings(ref BufferInfoObj, iTriggerType, ref iNumberOfMethod, ref sMethodInfoName) == (int)MsgRun.MSG_RUN_OK)
                    {
                        AuditMessage(AuditLevel.Information, sMethodInfoName);
                    }
                }
            }
            catch (Exception Ex)
            {
                AuditMessage(AuditLevel.Error, Ex.Message);
            }
            TraceSteps(ProgramSteps);
        }
        /// <summary>
        /// Builds a default time table for a run that only records data, and marks it with
        /// m_bDataAcqOnly = 1. With a connected controller, it first refreshes the PAD strings and
        /// the 5F response so that channel data rates match the instrument, then downloads. Without
        /// a controller it only configures the simulation.
        /// </summary>
        public override void CreateAndDownloadMethodForAcqOnly(double dRunTimeMin, ref int iTriggerType)
        {
            try
            {
                // create default time table
                m_CmMethodInfo.CreateDefaultTTItemArray(null, dRunTimeMin);

                // update method info  
                m_CmMethodInfo.m_dRunTimeMin = dRunTimeMin;
                m_CmMethodInfo.m_bDataAcqOnly = 1;

                int iArrayLen = 0;
                int iIndx = 0;

                // convert the info block to byte array                        
                byte[] btArray = new byte[1];

                iArrayLen = m_CmMethodInfo.PutToByteArray(ref btArray, ref iIndx);
                byte[] BtArr = new byte[iArrayLen];
                Buffer.BlockCopy(btArray, 0, BtArr, 0, iArrayLen);
                string sMethodInfoName = "";
                int iNumberOfMethod = 0;

                Object BufferInfoObj = new VariantWrapper(BtArr);

                // download the method
                if (m_Controller != null)
                {
                    if (m_CommunicationStatus.CommunicationOn)
                    {
                        GetPADxDeviceSettings();
                        string ResponseStringCmd5F = "";
                        Get5FOnlineDeviceSettings(ref ResponseStringCmd5F);
                        // Must run after Get5FOnlineDeviceSettings, because it uses the 5F text
                        // just fetched.
                        SetDataRateFromPAD2(ResponseStringCmd5F);

                        if (m_Controller.DownloadSettings(ref BufferInfoObj, iTriggerType, ref iNumberOfMethod, ref sMethodInfoName) == (int)MsgRun.MSG_RUN_OK)
                        {
                            AuditMessage(AuditLevel.Information, sMethodInfoName);
                        }
                    }
                }
                else
                { // simulation
                    // Simulation branch: for each channel, passes the method data rate, a factor
                    // of 1.0 and that channel's configured units to the simulation.
                    for (int iChn = 0; iChn < m_DecadeDriver.GetChannelsNumber(); iChn++)
                    {
                        m_Decade_Simulation.SetMethodSettings(m_CmMethodInfo.m_dDataRateHz, 1.0, m_CmConfigInfo.m_ChannelUnits[iChn], m_CmConfigInfo.m_AuxICellChannelUnits[iChn]);
                    }
                }
            }
            catch (Exception Ex)
            {
                AuditMessage(AuditLevel.Error, Ex.Message);
            }

        }
        protected override void OnTransferPreflightToRun(PreflightEventArgs args)
        {
            base.OnTransferPreflightToRun(args);
        }

        /// <summary>
        /// Decodes a status block from the start of btArray into a new object, leaving any existing
        /// status untouched.
        /// </summary>
        public static CmDecadeStatusInfo GetStatusInfoFromByteArray(byte[] btArray)
        {
            CmDecadeStatusInfo StatusInfo = new CmDecadeStatusInfo();
            int iIndx = 0;
            StatusInfo.GetFromByteArray(btArray, ref iIndx);
            return StatusInfo;
        }
        /// <summary>
        /// Appends one point to the temperature trace; m_OvenTempChannel must exist, that is, the
        /// temperature channel must be configured.
        /// </summary>
        public void AddOvenTempPoint(int OvenTempTime, double dTemperature)
        {
            DataPointEx[] DPArr = new DataPointEx[1];
            DPArr[0] = new DataPointEx((double)OvenTempTime, dTemperature);
            m_OvenTempChannel.UpdateDataEx(DPArr);
        }
        public void AddAuxICellChannelPoint(int iChn, int ChnTime, double dValue)
        {
            DataPointEx[] DPArr = new DataPointEx[1];
            DPArr[0] = new DataPointEx((double)ChnTime, dValue);         
            m_AuxICellChannels[iChn].UpdateDataEx(DPArr);
        }
        /// <summary>
        /// Refreshes from the latest status. Property and trace updates happen only when the status
        /// reports communication on or demo mode; digital channels are refreshed in every case. A
        /// trace point is written with the running timestamp, which is then advanced by the
        /// wall-clock interval since the previous call.
        /// </summary>
        public override void UpdatePropertiesEx()
        {
            // update properties 
            CmDecadeStatusInfo StatusInfo = (CmDecadeStatusInfo)GetStatusInfo();
            if (StatusInfo.m_iCommunicationOn != 0 || m_CmConfigInfo.m_bDemoMode)
            {
                m_CurrentTemp.Update(StatusInfo.m_dTemperature);
                m_NominalTemp.Update((int)StatusInfo.m_dSetTemp);
                // Digital input state comes from status input bit value 16.
                m_nDIState = ((StatusInfo.m_iInputs & 16) != 0) ? 1 : 0;

                // update temperature and optical unit temperature
                int ChnTimeInMs = 0;
                if (LastUpdateAuxSignalsTime != DateTime.MinValue)
                {
                    TimeSpan ts = DateTime.Now - LastUpdateAuxSignalsTime;
                    // Interval since the previous refresh, rounded to whole ms; for example, 999.6
                    // ms becomes 1000.
                    ChnTimeInMs = (int)(ts.TotalMilliseconds + 0.5);
                }
                LastUpdateAuxSignalsTime = DateTime.Now;
                if (m_bOvenTempAcqOn)
                {
                    AddOvenTempPoint(m_OvenTempTime_mSec, m_CmStatusInfo.m_dTemperature);
                    m_dLastTemperature = m_CmStatusInfo.m_dTemperature;
                    m_OvenTempTime_mSec += ChnTimeInMs;
                    m_OvenTempPoints++;
                    // Acquisition state 0 means the DDK stopped the channel, so the trace is
                    // closed here, without waiting for the AcqOff handler.
                    if (m_OvenTempChannel.AcquisitionStateProperty.Value == 0)
                    {
                        m_bOvenTempAcqOn = false;
                        m_OvenTempChannel.NoMoreData();
                    }
                }

                // update auxiliary channels
                for (int iChn = 0; iChn < CmDecadeConfigInfo.ciMaxOfChannels; iChn++)
                {
                    if ((m_AuxICellChannels[iChn] != null) && m_bAuxICellAcqOn[iChn])
                    {
                        AddAuxICellChannelPoint(iChn, m_AuxICellTime_mSec[iChn], StatusInfo.m_CellStatus[iChn].dICell);
                        m_dLastAuxICellValue[iChn] = StatusInfo.m_CellStatus[iChn].dICell;
                        m_AuxICellTime_mSec[iChn] += ChnTimeInMs;
                        m_AuxICellPoints[iChn]++;
                        if (m_AuxICellChannels[iChn].AcquisitionStateProperty.Value == 0)
                        {
                            m_bAuxICellAcqOn[iChn] = false;
                            m_AuxICellChannels[iChn].NoMoreData();
                        }
                    }
                }
            }  

            // update  PhotoDiode array channels
            for (int iChn = 0; iChn < m_DecadeDriver.GetChannelsNumber(); iChn++)
            {
                CmDet_DigitalChannel pDigChn = m_DecadeDriver.GetChannel(iChn);
                if (pDigChn != null)
                {
                    pDigChn.OnRefreshStatus(StatusInfo);
                }
            }
        }
        /// <summary>
        /// Fakes status when there is no hardware. The temperature echoes the current property, the
        /// setpoint is fixed at 30, and each cell current is 0 unless its auxiliary acquisition is
        /// on. In that case it comes from the simulation curve at the minutes elapsed since
        /// acquisition started; for example, 90 s gives 1.5 min.
        /// </summary>
        protected override void SimulateStatus()
        {
            m_CmStatusInfo.m_dTemperature = m_CurrentTemp.Value.Value;
            m_CmStatusInfo.m_dSetTemp = 30.0;
            for (int iChn = 0; iChn < m_DecadeDriver.GetChannelsNumber(); iChn++)
            {
                m_CmStatusInfo.m_CellStatus[iChn].dICell = 0.0;
                if (m_bAuxICellAcqOn[iChn])
                {
                    TimeSpan ts = DateTime.Now - m_AuxICellAcquisitionOnTime[iChn];
                    double dTimeMin = (ts.TotalMilliseconds / 1000.0) / 60.0;
                    m_CmStatusInfo.m_CellStatus[iChn].dICell = m_Decade_Simulation.GetCurrentAuxDataPoint(dTimeMin);
                }
            }
        }
        /// <summary>
        /// Sends command 201 with the new value and mirrors it into m_OvenOn; a null value is
        /// ignored.
        /// </summary>
        private void OnSetOvenOnOff(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs SetIntArgs = args as SetIntPropertyEventArgs;
            if (null != SetIntArgs)
            {
                CmCommandInfoBase CmInf;
                if (SetIntArgs.NewValue != null)
                {
                    CmInf = new CmCommandInfoBase(201, SetIntArgs.NewValue.Value);
                    SendDCCommand(ref CmInf);
                    m_OvenOn.Update(SetIntArgs.NewValue.Value);
                }
            }
        }
        /// <summary>
        /// Ignores setpoint writes during an automated run; manual commands still pass. The command
        /// is sent, and the property updated, only when MethodDownloadTimeIsOver(2000) allows it;
        /// otherwise the write is dropped.
        /// </summary>
        private void OnSetTemp(SetPropertyEventArgs args)
        {
            // don't set when acquiring
            if (m_bRunOn && !args.RunContext.IsManual)
            {
                return;
            }

            SetIntPropertyEventArgs int_args = args as SetIntPropertyEventArgs;
            if (null != int_args)
            {
                if (int_args.NewValue != null)
                {
                    if (MethodDownloadTimeIsOver(2000))
                    {
                        int iTemp = (int)CmMisc.MAKEDWORD(0, (short)int_args.NewValue.Value);
                        CmCommandInfoBase CmInf = new CmCommandInfoBase(202, iTemp);
                        SendDCCommand(ref CmInf);
                        m_NominalTemp.Update(int_args.NewValue.Value);
                    }
                }
                else
                {
                    m_CmDevice.AuditMessage(AuditLevel.Warning, "Invalid temperature.");
                }
            }
        }
        /// <summary>
        /// Updates the on/off property at once, but the instrument is told only when
        /// MethodDownloadTimeIsOver(2000) allows it. Off is sent as setpoint 14, the "Off" value of
        /// the nominal temperature type, and On as the current nominal temperature.
        /// </summary>
        private void OnSetTempControlOnOff(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs SetIntArgs = args as SetIntPropertyEventArgs;
            if (null != SetIntArgs)
            {
                if (SetIntArgs.NewValue != null)
                {
                    m_TempControlOn.Update(SetIntArgs.NewValue.Value);
                    if (MethodDownloadTimeIsOver(2000))
                    {
                        int iTemp = 14;
                        if(SetIntArgs.NewValue.Value > 0)
                            iTemp = m_NominalTemp.Value.Value;
                        int iTempCtrlOn = (int)CmMisc.MAKEDWORD(0, (short)iTemp);
                        CmCommandInfoBase CmInf = new CmCommandInfoBase(202, iTempCtrlOn);
                        SendDCCommand(ref CmInf);
                    }
                }
            }
        }
        /// <summary>
        /// Only stores the tolerance locally; no instrument command is sent. It reaches the method
        /// through CreateProgramLists.
        /// </summary>
        private void OnSetWaitTolerance(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs double_args = args as SetDoublePropertyEventArgs;
            if (double_args.NewValue != null)
            {
                m_WaitTolerance.Update(double_args.NewValue.Value);
            }
            else
            {
                m_CmDevice.AuditMessage(AuditLevel.Warning, "Invalid temperature tolerance.");
            }
        }
        /// <summary>
        /// Only stores the equilibration duration locally, like the tolerance.
        /// </summary>
        private void OnSetWaitDuration(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs double_args = args as SetDoublePropertyEventArgs;
            if (double_args.NewValue != null)
            {
                m_WaitDuration.Update(double_args.NewValue.Value);
            }
            else
            {
                m_CmDevice.AuditMessage(AuditLevel.Warning, "Invalid wait duration.");
            }
        }
        /// <summary>
        /// Shared write handler for the valve and the temperature limits. Whether the value is
        /// double or int, it updates the property in place. Only a valve write also sends command
        /// 241 carrying the new position.
        /// </summary>
        private void OnSetDoublePropertyEx(SetPropertyEventArgs args)
        {
            if (args.Property == null)
                return;

            SetDoublePropertyEventArgs double_args = args as SetDoublePropertyEventArgs;
            if (null != double_args)
            {
                IDoubleProperty pDoubleProp = args.Property as IDoubleProperty;
                if (pDoubleProp != null)
                {
                    if (double_args.NewValue != null)
                        pDoubleProp.Update(double_args.NewValue.Value);
                }
            }
            else
            {
                SetIntPropertyEventArgs int_args = args as SetIntPropertyEventArgs;
                if (null != int_args)
                {
                    IIntProperty pIntProp = args.Property as IIntProperty;
                    if (pIntProp != null)
                    {
                        if (int_args.NewValue != null)
                            pIntProp.Update(int_args.NewValue.Value);
                    }
                    if ((m_ValvePosition != null) && (pIntProp.Name == m_ValvePosition.Name))
                    {
                        CmCommandInfoBase CmInf = new CmCommandInfoBase(241, (int)CmMisc.MAKEDWORD(0, (short)int_args.NewValue.Value));           
                        SendDCCommand(ref CmInf);                        
                    }
                }
            }    
        }
        /// <summary>
        /// After the base connect logic, marks the temperature and auxiliary traces as not
        /// acquiring, so stale states from a previous session do not carry over.
        /// </summary>
        internal override void OnConnect()
        {
            base.OnConnect();
            if (m_OvenTempChannel != null)
            {
                m_OvenTempChannel.AcquisitionStateProperty.Update((int)CmDecadeStatusInfo.AcquisitionStateFlag.No);
            }
            for(int iChn=0;iChn<CmDecadeConfigInfo.ciMaxOfChannels;iChn++)
            {
                if (m_AuxICellChannels[iChn] != null)
                {
                    m_AuxICellChannels[iChn].AcquisitionStateProperty.Update((int)CmDecadeStatusInfo.AcquisitionStateFlag.No);
                }            
            }
        }
        /// <summary>
        /// Starts the temperature trace. Timestamps begin at the command's retention time,
        /// converted from hundredths of a second to ms; for example, 0.5 min equals 3000
        /// hundredths, giving 30000 ms.
        /// </summary>
        private void OnOvenTempAcqOn(CommandEventArgs args)
        {
            if (m_bDbgTraceOn)
            {
                AuditMessage(AuditLevel.Confirmation, "-------------->OnOvenTempAcqOn");
            }
            CmLog.LOG("OnOvenTempAcqOn -> m_bOvenTempAcqOn = true");
            m_bOvenTempAcqOn = true;
            m_OvenTempTime_mSec = 0;
            m_OvenTempPoints = 0;
            m_OvenTempAcquisitionOnTime = DateTime.Now;
            if(args.RetentionTime.HundredthSeconds > 0)
            {
                m_OvenTempTime_mSec = args.RetentionTime.HundredthSeconds * 10;
            }           
        }
        /// <summary>
        /// Before closing the trace, pads short gaps with the last temperature at 1 s steps. It
        /// compares rounded elapsed seconds with points written, and pads only when the shortfall
        /// is below a tenth of the points. For example, 125 s with 120 points gives a gap of 5,
        /// under 12, so 6 points are added; 125 s with 100 points gives 25, so nothing is added.
        /// </summary>
        private void OnOvenTempAcqOff(CommandEventArgs args)
        {
            if (m_bDbgTraceOn)
            {
                AuditMessage(AuditLevel.Confirmation, "-------------->OnOvenTempAcqOff");
            }
            TimeSpan ts = DateTime.Now - m_OvenTempAcquisitionOnTime;            
            int TotalSec = (int)((ts.TotalMilliseconds / 1000.0) + 0.5);
            int iDiff = TotalSec - m_OvenTempPoints;
            if (iDiff > 0)
            {
                if (iDiff < m_OvenTempPoints / 10)
                {
                    for (int i = 0; i < iDiff + 1; i++)
                    {
                        AddOvenTempPoint(m_OvenTempTime_mSec, m_dLastTemperature);
                        m_OvenTempTime_mSec += 1000;
                        m_OvenTempPoints++;
                    }
                }
            }
            m_OvenTempChannel.NoMoreData();
            m_bOvenTempAcqOn = false;
        }
        /// <summary>
        /// Same start logic as the temperature trace, applied to the auxiliary current of cell
        /// CellInd, which is 0-based.
        /// </summary>
        private void OnAuxICellAcqOn(int CellInd, CommandEventArgs args)
        {
            if (m_bDbgTraceOn)
            {
                AuditMessage(AuditLevel.Confirmation, "-------------->OnAuxICellAcqOn_"+(CellInd+1).ToString());
            }
            string sLog = string.Format("OnAuxICellAcqOn {0} -> m_bAuxICellAcqOn = true", CellInd + 1);
            CmLog.LOG(sLog);
            m_bAuxICellAcqOn[CellInd] = true;
            m_AuxICellTime_mSec[CellInd] = 0;
            m_AuxICellAcquisitionOnTime[CellInd] = DateTime.Now;
            m_AuxICellPoints[CellInd] = 0;
            if (args.RetentionTime.HundredthSeconds > 0)
            {
                m_AuxICellTime_mSec[CellInd] = args.RetentionTime.HundredthSeconds * 10;
            }
        }
        /// <summary>
        /// Same padding rule as OnOvenTempAcqOff, using the cell's last current value and point
        /// count, then closes the cell's trace.
        /// </summary>
        private void OnAuxICellAcqOff(int CellInd, CommandEventArgs args)
        {
            if (m_bDbgTraceOn)
            {
                AuditMessage(AuditLevel.Confirmation, "-------------->OnAuxICellAcqOff_" + (CellInd + 1).ToString());
            }
            TimeSpan ts = DateTime.Now - m_AuxICellAcquisitionOnTime[CellInd];
            int TotalSec = (int)((ts.TotalMilliseconds / 1000.0) + 0.5);
            int iDiff = TotalSec - m_AuxICellPoints[CellInd];
            if (iDiff > 0)
            {
                if (iDiff < m_AuxICellPoints[CellInd] / 10)
                {
                    for (int i = 0; i < iDiff + 1; i++)
                    {
                        AddAuxICellChannelPoint(CellInd, m_AuxICellTime_mSec[CellInd], m_dLastAuxICellValue[CellInd]);
                        m_AuxICellTime_mSec[CellInd] += 1000;
                        m_AuxICellPoints[CellInd]++;
                    }
                }
            }
            m_AuxICellChannels[CellInd].NoMoreData();
            m_bAuxICellAcqOn[CellInd] = false;
        }
        private void OnAuxICell1AcqOff(CommandEventArgs args)
        {
            OnAuxICellAcqOff(0, args);
        }
        private void OnAuxICell2AcqOff(CommandEventArgs args)
        {
            OnAuxICellAcqOff(1, args);
        }
        private void OnAuxICell1AcqOn(CommandEventArgs args)
        {
            OnAuxICellAcqOn(0, args);
        }
        private void OnAuxICell2AcqOn(CommandEventArgs args)
        {
            OnAuxICellAcqOn(1, args);
        }
        protected override void SetInitialConditions()
        {
        }

        /// <summary>
        /// Sends request 11055 and reads five strings, each preceded by its own length: PAD1 for
        /// channels 1 and 2, PAD2 for channels 1 and 2, then the 5F response. Channel index 0 gets
        /// the channel-1 strings, every other index the channel-2 strings. Returns false if sending
        /// fails or parsing throws; the exception goes only to the debugger log. A null response
        /// still returns true.
        /// </summary>
        public override bool GetOnlineDeviceSettings()
        {
            byte[] btResponseArray = null;
            try
            {
                CmCommandInfoBase CmInf = new CmCommandInfoBase(11055, 0);
                if (!SendRequest(ref CmInf, ref btResponseArray))
                    return false;
                if (null != btResponseArray)
                {
                    int iIndx = 0;
                    int iLen = 0;
                    BinarySerializationEx.DeSerialize(ref iLen, btResponseArray, ref iIndx); // total length
                    string PAD1Chn1CmdResponseString = "";
                    BinarySerializationEx.DeSerialize(ref PAD1Chn1CmdResponseString, iLen, btResponseArray, ref iIndx);
                    BinarySerializationEx.DeSerialize(ref iLen, btResponseArray, ref iIndx); // total length 
                    string PAD1Chn2CmdResponseString = "";
                    BinarySerializationEx.DeSerialize(ref PAD1Chn2CmdResponseString, iLen, btResponseArray, ref iIndx);
                    BinarySerializationEx.DeSerialize(ref iLen, btResponseArray, ref iIndx); // total length 
                    string PAD2Chn1CmdResponseString = "";
                    BinarySerializationEx.DeSerialize(ref PAD2Chn1CmdResponseString, iLen, btResponseArray, ref iIndx);
                    BinarySerializationEx.DeSerialize(ref iLen, btResponseArray, ref iIndx); // total length   
                    string PAD2Chn2CmdResponseString = "";
                    BinarySerializationEx.DeSerialize(ref PAD2Chn2CmdResponseString, iLen, btResponseArray, ref iIndx);
                    BinarySerializationEx.DeSerialize(ref iLen, btResponseArray, ref iIndx); // total length  
                    string ResponseStringCmd5F = "";
                    BinarySerializationEx.DeSerialize(ref ResponseStringCmd5F, iLen, btResponseArray, ref iIndx);
                    // The raw 5F text is kept even when empty, but only nonempty text is parsed.
                    m_ResponseStringCmd5F = ResponseStringCmd5F;
                    if (string.Empty != ResponseStringCmd5F)
                    {
                        UpdateDataFromResponseArray5F(ResponseStringCmd5F);
                    }

                    for (int iChn = 0; iChn < m_DecadeDriver.GetChannelsNumber(); iChn++)
                    {
                        DecadeDigitalChannel pDigChn = (DecadeDigitalChannel)m_DecadeDriver.GetChannel(iChn);
                        if (pDigChn != null)
                        {
                            pDigChn.SetPAD1FromString((iChn == 0) ? PAD1Chn1CmdResponseString : PAD1Chn2CmdResponseString);
                            pDigChn.SetPAD2FromString((iChn == 0) ? PAD2Chn1CmdResponseString : PAD2Chn2CmdResponseString);
                        }
                    }
                }
                return true;
            }
            catch (Exception Ex)
            {
                Debugger.Log(0, Debugger.DefaultCategory, Ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Like GetOnlineDeviceSettings, but request 11057 returns just the four PAD strings,
        /// without the 5F part.
        /// </summary>
        public bool GetPADxDeviceSettings()
        {
            byte[] btResponseArray = null;
            try
            {
                CmCommandInfoBase CmInf = new CmCommandInfoBase(11057, 0);
                if (!SendRequest(ref CmInf, ref btResponseArray))
                    return false;
                if (null != btResponseArray)
                {
                    int iIndx = 0;
                    int iLen = 0;
                    BinarySerializationEx.DeSerialize(ref iLen, btResponseArray, ref iIndx); // total length
                    string PAD1Chn1CmdResponseString = "";
                    BinarySerializationEx.DeSerialize(ref PAD1Chn1CmdResponseString, iLen, btResponseArray, ref iIndx);
                    BinarySerializationEx.DeSerialize(ref iLen, btResponseArray, ref iIndx); // total length 
                    string PAD1Chn2CmdResponseString = "";
                    BinarySerializationEx.DeSerialize(ref PAD1Chn2CmdResponseString, iLen, btResponseArray, ref iIndx);
                    BinarySerializationEx.DeSerialize(ref iLen, btResponseArray, ref iIndx); // total length 
                    string PAD2Chn1CmdResponseString = "";
                    BinarySerializationEx.DeSerialize(ref PAD2Chn1CmdResponseString, iLen, btResponseArray, ref iIndx);
                    BinarySerializationEx.DeSerialize(ref iLen, btResponseArray, ref iIndx); // total length   
                    string PAD2Chn2CmdResponseString = "";
                    BinarySerializationEx.DeSerialize(ref PAD2Chn2CmdResponseString, iLen, btResponseArray, ref iIndx);
                    for (int iChn = 0; iChn < m_DecadeDriver.GetChannelsNumber(); iChn++)
                    {
                        DecadeDigitalChannel pDigChn = (DecadeDigitalChannel)m_DecadeDriver.GetChannel(iChn);
                        if (pDigChn != null)
                        {
                            pDigChn.SetPAD1FromString((iChn == 0) ? PAD1Chn1CmdResponseString : PAD1Chn2CmdResponseString);
                            pDigChn.SetPAD2FromString((iChn == 0) ? PAD2Chn1CmdResponseString : PAD2Chn2CmdResponseString);
                        }
                    }
                }
                return true;
            }
            catch (Exception Ex)
            {
                Debugger.Log(0, Debugger.DefaultCategory, Ex.Message);
            }
            return false;
        }
        /// <summary>
        /// Passes the given text to every digital channel's UpdateDataRateFromPAD2String.
        /// </summary>
        public void SetDataRateFromPAD2(string ResponseStringCmd5F)
        {
            for (int iChn = 0; iChn < m_DecadeDriver.GetChannelsNumber(); iChn++)
            {
                DecadeDigitalChannel pDigChn = (DecadeDigitalChannel)m_DecadeDriver.GetChannel(iChn);
                if (pDigChn != null)
                {
                    pDigChn.UpdateDataRateFromPAD2String(ResponseStringCmd5F);
                }
            }
        }
        /// <summary>
        /// Request 11056 returns a single length-prefixed 5F string. It is returned through the ref
        /// argument, which is cleared first so that failure leaves it empty, and it updates each
        /// channel's data rate.
        /// </summary>
        public bool Get5FOnlineDeviceSettings(ref string ResponseStringCmd5F)
        {
            byte[] btResponseArray = null;
            try
            {
                ResponseStringCmd5F = "";
                CmCommandInfoBase CmInf = new CmCommandInfoBase(11056, 0);
                if (!SendRequest(ref CmInf, ref btResponseArray))
                    return false;

                if (null != btResponseArray)
                {
                    int iIndx = 0;
                    int iLen = 0;
                    BinarySerializationEx.DeSerialize(ref iLen, btResponseArray, ref iIndx); // total length  
                    BinarySerializationEx.DeSerialize(ref ResponseStringCmd5F, iLen, btResponseArray, ref iIndx);
                    for (int iChn = 0; iChn < m_DecadeDriver.GetChannelsNumber(); iChn++)
                    {
                        DecadeDigitalChannel pDigChn = (DecadeDigitalChannel)m_DecadeDriver.GetChannel(iChn);
                        if (pDigChn != null)
                        {
                            pDigChn.UpdateDataRateFrom5FString(ResponseStringCmd5F);
                        }
                    }
                }
                return true;
            }
            catch (Exception Ex)
            {
                Debugger.Log(0, Debugger.DefaultCategory, Ex.Message);
            }
            return false;
        }
        /// <summary>
        /// Parses the 5F text into commands. The text splits on '!'. The first piece keeps only its
        /// second space-separated token, and each piece is then "hexId#value"; for example, "2E#1"
        /// gives id 46 with value "1". The piece after the last '!' is not turned into a command.
        /// Entries at position 105 and above are tagged sensor 2, the rest sensor 1. An id that
        /// fails hex parsing becomes 0.
        /// </summary>
        public static void ResponseListFromCmd5F(string ResponseStringCmd5F, ref List<CCymetraCommand> CommandList)
        {
            string[] CmdIdIntValArr = ResponseStringCmd5F.Split('!');
            int iLen = CmdIdIntValArr.Length;
            string[] sArr = CmdIdIntValArr[0].Split(' ');
            CmdIdIntValArr[0] = sArr[1];
            string[] sIdValArr = null;
            int iHexInt = 0;
            string sVal = "";
            for (int i = 0; i < iLen-1; i++)
            {
                sIdValArr = CmdIdIntValArr[i].Split('#');
                int.TryParse(sIdValArr[0], System.Globalization.NumberStyles.HexNumber, null, out iHexInt);
                sVal = sIdValArr[1];
                int iSensor = 1;
                if(i >= 105)
                    iSensor = 2;
                CCymetraCommand cmd = new CCymetraCommand(iSensor, iHexInt, sVal);
                CommandList.Add(cmd);
            }
        }
        /// <summary>
        /// Linear search; returns the first entry matching both sensor and id, and leaves Cmd
        /// unchanged when none matches.
        /// </summary>
        public static bool FindCommand(int Sensor, int CmdId, List<CCymetraCommand> CommandList, ref CCymetraCommand Cmd)
        {
            for (int i = 0; i < CommandList.Count; i++)
            {
                if (CommandList[i].Sensor == Sensor && CommandList[i].CmdId == CmdId)
                {
                    Cmd = CommandList[i];
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Reads four commands from sensor board A: 48 into the valve position, 17 into the nominal
        /// temperature, 132 into m_DetectorOnline and 46 into m_SensorBoardsCount. Each digital
        /// channel then reads its own values from the same list. A missing command leaves the
        /// previous value in place.
        /// </summary>
        public void UpdateDataFromResponseArray5F(string ResponseStringCmd5F)
        {
            List<CCymetraCommand> CommandList = new List<CCymetraCommand>();
            ResponseListFromCmd5F(ResponseStringCmd5F, ref CommandList);

            int iCmdId = 48;
            int iSensor = (int)CCymetraCommand.SensorBoardType.SensorBoardA;
            CCymetraCommand cmdCymetra = null;
            if (FindCommand(iSensor, iCmdId, CommandList, ref cmdCymetra))
            {
                if(m_ValvePosition != null)
                    m_ValvePosition.Update(cmdCymetra.intValue);
            }
            iCmdId = 17;
            if (FindCommand(iSensor, iCmdId, CommandList, ref cmdCymetra))
            {
                if (m_NominalTemp != null)
                    m_NominalTemp.Update(cmdCymetra.intValue);
            }
            iCmdId = 132;
            if (FindCommand(iSensor, iCmdId, CommandList, ref cmdCymetra))
            {
                m_DetectorOnline = cmdCymetra.intValue;
            }
            iCmdId = 46;
            if (FindCommand(iSensor, iCmdId, CommandList, ref cmdCymetra))
            {
                m_SensorBoardsCount = cmdCymetra.intValue;
            }

            for (int iChn = 0; iChn < m_DecadeDriver.GetChannelsNumber(); iChn++)
            {
                DecadeDigitalChannel pDigChn = (DecadeDigitalChannel)m_DecadeDriver.GetChannel(iChn);
                if (pDigChn != null)
                {
                    pDigChn.UpdateDataFromResponseArray5F(ref CommandList);
                }
            }
        }
        /// <summary>
        /// Error reset is handled by re-reading the online settings, which refreshes the values
        /// IsConfigurationValid checks.
        /// </summary>
        public override void OnCommand_ResetError(CommandEventArgs args)
        {
            GetOnlineDeviceSettings();
        }
        /// <summary>
        /// Fails silently until a 5F response has set m_DetectorOnline; only after that is the
        /// check marked as done. It then rejects a type mismatch, and a single sensor board when
        /// the second channel or second auxiliary cell is configured.
        /// </summary>
        public override bool IsConfigurationValid()
        {
            if (m_DetectorOnline == -1)
                return false;
            m_bConfigurationChecked = true;
            if (m_CmConfigInfo.m_DetectorType != CmDecadeConfigInfo.DecadeTypeFromId((DecadeDetectorTypeId)m_DetectorOnline))
            {
                AuditMessage(AuditLevel.Warning, "The connected instrument type does not correspond to the configured one.\nPlease connect to the proper instrument or change the configuration.");
                return false;
            }
            if (m_SensorBoardsCount == 1)
            {
                if (m_CmConfigInfo.m_ChannelUsed[1] ||
                    m_CmConfigInfo.m_AuxICellChannelUsed[1])
                {
                    AuditMessage(AuditLevel.Warning, "Invalid configuration. The connected instrument has only one sensor board, but the second cell/channel is used.\nPlease change the cell/channel configuration.");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies Oven property steps into TS by property name; a later step for the same property
        /// overwrites an earlier one. The tolerance is truncated to an int, so 1.7 °C becomes 1.
        /// Each digital channel then adds its own program data; indices for which the driver
        /// returns null are skipped.
        /// </summary>
        protected override void CreateProgramLists(IProgramSteps ProgramSteps,
                                                   ref CmMethodInfoDetBase MethodInfo,
                                                   ref List<PointDI>[] wl_steps,
                                                   ref List<PointDI> scan_steps,
                                                   ref List<PointDI>[] ev_steps,
                                                   ref List<PointDI> hold_steps)
        {
            CmDecadeMethodInfo DecadeMethodInfo = (CmDecadeMethodInfo)MethodInfo;
            for (int i = 0; i < ProgramSteps.Count; i++)
            {
                IPropertyAssignmentStep propertyStep = ProgramSteps[i] as IPropertyAssignmentStep;
                if (propertyStep != null && "Oven" == propertyStep.Property.Owner.Name)
                {
                    TOvenSettings TS = DecadeMethodInfo.m_OvenSettings;
                    if (propertyStep.Property.Name == m_NominalTemp.Name)
                    {
                        TS.m_iTemperatureC = (propertyStep.Value as IIntPropertyValue).Value.Value;
                    }
                    else if (propertyStep.Property.Name == m_WaitTolerance.Name)
                    {
                        TS.m_iToleranceC = (int)(propertyStep.Value as IDoublePropertyValue).Value.Value;
                    }
                    else if (propertyStep.Property.Name == m_TempControlOn.Name)
                    {
                        TS.m_bUseTemperatureControl = (propertyStep.Value as IIntPropertyValue).Value.Value;
                    }                    
                    else if (propertyStep.Property.Name == m_WaitDuration.Name)
                    {
                        TS.m_dEqDurationMin = (propertyStep.Value as IDoublePropertyValue).Value.Value;
                    }
                    else if (propertyStep.Property.Name == m_LowerLimit.Name)
                    {
                        TS.m_iLowerLimitC = (propertyStep.Value as IIntPropertyValue).Value.Value;
                    }
                    else if (propertyStep.Property.Name == m_UpperLimit.Name)
                    {
                        TS.m_iUpperLimitC = (propertyStep.Value as IIntPropertyValue).Value.Value;
                    }
                }
            }

            for (int iChn = 0; iChn < CmDecadeConfigInfo.ciMaxOfChannels; iChn++)
            {
                DecadeDigitalChannel pDigChn = (DecadeDigitalChannel)GetDetDriver().GetChannel(iChn);
                if (pDigChn != null)
                {
                    pDigChn.MethodFromProgramSteps(ProgramSteps, ref MethodInfo, ref ev_steps, ref hold_steps);
                }
            }
        }

        /// <summary>
        /// Every Advanced Settings property step must share one retention time, within 0.01 min,
        /// and that time must not be positive. The first such step fixes the time, since the
        /// -1000000 sentinel marks "none seen yet". For example, steps at 0.0 and 0.005 pass, while
        /// a step at 0.02 after one at 0.0 fails with the different-time error. It returns at the
        /// first error.
        /// </summary>
        protected void GetAdvancedSettings(IProgramSteps ProgramSteps, ref CmDecadeMethodInfo DecadeMethodInfo, ref bool bValid, ref string sError)
        {
            bValid = true;
            sError = "";
            double dTimeMin = -1000000.0;
            for (int i = 0; i < ProgramSteps.Count; i++)
            {
                IProgramStep step = ProgramSteps[i];
                if (null != step)
                {
                    double dStepRetentionMin = step.Retention.Minutes;
                    IPropertyAssignmentStep pass_step = ProgramSteps[i] as IPropertyAssignmentStep;
                    if (pass_step != null)
                    {
                        switch (pass_step.Property.Name)
                        {
                            case "LEDPowerFactor":
                            case "AnOut_Scale":
                            case "AnOut_Offset":
                            case "ExtendedRange":
                            case "Tolerance":
                                {
                                    if (dTimeMin < -100000.0)
                                        dTimeMin = dStepRetentionMin;
                                    if (Math.Abs(dTimeMin - dStepRetentionMin) > 0.01)
                                    {
                                        bValid = false;
                                        sError = "Some components of the Advanced Settings have different time.";
                                        return;
                                    }
                                    if (dTimeMin > 0)
                                    {
                                        bValid = false;
                                        sError = "You can specify the Advanced Settings in the initial step only.";
                                        return;
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }
        protected override bool ValidateDataRate(double dDataRate, bool bSilent)
        {
            if (!base.ValidateDataRate(dDataRate, bSilent))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Accepts only values within 0.001 of an entry in the allowed time-constant table.
        /// </summary>
        protected override bool ValidateTConst(double dTConst, bool bSilent)
        {
            for (int i = 0; i < CmDecadeMethodInfo.m_dTConsts.Length; i++)
            {
                if (Math.Abs(CmDecadeMethodInfo.m_dTConsts[i] - dTConst) < 0.001)
                    return true;
            }
            string sError = "Invalid time constant. Please use the allowed time constants only.";
            if (!bSilent)
            {
                AuditMessage(AuditLevel.Information, sError);
            }
            return false;                 
        }
        protected override bool ValidateProgramLists(IProgramSteps ProgramSteps, ref bool bAnyDetCommandFound, bool bPDA, bool bSilent)
        {
            TraceSteps(ProgramSteps);
            bool bValid = true;
            // Set true before any check runs, so callers always see a detector command as found
            // unless a channel's validation changes it.
            bAnyDetCommandFound = true;
            string sErr = "";
            CmDecadeMethodInfo DecadeMethodInfo = new CmDecadeMethodInfo();
            bool bAdvSettingsValid = true;
            GetAdvancedSettings(ProgramSteps, ref DecadeMethodInfo, ref bAdvSettingsValid, ref sErr);
            if (!bAdvSettingsValid && sErr != "")
            {
                if (!bSilent)
                    AuditMessage(AuditLevel.Information, sErr);
                bValid = false;
            }
            // The program is valid only if the advanced settings and every used channel are.
            for(int iDigChn=0;iDigChn<GetMaxOfChannels();iDigChn++)
            {
                // Each used channel is validated even after an earlier failure, so every problem
                // gets reported when not silent.
                if(GetConfigInfo().m_ChannelUsed[iDigChn])
                {
                    DecadeDigitalChannel pDigChn = (DecadeDigitalChannel)m_DecadeDriver.GetChannel(iDigChn);
                    if (pDigChn != null)
                    {
                        if (!pDigChn.ValidateProgramLists(ProgramSteps, ref bAnyDetCommandFound, bSilent))
                            bValid = false;
                    }
                }
            }
            return bValid;
        }          
    }
}
