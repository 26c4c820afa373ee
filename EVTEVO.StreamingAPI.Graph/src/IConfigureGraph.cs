/*
 * SourcesBuilder and ChannelsBuilder return builders that are passed to the first CreateGraph
 * overload. The second overload builds a graph from two JSON strings.
 */
namespace EVTEVO.StreamingAPI.Graph
{
    public interface IConfigureGraph
    {
        IBuildSources SourcesBuilder(string name, string description);
        IBuildChannels ChannelsBuilder(string name, string description);
        IGraphControls CreateGraph(IBuildSources sources, IBuildChannels channels);
        IGraphControls CreateGraph(string jsonInput, string jsonOutput);
    }
}
