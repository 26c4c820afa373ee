/*
 * Holds the media info of a single opened file and exposes its file name.
 */
namespace EVTEVO.UniViewer.UI.Models
{
    public class SingleFileDataModel
    {
        public SingleFileDataModel() { }

        public SingleFileDataModel(IEvtevoUniViewerMediaInfo info)
        {
            MediaInfo = info;
        }

        /// <summary>
        /// Reads FileInfo.Filename with null checks at both links, so it is null until media info
        /// with file info is set.
        /// </summary>
        public string FilePath => MediaInfo?.FileInfo?.Filename;

        public IEvtevoUniViewerMediaInfo MediaInfo { get; set; }
    }
}
