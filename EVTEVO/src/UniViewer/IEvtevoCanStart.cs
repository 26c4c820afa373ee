using System.Threading.Tasks;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// Can start a player.
    /// </summary>
    public interface IEvtevoCanStart
    {
        /// <summary>
        /// Starts the player.
        /// </summary>
        /// <returns>A task.</returns>
        Task StartAsync();

        /// <summary>
        /// Stops the player.
        /// </summary>
        /// <returns>A task.</returns>
        Task StopAsync();
    }
}
