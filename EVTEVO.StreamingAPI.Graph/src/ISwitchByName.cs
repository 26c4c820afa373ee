/*
 * Switches to the input with the given name and returns a bool.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public interface ISwitchByName
    {
        bool SwitchTo(string name);
    }
}
