/*
 * Receives the encoder's COM event callbacks and forwards each one to the .NET delegate in its
 * matching public slot. The event provider creates one helper per subscription, fills one slot and
 * stores the Advise cookie in m_dwCookie. As a result, for each instance one callback type reaches
 * a handler and every other callback returns without doing anything. A callback whose slot is null
 * is dropped silently.
 */
namespace WMEncoderLib
{
    using System;

    /// <summary>
    /// FHidden marks the type as hidden in the type library. ClassInterfaceType.None means COM sees
    /// only the implemented event interface, with no generated class interface.
    /// </summary>
    [global::System.Runtime.InteropServices.TypeLibType((global::System.Runtime.InteropServices.TypeLibTypeFlags.FHidden))]
    [global::System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _IWMEncoderEvents_SinkHelper : WMEncoderLib._IWMEncoderEvents
    {
        public WMEncoderLib._IWMEncoderEvents_OnStateChangeEventHandler m_OnStateChangeDelegate;
        public WMEncoderLib._IWMEncoderEvents_OnErrorEventHandler m_OnErrorDelegate;
        public WMEncoderLib._IWMEncoderEvents_OnArchiveStateChangeEventHandler m_OnArchiveStateChangeDelegate;
        public WMEncoderLib._IWMEncoderEvents_OnConfigChangeEventHandler m_OnConfigChangeDelegate;
        public WMEncoderLib._IWMEncoderEvents_OnClientConnectEventHandler m_OnClientConnectDelegate;
        public WMEncoderLib._IWMEncoderEvents_OnClientDisconnectEventHandler m_OnClientDisconnectDelegate;
        public WMEncoderLib._IWMEncoderEvents_OnSourceStateChangeEventHandler m_OnSourceStateChangeDelegate;
        public WMEncoderLib._IWMEncoderEvents_OnDeviceControlStateChangeEventHandler m_OnDeviceControlStateChangeDelegate;
        public WMEncoderLib._IWMEncoderEvents_OnIndexerStateChangeEventHandler m_OnIndexerStateChangeDelegate;
        public WMEncoderLib._IWMEncoderEvents_OnAcquireCredentialsEventHandler m_OnAcquireCredentialsDelegate;
        public WMEncoderLib._IWMEncoderEvents_OnClientDNSNameResolvedEventHandler m_OnClientDNSNameResolvedDelegate;
        /// <summary>
        /// Holds the cookie from Advise, which the provider reads back for Unadvise in its remove_
        /// accessors; it is zero until the provider sets it.
        /// </summary>
        public int m_dwCookie;

        
        public void OnStateChange(WMEncoderLib.WMENC_ENCODER_STATE state)
        {
            if (m_OnStateChangeDelegate != null)
            {
                m_OnStateChangeDelegate(state);
            }
        }
        
        public void OnError(int result)
        {
            if (m_OnErrorDelegate != null)
            {
                m_OnErrorDelegate(result);
            }
        }
        
        public void OnArchiveStateChange(WMEncoderLib.WMENC_ARCHIVE_TYPE archiveType, WMEncoderLib.WMENC_ARCHIVE_STATE archiveState)
        {
            if (m_OnArchiveStateChangeDelegate != null)
            {
                m_OnArchiveStateChangeDelegate(archiveType, archiveState);
            }
        }
        
        /// <summary>
        /// The result code and info string are passed through unchanged; this helper checks
        /// neither.
        /// </summary>
        public void OnConfigChange(int result, string info)
        {
            if (m_OnConfigChangeDelegate != null)
            {
                m_OnConfigChangeDelegate(result, info);
            }
        }
        
        public void OnClientConnect(WMEncoderLib.WMENC_BROADCAST_PROTOCOL protocol, string info)
        {
            if (m_OnClientConnectDelegate != null)
            {
                m_OnClientConnectDelegate(protocol, info);
            }
        }
        
        public void OnClientDisconnect(WMEncoderLib.WMENC_BROADCAST_PROTOCOL protocol, string info)
        {
            if (m_OnClientDisconnectDelegate != null)
            {
                m_OnClientDisconnectDelegate(protocol, info);
            }
        }
        
        public void OnSourceStateChange(WMEncoderLib.WMENC_SOURCE_STATE state, WMEncoderLib.WMENC_SOURCE_TYPE sourceType, System.Int16 index, string sourceGroupName)
        {
            if (m_OnSourceStateChangeDelegate != null)
            {
                m_OnSourceStateChangeDelegate(state, sourceType, index, sourceGroupName);
            }
        }
        
        public void OnDeviceControlStateChange(WMEncoderLib.WMENC_DEVICECONTROL_STATE state, string name, string scheme)
        {
            if (m_OnDeviceControlStateChangeDelegate != null)
            {
                m_OnDeviceControlStateChangeDelegate(state, name, scheme);
            }
        }
        
        public void OnIndexerStateChange(WMEncoderLib.WMENC_INDEXER_STATE state, string file)
        {
            if (m_OnIndexerStateChangeDelegate != null)
            {
                m_OnIndexerStateChangeDelegate(state, file);
            }
        }
        
        /// <summary>
        /// userName, password and flags are passed by reference, so values the handler assigns go
        /// back to the COM caller. With no handler they return as they came in.
        /// </summary>
        public void OnAcquireCredentials(string realm, string site, ref object userName, ref object password, ref object flags)
        {
            if (m_OnAcquireCredentialsDelegate != null)
            {
                m_OnAcquireCredentialsDelegate(realm, site, ref userName, ref password, ref flags);
            }
        }
        
        public void OnClientDNSNameResolved(string clientAddress, string dnsName)
        {
            if (m_OnClientDNSNameResolvedDelegate != null)
            {
                m_OnClientDNSNameResolvedDelegate(clientAddress, dnsName);
            }
        }
        /// <summary>
        /// Internal, so only code in this assembly creates helpers. The explicit nulls and zero
        /// match the field defaults and leave every callback a no-op until a slot is filled.
        /// </summary>
        internal _IWMEncoderEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnStateChangeDelegate = null;
            m_OnErrorDelegate = null;
            m_OnArchiveStateChangeDelegate = null;
            m_OnConfigChangeDelegate = null;
            m_OnClientConnectDelegate = null;
            m_OnClientDisconnectDelegate = null;
            m_OnSourceStateChangeDelegate = null;
            m_OnDeviceControlStateChangeDelegate = null;
            m_OnIndexerStateChangeDelegate = null;
            m_OnAcquireCredentialsDelegate = null;
            m_OnClientDNSNameResolvedDelegate = null;
        }
    }
}
