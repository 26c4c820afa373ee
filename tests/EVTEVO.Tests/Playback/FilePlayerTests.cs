/*
 * Drives single-file players made by scope.System.Factory over WAV files that SessionScope writes
 * with a given length in seconds. Each test casts the player to the interface for the feature
 * under test and checks State and Marker, which the tests read as seconds. Playback runs on its
 * own, so most checks use SessionScope.Eventually or accept a range rather than exact values.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EVTEVO.Playback;
using EVTEVO.Tests.Engine;
using EVTEVO.Tests.Sessions;
using EVTEVO.UniViewer;
using Xunit;

namespace EVTEVO.Tests.Playback
{
    /// <summary>
    /// Single-file players made through the playback system loaded by name, playing WAV files
    /// through the engine (EVTEVO.StreamingAPI.MFormats) and the MFormats stand-in.
    /// </summary>
    public class FilePlayerTests
    {
        [Fact]
        public async Task FilePlayerPlaysTicksPausesResumesAndEndsAtEndOfFile()
        {
            using (var scope = new SessionScope())
            {
                var wav = scope.Wav("take.wav", 2.0);
                using (var player = await scope.System.Factory.CreatePlayerAsync(wav, null))
                {
                    // The counters are bumped from event handlers that may run on other threads,
                    // so Interlocked keeps increments from being lost.
                    int ticks = 0, ended = 0;
                    ((IEvtevoCanTick)player).Tick += (s, e) => Interlocked.Increment(ref ticks);
                    ((IEvtevoPlayerEvents)player).Ended += (s, e) => Interlocked.Increment(ref ended);
                    var position = (IEvtevoPlayerPosition)player;
                    var pause = (IEvtevoCanPause)player;
                    Assert.Equal(PlayerState.Ready, player.State);

                    await player.StartAsync();
                    Assert.Equal(PlayerState.Playing, player.State);
                    // Waits for several ticks and at least 0.3 s of progress, so the pause below
                    // lands mid-file.
                    Assert.True(await SessionScope.Eventually(() => ticks > 3 && position.Marker > 0.3));

                    await pause.PauseAsync();
                    Assert.Equal(PlayerState.Paused, player.State);
                    var held = position.Marker;
                    await Task.Delay(300);
                    // An unchanged marker after 300 ms shows that playback really stopped, not
                    // just that the reported state changed.
                    Assert.Equal(held, position.Marker);
                    Assert.True(held < 1.9);

                    await pause.ResumeAsync();
                    Assert.Equal(PlayerState.Playing, player.State);
                    Assert.True(await SessionScope.Eventually(() => ended == 1));
                    // Reaching the end returns the player to Ready, with the marker near the 2.0 s
                    // length.
                    Assert.Equal(PlayerState.Ready, player.State);
                    Assert.InRange(position.Marker, 1.9, 2.1);
                }
            }
        }

        [Fact]
        public async Task FilePlayerSeeksDragsAndSkips()
        {
            using (var scope = new SessionScope())
            {
                var wav = scope.Wav("take.wav", 8.0);
                using (var player = await scope.System.Factory.CreatePlayerAsync(wav, null))
                {
                    var position = (IEvtevoPlayerPosition)player;
                    var seek = (IEvtevoPositionable)player;

                    // Starts playing from 4.0 s. The 5.0 upper bound leaves room for playback that
                    // ran before the check.
                    await seek.StartAsync(4.0);
                    Assert.Equal(PlayerState.Playing, player.State);
                    Assert.InRange(position.Marker, 3.95, 5.0);

                    await ((IEvtevoCanPause)player).PauseAsync();
                    // Dragging while paused moves the marker to about 1.0 s but keeps the player
                    // paused.
                    await seek.DragAsync(1.0);
                    Assert.Equal(PlayerState.Paused, player.State);
                    Assert.InRange(position.Marker, 0.95, 1.5);

                    var from = position.Marker;
                    await ((IEvtevoCanSkip)player).SkipAsync(SkipDirection.Forward, 3.0);
                    // Worked case: from about 1.0, a forward skip of 3.0 lands near 4.0. The
                    // bounds allow 0.05 under and 0.5 over.
                    Assert.InRange(position.Marker, from + 2.95, from + 3.5);
                    from = position.Marker;
                    await ((IEvtevoCanSkip)player).SkipAsync(SkipDirection.Backward, 2.0);
                    // A backward skip of 2.0 from about 4.0 lands near 2.0, and skipping leaves
                    // the player paused.
                    Assert.InRange(position.Marker, from - 2.05, from - 1.5);
                    Assert.Equal(PlayerState.Paused, player.State);
                }
            }
        }

        [Fact]
        public async Task PauseBeforeStartIsRefusedAndThePlayerStaysReady()
        {
            using (var scope = new SessionScope())
            {
                var wav = scope.Wav("take.wav", 1.0);
                using (var player = await scope.System.Factory.CreatePlayerAsync(wav, null))
                {
                    await Assert.ThrowsAsync<InvalidOperationException>(() => ((IEvtevoCanPause)player).PauseAsync());
                    Assert.Equal(PlayerState.Ready, player.State);
                }
            }
        }

        [Fact]
        public async Task CreatingAPlayerForAMissingFileFails()
        {
            using (var scope = new SessionScope())
            {
                // The missing file is reported as a COMException while the player is being
                // created, so no player object is ever returned.
                await Assert.ThrowsAsync<System.Runtime.InteropServices.COMException>(
                    () => scope.System.Factory.CreatePlayerAsync(scope.File("missing.wav"), null));
            }
        }

        [Fact]
        public async Task PlaybackRateTwoPlaysTheFileInAboutHalfTheTime()
        {
            using (var scope = new SessionScope())
            {
                var wav = scope.Wav("take.wav", 8.0);
                using (var player = await scope.System.Factory.CreatePlayerAsync(wav, null))
                {
                    var position = (IEvtevoPlayerPosition)player;
                    ((IEvtevoPlaybackRate)player).PlaybackRate = 2.0;
                    await player.StartAsync();
                    var start = position.Marker;
                    var clock = System.Diagnostics.Stopwatch.StartNew();
                    await Task.Delay(1500);
                    // This gives media seconds per wall-clock second. At rate 2.0, 1.5 s of real
                    // time should move the marker about 3.0 s, a ratio of about 2, and the test
                    // accepts 1.5 to 2.5.
                    var rate = (position.Marker - start) / clock.Elapsed.TotalSeconds;
                    Assert.InRange(rate, 1.5, 2.5);
                }
            }
        }

        [Fact]
        public void MediaInfoGivesTheFileDuration()
        {
            using (var scope = new SessionScope())
            {
                var wav = scope.Wav("take.wav", 2.5);
                var info = scope.System.Media.GetMediaInfoFromFile(wav);
                // The 2.5 s file must report a duration within 0.05 s of the length it was written
                // with.
                Assert.InRange(info.Duration.TotalSeconds, 2.45, 2.55);
                Assert.True(info.HasAudio);
            }
        }

        [Fact]
        public async Task MarkinMarkoutExportWritesTheSegment()
        {
            using (var scope = new SessionScope())
            {
                var wav = scope.Wav("take.wav", 4.0);
                using (var player = await scope.System.Factory.CreatePlayerAsync(wav, null))
                {
                    var export = Assert.IsAssignableFrom<IEvtevoMediaMarkinMarkout>(player);
                    var sink = scope.File("segment");
                    // Asks for the span from 1.0 s to 2.5 s. The sink is given without an
                    // extension, and the file appears with .wav added.
                    Assert.True(await export.SaveMediaSegmentAsync(sink, 1.0, 2.5));

                    // The writer stops a few frames after the reader signals mark-out.
                    var segment = WavFile.Load(sink + ".wav");
                    // Samples divided by the sample rate gives seconds: the 1.5 s asked for, plus
                    // up to 0.3 s of overrun.
                    Assert.InRange((double)segment.Length / segment.SampleRate, 1.5, 1.8);
                    var source = WavFile.Load(wav);
                    // The segment's first 4800 samples of channel 1 must equal the source's
                    // channel 1 from sample 48000 on. This shows the segment starts at the mark-in
                    // sample, not just that it has the right length.
                    Assert.Equal(source.Channels[1].Skip(48000).Take(4800), segment.Channels[1].Take(4800));
                }
            }
        }

        [Fact]
        public async Task MutedChannelFallsSilentInTheLevelsAndComesBack()
        {
            using (var scope = new SessionScope())
            {
                var wav = scope.Wav("take.wav", 6.0);
                using (var player = await scope.System.Factory.CreatePlayerAsync(wav, null))
                {
                    // Each AudioLevels event replaces the whole array. Index 0 is checked against
                    // the channel muted below, and index 1 acts as the unmuted control.
                    float[] levels = null;
                    ((IEvtevoAudioLevels)player).AudioLevels += (s, e) => levels = e.Peaks;
                    var channel = ((IEvtevoPlayerAudioChannels)player).AudioChannels[0];
                    await player.StartAsync();
                    Assert.True(await SessionScope.Eventually(() => levels != null && levels[0] > 0.4f && levels[1] > 0.4f));

                    await channel.Mute(true);
                    // Only index 0 must fall to exactly zero while index 1 keeps its level, so
                    // muting affects that one channel alone.
                    Assert.True(await SessionScope.Eventually(() => levels[0] == 0f && levels[1] > 0.4f));

                    await channel.Mute(false);
                    Assert.True(await SessionScope.Eventually(() => levels[0] > 0.4f));
                }
            }
        }

        [Fact]
        public async Task AudioOutputDevicesAreListedAndOneIsChosen()
        {
            using (var scope = new SessionScope())
            {
                var devices = (await scope.System.Audio.DiscoverAudioDevicesAsync(false)).ToList();
                Assert.NotEmpty(devices);
                Assert.Equal(devices, await scope.System.Audio.DiscoverAudioDevicesAsync(true));

                var wav = scope.Wav("take.wav", 3.0);
                // The player is created on the last device and then switched to the first, so both
                // the create-time choice and SetAudioOutput are exercised. With a single device,
                // both calls use the same device.
                using (var player = await scope.System.Factory.CreatePlayerAsync(wav, devices.Last()))
                {
                    await ((IEvtevoAudioOutput)player).SetAudioOutput(devices.First());
                    await player.StartAsync();
                    var position = (IEvtevoPlayerPosition)player;
                    Assert.True(await SessionScope.Eventually(() => position.Marker > 0.5));
                }
            }
        }
    }
}
