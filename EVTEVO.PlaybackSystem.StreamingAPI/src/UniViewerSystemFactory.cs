/*
 * Builds players in four variants: from a session or from a single file, each rendering through
 * either an IEvtevoCanRender or a window handle. Session players get a builder with a callback
 * that builds a playback graph per filename on demand. They also get a writer delegate that
 * creates and disposes a mark-in/mark-out graph for each segment. File players have their graph
 * built and awaited before the builder is created. Their mark-in/mark-out object writes to the
 * sink name plus the source file's extension.
 */
using System;
using System.Threading.Tasks;
using EVTEVO.UniViewer;
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.Controls;
using EVTEVO.Playback;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal class UniViewerSystemFactory : IEvtevoUniViewerFactory
    {
        private readonly Func<IRecordingEngine> _fnEngine;
        /// <summary>
        /// Resolved on every read, so lambdas that use it get the engine that is current when they
        /// run, not when they were made.
        /// </summary>
        private IRecordingEngine Engine => _fnEngine();

        public UniViewerSystemFactory(Func<IRecordingEngine> fnEngine)
        {
            _fnEngine = fnEngine;
        }

        public async Task<IEvtevoUniViewerPlayer> CreatePlayerAsync(
            IEvtevoSession session, 
            string audioDevice, 
            IEvtevoCanRender renderer = null)
        {
            var builder = await CreateBuilderAsync(session, audioDevice, renderer).ConfigureAwait(false);
            var writer = CreateSessionMarkinMarkoutWriter();
            return builder.RealizePlayer(writer);
        }

        private Func<string, string, double, double, Task<bool>> CreateSessionMarkinMarkoutWriter()
        {
            return async (src, dst, markin, markout) => {
                // The using block disposes the graph after WriteSegment completes or throws, so
                // each segment write gets a fresh graph.
                using(var graph = MarkinMarkoutGraphCreator.CreateGraph((IConfigureGraph)Engine, src, dst))
				{
                    return await MarkinMarkoutWriter.WriteSegment(graph, markin, markout).ConfigureAwait(false);
				}
            };
        }

        private Task<UniViewerSessionPlayerBuilder> CreateBuilderAsync(
            IEvtevoSession session, 
            string audioDevice, 
            IEvtevoCanRender renderer)
        {
            var state = new PlaybackStateMachine(LocalPlayerState.Initializing);
            // The builder invokes this lambda with a filename. .Result blocks that call until the
            // graph is ready and surfaces failures wrapped in AggregateException.
            var builder = UniViewerSessionPlayerBuilder.Create(
                Engine, session, state,
                (filename) => PlaybackGraphFactory.BuildGraphAsync(
                    (IConfigureGraph)Engine, filename, audioDevice, renderer).Result);
            // Nothing is awaited here, so the builder is wrapped with Task.FromResult.
            return Task.FromResult(builder);
        }

        public async Task<IEvtevoUniViewerPlayer> CreatePlayerAsync(
            string filename, 
            string audiodevice, 
            IEvtevoCanRender renderer = null)
        {
            var builder = await CreateBuilderAsync((IConfigureGraph)Engine, filename, audiodevice, renderer).ConfigureAwait(false);
            var markin = CreateMarkinMarkoutWriter(filename);
            return builder.RealizePlayer(markin);
        }

        private async Task<UniViewerPlayerBuilder> CreateBuilderAsync(
            IConfigureGraph engine,
            string filename, 
            string audiodevice, 
            IEvtevoCanRender renderer)
        {
            // The graph build starts before the state machine is created and is awaited only when
            // it is passed to the builder.
            var graph = PlaybackGraphFactory.BuildGraphAsync(engine, filename, audiodevice, renderer);
            var state = PlaybackStateMachine.Create(LocalPlayerState.Initializing);
            return UniViewerPlayerBuilder.Create(await graph.ConfigureAwait(false), state);
        }
        
        private IEvtevoMediaMarkinMarkout CreateMarkinMarkoutWriter(string sourceFilename)
        {
            return new UniViewerMarkinMarkout((string sink) =>
            {
                // Example: source "clip.mp4" and sink "out/part1" give the output "out/part1.mp4";
                // GetExtension keeps the leading dot.
                var extension = System.IO.Path.GetExtension(sourceFilename);
                var output = sink + extension;
                
                return MarkinMarkoutGraphCreator.CreateGraph(
                    (IConfigureGraph)Engine, sourceFilename, output);
            });
        }
        
        public async Task<IEvtevoUniViewerPlayer> CreatePlayerAsync(
            IEvtevoSession session, 
            string audioDevice, 
            IntPtr handle)
        {
            var builder = await CreateBuilderAsync(session, audioDevice, handle).ConfigureAwait(false);
            var writer = CreateSessionMarkinMarkoutWriter();
            return builder.RealizePlayer(writer);
        }
        
        /// <summary>
        /// Same as the renderer session builder, except that the deferred graph build receives the
        /// window handle.
        /// </summary>
        private Task<UniViewerSessionPlayerBuilder> CreateBuilderAsync(
            IEvtevoSession session, 
            string audioDevice, 
            IntPtr handle)
        {
            var state = new PlaybackStateMachine(LocalPlayerState.Initializing);
            var builder = UniViewerSessionPlayerBuilder.Create(
                Engine, session, state,
                (filename) => PlaybackGraphFactory.BuildGraphAsync(
                    (IConfigureGraph)Engine, filename, audioDevice, handle).Result);
            return Task.FromResult(builder);
        }

        public async Task<IEvtevoUniViewerPlayer> CreatePlayerAsync(
            string filename, 
            string audiodevice, 
            IntPtr handle)
        {
            var builder = await CreateBuilderAsync((IConfigureGraph)Engine, filename, audiodevice, handle).ConfigureAwait(false);
            var markin = CreateMarkinMarkoutWriter(filename);
            return builder.RealizePlayer(markin);
        }

        /// <summary>
        /// Window-handle counterpart of the renderer-based file builder.
        /// </summary>
        private async Task<UniViewerPlayerBuilder> CreateBuilderAsync(
            IConfigureGraph engine,
            string filename, 
            string audiodevice, 
            IntPtr handle)
        {
            var graph = PlaybackGraphFactory.BuildGraphAsync(engine, filename, audiodevice, handle);
            var state = PlaybackStateMachine.Create(LocalPlayerState.Initializing);
            return UniViewerPlayerBuilder.Create(await graph.ConfigureAwait(false), state);
        }
    }
}
