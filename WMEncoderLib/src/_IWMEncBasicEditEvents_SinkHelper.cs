/*
 * Forwards the two basic-edit COM callbacks, state change and error, to optional .NET delegates
 * held in public fields. Each callback runs its delegate only when that field is set, so an unset
 * field silently drops the callback. m_dwCookie stays zero until the code that connects the sink
 * stores a value there.
 */
namespace WMEncoderLib
{
    [global::System.Runtime.InteropServices.TypeLibType((global::System.Runtime.InteropServices.TypeLibTypeFlags.FHidden))]
    [global::System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _IWMEncBasicEditEvents_SinkHelper : WMEncoderLib._IWMEncBasicEditEvents
    {
        public WMEncoderLib._IWMEncBasicEditEvents_OnStateChangeEventHandler m_OnStateChangeDelegate;
        public WMEncoderLib._IWMEncBasicEditEvents_OnErrorEventHandler m_OnErrorDelegate;
        public int m_dwCookie;


        public void OnStateChange(WMEncoderLib.WMENC_BASICEDIT_STATE state)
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

        /// <summary>
        /// Internal, so only code in this assembly can create the helper; every field starts empty.
        /// </summary>
        internal _IWMEncBasicEditEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnStateChangeDelegate = null;
            m_OnErrorDelegate = null;
        }
    }
}
