/*
 * Wraps a player and forwards every member to whatever object Api currently holds. The first
 * Dispose swaps Api to a disposed-player object built in the constructor, so later calls reach
 * that object instead of the released player. It also swaps the dispose action itself, so any
 * further Dispose only logs a warning. These two mutable properties hold all of the wrapper's
 * live-or-dead state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using EVTEVO.PlaybackSystem.StreamingAPI.NotImplemented;
using EVTEVO.Recording;
using EVTEVO.UniViewer;
using Microsoft.Extensions.Logging;
using SelraVan.Shared;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
	internal class UniViewerPlayerDisposable 
		: IUniViewerPlayerAPI
	{
		private string ObjectName { get; }
		private IUniViewerPlayerAPI Api { get; set;  }
		/// <summary>
		/// This is created once, up front. It is typed as the session API so that a subclass can
		/// point its own session reference at the same disposed object.
		/// </summary>
		protected IUniViewerPlayerSessionAPI DisposedApi { get; }
		private Action InternalDispose { get; set; }

		private static ILogger Log { get; } = LogManager.GetCurrentClassLogger();

		public UniViewerPlayerDisposable(string objectname, IUniViewerPlayerAPI api) {
			ObjectName = objectname ?? "UniViewerPlayerDisposable";
			Api = api ?? throw new ArgumentNullException(nameof(api));
			DisposedApi = new UniViewerPlayerDisposed(ObjectName);
			InternalDispose = LiveObjectDispose;
		}

		public void Dispose()
		{
			// Switch out the internal implementation to avoid checks against a field value
			InternalDispose();
		}

		/// <summary>
		/// The order matters. The delegate is bound to the old Api before the swap, so the original
		/// player is still disposed after Api points elsewhere. If that Dispose throws, the wrapper
		/// is already in the dead state, so another call only warns.
		/// </summary>
		protected virtual void LiveObjectDispose()
		{
			// Stash this so it can be called later when we no longer reference it
			var disposer = new Action(Api.Dispose);

			// This is our switch into the Dead Player object interface.
			Api = DisposedApi;
			InternalDispose = DeadObjectDispose;

			Log.LogInformation("Disposing " + ObjectName);
			disposer();
		}

		/// <summary>
		/// Runs on the second and every later Dispose call. The underlying player is not disposed
		/// again.
		/// </summary>
		private void DeadObjectDispose()
		{
			Log.LogWarning(ObjectName + " has already been disposed!");
		}

		#region IEvtevoPlayerState
		public EVTEVO.Playback.PlayerState State { get { return Api.State; } }

		/// <summary>
		/// Handlers attach to whichever object Api holds when they are added or removed. A handler
		/// added before disposal stays on the original player, and removing it afterwards goes to
		/// the disposed object instead.
		/// </summary>
		public event EventHandler<PlayerStateChangedEventArgs> PlayerStateChanged
		{
			add { Api.PlayerStateChanged += value; }
			remove { Api.PlayerStateChanged -= value; }
		}
		#endregion

		#region IEvtevoPlayerEvents
		public event EventHandler Ended
		{
			add { Api.Ended += value; }
			remove { Api.Ended -= value; }
		}

		public event EventHandler<PlayerErrorEventArgs> Error
		{
			add { Api.Error += value; }
			remove { Api.Error -= value; }
		}
		#endregion

		#region IEvtevoCanTick
		public event EventHandler Tick
		{
			add { Api.Tick += value; }
			remove { Api.Tick -= value; }
		}
		#endregion

		#region IEvtevoAudioLevels
		public event EventHandler<EvtevoAudioLevelEventArgs> AudioLevels
		{
			add { Api.AudioLevels += value; }
			remove { Api.AudioLevels -= value; }
		}
		#endregion

		#region IEvtevoCanStart
		public Task StartAsync() => Api.StartAsync();

		public Task StopAsync() => Api.StopAsync();
		#endregion

		#region IEvtevoCanPause
		public Task PauseAsync() => Api.PauseAsync();

		public Task ResumeAsync() => Api.ResumeAsync();
		#endregion

		#region IEvtevoPlayerPosition
		public double Marker => Api.Marker;
		#endregion

		#region IEvtevoPositionable
		public Task StartAsync(double position) => Api.StartAsync(position);

		public Task DragAsync(double position) => Api.DragAsync(position);
		#endregion

		#region IEvtevoPlayerGlobalControls
		public Task Mute(bool mute) => Api.Mute(mute);

		public Task Volume(int level) => Api.Volume(level);
		#endregion

		#region IEvtevoAudioOutput
		public Task SetAudioOutput(string deviceName) => Api.SetAudioOutput(deviceName);

		public Task SetOutputChannels(EvtevoAudioOutputChannels channels) => Api.SetOutputChannels(channels);
		#endregion

		#region IEvtevoPlaybackRate
		public double PlaybackRate
		{
			get { return Api.PlaybackRate; }
			set { Api.PlaybackRate = value; }
		}
		#endregion

		#region IEvtevoCanSkip
		public Task SkipAsync(EVTEVO.Playback.SkipDirection direction, double skip) => Api.SkipAsync(direction, skip);
		#endregion

		#region IEvtevoPlayerAudioChannels
		public IReadOnlyList<IEvtevoAudioChannelControls> AudioChannels => Api.AudioChannels;
		#endregion

		#region IUniViewerPlayableMarkinMarkout
		/// <summary>
		/// If the current Api lacks the mark-in/mark-out interface, the result is false and nothing
		/// else is called.
		/// </summary>
		public Task<bool> SaveMediaSegmentAsync(string filename, double markin, double markout) => 
			(Api as IEvtevoMediaMarkinMarkout)?.SaveMediaSegmentAsync(filename, markin, markout) ?? Task.FromResult(false);
		#endregion

		#region IEvtevoD3DRenderable
		public Task SetD3DRenderer(EVTEVO.Controls.IEvtevoCanRender renderer) => Api.SetD3DRenderer(renderer);
		#endregion
	}
}
