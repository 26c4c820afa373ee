using System;
namespace EVTEVO.PlaybackSystem.StreamingAPI
{
  /// <summary>
  /// Holds the setter of the current graph; PlayerGlobalVolume.Level.cs keeps the level and replays it
  /// into each new graph.
  /// </summary>
  partial class PlayerGlobalVolume
  {
    private Action<int> FnSetVolume { get; set; }

    public PlayerGlobalVolume() { FnSetVolume = NullSetVolume; }

    void NullSetVolume(int level) { }

    public void GraphDisposed() => FnSetVolume = NullSetVolume; 

  }
}
