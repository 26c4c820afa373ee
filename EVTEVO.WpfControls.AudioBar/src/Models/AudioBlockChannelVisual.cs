/*
 * Display model for one channel's audio blocks. The constructor builds three frozen brushes from
 * the channel's colour string: the colour itself, one lightened 80% toward white and one darkened
 * 30% toward black. It also copies each block's positions, truncated to int, into AudioBlockVisual
 * items. Update later refreshes those items and the pending block from a Channel model while
 * holding a lock on the AudioBlocks list. Only IsSelected raises PropertyChanged.
 */
using EVTEVO.Playback;
using EVTEVO.WpfControls.AudioBar.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace EVTEVO.WpfControls.AudioBar.Models
{
    public class AudioBlockChannelVisual : INotifyPropertyChanged
    {
        private bool _isSelected;
        public AudioBlockChannelVisual(IEvtevoAudioChannel channel)
        {
            ChannelIndex = channel.ChannelNumber;
            // The string is parsed by WPF's ColorConverter, which throws for a string it cannot
            // read.
            Brush = new SolidColorBrush(channel.Color.ToColor());
            LightBrush = new SolidColorBrush(channel.Color.ToColor().LightenColor(0.8f));
            HighlightBrush = new SolidColorBrush(channel.Color.ToColor().DarkenColor(0.3f));
            // A frozen brush cannot be modified and can be used from threads other than the one
            // that created it.
            Freeze(this.Brush);
            Freeze(this.LightBrush);
            Freeze(this.HighlightBrush);

            this.AudioBlocks = new List<AudioBlockVisual>();
            if (channel.AudioBlocks != null)
            {
                // Adds empty visuals until the counts match, then fills in positions by index.
                while (this.AudioBlocks.Count < channel.AudioBlocks.Length)
                {
                    this.AudioBlocks.Add(new AudioBlockVisual());
                }
                for (int i = 0; i < channel.AudioBlocks.Length; i++)
                {
                    // The int cast truncates toward zero, so 12.9 becomes 12.
                    this.AudioBlocks[i].StartPosition = (int)channel.AudioBlocks[i].StartPosition;
                    this.AudioBlocks[i].EndPosition = (int)channel.AudioBlocks[i].EndPosition;
                }
            }
        }

        private static void Freeze(Freezable freezable)
        {
            if (freezable != null && freezable.CanFreeze)
            {
                freezable.Freeze();
            }
        }

        public void Update(EVTEVO.WpfControls.AudioBar.Models.Channel channel)
        {
            // The list instance serves as the lock object, so any other code that reads the list
            // under the same lock waits for a complete refresh.
            lock (this.AudioBlocks)
            {
                if (channel.AudioBlocks != null)
                {
                    // The list only grows. If the channel now has fewer blocks, the extra visuals
                    // keep their old positions.
                    while (this.AudioBlocks.Count < channel.AudioBlocks.Count)
                    {
                        this.AudioBlocks.Add(new AudioBlockVisual());
                    }
                    for (int i = 0; i < channel.AudioBlocks.Count; i++)
                    {
                        this.AudioBlocks[i].StartPosition = (int)channel.AudioBlocks[i].StartPosition;
                        this.AudioBlocks[i].EndPosition = (int)channel.AudioBlocks[i].EndPosition;
                    }
                }

                // A null pending block on the model clears the visual's pending block and ends the
                // update early.
                if (channel.PendingAudioBlock == null)
                {
                    this.PendingAudioBlock = null;
                    return;
                }

                // The existing pending visual is reused. Only its start is copied, and its
                // EndPosition is left as it was.
                if (PendingAudioBlock == null)
                {
                    PendingAudioBlock = new AudioBlockVisual();
                }
                this.PendingAudioBlock.StartPosition = (int)channel.PendingAudioBlock.StartPosition;
            }
        }

        /// <summary>
        /// Raised only by the IsSelected setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public int ChannelIndex { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(this.IsSelected));
            }
        }

        public SolidColorBrush Brush { get; }

        public SolidColorBrush LightBrush { get; }

        public SolidColorBrush HighlightBrush { get; }

        /// <summary>
        /// Assigning this property raises no change notification.
        /// </summary>
        public AudioBlockVisual PendingAudioBlock { get; set; }

        public IList<AudioBlockVisual> AudioBlocks { get; }

        public object Context { get; set; }
    }

    public class AudioBlockVisual
    {
        public int StartPosition { get; set; }

        public int EndPosition { get; set; }

        /// <summary>
        /// Clamped at zero, so a start of 50 with an end of 40 gives 0, not −10.
        /// </summary>
        public int Duration => Math.Max(0, EndPosition - StartPosition);
    }
}
