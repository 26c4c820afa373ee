/*
 * Makes a button that works out its place as one of Count equal slices spread over half a turn, π
 * radians, around Center. Changing Index, Count, Center or either radius runs OnPropertyChanged.
 * That callback recomputes the read-only StartAngle and EndAngle, then derives Centroid from them
 * and the radii. An invalid Index or Count leaves the last computed values in place, and IsChecked
 * is a plain flag with no callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace EVTEVO.WpfControls.Wheel
{
    public class WheelItem : Button
    {
        /// <summary>
        /// Zero-based slice position; it must be below Count for the angles to update.
        /// </summary>
        public static readonly DependencyProperty IndexProperty;
        public static readonly DependencyProperty CountProperty;
        public static readonly DependencyProperty CenterProperty;
        public static readonly DependencyProperty InnerRadiusProperty;
        public static readonly DependencyProperty OuterRadiusProperty;
        /// <summary>
        /// Set only by UpdateAngles, in radians.
        /// </summary>
        private static readonly DependencyPropertyKey StartAnglePropertyKey;
        public static readonly DependencyProperty StartAngleProperty;
        private static readonly DependencyPropertyKey EndAnglePropertyKey;
        public static readonly DependencyProperty EndAngleProperty;
        /// <summary>
        /// Computed by GeometryUtilities.GetArcCentroid from the angles, the radii and Center.
        /// </summary>
        private static readonly DependencyPropertyKey CentroidPropertyKey;
        public static readonly DependencyProperty CentroidProperty;
        public static readonly DependencyProperty IsCheckedProperty;

        static WheelItem()
        {
            IndexProperty = DependencyProperty.Register("Index", typeof(int), typeof(WheelItem), new PropertyMetadata(0, OnPropertyChanged));
            CountProperty = DependencyProperty.Register("Count", typeof(int), typeof(WheelItem), new PropertyMetadata(1, OnPropertyChanged));
            CenterProperty = DependencyProperty.Register("Center", typeof(Point), typeof(WheelItem), new PropertyMetadata(default(Point), OnPropertyChanged));
            InnerRadiusProperty = DependencyProperty.Register("InnerRadius", typeof(double), typeof(WheelItem), new PropertyMetadata(0.0, OnPropertyChanged));
            OuterRadiusProperty = DependencyProperty.Register("OuterRadius", typeof(double), typeof(WheelItem), new PropertyMetadata(1.0, OnPropertyChanged));
            // Callbacks fire only on a change, so until one of the five inputs is set, StartAngle
            // and EndAngle keep these registered defaults.
            StartAnglePropertyKey = DependencyProperty.RegisterReadOnly("StartAngle", typeof(double), typeof(WheelItem), new PropertyMetadata(0.0));
            StartAngleProperty = StartAnglePropertyKey.DependencyProperty;
            EndAnglePropertyKey = DependencyProperty.RegisterReadOnly("EndAngle", typeof(double), typeof(WheelItem), new PropertyMetadata(90.0));
            EndAngleProperty = EndAnglePropertyKey.DependencyProperty;
            CentroidPropertyKey = DependencyProperty.RegisterReadOnly("Centroid", typeof(Point), typeof(WheelItem), new PropertyMetadata(default(Point)));
            CentroidProperty = CentroidPropertyKey.DependencyProperty;
            IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(WheelItem), new PropertyMetadata(false));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(WheelItem), new FrameworkPropertyMetadata(typeof(WheelItem)));
        }

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        public int Count
        {
            get { return (int)GetValue(CountProperty); }
            set { SetValue(CountProperty, value); }
        }

        public Point Center
        {
            get { return (Point)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }

        public double InnerRadius
        {
            get { return (double)GetValue(InnerRadiusProperty); }
            set { SetValue(InnerRadiusProperty, value); }
        }

        public double OuterRadius
        {
            get { return (double)GetValue(OuterRadiusProperty); }
            set { SetValue(OuterRadiusProperty, value); }
        }

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            private set { SetValue(StartAnglePropertyKey, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            private set { SetValue(EndAnglePropertyKey, value); }
        }

        public Point Centroid
        {
            get { return (Point)GetValue(CentroidProperty); }
            private set { SetValue(CentroidPropertyKey, value); }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        private static void OnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            WheelItem wheelItem = sender as WheelItem;
            // Skips a negative or out-of-range Index and a Count below 1, which also keeps the
            // division in UpdateAngles away from zero; Count 3 with Index 3 changes nothing.
            if (wheelItem == null || wheelItem.Index < 0 || wheelItem.Count < 1 || wheelItem.Index >= wheelItem.Count)
                return;

            // Angles come first, since UpdateCentroid reads them.
            wheelItem.UpdateAngles();
            wheelItem.UpdateCentroid();
        }

        private void UpdateAngles()
        {
            // Each slice gets π/Count radians. Example: Count 4 and Index 1 give 0.785 to 1.571.
            double deltaAngle = Math.PI / Count;
            double startAngle = deltaAngle * Index;
            double endAngle = startAngle + deltaAngle;

            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        private void UpdateCentroid()
        {
            // Uses the angles just set by UpdateAngles.
            Centroid = GeometryUtilities.GetArcCentroid(StartAngle, EndAngle, InnerRadius, OuterRadius, Center);
        }
    }
}
