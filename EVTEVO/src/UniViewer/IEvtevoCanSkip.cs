using System.Threading.Tasks;
using EVTEVO.Playback;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// Can skip.
    /// </summary>
    public interface IEvtevoCanSkip
    {
        /// <summary>
        /// Skip.
        /// </summary>
        /// <returns>A task.</returns>
        /// <param name="direction">Direction.</param>
        /// <param name="skip">Skip.</param>
        Task SkipAsync(SkipDirection direction, double skip);

    }
}
