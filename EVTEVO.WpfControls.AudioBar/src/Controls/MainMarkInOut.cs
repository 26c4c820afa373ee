/*
 * A bare Control whose only member is a default width of 12.
 */
using System.Windows;
using System.Windows.Controls;

namespace EVTEVO.WpfControls.AudioBar.Controls;
public class MainMarkInOut : Control
{
    public const int DefaultWidth = 12;
}
