/*
 * Drives one configured detector through the Chromeleon DDK: the constructor reads the
 * configuration XML from a subclass stream, and Init parses it, builds the device and creates a
 * digital channel for each channel marked used. Connect starts a background WorkerThread that
 * polls the digital input port about every 10 ms, then connects the device and each existing
 * channel; Disconnect stops and joins that thread before disconnecting them. Data-rate changes,
 * status refreshes and acquisition timers are fanned out to the non-null entries of
 * m_DigitalChannels. The factory and accessor hooks here return null or do nothing, so a concrete
 * subclass supplies the configuration, the device and the channels.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;

using Dionex.Chromeleon.Symbols;
using Dionex.Chromeleon.DDK;
using Torretia.Torrerix.Base;
using Torretia.CmDetectorBase;
using Torretia.LanBrowseWindow;

namespace Torretia.CmDetBase_Driver
{
    public class CmDet_Driver
    {
        protected IDDK m_cmDDK;
        /// <summary>
        /// Indexed by configured channel number; the loops below visit 0..GetMaxOfChannels - 1 and
        /// skip null entries, so the array needs that many slots, with null for unused channels.
        /// Nothing in this class assigns it a value other than null.
        /// </summary>
        protected CmDet_DigitalChannel[] m_DigitalChannels;

        // the official parsed Torretia configuration object
        private ConfigurationParser m_ConfigParser;

        // the input port abstraction
        protected IInputPort_Provider m_InputPort;

        protected string m_Configuration;

        private WorkerThread m_worker;
        private Thread m_workerThread;
        private DateTime dbgReportTime = DateTime.MinValue;

        public CmDet_DigitalChannel GetChannel(int iChn)
        {
            return m_DigitalChannels[iChn];
        }
        public int GetChannelsNumber()
        {
            if (m_DigitalChannels != null)
            {
                return m_DigitalChannels.Length;
            }
            return 0;
        }

        public bool OffersInputPort
        {
            get
            {
                return (m_InputPort != null);
            }
        }
        public void UpdateInputPortState()
        {
            // nState stays null when there is no input port, and that null is passed on to the
            // device below.
            int? nState = null;
            if (m_InputPort != null)
            {
                nState = GetDetDevice().m_nDIState;
                // Any non-zero state counts as active for the DDK port.
                m_InputPort.Update(nState != 0);
            }
            // A state of 1 also asks the device for the input port status; this runs on every poll
            // of the worker thread.
            if (nState == 1 /*is on*/)
            {
                TimeSpan tsDelta = System.DateTime.Now - dbgReportTime;
                dbgReportTime = System.DateTime.Now;
                GetDetDevice().GetInputPortStatus();
            }
            GetDetDevice().UpdateInternalInputPortState(nState);
        }

        /// <summary>
        /// Init dereferences the results of GetConfigInfo and GetDetDevice directly, so a driver
        /// whose overrides return null fails there with an exception.
        /// </summary>
        protected virtual Stream GetConfigXmlStream()
        {
            return null;
        }
        protected virtual void CreateConfigInfo()
        {
            return;
        }
        public virtual CmDetConfigInfo GetConfigInfo()
        {
            return null;
        }
        protected virtual void CreateDetDevice()
        {
            return;
        }
        public virtual CmDet_Device GetDetDevice()
        {
            return null;
        }
        public virtual IChannel CreateDigChannel(IDDK cmDDK, CmDet_Device DetDevice, string name, int iChannelID)
        {
            return null;
        }
        public virtual string GetDeviceName()
        {
            return null;
        }
        public virtual string GetDeviceTitle()
        {
            return null;
        }


        public CmDet_Driver()
        {
            m_DigitalChannels = null;

            Stream strStream = null;
            try
            {
                // A virtual method runs from the base constructor, so the override executes before
                // the derived constructor's body. With the base null stream, the StreamReader
                // constructor throws; any failure is traced and rethrown, so the driver is not
                // constructed.
                strStream = this.GetConfigXmlStream();

                // Read the stream into a XML string instance and dispose it
                using (StreamReader reader = new StreamReader(strStream))
                {
                    m_Configuration = reader.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
                throw e;
            }
            finally
            {
                // Closing here covers the path where the reader's constructor fails, so the using
                // block never takes ownership of the stream.
                if (strStream != null) strStream.Close();
            }
        }
        public virtual void Init(IDDK cmDDK)
        {
            m_cmDDK = cmDDK;
            // ************************************************
            // Step 1: parse Torretia configuration into device
            // ************************************************
            m_ConfigParser = new ConfigurationParser(m_Configuration);
            CreateConfigInfo();
            XmlDocument ConfigDoc = new XmlDocument();
            ConfigDoc.LoadXml(m_Configuration);
            // select the node with the name '/Configuration'
            XmlNode Node = ConfigDoc.SelectSingleNode("/Configuration");

            // Without a /Configuration root, Init returns before CreateDetDevice and channel
            // creation run.
            if (Node == null)
            {
                return;
            }
            GetConfigInfo().ReadConfigurationFromXml(Node, GetDeviceName());

            // ************************************************
            // Step 2: create design time representation of device
            // ************************************************
            CreateDetDevice();
            // Order matters: the device gets its configuration before OnCreate and
            // SetConfigSettings, and channels are created after the device exists, because they
            // read its configuration and register with it as owner.
            GetDetDevice().SetConfigInfo(GetConfigInfo());
            GetDetDevice().OnCreate(m_cmDDK, this, GetConfigInfo().m_strName, GetDeviceTitle());
            GetDetDevice().SetConfigSettings();

            for (int iChn = 0; iChn < GetDetDevice().GetMaxOfChannels(); iChn++)
            {
                // Only channels flagged as used get a DDK channel, named after the configured
                // channel name.
                if (GetConfigInfo().m_ChannelUsed[iChn])
                {
                    CreateDigChannel(m_cmDDK, GetDetDevice(), GetConfigInfo().m_Channels[iChn], iChn);
                }
            }
        }

        public void Exit()
        {
            // Assumes Init has created a device; the controller is released here rather than in
            // Disconnect.
            GetDetDevice().ReleaseController();
        }

        public virtual void Connect()
        {
            // Start up a thread that will update chromeleon property values.
            m_worker = new WorkerThread(this);
            m_workerThread = new Thread(new ThreadStart(m_worker.PropertyUpdateThread));
            m_workerThread.Name = "Torretia.PortDriver.WorkerThread";
            m_workerThread.Start();

            GetDetDevice().OnConnect();
            for (int iChn = 0; iChn < GetDetDevice().GetMaxOfChannels(); iChn++)
            {
                if (m_DigitalChannels[iChn] != null)
                {
                    m_DigitalChannels[iChn].OnConnect();
                }
            }
        }
        public virtual void Disconnect()
        {
            // Stop clears the flag; the thread's last poll ends before the channels disconnect.
            m_worker.Stop();
            m_workerThread.Join();
            for (int iChn = 0; iChn < GetDetDevice().GetMaxOfChannels(); iChn++)
            {
                if (m_DigitalChannels[iChn] != null)
                {
                    m_DigitalChannels[iChn].OnDisconnect();
                }
            }

            // Channels disconnect first, then the PDA hook runs, then the device itself
            // disconnects.
            PDAChannel_OnDisconnect();
            GetDetDevice().OnDisconnect();
        }
        public virtual void PDAChannel_OnDisconnect()
        {
        }

        public string Configuration
        {
            get
            {
                return m_Configuration;
            }
            set
            {
                m_Configuration = value;
            }
        }

        public virtual void OnSetDataRate(double dNewDataRate)
        {
            // Each created channel recomputes its packet size and time step from the new rate.
            for (int iChn = 0; iChn < GetDetDevice().GetMaxOfChannels(); iChn++)
            {
                if (m_DigitalChannels[iChn] != null)
                {
                    m_DigitalChannels[iChn].OnSetDataRate(dNewDataRate);
                }
            }
        }

        public virtual void OnRefreshStatus()
        {
            for (int iChn = 0; iChn < GetDetDevice().GetMaxOfChannels(); iChn++)
            {
                if (m_DigitalChannels[iChn] != null)
                {
                    m_DigitalChannels[iChn].OnRefreshStatus(GetDetDevice().GetStatusInfo());
                }
            }
        }
        public int GetPDAChannelIndex()
        {
            // Counts the created digital channels and returns the next 1-based number; for
            // example, 3 created channels give 4.
            int iCh = 0;
            for (int iChn = 0; iChn < GetDetDevice().GetMaxOfChannels(); iChn++)
            {
                if (m_DigitalChannels[iChn] != null)
                {
                    iCh++;
                }
            }
            return iCh + 1;
        }

        public virtual void CreateDataAcqTimers()
        {
            for (int iChn = 0; iChn < GetDetDevice().GetMaxOfChannels(); iChn++)
            {
                if (m_DigitalChannels[iChn] != null)
                {
                    // A channel that already has a timer keeps it.
                    m_DigitalChannels[iChn].CreateAcquisitionTimer();
                }
            }
        }
        public virtual void DestroyDataAcqTimers()
        {
            for (int iChn = 0; iChn < GetDetDevice().GetMaxOfChannels(); iChn++)
            {
                if (m_DigitalChannels[iChn] != null)
                {
                    m_DigitalChannels[iChn].DestroyAcquisitionTimer();
                }
            }
        }

        public virtual void OnGetSpectrum()
        {
        }

        /// <summary>
        /// communication with network: handed over by device HW:port
        /// </summary>
        /// <param name="cmDDK"></param>
        /// <param name="requestParameters"></param>
        /// <param name="outputString"></param>
        public void OnSendReceive(Dionex.Chromeleon.DDK.IDDK cmDDK, string requestParameters, out string outputString)
        {
            outputString = "";
            Torretia.LanBrowseWindow.LanLookUp.ProcessBrowse(requestParameters, out outputString);
        }
    }
    internal class WorkerThread
    {
        /// <summary>
        /// Marked volatile, so a Stop call from the disconnecting thread is seen by the polling
        /// loop at its next check.
        /// </summary>
        private volatile bool m_keepgoing = false;
        private CmDet_Driver m_driver = null;
        public WorkerThread( CmDet_Driver driver)
        {
            m_driver = driver;
            m_keepgoing = true;
        }

        public void Stop()
        {
            m_keepgoing = false;
        }

        public void PropertyUpdateThread()
        {
            // Any exception is reported in the audit trail, breaks into an attached debugger and
            // ends polling for good; a later Connect starts a new thread.
            while (m_keepgoing)
            {
                try
                {
                    m_driver.UpdateInputPortState();
                    // The sleep sets the polling rate; Stop takes effect only after the current
                    // poll and sleep finish.
                    Thread.Sleep(10); // 10ms
                }
                catch (NotSupportedException e)
                {
                    m_driver.GetDetDevice().AuditMessage(AuditLevel.Error, e.Message);
                    Debugger.Break();
                    Stop();
                }
                catch (System.Runtime.InteropServices.SEHException e)
                {
                    m_driver.GetDetDevice().AuditMessage(AuditLevel.Error, e.Message);
                    Debugger.Break();
                    Stop();
                }
                catch (Exception e)
                {
                    m_driver.GetDetDevice().AuditMessage(AuditLevel.Error, e.Message);
                    Debugger.Break();
                    Stop();
                }
            }
        }
    }
}
