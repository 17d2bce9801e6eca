using System;
using System.IO;
using Dionex.Chromeleon.DDK;
using Dionex.Chromeleon.Symbols;
using Torretia.Torrerix.Base;
using Torretia.CmDetectorBase;
using Torretia.CmDetBase_Driver;
using Torretia.Decade_Base;
using System.Xml;
using System.Windows.Forms;
namespace Torretia.Decade_Driver
{
    /// <summary>
    /// The <c>Cymetra_Decade_Driver</c> driver.
    /// </summary>
    /// 
    [DriverID("Cymetra.Decade_Driver")]
    public class Decade_Driver : CmDet_Driver
    {
        #region Member Attributes

        /// <summary>
        /// Object of class Decade_Device.
        /// </summary>
        private Decade_Device m_Device;

        /// <summary>
        /// Object of class CmDecadeConfigInfo.
        /// </summary>
        private CmDecadeConfigInfo m_CmDecadeConfigInfo;

        #endregion

        #region Common driver methods

        /// <summary>
        /// Gets the default xml configuration file.
        /// </summary>
        /// <returns>This method returns the default xml-configuration file.</returns>
        protected override Stream GetConfigXmlStream()
        {
            // The resource name is the default namespace plus the file name; if the file is moved
            // or renamed this returns null instead of throwing.
            return GetType().Assembly.GetManifestResourceStream("Torretia.Decade_Driver.DefaultConfig.xml");
        }
        #endregion
        #region Virtual methods, overridden

        /// <summary>
        /// Creates the CmDecadeConfigInfo member object.
        /// This is where the <c>CmDecadeConfigInfo</c> object is created.
        /// </summary>
        protected override void CreateConfigInfo()
        {
           m_CmDecadeConfigInfo = new CmDecadeConfigInfo();
        }

        /// <summary>
        /// This method is used in some ConfigControls (e.g. debug control)
        /// to get access to the CmDetConfigInfo object.
        /// </summary>
        /// <returns> A CmDetConfigInfo object.</returns>
        public override CmDetConfigInfo GetConfigInfo()
        {
            return m_CmDecadeConfigInfo;
        }

        /// <summary>
        /// Creates the device object (class Decade_Device).
        /// This function is called inside the function OnCreate of the class CmDetDriverBase.
        /// </summary>
        protected override void CreateDetDevice()
        {
            m_Device = new Decade_Device();
        }

        /// <summary>
        /// This method is used in the OnCreate method of the CmDetDriverBase class
        /// to get access to the device object.
        /// </summary>
        /// <returns>A CmDetDevice object.</returns>
        public override CmDet_Device GetDetDevice()
        {
            return m_Device;
        }

        /// <summary>
        /// All symbols must get a unique name.  The value returned by this method is use as the base name of this driver.
        /// The name you return must match with the symbols label named in the driver's configuration file
        /// </summary>
        public override string GetDeviceName()
        {
            // Changing this string breaks the link to the symbol label in DefaultConfig.xml and to
            // the configuration section read in InitPorts.
            return "DECADE Elite - ROXY";
        }

        /// <summary>
        /// This title is used for errors, alarms and log messages.
        /// </summary>
        public override string GetDeviceTitle()
        {
            return "Cymetra DECADE Elite - ROXY";
        }

        /// <summary>
        /// Custom Constructor for this specific driver.
        /// </summary>
        public Decade_Driver()
        {
            // The logging flag is read once per driver instance, so a change to the log setting
            // takes effect only for drivers created afterwards.
            CmLog.m_bLogOn = CmLog.IsLogOn();
            // Exactly two digital channel slots are reserved here; CreateDigChannel fills them by
            // channel ID.
            m_DigitalChannels = new DecadeDigitalChannel[CmDecadeConfigInfo.ciMaxOfChannels];
        }

