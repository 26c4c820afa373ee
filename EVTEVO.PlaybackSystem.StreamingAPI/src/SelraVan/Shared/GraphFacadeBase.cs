/*
 * Wraps a graph's control interface. It looks filters up by id when the controls support lookup
 * and disposes the controls once.
 */
namespace SelraVan.Shared
{
    using System;

    using EVTEVO.StreamingAPI.Graph;

    internal class GraphFacadeBase : IDisposable
    {
        public IGraphControls Controls { get; }

        protected GraphFacadeBase(IGraphControls controls)
        {
            Controls = controls;
        }

        /// <summary>
        /// Returns null when the controls do not implement IFindFilter.
        /// </summary>
        protected object FindFilter(string id)
        {
            return Finder?.Find(id);
        }

        private IFindFilter Finder => _finder ?? (_finder = Controls as IFindFilter);

        private IFindFilter _finder;

        #region IDisposable
        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;

            (Controls as IDisposable)?.Dispose();
        }

        private bool _isDisposed;
        #endregion IDisposable
    }
}
