using System.Runtime.InteropServices;
using Torretia.Torrerix.Base;

namespace Torretia.CmDetBase_Driver
{
    /// <summary>
    /// emulate the object just like a detector controller
    /// </summary>
    public class CmDet_Controller
    {

        public const uint cuiRPCError = 0x800706BA;
        /// <summary>
        /// is the device alive
        /// </summary>
        private bool m_bAlive = true;
        
        /// <summary>
        /// Only way to revive the device once a wrapper or ProcessFailure has marked it dead. Every
        /// change made here is logged; the one made in ProcessFailure is not.
        /// </summary>
        public void SetAlive(bool bAlive)
        {
            CmLog.LOG("CmDet_Controller SetAlive->" + (bAlive ? "true" : "false"));
            m_bAlive = bAlive;
        }
        
        /// <summary>
        /// Every wrapper checks this before calling its Cntl override, so each wrapper call made
        /// while the device is dead writes a log line.
        /// </summary>
        public bool IsAlive()
        {
            if (!m_bAlive)
                CmLog.LOG("CmDet_Controller IsAlive->false");
            return m_bAlive;
        }
        
        /// <summary>
        /// Counts failed ProcessFailure calls for the life of the object; no member of this class
        /// resets it, not even SetAlive(true).
        /// </summary>
        private int m_iFailureCount;
        
        public void ProcessFailure(bool bFailed)
        {
            // Only failures are counted, and the increment happens before the comparison: failures
            // one to three leave the device alive, and the fourth and every later one mark it dead.
            if (bFailed && ++m_iFailureCount > 3)
                m_bAlive = false;
        }

        /// <devdoc>
        ///     Emulate the InstMgrLib.IInstMgrCntl_ExtendedDetector methods
        ///         The following comments are snipped from the InstMgrLib.IInstMgrCntl_ExtendedDetector:
        /// </devdoc>
        /// <summary>
        /// Abort run
        /// </summary>
        /// <param name="plErrCode">HRESULT error code, SUCCESS or list of above error codes.  Invalid if method returns failure</param>
        /// <param name="pstrErrMsg">Optional error message provided by the instrument to indicate the nature of the error. Will be empty if no error message is available</param>
        /// <returns>HRESULT success failure</returns>
        public  virtual int CntlAbortRun(ref int plErrCode, ref string pstrErrMsg) { return 0; }

        /// <summary>
        /// Establishes communication between the controlling application and the instrument.
        /// </summary>
        /// <param name="plErrCode">HRESULT error code, SUCCESS or list of above error codes.  Invalid if method returns failure</param>
        /// <param name="pstrErrMsg">Optional error message provided by the instrument to indicate the nature of the error. Will be empty if no error message is available</param>
        /// <returns>HRESULT success failure</returns>
        public virtual int CntlConnect(ref int plErrCode, ref string pstrErrMsg) { return 0; }

        /// <summary>
        /// Disconnect connection between the controlling application and the instrument.
        /// </summary>
        /// <param name="plErrCode">HRESULT error code, SUCCESS or list of above error codes.  Invalid if method returns failure</param>
        /// <param name="pstrErrMsg">Optional error message provided by the instrument to indicate the nature of the error. Will be empty if no error message is available</param>
        /// <returns>HRESULT success failure</returns>
        public virtual int CntlDisconnect(ref int plErrCode, ref string pstrErrMsg) { return 0; }

        /// <summary>
        /// Send a direct control word
        /// </summary>
        /// <param name="pvData">Data, opaque to the client, used to control instrument directly by vendor defined ID - into elite</param>
        /// <param name="plErrCode">HRESULT error code, SUCCESS or list of above error codes.  Invalid if method returns failure</param>
        /// <param name="pstrErrMsg">Optional error message provided by the instrument to indicate the nature of the error. Will be empty if no error message is available</param>
        /// <returns>HRESULT success failure</returns>
        public virtual int CntlDoDirectControl(ref object pvData, ref int plErrCode, ref string pstrErrMsg) { return 0; }

