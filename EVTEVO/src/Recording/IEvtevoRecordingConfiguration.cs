/*
 * Declares read-write recording settings (audio and video sources as strings, with byte-backed
 * quality enums) plus queries that list sources, report an input channel count and estimate bytes
 * per second.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EVTEVO.Recording
{
    public interface IEvtevoRecordingConfiguration
    {
        string AudioSource {get; set;}

        EVTEVOAudioQuality AudioQuality { get; set; }

        void IncludeAudioLoopback(bool flag);

        string VideoSource { get; set; }

        EVTEVOVideoQuality VideoQuality {get;set;}

        byte GetAudioInputChannelCount();

        string MediaFilePath { get; set; }

        string MediaFilePrefix { get; set; }

        /// <summary>
        /// requery defaults to false, and the Async variant returns an IEnumerable&lt;string&gt;
        /// instead of an array.
        /// </summary>
        string[] GetAudioSources(bool requery = false);

        Task<IEnumerable<string>> GetAudioSourcesAsync(bool requery = false);

        string[] GetVideoSources(bool requery = false);

        Task<IEnumerable<string>> GetVideoSourcesAsync(bool requery = false);

        bool isVideoQualitySupported(EVTEVOVideoQuality quality);

        bool isVideoQualitySupported(string videoSource, EVTEVOVideoQuality quality);

        long EstimatedBytesPerSecond { get; }
    }
}
