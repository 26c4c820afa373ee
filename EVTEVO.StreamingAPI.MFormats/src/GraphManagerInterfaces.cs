/*
 * Lifecycle contracts for graph filters: asynchronous setup and teardown, start and stop, lookup
 * by id, and a diagnostic text dump.
 */
namespace EVTEVO.StreamingAPI.MFormats
{
    public interface IFilterSetup
    {
        void SetupAsync();
        void TeardownAsync();
    }

    public interface IStartable
    {
        void StartAsync();
        void StopAsync();
    }

    public interface IFilterFindable
    {
        bool IsThisYou(string id);
    }

    internal interface IDiagnosticDumpable
    {
        string DumpDiagnostics();
    }
}
