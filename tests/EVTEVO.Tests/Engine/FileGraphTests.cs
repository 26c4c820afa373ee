/*
 * Runs small processing graphs in an EngineGraph host and checks their output. FileGraph wires a
 * file reader source to a switcher and a file writer, with an optional speed control between them;
 * most tests save a generated two-channel tone WAV, adjust one filter, run the graph until the
 * reader ends and reload the output to compare samples. The last two tests start and stop a timed
 * loop while counting its completions, and time a playback through a preview filter.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.Tests.Sessions;
using Xunit;

namespace EVTEVO.Tests.Engine
{
    public class FileGraphTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own engine, disposed
        /// by Dispose below.
        /// </summary>
        private readonly EngineGraph _engine = new EngineGraph();

        public void Dispose() => _engine.Dispose();

        /// <summary>Reader, switcher and, optionally, the speed control in front of a file writer.</summary>
        private IGraphControls FileGraph(string input, string output, bool speedControl, int timedLoopFrames = 0)
        {
            var sources = _engine.Sources();
            sources.AddInputFileReader("Reader", input, AudioChannelsMix.DiscreteOnly, false);
            // A timed loop is only set when a positive frame count is passed; only the timed loop
            // test does so.
            if (timedLoopFrames > 0) sources.SetTimedGraphLoop(timedLoopFrames);

            var channels = _engine.Channels();
            // The writer gets a bare file name and the engine folder as output path, so tests read
            // the result through PathOf with the same name.
            channels.SetOutputPath(_engine.Folder);
            channels.AddVideoSwitcherFilter("Switcher", 0);
            channels.AddFileWriterFilter("Writer", output, false, "format='wav'", false, true, false);
            if (speedControl)
            {
                channels.AddSpeedControlFilter("Speed");
                channels.ConnectFilters("Switcher", "Speed", false);
                channels.ConnectFilters("Speed", "Writer", false);
            }
            else
            {
                channels.ConnectFilters("Switcher", "Writer", false);
            }
            channels.AddChannel("Switcher");
            return _engine.Create(sources, channels);
        }

        [Fact]
        public async Task FileGraphCopiesTheSamplesOfAWav()
        {
            var input = WavFile.Tones(2, 48000, 1.0);
            input.Save(_engine.PathOf("in.wav"));

            await _engine.RunToEndAsync(FileGraph(_engine.PathOf("in.wav"), "out.wav", false), "Reader");

            var output = WavFile.Load(_engine.PathOf("out.wav"));
            // The tones were made at 48000 Hz with two channels, so these checks show the format
            // is kept.
            Assert.Equal(48000, output.SampleRate);
            Assert.Equal(2, output.Channels.Length);
            // Samples are compared element by element, so any change to the audio fails the test.
            Assert.Equal(input.Channels[0], output.Channels[0]);
            Assert.Equal(input.Channels[1], output.Channels[1]);
        }

        [Fact]
        public async Task MutedChannelComesOutSilent()
        {
            var input = WavFile.Tones(2, 48000, 0.5);
            input.Save(_engine.PathOf("in.wav"));
            var graph = FileGraph(_engine.PathOf("in.wav"), "muted.wav", false);

            // Only the second channel, index 1, is muted; the first must still match the input
            // exactly.
            _engine.Find<IMutable>(graph, "Reader").MuteChannel(1, true);
            await _engine.RunToEndAsync(graph, "Reader");

            var output = WavFile.Load(_engine.PathOf("muted.wav"));
            Assert.Equal(input.Channels[0], output.Channels[0]);
            Assert.True(output.Channels[1].All(s => s == 0));
        }

        [Fact]
        public async Task SpeedControlAtRateTwoHalvesTheAudio()
        {
            var input = WavFile.Tones(2, 48000, 3.0);
            input.Save(_engine.PathOf("in.wav"));
            var graph = FileGraph(_engine.PathOf("in.wav"), "fast.wav", true);

            // At rate 2.0 the 3 s input should come out about half as long; the 0.42 to 0.52 range
            // leaves slack on both sides of 0.5.
            _engine.Find<IPlaybackRate>(graph, "Speed").SetPlaybackRate(2.0);
            await _engine.RunToEndAsync(graph, "Reader");

            var output = WavFile.Load(_engine.PathOf("fast.wav"));
            var ratio = (double)output.Length / input.Length;
            Assert.InRange(ratio, 0.42, 0.52);
            // A peak above 8000 shows the sped-up output still carries the tone rather than
            // silence.
            Assert.True(output.Channels[0].Max(s => Math.Abs((int)s)) > 8000);
        }

        [Fact]
        public async Task SeekBeforeStartReadsFromThatTime()
        {
            var input = WavFile.Tones(2, 48000, 1.0);
            input.Save(_engine.PathOf("in.wav"));
            var graph = FileGraph(_engine.PathOf("in.wav"), "tail.wav", false);

            // Seeking to 0.5 s at 48000 Hz skips 0.5 × 48000 = 24000 samples, which the assertion
            // drops from the input.
            _engine.Find<ISourcePosition>(graph, "Reader").CurrentPosition = 0.5;
            await _engine.RunToEndAsync(graph, "Reader");

            var output = WavFile.Load(_engine.PathOf("tail.wav"));
            Assert.Equal(input.Channels[0].Skip(24000).ToArray(), output.Channels[0]);
        }

        [Fact]
        public async Task TimedLoopRunsAgainAfterItHasFinished()
        {
            WavFile.Tones(2, 48000, 1.0).Save(_engine.PathOf("in.wav"));
            var graph = FileGraph(_engine.PathOf("in.wav"), "timed.wav", false, timedLoopFrames: 3);
            var status = (IGraphStatus)graph;
            var runs = 0;
            // Only events with LoopComplete set are counted, so the count is the number of
            // finished loop runs.
            status.GraphLoopEvents += (s, e) => { if (e.LoopComplete) runs++; };

            await graph.StartAsync();
            // Eventually is awaited because the loop completes on the graph's own timing, not
            // before StartAsync returns.
            Assert.True(await SessionScope.Eventually(() => runs == 1));
            status.SetSnapshotFrameCount(10);
            await graph.StopAsync();
            // A second start after the stop must produce a second completed run, raising the count
            // to 2.
            await graph.StartAsync();

            Assert.True(await SessionScope.Eventually(() => runs == 2));
            await graph.StopAsync();
            ((IDisposable)graph).Dispose();
        }

        [Fact]
        public async Task PlaybackThroughThePreviewRunsInRealTime()
        {
            WavFile.Tones(2, 48000, 1.0).Save(_engine.PathOf("in.wav"));
            var sources = _engine.Sources();
            sources.AddInputFileReader("Reader", _engine.PathOf("in.wav"), AudioChannelsMix.StereoPlusDiscrete, false);
            var channels = _engine.Channels();
            channels.AddVideoSwitcherFilter("Switcher", 0);
            channels.AddSpeedControlFilter("Speed");
            channels.AddPreviewWpfFilter("Preview", true, "", true);
            channels.ConnectFilters("Switcher", "Speed", false);
            channels.ConnectFilters("Speed", "Preview", false);
            channels.AddChannel("Switcher");
            var graph = _engine.Create(sources, channels);
            var reader = _engine.Find<ISourcePosition>(graph, "Reader");

            var clock = System.Diagnostics.Stopwatch.StartNew();
            await _engine.RunToEndAsync(graph, "Reader");

            // A one-second input taking between 0.7 s and 3.0 s shows the preview plays at
            // real-time pace instead of as fast as possible.
            Assert.InRange(clock.Elapsed.TotalSeconds, 0.7, 3.0);
            // The reader's position is compared to 1.0 at two decimal places, so it must end at
            // the file's end.
            Assert.Equal(1.0, reader.CurrentPosition, 2);
        }
    }
}
