/*
 * Contract for an overlay drawn onto a core frame, with an Enabled flag.
 */
using System;

namespace EVTEVO.StreamingAPI.MFormats.Overlay
{
    internal interface IFrameOverlay
    {
        void OverlayFrame(Core.ICoreFrame frame);
        Boolean Enabled { get; }
    }
}
