/*
 * Wraps one media-info object for display in a file list. Every display property reads straight
 * through to the wrapped object on each get, so no value is cached here and only the selection
 * flag is stored. Only IsSelected raises change notifications, and only when its value actually
 * changes.
 */
using System;
using Caliburn.Micro;

namespace EVTEVO.UniViewer.UI.Models
{
    public class FileDisplayModel : PropertyChangedBase
    {
        public FileDisplayModel(IEvtevoUniViewerMediaInfo media)
        {
            _media = media;
        }

        #region backing fields
        readonly IEvtevoUniViewerMediaInfo _media;
        bool _isSelected;
        #endregion backing fields

        #region Display properties

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value==_isSelected)
                    return;
                _isSelected = value;
                NotifyOfPropertyChange(nameof(IsSelected));
            }
        }

        public string Filename => _media.FileInfo.Filename;
        public string Path => _media.FileInfo.Path;
        public long Size => _media.FileInfo.Size;
        public DateTime DateCreated => _media.FileInfo.TimeCreated;
        public DateTime DateModified => _media.FileInfo.TimeModified;

        /// <summary>
        /// Picks the shortest format that still shows the largest nonzero unit, recomputed on every
        /// read. For example, 1 day 2 h 3 min 4 s gives "01:02:03:04", 2 h 5 min gives "02:05:00",
        /// and 4 min 7 s gives "04:07". Under an hour, the hours part is dropped.
        /// </summary>
        public string Duration
        {
            get
            {
                if (_media.Duration.Days > 0)
                {
                    return _media.Duration.ToString(@"dd\:hh\:mm\:ss");
                }

                if(_media.Duration.Hours > 0)
                {
                    return _media.Duration.ToString(@"hh\:mm\:ss");
                }

                return _media.Duration.ToString(@"mm\:ss");
            }
        }
        
        public double FrameRate => _media.VideoInfo.Framerate;

        public double VideoBitRate => _media.VideoInfo.Bitrate;

        public double AudioBitRate => _media.AudioInfo.Bitrate;

        #endregion Display properties
    }
}
