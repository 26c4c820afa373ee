using System;
using System.Linq;
using System.Threading.Tasks;
using EVTEVO.Playback;
using Xunit;
using Xunit.Abstractions;

namespace EVTEVO.Tests.Sessions
{
    [Collection(SessionsCollection.Name)]
    public class ZzProbeTests
    {
        private readonly ITestOutputHelper _out;
        public ZzProbeTests(ITestOutputHelper o) { _out = o; }
        void P(string what, SessionScope s) => _out.WriteLine($"{what}: {s.Playback.CurrentPlayerState} m={s.Playback.Marker:F3} sb={s.Playback.ScrubBarMarker:F3}");

        [Fact]
        public async Task Probe()
        {
            using (var scope = new SessionScope())
            {
                int ended = 0; scope.Playback.PlaybackEnded += (x, y) => ended++;
                await scope.Playback.LoadMedia(scope.Wav("a.wav", 1.0), null);
                await scope.Playback.PlayMedia(); P("play", scope);
                await SessionScope.Eventually(() => ended == 1); P("ended", scope);
                await scope.Playback.PlayMedia(); P("play again", scope);
                await Task.Delay(300); P("+300", scope);
                await SessionScope.Eventually(() => ended == 2); P("ended2 " + ended, scope);
                await scope.Playback.PlayMedia(0.5); P("play 0.5", scope);
                await Task.Delay(300); P("+300", scope);
                await scope.Playback.PauseMedia(); P("pause", scope);
                await scope.Playback.Skip(SkipDirection.Forward, 5.0); P("skip fwd 5", scope);
                await scope.Playback.ResumeMedia(); P("resume", scope);
                await Task.Delay(300); P("+300 " + ended, scope);
                try { await scope.Playback.StartAsyncProbe(); } catch { }
            }
        }
    }
    static class Ext { public static Task StartAsyncProbe(this EVTEVO.UniViewer.Core.PlaybackService p) => Task.CompletedTask; }
}
