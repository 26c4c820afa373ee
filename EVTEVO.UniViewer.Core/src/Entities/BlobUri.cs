using System;

namespace EVTEVO.UniViewer.Core.Entities
{
    /// <summary>
    /// A blob's address and the shared access token that lets it be read.
    /// </summary>
    public class BlobUri
    {
        public BlobUri()
        {
        }

        public BlobUri(Uri uri, string token)
        {
            Uri = uri;
            Token = token;
        }

        public Uri Uri { get; set; }
        public string Token { get; set; }
        public bool DataSyncIncomplete { get; set; }
    }
}
