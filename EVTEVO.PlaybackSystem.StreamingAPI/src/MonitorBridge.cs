/*
 * Turns a graph-building delegate into a running monitor. The constructor builds the graph and
 * forwards its Tick and EndOfMedia events to the base events. It attaches an optional renderer,
 * then seeks to the requested position less a pre-roll and starts playback. A MonitorStateMachine
 * records the path from Initializing through StartingMonitor to Running, and on to Disposed.
 */
namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    using System;

    using Microsoft.Extensions.Logging;

    using EVTEVO.Controls;
    using SelraVan.Shared;

    internal class MonitorBridge : EvtevoCanMonitorBase
    {
        public MonitorBridge(CreateMonitorGraph fnCreateGraph, double position, IEvtevoCanRender renderer)
        {
            // Created first, so the start sequence below can record its transitions; its error
            // callback raises the base Error event.
            _state = new MonitorStateMachine(OnError, MonitorState.Initializing);

            _graph = BuildGraph(fnCreateGraph);
            SetRenderer(_graph, renderer);

            StartGraph(_graph, position);
        }

        private PlaybackGraphFacade BuildGraph(CreateMonitorGraph fnCreateGraph)
        {
            PlaybackGraphFacade graph = fnCreateGraph();

            graph.Tick += (_obj, e) => OnTick(e);
            graph.EndOfMedia += (_obj, e) => OnEnded();

            return graph;
        }

        /// <summary>
        /// Backs off three seconds and clamps at zero: 5.0 gives 2.0, and 1.5 gives 0.0.
        /// </summary>
        private static double TranslateStartingPosition(double position)
        {
            const double PRE_ROLL = 3.0; // 3 seconds of preroll for Notewise monitors

            double translated = position - PRE_ROLL;

            const double ZERO = 0.0;
            return (translated > ZERO) ? translated : ZERO;
        }

        /// <summary>
        /// With a null renderer no preview is set up, but the graph is still built and started.
        /// </summary>
        private void SetRenderer(PlaybackGraphFacade graph, IEvtevoCanRender renderer)
        {
            if (renderer != null)
            {
                graph.SetupPreview(renderer.SetBackBuffer, renderer.InvalidateVideoImage);
            }
        }

        private void StartGraph(PlaybackGraphFacade graph, double position)
        {
            _state.SetState(MonitorState.StartingMonitor);

            graph.CurrentPosition = TranslateStartingPosition(position);
            // Running is entered only when the callback passed to Start runs, not when Start
            // returns, so State stays StartingMonitor until then.
            graph.Controls.Start(null, () =>
            {
                _state.SetState(MonitorState.Running);
            });
        }

        #region IDisposable
        /// <summary>
        /// The flag turns repeat calls into a logged warning, so the graph is disposed only once.
        /// </summary>
        public override void Dispose()
        {
            if (_isDisposed)
            {
                Log.LogWarning("MonitorBridge has already been disposed!");
                return;
            }
            _isDisposed = true;

            _state.SetState(MonitorState.Disposed);
            _graph.Dispose();
        }
        #endregion IDisposable

        private static ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        private readonly MonitorStateMachine _state;
        private readonly PlaybackGraphFacade _graph;
        private bool _isDisposed = false;
    }
}
