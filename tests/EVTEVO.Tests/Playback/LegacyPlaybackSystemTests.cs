/*
 * Loads the older playback system through EvtevoSubsystemFactory by assembly and type name. It
 * then checks that a monitor created on a WAV file ticks and raises Ended exactly once without any
 * start call.
 */
using System.Threading;
using System.Threading.Tasks;
using EVTEVO.Factory;
using EVTEVO.Playback;
using EVTEVO.Tests.Sessions;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace EVTEVO.Tests.Playback
{
    /// <summary>
    /// The older entry, EvtevoPlaybackSystem, as other programs load it through
    /// EvtevoSubsystemFactory.
    /// </summary>
    public class LegacyPlaybackSystemTests
    {
        /// <summary>
        /// Sets only PlaybackSystem, naming the assembly and the type within it that the factory
        /// loads.
        /// </summary>
        private class StreamingApiConfiguration : EvtevoFactoryConfiguration
        {
            public StreamingApiConfiguration()
            {
                PlaybackSystem = new EvtevoFactoryConfigurationAssembly(
                    "EVTEVO.PlaybackSystem.StreamingAPI", "EVTEVO.PlaybackSystem.EvtevoPlaybackSystem");
            }
        }

        [Fact]
        public async Task CreateMonitorOnAFilePlaysItToTheEnd()
        {
            using (var scope = new SessionScope())
            using (var system = new EvtevoSubsystemFactory(new StreamingApiConfiguration()).CreatePlaybackSubsystem())
            {
                system.SetLoggerFactory(NullLoggerFactory.Instance);
                var wav = scope.Wav("take.wav", 1.5);
                int ticks = 0, ended = 0;
                using (var monitor = system.CreateMonitor(wav, 0))
                {
                    monitor.Tick += (s, e) => Interlocked.Increment(ref ticks);
                    monitor.Ended += (s, e) => Interlocked.Increment(ref ended);
                    Assert.True(await SessionScope.Eventually(() => ended == 1));
                    // More than ten ticks over a 1.5 s file shows that Tick fires repeatedly
                    // during playback, not just once at the end.
                    Assert.True(ticks > 10);
                }
            }
        }
    }
}
