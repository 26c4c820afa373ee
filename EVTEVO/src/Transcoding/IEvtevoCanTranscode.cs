using System;

namespace EVTEVO.Transcoding
{
    /// <summary>
    /// Interface for all types of Transcoders
    /// </summary>
    public interface IEvtevoCanTranscode : IDisposable
    {
        /// <summary>
        /// Start this instance.
        /// </summary>
        bool Start();


        /// <summary>
        /// Raised when transcoding completes.
        /// </summary>
        event EventHandler Finished;
        /// <summary>
        /// Raised when transcoding fails; the argument carries the error.
        /// </summary>
        event EventHandler<TranscodingError> Error;

    }
}
