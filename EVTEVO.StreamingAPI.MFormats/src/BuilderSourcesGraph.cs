/*
 * Collects the frame sources for one graph. A director calls the IBuildSources methods, and each
 * Add method wraps a camera, combined device, file or WebRTC stream in an IFrameSource and appends
 * it to VideoSources. SetAudioSource keeps a single separate audio source. The GlobalConfiguration
 * passed in is the same object the channel builder and graph manager receive in Configuration, so
 * SetTimedGraphLoop changes a value they all see. SetInputPath has to run before
 * AddInputFileReader, because the file name is resolved against the stored path.
 */
using System.Collections.Generic;
using EVTEVO.StreamingAPI.Graph;
using Microsoft.Extensions.Logging;

namespace EVTEVO.StreamingAPI.MFormats
{
    using ILogger = Microsoft.Extensions.Logging.ILogger;

    internal class BuilderSourcesGraph : IBuildSources
    {
        private GlobalConfiguration GlobalConfig { get;  }
        /// <summary>
        /// Fetched once, when the builder is constructed.
        /// </summary>
        private ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        public BuilderSourcesGraph(GlobalConfiguration globalconfig)
        {
            GlobalConfig = globalconfig;
        }

        /// <summary>
        /// Entries appear in the order of the Add calls. Combined audio-video sources land here
        /// too, not in AudioSource.
        /// </summary>
        public List<IFrameSource> VideoSources { get; } = new List<IFrameSource>();

        /// <summary>
        /// Stays null until SetAudioSource gets a non-empty device name. A later call replaces the
        /// earlier source.
        /// </summary>
        public IFrameSource AudioSource { get; private set; }

        public void SetTimedGraphLoop(int frameCount)
        {
            GlobalConfig.TimeGraphLoopFrameCount = frameCount;
        }

        public void SetInputPath(string path)
        {
            Log.LogInformation($"Set input path: {path}");
            _inputPath = path;
        }

        public void AddAVSource(string name,
            ISourceVideoDevice videoDevice, ISourceAudioDevice audioDevice, int numberActiveChannels, bool useLoopback)
        {
            Log.LogInformation($"Add AVSource:\n" +
                               $"\t     Video Device: {videoDevice.Name}\n" +
                               $"\t     Video Format: {videoDevice.CurrentFormat}\n" +
                               $"\tScaled Resolution: {videoDevice.ScaledResolution}\n" +
                               $"\t     Audio Device: {audioDevice.Name}\n" +
                               $"\t  Active Channels: {numberActiveChannels}\n" +
                               $"\t     Use Loopback: {useLoopback}\n");
            // The casts throw InvalidCastException for ISourceAudioDevice or ISourceVideoDevice
            // implementations other than SourceAudioDevice and SourceVideoDevice.
            var frameSource = new InputAVCombined(name, GlobalConfig,
                (SourceAudioDevice)audioDevice, (SourceVideoDevice)videoDevice, numberActiveChannels, useLoopback);
            VideoSources.Add(frameSource);
        }

        public void SetAudioSource(string audioSource, int numberActiveChannels, bool useLoopback)
        {
            Log.LogInformation($"Setting audio source:\n" +
                               $"\t   Audio Device: {audioSource}\n" +
                               $"\tActive Channels: {numberActiveChannels}\n" +
                               $"\t   Use Loopback: {useLoopback}");

            // A null or empty name is logged and otherwise ignored, so any earlier AudioSource
            // stays in place.
            if (!string.IsNullOrEmpty(audioSource))
            {
                var device = SourceAudioDevice.Create(audioSource);
                AudioSource = InputAudio.Create(device, numberActiveChannels, useLoopback);
            }
        }

        public void SetAudioSource(ISourceAudioDevice device, int numberActiveChannels, bool useLoopback)
        {
            // Only the passed device's name is used; the string overload builds the source from
            // that name.
            SetAudioSource(device.Name, numberActiveChannels, useLoopback);
        }

        public void AddInputCamera(string name, string deviceName, string format)
        {
            Log.LogInformation($"Add input camera:\n" +
                               $"\t      name: {name}\n" +
                               $"\tdeviceName: {deviceName}\n" +
                               $"\t    format: {format}\n");

            // The format is applied to the newly created device before the camera wraps it.
            var device = SourceVideoDevice.Create(deviceName);
            device.SetFormat(format);
            var cam = new InputCamera(name, GlobalConfig, device);
            VideoSources.Add(cam);
        }

        public void AddInputCamera(string name, ISourceVideoDevice device)
        {
            Log.LogInformation($"Add input camera:\n" +
                               $"\t      name: {name}\n" +
                               $"\t         Device name: {device.Name}\n" +
                               $"\t       Device format: {device.CurrentFormat}\n" +
                               $"\t   Scaled resolution: {device.ScaledResolution}\n");
            // Unlike the string overload, this uses the device as given, with whatever format it
            // already has. The cast requires a SourceVideoDevice.
            var cam = new InputCamera(name, GlobalConfig, (SourceVideoDevice)device);
            VideoSources.Add(cam);
        }

        public void AddInputFileReader(string name, string fileName, AudioChannelsMix mix, bool fastTranscode)
        {
            Log.LogInformation($"Add input file reader:\n" +
                               $"\t         name: {name}\n" +
                               $"\t     fileName: {fileName}\n" +
                               $"\t{nameof(fastTranscode)}: {fastTranscode}\n");

            // Relies on SetInputPath having run first; otherwise _inputPath is still null here.
            var path = Util.Filename(_inputPath, fileName);
            var mp4 = InputFileReader.Create(name, path, mix, fastTranscode);
            VideoSources.Add(mp4);
        }

        public void AddInputWebRtc(string name, string signalingServer, int roomNumber, int streamerNumber)
        {
            Log.LogInformation($"Add input web rtc:\n" +
                               $"\t           name: {name}\n" +
                               $"\tsignalingServer: {signalingServer}\n" +
                               $"\t     {nameof(roomNumber)}: {roomNumber}\n" +
                               $"\r {nameof(streamerNumber)}: {streamerNumber}\n");

            var webRtc = InputWebRtc.Create(name, signalingServer, roomNumber, streamerNumber);
            VideoSources.Add(webRtc);
        }

        /// <summary>
        /// Written only by SetInputPath and read only by AddInputFileReader.
        /// </summary>
        private string _inputPath;
    }
}
