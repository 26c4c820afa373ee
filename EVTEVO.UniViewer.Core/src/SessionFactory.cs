/*
 * Turns a file path into a playback session by picking the loader for the session type and
 * awaiting its LoadAsync; no state is kept between calls.
 */
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.SessionLoaders;
using System;
using System.Threading.Tasks;

namespace EVTEVO.UniViewer.Core
{
    public class SessionFactory
    {
        private readonly Notewise3SessionLoader _notewise3SessionLoader;
        private readonly JvlSessionLoader _jvlSessionLoader;

        public SessionFactory(Notewise3SessionLoader notewise3SessionLoader, JvlSessionLoader jvlSessionLoader)
        {
            _notewise3SessionLoader = notewise3SessionLoader;
            _jvlSessionLoader = jvlSessionLoader;
        }

        public async Task<EVTEVO.Playback.IEvtevoSession> CreateFromPathAsync(string filePath, SessionType sessionType)
        {
            var sessionLoader = SelectSessionLoader(sessionType);
            return await sessionLoader.LoadAsync(filePath);
        }

        /// <summary>
        /// Only Notewise3 and JVL have loaders; every other type, Folder and SingleFile included,
        /// throws NotImplementedException before any file is read.
        /// </summary>
        private ISessionLoader SelectSessionLoader(SessionType sessionType)
        {
            switch (sessionType)
            {
                case SessionType.Notewise3: return _notewise3SessionLoader;
                case SessionType.JVL: return _jvlSessionLoader;
                default: throw new NotImplementedException();
            }
        }
    }
}
