/*
 * Declares one async segment save that takes a filename and two double marks and returns a string
 * array.
 */
using System.Threading.Tasks;

namespace EVTEVO.UniViewer
{
    public interface IEvtevoSessionMarkinMarkout
    {
        Task<string[]> SaveSessionSegmentAsync(string filename, double markin, double markout);
    }
}
