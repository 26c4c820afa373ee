/*
 * Lists and names media on SFTP servers, using the credentials given at construction both in the
 * URIs it returns and when connecting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Renci.SshNet;
using EVTEVO.UniViewer.Core.Utilities;

namespace EVTEVO.UniViewer.Core.SessionLoaders
{
	public class SftpMediaProvider : MediaProviderBase
	{
		private readonly string _username;

		private readonly string _password;

		public SftpMediaProvider(string username, string password)
		{
			_username = username;
			_password = password;
		}


		public override string GetFileNameWithoutExtension(string mediaPath)
		{
			return Path.GetFileNameWithoutExtension(new Uri(mediaPath).Segments.Last());
		}

		protected override string GetFullPath(string mediaPath)
		{
			var uriBuilder = new UriBuilder(new Uri(mediaPath));
			uriBuilder.UserName = _username;
			uriBuilder.Password = _password;
			return uriBuilder.Uri.ToString();
		}

		protected override IEnumerable<string> GetMediaFiles(string mediaPath)
		{
			var pathUri = new Uri(mediaPath);
			// One connection is opened per media directory. ToList runs the listing before the
			// using declaration disposes the client on return, because a lazy query would run
			// after the client is gone.
			using var client = new SftpClient(pathUri.Host, _username, _password);

			client.Connect();

			return client
				.ListDirectory(pathUri.AbsolutePath)
				.Where(x => x.IsRegularFile && SupportedMediaTypes.AllMediaFileExtensions.Any(ext => x.Name.EndsWith(ext, StringComparison.OrdinalIgnoreCase)))
				.Select(x => new UriBuilder(pathUri) { Path = $"{new UriBuilder(pathUri).Path}/{x.Name}" })
				.Select(x => x.Uri.ToString())
				.ToList();
		}

		protected override string GetExtension(string mediaPath)
		{
			return Path.GetExtension(new Uri(mediaPath).Segments.Last());
		}
	}
}
