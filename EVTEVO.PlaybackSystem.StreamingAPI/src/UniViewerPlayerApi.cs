/*
 * Builds a full player out of separate capability objects, one for each interface, and forwards
 * each member to the object in its slot. One constructor fills every slot from a single object
 * that implements them all. The other takes each capability on its own and puts a default object
 * of the matching Evtevo type into any slot left null. Skipping is the one member computed here
 * rather than forwarded: it reads the current position and moves to a new one. Disposal goes only
 * to the object in the disposer slot.
 */
using System;
using EVTEVO.PlaybackSystem.StreamingAPI.NotImplemented;
using EVTEVO.UniViewer;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
	internal class UniViewerPlayerAPI
		: IUniViewerPlayerAPI, IEvtevoMediaMarkinMarkout
	{
		private IEvtevoPlayerState PlayerState { get; }
		private IEvtevoCanStart CanPlay { get; }
		private IEvtevoCanPause CanPause { get; }
		private IEvtevoCanSkip CanSkip { get; }
		private IEvtevoPositionable CanPosition { get; }
		private IEvtevoPlayerPosition PlayerPosition { get; }
		private IEvtevoCanTick CanTick { get; }
		private IEvtevoPlayerGlobalControls GlobalControls { get; }
		private IEvtevoPlayerAudioChannels Audio { get; }
		private IEvtevoAudioOutput AudioOutput { get; }
		private IEvtevoPlaybackRate PlayRate { get; }
		private IEvtevoPlayerEvents PlayerEvents { get; }
		private IEvtevoAudioLevels AudioLevelsEvents { get; }
		private IEvtevoMediaMarkinMarkout MarkinMarkout { get; }
		private IEvtevoD3DRenderable D3DRenderable { get; }
		private IDisposable CanDispose { get; }

		/// <summary>
		/// The null check on the first assignment throws before any other slot is set. Every later
		/// slot reuses the same object, so with this constructor Dispose disposes the object passed
		/// in.
		/// </summary>
		public UniViewerPlayerAPI(IUniViewerPlayerAPI api)
		{
			PlayerState = api ?? throw new ArgumentNullException(nameof(api));
			CanPlay = api;
			CanPause = api;
			CanSkip = api;
			CanPosition = api;
			GlobalControls = api;
			PlayerEvents = api;
			PlayerPosition = api;
			CanTick = api;
			Audio = api;
			AudioOutput = api;
			PlayRate = api;
			AudioLevelsEvents = api;
			// The API interface does not guarantee mark-in/mark-out support. The cast yields null
			// when it is missing, and a default object fills that slot instead.
			MarkinMarkout = api as IEvtevoMediaMarkinMarkout ?? new EvtevoMediaMarkinMarkout();
			D3DRenderable = api;
			CanDispose = api;
		}

		/// <summary>
		/// Every parameter is optional, so callers can use named arguments to supply only some
		/// capabilities. Each one they omit becomes a fresh default object.
		/// </summary>
		public UniViewerPlayerAPI(
			IEvtevoPlayerState state = null,
			IEvtevoCanStart canplay = null,
			IEvtevoCanPause canpause = null,
			IEvtevoCanSkip canskip = null,
			IEvtevoPositionable canposition = null,
			IEvtevoPlayerPosition playerposition = null,
			IEvtevoCanTick cantick = null,
			IEvtevoPlayerGlobalControls globalcontrols = null,
			IEvtevoPlayerAudioChannels audiochannels = null,
			IEvtevoAudioOutput audiooutput = null,
			IEvtevoPlaybackRate playbackrate = null,
			IEvtevoPlayerEvents playerevents = null,
			IEvtevoAudioLevels audiolevels = null,
			IEvtevoMediaMarkinMarkout markinmarkout = null,
			IEvtevoD3DRenderable d3drenderable = null,
			IDisposable dispose = null)
		{
			PlayerState = state ?? new EvtevoPlayerState();
			CanPlay = canplay ?? new EvtevoCanStart();
			CanPause = canpause ?? new EvtevoCanPause();
			CanSkip = canskip ?? new EvtevoCanSkip();
			CanPosition = canposition ?? new EvtevoPositionable();
			PlayerPosition = playerposition ?? new EvtevoPlayerPosition();
			CanTick = cantick ?? new EvtevoCanTick();
			GlobalControls = globalcontrols ?? new EvtevoPlayerGlobalControls();
			Audio = audiochannels ?? new EvtevoPlayerAudioChannels();
			AudioOutput = audiooutput ?? new EvtevoAudioOutput();
			PlayRate = playbackrate ?? new EvtevoPlaybackRate();
			PlayerEvents = playerevents ?? new EvtevoPlayerEvents();
			AudioLevelsEvents = audiolevels ?? new EvtevoAudioLevels();
			MarkinMarkout = markinmarkout ?? new EvtevoMediaMarkinMarkout();
			D3DRenderable = d3drenderable ?? new EvtevoD3DRenderable();
			CanDispose = dispose ?? new EvtevoDisposable();
		}

		#region IEvtevoPlayerState

		/// <summary>
		/// This is an explicit interface implementation, so State is visible only through an
		/// IEvtevoPlayerState reference.
		/// </summary>
		EVTEVO.Playback.PlayerState IEvtevoPlayerState.State => PlayerState.State;

		/// <summary>
		/// Handlers attach directly to the underlying state object. Removing a handler needs the
		/// same delegate instance that was added.
		/// </summary>
		public event EventHandler<PlayerStateChangedEventArgs> PlayerStateChanged
		{
			add => PlayerState.PlayerStateChanged += value;
			remove => PlayerState.PlayerStateChanged -= value;
}
		#endregion

		#region IEvtevoPlayerEvents
		public event EventHandler Ended
		{
			add { PlayerEvents.Ended += value; }
			remove { PlayerEvents.Ended -= value; }
		}

		public event EventHandler<PlayerErrorEventArgs> Error
		{
			add { PlayerEvents.Error += value; }
			remove { PlayerEvents.Error -= value; }
		}
		#endregion

		#region IEvtevoCanStart
		public System.Threading.Tasks.Task StartAsync() => CanPlay.StartAsync();

		public System.Threading.Tasks.Task StopAsync() => CanPlay.StopAsync();
		#endregion

		#region IEvtevoCanPause
		public System.Threading.Tasks.Task PauseAsync() => CanPause.PauseAsync();

		public System.Threading.Tasks.Task ResumeAsync() => CanPause.ResumeAsync();
		#endregion

		#region IEvtevoCanSkip
		/// <summary>
		/// The skip is relative to the current Marker and is carried out by DragAsync. With Marker
		/// 10 and skip 5, Forward drags to 15 and Backward to 5. The value is not clamped here, so
		/// Marker 3 Backward 5 passes -2 on. Any other enum value throws ArgumentException without
		/// moving.
		/// </summary>
		public System.Threading.Tasks.Task SkipAsync(EVTEVO.Playback.SkipDirection direction, double skip)
		{
			switch (direction)
			{
				case EVTEVO.Playback.SkipDirection.Forward:
					return DragAsync(Marker + skip);
				case EVTEVO.Playback.SkipDirection.Backward:
					return DragAsync(Marker - skip);
				default:
					throw new ArgumentException("Invalid skip direction", nameof(direction));
			}
		}
		#endregion

		#region IEvtevoPlayerPosition
		/// <summary>
		/// SkipAsync reads this value for every skip, so a skip starts from wherever this position
		/// source reports.
		/// </summary>
		public double Marker => PlayerPosition.Marker;
		#endregion

		#region IEvtevoPositionable
		public System.Threading.Tasks.Task StartAsync(double position) => CanPosition.StartAsync(position);

		public System.Threading.Tasks.Task DragAsync(double position) => CanPosition.DragAsync(position);
		#endregion

		#region IEvtevoCanTick
		public event EventHandler Tick
		{
			add { CanTick.Tick += value; }
			remove { CanTick.Tick -= value; }
		}
		#endregion

		#region IEvtevoPlayerGlobalControls
		public System.Threading.Tasks.Task Volume(int level) => GlobalControls.Volume(level);

		public System.Threading.Tasks.Task Mute(bool mute) => GlobalControls.Mute(mute);
		#endregion

		#region IEvtevoAudioOutput
		public System.Threading.Tasks.Task SetAudioOutput(string deviceName) => AudioOutput.SetAudioOutput(deviceName);

		public System.Threading.Tasks.Task SetOutputChannels(EvtevoAudioOutputChannels channels) => AudioOutput.SetOutputChannels(channels);
		#endregion

		#region IEvtevoPlaybackRate
		/// <summary>
		/// Both reading and writing go straight to the rate object, and this class holds no copy of
		/// the value.
		/// </summary>
		public double PlaybackRate
		{
			get { return PlayRate.PlaybackRate; }
			set { PlayRate.PlaybackRate = value; }
		}
		#endregion

		#region IEvtevoPlayerAudioChannels
		public System.Collections.Generic.IReadOnlyList<IEvtevoAudioChannelControls> AudioChannels => Audio.AudioChannels;
		#endregion

		#region IEvtevoMediaMarkinMarkout
		public System.Threading.Tasks.Task<bool> SaveMediaSegmentAsync(string filename, double markin, double markout) 
		{
			return MarkinMarkout.SaveMediaSegmentAsync(filename, markin, markout);
		}
		#endregion

		#region IEvtevoAudioLevels
		public event EventHandler<EVTEVO.Recording.EvtevoAudioLevelEventArgs> AudioLevels
		{
			add { AudioLevelsEvents.AudioLevels += value; }
			remove { AudioLevelsEvents.AudioLevels -= value; }
		}
		#endregion

		#region IEvtevoD3DRenderable
		public System.Threading.Tasks.Task SetD3DRenderer(EVTEVO.Controls.IEvtevoCanRender renderer) => D3DRenderable.SetD3DRenderer(renderer);
		#endregion

		#region IDisposable
		/// <summary>
		/// Only the disposer slot is disposed. With the single-object constructor that slot holds
		/// the API object itself.
		/// </summary>
		public void Dispose() {
			CanDispose.Dispose();
		}
		#endregion
	}
}
