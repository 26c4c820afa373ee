/*
 * Drives the foot pedal service with a pedal device whose buttons the tests press and release, and
 * checks what it does to the real playback service. Each test builds user settings in memory and
 * loads a WAV take into the scope's playback. It then creates the service over that playback,
 * those settings and the pedal, and sets the duration and play position as the playback view does
 * after a load. The service reacts to button events asynchronously, so assertions poll with
 * SessionScope.Eventually or wait fixed delays. Marker ranges allow for the frames the player
 * moves on between a command and a read.
 */
using System.Threading.Tasks;
using EVTEVO.Flex.Core.Config;
using EVTEVO.Playback;
using EVTEVO.Tests.Sessions;
using EVTEVO.UniViewer.Core.Configuration;
using EVTEVO.UniViewer.Core.FootPedal;
using FootPedal.Hid;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace EVTEVO.Tests.Services
{
    /// <summary>
    /// The foot pedal (its stand-in) driving PlaybackService with the real playback system, as set
    /// in the user settings.
    /// </summary>
    public class FootPedalServiceTests
    {
        /// <summary>
        /// Left rewinds, middle plays and right fast-forwards. The tests' ranges take the step-back
        /// rate of 2 as the jump back when play is released, and the skip rates of 5 forward and 3
        /// back as the jump per skip.
        /// </summary>
        private static InMemoryConfigProvider<UserSettings> Settings()
        {
            var settings = new InMemoryConfigProvider<UserSettings>();
            // The third test replaces this configuration after the service exists and calls
            // RefreshConfig so that the service takes up the change.
            settings.SaveConfig(new UserSettings
            {
                FootPedalConfiguration = new FootPedalConfiguration
                {
                    LeftButtonAction = FootPedalAction.Rewind,
                    MiddleButtonAction = FootPedalAction.Play,
                    RightButtonAction = FootPedalAction.FastForward,
                    FootpedalStepBackRate = 2,
                    FootpedalSkipForwardRate = 5,
                    FootpedalSkipBackwardRate = 3
                }
            });
            return settings;
        }

        private static async Task<FootPedalService> LoadAsync(SessionScope scope, FootPedalDevice pedal, IConfigProvider<UserSettings> settings, double seconds)
        {
            // The media is loaded before the service is built, so the service starts over a
            // playback that already has a player.
            await scope.Playback.LoadMedia(scope.Wav("take.wav", seconds), null);
            var service = new FootPedalService(NullLogger<FootPedalService>.Instance, scope.Playback, settings, pedal);
            // As the playback view does once the file is loaded.
            service.SessionDurationTotalSeconds = seconds;
            // Called only after the duration is set, in the order the playback view uses.
            service.ResetFootpedalPlayPosition();
            return service;
        }

        [Fact]
        public async Task PedalPlaysWhileHeldStepsBackOnReleaseAndSkipsWhileHeld()
        {
            using (var scope = new SessionScope())
            using (var pedal = new FootPedalDevice())
            using (await LoadAsync(scope, pedal, Settings(), 30))
            {
                var playback = scope.Playback;

                // Waiting until the marker passes 3 s means the 2 s step back on release lands
                // above the start of the take and is not held at zero.
                pedal.Press(PedalButton.Middle);
                Assert.True(await SessionScope.Eventually(() => playback.CurrentPlayerState == PlayerState.Playing && playback.Marker > 3.0));
                var beforeRelease = playback.Marker;
                pedal.Release(PedalButton.Middle);
                Assert.True(await SessionScope.Eventually(() => playback.CurrentPlayerState == PlayerState.Paused && playback.Marker < beforeRelease));
                var stepped = playback.Marker;
                // With a step-back rate of 2, a release at 4.0 must leave the marker between 1.95
                // and 2.4; the spread covers frames played before the pause took hold.
                Assert.InRange(stepped, beforeRelease - 2.05, beforeRelease - 1.6);

                // A tap skips once by the forward rate.
                pedal.Press(PedalButton.Right);
                pedal.Release(PedalButton.Right);
                // A forward skip is 5 s; the 4.9 threshold allows for the seek landing slightly
                // short.
                Assert.True(await SessionScope.Eventually(() => playback.Marker > stepped + 4.9));
                // After the wait the marker must still be within 5.5 s of where it was, not 10,
                // which shows a tap skips only once.
                await Task.Delay(1500);
                Assert.InRange(playback.Marker, stepped + 4.9, stepped + 5.5);

                // Held for one and a half seconds: a skip at once and one a second later.
                var beforeRewind = playback.Marker;
                pedal.Press(PedalButton.Left);
                await Task.Delay(1500);
                pedal.Release(PedalButton.Left);
                await Task.Delay(1500);
                // Two rewinds of 3 s, one at once and one a second later, give about 6 s back;
                // releasing the button leaves the player paused.
                Assert.InRange(playback.Marker, beforeRewind - 6.1, beforeRewind - 5.5);
                Assert.Equal(PlayerState.Paused, playback.CurrentPlayerState);

                // Play resumes from the rewound position, so the marker soon passes the point 5.5
                // s before beforeRewind.
                pedal.Press(PedalButton.Middle);
                Assert.True(await SessionScope.Eventually(() => playback.CurrentPlayerState == PlayerState.Playing && playback.Marker > beforeRewind - 5.5));
            }
        }

        [Fact]
        public async Task FastForwardDoesNotSkipPastTheEndNorRewindBeforeTheStart()
        {
            using (var scope = new SessionScope())
            using (var pedal = new FootPedalDevice())
            using (await LoadAsync(scope, pedal, Settings(), 8))
            {
                var playback = scope.Playback;
                // Plays from 4 s of the 8 s take and pauses there, so a 5 s forward skip would
                // reach 9 s, past the end.
                await playback.PlayMedia(4.0);
                await playback.PauseMedia();
                // The paused player may still move a few frames on.
                await Task.Delay(300);
                var paused = playback.Marker;

                // The forward skip would pass the end and must leave the marker where it is, so
                // the later range sees only the 3 s rewind.
                pedal.Press(PedalButton.Right);
                pedal.Release(PedalButton.Right);
                pedal.Press(PedalButton.Left);
                pedal.Release(PedalButton.Left);
                Assert.True(await SessionScope.Eventually(() => playback.Marker < paused - 2.5));
                await Task.Delay(300);
                var rewound = playback.Marker;
                Assert.InRange(rewound, paused - 3.1, paused - 2.5);

                // From about 1 s, a 3 s rewind would go below zero; the marker must stay between
                // 0.1 s behind and 0.5 s ahead, so no rewind is taken.
                pedal.Press(PedalButton.Left);
                pedal.Release(PedalButton.Left);
                await Task.Delay(300);
                Assert.InRange(playback.Marker, rewound - 0.1, rewound + 0.5);
            }
        }

        [Fact]
        public async Task RefreshConfigTakesTheButtonActionsSavedSince()
        {
            using (var scope = new SessionScope())
            using (var pedal = new FootPedalDevice())
            {
                var settings = Settings();
                using (var service = await LoadAsync(scope, pedal, settings, 8))
                {
                    // Replaces the whole configuration object: right becomes Play, and the other
                    // buttons get FootPedalConfiguration's defaults.
                    settings.GetConfig().FootPedalConfiguration = new FootPedalConfiguration { RightButtonAction = FootPedalAction.Play };
                    service.RefreshConfig();

                    // A press with no release is enough, since play starts while the button is
                    // held; the playing state shows the new mapping was read.
                    pedal.Press(PedalButton.Right);
                    Assert.True(await SessionScope.Eventually(() => scope.Playback.CurrentPlayerState == PlayerState.Playing));
                }
            }
        }
    }
}
