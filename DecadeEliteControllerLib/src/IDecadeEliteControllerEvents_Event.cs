namespace DecadeEliteControllerLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Managed event view of the outgoing interface IDecadeEliteControllerEvents. Adding a handler
    /// goes through IDecadeEliteControllerEvents_EventProvider, which advises a sink for it on the
    /// component's connection point.
    /// </summary>
    [ComEventInterface(typeof(IDecadeEliteControllerEvents), typeof(IDecadeEliteControllerEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface IDecadeEliteControllerEvents_Event
    {
        event IDecadeEliteControllerEvents_LogErrorEventHandler LogError;

        event IDecadeEliteControllerEvents_FireDInsChangedEventHandler FireDInsChanged;

        event IDecadeEliteControllerEvents_FireLogEventEventHandler FireLogEvent;
    }
}
