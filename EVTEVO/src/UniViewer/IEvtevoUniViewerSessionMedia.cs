using System.Threading.Tasks;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// UniViewer session media.
    /// </summary>
    public interface IEvtevoUniViewerSessionMedia
    {
        /// <summary>
        /// Plays from beginning.
        /// </summary>
        /// <returns>The from beginning.</returns>
        Task PlayFromBeginning();

        /// <summary>
        /// Plays from position.
        /// </summary>
        /// <returns>The from position.</returns>
        /// <param name="position">Position.</param>
        Task PlayFromPosition(double position);

        /// <summary>
        /// Gets the info.
        /// </summary>
        /// <value>The info.</value>
        IEvtevoUniViewerMediaInfo Info { get; }
    }
}
