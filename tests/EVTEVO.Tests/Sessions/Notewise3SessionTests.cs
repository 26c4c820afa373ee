/*
 * Writes Notewise 3 logs with generated WAV takes and loads them through PlaybackService, checking
 * times, channels, events, the order of the takes and playback. WriteLog is the shared builder:
 * each test passes its takes as offset and length and gets back the path of a serialized log. The
 * log's media items and the files' names both derive from those offsets. Each test reads the
 * session through a SessionDataReady handler subscribed before the load.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using EVTEVO.Playback;
using EVTEVO.UniViewer.Core.Entities;
using Xunit;

namespace EVTEVO.Tests.Sessions
{
    /// <summary>
    /// A Notewise 3 log with one WAV take, named by its UTC start as the recorder names it, loaded
    /// and played through PlaybackService.
    /// </summary>
    [Collection(SessionsCollection.Name)]
    public class Notewise3SessionTests
    {
        /// <summary>
        /// Its Kind is unspecified, so ToUniversalTime below treats it as local time; the loader
        /// must map the UTC names back to this value.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2021, 6, 1, 9, 30, 0);

        /// <summary>
        /// Writes a log whose takes (seconds after Start, length) lie in ./media, each named by its
        /// UTC start as the recorder names them, or to the millisecond as the viewer names a saved
        /// segment.
        /// </summary>
        private static string WriteLog(SessionScope scope, params (double At, double Seconds)[] takes)
        {
            // The log ends at the latest take end; a single take (0, 2.0) gives Start plus 2 s.
            var log = new Notewise3PublishSession
            {
                Name = "Interview",
                Location = "Room B",
                StartTime = Start,
                EndTime = Start.AddSeconds(takes.Max(t => t.At + t.Seconds)),
                Events = { new SessionEvent { TimeStamp = Start.AddSeconds(1), Speaker = "Officer", Notes = "Starts" } },
                AudioChannels =
                {
                    new SessionAudioChannel { Name = "Officer", SessionChannelIndex = 0 },
                    new SessionAudioChannel { Name = "Witness", SessionChannelIndex = 1 }
                }
            };
            foreach (var take in takes)
            {
                // A whole-second offset names the file to the second; any fraction adds
                // milliseconds, so an offset of 6.5 ends the name in ".500".
                var format = take.At % 1 == 0 ? "yyyy-MM-dd_HH.mm.ss" : "yyyy-MM-dd_HH.mm.ss.fff";
                // InvariantCulture keeps the separators fixed whatever the machine's culture.
                var name = Start.AddSeconds(take.At).ToUniversalTime().ToString(format, CultureInfo.InvariantCulture) + ".wav";
                scope.Wav(Path.Combine("media", name), take.Seconds);
                // The media item holds the local start and the length as a decimal, while the file
                // name carries the UTC start.
                log.Media.Add(new SessionMediaItem { Path = "media/" + name, StartTime = Start.AddSeconds(take.At), Duration = (decimal)take.Seconds });
            }
            var path = scope.File("Interview.ntwslog");
            File.WriteAllText(path, log.Serialize(Encoding.UTF8));
            return path;
        }

        [Fact]
        public async Task Notewise3SessionLoadsAndPlays()
        {
            using (var scope = new SessionScope())
            {
                var path = WriteLog(scope, (0, 2.0));
                IEvtevoSession loaded = null;
                int ticks = 0;
                scope.Playback.SessionDataReady += s => loaded = s;
                scope.Playback.Tick += (s, e) => ticks++;

                await scope.Playback.LoadMedia(path, null);

                var session = Assert.IsType<UniSessionDto<Notewise3PublishSession>>(loaded);
                Assert.Equal(SessionType.Notewise3, scope.Playback.CurrentSessionType);
                // The single take starts at Start and ends 2 s later, the length of its WAV.
                Assert.Equal(Start, Assert.Single(session.Media).StartTime);
                Assert.Equal(Start.AddSeconds(2), session.Media[0].EndTime);
                Assert.Equal(new[] { "Officer", "Witness" }, session.AudioChannels.Cast<UniAudioChannel>().Select(c => c.Name));
                Assert.Equal("Starts", Assert.Single(session.OriginalEntity.Events).Notes);

                await scope.Playback.PlayMedia();
                Assert.Equal(PlayerState.Playing, scope.Playback.CurrentPlayerState);
                Assert.True(await SessionScope.Eventually(() => ticks > 3 && scope.Playback.ScrubBarMarker > 0.3));
                // The upper bound holds the marker within the 2 s take.
                Assert.InRange(scope.Playback.ScrubBarMarker, 0.3, 2.0);
            }
        }

        // As with JVL logs, the folder lists the takes in no set order outside Windows.
        [Fact]
        public async Task TakesOfANotewise3LogAreInTimeOrder()
        {
            using (var scope = new SessionScope())
            {
                IEvtevoSession session = null;
                scope.Playback.SessionDataReady += s => session = s;

                // Four half-second takes, two seconds apart.
                await scope.Playback.LoadMedia(WriteLog(scope, (0, 0.5), (2, 0.5), (4, 0.5), (6, 0.5)), null);

                Assert.Equal(new[] { 0, 2, 4, 6 }, session.Media.Select(m => (int)(m.StartTime - Start).TotalSeconds));
                // Each end is its start plus the 0.5 s length of the WAV.
                Assert.Equal(new[] { 0.5, 2.5, 4.5, 6.5 }, session.Media.Select(m => (m.EndTime - Start).TotalSeconds));
            }
        }

        [Fact]
        public async Task ASegmentSavedToTheMillisecondLoadsWithItsTake()
        {
            using (var scope = new SessionScope())
            {
                IEvtevoSession session = null;
                scope.Playback.SessionDataReady += s => session = s;

                // A take 6.5 s in is named to the millisecond, and the loaded start must keep the
                // half second.
                await scope.Playback.LoadMedia(WriteLog(scope, (6.5, 1.0)), null);

                Assert.Equal(Start.AddSeconds(6.5), Assert.Single(session.Media).StartTime);
            }
        }
    }
}
