/*
 * Presents a single MFLiveClass capture object as an audio frame source. Each PullFrame wraps that
 * live object in a new CoreMFormatsFrame, and SetAudioDevice does nothing. Dispose closes and
 * releases the COM object once and sets Live to null, so frames pulled afterwards would wrap null.
 */
using System.Runtime.InteropServices;
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats.Core
{
    /// <summary>
    /// Capture and mix video and audio sources with the MFormats MFLive class
    /// </summary>
    internal class CoreMFormatsMixer : ICoreAudioSource
    {
        private bool _isDisposed;
        private MFLiveClass Live { get; set; } = new MFLiveClass();
        public void SetAudioDevice(string devicename, string format)
        {
        }
        public ICoreFrame PullFrame()
        {
            return new CoreMFormatsFrame(Live);
        }
        public void Dispose()
        {
            if (_isDisposed) { return; }
            _isDisposed = true;
            Live.MFClose();
            if (Marshal.IsComObject(Live)) Marshal.ReleaseComObject(Live);
            Live = null;
        }
    }
}
