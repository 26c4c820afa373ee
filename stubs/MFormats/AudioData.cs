// Stand-in for the MFormats SDK's audio handling: interleaved PCM held in native memory (the engine
// hands its address to SoundTouch), the "audio_channels" channel map, per-channel gain and VU peaks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace MFORMATSLib
{
    /// <summary>Native memory freed when no frame refers to it any more.</summary>
    internal sealed class NativeAudio
    {
        public IntPtr Ptr { get; }
        public int Bytes { get; }

        public NativeAudio(int bytes)
        {
            Bytes = bytes;
            Ptr = Marshal.AllocHGlobal(Math.Max(bytes, 1));
            var zero = new byte[Math.Min(Math.Max(bytes, 1), 65536)];
            for (var off = 0; off < bytes; off += zero.Length)
                Marshal.Copy(zero, 0, Ptr + off, Math.Min(zero.Length, bytes - off));
            if (bytes > 0) GC.AddMemoryPressure(bytes);
        }

        public static NativeAudio From(short[] samples)
        {
            var audio = new NativeAudio(samples.Length * 2);
            Marshal.Copy(samples, 0, audio.Ptr, samples.Length);
            return audio;
        }

        public static NativeAudio Copy(IntPtr source, int bytes)
        {
            var audio = new NativeAudio(bytes);
            var tmp = new byte[bytes];
            Marshal.Copy(source, tmp, 0, bytes);
            Marshal.Copy(tmp, 0, audio.Ptr, bytes);
            return audio;
        }

        public short[] ToShorts()
        {
            var result = new short[Bytes / 2];
            Marshal.Copy(Ptr, result, 0, result.Length);
            return result;
        }

        public float[] ToFloats()
        {
            var result = new float[Bytes / 4];
            Marshal.Copy(Ptr, result, 0, result.Length);
            return result;
        }

        ~NativeAudio()
        {
            Marshal.FreeHGlobal(Ptr);
            if (Bytes > 0) GC.RemoveMemoryPressure(Bytes);
        }
    }

    internal static class AudioMath
    {
        public const int MaxPeaks = 32;

        public static int BytesPerSample(int bitsPerSample) => bitsPerSample == -32 || bitsPerSample == 32 ? 4 : 2;

        /// <summary>
        /// Parses a channel map such as "0+2,1+3,-1,0": one output channel per comma-separated entry,
        /// each the sum of the source channels named, "-1" for silence. Entries that name only
        /// channels the source lacks are left out; an empty map keeps every source channel.
        /// </summary>
        public static List<int[]> ParseChannelMap(string map, int sourceChannels)
        {
            var result = new List<int[]>();
            if (string.IsNullOrWhiteSpace(map))
            {
                for (var i = 0; i < sourceChannels; i++) result.Add(new[] { i });
                return result;
            }

            foreach (var entry in map.Split(','))
            {
                var text = entry.Trim();
                if (text.Length == 0) continue;
                var sources = new List<int>();
                var silent = false;
                foreach (var part in text.Split('+'))
                {
                    if (!int.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var index))
                        throw new FormatException($"Bad audio channel map entry '{text}' in '{map}'");
                    if (index < 0) silent = true;
                    else if (index < sourceChannels) sources.Add(index);
                }

                if (sources.Count > 0) result.Add(sources.ToArray());
                else if (silent) result.Add(new int[0]);
            }
            return result;
        }

        public static short[] Remap(short[] source, int sourceChannels, List<int[]> map, int samples)
        {
            var outChannels = map.Count;
            var result = new short[samples * outChannels];
            for (var s = 0; s < samples; s++)
            {
                for (var o = 0; o < outChannels; o++)
                {
                    var sum = 0;
                    foreach (var c in map[o]) sum += source[s * sourceChannels + c];
                    result[s * outChannels + o] = Clamp(sum);
                }
            }
            return result;
        }

        public static float[] Remap(float[] source, int sourceChannels, List<int[]> map, int samples)
        {
            var outChannels = map.Count;
            var result = new float[samples * outChannels];
            for (var s = 0; s < samples; s++)
                for (var o = 0; o < outChannels; o++)
                    foreach (var c in map[o]) result[s * outChannels + o] += source[s * sourceChannels + c];
            return result;
        }

        /// <summary>Gains in dB, comma separated, one per output channel; missing ones are 0 dB.</summary>
        public static double[] ParseGains(string gains)
        {
            if (string.IsNullOrWhiteSpace(gains)) return new double[0];
            var parts = gains.Split(',');
            var result = new double[parts.Length];
            for (var i = 0; i < parts.Length; i++)
                double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result[i]);
            return result;
        }

        public static void ApplyGains(short[] samples, int channels, double[] gainsDb)
        {
            for (var c = 0; c < channels && c < gainsDb.Length; c++)
            {
                if (gainsDb[c] == 0) continue;
                var factor = Math.Pow(10, gainsDb[c] / 20);
                for (var i = c; i < samples.Length; i += channels)
                    samples[i] = Clamp((int)Math.Round(samples[i] * factor));
            }
        }

        public static float[] Peaks(short[] samples, int channels)
        {
            var peaks = new float[MaxPeaks];
            if (channels <= 0) return peaks;
            for (var i = 0; i < samples.Length; i++)
            {
                var c = i % channels;
                if (c >= MaxPeaks) continue;
                var level = Math.Abs(samples[i] / 32768f);
                if (level > peaks[c]) peaks[c] = level;
            }
            return peaks;
        }

        private static short Clamp(int value) =>
            (short)(value > short.MaxValue ? short.MaxValue : value < short.MinValue ? short.MinValue : value);
    }
}
