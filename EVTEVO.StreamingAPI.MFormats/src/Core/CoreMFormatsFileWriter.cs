/*
 * Wraps an MFormats MFWriterClass as a frame sink that encodes frames into a file. Callers open a
 * file with an encoding string, push frames, then close and dispose the writer. When
 * LocalRegistry.OverrideEncoding is set, the encoding is rebuilt first so an mpeg4 video codec can
 * be swapped for a hardware one. Each pushed frame can gain two downmix channels, and closing logs
 * writer statistics before flushing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using System.Text;
using MFORMATSLib;
using Microsoft.Extensions.Logging;

namespace EVTEVO.StreamingAPI.MFormats.Core
{
    internal class CoreMFormatsFileWriter : ICoreFrameSink
    {
        /// <summary>
        /// Both strings start with a space; splitting on spaces yields an empty first token, which
        /// the '=' filter drops.
        /// </summary>
        public const string DEFAULT_VIDEO_ENCODING = " format='mp4' video::codec='mpeg4' video::b='5M' audio::codec='aac'";
        public const string DEFAULT_AUDIO_ENCODING = " format='ogg'";

        private bool _isDisposed;
        private GlobalConfiguration GlobalConfig { get; }
        private string Name { get; }
        private bool IsMaster { get; }
        private bool InsertDownmix { get; }

        private ILogger Log { get; } = LogManager.GetCurrentClassLogger();
        
        private MFWriterClass Writer { get; set; } = new MFWriterClass();

        public CoreMFormatsFileWriter(GlobalConfiguration globalconfig, string name, bool isMaster, bool insertDownmix)
        {
            GlobalConfig = globalconfig;
            Name = name;
            IsMaster = isMaster;
            InsertDownmix = insertDownmix;
        }

        /// <summary>
        /// Splits on spaces and then on '=', keeping quotes in values: "format='mp4' video::b='5M'"
        /// gives format → 'mp4' and video::b → '5M'. Tokens without '=' are dropped, and a repeated
        /// key makes ToDictionary throw.
        /// </summary>
        private Dictionary<string, string> EncodingToDictionary(string encoding)
        {
            return encoding.Split(' ').Where(x => x.Contains('='))
                .Select(x => x.Split('=')).ToDictionary(x => x[0], x => x[1]);
        }

        private void LogCodecs(string format)
        {
            SetFormat(format);
            DumpCodecs();
        }

        private void SetFormat(string format)
        {
            var index = GetFormatIndex(format);
            Writer.WriterOptionSetByIndex(eMFWriterOption.eMFWO_Format, index, out var _);
        }

        /// <summary>
        /// Returns the index of the format whose name matches exactly, or 0, the first format, when
        /// none does.
        /// </summary>
        private int GetFormatIndex(string format)
        {
            Writer.WriterOptionGetCount(eMFWriterOption.eMFWO_Format, out var count);
            for (var x = 0; x < count; ++x)
            {
                Writer.WriterOptionGetByIndex(eMFWriterOption.eMFWO_Format, x, out var n, out var d);
                if (n == format)
                    return x;
            }

            return 0;
        }

        private void DumpCodecs()
        {
            var sb = new StringBuilder("Available video codecs...\n");
            Writer.WriterOptionGetCount(eMFWriterOption.eMFWO_VideoCodec, out var count);
            for (var x = 0; x < count; ++x)
            {
                Writer.WriterOptionGetByIndex(eMFWriterOption.eMFWO_VideoCodec, x, out var n, out var d);
                sb.Append("\t" + n + ":\t" + d + "\n");
            }

            Log.LogInformation(sb.ToString());
        }

        /// <summary>
        /// Returns the input untouched unless OverrideEncoding is set; otherwise it rebuilds the
        /// string pair by pair, changing only video::codec. With n264 available,
        /// DEFAULT_VIDEO_ENCODING becomes "format='mp4' video::codec='n264' video::b='5M'
        /// audio::codec='aac'" in dictionary order.
        /// </summary>
        private string TransformEncodingString(string original)
        {
            if (LocalRegistry.OverrideEncoding == false)
                return original;

            var encoding = EncodingToDictionary(original);

            // The format is switched to mp4 before GetVideoCodec reads the codec list.
            SetFormat("mp4");
            var sb = new StringBuilder();
            foreach (var item in encoding)
            {
                switch (item.Key)
                {
                    case "format":
                        sb.Append(item.Key + "=" + item.Value);
                        break;

                    case "video::codec":
                        // GetVideoCodec returns the name unquoted, so quotes are added back here.
                        sb.Append(" " + item.Key + "='" + GetVideoCodec(item.Value) + "'");
                        break;

                    default:
                        sb.Append(" " + item.Key + "=" + item.Value);
                        break;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the value still quoted. Anything but 'mpeg4' in any letter case comes back with its
        /// quotes stripped. For 'mpeg4' with UseHardwareAcceleration on, the first of n264, q264hw
        /// and mpeg4 that the writer lists wins; otherwise, or when none is listed, the answer is
        /// mpeg4.
        /// </summary>
        private string GetVideoCodec(string value)
        {
            if (value.ToUpper() != "'MPEG4'")
                return value.Trim('\'');

            if (LocalRegistry.UseHardwareAcceleration)
            {
                var available = BuildVideoCodecList();
                var fastChoices = new List<string>();
                fastChoices.Add("n264"); // Nvidia
                fastChoices.Add("q264hw"); // QSV
                fastChoices.Add("mpeg4");

                foreach (var item in fastChoices)
                {
                    if (available.Contains(item))
                        return item;
                }
            }

            return "mpeg4";
        }

        private List<string> BuildVideoCodecList()
        {
            var available = new List<string>();
            Writer.WriterOptionGetCount(eMFWriterOption.eMFWO_VideoCodec, out var count);
            for (var x = 0; x < count; ++x)
            {
                Writer.WriterOptionGetByIndex(eMFWriterOption.eMFWO_VideoCodec, x, out var n, out var d);
                available.Add(n);
            }

            return available;
        }

        private bool PropertyPlayable
        {
            set => Writer.PropsSet("play_while_rec", value ? "true" : "false");
        }

        private bool PropertyExternalProcess
        {
            set => Writer.PropsSet("external_process", value ? "true" : "false");
        }

        public void SetIsPlayable(bool isPlayable) => PropertyPlayable = isPlayable;

        /// <summary>
        /// Only true has an effect, turning external_process off; false leaves the property
        /// unchanged.
        /// </summary>
        public void SetFastTranscode(bool fastTranscode)
        {
            if (fastTranscode) PropertyExternalProcess = false;
        }

        /// <summary>
        /// Logging codecs also switches the writer format to mp4 before the file is opened. Returns
        /// itself, so this writer is the sink.
        /// </summary>
        public ICoreFrameSink OpenFile(string filename, string encoding)
        {
            if (LocalRegistry.LogCodecs)
                LogCodecs("mp4");

            encoding = TransformEncodingString(encoding);
            Writer.WriterSet(filename, 0, encoding);

            return this;
        }

        public void CloseFile(ICoreFrameSink sink)
        {
            /*
             * Passing "0" prefers the MFWriter to wait on
             * all frames to be completed (flushed). This
             * might take a little while (maybe several
             * seconds). If a faster close is desired,
             * use "1" instead.
             */
            Log.LogInformation(DiagnosticStatsDumper.DumpStats(Writer, Name));
            Writer.WriterClose(0);
        }

        private void DumpStats()
        {
            var sb = new StringBuilder("Writer stats for: " + Name + "\n");
            Writer.PropsGetCount("stat", out var count);
            for (var x = 0; x < count; ++x)
            {
                Writer.PropsGetByIndex("stat", x, out var k, out var v, out var _);
                sb.AppendLine("\t" + k + ": " + v);
            }

            Log.LogInformation(sb.ToString());
        }

        /// <summary>
        /// The downmix is applied to the caller's frame object in place. Master writers pass -1 to
        /// ReceiverFramePut, others 0.
        /// </summary>
        public void PushFrame(ICoreFrame frame)
        {
            if (InsertDownmix)
                frame.InsertDownmix();

            frame.PushTo(Writer, IsMaster);
        }

        public string DumpDiagnostics() => DiagnosticStatsDumper.DumpStats(Writer, Name);

        /// <summary>
        /// A second call does nothing. The writer reference is cleared, so no other method works
        /// after disposal.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;

            Writer.MFClose();
            if (Marshal.IsComObject(Writer)) Marshal.ReleaseComObject(Writer);
            Writer = null;
        }
    }
}
