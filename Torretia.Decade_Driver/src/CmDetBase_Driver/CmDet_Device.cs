using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Dionex.Chromeleon.Symbols;
using Dionex.Chromeleon.DDK;
using System.Text;
using Torretia.Torrerix.Base;
using Torretia.CmDetectorBase;
using System.Timers;
using System.Threading;


namespace Torretia.CmDetBase_Driver
{
    //
    // Main class that provides all the functionality required for DCMS, acquisition and DDK requests.
    //
    
    public class CmDet_Device
    {
        // Constants

        public const int m_ciPostConnectTimeOutMs = 3000; // If the device is not showing up within this timeout after downloading method the 
                                                          // computation system is treated as a no longer communicating device

        protected bool m_bDbgTraceOn;

        protected bool m_bAcqOn = false;
        protected bool m_bRunOn = false;

        public bool[] m_bChnAcqOn;
        public bool m_bPDAChnAcqOn;

        protected bool m_bManualRunOn = false;

        protected bool m_bHold = false;

        protected bool m_bRequestingStatus;

        protected bool m_bUnholdByRetentionZeroCrossed;

        protected CmCommunicationStatusBase m_CommunicationStatus;

        public int m_nDIState;

        protected IDDK m_DDK;
		protected IDevice m_CmDevice;

        public TMWLDetLatchList m_DetLatchList;

        protected System.Timers.Timer m_statusTimer;

        /// <summary>
        /// The program start time.
        /// </summary>
        protected DateTime m_ProgramStartTime;
        /// <summary>
        /// The method downloading time.
        /// </summary>
        protected DateTime m_MethodDownloadTime = DateTime.MinValue;

        /// <summary>
        /// The last refeesh status time.
        /// </summary>
        protected DateTime m_LastStatusRefreshTime = DateTime.MinValue;
        public DateTime m_LastStatusRefreshTimeEx = DateTime.MinValue;

        /// <summary>
        /// The last Autozero command time.
        /// </summary>
        public DateTime m_LastAZCommandTime = DateTime.MinValue;

        // The events of the program
        public List<PointDI> m_PrgEvents = new List<PointDI>();

        // The data rate which is optimal because there is the sampling rate
        // with which the data are really collected
        protected double m_dOptimalDataRate = 1.0; 

        /// <summary>
        /// The last send event time.
        /// </summary>
        private DateTime m_LastSentEventTime = DateTime.MinValue;

        /// <summary>
        /// The las time when the detector was powered up.
        /// </summary>
        private DateTime m_LastPowerUpDateTime = DateTime.MinValue;

        /// <summary>
        /// The last time when the start input was set.
        /// </summary>
        public DateTime m_LastStartInTime = DateTime.MinValue;

        /// <summary>
        /// The last time when the detector was connected.
        /// </summary>
        protected DateTime m_LastConnectDateTime = DateTime.MinValue;

        /// <summary>
        /// Is initialization required?
        /// </summary>
        protected bool m_bIni = true;

        /// <summary>
        /// Is configuration of the device validated?
        /// </summary>
        protected bool m_bConfigurationChecked = false;

        protected IDoubleProperty m_RateProperty;
        protected IDoubleProperty m_TConstProperty;

        protected IIntProperty m_ReadyProperty;
        protected IIntProperty[] m_Events;
        protected IIntProperty m_StateOfInput;

        protected bool m_bPostConnectProcessed = false;
        protected DateTime m_LastConnectTime = DateTime.MinValue;

        protected bool m_bRetentionZeroCrossed = false;

        protected double m_dPrgStartRetentionTimeMin = 0.0;

        protected double [] m_dChnAcqOnTimeMin;
        protected double [] m_dChnAcqOffTimeMin;

        protected double m_d3DChnAcqOnTimeMin;
        protected double m_d3DChnAcqOffTimeMin;

        protected TChangeEvent[] m_EvChangeEvents;


        protected IStruct m_GLPStruct;
        protected IStringProperty m_SerialNumber;
        protected IStringProperty m_FirmwareVersion;

        protected IStringProperty m_ManufacturingDate;
        protected IStringProperty m_LastServiceDate;
        protected IStringProperty m_LastServiceCode;
        protected IStringProperty m_BoardWorkingTime;

        public CmDet_Simulation m_Det_Simulation;

		// Some methods in the following will return errors if there is no current instrument configuration.
		// Valid configurations are obOfflineSimulation or obOnline if the module was found online.

        public CmDet_Device()
        {
            CmDebug.DebuggerLaunch();

            m_Events = null;

            m_PrgEvents = new List<PointDI>();

            m_DetLatchList = null;

            m_statusTimer = new System.Timers.Timer( 1000 );
            m_statusTimer.Elapsed += new System.Timers.ElapsedEventHandler( OnTimedEvent );

            m_bPostConnectProcessed = false;
            m_LastConnectTime = DateTime.MinValue;

            m_LastStatusRefreshTime = DateTime.MinValue; 

            m_ProgramStartTime = DateTime.MinValue;
            m_MethodDownloadTime = DateTime.MinValue;
            m_LastAZCommandTime = DateTime.MinValue;

            m_LastSentEventTime = DateTime.MinValue;

            m_bConfigurationChecked = false;

            m_LastConnectDateTime = DateTime.MinValue;

            m_LastPowerUpDateTime = DateTime.MinValue;

            m_LastStartInTime = DateTime.MinValue;

            m_bRetentionZeroCrossed = false;
            m_dPrgStartRetentionTimeMin = 0.0;

            m_dOptimalDataRate = 1.0; 
        }

        public virtual CmDet_Driver GetDetDriver()
        {
            return null;
        }
        /// <summary>
        /// Gets config information.
        /// </summary>
        public virtual CmDetConfigInfo GetConfigInfo()
        {
            return null;
        }
        public virtual void SetConfigInfo( CmDetConfigInfo CInfo )
        {
        }
        
        /// <summary>
        /// Gets status information.
        /// </summary>
        public virtual CmStatusInfoBase GetStatusInfo()
        {
            return null;
        }
        /// <summary>
        /// Gets method information.
        /// </summary>
        public virtual CmMethodInfoDetBase GetMethodInfo()
        {
            return null;
        }
        /// <summary>
        /// Init the controller
        /// </summary>
        public virtual void CreateController()
        {
        }
        /// <summary>
        /// Gets controller data.
        /// </summary>
        public virtual CmDet_Controller GetController()
        {
            return null;
        }
        /// <summary>
        /// Create and download method of this detector according timed program
        /// </summary>
        public virtual void CreateAndDownloadMethod( IProgramSteps ProgramSteps, 
                                                     double dRunTimeMin,
                                                     ref int iTriggerType )
        {
        }
        /// <summary>
        /// Create and download method of this detector according timed program
        /// if it contains "AcqOn" or "AcqOff" keywords only.
        /// This method is called when the run (acquisition) is started.
        /// </summary>
        public virtual void CreateAndDownloadMethodForAcqOnly( double dRunTimeMin,
                                                               ref int iTriggerType)
        {
        }
        /// <summary>
        /// Update event properties with defined data from the list.
        /// </summary>
        public virtual void UpdateEvents()
        {
        }
        /// <summary>
        /// Returns the list of DataRates.
        /// </summary>
        public virtual double[] GetDataRatesArr()
        {
            return null;
        }

        /// <summary>
        /// For driver: Gets min data rate.
        /// </summary>
        /// <returns>Minimum data rate.</returns>
        public virtual double GetMinDataRate()
        {
            return 1.0;
        }

        /// <summary>
        /// For driver: Gets max data rate.
        /// </summary>
        /// <returns>Maximum data rate.</returns>
        public virtual double GetMaxDataRate()
        {
            return 10.0;
        }

        /// <summary>
        /// Gets min time constant.
        /// </summary>
        /// <returns>Returns mimimum time constant.</returns>
        public virtual double GetMinTConst()
        {
            return 0.0;
        }

