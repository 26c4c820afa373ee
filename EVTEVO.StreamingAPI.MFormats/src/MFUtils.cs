/*
 * Static helpers over the media library's live source, properties and frames: device selection by
 * name or index, input video format selection, property dumps and frame cloning. Name-based
 * selection walks the device list to turn the name into an index. It treats null as the "<None>"
 * entry and throws when the name is absent. The final DeviceSet call is serialized through a
 * shared lock. The logger is created on first use and cached, so if that happens before a factory
 * is set it stays a no-op logger.
 */
namespace EVTEVO.StreamingAPI.MFormats
{
  using System;
  using System.Text;

  using Microsoft.Extensions.Logging;

  internal class MFUtils
  {
    /// <summary>
    /// Guards DeviceSet; it is public, so other code locking on it also waits on device changes.
    /// </summary>
    public static object _lockObj = new object();
    private static readonly Random getrandom = new Random();
    public const MFORMATSLib.eMFDeviceType DEVICE_TYPE_AUDIO = MFORMATSLib.eMFDeviceType.eMFDT_ExtAudio;
    public const MFORMATSLib.eMFDeviceType DEVICE_TYPE_VIDEO = MFORMATSLib.eMFDeviceType.eMFDT_Video;

    private static ILogger _log;

    private static ILogger Log
    {
      get { return _log ?? (_log = LogManager.GetCurrentClassLogger()); }
    }

    /// <summary>
    /// Random is not thread-safe, so calls are serialized on the instance; max is exclusive, as in
    /// Random.Next.
    /// </summary>
    public static int RandomNumber(int min, int max)
    {
      lock (getrandom)
      {
        return getrandom.Next(min, max);
      }
    }

    /// <summary>
    /// Returns the first index whose name equals name ordinally and case-sensitively, or -1 for a
    /// null name or no match. A loop that ends without break leaves i equal to deviceCount.
    /// </summary>
    public static int GetIndexFromName(
      MFORMATSLib.MFLiveClass mLive, MFORMATSLib.eMFDeviceType deviceType, string name)
    {
      if (name == null)
      {
        return -1;
      }

      int i = 0;
      mLive.DeviceGetCount(deviceType, out var deviceCount);

      for (i = 0; i < deviceCount; i++)
      {
        mLive.DeviceGetByIndex(deviceType, i, out var deviceName, out _);

        if (name.Equals(deviceName))
        {
          break;
        }
      }

      if (i >= deviceCount)
      {
        return -1;
      }

      return i;
    }

    /// <summary>
    /// Applies the first input format for which IsMatch is true; if none matches, the format is
    /// left as it was and nothing is logged.
    /// </summary>
    public static void SetCameraFormat(MFORMATSLib.MFLiveClass mLive, SourceVideoProperties format)
    {
      mLive.FormatVideoGetCount(MFORMATSLib.eMFormatType.eMFT_Input, out var formatCount);
      for (int i = 0; i < formatCount; i++)
      {
        mLive.FormatVideoGetByIndex(MFORMATSLib.eMFormatType.eMFT_Input, i, out var props, out var formatName);

        if (format.IsMatch(ref props))
        {
          Log.LogInformation(
            $"Setting MFormats video format: {i}, {formatName}");

          mLive.FormatVideoSet(MFORMATSLib.eMFormatType.eMFT_Input, ref props);

          break;
        }
      }
    }

    /// <summary>
    /// Same scan, but it compares format ordinally with the display name SourceVideoProperties
    /// builds, so format must be non-null when any formats exist.
    /// </summary>
    public static void SetCameraFormat(MFORMATSLib.MFLiveClass mLive, string format)
    {
      mLive.FormatVideoGetCount(MFORMATSLib.eMFormatType.eMFT_Input, out var formatCount);
      for (int i = 0; i < formatCount; i++)
      {
        mLive.FormatVideoGetByIndex(MFORMATSLib.eMFormatType.eMFT_Input, i, out var props, out var formatName);
        var properties = new SourceVideoProperties(formatName, props);

        if (format.Equals(properties.Name))
        {
          Log.LogInformation(
            $"Setting MFormats video format: {i}, {formatName}");

          mLive.FormatVideoSet(MFORMATSLib.eMFormatType.eMFT_Input, ref props);
          break;
        }
      }
    }

    public static void SetVideoToNone(MFORMATSLib.MFLiveClass mLive)
    {
      SetDeviceToNone(mLive, MFORMATSLib.eMFDeviceType.eMFDT_Video);
    }

    public static void SetVideoDevice(MFORMATSLib.MFLiveClass mLive, string name)
    {
      SetDevice(mLive, MFORMATSLib.eMFDeviceType.eMFDT_Video, name);
    }

