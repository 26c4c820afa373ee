/*
 * Recording configuration with fixed answers: two audio and two video device names, a channel
 * count of 2, every video quality reported as supported, and a constant byte rate. The constructor
 * selects the first audio and video names, Best quality and a file prefix. Other properties hold
 * whatever is assigned to them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;
using EVTEVO.Backend.Recording;
using EVTEVO.Recording;

namespace EVTEVO.Factory.Mocks
{
    public class MockRecordingConfiguration : IEvtevoRecordingConfiguration
    {
        public MockRecordingConfiguration()
        {
            // AudioSource and VideoSource have plain setters, so they accept names outside these
            // lists.
            AudioSource = GetAudioSources()[0];
            VideoSource = GetVideoSources()[0];
            VideoQuality = EVTEVOVideoQuality.Best;
            MediaFilePrefix = "MockPrefix_";
        }

        public string AudioSource { get; set; }

        /// <summary>
        /// The constructor does not set this, so it starts at its enum's default value.
        /// </summary>
        public EVTEVOAudioQuality AudioQuality { get; set; }

        /// <summary>
        /// Ignores the flag, and nothing is stored.
        /// </summary>
        public void IncludeAudioLoopback(bool flag) { }

        public string VideoSource { get; set; }

        public EVTEVOVideoQuality VideoQuality { get; set; }

        public byte GetAudioInputChannelCount() 
        {
            return 2; // stereo
        }

        public string[] GetAudioSources(bool requery = false)
        {
            // The requery flag is ignored, and each call builds a new array with the same names.
            return new[] { "Audio device 1", "Audio device 2" };
        }

        public Task<IEnumerable<string>> GetAudioSourcesAsync(bool requery = false)
        {
            return Task.FromResult(GetAudioSources().AsEnumerable());
        }

        public string[] GetVideoSources(bool requery = false)
        {
            return new[] { "Video device 1", "Video device 2" };
        }

        public Task<IEnumerable<string>> GetVideoSourcesAsync(bool requery = false)
        {
            return Task.FromResult(GetVideoSources().AsEnumerable());
        }

        public bool isVideoQualitySupported(EVTEVOVideoQuality quality) 
        {
            return true;
        }

        public bool isVideoQualitySupported(string videoSource, EVTEVOVideoQuality quality)
        {
            return true;
        }

        public long EstimatedBytesPerSecond
        {
            get
            {
                return 12345;
            }
        }

        /// <summary>
        /// Starts as null because the constructor does not set it.
        /// </summary>
        public string MediaFilePath { get; set; }
        public string MediaFilePrefix { get; set; }
    }
}
