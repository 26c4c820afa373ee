/*
 * Reads and writes the name-value attributes of a media segment. ReadXml clears the list, then
 * creates a MediaSegmentAttributeInfo for each Attribute child and lets it read its own Name and
 * Value. It stops at the first node that is not an Attribute element. WriteXml wraps each item in
 * an Attribute element, because the item writes only its inner content.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace EVTEVO.UniViewer.Core.Entities.JVL
{
    [XmlRoot(ElementName = "MediaSegment", Namespace = "http://schemas.evtevo.com/mediasegments/2010")]
    public class MediaSegmentAttributeInfoList : IXmlSerializable
    {
        public MediaSegmentAttributeInfoList() => Attributes = new List<MediaSegmentAttributeInfo>();
        public MediaSegmentAttributeInfoList(IList<MediaSegmentAttributeInfo> attributes) => Attributes = attributes;

        public IList<MediaSegmentAttributeInfo> Attributes { get; }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            Attributes.Clear();

            if (!reader.IsEmptyElement)
            {
                if (reader.Read())
                {
                    while (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Attribute")
                    {
                        var info = new MediaSegmentAttributeInfo();
                        info.ReadXml(reader);
                        Attributes.Add(info);
                    }

                    // Closes the list element; each item's ReadXml has already consumed its own
                    // end tag.
                    reader.ReadEndElement();
                }
            }
            else
            {
                // An empty list element has no children, so Read simply steps past it.
                reader.Read();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            if (Attributes.Count > 0)
            {
                foreach (var attribute in Attributes)
                {
                    writer.WriteStartElement("Attribute");
                    attribute.WriteXml(writer);
                    writer.WriteEndElement();
                }
            }
        }
    }
}
