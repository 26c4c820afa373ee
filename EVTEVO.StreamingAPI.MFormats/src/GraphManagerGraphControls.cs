using System;
using System.Threading;
using System.Threading.Tasks;
using EVTEVO.StreamingAPI.Graph;
using Microsoft.Extensions.Logging;

namespace EVTEVO.StreamingAPI.MFormats
{
  /// <summary>
  /// Responds to events and set the state of the graph
  /// </summary>
  internal class GraphManagerGraphControls : IGraphControls
  {
    /// <summary>
    /// Runs each request on the shared task factory, so start, stop, pause and resume happen one
    /// after another in the order they were queued.
    /// </summary>
    public GraphManagerGraphControls(TaskFactory taskFactory, IStartable startables, IStartable loop, Action<GraphEventArgs.GraphState> fnSetState)
    {
      NewTask = taskFactory;
      Startables = startables;
      Loop = loop;
      FnSetState = fnSetState;
    }

    /// <summary>
    /// Not subscribed in this class; when used, it turns the loop's terminated event into a
    /// queued-style stop, run inline on the caller's thread.
    /// </summary>
    private void GraphLoopTerminatedHandler(object obj, EventArgs args)
    {
      InternalStopAsync();
    }

    /// <summary>
    /// Enqueue request to start the graph component
    /// </summary>
    public bool Start(Action fnBegins, Action fnEnds)
    {
      // fnBegins runs on the caller's thread before the work is queued. fnEnds runs on the queue
      // after the work. The return value is always true, even if the work later fails.
      fnBegins?.Invoke();

      NewTask.StartNew(() =>
      {
        InternalStartAsync();
        fnEnds?.Invoke();
      });

      return true;
    }
    public Task StartAsync()
    {
      return NewTask.StartNew(InternalStartAsync);
    }
    private void InternalStartAsync()
    {
      Log.LogInformation("GraphManagerGraphControls::InternalStartAsync: Begin");

      try
      {
        // Instruct all filters to start asynchronous activity, e.g. audio capture.
        Startables.StartAsync();

        // As the MainLoop might have started on a barrierEvent signal, wait a while for first barrierEvent to arrive
        Thread.Sleep(200);

        // If this throws, the state stays unchanged, but filters that already started keep
        // running.
        Loop.StartAsync();

        // Set main device mode to Running
        FnSetState(GraphEventArgs.GraphState.Running);
      }
      catch (Exception oException)
      {
        Log.LogError($"Caught exception in GraphManager.GraphControls: InternalStartAsync\n{oException}");
      }

      Log.LogInformation("GraphManagerGraphControls::InternalStartAsync: End");
    }

    /// <summary>
    /// Enqueue request to stop the graph component
    /// </summary>
    public bool Stop(Action fnBegins, Action fnEnds)
    {
      fnBegins?.Invoke();

      NewTask.StartNew(() =>
      {
        InternalStopAsync();
        fnEnds?.Invoke();
      });

      return true;
    }
    public Task StopAsync()
    {
      return NewTask.StartNew(InternalStopAsync);
    }
    private void InternalStopAsync()
    {
      Log.LogInformation("GraphManagerGraphControls::InternalStopAsync: Begin");

      try
      {
        // The loop is stopped before the filters, so no frames are pulled from sources that are
        // stopping. If the loop does not end within 5 seconds, the filters are still stopped.
        Loop.StopAsync();

        // Instruct all filters to stop asynchronous activity, e.g. audio capture.
        Startables.StopAsync();

        // Set main device mode to Stopped
        FnSetState(GraphEventArgs.GraphState.Stopped);
      }
      catch (Exception oException)
      {
        Log.LogError($"Caught exception in GraphManager.GraphControls: InternalStopAsync\n{oException}");
      }

      Log.LogInformation("GraphManagerGraphControls::InternalStopAsync: End");
    }

    /// <summary>
    /// Enqueue request to pause the graph component
    /// </summary>
    public bool Pause(Action fnBegins, Action fnEnds)
    {
      fnBegins?.Invoke();

      NewTask.StartNew(() =>
      {
        InternalPauseAsync();
        fnEnds?.Invoke();
      });

      return true;
    }
    public Task PauseAsync()
    {
      return NewTask.StartNew(InternalPauseAsync);
    }
    private void InternalPauseAsync()
    {
      try
      {
        // Same steps as stop; the only difference is the Paused state that is reported.
        Loop.StopAsync();

        // Instruct all filters to stop asynchronous activity, e.g. audio capture.
        Startables.StopAsync();

        // Set main device mode to Paused
        FnSetState(GraphEventArgs.GraphState.Paused);
      }
      catch (Exception oException)
      {
        Log.LogError($"Caught exception in GraphManager.GraphControls: InternalPauseAsync\n{oException}");
      }
    }

    /// <summary>
    /// Enqueue request to resume the graph component
    /// </summary>
    public bool Resume(Action fnBegins, Action fnEnds)
    {
      fnBegins?.Invoke();

      NewTask.StartNew(() =>
      {
        InternalResumeAsync();
        fnEnds?.Invoke();
      });

      return true;
    }
    public Task ResumeAsync()
    {
      return NewTask.StartNew(InternalResumeAsync);
    }
    private void InternalResumeAsync()
    {
      try
      {
        // Instruct all filters to start asynchronous activity, e.g. audio capture.
        Startables.StartAsync();
        Loop.StartAsync();

        // Set main device mode to Running
        FnSetState(GraphEventArgs.GraphState.Running);
      }
      catch (Exception oException)
      {
        Log.LogError($"Caught exception in GraphManager.GraphControls: InternalPauseAsync\n{oException}");
      }
    }

    /// <summary>
    /// Logger
    /// </summary>
    private ILogger Log { get; } = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Start, Stop and Pause are processed on a dedicated worker thread.  This is the other end of that worker thread
    /// </summary>
    private TaskFactory NewTask { get; }

    /// <summary>
    /// Filters with IStartable interface methods
    /// </summary>
    private IStartable Startables { get; }

    private IStartable Loop { get; }

    /// <summary>
    /// Function to set state, through startup code
    /// </summary>
    private Action<GraphEventArgs.GraphState> FnSetState { get; }
  }
}
