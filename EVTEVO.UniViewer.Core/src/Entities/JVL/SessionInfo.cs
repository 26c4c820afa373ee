/*
 * Describes one session: an identifier, start and end dates, location and type text, master
 * groups, events and media. Events and media serialize under Events/Event and Medias/Media
 * elements, and every list starts empty rather than null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EVTEVO.UniViewer.Core.Entities.JVL
{
    public class SessionInfo
    {
        public Guid SessionId { get; set; }
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public string Location { get; set; }
        public string Type { get; set; }

        public List<MasterGroupInfo> MasterGroups { get; set; } = new List<MasterGroupInfo>();

        [XmlArray("Events")]
        [XmlArrayItem("Event")]
        public List<EventInfo> Events { get; set; } = new List<EventInfo>();
        
        [XmlArray("Medias")]
        [XmlArrayItem("Media")]
        public List<MediaInfo> Media { get; set; } = new List<MediaInfo>();
    }
}
