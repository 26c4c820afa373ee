/*
 * Turns two XML layouts into one JvlPublishSession graph. The graph holds sessions with their
 * media, segments, events, notes, master groups and parties, plus exhibits. ReadXml reads the
 * "Master" layout element by element and keeps each element's text mostly as it is. ReadFile opens
 * a file and hands an XmlTextReader to ReadXml; that is the only call between the methods, and
 * they share no state. ReadFromCVL reads a different "case" layout. It first builds lookup tables
 * of people and witnesses, then resolves person references through them to fill eight fixed master
 * groups for each session. It puts all media files into one MediaInfo on the first session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using EVTEVO.UniViewer.Core.Entities.JVL;

namespace EVTEVO.UniViewer.Core.Utilities.JVL
{
    public class JVLReader
    {
        /// <summary>
        /// Reads the whole document into memory, then walks it top down. Apart from the few checks
        /// below, any required child element that is missing makes Element return null, and reading
        /// .Value on it throws NullReferenceException. Text that is not a valid Guid, date, int or
        /// bool throws from the matching Parse call or Guid constructor.
        /// </summary>
        public static JvlPublishSession ReadXml(XmlReader reader)
        {
            // The root element must be named Master; any other root gives null here, and the first
            // field read below throws.
            XElement master = XDocument.Load(reader).Element("Master");

            var masterInfo = new JvlPublishSession();

            // Judicial backwards compatibility
            if((string)master.Element("ClaimantSSN") != null)
            {
                // Once ClaimantSSN is present, every claimant and hearing field in this branch is
                // required. The other branch reads only MasterId, Id and Title.
                masterInfo.MasterId = new Guid(master.Element("MasterId").Value);
                masterInfo.Id = master.Element("Id").Value;
                masterInfo.Title = master.Element("Title").Value;
                masterInfo.ClaimantSSN = master.Element("ClaimantSSN").Value;
                masterInfo.ClaimantFirstName = master.Element("ClaimantFirstName").Value;
                masterInfo.ClaimantLastName = master.Element("ClaimantLastName").Value;
                masterInfo.HearingOfficeCode = master.Element("HearingOfficeCode").Value;
                masterInfo.HearingReporter = master.Element("HearingReporter").Value;
                masterInfo.DigitalRecordingIdNumber = master.Element("DigitalRecordingIdNumber").Value;
                masterInfo.Judge = master.Element("Judge").Value;
                masterInfo.Representative = master.Element("Representative").Value;
                masterInfo.VocationalExpert = master.Element("VocationalExpert").Value;
                masterInfo.MedicalExpert = master.Element("MedicalExpert").Value;
                masterInfo.HearingLocation = master.Element("HearingLocation").Value;
                masterInfo.ClaimType = master.Element("ClaimType").Value;
                masterInfo.Witness = master.Element("Witness").Value;
            }
            else
            {
                masterInfo.MasterId = new Guid(master.Element("MasterId").Value);
                masterInfo.Id = master.Element("Id").Value;
                masterInfo.Title = master.Element("Title").Value;
            }

            // Backwards compatilibity with center hearing room pack element
            if (master.Element("Pack") != null)
            {
                // Pack wins when both elements exist. If neither exists, Department is not
                // assigned at all.
                masterInfo.Department = master.Element("Pack").Value;
            }
            else if (master.Element("Department") != null)
            {
                masterInfo.Department = master.Element("Department").Value;
            }

            // IsSealed is required. bool.Parse accepts "true" or "false" in any letter case, with
            // surrounding whitespace; text such as "1" or "yes" throws FormatException.
            masterInfo.IsSealed = bool.Parse(master.Element("IsSealed").Value);
            masterInfo.Sessions = new List<SessionInfo>();

            XElement sessions = master.Element("Sessions");
            // A missing or empty Sessions element yields an empty list.
            if (sessions != null && sessions.HasElements)
            {
                // Only child elements named Session are read; other children of Sessions are
                // ignored.
                foreach (var session in sessions.Elements("Session"))
                {
                    // SessionId, both dates, Location and Type are all required. The dates go
                    // through DateTime.Parse, so they are read with the current culture's date
                    // rules.
                    var sessionInfo = new SessionInfo
                    {
                        SessionId = new Guid(session.Element("SessionId").Value),
                        StartDate = DateTime.Parse(session.Element("StartDate").Value),
                        EndDate = DateTime.Parse(session.Element("EndDate").Value),
                        Location = session.Element("Location").Value,
                        Type = session.Element("Type").Value,
                        Media = new List<MediaInfo>()
                    };

                    XElement medias = session.Element("Medias");
                    // As with Sessions, a missing or childless Medias element leaves Media as an
                    // empty list.
                    if (medias != null && medias.HasElements)
                    {
                        foreach (var media in medias.Elements("Media"))
                        {
                            var mediaInfo = new MediaInfo
                            {
                                Path = media.Element("Path").Value
                            };

                            // DeviceId, Height, Width and Incomplete must each be present, because
                            // IsEmpty is called on the element directly. An element with no
                            // content leaves the matching property unassigned instead of being
                            // parsed.
                            if (!media.Element("DeviceId").IsEmpty)
                            {
                                mediaInfo.DeviceId = new Guid(media.Element("DeviceId").Value);
                            }

                            if (!media.Element("Height").IsEmpty)
                            {
                                mediaInfo.Height = int.Parse(media.Element("Height").Value);
                            }

                            if (!media.Element("Width").IsEmpty)
                            {
                                mediaInfo.Width = int.Parse(media.Element("Width").Value);
                            }

                            if (!media.Element("Incomplete").IsEmpty)
                            {
                                mediaInfo.Incomplete = bool.Parse(media.Element("Incomplete").Value);
                            }

                            mediaInfo.Segments = new List<MediaSegmentInfo>();

                            // Each Segment needs Path, StartTime and EndTime. Segments are added
                            // in document order and are not sorted or checked for overlap.
                            XElement segments = media.Element("Segments");
                            if (segments != null && segments.HasElements)
                            {
                                foreach (var segment in segments.Elements("Segment"))
                                {
                                    var seg = new MediaSegmentInfo
                                    {
                                        Path = segment.Element("Path").Value,
                                        StartTime = DateTime.Parse(segment.Element("StartTime").Value),
                                        EndTime = DateTime.Parse(segment.Element("EndTime").Value)
                                    };

                                    mediaInfo.Segments.Add(seg);
                                }
                            }

                            sessionInfo.Media.Add(mediaInfo);
                        }
                    }

                    sessionInfo.Events = new List<EventInfo>();
                    // Events are kept in document order, and no check is made that their
                    // timestamps fall inside the session's StartDate and EndDate.
                    var events = session.Element("Events");
                    if (events != null && events.HasElements)
                    {
                        foreach (var eventTag in events.Elements("Event"))
                        {
                            var evnt = new EventInfo
                            {
                                EventId = new Guid(eventTag.Element("EventId").Value),
                                Name = eventTag.Element("Name").Value,
                                TimeStamp = DateTime.Parse(eventTag.Element("TimeStamp").Value),
                                Type = eventTag.Element("Type").Value
                            };

                            // TypeId may be left out or be empty. Both cases leave EventTypeId
                            // unassigned, which is looser than the check on Identifier below.
                            if (eventTag.Element("TypeId") != null && !eventTag.Element("TypeId").IsEmpty)
                            {
                                evnt.EventTypeId = new Guid(eventTag.Element("TypeId").Value);
                            }

                            if (eventTag.Element("TypeCategoryId") != null && !eventTag.Element("TypeCategoryId").IsEmpty)
                            {
                                evnt.EventTypeCategoryId = new Guid(eventTag.Element("TypeCategoryId").Value);
                            }

                            // IsSystemEvent and IsPrivate have no optional path; both must be
                            // present and hold valid bool text.
                            evnt.IsSystemEvent = bool.Parse(eventTag.Element("IsSystemEvent").Value);
                            evnt.IsPrivate = bool.Parse(eventTag.Element("IsPrivate").Value);

                            // Unlike TypeId, Identifier must exist as an element; only its content
                            // is optional.
                            if (!eventTag.Element("Identifier").IsEmpty)
                            {
                                evnt.Identifier = new Guid(eventTag.Element("Identifier").Value);
                            }

                            evnt.EventNotes = new List<EventNoteInfo>();

                            XElement eventNotes = eventTag.Element("EventNotes");
                            if (eventNotes != null && eventNotes.HasElements)
                            {
                                foreach (var eventNote in eventNotes.Elements("EventNote"))
                                {
                                    var note = new EventNoteInfo
                                    {
                                        EventNoteId = new Guid(eventNote.Element("EventNoteId").Value),
                                        Note = eventNote.Element("Note").Value,
                                        IsPrivate = bool.Parse(eventNote.Element("IsPrivate").Value)
                                    };

                                    // UserId must exist on every EventNote. An element with no
                                    // content leaves the note without a user.
                                    if (!eventNote.Element("UserId").IsEmpty)
                                    {
                                        note.UserId = new Guid(eventNote.Element("UserId").Value);
                                    }

                                    evnt.EventNotes.Add(note);
                                }
                            }

                            sessionInfo.Events.Add(evnt);
                        }
                    }

                    sessionInfo.MasterGroups = new List<MasterGroupInfo>();
                    var masterGroups = session.Element("MasterGroups");
                    if (masterGroups != null && masterGroups.HasElements)
                    {
                        foreach (var masterGroup in masterGroups.Elements("MasterGroup"))
                        {
                            // Order is parsed as given and not checked. Groups stay in document
                            // order, whatever their Order values are.
                            var groupInfo = new MasterGroupInfo
                            {
                                MasterGroupId = new Guid(masterGroup.Element("MasterGroupId").Value),
                                Name = masterGroup.Element("Name").Value,
                                Order = int.Parse(masterGroup.Element("Order").Value),
                                IsLoggable = bool.Parse(masterGroup.Element("IsLoggable").Value)
                            };

                            groupInfo.Parties = new List<PartyInfo>();
                            XElement parties = masterGroup.Element("Parties");
                            if (parties != null && parties.HasElements)
                            {
                                foreach (var party in parties.Elements("Party"))
                                {
                                    var partyInfo = new PartyInfo
                                    {
                                        FirstName = party.Element("FirstName").Value,
                                        LastName = party.Element("LastName").Value
                                    };

                                    // A missing PartyId is allowed and leaves the party without an
                                    // id. A PartyId element that is present but empty reaches the
                                    // Guid constructor and throws.
                                    if (party.Element("PartyId") != null)
                                    {
                                        partyInfo.PartyId = new Guid(party.Element("PartyId").Value);
                                    }

                                    groupInfo.Parties.Add(partyInfo);
                                }
                            }

                            sessionInfo.MasterGroups.Add(groupInfo);
                        }
                    }

                    masterInfo.Sessions.Add(sessionInfo);
                }
            }

                // Exhibits are read once per master, not per session.
                masterInfo.Exhibits = new List<ExhibitInfo>();
                // Each Exhibit needs all five children, including LocalFilePath, even when it is
                // blank.
                XElement exhibits = master.Element("Exhibits");
                if (exhibits != null && exhibits.HasElements)
                {
                    foreach (var exhibit in exhibits.Elements("Exhibit"))
                    {
                        var exhibitInfo = new ExhibitInfo
                        {
                            ExhibitId = new Guid(exhibit.Element("ExhibitId").Value),
                            Name = exhibit.Element("Name").Value,
                            Description = exhibit.Element("Description").Value,
                            FileName = exhibit.Element("FileName").Value,
                            LocalFilePath = exhibit.Element("LocalFilePath").Value
                        };

                        masterInfo.Exhibits.Add(exhibitInfo);
                    }
                }

            return masterInfo;
        }

        /// <summary>
        /// The FileStream is closed when ReadXml returns. That is enough here because ReadXml has
        /// already loaded the whole document by then.
        /// </summary>
        public JvlPublishSession ReadFile(string filePath)
        {
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // With XmlResolver set to null, the reader does not fetch external DTDs or entity
                // references named in the file.
                return ReadXml(new XmlTextReader(stream) { XmlResolver = null });
            }
        }

        /// <summary>
        /// Loads the file by path with default XDocument settings, then reads the root element
        /// named case. caseID, title and department are required children.
        /// </summary>
        public static JvlPublishSession ReadFromCVL(string filePath)
        {
            var doc = XDocument.Load(filePath);
            var caseRecord = doc.Element("case");

            var jvl = new JvlPublishSession()
            {
                Id = caseRecord.Element("caseID").Value,
                Title = caseRecord.Element("title").Value,
                Department = caseRecord.Element("department").Value
            };

            // Store persons in a dictionary so we can relate later when we populate master groups
            var persons = new Dictionary<string, PartyInfo>();

            var people = caseRecord.Element("people");
            if (people != null && people.HasElements)
            {
                foreach (var person in people.Elements("person"))
                {
                    var pi = new PartyInfo
                    {
                        FirstName = person.Element("firstName").Value,
                        LastName = person.Element("lastName").Value,
                    };

                    // The key is the personID attribute. Dictionary.Add throws ArgumentException
                    // when two person elements share a personID, so IDs must be unique.
                    persons.Add(person.Attribute("personID").Value, pi);
                }
            }

            // Store witnesses in a dictionary so we can relate later when we populate witness master group
            var witnesses = new Dictionary<string, string>();

            var xmlWitnesses = caseRecord.Element("witnesses");
            if (xmlWitnesses != null && xmlWitnesses.HasElements)
            {
                foreach (var witness in xmlWitnesses.Elements("witness"))
                {
                    // Maps each witnessID to the personID in its person attribute. Names are
                    // resolved later through persons, and a repeated witnessID throws.
                    witnesses.Add(witness.Attribute("witnessID").Value, witness.Attribute("person").Value);
                }
            }

            jvl.Sessions = new List<SessionInfo>();
            var sessions = caseRecord.Element("sessions");
            // Each session element becomes one SessionInfo. Type comes from the case-level type
            // element, so every session gets the same Type. EndDate, SessionId, Location and Media
            // are not assigned in this loop.
            if (sessions.HasElements)
                foreach(var session in sessions.Elements("session"))
                {
                    var si = new SessionInfo()
                    {
                        StartDate = DateTime.Parse(session.Attribute("startTime").Value),
                        Type = caseRecord.Element("type").Value,
                        MasterGroups = new List<MasterGroupInfo>()
                    };

                    // Eight groups are built per session, with fixed Order values: Plaintiff 1,
                    // Prosecution 2, Defendant 3, Defense 4, Witness 5, Judge 6, Bailiff 7, Clerk
                    // 8. They are added in a different order (Judge, Clerk, Bailiff, Defense,
                    // Prosecution, Plaintiff, Defendant, Witness), so list position does not match
                    // Order.
                    var mgsJudge = new MasterGroupInfo()
                    {
                        Name = "Judge",
                        Order = 6,
                        Parties = new List<PartyInfo>()
                    };

                    // The judge element and its person attribute are required. An empty attribute
                    // leaves the group with no parties. A non-empty ID that is not in persons
                    // throws KeyNotFoundException; the clerk and bailiff lookups below work the
                    // same way.
                    if (!String.IsNullOrEmpty(session.Element("judge").Attribute("person").Value))
                        mgsJudge.Parties.Add(persons[session.Element("judge").Attribute("person").Value]);
                    si.MasterGroups.Add(mgsJudge);

                    var mgsClerk = new MasterGroupInfo()
                    {
                        Name = "Clerk",
                        Order = 8,
                        Parties = new List<PartyInfo>()
                    };

                    if (!String.IsNullOrEmpty(session.Element("clerk").Attribute("person").Value))
                        mgsClerk.Parties.Add(persons[session.Element("clerk").Attribute("person").Value]);
                    si.MasterGroups.Add(mgsClerk);

                    var mgsBailiff = new MasterGroupInfo()
                    {
                        Name = "Bailiff",
                        Order = 7,
                        Parties = new List<PartyInfo>()
                    };

                    if (!String.IsNullOrEmpty(session.Element("bailiff").Attribute("person").Value))
                        mgsBailiff.Parties.Add(persons[session.Element("bailiff").Attribute("person").Value]);
                    si.MasterGroups.Add(mgsBailiff);

                    var mgsDefense = new MasterGroupInfo()
                    {
                        Name = "Defense",
                        Order = 4,
                        Parties = new List<PartyInfo>()
                    };

                    // Defense attorneys are read per session, so different sessions can list
                    // different attorneys. Every person reference must be in persons.
                    var defenseAttys = session.Element("defendantAttorneys");
                    if (defenseAttys != null && defenseAttys.HasElements)
                        foreach (var defenseAtty in defenseAttys.Elements("defendantAttorney"))
                            mgsDefense.Parties.Add(persons[defenseAtty.Attribute("person").Value]);

                    si.MasterGroups.Add(mgsDefense);

                    var mgsProse = new MasterGroupInfo()
                    {
                        Name = "Prosecution",
                        Order = 2,
                        Parties = new List<PartyInfo>()
                    };

                    // Plaintiff attorneys fill the group named Prosecution, and they come from the
                    // session element just like the defense attorneys.
                    var plaintiffAttys = session.Element("plaintiffAttorneys");
                    if (plaintiffAttys != null && plaintiffAttys.HasElements)
                        foreach (var plaintiffAtty in plaintiffAttys.Elements("plaintiffAttorney"))
                            mgsProse.Parties.Add(persons[plaintiffAtty.Attribute("person").Value]);

                    si.MasterGroups.Add(mgsProse);

                    var mgsPlaintiff = new MasterGroupInfo()
                    {
                        Name = "Plaintiff",
                        Order = 1,
                        Parties = new List<PartyInfo>()
                    };

                    // Plaintiffs come from the case element, not the session, so every session
                    // gets the same plaintiff parties. Defendants and witnesses below work the
                    // same way.
                    var plaintiffs = caseRecord.Element("plaintiffs");
                    if (plaintiffs != null && plaintiffs.HasElements)
                        foreach (var plaintiff in plaintiffs.Elements("plaintiff"))
                            mgsPlaintiff.Parties.Add(persons[plaintiff.Attribute("person").Value]);

                    si.MasterGroups.Add(mgsPlaintiff);
                    var mgsDefendant = new MasterGroupInfo()
                    {
                        Name = "Defendant",
                        Order = 3,
                        Parties = new List<PartyInfo>()
                    };

                    var defendants = caseRecord.Element("defendants");
                    if (defendants != null && defendants.HasElements)
                        foreach (var defendant in defendants.Elements("defendant"))
                            mgsDefendant.Parties.Add(persons[defendant.Attribute("person").Value]);

                    si.MasterGroups.Add(mgsDefendant);

                    var mgsWitness = new MasterGroupInfo()
                    {
                        Name = "Witness",
                        Order = 5,
                        Parties = new List<PartyInfo>()
                    };

                    // The witnesses element is read again here instead of using the witnesses
                    // dictionary's order. Each name is resolved in two steps, for example
                    // witnessID "w1" maps to person "p7", and then persons["p7"] supplies the
                    // party. A missing key at either step throws KeyNotFoundException.
                    var xmlWitness = caseRecord.Element("witnesses");
                    if (xmlWitness != null && xmlWitness.HasElements)
                        foreach (var witness in xmlWitness.Elements("witness"))
                            mgsWitness.Parties.Add(persons[witnesses[witness.Attribute("witnessID").Value]]);

                    si.MasterGroups.Add(mgsWitness);

                    si.Events = new List<EventInfo>();
                    var events = session.Element("events");
                    if(events != null && events.HasElements)
                        foreach (var evnt in events.Elements("event"))
                        {
                            // The event Name is taken from the text child element. timestamp, type
                            // and private are attributes and must all be present. EventId,
                            // Identifier and the type ids are not set in this layout.
                            var ei = new EventInfo()
                            {
                                Name = evnt.Element("text").Value,
                                TimeStamp = DateTime.Parse(evnt.Attribute("timestamp").Value),
                                Type = evnt.Attribute("type").Value,
                                IsPrivate = bool.Parse(evnt.Attribute("private").Value),
                                EventNotes = new List<EventNoteInfo>()
                            };

                            var eventNotes = evnt.Element("notes");
                            if(eventNotes != null && eventNotes.HasElements)
                                foreach (var eventNote in eventNotes.Elements("note"))
                                {
                                    // Value joins all text inside the note element, including the
                                    // text of any nested elements. The private attribute is
                                    // required.
                                    var eni = new EventNoteInfo()
                                    {
                                        Note = eventNote.Value,
                                        IsPrivate = bool.Parse(eventNote.Attribute("private").Value)
                                    };

                                    ei.EventNotes.Add(eni);
                                }

                            si.Events.Add(ei);
                        }

                    jvl.Sessions.Add(si);
                }

            // All media files are attached to the first session only; later sessions keep whatever
            // Media value they had. When there are no sessions, the media element is not read at
            // all.
            if (jvl.Sessions.Count > 0)
            {
                jvl.Sessions[0].Media = new List<MediaInfo>();
                var media = caseRecord.Element("media");
                    if (media != null && media.HasElements)
                    {
                        // A single MediaInfo collects every mediaFile as one segment. The media
                        // entry is added only when media has at least one child element.
                        var mi = new MediaInfo()
                        {
                            Segments = new List<MediaSegmentInfo>()
                        };

                        foreach (var mediaFile in media.Elements("mediaFile"))
                        {
                            // Path is assigned again on every iteration, so it ends up as the
                            // directory part of the last mediaFile's location. For example,
                            // "D:\rec\part2.mp4" gives "D:\rec". A location without a backslash is
                            // kept whole.
                            mi.Path = mediaFile.Attribute("location").Value;
                            if (mi.Path.Contains("\\"))
                                mi.Path = mi.Path.Substring(0, mi.Path.LastIndexOf("\\"));

                            var msi = new MediaSegmentInfo()
                            {
                                StartTime = DateTime.Parse(mediaFile.Attribute("startTime").Value),
                            };
                            // The duration attribute is read as milliseconds. A start of 10:00:00
                            // with duration "90000" gives an EndTime of 10:01:30. Non-numeric text
                            // throws FormatException.
                            msi.EndTime = msi.StartTime.AddMilliseconds(long.Parse(mediaFile.Attribute("duration").Value));
                            // The segment keeps the full location, file name included, unlike the
                            // directory stored on the MediaInfo.
                            msi.Path = mediaFile.Attribute("location").Value;
                            mi.Segments.Add(msi);
                        }

                        jvl.Sessions[0].Media.Add(mi);
                    }
            }

            jvl.Exhibits = new List<ExhibitInfo>();
            var exhibits = caseRecord.Element("exhibits");
            if(exhibits != null && exhibits.HasElements)
                foreach(var exhibit in exhibits.Elements("exhibit"))
                {
                    // Only name and description are copied. ExhibitId, FileName and LocalFilePath
                    // are not set for this layout.
                    var ei = new ExhibitInfo()
                    {
                        Name = exhibit.Element("name").Value,
                        Description = exhibit.Element("description").Value
                    };

                    jvl.Exhibits.Add(ei);
                }

            // Exhibits and Sessions are always non-null lists here. Media, however, is assigned
            // only for the first session, and only when at least one session exists.
            return jvl;
        }
    }
}
