namespace EVTEVO.Recording
{
    /// <summary>
    /// EVTEVO Audio Quality.
    /// </summary>
    public enum EVTEVOAudioQuality : byte
    {
        /// <summary>
        /// The default quality.
        /// </summary>
        Default = 0,

        /// <summary>
        /// The tiny quality.
        /// </summary>
        Tiny,

        /// <summary>
        /// The small quality.
        /// </summary>
        Small,

        /// <summary>
        /// The large quality.
        /// </summary>
        Large,

        /// <summary>
        /// The maximum quality.
        /// </summary>
        Maximum
    }
}
