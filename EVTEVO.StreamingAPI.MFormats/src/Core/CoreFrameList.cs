/*
 * Collects frames so they can be disposed together. A second Dispose does nothing, null entries
 * are skipped, and the list is not emptied.
 */
using System;
using System.Collections.Generic;

namespace EVTEVO.StreamingAPI.MFormats.Core
{
    internal class CoreFrameList : List<ICoreFrame>, IDisposable
    {
        private bool _isDisposed;
        
        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;
            ForEach(item => item?.Dispose());
        }
    }
}
