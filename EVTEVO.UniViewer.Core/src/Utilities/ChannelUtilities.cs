using System.Linq;
using EVTEVO.Playback;
using EVTEVO.UniViewer.Core.Entities;

namespace EVTEVO.UniViewer.Core.Utilities
{
    public static class ChannelUtilities
    {
        /// <summary>
        /// One channel per number from 0, each named "Channel: n" (n from 1) in its own colour.
        /// </summary>
        public static IEvtevoAudioChannel[] GetChannels(int channelCount)
        {
            return Enumerable.Range(0, channelCount)
                .Select(c => (IEvtevoAudioChannel)new UniAudioChannel
                {
                    Name = $"Channel: {c + 1}",
                    ChannelNumber = c,
                    Color = ChannelColors.Colors[c % ChannelColors.Colors.Length]
                })
                .ToArray();
        }

        /// <summary>
        /// The first colour no given channel uses yet; once all are taken they repeat.
        /// </summary>
        public static string GetUniqueChannelColor(IEvtevoAudioChannel[] channels)
        {
            return ChannelColors.Colors.FirstOrDefault(color => channels.All(c => c.Color != color))
                ?? ChannelColors.Colors[channels.Length % ChannelColors.Colors.Length];
        }
    }
}
