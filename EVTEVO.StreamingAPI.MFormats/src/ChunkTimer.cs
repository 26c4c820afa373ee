/*
 * Splits a frame stream into timed files. A counter opens a new writer at fixed intervals and
 * closes it after the chunk length plus an overlap. The first frame fixes the frame rate that
 * turns seconds into frame counts. The toggle flag decides whether the first chunk starts at once
 * or after one chunk length, so two timers fed the same frames take turns.
 */
namespace EVTEVO.StreamingAPI.MFormats
{
  using System;

  internal class ChunkTimer : IDisposable
  {
    private bool _toggle;
    private Func<ChunkWriter> _writerCtor;
    private ChunkWriter _writer;

    private bool _captureFps;
    private int _fps;
    private int _recordCountDown;
    private int _restartCountDown;

    private bool _isDisposed;

    private int ChunkTimeMinutes { get; }
    private int ChunkOverlapSeconds { get; }

    private int ChunkTimeSeconds => ChunkTimeMinutes * 60;
    private int ChunkRecordSeconds => ChunkTimeSeconds + ChunkOverlapSeconds;
    private int ChunkRepeatSeconds => ChunkTimeSeconds * 2;

    public ChunkTimer(bool toggle, int chunkTime, int chunkOverlapSeconds, Func<ChunkWriter> writerCtor)
    {
      _toggle = toggle;
      ChunkTimeMinutes = chunkTime;
      ChunkOverlapSeconds = chunkOverlapSeconds;
      _writerCtor = writerCtor;

      _captureFps = true;

      Console.WriteLine($"Chunk time minutes:    {ChunkTimeMinutes}");
      Console.WriteLine($"Chunk overlap seconds: {ChunkOverlapSeconds}");
    }

    public void ProcessFrame(MFORMATSLib.MFFrame frame)
    {
      if (_captureFps)
      {
        CaptureFPS(frame);
      }

      if (_restartCountDown == 0)
      {
        RestartCountdown();
      }

      _writer?.ProcessFrame(frame);

      DecrementCounters();

      if (_writer != null && _recordCountDown == 0)
      {
        FinishChunk();
      }
    }

    private void CaptureFPS(MFORMATSLib.MFFrame frame)
    {
      _fps = GetFpsFromFrame(frame);
      _captureFps = false;

      if (_toggle)
      {
        RestartCountdown();
        return;
      }

      StartWaiting();
    }

    private int GetFpsFromFrame(MFORMATSLib.MFFrame frame)
    {
      frame.MFObjGet("EvtevoAudioFrameInfo", out var o, 0);
      var metadata = o as EvtevoAudioFrameInfo;

      // Falls back to 30 when the metadata is absent; adding 0.5 before truncation rounds, so
      // 29.97 becomes 30.
      int fps = (int)((metadata?.FramePerSecond ?? 30d) + 0.5);

      return fps;
    }

    private void RestartCountdown()
    {
      // With 1 minute chunks, 5 seconds overlap and 30 fps, a writer records 1950 frames and the
      // next restart comes 3600 frames later. The other timer starts 1800 frames in, so
      // consecutive files share 150 frames.
      _restartCountDown = ChunkRepeatSeconds * _fps;
      _recordCountDown = ChunkRecordSeconds * _fps;
      _writer = _writerCtor();
    }

    private void StartWaiting()
    {
      _restartCountDown = ChunkTimeSeconds * _fps;
    }

    private void DecrementCounters()
    {
      _restartCountDown--;
      _recordCountDown--;
    }

    private void FinishChunk()
    {
      _writer?.Dispose();
      _writer = null;
    }

    public void Dispose()
    {
      if (_isDisposed)
      {
        return;
      }
      _isDisposed = true;

      _writer?.Dispose();
      _writer = null;
    }
  }
}
