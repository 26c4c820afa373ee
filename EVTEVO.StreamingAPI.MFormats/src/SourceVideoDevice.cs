/*
 * Represents one video capture device by name. Its supported formats are read once at construction
 * through JWrapLiveVideo. A capture format is either set directly with SetFormat or, when none is
 * set, chosen from ScaledResolution by trying the sizes in DiscoveryMap against the device's
 * formats. UseConverted reports whether the chosen format differs from the scaled target.
 * SetVidProps rewrites a props struct to the target size and frame rate.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EVTEVO.StreamingAPI.Graph;
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class SourceVideoDevice : ISourceVideoDevice
    {
        private const MFORMATSLib.eMFDeviceType DEVICE_TYPE = eMFDeviceType.eMFDT_Video;

        /// <summary>
        /// Any failure in the constructor, which has already logged it, is swallowed here, so
        /// callers must check for null.
        /// </summary>
        public static SourceVideoDevice Create(string name)
        {
            SourceVideoDevice device = null;
            try
            {
                device = new SourceVideoDevice(name);
            }
            catch (Exception)
            {
            }
            return device;
        }

        /// <summary>
        /// The work runs synchronously, and the returned task is already complete and may hold
        /// null.
        /// </summary>
        public static Task<SourceVideoDevice> CreateAsync(string name)
        {
            var device = Create(name);
            return Task.FromResult( device );
        }

        /// <summary>
        /// The property initializer runs before the constructor body, so Log is ready for use in
        /// the constructor's catch.
        /// </summary>
        ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        private SourceVideoDevice(string name)
        {
            try
            {
                // Name is assigned first because InitializeFormatsList reads it.
                Name = name;
                FormatsList = InitializeFormatsList();
            }
            catch
            {
                Log.LogError("Unable to create video device: " + name);
                throw;
            }
        }

        private List<ISourceVideoProperties> FormatsList { get; }

        private List<ISourceVideoProperties> InitializeFormatsList()
        {
            // The wrapper is disposed once the list has been returned, and the format list is
            // never refreshed after construction.
            using (var video = new JWrapLiveVideo())
            {
                Log.LogInformation("Getting formats list for: " + Name);
                video.SetVideoDevice(Name);
                return video.GetSourceVideoPropertiesList();
            }
        }

        public string Name { get; }

        public List<ISourceVideoProperties> AvailableFormats { get { return FormatsList; } }
        public ISourceVideoProperties CurrentFormat { get { return Format; } }

        public bool SetFormat(ISourceVideoProperties format)
        {
            // A format that is not a SourceVideoProperties throws InvalidCastException. Passing
            // null clears the choice, so SelectedFormat falls back to discovery.
            this.Format = (SourceVideoProperties)format;
            return true;
        }

        public bool SetFormat(string name)
        {
            foreach (var fmt in AvailableFormats)
            {
                // The comparison is exact and case-sensitive, and the first match wins. A null
                // name throws, and no match returns false and leaves Format unchanged.
                if (name.Equals(fmt.Name))
                {
                    return SetFormat(fmt);
                }
            }
            return false;
        }

        public VideoResolution ScaledResolution { get; set; }

        public struct VideoResolutionDetails
        {
            public int X;
            public int Y;
            public int AspectX;
            public int AspectY;
            public double FrameRate;

            public VideoResolutionDetails(int x, int y, int aspectx, int aspecty, double framerate)
            {
                X = x;
                Y = y;
                AspectX = aspectx;
                AspectY = aspecty;
                FrameRate = framerate;
            }

            public bool IsMatch(ISourceVideoProperties format)
            {
                // The stored FrameRate is ignored, and any rate above 29 up to 30 is accepted. So
                // 1920x1080 at 29.97 matches HD1080, but the same size at 25 does not.
                return format.XResolution == X && format.YResolution == Y &&
                    format.FrameRate > 29.0 && format.FrameRate <= 30.0;
            }

            public bool IsExactMatch(ISourceVideoProperties format)
            {
                // The rates are compared for exact double equality, so a 29.97 capture never
                // exactly matches a 30 target.
                return format.XResolution == X && format.YResolution == Y &&
                    format.FrameRate == FrameRate;
            }

            public override string ToString()
            {
                return $"{X}x{Y}";
            }
        }

        /// <summary>
        /// Gives the target size, aspect ratio and frame rate for each scaled resolution, with 30
        /// fps for every entry. It has no entry for Undefined.
        /// </summary>
        public static Dictionary<VideoResolution, VideoResolutionDetails> VideoResolutionMap = new Dictionary<VideoResolution, VideoResolutionDetails>
        {
            { VideoResolution.HD2160, new VideoResolutionDetails(3840, 2160, 16,  9, 30) },
            { VideoResolution.HD1440, new VideoResolutionDetails(2560, 1440, 16,  9, 30) },
            { VideoResolution.HD1080, new VideoResolutionDetails(1920, 1080, 16,  9, 30) },
            { VideoResolution.HD720,  new VideoResolutionDetails(1280,  720, 16,  9, 30) },
            { VideoResolution.HD540,  new VideoResolutionDetails( 960,  540, 16,  9, 30) },
            { VideoResolution.HD360,  new VideoResolutionDetails( 640,  360, 16,  9, 30) },
            { VideoResolution.SD480,  new VideoResolutionDetails( 640,  480,  4,  3, 30) },
            { VideoResolution.SD360,  new VideoResolutionDetails( 480,  360,  4,  3, 30) },
            { VideoResolution.SD240,  new VideoResolutionDetails( 320,  240,  4,  3, 30) },
        };

        /// <summary>
        /// Throws for any resolution with no map entry, Undefined included.
        /// </summary>
        public VideoResolutionDetails SelectedScaledResolution
        {
            get
            {
                VideoResolutionDetails details;
                if (!VideoResolutionMap.TryGetValue(ScaledResolution, out details))
                {
                    throw new ApplicationException("Scaled resolution is undefined");
                }
                return details;
            }
        }

        public SourceVideoProperties Format { get; private set; }

        /// <summary>
        /// An explicitly set Format wins. Otherwise discovery runs again on each read, and it can
        /// return null when no device format matches.
        /// </summary>
        public SourceVideoProperties SelectedFormat { get { return Format ?? DetermineVideoProperties(); } }

        private SourceVideoProperties DetermineVideoProperties()
        {
            // Throws KeyNotFoundException when the scaled resolution has no discovery list, for
            // example Undefined.
            foreach (var res in DiscoveryMap[ScaledResolution])
            {
                // Every resolution listed in DiscoveryMap has an entry in VideoResolutionMap, so
                // this lookup does not throw. Candidates are tried in list order, and for each one
                // the device formats are checked in their own order. For example, HD720 on a
                // device with only 1920x1080 at 30 fails at HD720 and then returns the 1080
                // format.
                VideoResolutionDetails details = VideoResolutionMap[res];
                foreach (var format in FormatsList)
                {
                    if (details.IsMatch(format))
                    {
                        return (SourceVideoProperties)format;
                    }
                }
            }
            return null;
        }

        public bool UseConverted
        {
            get
            {
                // Undefined is checked first because SelectedScaledResolution throws for it.
                if (ScaledResolution == VideoResolution.Undefined)
                {
                    return false;
                }

                // This is true whenever the capture format differs from the target in size or
                // exact rate. For example, HD720 captured at 1920x1080 needs conversion.
                return !(SelectedScaledResolution.IsExactMatch(SelectedFormat));
            }
        }

        public void SetVidProps(ref MFORMATSLib.M_AV_PROPS props)
        {

            var res = SelectedScaledResolution;
            Log.LogInformation($"Video resolution: {res}");
            props.vidProps.eVideoFormat = MFORMATSLib.eMVideoFormat.eMVF_Custom;
            // Row bytes scale with width before nWidth is overwritten, because the old width is
            // the divisor. For example, 3840 row bytes at width 1920 scaled to 1280 gives 1280 *
            // 3840 / 1920 = 2560. Multiplying before dividing keeps integer precision, and a zero
            // width throws DivideByZeroException.
            props.vidProps.nRowBytes = res.X * props.vidProps.nRowBytes / props.vidProps.nWidth;
            props.vidProps.nWidth = res.X;
            props.vidProps.nHeight = res.Y;
            props.vidProps.dblRate = res.FrameRate;
        }

        /// <summary>
        /// This reads Format directly rather than SelectedFormat, so it needs an earlier SetFormat
        /// call.
        /// </summary>
        public M_VID_PROPS VideoProperties { get { return Format.VideoProperties; } }

        /// <summary>
        /// Returns fixed 1920x1080 properties at 30 fps with 16:9 aspect, independent of any
        /// device, as a new struct on each call.
        /// </summary>
        public static M_VID_PROPS GetOutputProperties()
        {
            return new M_VID_PROPS()
            {
                dblRate = 30.0,
                eInterlace = eMInterlace.eMI_Default,
                eScaleType = eMScaleType.eMST_Default,
                eVideoFormat = eMVideoFormat.eMVF_HD1080_30p,
                fccType = eMFCC.eMFCC_Default,
                nAspectX = 16,
                nAspectY = 9,
                nHeight = 1080,
                nWidth = 1920,
            };
        }


        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Lists, for each scaled target, the capture sizes to try in order: the target itself,
        /// then larger sizes of the same aspect family. HD2160 and SD480 try only themselves, and
        /// Undefined has no entry.
        /// </summary>
        static Dictionary<VideoResolution, List<VideoResolution>> DiscoveryMap = new Dictionary<VideoResolution, List<VideoResolution>>
        {
            { VideoResolution.HD2160, new List<VideoResolution> {
                    VideoResolution.HD2160,
                } },
            { VideoResolution.HD1440, new List<VideoResolution> {
                    VideoResolution.HD1440,
                    VideoResolution.HD2160,
                } },
            { VideoResolution.HD1080, new List<VideoResolution>  {
                    VideoResolution.HD1080,
                    VideoResolution.HD1440,
                    VideoResolution.HD2160,
                } },
            { VideoResolution.HD720,  new List<VideoResolution> {
                    VideoResolution.HD720,
                    VideoResolution.HD1080,
                    VideoResolution.HD1440,
                    VideoResolution.HD2160,
                } },
            { VideoResolution.HD540,  new List<VideoResolution>{
                    VideoResolution.HD540,
                    VideoResolution.HD720,
                    VideoResolution.HD1080,
                    VideoResolution.HD1440,
                    VideoResolution.HD2160,
                } },
            { VideoResolution.HD360,  new List<VideoResolution>{
                    VideoResolution.HD360,
                    VideoResolution.HD540,
                    VideoResolution.HD720,
                    VideoResolution.HD1080,
                    VideoResolution.HD1440,
                    VideoResolution.HD2160,
                } },
            { VideoResolution.SD480,  new List<VideoResolution>{
                    VideoResolution.SD480,
                } },
            { VideoResolution.SD360,  new List<VideoResolution>{
                    VideoResolution.SD360,
                    VideoResolution.SD480,
                } },
            { VideoResolution.SD240,  new List<VideoResolution>{
                    VideoResolution.SD240,
                    VideoResolution.SD360,
                    VideoResolution.SD480,
                } },
        };
    }
}
