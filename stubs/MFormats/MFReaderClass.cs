// Stand-in for the MFormats SDK's file reader (MFReaderClass). It reads PCM WAV files only, from a
// local path or from an sftp:// URL with the user and password in it (as SFTP sessions hand them),
// through NAudio.Core, and hands out 1/30 s frames of their samples as 16-bit audio with no video.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using NAudio.Wave;

namespace MFORMATSLib
{
    public class MFReaderClass : MFPropsBase, IMFReader
    {
        private const double FramesPerSecond = 30.0;
        private readonly object _lock = new object();
        private WaveFileReader _file;
        private ISampleProvider _samples;
        private int _channels;
        private int _sampleRate;
        private long _totalSamples;
        private long _position;

        public void ReaderOpen(string bsFileName, string bsHints)
        {
            lock (_lock)
            {
                CloseFile();
                try
                {
                    if (!IsSftp(bsFileName) && !File.Exists(bsFileName))
                        throw new FileNotFoundException("File not found", bsFileName);
                    _file = IsSftp(bsFileName) ? new WaveFileReader(ReadSftp(bsFileName)) : new WaveFileReader(bsFileName);
                    var encoding = _file.WaveFormat.Encoding;
                    if (encoding != WaveFormatEncoding.Pcm && encoding != WaveFormatEncoding.IeeeFloat && encoding != WaveFormatEncoding.Extensible)
                        throw new InvalidDataException($"Unsupported WAV encoding {encoding}");
                    _samples = _file.ToSampleProvider();
                }
                catch (Exception e)
                {
                    CloseFile();
                    throw new COMException($"MFReader: cannot open '{bsFileName}': {e.Message}", e);
                }

                _channels = _file.WaveFormat.Channels;
                _sampleRate = _file.WaveFormat.SampleRate;
                _totalSamples = _file.Length / _file.WaveFormat.BlockAlign;
                _position = 0;
                FillInfo(bsFileName);
            }
        }

        public void ReaderClose()
        {
            lock (_lock)
            {
                CloseFile();
            }
        }

        public void ReaderDurationGet(out double pdblDuration)
        {
            lock (_lock)
            {
                pdblDuration = _sampleRate > 0 ? (double)_totalSamples / _sampleRate : 0;
            }
        }

        public void SourceAVPropsGet(ref M_AV_PROPS pAVProps)
        {
            lock (_lock)
            {
                pAVProps.vidProps = new M_VID_PROPS();
                pAVProps.audProps = _file == null ? new M_AUD_PROPS() : OutputProps(ChannelMap().Count);
            }
        }

        /// <summary>A "rate=" hint other than 1 moves the read position rate times one frame per frame.</summary>
        public void SourceFrameGet(long maxWait, out MFFrame ppFrame, string bsHints)
        {
            lock (_lock)
            {
                ThrowIfClosed();
                var frameSamples = FrameSamples;
                var start = _position;
                ppFrame = ReadFrame(start, frameSamples);
                var rate = HintRate(bsHints);
                _position = Math.Min(_totalSamples, start + Math.Max(1, (long)Math.Round(frameSamples * rate)));
                ppFrame.IsLast = _position >= _totalSamples;
            }
        }

        public void SourceFrameConvertedGet(ref M_AV_PROPS pAVProps, long maxWait, out MFFrame ppFrame, string bsHints)
            => SourceFrameGet(maxWait, out ppFrame, bsHints);

        public void SourceFrameGetByTime(double dblTime, long maxWait, out MFFrame ppFrame, string bsHints)
        {
            lock (_lock)
            {
                ThrowIfClosed();
                _position = Math.Max(0, Math.Min(_totalSamples, (long)(dblTime * _sampleRate)));
            }
            SourceFrameGet(maxWait, out ppFrame, "");
        }

        private int FrameSamples => Math.Max(1, (int)Math.Round(_sampleRate / FramesPerSecond));

        private M_AUD_PROPS OutputProps(int channels) => new M_AUD_PROPS
        {
            nChannels = channels,
            nSamplesPerSec = _sampleRate,
            nBitsPerSample = 16
        };

        private System.Collections.Generic.List<int[]> ChannelMap() => AudioMath.ParseChannelMap(Props.Get("audio_channels"), _channels);

