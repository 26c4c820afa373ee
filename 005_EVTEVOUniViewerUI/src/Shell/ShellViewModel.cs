using Caliburn.Micro;
using EVTEVO.UniViewer.UI.Core;
using EVTEVO.UniViewer.UI.LogPanel;
using EVTEVO.UniViewer.UI.PropertiesPanel;

namespace EVTEVO.UniViewer.UI.Shell
{
    /// <summary>
    /// The main window: the menu above, the playback panel with the properties panel on its left
    /// and the log panel on its right. The window's size and state follow WindowStateTracker.
    /// </summary>
    public class ShellViewModel : Screen
    {
        public ShellViewModel(MenuViewModel menu,
                              PlaybackViewModel playback,
                              LogPanelViewModel logPanel,
                              PropertiesPanelViewModel propertiesPanel,
                              WindowStateTracker windowStateTracker)
        {
            Menu = menu;
            Playback = playback;
            LogPanel = logPanel;
            PropertiesPanel = propertiesPanel;
            WindowStateTracker = windowStateTracker;
            DisplayName = "EVTEVO UniViewer";
        }

        public MenuViewModel Menu { get; }

        public PlaybackViewModel Playback { get; }

        public LogPanelViewModel LogPanel { get; }

        public PropertiesPanelViewModel PropertiesPanel { get; }

        public WindowStateTracker WindowStateTracker { get; }
    }
}
