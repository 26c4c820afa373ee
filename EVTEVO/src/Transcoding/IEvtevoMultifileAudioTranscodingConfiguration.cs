namespace EVTEVO.Transcoding
{
    /// <summary>
    /// EVTEVO multi-file audio transcoding configuration.
    /// </summary>
    public interface IEvtevoMultifileAudioTranscodingConfiguration
    {
        /// <summary>
        /// Source folder.
        /// </summary>
        /// <value>The source folder.</value>
        string SourceFolder { get; set; }

        /// <summary>
        /// Destination folder.
        /// </summary>
        /// <value>The destination folder.</value>
        string DestinationFolder { get; set; }


        /// <summary>
        /// Input audio type
        /// </summary>
        /// <value>The type of the input.</value>
        AudioType InputType { get; set; }

        /// <summary>
        /// Output audio type.
        /// </summary>
        /// <value>The type of the output.</value>
        AudioType OutputType { get; set; }

        /// <summary>
        /// Returns a separate configuration object, so one batch can be changed without altering a
        /// configuration already handed to a transcoder.
        /// </summary>
        IEvtevoMultifileAudioTranscodingConfiguration Clone();
    }
}
