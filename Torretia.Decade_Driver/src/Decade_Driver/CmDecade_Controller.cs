/*
 * Connects the driver's controller calls to a COM controller. The forwarding Cntl overrides pass
 * their arguments straight to it and return its result. Events raised by the COM object come back
 * through a sink that holds the same device. The sink turns those events into audit messages,
 * start-input timestamps, ready changes and hold changes. CntlRelease drops the COM reference that
 * the other calls use, so it has to come last.
 */
using System;
using Torretia.Torrerix.Base;
using DecadeEliteControllerLib;
namespace Torretia.Decade_Driver
{ 
    public class CmDecade_Controller : CmDetBase_Driver.CmDet_Controller
    {
        /// <summary>
        /// The sink shares this device and writes its start-input time, its input state and its
        /// ready state.
        /// </summary>
        private Decade_Device m_Device;
        /// <summary>
        /// The calls below go through this COM controller, which stays in use until CntlRelease
        /// drops it.
        /// </summary>
        private DecadeEliteController m_Controller;
        private ManagedSink m_ManagedSink;

        /// <summary>
        /// Creates the COM controller and the sink of the device, and joins the sink's handlers to
        /// the controller's events. Creating the controller needs the component registered on
        /// this machine; without COM the creation throws and the device gets no controller.
        /// </summary>
        public CmDecade_Controller(Decade_Device Device)
        {
            m_Device = Device;
            m_Controller = new DecadeEliteController();
            m_ManagedSink = new ManagedSink(m_Device);
            m_Controller.LogError += new IDecadeEliteControllerEvents_LogErrorEventHandler(m_ManagedSink.LogError);
            m_Controller.FireDInsChanged += new IDecadeEliteControllerEvents_FireDInsChangedEventHandler(m_ManagedSink.FireDInsChanged);
            m_Controller.FireLogEvent += new IDecadeEliteControllerEvents_FireLogEventEventHandler(m_ManagedSink.FireLogEvent);
        }

        public override void CntlTestConnect()
        {
        }
        /// <summary>
        /// Like the Cntl overrides after it, this hands its arguments unchanged to the COM
        /// controller and returns the result. The error code and message come back through the ref
        /// parameters, so callers read them after the call.
        /// </summary>
        public override int CntlAbortRun(ref int plErrCode, ref string pstrErrMsg)
        {
	        return m_Controller.AbortRun(ref plErrCode, ref pstrErrMsg);
        }
        public override int CntlConnect(ref int plErrCode, ref string pstrErrMsg)
        {
	        return m_Controller.Connect(ref plErrCode, ref pstrErrMsg);
        }
        public override int CntlDisconnect(ref int plErrCode, ref string pstrErrMsg)
        {
	        return m_Controller.Disconnect(ref plErrCode, ref pstrErrMsg);
        }
        public override int CntlDoDirectControl(ref object pvData, ref int plErrCode, ref string pstrErrMsg)
        {
	        return m_Controller.DoDirectControl(ref pvData, ref plErrCode, ref pstrErrMsg);
        }
        public override int CntlDoRequestResponse(ref object pvInData, ref object pvOutData,  ref int plErrCode, ref string pstrErrMsg)
        {
	        return m_Controller.DoRequestResponse(ref pvInData, ref pvOutData, ref plErrCode, ref pstrErrMsg);
        }
        public override int CntlDownloadSettings(ref object pSettings, int nTriggerType, ref int pnErrCode, ref string pstrErrMsg)
        {
	        return m_Controller.DownloadSettings(ref pSettings, nTriggerType, ref pnErrCode, ref pstrErrMsg);
        }
        public override int CntlExtendRun(double dExtendTime, ref int plErrCode, ref string ErrMsg)
        {
	        return m_Controller.ExtendRun(dExtendTime, ref plErrCode, ref ErrMsg);
        }
        public override int CntlGetAuxTraceData(int nTraceNumber, ref int plNumPoints, ref object pvSecData, ref object pvPtData)
        {
	        return m_Controller.GetAuxTraceData(nTraceNumber, ref plNumPoints, ref pvSecData, ref pvPtData);
        }
        public override int CntlGetChromTraceData(int nTraceNumber, ref int plNumPoints, ref object pvData)
        {
	        return m_Controller.GetChromTraceData(nTraceNumber, ref plNumPoints, ref pvData);
        }
        public override int CntlGetChromTraceDataDbl(int nTraceNumber, ref int plNumPoints, ref object pvData)
        {
	        return m_Controller.GetChromTraceDataDbl(nTraceNumber, ref plNumPoints, ref pvData);
        }
        public override int CntlGetDeviceStatus(ref object pvStatus, ref int plErrCode, ref string pstrErrMsg)
        {
	        return m_Controller.GetDeviceStatus(ref pvStatus, ref plErrCode, ref pstrErrMsg);
        }
        public override int CntlSetConfigSettings(ref object pvConfig, ref string pstrErrMsg)
        {
	        return m_Controller.SetConfigSettings(ref pvConfig,ref pstrErrMsg);
        }
        public override int CntlStartRun(ref int plErrCode, ref string pstrErrMsg)
        {
	        return m_Controller.StartRun(ref plErrCode, ref pstrErrMsg);
        }

