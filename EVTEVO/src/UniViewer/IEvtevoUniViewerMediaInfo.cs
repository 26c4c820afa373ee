using System;

namespace EVTEVO.UniViewer
{
    /// <summary>
    /// UniViewer media info.
    /// </summary>
    public interface IEvtevoUniViewerMediaInfo
    {
        /// <summary>
        /// Gets a value indicating whether this <see cref="IEvtevoUniViewerMediaInfo"/> has audio.
        /// </summary>
        /// <value><c>true</c> if has audio; otherwise, <c>false</c>.</value>
        bool HasAudio { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="IEvtevoUniViewerMediaInfo"/> has video.
        /// </summary>
        /// <value><c>true</c> if has video; otherwise, <c>false</c>.</value>
        bool HasVideo { get; }

        /// <summary>
        /// Gets the duration.
        /// </summary>
        /// <value>The duration.</value>
        TimeSpan Duration { get; }

        /// <summary>
        /// Gets the bitrate.
        /// </summary>
        /// <value>The bitrate.</value>
        double Bitrate { get; }

        /// <summary>
        /// File details for the media: name, path, times and size.
        /// </summary>
        IEvtevoUniViewerMediaFileInfo FileInfo { get; }
        /// <summary>
        /// Audio stream details: channel count, sample rate and bitrate. Use together with
        /// HasAudio.
        /// </summary>
        IEvtevoUniViewerMediaAudioInfo AudioInfo { get; }
        /// <summary>
        /// Video stream details: dimensions, aspect ratio, bitrate and frame rate. Use together
        /// with HasVideo.
        /// </summary>
        IEvtevoUniViewerMediaVideoInfo VideoInfo { get; }
    }
}
