/*
 * Tears down a graph in a fixed order and blocks the caller until it has finished. The work runs
 * on the graph's task factory, so it is queued alongside the start and stop work submitted through
 * that factory.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EVTEVO.StreamingAPI.Graph;
using Microsoft.Extensions.Logging;

namespace EVTEVO.StreamingAPI.MFormats
{
  internal class GraphManagerDisposables : IDisposable
  {
    public GraphManagerDisposables(TaskFactory graphTaskFactory, Action disposeTaskFactory, IDisposable loop, IFilterSetup teardownables, IReadOnlyCollection<IDisposable> disposables)
    {
      GraphTaskFactory = graphTaskFactory;
      DisposeFactory = disposeTaskFactory;
      Loop = loop;
      Teardownables = teardownables;
      Disposables = disposables;
    }
    /// <summary>
    /// Wait for existing events to flush and stop the graph
    /// </summary>
    public void Dispose()
    {
      // Wait blocks the caller. If any step throws, Wait rethrows it wrapped in an
      // AggregateException and the later steps are skipped.
      GraphTaskFactory.StartNew(() =>
      {
        Log.LogInformation("GraphManagerDisposables: Begin");
        // The loop is stopped first so no frames are pulled from sources while they are torn down.
        Loop.Dispose();

        Teardownables.TeardownAsync();

        foreach (var dispose in Disposables)
        {
          dispose.Dispose();
        }

        // Invoked last, after every filter is torn down and disposed.
        DisposeFactory();

        Log.LogInformation("GraphManagerDisposables: End");
      }).Wait();
    }

    /// <summary>
    /// Logger
    /// </summary>
    private ILogger Log { get; } = LogManager.GetCurrentClassLogger();

    private TaskFactory GraphTaskFactory { get; }

    private Action DisposeFactory { get; }

    private IDisposable Loop { get; }

    private IFilterSetup Teardownables { get; }

    private IReadOnlyCollection<IDisposable> Disposables { get; }
  }
}
