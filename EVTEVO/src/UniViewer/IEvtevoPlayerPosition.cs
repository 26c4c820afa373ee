namespace EVTEVO.UniViewer
{
    /// <summary>
    /// Player position.
    /// </summary>
    public interface IEvtevoPlayerPosition
    {
        /// <summary>
        /// Gets the marker - the actual position of the player.
        /// </summary>
        /// <value>The marker.</value>
        double Marker { get; }
    }
}
