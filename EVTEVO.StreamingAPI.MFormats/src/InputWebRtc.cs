/*
 * Receives a WebRTC stream as a frame source. Create builds a signaling path from the server, the
 * room number and a random receiver number, plus a streamer ID from the streamer number.
 * StartAsync creates the client in receiver mode, logs in and connects to that streamer. GetFrame
 * pulls frames only while a client exists. StopAsync and Dispose log out and drop the client.
 */
using System;
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.Logging;
using EVTEVO.StreamingAPI.MFormats.Core;
using Microsoft.Extensions.Logging;
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class InputWebRtc : IFrameSource, IStartable, IDisposable
    {
        #region Private Variables (6)
        private string _url;
        private string _streamerId;
        private string _peerId;

        private EvtevoAudioFrameInfo _frameInfo;

        private MWebRTCClass _mfReader;
        private M_AV_PROPS _props;
        private bool _isDisposed;
        #endregion Private Variables

        public static InputWebRtc Create(string name, string signalingServer, int roomNumber, int streamerNumber)
        {
            int GenerateReceiverNumber()
            {
                // Each Create call draws a new receiver number from MFUtils.RandomNumber with
                // bounds 1 and 10000.
                return MFUtils.RandomNumber(1, 10000);
            }

            var receiverNumber = GenerateReceiverNumber();

            string CreateSignalingServerPath()
            {
                string room = "Room" + roomNumber;
                string receiver = "Receiver" + receiverNumber;

                // For server S, room 3 and receiver 42, this gives "S/Room3/Receiver42".
                return signalingServer + '/' + room + '/' + receiver;
            }

            string StreamerId()
            {
                return "Streamer" + streamerNumber;
            }

            return new InputWebRtc(name, CreateSignalingServerPath(), StreamerId());
        }

        private ILogger Log { get; } = LogManager.GetCurrentClassLogger();
        private InputWebRtc(string name, string url, string streamerId)
        {
            Name = name;
            _url = url;
            _streamerId = streamerId;

            _frameInfo = new EvtevoAudioFrameInfo(_props.vidProps.dblRate);
        }


        #region Public Methods (3)

        public void StartAsync()
        {
            // A new client is made on every start, so a stop followed by a start logs in again.
            _mfReader = new MWebRTCClass();
            _mfReader.PropsSet("mode", "receiver");
            _mfReader.PropsSet("remote.auth", "REMOTE_AUTH_PLACEHOLDER");
            // Login returns this receiver's peer ID, which is logged for tracing.
            _mfReader.Login(_url, "", out _peerId);
            _mfReader.ConnectToPeer(_streamerId);

            Log.LogInformation("WebRTC::StartAsync:\n\tPeer ID:     " + _peerId + "\n\tStreamer ID: " + _streamerId + "\n\tURL:         " + _url);
        }

        public void StopAsync()
        {
            _mfReader?.Logout();
            _mfReader = null;

            Log.LogInformation("WebRTC::StopAsync:\n\tPeer ID:     " + _peerId + "\n\tStreamer ID: " + _streamerId + "\n\tURL:         " + _url);
        }

        public string Name { get; private set; }

        public ICoreFrame GetFrame()
        {
            MFFrame frame = null;

            // Before StartAsync or after StopAsync the client is null, so frame stays null and a
            // null frame is wrapped.
            _mfReader?.SourceFrameGet(-1L, out frame, "");

            return new CoreMFormatsFrame(frame);
        }
        #endregion Public Methods

        #region IDispose Support & Helpers

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            _mfReader?.Logout();
            _mfReader = null;
        }
        #endregion IDispose Support & Helpers
    }
}
