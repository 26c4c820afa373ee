/*
 * Reads and writes a flat list of strings as repeated MasterExtraFieldType child elements under a
 * MasterExtraFieldTypes root, using its own IXmlSerializable code instead of default
 * serialization; ReadXml replaces the list contents in place.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace EVTEVO.Publishing.JVL
{
    [XmlRoot(ElementName = "MasterExtraFieldTypes")]
    public class MasterExtraFieldTypesList : IXmlSerializable
    {
        public MasterExtraFieldTypesList()
        {
            ExtraFields = new List<string>();
        }
        /// <summary>
        /// The given list is stored as is, not copied, so a later ReadXml clears and refills the
        /// caller's own list.
        /// </summary>
        public MasterExtraFieldTypesList(IList<string> extraFields)
        {
            ExtraFields = extraFields;
        }
        public IList<string> ExtraFields { get; }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }
        public void ReadXml(System.Xml.XmlReader reader)
        {
            ExtraFields.Clear();
            if (!reader.IsEmptyElement && reader.Read())
            {
                // A child with any other name ends the loop, and ReadEndElement below then throws
                // unless the reader sits on the closing tag.
                while ((reader.MoveToContent() == XmlNodeType.Element) && (reader.LocalName == "MasterExtraFieldType"))
                {
                    ExtraFields.Add(reader.ReadElementString());
                }
                reader.ReadEndElement();
            }
            else
            {
                // An empty root element has no children or end tag, so one Read steps past it.
                reader.Read();
            }
        }

        /// <summary>
        /// Writes only the children; the serializer writes the root element around them, and an
        /// empty list leaves the root empty.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            if (ExtraFields.Count > 0)
            {
                foreach (var val in ExtraFields)
                {
                    writer.WriteElementString("MasterExtraFieldType", val);
                }
            }
        }

    }
}
