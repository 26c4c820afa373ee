/*
 * One location of a media file, written as a Location element whose type attribute holds Type and
 * whose text holds URL.
 */
using System;
using System.Xml.Serialization;

namespace EVTEVO.UniViewer.Core.Entities.JVL
{
    [Serializable]
    [XmlRoot(ElementName = "Location")]
    public class MediaLocation
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances.
        /// </summary>
        public MediaLocation() { }
        public MediaLocation(string type, string url)
        {
            Type = type;
            URL = url;
        }

        [XmlAttribute("type")]
        public string Type { get; set; } = string.Empty;
        [XmlText]
        public string URL { get; set; }
    }
}
