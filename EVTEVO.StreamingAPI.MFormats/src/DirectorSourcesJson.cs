/*
 * Turns a JSON graph description into calls on an IBuildSources builder. A JSON string is
 * deserialized into JsonInputGraphRoot, and the configuration block is applied to the builder
 * first. Each entry in Inputs is then dispatched by its Class string to a method that reads that
 * entry's parameters and registers the input. The builder, fixed at construction, is the only
 * state, and all results live there rather than being returned.
 */
using System;
using EVTEVO.StreamingAPI.Graph;

namespace EVTEVO.StreamingAPI.MFormats
{
    class DirectorSourcesJson
    {
        private IBuildSources _builder;

        public DirectorSourcesJson(IBuildSources builder)
        {
            if (builder is null) throw new ArgumentNullException(nameof(builder));
            _builder = builder;
        }

        public void Build(string jsonInput)
        {
            // Configuration and Inputs must both be present in the JSON, because the overload
            // below dereferences them without checks.
            var root = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonInputGraphRoot>(jsonInput);
            Build(root);
        }

        public void Build(JsonInputGraphRoot graphRoot)
        {
            // Configuration reaches the builder before any input is added, so the loop count, path
            // and audio source are already set when inputs are registered.
            ProcessConfiguration(graphRoot.Configuration);
            BuildInputs(graphRoot.Inputs);
        }

        private void ProcessConfiguration(JsonInputConfiguration config)
        {
            _builder.SetTimedGraphLoop(config.TimedGraphLoopCount);
            _builder.SetInputPath(config.Path);
            _builder.SetAudioSource(config.Mic, config.NumberActiveChannels, config.UseLoopback);
        }

        private void BuildInputs(System.Collections.Generic.List<JsonInput> inputs)
        {
            // Inputs are built in list order, and an exception from one entry stops the loop with
            // the earlier entries already added to the builder.
            inputs.ForEach(x => { BuildInput(x); });
        }

        private void BuildInput(JsonInput input)
        {
            // Class is matched exactly and case-sensitively. "UrlReader" is recognized but throws
            // NotImplementedException, and any other unlisted value throws ArgumentException.
            switch (input.Class)
            {
                case "AVSource":
                    BuildInputAVSource(input);
                    break;
                case "Camera":
                    BuildInputCamera(input);
                    break;
                case "FileReader":
                    BuildInputFileReader(input);
                    break;
                case "WebRtc":
                    BuildInputWebRtc(input);
                    break;
                case "UrlReader":
                    throw new NotImplementedException($"Unsupported input type: {input.Class}");
                default:
                    throw new ArgumentException($"Unrecognized input type: {input.Class}");
            }
        }

        private void BuildInputAVSource(JsonInput json)
        {
            // The label given to ValidateParameters names this build step. The video device gets
            // its format and scaled resolution before the builder receives it.
            var p = new ValidateParameters("BuildAVSource", json.Parameters);

            var video = SourceVideoDevice.Create(p.VideoDevice());
            video.SetFormat(p.VideoFormat());
            video.ScaledResolution = p.ScaledResolution();

            var audio = SourceAudioDevice.Create(p.AudioDevice("<None>"));

            _builder.AddAVSource(json.Name, video, audio, p.NumberActiveChannels(0), p.UseLooopback(false));
        }

        private void BuildInputCamera(JsonInput json)
        {
            var p = new ValidateParameters("BuildInputCamera", json.Parameters);

            // An undefined (native) resolution hands the name and format straight to the builder;
            // any other resolution builds a scaled device first.
            if (p.ScaledResolution() == VideoResolution.Undefined)
            {
                _builder.AddInputCamera(json.Name, p.DeviceName(), p.Format());
            }
            else
            {
                // Same steps as the AV source video: create the device by name, apply the format,
                // set the scaled resolution, then hand over the device object instead of name and
                // format.
                var dev = SourceVideoDevice.Create(p.DeviceName());
                dev.SetFormat(p.Format());
                dev.ScaledResolution = p.ScaledResolution();

                _builder.AddInputCamera(json.Name, dev);
            }
        }
        private void BuildInputFileReader(JsonInput json)
        {
            var map = new DictionaryHelper(json.Parameters);
            _builder.AddInputFileReader(json.Name, map.GetString("Filename", ""), map.GetMix("Mix", AudioChannelsMix.StereoOnly), map.GetBool("FastTranscode", false));
        }

        private void BuildInputWebRtc(JsonInput json)
        {
            var p = new ValidateParameters("BuildInputWebRtc", json.Parameters);
            _builder.AddInputWebRtc(json.Name, p.SignalingServer(), p.RoomNumber(), p.StreamerNumber());
        }
    }
}
