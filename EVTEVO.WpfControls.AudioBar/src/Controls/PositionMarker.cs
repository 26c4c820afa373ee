/*
 * A Control with one bool dependency property, IsOverall, so the flag can be set through bindings
 * or styles.
 */
using System.Windows;
using System.Windows.Controls;

namespace EVTEVO.WpfControls.AudioBar.Controls;

public class PositionMarker : Control
{
    /// <summary>
    /// It is registered without metadata, so the value is false until something sets it.
    /// </summary>
    public static readonly DependencyProperty IsOverallProperty =
        DependencyProperty.Register(nameof(IsOverall), typeof(bool), typeof(PositionMarker));

    public bool IsOverall
    {
        get => (bool)GetValue(IsOverallProperty);
        set => SetValue(IsOverallProperty, value);
    }
}
