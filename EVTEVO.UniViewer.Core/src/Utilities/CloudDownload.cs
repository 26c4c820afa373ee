using EVTEVO.UniViewer.Core.Entities;
using Microsoft.Extensions.Logging;
using SharpBits.Base;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace EVTEVO.UniViewer.Core.Utilities
{
    /// <summary>
    /// Downloads the application update installer in the background through BITS.
    /// </summary>
    public class CloudDownload
    {
        private readonly ILogger _logger;
        private readonly BitsProvider _bitsProvider;

        /// <summary>
        /// Raised once an installer has been downloaded and is in place.
        /// </summary>
        public event EventHandler NotifyUiEvent;

        public CloudDownload(ILogger<CloudDownload> logger, BitsProvider bitsProvider)
        {
            _logger = logger;
            _bitsProvider = bitsProvider;
            _bitsProvider.OnJobTransferred += BitsProvider_OnJobTransferred;
            _bitsProvider.OnJobError += BitsProvider_OnJobError;
        }

        /// <summary>
        /// Queues the download of the installer to PathUtilities.AutoUpdateInstallerPath(version) and
        /// returns without waiting for it; a job already queued for the version is left to go on.
        /// </summary>
        public Task<BackgroundTaskStatus> EnqueueClientUpdate(BlobUri blobUri, string version)
        {
            var displayName = $"{BitsUtilities.JobNamePrefix} client update {version}";
            if (_bitsProvider.EnumEVTEVOJobs().Any(job => job.DisplayName == displayName))
            {
                return Task.FromResult(BackgroundTaskStatus.Continuing);
            }

            try
            {
                var job = _bitsProvider.CreateJob(displayName, JobType.Download);
                job.AddFile(blobUri.Uri.AbsoluteUri + blobUri.Token, PathUtilities.AutoUpdateInstallerPath(version));
                job.Resume();
                return Task.FromResult(BackgroundTaskStatus.Queued);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Could not queue the download of version {version}", version);
                return Task.FromResult(BackgroundTaskStatus.Faulted);
            }
        }

        private void BitsProvider_OnJobTransferred(object sender, NotificationEventArgs e)
        {
            // The files take their local names only when the job is completed.
            e.Job.Complete();
            NotifyUiEvent?.Invoke(this, EventArgs.Empty);
        }

        private void BitsProvider_OnJobError(object sender, ErrorNotificationEventArgs e)
        {
            _logger.LogError("Download {job} failed: {error}", e.Job.DisplayName, e.Error.Description);
            e.Job.Cancel();
        }
    }
}
