using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace EVTEVO.UniViewer.UI.Core
{
    /// <summary>
    /// Hides a window's title bar icon using Win32 and DWM calls. The window needs a handle, so
    /// call this after it is created (e.g. SourceInitialized).
    /// </summary>
    public static class IconHelper
    {
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_DLGMODALFRAME = 1;
        private const int SWP_NOSIZE = 0x1;
        private const int SWP_NOMOVE = 0x2;
        private const int SWP_NOZORDER = 0x4;
        private const int SWP_FRAMECHANGED = 0x20;
        private const uint WM_SETICON = 0x80;

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x,
            int y, int width, int height, uint flags);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Removes the window icon by giving the window a dialog modal frame.
        /// </summary>
        /// <param name="window">The window the icon belongs to.</param>
        public static void RemoveIcon(Window window)
        {
            // Get this window's handle
            var windowHandle = new WindowInteropHelper(window).Handle;

            // Change the extended window style to not show a window icon
            var extendedStyle = GetWindowLong(windowHandle, GWL_EXSTYLE);
            // The new style only takes effect in the non-client area after the SWP_FRAMECHANGED
            // call below.
            SetWindowLong(windowHandle, GWL_EXSTYLE, extendedStyle | WS_EX_DLGMODALFRAME);

            // Update the window's non-client area to reflect the changes
            SetWindowPos(windowHandle, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);
        }

        /// <summary>
        /// Removes the window icon by turning off drawing of the caption and icon in the title bar.
        /// </summary>
        /// <remarks>This removes the title text as well</remarks>
        /// <param name="window">The window the icon belongs to.</param>
        public static void RemoveIcon2(Window window)
        {
            // Does nothing when desktop composition is off.
            if (DWM.DwmIsCompositionEnabled())
            {
                // Get the Window's handle
                var windowHandle = new WindowInteropHelper(window).Handle;

                // Set window non-client area rendering to disabled...
                DWM.WTA_OPTIONS windowThemeOptions;
                // Mask picks which flags are changed and Flags sets them, so both name the caption
                // and icon bits.
                windowThemeOptions.Flags = DWM.WTNCA_NODRAWCAPTION | DWM.WTNCA_NODRAWICON;
                windowThemeOptions.Mask =  DWM.WTNCA_NODRAWCAPTION | DWM.WTNCA_NODRAWICON;

                DWM.SetWindowThemeAttribute(windowHandle, DWM.WindowThemeAttributeType.WTA_NONCLIENT,
                    ref windowThemeOptions, (uint)Marshal.SizeOf(typeof(DWM.WTA_OPTIONS)));
            }
        }

        private class DWM
        {
            [StructLayout(LayoutKind.Sequential)]
            public struct MARGINS {
                public int Left;
                public int Right;
                public int Top;
                public int Bottom;
            }

            [StructLayout(LayoutKind.Sequential)]
            public struct WTA_OPTIONS
            {
                public uint Flags;
                public uint Mask;
            } 

            public enum WindowThemeAttributeType : int
            {
                WTA_NONCLIENT = 1
            }

            #region Constants

            public static uint WTNCA_NODRAWCAPTION { get { return 0x00000001; } }
            public static uint WTNCA_NODRAWICON { get { return 0x00000002; } }
            public static uint WTNCA_NOSYSMENU { get { return 0x00000004; } }
            public static uint WTNCA_NOMIRRORHELP { get { return 0x00000008; } }

            #endregion

            #region Functions

            [DllImport("dwmapi.dll", PreserveSig = false)]
            public static extern void DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS margins);

            /// <summary>
            /// PreserveSig = false turns a failing HRESULT into an exception.
            /// </summary>
            [DllImport("dwmapi.dll", PreserveSig = false)]
            public static extern bool DwmIsCompositionEnabled();

            [DllImport("UxTheme.dll")]
            public static extern int SetWindowThemeAttribute(IntPtr hWnd, WindowThemeAttributeType wtype, 
                ref WTA_OPTIONS attributes, uint size);
            #endregion
        }
    }
}
