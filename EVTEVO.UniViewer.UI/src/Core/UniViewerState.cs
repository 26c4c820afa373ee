/*
 * Shared state for the open file or session. Times come from the session's data object when one is
 * loaded and from the single file's media info otherwise. Mark markers are second offsets from the
 * session start, turned into timestamps on read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVTEVO.Playback;
using EVTEVO.UniViewer.UI.Models;

namespace EVTEVO.UniViewer.UI.Core
{
    /// <summary>
    /// This class should hold basic info about the current file/session. This is a MediaModel type object that will be
    /// dependency injected into controllers, view models, tracking objects, etc.
    /// </summary>
    public class UniViewerState
    {
        public SingleFileDataModel FileDataModel { get; set; } = new SingleFileDataModel();
        public SessionModel Session { get; set; } = new SessionModel();
        
        /// <summary>
        /// Session is dereferenced without a null check, so it must stay non-null; FileDataModel
        /// may be null.
        /// </summary>
        public DateTime? MediaStartTime => Session.DataObject?.StartTime ??
                                           FileDataModel?.MediaInfo?.FileInfo?.TimeCreated;

        /// <summary>
        /// Falls back to start plus media duration; if either is missing the lifted addition yields
        /// null.
        /// </summary>
        public DateTime? MediaEndTime => Session.DataObject?.EndTime ??
                                         MediaStartTime + FileDataModel?.MediaInfo?.Duration;

        public bool? MediaHasVideo => Session.DataObject?.HasVideo ?? FileDataModel?.MediaInfo?.HasVideo;

        public DateTime? ScrubBarStartTime => FirstMediaFile?.StartTime ?? 
                                              FileDataModel?.MediaInfo?.FileInfo?.TimeCreated;

        public DateTime? ScrubBarEndTime => LastMediaFile?.EndTime ??
                                            ScrubBarStartTime + FileDataModel?.MediaInfo?.Duration;

        /// <summary>
        /// With a data object whose Media list is empty, First and Last throw rather than returning
        /// null.
        /// </summary>
        private IEvtevoMedia FirstMediaFile => Session.DataObject?.Media.First();
        private IEvtevoMedia LastMediaFile => Session.DataObject?.Media.Last();

        public List<SessionPropertyModel> SessionProperties { get; set; }

        public string CurrentFilePath { get; set; }

        public double MarkInMarker { get; set; }
        public double MarkOutMarker { get; set; }
        public double MarkInMarkerWithPauses { get; set; }
        public double MarkOutMarkerWithPauses { get; set; }
        /// <summary>
        /// Needs a loaded data object; with a start of 09:00:00 and MarkInMarker 90 this gives
        /// 09:01:30.
        /// </summary>
        public DateTime SessionMarkInTimeStamp => Session.DataObject.StartTime.AddSeconds(MarkInMarker);
        public DateTime SessionMarkOutTimeStamp => Session.DataObject.StartTime.AddSeconds(MarkOutMarker);
        public DateTime SessionMarkInTimeStampWithPause => Session.DataObject.StartTime.AddSeconds(MarkInMarkerWithPauses);
        public DateTime SessionMarkOutTimeStampWithPause => Session.DataObject.StartTime.AddSeconds(MarkOutMarkerWithPauses);
        /// <summary>
        /// A marker of 0 counts as unset, so a segment starting exactly at the session start is
        /// never ready; in 0 and out 30 gives false.
        /// </summary>
        public bool IsSegmentReady => MarkInMarker > 0 && MarkOutMarker > 0 && MarkOutMarker > MarkInMarker;
    }
}
