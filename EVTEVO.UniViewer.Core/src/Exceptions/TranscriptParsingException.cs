using System;

namespace EVTEVO.UniViewer.Core.Exceptions
{
    /// <summary>
    /// A transcript file that could not be read; TargetTranscriptFile names it.
    /// </summary>
    public class TranscriptParsingException : Exception
    {
        public TranscriptParsingException(string targetTranscriptFile)
            : base($"The transcript file could not be parsed: {targetTranscriptFile}")
        {
            TargetTranscriptFile = targetTranscriptFile;
        }

        public string TargetTranscriptFile { get; }
    }
}
