/*
 * Creates the MFLiveClass lazily on first use of Live and owns it. The implicit conversion hands
 * it out, creating it if needed. Dispose closes and releases it only if it was created.
 */
using System;
using System.Runtime.InteropServices;
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class JWrapLiveBase : IDisposable
    {

        private MFLiveClass _mfLive;
        private bool _isDisposed;

        /// <summary>
        /// After Dispose clears _mfLive, the next access creates a fresh live object.
        /// </summary>
        protected MFLiveClass Live => _mfLive ?? (_mfLive = new MFLiveClass());

        protected string Name { get; set; }

        public static implicit operator MFLiveClass(JWrapLiveBase live) => live.Live;

        public void Dispose()
        {
            if (_isDisposed)
                return;

            _isDisposed = true;

            if (_mfLive != null)
            {
                _mfLive.MFClose();
                if (Marshal.IsComObject(_mfLive)) Marshal.ReleaseComObject(_mfLive);
                _mfLive = null;
            }
        }
    }
}
