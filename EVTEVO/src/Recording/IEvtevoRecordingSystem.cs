using System;
using Microsoft.Extensions.Logging;
using EVTEVO.Controls;

namespace EVTEVO.Recording
{
    /// <summary>
    /// Core .NET interface for the Recording system.
    /// </summary>
    public interface IEvtevoRecordingSystem : IDisposable
    {
        /// <summary>
        /// Gets the configuration for the recording system.
        /// </summary>
        /// <value>The configuration.</value>
        IEvtevoRecordingConfiguration Configuration { get; }

        /// <summary>
        /// Creates a preview using the specified renderer.
        /// </summary>
        /// <returns>The preview.</returns>
        /// <param name="pRenderer">P renderer.</param>
        IEvtevoCanRecord CreatePreview(IEvtevoCanRender pRenderer);

        /// <summary>
        /// Creates a recorder using the specified renderer.
        /// </summary>
        /// <returns>The recorder.</returns>
        /// <param name="pRenderer">P renderer.</param>
        IEvtevoCanRecord CreateRecorder(IEvtevoCanRender pRenderer);

        /// <summary>
        /// Creates a recorder.
        /// </summary>
        /// <returns>The recorder.</returns>
        IEvtevoCanRecord CreateRecorder();

        /// <summary>
        /// Sets the loggger for the recording system.
        /// </summary>
        /// <param name="loggerFactory">Logger factory.</param>
        void SetLoggerFactory(ILoggerFactory loggerFactory);
    }
}
