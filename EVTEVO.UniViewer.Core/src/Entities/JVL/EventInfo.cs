using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EVTEVO.UniViewer.Core.Entities.JVL
{
    /// <summary>
    /// One logged event. EventTypeCategoryId is one of the EventTypeCategory values.
    /// PositionSeconds is the event's place in the recording, used when a cut is written.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "Event")]
    public class EventInfo
    {
        public Guid EventId { get; set; }
        public Guid EventTypeId { get; set; }
        public Guid EventTypeCategoryId { get; set; }
        public Guid Identifier { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public DateTime TimeStamp { get; set; }
        public bool IsSystemEvent { get; set; }
        public bool IsPrivate { get; set; }

        [XmlArray("EventNotes")]
        [XmlArrayItem("EventNote")]
        public List<EventNoteInfo> EventNotes { get; set; } = new List<EventNoteInfo>();

        public double? PositionSeconds { get; set; }
    }
}
