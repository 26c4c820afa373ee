namespace EVTEVO.Transcoding
{
    /// <summary>
    /// Levels of Audio Types.
    /// </summary>
    public enum AudioType
    {
        /// <summary>
        /// OGG Vorbis Format
        /// </summary>
        OGG,

        /// <summary>
        /// MP3 - MPEG Layer 3.
        /// </summary>
        MP3,

        /// <summary>
        /// Wav Format.
        /// </summary>
        WAV,

        /// <summary>
        /// WMA - Windows Media Audio.
        /// </summary>
        WMA,

        /// <summary>
        /// M4A.
        /// </summary>
        M4A,

        /// <summary>
        /// MP4.
        /// </summary>
        MP4
    }
}
