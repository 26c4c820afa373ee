/*
 * Adds the single file reader source used by both player and monitor graphs, with the DiscreteOnly
 * channel mix.
 */
namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    using EVTEVO.StreamingAPI.Graph;

    internal static class PlaybackGraphDirectorSources
    {
        public static void BuildSources(IBuildSources builder, string filename)
        {
            builder
                .AddInputFileReader("PlayerFileReader", filename, AudioChannelsMix.DiscreteOnly, false);
        }
    }
}