        /// <summary>
        /// Send a request control word to the elite and get the corresponding 
        /// repsonses from the instrument.
        /// </summary>
        /// <param name="pvInData">Request pass to instrument</param>
        /// <param name="pvOutData">Resopnses from instrument</param>
        /// <param name="plErrCode">HRESULT error code, SUCCESS or list of above error codes.  Invalid if method returns failure</param>
        /// <param name="pstrErrMsg">Optional error message provided by the instrument to indicate the nature of the error. Will be empty if no error message is available</param>
        /// <returns>HRESULT success failure</returns>
        public virtual int CntlDoRequestResponse(ref object pvInData, ref object pvOutData, ref int plErrCode, ref string pstrErrMsg) { return 0; }

        /// <summary>
        /// Download settings to the instrument.
        /// </summary>
        /// <param name="pSettings">Settings container containing all settings to apply to the instrument.</param>
        /// <param name="nTriggerType">Controller this event will control [START or STOP]. Used by Elite to determine which group of events to act upon.</param>        
        /// <param name="pnErrCode">HRESULT error code, SUCCESS or list of above error codes.  Invalid if method returns failure</param>
        /// <param name="pstrErrMsg">Optional error message provided by the instrument to indicate the nature of the error. Will be empty if no error message is available</param>
        /// <returns>HRESULT success failure</returns>
        public virtual int CntlDownloadSettings(
                                                    ref object pSettings, 
                                                    int nTriggerType,
                                                    ref int pnErrCode, 
                                                    ref string pstrErrMsg) { return 0; }

        /// <param name="plErrCode">HRESULT error code, SUCCESS or list of above error codes.  Invalid if method returns failure</param>
        /// <param name="ErrMsg">Optional error message provided by the instrument to indicate the nature of the error. Will be empty if no error message is available</param>
        /// <returns>HRESULT success failure</returns>
        public virtual int CntlExtendRun(double dExtendTime, ref int plErrCode, ref string ErrMsg) { return 0; }

        /// <summary>
        /// Get auxiliary trace data
        /// </summary>
        /// <param name="nTraceNumber">Trace Number to read</param>
        /// <param name="plNumPoints">Number of points read into buffers</param>
        /// <param name="pvSecData">Values of trace, will be InstMgrCntlMx_Controller float values.  No time stamps. Time stamps for second generation detectors are meaningless anyways</param>
        /// <param name="pvPtData">Points in which trace reading was taken. Will be 32-bit integers</param>
        /// <returns>HRESULT success failure</returns>
        public virtual int CntlGetAuxTraceData(int nTraceNumber, ref int plNumPoints, ref object pvSecData, ref object pvPtData) { return 0; }

        /// <summary>
        /// Get chromatogram trace data
        /// </summary>
        public virtual int CntlGetChromTraceData(int nTraceNumber, ref int plNumPoints, ref object pvData) { return 0; }

        //plus double version
        /// <summary>
        /// Get chromatogram trace data in double
        /// </summary>
        public virtual int CntlGetChromTraceDataDbl(int nTraceNumber, ref int plNumPoints, ref object pvData) { return 0; }

        /// <summary>
        /// Get instrument device status in opaque objects
        ///     vStatus is CombinedStatusStruct
        /// </summary>
        /// <param name="pvStatus">Opaque, user friendly status container</param>
        public virtual int CntlGetDeviceStatus(ref object pvStatus, ref int plErrCode, ref string pstrErrMsg) { return 0; }

        /// <summary>
        /// Store config to PC DB
        /// </summary>
        public virtual int CntlSetConfigSettings(ref object pvConfig, ref string pstrErrMsg) { return 0; }

        /// <summary>
        /// Start run, which will perform an injection, set up the the simulation 
        /// parameters and set the instrument for injecting a sample and running
        /// it through.
        /// </summary>
        /// <param name="plErrCode">HRESULT error code, SUCCESS or list of above error codes.  Invalid if method returns failure</param>
        /// <param name="pstrErrMsg">Optional error message provided by the instrument to indicate the nature of the error. Will be empty if no error message is available</param>
        /// <returns>HRESULT success failure</returns>
        public virtual int CntlStartRun(ref int plErrCode, ref string pstrErrMsg) { return 0; }

        /// <summary>
        /// Release all resource
        /// </summary>
        public virtual void CntlRelease()
        { 
        }

        /// <summary>
        /// Test connection
        /// </summary>
        public virtual void CntlTestConnect()
        { 
        }


        public bool IsRPCError(uint uiErrCode)
        {
            return cuiRPCError == uiErrCode;
        }



