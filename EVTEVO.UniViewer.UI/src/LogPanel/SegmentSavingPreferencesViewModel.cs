/*
 * Saves the marked-in to marked-out span of the open session as a new segment, with either the
 * whole log, only the segment's part of it, or no log. The three public save actions all go
 * through SaveLogAsync, which asks for a target file and then calls PerformMarkInMarkOut. That
 * method creates a folder named after the chosen file and has the playback service cut the media
 * into it. For a Notewise 3 session it then rewrites a clone of the session (audio blocks, media
 * timings, events) and writes it beside that folder; for a JVL session it has the JVL utility cut
 * the log. SaveSingleFile cuts media straight to a given path instead. Marker times come from the
 * shared UniViewerState, and IsBusy drives both the Title and the wait cursor while a save runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using EVTEVO.Flex.Core.Config;
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.Core.Configuration;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Entities.JVL;
using EVTEVO.UniViewer.Core.Utilities.JVL;
using EVTEVO.UniViewer.UI.Controls;
using EVTEVO.UniViewer.UI.Core;
using Microsoft.Extensions.Logging;

namespace EVTEVO.UniViewer.UI.LogPanel
{
    public class SegmentSavingPreferencesViewModel : Screen
    {
        /// <summary>
        /// Which part of the log goes with the saved media; it is passed unchanged from
        /// SaveLogAsync into PerformMarkInMarkOut.
        /// </summary>
        enum SaveLogType
        {
            EntireLog,
            SegmentedLog,
            NoLog
        }

        private readonly PlaybackService _playbackService;
        private readonly DialogManager _dialogManager;
        private readonly JVLUtility _jvlUtility;
        private readonly ILogger<SegmentSavingPreferencesViewModel> _logger;
        private readonly UniViewerState _state;
        private readonly UserSettings _userSettings;
        private readonly IConfigProvider<UserSettings> _configProvider;

        /// <summary>
        /// Extension of the session's first media file, set in OnInitialize and read only when
        /// building the filter for a NoLog save.
        /// </summary>
        private string _fileExtension;
        private bool _isBusy = false;

        public SegmentSavingPreferencesViewModel(PlaybackService playbackService,
            DialogManager dialogManager,
            JVLUtility jvlUtility,
            ILogger<SegmentSavingPreferencesViewModel> logger,
            UniViewerState state,
            IConfigProvider<UserSettings> configProvider)
        {
            _playbackService = playbackService;
            _dialogManager = dialogManager;
            _jvlUtility = jvlUtility;
            _logger = logger;
            _state = state;
            _configProvider = configProvider;
            // Settings are read once here; LastSavedSegmentDirectory only seeds the save dialog's
            // starting folder and is not written back by this class.
            _userSettings = _configProvider.GetConfig();
        }

        protected override async void OnInitialize()
        {
            // For single files the media extension is never set, so a NoLog save builds its
            // filter without an extension.
            if (_state.Session.SessionType != SessionType.SingleFile)
            {
                var fileName = (await _playbackService.GetSessionMediaInfo()).FirstOrDefault();
                // Path and file name are joined with a backslash before the extension is taken.
                _fileExtension = new FileInfo(fileName.FileInfo.Path + "\\" + fileName.FileInfo.Filename).Extension;
            }
        }

        /// <summary>
        /// The setter raises a change for Title as well, because Title is derived from this flag.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }

            set
            {
                _isBusy = value;
                NotifyOfPropertyChange(nameof(IsBusy));
                NotifyOfPropertyChange(nameof(Title));
            }
        }

        public string Title => !IsBusy ? "Choose Your Log Preferences" : "Saving Segment";

        public Task SaveEntireLog()
        {
            return SaveLogAsync(SaveLogType.EntireLog);
        }

        public Task SaveSegmentedLog()
        {
            return SaveLogAsync(SaveLogType.SegmentedLog);
        }

        public Task SaveNoLog()
        {
            return SaveLogAsync(SaveLogType.NoLog);
        }

        /// <summary>
        /// Builds the save dialog's filter, starting folder and suggested name, then runs the cut
        /// while showing a busy state.
        /// </summary>
        private async Task SaveLogAsync(SaveLogType logPreference)
        {
            var currentFile = new FileInfo(_state.CurrentFilePath);
            // A NoLog save offers the session media's extension in the filter, while the other
            // choices offer the extension of the currently open file.
            var fileExtension = logPreference == SaveLogType.NoLog ? _fileExtension : currentFile.Extension;
            var saveFilter = "Session Files | *" + fileExtension;
            var initialDirectory = string.IsNullOrEmpty(_userSettings.LastSavedSegmentDirectory) ? currentFile.DirectoryName : _userSettings.LastSavedSegmentDirectory;
            // Counts subfolders whose full path contains the open file's name without its
            // extension. For example, "run.ntwslog" with subfolders "run" and "run (2)" gives 2,
            // so the suggested name becomes "run (3)".
            var foldersMatchingCount = Directory.GetDirectories(initialDirectory).Count(folder =>
            {
                return folder.Contains(currentFile.Name.Replace(currentFile.Extension, string.Empty));
            });
            var defaultFileName = foldersMatchingCount == 0
                            ? currentFile.Name.Replace(currentFile.Extension, string.Empty)
                            : $"{currentFile.Name.Replace(currentFile.Extension, string.Empty)} ({foldersMatchingCount + 1})";

            var filePath = _dialogManager.ShowSaveFileDialog(defaultFileName, saveFilter, initialDirectory, false);

            // A null or empty path means the dialog was dismissed, so nothing is cut.
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            try
            {
                // On success the cursor and busy flag are reset before closing, so the message box
                // appears after the screen closes. The finally block repeats the reset so a
                // failure also restores the cursor.
                IsBusy = true;
                Mouse.OverrideCursor = Cursors.Wait;

                await PerformMarkInMarkOut(filePath, logPreference);

                Mouse.OverrideCursor = Cursors.Arrow;
                IsBusy = false;

                TryClose();

                _dialogManager.ShowMessageBox("Saved Successfully!", options: MessageBoxOptions.Ok);
            }
            catch (Exception ex)
            {
                _dialogManager.ShowMessageBox("Error! Not successfully saved", options: MessageBoxOptions.Ok);
                _logger.LogError(ex,"Error saving log");
            }
            finally
            {
                Mouse.OverrideCursor = Cursors.Arrow;
                IsBusy = false;
                TryClose();
            }
        }

        /// <summary>
        /// Uses no dialog: the caller supplies the path, its extension is stripped, and the plain
        /// MarkInMarker/MarkOutMarker values are used rather than the WithPauses ones.
        /// </summary>
        public async Task SaveSingleFile(string singleFilePath)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                IsBusy = true;

                await _playbackService.MarkInMarkOutMedia(
                    Path.ChangeExtension(singleFilePath, null), _state.MarkInMarker, _state.MarkOutMarker);

                _dialogManager.ShowMessageBox("Saved Successfully!", options: MessageBoxOptions.Ok);
            }
            catch (Exception ex)
            {
                _dialogManager.ShowMessageBox("Error! Not successfully saved", options: MessageBoxOptions.Ok);
                _logger.LogError(ex.ToString());
            }
            finally
            {
                Mouse.OverrideCursor = Cursors.Arrow;
                IsBusy = false;
                TryClose();
            }
        }

        public void Cancel()
        {
            TryClose();
        }

        /// <summary>
        /// The media folder takes the chosen file's name without extension, inside the chosen
        /// directory. For example, "C:\out\seg.ntwslog" gives the folder "C:\out/seg", and the
        /// Notewise log later becomes "C:\out/seg.ntwslog".
        /// </summary>
        private async Task PerformMarkInMarkOut(string filePath, SaveLogType logPreference)
        {
            var fileInfo = new FileInfo(filePath);
            var fileName = Path.GetFileNameWithoutExtension(fileInfo.Name);
            var directory = fileInfo.Directory.FullName;
            var mediaDirPath = directory + "/" + fileName;

            Directory.CreateDirectory(mediaDirPath);

            var newFilesSaved = await _playbackService.MarkInMarkOutSession(mediaDirPath, _state.MarkInMarkerWithPauses, _state.MarkOutMarkerWithPauses);

            // An empty result is turned into an exception so that SaveLogAsync reports the save as
            // failed.
            if (!newFilesSaved.Any())
            {
                throw new Exception("Failed to save during a segmented mark in mark out of a session.");
            }

            // Session types other than Notewise3 and JVL match no case here, so only the media is
            // saved for them.
            switch (_state.Session.SessionType)
            {
                /*** Publish Notewise 3.0 ***/
                case SessionType.Notewise3:
                    // The session is cloned so that trimming audio blocks, media and events does
                    // not change the loaded session.
                    var notewiseSession = _state.Session.GetSession<Notewise3PublishSession>().OriginalEntity.Clone();

                    //Publish Notewise Audio Blocks
                    SegmentAudioBlocks(notewiseSession);

                    //Publish Notewise 3.0 Session Jason
                    notewiseSession.StartTime = _state.SessionMarkInTimeStampWithPause;
                    notewiseSession.EndTime = _state.SessionMarkOutTimeStampWithPause;
                    notewiseSession.Name = fileName;
                    notewiseSession.Media = await ResetNWMediaFiles(newFilesSaved.ToArray(), notewiseSession, fileName);

                    // Only events whose timestamps fall within the mark-in and mark-out times,
                    // both ends included, are kept. An EntireLog save keeps every event but still
                    // gets the new start, end, name and media.
                    if (logPreference == SaveLogType.SegmentedLog)
                    {
                        notewiseSession.Events = notewiseSession.Events
                            .Where(e => e.TimeStamp >= _state.SessionMarkInTimeStampWithPause & e.TimeStamp <= _state.SessionMarkOutTimeStampWithPause).ToList();
                    }

                    if (logPreference != SaveLogType.NoLog)
                    {
                        CreateNWLogFile(notewiseSession, mediaDirPath);
                    }

                    break;

                case SessionType.JVL:
                    var jvlSession = _state.Session.GetSession<JvlPublishSession>().OriginalEntity.Clone();

                    switch (logPreference)
                    {
                        case SaveLogType.NoLog:
                            break;
                        case SaveLogType.EntireLog:
                            // The entire log runs from the earliest session StartDate to the
                            // latest EndDate; First throws if the JVL session holds no sessions.
                            _jvlUtility.CutJVL(jvlSession, mediaDirPath,
                                jvlSession.Sessions.OrderBy(s => s.StartDate).Select(s => s.StartDate).First(),
                                jvlSession.Sessions.OrderByDescending(s => s.EndDate).Select(s => s.EndDate).First());
                            break;
                        case SaveLogType.SegmentedLog:
                            _jvlUtility.CutJVL(jvlSession, mediaDirPath,
                                _state.SessionMarkInTimeStampWithPause,
                                _state.SessionMarkOutTimeStampWithPause);
                            break;
                        default:
                            throw new Exception("Invalid Mark-In Mark-Out Log Segment Selection");
                    }

                    break;
            }
        }

        /// <summary>
        /// Moves every Notewise audio block onto the segment's own timeline by subtracting the
        /// mark-in, expressed in frames. For example, with a mark-in of 10 s the shift is 300 and
        /// the length is 900. A block from 450 to 1500 becomes 150 to 900 (clamped), a block from
        /// 200 to 500 becomes 0 to 200, and a block from 1300 to 1400 is removed.
        /// </summary>
        private void SegmentAudioBlocks(Notewise3PublishSession publishSession)
        {
            double stampShift = _state.MarkInMarkerWithPauses * 30d; //Audio Block StartPosition and EndPosition are in frames (30 frames per second)
            // This is the segment's length in frames and is used as the upper bound after shifting.
            // A mark-in of 10 s and a mark-out of 40 s give 900.
            double timemarkers = (_state.MarkOutMarkerWithPauses - _state.MarkInMarkerWithPauses) * 30d;

            foreach (var audioChannel in publishSession.AudioChannels)
            {
                // Blocks to drop are collected and removed after the loop so the collection is not
                // changed while it is being enumerated.
                var audioBlocksToRemove = new List<SessionAudioChannelAudioBlock>();

                foreach (var audioBlock in audioChannel.AudioBlocks)
                {
                    // A block that starts inside the segment is shifted back by the mark-in, and
                    // its end is clamped to the segment's length.
                    if (audioBlock.StartPosition - stampShift > 0 && audioBlock.StartPosition - stampShift < timemarkers)
                    {
                        audioBlock.StartPosition = (uint)(audioBlock.StartPosition - stampShift);
                        audioBlock.EndPosition = audioBlock.EndPosition - stampShift <= timemarkers ? (uint)(audioBlock.EndPosition - stampShift) : (uint)(timemarkers);
                    }
                    else if (audioBlock.EndPosition - stampShift > 0 && audioBlock.StartPosition - stampShift < 0)
                    {
                        audioBlock.StartPosition = 0;
                        audioBlock.EndPosition = audioBlock.EndPosition - stampShift <= timemarkers ? (uint)(audioBlock.EndPosition - stampShift) : (uint)(timemarkers);
                    }
                    else
                    {
                        audioBlocksToRemove.Add(audioBlock);
                    }
                }

                foreach (var removeThis in audioBlocksToRemove)
                {
                    audioChannel.AudioBlocks.Remove(removeThis);
                }
            }
        }

        /// <summary>
        /// Builds one media item per saved file, in order, taking each duration from the playback
        /// service. Each path is the folder name plus the saved file's name, and start times are
        /// rebuilt from the original media's timing.
        /// </summary>
        private async Task<List<SessionMediaItem>> ResetNWMediaFiles(string[] newFilesSaved, Notewise3PublishSession publishSession, string folder)
        {
            var newMediaItems = new List<SessionMediaItem>();

            // The saved files begin with the original media that holds the mark-in, the first one
            // that ends after it, and follow the original order from there.
            var originalMedia = publishSession.Media.OrderBy(m => m.StartTime).ToList();
            // Counts the original media that end at or before the mark-in. For example, with media
            // at 0–60 s and 70–130 s and a mark-in at 65 s, only the first one ends before it, so
            // the index is 1.
            var firstSavedIndex = originalMedia.TakeWhile(m => m.StartTime.AddSeconds((double)m.Duration) <= _state.SessionMarkInTimeStampWithPause).Count();

            for (var i = 0; i < newFilesSaved.Count(); i++)
            {
                var newMediaItem = new SessionMediaItem();
                var newMediaInfo = (await _playbackService.GetMediaInfo(newFilesSaved[i]));
                newMediaItem.Duration = (decimal)newMediaInfo.Duration.TotalSeconds;
                newMediaItem.Path = folder + "\\" + newMediaInfo.FileInfo.Filename;

                if (i == 0)
                {
                    // The first saved media starts at the session mark-in time, or where the
                    // original media that holds the mark-in starts when the mark-in lies in the
                    // gap before it.
                    var firstMediaStart = originalMedia[firstSavedIndex].StartTime;
                    newMediaItem.StartTime = firstMediaStart > _state.SessionMarkInTimeStampWithPause ? firstMediaStart : _state.SessionMarkInTimeStampWithPause;
                }
                else
                {
                    // Each later item keeps the original gap between consecutive media. If the
                    // original B ends at 130 s and C starts at 140 s, C's new start is the new B's
                    // end plus 10 s. This relies on the saved files matching the originals one to
                    // one from firstSavedIndex onwards.
                    var oldPreviousMediaDuration = originalMedia[firstSavedIndex + i - 1].StartTime.AddSeconds((double)originalMedia[firstSavedIndex + i - 1].Duration);
                    var oldTimeSpanBetweenMedia = originalMedia[firstSavedIndex + i].StartTime - oldPreviousMediaDuration;

                    var newPreviousMediaDuration = newMediaItems[i - 1].StartTime.AddSeconds((double)newMediaItems[i - 1].Duration);
                    newMediaItem.StartTime = newPreviousMediaDuration.AddSeconds(oldTimeSpanBetweenMedia.TotalSeconds);
                }

                newMediaItems.Add(newMediaItem);
            }

            return newMediaItems;
        }

        /// <summary>
        /// Serializes the whole session and writes it as text to the output path plus ".ntwslog",
        /// replacing any existing file of that name.
        /// </summary>
        private static void CreateNWLogFile(Notewise3PublishSession publishSession, string outputPath)
        {
            //Create Notewise 3.0 Segment Log File
            var path = outputPath + ".ntwslog";
            var content = publishSession.Serialize(System.Text.Encoding.UTF8);

            File.WriteAllText(path, content);
        }
    }
}
