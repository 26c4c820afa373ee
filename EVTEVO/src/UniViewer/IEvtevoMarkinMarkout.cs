using System;
using System.Threading.Tasks;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// Markin markout.
    /// </summary>
    [Obsolete("Use IEvtevoMediaMarkinMarkout or IEvtevoSessionMarkinMarkout instead", true)]
    public interface IEvtevoMarkinMarkout
    {
        /// <summary>
        /// Save the specified folder, markin and markout.
        /// </summary>
        /// <returns>The save.</returns>
        /// <param name="folder">Folder.</param>
        /// <param name="markin">Markin.</param>
        /// <param name="markout">Markout.</param>
        Task<bool> Save(string folder, double markin, double markout);
    }
}