        /// <summary>
        /// All public wrappers below share this pattern: skip the Cntl override when the device is
        /// dead, otherwise forward to it, and on a COM error decide whether to mark the device dead
        /// before rethrowing.
        /// </summary>
        public int AbortRun(ref int plErrCode, ref string pstrErrMsg)
        {
            int iRet = 0;
            // A dead device returns 0 without touching the ref outputs, so the caller gets the
            // success value plus whatever error code and message it passed in.
            if (!IsAlive())
                return iRet;
            try
            {
                // Dispatches to the subclass override; the base version does nothing and returns
                // 0.
                iRet = CntlAbortRun(ref plErrCode, ref pstrErrMsg);
            }
            catch (COMException e )
            {
                // ErrorCode is a signed int HRESULT. In the default unchecked context the cast
                // keeps its bits, so failure codes compare as unsigned values; for example -1
                // becomes 0xFFFFFFFF.
                if (IsRPCError((uint)e.ErrorCode))
                {
                    SetAlive(false);
                }
                // Rethrown after marking so the caller still sees the failure. Only COMException
                // reaches this handler; any other exception passes through and leaves the alive
                // state unchanged.
                throw e;
            }
            return iRet ;
        }


        /// <summary>
        /// Connect is skipped as well while the device is dead, so reconnecting needs
        /// SetAlive(true) first.
        /// </summary>
        public int Connect(ref int plErrCode, ref string pstrErrMsg)
        {
            int iRet = 0;
            if (!IsAlive())
                return iRet;
            try
            {
                iRet = CntlConnect(ref plErrCode, ref pstrErrMsg);
            }
            catch (COMException e)
            {
                if (IsRPCError((uint)e.ErrorCode))
                {
                    SetAlive(false);
                }
                throw e;
            }
            return iRet ;
        }

        public int Disconnect(ref int plErrCode, ref string pstrErrMsg)
        {
            int iRet = 0;
            // While dead this returns 0 without reaching the instrument, so the caller cannot tell
            // a skipped disconnect from a successful one.
            if (!IsAlive())
                return iRet;
            try
            {
                iRet = CntlDisconnect(ref plErrCode, ref pstrErrMsg);
            }
            catch (COMException e)
            {
                if (IsRPCError((uint)e.ErrorCode))
                {
                    SetAlive(false);
                }
                throw e;
            }
            return iRet ;
        }

        public int DoDirectControl(ref object pvData, ref int plErrCode, ref string pstrErrMsg)
        {
            int iRet = 0;
            // pvData is not sent while the device is dead, and the caller is not told.
            if (!IsAlive())
                return iRet;
            try
            {
                iRet = CntlDoDirectControl(ref pvData, ref plErrCode, ref pstrErrMsg);
            }
            catch (COMException e)
            {
                if (IsRPCError((uint)e.ErrorCode))
                {
                    SetAlive(false);
                }
                throw e;
            }
            return iRet;
        }

        public int DoRequestResponse(ref object pvInData, ref object pvOutData, ref int plErrCode, ref string pstrErrMsg)
        {
            int iRet = 0;
            // While dead, pvOutData keeps whatever the caller passed in and must not be read as a
            // response.
            if (!IsAlive())
                return iRet;
            try
            {
                iRet = CntlDoRequestResponse(ref pvInData, ref pvOutData, ref plErrCode, ref pstrErrMsg);
            }
            catch (COMException e)
            {
                if (IsRPCError((uint)e.ErrorCode))
                {
                    SetAlive(false);
                }
                throw e;
            }
            return iRet ;
        }

        /// <summary>
        /// nTriggerType is forwarded unchanged; no range check is made here.
        /// </summary>
        public int DownloadSettings(ref object pSettings, int nTriggerType, ref int pnErrCode, ref string pstrErrMsg)
        {
            int iRet = 0;
            if (!IsAlive())
                return iRet;
            try
            {
                iRet = CntlDownloadSettings(ref pSettings, nTriggerType, ref pnErrCode, ref pstrErrMsg);
            }
            catch (COMException e)
            {
                if (IsRPCError((uint)e.ErrorCode))
                {
                    SetAlive(false);
                }
                throw e;
            }
            return iRet;
        }

