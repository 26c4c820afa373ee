/*
 * Wraps media items in a Media root element, with MediaInfo entries under MediaInfos; the
 * constructor makes the list start out non-null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EVTEVO.UniViewer.Core.Entities.JVL
{
    [Serializable]
    [XmlRoot(ElementName = "Media")]
    public class MediaInfoList
    {
        public MediaInfoList()
        {
            MediaInfos = new List<MediaInfo>();
        }

        [XmlArray("MediaInfos")]
        [XmlArrayItem("MediaInfo")]
        public List<MediaInfo> MediaInfos { get; set; }
    }
}
