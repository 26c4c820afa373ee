// Stand-in for the MFormats SDK's frame object (MFFrame): video properties only (no pixel data: the
// stand-in's video is black) and interleaved PCM audio in native memory, with named objects.
using System;
using System.Collections.Generic;

namespace MFORMATSLib
{
    public class MFFrame : IMFFrame
    {
        private M_VID_PROPS _vidProps;
        private M_AUD_PROPS _audProps;
        private float[] _peaksOriginal = new float[AudioMath.MaxPeaks];
        private float[] _peaksOutput = new float[AudioMath.MaxPeaks];
        private NativeAudio _audio;
        private int _samples;
        private eMFrameFlags _flags;
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();

        internal MFFrame(M_VID_PROPS vidProps)
        {
            _vidProps = vidProps;
        }

        internal MFFrame(M_VID_PROPS vidProps, M_AUD_PROPS audProps, short[] samples, float[] peaksOriginal, float[] peaksOutput)
        {
            _vidProps = vidProps;
            _audProps = audProps;
            _audio = NativeAudio.From(samples);
            _samples = audProps.nChannels > 0 ? samples.Length / audProps.nChannels : 0;
            _peaksOriginal = peaksOriginal ?? _peaksOriginal;
            _peaksOutput = peaksOutput ?? _peaksOutput;
        }

        internal int Samples => _samples;
        internal M_AUD_PROPS AudProps => _audProps;
        internal M_VID_PROPS VidProps => _vidProps;

        internal bool IsLast
        {
            set => _flags = value ? _flags | eMFrameFlags.eMFF_Last : _flags & ~eMFrameFlags.eMFF_Last;
        }

        /// <summary>The audio as 16-bit samples (float audio is converted).</summary>
        internal short[] AudioAsShorts()
        {
            if (_audio == null || _samples == 0) return new short[0];
            if (_audProps.nBitsPerSample != -32) return _audio.ToShorts();
            var floats = _audio.ToFloats();
            var result = new short[floats.Length];
            for (var i = 0; i < floats.Length; i++)
                result[i] = (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, Math.Round(floats[i] * 32768f)));
            return result;
        }

        /// <summary>Frame duration in seconds: from the audio, else from the video rate.</summary>
        internal double Duration =>
            _samples > 0 && _audProps.nSamplesPerSec > 0 ? (double)_samples / _audProps.nSamplesPerSec
            : _vidProps.dblRate > 0 ? 1.0 / _vidProps.dblRate : 0;

        public void MFAVPropsGet(out M_AV_PROPS pAVProps, out int pnAudioSamples)
        {
            pAVProps = new M_AV_PROPS
            {
                vidProps = _vidProps,
                audProps = _audProps,
                ancData = new M_ANC_DATA
                {
                    audOriginal = new M_AUDIO_LOUDNESS { arrVUPeaks = (float[])_peaksOriginal.Clone() },
                    audOutput = new M_AUDIO_LOUDNESS { arrVUPeaks = (float[])_peaksOutput.Clone() }
                }
            };
            pnAudioSamples = _samples;
        }

        /// <summary>Sets the video properties; a channel map, when given, remaps the audio.</summary>
        public void MFAVPropsSet(ref M_AV_PROPS pAVProps, string bsAudioChannels)
        {
            _vidProps = pAVProps.vidProps;
            if (string.IsNullOrEmpty(bsAudioChannels) || _audio == null || _samples == 0)
            {
                _audProps = pAVProps.audProps;
                return;
            }

            var map = AudioMath.ParseChannelMap(bsAudioChannels, _audProps.nChannels);
            var props = _audProps;
            props.nChannels = map.Count;
            if (_audProps.nBitsPerSample == -32)
            {
                var remapped = AudioMath.Remap(_audio.ToFloats(), _audProps.nChannels, map, _samples);
                var bytes = new byte[remapped.Length * 4];
                Buffer.BlockCopy(remapped, 0, bytes, 0, bytes.Length);
                _audio = new NativeAudio(bytes.Length);
                System.Runtime.InteropServices.Marshal.Copy(bytes, 0, _audio.Ptr, bytes.Length);
            }
            else
            {
                _audio = NativeAudio.From(AudioMath.Remap(_audio.ToShorts(), _audProps.nChannels, map, _samples));
            }
            _audProps = props;
        }

