/*
 * Both methods return object, so a caller must cast the result to the interface it needs.
 */
using System.Threading.Tasks;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface IFindFilter
    {
        object Find(string id);

        Task<object> FindAsync(string id);
    }
}
