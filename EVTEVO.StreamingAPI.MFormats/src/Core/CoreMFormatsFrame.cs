/*
 * Wraps one MFormats MFFrame behind ICoreFrame. It pushes the frame to receivers, moves its audio
 * to and from a SoundTouch processor, adds downmix channels, clones it and copies audio between
 * frames. The wrapper owns the COM frame and releases it once, on Dispose.
 */
using EVTEVO.StreamingAPI.MFormats.Shared;
using MFORMATSLib;
using System;
using System.Runtime.InteropServices;

namespace EVTEVO.StreamingAPI.MFormats.Core
{
    internal class CoreMFormatsFrame : ICoreFrame, IDisposable
    {
        private MFFrame Frame { get; set; }
        private bool _isDisposed;

        public CoreMFormatsFrame(MFFrame frame)
        {
            Frame = frame;
        }

        /// <summary>
        /// Pulls the next frame from the source during construction, passing -1 and an empty option
        /// string.
        /// </summary>
        public CoreMFormatsFrame(IMFSource source)
        {
            source.SourceFrameGet(-1, out var frame, "");
            Frame = frame;
        }

        public MFORMATSLib.MFFrame GetMFFrame() => Frame;

        public void PushTo(IMFReceiver receiver, bool isMaster)
        {
            receiver.ReceiverFramePut(Frame, isMaster ? -1 : 0, "");
        }

        public int GetChannelCount()
        {
            ((IMFFrame)Frame).MFAVPropsGet(out var props, out var _);
            return props.audProps.nChannels;
        }

        /// <summary>
        /// Hands the frame's samples to SoundTouch, using the sample count from MFAVPropsGet. A bit
        /// depth of -32 goes to the float call and 16 to the int16 call; any other depth, or a zero
        /// count, sends nothing.
        /// </summary>
        public void PushAudioToSoundTouch(SoundTouchLibrary st)
        {
            ((IMFFrame)Frame).MFAVPropsGet(out var props, out var count);
            if (count <= 0) return;

            ((IMFFrame)Frame).MFAudioGetBytes(out var _, out var pData);
            switch (props.audProps.nBitsPerSample)
            {
                case -32:
                    st.PutSamples_float(pData, (uint) count);
                    break;

                case 16:
                {
                    st.PutSamples_i16(pData, (uint) count);
                    break;
                }
            }
        }

        /// <summary>
        /// Refills the frame with as many samples as it already holds. It allocates a new audio
        /// buffer with the same properties, lets SoundTouch fill it, then writes it back with
        /// MFAudioSet. For other bit depths the buffer is set back without SoundTouch writing into
        /// it.
        /// </summary>
        public void PullAudioFromSoundTouch(SoundTouchLibrary st)
        {
            ((IMFFrame)Frame).MFAVPropsGet(out var props, out var count);
            if (count <= 0) return;

            ((IMFFrame)Frame).MFAudioAlloc(ref props.audProps, count);
            ((IMFFrame)Frame).MFAudioGetBytes(out var bits, out var pData);
            switch (props.audProps.nBitsPerSample)
            {
                case -32:
                    st.GetSamples_float(pData, (uint) count);
                    break;

                case 16:
                {
                    st.GetSamples_i16(pData, (uint) count);
                    break;
                }
            }

            ((IMFFrame)Frame).MFAudioSet(ref props.audProps, bits, pData);
        }

        /// <summary>
        /// Raises the channel count by two and sets a map whose first two entries join the even and
        /// the odd source channels 0 to 13 with '+', followed by source channels 0 to 13 in order.
        /// Each call adds two more channels.
        /// </summary>
        public void InsertDownmix()
        {
            ((IMFFrame)Frame).MFAVPropsGet(out var props, out var _);
            props.audProps.nChannels += 2;
            ((IMFFrame)Frame).MFAVPropsSet(ref props, "0+2+4+6+8+10+12,1+3+5+7+9+11+13,0,1,2,3,4,5,6,7,8,9,10,11,12,13");
        }

        public int SamplesPerFrame
        {
            get
            {
                ((IMFFrame)Frame).MFAVPropsGet(out _, out var count);
                return count;
            }
        }

        public ICoreFrame Clone(bool deep)
        {
            if (deep)
                return new CoreMFormatsFrame(MFUtils.DeepClone(Frame));

            return new CoreMFormatsFrame(MFUtils.ShallowClone(Frame));
        }

        /// <summary>
        /// The source frame writes its audio into this frame, so a null source frame leaves it
        /// unchanged.
        /// </summary>
        public void CopyAudioFrom(ICoreFrame sourceFrame)
        {
            sourceFrame.CopyAudioTo(Frame);
        }

        public void CopyAudioTo(MFORMATSLib.MFFrame destFrame)
        {
            ((IMFFrame)Frame).MFAudioCopyTo("", destFrame);
        }

        public MFORMATSLib.MFFrame AsMFFrame()
        {
            return Frame;
        }

        /// <summary>
        /// A second call does nothing; the COM frame is released and the reference cleared.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;

            if (Frame != null)
            {
                if (Marshal.IsComObject(Frame)) Marshal.ReleaseComObject(Frame);
                Frame = null;
            }
        }
    }
}
