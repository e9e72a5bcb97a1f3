/*
 * Declares the basic edit object's dispatch event interface, a delegate for each of its two
 * methods, and the interface callers subscribe to, whose ComEventInterface attribute names the
 * provider that turns subscriptions into advised sinks.
 */
namespace WMEncoderLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The basic edit object's outgoing event interface.
    /// </summary>
    [ComImport]
    [Guid("AB5AF3CC-9347-4DC1-92E3-B96537B8C446")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _IWMEncBasicEditEvents
    {
        /// <summary>
        /// The dispatch IDs, not the method names, pick the method when the event source calls a
        /// sink through IDispatch.
        /// </summary>
        [DispId(0x9D8)]
        void OnStateChange(WMENC_BASICEDIT_STATE state);

        [DispId(0x9D9)]
        void OnError(int result);
    }

    public delegate void _IWMEncBasicEditEvents_OnStateChangeEventHandler(WMENC_BASICEDIT_STATE state);
    public delegate void _IWMEncBasicEditEvents_OnErrorEventHandler(int result);

    [ComEventInterface(typeof(_IWMEncBasicEditEvents), typeof(_IWMEncBasicEditEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _IWMEncBasicEditEvents_Event
    {
        event _IWMEncBasicEditEvents_OnStateChangeEventHandler OnStateChange;
        event _IWMEncBasicEditEvents_OnErrorEventHandler OnError;
    }
}
