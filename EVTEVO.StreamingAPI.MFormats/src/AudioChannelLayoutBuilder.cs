/*
 * Turns a channel count and a per-channel mute array into a comma-separated channel layout string,
 * where each channel appears as its index or as "-1" when muted. When a downmix is requested, two
 * extra entries come first: one joins the unmuted even-indexed channels with "+" and the other
 * joins the odd-indexed ones. Build is the only public entry. It creates a private instance that
 * caps the count at 12 and then reads the computed string properties from it.
 */
namespace EVTEVO.StreamingAPI.MFormats
{
    internal class AudioChannelLayoutBuilder
    {
        private int _channelCount;

        private const string ChannelDelimiter = ",";
        private const string ChannelAdjoin = "+";
        private const string ChannelMute = "-1";
        private const int MaxChannelCount = 12;

        public static string Build(
            int nChannels,
            bool bInsertDownmix,
            bool[] channelMutes)
        {
            var builder =
                new AudioChannelLayoutBuilder(nChannels, channelMutes);

            // Example with nChannels 4, no mutes and downmix on: the left entry is "0+2", the
            // right is "1+3", so the result is "0+2,1+3,0,1,2,3".
            if (bInsertDownmix)
                return $"{builder.StereoTrackLeft}{ChannelDelimiter}{builder.StereoTrackRight}{ChannelDelimiter}{builder.AllChannels}";
            return builder.AllChannels;
        }

        private int ChannelCount
        {
            get => _channelCount;
            // Counts above 12 collapse to 12. A zero or negative count makes both loops skip, so
            // AllChannels yields an empty string and each stereo entry yields "-1".
            set => _channelCount = value <= MaxChannelCount
                ? value
                : MaxChannelCount;
        }

        private bool[] ChannelMutes { get; }

        private AudioChannelLayoutBuilder(
            int nChannels,
            bool[] channelMutes)
        {
            ChannelCount = nChannels;
            ChannelMutes = channelMutes;
        }

        private string StereoTrackLeft => StereoTrack(0);
        private string StereoTrackRight => StereoTrack(1);

        private string StereoTrack(int startChannel)
        {
            var sb = "";
            bool firstFlag = true;
            for (int channelIndex = startChannel; channelIndex < ChannelCount; channelIndex += 2)
            {
                // channelMutes must have at least ChannelCount entries, or the index throws
                // IndexOutOfRangeException.
                if (ChannelMutes[channelIndex])
                    continue;
                if (firstFlag)
                {
                    sb = $"{channelIndex}";
                    firstFlag = false;
                    continue;
                }
                sb = $"{sb}{ChannelAdjoin}{channelIndex}";
            }

            // If every channel of this parity is muted, or none exists, the entry becomes "-1" so
            // the slot is never empty.
            if (string.IsNullOrEmpty(sb))
                sb = $"{ChannelMute}";

            return sb;
        }

        private string AllChannels
        {
            get
            {
                string sb = "";
                bool firstFlag = true;

                // Captures sb and firstFlag so the delimiter goes only between entries, never
                // before the first.
                void AppendChannel(string channel)
                {
                    if (firstFlag)
                    {
                        sb = channel;
                        firstFlag = false;
                        return;
                    }
                    sb = $"{sb}{ChannelDelimiter}{channel}";
                }

                for (int channelIndex = 0; channelIndex < ChannelCount; channelIndex++)
                {
                    if (!ChannelMutes[channelIndex])
                    {
                        AppendChannel($"{channelIndex}");
                        continue;
                    }
                    // A muted channel keeps its position as "-1", so later channels stay at their
                    // slots.
                    AppendChannel($"{ChannelMute}");
                }

                return sb;
            }
        }
    }
}
