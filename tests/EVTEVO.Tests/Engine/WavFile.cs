/*
 * Writes and reads minimal 16-bit PCM WAV files, so engine tests can produce input and check
 * output without going through the engine. Save writes a 44-byte header followed by interleaved
 * samples. Load walks the RIFF chunks, takes the format fields from "fmt " and de-interleaves the
 * "data" chunk into one array per channel.
 */
using System;
using System.IO;
using System.Text;

namespace EVTEVO.Tests.Engine
{
    /// <summary>
    /// Small 16-bit PCM WAV files for engine tests: written at run time, read back independently of
    /// the engine. Samples are held per channel.
    /// </summary>
    internal sealed class WavFile
    {
        public int SampleRate { get; }
        public short[][] Channels { get; }
        /// <summary>
        /// Samples per channel, taken from the first channel only; with no channels it is 0.
        /// </summary>
        public int Length => Channels.Length == 0 ? 0 : Channels[0].Length;

        public WavFile(int sampleRate, short[][] channels)
        {
            SampleRate = sampleRate;
            Channels = channels;
        }

        /// <summary>A distinct tone per channel (440 Hz, 660 Hz, ...) at half scale.</summary>
        public static WavFile Tones(int channels, int sampleRate, double seconds)
        {
            // For example, 48000 Hz for 0.5 s gives 24000 samples; a fractional sample count is
            // truncated.
            var length = (int)(sampleRate * seconds);
            var data = new short[channels][];
            for (var c = 0; c < channels; c++)
            {
                data[c] = new short[length];
                for (var i = 0; i < length; i++)
                    data[c][i] = (short)(16000 * Math.Sin(2 * Math.PI * 220 * (c + 2) * i / sampleRate));
            }
            return new WavFile(sampleRate, data);
        }

        public void Save(string path)
        {
            var channels = Channels.Length;
            using (var w = new BinaryWriter(File.Create(path)))
            {
                // Two bytes per sample per channel: 2 channels × 1000 samples gives 4000 bytes.
                var dataBytes = Length * channels * 2;
                w.Write(Encoding.ASCII.GetBytes("RIFF"));
                // The RIFF size counts everything after this field: the remaining 36 header bytes
                // plus the data, e.g. 4036 for 4000 data bytes.
                w.Write(36 + dataBytes);
                w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                // A 16-byte fmt body follows, starting with format tag 1 for integer PCM.
                w.Write(16);
                w.Write((short)1);
                w.Write((short)channels);
                w.Write(SampleRate);
                // Byte rate, then block align (bytes per frame), then bits per sample.
                w.Write(SampleRate * channels * 2);
                w.Write((short)(channels * 2));
                w.Write((short)16);
                w.Write(Encoding.ASCII.GetBytes("data"));
                w.Write(dataBytes);
                // Samples are interleaved frame by frame, channel 0 first, as WAV requires.
                for (var i = 0; i < Length; i++)
                    for (var c = 0; c < channels; c++)
                        w.Write(Channels[c][i]);
            }
        }

        public static WavFile Load(string path)
        {
            using (var r = new BinaryReader(File.OpenRead(path)))
            {
                if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "RIFF") throw new InvalidDataException("Not RIFF");
                // The RIFF size is skipped; chunks are then read in turn until "data" is found.
                r.ReadInt32();
                if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE") throw new InvalidDataException("Not WAVE");
                int channels = 0, rate = 0, bits = 0;
                while (true)
                {
                    var id = Encoding.ASCII.GetString(r.ReadBytes(4));
                    // A file that ends before any data chunk fails here with EndOfStreamException.
                    var size = r.ReadInt32();
                    if (id == "fmt ")
                    {
                        var fmt = r.ReadBytes(size);
                        // Offsets inside the fmt body: channel count at 2, sample rate at 4 and
                        // bits per sample at 14.
                        channels = BitConverter.ToInt16(fmt, 2);
                        rate = BitConverter.ToInt32(fmt, 4);
                        bits = BitConverter.ToInt16(fmt, 14);
                    }
                    else if (id == "data")
                    {
                        // Only 16-bit data is accepted; a data chunk that comes before any fmt
                        // chunk leaves bits at 0 and is refused here.
                        if (bits != 16) throw new InvalidDataException($"{bits}-bit WAV");
                        // For example, 4000 bytes over 2 channels gives 1000 samples per channel.
                        var length = size / (2 * channels);
                        var data = new short[channels][];
                        for (var c = 0; c < channels; c++) data[c] = new short[length];
                        for (var i = 0; i < length; i++)
                            for (var c = 0; c < channels; c++)
                                data[c][i] = r.ReadInt16();
                        return new WavFile(rate, data);
                    }
                    else
                    {
                        // Other chunks are skipped, plus one pad byte when their size is odd,
                        // since RIFF chunks are word-aligned.
                        r.ReadBytes(size + (size & 1));
                    }
                }
            }
        }
    }
}
