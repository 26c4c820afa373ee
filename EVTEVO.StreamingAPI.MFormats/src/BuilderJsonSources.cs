/*
 * Records input sources and input-side settings as a JSON-serializable description, implementing
 * IBuildSources. Each Add* call appends one input entry with a class string, its name and string
 * parameters. Set* calls write single values into the shared configuration, where a later call
 * replaces an earlier one. Callers read the live root through Result or as JSON through ToString.
 */
using EVTEVO.StreamingAPI.Graph;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class BuilderJsonSources : IBuildSources
    {
        /// <summary>
        /// Built once with an empty input list and configuration; every method mutates this same
        /// object, and Result hands it out without copying.
        /// </summary>
        private JsonInputGraphRoot Root { get; }

        public BuilderJsonSources(string name, string description)
        {
            Root = new JsonInputGraphRoot
            {
                Name = name,
                Description = description,
                Configuration = new JsonInputConfiguration(),
                Inputs = new List<JsonInput>()
            };
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(Root);
        }

        public JsonInputGraphRoot Result => Root;

        /// <summary>
        /// Stores the count in the configuration; a repeated call keeps only the last value.
        /// </summary>
        public void SetTimedGraphLoop(int frameCount)
        {
            Root.Configuration.TimedGraphLoopCount = frameCount;
        }

        public void SetInputPath(string path)
        {
            Root.Configuration.Path = path;
        }

        /// <summary>
        /// Device objects are reduced to their names and formats as text; a null CurrentFormat
        /// becomes an empty string, while a null device throws NullReferenceException.
        /// </summary>
        public void AddAVSource(string name, ISourceVideoDevice videoDevice, ISourceAudioDevice audioDevice, int numberActiveChannels, bool useLoopback)
        {
            JsonInput source = NewSource("AVSource", name);
            source.Parameters.Add("VideoDevice", videoDevice.Name);
            source.Parameters.Add("VideoFormat", videoDevice.CurrentFormat?.ToString() ?? "");
            source.Parameters.Add("ScaledResolution", videoDevice.ScaledResolution.ToString());
            source.Parameters.Add("AudioDevice", audioDevice.Name);
            source.Parameters.Add("ActiveChannels", numberActiveChannels.ToString());
            source.Parameters.Add("UseLoopback", useLoopback.ToString());

            Root.Inputs.Add(source);
        }

        /// <summary>
        /// The audio source lives in the configuration rather than in Inputs, so only one can be
        /// set and the last call wins.
        /// </summary>
        public void SetAudioSource(string audioSource, int numberActiveChannels, bool useLoopback)
        {
            Root.Configuration.Mic = audioSource;
            Root.Configuration.NumberActiveChannels = numberActiveChannels;
            Root.Configuration.UseLoopback = useLoopback;
        }

        /// <summary>
        /// Passes only the device's name on; the device object itself is not kept.
        /// </summary>
        public void SetAudioSource(ISourceAudioDevice device, int numberActiveChannels, bool useLoopback)
        {
            SetAudioSource(device.Name, numberActiveChannels, useLoopback);
        }

        /// <summary>
        /// Unlike the device overload, this one stores the format text as given and adds no
        /// ScaledResolution key.
        /// </summary>
        public void AddInputCamera(string name, string deviceName, string format)
        {
            JsonInput source = NewSource("Camera", name);
            source.Parameters.Add("DeviceName", deviceName);
            source.Parameters.Add("Format", format);
            Root.Inputs.Add(source);
        }

        public void AddInputCamera(string name, ISourceVideoDevice device)
        {
            JsonInput source = NewSource("Camera", name);
            source.Parameters.Add("DeviceName", device.Name);
            source.Parameters.Add("Format", device.CurrentFormat?.ToString() ?? "");
            source.Parameters.Add("ScaledResolution", device.ScaledResolution.ToString());
            Root.Inputs.Add(source);
        }

        public void AddInputFileReader(string name, string fileName, AudioChannelsMix mix, bool fastTranscode)
        {
            JsonInput source = NewSource("FileReader", name);
            source.Parameters.Add("Filename", fileName);
            // The enum is stored by its member name through ToString.
            source.Parameters.Add("Mix", mix.ToString());
            source.Parameters.Add("FastTranscode", fastTranscode.ToString());
            Root.Inputs.Add(source);
        }

        public void AddInputWebRtc(string name, string signalingServer, int roomNumber, int streamerNumber)
        {
            JsonInput source = NewSource("WebRtc", name);
            source.Parameters.Add("SignalingServer", signalingServer);
            source.Parameters.Add("RoomNumber", roomNumber.ToString());
            source.Parameters.Add("StreamerNumber", streamerNumber.ToString());
            Root.Inputs.Add(source);
        }

        private JsonInput NewSource(string classname, string name)
        {
            return new JsonInput
            {
                Class = classname,
                Name = name,
                Parameters = new Dictionary<string, string>()
            };
        }
    }
}
