/*
 * Declares the encoder's event contract in three layers: the dispatch interface the encoder calls
 * on each sink, one delegate per method with the same parameters, and the _Event interface a
 * caller subscribes to with C# events. The ComEventInterface attribute ties the last layer to the
 * first and to the provider type that a caller gets over the encoder object. Changing a signature
 * means changing the method, its delegate and its event together.
 */
namespace WMEncoderLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The encoder's outgoing event interface, which its connection point calls on every advised
    /// sink.
    /// </summary>
    [ComImport]
    [Guid("632B6062-BBC6-11D2-A329-006097C4E476")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _IWMEncoderEvents
    {
        /// <summary>
        /// The eleven dispatch IDs run in sequence from 0x47E to 0x488, one per method; these IDs,
        /// not the names or the order, decide which method a call reaches.
        /// </summary>
        [DispId(0x47E)]
        void OnStateChange(WMENC_ENCODER_STATE state);

        [DispId(0x47F)]
        void OnError(int result);

        [DispId(0x480)]
        void OnArchiveStateChange(WMENC_ARCHIVE_TYPE archiveType, WMENC_ARCHIVE_STATE archiveState);

        [DispId(0x481)]
        void OnConfigChange(int result, string info);

        [DispId(0x482)]
        void OnClientConnect(WMENC_BROADCAST_PROTOCOL protocol, string info);

        [DispId(0x483)]
        void OnClientDisconnect(WMENC_BROADCAST_PROTOCOL protocol, string info);

        [DispId(0x484)]
        void OnSourceStateChange(WMENC_SOURCE_STATE state, WMENC_SOURCE_TYPE sourceType, short index, string sourceGroupName);

        [DispId(0x485)]
        void OnIndexerStateChange(WMENC_INDEXER_STATE state, string file);

        /// <summary>
        /// The three ref object parameters let a handler hand values back to the event source;
        /// Program's handler sets userName this way.
        /// </summary>
        [DispId(0x486)]
        void OnAcquireCredentials(string realm, string site, ref object userName, ref object password, ref object flags);

        [DispId(0x487)]
        void OnDeviceControlStateChange(WMENC_DEVICECONTROL_STATE state, string name, string scheme);

        [DispId(0x488)]
        void OnClientDNSNameResolved(string clientAddress, string dnsName);
    }

    /// <summary>
    /// Each delegate repeats its dispatch method's parameter list, so a handler receives the
    /// arguments in the same form in which the encoder passed them.
    /// </summary>
    public delegate void _IWMEncoderEvents_OnStateChangeEventHandler(WMENC_ENCODER_STATE state);
    public delegate void _IWMEncoderEvents_OnErrorEventHandler(int result);
    public delegate void _IWMEncoderEvents_OnArchiveStateChangeEventHandler(WMENC_ARCHIVE_TYPE archiveType, WMENC_ARCHIVE_STATE archiveState);
    public delegate void _IWMEncoderEvents_OnConfigChangeEventHandler(int result, string info);
    public delegate void _IWMEncoderEvents_OnClientConnectEventHandler(WMENC_BROADCAST_PROTOCOL protocol, string info);
    public delegate void _IWMEncoderEvents_OnClientDisconnectEventHandler(WMENC_BROADCAST_PROTOCOL protocol, string info);
    public delegate void _IWMEncoderEvents_OnSourceStateChangeEventHandler(WMENC_SOURCE_STATE state, WMENC_SOURCE_TYPE sourceType, short index, string sourceGroupName);
    public delegate void _IWMEncoderEvents_OnIndexerStateChangeEventHandler(WMENC_INDEXER_STATE state, string file);
    /// <summary>
    /// The parameters stay ref here too, so an assignment in a handler changes the variable that
    /// the invoker passed in.
    /// </summary>
    public delegate void _IWMEncoderEvents_OnAcquireCredentialsEventHandler(string realm, string site, ref object userName, ref object password, ref object flags);
    public delegate void _IWMEncoderEvents_OnDeviceControlStateChangeEventHandler(WMENC_DEVICECONTROL_STATE state, string name, string scheme);
    public delegate void _IWMEncoderEvents_OnClientDNSNameResolvedEventHandler(string clientAddress, string dnsName);

    /// <summary>
    /// The events a caller subscribes to. The runtime reads ComEventInterface to find the provider
    /// that it creates, with the encoder object, to advise sinks for these events.
    /// </summary>
    [ComEventInterface(typeof(_IWMEncoderEvents), typeof(_IWMEncoderEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _IWMEncoderEvents_Event
    {
        /// <summary>
        /// Only the event names and delegate types link these events to the provider's explicit
        /// implementations; their order carries no meaning.
        /// </summary>
        event _IWMEncoderEvents_OnStateChangeEventHandler OnStateChange;
        event _IWMEncoderEvents_OnErrorEventHandler OnError;
        event _IWMEncoderEvents_OnArchiveStateChangeEventHandler OnArchiveStateChange;
        event _IWMEncoderEvents_OnConfigChangeEventHandler OnConfigChange;
        event _IWMEncoderEvents_OnClientConnectEventHandler OnClientConnect;
        event _IWMEncoderEvents_OnClientDisconnectEventHandler OnClientDisconnect;
        event _IWMEncoderEvents_OnSourceStateChangeEventHandler OnSourceStateChange;
        event _IWMEncoderEvents_OnIndexerStateChangeEventHandler OnIndexerStateChange;
        event _IWMEncoderEvents_OnAcquireCredentialsEventHandler OnAcquireCredentials;
        event _IWMEncoderEvents_OnDeviceControlStateChangeEventHandler OnDeviceControlStateChange;
        event _IWMEncoderEvents_OnClientDNSNameResolvedEventHandler OnClientDNSNameResolved;
    }
}
