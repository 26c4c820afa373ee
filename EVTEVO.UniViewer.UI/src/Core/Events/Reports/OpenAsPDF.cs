using System.Collections.Generic;
using EVTEVO.UniViewer.UI.Models;


namespace EVTEVO.UniViewer.UI.Core.Events.Reports;

/// <summary>
/// Represents an event that includes a list of notes that have been selected for inclusion 
/// into a SMART report. The command report is to be opened in the appropriate application registered 
/// for .pdf, if any.
/// </summary>
public class OpenAsPDF : BaseReportEvent
{
    /// <summary>
    /// Report notes are collected for a PDF that is then opened in whatever application is
    /// registered for .pdf files.
    /// </summary>
    public OpenAsPDF(SessionModel session, List<SessionNotesBaseModel> selectedNotes = null) : base(session, selectedNotes)
    {
    }
}
