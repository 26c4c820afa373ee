// Stand-in for SharpBits.Base.BitsManager (Windows Background Intelligent Transfer Service).
// It keeps its own jobs in memory and downloads them over HTTP(S) with WebClient; jobs do not
// outlive the process as real BITS jobs do.
using System;

namespace SharpBits.Base
{
    public class BitsManager : IDisposable
    {
        public BitsManager()
        {
            Jobs = new BitsJobs();
        }

        public BitsJobs Jobs { get; }

        public event EventHandler<NotificationEventArgs> OnJobModified;
        public event EventHandler<NotificationEventArgs> OnJobTransferred;
        public event EventHandler<ErrorNotificationEventArgs> OnJobError;

        public BitsJob CreateJob(string displayName, JobType jobType)
        {
            if (jobType != JobType.Download)
                throw new NotSupportedException("Only download jobs are supported.");
            var job = new BitsJob(this, displayName, jobType);
            Jobs.Add(job);
            return job;
        }

        internal void NotifyModified(BitsJob job) => OnJobModified?.Invoke(this, new NotificationEventArgs(job));

        internal void NotifyTransferred(BitsJob job) => OnJobTransferred?.Invoke(this, new NotificationEventArgs(job));

        internal void NotifyError(BitsJob job, BitsError error) => OnJobError?.Invoke(this, new ErrorNotificationEventArgs(job, error));

        internal void Remove(BitsJob job) => Jobs.Remove(job);

        public void Dispose()
        {
            foreach (var job in Jobs)
                job.Dispose();
        }
    }
}
