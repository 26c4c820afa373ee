/*
 * Reads and writes a sequence of JvlPublishSession records under a Masters element in its own XML
 * namespace. ReadXml clears the list, then hands each Master child to an XmlSerializer for
 * JvlPublishSession. It stops at the first node that is not a Master element. WriteXml serializes
 * each record in turn and writes no children for an empty list.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace EVTEVO.UniViewer.Core.Entities.JVL
{
    [XmlRoot(ElementName = "Masters", Namespace = "http://schemas.evtevo.com/masters/2010")]
    public class MasterInfoList : IXmlSerializable
    {
        public MasterInfoList() => Masters = new List<JvlPublishSession>();
        public MasterInfoList(IList<JvlPublishSession> masters) => Masters = masters;

        [XmlArray("Masters")]
        [XmlArrayItem("Master")]
        public IList<JvlPublishSession> Masters { get; }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Clearing first means that reading into a reused object replaces its contents rather
            // than appending to them.
            Masters.Clear();

            if (!reader.IsEmptyElement)
            {
                if (reader.Read())
                {
                    while (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Master")
                    {
                        var ser = new XmlSerializer(typeof(JvlPublishSession));
                        var info = (JvlPublishSession)ser.Deserialize(reader);
                        Masters.Add(info);
                    }

                    // Consumes the closing Masters tag, so the reader ends just past this element,
                    // as it does in the empty-element branch.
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
            if (Masters.Count > 0)
            {
                foreach (var master in Masters)
                {
                    var ser = new XmlSerializer(typeof(JvlPublishSession));
                    ser.Serialize(writer, master);
                }
            }
        }
    }
}
