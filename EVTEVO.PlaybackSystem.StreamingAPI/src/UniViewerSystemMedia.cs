/*
 * Reads media info for a file by casting the current engine to IMediaServices, then wraps the
 * returned dictionary together with the filename in UniViewerSessionMediaInfo.
 */
using System;
using EVTEVO.UniViewer;
using EVTEVO.StreamingAPI.Graph;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal class UniViewerSystemMedia : IEvtevoUniViewerMedia
    {
        private readonly Func<IRecordingEngine> _fnEngine;
        private IRecordingEngine Engine => _fnEngine();

        public UniViewerSystemMedia(Func<IRecordingEngine> fnEngine)
        {
            _fnEngine = fnEngine;
        }

        public IEvtevoUniViewerMediaInfo GetMediaInfoFromFile(string filename)
        {
            // The engine is fetched anew through the supplied function on each call.
            var info = ((IMediaServices)Engine).GetMediaInfo(filename);
            return new UniViewerSessionMediaInfo(filename, info);
        }
    }
}        
