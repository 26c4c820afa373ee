using System.Threading;
using System.Threading.Tasks;
using EVTEVO.Factory;
using EVTEVO.Playback;
using EVTEVO.UniViewer.Core.Entities;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace EVTEVO.Tests.Sessions
{
    /// <summary>
    /// The older playback entry, EvtevoPlaybackSystem, loaded by name, playing a session loaded by
    /// SessionFactory through its PlayerBridge. The move to the next take at the end of a take
    /// needs Dispatcher.InvokeAsync, which Mono lacks; a play from a marker in another take does
    /// not.
    /// </summary>
    [Collection(SessionsCollection.Name)]
    public class LegacyPlayerBridgeTests
    {
        [Fact]
        public async Task PlayerBridgePlaysPausesSeeksAndEndsAJvlSession()
        {
            using (var scope = new SessionScope())
            using (var system = (IEvtevoPlaybackSystem)new EvtevoFactoryConfigurationAssembly(
                "EVTEVO.PlaybackSystem.StreamingAPI", "EVTEVO.PlaybackSystem.EvtevoPlaybackSystem").Instantiate())
            {
                system.SetLoggerFactory(NullLoggerFactory.Instance);
                var session = await scope.Sessions.CreateFromPathAsync(scope.TwoTakeJvl(), SessionType.JVL);
                int ticks = 0, ended = 0;
                using (var player = system.CreatePlayer(session))
                {
                    player.Tick += (s, e) => Interlocked.Increment(ref ticks);
                    player.Ended += (s, e) => Interlocked.Increment(ref ended);
                    Assert.Equal(PlayerState.Ready, player.State);

                    Assert.True(player.Play());
                    Assert.True(await SessionScope.Eventually(() => player.State == PlayerState.Playing && ticks > 3 && player.Marker > 0.3));

                    Assert.True(player.Pause());
                    Assert.True(await SessionScope.Eventually(() => player.State == PlayerState.Paused));
                    var held = player.Marker;
                    await Task.Delay(200);
                    Assert.Equal(held, player.Marker);

                    // Within the first take: seeks and resumes.
                    Assert.True(player.Play(2.0));
                    Assert.True(await SessionScope.Eventually(() => player.State == PlayerState.Playing));
                    Assert.InRange(player.Marker, 1.95, 2.5);

                    // Into the second take, which then plays to the end of the session.
                    Assert.True(player.Play(5.5));
                    Assert.True(await SessionScope.Eventually(() => player.Marker > 5.6 && player.Marker < 7.0));
                    Assert.True(await SessionScope.Eventually(() => ended == 1));
                    Assert.Equal(PlayerState.Ready, player.State);
                }
            }
        }
    }
}
