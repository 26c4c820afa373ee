using System;
using System.IO;
using System.Threading.Tasks;
using EVTEVO.StreamingAPI.Graph;

namespace EVTEVO.Tests.Engine
{
    /// <summary>
    /// Loads the media engine by name as the playback system does, builds graphs from their JSON
    /// descriptions and runs file graphs to the end of the media.
    /// </summary>
    internal sealed class EngineGraph : IDisposable
    {
        public IRecordingEngine Engine { get; } = (IRecordingEngine)Activator.CreateInstance(
            "EVTEVO.StreamingAPI.MFormats", "EVTEVO.StreamingAPI.MFormats.Configuration").Unwrap();

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "evtevo-engine-" + Guid.NewGuid().ToString("N"));

        public EngineGraph()
        {
            Directory.CreateDirectory(Folder);
        }

        public string PathOf(string name) => Path.Combine(Folder, name);

        public IBuildSources Sources() => ((IConfigureGraph)Engine).SourcesBuilder("test", "sources");

        public IBuildChannels Channels() => ((IConfigureGraph)Engine).ChannelsBuilder("test", "channels");

        /// <summary>Hands the builders' JSON text to the engine.</summary>
        public IGraphControls Create(IBuildSources sources, IBuildChannels channels)
            => ((IConfigureGraph)Engine).CreateGraph(sources.ToString(), channels.ToString());

        public T Find<T>(IGraphControls graph, string name) where T : class
            => ((IFindFilter)graph).Find(name) as T;

        /// <summary>Starts the graph, waits for the reader's end of media, then stops and disposes it.</summary>
        public async Task RunToEndAsync(IGraphControls graph, string readerName)
        {
            var ended = new TaskCompletionSource<bool>();
            Find<IEndOfMediaEvent>(graph, readerName).EndOfMedia += (s, e) => ended.TrySetResult(true);
            await graph.StartAsync();
            var finished = await Task.WhenAny(ended.Task, Task.Delay(TimeSpan.FromSeconds(30)));
            await graph.StopAsync();
            ((IDisposable)graph).Dispose();
            if (finished != ended.Task) throw new TimeoutException("No end of media");
        }

        public void Dispose()
        {
            Engine.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
