namespace EVTEVO.Flex.Core.Config
{
    /// <summary>
    /// Abstraction for providing and saving configuration from it's backing store
    /// </summary>
    /// <typeparam name="T">Type used to generically provide configuration for.</typeparam>
    public interface IConfigProvider<T>
    {
        /// <summary>
        /// Returns the current configuration from the backing store.
        /// </summary>
        T GetConfig();

        /// <summary>
        /// Replaces the stored configuration with the given value.
        /// </summary>
        void SaveConfig(T config);
    }
}
