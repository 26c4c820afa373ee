/*
 * The concrete factory behind CoreFactory.Instance, returning new CoreMFormatsMediaServices on
 * every call.
 */
using EVTEVO.StreamingAPI.Graph;

namespace EVTEVO.StreamingAPI.MFormats.Core
{
    internal class CoreMFormats : CoreFactory
    {
        public override IMediaServices CreateMediaServices() => new CoreMFormatsMediaServices();
    }
}
