/*
 * A Control tied to a frame number fixed at construction. It exposes a read-only IsResume flag
 * derived from that frame and a freely settable IsEndMarker flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace EVTEVO.WpfControls.AudioBar.Controls;

public class SegmentMarker : Control
{
    /// <summary>
    /// The key stays private so only this class can write IsResume, while callers read it through
    /// IsResumeProperty.
    /// </summary>
    private static readonly DependencyPropertyKey IsResumePropertyKey =
        DependencyProperty.RegisterReadOnly(nameof(IsResume), typeof(bool), typeof(SegmentMarker), null);

    public static readonly DependencyProperty IsResumeProperty = IsResumePropertyKey.DependencyProperty;

    public static readonly DependencyProperty IsEndMarkerProperty =
        DependencyProperty.Register(nameof(IsEndMarker), typeof(bool), typeof(SegmentMarker));

    public const int DefaultWidth = 14;

    public SegmentMarker(int frame)
    {
        Frame = frame;
        // Frame 0 gives false, and any other frame, such as 120, gives true.
        IsResume = Frame != 0;
    }

    public int Frame { get; }

    public bool IsResume
    {
        get => (bool)GetValue(IsResumeProperty);
        private set => SetValue(IsResumePropertyKey, value);
    }

    public bool IsEndMarker
    {
        get => (bool)GetValue(IsEndMarkerProperty);
        set => SetValue(IsEndMarkerProperty, value);
    }
}
