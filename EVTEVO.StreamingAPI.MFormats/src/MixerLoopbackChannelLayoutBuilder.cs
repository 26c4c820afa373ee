/*
 * Builds a comma-separated layout string from a mixer block followed by an optional loopback
 * block. Muted channels appear as "-1". Emitted numbers are offset by MixerIndex or LoopbackIndex,
 * while mute flags are indexed contiguously, mixer slots first and loopback slots after. With a
 * downmix, two "+"-joined stereo entries over the even and odd slots come first. Build is the only
 * public entry.
 */
using System.Text;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class MixerLoopbackChannelLayoutBuilder
    {
        private int _channelCount;

        private const string ChannelDelimiter = ",";
        private const string ChannelAdjoin = "+";
        private const string ChannelMute = "-1";
        private const int MaxChannelCount = 12;

        public static string Build(
            int MixerIndex,
            int MixerCount,
            int LoopbackIndex,
            int LoopbackCount,
            bool bInsertDownmix,
            bool[] channelMutes)
        {
            var builder =
                new MixerLoopbackChannelLayoutBuilder(
                    MixerIndex,
                    MixerCount,
                    LoopbackIndex,
                    LoopbackCount,
                    channelMutes);

            // Example with a downmix, 2 mixer channels and 2 loopback channels at index 8:
            // ChannelCount is 4, so the result is "0+2,1+3,0,1,8,9". The stereo entries use slot
            // positions without offsets.
            if (bInsertDownmix)
            {
                if (LoopbackCount == 0)
                    return $"{builder.StereoTrackLeft}{ChannelDelimiter}{builder.StereoTrackRight}{ChannelDelimiter}{builder.MixerChannels}";
                return $"{builder.StereoTrackLeft}{ChannelDelimiter}{builder.StereoTrackRight}{ChannelDelimiter}{builder.MixerChannels}{ChannelDelimiter}{builder.LoopbackChannels}";
            }

            // With no loopback channels, no trailing delimiter is added.
            if (LoopbackCount == 0)
                return builder.MixerChannels;
            return $"{builder.MixerChannels}{ChannelDelimiter}{builder.LoopbackChannels}";
        }

        private int ChannelCount
        {
            get => _channelCount;
            // The cap of 12 applies only through this setter.
            set => _channelCount = value <= MaxChannelCount
                ? value
                : MaxChannelCount;
        }

        private bool[] ChannelMutes { get; }
        private int MixerCount { get; }
        private int MixerIndex { get; }
        private int LoopbackCount { get; }
        private int LoopbackIndex { get; }

        private MixerLoopbackChannelLayoutBuilder(
            int mixerIndex,
            int mixerCount,
            int loopbackIndex,
            int loopbackCount,
            bool[] channelMutes)
        {
            MixerIndex = mixerIndex;
            MixerCount = mixerCount;
            LoopbackIndex = loopbackIndex;
            LoopbackCount = loopbackCount;
            ChannelMutes = channelMutes;

            // The field is written directly, so ChannelCount is mixerCount + loopbackCount without
            // the cap.
            _channelCount = mixerCount + loopbackCount;
        }

        private string StereoTrackLeft => StereoTrack(0);
        private string StereoTrackRight => StereoTrack(1);

        /// <summary>
        /// channelMutes needs at least ChannelCount entries, or indexing throws.
        /// </summary>
        private string StereoTrack(int startChannel)
        {
            var sb = "";
            bool firstFlag = true;
            for (int channelIndex = startChannel; channelIndex < ChannelCount; channelIndex += 2)
            {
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

            if (string.IsNullOrEmpty(sb))
                sb = $"{ChannelMute}";

            return sb;
        }

        private string MixerChannels
        {
            get
            {
                bool firstFlag = true;
                var sb = new StringBuilder();
                // Example: 3 mixer channels at index 0 with slot 1 muted gives "0,-1,2".
                for (int channelIndex = 0; channelIndex < MixerCount; channelIndex++)
                {
                    if (firstFlag)
                    {
                        firstFlag = false;
                    }
                    else
                    {
                        sb.Append(ChannelDelimiter);
                    }

                    if (ChannelMutes[channelIndex])
                    {
                        sb.Append($"{ChannelMute}");
                        continue;
                    }
                    // The offset is added to the emitted number only. The mute lookup uses the
                    // unshifted slot.
                    sb.Append($"{channelIndex + MixerIndex}");
                }

                return sb.ToString();
            }
        }

        private string LoopbackChannels
        {
            get
            {
                bool firstFlag = true;
                var sb = new StringBuilder();
                for (int channelIndex = 0; channelIndex < LoopbackCount; channelIndex++)
                {
                    if (firstFlag)
                    {
                        firstFlag = false;
                    }
                    else
                    {
                        sb.Append(ChannelDelimiter);
                    }

                    // Loopback mute flags follow the mixer ones, at slot MixerCount + i.
                    if (ChannelMutes[MixerCount + channelIndex])
                    {
                        sb.Append($"{ChannelMute}");
                        continue;
                    }
                    sb.Append($"{channelIndex + LoopbackIndex}");
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Lists slots 0 to ChannelCount−1 without offsets, with "-1" for muted slots.
        /// </summary>
        private string AllChannels
        {
            get
            {
                string sb = "";
                bool firstFlag = true;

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
                    AppendChannel($"{ChannelMute}");
                }

                return sb;
            }
        }
    }
}
