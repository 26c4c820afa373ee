/*
 * Builds a fixed master log object graph for tests that need a complete JvlPublishSession. Each
 * call to Master creates a new graph with fresh Guids for the master, session, device, group,
 * party, events, event types, notes and exhibit, so two graphs do not share ids and a test can
 * change one without touching another. All times are derived from Start, and the session, its
 * single media segment and the events fall inside the same hour.
 */
using System;
using System.Collections.Generic;
using EVTEVO.UniViewer.Core.Entities.JVL;
using EVTEVO.UniViewer.Core.Utilities.JVL;

namespace EVTEVO.Tests.Core
{
    /// <summary>
    /// A master log with one session from 10:00 to 11:00, its media, parties, three events and an
    /// exhibit.
    /// </summary>
    internal static class JvlSample
    {
        /// <summary>
        /// The base of every timestamp below. Event positions are counted in seconds from this
        /// instant.
        /// </summary>
        public static readonly DateTime Start = new DateTime(2020, 3, 5, 10, 0, 0);

        /// <summary>
        /// The location is the only part a caller can vary, so tests can tell two generated
        /// sessions apart by it.
        /// </summary>
        public static JvlPublishSession Master(string location = "Courtroom 4")
        {
            return new JvlPublishSession
            {
                MasterId = Guid.NewGuid(),
                Id = "CASE-17",
                Title = "State v. Example",
                Department = "Criminal",
                IsSealed = false,
                Sessions = new List<SessionInfo>
                {
                    new SessionInfo
                    {
                        SessionId = Guid.NewGuid(),
                        StartDate = Start,
                        EndDate = Start.AddHours(1),
                        Location = location,
                        Type = "Trial",
                        Media = new List<MediaInfo>
                        {
                            new MediaInfo
                            {
                                // A relative path. The segment's file name below is written from
                                // the session's start time, and the segment spans the whole
                                // session.
                                Path = @".\media",
                                DeviceId = Guid.NewGuid(),
                                Height = 720,
                                Width = 1280,
                                Segments = new List<MediaSegmentInfo>
                                {
                                    new MediaSegmentInfo { Path = "2020-03-05_10.00.00.wav", StartTime = Start, EndTime = Start.AddHours(1) }
                                }
                            }
                        },
                        MasterGroups = new List<MasterGroupInfo>
                        {
                            new MasterGroupInfo
                            {
                                MasterGroupId = Guid.NewGuid(),
                                Name = "Judge",
                                Order = 6,
                                IsLoggable = true,
                                Parties = new List<PartyInfo> { new PartyInfo { PartyId = Guid.NewGuid(), FirstName = "Ada", LastName = "Stone" } }
                            }
                        },
                        Events = new List<EventInfo>
                        {
                            Event("Opening", Start.AddMinutes(5), 300),
                            Event("Witness sworn", Start.AddMinutes(20), 1200),
                            Event("Recess", Start.AddMinutes(50), 3000)
                        }
                    }
                },
                Exhibits = new List<ExhibitInfo>
                {
                    new ExhibitInfo { ExhibitId = Guid.NewGuid(), Name = "Exhibit A", Description = "Photo", FileName = "a.jpg", LocalFilePath = @"C:\exhibits\a.jpg" }
                }
            };
        }

        /// <summary>
        /// PositionSeconds is passed in, not computed, so each caller keeps it equal to the
        /// timestamp's offset from Start: 5 minutes gives 300, 20 gives 1200 and 50 gives 3000.
        /// Each event gets one public note whose text is the event name followed by ' note'.
        /// </summary>
        private static EventInfo Event(string name, DateTime timeStamp, double positionSeconds)
        {
            return new EventInfo
            {
                EventId = Guid.NewGuid(),
                Name = name,
                Type = "Log",
                TimeStamp = timeStamp,
                EventTypeId = Guid.NewGuid(),
                EventTypeCategoryId = EventTypeCategory.LogEvents,
                PositionSeconds = positionSeconds,
                EventNotes = new List<EventNoteInfo>
                {
                    new EventNoteInfo { EventNoteId = Guid.NewGuid(), UserId = Guid.NewGuid(), Note = name + " note", IsPrivate = false }
                }
            };
        }
    }
}
