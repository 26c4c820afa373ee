/*
 * Maps grid coordinates to pixel rectangles for overlays. The frame is cut into 24×12 cells plus a
 * one-cell border on each side, so it spans 26×14 cells.
 */
using EVTEVO.StreamingAPI.MFormats.Core;
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats.Overlay
{
    internal class OverlayPosition
    {
        public const int Border = 1;
        public const int GridWidth = 24;
        public const int GridHeight = 12;

        private int CellWidth { get; }
        private int CellHeight { get; }

        public OverlayPosition(MF_FRAME_INFO frameInfo)
        {
            CellWidth = CalcCellWidth(frameInfo);
            CellHeight = CalcCellHeight(frameInfo);
        }

        public OverlayPosition(ICoreFrame frame)
        {
            ((IMFFrame) frame.AsMFFrame()).MFAllGet(out MF_FRAME_INFO info);
            CellWidth = CalcCellWidth(info);
            CellHeight = CalcCellHeight(info);
        }

        private int CalcCellWidth(MF_FRAME_INFO info) => CalcCellWidth(info.avProps.vidProps.nWidth);

        private int CalcCellHeight(MF_FRAME_INFO info) => CalcCellHeight(info.avProps.vidProps.nHeight);

        /// <summary>
        /// For a 1920×1080 frame, 1920 / 26 gives 73 pixels per cell and 1080 / 14 gives 77, with
        /// the remainders dropped by integer division.
        /// </summary>
        private int CalcCellWidth(int nWidth) => nWidth / (GridWidth + Border * 2);

        private int CalcCellHeight(int nHeight) => nHeight / (GridHeight + Border * 2);

        private int FramePosX(int gridPosX) => CellWidth * gridPosX;

        private int FramePosY(int gridPosY) => CellHeight * gridPosY;

        /// <summary>
        /// x counts from the left, after the border, and y counts up from the bottom. At 1920×1080,
        /// GetMFRect(0, 0, 10, 2) gives X 73, Y 924, width 730 and height 154, in absolute pixels.
        /// </summary>
        public MF_RECT GetMFRect(int x, int y, int wx, int wy)
        {
            var r = new MF_RECT
            {
                dblPosX = FramePosX(x + Border),
                dblPosY = FramePosY(GridHeight - y),
                dblWidth = wx * CellWidth,
                dblHeight = wy * CellHeight,
                eRectType = eMFRectType.eMFRT_Absolute
            };
            return r;
        }
    }
}
