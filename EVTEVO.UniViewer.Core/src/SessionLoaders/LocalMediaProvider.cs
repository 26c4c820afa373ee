/*
 * Supplies media from the local file system. A relative media path from the session is resolved
 * against the session's location, and every file in that directory with a supported media
 * extension is listed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EVTEVO.UniViewer.Core.Utilities;

namespace EVTEVO.UniViewer.Core.SessionLoaders
{
	public class LocalMediaProvider : MediaProviderBase
	{
		private readonly string _baseDirectory;

		public LocalMediaProvider(string baseDirectory)
		{
			_baseDirectory = baseDirectory;
		}

		public override string GetFileNameWithoutExtension(string mediaPath)
		{
			return Path.GetFileNameWithoutExtension(new Uri(mediaPath).LocalPath);
		}

		protected override string GetFullPath(string mediaPath) {
			if (Uri.TryCreate(_baseDirectory, UriKind.RelativeOrAbsolute, out var baseUri) &&
				Uri.TryCreate(mediaPath, UriKind.Relative, out var mediaUri) &&
				Uri.TryCreate(baseUri, mediaUri, out var result)) {
				return result.ToString();
			}
			return mediaPath;
		}

		protected override IEnumerable<string> GetMediaFiles(string mediaPath) {
			return Directory.GetFiles(new Uri(mediaPath).LocalPath)
				.Where(file => SupportedMediaTypes.AllMediaFileExtensions
					.Any(ext => file.EndsWith(ext, StringComparison.OrdinalIgnoreCase)));
		}

		protected override string GetExtension(string mediaPath)
		{
			return Path.GetExtension(new Uri(mediaPath).LocalPath);
		}
	}
}
