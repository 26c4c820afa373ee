/*
 * Builds a graph that reads one media file and writes to another. The writer's encoding settings
 * are chosen from the source file's extension. Both builders get empty names and descriptions, and
 * the result is wrapped in a PlaybackGraphFacade for the caller to run.
 */
namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    using System.Collections.Generic;
    using System.IO;

    using Microsoft.Extensions.Logging;

    using SelraVan.Shared;
    using EVTEVO.StreamingAPI.Graph;

    internal static class MarkinMarkoutGraphCreator
    {
        /// <summary>
        /// Keys are upper-case extensions including the dot, matching Path.GetExtension output
        /// after upper-casing. Values are passed unchanged to the file writer filter.
        /// </summary>
        private static readonly Dictionary<string, string> EncodingTable = new Dictionary<string, string>()
        {
            { ".MP4",    "split_channels='2' format='mp4' video::codec='mpeg4' audio::codec='aac'"      },
            { ".M4A",    "split_channels='2' format='mp4' video::codec='null' audio::codec='aac'"       },
            { ".WMV",    "format='asf' video::codec='mpeg4' audio::codec='aac'"      },
            { ".WMA",    "format='asf' video::codec='null' audio::codec='aac'"       },
            { ".OGG",    "format='ogg' video::codec='null' audio::codec='vorbis'"    },
            { ".MP3",    "format='mp3' video::codec='null' audio::codec='libmp3lame'"},
            { ".WAV",    "format='wav' video::codec='null' audio::codec='pcm_s16le'" },
        };

        public static PlaybackGraphFacade CreateGraph(
            IConfigureGraph config,
            string filenameSource,
            string filenameSink)
        {
            Log.LogInformation("Creating Markin/Markout graph for:" +
                "\n\tSource file: " + filenameSource +
                "\n\tSink file:   " + filenameSink);

            IBuildSources src = config.SourcesBuilder(string.Empty, string.Empty);
            IBuildChannels sink = config.ChannelsBuilder(string.Empty, string.Empty);

            PlaybackGraphDirectorMarkinMarkout.BuildSources(src, filenameSource);
            // The encoding follows the source extension, not the sink's: a source of clip.mp3 with
            // a sink of out.wav still gets the mp3 settings.
            PlaybackGraphDirectorMarkinMarkout.BuildChannels(sink, filenameSink, EncodingFromFilename(filenameSource));

            return new PlaybackGraphFacade(config.CreateGraph(src, sink));
        }

        /// <summary>
        /// The dictionary lookup is case-sensitive, and any key not in the table, including the
        /// empty extension of a name without one, yields an empty string instead of failing.
        /// </summary>
        private static string EncodingFromExtension(string _extension)
        {
            return EncodingTable.TryGetValue(_extension, out string _encoding) ? _encoding : string.Empty;
        }

        private static string EncodingFromFilename(string filename)
        {
            // Upper-casing makes the lookup case-insensitive in effect: take.Mp4 gives .MP4, which
            // selects the mp4 row.
            return EncodingFromExtension(Path.GetExtension(filename).ToUpperInvariant());
        }

        private static ILogger Log { get; } = LogManager.GetCurrentClassLogger();
    }
}
