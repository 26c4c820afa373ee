/*
 * Runs a real capture graph on the media engine that EngineGraph loads. The last named audio
 * device feeds an audio-only filter and then a file chunker. The test collects the chunker's
 * ChunkReady file names and checks that the first chunk holds exactly 60 seconds of zero samples.
 * It also checks that stopping writes a second, short chunk to a different file.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EVTEVO.StreamingAPI.Graph;
using Xunit;

namespace EVTEVO.Tests.Engine
{
    public class CaptureGraphTests : IDisposable
    {
        private readonly EngineGraph _engine = new EngineGraph();

        /// <summary>
        /// xUnit creates a new instance for each test and disposes it afterwards, so each test gets
        /// its own engine and temp folder.
        /// </summary>
        public void Dispose() => _engine.Dispose();

        /// <summary>
        /// Chunks are at least a minute long, so this runs for a little over a minute of capture.
        /// </summary>
        [Fact]
        public async Task CaptureFromTheAudioDeviceIsChunkedIntoTimeSlicedFiles()
        {
            // Device names starting with "<" are skipped, and the last remaining name is used.
            var device = ((IConfigureSourceAudioDevices)_engine.Engine).GetSourceAudioDeviceNames()
                .Last(name => !name.StartsWith("<"));
            var sources = _engine.Sources();
            sources.SetAudioSource(device, 2, false);
            var channels = _engine.Channels();
            channels.SetOutputPath(_engine.Folder);
            channels.AddAudioOnlyFilter("Audio");
            channels.AddFileChunkerFilter("Chunker", "cap", "wav", 1, 0, "format='wav'", true);
            channels.ConnectFilters("Audio", "Chunker", false);
            channels.AddChannel("Audio");
            var graph = _engine.Create(sources, channels);

            // ChunkReady may be raised on an engine thread, so file names pass through a
            // thread-safe blocking queue.
            var chunks = new BlockingCollection<string>();
            _engine.Find<IFileChunker>(graph, "Chunker").ChunkReady += (s, e) => chunks.Add(e.Filename);
            await graph.StartAsync();
            Assert.True(chunks.TryTake(out var first, TimeSpan.FromSeconds(90)));
            // Captures one more second past the first chunk, so stopping has a short remainder to
            // write.
            await Task.Delay(1000);
            await graph.StopAsync();
            ((IDisposable)graph).Dispose();
            // The second chunk is expected only after stop and dispose, within 10 seconds.
            Assert.True(chunks.TryTake(out var second, TimeSpan.FromSeconds(10)));

            var firstChunk = WavFile.Load(first);
            Assert.Equal(60.0, (double)firstChunk.Length / firstChunk.SampleRate, 3);
            Assert.True(firstChunk.Channels.All(c => c.All(s => s == 0)));
            Assert.NotEqual(first, second);
            // The remainder is about one second; the range of 0.5 to 5 s allows for start and stop
            // latency.
            Assert.InRange((double)WavFile.Load(second).Length / firstChunk.SampleRate, 0.5, 5.0);
        }
    }
}
