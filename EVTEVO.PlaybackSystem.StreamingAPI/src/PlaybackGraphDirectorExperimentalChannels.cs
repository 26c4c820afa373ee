/*
 * Builds a channel with an experimental filter between the switcher and the preview, chained
 * switcher to experimental to preview, with audio on the given device. It follows the same order
 * as the other directors: add filters, connect them by name, then register the channel from the
 * switcher.
 */
namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    using EVTEVO.StreamingAPI.Graph;

    internal static class PlaybackGraphDirectorExperimentalChannels
    {
        public static void BuildChannels(IBuildChannels builder, string audioDeviceName)
        {
            AddFilters(builder, audioDeviceName);
            ConnectFilters(builder);

            builder.AddChannel("PlayerSwitcher");
        }

        private static void AddFilters(IBuildChannels builder, string audioDeviceName)
        {
            builder.AddVideoSwitcherFilter("PlayerSwitcher", /* Pin# */ 0);
            builder.AddExperimental("PlayerExperimental");
            builder.AddPreviewWpfFilter("PlayerPreview", /*insertAudioResampler*/ true, audioDevice: audioDeviceName, /*muteOnFailure*/true);
        }

        private static void ConnectFilters(IBuildChannels builder)
        {
            builder.ConnectFilters("PlayerSwitcher", "PlayerExperimental", false);
            builder.ConnectFilters("PlayerExperimental", "PlayerPreview", false);
        }
    }
}
