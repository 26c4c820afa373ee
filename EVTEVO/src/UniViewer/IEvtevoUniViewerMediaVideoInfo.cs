namespace EVTEVO.UniViewer
{
    /// <summary>
    /// UniViewer media video info.
    /// </summary>
    public interface IEvtevoUniViewerMediaVideoInfo
    {
        /// <summary>
        /// Gets the dimensions.
        /// </summary>
        /// <value>The dimensions.</value>
        (int width, int height) Dimensions { get; }

        /// <summary>
        /// Gets the aspect ratio.
        /// </summary>
        /// <value>The aspect ratio.</value>
        (int width, int height) AspectRatio { get; }

        /// <summary>
        /// Gets the bitrate.
        /// </summary>
        /// <value>The bitrate.</value>
        double Bitrate { get; }

        /// <summary>
        /// Gets the framerate.
        /// </summary>
        /// <value>The framerate.</value>
        double Framerate { get; }
    }
}
