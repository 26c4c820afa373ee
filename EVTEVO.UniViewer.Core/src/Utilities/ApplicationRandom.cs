/*
 * Holds one Random in a static property that any code may read or replace.
 */
using System;

namespace EVTEVO.UniViewer.Core.Utilities
{
    public class ApplicationRandom
    {
        public ApplicationRandom()
        {
            
        }

        public static Random GlobalRandom { get; set; } = new Random();
    }
}
