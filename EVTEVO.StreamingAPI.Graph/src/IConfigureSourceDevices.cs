namespace EVTEVO.StreamingAPI.Graph
{
    /// <summary>
    /// Both kinds of source device configuration, audio and video, on one object.
    /// </summary>
    public interface IConfigureSourceDevices : IConfigureSourceAudioDevices, IConfigureSourceVideoDevices
    {
    }
}
