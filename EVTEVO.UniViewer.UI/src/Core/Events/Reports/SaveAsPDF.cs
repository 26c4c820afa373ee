using System.Collections.Generic;
using EVTEVO.UniViewer.UI.Models;


namespace EVTEVO.UniViewer.UI.Core.Events.Reports;

/// <summary>
/// Represents an event that includes a list of notes that have been selected for inclusion 
/// into a SMART report. The command report is to be saved using the default methodology.
/// </summary>
public class SaveAsPDF : BaseReportEvent
{
    /// <summary>
    /// Report notes are collected for a PDF that is then saved using the default saving method.
    /// </summary>
    public SaveAsPDF(SessionModel session, List<SessionNotesBaseModel> selectedNotes = null) : base(session, selectedNotes)
    {
    }
}
