/*
 * Fills a report model from one of two published session shapes: title, time range, column
 * headers, a property dictionary and a deferred event projection. Fixed properties are added
 * first, so a custom field whose label matches one is skipped, and later duplicate labels lose to
 * earlier ones. The two sources fill the columns differently: the first maps event notes and
 * speaker, the second maps joined event notes and the event name.
 */
using System.Linq;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Entities.JVL;
using EVTEVO.UniViewer.UI.Models;

namespace EVTEVO.UniViewer.UI.Core.Reports;

public static class SessionReportModelExtensions
{
    public static void CopyFromNotewise3Session(this SessionReportModel model, Notewise3PublishSession publishSession)
    {
        model.SessionTitle = publishSession.Name;
        model.SessionStartTime = publishSession.StartTime;
        model.SessionEndTime = publishSession.EndTime;
        model.NotesColumnHeader = "Event";
        model.SpeakerColumnHeader = "Speaker";

        // A fresh collection replaces any earlier properties, so the fixed keys added next can
        // never collide.
        model.SessionProperties = [];

        model.SessionProperties.Add("Location", publishSession.Location);
        model.SessionProperties.Add("Description", publishSession.Description);
        
        foreach (var (label, value) in publishSession.CustomFields.Select(cf => (cf.Label, cf.Value)))
        {
            if (!model.SessionProperties.ContainsKey(label))
            {
                model.SessionProperties.Add(label, value);
            }
        }

        // Stored as a deferred query, so the events are read from the source only when enumerated.
        model.Events = publishSession.Events.Select(e => new SessionEventReportModel()
        {
            Notes = e.Notes,
            Speaker = e.Speaker,
            TimeStamp = e.TimeStamp
        });
    }

    public static void CopyFromJvlSession(this SessionReportModel model, JvlPublishSession publishSession)
    {
        // Falls back to Id only when Title is null, not when it is empty.
        model.SessionTitle = publishSession.Title ?? publishSession.Id;
        // Uses the earliest start and the latest end across all sessions, spanning any gaps
        // between them.
        model.SessionStartTime = publishSession.Sessions.Min(s => s.StartDate);
        model.SessionEndTime = publishSession.Sessions.Max(s => s.EndDate);
        model.NotesColumnHeader = "Notes";
        model.SpeakerColumnHeader = "Event";

        model.SessionProperties = [];

        model.SessionProperties.Add("Department", publishSession.Department);
        // An unseeded Aggregate throws on an empty session list; sessions at "A" and "B" give "A,
        // B".
        model.SessionProperties.Add("Location",
            publishSession.Sessions.Select(s => s.Location).Aggregate((s1, s2) => s1 + ", " + s2));
        
        foreach (var (label, value) in publishSession.ExtraFields.Select(cf =>  (cf.Name, cf.Value)))
        {
            if (!model.SessionProperties.ContainsKey(label))
            {
                model.SessionProperties.Add(label, value);
            }
        }

        // ToList takes the events now, but the projection below is still evaluated lazily.
        var jvlEvents = publishSession.Sessions.SelectMany(s => s.Events).ToList();

        if (!jvlEvents.Any())
        {
            jvlEvents = [];
        }

        model.Events = jvlEvents.Select(e =>
        {
            var notes = string.Empty;
            // Guarded because an unseeded Aggregate throws on empty input; notes "a" and "b"
            // become "a\nb", and no notes leave an empty string.
            if (e.EventNotes.Any())
            {
                notes = e.EventNotes.Select(en => en.Note).Aggregate((n1, n2) => n1 + "\n" + n2);
            }

            return new SessionEventReportModel()
            {
                Notes = notes,
                Speaker = e.Name,
                TimeStamp = e.TimeStamp
            };
        });
    }
}
