namespace EVTEVO.UniViewer
{
    /// <summary>
    /// Indicates a player changed the media on which it is operating.
    /// </summary>
    public interface IEvtevoMediaChanged
    {
        /// <summary>
        /// Raised when the player switches to different media.
        /// </summary>
        event System.EventHandler<MediaChangedEventArgs> MediaChanged;
    }
}
