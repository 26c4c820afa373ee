/*
 * Lists the audio channel layouts that AddInputFileReader accepts for a file input.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public enum AudioChannelsMix
    {
        MonoOnly,
        StereoOnly,
        DiscreteOnly,
        StereoPlusDiscrete
    }
}
