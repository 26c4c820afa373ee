/*
 * Owns an MFLiveClass and sets its properties by name. Most setters map a typed value to a
 * property string, such as "true"/"false", "show"/"hide" or an integer's ToString. Device and
 * format selection is delegated to MFUtils and logged. Either constructor makes this wrapper the
 * owner, including of a live object passed in, and Dispose closes and releases it.
 */
using System;
using System.Runtime.InteropServices;
using EVTEVO.StreamingAPI.Logging;
using Microsoft.Extensions.Logging;
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class JWrapLive : IDisposable
    {
        private bool _isDisposed;

        public MFLiveClass Live { get; }

        private ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        public JWrapLive()
        {
            Live = new MFLiveClass();
        }

        public JWrapLive(MFLiveClass live)
        {
            Live = live;
        }

        public void SetName(string name)
        {
            Live.PropsSet("object_name", name);
        }

        public void SetExternalProcess(bool value)
        {
            Live.PropsSet("external_process", value ? "true" : "false");
        }

        public void SetAudioChannels(string value)
        {
            Live.PropsSet("audio_channels", value);
        }

        public void SetWasapiBuffer(int value)
        {
            // The buffer size is passed in milliseconds, as the property name's msec suffix
            // indicates.
            Live.PropsSet("ext_audio.wasapi_buffer_msec", value.ToString());
        }

        public void SetCaptureAudio(string devicename)
        {
            Live.PropsSet("capture.audio_device", devicename);
        }

        public void SetCaptureExternalProcess(bool value)
        {
            Live.PropsSet("capture.external_process", value ? "true" : "false");
        }

        public void SetCaptureMinDelay(bool value)
        {
            Live.PropsSet("capture.min_delay", value ? "true" : "false");
        }

        public void SetCaptureHighlightMouse(bool value)
        {
            // Maps true to "show" and false to "hide".
            Live.PropsSet("capture.highlight_mouse", value ? "show" : "hide");
        }
        public void SetCaptureFrameSize(string size)
        {
            Live.PropsSet("capture.frame_size", size);
        }

        public void SetCaptureFrameRate(int rate)
        {
            Live.PropsSet("capture.fps_limit", rate.ToString());
        }
        public void SetVideoDevice(string name)
        {
            Log.LogInformation("Video device: " + name);
            MFUtils.SetVideoDevice(Live, name);
        }

        /// <summary>
        /// One overload picks the format from a properties object and the other from a format name
        /// string; both go to MFUtils.SetCameraFormat.
        /// </summary>
        public void SetVideoFormat(SourceVideoProperties format)
        {
            Log.LogInformation($"Video format (by properties): {format}");
            MFUtils.SetCameraFormat(Live, format);
        }
        public void SetVideoFormat(string format)
        {
            Log.LogInformation($"Video format (by name): " + format);
            MFUtils.SetCameraFormat(Live, format);
        }

        public void SetInternalAudioDeviceToNone()
        {
            MFUtils.SetInternalAudioToNone(Live);
        }

        public void SetExternalAudioDevice(string name)
        {
            Log.LogInformation("External audio: " + name);
            MFUtils.SetDevice(Live, eMFDeviceType.eMFDT_ExtAudio, name);
        }

        public void AddAudioLoopback()
        {
            Log.LogInformation("Adding audio loopback");
            MFUtils.AddAudioLoopback(Live);
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            // Closes the live object before releasing its COM reference. Live is not cleared, so
            // it remains reachable after Dispose.
            Live.MFClose();

            if (Marshal.IsComObject(Live)) Marshal.ReleaseComObject(Live);
        }

        private void ThrowIfDisposed()
        {
            if (_isDisposed)
                throw new ObjectDisposedException(nameof(JWrapLive));
        }
    }
}