        public void MFAudioGetBytes(out int pcbSize, out long ppbAudio)
        {
            pcbSize = _audio?.Bytes ?? 0;
            ppbAudio = _audio?.Ptr.ToInt64() ?? 0;
        }

        public void MFAudioAlloc(ref M_AUD_PROPS pAudProps, int nAudioSamples)
        {
            _audProps = pAudProps;
            _samples = nAudioSamples;
            _audio = new NativeAudio(nAudioSamples * pAudProps.nChannels * AudioMath.BytesPerSample(pAudProps.nBitsPerSample));
        }

        public void MFAudioSet(ref M_AUD_PROPS pAudProps, int cbSize, long pbAudio)
        {
            if (_audio == null || pbAudio != _audio.Ptr.ToInt64())
                _audio = NativeAudio.Copy(new IntPtr(pbAudio), cbSize);
            _audProps = pAudProps;
            var frameBytes = pAudProps.nChannels * AudioMath.BytesPerSample(pAudProps.nBitsPerSample);
            _samples = frameBytes > 0 ? Math.Min(cbSize, _audio.Bytes) / frameBytes : 0;
        }

        public void MFAudioCopyTo(string bsAudioChannels, MFFrame pDestFrame)
        {
            pDestFrame._audProps = _audProps;
            pDestFrame._samples = _samples;
            pDestFrame._audio = _audio == null ? null : NativeAudio.Copy(_audio.Ptr, _audio.Bytes);
            pDestFrame._peaksOriginal = (float[])_peaksOriginal.Clone();
            pDestFrame._peaksOutput = (float[])_peaksOutput.Clone();
            if (!string.IsNullOrEmpty(bsAudioChannels))
            {
                var props = new M_AV_PROPS { vidProps = pDestFrame._vidProps, audProps = pDestFrame._audProps };
                pDestFrame.MFAVPropsSet(ref props, bsAudioChannels);
            }
        }

        /// <summary>A full clone copies the audio; a reference clone shares it until either side replaces it.</summary>
        public void MFClone(out MFFrame ppFrame, eMFrameClone eCloneType, eMFCC fccPixelFormat)
        {
            // The pixel format argument is ignored here, so the clone keeps the source's video
            // properties unchanged, whereas the MFormats SDK converts the cloned video to that
            // format when a specific one is requested.
            var clone = new MFFrame(_vidProps)
            {
                _audProps = _audProps,
                _samples = _samples,
                _flags = _flags,
                _peaksOriginal = (float[])_peaksOriginal.Clone(),
                _peaksOutput = (float[])_peaksOutput.Clone(),
                _audio = eCloneType == eMFrameClone.eMFC_Full && _audio != null ? NativeAudio.Copy(_audio.Ptr, _audio.Bytes) : _audio
            };
            lock (_objects)
            {
                foreach (var item in _objects) clone._objects[item.Key] = item.Value;
            }
            ppFrame = clone;
        }

        public void MFObjGet(string bsObjName, out object ppObject, int nFlags)
        {
            lock (_objects)
            {
                _objects.TryGetValue(bsObjName, out ppObject);
            }
        }

        public void MFObjSet(string bsObjName, object pObject)
        {
            lock (_objects)
            {
                _objects[bsObjName] = pObject;
            }
        }

        /// <summary>
        /// In this stub the frame's time carries only its flags, and the start and end times stay
        /// at their defaults, whereas frames from the MFormats SDK carry the stream's time stamps.
        /// </summary>
        public void MFTimeGet(out M_TIME pTime) => pTime = new M_TIME { eFFlags = _flags };

        public void MFAllGet(out MF_FRAME_INFO pFrameInfo)
        {
            MFAVPropsGet(out var props, out _);
            pFrameInfo = new MF_FRAME_INFO { avProps = props };
        }

        /// <summary>Text is not drawn: the stand-in's video has no pixels.</summary>
        public void MFPrint(string bsText, double dblTextSize, ref MF_RECT pRect, eMFTextFlags eFlags, string bsFormat)
        {
        }
    }
}
