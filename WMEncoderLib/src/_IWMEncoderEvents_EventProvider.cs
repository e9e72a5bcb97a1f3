/*
 * Lets .NET code subscribe to and unsubscribe from the encoder's COM events through a connection
 * point. The constructor only stores the connection point container, and the first add_ call runs
 * Init, which finds the connection point and creates the helper list. Each add_ creates its own
 * sink helper, advises it to get a cookie, puts the handler in that helper's matching slot and
 * lists the helper. The matching remove_ unadvises the first helper whose slot equals the handler
 * and, if it was the last helper, releases the connection point so the next add_ runs Init again.
 * All accessors lock on the provider instance.
 */
namespace WMEncoderLib
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    
    internal sealed partial class _IWMEncoderEvents_EventProvider : WMEncoderLib._IWMEncoderEvents_Event, IDisposable
    {
        /// <summary>
        /// Set only by the constructor and read only by Init. If the constructor was given null,
        /// this stays null and the first add_ fails inside Init.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink helper per live subscription, in the order they were added. This list and
        /// m_ConnectionPoint are both null before the first add_ and after the last remove_, and
        /// both non-null otherwise. That is why add_ checks only the connection point before it
        /// adds to the list.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means not connected. add_ uses this to decide whether Init must run, and the last
        /// remove_ sets it back to null after releasing it.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Called only from an add_ while the lock is held and the connection point is null, so it
        /// never replaces a list that still holds helpers. The GUID built below is passed to
        /// FindConnectionPoint as the ID of the event interface to connect to.
        /// </summary>
        private void Init()
        {
            IConnectionPoint tmpConnectionPoint = null;
            System.Guid tmpIID;
            tmpIID = new System.Guid(new byte[] 
            { 
                0x62, 0x60, 0x2B, 0x63, 0xC6, 0xBB, 0xD2, 
                0x11, 0xA3, 0x29, 0x00, 0x60, 0x97, 0xC4, 
                0xE4, 0x76
             });
            m_ConnectionPointContainer.FindConnectionPoint(ref tmpIID, out tmpConnectionPoint);
            // The field is assigned only after the lookup has returned.
            m_ConnectionPoint = tmpConnectionPoint;
            m_aEventSinkHelpers = new ArrayList();
        }
        
        /// <summary>
        /// Each call is a separate subscription. Adding the same handler twice creates two helpers
        /// with two cookies, and the handler then runs twice per event until it has been removed
        /// twice.
        /// </summary>
        public void add_OnStateChange(WMEncoderLib._IWMEncoderEvents_OnStateChangeEventHandler handler)
        {
            lock (this)
            {
                // Connects lazily: this runs on the first subscription and again on the first
                // subscription after the last one was removed.
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                WMEncoderLib._IWMEncoderEvents_SinkHelper tmpSinkHelper = new WMEncoderLib._IWMEncoderEvents_SinkHelper();
                int tmpCookie = 0;
                // Advise hands the helper to the COM source and returns the cookie that Unadvise
                // needs later. The handler is stored only after this call, so an event raised in
                // between reaches a null slot and the helper drops it. If Advise throws, the
                // helper is never listed.
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnStateChangeDelegate = handler;
                // Listing the helper keeps it reachable so the matching remove_ can find it by its
                // handler and cookie.
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
        }
        
        /// <summary>
        /// Does nothing when there are no subscriptions (the list is null) or when no helper's
        /// state-change slot equals the handler. Delegate Equals compares target and method, so a
        /// new delegate made from the same method on the same instance still matches.
        /// </summary>
        public void remove_OnStateChange(WMEncoderLib._IWMEncoderEvents_OnStateChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    // The count is read before anything is removed. Because the loop breaks right
                    // after RemoveAt, the stale count is never used to index the shorter list.
                    int tmpCnt = m_aEventSinkHelpers.Count;
                    for (int tmpIndx = 0; tmpIndx < tmpCnt; tmpIndx++)
                    {
                        WMEncoderLib._IWMEncoderEvents_SinkHelper tmpEntry = ((WMEncoderLib._IWMEncoderEvents_SinkHelper)(m_aEventSinkHelpers[tmpIndx]));
                        // The null check skips helpers created for other events, whose
                        // state-change slot stays null.
                        if ((tmpEntry.m_OnStateChangeDelegate != null) && (tmpEntry.m_OnStateChangeDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(tmpIndx); m_ConnectionPoint.Unadvise(tmpEntry.m_dwCookie);
                            // A count of 1 before the removal means the list is now empty. The
                            // connection point is therefore released, and both fields go back to
                            // null so the next add_ runs Init again.
                            if (tmpCnt == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint); m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null; 
                            }
                            // Only the first matching helper is removed per call.
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Same steps as add_OnStateChange, except the handler goes into the error slot, so this
        /// helper forwards only OnError callbacks.
        /// </summary>
        public void add_OnError(WMEncoderLib._IWMEncoderEvents_OnErrorEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                WMEncoderLib._IWMEncoderEvents_SinkHelper tmpSinkHelper = new WMEncoderLib._IWMEncoderEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnErrorDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
        }
        
        /// <summary>
        /// Worked example: the list holds [error A with cookie c1, state B with cookie c2].
        /// Removing A sees a count of 2, matches at index 0, unadvises c1 and leaves [state B] with
        /// the connection still open. Removing B afterwards sees a count of 1 and releases the
        /// connection point.
        /// </summary>
        public void remove_OnError(WMEncoderLib._IWMEncoderEvents_OnErrorEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int tmpCnt = m_aEventSinkHelpers.Count;
                    for (int tmpIndx = 0; tmpIndx < tmpCnt; tmpIndx++)
                    {
                        WMEncoderLib._IWMEncoderEvents_SinkHelper tmpEntry = ((WMEncoderLib._IWMEncoderEvents_SinkHelper)(m_aEventSinkHelpers[tmpIndx]));
                        if ((tmpEntry.m_OnErrorDelegate != null) && (tmpEntry.m_OnErrorDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(tmpIndx); m_ConnectionPoint.Unadvise(tmpEntry.m_dwCookie);
                            if (tmpCnt == 1)
                            {
                                // ReleaseComObject drops the runtime wrapper's reference to the
                                // COM connection point. The field is nulled at once so that no
                                // later call goes through the released wrapper.
                                Marshal.ReleaseComObject(m_ConnectionPoint); m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null; 
                            }
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// An archive-state subscriber gets its own helper and cookie, and the helper passes the
        /// archive type and state through unchanged.
        /// </summary>
        public void add_OnArchiveStateChange(WMEncoderLib._IWMEncoderEvents_OnArchiveStateChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                WMEncoderLib._IWMEncoderEvents_SinkHelper tmpSinkHelper = new WMEncoderLib._IWMEncoderEvents_SinkHelper();
                int tmpCookie = 0;
                // Advise runs while the lock is held, so concurrent add_ and remove_ calls on this
                // provider wait until the cookie is stored and the helper is listed.
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnArchiveStateChangeDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
        }
        
        /// <summary>
        /// If the handler is not found, the list, every cookie and the connection point are left
        /// untouched.
        /// </summary>
        public void remove_OnArchiveStateChange(WMEncoderLib._IWMEncoderEvents_OnArchiveStateChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int tmpCnt = m_aEventSinkHelpers.Count;
                    for (int tmpIndx = 0; tmpIndx < tmpCnt; tmpIndx++)
                    {
                        WMEncoderLib._IWMEncoderEvents_SinkHelper tmpEntry = ((WMEncoderLib._IWMEncoderEvents_SinkHelper)(m_aEventSinkHelpers[tmpIndx]));
                        if ((tmpEntry.m_OnArchiveStateChangeDelegate != null) && (tmpEntry.m_OnArchiveStateChangeDelegate.Equals(handler)))
                        {
                            // The helper leaves the list before Unadvise is called, so if Unadvise
                            // throws, the helper is already out of the list.
                            m_aEventSinkHelpers.RemoveAt(tmpIndx); m_ConnectionPoint.Unadvise(tmpEntry.m_dwCookie);
                            if (tmpCnt == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint); m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null; 
                            }
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// The config-change handler receives the result code and info string that the helper
        /// forwards.
        /// </summary>
        public void add_OnConfigChange(WMEncoderLib._IWMEncoderEvents_OnConfigChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                WMEncoderLib._IWMEncoderEvents_SinkHelper tmpSinkHelper = new WMEncoderLib._IWMEncoderEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnConfigChangeDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
        }
        
        /// <summary>
        /// Only helpers created by add_OnConfigChange can have a non-null config-change slot, so
        /// only they are candidates here.
        /// </summary>
        public void remove_OnConfigChange(WMEncoderLib._IWMEncoderEvents_OnConfigChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int tmpCnt = m_aEventSinkHelpers.Count;
                    for (int tmpIndx = 0; tmpIndx < tmpCnt; tmpIndx++)
                    {
                        WMEncoderLib._IWMEncoderEvents_SinkHelper tmpEntry = ((WMEncoderLib._IWMEncoderEvents_SinkHelper)(m_aEventSinkHelpers[tmpIndx]));
                        if ((tmpEntry.m_OnConfigChangeDelegate != null) && (tmpEntry.m_OnConfigChangeDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(tmpIndx); m_ConnectionPoint.Unadvise(tmpEntry.m_dwCookie);
                            // tmpCnt counts helpers for every event, not just config-change ones.
                            // The connection point is therefore released only when this was the
                            // last subscription of any kind.
                            if (tmpCnt == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint); m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null; 
                            }
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// All subscriptions, whatever their event, share the one connection point; only the helper
        /// and the cookie are per subscription.
        /// </summary>
        public void add_OnClientConnect(WMEncoderLib._IWMEncoderEvents_OnClientConnectEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                WMEncoderLib._IWMEncoderEvents_SinkHelper tmpSinkHelper = new WMEncoderLib._IWMEncoderEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnClientConnectDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
        }
        
        /// <summary>
        /// If the same handler was added twice, the first call removes the earlier helper and the
        /// second call removes the later one, in the order they were added.
        /// </summary>
        public void remove_OnClientConnect(WMEncoderLib._IWMEncoderEvents_OnClientConnectEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int tmpCnt = m_aEventSinkHelpers.Count;
                    for (int tmpIndx = 0; tmpIndx < tmpCnt; tmpIndx++)
                    {
                        WMEncoderLib._IWMEncoderEvents_SinkHelper tmpEntry = ((WMEncoderLib._IWMEncoderEvents_SinkHelper)(m_aEventSinkHelpers[tmpIndx]));
                        if ((tmpEntry.m_OnClientConnectDelegate != null) && (tmpEntry.m_OnClientConnectDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(tmpIndx); m_ConnectionPoint.Unadvise(tmpEntry.m_dwCookie);
                            if (tmpCnt == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint); m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null; 
                            }
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// The new helper starts with every slot null and its cookie at zero until the lines below
        /// fill in one slot and the cookie.
        /// </summary>
        public void add_OnClientDisconnect(WMEncoderLib._IWMEncoderEvents_OnClientDisconnectEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                WMEncoderLib._IWMEncoderEvents_SinkHelper tmpSinkHelper = new WMEncoderLib._IWMEncoderEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnClientDisconnectDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
        }
        
        /// <summary>
        /// A null handler never matches, because a non-null delegate is never equal to null, so the
        /// call changes nothing.
        /// </summary>
        public void remove_OnClientDisconnect(WMEncoderLib._IWMEncoderEvents_OnClientDisconnectEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int tmpCnt = m_aEventSinkHelpers.Count;
                    for (int tmpIndx = 0; tmpIndx < tmpCnt; tmpIndx++)
                    {
                        WMEncoderLib._IWMEncoderEvents_SinkHelper tmpEntry = ((WMEncoderLib._IWMEncoderEvents_SinkHelper)(m_aEventSinkHelpers[tmpIndx]));
                        if ((tmpEntry.m_OnClientDisconnectDelegate != null) && (tmpEntry.m_OnClientDisconnectDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(tmpIndx); m_ConnectionPoint.Unadvise(tmpEntry.m_dwCookie);
                            if (tmpCnt == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint); m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null; 
                            }
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// The source-state handler receives the state, source type, 16-bit index and source group
        /// name, all forwarded unchanged by the helper.
        /// </summary>
        public void add_OnSourceStateChange(WMEncoderLib._IWMEncoderEvents_OnSourceStateChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                WMEncoderLib._IWMEncoderEvents_SinkHelper tmpSinkHelper = new WMEncoderLib._IWMEncoderEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnSourceStateChangeDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
        }
        
        /// <summary>
        /// After the last subscription of any kind has been removed, the list is null and this
        /// returns at once.
        /// </summary>
        public void remove_OnSourceStateChange(WMEncoderLib._IWMEncoderEvents_OnSourceStateChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int tmpCnt = m_aEventSinkHelpers.Count;
                    for (int tmpIndx = 0; tmpIndx < tmpCnt; tmpIndx++)
                    {
                        WMEncoderLib._IWMEncoderEvents_SinkHelper tmpEntry = ((WMEncoderLib._IWMEncoderEvents_SinkHelper)(m_aEventSinkHelpers[tmpIndx]));
                        if ((tmpEntry.m_OnSourceStateChangeDelegate != null) && (tmpEntry.m_OnSourceStateChangeDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(tmpIndx); m_ConnectionPoint.Unadvise(tmpEntry.m_dwCookie);
                            if (tmpCnt == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint); m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null; 
                            }
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// A null handler is still advised and listed. Its helper forwards nothing, and no remove_
        /// call can match it because remove_ skips null slots.
        /// </summary>
        public void add_OnDeviceControlStateChange(WMEncoderLib._IWMEncoderEvents_OnDeviceControlStateChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                WMEncoderLib._IWMEncoderEvents_SinkHelper tmpSinkHelper = new WMEncoderLib._IWMEncoderEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnDeviceControlStateChangeDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
        }
        
        /// <summary>
        /// Matches only device-control slots, then removes and unadvises exactly as the other
        /// remove_ accessors do.
        /// </summary>
        public void remove_OnDeviceControlStateChange(WMEncoderLib._IWMEncoderEvents_OnDeviceControlStateChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int tmpCnt = m_aEventSinkHelpers.Count;
                    for (int tmpIndx = 0; tmpIndx < tmpCnt; tmpIndx++)
                    {
                        WMEncoderLib._IWMEncoderEvents_SinkHelper tmpEntry = ((WMEncoderLib._IWMEncoderEvents_SinkHelper)(m_aEventSinkHelpers[tmpIndx]));
                        if ((tmpEntry.m_OnDeviceControlStateChangeDelegate != null) && (tmpEntry.m_OnDeviceControlStateChangeDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(tmpIndx); m_ConnectionPoint.Unadvise(tmpEntry.m_dwCookie);
                            if (tmpCnt == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint); m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null; 
                            }
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// The indexer handler receives the indexer state and the file name that the helper
        /// forwards.
        /// </summary>
        public void add_OnIndexerStateChange(WMEncoderLib._IWMEncoderEvents_OnIndexerStateChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                WMEncoderLib._IWMEncoderEvents_SinkHelper tmpSinkHelper = new WMEncoderLib._IWMEncoderEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnIndexerStateChangeDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
        }
        
        /// <summary>
        /// When the handler matches a helper, its cookie is read from that helper before the helper
        /// is dropped, so the cookie passed to Unadvise is the one Advise returned for it.
        /// </summary>
        public void remove_OnIndexerStateChange(WMEncoderLib._IWMEncoderEvents_OnIndexerStateChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int tmpCnt = m_aEventSinkHelpers.Count;
                    for (int tmpIndx = 0; tmpIndx < tmpCnt; tmpIndx++)
                    {
                        WMEncoderLib._IWMEncoderEvents_SinkHelper tmpEntry = ((WMEncoderLib._IWMEncoderEvents_SinkHelper)(m_aEventSinkHelpers[tmpIndx]));
                        if ((tmpEntry.m_OnIndexerStateChangeDelegate != null) && (tmpEntry.m_OnIndexerStateChangeDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(tmpIndx); m_ConnectionPoint.Unadvise(tmpEntry.m_dwCookie);
                            if (tmpCnt == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint); m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null; 
                            }
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// The credentials handler gets the realm and site by value, and the user name, password
        /// and flags by reference. Values it writes back pass through the helper to the COM caller.
        /// </summary>
        public void add_OnAcquireCredentials(WMEncoderLib._IWMEncoderEvents_OnAcquireCredentialsEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                WMEncoderLib._IWMEncoderEvents_SinkHelper tmpSinkHelper = new WMEncoderLib._IWMEncoderEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnAcquireCredentialsDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
        }
        
        /// <summary>
        /// Removing the credentials handler unadvises its helper, so later credential requests no
        /// longer reach that handler.
        /// </summary>
        public void remove_OnAcquireCredentials(WMEncoderLib._IWMEncoderEvents_OnAcquireCredentialsEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int tmpCnt = m_aEventSinkHelpers.Count;
                    for (int tmpIndx = 0; tmpIndx < tmpCnt; tmpIndx++)
                    {
                        WMEncoderLib._IWMEncoderEvents_SinkHelper tmpEntry = ((WMEncoderLib._IWMEncoderEvents_SinkHelper)(m_aEventSinkHelpers[tmpIndx]));
                        if ((tmpEntry.m_OnAcquireCredentialsDelegate != null) && (tmpEntry.m_OnAcquireCredentialsDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(tmpIndx); m_ConnectionPoint.Unadvise(tmpEntry.m_dwCookie);
                            if (tmpCnt == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint); m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null; 
                            }
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// The handler receives the client address and the resolved DNS name.
        /// </summary>
        public void add_OnClientDNSNameResolved(WMEncoderLib._IWMEncoderEvents_OnClientDNSNameResolvedEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                WMEncoderLib._IWMEncoderEvents_SinkHelper tmpSinkHelper = new WMEncoderLib._IWMEncoderEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnClientDNSNameResolvedDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
        }
        
        /// <summary>
        /// Follows the same search, unadvise and possible release as the other remove_ accessors,
        /// but checks the DNS-name slot.
        /// </summary>
        public void remove_OnClientDNSNameResolved(WMEncoderLib._IWMEncoderEvents_OnClientDNSNameResolvedEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int tmpCnt = m_aEventSinkHelpers.Count;
                    for (int tmpIndx = 0; tmpIndx < tmpCnt; tmpIndx++)
                    {
                        WMEncoderLib._IWMEncoderEvents_SinkHelper tmpEntry = ((WMEncoderLib._IWMEncoderEvents_SinkHelper)(m_aEventSinkHelpers[tmpIndx]));
                        if ((tmpEntry.m_OnClientDNSNameResolvedDelegate != null) && (tmpEntry.m_OnClientDNSNameResolvedDelegate.Equals(handler)))
                        {
                            m_aEventSinkHelpers.RemoveAt(tmpIndx); m_ConnectionPoint.Unadvise(tmpEntry.m_dwCookie);
                            if (tmpCnt == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint); m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null; 
                            }
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// No connection is made here. For a COM object the cast queries for
        /// IConnectionPointContainer and throws InvalidCastException if the interface is missing;
        /// null passes the cast and fails only later, in Init.
        /// </summary>
        public _IWMEncoderEvents_EventProvider(object objConnectionPoint)
        {
            m_ConnectionPointContainer = ((IConnectionPointContainer)(objConnectionPoint));
        }
        
        /// <summary>
        /// SuppressFinalize keeps the runtime from calling the finalizer again after this explicit
        /// call.
        /// </summary>
        public void Dispose()
        {
            this.Finalize(); System.GC.SuppressFinalize(this);
        }
    }
}
