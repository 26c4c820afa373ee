/*
 * Holds the File tab's file list and the metadata of the file being shown, and ties list selection
 * to playback. The panel view model fills Files and either Medias or the single fields; the Medias
 * setter and SelectMediaFile copy a media's file, video and audio info into bound properties, and
 * each setter raises a change notification. Picking a row switches media and plays it from the
 * start or, in a single-file session, restarts playback. A handler added on view attach moves the
 * row highlight to whatever media the playback service reports, and _playTask stops a play request
 * from starting while another runs.
 */
using Caliburn.Micro;
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Utilities;
using EVTEVO.UniViewer.UI.Core;
using EVTEVO.UniViewer.UI.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace EVTEVO.UniViewer.UI.PropertiesPanel
{
    public class FileTabViewModel : Screen
    {
        private readonly PlaybackService _playbackService;
        private readonly UniViewerState _state;

        /// <summary>
        /// Rows for the file list; their IsSelected flags are kept in step with the media that
        /// playback reports as current.
        /// </summary>
        private ObservableCollection<FileDisplayModel> _files;
        
        /// <summary>
        /// Session media that NavigateToFile and SelectMediaFile search by file name; assigning it
        /// also fills every metadata field from the first entry.
        /// </summary>
        private List<IEvtevoUniViewerSessionMedia> _medias;
        private string _fileName;
        private string _folderPath;
        private string _fileType;
        private string _size;
        private string _totalDuration;
        private string _title;
        private string _length;
        private DateTime _dateCreated;
        private DateTime _dateModified;
        private int _frameHeight;
        private int _frameWidth;
        private double _videoBitRate;
        private double _frameRate;
        private double _audioBitRate;

        /// <summary>
        /// Last play or restart task; a new one starts only when this is null or completed, and the
        /// MediaChanged handler resets it to null.
        /// </summary>
        private Task _playTask = null;

        protected override void OnViewAttached(object view, object context)
        {
            // Runs on every media change, so the highlighted row follows playback whether the
            // change came from this tab or elsewhere.
            _playbackService.MediaChanged += (sender, e) =>
            {
                foreach (FileDisplayModel model in Files)
                {
                    // The event carries a full path while rows hold a bare name, so the path is
                    // stripped before comparing; for example "C:\Videos\clip.mp4" is compared as
                    // "clip.mp4".
                    if (model.Filename == System.IO.Path.GetFileName(e.Media.Filename))
                    {
                        model.IsSelected = true;
                        // Raised only for a matching row so the view refreshes its bindings on the
                        // list after selection moves.
                        NotifyOfPropertyChange("Files");
                    }
                    else
                    {
                        model.IsSelected = false;
                    }
                }

                // Clearing the task here lets the next NavigateToFile or SelectSingleFile start a
                // request as soon as the media has switched.
                _playTask = null;
            };

            base.OnViewAttached(view, context);
        }

        public FileTabViewModel(PlaybackService playbackService, UniViewerState state)
        {
            _playbackService = playbackService;
            _state = state;
        }

        public ObservableCollection<FileDisplayModel> Files
        {
            get { return _files; }
            set
            {
                _files = value;
                NotifyOfPropertyChange(() => Files);
            }
        }

        public List<IEvtevoUniViewerSessionMedia> Medias
        {
            get { return _medias; }
            set
            {
                _medias = value;
                // Every field below comes from the first media, so an empty list throws on this
                // index before any field is set.
                FileName = _medias[0].Info.FileInfo.Filename;
                FolderPath = _medias[0].Info.FileInfo.Path;
                // The type is the last three characters upper-cased, for example "clip.mp4" gives
                // "MP4"; a name shorter than three characters makes Substring throw.
                FileType = _medias[0].Info.FileInfo.Filename.Substring(_medias[0].Info.FileInfo.Filename.Length - 3, 3).ToUpper();
                // Bytes are divided by 1024 twice to get megabytes: 1,572,864 bytes gives 1536
                // then 1.5.
                decimal sizeKb = Convert.ToDecimal(Convert.ToDecimal(_medias[0].Info.FileInfo.Size / 1024) / 1024);

                // At 1000 MB or more the size is shown in gigabytes with no space, for example
                // 2048 MB gives "2.05GB"; below that, 1.5 gives "1.5 MB".
                if ((sizeKb / 1000) >= 1)
                {
                    Size = Math.Round(sizeKb / 1000, 2) + "GB";
                }
                else
                {
                    Size = Math.Round(sizeKb, 2) + " MB";
                }

                DateCreated = _medias[0].Info.FileInfo.TimeCreated;
                DateModified = _medias[0].Info.FileInfo.TimeModified;
                VideoBitRate = _medias[0].Info.VideoInfo.Bitrate;
                FrameRate = _medias[0].Info.VideoInfo.Framerate;
                AudioBitRate = _medias[0].Info.AudioInfo.Bitrate;
                FrameHeight = _medias[0].Info.VideoInfo.Dimensions.Item2;
                FrameWidth = _medias[0].Info.VideoInfo.Dimensions.Item1;
                // Title and total duration describe the whole session from shared state, not the
                // first media, and SelectMediaFile leaves them alone.
                Title = _state.Session.SessionTitle;
                // The null-conditional keeps a missing session duration from throwing; the result
                // is then "()".
                TotalDuration = "(" + _state.Session.Duration?.TimeSpanConverter() + ")";
                Length = _medias[0].Info.Duration.TimeSpanConverter();

                NotifyOfPropertyChange(() => Medias);
            }
        }

        public string TotalDuration
        {
            get { return _totalDuration; }
            set { _totalDuration = value; NotifyOfPropertyChange(() => TotalDuration); }
        }
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; NotifyOfPropertyChange(() => FileName); }
        }
        public string FolderPath
        {
            get { return _folderPath; }
            set
            {
                _folderPath = value;
                // Everything from the last backslash on is dropped, so "C:\Videos\clip.mp4" is
                // stored as "C:\Videos"; a value with no backslash gives -1 here and Substring
                // throws.
                int lastIndex = _folderPath.LastIndexOf('\\');
                _folderPath = _folderPath.Substring(0, lastIndex);
                NotifyOfPropertyChange(() => FolderPath);
            }
        }
        public string FileType
        {
            get { return _fileType; }
            set { _fileType = value; NotifyOfPropertyChange(() => FileType); }
        }
        public string Size
        {
            get { return _size; }
            set { _size = value; NotifyOfPropertyChange(() => Size);  }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; NotifyOfPropertyChange(() => Title); }
        }
        public DateTime DateCreated
        {
            get { return _dateCreated; }
            set { _dateCreated = value; NotifyOfPropertyChange(() => DateCreated); }
        }
        public DateTime DateModified
        {
            get { return _dateModified; }
            set { _dateModified = value; NotifyOfPropertyChange(() => DateModified); }
        }
        public string Length
        {
            get { return _length; }
            set { _length = value; NotifyOfPropertyChange(() => Length); }
        }
        public int FrameHeight
        {
            get { return _frameHeight; }
            set { _frameHeight = value; NotifyOfPropertyChange(() => FrameHeight); }
        }
        public int FrameWidth
        {
            get { return _frameWidth; }
            set { _frameWidth = value; NotifyOfPropertyChange(() => FrameWidth); }
        }
        public double VideoBitRate
        {
            get { return _videoBitRate; }
            set { _videoBitRate = value; NotifyOfPropertyChange(() => VideoBitRate); }
        }
        public double FrameRate
        {
            get { return _frameRate; }
            set { _frameRate = value; NotifyOfPropertyChange(() => FrameRate); }
        }
        public double AudioBitRate
        {
            get { return _audioBitRate; }
            set { _audioBitRate = value; NotifyOfPropertyChange(() => AudioBitRate); }
        }

        public void NavigateToFile(FileDisplayModel file)
        {
            // Media is matched by exact file name; when no media matches, nothing is played.
            IEvtevoUniViewerSessionMedia media = Medias.FirstOrDefault(m => m.Info.FileInfo.Filename == file.Filename);

            if (media != null)
            {
                // Blocks a second PlayFromBeginning while the previous request is still running.
                if (_playTask == null || _playTask.IsCompleted == true)
                {
                    _playTask = media.PlayFromBeginning();
                }
            }
        }

        /// <summary>
        /// Multi-media sessions switch to the chosen media; a single-file session has only one
        /// media, so selecting it restarts playback instead.
        /// </summary>
        public void SelectFile(FileDisplayModel file)
        {
            //Explicit validation to ensure medias are only swapped between medias
            if (_state.Session.SessionType != SessionType.SingleFile)
            {
                SelectMediaFile(file);
            }
            else
            {
                SelectSingleFile(file);
            }
        }

        private void SelectMediaFile(FileDisplayModel file)
        {
            // The metadata is refreshed before navigation, so the fields show the chosen file even
            // while playback is blocked by a running task; a name with no matching media makes the
            // next line throw.
            var media = Medias.FirstOrDefault(m => m.Info.FileInfo.Filename == file.Filename);

            FileName = media.Info.FileInfo.Filename;
            FolderPath = media.Info.FileInfo.Path;
            FileType = media.Info.FileInfo.Filename.Substring(media.Info.FileInfo.Filename.Length - 3, 3).ToUpper();
            decimal sizeKb = Convert.ToDecimal(Convert.ToDecimal(media.Info.FileInfo.Size / 1024) / 1024);

            if ((sizeKb / 1000) >= 1)
            {
                Size = Math.Round(sizeKb / 1000, 2) + "GB";
            }
            else
            {
                Size = Math.Round(sizeKb, 2) + " MB";
            }

            DateCreated = media.Info.FileInfo.TimeCreated;
            DateModified = media.Info.FileInfo.TimeModified;
            VideoBitRate = media.Info.VideoInfo.Bitrate;
            FrameRate = media.Info.VideoInfo.Framerate;
            AudioBitRate = media.Info.AudioInfo.Bitrate;
            FrameHeight = media.Info.VideoInfo.Dimensions.Item2;
            FrameWidth = media.Info.VideoInfo.Dimensions.Item1;
            Length = media.Info.Duration.TimeSpanConverter();

            // Playback starts after the fields are set; the MediaChanged handler then moves the
            // row highlight.
            NavigateToFile(file);
        }

        private void SelectSingleFile(FileDisplayModel file)
        {
            // Uses the same gate as NavigateToFile so that repeated selections do not stack
            // restarts.
            if (_playTask == null || _playTask.IsCompleted == true)
            {
                _playTask = _playbackService.RestartMedia();
                // Notifies under the method's name rather than a property's name, so only
                // listeners watching that exact name react.
                NotifyOfPropertyChange("SelectSingleFile");
            }
        }
    }
}
