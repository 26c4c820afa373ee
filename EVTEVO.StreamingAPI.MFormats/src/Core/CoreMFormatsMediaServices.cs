/*
 * Builds a flat, read-only summary of a media file's properties. GetMediaInfo opens the file with
 * JWrapReader and loads its metadata. It then fills InternalMediaInfo from three views of that
 * reader: wrapper channel counts, the IMFReader duration and AV properties, and the IMFProps tree.
 * The tree is walked recursively into a dictionary whose keys are node paths joined with "::".
 * MediaInfo is read after the using block has disposed the reader, so it depends only on what the
 * Initialize calls stored. ConstructMediaInfo then maps selected tree keys and stored values onto
 * dot-named output keys.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Overlay;
using MFORMATSLib;
using Microsoft.Extensions.Logging;

namespace EVTEVO.StreamingAPI.MFormats.Core
{
    internal class CoreMFormatsMediaServices : IMediaServices
    {

        public ReadOnlyDictionary<string, string> GetMediaInfo(string filename)
        {
            var mediaInfo = new InternalMediaInfo();
            using (var reader = new JWrapReader(filename))
            {
                reader.InitializeMetadata();
                mediaInfo.Initialize(reader);
                mediaInfo.Initialize(reader.Reader);
                // An empty node starts the walk at the root of the property tree, so top-level
                // keys get no prefix.
                mediaInfo.Initialize((IMFProps)reader.Reader,"");
            }

            return mediaInfo.MediaInfo;
        }
        private class InternalMediaInfo
        {
            private ILogger Log { get; } = LogManager.GetCurrentClassLogger();
            private Dictionary<string,string> ReaderProperties { get; } = new Dictionary<string, string>();
            private double InternalDuration { get; set; }
            private M_AV_PROPS InternalProps { get; set; }

            private bool IsStereoChannelInserted;
            private int NumberOfAudioChannels;
            /// <summary>
            /// Channel count is mixer plus loopback channels, for example 2 mixer + 2 loopback = 4,
            /// reported as "audio.channelcount".
            /// </summary>
            public void Initialize(JWrapReader reader)
            {
                IsStereoChannelInserted = reader.IsStereoChannelInserted;
                NumberOfAudioChannels = reader.MixerChannelCount + reader.LoopbackChannelCount;
            }
            /// <summary>
            /// Stores the reader duration and the source AV properties; only the audio sample rate
            /// from those properties is used in the output.
            /// </summary>
            public void Initialize(IMFReader reader) 
            {
                reader.ReaderDurationGet(out var duration);
                InternalDuration = duration;
                var props = new M_AV_PROPS();
                reader.SourceAVPropsGet(ref props);
                InternalProps = props;
            }
            /// <summary>
            /// Together with PopulateDictionary this is a depth-first recursion: every child that
            /// is itself a node calls back in here with the longer path.
            /// </summary>
            public void Initialize(IMFProps reader, string node)
            {
                var readCount = GetPropertyCount(reader, node);
                for (var i = 0; i < readCount; i++) 
                { 
                    PopulateDictionary(reader,node,i); 
                }
            }
            private int GetPropertyCount(IMFProps reader, string node) 
            {
                // If PropsGetCount throws, the exception is swallowed and 0 is returned, so that
                // node and everything under it is skipped.
                int result = 0;
                try
                {
                    reader.PropsGetCount(node, out result);
                }
                catch (Exception)
                {

                }
                return result;
            }
            private void PopulateDictionary(IMFProps reader, string node, int index)
            {
                // Worked path: under node "info", a child "video.0" with a nonzero key type
                // recurses into "info::video.0", and its leaf "width" is stored as
                // "info::video.0::width".
                reader.PropsGetByIndex(node, index, out var key, out var readValue, out var readKeyType);
                var fullKeyPath = node.Length > 0 ? node + "::" + key : key;
                if (readKeyType != 0) { Initialize(reader, fullKeyPath); }
                else { ReaderProperties.Add(fullKeyPath, readValue); }
            }
            

            private void AppendPropertyFile(string property)
            {
            }
            /// <summary>
            /// A missing key yields null; GetInt then yields 0 because int.TryParse fails on null.
            /// </summary>
            private string GetString(string key)
            {
                ReaderProperties.TryGetValue(key, out var value);
                return value;
            }
            private int GetInt(string key)
            {
                int.TryParse(GetString(key), out var value);
                return value;
            }
            /// <summary>
            /// Parses with the invariant culture, so "1.5" reads the same whatever the machine
            /// locale.
            /// </summary>
            private double GetDouble(string key)
            {
                double.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var value);
                return value;
            }
            /// <summary>
            /// Yields 0 when "info::duration" is absent or does not parse as a float.
            /// </summary>
            private double DurationInSeconds
            {
                get
                {
                    double duration = 0;
                    if (ReaderProperties.TryGetValue("info::duration", out var info)) {double.TryParse(info, NumberStyles.Float, CultureInfo.InvariantCulture, out duration);}
                    return duration;
                }
            }
            /// <summary>
            /// Rebuilt from the stored values on every access.
            /// </summary>
            public ReadOnlyDictionary<string, string> MediaInfo => ConstructMediaInfo();
            private ReadOnlyDictionary<string, string> ConstructMediaInfo() 
            {
                // A missing tree key gives a null value rather than no entry, so every output key
                // is always present. "hasaudio" and "hasvideo" are "false" when the track count is
                // absent, because GetInt returns 0. The sample rate comes from the AV properties,
                // not the tree.
                var mediaInfo = new Dictionary<string, string>
                {
                    { "info.hasaudio", GetInt("info::audio_tracks") > 0 ? "true" : "false" },
                    { "info.hasvideo", GetInt("info::video_tracks") > 0 ? "true" : "false" },
                    { "info.path", GetString("info::path") },
                    { "info.bitrate", GetString("info::kbps_avg") },
                    { "info.duration", GetString("info::duration") },
                    { "audio.channelcount", NumberOfAudioChannels.ToString() },
                    { "audio.samplerate", InternalProps.audProps.nSamplesPerSec.ToString() },
                    { "audio.bitrate", GetString("info::audio.0::bit_rate") },
                    { "video.width", GetString("info::video.0::width") },
                    { "video.height", GetString("info::video.0::height") },
                    { "video.aspectratio", GetString("info::video.0::display_ar") },
                    { "video.bitrate", GetString("info::video.0::bit_rate") },
                    { "video.framerate", GetString("info::video.0::codec_frame_rate") },

                    { "metadata.version", GetString("info::metadata::genre") },
                    { "metadata.channelmap", GetString("info::metadata::comment") },
                    { "metadata.javscustom", GetString("info::metadata::synopsis") }
                };
                return new ReadOnlyDictionary<string, string>(mediaInfo);

            }
        }
    }
}
