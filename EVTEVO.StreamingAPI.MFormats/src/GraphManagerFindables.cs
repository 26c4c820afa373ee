using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EVTEVO.StreamingAPI.Graph;

namespace EVTEVO.StreamingAPI.MFormats
{
  /// <summary>
  /// Handle requests to find specific frame formatters
  /// </summary>
  internal class GraphManagerFindables : IFindFilter
  {
    public GraphManagerFindables(IReadOnlyCollection<IFilterFindable> findables)
    {
      Findables = findables;
    }

    /// <summary>
    /// Locate filter in chain
    /// </summary>
    public object Find(string id)
    {
      // Returns the first match in the BuildList order, or null when no findable claims the id.
      return Findables.FirstOrDefault(x => x.IsThisYou(id));
    }
    public Task<object> FindAsync(string id)
    {
      // Runs on the thread pool, not on the graph task queue, so it is not ordered with start and
      // stop requests.
      return Task.Run(() => Find(id));
    }

    /// <summary>
    /// Graph endpoints
    /// </summary>
    private IReadOnlyCollection<IFilterFindable> Findables { get; }
  }
}
