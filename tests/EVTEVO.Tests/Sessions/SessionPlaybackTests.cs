using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EVTEVO.Playback;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Exceptions;
using Xunit;

namespace EVTEVO.Tests.Sessions
{
    /// <summary>
    /// The rules a session rests on: the gap-adjusted timeline, settings kept across the player of
    /// each take, the order of the takes, the transcript beside the log, and failed loads. The move
    /// to the next take at the end of a take, or on a seek into another take, goes through
    /// Dispatcher.Invoke&lt;T&gt;, which Mono lacks: playing a take from the file tab does not.
    /// </summary>
    [Collection(SessionsCollection.Name)]
    public class SessionPlaybackTests
    {
        // The file tab plays a take by itself; the 2 s gap before the second take is left out of
        // the scrub bar, and the channel muted on the first take stays muted on the second.
        [Fact]
        public async Task SecondTakeKeepsTheMutedChannelAndShowsTheTimelineWithoutTheGap()
        {
            using (var scope = new SessionScope())
            {
                await scope.Playback.LoadMedia(scope.TwoTakeJvl(), null);
                float[] levels = null;
                scope.Playback.AudioLevels += (s, e) => levels = e.Peaks;
                await scope.Playback.Mute(true, 0);

                var media = await scope.Playback.GetMedia();
                await media[1].PlayFromBeginning();

                Assert.Equal(PlayerState.Playing, scope.Playback.CurrentPlayerState);
                Assert.True(await SessionScope.Eventually(() => levels != null && levels[1] > 0.4f));
                Assert.Equal(0f, levels[0]);
                await scope.Playback.PauseMedia();
                Assert.InRange(scope.Playback.Marker, 5.0, 6.9);
                Assert.InRange(scope.Playback.Marker - scope.Playback.ScrubBarMarker, 1.99, 2.01);

                // The scrub bar's 4.5 s is 1.5 s into the second take (after the 3 s first take).
                await scope.Playback.SessionScrubAsync(4.5);
                Assert.Equal(PlayerState.Paused, scope.Playback.CurrentPlayerState);
                Assert.InRange(scope.Playback.Marker, 6.45, 6.7);
            }
        }

        // The takes are listed in the order the folder gives them, which outside Windows is not
        // the order of their names; the session needs them in time order.
        [Fact]
        public async Task TakesListedOutOfOrderAreOrderedByTimeAndTheFirstOnePlaysFirst()
        {
            using (var scope = new SessionScope())
            {
                var start = SessionScope.Start.AddSeconds(1);
                IEvtevoSession session = null;
                scope.Playback.SessionDataReady += s => session = s;

                await scope.Playback.LoadMedia(scope.Jvl(start, start.AddSeconds(6.5), (1, 0.5), (3, 0.5), (5, 1.0), (7, 0.5)), null);

                Assert.Equal(new[] { 1, 3, 5, 7 }, session.Media.Select(m => m.StartTime.Second));
                await scope.Playback.PlayMedia();
                Assert.True(await SessionScope.Eventually(() => scope.Playback.Marker > 0.1));
                Assert.InRange(scope.Playback.Marker, 0.1, 0.6);
            }
        }

        [Fact]
        public async Task TranscriptBesideTheLogComesBeforeTheSession()
        {
            using (var scope = new SessionScope())
            {
                File.WriteAllText(scope.File("hearing.txt"), "00:00:01:0\t00:00:02:0\tThe hearing is open.\n");
                var order = "";
                TranscriptData transcript = null;
                scope.Playback.TranscriptDataReady += t => { transcript = t; order += "T"; };
                scope.Playback.SessionDataReady += s => order += "S";

                await scope.Playback.LoadMedia(scope.TwoTakeJvl(), null);

                Assert.Equal("TS", order);
                Assert.Equal("The hearing is open.", Assert.Single(transcript.Data).Content);
            }
        }

        [Fact]
        public async Task BadTranscriptIsClearedAndTheSessionStillLoads()
        {
            using (var scope = new SessionScope())
            {
                File.WriteAllText(scope.File("hearing.txt"), "00:00:01:0\t00:00:0x:0\tGarbled\n");
                var transcripts = 0;
                IEvtevoSession session = null;
                scope.Playback.TranscriptDataReady += t => { Assert.Null(t); transcripts++; };
                scope.Playback.SessionDataReady += s => session = s;

                await scope.Playback.LoadMedia(scope.TwoTakeJvl(), null);

                Assert.Equal(1, transcripts);
                Assert.Equal(2, session.Media.Length);
                Assert.Equal(PlayerState.Ready, scope.Playback.CurrentPlayerState);
            }
        }

        // A load that fails leaves no player behind, not the one loaded before.
        [Fact]
        public async Task MediaNotNamedByItsStartTimeFailsTheLoadAndLeavesNoPlayer()
        {
            using (var scope = new SessionScope())
            {
                var jvl = scope.TwoTakeJvl();
                await scope.Playback.LoadMedia(jvl, null);
                Assert.Equal(PlayerState.Ready, scope.Playback.CurrentPlayerState);
                scope.Wav(Path.Combine("media", "take 3.wav"), 0.5);

                await Assert.ThrowsAsync<SessionParsingException>(() => scope.Playback.LoadMedia(jvl, null));

                Assert.Equal(PlayerState.Unknown, scope.Playback.CurrentPlayerState);
                Assert.Equal(0d, scope.Playback.Marker);
            }
        }
    }
}
