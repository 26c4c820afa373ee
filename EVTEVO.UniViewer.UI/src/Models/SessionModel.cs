/*
 * Wraps the currently loaded session for binding and derives its type, title and total duration on
 * demand from the session object. Replacing the session object raises a change notification for
 * every public property at once. That way derived values such as IsLoaded, HasVideo, SessionTitle
 * and Duration refresh without needing notifications of their own.
 */
using Caliburn.Micro;
using System;
using System.Linq;
using EVTEVO.Playback;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Entities.JVL;

namespace EVTEVO.UniViewer.UI.Models
{
    public class SessionModel:PropertyChangedBase
    {
        private IEvtevoSession _dataObject;
        private string _sessionName;

        public IEvtevoSession DataObject
        {
            get => _dataObject;
            set
            {
                if (_dataObject==value)
                    return;
                _dataObject = value;
                UpdateAllProperties();
            }
        }

        public bool IsLoaded => DataObject != null;
        public bool HasVideo => DataObject?.HasVideo ?? false;
        public string SessionTitle
        {
            get
            {
                // Casts to the typed session matching SessionType and reads that entity's own
                // title field: Name for one type, Title for the other. With no session loaded, the
                // result is null.
                switch (SessionType)
                {
                    case SessionType.Notewise3:
                        var nw3 = GetSession<Notewise3PublishSession>()?.OriginalEntity;
                        _sessionName = nw3?.Name;
                        break;
                    case SessionType.JVL:
                        var jvl = GetSession<JvlPublishSession>()?.OriginalEntity;
                        _sessionName = jvl?.Title;
                        break;
                    default:
                        _sessionName = null;
                        break;
                }
                return _sessionName;
            }
        }

        /// <summary>
        /// Sums EndTime minus StartTime over all media items. Items of 10 and 5 minutes give 15
        /// minutes. No session or no media list gives null, and an empty list gives zero.
        /// </summary>
        public TimeSpan? Duration => DataObject?.Media?.Select(m => m.EndTime - m.StartTime)?.Aggregate(TimeSpan.Zero, (t1, t2) => t1 + t2);
        public TranscriptData Transcript { get; set; }
        public SessionType SessionType
        {
            get
            {
                // A null session counts as a single file. Any other unmatched session type throws
                // NotSupportedException, which SessionTitle then also throws because it switches
                // on this value.
                switch (DataObject)
                {
                    case null:
                        return SessionType.SingleFile;
                    case UniSessionDto<Notewise3PublishSession> _:
                        return SessionType.Notewise3;
                    case UniSessionDto<JvlPublishSession> _:
                        return SessionType.JVL;
                    default:
                        throw new NotSupportedException();
                }
            }
        }
        public UniSessionDto<T> GetSession<T>()
        {
            // Direct cast: it throws InvalidCastException if T does not match the loaded session,
            // and it returns null when no session is loaded.
            return (UniSessionDto<T>) DataObject;
        }

        private void UpdateAllProperties()
        {
            //all properties that need notifications get one simply from calling this method
            var props = GetType().GetProperties();
            foreach (var p in props)
            {
                NotifyOfPropertyChange(p.Name);
            }
        }
    }
}
