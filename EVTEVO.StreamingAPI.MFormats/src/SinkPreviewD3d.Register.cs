/*
 * Subscribes a sink to a preview's events when it is built and removes that subscription once, on
 * Dispose.
 */
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal partial class SinkPreviewD3d
    {
        /// <summary>
        /// Listens to the preview's events until disposed.
        /// </summary>
        public SinkPreviewD3d(MFPreviewClass preview)
        {
            preview.OnEventSafe += Preview_OnEventSafe;
            // The preview is kept only inside this delegate, which Dispose calls to remove the
            // handler.
            FnUnregisterCallback = handler => preview.OnEventSafe -= handler;
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;
            _isDisposed = true;

            FnUnregisterCallback(Preview_OnEventSafe);
        }
    }
}
