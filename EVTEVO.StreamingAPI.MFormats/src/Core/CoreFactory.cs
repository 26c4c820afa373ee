/*
 * Supplies one factory for media services, created on first access and always a CoreMFormats.
 */
using EVTEVO.StreamingAPI.Graph;

namespace EVTEVO.StreamingAPI.MFormats.Core
{
    internal abstract class CoreFactory
    {
        private static CoreFactory _instance;
        public static CoreFactory Instance => _instance ?? (_instance = new CoreMFormats());

        public abstract IMediaServices CreateMediaServices();
    }
}
