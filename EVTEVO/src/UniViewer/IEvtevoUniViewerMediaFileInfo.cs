using System;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// UniViewer file interface.
    /// </summary>
    public interface IEvtevoUniViewerMediaFileInfo
    {
        /// <summary>
        /// Gets the filename.
        /// </summary>
        /// <value>The filename.</value>
        string Filename { get; }

        /// <summary>
        /// Gets the path.
        /// </summary>
        /// <value>The path.</value>
        string Path { get; }

        /// <summary>
        /// Gets the time created.
        /// </summary>
        /// <value>The time created.</value>
        DateTime TimeCreated { get; }

        /// <summary>
        /// Gets the time modified.
        /// </summary>
        /// <value>The time modified.</value>
        DateTime TimeModified { get; }

        /// <summary>
        /// Gets the size.
        /// </summary>
        /// <value>The size.</value>
        long Size { get; }
    }
}
