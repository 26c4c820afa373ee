using System.Collections.Generic;
using EVTEVO.UniViewer.UI.Models;

namespace EVTEVO.UniViewer.UI.Core.Events.Reports;

/// <summary>
/// Represents an event that will result in the creation of a command report.
/// </summary>
public abstract class BaseReportEvent
{
    /// <summary>
    /// Null means no notes were selected; the property below never returns null.
    /// </summary>
    private List<SessionNotesBaseModel> _selectedNotes;

    public BaseReportEvent(SessionModel session, List<SessionNotesBaseModel> selectedNotes = null)
    {
        _selectedNotes = selectedNotes;
        Session = session;
    }

    /// <summary>
    /// The notes that go into the command report.
    /// </summary>
    public List<SessionNotesBaseModel> SelectedNotes { get => _selectedNotes ?? new(); }

    public SessionModel Session { get; }
}
