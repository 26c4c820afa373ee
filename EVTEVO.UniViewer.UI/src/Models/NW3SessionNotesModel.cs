/*
 * Adds a color string and a speaker name to the shared note fields.
 */
namespace EVTEVO.UniViewer.UI.Models
{
    public class NW3SessionNotesModel : SessionNotesBaseModel
    {
        public string Color { get; set; }
        public string Speaker { get; set; }
    }
}
