using System;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
  /// <summary>
  /// Channel volumes start at 100, clamped to 0 to 100, cached and replayed into each new graph.
  /// </summary>
  class PlayerChannelVolumes
  {
    private const int MIN_VOLUME = 0;
    private const int MAX_VOLUME = 100;

    private Action<int, int> FnSetVolume { get; set; }
    private int[] ChannelVolumes { get; } = new int[PlayerBridge.MAX_AUDIO_CHANNELS];

    public PlayerChannelVolumes()
    {
      FnSetVolume = NullSetVolume;
      InitializeVolumes(MAX_VOLUME);
    }
    // delegate 
    void NullSetVolume(int channel, int volume){ }

    private void InitializeVolumes(int volume)
    {
      for (int i = 0; i < PlayerBridge.MAX_AUDIO_CHANNELS; i++)
        ChannelVolumes[i] = volume;
    }

    private void SendDownAll()
    {
      for (int i = 0; i < PlayerBridge.MAX_AUDIO_CHANNELS; i++)
        FnSetVolume(i, ChannelVolumes[i]);
    }

    public void GraphDisposed() => FnSetVolume = NullSetVolume;
    
    /// <summary>
    /// Graph is telling you it is new and managed by you and they
    /// </summary>
    /// <param name="fnSetVolume"></param>
    public void NewGraph(Action<int, int> fnSetVolume)
    {
      FnSetVolume = fnSetVolume;
      SendDownAll(); // so we are up to date
    }
    /// <summary>
    /// Client is telling you to set a effective volume in a channel 
    /// on a live graph
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="volume"></param>
    public void SetVolume(int channel, int volume)
    {
      // Clamps the value, for example 150 becomes 100 and -5 becomes 0.
      int Boxin(int x)
      => x < MIN_VOLUME ? MIN_VOLUME : x > MAX_VOLUME ? MAX_VOLUME : x;

      if (0 <= channel && channel < PlayerBridge.MAX_AUDIO_CHANNELS)
      {
        ChannelVolumes[channel] = Boxin(volume);
        // Sends the clamped value and not the caller's raw value.
        FnSetVolume(channel, ChannelVolumes[channel]);
      }
    }
  }
}
