/*
 * Holds the lookup name and the callbacks SinkFileWriterControllable uses to open a file with
 * metadata, close it, dump diagnostics and dispose.
 */
using EVTEVO.StreamingAPI.MFormats.Core;
using System;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class SinkFileWriterControllableParameters
    {
        public string name;
        public Func<string, string, ICoreFrameSink> fnOpen;
        public Action<ICoreFrameSink> fnClose;
        public Func<string> fnDumpDiagnostics;
        public Action fnDispose;
    }
}
