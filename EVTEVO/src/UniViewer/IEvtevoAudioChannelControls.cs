using System.Threading.Tasks;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// Audio channel controls.
    /// </summary>
    public interface IEvtevoAudioChannelControls
    {
        /// <summary>
        /// The volume.
        /// </summary>
        /// <returns>The volume.</returns>
        /// <param name="level">Level.</param>
        Task Volume(int level);

        /// <summary>
        /// Mute an audio channel.
        /// </summary>
        /// <returns>The mute.</returns>
        /// <param name="mute">Mute.</param>
        Task Mute(bool mute);
    }
}
