/*
 * Wraps a string-to-string media info dictionary and a file path in typed views.
 * UniViewerSessionMediaInfo turns raw values into bool, int, double and TimeSpan. It also creates
 * one file view, one audio view and one video view on first access and caches each one. The audio
 * and video views read the parent's dictionary again on every property access, while the file view
 * works only from the path. Missing keys and unparsable values become false, 0, 0.0 or (0, 0)
 * rather than exceptions.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using EVTEVO.UniViewer;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
	internal class UniViewerSessionMediaInfo : IEvtevoUniViewerMediaInfo
	{
		private ReadOnlyDictionary<string, string> Info { get; }
		private string Filename { get; }

        public UniViewerSessionMediaInfo(
            string filename, 
            ReadOnlyDictionary<string, string> info)
		{
			Filename = filename;
			Info = info;
		}

		/// <summary>
		/// A missing key leaves value at its default, so the result is null.
		/// </summary>
		public string GetString(string key)
		{
            Info.TryGetValue(key, out var value);
            return value;
		}

		public bool GetBool(string key)
		{
			// Ordinal, case-sensitive comparison: only the exact text "true" gives true, so
			// "True", "1" or a missing key give false.
			return string.CompareOrdinal(GetString(key), "true") == 0;
		}

		public int GetInt(string key)
		{
            // Parses with the current culture; a missing key (null) or non-integer text such as
            // "12.5" yields 0.
            if (!int.TryParse(GetString(key), out var value)) 
                value = 0;
            return value;
		}

		/// <summary>
		/// Parsed with the invariant culture, so a value like "1.5" always uses a dot as decimal separator.
		/// </summary>
		public double GetDouble(string key)
		{
            // With AllowThousands, "1,234.5" parses to 1234.5; a missing key or text such as "n/a"
            // yields 0.0.
            if (!double.TryParse(GetString(key), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var value)) 
                value = 0.0;
            return value;
		}

		public bool HasAudio => GetBool("info.hasaudio");
		public bool HasVideo => GetBool("info.hasvideo");
		/// <summary>
		/// The stored value is taken as seconds: "90.5" becomes 00:01:30.5, and a missing key gives
		/// TimeSpan.Zero.
		/// </summary>
		public TimeSpan Duration => GetTimeSpan(GetDouble("info.duration"));
		public double Bitrate => GetDouble("info.bitrate");
		private TimeSpan GetTimeSpan(double seconds) => TimeSpan.FromSeconds(seconds);

        /// <summary>
        /// Once created, the view is kept, so every FileInfo read returns the same object built
        /// from the constructor's filename.
        /// </summary>
        private UniViewerSessionMediaFileInfo _fileinfo;
        public IEvtevoUniViewerMediaFileInfo FileInfo =>  
            _fileinfo ?? (_fileinfo = new UniViewerSessionMediaFileInfo(Filename));

        /// <summary>
        /// The audio and video views are cached the same way and receive this instance, so they
        /// read from this dictionary.
        /// </summary>
        private UniViewerSessionMediaAudioInfo _audioinfo;
        public IEvtevoUniViewerMediaAudioInfo AudioInfo =>
            _audioinfo ?? (_audioinfo = new UniViewerSessionMediaAudioInfo(this));
        
        private UniViewerSessionMediaVideoInfo _videoinfo;
        public IEvtevoUniViewerMediaVideoInfo VideoInfo =>
            _videoinfo ?? (_videoinfo = new UniViewerSessionMediaVideoInfo(this));

		public override string ToString()
		{
			return "Media Info:\n" +
				$"\tHas Audio: {HasAudio}\n" +
				$"\tHas Video: {HasVideo}\n" +
				$"\tDuration:  {Duration}\n" +
				$"\tBitrate:   {Bitrate}\n\n" +
				$"{FileInfo}\n\n" +
				$"{AudioInfo}\n\n" +
				$"{VideoInfo}\n";
		}
	}

	internal class UniViewerSessionMediaFileInfo : IEvtevoUniViewerMediaFileInfo
	{
		private string InternalFilename { get; }
        /// <summary>
        /// Filename and Path are split from the path string, and Size reads Length from this
        /// System.IO.FileInfo, which keeps attributes after its first read. The two time properties
        /// query the file system on each read through System.IO.File.
        /// </summary>
        private System.IO.FileInfo FileInfo { get; }

		public UniViewerSessionMediaFileInfo(string filename)
		{
			InternalFilename = filename;
            FileInfo = new System.IO.FileInfo(filename);
		}

		public string Filename => FileInfo.Name;
		public string Path => FileInfo.DirectoryName;
		public System.DateTime TimeCreated => System.IO.File.GetCreationTime(InternalFilename);
		public System.DateTime TimeModified => System.IO.File.GetLastWriteTime(InternalFilename);
        public long Size => FileInfo.Length;

		public override string ToString()
		{
			return "File Info:\n" +
				$"\tFilename:      {Filename}\n" + 
                $"\tPath:          {Path}\n" + 
                $"\tTime Created:  {TimeCreated}\n" +
				$"\tTime Modified: {TimeModified}\n" +
				$"\tSize:          {Size}\n";
		}
	}

	internal class UniViewerSessionMediaAudioInfo : IEvtevoUniViewerMediaAudioInfo
	{
        private UniViewerSessionMediaInfo Info { get; }
        public UniViewerSessionMediaAudioInfo(UniViewerSessionMediaInfo info){Info = info;}
        public int ChannelCount => Info.GetInt("audio.channelcount");
		public int SamplesPerSecond => Info.GetInt("audio.samplerate");
		public double Bitrate => Info.GetDouble("audio.bitrate");

		public override string ToString()
		{
			return "Audio Info:\n" +
				$"\tChannel count:  {ChannelCount}\n" +
				$"\tSamples/second: {SamplesPerSecond}\n" +
				$"\tBitrate:        {Bitrate}\n";
		}
	}

	internal class UniViewerSessionMediaVideoInfo : IEvtevoUniViewerMediaVideoInfo
	{
        private UniViewerSessionMediaInfo Info { get; }
        public UniViewerSessionMediaVideoInfo(UniViewerSessionMediaInfo info){Info = info;}
        public (int width, int height) Dimensions => 
			(Info.GetInt("video.width"), Info.GetInt("video.height"));

		public (int width, int height) AspectRatio => GetAspectRatio();
		/// <summary>
		/// Expects "W:H" text. "16:9" gives (16, 9), "16:9:1" or text without a colon gives (0, 0),
		/// and "x:9" gives (0, 9) because each side falls back to 0 on its own. The (W, H) tuple
		/// converts to the public (width, height) by position.
		/// </summary>
		private (int W, int H) GetAspectRatio()
		{
			string str = Info.GetString("video.aspectratio");
            if (str == null) return (0, 0);
			var arr = str.Split(':');
            if (arr == null || arr.Length != 2) return (0,0);
			if (!int.TryParse(arr[0], out int w)) w = 0;
            if (!int.TryParse(arr[1], out int h)) h = 0;
			return (w, h);
		}

		public double Bitrate => Info.GetDouble("video.bitrate");
		public double Framerate => Info.GetDouble("video.framerate");

		public override string ToString()
		{
			return "Video Info:\n" +
				$"\tDimensions:   {Dimensions.width}x{Dimensions.height}\n" +
				$"\tAspect ratio: {AspectRatio.width}x{AspectRatio.height}\n" +
				$"\tBitrate:      {Bitrate}\n" +
				$"\tFrame rate:   {Framerate}\n";
		}
	}

}
