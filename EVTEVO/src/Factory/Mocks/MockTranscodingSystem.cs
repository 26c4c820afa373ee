/*
 * Transcoding system in which every member, including SetLoggerFactory, throws
 * NotImplementedException. The default factory therefore yields an object that cannot produce
 * configurations or transcoders.
 */
using EVTEVO.Transcoding;
using Microsoft.Extensions.Logging;
using System;

namespace EVTEVO.Factory.Mocks
{
    /// <summary>
    /// Declared internal, so code outside this assembly reaches it through the
    /// IEvtevoTranscodingSystem that the factory returns.
    /// </summary>
    internal class MockTranscodingSystem : IEvtevoTranscodingSystem
    {
        public IEvtevoAudioTranscodingConfiguration CreateAudioConfiguration()
        {
            throw new NotImplementedException();
        }

        public IEvtevoMultifileAudioTranscodingConfiguration CreateMultifileAudioConfiguration()
        {
            throw new NotImplementedException();
        }

        public IEvtevoCanTranscode CreateTranscoder(IEvtevoMultifileAudioTranscodingConfiguration config)
        {
            throw new NotImplementedException();
        }

        public IEvtevoCanTranscode CreateTranscoder(IEvtevoAudioTranscodingConfiguration config)
        {
            throw new NotImplementedException();
        }

        public IEvtevoCanTranscodeAsync CreateAsyncTranscoder(IEvtevoMultifileAudioTranscodingConfiguration config)
        {
            throw new NotImplementedException();
        }

        public void SetLoggerFactory(ILoggerFactory loggerFactory)
        {
            // Unlike in the other Mock systems, setting a logger factory here throws rather than
            // being ignored.
            throw new NotImplementedException();
        }
    }
}
