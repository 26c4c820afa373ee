/*
 * Lays out a selector as a half-disc wheel whose pieces are WheelItem containers around a central
 * WheelCenterItem button. Each arrange pass sizes the wheel from the available height and pushes
 * center, radii, index and count into the center button and every container, also hooking their
 * Click events. Clicks come back out as the bubbling CenterClick and WheelClick routed events, the
 * latter carrying the clicked container's DataContext. Selection, whether set through the
 * Selection property or the selector, is shown by setting IsChecked on each container; it is also
 * reapplied on Loaded, because containers that are not generated yet are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace EVTEVO.WpfControls.Wheel
{
    public class Wheel : Selector
    {
        public static readonly DependencyProperty CenterContentProperty;
        public static readonly DependencyProperty CenterStyleProperty;
        public static readonly DependencyProperty CenterBackgroundProperty;
        public static readonly DependencyProperty CenterProperty;
        public static readonly DependencyProperty OuterRadiusProperty;
        public static readonly DependencyProperty InnerRadiusProperty;
        public static readonly DependencyProperty SelectionProperty;

        public static readonly RoutedEvent CenterClickEvent;
        public static readonly RoutedEvent WheelClickEvent;

        static Wheel()
        {
            CenterContentProperty = DependencyProperty.Register("CenterContent", typeof(object), typeof(Wheel));
            CenterStyleProperty = DependencyProperty.Register("CenterStyle", typeof(Style), typeof(Wheel));
            CenterBackgroundProperty = DependencyProperty.Register("CenterBackground", typeof(Brush), typeof(Wheel));
            CenterProperty = DependencyProperty.Register("Center", typeof(Point), typeof(Wheel));
            // OuterRadius and InnerRadius default to 1 and 0 but are overwritten from the arrange
            // size on every layout pass.
            OuterRadiusProperty = DependencyProperty.Register("OuterRadius", typeof(double), typeof(Wheel), new PropertyMetadata((double)1));
            InnerRadiusProperty = DependencyProperty.Register("InnerRadius", typeof(double), typeof(Wheel), new PropertyMetadata((double)0));

            // Selection is a bindable entry point; its change callback copies the new value into
            // SelectedItem and refreshes the checked states.
            SelectionProperty = DependencyProperty.Register(
                "Selection",
                typeof(object),
                typeof(Wheel),
                new PropertyMetadata(SelectionProperty_Changed));

            CenterClickEvent = EventManager.RegisterRoutedEvent(
                "CenterClick",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(Wheel));

            WheelClickEvent = EventManager.RegisterRoutedEvent(
                "WheelClick",
                RoutingStrategy.Bubble,
                typeof(WheelClickEventHandler),
                typeof(Wheel));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(Wheel), new FrameworkPropertyMetadata(typeof(Wheel)));
        }

        public Wheel()
        {
            // Containers may not be generated when Selection is first set, so the checked states
            // are applied again once the control is loaded.
            Loaded += Wheel_Loaded;
        }

        public object CenterContent
        {
            get => GetValue(CenterContentProperty);
            set => SetValue(CenterContentProperty, value);
        }

        public Style CenterStyle
        {
            get => (Style)GetValue(CenterStyleProperty);
            set => SetValue(CenterStyleProperty, value);
        }

        public Brush CenterBackground
        {
            get => (Brush)GetValue(CenterBackgroundProperty);
            set => SetValue(CenterBackgroundProperty, value);
        }

        public Point Center
        {
            get => (Point)GetValue(CenterProperty);
            set => SetValue(CenterProperty, value);
        }

        public double OuterRadius
        {
            get => (double)GetValue(OuterRadiusProperty);
            set => SetValue(OuterRadiusProperty, value);
        }

        public double InnerRadius
        {
            get => (double)GetValue(InnerRadiusProperty);
            set => SetValue(InnerRadiusProperty, value);
        }

        private static void SelectionProperty_Changed(DependencyObject doj, DependencyPropertyChangedEventArgs e)
        {
            var wheel = (Wheel)doj;
            // All checks are cleared first so that a value outside Items, which SetSelection then
            // skips, leaves nothing checked rather than the previous piece.
            wheel.ClearSelection();
            // Setting SelectedItem can also run OnSelectionChanged, so SetSelection may run twice
            // here; both runs give the same checked states.
            wheel.SelectedItem = e.NewValue;
            wheel.SetSelection();
        }

        public object Selection
        {
            get => GetValue(SelectionProperty);
            set => SetValue(SelectionProperty, value);
        }

        public event RoutedEventHandler CenterClick
        {
            add => AddHandler(CenterClickEvent, value);
            remove => RemoveHandler(CenterClickEvent, value);
        }

        public event WheelClickEventHandler WheelClick
        {
            add => AddHandler(WheelClickEvent, value);
            remove => RemoveHandler(WheelClickEvent, value);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are already WheelItem instances are used directly; anything else gets a
            // generated WheelItem wrapper.
            return item is WheelItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new WheelItem();
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Runs before the base arrange so containers and the center button have their geometry
            // in place when they are arranged.
            SetCustomParameters(arrangeBounds);
            return base.ArrangeOverride(arrangeBounds);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            SetSelection();
            base.OnSelectionChanged(e);
        }

        private void SetSelection()
        {
            // Skip setting the selection if the SelectedItem is not part of the ItemsSource (that's probably the Dependency Property changing)
            if (Selection != null && !Items.Cast<object>().Contains(Selection))
            {
                return;
            }

            // Containers that do not exist yet come back null and are skipped; the Loaded handler
            // covers them later.
            for (var i = 0; i < Items.Count; i++)
            {
                var item = ItemContainerGenerator.ContainerFromIndex(i) as WheelItem;

                if (item != null)
                {
                    // Reference equality or Equals, so value-equal items such as boxed numbers or
                    // strings still match the selected one.
                    item.IsChecked = (Items[i] == SelectedItem || Equals(Items[i], SelectedItem));
                }
            }
        }

        private void ClearSelection()
        {
            for (var i = 0; i < Items.Count; i++)
            {
                var item = ItemContainerGenerator.ContainerFromIndex(i) as WheelItem;

                if (item != null)
                {
                    item.IsChecked = false;
                }
            }
        }

        private void SetCustomParameters(Size arrangeBounds)
        {
            // The center sits on the top edge at x equal to the height. Example: height 100 gives
            // Center (100,0), OuterRadius 100, InnerRadius 50, so the wheel spans 200 wide when
            // drawn over angles 0 to pi.
            Center = new Point(arrangeBounds.Height, 0);
            OuterRadius = arrangeBounds.Height;
            InnerRadius = arrangeBounds.Height / 2;

            // Requires the template to produce exactly one visual child that is a Panel holding at
            // least one WheelCenterItem; Single, the cast and First throw otherwise.
            var container = GetVisualChildren().Single();
            var centerItem = ((Panel)container).Children.OfType<WheelCenterItem>().First();
            centerItem.Center = Center;
            centerItem.Radius = InnerRadius;
            // Removing before adding keeps exactly one subscription even though this runs on every
            // arrange pass.
            centerItem.Click -= CenterItem_Click;
            centerItem.Click += CenterItem_Click;

            for (var i = 0; i < Items.Count; i++)
            {
                // Every index is expected to have a generated WheelItem here; a null container
                // would throw on the next line.
                var item = (WheelItem)ItemContainerGenerator.ContainerFromIndex(i);
                // Index and Count together tell each piece which share of the half-disc it covers.
                item.Index = i;
                item.Count = Items.Count;
                item.Center = Center;
                item.InnerRadius = InnerRadius;
                item.OuterRadius = OuterRadius;
                item.Click -= Item_Click;
                item.Click += Item_Click;
            }
        }

        private IEnumerable<DependencyObject> GetVisualChildren()
        {
            var count = VisualTreeHelper.GetChildrenCount(this);
            for (var i = 0; i < count; i++)
            {
                yield return VisualTreeHelper.GetChild(this, i);
            }
        }

        private void Wheel_Loaded(object sender, RoutedEventArgs e)
        {
            SetSelection();
        }

        private void CenterItem_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(CenterClickEvent));
        }

        private void Item_Click(object sender, RoutedEventArgs e)
        {
            // For a generated container the DataContext is its data item, so WheelClick handlers
            // receive the item that was clicked.
            var item = ((FrameworkElement)sender).DataContext;
            RaiseEvent(new WheelClickEventArgs(WheelClickEvent, item));
        }
    }
}
