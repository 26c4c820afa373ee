using EVTEVO.UniViewer.Core.Exceptions;
using System;
using System.Linq;

namespace EVTEVO.UniViewer.Core.TranscriptLoaders
{
    /// <summary>
    /// Reads a transcript time split into hours, minutes, seconds and a fraction of one to four
    /// digits, which is a decimal fraction of a second: "5" is 500 ms, "25" is 250 ms.
    /// </summary>
    internal static class TranscriptTime
    {
        public static TimeSpan FromParts(String[] parts, String path)
        {
            // A non-numeric part is reported as a parse error of the file, like a wrong count.
            var pieces = parts.Select(x => int.TryParse(x, out var n) ? n : throw new TranscriptParsingException(path)).ToList();
            if (pieces.Count != 4)
                throw new TranscriptParsingException(path);
            long fractionTicks = pieces[3] * TimeSpan.TicksPerSecond / (long)Math.Pow(10, parts[3].Trim().Length);
            return new TimeSpan(0, pieces[0], pieces[1], pieces[2]) + TimeSpan.FromTicks(fractionTicks);
        }
    }
}
