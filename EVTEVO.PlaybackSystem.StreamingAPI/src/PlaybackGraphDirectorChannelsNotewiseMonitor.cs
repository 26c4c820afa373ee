/*
 * Builds the channel used for monitor graphs. It has the same switcher-to-preview layout as the
 * player channel, except that the preview filter is named MonitorPreview. That name must be the
 * same in AddFilters and ConnectFilters, or the connection refers to a filter that was never
 * added.
 */
namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    using EVTEVO.StreamingAPI.Graph;

    internal static class PlaybackGraphDirectorChannelsNotewiseMonitor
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
            builder.AddPreviewWpfFilter("MonitorPreview", /*insertAudioResampler*/ true, audioDevice: audioDeviceName, /*muteOnFailure*/true);
        }

        private static void ConnectFilters(IBuildChannels builder)
        {
            builder
                .ConnectFilters("PlayerSwitcher", "MonitorPreview", false);
        }
    }
}
