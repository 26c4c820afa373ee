/*
 * Drives client self-update and cleanup. StartUpdateDownload asks Azure storage for the download
 * URL of a version and queues that download with CloudDownload. When CloudDownload signals, the
 * service publishes ApplicationUpdateDownloadComplete on the UI thread. PrepareUpdateInstall
 * copies a version's installer into a target path. The cleanup method keeps only the newest
 * installer folders and removes the user temp folder. The version methods report the running
 * assembly's version and the latest version known to storage.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Caliburn.Micro;
using IEventAggregator = Caliburn.Micro.IEventAggregator;
using EVTEVO.UniViewer.Core.Communications.RequestResponse;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Utilities;
using EVTEVO.UniViewer.UI.Core.Events;

namespace EVTEVO.UniViewer.UI.Core
{
    public class ApplicationService
    {
        private readonly CloudDownload _cloudDownload;
        private readonly AzureStorage _azureStorage;
        private readonly IEventAggregator _eventAggregator;

        public ApplicationService(CloudDownload cloudDownload, AzureStorage azureStorage, IEventAggregator eventAggregator)
        {
            _cloudDownload = cloudDownload;
            _azureStorage = azureStorage;
            _eventAggregator = eventAggregator;
            _eventAggregator.Subscribe(this);

            // Each CloudDownload notification becomes one download-complete event for the UI.
            _cloudDownload.NotifyUiEvent += CloudDownload_NotifyUiEvent;
        }

        /// <summary>
        /// The handler is async void because it must match the EventHandler signature, so whoever
        /// raises the event does not wait for the publish to finish.
        /// </summary>
        private async void CloudDownload_NotifyUiEvent(object sender, EventArgs e)
        {
            await _eventAggregator.PublishOnUIThreadAsync(new ApplicationUpdateDownloadComplete());
        }

        internal bool NetworkIsAvailable => NetworkInterface.GetIsNetworkAvailable();

        public async Task<StartUpdateDownloadResponse> StartUpdateDownload(string version)
        {
            // The storage task is read synchronously through Result, and its three fields are
            // copied into a new BlobUri.
            var blobUriTask = _azureStorage.GetClientUIDownloadUrl(version);
            var blobUri = new BlobUri
            {
                Uri = blobUriTask.Result.Uri,
                Token = blobUriTask.Result.Token,
                DataSyncIncomplete = blobUriTask.Result.DataSyncIncomplete
            };

            var taskStatus = await _cloudDownload.EnqueueClientUpdate(blobUri, version);
            // Any status other than Faulted counts as success, so a Canceled status also yields
            // Success = true.
            return new StartUpdateDownloadResponse()
            {
                Success = taskStatus != BackgroundTaskStatus.Faulted
            };
        }

        /// <summary>
        /// pathToCopyTo must contain a directory part. For a bare root such as "C:\",
        /// GetDirectoryName returns null and an ArgumentException is thrown directly rather than
        /// returned as a faulted task. An existing file at the target is kept as is, and the call
        /// still reports success.
        /// </summary>
        public Task<ServerResponse> PrepareUpdateInstall(string pathToCopyTo, string version)
        {
            // Make sure the directory exists, then copy the installer to the output directory
            var directory = Path.GetDirectoryName(pathToCopyTo);
            if (directory != null)
            {
                Directory.CreateDirectory(directory);
            }
            else
            {
                throw new ArgumentException($"Could not find path for file {pathToCopyTo}");
            }

            var shouldCopyInstallerToTemp = !File.Exists(pathToCopyTo);
            if (shouldCopyInstallerToTemp)
            {
                File.Copy(PathUtilities.AutoUpdateInstallerPath(version), pathToCopyTo);
            }
            
            return Task.FromResult(new ServerResponse { Success = true });
        }

        public Task<ServerResponse> DeleteOldApplicationVersionsAndCleanUpTempFolder(string pathToUserTemp)
        {
            var numberOfOldVersionsToKeep = 3;
            // Folder names that parse as a Version are sorted newest first, and the rest are
            // ignored. For example, "1.2.0", "1.10.0", "1.9.3", "1.0.0" and "temp" give 1.10.0,
            // 1.9.3, 1.2.0, 1.0.0, since the comparison is numeric. With three kept, only 1.0.0 is
            // deleted. Enumeration runs outside the try, so a missing installers folder throws
            // instead of returning a failed response.
            var installers = Directory.EnumerateDirectories(PathUtilities.AutoUpdateInstallersFolder)
                .Select(dir =>
                {
                    // The folder name is the text after the last backslash.
                    var directoryName = dir.LastIndexOf('\\') + 1;
                    var path = dir.Substring(directoryName, dir.Length - directoryName);
                    return new
                    {
                        Version = Version.TryParse(path, out var parsedVersion) ? parsedVersion : null,
                        DirPath = path
                    };
                })
                .Where(versionPath => versionPath.Version != null)
                .OrderByDescending(versionPath => versionPath.Version)
                .Select(versionPath => versionPath.DirPath)
                .ToList();

            // The first failed delete stops the remaining deletions and is returned as Error with
            // Success = false. Folders already deleted stay deleted.
            try
            {
                if (installers.Count > numberOfOldVersionsToKeep)
                {
                    foreach (var installer in installers.Skip(numberOfOldVersionsToKeep))
                    {
                        Directory.Delete(Path.Combine(PathUtilities.AutoUpdateInstallersFolder, installer), true);
                    }
                }
                
                if (Directory.Exists(pathToUserTemp))
                {
                    Directory.Delete(pathToUserTemp, true);
                }
            }
            catch (Exception deleteException)
            {
                return Task.FromResult(new ServerResponse {Success = false, Error = deleteException});
            }

            return Task.FromResult(new ServerResponse { Success = true });
        }
        
        public virtual string GetCurrentUIClientVersion()
        {
            return typeof(ApplicationService).Assembly.GetName().Version.ToString();
        }
        
        public Task<GetLatestUIClientVersionResponse> GetLatestUIClientVersion()
        {
            return _azureStorage.GetLatestUIClientVersion();
        }

    }
}
