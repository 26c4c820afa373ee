/*
 * Reads a tab-separated transcript file into TranscriptData. Each kept line becomes one entry made
 * of a start time, an end time and the text.
 */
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
            // Splits on colons only, so "00:01:02:5" gives four parts for
            // TranscriptTime.FromParts, which decides how they become a TimeSpan.
            return TranscriptTime.FromParts(str.Split(':'), path);
        }
        public TranscriptData Load(string path)
        {
            TranscriptData data = new TranscriptData();

            String[] lines = File.ReadAllLines(path);
            foreach (String line in lines)
            {
                // Lines starting with "enCaption" and empty lines are skipped. Every other line
                // must split into exactly three tab fields, or the whole load fails with
                // TranscriptParsingException.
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
