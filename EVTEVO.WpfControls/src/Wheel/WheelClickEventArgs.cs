/*
 * Carries the data context of a clicked wheel piece along with the WheelClick routed event.
 */
using System.Windows;

namespace EVTEVO.WpfControls.Wheel
{
    public class WheelClickEventArgs : RoutedEventArgs
    {
        public WheelClickEventArgs(RoutedEvent routedEvent, object dataContext)
            : base(routedEvent)
        {
            DataContext = dataContext;
        }

        /// <summary>
        /// Also sets Source, which otherwise RaiseEvent fills in with the raising element.
        /// </summary>
        public WheelClickEventArgs(RoutedEvent routedEvent, object source, object dataContext)
            : base(routedEvent, source)
        {
            DataContext = dataContext;
        }

        public object DataContext { get; }
    }
}
