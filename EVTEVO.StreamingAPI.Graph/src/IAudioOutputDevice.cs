/*
 * Chooses the playback device by name and sets stereo output and balance.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public  interface IAudioOutputDevice
    {
        void SetOutputAudioDevice(string deviceName);

        void SetStereo(bool isStereo);

        void SetBalance(double balance);
    }
}
