// Stand-in for SharpBits.Base's job notification arguments.
using System;

namespace SharpBits.Base
{
    public class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs(BitsJob job)
        {
            Job = job;
        }

        public BitsJob Job { get; }
    }

    public class ErrorNotificationEventArgs : NotificationEventArgs
    {
        public ErrorNotificationEventArgs(BitsJob job, BitsError error) : base(job)
        {
            Error = error;
        }

        public BitsError Error { get; }
    }

    /// <summary>
    /// Why a job failed.
    /// </summary>
    public class BitsError
    {
        /// <summary>
        /// SharpBits' BitsError also gives the error code, context and file. This stub keeps only
        /// these two.
        /// </summary>
        public BitsError(string description, Exception exception)
        {
            Description = description;
            Exception = exception;
        }

        public string Description { get; }
        public Exception Exception { get; }
    }
}
