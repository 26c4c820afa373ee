/*
 * Playback enumerations for speaker balance, player state and skip direction. The first two assign
 * explicit numbers, with Unknown = 0 as the default value of each.
 */
namespace EVTEVO.Playback
{
    public enum PlayerBalance
    {
        Unknown = 0,
        Left = 1, 
        Right = 2,
        Stereo = 3,
        Mono = 4
    }

    public enum PlayerState
    {
        Unknown = 0,
        Initialize = 1,
        Playing = 2,
        Paused = 3,
        Ready = 4,
        Ended = 5,
        Busy = 6,
        Error = 7
    }

    /// <summary>
    /// Direction for IEvtevoCanPlay.Skip.
    /// </summary>
    public enum SkipDirection
    {
        Forward,
        Backward
    }
}
