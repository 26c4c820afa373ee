/*
 * Supplies both halves of a file-to-file graph: a file reader source, and a channel in which the
 * switcher feeds a file writer that receives the output name and encoding settings.
 */
namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    using EVTEVO.StreamingAPI.Graph;

    internal static class PlaybackGraphDirectorMarkinMarkout
    {
        public static void BuildSources(IBuildSources builder, string sourcefile)
        {
            // Uses the same filter name and channel-mix options as PlaybackGraphDirectorSources.
            builder
                .AddInputFileReader("PlayerFileReader", sourcefile, AudioChannelsMix.DiscreteOnly, false)
            ;
        }

        public static void BuildChannels(IBuildChannels builder, string filename, string encoding)
        {
            AddFilters(builder, filename, encoding);
            ConnectFilters(builder);

            // Hook up the source to the sink
            builder.AddChannel("PlayerSwitcher");
        }

        private static void AddFilters(IBuildChannels builder, string filename, string encoding)
        {
            builder.AddVideoSwitcherFilter("PlayerSwitcher", /* Pin# */ 0);
            // The encoding string is passed through unchanged, so an empty string from an unknown
            // extension reaches the writer as it is.
            builder.AddFileWriterFilter("PlayerFileWriter", filename, false, encoding, false, true, false);
        }

        private static void ConnectFilters(IBuildChannels builder)
        {
            builder
                .ConnectFilters("PlayerSwitcher", "PlayerFileWriter", false);
        }
    }
}
