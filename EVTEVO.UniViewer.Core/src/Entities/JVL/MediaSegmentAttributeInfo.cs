using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace EVTEVO.UniViewer.Core.Entities.JVL
{
    /// <summary>
    /// Reads and writes Name and Value as child elements; the caller owns the surrounding
    /// "Attribute" element.
    /// </summary>
    public class MediaSegmentAttributeInfo : IXmlSerializable
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public XmlSchema GetSchema()
        {
            return (null);
        }

        public void ReadXml(XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                // The order is fixed: Name must come before Value, or ReadElementString throws.
                if (reader.Read())
                {
                    Name = reader.ReadElementString("Name");
                    Value = reader.ReadElementString("Value");

                    // Consumes this item's closing tag, leaving the reader on the next sibling.
                    reader.ReadEndElement();
                }
            }
            else
            {
                // An empty element has no Name or Value; reading past it leaves the reader on the
                // next sibling as for a full one.
                reader.Read();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("Name", Name);
            writer.WriteElementString("Value", Value);
        }
    }
}