    /// <summary>
    /// Prefers the "&lt;None&gt;" audio entry, then "&lt;From Video&gt;", and throws when neither
    /// exists.
    /// </summary>
    public static void SetInternalAudioToNone(MFORMATSLib.MFLiveClass mLive)
    {
      int index = GetIndexFromName(
        mLive, MFORMATSLib.eMFDeviceType.eMFDT_Audio, "<None>");

      if (index < 0)
      {
        index = GetIndexFromName(
          mLive, MFORMATSLib.eMFDeviceType.eMFDT_Audio, "<From Video>");

        if (index < 0)
        {
          throw new Exception("Unexpected error: could not set internal audio device to none");
        }
      }

      SetDevice(mLive, MFORMATSLib.eMFDeviceType.eMFDT_Audio, index);
    }

    public static void AddAudioLoopback(MFORMATSLib.MFLiveClass mLive)
    {
      // Throws if no device of that type is named exactly "PC Sounds (Loopback)".
      SetDevice(mLive, MFORMATSLib.eMFDeviceType.eMFDT_ExtAudio_2, "PC Sounds (Loopback)");
    }

    public static void SetAudioToNone(MFORMATSLib.MFLiveClass mLive)
    {
      SetDeviceToNone(mLive, MFORMATSLib.eMFDeviceType.eMFDT_ExtAudio);
    }

    public static void SetAudioDevice(MFORMATSLib.MFLiveClass mLive, string name)
    {
      SetDevice(mLive, MFORMATSLib.eMFDeviceType.eMFDT_ExtAudio, name);
    }

    public static void SetAudioDevice(MFORMATSLib.MFLiveClass mLive, int index)
    {
      SetDevice(mLive, MFORMATSLib.eMFDeviceType.eMFDT_ExtAudio, index);
    }

    public static void SetDeviceToNone(MFORMATSLib.MFLiveClass mLive, MFORMATSLib.eMFDeviceType deviceType)
    {
      SetDevice(mLive, deviceType, "<None>");
    }

    public static void SetDevice(MFORMATSLib.MFLiveClass mLive, MFORMATSLib.eMFDeviceType deviceType, string name)
    {
      Log.LogInformation($"Setting device type {deviceType} to {name}");

      // A null name maps to "<None>" and recurses once with that non-null name, so it throws if
      // "<None>" is absent.
      if (name == null)
      {
        SetDeviceToNone(mLive, deviceType);
        return;
      }

      int index = GetIndexFromName(mLive, deviceType, name);

      if (index < 0)
      {
        throw new Exception("Unexpected error: no such source device: " + name);
      }

      SetDevice(mLive, deviceType, index);
    }

    public static void SetDevice(MFORMATSLib.MFLiveClass mLive, MFORMATSLib.eMFDeviceType deviceType, int index)
    {
      Log.LogInformation($"Setting device type {deviceType} to {index}");

      lock (_lockObj)
      {
        mLive.DeviceSet(deviceType, index, "");
      }
    }

    /// <summary>
    /// Lists every property under the empty root path, one tab-indented "name: value" line each
    /// after a header line.
    /// </summary>
    public static string PropertiesToString(MFORMATSLib.IMFProps props, string name)
    {
      var sb = new StringBuilder("Properties for: " + name + "\n");

      props.PropsGetCount("", out var count);
      for (int i = 0; i < count; i++)
      {
        props.PropsGetByIndex("", i, out var propsName, out var propsValue, out _);
        sb.Append("\t" + propsName + ": " + propsValue + "\n");
      }

      return sb.ToString();
    }

    public static MFORMATSLib.MFFrame DeepClone(MFORMATSLib.MFFrame frame)
    {
      frame.MFClone(out var deepCopy, MFORMATSLib.eMFrameClone.eMFC_Full, MFORMATSLib.eMFCC.eMFCC_Default);
      return deepCopy;
    }

    public static MFORMATSLib.MFFrame ShallowClone(MFORMATSLib.MFFrame frame)
    {
      frame.MFClone(out var shallowCopy, MFORMATSLib.eMFrameClone.eMFC_Reference, MFORMATSLib.eMFCC.eMFCC_Default);
      return shallowCopy;
    }

    /// <summary>
    /// Returns a new array of the same length; the array must be non-null, and each element is
    /// cloned through the single-frame overload.
    /// </summary>
    public static MFORMATSLib.MFFrame[] ShallowClone(MFORMATSLib.MFFrame[] frames)
    {
      var shallowCopies = new MFORMATSLib.MFFrame[frames.Length];

      for (int i = 0; i < frames.Length; i++)
      {
        shallowCopies[i] = ShallowClone(frames[i]);
      }

      return shallowCopies;
    }
  }
}
