using System;
using Microsoft.Extensions.Logging;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// UniViewer system.
    /// </summary>
    public interface IEvtevoUniViewerSystem : IDisposable
    {
        /// <summary>
        /// Gets the factory.
        /// </summary>
        /// <value>The factory.</value>
        IEvtevoUniViewerFactory Factory { get; }

        /// <summary>
        /// Gets the audio devices object.
        /// </summary>
        /// <value>The audio.</value>
        IEvtevoUniViewerAudioDevices Audio { get; }

        /// <summary>
        /// Gets the media object.
        /// </summary>
        /// <value>The media.</value>
        IEvtevoUniViewerMedia Media { get; }

        /// <summary>
        /// Sets the logger factory.
        /// </summary>
        /// <param name="loggerFactory">Logger factory.</param>
        void SetLoggerFactory(ILoggerFactory loggerFactory);
    }
}
