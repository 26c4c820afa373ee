using System.Threading.Tasks;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// Positionable.
    /// </summary>
    public interface IEvtevoPositionable
    {
        /// <summary>
        /// Start the player at the specified position.
        /// </summary>
        /// <returns>The async.</returns>
        /// <param name="position">Position.</param>
        Task StartAsync(double position);

        /// <summary>
        /// Drag the player to the specified position.
        /// </summary>
        /// <returns>The async.</returns>
        /// <param name="position">Position.</param>
        Task DragAsync(double position);
    }
}
