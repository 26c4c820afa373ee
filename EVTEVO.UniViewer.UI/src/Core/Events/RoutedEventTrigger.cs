/*
 * A behavior trigger that fires its actions when a configured routed event reaches the associated
 * element. On attach it resolves that element, unwrapping a Behavior to the behavior's own
 * associated object. It then requires a FrameworkElement and registers a handler that forwards the
 * event args to OnEvent.
 */
using System;
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace EVTEVO.UniViewer.UI.Core.Events;

public class RoutedEventTrigger : EventTriggerBase<DependencyObject>
{
    public RoutedEvent RoutedEvent
    {
        get; set;
    }

    protected override void OnAttached()
    {
        var associatedElement = AssociatedObject as FrameworkElement;

        if (AssociatedObject is Behavior behavior)
        {
            associatedElement = ((IAttachedObject)behavior).AssociatedObject as FrameworkElement;
        }

        if (associatedElement == null)
        {
            throw new ArgumentException("Routed Event trigger can only be associated to framework elements");
        }

        // RoutedEvent must be set before attaching; if it is null, nothing is registered, and a
        // later assignment is never picked up.
        if (RoutedEvent != null)
        {
            associatedElement.AddHandler(RoutedEvent, new RoutedEventHandler(OnRoutedEvent));
        }
    }

    void OnRoutedEvent(object sender, RoutedEventArgs args)
    {
        OnEvent(args);
    }

    protected override string GetEventName()
    {
        // Requires RoutedEvent to be set whenever the base asks for the event name.
        return RoutedEvent.Name;
    }
}
