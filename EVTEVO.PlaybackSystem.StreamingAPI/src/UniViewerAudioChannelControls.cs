/*
 * Controls one audio channel of a UniViewer player by index, and remembers the last mute and
 * volume so they can be replayed on a replacement player.
 */
using EVTEVO.UniViewer;
using System.Threading.Tasks;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal class UniViewerAudioChannelControls : IEvtevoAudioChannelControls
    {
        private      IUniViewerPlayerAPI _player;
        private readonly int _channel;
        private bool _bMute;
        private int _volume = 100;

        public UniViewerAudioChannelControls(IUniViewerPlayerAPI player, int channel)
        {
            _player = player;
            _channel = channel;
        }

        public Task Mute(bool mute)
        {
            _bMute = mute;
            return _player.AudioChannels[_channel].Mute(mute);
        }

        public Task Volume(int level)
        {
            _volume = level;
            return _player.AudioChannels[_channel].Volume(level);
        }

        /// <summary>
        /// Rebinds to a newly built player and pushes the remembered mute and volume to the same
        /// channel index. Volume stays 100 until Volume is called.
        /// </summary>
        public void InitializeChannel(IUniViewerPlayerAPI player)
        {
            _player = player;
            _player.AudioChannels[_channel].Mute(_bMute);
            _player.AudioChannels[_channel].Volume(_volume);

        }
    }
}
