namespace EVTEVO.Transcoding
{
    /// <summary>
    /// EVTEVO audio transcoding configuration.
    /// </summary>
    public interface IEvtevoAudioTranscodingConfiguration
    {
        /// <summary>
        /// Source filename.
        /// </summary>
        /// <value>The name of the source file.</value>
        string SourceFilename { get; set;  }

        /// <summary>
        /// Destination filename.
        /// </summary>
        /// <value>The name of the destination file.</value>
        string DestinationFilename { get; set;  }

        /// <summary>
        /// Returns a separate configuration object so one can be changed without changing the
        /// other.
        /// </summary>
        IEvtevoAudioTranscodingConfiguration Clone();
    }
}
