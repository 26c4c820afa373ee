/*
 * Adds an event text and an event-type identifier to the shared note fields.
 */
using System;

namespace EVTEVO.UniViewer.UI.Models
{

    public class JvlSessionNotesModel:SessionNotesBaseModel
    {
        public string Event { get; set; }
        public Guid EventTypeID { get; set; }
    }
}
