using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using EVTEVO.Factory;
using EVTEVO.Tests.Engine;
using EVTEVO.UniViewer;
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.Core.Entities.JVL;
using EVTEVO.UniViewer.Core.SessionLoaders;
using EVTEVO.UniViewer.Core.TranscriptLoaders;
using EVTEVO.UniViewer.Core.Utilities.JVL;
using Microsoft.Extensions.Logging.Abstractions;

namespace EVTEVO.Tests.Sessions
{
    /// <summary>
    /// PlaybackService joined as EVTEVO.UniViewer.UI's Bootstrapper joins it (the playback system loaded by name,
    /// the session factory with both loaders, the transcript factory), and a folder for the files a
    /// test writes.
    /// </summary>
    internal sealed class SessionScope : IDisposable
    {
        public static readonly DateTime Start = new DateTime(2020, 3, 5, 10, 0, 0);

        public IEvtevoUniViewerSystem System { get; }
        public SessionFactory Sessions { get; }
        public PlaybackService Playback { get; }
        public string Folder { get; }

        public SessionScope(ICredentialProvider credentialProvider = null)
        {
            Folder = Path.Combine(Path.GetTempPath(), "evtevo-sessions-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            System = (IEvtevoUniViewerSystem)new EvtevoFactoryConfigurationAssembly(
                "EVTEVO.PlaybackSystem.StreamingAPI",
                "EVTEVO.PlaybackSystem.EvtevoUniViewerSystem").Instantiate();
            System.SetLoggerFactory(NullLoggerFactory.Instance);
            Sessions = new SessionFactory(new Notewise3SessionLoader(), new JvlSessionLoader(new JVLReader(), System, credentialProvider));
            var transcripts = new TranscriptFactory(new TXT_TranscriptLoader(), new SMI_TranscriptLoader(), new VTT_SRT_TranscriptLoader());
            Playback = new PlaybackService(NullLogger<PlaybackService>.Instance, Sessions, System, transcripts);
        }

        public string File(string relativePath) => Path.Combine(Folder, relativePath);

        /// <summary>
        /// Writes a stereo 48 kHz tone (440 Hz left, 660 Hz right) of the given length.
        /// </summary>
        public string Wav(string relativePath, double seconds)
        {
            var path = File(relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            WavFile.Tones(2, 48000, seconds).Save(path);
            return path;
        }

        /// <summary>
        /// A JVL log in the folder whose one session runs from Start to Start + 7 s, with its media
        /// in ./media: a 3 s take at Start and a 2 s take at Start + 5 s (a 2 s gap between them).
        /// Beside the takes lie a file and a folder that are no media. Two events, one note each,
        /// and one exhibit.
        /// </summary>
        public string TwoTakeJvl()
        {
            Directory.CreateDirectory(File(Path.Combine("media", "thumbnails")));
            global::System.IO.File.WriteAllText(File(Path.Combine("media", "notes.xml")), "<notes />");
            return Jvl(Start, Start.AddSeconds(7), (0, 3.0), (5, 2.0));
        }

        /// <summary>
        /// A JVL log in the folder with one session from start to end and a take in ./media for
        /// each (seconds after Start, length), named by its start time. Two events, one note each,
        /// and one exhibit.
        /// </summary>
        public string Jvl(DateTime start, DateTime end, params (double At, double Seconds)[] takes)
        {
            foreach (var take in takes)
                Wav(Path.Combine("media", Start.AddSeconds(take.At).ToString("yyyy-MM-dd_HH.mm.ss", CultureInfo.InvariantCulture) + ".wav"), take.Seconds);
            var master = new JvlPublishSession
            {
                MasterId = Guid.NewGuid(),
                Id = "CASE-9",
                Title = "Takes",
                Department = "Civil",
                Sessions = new List<SessionInfo>
                {
                    new SessionInfo
                    {
                        SessionId = Guid.NewGuid(),
                        StartDate = start,
                        EndDate = end,
                        Location = "Room 2",
                        Type = "Hearing",
                        Media = new List<MediaInfo> { new MediaInfo { Path = @".\media", DeviceId = Guid.NewGuid() } },
                        MasterGroups = new List<MasterGroupInfo>(),
                        Events = new List<EventInfo> { Event("Opening", 1), Event("Recess", 6) }
                    }
                },
                Exhibits = new List<ExhibitInfo>
                {
                    new ExhibitInfo { ExhibitId = Guid.NewGuid(), Name = "Exhibit A", Description = "Letter", FileName = "a.pdf" }
                }
            };
            var path = File("hearing.jvl");
            JVLWriter.WriteFile(master, path);
            return path;
        }

        private static EventInfo Event(string name, double seconds) => new EventInfo
        {
            EventId = Guid.NewGuid(),
            Name = name,
            Type = "Log",
            TimeStamp = Start.AddSeconds(seconds),
            EventTypeId = Guid.NewGuid(),
            EventTypeCategoryId = EventTypeCategory.LogEvents,
            PositionSeconds = seconds,
            EventNotes = new List<EventNoteInfo> { new EventNoteInfo { EventNoteId = Guid.NewGuid(), UserId = Guid.NewGuid(), Note = name + " note" } }
        };

        public void Dispose()
        {
            Playback.DisposePlayer();
            System.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        /// <summary>
        /// Polls until the condition holds; false when it did not within the time allowed.
        /// </summary>
        public static async Task<bool> Eventually(Func<bool> condition, double seconds = 10)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                if (condition()) return true;
                await Task.Delay(20);
            }
            return condition();
        }
    }
}
