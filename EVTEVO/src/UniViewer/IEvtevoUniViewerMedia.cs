namespace EVTEVO.UniViewer
{
    /// <summary>
    /// UniViewer media interface.
    /// </summary>
    public interface IEvtevoUniViewerMedia
    {
        /// <summary>
        /// Gets a media info object from a file.
        /// </summary>
        /// <returns>The media info from file.</returns>
        /// <param name="filename">Filename.</param>
        IEvtevoUniViewerMediaInfo GetMediaInfoFromFile(string filename);
    }
}
