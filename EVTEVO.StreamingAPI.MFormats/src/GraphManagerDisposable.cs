using System;
using System.Threading.Tasks;
using EVTEVO.StreamingAPI.Graph;

namespace EVTEVO.StreamingAPI.MFormats
{
  /// <summary>
  /// This is the public surface of the graph manager
  /// </summary>
  internal class GraphManagerDisposable : IGraphManagerApi
  {
    /// <summary>
    /// Every call forwards to Api, which is swapped to the dead API on the first Dispose.
    /// </summary>
    public GraphManagerDisposable(IGraphManagerApi liveapi, IGraphManagerApi deadapi)
    {
      Api = liveapi;
      DeadApi = deadapi;
      // The first Dispose runs LiveDispose. Later calls run the empty DeadDispose.
      InternalDispose = LiveDispose;
    }
    /// <summary>
    /// The real interface
    /// </summary>
    private IGraphManagerApi Api { get; set; }
    /// <summary>
    /// A dummy interface.  Its purpose is to make sure double dispose is a no-op
    /// </summary>
    private IGraphManagerApi DeadApi { get; }
    /// <summary>
    /// Holds the real method
    /// </summary>
    private Action InternalDispose { get; set; }
    bool IGraphControls.Start(Action fnBegins, Action fnEnds)
    {
      return ((IGraphControls)Api).Start(fnBegins, fnEnds);
    }
    bool IGraphControls.Stop(Action fnBegins, Action fnEnds)
    {
      return ((IGraphControls)Api).Stop(fnBegins, fnEnds);
    }
    bool IGraphControls.Pause(Action fnBegins, Action fnEnds)
    {
      return ((IGraphControls)Api).Pause(fnBegins, fnEnds);
    }
    bool IGraphControls.Resume(Action fnBegins, Action fnEnds)
    {
      return ((IGraphControls)Api).Resume(fnBegins, fnEnds);
    }
    Task IGraphControls.StartAsync()
    {
      return ((IGraphControls)Api).StartAsync();
    }
    Task IGraphControls.StopAsync()
    {
      return ((IGraphControls)Api).StopAsync();
    }
    Task IGraphControls.PauseAsync()
    {
      return ((IGraphControls)Api).PauseAsync();
    }
    Task IGraphControls.ResumeAsync()
    {
      return ((IGraphControls)Api).ResumeAsync();
    }
    public string[] InputNames => ((IGraphStatus)Api).InputNames;
    public bool IsGraphRunning => ((IGraphStatus)Api).IsGraphRunning;
    public event EventHandler<GraphEventArgs> GraphStateEvents
    {
      add { ((IGraphStatus)Api).GraphStateEvents += value; }
      remove { ((IGraphStatus)Api).GraphStateEvents -= value; }
    }
    public event EventHandler<DiagnosticsGraphLoopSnapshotEventArgs> GraphLoopEvents
    {
      add { ((IGraphStatus)Api).GraphLoopEvents += value; }
      remove { ((IGraphStatus)Api).GraphLoopEvents -= value; }
    }
    public void SetSnapshotFrameCount(int count)
    {
      ((IGraphStatus)Api).SetSnapshotFrameCount(count);
    }
    public object Find(string id)
    {
      return ((IFindFilter)Api).Find(id);
    }
    public Task<object> FindAsync(string id)
    {
      return ((IFindFilter)Api).FindAsync(id);
    }
    /// <summary>
    /// Handle live dispose
    /// </summary>
    private void LiveDispose()
    {
      // hold on to the real dispose
      Action init = ((IDisposable)Api).Dispose;

      // Release resources and revert object to dead state
      Api = DeadApi;
      // The switch to the dead state happens before the real dispose runs, so calls made during
      // teardown, or if teardown throws, already get ObjectDisposedException. Not synchronized:
      // two concurrent Dispose calls can both capture the live dispose.
      InternalDispose = DeadDispose;

      // issue the real dispose
      init();
    }

    /// <summary>
    /// Handle dead dispose
    /// </summary>
    private void DeadDispose() { }

    /// <summary>
    /// Handle dispose
    /// </summary>
    public void Dispose()
    {
      InternalDispose();
    }
  }
}
