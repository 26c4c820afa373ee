/*
 * Turns a horizontal alignment value into the lowercase word used in the overlay formatting
 * string, so Center gives center; the parameterless constructor gives center.
 */
using EVTEVO.StreamingAPI.Graph;

namespace EVTEVO.StreamingAPI.MFormats.Overlay
{
    internal class OverlayHorzAlign
    {
        private OverlayHorizontalAlignment _align;
        
		public OverlayHorzAlign()
        {
	        _align = OverlayHorizontalAlignment.Center;
        }
        
        public OverlayHorzAlign(OverlayHorizontalAlignment value)
        {
	        _align = value;
        }
        
        public override string ToString()
        {
	        return _align.ToString().ToLower();
        }
    }
}
