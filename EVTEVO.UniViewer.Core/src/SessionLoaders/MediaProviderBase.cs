/*
 * Template for media providers: GetMediaPaths lazily expands each session media entry into a full
 * path, lists the media files there and drops duplicates, leaving path resolution, listing and
 * extension reading to subclasses. The video check uses the subclass's extension reader, so it
 * works on both file paths and URIs.
 */
using EVTEVO.UniViewer.Core.Entities.JVL;
using EVTEVO.UniViewer.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EVTEVO.UniViewer.Core.SessionLoaders
{
	public abstract class MediaProviderBase
	{
		public IEnumerable<string> GetMediaPaths(IEnumerable<SessionInfo> sessions) =>
			sessions
				.SelectMany(x => x.Media)
				.Select(x => x.Path)
				.Select(GetFullPath)
				.SelectMany(GetMediaFiles)
				.Distinct();


		public abstract string GetFileNameWithoutExtension(string mediaPath);


		public bool GetHasVideo(IEnumerable<string> mediaPaths) => mediaPaths.Any(GetHasVideo);

		protected abstract string GetFullPath(string mediaPath);

		protected abstract IEnumerable<string> GetMediaFiles(string mediaPath);

		protected abstract string GetExtension(string mediaPath);


		private bool GetHasVideo(string mediaPath) => SupportedMediaTypes.VideoExtensions.Any(
			extension => string.Equals(GetExtension(mediaPath), extension, StringComparison.OrdinalIgnoreCase));
	}
}
