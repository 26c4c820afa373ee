/*
 * Reads a WebVTT or SubRip file into TranscriptData. It finds each timing line containing "-->"
 * and takes the line after it as that entry's text.
 */
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Exceptions;
using System;
using System.IO;
using System.Linq;

namespace EVTEVO.UniViewer.Core.TranscriptLoaders
{
    /// <summary>
    /// WebVTT or SubRip Subtitle file
    /// </summary>
    public class VTT_SRT_TranscriptLoader : ITranscriptLoader
    {
        /// <summary>
        /// hh:mm:ss.tttt or hh:mm:ss.ttt or hh:mm:ss.tt or hh:mm:ss.t
        /// hh:mm:ss,tttt or hh:mm:ss,ttt or hh:mm:ss,tt or hh:mm:ss,t
        /// </summary>
        private TimeSpan ToTimeSpan(String str, String path)
        {
            // Splitting on ':', ',' and '.' lets both "00:00:01.500" and "00:00:01,500" become the
            // same four parts.
            return TranscriptTime.FromParts(str.Split(':', ',', '.'), path);
        }
        public TranscriptData Load(string path)
        {
            TranscriptData data = new TranscriptData();

            String[] lines = File.ReadAllLines(path);
            for (int i = 0; i < lines.Count(); i++)
            {
                var line = lines[i];

                if (line.Contains("-->"))
                {
                    // A timing line at the very end of the file has no text line after it, so the
                    // loop ends without adding an entry.
                    if (i + 1 == lines.Count()) break;
                    // Only one text line is taken; later lines of the same cue are skipped because
                    // they contain no "-->".
                    var content = lines[i + 1];
                    // Splits on single spaces, so "00:00:01.000 --> 00:00:02.000" yields three
                    // pieces with the arrow in the middle. Cue settings after the end time, or
                    // doubled spaces, give more pieces and fail the load.
                    var pieces = line.Split(' ');
                    if (pieces.Count() != 3)
                        throw new TranscriptParsingException(path);

                    data.Data.Add(new TranscriptEntry
                    {
                        Start = ToTimeSpan(pieces[0], path),
                        End = ToTimeSpan(pieces[2], path),
                        Content = content
                    });
                }
            }
            return data;
        }
    }
}
