/*
 * Presents one audio channel for binding in the player UI. It wraps a channel entity whose name,
 * number and color are read and written straight through to that entity. Mute, volume, level,
 * selection and popup state live here and raise change notifications. Muting saves the current
 * volume and zeroes it, and unmuting restores the saved value. Any positive volume set while muted
 * clears the mute flag, which keeps the mute and volume state consistent.
 */
using Caliburn.Micro;
using EVTEVO.Playback;
using EVTEVO.UniViewer.Core.Entities;
using System.Windows.Media;

namespace EVTEVO.UniViewer.UI.Models
{
    public class SessionChannelModel : PropertyChangedBase, IEvtevoAudioChannel
    {
        /// <summary>
        /// Normalizes the entity's color first, and a color string that fails to parse is replaced
        /// on the entity itself. Volume starts at 0 if muted and at 100 otherwise; IsMuted is still
        /// false on a new instance, so it starts at 100.
        /// </summary>
        public SessionChannelModel(UniAudioChannel copyFrom)
        {
            DataObject = copyFrom;
            SetBrushAndColorFromStringColor(copyFrom.Color);
            Volume = IsMuted ? 0 : 100;
        }

        /// <summary>
        /// The entity passed in is kept by reference. Edits to ChannelLabel, ChannelNumber and
        /// Color change it directly.
        /// </summary>
        public UniAudioChannel DataObject { get; }
        /// <summary>
        /// IsIsolated and AudioBlocks are plain properties and raise no notifications, unlike the
        /// state fields below.
        /// </summary>
        public bool IsIsolated { get; set; }
        public IEvtevoAudioBlock[] AudioBlocks { get; set; }

        private bool _isMuted;
        private bool _isMuteAndEnabledVisible;
        private bool _isVUMeterVisible;
        private bool _isVolumeOpen;
        private int _volume;
        private float _level;
        private bool _isSelected;

        /// <summary>
        /// Holds the volume at the moment of muting so unmuting can restore it. It is 0 until the
        /// first mute.
        /// </summary>
        private int SavedVolume { get; set; }

        public string ChannelLabel
        {
            get => DataObject.Name;
            set
            {
                DataObject.Name = value;
                NotifyOfPropertyChange(nameof(ChannelLabel));
            }
        }

        public bool IsMuted
        {
            get => _isMuted;
            set
            {
                if (value == _isMuted)
                    return;
                _isMuted = value;
                NotifyOfPropertyChange(nameof(IsMuted));
                // The action label is derived from the mute state, so it has to be refreshed along
                // with it.
                NotifyOfPropertyChange(() => MuteActionText);
            }
        }

        public string MuteActionText => IsMuted ? "Unmute" : "Mute";

        public bool IsSelected
        {
            get 
            { 
                return _isSelected; 
            }
            set 
            {
                // Notifies on every assignment, including repeats of the same value.
                _isSelected = value;
                NotifyOfPropertyChange(nameof(IsSelected));
            }
        }

        public bool IsMuteAndEnabledVisible
        {
            get => _isMuteAndEnabledVisible;
            set 
            {
                _isMuteAndEnabledVisible = value;
                NotifyOfPropertyChange(nameof(IsMuteAndEnabledVisible));
            }
        }

        public bool IsVUMeterVisible
        {
            get => _isVUMeterVisible;
            set
            {
                _isVUMeterVisible = value;
                NotifyOfPropertyChange(nameof(IsVUMeterVisible));
            }
        }
        public int ChannelNumber
        {
            get => DataObject.ChannelNumber;
            set => DataObject.ChannelNumber = value;
        }

        /// <summary>
        /// ChannelNumber is zero-based, so channel 0 reads "Channel 1 Volume 1". Both placeholders
        /// receive the same number.
        /// </summary>
        public string FormattedVolumeChannelNumber => string.Format("Channel {0} Volume {1}", ChannelNumber + 1, ChannelNumber + 1);

        public int Volume
        {
            get => _volume;
            set 
            {
                if (value == _volume)
                    return;
                _volume = value;
                // Any positive volume set while muted clears the flag through IsMuted, which also
                // refreshes MuteActionText. Setting 0 leaves the mute flag as it is.
                if (_volume > 0 && _isMuted == true)
                    IsMuted = false;
                NotifyOfPropertyChange(nameof(Volume));
            }
        }

        public float Level
        {
            get => _level;
            set
            {
                // Repeated equal meter readings raise no notification.
                if (_level == value)
                    return;
                _level = value;
                NotifyOfPropertyChange(nameof(Level));
            }
        }

        public SolidColorBrush Brush { get; set; }

        public string Color
        {
            get => DataObject.Color;
            set => DataObject.Color = value;
        }

        public bool IsVolumeOpen
        {
            get => _isVolumeOpen;
            set
            {
                if (_isVolumeOpen == value)
                    return;
                _isVolumeOpen = value;
                NotifyOfPropertyChange(nameof(IsVolumeOpen));
            }
        }

        public int TallyThreshold => throw new System.NotSupportedException();

        /// <summary>
        /// Stores the color on the entity, then parses it with WPF's BrushConverter. If anything
        /// throws, the brush falls back to gray and "#777777" is written back to the entity, so the
        /// entity never keeps a color string that failed to parse here.
        /// </summary>
        private void SetBrushAndColorFromStringColor(string color)
        {
            Color = color;
            try
            {
                Brush = (SolidColorBrush) new BrushConverter().ConvertFrom(Color);
            }
            catch
            {
                Brush = Brushes.Gray;
                Color = "#777777";
            }
        }

        /// <summary>
        /// Order matters: IsMuted is set before the volume changes. When muting, setting Volume to
        /// 0 does not touch the flag. When unmuting, the flag is already cleared before the saved
        /// volume returns. Example: at volume 60, muting saves 60 and sets 0, and unmuting restores
        /// 60. Muting twice in a row saves 0 over 60, so the next unmute restores 0. Either path
        /// closes the volume popup.
        /// </summary>
        public void SetChannelMute(bool isMuting)
        {
            IsMuted = isMuting;
            if (IsMuted)
            {
                SavedVolume = Volume;
                Volume = 0;
            }
            else
                Volume = SavedVolume;
            IsVolumeOpen = false;
        }

        public void ToggleMute()
        {
            SetChannelMute(!IsMuted);
        }

        /// <summary>
        /// Goes through the Volume setter, so a positive value also unmutes, then closes the volume
        /// popup.
        /// </summary>
        public void SetVolume(int volume)
        {
            Volume = volume;
            IsVolumeOpen = false;
        }
    }
}
