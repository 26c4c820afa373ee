using System;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
  /// <summary>
  /// Remembers each channel's mute so a new graph can be brought up to date. Until a graph
  /// registers, settings are only cached.
  /// </summary>
  class PlayerChannelMutes
  {
    private Action<int, bool> FnSetMute { get; set; }
    private bool[] ChannelMutes { get; } = new bool[PlayerBridge.MAX_AUDIO_CHANNELS];

    public PlayerChannelMutes()
    {
      FnSetMute = NullSetMute;
      InitializeMutes(false);
    }

    /// <summary>
    /// Placeholder sink used while no graph is attached, so setting a mute never has to check for
    /// null.
    /// </summary>
    void NullSetMute(int channel, bool bMute) { }

    private void InitializeMutes(bool bMute)
    {
      for (int i = 0; i < PlayerBridge.MAX_AUDIO_CHANNELS; i++)
      {
        ChannelMutes[i] = bMute;
      }
    }
    // send down the cached mutes
    private void SendDownAll()
    {

      for (int i = 0; i < PlayerBridge.MAX_AUDIO_CHANNELS; i++)
        FnSetMute(i, ChannelMutes[i]);
    }

    public void GraphDisposed() => FnSetMute = NullSetMute;
    /// <summary>
    /// new graph is asking you to manage Mutes
    /// </summary>
    /// <param name="fnSetMute"></param>
    public void NewGraph(Action<int, bool> fnSetMute)
    {
      FnSetMute = fnSetMute;
      // Replays all 16 cached mutes into the new graph.
      SendDownAll(); // so we are up to date
    }
    /// <summary>
    /// client is asking you to set a mute
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="bMute"></param>
    public void SetMute(int channel, bool bMute)
    {
      if (0 <= channel && channel < PlayerBridge.MAX_AUDIO_CHANNELS)
      {
        ChannelMutes[channel] = bMute;  // cache it
        FnSetMute(channel, bMute);      // send it down
      }
    }
  }
}
