using System.Threading.Tasks;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// Can pause a EVTEVO Player.
    /// </summary>
    public interface IEvtevoCanPause
    {
        /// <summary>
        /// Pauses the player.
        /// </summary>
        /// <returns>A task.</returns>
        Task PauseAsync();

        /// <summary>
        /// Resumes the player.
        /// </summary>
        /// <returns>A task.</returns>
        Task ResumeAsync();

    }
}
