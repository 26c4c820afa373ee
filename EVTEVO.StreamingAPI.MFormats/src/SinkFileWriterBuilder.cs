/*
 * Creates a file writer, applies the playable and fast-transcode flags, and wraps it in a
 * SinkFileWriter. The open, close, diagnostics and dispose delegates all call that one writer, so
 * it is released only through fnDispose. The encoding is captured by the open delegate and passed
 * on every OpenFile call.
 */
namespace EVTEVO.StreamingAPI.MFormats
{
  using System;

  using MFormats.Core;

  internal class SinkFileWriterBuilder
  {
    public static SinkFileWriter Build(
      string name, GlobalConfiguration globalconfig, Func<string> fnFilename, bool isPlayable, string encoding,
      bool fastTranscode, bool isMaster, bool insertDownmix)
    {
#pragma warning disable CA2000 // Dispose objects before losing scope
      var writer = new CoreMFormatsFileWriter(globalconfig, name, isMaster, insertDownmix);
#pragma warning restore CA2000 // Dispose objects before losing scope

      writer.SetIsPlayable(isPlayable);
      writer.SetFastTranscode(fastTranscode);

      return new SinkFileWriter(
        new SinkFileWriterParameters
        {
          name = name,
          fnFilename = fnFilename,
          fnOpen = f => writer.OpenFile(f, encoding),
          fnClose = writer.CloseFile,
          fnDumpDiagnostics = writer.DumpDiagnostics,
          fnDispose = writer.Dispose
        });
    }
  }
}
