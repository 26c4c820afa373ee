// Stand-in for the MFormats SDK's COM interop (MFORMATSLib): the structs, enums, interfaces and the
// event delegate that the engine code calls, with the members it uses only.
using System;

namespace MFORMATSLib
{
    public enum eMFDeviceType { eMFDT_Video, eMFDT_Audio, eMFDT_ExtAudio, eMFDT_ExtAudio_2 }

    public enum eMVideoFormat { eMVF_Custom, eMVF_HD1080_30p }

    /// <summary>FourCC of a video format; any FourCC value may be held.</summary>
    public enum eMFCC { eMFCC_Default = 0 }

    public enum eMFWriterOption { eMFWO_Format, eMFWO_VideoCodec }

    public enum eMFormatType { eMFT_Input }

    public enum eMFrameClone { eMFC_Full, eMFC_Reference }

    [Flags]
    public enum eMFrameFlags { eMFF_Last = 0x4 }

    public enum eMFTextFlags { E_MF_TEXT_AUTO_WRAP = 0x1 }

    public enum eMFRectType { eMFRT_Absolute }

    public enum eMInterlace { eMI_Default }

    public enum eMScaleType { eMST_Default }

    public struct M_VID_PROPS
    {
        public eMVideoFormat eVideoFormat;
        public eMFCC fccType;
        public int nWidth;
        public int nHeight;
        public int nRowBytes;
        public eMInterlace eInterlace;
        public short nAspectX;
        public short nAspectY;
        public double dblRate;
        public eMScaleType eScaleType;
    }

    /// <summary>nBitsPerSample is 16 for 16-bit integer samples and -32 for 32-bit float.</summary>
    public struct M_AUD_PROPS
    {
        public int nChannels;
        public int nSamplesPerSec;
        public int nBitsPerSample;
        public int nTrackSplitBits;
    }

    /// <summary>Linear peak (0..1, 1 = full scale) of each audio channel, 32 entries.</summary>
    public struct M_AUDIO_LOUDNESS
    {
        public float[] arrVUPeaks;
    }

    public struct M_ANC_DATA
    {
        public M_AUDIO_LOUDNESS audOriginal;
        public M_AUDIO_LOUDNESS audOutput;
    }

    public struct M_AV_PROPS
    {
        public M_VID_PROPS vidProps;
        public M_AUD_PROPS audProps;
        public M_ANC_DATA ancData;
    }

    public struct M_TIME
    {
        public eMFrameFlags eFFlags;
    }

    public struct MF_RECT
    {
        public double dblPosX;
        public double dblPosY;
        public double dblWidth;
        public double dblHeight;
        public eMFRectType eRectType;
    }

    public struct MF_FRAME_INFO
    {
        public M_AV_PROPS avProps;
    }

    public delegate void IMEventsEvent_OnEventSafeEventHandler(string bsChannelID, string bsEventName, string bsEventParam, object pEventObject);

    public interface IMFProps
    {
        void PropsSet(string bsPropName, string bsPropValue);
        void PropsGet(string bsPropName, out string pbsPropValue);
        void PropsGetCount(string bsNodeName, out int pnCount);
        void PropsGetByIndex(string bsNodeName, int nIndex, out string pbsName, out string pbsValue, out int pbNode);
    }

    public interface IMFFrame
    {
        void MFAVPropsGet(out M_AV_PROPS pAVProps, out int pnAudioSamples);
        void MFAVPropsSet(ref M_AV_PROPS pAVProps, string bsAudioChannels);
        void MFAudioGetBytes(out int pcbSize, out long ppbAudio);
        void MFAudioAlloc(ref M_AUD_PROPS pAudProps, int nAudioSamples);
        void MFAudioSet(ref M_AUD_PROPS pAudProps, int cbSize, long pbAudio);
        void MFAudioCopyTo(string bsAudioChannels, MFFrame pDestFrame);
        void MFClone(out MFFrame ppFrame, eMFrameClone eCloneType, eMFCC fccPixelFormat);
        void MFObjGet(string bsObjName, out object ppObject, int nFlags);
        void MFObjSet(string bsObjName, object pObject);
        void MFTimeGet(out M_TIME pTime);
        void MFAllGet(out MF_FRAME_INFO pFrameInfo);
        void MFPrint(string bsText, double dblTextSize, ref MF_RECT pRect, eMFTextFlags eFlags, string bsFormat);
    }

    /// <summary>maxWait -1 waits for the next frame; the hints string is "name=value" pairs.</summary>
    public interface IMFSource
    {
        void SourceFrameGet(long maxWait, out MFFrame ppFrame, string bsHints);
        void SourceFrameConvertedGet(ref M_AV_PROPS pAVProps, long maxWait, out MFFrame ppFrame, string bsHints);
        void SourceFrameGetByTime(double dblTime, long maxWait, out MFFrame ppFrame, string bsHints);
        void SourceAVPropsGet(ref M_AV_PROPS pAVProps);
    }

    public interface IMFReader : IMFSource
    {
        void ReaderOpen(string bsFileName, string bsHints);
        void ReaderClose();
        void ReaderDurationGet(out double pdblDuration);
    }

    public interface IMFReceiver
    {
        void ReceiverFramePut(MFFrame pFrame, long maxWait, string bsHints);
    }
}
