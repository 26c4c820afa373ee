/*
 * Holds one settable start file path in static, process-wide state.
 */
namespace EVTEVO.UniViewer.UI.Core
{
    public static class StartupInstructions
    {
        public static string StartFilePath { get; set; }
    }
}
