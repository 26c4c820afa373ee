/*
 * Wraps an M_VID_PROPS video format and exposes its width, height, rate and coding, with a display
 * name built once at construction. TranslateVideoCoding maps the numeric fccType to a VideoCoding
 * value. IsMatch compares another format by size and rate only.
 */
using EVTEVO.StreamingAPI.Graph;
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class SourceVideoProperties : ISourceVideoProperties
    {
        public SourceVideoProperties(string name, M_VID_PROPS props)
        {
            this.MFormatsName = name;
            this.VideoProperties = props;
            this.Name = $"({Compression.ToString()}) " +
                                $"{XResolution}x{YResolution}" +
                                $"{string.Format("@{0:N3}", props.dblRate)}"; 
        }

        public string Name { get; private set; }

        public int XResolution { get { return VideoProperties.nWidth; } }
        public int YResolution { get { return VideoProperties.nHeight; } }
        public double FrameRate { get { return VideoProperties.dblRate; } }

        public VideoCoding Compression {
            get
            {
                return TranslateVideoCoding(VideoProperties.fccType);
            }
        }

        public string MFormatsName { get; private set; }
        public eMVideoFormat MVideoFormat { get { return VideoProperties.eVideoFormat; } }
        public M_VID_PROPS VideoProperties { get; private set; }

        #region Private Implementation

        private VideoCoding TranslateVideoCoding(eMFCC fccType)
        {
            // Casts the value to int and matches it against fixed codes. Codes not listed here,
            // and one code that is listed, map to Unknown.
            switch((int)fccType)
            {
                case (int)FourCC.MJPG:
                    return VideoCoding.MJPG;
                case 844715353:
                    return VideoCoding.YUY2;
                case 1498831189:
                    return VideoCoding.Unknown;
                case 1129923656:
                    return VideoCoding.HDYC;
                case 808596553:
                    return VideoCoding.H264;
                case -466162819:
                    return VideoCoding.RGB24;
                case -466162818:
                    return VideoCoding.RGB32;
                default:
                    return VideoCoding.Unknown;
            }
        }

        #endregion Private Implementation

        public override string ToString()
        {
            return this.Name;
        }

        public bool IsMatch(ref M_VID_PROPS props)
        {
            // Uses exact double comparison, so rates 29.97 and 29.9700001 don't match. Coding and
            // video format are not compared, so formats that differ only in those two still match.
            return this.VideoProperties.nWidth == props.nWidth &&
                this.VideoProperties.nHeight == props.nHeight &&
                this.VideoProperties.dblRate == props.dblRate;
        }

        private enum FourCC: int
        {
            MJPG = 1196444237,
        }
    }
}
