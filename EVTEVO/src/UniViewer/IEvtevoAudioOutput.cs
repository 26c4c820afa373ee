using System.Threading.Tasks;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// Audio output.
    /// </summary>
    public interface IEvtevoAudioOutput
    {
        /// <summary>
        /// Set the audio output to a device.
        /// </summary>
        /// <returns>The audio output.</returns>
        /// <param name="deviceName">Device name.</param>
        Task SetAudioOutput(string deviceName);

        /// <summary>
        /// Sets the output channels.
        /// </summary>
        /// <returns>The output channels.</returns>
        /// <param name="channels">Channels.</param>
        Task SetOutputChannels(EvtevoAudioOutputChannels channels);
    }

    /// <summary>
    /// Which output channels playback is sent to: both in stereo, mixed to mono, or only the left
    /// or right channel.
    /// </summary>
    public enum EvtevoAudioOutputChannels
    {
        Stereo,
        Mono,
        Left,
        Right
    }
}
