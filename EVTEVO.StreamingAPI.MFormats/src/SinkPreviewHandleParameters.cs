using MFORMATSLib;
using System;

namespace EVTEVO.StreamingAPI.MFormats
{
    /// <summary>
    /// Holds the lookup name and the callbacks SinkPreviewHandle uses for the window handle,
    /// volume, aspect ratio, frame delivery and teardown.
    /// </summary>
    internal class SinkPreviewHandleParameters
    {
        public string name;
        public Action<int> fnEnableVideo;
        public Action<int> fnSetVolume;
        public Action<bool> fnSetAspectRatio;
        public Action<MFFrame> fnSendFrame;
        public Action fnDispose;
    }
}
