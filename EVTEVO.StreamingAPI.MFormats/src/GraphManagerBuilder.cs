using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EVTEVO.StreamingAPI.Graph;
using Microsoft.Extensions.Logging;

namespace EVTEVO.StreamingAPI.MFormats
{
  /// <summary>
  /// Builds the graph manager parts lazily and shares one loop, task queue and filter setup among
  /// them. All control requests go through one shared task queue.
  /// </summary>
  internal class GraphManagerBuilder
  {
    public GraphManagerBuilder(GlobalConfiguration globalconfig, BuilderSourcesGraph sources, BuilderChannelsGraph channels)
    {
      GlobalConfig = globalconfig;
      AudioSource = sources.AudioSource;
      VideoSources = sources.VideoSources;
      Filters = channels.Filters;
      Channels = channels.Channels;
      TaskQueue = new GraphManagerTaskQueue();
      // Every task created by this factory runs on the scheduler TaskQueue, which the control and
      // dispose parts share.
      GraphTaskFactory = new TaskFactory(TaskQueue);
    }

    /// <summary>
    /// Build
    /// </summary>
    public IGraphControls Build()
    {
      // Filter setup runs before the manager object is created.
      try
      {
        FilterSetup.SetupAsync();
      }
      catch
      {
        // No manager will exist to dispose the task queue, whose thread would keep the process alive.
        TaskQueue.Dispose();
        throw;
      }

      return CreateGraphManager();
    }

    /// <summary>
    /// Build list of all objects that define the call
    /// </summary>
    private List<T> BuildList<T>()
    {
      var list = new List<T>();
      // The audio source comes first, then video sources, then filters. This is also the order in
      // which start, find and dispose visit the objects.
      if (AudioSource is T t)
      {
        list.Add(t);
      }

      // An object that is both a video source and a filter is added twice, so it is started or
      // disposed twice.
      list.AddRange(VideoSources.OfType<T>());
      list.AddRange(Filters.OfType<T>());
      return list;
    }

    /// <summary>
    /// Returns the graph loop
    /// </summary>
    private GraphLoop GraphLoop => _graphloop ?? (_graphloop = CreateGraphLoop());

    /// <summary>
    /// Cached so that setup and teardown work on the same setupables list.
    /// </summary>
    private IFilterSetup FilterSetup => _filtersetup ?? (_filtersetup = new GraphManagerSetupables(Setupables));

    private IStartable Startable => _startable ?? (_startable = new GraphManagerStartables(Startables));

    private IFindFilter FindFilter => _findfilter ?? (_findfilter = new GraphManagerFindables(Findables));

    /// <summary>
    /// The loop is disposed here and also reached through Disposables if it implements IDisposable.
    /// The task queue is disposed last, from its own task.
    /// </summary>
    private IDisposable Disposable => _disposable ?? (_disposable = new GraphManagerDisposables(GraphTaskFactory, TaskQueue.Dispose, GraphLoop, FilterSetup, Disposables));

    private IGraphControls CreateGraphControls()
    {
      // GraphStatus.SetState is passed as a delegate, so the control layer can update state
      // without holding the status object.
      return new GraphManagerGraphControls(GraphTaskFactory, Startable, GraphLoop, GraphStatus.SetState);
    }

    private IGraphManagerApi CreateLiveApi()
    {
      return new GraphManagerLiveApi(CreateGraphControls(), GraphStatus, FindFilter, Disposable);
    }

    private IGraphManagerApi CreateDeadApi()
    {
      return new GraphManagerDeadApi();
    }

    private IGraphControls CreateGraphManager()
    {
      // Starts in the live state. After Dispose, every call goes to the dead API.
      return new GraphManagerDisposable(CreateLiveApi(), CreateDeadApi());
    }

    /// <summary>
    /// Shared task queue
    /// </summary>
    private TaskFactory GraphTaskFactory { get; }
    /// <summary>
    /// Shared task queue
    /// </summary>
    private GraphManagerTaskQueue TaskQueue { get; }

    /// <summary>
    /// Returns a list of filters which have IFilterSetup interface
    /// </summary>
    private IReadOnlyCollection<IFilterSetup> Setupables => BuildList<IFilterSetup>();
    /// <summary>
    /// Returns a list of filters which have IStartable interface
    /// </summary>
    private IReadOnlyCollection<IStartable> Startables => BuildList<IStartable>();
    /// <summary>
    /// Returns a list of filters which have IFilterFindable interface
    /// </summary>
    private IReadOnlyCollection<IFilterFindable> Findables => BuildList<IFilterFindable>();
    /// <summary>
    /// Returns a list of filters which have IDiagnosticDumpable interface
    /// </summary>
    private IReadOnlyCollection<IDiagnosticDumpable> Dumpables => BuildList<IDiagnosticDumpable>();
    /// <summary>
    /// Returns a list of objects which have IDisposable interface
    /// </summary>
    private IReadOnlyCollection<IDisposable> Disposables => BuildList<IDisposable>();

    private GraphLoop CreateGraphLoop()
    {
      // GlobalConfig.TimeGraphLoopFrameCount becomes LoopCount. A value of 0 or less defers to the
      // registry setting.
      return new GraphLoop(GlobalConfig, AudioSource, VideoSources, Channels, Dumpables, GlobalConfig.TimeGraphLoopFrameCount);
    }

    private GraphLoop _graphloop;
    private IFilterSetup _filtersetup;
    private IStartable _startable;
    private IFindFilter _findfilter;
    private IDisposable _disposable;

    /// <summary>
    /// Maintains graphStatus of the playback engine?
    /// </summary>
    private GraphManagerGraphStatus GraphStatus => _graphStatus ?? (_graphStatus = new GraphManagerGraphStatus(VideoSources, GraphLoop));

    /// <summary>
    /// Holds reference to source of audio frames
    /// </summary>
    private IFrameSource? AudioSource { get; }
    /// <summary>
    /// Holds list of sources of video frames
    /// </summary>
    private List<IFrameSource> VideoSources { get; }
    /// <summary>
    /// Holds list of filters
    /// </summary>
    private List<object> Filters { get; }
    /// <summary>
    /// Holds list of channels
    /// </summary>
    private List<IMultiFrameSinkable> Channels { get; }
    /// <summary>
    /// Holds global configuration
    /// </summary>
    private GlobalConfiguration GlobalConfig { get; }
    private GraphManagerGraphStatus _graphStatus;
  }
}
