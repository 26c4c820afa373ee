using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EVTEVO.UniViewer.Core.Entities.JVL
{
    /// <summary>
    /// A named group of parties in a session (judge, clerk, witnesses...), shown in Order.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "MasterGroup")]
    public class MasterGroupInfo
    {
        public Guid MasterGroupId { get; set; }
        public string Name { get; set; }
        public int Order { get; set; }
        public bool IsLoggable { get; set; }

        [XmlArray("Parties")]
        [XmlArrayItem("Party")]
        public List<PartyInfo> Parties { get; set; } = new List<PartyInfo>();
    }
}
