/*
 * Drives one playback session. Public Play, Pause, volume and mute calls are first checked against
 * PlaybackStateMachine and then turned into calls on the current PlaybackGraphFacade, whose
 * asynchronous controls report completion by setting the final state. Local state changes are
 * mapped onto the public PlayerState, and end-of-media either advances the session to its next
 * file or ends it. Volume and mute settings are kept in helper objects that cache them and hold
 * the setter for the current graph.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.Playback;
using EVTEVO.Controls;
using SelraVan.Shared;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
  // wires up events
  internal partial class PlayerBridge : EvtevoCanPlayBase
  {
    /// <summary>
    /// Sizes the mute and volume caches; those helpers accept channels 0 to 15 and ignore any other
    /// index.
    /// </summary>
    public const int MAX_AUDIO_CHANNELS = 16;

    private PlaybackStateMachine LocalState { get; }
    private CreatePlayerGraph FnCreateGraph { get; }
    private PlayerGlobalVolume GlobalVolume { get; } = new PlayerGlobalVolume();
    private PlayerChannelMutes ChannelMutes { get; } = new PlayerChannelMutes();
    private PlayerChannelVolumes ChannelVolumes { get; } = new PlayerChannelVolumes();
    private PlayerSession Session { get; }
    private PlaybackGraphFacade _graph;
    private EVTEVO.Controls.IEvtevoCanRender _renderer;
    private bool tickBusy = false;
    private System.Windows.Threading.Dispatcher UiDispatcher { get; }

    public PlayerBridge(CreatePlayerGraph fnCreateGraph, EVTEVO.Playback.IEvtevoSession session, EVTEVO.Controls.IEvtevoCanRender renderer)
    {
      LocalState = new PlaybackStateMachine(LocalPlayerState.Initializing);
      Session = new PlayerSession(session);
      LocalState.StateChanged += new EventHandler<StateChangedEventArgs>(StateChangeEvent);
      // Captures the dispatcher of the constructing thread, so the bridge must be created on the
      // UI thread for end-of-media work to be marshalled there.
      UiDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
      FnCreateGraph = fnCreateGraph;
      _renderer = renderer;
      LocalState.SetState(LocalPlayerState.Ready);
    }

    /// <summary>
    /// Only five local states have public counterparts; transitional states such as StartingPlayer
    /// or PausingPlayer leave the public State unchanged.
    /// </summary>
    private void StateChangeEvent(object obj, StateChangedEventArgs args)
    {
      switch (args.State)
      {
        case LocalPlayerState.Ready:
          State = (EVTEVO.Playback.PlayerState.Ready);
          break;
        case LocalPlayerState.Paused:
          State = (EVTEVO.Playback.PlayerState.Paused);
          break;
        case LocalPlayerState.Playing:
          State = (EVTEVO.Playback.PlayerState.Playing);
          break;
        case LocalPlayerState.Error:
          State = (EVTEVO.Playback.PlayerState.Error);
          break;
        case LocalPlayerState.Initializing:
          State = (EVTEVO.Playback.PlayerState.Initialize);
          break;
      }
    }

    /// <summary>
    /// Runs off the raising thread. The next file is loaded only if the session has one and the
    /// state machine accepts CHANGE FILES; otherwise the session ends. Loading and starting the new
    /// player are posted to the UI dispatcher.
    /// </summary>
    private void EndOfMediaEvent(object obj, EventArgs args)
    {
      Task.Run(() =>
      {
        Log.LogInformation("End of media event");
        if (Session.SetCurrentMediaToNextMedia() && LocalState.TryChangeFiles())
        {
          UiDispatcher.InvokeAsync(() =>
          {
            NewPlayer(Session.CurrentMedia.Filename);
            _graph.Controls.Start(
              null,
              () => LocalState.SetState(LocalPlayerState.Playing));
          });
        }
        else
        {
          EndSession();
        }
      });
    }

    private void OnMediaEngineTick(object obj, EventArgs args)
    {
      // Drops ticks while a previous OnTick is still running on the thread pool. The finally
      // clears the flag even if OnTick throws, so one failure does not stop later ticks.
      if (tickBusy) return;
      tickBusy = true;
      Task.Run(() =>
      {
        try { OnTick(args); }
        catch (Exception e) { Log.LogError(e, "Error on tick"); }
        finally { tickBusy = false; }
      });
    }

    private void EndSession()
    {
      LocalState.SetState(LocalPlayerState.StoppingPlayer);
      Log.LogInformation("End of session");
      DisposeGraph();
      LocalState.SetState(LocalPlayerState.Ready);
      OnEnded();
    }

    /// <summary>
    /// The helpers keep their cached levels and mutes but switch to no-op setters, so calls made
    /// while no graph exists only update the cache.
    /// </summary>
    private void DisposeGraph()
    {
      _graph?.Dispose();
      _graph = null;
      GlobalVolume.GraphDisposed();
      ChannelVolumes.GraphDisposed();
      ChannelMutes.GraphDisposed();
    }

    /// <summary>
    /// Converts the graph position, in media seconds, to a session marker; with no graph the
    /// position counts as 0.0.
    /// </summary>
    public override double Marker => Session.MarkerFromMediaSeconds(_graph?.CurrentPosition ?? 0.0);

    public override bool Pause()
    {
      if (LocalState.TryPausePlayer())
      {
        _graph?.Controls.Pause(null, () => LocalState.SetState(LocalPlayerState.Paused));
        return true;
      }
      return false;
    }

    /// <summary>
    /// TryChangePosition has already moved to StartingPlayer, so PreviousState shows where playback
    /// came from: Ready starts the file at marker 0.0 and Paused resumes. In every case Playing is
    /// set right away, before the start or resume callback sets it again.
    /// </summary>
    public override bool Play()
    {
      if (!LocalState.TryChangePosition()) return false;

      switch (LocalState.PreviousState)
      {
        case LocalPlayerState.Ready:
          StartPlayingNewFile(0.0);
          break;

        case LocalPlayerState.Paused:
          _graph.Controls.Resume(null, () => LocalState.SetState(LocalPlayerState.Playing));
          break;
      }
      LocalState.SetState(LocalPlayerState.Playing);
      return true;
    }

    public override bool Play(double marker)
    {
      if (!LocalState.TryChangePosition()) return false;

      Log.LogInformation("Play from marker:\n" + Session.MarkerLog(marker));

      // Ready loads the file that holds the marker, Playing or Paused seek to it, and any other
      // previous state just becomes Playing.
      switch (LocalState.PreviousState)
      {
        case LocalPlayerState.Ready:
          return StartPlayingNewFile(marker);

        case LocalPlayerState.Playing:
        case LocalPlayerState.Paused:
          return ChangePlayPosition(marker);
      }
      LocalState.SetState(LocalPlayerState.Playing);
      return true;
    }

    private bool ChangePlayPosition(double marker)
    {
      EVTEVO.Playback.IEvtevoMedia item = Session.CurrentMedia;
      // If the marker falls in the current media the graph seeks in place; otherwise the file
      // holding the marker is loaded.
      return Session.MediaFromMarker(marker).Equals(item) ?
        ChangePositionWithinFile(marker) :
        StartPlayingNewFile(marker);
    }

    private bool ChangePositionWithinFile(double marker)
    {
      _graph.CurrentPosition = Session.MediaSecondsFromMarker(marker);
      if (LocalState.PreviousState == LocalPlayerState.Paused )
      {
        _graph.Controls.Resume(null, () => LocalState.SetState(LocalPlayerState.Playing));
      }
      else
      {
        LocalState.SetState(LocalPlayerState.Playing);
      }
      return true;
    }

    /// <summary>
    /// The position is set before Start, so playback begins at the marker's offset within the
    /// chosen file rather than at its beginning.
    /// </summary>
    private bool StartPlayingNewFile(double marker)
    {
      EVTEVO.Playback.IEvtevoMedia media = Session.SetCurrentMediaFromMarker(marker);
      NewPlayer(media.Filename);
      _graph.CurrentPosition = Session.MediaSecondsFromMarker(marker);
      _graph.Controls.Start(null, () => LocalState.SetState(LocalPlayerState.Playing));
      return true;
    }

    public override void SetEvtevoCanRender(EVTEVO.Controls.IEvtevoCanRender renderer)
    {
      _renderer = renderer;
      _graph?.SetupPreview(renderer.SetBackBuffer, renderer.InvalidateVideoImage);
    }

    public override void Mute(int channel, int mute)
    {
      bool muted = (mute != 0);
      Log.LogInformation($"Set channel mute:\n    channel: {channel}\n       mute: {muted}");
      ChannelMutes.SetMute(channel, muted);
    }

    public override void Volume(int channel, int level)
    {
      Log.LogInformation($"Set channel volume:\n    channel: {channel}\n     volume: {level}");
      ChannelVolumes.SetVolume(channel, level);
    }

    public override void Volume(int level)
    {
      Log.LogInformation($"Set volume: {level}");
      GlobalVolume.SetVolume(level);
    }

    private bool _isDisposed = false;
    
    /// <summary>
    /// A second call only logs a warning. Setting Disposed raises StateChanged, but the mapping has
    /// no public counterpart for it, so the public State stays as it was.
    /// </summary>
    public override void Dispose()
    {
      if (_isDisposed)
      {
        Log.LogWarning("PlayerBridge has already been disposed!");
        return;
      }
      
      _isDisposed = true;
      LocalState.SetState(LocalPlayerState.Disposed);
      _graph?.Dispose();
      _graph = null;
    }

    private static Microsoft.Extensions.Logging.ILogger Log { get; } = LogManager.GetCurrentClassLogger();
  }
}