        /// <summary>
        /// dExtendTime is forwarded unchanged; zero or negative values are left to the override.
        /// </summary>
        public int ExtendRun(double dExtendTime, ref int plErrCode, ref string ErrMsg)
        {
            int iRet = 0;
            if (!IsAlive())
                return iRet;
            try
            {
                iRet = CntlExtendRun(dExtendTime, ref plErrCode, ref ErrMsg);
            }
            catch (COMException e)
            {
                if (IsRPCError((uint)e.ErrorCode))
                {
                    SetAlive(false);
                }
                throw e;
            }
            return iRet;
        }

        /// <summary>
        /// While dead, plNumPoints and both buffers stay as passed in. Callers should size their
        /// reads from plNumPoints only when this call actually reached the override.
        /// </summary>
        public int GetAuxTraceData(int nTraceNumber, ref int plNumPoints, ref object pvSecData, ref object pvPtData)
        {
            int iRet = 0;
            if (!IsAlive())
                return iRet;
            try
            {
                iRet = CntlGetAuxTraceData(nTraceNumber, ref plNumPoints, ref pvSecData, ref pvPtData);
            }
            catch (COMException e)
            {
                if (IsRPCError((uint)e.ErrorCode))
                {
                    SetAlive(false);
                }
                throw e;
            }
            return iRet;
        }

        /// <summary>
        /// Same rule as GetAuxTraceData: while dead, plNumPoints and pvData are returned untouched.
        /// </summary>
        public int GetChromTraceData(int nTraceNumber, ref int plNumPoints, ref object pvData)
        {
            int iRet = 0;
            if (!IsAlive())
                return iRet;
            try
            {
                iRet = CntlGetChromTraceData(nTraceNumber, ref plNumPoints, ref pvData);
            }
            catch (COMException e)
            {
                if (IsRPCError((uint)e.ErrorCode))
                {
                    SetAlive(false);
                }
                throw e;
            }
            return iRet;
        }

        /// <summary>
        /// Double variant of GetChromTraceData with the same dead-device behaviour.
        /// </summary>
        public int GetChromTraceDataDbl(int nTraceNumber, ref int plNumPoints, ref object pvData)
        {
            int iRet = 0;
            if (!IsAlive())
                return iRet;
            try
            {
                iRet = CntlGetChromTraceDataDbl(nTraceNumber, ref plNumPoints, ref pvData);
            }
            catch (COMException e)
            {
                if (IsRPCError((uint)e.ErrorCode))
                {
                    SetAlive(false);
                }
                throw e;
            }
            return iRet;
        }

        public int GetDeviceStatus(ref object pvStatus, ref int plErrCode, ref string pstrErrMsg)
        {
            int iRet = 0;
            if (!IsAlive())
                return iRet;
            try
            {
                iRet = CntlGetDeviceStatus(ref pvStatus, ref plErrCode, ref pstrErrMsg);
            }
            catch (COMException e)
            {
                // This is the only wrapper that logs the exception. It logs before the IsRPCError
                // check, so the code is recorded whether or not the device ends up marked dead.
                string msg = string.Format("Controller GetDeviceStatus: caought exception {0} {1}", e.Message, e.ErrorCode);
                CmLog.LOG(msg);
                if (IsRPCError((uint)e.ErrorCode))
                {
                    SetAlive(false);
                }
                throw e;
            }
            return iRet;
        }

        /// <summary>
        /// This has no error-code parameter; while dead only the message ref comes back, unchanged
        /// from the caller's value.
        /// </summary>
        public int SetConfigSettings(ref object pvConfig, ref string pstrErrMsg)
        {
            int iRet = 0;
            if (!IsAlive())
                return iRet;
            try
            {
                iRet = CntlSetConfigSettings(ref pvConfig, ref pstrErrMsg);
            }
            catch (COMException e)
            {
                if (IsRPCError((uint)e.ErrorCode))
                {
                    SetAlive(false);
                }
                throw e;
            }
            return iRet ;
        }

        /// <summary>
        /// A skipped StartRun also returns 0, so while the device is dead a caller sees success
        /// even though no run was started.
        /// </summary>
        public int StartRun(ref int plErrCode, ref string pstrErrMsg)
        {
            int iRet = 0;
            if (!IsAlive())
                return iRet;
            try
            {
                iRet = CntlStartRun(ref plErrCode, ref pstrErrMsg);
            }
            catch (COMException e)
            {
                if (IsRPCError((uint)e.ErrorCode))
                {
                    SetAlive(false);
                }
                throw e;
            }
            return iRet;
        }



    }
}
