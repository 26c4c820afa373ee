/*
 * Draws a text string into a frame's video with MFPrint, using a rectangle, a size and a
 * formatting string built from font, style, alignment and color settings. The formatting string is
 * cached and rebuilt at the next PrintTo only after a styling setter marks it dirty. Text, size
 * and rectangle go straight to MFPrint and so never mark it dirty.
 */
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Overlay;
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats.Core
{
    internal class CoreMFormatsFrameOverlayText
    {
        /// <summary>
        /// Kept as a field because MFPrint takes the rectangle by ref, which a property can't
        /// supply.
        /// </summary>
        private MF_RECT _mfrect;
	    private MF_RECT MFRect { get { return _mfrect; } set {_mfrect = value; } }
        private string Text { get; set; }
        private double TextSize { get; set; } = 1.0;
        private string FontFace { get; set; } = "Courier New";
        private double FontWeight { get; set; } = 1.5;
        private bool IsItalic { get; set; }
        private bool IsBold { get; set; }
        private bool IsOutlined { get; set; } = true;
        private OverlayHorzAlign HorizontalAlignment { get; set; }
        private OverlayVertAlign VerticalAlignment { get; set; }
        private OverlayColor Color { get; set; }

        private string FormattingString { get; set; }
        private bool IsDirty { get; set; } = true;

        /// <summary>
        /// Bools render as True or False, alignments as lowercase enum names, and an unset
        /// alignment or color as empty quotes. With defaults it gives face='Courier New'
        /// weight='1.5' italic='False' bold='False' align='' vert-align='' color='' outline=1.0;
        /// the weight follows the current culture's number format.
        /// </summary>
        private void RenderFormattingString()
        {
            FormattingString = $"face='{FontFace}' weight='{FontWeight}'";
            FormattingString += $" italic='{IsItalic}'";
            FormattingString += $" bold='{IsBold}'";
            FormattingString += $" align='{HorizontalAlignment}'";
            FormattingString += $" vert-align='{VerticalAlignment}'";
            FormattingString += $" color='{Color}'";
            FormattingString += $"{(IsOutlined ? " outline=1.0" : "")}";

            IsDirty = false;
        }

        public void SetText(string text) => Text = text;

        public void SetTextSize(double size) => TextSize = size;
        
        public void SetRect(MF_RECT rect) => MFRect = rect;

        public void SetFontFace(string face)
        {
            FontFace = face;
            IsDirty = true;
        }

        public void SetFontWeight(double weight)
        {
            FontWeight = weight;
            IsDirty = true;
        }

        public void SetItalic(bool isItalic)
        {
            IsItalic = isItalic;
            IsDirty = true;
        }

        public void SetBold(bool isBold)
        {
            IsBold = isBold;
            IsDirty = true;
        }

        public void SetOutlined(bool isOutlined)
        {
            IsOutlined = isOutlined;
            IsDirty = true;
        }

        public void SetHorizontalAlignment(OverlayHorizontalAlignment align) =>
            SetHorizontalAlignment(new OverlayHorzAlign(align));

        public void SetHorizontalAlignment(OverlayHorzAlign align)
        {
            HorizontalAlignment = align;
            IsDirty = true;
        }

        public void SetVerticalAlignment(OverlayVertAlign align)
        {
            VerticalAlignment = align;
            IsDirty = true;
        }

        public void SetColor(OverlayColor color)
        {
            Color = color;
            IsDirty = true;
        }

        public void PrintTo(IMFFrame frame)
        {
            if (IsDirty)
                RenderFormattingString();

            const eMFTextFlags flags = eMFTextFlags.E_MF_TEXT_AUTO_WRAP;
            frame.MFPrint(Text, TextSize, ref _mfrect, flags, FormattingString);
        }

        public void PrintTo(ICoreFrame frame) => PrintTo((IMFFrame)frame.AsMFFrame());
    }
}
