using System;
using System.Xml.Serialization;

namespace EVTEVO.UniViewer.Core.Entities.JVL
{
    /// <summary>
    /// A named value added to a master beyond its fixed fields.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "ExtraField")]
    public class MasterExtraFieldInfo
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
