using EVTEVO.UniViewer.Core.Entities;

namespace EVTEVO.UniViewer.Core.TranscriptLoaders
{
    /// <summary>
    /// Loads a transcript from a file path into memory.
    /// </summary>
    public interface ITranscriptLoader
    {
        /// <summary>
        /// Reads in a transcript and stores it in memory in the form of a 
        /// TranscriptData object.
        /// </summary>
        TranscriptData Load(string path);
    }
}
