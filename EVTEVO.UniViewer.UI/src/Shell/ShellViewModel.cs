using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Caliburn.Micro;
using EVTEVO.Flex.Core.Config;
using EVTEVO.UniViewer.Core.Configuration;
using EVTEVO.UniViewer.Core.UIAudit;
using EVTEVO.UniViewer.Core.Utilities;
using EVTEVO.UniViewer.UI.Core;
using EVTEVO.UniViewer.UI.Core.Events;
using EVTEVO.UniViewer.UI.Core.HotKeys;
using EVTEVO.UniViewer.UI.Core.Reports;
using EVTEVO.UniViewer.UI.Core.Tasks;
using EVTEVO.UniViewer.UI.LogPanel;
using EVTEVO.UniViewer.UI.PropertiesPanel;
using Microsoft.Extensions.Logging;

namespace EVTEVO.UniViewer.UI.Shell
{
    /// <summary>
    /// The main window: the menu above, the playback panel with the properties panel on its left
    /// and the log panel on its right. The window's size and state follow WindowStateTracker.
    /// The shell also starts what serves the whole program: the report actions, the global
    /// hotkeys (registered on the window's handle, their WM_HOTKEY handed to HotKeyPublisher), the
    /// UI audit and the background update check, and it runs the update installer.
    /// </summary>
    public class ShellViewModel : Screen,
        IHandle<UnregisterKeys>,
        IHandle<ClosePreferences>,
        IHandle<PreferencesSaved>,
        IHandle<HotKeyRegistrationFailure>,
        IHandleWithTask<RunInstaller>,
        IHandle<CallingShutdown>
    {
        private readonly ILogger _logger;
        private readonly IEventAggregator _eventAggregator;
        private readonly IConfigProvider<UserSettings> _configProvider;
        private readonly HotKeyRegistry _hotKeyRegistry;
        private readonly HotKeyPublisher _hotKeyPublisher;
        private readonly ReportActions _reportActions;
        private readonly UIAuditor _auditor;
        private readonly ApplicationService _applicationService;
        private readonly CheckForApplicationUpdateTask _checkForApplicationUpdateTask;
        private readonly DialogManager _dialogManager;
        private readonly List<HotKeyProperties> _registeredHotKeys = new List<HotKeyProperties>();
        private Window _window;
        private IntPtr _windowHandle;
        // The window holds its message hooks weakly, so the shell keeps the hook alive.
        private HwndSourceHook _hotKeyHook;
        private bool _isShuttingDown;

        public ShellViewModel(MenuViewModel menu,
                              PlaybackViewModel playback,
                              LogPanelViewModel logPanel,
                              PropertiesPanelViewModel propertiesPanel,
                              WindowStateTracker windowStateTracker,
                              ILogger<ShellViewModel> logger,
                              IEventAggregator eventAggregator,
                              IConfigProvider<UserSettings> configProvider,
                              HotKeyRegistry hotKeyRegistry,
                              HotKeyPublisher hotKeyPublisher,
                              ReportActions reportActions,
                              UIAuditor auditor,
                              ApplicationService applicationService,
                              CheckForApplicationUpdateTask checkForApplicationUpdateTask,
                              DialogManager dialogManager)
        {
            Menu = menu;
            Playback = playback;
            LogPanel = logPanel;
            PropertiesPanel = propertiesPanel;
            WindowStateTracker = windowStateTracker;
            DisplayName = "EVTEVO UniViewer";

            _logger = logger;
            _eventAggregator = eventAggregator;
            _eventAggregator.Subscribe(this);
            _configProvider = configProvider;
            _hotKeyRegistry = hotKeyRegistry;
            _hotKeyPublisher = hotKeyPublisher;
            // The aggregator holds its subscribers weakly, so the shell keeps the report actions
            // alive for as long as the window lives.
            _reportActions = reportActions;
            _auditor = auditor;
            _applicationService = applicationService;
            _checkForApplicationUpdateTask = checkForApplicationUpdateTask;
            _dialogManager = dialogManager;
        }

        public MenuViewModel Menu { get; }

        public PlaybackViewModel Playback { get; }

        public LogPanelViewModel LogPanel { get; }

        public PropertiesPanelViewModel PropertiesPanel { get; }

        public WindowStateTracker WindowStateTracker { get; }

        protected override void OnViewAttached(object view, object context)
        {
            _window = (Window)view;
            // The handle exists once the window's source is initialized: the hotkeys are
            // registered on it, its messages go through the publisher, and the window is kept on
            // top if the user saved that choice.
            _window.SourceInitialized += (sender, e) =>
            {
                _windowHandle = new WindowInteropHelper(_window).Handle;
                _hotKeyHook = _hotKeyPublisher.PublishHotKeyToApplication;
                HwndSource.FromHwnd(_windowHandle).AddHook(_hotKeyHook);
                _window.Topmost = _configProvider.GetConfig().IsAppOnTop;
                RegisterHotKeys();
            };
            _window.ContentRendered += Window_ContentRendered;
            _window.Closed += (sender, e) => UnregisterHotKeys();
            // Closing the window goes the way File > Exit goes, so CallingShutdown reaches the
            // view models and the UI audit stops; once shutdown is called, the close passes.
            _window.Closing += async (sender, e) =>
            {
                if (_isShuttingDown)
                    return;
                _isShuttingDown = true;
                e.Cancel = true;
                await Menu.Shutdown();
            };
        }

        /// <summary>
        /// Runs once the window is on screen: the auditor finds it through UI Automation by its
        /// AutomationId (the view's name), on a thread of its own, and the update check runs in the
        /// background where it is enabled.
        /// </summary>
        private async void Window_ContentRendered(object sender, EventArgs e)
        {
            _window.ContentRendered -= Window_ContentRendered;

            var automationId = _window.Name;
            _ = Task.Run(() => _auditor.StartThread(automationId)).ContinueWith(
                t => _logger.LogError(t.Exception, "The UI audit could not start"),
                TaskContinuationOptions.OnlyOnFaulted);

            if (!Features.IsBackgroundUpdateEnabled || !_applicationService.NetworkIsAvailable)
            {
                return;
            }

            try
            {
                await _checkForApplicationUpdateTask.ExecuteAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Background update check failed");
            }
        }

        /// <summary>
        /// Registers every configured hotkey that has a key (an id alone names an event, not a
        /// key) on the window; the ones Windows refuses are published as a failure.
        /// </summary>
        private void RegisterHotKeys()
        {
            if (_windowHandle == IntPtr.Zero)
            {
                return;
            }

            UnregisterHotKeys();
            var failedHotKeys = new List<HotKeyProperties>();
            foreach (var hotKey in _hotKeyRegistry.GetAllHotKeys().Where(h => h.VirtualKeyCode != 0))
            {
                if (Win32.RegisterHotKey(_windowHandle, hotKey.HotKeyID, hotKey.ModifierCode, hotKey.VirtualKeyCode))
                {
                    _registeredHotKeys.Add(hotKey);
                }
                else
                {
                    failedHotKeys.Add(hotKey);
                }
            }

            if (failedHotKeys.Any())
            {
                // Queued, so that the message shows once the window that registers the keys is up.
                _eventAggregator.BeginPublishOnUIThread(new HotKeyRegistrationFailure(failedHotKeys));
            }
        }

        private void UnregisterHotKeys()
        {
            foreach (var hotKey in _registeredHotKeys)
            {
                Win32.UnregisterHotKey(_windowHandle, hotKey.HotKeyID);
            }

            _registeredHotKeys.Clear();
        }

        public void Handle(CallingShutdown message)
        {
            _isShuttingDown = true;
        }

        public void Handle(UnregisterKeys message)
        {
            UnregisterHotKeys();
        }

        /// <summary>
        /// The preferences window has closed, saved or not: the hotkeys as the settings now hold
        /// them are registered again.
        /// </summary>
        public void Handle(ClosePreferences message)
        {
            RegisterHotKeys();
        }

        /// <summary>
        /// The playback view also sends this message, for maximizing alone, with IsOnTop left
        /// false; so the window follows the saved setting, which the preferences write before they
        /// send it.
        /// </summary>
        public void Handle(PreferencesSaved message)
        {
            if (_window != null)
            {
                _window.Topmost = _configProvider.GetConfig().IsAppOnTop;
            }
        }

        public void Handle(HotKeyRegistrationFailure message)
        {
            var keys = string.Join(Environment.NewLine, message.FailedHotKeys.Select(h => h.ScreenReaderText));
            _dialogManager.ShowMessageBox(
                "These hotkeys could not be registered, another program may be using them:" + Environment.NewLine + keys,
                "Hotkeys");
        }

        /// <summary>
        /// Copies the downloaded installer of the latest version to the user's temp folder, starts
        /// it there and shuts the viewer down so that the installer can replace it.
        /// </summary>
        public async Task Handle(RunInstaller message)
        {
            try
            {
                var version = (await _applicationService.GetLatestUIClientVersion()).Version;
                var installerPath = Path.Combine(Path.GetTempPath(), "EVTEVO", "UniversalViewer", version,
                    Path.GetFileName(PathUtilities.AutoUpdateInstallerPath(version)));
                var response = await _applicationService.PrepareUpdateInstall(installerPath, version);
                if (!response.Success)
                {
                    throw response.Error ?? new IOException("The installer could not be prepared.");
                }

                Process.Start(installerPath);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Could not run the update installer");
                _dialogManager.ShowMessageBox("The update could not be installed.", "Check for Update");
                return;
            }

            await Menu.Shutdown();
        }
    }
}
