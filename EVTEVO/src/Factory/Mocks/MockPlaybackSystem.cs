/*
 * Playback system that returns a new MockPlaybackPlayer or MockPlaybackMonitor from each create
 * call and keeps the configuration it was given. The reference time is not passed on.
 * SetLoggerFactory and Dispose do nothing, so this class neither tracks nor disposes the objects
 * it creates.
 */
using EVTEVO.Controls;
using EVTEVO.Playback;
using Microsoft.Extensions.Logging;


namespace EVTEVO.Factory.Mocks
{
    public class MockPlaybackSystem : IEvtevoPlaybackSystem
    {
        private IEvtevoPlaybackConfiguration _configuration;
        public MockPlaybackSystem(IEvtevoPlaybackConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// Returns the configuration passed to the constructor, which may be null because the
        /// constructor does not check it.
        /// </summary>
        public IEvtevoPlaybackConfiguration Configuration => _configuration;

        public IEvtevoCanPlay CreatePlayer(IEvtevoSession session)
        {
            return new MockPlaybackPlayer(session);
        }

        public IEvtevoCanPlay CreatePlayer(IEvtevoSession session, IEvtevoCanRender renderer)
        {
            return new MockPlaybackPlayer(session, renderer);
        }

        public IEvtevoCanMonitor CreateMonitor(string filename, long reftime)
        {
            return new MockPlaybackMonitor(filename);
        }

        public IEvtevoCanMonitor CreateMonitor(string filename, long reftime, IEvtevoCanRender renderer)
        {
            return new MockPlaybackMonitor(filename, renderer);
        }

        public void SetLoggerFactory(ILoggerFactory loggerFactory)
        {
        }

        public void Dispose()
        {
        }
    }
}
