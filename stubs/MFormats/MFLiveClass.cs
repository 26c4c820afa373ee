// Stand-in for the MFormats SDK's live capture object (MFLiveClass): one video input that gives black
// frames and one audio input that gives silence, both in real time, so capture graphs run. Each device
// list also holds the "off" entries that the engine selects by name.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace MFORMATSLib
{
    public class MFLiveClass : MFPropsBase, IMFSource
    {
        public const string VideoDeviceName = "Stand-in Video Capture";
        public const string AudioDeviceName = "Stand-in Audio Capture";
        private const double DefaultRate = 30.0;
        private const int YUY2 = 0x32595559;

        private static readonly Dictionary<eMFDeviceType, string[]> Devices = new Dictionary<eMFDeviceType, string[]>
        {
            { eMFDeviceType.eMFDT_Video, new[] { "<None>", VideoDeviceName } },
            { eMFDeviceType.eMFDT_Audio, new[] { "<None>" } },
            { eMFDeviceType.eMFDT_ExtAudio, new[] { "<None>", "<No External Audio>", AudioDeviceName } },
            { eMFDeviceType.eMFDT_ExtAudio_2, new[] { "<None>" } },
        };

        private static readonly M_VID_PROPS[] VideoFormats =
        {
            Format(1920, 1080, 16, 9, eMVideoFormat.eMVF_HD1080_30p),
            Format(1280, 720, 16, 9, eMVideoFormat.eMVF_Custom),
            Format(640, 480, 4, 3, eMVideoFormat.eMVF_Custom),
        };

        private static readonly M_AUD_PROPS AudioFormat = new M_AUD_PROPS { nChannels = 2, nSamplesPerSec = 48000, nBitsPerSample = 16 };

        private readonly Dictionary<eMFDeviceType, int> _selected = new Dictionary<eMFDeviceType, int>();
        private readonly object _lock = new object();
        private M_VID_PROPS _videoFormat = VideoFormats[0];
        private Stopwatch _clock;
        private double _clockRate;
        private long _frameIndex;

        private static M_VID_PROPS Format(int width, int height, short aspectX, short aspectY, eMVideoFormat format) => new M_VID_PROPS
        {
            eVideoFormat = format,
            fccType = (eMFCC)YUY2,
            nWidth = width,
            nHeight = height,
            nRowBytes = width * 2,
            nAspectX = aspectX,
            nAspectY = aspectY,
            dblRate = DefaultRate
        };

        private string Selected(eMFDeviceType type)
        {
            lock (_lock)
            {
                return Devices[type][_selected.TryGetValue(type, out var index) ? index : 0];
            }
        }

        private bool HasVideo => Selected(eMFDeviceType.eMFDT_Video) == VideoDeviceName;
        private bool HasAudio => Selected(eMFDeviceType.eMFDT_ExtAudio) == AudioDeviceName;

        public void DeviceGetCount(eMFDeviceType eDevType, out int pnCount) => pnCount = Devices[eDevType].Length;

        public void DeviceGetByIndex(eMFDeviceType eDevType, int nIndex, out string pbsName, out int pbBusy)
        {
            var list = Devices[eDevType];
            if (nIndex < 0 || nIndex >= list.Length) throw new COMException($"MFLive: no {eDevType} device {nIndex}");
            pbsName = list[nIndex];
            pbBusy = 0;
        }

        public void DeviceSet(eMFDeviceType eDevType, int nIndex, string bsParams)
        {
            if (nIndex < 0 || nIndex >= Devices[eDevType].Length) throw new COMException($"MFLive: no {eDevType} device {nIndex}");
            lock (_lock)
            {
                _selected[eDevType] = nIndex;
            }
        }

        public void DeviceClose()
        {
            lock (_lock)
            {
                _selected.Clear();
                _clock = null;
            }
        }

        public void FormatVideoGetCount(eMFormatType eType, out int pnCount) => pnCount = HasVideo ? VideoFormats.Length : 0;

        public void FormatVideoGetByIndex(eMFormatType eType, int nIndex, out M_VID_PROPS pVidProps, out string pbsName)
        {
            if (!HasVideo || nIndex < 0 || nIndex >= VideoFormats.Length) throw new COMException($"MFLive: no video format {nIndex}");
            pVidProps = VideoFormats[nIndex];
            pbsName = $"YUY2 {pVidProps.nWidth}x{pVidProps.nHeight} {pVidProps.dblRate}p";
        }

        public void FormatVideoSet(eMFormatType eType, ref M_VID_PROPS pVidProps)
        {
            lock (_lock)
            {
                _videoFormat = pVidProps;
            }
        }

        public void FormatAudioGetCount(eMFormatType eType, out int pnCount) => pnCount = HasAudio ? 1 : 0;

        public void FormatAudioGetByIndex(eMFormatType eType, int nIndex, out M_AUD_PROPS pAudProps, out string pbsName)
        {
            if (!HasAudio || nIndex != 0) throw new COMException($"MFLive: no audio format {nIndex}");
            pAudProps = AudioFormat;
            pbsName = $"{AudioFormat.nChannels}ch {AudioFormat.nSamplesPerSec}Hz 16bit";
        }

        public void SourceAVPropsGet(ref M_AV_PROPS pAVProps)
        {
            pAVProps.vidProps = HasVideo ? _videoFormat : new M_VID_PROPS();
            pAVProps.audProps = HasAudio ? MappedProps(AudioFormat) : new M_AUD_PROPS();
        }

        public void SourceFrameGet(long maxWait, out MFFrame ppFrame, string bsHints)
        {
            var props = new M_AV_PROPS();
            ppFrame = NextFrame(props);
        }

        /// <summary>Frames come at the requested video rate, with the requested sizes where given.</summary>
        public void SourceFrameConvertedGet(ref M_AV_PROPS pAVProps, long maxWait, out MFFrame ppFrame, string bsHints)
            => ppFrame = NextFrame(pAVProps);

        public void SourceFrameGetByTime(double dblTime, long maxWait, out MFFrame ppFrame, string bsHints)
            => SourceFrameGet(maxWait, out ppFrame, bsHints);

        public void MFClose() => DeviceClose();

        private M_AUD_PROPS MappedProps(M_AUD_PROPS device)
        {
            var props = device;
            props.nChannels = AudioMath.ParseChannelMap(Props.Get("audio_channels"), device.nChannels).Count;
            return props;
        }

        private MFFrame NextFrame(M_AV_PROPS wanted)
        {
            var video = HasVideo ? _videoFormat : new M_VID_PROPS();
            if (wanted.vidProps.nWidth > 0) video = wanted.vidProps;
            var rate = wanted.vidProps.dblRate > 0 ? wanted.vidProps.dblRate : HasVideo ? _videoFormat.dblRate : DefaultRate;
            if (rate <= 0) rate = DefaultRate;

            long index;
            TimeSpan wait;
            lock (_lock)
            {
                if (_clock == null || _clockRate != rate)
                {
                    _clock = Stopwatch.StartNew();
                    _clockRate = rate;
                    _frameIndex = 0;
                }
                var due = TimeSpan.FromSeconds(_frameIndex / rate);
                wait = due - _clock.Elapsed;
                if (wait < TimeSpan.FromSeconds(-1))
                {
                    _clock = Stopwatch.StartNew();
                    _frameIndex = 0;
                    wait = TimeSpan.Zero;
                }
                index = _frameIndex++;
            }
            if (wait > TimeSpan.Zero) Thread.Sleep(wait);

            if (!HasAudio) return new MFFrame(video);

            var device = AudioFormat;
            if (wanted.audProps.nChannels > 0 && wanted.audProps.nSamplesPerSec > 0)
            {
                device.nChannels = wanted.audProps.nChannels;
                device.nSamplesPerSec = wanted.audProps.nSamplesPerSec;
            }
            var samples = (int)((long)((index + 1) * device.nSamplesPerSec / rate) - (long)(index * device.nSamplesPerSec / rate));
            var output = MappedProps(device);
            return new MFFrame(video, output, new short[samples * output.nChannels], null, null);
        }
    }
}
