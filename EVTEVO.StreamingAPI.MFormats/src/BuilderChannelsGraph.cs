/*
 * Builds a live filter graph for the streaming pipeline from a series of builder calls,
 * implementing IBuildChannels. Each Add*Filter method logs its arguments, creates one filter
 * object through that filter's factory and appends it to Filters. ConnectFilters and AddChannel
 * then look filters up by name through FindFilter, so every filter must be added before anything
 * refers to it. SetOutputPath should come before the prefix-based file writer and the chunker,
 * because those capture the path when they are added. The filename-based file writer instead reads
 * the path each time it asks for a name.
 */
using EVTEVO.StreamingAPI.Graph;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class BuilderChannelsGraph : IBuildChannels
    {
        /// <summary>
        /// Holds every created filter in the order it was added, typed as object because the
        /// filters share no common base here; FindFilter searches this list by name.
        /// </summary>
        public List<object> Filters { get; } = new List<object>();
        /// <summary>
        /// Filters registered by AddChannel, in call order; only filters implementing
        /// IMultiFrameSinkable can get here.
        /// </summary>
        public List<IMultiFrameSinkable> Channels { get; } = new List<IMultiFrameSinkable>();
        private ILogger Log { get; } = LogManager.GetCurrentClassLogger();
        private GlobalConfiguration GlobalConfig { get; }

        /// <summary>
        /// Read in two ways: the filename-based file writer's delegate reads it on each call, while
        /// FilenameGenerator receives the value current at construction time, so later changes do
        /// not reach generators that already exist.
        /// </summary>
        private string _outputPath;

        /// <summary>
        /// One instance shared by every FilenameGenerator this builder creates, passed to them as
        /// its GetTimeStamp method group.
        /// </summary>
        private TimeStampGenerator Timestamp { get; } = new TimeStampGenerator();

        public BuilderChannelsGraph(GlobalConfiguration globalconfig)
        {
            GlobalConfig = globalconfig;
        }

        /// <summary>
        /// The path is stored without any check; a null or empty path makes the filename-based
        /// writer use its filename as given.
        /// </summary>
        public void SetOutputPath(string path)
        {
            Log.LogInformation("Set output path: " + path);
            _outputPath = path;
        }

        // FILTERS

        public void AddAudioOnlyFilter(string name)
        {
            Log.LogInformation("Add audio only filter:\n\tname: " + name);
            FilterAudioOnly f = FilterAudioOnly.Create(name);
            Filters.Add(f);
        }

        public void AddAudioMergeFilter(string name)
        {
            Log.LogInformation("Add audio merge filter:\n\tname: " + name);
            FilterAudioMerge f = FilterAudioMerge.Create(name);
            Filters.Add(f);
        }

        public void AddVideoSwitcherFilter(string name, int defaultIndex)
        {
            Log.LogInformation("Add video switcher filter:" +
                "\n\t        name: " + name +
                $"\n\t{nameof(defaultIndex)}: " + defaultIndex);
            FilterSwitchedOutput f = FilterSwitchedOutput.Create(name, defaultIndex);
            Filters.Add(f);
        }

        public void AddFrameMergeFilter(string name, int videoIndex, int audioIndex)
        {
            Log.LogInformation("Add frame merge filter:" +
                "\n\t      name: " + name +
                $"\n\t{nameof(videoIndex)}: " + videoIndex +
                $"\n\t{nameof(audioIndex)}: " + audioIndex);
            FilterFrameMerge f = FilterFrameMerge.Create(name, videoIndex, audioIndex);
            Filters.Add(f);
        }

        public void AddFrameTeeFilter(string name)
        {
            Log.LogInformation("Add frame tee filter:\n\tname: " + name);
            RecorderFrameTee f = RecorderFrameTee.Create(name);
            Filters.Add(f);
        }

        public void AddOverlayFilter(string name)
        {
            Log.LogInformation("Add overlay filter:\n\tname: " + name);
            FilterOverlay f = FilterOverlay.Create(name);
            Filters.Add(f);
        }

        public void AddPreviewWpfFilter(string name, bool enableAudio, string audioDevice, bool isMaster)
        {
            Log.LogInformation("Add WPF preview filter:" +
                "\n\t       name: " + name +
                $"\n\t{nameof(enableAudio)}: " + enableAudio +
                "\n\taudioDevice: " + audioDevice +
                $"\n\t   {nameof(isMaster)}: " + isMaster);
            SinkPreviewWpf f = SinkPreviewBuilder.BuildWpf(name, enableAudio, audioDevice, isMaster);
            Filters.Add(f);
        }

        public void AddPreviewHandleFilter(string name, bool enableAudio, string audioDevice, bool isMaster)
        {
            Log.LogInformation("Add handle preview filter:" +
                "\n\t       name: " + name +
                $"\n\t{nameof(enableAudio)}: " + enableAudio +
                "\n\taudioDevice: " + audioDevice +
                $"\n\t   {nameof(isMaster)}: " + isMaster);
            SinkPreviewHandle f = SinkPreviewBuilder.BuildHandle(name, enableAudio, audioDevice, isMaster);
            Filters.Add(f);
        }

        public void AddVirtualCameraFilter(string name, string sinkName, string virtualName)
        {
            Log.LogInformation("Add virtual camera filter:" +
                "\n\t       name: " + name +
                "\n\t   sinkName: " + sinkName +
                "\n\tvirtualName: " + virtualName);
            SinkVirtual f = SinkVirtual.Create(name, sinkName, virtualName);
            Filters.Add(f);
        }

        /// <summary>
        /// Chooses the writer type by whether a filename was given; the two branches take different
        /// argument sets.
        /// </summary>
        public void AddFileWriterFilter(string name, string filename, bool isPlayable, string encoding, bool fastTranscode, bool isMaster, bool insertDownmix)
        {
            Log.LogInformation("Add file writer filter:" +
                "\n\t         name: " + name +
                "\n\t     filename: " + filename +
                $"\n\t   {nameof(isPlayable)}: " + isPlayable +
                "\n\t     encoding: " + encoding +
                $"\n\t{nameof(fastTranscode)}: " + fastTranscode +
                $"\n\t     {nameof(isMaster)}: " + isMaster +
                $"\n\t{nameof(insertDownmix)}: " + insertDownmix);

            object f;
            // With no filename, a controllable writer is built; it receives neither a filename
            // source nor fastTranscode.
            if (string.IsNullOrEmpty(filename))
            {
                f = SinkFileWriterControllableBuilder.Build(name, GlobalConfig, isPlayable, encoding, isMaster, insertDownmix);
            }
            else
            {
                f = SinkFileWriterBuilder.Build(
                 name,
                GlobalConfig,
                () =>
                {
                    if (!string.IsNullOrEmpty(_outputPath))
                    {
                        return System.IO.Path.Combine(_outputPath, filename);
                    }
                    return filename;
                },
                isPlayable,
                encoding,
                fastTranscode,
                isMaster,
                insertDownmix);
            }

            Filters.Add(f);
        }

        /// <summary>
        /// Same writer builder as the filename overload, but each file name comes from a
        /// FilenameGenerator built from the output path, prefix, extension and the shared timestamp
        /// source.
        /// </summary>
        public void AddFileWriterFilter(string name, string prefix, string extension, bool isPlayable, string encoding, bool fastTranscode, bool isMaster, bool insertDownmix)
        {
            Log.LogInformation("Add file writer filter:" +
                "\n\t         name: " + name +
                "\n\t       prefix: " + prefix +
                "\n\t    extension: " + extension +
               $"\n\t   {nameof(isPlayable)}: " + isPlayable +
                "\n\t     encoding: " + encoding +
               $"\n\t{nameof(fastTranscode)}: " + fastTranscode +
               $"\n\t     {nameof(isMaster)}: " + isMaster +
               $"\n\t{nameof(insertDownmix)}: " + insertDownmix);

            // The generator takes _outputPath as it is now, so SetOutputPath must already have
            // been called for the path to apply.
            FilenameGenerator filenameGenerator = new FilenameGenerator(_outputPath, prefix, extension, Timestamp.GetTimeStamp);
            SinkFileWriter f = SinkFileWriterBuilder.Build(
                name,
                GlobalConfig,
                filenameGenerator.GenerateFilename,
                isPlayable,
                encoding,
                fastTranscode,
                isMaster,
                insertDownmix);

            Filters.Add(f);
        }

        public void AddFileChunkerFilter(string name, string prefix, string extension, int chunkTime, int chunkOverlap, string encoding, bool isMaster)
        {
            Log.LogInformation("Add file chunking filter:" +
                "\n\t        name: " + name +
                "\n\t      prefix: " + prefix +
                "\n\t   extension: " + extension +
               $"\n\t   {nameof(chunkTime)}: " + chunkTime +
               $"\n\t{nameof(chunkOverlap)}: " + chunkOverlap +
                "\n\t    encoding: " + encoding +
               $"\n\t    {nameof(isMaster)}: " + isMaster);

            // The chunker is handed GenerateIndexedFilename rather than GenerateFilename;
            // chunkTime and chunkOverlap are passed on unchecked.
            FilenameGenerator filenameGenerator = new FilenameGenerator(_outputPath, prefix, extension, Timestamp.GetTimeStamp);
            SinkFileChunker f = SinkFileChunker.Create(
                name,
                filenameGenerator.GenerateIndexedFilename,
                chunkTime,
                chunkOverlap,
                encoding,
                isMaster);

            Filters.Add(f);
        }

        public void AddWebStreamerFilter(string name, string signalingServer, int roomNumber, int streamerNumber)
        {
            Log.LogInformation("Add web streamer filter:" +
                "\n\t           name: " + name +
                "\n\tsignalingServer: " + signalingServer +
               $"\n\t     {nameof(roomNumber)}: " + roomNumber +
               $"\n\t {nameof(streamerNumber)}: " + streamerNumber);

            // Joins the parts into one path, e.g. server "srv", room 3, streamer 1 gives
            // "srv/Room3/Streamer1"; the server string is used as is, so a trailing slash would
            // double up.
            string CreateSignalingServerPath()
            {
                string roomSubPath = "Room" + roomNumber;
                string streamerSubPath = "Streamer" + streamerNumber;
                return signalingServer + "/" + roomSubPath + "/" + streamerSubPath;
            }

            SinkStreamer f = SinkStreamer.Create(name, CreateSignalingServerPath());
            Filters.Add(f);
        }

        public void AddSpeedControlFilter(string name)
        {
            Log.LogInformation("Add speed control filter:\n\tname: " + name);
            FilterSpeedControl f = FilterSpeedControl.Create(name);
            Filters.Add(f);
        }

        public void AddExperimental(string name)
        {
            Log.LogInformation("Add experimental filter:" +
                "\n\tname: " + name + "\n");
            FilterExperimental f = FilterExperimental.Create(name);
            Filters.Add(f);
        }

        // CONNECTIONS

        public void ConnectFilters(string source, string sink, bool isConcurrent)
        {
            Log.LogInformation("Connect filters:" +
                "\n\t      source: " + source +
                "\n\t        sink: " + sink +
               $"\n\t{nameof(isConcurrent)}: " + isConcurrent);
            // The flag only produces this warning; the connection below is made the same way
            // whether it is true or false.
            if (isConcurrent)
                Log.LogWarning($"Connecting {source} to {sink}: Concurrency is currently not supported");

            // FindFilter already throws for an unknown name; the casts add a second check, so a
            // filter that exists but lacks the needed interface fails with a message naming that
            // interface.
            IFilterConnectable f_source = FindFilter(source) as IFilterConnectable
                ?? throw new ArgumentException($"Source filter '{source}' does not implement IFilterConnectable");
            IFilterSinkConnectable f_sink = FindFilter(sink) as IFilterSinkConnectable
                ?? throw new ArgumentException($"Sink filter '{sink}' does not implement IFilterSinkConnectable");
            // The link is held by the source filter; the builder keeps no separate record of
            // connections.
            f_source.AddSink(f_sink);
        }

        // CHANNELS

        public void AddChannel(string filterName)
        {
            Log.LogInformation("Add channel: " + filterName);
            // Only filters implementing IMultiFrameSinkable can be channels; the same name may be
            // added more than once, since Channels is a plain list.
            IMultiFrameSinkable f = FindFilter(filterName) as IMultiFrameSinkable
                ?? throw new ArgumentException($"Filter '{filterName}' does not implement IMultiFrameSinkable");
            Channels.Add(f);
        }

        /// <summary>
        /// Returns the first filter in Filters whose IsThisYou accepts the id, so with duplicate
        /// names the earlier one wins; an unknown id throws ArgumentException.
        /// </summary>
        private object FindFilter(string id)
        {
            // Filters that do not implement IFilterFindable yield false and so can never be found
            // by name.
            Predicate<object> IsMatch = (f) => (f as IFilterFindable)?.IsThisYou(id) ?? false;
            return Filters.Find(IsMatch)
                ?? throw new ArgumentException($"Filter '{id}' could not be found");
        }
    }
}
