/*
 * Declares the delegate type for handlers that take a WheelClickEventArgs.
 */
namespace EVTEVO.WpfControls.Wheel
{
    public delegate void WheelClickEventHandler(object sender, WheelClickEventArgs e);
}
