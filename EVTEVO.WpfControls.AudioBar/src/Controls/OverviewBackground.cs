/*
 * An empty Control subclass that adds no members of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace EVTEVO.WpfControls.AudioBar.Controls;

public class OverviewBackground : Control
{
}
