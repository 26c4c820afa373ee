using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.SessionLoaders;
using EVTEVO.UniViewer.Core.Utilities.JVL;
using EVTEVO.UniViewer.UI.Core.Events.Reports;
using EVTEVO.UniViewer.UI.Core.Reports;
using EVTEVO.UniViewer.UI.Models;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using Xunit;

namespace EVTEVO.Tests.Reports
{
    /// <summary>
    /// The report job of EVTEVO.UniViewer.UI (menu "Save as PDF", notes panel "Save Selection as PDF"): a saved
    /// Notewise 3 log loaded through SessionFactory, held in a SessionModel as the playback view
    /// holds it, the report model built by ReportActions from the published message, and the PDF
    /// written by PdfGenerator. The save dialog around it is WPF and is not run here.
    /// </summary>
    public class PdfReportTests
    {
        private static readonly DateTime Start = new DateTime(2021, 6, 1, 9, 30, 0);

        private sealed class Folder : IDisposable
        {
            public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "evtevo-report-" + Guid.NewGuid().ToString("N"));

            public Folder() => Directory.CreateDirectory(Path);

            public string File(string name) => System.IO.Path.Combine(Path, name);

            public void Dispose()
            {
                try { Directory.Delete(Path, true); } catch (IOException) { }
            }
        }

        private static async Task<SessionModel> LoadSession(Folder folder)
        {
            var log = new Notewise3PublishSession
            {
                Name = "Interview",
                Description = "Second interview",
                Location = "Room B",
                StartTime = Start,
                EndTime = Start.AddMinutes(2),
                Media = { new SessionMediaItem { Path = "media/interview.mp4", StartTime = Start, Duration = 90m } },
                Events =
                {
                    new SessionEvent { TimeStamp = Start.AddSeconds(10), Speaker = "Officer", Notes = "Caution given" },
                    new SessionEvent { TimeStamp = Start.AddSeconds(40), Speaker = "Witness", Notes = "Names the driver" }
                },
                AudioChannels = { new SessionAudioChannel { Name = "Officer", SessionChannelIndex = 0 } },
                CustomFields = { new SessionCustomField { Label = "Case", Value = "17" } }
            };
            Directory.CreateDirectory(folder.File("media"));
            File.WriteAllText(folder.File("media/interview.mp4"), "not played here");
            var path = folder.File("Interview.ntwslog");
            File.WriteAllText(path, log.Serialize(Encoding.UTF8));

            var factory = new SessionFactory(new Notewise3SessionLoader(), new JvlSessionLoader(new JVLReader(), null, null));
            return new SessionModel { DataObject = await factory.CreateFromPathAsync(path, SessionType.Notewise3) };
        }

        /// <summary>
        /// ReportActions builds the report model in a private step between the message and the
        /// generator; it is called here as its handlers call it.
        /// </summary>
        private static SessionReportModel ReportModel(BaseReportEvent message) =>
            (SessionReportModel)typeof(ReportActions)
                .GetMethod("CreateSessionReportModel", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { message.Session, message.SelectedNotes });

        /// <summary>
        /// The words drawn on each page (each is shown by its own "(word) Tj" in the decoded
        /// content streams), joined by spaces.
        /// </summary>
        private static string[] PageTexts(string pdfPath)
        {
            using (var document = PdfReader.Open(pdfPath, PdfDocumentOpenMode.Import))
            {
                return document.Pages.Cast<PdfPage>()
                    .Select(page => string.Concat(Enumerable.Range(0, page.Contents.Elements.Count)
                        .Select(i => Encoding.GetEncoding(1252).GetString(page.Contents.Elements.GetDictionary(i).Stream.UnfilteredValue))))
                    .Select(content => string.Join(" ", Regex.Matches(content, @"\((.*?)\) Tj").Cast<Match>().Select(m => m.Groups[1].Value)))
                    .ToArray();
            }
        }

        [Fact]
        public async Task SaveAsPdfWritesTheSessionsNotesAndProperties()
        {
            using (var folder = new Folder())
            {
                var session = await LoadSession(folder);
                var pdf = folder.File("report.pdf");

                new PdfGenerator(ReportModel(new SaveAsPDF(session))).SavePDF(pdf);

                Assert.Equal("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(pdf), 0, 4));
                var text = Assert.Single(PageTexts(pdf));
                Assert.Contains("Interview", text);
                Assert.Contains("Room B", text);
                Assert.Contains("Caution given", text);
                Assert.Contains("Names the driver", text);
                Assert.Contains("Witness", text);
            }
        }

        /// <summary>
        /// "Save Selection as PDF" sends every row of the notes panel, built from the session's
        /// events as the panel builds them; only the rows the user selected go into the report.
        /// </summary>
        [Fact]
        public async Task SaveSelectionWritesOnlyTheSelectedNotes()
        {
            using (var folder = new Folder())
            {
                var session = await LoadSession(folder);
                var rows = session.GetSession<Notewise3PublishSession>().OriginalEntity.Events.OrderBy(e => e.TimeStamp)
                    .Select(e => (SessionNotesBaseModel)new NW3SessionNotesModel { Speaker = e.Speaker, Note = e.Notes, Time = e.TimeStamp })
                    .ToList();
                rows[1].IsSelected = true;
                var pdf = folder.File("selection.pdf");

                new PdfGenerator(ReportModel(new SaveAsPDF(session, rows))).SavePDF(pdf);

                var text = Assert.Single(PageTexts(pdf));
                Assert.Contains("Names the driver", text);
                Assert.DoesNotContain("Caution given", text);
            }
        }
    }
}
