/*
 * Playback configuration backed by a fixed list of two device names. The selected output starts as
 * the first name and can only be set to a name in that list.
 */
using EVTEVO.Playback;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;


namespace EVTEVO.Factory.Mocks
{
    public class MockPlaybackConfiguration : IEvtevoPlaybackConfiguration
    {
        private string _audioDevice;

        public MockPlaybackConfiguration()
        {
            _audioDevice = GetAudioDevices()[0]; 
        }

        public string AudioOutput
        {
            get => _audioDevice;
            set
            {
                // Contains compares by exact string equality, so a name that differs only in case,
                // or a null value, throws.
                if (GetAudioDevices().Contains(value))
                {
                    _audioDevice = value;
                    return;
                }
                throw new ArgumentOutOfRangeException(nameof(AudioOutput));
            }
        }

        public string[] GetAudioDevices()
        {
            return new[] { "Audio device 1", "Audio device 2" };
        }

        public Task<IEnumerable<string>> GetAudioDevicesAsync()
        {
            return Task.FromResult(GetAudioDevices().AsEnumerable());
        }
    }
}
