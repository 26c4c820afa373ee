using System;
using System.Collections.Generic;
using System.Linq;
using SharpBits.Base;

namespace EVTEVO.UniViewer.Core.Utilities
{
    public static class BitsUtilities
    {
        /// <summary>
        /// Display names of the BITS jobs this program makes start with this.
        /// </summary>
        public const string JobNamePrefix = "EVTEVO";

        /// <summary>
        /// The manager's jobs that this program made, told by their display name.
        /// </summary>
        public static IEnumerable<BitsJob> EnumEVTEVOJobs(BitsManager bitsManager)
        {
            return bitsManager.Jobs
                .Where(job => job.DisplayName != null && job.DisplayName.StartsWith(JobNamePrefix, StringComparison.Ordinal))
                .ToList();
        }
    }
}
