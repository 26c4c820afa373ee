/*
 * A user-defined text overlay created by OverlaySet.CreateText, with its text, position, length,
 * alignment and color set through IOverlayText. When enabled, it redraws the same text on each
 * frame at a rectangle recomputed from that frame's size, two cells high.
 */
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;

namespace EVTEVO.StreamingAPI.MFormats.Overlay
{
    internal class OverlayText : IOverlayText, IFrameOverlay
    {
        /// <summary>
        /// Starts false; OverlaySet.IsOverlayEnabled reads it through Enabled.
        /// </summary>
        private bool _enabled;
        private int _posX;
        private int _posY;
        private int _length;

        public bool Enabled => _enabled;

        private CoreMFormatsFrameOverlayText CoreOverlay = new CoreMFormatsFrameOverlayText();

        public void OverlayFrame(ICoreFrame frame)
        {
            if (!Enabled)
                return;
            
            var pos = new OverlayPosition(frame);
            CoreOverlay.SetRect(pos.GetMFRect(_posX, _posY, _length, 2));
            CoreOverlay.PrintTo(frame);
        }

        /// <summary>
        /// The setters are explicit interface members, so they can be reached only through an
        /// IOverlayText reference.
        /// </summary>
        void IOverlayText.SetX(int x) => _posX = x;

        void IOverlayText.SetY(int y) => _posY = y;

        void IOverlayText.SetLength(int length) => _length = length;

        void IOverlayText.SetAlignment(OverlayHorizontalAlignment align) =>
            CoreOverlay.SetHorizontalAlignment(new OverlayHorzAlign(align));

        void IOverlayText.SetAlignment(OverlayVerticalAlignment align) => 
            CoreOverlay.SetVerticalAlignment(new OverlayVertAlign(align));

        void IOverlayText.SetColor(int color) => CoreOverlay.SetColor(new OverlayColor(color));

        void IOverlayText.SetText(string text) => CoreOverlay.SetText(text);

        void IOverlayText.Enable(bool flag) => _enabled = flag;
    }
}
