namespace EVTEVO.StreamingAPI.MFormats
{
  using System;
  using System.Globalization;

  /// <summary>
  /// Builds the comma-separated per-channel "audio_gain" string in dB; channels never set stay 0,
  /// meaning no change.
  /// </summary>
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

    public string SetGain(int channel, int volume)
    {
      int Boxin(int v)
      {
        // Volume is clamped to 1..100 so the log never sees zero. Example: 50 gives
        // 20*log10(0.5) = -6.02; 1 gives -40.
        v = v < 1 ? 1 : v;
        v = v > 100 ? 100 : v;
        return v;
      }

      double ToAttenuation(int v)
      {
        double d = v / 100d;
        return 20d * Math.Log10(d);
      }

      // Out-of-range channels are ignored, but the current string is still returned.
      if (channel >= 0 && channel < _numberOfChannels)
      {
        ChannelGains[channel] = ToAttenuation(Boxin(volume));
      }

      return ToString();
    }
  }
}
