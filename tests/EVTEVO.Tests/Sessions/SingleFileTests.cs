/*
 * Writes a 1.5 s tone, opens it alone through PlaybackService, checks the load events and player
 * state, then plays it in real time until the end event fires once.
 */
using System;
using System.Threading.Tasks;
using EVTEVO.Playback;
using EVTEVO.UniViewer;
using EVTEVO.UniViewer.Core.Entities;
using Xunit;

namespace EVTEVO.Tests.Sessions
{
    /// <summary>
    /// A WAV file opened on its own through PlaybackService.
    /// </summary>
    [Collection(SessionsCollection.Name)]
    public class SingleFileTests
    {
        [Fact]
        public async Task SingleWavLoadsWithItsDurationAndPlaysToTheEnd()
        {
            using (var scope = new SessionScope())
            {
                var wav = scope.Wav("take.wav", 1.5);
                IEvtevoUniViewerMediaInfo info = null;
                bool sessionReady = false;
                int ended = 0;
                scope.Playback.FileDataReady += i => info = i;
                scope.Playback.SessionDataReady += s => sessionReady = true;
                scope.Playback.PlaybackEnded += (s, e) => ended++;

                await scope.Playback.LoadMedia(wav, null);

                Assert.Equal(SessionType.SingleFile, scope.Playback.CurrentSessionType);
                // The tone is 1.5 s long, so the reported duration must fall within 0.05 s of it.
                Assert.InRange(info.Duration.TotalSeconds, 1.45, 1.55);
                Assert.True(info.HasAudio);
                // A lone file raises file data only, never session data.
                Assert.False(sessionReady);
                Assert.Equal(PlayerState.Ready, scope.Playback.CurrentPlayerState);

                await scope.Playback.PlayMedia();
                Assert.Equal(PlayerState.Playing, scope.Playback.CurrentPlayerState);
                // Playback is real time, so Eventually polls for up to its 10 s default.
                Assert.True(await SessionScope.Eventually(() => ended == 1));
                // The scrub bar marker must reach the duration to three decimal places.
                Assert.Equal(info.Duration.TotalSeconds, scope.Playback.ScrubBarMarker, 3);
            }
        }
    }
}
