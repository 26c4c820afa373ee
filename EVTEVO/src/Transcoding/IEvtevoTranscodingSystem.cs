using Microsoft.Extensions.Logging;

namespace EVTEVO.Transcoding
{
    /// <summary>
    /// Transcoding system for .NET.
    /// </summary>
    public interface IEvtevoTranscodingSystem
    {
        /// <summary>
        /// Creates the audio configuration.
        /// </summary>
        /// <returns>The audio configuration.</returns>
        IEvtevoAudioTranscodingConfiguration CreateAudioConfiguration();

        /// <summary>
        /// Creates the multi-file audio configuration.
        /// </summary>
        /// <returns>The multi-file audio configuration.</returns>
        IEvtevoMultifileAudioTranscodingConfiguration CreateMultifileAudioConfiguration();

        /// <summary>
        /// Creates the transcoder.
        /// </summary>
        /// <returns>The transcoder.</returns>
        /// <param name="config">Config.</param>
        IEvtevoCanTranscode CreateTranscoder(IEvtevoAudioTranscodingConfiguration config);

        /// <summary>
        /// Creates the transcoder.
        /// </summary>
        /// <returns>The transcoder.</returns>
        /// <param name="config">Config.</param>
        IEvtevoCanTranscode CreateTranscoder(IEvtevoMultifileAudioTranscodingConfiguration config);

        /// <summary>
        /// Creates a async transcoder.
        /// </summary>
        /// <returns>The async transcoder.</returns>
        /// <param name="config">Config.</param>
        IEvtevoCanTranscodeAsync CreateAsyncTranscoder(IEvtevoMultifileAudioTranscodingConfiguration config);

        /// <summary>
        /// Sets the logger factory.
        /// </summary>
        /// <param name="loggerFactory">Logger factory.</param>
        void SetLoggerFactory(ILoggerFactory loggerFactory);
    }
}
