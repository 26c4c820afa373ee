/*
 * Groups several IStartable objects behind one IStartable. Start and stop are forwarded
 * synchronously to each item in enumeration order. An exception from one item stops the loop for
 * the items after it.
 */
using System.Collections.Generic;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class GraphManagerStartables : IStartable
    {
        private IReadOnlyCollection<IStartable> Startables { get; }

        public GraphManagerStartables(
            IReadOnlyCollection<IStartable> startables) : base()
        {
            Startables = startables;
        }

        #region IStartable

        public void StartAsync()
        {
            foreach (var startable in Startables)
                startable.StartAsync();
        }

        public void StopAsync()
        {
            // Stop uses the same order as start, not the reverse.
            foreach (var startable in Startables)
                startable.StopAsync();
        }
        #endregion IStartable
    }
}
