/*
 * Provides the wheel's round center button, exposing the centroid of a half-disc with the given
 * radius and center so content can be placed at its visual middle. Changing Radius or Center
 * recomputes the read-only Centroid, which styles can bind to but not set.
 */
using System.Windows;
using System.Windows.Controls;

namespace EVTEVO.WpfControls.Wheel
{
    public class WheelCenterItem : Button
    {
        public static readonly DependencyProperty RadiusProperty;
        public static readonly DependencyProperty CenterProperty;

        private static readonly DependencyPropertyKey CentroidPropertyKey;
        public static readonly DependencyProperty CentroidProperty;

        static WheelCenterItem()
        {
            // Radius defaults to 1, but the change callback runs only on actual changes, so
            // Centroid stays at (0,0) until Radius or Center is assigned.
            RadiusProperty = DependencyProperty.Register("Radius", typeof(double), typeof(WheelCenterItem), new PropertyMetadata((double)1, OnPropertyChanged));
            CenterProperty = DependencyProperty.Register("Center", typeof(Point), typeof(WheelCenterItem), new PropertyMetadata(OnPropertyChanged));
            // Read-only: only UpdateCentroid writes it, through the private key.
            CentroidPropertyKey = DependencyProperty.RegisterReadOnly("Centroid", typeof(Point), typeof(WheelCenterItem), new PropertyMetadata(default(Point)));
            CentroidProperty = CentroidPropertyKey.DependencyProperty;
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WheelCenterItem), new FrameworkPropertyMetadata(typeof(WheelCenterItem)));
        }

        public double Radius
        {
            get => (double)GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }

        public Point Center
        {
            get => (Point)GetValue(CenterProperty);
            set => SetValue(CenterProperty, value);
        }

        public Point Centroid
        {
            get => (Point)GetValue(CentroidProperty);
            private set => SetValue(CentroidPropertyKey, value);
        }

        private static void OnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is WheelCenterItem item))
            {
                return;
            }

            item.UpdateCentroid();
        }

        private void UpdateCentroid()
        {
            // Half-disc over angles 0 to pi, lying below Center on screen. Example: Radius 50,
            // Center (100,0) gives sweep half-angle pi/2, factor 4/(3 pi), ratio 50, so a centroid
            // near (100, 21.2).
            Centroid = GeometryUtilities.GetArcCentroid(0, System.Math.PI, 0, Radius, Center);
        }
    }
}
