/*
 * Holds the main window's state for binding: window state, log and property panel flags, size
 * limits and current size, with change notifications whenever a limit may have moved. Limits come
 * from fixed panel widths, the clamped channel count and whether the media has video.
 * OnStateChange keeps maximizing and a collapsed log panel from coexisting: maximizing expands the
 * log panel, and collapsing it while maximized restores the window down. LaunchSession expands the
 * log panel and FileDataReady collapses it.
 */
using System.Windows;
using Caliburn.Micro;
using EVTEVO.UniViewer.UI.Core.Events;

namespace EVTEVO.UniViewer.UI.Core
{
    public class WindowStateTracker : PropertyChangedBase,
        IHandle<LaunchSession>,
        IHandle<FileDataReady>
    {
        private const int PropPanelWidth = 300;
        private const int MainPanelWidth = 300; 
        private const int LogPanelMinWidth = 600;

        /// <summary>
        /// Restored minimum height is 303 plus 27 per channel plus 170 for video; 4 channels with
        /// video give 303 + 108 + 170 = 581.
        /// </summary>
        private const int BaseHeight = 303;
        private const int VideoHeight = 170;
        private const int HeightIncrement = 27;

        private static readonly Thickness MaximizedBorderThickness = new Thickness(8);
        private static readonly Thickness FloatingBorderThickness = new Thickness(1);

        private readonly UniViewerState _state;
        private readonly IChannelsProvider _channelsProvider;

        private WindowState _windowState;
        private bool _logPanelExpanded;
        private bool _propPanelExpanded;
        private double _height;
        private double _width;
        
        public WindowStateTracker(
            IEventAggregator eventAggregator,
            UniViewerState state,
            IChannelsProvider channelsProvider)
        {
            eventAggregator.Subscribe(this);
            _state = state;
            _channelsProvider = channelsProvider;
            // Runs after _state and _channelsProvider are set because MinHeight reads both; the
            // window state is still Normal here, so the restored formula applies.
            _height = MinHeight;
        }
        
        public WindowState WindowState
        {
            get => _windowState;
            private set
            {
                _windowState = value;
                // OnStateChange runs before the notifications and can re-enter: maximizing with
                // the log panel collapsed sets LogPanelExpanded, whose own OnStateChange then
                // notifies the size limits.
                OnStateChange(true);
                NotifyOfPropertyChange(nameof(WindowState));
                NotifyOfPropertyChange(() => WindowMaximized);
                NotifyOfPropertyChange(() => WindowBorderThickness);
            }
        }

        // Maximized should always show the log panel...

        public bool WindowMaximized => WindowState == WindowState.Maximized;

        public Thickness WindowBorderThickness => WindowMaximized ? MaximizedBorderThickness : FloatingBorderThickness;

        public bool LogPanelExpanded
        {
            get => _logPanelExpanded;
            set
            {
                _logPanelExpanded = value;
                // Collapsing while maximized sends OnStateChange into RestoreDownWindow, so the
                // window returns to normal at minimum size.
                OnStateChange(false);
                NotifyOfPropertyChange(nameof(LogPanelExpanded));
            }
        }

        public bool PropPanelExpanded
        {
            get => _propPanelExpanded;
            set
            {
                _propPanelExpanded = value;
                OnStateChange(false);
                NotifyOfPropertyChange(nameof(PropPanelExpanded));
            }
        }

        /// <summary>
        /// The unmaximized minimum is 300, plus 300 for the property panel and 600 for the log
        /// panel, so 1200 with both open. With the log panel closed MaxWidth equals this minimum,
        /// fixing the width at 300 or 600.
        /// </summary>
        public double MinWidth => WindowMaximized ? MaxWidth : MainPanelWidth + PropWidth + LogWidth;

        public double MaxWidth => LogPanelExpanded ? SystemParameters.MaximizedPrimaryScreenWidth
            : MainPanelWidth + PropWidth;

        /// <summary>
        /// A missing channel list counts as 2 channels and missing state as no video.
        /// </summary>
        public double MinHeight => WindowMaximized ? SystemParameters.MaximizedPrimaryScreenHeight  
            : (BaseHeight + GetChannelHeight(_channelsProvider.Channels?.Count ?? 2) + GetVideoHeight(_state?.MediaHasVideo ?? false));
        public double MaxHeight => SystemParameters.MaximizedPrimaryScreenHeight;

        public double Height
        {
            get => _height;
            set
            {
                _height = value;
                NotifyOfPropertyChange(nameof(Height));
            }
        }

        public double Width
        {
            get => _width;
            set
            {
                _width = value;
                NotifyOfPropertyChange(nameof(Width));
            }
        }

        private double PropWidth => PropPanelExpanded ? PropPanelWidth : 0;
        private double LogWidth => LogPanelExpanded ? LogPanelMinWidth : 0;

        public void Handle(LaunchSession message) => LogPanelExpanded = true;
        public void Handle(FileDataReady message) => LogPanelExpanded = false;

        public void UpdateHeightForChannels()
        {
            NotifyOfPropertyChange(() => MinHeight);
            // Resets Height to the new minimum, discarding any taller height the user chose.
            Height = MinHeight;
        }

        public void ToggleLogPanel() => LogPanelExpanded = !LogPanelExpanded;

        public void TogglePropPanel() => PropPanelExpanded = !PropPanelExpanded;

        public void Minimize() => WindowState = WindowState.Minimized;

        public void ToggleMaximize()
        {
            if (WindowMaximized)
            {
                RestoreDownWindow();
                return;
            }
            
            MaximizeWindow();
        }

        public void MaximizeWindow() => WindowState = WindowState.Maximized;

        private void RestoreDownWindow()
        {
            // The state is set first so MinHeight and MinWidth use the restored formulas rather
            // than screen sizes.
            WindowState = WindowState.Normal;
            UpdateHeightForChannels();
            Width = MinWidth;
        }

        private void OnStateChange(bool fromMaximize)
        {
            if (WindowMaximized && !LogPanelExpanded)
            {
                // User is trying to restore down window on the "transcriber" view...
                if (fromMaximize)
                {
                    LogPanelExpanded = true;
                    return;
                }

                RestoreDownWindow();
                return;
            }

            NotifyOfPropertyChange(() => MinWidth);
            NotifyOfPropertyChange(() => MaxWidth);
            NotifyOfPropertyChange(() => MinHeight);
            NotifyOfPropertyChange(() => MaxHeight);
        }

        private static int GetVideoHeight(bool hasVideo) => hasVideo ? VideoHeight : 0;

        private static int GetChannelHeight(int channelCount) => GetBoundedCount(channelCount) * HeightIncrement;

        /// <summary>
        /// Clamps to 2..12: 1 channel counts as 2 and 20 as 12.
        /// </summary>
        private static int GetBoundedCount(int channelCount)
        {
            return channelCount < 2 ? 2 :
                channelCount > 12 ? 12 :
                channelCount;
        }
    }
}
