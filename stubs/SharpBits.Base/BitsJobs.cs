// Stand-in for SharpBits.Base.BitsJobs: the jobs a BitsManager holds, by job id.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SharpBits.Base
{
    public class BitsJobs : IEnumerable<BitsJob>
    {
        private readonly Dictionary<Guid, BitsJob> _jobs = new Dictionary<Guid, BitsJob>();

        public int Count
        {
            get { lock (_jobs) return _jobs.Count; }
        }

        public BitsJob this[Guid jobId]
        {
            get { lock (_jobs) return _jobs[jobId]; }
        }

        internal void Add(BitsJob job)
        {
            lock (_jobs) _jobs.Add(job.JobId, job);
        }

        internal void Remove(BitsJob job)
        {
            lock (_jobs) _jobs.Remove(job.JobId);
        }

        public IEnumerator<BitsJob> GetEnumerator()
        {
            List<BitsJob> copy;
            lock (_jobs) copy = _jobs.Values.ToList();
            return copy.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
