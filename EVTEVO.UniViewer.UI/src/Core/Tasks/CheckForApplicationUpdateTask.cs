/*
 * Compares the running assembly's version with the latest client version reported by
 * ApplicationService and publishes UI events. These say that an update is available, that its
 * installer is already waiting on disk, or, for a manual check, that no update exists. When the
 * versions match it also asks the service to clean up old versions in the auto-update installers
 * folder. Callers set IsManualCheck before ExecuteAsync.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Caliburn.Micro;
using EVTEVO.UniViewer.UI.Core.Events;
using Microsoft.Extensions.Logging;
using static EVTEVO.UniViewer.Core.Utilities.PathUtilities;

namespace EVTEVO.UniViewer.UI.Core.Tasks
{
    public class CheckForApplicationUpdateTask
    {
        private readonly ILogger _logger;
        private readonly IEventAggregator _eventAggregator;
        private readonly ApplicationService _applicationService;

        public CheckForApplicationUpdateTask(
            ILogger<CheckForApplicationUpdateTask> logger,
            IEventAggregator eventAggregator,
            ApplicationService applicationService)
        {
            _logger = logger;
            _eventAggregator = eventAggregator;
            _applicationService = applicationService;
            IsManualCheck = false;
        }

        public bool IsManualCheck { get; set; }

        public async Task ExecuteAsync()
        {
            if (!Version.TryParse(Assembly.GetExecutingAssembly().GetName().Version.ToString(), out var currentVersion))
                return;

            var latestVersionResult = await _applicationService.GetLatestUIClientVersion();
            var serverVersion = latestVersionResult.Version;
            // Storage with no versions gives none, and then nothing below applies.
            if (serverVersion == null)
                return;
            var filePath = AutoUpdateInstallerPath(serverVersion);

            var folder = filePath.Substring(0, filePath.LastIndexOf('\\'));

            // An installer file already in its folder means the update was downloaded; a missing
            // folder or file means it still has to be offered. Versions compare by component, so
            // "2.1.0" is newer than 2.0.9.0.
            if (Version.TryParse(serverVersion, out var latestVersion) && latestVersion > currentVersion)
            {
                if (!Directory.Exists(folder))
                    await _eventAggregator.PublishOnUIThreadAsync(new IsApplicationUpdateAvailable(true));
                else if (File.Exists(filePath))
                    await _eventAggregator.PublishOnUIThreadAsync(new ApplicationUpdateWaiting());
                else await _eventAggregator.PublishOnUIThreadAsync(new IsApplicationUpdateAvailable(true));
            }

            // Equality needs matching component counts, so "2.1.0" never equals 2.1.0.0. An
            // unparsable server string leaves latestVersion null, so neither branch runs.
            if (latestVersion == currentVersion)
            {
                if (IsManualCheck)
                    await _eventAggregator.PublishOnUIThreadAsync(new IsApplicationUpdateAvailable(false));
                
                var autoTempFolderPath = AutoUpdateInstallersFolder;
                
                if (!Directory.Exists(autoTempFolderPath))
                    return;
                
                var serverResponse = await _applicationService.DeleteOldApplicationVersionsAndCleanUpTempFolder(autoTempFolderPath);
                
                // A failed cleanup rethrows the service's error to the caller of ExecuteAsync,
                // after any manual-check event has been published.
                if (!serverResponse.Success)
                    throw serverResponse.Error;
            }
        }
    }
}
