/*
 * Draws the current time onto frames when enabled, configured through IOverlayPredefined in the
 * same way as the date overlay. On each frame the text is read from the clock again and the
 * rectangle is recomputed from that frame's size, two grid cells high, so frames of different
 * sizes each get their own placement.
 */
using System;
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;

namespace EVTEVO.StreamingAPI.MFormats.Overlay
{
    internal class OverlayTime : IOverlayPredefined, IFrameOverlay
    {
        /// <summary>
        /// Starts false, so nothing is drawn until Enable(true).
        /// </summary>
        private bool _enabled;
        private int _posX;
        private int _posY;
        private int _length;
        private string _format;

        public bool Enabled => _enabled;

        private CoreMFormatsFrameOverlayText CoreOverlay = new CoreMFormatsFrameOverlayText();

        public void OverlayFrame(ICoreFrame frame)
        {
            if (!Enabled)
                return;
            
            CoreOverlay.SetText(TimeToString());
            var pos = new OverlayPosition(frame);
            CoreOverlay.SetRect(pos.GetMFRect(_posX, _posY, _length, 2));
            CoreOverlay.PrintTo(frame);
        }

        /// <summary>
        /// A null or empty format uses the current culture's short time; otherwise the format
        /// string goes to DateTime.ToString.
        /// </summary>
        private string TimeToString() =>
            String.IsNullOrEmpty(_format)
                ? DateTime.Now.ToShortTimeString()
                : DateTime.Now.ToString(_format);

        void IOverlayPredefined.SetX(int x) => _posX = x;

        void IOverlayPredefined.SetY(int y) => _posY = y;

        void IOverlayPredefined.SetLength(int length) => _length = length;

        void IOverlayPredefined.SetAlignment(OverlayHorizontalAlignment align) =>
            CoreOverlay.SetHorizontalAlignment(new OverlayHorzAlign(align));

        void IOverlayPredefined.SetAlignment(OverlayVerticalAlignment align) =>
            CoreOverlay.SetVerticalAlignment(new OverlayVertAlign(align));

        void IOverlayPredefined.SetColor(int color) => CoreOverlay.SetColor(new OverlayColor(color));

        void IOverlayPredefined.SetFormat(string format) => _format = format;

        void IOverlayPredefined.Enable(bool flag) => _enabled = flag;
    }
}
