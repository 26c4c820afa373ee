/*
 * Enumerations the recording backend uses for container format, error kind, event kind and
 * recorder status; only MediaType fixes its numbers explicitly, and the others count from zero in
 * declared order.
 */
namespace EVTEVO.Backend.Recording
{
    public enum MediaType
    {
        WEBM = 0,
        AVI = 1,
        MKV = 2,
        OGG = 3
    };
    
    public enum RecorderError
    {
        NONE,
        WRITE,
        BACKUP_WRITING,
        BUFFEROVERFLOW,
        INPUTAUDIO
    }

    public enum RecorderEvent
    {
        STATUS_CHANGED,
        FILE_START,
        FILE_COMPLETE,
        ERROR,
        STATS
    }

    public enum RecorderStatus
    {
        NONE,
        NOT_READY,
        PREPARED,
        RECORDING,
        STOPPED,
        ERROR
    }
}
