/*
 * Fixes the names and values shared by the streaming playback layer: filter-name strings,
 * factories for PlaybackGraphFacade, bit-mask states for the monitor and the player, and contracts
 * for a state machine and for state-pattern control contexts. Composite enum members are masks, so
 * a state is tested by AND-ing it with one and checking for nonzero.
 */
using System;
using System.Threading.Tasks;
using EVTEVO.Controls;
using EVTEVO.Playback;
using EVTEVO.PlaybackSystem.StreamingAPI.NotImplemented;
using EVTEVO.Recording;
using EVTEVO.UniViewer;
using SelraVan.Shared;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
	public static class PlayerFilterNames
	{
		public const string FILEREADER = "PlayerFileReader";
		public const string SWITCHER = "PlayerSwitcher";
		public const string SPEEDCONTROL = "SpeedControl";
		public const string PREVIEW = "PlayerPreview";
		public const string MONITOR = "MonitorPreview";
		public const string EXPERIMENTAL = "PlayerExperimental";
		public const string FILEWRITER = "PlayerFileWriter";
	}

	internal delegate PlaybackGraphFacade CreateMonitorGraph();
	internal delegate PlaybackGraphFacade CreatePlayerGraph(string filename);

	/// <summary>
	/// There is no [Flags] attribute, but the values are bits or unions of bits. Busy is 3,
	/// BadState is 49152 and NotReady is 49155. Running is 512 and lies outside all of these masks.
	/// </summary>
	enum MonitorState
	{
		// Transition states
		Initializing = (1 << 0),
		StartingMonitor = Initializing << 1,
		Busy = Initializing | StartingMonitor,

		Error = (1 << 14),
		Disposed = (1 << 15),
		BadState = Error | Disposed,

		NotReady = BadState | Busy,

		Running = (1 << 9),
	}

	enum LocalPlayerState
	{
		// Transition states
		Initializing = (1 << 0),
		StartingPlayer = (1 << 1),
		PausingPlayer = (1 << 2),
		ChangingFiles = (1 << 3),
		StoppingPlayer = (1 << 4),
		ResumingPlayer = (1 << 5),

		/// <summary>
		/// Busy is 63, covering bits 0 to 5, and NotReady is 49215. For example, Paused is 1024,
		/// and 1024 &amp; CanStopPlayer (1536) is nonzero, while Ready (256) &amp; 1536 is zero.
		/// </summary>
		Busy = Initializing | ChangingFiles | StartingPlayer | PausingPlayer | StoppingPlayer | ResumingPlayer,

		Error = (1 << 14),
		Disposed = (1 << 15),
		BadState = Error | Disposed,

		NotReady = BadState | Busy,

		/// <summary>
		/// CanStartPlayer has this same value, so ToString on 256 may return either name.
		/// </summary>
		Ready = (1 << 8),

		Playing = ( 1 << 9 ),

		Paused = ( 1 << 10 ),

		// Combinations for commonly called by users.
		CanStartPlayer = Ready,
		CanStopPlayer = Playing | Paused,
		CanChangePosition = Ready | Playing | Paused,
		CanChangeFiles = Ready | Playing | Paused,
	}


	interface IPlaybackStateMachine
	{
		LocalPlayerState GetState();
		void SetState(LocalPlayerState state);
		LocalPlayerState State { get; set; }
		LocalPlayerState PreviousState { get; }
		event EventHandler<StateChangedEventArgs> StateChanged;
	}

	interface IStatePatternControlsContext
	{
		void ChangeState(UniViewerStatePatternControlsBase state);
		Task StartAsync();
		Task StopAsync();
		Task PauseAsync();
		Task ResumeAsync();
		Task StartAsync(double position);
		Task DragAsync(double position);
	}

	interface ISessionControlsContext
	{
		void ChangeState(UniViewerSessionControlsBase state);
		Task StartAsync();
		Task StopAsync();
		Task PauseAsync();
		Task ResumeAsync();
	}
}

namespace SelraVan.Shared
{
	enum BackendAdapterName
	{
		DirectShow,
		MFormats
	}
}
