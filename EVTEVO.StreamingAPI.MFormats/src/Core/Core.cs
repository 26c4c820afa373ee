/*
 * Defines the frame-level contracts that plugin core classes use in place of raw MFormats types.
 * Sources hand out frames through PullFrame and sinks consume them through PushFrame. Transforms
 * and merges turn one or two frames into a new frame. ICoreFrame carries the audio operations the
 * pipeline needs: channel count, SoundTouch push and pull, downmix, cloning and copying audio. It
 * can also hand itself to an MFormats receiver or expose itself as an MFFrame.
 */
using System;
using System.Security.Cryptography;
using EVTEVO.StreamingAPI.MFormats.Shared;
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats.Core
{
    internal static class Constant
    {
        /// <summary>
        /// Upper bound on audio channels; the preview sink sizes its per-channel gain table from
        /// it.
        /// </summary>
        public const int MAX_AUDIO_CHANNELS = 16;
    }

    #region CoreMF adapters

    /// <summary>
    /// Exposes MFormats class types to a Mock Interface which simplifies Testing and prevents 
    /// the need for low-level conversions to MFormats types in Plugin Core classes 
    /// </summary>
    internal interface ICoreVideoSource : ICoreFrameSource, IDisposable
    {
        /// <summary>
        /// Opens a frame source for a named device and format string; the returned source is given
        /// back through CloseSource.
        /// </summary>
        ICoreFrameSource OpenSource(string devicename, string format);
        void CloseSource(ICoreFrameSource source);
    }
    internal interface ICoreAudioSource : ICoreFrameSource, IDisposable
    {
        void SetAudioDevice(string devicename, string format);
    }
    internal interface ICoreFrameSource
    {
        ICoreFrame PullFrame();
    }
    internal interface ICoreFrameSink
    {
        void PushFrame(ICoreFrame frame);
    }


    internal interface ICoreFrameTransform
    {
        ICoreFrame TransformFrame(ICoreFrame frame);
    }
    internal interface ICoreFrameMerge
    {
        ICoreFrame MergeFrames(ICoreFrame frame1, ICoreFrame frame2);
    }

    internal interface ICoreFrame : IDisposable
    {
        int GetChannelCount();
        void PushAudioToSoundTouch(SoundTouchLibrary st);
        void PullAudioFromSoundTouch(SoundTouchLibrary st);
        int SamplesPerFrame { get; }
        void InsertDownmix();
        /// <summary>
        /// isMaster is forwarded from the sink, such as the preview's IsMaster, so the frame can
        /// treat master and non-master receivers differently.
        /// </summary>
        void PushTo(IMFReceiver writer, bool isMaster);
        ICoreFrame Clone(bool deep = false);
        void CopyAudioFrom(ICoreFrame sourceFrame);
        void CopyAudioTo(MFFrame destFrame);
        MFFrame AsMFFrame();
    }

    #endregion
}
