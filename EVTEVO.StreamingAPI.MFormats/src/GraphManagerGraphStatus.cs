using System.Collections.Generic;
using System.Linq;
using EVTEVO.StreamingAPI.Graph;

namespace EVTEVO.StreamingAPI.MFormats
{
  /// <summary>
  /// Holds the last reported graph state and forwards snapshot subscriptions to the loop.
  /// </summary>
  internal class GraphManagerGraphStatus : IGraphStatus
  {
    /// <summary>
    /// GraphState
    /// </summary>
    private GraphEventArgs.GraphState CurrentState { get; set; }

    public GraphManagerGraphStatus(List<IFrameSource> sources, GraphLoop loop)
    {
      // Names are captured once; sources added later are not reflected.
      InputNames = sources.Select(a => a.Name).ToArray();
      Loop = loop;
    }

    /// <summary>
    /// Get the input names
    /// </summary>
    public string[] InputNames { get; }

    /// <summary>
    /// Get the device status; running or not
    /// </summary>
    public bool IsGraphRunning => CurrentState == GraphEventArgs.GraphState.Running;

    public event System.EventHandler<GraphEventArgs>? GraphStateEvents;
    public event System.EventHandler<DiagnosticsGraphLoopSnapshotEventArgs> GraphLoopEvents
    {
      add { Loop.GraphLoopSnapshotEvents += value; }
      remove { Loop.GraphLoopSnapshotEvents -= value; }
    }

    public void SetSnapshotFrameCount(int count)
    {
      Loop.SetSnapshotFrameCount(count);
    }
    /// <summary>
    /// Not synchronized: calls from several threads can both see a change and each raise the event.
    /// </summary>
    public void SetState(GraphEventArgs.GraphState state)
    {
      // Only act on state change, don't spam the log window
      if (CurrentState != state)
      {
        CurrentState = state;

        // Notify inquiries that we have a new state
        GraphStateEvents?.Invoke(this, new GraphEventArgs(state));
      }
    }

    private GraphLoop Loop { get; }
  }
}
