namespace WMEncoderLib
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// Advises a _IWMEncBasicEditEvents_SinkHelper on the basic edit object's connection point for
    /// each handler added, in the same way as _IWMEncoderEvents_EventProvider.
    /// </summary>
    internal sealed class _IWMEncBasicEditEvents_EventProvider : WMEncoderLib._IWMEncBasicEditEvents_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// One sink per subscribed handler; null, with m_ConnectionPoint, before the first add and
        /// after the last remove.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        private void Init()
        {
            IConnectionPoint tmpConnectionPoint = null;
            // AB5AF3CC-9347-4DC1-92E3-B96537B8C446, the interface ID of _IWMEncBasicEditEvents.
            System.Guid tmpIID = new System.Guid(new byte[]
            {
                0xCC, 0xF3, 0x5A, 0xAB, 0x47, 0x93, 0xC1,
                0x4D, 0x92, 0xE3, 0xB9, 0x65, 0x37, 0xB8,
                0xC4, 0x46
            });
            m_ConnectionPointContainer.FindConnectionPoint(ref tmpIID, out tmpConnectionPoint);
            m_ConnectionPoint = tmpConnectionPoint;
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Same steps as the encoder provider's add_OnStateChange: a new sink advised for this handler alone.
        /// </summary>
        public void add_OnStateChange(WMEncoderLib._IWMEncBasicEditEvents_OnStateChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                WMEncoderLib._IWMEncBasicEditEvents_SinkHelper tmpSinkHelper = new WMEncoderLib._IWMEncBasicEditEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnStateChangeDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
        }

        /// <summary>
        /// Same steps as the encoder provider's remove_OnStateChange: detaches the first sink holding this
        /// handler, and releases the connection point with the last one.
        /// </summary>
        public void remove_OnStateChange(WMEncoderLib._IWMEncBasicEditEvents_OnStateChangeEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int tmpCnt = m_aEventSinkHelpers.Count;
                    for (int tmpIndx = 0; tmpIndx < tmpCnt; tmpIndx++)
                    {
                        WMEncoderLib._IWMEncBasicEditEvents_SinkHelper tmpEntry = ((WMEncoderLib._IWMEncBasicEditEvents_SinkHelper)(m_aEventSinkHelpers[tmpIndx]));
                        if ((tmpEntry.m_OnStateChangeDelegate != null) && (tmpEntry.m_OnStateChangeDelegate.Equals(handler)))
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

        event WMEncoderLib._IWMEncBasicEditEvents_OnStateChangeEventHandler WMEncoderLib._IWMEncBasicEditEvents_Event.OnStateChange
        {
            add { add_OnStateChange(value); }
            remove { remove_OnStateChange(value); }
        }

        /// <summary>
        /// Same steps as the encoder provider's add_OnError: a new sink advised for this handler alone.
        /// </summary>
        public void add_OnError(WMEncoderLib._IWMEncBasicEditEvents_OnErrorEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                WMEncoderLib._IWMEncBasicEditEvents_SinkHelper tmpSinkHelper = new WMEncoderLib._IWMEncBasicEditEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnErrorDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
        }

        /// <summary>
        /// Same steps as the encoder provider's remove_OnError: detaches the first sink holding this
        /// handler, and releases the connection point with the last one.
        /// </summary>
        public void remove_OnError(WMEncoderLib._IWMEncBasicEditEvents_OnErrorEventHandler handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int tmpCnt = m_aEventSinkHelpers.Count;
                    for (int tmpIndx = 0; tmpIndx < tmpCnt; tmpIndx++)
                    {
                        WMEncoderLib._IWMEncBasicEditEvents_SinkHelper tmpEntry = ((WMEncoderLib._IWMEncBasicEditEvents_SinkHelper)(m_aEventSinkHelpers[tmpIndx]));
                        if ((tmpEntry.m_OnErrorDelegate != null) && (tmpEntry.m_OnErrorDelegate.Equals(handler)))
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

        event WMEncoderLib._IWMEncBasicEditEvents_OnErrorEventHandler WMEncoderLib._IWMEncBasicEditEvents_Event.OnError
        {
            add { add_OnError(value); }
            remove { remove_OnError(value); }
        }

        public _IWMEncBasicEditEvents_EventProvider(object objConnectionPoint)
        {
            m_ConnectionPointContainer = ((IConnectionPointContainer)(objConnectionPoint));
        }

        public void Dispose()
        {
            this.Finalize(); System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unadvises every sink still in the list and releases the connection point. As a clean-up
        /// it never throws: a failure ends it quietly.
        /// </summary>
        public void Finalize()
        {
            lock (this)
            {
                try
                {
                    if (m_ConnectionPoint != null)
                    {
                        foreach (WMEncoderLib._IWMEncBasicEditEvents_SinkHelper tmpSinkHelper in m_aEventSinkHelpers)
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
