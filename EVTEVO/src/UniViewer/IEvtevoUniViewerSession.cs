using System.Collections.Generic;
using System.Threading.Tasks;
using EVTEVO.Playback;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// UniViewer session.
    /// </summary>
    public interface IEvtevoUniViewerSession
    {
        /// <summary>
        /// Gets the session marker.
        /// </summary>
        /// <value>The session marker.</value>
        double SessionMarker { get; }

        /// <summary>
        /// Gets the adjusted marker.
        /// </summary>
        /// <value>The adjusted marker.</value>
        double AdjustedMarker { get; }

        /// <summary>
        /// Sets the adjusted marker async.
        /// </summary>
        /// <returns>The adjusted marker async.</returns>
        /// <param name="adjustedMarker">Adjusted marker.</param>
        Task SetAdjustedMarkerAsync(double adjustedMarker);

        /// <summary>
        /// Gets the current media.
        /// </summary>
        /// <value>The current media.</value>
        IEvtevoMedia CurrentMedia { get; }

        /// <summary>
        /// Gets the media.
        /// </summary>
        /// <value>The media.</value>
        IReadOnlyList<IEvtevoUniViewerSessionMedia> Media { get; }
    }
}
