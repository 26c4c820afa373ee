/*
 * Loads a JVL publish session and turns it into a viewer session. The reader parses the file on a
 * worker thread. A media provider, chosen from the session's media paths, lists the actual media
 * files: SFTP if any path uses that scheme, otherwise local files resolved against the session
 * file. Each file's media info is read and its start time is parsed from its name; together these
 * give the ordered media list, the video flag and the channel count. Claimant and hearing fields
 * are copied straight from the parsed master.
 */
using EVTEVO.Playback;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Entities.JVL;
using EVTEVO.UniViewer.Core.Exceptions;
using EVTEVO.UniViewer.Core.Utilities;
using EVTEVO.UniViewer.Core.Utilities.JVL;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace EVTEVO.UniViewer.Core.SessionLoaders
{
	public class JvlSessionLoader : BaseSessionLoader<JvlPublishSession>
	{
		private readonly JVLReader _jvlReader;

		private readonly IEvtevoUniViewerSystem _playbackSystem;

		private readonly ICredentialProvider _credentialProvider;

		public JvlSessionLoader(JVLReader jvlReader, IEvtevoUniViewerSystem playbackSystem, ICredentialProvider credentialProvider)
		{
			_jvlReader = jvlReader;
			_playbackSystem = playbackSystem;
			_credentialProvider = credentialProvider;
		}

		protected override async Task<IEvtevoSession> ConvertToEvtevoSessionAsync(JvlPublishSession master, string path)
		{
			var mediaProvider = BuildMediaProvider(master, path);

			// The list is built once because GetMediaPaths is lazy, and each enumeration would
			// list directories or open SFTP connections again; the same list feeds both the media
			// info reads and the video check.
			var mediaPaths = mediaProvider.GetMediaPaths(master.Sessions).ToList();

			var mediaFiles = await GetMediaFilesAsync(mediaPaths, mediaProvider).ToListAsync();

			// The channel count is the largest among all files; Max throws
			// InvalidOperationException when no media files were found.
			var maxChannelCount = GetMaxChannelCount(mediaFiles);

			return new UniSessionDto<JvlPublishSession>
			{
				ClaimantSSN = master.ClaimantSSN,
				ClaimantFirstName = master.ClaimantFirstName,
				ClaimantLastName = master.ClaimantLastName,
				Department = master.Department,
				HearingOfficeCode = master.HearingOfficeCode,
				HearingLocation = master.HearingLocation,
				HearingReporter = master.HearingReporter,
				Witness = master.Witness,
				ClaimType = master.ClaimType,
				DigitalRecordingIdNumber = master.DigitalRecordingIdNumber,
				Judge = master.Judge,
				MedicalExpert = master.MedicalExpert,
				Representative = master.Representative,
				VocationalExpert = master.VocationalExpert,
				HasVideo = mediaProvider.GetHasVideo(mediaPaths),
				StartTime = master.Sessions.Min(s => s.StartDate),
				EndTime = master.Sessions.Max(s => s.EndDate),
				Media = GetMedia(mediaFiles),
				AudioChannels = ChannelUtilities.GetChannels(maxChannelCount),
				OriginalEntity = master
			};
		}

		protected override Task<JvlPublishSession> LoadSessionFromPathAsync(string path)
		{
			return Task.Run(() => _jvlReader.ReadFile(path));
		}

		private MediaProviderBase BuildMediaProvider(JvlPublishSession master, string path)
		{
			// A single SFTP path switches the whole session to the SFTP provider, and credentials
			// are requested only in that case.
			if (master.Sessions.SelectMany(x => x.Media).Select(x => x.Path).Any(IsSftp))
			{
				var (username, password) = _credentialProvider.GetCredentials();
				return new SftpMediaProvider(username, password);
			}
			return new LocalMediaProvider(path);
		}

		private static bool IsSftp(string mediaPath) => mediaPath.StartsWith("sftp://", StringComparison.OrdinalIgnoreCase);


		private class MediaFile
		{
			public string Path { get; set; }

			public IEvtevoUniViewerMediaInfo Info { get; set; }

			public DateTime StartTime { get; set; }

			DateTime EndTime => StartTime + Info.Duration;

			public IEvtevoMedia ToEvtevoMedia() => new UniMedia(Path, StartTime, EndTime);
		}

		private async IAsyncEnumerable<MediaFile> GetMediaFilesAsync(IEnumerable<string> mediaFiles, MediaProviderBase mediaProvider)
		{
			foreach (var mediaFile in mediaFiles)
			{
				var mediaInfo = await GetMediaInfoAsync(mediaFile);
				yield return new()
				{
					Path = mediaFile,
					Info = mediaInfo,
					StartTime = GetStartTimeFromFileName(mediaProvider.GetFileNameWithoutExtension(mediaFile))
				};
			}
		}

		private Task<IEvtevoUniViewerMediaInfo> GetMediaInfoAsync(string mediaFile) => Task.FromResult(_playbackSystem.Media.GetMediaInfoFromFile(mediaFile));

		private static int GetMaxChannelCount(IEnumerable<MediaFile> mediaFiles) => mediaFiles.Max(x => x.Info.AudioInfo.ChannelCount);

		/// <summary>
		/// Media are sorted by the start time taken from their file names, not by the order in
		/// which they were listed.
		/// </summary>
		private static IEvtevoMedia[] GetMedia(IEnumerable<MediaFile> mediaFiles) => mediaFiles.OrderBy(x => x.StartTime).Select(x => x.ToEvtevoMedia()).ToArray();

		/// <summary>
		/// A name must match a format exactly: one with milliseconds after the seconds parses with
		/// the first format, one ending at the seconds parses with the second, and anything else
		/// throws SessionParsingException. The result has DateTimeKind.Unspecified.
		/// </summary>
		private static DateTime GetStartTimeFromFileName(string fileName)
		{
			var cultureInfo = new CultureInfo("en-US");
			var timestampFormat1 = "yyyy-MM-dd_HH.mm.ss.fff";

			if (DateTime.TryParseExact(fileName, timestampFormat1, cultureInfo, DateTimeStyles.None, out var result1))
			{
				return result1;
			}

			var timestampFormat2 = "yyyy-MM-dd_HH.mm.ss";

			if (DateTime.TryParseExact(fileName, timestampFormat2, cultureInfo, DateTimeStyles.None, out var result2))
			{
				return result2;
			}

			throw new SessionParsingException();
		}
	}
}
