/*
 * Pairs a pressed event and a released event for each of the three pedal buttons.
 */
namespace EVTEVO.UniViewer.Core.FootPedal
{
    public enum PedalEventType
    {
        LeftButtonPressed,
        LeftButtonReleased,
        MiddleButtonPressed,
        MiddleButtonReleased,
        RightButtonPressed,
        RightButtonReleased
    }
}
