namespace DecadeEliteControllerLib
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;

    /// <summary>
    /// The events of the provider in the form C# accepts, each served by the add_ and remove_
    /// methods of the other half, and the finalizer that unadvises every sink still attached.
    /// </summary>
    internal sealed partial class IDecadeEliteControllerEvents_EventProvider
    {
        event IDecadeEliteControllerEvents_LogErrorEventHandler IDecadeEliteControllerEvents_Event.LogError
        {
            add { this.add_LogError(value); }
            remove { this.remove_LogError(value); }
        }

        event IDecadeEliteControllerEvents_FireDInsChangedEventHandler IDecadeEliteControllerEvents_Event.FireDInsChanged
        {
            add { this.add_FireDInsChanged(value); }
            remove { this.remove_FireDInsChanged(value); }
        }

        event IDecadeEliteControllerEvents_FireLogEventEventHandler IDecadeEliteControllerEvents_Event.FireLogEvent
        {
            add { this.add_FireLogEvent(value); }
            remove { this.remove_FireLogEvent(value); }
        }

        ~IDecadeEliteControllerEvents_EventProvider()
        {
            this.ReleaseSinks();
        }

        /// <summary>
        /// Unadvises every sink and releases the connection point. Nothing is done while no
        /// handler is attached; failures of the component are not passed on.
        /// </summary>
        private void ReleaseSinks()
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IDecadeEliteControllerEvents_SinkHelper helper = (IDecadeEliteControllerEvents_SinkHelper)this.m_aEventSinkHelpers[i];
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                    this.m_ConnectionPoint = null;
                    this.m_aEventSinkHelpers = null;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }
}
