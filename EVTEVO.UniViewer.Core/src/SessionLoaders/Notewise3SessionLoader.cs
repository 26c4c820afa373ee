using EVTEVO.Playback;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Exceptions;
using EVTEVO.UniViewer.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace EVTEVO.UniViewer.Core.SessionLoaders
{
	public class Notewise3SessionLoader : BaseSessionLoader<Notewise3PublishSession>
	{

		protected override Task<Notewise3PublishSession> LoadSessionFromPathAsync(string path)
		{
			return Notewise3PublishSession.LoadFromFileAsync(path);
		}

		protected override Task<IEvtevoSession> ConvertToEvtevoSessionAsync(Notewise3PublishSession session, string path)
		{
			return Task.FromResult(ToEvtevoSession(session, path));
		}

		private static IEvtevoSession ToEvtevoSession(Notewise3PublishSession session, string path)
		{
			var mediaDirectory = Directory.GetParent(Path.Combine(
				Directory.GetParent(path).FullName,
				session.Media.First().Path));
			var mediaFiles = mediaDirectory.GetFiles();
			var media = FindDesiredMediaFiles(session.Media, mediaFiles);

			var result = new UniSessionDto<Notewise3PublishSession>()
			{
				HasVideo = GetHasVideo(media),
				StartTime = session.StartTime,
				EndTime = session.EndTime,
				Media = media,
				AudioChannels = session.AudioChannels
					.Select(ac => (IEvtevoAudioChannel)new UniAudioChannel
					{
						Name = ac.Name,
						ChannelNumber = (int)ac.SessionChannelIndex, //already ZERO based
						Color = ChannelColors.Colors[(int)ac.SessionChannelIndex],
						AudioBlocks = ac.AudioBlocks
							.Where(ab => ab.StartPosition < ab.EndPosition) //this throws off evtevo playback lib.
							.Select(ab => (IEvtevoAudioBlock)new EvtevoAudioBlock
							{
								ChannelIndex = (int)ac.SessionChannelIndex,
								AudioBlockID = Guid.Parse(ab.AudioBlockId),
								EndPosition = (double)ab.EndPosition,
								StartPosition = (double)ab.StartPosition
							}).ToArray()
					}).ToArray(),
				OriginalEntity = session
			};

			return result;
		}

		private static IEvtevoMedia[] FindDesiredMediaFiles(IList<SessionMediaItem> sessionMediaEntities, IList<FileInfo> mediaFiles)
		{
			var fileExtension = GetFileExtension(mediaFiles);
			if (string.IsNullOrEmpty(fileExtension))
				throw new FileTypeNotSupportedException();

			return mediaFiles
				.Where(mf => string.Equals(mf.Extension, fileExtension, StringComparison.OrdinalIgnoreCase))
				.Select(x => CreateEvtevoMedia(x, fileExtension, sessionMediaEntities))
				.Where(m => m != null)
				.OrderBy(m => m.StartTime)
				.ToArray();
		}

		private static string GetFileExtension(IEnumerable<FileInfo> mediaFiles)
		{
			return SupportedMediaTypes.AllSupportedExtensions
				.FirstOrDefault(ext => mediaFiles.Any(mf => string.Equals(mf.Extension, ext, StringComparison.OrdinalIgnoreCase)))
				?.ToLower();
		}

		private static IEvtevoMedia CreateEvtevoMedia(FileSystemInfo media, string fileExtension, IList<SessionMediaItem> sessionMediaEntities)
		{
			var mediaItem = SelectMediaItem(media, fileExtension, sessionMediaEntities);
			// A file that matches no media item of the session is not part of it.
			if (mediaItem == null)
				return null;
			return new UniMedia(media.FullName, mediaItem.StartTime,
				mediaItem.Duration > 0 ? mediaItem.StartTime.AddSeconds((double)mediaItem.Duration) : mediaItem.StartTime);
		}

		private static SessionMediaItem SelectMediaItem(FileSystemInfo media, string fileExtension,
			IList<SessionMediaItem> sessionMediaEntities)
		{
			if (fileExtension == ".mp4" || fileExtension == ".m4a")
			{
				//mp4 media files do not follow the desired naming convention rules so the match
				//logic needs to be slightly altered
				return sessionMediaEntities
					.FirstOrDefault(sme => media.FullName.Contains(sme.Path));
			}
			else
			{
				var fileNameTimeUTC = GetFileNameTime(media, sessionMediaEntities);
				return sessionMediaEntities
					.FirstOrDefault(sme =>
						sme.StartTime < fileNameTimeUTC + TimeSpan.FromSeconds(500) &&
						sme.StartTime > fileNameTimeUTC - TimeSpan.FromMilliseconds(500));
			}
		}

		private static DateTime GetFileNameTime(FileSystemInfo media, IEnumerable<SessionMediaItem> sessionMediaEntities)
		{
			var extractedDateStr = media.Name
				.Replace(media.Extension, string.Empty);

			var mediaStartTime = sessionMediaEntities.First().StartTimeString;
			var tzAdjustment = Convert.ToDouble(mediaStartTime.Substring(mediaStartTime.Length - 6, 3));
			// Recorded media are named to the second, segments the viewer saves to the millisecond.
			var extractedDate = DateTime.ParseExact(extractedDateStr, new[] { "yyyy-MM-dd_HH.mm.ss.fff", "yyyy-MM-dd_HH.mm.ss" },
				new CultureInfo("en-US"), DateTimeStyles.None);
			//The extracted date is in UTC but the unit of time does not know this and so will attempt to assume
			//it is whatever the local timezone is and do the math. Rather than change to a UTC datetime no set time
			//which is the intention of this code base and would require a refacting of the underlying audio playback library
			//          this was less work but is a bit of a hack so proceed with caution!
			return extractedDate.AddHours(tzAdjustment);
		}


		private static bool GetHasVideo(IEnumerable<IEvtevoMedia> uniMedias)
		{
			return uniMedias.Any(m => string.Equals(Path.GetExtension(m.Filename), ".mp4", StringComparison.OrdinalIgnoreCase));
		}
	}
}
