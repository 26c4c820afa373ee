/*
 * Wraps one native SoundTouch instance behind a lock. Setters configure channels, rate, tempo and
 * pitch, and sample buffers are passed as raw addresses held in 64-bit integers. Every native call
 * except DestroyInstance runs under SyncRoot, so one handle is never entered by two threads at
 * once. Dispose must come last, because it releases the handle that the other members keep using.
 */
using System;

namespace EVTEVO.StreamingAPI.MFormats.Shared
{
    class SoundTouchLibrary : IDisposable
    {
        /// <summary>
        /// The DLL is loaded at the first native call, so a missing or unloadable library turns
        /// into an exception here and is reported as false.
        /// </summary>
        public static bool IsAvailable
        {
            get
            {
                try
                {
                    return SoundTouchNative.GetVersionId() != 0;
                }
                catch
                {
                    return false;
                }
            }
        }

        IntPtr LibraryHandle { get; }
        /// <summary>
        /// This is the single lock object that serializes every call against LibraryHandle.
        /// </summary>
        readonly object SyncRoot = new object();

        public SoundTouchLibrary()
        {
            // Each instance owns its native handle from construction until Dispose.
            LibraryHandle = SoundTouchNative.CreateInstance();
        }

        public uint Channels
        {
            set { lock (SyncRoot) { SoundTouchNative.SetChannels(LibraryHandle, value); } }
        }

        public uint AvailableSampleCount
        {
            get { lock (SyncRoot) { return SoundTouchNative.NumSamples(LibraryHandle); } }
        }

        public uint UnprocessedSampleCount
        {
            get { lock (SyncRoot) { return SoundTouchNative.NumUnprocessedSamples(LibraryHandle); } }
        }

        public uint SampleRate
        {
            set { lock (SyncRoot) { SoundTouchNative.SetSampleRate(LibraryHandle, value); } }
        }

        public float Rate
        {
            set { lock (SyncRoot) { SoundTouchNative.SetRate(LibraryHandle, value); } }
        }

        public float Tempo
        {
            set { lock (SyncRoot) { SoundTouchNative.SetTempo(LibraryHandle, value); } }
        }

        public float Pitch
        {
            set { lock (SyncRoot) { SoundTouchNative.SetPitch(LibraryHandle, value); } }
        }

        public int IsEmpty
        {
            get { lock (SyncRoot) { return SoundTouchNative.IsEmpty(LibraryHandle); } }
        }

        /// <summary>
        /// The samples argument is the address of an interleaved 16-bit buffer. The count is per
        /// channel, so Channels must be set before samples are fed in.
        /// </summary>
        public void PutSamples_i16(long samples, UInt32 numSamples)
        {
            lock (SyncRoot)
            {
                SoundTouchNative.PutSamples_i16(LibraryHandle, samples, numSamples);
            }
        }

        public void PutSamples_float(long samples, uint numSamples)
        {
            lock (SyncRoot)
            {
                SoundTouchNative.PutSamples_float(LibraryHandle, samples, numSamples);
            }
        }

        /// <summary>
        /// Up to numSamples samples are written to the buffer at that address, and the return value
        /// is how many were written.
        /// </summary>
        public uint GetSamples_i16(long sample, uint numSamples)
        {
            lock (SyncRoot)
            {
                return SoundTouchNative.ReceiveSamples_i16(LibraryHandle, sample, numSamples);
            }
        }

        public uint GetSamples_float(long sample, uint numSamples)
        {
            lock (SyncRoot)
            {
                return SoundTouchNative.ReceiveSamples_float(LibraryHandle, sample, numSamples);
            }
        }

        bool _isDisposed = false;

        /// <summary>
        /// The flag makes repeated calls harmless, so DestroyInstance runs at most once per handle.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            SoundTouchNative.DestroyInstance(LibraryHandle);
        }

    }
}