        /// <summary>
        /// Lowers the runtime wrapper's reference count on the COM controller. Once the count
        /// reaches zero, any further call through m_Controller throws, so this must follow every
        /// other use.
        /// </summary>
        public override void CntlRelease()
        {
            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_Controller);
        }
    }

    /// <summary>
    /// Takes the COM controller's events and acts on the device it was built with. It keeps no
    /// state apart from that device.
    /// </summary>
    public class ManagedSink : DecadeEliteControllerLib.IDecadeEliteControllerEvents
    {
        private Decade_Device m_Device;
        public ManagedSink(Decade_Device Device)
	    {
		    m_Device = Device;
	    }

	    #region COM DIEvents Members
	    public void LogError(int iErr, ref string sErr)
	    {
		    // Information codes are dropped, so only other codes reach the audit trail, and always
		    // at error level.
		    if (CmInteropServices.IsInformation(iErr))
			    return;
		    m_Device.AuditMessage(  Dionex.Chromeleon.Symbols.AuditLevel.Error, sErr);
	    }

        public void FireDInsChanged(int iDIn, int iState)
        {
            // Only the start and error inputs are acted on. Any other input number falls through
            // the switch and changes nothing.
            switch ((eDIn)iDIn)
            {
                case eDIn.DIN_START: //start in (S)
                    m_Device.m_LastStartInTime = DateTime.Now;
                    // A state of 2 stores 0 and any other state stores 1. For example, iState 2
                    // gives m_nDIState 0, while iState 1 or 3 gives 1. On every start-input change
                    // the time is stored first.
                    m_Device.m_nDIState = (2 == iState) ? 0 : 1;
                    break;

                case eDIn.DIN_ERROR: //error-input (E)
                    m_Device.AuditMessage(Dionex.Chromeleon.Symbols.AuditLevel.Error, "Error input activated.");
                    break;
            }
        }


	    public void FireLogEvent( int iEvent)
	    {
		    // Nothing happens unless the event number is 11 and the license check passes; any
		    // other event is ignored.
		    if (iEvent == 11 && m_Device.IsCDSLicenseValid())
		    {
                // we are ready for next sample...
                CmLog.LOG("SetReady(true)");
                m_Device.SetReady(true);

                // During a manual run, the hold is cleared after the ready flag has been set.
                if (m_Device.IsManualRunning())
                {
                    m_Device.Hold(false);
                }

                // The ready audit line is written only while the trace flag is on.
                if (CmLog.m_bDecadeTraceOn)
                {
                    m_Device.AuditMessage(Dionex.Chromeleon.Symbols.AuditLevel.Normal, "Decade Elite: Ready");
                }
            }
	    }
	    #endregion
    }
}
