/*
 * Recording system that keeps the given configuration and returns a new MockRecordingRecorder from
 * every preview or recorder call, ignoring the renderer.
 */
using Microsoft.Extensions.Logging;
using EVTEVO.Recording;

namespace EVTEVO.Factory.Mocks
{
    public class MockRecordingSystem : IEvtevoRecordingSystem
    {
        public MockRecordingSystem(IEvtevoRecordingConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IEvtevoRecordingConfiguration Configuration { get; }

        /// <summary>
        /// Preview and recording get the same recorder type, and nothing here distinguishes them.
        /// </summary>
        public IEvtevoCanRecord CreatePreview(EVTEVO.Controls.IEvtevoCanRender pRenderer)
        {
            return new MockRecordingRecorder();
        }

        public IEvtevoCanRecord CreateRecorder(EVTEVO.Controls.IEvtevoCanRender pRenderer)
        {
            return new MockRecordingRecorder();
        }

        public IEvtevoCanRecord CreateRecorder()
        {
            return new MockRecordingRecorder();
        }

        public void SetLoggerFactory(ILoggerFactory loggerFactory)
        {
            // Not using this yet
        }

        /// <summary>
        /// Does nothing, so this class does not dispose the recorders it created.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
