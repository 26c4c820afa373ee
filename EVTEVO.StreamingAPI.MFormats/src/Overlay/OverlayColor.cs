/*
 * Wraps an integer color and formats it as lowercase hex behind "0x", so 255 prints as 0xff.
 */
namespace EVTEVO.StreamingAPI.MFormats.Overlay
{
    class OverlayColor
    {
        int value = 0;
        public OverlayColor() { value = 0; }
        public OverlayColor(int value) { this.value = value; }
        public override string ToString() { return "0x" + value.ToString("x"); }
    }
}
