/*
 * Stands in for the graph manager after disposal. Every control, status and find member throws
 * ObjectDisposedException. Subscribing to the events succeeds, and Dispose does nothing, so
 * repeated disposal is harmless.
 */
using System;
using System.Threading.Tasks;
using EVTEVO.StreamingAPI.Graph;

namespace EVTEVO.StreamingAPI.MFormats
{
  /// <summary>
  /// Describe the interface that is presented after the object has been disposed
  /// </summary>
  internal class GraphManagerDeadApi : IGraphManagerApi
  {
    /// <summary>
    /// Return the expected exception
    /// </summary>
    private Exception DisposedException => new ObjectDisposedException("GraphManagerDeadApi");
    /// <summary>
    /// Return the expected exception
    /// </summary>
    private T ThrowException<T>()
    {
      // DisposedException is expression-bodied, so each call throws a new exception instance; the
      // generic return type lets any member throw while matching its signature.
      throw DisposedException;
    }
    bool IGraphControls.Start(Action fnBegins, Action fnEnds)
    {
      return ThrowException<bool>();
    }
    bool IGraphControls.Stop(Action fnBegins, Action fnEnds)
    {
      return ThrowException<bool>();
    }
    bool IGraphControls.Pause(Action fnBegins, Action fnEnds)
    {
      return ThrowException<bool>();
    }
    bool IGraphControls.Resume(Action fnBegins, Action fnEnds)
    {
      return ThrowException<bool>();
    }
    Task IGraphControls.StartAsync()
    {
      return ThrowException<Task>();
    }
    Task IGraphControls.StopAsync()
    {
      return ThrowException<Task>();
    }
    Task IGraphControls.PauseAsync()
    {
      return ThrowException<Task>();
    }
    Task IGraphControls.ResumeAsync()
    {
      return ThrowException<Task>();
    }
    /// <summary>
    /// Reading either property throws instead of returning a value.
    /// </summary>
    public string[] InputNames => ThrowException<string[]>();
    public bool IsGraphRunning => ThrowException<bool>();
    /// <summary>
    /// Adding or removing handlers on these events succeeds, but nothing in this class raises them.
    /// </summary>
    public event EventHandler<GraphEventArgs> GraphStateEvents;
    public event EventHandler<DiagnosticsGraphLoopSnapshotEventArgs> GraphLoopEvents;
    public void SetSnapshotFrameCount(int count)
    {
      throw DisposedException;
    }
    public object Find(string id)
    {
      return ThrowException<object>();
    }

    public Task<object> FindAsync(string id)
    {
      return ThrowException<Task<object>>();
    }
    /// <summary>
    /// Left empty so that disposing an already disposed manager does not throw.
    /// </summary>
    public void Dispose()
    {
    }
  }
}
