/*
 * Lists video capture devices and the input formats of the selected one through the live source
 * from the base class, and selects a device by name. Device names are read one index at a time, so
 * a failure on one index is logged and skipped while the rest still appear. A failure while
 * listing formats is logged and yields an empty list, not a partial one.
 */
namespace EVTEVO.StreamingAPI.MFormats
{
  using System;
  using System.Collections.Generic;

  using Microsoft.Extensions.Logging;

  internal class JWrapLiveVideo : JWrapLiveBase, IJWrapLiveVideo
  {
    private Microsoft.Extensions.Logging.ILogger Log { get; } = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Stores the name before selecting, so it is set for the format-failure log even if selection
    /// throws on an unknown name; a null name selects the "&lt;None&gt;" entry.
    /// </summary>
    public void SetVideoDevice(string name)
    {
      Name = name;

      MFUtils.SetVideoDevice(this, name);
    }

    public List<string> GetSourceVideoDeviceNamesList()
    {
      int deviceCount = GetVideoDeviceCount();
      var list = new List<string>(deviceCount);

      for (int i = 0; i < deviceCount; i++)
      {
        try
        {
          string name = GetDeviceNameByIndex(i);
          list.Add(name);
        }
        catch (Exception e)
        {
          Log.LogInformation($"Exception occurred while attempting to retrieve name for video device {i}");
          Log.LogError(e.ToString());
        }
      }

      return list;
    }

    private int GetVideoDeviceCount()
    {
      Live.DeviceGetCount(MFORMATSLib.eMFDeviceType.eMFDT_Video, out var deviceCount);

      return deviceCount;
    }

    private string GetDeviceNameByIndex(int i)
    {
      Live.DeviceGetByIndex(MFORMATSLib.eMFDeviceType.eMFDT_Video, i, out var deviceName, out _);

      Log.LogInformation($"Video device: {i}, {deviceName}");

      return deviceName;
    }

    public List<Graph.ISourceVideoProperties> GetSourceVideoPropertiesList()
    {
      List<Graph.ISourceVideoProperties> list = null;

      try
      {
        list = InternalGetSourceVideoPropertiesList();
      }
      catch (Exception e)
      {
        Log.LogInformation($"Exception occurred while attempting to retrieve formats for video device {Name}");
        Log.LogError(e.ToString());
      }

      // The list is null only when the inner call threw, so callers always get a list.
      return list ?? new List<Graph.ISourceVideoProperties>();
    }

    private List<Graph.ISourceVideoProperties> InternalGetSourceVideoPropertiesList()
    {
      int formatCount = FormatVideoGetCount();
      var returnList = new List<Graph.ISourceVideoProperties>(formatCount);

      for (int i = 0; i < formatCount; i++)
      {
        var (mFormatName, formatProps) = FormatVideoGetByIndex(i);

        var properties = new SourceVideoProperties(mFormatName, formatProps);

        // Each format is logged only while the LogFormats setting is on.
        if (LocalRegistry.LogFormats)
        {
          Log.LogInformation($"{i}, {properties}");
        }

        returnList.Add(properties);
      }

      return returnList;
    }

    private int FormatVideoGetCount()
    {
      Live.FormatVideoGetCount(MFORMATSLib.eMFormatType.eMFT_Input, out var formatCount);
      return formatCount;
    }

    private (string mFormatName, MFORMATSLib.M_VID_PROPS mProps) FormatVideoGetByIndex(int i)
    {
      Live.FormatVideoGetByIndex(MFORMATSLib.eMFormatType.eMFT_Input, i, out var props, out var formatName);

      return (formatName, props);
    }
  }
}
