/*
 * Exports mark-in/mark-out segments through PlaybackService and checks the written WAV files
 * against their sources. A session export returns one file per take it touches, in a given folder,
 * each named by the time of its first sample. A single-file export writes to a sink path given
 * without an extension. Lengths are checked as ranges because the writer may run past mark-out.
 * Starts are checked by comparing the first 4800 samples, a tenth of a second at 48 kHz, with the
 * source from mark-in.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EVTEVO.Playback;
using EVTEVO.Tests.Engine;
using EVTEVO.UniViewer.Core.Utilities.JVL;
using Xunit;

namespace EVTEVO.Tests.Sessions
{
    /// <summary>
    /// Mark-in/mark-out export as the segment-save dialog calls it through PlaybackService. The
    /// engine's writer stops some frames after the reader signals mark-out, so a segment may run
    /// a little long; it must start at mark-in and stop well before the end of its file.
    /// </summary>
    [Collection(SessionsCollection.Name)]
    public class SegmentExportTests
    {
        /// <summary>
        /// Length in samples over the sample rate: 48000 samples at 48 kHz is 1.0 s.
        /// </summary>
        private static double Seconds(WavFile wav) => (double)wav.Length / wav.SampleRate;

        /// <summary>
        /// Assumes 48 kHz on channel 0: a mark-in of 0.5 s skips 24000 source samples before the
        /// comparison.
        /// </summary>
        private static void StartsAt(WavFile source, double seconds, WavFile segment) =>
            Assert.Equal(source.Channels[0].Skip((int)(seconds * 48000)).Take(4800), segment.Channels[0].Take(4800));

        [Fact]
        public async Task SessionSegmentInsideTheFirstTakeIsWrittenUnderItsStartTime()
        {
            using (var scope = new SessionScope())
            {
                await scope.Playback.LoadMedia(scope.TwoTakeJvl(), null);
                var folder = Directory.CreateDirectory(scope.File("segment")).FullName;

                // Mark-in 0.5 and mark-out 1.0 both lie in the 3 s first take, so one file is
                // expected.
                var files = await scope.Playback.MarkInMarkOutSession(folder, 0.5, 1.0);

                var file = Assert.Single(files);
                // The name is the take's start plus 0.5 s, written with milliseconds.
                Assert.Equal(Path.Combine(folder, "2020-03-05_10.00.00.500.wav"), file);
                var segment = WavFile.Load(file);
                // At least the half second requested; at most 2.0 s, which allows for overrun yet
                // ends before the take's remaining 2.5 s.
                Assert.InRange(Seconds(segment), 0.45, 2.0);
                StartsAt(WavFile.Load(scope.File(Path.Combine("media", "2020-03-05_10.00.00.wav"))), 0.5, segment);
            }
        }

        [Fact]
        public async Task SingleFileSegmentIsWrittenToTheSinkWithTheSourceExtension()
        {
            using (var scope = new SessionScope())
            {
                var wav = scope.Wav("take.wav", 3.0);
                await scope.Playback.LoadMedia(wav, null);

                // The sink is given with no extension, and the .wav comes from the source file.
                Assert.True(await scope.Playback.MarkInMarkOutMedia(scope.File("clip"), 0.5, 1.0));

                var segment = WavFile.Load(scope.File("clip.wav"));
                Assert.InRange(Seconds(segment), 0.45, 2.0);
                StartsAt(WavFile.Load(wav), 0.5, segment);
            }
        }

        // Across three takes: the first from mark-in to its end, the middle one copied whole, the
        // last from its start to mark-out, each named by the time its first sample was recorded;
        // the segment's log, cut as the segment-save dialog cuts it, loads these files back.
        [Fact]
        public async Task SessionSegmentAcrossThreeTakesWritesTailCopyAndHeadThatLoadAgain()
        {
            using (var scope = new SessionScope())
            {
                var start = SessionScope.Start;
                // Takes at 0, 2 and 4 s lasting 1.5, 1.0 and 2.0 s, in a log spanning 6 s.
                var jvl = scope.Jvl(start, start.AddSeconds(6), (0, 1.5), (2, 1.0), (4, 2.0));
                await scope.Playback.LoadMedia(jvl, null);
                var folder = Directory.CreateDirectory(scope.File("segment")).FullName;

                // 0.5 to 4.5 covers 0.5 to 1.5 of the first take, all of the second and 4.0 to 4.5
                // of the third.
                var files = await scope.Playback.MarkInMarkOutSession(folder, 0.5, 4.5);

                Assert.Equal(new[] { "2020-03-05_10.00.00.500.wav", "2020-03-05_10.00.02.000.wav", "2020-03-05_10.00.04.000.wav" },
                    files.Select(Path.GetFileName));
                var tail = WavFile.Load(files[0]);
                // The tail runs to its take's end, 1.5 − 0.5 = 1.0 s, so the range allows no
                // overrun.
                Assert.InRange(Seconds(tail), 0.99, 1.01);
                StartsAt(WavFile.Load(scope.File(Path.Combine("media", "2020-03-05_10.00.00.wav"))), 0.5, tail);
                // The middle take must be a byte-for-byte copy of its source.
                Assert.Equal(File.ReadAllBytes(scope.File(Path.Combine("media", "2020-03-05_10.00.02.wav"))), File.ReadAllBytes(files[1]));
                var head = WavFile.Load(files[2]);
                // The head needs 0.5 s; up to 1.9 allows overrun but stays below the 2.0 s take.
                Assert.InRange(Seconds(head), 0.45, 1.9);
                StartsAt(WavFile.Load(scope.File(Path.Combine("media", "2020-03-05_10.00.04.wav"))), 0.0, head);

                // The reload below reads folder + ".jvl", so the cut log is expected there,
                // covering the same span as the files.
                new JVLUtility(new JVLReader()).CutJVL(jvl, folder, start.AddSeconds(0.5), start.AddSeconds(4.5));
                IEvtevoSession segment = null;
                scope.Playback.SessionDataReady += s => segment = s;
                await scope.Playback.LoadMedia(folder + ".jvl", null);
                Assert.Equal(new[] { 0.5, 2.0, 4.0 }, segment.Media.Select(m => (m.StartTime - start).TotalSeconds));
                // Each file's end comes from its own length: 1.5 s for the tail and 3 s for the
                // copied take.
                Assert.Equal(start.AddSeconds(1.5), segment.Media[0].EndTime);
                Assert.Equal(start.AddSeconds(3), segment.Media[1].EndTime);
            }
        }

        [Fact]
        public async Task PlayersWithoutTheOtherKindOfExportSaveNothing()
        {
            using (var scope = new SessionScope())
            {
                await scope.Playback.LoadMedia(scope.Wav("take.wav", 1.0), null);
                // A single file loaded has no session export, so the list is empty.
                Assert.Empty(await scope.Playback.MarkInMarkOutSession(scope.Folder, 0.2, 0.5));

                await scope.Playback.LoadMedia(scope.TwoTakeJvl(), null);
                // A session has no single-file export, so it returns false and writes no file.
                Assert.False(await scope.Playback.MarkInMarkOutMedia(scope.File("clip"), 0.2, 0.5));
                Assert.False(File.Exists(scope.File("clip.wav")));
            }
        }
    }
}