        /// <summary>Reads count samples at start (silence past the end) and applies the channel map and gains.</summary>
        private MFFrame ReadFrame(long start, int count)
        {
            var source = new short[count * _channels];
            if (start < _totalSamples)
            {
                _file.Position = start * _file.WaveFormat.BlockAlign;
                var wanted = (int)Math.Min(count, _totalSamples - start) * _channels;
                var buffer = new float[wanted];
                var read = 0;
                while (read < wanted)
                {
                    var n = _samples.Read(buffer, read, wanted - read);
                    if (n <= 0) break;
                    read += n;
                }
                for (var i = 0; i < read; i++)
                    source[i] = (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, Math.Round(buffer[i] * 32768f)));
            }

            var map = ChannelMap();
            var output = AudioMath.Remap(source, _channels, map, count);
            var original = AudioMath.Peaks(output, map.Count);
            AudioMath.ApplyGains(output, map.Count, AudioMath.ParseGains(Props.Get("audio_gain")));
            var peaks = AudioMath.Peaks(output, map.Count);
            return new MFFrame(new M_VID_PROPS(), OutputProps(map.Count), output, original, peaks);
        }

        private static double HintRate(string hints)
        {
            if (string.IsNullOrEmpty(hints)) return 1;
            foreach (var pair in hints.Split(' '))
            {
                var kv = pair.Split('=');
                if (kv.Length == 2 && kv[0].Trim() == "rate" &&
                    double.TryParse(kv[1].Trim('\'', ' '), NumberStyles.Float, CultureInfo.InvariantCulture, out var rate) && rate > 0)
                    return rate;
            }
            return 1;
        }

        private void FillInfo(string path)
        {
            var inv = CultureInfo.InvariantCulture;
            var format = _file.WaveFormat;
            Props.Remove("info");
            Props.Set("info::path", IsSftp(path) ? path : Path.GetFullPath(path));
            Props.Set("info::duration", ((double)_totalSamples / _sampleRate).ToString("R", inv));
            Props.Set("info::audio_tracks", "1");
            Props.Set("info::video_tracks", "0");
            Props.Set("info::kbps_avg", (format.AverageBytesPerSecond * 8 / 1000).ToString(inv));
            Props.Set("info::audio.0::codec", format.Encoding == WaveFormatEncoding.IeeeFloat ? "pcm_f32le" : "pcm_s" + format.BitsPerSample + "le");
            Props.Set("info::audio.0::channels", format.Channels.ToString(inv));
            Props.Set("info::audio.0::sample_rate", format.SampleRate.ToString(inv));
            Props.Set("info::audio.0::bit_rate", (format.AverageBytesPerSecond * 8).ToString(inv));
            foreach (var chunk in _file.ExtraChunks)
            {
                if (chunk.IdentifierAsString != "LIST") continue;
                var data = _file.GetChunkData(chunk);
                if (data.Length < 4 || Encoding.ASCII.GetString(data, 0, 4) != "INFO") continue;
                for (var off = 4; off + 8 <= data.Length;)
                {
                    var id = Encoding.ASCII.GetString(data, off, 4);
                    var size = BitConverter.ToInt32(data, off + 4);
                    if (size < 0 || off + 8 + size > data.Length) break;
                    var text = Encoding.UTF8.GetString(data, off + 8, size).TrimEnd('\0');
                    if (id == "IGNR") Props.Set("info::metadata::genre", text);
                    if (id == "ICMT") Props.Set("info::metadata::comment", text);
                    if (id == "ISBJ") Props.Set("info::metadata::synopsis", text);
                    off += 8 + size + (size & 1);
                }
            }
        }

        private static bool IsSftp(string name) => name.StartsWith("sftp://", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Reads the file that an sftp:// URL names, logging in with the URL's user and password,
        /// whole into memory.
        /// </summary>
        private static Stream ReadSftp(string url)
        {
            var uri = new Uri(url);
            var user = uri.UserInfo.Split(new[] { ':' }, 2);
            using (var client = new Renci.SshNet.SftpClient(uri.Host, uri.IsDefaultPort ? 22 : uri.Port,
                Uri.UnescapeDataString(user[0]), user.Length > 1 ? Uri.UnescapeDataString(user[1]) : ""))
            {
                client.Connect();
                var data = new MemoryStream();
                client.DownloadFile(Uri.UnescapeDataString(uri.AbsolutePath), data);
                data.Position = 0;
                return data;
            }
        }

        private void ThrowIfClosed()
        {
            if (_file == null) throw new COMException("MFReader: no file is open");
        }

        private void CloseFile()
        {
            _file?.Dispose();
            _file = null;
            _samples = null;
            _totalSamples = 0;
            _position = 0;
        }
    }
}
