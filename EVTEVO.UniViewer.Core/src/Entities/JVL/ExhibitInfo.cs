using System;
using System.Xml.Serialization;

namespace EVTEVO.UniViewer.Core.Entities.JVL
{
    /// <summary>
    /// A file attached to a master; FileName is the name shown, LocalFilePath where it was kept.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "Exhibit")]
    public class ExhibitInfo
    {
        public Guid ExhibitId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string FileName { get; set; }
        public string LocalFilePath { get; set; }
    }
}
