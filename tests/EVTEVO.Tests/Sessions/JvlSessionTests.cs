/*
 * Loads a JVL log of two WAV takes through PlaybackService, checks the session it reports, then
 * plays, pauses, seeks, skips and mutes. Handlers subscribed before LoadMedia capture the session,
 * count state changes and ticks, and keep the latest audio peaks, which later assertions read by
 * polling. The scope's takes last 3 s and 2 s and start five seconds apart, so the session spans 7
 * s.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EVTEVO.Playback;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Entities.JVL;
using Xunit;

namespace EVTEVO.Tests.Sessions
{
    /// <summary>
    /// A JVL log with two WAV takes, loaded and played through PlaybackService as the UI does.
    /// </summary>
    [Collection(SessionsCollection.Name)]
    public class JvlSessionTests
    {
        /// <summary>
        /// Taken from SessionScope so the expected times match the ones the scope writes into take
        /// names.
        /// </summary>
        private static readonly DateTime Start = SessionScope.Start;

        [Fact]
        public async Task JvlSessionWithTwoTakesLoadsAndPlays()
        {
            using (var scope = new SessionScope())
            {
                var jvl = scope.TwoTakeJvl();
                IEvtevoSession loaded = null;
                int stateChanges = 0, ticks = 0;
                float[] levels = null;
                scope.Playback.SessionDataReady += s => loaded = s;
                scope.Playback.PlayerStateChanged += () => stateChanges++;
                scope.Playback.Tick += (s, e) => ticks++;
                // Only the latest peaks are kept, one value per channel, indexed by channel
                // number.
                scope.Playback.AudioLevels += (s, e) => levels = e.Peaks;

                await scope.Playback.LoadMedia(jvl, null);

                // Times from the file names, ends from the WAV lengths.
                var session = Assert.IsType<UniSessionDto<JvlPublishSession>>(loaded);
                Assert.Equal(SessionType.JVL, scope.Playback.CurrentSessionType);
                Assert.Equal(Start, session.StartTime);
                Assert.Equal(Start.AddSeconds(7), session.EndTime);
                Assert.False(session.HasVideo);
                var media = session.Media;
                Assert.Equal(2, media.Length);
                Assert.Equal(scope.File(Path.Combine("media", "2020-03-05_10.00.00.wav")), media[0].Filename);
                Assert.Equal(Start, media[0].StartTime);
                Assert.Equal(Start.AddSeconds(3), media[0].EndTime);
                Assert.Equal(Start.AddSeconds(5), media[1].StartTime);
                Assert.Equal(Start.AddSeconds(7), media[1].EndTime);
                // Two channels, numbered from 0, one for each channel of the generated WAVs.
                Assert.Equal(new[] { 0, 1 }, session.AudioChannels.Cast<UniAudioChannel>().Select(c => c.ChannelNumber));
                Assert.Equal("Civil", session.Department);
                Assert.Equal(new[] { "Opening", "Recess" }, session.OriginalEntity.Sessions[0].Events.Select(e => e.Name));
                Assert.Equal("Exhibit A", Assert.Single(session.OriginalEntity.Exhibits).Name);
                // Durations are rounded to three places before they are compared with the 3 s and
                // 2 s the takes were written with.
                Assert.Equal(new[] { 3.0, 2.0 }, (await scope.Playback.GetSessionMediaInfo()).Select(i => Math.Round(i.Duration.TotalSeconds, 3)));

                // Plays the first take.
                Assert.Equal(PlayerState.Ready, scope.Playback.CurrentPlayerState);
                await scope.Playback.PlayMedia();
                Assert.Equal(PlayerState.Playing, scope.Playback.CurrentPlayerState);
                // More than three ticks and a marker above 0.3 s show that playback actually
                // moves, not just that the state flag changed.
                Assert.True(await SessionScope.Eventually(() => ticks > 3 && scope.Playback.ScrubBarMarker > 0.3));
                Assert.True(stateChanges > 0);

                // Pause holds the marker.
                await scope.Playback.PauseMedia();
                Assert.Equal(PlayerState.Paused, scope.Playback.CurrentPlayerState);
                var held = scope.Playback.Marker;
                await Task.Delay(200);
                // Exact equality: a paused marker must not move at all over 200 ms.
                Assert.Equal(held, scope.Playback.Marker);

                // A seek within the first take keeps it paused.
                await scope.Playback.MoveMarkerAndKeepPlayerState(2.0);
                Assert.Equal(PlayerState.Paused, scope.Playback.CurrentPlayerState);
                // The range allows a small overshoot past the 2.0 s seek target.
                Assert.InRange(scope.Playback.Marker, 1.95, 2.2);

                // Skip back one second.
                await scope.Playback.Skip(SkipDirection.Backward, 1.0);
                Assert.InRange(scope.Playback.Marker, 0.95, 1.3);

                // Muting the left channel silences it in the levels.
                await scope.Playback.ResumeMedia();
                Assert.Equal(PlayerState.Playing, scope.Playback.CurrentPlayerState);
                // Both channels must be loud before the mute, so the later zero on channel 0 comes
                // from muting it.
                Assert.True(await SessionScope.Eventually(() => levels != null && levels[0] > 0.4f && levels[1] > 0.4f));
                // true mutes, and 0 is the index of the left channel.
                await scope.Playback.Mute(true, 0);
                Assert.True(await SessionScope.Eventually(() => levels[0] == 0f && levels[1] > 0.4f));
            }
        }
    }
}