        /// <summary>
        /// This is a preferred place for creating the digital channels.
        /// Please note, in contrast to analog channels, which must be created in
        /// function InitAnalogChannels, the digital channels must not be created
        /// automatically by calling the function CreateObjectsFromSymbols of
        /// class CmDetPort. If so, then the inherited function CreateDigChannel
        /// of class CmDetDriverBase is called automatically. This function here
        /// overrides the function so that all digital channels must be created here.
        /// This function is also still abstract and is thus a must for every driver
        /// which includes digital channels.
        /// </summary>
        /// <param name="cmDDK">The driver context</param>
        /// <param name="DecadeDevice">The Device part of the driver</param>
        /// <param name="name">The channel's name</param>
        /// <param name="iChannelID">The channel id</param>
        /// <returns>The created symbol IChannel</returns>
        public override IChannel CreateDigChannel(IDDK cmDDK, CmDet_Device DecadeDevice, String name, int iChannelID)
        {
            // The index is used unchecked: the array holds two channels, so iChannelID must be 0
            // or 1 or this throws IndexOutOfRangeException. A second call with the same ID
            // replaces the stored channel.
            this.m_DigitalChannels[iChannelID] = new DecadeDigitalChannel();

            // The channel is created with the driver's stored m_cmDDK, not the cmDDK argument, and
            // takes the config entry with the same index as its array slot, so m_Channels must
            // have at least iChannelID + 1 entries.
            return this.m_DigitalChannels[iChannelID].OnCreate(this.m_cmDDK, GetDetDevice(), GetConfigInfo().m_Channels[iChannelID], iChannelID);
        }

        /// <summary>
        /// Get called when driver is created. This function gets called before the device's OnCreate()
        /// and the digital channel's OnCreate() function.
        /// Use this function for initializations only, but no communication with the device.
        /// </summary>
        public override void Init(IDDK cmDDK)
        {
            base.Init(cmDDK);
        }

        #region Overriden Connection Handling methods

        public override void Connect()
        {
            base.Connect();
        }

        public override void Disconnect()
        {
            base.Disconnect();
        }

        public override void OnSetDataRate(double dNewDataRate)
        {
            base.OnSetDataRate(dNewDataRate);
        }

        /// <summary>
        /// Called when the next spectrum is requested; this detector provides none.
        /// </summary>
        public override void OnGetSpectrum()
        {
        }
        #endregion


        /// <summary>
        /// Create and initialize ports.
        /// </summary>
        /// <param name="cmDDK">The driver context.</param>
        public void InitPorts(IDDK cmDDK)
        {
            XmlDocument xml = new XmlDocument();

            // It is the driver's duty to validate the configuration received in
            // CreateEx.
            xml.LoadXml(m_Configuration);

            // First, locate our part of the configuration in the xml...
            XmlNode driverSection;
            // SelectSingleNode returns null if there is no root Configuration element, and that
            // null is passed on to ReadConfigurationFromXml.
            driverSection = xml.SelectSingleNode("/Configuration");

            // ... then configure the driver as specified
            if (GetConfigInfo() == null)
            {
                // Covers InitPorts running before the base class has created the config object, so
                // the read below never works on null.
                CreateConfigInfo();
            }
            // The device name selects this driver's part of the configuration, so it must match
            // the label used in the XML.
            GetConfigInfo().ReadConfigurationFromXml(driverSection, GetDeviceName());

            // The port is created once only, and only when the first input is marked as used in
            // the configuration; otherwise m_InputPort stays null.
            if (m_InputPort == null && GetConfigInfo().m_InputsUsed[0])
            {
                m_InputPort = cmDDK.CreateInputPort(this, GetConfigInfo().m_Inputs[0]);
            }
        }
        private bool DetInputPort_OnGetStatus()
        {
            // Reports the input port status straight from the device object; this needs
            // CreateDetDevice to have run first.
            return this.GetDetDevice().GetInputPortStatus();
        }
        #endregion
    }
}
