/*
 * Sends frames over WebRTC. The constructor creates an MWebRTCClass in sender mode, StartAsync
 * logs in to the signaling server at the given path, and StopAsync logs out. ProcessFrame pushes
 * each frame into the WebRTC object. Login and logout failures are logged rather than thrown, and
 * Dispose releases the COM object and clears the field.
 */
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;
using MFORMATSLib;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Runtime.InteropServices;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class SinkStreamer : IStartable, IFrameSinkable, IFilterSinkConnectable, IFilterFindable, IDisposable
    {
        private string _name;
        private MWebRTCClass _webRtc;
        private readonly string _streamPath;
        /// <summary>
        /// Filled with the identifier that Login writes to its out parameter.
        /// </summary>
        private string _strId;
        private bool _isDisposed = false;

        public static SinkStreamer Create(string name, string serverPath)
        {
            return new SinkStreamer(name, serverPath);
        }

        private ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        private SinkStreamer(string name, string serverPath)
        {
            _name = name;
            _streamPath = serverPath;
            _webRtc = new MWebRTCClass();
            _webRtc.PropsSet("mode", "sender");
            this.ConfigureWebRtc();
        }

        private void ConfigureWebRtc()
        {
        }

        bool IFilterSinkConnectable.ConnectTo(IFilterConnectable source)
        {
            return source.AddSink((IFrameSinkable)this);
        }

        bool IFilterFindable.IsThisYou(string id)
        {
            return id.Equals(_name);
        }

        public void StartAsync()
        {
            try
            {
                // The null-conditional skips login after Dispose has cleared _webRtc.
                _webRtc?.Login(_streamPath, "", out _strId);
            }
            catch (Exception e)
            {
                Log.LogError(_name + ": Cannot login to signaling server" + Environment.NewLine + e);
            }
        }

        public void StopAsync()
        {
            try
            {
                _webRtc?.Logout();
            }
            catch (Exception e)
            {
                Log.LogError(_name + ": Error occured during logout" + Environment.NewLine + e);
            }
        }

        public void ProcessFrame(ICoreFrame frame)
        {
            frame.PushTo(_webRtc, false);
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;

            _isDisposed = true;

            // Releasing the COM reference frees the native object now instead of at garbage
            // collection, and the _isDisposed check keeps it from being released twice.
            if (Marshal.IsComObject(_webRtc)) Marshal.ReleaseComObject(_webRtc);
            _webRtc = null;
        }
    }
}
