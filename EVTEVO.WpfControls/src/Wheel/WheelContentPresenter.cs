/*
 * Provides a content presenter that centers itself on a Centroid point by writing its Canvas.Left
 * and Canvas.Top, which take effect only when its parent is a Canvas. The position is recomputed
 * whenever Centroid changes and whenever the presenter's rendered size changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace EVTEVO.WpfControls.Wheel
{
    public class WheelContentPresenter : ContentPresenter
    {
        public static readonly DependencyProperty CentroidProperty;

        static WheelContentPresenter()
        {
            CentroidProperty = DependencyProperty.Register(
                "Centroid",
                typeof(Point),
                typeof(WheelContentPresenter),
                new PropertyMetadata(
                    default(Point),
                    OnPropertyChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(WheelContentPresenter), new FrameworkPropertyMetadata(typeof(WheelContentPresenter)));
        }

        public Point Centroid
        {
            get => (Point)GetValue(CentroidProperty);
            set => SetValue(CentroidProperty, value);
        }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is WheelContentPresenter item))
            {
                return;
            }

            item.SetCanvasPosition();
        }

        /// <summary>
        /// ActualWidth and ActualHeight are zero before the first layout, so the position has to be
        /// redone once the real size is known or the content stays shifted by half its size.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            SetCanvasPosition();
            base.OnRenderSizeChanged(sizeInfo);
        }

        private void SetCanvasPosition()
        {
            // Offsets by half the size so the middle lands on the centroid. Example: Centroid
            // (100,21), size 40 by 20 gives Left 80 and Top 11.
            Canvas.SetLeft(this, Centroid.X - ActualWidth / 2);
            Canvas.SetTop(this, Centroid.Y - ActualHeight / 2);
        }
    }
}
