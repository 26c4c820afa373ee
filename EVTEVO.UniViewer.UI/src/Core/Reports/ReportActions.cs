/*
 * Turns report requests from the event aggregator into PDFs. Each handler builds a
 * SessionReportModel from the message's session and selected notes, passes it to a new
 * PdfGenerator, and either saves to a path the user picks or opens a preview. Failures are logged
 * and swallowed, so a failed request leaves only log entries, plus a message box when the preview
 * file is in use.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using Microsoft.Extensions.Logging;
using EVTEVO.UniViewer.UI.Core.Events;
using EVTEVO.UniViewer.UI.Core.Events.Reports;
using EVTEVO.UniViewer.UI.Models;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Entities.JVL;
using EVTEVO.UniViewer.Core.Utilities;
using EVTEVO.UniViewer.UI.Controls;

namespace EVTEVO.UniViewer.UI.Core.Reports
{
    public class ReportActions :
        IHandle<OpenAsPDF>,
        IHandle<SaveAsPDF>
    {
        private readonly ILogger<ReportActions> _logger;
        private readonly DialogManager _dialogManager;

        public ReportActions(
            ILogger<ReportActions> logger,
            IEventAggregator eventAggregator,
            DialogManager dialogManager)
        {
            _logger = logger;
            _dialogManager = dialogManager;
            // Subscribing here means the instance receives OpenAsPDF and SaveAsPDF as soon as it
            // is constructed.
            eventAggregator.Subscribe(this);
        }

        public void Handle(SaveAsPDF message)
        {
            var session = message.Session;

            var reportTitle = $"Viewer 8 Report - {session.SessionTitle}".GetValidPath();

            var dialog = new Microsoft.Win32.SaveFileDialog()
            {
                Filter = " PDF  | *.pdf",
                FileName = $"{reportTitle}.pdf",
            };

            // ShowDialog returns a nullable bool; cancel or close (false or null) ends the request
            // before any report is built.
            if (dialog.ShowDialog() != true)
                return;

            try
            {
                var pdf = new PdfGenerator(
                    CreateSessionReportModel(session, message.SelectedNotes));
                pdf.SavePDF(dialog.FileName);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error occured while creating PDF");
                _logger.LogError(ex.ToString());
            }
        }

        public void Handle(OpenAsPDF message)
        {
            var session = message.Session;

            try
            {
                var pdf = new PdfGenerator(
                    CreateSessionReportModel(session, message.SelectedNotes));
                // Each request uses a new generator, so its kill-before-save step never sees an
                // earlier preview; if that preview still holds the temp file, saving over it
                // raises the IOException handled below.
                pdf.OpenPDF();
            }
            catch (System.IO.IOException ioEx)
            {
                _dialogManager.ShowMessageBox("A preview window for this session is already open.", "Error",
                    MessageBoxOptions.Ok);
                _logger.LogError(ioEx, "Failed to open pdf because it is in use by another process.");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error occured while creating PDF");
                _logger.LogError(ex.ToString());
            }
        }


        /// <summary>
        /// Copies the session's original entity into a report model and optionally narrows its
        /// events to the selected notes.
        /// </summary>
        private static SessionReportModel CreateSessionReportModel(SessionModel session,
            System.Collections.Generic.IReadOnlyCollection<SessionNotesBaseModel> selectedNotes)
        {
            var model = new SessionReportModel();
            // Only Notewise3 and JVL sessions can be reported; any other type throws, and
            // the handlers above log that.
            switch (session.SessionType)
            {
                case SessionType.Notewise3:
                    var nw3 = session.GetSession<Notewise3PublishSession>().OriginalEntity;
                    model.CopyFromNotewise3Session(nw3);
                    break;
                case SessionType.JVL:
                    var s7 = session.GetSession<JvlPublishSession>().OriginalEntity;
                    model.CopyFromJvlSession(s7);
                    break;
                default:
                    throw new InvalidOperationException("This method currently only supports sessions from NW or S7");
            }

            // An empty selection keeps every event. Otherwise an event stays only if some note
            // with the same Time is selected, so notes passed in with none selected leave an empty
            // table. The filter is deferred and runs when PdfGenerator enumerates Events while
            // building the body.
            if (selectedNotes.Any())
                model.Events = model.Events.Where(e =>
                    selectedNotes.Any(sn => sn.Time == e.TimeStamp && sn.IsSelected));

            return model;
        }

    }
}
