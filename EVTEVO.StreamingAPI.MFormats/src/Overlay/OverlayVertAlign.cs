/*
 * Turns a vertical alignment value into the lowercase word used in the overlay formatting string;
 * the parameterless constructor gives top.
 */
using EVTEVO.StreamingAPI.Graph;

namespace EVTEVO.StreamingAPI.MFormats.Overlay
{
    internal class OverlayVertAlign
    {
        private OverlayVerticalAlignment _align;
        
		public OverlayVertAlign()
        {
	        _align = OverlayVerticalAlignment.Top;
        }
        
        public OverlayVertAlign(OverlayVerticalAlignment value)
        {
	        _align = value;
        }
        
        public override string ToString()
        {
	        return _align.ToString().ToLower();
        }
    }
}
