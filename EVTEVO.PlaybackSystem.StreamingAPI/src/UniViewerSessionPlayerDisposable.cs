/*
 * Adds the session members to the disposable wrapper and forwards them to a session reference of
 * their own. When the wrapper is disposed, that reference is pointed at the same disposed object
 * as the base wrapper's Api. The base class then swaps its own reference and disposes the original
 * player.
 */
using IEvtevoUniViewerSessionMedia = System.Collections.Generic.IReadOnlyList<EVTEVO.UniViewer.IEvtevoUniViewerSessionMedia>;

using System;
using System.Threading.Tasks;
using EVTEVO.Playback;
using EVTEVO.UniViewer;
using IEvtevoMedia = EVTEVO.Playback.IEvtevoMedia;
using Microsoft.Extensions.Logging;
using SelraVan.Shared;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
	internal class UniViewerSessionPlayerDisposable
		: UniViewerPlayerDisposable
			, IUniViewerPlayerSessionAPI
	{
		private string ObjectName { get; }
		private IUniViewerPlayerSessionAPI SessionApi { get; set;  }

		private static ILogger Log { get; } = LogManager.GetCurrentClassLogger();


		public UniViewerSessionPlayerDisposable(string objectname, IUniViewerPlayerSessionAPI api)
			:base(objectname, api)
		{
			SessionApi = api;
		}

		/// <summary>
		/// The session reference is swapped before the base disposes the player, so session calls
		/// never reach a released object. Later Dispose calls run the base class's warning path and
		/// never return here.
		/// </summary>
		protected override void LiveObjectDispose()
		{
			SessionApi = DisposedApi;
			base.LiveObjectDispose();
		}

		#region IUniViewerPlayableSession
		public IEvtevoUniViewerSessionMedia Media => SessionApi.Media;
		public double SessionMarker => SessionApi.SessionMarker;
		public double AdjustedMarker => SessionApi.AdjustedMarker;

		public Task SetAdjustedMarkerAsync(double adjustedMarker) => SessionApi.SetAdjustedMarkerAsync(adjustedMarker);

		public IEvtevoMedia CurrentMedia => SessionApi.CurrentMedia;

		public event EventHandler<MediaChangedEventArgs> MediaChanged
		{
			add { SessionApi.MediaChanged += value; }
			remove { SessionApi.MediaChanged -= value; }
		}
		#endregion

		#region IUniViewerPlayableSessionMarkinMarkout
		/// <summary>
		/// This is an explicit interface implementation, so it is reachable only through an
		/// IEvtevoSessionMarkinMarkout reference.
		/// </summary>
		Task<string[]> IEvtevoSessionMarkinMarkout.SaveSessionSegmentAsync(string filename, double markin, double markout) => SessionApi.SaveSessionSegmentAsync(filename, markin, markout);
		#endregion
	}
}
