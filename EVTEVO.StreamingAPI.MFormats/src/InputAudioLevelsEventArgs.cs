/*
 * Builds a converter from a loudness snapshot to AudioLevelsEventArgs that copies the first
 * numchannels VU peak values. When hasDownmix is set, it first skips two leading entries. The
 * array handed on holds these peak values.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using EVTEVO.StreamingAPI.Graph;

using MFObject = MFORMATSLib.M_AUDIO_LOUDNESS;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class InputAudioLevelsEventArgs
    {
        public static Func<MFObject, AudioLevelsEventArgs> CreateFn(
            int numchannels,
            bool hasDownmix)
            => (levels) =>
            {
                float[] rms = new float[numchannels];
                float[] peaks = hasDownmix
                    ? levels.arrVUPeaks.Skip(2).Take(numchannels).ToArray()
                    : levels.arrVUPeaks.Take(numchannels).ToArray();
                // If fewer peaks are available than numchannels, the rest stay 0. Example: 6
                // channels with 4 peaks gives two trailing zeros.
                peaks.CopyTo(rms, 0);

                return new AudioLevelsEventArgs(rms);
            };
    }
}
