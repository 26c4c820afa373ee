/*
 * Runs the update check and download against the storage account named in App.config under
 * storage:account:connectionString. PublishAsync empties the viewer8-client container and uploads
 * one installer blob per version. AzureStorage picks the newest version and builds its download
 * URL. CloudDownload queues that URL with a BitsProvider and raises NotifyUiEvent once the
 * installer is on disk. The second test checks that a URL without its signature is refused both
 * directly and by the queued job.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using EVTEVO.Tests.Sessions;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Utilities;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Xunit;

namespace EVTEVO.Tests.Services
{
    /// <summary>
    /// The update check and download against the Azure storage emulator that .ci/run starts
    /// (App.config of this assembly names it), and the download through the BITS stand-in.
    /// </summary>
    public class ApplicationUpdateTests
    {
        /// <summary>
        /// This is the blob name inside each version folder, and the tests build blob paths and
        /// expected URLs from it.
        /// </summary>
        private const string Installer = "viewer8-client-installer.exe";

        /// <summary>
        /// The update container as the release process leaves it: one installer per version
        /// folder, and nothing else.
        /// </summary>
        private static async Task<CloudBlobContainer> PublishAsync(params string[] versions)
        {
            var account = CloudStorageAccount.Parse(ConfigurationManager.AppSettings["storage:account:connectionString"]);
            var container = account.CreateCloudBlobClient().GetContainerReference("viewer8-client");
            await container.CreateIfNotExistsAsync();
            // Deletes every blob left by earlier runs. The listing is flat (true), so blobs inside
            // version folders are found too.
            foreach (var blob in container.ListBlobs(null, true).OfType<CloudBlockBlob>())
                await blob.DeleteAsync();
            foreach (var version in versions)
                await container.GetBlockBlobReference(version + "/" + Installer).UploadTextAsync("installer " + version);
            return container;
        }

        /// <summary>
        /// Removes the download folder for the given version, so each test starts and ends without
        /// an earlier installer on disk.
        /// </summary>
        private static void DeleteDownloaded(string version)
        {
            var folder = Path.GetDirectoryName(PathUtilities.AutoUpdateInstallerPath(version));
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        [Fact]
        public async Task TheHighestVersionIsFoundAndItsInstallerDownloadsThroughCloudDownload()
        {
            // The versions are published out of order, and 2.10.0 outranks 2.9.1 only if versions
            // compare by number rather than as text.
            await PublishAsync("2.9.1", "2.10.0", "2.1.0");
            var storage = new AzureStorage(NullLogger<AzureStorage>.Instance);

            var latest = (await storage.GetLatestUIClientVersion()).Version;
            Assert.Equal("2.10.0", latest);

            var blobUri = await storage.GetClientUIDownloadUrl(latest);
            Assert.EndsWith("/viewer8-client/2.10.0/" + Installer, blobUri.Uri.AbsoluteUri);

            DeleteDownloaded(latest);
            try
            {
                var download = new CloudDownload(NullLogger<CloudDownload>.Instance, new BitsProvider());
                var notified = new TaskCompletionSource<bool>();
                download.NotifyUiEvent += (s, e) => notified.TrySetResult(true);

                // Queued only means the job was accepted. Completion is awaited through
                // NotifyUiEvent with a 20 s limit.
                Assert.Equal(BackgroundTaskStatus.Queued, await download.EnqueueClientUpdate(blobUri, latest));

                // WhenAny returns the notified task only if the event fired before the delay
                // finished.
                Assert.Same(notified.Task, await Task.WhenAny(notified.Task, Task.Delay(TimeSpan.FromSeconds(20))));
                Assert.Equal("installer 2.10.0", File.ReadAllText(PathUtilities.AutoUpdateInstallerPath(latest)));
            }
            finally
            {
                DeleteDownloaded(latest);
            }
        }

        [Fact]
        public async Task WithoutTheSignatureTheInstallerIsRefusedAndNothingIsNotified()
        {
            await PublishAsync("3.0.0");
            var storage = new AzureStorage(NullLogger<AzureStorage>.Instance);
            var signed = await storage.GetClientUIDownloadUrl("3.0.0");

            // The container is private, so the link alone does not download.
            var refused = Assert.Throws<WebException>(() => new WebClient().DownloadData(signed.Uri));
            Assert.Equal(WebExceptionStatus.ProtocolError, refused.Status);

            DeleteDownloaded("3.0.0");
            try
            {
                var bits = new BitsProvider();
                var download = new CloudDownload(NullLogger<CloudDownload>.Instance, bits);
                var notified = false;
                download.NotifyUiEvent += (s, e) => notified = true;

                // Passes an empty string as the second BlobUri argument, so the job is queued with
                // the link but without its signature.
                Assert.Equal(BackgroundTaskStatus.Queued, await download.EnqueueClientUpdate(new BlobUri(signed.Uri, ""), "3.0.0"));

                // The job is finished once BITS no longer lists it, and only then are the absent
                // notification and missing file meaningful.
                Assert.True(await SessionScope.Eventually(() => !bits.EnumEVTEVOJobs().Any()));
                Assert.False(notified);
                Assert.False(File.Exists(PathUtilities.AutoUpdateInstallerPath("3.0.0")));
            }
            finally
            {
                DeleteDownloaded("3.0.0");
            }
        }
    }
}
