namespace EVTEVO.UniViewer
{
    /// <summary>
    /// UniViewer media audio interface.
    /// </summary>
    public interface IEvtevoUniViewerMediaAudioInfo
    {
        /// <summary>
        /// Gets the channel count.
        /// </summary>
        /// <value>The channel count.</value>
        int ChannelCount { get; }

        /// <summary>
        /// Gets the number of samples per second.
        /// </summary>
        /// <value>The number of samples per second.</value>
        int SamplesPerSecond { get; }

        /// <summary>
        /// Gets the bitrate.
        /// </summary>
        /// <value>The bitrate.</value>
        double Bitrate { get; }
    }
}
