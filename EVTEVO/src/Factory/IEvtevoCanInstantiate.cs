namespace EVTEVO.Factory
{
    /// <summary>
    /// Represents an abstract method for instantiating an object to configure EVTEVOSubsystemFactory
    /// </summary>
    public interface IEvtevoCanInstantiate
    {
        /// <summary>
        /// Returns an untyped instance; the factory casts it to the expected subsystem interface.
        /// </summary>
        object Instantiate();
    }
}
