/*
 * Draws a row of tally numbers on frames when enabled. Unlike the date and time overlays, its text
 * changes only when SetTallies is called, and the rectangle is recomputed from each frame's size.
 */
using System.Linq;
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;

namespace EVTEVO.StreamingAPI.MFormats.Overlay
{
    internal class OverlayTallies : IFrameOverlay, IOverlayTallies
    {
        private int _posX;
        private int _posY;
        private int _length;

        public bool Enabled { get; private set; }

        private CoreMFormatsFrameOverlayText CoreOverlay = new CoreMFormatsFrameOverlayText();

        public void OverlayFrame(ICoreFrame frame)
        {
            if (!Enabled)
                return;
	            
            var pos = new OverlayPosition(frame);
            CoreOverlay.SetRect(pos.GetMFRect(_posX, _posY, _length, 2));
            CoreOverlay.PrintTo(frame);
        }

        public void SetX(int x) => _posX = x;

        public void SetY(int y) => _posY = y;

        public void SetLength(int length) => _length = length;

        public void SetColor(int color) => CoreOverlay.SetColor(new OverlayColor(color));
        
        /// <summary>
        /// Each character becomes a slot: T or t shows its 1-based position right-aligned in two
        /// characters, and anything else shows two spaces. Slots are joined by one space, so "TxT"
        /// gives " 1     3".
        /// </summary>
        public void SetTallies(string tallies)
        {
	        var mapped = tallies.Select((a, idx) => char.ToUpper(a) == 'T' ? $"{idx + 1,2}" : "  ");
	        var text = string.Join(" ", mapped);
	        CoreOverlay.SetText(text);
        }

        public void Enable(bool flag) => Enabled = flag;
    }
}
