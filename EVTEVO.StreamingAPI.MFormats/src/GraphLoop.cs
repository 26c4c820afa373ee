/*
 * Pumps frames on a dedicated thread until it is cancelled or a frame count runs out. Each
 * iteration pulls one frame from every video source and an optional audio frame, hands them to
 * every channel, then disposes them. StartAsync picks an endless or a counted loop and starts the
 * thread. StopAsync cancels the token and joins the thread. Whichever way the thread procedure
 * exits, it finishes the frame counter, fires the global terminated event and logs the counter.
 */
using System;
using System.Threading;
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;
using Microsoft.Extensions.Logging;

namespace EVTEVO.StreamingAPI.MFormats
{
  /// <summary>
  /// Graph loop
  /// </summary>
  internal class GraphLoop : IStartable, IDisposable
  {
    public GraphLoop(GlobalConfiguration globalconfig, IFrameSource audiosource, System.Collections.Generic.List<IFrameSource> videosources, System.Collections.Generic.List<IMultiFrameSinkable> channels, System.Collections.Generic.IReadOnlyCollection<IDiagnosticDumpable> dumpables, int loopcount)
    {
      GlobalConfig = globalconfig;

      AudioSource = audiosource;
      VideoSources = videosources;

      Channels = channels;
      Dumpables = dumpables;

      LoopCount = loopcount;

      // Created once and reused by every start, so snapshot subscribers and the snapshot frame
      // count carry over across restarts.
      FrameCounter = new DiagnosticFrameCountLogger("GraphLoop", 1800);

      Log.LogInformation("Graph.Loop instantiated: " + UniqueId);

    }

    /// <summary>
    /// Subscribers attach straight to the frame counter, which is kept for every run of the loop.
    /// </summary>
    public event EventHandler<DiagnosticsGraphLoopSnapshotEventArgs> GraphLoopSnapshotEvents
    {
      add { FrameCounter.SnapshotEvent += value; }
      remove { FrameCounter.SnapshotEvent -= value; }
    }

    public void SetSnapshotFrameCount(int count)
    {
      FrameCounter.SetSnapshotFrameCount(count);
    }

    /// <summary>
    /// Process taskQueue
    /// </summary>
    /// <param name="token"><see cref="CancellationToken"/></param>
    private void TimedWorkerThreadProc(CancellationToken token, int countDown)
    {
      Log.LogInformation("Graph.Loop (" + UniqueId + "): Worker thread (TimedWorkerThreadProc) running");

      FrameCounter.Start();

      try
      {
        // A do-while runs at least one frame even when countDown starts at 0. For countDown 3,
        // frames run while it drops to 2, 1 and 0, which gives 3 frames. Cancellation is checked
        // only after a frame is counted.
        do
        {
          DoWork();
          FrameCounter.FrameComplete();
          if (token.IsCancellationRequested) break;
        }
        while (--countDown > 0);
      }
      catch (Exception e)
      {
        // An exception ends the loop instead of skipping a frame; each dumpable's diagnostics are
        // logged to show the graph state at failure.
        Log.LogError($"Graph.Loop ({UniqueId}): TimedWorkerThreadProc: caught exception, terminating loop\n{ e}");
        foreach (var dumpable in Dumpables)
        {
          Log.LogInformation(dumpable.DumpDiagnostics());
        }
      }

      // Reached after normal completion and after a caught exception alike, so the terminated
      // event fires on either exit.
      FrameCounter.Finished();

      GlobalConfig.GlobalEvents.FireGraphLoopTerminated(this, FrameCounter);

      Log.LogInformation(FrameCounter.ToString());
    }

    /// <summary>
    /// Process taskQueue
    /// </summary>
    /// <param name="token"><see cref="CancellationToken"/></param>
    private void WorkerThreadProc(CancellationToken token)
    {
      Log.LogInformation("Graph.Loop (" + UniqueId + "): Worker thread (WorkerThreadProc) running");

      FrameCounter.Start();

      try
      {
        // Cancellation is seen only between frames, so a blocking GetFrame or ProcessFrames call
        // delays the stop that StopAsync waits 5 seconds for.
        while (!token.IsCancellationRequested)
        {
          DoWork();
          FrameCounter.FrameComplete();
        }
      }
      catch (Exception e)
      {
        Log.LogError($"Graph.Loop ({UniqueId}): WorkerThreadProc: caught exception, terminating loop\n{ e}");
        foreach (var dumpable in Dumpables)
        {
          Log.LogInformation(dumpable.DumpDiagnostics());
        }
      }

      FrameCounter.Finished();

      GlobalConfig.GlobalEvents.FireGraphLoopTerminated(this, FrameCounter);

      Log.LogInformation(FrameCounter.ToString());
    }

    /// <summary>
    /// Get the frames, process the frames and send to all channels
    /// </summary>
    private void DoWork()
    {
      // Both using declarations dispose at the end of DoWork, after every channel's ProcessFrames
      // call has returned; the audio frame is disposed first, then the video list.
      using var videoFrames = GetVideoFrames();
      using var audioFrame = GetAudioFrame();

      SendFramesToChannels(videoFrames, audioFrame);
    }