        /// <summary>
        /// Gets max time constant.
        /// </summary>
        /// <returns>Returns maximum time constant.</returns>
        public virtual double GetMaxTConst()
        {
            return 10.0;
        }
        /// <summary>
        /// For driver: Does it support scanning (PDA)?
        /// </summary>
        /// <returns>supports(true), not supports (false) scanning.</returns>
        public virtual bool SupportsScanning()
        {
            return false;
        }
        /// <summary>
        /// Gets time constants.
        /// </summary>
        /// <returns>Returns t constants.</returns>
        public virtual double[] GetTConstsArr()
        {
            return null;
        }
        /// <summary>
        /// For driver: Converts bytes (arrived from detector) to status info
        /// </summary>
        /// <param name="btArr">Array of bytes.</param>
        public virtual void DecodeStatusInfo( byte[] btArr )
        {
        }
        /// <summary>
        /// Checks output data rate.
        /// </summary>
        /// <param name="dDataRate">Data rate in Hz.</param>
        /// <param name="bSilent">Silent check.</param>
        /// <returns>valid(true)/not valid result (false).</returns>
        protected virtual bool ValidateDataRate( double dDataRate,
                                                 bool bSilent)
        {
            // Rates above 10 Hz are rejected only for RS-232. Other interfaces accept any rate
            // here.
            if( dDataRate > 10 &&
                GetConfigInfo().m_uiInterface == (UInt32)(eCmInterface.ciRS232) )
            {
                string strError = "Too high sampling rate for the current configuration. Only sampling rates of up to 10 Hz are allowed for the RS-232 communication interface.";
                if(!bSilent)
                {
                    AuditMessage( AuditLevel.Error, strError );
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks time constant.
        /// </summary>
        /// <param name="dTConst">Time constant in seconds.</param>
        /// <param name="bSilent">Silent check.</param>
        /// <returns>valid(true)/not valid result (false).</returns>
        protected virtual bool ValidateTConst( double dTConst,
                                                bool bSilent)
        {
            return false;
        }
        #region Virtual Methods

        /// <summary>
        /// For driver: Returns true if the Refresh GLP command is supported by the detector
        /// </summary>
        /// <returns>returns whether Refresh GLP command is supported by the detector</returns>
        protected virtual bool RefreshGLPCommandSupported()
        {
            return true;
        }
        /// <summary>
        /// For driver: Returns true if the power down and power commands are supported by the detector
        /// </summary>
        /// <returns>returns whether power down and power commands are supported by the detector</returns>
        protected virtual bool PowerCommandsSupported()
        {
            return true;
        }
        /// <summary>
        /// For driver: Returns true if the AZ command is supported by the detector
        /// </summary>
        /// <returns>returns whether AZ command is supported by the detector</returns>
        protected virtual bool AZCommandSupported()
        {
            return true;
        }
        /// <summary>
        /// For driver: Returns true if the Reset Error command is supported by the detector
        /// </summary>
        /// <returns>returns whether reset error command is supported by the detector</returns>
        protected virtual bool ResetErrorCommandSupported()
        {
            return true;
        }
        #endregion

        public virtual void CreateSimulationData()
        {
            if( m_Det_Simulation != null )
            {
                m_Det_Simulation.Create(GetDriverPath());
            }
        }
        /// <summary>
        /// Gets max of channels.
        /// </summary>
        /// <returns>returns max number of channels defined in driver.</returns>
        public int GetMaxOfChannels()
        {
            if( GetConfigInfo() != null )
            {
                return GetConfigInfo().m_Channels.Length;
            }
            return 0;
        }
        /// <summary>
        /// Gets channel acquisition on time.
        /// </summary>
        /// <param name="iChn">Channel index.</param>
        /// <returns>returns channel acquisition on time for iChn channel.</returns>
        public double GetChnAcqOnTimeMin( int iChn )
        {
            return m_dChnAcqOnTimeMin[iChn];
        }
        /// <summary>
        /// Gets 3d channel acquisition on time.
        /// </summary>
        /// <returns>returns 3d channel acquisition on time.</returns>
        public double Get3DChnAcqOnTimeMin()
        {
            return m_d3DChnAcqOnTimeMin;
        }
        /// <summary>
        /// Gets channel acquisition off time.
        /// </summary>
        /// <param name="iChn">Channel index.</param>
        /// <returns>returns channel acquisition off time for iChn channel.</returns>
        public double GetChnAcqOffTimeMin( int iChn )
        {
            return m_dChnAcqOffTimeMin[iChn];
        }
        /// <summary>
        /// Gets 3d channel acquisition off time.
        /// </summary>
        /// <returns>returns 3d channel acquisition off time.</returns>
        public double Get3DChnAcqOffTimeMin()
        {
            return m_d3DChnAcqOffTimeMin;
        }
        public virtual string GetDriverPath()
        {
            return null;
        }

        /// <summary>
        /// Mark device as ready.
        /// </summary>
        /// <param name="bReady">true/false.</param>
        public void SetReady( bool bReady )
        {
            CmLog.LOG( String.Format("[{0}] SetReady: {1}", GetConfigInfo().m_strName, bReady ? 1 : 0) );
            m_ReadyProperty.Update( bReady ? 1 : 0 );
        }
        /// <summary>
        /// Refresh detector status.
        /// </summary>
        public virtual void OnRefreshStatus()
        {
        }
        /// <summary>
		/// Check that configuration is valid. 
		/// </summary>
		/// <returns>Valid configuration (true), not valid (false).</returns>
        public virtual bool IsConfigurationValid()
        {
            return true;
        }
        /// <summary>
        /// Create device and return collected detector data.
        /// </summary>
        /// <param name="cmDDK">The DDK interface.</param>
        /// <param name="driver">The Driver.</param>
        /// <param name="name">The ID of the device created by the driver.</param>
        /// <param name="sTitle">The display name of the device created by the driver.</param>
        /// <returns> Device.</returns>
        public virtual IDevice OnCreate( IDDK cmDDK, 
                                         CmDet_Driver driver,
                                         string name,
                                         string sTitle )
        {
            m_DDK = cmDDK;
            m_CommunicationStatus = new CmCommunicationStatusBase();

            m_CmDevice = cmDDK.CreateDevice(name, sTitle);

            // The latch list is sized from the channel and event counts of the configuration, so
            // the configuration must be set before OnCreate.
            m_DetLatchList = new TMWLDetLatchList( GetMaxOfChannels(), GetConfigInfo().m_Events.Length );
            m_Det_Simulation = new CmDet_Simulation();
            if( GetConfigInfo().m_bDemoMode == false )
            {
                CreateController();
            }
            else
            {
                CreateSimulationData();
            }

            // Create properties

            // Create data rate property
            double dRateMin = 0.1;
            ITypeDouble rateType = cmDDK.CreateDouble(GetMinDataRate(), GetMaxDataRate(), 2);
            rateType.Unit = "Hz";

            // The rate property is created only when the driver supplies a list of rates.
            // Otherwise m_RateProperty stays null, which later code checks for.
            if( GetDataRatesArr() != null )
            {
                for( int i = 0; i < GetDataRatesArr().Length; i++ )
                {
                    // Entries of zero or less are skipped and do not become selectable rates.
                    if( GetDataRatesArr()[i] > 0 )
                    {
                        rateType.AddNamedValue( String.Empty, GetDataRatesArr()[i] );
                    }
                }

                //----------------------------------------
                m_RateProperty = m_CmDevice.CreateProperty( "Sampling_Rate",
                                                              "The data collection rate in Hz.", rateType );

                // Set initial data rate. Expected Acquisition('Ready') state (here - after ini)
                // should be set to "not ready" 
                // Acquisition state should show "Ready" only after "Prepare" state of the detector.

                m_dOptimalDataRate = CmMisc.GetOptimalDataRate( dRateMin, GetDataRatesArr() );

                m_RateProperty.OnSetProperty += new SetPropertyEventHandler( OnSetRateProperty );
                m_RateProperty.Update( m_dOptimalDataRate );
                //----------------------------------------
            }

            // Create ready property
            ITypeInt readyType = cmDDK.CreateInt(0, 1);
            readyType.AddNamedValue("NotReady", 0);
            readyType.AddNamedValue("Ready", 1);
            m_ReadyProperty = m_CmDevice.CreateStandardProperty(StandardPropertyID.Ready, readyType);
            // The device starts as not ready. Only the run logic may set Ready later.
            m_ReadyProperty.Update(0); // 0 - not Ready. Expected Acquisition('Ready') state 
                                       // (here - after ini) should be set to "not ready" 
                                       // Acquisition state should show "Ready" only after "Prepare" state of the detector.

            // Create digital event properties

            ITypeInt ttlType = m_DDK.CreateInt(0, 1);
            ttlType.AddNamedValue("Off", 0);
            ttlType.AddNamedValue("On", 1);

            ITypeInt dEventType = cmDDK.CreateInt(0, 1);
            dEventType.AddNamedValue("Off", 0);
            dEventType.AddNamedValue("On", 1);

            // Create Events
            m_EvChangeEvents = new TChangeEvent[GetConfigInfo().m_Events.Length];
            // Events disabled in the configuration get no property and no change tracker. Their
            // slots stay null, and m_Events must already be allocated to the full event count.
            for( int iEv = 0; iEv < GetConfigInfo().m_Events.Length; iEv++ )
            {
                if( GetConfigInfo().m_EventsUsed[iEv] == true )
                {
                    m_EvChangeEvents[iEv] = new TChangeEvent();

                    m_Events[iEv] = m_CmDevice.CreateProperty( GetConfigInfo().m_Events[iEv], "On/Off", dEventType );
                    m_Events[iEv].OnSetProperty += new SetPropertyEventHandler(OnEvent);
                    m_Events[iEv].Update(0); // 0 - Off
                }
            }
            // Create control inputs

            if( GetDetDriver().OffersInputPort )
            {
                m_StateOfInput = m_CmDevice.CreateProperty( "Input", "State of Input", ttlType );
            }

            // Create command properties
            if( AZCommandSupported() == true )
            {
                ICommand AZCmd = m_CmDevice.CreateCommand( "Autozero", "Causes the currently delivered detector signals to be interpreted as 0.");
                AZCmd.OnCommand += new CommandEventHandler(AZCommand_OnCommand);
            }
            if( ResetErrorCommandSupported() == true )
            {
                ICommand SRCmd = m_CmDevice.CreateCommand("Reset_Error", "Resets the current detector error.");
                SRCmd.OnCommand += new CommandEventHandler(OnCommand_ResetError);
            }
            if( PowerCommandsSupported() == true )
            {
                ICommand StandbyCmd = m_CmDevice.CreateCommand("Standby", "Causes the detector to be switched into the standby mode.");
                StandbyCmd.OnCommand += new CommandEventHandler(OnCommand_Standby);

                ICommand PowerUpCmd = m_CmDevice.CreateCommand("PowerUp", "Causes the detector to be powered up.");
                PowerUpCmd.OnCommand += new CommandEventHandler(OnCommand_PowerUp);
            }
			if( RefreshGLPCommandSupported() == true )
			{
				ICommand GLPInfoCmd = m_CmDevice.CreateCommand("RefreshGLP", "Reads the current GLP- and device information from the detector.");
				GLPInfoCmd.OnCommand += new CommandEventHandler(OnCommand_RefreshGLP);
			}
            CreatePropertiesEx();

            //Set DDK event handlers
            m_CmDevice.OnTransferPreflightToRun += new PreflightEventHandler(OnTransferPreflightToRun);
            m_CmDevice.OnPreflightBegin += new PreflightEventHandler(OnPfBegin);
            m_CmDevice.OnPreflightEnd += new PreflightEventHandler(OnPfEnd);
            m_CmDevice.OnPreflightLatch += new PreflightEventHandler(OnPfLatch);
            m_CmDevice.OnPreflightSync += new PreflightEventHandler(OnPfSync);
            m_CmDevice.OnPreflightBroadcast += new BroadcastEventHandler(OnPfBroadcast);
            m_CmDevice.OnBroadcast += new BroadcastEventHandler( OnBroadcast );
            
            m_CmDevice.OnLatch += new RuntimeEventHandler( OnLatch );
            m_CmDevice.OnSync += new RuntimeEventHandler( OnSync );
            
            return m_CmDevice;            
        }
        public virtual void CreatePropertiesEx()
        {
            // This properties are for internal configuration and monitoring purposes
            // and are not defined in driver specification.
            string strName = GetConfigInfo().m_strName;

            IStringProperty uDevType = m_CmDevice.CreateProperty("DeviceType",
            "The DeviceType property tells us which component we are talking to.", m_DDK.CreateString(20));
            uDevType.Update("Detector " + strName);

            // Create Time Constant
            ITypeDouble dTimeConstType = m_DDK.CreateDouble(GetMinTConst(), GetMaxTConst(), 2);
            dTimeConstType.Unit = "s";
            // GetTConstsArr must not return null here, unlike the rate list.
            for (int i = 0; i < GetTConstsArr().Length; i++)
            {
                dTimeConstType.AddNamedValue(String.Empty, GetTConstsArr()[i]);

            }
            m_TConstProperty = m_CmDevice.CreateProperty("Time_Constant",
            "The signal rise time in seconds.", dTimeConstType);

            // The initial time constant is chosen to match the optimal data rate, so the rate has
            // to be known first.
            double dTConstSec = CmMisc.GetOptimalTConst(m_dOptimalDataRate, GetTConstsArr());

            m_TConstProperty.OnSetProperty += new SetPropertyEventHandler(OnSetTConstProperty);
            m_TConstProperty.Update(dTConstSec);

            ITypeString strType = m_DDK.CreateString(50);

            // These properties are for GLP increase support, and they are to be 
            // read from nonvolatile memory of the detector

            m_GLPStruct = m_CmDevice.CreateStruct("InstrumentGLP", "The GLP information of the detector.");

            m_SerialNumber = m_CmDevice.CreateStandardProperty(StandardPropertyID.SerialNumber, strType);
            m_FirmwareVersion = m_CmDevice.CreateProperty("FirmwareVersion", "The firmware version of the detector.", strType);
            m_ManufacturingDate = m_GLPStruct.CreateProperty("ManufacturingDate", "Date of manufacturing of the detector.", strType);
            m_LastServiceDate = m_GLPStruct.CreateProperty("LastServiceDate", "Date of the last service of the detector.", strType);
            m_LastServiceCode = m_GLPStruct.CreateProperty("LastServiceCode", "Maintenance code of the last service of the detector.", strType);

            m_BoardWorkingTime = m_GLPStruct.CreateProperty("OperatingTime", "Total working time of the detector.", strType);
        }
        #region DDKEvents 
        #region Miscellanious
        /// <summary>
		/// Post audit message.
		/// </summary>
		/// <param name="auditLevel">Auditor level.</param>
		/// <param name="messageText">The message which will be sent to log.</param>
		public void AuditMessage(AuditLevel auditLevel, string messageText)
		{
			if(messageText != String.Empty)
			{
				m_CmDevice.AuditMessage(auditLevel, messageText);
			}
		}
		#endregion
		#region Commands
		#region AZ Command
		public virtual void AZCommand_OnCommand( CommandEventArgs args )
        {
            m_LastAZCommandTime = DateTime.Now;

            // An autozero within 2 s of a method download is not sent. The time of the request is
            // still recorded.
            if( MethodDownloadTimeIsOver(2000) == true )
            {
                CmCommandInfoBase CommandInfo = new CmCommandInfoBase((int)eCmCommands.eCmCmd_Autozero, 0);
                this.SendDCCommand(ref CommandInfo);
            }
        }
        #endregion
        public void OnCommand_Standby( CommandEventArgs args )
        {
            // Power commands are refused while a run is active. Reset_Error and Autozero have no
            // such guard.
            if( m_bRunOn == true )
            {
                AuditMessage( AuditLevel.Warning, "This operation is not available during a run.");
                return;
            }
            CmCommandInfoBase CommandInfo = new CmCommandInfoBase((int)eCmCommands.eCmCmd_Standby,0);
            SendDCCommand(ref CommandInfo);
        }
        public virtual void OnCommand_ResetError( CommandEventArgs args )
        {
            CmCommandInfoBase CommandInfo = new CmCommandInfoBase((int)eCmCommands.eCmCmd_ResetError,0);
            SendDCCommand(ref CommandInfo);
        }
        public void OnCommand_PowerUp( CommandEventArgs args )
        {
            if( m_bRunOn == true )
            {
                AuditMessage( AuditLevel.Warning, "This operation is not available during a run.");
                return;
            }
            CmCommandInfoBase CommandInfo = new CmCommandInfoBase( (int)eCmCommands.eCmCmd_PowerUp, 0);
            SendDCCommand(ref CommandInfo);
            // Resets the 40 s window in which communication failures are not counted.
            m_LastPowerUpDateTime = DateTime.Now;
        }
		/// <summary>
		/// Gets the Refresh GLP information and updates the detector properties.
		/// </summary>
		/// <param name="args">Event arguments.</param>
		public void OnCommand_RefreshGLP( CommandEventArgs args )
		{
			GetGLPInfo();
		}
		/// <summary>
		/// For driver: Decodes GLP information from reg data sent by detector.
		/// </summary>
		/// <param name="btGLPDataArray">bytes array.</param>
		protected virtual void DecodeGLPInfo( byte [] btGLPDataArray )
		{
            // The GLP block is read as six fields of 100 bytes each, in this order: serial number,
            // firmware, manufacturing date, last service date, last service code, operating time.
            // UTF-16 gives at most 50 characters per field. The array must hold at least 600
            // bytes.
            int iSegmentLength = 100;

            byte [] btGLPData = new byte[iSegmentLength];
            UnicodeEncoding UE = new UnicodeEncoding();

            int iGLPCount = 0;
            System.Buffer.BlockCopy( btGLPDataArray, (iGLPCount++) * iSegmentLength, btGLPData, 0, iSegmentLength );
            m_SerialNumber.Update( UE.GetString( btGLPData ) );

            System.Buffer.BlockCopy( btGLPDataArray, (iGLPCount++) * iSegmentLength, btGLPData, 0, iSegmentLength );
            m_FirmwareVersion.Update( UE.GetString( btGLPData ) );

            System.Buffer.BlockCopy( btGLPDataArray, (iGLPCount++) * iSegmentLength, btGLPData, 0, iSegmentLength );
            m_ManufacturingDate.Update( UE.GetString( btGLPData ) );

            System.Buffer.BlockCopy( btGLPDataArray, (iGLPCount++) * iSegmentLength, btGLPData, 0, iSegmentLength );
            m_LastServiceDate.Update( UE.GetString( btGLPData ) );

            System.Buffer.BlockCopy( btGLPDataArray, (iGLPCount++) * iSegmentLength, btGLPData, 0, iSegmentLength );
            m_LastServiceCode.Update( UE.GetString( btGLPData ) );

            System.Buffer.BlockCopy( btGLPDataArray, (iGLPCount++) * iSegmentLength, btGLPData, 0, iSegmentLength );
            m_BoardWorkingTime.Update( UE.GetString( btGLPData ) );

        }
        #endregion
        #region Set Properties
        private void OnSetTConstProperty( SetPropertyEventArgs args )
        {
            // During acquisition a change is refused, except within 2 s after the method download,
            // while the run is still applying its own settings.
            if( m_bAcqOn == true && MethodDownloadTimeIsOver(2000) == true )
            {
                AuditMessage( AuditLevel.Warning, "This operation is not available during data acquisition.");
                return;
            }
            SetDoublePropertyEventArgs doubleArgs = args as SetDoublePropertyEventArgs;
            m_TConstProperty.Update(doubleArgs.NewValue.Value);
        }
		/// <summary>
		/// Updates output data rate on specified data rate.
		/// </summary>
		/// <param name="args">Event arguments set.</param>
		private void OnSetRateProperty( SetPropertyEventArgs args )
        {
            if( m_bAcqOn == true && MethodDownloadTimeIsOver(2000) == true)
            {
                AuditMessage( AuditLevel.Warning, "This operation is not available during data acquisition.");
                return;
            }
            SetDoublePropertyEventArgs doubleArgs = args as SetDoublePropertyEventArgs;

            // The new rate is stored in the property first and then passed to the driver.
            m_RateProperty.Update(doubleArgs.NewValue.Value);
            GetDetDriver().OnSetDataRate(doubleArgs.NewValue.Value);
        }

        /// <summary>
        /// Updates the ready property with the new value.
        /// </summary>
        /// <param name="args">Set Property Event Args.</param>
        private void OnSetReadyProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;

            m_ReadyProperty.Update(intArgs.NewValue.Value);
        }
        private void OnEvent(SetPropertyEventArgs args)
        {
            int iEv = -1;
            for (int i = 0; i < GetConfigInfo().m_Events.Length; i++)
            {
                if (args.Property == m_Events[i])
                {
                    iEv = i;
                    break;
                }
            }
            // A property not found among the event properties is ignored.
            if( iEv < 0 )
                return;

            // Marks the event as changed before its new state is queued for the next sync.
            m_EvChangeEvents[iEv].Set();
            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;

            int iEvStatus = intArgs.NewValue.Value; // Can be 0 or 1
            // Packs the event index into the high 16 bits and its state (0 or 1) into the low
            // bits. Event 2 switched on gives (2 << 16) + 1 = 131073.
            int data = (iEv << 16) + iEvStatus;
            m_DetLatchList.AddCommand(eCmCommand.eSetEvent, data);
        }
        #endregion
        #region Run-related events
        /// <summary>
        /// Updates the method.
        /// </summary>
        public virtual void CreateMethodFromCurrentSettings()
        {
            // Keep runtime relatively long for manual runs
            GetMethodInfo().m_dRunTimeMin = 1000.0;
            if (m_RateProperty != null && m_RateProperty.Value != null)
            {
                GetMethodInfo().m_dDataRateHz = m_RateProperty.Value.Value;
            }

            if (m_TConstProperty != null && m_TConstProperty.Value != null)
            {
                GetMethodInfo().m_dTimeConst = m_TConstProperty.Value.Value;
            }
        }
        /// <summary>
        /// Stops a manual run when acquisition is off on all channels.
        /// </summary>
        public void ProcessAcqOff()
        {
            if (m_bManualRunOn == false)
                return;

            // The flag is true while any channel or the PDA is still acquiring.
            // The manual run is stopped only when all of them are off.
            bool bAnyAcqOn = false;
            // If at least one channel is used the run is not stopped by acquisition off
            for (int i = 0; i < m_bChnAcqOn.Length; i++)
            {
                if (m_bChnAcqOn[i] == true)
                {
                    bAnyAcqOn = true;
                }
            }
            if (m_bPDAChnAcqOn)
            {
                bAnyAcqOn = true;
            }

            if (bAnyAcqOn == false)
            {
                AbortRun();

                m_bAcqOn = false;
                m_bManualRunOn = false;

                SetReady(false);
            }
        }

        /// <summary>
        /// Direct command was in program. Possibilities:
        /// (1) immediate (2) timed (3) event (4) non-edited.
        /// </summary>
        /// <param name="ProgramSteps"> .</param>
        public virtual void ProcessDCCommand(IProgramSteps ProgramSteps)
        {
            // Can be implemented in driver
        }
        /// <summary>
		/// Read parameter values and commands for start acquisition. Also (1) Start acquisition (2) complete holdup time (minus preflight cost time).
		/// </summary>
		/// <param name="args">Event arguments.</param>
		protected virtual void OnTransferPreflightToRun(PreflightEventArgs args)
        {
            if (m_bDbgTraceOn == true)
            {
                AuditMessage(AuditLevel.Information, "OnTransferPreflightToRun--->");
            }
            try
            {
                    bool bIniSequence = false;

                    // IsSample is true for both timed and manual sample runs. IsManual tells the
                    // two apart.
                    bool bAnyTimedOrManualRun = args.RunContext.IsSample;
                    bool bManualRun = args.RunContext.IsManual; 

                    IProgramSteps ProgramSteps = args.RunContext.ProgramSteps;

                    int iTriggerType = 0;

                    bool bAnyAcqOn = false;
                    bool bAnyAcqOff = false;

                    // AcqOn/AcqOff is scanned only when no run is active. During a run
                    // bAnyAcqOn stays false, so only a timed or manual run can start
                    // acquisition.
                    if (!m_bRunOn)
                    {
                        bool[] bIsChnAcqOns = new bool[GetMaxOfChannels()];
                        bool[] bIsChnAcqOffs = new bool[GetMaxOfChannels()];
                        for (int i = 0; i < GetMaxOfChannels(); i++)
                        {
                            bIsChnAcqOns[i] = false;
                            bIsChnAcqOffs[i] = false;
                        }
                        bool bIs3DAcqOn = false;
                        bool bIs3DAcqOff = false;

                        CheckAcqOnOff(ProgramSteps, ref bAnyAcqOn, ref bAnyAcqOff, bIsChnAcqOns, bIsChnAcqOffs, ref bIs3DAcqOn, ref bIs3DAcqOff);

                    }
                    m_bManualRunOn = bManualRun;
                    // Prepare event for timed or for manual run or if Autozero and then run acquisition were called after wavelength setting.
                    if (bAnyTimedOrManualRun || (bAnyAcqOn && !m_bAcqOn))
                    {
                        m_bAcqOn = true;
                        // If sequence ini needed and something is programmed it should be run
                        bIniSequence = false;

                        // Validate whether program does not contain anything inappropriate
                        if (!bAnyAcqOn)
                        {
                            // An invalid program turns acquisition and run off again and downloads
                            // nothing.
                            if (ValidateProgramLists(ProgramSteps, ref bIniSequence, GetConfigInfo().IsPDADetector(), false) == false)
                            {
                                m_bAcqOn = false;
                                m_bRunOn = false;
                                return;
                            }

                            // bIniSequence is set only when the program contains a command for
                            // this detector or its channels. A program without any does not
                            // download a method.
                            if (bIniSequence == false)
                            {
                                return;
                            }
                        }
                        CreateMethodFromCurrentSettings();

                        // Get information relatively to the detector's acqon and acqoff commands. 
                        GetAcqOnOffTime(ProgramSteps, ref m_dPrgStartRetentionTimeMin,
                                        ref m_d3DChnAcqOnTimeMin, ref m_dChnAcqOnTimeMin,
                                        ref m_d3DChnAcqOffTimeMin, ref m_dChnAcqOffTimeMin);
                        // A program whose first step lies before retention 0 starts with the zero
                        // crossing still pending.
                        m_bRetentionZeroCrossed = true;
                        if (m_dPrgStartRetentionTimeMin < 0)
                        {
                            m_bRetentionZeroCrossed = false;
                        }
                        SetReady(false);

                        CmLog.LOG("SetReady(false)");

                        // Define whether hold should be removed when retention 0.0 min.
                        m_bUnholdByRetentionZeroCrossed = false;

                        // A program time of zero or less is downloaded with a run time of 1000
                        // min.
                        double dRunTimeMin = (args.RunContext.ProgramTime.Minutes > 0.0) ? args.RunContext.ProgramTime.Minutes : 1000.0;
                        if (IsAcqOnOnly(ProgramSteps))
                        {
                            CreateAndDownloadMethodForAcqOnly(dRunTimeMin, ref iTriggerType);
                        }
                        else
                        {
                            CreateAndDownloadMethod(ProgramSteps, dRunTimeMin, ref iTriggerType);
                        }

                        m_MethodDownloadTime = DateTime.Now;

                        // Handle the creation and maintaining of the timers responsible for data acquisition.
                        GetDetDriver().CreateDataAcqTimers();
                        // The hold is released right after the download only when the program
                        // starts exactly at retention 0 and the trigger type is not 2.
                        if (iTriggerType != 2 &&
                            0.0 == m_dPrgStartRetentionTimeMin)
                        {
                            Hold(false);
                        }
                    }
                    else
                    {
                        // Handle possible direct control command
                        ProcessDCCommand(ProgramSteps);
                    }
            }
            catch (Exception ex)
            {
                AuditMessage(AuditLevel.Error, ex.Message);
            }
            // Trace steps
            TraceSteps(args.RunContext.ProgramSteps);
            if (m_bDbgTraceOn == true)
            {
                AuditMessage(AuditLevel.Information, "OnTransferPreflightToRun---<");
            }
        }
        /// <summary>
        /// Begin Router.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        private void OnPfBegin(PreflightEventArgs args)
        {
            if (m_bDbgTraceOn == true)
            {
                m_CmDevice.AuditMessage(AuditLevel.Information, "OnPreflightBegin handler OnPfBegin--->");
            }

            if (m_bDbgTraceOn == true)
            {
                m_CmDevice.AuditMessage(AuditLevel.Information, "OnPreflightBegin handler OnPfBegin---<");
            }
        }
		/// <summary>
		/// End Router.
		/// </summary>
		/// <param name="args">Event arguments.</param>
		private void OnPfEnd(PreflightEventArgs args)
        {
            if (m_bDbgTraceOn == true)
            {
                m_CmDevice.AuditMessage(AuditLevel.Information, "OnPreflightEnd handler OnPfEnd -->");
            }

            IProgramSteps ProgramSteps = args.RunContext.ProgramSteps;

            // Get sample or non-edit programs only
            if (args.RunContext.IsManual)
            {
                bool bTimedEvent = (args.RunContext.ProgramTime.Minutes > 0.0);

                // Analyse the program and collect acquisition off-on information
                bool bIniReqd;
                if (bTimedEvent)
                {
                    bIniReqd = false;
                    // In a manual run with a timed program, a failed check is reported only when
                    // the program addresses this detector.
                    if (ValidateProgramLists(ProgramSteps, ref bIniReqd,
                                                                      GetConfigInfo().IsPDADetector(),
                                                                      true) == false)
                    {
                        if (bIniReqd)
                        {
                            AuditMessage(AuditLevel.Error, "Using timed programs is not allowed.");
                            return;
                        }
                    }
                }

                bool bAnyAcqOn = false;
                bool bAnyAcqOff = false;

                bool bIs3DAcqOn = false;
                bool bIs3DAcqOff = false;

                bool[] bIsChnAcqOns = new bool[GetMaxOfChannels()];
                bool[] bIsChnAcqOffs = new bool[GetMaxOfChannels()];
                for (int i = 0; i < GetMaxOfChannels(); i++)
                {
                    bIsChnAcqOns[i] = false;
                    bIsChnAcqOffs[i] = false;
                }

                CheckAcqOnOff(ProgramSteps, ref bAnyAcqOn, ref bAnyAcqOff, bIsChnAcqOns, bIsChnAcqOffs, ref bIs3DAcqOn, ref bIs3DAcqOff);

                // In a manual run that is already acquiring, any further AcqOn is refused.
                if (m_bAcqOn)
                {
                    if (bAnyAcqOn || bIs3DAcqOn)
                    {
                        AuditMessage(AuditLevel.Error, "Acquisition is already running.");
                        return;
                    }
                }
            }
            else
                //
                // This part of code is implemented to perform semantic checking of the program,
                // reporting about inappropriate settings.
                //
                if (args.RunContext.IsSemanticCheck && args.RunContext.ProgramTime.Minutes > 0.0)
                {
                    // Analyse the program and collect acquisition off-on information
                    bool bIniReqd = false;
                    ValidateProgramLists(ProgramSteps, ref bIniReqd,
                                                       GetConfigInfo().IsPDADetector(),
                                                       false);
                }
            if (m_bDbgTraceOn == true)
            {
                m_CmDevice.AuditMessage(AuditLevel.Information, "OnPreflightEnd handler OnPfEnd --<");
            }
        }
        /// <summary>
        /// Latch Router.
        /// </summary>
        /// <param name="args">Event arguements.</param>
        private void OnPfLatch(PreflightEventArgs args)
        {
            if (m_bDbgTraceOn == true)
            {
                m_CmDevice.AuditMessage(AuditLevel.Information, "OnPreflightLatch handler OnPfLatch--->");
            }

            if (m_bDbgTraceOn == true)
            {
                m_CmDevice.AuditMessage(AuditLevel.Information, "OnPreflightLatch handler OnPfLatch---<");
            }
        }
		/// <summary>
		/// Sync Router.
		/// </summary>
		/// <param name="args">Event arguments.</param>
		private void OnPfSync(PreflightEventArgs args)
        {
            if (m_bDbgTraceOn == true)
            {
                m_CmDevice.AuditMessage(AuditLevel.Information, "OnPreflightSync handler OnPfSync--->");
            }

            if (m_bDbgTraceOn == true)
            {
                m_CmDevice.AuditMessage(AuditLevel.Information, "OnPreflightSync handler OnPfSync---<");
            }
        }
		/// <summary>
		/// Broadcast Router.
		/// </summary>
		/// <param name="args">Event arguments.</param>
		private void OnPfBroadcast(BroadcastEventArgs args)
        {
            if (CmLog.m_bPDA1BroadcastTraceOn == true || CmLog.m_bMW1BroadcastTraceOn == true)
            {
                m_CmDevice.AuditMessage(AuditLevel.Information, "OnPreflightBroadcast handler OnPfBroadcast(" + args.Broadcast.ToString() + ")");
            }
        }
		/// <summary>
		/// Latch Router.
		/// </summary>
		/// <param name="args">Event arguments.</param>
		protected virtual void OnLatch( RuntimeEventArgs args )
        {
            // Drops commands queued before this latch, so OnSync only acts on what arrived between
            // latch and sync.
            m_DetLatchList.Clear();
        }
        /// <summary>
        /// Processes a latched wavelength change.
        /// </summary>
        protected virtual void OnSync_ProcessWL()
        {
        }
        /// <summary>
        /// Sync Router.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        protected virtual void OnSync(RuntimeEventArgs args)
        {
            m_DetLatchList.ProcessList();
            // Runs the commands queued since the last latch in list order, so a hold queued before
            // an unhold in the same cycle ends unheld. The list is cleared afterwards so no
            // command runs twice.
            for( int key = 0; key < m_DetLatchList.CommandsCount; key++ )
            {
                Point latchedCmd = m_DetLatchList.GetAt( key );
                switch( (eCmCommand)latchedCmd.X )
                    {
                        case eCmCommand.eHold:
                            Hold(true);
                            break;
                        case eCmCommand.eContinue:
                            Hold(false);
                            break;
                        case eCmCommand.eSetWL:
                            OnSync_ProcessWL();
                            break;
                        case eCmCommand.eSetEvent:
                            SetDOuts(m_DetLatchList.m_btEvents);
                            break;
                        // The zero-crossing broadcast only queues this entry. The hold is released
                        // here, at sync time, and only when m_bUnholdByRetentionZeroCrossed was
                        // set for the current run.
                        case eCmCommand.eRetentionZeroCrossed: // Process retention zero-crossed (raise) in OnSync
                            // Retention zero-crossing check should be performed here only
                            // because program retention has a delay
                            if (m_bUnholdByRetentionZeroCrossed == true)
                            {
                                Hold(false);
                            }
                            break;
                        default:
                            break;
                    }
            }
            m_DetLatchList.Clear();
        }
        public bool IsRetentionZeroCrossed(IProgramSteps ProgramSteps)
        {
            if (ProgramSteps.Count < 2)
            {
                return false;
            }
            // True only when the program has at least two steps and runs from a negative retention
            // of its first step to a positive retention of its last step.
            if ((ProgramSteps[0].Retention.Minutes < 0.0) &&
                (ProgramSteps[(ProgramSteps.Count - 1)].Retention.Minutes > 0.0))
            {
                return true;
            }
            return false;
        }
        protected virtual void OnBroadcast(BroadcastEventArgs args)
        {
            if (CmLog.m_bPDA1BroadcastTraceOn == true || CmLog.m_bMW1BroadcastTraceOn == true)
            {
                m_CmDevice.AuditMessage(AuditLevel.Information, "OnBroadcast(" + args.Broadcast.ToString() + ")");
            }
            CmLog.LOG(String.Format("[{0}] OnBroadcast({1})", GetConfigInfo().m_strName, args.Broadcast.ToString()));
            switch (args.Broadcast)
            {
                case Broadcast.RunStart:
                    {
                        // Only the run flag changes here. Acquisition is started by the preflight
                        // transfer.
                        m_bRunOn = true;
                        return;
                    }
                case Broadcast.EventStart:
                    {
                        m_ProgramStartTime = DateTime.Now;
                        return;
                    }
                case Broadcast.RunStop:
                case Broadcast.Shutdown:
                    {
                        m_bRunOn = false;
                        m_bAcqOn = false;
                        m_bManualRunOn = false;

                        // Destroy timers when run was stopped because on this stage there is no more need to collect data -
                        //   it was done by run stop or there was an error during run. when "run" state was restored (via T0),
                        //   these timers should be re-created
                        GetDetDriver().DestroyDataAcqTimers();
                        SetReady(false);
                        string strError = "";
                        int iErr = 0;
                        try
                        {
                            if (GetController() != null &&
                                GetController().AbortRun(ref iErr, ref strError) == 0)
                            {
                                AuditMessage(AuditLevel.Information, strError);
                            }
                        }
                        catch (Exception ex)
                        {
                            AuditMessage(AuditLevel.Error, ex.Message);
                        }
                        break;
                    }
                case Broadcast.MethodOff:
                case Broadcast.HoldOn:
                    {
                        // Hold changes are only queued here and take effect at the next sync,
                        // together with other latched commands.
                        this.m_DetLatchList.AddCommand(eCmCommand.eHold, 0);
                        break;
                    }
                case Broadcast.MethodOn:
                case Broadcast.HoldOff:
                    {
                        this.m_DetLatchList.AddCommand(eCmCommand.eContinue, 0);
                        break;
                    }
                case Broadcast.ManualRunStart:
                    {
                        this.m_DetLatchList.AddCommand( eCmCommand.eHold, 0 );
                        break;
                    }
                case Broadcast.BalComplete:
                case Broadcast.ManualRunStop:
                case Broadcast.BalxComplete:
                case Broadcast.AzComplete:
                case Broadcast.Block50Start:
                case Broadcast.LynxTestUnitPowerStop:
                {
                     break;
                }
              
               case Broadcast.RetentionZeroCrossed:
                {
                    // The flag is set now, but the unhold is deferred to OnSync.
                    m_bRetentionZeroCrossed = true;

                    // Process retention zero-crossed (raise) in OnSync
                    // Retention zero-crossing check should be performed in OnSync only
                    // because program retention has a delay
                    this.m_DetLatchList.AddCommand(eCmCommand.eRetentionZeroCrossed, 0);
                    break;
                }
                default:
                    {
                    break;
                    }
            }
        }
        #endregion

        #endregion
        /// <summary>
        /// Config Info.
        /// </summary>
        public CmDetConfigInfo ConfigInfo
        {
            get
            {
                return GetConfigInfo();
            }
            set
            {
                SetConfigInfo(value);
            }
        }

        /// <summary>
        /// The DDK device.
        /// </summary>
        public IDevice CmDevice
        {
            get
            {
                return m_CmDevice;
            }
        }

        public bool IsRunning()
        {
            return m_bRunOn;
        }
        public bool IsManualRunning()
        {
            return m_bManualRunOn;
        }
        public bool IsAcqRunning()
        {
            return m_bAcqOn;
        }
        public bool IsInHold()
        {
            return m_bHold;
        }

        /// <summary>
        /// Checks whether the given time has passed since the method was downloaded.
        /// </summary>
        /// <param name="iTimeOutMs">Time in milliseconds.</param>
        /// <returns>true if the time is over, otherwise false.</returns>
        public bool MethodDownloadTimeIsOver( int iTimeOutMs )
        {
            TimeSpan ts = DateTime.Now - m_MethodDownloadTime;
            // With m_MethodDownloadTime still at MinValue, every timeout counts as passed.
            return ts.TotalMilliseconds > iTimeOutMs;
        }

        #region Connection
        /// <summary>
        /// Connects the controller and starts status polling.
        /// </summary>
        internal virtual void OnConnect()
        {
            m_LastConnectDateTime = DateTime.Now;
            m_bConfigurationChecked = false;
            m_CommunicationStatus.Reset();

            string strError = "";
            int iErr = 0;
            if( GetController() != null )
            {
                // A controller that is not alive is rebuilt and receives the configuration before
                // the connect call.
                if( !GetController().IsAlive() )
                {
                    CreateController();
                    SetConfigSettings();
                    GetController().SetAlive(true);
                }
                // A return value of 0 means failure and strError holds the reason. Any other value
                // means connected, and post-connect handling is reset.
                if( GetController().Connect(ref iErr, ref strError) == 0 )
                {
                    AuditMessage( AuditLevel.Warning, strError );
                }
                else
                {
                    m_bPostConnectProcessed = false;
                }
                m_LastConnectTime = DateTime.Now;
            }
            if( m_TConstProperty != null )
            {
                m_TConstProperty.Update( GetMethodInfo().m_dTimeConst );
            }
            if( m_RateProperty != null )
            {
                m_RateProperty.Update( GetMethodInfo().m_dDataRateHz );
            }
            // Status polling starts only after the properties hold the method values.
            m_statusTimer.Enabled = true;
        }
        /// <summary>
        /// Stops status polling and disconnects the controller.
        /// </summary>
        internal void OnDisconnect()
        {
            // Polling stops before disconnecting, so no status request runs against a controller
            // that is going away.
            m_statusTimer.Enabled = false;

            string strError = "";
            int iErr = 0;
            if( GetController() != null &&
                GetController().Disconnect(ref iErr, ref strError) == 0 )
            {
                AuditMessage( AuditLevel.Warning, strError );
            }
        }
        /// <summary>
        /// Sends the configuration to the controller.
        /// </summary>
        public void SetConfigSettings()
        {
            byte[] btConfig = new byte[1];
            int iLength = 0;
            // PutToByteArray returns the real length. The buffer may be larger, so only
            // iConfigLength bytes are copied and sent.
            int iConfigLength = GetConfigInfo().PutToByteArray(ref btConfig, ref iLength);

            byte[] btConfigData = new byte[iConfigLength];
            System.Buffer.BlockCopy( btConfig, 0, btConfigData, 0, iConfigLength );

            string strError = "";
            object varConfig = new VariantWrapper( btConfigData );
            // The configuration is not sent while communication is off. It is not queued for a
            // later send.
            if( GetController() != null &&
                m_CommunicationStatus.CommunicationOn &&
                GetController().SetConfigSettings(ref varConfig, ref strError) == 0 )
            {
                AuditMessage( AuditLevel.Warning, strError );
            }
        }
        public void ReleaseController()
        {
            if( GetController() != null )
            {
                GetController().CntlRelease();
            }
        }
        /// <summary>
        /// Reads the GLP information from the detector.
        /// </summary>
        /// <returns>true on success, otherwise false.</returns>
        public bool GetGLPInfo()
        {
            byte[] btGLPData = null;
            try
            {
                CmCommandInfoBase CommandInfo = new CmCommandInfoBase((int)eCmCommands.eCmCmd_GetGLP, 0);
                if( !SendRequest(ref CommandInfo, ref btGLPData) )
                {
                    return false;
                }
                if( btGLPData != null )
                {
                    DecodeGLPInfo( btGLPData );
                }
                return true;
            }
            catch( Exception ex )
            {
                Debugger.Log( 0, Debugger.DefaultCategory, ex.Message );
            }
            return false;
        }
        /// <summary>
        /// For driver: Reads the settings of the online device.
        /// </summary>
        public virtual bool GetOnlineDeviceSettings()
        {
            return true;
        }
        /// <summary>
        /// For driver: Sets the initial conditions of the device.
        /// </summary>
        protected virtual void SetInitialConditions()
        {
            CmCommandInfoBase CommandInfo = new CmCommandInfoBase((int)eCmCommands.eCmCmd_Autozero, 0);
            SendDCCommand(ref CommandInfo);
        }
        /// <summary>
        /// Validates the configuration of the connected detector.
        /// </summary>
        /// <returns>true if the configuration is valid or cannot be checked, otherwise false.</returns>
        public bool CheckConfiguration()
        {
            if( GetController() == null )
            {
                return true;
            }
            TimeSpan ts = DateTime.Now - m_LastConnectDateTime;
            // Once checked, this returns true at once. If 40 s pass after connecting without a
            // successful check, it warns a single time, asks the timer to disconnect, and returns
            // false.
            if( m_bConfigurationChecked || ts.TotalMilliseconds > 40000 )
            {
                bool bResult = true;
                if( !m_bConfigurationChecked )
                {
                    m_bConfigurationChecked = true;
                    AuditMessage( AuditLevel.Warning, "Configuration of the connected detector cannot be validated.\nIf reconnecting fails make sure that the configured interface is available and not blocked by another program." );
                    m_CommunicationStatus.ToBeDisconnected = true;
                    bResult = false;
                }
                m_bConfigurationChecked = true;
                return bResult;
            }
            // The check waits until the decoded status reports communication on. It is retried on
            // each status refresh until then.
            if( GetStatusInfo().m_iCommunicationOn == 0 )
            {
                return false;
            }
            GetOnlineDeviceSettings();
            if( !IsConfigurationValid() )
            {
                return false;
            }
            m_bConfigurationChecked = true;
            // The initial conditions and the GLP read run only once per connection, right after
            // the configuration is validated.
            SetInitialConditions();
            GetGLPInfo();
            return true;
        }
        #endregion

        #region Virtual Methods for updating the properties by name
        public virtual void UpdatePropertiesEx()
        {
            // This method is to be overriden in driver.
        }
        #endregion

        #region Status Update
        private bool g_bIn = false;

        /// <summary>
        /// Simulates the lamp status when no controller is present.
        /// </summary>
        protected virtual void SimulateStatus()
        {
            CmDetStatusInfo StatusInfo = (CmDetStatusInfo)GetStatusInfo();
            StatusInfo.m_bD2LampOn = 1;
            StatusInfo.m_bHALLampOn = 1;
        }
        /// <summary>
        /// Requests the current status from the controller.
        /// </summary>
        /// <returns>true if the status was received, otherwise false.</returns>
        private bool RefreshStatus()
        {
            if( GetController() == null )
            {
                SimulateStatus();
                return true;
            }
            m_LastStatusRefreshTimeEx = DateTime.Now;

            string strError = "";
            int iErr = 0;
            int iLength = 0;
            byte[] btStatus = new byte[1];
            try
            {
                GetStatusInfo().PutToByteArray(ref btStatus, ref iLength);
                object varStatus = new VariantWrapper( btStatus );
                int iResult = GetController().GetDeviceStatus(ref varStatus, ref iErr, ref strError);
                if( iResult != 0 )
                {
                    byte[] btResult = (byte[])varStatus;
                    DecodeStatusInfo( btResult );
                    CheckConfiguration();

                    // Failures seen within 40 s of a power-up or a connect are not counted, so a
                    // module that is still starting is not reported as broken.
                    if( (DateTime.Now - m_LastPowerUpDateTime).TotalMilliseconds < 40000 )
                    {
                        m_CommunicationStatus.Failures = 0;
                    }
                    if( (DateTime.Now - m_LastConnectDateTime).TotalMilliseconds < 40000 )
                    {
                        m_CommunicationStatus.Failures = 0;
                    }
                    // Failed() receives the communication state decoded from this reply and
                    // returns true when the communication counts as broken.
                    if( m_CommunicationStatus.Failed( GetStatusInfo().CommunicationStateOn() ) )
                    {
                        AuditMessage( AuditLevel.Warning, "Communication is broken." );
                    }
                    m_bRequestingStatus = false;
                    return true;
                }
                // The controller returned no status, which counts as one failure.
                m_CommunicationStatus.Failed(false);
            }
            catch( Exception ex )
            {
                CmLog.LOG( String.Format("RefreshStatus caught an Exception: {0}", ex.Message) );
                AuditMessage( AuditLevel.Error, ex.Message );
            }
            m_bRequestingStatus = false;
            return false;
        }

        /// <summary>
        /// Raise time out.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="args">Args.</param>
        private void OnTimedEvent( object source, ElapsedEventArgs args )
        {
            // The timer fires on a pool thread every second. A tick that starts while the previous
            // one is still running returns at once, so status requests never overlap. Every exit
            // path must reset g_bIn, or polling stops for good.
            if( g_bIn == true )
                return;

            g_bIn = true;

            if( m_bIni == true )
            {
                m_bIni = false;
            }

            m_LastStatusRefreshTime = DateTime.Now;

            // A disconnect requested by CheckConfiguration is carried out on the next tick, and
            // that tick skips the status request.
            if( m_CommunicationStatus.ToBeDisconnected == true )
            {
                m_CommunicationStatus.ToBeDisconnected = false;
                GetDetDriver().Disconnect();
                m_DDK.Disconnect();
                g_bIn = false;
                return;
            }

            if( RefreshStatus() == true )
            {
                UpdatePropertiesEx();

                UpdateEvents();

                GetDetDriver().OnRefreshStatus();
                
                OnRefreshStatus();
            }
            // Without a controller the device is simulated, and it reports Ready 5 s after the
            // method download of a running run.
            if( GetController() == null )
            {
                if (m_bRunOn == true)
                { 
                    if( m_ReadyProperty.Value.Value == 0 && MethodDownloadTimeIsOver(5000) == true)
                    {
                        SetReady(true);
                    }
                }
            }

            g_bIn = false;
        }
        #endregion

        #region Low-level functions
        #region Send Commands
        /// <summary>
        /// Sends a direct control command to the controller.
        /// </summary>
        /// <param name="CommandInfo">Command information.</param>
        /// <returns>false if the command failed, otherwise true.</returns>
        public bool SendDCCommand( ref CmCommandInfoBase CommandInfo )
        {
            string strError = "";
            int iErr = 0;
            int iLength = 0;
            byte[] btCommand = new byte[1];
            try
            {
                CommandInfo.PutToByteArray(ref btCommand, ref iLength);
                object varCommand = new VariantWrapper( btCommand );
                // When there is no controller or communication is off, nothing is sent, yet true
                // is returned, so simulated mode accepts every command.
                if( GetController() != null &&
                    m_CommunicationStatus.CommunicationOn &&
                    GetController().DoDirectControl(ref varCommand, ref iErr, ref strError) == 0 )
                {
                    AuditMessage( AuditLevel.Error, strError );
                    return false;
                }
            }
            catch( Exception ex )
            {
                AuditMessage( AuditLevel.Error, ex.Message );
                return false;
            }
            return true;
        }
        public bool SendRequest( ref CmCommandInfoBase CommandInfo )
        {
            byte[] btOutArray = new byte[1];
            return SendRequest(ref CommandInfo, ref btOutArray);
        }
        /// <summary>
        /// Sends a request to the controller and reads back the response.
        /// </summary>
        /// <param name="CommandInfo">Command information.</param>
        /// <param name="btOutArray">Response bytes.</param>
        /// <returns>false if the request failed, otherwise true.</returns>
        public bool SendRequest( ref CmCommandInfoBase CommandInfo, ref byte[] btOutArray )
        {
            string strError = "";
            int iErr = 0;
            int iLength = 0;
            byte[] btCommand = new byte[1];
            try
            {
                CommandInfo.PutToByteArray(ref btCommand, ref iLength);
                object varCommand = new VariantWrapper( btCommand );
                object varResponse = new VariantWrapper( btOutArray );
                // Without a controller or communication, btOutArray keeps the value passed in and
                // true is returned. GetGLPInfo relies on this, and a null buffer skips decoding.
                if( GetController() != null && m_CommunicationStatus.CommunicationOn )
                {
                    if( GetController().DoRequestResponse(ref varCommand, ref varResponse, ref iErr, ref strError) == 0 )
                    {
                        AuditMessage( AuditLevel.Error, strError );
                        return false;
                    }
                    // The controller may return a buffer of a different size, so the caller's
                    // array is replaced, not filled.
                    btOutArray = (byte[])varResponse;
                }
            }
            catch( Exception ex )
            {
                AuditMessage( AuditLevel.Error, ex.Message );
                return false;
            }
            return true;
        }
        /// <summary>
        /// Aborts the current run of the controller.
        /// </summary>
        /// <returns>true if the run was aborted, otherwise false.</returns>
        private bool AbortRun()
        {
            string strError = "";
            int iErr = 0;
            try
            {
                if( GetController() != null && m_CommunicationStatus.CommunicationOn )
                {
                    // The controller returns 0 on failure. That is logged at information level
                    // only and reported as false.
                    if( GetController().AbortRun(ref iErr, ref strError) == 0 )
                    {
                        AuditMessage( AuditLevel.Information, strError );
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            catch( Exception ex )
            {
                AuditMessage( AuditLevel.Error, ex.Message );
            }
            return false;
        }
        /// <summary>
        /// Reads the chromatogram data points of a channel.
        /// </summary>
        /// <param name="iTraceNumber">Trace number: the 1-based channel number.</param>
        /// <param name="iDataPoints">Number of data points.</param>
        /// <param name="piDataArray">Data points.</param>
        /// <returns>true if data were read, otherwise false.</returns>
        public bool GetChromTraceData( int iTraceNumber, ref int iDataPoints, ref int[] piDataArray )
        {
            if( GetController() == null )
            {
                return false;
            }
            int[] iData = null;
            object varData = new VariantWrapper( iData );
            int iResult = GetController().GetChromTraceData(iTraceNumber, ref iDataPoints, ref varData);
            if( iResult != 0 )
            {
                iData = (int[])varData;
                piDataArray = new int[iDataPoints];
                // BlockCopy counts bytes, so the number of points is multiplied by sizeof(int).
                // For 100 points that is 400 bytes.
                System.Buffer.BlockCopy( iData, 0, piDataArray, 0, iDataPoints * sizeof(int) );
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reads the chromatogram data points of a channel as doubles.
        /// </summary>
        /// <param name="iTraceNumber">Trace number: the 1-based channel number.</param>
        /// <param name="iDataPoints">Number of data points.</param>
        /// <param name="pdDataArray">Data points.</param>
        /// <returns>true if data were read, otherwise false.</returns>
        public bool GetChromTraceDataDbl( int iTraceNumber, ref int iDataPoints, ref double[] pdDataArray )
        {
            if( GetController() == null )
            {
                return false;
            }
            double[] dData = null;
            object varData = new VariantWrapper( dData );
            int iResult = GetController().GetChromTraceDataDbl(iTraceNumber, ref iDataPoints, ref varData);
            if( iResult != 0 )
            {
                dData = (double[])varData;
                pdDataArray = new double[iDataPoints];
                // The byte count for doubles is points × 8. For 100 points that is 800 bytes.
                System.Buffer.BlockCopy( dData, 0, pdDataArray, 0, iDataPoints * sizeof(double) );
                return true;
            }
            return false;
        }
        protected virtual Boolean SetDOuts(byte[] btOutDigEvents)
        {
            CmCommandInfoBase CommandInfo = new CmCommandInfoBase(102, btOutDigEvents);
            return SendDCCommand(ref CommandInfo);
        }
        /// <summary>
        /// Set hold-up time.
        /// </summary>
        /// <param name="bHold">true if hold-up time has to be set, otherwise false.</param>
        public void Hold( bool bHold )
        {
            // The flag is set before the command is sent, so IsInHold reflects the request even if
            // the send fails.
            m_bHold = bHold;
            int iHold = (m_bHold == true ? 1 : 0);

            CmCommandInfoBase CommandInfo = new CmCommandInfoBase(250, iHold);
            SendDCCommand(ref CommandInfo);
        }
        /// <summary>
        /// Updates input port state if state is available
        /// </summary>
        /// <param name="stateOfInput">null, 0 or 1</param>
        internal void UpdateInternalInputPortState(int? stateOfInput)
        {
            if (m_StateOfInput != null)
            {
                m_StateOfInput.Update(stateOfInput);
            }
        }
        /// <summary>
        /// Gets the Detector input port status (On/Off).
        /// </summary>
        /// <returns>true if DI state is 1 otherwise false.</returns>
        public virtual bool GetInputPortStatus()
        {
            bool bStart = !(m_nDIState == 0);

            // In simulation, a start input is faked once the download is more than 11 s old, and
            // at most once per second.
            if (GetController() == null && m_bRunOn == true)
            {
                // 10 seconds after run start simulate Start in
                TimeSpan ts = System.DateTime.Now - m_LastStartInTime;
                if (MethodDownloadTimeIsOver(10000) == true &&
                    MethodDownloadTimeIsOver(11000) == true &&
                    ts.TotalMilliseconds > 1000)
                {
                    m_nDIState = 1;
                    m_LastStartInTime = System.DateTime.Now;
                    AuditMessage(AuditLevel.Information, "Start input simulated.");
                }
            }

            // The input state goes back to 0 one second after it was last set, so each start input
            // is reported as a short pulse.
            if (m_nDIState != 0)
            {
                TimeSpan ts = System.DateTime.Now - m_LastStartInTime;

                if (ts.TotalMilliseconds > 1000)
                {
                    m_nDIState = 0;
                }
            }
            // Returns the state read on entry. A start simulated during this call is seen on the
            // next call.
            return bStart;
        }     
        /// <summary>
        /// Releases the hold while running.
        /// </summary>
        public void ProcessAcqOn()
        {
            // Only a running device in hold is released. Outside a run, AcqOn has no effect on
            // hold.
            if ((IsRunning() == true) && (IsInHold() == true))
            {
                m_bHold = false;
                this.Hold(false);
            }
        }

        /// <summary>
        /// Processes the extTestCmd_OnCommand command.
        /// </summary>
        /// <param name="args">Command event args.</param>
        public void OnCommand_Test(CommandEventArgs args)
        {
            // Used for debugging

            this.GetDetDriver().DestroyDataAcqTimers();
        }

        /// <summary>
        /// Check whether broadcast only is contained in program
        /// </summary>
       
        private bool IsBroadCastOnly(IProgramSteps ProgramSteps, ref Broadcast broadcast)
        {
            // Starts as Shutdown and is overwritten by the first broadcast found. A program with
            // no broadcast returns true with Shutdown.
            broadcast = Broadcast.Shutdown; // Initial
            bool bFirst = false;
            foreach (IProgramStep programStep in ProgramSteps)
            {
                IBroadcastStep broadcastStep = programStep as IBroadcastStep;
                ILatchStep latchStep = programStep as ILatchStep;

                if (broadcastStep != null)
                {
                    if (!bFirst)
                    {
                        broadcast = broadcastStep.Broadcast;
                        bFirst = true;
                    }
                    else
                    {
                        if (broadcast != broadcastStep.Broadcast)
                        {
                            return false;
                        }
                    }
                }
                else if (latchStep == null)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Checks whether acquisition On/Off only is contained in program.
        /// </summary>
        /// <param name="ProgramSteps"></param>
        /// <returns>true if acquisition is On/Off, otherwise false.</returns>
        private bool IsAcqOnOnly(IProgramSteps ProgramSteps)
        {
            bool bAcquisitionOnOnly = false;
            bool bIsAcquisitionOn = false;
            foreach (IProgramStep programStep in ProgramSteps)
            {
                ICommandStep commandStep = programStep as ICommandStep;
                ILatchStep latchStep = programStep as ILatchStep;
                ISyncStep syncStep = programStep as ISyncStep;
                IBroadcastStep broadcastStep = programStep as IBroadcastStep;

                if (commandStep != null)
                {
                    // Any command that is not a channel AcqOn makes the result false. Latch, sync
                    // and broadcast steps are ignored, and at least one AcqOn is required.
                    bIsAcquisitionOn =
                            commandStep.Command.Device is IChannel && commandStep.Command.Name == "AcqOn";
                    if (bIsAcquisitionOn)
                    {
                        bAcquisitionOnOnly = true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (latchStep == null && syncStep == null && broadcastStep == null)
                {
                    return false;
                }
            }
            return bAcquisitionOnOnly;
        }
       
        /// <summary>
        /// Checks whether acquisition On/Off is contained in program steps.
        /// </summary>
        /// <param name="ProgramSteps">Program steps.</param>
        /// <param name="bAcqOns">Set if an AcqOn command is contained.</param>
        /// <param name="bAcqOffs">Set if an AcqOff command is contained.</param>
        /// <param name="ChnAcqOnsArr">Channel AcqOn commands.</param>
        /// <param name="ChnAcqOffsArr">Channel AcqOff commands.</param>
        /// <param name="b3DAcqOn">Set if a 3D AcqOn command is contained.</param>
        /// <param name="b3DAcqOff">Set if a 3D AcqOff command is contained.</param>
        public void CheckAcqOnOff(IProgramSteps ProgramSteps,
                                  ref bool bAcqOns,
                                  ref bool bAcqOffs,
                                  bool[] ChnAcqOnsArr,
                                  bool[] ChnAcqOffsArr,
                                  ref bool b3DAcqOn,
                                  ref bool b3DAcqOff)
        {
            for (int i = 0; i < ProgramSteps.Count; i++)
            {
                ICommandStep commandStep = ProgramSteps[i] as ICommandStep;
                if (commandStep != null)
                {
                    // The 3DFIELD channel is handled apart from the configured channels and sets
                    // its own flags.
                    if (commandStep.Command.Owner.Name == "3DFIELD")
                    {
                        if (commandStep.Command.Name == "AcqOn")
                        {
                            bAcqOns = true;
                            b3DAcqOn = true;
                        }
                        else
                            if (commandStep.Command.Name == "AcqOff")
                            {
                                bAcqOffs = true;
                                b3DAcqOff = true;
                            }
                    }
                    else
                    {
                        for (int j = 0; j < GetMaxOfChannels(); j++)
                        {
                            // Only channels enabled in the configuration are matched by name.
                            // Commands for disabled channels are ignored.
                            if (this.GetConfigInfo().m_ChannelUsed[j] == true &&
                                commandStep.Command.Owner.Name == ConfigInfo.m_Channels[j])
                            {
                                if (commandStep.Command.Name == "AcqOn")
                                {
                                    bAcqOns = true;
                                    ChnAcqOnsArr[j] = true;
                                }
                                else
                                    if (commandStep.Command.Name == "AcqOff")
                                    {
                                        bAcqOffs = true;
                                        ChnAcqOffsArr[j] = true;
                                    }
                            }
                        }
                    }
                }
            }
        }

        private bool EventsFound( IProgramSteps ProgramSteps, ref byte[] btOutDigEvents)
        {
            // Int32.MaxValue marks that no event time has been seen yet. The first event sets the
            // time, and any later event at a different retention fails the check.
            int iTime = Int32.MaxValue; // HundredthSeconds, they need to be arranged by time at first
            int prevTime = iTime;

            for (int i = 0; i < this.GetConfigInfo().m_Events.Length; i++)
            {
                // Events that the program does not set keep the FilledInByte placeholder.
                btOutDigEvents[i] = DigEvents.FilledInByte;
            }

            bool bEvFound = false;

            for (int i = 0; i < ProgramSteps.Count; i++)
            {
                IProgramStep programStep = ProgramSteps[i];
                IPropertyAssignmentStep propertyStep = ProgramSteps[i] as IPropertyAssignmentStep;
                if (propertyStep != null)
                {
                    for (int j = 0; j < this.GetConfigInfo().m_Events.Length; j++)
                    {
                        if (propertyStep.Property.Name == this.GetConfigInfo().m_Events[j])
                        {
                            // Events found
                            if (prevTime == iTime)
                                prevTime = programStep.Retention.HundredthSeconds;
                            else if (prevTime != programStep.Retention.HundredthSeconds)
                            {
                                // All events must have the same retention.
                                return false;
                            }
                            btOutDigEvents[j] = (byte)((propertyStep.Value as IIntPropertyValue).Value.Value);

                            bEvFound = true;
                            break;
                        }
                    }
                }
            }
            return bEvFound;
        }

        /// <summary>
        /// Create the program list.
        /// </summary>
        /// <param name="ProgramSteps">Program steps.</param>
        /// <param name="MethodInfo">Method information.</param>
        /// <param name="wl_steps">WL steps.</param>
        /// <param name="scan_steps">Scan steps.</param>
        /// <param name="ev_steps">Event steps.</param>
        /// <param name="hold_steps"> Hold steps.</param>
        protected virtual void CreateProgramLists(IProgramSteps ProgramSteps,
                                                  ref CmMethodInfoDetBase MethodInfo,
                                                  ref List< PointDI >[] wl_steps,
                                                  ref List< PointDI > scan_steps,
                                                  ref List< PointDI > [] ev_steps,
                                                  ref List< PointDI > hold_steps)
        {
            // initialize temporary event lists
            for( int iEvs = 0; iEvs < this.GetConfigInfo().m_Events.Length; iEvs++ )
            {
                if( ev_steps[ iEvs ] == null )
                    break;
            }
            for (int i = 0; i < ProgramSteps.Count; i++)
            {
                IProgramStep programStep = ProgramSteps[i];
                double dRetMin = programStep.Retention.Minutes;

                #region IPropertyAssignmentStep
                IPropertyAssignmentStep propertyStep = ProgramSteps[i] as IPropertyAssignmentStep;
                if (propertyStep != null)
                {
                    if (propertyStep.Property.Owner.Name == GetConfigInfo().m_strName)
                    {
                        // rate
                        if (propertyStep.Property.Name == "Sampling_Rate")
                        {
                            MethodInfo.m_dDataRateHz = (propertyStep.Value as IDoublePropertyValue).Value.Value;
                        }
                        else if (propertyStep.Property.Name == "Time_Constant")
                        {
                            MethodInfo.m_dTimeConst = (propertyStep.Value as IDoublePropertyValue).Value.Value;
                        }
                    }
              
                    //Events
                    for (int j = 0; j < this.GetConfigInfo().m_Events.Length; j++)
                    {
                        if (propertyStep.Property.Name == this.GetConfigInfo().m_Events[j])
                        {
                            PointDI ev = new PointDI();

                            ev.Y = (propertyStep.Value as IIntPropertyValue).Value.Value;
                            ev.X = dRetMin;
                            ev_steps[j].Add(ev);
                        }
                    }
                }
                #endregion
                else
                {
                    #region Broadcast steps
                    IBroadcastStep broadcastStep = programStep as IBroadcastStep;
                    if (broadcastStep != null)
                    {
                        if (broadcastStep.Broadcast == Broadcast.HoldOn ||
                            broadcastStep.Broadcast == Broadcast.BalxComplete)
                        {
                            PointDI hold = new PointDI();
                            hold.Y = 1;
                            hold.X = (double)(float)(programStep.Retention.Minutes);
                            // Holds are stored at float precision and merged when within 0.001 min
                            // of an existing hold.
                            if (!CmMisc.IsInList(hold_steps, hold, 0.001))
                            {
                                hold_steps.Add(hold);
                            }
                        }
                    }
                    #endregion
                }
            }
        }
        #region Prog. are active events
        /// <summary>
        /// Checks whether the program only sets the Connected property.
        /// </summary>
        /// <param name="ProgramSteps">Program steps.</param>
        /// <returns>true/false.</returns>
        protected bool IsConnectedOnly( IProgramSteps ProgramSteps )
        {
            bool bConnectedOnly = true;
            foreach( IProgramStep programStep in ProgramSteps )
            {
                if( programStep != null )
                {
                    IPropertyAssignmentStep propertyStep = programStep as IPropertyAssignmentStep;
                    if( propertyStep != null )
                    {
                        IIntPropertyValue intMethodVal = propertyStep.Value as IIntPropertyValue;
                        {
                            // Any assignment that is not the integer Connected property clears the
                            // result, as does any broadcast or command. Latch steps do not.
                            if( intMethodVal == null  ||
                                (intMethodVal != null && intMethodVal.Property.Name != "Connected") )
                            {
                                bConnectedOnly = false;
                            }
                        }
                    }
                    else
                    {
                        IBroadcastStep broadcastStep = programStep as IBroadcastStep;
                        if( broadcastStep != null )
                        {
                            bConnectedOnly = false;
                        }
                        else
                        {
                            ICommandStep commandStep = programStep as ICommandStep;
                            if( commandStep != null )
                            {
                                bConnectedOnly = false;
                            }
                            else
                            {
                                // Must be Latch step
                                ILatchStep latchStep = programStep as ILatchStep;
                            }
                        }
                    }
                }
            }
            return bConnectedOnly;
        }
        /// <summary>
        /// Check for events.
        /// </summary>
        /// <param name="ev_steps">Thev  steps.</param>
        /// <param name="strError">String error.</param>
        /// <returns>true/false.</returns>
        protected bool CheckForEvents( List< PointDI > [] ev_steps, ref string strError)
        {
            strError = "";
            for( int iEv = 0; iEv < this.GetConfigInfo().m_Events.Length; iEv++ )
            {
                // Each violation is logged. strError keeps only the last message, and a non-empty
                // one makes the result false.
                if( this.GetConfigInfo().m_EventsUsed[ iEv ] == false &&
                    ev_steps[iEv].Count != 0 )
                {
                    strError = "The event " + this.GetConfigInfo().m_Events[iEv]+
                                  " cannot be used in the program. It is not enabled in the configuration.";
                    m_CmDevice.AuditMessage(AuditLevel.Warning, strError);
                }
                List< PointDI > ev_step = ev_steps[iEv];

                for (int i = 0; i < ev_step.Count; i++)
                {
                    for (int j = i + 1; j < ev_step.Count; j++)
                    {
                        // Two state changes of one event within 0.001 min of each other are
                        // rejected.
                        if( ev_step[i].IsXEqual( ev_step[j], 0.001) == true  )
                        {
                            strError = "Event " + this.GetConfigInfo().m_Events[iEv]+
                                ": more than one state change at the same time is found.";
                            m_CmDevice.AuditMessage( AuditLevel.Warning, strError);
                        }
                    }
                }
            }
            if (strError.Length > 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Add all events to the list.
        /// </summary>
        /// <param name="iEv">Index of event.</param>
        /// <param name="Ev">Event.</param>
        private void AddEventToList( int iEv, PointDI Ev )
        {
            // Create events list
            byte[] btMethEv = new byte[this.GetConfigInfo().m_Events.Length];

            PointDI prgEvent = new PointDI();

            int iEventsCode = 0;
            bool bChanged = false;
            int iFoundEv = 0;

            // Events that fall at the same time within 0.001 min are merged into one entry. Their
            // states are combined into one code, with this event's byte replaced.
            for( int iChangedEv = 0; iChangedEv < m_PrgEvents.Count; iChangedEv++ )
            {
                PointDI existingEvent = m_PrgEvents[iChangedEv];
                if( existingEvent.IsXEqual( Ev, 0.001) )
                {
                    iFoundEv = iChangedEv;
                    bChanged = true; // Event is the same as the one was added earlier, so its replacement is needed
                    break;
                }
            }
            if( bChanged == true )
            {
                PointDI EventStorageOld =  m_PrgEvents[iFoundEv];

                iEventsCode = EventStorageOld.Y;

                CmMisc.ConvertEventsCode2Bytes( iEventsCode, ref btMethEv, this.GetConfigInfo().m_Events.Length );

                btMethEv[ iEv ] = (byte)(Ev.Y);// Add or modify

                CmMisc.ConvertBytes2EventsCode( btMethEv , ref iEventsCode, this.GetConfigInfo().m_Events.Length );

                prgEvent.Y = iEventsCode;
                prgEvent.X =  m_PrgEvents[iFoundEv].X; // Time of analogue/event is the same

                m_PrgEvents[ iFoundEv ] = prgEvent;
            }
            else // New event does not mean that it is the one to be programmed. Other events can occur at the same time.
            {
                // In a new entry the other events are FilledInByte, meaning unchanged at this
                // time.
                for( int iAllEv = 0; iAllEv < this.GetConfigInfo().m_Events.Length; iAllEv++ )
                {
                    btMethEv[ iAllEv ] = DigEvents.FilledInByte;
                }

                btMethEv[ iEv ] = (byte)(Ev.Y);// Add or modify

                CmMisc.ConvertBytes2EventsCode( btMethEv , ref iEventsCode, this.GetConfigInfo().m_Events.Length );

                prgEvent.Y = iEventsCode;
                prgEvent.X = Ev.X;

                m_PrgEvents.Add( prgEvent );

                ListComparerDI prgEvComparer = new ListComparerDI();
                // The list is re-sorted after each insertion, so entries stay in order of time.
                m_PrgEvents.Sort(prgEvComparer);
            }
        }
       protected void GetEventsFromProgramLists( List< PointDI > [] ev_steps )
        {
            // The list is rebuilt from scratch each time. Events disabled in the configuration are
            // left out.
            m_PrgEvents.Clear();

            // Create events list
            for( int iEv = 0; iEv < this.GetConfigInfo().m_Events.Length; iEv++ )
            {
                List< PointDI > ev_step = ev_steps[ iEv ];
                
                if( this.GetConfigInfo().m_EventsUsed[iEv] == true )
                {
                    // Add elements one by one
                    for( int i = 0; i < ev_step.Count; i++ )
                    {
                        this.AddEventToList( iEv, ev_step[i]);
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Trace
        /// </summary>
        /// <param name="ProgramSteps"> .</param>
        protected void TraceSteps(IProgramSteps ProgramSteps)
        {
            bool bDbgTraceOn = false;
            if( !bDbgTraceOn)
            {
                return;
            }
            StringBuilder sb = new StringBuilder("Table of timed events:\n");
            string strAudit = "Table of timed events:";
            AuditMessage( AuditLevel.Information, strAudit );

            foreach (IProgramStep programStep in ProgramSteps)
            {
                if (programStep != null)
                {
                    sb.Append("Retention ");
                    sb.Append(programStep.Retention.Minutes.ToString("F3"));
                    sb.Append(": ");
                    strAudit = "Retention " + programStep.Retention.Minutes.ToString("F3")+": ";
                    
                    IPropertyAssignmentStep propertyStep = programStep as IPropertyAssignmentStep;
                    if (propertyStep != null)
                    {
                        IDoublePropertyValue doubleMethodVal = propertyStep.Value as IDoublePropertyValue;
                        IIntPropertyValue intMethodVal = propertyStep.Value as IIntPropertyValue;
                        IStringPropertyValue stringMethodVal = propertyStep.Value as IStringPropertyValue;
                        if (doubleMethodVal != null)
                        {
                            sb.Append(doubleMethodVal.Property.Owner.Name);
                            sb.Append(".");
                            sb.Append(doubleMethodVal.Property.Name);
                            sb.Append("=");
                            sb.Append(((double)doubleMethodVal.Value).ToString("F3"));
                            strAudit += doubleMethodVal.Property.Owner.Name + "." + doubleMethodVal.Property.Name +
                                        "=" + (doubleMethodVal.Value.Value).ToString("F3") + 
                                        " [IPropertyAssignmentStep:double]";
                            if( bDbgTraceOn )
                            {
                                AuditMessage( AuditLevel.Information, strAudit);
                            }
                        }
                        else
                            if (intMethodVal != null)
                            {
                                sb.Append(intMethodVal.Property.Owner.Name);
                                sb.Append(".");
                                sb.Append(intMethodVal.Property.Name);
                                sb.Append("=");
                                sb.Append(((int)intMethodVal.Value).ToString("0"));
                                strAudit += intMethodVal.Property.Owner.Name + "." + intMethodVal.Property.Name +
                                        "=" + (intMethodVal.Value.Value).ToString("0") + 
                                        " [IPropertyAssignmentStep:int]";
                                if( bDbgTraceOn )
                                {
                                    AuditMessage( AuditLevel.Information, strAudit);
                                }
                            }
                            else
                                if (stringMethodVal != null)
                                {
                                    sb.Append(stringMethodVal.Property.Owner.Name);
                                    sb.Append(".");
                                    sb.Append(stringMethodVal.Property.Name);
                                    sb.Append("=");
                                    sb.Append(stringMethodVal.Value);
                                    strAudit += stringMethodVal.Property.Owner.Name + "." + stringMethodVal.Property.Name +
                                        "=" + stringMethodVal.Value + " [IPropertyAssignmentStep:string]";
                                    if( bDbgTraceOn )
                                    {
                                        AuditMessage( AuditLevel.Information, strAudit);
                                    }
                                }
                        sb.Append("\n");
                    }
                    else
                    {
                        IBroadcastStep broadcastStep = programStep as IBroadcastStep;
                        if (broadcastStep != null)
                        {
                            sb.Append(broadcastStep.Broadcast.ToString());
                            sb.Append("\n");
                            strAudit += broadcastStep.Broadcast.ToString() + " [IBroadcastStep]";
                            if( bDbgTraceOn )
                            {
                                AuditMessage( AuditLevel.Information, strAudit);
                            }
                        }
                        else
                        {
                            ICommandStep commandStep = programStep as ICommandStep;
                            if (commandStep != null)
                            {
                                sb.Append(commandStep.Command.Name);
                                sb.Append("\n");
                                strAudit += commandStep.Command.Name + " [ICommandStep]";
                                if( bDbgTraceOn )
                                {
                                    AuditMessage( AuditLevel.Information, strAudit);
                                }
                            }
                            else
                            {
                                // Must be Latch step
                                ILatchStep latchStep = programStep as ILatchStep;
                                if (latchStep != null)
                                {
                                    sb.Append("Latch Step");
                                    sb.Append("\n");
                                    strAudit += "Latch Step";
                                    if( bDbgTraceOn )
                                    {
                                        AuditMessage( AuditLevel.Information, strAudit);
                                    }
                                }
                                else
                                {
                                    ISyncStep syncStep = programStep as ISyncStep;
                                    if (syncStep != null)
                                    {
                                        sb.Append("Sync Step");
                                        sb.Append("\n");
                                        strAudit += "Latch Step";
                                        if( bDbgTraceOn )
                                        {
                                            AuditMessage( AuditLevel.Information, strAudit);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
		/// Gets the retention times at which channel data acquisition is switched on and off.
		/// </summary>
		/// <param name="ProgramSteps">Program steps.</param>
		/// <param name="dStartRetTimeMin">Start retention min.</param>
		/// <param name="d3DChnAcqOnTimeMin">3D Channel acquisition on time (min).</param>
		/// <param name="dChnAcqOnTimeMin">Channel acquisition on times (min).</param>
		/// <param name="d3DChnAcqOffTimeMin">3D Channel acquisition off time (min).</param>
		/// <param name="dChnAcqOffTimeMin">Channel acquisition off times (min).</param>
        protected virtual void GetAcqOnOffTime(IProgramSteps ProgramSteps, ref double dStartRetTimeMin,
            ref double d3DChnAcqOnTimeMin, ref double[] dChnAcqOnTimeMin,
            ref double d3DChnAcqOffTimeMin, ref double[] dChnAcqOffTimeMin)
        {
            // -1e9 means that the program never switches that channel on or off.
            d3DChnAcqOnTimeMin = -1.0e+9;
            d3DChnAcqOffTimeMin = -1.0e+9;

            for (int iChn = 0; iChn < this.GetMaxOfChannels(); iChn++)
            {
                dChnAcqOnTimeMin[iChn] = -1.0e+9;
                dChnAcqOffTimeMin[iChn] = -1.0e+9;
            }

            for (int i = 0; i < ProgramSteps.Count; i++)
            {
                IProgramStep programStep = ProgramSteps[i];
                double dRetMin = programStep.Retention.Minutes;
                if (i == 0)
                {
                    // The first step's retention is the program start. A negative value means the
                    // run starts before time zero.
                    dStartRetTimeMin = dRetMin;
                } 
                ICommandStep commandStep = ProgramSteps[i] as ICommandStep;
                if (commandStep != null)
                {
                    for (int iChn = 0; iChn < this.GetMaxOfChannels(); iChn++)
                    {
                        if (this.GetConfigInfo().m_ChannelUsed[iChn] == true &&
                            commandStep.Command.Owner.Name == ConfigInfo.m_Channels[iChn])
                        {
                            if (commandStep.Command.Name == "AcqOn")
                            {
                                dChnAcqOnTimeMin[iChn] = dRetMin;
                            }
                            else
                                if (commandStep.Command.Name == "AcqOff")
                                {
                                    dChnAcqOffTimeMin[iChn] = dRetMin;
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validate using of program lists.
        /// </summary>
        /// <param name="ProgramSteps">Program steps.</param>
        /// <param name="bAnyDetCommandFound">Set if the program contains any command of this detector.</param>
        /// <param name="bPDA">PDA detector.</param>
        /// <param name="bSilent">Silent.</param>
        /// <returns>Is valied/not valid.</returns>
        protected virtual bool ValidateProgramLists(
                                                    IProgramSteps ProgramSteps,
                                                    ref bool bAnyDetCommandFound,
                                                    bool bPDA,
                                                    bool bSilent)
        {
            bool bValid = true;
            // Validate whether program contains rate and time constant and prepare AcqOn/AcqOff check
            bAnyDetCommandFound = false;
            string strError = "";
            // Negativity means that command was not found in the program list
            double dDataRateMin = -1.0e+9;
            double dTConstMin = -1.0e+9;
            // Channel data acquisition is switched on (0) and off (1)
            double[] dAcqOnMin = new double[this.GetMaxOfChannels()];
            for (int i = 0; i < this.GetMaxOfChannels(); i++)
            {
                dAcqOnMin[i] = -1.0e+9;
            }
            double[] dAcqOffMin = new double[this.GetMaxOfChannels()];
            for (int i = 0; i < this.GetMaxOfChannels(); i++)
            {
                dAcqOffMin[i] = -1.0e+9;
            }
            double[] dUnholdMin = new double[this.GetMaxOfChannels()];
            for (int i = 0; i < this.GetMaxOfChannels(); i++)
            {
                dUnholdMin[i] = -1.0e+9;
            }

            // Sampling rate is set
            bool bIsRate = false;
            // Time constant is set
            bool bIsTConst = false;
            // Channel command AcqOn is met twice
            bool[] bIsAcqOnTwice = new bool[this.GetMaxOfChannels()];
            for (int i = 0; i < this.GetMaxOfChannels(); i++)
            {
                bIsAcqOnTwice[i] = false;
            }
            bool[] bIsAcqOn = new bool[this.GetMaxOfChannels()];
            for (int i = 0; i < this.GetMaxOfChannels(); i++)
            {
                bIsAcqOn[i] = false;
            }

            // Channel command AcqOff is met twice
            bool[] bIsAcqOffTwice = new bool[this.GetMaxOfChannels()];
            for (int i = 0; i < this.GetMaxOfChannels(); i++)
            {
                bIsAcqOffTwice[i] = false;
            }
            bool[] bIsAcqOff = new bool[this.GetMaxOfChannels()];
            for (int i = 0; i < this.GetMaxOfChannels(); i++)
            {
                bIsAcqOff[i] = false;
            }

            // Initial Wavelength event
            bool[] bInitialWLset = new bool[this.GetMaxOfChannels()];
            for (int i = 0; i < this.GetMaxOfChannels(); i++)
            {
                bInitialWLset[i] = false;
            }
            // Channel returned to hold (preflight ended before acquisition on) also 
            List<PointDI>[] ChnToHold = new List<PointDI>[this.GetMaxOfChannels()];
            int[] ChnEventsCount = new int[this.GetMaxOfChannels()];
            for (int i = 0; i < this.GetMaxOfChannels(); i++)
            {
                ChnEventsCount[i] = 0;
                if (this.GetConfigInfo().m_ChannelUsed[i] == true)
                {
                    ChnToHold[i] = new List<PointDI>();
                }
            }

            for (int i = 0; i < ProgramSteps.Count; i++)
            {
                IProgramStep programStep = ProgramSteps[i];
                double dRetMin = programStep.Retention.Minutes;

                #region IPropertyAssignmentStep
                IPropertyAssignmentStep propertyStep = ProgramSteps[i] as IPropertyAssignmentStep;
                if (propertyStep != null)
                {
                    if (propertyStep.Property.Owner.Name == GetConfigInfo().m_strName)
                    {
                        bAnyDetCommandFound = true;

                        if (propertyStep.Property.Name == "Sampling_Rate")
                        {
                            bIsRate = true;
                            dDataRateMin = dRetMin;
                            // Validate Rate
                            if (ValidateDataRate((propertyStep.Value as IDoublePropertyValue).Value.Value,
                                                                bSilent) == false)
                            {
                                bValid = false;
                            }
                        }
                        else
                            if (propertyStep.Property.Name == "Time_Constant")
                            {
                                bIsTConst = true;
                                dTConstMin = dRetMin;
                                // Validate Time Constant
                                if (ValidateTConst((propertyStep.Value as IDoublePropertyValue).Value.Value,
                                                                       bSilent) == false)
                                {
                                    bValid = false;
                                }
                            }
                    }
                    else
                    {
                        for (int j = 0; j < this.GetMaxOfChannels(); j++)
                        {
                            if( this.GetConfigInfo().m_ChannelUsed[j] == true &&
                                 propertyStep.Property.Owner.Name == ConfigInfo.m_Channels[j] )
                            {
                                bAnyDetCommandFound = true;
                            }
                        }
                    }
                }
                #endregion
                #region ICommandStep
                ICommandStep commandStep = ProgramSteps[i] as ICommandStep;
                if (commandStep != null)
                {
                    for (int j = 0; j < this.GetMaxOfChannels(); j++)
                    {
                        if (this.GetConfigInfo().m_ChannelUsed[j] == true &&
                            commandStep.Command.Owner.Name == ConfigInfo.m_Channels[j])
                        {
                            bAnyDetCommandFound = true;
                            if (commandStep.Command.Name == "AcqOn")
                            {
                                dAcqOnMin[j] = dRetMin;
                         
                                if (bIsAcqOn[j] == true)
                                    bIsAcqOnTwice[j] = true;
                                bIsAcqOn[j] = true;
                            }
                            else
                                if (commandStep.Command.Name == "AcqOff")
                                {
                                    dAcqOffMin[j] = dRetMin;

                                    if (bIsAcqOff[j] == true)
                                        bIsAcqOffTwice[j] = true;
                                    bIsAcqOff[j] = true;
                                }
                        }
                    }
                }
                #endregion

            }
            // A program that never addresses this detector or its channels counts as valid, and
            // all further checks are skipped.
            if (bAnyDetCommandFound == false)
            {
                // Detector strings are not contained in program methods - do not process
                return true;
            }
            // Very import to check the presence rate and tConst for autozero.
            if (!bIsRate)
            {
                if (bSilent == false)
                {
                    AuditMessage( AuditLevel.Error, "Sampling_Rate is missing.");
                }
                bValid = false;
            }
            if (!bIsTConst)
            {
                if (bSilent == false)
                {
                    AuditMessage( AuditLevel.Error, "Time_Constant is missing.");
                }
                bValid = false;
            }
            for (int i = 0; i < this.GetMaxOfChannels(); i++)
            {
                if (this.GetConfigInfo().m_ChannelUsed[i] == true)
                {
                    ListComparerDI sortFunctor = new ListComparerDI();
                    ChnToHold[i].Sort(sortFunctor);
                    strError = "Channel " + ConfigInfo.m_Channels[i] + ": ";

                    // For a PDA that switches a channel both on and off, bInitialWLset is never
                    // set here, so this error is raised.
                    if (bPDA == true && bIsAcqOn[i] == true && bIsAcqOff[i] == true && bInitialWLset[i] == false)
                    {
                        if (bSilent == false)
                        {
                            AuditMessage( AuditLevel.Error, strError + "Bandwidth is missing.");
                        }
                        bValid = false;
                    }
                    if (!bIsAcqOn[i] && bIsAcqOff[i])
                    {
                        if (bSilent == false)
                        {
                            AuditMessage( AuditLevel.Error, strError + "AcqOn command is missing.");
                        }
                        bValid = false;
                    }
                    if (bIsAcqOn[i] && !bIsAcqOff[i])
                    {
                        if (bSilent == false)
                        {
                            AuditMessage( AuditLevel.Error, strError + "AcqOff command is missing.");
                        }
                        bValid = false;
                    }

                    if (bIsAcqOnTwice[i])
                    {
                        if (bSilent == false)
                        {
                            AuditMessage( AuditLevel.Error, strError + "AcqOn command can only be used once in a program.");
                        }
                        bValid = false;
                    }

                    if (bIsAcqOffTwice[i])
                    {
                        if (bSilent == false)
                        {
                            AuditMessage( AuditLevel.Error, strError + "AcqOff command can only be used once in a program.");
                        }
                        bValid = false;
                    }

                    // The ordering checks for rate and time constant apply only to channels with
                    // entries in ChnToHold.
                    if (ChnToHold[i] != null && ChnToHold[i].Count > 0)
                    {
                        List< PointDI > toHold = ChnToHold[i];

                        // Sampling rate must be set before AcqOn timed
                        if (bIsAcqOn[i] && (dDataRateMin > dAcqOnMin[i]))
                        {
                            if (bSilent == false)
                            {
                                AuditMessage( AuditLevel.Error, strError + "AcqOn command cannot be used before sampling rate is set.");
                            }
                            bValid = false;
                        }

                        // Time constant must be set before AcqOn timed
                        if (bIsAcqOn[i] && (dTConstMin > dAcqOnMin[i]))
                        {
                            if (bSilent == false)
                            {
                                AuditMessage( AuditLevel.Error, strError + "AcqOn command cannot be used before time constant is set.");
                            }
                            bValid = false;
                        }

                        for (int j = 0; j < (toHold.Count - 1); j++)
                        {
                            PointDI downTime;
                            downTime = toHold[j];
                            downTime.IsXEqual(0.0, 0.001);

                            PointDI upTime;
                            upTime = toHold[(j + 1)];
                            double dUpTimeX = upTime.X;
                        }
                    }
                }
            }
            return bValid;
        }
        #endregion
        #endregion

    } // End CmDet_Device
} // End Torretia
