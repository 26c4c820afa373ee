namespace EVTEVO.UniViewer.UI.Core
{
    /// <summary>
    /// Windows message numbers the program listens for.
    /// </summary>
    public static class Win32
    {
        /// <summary>
        /// Posted when a key registered with RegisterHotKey is pressed; wParam holds the hotkey id.
        /// </summary>
        public const int WM_HOTKEY = 0x0312;
    }
}
