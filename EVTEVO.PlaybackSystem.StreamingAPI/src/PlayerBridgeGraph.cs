namespace EVTEVO.PlaybackSystem.StreamingAPI
{
  // builds the graph of one media file
  internal partial class PlayerBridge
  {
    /// <summary>
    /// Replaces the current graph with one built for filename: ticks and end of media are wired
    /// up, the renderer (if any) gets the preview, and the cached volume and channel settings are
    /// sent down to the new graph.
    /// </summary>
    private void NewPlayer(string filename)
    {
      DisposeGraph();

      _graph = FnCreateGraph(filename);
      _graph.Tick += OnMediaEngineTick;
      _graph.EndOfMedia += EndOfMediaEvent;

      if (_renderer != null)
      {
        _graph.SetupPreview(_renderer.SetBackBuffer, _renderer.InvalidateVideoImage);
      }

      GlobalVolume.NewGraph(_graph.SetVolume);
      ChannelMutes.NewGraph(_graph.MuteChannel);
      ChannelVolumes.NewGraph(_graph.SetVolume);
    }
  }
}
