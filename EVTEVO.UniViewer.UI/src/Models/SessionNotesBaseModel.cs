/*
 * Shared base for session note rows, holding a note text and a timestamp as plain properties. It
 * adds a selection flag that notifies only when its value actually changes, while Note and Time
 * raise no notifications.
 */
using System;
using Caliburn.Micro;

namespace EVTEVO.UniViewer.UI.Models
{
    public class SessionNotesBaseModel : PropertyChangedBase
    {
        private bool _isSelected;

        public string Note { get; set; }
        public DateTime Time { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value == _isSelected)
                    return;
                _isSelected = value;
                NotifyOfPropertyChange(nameof(IsSelected));
            }
        }
    }
}
