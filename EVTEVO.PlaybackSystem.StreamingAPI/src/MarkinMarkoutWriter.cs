/*
 * Saves the stretch of a graph's media between a mark-in and a mark-out. It runs the graph until
 * the graph reports either the mark-out or end of media, then stops it. WriteSegment builds a
 * writer, whose constructor subscribes to both events and sets the marks. It then awaits
 * SaveSegment, and the using block detaches the handlers afterwards. An AsyncManualResetEvent
 * carries the event callbacks over to the awaiting task.
 */
namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    using System;
    using System.Threading.Tasks;

    using Microsoft.Extensions.Logging;

    using SelraVan.Shared;
    using EVTEVO.StreamingAPI.MFormats.Shared;

    internal class MarkinMarkoutWriter : IDisposable
    {
        /// <summary>
        /// Returns true once the graph has stopped; exceptions from start or stop propagate, and
        /// the using block still unsubscribes the handlers.
        /// </summary>
        public static async Task<bool> WriteSegment(PlaybackGraphFacade graph, double markin, double markout)
        {
            using (var writer = new MarkinMarkoutWriter(graph, markin, markout))
            {
                return await writer.SaveSegment().ConfigureAwait(false);
            }
        }

        private AsyncManualResetEvent EndOfMediaEvent { get; } = new AsyncManualResetEvent();
        private static ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        private PlaybackGraphFacade Graph { get; }
        private double Markin { get; }
        private double Markout { get; }

        private MarkinMarkoutWriter(PlaybackGraphFacade graph, double markin, double markout)
        {
            Graph = graph;
            Markin = markin;
            Markout = markout;

            // Handlers are attached before the marks are set and before the graph starts.
            Graph.EndOfMedia += EndOfMediaHandler;
            Graph.MarkoutSignaled += MarkoutSignaledHandler;
            Graph.SetMarkinMarkout(Markin, Markout);
        }

        private async Task<bool> SaveSegment()
        {
            string msg = "Saving segment..." +
                $"\n\tMarkin:  {Markin}" +
                $"\n\tMarkout: {Markout}";
            Log.LogInformation(msg);

            // Reset runs before StartAsync, so only a signal raised from here on can complete the
            // wait.
            EndOfMediaEvent.Reset();
            await Graph.Controls.StartAsync().ConfigureAwait(false);
            await EndOfMediaEvent.WaitAsync().ConfigureAwait(false);
            await Graph.Controls.StopAsync().ConfigureAwait(false);

            Log.LogInformation("Saving segment completed");
            return true;
        }


        private void EndOfMediaHandler(object obj, EventArgs args)
        {
            EndOfMediaEvent.Set();
            Log.LogInformation("End of media");
        }

        /// <summary>
        /// Either signal ends the wait; whichever arrives second is a no-op, because Set uses
        /// TrySetResult.
        /// </summary>
        private void MarkoutSignaledHandler(object obj, EventArgs args)
        {
            EndOfMediaEvent.Set();
            Log.LogInformation("Markout signaled");
        }

        #region IDisposable
        public void Dispose()
        {
            Graph.MarkoutSignaled -= MarkoutSignaledHandler;
            Graph.EndOfMedia -= EndOfMediaHandler;
        }
        #endregion IDisposable
    }
}
