/*
 * Contracts for wiring filters together. A connectable filter accepts four shapes of sink: a
 * single frame, a paired video and audio frame, a list of video frames with one audio frame, or
 * another filter that connects itself to the source. IFrameSource is a named, pull-style source of
 * frames.
 */
using EVTEVO.StreamingAPI.MFormats.Core;
using MFORMATSLib;
using EVTEVO.StreamingAPI.MFormats.Shared;

namespace EVTEVO.StreamingAPI.MFormats
{
    #region Library Specific Interfaces
    internal interface IFilterConnectable
    {
        bool AddSink(IFrameSinkable sink);
        bool AddSink(IAVFramesSinkable sink);
        bool AddSink(IMultiFrameSinkable sink);
        bool AddSink(IFilterSinkConnectable sink);
    }
    internal interface IFrameSinkable
    {
        void ProcessFrame(ICoreFrame frame);
    }
    internal interface IAVFramesSinkable
    {
        void ProcessFrames(ICoreFrame videoFrame, ICoreFrame audioFrame);
    }
    internal interface IMultiFrameSinkable
    {
        void ProcessFrames(CoreFrameList videoFrames, ICoreFrame audioFrame);
    }

    internal interface IFilterSinkConnectable
    {
        bool ConnectTo(IFilterConnectable source);
    }

    internal interface IFrameSource
    {
        string Name { get; }
        ICoreFrame GetFrame(); 
    }
    #endregion

}
