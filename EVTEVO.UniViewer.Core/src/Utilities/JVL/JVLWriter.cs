/*
 * Serialises a JvlPublishSession tree into XML, with a Master root element holding Sessions and
 * Exhibits, each session holding Medias, MasterGroups and Events. All overloads end in the
 * five-argument WriteXml. It builds the element tree in memory, then branches on the writer's
 * WriteState. WriteFile hands it a new file writer, and WriteXmlList hands it a writer already
 * inside a Masters element. The optional start and end cut seconds shift segment start times and
 * keep only events whose position falls inside the cut range.
 */
using EVTEVO.UniViewer.Core.Entities.JVL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Text;

namespace EVTEVO.UniViewer.Core.Utilities.JVL
{
    public class JVLWriter
    {
        /// <summary>
        /// Passing 0 for both cuts turns off event filtering and leaves segment start times
        /// unshifted.
        /// </summary>
        public static void WriteXml(JvlPublishSession masterInfo, XmlWriter writer)
        {
            JVLWriter.WriteXml(masterInfo, writer, 0, 0);
        }

        /// <summary>
        /// Builds the whole Master element in memory and then saves it to the writer. A fresh writer
        /// gets a whole document and is closed when this returns; a writer already inside a
        /// document (WriteXmlList) gets the Master element only and stays open.
        /// </summary>
        public static void WriteXml(JvlPublishSession masterInfo, XmlWriter writer, double? startCutSeconds, double? endCutSeconds, List<string> files = null)
        {
            // Used only when the writer is fresh; the nested path writes masterEl alone.
            var xDocument = new XDocument();
            var masterEl = new XElement("Master");
            masterEl.Add(new XElement("MasterId", masterInfo.MasterId));
            masterEl.Add(new XElement("Id", masterInfo.Id));
            masterEl.Add(new XElement("Title", masterInfo.Title));
            masterEl.Add(new XElement("Department", masterInfo.Department));
            masterEl.Add(new XElement("IsSealed", masterInfo.IsSealed));
            var sessionListEl = new XElement("Sessions");
            masterEl.Add(sessionListEl);

            foreach (var sessionInfo in masterInfo.Sessions)
            {

                var sessionEl = new XElement("Session");
                sessionEl.Add(new XElement("SessionId", sessionInfo.SessionId));
                // The "s" format gives yyyy-MM-ddTHH:mm:ss with no fraction and no offset, so any
                // time zone information in the value is not written.
                sessionEl.Add(new XElement("StartDate", sessionInfo.StartDate.ToString("s")));
                sessionEl.Add(new XElement("EndDate", sessionInfo.EndDate.ToString("s")));
                sessionEl.Add(new XElement("Location", sessionInfo.Location));
                sessionEl.Add(new XElement("Type", sessionInfo.Type));

                // Medias, MasterGroups and Events are always emitted, even when empty, so readers
                // can rely on them.
                var mediaListEl = new XElement("Medias");
                sessionEl.Add(mediaListEl);

                foreach (var mediaInfo in sessionInfo.Media)
                {
                    var mediaEl = new XElement("Media");
                    mediaEl.Add(new XElement("Path", mediaInfo.Path));
                    mediaEl.Add(new XElement("DeviceId", mediaInfo.DeviceId));
                    mediaEl.Add(new XElement("Height", mediaInfo.Height));
                    mediaEl.Add(new XElement("Width", mediaInfo.Width));
                    mediaEl.Add(new XElement("Incomplete", mediaInfo.Incomplete));

                    // Segments is the one collection here whose element is left out entirely when
                    // it is null or empty.
                    if (mediaInfo.Segments != null && mediaInfo.Segments.Count > 0)
                    {
                        var mediaSegments = new XElement("Segments");
                        mediaEl.Add(mediaSegments);
                        foreach (var segmentInfo in mediaInfo.Segments)
                        {
                            var segmentEl = new XElement("Segment");
                            segmentEl.Add(new XElement("Path", segmentInfo.Path));
                            // The exported StartTime is shifted by the start cut; the session's own
                            // segment keeps its time.
                            var startTime = segmentInfo.StartTime;
                            // Only a positive cut shifts the time: a segment starting at 10:00:00
                            // with a 90 second cut is written as 10:01:30.
                            if (startCutSeconds != null && startCutSeconds > 0)
                            {
                                startTime = startTime.AddSeconds(startCutSeconds.Value);
                            }

                            segmentEl.Add(new XElement("StartTime", startTime.ToString("s")));

                            // EndTime is written unshifted even when StartTime was moved.
                            segmentEl.Add(new XElement("EndTime", segmentInfo.EndTime.ToString("s")));
                            mediaSegments.Add(segmentEl);
                        }
                    }

                    mediaListEl.Add(mediaEl);
                }

                

                var masterGroupListEl = new XElement("MasterGroups");
                sessionEl.Add(masterGroupListEl);

                foreach (var masterGroup in sessionInfo.MasterGroups)
                {
                    var masterGroupEl = new XElement("MasterGroup");
                    masterGroupEl.Add(new XElement("MasterGroupId", masterGroup.MasterGroupId));
                    masterGroupEl.Add(new XElement("Name", masterGroup.Name));
                    masterGroupEl.Add(new XElement("Order", masterGroup.Order));
                    masterGroupEl.Add(new XElement("IsLoggable", masterGroup.IsLoggable));

                    var partyListEl = new XElement("Parties");
                    masterGroupEl.Add(partyListEl);

                    foreach (var partyInfo in masterGroup.Parties)
                    {
                        var partyEl = new XElement("Party");
                        partyEl.Add(new XElement("PartyId", partyInfo.PartyId));
                        partyEl.Add(new XElement("FirstName", partyInfo.FirstName));
                        partyEl.Add(new XElement("LastName", partyInfo.LastName));
                        partyListEl.Add(partyEl);
                    }

                    masterGroupListEl.Add(masterGroupEl);
                }

                var eventListEl = new XElement("Events");
                sessionEl.Add(eventListEl);

                foreach (var eventInfo in sessionInfo.Events)
                {
                    // Filtering happens only when a cut is supplied; the files list parameter
                    // plays no part in it.
                    if (startCutSeconds != null || endCutSeconds != null)
                    {
                        // Both cuts at zero, as passed by the two-argument overload, mean no
                        // range, so every event is kept.
                        if (startCutSeconds == 0 && endCutSeconds == 0)
                        {
                            //do nothing
                        }
                        else if (!(startCutSeconds <= eventInfo.PositionSeconds.Value) || !(endCutSeconds >= eventInfo.PositionSeconds.Value))
                        {
                            // The range is inclusive. With cuts 30 and 120, events at 30 and 120
                            // are kept, while 29.5 and 121 are dropped along with their notes.
                            continue;
                        }
                    }

                    var eventEl = new XElement("Event");
                    eventEl.Add(new XElement("EventId", eventInfo.EventId));
                    eventEl.Add(new XElement("Name", eventInfo.Name));
                    eventEl.Add(new XElement("TimeStamp", eventInfo.TimeStamp.ToString("s")));
                    eventEl.Add(new XElement("Type", eventInfo.Type));
                    eventEl.Add(new XElement("TypeId", eventInfo.EventTypeId));
                    eventEl.Add(new XElement("TypeCategoryId", eventInfo.EventTypeCategoryId));
                    eventEl.Add(new XElement("IsSystemEvent", eventInfo.IsSystemEvent));
                    eventEl.Add(new XElement("IsPrivate", eventInfo.IsPrivate));
                    // An empty Guid becomes an empty Identifier element rather than a string of
                    // zeros.
                    eventEl.Add(eventInfo.Identifier == Guid.Empty ? new XElement("Identifier") : new XElement("Identifier", eventInfo.Identifier));

                    var eventNoteListEl = new XElement("EventNotes");
                    eventEl.Add(eventNoteListEl);

                    foreach (var eventNoteInfo in eventInfo.EventNotes)
                    {
                        var eventNoteEl = new XElement("EventNote");
                        eventNoteEl.Add(new XElement("EventNoteId", eventNoteInfo.EventNoteId));
                        eventNoteEl.Add(new XElement("Note", eventNoteInfo.Note));
                        eventNoteEl.Add(new XElement("IsPrivate", eventNoteInfo.IsPrivate));
                        eventNoteEl.Add(new XElement("UserId", eventNoteInfo.UserId));
                        eventNoteListEl.Add(eventNoteEl);
                    }

                    eventListEl.Add(eventEl);
                }

                sessionListEl.Add(sessionEl);
            }

            // Exhibits belong to the master rather than to a session, so the cut range never
            // filters them.
            var exhibitListEl = new XElement("Exhibits");
            masterEl.Add(exhibitListEl);

            foreach (var exhibitInfo in masterInfo.Exhibits)
            {
                var exhibitEl = new XElement("Exhibit");
                exhibitEl.Add(new XElement("ExhibitId", exhibitInfo.ExhibitId));
                exhibitEl.Add(new XElement("Name", exhibitInfo.Name));
                exhibitEl.Add(new XElement("Description", exhibitInfo.Description));
                exhibitEl.Add(new XElement("FileName", exhibitInfo.FileName));
                exhibitEl.Add(new XElement("LocalFilePath", exhibitInfo.LocalFilePath));
                exhibitListEl.Add(exhibitEl);
            }

            // Inside WriteXmlList the writer has already written the Masters start tag, so only
            // this master's element is appended. The writer stays open for the next master, and no
            // XML declaration is repeated.
            if (writer.WriteState != WriteState.Start)
            {
                masterEl.WriteTo(writer);
                return;
            }
            // Saving through XDocument writes a full document with a declaration. Closing
            // afterwards flushes the output, and for WriteFile it releases the file.
            xDocument.Add(masterEl);
            xDocument.Save(writer);
            writer.Close();
        }

