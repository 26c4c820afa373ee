using System.Threading.Tasks;
using EVTEVO.Controls;
using EVTEVO.Playback;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// Factory for creating UniViewer players.
    /// </summary>
    public interface IEvtevoUniViewerFactory
    {
        /// <summary>
        /// Factory method to create a new player.
        /// </summary>
        /// <returns>A player.</returns>
        /// <param name="session">Session.</param>
        /// <param name="audioDevice">Audio device.</param>
        /// <param name="renderer">Renderer.</param>
        Task<IEvtevoUniViewerPlayer> CreatePlayerAsync(IEvtevoSession session, string audioDevice, IEvtevoCanRender renderer = null);

        /// <summary>
        /// Creates the player async.
        /// </summary>
        /// <returns>The player async.</returns>
        /// <param name="filename">Session.</param>
        /// <param name="audioDevice">Audio device.</param>
        /// <param name="renderer">Renderer.</param>
        Task<IEvtevoUniViewerPlayer> CreatePlayerAsync(string filename, string audioDevice, IEvtevoCanRender renderer = null);

        /// <summary>
        /// Factory method to create a new player.
        /// </summary>
        /// <returns>A player.</returns>
        /// <param name="session">Session.</param>
        /// <param name="audioDevice">Audio device.</param>
        /// <param name="handle">Handle.</param>
        Task<IEvtevoUniViewerPlayer> CreatePlayerAsync(IEvtevoSession session, string audioDevice, nint handle);

        /// <summary>
        /// Factory method to create a new player.
        /// </summary>
        /// <returns>A player.</returns>
        /// <param name="filename">File name.</param>
        /// <param name="audioDevice">Audio device.</param>
        /// <param name="handle">Handle.</param>
        Task<IEvtevoUniViewerPlayer> CreatePlayerAsync(string filename, string audioDevice, nint handle);
    }
}
