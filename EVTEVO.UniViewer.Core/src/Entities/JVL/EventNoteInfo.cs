/*
 * A note attached to a logged event, with who wrote it, its text and whether it is private.
 */
using System;
using System.Xml.Serialization;

namespace EVTEVO.UniViewer.Core.Entities.JVL
{
    [Serializable]
    [XmlRoot(ElementName = "EventNote")]
    public class EventNoteInfo
    {
        public Guid EventNoteId { get; set; }
        public Guid UserId { get; set; }
        public string Note { get; set; }
        public bool IsPrivate { get; set; }
    }
}
