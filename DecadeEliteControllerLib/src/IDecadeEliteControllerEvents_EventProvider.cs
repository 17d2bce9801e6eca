/*
 * Bridges .NET event subscriptions to a COM connection point. Each add method gets the connection
 * point from the wrapped container when there is none yet, advises a new sink helper carrying one
 * handler, and records the helper with its cookie. Each remove method finds the first helper whose
 * delegate for that event equals the handler, unadvises it by cookie and drops it from the list.
 * Removing the last helper releases the connection point and nulls both it and the helper list, so
 * the next add starts over through Init. Adds and removes lock on the provider instance, so
 * subscription changes are serialized.
 */
namespace DecadeEliteControllerLib
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;

    internal sealed partial class IDecadeEliteControllerEvents_EventProvider : IDecadeEliteControllerEvents_Event, IDisposable
    {
        /// <summary>
        /// Set once by the constructor. Init queries it each time the connection point has to be
        /// acquired again.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink helper per subscription, in the order they were added. It is null before
        /// the first add and again after the last helper is removed.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means there is no live connection point. The add methods test this to decide
        /// whether Init must run.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Runs under the caller's lock and only while m_ConnectionPoint is null, because it
        /// replaces both the connection point and the helper list with fresh values.
        /// </summary>
        private void Init()
        {
            IConnectionPoint ppCP = null;
            // The interface ID passed to FindConnectionPoint, built from a fixed 16-byte array.
            Guid iID = new Guid(new byte[] { 
                0x5c, 0x98, 0x9e, 190, 0x74, 0x75, 0x9a, 0x42, 170, 0xe0, 0x34, 0x17, 0xf1, 180, 0xdb, 9
             });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref iID, out ppCP);
            this.m_ConnectionPoint = ppCP;
            this.m_aEventSinkHelpers = new ArrayList();
        }

        public void add_LogError(DecadeEliteControllerLib.IDecadeEliteControllerEvents_LogErrorEventHandler handler)
        {
            // Locks on the provider itself so concurrent adds and removes cannot interleave their
            // list and connection-point updates.
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                IDecadeEliteControllerEvents_SinkHelper helper = new IDecadeEliteControllerEvents_SinkHelper();
                int pdwCookie = 0;
                // Advise runs before the helper is stored, so if it throws, the list stays
                // unchanged and the handler is not subscribed.
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                // The remove methods pass this cookie to Unadvise to detach exactly this sink.
                helper.m_dwCookie = pdwCookie;
                helper.m_LogErrorDelegate = handler;
                // Adding the same handler twice creates two helpers and two advisories, and each
                // remove call detaches only one of them.
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same steps as add_LogError, but the handler goes into the FireDInsChanged slot.
        /// </summary>
        public void add_FireDInsChanged(DecadeEliteControllerLib.IDecadeEliteControllerEvents_FireDInsChangedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                IDecadeEliteControllerEvents_SinkHelper helper = new IDecadeEliteControllerEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_FireDInsChangedDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same steps as add_LogError, but the handler goes into the FireLogEvent slot.
        /// </summary>
        public void add_FireLogEvent(DecadeEliteControllerLib.IDecadeEliteControllerEvents_FireLogEventEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                IDecadeEliteControllerEvents_SinkHelper helper = new IDecadeEliteControllerEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_FireLogEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        public IDecadeEliteControllerEvents_EventProvider(object pContainer)
        {
            // This is a direct cast, so an object that does not implement
            // IConnectionPointContainer throws InvalidCastException here rather than at the first
            // subscription.
            this.m_ConnectionPointContainer = (IConnectionPointContainer)pContainer;
        }

        public void Dispose()
        {
            // Detaches sinks through ReleaseSinks, then suppresses finalization because that
            // cleanup has already run.
            this.ReleaseSinks();
            GC.SuppressFinalize(this);
        }

        public void remove_FireDInsChanged(DecadeEliteControllerLib.IDecadeEliteControllerEvents_FireDInsChangedEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                // The list is null when nothing was ever added or the last helper was already
                // removed, and the call then does nothing.
                if (this.m_aEventSinkHelpers != null)
                {
                    // The count is captured before any removal. The loop still stays in range
                    // because it breaks right after its single RemoveAt.
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IDecadeEliteControllerEvents_SinkHelper helper = (IDecadeEliteControllerEvents_SinkHelper)this.m_aEventSinkHelpers[i];
                        // Helpers made for other events leave this slot null, so they are skipped.
                        // Only the first match is removed, and a handler that was never added
                        // leaves everything unchanged.
                        if ((helper.m_FireDInsChangedDelegate != null) && helper.m_FireDInsChangedDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // With count 3 and a match at index 1, the helper is removed and the
                            // loop ends with two left. With count 1, the list is now empty, so the
                            // connection point is released below.
                            if (count > 1)
                            {
                                break;
                            }
                            // Releasing the connection point and nulling both fields returns the
                            // provider to its starting state, so a later add calls Init again.
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same logic as remove_FireDInsChanged, but matching on the FireLogEvent delegate.
        /// </summary>
        public void remove_FireLogEvent(DecadeEliteControllerLib.IDecadeEliteControllerEvents_FireLogEventEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IDecadeEliteControllerEvents_SinkHelper helper = (IDecadeEliteControllerEvents_SinkHelper)this.m_aEventSinkHelpers[i];
                        if ((helper.m_FireLogEventDelegate != null) && helper.m_FireLogEventDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count > 1)
                            {
                                break;
                            }
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same logic as remove_FireDInsChanged, but matching on the LogError delegate.
        /// </summary>
        public void remove_LogError(DecadeEliteControllerLib.IDecadeEliteControllerEvents_LogErrorEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IDecadeEliteControllerEvents_SinkHelper helper = (IDecadeEliteControllerEvents_SinkHelper)this.m_aEventSinkHelpers[i];
                        if ((helper.m_LogErrorDelegate != null) && helper.m_LogErrorDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count > 1)
                            {
                                break;
                            }
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }
}
