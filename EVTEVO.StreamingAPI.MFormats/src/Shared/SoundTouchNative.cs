/*
 * Declares P/Invoke entry points into the SoundTouch C interface. Every import uses the cdecl
 * convention and is bound to the file name held in the SoundTouchLibrary constant. Each native
 * function takes the handle from CreateInstance first, and that handle must remain valid until
 * DestroyInstance. The sample put and receive functions are private imports that take IntPtr.
 * Public wrappers accept a long address and convert it, so callers can pass buffer addresses as
 * plain integers.
 */
using System;
using System.Runtime.InteropServices;

namespace EVTEVO.StreamingAPI.MFormats.Shared
{
    class SoundTouchNative
    {
        const string SoundTouch32bitLibrary = "SoundTouchDLL.dll";
        const string SoundTouch64bitLibrary = "SoundTouchDLL_x64.dll";
        /// <summary>
        /// Every import below resolves to this name. The process must have the same bitness as the
        /// DLL it names, or the first call fails with BadImageFormatException.
        /// </summary>
        const string SoundTouchLibrary = SoundTouch32bitLibrary;

        /// <summary>
        /// Resolution is lazy, so a missing DLL throws DllNotFoundException on the first call
        /// rather than when the type loads. SoundTouchLibrary.IsAvailable depends on this.
        /// </summary>
        [DllImport(SoundTouchLibrary, EntryPoint = "soundtouch_getVersionId", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVersionId();

        /// <summary>
        /// Returns an opaque handle. SoundTouchLibrary passes it to every later call and releases
        /// it with DestroyInstance.
        /// </summary>
        [DllImport(SoundTouchLibrary, EntryPoint = "soundtouch_createInstance", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateInstance();

        [DllImport(SoundTouchLibrary, EntryPoint = "soundtouch_destroyInstance", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DestroyInstance(IntPtr h);

        /// <summary>
        /// The channel count determines how an interleaved buffer is split into samples per channel
        /// in the put and receive calls.
        /// </summary>
        [DllImport(SoundTouchLibrary, EntryPoint = "soundtouch_setChannels", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetChannels(IntPtr h, uint numChannels);

        [DllImport(SoundTouchLibrary, EntryPoint = "soundtouch_setSampleRate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetSampleRate(IntPtr h, uint srate);

        [DllImport(SoundTouchLibrary, EntryPoint = "soundtouch_numSamples", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint NumSamples(IntPtr h);

        [DllImport(SoundTouchLibrary, EntryPoint = "soundtouch_numUnprocessedSamples", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint NumUnprocessedSamples(IntPtr h);

        /// <summary>
        /// Returns an int and not a bool, and SoundTouchLibrary passes it on unchanged.
        /// </summary>
        [DllImport(SoundTouchLibrary, EntryPoint = "soundtouch_isEmpty", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IsEmpty(IntPtr h);

        [DllImport(SoundTouchLibrary, EntryPoint = "soundtouch_setRate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetRate(IntPtr h, float newRate);

        [DllImport(SoundTouchLibrary, EntryPoint = "soundtouch_setTempo", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetTempo(IntPtr h, float newTempo);

        [DllImport(SoundTouchLibrary, EntryPoint = "soundtouch_setPitch", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetPitch(IntPtr h, float newPitch);

        /// <summary>
        /// Buffer addresses come in as 64-bit integers and go to the library as pointers; the count
        /// is in samples per channel, as SoundTouch defines it.
        /// </summary>
        [DllImport(SoundTouchLibrary, EntryPoint = "soundtouch_putSamples_i16", CallingConvention = CallingConvention.Cdecl)]
        private static extern void PutSamples_i16Ptr(IntPtr h, IntPtr samples, uint numSamples);

        public static void PutSamples_i16(IntPtr h, long samples, uint numSamples)
        {
            // In a 32-bit process, new IntPtr(long) throws OverflowException when the address does
            // not fit in 32 bits.
            PutSamples_i16Ptr(h, new IntPtr(samples), numSamples);
        }

        [DllImport(SoundTouchLibrary, EntryPoint = "soundtouch_receiveSamples_i16", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint ReceiveSamples_i16Ptr(IntPtr h, IntPtr outBuffer, uint maxSamples);

        /// <summary>
        /// maxSamples limits how much the library may write to outBuffer, and the buffer must have
        /// room for that many samples on every channel.
        /// </summary>
        public static uint ReceiveSamples_i16(IntPtr h, long outBuffer, uint maxSamples)
        {
            return ReceiveSamples_i16Ptr(h, new IntPtr(outBuffer), maxSamples);
        }

        [DllImport(SoundTouchLibrary, EntryPoint = "soundtouch_putSamples_i32", CallingConvention = CallingConvention.Cdecl)]
        private static extern void PutSamples_i32Ptr(IntPtr h, IntPtr samples, uint numSamples);

        /// <summary>
        /// This is the same wrapping as the 16-bit form, but for 32-bit integer samples.
        /// </summary>
        public static void PutSamples_i32(IntPtr h, long samples, uint numSamples)
        {
            PutSamples_i32Ptr(h, new IntPtr(samples), numSamples);
        }

        [DllImport(SoundTouchLibrary, EntryPoint = "soundtouch_receiveSamples_i32", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint ReceiveSamples_i32Ptr(IntPtr h, IntPtr outBuffer, uint maxSamples);

        public static uint ReceiveSamples_i32(IntPtr h, long outBuffer, uint maxSamples)
        {
            return ReceiveSamples_i32Ptr(h, new IntPtr(outBuffer), maxSamples);
        }

        [DllImport(SoundTouchLibrary, EntryPoint = "soundtouch_putSamples_float", CallingConvention = CallingConvention.Cdecl)]
        private static extern void PutSamples_floatPtr(IntPtr h, IntPtr samples, uint numSamples);

        /// <summary>
        /// This is the same wrapping for float samples, with the same overflow rule for the address
        /// in a 32-bit process.
        /// </summary>
        public static void PutSamples_float(IntPtr h, long samples, uint numSamples)
        {
            PutSamples_floatPtr(h, new IntPtr(samples), numSamples);
        }

        [DllImport(SoundTouchLibrary, EntryPoint = "soundtouch_receiveSamples_float", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint ReceiveSamples_floatPtr(IntPtr h, IntPtr outBuffer, uint maxSamples);

        /// <summary>
        /// Returns how many samples the library wrote, which can be fewer than maxSamples.
        /// </summary>
        public static uint ReceiveSamples_float(IntPtr h, long outBuffer, uint maxSamples)
        {
            return ReceiveSamples_floatPtr(h, new IntPtr(outBuffer), maxSamples);
        }
    }
}
