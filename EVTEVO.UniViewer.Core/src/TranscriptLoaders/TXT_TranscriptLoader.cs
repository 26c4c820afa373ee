using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EVTEVO.UniViewer.Core.TranscriptLoaders
{
    /// <summary>
    /// TextFile
    /// </summary>
    public class TXT_TranscriptLoader : ITranscriptLoader
    {
        /// <summary>
        /// hh:mm:ss:tttt or hh:mm:ss:ttt or hh:mm:ss:tt or hh:mm:ss:t
        /// </summary>
        private TimeSpan ToTimeSpan(String str, String path)
        {
            // A non-numeric part is reported as a parse error of the file, like a wrong count.
            List<int> pieces = str.Split(':').Select(x => int.TryParse(x, out var n) ? n : throw new TranscriptParsingException(path)).ToList();
            if (pieces.Count() != 4)
                throw new TranscriptParsingException(path);
            int fractionDigits = str.Split(':')[3].Trim().Length;
            long fractionTicks = pieces[3] * TimeSpan.TicksPerSecond / (long)Math.Pow(10, fractionDigits);
            return new TimeSpan(0, pieces[0], pieces[1], pieces[2]) + TimeSpan.FromTicks(fractionTicks);
        }
        /// <summary>
        /// Blank lines and "enCaption" header lines are skipped. Every other line must be start,
        /// end and text separated by tabs, so a tab inside the text makes the file fail.
        /// </summary>
        public TranscriptData Load(string path)
        {
            TranscriptData data = new TranscriptData();

            String[] lines = File.ReadAllLines(path);
            foreach (String line in lines)
            {
                if (line.StartsWith("enCaption")) continue;
                if (line == string.Empty) continue;

                String[] pieces = line.Split('\t');
                if (pieces.Count() != 3)
                    throw new TranscriptParsingException(path);

                data.Data.Add(new TranscriptEntry
                {
                    Start = ToTimeSpan(pieces[0], path),
                    End = ToTimeSpan(pieces[1], path),
                    Content = pieces[2]
                });
            }
            return data;
        }
    }
}
