using Xunit;

namespace EVTEVO.Tests.Sessions
{
    /// <summary>
    /// The session tests play in real time and load the playback system by name: they run one
    /// after another, apart from the other tests, so that timing holds and Mono never loads the
    /// same assemblies on two threads at once (Mono 6.8 can crash doing that).
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class SessionsCollection
    {
        public const string Name = "Sessions";
    }
}
