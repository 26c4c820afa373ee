namespace EVTEVO.Flex.Core.Config
{
    /// <summary>
    /// Persists configuration in an in-memory object
    /// </summary>
    public class InMemoryConfigProvider<T> : IConfigProvider<T>
    {
        /// <summary>
        /// Holds default(T) until SaveConfig is called, so GetConfig may return null for reference
        /// types.
        /// </summary>
        private T _config;

        public T GetConfig() => _config;

        /// <summary>
        /// Keeps the given reference, so later changes to that object show up in GetConfig.
        /// </summary>
        public void SaveConfig(T config) => _config = config;
    }
}
