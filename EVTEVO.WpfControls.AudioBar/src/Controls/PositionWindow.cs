/*
 * An empty Control subclass that adds no members or behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace EVTEVO.WpfControls.AudioBar.Controls;
public class PositionWindow : Control
{
}
