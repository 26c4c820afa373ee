/*
 * Parent view model of the properties panel, which fills the File, Session and Exhibits tab view
 * models from aggregator events. A session event loads every media into the File tab, hands
 * session properties to the Session tab and, for JVL sessions, builds the exhibit file list. A
 * single-file event writes one file's metadata straight into the File tab and clears the other
 * tabs. Ready flags and the last file model are kept so the view can replay the latest data after
 * it loads. Three selection flags keep at most one tab selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Caliburn.Micro;
using EVTEVO.WpfControls;

using EVTEVO.UniViewer.UI.Core.Events;
using EVTEVO.UniViewer.UI.Models;
using Microsoft.Extensions.Logging;
using EVTEVO.UniViewer.Core;
using System.Threading.Tasks;
using System.Linq;
using EVTEVO.UniViewer.Core.Utilities;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Entities.JVL;
using EVTEVO.UniViewer.UI.Core;
using System.IO;

namespace EVTEVO.UniViewer.UI.PropertiesPanel
{
    public class PropertiesPanelViewModel : Screen, IHandleWithTask<SessionDataReady>, IHandle<FileDataReady>
    {
        private readonly ILogger _logger;
        
        private readonly PlaybackService _playbackService;
        private readonly IEventAggregator _eventAggregator;
        private readonly UniViewerState _state;

        public PropertiesPanelViewModel(ILogger<PropertiesPanelViewModel> logger, IEventAggregator eventAggregator,
                FileTabViewModel fileTabVM, PlaybackService playbackService, SessionTabViewModel sessionTabViewModel, ExhibitsViewModel exhibitsViewModel, UniViewerState state)
        {
            _logger = logger;
            _logger.LogDebug("<PropPanel VM>");

            _eventAggregator = eventAggregator;
            // Subscribing here makes this instance receive SessionDataReady and FileDataReady as
            // soon as it is built.
            _eventAggregator.Subscribe(this);

            _playbackService = playbackService;

            _state = state;

            SessionTabVM = sessionTabViewModel;
            FileTabVM = fileTabVM;
            ExhibitsTabVM = exhibitsViewModel;

            // The File tab starts selected.
            IsFileTabSelected = true;
            IsSessionTabSelected = false;
        }
        #region Properties

        public FileTabViewModel FileTabVM { get; set; }
        public SessionTabViewModel SessionTabVM { get; set; }
        public ExhibitsViewModel ExhibitsTabVM { get; set; }
        /// <summary>
        /// Set only by the Handle methods, and each clears the other, so SetTabProperties replays
        /// one data kind.
        /// </summary>
        public bool IsSessionDataReady { get; set; }
        public bool IsFileDataReady { get; set; }
        /// <summary>
        /// Latest single-file data, kept for replay by SetTabProperties.
        /// </summary>
        public SingleFileDataModel SingleFileDataModel { get; set; }
        public bool IsSessionFile { get; set; }
        /// <summary>
        /// True only for JVL sessions; it decides whether the Exhibits tab is in keyboard tab
        /// order.
        /// </summary>
        public bool IsJvlFile { get; set; }

        private bool _isSessionTabSelected;
        private bool _isFileTabSelected;
        private bool _isExhibitsTabSelected;

        public bool IsExhibitsTabSelected
        {
            get => _isExhibitsTabSelected;
            set
            {
                // Setting a flag true clears the other two backing fields directly, without
                // notifications for them; setting it false leaves the others unchanged.
                _isExhibitsTabSelected = value;
                if (_isExhibitsTabSelected)
                {
                    _isFileTabSelected = false;
                    _isSessionTabSelected = false;
                }
                NotifyOfPropertyChange(() => IsExhibitsTabSelected);
            }
        }
        public bool IsFileTabSelected
        {
            get => _isFileTabSelected;
            set
            {
                _isFileTabSelected = value;
                if (_isFileTabSelected)
                {
                    _isSessionTabSelected = false;
                    _isExhibitsTabSelected = false;
                }
                NotifyOfPropertyChange(() => IsFileTabSelected);
            }
        }
        public bool IsSessionTabSelected
        {
            get => _isSessionTabSelected;
            set
            {
                _isSessionTabSelected = value;
                if (_isSessionTabSelected)
                {
                    _isFileTabSelected = false;
                    _isExhibitsTabSelected = false;
                }
                NotifyOfPropertyChange(() => IsSessionTabSelected);
            }
        }

        #endregion


        #region Caliburn Micro LifeCycle Hooks
        protected override void OnInitialize()
        {
        }

        protected override void OnActivate()
        {
        }

        protected override void OnDeactivate(bool close)
        {
        }
        #endregion

        /// <summary>
        /// Moves the selection one tab on: File to Session, Session to Exhibits for JVL or back to
        /// File otherwise, and Exhibits (or nothing selected) to File.
        /// </summary>
        public void TabItemPreviewKeyDown()
        {
            if (_isFileTabSelected)
            {
                IsSessionTabSelected = true;
            }
            else if (_isSessionTabSelected)
            {
                if (IsJvlFile)
                {
                    IsExhibitsTabSelected = true;
                }
                else
                {
                    IsFileTabSelected = true;
                }
            }
            else
            {
                IsFileTabSelected = true;
            }
        }

        /// <summary>
        /// Replays data that arrived before the view loaded; the handlers below set the ready flag
        /// of the latest data.
        /// </summary>
        public async Task SetTabProperties()
        {
            // At most one branch runs after the Handle methods, since each sets its own flag and
            // clears the other.
            if (IsSessionDataReady)
            {
                await SessionDataReady();
            }

            if (IsFileDataReady)
            {
                FileDataReady(SingleFileDataModel);
            }
        }

        public async Task SessionDataReady()
        {
            // The file list is built from the session's media info before the Medias setter fills
            // the metadata fields.
            var mediaInfos = await _playbackService.GetSessionMediaInfo();

            FileTabVM.Files = new ObservableCollection<FileDisplayModel>(mediaInfos.Select(m => new FileDisplayModel(m)));

            // The first row is highlighted only when the session has more than one file; with a
            // single file, no row is highlighted here.
            if (FileTabVM.Files.Count > 1)
            {
                FileTabVM.Files[0].IsSelected = true;
            }

            // The Medias setter fills the File tab from the first media, so the fields match the
            // first row.
            FileTabVM.Medias = await _playbackService.GetMedia();

            IsSessionFile = true;
            NotifyOfPropertyChange(() => IsSessionFile);

            #region Set Session Tab Properties
            SessionTabVM.UserSessionProperties = _state.SessionProperties;
            #endregion

            #region ExhibitsTab
            if (_state.Session.SessionType == SessionType.JVL)
            {
                IsJvlFile = true;

                // A clone of the stored session is read, so listing exhibits does not touch the
                // session object itself.
                JvlPublishSession JVLSession = _state.Session.GetSession<JvlPublishSession>().OriginalEntity.Clone();

                string sessionName = Path.GetFileNameWithoutExtension(_state.CurrentFilePath);

                // Any file beside the opened one with "_Report" in its path is added as an extra
                // exhibit; only the first match is used.
                string[] checkForReport = Directory.GetFiles(Path.GetDirectoryName(_state.CurrentFilePath));

                var additionalFiles = JVLSession.Exhibits.Select(e => e.FileName).ToList();

                if (checkForReport.Any(df => df.Contains("_Report")))
                {
                    additionalFiles.Add(Path.GetFileName(checkForReport.First(f => f.Contains("_Report"))));
                }

                else
                {
                    // With no report beside the file, the ExtraFiles folder is checked inside a
                    // folder named after the session file; for example "C:\Cases\A.jvl" gives
                    // "C:\Cases\A\ExtraFiles".
                    string extFilesPath = System.IO.Path.Combine(Path.GetDirectoryName(_state.CurrentFilePath), sessionName, "ExtraFiles");
                    if(Directory.Exists(extFilesPath))
                    {
                        var externalFiles = Directory.GetFiles(extFilesPath);
                        var report = externalFiles.FirstOrDefault(f => f.Contains("_Report"));
                        if (report != null)
                        {
                            additionalFiles.Add(Path.GetFileName(report));
                        }
                    }
                }

                ExhibitsTabVM.AdditionalFiles = additionalFiles;
            }
            else
            {
                IsJvlFile = false;

                ExhibitsTabVM.AdditionalFiles = new List<string>();

                // Non-JVL sessions have no exhibits, so selection moves from the Exhibits tab to
                // the File tab.
                if (IsExhibitsTabSelected == true)
                {
                    IsExhibitsTabSelected = false;
                    IsFileTabSelected = true;
                }
            }
            #endregion

            NotifyOfPropertyChange(() => IsJvlFile);
        }

        public void FileDataReady(SingleFileDataModel message)
        {
            // A single file never has exhibits or session properties, so those tabs are cleared
            // first.
            IsJvlFile = false;
            NotifyOfPropertyChange(() => IsJvlFile);
            ExhibitsTabVM.AdditionalFiles = new List<string>();

            // The file list is replaced with one selected row for the loaded file.
            FileTabVM.Files = new ObservableCollection<FileDisplayModel>() { new FileDisplayModel(message.MediaInfo) };
            FileTabVM.Files[0].IsSelected = true;
            FileTabVM.FileName = message.MediaInfo.FileInfo.Filename;

            FileTabVM.FrameHeight = message.MediaInfo.VideoInfo.Dimensions.Item2;
            FileTabVM.FrameWidth = message.MediaInfo.VideoInfo.Dimensions.Item1;
            FileTabVM.FrameRate = message.MediaInfo.VideoInfo.Framerate;
            // The FolderPath setter drops the part after the last backslash of this value.
            FileTabVM.FolderPath = message.MediaInfo.FileInfo.Path;
            FileTabVM.FileType = message.MediaInfo.FileInfo.Filename.Substring(message.MediaInfo.FileInfo.Filename.Length - 3, 3).ToUpper();
            // The same megabyte and gigabyte rule as FileTabViewModel is used here: 1,572,864
            // bytes shows as "1.5 MB".
            decimal sizeKb = Convert.ToDecimal(Convert.ToDecimal(message.MediaInfo.FileInfo.Size / 1024) / 1024);

            if ((sizeKb / 1000) >= 1)
            {
                FileTabVM.Size = Math.Round(sizeKb / 1000, 2) + "GB";
            }
            else
            {
                FileTabVM.Size = Math.Round(sizeKb, 2) + " MB";
            }

            FileTabVM.DateCreated = message.MediaInfo.FileInfo.TimeCreated;
            FileTabVM.DateModified = message.MediaInfo.FileInfo.TimeModified;
            FileTabVM.VideoBitRate = message.MediaInfo.VideoInfo.Bitrate;
            FileTabVM.AudioBitRate = message.MediaInfo.AudioInfo.Bitrate;
            // Without a session, the title is the file name and there is no total duration.
            FileTabVM.Title = message.MediaInfo.FileInfo.Filename;
            FileTabVM.TotalDuration = null;
            FileTabVM.Length = message.MediaInfo.Duration.TimeSpanConverter();

            IsSessionFile = false;
            NotifyOfPropertyChange(() => IsSessionFile);

            SessionTabVM.UserSessionProperties = null;

            IsFileTabSelected = true;
        }

        public async Task Handle(SessionDataReady message)
        {
            // Recording which data came last lets SetTabProperties replay it if the view loads
            // later.
            IsSessionDataReady = true;
            IsFileDataReady = false;
            await SessionDataReady();
        }

        public void Handle(FileDataReady message)
        {
            IsFileDataReady = true;
            IsSessionDataReady = false;
            // The model is kept so FileDataReady can run again from SetTabProperties.
            SingleFileDataModel = message.Model;
            FileDataReady(message.Model);
        }
    }
}
