/*
 * A graph sink that records incoming frames into overlapping timed files with two ChunkTimer
 * instances built from the same settings. One starts at once and the other a chunk length later,
 * so each file overlaps the next. Start creates the timers and every frame goes to both; stopping
 * or disposing closes any open file. Finished filenames are raised through ChunkReady on a
 * thread-pool task, and the sink subscribes itself to print them.
 */
namespace EVTEVO.StreamingAPI.MFormats
{
  using System;
  using System.Threading.Tasks;

  using Graph;

  using MFormats.Core;

  internal class SinkFileChunker : IStartable, IFrameSinkable, IFilterSinkConnectable, IFilterFindable, EVTEVO.StreamingAPI.Graph.IFileChunker, IDisposable
  {
    private readonly string _name;
    private readonly Func<bool, Action<string>, ChunkTimer> _timerCtor;

    private ChunkTimer _chunk1;
    private ChunkTimer _chunk2;

    private bool _isDisposed;

    public static SinkFileChunker Create(
      string name, Func<string> fnFilenameGenerator, int chunkTime, int chunkOverlap, string encoding, bool isMaster)
    {
      // Each timer gets a factory that builds a new ChunkWriter, with a fresh filename from the
      // generator, each time a chunk starts.
      ChunkTimer TimerCtor(bool toggle, Action<string> onChunk)
      {
        ChunkWriter WriterCtor() => new ChunkWriter(fnFilenameGenerator, encoding, onChunk);
        return new ChunkTimer(toggle, chunkTime, chunkOverlap, WriterCtor);
      }

      return new SinkFileChunker(name, TimerCtor);
    }

    private SinkFileChunker(string name, Func<bool, Action<string>, ChunkTimer> timerCtor)
    {
      _name = name;
      _timerCtor = timerCtor;
      ChunkReady += HandleChunkReady;
    }

    bool IFilterSinkConnectable.ConnectTo(IFilterConnectable source)
    {
      return source.AddSink((IFrameSinkable)this);
    }

    bool IFilterFindable.IsThisYou(string id)
    {
      return id.Equals(_name);
    }

    public void StartAsync()
    {
      _chunk1 = _timerCtor(true, OnChunkReady);
      _chunk2 = _timerCtor(false, OnChunkReady);
    }

    public void StopAsync()
    {
      _chunk1?.Dispose();
      _chunk1 = null;

      _chunk2?.Dispose();
      _chunk2 = null;
    }

    public void ProcessFrame(ICoreFrame frame)
    {
      // Frames must be CoreMFormatsFrame; any other ICoreFrame throws InvalidCastException.
      var mfFrame = ((CoreMFormatsFrame)frame).GetMFFrame();

      _chunk1?.ProcessFrame(mfFrame);
      _chunk2?.ProcessFrame(mfFrame);
    }

    public event EventHandler<ChunkReadyEventArgs> ChunkReady;

    private void OnChunkReady(string filename)
    {
      if (ChunkReady == null)
      {
        return;
      }

      // The event runs on a thread-pool task, so handlers do not block the caller that closed the
      // chunk, which can be ProcessFrame.
      Task.Run(
        () =>
        {
          ChunkReady?.Invoke(this, new ChunkReadyEventArgs(filename));
        });
    }

    private void HandleChunkReady(object sender, ChunkReadyEventArgs e)
    {
      Console.WriteLine("Chunk ready: " + e.Filename);
    }

    public void Dispose()
    {
      if (_isDisposed)
      {
        return;
      }
      _isDisposed = true;

      _chunk1?.Dispose();
      _chunk1 = null;

      _chunk2?.Dispose();
      _chunk2 = null;
    }
  }
}
