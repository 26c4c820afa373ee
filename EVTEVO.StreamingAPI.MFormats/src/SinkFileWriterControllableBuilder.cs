/*
 * Builds a SinkFileWriterControllable around one CoreMFormatsFileWriter and routes every open,
 * close, diagnostics and dispose callback to that single writer. Optional metadata is folded into
 * the encoding string passed on each open, so disposing the sink disposes the writer.
 */
using EVTEVO.StreamingAPI.MFormats.Core;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class SinkFileWriterControllableBuilder
    {
        public static SinkFileWriterControllable Build(
            string name,
            GlobalConfiguration globalconfig,
            bool isPlayable,
            string encoding,
            bool isMaster,
            bool insertDownmix)
        {
            var writer = new CoreMFormatsFileWriter(globalconfig, name, isMaster, insertDownmix) { };
            writer.SetIsPlayable(isPlayable);
            return new SinkFileWriterControllable(
                new SinkFileWriterControllableParameters
                {
                    name = name,
                    fnOpen = (f, metadata) => writer.OpenFile(f, SetMetadata(metadata)),
                    fnClose = writer.CloseFile,
                    fnDumpDiagnostics = writer.DumpDiagnostics,
                    fnDispose = writer.Dispose,
                });

            // Local functions
            string SetMetadata(string metadata)
            {
                // Null or blank metadata leaves encoding unchanged. Otherwise encoding E with
                // metadata abc gives: E metadata::synopsis='abc'. The metadata text is inserted as
                // it is.
                if (!string.IsNullOrWhiteSpace(metadata))
                {
                    return $"{encoding} metadata::synopsis='{metadata}'";
                }

                return encoding;
            }
        }
    }
}
