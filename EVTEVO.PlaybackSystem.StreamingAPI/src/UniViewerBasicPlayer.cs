/*
 * Presents a state source, a start/stop control and a disposer as one player interface. Each
 * member forwards to one of the three with no logic of its own. The constructor throws
 * ArgumentNullException if any of them is null, so every forwarded call has a target.
 */
using System;
using System.Threading.Tasks;

using EVTEVO.PlaybackSystem.StreamingAPI.NotImplemented;
using EVTEVO.UniViewer;

using Microsoft.Extensions.Logging;
using SelraVan.Shared;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
	// Represents a basic UniViewer video player.
	internal class UniViewerBasicPlayer : IEvtevoUniViewerPlayer
	{
		private static ILogger Log { get; } = LogManager.GetCurrentClassLogger();
		private IEvtevoPlayerState PlayerState { get; }
		private IEvtevoCanStart CanPlay { get; }
		private IDisposable CanDispose { get; }

		public UniViewerBasicPlayer(IEvtevoPlayerState state, IEvtevoCanStart canplay, IDisposable dispose)
		{
			PlayerState = state ?? throw new ArgumentNullException(nameof(state));
			CanPlay = canplay ?? throw new ArgumentNullException(nameof(canplay));
			CanDispose = dispose ?? throw new ArgumentNullException(nameof(dispose));
		}

		#region IEvtevoPlayerState
		/// <summary>
		/// This is an explicit interface implementation, so State can be read only through an
		/// IEvtevoPlayerState reference, not from the class type.
		/// </summary>
		EVTEVO.Playback.PlayerState IEvtevoPlayerState.State { get { return PlayerState.State; } }

		public event EventHandler<PlayerStateChangedEventArgs> PlayerStateChanged
		{
			add { PlayerState.PlayerStateChanged += value; }
			remove { PlayerState.PlayerStateChanged -= value; }
		}
		#endregion

		#region IEvtevoCanStart
		public Task StartAsync() => CanPlay.StartAsync();
		public Task StopAsync() => CanPlay.StopAsync();
		#endregion

		#region IDisposable
		/// <summary>
		/// Disposes only the disposer passed in; the state and start objects are not disposed here.
		/// </summary>
		public void Dispose() {
			CanDispose.Dispose();
		}
		#endregion
	}
}
