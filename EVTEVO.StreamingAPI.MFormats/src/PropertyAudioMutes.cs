/*
 * Builds a channel-mapping string from per-channel mute flags and a mix mode. Entries are
 * comma-separated; each is a channel index, indices joined by "+", or -1 when nothing is left. An
 * inserted stereo pair takes indices 0 and 1, so discrete channels shift by 2. Each SetMute call
 * updates one flag and returns the rebuilt string.
 */
namespace EVTEVO.StreamingAPI.MFormats
{
  using Graph;

  internal class PropertyAudioMutes
  {
    private readonly int _numberOfChannels;
    private readonly bool _isStereoTrackInserted;
    private readonly AudioChannelsMix _mix;

    private const string ChannelDelimiter = ",";
    private const string ChannelAdjoin = "+";
    private const int ChannelMute = -1;

    private bool[] ChannelMutes { get; }

    public PropertyAudioMutes(int numberOfChannels, bool isStereoTrackInserted, AudioChannelsMix mix)
    {
      _numberOfChannels = numberOfChannels;
      _isStereoTrackInserted = isStereoTrackInserted;
      _mix = mix;
      ChannelMutes = new bool[numberOfChannels];
    }

    public override string ToString()
    {
      // With an inserted stereo pair, StereoOnly ignores mutes and outputs that pair; any other
      // mode falls back to discrete.
      if (_mix == AudioChannelsMix.StereoOnly && _isStereoTrackInserted)
      {
        return OutputStereoTracksOnly();
      }

      if (_mix == AudioChannelsMix.StereoOnly)
      {
        return DownmixToStereo();
      }

      if (_mix == AudioChannelsMix.DiscreteOnly)
      {
        return DiscreteChannels();
      }

      if (_mix == AudioChannelsMix.StereoPlusDiscrete)
      {
        return StereoPlusDiscrete();
      }

      return DiscreteChannels();
    }

    private string OutputStereoTracksOnly()
    {
      return "0" + ChannelDelimiter + "1";
    }

    private string DownmixToStereo()
    {
      return StereoChannel(0) + ChannelDelimiter + StereoChannel(1);
    }

    /// <summary>
    /// Joins the unmuted channels of one parity from startChannel. With 6 channels and channel 2
    /// muted, left is "0+4" and right is "1+3+5"; an all-muted side gives "-1".
    /// </summary>
    private string StereoChannel(int startChannel)
    {
      string stereoChannel = "";
      bool isFirst = true;

      for (int channel = startChannel; channel < _numberOfChannels; channel += 2)
      {
        if (!ChannelMutes[channel])
        {
          if (isFirst)
          {
            stereoChannel = channel.ToString();
            isFirst = false;
          }
          else
          {
            stereoChannel = stereoChannel + ChannelAdjoin + channel.ToString();
          }
        }
      }

      if (string.IsNullOrEmpty(stereoChannel))
      {
        stereoChannel = ChannelMute.ToString();
      }

      return stereoChannel;
    }

    private string DiscreteChannels()
    {
      string channels = "";

      for (int i = 0; i < _numberOfChannels; i++)
      {
        // Example: 3 channels, channel 1 muted and a stereo pair inserted give "2,-1,4".
        int index = ChannelMutes[i] ? ChannelMute : i + (_isStereoTrackInserted ? 2 : 0);

        if (i == 0)
        {
          channels += index.ToString();
        }
        else
        {
          channels = channels + ChannelDelimiter + index.ToString();
        }
      }

      return channels;
    }

    /// <summary>
    /// An inserted pair passes 0 and 1 ahead of the shifted discrete list; otherwise the downmix of
    /// unmuted channels comes first.
    /// </summary>
    private string StereoPlusDiscrete()
    {
      if (_isStereoTrackInserted)
      {
        return
          "0" + ChannelDelimiter +
          "1" + ChannelDelimiter +
          DiscreteChannels();
      }

      return
        DownmixToStereo() + ChannelDelimiter +
        DiscreteChannels();
    }

    public string SetMute(int channel, bool mute)
    {
      if (channel >= 0 && channel < _numberOfChannels)
      {
        ChannelMutes[channel] = mute;
      }

      return ToString();
    }
  }
}
