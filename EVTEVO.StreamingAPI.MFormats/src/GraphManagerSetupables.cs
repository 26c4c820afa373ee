/*
 * Groups several IFilterSetup objects behind one IFilterSetup. Each call is forwarded to every
 * item in the collection's enumeration order. The calls run synchronously, and an exception from
 * one item skips the items after it.
 */
using System.Collections.Generic;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class GraphManagerSetupables : IFilterSetup
    {
        private IReadOnlyCollection<IFilterSetup> Setupables { get; }

        public GraphManagerSetupables(
            IReadOnlyCollection<IFilterSetup> setupables) : base()
        {
            Setupables = setupables;
        }

        #region IFilterSetup

        public void SetupAsync()
        {
            foreach (var setupable in Setupables)
                setupable.SetupAsync();
        }

        /// <summary>
        /// Teardown walks the items in the same order as setup, not in reverse.
        /// </summary>
        public void TeardownAsync()
        {
            foreach (var setupable in Setupables)
                setupable.TeardownAsync();
        }
        #endregion IFilterSetup
    }
}
