/*
 * Note row holding color, speaker, text and time as plain properties. Only IsSelected raises a
 * change notification, and only on a real change. It has the same fields as the NW3 note model but
 * does not derive from the shared note base.
 */
using Caliburn.Micro;
using System;

namespace EVTEVO.UniViewer.UI.Models
{
    public class SessionNotesModel : PropertyChangedBase
    {
        private bool _isSelected;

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

        public string Color { get; set; }
        public string Note { get; set; }
        public string Speaker { get; set; }
        public DateTime Time { get; set; }
    }
}
