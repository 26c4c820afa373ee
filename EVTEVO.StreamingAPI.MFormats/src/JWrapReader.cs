/*
 * Wraps a media file reader: it sets reader properties as strings and derives audio channel counts
 * from file metadata. InitializeMetadata picks a parser by the genre tag. With "v2", it reads
 * semicolon-separated name:value pairs from the comment in a fixed order: downmix, mixer,
 * loopback. Any other or absent genre uses the version 1 rule, where a comment mentioning
 * StereoChannels means two downmix channels out of the source's total. Dispose closes the reader
 * and releases it when it is a COM object, including a reader passed in from outside.
 */
namespace EVTEVO.StreamingAPI.MFormats
{
  using System;
  using System.Linq;

  internal class JWrapReader : IDisposable
  {
    public MFORMATSLib.MFReaderClass Reader { get; }

    private bool _isDisposed;

    private const int MetadataDownmixChannelsIndex = 0;
    private const int MetadataMixerChannelsIndex = 1;
    private const int MetadataLoopbackChannelsIndex = 2;

    public JWrapReader()
    {
      Reader = new MFORMATSLib.MFReaderClass();
    }

    public JWrapReader(MFORMATSLib.MFReaderClass reader)
    {
      Reader = reader;
    }

    public JWrapReader(string filename)
    {
      Reader = new MFORMATSLib.MFReaderClass();
      Reader.ReaderOpen(filename, "");
    }

    public void SetMFCodecs(bool value)
    {
      // bool.ToString gives "True" or "False", and that text is what the property receives.
      Reader.PropsSet("experimental.mfcodecs", value.ToString());
    }

    public void SetExternalProcess(bool value)
    {
      Reader.PropsSet("external_process", value.ToString());
    }

    public void SetOutVideoPackets(int value)
    {
      Reader.PropsSet("experimental.out_video_packets", value.ToString());
    }

    public void SetOutAudioPackets(int value)
    {
      Reader.PropsSet("experimental.out_audio_packets", value.ToString());
    }

    public void SetAudioTrack(string value)
    {
      Reader.PropsSet("audio_track", value);
    }

    public void SetAudioChannels(string value)
    {
      Reader.PropsSet("audio_channels", value);
    }

    public void SetAudioGains(string value)
    {
      Reader.PropsSet("audio_gain", value);
    }

    public void ConfigureForTranswrapping()
    {
      SetMFCodecs(true);
      SetOutVideoPackets(2);
      SetOutAudioPackets(2);
      SetExternalProcess(false);
    }

    public void Dispose()
    {
      if (_isDisposed)
      {
        return;
      }
      _isDisposed = true;

      Reader.ReaderClose();
      if (System.Runtime.InteropServices.Marshal.IsComObject(Reader)) System.Runtime.InteropServices.Marshal.ReleaseComObject(Reader);
    }

    private void ThrowIfDisposed()
    {
      if (_isDisposed)
      {
        throw new ObjectDisposedException(nameof(JWrapReader));
      }
    }

    /// <summary>
    /// True only after metadata reported downmix channels, so it stays false until
    /// InitializeMetadata runs.
    /// </summary>
    public bool IsStereoChannelInserted => DownmixChannelCount > 0;

    public int DownmixChannelCount { get; private set; }
    public int MixerChannelCount { get; private set; }
    public int LoopbackChannelCount { get; private set; }

    public void InitializeMetadata()
    {
      Reader.PropsGet("info::metadata::genre", out var nameOfTypeOfMetadata);

      if (nameOfTypeOfMetadata == null)
      {
        ProcessMetatdataVersion1();
        return;
      }

      if (nameOfTypeOfMetadata == "v2")
      {
        ProcessMetatdataVersion2();
        return;
      }

      ProcessMetatdataVersion1();
    }

    private void ProcessMetatdataVersion1()
    {
      Reader.PropsGet("info::metadata::comment", out var comment);

      // Example: a comment containing "StereoChannels" on an 8-channel source gives 2 downmix and
      // 6 mixer channels; a null comment gives 0 and 8.
      bool hasExtremeVersion = comment?.Contains("StereoChannels") ?? false;
      DownmixChannelCount = hasExtremeVersion ? 2 : 0;
      MixerChannelCount = GetNumberOfChannels() - DownmixChannelCount;
      LoopbackChannelCount = 0;
    }

    private void ProcessMetatdataVersion2()
    {
      Reader.PropsGet("info::metadata::comment", out var comment);

      // With no comment the counts keep their previous values, which are zero on a fresh reader.
      if (comment != null)
      {
        var split = comment.Split(';').ToList();

        // Positions matter, not names: "a:2;b:6;c:2" gives 2, 6 and 2, and a missing position
        // yields 0.
        DownmixChannelCount = GetIntValue(split, MetadataDownmixChannelsIndex);
        MixerChannelCount = GetIntValue(split, MetadataMixerChannelsIndex);
        LoopbackChannelCount = GetIntValue(split, MetadataLoopbackChannelsIndex);
      }
    }

    private int GetIntValue(System.Collections.Generic.List<string> list, int index)
    {
      if (list.Count > index)
      {
        return GetIntValue(list[index]);
      }
      return 0;
    }

    /// <summary>
    /// The text before the colon is ignored; an entry with no colon or more than one, or a
    /// non-integer value, yields 0.
    /// </summary>
    private int GetIntValue(string pair)
    {
      var parts = pair.Split(':');

      if (parts.Length != 2)
      {
        return 0;
      }

      if (!int.TryParse(parts[1], out int value))
      {
        return 0;
      }

      return value;
    }

    private int GetNumberOfChannels()
    {
      var metadata = new MFORMATSLib.M_AV_PROPS();
      Reader.SourceAVPropsGet(ref metadata);

      return metadata.audProps.nChannels;
    }
  }
}
