/*
 * Exposes a SharpBits BitsManager's jobs, job notifications and job creation through virtual
 * members that only forward to it. The events add and remove handlers directly on the manager, so
 * subscribers see the manager's own notifications.
 */
using SharpBits.Base;
using System;
using System.Collections.Generic;

namespace EVTEVO.UniViewer.Core.Utilities
{
    public class BitsProvider : IDisposable
    {
        private readonly BitsManager _bitsManager;

        public BitsProvider(BitsManager bitsManager)
        {
            _bitsManager = bitsManager;
        }

        /// <summary>
        /// Creates a manager of its own.
        /// </summary>
        public BitsProvider()
        {
            _bitsManager = new BitsManager();
        }

        public virtual BitsJobs Jobs => _bitsManager.Jobs;

        public virtual event EventHandler<NotificationEventArgs> OnJobModified
        {
            add => _bitsManager.OnJobModified += value;
            remove => _bitsManager.OnJobModified -= value;
        }

        public virtual event EventHandler<NotificationEventArgs> OnJobTransferred
        {
            add => _bitsManager.OnJobTransferred += value;
            remove => _bitsManager.OnJobTransferred -= value;
        }

        public virtual event EventHandler<ErrorNotificationEventArgs> OnJobError
        {
            add => _bitsManager.OnJobError += value;
            remove => _bitsManager.OnJobError -= value;
        }

        public virtual BitsJob CreateJob(string displayName, JobType jobType)
        {
            return _bitsManager.CreateJob(displayName, jobType);
        }
        /// <summary>
        /// Listing is handed to BitsUtilities together with the wrapped manager.
        /// </summary>
        public virtual IEnumerable<BitsJob> EnumEVTEVOJobs()
        {
            return BitsUtilities.EnumEVTEVOJobs(_bitsManager);
        }
        /// <summary>
        /// Disposes the manager whichever constructor was used, including one passed in by the
        /// caller.
        /// </summary>
        public virtual void Dispose()
        {
            _bitsManager.Dispose();
        }
    }
}
