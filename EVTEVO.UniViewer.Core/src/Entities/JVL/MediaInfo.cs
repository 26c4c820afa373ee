/*
 * Describes one media item for XML serialization: a source path, device and item identifiers, a
 * frame size, an incomplete flag, and its segments written as MediaSegment elements under
 * MediaSegments.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EVTEVO.UniViewer.Core.Entities.JVL
{
    [Serializable]
    [XmlRoot(ElementName = "MediaInfo")]
    public class MediaInfo
    {
        public string Path { get; set; }

        public Guid DeviceId { get; set; }

        public Guid MediaInfoId { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }

        public bool Incomplete { get; set; }

        [XmlArray("MediaSegments")]
        [XmlArrayItem("MediaSegment")]
        public List<MediaSegmentInfo> Segments { get; set; } = new List<MediaSegmentInfo>();
    }
}
