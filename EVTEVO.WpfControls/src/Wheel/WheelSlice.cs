/*
 * Draws a ring segment: the area between InnerRadius and OuterRadius from StartAngle to EndAngle,
 * in radians, around Center. Each property is registered to force a new measure and render. Each
 * read of DefiningGeometry builds a new StreamGeometry through DrawGeometry and freezes it where
 * possible. Spans outside (0, π] or invalid radii leave the geometry empty, so the slice draws
 * nothing.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace EVTEVO.WpfControls.Wheel
{
    public class WheelSlice : Shape
    {
        public static readonly DependencyProperty CenterProperty;
        public static readonly DependencyProperty InnerRadiusProperty;
        public static readonly DependencyProperty OuterRadiusProperty;
        public static readonly DependencyProperty StartAngleProperty;
        public static readonly DependencyProperty EndAngleProperty;

        static WheelSlice()
        {
            // Each change rebuilds the geometry, so the slice is measured and drawn again.
            const FrameworkPropertyMetadataOptions affectsGeometry = FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender;
            CenterProperty = DependencyProperty.Register("Center", typeof(Point), typeof(WheelSlice), new FrameworkPropertyMetadata(default(Point), affectsGeometry));
            InnerRadiusProperty = DependencyProperty.Register("InnerRadius", typeof(double), typeof(WheelSlice), new FrameworkPropertyMetadata(0.0, affectsGeometry));
            OuterRadiusProperty = DependencyProperty.Register("OuterRadius", typeof(double), typeof(WheelSlice), new FrameworkPropertyMetadata(1.0, affectsGeometry));
            StartAngleProperty = DependencyProperty.Register("StartAngle", typeof(double), typeof(WheelSlice), new FrameworkPropertyMetadata(0.0, affectsGeometry));
            EndAngleProperty = DependencyProperty.Register("EndAngle", typeof(double), typeof(WheelSlice), new FrameworkPropertyMetadata(90.0, affectsGeometry));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(WheelSlice), new FrameworkPropertyMetadata(typeof(WheelSlice)));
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
            set { SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                // A fresh geometry per read, since any property may have changed; frozen when
                // possible so it can no longer be modified.
                StreamGeometry streamGeometry = new StreamGeometry();

                streamGeometry.FillRule = FillRule.EvenOdd;

                using (StreamGeometryContext stream = streamGeometry.Open())
                    DrawGeometry(stream);

                if (streamGeometry.CanFreeze)
                    streamGeometry.Freeze();

                return streamGeometry;
            }
        }

        private void DrawGeometry(StreamGeometryContext stream)
        {
            double span = EndAngle - StartAngle;
            // Spans past half a turn are refused because both arcs below pass false for the
            // large-arc flag; WheelItem computes spans of π/Count, which stay within this limit.
            if (span <= 0 || span > Math.PI)
                return;

            double ringWidth = OuterRadius - InnerRadius;
            // Needs a ring of positive width; an InnerRadius of 0 passes.
            if (OuterRadius <= 0 || InnerRadius < 0 || ringWidth <= 0)
                return;

            // Corner points: two on the start ray at inner and outer radius, then two on the end
            // ray at outer and inner radius.
            var innerStart = GeometryUtilities.PolarToCartesian(StartAngle, InnerRadius, Center);
            var innerEnd = GeometryUtilities.PolarToCartesian(StartAngle, OuterRadius, Center);
            var outerStart = GeometryUtilities.PolarToCartesian(EndAngle, OuterRadius, Center);
            var outerEnd = GeometryUtilities.PolarToCartesian(EndAngle, InnerRadius, Center);

            // Equal x and y radii make both arcs circular.
            Size outerArc = new Size(OuterRadius, OuterRadius);
            Size innerArc = new Size(InnerRadius, InnerRadius);

            // One filled, closed figure: out along the start ray, clockwise along the outer arc,
            // back in along the end ray, then counterclockwise along the inner arc to the start.
            stream.BeginFigure(innerStart, true, true);
            stream.LineTo(innerEnd, true, true);
            stream.ArcTo(outerStart, outerArc, 0, false, SweepDirection.Clockwise, true, true);
            stream.LineTo(outerEnd, true, true);
            stream.ArcTo(innerStart, innerArc, 0, false, SweepDirection.Counterclockwise, true, true);
        }
    }
}
