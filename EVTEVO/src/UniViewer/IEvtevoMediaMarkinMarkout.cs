/*
 * Declares one async segment save that takes a filename and two double marks and returns a bool.
 */
using System.Threading.Tasks;

namespace EVTEVO.UniViewer
{
    public interface IEvtevoMediaMarkinMarkout
    {
        Task<bool> SaveMediaSegmentAsync(string filename, double markin, double markout);
    }

}
