using System.Threading.Tasks;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// Player global controls.
    /// </summary>
    public interface IEvtevoPlayerGlobalControls
    {
        /// <summary>
        /// Sets the volume.
        /// </summary>
        /// <returns>The volume.</returns>
        /// <param name="level">Level.</param>
        Task Volume(int level);

        /// <summary>
        /// Mute all audio channels.
        /// </summary>
        /// <returns>The mute.</returns>
        /// <param name="mute">Mute.</param>
        Task Mute(bool mute);
    }
}
