/*
 * Lists four session kinds; Notewise3 is zero and therefore the default value.
 */
namespace EVTEVO.UniViewer.Core.Entities
{
    public enum SessionType
    {
        Notewise3,
        JVL,
        Folder,
        SingleFile
    }
}