    /// <summary>
    /// Get next audio frame
    /// </summary>
    private ICoreFrame? GetAudioFrame()
    {
      // With no audio source this yields null, which is passed on to the channels as is.
      return AudioSource?.GetFrame();
    }

    /// <summary>
    /// Get next video frame
    /// </summary>
    private CoreFrameList GetVideoFrames()
    {
      // Frames are added in VideoSources order, one GetFrame call per source; an empty source list
      // gives an empty list.
      var videoFrames = new CoreFrameList();
      foreach (var source in VideoSources)
      {
        videoFrames.Add(source.GetFrame());
      }

      return videoFrames;
    }

    /// <summary>
    /// Send audio and video frames to all channels
    /// </summary>
    private void SendFramesToChannels(CoreFrameList videoFrames, ICoreFrame? audioFrame)
    {
      // Channels run one after another on the loop thread, so a slow channel holds back the rest
      // and the next frame.
      foreach (var channel in Channels)
      {
        channel.ProcessFrames(videoFrames, audioFrame);
      }
    }

    /// <summary>
    /// Start processing graph loop
    /// </summary>
    public void StartAsync()
    {
      Log.LogInformation("Graph.Loop (" + UniqueId + "): StartAsync: Starting graph loop");
      // Shares _lockObj with StopAsync so a start and a stop cannot interleave their updates of
      // _cancelSource and _threadWorker.
      lock (_lockObj)
      {
        _cancelSource = new CancellationTokenSource();

        // A positive LoopCount wins; otherwise the registry value decides. A negative result gives
        // the endless loop, and zero or more gives the counted loop. For example, LoopCount 0 with
        // a registry value of 0 runs exactly one frame.
        var CountDown = LoopCount > 0 ? LoopCount : LocalRegistry.TimedGraphLoop;
        if (CountDown < 0)
          _threadWorker = new Thread(() => WorkerThreadProc(_cancelSource.Token));
        else
          _threadWorker = new Thread(() => TimedWorkerThreadProc(_cancelSource.Token, CountDown));

        _threadWorker.Name = "RecorderBaseloop.WorkerThread";
        _threadWorker.Priority = ThreadPriority.Normal;
        _threadWorker.Start();
      }
    }

    /// <summary>
    /// Stop processing graph loop
    /// </summary>
    public void StopAsync()
    {
      Log.LogInformation("Graph.Loop (" + UniqueId + "): StopAsync");

      // A counted loop can end on its own, leaving the thread not alive, so this branch is skipped
      // and nothing is cancelled.
      if (_threadWorker?.IsAlive ?? false)
      {
        Log.LogInformation("Graph.Loop (" + UniqueId + "): StopAsync: thread is running");

        lock (_lockObj)
        {
          Log.LogInformation("Graph.Loop (" + UniqueId + "): StopAsync: locked");

          _cancelSource?.Cancel();

          // Waits up to 5000 ms. The token source and thread are cleared only if the join
          // succeeds; on timeout they are kept, so a later StopAsync can cancel and join again.
          if (_threadWorker?.Join(5 * 1000) ?? false)
          {
            _cancelSource?.Dispose();
            _cancelSource = null;
            _threadWorker = null;
          }
          else
          {
            Log.LogWarning("Graph.Loop (" + UniqueId + "): StopAsync: ***** Loop failed to terminate *****");
          }
        }
      }
      else
      {
        Log.LogInformation("Graph.Loop (" + UniqueId + "): StopAsync: thread is NOT running");
      }

      Log.LogInformation("Graph.Loop (" + UniqueId + "): StopAsync: done");
    }

    /// <summary>
    /// Cancel source
    /// </summary>
    public void Dispose()
    {
      // Makes repeated Dispose calls a no-op; disposing only stops the loop.
      if (_isDisposed) return;

      _isDisposed = true;

      Log.LogInformation("Graph.Loop (" + UniqueId + "): Dispose: Calling StopAsync");
      StopAsync();
    }

    /// <summary>
    /// Frame counter
    /// </summary>
    private DiagnosticFrameCountLogger FrameCounter;
    /// <summary>
    /// Logger
    /// </summary>
    private ILogger Log { get; } = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Globally unique identifier
    /// </summary>
    private string UniqueId { get; } = Guid.NewGuid().ToString();
    /// <summary>
    /// Worker thread
    /// </summary>
    private Thread? _threadWorker;
    /// <summary>
    /// Guards _cancelSource and _threadWorker between StartAsync and StopAsync.
    /// </summary>
    private object _lockObj = new object();
    /// <summary>
    /// Cancellation token source
    /// </summary>
    private CancellationTokenSource? _cancelSource;

    /// <summary>
    /// Protect disposing from re-entrance
    /// </summary>
    private bool _isDisposed = false;

    private GlobalConfiguration GlobalConfig { get; }
    private IFrameSource? AudioSource { get; }
    private System.Collections.Generic.List<IFrameSource> VideoSources { get; }
    private System.Collections.Generic.List<IMultiFrameSinkable> Channels { get; }
    private System.Collections.Generic.IReadOnlyCollection<IDiagnosticDumpable> Dumpables { get; }
    /// <summary>
    /// A positive value is the frame count for a counted run; zero or less defers to the registry
    /// setting.
    /// </summary>
    private int LoopCount { get; }
  }
}
