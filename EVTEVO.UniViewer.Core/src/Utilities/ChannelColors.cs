namespace EVTEVO.UniViewer.Core.Utilities
{
    /// <summary>
    /// Channel colours ("#rrggbb") by zero-based channel number.
    /// </summary>
    public static class ChannelColors
    {
        public static readonly string[] Colors =
        {
            "#007ec2", "#01b768", "#e8a317", "#c0392b", "#8e44ad", "#16a085", "#d35400", "#2c3e50",
            "#7f8c8d", "#f1c40f", "#27ae60", "#e74c3c", "#3498db", "#9b59b6", "#1abc9c", "#e67e22"
        };
    }
}
