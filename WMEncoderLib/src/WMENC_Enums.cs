/*
 * Gives the numeric values that the event methods and handlers carry; Program casts its first
 * command-line number to WMENC_ENCODER_STATE, so only 1 to 5 land on named members.
 */
namespace WMEncoderLib
{
    // The encoder SDK's enumerations, with only the members that code here names.

    public enum WMENC_ENCODER_STATE
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no member.
        /// </summary>
        WMENC_ENCODER_STARTING = 1,
        WMENC_ENCODER_RUNNING = 2,
        WMENC_ENCODER_PAUSED = 3,
        WMENC_ENCODER_STOPPING = 4,
        WMENC_ENCODER_STOPPED = 5
    }

    public enum WMENC_ARCHIVE_TYPE
    {
        WMENC_ARCHIVE_LOCAL = 1
    }

    public enum WMENC_ARCHIVE_STATE
    {
        WMENC_ARCHIVE_RUNNING = 1
    }

    public enum WMENC_BROADCAST_PROTOCOL
    {
        WMENC_PROTOCOL_HTTP = 1
    }

    public enum WMENC_SOURCE_STATE
    {
        WMENC_SOURCE_START = 1
    }

    public enum WMENC_SOURCE_TYPE
    {
        WMENC_AUDIO = 1
    }

    public enum WMENC_DEVICECONTROL_STATE
    {
        WMENC_DEVICECONTROL_PLAYING = 1
    }

    public enum WMENC_INDEXER_STATE
    {
        WMENC_INDEXER_RUNNING = 1
    }

    public enum WMENC_BASICEDIT_STATE
    {
        WMENC_BASICEDIT_RUNNING = 1,
        WMENC_BASICEDIT_STOPPED = 2
    }
}