        public static void WriteFile(JvlPublishSession masterInfo, string filePath)
        {
            // The parent folder is created first so that XmlWriter.Create does not fail on a
            // missing directory.
            var info = new FileInfo(filePath);
            if (!info.Directory.Exists)
            {
                info.Directory.Create();
            }

            // NewLineHandling.None writes line breaks inside text values unchanged. The writer is
            // not disposed here, because WriteXml closes it on the fresh-writer path.
            var writer = XmlWriter.Create(filePath,
                new XmlWriterSettings()
                {
                    Indent = true,
                    NewLineHandling = NewLineHandling.None
                });

            WriteXml(masterInfo, writer);
        }

        /// <summary>
        /// Writes each master's Master element inside one Masters element on a shared UTF-8 stream.
        /// </summary>
        public static void WriteXmlList(IList<JvlPublishSession> masters, Stream stream)
        {
            // The document is written as UTF-8 no matter what encoding the stream's consumer
            // expects.
            XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);
            writer.WriteStartDocument();
            writer.WriteStartElement("Masters");
            foreach (var masterInfo in masters)
            {
                // The writer is in element state here, so WriteXml takes its nested path for every
                // master.
                WriteXml(masterInfo, writer);
            }
            // WriteEndDocument closes the still-open Masters element, and Close also closes the
            // stream that was passed in, so the caller cannot write to it afterwards.
            writer.WriteEndDocument();
            writer.Close();
        }
    }
}
