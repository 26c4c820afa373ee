using System;
using System.Threading.Tasks;

using EVTEVO.UniViewer;

using Microsoft.Extensions.Logging;
using SelraVan.Shared;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
	/// <summary>
	/// Adapts the graph's tick to IEvtevoCanTick. Each tick runs on the thread pool, and a new
	/// tick is dropped while the previous one is still running.
	/// </summary>
	internal class UniViewerPlayableTicker : EVTEVO.UniViewer.IEvtevoCanTick, IDisposable
	{
		public event EventHandler Tick;

		private static ILogger Log { get; } = LogManager.GetCurrentClassLogger();

		private Action UnregisterTick { get; }

		private bool tickBusy;
		private bool isDisposed;

		public UniViewerPlayableTicker(PlaybackGraphFacade graph)
		{
			UnregisterTick = RegisterTick(graph);
		}

		private Action RegisterTick(PlaybackGraphFacade graph)
		{
			graph.Tick += OnTick;
			return () => graph.Tick -= OnTick;
		}

		/// <summary>
		/// Handles ticks raised by the graph.
		/// </summary>
		private void OnTick(object obj, EventArgs e)
		{
			// Skips this tick if handlers are still busy with the last one, or if nobody has
			// subscribed.
			if (tickBusy || Tick == null)
				return;

			// Set before queuing the work so a graph tick arriving before the task starts is
			// dropped too.
			tickBusy = true;
			// Runs the handlers off the graph's thread so slow subscribers do not hold up the
			// graph.
			Task.Run(() =>
						{
							try
							{
								Tick?.Invoke(this, e);
							}
							catch (Exception ex)
							{
								// Handler exceptions are logged and swallowed, so one failing
								// subscriber does not end ticking.
								Log.LogError(ex, "Error on tick");
							}
							finally
							{
								// Cleared in finally so an exception cannot block every later
								// tick.
								tickBusy = false;
							}
						});
		}

		public void Dispose()
		{
			// Dispose may be called more than once; only the first call detaches from the graph.
			if (isDisposed)
				return;
			isDisposed = true;
			// Unsubscribes from the graph so it no longer holds this ticker or raises ticks into
			// it.
			UnregisterTick();
		}
	}
}
