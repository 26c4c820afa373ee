/*
 * Describes the input side of a graph: cameras, audio, file readers and WebRTC inputs.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public interface IBuildSources
    {
        void SetTimedGraphLoop(int frameCount);

        void SetInputPath(string path);

        void AddAVSource(string name,
            ISourceVideoDevice videoDevice, ISourceAudioDevice audioDevice,
            int numberActiveChannels, bool useLoopback);

        /// <summary>
        /// Selects the audio source by name.
        /// </summary>
        void SetAudioSource(string audioSource, int numberActiveChannels, bool useLoopback);

        /// <summary>
        /// Selects the audio source by a device object, such as one returned by RealizeAudioDevice.
        /// </summary>
        void SetAudioSource(ISourceAudioDevice device, int numberActiveChannels, bool useLoopback);

        void AddInputCamera(string name, string deviceName, string format);

        /// <summary>
        /// Takes a realized video device in place of a device name and a format string.
        /// </summary>
        void AddInputCamera(string name, ISourceVideoDevice device);

        void AddInputFileReader(string name, string fileName, AudioChannelsMix mix, bool fastTranscode);

        void AddInputWebRtc(string name, string signalingServer, int roomNumber, int streamerNumber);
    }
}
