/*
 * Assembles players over one shared playback graph and one shared state machine. Each Create
 * method builds a fresh adapter that is tied to the graph, the state machine or both.
 * RealizeBasicPlayer wires only state, start/stop and a disposer that covers the graph.
 * RealizePlayer wires every capability, disposes the adapters together with the graph, and moves
 * the state machine to Ready. Every Realize call builds new adapters, but all of them share the
 * builder's graph and state machine.
 */
using System;
using System.Collections.Generic;

using EVTEVO.PlaybackSystem.StreamingAPI.NotImplemented;
using EVTEVO.UniViewer;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
	internal class UniViewerPlayerBuilder
	{
		private PlaybackGraphFacade Graph { get; }
		private IPlaybackStateMachine StateMachine { get; }

		public static UniViewerPlayerBuilder Create(PlaybackGraphFacade graph, IPlaybackStateMachine statemachine)
		{
			return new UniViewerPlayerBuilder(graph, statemachine);
		}

		private UniViewerPlayerBuilder(PlaybackGraphFacade graph, IPlaybackStateMachine statemachine)
		{
			Graph = graph;
			StateMachine = statemachine;
		}

		private UniViewerPlayablePlayerState CreatePlayerState()
		{
			return new UniViewerPlayablePlayerState(StateMachine);
		}

		/// <summary>
		/// Start and stop are each wrapped as a graph control. Each control is built from the
		/// graph's controls and the state machine.
		/// </summary>
		private IEvtevoCanStart CreateCanStart()
		{
			return new UniViewerPlayableCanPlayControls(
				GraphControl.Create(ControlDependencies.CreateStart(Graph.Controls, StateMachine)),
				GraphControl.Create(ControlDependencies.CreateStop(Graph.Controls, StateMachine)));
		}

		private IEvtevoCanPause CreateCanPause()
		{
			return new UniViewerPlayableCanPauseControls(
				GraphControl.Create(ControlDependencies.CreatePause(Graph.Controls, StateMachine)),
				GraphControl.Create(ControlDependencies.CreateResume(Graph.Controls, StateMachine)));
		}

		private IEvtevoPositionable CreateCanPosition()
		{
			return new UniViewerPlayablePositionable(Graph.Controls, StateMachine, Graph.SetPositionAsync);
		}

		private IEvtevoPlayerPosition CreatePlayerPosition()
		{
			// The lambda reads Graph.CurrentPosition each time the position is queried, rather
			// than taking a snapshot when the player is built.
			return new UniViewerPlayablePosition(() => Graph.CurrentPosition);
		}

		private IEvtevoPlayerGlobalControls CreateGlobalControls()
		{
			return new UniViewerPlayableGlobalControls(mute => System.Threading.Tasks.Task.CompletedTask,
				Graph.SetVolumeAsync);
		}

		private UniViewerPlayableAudioChannels CreateChannelControls()
		{
			return new UniViewerPlayableAudioChannels(Graph.MuteChannelAsync, Graph.SetVolumeAsync);
		}

		private IEvtevoAudioOutput CreateAudioOutput()
		{
			return new UniViewerAudioOutput(Graph);
		}

		private IEvtevoPlaybackRate CreatePlaybackRate()
		{
			return new UniViewerPlaybackRate(Graph.SetPlaybackRate);
		}

		private UniViewerPlayablePlayerEvents CreatePlayerEvents()
		{
			return new UniViewerPlayablePlayerEvents(Graph, StateMachine);
		}

		private UniViewerPlayableTicker CreateTicker()
		{
			return new UniViewerPlayableTicker(Graph);
		}

		private IEvtevoD3DRenderable CreateD3DRenderable()
		{
			return new UniViewerPlayableD3DRenderable(Graph);
		}

		/// <summary>
		/// The state-pattern object gets its own new start, pause and positioning controls and the
		/// graph's end-of-media event. It then serves as all three capabilities of the full player.
		/// </summary>
		private UniViewerStatePatternControls CreatePlayerStatePattern()
		{
			return new UniViewerStatePatternControls(
				CreateCanStart(),
				CreateCanPause(),
				CreateCanPosition(),
				StateMachine,
				Graph.EndOfMediaEvent);
		}

		/// <summary>
		/// The disposer receives the objects to dispose along with the state machine's SetState, so
		/// it can update the state machine as part of disposal.
		/// </summary>
		private IDisposable CreateDisposer(IEnumerable<IDisposable> disposables)
		{
			return new UniViewerPlayableDispose(disposables, StateMachine.SetState);
		}

		public IEvtevoUniViewerPlayer RealizeBasicPlayer()
		{
			return new UniViewerBasicPlayer(
				CreatePlayerState(),
				CreateCanStart(),
				CreateDisposer(new IDisposable[] {Graph}));
		}

		public IUniViewerPlayerAPI RealizePlayer(IEvtevoMediaMarkinMarkout markinout)
		{
			var state = CreatePlayerState();
			var playerStatePattern = CreatePlayerStatePattern();
			var playerPosition = CreatePlayerPosition();
			var globalControls = CreateGlobalControls();
			var channelControls = CreateChannelControls();
			var audioOutput = CreateAudioOutput();
			var playbackRate = CreatePlaybackRate();
			var playerEvents = CreatePlayerEvents();
			var ticker = CreateTicker();
			var d3DRenderable = CreateD3DRenderable();
			// The graph is listed after the adapters that were built on it.
			var dispose = CreateDisposer(new IDisposable[] {state, playerStatePattern, playerEvents, ticker, Graph});

			// The arguments are positional. The state pattern fills the start, pause and
			// positioning slots. The skip slot is null, so it gets a default object, and
			// UniViewerPlayerAPI computes skips itself. The events object fills both the
			// player-events slot and the audio-levels slot.
			var player = new UniViewerPlayerAPI(
				state,
				playerStatePattern,
				playerStatePattern,
				null,
				playerStatePattern,
				playerPosition,
				ticker,
				globalControls,
				channelControls,
				audioOutput,
				playbackRate,
				playerEvents,
				playerEvents,
				markinout,
				d3DRenderable,
				dispose);

			// Only the full player sets Ready, after all of its parts exist. RealizeBasicPlayer
			// leaves the state machine as it was.
			StateMachine.SetState(LocalPlayerState.Ready);

			return player;
		}
	}
}
