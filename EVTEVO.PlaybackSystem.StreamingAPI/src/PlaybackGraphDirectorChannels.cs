/*
 * Builds a player channel in which the switcher output passes through a speed control filter into
 * a preview filter on the given audio device. Filters are added first and then connected by the
 * names they are given here, so the names in both methods must match. Finally the channel is
 * registered from the switcher.
 */
namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    using EVTEVO.StreamingAPI.Graph;

    internal static class PlaybackGraphDirectorChannels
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
            builder.AddSpeedControlFilter("SpeedControl");
            builder.AddPreviewWpfFilter("PlayerPreview", /*insertAudioResampler*/ true, audioDevice: audioDeviceName, /*muteOnFailure*/true);
        }

        private static void ConnectFilters(IBuildChannels builder)
        {
            builder.ConnectFilters("PlayerSwitcher", "SpeedControl", false);
            builder.ConnectFilters("SpeedControl", "PlayerPreview", false);
        }
    }
}
