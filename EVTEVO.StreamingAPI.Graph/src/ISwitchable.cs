/*
 * Switches to the input at the given index and returns a bool.
 */
using System.IO.MemoryMappedFiles;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface ISwitchable
    {
        bool SwitchTo(int index);
    }
}
