/*
 * Builds a playback graph for one file and audio device and wraps it in a PlaybackGraphFacade with
 * its video preview attached. The sources part and the channels part are prepared at the same time
 * and then handed together to the engine, which creates the graph. The preview is wired
 * afterwards, either to a WPF back buffer or to a window handle.
 */
using System;
using System.Threading.Tasks;
using EVTEVO.Controls;
using EVTEVO.StreamingAPI.Graph;
using SelraVan.Shared;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
  internal static class PlaybackGraphFactory
  {
    public static async Task<PlaybackGraphFacade> BuildGraphAsync(IConfigureGraph engine, string filename, string audiodevice, IEvtevoCanRender renderer )
    {
      var controls = PlaybackGraphFacade.Create(await CreateGraphAsync(engine, filename, audiodevice).ConfigureAwait(true));
      // Without a renderer (the interface's default) the graph runs with sound only.
      if (renderer != null)
        controls.SetupPreview(renderer.SetBackBuffer, renderer.InvalidateVideoImage);
      return controls;
    }
    public static async Task<PlaybackGraphFacade> BuildGraphAsync(IConfigureGraph engine, string filename, string audiodevice, IntPtr handle)
    {
      var controls = PlaybackGraphFacade.Create(await CreateGraphAsync(engine, filename, audiodevice).ConfigureAwait(true));
      controls.SetupPreview(handle);
      return controls;
    }

    /// <summary>
    /// The graph is built synchronously and wrapped in an already completed task, so a caller
    /// awaiting it blocks on its own thread for the whole build and then resumes without yielding.
    /// </summary>
    private static Task<IGraphControls> CreateGraphAsync(IConfigureGraph engine, string filename, string audiodevice)
    => Task.FromResult(CreateGraph(engine, filename, audiodevice));

    private static IGraphControls CreateGraph(IConfigureGraph engine, string filename, string audiodevice)
    {
      IBuildSources sources = null;
      IBuildChannels channels = null;
      void L1() => sources = PrepareSources(engine, filename);
      void L2() => channels = PrepareChannels(engine, audiodevice);
      // Parallel.Invoke returns only after both local functions finish, so sources and channels
      // are both assigned before the engine combines them; an exception in either surfaces as an
      // AggregateException.
      Parallel.Invoke(L1, L2 );
      return CreateGraph(engine, sources, channels);
    }
    private static IBuildSources PrepareSources(IConfigureGraph engine, string filename)
    {
      IBuildSources sources = engine.SourcesBuilder("UniViewer", "UniViewer playback sources graph");
      PlaybackGraphDirectorSources.BuildSources(sources, filename);
      return sources;
    }
    private static IBuildChannels PrepareChannels(IConfigureGraph engine, string audiodevice)
    {
      IBuildChannels channels = engine.ChannelsBuilder("UniViewer", "UniViewer playback channels graph");
      PlaybackGraphDirectorChannels.BuildChannels(channels, audiodevice);
      return channels;
    }

    private static IGraphControls CreateGraph (IConfigureGraph engine, IBuildSources sources, IBuildChannels channels) 
    => engine.CreateGraph(sources, channels);
  }
}
