/*
 * Plain data holder pairing a pause-marker visibility flag with a size percentage; neither
 * property raises change notifications.
 */
namespace EVTEVO.UniViewer.UI.Models
{
    public class PauseBreakModel
    {
        public bool ShowPauseMark { get; set; }
        public double SizePercentage { get; set; }
    }
}
