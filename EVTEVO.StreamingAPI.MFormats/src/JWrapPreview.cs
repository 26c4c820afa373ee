/*
 * Lists the names of audio output devices by reading the options of the preview object's
 * "audio_renderer" property by index. The preview object is created on first access. Disposing
 * closes it only if it was created, and repeat calls do nothing.
 */
namespace EVTEVO.StreamingAPI.MFormats
{
  using System;
  using System.Collections.Generic;

  internal class JWrapPreview : IDisposable
  {
    private MFORMATSLib.MFPreviewClass _mfPreview;
    private bool _isDisposed;

    protected MFORMATSLib.MFPreviewClass Preview
    {
      get { return _mfPreview ?? (_mfPreview = new MFORMATSLib.MFPreviewClass()); }
    }

    public List<string> GetSinkAudioDeviceNames()
    {
      int deviceCount = GetSinkAudioDeviceCount();
      var list = new List<string>(deviceCount);

      for (int i = 0; i < deviceCount; i++)
      {
        string name = GetSinkAudioDeviceNameByIndex(i);
        list.Add(name);
      }

      return list;
    }

    private int GetSinkAudioDeviceCount()
    {
      Preview.PropsOptionGetCount("audio_renderer", out var deviceCount);

      return deviceCount;
    }

    private string GetSinkAudioDeviceNameByIndex(int index)
    {
      Preview.PropsOptionGetByIndex(
        "audio_renderer", index, out var name, out var description);

      // The option description is read but discarded.
      return name;
    }

    public void Dispose()
    {
      if (_isDisposed)
      {
        return;
      }
      _isDisposed = true;

      _mfPreview?.MFClose();
      _mfPreview = null;
    }
  }
}
