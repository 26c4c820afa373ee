/*
 * Reads and writes a sequence of media segments under a MediaSegments element in the media
 * segments namespace. ReadXml clears the list and deserializes each MediaSegment child with an
 * XmlSerializer for MediaSegmentInfo, which consumes that child whole. WriteXml serializes each
 * segment as its own element and writes no children for an empty list.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace EVTEVO.UniViewer.Core.Entities.JVL
{
    [XmlRoot(ElementName = "MediaSegments", Namespace = "http://schemas.evtevo.com/mediasegments/2010")]
    public class MediaSegmentInfoList : IXmlSerializable
    {
        public MediaSegmentInfoList() => MediaSegments = new List<MediaSegmentInfo>();
        /// <summary>
        /// Stores the given list itself, so later changes made through either reference are seen by
        /// both.
        /// </summary>
        public MediaSegmentInfoList(List<MediaSegmentInfo> mediaSegments) => MediaSegments = mediaSegments;

        [XmlArray("MediaSegments")]
        [XmlArrayItem("MediaSegment")]
        public List<MediaSegmentInfo> MediaSegments { get; }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            MediaSegments.Clear();

            if (!reader.IsEmptyElement)
            {
                if (reader.Read())
                {
                    while (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "MediaSegment")
                    {
                        var ser = new XmlSerializer(typeof(MediaSegmentInfo));
                        var info = (MediaSegmentInfo)ser.Deserialize(reader);
                        MediaSegments.Add(info);
                    }

                    // Closes the outer element so the reader ends just past it, matching the
                    // empty-element branch.
                    reader.ReadEndElement();
                }
            }
            else
            {
                reader.Read();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            if (MediaSegments.Count > 0)
            {
                foreach (var mediaSegment in MediaSegments)
                {
                    var ser = new XmlSerializer(typeof(MediaSegmentInfo));
                    ser.Serialize(writer, mediaSegment);
                }
            }
        }
    }
}
