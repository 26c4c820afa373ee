namespace EVTEVO.Recording
{
    /// <summary>
    /// Levels of System Record status.
    /// </summary>
    public enum SysRecordStatus : byte
    {
        /// <summary>
        /// The unknown value.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The recording.
        /// </summary>
        Recording = 1,

        /// <summary>
        /// The paused.
        /// </summary>
        Paused = 2,

        /// <summary>
        /// The stopped.
        /// </summary>
        Stopped = 3,

        /// <summary>
        /// The error.
        /// </summary>
        Error = 4,

        /// <summary>
        /// The preview is paused.
        /// </summary>
        PreviewPaused = 5
    }
}
