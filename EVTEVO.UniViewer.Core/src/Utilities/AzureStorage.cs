/*
 * Lists installer versions in one blob container and builds download links into it, using a
 * storage account parsed from application settings. Version listing pages through the container
 * until the continuation token is null and returns the highest version found. A download link
 * pairs the blob URI with a read-only signature.
 */
using EVTEVO.UniViewer.Core.Communications.RequestResponse;
using EVTEVO.UniViewer.Core.Entities;
using Microsoft.Extensions.Logging;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using System;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;

namespace EVTEVO.UniViewer.Core.Utilities
{
    public class AzureStorage
    {
        private const string CLIENT_UI_CONTAINER_NAME = "viewer8-client";
        private const string CLIENT_UI_BLOB_NAME = "viewer8-client-installer.exe";

        private readonly ILogger _logger;
        private readonly CloudStorageAccount _storageAccount;
        public AzureStorage(ILogger<AzureStorage> logger)
        {
            // A missing or malformed connection-string setting makes the constructor throw.
            _storageAccount = CloudStorageAccount.Parse(ConfigurationManager.AppSettings["storage:account:connectionString"]);
            _logger = logger;
        }

        public async Task<GetLatestUIClientVersionResponse> GetLatestUIClientVersion()
        {
            var versions = new System.Collections.Generic.List<Version>();
            var container = EnsureClientUIContainer();
            BlobContinuationToken continuationToken = null;
            do
            {
                // A null prefix lists from the start of the container; each page hands back the
                // token for the next.
                var resultSegment = await container.ListBlobsSegmentedAsync(null, continuationToken);
                continuationToken = resultSegment.ContinuationToken;
                foreach (var item in resultSegment.Results)
                {
                    versions.Add(Version.Parse(item.Uri.Segments[ 2 ].Replace("/", string.Empty)));
                }
            } while (continuationToken != null);

            // With no blobs FirstOrDefault gives null and the version is left null.
            var latest = versions.OrderByDescending(v => v).FirstOrDefault()?.ToString();

            return new GetLatestUIClientVersionResponse()
            {
                Version = latest
            };
        }

        public Task<BlobUri> GetClientUIDownloadUrl(string version)
        {
            var container = EnsureClientUIContainer();
            var clientUIBlob = container.GetBlobReference(version + "/" + CLIENT_UI_BLOB_NAME);


            var permissions = new BlobContainerPermissions();
            // If reading permissions fails, the error is only logged and the empty permission set
            // is used, which then receives the policy below.
            try
            {
                permissions = container.GetPermissions();
            }
            catch (StorageException e)
            {
                _logger.LogDebug(e.Message);
            }
            // With no stored policy named ClientUIDownload, all stored policies are replaced by
            // that one read policy, public access is turned off, and the result is written back.
            if (permissions.SharedAccessPolicies.All(sap => sap.Key != "ClientUIDownload"))
            {
                permissions.SharedAccessPolicies.Clear();
                permissions.SharedAccessPolicies.Add("ClientUIDownload", new SharedAccessBlobPolicy()
                {
                    SharedAccessExpiryTime = DateTime.MaxValue.AddHours(-24),
                    Permissions = SharedAccessBlobPermissions.Read
                });
                permissions.PublicAccess = BlobContainerPublicAccessType.Off;
                container.SetPermissions(permissions);
            }

            SharedAccessBlobPolicy policy;
            try
            {
                // The signature comes from this ad-hoc policy, read-only and valid for eight hours
                // from now in UTC, not from the stored policy.
                policy = new SharedAccessBlobPolicy()
                {
                    SharedAccessExpiryTime = System.DateTime.UtcNow.Add(new TimeSpan(8, 0, 0)),
                    Permissions = SharedAccessBlobPermissions.Read,
                };
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);
                throw;
            }

            var signature = clientUIBlob.GetSharedAccessSignature(policy);

            
            // All calls above are synchronous, so the result is wrapped in a completed task.
            return Task.FromResult(new BlobUri(clientUIBlob.Uri, signature));
        }

        private CloudBlobContainer EnsureClientUIContainer()
        {
            return EnsureContainer(CLIENT_UI_CONTAINER_NAME);
        }

        /// <summary>
        /// Only builds a client-side reference; nothing is created or checked on the service.
        /// </summary>
        private CloudBlobContainer EnsureContainer(string containerName)
        {
            var blobClient = _storageAccount.CreateCloudBlobClient();
            return blobClient.GetContainerReference(containerName);
        }
    }
}
