/*
 * A bare Control whose only member is a default width of 7.
 */
using System.Windows;
using System.Windows.Controls;

namespace EVTEVO.WpfControls.AudioBar.Controls;
public class OverviewMarkInOut : Control
{
    public const int DefaultWidth = 7;
}
