/*
 * Connects each event of the encoder event interface, implemented explicitly, to the provider's
 * add_ and remove_ methods. It also holds the clean-up that gives back every sink still advised.
 * Because the events are explicit, a caller reaches them only through a _IWMEncoderEvents_Event
 * reference, as Program does. Finalize unadvises each sink by its cookie and then releases the
 * connection point.
 */
namespace WMEncoderLib
{
    using System;
    using System.Runtime.InteropServices;

    internal sealed partial class _IWMEncoderEvents_EventProvider
    {
        // The interface's events, each through the provider's own add_ and remove_ method.
        event WMEncoderLib._IWMEncoderEvents_OnStateChangeEventHandler WMEncoderLib._IWMEncoderEvents_Event.OnStateChange
        {
            // The accessors only forward, so what an add or a remove does is decided entirely by
            // add_ and remove_.
            add { add_OnStateChange(value); }
            remove { remove_OnStateChange(value); }
        }

        event WMEncoderLib._IWMEncoderEvents_OnErrorEventHandler WMEncoderLib._IWMEncoderEvents_Event.OnError
        {
            add { add_OnError(value); }
            remove { remove_OnError(value); }
        }

        event WMEncoderLib._IWMEncoderEvents_OnArchiveStateChangeEventHandler WMEncoderLib._IWMEncoderEvents_Event.OnArchiveStateChange
        {
            add { add_OnArchiveStateChange(value); }
            remove { remove_OnArchiveStateChange(value); }
        }

        event WMEncoderLib._IWMEncoderEvents_OnConfigChangeEventHandler WMEncoderLib._IWMEncoderEvents_Event.OnConfigChange
        {
            add { add_OnConfigChange(value); }
            remove { remove_OnConfigChange(value); }
        }

        event WMEncoderLib._IWMEncoderEvents_OnClientConnectEventHandler WMEncoderLib._IWMEncoderEvents_Event.OnClientConnect
        {
            add { add_OnClientConnect(value); }
            remove { remove_OnClientConnect(value); }
        }

        event WMEncoderLib._IWMEncoderEvents_OnClientDisconnectEventHandler WMEncoderLib._IWMEncoderEvents_Event.OnClientDisconnect
        {
            add { add_OnClientDisconnect(value); }
            remove { remove_OnClientDisconnect(value); }
        }

        event WMEncoderLib._IWMEncoderEvents_OnSourceStateChangeEventHandler WMEncoderLib._IWMEncoderEvents_Event.OnSourceStateChange
        {
            add { add_OnSourceStateChange(value); }
            remove { remove_OnSourceStateChange(value); }
        }

        event WMEncoderLib._IWMEncoderEvents_OnIndexerStateChangeEventHandler WMEncoderLib._IWMEncoderEvents_Event.OnIndexerStateChange
        {
            add { add_OnIndexerStateChange(value); }
            remove { remove_OnIndexerStateChange(value); }
        }

        event WMEncoderLib._IWMEncoderEvents_OnAcquireCredentialsEventHandler WMEncoderLib._IWMEncoderEvents_Event.OnAcquireCredentials
        {
            add { add_OnAcquireCredentials(value); }
            remove { remove_OnAcquireCredentials(value); }
        }

        event WMEncoderLib._IWMEncoderEvents_OnDeviceControlStateChangeEventHandler WMEncoderLib._IWMEncoderEvents_Event.OnDeviceControlStateChange
        {
            add { add_OnDeviceControlStateChange(value); }
            remove { remove_OnDeviceControlStateChange(value); }
        }

        event WMEncoderLib._IWMEncoderEvents_OnClientDNSNameResolvedEventHandler WMEncoderLib._IWMEncoderEvents_Event.OnClientDNSNameResolved
        {
            add { add_OnClientDNSNameResolved(value); }
            remove { remove_OnClientDNSNameResolved(value); }
        }

        /// <summary>
        /// Unadvises every sink still in the list and releases the connection point. As a clean-up
        /// it never throws: a failure ends it quietly.
        /// </summary>
        public void Finalize()
        {
            // Locking on the provider itself means no other code that locks the same provider can
            // run while clean-up is under way.
            lock (this)
            {
                // An exception from an Unadvise ends the loop at once, so later sinks stay advised
                // and the connection point is not released; the catch then swallows the exception.
                try
                {
                    // When m_ConnectionPoint is null, the sink list is never read, so a null list
                    // does no harm in that case.
                    if (m_ConnectionPoint != null)
                    {
                        // Each sink is unadvised by the cookie it kept; the list and the fields
                        // are left unchanged afterwards.
                        foreach (WMEncoderLib._IWMEncoderEvents_SinkHelper tmpSinkHelper in m_aEventSinkHelpers)
                        {
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        }
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
