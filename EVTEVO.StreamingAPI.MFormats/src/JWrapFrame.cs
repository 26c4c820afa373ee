/*
 * Holds one frame pulled from a live source and releases its COM object on Dispose. From fetches
 * the frame immediately in the constructor. AVPropsGet returns the frame's properties and count as
 * a tuple, so it must be called before Dispose.
 */
using System;
using System.Runtime.InteropServices;
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class JWrapFrame : IDisposable
    {
        private MFFrame _frame;

        private bool _isDisposed;

        public static JWrapFrame From(MFLiveClass live) => new JWrapFrame(live);

        private JWrapFrame(MFLiveClass live)
        {
            live.SourceFrameGet(-1L, out _frame, "");
        }

        public (M_AV_PROPS, int) AVPropsGet()
        {
            _frame.MFAVPropsGet(out var props, out var n);

            return (props, n);
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            if (_frame != null)
            {
                // Releases the runtime-callable wrapper and clears the reference. A second Dispose
                // returns early.
                if (Marshal.IsComObject(_frame)) Marshal.ReleaseComObject(_frame);
                _frame = null;
            }
        }
    }
}
