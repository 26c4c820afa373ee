/*
 * Points the preview at a window handle and sets whether it keeps the aspect ratio.
 */
using System;

namespace EVTEVO.StreamingAPI.Graph
{
    public interface IPreviewHandle
    {
        void Set(IntPtr handle);
        void SetMaintainAspectRatio(bool flag);
    }
}
