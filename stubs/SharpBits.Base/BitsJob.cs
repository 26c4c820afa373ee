// Stand-in for SharpBits.Base.BitsJob. A job collects files (remote URL -> local path) and, once
// resumed, downloads them one after another over HTTP(S) to a temporary file beside each target.
// As with BITS, the files reach their local names only when the job is completed (Complete()).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace SharpBits.Base
{
    public enum JobType
    {
        Download,
        Upload,
        UploadReply
    }

    public enum JobState
    {
        Queued,
        Connecting,
        Transferring,
        Suspended,
        Error,
        TransientError,
        Transferred,
        Acknowledged,
        Cancelled
    }

    internal class BitsFile
    {
        internal BitsFile(string remoteName, string localName)
        {
            RemoteName = remoteName;
            LocalName = localName;
        }

        public string RemoteName { get; }
        public string LocalName { get; }
        public string TemporaryName => LocalName + ".bits.tmp";
    }

    public class BitsJob : IDisposable
    {
        private readonly BitsManager _manager;
        private readonly List<BitsFile> _files = new List<BitsFile>();
        private WebClient _client;
        private Task _transfer;

        internal BitsJob(BitsManager manager, string displayName, JobType jobType)
        {
            _manager = manager;
            JobId = Guid.NewGuid();
            DisplayName = displayName;
            JobType = jobType;
            State = JobState.Suspended;
        }

        public Guid JobId { get; }
        public string DisplayName { get; set; }
        public JobType JobType { get; }
        public JobState State { get; private set; }
        public BitsError Error { get; private set; }

        public void AddFile(string remoteName, string localName)
        {
            _files.Add(new BitsFile(remoteName, localName));
        }

        /// <summary>
        /// Starts (or restarts) the transfer in the background; OnJobTransferred or OnJobError on the
        /// manager tells how it ended.
        /// </summary>
        public void Resume()
        {
            if (State == JobState.Transferring || State == JobState.Connecting || State == JobState.Transferred)
                return;
            SetState(JobState.Queued);
            _transfer = Task.Run(TransferAsync);
        }

        /// <summary>
        /// Ends a transferred job: its files take their local names and the job leaves the manager.
        /// </summary>
        public void Complete()
        {
            // BITS itself accepts Complete before the transfer ends and renames only the files
            // that have already transferred. This stub throws unless the state is Transferred.
            if (State != JobState.Transferred)
                throw new InvalidOperationException("The job has not transferred its files yet.");
            foreach (var file in _files)
            {
                if (File.Exists(file.LocalName))
                    File.Delete(file.LocalName);
                File.Move(file.TemporaryName, file.LocalName);
            }
            SetState(JobState.Acknowledged);
            _manager.Remove(this);
        }

        public void Cancel()
        {
            _client?.CancelAsync();
            foreach (var file in _files)
            {
                if (File.Exists(file.TemporaryName))
                    File.Delete(file.TemporaryName);
            }
            SetState(JobState.Cancelled);
            _manager.Remove(this);
        }

        private async Task TransferAsync()
        {
            try
            {
                SetState(JobState.Connecting);
                foreach (var file in _files)
                {
                    var directory = Path.GetDirectoryName(Path.GetFullPath(file.LocalName));
                    Directory.CreateDirectory(directory);
                    using (_client = new WebClient())
                    {
                        SetState(JobState.Transferring);
                        await _client.DownloadFileTaskAsync(new Uri(file.RemoteName), file.TemporaryName);
                    }
                    _client = null;
                }
                State = JobState.Transferred;
                _manager.NotifyTransferred(this);
            }
            catch (Exception e)
            {
                // Every failure here ends in Error. BITS puts recoverable network failures in
                // TransientError and retries them on its own, which this stub never does.
                _client = null;
                if (State == JobState.Cancelled)
                    return;
                Error = new BitsError(e.Message, e);
                State = JobState.Error;
                _manager.NotifyError(this, Error);
            }
        }

        private void SetState(JobState state)
        {
            State = state;
            _manager.NotifyModified(this);
        }

        public void Dispose()
        {
            _client?.CancelAsync();
        }
    }
}
