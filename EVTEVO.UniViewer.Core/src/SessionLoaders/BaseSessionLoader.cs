using EVTEVO.Playback;
using System.Threading.Tasks;

namespace EVTEVO.UniViewer.Core.SessionLoaders
{
    /// <summary>
    /// Base class for the other Session Loaders to inherit in each generation.
    /// </summary>
    public abstract class BaseSessionLoader<T> : ISessionLoader
    {
        /// <summary>
        /// Loads the data from the session file from a given file path.
        /// </summary>
        protected abstract Task<T> LoadSessionFromPathAsync(string path);

        /// <summary>
        /// Takes the data loaded from a session file and converts to a IEvtevoSession
        /// </summary>
        protected abstract Task<IEvtevoSession> ConvertToEvtevoSessionAsync(T session, string path);

        /// <summary>
        /// Loads a IEvtevoSession from a given file path.
        /// </summary>
        public async Task<IEvtevoSession> LoadAsync(string path)
        {
            var session = await LoadSessionFromPathAsync(path);
            return await ConvertToEvtevoSessionAsync(session, path);
        }
    }
}
