/*
 * Builds the channel used for player graphs. The switcher feeds the preview filter directly, with
 * no speed control stage, and audio goes to the given device. As in the other channel directors,
 * filters are added under names that the connect step and AddChannel then use.
 */
namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    using EVTEVO.StreamingAPI.Graph;

    internal static class PlaybackGraphDirectorChannelsNotewise
    {
        public static void BuildChannels(IBuildChannels builder, string audioDeviceName)
        {
            AddFilters(builder, audioDeviceName);
            ConnectFilters(builder);

            // Hook up the source to the sink
            builder.AddChannel("PlayerSwitcher");
        }

        private static void AddFilters(IBuildChannels builder, string audioDeviceName)
        {
            builder.AddVideoSwitcherFilter("PlayerSwitcher", /* Pin# */ 0);
            builder.AddPreviewWpfFilter("PlayerPreview", /*insertAudioResampler*/ true, audioDevice: audioDeviceName, /*muteOnFailure*/true);
        }

        private static void ConnectFilters(IBuildChannels builder)
        {
            builder
                .ConnectFilters("PlayerSwitcher", "PlayerPreview", false);
        }
    }
}
