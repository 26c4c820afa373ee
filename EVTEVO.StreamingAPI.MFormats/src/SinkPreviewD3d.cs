/*
 * Feeds a WPF surface from preview events. Preview_OnEventSafe reacts to wpf_nextframe by passing
 * the event object's back-buffer pointer and an invalidate call to the registered callbacks.
 * IPreviewWpf.Set only stages new callbacks under _lockObject. They are swapped in at the next
 * frame event, so WpfNextFrame reads its active callbacks without locking.
 */
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;
using MFORMATSLib;
using System;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal partial class SinkPreviewD3d : IPreviewWpf, IDisposable
    {
        private const string PREVIEW_WPF_NEXTFRAME = "wpf_nextframe";

        private readonly object _lockObject = new object();
        private bool _flagNewCallbacks = false;
        private Action<IntPtr> _fnNewSetBackBuffer;
        private Action _fnNewInvalidateVideoImage;
        private Action<IntPtr> _fnSetBackBuffer;
        private Action _fnInvalidateVideoImage;
        private IntPtr _mSavedPointer = IntPtr.Zero;

        private bool _isDisposed = false;

        private Action<IMEventsEvent_OnEventSafeEventHandler> FnUnregisterCallback { get; }

        void IPreviewWpf.Set(Action<IntPtr> setBackBuffer, Action invalidateVideoImage)
        {
            lock (_lockObject)
            {
                _fnNewSetBackBuffer = setBackBuffer;
                _fnNewInvalidateVideoImage = invalidateVideoImage;
                _flagNewCallbacks = true;
            }
        }

        private void Preview_OnEventSafe(string bsChannelId, string bsEventName, string bsEventParam, object pEventObject)
        {
            try
            {
                // Exceptions are swallowed so a failing frame doesn't propagate into the event
                // source. The finally block releases the COM event object whatever the event name.
                if (bsEventName == PREVIEW_WPF_NEXTFRAME)
                    WpfNextFrame(pEventObject);
            }
            catch { }
            finally
            {
                if (System.Runtime.InteropServices.Marshal.IsComObject(pEventObject)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pEventObject);
            }
        }

        private void WpfNextFrame(object pEventObject)
        {
            // The non-short-circuit | makes both calls run on every frame. With ||, a callback
            // swap would skip GetBufferPtr and leave _mSavedPointer stale. The back buffer is
            // re-sent only when the callbacks or the pointer changed, and invalidation happens on
            // every frame.
            if (CheckForNewCallbacks() | GetBufferPtr(pEventObject))
            {
                _fnSetBackBuffer?.Invoke(_mSavedPointer);
            }

            _fnInvalidateVideoImage?.Invoke();
        }

        private bool CheckForNewCallbacks()
        {
            // The flag is read outside the lock as a cheap check, and the copy itself happens
            // under the lock.
            if (_flagNewCallbacks)
            {
                lock (_lockObject)
                {
                    _fnSetBackBuffer = _fnNewSetBackBuffer;
                    _fnInvalidateVideoImage = _fnNewInvalidateVideoImage;
                    _flagNewCallbacks = false;
                    return true;
                }
            }
            return false;
        }

        private bool GetBufferPtr(object pEventObject)
        {
            bool rval = false;
            // GetIUnknownForObject adds a reference, which is released below once the pointer
            // value has been compared. The first nonzero pointer differs from the initial
            // IntPtr.Zero, so the first frame returns true, and a repeat of the same pointer
            // returns false.
            IntPtr pNewBackBuf = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(pEventObject);
            if (pNewBackBuf != _mSavedPointer)
            {
                _mSavedPointer = pNewBackBuf;
                rval = true;
            }
            if (pNewBackBuf != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.Release(pNewBackBuf);
            }

            return rval;
        }
    }
}
