/*
 * Reads and writes a party's name fields, external identifier and birth date as child elements.
 * ReadXml expects them in a fixed order: FirstName, LastName, MiddleInitial, Prefix, Suffix,
 * ExternalIdentifier, BirthDate. Each field is optional, and an absent one keeps its prior value.
 * WriteXml writes all seven fields in that same order, so its own output reads back in full.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace EVTEVO.UniViewer.Core.Entities.JVL
{
    [XmlRoot(ElementName = "Party")]
    public class PartyInfo : IXmlSerializable
    {
        public Guid PartyId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleInitial { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public string ExternalIdentifier { get; set; }
        public DateTime BirthDate { get; set; }

        public XmlSchema GetSchema()
        {
            return (null);
        }

        public void ReadXml(XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                if (reader.Read())
                {
                    // Each MoveToContent skips whitespace and comments, so the name test sees the
                    // next element.
                    if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "FirstName")
                    {
                        FirstName = reader.ReadElementString("FirstName");
                    }
                    if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "LastName")
                    {
                        LastName = reader.ReadElementString("LastName");
                    }
                    if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "MiddleInitial")
                    {
                        MiddleInitial = reader.ReadElementString("MiddleInitial");
                    }
                    if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Prefix")
                    {
                        Prefix = reader.ReadElementString("Prefix");
                    }
                    if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Suffix")
                    {
                        Suffix = reader.ReadElementString("Suffix");
                    }
                    if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "ExternalIdentifier")
                    {
                        ExternalIdentifier = reader.ReadElementString("ExternalIdentifier");
                    }
                    if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "BirthDate")
                    {
                        // Parses the element's content as an XML dateTime and moves past its end
                        // tag.
                        BirthDate = reader.ReadElementContentAsDateTime();
                    }

                    // Skips trailing whitespace so that ReadEndElement lands on the closing tag of
                    // the party element.
                    reader.MoveToContent();
                    reader.ReadEndElement();
                }
            }
            else
            {
                // An empty element has no fields; reading past it leaves the reader on the next
                // sibling as for a full one.
                reader.Read();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // A null field is written as an empty element, and on reading it comes back as an
            // empty string rather than null.
            writer.WriteElementString("FirstName", FirstName);
            writer.WriteElementString("LastName", LastName);
            writer.WriteElementString("MiddleInitial", MiddleInitial);
            writer.WriteElementString("Prefix", Prefix);
            writer.WriteElementString("Suffix", Suffix);
            writer.WriteElementString("ExternalIdentifier", ExternalIdentifier);
            // Written through WriteValue so the date takes the XML dateTime form, which is the
            // form ReadElementContentAsDateTime parses back.
            writer.WriteStartElement("BirthDate");
            writer.WriteValue(BirthDate);
            writer.WriteEndElement();
        }
    }
}
