/*
 * Builds a Notewise 3 log in memory, serializes it as UTF-8 into a temporary folder beside a media
 * file, and loads it back through a session factory to check what the loaded session exposes.
 * Every test goes through SaveAndLoad, which writes the media file before the log, so the relative
 * media path in the log names a file that exists. The three cases are an MP4 item, a WAV item
 * named by its UTC start time, and an item with an upper-case extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.SessionLoaders;
using EVTEVO.UniViewer.Core.Utilities;
using EVTEVO.UniViewer.Core.Utilities.JVL;
using Xunit;

namespace EVTEVO.Tests.Core
{
    public class Notewise3SessionTests
    {
        /// <summary>
        /// A fixed start shared by the log, its media item and its event, so the assertions can
        /// compare exact times, such as the media end at Start plus 90.5 s.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2021, 6, 1, 9, 30, 0);

        /// <summary>
        /// A new factory is built for each load; only the Notewise 3 loader is exercised, since
        /// every load passes SessionType.Notewise3.
        /// </summary>
        private static SessionFactory Factory() =>
            new SessionFactory(new Notewise3SessionLoader(), new JvlSessionLoader(new JVLReader(), null, null));

        /// <summary>
        /// The media path is relative, and the tests expect it resolved against the temporary
        /// folder. The first channel has a 30 to 300 block and a 400 to 400 block, and the second
        /// channel has no blocks.
        /// </summary>
        private static Notewise3PublishSession Log(string mediaPath) => new Notewise3PublishSession
        {
            Name = "Interview",
            Description = "Second interview",
            Location = "Room B",
            StartTime = Start,
            EndTime = Start.AddMinutes(2),
            Media = { new SessionMediaItem { Path = mediaPath, StartTime = Start, Duration = 90.5m } },
            Events = { new SessionEvent { TimeStamp = Start.AddSeconds(10), Speaker = "Officer", Notes = "Starts" } },
            AudioChannels =
            {
                new SessionAudioChannel
                {
                    Name = "Officer",
                    SessionChannelIndex = 0,
                    AudioBlocks =
                    {
                        new SessionAudioChannelAudioBlock { AudioBlockId = Guid.NewGuid().ToString(), StartPosition = 30, EndPosition = 300 },
                        new SessionAudioChannelAudioBlock { AudioBlockId = Guid.NewGuid().ToString(), StartPosition = 400, EndPosition = 400 }
                    }
                },
                new SessionAudioChannel { Name = "Witness", SessionChannelIndex = 1 }
            },
            CustomFields = { new SessionCustomField { Label = "Case", Value = "17" } }
        };

        /// <summary>
        /// The explicit cast throws InvalidCastException if the factory returns a session of
        /// another type, which fails the test.
        /// </summary>
        private static async Task<UniSessionDto<Notewise3PublishSession>> SaveAndLoad(TempFolder folder, string mediaPath)
        {
            folder.File(mediaPath, "not played here");
            // The log sits in the folder root, so a media path such as "media/interview.mp4"
            // resolves to the media subfolder.
            var path = folder.File("Interview.ntwslog", Log(mediaPath).Serialize(Encoding.UTF8));
            return (UniSessionDto<Notewise3PublishSession>)await Factory().CreateFromPathAsync(path, SessionType.Notewise3);
        }

        [Fact]
        public async Task LoadsASavedNotewise3LogWithItsMediaAndChannels()
        {
            using (var folder = new TempFolder())
            {
                // A stray file with the media's extension belongs to no media item and is left out.
                folder.File("media/stray.mp4", "not in the log");
                var session = await SaveAndLoad(folder, "media/interview.mp4");

                Assert.True(session.HasVideo);
                Assert.Equal(Start, session.StartTime);
                var media = Assert.Single(session.Media);
                Assert.Equal(Path.Combine(folder.Path, "media", "interview.mp4"), media.Filename);
                Assert.Equal(Start.AddSeconds(90.5), media.EndTime);
                Assert.Equal(new[] { "Officer", "Witness" }, session.AudioChannels.Cast<UniAudioChannel>().Select(c => c.Name));
                // The second channel is expected to get the color at index 1, matching its
                // position.
                Assert.Equal(ChannelColors.Colors[1], session.AudioChannels[1].Color);
                // The empty block (start == end) is left out.
                var block = Assert.Single(session.AudioChannels[0].AudioBlocks);
                // The kept block's end of 300 frames comes through unchanged.
                Assert.Equal(300d, block.EndPosition);
                Assert.Equal("Starts", Assert.Single(session.OriginalEntity.Events).Notes);
                Assert.Equal("17", Assert.Single(session.OriginalEntity.CustomFields).Value);
            }
        }

        [Fact]
        public async Task WavMediaNamedByTheirUtcStartMatchTheirLogItem()
        {
            using (var folder = new TempFolder())
            {
                // The name is the start time converted to UTC, so the expected file name depends
                // on the machine's time zone offset.
                var name = Start.ToUniversalTime().ToString("yyyy-MM-dd_HH.mm.ss") + ".wav";

                var session = await SaveAndLoad(folder, "media/" + name);

                var media = Assert.Single(session.Media);
                Assert.Equal(Path.Combine(folder.Path, "media", name), media.Filename);
                // The start time is still expected to equal the log item's local Start.
                Assert.Equal(Start, media.StartTime);
                Assert.False(session.HasVideo);
            }
        }

        [Fact]
        public async Task MediaWithAnUpperCaseExtensionIsFound()
        {
            using (var folder = new TempFolder())
            {
                // The expected file name keeps its upper-case form.
                var session = await SaveAndLoad(folder, "media/INTERVIEW.MP4");

                Assert.Equal(Path.Combine(folder.Path, "media", "INTERVIEW.MP4"), Assert.Single(session.Media).Filename);
            }
        }
    }
}
