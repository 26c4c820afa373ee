/*
 * Reads and writes a Parties element that holds Party entries. ReadXml clears the list, then
 * creates a PartyInfo for each Party child and lets it read its own fields and end tag. It stops
 * at the first node that is not a Party element. WriteXml wraps each entry in a Party element,
 * because PartyInfo writes only its content.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace EVTEVO.UniViewer.Core.Entities.JVL
{
    [XmlRoot(ElementName = "Parties")]
    public class PartyInfoList : IXmlSerializable
    {
        public PartyInfoList() =>
            Parties = new List<PartyInfo>();
        public PartyInfoList(IList<PartyInfo> parties) =>
            Parties = parties;

        public IList<PartyInfo> Parties { get; }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            Parties.Clear();

            if (!reader.IsEmptyElement)
            {
                if (reader.Read())
                {
                    while (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Party")
                    {
                        var info = new PartyInfo();
                        info.ReadXml(reader);
                        Parties.Add(info);
                    }

                    // Closes the Parties element so the reader ends just past it.
                    reader.ReadEndElement();
                }
            }
            else
            {
                // An empty Parties element holds no entries, so Read steps past it.
                reader.Read();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            if (Parties.Count > 0)
            {
                foreach (var info in Parties)
                {
                    writer.WriteStartElement("Party");
                    info.WriteXml(writer);
                    writer.WriteEndElement();
                }
            }
        }
    }
}
