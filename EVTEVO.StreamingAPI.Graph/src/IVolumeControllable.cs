/*
 * Sets a component's volume as an int.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public interface IVolumeControllable
    {
        void SetVolume(int volume);

    }
}
