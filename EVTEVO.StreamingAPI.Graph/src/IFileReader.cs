/*
 * Queues or selects the next file that a reader plays.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public interface IFileReader
    {
        void SetNextFile(string filename);
    }
}
