/*
 * Writes frames into one file whose name is taken from the generator once, at construction.
 * Disposing closes the file and then passes its name to the callback, so the callback fires only
 * for a complete file, and a second Dispose does nothing.
 */
namespace EVTEVO.StreamingAPI.MFormats
{
  using System;

  internal class ChunkWriter : IDisposable
  {
    private readonly Action<string> _onChunkReady;
    private readonly string _filename;

    private MFORMATSLib.MFWriterClass _writer;
    private bool _isDisposed;

    public ChunkWriter(Func<string> fnGenerator, string encoding, Action<string> onChunkReady)
    {
      _writer = new MFORMATSLib.MFWriterClass();

      _onChunkReady = onChunkReady;
      _filename = fnGenerator.Invoke();

      _writer.WriterSet(_filename, 0, encoding);
    }

    public void ProcessFrame(MFORMATSLib.MFFrame frame)
    {
      _writer.ReceiverFramePut(frame, -1, string.Empty);
    }

    public void Dispose()
    {
      if (_isDisposed)
      {
        return;
      }
      _isDisposed = true;

      _writer.WriterClose(1);
      _writer = null;
      _onChunkReady(_filename);
    }
  }
}
