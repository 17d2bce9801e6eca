#pragma warning disable 1591

namespace DecadeEliteControllerLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// FHidden keeps this class out of type-library browsers, and ClassInterfaceType.None means COM
    /// sees only the events interface it implements, with no generated class interface.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class IDecadeEliteControllerEvents_SinkHelper : IDecadeEliteControllerEvents
    {
        /// <summary>
        /// Each callback has its own delegate field, public and null until assigned. A combined
        /// multicast delegate assigned here runs every handler it contains.
        /// </summary>
        public IDecadeEliteControllerEvents_LogErrorEventHandler m_LogErrorDelegate;

        public IDecadeEliteControllerEvents_FireDInsChangedEventHandler m_FireDInsChangedDelegate;

        public IDecadeEliteControllerEvents_FireLogEventEventHandler m_FireLogEventDelegate;

        /// <summary>
        /// The constructor sets this to zero, and no other code here assigns it. Its name and type
        /// match the int cookie that IConnectionPoint.Advise returns.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// The message is passed by ref, so a handler may replace the string and the new value
        /// flows back to the COM caller as a BStr. With a multicast delegate, each handler sees the
        /// previous handler's change. If no delegate is set, the call does nothing and the message
        /// is left as it was.
        /// </summary>
        public void LogError(int lErrCode, ref string pstrErrMsg)
        {
            if (this.m_LogErrorDelegate != null)
            {
                this.m_LogErrorDelegate(lErrCode, ref pstrErrMsg);
                return;
            }
        }

        /// <summary>
        /// Both ints are forwarded unchanged, with no range check. A null delegate drops the
        /// notification.
        /// </summary>
        public void FireDInsChanged(int lDIn, int lState)
        {
            if (this.m_FireDInsChangedDelegate != null)
            {
                this.m_FireDInsChangedDelegate(lDIn, lState);
                return;
            }
        }

        /// <summary>
        /// The event number is passed through exactly as received, and is ignored when no delegate
        /// is set.
        /// </summary>
        public void FireLogEvent(int lEvent)
        {
            if (this.m_FireLogEventDelegate != null)
            {
                this.m_FireLogEventDelegate(lEvent);
                return;
            }
        }

        /// <summary>
        /// Because the constructor is internal, only code in this assembly can create a sink. The
        /// explicit zero and null assignments match the fields' default values.
        /// </summary>
        internal IDecadeEliteControllerEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_LogErrorDelegate = null;
            this.m_FireDInsChangedDelegate = null;
            this.m_FireLogEventDelegate = null;
        }
    }

    /// <summary>
    /// With ComImport, the Guid acts as the CLSID, so `new DecadeEliteControllerClass()` makes the
    /// runtime create the registered COM object rather than a managed one. ComSourceInterfaces
    /// names the event interface in a double-null-terminated list. The runtime uses that list to
    /// back the extern events below.
    /// </summary>
    [Guid("FB934A7C-2946-4B9C-95FD-0F62A0E60391")]
    [ComSourceInterfaces("DecadeEliteControllerLib.IDecadeEliteControllerEvents\0\0")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport()]
    public class DecadeEliteControllerClass : IDecadeEliteController, DecadeEliteController, IDecadeEliteControllerEvents_Event
    {
        /// <summary>
        /// Every method has no managed body. InternalCall routes the call to the underlying COM
        /// object. PreserveSig hands the int result back unchanged instead of turning a failure
        /// into an exception, so callers must check it themselves.
        /// </summary>
        [DispId(5001)]
        [return: MarshalAs(UnmanagedType.I4)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        public virtual extern int SetConfigSettings([MarshalAs(UnmanagedType.Struct), In, Out] ref object pvConfig, [MarshalAs(UnmanagedType.BStr), In, Out] ref string pstrErrMsg);

        /// <summary>
        /// Marshaling an object as UnmanagedType.Struct sends it as a VARIANT. Because the
        /// parameter is In/Out, the COM side may replace the settings object. nTriggerType travels
        /// one way only.
        /// </summary>
        [DispId(5008)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I4)]
        public virtual extern int DownloadSettings([MarshalAs(UnmanagedType.Struct), In, Out] ref object pSettings, [In] int nTriggerType, [In, Out] ref int pnErrCode, [MarshalAs(UnmanagedType.BStr), In, Out] ref string pstrErrMsg);

        /// <summary>
        /// plNumPoints is In/Out, so its value on return may differ from the value passed in. The
        /// data comes back in the pvData VARIANT.
        /// </summary>
        [DispId(5013)]
        [return: MarshalAs(UnmanagedType.I4)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        public virtual extern int GetChromTraceData([In] int nTraceNumber, [In, Out] ref int plNumPoints, [MarshalAs(UnmanagedType.Struct), In, Out] ref object pvData);

        /// <summary>
        /// This method fills two separate VARIANTs, pvSecData and pvPtData, alongside the shared
        /// point count.
        /// </summary>
        [DispId(5014)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I4)]
        public virtual extern int GetAuxTraceData([In] int nTraceNumber, [In, Out] ref int plNumPoints, [MarshalAs(UnmanagedType.Struct), In, Out] ref object pvSecData, [MarshalAs(UnmanagedType.Struct), In, Out] ref object pvPtData);

        /// <summary>
        /// Only dExtendTime is input-only. The error code and ErrMsg follow the same by-ref pattern
        /// as the other run methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        [DispId(5021)]
        [return: MarshalAs(UnmanagedType.I4)]
        public virtual extern int ExtendRun([In] double dExtendTime, [In, Out] ref int plErrCode, [MarshalAs(UnmanagedType.BStr), In, Out] ref string ErrMsg);

        /// <summary>
        /// StartRun and AbortRun take nothing but the error pair, so any result detail arrives
        /// through plErrCode and pstrErrMsg as well as the int return.
        /// </summary>
        [DispId(5022)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I4)]
        public virtual extern int StartRun([In, Out] ref int plErrCode, [MarshalAs(UnmanagedType.BStr), In, Out] ref string pstrErrMsg);

        [DispId(5023)]
        [return: MarshalAs(UnmanagedType.I4)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        public virtual extern int AbortRun([In, Out] ref int plErrCode, [MarshalAs(UnmanagedType.BStr), In, Out] ref string pstrErrMsg);

        /// <summary>
        /// pvData is a single VARIANT used in both directions, so the caller's value may be
        /// overwritten on return.
        /// </summary>
        [DispId(5024)]
        [return: MarshalAs(UnmanagedType.I4)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        public virtual extern int DoDirectControl([MarshalAs(UnmanagedType.Struct), In, Out] ref object pvData, [In, Out] ref int plErrCode, [MarshalAs(UnmanagedType.BStr), In, Out] ref string pstrErrMsg);

        /// <summary>
        /// The request and response are separate In/Out VARIANTs, and either may be changed by the
        /// call.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I4)]
        [DispId(5025)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        public virtual extern int DoRequestResponse([MarshalAs(UnmanagedType.Struct), In, Out] ref object pvRequest, [MarshalAs(UnmanagedType.Struct), In, Out] ref object pvResponse, [In, Out] ref int plErrCode, [MarshalAs(UnmanagedType.BStr), In, Out] ref string pstrErrMsg);

        /// <summary>
        /// The status arrives in the pvStatus VARIANT. The int return, plErrCode and pstrErrMsg
        /// each carry their own result.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I4)]
        [DispId(5027)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        public virtual extern int GetDeviceStatus([MarshalAs(UnmanagedType.Struct), In, Out] ref object pvStatus, [In, Out] ref int plErrCode, [MarshalAs(UnmanagedType.BStr), In, Out] ref string pstrErrMsg);

        /// <summary>
        /// This method is declared out of DispId order. On a dispatch interface, calls bind by
        /// DispId, so order does not matter, but each DispId must match the interface.
        /// </summary>
        [DispId(5055)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I4)]
        public virtual extern int GetChromTraceDataDbl([In] int nTraceNumber, [In, Out] ref int plNumPoints, [MarshalAs(UnmanagedType.Struct), In, Out] ref object pvData);

        /// <summary>
        /// Connect and Disconnect use the same error-code and BStr-message pair as the run methods.
        /// </summary>
        [DispId(5042)]
        [return: MarshalAs(UnmanagedType.I4)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        public virtual extern int Connect([In, Out] ref int plErrCode, [MarshalAs(UnmanagedType.BStr), In, Out] ref string pstrErrMsg);

        [return: MarshalAs(UnmanagedType.I4)]
        [DispId(5043)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        public virtual extern int Disconnect([In, Out] ref int plErrCode, [MarshalAs(UnmanagedType.BStr), In, Out] ref string pstrErrMsg);

        /// <summary>
        /// These extern events are backed by the runtime through ComSourceInterfaces. Adding a
        /// handler hooks it to the COM object's connection point for IDecadeEliteControllerEvents.
        /// </summary>
        public virtual extern event IDecadeEliteControllerEvents_LogErrorEventHandler LogError;

        public virtual extern event IDecadeEliteControllerEvents_FireDInsChangedEventHandler FireDInsChanged;

        public virtual extern event IDecadeEliteControllerEvents_FireLogEventEventHandler FireLogEvent;
    }

    /// <summary>
    /// InterfaceIsIDispatch sends every call through IDispatch.Invoke by DispId. Changing a DispId
    /// here breaks the binding, while reordering the members does not.
    /// </summary>
    [Guid("BA903388-C2E2-4CD5-9892-252816D9DF5C")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport()]
    public interface IDecadeEliteController
    {
        [return: MarshalAs(UnmanagedType.I4)]
        [DispId(5001)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        int SetConfigSettings([MarshalAs(UnmanagedType.Struct), In, Out] ref object pvConfig, [MarshalAs(UnmanagedType.BStr), In, Out] ref string pstrErrMsg);

        [DispId(5008)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I4)]
        int DownloadSettings([MarshalAs(UnmanagedType.Struct), In, Out] ref object pSettings, [In] int nTriggerType, [In, Out] ref int pnErrCode, [MarshalAs(UnmanagedType.BStr), In, Out] ref string pstrErrMsg);

        [return: MarshalAs(UnmanagedType.I4)]
        [DispId(5013)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        int GetChromTraceData([In] int nTraceNumber, [In, Out] ref int plNumPoints, [MarshalAs(UnmanagedType.Struct), In, Out] ref object pvData);

        [DispId(5014)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I4)]
        int GetAuxTraceData([In] int nTraceNumber, [In, Out] ref int plNumPoints, [MarshalAs(UnmanagedType.Struct), In, Out] ref object pvSecData, [MarshalAs(UnmanagedType.Struct), In, Out] ref object pvPtData);

        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        [DispId(5021)]
        [return: MarshalAs(UnmanagedType.I4)]
        int ExtendRun([In] double dExtendTime, [In, Out] ref int plErrCode, [MarshalAs(UnmanagedType.BStr), In, Out] ref string ErrMsg);

        [return: MarshalAs(UnmanagedType.I4)]
        [DispId(5022)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        int StartRun([In, Out] ref int plErrCode, [MarshalAs(UnmanagedType.BStr), In, Out] ref string pstrErrMsg);

        [return: MarshalAs(UnmanagedType.I4)]
        [DispId(5023)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        int AbortRun([In, Out] ref int plErrCode, [MarshalAs(UnmanagedType.BStr), In, Out] ref string pstrErrMsg);

        [DispId(5024)]
        [return: MarshalAs(UnmanagedType.I4)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        int DoDirectControl([MarshalAs(UnmanagedType.Struct), In, Out] ref object pvData, [In, Out] ref int plErrCode, [MarshalAs(UnmanagedType.BStr), In, Out] ref string pstrErrMsg);

        [return: MarshalAs(UnmanagedType.I4)]
        [DispId(5025)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        int DoRequestResponse([MarshalAs(UnmanagedType.Struct), In, Out] ref object pvRequest, [MarshalAs(UnmanagedType.Struct), In, Out] ref object pvResponse, [In, Out] ref int plErrCode, [MarshalAs(UnmanagedType.BStr), In, Out] ref string pstrErrMsg);

        [return: MarshalAs(UnmanagedType.I4)]
        [DispId(5027)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        int GetDeviceStatus([MarshalAs(UnmanagedType.Struct), In, Out] ref object pvStatus, [In, Out] ref int plErrCode, [MarshalAs(UnmanagedType.BStr), In, Out] ref string pstrErrMsg);

        [DispId(5055)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I4)]
        int GetChromTraceDataDbl([In] int nTraceNumber, [In, Out] ref int plNumPoints, [MarshalAs(UnmanagedType.Struct), In, Out] ref object pvData);

        [DispId(5042)]
        [return: MarshalAs(UnmanagedType.I4)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        int Connect([In, Out] ref int plErrCode, [MarshalAs(UnmanagedType.BStr), In, Out] ref string pstrErrMsg);

        [DispId(5043)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I4)]
        int Disconnect([In, Out] ref int plErrCode, [MarshalAs(UnmanagedType.BStr), In, Out] ref string pstrErrMsg);
    }

    /// <summary>
    /// The COM object raises these callbacks by DispId 1, 2 and 3. Any implementation, including
    /// the sink helper, must keep the same parameter types, including the by-ref BStr on LogError.
    /// </summary>
    [Guid("BE9E985C-7574-429A-AAE0-3417F1B4DB09")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [ComImport()]
    public interface IDecadeEliteControllerEvents
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void LogError([In] int lErrCode, [MarshalAs(UnmanagedType.BStr), In, Out] ref string pstrErrMsg);

        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        [DispId(2)]
        void FireDInsChanged([In] int lDIn, [In] int lState);

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void FireLogEvent([In] int lEvent);
    }

    /// <summary>
    /// ComVisible(false) keeps the delegate types managed-only. Their signatures copy the matching
    /// event-interface methods so the sink helper can forward arguments directly.
    /// </summary>
    [ComVisible(false)]
    public delegate void IDecadeEliteControllerEvents_FireDInsChangedEventHandler(int lDIn, int lState);

    [ComVisible(false)]
    public delegate void IDecadeEliteControllerEvents_FireLogEventEventHandler(int lEvent);

    /// <summary>
    /// The BStr attribute on the ref string matches the LogError callback, so a handler's
    /// replacement message marshals back in the same form.
    /// </summary>
    [ComVisible(false)]
    public delegate void IDecadeEliteControllerEvents_LogErrorEventHandler(int lErrCode, [MarshalAs(UnmanagedType.BStr)] ref string pstrErrMsg);
}
