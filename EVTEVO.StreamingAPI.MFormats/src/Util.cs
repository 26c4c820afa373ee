/*
 * Provides static helpers to join an optional directory to a file name and to map a 0 to 100
 * volume onto decibels.
 */
using System;
using System.IO;

namespace EVTEVO.StreamingAPI.MFormats
{
    class Util
    {
        public static string Filename(string path, string name)
        {
            string Fullname(string s1, string s2)
            {
                // A null or empty path returns the name unchanged rather than passing it to
                // Path.Combine.
                if (string.IsNullOrEmpty(s1)) return s2;
                return Path.Combine(s1, s2);
            }

            return Fullname(path, name);
        }
        public static double VolumeToDb(int volume)
        {
            int Boxin(int v)
            {
                // Clamping to 1 keeps the logarithm finite, so 0 and below give 20 * log10(0.01) =
                // -40 dB. Values of 100 and above give 0 dB.
                v = v < 1   ? 1   : v;
                v = v > 100 ? 100 : v;
                return v;
            }

            double ToAttenuation(int v) // Volume ranges between 0 and 100 (silent..full volume)
            {
                double attenFactor = v / 100.0;
     
                // Math.Log10 gives decibels; e.g. 50 gives 20 * log10(0.5), about -6.0.
                return 20.0 * Math.Log10(attenFactor);
            }

            return ToAttenuation(Boxin(volume));
        }
    }
}
