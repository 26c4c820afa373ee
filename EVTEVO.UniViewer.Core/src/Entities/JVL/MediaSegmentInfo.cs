/*
 * Describes one recorded media segment for XML serialization: identifiers, file name and path,
 * start and end times, a duration, a hash, its storage locations and its name-value attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EVTEVO.UniViewer.Core.Entities.JVL
{
    [Serializable]
    [XmlRoot(ElementName = "MediaSegment")]
    public class MediaSegmentInfo
    {
        public string RecordingId { get; set; }
        public string FileName { get; set; }
        public string Path { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public int Duration { get; set; }

        public string Hash { get; set; }

        /// <summary>
        /// Get-only, but XmlSerializer fills a collection property by adding items to the existing
        /// list.
        /// </summary>
        [XmlArray("Locations")]
        [XmlArrayItem("Location")]
        public List<MediaLocation> Locations { get; } = new List<MediaLocation>();
        [XmlArray("Attributes")]
        [XmlArrayItem("Attribute")]
        public List<MediaSegmentAttributeInfo> Attributes { get; set; } = new List<MediaSegmentAttributeInfo>();
    }
}
