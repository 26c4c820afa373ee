/*
 * One labelled, checkable session property row. It carries a tooltip and a spoken description for
 * accessibility tools, built from its label, value and checked state.
 */
using Caliburn.Micro;

namespace EVTEVO.UniViewer.UI.Models
{
    public class SessionPropertyModel : PropertyChangedBase
    {
        private bool _propertyChecked;

        public SessionPropertyModel(string label, string propertyValue, bool propertyChecked = false)
        {
            PropertyLabel = label;
            PropertyValue = propertyValue;
            PropertyChecked = propertyChecked;
        }

        /// <summary>
        /// For label "Room", value "A" and a checked state, this reads "Room : A is checked".
        /// </summary>
        public string AutomationName => PropertyLabel + " : " + PropertyValue + " is " + CheckedValue;

        public string CheckedValue => PropertyChecked ? "checked" : "unchecked";

        public string PropertyToolTip { get; set; }
        public string PropertyLabel { get; set; }
        public string PropertyValue { get; set; }
        public bool PropertyChecked
        {
            get => _propertyChecked;
            // Changing the checked state also refreshes the two texts derived from it, even when
            // the value is unchanged. The label and value setters raise no notification.
            set
            {
                _propertyChecked = value;
                NotifyOfPropertyChange(nameof(PropertyChecked));
                NotifyOfPropertyChange(() => CheckedValue);
                NotifyOfPropertyChange(() => AutomationName);
            }
        }
    }
}
