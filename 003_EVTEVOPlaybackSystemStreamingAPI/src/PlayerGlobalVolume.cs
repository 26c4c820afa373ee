using System;
namespace EVTEVO.PlaybackSystem.StreamingAPI
{
  /// <summary>
  /// Unlike the channel stores, the global volume is not cached, so a new graph does not receive
  /// the last level.
  /// </summary>
  class PlayerGlobalVolume
  {
    private Action<int> FnSetVolume { get; set; }

    public PlayerGlobalVolume() { FnSetVolume = NullSetVolume; }

    void NullSetVolume(int level) { }

    public void GraphDisposed() => FnSetVolume = NullSetVolume; 
    /// <summary>
    /// kind of silly- they call for something and then provide it to fullfil our call
    /// if it is the current graph, it will do so via call to SetVolume within
    /// </summary>
    /// <param name="fnSetVolume"></param>
    public void NewGraph(Action<int> fnSetVolume) => FnSetVolume = fnSetVolume;

    private const int MIN_VOLUME = 0;
    private const int MAX_VOLUME = 100;

    public void SetVolume(int volume)
    {
      int IBox(int x)
      => x < MIN_VOLUME ? MIN_VOLUME : x > MAX_VOLUME ? MAX_VOLUME : x;

      // Clamps to 0 to 100, so 250 is sent as 100.
      FnSetVolume(IBox(volume));
    }

  }
}
