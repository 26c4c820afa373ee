/*
 * Holds one output device name with a checked flag, both raising change notifications, for binding
 * to a selectable list.
 */
using Caliburn.Micro;

namespace EVTEVO.UniViewer.UI.Models
{
    public class OutputDeviceModel : PropertyChangedBase
    {
        public OutputDeviceModel(string device, bool isChecked)
        {
            OutputDevice = device;
            IsChecked = isChecked;
        }

        private string _outputDevice;
        public string OutputDevice
        {
            get { return _outputDevice; }
            // Both setters notify on every assignment, even when the value is unchanged, so the
            // constructor's two assignments also raise notifications.
            set
            {
                _outputDevice = value;
                NotifyOfPropertyChange();
            }
        }

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                NotifyOfPropertyChange();
            }
        }
    }
}
