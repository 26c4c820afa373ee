using System;
using System.Windows;
using System.Windows.Controls;

namespace EVTEVO.WpfControls.AudioBar.Controls;

/// <summary>
/// Clock tick on the bar: a label with the recording time at one frame. Its look comes from the
/// template.
/// </summary>
public class TimeMarker : Control
{
    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register(nameof(Text), typeof(string), typeof(TimeMarker));

    public TimeMarker(int frame)
    {
        Frame = frame;
    }

    /// <summary>
    /// Absolute frame of the tick, fixed at construction; the bar matches markers to ticks by it.
    /// </summary>
    public int Frame { get; }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    /// <summary>
    /// One visible tick: its absolute frame, its frame counted from the start of its segment, and
    /// that segment's start time.
    /// </summary>
    public class HelperData
    {
        public int AbsoluteFrame { get; set; }

        public int RelativeFrame { get; set; }

        public DateTime SegmentStartTime { get; set; }
    }
}
