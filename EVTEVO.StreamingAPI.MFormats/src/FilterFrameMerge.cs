/*
 * Picks two frames from an incoming list by the indices fixed at creation, copies the audio of one
 * into the other through FilterAudioMerge.Merge, and sends the result to one downstream sink. The
 * merged frame is disposed once the sink returns, so downstream code must not keep it beyond that
 * call.
 */
using EVTEVO.StreamingAPI.MFormats.Core;
using Microsoft.Extensions.Logging;
using System;

namespace EVTEVO.StreamingAPI.MFormats
{
    class FilterFrameMerge : IMultiFrameSinkable, IFilterConnectable, IFilterSinkConnectable, IFilterFindable, IDisposable
    {
        string _name;
        int _videoIndex;
        int _audioIndex;
        private bool _isDisposed = false;

        private Action<ICoreFrame> Sink { get; set; }

        public static FilterFrameMerge Create(string name, int videoIndex, int audioIndex)
        {
            return new FilterFrameMerge(name, videoIndex, audioIndex, FilterAudioMerge.Merge);
        }

        private ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set through the private constructor; Create always supplies FilterAudioMerge.Merge.
        /// </summary>
        private Func<ICoreFrame, ICoreFrame, ICoreFrame> FnMergeFrames;
        private FilterFrameMerge(string name, int videoIndex, int audioIndex, Func<ICoreFrame, ICoreFrame, ICoreFrame> fnMergeFrames)
        {
            _name = name;
            _videoIndex = videoIndex;
            _audioIndex = audioIndex;
            Sink = f => { };
            this.FnMergeFrames = fnMergeFrames;
        }
        public void ProcessFrames(CoreFrameList videoFrame, ICoreFrame audioFrame)
        {
            // Both indices are checked against the same list count, and any out-of-range index
            // drops the frame set. For example, indices 0 and 2 with two frames stop here, since 2
            // >= 2.
            if (_videoIndex < 0 || _videoIndex >= videoFrame.Count) return;
            if (_audioIndex < 0 || _audioIndex >= videoFrame.Count) return;
            ICoreFrame frameV = videoFrame[_videoIndex];
            // The audio side is also read from the list, at _audioIndex.
            ICoreFrame frameA = videoFrame[_audioIndex];
            MergeFramesAndSend(frameV, frameA);
        }

        private void MergeFramesAndSend(ICoreFrame videoFrame, ICoreFrame audioFrame)
        {
            // Merge returns the video frame itself, so this disposes the list entry at _videoIndex
            // after the sink has used it.
            using (ICoreFrame mergedFrame = FnMergeFrames(videoFrame, audioFrame))
            {
                Sink(mergedFrame);
            }
        }

        bool IFilterConnectable.AddSink(IFilterSinkConnectable sink)
        {
            return sink.ConnectTo(this);
        }

        bool IFilterConnectable.AddSink(IFrameSinkable sink)
        {
            Sink = sink.ProcessFrame;
            return true;
        }

        bool IFilterConnectable.AddSink(IAVFramesSinkable sink)
        {
            return false;
        }

        bool IFilterConnectable.AddSink(IMultiFrameSinkable sink)
        {
            return false;
        }

        bool IFilterSinkConnectable.ConnectTo(IFilterConnectable source)
        {
            return source.AddSink((IMultiFrameSinkable)this);
        }

        bool IFilterFindable.IsThisYou(string id)
        {
            return id.Equals(_name);
        }

        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;
        }
    }

}
