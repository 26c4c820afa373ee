/*
 * Holds the lookup name and the callbacks SinkFileWriter uses to pick a filename, open and close
 * the file, dump diagnostics and dispose.
 */
using EVTEVO.StreamingAPI.MFormats.Core;
using System;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class SinkFileWriterParameters
    {
        public string name;
        public Func<string> fnFilename;
        public Func<string, ICoreFrameSink> fnOpen;
        public Action<ICoreFrameSink> fnClose;
        public Func<string> fnDumpDiagnostics;
        public Action fnDispose;
    }
}
