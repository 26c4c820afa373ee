using System;
using System.Runtime.InteropServices;

namespace EVTEVO.UniViewer.UI.Core
{
    /// <summary>
    /// Windows message numbers the program listens for, and the calls that register global hotkeys.
    /// </summary>
    public static class Win32
    {
        /// <summary>
        /// Posted when a key registered with RegisterHotKey is pressed; wParam holds the hotkey id.
        /// </summary>
        public const int WM_HOTKEY = 0x0312;

        /// <summary>
        /// Registers a system-wide hotkey whose WM_HOTKEY is posted to the window; false when
        /// another program already holds the key.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
