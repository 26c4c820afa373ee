/*
 * Loader for SAMI transcripts whose Load always throws NotSupportedException, so no SAMI file is
 * ever read.
 */
using EVTEVO.UniViewer.Core.Entities;
using System;

namespace EVTEVO.UniViewer.Core.TranscriptLoaders
{
    /// <summary>
    ///  SAMI subtitle file
    /// </summary>
    public class SMI_TranscriptLoader : ITranscriptLoader
    {
        public TranscriptData Load(string path)
        {
            throw new NotSupportedException("SAMI transcripts are not supported.");
        }
    }
}
