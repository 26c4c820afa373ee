/*
 * Provides placeholder implementations of the EVTEVO playback capability interfaces, one stateless
 * internal class per interface, none referring to another. Every member except
 * EvtevoDisposable.Dispose throws NotImplementedException as soon as it is used, whether by
 * reading a property, subscribing to or unsubscribing from an event, or calling a method.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EVTEVO.Controls;
using EVTEVO.Playback;
using EVTEVO.Recording;
using EVTEVO.UniViewer;

namespace EVTEVO.PlaybackSystem.StreamingAPI.NotImplemented
{

	class EvtevoCanTick : IEvtevoCanTick
	{
		/// <summary>
		/// Both accessors throw, so a += subscription fails at once. Code that attaches handlers
		/// during setup breaks at that point, not later when the event would be raised.
		/// </summary>
		public event EventHandler Tick { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
	}
	
	class EvtevoPlayerState : IEvtevoPlayerState
	{
		public PlayerState State => throw new NotImplementedException();
		public event EventHandler<PlayerStateChangedEventArgs> PlayerStateChanged { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
	}


	class EvtevoCanStart : IEvtevoCanStart
	{
		/// <summary>
		/// These Task-returning methods are not async, so the exception is thrown synchronously at
		/// the call and no Task is ever returned. A caller that keeps the Task to await later still
		/// gets the exception at the call site.
		/// </summary>
		public Task StartAsync()
		{
			throw new NotImplementedException();
		}

		public Task StopAsync()
		{
			throw new NotImplementedException();
		}
	}

	class EvtevoCanPause : IEvtevoCanPause
	{
		public Task PauseAsync()
		{
			throw new NotImplementedException();
		}

		public Task ResumeAsync()
		{
			throw new NotImplementedException();
		}
	}

	class EvtevoCanSkip : IEvtevoCanSkip
	{
		public Task SkipAsync(SkipDirection direction, double skip)
		{
			throw new NotImplementedException();
		}
	}

	class EvtevoPositionable : IEvtevoPositionable
	{
		public Task StartAsync(double position)
		{
			throw new NotImplementedException();
		}

		public Task DragAsync(double position)
		{
			throw new NotImplementedException();
		}
	}

	class EvtevoPlayerPosition : IEvtevoPlayerPosition
	{
		public double Marker => throw new NotImplementedException();
	}

	class EvtevoPlayerGlobalControls : IEvtevoPlayerGlobalControls
	{
		public Task Mute(bool mute)
		{
			throw new NotImplementedException();
		}

		public Task Volume(int level)
		{
			throw new NotImplementedException();
		}
	}

	class EvtevoPlayerAudioChannels : IEvtevoPlayerAudioChannels
	{
		public IReadOnlyList<IEvtevoAudioChannelControls> AudioChannels => throw new NotImplementedException();
	}

	class EvtevoAudioOutput : IEvtevoAudioOutput
	{
		public Task SetAudioOutput(string deviceName)
		{
			throw new NotImplementedException();
		}

		public Task SetOutputChannels(EvtevoAudioOutputChannels channels)
		{
			throw new NotImplementedException();
		}
	}

	class EvtevoPlaybackRate : IEvtevoPlaybackRate
	{
		/// <summary>
		/// Both the getter and the setter throw, so neither reading nor assigning the rate
		/// succeeds.
		/// </summary>
		public double PlaybackRate { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
	}

	class EvtevoPlayerEvents : IEvtevoPlayerEvents
	{
		public event EventHandler Ended { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
		public event EventHandler<PlayerErrorEventArgs> Error { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
	}

	class EvtevoAudioLevels : IEvtevoAudioLevels
	{
		public event EventHandler<EvtevoAudioLevelEventArgs> AudioLevels { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
	}
	class EvtevoMediaMarkinMarkout : IEvtevoMediaMarkinMarkout
	{
		/// <summary>
		/// Throws before returning, so a caller never receives a true or false result.
		/// </summary>
		public Task<bool> SaveMediaSegmentAsync(string filename, double markin, double markout)
		{
			throw new NotImplementedException();
		}
	}
	class EvtevoUniViewerSession : IEvtevoUniViewerSession
	{
		public double SessionMarker => throw new NotImplementedException();

		public double AdjustedMarker => throw new NotImplementedException();

		public Task SetAdjustedMarkerAsync(double adjustedMarker)
		{
			throw new NotImplementedException();
		}

		public IEvtevoMedia CurrentMedia => throw new NotImplementedException();

		public IReadOnlyList<IEvtevoUniViewerSessionMedia> Media => throw new NotImplementedException();
	}

	class EvtevoD3DRenderable : IEvtevoD3DRenderable
	{
		public Task SetD3DRenderer(IEvtevoCanRender renderer)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// This is the only member here that does not throw. Dispose is empty, so the object can sit in
	/// a using block or be disposed any number of times with no effect.
	/// </summary>
	class	EvtevoDisposable : IDisposable
	{
		public void Dispose() { }
	}

}
