/*
 * Keeps one decibel gain per channel, all 0 at first, and renders them as a comma-separated list
 * in invariant culture, so decimals always use a dot. For example, three channels with channel 1
 * set to volume 10 give "0,-20,0".
 */
namespace EVTEVO.StreamingAPI.MFormats
{
  using System;
  using System.Globalization;

  internal class PropertyAudioGain
  {
    private readonly int _numberOfChannels;

    private double[] ChannelGains { get; }

    public PropertyAudioGain(int numberOfChannels)
    {
      _numberOfChannels = numberOfChannels;
      ChannelGains = new double[numberOfChannels];
    }

    public override string ToString()
    {
      string gain = string.Empty;

      for (int i = 0; i < _numberOfChannels; i++)
      {
        if (i == 0)
        {
          gain += ChannelGains[i].ToString(CultureInfo.InvariantCulture);
          continue;
        }
        gain += "," + ChannelGains[i].ToString(CultureInfo.InvariantCulture);
      }

      return gain;
    }

    /// <summary>
    /// Out-of-range channels are ignored, but the current list is still returned.
    /// </summary>
    public string SetGain(int channel, int volume)
    {
      if (channel >= 0 && channel < _numberOfChannels)
      {
        // The same decibels as the global volume: clamped to 1..100, then 20*log10(v/100).
        ChannelGains[channel] = Util.VolumeToDb(volume);
      }

      return ToString();
    }
  }
}
