/*
 * Exercises the JVL master format end to end. A master built by JvlSample is written with
 * JVLWriter, read back with JVLReader and compared field by field. JVLUtility cuts are checked by
 * reading the segment file they write. Other tests feed hand-written XML to the reader to cover a
 * legacy element, the hearing fields and the older case file format. The list readers run on a
 * worker task with a timeout, so a reader that stops advancing fails the test instead of hanging
 * it. File tests work inside a TempFolder that is deleted when its using block ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using EVTEVO.UniViewer.Core.Entities.JVL;
using EVTEVO.UniViewer.Core.Utilities.JVL;
using Xunit;

namespace EVTEVO.Tests.Core
{
    public class JvlTests
    {
        /// <summary>
        /// All expected times are offsets from the sample's start, so the cut windows and event
        /// times below read as minutes after it.
        /// </summary>
        private static readonly DateTime Start = JvlSample.Start;

        [Fact]
        public void WriterWritesWhatReaderReadsBack()
        {
            using (var folder = new TempFolder())
            {
                var master = JvlSample.Master();
                // The "out" subfolder is never created here, so the write must create missing
                // directories itself for this test to pass.
                var path = Path.Combine(folder.Path, "out", "hearing.jvl");

                // Writing and reading go through a real file rather than a stream, so the
                // file-level entry points of both classes are covered.
                JVLWriter.WriteFile(master, path);
                var read = new JVLReader().ReadFile(path);

                Assert.Equal(master.MasterId, read.MasterId);
                Assert.Equal("CASE-17", read.Id);
                Assert.Equal("State v. Example", read.Title);
                Assert.Equal("Criminal", read.Department);
                var session = Assert.Single(read.Sessions);
                var original = master.Sessions[0];
                Assert.Equal(original.SessionId, session.SessionId);
                Assert.Equal(Start, session.StartDate);
                Assert.Equal(Start.AddHours(1), session.EndDate);
                Assert.Equal("Courtroom 4", session.Location);
                var media = Assert.Single(session.Media);
                // The media path comes back as the relative ".\media", not as an absolute path
                // under the temp folder.
                Assert.Equal(@".\media", media.Path);
                Assert.Equal(original.Media[0].DeviceId, media.DeviceId);
                Assert.Equal(1280, media.Width);
                Assert.Equal(Start.AddHours(1), Assert.Single(media.Segments).EndTime);
                var group = Assert.Single(session.MasterGroups);
                Assert.Equal("Judge", group.Name);
                Assert.Equal(6, group.Order);
                Assert.Equal(original.MasterGroups[0].Parties[0].PartyId, Assert.Single(group.Parties).PartyId);
                // Events must come back in the sample's order; "Witness sworn", the event 20
                // minutes after start, is checked in detail.
                Assert.Equal(new[] { "Opening", "Witness sworn", "Recess" }, session.Events.Select(e => e.Name));
                var evnt = session.Events[1];
                Assert.Equal(original.Events[1].EventId, evnt.EventId);
                Assert.Equal(Start.AddMinutes(20), evnt.TimeStamp);
                Assert.Equal(EventTypeCategory.LogEvents, evnt.EventTypeCategoryId);
                // The expected Identifier is Guid.Empty, so the round trip keeps an unset
                // identifier unset.
                Assert.Equal(Guid.Empty, evnt.Identifier);
                Assert.Equal("Witness sworn note", Assert.Single(evnt.EventNotes).Note);
                Assert.Equal(original.Events[1].EventNotes[0].UserId, evnt.EventNotes[0].UserId);
                var exhibit = Assert.Single(read.Exhibits);
                Assert.Equal("a.jpg", exhibit.FileName);
                Assert.Equal(@"C:\exhibits\a.jpg", exhibit.LocalFilePath);
            }
        }

        [Fact]
        public void CutKeepsOnlyEventsInsideTheCut()
        {
            using (var folder = new TempFolder())
            {
                var master = JvlSample.Master();
                var newPath = Path.Combine(folder.Path, "segment");

                // Cuts the in-memory master to the window 15 to 40 minutes after start, which
                // holds only the 20-minute "Witness sworn" event.
                new JVLUtility(new JVLReader()).CutJVL(master, newPath, Start.AddMinutes(15), Start.AddMinutes(40));
                // newPath has no extension; the cut is expected at newPath plus ".jvl".
                var cut = new JVLReader().ReadFile(newPath + ".jvl");

                var session = Assert.Single(cut.Sessions);
                Assert.Equal("Witness sworn", Assert.Single(session.Events).Name);
                // The written session is widened by one second on each side of the cut: 15:00
                // becomes 14:59 and 40:00 becomes 40:01 after start.
                Assert.Equal(Start.AddMinutes(15).AddSeconds(-1), session.StartDate);
                Assert.Equal(Start.AddMinutes(40).AddSeconds(1), session.EndDate);
                // Media now points at a relative folder named after the new file, ".\segment".
                Assert.Equal(@".\segment", session.Media[0].Path);
            }
        }

        [Fact]
        public void CutWithNoEndKeepsEverythingFromTheStart()
        {
            using (var folder = new TempFolder())
            {
                var newPath = Path.Combine(folder.Path, "segment");

                // A null end leaves the cut open, so everything from 15 minutes on is kept,
                // including "Recess".
                new JVLUtility(new JVLReader()).CutJVL(JvlSample.Master(), newPath, Start.AddMinutes(15), null);
                var session = Assert.Single(new JVLReader().ReadFile(newPath + ".jvl").Sessions);

                Assert.Equal(new[] { "Witness sworn", "Recess" }, session.Events.Select(e => e.Name));
                // With no end, the session keeps the sample's own end one hour after start, with
                // no one-second widening.
                Assert.Equal(Start.AddHours(1), session.EndDate);
            }
        }

        [Fact]
        public void CutOfAFileOutsideEverySessionThrowsAndWritesNothing()
        {
            using (var folder = new TempFolder())
            {
                var source = Path.Combine(folder.Path, "hearing.jvl");
                // This test uses the overload that takes a source file path, so the sample is
                // written to disk first.
                JVLWriter.WriteFile(JvlSample.Master(), source);
                var newPath = Path.Combine(folder.Path, "segment");

                // A window one day after start lies outside the sample's only session.
                Assert.Throws<ArgumentOutOfRangeException>(() =>
                    new JVLUtility(new JVLReader()).CutJVL(source, newPath, Start.AddDays(1), Start.AddDays(1).AddMinutes(5)));
                // The failure must come before any output is written, so no partial segment file
                // may remain.
                Assert.False(File.Exists(newPath + ".jvl"));
            }
        }

        [Fact]
        public void WritingWithCutSecondsKeepsEventsInsideAndShiftsSegmentStarts()
        {
            var master = JvlSample.Master();
            var stream = new MemoryStream();

            // Writes straight to a stream with cut bounds of 600 and 2000 seconds, that is 10:00
            // to 33:20 after start, which holds only the 20-minute event.
            JVLWriter.WriteXml(master, XmlWriter.Create(stream), 600, 2000);
            var read = JVLReader.ReadXml(XmlReader.Create(new MemoryStream(stream.ToArray())));

            var session = Assert.Single(read.Sessions);
            Assert.Equal("Witness sworn", Assert.Single(session.Events).Name);
            // The written segment start is moved forward to the cut start, start plus 600 s.
            Assert.Equal(Start.AddSeconds(600), session.Media[0].Segments[0].StartTime);
            // The master passed in keeps its original segment start, so writing with cut seconds
            // must leave the caller's objects unchanged.
            Assert.Equal(Start, master.Sessions[0].Media[0].Segments[0].StartTime);
        }

        [Fact]
        public void WriteXmlListWritesEveryMasterUnderOneMastersElement()
        {
            var stream = new MemoryStream();

            // Two masters that differ only in their session location are written under one root.
            JVLWriter.WriteXmlList(new[] { JvlSample.Master("Room 1"), JvlSample.Master("Room 2") }, stream);
            // A leading byte-order mark is stripped from the decoded text before it is parsed as
            // XML.
            var document = XDocument.Parse(System.Text.Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF'));

            Assert.Equal("Masters", document.Root.Name.LocalName);
            var masters = document.Root.Elements("Master").ToList();
            Assert.Equal(2, masters.Count);
            // Each Master element can be read on its own by handing ReadXml a reader over just
            // that element.
            var second = JVLReader.ReadXml(masters[1].CreateReader());
            Assert.Equal("Room 2", second.Sessions[0].Location);
        }

        [Fact]
        public void PackStandsForAMissingDepartment()
        {
            using (var folder = new TempFolder())
            {
                // An older master that has Pack in place of Department.
                var path = folder.File("old.jvl",
                    "<Master><MasterId>" + Guid.NewGuid() + "</MasterId><Id>7</Id><Title>Old room</Title>" +
                    "<Pack>Hearing pack 2</Pack><IsSealed>false</IsSealed><Sessions /></Master>");

                // Pack's text is expected to fill Department when no Department element is
                // present.
                Assert.Equal("Hearing pack 2", new JVLReader().ReadFile(path).Department);
            }
        }

        [Fact]
        public void MasterWithoutSessionsKeepsItsExhibitsAndCanBeWrittenAgain()
        {
            using (var folder = new TempFolder())
            {
                var master = JvlSample.Master();
                // Clearing the sessions covers a master that has exhibits but no session at all.
                master.Sessions.Clear();
                var path = Path.Combine(folder.Path, "empty.jvl");
                JVLWriter.WriteFile(master, path);

                var read = new JVLReader().ReadFile(path);
                Assert.Equal("Exhibit A", Assert.Single(read.Exhibits).Name);

                // Writing the read-back master again checks that a master read without sessions
                // can itself be written.
                JVLWriter.WriteFile(read, Path.Combine(folder.Path, "again.jvl"));
                Assert.Single(new JVLReader().ReadFile(Path.Combine(folder.Path, "again.jvl")).Exhibits);
            }
        }

        [Fact]
        public void JudicialLogReadsTheHearingFields()
        {
            using (var folder = new TempFolder())
            {
                // Builds one element per hearing field, each holding its own name plus " value",
                // e.g. <Judge>Judge value</Judge>.
                var hearing = string.Concat(new[]
                {
                    "ClaimantSSN", "ClaimantFirstName", "ClaimantLastName", "HearingOfficeCode", "HearingReporter",
                    "DigitalRecordingIdNumber", "Department", "Judge", "Representative", "VocationalExpert",
                    "MedicalExpert", "HearingLocation", "ClaimType", "Witness"
                }.Select(n => $"<{n}>{n} value</{n}>"));
                // This master has no Sessions element at all, which the reader must accept.
                var path = folder.File("hearing.jvl",
                    "<Master><MasterId>" + Guid.NewGuid() + "</MasterId><Id>H-1</Id><Title>Hearing</Title>" +
                    hearing + "<IsSealed>True</IsSealed></Master>");

                var read = new JVLReader().ReadFile(path);

                Assert.Equal("ClaimantSSN value", read.ClaimantSSN);
                Assert.Equal("Judge value", read.Judge);
                Assert.Equal("Witness value", read.Witness);
                Assert.Equal("Department value", read.Department);
                // IsSealed is written as "True" with a capital letter and must still read as true.
                Assert.True(read.IsSealed);
            }
        }

        [Fact]
        public void ReadsALegacyCaseFile()
        {
            using (var folder = new TempFolder())
            {
                // Single quotes in the literal are turned into double quotes afterwards, so
                // attribute values can sit inside a verbatim string.
                var path = folder.File("case.cvl",
                    @"<case>
  <caseID>CR-2019-4</caseID><title>People v. Doe</title><department>Dept 12</department><type>Criminal</type>
  <people>
    <person personID='p1'><firstName>Ann</firstName><lastName>Judge</lastName></person>
    <person personID='p2'><firstName>Bob</firstName><lastName>Bailiff</lastName></person>
    <person personID='p3'><firstName>Cy</firstName><lastName>Witness</lastName></person>
    <person personID='p4'><firstName>Dee</firstName><lastName>Plaintiff</lastName></person>
    <person personID='p5'><firstName>Ed</firstName><lastName>Doe</lastName></person>
    <person personID='p6'><firstName>Flo</firstName><lastName>Counsel</lastName></person>
  </people>
  <witnesses><witness witnessID='w1' person='p3' /></witnesses>
  <plaintiffs><plaintiff person='p4' /></plaintiffs>
  <defendants><defendant person='p5' /></defendants>
  <sessions>
    <session startTime='2019-01-02T09:00:00'>
      <judge person='p1' /><clerk person='' /><bailiff person='p2' />
      <defendantAttorneys><defendantAttorney person='p6' /></defendantAttorneys>
      <events>
        <event timestamp='2019-01-02T09:01:00' type='Note' private='false'>
          <text>Called to order</text>
          <notes><note private='true'>Quiet room</note></notes>
        </event>
      </events>
    </session>
  </sessions>
  <media>
    <mediaFile location='C:\rec\case\a.wav' startTime='2019-01-02T09:00:00' duration='90000' />
    <mediaFile location='C:\rec\case\b.wav' startTime='2019-01-02T09:01:30' duration='30000' />
  </media>
  <exhibits><exhibit><name>Exhibit 1</name><description>Letter</description></exhibit></exhibits>
</case>".Replace('\'', '"'));

                // The case format is read by a static entry point that maps it to a JVL master.
                var jvl = JVLReader.ReadFromCVL(path);

                Assert.Equal("CR-2019-4", jvl.Id);
                Assert.Equal("People v. Doe", jvl.Title);
                Assert.Equal("Dept 12", jvl.Department);
                var session = Assert.Single(jvl.Sessions);
                Assert.Equal(new DateTime(2019, 1, 2, 9, 0, 0), session.StartDate);
                Assert.Equal("Criminal", session.Type);
                // Groups are keyed by name; the judge, clerk, bailiff, defendantAttorneys,
                // plaintiffs, defendants and witnesses entries map to the groups checked below.
                var groups = session.MasterGroups.ToDictionary(g => g.Name);
                Assert.Equal("Judge", Assert.Single(groups["Judge"].Parties).LastName);
                // An empty person attribute gives an empty Clerk group rather than an error.
                Assert.Empty(groups["Clerk"].Parties);
                Assert.Equal("Bob", Assert.Single(groups["Bailiff"].Parties).FirstName);
                Assert.Equal("Counsel", Assert.Single(groups["Defense"].Parties).LastName);
                // The file has no prosecution entry, yet a Prosecution group is still created,
                // empty.
                Assert.Empty(groups["Prosecution"].Parties);
                Assert.Equal("Plaintiff", Assert.Single(groups["Plaintiff"].Parties).LastName);
                Assert.Equal("Doe", Assert.Single(groups["Defendant"].Parties).LastName);
                Assert.Equal("Witness", Assert.Single(groups["Witness"].Parties).LastName);
                var evnt = Assert.Single(session.Events);
                Assert.Equal("Called to order", evnt.Name);
                Assert.True(Assert.Single(evnt.EventNotes).IsPrivate);
                var media = Assert.Single(session.Media);
                // The media path is the folder that holds the media files, not a single file.
                Assert.Equal(@"C:\rec\case", media.Path);
                // The duration is read as milliseconds: the first file's start plus 90000 ms,
                // which is 1 min 30 s, is where the second file starts.
                Assert.Equal(new DateTime(2019, 1, 2, 9, 1, 30), media.Segments[0].EndTime);
                Assert.Equal(@"C:\rec\case\b.wav", media.Segments[1].Path);
                Assert.Equal("Letter", Assert.Single(jvl.Exhibits).Description);
            }
        }

        [Fact]
        public void CaseFileNamingAnUnknownPersonFails()
        {
            using (var folder = new TempFolder())
            {
                var path = folder.File("case.cvl",
                    "<case><caseID>1</caseID><title>T</title><department>D</department><type>Civil</type><people />" +
                    "<sessions><session startTime=\"2019-01-02T09:00:00\"><judge person=\"nobody\" /></session></sessions>" +
                    "<media /></case>");

                // A person reference with no matching personID ends the whole import with a lookup
                // failure.
                Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => JVLReader.ReadFromCVL(path));
            }
        }

        [Fact]
        public async Task PartyListReadsAnEmptyPartyAndGoesOn()
        {
            var list = new PartyInfoList();
            var xml = "<Parties><Party /><Party><FirstName>Ann</FirstName><LastName>Lee</LastName></Party></Parties>";

            var reader = XmlReader.Create(new StringReader(xml));
            // ReadXml is called with the reader already on the root element, where MoveToContent
            // places it.
            reader.MoveToContent();

            // The read runs on a worker task, so a reader that stops advancing on the empty <Party
            // /> shows up as a timeout.
            var read = Task.Run(() => list.ReadXml(reader));

            // Passes only if the read finished before the 10-second delay task.
            Assert.Same(read, await Task.WhenAny(read, Task.Delay(TimeSpan.FromSeconds(10))));
            // The empty element still yields a party, and the party after it is read in full.
            Assert.Equal(2, list.Parties.Count);
            Assert.Equal("Lee", list.Parties[1].LastName);
        }

        [Fact]
        public async Task SegmentAttributeListReadsAnEmptyAttributeAndGoesOn()
        {
            var list = new MediaSegmentAttributeInfoList();
            var xml = "<Attributes><Attribute /><Attribute><Name>Codec</Name><Value>PCM</Value></Attribute></Attributes>";

            var reader = XmlReader.Create(new StringReader(xml));
            reader.MoveToContent();

            var read = Task.Run(() => list.ReadXml(reader));

            // As with parties, the read must end within 10 seconds; the empty <Attribute /> still
            // counts, and the next one is read in full.
            Assert.Same(read, await Task.WhenAny(read, Task.Delay(TimeSpan.FromSeconds(10))));
            Assert.Equal(2, list.Attributes.Count);
            Assert.Equal("PCM", list.Attributes[1].Value);
        }
    }
}
