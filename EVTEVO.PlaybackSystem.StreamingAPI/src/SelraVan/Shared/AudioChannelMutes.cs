/*
 * Stores mute settings for 16 audio channels apart from any graph and forwards them through a
 * setter delegate. When a new graph arrives, all 16 stored settings are pushed to it. After the
 * graph is disposed, a no-op setter lets SetMute keep updating the stored values.
 */
namespace SelraVan.Shared
{
    using System;

    internal class AudioChannelMutes
    {
        public AudioChannelMutes()
        {
            FnSetMute = NullSetMute;
            InitializeMutes(false);
        }

        public void GraphDisposed()
        {
            FnSetMute = NullSetMute;
        }

        public void NewGraph(Action<int, bool> fnSetMute)
        {
            FnSetMute = fnSetMute;
            SendDownAll();
        }

        /// <summary>
        /// Channels outside 0 to 15 are ignored silently, so -1 or 16 changes nothing; valid
        /// changes are stored before they are forwarded.
        /// </summary>
        public void SetMute(int channel, bool bMute)
        {
            if (channel < 0 || channel >= MAX_AUDIO_CHANNELS)
            {
                return;
            }

            ChannelMutes[channel] = bMute;

            FnSetMute(channel, bMute);
        }
        private void NullSetMute(int channel, bool bMute) { }

        private void InitializeMutes(bool bMute)
        {
            for (int n = 0; n < MAX_AUDIO_CHANNELS; ++n)
            {
                ChannelMutes[n] = bMute;
            }
        }

        private void SendDownAll()
        {
            for (int n = 0; n < MAX_AUDIO_CHANNELS; ++n)
            {
                FnSetMute(n, ChannelMutes[n]);
            }
        }

        private const int MAX_AUDIO_CHANNELS = 16;

        private bool[] ChannelMutes { get; } = new bool[MAX_AUDIO_CHANNELS];

        private Action<int, bool> FnSetMute { get; set; }
    }
}
