namespace EVTEVO.UniViewer
{
    /// <summary>
    /// Playback rate.
    /// </summary>
    public interface IEvtevoPlaybackRate
    {
        /// <summary>
        /// Gets or sets the playback rate.
        /// </summary>
        /// <value>The playback rate.</value>
        double PlaybackRate { get; set; }
    }
}
