namespace EVTEVO.Recording
{
    /// <summary>
    /// Levels of Video Quality.
    /// </summary>
    public enum EVTEVOVideoQuality : byte 
    {
        /// <summary>
        /// The unknown value.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The good quality.
        /// </summary>
        Good = 1, 

        /// <summary>
        /// The better quality.
        /// </summary>
        Better = 2, 

        /// <summary>
        /// The best quality.
        /// </summary>
        Best = 3
    }
}
