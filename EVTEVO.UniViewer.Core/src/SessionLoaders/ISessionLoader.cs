/*
 * Loads a session asynchronously from a path string, returning a task of IEvtevoSession.
 */
using System.Threading.Tasks;
using EVTEVO.UniViewer.Core.Entities;
using Microsoft.Extensions.Logging;

namespace EVTEVO.UniViewer.Core.SessionLoaders
{
    public interface ISessionLoader
    {
        Task<EVTEVO.Playback.IEvtevoSession> LoadAsync(string path);
    }
}
