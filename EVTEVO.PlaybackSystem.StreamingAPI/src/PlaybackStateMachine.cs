/*
 * Keeps the local player state behind a lock and reports each transition through StateChanged.
 * Plain SetState changes the state and notifies only when the value differs. The Try methods move
 * to a new state only if the current state shares a bit with the required one, and log a warning
 * otherwise. PreviousState records the value before the most recent change, which callers read to
 * decide where a transition came from.
 */
using System;
using Microsoft.Extensions.Logging;
using SelraVan.Shared;
using EVTEVO.Playback;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
  class StateChangedEventArgs
  {
    public StateChangedEventArgs(LocalPlayerState newstate) => State = newstate;
    public LocalPlayerState State { get; }  
  }

  internal class PlaybackStateMachine : IPlaybackStateMachine
  {
    private LocalPlayerState _state;

    public static PlaybackStateMachine Create(LocalPlayerState initState = LocalPlayerState.Initializing)
    => new PlaybackStateMachine(initState);
    private readonly object _lockState = new object();
    /// <summary>
    /// StateChanged is still null during construction, so this initial notification only writes the
    /// log line.
    /// </summary>
    public PlaybackStateMachine(LocalPlayerState initState = LocalPlayerState.Initializing)
    {
      _state = initState;
      OnStateChange(_state);
    }

    public override string ToString() => $"Playback state machine: {_state}";

    private void SetStateWithoutLock(LocalPlayerState state)
    {
      PreviousState = _state;
      _state = state;
    }

    private bool SetStateWithLock(LocalPlayerState state)
    {
      lock(_lockState)
      {

        if(_state != state)
        {
          SetStateWithoutLock(state);
          return true;
        }
        return false;
      }
    }
    public void SetState(LocalPlayerState state)
    {
      if( SetStateWithLock( state ) )
      {
        OnStateChange(state);
      }
    }
    
    public LocalPlayerState GetState()
    {
      return _state;
    }
    // public property
    public LocalPlayerState State { get => GetState(); set => SetState(value); }
    public LocalPlayerState PreviousState { get; private set; }

    public event EventHandler<StateChangedEventArgs> StateChanged;
    
    /// <summary>
    /// Raised after the lock has been released, so handlers run without holding _lockState.
    /// </summary>
    private void OnStateChange(LocalPlayerState state)
    {
      Log.LogInformation(ToString());
      StateChanged?.Invoke(this, new StateChangedEventArgs(state));
    }
    
    public bool TryStartPlayer() => TryIt(LocalPlayerState.Ready, LocalPlayerState.StartingPlayer, "START");
    public bool TryStopPlayer() => TryIt(LocalPlayerState.CanStopPlayer, LocalPlayerState.StoppingPlayer, "STOP");
    public bool TryPausePlayer() => TryIt(LocalPlayerState.Playing, LocalPlayerState.PausingPlayer, "PAUSE");
    public bool TryResumePlayer() => TryIt(LocalPlayerState.Paused, LocalPlayerState.ResumingPlayer, "RESUME");
    /// <summary>
    /// Moves to the same StartingPlayer target as TryStartPlayer but accepts any state in the
    /// CanChangePosition mask, and logs the same START text when refused.
    /// </summary>
    public bool TryChangePosition() => TryIt(LocalPlayerState.CanChangePosition, LocalPlayerState.StartingPlayer, "START");
    public bool TryChangeFiles() => TryIt(LocalPlayerState.CanChangePosition, LocalPlayerState.ChangingFiles, "CHANGE FILES");

    /// <summary>
    /// Unlike SetState, a successful transition here always notifies, even when newState equals the
    /// current state.
    /// </summary>
    private bool TryIt(LocalPlayerState oldState, LocalPlayerState newState, string text)
    {
      if(TryIt(oldState, newState))
      {
        OnStateChange(newState);
        return true;
      }
      StateWarning(text);
      return false;
    }

    private bool TryIt(LocalPlayerState oldState, LocalPlayerState newState)
    {
      // Bitwise test: oldState acts as a mask, so a combined value such as CanChangePosition
      // passes if any of its flags is set in the current state, and a mask of 0 never passes.
      bool IsState(LocalPlayerState testState)
      => (_state & testState) != 0;
      

      lock(_lockState)
      {
        if(IsState(oldState))
        {
          SetStateWithoutLock(newState);
          return true;
        }
        return false;
      }
    }
    private void StateWarning(string text) => Log.LogWarning($"Attempt to {text} when player was in state: {State}");

    private static Microsoft.Extensions.Logging.ILogger Log { get; } = LogManager.GetCurrentClassLogger();
  }
}
